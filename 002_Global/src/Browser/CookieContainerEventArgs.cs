/*
 * Carries a cookie container's contents as a raw byte array for an event.
 */
namespace Global.Browser
{
    public class CookieContainerEventArgs
    {
        public byte[] Cookies { get; set; }
    }
}
