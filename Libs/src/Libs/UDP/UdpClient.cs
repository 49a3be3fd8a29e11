/*
 * UDP endpoint that binds either to a port the operating system picks or, in multicast mode, to
 * its own endpoint with address reuse, and then joins or leaves multicast groups on a chosen local
 * interface. SetupMulticast must be called before Connect, which reads the flag when binding;
 * SetBindIPAddress must be set before the group calls, which read it at that moment. IsConnected
 * only reports whether a socket exists.
 */
using System.Net;
using System.Net.Sockets;

namespace Libs.UDP
{
    public class UdpClient : UdpSocket
    {
        private IPAddress bindIPAddress = IPAddress.Any;
        private bool multicast;

        public UdpClient(IPEndPoint endpoint)
            : base(endpoint)
        {
        }

        public UdpClient(IPAddress address, int port)
            : this(new IPEndPoint(address, port))
        {
        }

        public UdpClient(string address, int port)
            : this(IPAddress.Parse(address), port)
        {
        }

        public bool IsConnected
        {
            get
            {
                return Socket != null;
            }
        }

        /// <summary>
        /// The local interface on which the client joins multicast groups.
        /// </summary>
        public void SetBindIPAddress(IPAddress address)
        {
            bindIPAddress = address;
        }

        /// <summary>
        /// With multicast, Connect reuses the address and binds to the endpoint, so as to receive a group's datagrams.
        /// </summary>
        public void SetupMulticast(bool enable)
        {
            multicast = enable;
        }

        public void Connect()
        {
            // Port 0 on any address lets the system choose a free local port.
            Bind(multicast ? Endpoint : new IPEndPoint(IPAddress.Any, 0), multicast);
            OnConnected();
        }

        public void Disconnect()
        {
            Socket socket = Socket;
            // Clearing Socket before closing makes a pending receive on the old socket return
            // without calling OnError or OnReceived; Disconnect needs a prior Connect, since a
            // null socket cannot be closed.
            Socket = null;
            socket.Close();
            OnDisconnected();
        }

        public void JoinMulticastGroup(string address)
        {
            JoinMulticastGroup(IPAddress.Parse(address));
        }

        public void JoinMulticastGroup(IPAddress address)
        {
            // Membership is set on the bound socket, so Connect must run first; the group is
            // joined on the interface given by bindIPAddress, by default any.
            Socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(address, bindIPAddress));
        }

        public void LeaveMulticastGroup(string address)
        {
            LeaveMulticastGroup(IPAddress.Parse(address));
        }

        public void LeaveMulticastGroup(IPAddress address)
        {
            Socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.DropMembership, new MulticastOption(address, bindIPAddress));
        }

        protected virtual void OnConnected()
        {
        }

        protected virtual void OnDisconnected()
        {
        }
    }
}
