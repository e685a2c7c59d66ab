/*
 * Wraps one audio track, known only by Id, whose data lives in soundManager.FBXObjectsList; most
 * properties read or write that list on every access instead of keeping their own copy. Seconds
 * are turned into frames and back through soundManager.EditorCore. The SoundBase custom properties
 * are loaded lazily and written back only when UpdateCustomProps is called. SetPositionAndDuration
 * sets StartFrame first because the length, fade-out and loop values it computes next all depend
 * on it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using BBLogLibraryCore;
using FBXPlayerCore;

namespace PelnoRo.Sound
{
  public class SoundObject
  {
    private SoundManager soundManager;

    public uint Id { get; private set; }
    public int TimelineLevel { get; set; }

    private SoundBase _soundBase;
    public SoundBase soundBase
    {
      get
      {
        // If loading throws, the error is logged, null is returned and the next read tries again,
        // since the field stays null.
        if (_soundBase == null)
        {
          try
          {
            _soundBase = soundManager.FBXObjectsList.LoadCustomProperties(Id, ObjectType) as SoundBase;
          }
          catch (Exception ex)
          {
            BBLog.Error(MethodBase.GetCurrentMethod(), "Failed loading sound from storage");
            BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
          }
        }
        return _soundBase;
      }
    }

    /// <summary>
    /// True while the list still holds an entry for this Id, for example until Delete removes it.
    /// </summary>
    public bool Exists { get { return soundManager.FBXObjectsList.GetById(Id) != null; } }

    public Type ObjectType { get { return typeof(SoundBase); } }

    public uint StartFrame
    {
      get { return soundManager.FBXObjectsList.GetStartFrame(Id); }
      private set { soundManager.FBXObjectsList.SetStartFrame(Id, value); }
    }

    /// <summary>
    /// Positon in seconds
    /// </summary>
    public double Position
    {
      get { return soundManager.EditorCore.GetVideoFrameTime(StartFrame, false); }
    }

    public uint LengthInFrames
    {
      get { return soundManager.FBXObjectsList.GetLengthInFrames(Id); }
      private set { soundManager.FBXObjectsList.SetLengthInFrames(Id, value); }
    }

    public bool LoopAudio
    {
      get { return soundManager.FBXObjectsList.GetLoopAudio(Id); }
      private set { soundManager.FBXObjectsList.SetLoopAudio(Id, value); }
    }

    /// <summary>
    /// Opens the WAV through the list on each read and hands back the stream held on the track's
    /// properties.
    /// </summary>
    public Stream SoundStream
    {
      get
      {
        TAudioTrackPropertiesCore a = soundManager.FBXObjectsList.GetById(Id);
        soundManager.FBXObjectsList.OpenWAV(a);
        return a.pWAVStream;
      }
    }

    /// <summary>
    /// Duration in seconds
    /// </summary>
    public double Duration
    {
      // GetVideoFrameTime is called with true for the last covered frame, StartFrame +
      // LengthInFrames - 1, and false for StartFrame; Math.Max keeps the result non-negative.
      get { return Math.Max(0, soundManager.EditorCore.GetVideoFrameTime(StartFrame + LengthInFrames - 1, true) - soundManager.EditorCore.GetVideoFrameTime(StartFrame, false)); }
    }

    /// <summary>
    /// Turns a fade-out in seconds into a frame count; zero or negative fadeOut gives 0. Length 0
    /// counts back from the end of the whole video. Otherwise it counts back from the track's last
    /// frame and clamps to 1..length: with start 10 and length 50, if the frame at endTime -
    /// fadeOut is 45, the result is 60 - 45 = 15.
    /// </summary>
    public static uint CalcFadeOut(VideoEditorCore editorCore, uint start, uint length, double fadeOut)
    {
      uint fadeOutFrames = 0;
      if (fadeOut > 0)
      {
        if (length == 0)
          fadeOutFrames = editorCore.GetVideoFramesNumber() - editorCore.GetVideoFrameByTime(editorCore.VideoDuration - fadeOut);
        else
        {
          double endTime = editorCore.GetVideoFrameTime(start + length - 1, true);
          fadeOutFrames = start + length - editorCore.GetVideoFrameByTime(endTime - fadeOut);
          fadeOutFrames = Math.Min(Math.Max(fadeOutFrames, 1), length);
        }
      }
      return fadeOutFrames;
    }

    /// <summary>
    /// In seconds
    /// </summary>
    public double FadeOut
    {
      get
      {
        uint fadeOutFrames = soundManager.FBXObjectsList.GetFadeOutFrames(Id);
        double fadeOutTime = 0;
        if (fadeOutFrames > 0)
        {
          // A LengthInFrames of 0 is measured from the end of the whole video, the same case
          // CalcFadeOut uses; otherwise it is measured from this track's own end.
          if (LengthInFrames == 0)
            fadeOutTime = Math.Max(0, soundManager.EditorCore.VideoDuration - soundManager.EditorCore.GetVideoFrameTime(soundManager.EditorCore.GetVideoFramesNumber() - fadeOutFrames, false));
          else
            fadeOutTime = Math.Max(0, Position + Duration - soundManager.EditorCore.GetVideoFrameTime(StartFrame + LengthInFrames - fadeOutFrames, false));
        }
        return fadeOutTime;
      }
      set
      {
        uint fadeOutFrames = CalcFadeOut(soundManager.EditorCore, StartFrame, LengthInFrames, value);
        soundManager.FBXObjectsList.SetFadeOutFrames(Id, fadeOutFrames);
      }
    }

    public void SetPositionAndDuration(double pos, double dur)
    {
      StartFrame = soundManager.EditorCore.GetVideoFrameByTime(pos);
      // Can be null if loading failed; then fade-out is set to 0 and looping is off.
      SoundBase sb = soundBase;
      if (dur > 0)
      {
        var end = soundManager.EditorCore.GetVideoFrameTime(soundManager.EditorCore.GetVideoFramesNumber() - 1, false);
        // A span running past the time of the video's last frame is cut to end at that frame,
        // keeping at least one frame.
        if (pos + dur > end)
          LengthInFrames = Math.Max(1U, soundManager.EditorCore.GetVideoFramesNumber() - StartFrame);
        else
        {
          uint t = soundManager.EditorCore.GetVideoFrameByTime(pos + dur + 0.001);
          LengthInFrames = Math.Max(1U, t - StartFrame);
        }
        // A requested duration more than 0.01 s away from the source length gets a 0.5 s fade-out;
        // a matching one gets none.
        if (sb != null && Math.Abs(dur - sb.SourceDuration) > 0.01)
          FadeOut = 0.5;
        else
          FadeOut = 0;
      }
      else
      {
        // A duration of 0 or less stores length 0, which FadeOut and CalcFadeOut measure from the
        // video's end.
        LengthInFrames = 0;
        FadeOut = 0;
      }
      // Looping is turned on only when the requested duration is longer than the source.
      LoopAudio = sb != null && dur > sb.SourceDuration;
    }

    public bool SetSoundTrack(Stream sound)
    {
      return soundManager.FBXObjectsList.SaveWAV(Id, sound);
    }

    /// <summary>
    /// Edits made through soundBase are not stored until this is called, and nothing is written if
    /// soundBase was never loaded.
    /// </summary>
    public void UpdateCustomProps()
    {
      if (_soundBase != null)
        soundManager.FBXObjectsList.SaveCustomProperties(Id, _soundBase);
    }

    public bool Delete()
    {
      return soundManager.FBXObjectsList.RemoveById(Id);
    }

    /// <summary>
    /// Stores only the manager and Id; nothing is read from the list until a property is used.
    /// </summary>
    public SoundObject(SoundManager soundManager, uint objectId)
    {
      this.soundManager = soundManager;
      Id = objectId;
    }
  }
}
