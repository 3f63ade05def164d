using System.Collections.Generic;
using CyneRex.InterfacesLibrary.Enums.Browser;

namespace Global
{
    /// <summary>
    /// Process-wide flags and values shared by the program and its helper processes.
    /// </summary>
    public static class Variables
    {
        /// <summary>
        /// Suffix of each browser's host process; the process is named "base" + suffix.
        /// </summary>
        public static readonly Dictionary<BrowserType, string> SuffixBrowserMap = new Dictionary<BrowserType, string>
        {
            {BrowserType.Chrome, "chrome"},
            {BrowserType.Firefox, "firefox"}
        };

        /// <summary>
        /// Debug modes of the project editors; the process monitor does not sample in them.
        /// </summary>
        public static bool IsProjectMaker;

        public static bool IsCodeCreator;
    }
}
