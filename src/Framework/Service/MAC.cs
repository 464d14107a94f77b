/*
 * Reports this machine's host name, domain name, network interface count and a MAC address. The
 * static constructor takes one snapshot of the interfaces on first use, so adapter changes made
 * later are not seen. GetMACAddress searches that snapshot for the first interface that is not
 * loopback, is up or dormant, can send, and has a non-empty hardware address, and formats it as
 * dash-separated hex.
 */
using System.Net.NetworkInformation;
using NetworkInterface = System.Net.NetworkInformation.NetworkInterface;

namespace Framework.Service {
	public static class MAC {
        public static string hostName { get; private set; }
	    public static string domainName { get; private set; }
	    public static int numberNetCards { get; private set; }
	    static  NetworkInterface[] nics;
	    static NIC[] adapters;


        static MAC() {
			GetLocalSystemInformation();
		}


	    private static void GetLocalSystemInformation() {

	        var property = IPGlobalProperties.GetIPGlobalProperties();
			hostName = property.HostName;
			domainName = property.DomainName;
			nics = NetworkInterface.GetAllNetworkInterfaces();
			// The count is the array length, or 0 when the array is null or empty.
			numberNetCards = nics == null || nics.Length < 1 ? 0 : nics.Length;
		}

		/// <summary>
		/// Each qualifying adapter is recorded in the next slot of adapters. The loop stops at the
		/// first non-empty address, so count then points at the chosen entry.
		/// </summary>
		static string GetBestLocalMacAddress()  {
			if (nics == null || nics.Length < 1)
				return null;
            
			adapters = new NIC[nics.Length];
			int count = 0;

			foreach (var adapter in nics){
				if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
				if (!(adapter.OperationalStatus == OperationalStatus.Up ||  adapter.OperationalStatus == OperationalStatus.Dormant)) continue;
				if (adapter.IsReceiveOnly) continue;
				adapters[count] = new NIC();
				adapters[count].properties = adapter.GetIPProperties();
				adapters[count].description = adapter.Description;
				adapters[count].type = adapter.NetworkInterfaceType;

                var physicalAddress  = adapter.GetPhysicalAddress();
				var bytes = physicalAddress.GetAddressBytes();
				var macAddress = string.Empty;
				// Bytes 00 1A 2B give "00-1A-2B". An interface without a hardware address gives an
				// empty string, and the search moves on.
				for (int i = 0; i < bytes.Length; i++) {
					macAddress += bytes[i].ToString("X2");
					if (i != bytes.Length - 1) macAddress += "-";
				}

				adapters[count].address =  macAddress;

				if (macAddress != string.Empty)
					break;

				count++;
			}
			// If the loop ends on a slot that was never filled, the result is null.
			if (adapters[count] == null)
				return null;
			
			return adapters[count].address;
		}

	    public static string GetMACAddress() {
            return GetBestLocalMacAddress();
        }

        class NIC {
			public IPInterfaceProperties properties { get; set; }
			public string description { get; set; }
			public NetworkInterfaceType type { get; set; }
			public string address { get; set; }

		}


	}

}
