using System.ServiceModel;

namespace Global.Browser
{
    /// <summary>
    /// The page downloader process (ServiceProcesses\ResourceDownloaderPC.exe) that fetches pages
    /// whose scripts must run: a request is queued with DownloadViaBrowser and its record number
    /// polled with GetResult until that returns true.
    /// </summary>
    [ServiceContract]
    public interface IResourceDownloadController
    {
        /// <summary>
        /// The program that uses the downloader; it ends when that process is gone.
        /// </summary>
        [OperationContract]
        void SetParent(int pid);

        /// <summary>
        /// Folder for the downloader's temporary files.
        /// </summary>
        [OperationContract]
        void SetFolder(string folder);

        [OperationContract]
        int DownloadViaBrowser(ParseData data);

        /// <summary>
        /// False while the record is not done; then the page text, its bytes, their count and
        /// whether the text was decoded from an encoded body.
        /// </summary>
        [OperationContract]
        bool GetResult(int recordNumber, ref string result, ref byte[] bytes, ref int size, ref bool isEncoded);
    }
}
