/*
 * Shows a modal message dialog with a status picture, a message text and an optional link. Every
 * public static Show overload fills in defaults and hands off to the four-argument overload. That
 * overload creates the form, sets its protected properties, picks the status image from the icon,
 * shows the form modally and disposes it once it closes. The error-code overload builds the link
 * from a configured format string.
 */
namespace SupportLib
{
  /// <summary>
  /// Message dialog with a URL that opens in the standard browser.
  /// </summary>
  public class InfoMessage : DevExpress.XtraEditors.XtraForm
  {
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
    private DevExpress.XtraEditors.SimpleButton btnOk;
    private System.Windows.Forms.TableLayoutPanel tablePanel;
    private DevExpress.XtraEditors.XtraScrollableControl pnlMessage;
    private DevExpress.XtraEditors.LabelControl txtMessage;
    private DevExpress.XtraEditors.HyperLinkEdit txtHyperLink;
    private System.Windows.Forms.PictureBox picStatus;
    private DevExpress.XtraEditors.LabelControl txtHyperLinkLabel;

    protected string Header
    {
      get { return Text; }
      set { Text = value; }
    }

    protected System.Drawing.Image StatusImage
    {
      get { return picStatus.BackgroundImage; }
      set { picStatus.BackgroundImage = value; }
    }

    protected string Message
    {
      get { return txtMessage.Text; }
      set { txtMessage.Text = value; }
    }

    protected string HyperLinkUrl
    {
      get { return txtHyperLink.Text; }
      set
      {
        txtHyperLink.Text = value;
        // A null or empty URL hides both the link and its "More info:" caption, so a plain message
        // shows no link row.
        txtHyperLinkLabel.Visible = txtHyperLink.Visible = (!string.IsNullOrEmpty(value));
      }
    }

    public static void Show(string message, string caption)
    {
      // Asterisk is not Hand, so this overload always shows the warning image.
      Show(message, caption, System.Windows.Forms.MessageBoxIcon.Asterisk);
    }

    public static void Show(string message, string caption, System.Windows.Forms.MessageBoxIcon icon)
    {
      // The empty URL hides the link row through HyperLinkUrl.
      Show(message, caption, "", icon);
    }

    /// <summary>
    /// Shows a report with a link to its help page.
    /// </summary>
    /// <param name="errCode">A type of report, so it will link to the correct page.</param>
    /// <param name="caption">The header of the window.</param>
    /// <param name="icon">The icon that selects the status image.</param>
    public static void Show(ErrCode errCode, string caption, System.Windows.Forms.MessageBoxIcon icon)
    {
      // The locale fills placeholder 0 and the numeric code fills placeholder 1. For example, a
      // template "help/{0}/{1}" with locale "en" and code 5 gives "help/en/5".
      string hyperLinkUrl = string.Format(SupportLibConf.Default.HelpUrl, SupportLibConf.Default.Locale, (int)errCode);
      Show(errCode.ToMessage(), caption, hyperLinkUrl, icon);
    }

    public static void Show(string message, string caption, string hyperlinkUrl, System.Windows.Forms.MessageBoxIcon icon)
    {
      InfoMessage frm = new InfoMessage();
      frm.Message = message;
      frm.Header = caption;
      frm.HyperLinkUrl = hyperlinkUrl;
      // Only Hand selects the error image; every other icon, Asterisk included, gets the warning
      // image.
      if (icon == System.Windows.Forms.MessageBoxIcon.Hand)
      {
        frm.StatusImage = SupportLib.Properties.Resources.Error;
      }
      else
      {
        frm.StatusImage = SupportLib.Properties.Resources.Warning;
      }

      // ShowDialog blocks until the OK button, whose DialogResult is OK, closes the form. A form
      // shown modally is not disposed on close, so Dispose is called here.
      frm.ShowDialog();
      frm.Dispose();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
      tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
      picStatus = new System.Windows.Forms.PictureBox();
      tablePanel = new System.Windows.Forms.TableLayoutPanel();
      pnlMessage = new DevExpress.XtraEditors.XtraScrollableControl();
      txtMessage = new DevExpress.XtraEditors.LabelControl();
      txtHyperLinkLabel = new DevExpress.XtraEditors.LabelControl();
      txtHyperLink = new DevExpress.XtraEditors.HyperLinkEdit();
      btnOk = new DevExpress.XtraEditors.SimpleButton();
      tableLayoutPanel2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(txtHyperLink.Properties)).BeginInit();
      tableLayoutPanel3.SuspendLayout();
      tablePanel.SuspendLayout();
      pnlMessage.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(picStatus)).BeginInit();
      SuspendLayout();
      // 
      // tableLayoutPanel2
      // 
      tableLayoutPanel2.ColumnCount = 1;
      tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      tableLayoutPanel2.Controls.Add(tableLayoutPanel3, 0, 0);
      tableLayoutPanel2.Controls.Add(btnOk, 0, 1);
      tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
      tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
      tableLayoutPanel2.Name = "tableLayoutPanel2";
      tableLayoutPanel2.RowCount = 2;
      tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
      tableLayoutPanel2.Size = new System.Drawing.Size(343, 128);
      tableLayoutPanel2.TabIndex = 0;
      // 
      // tableLayoutPanel3
      // 
      tableLayoutPanel3.AutoScroll = true;
      tableLayoutPanel3.ColumnCount = 2;
      tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
      tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      tableLayoutPanel3.Controls.Add(picStatus, 0, 0);
      tableLayoutPanel3.Controls.Add(tablePanel, 1, 0);
      tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
      tableLayoutPanel3.Location = new System.Drawing.Point(3, 3);
      tableLayoutPanel3.Name = "tableLayoutPanel3";
      tableLayoutPanel3.RowCount = 1;
      tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      tableLayoutPanel3.Size = new System.Drawing.Size(337, 87);
      tableLayoutPanel3.TabIndex = 0;
      // 
      // picStatus
      // 
      picStatus.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      picStatus.Location = new System.Drawing.Point(3, 3);
      picStatus.Name = "picStatus";
      picStatus.Size = new System.Drawing.Size(54, 50);
      picStatus.TabIndex = 2;
      picStatus.TabStop = false;
      // 
      // tablePanel
      // 
      tablePanel.ColumnCount = 1;
      tablePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      tablePanel.Controls.Add(pnlMessage, 0, 0);
      tablePanel.Controls.Add(txtHyperLinkLabel, 0, 1);
      tablePanel.Controls.Add(txtHyperLink, 0, 2);
      tablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
      tablePanel.Location = new System.Drawing.Point(63, 3);
      tablePanel.Name = "tablePanel";
      tablePanel.RowCount = 3;
      tablePanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      tablePanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      tablePanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      tablePanel.Size = new System.Drawing.Size(271, 81);
      tablePanel.TabIndex = 1;
      // 
      // pnlMessage
      // 
      pnlMessage.Appearance.Options.UseTextOptions = true;
      pnlMessage.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
      pnlMessage.Dock = System.Windows.Forms.DockStyle.Fill;
      pnlMessage.Location = new System.Drawing.Point(3, 3);
      pnlMessage.Name = "pnlMessage";
      pnlMessage.Size = new System.Drawing.Size(265, 32);
      pnlMessage.TabIndex = 2;
      pnlMessage.Controls.Add(txtMessage);
      // 
      // txtMessage
      // 
      txtMessage.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      txtMessage.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
      txtMessage.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      txtMessage.Location = new System.Drawing.Point(3, 0);
      txtMessage.Name = "txtMessage";
      txtMessage.Size = new System.Drawing.Size(265, 13);
      txtMessage.TabIndex = 1;
      txtMessage.Text = "Message";
      // 
      // txtHyperLinkLabel
      // 
      txtHyperLinkLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
      txtHyperLinkLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
      txtHyperLinkLabel.Location = new System.Drawing.Point(3, 41);
      txtHyperLinkLabel.Name = "txtHyperLinkLabel";
      txtHyperLinkLabel.Size = new System.Drawing.Size(47, 13);
      txtHyperLinkLabel.TabIndex = 2;
      txtHyperLinkLabel.Text = "More info:";
      // 
      // txtHyperLink
      // 
      txtHyperLink.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      txtHyperLink.EditValue = "http://www.cyberforum.ru";
      txtHyperLink.Location = new System.Drawing.Point(3, 60);
      txtHyperLink.Name = "txtHyperLink";
      txtHyperLink.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      txtHyperLink.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
      txtHyperLink.Properties.Appearance.Options.UseBackColor = true;
      txtHyperLink.Size = new System.Drawing.Size(265, 18);
      txtHyperLink.TabIndex = 4;
      // 
      // btnOk
      // 
      btnOk.Anchor = System.Windows.Forms.AnchorStyles.Top;
      btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      btnOk.Location = new System.Drawing.Point(134, 96);
      btnOk.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
      btnOk.Name = "btnOk";
      btnOk.Size = new System.Drawing.Size(75, 23);
      btnOk.TabIndex = 1;
      btnOk.Text = "OK";
      // 
      // InfoMessage
      // 
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      ClientSize = new System.Drawing.Size(343, 128);
      Controls.Add(tableLayoutPanel2);
      Name = "InfoMessage";
      ShowIcon = false;
      StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      Text = "Information";
      MinimizeBox = false;
      MaximizeBox = false;
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      tableLayoutPanel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(txtHyperLink.Properties)).EndInit();
      tableLayoutPanel3.ResumeLayout(false);
      tablePanel.ResumeLayout(false);
      tablePanel.PerformLayout();
      pnlMessage.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(picStatus)).EndInit();
      ResumeLayout(false);
    }
    #endregion

    private void InfoMessage_Load(object sender, System.EventArgs e)
    {
      Focus();
    }
  }
}
