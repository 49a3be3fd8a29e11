/*
 * Message that carries a memory block with a 16-byte descriptor: offset, size, type CRC, PAL ID,
 * packet count and CRC. The block itself follows the descriptor. Setting MemBlock recomputes
 * Length. Parsing accepts a 1-byte form by discarding it.
 */
using MegaGuard.Global;
using System.Collections.Generic;
using System.Linq;

namespace Libs.PraxisUDP.Messages
{
    [PraxisMessageTypeAttribute(PraxisMessageType.MG_ES_MT_PAL1131XP2XPCOMM)]
    public class PAL1131XP2XPComm : PraxisMessage
    {
        public PAL1131XP2XPComm()
        {
            MessageID = PraxisMessageType.MG_ES_MT_PAL1131XP2XPCOMM;
            Length = 6;
        }


        public ushort DataOffset
        {
            get;
            set;
        }

        public ushort DataSize
        {
            get;
            set;
        }

        public uint DatatypeCRC
        {
            get;
            set;
        }

        public uint PAL_ID
        {
            get;
            set;
        }

        public ushort PacketCount
        {
            get;
            set;
        }

        public ushort CRC
        {
            get;
            set;
        }

        private byte[] memBlock;
        public byte[] MemBlock
        {
            get
            {
                return memBlock;
            }
            set
            {
                memBlock = value;
                // Descriptor is 2 + 2 + 4 + 4 + 2 + 2 = 16 bytes; for example, a 100-byte block
                // gives Length 116.
                Length = (ushort)(16 + memBlock.Length);
            }
        }

        /// <summary>
        /// This property and the ones after it are not part of the bytes written by ToBytes or read
        /// by SetPropertiesFromBytes.
        /// </summary>
        public uint MemAddr
        {
            get;
            set;
        }

        public ushort LastPacketCount
        {
            get;
            set;
        }

        public uint TXPriority
        {
            get;
            set;
        }

        public MGAddress MCGroup
        {
            get;
            set;
        }

        public uint SrcXP
        {
            get;
            set;
        }

        #region Overrides
        public override void SetPropertiesFromBytes(List<byte> buffer)
        {
            if(buffer.Count == 1)
            {
                // A lone byte is dropped, and every field keeps its current value.
                buffer.Clear();
                return;
            }
            DataOffset = PraxisConverter.ToUInt16(buffer);
            DataSize = PraxisConverter.ToUInt16(buffer);
            DatatypeCRC = PraxisConverter.ToUInt32(buffer);
            PAL_ID = PraxisConverter.ToUInt32(buffer);
            PacketCount = PraxisConverter.ToUInt16(buffer);
            CRC = PraxisConverter.ToUInt16(buffer);
            // DataSize, read just above, sets how many bytes form the block.
            MemBlock = PraxisConverter.ToByteArray(buffer, DataSize);
        }

        public override byte[] ToBytes()
        {
            List<byte> bytes = new List<byte>();
            bytes.AddRange(DataOffset.ToBytes());
            bytes.AddRange(DataSize.ToBytes());
            bytes.AddRange(DatatypeCRC.ToBytes());
            bytes.AddRange(PAL_ID.ToBytes());
            bytes.AddRange(PacketCount.ToBytes());
            bytes.AddRange(CRC.ToBytes());
            // DataSize is written as stored, so it must match MemBlock's length for the output to
            // parse back the same way.
            bytes.AddRange(MemBlock.ToArray());

            return bytes.ToArray();
        }
        #endregion
    }
}
