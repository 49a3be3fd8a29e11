/*
 * Download start marker: it has no payload, so its length is zero.
 */
using MegaGuard.Global;

namespace Libs.PraxisUDP.Messages
{
    [PraxisMessageTypeAttribute(PraxisMessageType.MG_ES_MT_DOWNLOAD_START)]
    public class DownloadStartMessage : PraxisMessage
    {
        public DownloadStartMessage()
        {
            MessageID = PraxisMessageType.MG_ES_MT_DOWNLOAD_START;
            Length = 0;
        }
    }
}
