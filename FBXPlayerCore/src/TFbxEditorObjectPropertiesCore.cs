/*
 * Holds a pointer to a native TFBXMovieObject record and exposes its id, custom-properties file
 * name and user data as properties. The parameterless constructor allocates a 30776-byte block,
 * passes it to Module1.pw and keeps the result. The pointer constructor just stores the caller's
 * pointer. Either way, Dispose deletes whatever pointer is held and nulls it.
 */
using System;

namespace FBXPlayerCore {
#pragma warning disable
  public class TFBXEditorObjectPropertiesCore : IDisposable {
		protected unsafe TFBXMovieObject* pObject;
		
    public unsafe TFBXEditorObjectPropertiesCore() {
      pObject = null;
      BBLogLibraryCore.BBLog.Info(System.Reflection.MethodBase.GetCurrentMethod(), "Enter");
      TFBXMovieObject* memory = (TFBXMovieObject*)Module1.@new(30776u);
      TFBXMovieObject* created;
      bool constructed = false;
      // If Module1.pw throws, constructed stays false and the finally deletes the raw block so it
      // does not leak; on success the result alone is kept.
      try {
        created = memory != null ? Module1.pw(memory) : null;
        constructed = true;
      }
      finally {
        if (!constructed) {
          Module1.delete((void*)memory, 30776u);
        }
      }
      pObject = created;
      BBLogLibraryCore.BBLog.Info(System.Reflection.MethodBase.GetCurrentMethod(), "Exit");
    }

    /// <summary>
    /// Wraps a record the engine keeps; the record is not copied.
    /// </summary>
    public unsafe TFBXEditorObjectPropertiesCore(TFBXMovieObject* pObject) {
      this.pObject = pObject;
    }

    /// <summary>
    /// Writes a NUL-terminated UTF-16 string into a 2560-character field of the record.
    /// </summary>
    protected static unsafe void SetString(char* pwcField, string value) {
      // Capping at 2559 leaves index 2559 for the terminator. A 3000-character value writes 2559
      // characters, then NUL at index 2559, silently truncating the rest.
      int length = Math.Min(value.Length, 2559);
      for (int i = 0; i < length; i++) {
        pwcField[i] = value[i];
      }
      pwcField[length] = '\0';
    }

		private void DisposeCore() {
			BBLogLibraryCore.BBLog.Info(System.Reflection.MethodBase.GetCurrentMethod(), "Enter");
      FreeObject();
			BBLogLibraryCore.BBLog.Info(System.Reflection.MethodBase.GetCurrentMethod(), "Exit");
    }

    private unsafe void FreeObject() {
			BBLogLibraryCore.BBLog.Info(System.Reflection.MethodBase.GetCurrentMethod(), "Enter");
      TFBXMovieObject* v = pObject;
      if (v != null) {
        Module1.delete((void*)v, 30776u);
			}
			// Nulling the pointer makes a repeated FreeObject or Dispose skip the delete.
			pObject = null;
			BBLogLibraryCore.BBLog.Info(System.Reflection.MethodBase.GetCurrentMethod(), "Exit");
    }
		public unsafe uint ObjectId {
			get {
				return (uint)pObject->FObjectId;
			}
		}
		public unsafe TFBXMovieObject *Object {
			get {
				return pObject;
			}
		}
	
		public unsafe string CustomPropertiesFileName {
			get {
				// The native string is read up to its first NUL.
				return new string(pObject->FCustomPropertiesFileName);
			}			
			set {
				SetString(pObject->FCustomPropertiesFileName, value);
			}
		}

		public unsafe Int64 UserData {
			get {
				return pObject->FUserData;
			}
			set {
				pObject->FUserData = value;
      }
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
			// Both branches free the record; only the disposing branch adds DisposeCore's extra
			// Enter/Exit log lines.
			if (disposing) {
				DisposeCore();
				return;
			}
			FreeObject();
		}

    public void Dispose() {
      Dispose(true);
			GC.SuppressFinalize(this);
    }
	}
}
