/*
 * Callback signature that delivers a parsed Praxis UDP datagram with its sender's address.
 */
using Libs.PraxisUDP.Messages;
using MegaGuard.Global;

public delegate void OnReceivedPraxisMessage(MGAddress sender, PraxisUDPMessage message);
