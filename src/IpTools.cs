using System;
using System.Net;

namespace Quaravel.Tools
{
    public sealed class IpTools
    {
        /// <summary>
        /// Checks if a text is a valid IP address
        /// </summary>
        /// <param name="str">Address</param>
        /// <param name="ipaddress">Output IP if valid</param>
        /// <returns>True if a valid IP</returns>
        public static bool verifyIPAddress(string str, out IPAddress ipaddress)
        {
            try
            {
                ipaddress = IPAddress.Parse(str);
                return true;
            }
            catch
            {
                ipaddress = null;
                return false;
            }
        }

        /// <summary>
        /// Checks if a text is a valid CIDR Address / Subnet
        /// </summary>
        /// <param name="cidr">CIDR Address</param>
        /// <param name="ipaddress">Output IP if valid</param>
        /// <param name="mask">Output Subnet Mask if valid</param>
        /// <returns>True if a valid CIDR address</returns>
        public static bool verifyCIDRAddress(string cidr, out IPAddress ipaddress, out int mask)
        {
            ipaddress = null;
            mask = 0;
            try
            {
                //Split address / subnet
                string[] parts = cidr.Split('/');

                //If there is not 2 parts the format is wrong
                if (parts.Length != 2) return false;

                //Both address and mask must parse
                if (!verifyIPAddress(parts[0], out ipaddress)) return false;
                if (!Int32.TryParse(parts[1], out mask)) return false;

                //Verify subnet range: 32 bits for IPv4, 128 for IPv6
                if (mask > ipaddress.GetAddressBytes().Length * 8 || mask < 0) return false;

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Checks if a text is a valid IP / Subnet address
        /// </summary>
        /// <param name="ip">IP / Subnet address</param>
        /// <returns>True if a valid IP or subnet address</returns>
        public static bool verifyBanAddress(string ip)
        {
            IPAddress ipaddress = null;
            int mask = 0;

            if (verifyCIDRAddress(ip, out ipaddress, out mask)) return true;
            if (verifyIPAddress(ip, out ipaddress)) return true;

            return false;
        }


        /// <summary>
        /// Gets a bit in the byte array
        /// </summary>
        /// <param name="bytes">Bytes</param>
        /// <param name="bitindex">Bit index</param>
        /// <returns>True if the bit is set</returns>
        public static bool getBit(byte[] bytes, int bitindex)
        {
            int index = bitindex / 8;
            bitindex %= 8;
            int value = 1 << (7 - bitindex);
            byte part = bytes[index];
            return (part & value) > 0;
        }

        /// <summary>
        /// Checks if an IP address is part of a subnet
        /// </summary>
        /// <param name="cidrIP">Subnet IP address</param>
        /// <param name="cidrMask">Subnet Mask</param>
        /// <param name="ipaddress">IP Address</param>
        /// <returns>True if the IP address is part of the subnet</returns>
        public static bool matchIPToCIDR(IPAddress cidrIP, int cidrMask, IPAddress ipaddress)
        {
            //If IP address matches exactly quic!
            if (cidrIP.Equals(ipaddress)) return true;

            //Get the bytes of the address
            byte[] caddr = cidrIP.GetAddressBytes();
            byte[] iaddr = ipaddress.GetAddressBytes();

            //If the length isn't the same meh
            if (caddr.Length != iaddr.Length) return false;

            //Loop through each bit
            for (int i = 0; i < caddr.Length * 8; i++)
            {
                //If we've looped past the subnet check break
                if (i >= cidrMask) break;

                //Check if the bit is the same in both addresses
                bool cidrbit = getBit(caddr, i);
                bool addrbit = getBit(iaddr, i);

                //If they are not the same its not in the subnet :(
                if (cidrbit != addrbit) return false;
            }

            //If we didn't find any non-matching bits we found a match!
            return true;
        }

        /// <summary>
        /// Encodes an endpoint as a 64bit unique instance
        /// </summary>
        /// <param name="ep">Endpoint</param>
        /// <returns>64bit value</returns>
        public static Int64 endpointToLong(IPEndPoint ep)
        {
            byte[] ipbytes = ep.Address.GetAddressBytes();
            Int64 ip = BitConverter.ToInt32(ipbytes, 0);
            return ip + ((Int64)ep.Port << 32);
        }
    }
}
