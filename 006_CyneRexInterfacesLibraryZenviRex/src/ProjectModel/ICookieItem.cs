using System;

namespace CyneRex.InterfacesLibrary.ProjectModel
{
    /// <summary>
    /// One cookie as a request engine keeps it. Host is empty for a cookie that goes to every
    /// domain; Expires is null for a session cookie.
    /// </summary>
    public interface ICookieItem
    {
        string Name { get; }
        string Value { get; }
        string Host { get; }
        string Path { get; }
        bool IsSecure { get; }
        bool IsHttpOnly { get; }
        DateTime? Expires { get; }
    }
}
