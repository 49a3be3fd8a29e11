/*
 * Tags a message class with its CANMessageType so frame decoding can find that class by
 * reflection.
 */
using System;

namespace Libs.MelbeTra
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CANMessageTypeAttribute : Attribute
    {
        public CANMessageTypeAttribute(CANMessageType value)
        {
            Value = value;
        }

        public CANMessageType Value { get; set; }
    }
}
