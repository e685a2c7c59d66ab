using System;
using System.IO;
using System.Runtime.InteropServices;		// Required for [MarshalAs(UnmanagedType.U1)]

namespace FBXPlayerCore
{
	//-----------------------------------------------------------------------------
	// TAudioTrackPropertiesCore

	public class TAudioTrackPropertiesCore : TMovieObjectPropertiesCore
	{
	//-----------------------------------------------------------------------------
	// Constructor/destructor

	public TAudioTrackPropertiesCore(TAudioTrackObjectsListCore pAudioTrackObjectsListCore, uint ui32ObjectId)
	{
		// Start, length, fade and loop are read and written through this list while it is set.
		this.pAudioTrackObjectsListCore = pAudioTrackObjectsListCore;

		ui32StartFrame = 0;
		ui32LengthInFrames = 0;
		this.ui32ObjectId = ui32ObjectId;
		ui32FadeOutFrames = 0;
		bLoopAudio = false;

		pWAVStream = null;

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
	/// Detached constructor used by Clone; values then live in the local fields only.
	/// </summary>
	public TAudioTrackPropertiesCore()
	{
		pAudioTrackObjectsListCore = null;

		ui32StartFrame = 0;
		ui32LengthInFrames = 0;
		ui32ObjectId = 0;
		ui32FadeOutFrames = 0;
		bLoopAudio = false;

		pWAVStream = null;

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


	[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
	{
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


	private void DisposeManagedProperties()
	{
		// Log function?
		if(BBLogLibraryCore.BBLog.ssLogFunctions == true)
			BBLogLibraryCore.BBLog.InfoV(System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

		DisposeUnmanagedProperties();

		if(BBLogLibraryCore.BBLog.ssLogFunctions == true)
			BBLogLibraryCore.BBLog.InfoV(System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );
	}


	/// <summary>
	/// The WAV stream is not disposed here or anywhere in this class.
	/// </summary>
	private void DisposeUnmanagedProperties()
	{
		// Log function?
		if(BBLogLibraryCore.BBLog.ssLogFunctions == true)
			BBLogLibraryCore.BBLog.InfoV(System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

		if(BBLogLibraryCore.BBLog.ssLogFunctions == true)
			BBLogLibraryCore.BBLog.InfoV(System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );
	}


	//-----------------------------------------------------------------------------
	// WAV file loading

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool OpenWAV()
	{
		// Variables
		TAudioTrackObjectsListCore pAudioTrackObjectsListCore = null;

		// Any object list core?
		pAudioTrackObjectsListCore = this.pAudioTrackObjectsListCore;
		// Returns false without loading when detached, the same as a failed open.
		if(pAudioTrackObjectsListCore == null)
			return false;

		// Load our WAV file data
		return pAudioTrackObjectsListCore.OpenWAV(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool SaveWAV()
	{
		// Variables
		TAudioTrackObjectsListCore pAudioTrackObjectsListCore = null;

		// Any object list core?
		pAudioTrackObjectsListCore = this.pAudioTrackObjectsListCore;
		if(pAudioTrackObjectsListCore == null)
			return false;

		// Save our WAV file data
		return pAudioTrackObjectsListCore.SaveWAV(this);
	}


	//-----------------------------------------------------------------------------
	// Convert to string for debugging

	public override string ToString()
	{
		// The text shows only start frame and id; length, fade and looping are left out.
		return string.Format("AudioTrack at frame {0}, id {1}", this.StartFrame, this.ui32ObjectId);
	}


	//-----------------------------------------------------------------------------
	// Public properties

	public uint StartFrame
	{
		get
		{
			// Any object list core?
			TAudioTrackObjectsListCore pAudioTrackObjectsListCore = this.pAudioTrackObjectsListCore;
			if(pAudioTrackObjectsListCore == null)
				return ui32StartFrame;

			// Get values
			return pAudioTrackObjectsListCore.GetStartFrame(this.ui32ObjectId);
		}

		set
		{
			// Any object list core?
			TAudioTrackObjectsListCore pAudioTrackObjectsListCore = this.pAudioTrackObjectsListCore;
			if(pAudioTrackObjectsListCore == null)
			{
				ui32StartFrame = value;
				return;
			}

			// Set values
			pAudioTrackObjectsListCore.SetStartFrame(this.ui32ObjectId, value);
		}
	}

	public uint LengthInFrames
	{
		get
		{
			// Any object list core?
			TAudioTrackObjectsListCore pAudioTrackObjectsListCore = this.pAudioTrackObjectsListCore;
			if(pAudioTrackObjectsListCore == null)
				return ui32LengthInFrames;

			// Get values
			return pAudioTrackObjectsListCore.GetLengthInFrames(this.ui32ObjectId);
		}

		set
		{
			// Any object list core?
			TAudioTrackObjectsListCore pAudioTrackObjectsListCore = this.pAudioTrackObjectsListCore;
			if(pAudioTrackObjectsListCore == null)
			{
				ui32LengthInFrames = value;
				return;
			}

			// Set values
			pAudioTrackObjectsListCore.SetLengthInFrames(this.ui32ObjectId, value);
		}
	}

	public uint ObjectId
	{
		get
		{
			return ui32ObjectId;
		}
	}

	public uint FadeOutFrames
	{
		get
		{
			// Any object list core?
			TAudioTrackObjectsListCore pAudioTrackObjectsListCore = this.pAudioTrackObjectsListCore;
			if(pAudioTrackObjectsListCore == null)
				return ui32FadeOutFrames;

			// Get values
			return pAudioTrackObjectsListCore.GetFadeOutFrames(this.ui32ObjectId);
		}

		set
		{
			// Any object list core?
			TAudioTrackObjectsListCore pAudioTrackObjectsListCore = this.pAudioTrackObjectsListCore;
			if(pAudioTrackObjectsListCore == null)
			{
				ui32FadeOutFrames = value;
				return;
			}

			// Set values
			pAudioTrackObjectsListCore.SetFadeOutFrames(this.ui32ObjectId, value);
		}
	}

	public bool LoopAudio
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			// Any object list core?
			TAudioTrackObjectsListCore pAudioTrackObjectsListCore = this.pAudioTrackObjectsListCore;
			if(pAudioTrackObjectsListCore == null)
				return bLoopAudio;

			// Get values
			return pAudioTrackObjectsListCore.GetLoopAudio(this.ui32ObjectId);
		}

		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			// Any object list core?
			TAudioTrackObjectsListCore pAudioTrackObjectsListCore = this.pAudioTrackObjectsListCore;
			if(pAudioTrackObjectsListCore == null)
			{
				bLoopAudio = value;
				return;
			}

			// Set values
			pAudioTrackObjectsListCore.SetLoopAudio(this.ui32ObjectId, value);
		}
	}


	//-----------------------------------------------------------------------------
	// Clone object

	public TAudioTrackPropertiesCore Clone()
	{
		// Variables
		TAudioTrackPropertiesCore pAudioTrackProperties;

		// Create our clone
		pAudioTrackProperties = new TAudioTrackPropertiesCore();

		// Copy members
		pAudioTrackProperties.StartFrame = this.StartFrame;
		pAudioTrackProperties.LengthInFrames = this.LengthInFrames;
		// The clone gets no WAV data; it must be opened again before it can be played or saved.
		pAudioTrackProperties.pWAVStream = null;
		pAudioTrackProperties.ui32ObjectId = this.ui32ObjectId;
		// Values are read through the properties, so when this object is attached they come
		// from the list.
		pAudioTrackProperties.LoopAudio = this.LoopAudio;
		pAudioTrackProperties.FadeOutFrames = this.FadeOutFrames;
		pAudioTrackProperties.UserData = this.UserData;

		return pAudioTrackProperties;
	}


	[return: MarshalAs(UnmanagedType.U1)]
	//-----------------------------------------------------------------------------
	// Remove this audio from the list that it's in

	public bool Remove()
	{
		// Variables
		TAudioTrackObjectsListCore pAudioTrackObjectsListCore = null;
		bool bRetVal = false;

		// Any object list core?
		pAudioTrackObjectsListCore = this.pAudioTrackObjectsListCore;
		// A detached track returns false without calling the list.
		if(pAudioTrackObjectsListCore != null)
			bRetVal = pAudioTrackObjectsListCore.RemoveById(this.ui32ObjectId);

		return bRetVal;
	}

	public override long UserData
	{
		get
		{
			// Any object list core?
			TAudioTrackObjectsListCore pAudioTrackObjectsListCore = this.pAudioTrackObjectsListCore;
			if(pAudioTrackObjectsListCore == null)
				return i64UserData;

			// Get values
			return pAudioTrackObjectsListCore.GetUserData(this.ui32ObjectId);
		}

		set
		{
			// Any object list core?
			TAudioTrackObjectsListCore pAudioTrackObjectsListCore = this.pAudioTrackObjectsListCore;
			if(pAudioTrackObjectsListCore == null)
			{
				i64UserData = value;
				return;
			}

			// Set values
			pAudioTrackObjectsListCore.SetUserData(this.ui32ObjectId, value);
		}
	}


		//-----------------------------------------------------------------------------
		// Public properties

		// Where should this object be reading it's parameters from
		protected TAudioTrackObjectsListCore pAudioTrackObjectsListCore;

		// When does this audio play
		protected uint ui32StartFrame;
		protected uint ui32LengthInFrames;
		protected uint ui32ObjectId;

		// Fade out
		protected uint ui32FadeOutFrames;

		// Loop
		protected bool bLoopAudio;

		// The actual WAV data used or read from
		public System.IO.Stream pWAVStream;
	}
}
