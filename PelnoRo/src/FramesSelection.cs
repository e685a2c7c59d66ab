/*
 * Holds an unsigned Start and End frame index pair as a mutable value type.
 */
namespace PelnoRo
{
    public struct FramesSelection
    {
        public uint Start { get; set; }
        public uint End { get; set; }
        
        /// <summary>
        /// Neither bound is checked, so Start may exceed End.
        /// </summary>
        public FramesSelection(uint Start, uint End)
        {
            this.Start = Start;
            this.End = End;
        }
    }
}
