/*
 * Message whose payload is a raw block of firmware bytes, passed through unchanged in both
 * directions.
 */
using System.Collections.Generic;
using System.Linq;

namespace Libs.MelbeTra.Messages
{
    [CANMessageType(CANMessageType.FirmwareChunk)]
    public class MelbeTraFirmwareChunkMessage : MelbeTraMessage
    {
        public MelbeTraFirmwareChunkMessage() : base()
        {
            MessageType = CANMessageType.FirmwareChunk;
        }

        public byte[] Data { get; set; }

        public override void SetPropertiesFromBytes(List<byte> buffer)
        {
            Data = buffer.ToArray();
        }

        protected override List<byte> ToBytes()
        {
            // ToList on a null Data throws, so Data must be set before ToFrame is called.
            return Data.ToList();
        }
    }
}
