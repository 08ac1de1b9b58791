using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VDMan.Tests
{
	/// <summary>
	/// Each test gets its own scratch folder, ApplicationData (XDG_CONFIG_HOME) inside it, and
	/// stubs/ first on PATH; the forms it starts are closed afterwards.
	/// </summary>
	public abstract class UiTest : IDisposable
	{
		static readonly string Bin = Path.GetDirectoryName(new Uri(typeof(UiTest).Assembly.CodeBase).LocalPath);
		protected static readonly string Stubs = Path.GetFullPath(Path.Combine(Bin, "../../../../../stubs"));
		static readonly string StubsPath = Stubs + ":" + Environment.GetEnvironmentVariable("PATH");

		protected readonly string Dir = Path.Combine(Path.GetTempPath(), "vdman-" + Guid.NewGuid().ToString("N"));
		readonly List<Form> forms = new List<Form>();

		// The test host is not VDMan.exe; Application.ExecutablePath, and with it the program's
		// folder, is the first command-line argument, so it is pointed at the VDMan.exe built here.
		[DllImport("__Internal")]
		static extern int mono_runtime_set_main_args(int argc, string[] argv);

		static UiTest()
		{
			mono_runtime_set_main_args(1, new[] { Path.Combine(Bin, "VDMan.exe") });
		}

		protected UiTest()
		{
			Directory.CreateDirectory(Dir);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Dir, "config"));
			Environment.SetEnvironmentVariable("PATH", StubsPath);
		}

		public void Dispose()
		{
			foreach (Form form in forms)
			{
				form.Close();
				form.Dispose();
			}
			Directory.Delete(Dir, true);
		}

		protected T Show<T>(T form) where T : Form
		{
			forms.Add(form);
			form.Show();
			Application.DoEvents();
			return form;
		}

		protected Form_Main Start()
		{
			return Show(new Form_Main());
		}

		protected static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true).Single();
		}

		protected static void Click(Control parent, string name)
		{
			Find<Button>(parent, name).PerformClick();
		}

		protected static MenuItem Menu(Form form, params string[] texts)
		{
			Menu menu = form.Menu;
			foreach (string text in texts)
			{
				menu = menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == text);
			}
			return (MenuItem)menu;
		}

		protected static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		protected static IEnumerable<Control> All(Control parent)
		{
			return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
		}

		/// <summary>
		/// Runs open and answers each dialog it shows, in turn, with the next answer; a dialog
		/// with no answer left fails the test.
		/// </summary>
		protected static void Answer(Action open, params Action<Form>[] answers)
		{
			var seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
			var queue = new Queue<Action<Form>>(answers);
			Exception failure = null;
			var timer = new Timer { Interval = 100 };
			timer.Tick += (sender, e) =>
			{
				Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !seen.Contains(f));
				if (dialog == null)
				{
					return;
				}
				seen.Add(dialog);
				timer.Stop();
				try
				{
					if (queue.Count == 0)
					{
						throw new InvalidOperationException("No answer for the dialog " + dialog);
					}
					queue.Dequeue()(dialog);
				}
				catch (Exception ex)
				{
					failure = failure ?? ex;
					dialog.Close();
				}
				timer.Start();
			};
			timer.Start();
			try
			{
				open();
			}
			finally
			{
				timer.Dispose();
			}
			if (failure != null)
			{
				throw failure;
			}
			Assert.Empty(queue);
		}

		/// <summary>
		/// Answers Mono's file dialog: types the name and presses Save or Open.
		/// </summary>
		protected static Action<Form> FileName(string path)
		{
			return dialog =>
			{
				All(dialog).OfType<ComboBox>().Single(c => c.Focused).Text = path;
				All(dialog).OfType<Button>().Single(b => b.Text == "Save" || b.Text == "Open").PerformClick();
			};
		}

		/// <summary>
		/// Answers a MessageBox after checking its text.
		/// </summary>
		protected static Action<Form> Message(string text)
		{
			return box =>
			{
				Assert.Equal(text, Field<string>(box, "msgbox_text"));
				box.Close();
			};
		}

		/// <summary>
		/// Writes machines.xml into the data folder, as the program saves it: one profile named
		/// テスト機 with the given ExePath and pairs of slot file and description.
		/// </summary>
		protected static void SaveProfile(string exePath, params string[] slots)
		{
			string savFiles = "";
			for (int i = 0; i < 32; i += 2)
			{
				savFiles += "<SavFile><Name>" + (i < slots.Length ? slots[i] : "") + "</Name><Description>"
					+ (i < slots.Length ? slots[i + 1] : "") + "</Description></SavFile>";
			}
			File.WriteAllText(Path.Combine(util.createDataFolder(), "machines.xml"), "<Machines><Machine><ExePath>"
				+ exePath + "</ExePath><Description>テスト機</Description>" + savFiles + "</Machine></Machines>");
		}

		/// <summary>
		/// The records of a .SAV file by sector number.
		/// </summary>
		protected static Dictionary<int, byte[]> Records(string path)
		{
			byte[] data = File.ReadAllBytes(path);
			Assert.Equal(0, data.Length % 516);
			var records = new Dictionary<int, byte[]>();
			for (int at = 0; at < data.Length; at += 516)
			{
				records.Add(BitConverter.ToInt32(data, at), data.Skip(at + 4).Take(512).ToArray());
			}
			return records;
		}

		/// <summary>
		/// A disk file with no files on it: one record of sector 0.
		/// </summary>
		protected string NewSav(string name)
		{
			string path = Path.Combine(Dir, name);
			File.WriteAllBytes(path, new byte[516]);
			return path;
		}
	}
}
