/*
 * IO point data message with the same eight-byte layout and parsing as the safe variant, but with
 * the IOPointData type code.
 */
namespace Libs.MelbeTra.Messages
{
    [CANMessageType(CANMessageType.IOPointData)]
    public class MelbeTraIOPointDataMessage : MelbeTraIOPointDataSafeMessage
    {
        public MelbeTraIOPointDataMessage() : base()
        {
            MessageType = CANMessageType.IOPointData;
        }
    }
}
