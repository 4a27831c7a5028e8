/*
 * Base for converters that run pixels through a color-management transform from a source profile
 * to an RGB target. The constructor builds two Palettes.ColorProfile objects and a
 * Palettes.ColorTransform from the profiles' raw data with the manager's global rendering intent,
 * and all three must be released through Dispose or the finalizer. The static factories choose the
 * concrete subclass by color space and return null rather than throw when a profile is missing or
 * construction raises ImGearException.
 */
using System;
using ImageGear.Core;

namespace ColorSpaces
{
	internal abstract class ProfileTransform : Conversion.ConverterBase, IDisposable
	{
		private ImGearColorProfile profile;

		private Palettes.ColorProfile sourceProfile;

		private Palettes.ColorProfile targetProfile;

		protected Palettes.ColorTransform Transform;

		/// <summary>
		/// True when the source profile's color space and rendering intent equal those of
		/// colorProfile; the profile data itself is not compared.
		/// </summary>
		public bool Matches(ImGearColorProfile colorProfile)
		{
			Palettes.ColorProfile.ProfileInfo info = sourceProfile.Info;
			if (info.ColorSpace.Value == colorProfile.ColorSpace)
			{
				info = sourceProfile.Info;
				if (info.RenderingIntent == colorProfile.RenderingIntent)
				{
					return true;
				}
			}
			return false;
		}

		public ProfileTransform(ImGearColorProfile source, ImGearColorProfile target)
			: base(source.ColorSpace)
		{
			profile = source;
			// If any step throws, the finally block releases whatever was already built before the
			// exception leaves the constructor.
			bool created = false;
			try
			{
				sourceProfile = new Palettes.ColorProfile(source.ProfileData);
				targetProfile = new Palettes.ColorProfile(target.ProfileData);
				Transform = new Palettes.ColorTransform(sourceProfile, targetProfile, ImGearColorProfileManager.RenderingIntent);
				created = true;
			}
			finally
			{
				if (!created)
				{
					Dispose(false);
				}
			}
		}

		~ProfileTransform()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Each resource is nulled after release, so a second call, such as the finalizer after a
		/// failed constructor, finds nothing left to release.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (Transform != null)
			{
				Transform.Dispose();
				Transform = null;
			}
			if (sourceProfile != null)
			{
				sourceProfile.Dispose();
				sourceProfile = null;
			}
			if (targetProfile != null)
			{
				targetProfile.Dispose();
				targetProfile = null;
			}
			if (disposing)
			{
				GC.SuppressFinalize(this);
			}
		}

		public static ProfileTransform CreateProfiledConverter(ImGearColorSpaceIDs colorSpace, ImGearColorProfile colorProfile)
		{
			// Every profiled converter targets the RGB profile returned by
			// ImGearColorProfileManager.A; without it, or without a source profile, no transform
			// is built.
			ImGearColorProfile rgbProfile = ImGearColorProfileManager.A(ImGearColorSpaceIDs.RGB);
			if (colorProfile == null || rgbProfile == null)
			{
				return null;
			}
			try
			{
				switch (colorSpace)
				{
				case ImGearColorSpaceIDs.RGB:
					return new ColorTransforms.Rgb24LutTransform(colorProfile, rgbProfile);
				case ImGearColorSpaceIDs.RGBA:
					return new PngCodec.AlphaCompositeTransform(colorProfile, rgbProfile);
				case ImGearColorSpaceIDs.RGBPA:
					return new PngCodec.AlphaCompositeLutTransform(colorProfile, rgbProfile);
				case ImGearColorSpaceIDs.CMYK:
					return new ColorTransforms.Rgba32Transform(colorProfile, rgbProfile);
				case ImGearColorSpaceIDs.LAB:
					return new ColorTransforms.Rgb24Transform(colorProfile, rgbProfile);
				}
			}
			catch (ImGearException)
			{
				return null;
			}
			return null;
		}

		public static ProfileTransform CreateConverter(ImGearColorSpaceIDs colorSpace)
		{
			switch (colorSpace)
			{
			case ImGearColorSpaceIDs.RGB:
			case ImGearColorSpaceIDs.RGBA:
			case ImGearColorSpaceIDs.RGBPA:
				return CreateProfiledConverter(colorSpace, ImGearColorProfileManager.RgbProfile);
			case ImGearColorSpaceIDs.CMYK:
				return CreateProfiledConverter(colorSpace, ImGearColorProfileManager.CmykProfile);
			case ImGearColorSpaceIDs.LAB:
				return CreateProfiledConverter(colorSpace, ImGearColorProfileManager.LabProfile);
			default:
				return null;
			}
		}

		/// <summary>
		/// Reference identity with the source profile given to the constructor, not a content
		/// comparison.
		/// </summary>
		public bool IsSameProfile(ImGearColorProfile colorProfile)
		{
			return ReferenceEquals(colorProfile, profile);
		}
	}
}
