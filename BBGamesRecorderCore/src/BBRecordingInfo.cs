using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;

namespace BBGamesRecorderCore
{
  /// <summary>
  /// One recording or screenshot of the library. Path equal to SourcePath marks a fresh
  /// recording; a negative Duration (milliseconds) marks a screenshot.
  /// </summary>
  public class BBRecordingInfo : ICloneable
  {
    public string Path { get; set; }
    public string SourcePath { get; set; }
    public string ProjectPath { get; set; }
    public string Title { get; set; }
    public string GameName { get; set; }
    public string StatId { get; set; } = "";
    public string OriginStatId { get; set; } = "";
    public int Duration { get; set; }
    public DateTime CreationTime { get; set; }
    public bool Starred { get; set; }
    public bool New { get; set; }
    public bool TimelimitReached { get; set; }

    /// <summary>
    /// File name of the cached thumbnail in the Thumbs folder of the settings; null when there is none.
    /// </summary>
    public string ThumbId { get; set; }

    public List<BBRecordMarker> RecordedMarkers { get; set; } = new List<BBRecordMarker>();

    public BBRecordingInfo()
    {
    }

    public BBRecordingInfo(string path, string sourcePath)
    {
      Path = path;
      SourcePath = sourcePath;
      CreationTime = DateTime.Now;
    }

    public object Clone()
    {
      BBRecordingInfo copy = (BBRecordingInfo)MemberwiseClone();
      copy.RecordedMarkers = new List<BBRecordMarker>(RecordedMarkers);
      return copy;
    }

    /// <summary>
    /// Stores frame as the recording's cached thumbnail.
    /// </summary>
    public void UpdateThumbImageSource(BitmapSource frame)
    {
      string thumbId = Guid.NewGuid().ToString() + ".png";
      string path = BBSettings.GetPath(System.IO.Path.Combine("Thumbs", thumbId));
      Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
      PngBitmapEncoder encoder = new PngBitmapEncoder();
      encoder.Frames.Add(BitmapFrame.Create(frame));
      using (FileStream fs = File.Create(path))
      {
        encoder.Save(fs);
      }
      ThumbId = thumbId;
    }

    /// <summary>
    /// Thumbnails are written at once by UpdateThumbImageSource; no generation runs in the
    /// background, so there is nothing to stop.
    /// </summary>
    public void StopThumbGeneration()
    {
    }
  }

  /// <summary>
  /// A marker the user set while recording; Time is the marker's MP4 timestamp.
  /// </summary>
  public class BBRecordMarker
  {
    public long Time { get; set; }
  }
}
