/*
 * Checks that the reported local address belongs to a non-loopback interface, that the network URL
 * uses it with port 16961, and that the MAC address is well formed.
 */
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using Framework.Service;
using Xunit;

namespace Framework.Tests {
	public class NetworkTests {
		[Fact]
		public void KnowsThisDeviceOnTheNetwork() {
			string ip = Network.GetLocalIPAddress();
			var own = NetworkInterface.GetAllNetworkInterfaces()
				.Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
				.SelectMany(n => n.GetIPProperties().UnicastAddresses)
				.Select(a => a.Address.ToString());
			Assert.Contains(ip, own);
			Assert.Equal("http://" + ip + ":16961", Network.GetNetworkUrl());
			// Six upper-case hex pairs joined by hyphens.
			Assert.Matches(new Regex("^([0-9A-F]{2}-){5}[0-9A-F]{2}$"), MAC.GetMACAddress());
			Assert.False(string.IsNullOrEmpty(MAC.hostName));
		}
	}
}
