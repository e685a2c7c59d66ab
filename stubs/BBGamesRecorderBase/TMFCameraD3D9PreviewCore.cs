// Stand-in for the chroma-key webcam preview of BBGamesRecorderBase.dll (native, not available).
// It keeps its settings and started state; having no camera picture, the preview shows the
// background image it is given.
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BBGamesRecorderCore
{
  public class TMFCameraD3D9PreviewCore : IDisposable
  {
    private bool started;
    private Color color;
    private float sensitivity;
    private float smoothing;
    private BitmapImage background;

    public bool Started()
    {
      return started;
    }

    public ImageSource StartPreviewWithBmpSource(string source, int format, bool flip, BitmapImage background, object owner)
    {
      this.background = background;
      started = true;
      return background;
    }

    public void SetColor(Color color)
    {
      this.color = color;
    }

    public void SetSensitivity(float sensitivity)
    {
      this.sensitivity = sensitivity;
    }

    public void SetSmoothing(float smoothing)
    {
      this.smoothing = smoothing;
    }

    public void SetBackground(BitmapImage background)
    {
      this.background = background;
    }

    public void Stop()
    {
      started = false;
    }

    public void Dispose()
    {
      Stop();
    }
  }
}
