/*
 * Checks exact byte layouts: a ChannelDataMessage packed into a Praxis UDP datagram and read back,
 * and a MelbeTra message turned into a CAN frame and parsed back into the same field values.
 */
using Libs.MelbeTra;
using Libs.MelbeTra.Messages;
using Libs.PraxisUDP.Messages;
using System.Linq;
using Xunit;

namespace Tests
{
    public class PackingTests
    {
        [Fact]
        public void ChannelDataMessagePacksToMBAPFrameAndBack()
        {
            ChannelDataMessage message = new ChannelDataMessage() { ProcessorNumber = 1, BoardNumber = 2, ChannelNumber = 3, Value = 0x01020304, Status = 5, AckStatus = 6 };
            PraxisUDPMessage packed = PraxisUDPMessage.FromPraxisMessage(message);
            packed.TransactionID = 0x1234;
            packed.UnitID = 7;

            byte[] bytes = packed.ToBytes();

            // Transaction 0x1234 and protocol 0xFFFF are big-endian, and length 14 counts the unit
            // ID 7 and the 13 bytes after it; the record ends with processor 1, board 2, channel
            // 3, Value 0x01020304 as 4 3 2 1, then status 5 and ack status 6.
            Assert.Equal(new byte[] { 0x12, 0x34, 0xFF, 0xFF, 0x00, 14, 7, 13, 0, 0x81, 0, 1, 2, 3, 4, 3, 2, 1, 5, 6 }, bytes);

            PraxisUDPMessage read = PraxisUDPMessage.FromBytes(bytes.ToList());
            Assert.Equal(0x1234, read.TransactionID);
            Assert.Equal(0xFFFF, read.Protocol);
            Assert.Equal(7, read.UnitID);
            ChannelDataMessage back = Assert.IsType<ChannelDataMessage>(Assert.Single(Assert.Single(read.PraxisMessageGroups).PraxisMessages));
            Assert.Equal(message.Record, back.Record);
        }

        [Fact]
        public void MelbeTraMessageGoesToFrameAndBack()
        {
            MelbeTraIOPointDataSafeMessage message = new MelbeTraIOPointDataSafeMessage() { Parameters = 0x1234, BoardPosition = 5, Direction = CANMessageDirection.FromIOBoard, IsRequest = true, Value = 0xAABBCCDD, ParameterID = 0x8003, Number = 7 };

            Libs.CAN.Frame frame = message.ToFrame();

            // Low 16 bits 0x1234 are Parameters; 0x26 is type 6 plus 0x20 for the request flag;
            // 0x0D is board position 5 plus 0x08 for the FromIOBoard direction.
            Assert.Equal(0x0D261234u, frame.Id);
            // Value is little-endian, then ParameterID 0x8003 as 03 80 and Number 7 as 07 00.
            Assert.Equal(new byte[] { 0xDD, 0xCC, 0xBB, 0xAA, 0x03, 0x80, 7, 0 }, frame.Data);

            MelbeTraIOPointDataSafeMessage back = Assert.IsType<MelbeTraIOPointDataSafeMessage>(MelbeTraMessage.FromCANFrame(frame));
            Assert.Equal(new object[] { (ushort)0x1234, CANMessageType.IOPointDataSafe, true, false, (byte)5, CANMessageDirection.FromIOBoard, 0xAABBCCDDu, (ushort)0x8003, (ushort)7 },
                new object[] { back.Parameters, back.MessageType, back.IsRequest, back.IsReply, back.BoardPosition, back.Direction, back.Value, back.ParameterID, back.Number });
        }
    }
}
