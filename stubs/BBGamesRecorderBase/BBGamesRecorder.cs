// Stand-in for the capture and encoding engine of BBGamesRecorderBase.dll (native, not available).
// It keeps the settings it is given and its state, moves Disabled -> Idle when recording is enabled,
// Idle -> Recording -> FinishingState -> Idle when asked to record and stop, and raises the events
// the program subscribes on its own worker thread, as the engine does. It captures nothing: the
// FileRecorded event of a stop carries an empty Path.
using System;
using System.Reflection;
using System.Threading.Tasks;
using BBLogLibraryCore;
using Newtonsoft.Json.Linq;

namespace BBGamesRecorderCore
{
  public class BBGamesRecorder : IDisposable
  {
    private readonly object sync = new object();
    private Task work = Task.FromResult(0);
    private BBGamesRecorderState state = BBGamesRecorderState.Disabled;
    private bool recordingEnabled;
    private bool closed;

    private BBRecordSettings settings;
    private BBUserDetails userDetails;
    private IGUIInteraction gui;
    private IntPtr mainWindowHandle;
    private bool devMode;
    private bool streamingEnabled;
    private string streamingUrl;
    private string streamingKey;
    private string streamingLabel;

    public event EventHandler<BBGamesRecorderStateEventArgs> StateChanged;
    public event EventHandler<BBGamesRecorderFileRecordedArgs> FileRecorded;
    public event EventHandler<BBGamesRecorderClipsProgressArgs> ClipsProgress;
    public event EventHandler<BBGamesRecorderStatArgs> StatReceived;
    public event EventHandler<BBGamesRecorderUpdateCaptureParametersArgs> UpdateCaptureParameters;

    /// <summary>
    /// The stand-in has no capture device to fail on.
    /// </summary>
    public static bool TryToCreateDXGIDuplicationOutput()
    {
      return true;
    }

    public void SetDevMode(bool devMode)
    {
      this.devMode = devMode;
    }

    public void SetMainWindowHandle(IntPtr hwnd)
    {
      mainWindowHandle = hwnd;
    }

    public void UpdateSettings(BBRecordSettings settings, BBUserDetails userDetails, IntPtr hwnd, IGUIInteraction gui)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      this.settings = settings;
      this.userDetails = userDetails;
      mainWindowHandle = hwnd;
      this.gui = gui;
    }

    public void UpdateChromakeyBackground(BBRecordSettings settings)
    {
      this.settings = settings;
    }

    public void SetStreamingSettings(bool enabled, string rtmpUrl, string streamKey, string label, bool update)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, enabled {0}", enabled);
      streamingEnabled = enabled;
      streamingUrl = rtmpUrl;
      streamingKey = streamKey;
      streamingLabel = label;
    }

    public void EnableRecording()
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      Run(() =>
      {
        recordingEnabled = true;
        if (state == BBGamesRecorderState.Disabled)
        {
          SetState(BBGamesRecorderState.Idle);
        }
      });
    }

    public void DisableRecording()
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      Run(() => recordingEnabled = false);
    }

    public bool IsRecordingEnabled()
    {
      lock (sync)
      {
        return recordingEnabled;
      }
    }

    public void StartFullscreenRecording(int display)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      Run(() =>
      {
        if (!recordingEnabled || state != BBGamesRecorderState.Idle)
        {
          return;
        }
        if (streamingEnabled)
        {
          // The program may refresh the stream server and key before a stream starts.
          var args = new BBGamesRecorderUpdateCaptureParametersArgs
          {
            sJSONIn = new JObject { ["ParametersType"] = "StreamParameters", ["Server"] = streamingUrl, ["Key"] = streamingKey }.ToString()
          };
          UpdateCaptureParameters?.Invoke(this, args);
          if (args.sJSONOut != null)
          {
            JObject prms = JObject.Parse(args.sJSONOut);
            streamingUrl = (string)prms["Server"];
            streamingKey = (string)prms["Key"];
          }
        }
        SetState(BBGamesRecorderState.Recording);
      });
    }

    public void StopFullscreenRecording(int display)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      Run(StopRecording);
    }

    /// <summary>
    /// Called when the main window is activated; the stand-in has no overlay to update.
    /// </summary>
    public void OnMainFormFocus()
    {
    }

    /// <summary>
    /// Stops a running recording and waits for the recorder's work to finish.
    /// </summary>
    public void CloseAll()
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      Task last = Run(() =>
      {
        StopRecording();
        closed = true;
        SetState(BBGamesRecorderState.Disabled);
      });
      last.Wait();
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }

    public void Dispose()
    {
      if (!closed)
      {
        CloseAll();
      }
    }

    private void StopRecording()
    {
      if (state != BBGamesRecorderState.Recording && state != BBGamesRecorderState.BBGamesRecorderState_Paused)
      {
        return;
      }
      SetState(BBGamesRecorderState.FinishingState);
      FileRecorded?.Invoke(this, new BBGamesRecorderFileRecordedArgs());
      SetState(BBGamesRecorderState.Idle);
    }

    private void SetState(BBGamesRecorderState newState)
    {
      lock (sync)
      {
        state = newState;
      }
      StateChanged?.Invoke(this, new BBGamesRecorderStateEventArgs { State = newState, Error = BBGamesRecorderError.Success });
    }

    /// <summary>
    /// Queues an action on the recorder's worker; actions run one after another.
    /// </summary>
    private Task Run(Action action)
    {
      lock (sync)
      {
        work = work.ContinueWith(t =>
        {
          try
          {
            action();
          }
          catch (Exception ex)
          {
            BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
          }
        });
        return work;
      }
    }
  }
}
