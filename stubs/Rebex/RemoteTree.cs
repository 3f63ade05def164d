// Stand-in for the commercial Rebex library (README, "Stand-ins"): the folder transfers of its FTP
// and SFTP clients, built on the single-file operations of each.
using System.Collections.Generic;
using System.IO;

namespace Rebex.Net
{
    /// <summary>
    /// The single-file operations of one server that the folder transfers below are built on.
    /// </summary>
    internal interface IRemoteTree
    {
        bool FileExists(string path);
        bool DirectoryExists(string path);
        /// <summary>Names in a folder, each with true for a subfolder.</summary>
        IEnumerable<KeyValuePair<string, bool>> ListNames(string directory);
        void GetFile(string remotePath, string localPath);
        void PutFile(string localPath, string remotePath);
        void CreateDirectory(string path);
        void DeleteFile(string path);
        void RemoveDirectory(string path);
    }

    internal static class RemoteTree
    {
        internal static string Join(string directory, string name)
        {
            return directory.TrimEnd('/') + "/" + name;
        }

        /// <summary>
        /// Downloads the file or folder at remotePath into localDirectory under its own name; a
        /// folder's subfolders only when recursive.
        /// </summary>
        internal static void Download(IRemoteTree tree, string remotePath, string localDirectory, bool recursive)
        {
            string trimmed = remotePath.TrimEnd('/');
            string name = trimmed.Substring(trimmed.LastIndexOf('/') + 1);
            if (tree.FileExists(remotePath))
            {
                Directory.CreateDirectory(localDirectory);
                tree.GetFile(remotePath, Path.Combine(localDirectory, name));
            }
            else if (tree.DirectoryExists(remotePath))
            {
                DownloadFolder(tree, remotePath, name.Length == 0 ? localDirectory : Path.Combine(localDirectory, name), recursive);
            }
            else
            {
                throw new FileNotFoundException("Remote path not found: " + remotePath);
            }
        }

        private static void DownloadFolder(IRemoteTree tree, string remoteDirectory, string localDirectory, bool recursive)
        {
            Directory.CreateDirectory(localDirectory);
            foreach (var entry in tree.ListNames(remoteDirectory))
            {
                if (!entry.Value)
                {
                    tree.GetFile(Join(remoteDirectory, entry.Key), Path.Combine(localDirectory, entry.Key));
                }
                else if (recursive)
                {
                    DownloadFolder(tree, Join(remoteDirectory, entry.Key), Path.Combine(localDirectory, entry.Key), true);
                }
            }
        }

        /// <summary>
        /// Uploads the local file or folder into remoteDirectory under its own name, replacing what
        /// is there; a folder's subfolders only when recursive.
        /// </summary>
        internal static void Upload(IRemoteTree tree, string localPath, string remoteDirectory, bool recursive)
        {
            string name = Path.GetFileName(localPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            if (File.Exists(localPath))
            {
                tree.PutFile(localPath, Join(remoteDirectory, name));
            }
            else if (Directory.Exists(localPath))
            {
                UploadFolder(tree, localPath, Join(remoteDirectory, name), recursive);
            }
            else
            {
                throw new FileNotFoundException("Local path not found: " + localPath);
            }
        }

        private static void UploadFolder(IRemoteTree tree, string localDirectory, string remoteDirectory, bool recursive)
        {
            if (!tree.DirectoryExists(remoteDirectory))
            {
                tree.CreateDirectory(remoteDirectory);
            }
            foreach (string file in Directory.GetFiles(localDirectory))
            {
                tree.PutFile(file, Join(remoteDirectory, Path.GetFileName(file)));
            }
            if (recursive)
            {
                foreach (string directory in Directory.GetDirectories(localDirectory))
                {
                    UploadFolder(tree, directory, Join(remoteDirectory, Path.GetFileName(directory)), true);
                }
            }
        }

        /// <summary>
        /// Deletes a file, or a folder with everything under it.
        /// </summary>
        internal static void Delete(IRemoteTree tree, string path)
        {
            if (tree.FileExists(path))
            {
                tree.DeleteFile(path);
                return;
            }
            foreach (var entry in tree.ListNames(path))
            {
                if (entry.Value)
                {
                    Delete(tree, Join(path, entry.Key));
                }
                else
                {
                    tree.DeleteFile(Join(path, entry.Key));
                }
            }
            tree.RemoveDirectory(path);
        }
    }
}
