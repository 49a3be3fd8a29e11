/*
 * Packs Praxis messages that share one message ID into a group framed by a 16-bit length and a
 * 16-bit ID, and parses such groups back. A built group's Length counts the 4 header bytes plus
 * each added payload. The list builder fills a group up to a byte limit and removes the used
 * messages from the caller's list. That removal is what lets PraxisUDPMessage split a batch across
 * datagrams.
 */
using MegaGuard.Global;
using System.Collections.Generic;
using System.Linq;

namespace Libs.PraxisUDP.Messages
{
    public class PraxisMessageGroup
    {
        #region Constructors

        public PraxisMessageGroup(PraxisMessageType messageID)
        {
            Length = 4;
            PraxisMessages = new List<PraxisMessage>();
            MessageID = messageID;
        }

        public PraxisMessageGroup(PraxisMessage message)
        {
            Length = 4;
            MessageID = message.MessageID;
            PraxisMessages = new List<PraxisMessage>();
            AddMessage(message);
        }

        #endregion Constructors

        #region Properties

        public List<PraxisMessage> PraxisMessages { get; private set; }

        public ushort Length { get; protected set; }

        public PraxisMessageType MessageID { get; protected set; }

        #endregion Properties

        #region Methods

        public void AddMessage(PraxisMessage message)
        {
            // Messages with another ID are dropped silently, leaving Length and the list
            // unchanged.
            if (message.MessageID != this.MessageID)
            {
                return;
            }

            this.Length += message.Length;
            PraxisMessages.Add(message);
        }

        public byte[] ToBytes()
        {
            List<byte> Result = new List<byte>();

            Result.AddRange(PraxisConverter.ToBytes(this.Length, false));
            Result.AddRange(PraxisConverter.ToBytes((ushort)this.MessageID, false));

            foreach (var item in PraxisMessages)
            {
                Result.AddRange(item.ToBytes());
            }

            return Result.ToArray();
        }

        public static PraxisMessageGroup FromBytes(List<byte> buffer)
        {
            // The buffer is too short for a header, so the rest of it is discarded and the
            // caller's parse loop can end.
            if (buffer.Count < 4)
            {
                buffer.Clear();

                return null;
            }

            ushort length = PraxisConverter.ToUInt16(buffer, false);
            PraxisMessageType type = (PraxisMessageType)PraxisConverter.ToUInt16(buffer, false);

            // A length under 4, or a payload longer than what remains, drops everything left; e.g.
            // length 9 needs 5 bytes after the header.
            if (length < 4 || buffer.Count < length - 4)
            {
                buffer.Clear();

                return null;
            }

            List<byte> messageBuffer = PraxisConverter.ToByteArray(buffer, length - 4).ToList();

            PraxisMessageGroup Result = new PraxisMessageGroup(type);

            IEnumerable<PraxisMessage> messages = PraxisMessage.FromBytes(messageBuffer, type);

			// An empty parse yields null, which PraxisUDPMessage.FromBytes skips.
			if (messages == null || messages.Count() == 0)
			{
				return null;
			}

            // Length keeps the wire value rather than a sum of the parsed message lengths.
            Result.Length = length;
            Result.PraxisMessages = messages.ToList();

            return Result;
        }

        public static PraxisMessageGroup FromPraxisMessage(PraxisMessage message, int maxLength)
        {
            if (message == null)
            {
                return null;
            }

            PraxisMessageGroup Result = new PraxisMessageGroup(message.MessageID);

            // Returns null when the message plus the 4-byte header exceeds maxLength; e.g. a limit
            // of 100 and a 97-byte message gives 101.
            if (message.MessageID != Result.MessageID || Result.Length + message.Length > maxLength)
            {
                return null;
            }

            Result.AddMessage(message);

            return Result;
        }

        public static PraxisMessageGroup FromPraxisMessage(List<PraxisMessage> messageList, int maxLength)
        {
            if (messageList == null
                || messageList.Count == 0)
            {
                return null;
            }

            PraxisMessageGroup Result = new PraxisMessageGroup(messageList.First().MessageID);
            int usedMessageCount = 0;

            // Takes the leading run of messages that share the first message's ID while the group
            // still fits; IDs A, A, B yield a group of both A messages.
            foreach (var item in messageList)
            {
                if (item.MessageID != Result.MessageID
                    || Result.Length + item.Length > maxLength)
                {
                    break;
                }

                Result.AddMessage(item);
                usedMessageCount++;
            }

            // When no message was used, the list is left intact and null is returned.
            messageList.RemoveRange(0, usedMessageCount);

            return usedMessageCount > 0 ? Result : null;
        }

        #endregion Methods
    }
}
