/*
 * Form base class that rescales itself when its window moves to a monitor with a different DPI.
 * OnLoad records the starting DPI, WndProc reads the new monitor's vertical DPI on WM_DPICHANGED,
 * and ApplyNewScale scales controls and font by the ratio.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace VDMan
{
	public class BaseForm : System.Windows.Forms.Form
	{
		protected float dpiOld;
		protected float dpiNew;

		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern IntPtr MonitorFromWindow(IntPtr hwnd, int dwFlags);

		[DllImport("shcore.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern int GetDpiForMonitor(IntPtr hmonitor, int dpiType, out uint dpiX, out uint dpiY);

		protected override void WndProc(ref Message m) 
		{
			base.WndProc (ref m);

			if (m.Msg == 0x2E0) // WM_DPICHANGED 
			{
				uint xdpi, ydpi;
				// Takes the nearest monitor to the window and reads its effective DPI.
				GetDpiForMonitor(MonitorFromWindow(this.Handle, 0x00000002), 0, out xdpi, out ydpi);
				dpiNew = ydpi;
				// dpiOld is zero until OnLoad runs, so this check skips scaling then and avoids
				// dividing by zero.
				if (dpiOld != 0f && dpiOld != dpiNew)
				{
					ApplyNewScale();
				}
			}
		}

		protected void ApplyNewScale() 
		{
			// For example, moving from 96 to 144 DPI gives a factor of 1.5.
			float factor=dpiNew/dpiOld;
			Scale(new System.Drawing.SizeF(factor, factor));
			System.Drawing.Font newFont = new System.Drawing.Font(Font.FontFamily, Font.Size * factor, Font.Style);
			Font = newFont;
			// Later changes are then measured from the DPI just applied.
			dpiOld = dpiNew;
		}

		protected override void OnLoad(EventArgs e) 
		{
			base.OnLoad(e);
			dpiOld = CurrentAutoScaleDimensions.Height;
			dpiNew = dpiOld;
		}


		private void InitializeComponent()
		{
			this.SuspendLayout();
			// BaseForm
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(284, 263);
			this.Name = "BaseForm";
			this.ResumeLayout(false);

		}
	}
}
