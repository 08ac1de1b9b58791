/*
 * Holds four floppy file paths, the index of the last selected emulator and a first-run flag. A
 * new instance has empty paths, -1 for no selection, and true for first run.
 */
namespace VDMan
{
	public class Setting
	{
		private string	file1;
		private string	file2;
		private string	file3;
		private string	file4;
		private int		selItem;
		private bool	firstRun;

		public Setting()
		{
			file1 = "";
			file2 = "";
			file3 = "";
			file4 = "";
			selItem = -1;
			firstRun = true;
		}

		public string SavFile1
		{
			get{ return file1; }
			set{ file1 = value; }
		}

		public string SavFile2
		{
			get{ return file2; }
			set{ file2 = value; }
		}

		public string SavFile3
		{
			get{ return file3; }
			set{ file3 = value; }
		}

		public string SavFile4
		{
			get{ return file4; }
			set{ file4 = value; }
		}

		public int LastSelectedEmulator
		{
			get{ return selItem; }
			set{ selItem = value; }
		}

		public bool IsFirstRun
		{
			get{ return firstRun; }
			set{ firstRun = value; }
		}
	}
}
