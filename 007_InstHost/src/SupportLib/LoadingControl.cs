/*
 * A white DevExpress user control that shows one borderless, unfocusable picture as a status
 * indicator. The constructor builds the picture with the planet image, and the write-only
 * StatusIcon property swaps the image later.
 */
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using SupportLib.Properties;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace SupportLib
{
	public class LoadingControl : XtraUserControl
	{
		public enum IconEnum
		{
            Planet,
            Gears,
            Ok,
		}

        private IContainer components;

        private PictureEdit PictureEdit1;

		public LoadingControl.IconEnum StatusIcon
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Planet and Ok select their own images; Gears and any other value, including an
				// out-of-range cast, fall through to the gears image.
				if (value == LoadingControl.IconEnum.Planet)
				{
					this.PictureEdit1.Image = Resources.planet;
				}
				else if (value == LoadingControl.IconEnum.Ok)
				{
					this.PictureEdit1.Image = Resources.ok;
				}
				else
				{
					this.PictureEdit1.Image = Resources.gears;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			// The components container is never assigned in this class, so it stays null and this
			// branch is skipped.
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public LoadingControl()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// The BeginInit/EndInit pair batches the editor's property changes, and SuspendLayout
		/// defers layout until the picture has been added.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.PictureEdit1 = new PictureEdit();
			((ISupportInitialize)this.PictureEdit1.Properties).BeginInit();
			this.SuspendLayout();
			this.PictureEdit1.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
			this.PictureEdit1.EditValue = Resources.planet;
			this.PictureEdit1.Location = new Point(114, 35);
			this.PictureEdit1.Name = "PictureEdit1";
			this.PictureEdit1.Properties.AllowFocused = false;
			this.PictureEdit1.Properties.BorderStyle = BorderStyles.NoBorder;
			this.PictureEdit1.Properties.ShowMenu = false;
			this.PictureEdit1.Size = new Size(126, 100);
			this.PictureEdit1.TabIndex = 6;
			this.Appearance.BackColor = Color.White;
			this.Appearance.Options.UseBackColor = true;
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.PictureEdit1);
			this.LookAndFeel.Style = LookAndFeelStyle.Flat;
			this.LookAndFeel.UseDefaultLookAndFeel = false;
			this.Name = "LoadingControl";
			this.Size = new Size(355, 219);
			((ISupportInitialize)this.PictureEdit1.Properties).EndInit();
			this.ResumeLayout(false);
		}
	}
}
