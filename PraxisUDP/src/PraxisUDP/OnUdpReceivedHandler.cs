/*
 * Handler signature for received datagrams; offset and size locate the data within buffer.
 */
using System.Net;

namespace Libs.PraxisUDP
{
    public delegate void OnUdpReceivedHandler(EndPoint endpoint, byte[] buffer, long offset, long size);
}
