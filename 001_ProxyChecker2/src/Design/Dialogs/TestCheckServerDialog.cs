/*
 * Tests a list of addresses, checking for each whether a plain HTTP and an HTTPS request return a
 * page containing an IPv4 address. The constructor normalizes the list and starts a one-second
 * timer, and Timer1_Tick drives everything: when its seconds counter reaches 1 it calls RunTest
 * for the next address, which starts two background threads sharing this instance's WebClients and
 * flags. The threads report only through the result and completion flags, which each tick reads to
 * swap loader images for success or failure icons. A cycle ends when both checks finish or after
 * TIMEOUT seconds; Stop aborts threads, halts the timer and enables OK.
 */
using System;
using System.Collections.Generic;
using ProxyChecker2.Utils;

namespace ProxyChecker2.Design.Dialogs
{
    using System;
    using System.Net;
    using System.Threading;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using ProxyChecker2.Properties;

    /// <summary>
    ///  Test check server dialog.
    /// </summary>
    public partial class TestCheckServerDialog : XtraForm
    {
        // --- Variables and constants -------------------------------------------------------
        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Ticks since the current cycle began; resetting it to 0 makes the next tick, at value 1,
        /// start the next address or end the run.
        /// </summary>
        private int _secondsCounter;
        private string _addressList = "";
        private string _httpAddress;
        private string _httpsAddress;
        private bool _isHttp;
        private bool _isHttps;
        private bool _isHttpCompleted;
        private bool _isHttpsCompleted;
        private List<string> _addrList = new List<string>();
        /// <summary>
        /// Index into _addrList of the address under test; -1 means none has started, so the first
        /// tick's check 0 &lt; Count selects index 0.
        /// </summary>
        private int    _addrIndex = -1;
        /// <summary>
        /// One WebClient per protocol is reused for every address, so a new test must not start
        /// while a previous thread still uses it.
        /// </summary>
        private readonly WebClient _wc1;
        private readonly WebClient _wc2;
        private Thread _t1, _t2;
        /// <summary>
        /// Seconds a cycle may run; the check is counter &gt; TIMEOUT, so unfinished checks are
        /// failed on the 21st tick.
        /// </summary>
        private const int TIMEOUT = 20;

        // --- Constructors and destructors --------------------------------------------------
        /// <summary>
        ///  Test check server dialog constructor.
        /// </summary>
        public TestCheckServerDialog( string addressList )
        {
            // Proxy = null sends requests directly instead of through the system proxy.
            _wc1 = new WebClient { Proxy = null };
            _wc1.Headers.Add( HttpRequestHeader.UserAgent, "Mozilla / 4.0" );
            _wc2 = new WebClient { Proxy = null };
            _wc2.Headers.Add( HttpRequestHeader.UserAgent, "Mozilla / 4.0" );

            InitializeComponent();
            
            _addrList.Clear();
            _addressList = addressList.Replace( " ", "" );

            if ( !string.IsNullOrEmpty( value: _addressList ) )
                try
                {
                    foreach (string addr in _addressList.Split(new[] {"\r\n"}, StringSplitOptions.RemoveEmptyEntries))
                        _addrList.Add(addr.Replace("https://", "").Replace("http://", ""));
                }
                catch(Exception ex)
                {
                    _log.Debug(Properties.ProxyChecker2StringResources.ошибка_в_testcheckserverdialogtes, ex.Message, ex.StackTrace);
                }

            // With no address both icons show failure at once and the timer never starts, so OK
            // stays enabled.
            if ( _addrList.Count == 0 )
            {
                pictureEditHttp.Image = Resources.testFail;
                pictureEditHttps.Image = Resources.testFail;
                return;
            }

            simpleButton1.Enabled = false;
            timer1.Start();
        }

        // --- Methods -----------------------------------------------------------------------

        private void T1_Work()
        {
            try
            {
                // Success needs a non-empty body containing a dotted IPv4 address; any exception,
                // including a thread abort, counts as failure.
                var result = _wc1.DownloadString( _httpAddress );

                if (!string.IsNullOrEmpty(value:result) && IsIPAddressEntry(responce: result))
                    _isHttp = true;
            }
            catch
            {
                _isHttp = false;
            }
            finally
            {
                // Set in every outcome so the timer can tell this thread has finished.
                _isHttpCompleted = true;
            }
        }

        private void T2_Work()
        {
            try
            {
                var result = _wc2.DownloadString(_httpsAddress);
                if (!string.IsNullOrEmpty(value: result) && IsIPAddressEntry(responce: result))
                    _isHttps = true;
            }
            catch
            {
                _isHttps = false;
            }
            finally
            {
                _isHttpsCompleted = true;
            }
        }

        private static bool IsIPAddressEntry(string responce) =>
           RegexStorage.Instance.GetRegex(@"((25[0-5])|(2[0-4]\d)|(1\d{2})|\d{2}|\d)\.(0*((25[0-5])|(2[0-4]\d)|(1\d{2})|\d{2}|\d))\.(0*((25[0-5])|(2[0-4]\d)|(1\d{2})|\d{2}|\d))\.(0*((25[0-5])|(2[0-4]\d)|(1\d{2})|\d{2}|\d))")
                  .Matches(input: responce).Count > 0; 
        

        public void RunTest(string addr)
        {
            textEdit1.Text = addr;
            _httpAddress = "http://" + addr;
            _httpsAddress = "https://" + addr;
            _isHttp = false;
            _isHttps = false;

            Uri  uri;
            if (!Uri.TryCreate(uriString: _httpAddress, UriKind.Absolute, out uri))
            {
                // Only the http form is validated; if invalid, both checks count as finished
                // without running, so the next tick shows two failures.
                _isHttpCompleted = _isHttpsCompleted = true;
            }else
            {
                _isHttpCompleted = false;
                _isHttpsCompleted = false;
                _t1 = new Thread(start: T1_Work); //http
                _t2 = new Thread(start: T2_Work); //https
                _t1.Start();
                _t2.Start();
            }
        }

        private void Timer1_Tick(object sender, EventArgs e)
        {
            _secondsCounter++;

            // Value 1 marks the start of a cycle: test the next address, or Stop once the list is
            // exhausted.
            if ( _secondsCounter == 1 )
            {
                if ( _addrIndex + 1 < _addrList.Count )
                {
                    // Wait until the previous address's threads have ended before reusing the
                    // shared WebClients and completion flags.
                    if ( ( _t1 != null && _t1.IsAlive ) || ( _t2 != null && _t2.IsAlive ) )
                    {
                        // Retry on the next tick, when the counter is 1 again.
                        _secondsCounter = 0;
                        return;
                    }
                    _addrIndex++;
                    pictureEditHttp.Image = Resources.ajax_loader;
                    pictureEditHttps.Image = Resources.ajax_loader;
                    RunTest( addr: _addrList[index: _addrIndex] );
                }
                else
                {
                    Stop();
                }
            }

            // Each icon updates as soon as its own check finishes.
            if (_isHttpCompleted)
            {
                pictureEditHttp.Image = _isHttp ? Resources.testSuccess : Resources.testFail;
            }

            if (_isHttpsCompleted)
            {
                pictureEditHttps.Image = _isHttps ? Resources.testSuccess : Resources.testFail;
            }

            if (_isHttpCompleted && _isHttpsCompleted)
            {
                if (_isHttp && _isHttps)
                {
                    // Both checks passed: the timer stops here and OK is enabled.
                    timer1.Stop();
                    simpleButton1.Enabled = true;
                }
                else
                {
                    // At least one failed, so the next tick moves on to the next address.
                    _secondsCounter = 0;
                    return;
                }
            }

            if ( _secondsCounter > TIMEOUT )
            {
                if ( !_isHttpCompleted )
                {
                    pictureEditHttp.Image = Resources.testFail;
                    lock ( _t1 )
                    {
                        if ( _t1 != null && _t1.ThreadState != System.Threading.ThreadState.Aborted )
                            _t1.Abort();
                    }
                }

                if ( !_isHttpsCompleted )
                {
                    pictureEditHttps.Image = Resources.testFail;
                    lock ( _t2 )
                    {
                        if ( _t2 != null && _t2.ThreadState != System.Threading.ThreadState.Aborted )
                            _t2.Abort();
                    }
                }

                // Reset so the next tick proceeds; it waits there until aborted threads have
                // ended.
                if ( !_isHttpCompleted || !_isHttpsCompleted )
                    _secondsCounter = 0;
            }
        }

        private void Stop()
        {
            if ( _t1 != null )
                lock ( _t1 )
                {
                    if ( _t1 != null && _t1.ThreadState != System.Threading.ThreadState.Aborted )
                        _t1.Abort();
                }

            if ( _t2 != null )
                lock ( _t2 )
                {
                    if ( _t2 != null && _t2.ThreadState != System.Threading.ThreadState.Aborted )
                        _t2.Abort();
                }

            timer1.Stop();
            simpleButton1.Enabled = true;
        }
    }
}
