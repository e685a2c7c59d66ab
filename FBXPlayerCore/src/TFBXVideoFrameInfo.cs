/*
 * Wraps a 72-byte native video frame record that this object allocates and frees, together with
 * the editor used to convert its time units to milliseconds. Its timing and effect properties read
 * the record directly at fixed byte offsets. Callers expose the record through GetPointer, read
 * the properties, then call Dispose.
 */
using System;
using System.Runtime.ExceptionServices;

namespace FBXPlayerCore
{
	public class TFBXVideoFrameInfo : IDisposable
	{
		private unsafe TMP4VideoFrameInfo* pFrameInfo;

		private TFBXEditorCore pFBXEditorCore;

		/// <summary>
		/// Allocates the 72-byte native frame info that the editor fills.
		/// </summary>
		public unsafe TFBXVideoFrameInfo(TFBXEditorCore pFBXEditorCore)
		{
			this.pFBXEditorCore = pFBXEditorCore;
			this.pFrameInfo = (TMP4VideoFrameInfo*)Module1.@new(72U);
		}

		private void ReleaseManaged()
		{
			object[] array = new object[0];
			BBLogLibraryCore.BBLog.InfoV(System.Reflection.MethodInfo.GetCurrentMethod(), "Enter", array);
			this.ReleaseFrameInfo();
			object[] array2 = new object[0];
			BBLogLibraryCore.BBLog.InfoV(System.Reflection.MethodInfo.GetCurrentMethod(), "Exit", array2);
		}

		private unsafe void ReleaseFrameInfo()
		{
			object[] array = new object[0];
			BBLogLibraryCore.BBLog.InfoV(System.Reflection.MethodInfo.GetCurrentMethod(), "Enter", array);
			TMP4VideoFrameInfo* ptr = this.pFrameInfo;
			if (ptr != null)
			{
				FBXPlayer.delete(ptr, 72U);
			}
			// Clearing the pointer makes a second release skip the delete, so Dispose can run more
			// than once without freeing the record twice.
			this.pFrameInfo = null;
			object[] array2 = new object[0];
			BBLogLibraryCore.BBLog.InfoV(System.Reflection.MethodInfo.GetCurrentMethod(), "Exit", array2);
		}

		public unsafe TMP4VideoFrameInfo* GetPointer()
		{
			return this.pFrameInfo;
		}

		public TFBXEditorCore GetEditor()
		{
			return this.pFBXEditorCore;
		}

		public unsafe ulong Time
		{
			get
			{
				// Returns the raw 64-bit value at offset 24 without conversion; this and the other
				// properties read through the pointer, so they may only be used before Dispose
				// clears it.
				return (ulong)(*(long*)((byte*)this.pFrameInfo + 24));
			}
		}

		public unsafe ulong TimeMs
		{
			get
			{
				ulong num = this.pFBXEditorCore.VideoFrameTimeToMs((ulong)(*(long*)((byte*)this.pFrameInfo + 24)));
				// Rounds up so that converting the result back never lands before the frame: if
				// the raw time equals 2.5 ms and VideoFrameTimeToMs yields 2, then
				// VideoFrameTimeFromMs(2) is below the raw time and 3 is returned.
				if (this.pFBXEditorCore.VideoFrameTimeFromMs(num) < (ulong)(*(long*)((byte*)this.pFrameInfo + 24)))
				{
					num += 1UL;
				}
				return num;
			}
		}

		public unsafe ulong Duration
		{
			get
			{
				return (ulong)(*(long*)((byte*)this.pFrameInfo + 32));
			}
		}

		public unsafe TMP4VideoFrameEffectCore Effect
		{
			get
			{
				return (TMP4VideoFrameEffectCore)(*(int*)((byte*)this.pFrameInfo + 64));
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			// Both branches free the record; the disposing path only adds Enter and Exit log lines
			// around the release.
			bool flag = disposing;
			if (flag)
			{
				this.ReleaseManaged();
			}
			else
			{
				this.ReleaseFrameInfo();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
