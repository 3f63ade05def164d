using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CyneRex.InterfacesLibrary.ProjectModel;

namespace CommonTypes.Helpers
{
    /// <summary>
    /// One cookie of a CookieContainerBase.
    /// </summary>
    public class CookieItem : ICookieItem
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Host { get; set; }
        public string Path { get; set; } = "/";
        public bool IsSecure { get; set; }
        public bool IsHttpOnly { get; set; }
        public DateTime? Expires { get; set; }
    }

    /// <summary>
    /// The cookies a request engine works on, grouped by host. A host starting with a dot stands
    /// for the domain and its subdomains.
    /// </summary>
    public class CookieContainerBase : ICookieContainer
    {
        private readonly Dictionary<string, List<ICookieItem>> _items =
            new Dictionary<string, List<ICookieItem>>(StringComparer.OrdinalIgnoreCase);

        public CookieContainerBase()
        {
        }

        /// <summary>
        /// A copy of the other container's cookies.
        /// </summary>
        public CookieContainerBase(ICookieContainer container)
        {
            Add(container);
        }

        public IEnumerable<string> Domains => _items.Keys.ToList();

        public IEnumerable<ICookieItem> Get(string domain)
        {
            return _items.TryGetValue(domain, out var list) ? list.ToList() : Enumerable.Empty<ICookieItem>();
        }

        public void Add(IEnumerable<ICookieItem> items)
        {
            foreach (var item in items)
            {
                var host = item.Host ?? string.Empty;
                if (!_items.TryGetValue(host, out var list))
                    _items[host] = list = new List<ICookieItem>();
                list.RemoveAll(c => c.Name == item.Name && c.Path == item.Path);
                list.Add(item);
            }
        }

        public void Add(ICookieContainer container)
        {
            foreach (var domain in container.Domains)
                Add(container.Get(domain));
        }

        public void Refresh()
        {
            var now = DateTime.UtcNow;
            foreach (var list in _items.Values)
                list.RemoveAll(c => c.Expires.HasValue && c.Expires.Value.ToUniversalTime() <= now);
            foreach (var empty in _items.Where(p => p.Value.Count == 0).Select(p => p.Key).ToList())
                _items.Remove(empty);
        }

        /// <summary>
        /// The cookies of the "Set-Cookie:" lines among one response's header lines, for the
        /// address that response came from. A cookie whose Domain does not cover that host is
        /// dropped; an already expired one is returned too, so adding it removes the old value.
        /// </summary>
        public IEnumerable<ICookieItem> ParseHeaders(IEnumerable<string> headerLines, string url)
        {
            const string prefix = "set-cookie:";
            var result = new List<ICookieItem>();
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
                return result;
            foreach (var line in headerLines)
            {
                if (!line.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    continue;
                var cookie = Parse(line.Substring(prefix.Length), uri);
                if (cookie != null)
                    result.Add(cookie);
            }

            return result;
        }

        private static CookieItem Parse(string text, Uri uri)
        {
            var parts = text.Split(';');
            var eq = parts[0].IndexOf('=');
            if (eq <= 0)
                return null;
            var cookie = new CookieItem
            {
                Name = parts[0].Substring(0, eq).Trim(),
                Value = parts[0].Substring(eq + 1).Trim(),
                Host = uri.Host,
                Path = DefaultPath(uri.AbsolutePath)
            };
            DateTime? maxAge = null;
            foreach (var part in parts.Skip(1))
            {
                var split = part.IndexOf('=');
                var name = (split < 0 ? part : part.Substring(0, split)).Trim().ToLowerInvariant();
                var value = split < 0 ? string.Empty : part.Substring(split + 1).Trim();
                switch (name)
                {
                    case "domain":
                        var domain = value.TrimStart('.');
                        if (domain.Length == 0)
                            break;
                        if (!uri.Host.Equals(domain, StringComparison.OrdinalIgnoreCase) &&
                            !uri.Host.EndsWith("." + domain, StringComparison.OrdinalIgnoreCase))
                            return null;
                        cookie.Host = "." + domain;
                        break;
                    case "path":
                        if (value.StartsWith("/"))
                            cookie.Path = value;
                        break;
                    case "expires":
                        if (DateTime.TryParse(value, CultureInfo.InvariantCulture,
                                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var expires))
                            cookie.Expires = expires;
                        break;
                    case "max-age":
                        if (int.TryParse(value, out var seconds))
                            maxAge = seconds <= 0 ? DateTime.MinValue : DateTime.UtcNow.AddSeconds(seconds);
                        break;
                    case "secure":
                        cookie.IsSecure = true;
                        break;
                    case "httponly":
                        cookie.IsHttpOnly = true;
                        break;
                }
            }

            if (maxAge.HasValue)
                cookie.Expires = maxAge;
            return cookie;
        }

        /// <summary>
        /// The request path up to its last "/", as a cookie without Path gets it: "/a/b" gives "/a".
        /// </summary>
        private static string DefaultPath(string path)
        {
            var last = path?.LastIndexOf('/') ?? -1;
            return last <= 0 ? "/" : path.Substring(0, last);
        }
    }

    /// <summary>
    /// A container started from a "name=value" list (ParseData.Cookies). Those cookies belong to
    /// no domain and are sent to every one (DefaultItems).
    /// </summary>
    public class CookieContainerLocal : CookieContainerBase
    {
        private readonly List<ICookieItem> _defaultItems = new List<ICookieItem>();

        public CookieContainerLocal(IEnumerable<string> cookies)
        {
            foreach (var pair in cookies ?? Enumerable.Empty<string>())
            {
                var eq = pair.IndexOf('=');
                if (eq > 0)
                    _defaultItems.Add(new CookieItem { Name = pair.Substring(0, eq).Trim(), Value = pair.Substring(eq + 1).Trim() });
            }
        }

        public IEnumerable<ICookieItem> DefaultItems => _defaultItems;
    }
}
