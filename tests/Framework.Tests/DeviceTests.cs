/*
 * Tests this machine's HttpServer and the calls that reach another device's server, with the
 * machine playing both sides through its own network address. The fixture starts the server once
 * with App as its callback. App answers by the request's first path segment and queues every
 * request for later checks. ByName orders the tests by method name, so
 * ServesThisDevicesMediaUntilStopped, which stops the server, runs after the other two.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Framework.Exceptions;
using Framework.Models;
using Framework.Service;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Framework.Tests {
	/// <summary>
	/// this device's HttpServer, started once for the run, answers through the callback of a calling app;
	/// the tests reach it as another device would, at the test host's own address
	/// </summary>
	[TestCaseOrderer("Framework.Tests.DeviceTests+ByName", "Framework.Tests")]
	public class DeviceTests : IClassFixture<DeviceTests.ServingDevice> {
		/// <summary>
		/// 300000 bytes cycling through 0 to 255 as the cast wraps, compared whole after each
		/// transfer.
		/// </summary>
		static readonly byte[] Song = Enumerable.Range(0, 300000).Select(i => (byte)i).ToArray();
		/// <summary>
		/// A 3 by 2 image, so the width and height checks tell the axes apart.
		/// </summary>
		static readonly byte[] Png = MakePng();
		static readonly ConcurrentQueue<RequestEvent> Requests = new ConcurrentQueue<RequestEvent>();
		static readonly string Url = Network.GetNetworkUrl();

		public class ServingDevice {
			public ServingDevice() {
				HttpServer.StartServer(App);
				// Tries up to 50 times, 100 ms apart (about five seconds), and goes on even if the
				// server never answers.
				for (int tries = 0; tries < 50 && !Online(Url); tries++)
					Thread.Sleep(100);
			}
		}

		/// <summary>runs the tests by name: the server is stopped by the last</summary>
		public class ByName : ITestCaseOrderer {
			public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase {
				return testCases.OrderBy(t => t.TestMethod.Method.Name);
			}
		}

		static void App(HttpEvent evt) {
			var request = (RequestEvent)evt;
			Requests.Enqueue(request);
			// Url holds the first path segment and Id the one after it, or null, as the checks on
			// /song/42 and /other show.
			if (request.Url == "online")
				HttpServer.Respond(request.Sender, Encoding.ASCII.GetBytes("online"), "text/plain");
			else if (request.Url == "info")
				HttpServer.Respond(request.Sender, new ServerInfo { userId = "Adà@example.com", syncVersion = "7" }, "application/json", HttpClient.HttpFormat.Json);
			else if (request.Url == "song")
				HttpServer.Respond(request.Sender, Song, "audio/mpeg");
			else if (request.Url == "image")
				HttpServer.Respond(request.Sender, Png, "image/png");
			else
				HttpServer.Respond(request.Sender, new byte[0]);
		}

		static byte[] MakePng() {
			using (var bitmap = new Bitmap(3, 2))
			using (var stream = new MemoryStream()) {
				bitmap.Save(stream, ImageFormat.Png);
				return stream.ToArray();
			}
		}

		static bool Online(string url) {
			try {
				// An unreachable address throws ServiceException, which counts as offline here.
				return RemoteDevice.IsOnline<byte[]>(url, null);
			} catch (ServiceException) {
				return false;
			}
		}

		static string DeadUrl() {
			var free = new TcpListener(IPAddress.Parse(Network.GetLocalIPAddress()), 0);
			free.Start();
			// Port 0 lets the system pick a free port. Releasing it leaves an address where
			// nothing listens, unless another process takes the port meanwhile.
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			return "http://" + Network.GetLocalIPAddress() + ":" + port;
		}

		static T Next<T>(BlockingCollection<HttpEvent> events) where T : HttpEvent {
			HttpEvent evt;
			// Skips events of other types and fails once no event arrives within 10 seconds.
			while (events.TryTake(out evt, 10000))
				if (evt is T)
					return (T)evt;
			throw new TimeoutException("no " + typeof(T).Name);
		}

		[Fact]
		public void ServesThisDevicesMediaUntilStopped() {
			// The fixture's server is already running, so a second start throws.
			Assert.Throws<HttpListenerException>(() => HttpServer.StartServer(null));
			RequestEvent request;
			// Drops requests queued by earlier calls, such as the fixture's online checks.
			while (Requests.TryDequeue(out request)) { }
			Assert.Equal(Song, HttpClient.MakeDeviceRequest<byte[]>(Url, "/song/42", null));
			Assert.Empty(HttpClient.MakeDeviceRequest<byte[]>(Url, "/other", null));

			Assert.True(Requests.TryDequeue(out request));
			Assert.Equal("song", request.Url);
			Assert.Equal("42", request.Id);
			Assert.True(Requests.TryDequeue(out request));
			Assert.Equal("other", request.Url);
			Assert.Null(request.Id);

			HttpServer.StopServer();
			Assert.False(Online(Url));

			var taken = new TcpListener(IPAddress.Parse(Network.GetLocalIPAddress()), int.Parse(Network.GetListeningPort()));
			taken.Start();
			// While another socket holds the listening port the start fails; once the port is
			// freed it succeeds.
			Assert.ThrowsAny<Exception>(() => HttpServer.StartServer(App));
			taken.Stop();
			HttpServer.StartServer(App);
			Assert.True(Online(Url));
			HttpServer.StopServer();
		}

		[Fact]
		public void ChecksAnotherDevice() {
			Assert.True(RemoteDevice.IsOnline<byte[]>(Url, null));
			Assert.True(RemoteDevice.IsOnline<ServerInfo>(Url, "adà@EXAMPLE.com"));
			Assert.False(RemoteDevice.IsOnline<ServerInfo>(Url, "grace@example.com"));
			Assert.True(RemoteDevice.VerifySyncVersion(Url, "7"));
			Assert.False(RemoteDevice.VerifySyncVersion(Url, "6"));
			string deadUrl = DeadUrl();
			Assert.Throws<ServiceException>(() => RemoteDevice.IsOnline<byte[]>(deadUrl, null));

			var pings = new BlockingCollection<HttpEvent>();
			var otherPings = new BlockingCollection<HttpEvent>();
			// Each ping reports through its own callback, echoing the id and tag it was given.
			HttpClient.MakeDevicePingAsync<byte[]>(Url, "/online", "desk", "tag", pings.Add);
			HttpClient.MakeDevicePingAsync<byte[]>(deadUrl, "/online", "phone", null, otherPings.Add);
			var ping = Next<PingEvent>(pings);
			Assert.True(ping.found);
			Assert.Equal("desk", ping.id);
			Assert.Equal("tag", ping.obj);
			ping = Next<PingEvent>(otherPings);
			Assert.False(ping.found);
			Assert.Equal("phone", ping.id);
		}

		[Fact]
		public void FetchesMediaAndImagesFromAnotherDevice() {
			var events = new BlockingCollection<HttpEvent>();
			RemoteDevice.GetMedia<byte[]>(Url, "42", events.Add);
			Assert.True(Next<StreamingProgressEvent>(events).bytesReceived > 0);
			Assert.Equal(Song, Next<StreamingDoneEvent>(events).media);

			Assert.Equal(3, RemoteDevice.GetHiResImage<Bitmap>(Url, "1", events.Add).Width);
			Assert.Equal(2, RemoteDevice.GetLoResImage<Bitmap>(Url + "/image/1", events.Add).Height);
			// Without a callback the download is expected to throw instead of reporting.
			Assert.Throws<ServiceException>(() => RemoteDevice.GetMedia<byte[]>(Url, "42", null));

			RemoteDevice.GetMedia<byte[]>(DeadUrl(), "42", events.Add);
			// An unreachable device is reported as an ErrorEvent through the callback.
			Assert.StartsWith("Error on remote device download", Next<ErrorEvent>(events).error);
		}
	}
}
