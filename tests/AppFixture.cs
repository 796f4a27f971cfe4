using System;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace VelvoVia.Tests
{
	/// <summary>The server stand-in on a free loopback port, where the app's network sends the service's hosts.</summary>
	public class AppFixture : IDisposable
	{
		readonly WebApplication server;

		public AppFixture()
		{
			// Port 0 lets the system pick a free port. The listener is stopped so the server can
			// bind that port.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			// This is set before the server and app are made, so the app's network reads it.
			Environment.SetEnvironmentVariable("VELVOVIA_SERVER", url);
			server = TrafficServer.Create(url);
			server.StartAsync().Wait();
		}

		public void Dispose()
		{
			server.StopAsync().Wait();
		}
	}

	[CollectionDefinition("App")]
	public class AppCollection : ICollectionFixture<AppFixture>
	{
	}
}
