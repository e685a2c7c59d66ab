/*
 * Holds three public unsigned fields named for channel count, sample size and frequency; the
 * constructor sets each to zero, and no other code here reads them.
 */
namespace FBXPlayerCore
{
	public class TFBXAudioTrackProperties
	{
		//-----------------------------------------------------------------------------
		// Constructor/destructor

		public TFBXAudioTrackProperties()
		{
			ui32Channels = 0;
			ui32SampleSize = 0;
			ui32Frequency = 0;
		}


		//-----------------------------------------------------------------------------
		// Public properties

		public uint ui32Channels;
		public uint ui32SampleSize;
		public uint ui32Frequency;
	}
}
