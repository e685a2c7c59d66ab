using FBXPlayerCore;

namespace PelnoRo.Visual
{
    /// <summary>
    /// A run of consecutive frames that share one frame effect, in seconds.
    /// </summary>
    public class VisualEffect
    {
        public double Start { get; set; }
        public double End { get; set; }
        /// <summary>
        /// Id of the freeze-frame object the run belongs to, -1 for none.
        /// </summary>
        public int ObjectId { get; set; } = -1;
        public TMP4VideoFrameEffectCore Type { get; set; }
    }
}
