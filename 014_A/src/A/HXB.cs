/*
 * Reads and writes PNG images for the ImageGear format layer: JP checks the stream's leading bytes
 * against IL, RP parses the header through OYB.E into a PngLoadState and an optional metadata
 * tree, UP turns that state into an ImGearRasterPage, and TP hands the page's DIB to OYB.F to fill
 * in pixels. Saving runs through EQ, which gets a colour conversion from GQ, builds a CXB context,
 * fills the OYB.LXB flags and text chunks, and calls OYB.G, which pulls rows one at a time through
 * the static OEB callback. The backgroundColor field is shared state: UP sets it from a loaded
 * page's background metadata, and PrepareSaveOptions later copies it into the save options of the
 * same instance.
 */
using ImageGear.Core;
using ImageGear.Formats;

namespace A {
	internal class HXB : LY {
		/// <summary>
		/// Both initializers run here, so G already holds the keys that PP looks up.
		/// </summary>
		public HXB() {
			InitializeFormatInfo();
			InitializeControlParameters();
		}
		private const string KeepAlphaParameter = "KeepAlpha";
		private const string FilterParameter = "Filter";
		private const string InterlacedParameter = "Interlaced";
		private const string StripConfigParameter = "StripConfig";
		private const string BufferSizeParameter = "BufferSize";
		private const string StripCountParameter = "StripCount";
		private const string CompLevelParameter = "CompLevel";
		/// <summary>
		/// Bit flags combined in ReadInfo.A on load and in writeInfo.A on save; each is a distinct
		/// power of two, so they are tested with &amp; and set or cleared with | and &amp; ~.
		/// </summary>
		private const int FlagBackground = 1;
		private const int FlagTransparency = 2;
		private const int FlagAlpha = 4;
		private const int FlagPhysicalSize = 8;
		private const int FlagPalette = 16;
		private const int FlagGray = 32;
		private const int FlagInterlaced = 64;
		/// <summary>
		/// 16-bit red, green and blue of the last loaded page's background, or null; written by UP
		/// and read by PrepareSaveOptions, so a save reuses whatever the most recent UP call on
		/// this instance found.
		/// </summary>
		private ushort[] backgroundColor;
		/// <summary>
		/// One delegate instance, held statically, is handed to OYB.G as the row callback for every
		/// save.
		/// </summary>
		private static readonly OYB.MXB RowCallback = new OYB.MXB(OEB);
		/// <summary>
		/// Signature bytes that JP compares against the start of the stream; the array's length
		/// also sizes JP's read buffer.
		/// </summary>
		public static readonly byte[] IL = new byte[]{137, 80, 78, 71, 13, 10, 26, 10};
		/// <summary>
		/// Returns 1 for any stream and options.
		/// </summary>
		public override int WO(VDB stream, BY options) {
			return 1;
		}
		/// <summary>
		/// Builds options from the current control parameters, looked up by the keys
		/// InitializeControlParameters registered: the true-default flag goes to CB, the filter to
		/// DB and the false-default flag to EB.
		/// </summary>
		public override BY PP() {
			return new HXB.EXB() {CB = (bool)(base.G.GetByName(GFC.B(5563)).Value), DB = (ImGearPngImprovingFilter)(base.G.GetByName(GFC.B(5582)).Value), EB = (bool)(base.G.GetByName(GFC.B(2245)).Value)};
		}
		/// <summary>
		/// Returns false on a short read or at the first byte that differs from IL; true only when
		/// all of its bytes match.
		/// </summary>
		public override bool JP(VDB stream) {
			byte[] header = new byte[IL.Length];
			if (stream.NB(header, 0, IL.Length) != IL.Length) return false;
			for (int index = 0; index < IL.Length; index++) if (header[index] != IL[index]) return false;
			return true;
		}
		public override void IP(VDB source, VDB target, ImGearMetadataHead metadata, int pageNumber) {
			// Only page 0 and PNG-format metadata are accepted; anything else raises an ImGear
			// error.
			if (pageNumber != 0) {
				ImGearException.ThrowError(ImGearErrorCodes.MSGERR_TNSSPTD_BUT_SHDNT_B);
			}
			if (metadata.Format != ImGearMetadataFormats.MDFMT_PNG) {
				ImGearException.ThrowError(ImGearErrorCodes.ERROR_INVALID_ARGUMENT_VALUE, GFC.B(4360));
			}
			// metadata saving not supported at this time
			throw new System.NotImplementedException();
		}
		/// <summary>
		/// Turns the PngLoadState from RP into a raster page: widens channels for alpha when
		/// FlagAlpha is set without FlagTransparency, hands the palette to CL, copies resolution
		/// and metadata, then derives page.Transparency and backgroundColor from the TR and BKGD
		/// leaves.
		/// </summary>
		public override ImGearRasterPage UP(IY loadState) {
			PngLoadState state = (PngLoadState)loadState;
			if ((state.ReadInfo.A & FlagAlpha) != 0) {
				if ((state.ReadInfo.A & FlagTransparency) == 0) {
					if ((state.ReadInfo.A & FlagGray) != 0) {
						(state.DibInfo.C).Value = ImGearColorSpaceIDs.CSID_RGB_ALPHA;
						// Gray with alpha becomes four RGB_ALPHA channels, each given the old
						// total D, after which D is quadrupled; ReadInfo.B is rescaled to B / K *
						// L.
						state.DibInfo.E = new int[]{state.DibInfo.D, state.DibInfo.D, state.DibInfo.D, state.DibInfo.D};
						state.DibInfo.D = state.DibInfo.D * 4;
						state.ReadInfo.B = (int)(state.ReadInfo.B/state.ReadInfo.K*state.ReadInfo.L);
					}
					else if ((state.ReadInfo.A & FlagPalette) == 0) {
						(state.DibInfo.C).Value = ImGearColorSpaceIDs.CSID_RGB_ALPHA;
						state.DibInfo.E = new int[]{state.DibInfo.E[0], state.DibInfo.E[0], state.DibInfo.E[0], state.DibInfo.E[0]};
						// Colour with alpha gets four channels of E[0] bits each and a total one
						// third larger, e.g. 24 / 3 * 4 = 32.
						state.DibInfo.D = state.DibInfo.D/3*4;
						state.ReadInfo.B = (int)(state.ReadInfo.B/state.ReadInfo.K*state.ReadInfo.L);
					}
				}
			}
			ImGearRasterPage page = new ImGearRasterPage(state.DibInfo.A, state.DibInfo.B, state.DibInfo.C, state.DibInfo.E, true);
			// Only palette pages pass their palette on through CL, which the transparency and
			// background lookups below index.
			if ((state.DibInfo.C).Value == ImGearColorSpaceIDs.CSID_PALETTE)
			{
				loadState.CL = state.DibInfo.F;
			}
			page.DIB.ImageResolution = state.DibInfo.G;
			page.Metadata.Child = state.AL;
			// Transparency is set only when FlagAlpha and FlagTransparency are both present and
			// metadata was loaded, because it is read back from AL rather than from ReadInfo.
			if ((state.ReadInfo.A & FlagAlpha) != 0) {
				if ((state.ReadInfo.A & FlagTransparency) != 0) {
					if (state.AL != null)
					{
						ImGearMetadataLeaf transparencyLeaf = state.AL.Children.L(ImGearPNGTagIDs.PNG_TAG_TR);
						if (transparencyLeaf != null)
						{
							if ((state.ReadInfo.A & FlagPalette) != 0)
							{
								if (transparencyLeaf.Data is byte[])
								{
									byte[] alphaValues = (byte[])transparencyLeaf.Data;
									if (state.CL != null)
									{
										if ((state.CL).Length >= alphaValues.Length)
										{
											// RP encodes the transparent palette index as the last
											// position of the alpha array, so CL entry Length - 1
											// gives the transparent colour; if CL is shorter than
											// the array, no transparency is set.
											page.Transparency = new ImGearTransparency(state.CL[alphaValues.Length - 1].Red, state.CL[alphaValues.Length - 1].Green, state.CL[alphaValues.Length - 1].Blue);
										}
									}
								}
							}
							else if ((state.ReadInfo.A & FlagGray) != 0)
							{
								if (transparencyLeaf.Data is ushort)
								{
									// The key is stretched to 8 bits, e.g. gray 3 at 2 bits gives
									// 3 * 255 / 3 = 255.
									byte grayLevel = ScaleToByte((ushort)transparencyLeaf.Data, state.DibInfo.E[0]);
									page.Transparency = new ImGearTransparency(grayLevel, grayLevel, grayLevel);
								}
							}
							else
							{
								if (transparencyLeaf.Data is ushort[])
								{
									ushort[] rgbValues = (ushort[])transparencyLeaf.Data;
									if (rgbValues.Length >= 3)
									{
										// All three components are scaled with the first channel's
										// depth.
										page.Transparency = new ImGearTransparency(ScaleToByte(rgbValues[0], state.DibInfo.E[0]), ScaleToByte(rgbValues[1], state.DibInfo.E[0]), ScaleToByte(rgbValues[2], state.DibInfo.E[0]));
									}
								}
							}
						}
					}
				}
			}
			// Cleared first so that a page without background metadata doesn't inherit the
			// previous page's colour.
			backgroundColor = null;
			if (state.AL != null)
			{
				ImGearMetadataLeaf backgroundLeaf = state.AL.Children.L(ImGearPNGTagIDs.PNG_TAG_BKGD);
				if (backgroundLeaf != null)
				{
					if ((state.ReadInfo.A & FlagPalette) != 0)
					{
						byte[] indexes = backgroundLeaf.Data as byte[];
						if (indexes != null)
						{
							// The palette index is taken as the array length minus one, the same
							// rule used for the transparent index above.
							int paletteIndex = indexes.Length - 1;
							if (state.CL != null)
							{
								if (state.CL.Length > paletteIndex)
								{
									// Multiplying by 257 widens 8-bit entries to 16 bits, e.g. 255
									// becomes 65535.
									backgroundColor = new ushort[]{(ushort)(257 * state.CL[paletteIndex].Red), (ushort)(257 * state.CL[paletteIndex].Green), (ushort)(257 * state.CL[paletteIndex].Blue)};
								}
							}
						}
					}
					else if ((state.ReadInfo.A & FlagGray) != 0)
					{
						if (backgroundLeaf.Data is ushort)
						{
							// At 8 bits the scale is 65535 / 255 = 257, so a stored gray of 128
							// becomes 32896; at 16 bits the scale is 1.
							ushort scale = (ushort)(65535 / ((1 << state.DibInfo.E[0]) - 1));
							ushort grayLevel = (ushort)(((ushort)backgroundLeaf.Data) * scale);
							backgroundColor = new ushort[]{grayLevel, grayLevel, grayLevel};
						}
					}
					else
					{
						ushort[] rgbValues = backgroundLeaf.Data as ushort[];
						if (rgbValues != null && rgbValues.Length >= 3)
						{
							ushort scale = (ushort)(65535 / ((1 << state.DibInfo.E[0]) - 1));
							backgroundColor = new ushort[]{(ushort) (rgbValues[0] * scale), (ushort)(rgbValues[1] * scale), (ushort)(rgbValues[2] * scale)};
						}
					}
				}
			}
			return page;
		}
		/// <summary>
		/// Reads the header through OYB.E and fills DibInfo with the size, colour space,
		/// per-channel depths, palette and resolution; when loadMetadata is set it also builds AL
		/// with header, physical-size, transparency, background and text entries.
		/// </summary>
		public override IY RP(VDB stream, int pageIndex, bool loadMetadata, BY options, CY progress, ImGearLoadOptions loadOptions) {
			EXB pngOptions = (options as EXB);
			// Alpha is kept when options is absent or isn't an EXB; only an EXB with CB false
			// drops it.
			bool keepAlpha = pngOptions == null || pngOptions.CB;
			PngLoadState state = new PngLoadState();
			if (loadMetadata) {
				state.AL = new ImGearMetadataTree(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearMetadataFormats.MDFMT_PNG);
			}
			state.DibInfo = new OYB.IXB();
			// Buffer that OYB.E fills with palette entries; 272 slots cover the 256-entry loop
			// that an 8-bit depth runs below.
			OYB.WXB[] palette = new OYB.WXB[272];
			using (OYB.NYB chunks = new OYB.NYB())
			{
				OYB.KXB readInfo;
				// chunks collects the extra chunks OYB.E finds; it is disposed when this block
				// ends, so text metadata has to be copied out inside it.
				OYB.VXB header = OYB.E(stream, palette, chunks, out readInfo);
				try
				{
					state.ReadInfo = readInfo;
					state.DibInfo.A = header.B;
					(state.DibInfo.B) = header.C;
					state.DibInfo.D = header.E;
					// The default resolution is 0/1 by 0/1 with no unit; it is replaced only when
					// a physical-size chunk is present.
					state.DibInfo.G = new ImGearResolution(0, 1, 0, 1, ImGearResolutionUnits.RESUNIT_NONE);
					if ((readInfo.A & FlagPalette) != 0) {
						state.DibInfo.C = new ImGearColorSpace(ImGearColorSpaceIDs.CSID_PALETTE);
						// The palette holds 2^depth entries, e.g. 256 at 8 bits; a 4-bit image
						// with header.J at most 4 is cut to 4 entries.
						int paletteSize = 1 << header.E;
						if (header.E == 4 && header.J <= 4) {
							paletteSize = 4;
						}
						state.DibInfo.F = new ImGearRGBQuad[paletteSize];
						for (int index = 0; index < paletteSize; index++) {
							OYB.WXB entry = palette[index];
							state.DibInfo.F[index] = new ImGearRGBQuad(entry.C, entry.B, entry.A);
						}
						if (header.E > 8) {
							ImGearException.ThrowError(ImGearErrorCodes.ERROR_MATH_16_BIT_NOT_SUPPORTED);
						}
						state.DibInfo.E = new int[]{header.E};
					}
					else if ((readInfo.A & FlagGray) != 0) {
						state.DibInfo.C = new ImGearColorSpace(ImGearColorSpaceIDs.CSID_BILEVEL);
						state.DibInfo.E = new int[]{header.E};
					}
					else {
						state.DibInfo.C = new ImGearColorSpace(ImGearColorSpaceIDs.CSID_RGB);
						// Colour must total 24 or 48 bits and is split evenly, e.g. 48 gives three
						// 16-bit channels; header.E is then rewritten to the per-channel depth, so
						// the bit-depth metadata below reports 16 rather than 48.
						if (header.E != 24 && header.E != 48) {
							ImGearException.ThrowError(ImGearErrorCodes.ERROR_MATH_16_BIT_NOT_SUPPORTED);
						}
						int channelBits = header.E/3;
						state.DibInfo.E = new int[]{channelBits, channelBits, channelBits};
						header.E = (short)channelBits;
					}
					// Replaces the depth copied from header.E with the one DBB.N derives from the
					// channel depths chosen above.
					state.DibInfo.D = DBB.N(state.DibInfo.E);
					if (state.AL != null) {
						ImGearMetadataTree headerTree = new ImGearMetadataTree(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_IHDR);
						headerTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_WIDTH, header.B, ImGearNativeDataTypes.NTDT_UINT32, true));
						headerTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_HEIGHT, header.C, ImGearNativeDataTypes.NTDT_UINT32, true));
						// Reports depth 2 in the same 4-bit, header.J ≤ 4 case that cut the
						// palette to 4 entries; otherwise header.E.
						headerTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_BIT_DEPTH, (byte)((header.E != 4 || header.J > 4) ? header.E : 2), ImGearNativeDataTypes.NTDT_UINT8, true));
						// PNG colour type codes: 3 palette, 4 gray with alpha, 6 colour with
						// alpha, 0 gray, 2 colour; alpha counts only when FlagTransparency is
						// clear.
						byte colorType = 0;
						if ((readInfo.A & FlagPalette) != 0) {
							colorType = 3;
						}
						else if ((readInfo.A & FlagAlpha) != 0 && (readInfo.A & FlagTransparency) == 0) {
							if ((readInfo.A & FlagGray) != 0) {
								colorType = 4;
							}
							else {
								colorType = 6;
							}
						}
						else if ((readInfo.A & FlagGray) != 0) {
							colorType = 0;
						}
						else {
							colorType = 2;
						}
						headerTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_COLOR_TYPE, colorType, ImGearNativeDataTypes.NTDT_UINT8, true));
						headerTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_COMPRESSION, (byte)0, ImGearNativeDataTypes.NTDT_UINT8, true));
						headerTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_FILTER, readInfo.C, ImGearNativeDataTypes.NTDT_UINT8, true));
						byte interlace = (readInfo.A & FlagInterlaced) != 0 ? (byte)1 : (byte)0;
						headerTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_INTERLACE, interlace, ImGearNativeDataTypes.NTDT_UINT8, true));
						state.AL.Children.Add(headerTree);
						if ((readInfo.A & FlagPhysicalSize) != 0) {
							ImGearMetadataTree physTree = new ImGearMetadataTree(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_PHYS);
							physTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_PHYSX, (uint)readInfo.E, ImGearNativeDataTypes.NTDT_UINT32, false));
							physTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_PHYSY, (uint)readInfo.F, ImGearNativeDataTypes.NTDT_UINT32, false));
							physTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_PHYSU, readInfo.D, ImGearNativeDataTypes.NTDT_UINT8, false));
							state.AL.Children.Add(physTree);
							// A unit value of 1 means per metre in PNG terms, so the values are
							// divided by 100 to give centimetre units.
							state.DibInfo.G = new ImGearResolution(readInfo.E, readInfo.D == 1 ? 100 : 1, readInfo.F, readInfo.D == 1 ? 100 : 1, readInfo.D == 1 ? ImGearResolutionUnits.RESUNIT_CENTIMETER : ImGearResolutionUnits.RESUNIT_NONE);
						}
						if ((readInfo.A & FlagTransparency) != 0) {
							if ((readInfo.A & FlagPalette) != 0) {
								// Palette transparency becomes an alpha array of J + 1 bytes, 255
								// everywhere except 0 at index J, e.g. J = 2 gives {255, 255, 0};
								// UP recovers J as the length minus one.
								byte[] alphaValues = new byte[readInfo.J + 1];
								for (int index = 0; index < readInfo.J; index++) {
									alphaValues[index] = 255;
								}
								alphaValues[readInfo.J] = 0;
								state.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_TR, alphaValues, ImGearNativeDataTypes.NTDT_UINT8_ARRAY, true));
							}
							else if ((readInfo.A & FlagGray) != 0) {
								state.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_TR, ScaleToBitDepth(readInfo.I.B, header.E), ImGearNativeDataTypes.NTDT_UINT16, true));
							}
							else {
								// The colour key is scaled to E[0] bits in the order I.C, I.B,
								// I.A, e.g. 0xFF00 at 8 bits becomes 255.
								ushort[] transparentColor = new ushort[]{ScaleToBitDepth(readInfo.I.C, state.DibInfo.E[0]), ScaleToBitDepth(readInfo.I.B, state.DibInfo.E[0]), ScaleToBitDepth(readInfo.I.A, state.DibInfo.E[0])};
								state.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_TR, transparentColor, ImGearNativeDataTypes.NTDT_UINT8_ARRAY, true));
							}
						}
						// Background is stored as index H for palette images, as one scaled value
						// for gray, and as three values each scaled to its own channel depth for
						// colour.
						if ((readInfo.A & FlagBackground) != 0) {
							if ((readInfo.A & FlagPalette) != 0) {
								state.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_BKGD, (byte)readInfo.H, ImGearNativeDataTypes.NTDT_UINT8, false));
							}
							else if ((readInfo.A & FlagGray) != 0) {
								state.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_BKGD, ScaleToBitDepth(readInfo.G.B, header.E), ImGearNativeDataTypes.NTDT_UINT16, false));
							}
							else {
								state.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_BKGD, new ushort[]{ScaleToBitDepth(readInfo.G.C, state.DibInfo.E[0]), ScaleToBitDepth(readInfo.G.B, state.DibInfo.E[1]), ScaleToBitDepth(readInfo.G.A, state.DibInfo.E[2])}, ImGearNativeDataTypes.NTDT_UINT16, false));
							}
						}
						// Each text chunk becomes a TEXT tree holding keyword M and text I, the
						// shape AddTextChunks reads back when saving.
						foreach (OYB.NYB.LYB chunk in chunks) {
							OYB.NYB.KYB textChunk = chunk as OYB.NYB.KYB;
							if (textChunk != null) {
								ImGearMetadataTree textTree = new ImGearMetadataTree(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_TEXT);
								textTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_TEXT_KEYWORD, textChunk.M, ImGearNativeDataTypes.NTDT_STRING, false));
								textTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.MDFMT_PNG, (int)ImGearPNGTagIDs.PNG_TAG_TEXT_TEXT, textChunk.I, ImGearNativeDataTypes.NTDT_STRING, false));
								state.AL.Children.Add(textTree);
							}
						}
					}
				}
				catch (System.Exception) {
					// On any failure while state is filled, readInfo goes to OYB.K and the
					// original exception is rethrown with its stack trace intact.
					OYB.K(ref readInfo);
					throw;
				}
			}
			// Alpha is dropped only after the metadata is built, so the colour-type leaf still
			// reflects the file, while UP, which reads ReadInfo.A, skips both the alpha widening
			// and the transparency.
			if (!keepAlpha) {
				state.ReadInfo.A = state.ReadInfo.A & ~FlagAlpha;
			}
			return state;
		}
		/// <summary>
		/// Same as the full overload, with no progress or load options.
		/// </summary>
		public override IY RP(VDB stream, int pageIndex, bool loadMetadata, BY options) {
			return RP(stream, pageIndex, loadMetadata, options, null, null);
		}
		/// <summary>
		/// Expects the PngLoadState from RP (any other IY fails the cast) and a page sized from it;
		/// it sets ReadInfo.M and N, then OYB.F reads the pixels into page.DIB.
		/// </summary>
		public override void TP(ImGearRasterPage page, VDB stream, IY loadState) {
			PngLoadState state = (PngLoadState)loadState;
			state.ReadInfo.M = GFC.B(4538);
			if (System.IntPtr.Size == 8) {
				state.ReadInfo.N = 1064539037;
			}
			else {
				state.ReadInfo.N = 53244164;
			}
			// ReadInfo is a field, not a property, which lets it be passed by ref so that changes
			// made by OYB.F stay in the state.
			OYB.F(stream, page.DIB, ref state.ReadInfo);
		}
		/// <summary>
		/// options is cast directly to EXB. PrepareHeader has to run before FillWriteInfo because
		/// it picks context.D, and PrepareSaveOptions has to run before it as well because it
		/// decides FB and GB and fills HB and IB.
		/// </summary>
		public override void EQ(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY options) {
			EXB pngOptions = (EXB)options;
			using (XY conversion = base.GQ(page, options, compression, saveOptions))
			{
				// A null conversion means the page can't be mapped onto any supported layout, and
				// this raises an ImGear error.
				if (conversion == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.ERROR_INVALID_PAGE_FOR_FORMAT, GFC.B(1434), (int)ImGearFormats.IMG_PNG, (int)compression);
				}
				using (OYB.NYB chunks = new OYB.NYB())
				{
					CXB context = new CXB();
					context.A = page;
					context.B = conversion;
					context.D = GXB.A;
					context.F = 0;
					context.C = new OYB.VXB();
					this.PrepareHeader(context);
					this.PrepareSaveOptions(page, pngOptions);
					OYB.LXB writeInfo = new OYB.LXB();
					this.FillWriteInfo(page, pngOptions, context.D, ref writeInfo);
					this.AddTextChunks(page, chunks);
					this.WriteImage(stream, chunks, context, ref writeInfo);
				}
			}
		}
		/// <summary>
		/// Lists thirteen colour space and depth pairs and asks GZ.U for a conversion of the page
		/// into one of them, passing strict on the request.
		/// </summary>
		public override XY GQ(ImGearRasterPage page, BY options, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool strict) {
			System.Collections.ArrayList supported = new System.Collections.ArrayList();
			supported.Add(new EZ(ImGearColorSpaceIDs.CSID_BILEVEL, 1, 0, null));
			supported.Add(new EZ(ImGearColorSpaceIDs.CSID_BILEVEL, 4, 0, null));
			supported.Add(new EZ(ImGearColorSpaceIDs.CSID_BILEVEL, 8, 0, null));
			supported.Add(new EZ(ImGearColorSpaceIDs.CSID_BILEVEL, 16, 0, null));
			supported.Add(new EZ(ImGearColorSpaceIDs.CSID_RGB, 8, 0, null));
			supported.Add(new EZ(ImGearColorSpaceIDs.CSID_RGB, 16, 0, null));
			supported.Add(new EZ(ImGearColorSpaceIDs.CSID_PALETTE, 1, 0, null));
			supported.Add(new EZ(ImGearColorSpaceIDs.CSID_PALETTE, 4, 0, null));
			supported.Add(new EZ(ImGearColorSpaceIDs.CSID_PALETTE, 8, 0, null));
			supported.Add(new EZ(ImGearColorSpaceIDs.CSID_GRAY_ALPHA, 8, 0, null));
			supported.Add(new EZ(ImGearColorSpaceIDs.CSID_GRAY_ALPHA, 16, 0, null));
			supported.Add(new EZ(ImGearColorSpaceIDs.CSID_RGB_ALPHA, 8, 0, null));
			supported.Add(new EZ(ImGearColorSpaceIDs.CSID_RGB_ALPHA, 16, 0, null));
			XY.WY request = new XY.WY(saveOptions);
			request.A = strict;
			request.C = supported;
			XY conversion = GZ.U(page, request);
			// Only in strict mode is a palette result without a palette array rejected with an
			// error instead of being returned.
			if (strict && conversion != null) {
				if (conversion.A.Value == ImGearColorSpaceIDs.CSID_PALETTE && conversion.B.B == null) {
					ImGearException.ThrowError(ImGearErrorCodes.WARING_INVALID_ARGUMENT_VALUE, GFC.B(3274));
				}
			}
			return conversion;
		}
		/// <summary>
		/// Fills the OYB.VXB header from the DIB and conversion, picks the GXB row format from the
		/// colour space and first-channel depth, and sizes the reusable row buffer. E is the sum of
		/// the channel depths, e.g. 32 for 8-bit RGB_ALPHA; any other colour space raises an error.
		/// </summary>
		private void PrepareHeader(CXB context) {
			ImGearDIB dib = context.A.DIB;
			context.C.A = 40;
			context.C.B = (dib.Width);
			context.C.C = (dib.Height);
			context.C.D = 1;
			switch ((context.B.A).Value) {
				case ImGearColorSpaceIDs.CSID_BILEVEL:
					context.C.E = (short)(context.B.C[0]);
					// Gray up to 8 bits uses the plain copy format C; 16-bit gray needs the
					// byte-swapping format D.
					context.D = (context.C.E <= 8 ? GXB.C : GXB.D);
					break;
				case ImGearColorSpaceIDs.CSID_GRAY_ALPHA:
					context.C.E = (short)(context.B.C[0] + context.B.C[1]);
					context.D = (context.B.C[0] <= 8 ? GXB.J : GXB.K);
					break;
				case ImGearColorSpaceIDs.CSID_PALETTE:
					context.C.E = (short)(context.B.C[0]);
					context.D = GXB.B;
					break;
				case ImGearColorSpaceIDs.CSID_RGB:
					context.C.E = (short)(context.B.C[0] + context.B.C[1] + context.B.C[2]);
					context.D = (context.B.C[0] <= 8 ? GXB.E : GXB.F);
					break;
				case ImGearColorSpaceIDs.CSID_RGB_ALPHA:
					context.C.E = (short)(context.B.C[0] + context.B.C[1] + context.B.C[2] + context.B.C[3]);
					context.D = (context.B.C[0] <= 8 ? GXB.L : GXB.M);
					break;
				default:
					context.D = GXB.A;
					ImGearException.ThrowError(ImGearErrorCodes.ERROR_INVALID_PAGE_FOR_FORMAT, GFC.B(5595), 0, 0);
					break;
			}
			// F holds the first channel's depth, which FillRowBuffer uses to choose the 1-, 4- or
			// 8-bit copy for palette and gray rows.
			context.F = (context.B.C[0]);
			// Bits per row are rounded up to a multiple of 32 and turned into bytes: width 10 at
			// 24 bits gives 271 >> 3 = 33, masked down to 32. G is the height times that.
			int rowSize = ((context.C.B * context.C.E + 31) >> 3) & (~3);
			context.E = new byte[rowSize];
			context.C.G = (context.C.C * rowSize);
		}
		/// <summary>
		/// Writes each 16-bit sample high byte first, e.g. 0x1234 becomes 0x12, 0x34; count is in
		/// samples, and the target advances two bytes per sample.
		/// </summary>
		private static void CopySwapped16(short[] source, int sourceOffset, byte[] target, int targetOffset, int count) {
			for (int index = 0; index < count; index++) {
				target[targetOffset] = (byte)((source[sourceOffset + index] >> 8) & 0xff);
				target[targetOffset+1] = (byte)(source[sourceOffset + index] & 0xff);
				targetOffset += 2;
			}
		}
		/// <summary>
		/// Copies one source row into context.E according to context.D. 8-bit formats copy width ×
		/// channel-count bytes, and 16-bit formats pass the same sample count to CopySwapped16.
		/// Palette rows and gray rows of 8 bits or fewer choose by F, and a depth other than 1, 4
		/// or 8 copies nothing.
		/// </summary>
		private static int FillRowBuffer(CXB context, int targetOffset, int length, ImGearArrayRef row) {
			int rowOffset = 0;
			switch (context.D) {
				case GXB.B:
					if (context.F == 1) {
						// The byte count is (width + 7) / 8, e.g. 2 for width 10.
						GDB.S((int[])row.Content, context.E, targetOffset, (context.C.B + 7) / 8);
					}
					else if (context.F == 4) {
						GDB.FB((byte[])row.Content, row.Offset, context.E, targetOffset, length, context.C.B, false);
					}
					else if (context.F == 8) {
						System.Array.Copy((System.Array)(((byte[])row.Content)), row.Offset + rowOffset, (System.Array)(context.E), targetOffset, context.C.B);
					}
					break;
				case GXB.C:
					if (context.F == 1) {
						GDB.S((int[])row.Content, context.E, targetOffset, (context.C.B + 7)/8);
					}
					else if (context.F == 4) {
						GDB.FB((byte[])row.Content, row.Offset, context.E, targetOffset, length, context.C.B, false);
					}
					else if (context.F == 8) {
						System.Array.Copy((System.Array)(((byte[])row.Content)), row.Offset + rowOffset, (System.Array)(context.E), targetOffset, context.C.B);
					}
					break;
				case GXB.D:
					CopySwapped16((short[])row.Content, row.Offset, (byte[])context.E, targetOffset, context.C.B);
					break;
				case GXB.E:
					System.Array.Copy((System.Array)(((byte[])row.Content)), row.Offset + rowOffset, (System.Array)(context.E), targetOffset, context.C.B*3);
					break;
				case GXB.F:
					CopySwapped16((short[])row.Content, row.Offset, (byte[])context.E, targetOffset, (context.C.B)*3);
					break;
				case GXB.J:
					System.Array.Copy((System.Array)(((byte[])row.Content)), row.Offset + rowOffset, (System.Array)(context.E), targetOffset, context.C.B*2);
					break;
				case GXB.K:
					CopySwapped16((short[])row.Content, row.Offset + rowOffset, (byte[])context.E, targetOffset, (context.C.B)*2);
					break;
				case GXB.L:
					System.Array.Copy((System.Array)(((byte[])row.Content)), row.Offset + rowOffset, (System.Array)(context.E), targetOffset, context.C.B*4);
					break;
				case GXB.M:
					CopySwapped16((short[])row.Content, row.Offset, (byte[])context.E, targetOffset, (context.C.B)*4);
					break;
			}
			// Always returns 0; OEB ignores the result.
			return 0;
		}
		/// <summary>
		/// Starts from default keyword bytes and replaces them only with a string leaf typed
		/// NTDT_STRING; a missing or mistyped leaf only raises a warning and keeps the default.
		/// </summary>
		private static byte[] GetKeyword(ImGearMetadataTree textTree, ImGearPNGTagIDs tagId) {
			byte[] result = IBB.A(GFC.B(4725));
			ImGearMetadataLeaf leaf = textTree.Children.L(tagId);
			if (leaf != null) {
				if (leaf.NativeType is ImGearNativeDataTypes && ((ImGearNativeDataTypes)(leaf.NativeType)) == ImGearNativeDataTypes.NTDT_STRING && leaf.Data is string) {
					result = IBB.A((string)leaf.Data);
				}
				else {
					ImGearWarning.D(ImGearErrorCodes.ERROR_INVALID_ARGUMENT_VALUE, GFC.B(5654));
				}
			}
			else {
				ImGearWarning.D(ImGearErrorCodes.ERROR_INVALID_ARGUMENT_VALUE, GFC.B(5840));
			}
			return result;
		}
		/// <summary>
		/// Returns null after a warning when the leaf is missing or not a string-typed string,
		/// which makes AddTextChunks skip that pair.
		/// </summary>
		private static byte[] GetText(ImGearMetadataTree textTree, ImGearPNGTagIDs tagId) {
			byte[] result;
			ImGearMetadataLeaf leaf = textTree.Children.L(tagId);
			if (leaf != null) {
				if (leaf.NativeType is ImGearNativeDataTypes && ((ImGearNativeDataTypes)(leaf.NativeType)) == ImGearNativeDataTypes.NTDT_STRING && leaf.Data is string) {
					result = IBB.A((string)leaf.Data);
				}
				else {
					ImGearWarning.D(ImGearErrorCodes.ERROR_INVALID_ARGUMENT_VALUE, GFC.B(5988));
					result = null;
				}
			}
			else {
				ImGearWarning.D(ImGearErrorCodes.ERROR_INVALID_ARGUMENT_VALUE, GFC.B(6166));
				result = null;
			}
			return result;
		}
		/// <summary>
		/// Walks only the top level of a PNG-format metadata tree; each TEXT subtree adds one
		/// keyword/text pair, the same shape RP builds, so loaded text carries over to a save. A
		/// null or non-PNG tree adds nothing.
		/// </summary>
		private void AddTextChunks(ImGearPage page, OYB.NYB chunks) {
			ImGearMetadataTree tree = (ImGearMetadataTree)page.Metadata.Child;
			if (tree != null) {
				if (tree.Format == ImGearMetadataFormats.MDFMT_PNG) {
					foreach (ImGearMetadataNode node in tree.Children) {
						if (node is ImGearMetadataTree && node.Tag == (int)ImGearPNGTagIDs.PNG_TAG_TEXT) {
							ImGearMetadataTree textTree = (ImGearMetadataTree)node;
							byte[] keyword = GetKeyword(textTree, ImGearPNGTagIDs.PNG_TAG_TEXT_KEYWORD);
							if (keyword != null) {
								byte[] text = GetText(textTree, ImGearPNGTagIDs.PNG_TAG_TEXT_TEXT);
								if (text != null) {
									chunks.E(keyword, text);
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Builds the writer flags from zero: alpha only when the colour space has alpha and CB is
		/// set, interlace from EB, transparency when FB is nonzero and background when GB is set,
		/// each copying three 16-bit values from HB or IB.
		/// </summary>
		private void FillWriteInfo(ImGearPage page, EXB options, GXB rowFormat, ref OYB.LXB writeInfo)
		{
			writeInfo.G = GFC.B(4538);
			if (System.IntPtr.Size == 8) {
				writeInfo.H = 1611609246;
			}
			else {
				writeInfo.H = 3048712283;
			}
			writeInfo.C = (int)(rowFormat);
			writeInfo.A = 0;
			if (page.DIB.ColorSpace.ContainsAlpha) {
				if (options.CB) {
					writeInfo.A = writeInfo.A | FlagAlpha;
				}
				else {
					writeInfo.A = writeInfo.A & ~FlagAlpha;
				}
			}
			else {
				writeInfo.A = writeInfo.A & ~FlagAlpha;
			}
			if (options.EB) {
				writeInfo.A = writeInfo.A | FlagInterlaced;
			}
			else {
				writeInfo.A = writeInfo.A & ~FlagInterlaced;
			}
			writeInfo.B = (int)(options.DB);
			writeInfo.D = (int)(options.FB);
			if ((int)(options.FB) != 0) {
				writeInfo.A = writeInfo.A | FlagTransparency;
				// Red, green and blue go into C, B and A, the same field order RP reads the key
				// from.
				writeInfo.F.C = options.HB[0];
				writeInfo.F.B = options.HB[1];
				writeInfo.F.A = options.HB[2];
			}
			else {
				writeInfo.A = writeInfo.A & ~FlagTransparency;
			}
			if (options.GB) {
				writeInfo.A = writeInfo.A | FlagBackground;
				writeInfo.E.C = options.IB[0];
				writeInfo.E.B = options.IB[1];
				writeInfo.E.A = options.IB[2];
			}
			else {
				writeInfo.A = writeInfo.A & ~FlagBackground;
			}
		}
		/// <summary>
		/// Without page transparency, FB becomes DXB.A, which turns transparency off; with it, HB
		/// receives the display colour widened to 16 bits. Background stays on only if an earlier
		/// UP on this instance left backgroundColor set. A null options object is left unchanged.
		/// </summary>
		private void PrepareSaveOptions(ImGearPage page, EXB options) {
			if (options != null) {
				if (page.Transparency == null) {
					options.FB = DXB.A;
				}
				else {
					// Multiplying by 257 maps 0–255 onto 0–65535, e.g. 128 becomes 32896.
					options.HB[0] = (ushort)(page.Transparency.DisplayColor.Red*257);
					options.HB[1] = (ushort)(page.Transparency.DisplayColor.Green*257);
					options.HB[2] = (ushort)(page.Transparency.DisplayColor.Blue*257);
				}
				if (this.backgroundColor == null) {
					options.GB = false;
				}
				else {
					options.IB[0] = this.backgroundColor[0];
					options.IB[1] = this.backgroundColor[1];
					options.IB[2] = this.backgroundColor[2];
				}
			}
		}
		/// <summary>
		/// Chooses the palette, converts it to OYB.WXB entries, and runs OYB.G with the row
		/// callback and a GCHandle to context, through which OEB reaches the page, conversion and
		/// row buffer.
		/// </summary>
		private void WriteImage(VDB stream, OYB.NYB chunks, CXB context, ref OYB.LXB writeInfo) {
			ImGearDIB dib = context.A.DIB;
			ImGearRGBQuad[] sourcePalette;
			// The DIB's own palette is copied only when the page has a transparency display
			// colour, the conversion's D flag is set and the DIB has a palette; otherwise the
			// conversion's palette is used, which may be null.
			if (context.A.Transparency != null && context.A.Transparency.DisplayColor != null && context.B.D && dib.Palette != null) {
				sourcePalette = new ImGearRGBQuad[dib.Palette.GetLength(0)];
				System.Array.Copy((System.Array)(dib.Palette), 0, (System.Array)sourcePalette, 0, dib.Palette.GetLength(0));
			}
			else {
				sourcePalette = context.B.B.B;
			}
			OYB.WXB[] palette;
			System.Runtime.InteropServices.GCHandle contextHandle;
			if (sourcePalette != null) {
				// A 4-bit image with only 4 colours is padded to 16 entries, with the 12 extra
				// entries black.
				if (context.C.E == 4 && sourcePalette.Length == 4) {
					palette = new OYB.WXB[16];
					for (int index = 0; index < 16; index++) {
						(palette[index].C) = (index < sourcePalette.Length ? sourcePalette[index].Red : (byte)0);
						(palette[index].B) = (index < sourcePalette.Length ? sourcePalette[index].Green : (byte)0);
						(palette[index].A) = (index < sourcePalette.Length ? sourcePalette[index].Blue : (byte)0);
						(palette[index].D) = 0;
					}
				}
				else {
					palette = new OYB.WXB[sourcePalette.Length];
					for (int index = 0; index < sourcePalette.Length; index++) {
						(palette[index].C) = (sourcePalette[index].Red);
						(palette[index].B) = (sourcePalette[index].Green);
						(palette[index].A) = (sourcePalette[index].Blue);
						(palette[index].D) = 0;
					}
				}
			}
			else {
				palette = null;
			}
			// The handle keeps context reachable through an IntPtr for the whole OYB.G call and is
			// freed once that call returns.
			contextHandle = System.Runtime.InteropServices.GCHandle.Alloc(context);
			OYB.G(stream, ref context.C, ref writeInfo, chunks, palette, (System.MulticastDelegate)(RowCallback), (System.IntPtr)contextHandle);
			contextHandle.Free();
		}
		/// <summary>
		/// Recovers the CXB from userData, fetches the row through the conversion's K delegate,
		/// packs it with FillRowBuffer and copies size bytes into buffer, returning size; a row
		/// outside 0..Height-1 returns 0 and leaves buffer untouched.
		/// </summary>
		public static int OEB(int row, System.IntPtr buffer, int size, System.IntPtr userData) {
			System.Runtime.InteropServices.GCHandle contextHandle = System.Runtime.InteropServices.GCHandle.FromIntPtr(userData);
			CXB context = contextHandle.Target as CXB;
			if (row >= 0 && row < context.A.DIB.Height) {
				ImGearArrayRef rowData = context.B.K.Invoke(context.A.DIB, row, context.B);
				FillRowBuffer(context, 0, context.E.Length, rowData);
				System.Runtime.InteropServices.Marshal.Copy(context.E, 0, buffer, size);
				return size;
			}
			return 0;
		}
		/// <summary>
		/// Reduces a 16-bit value to bitDepth bits, e.g. 0xFF00 at 8 bits gives 255 and 0x8000 at 1
		/// bit gives 1.
		/// </summary>
		private static ushort ScaleToBitDepth(ushort value, int bitDepth) {
			return (ushort)(value*(1<<bitDepth)/(0x10000));
		}
		/// <summary>
		/// Stretches a bitDepth-bit value to 0–255 against maximum 2^bitDepth − 1. Depth 0 gives
		/// maximum 0 and a result of 0; C# masks shift counts to five bits, so depth 32 does the
		/// same.
		/// </summary>
		private static byte ScaleToByte(ushort value, int bitDepth) {
			uint maximum = ((((uint)1)<<bitDepth)-1);
			if (maximum>0) {
				return (byte)(value*0xFF/maximum);
			}
			return (byte)0;
		}
		/// <summary>
		/// Save context shared by EQ, PrepareHeader and OEB: A is the page, B the conversion, C the
		/// header, D the row format, E one row buffer reused for every row, and F the first
		/// channel's depth.
		/// </summary>
		public class CXB
		{
			public ImGearPage A;
			public XY B;
			public OYB.VXB C;
			public GXB D;
			public byte[] E;
			public int F;
		}
		/// <summary>
		/// CB keeps alpha, DB is the row filter and EB turns interlacing on; the internal fields
		/// are set during a save, with FB the transparency mode, GB background on or off, and HB
		/// and IB the 16-bit transparent and background colours.
		/// </summary>
		public class EXB : BY
		{
			public bool CB;
			public ImGearPngImprovingFilter DB;
			public bool EB;
			internal DXB FB = DXB.C;
			internal bool GB = true;
			internal ushort[] HB = new ushort[3];
			internal ushort[] IB = new ushort[3];
		}
		/// <summary>
		/// Only value 0 has a meaning in the code shown: FillWriteInfo treats 0 as no transparency
		/// and any other value as on.
		/// </summary>
		public enum DXB
		{
			A = 0,
			B = 1,
			C = 2,
		}
		/// <summary>
		/// PrepareHeader picks B to F or J to M, FillRowBuffer switches on the chosen value, and
		/// its number is also passed to the writer in writeInfo.C.
		/// </summary>
		public enum GXB
		{
			A = 0,
			B = 1,
			C = 2,
			D = 3,
			E = 4,
			F = 5,
			G = 6,
			H = 7,
			I = 8,
			J = 18,
			K = 19,
			L = 20,
			M = 21,
		}
		/// <summary>
		/// Load state carried from RP to UP and TP: ReadInfo from the header read, DibInfo
		/// describing the page, and the inherited AL and CL for metadata and palette.
		/// </summary>
		private class PngLoadState : IY
		{
			private OYB.IXB dibInfo;
			public OYB.KXB ReadInfo;
			public OYB.IXB DibInfo {
				get {
					return dibInfo;
				}
				set {
					dibInfo = value;
				}
			}
			/// <summary>
			/// Reports LZP7 for every PNG load state.
			/// </summary>
			public override ImGearCompressions ZK {
				get {
					return ImGearCompressions.LZP7;
				}
			}
		}
		/// <summary>
		/// Sets the format id to IMG_PNG and the descriptive strings in base fields B, C, D and F.
		/// </summary>
		private void InitializeFormatInfo() {
			base.A = ImGearFormats.IMG_PNG;
			base.B = GFC.B(6306);
			base.C = GFC.B(6313);
			base.D = GFC.B(6364);
			base.F = GFC.B(6375);
		}
		/// <summary>
		/// Registers seven parameters; the first three are the ones PP reads back by the same keys,
		/// so their values must keep their filter and bool types for PP's casts to hold.
		/// </summary>
		private void InitializeControlParameters() {
			base.G.B(new ImGearControlParameter(GFC.B(5582), ImGearPngImprovingFilter.None));
			base.G.B(new ImGearControlParameter(GFC.B(2245), false));
			base.G.B(new ImGearControlParameter(GFC.B(5563), true));
			base.G.B(new ImGearControlParameter(GFC.B(6394), -1, true));
			base.G.B(new ImGearControlParameter(GFC.B(6417), -1, true));
			base.G.B(new ImGearControlParameter(GFC.B(6438), -1, true));
			base.G.B(new ImGearControlParameter(GFC.B(6459), -1, true));
		}
	}
}
