/*
 * Channel acknowledgement message that exposes a nested set-channel record through flat byte and
 * int properties. Every property reads or writes straight into that record, and no copy is made.
 * ToBytes and SetPropertiesFromBytes use one fixed 10-byte layout: set type, processor, board and
 * channel number, a 4-byte value, then status and acknowledgement status.
 */
using MegaGuard.Global;
using System.Collections.Generic;

namespace Libs.PraxisUDP.Messages
{
    [PraxisMessageTypeAttribute(PraxisMessageType.MG_ES_MT_CHANNEL_ACK_STATUS_VALUE)]
    public class ChannelAckStatusValueMessage : PraxisMessage
    {
        /// <summary>
        /// Single backing store for every property below; Record returns this same instance.
        /// </summary>
        private MG_ES_SET_CHANNEL_RECORD record;

        public MG_ES_SET_CHANNEL_RECORD Record
        {
            get
            {
                return record;
            }
        }

        public ChannelAckStatusValueMessage()
        {
            // 4 single-byte ids + 4-byte value + 2 status bytes = 10, the size written by ToBytes.
            Length = 10;
            MessageID = PraxisMessageType.MG_ES_MT_CHANNEL_ACK_STATUS_VALUE;
            record = new MG_ES_SET_CHANNEL_RECORD();
            // Gives the record its nested channel record before any property accessor reaches
            // through it.
            record.mecrChannel = new MG_ES_CHANNEL_RECORD();
        }

        public byte SetType
        {
            get
            {
                return record.unChanSetType;
            }
            set
            {
                record.unChanSetType = value;
            }
        }

        public byte ProcessorNumber
        {
            get
            {
                return record.mecrChannel.ctChannel.nXProcNumber;
            }
            set
            {
                record.mecrChannel.ctChannel.nXProcNumber = value;
            }
        }

        public byte BoardNumber
        {
            get
            {
                return record.mecrChannel.ctChannel.nBoardNumber;
            }
            set
            {
                record.mecrChannel.ctChannel.nBoardNumber = value;
            }
        }

        public byte ChannelNumber
        {
            get
            {
                return record.mecrChannel.ctChannel.nChannelNumber;
            }
            set
            {
                record.mecrChannel.ctChannel.nChannelNumber = value;
            }
        }

        public int Value
        {
            get
            {
                return record.mecrChannel.lValue;
            }
            set
            {
                record.mecrChannel.lValue = value;
            }
        }

        public byte Status
        {
            get
            {
                return record.mecrChannel.unStatus;
            }
            set
            {
                record.mecrChannel.unStatus = value;
            }
        }

        public byte AckStatus
        {
            get
            {
                return record.mecrChannel.unAckStatus;
            }
            set
            {
                record.mecrChannel.unAckStatus = value;
            }
        }

        #region Overrides
        /// <summary>
        /// Reads fields in exactly the order ToBytes writes them, and passes Value the same false
        /// argument that ToBytes uses, so both directions agree on its byte form. Each call takes
        /// the next bytes from the buffer.
        /// </summary>
        public override void SetPropertiesFromBytes(List<byte> buffer)
        {
            SetType = PraxisConverter.ToByte(buffer);
            ProcessorNumber = PraxisConverter.ToByte(buffer);
            BoardNumber = PraxisConverter.ToByte(buffer);
            ChannelNumber = PraxisConverter.ToByte(buffer);
            Value = PraxisConverter.ToInt32(buffer, false);
            Status = PraxisConverter.ToByte(buffer);
            AckStatus = PraxisConverter.ToByte(buffer);
        }

        /// <summary>
        /// Writes only the 10-byte payload; the length and message ID are not written here.
        /// </summary>
        public override byte[] ToBytes()
        {
            List<byte> bytes = new List<byte>()
            {
                this.SetType,
                this.ProcessorNumber,
                this.BoardNumber,
                this.ChannelNumber,
            };
            bytes.AddRange(this.Value.ToBytes(false));
            bytes.Add(this.Status);
            bytes.Add(this.AckStatus);

            return bytes.ToArray();
        }
        #endregion
    }
}
