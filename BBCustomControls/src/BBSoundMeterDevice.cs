/*
 * Plain data holder naming an audio device together with its info type and its left and right
 * channel values.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using BBLogLibraryCore;

using BBAudioCore;

namespace BBCustomControls
{
    public class BBSoundMeterDevice
    {
        public string Name;
        public BBAudioInfoType Type;
        public int LeftChannel;
        public int RightChannel;
    }
}
