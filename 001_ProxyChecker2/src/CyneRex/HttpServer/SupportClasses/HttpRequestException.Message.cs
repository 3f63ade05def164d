namespace CyneRex.HttpServer.SupportClasses
{
    public partial class HttpRequestException
    {
        private string _message;

        /// <summary>
        /// A bad request (400).
        /// </summary>
        public HttpRequestException(string message)
            : this("400", message)
        {
        }

        public override string Message => _message ?? base.Message;

        private void SetMessage(string message)
        {
            _message = message;
        }
    }
}
