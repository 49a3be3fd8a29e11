/*
 * Runs two demos in turn. First, two UDP clients on this machine exchange messages, and XP 2
 * prints each one it receives. Then a MelbeTra channel and a board loop talk over one CAN bus
 * object. The board runs on a background task while the main thread sends one request and waits
 * for the reply.
 */
using Libs.CAN;
using Libs.MelbeTra;
using Libs.MelbeTra.Messages;
using Libs.PraxisLogger;
using Libs.PraxisUDP;
using Libs.PraxisUDP.Messages;
using MegaGuard.Global;
using Stubs;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Example
{
    public class Program
    {
        private const int Port = 5020;

        public static void Main()
        {
            // Two XPs on this machine: XP 1 at 127.0.0.1, XP 2 at 127.0.0.2.
            MGNetwork.Prefix = "127.0.0";
            XPUdpClient xp1 = new XPUdpClient(1, Port);
            XPUdpClient xp2 = new XPUdpClient(2, Port);
            // Messages arrive in groups, so the handler flattens all groups and prints each
            // message with its sender and transaction ID.
            xp2.OnMessageReceived += (sender, message) =>
            {
                foreach (PraxisMessage item in message.PraxisMessageGroups.SelectMany(group => group.PraxisMessages))
                {
                    Console.WriteLine($"XP 2 got from XP {(byte)sender}, transaction {message.TransactionID}: {Describe(item)}");
                }
            };

            // One call sends three ChannelDataMessages for channels 1 to 3, with values 100, 200
            // and 300.
            xp1.Send((MGAddress)2, Enumerable.Range(1, 3).Select(i => (PraxisMessage)new ChannelDataMessage() { ProcessorNumber = 1, BoardNumber = 2, ChannelNumber = (byte)i, Value = i * 100 }), Port);
            xp1.Send((MGAddress)2, new DateTimeMessage() { Date = 1211, Time = 120000 }, Port);
            // The pause gives XP 2's handler time to print before the CAN demo starts.
            Thread.Sleep(500);

            // One IO board on the stand-in CAN bus from stubs/.
            CANBus bus = new CANBus();
            // The board and the channel each attach separately to the same bus.
            ICANChannel board = bus.Attach();
            MelbeTraChannel channel = new MelbeTraChannel(bus.Attach(), PraxisLogger.Instance);
            channel.MelbeTraReceivedMessageEvent += message => Console.WriteLine($"{message.MessageType} from board {message.BoardPosition}: {message}");
            // Task.Run uses a background thread, so the endless board loop does not keep the
            // process alive after Main returns.
            Task.Run(() => PlayBoard(board));

            MelbeTraRequest request = (MelbeTraRequest)channel.Transmit(new MelbeTraIOPointDataSafeMessage() { BoardPosition = 1, IsRequest = true, Value = 42, Number = 1 }, 2000);
            // Reply can be null, which the null-conditional operator handles.
            Console.WriteLine($"Request to board 1: {request.Status}, reply status {request.Reply?.Status}");
            Thread.Sleep(500);
        }

        private static string Describe(PraxisMessage message)
        {
            // DeclaredOnly leaves out inherited properties. The IsPrimitive filter skips strings,
            // enums and other non-primitive types.
            return message.GetType().Name + " " + string.Join(", ", message.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(property => property.PropertyType.IsPrimitive)
                .Select(property => $"{property.Name} = {property.GetValue(message)}"));
        }

        // The board sends one KeepAlive, then answers each request with a status reply.
        private static void PlayBoard(ICANChannel board)
        {
            board.Transmit(new MelbeTraKeepAliveMessage() { BoardPosition = 1, Direction = CANMessageDirection.FromIOBoard, UpTimeHundredsOfMilliseconds = 600 }.ToFrame());

            while (true)
            {
                Frame frame;
                board.Receive(out frame);
                // Only requests get an answer; keep-alives and other frames are ignored.
                if (MelbeTraMessage.FromCANFrame(frame).IsRequest)
                {
                    // The reply sets bit 20 of the request's Id, so 0x100 becomes 0x100100.
                    board.Transmit(new Frame() { Id = frame.Id | (1u << 20), Data = new byte[] { 0, 0 } });
                }
            }
        }
    }
}
