/*
 * Sends one instance of each listed PraxisMessage class through PraxisUDPMessage bytes and then
 * over loopback UDP between two XPUdpClient instances, comparing every public property after each
 * trip. Catalogue builds new instances on each call, so the expected values come from separate
 * objects and not from the ones sent.
 */
using Libs.PraxisUDP;
using Libs.PraxisUDP.Messages;
using MegaGuard.Global;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    public class MessageCatalogueTests
    {
        private static List<PraxisMessage> Catalogue()
        {
            return new List<PraxisMessage>()
            {
                new ChannelDataMessage() { ProcessorNumber = 1, BoardNumber = 2, ChannelNumber = 3, Value = -4, Status = 5, AckStatus = 6 },
                new ChannelAckStatusValueMessage() { SetType = 1, ProcessorNumber = 2, BoardNumber = 3, ChannelNumber = 4, Value = 5, Status = 6, AckStatus = 7 },
                new LifeCheckMessage() { IPAddress = 0x0100007F, PortNumber = 502 },
                new XPLifeCheckMessage() { LifeCheckCounter = 8 },
                new DateTimeMessage() { Date = 0x1234, Time = 0x56789ABC },
                new DownloadStartMessage(),
                new DownloadEndMessage(),
                new BootloaderCancelMessage(),
                new BootLoalderAckMessage() { AckStatus = 3 },
                new Pal1131RetainVariableMessage() { Address = 0x1000, DataBytes = new byte[] { 1, 2, 3 } },
                new PAL1131SymbolAliasMessage() { Address = 0x2000, Size = 2, Payload = new byte[] { 9, 8 } },
                new PAL1131XP2XPComm() { DataOffset = 1, DataSize = 3, DatatypeCRC = 2, PAL_ID = 3, PacketCount = 4, CRC = 5, MemBlock = new byte[] { 7, 7, 7 } },
                new PerformanceToIOServerMessage(),
            };
        }

        private static void AssertSameValues(PraxisMessage expected, PraxisMessage actual)
        {
            Assert.IsType(expected.GetType(), actual);
            foreach (var property in expected.GetType().GetProperties())
            {
                // Values are compared as objects; xUnit compares byte-array properties element by
                // element.
                Assert.Equal(property.GetValue(expected), property.GetValue(actual));
            }
        }

        [Fact]
        public void EveryMessageClassComesBackWithItsValues()
        {
            foreach (PraxisMessage message in Catalogue())
            {
                // Each message alone is wrapped, written, parsed back and expected as the single
                // message of a single group.
                PraxisUDPMessage read = PraxisUDPMessage.FromBytes(PraxisUDPMessage.FromPraxisMessage(message).ToBytes().ToList());

                AssertSameValues(message, Assert.Single(Assert.Single(read.PraxisMessageGroups).PraxisMessages));
            }

            MGNetwork.Prefix = "127.0.0";
            XPUdpClient xp1 = new XPUdpClient(1, 47301);
            XPUdpClient xp2 = new XPUdpClient(2, 47301);
            BlockingCollection<PraxisMessage> received = new BlockingCollection<PraxisMessage>();
            xp2.OnMessageReceived += (sender, message) => message.PraxisMessageGroups.SelectMany(g => g.PraxisMessages).ToList().ForEach(received.Add);

            // The whole list goes in one call and is expected to arrive in catalogue order, each
            // message within 5 seconds.
            xp1.Send((MGAddress)2, Catalogue(), 47301);

            foreach (PraxisMessage message in Catalogue())
            {
                PraxisMessage arrived;
                Assert.True(received.TryTake(out arrived, 5000));
                AssertSameValues(message, arrived);
            }
        }
    }
}
