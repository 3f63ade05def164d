/*
 * Exception that the HTTP server uses to carry a response code string, a message and a flag
 * telling whether the connection should be dropped; the two-argument constructor sets that flag to
 * false.
 */
using System;

namespace CyneRex.HttpServer.SupportClasses {
    public partial class HttpRequestException : Exception {
        private readonly bool _disconnect;
        private readonly string _responseCode;

        public HttpRequestException(string responseCode, string message)
            : this(responseCode, message, false) {
        }

        public HttpRequestException(string responseCode, string message, bool disconnect) {
            SetMessage(message);
            _responseCode = responseCode;
            _disconnect = disconnect;
        }

        public string ResponseCode {
            get { return _responseCode; }
        }

        public bool Disconnect {
            get { return _disconnect; }
        }
    }
}
