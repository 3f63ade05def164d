using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Global
{
    /// <summary>
    /// Process-wide settings of the windowed programs.
    /// </summary>
    public static class UIVariables
    {
        private static bool _isAssemblyResolveSubscribed;

        /// <summary>
        /// Lets the process load the libraries that sit in sub-folders of the program folder
        /// (ServiceProcesses ...) when the loader does not find them beside the program.
        /// </summary>
        public static void SubscribeAssemblyResolve()
        {
            if (_isAssemblyResolveSubscribed)
                return;
            _isAssemblyResolveSubscribed = true;
            AppDomain.CurrentDomain.AssemblyResolve += ResolveFromProgramFolder;
        }

        private static Assembly ResolveFromProgramFolder(object sender, ResolveEventArgs args)
        {
            string name = new AssemblyName(args.Name).Name;
            Assembly loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
            if (loaded != null)
                return loaded;
            try
            {
                foreach (string extension in new[] { ".dll", ".exe" })
                {
                    string path = Directory.EnumerateFiles(Variables.StartupPath, name + extension, SearchOption.AllDirectories).FirstOrDefault();
                    if (path != null)
                        return Assembly.LoadFrom(path);
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
