/*
 * Reads the metadata tree of one TIFF page and turns its tags into the fields HCC needs to decode
 * pixels. XO runs a JCC reader over the stream, stores the tree in AL, and then calls VO to
 * replace raw sub-IFD, Photoshop, IPTC and, if asked, XMP leaves with parsed subtrees. CP then
 * either takes the JPEG-interchange path (WO, GP, AP) or calls DP. DP derives compression, size,
 * tiling, samples, color interpretation, palette, fill order and strip or tile offsets and
 * lengths. The EL overloads chain these steps, either from the stream or from a tree the caller
 * supplies.
 */
using System;
using System.Collections;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.TIF;

namespace A
{
	internal partial class SCC : LY
	{
		public partial class HCC : IY
		{
			/// <summary>
			/// Replaces the raw leaf for one tag in AL with a parsed subtree. If the tag is
			/// missing, or is stored as a subtree instead of a leaf, it returns at once without
			/// moving the stream. Otherwise it saves the stream position and byte order first and
			/// restores both on every exit, so XO can call it several times in a row.
			/// </summary>
			private void VO(VDB stream, ImGearTIFTagIDs tagId)
			{
				byte[] data;
				ImGearMetadataNode node = base.AL.Children.LookUp((int)tagId);
				if (node == null || !(node is ImGearMetadataLeaf))
				{
					return;
				}
				ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)node;
				long position = stream.GB;
				ABB savedByteOrder = stream.BC;
				switch (tagId)
				{
					case ImGearTIFTagIDs.PHOTOSHOP_RESOURCES:
					{
						if (!(leaf.Data is Array))
						{
							break;
						}
						data = (byte[])leaf.Data;
						// The bytes are parsed as Photoshop image resource blocks under TIFF tag
						// 34377. On a null result the raw leaf is kept.
						ImGearMetadataTree photoshopTree = App.Core.PhotoshopResourceCodec.ReadImageResourceBlocks(Palettes.BinaryStream.FromBuffer(data, 0, data.Length, (Palettes.Interpolation)1), ImGearMetadataFormats.TIF, 34377, data.Length);
						if (photoshopTree == null)
						{
							break;
						}
						// The leaf is removed before the tree is added, so the tag never appears
						// twice.
						base.AL.Children.Remove(leaf);
						base.AL.Children.Add(photoshopTree);
						break;
					}
					case ImGearTIFTagIDs.IPTC_NAA:
					{
						if (!(leaf.Data is byte[]))
						{
							break;
						}
						data = (byte[])leaf.Data;
						ImGearMetadataTree iptcTree = App.Core.IptcSerializer.ReadIptc(Palettes.BinaryStream.FromBuffer(data, 0, data.Length, (Palettes.Interpolation)1), ImGearMetadataFormats.TIF, 33723);
						if (iptcTree == null)
						{
							break;
						}
						base.AL.Children.Remove(leaf);
						base.AL.Children.Add(iptcTree);
						break;
					}
					case ImGearTIFTagIDs.SUB_IFDS:
					{
						// The offsets come from an array value or from a single scalar. Each
						// offset that stream.KB accepts is read as its own IFD by a fresh JCC.
						int[] offsets;
						if (leaf.Data is Array)
						{
							offsets = SCC.FMB(leaf.Data, null);
						}
						else
						{
							offsets = new int[1]
							{
								SCC.WEB(leaf.Data)
							};
						}
						bool found = false;
						int index = 0;
						while (index < offsets.Length)
						{
							if (stream.KB((long)offsets[index]))
							{
								stream.OB((long)offsets[index], (RDB)0);
								JCC reader = new JCC();
								reader.M(stream);
								ImGearMetadataTree subTree = reader.S(stream);
								// Empty IFDs are dropped. Every kept one is tagged 330, the TIFF
								// SubIFDs tag, which is how YO finds them later.
								if (subTree != null && subTree.Children.Count > 0)
								{
									subTree.Tag = 330;
									base.AL.Children.Add(subTree);
									if (!found)
									{
										found = true;
									}
								}
							}
							index++;
						}
						// The raw offsets leaf is removed only if at least one sub-IFD was added.
						// Otherwise it stays, and an unknown native type is set to UINT8.
						if (found)
						{
							base.AL.Children.Remove(leaf);
						}
						else if ((ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.UNKNOWN)
						{
							leaf.NativeType = ImGearNativeDataTypes.UINT8;
						}
						break;
					}
					case ImGearTIFTagIDs.XMP:
					{
						if (!(leaf.Data is byte[]))
						{
							break;
						}
						data = (byte[])leaf.Data;
						// The buffer is wrapped read-only. A parsed tree gets TIF format and tag
						// 700, and AddOrdered puts it in tag order instead of at the end.
						using (Stream xmpStream = new MemoryStream(data, writable: false))
						{
							ImGearMetadataTree xmpTree = App.ByteConversion.XmpCodec.ReadMetadata(xmpStream);
							if (xmpTree != null)
							{
								xmpTree.Format = ImGearMetadataFormats.TIF;
								xmpTree.Tag = 700;
								base.AL.Children.Remove(leaf);
								base.AL.Children.AddOrdered(xmpTree);
							}
						}
						break;
					}
				}
				stream.OB(position, (RDB)0);
				stream.BC = savedByteOrder;
			}

			/// <summary>
			/// Sets RG from the Compression tag and reports whether the page uses JPEG interchange
			/// data. Because &amp;&amp; binds tighter than ||, the check passes when the
			/// interchange leaf exists and either its value is above 0 with JPEG, or RG is JPEG_2
			/// whatever the value. On true, EJ holds that value.
			/// </summary>
			private bool WO()
			{
				bool result = false;
				ImGearMetadataLeaf leaf = SO(ImGearTIFTagIDs.COMPRESSION);
				if (leaf != null)
				{
					RG = (ImGearTIFFCompression)(int)SCC.EMB(leaf.Data);
				}
				leaf = SO(ImGearTIFTagIDs.JPEG_INTERCHANGE);
				if (leaf != null && (SCC.EMB(leaf.Data) > 0 && RG == ImGearTIFFCompression.JPEG || RG == ImGearTIFFCompression.JPEG_2))
				{
					EJ = (int)SCC.EMB(leaf.Data);
					result = true;
				}
				return result;
			}

			/// <summary>
			/// Reads the page's IFD into AL and returns reader.I. A non-empty options.NC is parsed
			/// as a base-10 page index and selects the page through reader.K. A string that is not
			/// a number makes Convert throw.
			/// </summary>
			private uint XO(VDB stream, KCC options, ImGearLoadOptions loadOptions, JCC reader)
			{
				int pageIndex = -1;
				reader.M(stream);
				if (options.NC != null && options.NC.Length > 0)
				{
					pageIndex = Convert.ToInt32(options.NC, 10);
					reader.K(stream, pageIndex);
				}
				base.AL = reader.S(stream);
				// Sub-IFDs are expanded before the Photoshop, IPTC and XMP leaves are parsed.
				VO(stream, ImGearTIFTagIDs.SUB_IFDS);
				UO(stream, (int)reader.H);
				VO(stream, ImGearTIFTagIDs.PHOTOSHOP_RESOURCES);
				VO(stream, ImGearTIFTagIDs.IPTC_NAA);
				if (loadOptions.ParseXMP)
				{
					VO(stream, ImGearTIFTagIDs.XMP);
				}
				// If there is no top-level IPTC entry, one is copied from the path
				// PHOTOSHOP_RESOURCES/IPTC/IPTC. That path exists only after VO has turned the
				// Photoshop leaf into a tree, so this step must follow those calls. The clone is
				// relabelled as TIF tag 33723.
				if (base.AL.Children.M((Enum)ImGearTIFTagIDs.IPTC_NAA) == null)
				{
					ImGearMetadataTree iptcTree = base.AL.Children.M(new Enum[] { (Enum)ImGearTIFTagIDs.PHOTOSHOP_RESOURCES, (Enum)ImGearPHOTOSHOPTagIDs.IPTC, (Enum)ImGearPHOTOSHOPTagIDs.IPTC });
					if (iptcTree != null)
					{
						ImGearMetadataTree iptcCopy = iptcTree.Clone() as ImGearMetadataTree;
						iptcCopy.Format = ImGearMetadataFormats.TIF;
						iptcCopy.Tag = 33723;
						base.AL.Children.Add(iptcCopy);
					}
				}
				// LJ keeps reader.C. DP uses it as the single strip offset when neither offset
				// tags nor a JPEG interchange offset are present.
				LJ = reader.C;
				return reader.I;
			}

			/// <summary>
			/// Returns the first direct child of the tree that is a subtree tagged 330 (a sub-IFD
			/// added by VO), or null if there is none.
			/// </summary>
			private static ImGearMetadataTree YO(ImGearMetadataTree tree)
			{
				int count = 0;
				ImGearMetadataTree result = null;
				IEnumerator enumerator = tree.Children.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						ImGearMetadataNode node = (ImGearMetadataNode)enumerator.Current;
						if (node.Tag == 330 && node is ImGearMetadataTree)
						{
							count++;
						}
					}
				}
				finally
				{
					if (enumerator is IDisposable disposable)
					{
						disposable.Dispose();
					}
				}
				enumerator = tree.Children.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						ImGearMetadataNode node = (ImGearMetadataNode)enumerator.Current;
						if (node.Tag == 330 && node is ImGearMetadataTree)
						{
							return (ImGearMetadataTree)node;
						}
					}
				}
				finally
				{
					if (enumerator is IDisposable disposable2)
					{
						disposable2.Dispose();
					}
				}
				return result;
			}

			/// <summary>
			/// Starts the JCC reader at the given position and passes on XO's result.
			/// </summary>
			public uint ZO(VDB stream, KCC options, ImGearLoadOptions loadOptions, int position)
			{
				return XO(stream, options, loadOptions, new JCC(position));
			}

            /// <summary>
            /// Reads with a default JCC and discards XO's return value.
            /// </summary>
            public void ZO(VDB stream, KCC options, ImGearLoadOptions loadOptions)
            {
                uint tmp = XO(stream, options, loadOptions, new JCC());
            }
			/// <summary>
			/// Returns the page's StripOffsets as an int array. If that tag is absent or not an
			/// array, it returns the single defaultOffset instead. CP passes EJ, so the JPEG
			/// interchange offset stands in for missing strip offsets.
			/// </summary>
			private int[] AP(int defaultOffset)
			{
				int[] result = null;
				ImGearMetadataLeaf leaf = SO(ImGearTIFTagIDs.STRIP_OFFSETS);
				if (leaf != null && leaf.Data is Array)
				{
					result = SCC.FMB(leaf.Data, null);
				}
				if (result == null)
				{
					result = new int[1]
					{
						defaultOffset
					};
				}
				return result;
			}

			/// <summary>
			/// Only acts when RG is JPEG. If no Q, AC or DC table tags are present and SCC.NMB
			/// accepts the data at the first strip offset, RG becomes JPEG_2. The stream's byte
			/// order is forced to (ABB)1 for that check and restored afterwards.
			/// </summary>
			private void BP(VDB stream)
			{
				if (RG != ImGearTIFFCompression.JPEG || stream == null)
				{
					return;
				}
				ABB savedByteOrder = stream.BC;
				ImGearMetadataLeaf leaf = SO(ImGearTIFTagIDs.STRIP_OFFSETS);
				if (leaf == null)
				{
					return;
				}
				int[] offsets = SCC.FMB(leaf.Data, null);
				stream.BC = (ABB)1;
				if (SO(ImGearTIFTagIDs.JPEG_Q_TABLES) == null && SO(ImGearTIFTagIDs.JPEG_AC_TABLES) == null && SO(ImGearTIFTagIDs.JPEG_DC_TABLES) == null && SCC.NMB(stream, offsets[0]))
				{
					RG = ImGearTIFFCompression.JPEG_2;
				}
				stream.BC = savedByteOrder;
			}

			/// <summary>
			/// Used after the tree is in AL. If WO finds JPEG interchange data, DP is skipped
			/// entirely: only GP, the strip offsets from AP (defaulting to EJ) and OD are set.
			/// </summary>
			public void CP(VDB stream, KCC options)
			{
				if (WO())
				{
					GP(stream, 0);
					XG = AP(EJ);
					OD = SCC.GNB(base.AL);
				}
				else
				{
					DP(options, stream);
				}
				// In either case, if width or height is still zero with a JPEG compression, GP is
				// called for page 0.
				if (E == 0 || F == 0)
				{
					if (RG == ImGearTIFFCompression.JPEG || RG == ImGearTIFFCompression.JPEG_2)
					{
						GP(stream, 0);
					}
				}
			}

			public void EL(VDB stream, KCC options, ImGearLoadOptions loadOptions)
			{
				ZO(stream, options, loadOptions);
				CP(stream, options);
			}

			/// <summary>
			/// Uses a tree that was already read instead of the stream. DP runs with the stored PF
			/// options, and GP gets the caller's page index.
			/// </summary>
			public void EL(VDB stream, BY page, ImGearMetadataTree metadata, int index)
			{
				base.AL = metadata;
				DP(PF, stream);
				if (E == 0 || F == 0)
				{
					if (RG == ImGearTIFFCompression.JPEG || RG == ImGearTIFFCompression.JPEG_2)
					{
						GP(stream, index);
					}
				}
			}

			public void DP(KCC options, VDB stream)
			{
				// A Compression tag in the tree takes priority. Without one, the requested
				// options.BC is mapped to the TIFF code, for example PACKED_BITS becomes 32773 and
				// DEFLATE becomes 8. Any other value is truncated to 16 bits.
				ImGearMetadataLeaf leaf = SO(ImGearTIFTagIDs.COMPRESSION);
				if (leaf == null)
				{
					int compression;
					switch (options.BC)
					{
						case ImGearCompressions.NONE:
							compression = 1;
							break;
						case ImGearCompressions.HUFFMAN:
							compression = 2;
							break;
						case ImGearCompressions.CCITT_G3:
							compression = 3;
							break;
						case ImGearCompressions.CCITT_G4:
							compression = 4;
							break;
						case ImGearCompressions.LZW:
							compression = 5;
							break;
						case ImGearCompressions.JPEG:
							compression = 6;
							break;
						case ImGearCompressions.PACKED_BITS:
							compression = 32773;
							break;
						case ImGearCompressions.DEFLATE:
							compression = 8;
							break;
						default:
							compression = (ushort)(short)(int)options.BC;
							break;
					}
					RG = (ImGearTIFFCompression)compression;
				}
				else
				{
					RG = (ImGearTIFFCompression)(int)SCC.EMB(leaf.Data);
				}
				// BP may still change plain JPEG to JPEG_2.
				if (RG == ImGearTIFFCompression.JPEG)
				{
					BP(stream);
				}
				int t4Options = 0;
				leaf = SO(ImGearTIFTagIDs.T4_OPTIONS);
				if (leaf != null)
				{
					t4Options = SCC.WEB(leaf.Data);
				}
				// T4Options picks the Group 3 variant: 0, 1, 4 and 5 each select a different CCC
				// value, and anything else falls back to the same value as 0. NJ is left unchanged
				// for other compressions.
				switch (RG)
				{
					case ImGearTIFFCompression.CCITT_1D:
						NJ = CCC.A;
						break;
					case ImGearTIFFCompression.GROUP_3:
						switch (t4Options)
						{
							case 0:
								NJ = CCC.B;
								break;
							case 1:
								NJ = CCC.D;
								break;
							case 4:
								NJ = CCC.C;
								break;
							case 5:
								NJ = CCC.E;
								break;
							default:
								NJ = CCC.B;
								break;
						}
						break;
					case ImGearTIFFCompression.GROUP_4:
						NJ = CCC.F;
						break;
				}
				E = 0;
				F = 0;
				leaf = SO(ImGearTIFTagIDs.IMAGE_WIDTH);
				if (leaf != null)
				{
					E = (int)SCC.EMB(leaf.Data);
				}
				leaf = SO(ImGearTIFTagIDs.IMAGE_LENGTH);
				if (leaf != null)
				{
					F = (int)SCC.EMB(leaf.Data);
				}
				// A zero width or height is an error, except for JPEG compressions. For those, CP
				// or EL can still call GP afterwards.
				if ((E == 0 || F == 0) && RG != ImGearTIFFCompression.JPEG && RG != ImGearTIFFCompression.JPEG_2)
				{
					ImGearException.ThrowError(ImGearErrorCodes.INVALID_IMAGE_DIMENSIONS, "", E, F);
				}
				// Tiling is used only when both tile tags exist. A zero tile size then throws.
				if (SO(ImGearTIFTagIDs.TILE_WIDTH) != null && SO(ImGearTIFTagIDs.TILE_HEIGHT) != null)
				{
					HJ = true;
					leaf = SO(ImGearTIFTagIDs.TILE_WIDTH);
					JJ = (int)SCC.EMB(leaf.Data);
					leaf = SO(ImGearTIFTagIDs.TILE_HEIGHT);
					KJ = (int)SCC.EMB(leaf.Data);
					if (JJ == 0 || KJ == 0)
					{
						ImGearException.ThrowError(ImGearErrorCodes.INVALID_IMAGE_TILE_DIMENSIONS, "", E, F);
					}
				}
				leaf = SO(ImGearTIFTagIDs.SAMPLES_PER_PIXEL);
				if (leaf != null)
				{
					AJ = SCC.WEB(leaf.Data);
				}
				// A missing or zero SamplesPerPixel is treated as 1.
				if (AJ == 0)
				{
					AJ = 1;
				}
				leaf = SO(ImGearTIFTagIDs.BITS_PER_SAMPLE);
				if (leaf != null)
				{
					JE = SCC.FMB(leaf.Data, null);
				}
				// Without BitsPerSample, JE gets AJ entries with only the first set: 8 for JPEG, 1
				// otherwise.
				if (JE == null)
				{
					JE = new int[AJ];
					if (RG == ImGearTIFFCompression.JPEG)
					{
						JE[0] = 8;
					}
					else
					{
						JE[0] = 1;
					}
				}
				// JE is made exactly AJ long, padded with zeros. The loop below then fills every
				// zero, or any value above 256, from JE[0]. Example: [8] with AJ = 3 becomes
				// [8,0,0] and then [8,8,8].
				if (JE.GetLength(0) != AJ)
				{
					int[] resized = new int[AJ];
					int copyCount = Math.Min(JE.GetLength(0), resized.GetLength(0));
					for (int i = 0; i < copyCount; i++)
					{
						resized[i] = JE[i];
					}
					for (int j = copyCount; j < resized.GetLength(0); j++)
					{
						resized[j] = 0;
					}
					JE = resized;
				}
				if (JE[0] == 0)
				{
					JE[0] = 1;
				}
				for (int k = 1; k < AJ; k++)
				{
					if (JE[k] == 0 || JE[k] > 256)
					{
						JE[k] = JE[0];
					}
				}
				// The Predictor tag is read only for Deflate and LZW. Value 2 maps to BCC.B and
				// anything else to BCC.A. OJ is untouched when the tag is missing.
				if (RG == ImGearTIFFCompression.Deflate || RG == ImGearTIFFCompression.DeflateObsolete || RG == ImGearTIFFCompression.LZW)
				{
					leaf = SO(ImGearTIFTagIDs.PREDICTOR);
					if (leaf != null)
					{
						OJ = ((SCC.WEB(leaf.Data) == 2) ? BCC.B : BCC.A);
					}
				}
				leaf = SO(ImGearTIFTagIDs.PHOTO_INTERP);
				if (leaf != null)
				{
					BJ = (ImGearPhotoInterpretations)(short)SCC.WEB(leaf.Data);
				}
				// An undefined interpretation is defaulted by compression. CCITT gives
				// WhiteIsZero. JPEG gives RGB or BlackIsZero. Uncompressed, LZW and Packbits give
				// RGB or Palette, depending on whether there is more than one sample.
				if (!Enum.IsDefined(typeof(ImGearPhotoInterpretations), BJ))
				{
					switch (RG)
					{
						case ImGearTIFFCompression.CCITT_1D:
						case ImGearTIFFCompression.GROUP_3:
						case ImGearTIFFCompression.GROUP_4:
							BJ = ImGearPhotoInterpretations.WhiteIsZero;
							break;
						case ImGearTIFFCompression.JPEG:
							if (AJ > 1)
							{
								BJ = ImGearPhotoInterpretations.RGB;
							}
							else
							{
								BJ = ImGearPhotoInterpretations.BlackIsZero;
							}
							break;
						case ImGearTIFFCompression.Uncompressed:
						case ImGearTIFFCompression.LZW:
						case ImGearTIFFCompression.Packbits:
							if (AJ > 1)
							{
								BJ = ImGearPhotoInterpretations.RGB;
							}
							else
							{
								BJ = ImGearPhotoInterpretations.Palette;
							}
							break;
					}
				}
				// CMYK with only three samples is treated as RGB. This keeps the extra-sample
				// count from going negative.
				if (BJ == ImGearPhotoInterpretations.CMYK && AJ == 3)
				{
					BJ = ImGearPhotoInterpretations.RGB;
				}
				// Extra samples are the samples left over after the color channels. RGB with 4
				// samples gives 1, and CMYK with 3 would give -1, which throws.
				int extraCount = BJ switch
				{
					ImGearPhotoInterpretations.CMYK => AJ - 4,
					ImGearPhotoInterpretations.RGB => AJ - 3,
					ImGearPhotoInterpretations.YCbCr => AJ - 3,
					ImGearPhotoInterpretations.CIELab => AJ - 3,
					ImGearPhotoInterpretations.WhiteIsZero => AJ - 1,
					ImGearPhotoInterpretations.BlackIsZero => AJ - 1,
					ImGearPhotoInterpretations.Palette => AJ - 1,
					_ => 0,
				};
				if (extraCount < 0)
				{
					ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, GFC.B(34570), AJ, (int)BJ);
				}
				// The first extra sample defaults to 1 when options.OC is set and to 0 otherwise.
				// Values from the ExtraSamples tag then overwrite the defaults, up to the shorter
				// of the two lengths.
				if (extraCount > 0)
				{
					IJ = new short[extraCount];
					IJ[0] = (short)(options.OC ? 1 : 0);
					for (int l = 1; l < extraCount; l++)
					{
						IJ[l] = 0;
					}
					leaf = SO(ImGearTIFTagIDs.EXTRA_SAMPLES);
					if (leaf != null)
					{
						short[] extraSamples = SCC.GMB(leaf.Data);
						Array.Copy(extraSamples, 0, IJ, 0, Math.Min(extraCount, extraSamples.Length));
					}
				}
				// TO returns a tree only if VO parsed the Photoshop resources. PJ keeps the raw
				// DisplayInfo bytes, and QJ gets the AlphaNames decoded by EP.
				ImGearMetadataNode photoshopNode = TO(ImGearTIFTagIDs.PHOTOSHOP_RESOURCES);
				ImGearMetadataTree photoshopTree = photoshopNode as ImGearMetadataTree;
				if (photoshopTree != null)
				{
					ImGearMetadataTree resourceTree = (ImGearMetadataTree)photoshopTree.Children.LookUp((Enum)ImGearPHOTOSHOPTagIDs.DisplayInfo);
					if (resourceTree != null)
					{
						leaf = resourceTree.Children.L((Enum)ImGearPHOTOSHOPTagIDs.SEGMENTDATA);
						if (leaf != null)
						{
							PJ = (byte[])leaf.Data;
						}
					}
					resourceTree = (ImGearMetadataTree)photoshopTree.Children.LookUp((Enum)ImGearPHOTOSHOPTagIDs.AlphaNames);
					if (resourceTree != null)
					{
						leaf = resourceTree.Children.L((Enum)ImGearPHOTOSHOPTagIDs.SEGMENTDATA);
						if (leaf != null)
						{
							QJ = EP((byte[])leaf.Data);
						}
					}
				}
				// FillOrder accepts a ushort or short value. Any result other than YBC.A or YBC.B
				// is replaced by YBC.B for Group 3 and by YBC.A otherwise.
				VI = YBC.A;
				leaf = SO(ImGearTIFTagIDs.FILL_ORDER);
				if (leaf != null && leaf.Data != null)
				{
					if (leaf.Data is ushort)
					{
						VI = (YBC)(ushort)leaf.Data;
					}
					else if (leaf.Data is short)
					{
						VI = (YBC)(ushort)(short)leaf.Data;
					}
				}
				if (VI != YBC.A && VI != YBC.B)
				{
					if (RG == ImGearTIFFCompression.GROUP_3)
					{
						VI = YBC.B;
					}
					else
					{
						VI = YBC.A;
					}
				}
				// PlanarConfiguration is read only when there is more than one sample. Otherwise
				// FJ stays VBC.B.
				FJ = VBC.B;
				leaf = SO(ImGearTIFTagIDs.PLANAR_CONFIG);
				if (AJ > 1 && leaf != null)
				{
					FJ = (VBC)(ushort)SCC.WEB(leaf.Data);
				}
				// A palette is built only for 8 bits or fewer per sample. Gray interpretations get
				// a generated ramp from PaletteTools.J, and other interpretations need a ColorMap.
				if (JE[0] <= 8)
				{
					if (BJ == ImGearPhotoInterpretations.WhiteIsZero || BJ == ImGearPhotoInterpretations.BlackIsZero)
					{
						CL = PaletteTools.J(JE[0]);
					}
					else
					{
						leaf = SO(ImGearTIFTagIDs.COLOR_MAP);
						if (leaf != null)
						{
							int paletteSize = PaletteTools.C(JE[0]);
							CL = new ImGearRGBQuad[paletteSize];
							if (paletteSize > 0 && leaf.Data is short[])
							{
								short[] colorMap = (short[])leaf.Data;
								int valueCount = colorMap.GetLength(0);
								// Entries beyond the palette size are ignored with a warning. The
								// green and blue planes are still located from the full array
								// length, so this cap does not shift them.
								int entryCount = valueCount / 3;
								if (entryCount > paletteSize)
								{
									ImGearWarning.D(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, GFC.B(34685));
									entryCount = paletteSize;
									valueCount = entryCount * 3;
								}
								// If any value is above 255 as unsigned, the map is 16-bit and the
								// high byte is kept, so 0xFF00 becomes 255. Otherwise the low byte
								// is used as-is.
								bool wideValues = false;
								for (int m = 0; m < valueCount; m++)
								{
									if ((ushort)colorMap[m] > 255)
									{
										wideValues = true;
										break;
									}
								}
								int n = 0;
								int redIndex = 0;
								int greenIndex = colorMap.GetLength(0) / 3;
								int blueIndex = colorMap.GetLength(0) / 3 * 2;
								if (wideValues)
								{
									for (n = 0; n < entryCount; n++)
									{
										CL[n].Red = (byte)(colorMap[redIndex++] >> 8);
										CL[n].Green = (byte)(colorMap[greenIndex++] >> 8);
										CL[n].Blue = (byte)(colorMap[blueIndex++] >> 8);
									}
								}
								else
								{
									for (n = 0; n < entryCount; n++)
									{
										CL[n].Red = (byte)colorMap[redIndex++];
										CL[n].Green = (byte)colorMap[greenIndex++];
										CL[n].Blue = (byte)colorMap[blueIndex++];
									}
								}
							}
						}
					}
				}
				// For 1-bit palette images, options.PC decides the palette. FIX forces the two
				// entries to pure black and white, keeping whichever was brighter by R+G+B sum as
				// white (equal sums make entry 0 white). It uses PaletteTools.K when there is no
				// map.
				if (JE[0] == 1 && BJ == ImGearPhotoInterpretations.Palette)
				{
					switch (options.PC)
					{
						case ImGearTIFFBitonalPaletteMode.FIX:
							if (CL == null)
							{
								CL = PaletteTools.K(JE[0]);
							}
							else if (CL[0].Red + CL[0].Green + CL[0].Blue >= CL[1].Red + CL[1].Green + CL[1].Blue)
							{
								CL[0].Red = (CL[0].Green = (CL[0].Blue = byte.MaxValue));
								CL[1].Red = (CL[1].Green = (CL[1].Blue = 0));
							}
							else
							{
								CL[0].Red = (CL[0].Green = (CL[0].Blue = 0));
								CL[1].Red = (CL[1].Green = (CL[1].Blue = byte.MaxValue));
							}
							break;
						// LEGACY keeps an existing map and otherwise uses PaletteTools.J.
						// KEEP_AS_IS keeps an existing map and otherwise uses an all-black
						// PaletteTools.I palette.
						case ImGearTIFFBitonalPaletteMode.LEGACY:
							if (CL == null)
							{
								CL = PaletteTools.J(JE[0]);
							}
							break;
						case ImGearTIFFBitonalPaletteMode.KEEP_AS_IS:
							if (CL == null)
							{
								CL = PaletteTools.I(JE[0]);
								for (int entry = 0; entry < CL.Length; entry++)
								{
									CL[entry].Red = (CL[entry].Green = (CL[entry].Blue = 0));
								}
							}
							break;
					}
				}
				OD = SCC.GNB(base.AL);
				leaf = SO(ImGearTIFTagIDs.JPEG_INTERCHANGE);
				if (leaf != null)
				{
					EJ = SCC.WEB(leaf.Data);
				}
				// TileOffsets are preferred over StripOffsets. With neither, a single offset is
				// used: EJ if it is set, or else LJ from the reader.
				leaf = SO(ImGearTIFTagIDs.TILE_OFFSETS);
				if (leaf == null)
				{
					leaf = SO(ImGearTIFTagIDs.STRIP_OFFSETS);
				}
				if (leaf != null)
				{
					XG = SCC.FMB(leaf.Data, leaf.NativeType);
				}
				else
				{
					XG = new int[1];
					if (EJ != 0)
					{
						XG[0] = EJ;
					}
					else
					{
						XG[0] = LJ;
					}
				}
				// A lone JPEG interchange length is used only with exactly one offset. Otherwise
				// byte counts are read from the strip or tile tag, and they are dropped if their
				// count differs from the number of offsets.
				leaf = SO(ImGearTIFTagIDs.JPEG_INTERCHANGE_LEN);
				if (XG.Length == 1 && leaf != null)
				{
					DJ = new int[1];
					DJ[0] = SCC.WEB(leaf.Data);
				}
				else
				{
					leaf = SO(ImGearTIFTagIDs.STRIP_BYTE_COUNT);
					if (leaf == null)
					{
						leaf = SO(ImGearTIFTagIDs.TILE_BYTE_COUNT);
					}
					if (leaf != null)
					{
						DJ = SCC.FMB(leaf.Data, null);
						if (DJ.GetLength(0) != XG.GetLength(0))
						{
							DJ = null;
						}
					}
				}
				// For strips, RowsPerStrip is first raised to at least height divided by the strip
				// count, then capped at the height. Example: height 1000, 4 offsets, tag 100 gives
				// max(100, 250) = 250, and min(250, 1000) = 250. A missing tag means one strip
				// covering the whole height. Tiled images use the tile height instead.
				if (!HJ)
				{
					leaf = SO(ImGearTIFTagIDs.ROWS_PER_STRIP);
					if (leaf != null)
					{
						CJ = SCC.WEB(leaf.Data);
						if (CJ == 0)
						{
							CJ = 1;
						}
						CJ = Math.Max(CJ, F / XG.GetLength(0));
						CJ = Math.Min(CJ, F);
					}
					else
					{
						CJ = F;
					}
				}
				else
				{
					CJ = KJ;
				}
				leaf = SO(ImGearTIFTagIDs.ORIENTATION);
				if (leaf != null)
				{
					XE = (ImGearOrientationModes)(int)SCC.EMB(leaf.Data);
				}
				leaf = SO(ImGearTIFTagIDs.SOFTWARE);
				if (leaf != null && leaf.Data is string)
				{
					string text = leaf.Data as string;
					// GJ is set when the Software text begins with either SJ or TJ.
					if (string.Compare(text, 0, SJ, 0, SJ.Length) == 0 || string.Compare(text, 0, TJ, 0, TJ.Length) == 0)
					{
						GJ = true;
					}
				}
				// With several samples but only one offset, VBC.A is replaced by VBC.B.
				if (FJ == VBC.A && AJ > 1 && XG.GetLength(0) == 1)
				{
					FJ = VBC.B;
				}
			}

			/// <summary>
			/// Splits a run of length-prefixed names: one length byte followed by that many bytes,
			/// each widened directly to a char. A zero length, or one that runs past the end, adds
			/// nothing, and reading resumes at the next byte.
			/// </summary>
			public static string[] EP(byte[] data)
			{
				string[] names = new string[0];
				int offset = 0;
				while (offset < data.Length)
				{
					string text = string.Empty;
					int length = data[offset];
					offset++;
					if (length != 0 && offset + length <= data.Length)
					{
						for (int j = 0; j < length; j++)
						{
							text += ((char)data[offset++]).ToString();
						}
						// RAB.K is asked for an array one element longer, and the new name goes in
						// the last slot.
						names = (string[])RAB.K(names, names.Length + 1);
						names[names.Length - 1] = text;
					}
				}
				return names;
			}

			/// <summary>
			/// Splits a run of names, each with a 4-byte count (byte order (ABB)1) followed by that
			/// many 2-byte units read through CBB.C. For example, a count of 2 followed by 4 bytes
			/// yields one two-character name.
			/// </summary>
			public static string[] FP(byte[] data)
			{
				string[] names = new string[0];
				int offset = 0;
				while (offset <= data.Length - 4)
				{
					string value = string.Empty;
					int length = (int)CBB.G(data, offset, (ABB)1);
					offset += 4;
					// A negative count, or one needing more bytes than remain, stops parsing and
					// keeps the names read so far.
					if (length < 0 || length > (data.Length - offset) / 2)
					{
						break;
					}
					for (int j = 0; j < length; j++)
					{
						value += CBB.C(data, offset, (ABB)1);
						offset += 2;
					}
					names = (string[])RAB.K(names, names.Length + 1);
					names[names.Length - 1] = value;
				}
				return names;
			}
		}
	}
}
