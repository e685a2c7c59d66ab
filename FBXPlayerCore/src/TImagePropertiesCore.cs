using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Runtime.InteropServices;		// Required for [MarshalAs(UnmanagedType.U1)]

namespace FBXPlayerCore
{
	//-----------------------------------------------------------------------------
	// TImagePropertiesCore

	public partial class TImagePropertiesCore : TMovieObjectPropertiesCore
	{
	//-----------------------------------------------------------------------------
	// Constructor/destructor

	public TImagePropertiesCore(TImageObjectsListCore pImageObjectsListCore, uint ui32ObjectId)
	{
		// Every property reads and writes through this list by ObjectId, so the fields set below
		// only take effect while the list is null.
		this.pImageObjectsListCore = pImageObjectsListCore;

		i32Left = 0;
		i32Top = 0;
		ui32StartFrame = 0;
		ui32LengthInFrames = 0;
		this.ui32ObjectId = ui32ObjectId;
		ui32Depth = 0;
		bVisible = true;
		ui32FramesNumber = 0;
		ui32FadeInFrames = 0;
		ui32FadeOutFrames = 0;

		pSourceImageStream = null;
		pContextDependantStream = null;
		pFinalImage = null;

		// Stays false if anything in the try block throws, so the finally releases the base class
		// before the exception leaves the constructor.
		bool bConstructed = false;

		try
		{
			// Log function?
			if(BBLogLibraryCore.BBLog.ssLogFunctions == true)
				BBLogLibraryCore.BBLog.InfoV(System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

			if(BBLogLibraryCore.BBLog.ssLogFunctions == true)
				BBLogLibraryCore.BBLog.InfoV(System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );

			bConstructed = true;
		}
		finally
		{
			// Release the base class if construction failed
			if(bConstructed == false)
				base.Dispose(true);
		}
	}

	/// <summary>
	/// With no owning list every property falls back to the local fields; Clone relies on this to
	/// build a detached copy.
	/// </summary>
	public TImagePropertiesCore()
	{
		pImageObjectsListCore = null;

		i32Left = 0;
		i32Top = 0;
		ui32StartFrame = 0;
		ui32LengthInFrames = 0;
		ui32ObjectId = 0;
		ui32Depth = 0;
		bVisible = true;
		ui32FramesNumber = 0;
		ui32FadeInFrames = 0;
		ui32FadeOutFrames = 0;

		pSourceImageStream = null;
		pContextDependantStream = null;
		pFinalImage = null;

		bool bConstructed = false;

		try
		{
			// Log function?
			if(BBLogLibraryCore.BBLog.ssLogFunctions == true)
				BBLogLibraryCore.BBLog.InfoV(System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

			if(BBLogLibraryCore.BBLog.ssLogFunctions == true)
				BBLogLibraryCore.BBLog.InfoV(System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );

			bConstructed = true;
		}
		finally
		{
			// Release the base class if construction failed
			if(bConstructed == false)
				base.Dispose(true);
		}
	}


	/// <summary>
	/// Both branches always end in the base Dispose, even when releasing this class's images
	/// throws.
	/// </summary>
	[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
	{
		// The managed path also ends in CloseImagesAndStreams, so both paths release the streams
		// and the final image.
		if(bDisposing == true)
		{
			// Called through IDisposable, free managed and unmanaged resources
			try{DisposeManagedProperties();}finally
			{
				// Remember to call the base Dispose(bool)
				base.Dispose(true);
			}
		}
		else
		{
			// Called through the finalizer, free unmanaged resource only
			try{DisposeUnmanagedProperties();}finally
			{
				base.Dispose(false);
			}
		}
	}


	/// <summary>
	/// Frees nothing of its own; everything it owns is released through DisposeUnmanagedProperties.
	/// </summary>
	private void DisposeManagedProperties()
	{
		// Log function?
		if(BBLogLibraryCore.BBLog.ssLogFunctions == true)
			BBLogLibraryCore.BBLog.InfoV(System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

		DisposeUnmanagedProperties();

		if(BBLogLibraryCore.BBLog.ssLogFunctions == true)
			BBLogLibraryCore.BBLog.InfoV(System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );
	}


	private void DisposeUnmanagedProperties()
	{
		// Log function?
		if(BBLogLibraryCore.BBLog.ssLogFunctions == true)
			BBLogLibraryCore.BBLog.InfoV(System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

		// Release all this class has allocated
		CloseImagesAndStreams();

		if(BBLogLibraryCore.BBLog.ssLogFunctions == true)
			BBLogLibraryCore.BBLog.InfoV(System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );
	}


	//-----------------------------------------------------------------------------
	// Helper functions

	public static System.Windows.Media.Imaging.BitmapSource ConvertBitmapToCorrectFormat(System.Windows.Media.Imaging.BitmapSource srcBmp)
	{
		// Variables
		System.Windows.Media.Imaging.FormatConvertedBitmap fcBmp = new System.Windows.Media.Imaging.FormatConvertedBitmap();

		// Convert the image and return it
		fcBmp.BeginInit();

		fcBmp.Source = srcBmp;
		// Bgra32 gives 4 bytes per pixel with alpha, so a 100x50 source becomes 20000 bytes of
		// pixel data.
		fcBmp.DestinationFormat = System.Windows.Media.PixelFormats.Bgra32;

		// The source and format must be set between BeginInit and EndInit; changing them after
		// EndInit is not allowed.
		fcBmp.EndInit();

		return fcBmp;
	}


  [return: MarshalAs(UnmanagedType.U1)]
  //-----------------------------------------------------------------------------
	// Finds the gif and draws it into memory as a bitmap with specified parameters
  public virtual bool CreateFinalImageFromGifStream(int i32FinalFrameWidth, int i32FinalFrameHeight, double dOpacity, double dRotateDegrees, [MarshalAs(UnmanagedType.U1)] bool flipHoriz, [MarshalAs(UnmanagedType.U1)] bool flipVert, TProgressEvent ProgressEvent)
  {
	  // Passes the context dependant stream and frame count by ref, so the overload may replace
	  // this object's stream and frame count.
	  return CreateFinalImageFromGifStream(this.pSourceImageStream, i32FinalFrameWidth, i32FinalFrameHeight, dOpacity, dRotateDegrees, flipHoriz, flipVert, ref this.pContextDependantStream, ref this.ui32FramesNumber, ProgressEvent);
	}


  //-----------------------------------------------------------------------------
	// Convert to a string for debugging purposes

  public override string ToString()
  {
	  // Reads the public properties, so with an owning list the text shows the list's values
	  // rather than the local fields.
	  return System.String.Format("Image at {0}-{1}, from frame {2}, length {3}, id {4}, custom properties {5}",
		  Left, Top, StartFrame, LengthInFrames, ui32ObjectId, (pCustomProperties != null ? pCustomProperties.GetType() : null));
	}


	[return: MarshalAs(UnmanagedType.U1)]
	//-----------------------------------------------------------------------------
	// Load images (if they aren't loaded) from the file they were either specified in at AddImageObject(), or if none was specified there from the file they have been configured to be stored in

	public virtual bool LoadImages(uint ui32SaveLoadImageTypes)
	{
		// Variables
		TImageObjectsListCore pImageObjectsListCore = null;

		// Any object list core?
		pImageObjectsListCore = this.pImageObjectsListCore;
		// Returns false when the object is detached, the same as a failed load, so callers cannot
		// tell the two apart.
		if(pImageObjectsListCore == null)
			return false;

		// Load our images
		return pImageObjectsListCore.LoadImages(this, ui32SaveLoadImageTypes);
	}


	[return: MarshalAs(UnmanagedType.U1)]
  public virtual bool LoadImages()
  {
    // Variables
    TImageObjectsListCore pImageObjectsListCore = null;

    // Any object list core?
    pImageObjectsListCore = this.pImageObjectsListCore;
    if(pImageObjectsListCore == null)
			return false;

    // Load our images
    return pImageObjectsListCore.LoadImages(this);
  }


  [return: MarshalAs(UnmanagedType.U1)]
	public virtual bool LoadSourceImage()
	{
		// Variables
		TImageObjectsListCore pImageObjectsListCore = null;

		// Any object list core?
		pImageObjectsListCore = this.pImageObjectsListCore;
		if(pImageObjectsListCore == null)
			return false;

    // Load source image
    return pImageObjectsListCore.LoadSourceImage(this);
  }


  [return: MarshalAs(UnmanagedType.U1)]
	public virtual bool LoadFinalImage()
	{
		// Variables
		TImageObjectsListCore pImageObjectsListCore = null;

		// Any object list core?
		pImageObjectsListCore = this.pImageObjectsListCore;
		if(pImageObjectsListCore == null)
			return false;

    // Load final image
    return pImageObjectsListCore.LoadFinalImage(this);
  }


  //-----------------------------------------------------------------------------
	// Save images after they've been loaded or converted (if they aren't loaded, or don't need converting then nothing will be saved)

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool SaveImages(uint ui32SaveLoadImageTypes)
	{
		// Variables
		TImageObjectsListCore pImageObjectsListCore = null;

		// Any object list core?
		pImageObjectsListCore = this.pImageObjectsListCore;
		if(pImageObjectsListCore == null)
			return false;

		// Save our images
		return pImageObjectsListCore.SaveImages(this, ui32SaveLoadImageTypes);
	}


  [return: MarshalAs(UnmanagedType.U1)]
  public virtual bool SaveImages()
  {
    // Variables
    TImageObjectsListCore pImageObjectsListCore = null;

    // Any object list core?
    pImageObjectsListCore = this.pImageObjectsListCore;
    if(pImageObjectsListCore == null)
			return false;

    // Save our images
    return pImageObjectsListCore.SaveImages(this);
  }


  [return: MarshalAs(UnmanagedType.U1)]
  public virtual bool SaveSourceImage()
  {
    // Variables
    TImageObjectsListCore pImageObjectsListCore = null;

    // Any object list core?
    pImageObjectsListCore = this.pImageObjectsListCore;
    if(pImageObjectsListCore == null)
			return false;

    // Save source image
    return pImageObjectsListCore.SaveSourceImage(this);
  }


  [return: MarshalAs(UnmanagedType.U1)]
  public virtual bool SaveFinalImage()
  {
    // Variables
    TImageObjectsListCore pImageObjectsListCore = null;

    // Any object list core?
    pImageObjectsListCore = this.pImageObjectsListCore;
    if(pImageObjectsListCore == null)
			return false;

    // Save final image
    return pImageObjectsListCore.SaveFinalImage(this);
  }


  /// <summary>
  /// Safe to call more than once because each member is set to null after it is disposed.
  /// </summary>
  public virtual void CloseImagesAndStreams()
	{
		System.IDisposable pDisposable;

		// Close source data streams (to prevent leaks)
		if(this.pSourceImageStream != null)
		{
			// Disposing before clearing the reference releases the stream's resources at once
			// instead of waiting for the finalizer.
			this.pSourceImageStream.Dispose();
			this.pSourceImageStream = null;
		}

		if(this.pContextDependantStream != null)
		{
			this.pContextDependantStream.Dispose();
			this.pContextDependantStream = null;
		}

		// Release the final image
		if(this.pFinalImage != null)
		{
			// Dispose the .NET image class if possible
			pDisposable = this.pFinalImage as System.IDisposable;
			// The image is held as a BitmapSource, so it is only disposed when the runtime object
			// also implements IDisposable.
			if(pDisposable != null)
				pDisposable.Dispose();

			// Remove reference
			this.pFinalImage = null;
		}
	}


  //-----------------------------------------------------------------------------
	// Assist loading of custom properties class from file, called when loading a project file

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool LoadCustomProperties(System.Type pType)
	{
		// Variables
		TImageObjectsListCore pImageObjectsListCore = null;

		// Any object list core?
		pImageObjectsListCore = this.pImageObjectsListCore;
		// Custom properties can only be loaded through an owning list; a detached object always
		// returns false.
		if(pImageObjectsListCore == null)
			return false;

		// Load our object custom properties
		return pImageObjectsListCore.LoadCustomProperties(this, pType);
	}


	//-----------------------------------------------------------------------------
	// Save custom properties.  Called when a project file is to be saved

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool SaveCustomProperties()
	{
		// Variables
		TImageObjectsListCore pImageObjectsListCore = null;

		// Any object list core?
		pImageObjectsListCore = this.pImageObjectsListCore;
		if(pImageObjectsListCore == null)
			return false;

		// Save our object custom properties
		return pImageObjectsListCore.SaveCustomProperties(this);
	}


	//-----------------------------------------------------------------------------
	// Public properties

	public int Left
	{
		// With an owning list, the list's value is returned and the local field is ignored; the
		// local field is used only when detached.
		get
		{
			// Any object list core?
			TImageObjectsListCore pImageObjectsListCore = this.pImageObjectsListCore;
			if(pImageObjectsListCore == null)
				return i32Left;

			// Get values
			return pImageObjectsListCore.GetLeft(this.ui32ObjectId);
		}

		// With an owning list, the local field is never updated, so it can differ from the value
		// the list holds.
		set
		{
			// Any object list core?
			TImageObjectsListCore pImageObjectsListCore = this.pImageObjectsListCore;
			if(pImageObjectsListCore == null)
			{
				i32Left = value;
				return;
			}

			// Set values
			pImageObjectsListCore.SetLeft(this.ui32ObjectId, value);
		}
	}

	public int Top
	{
		get
		{
			// Any object list core?
			TImageObjectsListCore pImageObjectsListCore = this.pImageObjectsListCore;
			if(pImageObjectsListCore == null)
				return i32Top;

			// Get values
			return pImageObjectsListCore.GetTop(this.ui32ObjectId);
		}

		set
		{
			// Any object list core?
			TImageObjectsListCore pImageObjectsListCore = this.pImageObjectsListCore;
			if(pImageObjectsListCore == null)
			{
				i32Top = value;
				return;
			}

			// Set values
			pImageObjectsListCore.SetTop(this.ui32ObjectId, value);
		}
	}

	public uint StartFrame
	{
		get
		{
			// Any object list core?
			TImageObjectsListCore pImageObjectsListCore = this.pImageObjectsListCore;
			if(pImageObjectsListCore == null)
				return ui32StartFrame;

			// Get values
			return pImageObjectsListCore.GetStartFrame(this.ui32ObjectId);
		}

		set
		{
			// Any object list core?
			TImageObjectsListCore pImageObjectsListCore = this.pImageObjectsListCore;
			if(pImageObjectsListCore == null)
			{
				ui32StartFrame = value;
				return;
			}

			// Set values
			pImageObjectsListCore.SetStartFrame(this.ui32ObjectId, value);
		}
	}

	public uint LengthInFrames
	{
		get
		{
			// Any object list core?
			TImageObjectsListCore pImageObjectsListCore = this.pImageObjectsListCore;
			if(pImageObjectsListCore == null)
				return ui32LengthInFrames;

			// Get values
			return pImageObjectsListCore.GetLengthInFrames(this.ui32ObjectId);
		}

		set
		{
			// Any object list core?
			TImageObjectsListCore pImageObjectsListCore = this.pImageObjectsListCore;
			if(pImageObjectsListCore == null)
			{
				ui32LengthInFrames = value;
				return;
			}

			// Set values
			pImageObjectsListCore.SetLengthInFrames(this.ui32ObjectId, value);
		}
	}

	/// <summary>
	/// Read-only because the id is the key the list uses for every get and set; changing it would
	/// point this object at a different entry.
	/// </summary>
	public uint ObjectId
	{
		get
		{
			return ui32ObjectId;
		}
	}

	public uint Depth
	{
		get
		{
			// Any object list core?
			TImageObjectsListCore pImageObjectsListCore = this.pImageObjectsListCore;
			if(pImageObjectsListCore == null)
				return ui32Depth;

			// Get values
			return pImageObjectsListCore.GetDepth(this.ui32ObjectId);
		}

		set
		{
			// Any object list core?
			TImageObjectsListCore pImageObjectsListCore = this.pImageObjectsListCore;
			if(pImageObjectsListCore == null)
			{
				ui32Depth = value;
				return;
			}

			// Set values
			pImageObjectsListCore.SetDepth(this.ui32ObjectId, value);
		}
	}

	public bool Visible
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			// Any object list core?
			TImageObjectsListCore pImageObjectsListCore = this.pImageObjectsListCore;
			if(pImageObjectsListCore == null)
				return bVisible;

			// Get values
			return pImageObjectsListCore.GetVisible(this.ui32ObjectId);
		}

		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			// Any object list core?
			TImageObjectsListCore pImageObjectsListCore = this.pImageObjectsListCore;
			if(pImageObjectsListCore == null)
			{
				bVisible = value;
				return;
			}

			// Set values
			pImageObjectsListCore.SetVisible(this.ui32ObjectId, value);
		}
	}

	public uint FramesNumber
	{
		get
		{
			// Any object list core?
			TImageObjectsListCore pImageObjectsListCore = this.pImageObjectsListCore;
			if(pImageObjectsListCore == null)
				return ui32FramesNumber;

			// Get values
			return pImageObjectsListCore.GetFramesNumber(this.ui32ObjectId);
		}

		set
		{
			// Any object list core?
			TImageObjectsListCore pImageObjectsListCore = this.pImageObjectsListCore;
			if(pImageObjectsListCore == null)
			{
				ui32FramesNumber = value;
				return;
			}

			// Set values
			pImageObjectsListCore.SetFramesNumber(this.ui32ObjectId, value);
		}
	}

	/// <summary>
	/// UserData follows the same routing: the list holds the value once the object is attached.
	/// </summary>
	public override long UserData
	{
		get
		{
			// Any object list core?
			TImageObjectsListCore pImageObjectsListCore = this.pImageObjectsListCore;
			if(pImageObjectsListCore == null)
				return i64UserData;

			// Get values
			return pImageObjectsListCore.GetUserData(this.ui32ObjectId);
		}

		set
		{
			// Any object list core?
			TImageObjectsListCore pImageObjectsListCore = this.pImageObjectsListCore;
			if(pImageObjectsListCore == null)
			{
				i64UserData = value;
				return;
			}

			// Set values
			pImageObjectsListCore.SetUserData(this.ui32ObjectId, value);
		}
	}


  /// <summary>
  /// The clone is detached: its owning list stays null, so later changes to it never reach the
  /// original's list.
  /// </summary>
  public TImagePropertiesCore Clone()
	{
		// Variables
		TImagePropertiesCore pImageProperties;

		// Create our clone
		pImageProperties = new TImagePropertiesCore();

		// Copy members
		pImageProperties.Left = this.Left;
		// These assignments go through the setters, which on a detached clone write only the local
		// fields.
		pImageProperties.Top = this.Top;
		pImageProperties.StartFrame = this.StartFrame;
		pImageProperties.LengthInFrames = this.LengthInFrames;
		// The id is copied straight into the field because ObjectId has no setter; the clone
		// shares the original's id.
		pImageProperties.ui32ObjectId = this.ui32ObjectId;
		pImageProperties.Depth = this.Depth;
		pImageProperties.Visible = this.Visible;
		// Streams and the final image are not copied, so the clone has no image data until
		// something loads it.
		pImageProperties.UserData = this.UserData;
		pImageProperties.FramesNumber = this.FramesNumber;
		pImageProperties.FadeInFrames = this.FadeInFrames;
		pImageProperties.FadeOutFrames = this.FadeOutFrames;

		return pImageProperties;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	//-----------------------------------------------------------------------------
	// Remove this image from the list that it's in

	public bool Remove()
	{
		// Variables
		TImageObjectsListCore pImageObjectsListCore = null;
		bool bRetVal = false;

		// Any object list core?
		pImageObjectsListCore = this.pImageObjectsListCore;
		// A detached object is never in a list, so the result is false without trying to remove
		// anything.
		if(pImageObjectsListCore != null)
			bRetVal = pImageObjectsListCore.RemoveById(this.ui32ObjectId);

		return bRetVal;
	}

	public uint FadeInFrames
	{
		get
		{
			// Any object list core?
			TImageObjectsListCore pImageObjectsListCore = this.pImageObjectsListCore;
			if(pImageObjectsListCore == null)
				return ui32FadeInFrames;

			// Get values
			return pImageObjectsListCore.GetFadeInFrames(this.ui32ObjectId);
		}

		set
		{
			// Any object list core?
			TImageObjectsListCore pImageObjectsListCore = this.pImageObjectsListCore;
			if(pImageObjectsListCore == null)
			{
				ui32FadeInFrames = value;
				return;
			}

			// Set values
			pImageObjectsListCore.SetFadeInFrames(this.ui32ObjectId, value);
		}
	}

	public uint FadeOutFrames
	{
		get
		{
			// Any object list core?
			TImageObjectsListCore pImageObjectsListCore = this.pImageObjectsListCore;
			if(pImageObjectsListCore == null)
				return ui32FadeOutFrames;

			// Get values
			return pImageObjectsListCore.GetFadeOutFrames(this.ui32ObjectId);
		}

		set
		{
			// Any object list core?
			TImageObjectsListCore pImageObjectsListCore = this.pImageObjectsListCore;
			if(pImageObjectsListCore == null)
			{
				ui32FadeOutFrames = value;
				return;
			}

			// Set values
			pImageObjectsListCore.SetFadeOutFrames(this.ui32ObjectId, value);
		}
	}


		//-----------------------------------------------------------------------------
		// Public properties

		// Where should this object be reading it's parameters from
		protected TImageObjectsListCore pImageObjectsListCore;

		// Where is this image
		protected int i32Left;
		protected int i32Top;

		// When does this image appear
		protected uint ui32StartFrame;
		protected uint ui32LengthInFrames;
		protected uint ui32ObjectId;
		protected uint ui32Depth;
		protected bool bVisible;
		protected uint ui32FramesNumber;

		// Fade in out
		protected uint ui32FadeInFrames;
		protected uint ui32FadeOutFrames;

		// The actual image used when playing back
		public System.IO.Stream pSourceImageStream;
		public System.IO.Stream pContextDependantStream;

		public System.Windows.Media.Imaging.BitmapSource pFinalImage;
	}
}
