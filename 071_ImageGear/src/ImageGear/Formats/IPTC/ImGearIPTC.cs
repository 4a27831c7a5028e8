/*
 * Converts the two-character image and audio type codes, the sixteen-character picture number and
 * the two-byte colour representation between their raw form and typed structs. Each struct pairs
 * an internal parser with an inverse: ToString for the text forms and ToByteArray for the byte
 * form. Each parser returns a boxed struct, or null when the input is null, too short or not
 * recognised. The image and audio parsers check each character against character sets held in
 * resources, then map the second character to an enum through one code switch. The two types reuse
 * some of the same code strings, so one character means different things in each type. No state is
 * shared between calls.
 */
using System;
using Annotations.Attributes;

namespace ImageGear.Formats.IPTC
{
	public struct ImGearIPTCImageType
	{
		public ImGearIPTCImageComponentMode Component;

		public ImGearIPTCImageColourMode Colour;

		/// <summary>
		/// Returns object rather than the struct so that null can signal rejected input. Only the
		/// first two characters are read, and any further characters are ignored.
		/// </summary>
		internal static object ParseImageType(string sz)
		{
			// text lists the characters allowed in the first position and text2 those allowed in
			// the second. A code passes only when both of its characters are found in these sets.
			string text = Resources.ResourceStrings.Dt();
			string text2 = Resources.ResourceStrings.DU();
			if (sz == null)
			{
				return null;
			}
			if (sz.Length < 2)
			{
				return null;
			}
			if (text.IndexOf(sz.Substring(0, 1)) < 0)
			{
				return null;
			}
			if (text2.IndexOf(sz.Substring(1, 1)) < 0)
			{
				return null;
			}
			// Convert.ToInt32 parses the first character as a decimal number, and the cast to the
			// enum does not check that the result is a defined member.
			ImGearIPTCImageType result = new ImGearIPTCImageType
			{
				Component = (ImGearIPTCImageComponentMode)Convert.ToInt32(sz.Substring(0, 1))
			};
			// This early TextOnly is only a default. If the second character matches any case in
			// the switch below, that case overwrites it.
			if (result.Component == ImGearIPTCImageComponentMode.NoObjectData)
			{
				result.Colour = ImGearIPTCImageColourMode.TextOnly;
			}
			string text3 = sz.Substring(1, 1);
			// The hash only selects a case. The full string comparison then confirms the match, so
			// a hash collision leaves Colour unchanged. Colour keeps its current value when no
			// code matches.
			switch (StringHasher.Fnv1aHash(text3))
			{
			case 3524005078u:
				if (!(text3 == Resources.ResourceStrings.Du()))
				{
					break;
				}
				result.Colour = ImGearIPTCImageColourMode.Monochrome;
				break;
			case 3691781268u:
				if (!(text3 == Resources.ResourceStrings.DV()))
				{
					break;
				}
				result.Colour = ImGearIPTCImageColourMode.YellowComponent;
				break;
			case 3356228888u:
				if (!(text3 == Resources.ResourceStrings.Dv()))
				{
					break;
				}
				result.Colour = ImGearIPTCImageColourMode.MagentaComponent;
				break;
			case 3322673650u:
				if (!(text3 == Resources.ResourceStrings.DW()))
				{
					break;
				}
				result.Colour = ImGearIPTCImageColourMode.CyanComponent;
				break;
			case 3456894602u:
				if (!(text3 == Resources.ResourceStrings.Dw()))
				{
					break;
				}
				result.Colour = ImGearIPTCImageColourMode.BlackComponent;
				break;
			case 3607893173u:
				if (!(text3 == Resources.ResourceStrings.DX()))
				{
					break;
				}
				result.Colour = ImGearIPTCImageColourMode.RedComponent;
				break;
			case 3255563174u:
				if (!(text3 == Resources.ResourceStrings.Dx()))
				{
					break;
				}
				result.Colour = ImGearIPTCImageColourMode.GreenComponent;
				break;
			case 3339451269u:
				if (!(text3 == Resources.ResourceStrings.DY()))
				{
					break;
				}
				result.Colour = ImGearIPTCImageColourMode.BlueComponent;
				break;
			case 3507227459u:
				if (!(text3 == Resources.ResourceStrings.Dy()))
				{
					break;
				}
				result.Colour = ImGearIPTCImageColourMode.TextOnly;
				break;
			case 3272340793u:
				if (!(text3 == Resources.ResourceStrings.DZ()))
				{
					break;
				}
				result.Colour = ImGearIPTCImageColourMode.FullColourCompositeFrameSequential;
				break;
			case 3373006507u:
				if (!(text3 == Resources.ResourceStrings.Dz()))
				{
					break;
				}
				result.Colour = ImGearIPTCImageColourMode.FullColourCompositeLineSequential;
				break;
			case 3574337935u:
				if (!(text3 == Resources.ResourceStrings.dA()))
				{
					break;
				}
				result.Colour = ImGearIPTCImageColourMode.FullColourCompositePixelSequential;
				break;
			case 3591115554u:
				if (!(text3 == Resources.ResourceStrings.da()))
				{
					break;
				}
				result.Colour = ImGearIPTCImageColourMode.FullColourCompositeSpecialInterleaving;
				break;
			}
			// After parsing, a TextOnly colour always comes with a NoObjectData component,
			// whichever digit came first. This holds even when the first character named some
			// other component.
			if (result.Colour == ImGearIPTCImageColourMode.TextOnly)
			{
				result.Component = ImGearIPTCImageComponentMode.NoObjectData;
			}
			return result;
		}

		/// <summary>
		/// Maps Colour back through the same resource code strings the parser accepts. A recognised
		/// colour therefore produces the same character it was parsed from.
		/// </summary>
		public override string ToString()
		{
			string code = null;
			switch (Colour)
			{
			case ImGearIPTCImageColourMode.Monochrome:
				code = Resources.ResourceStrings.Du();
				break;
			case ImGearIPTCImageColourMode.YellowComponent:
				code = Resources.ResourceStrings.DV();
				break;
			case ImGearIPTCImageColourMode.MagentaComponent:
				code = Resources.ResourceStrings.Dv();
				break;
			case ImGearIPTCImageColourMode.CyanComponent:
				code = Resources.ResourceStrings.DW();
				break;
			case ImGearIPTCImageColourMode.BlackComponent:
				code = Resources.ResourceStrings.Dw();
				break;
			case ImGearIPTCImageColourMode.RedComponent:
				code = Resources.ResourceStrings.DX();
				break;
			case ImGearIPTCImageColourMode.GreenComponent:
				code = Resources.ResourceStrings.Dx();
				break;
			case ImGearIPTCImageColourMode.BlueComponent:
				code = Resources.ResourceStrings.DY();
				break;
			case ImGearIPTCImageColourMode.TextOnly:
				code = Resources.ResourceStrings.Dy();
				break;
			case ImGearIPTCImageColourMode.FullColourCompositeFrameSequential:
				code = Resources.ResourceStrings.DZ();
				break;
			case ImGearIPTCImageColourMode.FullColourCompositeLineSequential:
				code = Resources.ResourceStrings.Dz();
				break;
			case ImGearIPTCImageColourMode.FullColourCompositePixelSequential:
				code = Resources.ResourceStrings.dA();
				break;
			case ImGearIPTCImageColourMode.FullColourCompositeSpecialInterleaving:
				code = Resources.ResourceStrings.da();
				break;
			}
			// If Colour is not one of the listed members, code stays null, and string.Format
			// inserts an empty string in its place.
			return string.Format(Resources.ResourceStrings.dB(), ((int)Component).ToString(), code);
		}
	}

	public struct ImGearIPTCAudioType
	{
		public ImGearIPTCAudioChannelMode ChannelMode;

		public ImGearIPTCAudioContentType ContentType;

		/// <summary>
		/// Unlike the image parser, the first character must equal one of exactly two resource
		/// strings. It is then converted with Convert.ToInt32 and cast to
		/// ImGearIPTCAudioChannelMode.
		/// </summary>
		internal static object ParseAudioType(string sz)
		{
			string text = Resources.ResourceStrings.db();
			if (sz == null)
			{
				return null;
			}
			if (sz.Length < 2)
			{
				return null;
			}
			string text2 = sz.Substring(0, 1);
			if (text2 != Resources.ResourceStrings.dC() && text2 != Resources.ResourceStrings.dc())
			{
				return null;
			}
			if (text.IndexOf(sz.Substring(1, 1)) < 0)
			{
				return null;
			}
			ImGearIPTCAudioType result = new ImGearIPTCAudioType
			{
				ChannelMode = (ImGearIPTCAudioChannelMode)Convert.ToInt32(text2)
			};
			string text3 = sz.Substring(1, 1);
			// Several of these code strings are the ones the image parser uses for colours. For
			// example, the code read here as Wrap is read there as Monochrome.
			switch (StringHasher.Fnv1aHash(text3))
			{
			case 3289118412u:
				if (!(text3 == Resources.ResourceStrings.dD()))
				{
					break;
				}
				result.ContentType = ImGearIPTCAudioContentType.Actuality;
				break;
			case 3322673650u:
				if (!(text3 == Resources.ResourceStrings.DW()))
				{
					break;
				}
				result.ContentType = ImGearIPTCAudioContentType.QuestionAndAnswerSession;
				break;
			case 3356228888u:
				if (!(text3 == Resources.ResourceStrings.Dv()))
				{
					break;
				}
				result.ContentType = ImGearIPTCAudioContentType.MusicTransmittedByItself;
				break;
			case 3557560316u:
				if (!(text3 == Resources.ResourceStrings.dd()))
				{
					break;
				}
				result.ContentType = ImGearIPTCAudioContentType.ResponseToAQuestion;
				break;
			case 3607893173u:
				if (!(text3 == Resources.ResourceStrings.DX()))
				{
					break;
				}
				result.ContentType = ImGearIPTCAudioContentType.RawSound;
				break;
			case 3591115554u:
				if (!(text3 == Resources.ResourceStrings.da()))
				{
					break;
				}
				result.ContentType = ImGearIPTCAudioContentType.Scener;
				break;
			case 3507227459u:
				if (!(text3 == Resources.ResourceStrings.Dy()))
				{
					break;
				}
				result.ContentType = ImGearIPTCAudioContentType.TextOnly;
				break;
			case 3540782697u:
				if (!(text3 == Resources.ResourceStrings.dE()))
				{
					break;
				}
				result.ContentType = ImGearIPTCAudioContentType.Voicer;
				break;
			case 3524005078u:
				if (!(text3 == Resources.ResourceStrings.Du()))
				{
					break;
				}
				result.ContentType = ImGearIPTCAudioContentType.Wrap;
				break;
			}
			// If the second character passed the character-set check but matched no case,
			// ContentType keeps the enum's default value.
			return result;
		}

		/// <summary>
		/// Uses the same format string as the image type, with the channel number and the content
		/// code in the two placeholders.
		/// </summary>
		public override string ToString()
		{
			string code = null;
			switch (ContentType)
			{
			case ImGearIPTCAudioContentType.Actuality:
				code = Resources.ResourceStrings.dD();
				break;
			case ImGearIPTCAudioContentType.QuestionAndAnswerSession:
				code = Resources.ResourceStrings.DW();
				break;
			case ImGearIPTCAudioContentType.MusicTransmittedByItself:
				code = Resources.ResourceStrings.Dv();
				break;
			case ImGearIPTCAudioContentType.ResponseToAQuestion:
				code = Resources.ResourceStrings.dd();
				break;
			case ImGearIPTCAudioContentType.RawSound:
				code = Resources.ResourceStrings.DX();
				break;
			case ImGearIPTCAudioContentType.Scener:
				code = Resources.ResourceStrings.da();
				break;
			case ImGearIPTCAudioContentType.TextOnly:
				code = Resources.ResourceStrings.Dy();
				break;
			case ImGearIPTCAudioContentType.Voicer:
				code = Resources.ResourceStrings.dE();
				break;
			case ImGearIPTCAudioContentType.Wrap:
				code = Resources.ResourceStrings.Du();
				break;
			}
			return string.Format(Resources.ResourceStrings.dB(), ((int)ChannelMode).ToString(), code);
		}
	}

	public struct ImGearIPTCPictureNumber
	{
		public int DeviceIdentifier;

		public string DateIdentifier;

		public int NumericIdentifier;

		/// <summary>
		/// The input must have at least 16 characters, and anything after the sixteenth is ignored.
		/// Convert.ToInt32 throws FormatException if the device or numeric part is not decimal
		/// digits, rather than returning null.
		/// </summary>
		internal static object ParsePictureNumber(string sz)
		{
			if (sz == null)
			{
				return null;
			}
			if (sz.Length < 16)
			{
				return null;
			}
			ImGearIPTCPictureNumber result = default(ImGearIPTCPictureNumber);
			// For example, "123456ABCDEFGH07" gives DeviceIdentifier 123456, DateIdentifier
			// "ABCDEFGH" and NumericIdentifier 7. The middle eight characters are kept as text
			// without any check.
			result.DeviceIdentifier = Convert.ToInt32(sz.Substring(0, 6));
			result.DateIdentifier = string.Copy(sz.Substring(6, 8));
			result.NumericIdentifier = Convert.ToInt32(sz.Substring(14, 2));
			return result;
		}

		public override string ToString()
		{
			// Formats the two integers with numeric format strings taken from resources, and
			// places DateIdentifier between them unchanged.
			return string.Format(Resources.ResourceStrings.de(), DeviceIdentifier.ToString(Resources.ResourceStrings.dF()), DateIdentifier, NumericIdentifier.ToString(Resources.ResourceStrings.DR()));
		}
	}

	public struct ImGearIPTCColourRepresentation
	{
		public int NumberOfComponents;

		public ImGearIPTCImageBuildUpStructure BuildUpStructure;

		/// <summary>
		/// Only two-byte combinations listed in the table are accepted. The first two bytes form a
		/// big-endian value that must equal a table entry, and bytes after the second are ignored.
		/// </summary>
		internal static object ParseColourRepresentation(byte[] data)
		{
			int[] array = new int[16]
			{
				0, 256, 768, 1024, 769, 770, 770, 771, 772, 773,
				1025, 1026, 1026, 1027, 1028, 1029
			};
			if (data == null)
			{
				return null;
			}
			if (data.Length < 2)
			{
				return null;
			}
			// For example, bytes 0x03 and 0x01 give 3 * 256 + 1 = 769, which is in the table. The
			// result then has NumberOfComponents 3 and BuildUpStructure equal to the enum value 1.
			ushort num = (ushort)((data[0] << 8) | data[1]);
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i] == num)
				{
					ImGearIPTCColourRepresentation result = default(ImGearIPTCColourRepresentation);
					result.NumberOfComponents = Convert.ToInt32(data[0]);
					result.BuildUpStructure = (ImGearIPTCImageBuildUpStructure)Convert.ToInt32(data[1]);
					return result;
				}
			}
			// Reached when the combined value matches no entry, for example bytes 0x02 and 0x00,
			// which give 512.
			return null;
		}

		/// <summary>
		/// Writes back the same two bytes the parser read. Each field is cast to byte, so a value
		/// above 255 keeps only its low 8 bits.
		/// </summary>
		public byte[] ToByteArray()
		{
			return new byte[2]
			{
				(byte)NumberOfComponents,
				(byte)BuildUpStructure
			};
		}
	}
}
