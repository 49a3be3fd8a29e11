/*
 * Message layer over a CAN channel. Outgoing messages are given a transaction ID where needed and
 * are either sent directly or handed to the request manager. A background loop decodes received
 * frames, routes replies to pending requests and raises an event for other messages. With a null
 * CAN channel, no listener or request manager is created, and sends only run callbacks and
 * logging.
 */
using Libs.CAN;
using Libs.MelbeTra.Messages;
using Libs.PraxisLogger;
using MegaGuard.Global;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Libs.MelbeTra
{
    public class MelbeTraChannel : IMelbeTraChannel
    {
        public event MelbeTraReceivedMessage MelbeTraReceivedMessageEvent;

        private TransactionIDManager transactionIDManager;
        private ICANChannel canChannel;
        private IPraxisLogger praxisLogger;
        private MelbeTraRequestManager requestManager;

        public MelbeTraChannel(ICANChannel canChannel, IPraxisLogger praxisLogger)
        {
            this.praxisLogger = praxisLogger;
            this.canChannel = canChannel;
            transactionIDManager = new TransactionIDManager();

            if (canChannel != null)
            {
                requestManager = new MelbeTraRequestManager(canChannel);
                Task.Run(() => { StartListen(); });
            }
        }

        public void TransmitAsync(MelbeTraMessage message, MelbeTraRequestCompleted callback = null, int timeout = int.MaxValue)
        {
            // Se o tipo de mensagem for IO_POINTDATA_SAFE, devemos setar o ID da transação nos parametros.
            if (message is MelbeTraIOPointDataSafeMessage)
            {
                // Safe IO point messages, including the IOPointData subclass, get the board's next
                // transaction ID, which is the key that replies are matched on.
                message.Parameters = transactionIDManager.GetNext(message.BoardPosition);
            }

            if (message.IsRequest && requestManager != null)
            {
                requestManager.SendRequest(message, callback, timeout);
                praxisLogger.Debug(message.ToString());
                return;
            }

            // Messages that are not requests are sent once without tracking, and the callback
            // receives null instead of a request.
            canChannel?.Transmit(message.ToFrame());
            if (callback != null)
            {
                callback(null);
            }

            praxisLogger.Debug(message.ToString());
        }

        public object Transmit(MelbeTraMessage message, int timeout = int.MaxValue)
        {
            AutoResetEvent waitFinishedEvent = new AutoResetEvent(false);

            // Se o tipo de mensagem for IO_POINTDATA_SAFE, devemos setar o ID da transação nos parametros.
            if (message is MelbeTraIOPointDataSafeMessage)
            {
                message.Parameters = transactionIDManager.GetNext(message.BoardPosition);
            }

            if (message.IsRequest && requestManager != null)
            {
                MelbeTraRequest result = null;
                requestManager.SendRequest(message, (sender =>
                {
                    result = sender;

                    waitFinishedEvent.Set();
                }), timeout: timeout);
                // Blocks the caller until the request completes. This wait has no limit of its own
                // and relies on the request ending by reply, timeout, cancel or bus-off.
                waitFinishedEvent.WaitOne();

                return result;
            }

            // Requests return the completed MelbeTraRequest. Other messages return the channel's
            // transmit result, or null without a channel.
            return canChannel?.Transmit(message.ToFrame());
        }

        public void CancelRequests(int boardNr)
        {
            requestManager?.CancelRequests(boardNr);
        }

        private void StartListen()
        {
            while (true)
            {
                Frame receivedFrame = null;
                canChannel.Receive(out receivedFrame);

                if (receivedFrame != null)
                {
                    MelbeTraMessage receivedMessage;
                    try
                    {
                        // Frames that fail to decode are logged and skipped.
                        receivedMessage = MelbeTraMessage.FromCANFrame(receivedFrame);
                    }
                    catch (Exception ex)
                    {
                        praxisLogger.Debug(ex.Message);
                        continue;
                    }

                    // Faz com que exista somente 8 placas na aplicação.
                    if (receivedMessage.BoardPosition >= 8)
                    {
                        continue;
                    }

                    // Replies go to the request manager. Every other message is raised through the
                    // event on this listener thread, so frames are not received while handlers
                    // run.
                    if (receivedMessage is MelbeTraReplyMessage)
                    {
                        requestManager.ReceivedReply(receivedMessage as MelbeTraReplyMessage);
                    }
                    else
                    {
                        MelbeTraReceivedMessageEvent?.Invoke(receivedMessage);
                    }
                }
            }
        }
    }
}
