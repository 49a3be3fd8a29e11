/*
 * Keep-alive status message, eight bytes in all: processor usage, a board byte holding the
 * bootloader flag and the board type, a capabilities byte of three flags, and uptime in hundreds
 * of milliseconds. The three capability properties read and write through the
 * KeepAliveCapabilities object created in the constructor, so the properties and that object
 * always agree.
 */
using MegaGuard.Global;
using System.Collections.Generic;

namespace Libs.MelbeTra.Messages
{
    [CANMessageType(CANMessageType.KeepAlive)]
    public class MelbeTraKeepAliveMessage : MelbeTraMessage
    {
        public MelbeTraKeepAliveMessage() : base()
        {
            MessageType = CANMessageType.KeepAlive;
            Capabilities = new KeepAliveCapabilities();
            // New messages advertise SafeIOPoints unless the caller clears it.
            SafeIOPoints = true;
        }

        public ushort ProcessorUsage { get; set; }
        public bool BootloaderMode { get; set; }
        public byte BoardType { get; set; }

        public KeepAliveCapabilities Capabilities { get; private set; }

        public bool SafeIOPoints
        {
            get
            {
                return Capabilities.SafeIOPoints;
            }
            set
            {
                Capabilities.SafeIOPoints = value;
            }
        }

        public bool OneMegabitCAN
        {
            get
            {
                return Capabilities.OneMegabitCAN;
            }
            set
            {
                Capabilities.OneMegabitCAN = value;
            }
        }

        public bool SupportDataTimeSyncronisation
        {
            get
            {
                return Capabilities.SupportDataTimeSyncronisation;
            }
            set
            {
                Capabilities.SupportDataTimeSyncronisation = value;
            }
        }

        public uint UpTimeHundredsOfMilliseconds { get; set; }

        public override void SetPropertiesFromBytes(List<byte> buffer)
        {
            ProcessorUsage = buffer.ToUInt16(false);
            var board = buffer.ToByte();
            BootloaderMode = (board & 0x01) == 0x01;
            // Bit 0 is the bootloader flag and bits 1-7 are the board type. For example, 0x07
            // gives BootloaderMode true and BoardType 3.
            BoardType = (byte)(board >> 1);
            var capabilities = buffer.ToByte();
            SafeIOPoints = (capabilities & 0x01) == 0x01;
            OneMegabitCAN = ((capabilities >> 1) & 0x01) == 0x01;
            SupportDataTimeSyncronisation = ((capabilities >> 2) & 0x01) == 0x01;
            UpTimeHundredsOfMilliseconds = buffer.ToUInt32(false);
        }

        protected override List<byte> ToBytes()
        {
            var buffer = new List<byte>();
            buffer.AddRange(ProcessorUsage.ToBytes(false));
            // BoardType is shifted into bits 1-7, so only values up to 127 survive the byte cast.
            buffer.Add((byte)((BootloaderMode ? 0x01 : 0x00) | (BoardType << 1)));
            // Uses the same packing as KeepAliveCapabilities.ToByte. For example, SafeIOPoints and
            // SupportDataTimeSyncronisation set with OneMegabitCAN clear gives 0x05.
            buffer.Add((byte)((SafeIOPoints ? 0x01 : 0x00) | ((OneMegabitCAN ? 0x01 : 0x00) << 1) | ((SupportDataTimeSyncronisation ? 0x01 : 0x00) << 2)));
            buffer.AddRange(UpTimeHundredsOfMilliseconds.ToBytes(false));

            return buffer;
        }

        public override string ToString()
        {
            return string.Format("BootloaderMode: {0}, SafeIOPoints: {1}", BootloaderMode, SafeIOPoints);
        }
    }

    public class KeepAliveCapabilities
    {
        public bool SafeIOPoints;
        public bool OneMegabitCAN;
        public bool SupportDataTimeSyncronisation;

        /// <summary>
        /// Packs the flags into bits 0-2 in the order the capabilities byte is parsed.
        /// </summary>
        public byte ToByte()
        {
            return (byte)((SafeIOPoints ? 0x01 : 0x00) | ((OneMegabitCAN ? 0x01 : 0x00) << 1) | ((SupportDataTimeSyncronisation ? 0x01 : 0x00) << 2));
        }
    }
}
