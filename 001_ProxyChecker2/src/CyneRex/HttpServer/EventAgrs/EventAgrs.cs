/*
 * Event argument types that pair a client with either an incoming request or an outgoing response.
 * Handlers can set the request's IsAuthenticated flag.
 */
namespace CyneRex.HttpServer.EventAgrs
{
	#region Ожидание запроса

	public class RequestEventArgs : ClientEventArgs
	{
		public RequestEventArgs(HttpClient client, HttpRequest request) : base(client) { Request = request; }
		public HttpRequest Request { get; private set; }
		/// <summary>
		/// Handlers can set this, unlike Request, which only the constructor assigns.
		/// </summary>
		public bool IsAuthenticated { get; set; }
	}


	#endregion


	#region Ожидание ответа

	public partial class ResponseEventArgs : ClientEventArgs
	{
		/// <summary>
		/// Chains to the three-argument constructor, passing -1 as its last argument.
		/// </summary>
		internal ResponseEventArgs(HttpClient client, HttpResponse response)
			: this(client, response, -1) { }
		public HttpResponse Response { get; private set; }
		public long ContentLength { get; private set; }
	}
	#endregion
} 
