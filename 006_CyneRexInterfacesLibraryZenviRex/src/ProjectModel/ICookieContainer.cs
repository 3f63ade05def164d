using System.Collections.Generic;

namespace CyneRex.InterfacesLibrary.ProjectModel
{
    /// <summary>
    /// Cookies grouped by the domain they belong to, as handed to a request and filled by it.
    /// </summary>
    public interface ICookieContainer
    {
        IEnumerable<string> Domains { get; }

        IEnumerable<ICookieItem> Get(string domain);

        /// <summary>
        /// Adds the items, replacing those with the same host, path and name.
        /// </summary>
        void Add(IEnumerable<ICookieItem> items);

        void Add(ICookieContainer container);

        /// <summary>
        /// Drops the expired cookies.
        /// </summary>
        void Refresh();
    }
}
