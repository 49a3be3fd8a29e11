/*
 * Base class for every message type. It packs the header fields into the frame identifier and
 * leaves the payload to each subclass's ToBytes and SetPropertiesFromBytes. It decodes incoming
 * frames by finding the subclass whose CANMessageType attribute matches the identifier's type
 * field, using a class-to-code map that is built once on first use. CreateReply builds the reply
 * that the request manager matches to a pending request by board position and Parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Libs.CAN;
using MegaGuard.Global;

namespace Libs.MelbeTra.Messages
{
    public abstract class MelbeTraMessage
    {
        public ushort Parameters { get; set; }
        public CANMessageType MessageType { get; protected set; }
        public bool IsReply { get; protected set; }
        public bool WantReply { get; protected set; }
        public byte BoardPosition { get; set; }
        public CANMessageDirection Direction { get; set; }
        /// <summary>
        /// A request is a message that wants a reply and is not itself a reply. Clearing the flag
        /// makes a reply message keep both flags set and any other message clear both.
        /// </summary>
        public bool IsRequest
        {
            get
            {
                return WantReply && !IsReply;
            }
            set
            {
                if (value)
                {
                    WantReply = true;
                    IsReply = false;
                }
                else
                {
                    if (this is MelbeTraReplyMessage)
                    {
                        WantReply = true;
                        IsReply = true;
                    }
                    else
                    {
                        WantReply = false;
                        IsReply = false;
                    }
                }
            }
        }

        /// <summary>
        /// Scans the executing assembly once for message classes that carry
        /// CANMessageTypeAttribute. Classes without the attribute, such as this abstract base, are
        /// left out.
        /// </summary>
        private static Lazy<Dictionary<Type, CANMessageType>> _CANMessageTypes = new Lazy<Dictionary<Type, CANMessageType>>(() =>
        {
            return Assembly.GetExecutingAssembly().GetTypes()
                    .Where(x => typeof(MelbeTraMessage).IsAssignableFrom(x))
                    .Select(x => new { Type = x, Attribute = x.GetCustomAttribute<CANMessageTypeAttribute>() })
                    .Where(x => x.Attribute != null)
                    .ToDictionary(x => x.Type, x => x.Attribute.Value);
        });
        private static Dictionary<Type, CANMessageType> CANMessageTypes
        {
            get
            {
                return _CANMessageTypes.Value;
            }
        }

        protected abstract List<byte> ToBytes();

        public abstract void SetPropertiesFromBytes(List<byte> buffer);

        public Frame ToFrame()
        {
            // Identifier layout: bits 0-15 Parameters, the type code from bit 16, bit 20 IsReply,
            // bit 21 WantReply, bits 24-26 BoardPosition, bit 27 Direction. For example,
            // Parameters 5, KeepAlive, WantReply only, board 2 and FromIOBoard give 0x0A200005.
            return new Frame()
            {
                Id = (uint)(Parameters | ((byte)MessageType << 16) | ((IsReply ? 0x01 : 0x00) << 20) | ((WantReply ? 0x01 : 0x00) << 21))
            | ((uint)BoardPosition << 24) | ((uint)Direction << 27),
                Format = FrameFormat.Identifier,
                Type = FrameType.Data,
                Data = ToBytes().ToArray()
            };
        }

        public static MelbeTraMessage FromCANFrame(Frame frame)
        {
            // Only four bits of type are read, which cannot hold ReplyMessage's code, so a reply
            // is recognised only by an IOPointDataSafe type with a two-byte payload.
            var type = (CANMessageType)frame.Id.ReadBits(16, 4);
            var data = frame.Data.ToList();

            if (type == CANMessageType.IOPointDataSafe && data.Count == 2)
            {
                type = CANMessageType.ReplyMessage;
            }

            // An unknown type code throws. Otherwise the class is created through its
            // parameterless constructor, and its header fields are then overwritten from the
            // identifier.
            var messageClass = CANMessageTypes.FirstOrDefault(x => x.Value == type).Key;
            if (messageClass == null)
            {
                throw new Exception("Invalid message");
            }

            var message = Activator.CreateInstance(messageClass) as MelbeTraMessage;

            try
            {
                message.Parameters = (ushort)frame.Id.ReadBits(0, 16);
                message.MessageType = type;
                message.IsReply = frame.Id.ReadBits(20, 1) == 1;
                message.WantReply = frame.Id.ReadBits(21, 1) == 1;
                message.BoardPosition = (byte)frame.Id.ReadBits(24, 3);
                message.Direction = (CANMessageDirection)frame.Id.ReadBits(27, 1);

                message.SetPropertiesFromBytes(data);
            }
            catch(Exception ex)
            {
                throw new Exception("Invalid message", ex);
            }

            return message;
        }

        /// <summary>
        /// Returns null unless this message is a request. The reply copies board, type and
        /// Parameters so it can be matched to the pending request.
        /// </summary>
        public MelbeTraReplyMessage CreateReply(ushort status = 0)
        {
            if (!WantReply)
            {
                return null;
            }

            if (IsReply)
            {
                return null;
            }

            return new MelbeTraReplyMessage()
            {
                BoardPosition = this.BoardPosition,
                Direction = CANMessageDirection.FromControlProcessor,
                MessageType = this.MessageType,
                Parameters = this.Parameters,
                WantReply = this.WantReply,
                IsReply = true,
                Status = status
            };
        }

        public override string ToString()
        {
            return string.Format("{0} - {1:0000}: ", MessageType, Parameters);
        }
    }
}
