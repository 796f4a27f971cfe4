// Stand-in for ModernHttpClient's NativeMessageHandler (the phone's network stack): not served.
// It sends the hosts that the app names (the traffic service, Google's maps APIs) to the server
// stand-in at VELVOVIA_SERVER (default http://127.0.0.1:5080), keeping path and query; no connection, no request.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ModernHttpClient
{
	public class NativeMessageHandler : HttpClientHandler
	{
		static readonly string[] RedirectedHosts = { "traffic-service.example", "maps.googleapis.com" };

		public static Uri Server => new Uri(Environment.GetEnvironmentVariable("VELVOVIA_SERVER") ?? "http://127.0.0.1:5080");

		/// <summary>The phone's connection; the device stand-in switches it.</summary>
		public static bool Connected = true;

		/// <summary>Requests on their way, from the app's call until the response.</summary>
		public static int InFlight;

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			if (!Connected)
				throw new HttpRequestException("No network connection");
			if (Array.IndexOf(RedirectedHosts, request.RequestUri.Host) >= 0)
				request.RequestUri = new UriBuilder(request.RequestUri) { Scheme = Server.Scheme, Host = Server.Host, Port = Server.Port }.Uri;
			Interlocked.Increment(ref InFlight);
			try
			{
				return await base.SendAsync(request, cancellationToken);
			}
			finally
			{
				Interlocked.Decrement(ref InFlight);
			}
		}
	}
}
