/*
 * Reply to a request, carrying a two-byte Status where zero reads as success; replies are decoded,
 * and encoding one throws.
 */
using MegaGuard.Global;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Libs.MelbeTra.Messages
{
    [CANMessageType(CANMessageType.ReplyMessage)]
    public class MelbeTraReplyMessage : MelbeTraMessage
    {
        public MelbeTraReplyMessage() : base()
        {
            MessageType = CANMessageType.ReplyMessage;
            IsReply = true;
            WantReply = true;
        }
        public ushort Status { get; set; }

        public override void SetPropertiesFromBytes(List<byte> buffer)
        {
            // Any other payload length leaves Status at 0, which ToString reports as SUCCESS.
            if (buffer.Count != 2)
            {
                return;
            }

            Status = buffer.ToUInt16(false);
        }

        protected override List<byte> ToBytes()
        {
            // ToFrame calls this, so turning a reply into a frame throws.
            throw new NotImplementedException("We don't implement this method, because it is should not be used from Processor");
        }

        public override string ToString()
        {
            return base.ToString() + (Status == 0x00 ? "SUCCESS" : "NOT SUCCESS");
        }
    }
}
