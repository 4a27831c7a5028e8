using System;
using System.IO;
using Palettes;

namespace ImageGear.Core
{
	/// <summary>
	/// An ICC colour profile: its bytes, with the colour space and rendering intent read from its
	/// header.
	/// </summary>
	public class ImGearColorProfile : ICloneable
	{
		private const int HeaderSize = 128;
		private readonly byte[] profileData;
		private string description;

		/// <summary>Reads a profile from a stream, from its current position to its end.</summary>
		public ImGearColorProfile(Stream stream)
			: this(ReadAll(stream))
		{
		}

		/// <summary>Reads a profile from a file.</summary>
		public ImGearColorProfile(string fileName)
			: this(File.ReadAllBytes(fileName))
		{
		}

		/// <summary>Takes a copy of the profile bytes.</summary>
		public ImGearColorProfile(byte[] profileData)
		{
			if (profileData == null || profileData.Length < HeaderSize)
			{
				ImGearException.ThrowError(ImGearErrorCodes.CANT_READ_PROFILE);
			}
			this.profileData = (byte[])profileData.Clone();
		}

		/// <summary>Gets a copy of the profile bytes.</summary>
		public byte[] ProfileData
		{
			get { return (byte[])profileData.Clone(); }
		}

		/// <summary>The profile bytes themselves (not a copy).</summary>
		internal byte[] A()
		{
			return profileData;
		}

		internal byte[] C
		{
			get { return profileData; }
		}

		/// <summary>Gets the colour space of the profile's data (header bytes 16 to 19).</summary>
		public ImGearColorSpaceIDs ColorSpace
		{
			get { return ColorSpaceMap.FromSignature(ReadUInt32(16)); }
		}

		/// <summary>Gets the rendering intent of the header (bytes 64 to 67).</summary>
		public ImGearRenderingIntents RenderingIntent
		{
			get { return ColorSpaceMap.ToRenderingIntent(ReadUInt32(64)); }
		}

		/// <summary>Gets the description the profile carries.</summary>
		public string Description
		{
			get
			{
				if (description == null)
				{
					description = ColorProfile.ReadFromBytes(profileData).Description;
				}
				return description;
			}
		}

		/// <summary>Writes the profile bytes to a stream.</summary>
		public void Save(Stream stream)
		{
			stream.Write(profileData, 0, profileData.Length);
		}

		public ImGearColorProfile Clone()
		{
			return new ImGearColorProfile(profileData);
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		private uint ReadUInt32(int offset)
		{
			return ((uint)profileData[offset] << 24) | ((uint)profileData[offset + 1] << 16) | ((uint)profileData[offset + 2] << 8) | profileData[offset + 3];
		}

		private static byte[] ReadAll(Stream stream)
		{
			using (MemoryStream buffer = new MemoryStream())
			{
				stream.CopyTo(buffer);
				return buffer.ToArray();
			}
		}
	}

	/// <summary>
	/// The profiles used when a page carries none: one per colour model, with the rendering
	/// intent and whether colour management is on.
	/// </summary>
	public static class ImGearColorProfileManager
	{
		private static ImGearColorProfile rgbProfile;
		private static ImGearColorProfile cmykProfile;
		private static ImGearColorProfile labProfile;
		private static ImGearRenderingIntents renderingIntent = ImGearRenderingIntents.PERCEPTUAL;
		private static bool enableProfiles;

		/// <summary>Gets or sets the profile of RGB data without a profile of its own.</summary>
		public static ImGearColorProfile RgbProfile
		{
			get { return rgbProfile; }
			set { rgbProfile = value; }
		}

		/// <summary>Gets or sets the profile of CMYK data without a profile of its own.</summary>
		public static ImGearColorProfile CmykProfile
		{
			get { return cmykProfile; }
			set { cmykProfile = value; }
		}

		/// <summary>Gets or sets the profile of Lab data.</summary>
		public static ImGearColorProfile LabProfile
		{
			get { return labProfile; }
			set { labProfile = value; }
		}

		/// <summary>Gets or sets the rendering intent of profile conversions.</summary>
		public static ImGearRenderingIntents RenderingIntent
		{
			get { return renderingIntent; }
			set { renderingIntent = value; }
		}

		/// <summary>Gets or sets whether conversions go through colour profiles.</summary>
		public static bool EnableProfiles
		{
			get { return enableProfiles; }
			set { enableProfiles = value; }
		}

		/// <summary>The default profile of a colour model (its colour bits only), or null.</summary>
		public static ImGearColorProfile FindProfile(ImGearColorSpaceIDs colorSpace)
		{
			switch ((ImGearColorSpaceIDs)((int)colorSpace & (int)ImGearColorSpaceIDs.ColorMask))
			{
			case ImGearColorSpaceIDs.RGB:
				return rgbProfile;
			case ImGearColorSpaceIDs.CMYK:
				return cmykProfile;
			case ImGearColorSpaceIDs.LAB:
				return labProfile;
			default:
				return null;
			}
		}

		public static ImGearColorProfile FindProfile(ImGearColorSpace colorSpace)
		{
			return FindProfile(colorSpace.Value);
		}

		internal static ImGearColorProfile A(ImGearColorSpaceIDs colorSpace)
		{
			return FindProfile(colorSpace);
		}

		internal static ImGearColorProfile GetDefaultProfile(ImGearColorSpace colorSpace)
		{
			return FindProfile(colorSpace.Value);
		}

		/// <summary>The page's own profile when it fits the page's colour model, else the default one.</summary>
		internal static ImGearColorProfile GetPageProfile(ImGearRasterPage page)
		{
			ImGearColorProfile profile = page.ColorProfile;
			if (profile != null && profile.ColorSpace == page.DIB.ColorSpace.Color)
			{
				return profile;
			}
			return FindProfile(page.DIB.ColorSpace.Value);
		}
	}
}
