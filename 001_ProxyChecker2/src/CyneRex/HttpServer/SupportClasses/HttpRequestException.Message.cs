namespace CyneRex.HttpServer.SupportClasses
{
    public partial class HttpRequestException
    {
        private string _message;

        public override string Message => _message ?? base.Message;

        private void SetMessage(string message)
        {
            _message = message;
        }
    }
}
