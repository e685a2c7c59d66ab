/*
 * Plain data holders: a callback with a progress flag, and a displayed frame's number and times.
 */
using System;

namespace PelnoRo
{
    public class CommandItem
    {
        public Func<bool> Func;
        public bool DoProgress;
    }

    public class FrameDisplayedEventArgs
    {
        public UInt32 ui32FrameNum;
        public UInt64 ui64SampleTime;
        public UInt64 ui64SampleTimeMs;
    };
}
