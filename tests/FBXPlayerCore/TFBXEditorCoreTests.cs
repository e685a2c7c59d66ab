/*
 * Drives TFBXEditorCore against header-only movies from Mp4Headers. It covers opening, frame
 * counts and times, inserting, reading and removing images, audio tracks and markers, cropping and
 * deleting frames, range checks, and merging movies into a saved final state. The movies use 40 ms
 * frames in a 1000 timescale, so frame n starts at n * 40 ms, and the expected times below follow
 * from that. OpenMovie gives each test its own new folder, which also serves as the editor's
 * folder.
 */
using System.IO;
using System.Linq;
using FBXPlayerCore;
using Xunit;

namespace BradeVan.Tests
{
    public class TFBXEditorCoreTests
    {
        private static TFBXEditorCore OpenMovie(uint frames = 100)
        {
            string folder = Mp4Headers.NewFolder();
            TFBXEditorCore editor = new TFBXEditorCore(folder);
            // Delta 40 in a 1000 timescale is 25 frames per second.
            Assert.True(editor.OpenFile(Mp4Headers.Write(folder, frames, 40), TVideoRenderersCore.Auto, null));
            return editor;
        }

        [Fact]
        public void OpenedMovieHasTheFramesAndTimesOfItsHeaders()
        {
            using (TFBXEditorCore editor = OpenMovie())
            {
                Assert.Equal(100u, editor.GetVideoFramesNumber());
                Assert.Equal(640u, editor.GetWidth());
                using (TFBXVideoFrameInfo info = editor.GetVideoFrameInfo(10))
                {
                    // Frame 10 starts at 10 * 40 = 400 ms. Time counts in units of 100 ns, so 400
                    // ms is 4,000,000.
                    Assert.Equal(4000000ul, info.Time);
                    Assert.Equal(400ul, info.TimeMs);
                }
                // 48000 is the sound track's rate and timescale as written by Mp4Headers.
                Assert.Equal(48000u, editor.GetAudioTrackProperties().ui32Frequency);
            }
        }

        [Fact]
        public void InsertedObjectsAreReadBackThroughTheObjectLists()
        {
            using (TFBXEditorCore editor = OpenMovie())
            {
                uint imageId = 0, audioId = 0, markerId = 0;
                // TImagePropertiesCore holds a WPF image, so the image goes in through the record wrapper.
                TFBXEditorImagePropertiesCore imageProperties = new TFBXEditorImagePropertiesCore { FirstFrame = 2, LengthInFrames = 10, Left = 5, SourceFileName = "" };
                Assert.True(editor.InsertImage(imageProperties));
                // InsertImage fills ObjectId on the object passed in, while the audio and marker
                // ids come back through ref.
                imageId = imageProperties.ObjectId;
                Assert.True(editor.InsertAudioTrack(new TAudioTrackPropertiesCore { StartFrame = 3, LengthInFrames = 20, pWAVStream = new MemoryStream(new byte[] { 4, 5 }) }, ref audioId));
                Assert.True(editor.InsertMarker(new TMarkerPropertiesCore { Frame = 7, UserData = 42 }, ref markerId));
                // The ids must be distinct even though they belong to different kinds of object.
                Assert.Equal(3, new[] { imageId, audioId, markerId }.Distinct().Count());

                TImageObjectsListCore images = editor.GetImageObjectsList();
                int imagesCount = images.Count;
                Assert.Equal(1, imagesCount);
                Assert.Equal(2u, images.GetStartFrame(imageId));
                Assert.Equal(10u, images.GetLengthInFrames(imageId));
                Assert.Equal(5, images.GetLeft(imageId));
                // An audio properties object serves only as a carrier for custom properties. It is
                // read back as the same type.
                Assert.True(images.SaveCustomProperties(imageId, new TFBXAudioTrackProperties { ui32Frequency = 44100 }));
                Assert.Equal(44100u, ((TFBXAudioTrackProperties)images.LoadCustomProperties(imageId, typeof(TFBXAudioTrackProperties))).ui32Frequency);

                TAudioTrackPropertiesCore audio = editor.GetAudioTrackObjectsList().Single();
                Assert.Equal(audioId, audio.ObjectId);
                Assert.Equal(20u, audio.LengthInFrames);
                // OpenWAV refills pWAVStream, which must then hold the two bytes given at insert.
                audio.OpenWAV();
                Assert.Equal(2, audio.pWAVStream.Length);
                audio.pWAVStream.Dispose();

                TMarkerPropertiesCore marker = editor.GetMarkerObjectsList().Single();
                Assert.Equal(7u, marker.Frame);
                Assert.Equal(42, marker.UserData);
            }
        }

        [Fact]
        public void ObjectListsAreWalkedAgainAndGiveDefaultsForARemovedId()
        {
            using (TFBXEditorCore editor = OpenMovie())
            {
                uint audioId = 0, markerId = 0;
                Assert.True(editor.InsertAudioTrack(new TAudioTrackPropertiesCore { StartFrame = 3, LengthInFrames = 20, pWAVStream = new MemoryStream(new byte[] { 4, 5 }) }, ref audioId));
                Assert.True(editor.InsertMarker(new TMarkerPropertiesCore { Frame = 7 }, ref markerId));
                TAudioTrackObjectsListCore tracks = editor.GetAudioTrackObjectsList();
                TMarkerObjectsListCore markers = editor.GetMarkerObjectsList();
                Assert.Equal(audioId, tracks.Single().ObjectId);
                // Each list is walked twice to check that a second enumeration yields the same
                // single item.
                Assert.Equal(audioId, tracks.Single().ObjectId);
                Assert.Equal(markerId, markers.Single().ObjectId);
                Assert.Equal(markerId, markers.Single().ObjectId);

                Assert.True(markers.RemoveById(markerId));
                // Removing the same id a second time fails. Getters for a removed id return 0
                // instead of throwing, and SaveWAV on a removed track returns false.
                Assert.False(markers.RemoveById(markerId));
                Assert.Equal(0u, markers.GetFrame(markerId));
                Assert.True(tracks.RemoveById(audioId));
                Assert.Equal(0u, tracks.GetLengthInFrames(audioId));
                Assert.False(tracks.SaveWAV(audioId, new MemoryStream(new byte[] { 1 })));
            }
        }

        [Fact]
        public void CropAndDeleteChangeTheFrameCount()
        {
            using (TFBXEditorCore editor = OpenMovie())
            {
                // Cropping to 10..59 inclusive keeps 50 frames. Deleting 0..9 then leaves 40, and
                // the new first frame starts at time 0.
                Assert.True(editor.CropFrames(10, 59));
                Assert.Equal(50u, editor.GetVideoFramesNumber());
                Assert.True(editor.DeleteFrames(0, 9));
                Assert.Equal(40u, editor.GetVideoFramesNumber());
                using (TFBXVideoFrameInfo info = editor.GetVideoFrameInfo(0))
                    Assert.Equal(0ul, info.Time);
            }
        }

        [Fact]
        public void FrameIndexOutOfRangeThrows()
        {
            using (TFBXEditorCore editor = OpenMovie(20))
            {
                // With 20 frames the valid indexes are 0 to 19. 800 ms is 20 * 40, the end of the
                // movie, so it throws, while 799 falls inside frame 19 (760 to 799 ms).
                Assert.Throws<TFrameIsOutOfRangeException>(() => editor.GetVideoFrameInfo(20));
                Assert.Throws<TFrameIsOutOfRangeException>(() => editor.FindVideoFrameIndexByTimeMs(800));
                Assert.Equal(19u, editor.FindVideoFrameIndexByTimeMs(799));
            }
        }

        [Fact]
        public void MarkerOnTheLastFrameFitsAndOneAfterItThrows()
        {
            using (TFBXEditorCore editor = OpenMovie(20))
            {
                uint id = 0;
                // Frame 19 is the last valid frame. The insert at frame 20 throws and adds
                // nothing, so the count stays 1.
                Assert.True(editor.InsertMarker(new TMarkerPropertiesCore { Frame = 19 }, ref id));
                Assert.Throws<TFrameIsOutOfRangeException>(() => editor.InsertMarker(new TMarkerPropertiesCore { Frame = 20 }, ref id));
                Assert.Equal(1, editor.GetMarkerObjectsCount());
            }
        }

        [Fact]
        public void MergedMoviesAreSavedAsOneStateWithProgressOverAllMovies()
        {
            string source = Mp4Headers.NewFolder();
            string first = Mp4Headers.Write(source, 30, 40);
            string second = Path.Combine(source, "second.mp4");
            File.Copy(first, second);
            string folder = Mp4Headers.NewFolder();
            var progress = new System.Collections.Generic.List<ulong[]>();

            // Two copies of a 30-frame movie are merged at 640x360 and 25 fps. Every progress
            // report is recorded and the callback returns true to continue.
            Assert.True(TFBXEditorCore.MergeMovies(
                new System.Collections.Generic.List<System.Tuple<string, string>> { System.Tuple.Create(first, ""), System.Tuple.Create(second, "") },
                new System.Collections.Generic.List<TMergeMoviesTransitionCore> { new TMergeMoviesTransitionCore(), new TMergeMoviesTransitionCore() },
                folder, 640, 360, 25, 1, (ulong current, ulong total) => { progress.Add(new[] { current, total }); return true; }));

            // Two reports are expected, one per movie, counting 100 and then 200 out of a total of
            // 200.
            Assert.Equal(new ulong[] { 100, 200 }, progress[0]);
            Assert.Equal(new ulong[] { 200, 200 }, progress[1]);
            using (TFBXEditorCore editor = new TFBXEditorCore(folder))
            {
                // The merge saves its result as the final state file in the target folder, which a
                // new editor restores here.
                Assert.True(editor.RestoreStateFromFile(folder + TFBXUndoRedoManager.FinalStateFileName, 0));
                // Two 30-frame movies give 60 frames. Frame 30 is the first frame of the second
                // movie and starts at 30 * 40 = 1200 ms.
                Assert.Equal(60u, editor.GetVideoFramesNumber());
                using (TFBXVideoFrameInfo info = editor.GetVideoFrameInfo(30))
                    Assert.Equal(1200ul, info.TimeMs);
            }
        }

        [Fact]
        public void MergeStopsWhenProgressReturnsFalse()
        {
            string source = Mp4Headers.NewFolder();
            string movie = Mp4Headers.Write(source, 10, 40);
            string folder = Mp4Headers.NewFolder();

            // A progress callback that returns false makes MergeMovies return false, and no final
            // state file may be left in the folder.
            Assert.False(TFBXEditorCore.MergeMovies(
                new System.Collections.Generic.List<System.Tuple<string, string>> { System.Tuple.Create(movie, "") },
                new System.Collections.Generic.List<TMergeMoviesTransitionCore> { new TMergeMoviesTransitionCore() },
                folder, 640, 360, 25, 1, (ulong current, ulong total) => false));
            Assert.False(File.Exists(folder + TFBXUndoRedoManager.FinalStateFileName));
        }
    }
}
