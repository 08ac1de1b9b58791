/*
 * A fixed-size about dialog: the constructor builds the controls and then puts the application's
 * product version into labelVersion. The OK button both accepts and cancels it.
 */
using System;
using System.Windows.Forms;

namespace VDMan
{
	/// <summary>
	/// バージョン情報を表示するダイアログ。
	/// </summary>
	public class aboutForm : BaseForm
	{
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.Label labelVersion;
		private System.Windows.Forms.Button buttonOK;

		public aboutForm()
		{
			InitializeComponent();
			labelVersion.Text = "バージョン " + Application.ProductVersion;
		}

		private void InitializeComponent()
		{
			this.labelName = new System.Windows.Forms.Label();
			this.labelVersion = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelName
			// 
			this.labelName.Location = new System.Drawing.Point(16, 16);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(256, 16);
			this.labelName.TabIndex = 0;
			this.labelName.Text = "仮想フロッピーディスクマネージャ";
			// 
			// labelVersion
			// 
			this.labelVersion.Location = new System.Drawing.Point(16, 40);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new System.Drawing.Size(256, 16);
			this.labelVersion.TabIndex = 1;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.Location = new System.Drawing.Point(208, 72);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(64, 24);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			// 
			// aboutForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonOK;
			this.ClientSize = new System.Drawing.Size(288, 108);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.labelVersion);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "aboutForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "バージョン情報";
			this.ResumeLayout(false);
		}
	}
}
