// Stand-in for the native FBXPlayerBase video editor engine: the TFBXEditorCore_* functions, which
// FBXPlayerCore calls as static members of TFBXEditorCore, so they are compiled into FBXPlayerCore.dll.
// A movie is opened by reading its MP4 headers only: the frame count and frame times come from the
// video track's sample table (stts, in the track's mdhd time scale), the size from the video track's
// tkhd, the audio format and audio frame count from the sound track's stsd and stts. The engine keeps
// the frame list, the frame times and effects and the inserted object records in memory, applies
// crop/delete/repeat/freeze to its frame list and saves/restores that state to a file. It decodes,
// renders and encodes nothing; playback only steps through the frame times and calls the callbacks,
// and an export (TFBXEditorCore_Export) writes a copy of the source movie it holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace FBXPlayerCore
{
    public partial class TFBXEditorCore
    {
        private class TFBXEditorEngine
        {
            public class TFrame
            {
                public int i32Source;
                public uint ui32SourceFrame;
                public long i64Time;
                public long i64Duration;
                public TMP4VideoFrameEffect Effect;
            }

            public string strTempFolder;
            public List<string> Sources = new List<string>();
            public List<TFrame> Frames = new List<TFrame>();
            public List<IntPtr> Objects = new List<IntPtr>();
            public uint ui32Width, ui32Height, ui32TrackScale, ui32AudioFrames, ui32Channels, ui32SampleSize, ui32Frequency;
            public int i32NextObjectId, i32Renderer;
            public TFBXVideoDecoders Decoder;
            public float fMasterVolume = 1;
            public bool bMute, bHighQualityMix, bObjectsForPlayback = true;
            public double dSpeedFactor = 1;
            public uint ui32CurrentFrame;
            public volatile bool bPlaying;
            public IntPtr pUserData;
            public TFrameDisplayedCallback FrameDisplayed;
            public TEndOfPlayCallback EndOfPlay;
        }

        private static readonly Dictionary<int, TFBXEditorEngine> Engines = new Dictionary<int, TFBXEditorEngine>();
        private static int i32LastEngine;

        private static unsafe TFBXEditorEngine EngineOf(TFBXEditorBase* p)
        {
            lock (Engines)
                return Engines[p->i32Handle];
        }

        private static void TFBXEditorCore_Initialise() { }

        private static void TFBXEditorCore_UnInitialise() { }

        private static unsafe TFBXEditorBase* TFBXEditorCore_Create(char* pwcTempFolder)
        {
            TFBXEditorBase* p = (TFBXEditorBase*)Module1.@new(4u);
            TFBXEditorEngine e = new TFBXEditorEngine { strTempFolder = new string(pwcTempFolder) };
            if (!e.strTempFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                e.strTempFolder += Path.DirectorySeparatorChar;
            Directory.CreateDirectory(e.strTempFolder);
            lock (Engines)
            {
                p->i32Handle = ++i32LastEngine;
                Engines[p->i32Handle] = e;
            }
            return p;
        }

        private static unsafe void TFBXEditorCore_SetCallbacks(TFBXEditorBase* p, void* pUserData, TFrameDisplayedCallback frameDisplayed, TEndOfPlayCallback endOfPlay)
        {
            TFBXEditorEngine e = EngineOf(p);
            e.pUserData = (IntPtr)pUserData;
            e.FrameDisplayed = frameDisplayed;
            e.EndOfPlay = endOfPlay;
        }

        private static unsafe void TFBXEditorCore_Destroy(TFBXEditorBase* p)
        {
            lock (Engines)
                Engines.Remove(p->i32Handle);
        }

        private static unsafe void delete(TFBXEditorBase* p, int i32Size)
        {
            Module1.delete(p, (uint)i32Size);
        }

        private static unsafe void TFBXEditorCore_CloseFile(TFBXEditorBase* p)
        {
            TFBXEditorEngine e = EngineOf(p);
            e.bPlaying = false;
            foreach (IntPtr o in e.Objects)
                Marshal.FreeHGlobal(o);
            e.Objects.Clear();
            e.Frames.Clear();
            e.Sources.Clear();
        }

        /// <summary>
        /// Reads the MP4 headers of a movie and appends its frames to the frame list.
        /// </summary>
        private static bool AppendMovie(TFBXEditorEngine e, string strFileName)
        {
            uint ui32Width = 0, ui32Height = 0, ui32Scale = 0, ui32AudioFrames = 0, ui32Channels = 0, ui32SampleSize = 0, ui32Frequency = 0;
            List<long[]> frames = null;
            byte[] moov = null;
            using (FileStream fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                byte[] header = new byte[16];
                while (fs.Position + 8 <= fs.Length && moov == null)
                {
                    fs.Read(header, 0, 8);
                    long size = ReadBigEndian(header, 0, 4);
                    int headerSize = 8;
                    if (size == 1)
                    {
                        fs.Read(header, 8, 8);
                        size = ReadBigEndian(header, 8, 8);
                        headerSize = 16;
                    }
                    else if (size == 0)
                        size = fs.Length - fs.Position + 8;
                    if (size < headerSize)
                        return false;
                    if (Encoding.ASCII.GetString(header, 4, 4) == "moov")
                    {
                        moov = new byte[size - headerSize];
                        fs.Read(moov, 0, moov.Length);
                    }
                    else
                        fs.Seek(size - headerSize, SeekOrigin.Current);
                }
            }
            if (moov == null)
                return false;
            foreach (int[] trak in Boxes(moov, 0, moov.Length, "trak"))
            {
                uint w = 0, h = 0, scale = 0, ch = 0, ss = 0, freq = 0;
                string handler = "";
                List<long[]> stts = new List<long[]>();
                foreach (int[] b in Boxes(moov, trak[0], trak[1], null))
                {
                    string type = Encoding.ASCII.GetString(moov, b[0] - 4, 4);
                    int c = b[0];
                    if (type == "tkhd")
                    {
                        int o = moov[c] == 1 ? c + 88 : c + 76;
                        w = (uint)(ReadBigEndian(moov, o, 4) >> 16);
                        h = (uint)(ReadBigEndian(moov, o + 4, 4) >> 16);
                    }
                    else if (type == "mdhd")
                        scale = (uint)ReadBigEndian(moov, moov[c] == 1 ? c + 20 : c + 12, 4);
                    else if (type == "hdlr")
                        handler = Encoding.ASCII.GetString(moov, c + 8, 4);
                    else if (type == "stts")
                        for (long i = 0, n = ReadBigEndian(moov, c + 4, 4); i < n; i++)
                            stts.Add(new long[] { ReadBigEndian(moov, c + 8 + (int)i * 8, 4), ReadBigEndian(moov, c + 12 + (int)i * 8, 4) });
                    else if (type == "stsd" && b[1] - c >= 8 + 36)
                    {
                        ch = (uint)ReadBigEndian(moov, c + 8 + 24, 2);
                        ss = (uint)ReadBigEndian(moov, c + 8 + 26, 2);
                        freq = (uint)(ReadBigEndian(moov, c + 8 + 32, 4) >> 16);
                    }
                }
                if (handler == "vide" && frames == null && scale != 0)
                {
                    ui32Width = w;
                    ui32Height = h;
                    ui32Scale = scale;
                    frames = new List<long[]>();
                    foreach (long[] entry in stts)
                        for (long i = 0; i < entry[0]; i++)
                            frames.Add(new long[] { entry[1] * 10000000L / scale });
                }
                else if (handler == "soun")
                {
                    foreach (long[] entry in stts)
                        ui32AudioFrames += (uint)entry[0];
                    ui32Channels = ch;
                    ui32SampleSize = ss;
                    ui32Frequency = freq;
                }
            }
            if (frames == null)
                return false;
            if (e.Sources.Count == 0)
            {
                e.ui32Width = ui32Width;
                e.ui32Height = ui32Height;
                e.ui32TrackScale = ui32Scale;
                e.ui32Channels = ui32Channels;
                e.ui32SampleSize = ui32SampleSize;
                e.ui32Frequency = ui32Frequency;
            }
            e.ui32AudioFrames += ui32AudioFrames;
            e.Sources.Add(strFileName);
            for (int i = 0; i < frames.Count; i++)
                e.Frames.Add(new TFBXEditorEngine.TFrame { i32Source = e.Sources.Count - 1, ui32SourceFrame = (uint)i, i64Duration = frames[i][0] });
            Retime(e);
            return true;
        }

        /// <summary>
        /// Content ranges [start, end) of the boxes under [start, end); containers are walked into.
        /// With a type, only boxes of that type are returned.
        /// </summary>
        private static IEnumerable<int[]> Boxes(byte[] d, int i32Start, int i32End, string strType)
        {
            int i = i32Start;
            while (i + 8 <= i32End)
            {
                int size = (int)ReadBigEndian(d, i, 4);
                string type = Encoding.ASCII.GetString(d, i + 4, 4);
                if (size < 8 || i + size > i32End)
                    yield break;
                if (strType == null || type == strType)
                    yield return new int[] { i + 8, i + size };
                if (type == "moov" || type == "trak" || type == "mdia" || type == "minf" || type == "stbl")
                    if (strType == null || type != strType)
                        foreach (int[] b in Boxes(d, i + 8, i + size, strType))
                            yield return b;
                i += size;
            }
        }

        private static long ReadBigEndian(byte[] d, int i32Offset, int i32Bytes)
        {
            long v = 0;
            for (int i = 0; i < i32Bytes; i++)
                v = (v << 8) | d[i32Offset + i];
            return v;
        }

        /// <summary>
        /// Frames follow each other: every frame starts where the previous one ends.
        /// </summary>
        private static void Retime(TFBXEditorEngine e)
        {
            long t = 0;
            foreach (TFBXEditorEngine.TFrame f in e.Frames)
            {
                f.i64Time = t;
                t += f.i64Duration;
            }
            if (e.ui32CurrentFrame >= e.Frames.Count)
                e.ui32CurrentFrame = e.Frames.Count == 0 ? 0 : (uint)e.Frames.Count - 1;
        }

        private static unsafe bool TFBXEditorCore_OpenFile(TFBXEditorBase* p, char* pwcFileName, int i32Renderer, TProgressEventStatic progress, void* pUserData)
        {
            TFBXEditorEngine e = EngineOf(p);
            TFBXEditorCore_CloseFile(p);
            e.i32Renderer = i32Renderer;
            if (!File.Exists(new string(pwcFileName)) || !AppendMovie(e, new string(pwcFileName)))
                return false;
            return progress == null || progress(pUserData, (ulong)e.Frames.Count, (ulong)e.Frames.Count);
        }

        private static unsafe bool TFBXEditorCore_MultiExport(TFBXEditorBase* p, char* pwcFileName, uint ui32Width, uint ui32Height, uint ui32Fps, int i32Options, TProgressEventStatic progress, void* pUserData)
        {
            TFBXEditorEngine e = EngineOf(p);
            if (!File.Exists(new string(pwcFileName)) || !AppendMovie(e, new string(pwcFileName)))
                return false;
            e.ui32Width = ui32Width;
            e.ui32Height = ui32Height;
            return progress == null || progress(pUserData, 100, 100);
        }

        private static unsafe bool TFBXEditorCore_MultiExportFinish(TFBXEditorBase* p)
        {
            Retime(EngineOf(p));
            return true;
        }

        /// <summary>
        /// Renders and encodes nothing: the output file is written as a copy of the first source
        /// movie. An output that is a hard link of the source is replaced, not written through.
        /// </summary>
        private static unsafe bool TFBXEditorCore_Export(TFBXEditorBase* p, char* pwcFileName, uint ui32Width, uint ui32Height, uint ui32Fps, int i32Quality, bool bGif, bool bLoop)
        {
            TFBXEditorEngine e = EngineOf(p);
            string strFileName = new string(pwcFileName);
            if (e.Sources.Count == 0)
                return false;
            try
            {
                if (!string.Equals(Path.GetFullPath(e.Sources[0]), Path.GetFullPath(strFileName), StringComparison.OrdinalIgnoreCase))
                {
                    File.Delete(strFileName);
                    File.Copy(e.Sources[0], strFileName);
                }
            }
            catch (IOException)
            {
                return false;
            }
            return true;
        }

        private static unsafe bool TFBXEditorCore_SaveStateToFile(TFBXEditorBase* p, char* pwcFileName)
        {
            TFBXEditorEngine e = EngineOf(p);
            try
            {
                using (BinaryWriter w = new BinaryWriter(new FileStream(new string(pwcFileName), FileMode.Create)))
                {
                    w.Write(e.Sources.Count);
                    foreach (string s in e.Sources)
                        w.Write(s);
                    w.Write(e.ui32Width); w.Write(e.ui32Height); w.Write(e.ui32TrackScale); w.Write(e.ui32AudioFrames);
                    w.Write(e.ui32Channels); w.Write(e.ui32SampleSize); w.Write(e.ui32Frequency); w.Write(e.i32NextObjectId);
                    w.Write(e.Frames.Count);
                    foreach (TFBXEditorEngine.TFrame f in e.Frames)
                    {
                        w.Write(f.i32Source); w.Write(f.ui32SourceFrame); w.Write(f.i64Duration); w.Write((int)f.Effect);
                    }
                    w.Write(e.Objects.Count);
                    byte[] record = new byte[sizeof(TFBXMovieObject)];
                    foreach (IntPtr o in e.Objects)
                    {
                        Marshal.Copy(o, record, 0, record.Length);
                        w.Write(record);
                    }
                }
            }
            catch (IOException)
            {
                return false;
            }
            return true;
        }

        private static unsafe bool TFBXEditorCore_RestoreStateFromFile(TFBXEditorBase* p, char* pwcFileName, uint ui32CurrentFrame)
        {
            TFBXEditorEngine e = EngineOf(p);
            if (!File.Exists(new string(pwcFileName)))
                return false;
            TFBXEditorCore_CloseFile(p);
            using (BinaryReader r = new BinaryReader(new FileStream(new string(pwcFileName), FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                for (int i = r.ReadInt32(); i > 0; i--)
                    e.Sources.Add(r.ReadString());
                e.ui32Width = r.ReadUInt32(); e.ui32Height = r.ReadUInt32(); e.ui32TrackScale = r.ReadUInt32(); e.ui32AudioFrames = r.ReadUInt32();
                e.ui32Channels = r.ReadUInt32(); e.ui32SampleSize = r.ReadUInt32(); e.ui32Frequency = r.ReadUInt32(); e.i32NextObjectId = r.ReadInt32();
                for (int i = r.ReadInt32(); i > 0; i--)
                    e.Frames.Add(new TFBXEditorEngine.TFrame { i32Source = r.ReadInt32(), ui32SourceFrame = r.ReadUInt32(), i64Duration = r.ReadInt64(), Effect = (TMP4VideoFrameEffect)r.ReadInt32() });
                for (int i = r.ReadInt32(); i > 0; i--)
                {
                    byte[] record = r.ReadBytes(sizeof(TFBXMovieObject));
                    IntPtr o = Marshal.AllocHGlobal(record.Length);
                    Marshal.Copy(record, 0, o, record.Length);
                    e.Objects.Add(o);
                }
            }
            e.ui32CurrentFrame = ui32CurrentFrame;
            Retime(e);
            return true;
        }

        private static unsafe bool TFBXEditorCore_GetAudioTrackProperties(TFBXEditorBase* p, uint* pui32Channels, uint* pui32SampleSize, uint* pui32Frequency)
        {
            TFBXEditorEngine e = EngineOf(p);
            *pui32Channels = e.ui32Channels;
            *pui32SampleSize = e.ui32SampleSize;
            *pui32Frequency = e.ui32Frequency;
            return e.ui32Channels != 0;
        }

        private static unsafe uint TFBXEditorCore_GetAudioFramesNumber(TFBXEditorBase* p) { return EngineOf(p).ui32AudioFrames; }

        private static unsafe uint TFBXEditorCore_GetVideoFramesNumber(TFBXEditorBase* p) { return (uint)EngineOf(p).Frames.Count; }

        private static unsafe void TFBXEditorCore_Refresh(TFBXEditorBase* p) { }

        private static unsafe bool TFBXEditorCore_IsPlaying(TFBXEditorBase* p) { return EngineOf(p).bPlaying; }

        /// <summary>
        /// Steps through the frames from the current one at their frame times, reporting each
        /// frame, and reports the end of play after the last one.
        /// </summary>
        private static unsafe bool TFBXEditorCore_Play(TFBXEditorBase* p)
        {
            TFBXEditorEngine e = EngineOf(p);
            if (e.bPlaying || e.Frames.Count == 0)
                return false;
            e.bPlaying = true;
            new Thread(() =>
            {
                while (e.bPlaying && e.ui32CurrentFrame < e.Frames.Count)
                {
                    TFBXEditorEngine.TFrame f = e.Frames[(int)e.ui32CurrentFrame];
                    e.FrameDisplayed?.Invoke(e.pUserData.ToPointer(), e.ui32CurrentFrame, (ulong)f.i64Time, (ulong)f.i64Time / 10000);
                    Thread.Sleep((int)(f.i64Duration / 10000 / e.dSpeedFactor));
                    if (e.ui32CurrentFrame + 1 >= e.Frames.Count)
                        break;
                    e.ui32CurrentFrame++;
                }
                if (e.bPlaying)
                {
                    e.bPlaying = false;
                    e.EndOfPlay?.Invoke(e.pUserData.ToPointer());
                }
            }) { IsBackground = true }.Start();
            return true;
        }

        private static unsafe bool TFBXEditorCore_Stop(TFBXEditorBase* p)
        {
            EngineOf(p).bPlaying = false;
            return true;
        }

        private static unsafe bool TFBXEditorCore_SeekFrame(TFBXEditorBase* p, uint ui32Frame)
        {
            TFBXEditorEngine e = EngineOf(p);
            if (ui32Frame >= e.Frames.Count)
                return false;
            e.ui32CurrentFrame = ui32Frame;
            long t = e.Frames[(int)ui32Frame].i64Time;
            e.FrameDisplayed?.Invoke(e.pUserData.ToPointer(), ui32Frame, (ulong)t, (ulong)t / 10000);
            return true;
        }

        private static unsafe void TFBXEditorCore_SetOutputWindow(TFBXEditorBase* p, HWND__* hWnd, int i32Left, int i32Top, uint ui32Width, uint ui32Height) { }

        private static unsafe uint TFBXEditorCore_GetWidth(TFBXEditorBase* p) { return EngineOf(p).ui32Width; }

        private static unsafe uint TFBXEditorCore_GetHeight(TFBXEditorBase* p) { return EngineOf(p).ui32Height; }

        private static unsafe uint TFBXEditorCore_GetCurrentFrame(TFBXEditorBase* p) { return EngineOf(p).ui32CurrentFrame; }

        /// <summary>
        /// Renders nothing: the image buffer is left as it is.
        /// </summary>
        private static unsafe void TFBXEditorCore_GetCurrentFrame(TFBXEditorBase* p, byte* pImage, uint ui32Size, uint ui32Stride, bool bIncludeMovieObjects) { }

        private static unsafe bool TFBXEditorCore_CropFrames(TFBXEditorBase* p, uint ui32Start, uint ui32End)
        {
            TFBXEditorEngine e = EngineOf(p);
            if (ui32Start > ui32End || ui32End >= e.Frames.Count)
                return false;
            e.Frames.RemoveRange((int)ui32End + 1, e.Frames.Count - (int)ui32End - 1);
            e.Frames.RemoveRange(0, (int)ui32Start);
            Retime(e);
            return true;
        }

        private static unsafe bool TFBXEditorCore_DeleteFrames(TFBXEditorBase* p, uint ui32Start, uint ui32End)
        {
            TFBXEditorEngine e = EngineOf(p);
            if (ui32Start > ui32End || ui32End >= e.Frames.Count)
                return false;
            e.Frames.RemoveRange((int)ui32Start, (int)(ui32End - ui32Start + 1));
            Retime(e);
            return true;
        }

        private static unsafe bool TFBXEditorCore_RepeatFrames(TFBXEditorBase* p, uint ui32Start, uint ui32End)
        {
            TFBXEditorEngine e = EngineOf(p);
            if (ui32Start > ui32End || ui32End >= e.Frames.Count)
                return false;
            List<TFBXEditorEngine.TFrame> copies = new List<TFBXEditorEngine.TFrame>();
            for (uint i = ui32Start; i <= ui32End; i++)
            {
                TFBXEditorEngine.TFrame f = e.Frames[(int)i];
                copies.Add(new TFBXEditorEngine.TFrame { i32Source = f.i32Source, ui32SourceFrame = f.ui32SourceFrame, i64Duration = f.i64Duration, Effect = f.Effect });
            }
            e.Frames.InsertRange((int)ui32End + 1, copies);
            Retime(e);
            return true;
        }

        private static unsafe bool TFBXEditorCore_FreezeFrame(TFBXEditorBase* p, uint ui32Frame, uint ui32LengthInFrames)
        {
            TFBXEditorEngine e = EngineOf(p);
            if (ui32Frame >= e.Frames.Count)
                return false;
            TFBXEditorEngine.TFrame f = e.Frames[(int)ui32Frame];
            for (uint i = 0; i < ui32LengthInFrames; i++)
                e.Frames.Insert((int)ui32Frame + 1, new TFBXEditorEngine.TFrame { i32Source = f.i32Source, ui32SourceFrame = f.ui32SourceFrame, i64Duration = f.i64Duration, Effect = TMP4VideoFrameEffect.veFreezeFrame });
            Retime(e);
            return true;
        }

        private static unsafe bool TFBXEditorCore_FreezeFrame(TFBXEditorBase* p, uint ui32Frame, double dSeconds)
        {
            TFBXEditorEngine e = EngineOf(p);
            if (ui32Frame >= e.Frames.Count || e.Frames[(int)ui32Frame].i64Duration <= 0)
                return false;
            return TFBXEditorCore_FreezeFrame(p, ui32Frame, (uint)Math.Round(dSeconds * 10000000.0 / e.Frames[(int)ui32Frame].i64Duration));
        }

        private static unsafe bool TFBXEditorCore_CheckSampleTimes(TFBXEditorBase* p)
        {
            List<TFBXEditorEngine.TFrame> frames = EngineOf(p).Frames;
            for (int i = 1; i < frames.Count; i++)
                if (frames[i].i64Time <= frames[i - 1].i64Time)
                    return false;
            return true;
        }

        private static unsafe uint TFBXEditorCore_FindVideoFrameIndexByTime(TFBXEditorBase* p, ulong ui64Time)
        {
            List<TFBXEditorEngine.TFrame> frames = EngineOf(p).Frames;
            for (int i = 0; i < frames.Count; i++)
                if ((long)ui64Time < frames[i].i64Time + frames[i].i64Duration)
                    return (uint)i;
            return frames.Count == 0 ? 0 : (uint)frames.Count - 1;
        }

        private static unsafe uint TFBXEditorCore_FindVideoFrameIndexByTimeMs(TFBXEditorBase* p, ulong ui64TimeMs)
        {
            return TFBXEditorCore_FindVideoFrameIndexByTime(p, TFBXEditorCore_VideoFrameTimeFromMs(p, ui64TimeMs));
        }

        private static unsafe void TFBXEditorCore_GetVideoFrameInfo(TFBXEditorBase* p, uint ui32Index, TMP4VideoFrameInfo* pInfo)
        {
            TFBXEditorEngine.TFrame f = EngineOf(p).Frames[(int)ui32Index];
            pInfo->i64Time = f.i64Time;
            pInfo->i64Duration = f.i64Duration;
            pInfo->Effect = f.Effect;
        }

        private static unsafe ulong TFBXEditorCore_VideoFrameTimeToMs(TFBXEditorBase* p, ulong ui64Time) { return ui64Time / 10000; }

        private static unsafe ulong TFBXEditorCore_VideoFrameTimeFromMs(TFBXEditorBase* p, ulong ui64TimeMs) { return ui64TimeMs * 10000; }

        private static unsafe void TFBXEditorCore_SetMasterVolume(TFBXEditorBase* p, float fVolume) { EngineOf(p).fMasterVolume = fVolume; }

        private static unsafe double TFBXEditorCore_GetMasterVolume(TFBXEditorBase* p) { return EngineOf(p).fMasterVolume; }

        private static unsafe void TFBXEditorCore_SetMute(TFBXEditorBase* p, bool bMute) { EngineOf(p).bMute = bMute; }

        private static unsafe bool TFBXEditorCore_GetMute(TFBXEditorBase* p) { return EngineOf(p).bMute; }

        private static unsafe int TFBXEditorCore_GetRenderer(TFBXEditorBase* p) { return EngineOf(p).i32Renderer; }

        private static unsafe double TFBXEditorCore_GetPlayFPS(TFBXEditorBase* p)
        {
            TFBXEditorEngine e = EngineOf(p);
            if (e.Frames.Count == 0)
                return 0;
            TFBXEditorEngine.TFrame last = e.Frames[e.Frames.Count - 1];
            return e.Frames.Count * 10000000.0 / (last.i64Time + last.i64Duration);
        }

        private static unsafe int TFBXEditorCore_GetMovieObjectCount(TFBXEditorBase* p, TFBXMovieObjectTypes type)
        {
            int i32Count = 0;
            foreach (IntPtr o in EngineOf(p).Objects)
                if (((TFBXMovieObject*)o)->ui32Type == (int)type)
                    i32Count++;
            return i32Count;
        }

        private static unsafe TFBXMovieObject* TFBXEditorCore_GetMovieObjectAt(TFBXEditorBase* p, TFBXMovieObjectTypes type, int i32Index)
        {
            foreach (IntPtr o in EngineOf(p).Objects)
                if (((TFBXMovieObject*)o)->ui32Type == (int)type && i32Index-- == 0)
                    return (TFBXMovieObject*)o;
            return null;
        }

        private static unsafe TFBXMovieObject* TFBXEditorCore_GetObjectById(TFBXEditorBase* p, uint ui32Id)
        {
            foreach (IntPtr o in EngineOf(p).Objects)
                if (((TFBXMovieObject*)o)->FObjectId == ui32Id)
                    return (TFBXMovieObject*)o;
            return null;
        }

        private static unsafe bool TFBXEditorCore_RemoveObjectById(TFBXEditorBase* p, uint ui32Id)
        {
            TFBXMovieObject* o = TFBXEditorCore_GetObjectById(p, ui32Id);
            if (o == null)
                return false;
            EngineOf(p).Objects.Remove((IntPtr)o);
            Marshal.FreeHGlobal((IntPtr)o);
            return true;
        }

        /// <summary>
        /// The engine keeps its own copy of the record and gives it the next object id, which is also
        /// written back into the caller's record.
        /// </summary>
        private static unsafe bool InsertObject(TFBXEditorBase* p, TFBXMovieObject* pObject)
        {
            TFBXEditorEngine e = EngineOf(p);
            TFBXMovieObject* o = (TFBXMovieObject*)Marshal.AllocHGlobal(sizeof(TFBXMovieObject));
            pObject->FObjectId = ++e.i32NextObjectId;
            *o = *pObject;
            e.Objects.Add((IntPtr)o);
            return true;
        }

        private static unsafe bool TFBXEditorCore_InsertImage(TFBXEditorBase* p, TFBXMovieObject* pObject) { return InsertObject(p, pObject); }

        private static unsafe bool TFBXEditorCore_InsertAudioTrack(TFBXEditorBase* p, TFBXMovieObject* pObject) { return InsertObject(p, pObject); }

        private static unsafe bool TFBXEditorCore_InsertMarker(TFBXEditorBase* p, TFBXMovieObject* pObject) { return InsertObject(p, pObject); }

        private static unsafe void TFBXEditorCore_RefreshObjectInCache(TFBXEditorBase* p, uint ui32Id) { }

        private static unsafe double TFBXEditorCore_GetSpeedFactor(TFBXEditorBase* p) { return EngineOf(p).dSpeedFactor; }

        private static unsafe void TFBXEditorCore_SetSpeedFactor(TFBXEditorBase* p, double dSpeedFactor) { EngineOf(p).dSpeedFactor = dSpeedFactor; }

        private static double TFBXEditorCore_GetMinSpeedFactor() { return 0.25; }

        private static double TFBXEditorCore_GetMaxSpeedFactor() { return 4.0; }

        private static unsafe TFBXVideoDecoders TFBXEditorCore_GetVideoDecoder(TFBXEditorBase* p) { return EngineOf(p).Decoder; }

        private static unsafe void TFBXEditorCore_SetVideoDecoder(TFBXEditorBase* p, TFBXVideoDecoders decoder) { EngineOf(p).Decoder = decoder; }

        private static unsafe uint TFBXEditorCore_GetVideoTrackScale(TFBXEditorBase* p) { return EngineOf(p).ui32TrackScale; }

        private static unsafe bool TFBXEditorCore_SetFrameEffect(TFBXEditorBase* p, uint ui32Frame, TMP4VideoFrameEffect effect)
        {
            TFBXEditorEngine e = EngineOf(p);
            if (ui32Frame >= e.Frames.Count)
                return false;
            e.Frames[(int)ui32Frame].Effect = effect;
            return true;
        }

        private static unsafe void TFBXEditorCore_EnableMovieObjectsForPlayback(TFBXEditorBase* p, bool bEnable) { EngineOf(p).bObjectsForPlayback = bEnable; }

        /// <summary>
        /// Movie overlays are drawn by the renderer, which this stand-in does not have: there are none.
        /// </summary>
        private static unsafe int TFBXEditorCore_GetMovieOverlaysCount(TFBXEditorBase* p) { return 0; }

        private static unsafe bool TFBXEditorCore_DeleteMovieOverlay(TFBXEditorBase* p, int i32Index) { return false; }

        private static unsafe bool TFBXEditorCore_UpdateMovieOverlay(TFBXEditorBase* p, int i32Index, int i32Left, int i32Top, byte ui8Alpha, float fScale) { return false; }

        private static unsafe void TFBXEditorCore_ClearMovieOverlays(TFBXEditorBase* p) { }

        private static unsafe void TFBXEditorCore_SetAudioMixQuality(TFBXEditorBase* p, bool bHigh) { EngineOf(p).bHighQualityMix = bHigh; }

        private static unsafe void CopyString(string s, char* pwcBuffer, int i32Size)
        {
            int n = Math.Min(s.Length, i32Size - 1);
            for (int i = 0; i < n; i++)
                pwcBuffer[i] = s[i];
            pwcBuffer[n] = '\0';
        }

        private static unsafe void TFBXEditorCore_GetFileName(TFBXEditorBase* p, char* pwcBuffer, int i32Size)
        {
            TFBXEditorEngine e = EngineOf(p);
            CopyString(e.Sources.Count > 0 ? e.Sources[0] : "", pwcBuffer, i32Size);
        }

        private static unsafe void TFBXEditorCore_GetTempFolder(TFBXEditorBase* p, char* pwcBuffer, int i32Size)
        {
            CopyString(EngineOf(p).strTempFolder, pwcBuffer, i32Size);
        }
    }
}
