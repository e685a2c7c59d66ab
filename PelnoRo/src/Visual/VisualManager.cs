/*
 * Mirrors the editor core's image objects as a local list of text-box and sticker overlays and
 * keeps that list in step with the video. The watermark is held apart from the list. Per-frame
 * effects are grouped into time ranges, objects are given timeline rows, and objects get compact
 * depth numbers. Add, delete and edit each keep three things in line: the core image, the
 * sticker's linked sound object, and the freeze-frame spans cut into the video. Editing is a pair
 * of calls: StartEditObject puts a live control over a hidden object, and StopEditObject writes it
 * back or discards it. After most changes the frame cache is cleared and timeline rows are
 * recalculated.
 */
using BBCustomControls;
using BBLogLibraryCore;
using PelnoRo.Sound;
using FBXPlayerCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PelnoRo.Visual
{
    public class VisualManager
    {
        /// <summary>
        /// Next depth handed out when AddVisualObject is called with depth 0. RecalcObjectDepth and
        /// ChangeDepth set it to the object count, and ClearObjects sets it to 0.
        /// </summary>
        uint globalDepth;
        /// <summary>
        /// Frame number that lastObjectsAtTime was built for.
        /// </summary>
        uint lastFrame;
        /// <summary>
        /// Deferred LINQ query, not a snapshot. Each enumeration re-reads Objects and their depths,
        /// so only the frame filter is cached. Null forces a rebuild on the next ObjectsAtTime
        /// call.
        /// </summary>
        IEnumerable<VisualObject> lastObjectsAtTime = null;

        public VideoEditorCore EditorCore { get; private set; }
        public TFBXEditorCore FBXEditorCore { get { return EditorCore.FBXEditorCore; } }
        public SoundManager SoundManager { get; private set; }
        public TImageObjectsListCore FBXObjectsList { get; private set; }

        /// <summary>
        /// Every object except the watermark, which LoadObjects and AddVisualObject keep out of
        /// this list.
        /// </summary>
        public List<VisualObject> Objects { get; private set; }
        public List<VisualEffect> Effects { get; private set; }
        /// <summary>
        /// Number of timeline rows needed, set by RecalcTimelineLevels to the highest row index
        /// plus one, or 0 when no timed object exists.
        /// </summary>
        public int TimelineLevels { get; private set; }
        public VisualObject WatermarkObject { get; private set; }
        public IEnumerable<VisualObject> ObjectsVisibleAtTimeline { get { return Objects.Where(x => !x.voBase.FixedOverlay); } }

        /// <summary>
        /// Duration given to an object when StopEditObject turns a fixed overlay back into a timed
        /// object.
        /// </summary>
        public static readonly double DefaultObjectDuration = 3;

        /// <summary>
        /// LoadObjects must run before LoadEffects, because freeze-frame effects look up their
        /// owning object in Objects.
        /// </summary>
        public VisualManager(VideoEditorCore editorCore, SoundManager soundManager)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            EditorCore = editorCore;
            SoundManager = soundManager;
            Objects = new List<VisualObject>();
            Effects = new List<VisualEffect>();
            LoadObjects();
            LoadEffects();

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Walks every video frame and merges runs of consecutive frames with the same non-copy
        /// effect into one VisualEffect. Start is the first frame's start time and End is the last
        /// frame's end time. Freeze-frame runs are also split by owning object. Example: frames 2-4
        /// are frozen and covered by object 7, frames 5-6 are frozen with no owner, giving two
        /// effects with ObjectId 7 and -1. A null frame info or a copy effect ends the current run.
        /// </summary>
        public void LoadEffects()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            Effects.Clear();
            VisualEffect curVE = null;
            TFBXVideoFrameInfo[] framesInfo = EditorCore.GetVideoFramesInfo();
            if (framesInfo != null)
            {
                for (uint f = 0; f < framesInfo.Count(); ++f)
                {
                    var fii = framesInfo[f];

                    if (fii != null && fii.Effect != TMP4VideoFrameEffectCore.veCopyFromSource)
                    {
                        // A run continues only while the effect type is unchanged; a type change
                        // opens a new effect.
                        bool newVE = (curVE == null)
                            || curVE.Type != fii.Effect;
                        int newObjId = -1;

                        if (fii.Effect == TMP4VideoFrameEffectCore.veFreezeFrame)
                        {
                            // First freeze-frame object whose frame range [StartFrame, StartFrame
                            // + LengthInFrames) holds f. Objects with LengthInFrames 0 never match
                            // here.
                            var fo = Objects.FirstOrDefault(x => x.voBase.FreezeFrames && x.StartFrame <= f && x.StartFrame + x.LengthInFrames > f);
                            // For a run of the same type, a change of owning object, or a change
                            // between owned and unowned, still starts a new effect.
                            if (!newVE && curVE != null)
                            {
                                if (fo != null)
                                {
                                    newVE = (curVE.ObjectId != (int)fo.Id);
                                }
                                else
                                {
                                    newVE = (curVE.ObjectId != -1);
                                }
                            }
                            if (fo != null)
                            {
                                newObjId = (int)fo.Id;
                            }
                        }
                        if (newVE)
                        {
                            curVE = new VisualEffect
                            {
                                Start = EditorCore.GetVideoFrameTime(f, false),
                                Type = fii.Effect,
                                ObjectId = newObjId
                            };
                            Effects.Add(curVE);
                        }
                        // End moves forward on every frame of the run, so it ends up at the end
                        // time of the run's last frame.
                        curVE.End = EditorCore.GetVideoFrameTime(f, true);
                    }
                    else
                    {
                        // Breaking the run here makes the next effect frame start a fresh
                        // VisualEffect even if its type matches the previous one.
                        curVE = null;
                    }
                }
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Rebuilds Objects from the editor core's current image list. If several images carry the
        /// watermark flag, the last one becomes WatermarkObject. Timeline rows are computed, then
        /// depths are packed to 0..n-1 in their existing order.
        /// </summary>
        public void LoadObjects()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            WatermarkObject = null;
            Objects.Clear();
            FBXObjectsList = FBXEditorCore.GetImageObjectsList();
            foreach (TImagePropertiesCore io in FBXObjectsList)
            {
                VisualObject obj = new VisualObject(this, io.ObjectId);
                if (obj.voBase.Watermark)
                {
                    WatermarkObject = obj;
                }
                else
                {
                    Objects.Add(obj);
                }
            }
            RecalcTimelineLevels();
            RecalcObjectDepth();

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Clears only the local list, the cache and the depth counter. The editor core's images,
        /// FBXObjectsList and WatermarkObject are left as they are.
        /// </summary>
        public void ClearObjects()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            Objects.Clear();
            ResetCache();
            globalDepth = 0;

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Returns the objects showing at the frame that holds pos, top-most first (highest Depth).
        /// LengthInFrames 0 means the object runs to the end of the video. Example: frame 10 and an
        /// object with StartFrame 5 and length 5 covers frames 5-9, so it is excluded.
        /// </summary>
        public IEnumerable<VisualObject> ObjectsAtTime(double pos)
        {
            uint frame = EditorCore.GetVideoFrameByTime(pos);
            // The query is rebuilt only when the frame changes or ResetCache has cleared it.
            if (lastObjectsAtTime == null || frame != lastFrame)
            {
                lastObjectsAtTime = Objects
                    .Where(x => frame >= x.StartFrame && (x.LengthInFrames == 0 || frame < x.StartFrame + x.LengthInFrames))
                    .OrderByDescending(x => x.Depth);
                lastFrame = frame;
            }
            return lastObjectsAtTime;
        }
        /// <summary>
        /// Half-open overlap test in time units between [pos, pos+len) and each object's span;
        /// Duration 0 is taken to last until VideoDuration. Example: pos 2, len 3 and an object at
        /// 4 lasting 2 give max 4 &lt; min 5, so it overlaps. An object starting at 5 only touches
        /// the range and is excluded.
        /// </summary>
        public IEnumerable<VisualObject> ObjectsAtTimePeriod(double pos, double len)
        {
            return Objects.Where(x => Math.Max(pos, x.Position) <
                Math.Min(pos + len, x.Duration == 0 ? EditorCore.VideoDuration : x.Position + x.Duration));
        }

        /// <summary>
        /// skipObj lets an object being edited be left out of its own intersection check.
        /// </summary>
        public bool HasFreezeFrameObjectsAt(double pos, double len, VisualObject skipObj = null)
        {
            if (ObjectsAtTimePeriod(pos, len).Count(x => x.voBase.FreezeFrames && x != skipObj) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hit test at a point. ObjectsAtTime is sorted top-most first, so the first match is the
        /// visible top object. Hidden objects, such as the one under edit, are passed over.
        /// </summary>
        public VisualObject ObjectAtPoint(double pos, Point pnt)
        {
            var objs = ObjectsAtTime(pos);
            if (objs != null)
            {
                foreach (var o in objs)
                {
                    if (o.Visible && o.voBase != null && o.voBase.Contains(pnt))
                    {
                        return o;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Renders at 96 DPI, so the pixel size equals the size in device-independent units. Width
        /// and height are rounded to whole pixels. The premultiplied Pbgra32 render is converted to
        /// straight Bgra32 before it is returned.
        /// </summary>
        private BitmapSource GetControlBitmapSource(FrameworkElement control, Size size)
        {
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)Math.Round(size.Width),
                (int)Math.Round(size.Height), 96, 96, PixelFormats.Pbgra32);
            bmp.Render(control);
            FormatConvertedBitmap cbmp = new FormatConvertedBitmap();
            cbmp.BeginInit();
            cbmp.Source = bmp;
            cbmp.DestinationFormat = PixelFormats.Bgra32;
            cbmp.EndInit();

            return cbmp;
        }

        /// <summary>
        /// Builds a throwaway control for the object and lays it out by hand at its bounding size,
        /// then renders it. The control is never placed in a visual tree, so Measure, Arrange and
        /// UpdateLayout must run before Render. Returns null for object types CreateVObjectControl
        /// does not handle.
        /// </summary>
        private BitmapSource GetVObjectBitmapSource(VOBase obj, bool updateProps)
        {
            VOBaseControl vc = CreateVObjectControl(obj);

            if (vc != null)
            {
                vc.IsEditMode = false;
                vc.Margin = new Thickness(0);
                vc.VerticalAlignment = VerticalAlignment.Center;
                vc.HorizontalAlignment = HorizontalAlignment.Center;
                Size size = vc.GetBoundingSize();
                vc.Measure(size);
                vc.Arrange(new Rect(size));
                vc.UpdateLayout();
                BitmapSource bs = GetControlBitmapSource(vc, size);
                // With updateProps, the values the control computed are written back into obj.
                // Origin is saved and restored around GetProperties so the object keeps its
                // placement.
                if (updateProps)
                {
                    Point pt = obj.Origin;
                    vc.GetProperties(obj, out bool _);
                    obj.Origin = pt;
                }
                return bs;
            }
            return null;
        }

        /// <summary>
        /// Maps a VOBase to its editing control. Only VOTextBox and VOSticker are handled; any
        /// other type yields null. SetProperties runs before UpdateDefaultSettings.
        /// </summary>
        public VOBaseControl CreateVObjectControl(VOBase obj)
        {
            VOBaseControl vc = null;
            if (obj is VOTextBox)
            {
                vc = new VOTextBoxControl();
            }
            else if (obj is VOSticker)
            {
                vc = new VOStickerControl();
            }
            if (vc != null)
            {
                vc.SetProperties(obj);
                vc.UpdateDefaultSettings();
            }
            return vc;
        }

        /// <summary>
        /// A null path returns null without logging an error. On success, soundPath is overwritten
        /// with the SourcePath as the sound manager left it, so the caller's field matches the
        /// created sound.
        /// </summary>
        SoundObject AddSound(double pos, ref string soundPath)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            
            if(soundPath == null)
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with null, no soundSource");
                return null;
            }

            var soundBase = new SoundBase() { SourcePath = soundPath };
            var newSound = SoundManager.AddSoundObject(pos, soundBase);
            if(newSound != null)
            {
                soundPath = soundBase.SourcePath;
            }
            else
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Failed adding sound");
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");

            return newSound;
        }

        /// <summary>
        /// Creates a sound from a stream instead of a path. A null stream returns null before
        /// anything is added.
        /// </summary>
        SoundObject AddSound(double pos, System.IO.Stream soundStream)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            if (soundStream == null)
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with soundStream = null");
                return null;
            }

            var soundBase = new SoundBase();
            var newSound = SoundManager.AddSoundObjectFromStream(pos, soundBase, soundStream);
            if (newSound == null)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Failed adding sound");
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");

            return newSound;
        }

        /// <summary>
        /// Creates a core image for obj and wraps it in a VisualObject. The steps are: normalise
        /// fixed overlays, reject overlapping freeze-frame objects, convert time to frames, attach
        /// a sticker's sound, build the final image, then insert. Every failure after the sound is
        /// created deletes that sound again, so a failed add leaves no sound behind. Returns the
        /// outcome; visualObject is set only on success.
        /// </summary>
        public VisualObjectEditResult AddVisualObject(double pos, double duration, VOBase obj, out VisualObject visualObject, uint depth = 0)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            visualObject = null;

            // Fixed overlays cover the whole video at position 0 with open-ended length and never
            // freeze frames.
            if (obj.FixedOverlay)
            {
                obj.FreezeFrames = false;
                pos = 0;
                duration = 0;
            }

            if (obj.FreezeFrames && HasFreezeFrameObjectsAt(pos, duration))
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit, has other object with Freeze Frames");
                return VisualObjectEditResult.FreezeFrameIntersect;
            }

            uint startFrame = EditorCore.GetVideoFrameByTime(pos);
            uint renderFrames = 0;
            // Duration 0 leaves renderFrames at 0, the open-ended length that ObjectsAtTime and
            // RecalcTimelineLevels treat as running to the end.
            if (duration > 0)
            {
                // Start time of the last frame. An end past it is clamped to run to the final
                // frame. Example: 100 frames and startFrame 90 give 10 frames.
                var calcDuration = EditorCore.GetVideoFrameTime(EditorCore.GetVideoFramesNumber() - 1, false);
                if (pos + duration > calcDuration)
                {
                    renderFrames = Math.Max(1, EditorCore.GetVideoFramesNumber() - startFrame);
                }
                else
                {
                    var endFrame = EditorCore.GetVideoFrameByTime(pos + duration);
                    // Length is at least one frame even when pos and pos + duration fall in the
                    // same frame.
                    renderFrames = Math.Max(1, endFrame - startFrame);
                }
            }
            // Fade lengths are converted to frame counts within the range just computed.
            uint fadeIn = VisualObject.CalcFadeIn(EditorCore, startFrame, renderFrames, obj.FadeIn);
            uint fadeOut = VisualObject.CalcFadeOut(EditorCore, startFrame, renderFrames, obj.FadeOut);
            SoundObject soundObject = null;
            if (obj is VOSticker)
            {
                VOSticker st = (obj as VOSticker);
                // A sticker that already points to a sound gets a new sound built from that
                // sound's stream. The source path is copied over, and the sticker is then
                // repointed to the new sound.
                if (st.SoundObjectId != -1)
                {
                    var sourceSound = SoundManager.GetObjectById((uint)st.SoundObjectId);
                    if (sourceSound != null)
                    {
                        soundObject = AddSound(pos, sourceSound.SoundStream);
                        if (soundObject != null)
                        {
                            soundObject.soundBase.SourcePath = sourceSound.soundBase.SourcePath;
                        }
                        else
                        {
                            BBLog.Error(MethodBase.GetCurrentMethod(), "Failed adding sound stream");
                            return VisualObjectEditResult.SoundError;
                        }
                    }
                }
                else if (st.SoundSourcePath != null)
                {
                    soundObject = AddSound(pos, ref st.SoundSourcePath);
                    if (soundObject == null)
                    {
                        BBLog.Error(MethodBase.GetCurrentMethod(), "Failed adding sound");
                        return VisualObjectEditResult.SoundError;
                    }
                }
                if(soundObject != null)
                {
                    st.SoundObjectId = soundObject.Id;
                }
            }
            TImagePropertiesCore ip = new TImagePropertiesCore();
            bool detachStream = false;
            bool useOwnerStream = false;
            if (obj is VOSticker)
            {
                VOSticker st = (obj as VOSticker);
                // A BitmapImage with a UriSource is reopened here. Pack URIs are read from
                // application resources, and other URIs are opened as local files. detachStream
                // marks that this method owns the stream and must dispose it.
                if (st.SourceImage is BitmapImage)
                {
                    if ((st.SourceImage as BitmapImage).UriSource != null)
                    {
                        if ((st.SourceImage as BitmapImage).UriSource.Scheme == "pack")
                        {
                            ip.pSourceImageStream = Application.GetResourceStream((st.SourceImage as BitmapImage).UriSource).Stream;
                        }
                        else
                        {
                            ip.pSourceImageStream = new FileStream((st.SourceImage as BitmapImage).UriSource.LocalPath, FileMode.Open, FileAccess.Read);
                        }
                        detachStream = true;
                    }
                    else if(obj.Owner != null)
                    {
                        useOwnerStream = true;
                    }
                }
            }

            // Animated stickers get their final image built by the editor core from the GIF
            // stream, using the size, opacity, angle and flips. Other objects are rendered through
            // their WPF control.
            if ((obj is VOSticker) && (obj as VOSticker).IsAnimated)
            {
                var result = EditorCore.CreateFinalImageFromGifStream(ip, (int)obj.Size.Width, (int)obj.Size.Height,
                    obj.Opacity, obj.Angle, obj.FlipHoriz, obj.FlipVert);
                if(result != CommandResult.Finished)
                {
                    BBLog.Info(MethodBase.GetCurrentMethod(), "EditorCore.CreateFinalImageFromGifStream returned {0}", result);
                    if (ip.pSourceImageStream != null && detachStream)
                    {
                        ip.pSourceImageStream.Dispose();
                    }
                    if (soundObject != null)
                    {
                        SoundManager.DeleteSoundObject(soundObject);
                    }
                    return VisualObjectEditResult.Cancel;
                }
            }
            else
            {
                BitmapSource bs = GetVObjectBitmapSource(obj, true);
                if (bs == null)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Failed GetVObjectBitmapSource");
                    if (ip.pSourceImageStream != null && detachStream)
                    {
                        ip.pSourceImageStream.Dispose();
                    }
                    if (soundObject != null)
                    {
                        SoundManager.DeleteSoundObject(soundObject);
                    }
                    return VisualObjectEditResult.Failed;
                }
                ip.pFinalImage = bs;
            }

            if(useOwnerStream)
            {
                ip.pSourceImageStream = obj.Owner.SourceImageStream;
            }

            ip.UserData = (uint)obj.VOType;
            ip.pCustomProperties = obj;
            ip.Left = (int)Math.Round(obj.Origin.X);
            ip.Top = (int)Math.Round(obj.Origin.Y);
            ip.FadeInFrames = fadeIn;
            ip.FadeOutFrames = fadeOut;
            ip.StartFrame = startFrame;
            ip.LengthInFrames = renderFrames;
            // Depth 0 means the next free depth, which puts the object above all current ones. An
            // explicit depth is kept as given; AddWatermark passes uint.MaxValue.
            if (depth == 0)
            {
                ip.Depth = globalDepth++;
            }
            else
            {
                ip.Depth = depth;
            }
            uint newObjId = 0;
            // The core returns the new image id in newObjId.
            if (FBXEditorCore.InsertImage(ip, ref newObjId))
            {
                visualObject = new VisualObject(this, newObjId);
                if (!visualObject.voBase.Watermark)
                {
                    Objects.Add(visualObject);
                }
                // The object id must be set after the image was created
                if (soundObject != null)
                {
                    // Links the sound back to its image so the two can be found from each other.
                    soundObject.soundBase.ParentVOId = newObjId;
                    soundObject.UpdateCustomProps();
                }
                // The object set changed, so the frame cache is cleared and timeline rows are
                // recalculated.
                ResetCache();
                RecalcTimelineLevels();
            }
            else
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Failed FBXEditorCore.InsertImage");
                if(soundObject != null)
                {
                    SoundManager.DeleteSoundObject(soundObject);
                }
                return VisualObjectEditResult.Failed;
            }
            // Streams opened in this method are released once the image exists.
            if (ip.pSourceImageStream != null && detachStream)
            {
                ip.pSourceImageStream.Dispose();
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with success");

            return VisualObjectEditResult.Success;
        }

        /// <summary>
        /// Deletes the core image of obj, then its linked sound. For a freezing object, its frozen
        /// frames are cut from the video and effects are rebuilt. Depths are re-packed and timeline
        /// rows recalculated. Returns false, and changes nothing locally, if obj.Delete fails.
        /// </summary>
        public bool DeleteVisualObject(VisualObject obj)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            
            SoundObject soundObject = null;
            // The sound and the freeze range are read before Delete and used only once Delete has
            // succeeded.
            if (obj.VOType == VOType.VOSticker)
            {
                VOSticker st = obj.voBase as VOSticker;
                if (st.SoundObjectId >= 0)
                {
                    soundObject = SoundManager.GetObjectById((uint)st.SoundObjectId);
                }
            }
            var freezeFrames = obj.voBase.FreezeFrames;
            var objStart = obj.StartFrame;
            var objLen = obj.LengthInFrames;

            var res = obj.Delete();

            if (res)
            {
                Objects.Remove(obj);
                if (soundObject != null)
                {
                    SoundManager.DeleteSoundObject(soundObject);
                }
                if (freezeFrames)
                {
                    RemoveFreezeFrames(objStart, objLen);
                    LoadEffects();
                }
                // Packs depths back to 0..n-1 to close the gap left by the removed object.
                RecalcObjectDepth();
                RecalcTimelineLevels();
                ResetCache();
            }
            else
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Failed FBXObjectsList.RemoveById");
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", res);

            return res;
        }

        /// <summary>
        /// Builds the watermark sticker from a bundled image. It is scaled to 1/6.5 of the video
        /// width, centred horizontally and placed 5 units from the top. Example: video 1300 wide
        /// and image 400x100 give scale 0.5, size 200x50 and origin (550, 5).
        /// </summary>
        public VOSticker GetWatermarkSticker()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            var source = new BitmapImage(new Uri("pack://application:,,,/PelnoRo;component/Images/Watermark.png", UriKind.RelativeOrAbsolute));
            Size sz = new Size(source.Width, source.Height);
            double scale = EditorCore.VideoWidth / 6.5 / sz.Width;
            sz.Width *= scale;
            sz.Height *= scale;
            var wm = new VOSticker
            {
                Origin = new Point((EditorCore.VideoWidth - sz.Width) / 2, 5),
                Size = sz,
                SourceImage = source,
                FixedOverlay = true,
                Watermark = true
            };

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");

            return wm;
        }

        /// <summary>
        /// Replaces any existing watermark. Depth uint.MaxValue puts it above every object.
        /// WatermarkObject is set only when the add succeeds.
        /// </summary>
        public void AddWatermark()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            DeleteWatermark();
            var wm = GetWatermarkSticker();
            VisualObject vObj = null;
            if (AddVisualObject(0, 0, wm, out vObj, uint.MaxValue) == VisualObjectEditResult.Success)
            {
                WatermarkObject = vObj;
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Removes the watermark's core image. Objects.Remove inside DeleteVisualObject finds
        /// nothing, since the watermark is not in the list.
        /// </summary>
        public void DeleteWatermark()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            if (WatermarkObject != null)
            {
                DeleteVisualObject(WatermarkObject);
                WatermarkObject = null;
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Moves and resizes obj. On success, a sticker's linked sound is moved to the same
        /// position with duration 0. A null obj returns Failed.
        /// </summary>
        public VisualObjectEditResult SetPositionAndDuration(VisualObject obj, double position, double duration)
        {
            VisualObjectEditResult res = VisualObjectEditResult.Failed;
            if (obj != null)
            {
                res = obj.SetPositionAndDuration(position, duration);
                if (res == VisualObjectEditResult.Success &&
                    obj.voBase is VOSticker)
                {
                    VOSticker vst = obj.voBase as VOSticker;
                    if (vst.SoundObjectId >= 0)
                    {
                        var so = SoundManager.GetObjectById((uint)vst.SoundObjectId);
                        if (so != null)
                        {
                            so.SetPositionAndDuration(position, 0);
                            so.UpdateCustomProps();
                        }
                    }
                }
                // On success the frame cache is cleared and timeline rows are recalculated.
                if (res == VisualObjectEditResult.Success)
                {
                    ResetCache();
                    RecalcTimelineLevels();
                }
            }

            return res;
        }

        /// <summary>
        /// Assigns timeline rows greedily in Id order. An object takes the lowest row not used by
        /// any earlier object it overlaps in time. Open-ended objects (LengthInFrames 0) stay on
        /// row 0 and do not count toward TimelineLevels. Example: A 0-5 gets row 0, B 2-4 overlaps
        /// A and gets row 1, and C 6-8 starts after every earlier end and gets row 0, so
        /// TimelineLevels is 2.
        /// </summary>
        public void RecalcTimelineLevels()
        {
            var objs = Objects.OrderBy(x => x.Id).ToArray();
            TimelineLevels = 0;
            // Despite its name, this holds the latest end time seen so far. An object starting at
            // or after it overlaps nothing earlier and keeps row 0 without the inner scan.
            double maxStart = -1;
            for (int j = 0; j < objs.Count(); j++)
            {
                var o1 = objs[j];
                o1.TimelineLevel = 0;
                if (o1.LengthInFrames == 0)
                    continue;
                if (o1.Position < maxStart)
                {
                    List<bool> levels = new List<bool>();
                    for (int i = 0; i < j; i++)
                    {
                        var o2 = objs[i];
                        double start = Math.Max(o1.Position, o2.Position);
                        double end = Math.Min(o1.Position + o1.Duration, o2.Position + o2.Duration);
                        if (start < end)
                        {
                            while (levels.Count <= o2.TimelineLevel)
                            {
                                levels.Add(false);
                            }
                            levels[o2.TimelineLevel] = true;
                        }
                    }
                    // The extra free slot guarantees IndexOf finds a row even when every collected
                    // row is taken.
                    levels.Add(false);
                    o1.TimelineLevel = levels.IndexOf(false);
                }
                maxStart = Math.Max(maxStart, o1.Position + o1.Duration);
                TimelineLevels = Math.Max(TimelineLevels, o1.TimelineLevel + 1);
            }
        }

        public void ResetCache()
        {
            lastObjectsAtTime = null;
        }

        /// <summary>
        /// At most one object is edited at a time, through one control placed in the caller's
        /// panel.
        /// </summary>
        public VisualObject EditObject { get; private set; }
        public VOBaseControl EditControl { get; private set; }

        /// <summary>
        /// Starts editing obj with a live control added to parent. Asking again for the object
        /// already under edit returns true and changes nothing. Any other edit in progress is
        /// closed without saving first. The object is hidden and the view refreshed, so only the
        /// control shows.
        /// </summary>
        public bool StartEditObject(VisualObject obj, Panel parent)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            if (EditObject == obj && obj != null)
            {
                BBLog.Warning(MethodBase.GetCurrentMethod(), "Exit, EditObject == obj");
                return true;
            }

            StopEditObject(false);

            if (obj == null)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, obj == null");
                return false;
            }

            EditControl = CreateVObjectControl(obj.voBase);
            if (EditControl != null)
            {
                parent.Children.Add(EditControl);
                EditObject = obj;
                EditObject.Visible = false;
                EditorCore.Refresh();

                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with true");

                return true;
            }

            BBLog.Error(MethodBase.GetCurrentMethod(), "Exit with false, failed creating UI object");

            return false;
        }

        /// <summary>
        /// These two flags are reset on every StopEditObject call and report only what the latest
        /// save did.
        /// </summary>
        public bool LastSaveSoundAdded { get; private set; }
        public bool LastSaveFreezeVideo { get; private set; }
        /// <summary>
        /// Ends the current edit. With save, the control's values are applied to the object in this
        /// order: overlay mode, source image, final image, sound, freeze frames, then placement and
        /// fades. The control is always removed, the object shown again and the view refreshed,
        /// whether or not anything was saved.
        /// </summary>
        public VisualObjectEditResult StopEditObject(bool save = true)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, save {0}", save);

            LastSaveSoundAdded = false;
            LastSaveFreezeVideo = false;
            VisualObjectEditResult res = VisualObjectEditResult.Success;

            if (EditControl != null && EditObject != null)
            {
                if (save)
                {
                    bool refreshImage;
                    bool oldFreezeFrames = EditObject.voBase.FreezeFrames;
                    bool oldFixedOverlay = EditObject.voBase.FixedOverlay;
                    // GetProperties returns false when there is nothing to apply; refreshImage
                    // reports whether the final image must be regenerated.
                    if (EditControl.GetProperties(EditObject.voBase, out refreshImage))
                    {
                        BBLog.Info(MethodBase.GetCurrentMethod(), "Save changes");

                        if (EditObject.voBase.FixedOverlay)
                        {
                            EditObject.voBase.FreezeFrames = false;
                        }
                        if (oldFixedOverlay != EditObject.voBase.FixedOverlay)
                        {
                            // Turning into a fixed overlay removes the object's frozen frames
                            // first, then moves it to 0 with open length. oldFreezeFrames is
                            // cleared so the freeze step further down does not act again.
                            if (EditObject.voBase.FixedOverlay)
                            {
                                if (oldFreezeFrames)
                                {
                                    RemoveObjectFreezeFrames(EditObject);
                                    LoadEffects();
                                }
                                oldFreezeFrames = false;
                                SetPositionAndDuration(EditObject, 0, 0);
                            }
                            else
                            {
                                // Turning into a timed object places it at the current frame with
                                // the default duration. FreezeFrames is off during the move and
                                // restored afterwards; the freeze step below then checks for
                                // overlaps and applies the frames.
                                var curFreezeFrames = EditObject.voBase.FreezeFrames;
                                EditObject.voBase.FreezeFrames = false;
                                SetPositionAndDuration(EditObject, EditorCore.GetVideoFrameTime(EditorCore.GetCurrentFrame(), false),
                                    VisualManager.DefaultObjectDuration);
                                EditObject.voBase.FreezeFrames = curFreezeFrames;
                            }
                        }

                        if(EditObject.voBase is VOSticker)
                        {
                            VOSticker st = EditObject.voBase as VOSticker;
                            // A changed source image is reread from its pack resource or file and
                            // handed to the object. The using block disposes the stream.
                            if(st.SourceImage != EditObject.SourceImage)
                            {
                                BBLog.Info(MethodBase.GetCurrentMethod(), "Updade object source image");

                                if(st.SourceImage is BitmapImage && (st.SourceImage as BitmapImage).UriSource != null)
                                {
                                    var srcUri = (st.SourceImage as BitmapImage).UriSource;
                                    using (Stream fileStream = srcUri.Scheme == "pack" ? Application.GetResourceStream(srcUri).Stream : new FileStream(srcUri.LocalPath, FileMode.Open))
                                    {
                                        EditObject.SetSourceImage(fileStream);
                                    }
                                }
                            }
                        }

                        if (refreshImage)
                        {
                            // Animated stickers regenerate their GIF-based image. Others are
                            // re-rendered through a control without writing values back to the
                            // object.
                            if((EditObject.voBase is VOSticker) && (EditObject.voBase as VOSticker).IsAnimated)
                            {
                                BBLog.Info(MethodBase.GetCurrentMethod(), "Updade animated object image");
                                EditObject.UpdateGifFinalImage();
                            }
                            else
                            {
                                BBLog.Info(MethodBase.GetCurrentMethod(), "Updade object image");
                                BitmapSource bs = GetVObjectBitmapSource(EditObject.voBase, false);
                                if (bs != null)
                                {
                                    EditObject.SetFinalImage(bs);
                                }
                            }
                        }

                        if (EditObject.voBase is VOSticker)
                        {
                            VOSticker st = EditObject.voBase as VOSticker;
                            SoundObject so = null;
                            if (st.SoundObjectId >= 0)
                            {
                                so = SoundManager.GetObjectById((uint)st.SoundObjectId);
                            }
                            // Compares the edited sound path with the linked sound's path, which
                            // is null when no sound is linked, and handles three cases: removed,
                            // newly added, or replaced. When both are null they match and the
                            // block is skipped, so the last branch always has a sound object.
                            if (st.SoundSourcePath != so?.soundBase.SourcePath)
                            {
                                bool soOk;
                                if (so != null && st.SoundSourcePath == null)
                                {
                                    soOk = SoundManager.DeleteSoundObject(so);
                                    st.SoundObjectId = -1;
                                }
                                else if (so == null && st.SoundSourcePath != null)
                                {
                                    so = AddSound(EditObject.Position, ref st.SoundSourcePath);
                                    if (so != null)
                                    {
                                        // A new sound is bound to this object's id, and the
                                        // sticker records the sound's id.
                                        so.soundBase.ParentVOId = EditObject.Id;
                                        so.UpdateCustomProps();
                                        st.SoundObjectId = so.Id;
                                        LastSaveSoundAdded = true;
                                    }
                                    soOk = so != null;
                                }
                                else
                                {
                                    soOk = SoundManager.SetSoundObjectTrack(so, st.SoundSourcePath);
                                    // Copies back the path the sound manager settled on so the
                                    // next comparison matches.
                                    st.SoundSourcePath = so.soundBase.SourcePath;
                                }
                                if (!soOk)
                                {
                                    BBLog.Error(MethodBase.GetCurrentMethod(), "Failed updating sound");
                                    res = VisualObjectEditResult.SoundError;
                                }
                            }
                        }

                        // Freeze changes run only if the sound step did not fail. Turning freeze
                        // on is refused with FreezeFrameIntersect, and the flag cleared, when
                        // another freezing object overlaps the object's span.
                        if (res == VisualObjectEditResult.Success && oldFreezeFrames != EditObject.voBase.FreezeFrames)
                        {
                            if (EditObject.voBase.FreezeFrames)
                            {
                                if (HasFreezeFrameObjectsAt(EditObject.Position, EditObject.Duration, EditObject))
                                {
                                    EditObject.voBase.FreezeFrames = false;
                                    res = VisualObjectEditResult.FreezeFrameIntersect;
                                }
                                else
                                {
                                    AddObjectFreezeFrames(EditObject);
                                    LastSaveFreezeVideo = true;
                                }
                            }
                            else
                            {
                                RemoveObjectFreezeFrames(EditObject);
                            }
                            ResetCache();
                            RecalcTimelineLevels();
                            LoadEffects();
                        }
                        // Placement is taken from the bounding rectangle, rounded to whole units,
                        // and pushed to the core with the fade values.
                        EditObject.Left = (int)Math.Round(EditObject.voBase.BoundingRect.Left);
                        EditObject.Top = (int)Math.Round(EditObject.voBase.BoundingRect.Top);
                        EditObject.FadeIn = EditObject.voBase.FadeIn;
                        EditObject.FadeOut = EditObject.voBase.FadeOut;
                        EditObject.UpdateCustomProps();
                    }
                }
            }

            if (EditObject != null)
            {
                EditObject.Visible = true;
                EditObject = null;
            }
            if (EditControl != null)
            {
                (EditControl.Parent as Panel).Children.Remove(EditControl);
                EditControl = null;
            }

            EditorCore.Refresh();

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", res);

            return res;
        }

        /// <summary>
        /// True only while a control is open and it reports values that differ from the edited
        /// object.
        /// </summary>
        public bool HasEditObjectChanged()
        {
            return (EditControl != null) && EditControl.HasChanged(EditObject.voBase, out bool _);
        }

        /// <summary>
        /// Depth moves are judged only among objects visible at the current frame. Forward moves
        /// are impossible for the top-most object and backward moves for the bottom-most. Returns
        /// false if obj is not visible there.
        /// </summary>
        public bool CanChangeDepth(VisualObject obj, ChangeDepthMode mode)
        {
            uint curFrame = EditorCore.GetCurrentFrame();
            var objs = Objects.Where(x => x.IsVisibleAtFrame(curFrame)).OrderBy(x => x.Depth);
            if(objs.Count() == 0)
            {
                return false;
            }
            if(objs.FirstOrDefault(x => x == obj) == null)
            {
                return false;
            }

            if (mode == ChangeDepthMode.BringForward || mode == ChangeDepthMode.BringToFront)
            {
                return objs.Last() != obj;
            }
            return objs.First() != obj;
        }

        /// <summary>
        /// Picks a target among objects visible at the current frame, then moves obj next to that
        /// target in the full depth order and renumbers every object 0..n-1. Objects hidden at this
        /// frame keep their relative order.
        /// </summary>
        public void ChangeDepth(VisualObject obj, ChangeDepthMode mode)
        {
            uint curFrame = EditorCore.GetCurrentFrame();
            var objs = Objects.Where(x => x.IsVisibleAtFrame(curFrame)).OrderBy(x => x.Depth).ToList();
            int idx1 = objs.IndexOf(obj);
            if(idx1 == -1)
            {
                return;
            }
            VisualObject obj2 = null;
            switch (mode)
            {
                case ChangeDepthMode.SendToBack:
                    if (idx1 > 0)
                    {
                        obj2 = objs[0];
                    }
                    break;
                case ChangeDepthMode.SendBackward:
                    if (idx1 > 0)
                    {
                        obj2 = objs[idx1 - 1];
                    }
                    break;
                case ChangeDepthMode.BringToFront:
                    if (idx1 < objs.Count - 1)
                    {
                        obj2 = objs[objs.Count - 1];
                    }
                    break;
                case ChangeDepthMode.BringForward:
                    if (idx1 < objs.Count - 1)
                    {
                        obj2 = objs[idx1 + 1];
                    }
                    break;
            }

            if(obj2 == null)
            {
                return;
            }

            // Inserting at the target's index puts obj just above the target when moving up and
            // just below it when moving down. Example: A0 B1 C2 and bring A forward: B's index is
            // 1, removing A gives [B,C], inserting at 1 gives [B,A,C].
            objs = Objects.OrderBy(x => x.Depth).ToList();
            idx1 = objs.IndexOf(obj);
            int idx2 = objs.IndexOf(obj2);
            objs.Remove(obj);
            objs.Insert(idx2, obj);
            globalDepth = 0;
            foreach (var o in objs)
            {
                o.Depth = globalDepth++;
            }

            ResetCache();
        }

        /// <summary>
        /// Packs depths to 0..n-1 without changing their order and leaves globalDepth at the object
        /// count.
        /// </summary>
        void RecalcObjectDepth()
        {
            var objs = Objects.OrderBy(x => x.Depth);
            globalDepth = 0;
            foreach (var o in objs)
            {
                o.Depth = globalDepth++;
            }
        }

        /// <summary>
        /// Searches Objects only, so the watermark is never found here.
        /// </summary>
        public VisualObject GetObjectById(uint objectId)
        {
            return Objects.FirstOrDefault(x => x.Id == objectId);
        }

        /// <summary>
        /// Removes the frozen frames of every freezing object in StartFrame order. Each removal
        /// shortens the video, so fromTime and toTime are adjusted: a time after the object's start
        /// moves back by the removed time but not before that start. Example: object at 4, 3
        /// seconds removed, fromTime 10 becomes 7 and fromTime 5 becomes 4.
        /// </summary>
        public void RemoveAllObjectsFreezeFrames(ref double fromTime, ref double toTime)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            var objCount = (int)Objects.Count();
            var objs = Objects.OrderBy(x => x.StartFrame).ToArray();
            for(int i = 0; i < objCount; ++i)
            {
                var obj = objs[i];
                if (obj.voBase.FreezeFrames)
                {
                    double removedTime = RemoveObjectFreezeFrames(obj);
                    if(fromTime > obj.Position)
                    {
                        fromTime = Math.Max(obj.Position, fromTime - removedTime);
                    }
                    if (toTime > obj.Position)
                    {
                        toTime = Math.Max(obj.Position, toTime - removedTime);
                    }
                }
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Cuts the frozen frames inside [frame, frame + length) and returns the time they took.
        /// The span's first frame is set back to a copy frame instead of being deleted, unless it
        /// is the last video frame. Later runs of consecutive freeze frames are deleted; frames
        /// with other effects are stepped over. Example: frame 10, length 5, all frozen: frame 10
        /// becomes a copy, frames 11-14 are deleted and their time returned.
        /// </summary>
        double RemoveFreezeFrames(long frame, long length)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            long f = frame;
            if (f < EditorCore.GetVideoFramesNumber() - 1 &&
                FBXEditorCore.GetVideoFrameInfo((uint)f).Effect == TMP4VideoFrameEffectCore.veFreezeFrame)
            {
                FBXEditorCore.SetFrameEffect((uint)f, TMP4VideoFrameEffectCore.veCopyFromSource);
                ++f;
            }
            var lastFrame = frame + length - 1;
            double removedTime = 0;
            while (f <= lastFrame)
            {
                long fs = f;
                // The bound is re-read on every pass because deletions shrink the frame count.
                while(fs <= Math.Min(lastFrame, EditorCore.GetVideoFramesNumber() - 1))
                {
                    if(FBXEditorCore.GetVideoFrameInfo((uint)fs).Effect != TMP4VideoFrameEffectCore.veFreezeFrame)
                    {
                        break;
                    }
                    ++fs;
                }
                
                if(fs > f)
                {
                    // Time is measured before DeleteFrames, while the run's frames still exist.
                    removedTime += EditorCore.GetVideoFrameTime((uint)fs - 1, true) - 
                        EditorCore.GetVideoFrameTime((uint)f, false);
                    // Deleting shifts later frames down, so the span end moves back and the loop
                    // goes on from index f.
                    FBXEditorCore.DeleteFrames((uint)f, (uint)fs - 1);
                    lastFrame -= fs - f;
                    fs = f;
                }
                else
                {
                    ++fs;
                }
                f = fs;
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with removedTime = {0}", removedTime);

            return removedTime;
        }

        /// <summary>
        /// Uses the object's own frame span.
        /// </summary>
        public double RemoveObjectFreezeFrames(VisualObject obj)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            double removedTime = RemoveFreezeFrames(obj.StartFrame, obj.LengthInFrames);

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with removedTime = {0}", removedTime);

            return removedTime;
        }

        /// <summary>
        /// Reapplies frozen frames for every freezing object, the counterpart of
        /// RemoveAllObjectsFreezeFrames.
        /// </summary>
        public void RestoreAllObjectsFreezeFrames()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            foreach (var obj in Objects)
            {
                if (obj.voBase.FreezeFrames)
                {
                    AddObjectFreezeFrames(obj);
                }
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Freezes the video over the object's frame span. Null objects, and objects whose core
        /// image no longer exists, are logged and skipped.
        /// </summary>
        public void AddObjectFreezeFrames(VisualObject obj)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            if (obj == null)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, obj = null");
                return;
            }
            if (!obj.Exists)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, obj doesn't exists");
                return;
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "start {0}, end {1}", obj.StartFrame, obj.Duration);

            FBXEditorCore.FreezeFrame(obj.StartFrame, obj.LengthInFrames);

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Builds snap lines for dragging: the video borders plus the edges of other objects
        /// showing at position whose angle is within 0.1 of a multiple of 90. The dragged object
        /// itself is left out.
        /// </summary>
        public VisualSnappingGrid GetSnappingGrid(double position, VisualObject forObject)
        {
            var vertLines = new List<double>();
            var horizLines = new List<double>();
            vertLines.Add(0);
            vertLines.Add(EditorCore.VideoWidth);
            horizLines.Add(0);
            horizLines.Add(EditorCore.VideoHeight);

            foreach (var obj in Objects)
            {
                if (obj != forObject &&
                    Math.Abs(obj.voBase.Angle % 90) < 0.1 && position >= obj.Position && position < obj.Position + obj.Duration)
                {
                    Size halfSize = new Size(obj.voBase.Size.Width / 2, obj.voBase.Size.Height / 2);
                    Point center = new Point(obj.voBase.Origin.X + halfSize.Width, obj.voBase.Origin.Y + halfSize.Height);

                    if (Math.Abs(obj.voBase.Angle - 90) < 0.1 || Math.Abs(obj.voBase.Angle - 270) < 0.1)
                    {
                        vertLines.Add(center.X - halfSize.Height);
                        vertLines.Add(center.X + halfSize.Height);
                        horizLines.Add(center.Y - halfSize.Width);
                        horizLines.Add(center.Y + halfSize.Width);
                    }
                    else
                    {
                        vertLines.Add(center.X - halfSize.Width);
                        vertLines.Add(center.X + halfSize.Width);
                        horizLines.Add(center.Y - halfSize.Height);
                        horizLines.Add(center.Y + halfSize.Height);
                    }
                }
            }

            return new VisualSnappingGrid
            {
                VerticalLines = vertLines.ToArray(),
                HorizontalLines = horizLines.ToArray()
            };
        }
    }
}
