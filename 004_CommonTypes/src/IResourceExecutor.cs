using System;
using Global.Browser;

namespace CommonTypes
{
    /// <summary>
    /// A request engine. result holds what data.Responce asks for; on failure it is empty,
    /// respCode is 0 and error tells why. timeoutExpired is set when the request timed out.
    /// </summary>
    public interface IResourceExecutor
    {
        void DownloadDirectly(ParseData data, out string result, out byte[] bytes, out int respCode, out bool timeoutExpired,
            out string cookie, out string error, bool needThread = false, bool needDoEvents = false, Func<bool> checkFunc = null,
            bool useLegacyMultipartHandler = true);
    }
}
