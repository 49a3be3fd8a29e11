/*
 * Contract for a UDP client that sends Praxis messages, singly or as batches, to an MGAddress on a
 * port defaulting to 502. It raises events for received messages and socket errors, and joins or
 * leaves multicast groups given as a string or an IPAddress.
 */
using Libs.PraxisUDP.Messages;
using MegaGuard.Global;
using System.Collections.Generic;
using System.Net;

namespace Libs.PraxisUDP
{
    public interface IXPUdpClient
    {
        long Send(MGAddress address, PraxisMessage message, int port = 502);

        bool SendAsync(MGAddress address, PraxisMessage message, int port = 502);

        long Send(MGAddress address, IEnumerable<PraxisMessage> messages, int port = 502);

        bool SendAsync(MGAddress address, IEnumerable<PraxisMessage> messages, int port = 502);

        event OnReceivedPraxisMessage OnMessageReceived;

        event OnClientError OnClientError;

        void JoinMulticastGroup(string address, int port = 502);

        void JoinMulticastGroup(IPAddress address, int port = 502);

        void LeaveMulticastGroup(string address, int port = 502);

        void LeaveMulticastGroup(IPAddress address, int port = 502);
    }
}
