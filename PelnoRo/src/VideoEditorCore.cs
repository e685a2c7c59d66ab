using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BBGamesRecorderCore;
using BBLogLibraryCore;
using FBXPlayerCore;
using PelnoRo.Sound;
using PelnoRo.Visual;

namespace PelnoRo
{
    /// <summary>
    /// The editor over one opened video or project: it owns the engine (TFBXEditorCore), the undo
    /// history of a project, the sound and visual object managers and the markers, and turns the
    /// editor's commands (speed, freeze, clip, markers, export) into engine operations. Times are
    /// in seconds; the engine counts frames.
    /// A plain video has no undo history; UpdateEditorProject turns it into a project (a folder
    /// under the projects folder, see FBXProject) whose engine state is kept in the project's
    /// editor folder as TFBXUndoRedoManager.FinalStateFileName.
    /// </summary>
    public class VideoEditorCore : IDisposable
    {
        /// <summary>
        /// The account's videos carry the watermark.
        /// </summary>
        public static bool AddWatermark { get; set; }

        /// <summary>
        /// The watermark is a visible object of the project, added on the first edit; otherwise it
        /// is added only to exported files.
        /// </summary>
        public static bool AddWatermarkBeforeV3Mode { get; set; }

        public TFBXEditorCore FBXEditorCore { get; private set; }
        public TFBXUndoRedoManager undoRedoManager { get; private set; }
        public FBXProject fbxProject { get; private set; }
        public SoundManager SoundManager { get; private set; }
        public string OutFilePath { get; private set; }
        public List<VOMarker> Markers { get; private set; }

        private VisualManager visualManager;
        /// <summary>
        /// Created on first use, so that opening a video for sound, export or duration needs no
        /// visual objects.
        /// </summary>
        public VisualManager VisualManager
        {
            get
            {
                if (visualManager == null && IsOpened)
                    visualManager = new VisualManager(this, SoundManager);
                return visualManager;
            }
        }

        public bool IsOpened { get { return FBXEditorCore != null; } }
        public bool IsFBXProject { get { return fbxProject != null; } }

        private bool isClip;
        private TVideoRenderersCore renderer;

        public VideoEditorCore()
        {
            Markers = new List<VOMarker>();
        }

        #region open / close

        /// <summary>
        /// Opens a project when projectPath names an existing project file, otherwise the video
        /// file at path, whose recorded markers are then added. Returns false when nothing could
        /// be opened.
        /// </summary>
        public bool OpenVideo(string path, string projectPath, bool isClip, List<BBRecordMarker> markers, TVideoRenderersCore renderer)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, path = {0}, projectPath = {1}", path, projectPath);

            CloseVideo();
            this.isClip = isClip;
            this.renderer = renderer;
            bool res = false;
            try
            {
                if (!string.IsNullOrEmpty(projectPath) && File.Exists(projectPath))
                {
                    FBXProject project = FBXProject.Load(projectPath);
                    if (project != null)
                    {
                        TFBXEditorCore editor = CreateEditor(project.EditorFolderPath);
                        if (editor.RestoreStateFromFile(GetProjectStatePath(project), 0))
                        {
                            FBXEditorCore = editor;
                            fbxProject = project;
                            undoRedoManager = new TFBXUndoRedoManager(editor);
                            OutFilePath = path ?? project.OutFilePath;
                            res = true;
                        }
                        else
                        {
                            editor.Dispose();
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    TFBXEditorCore editor = CreateEditor(Path.Combine(Path.GetTempPath(), "PelnoRo", Guid.NewGuid().ToString("N")));
                    if (editor.OpenFile(path, renderer, null))
                    {
                        FBXEditorCore = editor;
                        OutFilePath = path;
                        res = true;
                        if (markers != null)
                        {
                            foreach (BBRecordMarker marker in markers)
                            {
                                // Recorded markers carry the MP4 timestamp, in the engine's frame time units.
                                InsertMarker(FBXEditorCore.VideoFrameTimeToMs((ulong)marker.Time) / 1000.0);
                            }
                        }
                    }
                    else
                    {
                        editor.Dispose();
                    }
                }
                if (res)
                {
                    SoundManager = new SoundManager(this);
                    ReloadMarkers();
                }
            }
            catch (Exception e)
            {
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
                CloseVideo();
                res = false;
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", res);
            return res;
        }

        private static TFBXEditorCore CreateEditor(string tempFolder)
        {
            return new TFBXEditorCore(tempFolder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
        }

        private static string GetProjectStatePath(FBXProject project)
        {
            return Path.Combine(project.EditorFolderPath, TFBXUndoRedoManager.FinalStateFileName);
        }

        public void CloseVideo()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            if (FBXEditorCore != null)
            {
                TFBXEditorCore editor = FBXEditorCore;
                FBXEditorCore = null;
                string tempFolder = fbxProject == null ? editor.GetTempFolder() : null;
                editor.Dispose();
                // The temporary folder of a plain video holds only its undo-less work files.
                if (tempFolder != null)
                {
                    try { Directory.Delete(tempFolder, true); } catch (Exception) { }
                }
            }
            undoRedoManager = null;
            fbxProject = null;
            SoundManager = null;
            visualManager = null;
            OutFilePath = null;
            Markers.Clear();

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        public void Dispose()
        {
            CloseVideo();
        }

        /// <summary>
        /// Turns the opened plain video into a project: creates the project with a link (or copy)
        /// of the video in its folder, stores the engine state over that file in it and reopens
        /// the editor on the project. isProjectEmpty tells that the video
        /// had no frames to make a project of.
        /// </summary>
        public bool UpdateEditorProject(string title, string projectsFolder, out bool isProjectEmpty)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, {0}", title);

            isProjectEmpty = !IsOpened || GetVideoFramesNumber() == 0;
            if (isProjectEmpty)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Exit with false, nothing to make a project of");
                return false;
            }
            if (IsFBXProject)
                return true;

            string projectPath;
            FBXProject project = CreateFBXProject(OutFilePath, projectsFolder, out projectPath);
            if (project == null || !SaveProjectSource(project, FBXEditorCore.GetFileName(), Markers.Where(m => m.ObjectId != UInt32.MaxValue).Select(m => m.Frame)))
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Exit with false, failed creating project");
                return false;
            }
            string path = OutFilePath;
            // The reopened engine starts at full volume; the player's level is kept.
            double volume = FBXEditorCore.MasterVolume;
            bool res = OpenVideo(path, project.ProjectPath, isClip, null, renderer);
            if (res)
                FBXEditorCore.MasterVolume = volume;

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", res);
            return res;
        }

        /// <summary>
        /// Links (or copies) video into the project's folder and saves, as the project's state, an
        /// engine opened on that file with markers at markerFrames, so that the project keeps its
        /// source when its output file is deleted.
        /// </summary>
        private unsafe bool SaveProjectSource(FBXProject project, string video, IEnumerable<long> markerFrames)
        {
            string source = Path.Combine(project.RootPath, Path.GetFileName(video));
            bool wasCopied = false;
            fixed (char* pwcSrcFile = video, pwcDstFile = source)
            {
                if (!TFBXEditorCore.CreateHardLinkOrCopyFile(pwcSrcFile, pwcDstFile, &wasCopied))
                    return false;
            }
            using (TFBXEditorCore editor = CreateEditor(project.EditorFolderPath))
            {
                if (!editor.OpenFile(source, renderer, null))
                    return false;
                uint id = 0;
                foreach (long frame in markerFrames)
                {
                    if (!editor.InsertMarker(new TMarkerPropertiesCore() { Frame = (uint)frame }, ref id))
                        return false;
                }
                return editor.SaveStateToFile(GetProjectStatePath(project));
            }
        }

        /// <summary>
        /// A free path for a new video named after title in folder: title.mp4, title_1.mp4, ...
        /// </summary>
        public static string GetNewVideoPath(string title, string folder)
        {
            string name = PrideVex.BBUtils.GetSafeFileName(title, false);
            string path = Path.Combine(folder, name + ".mp4");
            for (int i = 1; File.Exists(path); i++)
            {
                path = Path.Combine(folder, name + "_" + i.ToString() + ".mp4");
            }
            return path;
        }

        /// <summary>
        /// Creates a new empty project for the video outFilePath in its own folder under
        /// projectsFolder; null when it cannot be created.
        /// </summary>
        public static FBXProject CreateFBXProject(string outFilePath, string projectsFolder, out string projectPath)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, {0}", outFilePath);

            projectPath = null;
            try
            {
                string name = Path.GetFileNameWithoutExtension(outFilePath);
                string root = Path.Combine(projectsFolder, name);
                for (int i = 1; Directory.Exists(root); i++)
                {
                    root = Path.Combine(projectsFolder, name + "_" + i.ToString());
                }
                FBXProject project = FBXProject.Create(Path.Combine(root, name + FBXProject.ProjectExtension), outFilePath);
                projectPath = project.ProjectPath;
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit, {0}", projectPath);
                return project;
            }
            catch (Exception e)
            {
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
            }
            return null;
        }

        #endregion

        #region frames and times

        public uint VideoWidth { get { return FBXEditorCore.GetWidth(); } }
        public uint VideoHeight { get { return FBXEditorCore.GetHeight(); } }
        public int VideoFPS { get { return (int)Math.Round(FBXEditorCore.GetPlayFPS()); } }

        /// <summary>
        /// End time of the last frame, in seconds.
        /// </summary>
        public double VideoDuration
        {
            get
            {
                uint count = GetVideoFramesNumber();
                return count == 0 ? 0 : GetVideoFrameTime(count - 1, true);
            }
        }

        public uint GetVideoFramesNumber()
        {
            return FBXEditorCore.GetVideoFramesNumber();
        }

        /// <summary>
        /// Start time of a frame, or its end time when end is set, in seconds. A frame past the
        /// last one gives the end of the video.
        /// </summary>
        public double GetVideoFrameTime(uint frame, bool end = false)
        {
            uint count = GetVideoFramesNumber();
            if (count == 0)
                return 0;
            if (frame >= count)
            {
                frame = count - 1;
                end = true;
            }
            using (TFBXVideoFrameInfo info = FBXEditorCore.GetVideoFrameInfo(frame))
            {
                if (!end)
                    return info.TimeMs / 1000.0;
                // Rounded up to the millisecond like TimeMs, so that the time maps back to the
                // frame that starts there.
                ulong time = info.Time + info.Duration;
                ulong ms = FBXEditorCore.VideoFrameTimeToMs(time);
                if (FBXEditorCore.VideoFrameTimeFromMs(ms) < time)
                    ms++;
                return ms / 1000.0;
            }
        }

        /// <summary>
        /// The frame shown at time seconds; times outside the video give the first or last frame.
        /// </summary>
        public uint GetVideoFrameByTime(double time)
        {
            uint count = GetVideoFramesNumber();
            if (count == 0 || time <= 0)
                return 0;
            // Compared after rounding to the millisecond, so a time just before the end is the last frame.
            double ms = Math.Round(time * 1000.0);
            if (ms >= Math.Round(VideoDuration * 1000.0))
                return count - 1;
            return FBXEditorCore.FindVideoFrameIndexByTimeMs((ulong)ms);
        }

        public TFBXVideoFrameInfo[] GetVideoFramesInfo()
        {
            if (!IsOpened)
                return null;
            uint count = GetVideoFramesNumber();
            TFBXVideoFrameInfo[] info = new TFBXVideoFrameInfo[count];
            for (uint f = 0; f < count; f++)
            {
                info[f] = FBXEditorCore.GetVideoFrameInfo(f);
            }
            return info;
        }

        public uint GetCurrentFrame()
        {
            return FBXEditorCore.GetCurrentFrame();
        }

        public void SeekFrame(uint frame)
        {
            FBXEditorCore.SeekFrame(frame);
        }

        public void Refresh()
        {
            if (IsOpened)
                FBXEditorCore.Refresh();
        }

        #endregion

        #region edit commands

        /// <summary>
        /// Changes the speed of start..end by ratio: above 1 each frame is shown ratio times (slow
        /// motion), below 1 only every (1 / ratio)-th frame is kept (timelapse).
        /// </summary>
        public CommandResult ChangeSpeed(TOpticalFlowAlgorithmCore algorithm, double start, double end, double ratio)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, {0} - {1}, ratio {2}", start, end, ratio);

            uint first = GetVideoFrameByTime(start);
            uint last = GetVideoFrameByTime(end);
            if (last < first || ratio <= 0)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, empty range");
                return CommandResult.Failed;
            }
            bool res = true;
            if (ratio > 1)
            {
                int repeats = (int)Math.Round(ratio) - 1;
                // From the last frame back, so the indices still to do are not moved by the copies.
                for (long f = last; f >= first && res; f--)
                {
                    for (int i = 0; i < repeats && res; i++)
                    {
                        res = FBXEditorCore.RepeatFrames((uint)f, (uint)f);
                    }
                }
            }
            else if (ratio < 1)
            {
                int step = (int)Math.Round(1.0 / ratio);
                for (long f = last; f > first && res; f--)
                {
                    if ((f - first) % step != 0)
                        res = FBXEditorCore.DeleteFrames((uint)f, (uint)f);
                }
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", res);
            return res ? CommandResult.Success : CommandResult.Failed;
        }

        /// <summary>
        /// Holds the frame at position for seconds.
        /// </summary>
        public CommandResult Freeze(double position, double seconds)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, {0}, {1} s", position, seconds);
            bool res = FBXEditorCore.FreezeFrame(GetVideoFrameByTime(position), seconds);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", res);
            return res ? CommandResult.Success : CommandResult.Failed;
        }

        /// <summary>
        /// Keeps only start..end, writes it as a new video in savePath and makes a new project of
        /// that video in projectsFolder. The caller undoes the cut afterwards.
        /// </summary>
        public CommandResult SaveClip(double start, double end, string savePath, string projectsFolder, out string videoPath, out string projectPath, out BBMP4Info mp4Info)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, {0} - {1}", start, end);

            videoPath = GetNewVideoPath(Path.GetFileNameWithoutExtension(OutFilePath), savePath);
            projectPath = null;
            mp4Info = null;
            if (!FBXEditorCore.CropFrames(GetVideoFrameByTime(start), GetVideoFrameByTime(end)))
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, failed cropping frames");
                return CommandResult.Failed;
            }
            CommandResult res = Encode(videoPath, VideoWidth, VideoHeight, VideoFPS, 0, false, false);
            if (res == CommandResult.Success)
            {
                FBXProject project = CreateFBXProject(videoPath, projectsFolder, out projectPath);
                mp4Info = BBMP4Info.GetInfo(videoPath);
                if (project == null || !SaveProjectSource(project, videoPath, new long[0]) || mp4Info == null)
                    res = CommandResult.Failed;
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", res);
            return res;
        }

        #endregion

        #region markers

        private VOMarker InsertMarker(double time)
        {
            uint frame = GetVideoFrameByTime(time);
            uint id = 0;
            if (!FBXEditorCore.InsertMarker(new TMarkerPropertiesCore() { Frame = frame }, ref id))
                return null;
            return new VOMarker() { ObjectId = id, Frame = frame, Time = GetVideoFrameTime(frame) };
        }

        public CommandResult AddMarker(double time)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, {0}", time);
            VOMarker marker = InsertMarker(time);
            if (marker != null)
                Markers.Add(marker);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
            return marker != null ? CommandResult.Success : CommandResult.Failed;
        }

        /// <summary>
        /// A marker set during playback: it is only listed (ObjectId UInt32.MaxValue) and becomes a
        /// real marker when playback ends.
        /// </summary>
        public void AddRawMarker(double time)
        {
            Markers.Add(new VOMarker() { ObjectId = UInt32.MaxValue, Frame = GetVideoFrameByTime(time), Time = time });
        }

        public CommandResult DeleteMarker(VOMarker marker)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            bool res = FBXEditorCore.RemoveObjectById(marker.ObjectId);
            if (res)
                Markers.Remove(marker);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", res);
            return res ? CommandResult.Success : CommandResult.Failed;
        }

        /// <summary>
        /// Lists the markers the engine holds, after an edit moved or removed frames.
        /// </summary>
        public void ReloadMarkers()
        {
            Markers.Clear();
            foreach (TMarkerPropertiesCore m in FBXEditorCore.GetMarkerObjectsList())
            {
                Markers.Add(new VOMarker() { ObjectId = m.ObjectId, Frame = m.Frame, Time = GetVideoFrameTime(m.Frame) });
            }
        }

        #endregion

        #region export

        /// <summary>
        /// Writes start..end as an MP4 file. The cut stays in the editor; the caller undoes it.
        /// </summary>
        public CommandResult ExportMP4(double start, double end, string path, VideoEditorExportMP4Options options, string encoder, uint adapterId)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, {0} - {1}, {2}, encoder {3}, adapter {4}", start, end, path, encoder, adapterId);
            CommandResult res = CropForExport(start, end);
            if (res == CommandResult.Success)
                res = Encode(path, options.Width, options.Height, options.FPS, options.Quality, false, false);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", res);
            return res;
        }

        /// <summary>
        /// Writes start..end as a GIF file. The cut stays in the editor; the caller undoes it.
        /// </summary>
        public CommandResult ExportGIF(double start, double end, string path, VideoEditorExportGIFOptions options, string encoder, uint adapterId)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, {0} - {1}, {2}", start, end, path);
            CommandResult res = CropForExport(start, end);
            if (res == CommandResult.Success)
                res = Encode(path, options.Width, options.Height, options.FPS, 0, true, options.Loop);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", res);
            return res;
        }

        /// <summary>
        /// Renders the whole project to path, the recording's output file, and records it as the
        /// project's output.
        /// </summary>
        public CommandResult UpdateSourceVideo(ref string path, string encoder, uint adapterId, int quality)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, {0}", path);
            CommandResult res = Encode(path, VideoWidth, VideoHeight, VideoFPS, quality, false, false);
            if (res == CommandResult.Success)
            {
                OutFilePath = path;
                if (fbxProject != null)
                {
                    fbxProject.OutFilePath = path;
                    fbxProject.Save();
                }
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", res);
            return res;
        }

        private CommandResult CropForExport(double start, double end)
        {
            if (start <= 0 && end >= VideoDuration)
                return CommandResult.Success;
            return FBXEditorCore.CropFrames(GetVideoFrameByTime(start), GetVideoFrameByTime(end)) ? CommandResult.Success : CommandResult.Failed;
        }

        /// <summary>
        /// Has the engine write the edited movie to path. A size or rate of 0 keeps the video's
        /// own. Outside the project mode the watermark is put on for the export only.
        /// </summary>
        private CommandResult Encode(string path, uint width, uint height, int fps, int quality, bool gif, bool loop)
        {
            bool exportWatermark = NeedWatermark() && !AddWatermarkBeforeV3Mode;
            if (exportWatermark)
                AddExportWatermark();
            bool res = FBXEditorCore.Export(path, width == 0 ? VideoWidth : width, height == 0 ? VideoHeight : height, (uint)(fps == 0 ? VideoFPS : fps), quality, gif, loop);
            if (exportWatermark)
                DeleteExportWatermark();
            return res ? CommandResult.Success : CommandResult.Failed;
        }

        #endregion

        #region watermark

        public bool NeedWatermark()
        {
            return AddWatermark;
        }

        /// <summary>
        /// Whether files written now carry the watermark.
        /// </summary>
        public bool HasWatermark()
        {
            if (!NeedWatermark())
                return false;
            return !AddWatermarkBeforeV3Mode || VisualManager.WatermarkObject != null;
        }

        /// <summary>
        /// In the project mode the watermark object follows NeedWatermark.
        /// </summary>
        public void UpdateWatermark()
        {
            if (!AddWatermarkBeforeV3Mode)
                return;
            if (NeedWatermark())
            {
                if (VisualManager.WatermarkObject == null)
                    VisualManager.AddWatermark();
            }
            else if (VisualManager.WatermarkObject != null)
            {
                VisualManager.DeleteWatermark();
            }
        }

        private void AddExportWatermark()
        {
            VisualManager.AddWatermark();
        }

        private void DeleteExportWatermark()
        {
            VisualManager.DeleteWatermark();
        }

        #endregion

        #region images and sounds

        public CommandResult CreateFinalImageFromGifStream(TImagePropertiesCore ip, int width, int height, double opacity, double angle, bool flipHoriz, bool flipVert)
        {
            return ip.CreateFinalImageFromGifStream(width, height, opacity, angle, flipHoriz, flipVert, null) ? CommandResult.Finished : CommandResult.Failed;
        }

        public void UpdateFinalImageFromGifStream(TImageObjectsListCore list, uint objectId, int width, int height, double opacity, double angle, bool flipHoriz, bool flipVert)
        {
            list.UpdateFinalImageFromGifStream(objectId, (uint)width, (uint)height, opacity, angle, flipHoriz, flipVert, null);
        }

        /// <summary>
        /// Converts a sound file to a PCM WAV file of the given channels, sample size (bits) and
        /// frequency; durationMs receives the source length.
        /// </summary>
        public CommandResult ConvertMediaFileToWav(string source, string wavPath, ref ulong durationMs, uint channels, uint sampleSize, uint frequency)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, {0} -> {1}, {2} ch, {3} bit, {4} Hz", source, wavPath, channels, sampleSize, frequency);
            try
            {
                using (NAudio.Wave.WaveStream reader = OpenMediaFile(source))
                {
                    durationMs = (ulong)reader.TotalTime.TotalMilliseconds;
                    NAudio.Wave.ISampleProvider samples = NAudio.Wave.WaveExtensionMethods.ToSampleProvider(reader);
                    if (samples.WaveFormat.Channels == 1 && channels == 2)
                        samples = new NAudio.Wave.SampleProviders.MonoToStereoSampleProvider(samples);
                    else if (samples.WaveFormat.Channels == 2 && channels == 1)
                        samples = new NAudio.Wave.SampleProviders.StereoToMonoSampleProvider(samples);
                    if (samples.WaveFormat.SampleRate != frequency)
                        samples = new NAudio.Wave.SampleProviders.WdlResamplingSampleProvider(samples, (int)frequency);
                    NAudio.Wave.IWaveProvider wave;
                    if (sampleSize == 32)
                        wave = new NAudio.Wave.SampleProviders.SampleToWaveProvider(samples);
                    else if (sampleSize == 24)
                        wave = new NAudio.Wave.SampleProviders.SampleToWaveProvider24(samples);
                    else
                        wave = new NAudio.Wave.SampleProviders.SampleToWaveProvider16(samples);
                    NAudio.Wave.WaveFileWriter.CreateWaveFile(wavPath, wave);
                }
            }
            catch (Exception e)
            {
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with Failed");
                return CommandResult.Failed;
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with Success, {0} ms", durationMs);
            return CommandResult.crSuccess;
        }

        private static NAudio.Wave.WaveStream OpenMediaFile(string source)
        {
            if (string.Equals(Path.GetExtension(source), ".wav", StringComparison.OrdinalIgnoreCase))
                return new NAudio.Wave.WaveFileReader(source);
            return new NAudio.Wave.MediaFoundationReader(source);
        }

        #endregion
    }
}
