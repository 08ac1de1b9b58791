/*
 * These tests exercise the profile editor dialog in two ways: opened from the main window's menu,
 * and shown directly on an ArrayList of Machine objects that it edits in place. Each test fills
 * the name and path fields and presses add, apply or delete. It then checks both the list itself
 * and the dialog's name combo box, which must stay in step with the list.
 */
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace VDMan.Tests
{
	public class MachineConfigDialogTests : UiTest
	{
		/// <summary>
		/// Builds a profile with only the name, executable and first slot file set; the other slots
		/// keep what a new Machine starts with.
		/// </summary>
		static Machine Profile(string name, string exePath, string sav1)
		{
			Machine machine = new Machine();
			machine.Description = name;
			machine.ExecutePath = exePath;
			machine.setSavFileName(sav1, 0);
			return machine;
		}

		[Fact]
		public void ProfileAddedFromTheFieldsShowsInTheMainWindowAfterClosing()
		{
			Form_Main form = Start();

			Answer(Menu(form, "エミュレータ(&E)", "登録(&R)").PerformClick, dialog =>
			{
				Find<ComboBox>(dialog, "comboBoxMachine").Text = "テスト機";
				Find<TextBox>(dialog, "textBox_ExeFile").Text = "/opt/emu";
				Find<TextBox>(dialog, "textBox_Sav2").Text = "/data/B.SAV";
				Find<TextBox>(dialog, "textBox_SavDesc2").Text = "ドライブB";
				// Adding and then closing is enough for the main window to list the new profile
				// after the default one.
				Click(dialog, "buttonAddMachine");
				Click(dialog, "buttonEnd");
			});

			Assert.Equal(new[] { "MSX PLAYer", "テスト機" }, Find<ComboBox>(form, "comboBoxMachines").Items.Cast<string>());
			Machine added = (Machine)Field<ArrayList>(form, "machines")[1];
			Assert.Equal("/opt/emu", added.ExecutePath);
			Assert.Equal("/data/B.SAV", added.getSavFileName(1));
			Assert.Equal("ドライブB", added.getSavFileDescription(1));
		}

		[Fact]
		public void AddWithAnEmptyNameIsRefused()
		{
			ArrayList config = new ArrayList();
			// MachineConfig is the same list checked afterwards, so the test sees the dialog's
			// edits directly in config.
			MachineConfigDialog dialog = Show(new MachineConfigDialog { MachineConfig = config });

			// An empty name is refused with a message, and nothing is added.
			Answer(() => Click(dialog, "buttonAddMachine"), Message("設定名を入力してください。"));

			Assert.Empty(config);
		}

		[Fact]
		public void ChoosingLoadsFieldsAndChangeWritesThemBack()
		{
			ArrayList config = new ArrayList { Profile("一号機", "/opt/one", "/data/1.SAV"), Profile("二号機", "/opt/two", null) };
			MachineConfigDialog dialog = Show(new MachineConfigDialog { MachineConfig = config });
			ComboBox names = Find<ComboBox>(dialog, "comboBoxMachine");

			names.SelectedIndex = 1;
			Assert.Equal("/opt/two", Find<TextBox>(dialog, "textBox_ExeFile").Text);
			// A null first slot file shows as an empty text box.
			Assert.Equal("", Find<TextBox>(dialog, "textBox_Sav1").Text);
			names.SelectedIndex = 0;
			Assert.Equal("/data/1.SAV", Find<TextBox>(dialog, "textBox_Sav1").Text);

			// Typing into the combo box renames the chosen profile. Apply writes the name and
			// executable into that same Machine and updates its list entry, while the second
			// profile stays untouched.
			names.Text = "改名機";
			Find<TextBox>(dialog, "textBox_ExeFile").Text = "/opt/new";
			Click(dialog, "buttonApplyConfig");

			Machine changed = (Machine)config[0];
			Assert.Equal("改名機", changed.Description);
			Assert.Equal("/opt/new", changed.ExecutePath);
			Assert.Equal("改名機", names.Items[0]);
			Assert.Equal("/opt/two", ((Machine)config[1]).ExecutePath);
		}

		[Fact]
		public void DeleteRemovesTheChosenProfileAndWarnsWhenNoneIsChosen()
		{
			Machine first = Profile("一号機", "/opt/one", ""), third = Profile("三号機", "/opt/three", "");
			ArrayList config = new ArrayList { first, Profile("二号機", "/opt/two", ""), third };
			MachineConfigDialog dialog = Show(new MachineConfigDialog { MachineConfig = config });
			ComboBox names = Find<ComboBox>(dialog, "comboBoxMachine");

			// Nothing is selected yet, so delete only warns, and the list keeps all three
			// profiles.
			Answer(() => Click(dialog, "buttonDelete"), Message("仮想マシン設定を選択してください。"));
			Assert.Equal(3, config.Count);

			names.SelectedIndex = 1;
			Click(dialog, "buttonDelete");

			// Removing index 1 keeps the other two in order, as the same objects, and clears the
			// fields.
			Assert.Equal(new[] { first, third }, config.Cast<Machine>());
			Assert.Equal(new[] { "一号機", "三号機" }, names.Items.Cast<string>());
			Assert.Equal("", Find<TextBox>(dialog, "textBox_ExeFile").Text);
		}
	}
}
