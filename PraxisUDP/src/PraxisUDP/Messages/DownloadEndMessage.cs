/*
 * Download end marker: it has no payload, so its length is zero.
 */
using MegaGuard.Global;

namespace Libs.PraxisUDP.Messages
{
    [PraxisMessageTypeAttribute(PraxisMessageType.MG_ES_MT_DOWNLOAD_END)]
    public class DownloadEndMessage : PraxisMessage
    {
        public DownloadEndMessage()
        {
            Length = 0;
            MessageID = PraxisMessageType.MG_ES_MT_DOWNLOAD_END;
        }
    }
}
