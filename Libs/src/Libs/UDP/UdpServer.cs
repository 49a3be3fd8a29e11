/*
 * UDP endpoint that Start binds to its fixed endpoint, with address reuse if OptionReuseAddress is
 * set beforehand, and that sends datagrams to any endpoint, reporting socket failures through
 * OnError.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Libs.UDP
{
    public class UdpServer : UdpSocket
    {
        public UdpServer(IPEndPoint endpoint)
            : base(endpoint)
        {
        }

        public UdpServer(IPAddress address, int port)
            : this(new IPEndPoint(address, port))
        {
        }

        public UdpServer(string address, int port)
            : this(IPAddress.Parse(address), port)
        {
        }

        public bool OptionReuseAddress { get; set; }

        public void Start()
        {
            Bind(Endpoint, OptionReuseAddress);
            OnStarted();
        }

        public long Send(EndPoint endpoint, byte[] buffer)
        {
            try
            {
                // Returns the number of bytes sent; a SocketException is passed to OnError and
                // turns the result into 0, while other exceptions reach the caller.
                return Socket.SendTo(buffer, endpoint);
            }
            catch (SocketException ex)
            {
                OnError(ex.SocketErrorCode);
                return 0;
            }
        }

        public bool SendAsync(EndPoint endpoint, byte[] buffer)
        {
            Task<int> task = Socket.SendToAsync(new ArraySegment<byte>(buffer), SocketFlags.None, endpoint);
            task.ContinueWith(sent =>
            {
                OnError(((SocketException)sent.Exception.InnerException).SocketErrorCode);
            }, TaskContinuationOptions.OnlyOnFaulted);

            // False only if the send has already faulted by this check; a later failure still
            // reaches OnError through the continuation after true was returned.
            return !task.IsFaulted;
        }

        protected virtual void OnStarted()
        {
        }
    }
}
