/*
 * Date and time message whose 6-byte payload is a 16-bit date followed by a 32-bit time. Both
 * directions pass false to the converter, so they encode the fields the same way.
 */
using MegaGuard.Global;
using System.Collections.Generic;

namespace Libs.PraxisUDP.Messages
{
    [PraxisMessageTypeAttribute(PraxisMessageType.MG_ES_MT_DATETIME)]
    public class DateTimeMessage : PraxisMessage
    {
        public DateTimeMessage()
        {
            MessageID = PraxisMessageType.MG_ES_MT_DATETIME;
            // 2-byte date + 4-byte time = 6.
            Length = 6;
        }
        public ushort Date
        {
            get;
            set;
        }

        public uint Time
        {
            get;
            set;
        }

        #region Overrides
        /// <summary>
        /// Reads the date before the time, as ToBytes writes them.
        /// </summary>
        public override void SetPropertiesFromBytes(List<byte> buffer)
        {
            Date = PraxisConverter.ToUInt16(buffer, false);
            Time = PraxisConverter.ToUInt32(buffer, false);
        }

        public override byte[] ToBytes()
        {
            List<byte> bytes = new List<byte>();
            bytes.AddRange(PraxisConverter.ToBytes(Date, false));
            bytes.AddRange(PraxisConverter.ToBytes(Time, false));

            return bytes.ToArray();
        }
        #endregion
    }
}
