/*
 * Plain value records for channel data: a channel is named by processor, board and channel
 * numbers, a record adds value, status and acknowledgement status, and a set record adds a set
 * type.
 */
namespace MegaGuard.Global
{
    public struct MG_ES_CHANNEL
    {
        public byte nXProcNumber;
        public byte nBoardNumber;
        public byte nChannelNumber;
    }

    public struct MG_ES_CHANNEL_RECORD
    {
        public MG_ES_CHANNEL ctChannel;
        public int lValue;
        public byte unStatus;
        public byte unAckStatus;
    }

    public struct MG_ES_SET_CHANNEL_RECORD
    {
        public byte unChanSetType;
        public MG_ES_CHANNEL_RECORD mecrChannel;
    }

    public struct MG_ES_PAL1131R_SYMBOL_RECORDDATA
    {
        public uint address;
        public ushort size;
    }

    public struct PERFORMANCE_TO_IOSERVER
    {
    }
}
