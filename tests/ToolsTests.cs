/*
 * Tests the IpTools checks on addresses, CIDR ranges and ban entries, subnet matching, and
 * endpoint keys. It also checks that MemoryManager reuses freed blocks and that XmlIO round trips
 * an object through a file and through a stream.
 */
using System;
using System.IO;
using System.Net;
using Quaravel.Tools;
using Xunit;

namespace Quaravel.Tools.Tests
{
    public class IpToolsTests
    {
        [Fact]
        public void addressesAndSubnetsAreChecked()
        {
            Assert.True(IpTools.verifyIPAddress("192.168.1.20", out IPAddress ip));
            Assert.Equal(IPAddress.Parse("192.168.1.20"), ip);
            // 300 is outside the 0–255 range of an IPv4 octet, so the address is rejected.
            Assert.False(IpTools.verifyIPAddress("300.1.1.1", out ip));

            Assert.True(IpTools.verifyCIDRAddress("10.0.0.0/8", out ip, out int mask));
            Assert.Equal(8, mask);
            // A CIDR entry needs a "/mask" part, a mask no larger than 32, and an address that
            // parses.
            Assert.False(IpTools.verifyCIDRAddress("10.0.0.0", out ip, out mask));
            Assert.False(IpTools.verifyCIDRAddress("10.0.0.0/33", out ip, out mask));
            Assert.False(IpTools.verifyCIDRAddress("nowhere/8", out ip, out mask));

            // A ban entry may be a single address or a CIDR range.
            Assert.True(IpTools.verifyBanAddress("10.0.0.1"));
            Assert.True(IpTools.verifyBanAddress("10.0.0.0/24"));
            Assert.False(IpTools.verifyBanAddress("not an address"));
        }

        [Fact]
        public void addressMatchesOnlyItsSubnet()
        {
            IPAddress net = IPAddress.Parse("192.168.1.0");
            Assert.True(IpTools.matchIPToCIDR(net, 24, IPAddress.Parse("192.168.1.77")));
            Assert.False(IpTools.matchIPToCIDR(net, 24, IPAddress.Parse("192.168.2.77")));
            // An IPv6 address does not match an IPv4 network, even with mask 0, which would match
            // every IPv4 address.
            Assert.False(IpTools.matchIPToCIDR(net, 0, IPAddress.Parse("::1")));
        }

        [Fact]
        public void endpointKeyDiffersByPort()
        {
            IPAddress ip = IPAddress.Parse("10.1.2.3");
            // The port is part of the key, so two endpoints on the same address but different
            // ports get different values.
            Assert.NotEqual(IpTools.endpointToLong(new IPEndPoint(ip, 5000)), IpTools.endpointToLong(new IPEndPoint(ip, 5001)));
        }
    }

    public class MemoryManagerTests
    {
        [Fact]
        public void freedBlockIsHandedOutAgainForTheSameSize()
        {
            // A freed block is handed back by the next allocate of the same size. A request for a
            // different size, 1235, gets a different array.
            byte[] block = MemoryManager.allocate(1234);
            MemoryManager.free(block);
            Assert.Same(block, MemoryManager.allocate(1234));
            MemoryManager.free(block);
            Assert.NotSame(block, MemoryManager.allocate(1235));
        }
    }

    public class XmlIOTests
    {
        public class Settings
        {
            public string Name;
            public int Port;
        }

        [Fact]
        public void objectSurvivesAFileAndAStream()
        {
            Settings settings = new Settings { Name = "server", Port = 8123 };
            string file = Path.GetTempFileName();
            try
            {
                // The object is saved to a temporary file that is deleted in finally even if
                // loading fails.
                XmlIO<Settings>.save(file, settings);
                Assert.Equal(8123, XmlIO<Settings>.load(file).Port);
            }
            finally
            {
                File.Delete(file);
            }

            MemoryStream stream = new MemoryStream();
            XmlIO<Settings>.save(stream, settings);
            // The position is reset to 0 before loading, because save leaves the stream at its
            // end.
            stream.Position = 0;
            Assert.Equal("server", XmlIO<Settings>.load(stream).Name);
        }
    }
}
