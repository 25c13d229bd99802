// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace QuataTro.Util
{
	/// <summary>IPv4 address checks computed from the arguments and this machine's interfaces (no traffic).</summary>
	public static class IPAddressEx
	{
		/// <summary>
		/// True when ip is in the subnet (ip &amp; mask) of one of this machine's IPv4 addresses;
		/// False when ip or mask is missing or invalid, or the gateway is set but outside ip's
		/// subnet; otherwise Unknown (reachable only through the gateway, if at all).
		/// </summary>
		public static Tristate IsAddressReachable(IPAddress ip, IPAddress mask, IPAddress gateway)
		{
			uint address, netmask;
			if (!ToUInt(ip, out address) || address == 0 || !ToUInt(mask, out netmask) || !IsContiguous(netmask))
				return Tristate.False;

			uint subnet = address & netmask;
			foreach (uint local in LocalAddresses())
			{
				if ((local & netmask) == subnet)
					return Tristate.True;
			}

			uint gw;
			if (ToUInt(gateway, out gw) && gw != 0 && (gw & netmask) != subnet)
				return Tristate.False;
			return Tristate.Unknown;
		}

		private static bool ToUInt(IPAddress address, out uint value)
		{
			value = 0;
			if (address == null || address.AddressFamily != AddressFamily.InterNetwork)
				return false;
			byte[] bytes = address.GetAddressBytes();
			value = ((uint)bytes[0] << 24) | ((uint)bytes[1] << 16) | ((uint)bytes[2] << 8) | bytes[3];
			return true;
		}

		/// <summary>A mask is valid when its one bits are all at the top.</summary>
		private static bool IsContiguous(uint mask)
		{
			uint inverted = ~mask;
			return (inverted & (inverted + 1)) == 0;
		}

		private static System.Collections.Generic.List<uint> LocalAddresses()
		{
			System.Collections.Generic.List<uint> result = new System.Collections.Generic.List<uint>();
			try
			{
				foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
				{
					if (nic.OperationalStatus == OperationalStatus.Down)
						continue;
					foreach (UnicastIPAddressInformation info in nic.GetIPProperties().UnicastAddresses)
					{
						uint value;
						if (ToUInt(info.Address, out value))
							result.Add(value);
					}
				}
			}
			catch (NetworkInformationException)
			{
			}
			return result;
		}
	}
}
