/*
 * Message carrying two 32-bit version numbers, bootloader first and firmware second, as an
 * eight-byte payload.
 */
using MegaGuard.Global;
using System.Collections.Generic;

namespace Libs.MelbeTra.Messages
{
    [CANMessageType(CANMessageType.BinaryVersionNumber)]
    public class MelbeTraBinaryVersionNumberMessage : MelbeTraMessage
    {
        public MelbeTraBinaryVersionNumberMessage() : base()
        {
            MessageType = CANMessageType.BinaryVersionNumber;
        }

        public uint IOBoardBootloaderVersionNumber { get; set; }
        public uint IOBoardFirmwareVersionNumber { get; set; }

        public override void SetPropertiesFromBytes(List<byte> buffer)
        {
            // Reads in the same order, and with the same false flag, that ToBytes writes, so a
            // round trip restores both values.
            IOBoardBootloaderVersionNumber = buffer.ToUInt32(false);
            IOBoardFirmwareVersionNumber = buffer.ToUInt32(false);
        }

        protected override List<byte> ToBytes()
        {
            var buffer = new List<byte>();
            buffer.AddRange(IOBoardBootloaderVersionNumber.ToBytes(false));
            buffer.AddRange(IOBoardFirmwareVersionNumber.ToBytes(false));

            return buffer;
        }
    }
}
