using System;
using System.Runtime.InteropServices;

namespace FBXPlayerCore
{
    /// <summary>
    /// Video renderer used for playback; GetRenderer returns TVideoRenderer_Unknown for a closed editor.
    /// </summary>
    public enum TVideoRenderersCore
    {
        TVideoRenderer_Unknown,
        Auto,
        VRC_FPLAY,
        VR_MSMediaPlayer
    }

    /// <summary>
    /// Video decoder, cast by number to TFBXVideoDecoders.
    /// </summary>
    public enum TVideoDecodersCore
    {
        Auto,
        Software,
        Hardware
    }

    /// <summary>
    /// Frame effect, cast by number to TMP4VideoFrameEffect. A frozen frame is a pause.
    /// </summary>
    public enum TMP4VideoFrameEffectCore
    {
        veCopyFromSource,
        veFreezeFrame,
        PAUSE = veFreezeFrame
    }

    /// <summary>
    /// Movie object kinds, cast by number to TFBXMovieObjectTypes.
    /// </summary>
    public enum TFBXMovieObjectTypesCore
    {
        TFBXMovieObjectTypes_Image = 1,
        TFBXMovieObjectTypes_AudioTrack = 2,
        TFBXMovieObjectTypes_Marker = 3
    }

    /// <summary>
    /// Transition between merged movies.
    /// </summary>
    public enum TMergeMoviesTransitionTypeCore
    {
        None,
        mmft_FadeBlack,
        mmft_Crossfade,
        mmft_Crossfade_9_16
    }

    /// <summary>
    /// Progress event; returning false stops the operation.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, SetLastError = true)]
    [return: MarshalAs(UnmanagedType.I1)]
    public delegate bool TProgressEvent(UInt64 ui64Current, UInt64 ui64Total);

    /// <summary>
    /// Progress callback as the engine calls it, with the editor handle as user data.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, SetLastError = true)]
    [return: MarshalAs(UnmanagedType.I1)]
    public unsafe delegate bool TProgressEventStatic(void* pUserData, UInt64 ui64Current, UInt64 ui64Total);
}
