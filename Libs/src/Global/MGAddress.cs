using System.Net;

namespace MegaGuard.Global
{
    /// <summary>
    /// One-byte address of a MegaGuard node: XP N has address N, host N of the XPs' network.
    /// </summary>
    public enum MGAddress : byte
    {
    }

    /// <summary>
    /// Maps between one-byte node addresses and IP addresses on the network named by Prefix.
    /// </summary>
    public static class MGNetwork
    {
        private static string prefix = "192.168.1";

        /// <summary>
        /// The first three bytes of the XPs' network, such as "192.168.1", or "127.0.0" on one machine.
        /// </summary>
        public static string Prefix
        {
            get
            {
                return prefix;
            }
            set
            {
                prefix = value;
            }
        }

        /// <summary>
        /// Appends the address as the last byte to Prefix; with the default prefix, address 5 gives
        /// 192.168.1.5.
        /// </summary>
        public static IPAddress MgAddressToIp(this MGAddress address)
        {
            return IPAddress.Parse($"{Prefix}.{(byte)address}");
        }

        public static MGAddress IpToMGAddress(this IPAddress address)
        {
            return (MGAddress)address.GetAddressBytes()[3];
        }
    }
}
