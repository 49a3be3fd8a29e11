/*
 * Codes written into the frame identifier: direction as a single bit, and message type as a byte
 * of which decoding reads only four bits.
 */
namespace Libs.MelbeTra
{
    public enum CANMessageDirection : byte
    {
        FromControlProcessor = 0,
        FromIOBoard = 1
    }

    public enum CANMessageType : byte
    {
        KeepAlive = 0x00,
        BinaryVersionNumber = 0x02,
        FirmwareChunk = 0x03,
        StartBootloader = 0x04,
        ResetIOBoard = 0x05,
        IOPointData = 0x01,
        IOPointDataSafe = 0x06,
        ReplyMessage = 0xEF,
    }
}
