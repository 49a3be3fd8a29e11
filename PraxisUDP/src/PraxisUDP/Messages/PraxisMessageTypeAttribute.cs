/*
 * Class-level attribute that tags a message class with its PraxisMessageType; XPLifeCheckMessage
 * carries one matching the ID its constructor sets.
 */
using System;

namespace Libs.PraxisUDP.Messages
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PraxisMessageTypeAttribute : Attribute
    {
        #region Constructors

        public PraxisMessageTypeAttribute(PraxisMessageType value)
        {
            Value = value;
        }

        #endregion Constructors

        #region Properties

        public PraxisMessageType Value { get; set; }

        #endregion Properties
    }
}
