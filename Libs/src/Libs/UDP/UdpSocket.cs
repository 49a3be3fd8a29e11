/*
 * Endpoint and socket shared by UdpServer and UdpClient, creation and binding of the socket, and
 * the receive of one datagram per ReceiveAsync call into a single buffer. Subclasses learn of each
 * result through OnReceived or OnError and must call ReceiveAsync again for the next datagram.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Libs.UDP
{
    /// <summary>
    /// What UdpServer and UdpClient share: the endpoint, the socket and the receive of one datagram.
    /// </summary>
    public abstract class UdpSocket
    {
        /// <summary>
        /// 65536 bytes hold any UDP datagram; the buffer is reused by every receive, so OnReceived
        /// has to use the bytes before the next receive is started.
        /// </summary>
        private byte[] receiveBuffer = new byte[65536];

        protected UdpSocket(IPEndPoint endpoint)
        {
            Endpoint = endpoint;
        }

        public IPEndPoint Endpoint { get; private set; }

        protected Socket Socket { get; set; }

        protected void Bind(IPEndPoint endpoint, bool reuseAddress)
        {
            Socket = new Socket(endpoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            // The reuse option has to be set before Bind to affect it.
            Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, reuseAddress);
            Socket.Bind(endpoint);
        }

        public void ReceiveAsync()
        {
            // The socket is captured so the continuation can tell whether it has since been
            // replaced or cleared.
            Socket socket = Socket;

            socket.ReceiveFromAsync(new ArraySegment<byte>(receiveBuffer), SocketFlags.None, new IPEndPoint(IPAddress.Any, 0)).ContinueWith(task =>
            {
                // A receive of a socket that was closed since ends here.
                if (socket != Socket)
                {
                    return;
                }

                if (task.IsFaulted)
                {
                    // After reporting the error, OnReceived still runs with size 0 and the own
                    // Endpoint as sender, so a subclass always gets one OnReceived per completed
                    // receive.
                    OnError(((SocketException)task.Exception.InnerException).SocketErrorCode);
                    OnReceived(Endpoint, receiveBuffer, 0, 0);
                    return;
                }

                OnReceived(task.Result.RemoteEndPoint, receiveBuffer, 0, task.Result.ReceivedBytes);
            });
        }

        protected virtual void OnReceived(EndPoint endpoint, byte[] buffer, long offset, long size)
        {
        }

        protected virtual void OnError(SocketError error)
        {
        }
    }
}
