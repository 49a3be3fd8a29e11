/*
 * Retain-variable message whose payload is a 32-bit address, a 16-bit size, then the data bytes.
 * Assigning DataBytes keeps DataSize and Length in step with the array.
 */
using MegaGuard.Global;
using System.Collections.Generic;

namespace Libs.PraxisUDP.Messages
{
    [PraxisMessageTypeAttribute(PraxisMessageType.MG_ES_MT_PAL1131_RETAIN_VALUE)]
    public class Pal1131RetainVariableMessage : PraxisMessage
    {
        public Pal1131RetainVariableMessage()
        {
            MessageID = PraxisMessageType.MG_ES_MT_PAL1131_RETAIN_VALUE;
            // Minimum payload length; it is replaced as soon as DataBytes is assigned.
            Length = 10;
        }


        public uint Address
        {
            get;
            set;
        }

        public ushort DataSize
        {
            get;
            set;
        }

        private byte[] dataBytes;
        public byte[] DataBytes
        {
            get
            {
                return dataBytes;
            }
            set
            {
                // Assigning the same array reference again does not recompute anything.
                if(dataBytes == value)
                {
                    return;
                }
                dataBytes = value;
                DataSize = (ushort)dataBytes.Length;
                // Data + 4-byte address + 2-byte size; for example, 8 data bytes give DataSize 8
                // and Length 14.
                Length = (ushort)(this.dataBytes.Length + sizeof(uint) + sizeof(ushort));
            }
        }

        #region Overrides
        public override void SetPropertiesFromBytes(List<byte> buffer)
        {
            Address = PraxisConverter.ToUInt32(buffer, false);
            DataSize = PraxisConverter.ToUInt16(buffer, false);
            // The DataSize read from the wire sets the byte count. Assigning DataBytes then resets
            // DataSize from the array actually returned.
            DataBytes = PraxisConverter.ToByteArray(buffer, DataSize);
        }

        public override byte[] ToBytes()
        {
            List<byte> bytes = new List<byte>();
            bytes.AddRange(PraxisConverter.ToBytes(Address, false));
            bytes.AddRange(PraxisConverter.ToBytes(DataSize, false));
            bytes.AddRange(DataBytes);

            return bytes.ToArray();
        }
        #endregion
    }
}
