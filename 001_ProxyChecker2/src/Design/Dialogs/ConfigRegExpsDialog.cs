/*
 * Edits a list of regex-based proxy parsing structures in a DevExpress card grid and tests a
 * chosen structure against a URL or local file. The list is held three ways: the shared global
 * list, a snapshot of the last loaded or applied state (_workingStructs) and the grid-bound edit
 * list (_parsingStructsDatas). ShowForm fills both local lists from the global one, the grid edits
 * only the edit list, and Apply copies it back to the snapshot and the global list, then saves.
 * The Apply button is enabled only while the edit list's hash differs from the snapshot's. Testing
 * loads the content, runs the structure's regexes over it and writes the matches into the result
 * box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using CommonTypes;
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraTab;
using Global.SpecialForms;
using NLog;
using ProxyChecker2.Managers;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Dialogs
{
    public class ConfigRegExpsDialog : XtraForm
    {
        private static readonly Logger _log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The grid edits this list in place, and ParsingStructDatas exposes it; nothing here
        /// reaches the global list until Apply.
        /// </summary>
        private readonly List<ProxyParsingStructData> _parsingStructsDatas = new List<ProxyParsingStructData>();
        /// <summary>
        /// Holds the state last loaded or applied; RefreshApplyButtonState compares against it, and
        /// Apply copies from the edit list into it.
        /// </summary>
        private readonly List<ProxyParsingStructData> _workingStructs = new List<ProxyParsingStructData>();
        /// <summary>
        /// Set by CellValueChanging and read by ValidatingEditor; it stays null until the first
        /// cell change, so validation is skipped until then.
        /// </summary>
        private GridColumn _editingColumn;

        public ConfigRegExpsDialog()
        {
            InitializeComponent();

            Closing += ConfigRegExpsDialog_Closing;

            // Binds the grid directly to the edit list, replacing the binding source that
            // InitializeComponent assigned.
            gridControl1.DataSource = _parsingStructsDatas;
            cardView1.CellValueChanging += CardView1_CellValueChanging;
            cardView1.ValidatingEditor += CardView1_ValidatingEditor;
            cardView1.CellValueChanged += CardView1_CellValueChanged;
        }

        /// <summary>
        /// Runs after each committed cell edit, so the Apply button follows every change.
        /// </summary>
        private void CardView1_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            RefreshApplyButtonState();
        }

        public override sealed string Text
        {
            get => base.Text;
            set => base.Text = value;
        }

        public string ResourceAddress { get; set; }

        public List<ProxyParsingStructData> ParsingStructDatas => _parsingStructsDatas;

        /// <summary>
        /// Records the column being edited, so ValidatingEditor knows whether to apply the name
        /// rule or the regex rule.
        /// </summary>
        private void CardView1_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            _editingColumn = e.Column;
        }

        /// <summary>
        /// The Name column must be non-empty; every other column must parse as a Regex. An empty
        /// pattern parses, so the regex fields may be left blank.
        /// </summary>
        private void CardView1_ValidatingEditor(object sender, BaseContainerValidateEditorEventArgs e)
        {
            if (_editingColumn == null)
                return;
            if (_editingColumn == colName)
            {
                var val = e.Value as string;
                if (string.IsNullOrEmpty(val))
                {
                    e.ErrorText = ProxyChecker2StringResources.название_не_должно_быть_пустым;
                    e.Valid = false;
                    return;
                }
                e.Valid = true;
                return;
            }
            try
            {
                // The Regex is built only to test the pattern; a bad pattern throws and falls into
                // the catch, and a null value throws as well.
                var result = new Regex((string) e.Value);
            }
            catch
            {
                e.ErrorText = ProxyChecker2StringResources
                    .укажите_корректное_регулярное_выр;
                e.Valid = false;
                return;
            }
            e.Valid = true;
        }

        /// <summary>
        /// Cancelling the close and hiding keeps this instance alive, so ShowForm can show it
        /// again.
        /// </summary>
        private void ConfigRegExpsDialog_Closing(object sender, CancelEventArgs e)
        {
            Hide();
            e.Cancel = true;
        }

        public void ShowForm()
        {
            // An already visible form only gets focus, so its unapplied edits survive; otherwise
            // both lists are reloaded, and edits from an earlier hidden session are dropped.
            if (Visible)
            {
                Focus();
                return;
            }

            // The snapshot is filled first and the edit list is then filled from it, so both start
            // equal and RefreshView leaves Apply disabled.
            _workingStructs.Clear();
            _workingStructs.AddRange(GlobalManager.ParsingStructs.ParsingStructs.Clones());
            _parsingStructsDatas.Clear();
            _parsingStructsDatas.AddRange(_workingStructs.Clones());
            RefreshView();
            Show();
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // The snapshot is updated before the global list, so RefreshApplyButtonState at the
            // end sees equal hashes and disables Apply.
            _workingStructs.Clear();
            _workingStructs.AddRange(_parsingStructsDatas.Clones());

            // The lock on the shared list object serialises this clear-and-refill with any other
            // code that locks the same object.
            lock (GlobalManager.ParsingStructs.ParsingStructs)
            {
                GlobalManager.ParsingStructs.ParsingStructs.Clear();
                GlobalManager.ParsingStructs.ParsingStructs.AddRange(_workingStructs.Clones());
            }
            GlobalManager.ParsingStructs.Save();
            RefreshApplyButtonState();
        }

        private void ButtonAdd_Click(object sender, EventArgs e)
        {
            // The placeholder has empty patterns, which pass validation; GetProxies returns
            // nothing for it until ProxyParseRE is filled in.
            _parsingStructsDatas.Add(new ProxyParsingStructData()
            {
                Name = ProxyChecker2StringResources.новая_структура,
                ProxyParseRE = "",
                IpParseRE = "",
                PortParseRE = "",
                LoginParseRE = "",
                PassParseRE = "",
            });
            RefreshView();
        }

        private void ButtonDelete_Click(object sender, EventArgs e)
        {
            // Only the first selected card is deleted.
            var handles = cardView1.GetSelectedRows();
            if (handles.Length == 0)
            {
                XtraMessageBox.Show(ProxyChecker2StringResources.выберите_структуру_для_удаления,
                    Text);
                return;
            }
            // The row handle is mapped to a data-source index because the view sorts by
            // colPassParseRE, so the card order can differ from the list order.
            var item = _parsingStructsDatas[cardView1.GetDataSourceRowIndex(handles[0])];
            if (XtraMessageBox.Show(
                string.Format(ProxyChecker2StringResources.удалить_0,
                    item.Name), Text,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
                DialogResult.Yes)
            {
                _parsingStructsDatas.Remove(item);
                RefreshView();
            }
        }

        private void ButtonFieldHelp_Click(object sender, EventArgs e)
        {
            ConfigRegExpsDialogHelp form = new ConfigRegExpsDialogHelp();
            form.ShowDialog();
        }

        private void ButtonTest_Click(object sender, EventArgs e)
        {
            string resourceUri = textEditAddress.Text;
            ProxyParsingStructData structData = comboBoxEdit1.SelectedItem as ProxyParsingStructData;

            // Problems are reported in the result box rather than in a message box.
            if (string.IsNullOrEmpty(resourceUri))
            {
                textEditTestResult.Text =
                    ProxyChecker2StringResources.укажите_корректный_адрес;
                return;
            }
            if (structData == null)
            {
                textEditTestResult.Text =
                    ProxyChecker2StringResources.укажите_структуру_парсинга;
                return;
            }
            TestResource(textEditAddress.Text, structData);
        }

        /// <summary>
        /// Обновление отображения для всех элементов управления
        /// </summary>
        public void RefreshView()
        {
            cardView1.RefreshData();
            gridControl1.RefreshDataSource();
            labelStructsCount.Text = _parsingStructsDatas.Count.ToString();
            RefreshApplyButtonState();

            // The combo box is rebuilt from the edit list. The earlier selection is restored only
            // if Items still contains it, so it is lost after a delete and the combo text is left
            // empty.
            object item = comboBoxEdit1.SelectedItem;
            comboBoxEdit1.Properties.Items.Clear();
            comboBoxEdit1.Text = "";
            foreach (var ps in ParsingStructDatas)
            {
                comboBoxEdit1.Properties.Items.Add(ps);
            }
            if (comboBoxEdit1.Properties.Items.Contains(item))
                comboBoxEdit1.SelectedItem = item;
        }

        /// <summary>
        /// Блокировка кнопки записи алгоритмов в случае отсутствия изменений
        /// </summary>
        private void RefreshApplyButtonState()
        {
            buttonOK.Enabled = GetHashByStructs(_parsingStructsDatas) !=
                               GetHashByStructs(_workingStructs);
        }

        /// <summary>
        /// Joins each item's hash code as text and hashes the joined string, so order matters: item
        /// hashes 5 and 7 give "5,7", unlike "7,5". Edits are detected only as far as the item
        /// type's GetHashCode reflects its fields.
        /// </summary>
        private static int GetHashByStructs(List<ProxyParsingStructData> list)
        {
            return list.ConvertAll(item => item.GetHashCode().ToString())
                .JoinToString(",").GetHashCode();
        }

        private void TestResource(string resourceUri, ProxyParsingStructData structData)
        {
            // An unparsable address stops here with a message, before any splash or I/O.
            Uri url;
            try
            {
                url = new Uri(resourceUri);
            }
            catch
            {
                textEditTestResult.Text =
                    ProxyChecker2StringResources.некорректный_адрес_источника;
                return;
            }


            using (Splash splash = new Splash(ProxyChecker2StringResources.загрузка_источника, true, default(Point)))
                try
                {
                    string content, error;
                    // File URIs, and absolute local paths such as C:\list.txt that Uri turns into
                    // file URIs, are read from disk; anything else is downloaded.
                    content = url.IsFile ? ReadFile(url.LocalPath, out error) : DownloadViaWebRequest(url.ToString(), out error);
                    // An empty error with empty or null content still goes to the parser, which
                    // then reports that there are no results.
                    if (string.IsNullOrEmpty(error))
                    {
                        textEditTestResult.Text = TestParsingStruct(content, structData);
                    }
                    else
                    {
                        textEditTestResult.Text = ProxyChecker2StringResources.ошибка_при_загрузке_источника + error;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions during loading or parsing are only logged at debug level, and the
                    // result box keeps its previous text.
                    _log.Debug(
                        ProxyChecker2StringResources
                            .ошибка_в_configregexpsdialogtestr, ex.Message,
                        ex.StackTrace);
                }
        }

        private static string ReadFile(string path, out string errorMessage)
        {
            errorMessage = "";
            // A null path or a missing file returns "" with no error message, so the test shows
            // the no-results text instead of an error.
            if (path == null || !File.Exists(path))
                return "";
            try
            {
                return File.ReadAllText(path);
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }
            return "";
        }

        private static string DownloadViaWebRequest(string address, out string errorMessage)
        {
            errorMessage = "";
            string result = null;
            var i = 0;
            // With n = 1 the loop makes one attempt; a failure sets the error, sleeps 4–6 seconds
            // and leaves response null, so the method returns null.
            const int n = 1;
            HttpWebResponse response = null;
            while (i < n)
            {
                WebRequest request = WebRequest.Create(address);
                // Setting Proxy to null bypasses any configured proxy, and DefaultCredentials
                // sends the current Windows credentials to servers that ask for them.
                request.Proxy = null;
                request.Credentials = CredentialCache.DefaultCredentials;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (Exception e)
                {
                    errorMessage = e.Message;
                    Thread.Sleep(new Random().Next(4000, 6000));
                    i++;
                    continue;
                }
                break;
            }
            if (response == null)
                return null;

            Stream stream = null;
            StreamReader reader = null;
            try
            {
                // A non-OK status returns a null result with an empty error, which the caller
                // treats as empty content.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    stream = response.GetResponseStream();
                    reader = new StreamReader(stream);

                    StringBuilder sb = new StringBuilder();
                    int readed;
                    char[] buffer = new char[4096];
                    // The size check runs after each read, so the text can pass MAXPAGELENGTH by
                    // up to 4095 chars; GetProxies trims it back.
                    while ((readed = reader.Read(buffer, 0, 4096)) > 0 &&
                           sb.Length < MAXPAGELENGTH)
                    {
                        // Only the chars just read are copied, because the buffer's tail still
                        // holds data from the earlier read and Append(char[]) would add the whole
                        // array.
                        char[] tempBuf = new char[readed];
                        Array.Copy(buffer, 0, tempBuf, 0, readed);
                        sb.Append(tempBuf);
                    }
                    result = sb.ToString();
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                if (stream != null)
                    stream.Close();
                response.Close();
            }
            return result;
        }

        /// <summary>
        /// The cap is 10,000,000 chars, shared by the download loop and GetProxies.
        /// </summary>
        private const int MAXPAGELENGTH = 10000000;

        private static string TestParsingStruct(string text, ProxyParsingStructData structData)
        {
            using (Splash splash = new Splash(
                ProxyChecker2StringResources.парсинг_проксей, true, default(Point)))
            {
                var proxies = GetProxies(text, structData);
                // Each entry already ends with CRLF and they are joined with CRLF, so a blank line
                // separates the proxies.
                return proxies.Count == 0 ? 
                    ProxyChecker2StringResources.нет_результатов : 
                    proxies.JoinToString("\r\n");
            }
        }

        private static List<string> GetProxies(string text, ProxyParsingStructData ps)
        {
            var result = new List<string>();
            if (string.IsNullOrEmpty(text))
                return result;

            // The text is trimmed to the cap, which undoes any overshoot left by the download
            // loop.
            if (text.Length > MAXPAGELENGTH)
                text = text.Substring(0, MAXPAGELENGTH);

            if (!string.IsNullOrEmpty(ps.ProxyParseRE))
            {
                Regex regex = new Regex(ps.ProxyParseRE);
                MatchCollection matches = regex.Matches(text);
                if (matches.Count > 0)
                    for (int i = 0; i < matches.Count; i++)
                    {
                        string proxyStr = matches[i].Value;
                        string ip = "";
                        string port = "";
                        string login = "";
                        string pass = "";

                        string message =
                            "Proxy: " + proxyStr + "\r\n";
                        // A blank IP or port pattern matches the empty string at position 0, so
                        // that field prints empty rather than being omitted.
                        Regex ipRE = new Regex(ps.IpParseRE);
                        Match ipRes = ipRE.Match(proxyStr);
                        if (ipRes.Success)
                            ip = ipRes.Groups[0].Value;
                        message += "IP: " + ip + "\r\n";

                        Regex portRE = new Regex(ps.PortParseRE);
                        Match portRes = portRE.Match(proxyStr);
                        if (portRes.Success)
                            port = portRes.Groups[0].Value;
                        message += "Port: " + port + "\r\n";

                        if (!string.IsNullOrEmpty(ps.LoginParseRE))
                        {
                            Regex loginRE = new Regex(ps.LoginParseRE);
                            Match loginRes = loginRE.Match(proxyStr);
                            if (loginRes.Success)
                                login = loginRes.Groups[0].Value;
                            message += "Login: " + login +
                                       "\r\n";
                        }

                        if (!string.IsNullOrEmpty(ps.PassParseRE))
                        {
                            Regex passRE = new Regex(ps.PassParseRE);
                            Match passRes = passRE.Match(proxyStr);
                            if (passRes.Success)
                                pass = passRes.Groups[0].Value;
                            message += "Pass: " + pass +
                                       "\r\n";
                        }

                        result.Add(message);
                    }
            }
            return result;
        }

        /// <summary>
        /// Hides the form without reverting the grid; the next ShowForm on the hidden form reloads
        /// from the global list.
        /// </summary>
        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            Hide();
        }

        private IContainer components;
        private GridControl gridControl1;
        private TextEdit textEditAddress;
        private LabelControl labelControl1;
        private SimpleButton buttonOK;
        private SimpleButton buttonCancel;
        private BindingSource configRegExpsDialogBindingSource;
        private SimpleButton buttonAdd;
        private SimpleButton buttonDelete;
        private SimpleButton buttonTest;
        private MemoEdit textEditTestResult;
        private LabelControl labelControl3;
        private LabelControl labelControl4;
        private SimpleButton buttonFieldHelp;
        private XtraTabControl tabControl;
        private XtraTabPage tabList;
        private XtraTabPage tabTest;
        private TableLayoutPanel tableLayoutPanel1;
        private CardView cardView1;
        private GridColumn colName;
        private GridColumn colProxyParseRE;
        private GridColumn colIpParseRE;
        private GridColumn colPortParseRE;
        private GridColumn colLoginParseRE;
        private GridColumn colPassParseRE;
        private LabelControl labelStructsCount;
        private LabelControl labelControl2;
        private TableLayoutPanel tableLayoutPanel2;
        private BindingSource parsingStructDatasBindingSource;
        private BindingSource parsingStructDatasBindingSource1;
        private ComboBoxEdit comboBoxEdit1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the two tabs (the structure grid and the test panel) and wires the button clicks;
        /// the card view is sorted ascending by colPassParseRE.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            gridControl1 = new GridControl();
            configRegExpsDialogBindingSource = new BindingSource(components);
            cardView1 = new CardView();
            colName = new GridColumn();
            colProxyParseRE = new GridColumn();
            colIpParseRE = new GridColumn();
            colPortParseRE = new GridColumn();
            colLoginParseRE = new GridColumn();
            colPassParseRE = new GridColumn();
            textEditAddress = new TextEdit();
            labelControl1 = new LabelControl();
            buttonOK = new SimpleButton();
            buttonCancel = new SimpleButton();
            buttonAdd = new SimpleButton();
            buttonDelete = new SimpleButton();
            buttonTest = new SimpleButton();
            textEditTestResult = new MemoEdit();
            labelControl3 = new LabelControl();
            labelControl4 = new LabelControl();
            buttonFieldHelp = new SimpleButton();
            tabControl = new XtraTabControl();
            tabList = new XtraTabPage();
            tableLayoutPanel2 = new TableLayoutPanel();
            labelStructsCount = new LabelControl();
            labelControl2 = new LabelControl();
            tabTest = new XtraTabPage();
            tableLayoutPanel1 = new TableLayoutPanel();
            comboBoxEdit1 = new ComboBoxEdit();
            parsingStructDatasBindingSource1 = new BindingSource(components);
            parsingStructDatasBindingSource = new BindingSource(components);
            ((ISupportInitialize)gridControl1).BeginInit();
            ((ISupportInitialize)configRegExpsDialogBindingSource).BeginInit();
            ((ISupportInitialize)cardView1).BeginInit();
            ((ISupportInitialize)textEditAddress.Properties).BeginInit();
            ((ISupportInitialize)textEditTestResult.Properties).BeginInit();
            ((ISupportInitialize)tabControl).BeginInit();
            tabControl.SuspendLayout();
            tabList.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            tabTest.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)comboBoxEdit1.Properties).BeginInit();
            ((ISupportInitialize)parsingStructDatasBindingSource1).BeginInit();
            ((ISupportInitialize)parsingStructDatasBindingSource).BeginInit();
            SuspendLayout();
            // 
            // gridControl1
            // 
            gridControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            gridControl1.DataMember = "ParsingStructDatas";
            gridControl1.DataSource = configRegExpsDialogBindingSource;
            gridControl1.Location = new Point(6, 39);
            gridControl1.MainView = cardView1;
            gridControl1.Name = "gridControl1";
            gridControl1.Size = new Size(738, 435);
            gridControl1.TabIndex = 1;
            gridControl1.ViewCollection.AddRange(new BaseView[] { cardView1 });
            // 
            // configRegExpsDialogBindingSource
            // 
            configRegExpsDialogBindingSource.DataSource = typeof(ConfigRegExpsDialog);
            // 
            // cardView1
            // 
            cardView1.CardCaptionFormat = "{0}";
            cardView1.Columns.AddRange(new GridColumn[]
            {
                colName,
                colProxyParseRE,
                colIpParseRE,
                colPortParseRE,
                colLoginParseRE,
                colPassParseRE
            });
            cardView1.FocusedCardTopFieldIndex = 0;
            cardView1.GridControl = gridControl1;
            cardView1.Name = "cardView1";
            cardView1.OptionsBehavior.AllowExpandCollapse = false;
            cardView1.OptionsBehavior.AutoHorzWidth = true;
            cardView1.OptionsView.ShowLines = false;
            cardView1.OptionsView.ShowQuickCustomizeButton = false;
            cardView1.SortInfo.AddRange(new GridColumnSortInfo[]
            {
                new GridColumnSortInfo(colPassParseRE, ColumnSortOrder.Ascending)
            });
            // 
            // colName
            // 
            colName.Caption = ProxyChecker2StringResources.название04fe9b30_5969_4ba4_8399_b66d00f6037e;
            colName.FieldName = "Name";
            colName.Name = "colName";
            colName.Visible = true;
            colName.VisibleIndex = 0;
            // 
            // colProxyParseRE
            // 
            colProxyParseRE.Caption = ProxyChecker2StringResources.строка_proxy;
            colProxyParseRE.FieldName = "ProxyParseRE";
            colProxyParseRE.Name = "colProxyParseRE";
            colProxyParseRE.ToolTip = ProxyChecker2StringResources.регулярное_выражение_для_поиска_с;
            colProxyParseRE.Visible = true;
            colProxyParseRE.VisibleIndex = 1;
            // 
            // colIpParseRE
            // 
            colIpParseRE.Caption = ProxyChecker2StringResources.строка_ip;
            colIpParseRE.FieldName = "IpParseRE";
            colIpParseRE.Name = "colIpParseRE";
            colIpParseRE.ToolTip = ProxyChecker2StringResources.регулярное_выражение_для_парсинга;
            colIpParseRE.Visible = true;
            colIpParseRE.VisibleIndex = 2;
            // 
            // colPortParseRE
            // 
            colPortParseRE.Caption = ProxyChecker2StringResources.строка_port;
            colPortParseRE.FieldName = "PortParseRE";
            colPortParseRE.Name = "colPortParseRE";
            colPortParseRE.Visible = true;
            colPortParseRE.VisibleIndex = 3;
            // 
            // colLoginParseRE
            // 
            colLoginParseRE.Caption = ProxyChecker2StringResources.строка_login;
            colLoginParseRE.FieldName = "LoginParseRE";
            colLoginParseRE.Name = "colLoginParseRE";
            colLoginParseRE.Visible = true;
            colLoginParseRE.VisibleIndex = 4;
            // 
            // colPassParseRE
            // 
            colPassParseRE.Caption = ProxyChecker2StringResources.строка_pass;
            colPassParseRE.FieldName = "PassParseRE";
            colPassParseRE.Name = "colPassParseRE";
            colPassParseRE.Visible = true;
            colPassParseRE.VisibleIndex = 5;
            // 
            // textEditAddress
            // 
            textEditAddress.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            textEditAddress.Location = new Point(121, 5);
            textEditAddress.Name = "textEditAddress";
            textEditAddress.Properties.Appearance.BackColor = Color.Transparent;
            textEditAddress.Properties.Appearance.Options.UseBackColor = true;
            textEditAddress.Size = new Size(502, 20);
            textEditAddress.TabIndex = 0;
            // 
            // labelControl1
            // 
            labelControl1.Anchor = AnchorStyles.Left;
            labelControl1.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl1.Appearance.ForeColor = Color.FromArgb(32, 32, 32);
            labelControl1.Appearance.Options.UseFont = true;
            labelControl1.Appearance.Options.UseForeColor = true;
            labelControl1.Location = new Point(3, 8);
            labelControl1.Name = "labelControl1";
            labelControl1.Size = new Size(87, 13);
            labelControl1.TabIndex = 2;
            labelControl1.Text = ProxyChecker2StringResources.адрес_источника;
            // 
            // buttonOK
            // 
            buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonOK.Image = Resources.testSuccess;
            buttonOK.Location = new Point(564, 554);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(90, 26);
            buttonOK.TabIndex = 8;
            buttonOK.Text = ProxyChecker2StringResources.применить;
            buttonOK.Click += ButtonOK_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Image = Resources.FiltersItemClose;
            buttonCancel.Location = new Point(660, 554);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(90, 26);
            buttonCancel.TabIndex = 9;
            buttonCancel.Text = ProxyChecker2StringResources.отмена;
            buttonCancel.Click += ButtonCancel_Click;
            // 
            // buttonAdd
            // 
            buttonAdd.Image = Resources.add_16;
            buttonAdd.Location = new Point(9, 7);
            buttonAdd.Name = "buttonAdd";
            buttonAdd.Size = new Size(90, 26);
            buttonAdd.TabIndex = 2;
            buttonAdd.Text = ProxyChecker2StringResources.добавить;
            buttonAdd.Click += ButtonAdd_Click;
            // 
            // buttonDelete
            // 
            buttonDelete.Image = Resources.delete_16;
            buttonDelete.Location = new Point(105, 7);
            buttonDelete.Name = "buttonDelete";
            buttonDelete.Size = new Size(90, 26);
            buttonDelete.TabIndex = 3;
            buttonDelete.Text = ProxyChecker2StringResources.удалить_;
            buttonDelete.Click += ButtonDelete_Click;
            // 
            // buttonTest
            // 
            buttonTest.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonTest.Appearance.Font = new Font("Verdana", 11.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            buttonTest.Appearance.ForeColor = Color.FromArgb(32, 32, 32);
            buttonTest.Appearance.Options.UseFont = true;
            buttonTest.Appearance.Options.UseForeColor = true;
            buttonTest.Image = Resources.ConfigRegexpsForm_Test1;
            buttonTest.Location = new Point(638, 9);
            buttonTest.Name = "buttonTest";
            buttonTest.Size = new Size(106, 50);
            buttonTest.TabIndex = 6;
            buttonTest.Text = ProxyChecker2StringResources.тест___;
            buttonTest.Click += ButtonTest_Click;
            // 
            // textEditTestResult
            // 
            textEditTestResult.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textEditTestResult.Location = new Point(6, 89);
            textEditTestResult.Name = "textEditTestResult";
            textEditTestResult.Size = new Size(738, 416);
            textEditTestResult.TabIndex = 7;
            // 
            // labelControl3
            // 
            labelControl3.Anchor = AnchorStyles.Left;
            labelControl3.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl3.Appearance.ForeColor = Color.FromArgb(32, 32, 32);
            labelControl3.Appearance.Options.UseFont = true;
            labelControl3.Appearance.Options.UseForeColor = true;
            labelControl3.Location = new Point(3, 38);
            labelControl3.Name = "labelControl3";
            labelControl3.Size = new Size(112, 13);
            labelControl3.TabIndex = 10;
            labelControl3.Text = ProxyChecker2StringResources.выбранная_структура;
            // 
            // labelControl4
            // 
            labelControl4.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl4.Appearance.ForeColor = Color.FromArgb(32, 32, 32);
            labelControl4.Appearance.Options.UseFont = true;
            labelControl4.Appearance.Options.UseForeColor = true;
            labelControl4.Location = new Point(9, 70);
            labelControl4.Name = "labelControl4";
            labelControl4.Size = new Size(89, 13);
            labelControl4.TabIndex = 12;
            labelControl4.Text = ProxyChecker2StringResources.результат_теста;
            // 
            // buttonFieldHelp
            // 
            buttonFieldHelp.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonFieldHelp.Image = Resources.ManagementControl_help_mini;
            buttonFieldHelp.Location = new Point(566, 7);
            buttonFieldHelp.Name = "buttonFieldHelp";
            buttonFieldHelp.Size = new Size(178, 26);
            buttonFieldHelp.TabIndex = 4;
            buttonFieldHelp.Text = ProxyChecker2StringResources.справка_по_полям_структур;
            buttonFieldHelp.Click += ButtonFieldHelp_Click;
            // 
            // tabControl
            // 
            tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tabControl.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            tabControl.Location = new Point(3, 3);
            tabControl.Name = "tabControl";
            tabControl.SelectedTabPage = tabList;
            tabControl.Size = new Size(758, 544);
            tabControl.TabIndex = 13;
            tabControl.TabPages.AddRange(new XtraTabPage[] { tabList, tabTest });
            // 
            // tabList
            // 
            tabList.Appearance.Header.Font = new Font("Tahoma", 11.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            tabList.Appearance.Header.Options.UseFont = true;
            tabList.Controls.Add(tableLayoutPanel2);
            tabList.Controls.Add(gridControl1);
            tabList.Controls.Add(buttonFieldHelp);
            tabList.Controls.Add(buttonAdd);
            tabList.Controls.Add(buttonDelete);
            tabList.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            tabList.Image = Resources.list_16;
            tabList.Name = "tabList";
            tabList.Size = new Size(749, 508);
            tabList.Text = ProxyChecker2StringResources._список_структур;
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            tableLayoutPanel2.ColumnCount = 2;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            tableLayoutPanel2.Controls.Add(labelStructsCount, 1, 0);
            tableLayoutPanel2.Controls.Add(labelControl2, 0, 0);
            tableLayoutPanel2.Location = new Point(6, 480);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 1;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            tableLayoutPanel2.Size = new Size(207, 25);
            tableLayoutPanel2.TabIndex = 5;
            // 
            // labelStructsCount
            // 
            labelStructsCount.Anchor = AnchorStyles.Left;
            labelStructsCount.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 204);
            labelStructsCount.Appearance.ForeColor = Color.FromArgb(0, 0, 192);
            labelStructsCount.Appearance.Options.UseFont = true;
            labelStructsCount.Appearance.Options.UseForeColor = true;
            labelStructsCount.Location = new Point(123, 6);
            labelStructsCount.Name = "labelStructsCount";
            labelStructsCount.Size = new Size(7, 13);
            labelStructsCount.TabIndex = 14;
            labelStructsCount.Text = "0";
            // 
            // labelControl2
            // 
            labelControl2.Anchor = AnchorStyles.Left;
            labelControl2.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            labelControl2.Appearance.ForeColor = Color.FromArgb(32, 32, 32);
            labelControl2.Appearance.Options.UseFont = true;
            labelControl2.Appearance.Options.UseForeColor = true;
            labelControl2.Location = new Point(3, 6);
            labelControl2.Name = "labelControl2";
            labelControl2.Size = new Size(114, 13);
            labelControl2.TabIndex = 13;
            labelControl2.Text = ProxyChecker2StringResources.количество_структур;
            // 
            // tabTest
            // 
            tabTest.Appearance.Header.Font = new Font("Tahoma", 11.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            tabTest.Appearance.Header.Options.UseFont = true;
            tabTest.Controls.Add(tableLayoutPanel1);
            tabTest.Controls.Add(textEditTestResult);
            tabTest.Controls.Add(labelControl4);
            tabTest.Controls.Add(buttonTest);
            tabTest.Image = Resources.play_16;
            tabTest.Name = "tabTest";
            tabTest.Size = new Size(749, 508);
            tabTest.Text = ProxyChecker2StringResources._тестировать_источник;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            tableLayoutPanel1.Controls.Add(labelControl1, 0, 0);
            tableLayoutPanel1.Controls.Add(labelControl3, 0, 1);
            tableLayoutPanel1.Controls.Add(textEditAddress, 1, 0);
            tableLayoutPanel1.Controls.Add(comboBoxEdit1, 1, 1);
            tableLayoutPanel1.Location = new Point(6, 4);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            tableLayoutPanel1.Size = new Size(626, 60);
            tableLayoutPanel1.TabIndex = 14;
            // 
            // comboBoxEdit1
            // 
            comboBoxEdit1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            comboBoxEdit1.Location = new Point(121, 35);
            comboBoxEdit1.Name = "comboBoxEdit1";
            comboBoxEdit1.Properties.Buttons.AddRange(new EditorButton[]
            {
                new EditorButton(ButtonPredefines.Combo)
            });
            comboBoxEdit1.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            comboBoxEdit1.Size = new Size(502, 20);
            comboBoxEdit1.TabIndex = 11;
            // 
            // parsingStructDatasBindingSource1
            // 
            parsingStructDatasBindingSource1.DataMember = "ParsingStructDatas";
            parsingStructDatasBindingSource1.DataSource = configRegExpsDialogBindingSource;
            // 
            // parsingStructDatasBindingSource
            // 
            parsingStructDatasBindingSource.DataMember = "ParsingStructDatas";
            parsingStructDatasBindingSource.DataSource = configRegExpsDialogBindingSource;
            // 
            // ConfigRegExpsDialog
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(762, 592);
            Controls.Add(tabControl);
            Controls.Add(buttonCancel);
            Controls.Add(buttonOK);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Name = "ConfigRegExpsDialog";
            StartPosition = FormStartPosition.CenterScreen;
            Text = ProxyChecker2StringResources.структуры_регулярных_выражений_дл;
            ((ISupportInitialize)gridControl1).EndInit();
            ((ISupportInitialize)configRegExpsDialogBindingSource).EndInit();
            ((ISupportInitialize)cardView1).EndInit();
            ((ISupportInitialize)textEditAddress.Properties).EndInit();
            ((ISupportInitialize)textEditTestResult.Properties).EndInit();
            ((ISupportInitialize)tabControl).EndInit();
            tabControl.ResumeLayout(false);
            tabList.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            tabTest.ResumeLayout(false);
            tabTest.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)comboBoxEdit1.Properties).EndInit();
            ((ISupportInitialize)parsingStructDatasBindingSource1).EndInit();
            ((ISupportInitialize)parsingStructDatasBindingSource).EndInit();
            ResumeLayout(false);
        }
    }
}
