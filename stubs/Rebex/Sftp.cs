// Stand-in for the commercial Rebex library (README, "Stand-ins"): its SFTP client, with proxies,
// doing the work through SSH.NET. SSH.NET signs in while it connects, so Connect only keeps the
// address and Login opens the session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Renci.SshNet;
using Rebex.IO;

namespace Rebex.Net
{
    [Flags]
    public enum SftpOptions
    {
        LargeBuffers = 1
    }

    public enum SftpTransferType
    {
        Binary
    }

    public enum SftpBatchTransferOptions
    {
        None,
        Recursive
    }

    public enum SftpActionOnExistingFiles
    {
        OverwriteAll
    }

    /// <summary>
    /// Unix permission bits, as in chmod's octal notation.
    /// </summary>
    [Flags]
    public enum SftpPermissions
    {
    }

    public class SftpAttributes
    {
        public SftpPermissions Permissions { get; set; }
    }

    public class SftpTransferProgressEventArgs : EventArgs
    {
        public double ProgressPercentage { get; }

        public SftpTransferProgressEventArgs(double progressPercentage)
        {
            ProgressPercentage = progressPercentage;
        }
    }

    public class SftpItem
    {
        public string Name { get; }
        public bool IsDirectory { get; }
        public bool IsFile { get; }

        internal SftpItem(string name, bool isDirectory, bool isFile)
        {
            Name = name;
            IsDirectory = isDirectory;
            IsFile = isFile;
        }
    }

    public class SftpItemCollection : List<SftpItem>
    {
    }

    public class Sftp : IRemoteTree, IDisposable
    {
        private SftpClient _client;
        private string _host;
        private int _port;

        public SftpOptions Options { get; set; }
        /// <summary>Milliseconds.</summary>
        public int Timeout { get; set; } = 60000;
        public Proxy Proxy { get; set; }
        public ILogWriter LogWriter { get; set; }
        public SftpTransferType TransferType { get; set; }

        public event EventHandler<SftpTransferProgressEventArgs> TransferProgress;

        public void Connect(string host, int port)
        {
            Dispose();
            _host = host;
            _port = port;
        }

        public void Login(string userName, string password)
        {
            var auth = new PasswordAuthenticationMethod(userName, password);
            var proxy = Proxy;
            ConnectionInfo info = proxy == null || proxy.ProxyType == ProxyType.None
                ? new ConnectionInfo(_host, _port, userName, auth)
                : new ConnectionInfo(_host, _port, userName,
                    proxy.ProxyType == ProxyType.HttpConnect ? ProxyTypes.Http : proxy.ProxyType == ProxyType.Socks4 ? ProxyTypes.Socks4 : ProxyTypes.Socks5,
                    proxy.Host, proxy.Port, proxy.Credentials?.UserName, proxy.Credentials?.Password, auth);
            info.Timeout = TimeSpan.FromMilliseconds(Timeout);
            _client = new SftpClient(info) { OperationTimeout = TimeSpan.FromMilliseconds(Timeout) };
            if ((Options & SftpOptions.LargeBuffers) != 0)
            {
                _client.BufferSize = 256 * 1024;
            }
            Log($"Connecting to {_host}:{_port} as {userName}");
            _client.Connect();
            Log("Connected");
        }

        public string GetCurrentDirectory() => _client.WorkingDirectory;

        public void ChangeDirectory(string path) => _client.ChangeDirectory(path);

        public SftpItemCollection GetList()
        {
            var list = new SftpItemCollection();
            list.AddRange(_client.ListDirectory(_client.WorkingDirectory).Where(f => f.Name != "." && f.Name != "..")
                .Select(f => new SftpItem(f.Name, f.IsDirectory, f.IsRegularFile)));
            return list;
        }

        public bool DirectoryExists(string path) => _client.Exists(path) && _client.GetAttributes(path).IsDirectory;

        public bool FileExists(string path) => _client.Exists(path) && _client.GetAttributes(path).IsRegularFile;

        public void CreateDirectory(string path)
        {
            Log("Creating directory " + path);
            _client.CreateDirectory(path);
        }

        public void DeleteFile(string path)
        {
            Log("Deleting file " + path);
            _client.DeleteFile(path);
        }

        public void Delete(string path, TraversalMode mode) => RemoteTree.Delete(this, path);

        public void Rename(string fromPath, string toPath)
        {
            Log($"Renaming {fromPath} to {toPath}");
            _client.RenameFile(fromPath, toPath);
        }

        /// <summary>
        /// Sets the permission bits of a file or folder.
        /// </summary>
        public void SetAttributes(string path, SftpAttributes attributes)
        {
            // SSH.NET takes the mode as its octal digits written in decimal: 493 (0755) as 755.
            _client.ChangePermissions(path, short.Parse(Convert.ToString((int)attributes.Permissions, 8)));
        }

        public void PutFile(string localPath, string remotePath)
        {
            Log($"Uploading {localPath} to {remotePath}");
            using (var input = File.OpenRead(localPath))
            {
                long length = input.Length;
                _client.UploadFile(input, remotePath, true, done => Progress(done, length));
            }
        }

        public void PutFiles(string localPath, string remotePath, SftpBatchTransferOptions options, SftpActionOnExistingFiles action)
        {
            RemoteTree.Upload(this, localPath, remotePath, options == SftpBatchTransferOptions.Recursive);
        }

        public void Upload(string localPath, string remotePath, TraversalMode mode, TransferMethod method, ActionOnExistingFiles action)
        {
            RemoteTree.Upload(this, localPath, remotePath, true);
        }

        public void GetFiles(string remotePath, string localPath, SftpBatchTransferOptions options, SftpActionOnExistingFiles action)
        {
            RemoteTree.Download(this, remotePath, localPath, options == SftpBatchTransferOptions.Recursive);
        }

        /// <summary>
        /// Ends the session, and with it a transfer that is running.
        /// </summary>
        public void AbortTransfer() => Dispose();

        public void Disconnect()
        {
            if (_client != null && _client.IsConnected)
            {
                _client.Disconnect();
                Log("Disconnected");
            }
        }

        public void Dispose()
        {
            _client?.Dispose();
            _client = null;
        }

        private void Log(string message)
        {
            LogWriter.Emit(LogLevel.Debug, this, "SFTP", message);
        }

        private void Progress(ulong done, long length)
        {
            TransferProgress?.Invoke(this, new SftpTransferProgressEventArgs(length == 0 ? 100 : done * 100.0 / length));
        }

        IEnumerable<KeyValuePair<string, bool>> IRemoteTree.ListNames(string directory)
        {
            return _client.ListDirectory(directory).Where(f => f.Name != "." && f.Name != ".." && (f.IsDirectory || f.IsRegularFile))
                .Select(f => new KeyValuePair<string, bool>(f.Name, f.IsDirectory)).ToList();
        }

        void IRemoteTree.GetFile(string remotePath, string localPath)
        {
            Log($"Downloading {remotePath} to {localPath}");
            long length = _client.GetAttributes(remotePath).Size;
            using (var output = File.Create(localPath))
            {
                _client.DownloadFile(remotePath, output, done => Progress(done, length));
            }
        }

        void IRemoteTree.RemoveDirectory(string path)
        {
            Log("Removing directory " + path);
            _client.DeleteDirectory(path);
        }
    }
}
