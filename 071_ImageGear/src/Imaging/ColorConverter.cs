/*
 * Abstract base for per-pixel color converters, with static lookups that reuse converters through
 * an optional caller-owned list. Each lookup scans the list for a converter with the right color
 * space, depth, precision and UsesProfile flag; otherwise it creates one through CachedConverter
 * or ConverterBase and adds it to the list, and the indexed and profiled paths also stamp depth
 * and precision on it.
 */
using System;
using System.Collections.Generic;
using ImageGear.Core;

namespace Imaging
{
	internal abstract class ColorConverter
	{
		protected int Depth;

		protected int Precision;

		protected ImGearColorSpaceIDs ColorSpace;

		/// <summary>
		/// True for CachedConverter instances and false for ConverterBase ones; the lookups use it
		/// to keep the two families apart.
		/// </summary>
		protected bool UsesProfile;

		protected int Stride = -1;

		protected int Gap = -1;

		public IImGearRGBQuad FillColor;

		public ColorConverter(ImGearColorSpaceIDs colorSpace, bool usesProfile)
		{
			ColorSpace = colorSpace;
			UsesProfile = usesProfile;
		}

		public static ColorConverter GetConverter(ImGearColorSpaceIDs colorSpace, List<ColorConverter> cache)
		{
			if (cache != null)
			{
				foreach (ColorConverter item in cache)
				{
					// Only CachedConverter entries (flag set, depth 0) qualify, and a hit from the
					// static table is added to the list, so several lists can hold the same shared
					// instance.
					if (item.ColorSpace == colorSpace && item.Depth == 0 && item.UsesProfile)
					{
						return item;
					}
				}
			}
			ColorConverter converter = Conversion.CachedConverter.GetCached(colorSpace);
			if (converter != null && cache != null)
			{
				cache.Add(converter);
			}
			return converter;
		}

		public static ColorConverter GetProfiledConverter(ImGearColorSpaceIDs colorSpace, ImGearColorProfile profile, int depth, int precision, List<ColorConverter> cache)
		{
			if (cache != null)
			{
				foreach (ColorConverter item in cache)
				{
					// With a profile, ProfileTransform entries are matched by profile color space
					// and rendering intent and never by color space; other entries go on to the
					// color space check.
					if (profile != null && item is ColorSpaces.ProfileTransform)
					{
						ColorSpaces.ProfileTransform transform = item as ColorSpaces.ProfileTransform;
						if (!transform.Matches(profile) || item.Precision != precision || item.Depth != depth || item.UsesProfile)
						{
							continue;
						}
						return item;
					}
					if (item.ColorSpace == colorSpace && item.Precision == precision && item.Depth == depth && !item.UsesProfile)
					{
						return item;
					}
				}
			}
			ColorConverter converter = Conversion.ConverterBase.CreateProfiledConverter(colorSpace, profile);
			if (converter != null)
			{
				cache?.Add(converter);
				// Depth and precision are stamped after creation, so later lookups with the same
				// values find this entry.
				converter.Depth = depth;
				converter.Precision = precision;
			}
			return converter;
		}

		public static ColorConverter GetIndexedConverter(ImGearColorSpaceIDs colorSpace, int depth, int precision, List<ColorConverter> cache)
		{
			if (cache != null)
			{
				foreach (ColorConverter item in cache)
				{
					if (item.ColorSpace == colorSpace && item.Precision == precision && item.Depth == depth && !item.UsesProfile)
					{
						return item;
					}
				}
			}
			ColorConverter converter = Conversion.ConverterBase.CreateConverter(colorSpace);
			if (converter != null)
			{
				cache?.Add(converter);
				converter.Depth = depth;
				converter.Precision = precision;
			}
			return converter;
		}

		public static ColorConverter GetPlainConverter(ImGearColorSpaceIDs colorSpace, List<ColorConverter> cache)
		{
			if (cache != null)
			{
				foreach (ColorConverter item in cache)
				{
					if (item.ColorSpace == colorSpace && item.Depth == 0 && !item.UsesProfile)
					{
						return item;
					}
				}
			}
			ColorConverter converter = Conversion.ConverterBase.CreateConverter(colorSpace);
			if (converter != null && cache != null)
			{
				cache.Add(converter);
			}
			return converter;
		}

		public abstract void Convert(byte[] source, int sourceOffset, byte[] destination, int destinationOffset);

		public virtual void SetStride(int stride)
		{
			Stride = stride;
		}

		public virtual void Transfer(byte[] data, int offset, int channel, int count)
		{
		}

		public virtual void WriteTo(Conversion.BufferedPixelProcessor processor, int offset, int stride, int count, int row)
		{
			processor.ReadRow(offset + row * stride);
		}

		protected byte ClampToByte(int value)
		{
			// Saturates to 0..255; the double overload truncates after clamping, so a caller that
			// wants rounding adds 0.5 first.
			return (byte)Math.Max(0, Math.Min(255, value));
		}

		protected byte ClampToByte(uint value)
		{
			return (byte)Math.Max(0u, Math.Min(255u, value));
		}

		protected byte ClampToByte(double value)
		{
			return (byte)Math.Max(0.0, Math.Min(255.0, value));
		}
	}
}
