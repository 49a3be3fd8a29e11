/*
 * Fixed 7-byte header: a 16-bit transaction ID, protocol and length, then a 1-byte unit ID.
 * ToBytes and FromBytes pass true for every 16-bit field, so both directions use the same byte
 * order.
 */
using MegaGuard.Global;
using System.Collections.Generic;

namespace Libs.PraxisUDP.Messages
{
    public class MBAPHeader
    {
        /// <summary>
        /// 2 + 2 + 2 + 1 bytes.
        /// </summary>
        public const uint Size = 7;
        public ushort TransactionID
        {
            get;
            set;
        }

        public ushort Protocol
        {
            get;
            set;
        }

        public ushort Length
        {
            get;
            set;
        }

        public byte UnitID
        {
            get;
            set;
        }

        public byte[] ToBytes()
        {
            List<byte> bytes = new List<byte>();
            bytes.AddRange(TransactionID.ToBytes(true));
            bytes.AddRange(Protocol.ToBytes(true));
            bytes.AddRange(Length.ToBytes(true));
            bytes.Add(UnitID);

            return bytes.ToArray();
        }

        /// <summary>
        /// Each object-initializer entry runs in the order written and takes the next bytes from
        /// data, so the data list is consumed by 7 bytes.
        /// </summary>
        public static MBAPHeader FromBytes(List<byte> data)
        {
            return new MBAPHeader
            {
                TransactionID = data.ToUInt16(true),
                Protocol = data.ToUInt16(true),
                Length = data.ToUInt16(true),
                UnitID = data.ToByte()
            };
        }

    }
}
