/*
 * Life-check message whose whole payload is a single counter byte, hence Length 1. ToBytes returns
 * only that byte, and the enclosing group adds the length and ID header.
 */
using MegaGuard.Global;
using System.Collections.Generic;

namespace Libs.PraxisUDP.Messages
{
    [PraxisMessageType(PraxisMessageType.MG_ES_MT_XP_LIFECHECK)]
    public class XPLifeCheckMessage : PraxisMessage
    {
        #region Constructors

        public XPLifeCheckMessage()
        {
            this.MessageID = PraxisMessageType.MG_ES_MT_XP_LIFECHECK;
            this.Length = 1;
        }

        #endregion Constructors

        #region Properties

        public byte LifeCheckCounter { get; set; }

        #endregion Properties

        #region Methods

        public override void SetPropertiesFromBytes(List<byte> buffer)
        {
            // Reads exactly one byte, matching the fixed Length.
            this.LifeCheckCounter = PraxisConverter.ToByte(buffer);
        }

        public override byte[] ToBytes()
        {
            return new[] { this.LifeCheckCounter };
        }

        #endregion Methods
    }
}
