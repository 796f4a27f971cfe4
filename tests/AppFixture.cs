using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Xunit;

namespace VelvoVia.Tests
{
	/// <summary>The server stand-in on a free loopback port, where the app's network sends the service's hosts.</summary>
	public class AppFixture : IDisposable
	{
		readonly WebApplication server;

		public AppFixture()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			Environment.SetEnvironmentVariable("VELVOVIA_SERVER", url);
			server = TrafficServer.Create(url);
			server.StartAsync().Wait();
		}

		/// <summary>A fresh IoC with the messenger; the alerts that the app publishes are collected.</summary>
		public List<ErrorAppMessage> ResetIoC()
		{
			Mvx.ClearAll();
			var messenger = new MvxMessengerHub();
			Mvx.RegisterSingleton<IMvxMessenger>(messenger);
			var alerts = new List<ErrorAppMessage>();
			Mvx.RegisterSingleton(new List<object> { messenger.Subscribe<ErrorAppMessage>(alerts.Add) });
			return alerts;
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
