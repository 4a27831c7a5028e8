/*
 * Translates between the imaging core's color space and rendering intent values and the values the
 * native color libraries expect. A static table of seven signature-to-id pairs backs FromSignature
 * and IsKnownColorSpace; it is built once from resource strings packed into 32-bit signatures. The
 * other conversions are fixed switches or plain numeric casts. ColorProfile and ColorTransform
 * call these to label profiles and to choose native pixel formats.
 */
using ImageGear.Core;

using System;

namespace Palettes
{
	internal sealed class ColorSpaceMap
	{
		// Nested Types
		private struct ColorSpaceEntry
		{
			public UInt32 Signature;
			public ImGearColorSpaceIDs ColorSpaceId;

			public ColorSpaceEntry( UInt32 signature, ImGearColorSpaceIDs colorSpaceId )
			{
				this.Signature = signature;
				this.ColorSpaceId = colorSpaceId;
			}
		}

		// Fields
		private static ColorSpaceEntry[] entries;

		// Static constructor
		static ColorSpaceMap()
		{
			Initialize();
		}

		// Methods
		private static void Initialize()
		{
			// Order matters only for duplicate signatures, because FromSignature returns the first
			// matching entry.
			entries = new ColorSpaceEntry[7] { new ColorSpaceEntry( ToSignature( Resources.ResourceStrings.QX() ), ImGearColorSpaceIDs.Gy ), new ColorSpaceEntry( ToSignature( Resources.ResourceStrings.Qx() ), ImGearColorSpaceIDs.RGB ), new ColorSpaceEntry( ToSignature( Resources.ResourceStrings.QY() ), ImGearColorSpaceIDs.LAB ), new ColorSpaceEntry( ToSignature( Resources.ResourceStrings.Qy() ), ImGearColorSpaceIDs.CMY ), new ColorSpaceEntry( ToSignature( Resources.ResourceStrings.QZ() ), ImGearColorSpaceIDs.YCbCr ), new ColorSpaceEntry( ToSignature( Resources.ResourceStrings.Qz() ), ImGearColorSpaceIDs.HLS ), new ColorSpaceEntry( ToSignature( Resources.ResourceStrings.qA() ), ImGearColorSpaceIDs.CMYK ) };
		}

		/// <summary>
		/// Linear scan of the table; a signature that is not in it yields NONE rather than an
		/// exception.
		/// </summary>
		public static ImGearColorSpaceIDs FromSignature( UInt32 signature )
		{
			ColorSpaceEntry[] list = entries;
			for ( int index = 0; index < list.Length; index++ ) {
				ColorSpaceEntry entry = list[index];
				if ( entry.Signature == signature ) {
					return entry.ColorSpaceId;
				}
			}
			return ImGearColorSpaceIDs.NONE;
		}

		public static bool IsKnownColorSpace( ImGearColorSpaceIDs colorSpaceId )
		{
			// Bits outside ColorMask are cleared first, so an id that carries extra bits still
			// matches its base entry.
			colorSpaceId &= ImGearColorSpaceIDs.ColorMask;
			var list = entries;
			for ( int index = 0; index < list.Length; index++  ) {
				ColorSpaceEntry entry = list[index];
				if ( entry.ColorSpaceId == colorSpaceId ) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Plain numeric casts in both directions with no range check, so an intent value the enum
		/// does not name passes through unchanged.
		/// </summary>
		public static ImGearRenderingIntents ToRenderingIntent( UInt32 intent )
		{
			return (ImGearRenderingIntents)((int)intent);
		}

		public static UInt32 ToNativeIntent( ImGearRenderingIntents intent )
		{
			return (UInt32)((int)intent);
		}

		/// <summary>
		/// Unknown or any unlisted type gives Undefined; CreateTransform passes the result to lcms2
		/// as a pixel format word.
		/// </summary>
		internal static NativeColor.WindowsColorSpace ToWindowsColorSpace( NativeColor.ColorSpaceType type )
		{
			switch ( type ) {
			case NativeColor.ColorSpaceType.Gray:
				return NativeColor.WindowsColorSpace.Gray;
			case NativeColor.ColorSpaceType.Rgb:
				return NativeColor.WindowsColorSpace.Rgb;
			case NativeColor.ColorSpaceType.Lab:
				return NativeColor.WindowsColorSpace.Lab;
			case NativeColor.ColorSpaceType.Cmyk:
				return NativeColor.WindowsColorSpace.Cmyk;
			case NativeColor.ColorSpaceType.Cmy:
				return NativeColor.WindowsColorSpace.Cmy;
			case NativeColor.ColorSpaceType.YCbCr:
				return NativeColor.WindowsColorSpace.YCbCr;
			case NativeColor.ColorSpaceType.Hls:
				return NativeColor.WindowsColorSpace.Hls;
			default:
				return NativeColor.WindowsColorSpace.Undefined;
			}
		}

		internal static NativeColor.TransformFormat ToTransformFormat( NativeColor.ColorSpaceType type )
		{
			switch ( type ) {
			case NativeColor.ColorSpaceType.Gray:
				return NativeColor.TransformFormat.GrayFormat;
			case NativeColor.ColorSpaceType.Rgb:
				return NativeColor.TransformFormat.RgbFormat;
			case NativeColor.ColorSpaceType.Lab:
				return NativeColor.TransformFormat.LabFormat;
			case NativeColor.ColorSpaceType.Cmyk:
				return NativeColor.TransformFormat.CmykFormat;
			case NativeColor.ColorSpaceType.Cmy:
				return NativeColor.TransformFormat.CmyFormat;
			case NativeColor.ColorSpaceType.YCbCr:
				return NativeColor.TransformFormat.CmyFormat;
			case NativeColor.ColorSpaceType.Hls:
				return NativeColor.TransformFormat.CmyFormat;
			default:
				return NativeColor.TransformFormat.None;
			}
		}

		/// <summary>
		/// Matches the id exactly, without the ColorMask step that IsKnownColorSpace applies, so an
		/// id with bits outside the mask maps to Unknown.
		/// </summary>
		public static NativeColor.ColorSpaceType ToColorSpaceType( ImGearColorSpaceIDs colorSpaceId )
		{
			switch ( colorSpaceId ) {
			case ImGearColorSpaceIDs.Gy:
				return NativeColor.ColorSpaceType.Gray;
			case ImGearColorSpaceIDs.RGB:
				return NativeColor.ColorSpaceType.Rgb;
			case ImGearColorSpaceIDs.LAB:
				return NativeColor.ColorSpaceType.Lab;
			case ImGearColorSpaceIDs.CMYK:
				return NativeColor.ColorSpaceType.Cmyk;
			case ImGearColorSpaceIDs.CMY:
				return NativeColor.ColorSpaceType.Cmy;
			case ImGearColorSpaceIDs.YCbCr:
				return NativeColor.ColorSpaceType.YCbCr;
			case ImGearColorSpaceIDs.HLS:
				return NativeColor.ColorSpaceType.Hls;
			default:
				return NativeColor.ColorSpaceType.Unknown;
			}
		}

		/// <summary>
		/// Packs up to four characters big-endian, with the first character in the top byte and
		/// spaces as padding, so "ab" becomes 0x61622020. Each char is cast to byte, so only its
		/// low eight bits count.
		/// </summary>
		private static UInt32 ToSignature( String text )
		{
			char first = (0 < text.Length) ? text[0] : ' ';
			char second = (1 < text.Length) ? text[1] : ' ';
			char third = (2 < text.Length) ? text[2] : ' ';
			char fourth = (3 < text.Length) ? text[3] : ' ';
			return (byte)fourth | (UInt32)((byte)third << 8) | (UInt32)((byte)second << 16) | (UInt32)((byte)first << 24);
		}
	}
}
