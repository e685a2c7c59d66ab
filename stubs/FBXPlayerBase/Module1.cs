// Stand-in for the native memory helpers of the FBXPlayerBase engine (Module1 new/delete,
// FBXPlayer.delete, MemHelper guarded allocations). Blocks come from Marshal.AllocHGlobal.
using System;
using System.Runtime.InteropServices;

namespace FBXPlayerCore
{
    internal static unsafe class Module1
    {
        /// <summary>operator new: a zero-filled block of the given size</summary>
        public static void* @new(uint ui32Size)
        {
            byte* p = (byte*)Marshal.AllocHGlobal((int)ui32Size);
            for (uint i = 0; i < ui32Size; i++)
                p[i] = 0;
            return p;
        }

        /// <summary>TFBXMovieObject constructor on a fresh block</summary>
        public static TFBXMovieObject* pw(TFBXMovieObject* pMemory)
        {
            return pMemory;
        }

        /// <summary>operator delete</summary>
        public static void delete(void* p, uint ui32Size)
        {
            Marshal.FreeHGlobal((IntPtr)p);
        }
    }

    internal static unsafe class FBXPlayer
    {
        public static void delete(TMP4VideoFrameInfo* p, uint ui32Size)
        {
            Module1.delete(p, ui32Size);
        }
    }

    internal static unsafe class MemHelper
    {
        public static void* guardedmalloc(int i32Size)
        {
            return Module1.@new((uint)i32Size);
        }

        public static void guardedfree(void* p)
        {
            Marshal.FreeHGlobal((IntPtr)p);
        }
    }
}
