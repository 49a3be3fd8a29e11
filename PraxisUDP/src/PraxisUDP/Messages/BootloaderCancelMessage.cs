/*
 * Bootloader cancel message with no payload: its length is zero and only the message ID identifies
 * it.
 */
using MegaGuard.Global;

namespace Libs.PraxisUDP.Messages
{
    [PraxisMessageTypeAttribute(PraxisMessageType.MG_ES_MT_BOOTLOADER_CANCEL)]
    public class BootloaderCancelMessage : PraxisMessage
    {
        public BootloaderCancelMessage()
        {
            Length = 0;
            MessageID = PraxisMessageType.MG_ES_MT_BOOTLOADER_CANCEL;
        }
    }
}
