/*
 * Each test starts the main window through UiTest and fills its emulator, slot and disk-list
 * controls. It then fires a button or menu item and reads the resulting .SAV files back with
 * Records, checking which sector records they hold. Any dialogs raised along the way are answered
 * in order by Answer, using the FileName or Message helpers. The edit test puts a shell wrapper
 * first on PATH, so the console output of the launched program lands in a file the test can poll.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace VDMan.Tests
{
	/// <summary>
	/// Jobs that start the programs in stubs/.
	/// </summary>
	public class ExternalProgramTests : UiTest
	{
		/// <summary>
		/// Reads the first length bytes of a 512-byte record as ASCII, so names and contents
		/// written onto a disk can be compared as text.
		/// </summary>
		static string Text(byte[] sector, int length)
		{
			return Encoding.ASCII.GetString(sector, 0, length);
		}

		[Fact]
		public void RunCopiesSlotsInRunsTheEmulatorAndCopiesChangedFilesBack()
		{
			// The profile points its executable and both slot files into this one folder, so Run
			// copies the disks into it and back out of it.
			string emulator = Directory.CreateDirectory(Path.Combine(Dir, "emulator")).FullName;
			File.Copy(Path.Combine(Stubs, "msxplayer"), Path.Combine(emulator, "msxplayer"));
			File.Copy(Path.Combine(Stubs, "savdisk.py"), Path.Combine(emulator, "savdisk.py"));
			// Slots 1 and 2 get files with descriptions A and B; SaveProfile writes the remaining
			// slots empty.
			SaveProfile(Path.Combine(emulator, "msxplayer"), Path.Combine(emulator, "DISK1.sav"), "A", Path.Combine(emulator, "DISK2.sav"), "B");
			Form_Main form = Start();
			string disk1 = NewSav("one.sav"), disk2 = NewSav("two.sav");
			Find<ComboBox>(form, "comboBoxMachines").SelectedIndex = 0;
			Find<TextBox>(form, "textBox_ImageFile1").Text = disk1;
			Find<TextBox>(form, "textBox_ImageFile2").Text = disk2;

			// Run copies each chosen disk into its slot, starts the emulator and copies changed
			// slots back. Each disk must then hold records 0 and 14, with record 14 starting with
			// the 19-character marker the stub writes.
			Click(form, "button_Run");

			foreach (string disk in new[] { disk1, disk2 })
			{
				var records = Records(disk);
				// OrderBy makes the check independent of the order the records appear in the file.
				Assert.Equal(new[] { 0, 14 }, records.Keys.OrderBy(n => n));
				Assert.Equal("MSX PLAYer stand-in", Text(records[14], 19));
			}
			Assert.True(form.Enabled);
		}

		[Fact]
		public void RegistSavesTheEmulatorsSlotFileAndListsItOrSaysItCannot()
		{
			string slot = Path.Combine(Dir, "DISK1.SAV");
			// 516 bytes is exactly one record: a 4-byte sector number plus 512 bytes. It is filled
			// with a counting pattern, so only a byte-for-byte copy matches.
			File.WriteAllBytes(slot, Enumerable.Range(0, 516).Select(i => (byte)i).ToArray());
			SaveProfile("/opt/emu", slot, "A", Path.Combine(Dir, "DISK2.SAV"), "B");
			Form_Main form = Start();
			Find<ComboBox>(form, "comboBoxMachines").SelectedIndex = 0;
			string saved = Path.Combine(Dir, "saved.sav");

			// Slot 2 names a DISK2.SAV that was never written, so saving it must end in the
			// failure message and leave the disk list empty.
			Answer(() => Click(form, "buttonRegistSav2"), FileName(saved),
				Message("仮想フロッピーディスク\n" + saved + "\nへの保存に失敗しました。\nファイルを確認してください。"));
			Assert.Empty(Find<ComboBox>(form, "comboBox_UserFile").Items);

			// Slot 1's file exists, so this save succeeds and only the file dialog needs an
			// answer.
			Answer(() => Click(form, "buttonRegistSav1"), FileName(saved));

			Assert.Equal(File.ReadAllBytes(slot), File.ReadAllBytes(saved));
			Assert.Contains(saved, Find<ComboBox>(form, "comboBox_UserFile").Items.Cast<string>());
		}

		[Fact]
		public void ImportDskWritesTheChosenSavAndListsIt()
		{
			Form_Main form = Start();
			string dsk = Path.Combine(Dir, "game.dsk"), sav = Path.Combine(Dir, "game.sav");
			byte[] image = new byte[1440 * 512];
			// The image has 1440 sectors of 512 bytes and is all zero except the first byte of
			// sector 100.
			image[100 * 512] = 0x42;
			File.WriteAllBytes(dsk, image);

			Answer(Menu(form, "ファイル(&F)", "インポート(&I)", "DSK形式ファイルからインポート(&D)").PerformClick, FileName(dsk), FileName(sav));

			var records = Records(sav);
			// No OrderBy here, so the records must also come out ascending: 1 to 13 as on an empty
			// disk, then 100 where the image had data. No other sector of the image yields a
			// record.
			Assert.Equal(Enumerable.Range(1, 13).Concat(new[] { 100 }), records.Keys);
			Assert.Equal(0x42, records[100][0]);
			Assert.Contains(sav, Find<ComboBox>(form, "comboBox_UserFile").Items.Cast<string>());
		}

		[Fact]
		public void ImportFileNeedsADiskThenCopiesTheChosenFileOntoIt()
		{
			Form_Main form = Start();
			MenuItem import = Menu(form, "ファイル(&F)", "インポート(&I)", "ファイルを仮想フロッピーにコピー(&F)");
			string sav = NewSav("disk.sav"), file = Path.Combine(Dir, "hello.txt");
			File.WriteAllText(file, "hello");

			// With the disk-list text empty, the import stops at a message before any file dialog.
			// Setting the text to a .SAV lets the second click reach the file dialog.
			Answer(import.PerformClick, Message("インポート先の仮想フロッピーディスクファイルを選択してください。"));
			Find<ComboBox>(form, "comboBox_UserFile").Text = sav;
			Answer(import.PerformClick, FileName(file));

			var records = Records(sav);
			// Record 7 gets the name upper-cased and padded to eight plus three characters; record
			// 14 gets the file's bytes.
			Assert.Equal("HELLO   TXT", Text(records[7], 11));
			Assert.Equal("hello", Text(records[14], 5));
		}

		[Fact]
		public void EditNeedsAFileThenStartsSavListOnIt()
		{
			Form_Main form = Start();
			MenuItem edit = Menu(form, "ツール(&T)", "仮想フロッピーディスクを編集(&E)");
			string sav = NewSav("disk.sav"), output = Path.Combine(Dir, "savlist.txt");
			// SavList prints to the console: a SavList first on PATH keeps what the stand-in prints.
			string wrapper = Path.Combine(Dir, "SavList");
			// The wrapper writes to a .part file and renames it only after SavList ends, so the
			// poll below never reads half-written output.
			File.WriteAllText(wrapper, "#!/bin/sh\n\"" + Stubs + "/SavList\" \"$@\" > \"" + output + ".part\"; mv \"" + output + ".part\" \"" + output + "\"\n");
			Process.Start("chmod", "+x " + wrapper).WaitForExit();
			// Dir goes ahead of stubs/ on PATH, so this wrapper is found before the SavList in
			// stubs/.
			System.Environment.SetEnvironmentVariable("PATH", Dir + ":" + System.Environment.GetEnvironmentVariable("PATH"));

			Answer(edit.PerformClick, Message("編集するファイルを指定してください。"));
			Find<ComboBox>(form, "comboBox_UserFile").Text = sav;
			edit.PerformClick();

			// Polls up to 100 times at 100 ms, about ten seconds in all, for the renamed output
			// file.
			for (int i = 0; i < 100 && !File.Exists(output); ++i)
			{
				Thread.Sleep(100);
			}
			Assert.Equal("730112 bytes free\n", File.ReadAllText(output));
		}
	}
}
