using System;
using System.IO;
using CyneRex.FTP;
using CyneRex.InterfacesLibrary.Enums.Ftp;
using Global.Ftp;
using Xunit;

namespace ProxyChecker.Tests
{
    /// <summary>
    /// Runs against the servers .ci/ftp-servers starts on this machine: vsftpd (FTP on 2121,
    /// implicit FTPS on 2990) and OpenSSH (SFTP on 2222), user ftptest.
    /// </summary>
    public class FtpExecutorTests
    {
        private const string Host = "127.0.0.1";
        private static readonly FtpAuthorization User = new FtpAuthorization("ftptest", "ftptest-pw");

        private static string TempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "ftp" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Theory]
        [InlineData(FileTransferProtocolTypeV4.FTP, 2121)]
        [InlineData(FileTransferProtocolTypeV4.FTP_SSL, 2990)]
        [InlineData(FileTransferProtocolTypeV4.sFTP, 2222)]
        public void ProxyListUploadedAsTheOutputTaskDoesIsReadBack(FileTransferProtocolTypeV4 protocol, int port)
        {
            var local = TempDir();
            var file = Path.Combine(local, "proxies.txt");
            File.WriteAllText(file, "1.2.3.4:8080\r\nuser:pw@5.6.7.8:3128\r\n");
            var folder = "t" + Guid.NewGuid().ToString("N");

            // As OutputTaskFtp calls it: MODE Z asked for, the path under the login folder.
            FtpExecutor.UploadFile(out _, Host, port, protocol, User, new FtpProxies(), $"/{folder}/", file, true, false,
                FtpPathType.resource);
            Assert.False(FtpExecutor.ErrorDetected);

            var back = Path.Combine(local, "back");
            Directory.CreateDirectory(back);
            FtpExecutor.DownloadFile(out _, Host, port, protocol, User, new FtpProxies(), $"{folder}/proxies.txt", back, false, false);
            Assert.False(FtpExecutor.ErrorDetected);
            Assert.Equal(File.ReadAllText(file), File.ReadAllText(Path.Combine(back, "proxies.txt")));

            FtpExecutor.RemoveDirectory(out _, Host, port, protocol, User, new FtpProxies(), folder, false);
            Assert.False(FtpExecutor.ErrorDetected);
        }

        [Theory]
        [InlineData(FileTransferProtocolTypeV4.FTP, 2121)]
        [InlineData(FileTransferProtocolTypeV4.sFTP, 2222)]
        public void WrongPasswordIsRefused(FileTransferProtocolTypeV4 protocol, int port)
        {
            var wrong = new FtpAuthorization("ftptest", "not-the-password");

            Assert.Null(FtpExecutor.ConnectTo(Host, port, protocol, wrong, new FtpProxies(), false));
            Assert.True(FtpExecutor.ErrorDetected);

            var list = FtpExecutor.GetList(out var browser, Host, port, protocol, wrong, new FtpProxies(), "", false, true, false);
            Assert.True(FtpExecutor.ErrorDetected);
            Assert.Null(browser);
            Assert.Empty(list);

            // Without authorization the browser is left unconnected.
            browser = new FtpBrowser();
            browser.SetAllParameters(Host, port, protocol, null, new FtpProxies(), false);
            browser.Connect();
            Assert.True(browser.ErrorDetected);
            Assert.False(browser.IsConnect);
        }

        [Theory]
        [InlineData(FileTransferProtocolTypeV4.FTP, 2121)]
        [InlineData(FileTransferProtocolTypeV4.sFTP, 2222)]
        public void FolderJobsWorkUnderTheLoginFolderAndRenamesKeepTheParentFolder(FileTransferProtocolTypeV4 protocol, int port)
        {
            var local = TempDir();
            File.WriteAllText(Path.Combine(local, "a.txt"), "a");
            File.WriteAllText(Path.Combine(local, "c.txt"), "c");
            var folder = "t" + Guid.NewGuid().ToString("N");
            var proxy = new FtpProxies();

            FtpExecutor.CreateDirectory(out _, Host, port, protocol, User, proxy, $"{folder}/sub", false);
            FtpExecutor.UploadFile(out _, Host, port, protocol, User, proxy, folder, Path.Combine(local, "a.txt"), false, false);
            FtpExecutor.UploadFile(out _, Host, port, protocol, User, proxy, folder, Path.Combine(local, "c.txt"), false, false);
            FtpExecutor.RenameFile(out _, Host, port, protocol, User, proxy, $"{folder}/a.txt", "b.txt", false);
            FtpExecutor.RenameDirectory(out _, Host, port, protocol, User, proxy, $"{folder}/sub", "moved", false, FtpPathType.Stripped);
            Assert.False(FtpExecutor.ErrorDetected);

            var list = FtpExecutor.GetList(out _, Host, port, protocol, User, proxy, folder, false, true, false);
            list.Sort(StringComparer.Ordinal);
            Assert.Equal(new[] { "b.txt", "c.txt", "moved" }, list);

            // Every file of the list is fetched over the one connection.
            var back = Path.Combine(local, "back");
            Directory.CreateDirectory(back);
            FtpExecutor.DownloadListOfFiles(out _, Host, port, protocol, User, proxy, new[] { $"{folder}/b.txt", $"{folder}/c.txt" }, back, false, false);
            Assert.False(FtpExecutor.ErrorDetected);
            Assert.Equal("a", File.ReadAllText(Path.Combine(back, "b.txt")));
            Assert.Equal("c", File.ReadAllText(Path.Combine(back, "c.txt")));
            // A file that is missing keeps the list's error even when a later file comes; so does a
            // file that fails to upload.
            FtpExecutor.DownloadListOfFiles(out _, Host, port, protocol, User, proxy, new[] { $"{folder}/none.txt", $"{folder}/c.txt" }, back, false, false);
            Assert.True(FtpExecutor.ErrorDetected);
            FtpExecutor.UploadListOfFiles(out _, Host, port, protocol, User, proxy, new[] { Path.Combine(local, "none.txt"), Path.Combine(local, "c.txt") }, folder, false, false);
            Assert.True(FtpExecutor.ErrorDetected);

            // An absolute local folder (rooted at "/" under Mono) takes the remote folder.
            var copy = Path.Combine(local, "copy");
            Directory.CreateDirectory(copy);
            FtpExecutor.DownloadDirectory(out _, Host, port, protocol, User, proxy, folder, copy, true, false);
            Assert.False(FtpExecutor.ErrorDetected);
            Assert.Equal("c", File.ReadAllText(Path.Combine(copy, folder, "c.txt")));

            FtpExecutor.RemoveDirectory(out _, Host, port, protocol, User, proxy, folder, false);
            Assert.False(FtpExecutor.ErrorDetected);
            Assert.DoesNotContain(folder,
                FtpExecutor.GetList(out _, Host, port, protocol, User, proxy, "", false, true, false));
        }

        [Theory]
        [InlineData(FileTransferProtocolTypeV4.FTP, 2121)]
        [InlineData(FileTransferProtocolTypeV4.sFTP, 2222)]
        public void AHostWithAFolderConnectsIntoItAndOneConnectionTakesTransfersOneAfterAnother(FileTransferProtocolTypeV4 protocol, int port)
        {
            var local = TempDir();
            File.WriteAllText(Path.Combine(local, "a.txt"), "a");
            // A relative local folder, whose name the browser reads as it reads a Windows path's.
            var site = Path.GetFileName(local) + "site";
            Directory.CreateDirectory(site);
            File.WriteAllText(Path.Combine(site, "b.txt"), "b");
            var folder = "t" + Guid.NewGuid().ToString("N");
            FtpExecutor.CreateDirectory(out _, Host, port, protocol, User, new FtpProxies(), folder, false);

            // The scheme before the host is not part of the host name.
            var browser = FtpExecutor.ConnectTo($"{protocol.ToString().ToLowerInvariant()}://{Host}/{folder}", port, protocol, User, new FtpProxies(), false);
            Assert.NotNull(browser);
            Assert.Equal(folder, browser.Directory);

            // Each step checks that the one before it let the connection go.
            browser.UploadFile(Path.Combine(local, "a.txt"), folder, false, FtpPathType.Stripped);
            Assert.True(System.Threading.Tasks.Task.Run(() => browser.WaitDownload()).Wait(5000));
            browser.Chmode($"{folder}/a.txt", "644", FtpPathType.Stripped);
            Assert.False(browser.ErrorDetected);
            var copy = Path.Combine(local, "copy");
            Directory.CreateDirectory(copy);
            browser.DownloadDirectory(folder, copy, true, false, FtpPathType.Stripped);
            Assert.Equal("a", File.ReadAllText(Path.Combine(copy, folder, "a.txt")));
            browser.UploadDirectory(site, folder, true, false, FtpPathType.Stripped);
            browser.DownloadFile($"{folder}/{site}/b.txt", copy, false, FtpPathType.Stripped);
            Assert.Equal("b", File.ReadAllText(Path.Combine(copy, "b.txt")));
            // Under a login folder other than "/", a second upload replaces the remote copy.
            File.Delete(Path.Combine(site, "b.txt"));
            File.WriteAllText(Path.Combine(site, "c.txt"), "c");
            browser.UploadDirectory(site, folder, true, false, FtpPathType.Stripped);
            Assert.True(browser.IsFileExist($"{folder}/{site}/c.txt", FtpPathType.Stripped));
            Assert.False(browser.IsFileExist($"{folder}/{site}/b.txt", FtpPathType.Stripped));
            browser.Disconnect();
            Directory.Delete(site, true);

            FtpExecutor.RemoveDirectory(out _, Host, port, protocol, User, new FtpProxies(), folder, false);
        }
    }
}
