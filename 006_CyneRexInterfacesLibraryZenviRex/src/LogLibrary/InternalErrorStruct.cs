namespace CyneRex.LogLibrary
{
    /// <summary>
    /// Describes an error reported through InternalError.
    /// </summary>
    public struct InternalErrorStruct
    {
        /// <summary>
        /// Severity of a reported error, from the most to the least severe.
        /// </summary>
        public enum ErrorType
        {
            Critical,
            Error,
            Warning,
            Info
        }
    }
}
