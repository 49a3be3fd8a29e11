/*
 * Reads a group header, a 16-bit length followed by a 16-bit message ID, from a byte list, in the
 * same order and conversion that PraxisMessageGroup.FromBytes uses.
 */
using MegaGuard.Global;
using System.Collections.Generic;

namespace Libs.PraxisUDP.Messages
{
    public class PraxisMessageHeader
    {
        #region Properties

        public ushort Length { get; set; }

        public PraxisMessageType MessageID { get; set; }

        #endregion Properties

        #region Methods

        public static PraxisMessageHeader FromBytes(List<byte> data)
        {
            return new PraxisMessageHeader()
            {
                Length = PraxisConverter.ToUInt16(data, false),
                MessageID = (PraxisMessageType)PraxisConverter.ToUInt16(data, false)
            };
        }

        #endregion Methods
    }
}
