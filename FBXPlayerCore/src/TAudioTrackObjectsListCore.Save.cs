using System;
using System.IO;
using BBLogLibraryCore;

namespace FBXPlayerCore
{
    public partial class TAudioTrackObjectsListCore
    {
        /// <summary>
        /// Serializes the custom properties of an audio track to a new file in the temp folder, read
        /// back by LoadCustomProperties. Returns false for other object types.
        /// </summary>
        public virtual bool SaveCustomProperties(
            uint    ui32ObjectId,
            object  pCustomProperties)
        {
            bool  bSaved = false;

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            unsafe {
                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if ( pM != null && pM->ui32Type == (int)TFBXMovieObject.Type.CAudioTrack && pCustomProperties != null ) {
                    MemoryStream  pMemoryStream = new MemoryStream();

                    if ( TFBXEditorCore.ObjectToStream( pCustomProperties, pMemoryStream, pCustomProperties.GetType() ) ) {
                        new TFBXEditorAudioTrackPropertiesCore( pM ).CustomPropertiesFileName =
                            this.pFBXEditorCore.SaveStreamToTempFile( pMemoryStream, ".obj" );
                        bSaved = true;
                    }
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit with {0}", bSaved );
            return bSaved;
        }

        /// <summary>
        /// Writes the WAV stream to a new file in the temp folder and makes it the track's final
        /// file, read back by OpenWAV. Returns false for other object types.
        /// </summary>
        public virtual bool SaveWAV(
            uint    ui32ObjectId,
            Stream  pWAVStream)
        {
            bool  bSaved = false;

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            unsafe {
                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if ( pM != null && pM->ui32Type == (int)TFBXMovieObject.Type.CAudioTrack && pWAVStream != null ) {
                    new TFBXEditorAudioTrackPropertiesCore( pM ).FinalFileName =
                        this.pFBXEditorCore.SaveStreamToTempFile( pWAVStream, ".wav" );
                    this.pFBXEditorCore.RefreshObjectInCache( ui32ObjectId );
                    bSaved = true;
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit with {0}", bSaved );
            return bSaved;
        }
    }
}
