/*
 * Builds the path of a two-level data folder under the user's application data folder.
 * createDataFolder creates each level if it is missing and returns the path. getDataFolder returns
 * the same path but throws DirectoryNotFoundException when it is absent, so createDataFolder must
 * run first.
 */
using System;
using System.IO;

namespace VDMan
{
	public class util
	{

		public util()
		{
		}

		/// <summary>
		/// データーフォルダを作成する
		/// </summary>
		public static string createDataFolder()
		{
			string dataFolder;

			dataFolder = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData );
			dataFolder += "\\Pellevex";

			if( !Directory.Exists( dataFolder ) )
			{
				Directory.CreateDirectory( dataFolder );
			}

			dataFolder += "\\VDman";
			if( !Directory.Exists( dataFolder ) )
			{
				Directory.CreateDirectory( dataFolder );
			}

			return dataFolder;
		}

		/// <summary>
		/// データーフォルダを取得する。
		/// 仮にフォルダ作成前に、このメソッドを呼び出してフォルダがなかった場合、
		/// System.IO.DirectoryNotFoundExceptionをスローする。
		/// </summary>
		public static string getDataFolder()
		{
			string dataFolder;

			dataFolder = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData );
			dataFolder += "\\Pellevex\\VDman";

			// The folder is checked for existence only, never created here.
			if( !Directory.Exists( dataFolder ) )
			{
				throw new System.IO.DirectoryNotFoundException();
			}

			return dataFolder;
		}
	}
}
