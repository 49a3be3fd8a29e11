/*
 * Symbol alias message whose payload is a 32-bit address, a 16-bit size, then that many raw bytes.
 * Address and Size live in a record object, while the raw bytes are kept separately. Assigning
 * Payload recomputes Length.
 */
using System.Collections.Generic;
using System.Linq;
using MegaGuard.Global;

namespace Libs.PraxisUDP.Messages
{
    [PraxisMessageTypeAttribute(PraxisMessageType.MG_ES_MT_PAL1131R_SYMBOL)]
    public class PAL1131SymbolAliasMessage : PraxisMessage
    {
        const ushort MAX_PAYLOAD_SIZE = 1000;

        public PAL1131SymbolAliasMessage()
        {
            MessageID = PraxisMessageType.MG_ES_MT_PAL1131R_SYMBOL;
            record = new MG_ES_PAL1131R_SYMBOL_RECORDDATA();
        }

        public ushort Size
        {
            get
            {
                return record.size;
            }
            set
            {
                record.size = value;
            }
        }

        public uint Address
        {
            get
            {
                return record.address;
            }
            set
            {
                record.address = value;
            }
        }

        private byte[] payload;
        public byte[] Payload
        {
            get
            {
                return payload;
            }
            set
            {
                payload = value;
                // 4-byte address + 2-byte size + payload; for example, a 10-byte payload gives
                // Length 16. A null value throws here.
                Length = (ushort)(6 + payload.Length);
            }
        }

        private MG_ES_PAL1131R_SYMBOL_RECORDDATA record;

        public MG_ES_PAL1131R_SYMBOL_RECORDDATA Record
        {
            get
            {
                return record;
            }
        }

        #region Overrides
        /// <summary>
        /// After the base read, Size decides how many bytes become the Payload, and assigning
        /// Payload then updates Length.
        /// </summary>
        public override void SetPropertiesFromBytes(List<byte> buffer)
        {
            base.SetPropertiesFromBytes(buffer);

            this.Address = PraxisConverter.ToUInt32(buffer, false);
            this.Size = PraxisConverter.ToUInt16(buffer, false);
            this.Payload = PraxisConverter.ToByteArray(buffer, Size);
        }

        /// <summary>
        /// Size is written as stored, not taken from Payload, so a caller must keep Size equal to
        /// Payload.Length for the output to parse back the same way.
        /// </summary>
        public override byte[] ToBytes()
        {
            List<byte> bytes = new List<byte>();
            bytes.AddRange(Address.ToBytes());
            bytes.AddRange(Size.ToBytes());
            bytes.AddRange(Payload.ToArray());

            return bytes.ToArray();
        }
        #endregion
    }
}
