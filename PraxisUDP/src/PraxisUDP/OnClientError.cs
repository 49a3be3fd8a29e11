/*
 * Callback signature that reports a socket error code from the client.
 */
using System.Net.Sockets;

public delegate void OnClientError(SocketError error);
