/*
 * Factory that maps a color space ID to a ColorConverter. CreateConverter masks the ID, tries
 * profile transforms for two IDs when profiles are enabled, then a plain formula converter, and
 * finally NullConverter, so it never returns null. CreateProfiledConverter prefers a transform
 * built from the caller's profile and falls back to CreateConverter. Plain converters are created
 * anew on each call.
 */
using ImageGear.Core;

namespace Conversion
{
	internal abstract class ConverterBase : Imaging.ColorConverter
	{
		public ConverterBase(ImGearColorSpaceIDs colorSpace)
			: base(colorSpace, false)
		{
		}

		public static Imaging.ColorConverter CreateConverter(ImGearColorSpaceIDs colorSpace)
		{
			// Only the low byte selects the converter, but the four alpha IDs keep every bit
			// except bit 10 (value 1024), so their higher bits survive.
			int id = (int)colorSpace & 255;
			switch (colorSpace)
			{
			case ImGearColorSpaceIDs.RGBA:
			case ImGearColorSpaceIDs.RGBPA:
			case ImGearColorSpaceIDs.RGBAEx:
			case ImGearColorSpaceIDs.RGBPAEx:
				id = (int)colorSpace & -1025;
				break;
			}
			Imaging.ColorConverter result = null;
			if (ImGearColorProfileManager.EnableProfiles)
			{
				// IDs 6 and 9 try the LAB and CMYK profile transforms first; either may come back
				// null when profiles are missing.
				switch (id)
				{
				case 6:
					result = CreateDefaultProfileConverter(ImGearColorSpaceIDs.LAB);
					if (result == null)
					{
						result = ColorSpaces.ProfileTransform.CreateConverter(ImGearColorSpaceIDs.LAB);
					}
					break;
				case 9:
					result = CreateDefaultProfileConverter(ImGearColorSpaceIDs.CMYK);
					if (result == null)
					{
						result = ColorSpaces.ProfileTransform.CreateConverter(ImGearColorSpaceIDs.CMYK);
					}
					break;
				}
			}
			if (result == null)
			{
				result = CreatePlainConverter((ImGearColorSpaceIDs)id);
			}
			// IDs with no plain converter end at NullConverter, which leaves the destination
			// untouched.
			if (result == null)
			{
				result = CreatePlainConverter(ImGearColorSpaceIDs.NONE);
			}
			return result;
		}

		public static Imaging.ColorConverter CreateProfiledConverter(ImGearColorSpaceIDs colorSpace, ImGearColorProfile profile)
		{
			if (!ImGearColorProfileManager.EnableProfiles || profile == null)
			{
				return CreateConverter(colorSpace);
			}
			int id = (int)colorSpace & 255;
			switch (colorSpace)
			{
			case ImGearColorSpaceIDs.RGBA:
			case ImGearColorSpaceIDs.RGBPA:
			case ImGearColorSpaceIDs.RGBAEx:
			case ImGearColorSpaceIDs.RGBPAEx:
				id = (int)colorSpace & -1025;
				break;
			}
			// The default-profile converter is kept only when it was built from this very profile
			// object; otherwise a transform is built from the given profile.
			Imaging.ColorConverter converter = CreateDefaultProfileConverter((ImGearColorSpaceIDs)id);
			if (converter != null)
			{
				// The cast holds because CreateDefaultProfileConverter returns only
				// ProfileTransform results or null.
				ColorSpaces.ProfileTransform transform = (ColorSpaces.ProfileTransform)converter;
				if (transform.IsSameProfile(profile))
				{
					return transform;
				}
			}
			converter = ColorSpaces.ProfileTransform.CreateProfiledConverter((ImGearColorSpaceIDs)id, profile);
			if (converter != null)
			{
				return converter;
			}
			return CreateConverter(colorSpace);
		}

		private static Imaging.ColorConverter CreatePlainConverter(ImGearColorSpaceIDs colorSpace)
		{
			switch (colorSpace)
			{
			case ImGearColorSpaceIDs.NONE:
				return new Pipelines.NullConverter();
			case ImGearColorSpaceIDs.RGB:
				return new Pipelines.RgbConverter();
			case ImGearColorSpaceIDs.Gy:
				return new ColorSpaces.GrayConverter();
			case ImGearColorSpaceIDs.YIQ:
				return new ColorSpaces.YiqConverter();
			case ImGearColorSpaceIDs.YCbCr:
				return new ColorSpaces.YCbCrConverter();
			case ImGearColorSpaceIDs.YUV:
				return new ColorSpaces.YuvConverter();
			case ImGearColorSpaceIDs.IHS:
				return new ColorSpaces.IhsConverter();
			case ImGearColorSpaceIDs.CMY:
				return new ColorSpaces.CmyConverter();
			case ImGearColorSpaceIDs.CMYK:
				return new ColorSpaces.CmykConverter();
			case ImGearColorSpaceIDs.HLS:
				return new ColorSpaces.HlsConverter();
			case ImGearColorSpaceIDs.LAB:
				return new ColorSpaces.LabConverter();
			case ImGearColorSpaceIDs.RGBA:
				return new ColorSpaces.RgbaConverter();
			case ImGearColorSpaceIDs.RGBPA:
				return new ColorSpaces.PremultipliedRgbaConverter();
			default:
				return null;
			}
		}

		/// <summary>
		/// Only RGB, RGBA, RGBPA and CMYK have a default here, each built from the manager's
		/// default profile for that space.
		/// </summary>
		private static Imaging.ColorConverter CreateDefaultProfileConverter(ImGearColorSpaceIDs colorSpace)
		{
			switch (colorSpace)
			{
			case ImGearColorSpaceIDs.RGB:
				return ColorSpaces.ProfileTransform.CreateConverter(ImGearColorSpaceIDs.RGB);
			case ImGearColorSpaceIDs.RGBA:
				return ColorSpaces.ProfileTransform.CreateConverter(ImGearColorSpaceIDs.RGBA);
			case ImGearColorSpaceIDs.RGBPA:
				return ColorSpaces.ProfileTransform.CreateConverter(ImGearColorSpaceIDs.RGBPA);
			case ImGearColorSpaceIDs.CMYK:
				return ColorSpaces.ProfileTransform.CreateConverter(ImGearColorSpaceIDs.CMYK);
			default:
				return null;
			}
		}

		static ConverterBase()
		{
		}
	}
}
