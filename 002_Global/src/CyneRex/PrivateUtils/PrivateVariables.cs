using System;

namespace CyneRex.PrivateUtils
{
    /// <summary>
    /// Product details the program sets at start for the libraries it loads.
    /// </summary>
    public static class PrivateVariables
    {
        public static string ProductLocale { get; set; }

        public static DateTime BuildDate { get; set; }

        public static string ProductVersion { get; set; }

        /// <summary>
        /// The same flag as Global.Variables.IsProxyChecker, which the libraries read.
        /// </summary>
        public static bool IsProxyChecker
        {
            get { return Global.Variables.IsProxyChecker; }
            set { Global.Variables.IsProxyChecker = value; }
        }
    }
}
