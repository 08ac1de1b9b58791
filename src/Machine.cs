namespace VDMan
{
	/// <summary>
	/// 仮想マシンの設定を表現するクラス。
	/// </summary>
	public class Machine
	{
		public const int MaxSavFiles = 16;

		private string	executeFile;	// 実行ファイル名
		private string	desc;			// 仮想マシンの説明
		private string[]	savFiles;		// 仮想フロッピーディスクファイル名
		private string[]	savDescriptions;// 仮想フロッピーディスクファイルの説明

		public Machine()
		{
			// Both arrays hold MaxSavFiles (16) slots per profile, though the dialog only reads
			// and writes slots 0 to 3. Unset slots stay null, so readers must treat null as empty.
			savFiles = new string[MaxSavFiles];
			savDescriptions = new string[MaxSavFiles];
		}

		public string ExecutePath
		{
			get{ return executeFile; }
			set{ executeFile = value; }
		}

		public string Description
		{
			get{ return desc; }
			set{ desc = value; }
		}

		/// <summary>
		/// The index must lie in 0 to MaxSavFiles-1; anything else throws IndexOutOfRangeException.
		/// </summary>
		public string getSavFileName( int no )
		{
			return savFiles[no];
		}

		public void setSavFileName( string filename, int no )
		{
			savFiles[no] = filename;
		}

		public string getSavFileDescription( int no )
		{
			return savDescriptions[no];
		}

		public void setSavFileDescription( string description, int no )
		{
			savDescriptions[no] = description;
		}
	}
}
