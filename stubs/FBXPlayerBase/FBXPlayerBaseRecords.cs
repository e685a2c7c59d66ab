// Stand-in for the native records and enums of the FBXPlayerBase video editor engine
// (TFBXMovieObject, TMP4VideoFrameInfo, TFBXEditorBase, HWND__ and the engine enums).
// The records have the sizes and byte offsets that the FBXPlayerCore wrappers read and write.
using System.Runtime.InteropServices;

namespace FBXPlayerCore
{
    /// <summary>
    /// Native movie object record (image, audio track or marker), 30776 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 30776)]
    public unsafe struct TFBXMovieObject
    {
        public enum Type { CImage = 1, CAudioTrack = 2, CMarker = 3 }

        [StructLayout(LayoutKind.Explicit, Size = 8)]
        public struct TAudioTrack
        {
            [FieldOffset(0)] public byte bLoopAudio;
            [FieldOffset(4)] public uint ui32FadeOutFrames;
        }

        [FieldOffset(0)] public int ui32Type;
        [FieldOffset(4)] public int FObjectId;
        [FieldOffset(8)] public uint ui32FirstFrame;
        [FieldOffset(8)] public uint ui32Frame;
        [FieldOffset(12)] public uint ui32LengthInFrames;
        [FieldOffset(10276)] public fixed char wchFinalFileName[2560];
        [FieldOffset(15396)] public TAudioTrack AudioTrack;
        [FieldOffset(20528)] public fixed char FCustomPropertiesFileName[2560];
        [FieldOffset(25648)] public long i64UserData;
        [FieldOffset(25648)] public long FUserData;
    }

    /// <summary>
    /// Native video frame information, 72 bytes; times in 100 ns units.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 72)]
    public struct TMP4VideoFrameInfo
    {
        [FieldOffset(24)] public long i64Time;
        [FieldOffset(32)] public long i64Duration;
        [FieldOffset(64)] public TMP4VideoFrameEffect Effect;
    }

    /// <summary>
    /// Native editor object, 4 bytes: the number of the editor the engine keeps.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    public struct TFBXEditorBase
    {
        public int i32Handle;
    }

    /// <summary>
    /// Native window handle target.
    /// </summary>
    public struct HWND__
    {
    }

    public enum TFBXMovieObjectTypes
    {
        TFBXMovieObjectTypes_Image = 1,
        TFBXMovieObjectTypes_AudioTrack = 2,
        TFBXMovieObjectTypes_Marker = 3
    }

    public enum TFBXVideoDecoders
    {
        TFBXVideoDecoder_Auto,
        TFBXVideoDecoder_Software,
        TFBXVideoDecoder_Hardware
    }

    public enum TMP4VideoFrameEffect
    {
        veCopyFromSource,
        veFreezeFrame
    }

    public enum TOpticalFlowAlgorithms : uint
    {
        OPTICAL_FLOW_ALGORITHM_BROX,
        OPTICAL_FLOW_ALGORITHM_LUCAS_KANADE,
        OPTICAL_FLOW_ALGORITHM_SIMPLE_PIXELS_BLENDING,
        OPTICAL_FLOW_ALGORITHM_FARNEBACK
    }

    /// <summary>
    /// Native frame displayed callback.
    /// </summary>
    public unsafe delegate void TFrameDisplayedCallback(void* pUserData, uint ui32FrameNum, ulong ui64SampleTime, ulong ui64SampleTimeMs);

    /// <summary>
    /// Native end of play callback.
    /// </summary>
    public unsafe delegate void TEndOfPlayCallback(void* pUserData);
}
