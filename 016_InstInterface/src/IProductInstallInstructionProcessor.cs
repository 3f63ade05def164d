namespace InstInterface
{
    /// <summary>
    /// The installer side of a run: where the product goes, and where the instruction reports
    /// progress, errors and the end.
    /// </summary>
    public interface IProductInstallInstructionProcessor
    {
        /// <summary>
        /// The base folder the product is installed under.
        /// </summary>
        string InstallPath { get; set; }

        /// <summary>
        /// The folder the user chose.
        /// </summary>
        string ChosenPath { get; }

        bool IsAbortedByUser { get; }

        void ReportProgress(string message, int percent, bool important);

        void InstallProcessError(string message);

        void InstallProcessDone(bool success);
    }
}
