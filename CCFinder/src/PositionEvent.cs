using System;

namespace CCFinder
{
    /// <summary>
    /// The position of an item in the overview's list.
    /// </summary>
    public class PositionEvent : EventArgs
    {
        public int Position { get; private set; }

        public PositionEvent(int position)
        {
            Position = position;
        }
    }
}
