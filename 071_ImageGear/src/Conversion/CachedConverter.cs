/*
 * Static registry of shared converters indexed by the low byte of the color space ID; only slot 2,
 * a CachedGrayConverter, is filled here, and empty slots fall back to slot 0.
 */
using ImageGear.Core;

namespace Conversion
{
	internal abstract class CachedConverter : Imaging.ColorConverter
	{
		protected static CachedConverter[] Cache;

		public CachedConverter(ImGearColorSpaceIDs colorSpace)
			: base(colorSpace, true)
		{
		}

		public static CachedConverter GetCached(ImGearColorSpaceIDs colorSpace)
		{
			int id = (int)colorSpace & 255;
			if (Cache[id] == null)
			{
				return Cache[0];
			}
			return Cache[id];
		}

		static CachedConverter()
		{
			Cache = new CachedConverter[255];
			Cache[2] = new ColorSpaces.CachedGrayConverter();
		}
	}
}
