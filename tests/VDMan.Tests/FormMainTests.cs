/*
 * These tests check the main window's own behaviour: menus and controls on start, the about
 * dialog, and how the chosen emulator profile enables slots. They also cover the disk list, slot
 * set and clear buttons, creating an empty disk, the ways Run refuses, first-start defaults and
 * what Exit saves. Most tests start with an empty data folder, and some call SaveProfile first to
 * write machines.xml. The exit test starts a second window to read back what the first one saved.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace VDMan.Tests
{
	public class FormMainTests : UiTest
	{
		[Fact]
		public void StartOpensTheWindowWithMenusSlotsAndDiskList()
		{
			Form_Main form = Start();

			Assert.Equal("仮想フロッピーディスクマネージャ", form.Text);
			// The top-level menu texts are compared exactly and in order, accelerators included.
			Assert.Equal(new[] { "ファイル(&F)", "エミュレータ(&E)", "ツール(&T)", "ヘルプ(&H)" },
				form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
			// All four slot text boxes are visible even before any profile is chosen.
			for (int i = 1; i <= 4; ++i)
			{
				Assert.True(Find<TextBox>(form, "textBox_ImageFile" + i).Visible);
			}
			Assert.True(Find<ComboBox>(form, "comboBox_UserFile").Visible);
		}

		[Fact]
		public void VersionInfoOpensTheAboutFormAndOkClosesIt()
		{
			Form_Main form = Start();
			Form about = null;

			Answer(Menu(form, "ヘルプ(&H)", "バージョン情報(&A)").PerformClick, dialog =>
			{
				about = dialog;
				Assert.Contains(All(dialog), c => c.Text == "仮想フロッピーディスクマネージャ");
				Label version = Find<Label>(dialog, "labelVersion");
				Assert.Matches(@"^バージョン \d+\.\d+\.\d+$", version.Text);
				// Catches a version string wider than the label, which the about dialog sizes at
				// 256 pixels.
				Assert.True(TextRenderer.MeasureText(version.Text, version.Font).Width <= version.Width);
				Click(dialog, "buttonOK");
			});

			Assert.IsType<aboutForm>(about);
			Assert.Equal("バージョン情報", about.Text);
			// Clicking OK inside the answer closed the dialog, so by now it is hidden.
			Assert.False(about.Visible);
		}

		[Fact]
		public void ChoosingAnEmulatorShowsSlotDescriptionsAndDisablesSlotsWithoutFile()
		{
			// Slot 1 has a file and slot 2 has an empty name; SaveProfile writes slots 3 and 4
			// empty as well.
			SaveProfile("/opt/emu", "/opt/A.SAV", "ドライブA", "", "未使用");
			Form_Main form = Start();

			Find<ComboBox>(form, "comboBoxMachines").SelectedIndex = 0;

			Assert.Equal("ドライブA", Find<Label>(form, "label_Sav1").Text);
			Assert.Equal("未使用", Find<Label>(form, "label_Sav2").Text);
			Assert.True(Find<TextBox>(form, "textBox_ImageFile1").Enabled);
			// A slot whose file name is empty gets its text box and buttons disabled, as slots 2
			// and 4 show.
			Assert.False(Find<TextBox>(form, "textBox_ImageFile2").Enabled);
			Assert.False(Find<Button>(form, "button_setSav2").Enabled);
			Assert.False(Find<Button>(form, "button_clearSav4").Enabled);
		}

		[Fact]
		public void DiskListRegistersTypedPathAndRemovesChosenEntry()
		{
			Form_Main form = Start();
			ComboBox list = Find<ComboBox>(form, "comboBox_UserFile");

			list.Text = "/data/a.sav";
			Click(form, "button_regist");
			list.Text = "/data/b.sav";
			Click(form, "button_regist");
			// Index 0 is the first path registered, so removing it leaves only b.sav.
			list.SelectedIndex = 0;
			Click(form, "buttonremove");

			Assert.Equal(new[] { "/data/b.sav" }, list.Items.Cast<string>());
		}

		[Fact]
		public void SlotSetTakesTheListTextAndClearEmptiesOnlyThatSlot()
		{
			Form_Main form = Start();
			Find<ComboBox>(form, "comboBox_UserFile").Text = "/data/a.sav";

			// Set copies the disk-list text into that one slot. Clearing slot 3 afterwards leaves
			// slot 2 as it was, and slot 1 was never set.
			Click(form, "button_setSav2");
			Click(form, "button_setSav3");
			Click(form, "button_clearSav3");

			Assert.Equal("", Find<TextBox>(form, "textBox_ImageFile1").Text);
			Assert.Equal("/data/a.sav", Find<TextBox>(form, "textBox_ImageFile2").Text);
			Assert.Equal("", Find<TextBox>(form, "textBox_ImageFile3").Text);
		}

		[Fact]
		public void CreateEmptyWritesThirteenRecordsAndListsTheFile()
		{
			Form_Main form = Start();
			string file = Path.Combine(Dir, "new.sav");

			Answer(Menu(form, "ファイル(&F)", "新規(&N)", "空の仮想フロッピーディスク作成(&E)").PerformClick, FileName(file));

			var records = Records(file);
			// An empty disk holds records 1 to 13 and no others.
			Assert.Equal(Enumerable.Range(1, 13), records.Keys.OrderBy(n => n));
			foreach (var record in records)
			{
				// Records 1 and 4 start with f9 ff ff, and every other byte of every record is
				// zero.
				bool fat = record.Key == 1 || record.Key == 4;
				Assert.Equal(fat ? new byte[] { 0xf9, 0xff, 0xff } : new byte[3], record.Value.Take(3));
				Assert.All(record.Value.Skip(3), b => Assert.Equal(0, b));
			}
			Assert.Contains(file, Find<ComboBox>(form, "comboBox_UserFile").Items.Cast<string>());
		}

		[Fact]
		public void RunRefusesNoEmulatorTheSameFileTwiceAFileThatCannotBeCopiedInAndAnEmulatorThatCannotStart()
		{
			// The profile is built so that each refusal of Run can be reached in turn: the
			// executable does not exist, and slot 2's target folder is missing.
			SaveProfile(Path.Combine(Dir, "no-such-emulator"), Path.Combine(Dir, "A.SAV"), "A", Path.Combine(Dir, "missing", "B.SAV"), "B");
			Form_Main form = Start();
			string disk = NewSav("user.sav"), other = NewSav("other.sav");
			Action run = () => Click(form, "button_Run");

			// Nothing is chosen in the emulator list yet, so the first refusal asks for an
			// emulator.
			Answer(run, Message("起動するMSX PLAYerを選択してください。"));

			Find<ComboBox>(form, "comboBoxMachines").SelectedIndex = 0;
			Find<TextBox>(form, "textBox_ImageFile1").Text = disk;
			// The same path upper-cased must still count as a duplicate, so the comparison ignores
			// case.
			Find<TextBox>(form, "textBox_ImageFile2").Text = disk.ToUpper();
			Answer(run, Message("同じファイルを複数の仮想フロッピーディスクに割り当てることはできません。"));

			Find<TextBox>(form, "textBox_ImageFile2").Text = other;
			// The file other exists but slot 2's folder does not, so copying it in fails and the
			// message names the source file.
			Answer(run, Message("仮想フロッピーディスク\n" + other + "\nのコピーに失敗しました。\nファイルを確認してください。"));

			Find<TextBox>(form, "textBox_ImageFile2").Text = "";
			// With slot 2 empty the copies succeed, and the run fails only when starting the
			// missing executable.
			Answer(run, Message("MSX PLAYerを実行できませんでした。"));
		}

		[Fact]
		public void FirstRunShowsTheShippedProfileWithItsFoldersFilledIn()
		{
			Form_Main form = Start();

			// With no saved profiles, the list shows a single default profile. Its %PROGRAM FILES%
			// token and its slot paths are replaced with real folders.
			Assert.Equal(new[] { "MSX PLAYer" }, Find<ComboBox>(form, "comboBoxMachines").Items.Cast<string>());
			Machine machine = (Machine)Field<ArrayList>(form, "machines")[0];
			Assert.DoesNotContain("%PROGRAM FILES%", machine.ExecutePath);
			for (int i = 0; i < 4; ++i)
			{
				// Every slot file lies under ApplicationData, which UiTest points into the test's
				// own folder through XDG_CONFIG_HOME.
				Assert.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), machine.getSavFileName(i));
			}
		}

		[Fact]
		public void ExitSavesProfilesDiskListChosenEmulatorAndSlotsForTheNextStart()
		{
			SaveProfile("/opt/emu", "/data/DISK1.SAV", "A", "/data/DISK2.SAV", "B", "/data/DISK3.SAV", "C", "/data/DISK4.SAV", "D");
			Form_Main form = Start();
			string data = util.getDataFolder();
			// The machines.xml written by SaveProfile is deleted once it has been loaded, so
			// finding it after exit proves Exit wrote it again.
			File.Delete(Path.Combine(data, "machines.xml"));
			Find<ComboBox>(form, "comboBoxMachines").SelectedIndex = 0;
			Find<ComboBox>(form, "comboBox_UserFile").Items.Add("/data/a.sav");
			for (int i = 1; i <= 4; ++i)
			{
				Find<TextBox>(form, "textBox_ImageFile" + i).Text = "/data/" + i + ".sav";
			}

			Menu(form, "ファイル(&F)", "終了(&X)").PerformClick();

			Assert.All(new[] { "machines.xml", "ImageFiles.xml", "Setting.xml" }, f => Assert.True(File.Exists(Path.Combine(data, f))));
			// A second window reads the saved files back: the same single profile stays selected,
			// slot 4's description and file are restored, and the typed slot paths return to their
			// boxes.
			Form_Main again = Start();
			Assert.Equal(new[] { "テスト機" }, Find<ComboBox>(again, "comboBoxMachines").Items.Cast<string>());
			Assert.Equal(0, Find<ComboBox>(again, "comboBoxMachines").SelectedIndex);
			Assert.Equal("D", Find<Label>(again, "label_Sav4").Text);
			Assert.Equal("/data/DISK4.SAV", ((Machine)Field<ArrayList>(again, "machines")[0]).getSavFileName(3));
			Assert.Equal(new[] { "/data/a.sav" }, Find<ComboBox>(again, "comboBox_UserFile").Items.Cast<string>());
			for (int i = 1; i <= 4; ++i)
			{
				Assert.Equal("/data/" + i + ".sav", Find<TextBox>(again, "textBox_ImageFile" + i).Text);
			}
		}
	}
}
