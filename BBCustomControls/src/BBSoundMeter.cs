using System;
using System.Windows.Controls;
using System.Windows.Threading;

using BBAudioCore;

namespace BBCustomControls
{
    /// <summary>
    /// Level bar of one audio device. Setting Device opens the device's meter through BBAudioInfo; setting it to null
    /// stops the meter.
    /// </summary>
    public class BBSoundMeter : ProgressBar, IDisposable
    {
        private BBSoundMeterDevice device;
        private uint audioVolumeLevelPercents = 100;

        public BBSoundMeter()
        {
            Minimum = 0;
            Maximum = 1;
        }

        /// <summary>
        /// Meter source of the open device, or null when no device is set.
        /// </summary>
        public BBAudioInfo AudioInfo { get; private set; }

        public BBSoundMeterDevice Device
        {
            get { return device; }
            set
            {
                Stop();
                device = value;
                if (device != null)
                {
                    AudioInfo = new BBAudioInfo(device.Name, device.Type, device.LeftChannel, device.RightChannel);
                    AudioInfo.OnMeter += AudioInfo_OnMeter;
                }
            }
        }

        /// <summary>
        /// Volume in percent that scales the shown meter, e.g. 50 shows half the device's peak.
        /// </summary>
        public uint AudioVolumeLevelPercents
        {
            get { return audioVolumeLevelPercents; }
            set { audioVolumeLevelPercents = value; }
        }

        private void AudioInfo_OnMeter(object sender, BBAudioMeterEventArgs e)
        {
            // The device reports from its own thread.
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                if (sender == AudioInfo)
                    Value = Math.Min(Maximum, e.Meter * audioVolumeLevelPercents / 100.0);
            }));
        }

        private void Stop()
        {
            if (AudioInfo != null)
            {
                AudioInfo.OnMeter -= AudioInfo_OnMeter;
                AudioInfo.StopSoundMeter();
                AudioInfo.StopSoundLevel();
                AudioInfo.Dispose();
                AudioInfo = null;
            }
            Value = 0;
        }

        public void Dispose()
        {
            Stop();
            device = null;
        }
    }
}
