/*
 * Message telling a board to start its bootloader; its payload is empty and any received data is
 * ignored.
 */
using System.Collections.Generic;

namespace Libs.MelbeTra.Messages
{
    [CANMessageType(CANMessageType.StartBootloader)]
    public class MelbeTraStartBootloaderMessage : MelbeTraMessage
    {
        public MelbeTraStartBootloaderMessage() : base()
        {
            MessageType = CANMessageType.StartBootloader;
        }

        public override void SetPropertiesFromBytes(List<byte> buffer)
        {
        }

        protected override List<byte> ToBytes()
        {
            return new List<byte>();
        }
    }
}
