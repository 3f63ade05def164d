/*
 * Shows a modal message box with a status image, a scrollable message and, when a link is given, a
 * help label and hyperlink. Every public Show overload ends in the four-argument one, which builds
 * a new form, fills it through the protected properties, shows it modally and disposes it when it
 * closes. The ErrCode overload gets its text from Utils.ToMessage and builds the link from the
 * configured help URL, locale and numeric code.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils;
using SupportLib.Properties;

namespace SupportLib
{
   public class InfoMessage: XtraForm
   {
      #region Свойства
      #region Protected
      #region Header
      /// <summary>
      /// Reads and writes the form's own caption, so it serves as the dialog header.
      /// </summary>
      protected string Header
      {
         get{return this.Text;}
         set{this.Text = value;}
      }
      #endregion Header
      #region StatusImage
      protected Image StatusImage
      {
         get
         {
            return ImagePicture.BackgroundImage;
         }
         set
         {
            ImagePicture.BackgroundImage = value;
         }
      }
      #endregion StatusImage
      #region Message
      protected string Message
      {
         get
         {
            return MessageLabel.Text;
         }
         set
         {
            MessageLabel.Text = value;
         }
      }
      #endregion Message
      #region HyperLinkUrl
      /// <summary>
      /// Setting the link also decides its visibility: the hyperlink and the help label beside it
      /// are shown together only when the text is non-empty.
      /// </summary>
      protected string HyperLinkUrl
      {
         get
         {
            return HyperLinkHyperLinkEdit.Text;
         }
         set
         {
            HyperLinkHyperLinkEdit.Text = value;
            // A null or empty value hides both controls, so the link row is left empty rather than
            // showing a blank link.
            HyperLinkHyperLinkEdit.Visible = HelpMessageLabel.Visible = !String.IsNullOrEmpty(value);
         }
      }
      #endregion HyperLinkUrl
      #endregion Protected
      #endregion Свойства
      #region Методы
      #region Конструктор
      #region InfoMessage
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      protected InfoMessage()
      {
         this.InitializeComponent();
         // Wired here rather than in InitializeComponent, so it is attached once per form after
         // all controls exist.
         HyperLinkHyperLinkEdit.Click += new System.EventHandler(this.HyperLinkHyperLinkEdit_Click);
      }
      #endregion InfoMessage
      #endregion Конструктор
      #region Внутренние
      #region Show
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public static void Show(String message, String caption)
      {
         // Without an icon the dialog uses Information, which gets the default image.
         Show(message, caption, MessageBoxIcon.Information);
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public static void Show(String message, String caption, MessageBoxIcon icon)
      {
         // The empty link hides the help label and hyperlink through the HyperLinkUrl setter.
         Show(message, caption, "", icon);
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public static void Show(ErrCode errCode, String caption, MessageBoxIcon icon)
      {
         // The format string from iibfEjbpT2 takes, in order, HelpUrl, Locale and the code as an
         // integer, so an ErrCode of 5 gives 5 as the third argument.
         String hyperlinkUrl = String.Format(hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(29230), SupportLibConf.Default.HelpUrl, SupportLibConf.Default.Locale, (int)errCode);
         Show(Utils.ToMessage(errCode), caption, hyperlinkUrl, icon);
      }
      #region OverLoad 4
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public static void Show(String message, String caption, String hyperlinkUrl, MessageBoxIcon icon)
      {
         using (InfoMessage box = new InfoMessage())
         {
            box.Message      = message;
            box.Header       = caption;
            box.HyperLinkUrl = hyperlinkUrl;
            // The default image is set first and replaced only for Hand; Error and Stop share
            // Hand's enum value, so they get the same image, while Warning, Question and others
            // keep the default.
            box.StatusImage  = Resources.bEgZSISXgS();
            if(icon == MessageBoxIcon.Hand)
            {
               box.StatusImage = Resources.gkDZW4WUHy();
            }
            // Blocks until the form closes; the OK button's DialogResult closes it, and the using
            // block then disposes it.
            box.ShowDialog();
         }
      }
      #endregion OverLoad 4
      #endregion Show
      #region Dispose
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      protected override void Dispose(bool disposing)
      {
         if(components != null)
         {
            if (disposing)
            {
               components.Dispose();
            }
         }
         base.Dispose(disposing);
      }
      #endregion Dispose
      #region Ярлыки
      #region InitializeComponent
      /// <summary>
      /// One column holds a filling top area and a fixed 35-pixel row for OK. The top area has a
      /// 60-pixel image column beside a message column whose rows are the scrollable message, the
      /// help label and the hyperlink.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      private void InitializeComponent()
      {
         this.mainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
         this.TopControlsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
         this.MessagesTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
         this.MessagesScrollableControl = new DevExpress.XtraEditors.XtraScrollableControl();
         this.MessageLabel = new DevExpress.XtraEditors.LabelControl();
         this.HyperLinkHyperLinkEdit = new DevExpress.XtraEditors.HyperLinkEdit();
         this.ImagePicture = new System.Windows.Forms.PictureBox();
         this.OkSimpleButton = new DevExpress.XtraEditors.SimpleButton();
         this.HelpMessageLabel = new DevExpress.XtraEditors.LabelControl();
         this.mainTableLayoutPanel.SuspendLayout();
         this.TopControlsTableLayoutPanel.SuspendLayout();
         this.MessagesTableLayoutPanel.SuspendLayout();
         this.MessagesScrollableControl.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.HyperLinkHyperLinkEdit.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.ImagePicture)).BeginInit();
         this.SuspendLayout();
         // 
         // mainTableLayoutPanel
         // 
         this.mainTableLayoutPanel.ColumnCount = 1;
         this.mainTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.mainTableLayoutPanel.Controls.Add(this.TopControlsTableLayoutPanel, 0, 0);
         this.mainTableLayoutPanel.Controls.Add(this.OkSimpleButton, 0, 1);
         this.mainTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.mainTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
         this.mainTableLayoutPanel.Name = Resources.CowCUfLCVP();
         this.mainTableLayoutPanel.RowCount = 2;
         this.mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
         this.mainTableLayoutPanel.Size = new System.Drawing.Size(343, 128);
         this.mainTableLayoutPanel.TabIndex = 0;
         // 
         // TopControlsTableLayoutPanel
         // 
         this.TopControlsTableLayoutPanel.AutoScroll = true;
         this.TopControlsTableLayoutPanel.ColumnCount = 2;
         this.TopControlsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
         this.TopControlsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.TopControlsTableLayoutPanel.Controls.Add(this.MessagesTableLayoutPanel, 1, 0);
         this.TopControlsTableLayoutPanel.Controls.Add(this.ImagePicture, 0, 0);
         this.TopControlsTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.TopControlsTableLayoutPanel.Location = new System.Drawing.Point(3, 3);
         this.TopControlsTableLayoutPanel.Name = Resources.JbCUXBSz5w();
         this.TopControlsTableLayoutPanel.RowCount = 1;
         this.TopControlsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.TopControlsTableLayoutPanel.Size = new System.Drawing.Size(337, 87);
         this.TopControlsTableLayoutPanel.TabIndex = 0;
         // 
         // MessagesTableLayoutPanel
         // 
         this.MessagesTableLayoutPanel.ColumnCount = 1;
         this.MessagesTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.MessagesTableLayoutPanel.Controls.Add(this.HelpMessageLabel, 0, 1);
         this.MessagesTableLayoutPanel.Controls.Add(this.MessagesScrollableControl, 0, 0);
         this.MessagesTableLayoutPanel.Controls.Add(this.HyperLinkHyperLinkEdit, 0, 2);
         this.MessagesTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.MessagesTableLayoutPanel.Location = new System.Drawing.Point(63, 3);
         this.MessagesTableLayoutPanel.Name = hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(12290);
         this.MessagesTableLayoutPanel.RowCount = 3;
         this.MessagesTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.MessagesTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.MessagesTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.MessagesTableLayoutPanel.Size = new System.Drawing.Size(271, 81);
         this.MessagesTableLayoutPanel.TabIndex = 1;
         // 
         // MessagesScrollableControl
         // 
         this.MessagesScrollableControl.Appearance.Options.UseTextOptions = true;
         this.MessagesScrollableControl.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
         this.MessagesScrollableControl.Controls.Add(this.MessageLabel);
         this.MessagesScrollableControl.Dock = System.Windows.Forms.DockStyle.Fill;
         this.MessagesScrollableControl.Location = new System.Drawing.Point(3, 3);
         this.MessagesScrollableControl.Name = Resources.dhpUQoNuh3();
         this.MessagesScrollableControl.Size = new System.Drawing.Size(265, 32);
         this.MessagesScrollableControl.TabIndex = 2;
         // 
         // MessageLabel
         // 
         this.MessageLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
               | System.Windows.Forms.AnchorStyles.Right));
         this.MessageLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
         this.MessageLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
         this.MessageLabel.Location = new System.Drawing.Point(3, 0);
         this.MessageLabel.Name = Resources.V9ygKW9Zyy();
         this.MessageLabel.Size = new System.Drawing.Size(265, 13);
         this.MessageLabel.TabIndex = 1;
         this.MessageLabel.Text = hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(29358);
         // 
         // HyperLinkHyperLinkEdit
         // 
         this.HyperLinkHyperLinkEdit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
         this.HyperLinkHyperLinkEdit.EditValue = Resources.zK71C7CpTh();
         this.HyperLinkHyperLinkEdit.Location = new System.Drawing.Point(3, 60);
         this.HyperLinkHyperLinkEdit.Name = Resources.iS71C8k5Z3();
         this.HyperLinkHyperLinkEdit.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
         this.HyperLinkHyperLinkEdit.Properties.Appearance.Options.UseBackColor = true;
         this.HyperLinkHyperLinkEdit.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
         this.HyperLinkHyperLinkEdit.Size = new System.Drawing.Size(265, 18);
         this.HyperLinkHyperLinkEdit.TabIndex = 4;
         // 
         // ImagePicture
         // 
         this.ImagePicture.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
         this.ImagePicture.Location = new System.Drawing.Point(3, 3);
         this.ImagePicture.Name = Resources.WqTCn0aWXD();
         this.ImagePicture.Size = new System.Drawing.Size(54, 50);
         this.ImagePicture.TabIndex = 2;
         this.ImagePicture.TabStop = false;
         // 
         // OkSimpleButton
         // 
         this.OkSimpleButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
         this.OkSimpleButton.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.OkSimpleButton.Location = new System.Drawing.Point(134, 96);
         this.OkSimpleButton.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
         this.OkSimpleButton.Name = Resources.oG71CoCUmk();
         this.OkSimpleButton.Size = new System.Drawing.Size(75, 23);
         this.OkSimpleButton.TabIndex = 1;
         this.OkSimpleButton.Text = Resources.a2b13IcRdC();
         // 
         // HelpMessageLabel
         // 
         this.HelpMessageLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
         this.HelpMessageLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
         this.HelpMessageLabel.Location = new System.Drawing.Point(3, 41);
         this.HelpMessageLabel.Name = Resources.ni571eA63N();
         this.HelpMessageLabel.Size = new System.Drawing.Size(47, 13);
         this.HelpMessageLabel.TabIndex = 2;
         this.HelpMessageLabel.Text = Resources.qoF1qkSU3D();
         // 
         // InfoMessage
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(343, 128);
         this.Controls.Add(this.mainTableLayoutPanel);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = Resources.kOT1E5lFaY();
         this.ShowIcon = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.Text = Resources.Lym1pslO1O();
         this.mainTableLayoutPanel.ResumeLayout(false);
         this.TopControlsTableLayoutPanel.ResumeLayout(false);
         this.MessagesTableLayoutPanel.ResumeLayout(false);
         this.MessagesTableLayoutPanel.PerformLayout();
         this.MessagesScrollableControl.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.HyperLinkHyperLinkEdit.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.ImagePicture)).EndInit();
         this.ResumeLayout(false);

      }
      #endregion InitializeComponent
      #endregion Ярлыки
      #region Обработчики событий
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      private void HyperLinkHyperLinkEdit_Click(object sender, System.EventArgs e)
      {
         // Moves focus back to the form after the link is clicked.
         this.Focus();
      }
      #endregion Обработчики событий
      #endregion Внутренние
      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.TableLayoutPanel mainTableLayoutPanel;
      private System.Windows.Forms.TableLayoutPanel TopControlsTableLayoutPanel;
      private DevExpress.XtraEditors.SimpleButton OkSimpleButton;
      private System.Windows.Forms.TableLayoutPanel MessagesTableLayoutPanel;
      private DevExpress.XtraEditors.XtraScrollableControl MessagesScrollableControl;
      private DevExpress.XtraEditors.LabelControl MessageLabel;
      private DevExpress.XtraEditors.HyperLinkEdit HyperLinkHyperLinkEdit;
      private System.Windows.Forms.PictureBox ImagePicture;
      private DevExpress.XtraEditors.LabelControl HelpMessageLabel;
      #endregion Методы
   }
}
