/*
 * Extension methods that turn unsigned and signed integers into 2- or 4-byte arrays and read them
 * back from the front of a List<byte>, little-endian unless bigEndian is set. Every reader removes
 * the bytes it reads, so successive calls on one list step through a message field by field.
 */
using System.Collections.Generic;

namespace MegaGuard.Global
{
    public static class PraxisConverter
    {
        #region Writers

        public static byte[] ToBytes(this ushort value, bool bigEndian = false)
        {
            return GetBytes(value, 2, bigEndian);
        }

        public static byte[] ToBytes(this uint value, bool bigEndian = false)
        {
            return GetBytes(value, 4, bigEndian);
        }

        public static byte[] ToBytes(this int value, bool bigEndian = false)
        {
            // The cast keeps the two's-complement bits, so -1 becomes FF FF FF FF and ToInt32
            // reads it back as -1.
            return GetBytes((uint)value, 4, bigEndian);
        }

        #endregion Writers

        #region Readers

        public static byte ToByte(this List<byte> buffer)
        {
            return buffer.ToByteArray(1)[0];
        }

        public static ushort ToUInt16(this List<byte> buffer, bool bigEndian = false)
        {
            return (ushort)ReadValue(buffer, 2, bigEndian);
        }

        public static uint ToUInt32(this List<byte> buffer, bool bigEndian = false)
        {
            return ReadValue(buffer, 4, bigEndian);
        }

        public static int ToInt32(this List<byte> buffer, bool bigEndian = false)
        {
            return (int)ReadValue(buffer, 4, bigEndian);
        }

        public static byte[] ToByteArray(this List<byte> buffer, int count)
        {
            // GetRange throws before RemoveRange runs, so a list shorter than count is left
            // unchanged.
            byte[] bytes = buffer.GetRange(0, count).ToArray();
            buffer.RemoveRange(0, count);

            return bytes;
        }

        public static uint ReadBits(this uint value, int start, int count)
        {
            // Shifts the wanted field down and masks count bits: 0x0D261234 with start 16 and
            // count 8 gives 0x26.
            return (value >> start) & ((1u << count) - 1);
        }

        #endregion Readers

        #region Helpers

        private static byte[] GetBytes(uint value, int count, bool bigEndian)
        {
            byte[] bytes = new byte[count];

            for (int i = 0; i < count; i++)
            {
                // Byte i holds bits 8i to 8i+7; big-endian stores it at the mirrored index, so
                // 0x1234 gives 34 12 by default and 12 34 big-endian.
                bytes[bigEndian ? count - 1 - i : i] = (byte)(value >> (8 * i));
            }

            return bytes;
        }

        private static uint ReadValue(List<byte> buffer, int count, bool bigEndian)
        {
            byte[] bytes = buffer.ToByteArray(count);
            uint value = 0;

            for (int i = 0; i < count; i++)
            {
                // Inverse of GetBytes: the list 04 03 02 01 read little-endian gives 0x01020304.
                value |= (uint)bytes[bigEndian ? count - 1 - i : i] << (8 * i);
            }

            return value;
        }

        #endregion Helpers
    }
}
