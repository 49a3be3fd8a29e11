/*
 * Channel data message that maps a channel record onto flat properties and a 9-byte layout:
 * processor, board and channel number, a 4-byte value, status and acknowledgement status. Parsing
 * accepts a short form that holds only the processor number.
 */
using MegaGuard.Global;
using System.Collections.Generic;

namespace Libs.PraxisUDP.Messages
{
    [PraxisMessageTypeAttribute(PraxisMessageType.MG_ES_MT_CHANNELDATA)]
    public class ChannelDataMessage : PraxisMessage
    {
        /// <summary>
        /// Backing store for every property; Record exposes the same instance.
        /// </summary>
        private MG_ES_CHANNEL_RECORD record;

        public MG_ES_CHANNEL_RECORD Record
        {
            get
            {
                return record;
            }
        }

        public ChannelDataMessage()
        {
            // 3 id bytes + 4-byte value + 2 status bytes = 9.
            Length = 9;
            MessageID = PraxisMessageType.MG_ES_MT_CHANNELDATA;
            record = new MG_ES_CHANNEL_RECORD();
        }

        public byte ProcessorNumber
        {
            get
            {
                return record.ctChannel.nXProcNumber;
            }
            set
            {
                record.ctChannel.nXProcNumber = value;
            }
        }

        public byte BoardNumber
        {
            get
            {
                return record.ctChannel.nBoardNumber;
            }
            set
            {
                record.ctChannel.nBoardNumber = value;
            }
        }

        public byte ChannelNumber
        {
            get
            {
                return record.ctChannel.nChannelNumber;
            }
            set
            {
                record.ctChannel.nChannelNumber = value;
            }
        }

        public int Value
        {
            get
            {
                return record.lValue;
            }
            set
            {
                record.lValue = value;
            }
        }

        public byte Status
        {
            get
            {
                return record.unStatus;
            }
            set
            {
                record.unStatus = value;
            }
        }

        public byte AckStatus
        {
            get
            {
                return record.unAckStatus;
            }
            set
            {
                record.unAckStatus = value;
            }
        }


        #region Overrides
        /// <summary>
        /// The base class reads first, then the fields follow in ToBytes order. If the buffer is
        /// empty after the processor number, the method returns and every other field keeps its
        /// current value, which is its default on a new message.
        /// </summary>
        public override void SetPropertiesFromBytes(List<byte> buffer)
        {
            base.SetPropertiesFromBytes(buffer);
            ProcessorNumber = PraxisConverter.ToByte(buffer);
            if (buffer.Count == 0)
            {
                return;
            }
            BoardNumber = PraxisConverter.ToByte(buffer);
            ChannelNumber = PraxisConverter.ToByte(buffer);
            Value = PraxisConverter.ToInt32(buffer, false);
            Status = PraxisConverter.ToByte(buffer);
            AckStatus = PraxisConverter.ToByte(buffer);
        }

        /// <summary>
        /// Produces 9 bytes, in the order SetPropertiesFromBytes expects.
        /// </summary>
        public override byte[] ToBytes()
        {
            List<byte> bytes = new List<byte>()
            {
                this.ProcessorNumber,
                this.BoardNumber,
                this.ChannelNumber
            };
            bytes.AddRange(this.Value.ToBytes(false));
            bytes.Add(this.Status);
            bytes.Add(this.AckStatus);

            return bytes.ToArray();
        }
        #endregion
    }
}
