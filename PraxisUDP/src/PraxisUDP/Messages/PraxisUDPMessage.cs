/*
 * Models one Praxis UDP datagram: an MBAP header followed by message groups. FromBytes parses a
 * received datagram by reading the header, then pulling groups until the buffer is empty. The
 * FromPraxisMessage builders go the other way and add groups while the running payload stays
 * within MAX_PRX_PAYLOAD. They keep the header's Length equal to one plus the bytes of all groups.
 */
using MegaGuard.Global;
using System;
using System.Collections.Generic;

namespace Libs.PraxisUDP.Messages
{
    public class PraxisUDPMessage
    {
        #region Consts

        public const int MAX_PRX_PAYLOAD = 1471;

        #endregion

        #region Constructors

        protected PraxisUDPMessage()
        {
            MBAPHeader = new MBAPHeader();
            PraxisMessageGroups = new List<PraxisMessageGroup>();
        }

        #endregion Constructor

        #region Private Properties

        protected MBAPHeader MBAPHeader { get; set; }

        #endregion Private Properties

        #region Public Properties

        public ushort TransactionID { get { return this.MBAPHeader.TransactionID; } set { this.MBAPHeader.TransactionID = value; } }

        public ushort Protocol { get { return this.MBAPHeader.Protocol; } set { this.MBAPHeader.Protocol = value; } }

        public ushort Length { get { return this.MBAPHeader.Length; } set { this.MBAPHeader.Length = value; } }

        public byte UnitID { get { return this.MBAPHeader.UnitID; } set { this.MBAPHeader.UnitID = value; } }

        /// <summary>
        /// MBAP Length counts the unit ID byte as well as what follows it, so subtracting 1 gives
        /// the bytes taken by the groups.
        /// </summary>
        public ushort PraxisLength { get { return (ushort)(this.Length - 1); } }

        public List<PraxisMessageGroup> PraxisMessageGroups { get; private set; }

        #endregion

        #region Methods

        public byte[] ToBytes()
        {
            List<byte> Result = new List<byte>();

            Result.AddRange(this.MBAPHeader.ToBytes());

            foreach (var item in this.PraxisMessageGroups)
            {
                Result.AddRange(item.ToBytes());
            }

            return Result.ToArray();
        }

        public static PraxisUDPMessage FromBytes(List<byte> buffer)
        {
            PraxisUDPMessage Result = new PraxisUDPMessage();

            if (buffer.Count < MBAPHeader.Size)
            {
                return null;
            }

            Result.MBAPHeader = MBAPHeader.FromBytes(buffer);

            // The loop ends only once group parsing has emptied the buffer, including the clearing
            // done on malformed groups; groups that parse to null are skipped.
            while (buffer.Count != 0)
            {
                PraxisMessageGroup messageGroup = PraxisMessageGroup.FromBytes(buffer);

                if (messageGroup != null)
                {
                    Result.PraxisMessageGroups.Add(messageGroup);
                }
            }

            return Result;
        }

        public static PraxisUDPMessage FromPraxisMessage(PraxisMessage message)
        {
            PraxisUDPMessage Result = new PraxisUDPMessage();

            Result.Protocol = 0xffff;
            // Length starts at 1 for the unit ID byte, and each added group's Length is added
            // below.
            Result.Length = 1;
            Result.UnitID = 0x00;

            // The group limit shrinks by the payload already used; e.g. with nothing added
            // PraxisLength is 0, so the limit is 1471 - 5 - 0 = 1466 bytes.
            PraxisMessageGroup mg = PraxisMessageGroup.FromPraxisMessage(message, MAX_PRX_PAYLOAD - 5 - Result.PraxisLength);

            if (mg == null)
            {
                throw new ArgumentException("Message does not fit in a Praxis UDP message");
            }

            Result.PraxisMessageGroups.Add(mg);
            Result.Length += mg.Length;

            return Result;
        }

        public static IEnumerable<PraxisUDPMessage> FromPraxisMessage(List<PraxisMessage> messages)
        {
            List<PraxisUDPMessage> Result = new List<PraxisUDPMessage>();
            PraxisMessageGroup mg = null;

            while (messages.Count != 0)
            {
                PraxisUDPMessage prxUDP = new PraxisUDPMessage();

                prxUDP.Protocol = 0xffff;
                prxUDP.Length = 1;
                prxUDP.UnitID = 0x00;

                // Groups are pulled until the list is empty or the next message would not fit;
                // after a 100-byte group the limit drops from 1466 to 1366.
                while ((mg = PraxisMessageGroup.FromPraxisMessage(messages, MAX_PRX_PAYLOAD - 5 - prxUDP.PraxisLength)) != null)
                {
                    prxUDP.PraxisMessageGroups.Add(mg);
                    prxUDP.Length += mg.Length;
                }

                // A datagram with no groups means the first remaining message exceeds the limit;
                // throwing stops the outer loop from repeating forever on it.
                if (prxUDP.PraxisMessageGroups.Count == 0)
                {
                    throw new ArgumentException("Message does not fit in a Praxis UDP message");
                }

                Result.Add(prxUDP);
            }

            return Result;
        }

        #endregion Methods
    }
}
