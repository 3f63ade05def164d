/*
 * Single shared factory that forwards provider creation to an implementation injected through
 * Init. Init must run before either CreateProvider call.
 */
using ProxyChecker2.Interfaces;
using System;

namespace ProxyChecker2.Factories
{
    /// <summary>
    /// Класс декоратора абстрактной фабрики поставщиков прокси
    /// </summary>
    public class ProxyProviderFactoryDecorator : IProxyProviderFactory
    {
        /// <summary>
        /// Lazy&lt;T&gt; builds the one instance on first access to Instance, thread-safely by
        /// default.
        /// </summary>
        private static readonly Lazy<ProxyProviderFactoryDecorator> _instance = new Lazy<ProxyProviderFactoryDecorator>(() => new ProxyProviderFactoryDecorator());

        private IProxyProviderFactory _proxyProviderFactoryImplementation;

        /// <summary>
        /// Protected, so outside code reaches the shared object only through Instance.
        /// </summary>
        protected ProxyProviderFactoryDecorator () {}

        /// <summary>
        /// Получить экземпляр класса
        /// </summary>
        public static ProxyProviderFactoryDecorator Instance => _instance.Value;

        /// <summary>
        /// Внедрить зависимость
        /// </summary>
        public void Init(IProxyProviderFactory factory)
        {
            // A later call replaces the implementation for every caller of Instance.
            _proxyProviderFactoryImplementation = factory;
        }

        public IProxyProvider CreateProvider()
        {
            // Throws NullReferenceException if Init has not been called yet.
            return _proxyProviderFactoryImplementation.CreateProvider();
        }

        public IProxyProvider CreateProvider(string savePath)
        {
            return _proxyProviderFactoryImplementation.CreateProvider(savePath);
        }
    }
}
