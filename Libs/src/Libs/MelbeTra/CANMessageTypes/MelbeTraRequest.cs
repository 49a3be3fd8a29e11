/*
 * Tracks one outstanding request. Start transmits the message on a pool task and then waits on an
 * auto-reset event until ReceivedReply or Cancel signals it or Timeout milliseconds pass. It then
 * sets Status to the reason and raises the completion callback.
 */
using Libs.CAN;
using System.Threading;
using System.Threading.Tasks;

namespace Libs.MelbeTra.Messages
{
    public class MelbeTraRequest
    {
        public event MelbeTraRequestCompleted RequestCompletedEvent;

        public MelbeTraMessage RequestMessage { get; private set; }
        public MelbeTraReplyMessage Reply { get; private set; }
        public int Timeout { get; private set; }
        public CompleteReason Status;

        private ICANChannel canChannel;
        private AutoResetEvent waitReplyTimeout = new AutoResetEvent(false);

        public MelbeTraRequest(ICANChannel canChannel, MelbeTraMessage message, MelbeTraRequestCompleted callback = null, int timeout = int.MaxValue)
        {
            // Marking the message as a request sets WantReply and clears IsReply in the
            // transmitted identifier.
            message.IsRequest = true;
            RequestMessage = message;
            Timeout = timeout;
            Status = CompleteReason.NONE;
            RequestCompletedEvent = callback;

            this.canChannel = canChannel;
        }

        public void ReceivedReply(MelbeTraReplyMessage reply)
        {
            Reply = reply;
            waitReplyTimeout.Set();
        }

        public void Start()
        {
            Task.Run(() =>
            {
                if (canChannel.Transmit(RequestMessage.ToFrame()) != CANStatus.OK)
                {
                    Status = CompleteReason.BUS_OFF;

                    RequestCompletedEvent?.Invoke(this);

                    return;
                }

                // The event stays signalled if a reply or cancel arrives before the wait starts,
                // so that case is not lost.
                if (waitReplyTimeout.WaitOne(Timeout))
                {
                    // Cancel sets its status before signalling, so a cancelled wait keeps
                    // CANCEL_REQUEST_AFTER_SENT_TO_BUS instead of RECEIVED_REPLY.
                    if (Status == CompleteReason.NONE)
                    {
                        Status = CompleteReason.RECEIVED_REPLY;
                    }
                }
                else
                {
                    Status = CompleteReason.ACK_TIMEOUT;
                }


                RequestCompletedEvent?.Invoke(this);
            });
        }

        public void Cancel()
        {
            Status = CompleteReason.CANCEL_REQUEST_AFTER_SENT_TO_BUS;
            waitReplyTimeout.Set();
        }
    }
}
