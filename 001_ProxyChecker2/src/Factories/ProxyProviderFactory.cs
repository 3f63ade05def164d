using ProxyChecker2.Interfaces;

namespace ProxyChecker2.Factories
{
    /// <summary>
    /// Фабрика поставщиков прокси
    /// </summary>
    public class ProxyProviderFactory : IProxyProviderFactory
    {
        /// <summary>
        /// Both overloads are virtual so a subclass can return a different provider type.
        /// </summary>
        public virtual IProxyProvider CreateProvider()
        {
            return new Proxies.ProxyProvider();
        }

        /// <summary>
        /// Создать поставщика прокси
        /// </summary>
        /// <param name="savePath">Путь сохранения файла</param>
        public virtual IProxyProvider CreateProvider(string savePath)
        {
            // Same provider as the parameterless overload, with only the save path set.
            return new Proxies.ProxyProvider()
            {
                SavePath = savePath
            };
        }
    }
}
