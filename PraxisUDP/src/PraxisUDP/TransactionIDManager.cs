/*
 * Gives out 16-bit transaction IDs with a separate counter for each source address. GetNext works
 * under a lock.
 */
using System.Collections.Generic;
using MegaGuard.Global;

namespace Libs.PraxisUDP
{
    public class TransactionIDManager
    {
        private Dictionary<MGAddress, ushort> tranIDs;
        private object lockTranIDs = new object();

        public TransactionIDManager()
        {
            tranIDs = new Dictionary<MGAddress, ushort>();
        }

        /// <summary>
        /// A new source starts at 0. The stored value is returned and then incremented. A counter
        /// that reaches 65535 is reset to 0 before it is returned, so the sequence runs 0, 1, …
        /// 65534, then 0 again, and 65535 is never handed out.
        /// </summary>
        public ushort GetNext(MGAddress source)
        {
            lock (lockTranIDs)
            {
                if (!tranIDs.ContainsKey(source))
                {
                    tranIDs.Add(source, 0);
                }

                if (tranIDs[source] == ushort.MaxValue)
                {
                    tranIDs[source] = 0;
                }

                return tranIDs[source]++;
            }
        }

        public void Reset(MGAddress source)
        {
            // The indexer also adds the source if it is missing.
            tranIDs[source] = 0;
        }

        public void ResetAll()
        {
            // Replaces the map, so every source starts at 0 again.
            tranIDs = new Dictionary<MGAddress, ushort>();
        }
    }
}
