/*
 * A borderless, topmost, screen-centred grey box shows one line of centred white text, and it
 * widens to fit whatever text is set through Message.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace InstHost.Forms
{
	public class SplashForm : Form
	{
		public string Message
		{
			get
			{
				return this.label.Text;
			}
			set
			{
				this.label.Text = value;
				// The width is the measured text width plus 20 pixels, but never less than the
				// 187-pixel minimum; for example, text measuring 300 gives a width of 320.
				this.Width = Math.Max(Convert.ToInt32(Graphics.FromImage(new Bitmap(10, 10)).MeasureString(value, this.label.Font).Width + 20f), this.MinimumSize.Width);
			}
		}

		public SplashForm()
		{
			this.InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label = new Label();
			base.SuspendLayout();
			this.label.Dock = DockStyle.Fill;
			this.label.Font = new Font("Tahoma", 9f, FontStyle.Regular, GraphicsUnit.Point, 204);
			this.label.ForeColor = Color.White;
			this.label.Location = new Point(0, 0);
			this.label.MaximumSize = new Size(187, 40);
			this.label.Name = "Message";
			this.label.Size = new Size(187, 40);
			this.label.TabIndex = 0;
			this.label.Text = "Please wait...";
			this.label.TextAlign = ContentAlignment.MiddleCenter;
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			base.BackColor = Color.DimGray;
			base.ClientSize = new Size(187, 40);
			base.Controls.Add(this.label);
			base.DoubleBuffered = true;
			base.FormBorderStyle = FormBorderStyle.None;
			base.MaximizeBox = false;
			base.MinimumSize = new Size(187, 40);
			base.MinimizeBox = false;
			base.Name = "Splash";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Splash";
			base.TopMost = true;
			base.ResumeLayout(false);
		}

		private IContainer components;

		private Label label;
	}
}
