namespace CyneRex.HttpServer.EventAgrs
{
    public partial class ResponseEventArgs
    {
        internal ResponseEventArgs(HttpClient client, HttpResponse response, long contentLength)
            : base(client)
        {
            Response = response;
            ContentLength = contentLength;
        }
    }
}
