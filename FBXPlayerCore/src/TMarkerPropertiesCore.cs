using System;
using System.Runtime.InteropServices;		// Required for [MarshalAs(UnmanagedType.U1)]

namespace FBXPlayerCore
{
	//-----------------------------------------------------------------------------
	// TMarkerPropertiesCore

	public class TMarkerPropertiesCore : TMovieObjectPropertiesCore
	{
	//-----------------------------------------------------------------------------
	// Constructor/destructor

	public TMarkerPropertiesCore(TMarkerObjectsListCore pMarkerObjectsListCore, uint ui32ObjectId)
	{
		// While a list is set, Frame reads and writes the list's entry for this id, not ui32Frame.
		this.pMarkerObjectsListCore = pMarkerObjectsListCore;

		ui32Frame = 0;
		this.ui32ObjectId = ui32ObjectId;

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
	/// Detached constructor, used by Clone; Frame then lives only in ui32Frame.
	/// </summary>
	public TMarkerPropertiesCore()
	{
		pMarkerObjectsListCore = null;

		ui32Frame = 0;
		ui32ObjectId = 0;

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
	/// Holds no streams or images, so there is nothing to release here beyond logging.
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
	// Convert to string for debugging

	public override string ToString()
	{
		return string.Format("Marker at frame {0}, id {1}", this.Frame, this.ui32ObjectId);
	}


	//-----------------------------------------------------------------------------
	// Public properties

	public uint Frame
	{
		get
		{
			// Any object list core?
			TMarkerObjectsListCore pMarkerObjectsListCore = this.pMarkerObjectsListCore;
			if(pMarkerObjectsListCore == null)
				return ui32Frame;

			// Get values
			return pMarkerObjectsListCore.GetFrame(this.ui32ObjectId);
		}

		// With an owning list, ui32Frame is never touched, so it may differ from the list's value.
		set
		{
			// Any object list core?
			TMarkerObjectsListCore pMarkerObjectsListCore = this.pMarkerObjectsListCore;
			if(pMarkerObjectsListCore == null)
			{
				ui32Frame = value;
				return;
			}

			// Set values
			pMarkerObjectsListCore.SetFrame(this.ui32ObjectId, value);
		}
	}

	public uint ObjectId
	{
		get
		{
			return ui32ObjectId;
		}
	}


	//-----------------------------------------------------------------------------
	// Clone object

	public TMarkerPropertiesCore Clone()
	{
		// Variables
		TMarkerPropertiesCore pMarkerPropertiesCore;

		// Create our clone
		pMarkerPropertiesCore = new TMarkerPropertiesCore();

		// Copy members
		pMarkerPropertiesCore.Frame = this.Frame;
		pMarkerPropertiesCore.UserData = this.UserData;
		// Copied into the field because ObjectId is read-only; the clone keeps the same id but has
		// no owning list.
		pMarkerPropertiesCore.ui32ObjectId = this.ui32ObjectId;

		return pMarkerPropertiesCore;
	}


	[return: MarshalAs(UnmanagedType.U1)]
	//-----------------------------------------------------------------------------
	// Remove this marker from the list that it's in

	public bool Remove()
	{
		// Variables
		TMarkerObjectsListCore pMarkerObjectsListCore = null;
		bool bRetVal = false;

		// Any object list core?
		pMarkerObjectsListCore = this.pMarkerObjectsListCore;
		// A detached marker returns false here.
		if(pMarkerObjectsListCore != null)
			bRetVal = pMarkerObjectsListCore.RemoveById(this.ui32ObjectId);

		return bRetVal;
	}

	public override long UserData
	{
		get
		{
			// Any object list core?
			TMarkerObjectsListCore pMarkerObjectsListCore = this.pMarkerObjectsListCore;
			if(pMarkerObjectsListCore == null)
				return i64UserData;

			// Get values
			return pMarkerObjectsListCore.GetUserData(this.ui32ObjectId);
		}

		set
		{
			// Any object list core?
			TMarkerObjectsListCore pMarkerObjectsListCore = this.pMarkerObjectsListCore;
			if(pMarkerObjectsListCore == null)
			{
				i64UserData = value;
				return;
			}

			// Set values
			pMarkerObjectsListCore.SetUserData(this.ui32ObjectId, value);
		}
	}


		//-----------------------------------------------------------------------------
		// Public properties

		// Where should this object be reading it's parameters from
		protected TMarkerObjectsListCore pMarkerObjectsListCore;

		// Where is this marker
		protected uint ui32Frame;
		protected uint ui32ObjectId;
	}
}
