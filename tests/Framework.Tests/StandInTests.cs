using System;
using System.Net;
using System.Net.Sockets;
using Framework.Libraries;
using MediaCenterServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Framework.Tests {
	/// <summary>
	/// base of the tests that call the MediaCenter service: starts its stand-in (stubs/) once, on a free
	/// loopback port, and points the library at it with MEDIACENTER_API_URL
	/// </summary>
	public abstract class StandInTests {
		protected const string Password = "secret";

		/// <summary>
		/// binding port 0 lets the system pick a free loopback port, which is released so the
		/// server can take it
		/// </summary>
		static StandInTests() {
			var free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			var server = new Server(port);
			server.Start();
			// the variable is process wide, so tests run one at a time against this single server
			Environment.SetEnvironmentVariable("MEDIACENTER_API_URL", server.ApiUrl);
		}

		protected static string NewUserId() {
			// a fresh id per call keeps accounts apart on the shared server
			return Guid.NewGuid().ToString("N") + "@example.com";
		}

		protected static string NewAccount(out string deviceId) {
			string userId = NewUserId();
			deviceId = Guid.NewGuid().ToString();
			// AddAccount returns null when the account is not created
			Assert.NotNull(Account.AddAccount(userId, "Ada", "Lovelace", null, Password, deviceId, "desk", "home", "desktop", "1"));
			return userId;
		}

		protected static string SignIn(string userId, string deviceId) {
			return Account.Login(userId, Password, deviceId, "tests", null).token;
		}
	}
}
