/*
 * Provides one-shot FTP operations (download, upload, rename, delete, list, create directory,
 * chmod) as static methods. Each method follows the same pattern: it clears the shared
 * ErrorDetected flag, opens a fresh FtpBrowser through ConnectTo, and checks that the target
 * exists where the operation needs it. It then runs a single browser call, copies the browser's
 * error state back, and disconnects. Every public method hands the browser to the caller through
 * an out parameter, even after a failure, so the caller can inspect it. Failures go to
 * InternalError and raise the flag instead of throwing.
 */
using System;
using System.Collections.Generic;
using Global.Ftp;
using CyneRex.InterfacesLibrary.Enums.Ftp;
using CyneRex.LogLibrary;

namespace CyneRex.FTP
{
    public class FtpExecutor
    {
        /// <summary>
        /// Static and shared by every method and every caller, so it only describes the most recent
        /// call. Each public method resets it to false on entry. Two calls running at once would
        /// overwrite each other's result.
        /// </summary>
        public static bool ErrorDetected { get; private set; } = false;

        /// <summary>
        /// Returns a connected browser, or null when setting parameters, connecting or the
        /// browser's own error flag fails. Null is the only failure signal that callers check; the
        /// error has already been logged by then.
        /// </summary>
        public static FtpBrowser ConnectTo(string url, int port, FileTransferProtocolTypeV4 protocol,
            FtpAuthorization authorization, FtpProxies proxy, bool activeMode)
        {
            // Cleared here as well as in the callers, so ConnectTo also reports correctly when it
            // is called on its own.
            ErrorDetected = false;
            var browser = new FtpBrowser();
            try
            {
                // Parameters must be set before Connect, because Connect uses the url, port,
                // protocol, credentials, proxy and mode stored by this call.
                browser.SetAllParameters(url, port, protocol, authorization, proxy, activeMode);
                browser.Connect();
                // Connect reports failure through the browser's flag rather than an exception.
                // Throwing here sends that case into the same catch as a real exception, so both
                // are logged once in one place.
                if (browser.ErrorDetected)
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                ErrorDetected = true;
                // The log entry names only the url, not the cause. The original exception is
                // discarded.
                InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                    $"Ошибка при подключении к Ftp узлу {url}",
                    $"Не удалось поключится к Ftp узлу {url}",
                    "Ftp Executor");
                // Dropping the half-built browser makes null the single failure result the callers
                // test for.
                browser = null;
            }
            return browser;
        }

        /// <summary>
        /// Downloads one remote file into localPath. The file must exist first, and the browser
        /// stays available to the caller through ftpBrowser.
        /// </summary>
        public static void DownloadFile(out FtpBrowser ftpBrowser, string url, int port, FileTransferProtocolTypeV4 protocol,
            FtpAuthorization authorization, FtpProxies proxy, string fileName, string localPath, bool modeZ, bool activeMode,
            FtpPathType pathType = FtpPathType.Stripped)
        {
            // Reset so a failure left over from an earlier call is not reported as this call's
            // result.
            ErrorDetected = false;
            // An out parameter must be assigned on every path, including the catch. Setting null
            // first covers an exception thrown before ConnectTo returns.
            ftpBrowser = null;
            try
            {
                // ConnectTo has already logged the connection failure. The null branch below adds
                // a second entry saying the browser was not created.
                ftpBrowser = ConnectTo(url, port, protocol, authorization, proxy, activeMode);
                if (ftpBrowser == null)
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Error, $"Ошибка при работе с ftp",
                        $"Ftp браузер не создан",
                        "Ftp Executor");
                    return;
                }
                // The message shows the path as the browser would resolve it. With Stripped,
                // fileName is joined to FirstLocation through NormalizeUnixPath; with any other
                // type, the raw fileName is shown.
                if (!ftpBrowser.IsFileExist(fileName, pathType))
                {
                    InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                        $"Ошибка при проверке существования файла {fileName} на Ftp узле {ftpBrowser.Domain}",
                        $"Файл {(pathType == FtpPathType.Stripped ? FtpBrowser.NormalizeUnixPath(ftpBrowser.FirstLocation, fileName) : fileName)} не существует на Ftp узле {ftpBrowser.FullPath}", "Ftp Executor");
                    ErrorDetected = true;
                    return;
                }
                // At this point the flag is still false, because every earlier failure returned,
                // so this guard always passes here.
                if (!ErrorDetected)
                {
                    // A non-null browser can still be not ready or disconnected; that case is
                    // logged as a connection failure and ends the call without Disconnect.
                    if (ftpBrowser.Ready && ftpBrowser.IsConnect)
                    {
                        ftpBrowser.DownloadFile(fileName, localPath, modeZ, pathType);
                        // The browser's own flag becomes the result, so a failed transfer shows
                        // through ErrorDetected without an exception.
                        ErrorDetected = ftpBrowser.ErrorDetected;
                    }
                    else
                    {
                        ErrorDetected = true;
                        InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                            $"Ошибка при подключении к Ftp узлу {ftpBrowser.Domain}",
                            $"Не удалось поключится к Ftp узлу {ftpBrowser.Domain}",
                            "Ftp Executor");
                        return;
                    }
                }
                // Reached only when the flow runs to the end of the try. The early returns above
                // leave the browser as it is and hand it to the caller.
                ftpBrowser.Disconnect();
            }
            catch (Exception)
            {
                // Any exception from the browser calls ends here. It raises the flag without a log
                // entry, and ftpBrowser keeps whatever was assigned before the throw.
                ErrorDetected = true;
            }
        }

        /// <summary>
        /// Downloads every name in files over one connection. A missing name is logged and skipped,
        /// so the remaining files are still fetched.
        /// </summary>
        public static void DownloadListOfFiles(out FtpBrowser ftpBrowser, string url, int port, FileTransferProtocolTypeV4 protocol,
            FtpAuthorization authorization, FtpProxies proxy, IList<string> files, string localPath, bool modeZ, bool activeMode,
            FtpPathType pathType = FtpPathType.Stripped)
        {
            ErrorDetected = false;
            ftpBrowser = null;
            try
            {
                ftpBrowser = ConnectTo(url, port, protocol, authorization, proxy, activeMode);
                if (ftpBrowser == null)
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Error, $"Ошибка при работе с ftp",
                        $"Ftp браузер не создан",
                        "Ftp Executor");
                    return;
                }
                // Checked only after connecting, so a null list still opens a connection and
                // reports the host in its message. An empty list passes this check, downloads
                // nothing and leaves the flag false.
                if (files == null)
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                        $"Ошибка при загрузке списка файлов с {ftpBrowser.Domain}",
                        $"Передан пустой список файлов для загрузки с {ftpBrowser.Domain}",
                        "Ftp Executor");
                    return;
                }
                if (!ErrorDetected)
                {
                    if (ftpBrowser.Ready && ftpBrowser.IsConnect)
                    {
                        foreach (var item in files)
                        {
                            // Each name is checked separately. With Stripped, the logged path is
                            // FirstLocation joined with the item; otherwise it is the item
                            // normalized on its own.
                            if (!ftpBrowser.IsFileExist(item, pathType))
                            {
                                InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                                    $"Ошибка при проверке существования файла {(pathType == FtpPathType.Stripped ? FtpBrowser.NormalizeUnixPath(ftpBrowser.FirstLocation, item) : FtpBrowser.NormalizeUnixPath(item))} на Ftp узле {ftpBrowser.Domain}",
                                    $"Файл {(pathType == FtpPathType.Stripped ? FtpBrowser.NormalizeUnixPath(ftpBrowser.FirstLocation, item) : FtpBrowser.NormalizeUnixPath(item))} не существует на Ftp узле {ftpBrowser.FullPath}", "Ftp Executor");
                                ErrorDetected = true;
                                continue;
                            }
                            ftpBrowser.DownloadFile(item, localPath, modeZ, pathType);
                            // A failed item keeps the flag raised, so after the loop it tells
                            // whether any file was missed.
                            ErrorDetected |= ftpBrowser.ErrorDetected;
                        }
                    }
                    else
                    {
                        ErrorDetected = true;
                        InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                            $"Ошибка при подключении к Ftp узлу {ftpBrowser.Domain}",
                            $"Не удалось поключится к Ftp узлу {ftpBrowser.Domain}",
                            "Ftp Executor");
                        return;
                    }
                }
                // Disconnect runs after the whole loop, even when some items failed, because
                // failures inside the loop use continue rather than return.
                ftpBrowser.Disconnect();
            }
            catch (Exception)
            {
                // An exception in the middle of the loop stops the remaining items. Files already
                // downloaded stay in localPath.
                ErrorDetected = true;
            }
        }
        /// <summary>
        /// Renames a file within its own remote directory. newName is treated as a bare name and is
        /// placed beside oldName.
        /// </summary>
        public static void RenameFile(out FtpBrowser ftpBrowser, string url, int port, FileTransferProtocolTypeV4 protocol,
            FtpAuthorization authorization, FtpProxies proxy, string oldName, string newName, bool activeMode,
            FtpPathType pathType = FtpPathType.Stripped)
        {
            ErrorDetected = false;
            ftpBrowser = null;
            try
            {
                ftpBrowser = ConnectTo(url, port, protocol, authorization, proxy, activeMode);
                if (ftpBrowser == null)
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Error, $"Ошибка при работе с ftp",
                        $"Ftp браузер не создан",
                        "Ftp Executor");
                    return;
                }
                // Existence of oldName is checked first. A missing source is logged and stops the
                // call before any rename command is sent.
                if (!ftpBrowser.IsFileExist(oldName, pathType))
                {
                    InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                        $"Ошибка при проверке существования файла {(pathType == FtpPathType.Stripped ? FtpBrowser.NormalizeUnixPath(ftpBrowser.FirstLocation, oldName) : FtpBrowser.NormalizeUnixPath(oldName))} на Ftp узле {ftpBrowser.Domain}",
                        $"Файл {(pathType == FtpPathType.Stripped ? FtpBrowser.NormalizeUnixPath(ftpBrowser.FirstLocation, oldName) : FtpBrowser.NormalizeUnixPath(oldName))} не существует на Ftp узле {ftpBrowser.FullPath}", "Ftp Executor");
                    ErrorDetected = true;
                    return;
                }
                if (!ErrorDetected)
                {
                    if (ftpBrowser.Ready && ftpBrowser.IsConnect)
                    {
                        // oldName is split on both slash kinds, and empty pieces are dropped. For
                        // "/in/a.txt" this gives ["in", "a.txt"].
                        string[] old = oldName.Split(new string[] { @"\", "/" }, StringSplitOptions.RemoveEmptyEntries);
                        string path = string.Empty;
                        // The loop rebuilds the parent from every segment except the last, each
                        // followed by "/". For the example it gives "in/", and a single-segment
                        // name gives an empty prefix.
                        for (int i = 0; i < old.Length - 1; i++)
                        {
                            path += $"{old[i]}/";
                        }
                        // The target is the parent plus newName: "/in/a.txt" with "b.txt" becomes
                        // "in/b.txt". The leading slash is not kept, and any separator inside
                        // newName is passed on unchanged.
                        ftpBrowser.Rename(oldName, (path + newName), pathType);
                        ErrorDetected = ftpBrowser.ErrorDetected;
                    }
                    else
                    {
                        ErrorDetected = true;
                        InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                            $"Ошибка при подключении к Ftp узлу {ftpBrowser.Domain}",
                            $"Не удалось поключится к Ftp узлу {ftpBrowser.Domain}",
                            "Ftp Executor");
                        return;
                    }
                }
                ftpBrowser.Disconnect();
            }
            catch (Exception)
            {
                ErrorDetected = true;
            }
        }

        /// <summary>
        /// Deletes one remote file after checking that it exists.
        /// </summary>
        public static void RemoveFile(out FtpBrowser ftpBrowser, string url, int port, FileTransferProtocolTypeV4 protocol,
            FtpAuthorization authorization, FtpProxies proxy, string fileName, bool activeMode,
            FtpPathType pathType = FtpPathType.Stripped)
        {
            ErrorDetected = false;
            ftpBrowser = null;
            try
            {
                ftpBrowser = ConnectTo(url, port, protocol, authorization, proxy, activeMode);
                if (ftpBrowser == null)
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Error, $"Ошибка при работе с ftp",
                        $"Ftp браузер не создан",
                        "Ftp Executor");
                    return;
                }
                // A missing file is logged with Critical severity here, while the other existence
                // checks in this class log Error.
                if (!ftpBrowser.IsFileExist(fileName, pathType))
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                        $"Проверка существования файла {fileName} на Ftp узле {ftpBrowser.Domain}",
                        $"Файл {(pathType == FtpPathType.Stripped ? FtpBrowser.NormalizeUnixPath(ftpBrowser.FirstLocation, fileName) : FtpBrowser.NormalizeUnixPath(fileName))} не существует на Ftp узле {ftpBrowser.FullPath}", "Ftp Executor");
                    return;
                }
                if (!ErrorDetected)
                {
                    if (ftpBrowser.Ready && ftpBrowser.IsConnect)
                    {
                        // The browser's flag is copied after the delete, so a refused delete still
                        // leaves ErrorDetected true.
                        ftpBrowser.DeleteFile(fileName, pathType);
                        ErrorDetected = ftpBrowser.ErrorDetected;
                    }
                    else
                    {
                        ErrorDetected = true;
                        InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                            $"Ошибка при подключении к Ftp узлу {ftpBrowser.Domain}",
                            $"Не удалось поключится к Ftp узлу {ftpBrowser.Domain}",
                            "Ftp Executor");
                        return;
                    }
                }
                ftpBrowser.Disconnect();
            }
            catch (Exception)
            {
                ErrorDetected = true;
            }
        }

        /// <summary>
        /// Uploads a single file. There is no existence check, so the only failure sources are the
        /// connection, readiness and the upload call itself.
        /// </summary>
        public static void UploadFile(out FtpBrowser ftpBrowser, string url, int port, FileTransferProtocolTypeV4 protocol,
            FtpAuthorization authorization, FtpProxies proxy, string onServer, string path,
            bool modeZ, bool activeMode, FtpPathType pathType = FtpPathType.Stripped)
        {
            ErrorDetected = false;
            ftpBrowser = null;
            try
            {
                ftpBrowser = ConnectTo(url, port, protocol, authorization, proxy, activeMode);
                if (ftpBrowser == null)
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Error, $"Ошибка при работе с ftp",
                        $"Ftp браузер не создан",
                        "Ftp Executor");
                    return;
                }
                if (!ErrorDetected)
                {
                    if (ftpBrowser.Ready && ftpBrowser.IsConnect)
                    {
                        // The browser call takes path first and onServer second, which is the
                        // reverse of this method's parameter order.
                        ftpBrowser.UploadFile(path, onServer, modeZ, pathType);
                        ErrorDetected = ftpBrowser.ErrorDetected;
                    }
                    else
                    {
                        ErrorDetected = true;
                        InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                            $"Ошибка при подключении к Ftp узлу {ftpBrowser.Domain}",
                            $"Не удалось поключится к Ftp узлу {ftpBrowser.Domain}",
                            "Ftp Executor");
                        return;
                    }
                }
                ftpBrowser.Disconnect();
            }
            catch (Exception)
            {
                ErrorDetected = true;
            }
        }

        /// <summary>
        /// Uploads each entry of fileNames to the same onServer target over one connection.
        /// </summary>
        public static void UploadListOfFiles(out FtpBrowser ftpBrowser, string url, int port, FileTransferProtocolTypeV4 protocol,
            FtpAuthorization authorization, FtpProxies proxy, IList<string> fileNames, string onServer,
            bool modeZ, bool activeMode, FtpPathType pathType = FtpPathType.Stripped)
        {
            ErrorDetected = false;
            ftpBrowser = null;
            try
            {
                ftpBrowser = ConnectTo(url, port, protocol, authorization, proxy, activeMode);
                if (ftpBrowser == null)
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Error, $"Ошибка при работе с ftp",
                        $"Ftp браузер не создан",
                        "Ftp Executor");
                    return;
                }
                if (!ErrorDetected)
                {
                    if (ftpBrowser.Ready && ftpBrowser.IsConnect)
                    {
                        // A null fileNames makes this foreach throw. The catch turns that into
                        // ErrorDetected with no log entry, and no Disconnect is called.
                        foreach (var item in fileNames)
                        {
                            ftpBrowser.UploadFile(item, onServer, modeZ, pathType);
                            // A failed upload keeps the flag raised, so after the loop it tells
                            // whether any file was not uploaded.
                            ErrorDetected |= ftpBrowser.ErrorDetected;
                        }
                    }
                    else
                    {
                        ErrorDetected = true;
                        InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                            $"Ошибка при подключении к Ftp узлу {ftpBrowser.Domain}",
                            $"Не удалось поключится к Ftp узлу {ftpBrowser.Domain}",
                            "Ftp Executor");
                        return;
                    }
                }
                // Reached after all items, whatever their outcome, because failed uploads only
                // raise the flag and the loop continues.
                ftpBrowser.Disconnect();
            }
            catch (Exception)
            {
                ErrorDetected = true;
            }
        }

        /// <summary>
        /// Downloads a remote directory into localPath, descending into subdirectories when
        /// recursive is set. Unlike its siblings, activeMode defaults to false here.
        /// </summary>
        public static void DownloadDirectory(out FtpBrowser ftpBrowser, string url, int port, FileTransferProtocolTypeV4 protocol,
            FtpAuthorization authorization, FtpProxies proxy, string directoryName, string localPath, bool recursive,
            bool modeZ, bool activeMode = false, FtpPathType pathType = FtpPathType.Stripped)
        {
            ErrorDetected = false;
            ftpBrowser = null;
            try
            {
                ftpBrowser = ConnectTo(url, port, protocol, authorization, proxy, activeMode);
                if (ftpBrowser == null)
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Error, $"Ошибка при работе с ftp",
                        $"Ftp браузер не создан",
                        "Ftp Executor");
                    return;
                }
                // A blank directoryName skips the existence check entirely and is passed on to the
                // browser as given. A non-blank name must exist.
                if (!string.IsNullOrWhiteSpace(directoryName) && !ftpBrowser.IsDirectoryExist(directoryName, pathType))
                {
                    InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                        $"Ошибка при проверке существования директории {directoryName} на Ftp узле {ftpBrowser.Domain}",
                        $"Директория {(pathType == FtpPathType.Stripped ? FtpBrowser.NormalizeUnixPath(ftpBrowser.FirstLocation, directoryName) : FtpBrowser.NormalizeUnixPath(directoryName))} не существует на Ftp узле {ftpBrowser.FullPath}", "Ftp Executor");
                    ErrorDetected = true;
                    return;
                }
                if (!ErrorDetected)
                {
                    if (ftpBrowser.Ready && ftpBrowser.IsConnect)
                    {
                        // The recursive and modeZ flags are passed straight through. Whatever the
                        // browser reports becomes this call's result.
                        ftpBrowser.DownloadDirectory(directoryName, localPath, recursive, modeZ, pathType);
                        ErrorDetected = ftpBrowser.ErrorDetected;
                    }
                    else
                    {
                        ErrorDetected = true;
                        InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                            $"Ошибка при подключении к Ftp узлу {ftpBrowser.Domain}",
                            $"Не удалось поключится к Ftp узлу {ftpBrowser.Domain}",
                            "Ftp Executor");
                        return;
                    }
                }
                ftpBrowser.Disconnect();
            }
            catch (Exception)
            {
                ErrorDetected = true;
            }
        }

        /// <summary>
        /// Uploads a local directory under directoryName on the server. It has no defaults and does
        /// no existence check. The other overload delegates to it when the root name should be
        /// kept.
        /// </summary>
        public static void UploadDirectory(out FtpBrowser ftpBrowser, string url, int port, FileTransferProtocolTypeV4 protocol,
            FtpAuthorization authorization, FtpProxies proxy, string directoryName, string localPath, bool recursive,
            bool modeZ, bool activeMode, FtpPathType pathType)
        {
            ErrorDetected = false;
            ftpBrowser = null;
            try
            {
                ftpBrowser = ConnectTo(url, port, protocol, authorization, proxy, activeMode);
                if (ftpBrowser == null)
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Error, $"Ошибка при работе с ftp",
                        $"Ftp браузер не создан",
                        "Ftp Executor");
                    return;
                }
                if (!ErrorDetected)
                {
                    if (ftpBrowser.Ready && ftpBrowser.IsConnect)
                    {
                        // The whole tree transfer happens inside this one browser call, and its
                        // flag is copied back afterwards.
                        ftpBrowser.UploadDirectory(directoryName, localPath, recursive, modeZ, pathType);
                        ErrorDetected = ftpBrowser.ErrorDetected;
                    }
                    else
                    {
                        ErrorDetected = true;
                        InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                            $"Ошибка при подключении к Ftp узлу {ftpBrowser.Domain}",
                            $"Не удалось поключится к Ftp узлу {ftpBrowser.Domain}",
                            "Ftp Executor");
                        return;
                    }
                }
                ftpBrowser.Disconnect();
            }
            catch (Exception)
            {
                ErrorDetected = true;
            }
        }

        /// <summary>
        /// Chooses how the local directory is placed on the server. When uncludeRootName is true,
        /// the work is passed to the overload above. Otherwise only the contents are uploaded into
        /// directoryName.
        /// </summary>
        public static void UploadDirectory(out FtpBrowser ftpBrowser, string url, int port, FileTransferProtocolTypeV4 protocol,
            FtpAuthorization authorization, FtpProxies proxy, string directoryName, string localPath, bool recursive,
            bool modeZ, bool uncludeRootName, bool activeMode, FtpPathType pathType = FtpPathType.Stripped)
        {
            ErrorDetected = false;
            ftpBrowser = null;
            // The delegated call resets the flag and assigns ftpBrowser itself, so the values set
            // just above are overwritten with its result.
            if (uncludeRootName)
            {
                UploadDirectory(out ftpBrowser, url, port, protocol, authorization, proxy, directoryName, localPath, recursive,
                    modeZ, activeMode, pathType);
                return;
            }
            try
            {
                ftpBrowser = ConnectTo(url, port, protocol, authorization, proxy, activeMode);
                if (ftpBrowser == null)
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Error, $"Ошибка при работе с ftp",
                        $"Ftp браузер не создан",
                        "Ftp Executor");
                    return;
                }
                if (!ErrorDetected)
                {
                    if (ftpBrowser.Ready && ftpBrowser.IsConnect)
                    {
                        // This browser call takes localPath before directoryName, the opposite
                        // order from UploadDirectory.
                        ftpBrowser.UploadDirectoryWithoutRootName(localPath, directoryName, recursive, modeZ, pathType);
                        ErrorDetected = ftpBrowser.ErrorDetected;
                    }
                    else
                    {
                        ErrorDetected = true;
                        InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                            $"Ошибка при подключении к Ftp узлу {ftpBrowser.Domain}",
                            $"Не удалось поключится к Ftp узлу {ftpBrowser.Domain}",
                            "Ftp Executor");
                        return;
                    }
                }
                ftpBrowser.Disconnect();
            }
            catch (Exception)
            {
                ErrorDetected = true;
            }
        }

        /// <summary>
        /// Renames a directory in place, using the same parent-prefix rebuild as RenameFile.
        /// pathType has no default here.
        /// </summary>
        public static void RenameDirectory(out FtpBrowser ftpBrowser, string url, int port, FileTransferProtocolTypeV4 protocol,
            FtpAuthorization authorization, FtpProxies proxy, string oldName, string newName, bool activeMode,
            FtpPathType pathType)
        {
            ErrorDetected = false;
            ftpBrowser = null;
            try
            {
                ftpBrowser = ConnectTo(url, port, protocol, authorization, proxy, activeMode);
                if (ftpBrowser == null)
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Error, $"Ошибка при работе с ftp",
                        $"Ftp браузер не создан",
                        "Ftp Executor");
                    return;
                }
                // The source directory must exist. A missing one is logged and stops the call
                // before any rename command is sent.
                if (!ftpBrowser.IsDirectoryExist(oldName, pathType))
                {
                    InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                        $"Ошибка при проверке существования директории {(pathType == FtpPathType.Stripped ? FtpBrowser.NormalizeUnixPath(ftpBrowser.FirstLocation, oldName) : FtpBrowser.NormalizeUnixPath(oldName))} на Ftp узле {ftpBrowser.Domain}",
                        $"Директория {(pathType == FtpPathType.Stripped ? FtpBrowser.NormalizeUnixPath(ftpBrowser.FirstLocation, oldName) : FtpBrowser.NormalizeUnixPath(oldName))} не существует на Ftp узле {ftpBrowser.FullPath}", "Ftp Executor");
                    ErrorDetected = true;
                    return;
                }
                if (!ErrorDetected)
                {
                    if (ftpBrowser.Ready && ftpBrowser.IsConnect)
                    {
                        // Both separators are accepted, as in RenameFile. For example, "x\y/old"
                        // with "new" gives "x/y/new".
                        string[] old = oldName.Split(new string[] { @"\", "/" }, StringSplitOptions.RemoveEmptyEntries);
                        string path = string.Empty;
                        for (int i = 0; i < old.Length - 1; i++)
                        {
                            path += $"{old[i]}/";
                        }
                        // The result is the rebuilt parent plus newName, so the directory keeps
                        // its parent and only its last segment changes.
                        ftpBrowser.Rename(oldName, path + newName, pathType);
                        ErrorDetected = ftpBrowser.ErrorDetected;
                    }
                    else
                    {
                        ErrorDetected = true;
                        InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                            $"Ошибка при подключении к Ftp узлу {ftpBrowser.Domain}",
                            $"Не удалось поключится к Ftp узлу {ftpBrowser.Domain}",
                            "Ftp Executor");
                        return;
                    }
                }
                ftpBrowser.Disconnect();
            }
            catch (Exception)
            {
                ErrorDetected = true;
            }
        }

        /// <summary>
        /// Deletes a remote directory after checking the name and the directory's existence.
        /// </summary>
        public static void RemoveDirectory(out FtpBrowser ftpBrowser, string url, int port, FileTransferProtocolTypeV4 protocol,
            FtpAuthorization authorization, FtpProxies proxy, string directoryName, bool activeMode,
            FtpPathType pathType = FtpPathType.Stripped)
        {
            ErrorDetected = false;
            ftpBrowser = null;
            try
            {
                ftpBrowser = ConnectTo(url, port, protocol, authorization, proxy, activeMode);
                if (ftpBrowser == null)
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Error, $"Ошибка при работе с ftp",
                        $"Ftp браузер не создан",
                        "Ftp Executor");
                    return;
                }
                // A blank name only raises the flag. The existence check below still runs, and the
                // delete is skipped because the flag is already set.
                if (string.IsNullOrWhiteSpace(directoryName))
                {
                    ErrorDetected = true;
                }
                // Unlike the other checks, this branch does not return, so Disconnect still runs
                // after a missing directory is logged as Critical.
                if (!ftpBrowser.IsDirectoryExist(directoryName, pathType))
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                        $"Проверка существования директории {directoryName} на Ftp узле {ftpBrowser.Domain}",
                        $"Файл {(pathType == FtpPathType.Stripped ? FtpBrowser.NormalizeUnixPath(ftpBrowser.FirstLocation, directoryName) : FtpBrowser.NormalizeUnixPath(directoryName))} не существует на Ftp узле {ftpBrowser.FullPath}", "Ftp Executor");
                }
                if (!ErrorDetected)
                {
                    if (ftpBrowser.Ready && ftpBrowser.IsConnect)
                    {
                        // The delete is reached only when the name is non-blank and the directory
                        // exists. The browser's flag is then taken as the result.
                        ftpBrowser.DeleteDirectory(directoryName, pathType);
                        ErrorDetected = ftpBrowser.ErrorDetected;
                    }
                    else
                    {
                        ErrorDetected = true;
                        InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                            $"Ошибка при подключении к Ftp узлу {ftpBrowser.Domain}",
                            $"Не удалось поключится к Ftp узлу {ftpBrowser.Domain}",
                            "Ftp Executor");
                        return;
                    }
                }
                ftpBrowser.Disconnect();
            }
            catch (Exception)
            {
                ErrorDetected = true;
            }
        }

        /// <summary>
        /// Returns remote entry names from one directory, optionally walking subdirectories and
        /// optionally including directory entries. The list it returns is never null.
        /// </summary>
        public static List<string> GetList(out FtpBrowser ftpBrowser, string url, int port, FileTransferProtocolTypeV4 protocol,
            FtpAuthorization authorization, FtpProxies proxy, string directoryName, bool recursive, bool includeDirectory,
            bool activeMode, FtpPathType pathType = FtpPathType.Stripped)
        {
            ErrorDetected = false;
            ftpBrowser = null;
            // Created before the try, so every return path, including the catch, hands back a
            // list. Failures give an empty list, or whatever was added before an exception.
            var list = new List<string>();
            try
            {
                ftpBrowser = ConnectTo(url, port, protocol, authorization, proxy, activeMode);
                if (ftpBrowser == null)
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Error, $"Ошибка при работе с ftp",
                        $"Ftp браузер не создан",
                        "Ftp Executor");
                    return list;
                }
                // A blank directoryName skips the check and is passed to the browser as given. A
                // missing directory is logged as Critical without returning, so the flag then
                // stops the listing.
                if (!string.IsNullOrWhiteSpace(directoryName) && !ftpBrowser.IsDirectoryExist(directoryName, pathType))
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Critical,
                        $"Проверка существования директории {(pathType == FtpPathType.Stripped ? FtpBrowser.NormalizeUnixPath(ftpBrowser.FirstLocation, directoryName) : FtpBrowser.NormalizeUnixPath(directoryName))} на Ftp узле {ftpBrowser.Domain}",
                        $"Файл {(pathType == FtpPathType.Stripped ? FtpBrowser.NormalizeUnixPath(ftpBrowser.FirstLocation, directoryName) : FtpBrowser.NormalizeUnixPath(directoryName))} не существует на Ftp узле {ftpBrowser.FullPath}", "Ftp Executor");
                }
                if (!ErrorDetected)
                {
                    if (ftpBrowser.Ready && ftpBrowser.IsConnect)
                    {
                        // AddRange copies the browser's result into the local list, so the caller
                        // receives this method's own List instance.
                        list.AddRange(ftpBrowser.GetList(directoryName, recursive, includeDirectory));
                        ErrorDetected = ftpBrowser.ErrorDetected;
                    }
                    else
                    {
                        ErrorDetected = true;
                        InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                            $"Ошибка при подключении к Ftp узлу {ftpBrowser.Domain}",
                            $"Не удалось поключится к Ftp узлу {ftpBrowser.Domain}",
                            "Ftp Executor");
                        return list;
                    }
                }
                // Disconnect is also reached when the directory was missing, because that branch
                // sets the flag without returning.
                ftpBrowser.Disconnect();
            }
            catch (Exception)
            {
                ErrorDetected = true;
            }
            return list;
        }

        /// <summary>
        /// Creates a remote directory unless it already exists.
        /// </summary>
        public static void CreateDirectory(out FtpBrowser ftpBrowser, string url, int port, FileTransferProtocolTypeV4 protocol,
            FtpAuthorization authorization, FtpProxies proxy, string directoryPath, bool activeMode,
            FtpPathType pathType = FtpPathType.Stripped)
        {
            ErrorDetected = false;
            ftpBrowser = null;
            try
            {
                ftpBrowser = ConnectTo(url, port, protocol, authorization, proxy, activeMode);
                if (ftpBrowser == null)
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Error, $"Ошибка при работе с ftp",
                        $"Ftp браузер не создан",
                        "Ftp Executor");
                    return;
                }
                // An existing directory raises the flag without a log entry. The create is
                // skipped, but Disconnect still runs.
                if (!string.IsNullOrWhiteSpace(directoryPath) && ftpBrowser.IsDirectoryExist(directoryPath, pathType))
                {
                    ErrorDetected = true;
                }
                if (!ErrorDetected)
                {
                    if (ftpBrowser.Ready && ftpBrowser.IsConnect)
                    {
                        // ParentPath sends directoryPath unchanged; any other path type joins it
                        // to FirstLocation through NormalizeUnixPath. ErrorDetected here reflects
                        // only the connection and existence checks.
                        ftpBrowser.CreateDirectory(pathType == FtpPathType.ParentPath ? directoryPath : FtpBrowser.NormalizeUnixPath(ftpBrowser.FirstLocation, directoryPath));
                    }
                    else
                    {
                        ErrorDetected = true;
                        InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                            $"Ошибка при подключении к Ftp узлу {ftpBrowser.Domain}",
                            $"Не удалось поключится к Ftp узлу {ftpBrowser.Domain}",
                            "Ftp Executor");
                    }
                }
                ftpBrowser.Disconnect();
            }
            catch (Exception)
            {
                ErrorDetected = true;
            }
        }
        /// <summary>
        /// Changes permissions of item to mode after connecting. There is no existence check, and
        /// no pathType parameter.
        /// </summary>
        public static void Chmode(out FtpBrowser ftpBrowser, string url, int port, FileTransferProtocolTypeV4 protocol,
            FtpAuthorization authorization, FtpProxies proxy, string item, string mode, bool activeMode)
        {
            ErrorDetected = false;
            ftpBrowser = null;
            try
            {
                ftpBrowser = ConnectTo(url, port, protocol, authorization, proxy, activeMode);
                if (ftpBrowser == null)
                {
                    ErrorDetected = true;
                    InternalError.PutError(InternalErrorStruct.ErrorType.Error, $"Ошибка при работе с ftp",
                        $"Ftp браузер не создан",
                        "Ftp Executor");
                    return;
                }
                if (!ErrorDetected)
                {
                    if (ftpBrowser.Ready && ftpBrowser.IsConnect)
                    {
                        // The path type is fixed to Stripped, so item is always resolved the way
                        // Stripped resolves it in the browser. ErrorDetected reflects only the
                        // connection steps.
                        ftpBrowser.Chmode(item, mode, FtpPathType.Stripped);
                    }
                    else
                    {
                        ErrorDetected = true;
                        InternalError.PutError(InternalErrorStruct.ErrorType.Error,
                            $"Ошибка при подключении к Ftp узлу {ftpBrowser.Domain}",
                            $"Не удалось поключится к Ftp узлу {ftpBrowser.Domain}",
                            "Ftp Executor");
                    }
                }
                // Disconnect runs after the mode change, and also after a not-ready browser has
                // been logged, because that branch does not return.
                ftpBrowser.Disconnect();
            }
            catch (Exception)
            {
                ErrorDetected = true;
            }
        }
    }
}
