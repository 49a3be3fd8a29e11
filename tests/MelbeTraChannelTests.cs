/*
 * Drives MelbeTraChannel over an in-memory CANBus whose other end plays an IO board, checking the
 * identifiers and data bytes of sent messages, that frames from the board come back as typed
 * messages through the received event, how replies are built, and how requests end by reply,
 * timeout, cancellation, duplicate transaction, missing channel and bus refusal. Each test class
 * shares one static bus, board end and channel, so a frame one test leaves unread on the board end
 * would reach the next test's NextFrame.
 */
using Libs.CAN;
using Libs.MelbeTra;
using Libs.MelbeTra.Messages;
using Libs.PraxisLogger;
using Stubs;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    public static class Board
    {
        /// <summary>
        /// Receive blocks until a frame arrives, so it runs on a task and the test fails if no
        /// frame comes within 5 seconds.
        /// </summary>
        public static Frame NextFrame(ICANChannel board)
        {
            Task<Frame> task = Task.Run(() =>
            {
                Frame frame;
                board.Receive(out frame);
                return frame;
            });
            Assert.True(task.Wait(5000));
            return task.Result;
        }
    }

    public class MelbeTraChannelTests : IPraxisLogger
    {
        private static BlockingCollection<string> log = new BlockingCollection<string>();
        private static CANBus bus = new CANBus();
        private static ICANChannel board = bus.Attach();
        /// <summary>
        /// The channel logs to a fresh instance of this class, whose methods add to the static log
        /// that tests search.
        /// </summary>
        private static MelbeTraChannel channel = new MelbeTraChannel(bus.Attach(), new MelbeTraChannelTests());

        public void Debug(string message)
        {
            log.Add(message);
        }

        public void Error(string message)
        {
            log.Add(message);
        }

        [Fact]
        public void SendToBoardPutsOneFrameOnTheBus()
        {
            // The expected identifier carries board position 3 in its top byte; in the data,
            // processor usage 40 is the first byte and up-time 99 the low byte of a little-endian
            // value at index 4.
            Assert.Equal(CANStatus.OK, channel.Transmit(new MelbeTraKeepAliveMessage() { BoardPosition = 3, ProcessorUsage = 40, UpTimeHundredsOfMilliseconds = 99 }));
            Frame frame = Board.NextFrame(board);
            Assert.Equal(0x03000000u, frame.Id);
            Assert.Equal(new byte[] { 40, 0, 0, 1, 99, 0, 0, 0 }, frame.Data);

            BlockingCollection<object> callbacks = new BlockingCollection<object>();
            for (int i = 0; i < 2; i++)
            {
                // Messages that are not requests get the callback with null, and the snapshot
                // right after the loop expects both calls to have run before TransmitAsync
                // returned.
                channel.TransmitAsync(new MelbeTraIOPointDataSafeMessage() { BoardPosition = 2, Value = 0x0A0B0C0D, Number = 1 }, request => callbacks.Add((object)request ?? "null"));
            }
            Assert.Equal(new object[] { "null", "null" }, callbacks.ToArray());
            // The two identical sends are expected to differ only in the low 16 bits, 0 and then
            // 1.
            Assert.Equal(0x02060000u, Board.NextFrame(board).Id);
            frame = Board.NextFrame(board);
            Assert.Equal(0x02060001u, frame.Id);
            // Value 0x0A0B0C0D is little-endian in bytes 0 to 3, ParameterID 0 fills bytes 4 and
            // 5, and Number 1 is the little-endian pair at bytes 6 and 7.
            Assert.Equal(new byte[] { 0x0D, 0x0C, 0x0B, 0x0A, 0, 0, 1, 0 }, frame.Data);
        }

        [Fact]
        public void FramesFromBoardBecomeMessages()
        {
            BlockingCollection<MelbeTraMessage> received = new BlockingCollection<MelbeTraMessage>();
            MelbeTraReceivedMessage handler = message => received.Add(message);
            channel.MelbeTraReceivedMessageEvent += handler;
            MelbeTraMessage[] sent = new MelbeTraMessage[]
            {
                new MelbeTraKeepAliveMessage() { ProcessorUsage = 7, BootloaderMode = true, BoardType = 5, OneMegabitCAN = true, UpTimeHundredsOfMilliseconds = 1234 },
                new MelbeTraBinaryVersionNumberMessage() { IOBoardBootloaderVersionNumber = 0x01020304, IOBoardFirmwareVersionNumber = 0x05060708 },
                new MelbeTraFirmwareChunkMessage() { Data = new byte[] { 1, 2, 3 } },
                new MelbeTraStartBootloaderMessage(),
                new MelbeTraIOPointDataMessage() { Value = 11, ParameterID = 0x8001, Number = 2 },
                new MelbeTraIOPointDataSafeMessage() { Parameters = 5, Value = 12, ParameterID = 3, Number = 4 },
            };

            // A reset frame with no data bytes goes first; it must raise no event, since the first
            // message taken has to match sent[0], and some logged line must equal "Invalid
            // message".
            board.Transmit(new Frame() { Id = (uint)CANMessageType.ResetIOBoard << 16, Data = new byte[0] });
            foreach (MelbeTraMessage message in sent)
            {
                message.BoardPosition = 4;
                // Board position and direction are set so each frame looks as if board 4 sent it.
                message.Direction = CANMessageDirection.FromIOBoard;
                board.Transmit(message.ToFrame());
            }

            foreach (MelbeTraMessage message in sent)
            {
                MelbeTraMessage arrived;
                Assert.True(received.TryTake(out arrived, 5000));
                Assert.IsType(message.GetType(), arrived);
                // Arrived messages are compared by encoding both again, so type, identifier and
                // data bytes all have to survive the trip.
                Assert.Equal(message.ToFrame().Id, arrived.ToFrame().Id);
                Assert.Equal(message.ToFrame().Data, arrived.ToFrame().Data);
            }
            Assert.Contains("Invalid message", log);
            // Unsubscribing keeps this handler off the shared static channel for later tests.
            channel.MelbeTraReceivedMessageEvent -= handler;
        }

        [Fact]
        public void CreateReplyAnswersReceivedRequestsOnly()
        {
            // The request is built from a frame so it counts as a received message, which
            // CreateReply is expected to need.
            MelbeTraMessage request = MelbeTraMessage.FromCANFrame(new MelbeTraIOPointDataSafeMessage() { Parameters = 9, BoardPosition = 6, Direction = CANMessageDirection.FromIOBoard, IsRequest = true }.ToFrame());

            MelbeTraReplyMessage reply = request.CreateReply(3);

            // The reply keeps board position, type and Parameters, turns the direction to
            // FromControlProcessor, and carries status 3.
            Assert.Equal(new object[] { (byte)6, CANMessageDirection.FromControlProcessor, CANMessageType.IOPointDataSafe, (ushort)9, true, (ushort)3 },
                new object[] { reply.BoardPosition, reply.Direction, reply.MessageType, reply.Parameters, reply.IsReply, reply.Status });
            // A received message that is not a request, and a reply, both yield null.
            Assert.Null(MelbeTraMessage.FromCANFrame(new MelbeTraKeepAliveMessage().ToFrame()).CreateReply());
            Assert.Null(reply.CreateReply());
        }
    }

    public class MelbeTraRequestTests
    {
        private static CANBus bus = new CANBus();
        private static ICANChannel board = bus.Attach();
        private static MelbeTraChannel channel = new MelbeTraChannel(bus.Attach(), PraxisLogger.Instance);

        private static MelbeTraIOPointDataSafeMessage Request(byte boardPosition)
        {
            return new MelbeTraIOPointDataSafeMessage() { BoardPosition = boardPosition, IsRequest = true, Value = 1 };
        }

        [Fact]
        public void ReplyCompletesTheRequestWithItsStatus()
        {
            Task.Run(() =>
            {
                for (int i = 0; i < 2; i++)
                {
                    Frame frame = Board.NextFrame(board);
                    // Setting bit 20 turns the identifier into a reply; the data bytes are the low
                    // byte of the identifier and 1, read as a little-endian status, so Parameters
                    // 5 gives 0x0105, which matches 0x100 + Parameters only while Parameters is
                    // below 256.
                    board.Transmit(new Frame() { Id = frame.Id | (1u << 20), Data = new byte[] { (byte)frame.Id, 1 } });
                }
            });

            MelbeTraRequest first = (MelbeTraRequest)channel.Transmit(Request(1), 5000);
            MelbeTraRequest second = (MelbeTraRequest)channel.Transmit(Request(1), 5000);

            Assert.Equal(CompleteReason.RECEIVED_REPLY, second.Status);
            // Successive requests to the same board are expected to get Parameters one apart.
            Assert.Equal(first.RequestMessage.Parameters + 1, second.RequestMessage.Parameters);
            Assert.Equal(0x100 + second.RequestMessage.Parameters, second.Reply.Status);
        }

        [Fact]
        public void NoReplyTimesOut()
        {
            Assert.Equal(CompleteReason.ACK_TIMEOUT, ((MelbeTraRequest)channel.Transmit(Request(2), 200)).Status);
            // The unanswered frame is taken off the board end so it does not reach a later test.
            Board.NextFrame(board);
        }

        [Fact]
        public void CancelRequestsEndsWhatWasSent()
        {
            BlockingCollection<MelbeTraRequest> completed = new BlockingCollection<MelbeTraRequest>();
            channel.TransmitAsync(Request(3), request => completed.Add(request));
            Board.NextFrame(board);

            // The frame was already read from the bus, so the cancel is expected to report that
            // the request had been sent.
            channel.CancelRequests(3);

            MelbeTraRequest cancelled;
            Assert.True(completed.TryTake(out cancelled, 5000));
            Assert.Equal(CompleteReason.CANCEL_REQUEST_AFTER_SENT_TO_BUS, cancelled.Status);
        }

        [Fact]
        public void SameTransactionTwiceIsRefusedAndTheFirstStillEnds()
        {
            CANBus ownBus = new CANBus();
            // A second end is attached so transmits succeed, as CANBus reports Error when no other
            // end exists, yet nothing answers.
            ownBus.Attach();
            MelbeTraChannel own = new MelbeTraChannel(ownBus.Attach(), PraxisLogger.Instance);
            BlockingCollection<MelbeTraRequest> completed = new BlockingCollection<MelbeTraRequest>();
            own.TransmitAsync(new MelbeTraKeepAliveMessage() { Parameters = 7, IsRequest = true }, request => completed.Add(request), 300);

            // A second request with the same Parameters while the first is pending is refused with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => own.TransmitAsync(new MelbeTraKeepAliveMessage() { Parameters = 7, IsRequest = true }));

            MelbeTraRequest first;
            Assert.True(completed.TryTake(out first, 5000));
            // The refused duplicate must not disturb the first, which still ends by its 300 ms
            // timeout.
            Assert.Equal(CompleteReason.ACK_TIMEOUT, first.Status);
        }

        [Fact]
        public void ChannelWithoutCANReturnsAtOnce()
        {
            MelbeTraChannel offline = new MelbeTraChannel(null, PraxisLogger.Instance);
            List<object> callbacks = new List<object>();

            // With a null CAN channel a request returns null at once instead of waiting; the task
            // and its 5-second limit turn a hang into a failure.
            Task<object> request = Task.Run(() => offline.Transmit(new MelbeTraKeepAliveMessage() { IsRequest = true }));
            Assert.True(request.Wait(5000));
            Assert.Null(request.Result);
            Assert.Null(offline.Transmit(Request(1)));
            // TransmitAsync also calls back with null before it returns.
            offline.TransmitAsync(Request(1), sent => callbacks.Add((object)sent ?? "null"));
            Assert.Equal(new object[] { "null" }, callbacks);
        }

        [Fact]
        public void TransmitThatTheBusRefusesIsBusOff()
        {
            // This bus has only the channel's own end, so every transmit is refused and the
            // request ends as BUS_OFF.
            MelbeTraChannel lonely = new MelbeTraChannel(new CANBus().Attach(), PraxisLogger.Instance);

            Assert.Equal(CompleteReason.BUS_OFF, ((MelbeTraRequest)lonely.Transmit(Request(1))).Status);
        }
    }
}
