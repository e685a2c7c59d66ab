using System;
using System.Collections.Generic;

namespace BBGamesRecorderCore
{
  /// <summary>
  /// What the recorder knows about the game it hooks.
  /// </summary>
  public class BBGamesRecorderStateDetails
  {
    public string GameExeName { get; set; }
    public string GameName { get; set; }
  }

  public class BBGamesRecorderStateEventArgs : EventArgs, ICloneable
  {
    public BBGamesRecorderState State { get; set; }
    public BBGamesRecorderError Error { get; set; }
    public BBGamesRecorderStateDetails StateDetails { get; set; }

    public object Clone()
    {
      return MemberwiseClone();
    }

    public override string ToString()
    {
      return string.Format("State: {0}, Error: {1}, Game: {2} ({3})", State, Error, StateDetails?.GameName, StateDetails?.GameExeName);
    }
  }

  /// <summary>
  /// A file the recorder wrote. An empty Path means nothing was written; a negative Duration
  /// (milliseconds) marks a screenshot.
  /// </summary>
  public class BBGamesRecorderFileRecordedArgs : EventArgs
  {
    public string Path { get; set; } = "";
    public string SourcePath { get; set; } = "";
    public string GameName { get; set; } = "";
    public int Duration { get; set; }
    public Guid StatId { get; set; }
    public bool TimelimitReached { get; set; }
    public List<long> MP4MarkersTimestamps { get; set; } = new List<long>();
  }

  /// <summary>
  /// Clips still being saved while Current is below Total.
  /// </summary>
  public class BBGamesRecorderClipsProgressArgs : EventArgs
  {
    public ulong Current { get; set; }
    public ulong Total { get; set; }
  }

  /// <summary>
  /// Stat holds a movie stat as JSON text.
  /// </summary>
  public class BBGamesRecorderStatArgs : EventArgs
  {
    public string Stat { get; set; }
  }

  /// <summary>
  /// sJSONIn holds the JSON of the parameters the recorder asks for; the handler writes the
  /// answer to sJSONOut, or leaves it null.
  /// </summary>
  public class BBGamesRecorderUpdateCaptureParametersArgs : EventArgs
  {
    public string sJSONIn { get; set; }
    public string sJSONOut { get; set; }
  }
}
