/*
 * Exercises XPUdpClient over loopback with MGNetwork.Prefix set to 127.0.0 before each test, so XP
 * number N is host 127.0.0.N. Each test uses its own ports so clients from different tests do not
 * receive one another's datagrams. Listen queues every received message with its sender's address;
 * Next waits on that queue and returns null on timeout, which tests use to check that nothing
 * arrived. PlainSocket binds a bare UDP socket on a given loopback address to play a node such as
 * address 3.
 */
using Libs.PraxisUDP;
using Libs.PraxisUDP.Messages;
using MegaGuard.Global;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    public class XPUdpClientTests
    {
        public XPUdpClientTests()
        {
            MGNetwork.Prefix = "127.0.0";
        }

        private static BlockingCollection<Tuple<MGAddress, PraxisUDPMessage>> Listen(XPUdpClient xp)
        {
            BlockingCollection<Tuple<MGAddress, PraxisUDPMessage>> received = new BlockingCollection<Tuple<MGAddress, PraxisUDPMessage>>();
            xp.OnMessageReceived += (sender, message) => received.Add(Tuple.Create(sender, message));
            return received;
        }

        private static Tuple<MGAddress, PraxisUDPMessage> Next(BlockingCollection<Tuple<MGAddress, PraxisUDPMessage>> received, int timeout = 5000)
        {
            Tuple<MGAddress, PraxisUDPMessage> item;
            received.TryTake(out item, timeout);
            return item;
        }

        private static Socket PlainSocket(string address)
        {
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Bind(new IPEndPoint(IPAddress.Parse(address), 0));
            return socket;
        }

        [Fact]
        public void SendOneMessageToAnotherXP()
        {
            XPUdpClient xp1 = new XPUdpClient(1, 47101);
            XPUdpClient xp2 = new XPUdpClient(2, 47101);
            var received = Listen(xp2);

            // A datagram with one ChannelDataMessage is 20 bytes, as laid out in PackingTests.
            Assert.Equal(20, xp1.Send((MGAddress)2, new ChannelDataMessage() { ChannelNumber = 3, Value = -5 }, 47101));
            Assert.True(xp1.SendAsync((MGAddress)2, new XPLifeCheckMessage() { LifeCheckCounter = 9 }, 47101));

            var first = Next(received);
            Assert.Equal((MGAddress)1, first.Item1);
            Assert.Equal(1, first.Item2.UnitID);
            // The sender's address comes from its IP and UnitID from its number; TransactionID
            // counts sends from 0, so the SendAsync that follows is expected to carry 1.
            Assert.Equal(0, first.Item2.TransactionID);
            ChannelDataMessage channelData = Assert.IsType<ChannelDataMessage>(Assert.Single(Assert.Single(first.Item2.PraxisMessageGroups).PraxisMessages));
            Assert.Equal(3, channelData.ChannelNumber);
            Assert.Equal(-5, channelData.Value);

            var second = Next(received);
            Assert.Equal(1, second.Item2.TransactionID);
            Assert.Equal(9, Assert.IsType<XPLifeCheckMessage>(second.Item2.PraxisMessageGroups[0].PraxisMessages[0]).LifeCheckCounter);
        }

        [Fact]
        public void SendListSplitsIntoDatagramsInOrder()
        {
            XPUdpClient xp1 = new XPUdpClient(1, 47102);
            XPUdpClient xp2 = new XPUdpClient(2, 47102);
            var received = Listen(xp2);
            List<PraxisMessage> messages = Enumerable.Range(0, 400).Select(i => (PraxisMessage)new ChannelDataMessage() { Value = i }).ToList();

            // Each record takes 9 bytes, so the total with headers must exceed 400 * 9.
            Assert.True(xp1.Send((MGAddress)2, messages, 47102) > 400 * 9);
            Assert.True(xp1.SendAsync((MGAddress)2, messages, 47102));

            // The first round reads what Send delivered and the second what SendAsync delivered;
            // both must split into several datagrams and keep the order 0 to 399.
            for (int round = 0; round < 2; round++)
            {
                List<int> values = new List<int>();
                int datagrams = 0;
                while (values.Count < 400)
                {
                    var item = Next(received);
                    Assert.True(item.Item2.PraxisLength <= PraxisUDPMessage.MAX_PRX_PAYLOAD - 5);
                    values.AddRange(item.Item2.PraxisMessageGroups.SelectMany(g => g.PraxisMessages).Cast<ChannelDataMessage>().Select(m => m.Value));
                    datagrams++;
                }
                Assert.Equal(Enumerable.Range(0, 400), values);
                Assert.True(datagrams > 1);
            }
        }

        [Fact]
        public void MessageLargerThanADatagramIsRefused()
        {
            XPUdpClient xp1 = new XPUdpClient(1, 47107);
            PraxisMessage large = new PAL1131XP2XPComm() { MemBlock = new byte[PraxisUDPMessage.MAX_PRX_PAYLOAD] };

            // A MemBlock as large as the whole payload limit cannot fit into one datagram, alone
            // or in a list.
            Assert.Throws<ArgumentException>(() => xp1.Send((MGAddress)2, large, 47107));
            Task<long> list = Task.Run(() => xp1.Send((MGAddress)2, new List<PraxisMessage>() { new XPLifeCheckMessage(), large }, 47107));
            // The list send runs on a task, so its exception comes wrapped in an
            // AggregateException.
            Assert.IsType<ArgumentException>(Assert.Throws<AggregateException>(() => list.Wait(5000)).InnerException);
        }

        [Fact]
        public void ReceiveIgnoresOwnDatagramsAndDropsWhatCannotBeParsed()
        {
            XPUdpClient xp1 = new XPUdpClient(1, 47103);
            XPUdpClient xp2 = new XPUdpClient(2, 47103);
            var received = Listen(xp1);
            StringWriter log = new StringWriter();
            TextWriter console = Console.Out;
            // The console is redirected to capture the error line that PraxisLogger writes.
            Console.SetOut(log);

            // A datagram to its own address is expected to be ignored.
            xp1.Send((MGAddress)1, new XPLifeCheckMessage(), 47103);
            using (Socket ioServer = PlainSocket("127.0.0.3"))
            {
                // A datagram from address 3 that is expected to fail parsing and only be logged.
                ioServer.SendTo(new byte[] { 0, 1, 0xFF, 0xFF, 0, 10, 3, 9, 0, 0x81, 0, 1, 2, 3, 4, 5 }, new IPEndPoint(IPAddress.Parse("127.0.0.1"), 47103));
            }
            xp2.Send((MGAddress)1, new XPLifeCheckMessage() { LifeCheckCounter = 4 }, 47103);

            var item = Next(received);
            // Restored before asserting, so the console is back even when an assertion fails.
            Console.SetOut(console);
            Assert.Equal((MGAddress)2, item.Item1);
            Assert.Contains("ERROR Cannot parse message", log.ToString());
            Assert.Null(Next(received, 300));
        }

        [Fact]
        public void MulticastGroupIsReceivedUntilLeft()
        {
            XPUdpClient xp2 = new XPUdpClient(2, 47104);
            var received = Listen(xp2);
            PraxisUDPMessage message = PraxisUDPMessage.FromPraxisMessage(new XPLifeCheckMessage() { LifeCheckCounter = 7 });

            using (Socket ioServer = PlainSocket("127.0.0.3"))
            {
                Action<string> send = group => ioServer.SendTo(message.ToBytes(), new IPEndPoint(IPAddress.Parse(group), 47105));

                // The group listens on port 47105, apart from the client's own port 47104, and the
                // sender is reported as address 3.
                xp2.JoinMulticastGroup("239.1.2.3", 47105);
                send("239.1.2.3");
                var item = Next(received);
                Assert.Equal((MGAddress)3, item.Item1);
                Assert.Equal(7, Assert.IsType<XPLifeCheckMessage>(item.Item2.PraxisMessageGroups[0].PraxisMessages[0]).LifeCheckCounter);

                xp2.LeaveMulticastGroup(IPAddress.Parse("239.1.2.3"), 47105);
                send("239.1.2.3");
                // After leaving, nothing may arrive within 300 ms; the next join and leave use the
                // other overloads.
                Assert.Null(Next(received, 300));

                xp2.JoinMulticastGroup(IPAddress.Parse("239.1.2.4"), 47105);
                send("239.1.2.4");
                Assert.NotNull(Next(received));

                xp2.LeaveMulticastGroup("239.1.2.4", 47105);
                send("239.1.2.4");
                Assert.Null(Next(received, 300));
            }
        }

        [Fact]
        public void SocketErrorsReachOnClientError()
        {
            XPUdpClient xp1 = new XPUdpClient(1, 47106);
            BlockingCollection<SocketError> errors = new BlockingCollection<SocketError>();
            xp1.OnClientError += error => errors.Add(error);

            // Port 0 is not a valid destination, so Send returns 0 and SendAsync false, and each
            // failure is expected on OnClientError, the first as InvalidArgument.
            Assert.Equal(0, xp1.Send((MGAddress)2, new XPLifeCheckMessage(), 0));
            Assert.False(xp1.SendAsync((MGAddress)2, new XPLifeCheckMessage(), 0));

            SocketError first, second;
            Assert.True(errors.TryTake(out first, 5000) && errors.TryTake(out second, 5000));
            Assert.Equal(SocketError.InvalidArgument, first);
        }
    }
}
