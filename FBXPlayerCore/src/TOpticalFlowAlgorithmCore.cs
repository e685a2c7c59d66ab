/*
 * Holds one optical flow algorithm choice as an index from 0 to 3 and maps each index to a
 * caption. Static factories create each of the four choices. Count and Caption let callers list
 * the choices by looping over indices 0 to Count() - 1.
 */
using System;

namespace FBXPlayerCore
{
	public class TOpticalFlowAlgorithmCore : IDisposable
	{
		public TOpticalFlowAlgorithms algorithm = TOpticalFlowAlgorithms.OPTICAL_FLOW_ALGORITHM_FARNEBACK;

		/// <summary>
		/// The constructor stores the value unchecked, unlike the Algorithm setter, so an index
		/// above 3 can be held and will make Caption throw.
		/// </summary>
		public TOpticalFlowAlgorithmCore(uint algorithm)
		{
			this.algorithm = (TOpticalFlowAlgorithms)algorithm;
		}

		public uint Algorithm
		{
			get
			{
				return (uint)this.algorithm;
			}
			set
			{
				uint num;
				// Out-of-range values are clamped to 3 (Farneback) rather than rejected; for
				// example, 7 becomes 3.
				if (value < 4U)
				{
					num = value;
				}
				else
				{
					num = 3U;
				}
				value = num;
				this.algorithm = (TOpticalFlowAlgorithms)value;
			}
		}

		public static uint Count()
		{
			return 4U;
		}

		public static string Caption(uint index)
		{
			uint num = index;
			string result;
			if (num != 0U)
			{
				if (num != 1U)
				{
					if (num != 2U)
					{
						if (num != 3U)
						{
							// Any index above 3 throws, so the valid range matches Count().
							throw new Exception("Invalid algorithm index.");
						}
						result = "Farneback";
					}
					else
					{
						result = "SimplePixelsBlending";
					}
				}
				else
				{
					result = "LucasKanade";
				}
			}
			else
			{
				result = "Brox";
			}
			return result;
		}

		public static TOpticalFlowAlgorithmCore Brox()
		{
			return new TOpticalFlowAlgorithmCore(0U);
		}

		public static TOpticalFlowAlgorithmCore Farneback()
		{
			return new TOpticalFlowAlgorithmCore(3U);
		}

		public static TOpticalFlowAlgorithmCore LucasKanade()
		{
			return new TOpticalFlowAlgorithmCore(1U);
		}

		public static TOpticalFlowAlgorithmCore SimplePixelsBlending()
		{
			return new TOpticalFlowAlgorithmCore(2U);
		}

		/// <summary>
		/// No resources are held, so disposal releases nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
