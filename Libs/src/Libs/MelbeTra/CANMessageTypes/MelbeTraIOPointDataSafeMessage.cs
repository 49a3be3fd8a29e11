/*
 * Safe IO point data message, eight bytes in this order: a 32-bit Value, a 16-bit ParameterID
 * packed from three bit fields, and a 16-bit point Number.
 */
using MegaGuard.Global;
using System.Collections.Generic;

namespace Libs.MelbeTra.Messages
{
    [CANMessageType(CANMessageType.IOPointDataSafe)]
    public class MelbeTraIOPointDataSafeMessage : MelbeTraMessage
    {
        public uint Value { get; set; }

        public ushort ParameterID
        {
            get
            {
                // Bit 0 is Alarm, bits 1-14 are Spare and bit 15 is AlternateIOPointValue. For
                // example, 0x8005 splits into Alarm 1, Spare 2 and AlternateIOPointValue 1, and
                // packs back to 0x8005.
                return (ushort)(Alarm | (Spare << 1) | (AlternateIOPointValue << 15));
            }
            set
            {
                Alarm = (ushort)(value & 0x1);
                Spare = (ushort)((value >> 1) & 0x3fff);
                AlternateIOPointValue = (ushort)((value >> 15) & 0x1);
            }
        }
        public ushort Alarm { get; set; }
        public ushort Spare { get; set; }
        public ushort AlternateIOPointValue { get; set; }

        public ushort Number;

        public bool IsZeroPoint { get { return Number == 0; } }

        public MelbeTraIOPointDataSafeMessage() : base()
        {
            MessageType = CANMessageType.IOPointDataSafe;
        }

        public override void SetPropertiesFromBytes(List<byte> buffer)
        {
            // Any payload other than 4 + 2 + 2 = 8 bytes is ignored, and every field keeps its
            // default. Two-byte frames of this type are decoded as replies instead.
            if (buffer.Count != 8)
            {
                return;
            }

            Value = buffer.ToUInt32(false);
            ParameterID = buffer.ToUInt16(false);
            Number = buffer.ToUInt16(false);
        }

        protected override List<byte> ToBytes()
        {
            var buffer = new List<byte>();
            buffer.AddRange(Value.ToBytes(false));
            buffer.AddRange(ParameterID.ToBytes(false));
            buffer.AddRange(Number.ToBytes(false));

            return buffer;
        }

        public override string ToString()
        {
            return base.ToString() + string.Format(" ParameterID: {0}, Value: {1}, Number: {2}", ParameterID.ToString("00000"), Value.ToString("000000"), Number);
        }
    }
}
