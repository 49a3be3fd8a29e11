// Stand-in for the CAN adapter and the IO boards' bus, devices that this machine lacks:
// an in-memory CAN bus to which several ICANChannel ends attach. It only carries frames;
// whoever plays an IO board reads the frames on its own end and transmits its replies.
using Libs.CAN;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Stubs
{
    public class CANBus
    {
        private List<End> ends = new List<End>();

        public ICANChannel Attach()
        {
            End end = new End(this);

            lock (ends)
            {
                ends.Add(end);
            }

            return end;
        }

        private CANStatus Transmit(End sender, Frame frame)
        {
            List<End> others;

            lock (ends)
            {
                others = ends.Where(end => end != sender).ToList();
            }

            foreach (End end in others)
            {
                end.Frames.Add(frame);
            }

            // With no other node on the bus, nothing acknowledges the frame.
            return others.Count > 0 ? CANStatus.OK : CANStatus.Error;
        }

        private class End : ICANChannel
        {
            private CANBus bus;

            public End(CANBus bus)
            {
                this.bus = bus;
                Frames = new BlockingCollection<Frame>();
            }

            public BlockingCollection<Frame> Frames { get; private set; }

            public CANStatus Transmit(Frame frame)
            {
                return bus.Transmit(this, frame);
            }

            public CANStatus Receive(out Frame frame)
            {
                frame = Frames.Take();
                return CANStatus.OK;
            }
        }
    }
}
