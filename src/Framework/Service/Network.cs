using System.Drawing.Imaging;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using NetworkInterface = System.Net.NetworkInformation.NetworkInterface;

namespace Framework.Service{
    public class Network {

        static int port = 16961;

		public static string GetLocalIPAddress() {
            if ( !NetworkInterface.GetIsNetworkAvailable() )
                return null;
            var host = Dns.GetHostEntry(Dns.GetHostName());
			// Only InterNetwork (IPv4) entries are taken, skipping any IPv6 addresses in the list;
			// the result is null if there is no IPv4 entry.
			return host.AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork)?.ToString();
		}

        public static string GetListeningPort() {
            return port.ToString();
        }

	    public static string GetNetworkUrl() {
		    if ( !NetworkInterface.GetIsNetworkAvailable() )
		     return null;
		    var ip = GetLocalIPAddress();
		    var strPort =  GetListeningPort();
		    return "http://" + ip + ":" + strPort;
		}
    }
}
