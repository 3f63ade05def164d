// Stand-in for the commercial Rebex library (README, "Stand-ins"): its FTP client, with implicit TLS
// and proxies, doing the work through FluentFTP. FluentFTP signs in while it connects, so Connect
// only prepares the client and Login opens the session. MODE Z, which FluentFTP lacks, is refused:
// FtpTransferMode.Zlib fails each transfer as a server refusing the mode would, and ZlibPreferred
// falls back to Stream. Server certificates are accepted without validation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using FluentFTP;
using FluentFTP.Proxy.SyncProxy;
using Rebex.IO;

namespace Rebex.Net
{
    public enum SslMode
    {
        None,
        Implicit
    }

    [Flags]
    public enum FtpOptions
    {
        LargeBuffers = 1
    }

    public enum FtpTransferMode
    {
        Stream,
        Zlib,
        ZlibPreferred
    }

    public enum FtpTransferType
    {
        Binary
    }

    public enum FtpBatchTransferOptions
    {
        None,
        Recursive
    }

    public enum FtpActionOnExistingFiles
    {
        OverwriteAll
    }

    public class FtpTransferProgressEventArgs : EventArgs
    {
        public double ProgressPercentage { get; }

        public FtpTransferProgressEventArgs(double progressPercentage)
        {
            ProgressPercentage = progressPercentage;
        }
    }

    public class FtpItem
    {
        public string Name { get; }
        public bool IsDirectory { get; }
        public bool IsFile { get; }

        internal FtpItem(string name, bool isDirectory, bool isFile)
        {
            Name = name;
            IsDirectory = isDirectory;
            IsFile = isFile;
        }
    }

    public class FtpList : List<FtpItem>
    {
    }

    public class Ftp : IRemoteTree, IDisposable
    {
        private FtpClient _client;

        public bool Passive { get; set; } = true;
        public FtpOptions Options { get; set; }
        /// <summary>Milliseconds.</summary>
        public int Timeout { get; set; } = 60000;
        public FtpProxy Proxy { get; set; }
        public ILogWriter LogWriter { get; set; }
        public FtpTransferMode TransferMode { get; set; }
        public FtpTransferType TransferType { get; set; }
        public bool IsAuthenticated => _client != null && _client.IsAuthenticated;

        public event EventHandler<FtpTransferProgressEventArgs> TransferProgress;

        public void Connect(string host, int port)
        {
            Connect(host, port, SslMode.None);
        }

        /// <summary>
        /// Prepares a client for the server, reached through Proxy when one is set.
        /// </summary>
        public void Connect(string host, int port, SslMode mode)
        {
            Dispose();
            var proxy = Proxy;
            if (proxy == null || proxy.ProxyType == FtpProxyType.None)
            {
                _client = new FtpClient(host, port);
            }
            else
            {
                var profile = new FtpProxyProfile
                {
                    ProxyHost = proxy.Host, ProxyPort = proxy.Port, ProxyCredentials = proxy.Credentials,
                    FtpHost = host, FtpPort = port
                };
                _client = proxy.ProxyType == FtpProxyType.HttpConnect ? new FtpClientHttp11Proxy(profile)
                    : proxy.ProxyType == FtpProxyType.Socks4 ? new FtpClientSocks4Proxy(profile)
                    : (FtpClient)new FtpClientSocks5Proxy(profile);
            }
            var config = _client.Config;
            config.EncryptionMode = mode == SslMode.Implicit ? FtpEncryptionMode.Implicit : FtpEncryptionMode.None;
            config.ValidateAnyCertificate = true;
            // The FTP library climbs back out of folders with "..".
            config.SanitizeTraversal = false;
            config.DataConnectionType = Passive ? FtpDataConnectionType.AutoPassive : FtpDataConnectionType.AutoActive;
            config.ConnectTimeout = config.ReadTimeout = config.DataConnectionConnectTimeout = config.DataConnectionReadTimeout = Timeout;
            if ((Options & FtpOptions.LargeBuffers) != 0)
            {
                config.TransferChunkSize = config.LocalFileBufferSize = 1024 * 1024;
            }
            if (LogWriter != null)
            {
                _client.LegacyLogger = (level, message) => LogWriter.Emit(
                    level == FtpTraceLevel.Error ? LogLevel.Error : level == FtpTraceLevel.Verbose ? LogLevel.Debug : LogLevel.Info,
                    this, "FTP", message);
            }
        }

        /// <summary>
        /// Connects and signs in; a refused login throws.
        /// </summary>
        public void Login(string userName, string password)
        {
            _client.Credentials = new NetworkCredential(userName, password);
            _client.Connect();
        }

        public string GetCurrentDirectory() => _client.GetWorkingDirectory();

        public void ChangeDirectory(string path) => _client.SetWorkingDirectory(path);

        public FtpList GetList()
        {
            var list = new FtpList();
            list.AddRange(_client.GetListing(_client.GetWorkingDirectory())
                .Select(i => new FtpItem(i.Name, i.Type == FtpObjectType.Directory, i.Type == FtpObjectType.File)));
            return list;
        }

        public bool DirectoryExists(string path) => _client.DirectoryExists(path);

        public bool FileExists(string path) => _client.FileExists(path);

        public void CreateDirectory(string path)
        {
            if (!_client.CreateDirectory(path, false))
            {
                throw new InvalidOperationException("Directory not created: " + path);
            }
        }

        public void DeleteFile(string path) => _client.DeleteFile(path);

        public void Delete(string path, TraversalMode mode) => RemoteTree.Delete(this, path);

        public void Rename(string fromPath, string toPath) => _client.Rename(fromPath, toPath);

        public void PutFile(string localPath, string remotePath)
        {
            CheckMode();
            Check(_client.UploadFile(localPath, remotePath, FtpRemoteExists.Overwrite, false, FtpVerify.None, Progress), remotePath);
        }

        public void PutFiles(string localPath, string remotePath, FtpBatchTransferOptions options, FtpActionOnExistingFiles action)
        {
            CheckMode();
            RemoteTree.Upload(this, localPath, remotePath, options == FtpBatchTransferOptions.Recursive);
        }

        public void Upload(string localPath, string remotePath, TraversalMode mode, TransferMethod method, ActionOnExistingFiles action)
        {
            CheckMode();
            RemoteTree.Upload(this, localPath, remotePath, true);
        }

        public void GetFiles(string remotePath, string localPath, FtpBatchTransferOptions options, FtpActionOnExistingFiles action)
        {
            CheckMode();
            RemoteTree.Download(this, remotePath, localPath, options == FtpBatchTransferOptions.Recursive);
        }

        public string Site(string parameters)
        {
            FtpReply reply = _client.Execute("SITE " + parameters);
            if (!reply.Success)
            {
                throw new InvalidOperationException($"SITE refused: {reply.Code} {reply.Message}");
            }
            return reply.Message;
        }

        /// <summary>
        /// Ends the session, and with it a transfer that is running.
        /// </summary>
        public void Abort() => Dispose();

        public void Disconnect()
        {
            if (_client != null && _client.IsConnected)
            {
                _client.Disconnect();
            }
        }

        public void Dispose()
        {
            _client?.Dispose();
            _client = null;
        }

        private void CheckMode()
        {
            if (TransferMode == FtpTransferMode.Zlib)
            {
                throw new InvalidOperationException("MODE Z refused: compressed transfers are not available; use Stream mode.");
            }
        }

        private void Progress(FtpProgress progress)
        {
            TransferProgress?.Invoke(this, new FtpTransferProgressEventArgs(progress.Progress));
        }

        private static void Check(FtpStatus status, string path)
        {
            if (status == FtpStatus.Failed)
            {
                throw new InvalidOperationException("Transfer failed: " + path);
            }
        }

        IEnumerable<KeyValuePair<string, bool>> IRemoteTree.ListNames(string directory)
        {
            return _client.GetListing(directory).Where(i => i.Type != FtpObjectType.Link)
                .Select(i => new KeyValuePair<string, bool>(i.Name, i.Type == FtpObjectType.Directory)).ToList();
        }

        void IRemoteTree.GetFile(string remotePath, string localPath)
        {
            Check(_client.DownloadFile(localPath, remotePath, FtpLocalExists.Overwrite, FtpVerify.None, Progress), remotePath);
        }

        void IRemoteTree.RemoveDirectory(string path)
        {
            FtpReply reply = _client.Execute("RMD " + path);
            if (!reply.Success)
            {
                throw new InvalidOperationException($"RMD refused: {reply.Code} {reply.Message}");
            }
        }
    }
}
