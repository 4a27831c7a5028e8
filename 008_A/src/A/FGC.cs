/*
 * Reads and writes DICOM images through ImageGear's filter layer. RP opens an XFC reader on a
 * stream, and UP turns that reader into a raster page: JPEG and JPEG 2000 pixel data go to the
 * registered JPEG and JP2 filters, and other pixel data gets a page built from the header values
 * in the reader's CR. On the save side, GQ settles the transfer syntax held in the DICOM options
 * and lists the pixel formats the page may be converted to, while CQ creates the YFC writer. SOB
 * and JP detect DICOM streams, first by a marker at a fixed offset and then by trial parsing. TOB
 * copies a dataset from one stream to another using a reader's stored options.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.DICOM;
namespace A
{
	internal partial class FGC : LY
	{
		protected const int VN = 128;
		protected const int WN = 4;
		protected const string XN = "DICM";
		protected const int YN = 7;
		protected const string ZN = "PAPYRUS";
		protected const int AO = 12;
		protected const uint BO = 1024000000u;
		protected const uint CO = 4294967295u;
		protected const int DO = 4104;
		protected static bool EO;
		protected const int FO = 15;

		public FGC()
		{
			this.IQ();
			this.XQ();
		}

		private static void MOB(string message)
		{
		}

		private static void MOB(object source, string message)
		{
		}

		private static void NOB(object source, string message)
		{
		}

		private static void NOB(string message)
		{
		}

		/// <summary>
		/// Builds JP2 save options for an embedded JPEG 2000 stream. B is true only for
		/// JPEG_2K_LOSSLESS_ONLY, so JPEG_2K leaves lossy coding open. GQ calls this only after ROB
		/// has confirmed that the JP2 filter is registered.
		/// </summary>
		private static BY OOB(ImGearDICOMTransferSyntaxes syntax)
		{
			LY jpeg2000Format = (LY)ImGearFileFormats.Filters.Get(ImGearFormats.JP2);
			HY.GY jpeg2000Options = new HY.GY();
			jpeg2000Options.A = true;
			jpeg2000Options.B = (syntax == ImGearDICOMTransferSyntaxes.JPEG_2K_LOSSLESS_ONLY);
			return ((HY)jpeg2000Format).QP(jpeg2000Options);
		}

		/// <summary>
		/// Copies the shared JPEG option values from ImGearCommonFormats.C into a new PBC.BAC and
		/// stamps the caller's kind into it. E is always false.
		/// </summary>
		private static PBC.BAC CR(PBC.CAC kind)
		{
			ZZB.XZB jpegOptions = ImGearCommonFormats.C();
			PBC.BAC bac = new PBC.BAC();
			bac.B = (int)kind;
			bac.A = jpegOptions.KB;
			bac.D = jpegOptions.LB;
			bac.E = false;
			bac.C = jpegOptions.PB;
			return bac;
		}

		/// <summary>
		/// Reads a 32-bit value stored as two 16-bit halves, high half first. The low half is
		/// masked because a short sign-extends. For example, high 1 and low -1 give (1 &lt;&lt; 16)
		/// | 0xFFFF = 131071. Without the mask the result would be -1.
		/// </summary>
		internal static int POB(YDB stream)
		{
			short high = stream.DC();
			short low = stream.DC();
			return (int)high << 16 | (int)low & 65535;
		}

		/// <summary>
		/// True for JPEG, RLE and JPEG2000 compressions and false for everything else, including
		/// NONE.
		/// </summary>
		private static bool QOB(YGC syntaxInfo)
		{
			ImGearCompressions compression = syntaxInfo.D;
			if (compression == ImGearCompressions.JPEG || compression == ImGearCompressions.RLE || compression == ImGearCompressions.JPEG2000)
			{
				return true;
			}
			return false;
		}

		private bool ROB()
		{
			return ImGearFileFormats.Filters.Contains(ImGearFormats.JP2);
		}

		/// <summary>
		/// Settles dicomOptions.ZC and returns the page as converted by GZ.U into one of the
		/// formats listed here. ZC is both read and rewritten, so the caller's options object holds
		/// the final transfer syntax afterwards.
		/// </summary>
		public override XY GQ(ImGearRasterPage page, BY options, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool flag)
		{
			NFC.MFC dicomOptions = (NFC.MFC)options;
			XY result = null;
			bool convertAllowed = true;
			ImGearColorSpace colorSpace = page.DIB.ColorSpace;
			bool isMono = colorSpace.Value == ImGearColorSpaceIDs.COLOR_MONO;
			// With no explicit compression, the syntax already in the options is kept. Unless GD
			// is set, a syntax outside the listed set raises a PARAMETER error.
			if (compression == ImGearCompressions.NONE)
			{
				if (!dicomOptions.GD)
				{
					switch (dicomOptions.ZC)
					{
					case ImGearDICOMTransferSyntaxes.IMPLICIT_VR_LE:
					case ImGearDICOMTransferSyntaxes.EXPLICIT_VR_LE:
					case ImGearDICOMTransferSyntaxes.EXPLICIT_VR_BE:
					case ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1:
					case ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_2_4:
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
					case ImGearDICOMTransferSyntaxes.JPEG_2K_LOSSLESS_ONLY:
					case ImGearDICOMTransferSyntaxes.JPEG_2K:
					case ImGearDICOMTransferSyntaxes.RLE:
					case ImGearDICOMTransferSyntaxes.DEFAULT:
					case ImGearDICOMTransferSyntaxes.JPEG_LOSSY:
					case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS:
						break;
					default:
						ImGearException.ThrowError(ImGearErrorCodes.PARAMETER, string.Format(CultureInfo.InvariantCulture, THC.B(196224), new object[]
						{
							dicomOptions.ZC.ToString(CultureInfo.InvariantCulture)
						}));
						break;
					}
				}
			}
			else if (compression != ImGearCompressions.JPEG)
			{
				if (compression != ImGearCompressions.JPEG2000)
				{
					if (compression != ImGearCompressions.UNCOMPRESSED)
					{
						if (compression == ImGearCompressions.RLE)
						{
							dicomOptions.ZC = ImGearDICOMTransferSyntaxes.RLE;
						}
					}
					else
					{
						dicomOptions.ZC = ImGearDICOMTransferSyntaxes.IMPLICIT_VR_LE;
					}
				}
				else
				{
					dicomOptions.ZC = ImGearDICOMTransferSyntaxes.JPEG_2K;
				}
			}
			else
			{
				dicomOptions.ZC = ImGearDICOMTransferSyntaxes.JPEG_LOSSY;
			}
			// Each EZ names a colour space and bit depth that the page may be saved in. Which
			// entries are listed depends on the syntax chosen above.
			ArrayList formats = new ArrayList();
			ImGearDICOMTransferSyntaxes syntax = dicomOptions.ZC;
			if (syntax != ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1)
			{
				if (syntax != ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_2_4 && syntax != ImGearDICOMTransferSyntaxes.JPEG_LOSSY)
				{
					if (syntax != ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_PR_14 && syntax != ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS)
					{
						if (syntax != ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_FIRSTORDER_PR_14)
						{
							// JPEG 2000 gets entries only when the JP2 filter is present and OOB
							// returns options. Otherwise formats stays empty when it reaches GZ.U.
							if (syntax == ImGearDICOMTransferSyntaxes.JPEG_2K_LOSSLESS_ONLY || syntax == ImGearDICOMTransferSyntaxes.JPEG_2K)
							{
								if (this.ROB())
								{
									BY jpeg2000Options = FGC.OOB(dicomOptions.ZC);
									if (jpeg2000Options != null)
									{
										formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_MONO, 8, 0, null));
										formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_RGB, 8, 0, null));
										for (int i = 9; i <= 16; i++)
										{
											formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_MONO, i, 0, null));
										}
									}
								}
							}
							else if (syntax == ImGearDICOMTransferSyntaxes.RLE)
							{
								ImGearColorSpaceIDs rleColorSpace = ImGearColorSpaceIDs.COLOR_RGB;
								formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_MONO, 8, 0, null));
								formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_ONE_BIT, 8, 0, null));
								// With plane-by-plane planar configuration, the third entry uses
								// the page's own colour space instead of RGB.
								if (dicomOptions.CD == ImGearDICOMPlanarConfigurations.PLANE_BY_PLANE && page.DIB != null)
								{
									colorSpace = page.DIB.ColorSpace;
									rleColorSpace = colorSpace.Value;
								}
								formats.Add(new EZ(rleColorSpace, 8, 0, null));
								for (int j = 9; j <= 16; j++)
								{
									formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_MONO, j, 0, null));
								}
							}
							else
							{
								formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_MONO, 8, 0, null));
								for (int k = 9; k <= 32; k++)
								{
									formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_MONO, k, 0, null));
								}
								formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_ONE_BIT, 8, 0, null));
								formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_RGB, 8, 0, null));
							}
						}
						else
						{
							formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_RGB, 8, 0, null));
							formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_MONO, 8, 0, null));
							formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_ONE_BIT, 8, 0, null));
							for (int l = 9; l <= 16; l++)
							{
								formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_MONO, l, 0, null));
							}
						}
					}
					else
					{
						formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_RGB, 8, 0, null));
						formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_MONO, 8, 0, null));
						formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_ONE_BIT, 8, 0, null));
						for (int m = 9; m <= 16; m++)
						{
							formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_MONO, m, 0, null));
						}
					}
				}
				else
				{
					formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_RGB, 8, 0, null));
					formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_MONO, 8, 0, null));
					// Extended and lossy JPEG stop mono at AO (12) bits, so a 16-bit mono page
					// must be converted to one of the listed depths.
					for (int n = 9; n <= FGC.AO; n++)
					{
						formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_MONO, n, 0, null));
					}
					// Signed pixels, or a metadata subtree holding either of the two looked-up
					// nodes, turn off conversion for the mono entries through colorOptions.A.
					if (page.DIB.Signed)
					{
						convertAllowed = false;
					}
					else if (page.Metadata.Child != null)
					{
						ImGearMetadataTree imGearMetadataTree = page.Metadata.Child as ImGearMetadataTree;
						if (imGearMetadataTree != null)
						{
							ImGearMetadataTree imGearMetadataTree2 = imGearMetadataTree.Children.LookUp(7) as ImGearMetadataTree;
							if (imGearMetadataTree2 != null && (imGearMetadataTree2.Children.LookUp(2633728) != null || imGearMetadataTree2.Children.LookUp(2633744) != null))
							{
								convertAllowed = false;
							}
						}
					}
				}
			}
			else
			{
				formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_RGB, 8, 0, null));
				formats.Add(new EZ(ImGearColorSpaceIDs.COLOR_MONO, 8, 0, null));
			}
			// Only mono entries receive colorOptions, so these flags never affect the RGB or
			// one-bit entries.
			BZ colorOptions = new BZ();
			colorOptions.A = convertAllowed;
			colorOptions.B = isMono;
			foreach (object item in formats)
			{
				EZ entry = (EZ)item;
				if (entry.B.Value == ImGearColorSpaceIDs.COLOR_MONO)
				{
					entry.F = colorOptions;
				}
			}
			result = GZ.U(page, formats, saveOptions, flag);
			// Adjusts the syntax to the depth GZ.U produced. For example, JPEG_LOSSY with
			// result.C[0] = 12 becomes JPEG_EXTENDED_PR_2_4, and JPEG_EXTENDED_PR_2_4 with 8
			// becomes JPEG_BASELINE_PR_1. Every other syntax is left as it is.
			if (dicomOptions.ZC == ImGearDICOMTransferSyntaxes.JPEG_LOSSY && result.C[0] > 8)
			{
				dicomOptions.ZC = ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_2_4;
			}
			else if (dicomOptions.ZC == ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_2_4 && result.C[0] <= 8)
			{
				dicomOptions.ZC = ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1;
			}
			return result;
		}

		/// <summary>
		/// Sums the array, and an empty array gives 0.
		/// </summary>
		private static int AW(int[] values)
		{
			int sum = 0;
			for (int i = 0; i < values.Length; i++)
			{
				sum += values[i];
			}
			return sum;
		}

		/// <summary>
		/// Builds the page for the reader's current image. Compressed syntaxes are decoded through
		/// the JP2 or JPEG filter, and every other case creates a page from CR's width (D), height
		/// (C), colour space and channel depths. When CR.A is 0, the switch is skipped and the page
		/// gets colour space UNKNOWN with a single depth of 0.
		/// </summary>
		public override ImGearRasterPage UP(IY reader)
		{
			FGC.XFC dicomReader = (FGC.XFC)reader;
			int[] channelDepths = new int[1];
			ImGearColorSpace colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.UNKNOWN);
			ImGearRasterPage imGearRasterPage = null;
			bool decoded = false;
			if (dicomReader.CR.A != 0)
			{
				switch (dicomReader.XJ.C)
				{
				case ImGearDICOMTransferSyntaxes.JPEG_2K_LOSSLESS_ONLY:
				case ImGearDICOMTransferSyntaxes.JPEG_2K:
				{
					// The embedded decoder may change the shared byte order, so it is saved here
					// and restored after RP opens the embedded stream.
					DBB byteOrder = dicomReader.EH.BC;
					YDB pixelStream = dicomReader.TQ();
					LY jpeg2000Format = (LY)ImGearFileFormats.Filters.Get(ImGearFormats.JP2);
					if (jpeg2000Format != null)
					{
						BY jpeg2000Options = ((HY)jpeg2000Format).PP();
						dicomReader.BK = jpeg2000Format.RP(pixelStream, dicomReader.CR.S, false, jpeg2000Options);
						dicomReader.EH.BC = byteOrder;
						imGearRasterPage = jpeg2000Format.UP(dicomReader.BK);
					}
					else
					{
						ImGearException.ThrowError(ImGearErrorCodes.CANT_LOAD_EMBEDDED_JPEG2000, THC.B(245667));
					}
					// Without the filter an error is raised, so the page is never left null.
					decoded = true;
					break;
				}
				case ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1:
				case ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_2_4:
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
				case ImGearDICOMTransferSyntaxes.JPEG_LOSSY:
				case ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS:
				{
					DBB byteOrder = dicomReader.EH.BC;
					YDB pixelStream = dicomReader.TQ();
					ZZB jpegFormat = ImGearCommonFormats.B();
					ZZB.XZB jpegOptions = ImGearCommonFormats.C();
					if (jpegFormat != null)
					{
						dicomReader.CK = (ZZB.WZB)((LY)jpegFormat).RP(pixelStream, dicomReader.CR.S, false, (BY)jpegOptions);
						dicomReader.EH.BC = byteOrder;
						imGearRasterPage = ((LY)jpegFormat).UP(dicomReader.CK);
						// A palette-colour image that the JPEG filter decodes as mono is moved to
						// a one-bit palette page of the same size and depths, keeping the colour
						// profile, metadata and resolution.
						if (dicomReader.CR.B == ImGearDICOMPhotoInterpretations.PALETTE_COLOR && imGearRasterPage.DIB.ColorSpace.Value == ImGearColorSpaceIDs.COLOR_MONO)
						{
							ImGearRasterPage paletteRasterPage = new ImGearRasterPage(imGearRasterPage.DIB.Width, imGearRasterPage.DIB.Height, new ImGearColorSpace(ImGearColorSpaceIDs.COLOR_ONE_BIT), imGearRasterPage.DIB.ChannelDepths, false);
							paletteRasterPage.ColorProfile = imGearRasterPage.ColorProfile;
							if (imGearRasterPage.Metadata != null)
							{
								paletteRasterPage.Metadata.Child = imGearRasterPage.Metadata.Child.Clone();
							}
							paletteRasterPage.DIB.ImageResolution = imGearRasterPage.DIB.ImageResolution;
							imGearRasterPage = paletteRasterPage;
						}
					}
					decoded = true;
					break;
				}
				default:
					switch (dicomReader.CR.A)
					{
					// For one sample per pixel, the choice follows bit depth F. A depth of 32
					// gives mono 32, 1 gives RGB with depth 1, depths above 8 give three channels
					// for palette colour or mono at depth F, and anything else is stored at 8
					// bits.
					case 1:
						if (dicomReader.CR.F == 32)
						{
							colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.COLOR_MONO);
							channelDepths = new int[]
							{
								32
							};
						}
						else if (dicomReader.CR.F == 1)
						{
							colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.COLOR_RGB);
							channelDepths = new int[]
							{
								1
							};
						}
						else if (dicomReader.CR.F > 8)
						{
							if (dicomReader.CR.B == ImGearDICOMPhotoInterpretations.PALETTE_COLOR)
							{
								channelDepths = new int[3];
								UAB.O(channelDepths, dicomReader.CR.F);
								colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.COLOR_RGB);
							}
							else
							{
								colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.COLOR_MONO);
								channelDepths = new int[]
								{
									dicomReader.CR.F
								};
							}
						}
						else
						{
							// Palette colour needs all of T, U and V to be non-null before the
							// page becomes one-bit palette. Otherwise it falls back to mono.
							if (dicomReader.CR.B == ImGearDICOMPhotoInterpretations.PALETTE_COLOR && dicomReader.CR.T != null && dicomReader.CR.U != null && dicomReader.CR.V != null)
							{
								colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.COLOR_ONE_BIT);
							}
							else
							{
								colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.COLOR_MONO);
							}
							channelDepths = new int[]
							{
								8
							};
						}
						break;
					// Three samples per pixel give RGB only for the RGB photometric
					// interpretation. Every other interpretation is treated as YUV422, all at 8
					// bits per channel.
					case 3:
						if (dicomReader.CR.B == ImGearDICOMPhotoInterpretations.RGB)
						{
							colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.COLOR_RGB);
						}
						else
						{
							colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.COLOR_YUV422);
						}
						channelDepths = new int[]
						{
							8,
							8,
							8
						};
						break;
					}
					break;
				}
			}
			if (!decoded)
			{
				imGearRasterPage = new ImGearRasterPage(dicomReader.CR.D, dicomReader.CR.C, colorSpace, channelDepths, false);
			}
			imGearRasterPage.DIB.ImageResolution = dicomReader.CR.BB();
			if (dicomReader.CR.H == ImGearDICOMPixelRepresenations.COMPLEMENT_2S)
			{
				imGearRasterPage.DIB.Signed = true;
			}
			// AL is set by RP only when metadata loading was requested, so the page's metadata
			// child comes from whatever AL holds.
			imGearRasterPage.Metadata.Child = dicomReader.AL;
			// Only mono pages get DICOM display settings, and these are read from the metadata
			// attached just above.
			if (imGearRasterPage.DIB.ColorSpace.Value == ImGearColorSpaceIDs.COLOR_MONO)
			{
				ImGearDICOMDisplaySettings imGearDICOMDisplaySettings = new ImGearDICOMDisplaySettings();
				imGearDICOMDisplaySettings.UpdateFromMetadata(imGearRasterPage.Metadata);
				imGearRasterPage.DICOMDisplaySettings = imGearDICOMDisplaySettings;
			}
			return imGearRasterPage;
		}

		/// <summary>
		/// Creates the writer over the stream. Q runs only when initialize is true, and X always
		/// receives the options, which are null if they are not NFC.MFC.
		/// </summary>
		public override KY CQ(YDB stream, bool initialize, BY options)
		{
			FGC.YFC writer = new FGC.YFC(stream);
			if (initialize)
			{
				writer.Q();
			}
			writer.X(options as NFC.MFC);
			return writer;
		}

		/// <summary>
		/// Fills info and reports whether the stream looks like DICOM. The marker check always
		/// runs, and then the trial parses run in a fixed order. B enables the implicit
		/// little-endian parse, E enables explicit little-endian, D enables explicit big-endian,
		/// and FC enables all three. The first match wins.
		/// </summary>
		public static bool SOB(YDB stream, FGC.TFC info, NFC.MFC options)
		{
			bool found = false;
			LGC detectMode = options.VF;
			byte[] header = null;
			// A stream too short for the 4 bytes at offset 128 ends the read early. The exception
			// is swallowed, header stays null and the trial parses still run.
			try
			{
				stream.OB(128L, UDB.A);
				header = stream.LC(4);
			}
			catch (EndOfStreamException)
			{
			}
			stream.OB(0L, UDB.A);
			// A match against the THC string marks the file as PART_10. E = true records that the
			// fixed marker was found, unlike the trial parses, which set E = false.
			if (THC.B(196311).CompareTo(LBB.E(4, header, 0)) == 0)
			{
				info.D = ImGearDICOMTransferSyntaxes.PART_10;
				info.E = true;
				found = true;
			}
			if (!found && (detectMode == LGC.B || detectMode == LGC.FC))
			{
				// Each trial rewinds to 0 and sets its own byte order, because a failed parse
				// leaves the stream position and byte order changed. The stream's byte order is
				// not restored here.
				stream.OB(0L, UDB.A);
				stream.BC = DBB.A;
				bool isExplicitTransferSyntax = false;
				// CGC.J parses with the given VR style, the count 3 and options.XC. A success
				// records the syntax that worked and AUTODETECT as the detected kind.
				found = new FGC.CGC(stream, info, null, null).J(isExplicitTransferSyntax, 3, options.XC);
				if (found)
				{
					info.A = RGC.B;
					info.C = ImGearDICOMTransferSyntaxes.IMPLICIT_VR_LE;
					info.D = ImGearDICOMTransferSyntaxes.AUTODETECT;
					info.E = false;
				}
			}
			if (!found && (detectMode == LGC.E || detectMode == LGC.FC))
			{
				stream.OB(0L, UDB.A);
				stream.BC = DBB.A;
				bool isExplicitTransferSyntax = true;
				found = new FGC.CGC(stream, info, null, null).J(isExplicitTransferSyntax, 3, options.XC);
				if (found)
				{
					info.A = RGC.A;
					info.C = ImGearDICOMTransferSyntaxes.EXPLICIT_VR_LE;
					info.D = ImGearDICOMTransferSyntaxes.AUTODETECT;
					info.E = false;
				}
			}
			if (!found && (detectMode == LGC.D || detectMode == LGC.FC))
			{
				stream.OB(0L, UDB.A);
				stream.BC = DBB.B;
				bool isExplicitTransferSyntax = true;
				found = new FGC.CGC(stream, info, null, null).J(isExplicitTransferSyntax, 3, options.XC);
				if (found)
				{
					info.A = RGC.A;
					info.C = ImGearDICOMTransferSyntaxes.EXPLICIT_VR_BE;
					info.D = ImGearDICOMTransferSyntaxes.AUTODETECT;
					info.E = false;
				}
			}
			return found;
		}

		/// <summary>
		/// This overload cannot detect anything and raises NOT_IMPLEMENTED.
		/// </summary>
		public override bool JP(YDB stream)
		{
			ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED);
			return false;
		}

		/// <summary>
		/// Tries detection only when stream.KB(132) holds. SOB fills a fresh TFC rather than info,
		/// so only the true or false result reaches the caller. The stream's byte order is restored
		/// afterwards, but its position is not.
		/// </summary>
		public override bool JP(YDB stream, ref CY info, BY options, ImGearLoadOptions loadOptions)
		{
			bool result = false;
			if (stream.KB(132L))
			{
				DBB byteOrder = stream.BC;
				FGC.TFC detected = new FGC.TFC();
				result = FGC.SOB(stream, detected, options as NFC.MFC);
				stream.BC = byteOrder;
			}
			return result;
		}

		/// <summary>
		/// Copies a dataset from input to output. It needs the reader's stored options (DK) and
		/// raises NOT_IMPLEMENTED without them or without child 7 under node 48.
		/// </summary>
		public void TOB(YDB input, YDB output, ImGearMetadataHead metadata, FGC.XFC reader)
		{
			if (reader.DK == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED, THC.B(196320));
			}
			NFC.MFC options = reader.DK;
			// The metadata is cloned under a new node 48, so the edits made by JPB and DPB never
			// touch the caller's tree.
			ImGearMetadataTree imGearMetadataTree = new ImGearMetadataTree(ImGearMetadataFormats.DICOM, 48);
			imGearMetadataTree.Children.Add(metadata.Child.Clone());
			// The output keeps the transfer syntax the input was read with.
			options.ZC = reader.XJ.C;
			YGC syntaxInfo = VGC.B(options.ZC);
			ImGearMetadataTree imGearMetadataTree2 = imGearMetadataTree.Children.M(ImGearDICOMTagsIDs.FORMAT) as ImGearMetadataTree;
			if (imGearMetadataTree2 != null)
			{
				imGearMetadataTree2 = (imGearMetadataTree2.Children.M(ImGearDICOMTagsIDs.DataSet) as ImGearMetadataTree);
			}
			if (imGearMetadataTree2 != null)
			{
				// JPB runs on the cloned dataset before DPB and XOB, so both of them receive the
				// tree as JPB left it.
				FGC.JPB(imGearMetadataTree2, reader.CR, false);
			}
			ImGearMetadataNode imGearMetadataNode = imGearMetadataTree.Children.LookUp(48);
			// DPB writes the node 48 tree to output only when options.BD is set.
			if (options.BD)
			{
				this.DPB(output, (ImGearMetadataTree)imGearMetadataNode, options);
			}
			imGearMetadataNode = ((ImGearMetadataTree)imGearMetadataNode).Children.LookUp(7);
			if (imGearMetadataNode == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED, THC.B(196367));
				return;
			}
			// EGC joins output, input, the reader's CR and the options, and XOB walks the child 7
			// tree with the syntax info's C.
			FGC.EGC egc = new FGC.EGC(output, input, reader.CR, options);
			this.XOB(egc, (ImGearMetadataTree)imGearMetadataNode, syntaxInfo.C);
		}

		/// <summary>
		/// Creates the reader for one page. DK is assigned before EL runs, and AL is filled from
		/// YJ.H only when loadMetadata is true. UP later attaches AL to the page.
		/// </summary>
		public override IY RP(YDB stream, int pageIndex, bool loadMetadata, BY options)
		{
			FGC.XFC reader = new FGC.XFC(stream, pageIndex);
			reader.DK = (options as NFC.MFC);
			reader.EL();
			if (loadMetadata)
			{
				reader.AL = reader.YJ.H;
			}
			return reader;
		}
	}
}
