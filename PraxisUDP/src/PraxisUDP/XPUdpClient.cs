/*
 * Network endpoint for one XP. One server socket, bound to the address derived from the XP number,
 * sends all outgoing messages and receives unicast replies. Extra clients, one per port, receive
 * multicast traffic. Each outgoing message is wrapped in a UDP envelope that gets the next
 * transaction ID for its destination and this XP's number as unit ID. Every socket sends its
 * datagrams to the shared OnReceived, which parses them and raises OnMessageReceived with the
 * sender's address.
 */
using Libs.PraxisLogger;
using Libs.PraxisUDP.Messages;
using Libs.UDP;
using MegaGuard.Global;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Libs.PraxisUDP
{
    public class XPUdpClient : IXPUdpClient
    {
        /// <summary>
        /// Local address derived from the XP number; the server and the multicast clients bind to
        /// it.
        /// </summary>
        IPAddress ClientIPAddress;

        private const int UDP_PORT = 502;

        private TransactionIDManager tranIDManager;
        private byte xpNumber;

        public event OnReceivedPraxisMessage OnMessageReceived;
        public event OnClientError OnClientError;

        /// <summary>
        /// Multicast clients keyed by port; one client can join several groups.
        /// </summary>
        Dictionary<int, PraxisUdpClient> clients;
        PraxisUdpServer server;

        public XPUdpClient(byte xpNumber, int udpPort = UDP_PORT)
        {
            this.xpNumber = xpNumber;
            ClientIPAddress = ((MGAddress)xpNumber).MgAddressToIp();
            this.tranIDManager = new TransactionIDManager();
            this.clients = new Dictionary<int, PraxisUdpClient>();

            // Address reuse lets another socket, such as a multicast client on the same port, bind
            // too. Handlers are attached before Start so no early datagram or error is missed.
            server = new PraxisUdpServer(ClientIPAddress, udpPort);
            server.OptionReuseAddress = true;
            server.OnUdpError += (error) =>
            {
                OnClientError?.Invoke(error);
            };
            server.OnUdpReceived += OnReceived;
            server.Start();
        }

        public bool SendAsync(MGAddress address, PraxisMessage message, int port = UDP_PORT)
        {
            IPEndPoint UDPEndpoint = new IPEndPoint(address.MgAddressToIp(), port);
            PraxisUDPMessage pUdpMessage = PraxisUDPMessage.FromPraxisMessage(message);
            // IDs are counted per destination, so each target sees its own increasing sequence.
            pUdpMessage.TransactionID = tranIDManager.GetNext(address);
            pUdpMessage.UnitID = xpNumber;
            return server.SendAsync(UDPEndpoint, pUdpMessage.ToBytes());
        }


        public bool SendAsync(MGAddress address, IEnumerable<PraxisMessage> messages, int port = UDP_PORT)
        {
            IPEndPoint UDPEndpoint = new IPEndPoint(address.MgAddressToIp(), port);

            // The list can turn into several UDP messages. Sending stops at the first one the
            // server refuses and returns false. Earlier ones are already queued, and their
            // transaction IDs are used up.
            foreach (PraxisUDPMessage praxisMessage in PraxisUDPMessage.FromPraxisMessage(messages.ToList()))
            {
                praxisMessage.TransactionID = tranIDManager.GetNext(address);
                praxisMessage.UnitID = xpNumber;

                if (!server.SendAsync(UDPEndpoint, praxisMessage.ToBytes()))
                {
                    return false;
                }
            }
            return true;
        }

        public long Send(MGAddress address, IEnumerable<PraxisMessage> messages, int port = UDP_PORT)
        {
            IPEndPoint UDPEndpoint = new IPEndPoint(address.MgAddressToIp(), port);

            long totalBytesSent = 0;

            // Sends each message in turn without stopping early, and returns the sum of the byte
            // counts the server reports.
            foreach (PraxisUDPMessage pUdpMessage in PraxisUDPMessage.FromPraxisMessage(messages.ToList()))
            {
                pUdpMessage.TransactionID = tranIDManager.GetNext(address);
                pUdpMessage.UnitID = xpNumber;
                totalBytesSent += server.Send(UDPEndpoint, pUdpMessage.ToBytes());
            }

            return totalBytesSent;
        }



        public long Send(MGAddress address, PraxisMessage message, int port = UDP_PORT)
        {
            IPEndPoint UDPEndpoint = new IPEndPoint(address.MgAddressToIp(), port);

            PraxisUDPMessage pUdpMessage = PraxisUDPMessage.FromPraxisMessage(message);

            pUdpMessage.TransactionID = tranIDManager.GetNext(address);
            pUdpMessage.UnitID = xpNumber;

            return server.Send(UDPEndpoint, pUdpMessage.ToBytes());
        }

        public void JoinMulticastGroup(string address, int port = UDP_PORT)
        {
            // The first call for a port creates the client, binds it to this XP's address, wires
            // its events, enables multicast and connects it. Later calls only join another group.
            if (!clients.ContainsKey(port))
            {
                PraxisUdpClient newClient = new PraxisUdpClient(IPAddress.Any, port);
                clients.Add(port, newClient);
                newClient.SetBindIPAddress(ClientIPAddress);
                newClient.OnUdpError += (error) =>
                {
                    OnClientError?.Invoke(error);
                };
                newClient.OnUdpReceived += OnReceived;
                newClient.SetupMulticast(true);
                newClient.Connect();
            }

            clients[port].JoinMulticastGroup(address);
        }

        public void JoinMulticastGroup(IPAddress address, int port = UDP_PORT)
        {
            // Same steps as the string overload.
            if (!clients.ContainsKey(port))
            {
                PraxisUdpClient newClient = new PraxisUdpClient(IPAddress.Any, port);
                clients.Add(port, newClient);
                newClient.SetBindIPAddress(ClientIPAddress);
                newClient.OnUdpError += (error) =>
                {
                    OnClientError?.Invoke(error);
                };
                newClient.OnUdpReceived += OnReceived;
                newClient.SetupMulticast(true);
                newClient.Connect();
            }

            clients[port].JoinMulticastGroup(address);
        }

        public void LeaveMulticastGroup(string address, int port = UDP_PORT)
        {
            // Does nothing if no client exists for the port; the client stays connected after
            // leaving.
            if (clients.ContainsKey(port))
            {
                clients[port].LeaveMulticastGroup(address);
            }
        }

        public void LeaveMulticastGroup(IPAddress address, int port = UDP_PORT)
        {
            if (clients.ContainsKey(port))
            {
                clients[port].LeaveMulticastGroup(address);
            }
        }


        /// <summary>
        /// Shared receive handler for the server and every multicast client.
        /// </summary>
        protected void OnReceived(EndPoint endpoint, byte[] buffer, long offset, long size)
        {
            if (size <= 0)
            {
                return;
            }

            // Drops datagrams whose source address and port equal the server's own endpoint, such
            // as its own sends coming back.
            if ((endpoint as IPEndPoint).Address.Equals(server.Endpoint.Address) && (endpoint as IPEndPoint).Port == server.Endpoint.Port)
            {
                return;
            }
            
            // Copies the first size bytes into a list that the parser consumes.
            List<byte> bytes = buffer.Take((int)size).ToList();

            MGAddress sender = (endpoint as IPEndPoint).Address.IpToMGAddress();

            PraxisLogger.PraxisLogger.Instance.Debug($"Received: {sender} -> {(MGAddress)xpNumber}: {string.Join(", ", bytes)}");

            PraxisUDPMessage message = null;

            try
            {
                message = PraxisUDPMessage.FromBytes(bytes);
            }
            catch
            {
                PraxisLogger.PraxisLogger.Instance.Error($"Cannot parse message: {string.Join(", ", bytes)}");
                return;
            }

            if(message != null)
            {
                OnMessageReceived?.Invoke(sender, message);
            }
        }
    }
}
