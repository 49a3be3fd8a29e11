/*
 * Performance message with a fixed length of 939, whose ToBytes always returns 939 zero bytes.
 */
using MegaGuard.Global;

namespace Libs.PraxisUDP.Messages
{
    [PraxisMessageTypeAttribute(PraxisMessageType.MG_ES_MT_XPROC_PERFORMANCE)]
    public class PerformanceToIOServerMessage : PraxisMessage
    {
        private PERFORMANCE_TO_IOSERVER record;

        public PerformanceToIOServerMessage()
        {
            MessageID = PraxisMessageType.MG_ES_MT_XPROC_PERFORMANCE;
            Length = 939;
            record = new PERFORMANCE_TO_IOSERVER();
        }

        public override byte[] ToBytes()
        {
            return new byte[939];
        }
    }
}
