/*
 * Life check message whose full form is a 32-bit IP address followed by a 16-bit port, 6 bytes in
 * all. Parsing also accepts a 1-byte form.
 */
using MegaGuard.Global;
using System.Collections.Generic;

namespace Libs.PraxisUDP.Messages
{
    [PraxisMessageTypeAttribute(PraxisMessageType.MG_ES_MT_LIFECHECK)]
    public class LifeCheckMessage : PraxisMessage
    {
        public LifeCheckMessage()
        {
            MessageID = PraxisMessageType.MG_ES_MT_LIFECHECK;
            // 4-byte address + 2-byte port = 6.
            Length = 6;
        }

        public uint IPAddress
        {
            get;
            set;
        }

        public ushort PortNumber
        {
            get;
            set;
        }

        #region Overrides
        public override void SetPropertiesFromBytes(List<byte> buffer)
        {
            //Lifecheck sent from IO Servers does not contain the IPAddress and Port
            if (buffer.Count == 1)
            {
                // The stray byte is discarded so nothing remains in the buffer, and IPAddress and
                // PortNumber keep their current values.
                buffer.Clear();
                return;
            }

            IPAddress = PraxisConverter.ToUInt32(buffer, false);
            PortNumber = PraxisConverter.ToUInt16(buffer, false);
        }

        public override byte[] ToBytes()
        {
            List<byte> bytes = new List<byte>();
            bytes.AddRange(PraxisConverter.ToBytes(IPAddress, false));
            bytes.AddRange(PraxisConverter.ToBytes(PortNumber, false));

            return bytes.ToArray();

        }
        #endregion
    }
}
