using System;
using System.IO;

namespace Global.FileSystem
{
    public static class CurrentDirectorySetter
    {
        /// <summary>
        /// Makes the program's own folder the working folder, so relative paths resolve beside the
        /// program whatever folder it was started from.
        /// </summary>
        public static void SetProperCurrentDirectory()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        }
    }
}
