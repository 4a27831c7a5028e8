/*
 * Holds the minimum, maximum and average of a channel as a value type. The 32-bit and 64-bit
 * accessors share the same long fields, so a value set through Min64 is read back by Min, and the
 * reverse.
 */
using ImageGear.Core;

namespace ImageGear.Processing
{
	public struct ImGearChannelStatistics
	{
		private long minValue;

		private long maxValue;

		private double average;

		public int Min
		{
			get
			{
				// Raises an invalid-parameter error when the stored 64-bit minimum lies below the
				// int range, so it is not silently truncated by the cast.
				if (minValue < -2147483648)
				{
					ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, "min");
				}
				return (int)minValue;
			}
			set
			{
				minValue = value;
			}
		}

		public int Max
		{
			get
			{
				if (maxValue > 2147483647)
				{
					ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, "max");
				}
				return (int)maxValue;
			}
			set
			{
				maxValue = value;
			}
		}

		public long Min64
		{
			get
			{
				return minValue;
			}
			set
			{
				minValue = value;
			}
		}

		public long Max64
		{
			get
			{
				return maxValue;
			}
			set
			{
				maxValue = value;
			}
		}

		public double Average
		{
			get
			{
				return average;
			}
			set
			{
				average = value;
			}
		}
	}
}
