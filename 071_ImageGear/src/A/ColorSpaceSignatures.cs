/*
 * Maps four-character colour-space signatures to ImGearColorSpaceIDs through a static table that
 * the static constructor fills once, before first use. FromSignature scans that table and falls
 * back to NONE. IsSupported masks a colour space down to ColorMask and then tests it against the
 * same seven spaces the table holds. GetColorModel sorts spaces into ColorModel.Kind groups. The
 * two rendering-intent methods are plain numeric casts with no range check.
 */
using ImageGear.Core;

namespace A
{
	internal sealed class ColorSpaceSignatures
	{
		public ColorSpaceSignatures()
		{
		}

		private static void InitializeEntries()
		{
			// Each string from TFB.B is packed by MakeSignature, so every entry's key is the
			// packed form of its first four chars, padded with spaces.
			ColorSpaceSignatures.entries = new ColorSpaceSignatures.SignatureEntry[]
			{
				new ColorSpaceSignatures.SignatureEntry(ColorSpaceSignatures.MakeSignature(TFB.B(55393)), ImGearColorSpaceIDs.Gy),
				new ColorSpaceSignatures.SignatureEntry(ColorSpaceSignatures.MakeSignature(TFB.B(55402)), ImGearColorSpaceIDs.RGB),
				new ColorSpaceSignatures.SignatureEntry(ColorSpaceSignatures.MakeSignature(TFB.B(55409)), ImGearColorSpaceIDs.LAB),
				new ColorSpaceSignatures.SignatureEntry(ColorSpaceSignatures.MakeSignature(TFB.B(55416)), ImGearColorSpaceIDs.CMY),
				new ColorSpaceSignatures.SignatureEntry(ColorSpaceSignatures.MakeSignature(TFB.B(55423)), ImGearColorSpaceIDs.YCbCr),
				new ColorSpaceSignatures.SignatureEntry(ColorSpaceSignatures.MakeSignature(TFB.B(55432)), ImGearColorSpaceIDs.HLS),
				new ColorSpaceSignatures.SignatureEntry(ColorSpaceSignatures.MakeSignature(TFB.B(55439)), ImGearColorSpaceIDs.CMYK)
			};
		}

		/// <summary>
		/// A linear scan in table order, so the first matching entry wins. An unknown signature
		/// returns NONE and never throws.
		/// </summary>
		public static ImGearColorSpaceIDs FromSignature(uint signature)
		{
			ColorSpaceSignatures.SignatureEntry[] array = ColorSpaceSignatures.entries;
			foreach (ColorSpaceSignatures.SignatureEntry entry in array)
			{
				if (entry.Signature == signature)
				{
					return entry.ColorSpace;
				}
			}
			return ImGearColorSpaceIDs.NONE;
		}

		public static bool IsSupported(ImGearColorSpaceIDs colorSpace)
		{
			// Bits outside ColorMask are cleared first, so two values that differ only in those
			// bits get the same answer.
			colorSpace &= ImGearColorSpaceIDs.ColorMask;
			return colorSpace == ImGearColorSpaceIDs.Gy || colorSpace == ImGearColorSpaceIDs.LAB || colorSpace == ImGearColorSpaceIDs.RGB || colorSpace == ImGearColorSpaceIDs.CMY || colorSpace == ImGearColorSpaceIDs.CMYK || colorSpace == ImGearColorSpaceIDs.YCbCr || colorSpace == ImGearColorSpaceIDs.HLS;
		}

		public static ImGearRenderingIntents ToRenderingIntent(uint value)
		{
			// The unchecked cast means a value above int.MaxValue wraps to a negative enum value
			// instead of throwing.
			return (ImGearRenderingIntents)unchecked((int)value);
		}

		public static uint FromRenderingIntent(ImGearRenderingIntents intent)
		{
			return (uint)intent;
		}

		public static ColorModel.Kind GetColorModel(ImGearColorSpaceIDs colorSpace)
		{
			// The switch compares the whole value with no ColorMask step, so a space carrying
			// extra bits falls to the default case and gets Kind.A.
			switch (colorSpace)
			{
			case ImGearColorSpaceIDs.Gy:
				return ColorModel.Kind.B;
			case ImGearColorSpaceIDs.RGB:
				return ColorModel.Kind.C;
			case ImGearColorSpaceIDs.LAB:
				return ColorModel.Kind.D;
			case ImGearColorSpaceIDs.CMYK:
				return ColorModel.Kind.F;
			case ImGearColorSpaceIDs.HLS:
			case ImGearColorSpaceIDs.CMY:
			case ImGearColorSpaceIDs.YCbCr:
				return ColorModel.Kind.E;
			default:
				return ColorModel.Kind.A;
			}
		}

		/// <summary>
		/// Packs up to four chars big-endian, with the first char in the high byte and missing
		/// chars filled by spaces. Each char is cut to its low byte. For example, "AB" gives 0x41,
		/// 0x42, 0x20, 0x20, which is 0x41422020.
		/// </summary>
		private static uint MakeSignature(string text)
		{
			char first = (0 < text.Length) ? text[0] : ' ';
			char second = (1 < text.Length) ? text[1] : ' ';
			char third = (2 < text.Length) ? text[2] : ' ';
			char fourth = (3 < text.Length) ? text[3] : ' ';
			return (uint)((byte)fourth | ((byte)third << 8) | ((byte)second << 16) | ((byte)first << 24));
		}

		static ColorSpaceSignatures()
		{
			ColorSpaceSignatures.InitializeEntries();
		}

		/// <summary>
		/// Stays null until the static constructor runs; the constructor runs before any static
		/// member is used.
		/// </summary>
		private static ColorSpaceSignatures.SignatureEntry[] entries;

		private struct SignatureEntry
		{
			public SignatureEntry(uint signature, ImGearColorSpaceIDs colorSpace)
			{
				this.Signature = signature;
				this.ColorSpace = colorSpace;
			}

			public uint Signature;

			public ImGearColorSpaceIDs ColorSpace;
		}
	}
}
