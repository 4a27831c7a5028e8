/*
 * Turns values for DICOM data elements into typed arrays and describes images and transfer
 * syntaxes for DICOM reading and writing. In SFC, UB stores an element's tag, stream, flag and
 * offset. NB then sends a value to a converter chosen by the value representation in F, and each
 * converter returns a fresh array with its size in bytes. QB and TB turn that size into G,
 * rounding odd sizes up to even and setting L. TFC maps a transfer syntax to its settings through
 * VGC.B. VFC takes a raster page and write options and derives the sample layout, photometric
 * interpretation, pixel spacing and optional channel statistics. XFC reads one frame's rows from
 * its stream into a page and seeks the stream back to 0 afterwards.
 */
using System;
using System.Collections;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.DICOM;
using ImageGear.Processing;

namespace A
{
	internal partial class FGC : LY
	{
		internal partial class SFC
		{
			/// <summary>
			/// A byte[] input is cloned, so the result never shares storage with the caller. Other
			/// arrays keep only the items that are boxed bytes: object[]{(byte)1, "x", (byte)2}
			/// gives {1, 2} with length 2. A single byte gives a one-element array; any other value
			/// gives null with length 0.
			/// </summary>
			private object JB(object value, out int length)
			{
				object result = null;
				length = 0;
				if (value is Array)
				{
					Array array = (Array)value;
					byte[] bytes;
					if (array is byte[])
					{
						bytes = (byte[])array.Clone();
					}
					else
					{
						ArrayList list = new ArrayList();
						foreach (object item in array)
						{
							if (item is byte)
							{
								list.Add((byte)item);
							}
						}
						bytes = new byte[list.Count];
						list.CopyTo(bytes);
					}
					result = bytes;
					length = bytes.Length;
				}
				else if (value is byte)
				{
					result = new byte[]
					{
						(byte)value
					};
					length = 1;
				}
				return result;
			}

			/// <summary>
			/// Each uint tag becomes two ushorts, high half first: 0x00100020 gives {0x0010,
			/// 0x0020}. Items that are not uint are skipped. The length is in bytes, four per tag,
			/// so a uint[2] gives four words and length 8.
			/// </summary>
			private object KB(object value, out int length)
			{
				object result = null;
				length = 0;
				if (value is Array)
				{
					Array array = (Array)value;
					ushort[] words = new ushort[array.Length * 2];
					int count = 0;
					foreach (object item in array)
					{
						if (item is uint)
						{
							uint tag = (uint)item;
							int index = count * 2;
							words[index] = (ushort)(tag >> 16);
							words[index + 1] = (ushort)(tag & 65535U);
							count++;
						}
					}
					// The buffer was sized for every item, so it is cut down to the words actually
					// filled when any items were skipped.
					int wordCount = count * 2;
					if (wordCount != words.Length)
					{
						ushort[] trimmed = new ushort[wordCount];
						Array.Copy(words, trimmed, wordCount);
						words = trimmed;
					}
					result = words;
					length = words.Length * 2;
				}
				else if (value is uint)
				{
					uint tag = (uint)value;
					result = new ushort[]
					{
						(ushort)(tag >> 16),
						(ushort)(tag & 65535U)
					};
					length = 4;
				}
				return result;
			}

			/// <summary>
			/// Same pattern as JB, for ushort values: a ushort[] is cloned, other arrays keep only
			/// their ushort items, and the length is two bytes per word.
			/// </summary>
			private object LB(object value, out int length)
			{
				object result = null;
				length = 0;
				if (value is Array)
				{
					Array array = (Array)value;
					ushort[] words;
					if (array is ushort[])
					{
						words = (ushort[])array.Clone();
					}
					else
					{
						ArrayList list = new ArrayList();
						foreach (object item in array)
						{
							if (item is ushort)
							{
								list.Add((ushort)item);
							}
						}
						words = new ushort[list.Count];
						list.CopyTo(words);
					}
					length = ((words == null) ? 0 : (words.Length * 2));
					result = words;
				}
				else if (value is ushort)
				{
					result = new ushort[]
					{
						(ushort)value
					};
					length = 2;
				}
				return result;
			}

			/// <summary>
			/// A float[] is cloned. Other arrays, a double[] included, keep their float and double
			/// items. The length is four bytes per value.
			/// </summary>
			private object MB(object value, out int length)
			{
				object result = null;
				length = 0;
				if (value is Array)
				{
					Array array = (Array)value;
					float[] numbers;
					if (array is float[])
					{
						numbers = (float[])array.Clone();
					}
					else
					{
						ArrayList list = new ArrayList();
						foreach (object item in array)
						{
							if (item is float || item is double)
							{
								// double items are narrowed to float, so OF values are always
								// stored as 4-byte floats here.
								list.Add(Convert.ToSingle(item));
							}
						}
						numbers = new float[list.Count];
						list.CopyTo(numbers);
					}
					length = ((numbers == null) ? 0 : (numbers.Length * 4));
					result = numbers;
				}
				else if (value is float || value is double)
				{
					result = new float[]
					{
						Convert.ToSingle(value)
					};
					length = 4;
				}
				return result;
			}

			/// <summary>
			/// Chooses the converter from the value representation F, after setting G to 0 and H to
			/// the number of items, which is the array length or 1. H counts every item, including
			/// ones a converter later skips. A representation not named below gives null and length
			/// 0. Example: AttributeTag with a two-item uint[] goes to KB and yields length 8 with
			/// H = 2.
			/// </summary>
			private object NB(object value, out int length)
			{
				object result = null;
				this.G = 0;
				length = 0;
				// For the element PB matches, conversion runs only when P is set; otherwise the
				// result stays null and the length stays 0.
				if (!this.PB() || this.P)
				{
					if (value is Array)
					{
						Array array = (Array)value;
						this.H = array.Length;
					}
					else
					{
						this.H = 1;
					}
					if (this.F == ImGearDICOMValueRepresentations.None || this.F == ImGearDICOMValueRepresentations.AgeString || this.F == ImGearDICOMValueRepresentations.CodeString || this.F == ImGearDICOMValueRepresentations.Date || this.F == ImGearDICOMValueRepresentations.DateTime || this.F == ImGearDICOMValueRepresentations.LongString || this.F == ImGearDICOMValueRepresentations.LongText || this.F == ImGearDICOMValueRepresentations.PersonName || this.F == ImGearDICOMValueRepresentations.ShortString || this.F == ImGearDICOMValueRepresentations.ShortText || this.F == ImGearDICOMValueRepresentations.Time || this.F == ImGearDICOMValueRepresentations.UniqueIdentifier || this.F == ImGearDICOMValueRepresentations.UnlimitedText)
					{
						result = this.EB(value, out length);
					}
					else if (this.F == ImGearDICOMValueRepresentations.AttributeTag)
					{
						result = this.KB(value, out length);
					}
					else if (this.F == ImGearDICOMValueRepresentations.DecimalString || this.F == ImGearDICOMValueRepresentations.FloatingPointSingle || this.F == ImGearDICOMValueRepresentations.FloatingPointDouble)
					{
						result = this.FB(value, out length);
					}
					else if (this.F == ImGearDICOMValueRepresentations.IntegerString)
					{
						result = this.HB(value, out length);
					}
					else if (this.F == ImGearDICOMValueRepresentations.SignedLong || this.F == ImGearDICOMValueRepresentations.SignedShort || this.F == ImGearDICOMValueRepresentations.UnsignedLong || this.F == ImGearDICOMValueRepresentations.UnsignedShort)
					{
						result = this.IB(value, out length);
					}
					else if (this.F == ImGearDICOMValueRepresentations.OtherByteString || this.F == ImGearDICOMValueRepresentations.Unknown)
					{
						result = this.JB(value, out length);
					}
					else if (this.F == ImGearDICOMValueRepresentations.OtherWordString)
					{
						result = this.LB(value, out length);
					}
					else if (this.F == ImGearDICOMValueRepresentations.OtherFloatString)
					{
						result = this.MB(value, out length);
					}
				}
				return result;
			}

			/// <summary>
			/// A dictionary record whose Tag is 0 counts as no entry. Both a missing entry and an
			/// entry marked Unknown return None.
			/// </summary>
			private ImGearDICOMValueRepresentations OB(int tag)
			{
				ImGearDICOMValueRepresentations result = ImGearDICOMValueRepresentations.None;
				IImGearMetadataDictRecord record = ImGearMetadataDictionary.LookUp(ImGearMetadataFormats.DICOM, tag);
				if (record.Tag != 0)
				{
					ImGearDICOMMetadataDictRecord dicomRecord = (ImGearDICOMMetadataDictRecord)record;
					if (dicomRecord.ValueRepresentation != ImGearDICOMValueRepresentations.Unknown)
					{
						result = dicomRecord.ValueRepresentation;
					}
				}
				return result;
			}

			/// <summary>
			/// True only for the one fixed combined tag, and only when S is 0.
			/// </summary>
			private bool PB()
			{
				return this.RB == 2145386512 && this.S == 0;
			}

			/// <summary>
			/// For the PB element without P, the length comes from O.I instead of the argument. An
			/// odd length is rounded up and flagged in L: 7 gives G = 8 and L = true, while 8 gives
			/// G = 8 and L = false. The value -1 is left as it is, with L false.
			/// </summary>
			private void QB(int length)
			{
				if (this.PB() && !this.P)
				{
					this.G = (int)this.O.I;
				}
				else
				{
					this.G = length;
				}
				if (this.G != -1 && (this.G & 1) > 0)
				{
					this.G++;
					this.L = true;
					return;
				}
				this.L = false;
			}

			/// <summary>
			/// Rebuilds the 32-bit tag from the halves UB stored: D = 0x0010 and E = 0x0020 give
			/// 0x00100020.
			/// </summary>
			private int RB
			{
				get
				{
					return ((int)this.D << 16) + (int)this.E;
				}
			}

			/// <summary>
			/// Returns 32, the ASCII space, for the text representations CS, DS, IS, LO, LT, PN,
			/// SH, ST and UT, and 0 for any other. The comparison with FO only decides which of the
			/// two switches checks the value.
			/// </summary>
			private byte SB
			{
				get
				{
					ImGearDICOMValueRepresentations representation = this.F;
					if ((int)representation <= FO)
					{
						switch (representation)
						{
						case ImGearDICOMValueRepresentations.CodeString:
						case ImGearDICOMValueRepresentations.DecimalString:
						case ImGearDICOMValueRepresentations.IntegerString:
						case ImGearDICOMValueRepresentations.LongString:
						case ImGearDICOMValueRepresentations.LongText:
						case ImGearDICOMValueRepresentations.PersonName:
							break;
						default:
							return 0;
						}
					}
					else
					{
						switch (representation)
						{
						case ImGearDICOMValueRepresentations.ShortString:
						case ImGearDICOMValueRepresentations.ShortText:
						case ImGearDICOMValueRepresentations.UnlimitedText:
							break;
						default:
							return 0;
						}
					}
					return 32;
				}
			}

			private void TB(int length)
			{
				if (this.I == null && !this.PB())
				{
					if (FGC.EO)
					{
						FGC.MOB(Convert.ToString(this.RB, 16), THC.B(245083));
						return;
					}
				}
				else
				{
					this.K = true;
					this.QB(length);
				}
			}

			/// <summary>
			/// Must run before RB, PB or QB are used, because they read the D and E halves set
			/// here.
			/// </summary>
			private void UB(YDB stream, int tag, bool flag, int offset)
			{
				this.D = (ushort)(tag >> 16);
				this.E = (ushort)(tag & 65535);
				this.C = stream;
				this.J = flag;
				this.M = offset;
			}
		}

		public class TFC
		{
			/// <summary>
			/// An unknown syntax resets every field through G, so C ends up UNKNOWN rather than the
			/// value passed in. On success the DBB value maps to a QGC value (B to C, A to B,
			/// anything else to A), and the boolean C picks RGC.A or RGC.B. D stays UNKNOWN and E
			/// false, unlike H, which sets PART_10 and true.
			/// </summary>
			public TFC(ImGearDICOMTransferSyntaxes transferSyntax)
			{
				this.C = transferSyntax;
				YGC info = VGC.B(transferSyntax);
				if (info.A == ImGearDICOMTransferSyntaxes.UNKNOWN)
				{
					this.G();
					return;
				}
				this.B = (info.B == DBB.B) ? QGC.C : ((info.B == DBB.A) ? QGC.B : QGC.A);
				this.A = info.C ? RGC.A : RGC.B;
				this.D = ImGearDICOMTransferSyntaxes.UNKNOWN;
				this.E = false;
			}

			public TFC()
			{
				this.G();
			}

			/// <summary>
			/// Compares only the DBB value and the boolean from the lookup, so two different
			/// syntaxes that share both compare as equal.
			/// </summary>
			public bool F(ImGearDICOMTransferSyntaxes transferSyntax)
			{
				YGC info = VGC.B(transferSyntax);
				return this.I == info.B && this.J == info.C;
			}

			private void G()
			{
				this.B = QGC.A;
				this.A = RGC.C;
				this.C = ImGearDICOMTransferSyntaxes.UNKNOWN;
				this.D = ImGearDICOMTransferSyntaxes.UNKNOWN;
				this.E = false;
			}

			public void H(string uid)
			{
				YGC info = VGC.B(uid);
				if (info.A == ImGearDICOMTransferSyntaxes.UNKNOWN)
				{
					this.G();
					return;
				}
				this.B = (info.B == DBB.B) ? QGC.C : ((info.B == DBB.A) ? QGC.B : QGC.A);
				this.A = info.C ? RGC.A : RGC.B;
				this.C = info.A;
				this.D = ImGearDICOMTransferSyntaxes.PART_10;
				this.E = true;
			}

			/// <summary>
			/// I, J and K each run the VGC.B lookup on C on every read. They do not use the cached
			/// fields A and B.
			/// </summary>
			public DBB I
			{
				get
				{
					YGC info = VGC.B(this.C);
					return info.B;
				}
			}

			public bool J
			{
				get
				{
					YGC info = VGC.B(this.C);
					return info.C;
				}
			}

			public ImGearCompressions K
			{
				get
				{
					YGC info = VGC.B(this.C);
					return info.D;
				}
			}

			public RGC A;

			public QGC B;

			public ImGearDICOMTransferSyntaxes C;

			public ImGearDICOMTransferSyntaxes D;

			public bool E;
		}

		internal class UFC
		{
			public UFC()
			{
				this.A = 0;
				this.B = 0;
				this.C = 0;
			}

			/// <summary>
			/// A times the byte count of B*C bits rounded up to whole bytes. Example: A = 100, B =
			/// 10, C = 3 gives 30 bits, (30+7)&amp;-8 = 32, which is 4 bytes, so D = 400.
			/// </summary>
			public uint D
			{
				get
				{
					return (uint)(this.A * ((this.B * this.C + 7 & -8) >> 3));
				}
			}

			public int A;

			public int B;

			public int C;
		}

		internal class VFC
		{
			public VFC()
			{
				this.B = ImGearDICOMPhotoInterpretations.UNKNOWN;
				this.H = ImGearDICOMPixelRepresenations.UNKNOWN;
				this.A = 0;
				this.G = 0;
				this.E = (this.F = (this.I = 0));
				this.J = (this.L = 0U);
				this.R = ImGearDICOMPlanarConfigurations.PIXEL_BY_PIXEL;
				this.O = (this.P = 0.0);
				this.Q = ImGearResolutionUnits.INCH;
			}

			/// <summary>
			/// The bit depth from FGC.AW decides E, F, G and the sample count A. Depth 12 gives 16,
			/// 12, 11 and one sample. Depth 24 gives three 8-bit samples, with the planar layout
			/// taken from options.CD. Depths 2 to 7 and any unlisted depth zero all four and report
			/// FileUnsupported. In every supported case G is F minus 1.
			/// </summary>
			public VFC(XY imageInfo, NFC.MFC options, ImGearRasterPage page)
			{
				this.R = ImGearDICOMPlanarConfigurations.PIXEL_BY_PIXEL;
				this.C = ((ImGearPage)page).DIB.Height;
				this.D = ((ImGearPage)page).DIB.Width;
				int bitDepth = FGC.AW(imageInfo.C);
				switch (bitDepth)
				{
				case 1:
					this.E = 1;
					this.F = 1;
					this.G = 0;
					this.A = 1;
					break;
				case 8:
					this.E = 8;
					this.F = 8;
					this.G = 7;
					this.A = 1;
					break;
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
				case 16:
					this.E = 16;
					this.F = bitDepth;
					this.G = bitDepth - 1;
					this.A = 1;
					break;
				case 24:
					this.E = 8;
					this.F = 8;
					this.G = 7;
					this.A = 3;
					this.R = options.CD;
					break;
				case 32:
					this.E = 32;
					this.F = 32;
					this.G = 31;
					this.A = 1;
					break;
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				default:
					this.E = (this.F = (this.G = (this.A = 0)));
					ImGearException.ThrowError(ImGearErrorCodes.FileUnsupported, THC.B(245185));
					break;
				}
				this.J = 0U;
				this.L = 1U;
				this.B = ImGearDICOMPhotoInterpretations.UNKNOWN;
				// Grayscale and binary pages start as MONOCHROME2, and CB may then switch them to
				// PALETTE_COLOR.
				switch (imageInfo.A.Value)
				{
				case ImGearColorSpaceIDs.Grayscale:
				case ImGearColorSpaceIDs.Binary:
					this.B = ImGearDICOMPhotoInterpretations.MONOCHROME2;
					this.CB(page, imageInfo);
					break;
				case ImGearColorSpaceIDs.Color:
					this.B = ImGearDICOMPhotoInterpretations.RGB;
					break;
				case ImGearColorSpaceIDs.YCbCr:
					this.B = ImGearDICOMPhotoInterpretations.YBR_FULL;
					break;
				}
				// One sample needs a monochrome or palette interpretation, and anything else
				// becomes MONOCHROME2. With three samples, an interpretation outside the RGB, HSV
				// and YBR family becomes RGB and skips the transfer-syntax check. A valid one is
				// then overridden by options.ZC. Lossy baseline and extended JPEG give
				// YBR_FULL_422, the other JPEG and JPEG 2000 syntaxes give RGB, and plane-by-plane
				// data is reported as a write error.
				switch (this.A)
				{
				case 1:
					if (this.B != ImGearDICOMPhotoInterpretations.MONOCHROME1 && this.B != ImGearDICOMPhotoInterpretations.MONOCHROME2 && this.B != ImGearDICOMPhotoInterpretations.PALETTE_COLOR)
					{
						this.B = ImGearDICOMPhotoInterpretations.MONOCHROME2;
					}
					break;
				case 3:
					if (this.B != ImGearDICOMPhotoInterpretations.RGB && this.B != ImGearDICOMPhotoInterpretations.HSV && this.B != ImGearDICOMPhotoInterpretations.YBR_FULL && this.B != ImGearDICOMPhotoInterpretations.YBR_FULL_422 && this.B != ImGearDICOMPhotoInterpretations.YBR_PARTIAL_422 && this.B != ImGearDICOMPhotoInterpretations.YBR_ICT && this.B != ImGearDICOMPhotoInterpretations.YBR_RCT)
					{
						this.B = ImGearDICOMPhotoInterpretations.RGB;
						break;
					}
					switch (options.ZC)
					{
					case ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1:
					case ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_2_4:
					case ImGearDICOMTransferSyntaxes.JPEG_LOSSY:
						if (this.R == ImGearDICOMPlanarConfigurations.PLANE_BY_PLANE)
						{
							ImGearException.ThrowError(ImGearErrorCodes.FileWriteError, THC.B(245250));
						}
						this.B = ImGearDICOMPhotoInterpretations.YBR_FULL_422;
						break;
					case ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_3_5:
					case ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_NONH_PR_6_8:
					case ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_NONH_PR_7_9:
					case ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_NONH_PR_10_12:
					case ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_NONH_PR_11_13:
					case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_PR_14:
					case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_PR_15:
					case ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_HIER_PR_16_18:
					case ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_HIER_PR_17_19:
					case ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_HIER_PR_20_22:
					case ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_HIER_PR_21_23:
					case ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_HIER_PR_24_26:
					case ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_HIER_PR_25_27:
					case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_HIER_PR_28:
					case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_HIER_PR_29:
					case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_FIRSTORDER_PR_14:
					case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS:
						if (this.R == ImGearDICOMPlanarConfigurations.PLANE_BY_PLANE)
						{
							ImGearException.ThrowError(ImGearErrorCodes.FileWriteError, THC.B(245250));
						}
						this.B = ImGearDICOMPhotoInterpretations.RGB;
						break;
					case ImGearDICOMTransferSyntaxes.JPEG_2K_LOSSLESS_ONLY:
					case ImGearDICOMTransferSyntaxes.JPEG_2K:
						if (this.R == ImGearDICOMPlanarConfigurations.PLANE_BY_PLANE)
						{
							ImGearException.ThrowError(ImGearErrorCodes.FileWriteError, THC.B(245335));
						}
						this.B = ImGearDICOMPhotoInterpretations.RGB;
						break;
					}
					break;
				// Reached when the depth switch left A at 0.
				default:
					this.B = ImGearDICOMPhotoInterpretations.UNKNOWN;
					ImGearException.ThrowError(ImGearErrorCodes.FileUnsupported, THC.B(245185));
					break;
				}
				if (imageInfo.E)
				{
					this.H = ImGearDICOMPixelRepresenations.COMPLEMENT_2S;
				}
				else
				{
					this.H = ImGearDICOMPixelRepresenations.UNSIGNED;
				}
				// Spacing is 1000 times the denominator over the numerator, per pixel. At 300/1
				// per inch, O = 1/(300/1000) ≈ 3.333, and at 100/1 per centimeter, O = 10. Units
				// other than inch or centimeter are converted to centimeters first, and Q becomes
				// CENTIMETER. If either numerator is not positive, O and P keep their default of
				// 0.
				ImGearResolution resolution = ((ImGearPage)page).DIB.ImageResolution;
				this.Q = resolution.Units;
				if (resolution.XNumerator > 0 && resolution.YNumerator > 0)
				{
					ImGearResolutionUnits units = this.Q;
					if (units != ImGearResolutionUnits.INCH)
					{
						if (units != ImGearResolutionUnits.CENTIMETER)
						{
							ImGearResolution converted = new ImGearResolution(resolution.XNumerator, resolution.XDenominator, resolution.YNumerator, resolution.YDenominator, this.Q);
							this.Q = ImGearResolutionUnits.CENTIMETER;
							converted.ConvertUnits(this.Q);
							this.O = (double)converted.XDenominator * (1000.0 / (double)converted.XNumerator);
							this.P = (double)converted.YDenominator * (1000.0 / (double)converted.YNumerator);
						}
						else
						{
							this.O = (double)resolution.XDenominator * (1000.0 / (double)resolution.XNumerator);
							this.P = (double)resolution.YDenominator * (1000.0 / (double)resolution.YNumerator);
						}
					}
					else
					{
						this.O = (double)resolution.XDenominator / ((double)resolution.XNumerator / 1000.0);
						this.P = (double)resolution.YDenominator / ((double)resolution.YNumerator / 1000.0);
					}
				}
				// Statistics are computed only for single-channel images when DD or ED is set, and
				// stored only when exactly one result comes back.
				if ((options.DD | options.ED) && imageInfo.C.Length == 1)
				{
					ImGearChannelStatistics[] statistics = ImGearRasterProcessing.CalculateStatistics(page);
					if (statistics.Length == 1)
					{
						this.W = statistics[0];
					}
				}
			}

			public bool X
			{
				get
				{
					return this.N;
				}
			}

			/// <summary>
			/// Compares A, E, F, C, D, G, B and H. Planar layout, spacing, palettes and statistics
			/// are not compared, and a null argument gives false.
			/// </summary>
			public bool Y(FGC.VFC other)
			{
				bool result = false;
				if (other != null && other.A == this.A && (other.E == this.E && other.F == this.F && other.C == this.C && other.D == this.D && other.G == this.G && other.B == this.B && other.H == this.H))
				{
					result = true;
				}
				return result;
			}

			/// <summary>
			/// E is shifted right by 3 with truncation, so E = 1 gives 0. Example: D = 512, E = 16,
			/// A = 1 gives 1024.
			/// </summary>
			public int Z
			{
				get
				{
					return this.D * ((int)this.E >> 3) * (int)this.A;
				}
			}

			public int AB
			{
				get
				{
					return (int)this.C * this.Z;
				}
			}

			/// <summary>
			/// Reverses the constructor's spacing with numerator 1e8 and denominator 1e5*O, which
			/// gives 1000/O. O = 3.333 gives 1e8/333300 ≈ 300.03. Either unit uses this same
			/// scaling. Zero denominators are raised to 1, and zero spacing yields 0/1 per inch.
			/// </summary>
			public ImGearResolution BB()
			{
				ImGearResolution result = default(ImGearResolution);
				if (this.O != 0.0 && this.P != 0.0)
				{
					result.Units = this.Q;
					if (this.Q == ImGearResolutionUnits.CENTIMETER)
					{
						result.XNumerator = 100000000;
						result.XDenominator = (int)(100000.0 * this.O);
						result.YNumerator = 100000000;
						result.YDenominator = (int)(100000.0 * this.P);
					}
					else
					{
						result.XNumerator = 100000000;
						result.XDenominator = (int)(100000.0 * this.O);
						result.YNumerator = 100000000;
						result.YDenominator = (int)(100000.0 * this.P);
					}
					if (result.XDenominator == 0)
					{
						result.XDenominator = 1;
					}
					if (result.YDenominator == 0)
					{
						result.YDenominator = 1;
					}
				}
				else
				{
					result.Units = ImGearResolutionUnits.INCH;
					result.XNumerator = (result.YNumerator = 0);
					result.XDenominator = (result.YDenominator = 1);
				}
				return result;
			}

			/// <summary>
			/// Used only for non-binary images that carry a palette. Each table gets one entry per
			/// palette color. With 256 or fewer colors, an 8-bit component is shifted into the high
			/// byte, so 0xAB becomes 0xAB00. With more colors, the component is stored as is.
			/// </summary>
			private void CB(ImGearRasterPage page, XY imageInfo)
			{
				ImGearRGBQuad[] palette = imageInfo.B.B;
				if (palette != null && imageInfo.A.Value != ImGearColorSpaceIDs.Binary)
				{
					int count = palette.Length;
					this.B = ImGearDICOMPhotoInterpretations.PALETTE_COLOR;
					this.T = new FGC.OFC(count);
					this.U = new FGC.OFC(count);
					this.V = new FGC.OFC(count);
					for (int i = 0; i < count; i++)
					{
						this.T.D[i] = ((count > 256) ? ((ushort)palette[i].Red) : ((ushort)((int)palette[i].Red << 8)));
						this.U.D[i] = ((count > 256) ? ((ushort)palette[i].Green) : ((ushort)((int)palette[i].Green << 8)));
						this.V.D[i] = ((count > 256) ? ((ushort)palette[i].Blue) : ((ushort)((int)palette[i].Blue << 8)));
					}
				}
			}

			public int A;

			public ImGearDICOMPhotoInterpretations B;

			public int C;

			public int D;

			public int E;

			public int F;

			public int G;

			public ImGearDICOMPixelRepresenations H;

			public int I;

			public uint J;

			public uint K;

			public uint L;

			public long M;

			private bool N;

			public double O;

			public double P;

			public ImGearResolutionUnits Q;

			public ImGearDICOMPlanarConfigurations R;

			public int S;

			public FGC.OFC T;

			public FGC.OFC U;

			public FGC.OFC V;

			public ImGearChannelStatistics W;
		}

		public partial class XFC : IY
		{
			public XFC(YDB stream)
			{
				this.ER();
				this.EH = stream;
				this.XJ = new FGC.TFC();
			}

			/// <summary>
			/// Negative frame numbers are clamped to 0. Unlike the single-argument constructor,
			/// this one does not assign XJ.
			/// </summary>
			public XFC(YDB stream, int frame)
			{
				this.ER();
				this.EH = stream;
				if (frame < 0)
				{
					frame = 0;
				}
				this.CR.S = frame;
			}

			private byte BQ(byte[] bits, int index)
			{
				// Example: index 11 reads byte 1 with shift 3.
				byte value = bits[index / 8];
				int shift = index - index / 8 * 8;
				// The mask starts at VN and moves right once per step of the shift, so bit 0 of a
				// row is the highest-order bit the mask allows. The result is the masked bit
				// reduced to 0 or 1.
				byte mask = FGC.VN;
				for (int i = 0; i < shift; i++)
				{
					mask = (byte)(mask >> 1);
				}
				return (byte)((value & mask) != 0 ? 1 : 0);
			}

			/// <summary>
			/// Rows are packed at one bit per pixel, so a row takes (D+7)/8 bytes and frame S
			/// starts at J + C*rowBytes*S. With D = 10, C = 4 and S = 2, that is 2 bytes per row
			/// and offset J + 16. An early end of stream gives a warning and leaves the rest of the
			/// page unfilled. The stream is always sought back to 0.
			/// </summary>
			private void CQ(ImGearRasterPage page, NFC.MFC options)
			{
				YDB stream = this.EH;
				int rowBytes = (this.CR.D + 7) / 8;
				stream.OB((long)this.CR.J + (long)(this.CR.C * rowBytes * this.CR.S), UDB.A);
				byte[] buffer = new byte[rowBytes];
				try
				{
					for (int row = 0; row < this.CR.C; row++)
					{
						ImGearArrayRef raster = ((ImGearPage)page).DIB.GetRaster(row);
						byte[] content = (byte[])raster.Content;
						stream.MB(buffer, 0, rowBytes);
						for (int column = 0; column < this.CR.D; column++)
						{
							for (int channel = 0; channel < 3; channel++)
							{
								// Each column fills three consecutive destination bytes, and each
								// byte takes the column's bit from the packed row. The
								// raster row therefore needs at least D*3 bytes.
								int index = column * 3 + channel;
								content[raster.Offset + index] = this.BQ(buffer, column);
							}
						}
					}
				}
				catch (EndOfStreamException ex)
				{
					ImGearWarning.D(ImGearErrorCodes.Fail, THC.B(245424));
					if (FGC.EO)
					{
						string message = ex.Message;
						FGC.MOB(message, THC.B(245511));
					}
				}
				finally
				{
					stream.OB(0L, UDB.A);
				}
			}

			/// <summary>
			/// Each row is D bytes copied straight into the raster at its offset, and frame S
			/// starts at J + C*D*S. End-of-stream and seek-back handling match CQ.
			/// </summary>
			private void DQ(ImGearRasterPage page, NFC.MFC options)
			{
				YDB stream = this.EH;
				long position = stream.OB((long)this.CR.J + (long)(this.CR.C * this.CR.D * this.CR.S), UDB.A);
				try
				{
					for (int row = 0; row < this.CR.C; row++)
					{
						ImGearArrayRef raster = ((ImGearPage)page).DIB.GetRaster(row);
						stream.MB((byte[])raster.Content, raster.Offset, this.CR.D);
					}
				}
				catch (EndOfStreamException ex)
				{
					ImGearWarning.D(ImGearErrorCodes.Fail, THC.B(245424));
					if (FGC.EO)
					{
						string message = ex.Message;
						FGC.MOB(message, THC.B(245511));
					}
				}
				finally
				{
					stream.OB(0L, UDB.A);
				}
			}

			/// <summary>
			/// Shift binds looser than +, so this is ((24576 + group) &lt;&lt; 16) + element. Group
			/// 2 with element 0x10 gives 0x60020010.
			/// </summary>
			private int EQ(int group, int element)
			{
				return (24576 + group << 16) + element;
			}

			/// <summary>
			/// Bits are numbered from the low end of each word: bit 35 is bit 3 of word 2. Any
			/// value other than 1 clears the bit.
			/// </summary>
			private void FQ(ushort[] words, int bit, int value)
			{
				if (value == 1)
				{
					words[bit / 16] |= (ushort)(1 << bit % 16);
					return;
				}
				words[bit / 16] &= (ushort)~(1 << bit % 16);
			}

			/// <summary>
			/// Bit i of the byte goes to planes[i] at the shared position, so planes needs at least
			/// 8 entries. Null planes are skipped. A zero byte writes nothing and leaves existing
			/// bits as they are. The position always advances by one.
			/// </summary>
			private void GQ(byte bits, ushort[][] planes, ref int position)
			{
				if (bits != 0)
				{
					for (int i = 0; i < 8; i++)
					{
						if (planes[i] != null)
						{
							this.FQ(planes[i], position, (int)bits % 2);
						}
						bits = (byte)((int)bits >> 1);
					}
				}
				position++;
			}

			/// <summary>
			/// Checks 16 keys that step by 2 &lt;&lt; 16 and removes only the first child whose
			/// data, read as a ushort, equals group. Returns false when none match.
			/// </summary>
			private bool HQ(ImGearMetadataTree tree, int group)
			{
				for (ushort plane = 0; plane < 16; plane += 1)
				{
					uint key = 1610612994U | (uint)((uint)plane << 17);
					object child = tree.Children.LookUp((int)key);
					if (child != null && (ushort)((ImGearMetadataLeaf)child).Data == group)
					{
						tree.Children.Remove((int)key);
						return true;
					}
				}
				return false;
			}

			private const int WJ = 16;

			public FGC.TFC XJ;

			public FGC.CGC YJ;

			private FGC.UFC ZJ;

			private FGC.VFC AK;

			public FGC.XFC.WFC VD;

			public YDB EH;

			public IY BK;

			public ZZB.WZB CK;

			public NFC.MFC DK;
		}
	}
}
