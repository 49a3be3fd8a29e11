/*
 * Keeps pending requests by board position and transaction ID, the message Parameters, so each
 * incoming reply can be routed to the request waiting for it. SendRequest wraps the caller's
 * callback so the entry is removed when the request completes. ReceivedReply looks up the matching
 * request and signals it, and CancelRequests signals every pending request for one board. A single
 * mutex guards the inner dictionaries.
 */
using Libs.CAN;
using System.Collections.Generic;
using System.Threading;

namespace Libs.MelbeTra.Messages
{
    public class MelbeTraRequestManager
    {
        // CAN Channel que será usado as mensagens.
        private ICANChannel canChannel;

        /// <summary>
        /// Dictionary de requests pendentes.
        /// 1ª key = board ID
        /// 2ª key = transaction ID
        /// </summary>
        private Dictionary<int, Dictionary<uint, MelbeTraRequest>> requests;

        private Mutex requestsMutex;

        public MelbeTraRequestManager(ICANChannel canChannel)
        {
            this.canChannel = canChannel;
            requests = new Dictionary<int, Dictionary<uint, MelbeTraRequest>>();
            requestsMutex = new Mutex();
        }

        /// <summary>
        /// Envia uma MelbeTraRequest e guarda-a no dictionary de requests.
        /// </summary>
        public void SendRequest(MelbeTraMessage message, MelbeTraRequestCompleted callback = null, int timeout = int.MaxValue)
        {
            if (!requests.ContainsKey(message.BoardPosition))
            {
                requests.Add(message.BoardPosition, new Dictionary<uint, MelbeTraRequest>());
            }

            // The wrapper removes the entry under the mutex before running the caller's callback,
            // so the same Parameters can be reused afterwards.
            var request = new MelbeTraRequest(canChannel, message, ((MelbeTraRequest sender) =>
            {
                requestsMutex.WaitOne();
                requests[sender.RequestMessage.BoardPosition].Remove(sender.RequestMessage.Parameters);
                requestsMutex.ReleaseMutex();
                callback?.Invoke(sender);
            }), timeout);

            requestsMutex.WaitOne();
            try
            {
                // Dictionary.Add throws if a request with the same Parameters is still pending for
                // that board.
                requests[message.BoardPosition].Add(message.Parameters, request);
            }
            finally
            {
                requestsMutex.ReleaseMutex();
            }
            // The request is started only after it is registered, so a quick completion still
            // finds its entry to remove.
            request.Start();
        }


        public void ReceivedReply(MelbeTraReplyMessage reply)
        {
            Dictionary<uint, MelbeTraRequest> boardRequests;
            MelbeTraRequest request = null;

            requestsMutex.WaitOne();
            try
            {
                if (requests.TryGetValue(reply.BoardPosition, out boardRequests))
                {
                    boardRequests.TryGetValue(reply.Parameters, out request);
                }
            }
            finally
            {
                requestsMutex.ReleaseMutex();
            }

            // The request is signalled outside the mutex. A reply with no matching request is
            // dropped.
            request?.ReceivedReply(reply);
        }

        public void CancelRequests(int boardNr)
        {
            if (!requests.ContainsKey(boardNr))
            {
                return;
            }

            requestsMutex.WaitOne();
            foreach (var request in requests[boardNr])
            {
                request.Value.Cancel();
            }
            requestsMutex.ReleaseMutex();
        }
    }
}
