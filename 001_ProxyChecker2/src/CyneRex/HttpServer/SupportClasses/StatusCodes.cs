/*
 * Maps HTTP status code strings to short reason names through a static table built once, when the
 * type is first used. GetDescription is the only entry point, and the class cannot be
 * instantiated.
 */
using System.Collections;

namespace CyneRex.HttpServer.SupportClasses {
    public class StatusCodes {
        /// <summary>
        /// Filled by the field initializer, so the table is complete before GetDescription can run.
        /// </summary>
        private static readonly Hashtable responseCodes = _fillResponseCodes();

        private StatusCodes() {
        }

        /// <summary>
        /// Keys are three-digit strings, not integers, so callers must pass the code in exactly
        /// that form.
        /// </summary>
        private static Hashtable _fillResponseCodes() {
            var res = new Hashtable();
            res.Add("100", "Continue");
            res.Add("101", "SwitchingProtocols");
            res.Add("200", "OK");
            res.Add("201", "Created");
            res.Add("202", "Accepted");
            res.Add("203", "NonAuthoritativeInformation");
            res.Add("204", "NoContent");
            res.Add("205", "ResetContent");
            res.Add("206", "PartialContent ");
            res.Add("300", "MultipleChoices ");
            res.Add("301", "MovedPermanently ");
            res.Add("302", "Found ");
            res.Add("303", "SeeOther");
            res.Add("304", "NotModified");
            res.Add("305", "UseProxy");
            res.Add("307", "TemporaryRedirect");
            res.Add("400", "BadRequest");
            res.Add("401", "Unauthorized");
            res.Add("402", "PaymentRequired");
            res.Add("403", "Forbidden");
            res.Add("404", "NotFound");
            res.Add("405", "MethodNotAllowed");
            res.Add("406", "NotAcceptable");
            res.Add("407", "ProxyAuthenticationRequired");
            res.Add("408", "RequestTimeout");
            res.Add("409", "Conflict");
            res.Add("410", "Gone");
            res.Add("411", "LengthRequired ");
            res.Add("412", "PreconditionFailed");
            res.Add("413", "RequestEntityTooLarge");
            res.Add("414", "RequestUriTooLong");
            res.Add("415", "UnsupportedMediaType");
            res.Add("416", "RequestedRangeNotSatisfiable");
            res.Add("417", "ExpectationFailed");
            res.Add("500", "InternalServerError");
            res.Add("501", "NotImplemented");
            res.Add("502", "BadGateway");
            res.Add("503", "ServiceUnavailable");
            res.Add("504", "GatewayTimeout");
            res.Add("505", "HttpVersionNotSupported");
            return res;
        }

        /// <summary>
        /// Indexing a Hashtable with a missing key yields null, so unlisted codes such as "306" or
        /// "418", or text such as "200 OK", return null; a null codeNum throws
        /// ArgumentNullException.
        /// </summary>
        public static string GetDescription(string codeNum) {
            return responseCodes[codeNum] as string;
        }
    }
}
