using System;
using System.Collections.Generic;
using System.IO;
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

        /// <summary>
        /// Extra logging and checks of a debug run.
        /// </summary>
        public static bool IsDebugMode;

        /// <summary>
        /// Folder of the running program, with no trailing separator.
        /// </summary>
        public static string StartupPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);

        /// <summary>
        /// Check script (proxy.php) addresses chosen by the program; when set they replace the
        /// configured list of the real-IP observer.
        /// </summary>
        public static string CurrentScriptAddressHttp;

        public static string CurrentScriptAddressHttps;

        /// <summary>
        /// Set when the program is closing; the worker loops stop at their next pass.
        /// </summary>
        public static volatile bool IsClosePending;

        /// <summary>
        /// A test run (-TestSystem): the test service host is open.
        /// </summary>
        public static bool IsTestSystem;

        /// <summary>
        /// The program running is the proxy checker.
        /// </summary>
        public static bool IsProxyChecker;

        /// <summary>
        /// Seeds the other random generators of the process.
        /// </summary>
        public static readonly SpecialClass.MyRandom MainRandom = new SpecialClass.MyRandom(Environment.TickCount);
    }
}
