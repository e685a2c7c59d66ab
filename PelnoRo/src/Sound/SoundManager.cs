/*
 * Keeps Objects, a list of SoundObject wrappers that mirrors the audio tracks held by the FBX
 * editor core, and gives each top-level sound a timeline row. Adding a sound first resolves its
 * path. It then converts the file to a temporary WAV in the track format the core reports, inserts
 * that stream as a track and deletes the temporary file. Each add, delete or move that succeeds
 * ends with RecalcTimelineLevels, so TimelineLevels and each object's TimelineLevel stay in step
 * with Objects. LoadObjects rebuilds the list from the core, while ClearObjects empties only the
 * local list.
 */
using BBLogLibraryCore;
using FBXPlayerCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PelnoRo.Sound
{
    public class SoundManager
    {
        public VideoEditorCore EditorCore { get; private set; }
        public TFBXEditorCore FBXEditorCore { get { return EditorCore.FBXEditorCore; } }

        public TAudioTrackObjectsListCore FBXObjectsList { get; private set; }
        public List<SoundObject> Objects { get; private set; }
        public int TimelineLevels { get; private set; }

        /// <summary>
        /// Only objects with a SoundBase and ParentVOId == -1 count as top-level. Child sounds are
        /// left out here and are never given a level by RecalcTimelineLevels.
        /// </summary>
        public IEnumerable<SoundObject> ObjectsVisibleAtTimeline { get { return Objects.Where(x => x.soundBase != null && x.soundBase.ParentVOId == -1); } }

        public SoundManager(VideoEditorCore editorCore)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            EditorCore = editorCore;
            Objects = new List<SoundObject>();
            // The constructor loads straight away, so EditorCore.FBXEditorCore must already be
            // usable when the manager is built.
            LoadObjects();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        public void LoadObjects()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            Objects.Clear();
            // FBXObjectsList is replaced on each load, and every entry becomes one SoundObject
            // keyed by its ObjectId.
            FBXObjectsList = FBXEditorCore.GetAudioTrackObjectsList();
            foreach (TAudioTrackPropertiesCore item in FBXObjectsList)
            {
                SoundObject o = new SoundObject(this, item.ObjectId);
                Objects.Add(o);
            }

            RecalcTimelineLevels();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        public void ClearObjects()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            Objects.Clear();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Returns true when sourcePath names an existing file as given, or after the lookup below,
        /// which rewrites it. A rooted path that does not exist fails at once with no search.
        /// </summary>
        public static bool UpdateSourcePath(ref string sourcePath)
        {
            if (File.Exists(sourcePath))
                return true;

            if (Path.IsPathRooted(sourcePath))
                return false;

            // A relative path that is not a file is taken as a bare name and looked up by any extension in
            // the default sounds folder; the first match wins and replaces sourcePath.
            var files = Directory.GetFiles(SoundSettings.GetDefaultSoundsFolder(), sourcePath + ".*");

            if (files.Count() > 0)
            {
                sourcePath = files[0];
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns an open read stream over a temporary WAV file, or null on failure. The caller
        /// owns both the stream and tempFile, which is still null when the method fails before
        /// conversion. The caller must dispose the stream before deleting the file.
        /// </summary>
        private Stream CreateSoundTrack(string path, out string tempFile, out double duration)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            tempFile = null;
            duration = 0;


            // The conversion below uses the channel count, sample size and frequency taken from
            // these properties, so the WAV matches the track format the core expects.
            TFBXAudioTrackProperties at = FBXEditorCore.GetAudioTrackProperties();

            if (at == null)
            {
                BBLog.Warning(MethodBase.GetCurrentMethod(), "Exit, FBXEditorCore.GetAudioTrackProperties returned null");

                return null;
            }

            // path is a by-value copy, so the resolved name is used only for the conversion and
            // the caller's string stays as it was.
            if (!UpdateSourcePath(ref path))
            {
                BBLog.Warning(MethodBase.GetCurrentMethod(), "Exit, can't find sound file: {0}", path);
                return null;
            }

            tempFile = PrideVex.BBUtils.GetTempFile(path);

            ulong outDuration = 0;
            CommandResult res = EditorCore.ConvertMediaFileToWav(path, tempFile, ref outDuration, at.ui32Channels, at.ui32SampleSize, at.ui32Frequency);

            // On a failed conversion any partial temporary file is removed here, so the caller
            // gets a null stream.
            if (res != CommandResult.crSuccess)
            {
                if (File.Exists(tempFile))
                    File.Delete(tempFile);

                BBLog.Warning(MethodBase.GetCurrentMethod(), "Exit, FBXEditorCore.ConvertMediaFileToWav returned {0}", res);

                return null;
            }

            // The duration from the converter is divided by 1000, so 2500 becomes 2.5.
            duration = outDuration / 1000.0;
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with success");

            return new FileStream(tempFile, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
        public SoundObject AddSoundObject(double pos, SoundBase obj)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            SoundObject result = null;
            string tempFile;
            
            // The out argument writes straight into obj.SourceDuration, which stays 0 if
            // conversion fails. A null stream is allowed in using, and AddSoundObjectFromStream
            // returns null for it.
            using (Stream stream = CreateSoundTrack(obj.SourcePath, out tempFile, out obj.SourceDuration))
            {
                result = AddSoundObjectFromStream(pos, obj, stream);
            }


            // The temporary file is deleted only after the using block, because the FileStream
            // over it is closed there.
            if (File.Exists(tempFile))
                File.Delete(tempFile);

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", result);
            return result;
        }

        /// <summary>
        /// The time pos is turned into a start frame, and the SoundBase itself is attached as the
        /// track's custom properties with its SoundType stored as UserData. Objects changes only if
        /// the core accepts the insert.
        /// </summary>
        public SoundObject AddSoundObjectFromStream(double pos, SoundBase obj, Stream stream)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (stream == null)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Exit stream = null");
                return null;
            }

            uint frame = EditorCore.GetVideoFrameByTime(pos);
            uint lengthInFrames = 0;

            TAudioTrackPropertiesCore props = new TAudioTrackPropertiesCore();
            props.UserData = (long)obj.SoundType;
            props.pCustomProperties = obj;
            props.StartFrame = frame;
            props.LengthInFrames = lengthInFrames;
            props.pWAVStream = stream;
            props.LoopAudio = false;


            uint objectId = 0;
            SoundObject result = null;

            // The core reports the new track's id through objectId, which becomes the wrapper's
            // key. On failure nothing is added and null is returned.
            if (FBXEditorCore.InsertAudioTrack(props, ref objectId))
            {
                result = new SoundObject(this, objectId);
                Objects.Add(result);
                RecalcTimelineLevels();
            }
            else
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Failed FBXEditorCore.InsertAudioTrack");
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", result);

            return result;
        }
        /// <summary>
        /// Replaces the audio of an existing object. The SoundBase fields are updated and pushed
        /// back with UpdateCustomProps only when a stream could be made. The stored SourcePath is
        /// the string given here, not the name UpdateSourcePath resolved.
        /// </summary>
        public bool SetSoundObjectTrack(SoundObject obj, string sourcePath)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (obj == null)
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit, obj == null");
                return false;
            }

            bool result = false;
            string tempFile;
            double duration;
            using (Stream stream = CreateSoundTrack(sourcePath, out tempFile, out duration))
            {

                if (stream != null)
                {

                    obj.SetSoundTrack(stream);

                    obj.soundBase.SourcePath = sourcePath;
                    obj.soundBase.SourceDuration = duration;
                    obj.UpdateCustomProps();

                    result = true;
                }
            }

            if (File.Exists(tempFile))
                File.Delete(tempFile);
            
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", result);

            return result;
        }
        public bool DeleteSoundObject(SoundObject obj)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // obj must not be null, because it is used before any check. The local list and the
            // levels change only when the core-side delete succeeds.
            bool result = obj.Delete();

            if (result)
            {
                Objects.Remove(obj);
                RecalcTimelineLevels();
            }
            else
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Failed FBXObjectsList.RemoveById");
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", result);

            return result;
        }

        public bool SetPositionAndDuration(SoundObject obj, double position, double duration)
        {
            if (obj != null)
            {
                obj.SetPositionAndDuration(position, duration);
                RecalcTimelineLevels();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Assigns rows greedily in Id order. curPosition is the furthest end seen so far. A sound
        /// starting at or after it takes level 0 with no scan. Otherwise it takes the lowest level
        /// not used by an earlier sound that overlaps it. For example, A(pos 0, dur 10) gets 0 and
        /// B(5, 10) overlaps A, so it gets 1. C(12, 2) overlaps only B, so levelsBusy is [false,
        /// true] and C gets 0, which gives TimelineLevels = 2.
        /// </summary>
        public void RecalcTimelineLevels()
        {

            SoundObject[] array = Objects.OrderBy(x => x.Id).ToArray();

            TimelineLevels = 0;
            // Starting at -1 lets a first sound at position 0 or later go to level 0 without a
            // scan.
            double curPosition = -1;
            for (int i = 0; i < array.Count(); i++)
            {
                SoundObject obj = array[i];

                if (obj.soundBase != null && obj.soundBase.ParentVOId == -1)
                {

                    obj.TimelineLevel = 0;

                    if (obj.Position < curPosition)
                    {
                        List<bool> levelsBusy = new List<bool>();

                        for (int j = 0; j < i; j++)
                        {
                            SoundObject object2 = array[j];

                            double l = Math.Max(obj.Position, object2.Position);
                            double r = Math.Min(obj.Position + obj.Duration, object2.Position + object2.Duration);

                            // The comparison is strict, so a sound ending exactly where another
                            // starts does not mark that level busy.
                            if (l < r)
                            {
                                // The list is padded with false up to the busy level, so levels in
                                // between that nobody occupies remain free.
                                while (levelsBusy.Count <= object2.TimelineLevel)
                                    levelsBusy.Add(false);

                                levelsBusy[object2.TimelineLevel] = true;

                            }
                        }

                        // The trailing false makes sure IndexOf finds a free slot, so the level is
                        // never -1 and is at most one above the highest busy level.
                        levelsBusy.Add(false);

                        obj.TimelineLevel = levelsBusy.IndexOf(false);
                    }

                    curPosition = Math.Max(curPosition, obj.Position + obj.Duration);
                    // TimelineLevels is the row count, one more than the highest level used, or 0
                    // when there are no top-level sounds.
                    TimelineLevels = Math.Max(TimelineLevels, obj.TimelineLevel + 1);
                }
            }
        }

        public SoundObject GetObjectById(uint objectId)
        {
            // Returns the first object with that id, or null if none matches.
            return Objects.FirstOrDefault(x => x.Id == objectId);
        }
    }
}
