/*
 * Handler signature that reports the endpoint a datagram went to and the bytes sent.
 */
using System.Net;

namespace Libs.PraxisUDP
{
    public delegate void OnUdpSentHandler(EndPoint endpoint, long sent);
}
