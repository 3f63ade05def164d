/*
 * Gives the rest of the program one object for browsing and transferring files on a remote server,
 * using either a Rebex Ftp client (plain FTP or implicit FTPS) or a Rebex Sftp client.
 * SetAllParameters must run first: it splits the host into Domain and starting folders and marks
 * the object Ready. Connect then builds the client for the chosen protocol and logs in, and
 * Location records the server's login folder in FirstLocation before entering the starting
 * folders. Every public operation checks Ready and IsConnect and clears ErrorDetected; it reports
 * failure by setting ErrorDetected and logging through InternalError rather than by throwing.
 * Remote paths go through NormalizeUnixPath, either as given (ParentPath) or under FirstLocation
 * (ContinuedPath). A shared busy flag makes most operations return silently while another is
 * running, and progress from both clients is forwarded as an integer percentage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Global.Ftp;

using Rebex.IO;
using Rebex.Net;

namespace CyneRex.FTP
{
    using System.Threading;
    using Global;
    using InterfacesLibrary.Enums.Ftp;
    using LogLibrary;
    using CyneRex.FTP.Helpers;

    /// <summary>
    /// UseSFTP, set by Connect from the protocol, decides which of the two client fields every
    /// operation uses; callers only read it.
    /// </summary>
    public class FtpBrowser
    {
        #region Fields
        /// <summary>
        /// Ftp client, created by Connect for FTP and FTP_SSL and released by Disconnect when
        /// UseSFTP is false.
        /// </summary>
        private Ftp _ftp;
        /// <summary>
        /// Sftp client, created by Connect for sFTP and released by Disconnect when UseSFTP is
        /// true.
        /// </summary>
        private Sftp _sftp;
        /// <summary>
        /// Starts as FTP and is replaced by SetAllParameters; Connect uses it to pick the client
        /// type and, for Ftp, whether TLS is implicit.
        /// </summary>
        private FileTransferProtocolTypeV4 _fileTransferProtocol;
        /// <summary>
        /// Folder names below the login folder. SplitPath fills it from the host string and
        /// ChangeDirectory appends to it. The list object is created once in the constructor; only
        /// its contents change.
        /// </summary>
        private readonly List<string> _directories;
        /// <summary>
        /// Busy flag, raised during connecting, transfers, listing and chmod. While it is true, the
        /// download, upload and delete methods return at once without doing anything and without
        /// setting ErrorDetected. Connect also returns early when a client already exists.
        /// </summary>
        private bool _isWorking;
        /// <summary>
        /// True while any download or upload is running, uploads included; WaitDownload polls it.
        /// Both the success path and the catch of each transfer lower it.
        /// </summary>
        private bool _downloading;
        /// <summary>
        /// The server's current directory right after login, read in Location. ContinuedPath
        /// arguments are resolved under it, and several upload steps return the session to it.
        /// </summary>
        public string FirstLocation;
        /// <summary>
        /// Used only by the Ftp client: Connect sets Passive to the opposite of this value.
        /// </summary>
        private bool _activeMode;
        #endregion

        #region Properties
        public bool UseSFTP { get; private set; }

        public bool ErrorDetected { get; private set; }

        public int Port { get; private set; }

        /// <summary>
        /// Read only inside Connect, so a change takes effect at the next Connect.
        /// </summary>
        public bool LargeBuffers { get; set; }

        public string Domain { get; private set; }

        /// <summary>
        /// Joins Domain and the folder list with "/". Domain "host" with folders [a, b] gives
        /// "host/a/b"; with no folders it gives "host/".
        /// </summary>
        public string FullPath
        {
            get
            {
                string output = string.Empty;
                if (_directories != null)
                {
                    for (int i = 0; i < _directories.Count; i++)
                    {
                        if (i != _directories.Count - 1)
                        {
                            output = output + _directories[i] + "/";
                        }
                        else
                        {
                            output += _directories[i];
                        }
                    }
                }
                output = Domain + "/" + output;
                return output;
            }
        }

        /// <summary>
        /// Same join as FullPath but without Domain: [a, b] gives "a/b", and an empty list gives
        /// "".
        /// </summary>
        public string Directory
        {
            get
            {
                string output = string.Empty;
                if (_directories != null)
                {
                    for (int i = 0; i < _directories.Count; i++)
                    {
                        if (i != _directories.Count - 1)
                        {
                            output = output + _directories[i] + "/";
                        }
                        else
                        {
                            output += _directories[i];
                        }
                    }
                }

                return output;
            }
        }

        /// <summary>
        /// Set to true by SetAllParameters when the host is not blank. No code here sets it back to
        /// false.
        /// </summary>
        public bool Ready { get; private set; }

        /// <summary>
        /// Set only after login succeeds in Connect, and cleared by Disconnect.
        /// </summary>
        public bool IsConnect { get; private set; }

        public FtpAuthorization Authorization { get; private set; }

        /// <summary>
        /// Connect reads Proxy.Enable directly, so SetAllParameters must supply a proxy object
        /// before Connect. A null proxy makes Connect fail and log the exception.
        /// </summary>
        public FtpProxies Proxy { get; private set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Leaves the object not Ready, with Port -1 and no client, until SetAllParameters and
        /// Connect are called.
        /// </summary>
        public FtpBrowser()
        {
            _ftp = null;
            _sftp = null;
            ErrorDetected = false;
            _isWorking = false;
            _downloading = false;
            Domain = string.Empty;
            Ready = false;
            IsConnect = false;
            Port = -1;
            LargeBuffers = false;
            _directories = new List<string>();
            Authorization = null;
            Proxy = null;
            _fileTransferProtocol = FileTransferProtocolTypeV4.FTP;
            FirstLocation = string.Empty;
            _activeMode = false;
            UseSFTP = false;
        }

        #region Event

        /// <summary>
        /// Receives the percentage of the current transfer from either client, already cast to int
        /// by the handlers at the end of the class.
        /// </summary>
        public event Action<int> TransferProgress;

        private void OnTransferProgress(int param)
        {
            // если на это событие подписаны,
            // то вызываем их
            TransferProgress?.Invoke(param);
        }
        #endregion
        #endregion

        #region Methods
        /// <summary>
        /// Resolves the pieces into one absolute Unix path with a stack. For ContinuedPath,
        /// FirstLocation is pushed unsplit as a single entry, so one ".." removes it whole. With
        /// ParentPath, ("a/./b", "../c") splits to a, ., b, .., c; the stack becomes a, then a b,
        /// then a after the pop, then a c, and the result is "/a/c".
        /// </summary>
        public string CombinedPath(FtpPathType pathType, params string[] p)
        {
            // Joining and then splitting lets callers pass pieces with or without slashes. Empty
            // pieces and repeated slashes disappear through RemoveEmptyEntries.
            string[] path = string.Join("/", p).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            Stack<string> stack = new Stack<string>();

            if (pathType == FtpPathType.ContinuedPath)
            {
                stack.Push(FirstLocation);
            }

            foreach (var segment in path)
            {
                if (segment == ".")
                {
                    continue;
                }

                if (segment == "..")
                {
                    // ".." on an empty stack is ignored, so a path cannot climb above the root:
                    // "../../x" gives "/x".
                    if (stack.Any())
                    {
                        stack.Pop();
                    }

                    continue;
                }

                stack.Push(segment);
            }

            // A Stack enumerates from the top, so Reverse restores the original order before
            // joining.
            return "/" + string.Join("/", stack.Reverse());
        }

        /// <summary>
        /// Builds every remote path in this class. It uses the same stack walk as CombinedPath but
        /// never seeds it with FirstLocation. For ContinuedPath, callers pass FirstLocation as the
        /// first piece, which is split like the others: ("/home/u", "x/../y") gives "/home/u/y". No
        /// pieces, or only "." pieces, give "/".
        /// </summary>
        public static string NormalizeUnixPath(params string[] p)
        {
            string[] path = string.Join("/", p).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            Stack<string> stack = new Stack<string>();

            foreach (var segment in path)
            {
                if (segment == ".")
                {
                    continue;
                }

                if (segment == "..")
                {
                    if (stack.Any())
                    {
                        stack.Pop();
                    }

                    continue;
                }

                stack.Push(segment);
            }

            return "/" + string.Join("/", stack.Reverse());
        }

        /// <summary>
        /// Joins with a backslash and resolves through Path.GetFullPath. A relative localPath
        /// therefore resolves against the process's current directory, and ".." in item can move
        /// the result upward: ("C:\dl", "sub") gives "C:\dl\sub", while ("C:\dl", "..") gives
        /// "C:\".
        /// </summary>
        private static string GetPathNormalized(string localPath, string item)
        {
            return Path.GetFullPath(string.Format("{0}\\{1}", localPath, item));
        }

        /// <summary>
        /// Accepts only a rooted path that goes deeper than its root. It rejects relative paths
        /// (empty root) and, on Windows, paths rooted only by a separator, such as "\foo" (under
        /// Mono "/" is the root of every absolute path). It also rejects a bare root such as "C:\".
        /// DownloadDirectory deletes the local folder only after this check passes.
        /// </summary>
        public static bool CheckValidPath(string path)
        {
            string root = Path.GetPathRoot(path);
            if (string.IsNullOrEmpty(root))
            {
                return false;
            }

            if (Path.DirectorySeparatorChar == '\\' && (root == string.Format("{0}", Path.DirectorySeparatorChar)
                || root == string.Format("{0}", Path.AltDirectorySeparatorChar)))
            {
                return false;
            }

            if (root == path)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Needs Ready and IsConnect and is called by Connect right after a successful login. It
        /// records FirstLocation, logs it in debug mode, then re-enters the starting folders that
        /// SplitPath stored, one by one.
        /// </summary>
        private void Location()
        {
            if (!Ready || !IsConnect)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                   "Внутренняя ошибка", "Ftp browser не подготовлен к работе", "Ftp browser");
                return;
            }

            // Read before any folder change, so FirstLocation is the folder the server put the
            // session in at login.
            FirstLocation = (!UseSFTP) ? _ftp.GetCurrentDirectory() : _sftp.GetCurrentDirectory();

            ErrorDetected = false;

            string templ;
            // The protocol label is used only in the debug log message below.
            switch (_fileTransferProtocol)
            {
                case FileTransferProtocolTypeV4.FTP:
                    templ = "FTP";
                    break;
                case FileTransferProtocolTypeV4.sFTP:
                    templ = "sFTP";
                    break;
                case FileTransferProtocolTypeV4.FTP_SSL:
                    templ = "FTPs";
                    break;
                default:
                    templ = "";
                    break;
            }

            if (Variables.IsDebugMode)
            {
                InternalError.PutError(InternalErrorStruct.ErrorType.Info, "Состояние текущего подключения " + templ, "Начальный каталог: " + FirstLocation, "");
            }

            try
            {
                if (_directories != null)
                {
                    // ChangeDirectory records each folder it enters, so the walk goes over a copy
                    // and the list is filled again as the folders are entered.
                    var startFolders = _directories.ToArray();
                    _directories.Clear();
                    foreach (string dir in startFolders)
                    {
                        ChangeDirectory(dir);
                        if (ErrorDetected)
                        {
                            // Stops at the first folder that fails. The list then holds only the
                            // folders entered so far, and the rest are dropped.
                            return;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                    string.Format("Ошибка при смене директории на Ftp узле {0}", Domain),
                    e.ToString(), "Ftp browser");
                ErrorDetected = true;
            }
        }

        /// <summary>
        /// Splits a host string into Domain and the starting folders. "host/a/b" gives Domain
        /// "host" and folders [a, b]. "host" gives Domain "host" and no folders. Repeated slashes
        /// are dropped by RemoveEmptyEntries. A scheme such as "ftp://" is dropped.
        /// </summary>
        private void SplitPath(string host)
        {
            Domain = string.Empty;

            string path;
            if (host.Contains("://"))
            {
                string[] split = host.Split(new[] { "://" }, StringSplitOptions.RemoveEmptyEntries);
                path = split[1];
            }
            else
            {
                path = host;
            }

            if (path.Contains("/"))
            {
                string[] ff = path.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                Domain += ff[0];
                _directories.Clear();
                for (int i = 1; i < ff.Length; i++)
                {
                    _directories.Add(ff[i]);
                }
            }
            else
            {
                Domain += path;
                _directories.Clear();
            }
        }

        /// <summary>
        /// Lists the current Ftp folder. It returns null when the object is not ready. Any
        /// exception from the listing is dropped and null is returned without setting
        /// ErrorDetected.
        /// </summary>
        private IEnumerable<FtpItem> GetFtpList()
        {
            FtpList list = null;

            try
            {
                if (!Ready || !IsConnect)
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                       "Внутренняя ошибка", "Ftp browser не подготовлен к работе", "Ftp browser");
                    return null;
                }

                list = _ftp.GetList();
            }
            catch (Exception)
            {
            }
            return list;
        }

        /// <summary>
        /// Sftp counterpart of GetFtpList, with the same null return on a failed check or a thrown
        /// exception.
        /// </summary>
        private IEnumerable<SftpItem> GetSftpList()
        {
            SftpItemCollection list = null;

            try
            {
                if (!Ready || !IsConnect)
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                       "Внутренняя ошибка", "Ftp browser не подготовлен к работе", "Ftp browser");
                    return null;
                }

                list = _sftp.GetList();
            }
            catch (Exception)
            {
            }
            return list;
        }

        /// <summary>
        /// Must run before Connect. It does not connect; the stored values apply at the next
        /// Connect. SplitPath runs first and calls host.Contains, so a null host throws out of this
        /// method. A blank host leaves Ready as it was.
        /// </summary>
        public void SetAllParameters(string host, int ftpPort, FileTransferProtocolTypeV4 protocol,
            FtpAuthorization ftpAuthorization, FtpProxies ftpProxy, bool activeMode)
        {
            SplitPath(host);
            Port = ftpPort;
            Authorization = ftpAuthorization;
            Proxy = ftpProxy;
            _fileTransferProtocol = protocol;
            _activeMode = activeMode;

            if (!string.IsNullOrWhiteSpace(host))
            {
                Ready = true;
            }
        }

        /// <summary>
        /// Stops the running transfer on whichever client UseSFTP selects, ignores any error from
        /// that, and then disconnects. Connect must be called again afterwards.
        /// </summary>
        public void Abort()
        {
            try
            {
                if (!UseSFTP)
                {
                    _ftp.Abort();
                }
                else
                {
                    _sftp.AbortTransfer();
                }
            }
            catch (Exception)
            {
            }

            Disconnect();
        }

        /// <summary>
        /// Needs Ready, set by SetAllParameters. It creates a fresh client, applies buffers,
        /// timeout and proxy, connects, logs in, and then calls Location. IsConnect becomes true
        /// only after login.
        /// </summary>
        public void Connect()
        {
            if (!Ready)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                   "Внутренняя ошибка", "Ftp browser не подготовлен к работе", "Ftp browser");
                return;
            }

            ErrorDetected = false;
            // Every path through the sFTP branch returns, so the Ftp code below runs only for the
            // other protocol values.
            if (_fileTransferProtocol == FileTransferProtocolTypeV4.sFTP)
            {
                try
                {
                    // Set before Disconnect below so that Disconnect releases the old Sftp client
                    // and not the Ftp one.
                    UseSFTP = true;
                    if (_sftp != null)
                    {
                        // A client in the middle of an operation is left alone: Connect returns
                        // without error and without reconnecting.
                        if (_isWorking)
                        {
                            return;
                        }
                        Disconnect();
                    }
                    _sftp = new Sftp();

                    if (GlobalSettings.Settings.ReadSetting<bool>("ZenviRex", "Log", "LogFTP", false))
                    {
                        _sftp.LogWriter = new FtpLogger
                        {
                            Level = Rebex.LogLevel.Debug
                        };
                    }
                    _sftp.TransferProgress += SftpTransferProgress;

                    try
                    {
                        if (LargeBuffers)
                        {
                            _sftp.Options |= SftpOptions.LargeBuffers;
                        }
                        // The setting is in seconds, 300 by default, and the client takes
                        // milliseconds: 300 * 1000 = 300000.
                        _sftp.Timeout = GlobalSettings.Settings.ReadSetting<int>("ZenviRex", "Ftp",
                            "Timeout", 300) * 1000;

                        if (Proxy.Enable)
                        {
                            if (!string.IsNullOrWhiteSpace(Proxy.Login))
                            {
                                // A blank proxy password becomes null before the credential is
                                // built. Any proxy login is enough here, while the Ftp branch
                                // needs both login and password.
                                if (string.IsNullOrWhiteSpace(Proxy.Password))
                                {
                                    Proxy.Password = null;
                                }
                                _sftp.Proxy = new Proxy(Proxy.ProxyType,
                                    ProxyAuthentication.Basic, Proxy.IP, Proxy.Port,
                                    new System.Net.NetworkCredential(Proxy.Login, Proxy.Password));
                            }
                            else
                            {
                                _sftp.Proxy = new Proxy(Proxy.ProxyType, Proxy.IP, Proxy.Port);
                            }
                        }

                        try
                        {
                            // The busy flag covers only the socket connect, and the finally lowers
                            // it even when the connect throws.
                            _isWorking = true;
                            _sftp.Connect(Domain, Port);
                        }
                        finally
                        {
                            _isWorking = false;
                        }

                        // Without Authorization the new connection is closed again and the call
                        // fails with a logged error.
                        if (Authorization != null)
                        {
                            _sftp.Login(Authorization.Login, Authorization.Password);
                        }
                        else
                        {
                            Disconnect();
                            InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                                string.Format("Ошибка при соединении c Ftp узлом {0}", Domain), "Не указаны параметры авторизации", "Ftp browser");
                            ErrorDetected = true;
                            return;
                        }
                        IsConnect = true;
                    }
                    catch (Exception)
                    {
                        ErrorDetected = true;
                        return;
                    }
                    // Reached only when connect and login succeeded, because the branches above
                    // return first.
                    Location();
                    return;
                }
                catch (Exception e)
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                        string.Format("Ошибка при соединении c sFtp узлом {0}", Domain),
                        e.ToString(), "Ftp browser");
                    return;
                }
                finally
                {
                    _isWorking = false;
                }
            }
            try
            {
                UseSFTP = false;
                if (_ftp != null)
                {
                    if (_isWorking)
                    {
                        return;
                    }
                    Disconnect();
                }
                _ftp = new Ftp();

                if (GlobalSettings.Settings.ReadSetting<bool>("ZenviRex", "Log", "LogFTP", false))
                {
                    _ftp.LogWriter = new FtpLogger
                    {
                        Level = Rebex.LogLevel.Debug
                    };
                }
                _ftp.TransferProgress += FtpTransferProgress;

                try
                {
                    // Active mode is the opposite of Passive on the Rebex Ftp client.
                    _ftp.Passive = !_activeMode;

                    if (LargeBuffers)
                    {
                        _ftp.Options |= FtpOptions.LargeBuffers;
                    }
                    _ftp.Timeout = GlobalSettings.Settings.ReadSetting<int>("ZenviRex", "Ftp",
                        "Timeout", 300) * 1000;

                    if (Proxy.Enable)
                    {
                        // Credentials are sent to the proxy only when both login and password are
                        // filled in; otherwise the proxy is used without them.
                        if (!string.IsNullOrWhiteSpace(Proxy.Login) && !string.IsNullOrWhiteSpace(Proxy.Password))
                        {
                            _ftp.Proxy = new FtpProxy(Proxy.Type, Proxy.IP, Proxy.Port,
                                new System.Net.NetworkCredential(Proxy.Login, Proxy.Password));
                        }
                        else
                        {
                            _ftp.Proxy = new FtpProxy(Proxy.Type, Proxy.IP, Proxy.Port);
                        }
                    }

                    _isWorking = true;

                    try
                    {
                        // FTP connects in plain mode and FTP_SSL with implicit TLS on the given
                        // port.
                        switch (_fileTransferProtocol)
                        {
                            case FileTransferProtocolTypeV4.FTP:
                                _ftp.Connect(Domain, Port);
                                break;
                            case FileTransferProtocolTypeV4.FTP_SSL:
                                _ftp.Connect(Domain, Port, SslMode.Implicit);
                                break;
                        }
                    }
                    finally
                    {
                        _isWorking = false;
                    }

                    // Login is attempted only when the connect did not already leave the session
                    // authenticated.
                    if (!_ftp.IsAuthenticated)
                    {
                        if (Authorization != null)
                        {
                            _ftp.Login(Authorization.Login, Authorization.Password);
                        }
                        else
                        {
                            Disconnect();
                            InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                                string.Format("Ошибка при соединении c Ftp узлом {0}", Domain),
                                "Не указаны параметры авторизации", "Ftp browser");
                            ErrorDetected = true;
                            return;
                        }
                    }
                    IsConnect = true;
                }
                catch (Exception)
                {
                    ErrorDetected = true;
                    return;
                }
                // Reached only when connect and login succeeded, because every failure path above
                // returns.
                Location();
            }
            catch (Exception e)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                    string.Format("Ошибка при соединении c Ftp узлом {0}", Domain),
                    e.ToString(), "Ftp browser");
            }
        }

        /// <summary>
        /// Clears ErrorDetected first, then disconnects and disposes whichever client UseSFTP
        /// selects. If that client is already null it returns with IsConnect unchanged. If
        /// Disconnect or Dispose throws, IsConnect is still set to false, but the client field
        /// keeps its value.
        /// </summary>
        public void Disconnect()
        {
            ErrorDetected = false;

            try
            {
                if (UseSFTP)
                {
                    if (_sftp == null)
                    {
                        return;
                    }

                    _sftp.Disconnect();
                    _sftp.Dispose();
                    _sftp = null;
                }
                else
                {
                    if (_ftp == null)
                    {
                        return;
                    }

                    _ftp.Disconnect();
                    _ftp.Dispose();
                    _ftp.TransferProgress -= FtpTransferProgress;
                    _ftp = null;
                }
                IsConnect = false;
            }
            catch (Exception e)
            {
                ErrorDetected = true;
                IsConnect = false;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                    string.Format("Ошибка при разъединении c Ftp узлом {0}", Domain), e.ToString(), "Ftp browser");
            }
        }

        /// <summary>
        /// Changes the server folder and then updates the folder list to match. ".." leaves the
        /// list as it is, and "/" empties it. Any other value is split on "/" and each part
        /// appended, so "/a/b" adds a and b after the existing entries.
        /// </summary>
        public void ChangeDirectory(string directory)
        {
            if (!Ready || !IsConnect)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                   "Внутренняя ошибка", "Ftp browser не подготовлен к работе", "Ftp browser");
                return;
            }

            ErrorDetected = false;
            try
            {
                if (!UseSFTP)
                {
                    _ftp.ChangeDirectory(directory);
                }
                else
                {
                    _sftp.ChangeDirectory(directory);
                }
                if (directory != ".." && directory != "/")
                {
                    if (directory.Contains("/"))
                    {
                        string[] split = directory.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string ds in split)
                        {
                            _directories.Add(ds);
                        }
                    }
                    else
                    {
                        _directories.Add(directory);
                    }
                }
                else if (directory == "/")
                {
                    _directories.Clear();
                }
            }
            catch (Exception e)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                    string.Format("Ошибка при смене директории {0} на Ftp узле {1}", directory, Domain),
                    e.ToString(), "Ftp browser");
            }
        }

        /// <summary>
        /// Deletes the local file, then downloads the remote item into localPath through GetFiles
        /// with Recursive and OverwriteAll. modeZ chooses Zlib over Stream on Ftp. ErrorDetected
        /// and the log report any failure.
        /// </summary>
        public void DownloadFile(string item, string localPath, bool modeZ, FtpPathType pathType)
        {
            if (!Ready || !IsConnect)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                   "Внутренняя ошибка", "Ftp browser не подготовлен к работе", "Ftp browser");
                return;
            }

            ErrorDetected = false;
            // Another operation is running, so nothing happens and ErrorDetected stays false.
            if (_isWorking)
            {
                return;
            }

            try
            {
                string localPath2;
                // A backslash is added only for the delete check: "C:\dl" and "a.txt" give
                // "C:\dl\a.txt". GetFiles receives the unmodified localPath.
                if (!localPath.EndsWith("\\"))
                {
                    localPath2 = localPath + "\\";
                }
                else
                {
                    localPath2 = localPath;
                }
                FileInfo fileInfo = new FileInfo(localPath2 + item);
                if (fileInfo.Exists)
                {
                    fileInfo.Delete();
                }

                _isWorking = true;
                _downloading = true;


                // ParentPath treats item as a path from the root. Otherwise item is placed under
                // FirstLocation: "/home/u" and "data/a.txt" give "/home/u/data/a.txt".
                item = (pathType == FtpPathType.ParentPath) 
                    ? NormalizeUnixPath(item) : NormalizeUnixPath(new string[] { FirstLocation, item }); 

                if (UseSFTP)
                {
                    _sftp.TransferType = SftpTransferType.Binary;
                    _sftp.GetFiles(item, localPath, SftpBatchTransferOptions.Recursive,
                        SftpActionOnExistingFiles.OverwriteAll);
                }
                else
                {
                    _ftp.TransferMode = ((!modeZ) ? FtpTransferMode.Stream : FtpTransferMode.Zlib);
                    _ftp.TransferType = FtpTransferType.Binary;
                    _ftp.GetFiles(item, localPath, FtpBatchTransferOptions.Recursive,
                        FtpActionOnExistingFiles.OverwriteAll);
                }
                // Both flags are also lowered in the catch, so WaitDownload returns after a failed
                // transfer too.
                _downloading = false;
                _isWorking = false;
            }
            catch (Exception e)
            {
                _downloading = false;
                ErrorDetected = true;
                _isWorking = false;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                    string.Format("Ошибка при получении данных с Ftp узла {0}", Domain),
                    e.ToString(), "Ftp browser");
            }
        }

        /// <summary>
        /// Removes the local copy of the folder, then downloads the remote folder into localPath.
        /// recursive selects whether subfolders are transferred. The local delete is always
        /// recursive.
        /// </summary>
        public void DownloadDirectory(string item, string localPath, bool recursive, 
            bool modeZ, FtpPathType pathType)
        {
            if (!Ready || !IsConnect)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                   "Внутренняя ошибка", "Ftp browser не подготовлен к работе", "Ftp browser");
                return;
            }

            ErrorDetected = false;
            if (_isWorking)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(localPath))
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                    "Внутренняя ошибка",
                    "Локальный путь не может быть пустым", "Ftp");
                return;
            }
            try
            {
                // For localPath "C:\dl" and item "site" the checked path is "C:\dl\site". With a
                // blank item the checked path is localPath itself, so that is the folder removed
                // below. The blank check on item comes only after this.
                string normalized2 = GetPathNormalized(localPath, item);
                if (!CheckValidPath(normalized2))
                {
                    InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                        "Внутренняя ошибка",
                        "Локальный путь и путь на сервере заданы неверно", "Ftp");
                    return;
                }
                if (System.IO.Directory.Exists(normalized2))
                {
                    System.IO.Directory.Delete(normalized2, recursive: true);
                }

                // A blank item becomes ".", which resolves to FirstLocation for ContinuedPath or
                // to "/" for ParentPath.
                if (string.IsNullOrWhiteSpace(item))
                    item = ".";

                _isWorking = true;
                _downloading = true;

                item = (pathType == FtpPathType.ParentPath)
                    ? NormalizeUnixPath(item) : NormalizeUnixPath(new string[] { FirstLocation, item });

                if (UseSFTP)
                {
                    _sftp.TransferType = SftpTransferType.Binary;
                    // None transfers only the top level of the folder; Recursive includes every
                    // subfolder.
                    SftpBatchTransferOptions opt = SftpBatchTransferOptions.None;
                    if (recursive) opt = SftpBatchTransferOptions.Recursive;
                    _sftp.GetFiles(item, localPath, opt, SftpActionOnExistingFiles.OverwriteAll);
                }
                else
                {
                    _ftp.TransferMode = (modeZ ? FtpTransferMode.Zlib : FtpTransferMode.Stream);
                    _ftp.TransferType = FtpTransferType.Binary;
                    FtpBatchTransferOptions opt = FtpBatchTransferOptions.None;
                    if (recursive) opt = FtpBatchTransferOptions.Recursive;
                    _ftp.GetFiles(item, localPath, opt, FtpActionOnExistingFiles.OverwriteAll);
                }
                _downloading = false;
                _isWorking = false;
            }
            catch (Exception e)
            {
                _downloading = false;
                ErrorDetected = true;
                _isWorking = false;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                    string.Format("Ошибка при получении данных с Ftp узла {0}", Domain),
                    e.ToString(), "Ftp browser");
            }
        }

        /// <summary>
        /// Removes any remote file with the same name, creates the target folder if missing, then
        /// uploads through Upload with Recursive and OverwriteAll. The transfer mode is set before
        /// the busy check's try block, on whichever client is active.
        /// </summary>
        public void UploadFile(string fileName, string dir, bool modeZ, FtpPathType pathType)
        {
            if (!Ready || !IsConnect)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                   "Внутренняя ошибка", "Ftp browser не подготовлен к работе", "Ftp browser");
                return;
            }

            ErrorDetected = false;
            if (_isWorking)
            {
                return;
            }

            if (!UseSFTP)
            {
                _ftp.TransferMode = ((!modeZ) ? FtpTransferMode.Stream : FtpTransferMode.ZlibPreferred);
                _ftp.TransferType = FtpTransferType.Binary;
            }
            else
            {
                _sftp.TransferType = SftpTransferType.Binary;
            }
            try
            {
                try
                {
                    // The remote name is the last piece after splitting on backslashes and colons:
                    // "C:\data\a.txt" splits to C, data, a.txt and gives "a.txt".
                    string[] split = fileName.Split(new[] { "\\", "\\\\", ":" }, StringSplitOptions.RemoveEmptyEntries);
                    string templ = (pathType == FtpPathType.ParentPath) 
                        ? Path.Combine(dir, split[split.Length - 1]) : Path.Combine(FirstLocation, dir, split[split.Length - 1]);

                    if (UseSFTP)
                    {
                        if (_sftp.FileExists(templ))
                        {
                            _sftp.DeleteFile(templ);
                        }
                    }
                    else
                    {
                        if (_ftp.FileExists(templ))
                        {
                            _ftp.DeleteFile(templ);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure while removing the old remote file is only logged. ErrorDetected
                    // is not set, and the upload still runs.
                    InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                        string.Format("Ошибка при попытке обновления данных на Ftp узле {0}", Domain), ex.ToString(), "Ftp browser");
                }

                _isWorking = true;
                _downloading = true;

                // The folder the file is uploaded into, resolved the same way as the other remote
                // paths.
                string remotePath = (pathType == FtpPathType.ParentPath) 
                    ? NormalizeUnixPath(dir) : NormalizeUnixPath(FirstLocation, dir);

                if (UseSFTP)
                {
                    // Missing folders are created one level at a time by CreateDirectory before
                    // the upload starts.
                    if (!_sftp.DirectoryExists(remotePath))
                    {
                        _isWorking = false;
                        CreateDirectory(remotePath);
                        _isWorking = true;
                    }

                    _sftp.Upload(fileName, remotePath, TraversalMode.Recursive, TransferMethod.Copy,
                        ActionOnExistingFiles.OverwriteAll);
                    _isWorking = false;
                }
                else
                {
                    if (!_ftp.DirectoryExists(remotePath))
                    {
                        _isWorking = false;
                        CreateDirectory(remotePath);
                        _isWorking = true;
                    }

                    _ftp.Upload(fileName, remotePath, TraversalMode.Recursive, TransferMethod.Copy,
                        ActionOnExistingFiles.OverwriteAll);
                    _isWorking = false;
                }
                _downloading = false;
            }
            catch (Exception e)
            {
                _isWorking = false;
                ErrorDetected = true;
                _downloading = false;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                    string.Format("Ошибка при передаче данных на Ftp узел {0}", Domain),
                    e.ToString(), "Ftp browser");
            }
        }

        /// <summary>
        /// Uploads the local folder so that it ends up as a folder of the same name under ftpPath.
        /// Any existing remote copy is deleted first.
        /// </summary>
        public void UploadDirectory(string directoryName, string ftpPath, bool recursive,
            bool modeZ, FtpPathType pathType)
        {
            if (!Ready || !IsConnect)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                   "Внутренняя ошибка", "Ftp browser не подготовлен к работе", "Ftp browser");
                return;
            }
            
            ErrorDetected = false;
            // The last piece is the local folder's name: "C:\work\site" splits on backslashes to
            // C:, work, site and gives "site". With ftpPath "pub" and FirstLocation "/home/u",
            // templ is "/home/u/pub/site" and templ2 is "/home/u/pub".
            string[] array = directoryName.Split(new[] { ":\\\\", "\\" }, StringSplitOptions.RemoveEmptyEntries);
            if (_isWorking)
            {
                return;
            }

            // templ is the remote copy of the folder (parent plus name); templ2 is the remote
            // parent it is uploaded into. Both are full paths, so they are passed on as ParentPath.
            string templ = (pathType == FtpPathType.ParentPath) 
                ? NormalizeUnixPath(ftpPath, array[array.Length - 1]) : NormalizeUnixPath(FirstLocation, ftpPath, array[array.Length - 1]);

            string templ2 = (pathType == FtpPathType.ParentPath)
                ? NormalizeUnixPath(ftpPath) : NormalizeUnixPath(FirstLocation, ftpPath);

            try
            {
                try
                {
                    // When the parent is missing it is created and nothing needs deleting. When it
                    // exists, an old copy of the folder is removed recursively. With a blank
                    // ftpPath only the removal check runs, against the copy directly under the
                    // root or under FirstLocation.
                    if (!string.IsNullOrWhiteSpace(ftpPath))
                    {
                        if (UseSFTP)
                        {
                            if (!_sftp.DirectoryExists(templ2))
                            {
                                _isWorking = false;
                                CreateDirectory(templ2);
                                _isWorking = true;
                            }
                            else if (_sftp.DirectoryExists(templ))
                            {
                                DeleteDirectory(templ, FtpPathType.ParentPath);
                                ChangeDirectory(FirstLocation);
                            }
                        }
                        else if (!_ftp.DirectoryExists(templ2))
                        {
                            _isWorking = false;
                            CreateDirectory(templ2);
                            _isWorking = true;
                        }
                        else if (_ftp.DirectoryExists(templ))
                        {
                            DeleteDirectory(templ, FtpPathType.ParentPath);
                            ChangeDirectory(FirstLocation);
                        }
                    }
                    else if (UseSFTP ? _sftp.DirectoryExists(templ) : _ftp.DirectoryExists(templ))
                    {
                        DeleteDirectory(templ, FtpPathType.ParentPath);
                        ChangeDirectory(FirstLocation);
                    }
                    // An error from CreateDirectory, DeleteDirectory or ChangeDirectory above
                    // stops the method before any file is sent.
                    if (ErrorDetected)
                    {
                        return;
                    }
                }
                catch (Exception e)
                {
                    // Exceptions thrown during the preparation are only logged, and the upload
                    // below still runs.
                    InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                        string.Format("Ошибка при попытке обновления данных на Ftp узел {0}", Domain),
                        e.ToString(), "Ftp browser");
                }
                if (string.IsNullOrWhiteSpace(ftpPath))
                {
                    ftpPath = @"/";
                }
                _isWorking = true;
                _downloading = true;
                if (UseSFTP)
                {
                    _sftp.TransferType = SftpTransferType.Binary;
                    _sftp.PutFiles(directoryName, templ2, recursive ? 
                        SftpBatchTransferOptions.Recursive : SftpBatchTransferOptions.None, SftpActionOnExistingFiles.OverwriteAll);
                }
                else
                {
                    _ftp.TransferMode = (modeZ ? FtpTransferMode.Zlib : FtpTransferMode.Stream);
                    _ftp.TransferType = FtpTransferType.Binary;
                    _ftp.PutFiles(directoryName, templ2, recursive ? 
                        FtpBatchTransferOptions.Recursive : FtpBatchTransferOptions.None, 
                        FtpActionOnExistingFiles.OverwriteAll);
                }
                _isWorking = false;
                _downloading = false;
            }
            catch (Exception e)
            {
                _isWorking = false;
                ErrorDetected = true;
                _downloading = false;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                    string.Format("Ошибка при передачи данных на Ftp узел {0}", Domain),
                    e.ToString(), "Ftp browser");
            }
        }

        /// <summary>
        /// Checks that the item exists as a file or folder, then sets its permissions. Sftp gets
        /// the octal mode as attributes, and Ftp gets a SITE CHMOD command. The busy flag is raised
        /// here without first checking it.
        /// </summary>
        public void Chmode(string item, string mode, FtpPathType pathType = FtpPathType.ContinuedPath)
        {
            if (!Ready || !IsConnect)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                   "Внутренняя ошибка", "Ftp browser не подготовлен к работе", "Ftp browser");
                return;
            }

            ErrorDetected = false;
            _isWorking = true;
            try
            {
                string chmod = (pathType == FtpPathType.ParentPath) 
                    ? NormalizeUnixPath(item) : NormalizeUnixPath(new string[] { FirstLocation, item });

                bool tmp;
                if (UseSFTP)
                {
                    tmp = _sftp.FileExists(chmod) || _sftp.DirectoryExists(chmod);
                }
                else
                {
                    tmp = _ftp.FileExists(chmod) || _ftp.DirectoryExists(chmod);
                }

                if (tmp)
                {
                    string reply = string.Empty;

                    if (UseSFTP)
                    {
                        // The mode text is read as octal: "755" gives 7*64 + 5*8 + 5 = 493.
                        SftpAttributes attributes = new SftpAttributes
                        {
                            Permissions = (SftpPermissions)Convert.ToInt32(mode, 8)
                        };
                        _sftp.SetAttributes(chmod, attributes);
                    }
                    else
                    {
                        // The mode is passed through as written, for example "CHMOD 755
                        // /home/u/a.txt". The server's reply is kept only for the log below.
                        reply = _ftp.Site("CHMOD " + mode + " " + chmod);
                    }

                    // On Sftp the reply stays empty, so the log line has no text.
                    if (Variables.IsProjectMaker)
                    {
                        InternalError.PutError(InternalErrorStruct.ErrorType.Info,
                            string.Format("Получен ответ с {0}", Domain),
                            reply, "Ftp browser");
                    }
                }
                else
                {
                    // A missing item counts as an error and sets ErrorDetected.
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                        string.Format("Ошибка изменение атрибутов на Ftp узел {0}", Domain),
                        string.Format("Объект {0} не содержиться по указаному пути", item), "Ftp browser");
                }
                _isWorking = false;
            }
            catch (Exception e)
            {
                _isWorking = false;
                ErrorDetected = true;
                _downloading = false;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                    string.Format("Ошибка изменение атрибутов на Ftp узел {0}. Возможно FTP узел не поддерживает данную возможность.", Domain),
                    e.Message, "Ftp browser");
            }
        }

        /// <summary>
        /// Uploads only what is inside the local folder, not the folder itself. The remote folders
        /// are recreated first, then each file is sent with PutFile. The walk builds remote paths
        /// from FirstLocation and ftpPath whatever pathType is.
        /// </summary>
        public void UploadDirectoryWithoutRootName(string directoryName, string ftpPath, bool recursive, bool modeZ, FtpPathType pathType)
        {
            if (!Ready || !IsConnect)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                   "Внутренняя ошибка", "Ftp browser не подготовлен к работе", "Ftp browser");
                return;
            }

            ErrorDetected = false;
            string[] array = directoryName.Split(new[] { ":\\\\", "\\" }, StringSplitOptions.RemoveEmptyEntries);
            if (_isWorking)
            {
                return;
            }
            if (UseSFTP)
            {
                _sftp.TransferType = SftpTransferType.Binary;
            }
            else
            {
                _ftp.TransferMode = (modeZ ? FtpTransferMode.Zlib : FtpTransferMode.Stream);
                _ftp.TransferType = FtpTransferType.Binary;
            }
            try
            {
                try
                {
                    // A missing target folder is created. If the target exists, a remote folder
                    // carrying the local folder's name is removed from under it. With a blank
                    // ftpPath that folder is looked for directly under the root or under
                    // FirstLocation.
                    if (!string.IsNullOrWhiteSpace(ftpPath))
                    {
                        string templ = (pathType == FtpPathType.ParentPath)
                            ? NormalizeUnixPath(ftpPath) : NormalizeUnixPath(FirstLocation, ftpPath);

                        if ((!UseSFTP) ? !_ftp.DirectoryExists(templ) : !_sftp.DirectoryExists(templ))
                        {
                            _isWorking = false;
                            CreateDirectory(templ);
                            _isWorking = true;
                        }
                        else
                        {
                            string templ2 = (pathType == FtpPathType.ParentPath)
                                ? NormalizeUnixPath(ftpPath, array[array.Length - 1]) : NormalizeUnixPath(FirstLocation, ftpPath, array[array.Length - 1]);

                            if ((!UseSFTP) ? _ftp.DirectoryExists(templ2) : _sftp.DirectoryExists(templ2))
                            {
                                DeleteDirectory(templ2, FtpPathType.ParentPath);
                                ChangeDirectory(FirstLocation);
                            }
                        }
                    }
                    else
                    {
                        string templ = (pathType == FtpPathType.ParentPath)
                            ? NormalizeUnixPath(array[array.Length - 1]) : NormalizeUnixPath(FirstLocation, array[array.Length - 1]);

                        if ((!UseSFTP) ? _ftp.DirectoryExists(templ) : _sftp.DirectoryExists(templ))
                        {
                            DeleteDirectory(templ, FtpPathType.ParentPath);
                            ChangeDirectory(FirstLocation);
                        }
                    }
                    // An error left by the preparation calls above ends the method before anything
                    // is uploaded.
                    if (ErrorDetected)
                    {
                        return;
                    }
                }
                catch (Exception e)
                {
                    InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                        string.Format("Ошибка при попытке обновления данных на Ftp узел {0}", Domain),
                        e.ToString(), "Ftp browser");
                }
                _isWorking = true;
                _downloading = true;
                // A missing local folder is reported as an error and nothing is uploaded.
                if (System.IO.Directory.Exists(directoryName))
                {
                    string[] directories = System.IO.Directory.GetDirectories(directoryName, "*", SearchOption.AllDirectories);
                    foreach (string dir in directories)
                    {
                        // The relative part is made by cutting "directoryName\" off the front and
                        // turning backslashes into slashes. With directoryName "C:\site",
                        // "C:\site\img" gives "img", which becomes "/home/u/pub/img" for
                        // FirstLocation "/home/u" and ftpPath "pub".
                        string templ = dir.Replace(string.Format(@"{0}\", directoryName), string.Empty).Replace("\\", "/");
                        if (UseSFTP)
                        {
                            if (!_sftp.DirectoryExists((FirstLocation != "/") ?
                                string.Format(@"{0}/{1}{2}",
                                    FirstLocation, (!string.IsNullOrWhiteSpace(ftpPath)) ?
                                        ftpPath + "/" : string.Empty, templ) :
                                ftpPath + @"/" + templ))
                            {
                                _sftp.CreateDirectory((FirstLocation != "/") ?
                                    string.Format(@"{0}/{1}{2}",
                                        FirstLocation,
                                        (!string.IsNullOrWhiteSpace(ftpPath)) ?
                                            ftpPath + "/" : string.Empty, templ) :
                                    ftpPath + @"/" + templ);
                            }
                        }
                        else if (!_ftp.DirectoryExists((FirstLocation != "/") ? string.Format(@"{0}/{1}{2}",
                        FirstLocation, (!string.IsNullOrWhiteSpace(ftpPath)) ? ftpPath + "/" : string.Empty, templ) : 
                            ftpPath + @"/" + templ))
                        {
                            _ftp.CreateDirectory((FirstLocation != "/") ? string.Format(@"{0}/{1}{2}",
                                        FirstLocation, (!string.IsNullOrWhiteSpace(ftpPath)) ? 
                                            ftpPath + "/" : string.Empty, templ) : 
                                            ftpPath + @"/" + templ);
                        }
                    }

                    // Files are sent only after every folder has been created. "C:\site\img\a.png"
                    // goes to "/home/u/pub/img/a.png" in the example above.
                    string[] files = System.IO.Directory.GetFiles(directoryName, "*", SearchOption.AllDirectories);
                    foreach (string file in files)
                    {
                        if (UseSFTP)
                        {
                            _sftp.PutFile(file, string.Format(@"{0}{1}{2}",
                                (!string.IsNullOrWhiteSpace(FirstLocation)) ? FirstLocation + "/" : string.Empty,
                                (!string.IsNullOrWhiteSpace(ftpPath)) ? ftpPath + "/" : string.Empty,
                                file.Replace(string.Format(@"{0}\", directoryName), string.Empty).Replace("\\", "/")));
                        }
                        else
                        {
                            _ftp.PutFile(file, string.Format(@"{0}{1}{2}",
                                (!string.IsNullOrWhiteSpace(FirstLocation)) ? FirstLocation + "/" : string.Empty,
                                (!string.IsNullOrWhiteSpace(ftpPath)) ? ftpPath + "/" : string.Empty,
                                file.Replace(string.Format(@"{0}\", directoryName), string.Empty).Replace("\\", "/")));
                        }
                    }

                    _isWorking = false;
                    _downloading = false;
                }
                else
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                        string.Format("Ошибка при передачи данных на Ftp узел {0}", Domain),
                        string.Format("Локальная директория {0} не существует", directoryName), "Ftp browser");
                    _isWorking = false;
                    _downloading = false;
                }
            }
            catch (Exception e)
            {
                _isWorking = false;
                ErrorDetected = true;
                _downloading = false;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                    string.Format("Ошибка при передачи данных на Ftp узел {0}", Domain),
                    e.ToString(), "Ftp browser");
            }
        }

        /// <summary>
        /// Removes one remote file, placed under FirstLocation by default. While another operation
        /// runs it returns without doing anything. A failure sets ErrorDetected and is logged.
        /// </summary>
        public void DeleteFile(string item, FtpPathType pathType = FtpPathType.ContinuedPath)
        {
            if (!Ready || !IsConnect)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                   "Внутренняя ошибка", "Ftp browser не подготовлен к работе", "Ftp browser");
                return;
            }

            ErrorDetected = false;
            try
            {
                if (_isWorking)
                {
                    return;
                }

                string templ = (pathType == FtpPathType.ParentPath) 
                    ? NormalizeUnixPath(item) : NormalizeUnixPath(FirstLocation, item);

                try
                {
                    if (UseSFTP)
                    {
                        _sftp.DeleteFile(templ);
                    }
                    else
                    {
                        _ftp.DeleteFile(templ);
                    }
                }
                catch (Exception e)
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                        string.Format("Ошибка при удалении файла на Ftp узле {0}", Domain),
                        e.ToString(), "Ftp browser");
                }
            }
            catch (Exception e)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                    string.Format("Ошибка при удалении файла на Ftp узле {0}", Domain),
                    e.ToString(), "Ftp browser");
            }
        }

        /// <summary>
        /// Creates each missing level of the path from the root down. It uses the path as given,
        /// not resolved against FirstLocation, and does not look at the busy flag.
        /// </summary>
        public void CreateDirectory(string directory)
        {

            if (!Ready || !IsConnect)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                   "Внутренняя ошибка", "Ftp browser не подготовлен к работе", "Ftp browser");
                return;
            }

            ErrorDetected = false;
            try
            {
                // "/home/u/pub" splits to "", home, u, pub, and SkipWhile drops the leading empty
                // piece. The loop then checks "/home", "/home/u" and "/home/u/pub", creating
                // whichever are missing. A relative "pub/a" is treated the same way and becomes
                // "/pub" and "/pub/a".
                IEnumerable<string> me = directory.Replace("//", "/").Split('/').SkipWhile(string.IsNullOrEmpty);

                string str = "";
                foreach (string dir in me)
                {
                    str = str + "/" + dir;
                    if (UseSFTP ? !_sftp.DirectoryExists(str) : !_ftp.DirectoryExists(str))
                    {
                        if (!UseSFTP)
                        {
                            _ftp.CreateDirectory(str);
                        }
                        else
                        {
                            _sftp.CreateDirectory(str);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                    string.Format("Ошибка при создании новой директории на Ftp узле {0}", Domain),
                    e.ToString(), "Ftp browser");
            }
        }

        /// <summary>
        /// Deletes a remote folder and everything in it, under FirstLocation unless pathType is
        /// ParentPath. A folder that does not exist is only logged as a warning, and ErrorDetected
        /// stays false. While another operation runs it returns without doing anything.
        /// </summary>
        public void DeleteDirectory(string remotePath, FtpPathType pathType)
        {
            if (!Ready || !IsConnect)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                   "Внутренняя ошибка", "Ftp browser не подготовлен к работе", "Ftp browser");
                return;
            }

            ErrorDetected = false;
            try
            {
                if (_isWorking)
                {
                    return;
                }

                string templ = (pathType == FtpPathType.ParentPath)
                    ? NormalizeUnixPath(remotePath) : NormalizeUnixPath(FirstLocation, remotePath);

                if (UseSFTP ? _sftp.DirectoryExists(templ) : _ftp.DirectoryExists(templ))
                {
                    try
                    {
                        if (UseSFTP)
                        {
                            _sftp.Delete(templ, TraversalMode.Recursive);
                        }
                        else
                        {
                            _ftp.Delete(templ, TraversalMode.Recursive);
                        }
                    }
                    catch (Exception e)
                    {
                        ErrorDetected = true;
                        InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                            string.Format("Ошибка при удалении директории на Ftp узле {0}", Domain),
                            e.ToString(), "Ftp browser");
                    }
                }
                else
                {
                    InternalError.PutError(InternalErrorStruct.ErrorType.Warning,
                       string.Format("Директория {0} не найдена на Ftp узле {1}", templ, Domain), "Ftp browser", "");
                }
            }
            catch (Exception e)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                    string.Format("Ошибка при удалении директории на Ftp узле {0}", Domain),
                    e.ToString(), "Ftp browser");
            }
        }

        /// <summary>
        /// Steps up once for each entry in the folder list and then empties the list itself,
        /// because ChangeDirectory("..") does not shorten it.
        /// </summary>
        private void ResetPath()
        {
            int upNum = _directories.Count;
            for (int i = 0; i < upNum; i++)
            {
                ChangeDirectory("..");
            }
            _directories.Clear();
        }

        /// <summary>
        /// Enters the folder, lists it, recurses into each subfolder, and steps back up with "..".
        /// It returns paths relative to where the walk started, such as "docs/a.txt" and
        /// "docs/img/b.png". Subfolder names are added only when includeDirectory is set.
        /// </summary>
        private IEnumerable<string> GetListFromDirectory(string path, FtpItem item, bool includeDirectory)
        {
            List<string> output = new List<string>();
            string newPath = path;
            if (item.IsDirectory)
            {
                ChangeDirectory(item.Name);
                IEnumerable<FtpItem> innertItems = GetFtpList();
                foreach (FtpItem inner in innertItems)
                {
                    if (inner.IsFile)
                    {
                        output.Add(string.Format("{0}/{1}", newPath, inner.Name));
                    }
                    if (inner.IsDirectory)
                    {
                        if (includeDirectory)
                        {
                            output.Add(string.Format("{0}/{1}", newPath, inner.Name));
                        }
                        output.AddRange(GetListFromDirectory(string.Format("{0}/{1}", newPath, inner.Name), inner, includeDirectory));
                    }
                }
                ChangeDirectory("..");
            }
            return output;
        }

        /// <summary>
        /// Sftp counterpart of the overload above, with the same enter, list and step-back order.
        /// </summary>
        private IEnumerable<string> GetListFromDirectory(string path, SftpItem item, bool includeDirectory)
        {
            List<string> output = new List<string>();
            string newPath = path;
            if (item.IsDirectory)
            {
                ChangeDirectory(item.Name);
                IEnumerable<SftpItem> innertItems = GetSftpList();
                foreach (SftpItem inner in innertItems)
                {
                    if (inner.IsFile)
                    {
                        output.Add(string.Format("{0}/{1}", newPath, inner.Name));
                    }
                    if (inner.IsDirectory)
                    {
                        if (includeDirectory)
                        {
                            output.Add(string.Format("{0}/{1}", newPath, inner.Name));
                        }
                        output.AddRange(GetListFromDirectory(string.Format("{0}/{1}", newPath, inner.Name), inner, includeDirectory));
                    }
                }
                ChangeDirectory("..");
            }
            return output;
        }

        /// <summary>
        /// Returns names in the given folder, or in the current one when directory is blank. The
        /// folder change stays in effect after the call. Top-level entries are bare names and
        /// deeper ones are relative paths, for example "a.txt", "docs" and "docs/b.txt" with
        /// recursive and includeDirectory set. If the object is not ready the list comes back
        /// empty.
        /// </summary>
        public List<string> GetList(string directory, bool recursive, bool includeDirectory)
        {
            List<string> output = new List<string>();

            if (!Ready || !IsConnect)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                   "Внутренняя ошибка", "Ftp browser не подготовлен к работе", "Ftp browser");
                return output;
            }

            ErrorDetected = false;
            try
            {
                if (!string.IsNullOrWhiteSpace(directory))
                {
                    // The result of this change is not checked. If it fails, the listing runs in
                    // whatever folder is current and ErrorDetected stays set.
                    ChangeDirectory(directory);
                }

                _isWorking = true;
                if (UseSFTP)
                {
                    IEnumerable<SftpItem> list = GetSftpList();
                    if (recursive)
                    {
                        foreach (SftpItem item in list)
                        {
                            if (item.IsFile)
                            {
                                output.Add(item.Name);
                            }
                            if (item.IsDirectory)
                            {
                                if (includeDirectory)
                                {
                                    output.Add(item.Name);
                                }
                                output.AddRange(GetListFromDirectory(item.Name, item, includeDirectory));
                            }
                        }
                    }
                    else
                    {
                        foreach (SftpItem item in list)
                        {
                            if (item.IsFile)
                            {
                                output.Add(item.Name);
                            }
                            if (includeDirectory && item.IsDirectory)
                            {
                                output.Add(item.Name);
                            }
                        }
                    }
                }
                else
                {
                    IEnumerable<FtpItem> list = GetFtpList();
                    if (recursive)
                    {
                        foreach (FtpItem item in list)
                        {
                            if (item.IsFile)
                            {
                                output.Add(item.Name);
                            }
                            if (item.IsDirectory)
                            {
                                if (includeDirectory)
                                {
                                    output.Add(item.Name);
                                }
                                output.AddRange(GetListFromDirectory(item.Name, item, includeDirectory));
                            }
                        }
                    }
                    else
                    {
                        foreach (FtpItem item in list)
                        {
                            if (item.IsFile)
                            {
                                output.Add(item.Name);
                            }
                            if (includeDirectory && item.IsDirectory)
                            {
                                output.Add(item.Name);
                            }
                        }
                    }
                }
                _isWorking = false;
            }
            catch (Exception e)
            {
                ErrorDetected = true;
                _isWorking = false;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                    string.Format("Ошибка при получении списка файлов с Ftp узла {0}", Domain),
                    e.ToString(), "Ftp browser");
            }

            return output;
        }

        /// <summary>
        /// Polls every 100 ms until the running transfer lowers _downloading. The transfer methods
        /// here block their caller, so this waits only when a transfer runs on another thread, and
        /// it returns at once when none is running.
        /// </summary>
        public void WaitDownload()
        {
            while (_downloading)
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Both names are resolved the same way, so pathType applies to the old and the new path
        /// alike: "a.txt" to "b.txt" under FirstLocation "/home/u" becomes "/home/u/a.txt" to
        /// "/home/u/b.txt". Unlike most other operations, it does not check the busy flag.
        /// </summary>
        public void Rename(string oldName, string newName, FtpPathType pathType = FtpPathType.ContinuedPath)
        {
            ErrorDetected = false;
            if (!Ready || !IsConnect)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                   "Внутренняя ошибка", "Ftp browser не подготовлен к работе", "Ftp browser");
                return;
            }

            oldName = (pathType == FtpPathType.ParentPath)
                ? NormalizeUnixPath(oldName) : NormalizeUnixPath(FirstLocation, oldName);

            newName = (pathType == FtpPathType.ParentPath)
                ? NormalizeUnixPath(newName) : NormalizeUnixPath(FirstLocation, newName);
            try
            {
                if (UseSFTP)
                {
                    _sftp.Rename(oldName, newName);
                }
                else
                {
                    _ftp.Rename(oldName, newName);
                }
            }
            catch (Exception e)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                    string.Format("Ошибка при переименовании файла {0} на Ftp узле {1}", oldName, Domain),
                    e.ToString(), "Ftp browser");
            }
        }

        /// <summary>
        /// Returns false both when the file is missing and when the check fails; only ErrorDetected
        /// tells the two apart. Backslashes become slashes first, so "dir\a.txt" is checked as
        /// "/home/u/dir/a.txt" under FirstLocation "/home/u".
        /// </summary>
        public bool IsFileExist(string fileName, FtpPathType pathType)
        {
            bool output = false;
            ErrorDetected = false;
            if (!Ready || !IsConnect)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                   "Внутренняя ошибка", "Ftp browser не подготовлен к работе", "Ftp browser");
                return false;
            }

            string templ = (pathType == FtpPathType.ParentPath)
                ? NormalizeUnixPath(fileName.Replace(@"\", "/")) : NormalizeUnixPath(FirstLocation, fileName.Replace(@"\", "/"));

            try
            {
                output = (UseSFTP ? _sftp.FileExists(templ) : _ftp.FileExists(templ));
            }
            catch (Exception e)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                    string.Format("Ошибка при проверке существования файла {0} на Ftp узле {1}", fileName, Domain),
                    e.ToString(), "Ftp browser");
            }

            return output;
        }

        /// <summary>
        /// Works the same way as IsFileExist for folders, except that backslashes in the name are
        /// not converted.
        /// </summary>
        public bool IsDirectoryExist(string directoryName, FtpPathType pathType)
        {
            bool output = false;
            ErrorDetected = false;
            if (!Ready || !IsConnect)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                   "Внутренняя ошибка", "Ftp browser не подготовлен к работе", "Ftp browser");
                return false;
            }
            try
            {
                string templ = (pathType == FtpPathType.ParentPath)
                    ? NormalizeUnixPath(directoryName) : NormalizeUnixPath(FirstLocation, directoryName);
                output = (UseSFTP ? _sftp.DirectoryExists(templ) : _ftp.DirectoryExists(templ));
            }
            catch (Exception e)
            {
                ErrorDetected = true;
                InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                    string.Format("Ошибка при проверке существования директории {0} на Ftp узле {1}", directoryName, Domain),
                    e.ToString(), "Ftp browser");
            }

            return output;
        }

        /// <summary>
        /// The cast drops the fraction, so 99.7 percent is reported as 99.
        /// </summary>
        private void FtpTransferProgress(object sender, FtpTransferProgressEventArgs e)
        {
            OnTransferProgress((int)e.ProgressPercentage);
        }

        private void SftpTransferProgress(object sender, SftpTransferProgressEventArgs e)
        {
            OnTransferProgress((int)e.ProgressPercentage);
        }
        #endregion
    }

}
