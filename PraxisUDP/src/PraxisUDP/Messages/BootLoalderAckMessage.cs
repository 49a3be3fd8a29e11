/*
 * Models the bootloader acknowledgement, which carries three unsigned 16-bit values on the wire:
 * length, message ID and acknowledgement status. ToBytes writes them in that order, and
 * SetPropertiesFromBytes reads them back in the same order, so the two must change together.
 */
using MegaGuard.Global;
using System.Collections.Generic;

namespace Libs.PraxisUDP.Messages
{
    [PraxisMessageTypeAttribute(PraxisMessageType.MG_ES_MT_BOOTLOADER_ACK)]
    public class BootLoalderAckMessage : PraxisMessage
    {
        public BootLoalderAckMessage()
        {
            MessageID = PraxisMessageType.MG_ES_MT_BOOTLOADER_ACK;
            AckStatus = 0;
            // Three 2-byte fields: 2 + 2 + 2 = 6.
            Length = 6;
        }


        public ushort AckStatus
        {
            get;
            set;
        }


        #region Overrides
        public override byte[] ToBytes()
        {
            List<byte> bytes = new List<byte>();

            bytes.AddRange(PraxisConverter.ToBytes(Length));
            bytes.AddRange(PraxisConverter.ToBytes((ushort)MessageID));
            bytes.AddRange(PraxisConverter.ToBytes(AckStatus));

            return bytes.ToArray();
        }

        /// <summary>
        /// Each converter call on the same list returns the next value, so the read order must
        /// match the write order in ToBytes.
        /// </summary>
        public override void SetPropertiesFromBytes(List<byte> buffer)
        {
            Length = PraxisConverter.ToUInt16(buffer);
            MessageID = (PraxisMessageType)PraxisConverter.ToUInt16(buffer);
            AckStatus = PraxisConverter.ToUInt16(buffer);
        }
        #endregion

    }
}
