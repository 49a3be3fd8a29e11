/*
 * UDP client that keeps one receive pending at all times and passes received data and socket
 * errors on through its events. After connecting, and again after each datagram, it starts the
 * next receive. On disconnect it waits one second and reconnects, unless DisconnectAndStop has set
 * the stop flag.
 */
using Libs.UDP;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UdpClient = Libs.UDP.UdpClient;

namespace Libs.PraxisUDP
{
    public class PraxisUdpClient : UdpClient
    {
        /// <summary>
        /// Set only by DisconnectAndStop; it stops OnDisconnected from reconnecting.
        /// </summary>
        private bool stop;

        public event OnUdpReceivedHandler OnUdpReceived;

        public event OnUdpErrorHandler OnUdpError;

        public event OnUdpSentHandler OnUdpSent;

        public PraxisUdpClient(IPEndPoint endpoint)
            : base(endpoint)
        {
        }

        public PraxisUdpClient(IPAddress address, int port)
            : base(address, port)
        {
        }

        public PraxisUdpClient(string address, int port)
            : base(address, port)
        {
        }

        #region Overrides
        protected override void OnConnected()
        {
            ReceiveAsync();
        }

        protected override void OnReceived(EndPoint endpoint, byte[] buffer, long offset, long size)
        {
            OnUdpReceived?.Invoke(endpoint, buffer, offset, size);

            // The next receive starts only after the handler returns, so a slow handler delays
            // reading, and an exception from it leaves no receive pending.
            ReceiveAsync();
        }

        protected override void OnError(SocketError error)
        {
            OnUdpError?.Invoke(error);
        }

        protected override void OnDisconnected()
        {
            // Blocks the calling thread for one second before it tries to reconnect.
            Thread.Sleep(1000);
            if (!stop)
            {
                Connect();
            }
        }
        #endregion

        public void DisconnectAndStop()
        {
            // The flag must be set before Disconnect, or OnDisconnected would reconnect.
            stop = true;
            Disconnect();

            // Spins until the base reports the socket closed, so the method returns only after the
            // disconnect has finished.
            while (IsConnected)
            {
                Thread.Yield();
            }
        }
    }
}
