namespace Libs.CAN
{
    /// <summary>
    /// StartListen ignores the status from Receive and only checks whether the frame is null.
    /// </summary>
    public interface ICANChannel
    {
        CANStatus Transmit(Frame frame);

        /// <summary>
        /// Waits for the next frame on the channel.
        /// </summary>
        CANStatus Receive(out Frame frame);
    }
}
