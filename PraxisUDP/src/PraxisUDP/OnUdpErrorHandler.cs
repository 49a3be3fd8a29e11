/*
 * Handler signature that passes a SocketError to a UDP error subscriber.
 */
using System.Net.Sockets;

namespace Libs.PraxisUDP
{
    public delegate void OnUdpErrorHandler(SocketError error);
}
