using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Global
{
    /// <summary>
    /// Loads service plug-ins: the first public class of a plug-in assembly that implements the
    /// requested interface is created.
    /// </summary>
    public class ServiceModuleManager
    {
        private static readonly Lazy<ServiceModuleManager> _instance = new Lazy<ServiceModuleManager>(() => new ServiceModuleManager());

        public static ServiceModuleManager Instance => _instance.Value;

        /// <summary>
        /// A new service of type <typeparamref name="T"/> from the assembly <paramref name="fileName"/>
        /// in <paramref name="folder"/> (the program's folder when none is given), or null when
        /// the assembly has no such class.
        /// </summary>
        public T CreateService<T>(string fileName, string folder = null) where T : class
        {
            var path = Path.Combine(folder ?? Variables.StartupPath, fileName);
            if (!File.Exists(path))
                return null;
            var type = Assembly.LoadFrom(path).GetExportedTypes()
                .FirstOrDefault(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null);
            return type == null ? null : (T) Activator.CreateInstance(type);
        }
    }
}
