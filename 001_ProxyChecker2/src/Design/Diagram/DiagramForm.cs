/*
 * Single-instance window that hosts a diagram control, redrawn once per second by a timer.
 * ShowForm creates and shows the window when none exists or the last one was disposed, and
 * otherwise reuses the open one. The private constructor routes all creation through ShowForm, and
 * Dispose stops the timer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Global.ZenvalorExtensions;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Diagram
{
	public class DiagramForm : XtraForm

	{
		private readonly Timer _timer;

		private static DiagramForm _form;

		private System.ComponentModel.IContainer components;

		private ProxyChecker2.Design.Controls.DiagramControl diagramControl1;

		private SimpleButton btnClose;

		public static Form Form => _form;

		private DiagramForm()
		{
			InitializeComponent();
			if (DesignMode)
				return;
			// Skipped in the designer. An interval of 1000 ms gives one RefreshDiagrams call per
			// second.
			_timer = new Timer { Interval = 1000 };
			_timer.Tick += TimerTick;
			_timer.Start();
		}

		public void InvokeFocus()
		{
			Activate();
		}

		public static Form ShowForm()
		{
			if (_form == null || _form.IsDisposed)
			{
				_form = new DiagramForm();
				_form.Show();
			}
			else _form.InvokeSelf(_form.InvokeFocus);

			return _form;
		}

		protected override void Dispose(bool disposing)
		{
			diagramControl1.Dispose();
			_timer.Stop();
			_timer.Enabled = false;
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void TimerTick(object sender, EventArgs e)
		{
			diagramControl1.RefreshDiagrams();
		}

		private void SimpleButton1Click(object sender, EventArgs e)
		{
			Close();
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources =
                                new System.ComponentModel.ComponentResourceManager(typeof(DiagramForm));
			 btnClose = new SimpleButton ();
			 diagramControl1 =new ProxyChecker2.Design.Controls.DiagramControl ();
			 SuspendLayout ();
			 btnClose .Anchor =
                              (System.Windows.Forms.AnchorStyles)        
                              ((System.Windows.Forms.AnchorStyles.Bottom 
                              | System.Windows.Forms.AnchorStyles.Right));
			 btnClose .Appearance .Font =new System.Drawing.Font(
                                  "Tahoma", 9F,System.Drawing.FontStyle.Regular, 
                                  System.Drawing.GraphicsUnit.Point, ((byte)(204))); 
			 btnClose .Appearance .Options .UseFont = true; 
			 btnClose .Location =new System.Drawing.Point(418, 303);
			 btnClose .Name = "btnClose";
			 btnClose .Size =new System.Drawing.Size(85, 25);
			 btnClose .TabIndex = 1;
			btnClose.Text = ProxyChecker2StringResources.закрыть;
			btnClose .Click +=new System .EventHandler(SimpleButton1Click);
			 diagramControl1.Anchor =
                             (System.Windows.Forms.AnchorStyles)        
                             ((((System.Windows.Forms.AnchorStyles.Top
                                | System.Windows.Forms.AnchorStyles.Bottom) 
                                | System.Windows.Forms.AnchorStyles.Left) 
                                | System.Windows.Forms.AnchorStyles.Right));
			 diagramControl1.Location =new System.Drawing.Point(12, 3);
			 diagramControl1.Name = "diagramControl1";
			 diagramControl1.Size =new System.Drawing.Size(491, 294);
			 diagramControl1.TabIndex = 0;
			 AutoScaleDimensions =new System.Drawing.SizeF(6F, 13F);
			 AutoScaleMode =System.Windows.Forms.AutoScaleMode .Font;
			 ClientSize =new System.Drawing.Size(515, 340);
			 Controls .Add(btnClose);
			 Controls .Add(diagramControl1);
			 FormBorderStyle =System.Windows.Forms.FormBorderStyle .FixedSingle;
			 Icon =((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			 MaximizeBox = false;
			 MinimizeBox = false;
			 Name = "DiagramForm";
			 StartPosition =System.Windows.Forms.FormStartPosition.CenterParent;
			Text = ProxyChecker2StringResources.сетевой_монитор;
			 ResumeLayout (false);
		}
	}
}
