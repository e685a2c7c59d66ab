/*
 * Tests the audio device listing. One test adds a capture endpoint through BBAudioBaseDevices,
 * then checks how it is enumerated and that an Added notification arrives. The other adds an ASIO
 * device and reads its channels back.
 */
using System.Collections.Generic;
using System.Linq;
using BBAudioCore;
using Xunit;

namespace BradeVan.Tests
{
    public class BBAudioTests
    {
        [Fact]
        public void EndpointsAreEnumeratedAndAnAddedDeviceIsNotified()
        {
            using (BBAudio audio = new BBAudio())
            {
                List<BBAudioNotifyEventArgs> events = new List<BBAudioNotifyEventArgs>();
                // Subscribe before AddEndpoint, because the Added event is raised by that call and
                // Assert.Single below expects exactly one event.
                audio.Notify += (sender, e) => events.Add(e);

                BBAudioBaseDevices.AddEndpoint(true, "USB Mic", "Microphone", "Microphone (USB Mic)", "{mic-1}", 3, 7);

                BBAudioEndpoint endpoint = BBAudio.EnumerateAudioEndpoints(true).Single(x => x.SourceId == "{mic-1}");
                Assert.Equal("USB Mic", endpoint.DeviceName);
                Assert.Equal("Microphone", endpoint.SourceName);
                Assert.Equal("Microphone (USB Mic)", endpoint.SourceFullName);
                Assert.Equal(3u, endpoint.WaveId);
                Assert.Equal(7u, endpoint.ComponentType);
                // The endpoint was added with the capture flag set to true, so only the capture
                // listing may hold it.
                Assert.DoesNotContain(BBAudio.EnumerateAudioEndpoints(false), x => x.SourceId == "{mic-1}");

                BBAudioNotifyEventArgs added = Assert.Single(events);
                Assert.Equal(BBAudioNotifyKind.Added, added.Kind);
                Assert.Equal("{mic-1}", added.DeviceId);
                Assert.True(added.CaptureDevice);
            }
        }

        [Fact]
        public void AsioDeviceChannelsAreLoaded()
        {
            BBAudioBaseDevices.AddAsioDevice("{asio-1}", "Interface", "In 1", "In 2");
            BBAsioDevice device = BBAudio.EnumerateAsioDevices().Single(x => x.SourceId == "{asio-1}");
            // Channels keep the order of the names given and are indexed from zero, so the second
            // name has Index 1.
            BBAsioDeviceEx deviceEx = BBAudio.GetAsioDeviceData(device, 500000);
            Assert.Equal(new[] { "In 1", "In 2" }, deviceEx.Channels.Select(c => c.Name));
            Assert.Equal(1u, deviceEx.Channels[1].Index);
        }
    }
}
