using System;

namespace FBXPlayerCore
{
    /// <summary>
    /// Thrown when a frame index (or time) lies outside the edited movie.
    /// </summary>
    public class TFrameIsOutOfRangeException : Exception
    {
        public TFrameIsOutOfRangeException(UInt32 ui32Frame)
            : base(String.Format("Frame {0} is out of range", ui32Frame))
        {
        }
    }
}
