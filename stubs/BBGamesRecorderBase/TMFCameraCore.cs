// Stand-in for the Media Foundation webcam capture of BBGamesRecorderBase.dll (native, not available).
// It finds no webcam: no sources, no formats. It keeps the choices it is given.
using System;
using System.Collections.Generic;

namespace BBGamesRecorderCore
{
  public class TMFCameraCore : IDisposable
  {
    private string source;
    private int format = -1;

    public bool Rotate180 { get; set; }

    public TMFCameraSourceCore[] EnumerateSources()
    {
      return new TMFCameraSourceCore[0];
    }

    public IEnumerable<TMFCameraFormatCore> EnumerateFormats()
    {
      return new TMFCameraFormatCore[0];
    }

    /// <summary>
    /// The current format; null while no webcam is open.
    /// </summary>
    public TMFCameraFormatCore GetFormat()
    {
      return null;
    }

    public void SetFormat(int format)
    {
      this.format = format;
    }

    public void SelectSource(string symbolicLink)
    {
      source = symbolicLink;
    }

    public void Stop()
    {
    }

    public void Dispose()
    {
      Stop();
    }
  }
}
