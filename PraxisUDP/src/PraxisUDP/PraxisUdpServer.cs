/*
 * UDP server that starts receiving when it starts and starts a new receive after each datagram. It
 * passes received data and socket errors on through its events.
 */
using Libs.UDP;
using System.Net;
using System.Net.Sockets;

namespace Libs.PraxisUDP
{
    public class PraxisUdpServer : UdpServer
    {
        public PraxisUdpServer(IPEndPoint endpoint)
            : base(endpoint)
        {
        }

        public PraxisUdpServer(IPAddress address, int port)
            : base(address, port)
        {
        }

        public PraxisUdpServer(string address, int port)
            : base(address, port)
        {
        }

        public event OnUdpReceivedHandler OnUdpReceived;

        public event OnUdpErrorHandler OnUdpError;

        public event OnUdpSentHandler OnUdpSent;

        protected override void OnStarted()
        {
            // Starts the first receive; every later one is started from OnReceived.
            ReceiveAsync();
        }

        protected override void OnReceived(EndPoint endpoint, byte[] buffer, long offset, long size)
        {
            OnUdpReceived?.Invoke(endpoint, buffer, offset, size);

            // The next receive starts after the handler returns, so an exception from the handler
            // leaves no receive pending.
            ReceiveAsync();
        }

        protected override void OnError(SocketError error)
        {
            OnUdpError?.Invoke(error);
        }

    }
}
