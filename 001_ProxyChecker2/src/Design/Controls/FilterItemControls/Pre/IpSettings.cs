/*
 * Edits an IpFilterItem's subnet list and its true/false RuleForSubnets through a list box, a
 * masked text box and a two-item radio group. On Load, LoadSettingsFromItem copies the rule and
 * the string form of each subnet into the controls. The user then adds typed entries, removes the
 * selected one or imports a text file. SaveSettingsToItem refuses an empty list; otherwise it
 * parses every entry back into Subnet objects and replaces the item's rule and list. Validation
 * messages go through an ErrorProvider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using ProxyChecker2.Filters;
using ProxyChecker2.Filters.Pre;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Controls.FilterItemControls.Pre
{
    public class IpSettings : XtraUserControl, IFilterItemSettings
    {
        private IpFilterItem _parentItem;

        private IContainer components;
        private ListBoxControl listBoxControl1;
        private SimpleButton buttonAdd;
        private TextEdit textEdit1;
        private SimpleButton buttonRemove;
        private ToolTipController toolTipController1;
        private LabelControl labelMasksTitle;
        private ErrorProvider errorProvider1;
        private RadioGroup radioGroup1;
        private SimpleButton buttonLoadFromFile;
        private OpenFileDialog openFileDialog;
        private LabelControl labelControl1;

        public IpSettings()
        {
            InitializeComponent();

            labelControl1.Text = ProxyChecker2StringResources.укажите_нужные_вам_подсетив_следу;
        }

        public FilterItem ParentFilterItem
        {
            get => _parentItem;
            set
            {
                // Values that are not IpFilterItem, including null, are ignored, and the
                // previously assigned item is kept.
                if (value is IpFilterItem item)
                {
                    _parentItem = item;
                }
            }
        }

        private void IpSettings_Load(object sender, EventArgs e)
        {
            radioGroup1.BackColor = BackColor;
            LoadSettingsFromItem();
            listBoxControl1.DoubleClick += ListBoxControl1_DoubleClick;
        }

        public void LoadSettingsFromItem()
        {
            radioGroup1.EditValue = _parentItem.RuleForSubnets;

            // Each subnet is held in the list box only as its ToString() text, and
            // SaveSettingsToItem rebuilds objects from that text with Subnet.Parse.
            foreach (var subnet in _parentItem.Subnets)
            {
                listBoxControl1.Items.Add(subnet.ToString());
            }
        }

        public bool SaveSettingsToItem()
        {
            // An empty list is rejected before anything is written, so the item keeps its old rule
            // and subnets.
            if (listBoxControl1.Items.Count == 0)
            {
                errorProvider1.SetError(labelMasksTitle, ProxyChecker2StringResources.должна_быть_хотябы_одна_маска);

                return false;
            }

            _parentItem.RuleForSubnets = (bool) radioGroup1.EditValue;
            var list = new List<IpFilterItem.Subnet>();
            foreach (var item in listBoxControl1.Items)
            {
                list.Add(IpFilterItem.Subnet.Parse(item.ToString()));
            }

            _parentItem.Subnets = list;

            return true;
        }

        public void ClearErrors()
        {
            errorProvider1.Clear();
        }

        private void ButtonAdd_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(textEdit1.Text))
                return;

            // The duplicate check compares the typed text with the stored entries as plain
            // strings.
            if (listBoxControl1.Items.Contains(textEdit1.Text))
                return;

            // A null result from Parse and an exception are both treated as invalid input. The
            // null case is turned into an exception so that one catch shows the error and leaves
            // the list unchanged.
            try
            {
                if (IpFilterItem.Subnet.Parse(textEdit1.Text) == null)
                {
                    throw new ArgumentNullException();
                }
            }
            catch
            {
                errorProvider1.SetError(textEdit1, ProxyChecker2StringResources.некорректное_значение);

                return;
            }

            listBoxControl1.Items.Add(textEdit1.Text);
            // A successful add also removes any earlier invalid-input marker.
            ClearErrors();
        }

        private void ButtonRemove_Click(object sender, EventArgs e)
        {
            if (listBoxControl1.SelectedIndex != -1)
            {
                listBoxControl1.Items.RemoveAt(listBoxControl1.SelectedIndex);
            }
        }

        /// <summary>
        /// Double-click copies the selected entry into the text box so it can be edited and added
        /// again.
        /// </summary>
        private void ListBoxControl1_DoubleClick(object sender, EventArgs e)
        {
            if (listBoxControl1.SelectedIndex != -1)
            {
                textEdit1.Text = listBoxControl1.SelectedItem.ToString();
            }
        }

        private void ButtonLoadFromFile_Click(object sender, EventArgs e)
        {
            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            string[] lines;
            try
            {
                lines = File.ReadAllLines(openFileDialog.FileName);
            }
            catch
            {
                XtraMessageBox.Show(ProxyChecker2StringResources.ошибка_чтения_файла, _parentItem.Name, MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                return;
            }

            if (lines == null)
            {
                XtraMessageBox.Show(ProxyChecker2StringResources.ошибка_чтения_файла, _parentItem.Name, MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                return;
            }

            var count = 0;
            foreach (var line in lines)
            {

                // Each line is trimmed and parsed, and lines for which Parse returns null are
                // skipped. The normalized ToString() form serves as both the duplicate key and the
                // stored text. For example, take a file of three lines where one line parses to
                // null and another matches an entry already listed: it adds one entry and reports
                // a count of 1.
                var subnet = IpFilterItem.Subnet.Parse(line.Trim());

                if (subnet != null && !listBoxControl1.Items.Contains(subnet.ToString()))
                {
                    listBoxControl1.Items.Add(subnet.ToString());
                    count++;
                }
            }

            XtraMessageBox.Show(ProxyChecker2StringResources.добавлено_новых_подсетей_ + count, _parentItem.Name, MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The text box mask allows four dot-separated groups of one to three digits, optionally
        /// followed by '/' or '-' and a second group of the same form. The two radio items carry
        /// the values true and false that RuleForSubnets takes.
        /// </summary>
        private void InitializeComponent()
        {
            listBoxControl1 = new ListBoxControl();
            textEdit1 = new TextEdit();
            toolTipController1 = new ToolTipController();
            labelMasksTitle = new LabelControl();
            errorProvider1 = new ErrorProvider();
            radioGroup1 = new RadioGroup();
            buttonLoadFromFile = new SimpleButton();
            buttonRemove = new SimpleButton();
            buttonAdd = new SimpleButton();
            openFileDialog = new OpenFileDialog();
            labelControl1 = new LabelControl();
            ((ISupportInitialize) listBoxControl1).BeginInit();
            ((ISupportInitialize) textEdit1.Properties).BeginInit();
            ((ISupportInitialize) errorProvider1).BeginInit();
            ((ISupportInitialize) radioGroup1.Properties).BeginInit();
            SuspendLayout();

            listBoxControl1.Location = new Point(3, 47);
            listBoxControl1.Name = "listBoxControl1";
            listBoxControl1.Size = new Size(178, 66);
            listBoxControl1.TabIndex = 3;

            textEdit1.EditValue = "";
            textEdit1.Location = new Point(3, 119);
            textEdit1.Name = "textEdit1";
            textEdit1.Properties.Mask.EditMask = "\\d{1,3}\\.\\d{1,3}\\.\\d{1,3}\\.\\d{1,3}([/-]\\d{1,3}\\.\\d{1,3}\\.\\d{1,3}\\.\\d{1,3})?";
            textEdit1.Properties.Mask.MaskType = MaskType.RegEx;
            textEdit1.Size = new Size(178, 20);
            textEdit1.TabIndex = 1;

            labelMasksTitle.Location = new Point(3, 28);
            labelMasksTitle.Name = "labelMasksTitle";
            labelMasksTitle.Size = new Size(91, 13);
            labelMasksTitle.TabIndex = 1;
            labelMasksTitle.Text = ProxyChecker2StringResources.список_подсетей;

            errorProvider1.ContainerControl = this;

            radioGroup1.EditValue = true;
            radioGroup1.Location = new Point(3, 3);
            radioGroup1.Name = "radioGroup1";
            radioGroup1.Properties.Appearance.BackColor = Color.Transparent;
            radioGroup1.Properties.Appearance.Options.UseBackColor = true;
            radioGroup1.Properties.BorderStyle = BorderStyles.NoBorder;
            radioGroup1.Properties.Columns = 2;
            radioGroup1.Properties.Items.AddRange(new[]
            {
                new RadioGroupItem(true, ProxyChecker2StringResources.разрешить),
                new RadioGroupItem(false, ProxyChecker2StringResources.запретить)
            });
            radioGroup1.Size = new Size(192, 19);
            radioGroup1.TabIndex = 0;
            radioGroup1.ToolTip = ProxyChecker2StringResources.разрешить_или_запретить_нижепереч;

            buttonLoadFromFile.ImageOptions.Image = Resources.FilterControl_FilterItem_IP_OpenFile;
            buttonLoadFromFile.ImageOptions.Location = ImageLocation.MiddleCenter;
            buttonLoadFromFile.Location = new Point(201, 3);
            buttonLoadFromFile.Name = "buttonLoadFromFile";
            buttonLoadFromFile.Size = new Size(25, 23);
            buttonLoadFromFile.TabIndex = 8;
            buttonLoadFromFile.ToolTip = ProxyChecker2StringResources.загрузить_подсети_из_файла;
            buttonLoadFromFile.Click += ButtonLoadFromFile_Click;

            buttonRemove.ImageOptions.Image = Resources.delete_16;
            buttonRemove.ImageOptions.Location = ImageLocation.MiddleCenter;
            buttonRemove.Location = new Point(201, 47);
            buttonRemove.Name = "buttonRemove";
            buttonRemove.Size = new Size(25, 23);
            buttonRemove.TabIndex = 4;
            buttonRemove.ToolTip = ProxyChecker2StringResources.удалить_выбранную_подсеть;
            buttonRemove.Click += ButtonRemove_Click;

            buttonAdd.ImageOptions.Image = Resources.add_16;
            buttonAdd.ImageOptions.Location = ImageLocation.MiddleCenter;
            buttonAdd.Location = new Point(201, 118);
            buttonAdd.Name = "buttonAdd";
            buttonAdd.Size = new Size(25, 23);
            buttonAdd.TabIndex = 2;
            buttonAdd.ToolTip = ProxyChecker2StringResources.добавить_подсеть;
            buttonAdd.Click += ButtonAdd_Click;

            openFileDialog.FileName = "subnets.txt";
            openFileDialog.Filter = ProxyChecker2StringResources.текстовые_файлыtxtвсе_файлы87a29936_5eea_4b8a_9e9c_51a262da7478;

            labelControl1.Appearance.BackColor = Color.Transparent;
            labelControl1.Appearance.ForeColor = Color.FromArgb(64, 64, 64);
            labelControl1.Appearance.Options.UseBackColor = true;
            labelControl1.Appearance.Options.UseForeColor = true;
            labelControl1.AutoSizeMode = LabelAutoSizeMode.None;
            labelControl1.Location = new Point(232, 3);
            labelControl1.Name = "labelControl1";
            labelControl1.Padding = new Padding(3);
            labelControl1.Size = new Size(160, 136);
            labelControl1.TabIndex = 7;
            labelControl1.Text = "---";

            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(buttonLoadFromFile);
            Controls.Add(labelControl1);
            Controls.Add(radioGroup1);
            Controls.Add(buttonRemove);
            Controls.Add(textEdit1);
            Controls.Add(buttonAdd);
            Controls.Add(labelMasksTitle);
            Controls.Add(listBoxControl1);
            Name = "IpSettings";
            Size = new Size(398, 145);
            Load += IpSettings_Load;
            ((ISupportInitialize) listBoxControl1).EndInit();
            ((ISupportInitialize) textEdit1.Properties).EndInit();
            ((ISupportInitialize) errorProvider1).EndInit();
            ((ISupportInitialize) radioGroup1.Properties).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
