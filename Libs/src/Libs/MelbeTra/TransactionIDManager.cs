/*
 * Hands out a 16-bit transaction ID for each board, counting up from 0 separately per board.
 */
using Libs.MelbeTra.Messages;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Libs.MelbeTra
{
    public class TransactionIDManager
    {
        private object lockTranIDs = new object();
        private Dictionary<int, ushort> tranIDs;

        public TransactionIDManager()
        {
            tranIDs = new Dictionary<int, ushort>();
        }

        public ushort GetNext(int boardID)
        {
            lock(lockTranIDs)
            {
                if (!tranIDs.ContainsKey(boardID))
                {
                    tranIDs.Add(boardID, 0);
                }

                // The counter wraps before it would return 65535, so IDs run 0 to 65534 and then
                // start again at 0. The post-increment returns the current value and stores the
                // next one.
                if (tranIDs[boardID] == ushort.MaxValue)
                {
                    tranIDs[boardID] = 0;
                }

                return tranIDs[boardID]++;
            }
        }

        public void Reset(int boardID)
        {
            // Unknown boards are left alone, since their first GetNext starts at 0 anyway.
            if (tranIDs.ContainsKey(boardID))
            {
                tranIDs[boardID] = 0;
            }
        }

        public void ResetAll()
        {
            tranIDs = new Dictionary<int, ushort>();
        }
    }
}
