using System;

namespace Valsafen
{
    /// <summary>
    /// Stamps the current frame into a fixed table indexed by collider id, so marking a hit costs no
    /// allocation; ids that share a slot share a stamp.
    /// </summary>
    public class ColliderIDCheckerStamped : IColliderIDChecker
    {
        private readonly Func<int> m_frame;
        private readonly int[] m_stamps;

        public ColliderIDCheckerStamped(Func<int> frame, int capacity)
        {
            m_frame = frame;
            m_stamps = new int[capacity];
        }

        public void MarkHit(int colliderId)
        {
            m_stamps[Slot(colliderId)] = m_frame();
        }

        public int LastHitFrame(int colliderId)
        {
            return m_stamps[Slot(colliderId)];
        }

        private int Slot(int colliderId)
        {
            return (colliderId & int.MaxValue) % m_stamps.Length;
        }
    }
}
