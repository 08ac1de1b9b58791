/*
 * Edits a list of Machine profiles in place. The combo box holds one entry per profile, in list
 * order, so a combo index is also a list index. Choosing an entry copies that profile into the
 * text boxes and records its index in nowSelected. Add builds a new profile from the boxes and
 * appends it, Change writes the boxes back into the profile at nowSelected, and Delete removes the
 * profile from both the list and the combo box. Edits go straight into the list the caller passed
 * in, so MachineConfig must be set before the user can add or delete.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.IO;

namespace VDMan
{
	/// <summary>
	/// 仮想マシンの設定ダイアログの表示と設定を扱うクラス。
	/// 実際の変更情報は MachineConfig プロパティの配列で保持する
	/// </summary>
	public class MachineConfigDialog : BaseForm
	{
        #region 部品宣言
        private System.Windows.Forms.Button buttonEnd;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBoxMachine;
		private System.Windows.Forms.Button buttonAddMachine;
		private System.Windows.Forms.ComboBox comboBoxMachine;
		private System.Windows.Forms.Button buttonApplyConfig;
		private System.Windows.Forms.Button buttonDelete;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label labelSav4;
		private System.Windows.Forms.TextBox textBox_Sav4;
		private System.Windows.Forms.Button button_Sav4;
		private System.Windows.Forms.Label labelSav3;
		private System.Windows.Forms.TextBox textBox_Sav3;
		private System.Windows.Forms.Button button_Sav3;
		private System.Windows.Forms.Label labelSav2;
		private System.Windows.Forms.TextBox textBox_Sav2;
		private System.Windows.Forms.Button button_Sav2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox_ExeFile;
		private System.Windows.Forms.Button btnPlayer;
		private System.Windows.Forms.Label labelSav1;
		private System.Windows.Forms.TextBox textBox_Sav1;
		private System.Windows.Forms.Button button_Sav1;
        private System.Windows.Forms.TextBox textBox_SavDesc1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBox_SavDesc2;
        private System.Windows.Forms.TextBox textBox_SavDesc3;
        private System.Windows.Forms.TextBox textBox_SavDesc4;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components;

        #endregion
        /// <summary>
        /// 仮想マシン設定のリスト
        /// </summary>
        private ArrayList config;

        /// <summary>
        /// 仮想マシン設定のリスト
        /// </summary>
        public ArrayList MachineConfig
		{
			get{ return config; }
			set
			{
				// The list is kept by reference, so every later add, change or delete alters the
				// caller's own list.
				config = value;

				// The items are rebuilt from scratch in list order, which keeps combo index i
				// pointing at config[i]; a null list throws at config.Count below.
				comboBoxMachine.Items.Clear();
				Machine machine;
            
				for( int i=0 ; i<config.Count ; i++ )
				{
					machine = (Machine)config[i];
					comboBoxMachine.Items.Add( machine.Description );
				}
			}
		}

        /// <summary>
        /// 現在選択されている Comboboxのボックス番号。
        /// 現在選択されている項目の調査を減らすために使う。
        /// </summary>
        private int nowSelected;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MachineConfigDialog()
		{
			InitializeComponent();
			// -1 means no profile is loaded, so changeConfig does nothing and the first selection
			// of any index always fills the boxes.
			nowSelected = -1;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region Windows フォーム デザイナで生成されたコード 
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonEnd = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.labelSav4 = new System.Windows.Forms.Label();
            this.textBox_Sav4 = new System.Windows.Forms.TextBox();
            this.button_Sav4 = new System.Windows.Forms.Button();
            this.labelSav3 = new System.Windows.Forms.Label();
            this.textBox_Sav3 = new System.Windows.Forms.TextBox();
            this.button_Sav3 = new System.Windows.Forms.Button();
            this.labelSav2 = new System.Windows.Forms.Label();
            this.textBox_Sav2 = new System.Windows.Forms.TextBox();
            this.button_Sav2 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox_ExeFile = new System.Windows.Forms.TextBox();
            this.btnPlayer = new System.Windows.Forms.Button();
            this.labelSav1 = new System.Windows.Forms.Label();
            this.textBox_Sav1 = new System.Windows.Forms.TextBox();
            this.button_Sav1 = new System.Windows.Forms.Button();
            this.textBox_SavDesc1 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.textBox_SavDesc2 = new System.Windows.Forms.TextBox();
            this.textBox_SavDesc3 = new System.Windows.Forms.TextBox();
            this.textBox_SavDesc4 = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.groupBoxMachine = new System.Windows.Forms.GroupBox();
            this.buttonAddMachine = new System.Windows.Forms.Button();
            this.comboBoxMachine = new System.Windows.Forms.ComboBox();
            this.buttonApplyConfig = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBoxMachine.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonEnd
            // 
            this.buttonEnd.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonEnd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonEnd.Location = new System.Drawing.Point(464, 392);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.Size = new System.Drawing.Size(64, 24);
            this.buttonEnd.TabIndex = 2;
            this.buttonEnd.Text = "終了(&E)";
            this.buttonEnd.Click += new System.EventHandler(this.buttonEnd_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.labelSav4);
            this.groupBox1.Controls.Add(this.textBox_Sav4);
            this.groupBox1.Controls.Add(this.button_Sav4);
            this.groupBox1.Controls.Add(this.labelSav3);
            this.groupBox1.Controls.Add(this.textBox_Sav3);
            this.groupBox1.Controls.Add(this.button_Sav3);
            this.groupBox1.Controls.Add(this.labelSav2);
            this.groupBox1.Controls.Add(this.textBox_Sav2);
            this.groupBox1.Controls.Add(this.button_Sav2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.textBox_ExeFile);
            this.groupBox1.Controls.Add(this.btnPlayer);
            this.groupBox1.Controls.Add(this.labelSav1);
            this.groupBox1.Controls.Add(this.textBox_Sav1);
            this.groupBox1.Controls.Add(this.button_Sav1);
            this.groupBox1.Controls.Add(this.textBox_SavDesc1);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.textBox_SavDesc2);
            this.groupBox1.Controls.Add(this.textBox_SavDesc3);
            this.groupBox1.Controls.Add(this.textBox_SavDesc4);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Location = new System.Drawing.Point(8, 64);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(520, 320);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "仮想マシンの情報";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(32, 99);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(48, 16);
            this.label3.TabIndex = 8;
            this.label3.Text = "説明：";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(32, 75);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 16);
            this.label2.TabIndex = 5;
            this.label2.Text = "パス：";
            // 
            // labelSav4
            // 
            this.labelSav4.Location = new System.Drawing.Point(24, 251);
            this.labelSav4.Name = "labelSav4";
            this.labelSav4.Size = new System.Drawing.Size(240, 16);
            this.labelSav4.TabIndex = 22;
            this.labelSav4.Text = "MSX PLAYerの仮想フロッピーディスクファイル4";
            // 
            // textBox_Sav4
            // 
            this.textBox_Sav4.Location = new System.Drawing.Point(80, 267);
            this.textBox_Sav4.Name = "textBox_Sav4";
            this.textBox_Sav4.Size = new System.Drawing.Size(384, 19);
            this.textBox_Sav4.TabIndex = 24;
            // 
            // button_Sav4
            // 
            this.button_Sav4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button_Sav4.Location = new System.Drawing.Point(472, 259);
            this.button_Sav4.Name = "button_Sav4";
            this.button_Sav4.Size = new System.Drawing.Size(24, 24);
            this.button_Sav4.TabIndex = 25;
            this.button_Sav4.Text = "...";
            this.button_Sav4.Click += new System.EventHandler(this.selectSavFile);
            // 
            // labelSav3
            // 
            this.labelSav3.Location = new System.Drawing.Point(24, 187);
            this.labelSav3.Name = "labelSav3";
            this.labelSav3.Size = new System.Drawing.Size(240, 16);
            this.labelSav3.TabIndex = 16;
            this.labelSav3.Text = "MSX PLAYerの仮想フロッピーディスクファイル3";
            // 
            // textBox_Sav3
            // 
            this.textBox_Sav3.Location = new System.Drawing.Point(80, 203);
            this.textBox_Sav3.Name = "textBox_Sav3";
            this.textBox_Sav3.Size = new System.Drawing.Size(384, 19);
            this.textBox_Sav3.TabIndex = 18;
            // 
            // button_Sav3
            // 
            this.button_Sav3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button_Sav3.Location = new System.Drawing.Point(472, 195);
            this.button_Sav3.Name = "button_Sav3";
            this.button_Sav3.Size = new System.Drawing.Size(24, 24);
            this.button_Sav3.TabIndex = 19;
            this.button_Sav3.Text = "...";
            this.button_Sav3.Click += new System.EventHandler(this.selectSavFile);
            // 
            // labelSav2
            // 
            this.labelSav2.Location = new System.Drawing.Point(24, 123);
            this.labelSav2.Name = "labelSav2";
            this.labelSav2.Size = new System.Drawing.Size(240, 16);
            this.labelSav2.TabIndex = 10;
            this.labelSav2.Text = "MSX PLAYerの仮想フロッピーディスクファイル2";
            // 
            // textBox_Sav2
            // 
            this.textBox_Sav2.Location = new System.Drawing.Point(80, 139);
            this.textBox_Sav2.Name = "textBox_Sav2";
            this.textBox_Sav2.Size = new System.Drawing.Size(384, 19);
            this.textBox_Sav2.TabIndex = 12;
            // 
            // button_Sav2
            // 
            this.button_Sav2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button_Sav2.Location = new System.Drawing.Point(472, 131);
            this.button_Sav2.Name = "button_Sav2";
            this.button_Sav2.Size = new System.Drawing.Size(24, 24);
            this.button_Sav2.TabIndex = 13;
            this.button_Sav2.Text = "...";
            this.button_Sav2.Click += new System.EventHandler(this.selectSavFile);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(24, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(208, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "MSX PLAYerのパス";
            // 
            // textBox_ExeFile
            // 
            this.textBox_ExeFile.Location = new System.Drawing.Point(80, 35);
            this.textBox_ExeFile.Name = "textBox_ExeFile";
            this.textBox_ExeFile.Size = new System.Drawing.Size(384, 19);
            this.textBox_ExeFile.TabIndex = 2;
            // 
            // btnPlayer
            // 
            this.btnPlayer.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnPlayer.Location = new System.Drawing.Point(472, 27);
            this.btnPlayer.Name = "btnPlayer";
            this.btnPlayer.Size = new System.Drawing.Size(24, 24);
            this.btnPlayer.TabIndex = 3;
            this.btnPlayer.Text = "...";
            this.btnPlayer.Click += new System.EventHandler(this.selectEmulator);
            // 
            // labelSav1
            // 
            this.labelSav1.Location = new System.Drawing.Point(24, 59);
            this.labelSav1.Name = "labelSav1";
            this.labelSav1.Size = new System.Drawing.Size(240, 16);
            this.labelSav1.TabIndex = 4;
            this.labelSav1.Text = "MSX PLAYerの仮想フロッピーディスクファイル1";
            // 
            // textBox_Sav1
            // 
            this.textBox_Sav1.Location = new System.Drawing.Point(80, 75);
            this.textBox_Sav1.Name = "textBox_Sav1";
            this.textBox_Sav1.Size = new System.Drawing.Size(384, 19);
            this.textBox_Sav1.TabIndex = 6;
            // 
            // button_Sav1
            // 
            this.button_Sav1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button_Sav1.Location = new System.Drawing.Point(472, 67);
            this.button_Sav1.Name = "button_Sav1";
            this.button_Sav1.Size = new System.Drawing.Size(24, 24);
            this.button_Sav1.TabIndex = 7;
            this.button_Sav1.Text = "...";
            this.button_Sav1.Click += new System.EventHandler(this.selectSavFile);
            // 
            // textBox_SavDesc1
            // 
            this.textBox_SavDesc1.Location = new System.Drawing.Point(80, 99);
            this.textBox_SavDesc1.Name = "textBox_SavDesc1";
            this.textBox_SavDesc1.Size = new System.Drawing.Size(384, 19);
            this.textBox_SavDesc1.TabIndex = 9;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(32, 139);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(48, 16);
            this.label4.TabIndex = 11;
            this.label4.Text = "パス：";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(32, 163);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(48, 16);
            this.label5.TabIndex = 14;
            this.label5.Text = "説明：";
            // 
            // textBox_SavDesc2
            // 
            this.textBox_SavDesc2.Location = new System.Drawing.Point(80, 163);
            this.textBox_SavDesc2.Name = "textBox_SavDesc2";
            this.textBox_SavDesc2.Size = new System.Drawing.Size(384, 19);
            this.textBox_SavDesc2.TabIndex = 15;
            // 
            // textBox_SavDesc3
            // 
            this.textBox_SavDesc3.Location = new System.Drawing.Point(80, 227);
            this.textBox_SavDesc3.Name = "textBox_SavDesc3";
            this.textBox_SavDesc3.Size = new System.Drawing.Size(384, 19);
            this.textBox_SavDesc3.TabIndex = 21;
            // 
            // textBox_SavDesc4
            // 
            this.textBox_SavDesc4.Location = new System.Drawing.Point(80, 291);
            this.textBox_SavDesc4.Name = "textBox_SavDesc4";
            this.textBox_SavDesc4.Size = new System.Drawing.Size(384, 19);
            this.textBox_SavDesc4.TabIndex = 27;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(32, 203);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(48, 16);
            this.label6.TabIndex = 17;
            this.label6.Text = "パス：";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(32, 227);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(48, 16);
            this.label7.TabIndex = 20;
            this.label7.Text = "説明：";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(32, 267);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(48, 16);
            this.label8.TabIndex = 23;
            this.label8.Text = "パス：";
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(32, 291);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(48, 16);
            this.label9.TabIndex = 26;
            this.label9.Text = "説明：";
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(32, 35);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(48, 16);
            this.label10.TabIndex = 1;
            this.label10.Text = "パス：";
            // 
            // groupBoxMachine
            // 
            this.groupBoxMachine.Controls.Add(this.buttonAddMachine);
            this.groupBoxMachine.Controls.Add(this.comboBoxMachine);
            this.groupBoxMachine.Controls.Add(this.buttonApplyConfig);
            this.groupBoxMachine.Controls.Add(this.buttonDelete);
            this.groupBoxMachine.Location = new System.Drawing.Point(8, 8);
            this.groupBoxMachine.Name = "groupBoxMachine";
            this.groupBoxMachine.Size = new System.Drawing.Size(520, 48);
            this.groupBoxMachine.TabIndex = 0;
            this.groupBoxMachine.TabStop = false;
            this.groupBoxMachine.Text = "設定名(&N)";
            // 
            // buttonAddMachine
            // 
            this.buttonAddMachine.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonAddMachine.Location = new System.Drawing.Point(376, 16);
            this.buttonAddMachine.Name = "buttonAddMachine";
            this.buttonAddMachine.Size = new System.Drawing.Size(64, 24);
            this.buttonAddMachine.TabIndex = 2;
            this.buttonAddMachine.Text = "追加(&A)";
            this.buttonAddMachine.Click += new System.EventHandler(this.addMachines);
            // 
            // comboBoxMachine
            // 
            this.comboBoxMachine.Location = new System.Drawing.Point(8, 16);
            this.comboBoxMachine.Name = "comboBoxMachine";
            this.comboBoxMachine.Size = new System.Drawing.Size(288, 20);
            this.comboBoxMachine.TabIndex = 0;
            this.comboBoxMachine.SelectedIndexChanged += new System.EventHandler(this.selectMachines);
            // 
            // buttonApplyConfig
            // 
            this.buttonApplyConfig.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonApplyConfig.Location = new System.Drawing.Point(304, 16);
            this.buttonApplyConfig.Name = "buttonApplyConfig";
            this.buttonApplyConfig.Size = new System.Drawing.Size(64, 24);
            this.buttonApplyConfig.TabIndex = 1;
            this.buttonApplyConfig.Text = "変更(&R)";
            this.buttonApplyConfig.Click += new System.EventHandler(this.changeConfig);
            // 
            // buttonDelete
            // 
            this.buttonDelete.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonDelete.Location = new System.Drawing.Point(448, 16);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(64, 24);
            this.buttonDelete.TabIndex = 3;
            this.buttonDelete.Text = "削除(&D)";
            this.buttonDelete.Click += new System.EventHandler(this.deleteMachines);
            // 
            // MachineConfigDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonEnd;
            this.ClientSize = new System.Drawing.Size(538, 423);
            this.Controls.Add(this.buttonEnd);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBoxMachine);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MachineConfigDialog";
            this.Text = "仮想マシンの設定";
            this.Closed += new System.EventHandler(this.closeForm);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBoxMachine.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// 閉じるボタン押下イベント
        /// </summary>
        private void buttonEnd_Click(object sender, System.EventArgs e)
		{
			// Only the dialog result is set here; profile edits made earlier are already in
			// config.
			DialogResult = DialogResult.Cancel;
		}

        /// <summary>
        /// 画面が閉じられたときに発生するイベント
        /// </summary>
        private void closeForm(object sender, System.EventArgs e)
		{
		}

        /// <summary>
        /// 仮想フロッピーディスクファイルを選択するイベント。
        /// </summary>
        private void selectSavFile(object sender, System.EventArgs e)
		{
			// Browsing starts in a subfolder of the user's application data folder when it exists.
			string initDir = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData );
			initDir += "\\MSX Association\\MSXPLAYer";

			if( !Directory.Exists( initDir ) )
			{
				// An empty InitialDirectory leaves the choice of starting folder to
				// OpenFileDialog.
				initDir = "";
			}

			OpenFileDialog fd = new OpenFileDialog();
			fd.Title = "仮想フロッピーディスクファイルの選択";
			fd.DefaultExt = "sav";
			fd.Filter = "仮想フロッピーディスクファイル(*.SAV)|*.SAV";
			fd.InitialDirectory = initDir;

			if( fd.ShowDialog( this ) == DialogResult.OK )
			{
				TextBox ptext;

				// All four browse buttons share this handler, so sender picks the target box;
				// button_Sav3, for example, fills textBox_Sav3, and an unknown sender changes
				// nothing.
				if( sender == button_Sav1 )
				{
					ptext = textBox_Sav1;
				}
				else if( sender == button_Sav2 )
				{
					ptext = textBox_Sav2;
				}
				else if( sender == button_Sav3 )
				{
					ptext = textBox_Sav3;
				}
				else if( sender == button_Sav4 )
				{
					ptext = textBox_Sav4;
				}
				else
				{
					return;
				}

				ptext.Text = fd.FileName;
			}
		}

        /// <summary>
        /// 仮想マシン（MSXPLAYer)の実行ファイルを選択するボタン
        /// </summary>
        private void selectEmulator(object sender, System.EventArgs e)
		{
			// Browsing for the executable starts in the Program Files folder.
			string initDir = Environment.GetFolderPath( Environment.SpecialFolder.ProgramFiles );

			OpenFileDialog fd = new OpenFileDialog();
			fd.Title = "実行するMSX PLAYerの選択";
			fd.DefaultExt = "exe";
			fd.Filter = "実行ファイル(*.EXE)|*.EXE";
			fd.InitialDirectory = initDir;

			if( fd.ShowDialog( this ) == DialogResult.OK )
			{
				textBox_ExeFile.Text = fd.FileName;
			}
		}

        /// <summary>
        /// 仮想マシンの設定を行う
        /// </summary>
        private void setMachineInfo( Machine emu )
		{
			// The profile name is whatever is typed in the combo box's edit area, not the text of
			// the selected item.
			emu.Description = comboBoxMachine.Text;
			emu.ExecutePath = textBox_ExeFile.Text;

			// Only slots 0 to 3 are written; the profile's other slots keep their values.
			emu.setSavFileName( textBox_Sav1.Text, 0 );
			emu.setSavFileName( textBox_Sav2.Text, 1 );
			emu.setSavFileName( textBox_Sav3.Text, 2 );
			emu.setSavFileName( textBox_Sav4.Text, 3 );

			emu.setSavFileDescription( textBox_SavDesc1.Text, 0 );
			emu.setSavFileDescription( textBox_SavDesc2.Text, 1 );
			emu.setSavFileDescription( textBox_SavDesc3.Text, 2 );
			emu.setSavFileDescription( textBox_SavDesc4.Text, 3 );
		}

        /// <summary>
        /// 設定画面をクリアする
        /// </summary>
        private void clearMachineInfo()
		{
			// Resets the combo's edit text and all nine boxes, so nothing is left from a deleted
			// profile.
			comboBoxMachine.Text = "";
			textBox_ExeFile.Text = "";

			textBox_Sav1.Text = "";
			textBox_Sav2.Text = "";
			textBox_Sav3.Text = "";
			textBox_Sav4.Text = "";

			textBox_SavDesc1.Text = "";
			textBox_SavDesc2.Text = "";
			textBox_SavDesc3.Text = "";
			textBox_SavDesc4.Text = "";
		}

        /// <summary>
        /// 「追加」ボタンが押されたときに発生するイベント
        /// </summary>
        private void addMachines(object sender, System.EventArgs e)
		{
			Machine machine = new Machine();

			// An empty name is rejected; the Machine created above is then discarded.
			if( comboBoxMachine.Text.Length <= 0 )
			{
				MessageBox.Show( this, "設定名を入力してください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				return;
			}

			setMachineInfo( machine );
			// The profile and its combo entry are appended together, so their indices stay
			// aligned. With two profiles, the new one goes to index 2.
			config.Add( machine );

			comboBoxMachine.Items.Add( comboBoxMachine.Text );
			// Selecting the new entry raises selectMachines, which reloads the boxes from the new
			// profile and sets nowSelected to its index.
			comboBoxMachine.SelectedIndex = config.Count - 1;
		}

        /// <summary>
        /// 仮想マシンの切り替えが発生したときに呼ばれる
        /// </summary>
        private void selectMachines(object sender, System.EventArgs e)
		{
			// SelectedIndex is -1 when no entry is chosen, and there is no profile to load.
			if( comboBoxMachine.SelectedIndex < 0 )
			{
				return;
			}

			// Reselecting the current profile does not reload it, so edits not yet applied stay in
			// the boxes.
			if( nowSelected == comboBoxMachine.SelectedIndex )
			{
				// 前回と同じものの場合は何もしない
				return;
			}

			Machine emu = (Machine)config[comboBoxMachine.SelectedIndex];

			textBox_ExeFile.Text = emu.ExecutePath;

			// Unset slots in a Machine are null, so each one is shown as an empty box.
			if( emu.getSavFileName( 0 ) != null )
			{
				textBox_Sav1.Text = emu.getSavFileName( 0 );
			}
			else
			{
				textBox_Sav1.Text = "";
			}

			if( emu.getSavFileName( 1 ) != null )
			{
				textBox_Sav2.Text = emu.getSavFileName( 1 );
			}
			else
			{
				textBox_Sav2.Text = "";
			}

			if( emu.getSavFileName( 2 ) != null )
			{
				textBox_Sav3.Text = emu.getSavFileName( 2 );
			}
			else
			{
				textBox_Sav3.Text = "";
			}

			if( emu.getSavFileName( 3 ) != null )
			{
				textBox_Sav4.Text = emu.getSavFileName( 3 );
			}
			else
			{
				textBox_Sav4.Text = "";
			}

			if( emu.getSavFileDescription( 0 ) != null )
			{
				textBox_SavDesc1.Text = emu.getSavFileDescription( 0 );
			}
			else
			{
				textBox_SavDesc1.Text = "";
			}

			if( emu.getSavFileDescription( 1 ) != null )
			{
				textBox_SavDesc2.Text = emu.getSavFileDescription( 1 );
			}
			else
			{
				textBox_SavDesc2.Text = "";
			}

			if( emu.getSavFileDescription( 2 ) != null )
			{
				textBox_SavDesc3.Text = emu.getSavFileDescription( 2 );
			}
			else
			{
				textBox_SavDesc3.Text = "";
			}

			if( emu.getSavFileDescription( 3 ) != null )
			{
				textBox_SavDesc4.Text = emu.getSavFileDescription( 3 );
			}
			else
			{
				textBox_SavDesc4.Text = "";
			}

			// Recorded only after loading, so changeConfig writes back to the profile whose values
			// are on screen.
			nowSelected = comboBoxMachine.SelectedIndex;
		}

        /// <summary>
        /// 「削除」ボタンが押されたときに発生するイベント。
        /// </summary>
        private void deleteMachines(object sender, System.EventArgs e)
		{
			if( comboBoxMachine.SelectedIndex < 0 )
			{
				MessageBox.Show( this, "仮想マシン設定を選択してください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				return;
			}

			// Both removals use the same SelectedIndex. The list entry is removed first, while
			// that index still names the chosen combo entry.
			config.RemoveAt( comboBoxMachine.SelectedIndex );
			comboBoxMachine.Items.RemoveAt( comboBoxMachine.SelectedIndex );
			// With no profile loaded, Change is disabled until a new selection, and the next
			// selection of any index reloads the boxes.
			nowSelected = -1;
			clearMachineInfo();
		}

        /// <summary>
        /// 「変更」ボタンが押されたときに発生するイベント。
        /// </summary>
        private void changeConfig(object sender, System.EventArgs e)
		{
			// Writes the boxes into the profile loaded last, not into the combo's current
			// selection.
			if( nowSelected > -1 )
			{
				Machine machine = (Machine)config[nowSelected];
				setMachineInfo( machine );
				// Replacing the item at its own index renames the entry without moving it, so the
				// indices stay aligned with config.
				comboBoxMachine.Items[nowSelected] = comboBoxMachine.Text;
			}
		}
	}
}
