/*
 * A CAN frame as ICANChannel carries it: a numeric identifier, its format and type, and the data
 * bytes.
 */
namespace Libs.CAN
{
    public enum FrameFormat
    {
        Identifier
    }

    public enum FrameType
    {
        Data
    }

    public enum CANStatus
    {
        OK,
        Error
    }

    public class Frame
    {
        public uint Id { get; set; }

        public FrameFormat Format { get; set; }

        public FrameType Type { get; set; }

        public byte[] Data { get; set; }
    }
}
