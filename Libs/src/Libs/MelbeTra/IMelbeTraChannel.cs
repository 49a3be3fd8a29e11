/*
 * Contract for sending messages with or without waiting for the outcome, cancelling a board's
 * pending requests and receiving decoded messages, plus the delegates used for those
 * notifications.
 */
using Libs.MelbeTra.Messages;
using System;

namespace Libs.MelbeTra
{
    public interface IMelbeTraChannel
    {
        event MelbeTraReceivedMessage MelbeTraReceivedMessageEvent;
        void TransmitAsync(MelbeTraMessage message, MelbeTraRequestCompleted callback = null, int timeout = int.MaxValue);
        object Transmit(MelbeTraMessage message, int timeout = int.MaxValue);
        void CancelRequests(int boardNr);
    }

    public delegate void MelbeTraReceivedMessage(MelbeTraMessage receivedMessage);
    public delegate void MelbeTraRequestCompleted(MelbeTraRequest request);
}
