using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FBXPlayerCore;
using NAudio.Wave;
using PelnoRo;
using PelnoRo.Sound;
using Xunit;

namespace BradeVan.Tests
{
    /// <summary>
    /// The editor core of 003 over the engine stand-in, on a small MP4 made here (headers only:
    /// 30 video frames at 30 fps, 320x240, and a 2-channel 16-bit 48 kHz sound track).
    /// </summary>
    public class VideoEditorCoreTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "pelnoro-tests-" + Guid.NewGuid().ToString("N"));
        readonly string moviePath;
        readonly VideoEditorCore editor = new VideoEditorCore();

        public VideoEditorCoreTests()
        {
            Directory.CreateDirectory(folder);
            moviePath = Path.Combine(folder, "movie.mp4");
            File.WriteAllBytes(moviePath, MakeMp4(30, 30000, 1000));
            Assert.True(editor.OpenVideo(moviePath, null, false, null, TVideoRenderersCore.Auto));
        }

        public void Dispose()
        {
            editor.Dispose();
            try { Directory.Delete(folder, true); } catch (Exception) { }
        }

        [Fact]
        public void AddSoundObject_ConvertsTheFileToTheMovieAudioFormat()
        {
            string wavPath = Path.Combine(folder, "beep.wav");
            using (WaveFileWriter w = new WaveFileWriter(wavPath, new WaveFormat(8000, 16, 1)))
            {
                w.Write(new byte[8000], 0, 8000); // 0.5 s of silence
            }

            SoundObject obj = editor.SoundManager.AddSoundObject(0.5, new SoundBase() { SourcePath = wavPath });

            Assert.NotNull(obj);
            Assert.Single(editor.SoundManager.Objects);
            Assert.Equal(0.5, obj.soundBase.SourceDuration, 2);
            Assert.Equal(editor.GetVideoFrameByTime(0.5), obj.StartFrame);
            TAudioTrackPropertiesCore track = editor.SoundManager.FBXObjectsList.GetById(obj.Id);
            editor.SoundManager.FBXObjectsList.OpenWAV(track);
            Assert.NotNull(track.pWAVStream);
            using (WaveFileReader r = new WaveFileReader(track.pWAVStream))
            {
                Assert.Equal(2, r.WaveFormat.Channels);
                Assert.Equal(48000, r.WaveFormat.SampleRate);
                Assert.Equal(16, r.WaveFormat.BitsPerSample);
            }

            editor.SoundManager.LoadObjects();
            Assert.Single(editor.SoundManager.Objects);
            Assert.True(editor.SoundManager.DeleteSoundObject(editor.SoundManager.Objects[0]));
            Assert.Empty(editor.SoundManager.Objects);
        }

        [Fact]
        public void SlowMotion_IsUndoneAndRedoneThroughTheProjectHistory()
        {
            bool isProjectEmpty;
            Assert.True(editor.UpdateEditorProject("Slow-mo", Path.Combine(folder, "projects"), out isProjectEmpty));
            Assert.True(editor.IsFBXProject);
            Assert.NotNull(editor.undoRedoManager);
            Assert.Equal(30u, editor.GetVideoFramesNumber());

            // As VideoEditor.ExecuteCommand: the step is made before the change.
            Assert.True(editor.undoRedoManager.CreateUndoRedoStep("Slow-mo", new TFBXEditorParams(), TUndoRedoOperations.Create));
            Assert.Equal(CommandResult.Success, editor.ChangeSpeed(null, 0, editor.GetVideoFrameTime(9), 2.0));
            Assert.Equal(40u, editor.GetVideoFramesNumber());
            Assert.Equal(40.0 / 30.0, editor.VideoDuration, 2);

            // As VideoEditor.UndoRedoStep(undo, createRedo).
            TFBXEditorParams prm = new TFBXEditorParams();
            Assert.True(editor.undoRedoManager.CreateUndoRedoStep(editor.undoRedoManager.GetUndoStepCaption(0), new TFBXEditorParams(), TUndoRedoOperations.Create | TUndoRedoOperations.Redo));
            Assert.True(editor.undoRedoManager.UndoStep(ref prm));
            Assert.Equal(30u, editor.GetVideoFramesNumber());

            Assert.True(editor.undoRedoManager.RedoStep(ref prm));
            Assert.Equal(40u, editor.GetVideoFramesNumber());
        }

        [Fact]
        public void ProjectConversion_KeepsThePlayerVolume()
        {
            // The first edit of a plain video reopens the engine on the new project.
            editor.FBXEditorCore.MasterVolume = 0.25;
            bool isProjectEmpty;
            Assert.True(editor.UpdateEditorProject("Volume", Path.Combine(folder, "projects"), out isProjectEmpty));
            Assert.Equal(0.25, editor.FBXEditorCore.MasterVolume, 3);
        }

        [Fact]
        public void Timelapse_KeepsEveryNthFrameOfTheRange()
        {
            Assert.Equal(CommandResult.Success, editor.ChangeSpeed(null, 0, editor.GetVideoFrameTime(9), 1.0 / 2.0));
            Assert.Equal(25u, editor.GetVideoFramesNumber());
        }

        [Fact]
        public void ProjectIsReopenedWithItsEdits()
        {
            bool isProjectEmpty;
            Assert.True(editor.UpdateEditorProject("Freeze", Path.Combine(folder, "projects"), out isProjectEmpty));
            Assert.Equal(CommandResult.Success, editor.Freeze(0.5, 1.0));
            Assert.Equal(CommandResult.Success, editor.AddMarker(0.2));
            Assert.True(editor.undoRedoManager.SaveFinalState(String.Empty));
            string projectPath = editor.fbxProject.ProjectPath;
            uint frames = editor.GetVideoFramesNumber();
            Assert.Equal(60u, frames);

            using (VideoEditorCore other = new VideoEditorCore())
            {
                Assert.True(other.OpenVideo(null, projectPath, false, null, TVideoRenderersCore.Auto));
                Assert.Equal(moviePath, other.OutFilePath);
                Assert.Equal(frames, other.GetVideoFramesNumber());
                Assert.Single(other.Markers);
                Assert.Equal(editor.GetVideoFrameByTime(0.2), (uint)other.Markers[0].Frame);
            }
        }

        [Fact]
        public void ExportMP4_WritesTheFileAndCutsToTheRange()
        {
            string outPath = Path.Combine(folder, "export.mp4");
            VideoEditorExportMP4Options opt = new VideoEditorExportMP4Options() { Width = 320, Height = 240, FPS = 30, Quality = 1 };

            Assert.Equal(CommandResult.Success, editor.ExportMP4(editor.GetVideoFrameTime(10), editor.GetVideoFrameTime(19), outPath, opt, "", 0));

            Assert.True(File.Exists(outPath));
            Assert.Equal(10u, editor.GetVideoFramesNumber());
        }

        [Fact]
        public void OpenVideo_FileWithoutMovie_Fails()
        {
            string bad = Path.Combine(folder, "bad.mp4");
            File.WriteAllText(bad, "not a movie");
            using (VideoEditorCore other = new VideoEditorCore())
            {
                Assert.False(other.OpenVideo(bad, null, false, null, TVideoRenderersCore.Auto));
                Assert.False(other.IsOpened);
            }
        }

        /// <summary>
        /// An MP4 with a moov box only: a video track of frames samples of delta ticks at
        /// timescale, and a sound track with the sample entry the engine reads the format from.
        /// </summary>
        static byte[] MakeMp4(int frames, uint timescale, uint delta)
        {
            byte[] video = Box("trak",
                FullBox("tkhd", new byte[72], Be(320u << 16), Be(240u << 16)),
                Box("mdia",
                    FullBox("mdhd", new byte[8], Be(timescale), Be(0u), new byte[4]),
                    FullBox("hdlr", new byte[4], Ascii("vide"), new byte[12]),
                    Box("minf", Box("stbl", FullBox("stts", Be(1u), Be((uint)frames), Be(delta))))));
            byte[] entry = Box("mp4a", new byte[6], Be16(1), new byte[8], Be16(2), Be16(16), new byte[4], Be(48000u << 16));
            byte[] sound = Box("trak",
                FullBox("tkhd", new byte[72], Be(0u), Be(0u)),
                Box("mdia",
                    FullBox("mdhd", new byte[8], Be(48000u), Be(0u), new byte[4]),
                    FullBox("hdlr", new byte[4], Ascii("soun"), new byte[12]),
                    Box("minf", Box("stbl", FullBox("stsd", Be(1u), entry), FullBox("stts", Be(1u), Be(10u), Be(1024u))))));
            return Concat(Box("ftyp", Ascii("isom"), Be(0u)), Box("moov", video, sound));
        }

        static byte[] Box(string type, params byte[][] content)
        {
            byte[] body = Concat(content);
            return Concat(Be((uint)body.Length + 8), Ascii(type), body);
        }

        static byte[] FullBox(string type, params byte[][] content)
        {
            byte[][] all = new byte[content.Length + 1][];
            all[0] = new byte[4]; // version 0, no flags
            Array.Copy(content, 0, all, 1, content.Length);
            return Box(type, all);
        }

        static byte[] Be(uint v) { return new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
        static byte[] Be16(int v) { return new byte[] { (byte)(v >> 8), (byte)v }; }
        static byte[] Ascii(string s) { return Encoding.ASCII.GetBytes(s); }

        static byte[] Concat(params byte[][] parts)
        {
            List<byte> all = new List<byte>();
            foreach (byte[] p in parts)
                all.AddRange(p);
            return all.ToArray();
        }
    }
}
