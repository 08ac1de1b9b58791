/*
 * Runs the main window of a manager for virtual floppy disk (SAV) image files used by emulator
 * programs: the user picks an emulator entry, assigns up to four image files to its drive slots,
 * and launches it. Emulator entries are Machine objects loaded into the machines list at startup,
 * and their order must match the items of comboBoxMachines, because each handler maps the combo's
 * SelectedIndex straight into that list. Before launch each assigned image is copied onto the
 * emulator's own slot file, and after the emulator exits any slot file whose write time changed is
 * copied back. On close the machine list, the image list and the last selections are written as
 * three XML files in the data folder and read back on the next load. Helper executables started
 * from the program's folder import disk images and files and edit images, while empty images are
 * written directly.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;

namespace VDMan
{
	/// <summary>
	/// Form_Main の概要の説明です。
	/// </summary>
	public class Form_Main : VDMan.BaseForm
	{
		/// <summary>
		/// Designer-created controls; the per-slot labels, text boxes and set, clear and register
		/// buttons are gathered into index-aligned arrays in Form_Main_Load, so handlers can find a
		/// slot by comparing the sender.
		/// </summary>
		private System.Windows.Forms.Button button_Run;

		private System.Windows.Forms.Button button_regist;
		private System.Windows.Forms.Button buttonremove;

		private System.Windows.Forms.Button button_SelectUserFile;

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItemFile;
		private System.Windows.Forms.MenuItem menuItemNew;
		private System.Windows.Forms.MenuItem menuItemCreateEmpty;
		private System.Windows.Forms.MenuItem menuItemImport;
		private System.Windows.Forms.MenuItem menuItemImportDSK;
		private System.Windows.Forms.MenuItem menuItemImportFile;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.MenuItem menuItemEmulator;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.ComboBox comboBoxMachines;
		private System.Windows.Forms.Button button_setSav1;
		private System.Windows.Forms.Button button_setSav2;
		private System.Windows.Forms.Button button_setSav3;
		private System.Windows.Forms.Button button_setSav4;
		private System.Windows.Forms.Button button_clearSav4;
		private System.Windows.Forms.Button button_clearSav1;
		private System.Windows.Forms.Button button_clearSav2;
		private System.Windows.Forms.Button button_clearSav3;
		private System.Windows.Forms.Label label_Sav1;
		private System.Windows.Forms.Label label_Sav2;
		private System.Windows.Forms.Label label_Sav3;
		private System.Windows.Forms.Label label_Sav4;
		private System.Windows.Forms.TextBox textBox_ImageFile1;
		private System.Windows.Forms.TextBox textBox_ImageFile2;
		private System.Windows.Forms.TextBox textBox_ImageFile3;
		private System.Windows.Forms.TextBox textBox_ImageFile4;
		private System.Windows.Forms.Label label_Emulator;
		private System.Windows.Forms.MenuItem menuItemTools;
		private System.Windows.Forms.MenuItem menuItemSavList;
		private System.Windows.Forms.MenuItem menuItem_Run;
		private System.Windows.Forms.ComboBox comboBox_UserFile;
		private System.Windows.Forms.MenuItem menuItem_Help;
		private System.Windows.Forms.Button buttonRegistSav4;
		private System.Windows.Forms.Button buttonRegistSav3;
		private System.Windows.Forms.Button buttonRegistSav2;
		private System.Windows.Forms.Button buttonRegistSav1;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		// VFD 1セクタあたりのバイト数
		private const int BYTEPERSECTOR = 512;

		// VFD 各セクタのヘッダのバイト数
		private const int HEADERBYTE = 4;

		// VFD 仮想ドライブ数
		private const int VFD_FILES = 4;

		// machines.xmlから読み込んだデータを格納するArrayList
		private ArrayList machines;

		// the textbox to input the path of the virtual floppy disk file
		private System.Windows.Forms.TextBox[] text_Sav;

		// the label with description
		private System.Windows.Forms.Label[] label_Sav;

		// the button to set * (user selected) virtual floppy disk file
		private System.Windows.Forms.Button[] button_SetSav;

		// the button to clear the virtual floppy disk file 
		private System.Windows.Forms.Button[] button_ClearSav;

		// the button to regist the virtual floppy disk file to * (user selected) list
		private System.Windows.Forms.Button[] button_RegistSav;

		public Form_Main()
		{
			// InitializeComponent only builds and wires controls; nothing is read from disk until
			// the Load event.
			InitializeComponent();
			// Holds Machine entries in the same order as the comboBoxMachines items; an index that
			// is valid in one is used unchecked in the other.
			machines = new ArrayList();
		}

		/// <summary>
		/// Designer layout: builds the controls and attaches handlers, with the four set buttons
		/// sharing setSavFile, the four clear buttons sharing clearSavFile, the four register
		/// buttons sharing registSavFile, and both the Run button and the F5 menu item calling
		/// runPlayer. Selecting an emulator raises setEmulatorInfo, and the Load and Closing events
		/// trigger the settings read and write.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_Main));
			this.label_Sav1 = new System.Windows.Forms.Label();
			this.textBox_ImageFile1 = new System.Windows.Forms.TextBox();
			this.button_Run = new System.Windows.Forms.Button();
			this.button_setSav1 = new System.Windows.Forms.Button();
			this.button_SelectUserFile = new System.Windows.Forms.Button();
			this.button_regist = new System.Windows.Forms.Button();
			this.buttonremove = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menuItemFile = new System.Windows.Forms.MenuItem();
			this.menuItemNew = new System.Windows.Forms.MenuItem();
			this.menuItemCreateEmpty = new System.Windows.Forms.MenuItem();
			this.menuItemImport = new System.Windows.Forms.MenuItem();
			this.menuItemImportDSK = new System.Windows.Forms.MenuItem();
			this.menuItemImportFile = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItemEmulator = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem_Run = new System.Windows.Forms.MenuItem();
			this.menuItemTools = new System.Windows.Forms.MenuItem();
			this.menuItemSavList = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem_Help = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.comboBox_UserFile = new System.Windows.Forms.ComboBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label_Emulator = new System.Windows.Forms.Label();
			this.comboBoxMachines = new System.Windows.Forms.ComboBox();
			this.buttonRegistSav4 = new System.Windows.Forms.Button();
			this.buttonRegistSav3 = new System.Windows.Forms.Button();
			this.buttonRegistSav2 = new System.Windows.Forms.Button();
			this.buttonRegistSav1 = new System.Windows.Forms.Button();
			this.button_setSav2 = new System.Windows.Forms.Button();
			this.textBox_ImageFile2 = new System.Windows.Forms.TextBox();
			this.label_Sav2 = new System.Windows.Forms.Label();
			this.button_setSav3 = new System.Windows.Forms.Button();
			this.textBox_ImageFile3 = new System.Windows.Forms.TextBox();
			this.label_Sav3 = new System.Windows.Forms.Label();
			this.button_setSav4 = new System.Windows.Forms.Button();
			this.textBox_ImageFile4 = new System.Windows.Forms.TextBox();
			this.label_Sav4 = new System.Windows.Forms.Label();
			this.button_clearSav4 = new System.Windows.Forms.Button();
			this.button_clearSav1 = new System.Windows.Forms.Button();
			this.button_clearSav2 = new System.Windows.Forms.Button();
			this.button_clearSav3 = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// label_Sav1
			// 
			this.label_Sav1.Location = new System.Drawing.Point(8, 56);
			this.label_Sav1.Name = "label_Sav1";
			this.label_Sav1.Size = new System.Drawing.Size(288, 16);
			this.label_Sav1.TabIndex = 3;
			this.label_Sav1.Text = "仮想フロッピーディスクファイル1";
			// 
			// textBox_ImageFile1
			// 
			this.textBox_ImageFile1.Location = new System.Drawing.Point(8, 72);
			this.textBox_ImageFile1.Name = "textBox_ImageFile1";
			this.textBox_ImageFile1.Size = new System.Drawing.Size(296, 19);
			this.textBox_ImageFile1.TabIndex = 4;
			// 
			// button_Run
			// 
			this.button_Run.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_Run.Location = new System.Drawing.Point(472, 12);
			this.button_Run.Name = "button_Run";
			this.button_Run.Size = new System.Drawing.Size(64, 32);
			this.button_Run.TabIndex = 2;
			this.button_Run.Text = "起動(&R)";
			this.button_Run.Click += new System.EventHandler(this.runPlayer);
			// 
			// button_setSav1
			// 
			this.button_setSav1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_setSav1.Location = new System.Drawing.Point(312, 64);
			this.button_setSav1.Name = "button_setSav1";
			this.button_setSav1.Size = new System.Drawing.Size(40, 24);
			this.button_setSav1.TabIndex = 5;
			this.button_setSav1.Text = "設定";
			this.button_setSav1.Click += new System.EventHandler(this.setSavFile);
			// 
			// button_SelectUserFile
			// 
			this.button_SelectUserFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_SelectUserFile.Location = new System.Drawing.Point(366, 16);
			this.button_SelectUserFile.Name = "button_SelectUserFile";
			this.button_SelectUserFile.Size = new System.Drawing.Size(24, 24);
			this.button_SelectUserFile.TabIndex = 2;
			this.button_SelectUserFile.Text = "...";
			this.button_SelectUserFile.Click += new System.EventHandler(this.button_SelectUserFile_Click);
			// 
			// button_regist
			// 
			this.button_regist.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_regist.Location = new System.Drawing.Point(366, 48);
			this.button_regist.Name = "button_regist";
			this.button_regist.Size = new System.Drawing.Size(48, 24);
			this.button_regist.TabIndex = 3;
			this.button_regist.Text = "登録";
			this.button_regist.Click += new System.EventHandler(this.button_regist_Click);
			// 
			// buttonremove
			// 
			this.buttonremove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonremove.Location = new System.Drawing.Point(366, 80);
			this.buttonremove.Name = "buttonremove";
			this.buttonremove.Size = new System.Drawing.Size(48, 24);
			this.buttonremove.TabIndex = 4;
			this.buttonremove.Text = "削除";
			this.buttonremove.Click += new System.EventHandler(this.buttonremove_Click);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFile,
            this.menuItemEmulator,
            this.menuItemTools,
            this.menuItem2});
			// 
			// menuItemFile
			// 
			this.menuItemFile.Index = 0;
			this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemNew,
            this.menuItemImport,
            this.menuItem1,
            this.menuItemExit});
			this.menuItemFile.Text = "ファイル(&F)";
			// 
			// menuItemNew
			// 
			this.menuItemNew.Index = 0;
			this.menuItemNew.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemCreateEmpty});
			this.menuItemNew.Text = "新規(&N)";
			// 
			// menuItemCreateEmpty
			// 
			this.menuItemCreateEmpty.Index = 0;
			this.menuItemCreateEmpty.Text = "空の仮想フロッピーディスク作成(&E)";
			this.menuItemCreateEmpty.Click += new System.EventHandler(this.createEmpty);
			// 
			// menuItemImport
			// 
			this.menuItemImport.Index = 1;
			this.menuItemImport.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemImportDSK,
            this.menuItemImportFile});
			this.menuItemImport.Text = "インポート(&I)";
			// 
			// menuItemImportDSK
			// 
			this.menuItemImportDSK.Index = 0;
			this.menuItemImportDSK.Text = "DSK形式ファイルからインポート(&D)";
			this.menuItemImportDSK.Click += new System.EventHandler(this.ImportDSK);
			// 
			// menuItemImportFile
			// 
			this.menuItemImportFile.Index = 1;
			this.menuItemImportFile.Text = "ファイルを仮想フロッピーにコピー(&F)";
			this.menuItemImportFile.Click += new System.EventHandler(this.importFile);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 2;
			this.menuItem1.Text = "-";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 3;
			this.menuItemExit.Text = "終了(&X)";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// menuItemEmulator
			// 
			this.menuItemEmulator.Index = 1;
			this.menuItemEmulator.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem4,
            this.menuItem_Run});
			this.menuItemEmulator.Text = "エミュレータ(&E)";
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 0;
			this.menuItem4.Text = "登録(&R)";
			this.menuItem4.Click += new System.EventHandler(this.showMachineConfig);
			// 
			// menuItem_Run
			// 
			this.menuItem_Run.Index = 1;
			this.menuItem_Run.Shortcut = System.Windows.Forms.Shortcut.F5;
			this.menuItem_Run.Text = "実行(&X)";
			this.menuItem_Run.Click += new System.EventHandler(this.runPlayer);
			// 
			// menuItemTools
			// 
			this.menuItemTools.Index = 2;
			this.menuItemTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemSavList});
			this.menuItemTools.Text = "ツール(&T)";
			// 
			// menuItemSavList
			// 
			this.menuItemSavList.Index = 0;
			this.menuItemSavList.Text = "仮想フロッピーディスクを編集(&E)";
			this.menuItemSavList.Click += new System.EventHandler(this.editSavFile);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 3;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_Help,
            this.menuItem3});
			this.menuItem2.Text = "ヘルプ(&H)";
			// 
			// menuItem_Help
			// 
			this.menuItem_Help.Index = 0;
			this.menuItem_Help.Shortcut = System.Windows.Forms.Shortcut.F1;
			this.menuItem_Help.Text = "目次(&C)";
			this.menuItem_Help.Click += new System.EventHandler(this.showHelp);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.Text = "バージョン情報(&A)";
			this.menuItem3.Click += new System.EventHandler(this.VersionInfo);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.comboBox_UserFile);
			this.groupBox1.Controls.Add(this.buttonremove);
			this.groupBox1.Controls.Add(this.button_regist);
			this.groupBox1.Controls.Add(this.button_SelectUserFile);
			this.groupBox1.Location = new System.Drawing.Point(8, 240);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(432, 200);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "仮想フロッピーディスクファイル";
			// 
			// comboBox_UserFile
			// 
			this.comboBox_UserFile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
			this.comboBox_UserFile.Location = new System.Drawing.Point(8, 16);
			this.comboBox_UserFile.Name = "comboBox_UserFile";
			this.comboBox_UserFile.Size = new System.Drawing.Size(352, 176);
			this.comboBox_UserFile.TabIndex = 1;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label_Emulator);
			this.groupBox2.Controls.Add(this.comboBoxMachines);
			this.groupBox2.Controls.Add(this.buttonRegistSav4);
			this.groupBox2.Controls.Add(this.buttonRegistSav3);
			this.groupBox2.Controls.Add(this.buttonRegistSav2);
			this.groupBox2.Controls.Add(this.buttonRegistSav1);
			this.groupBox2.Controls.Add(this.button_setSav1);
			this.groupBox2.Controls.Add(this.textBox_ImageFile1);
			this.groupBox2.Controls.Add(this.label_Sav1);
			this.groupBox2.Controls.Add(this.button_setSav2);
			this.groupBox2.Controls.Add(this.textBox_ImageFile2);
			this.groupBox2.Controls.Add(this.label_Sav2);
			this.groupBox2.Controls.Add(this.button_setSav3);
			this.groupBox2.Controls.Add(this.textBox_ImageFile3);
			this.groupBox2.Controls.Add(this.label_Sav3);
			this.groupBox2.Controls.Add(this.button_setSav4);
			this.groupBox2.Controls.Add(this.textBox_ImageFile4);
			this.groupBox2.Controls.Add(this.label_Sav4);
			this.groupBox2.Controls.Add(this.button_clearSav4);
			this.groupBox2.Controls.Add(this.button_clearSav1);
			this.groupBox2.Controls.Add(this.button_clearSav2);
			this.groupBox2.Controls.Add(this.button_clearSav3);
			this.groupBox2.Location = new System.Drawing.Point(8, 8);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(458, 224);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "MSX PLAYer";
			// 
			// label_Emulator
			// 
			this.label_Emulator.Location = new System.Drawing.Point(8, 16);
			this.label_Emulator.Name = "label_Emulator";
			this.label_Emulator.Size = new System.Drawing.Size(312, 16);
			this.label_Emulator.TabIndex = 1;
			this.label_Emulator.Text = "使用するエミュレータ";
			// 
			// comboBoxMachines
			// 
			this.comboBoxMachines.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxMachines.Location = new System.Drawing.Point(8, 32);
			this.comboBoxMachines.Name = "comboBoxMachines";
			this.comboBoxMachines.Size = new System.Drawing.Size(408, 20);
			this.comboBoxMachines.TabIndex = 2;
			this.comboBoxMachines.SelectedIndexChanged += new System.EventHandler(this.setEmulatorInfo);
			// 
			// buttonRegistSav4
			// 
			this.buttonRegistSav4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonRegistSav4.Location = new System.Drawing.Point(406, 184);
			this.buttonRegistSav4.Name = "buttonRegistSav4";
			this.buttonRegistSav4.Size = new System.Drawing.Size(40, 24);
			this.buttonRegistSav4.TabIndex = 22;
			this.buttonRegistSav4.Text = "登録";
			this.buttonRegistSav4.Click += new System.EventHandler(this.registSavFile);
			// 
			// buttonRegistSav3
			// 
			this.buttonRegistSav3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonRegistSav3.Location = new System.Drawing.Point(406, 144);
			this.buttonRegistSav3.Name = "buttonRegistSav3";
			this.buttonRegistSav3.Size = new System.Drawing.Size(40, 24);
			this.buttonRegistSav3.TabIndex = 17;
			this.buttonRegistSav3.Text = "登録";
			this.buttonRegistSav3.Click += new System.EventHandler(this.registSavFile);
			// 
			// buttonRegistSav2
			// 
			this.buttonRegistSav2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonRegistSav2.Location = new System.Drawing.Point(406, 104);
			this.buttonRegistSav2.Name = "buttonRegistSav2";
			this.buttonRegistSav2.Size = new System.Drawing.Size(40, 24);
			this.buttonRegistSav2.TabIndex = 12;
			this.buttonRegistSav2.Text = "登録";
			this.buttonRegistSav2.Click += new System.EventHandler(this.registSavFile);
			// 
			// buttonRegistSav1
			// 
			this.buttonRegistSav1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonRegistSav1.Location = new System.Drawing.Point(406, 64);
			this.buttonRegistSav1.Name = "buttonRegistSav1";
			this.buttonRegistSav1.Size = new System.Drawing.Size(40, 24);
			this.buttonRegistSav1.TabIndex = 7;
			this.buttonRegistSav1.Text = "登録";
			this.buttonRegistSav1.Click += new System.EventHandler(this.registSavFile);
			// 
			// button_setSav2
			// 
			this.button_setSav2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_setSav2.Location = new System.Drawing.Point(312, 104);
			this.button_setSav2.Name = "button_setSav2";
			this.button_setSav2.Size = new System.Drawing.Size(40, 24);
			this.button_setSav2.TabIndex = 10;
			this.button_setSav2.Text = "設定";
			this.button_setSav2.Click += new System.EventHandler(this.setSavFile);
			// 
			// textBox_ImageFile2
			// 
			this.textBox_ImageFile2.Location = new System.Drawing.Point(8, 112);
			this.textBox_ImageFile2.Name = "textBox_ImageFile2";
			this.textBox_ImageFile2.Size = new System.Drawing.Size(296, 19);
			this.textBox_ImageFile2.TabIndex = 9;
			// 
			// label_Sav2
			// 
			this.label_Sav2.Location = new System.Drawing.Point(8, 96);
			this.label_Sav2.Name = "label_Sav2";
			this.label_Sav2.Size = new System.Drawing.Size(288, 16);
			this.label_Sav2.TabIndex = 8;
			this.label_Sav2.Text = "仮想フロッピーディスクファイル2";
			// 
			// button_setSav3
			// 
			this.button_setSav3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_setSav3.Location = new System.Drawing.Point(312, 144);
			this.button_setSav3.Name = "button_setSav3";
			this.button_setSav3.Size = new System.Drawing.Size(40, 24);
			this.button_setSav3.TabIndex = 15;
			this.button_setSav3.Text = "設定";
			this.button_setSav3.Click += new System.EventHandler(this.setSavFile);
			// 
			// textBox_ImageFile3
			// 
			this.textBox_ImageFile3.Location = new System.Drawing.Point(8, 152);
			this.textBox_ImageFile3.Name = "textBox_ImageFile3";
			this.textBox_ImageFile3.Size = new System.Drawing.Size(296, 19);
			this.textBox_ImageFile3.TabIndex = 14;
			// 
			// label_Sav3
			// 
			this.label_Sav3.Location = new System.Drawing.Point(8, 136);
			this.label_Sav3.Name = "label_Sav3";
			this.label_Sav3.Size = new System.Drawing.Size(288, 16);
			this.label_Sav3.TabIndex = 13;
			this.label_Sav3.Text = "仮想フロッピーディスクファイル3";
			// 
			// button_setSav4
			// 
			this.button_setSav4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_setSav4.Location = new System.Drawing.Point(312, 184);
			this.button_setSav4.Name = "button_setSav4";
			this.button_setSav4.Size = new System.Drawing.Size(40, 24);
			this.button_setSav4.TabIndex = 20;
			this.button_setSav4.Text = "設定";
			this.button_setSav4.Click += new System.EventHandler(this.setSavFile);
			// 
			// textBox_ImageFile4
			// 
			this.textBox_ImageFile4.Location = new System.Drawing.Point(8, 192);
			this.textBox_ImageFile4.Name = "textBox_ImageFile4";
			this.textBox_ImageFile4.Size = new System.Drawing.Size(296, 19);
			this.textBox_ImageFile4.TabIndex = 19;
			// 
			// label_Sav4
			// 
			this.label_Sav4.Location = new System.Drawing.Point(8, 176);
			this.label_Sav4.Name = "label_Sav4";
			this.label_Sav4.Size = new System.Drawing.Size(288, 16);
			this.label_Sav4.TabIndex = 18;
			this.label_Sav4.Text = "仮想フロッピーディスクファイル4";
			// 
			// button_clearSav4
			// 
			this.button_clearSav4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_clearSav4.Location = new System.Drawing.Point(360, 184);
			this.button_clearSav4.Name = "button_clearSav4";
			this.button_clearSav4.Size = new System.Drawing.Size(40, 24);
			this.button_clearSav4.TabIndex = 21;
			this.button_clearSav4.Text = "解除";
			this.button_clearSav4.Click += new System.EventHandler(this.clearSavFile);
			// 
			// button_clearSav1
			// 
			this.button_clearSav1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_clearSav1.Location = new System.Drawing.Point(360, 64);
			this.button_clearSav1.Name = "button_clearSav1";
			this.button_clearSav1.Size = new System.Drawing.Size(40, 24);
			this.button_clearSav1.TabIndex = 6;
			this.button_clearSav1.Text = "解除";
			this.button_clearSav1.Click += new System.EventHandler(this.clearSavFile);
			// 
			// button_clearSav2
			// 
			this.button_clearSav2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_clearSav2.Location = new System.Drawing.Point(360, 104);
			this.button_clearSav2.Name = "button_clearSav2";
			this.button_clearSav2.Size = new System.Drawing.Size(40, 24);
			this.button_clearSav2.TabIndex = 11;
			this.button_clearSav2.Text = "解除";
			this.button_clearSav2.Click += new System.EventHandler(this.clearSavFile);
			// 
			// button_clearSav3
			// 
			this.button_clearSav3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_clearSav3.Location = new System.Drawing.Point(360, 144);
			this.button_clearSav3.Name = "button_clearSav3";
			this.button_clearSav3.Size = new System.Drawing.Size(40, 24);
			this.button_clearSav3.TabIndex = 16;
			this.button_clearSav3.Text = "解除";
			this.button_clearSav3.Click += new System.EventHandler(this.clearSavFile);
			// 
			// Form_Main
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(541, 448);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.button_Run);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "Form_Main";
			this.Text = "仮想フロッピーディスクマネージャ";
			this.Load += new System.EventHandler(this.Form_Main_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Form_Main_Closing);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);
		}


		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.DoEvents();
			// Runs the message loop until the main form closes; the form's Load and Closing
			// handlers do all the settings file work.
			Application.Run(new Form_Main());
		}

		protected override void Dispose(bool disposing)
		{
			// The designer container, which owns mainMenu1, is disposed only on an explicit
			// Dispose call, not from the finalizer.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// 台紙フォームがロードされるときに実行されるイベント
		/// </summary>
		private void Form_Main_Load(object sender, System.EventArgs e)
		{
			// テキストボックスを配列にまとめる
			text_Sav = new System.Windows.Forms.TextBox[VFD_FILES];
			// The slot arrays must exist before readPreviousSettings, because setting
			// comboBoxMachines.SelectedIndex there fires setEmulatorInfo, which indexes label_Sav,
			// text_Sav and the slot buttons.
			text_Sav[0] = textBox_ImageFile1;
			text_Sav[1] = textBox_ImageFile2;
			text_Sav[2] = textBox_ImageFile3;
			text_Sav[3] = textBox_ImageFile4;

			// ラベルを配列にまとめる
			label_Sav = new System.Windows.Forms.Label[VFD_FILES];
			label_Sav[0] = label_Sav1;
			label_Sav[1] = label_Sav2;
			label_Sav[2] = label_Sav3;
			label_Sav[3] = label_Sav4;

			// 設定ボタンを配列にまとめる
			button_SetSav = new System.Windows.Forms.Button[VFD_FILES];
			button_SetSav[0] = button_setSav1;
			button_SetSav[1] = button_setSav2;
			button_SetSav[2] = button_setSav3;
			button_SetSav[3] = button_setSav4;

			// 解除ボタンを配列にまとめる
			button_ClearSav = new System.Windows.Forms.Button[VFD_FILES];
			button_ClearSav[0] = button_clearSav1;
			button_ClearSav[1] = button_clearSav2;
			button_ClearSav[2] = button_clearSav3;
			button_ClearSav[3] = button_clearSav4;

			// 登録ボタンを配列にまとめる
			button_RegistSav = new System.Windows.Forms.Button[VFD_FILES];
			button_RegistSav[0] = buttonRegistSav1;
			button_RegistSav[1] = buttonRegistSav2;
			button_RegistSav[2] = buttonRegistSav3;
			button_RegistSav[3] = buttonRegistSav4;

			// データフォルダを探して設定を読み込む
			readSetting();

			// MSX PLAYer の登録名をコンボボックスに設定
			comboBoxMachines.Items.Clear();
			// Descriptions are added in list order, so each combo index equals its index in
			// machines; readSetting must have filled the list first.
			for (int i = 0; i < machines.Count; ++i){
				Machine m = (Machine) machines[i];
				comboBoxMachines.Items.Add(m.Description);
			}

			// 最後だった設定の復元
			readPreviousSettings();
		}

		/// <summary>
		/// アプリケーション終了時の処理
		/// </summary>
		private void Form_Main_Closing(object sender, System.ComponentModel.CancelEventArgs e){
			// Writes all three settings files on every close; failures only show warnings and do
			// not cancel the close, since e.Cancel is never set.
			writeSetting();
		}

		/// <summary>
		/// MSX PLAYer を実行するイベントハンドラ
		/// </summary>
		private void runPlayer(object sender, System.EventArgs e){
			// Shared by the Run button and the F5 menu item.
			executePlayer();
		}

		/// <summary>
		/// MSX PLAYのインスタンスを開始して、終了するまで待つ
		/// </summary>
		private void executePlayer()
		{
			Process exProc;
			// Last write times per slot, recorded for the user's image after it is copied into the
			// emulator's slot file and compared with the slot file after the emulator exits; only
			// slots where both a user path and an emulator file name are set take part.
			DateTime[] beforeLastWriteTime = new DateTime[VFD_FILES];
			DateTime[] afterLastWriteTime  = new DateTime[VFD_FILES];
			FileInfo fileInfo;
			string playerName;

			// check whether the machine is selected
			if (comboBoxMachines.SelectedIndex < 0)
			{
				MessageBox.Show(this, "起動するMSX PLAYerを選択してください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// SelectedIndex was checked above, so it indexes machines directly.
			Machine machine = (Machine) machines[comboBoxMachines.SelectedIndex];
			playerName = machine.ExecutePath;

			// Rejects the launch when two active slots point to the same user file, compared
			// without case, e.g. slot 1 "C:\A.SAV" and slot 3 "c:\a.sav"; a pair counts only if
			// both text boxes and both emulator file names are non-empty, so a blank slot never
			// matches.
			for (int i = 0; i < VFD_FILES; ++i)
			{
				for (int j = i + 1; j < VFD_FILES; ++j)
				{
					if (text_Sav[i].Text.Length > 0 &&
						text_Sav[j].Text.Length > 0 &&
						machine.getSavFileName(i).Length > 0 &&
						machine.getSavFileName(j).Length > 0 &&
						String.Compare(text_Sav[i].Text, text_Sav[j].Text, true) == 0)
					{
						MessageBox.Show(this, "同じファイルを複数の仮想フロッピーディスクに割り当てることはできません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
				}
			}

			// save the last write time of the vfd file to check whether the user's data changed
			for (int i = 0; i < VFD_FILES; ++i){
				if (machine.getSavFileName(i) != null && machine.getSavFileName(i).Length > 0 &&
					text_Sav[i].Text != null && text_Sav[i].Text.Length > 0)
				{
					try {
						// Overwrites the emulator's slot file with the user's image; any failure
						// aborts before the emulator starts, leaving slots that were already
						// copied in place.
						File.Copy(text_Sav[i].Text, machine.getSavFileName(i), true);
					} catch (Exception) {
						MessageBox.Show(this, "仮想フロッピーディスク\n" + text_Sav[i].Text + "\nのコピーに失敗しました。\nファイルを確認してください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
					// Taken from the user's file after the copy; File.Copy keeps the source's last
					// write time, so if the emulator never writes the slot file the two times stay
					// equal and nothing is copied back.
					fileInfo = new FileInfo(text_Sav[i].Text);
					beforeLastWriteTime[i] = fileInfo.LastWriteTime;
				}
			}
			// execute the external process and keep its process identity
			fileInfo = new FileInfo(playerName);
			exProc = new Process();
			exProc.StartInfo.FileName = playerName;
			// Starts the emulator with its own folder as working directory, so its relative paths
			// resolve there.
			exProc.StartInfo.WorkingDirectory = fileInfo.DirectoryName;
			try {
				exProc.Start();
			} catch {
				MessageBox.Show(this, "MSX PLAYerを実行できませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// disable the window while the player is running
			this.Enabled = false;

			// just to make sure waiting for the child process termination
			while (!exProc.HasExited){
				// Pumps messages while polling so the disabled window still repaints; the 1 ms
				// sleep keeps the loop from spinning a core, and the handler does not return until
				// the emulator exits.
				Application.DoEvents();
				// to avoid excess 100% CPU
				System.Threading.Thread.Sleep(1);
			}
			exProc.Dispose();

			// re-enabling the window
			this.Enabled = true;
			// Copy-back: a slot's file is written to the user's path only if its write time
			// differs from the one recorded before launch; a failure is reported for that slot and
			// the remaining slots are still tried.
			for (int i = 0; i < VFD_FILES; ++i){
				if (machine.getSavFileName(i) != null && machine.getSavFileName(i).Length > 0 &&
					text_Sav[i].Text != null && text_Sav[i].Text.Length > 0)
				{
					try {
						fileInfo = new FileInfo(machine.getSavFileName(i));
						afterLastWriteTime[i] = fileInfo.LastWriteTime;
						if (beforeLastWriteTime[i] != afterLastWriteTime[i])
						{
							File.Copy(machine.getSavFileName(i), text_Sav[i].Text, true);
						}
					} catch (Exception) {
						MessageBox.Show(this, "仮想フロッピーディスク\n" + text_Sav[i].Text + "\nへの書き戻しに失敗しました。\nファイルを確認してください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}

			return;
		}

		private void button_regist_Click(object sender, System.EventArgs e)
   		{
			// Adds whatever text is in the combo as a new list entry; empty text and duplicates
			// are added too.
			comboBox_UserFile.Items.Add(comboBox_UserFile.Text);
		}

		private void buttonremove_Click(object sender, System.EventArgs e)
		{
			// Removes only the highlighted entry, and does nothing without a selection; slots
			// already set to that path keep it.
			if (comboBox_UserFile.SelectedIndex != -1){
				comboBox_UserFile.Items.RemoveAt(comboBox_UserFile.SelectedIndex);
			}
		}

		/// <summary>
		/// ユーザファイルを選択するボタンを押した動作
		/// </summary>
		private void button_SelectUserFile_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();

			openFileDialog.Title = "仮想フロッピーディスクファイルの選択";
			openFileDialog.DefaultExt = "sav";
			openFileDialog.Filter = "仮想フロッピーディスクファイル(*.SAV)|*.SAV";
			// The chosen path goes only into the combo text; button_regist_Click adds it to the
			// list, and the set buttons copy it into a slot.
			if (openFileDialog.ShowDialog(this) == DialogResult.OK){
				comboBox_UserFile.Text = openFileDialog.FileName;
			}
		}

		/// <summary>
		/// エミュレータを選択したときの動作
		/// </summary>
		private void setEmulatorInfo(object sender, System.EventArgs e)
		{
			// Relabels each slot from the selected Machine and enables its text box and set and
			// clear buttons only when the machine has a file name for that slot; slots whose
			// description is null keep their previous label and state, and the register buttons
			// are never changed here.
			if (comboBoxMachines.SelectedIndex > -1){
				Machine machine = (Machine)machines[comboBoxMachines.SelectedIndex];
				for (int i = 0; i < VFD_FILES; ++i){
					if (machine.getSavFileDescription(i) != null){
						label_Sav[i].Text = machine.getSavFileDescription(i);
						if (String.IsNullOrEmpty(machine.getSavFileName(i))){
							text_Sav[i].Enabled = false;
							button_SetSav[i].Enabled = false;
							button_ClearSav[i].Enabled = false;
						} else {
							text_Sav[i].Enabled = true;
							button_SetSav[i].Enabled = true;
							button_ClearSav[i].Enabled = true;
						}
					}
				}
			}
		}

		private void setSavFile(object sender, System.EventArgs e)
		{
			for (int i = 0; i < VFD_FILES; ++i)
			{
				// Buttons are matched by reference, so only the slot whose set button raised the
				// event receives the combo text, which may be empty.
				if (sender == button_SetSav[i] &&
					comboBox_UserFile.Text != null)
				{
					text_Sav[i].Text = comboBox_UserFile.Text;
				}
			}
		}

		private void clearSavFile(object sender, System.EventArgs e)
		{
			for (int i = 0; i < VFD_FILES; ++i)
			{
				if (sender == button_ClearSav[i] &&
					comboBox_UserFile.Text != null)
				{
					// Clears only the text box; the emulator's slot file itself is left as it is.
					text_Sav[i].Text = "";
				}
			}
		}

		private void registSavFile(object sender, System.EventArgs e)
		{
			// Without a selected emulator there is no slot file to copy from.
			if (comboBoxMachines.SelectedIndex == -1){
				return;
			}
			for (int i = 0; i < VFD_FILES; ++i)
			{
				if (sender == button_RegistSav[i])
				{
					Machine machine = (Machine)machines[comboBoxMachines.SelectedIndex];
					SaveFileDialog saveFileDialog = new SaveFileDialog();
					saveFileDialog.Title = "保存先仮想フロッピーディスクファイルの指定";
					saveFileDialog.DefaultExt = "sav";
					saveFileDialog.Filter = "仮想フロッピーディスクファイル(*.SAV)|*.SAV";
					if (saveFileDialog.ShowDialog(this) == DialogResult.OK){
						try {
							// Copies the emulator's current slot file for slot i to the chosen
							// path, overwriting it, then lists the copy; if the emulator has no
							// file for this slot the copy throws and only the error message
							// appears.
							File.Copy(machine.getSavFileName(i), saveFileDialog.FileName, true);
							comboBox_UserFile.Items.Add(saveFileDialog.FileName);
						} catch (Exception) {
							MessageBox.Show(this, "仮想フロッピーディスク\n" + saveFileDialog.FileName + "\nへの保存に失敗しました。\nファイルを確認してください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
			}
		}

		/// <summary>
		/// アプリケーションの設定を XML でシリアライズする
		/// </summary>
		private bool writeMachineConfig()
		{
			string path;

			bool isSucceeded = true;

			try {
				// Returns the folder that receives machines.xml; if it cannot be created nothing
				// is written and false is returned.
				path = util.createDataFolder();
			} catch {
				MessageBox.Show(this, "データフォルダを作成できませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			// Writes a Machines root with one Machine per entry holding ExePath, Description and
			// exactly Machine.MaxSavFiles SavFile elements of Name and Description; null values
			// become empty elements. readMachineConfig reads this same shape, and the CRLF
			// whitespace only formats the file.
			XmlTextWriter XmlDoc = new XmlTextWriter(path + @"\machines.xml", System.Text.Encoding.UTF8);
			try
			{
				XmlDoc.WriteStartDocument();
				XmlDoc.WriteWhitespace("\r\n");
				XmlDoc.WriteStartElement("Machines");
				XmlDoc.WriteWhitespace("\r\n");

				for (int i = 0; i < machines.Count; ++i)
				{
					Machine machine = (Machine)machines[i];
					XmlDoc.WriteStartElement("Machine");
					XmlDoc.WriteWhitespace("\r\n");

					XmlDoc.WriteStartElement("ExePath");
					if (machine.ExecutePath != null){
						XmlDoc.WriteString(machine.ExecutePath);
					}
					XmlDoc.WriteEndElement();
					XmlDoc.WriteWhitespace("\r\n");

					XmlDoc.WriteStartElement("Description");
					if (machine.Description != null){
						XmlDoc.WriteString(machine.Description);
					}
					XmlDoc.WriteEndElement();
					XmlDoc.WriteWhitespace("\r\n");

					// Slots are written by position, so readMachineConfig can restore them by
					// counting SavFile elements.
					for (int j = 0; j < Machine.MaxSavFiles; ++j)
					{
						XmlDoc.WriteStartElement("SavFile");
						XmlDoc.WriteWhitespace("\r\n");

						XmlDoc.WriteStartElement("Name");
						if (machine.getSavFileName(j) != null){
							XmlDoc.WriteString(machine.getSavFileName(j));
						}
						XmlDoc.WriteEndElement();
						XmlDoc.WriteWhitespace("\r\n");

						XmlDoc.WriteStartElement("Description");
						if (machine.getSavFileDescription(j) != null){
							XmlDoc.WriteString(machine.getSavFileDescription(j));
						}
						XmlDoc.WriteEndElement();
						XmlDoc.WriteWhitespace("\r\n");

						XmlDoc.WriteEndElement();
						XmlDoc.WriteWhitespace("\r\n");
					}

					XmlDoc.WriteEndElement();
					XmlDoc.WriteWhitespace("\r\n");
				}

				XmlDoc.WriteEndElement();
				XmlDoc.WriteWhitespace("\r\n");
				XmlDoc.WriteEndDocument();
			}
			catch
			{
				isSucceeded = false;
				MessageBox.Show(this, "設定を保存できませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			finally
			{
				// Closing in finally releases the file whether or not writing succeeded.
				XmlDoc.Close();
			}

			return isSucceeded;
		}

		// writeSavsListメソッド
		/**
			<summary>
			仮想フロッピーディスクファイルの一覧をXML形式で出力する

			VFD1ファイルあたり1要素を出力する
			</summary>
		*/
		private bool writeSavsList()
		{
			string path;

			bool isSucceeded = true;

			try {
				path = util.createDataFolder();
			} catch {
				MessageBox.Show(this, "データフォルダを作成できませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			// ImageFiles gets one ImageFile element with one Path per combo list entry, in list
			// order; readSavsList adds them back in the same order.
			XmlTextWriter XmlDoc = new XmlTextWriter(path + @"\ImageFiles.xml", System.Text.Encoding.UTF8);
			try
			{
				XmlDoc.WriteStartDocument();
				XmlDoc.WriteWhitespace("\r\n");
				XmlDoc.WriteStartElement("ImageFiles");
				XmlDoc.WriteWhitespace("\r\n");

				for (int i = 0; i < comboBox_UserFile.Items.Count; ++i){
					XmlDoc.WriteStartElement("ImageFile");
					XmlDoc.WriteWhitespace("\r\n");

					XmlDoc.WriteStartElement("Path");
					if(comboBox_UserFile.Items[i] != null){
						// The cast holds because every handler adds list entries as strings.
						XmlDoc.WriteString((string)comboBox_UserFile.Items[i]);
					}

					XmlDoc.WriteEndElement();
					XmlDoc.WriteWhitespace("\r\n");

					XmlDoc.WriteEndElement();
					XmlDoc.WriteWhitespace("\r\n");
				}
				XmlDoc.WriteEndElement();
				XmlDoc.WriteWhitespace("\r\n");
				XmlDoc.WriteEndDocument();
			}
			catch
			{
				isSucceeded = false;
				MessageBox.Show(this, "設定を保存できませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			finally
			{
				XmlDoc.Close();
			}
			return isSucceeded;
		}

		/// <summary>
		/// アプリケーションの終了時の設定を XML でシリアライズの上、ファイルに書き込む
		/// </summary>
		private bool writeCurrentSettings()
		{
			Setting s = new Setting();
			// SelectedIndex is -1 when no emulator is chosen and is stored as is.
			s.LastSelectedEmulator = comboBoxMachines.SelectedIndex;
			s.SavFile1 = textBox_ImageFile1.Text;
			s.SavFile2 = textBox_ImageFile2.Text;
			s.SavFile3 = textBox_ImageFile3.Text;
			s.SavFile4 = textBox_ImageFile4.Text;
			s.IsFirstRun = false;

			XmlSerializer xs = new XmlSerializer(typeof(Setting));

			string path;

			try {
				path = util.createDataFolder();
			} catch {
				MessageBox.Show(this, "データフォルダを作成できませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			try {
				// FileMode.Create truncates an existing Setting.xml before the XmlSerializer
				// writes the new content.
				using (System.IO.FileStream fs =
						   new System.IO.FileStream(path + @"\Setting.xml",
						   System.IO.FileMode.Create)) {
					xs.Serialize(fs, s);
				}
			} catch {
				MessageBox.Show(this, "設定を保存できませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			return true;
		}
		/// <summary>
		/// Writes machines.xml, ImageFiles.xml and Setting.xml in that order and stops at the first
		/// failure, leaving the later files as they were; each writer shows its own message.
		/// </summary>
		private void writeSetting(){
			try {
				util.createDataFolder();
			} catch {
				MessageBox.Show(this, "データフォルダを作成できませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if (!writeMachineConfig()){
				return;
			}
			if (!writeSavsList()){
				return;
			}
			if (! writeCurrentSettings()){
				return;
			}

			return;
		}

		/**
			<summary>
			エミュレータの設定ファイルを読み込む
			</summary>
			<param name="filename">読み込むファイルのパス</param>
			<returns>成功を返す</returns>
		*/
		private bool readMachineConfig(string filename)
		{
			bool isSucceeded = true;
			FileStream fs;

			try {
				// A missing file yields false and leaves machines unchanged.
				fs = new FileStream(filename, FileMode.Open);
			} catch (FileNotFoundException) {
				return false;
			}

			XmlTextReader XmlDoc = new XmlTextReader(fs);

			int saveVfdFileIndex = 0;

			try {
				// Parsing is a flat scan: after the root, each Machine start element stores the
				// previous entry and begins a new one, child elements fill the current entry, and
				// anything else, such as end tags, is skipped with Read. The last entry is added
				// once EOF is reached, and if the first child is not a Machine nothing is added.
				XmlDoc.ReadStartElement("Machines");

				if (XmlDoc.IsStartElement("Machine")){
					Machine machine = new Machine();
					saveVfdFileIndex = 0;
					XmlDoc.ReadStartElement("Machine");

					while(!XmlDoc.EOF){
						if (XmlDoc.IsStartElement("Machine")){
							machines.Add(machine);
							machine = new Machine();
							saveVfdFileIndex = 0;
							XmlDoc.ReadStartElement("Machine");
						} else if (XmlDoc.IsStartElement("ExePath")){
							// ExePath and Description at Machine level go to the entry itself; the
							// Description inside a SavFile is read by the inner loop instead.
							machine.ExecutePath = XmlDoc.ReadElementString("ExePath");
						} else if (XmlDoc.IsStartElement("Description")){
							machine.Description = XmlDoc.ReadElementString("Description");
						} else if (XmlDoc.IsStartElement("SavFile")){
							// Reads Name and Description pairs until the SavFile end tag breaks
							// the inner loop; saveVfdFileIndex counts SavFile elements within this
							// Machine, so the third SavFile fills slot 2, and any beyond
							// Machine.MaxSavFiles are read but dropped.
							XmlDoc.ReadStartElement("SavFile");
							while(true) {
								if (XmlDoc.IsStartElement("Name")){
									string fileName = XmlDoc.ReadElementString("Name");
									if (fileName != null){
										if (saveVfdFileIndex < Machine.MaxSavFiles){
											machine.setSavFileName(fileName, saveVfdFileIndex);
										}
									}
								} else if (XmlDoc.IsStartElement("Description")){
									string description = XmlDoc.ReadElementString("Description");
									if (description != null){
										if (saveVfdFileIndex < Machine.MaxSavFiles){
											machine.setSavFileDescription(description, saveVfdFileIndex);
										}
									}
								} else {
									break;
								}
							}
							saveVfdFileIndex++;
						} else {
							XmlDoc.Read();
						}
					}
					machines.Add(machine);
				}
			} catch (XmlException) {
				// A malformed file stops reading, but entries already added to machines stay in
				// the list.
				isSucceeded = false;
			} finally {
				XmlDoc.Close();
			}

			return isSucceeded;
		}

		/// <summary>
		/// VFDファイル一覧ファイルを読み込んで、実際にフォームに表示する部分
		/// </summary>
		private bool readSavsList()
		{
			string dataFolderPath;
			bool isSucceeded = true;

			try {
				// No data folder means no saved image list, so the combo starts empty.
				dataFolderPath = util.getDataFolder();
			} catch (DirectoryNotFoundException) {
				return false;
			}

			// Xmlを読み込むパスを指定する
			string path = dataFolderPath + @"\ImageFiles.xml";
			FileStream fs;
			try {
				fs = new FileStream(path, FileMode.Open);
			} catch (FileNotFoundException) {
				return false;
			}

			// Xmlファイルを読み込む
			// 正しい<ImageFile>要素はあるか
			XmlTextReader XmlDoc = new XmlTextReader(fs);
			try {
				XmlDoc.ReadStartElement("ImageFiles");
				if (XmlDoc.IsStartElement("ImageFile")){
					XmlDoc.ReadStartElement("ImageFile");
					while (!XmlDoc.EOF){
						if (XmlDoc.IsStartElement("ImageFile")){
							XmlDoc.ReadStartElement("ImageFile");
						} else if (XmlDoc.IsStartElement("Path")){
							string s = XmlDoc.ReadElementString("Path");
							// Paths are added as read, so duplicates in the file stay duplicates
							// in the list.
							comboBox_UserFile.Items.Add(s);
						} else {
							XmlDoc.Read();
						}
					}
				}

			} catch (XmlException) {
				isSucceeded = false;
			} finally {
				XmlDoc.Close();
			}

			return isSucceeded;
		}


		private bool readPreviousSettings()
		{
			string dataFolderPath;

			Setting s;

			// データフォルダのパスを取得する。
			try {
				dataFolderPath = util.getDataFolder();
			} catch (DirectoryNotFoundException) {
				return false;
			}

			// Settingファイルを読み込むパスを指定する
			string path = dataFolderPath + @"\Setting.xml";

			XmlSerializer xs = new XmlSerializer(typeof(Setting));
			try {
				using (System.IO.FileStream fs =
						   new System.IO.FileStream(path,
						   System.IO.FileMode.Open)) {
					s = (Setting)xs.Deserialize(fs);
				}
			} catch {
				// Any failure to open or deserialize, including a missing file, falls back to a
				// default Setting, so the controls still receive values.
				s = new Setting();
			}

			// Setting the index fires setEmulatorInfo, which relabels the slots before the saved
			// paths are restored below.
			comboBoxMachines.SelectedIndex = s.LastSelectedEmulator;
			textBox_ImageFile1.Text = s.SavFile1;
			textBox_ImageFile2.Text = s.SavFile2;
			textBox_ImageFile3.Text = s.SavFile3;
			textBox_ImageFile4.Text = s.SavFile4;

			return true;
		}

		private void readSetting(){
			string dataFolderPath;

			// データフォルダのパスを取得する。
			try {
				// A missing data folder is treated as a first run: machines.xml is read from
				// beside the executable and its placeholders are expanded, and no image list is
				// read.
				dataFolderPath = util.getDataFolder();
			} catch(System.IO.DirectoryNotFoundException) {
				FileInfo fileInfo = new FileInfo (Application.ExecutablePath);
				string applicationRootDirectory = fileInfo.DirectoryName;

				readMachineConfig(applicationRootDirectory + @"\machines.xml");

				// 実行ファイルの場所によってパスを調整
				adjustDirectory();

				return;
			}

			// 設定を保存したパスを指定する
			string machinesFilePath = dataFolderPath + @"\machines.xml";

			// Paths from the data folder are used as stored; after a first run they are the
			// expanded values that writeMachineConfig saved.
			readMachineConfig(machinesFilePath);

			// 前回の仮想フロッピーイメージのリストを復元する。
			readSavsList();
		}

		/// <summary>
		/// Replaces the literal tokens %PROGRAM FILES% and %APPLICATION DATA% with this user's
		/// folders, e.g. "%PROGRAM FILES%\X\x.exe" becomes "C:\Program Files\X\x.exe" when
		/// ProgramFiles is C:\Program Files; executable paths get only the first token, slot file
		/// names get both.
		/// </summary>
		private void adjustDirectory(){
			string programFiles = Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
			string applicationData  = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

			for (int i = 0; i < machines.Count; ++i){
				Machine machine = (Machine) machines[i];
				machine.ExecutePath = machine.ExecutePath.Replace("%PROGRAM FILES%", programFiles);
				for (int j = 0; j < Machine.MaxSavFiles; ++j){
					machine.setSavFileName(machine.getSavFileName(j).Replace("%PROGRAM FILES%", programFiles), j);
					machine.setSavFileName(machine.getSavFileName(j).Replace("%APPLICATION DATA%", applicationData), j);
				}
			}
		}

		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			// Saves the settings before Application.Exit closes the form.
			writeSetting();
			Application.Exit();
		}

		private void VersionInfo(object sender, System.EventArgs e)
		{
			aboutForm af = new aboutForm();
			af.ShowDialog(this);
		}

		private void ImportDSK(object sender, System.EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();

			openFileDialog.Title = "ディスクイメージの選択";
			openFileDialog.DefaultExt = "sav";
			openFileDialog.Filter = "ディスクイメージ(*.DSK)|*.DSK";

			if (openFileDialog.ShowDialog(this) != DialogResult.OK){
				return;
			}
			string importsrc = openFileDialog.FileName;

			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Title = "仮想フロッピーディスクファイル名の指定";
			saveFileDialog.DefaultExt = "sav";
			saveFileDialog.Filter = "仮想フロッピーディスクファイル(*.SAV)|*.SAV";
			if (saveFileDialog.ShowDialog(this) != DialogResult.OK){
				return;
			}
			string importdst = saveFileDialog.FileName;

			// execute the external process and keep its process identity
			Process exProc = new Process();
			// Runs the dsk2sav helper hidden, from the executable's folder, with source and
			// destination each quoted so paths with spaces stay single arguments; after it exits
			// the destination is listed without checking the exit code or whether the file was
			// made.
			exProc.StartInfo.FileName  = "dsk2sav";
			exProc.StartInfo.Arguments = "\"" + importsrc + "\" \"" + importdst + "\"";
			exProc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

			FileInfo fileInfo = new FileInfo (
				Process.GetCurrentProcess().MainModule.FileName);
			exProc.StartInfo.WorkingDirectory = fileInfo.DirectoryName;

			try {      
				exProc.Start();
			} catch {
				MessageBox.Show(this, "インポートを実行できませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			exProc.WaitForExit();
			exProc.Dispose();
			comboBox_UserFile.Items.Add(importdst);

			return;
		}

		private void importFile(object sender, System.EventArgs e)
		{
			// The target image is the combo text, not the highlighted entry, and must be filled in
			// before the file dialog appears.
			string importDataFile = comboBox_UserFile.Text;
			if (importDataFile.Length < 1){
				MessageBox.Show("インポート先の仮想フロッピーディスクファイルを選択してください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Title = "インポートするファイルの選択";
			openFileDialog.DefaultExt = "";
			openFileDialog.Filter = "すべてのファイル(*.*)|*.*";
			openFileDialog.Multiselect = true;
			if (openFileDialog.ShowDialog(this) != DialogResult.OK){
				return;
			}
			// file2sav runs once per chosen file, one after another, each waited for; if a start
			// fails the remaining files are skipped.
			for (int i = 0; i < openFileDialog.FileNames.Length; ++i){
				// １回の処理で１ファイル（複数ファイルが選択されたときは複数回実行する）
				string importFile = openFileDialog.FileNames[i];

				// execute the external process and keep its process identity
				Process exProc = new Process();
				exProc.StartInfo.FileName = "file2sav";
				exProc.StartInfo.Arguments = "\"" + importDataFile + "\" \"" + importFile + "\"";
				exProc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				FileInfo fileInfo = new FileInfo (Process.GetCurrentProcess().MainModule.FileName);
				exProc.StartInfo.WorkingDirectory = fileInfo.DirectoryName;

				try {
					exProc.Start();
				} catch {
					MessageBox.Show(this, "インポートを実行できませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;
				}
				exProc.WaitForExit ();
				exProc.Dispose();
			}
			return;
		}

		private void createEmpty(object sender, System.EventArgs e){
			SaveFileDialog saveFileDialog = new SaveFileDialog();

			saveFileDialog.Title = "仮想フロッピーディスクファイル名の指定";
			saveFileDialog.DefaultExt = "sav";
			saveFileDialog.Filter = "仮想フロッピーディスクファイル(*.SAV)|*.SAV";
			if (saveFileDialog.ShowDialog(this) != DialogResult.OK){
				return;
			}
			string fileName = saveFileDialog.FileName;

			if (fileName.Length < 1) {
				MessageBox.Show("作成する仮想フロッピーディスクファイルを指定してください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// 書き込み用ストリーム
			BinaryWriter writer;				

			// FileMode.Create replaces any existing file of that name.
			try {
				// バイナリで書き込み用に開く
				writer = new BinaryWriter(new FileStream(fileName, FileMode.Create));
			} catch {
				MessageBox.Show(this, "仮想フロッピーディスクファイルを作成できませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			try {
				// Each record is a 4-byte header whose first byte is the record number, followed
				// by a 512-byte sector, so every record is 516 bytes.
				byte[] d = new byte[HEADERBYTE];
				byte[] p = new byte[BYTEPERSECTOR];
					
				d.Initialize();
				p.Initialize();
					
				// FDS (double side disk format), 9 sectors per track and 80 tracks per side real disc image sector mapping initialization
				d[0] = 1;
				// Records 1 and 4 carry the same first three data bytes; the rest of each of these
				// records is zero.
				p[0] = 0xf9;
				p[1] = 0xff;
				p[2] = 0xff;
				writer.Write(d, 0, HEADERBYTE);
				writer.Write(p, 0, BYTEPERSECTOR);
				d[0] = 4;
				writer.Write(d, 0, HEADERBYTE);
				writer.Write(p, 0, BYTEPERSECTOR);

				// Array.Initialize leaves byte elements unchanged, so the loops below set the
				// first three bytes back to zero themselves and overwrite d[0] on each pass.
				d.Initialize();
				p.Initialize();
					
				// both sides disc VFD file initialization
				for (int i = 2; i < 4; ++i) {
					// The remaining records are all-zero sectors written in the order 2, 3, 5, 6,
					// then 7 to 13, so with records 1 and 4 the file holds 13 records, 13 × 516 =
					// 6708 bytes.
					d[0] = (byte)i;
					p[0] = 0x00;
					p[1] = 0x00;
					p[2] = 0x00;
					writer.Write(d, 0, HEADERBYTE);
					writer.Write(p, 0, BYTEPERSECTOR);
				}
				for (int i = 5; i < 7; ++i) {
					d[0] = (byte)i;
					p[0] = 0x00;
					p[1] = 0x00;
					p[2] = 0x00;
					writer.Write(d, 0, HEADERBYTE);
					writer.Write(p, 0, BYTEPERSECTOR);
				}
				for (int i = 7; i < 14; ++i) {
					d[0] = (byte)i;
					p[0] = 0x00;
					p[1] = 0x00;
					p[2] = 0x00;
					writer.Write(d, 0, HEADERBYTE);
					writer.Write(p, 0, BYTEPERSECTOR);
				}
			} catch (IOException) {
				MessageBox.Show(this, "書き込みに失敗しました。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			} finally{
				writer.Close();
			}
			// Reached only when every record was written; an IOException returns before this,
			// after the writer is closed.
			comboBox_UserFile.Items.Add(saveFileDialog.FileName);

			return;
		}

		private void showMachineConfig(object sender, System.EventArgs e){
			MachineConfigDialog dialog = new MachineConfigDialog();
			// The dialog is handed the machines list itself; afterwards the combo is rebuilt from
			// that list so the indices line up again, and the rebuilt combo starts with no
			// selection.
			dialog.MachineConfig = machines;
			dialog.ShowDialog(this);
			dialog.Dispose();
			comboBoxMachines.Items.Clear();
			if (machines.Count > 0){
				foreach (Machine machine in machines){
					comboBoxMachines.Items.Add(machine.Description);
				}
			}
		}

		private void editSavFile(object sender, System.EventArgs e)
		{
			if (comboBox_UserFile.Text == null || comboBox_UserFile.Text.Length == 0){
				MessageBox.Show(this, "編集するファイルを指定してください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// A FileInfo built from a bare name resolves against the current directory, which
			// becomes the editor's working directory.
			FileInfo fileInfo = new FileInfo ("SavList");
			Process exProc = new Process();
			exProc.StartInfo.FileName = "SavList";
			// The editor gets the combo text as its only argument and is not waited for.
			exProc.StartInfo.Arguments  = "\"" + comboBox_UserFile.Text + "\"";
			exProc.StartInfo.WorkingDirectory = fileInfo.DirectoryName;
			try {      
				exProc.Start();
			} catch {
				MessageBox.Show(this, "SavListを起動できません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			exProc.Dispose();
		}

		private void showHelp(object sender, System.EventArgs e)
		{
			try {
				FileInfo fileInfo = new FileInfo (Process.GetCurrentProcess().MainModule.FileName);
				// Opens the help page through its file association; any failure is ignored
				// silently.
				Process.Start(fileInfo.DirectoryName + @"\VDmanHelp.html");
			} catch (Exception) {
			}
		}
	}
}
