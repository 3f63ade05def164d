/*
 * Wraps one HttpClient as event data: the constructor stores the reference and the read-only
 * HttpClient property returns that same object.
 */
using System.Runtime.CompilerServices;

namespace CyneRex.HttpServer.EventAgrs
{
    public class ClientEventArgs : System.EventArgs
    {
        private readonly HttpClient _mClient;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ClientEventArgs(HttpClient client)
        {
            _mClient = client;
        }

        public HttpClient HttpClient
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _mClient; }
        }
    }
}
