/*
 * Supports DICOM reading and writing, plus decoding of run-length compressed pixel data. BGC
 * writes elements through PFC. When a group starts, it writes a group-length element and saves the
 * stream position of its value on a stack. The next group change or a call to O seeks back and
 * fills in that length. YFC.CD reads one element header and its value, picking a reader delegate
 * by value representation. For Pixel Data it may instead scan the items to find the length, or
 * defer the data and return StatusKind.Fourth. RunLengthDecoder expands literal and repeat runs,
 * carrying bytes that cross a row end into the next call, and FragmentStream presents a list of
 * (offset, length) segments of another VDB as one continuous stream.
 */
using System;
using System.IO;
using System.Collections.Generic;
namespace A
{
	internal partial class DicomCodec:LY
	{
		/// <summary>
		/// Writes DICOM elements and their group lengths to a stream.
		/// </summary>
		private class BGC
		{
			/// <summary>
			/// Output stream that every PFC writes into; the positions saved in G refer to it.
			/// </summary>
			public VDB A = null;
			public DicomFormat.DicomParameters C = null;
			/// <summary>
			/// 0xFFFF means no group has been started yet. IsNewGroup also treats 0xFFFE as a group
			/// after which no new group length is opened.
			/// </summary>
			ushort currentGroup = 0xFFFF;
			private QFC dataSet = null;
			/// <summary>
			/// Nesting level that IsNewGroup compares with the level it is given; Q passes E
			/// itself.
			/// </summary>
			public int E;
			/// <summary>
			/// Stream positions of group-length values still to be filled in, pushed by P and
			/// popped by O.
			/// </summary>
			public Stack<long> G = new Stack<long>();
			public PFC F;
			private SFC sharedData;
			private XY pageInfo;
			private TransferSyntaxEncoding syntaxCodec;
			private ImageGear.Core.ImGearRasterPage rasterPage;
			private PixelDataChunkReader pixelReader;
			private SpecificCharacterSet characterSet = SpecificCharacterSet.Default;

			/// <summary>
			/// Used when pixel data comes from wdbmp: the chunk reader seeks wdbmp to shareddat.J
			/// and records shareddat.K as its row count. With pixelReader set, Q(element) uses the
			/// chunk-reader form of PFC.
			/// </summary>
			public BGC(VDB stream, VDB wdbmp, SFC shareddat, DicomFormat.DicomParameters Config)
			{
				Init(stream, Config);
				pixelReader = new PixelDataChunkReader(wdbmp, (int)shareddat.J, (int)shareddat.K);
				sharedData = shareddat;
			}
			/// <summary>
			/// Leaves C null and builds the data set without a transfer syntax.
			/// </summary>
			public BGC(VDB stream)
			{
				A = stream;
				C = null;
				dataSet = new QFC();
			}
			public BGC(VDB stream, DicomFormat.DicomParameters config)
			{
				Init(stream, config);
			}
			/// <summary>
			/// Used when pixel data comes from a raster page; the transfer-syntax encoding is
			/// looked up from config.ZC.
			/// </summary>
			public BGC(VDB stream, DicomFormat.DicomParameters config, ImageGear.Core.ImGearRasterPage page, XY info, SFC shared)
			{
				this.A = stream;
				this.C = config;
				this.dataSet = new QFC(config.ZC);
				this.syntaxCodec = TransferSyntaxEncodingTable.GetEncoding(config.ZC);
				this.sharedData = shared;
				this.pageInfo = info;
				this.rasterPage = page;
			}

			/// <summary>
			/// Resets currentGroup so the first element written opens a fresh group length.
			/// </summary>
			private void Init(VDB stream, DicomFormat.DicomParameters config)
			{
				this.currentGroup = 0xFFFF;
				this.A = stream;
				this.C = config;
				this.dataSet = new QFC(config.ZC);
			}

			/// <summary>
			/// Closes the most recently opened group. It pops the saved position, seeks back to it
			/// and writes a 32-bit length, then returns to the end. Example: slot at 100, current
			/// position 220, writes 220-100-4 = 116. With an empty stack nothing is written.
			/// </summary>
			public void O()
			{
				if (this.G.Count > 0)
				{
					long closeIndex = this.G.Pop();
					long curr = A.GB;
					A.OB(closeIndex, RDB.Begin);
					// The 4 subtracted is the length field itself, which is not counted in the
					// group length.
					A.IB((uint)(curr - closeIndex - 4));
					A.OB(curr, RDB.Begin);
				}
			}

			/// <summary>
			/// Any open group is closed first, so its length covers only its own elements. The
			/// position returned by AB is then kept for O to patch.
			/// </summary>
			public void P(ushort group, bool flag)
			{
				if (this.currentGroup != 0xFFFF)
					O();
				this.currentGroup = group;
				// Group length is element 0 of the group; example: group 0x0008 gives tag
				// 0x00080000.
				int tag = (group << 16);
				PFC temp = new PFC(A, tag, ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.UnsignedLong, DicomCodec.CO, flag);
				G.Push(temp.AB());

			}
			public void Q(int tag, ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations vr, object value, bool flag)
			{
				PFC temp = new PFC(A, tag, vr, value, flag);
				temp.Z();
			}
			/// <summary>
			/// True only when no group is open or the group number rises, the level equals E, and
			/// the current group is not 0xFFFE. Example: current 0x0008 and group 0x0010 gives
			/// true; 0x0008 again gives false.
			/// </summary>
			bool IsNewGroup(ushort group, int level)
			{
				if (this.currentGroup < group || this.currentGroup == 0xFFFF)
					if (level == this.E && this.currentGroup != 0xFFFE)
						return true;
				return false;
			}
			/// <summary>
			/// Write Element
			/// </summary>
			public void Q(ImageGear.Core.ImGearMetadataLeaf element, bool flag)
			{
				// When the char set is changed, everything after that must go with the new one.
				if (((ImageGear.Core.ImGearMetadataNode)element).Tag == 0x080005)
				{
					// The value is either one string or a string array for a multi-valued element.
					// It is parsed before the PFC is built, so this element and all later ones use
					// the new set.
					string s = element.Data as string;
					characterSet = (s != null) ? new SpecificCharacterSet(s) : new SpecificCharacterSet(element.Data as string[]);
				}
				if (pixelReader != null)
				{
					// The tags already created in DICM, need to set the proper length only.
					F = new PFC(A, element, flag, syntaxCodec, pixelReader, sharedData, C, E, characterSet);
				}
				else
				{
					F = new PFC(A, element, flag, rasterPage, pageInfo, syntaxCodec, sharedData, C, E, characterSet);
				}

				// Only elements for which PFC reports R are written; the rest are skipped
				// silently.
				if (F.R) 
				{
					// Group lengths are written for every group when C.AD is set, and always for
					// group 2, the file meta information. Z runs after P so the length element
					// comes before the group's first element.
					if (C.AD || F.Q == 2)
						if (IsNewGroup(F.Q, E))
							P(F.Q, flag);
					F.Z();
				}
			}

		}
		/// <summary>
		/// Reads DICOM attributes.
		/// </summary>
		internal partial class ZFC
		{
			internal partial class YFC
			{
                /// <summary>
                /// Reads one element header and its value. On each return, K is 0 or StatusKind.Third if the
                /// tag or value representation could not be read.
                /// </summary>
                public StatusKind CD(bool A)
				{
					// Copies the current tag and VR into U and V before ZC reads the next header
					// over them.
					U = this.A;
					V = PC;

					// ZC, AD and BD run in this order. Each can leave K at 0 or Third, which ends
					// the read at once.
					ZC();
					if (K == 0 || K == StatusKind.Third) // did we read the tag id and the value representation successfully
					{
						return K;
					}

					if (this.A == ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.NumberOfFrames)
					{
						if (M == 0 && N)
						{
							// After reading the tag id++ the value representation we save the start of previously
							// written sequence + the length of this sequence, so we can check
							// for "Item" tag (SQ (OW or OB) items).
							R = B.GB - 4;
						}
					}

					AD(A);
					if (K == 0 || K == StatusKind.Third) // did we read the tag id and the value representation successfully
					{
						return K;
					}

					BD(A);
					if (K == 0 || K == StatusKind.Third) // did we read the tag id and the value representation successfully
					{
						return K;
					}
					// Only logs a message, and only when DicomCodec.EO is set. Delimiter tags and
					// undefined lengths (CO) are excluded from the check.
					if (PC == ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.Unknown && this.A != ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.Item &&
						this.A != ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.ItemDelimitationItem && this.A != ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.SequenceDelimitationItem &&
						G > BO && G != CO && DicomCodec.EO)
					{
						DicomCodec.MOB(QHC.B(247503));
					}
					if (this.A == ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.PixelData)
					{
						// RC equal to CO marks an undefined length, so encapsulated pixel data
						// follows.
						if (RC == CO)
						{
							if (M != 0 && N)
							{
								// The length is undefined, so we must compute it.
								// We do this by going forward over the items
								// until the next tag that is not an item.

								long ctmp = B.GB;
								// Each pass reads one tag. While it is the item tag, the item
								// length is read and its data skipped. The loop stops at the first
								// other tag, usually the sequence delimiter.
								int ijk = DicomCodec.POB(B);
								while (ijk == unchecked((int)0xFFFEE000))
								{
									int szofitem = B.FC();
									// A negative length or an item reaching past the stream end
									// stops the scan early.
									if (szofitem < 0 || !B.KB(B.GB + szofitem))
										break;
									B.OB(szofitem, RDB.Current);
									ijk = DicomCodec.POB(B);
								}
								// Example: items of 0, 1000 and 2000 bytes take 3*8+3000 = 3024
								// bytes. Reading the delimiter tag adds 4 more, so pdlen = 3028-4
								// = 3024.
								uint pdlen = (uint)(B.GB - ctmp - 4); // -4 for the closing tag

								// Set to the start of the Pixel Data value
								B.OB(ctmp, RDB.Begin);
								// pdlen is 0 when the first tag read was not an item; G then falls
								// back to L.D.
								if (pdlen > 0)
								{
									// Known Object Sequence length
									G = pdlen;
								}
								else
								{
									// We were unable to read the item 
									G = L.D;
								}
							}
							else
							{
								// Take the rest of the stream as encapsulated pixel data
								G = (uint)(B.JB - B.GB);
								// O records where the pixel value starts. A non-zero O without S
								// makes CD defer the value further down.
								O = (uint)B.GB;
								P = G; // store the physical length as well
								Q = true; // set a flag to read the encapsulated data here
							}
						}
						else
						{
							// item length is known, no need to read ahead
							if (M == 0 && N)
							{
								O = (uint)B.GB;
								P = G;
							}
						}
					}

					// The value is read now when no pixel offset was recorded, or when S forces
					// it. The switch only chooses the delegate, with KB as the fallback for any VR
					// not listed.
					if (O == 0 || S)
					{
						switch (PC)
						{
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.ApplicationEntity:
								X = new WFC(this.LB);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.AgeString:
								X = new WFC(this.MB);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.AttributeTag:
								X = new WFC(this.NB);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.CodeString:
								X = new WFC(this.OB);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.Date:
								X = new WFC(this.PB);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.DecimalString:
								X = new WFC(this.QB);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.DateTime:
								X = new WFC(this.RB);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.FloatingPointSingle:
								X = new WFC(this.SB);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.FloatingPointDouble:
								X = new WFC(this.TB);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.IntegerString:
								X = new WFC(this.UB);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.LongString:
								X = new WFC(this.VB);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.LongText:
								X = new WFC(this.WB);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.OtherByteString:
								X = new WFC(this.XB);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.OtherFloatString:
								X = new WFC(this.YB);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.OtherWordString:
								X = new WFC(this.ZB);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.PersonName:
								X = new WFC(this.AC);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.ShortString:
								X = new WFC(this.BC);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.SignedLong:
								X = new WFC(this.CC);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.SequenceOfItems:
								X = new WFC(this.DC);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.SignedShort:
								X = new WFC(this.EC);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.ShortText:
								X = new WFC(this.FC);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.Time:
								X = new WFC(this.GC);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.UniqueIdentifier:
								X = new WFC(this.HC);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.UnsignedLong:
								X = new WFC(this.IC);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.UnsignedShort:
								X = new WFC(this.JC);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.Unknown:
								X = new WFC(this.KC);
								break;
							case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.UnlimitedText:
								X = new WFC(this.LC);
								break;
							default:
								X = new WFC(this.KB);
								break;
						}
					}
					if (O == 0 || S)
					{
						if (RC != CO && SC != ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.Item)
						{
							// Do not try to read 0xFFFEE000 value.
							// Its length is never > 0. This tag is just a delimiter
							// of the sequence of items inside SQ "attribute".
							if (B.KB(B.GB + RC))
							{
								X();
							}
							else
							{
								K = StatusKind.Third;
							}

							if (DicomCodec.EO)
							{
								DicomCodec.NOB(QHC.B(247552));
								DicomCodec.MOB(Convert.ToString(I));
							}
						}
					}
					else
					{
						// K = Fourth tells the caller that this element's value still has to be
						// read from offset O.
						H = Array.CreateInstance(typeof(byte), 1);

						// The pixel data is read later; store a single zero byte
						// as the value for now.
						((byte[])H)[0] = (byte)(0);

						K = StatusKind.Fourth;
					}

					// W is set from the value just read, so elements read after this one are
					// decoded with the new character set.
					if (this.A == ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.SpecificCharacterSet)
					{
						string s = H as string;
						W = (s != null) ? new SpecificCharacterSet(s) : new SpecificCharacterSet(H as string[]);
					}
					return K;
				}

				/// <summary>
				/// Reads a header and value like CD, without the Pixel Data handling. When A is set
				/// it compares the VR read (F) with the expected one (E), but the result only
				/// chooses which message is logged while DicomCodec.EO is set.
				/// </summary>
				public void DD(bool A, bool B)
				{
					ZC();
					AD(A);
					if (A) // compare or match the information we read for validation only
					{
						bool TmpCompareFlag = true;
						if (F.ValueRepresentation != ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.Unknown || F.ValueRepresentation != ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.None)
						{
							if (F.ValueRepresentation != E.ValueRepresentation)
							{
								switch (this.A)
								{
									case ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.SmallestImagePixelValue:
									case ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.LargestImagePixelValue:
									case ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.SmallestPixelValueInSeries:
									case ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.LargestPixelValueInSeries:
									case ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.PixelPaddingValue:
									case ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.RedPaletteColorLookupTableDescriptor:
									case ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.GreenPaletteColorLookupTableDescriptor:
									case ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.BluePaletteColorLookupTableDescriptor:
									case ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.RedPaletteColorLookupTableData:
									case ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.GreenPaletteColorLookupTableData:
									case ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.BluePaletteColorLookupTableData:
									case ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.LUTDescriptor:
										{
											// these can have either of unsigned or signed short
											if (F.ValueRepresentation != ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.SignedShort || F.ValueRepresentation != ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.UnsignedShort)
											{
												TmpCompareFlag = true;
											}
											else
											{
												TmpCompareFlag = false;
											}
										}
										break;
									case ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.PixelData:
										{
											// Pixel Data can be either other byte string or other word string
											if (F.ValueRepresentation != ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.OtherByteString || F.ValueRepresentation != ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.OtherWordString)
											{
												TmpCompareFlag = true;
											}
											else
											{
												TmpCompareFlag = false;
											}
										}
										break;
									default:
										TmpCompareFlag = false;
										break;
								}

								// SH and LO read in place of each other are accepted as a match.
								if ((F.ValueRepresentation == ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.ShortString && E.ValueRepresentation == ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.LongString) ||
									(F.ValueRepresentation == ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.LongString && E.ValueRepresentation == ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.ShortString))
								{
									TmpCompareFlag = true;
								}

								// if no explicit, but implicit
								if (F.ValueRepresentation == 0)
								{
									if (E.ValueRepresentation == ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.LongString ||
										E.ValueRepresentation == ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.ShortString)
									{
										TmpCompareFlag = true;
									}
								}

								if (TmpCompareFlag)
								{
									if (DicomCodec.EO)
									{
										DicomCodec.MOB(QHC.B(247571));
									}
								}
								else
								{
									if (DicomCodec.EO)
									{
										DicomCodec.MOB(QHC.B(247743));
									}
								}
							}
						}
					}
					BD(A);
				}

				/// <summary>
				/// Reusable byte buffer that starts at 512 bytes and reports C as its used length.
				/// </summary>
				internal class XFC
				{
					byte[] buffer;
					int length;
					public XFC()
					{
						this.buffer = new byte[this.length = 0x200]; 
					}
					public int C
					{
						get
						{
							return this.length;
						}
						// Growing allocates a new array of twice the length, rounded up to a
						// multiple of 8, and does not copy the old bytes. Example: 701 gives 1402,
						// rounded to 1408. Shrinking keeps the current array.
						set
						{
							this.length = value;
							if (this.length > this.buffer.Length)
							{
								this.buffer = new byte[ImGearMath.RoundUpToMultiple(this.length << 1, 8)];
							}
						}
					}
					public byte[] D
					{
						get
						{
							return this.buffer;
						}
					}
				}

				/// <summary>
				/// Parameterless value reader picked per VR in CD and called as X().
				/// </summary>
				private delegate void WFC();
			}
		}

		/// <summary>
		/// Reads pixel data from a stream, starting at a given offset,
		/// into a fixed-size buffer.
		/// </summary>
		internal class PixelDataChunkReader
		{
			/// <summary>
			/// 512*512 = 262144 bytes per chunk.
			/// </summary>
			const int BufferSize = (512 // Number of rows (lines) of samples.
				*512); // Number of samples per row (line).

			byte[] buffer;
			VDB stream;
			int offset;
			int rowCount;

			/// <summary>
			/// The stream is positioned at offset at once. Each later I(count) continues from there
			/// and overwrites the buffer from index 0, so count must stay at or below G.
			/// </summary>
			public PixelDataChunkReader(VDB stream, int offset, int nrrows)
			{
				this.stream = stream;
				this.offset = offset;
				rowCount = nrrows;
				buffer = new byte[PixelDataChunkReader.BufferSize];
				this.stream.OB(this.offset, RDB.Begin);
			}

			public byte[] F
			{
				get
				{
					return buffer;
				}
			}

			public int G
			{
				get
				{
					return PixelDataChunkReader.BufferSize;
				}
			}
			public int H
			{
				get
				{
					return rowCount;
				}
			}
			public void I(int count)
			{
				stream.MB(buffer, 0, count);
			}
		}
	}

	/// <summary>
	/// Optimized run length decoder
	/// </summary>
	internal class RunLengthDecoder : KZ
	{
		/// <summary>
		/// Set when the probe finds runs crossing row ends; it decides how DB spills repeat runs.
		/// </summary>
		bool overrunsRows;
		/// <summary>
		/// Bytes decoded past count in one DB call; they are copied to the start of the next call's
		/// output.
		/// </summary>
		int spillCount;
		byte[] spillBuffer;

		/// <summary>
		/// With check set, the constructor probes the compressed data and restores the stream
		/// position afterwards.
		/// </summary>
		public RunLengthDecoder(bool check, VDB stream, int count, int compressedLength)
			: base(false)
		{
			overrunsRows = false;
            if (check)
			{
				overrunsRows = DetectOverrun(stream, count, compressedLength);
			}
		}
		public bool MB
		{
			get
			{
				return overrunsRows;
			}
		}

		/// <summary>
		/// Always true, so decoding loops stop only when count bytes are produced.
		/// </summary>
		public override bool FB(sbyte b, long pos)
		{
			return true;
		}

		// Length of a repeat run.
		public override int HB(sbyte b)
		{
			// Example: b = -3 gives 4 copies of the next byte.
			return -b + 1;
		}

		// any pre process before attempting decoding.
		public override void EB()
		{
		}

		// Compute the length of a literal run
		public override int GB(sbyte b)
		{
			// Example: b = 5 gives 6 literal bytes copied from the stream.
			return b + 1;
		}

		public override void DB(VDB stream, byte[] dest, int offset, int count)
		{
			long ldStart = stream.GB;
			EB();

			int pXb = 0;
			// Spill from the previous row is placed first, before any new control byte is read.
			if (spillCount > 0)
			{
				//Copy Spill from the last attempt
				Array.Copy(spillBuffer, 0, dest, offset, spillCount);
				pXb += spillCount;
				spillCount = 0;
			}
			while (pXb < count)
			{
				sbyte b = (sbyte)stream.LB();
				if (!FB(b, stream.GB - ldStart))
					break;
				int length;
				if ((b & 0x80) == runFlag)
				{
					//byte group
					length = GB(b);
					// Example: count 10, pXb 8, literal run of 5. Two bytes go to dest and the
					// other 3 are read into spillBuffer for the next call.
					if (pXb + length > count)
					{
						spillCount = (pXb + length - count);
						length = (count - pXb);
					}
					stream.MB(dest, offset + pXb, length);
					if (spillCount > 0)
					{
						EnsureSpillBuffer();
						stream.MB(spillBuffer, 0, spillCount);
					}
				}
				else
				{
					//repeat group
					length = HB(b);

					// Example: count 10, pXb 8, repeat run of 5 gives spillCount 3 and length 2.
					// Without overrunsRows, spillCount grows to 5, so the next row starts with all
					// 5 copies.
					if (pXb + length > count)
					{
						spillCount = (pXb + length - count);
						length = (count - pXb);
						if (!overrunsRows)
						{
							spillCount += length;
						}
					}
					byte cc = stream.LB();
					RAB.O(dest, offset + pXb, length, cc);

					if (spillCount > 0)
					{
						EnsureSpillBuffer();
						RAB.O(spillBuffer, 0, spillCount, cc);
					}
				}
				pXb += length;
			}
		}

		/// <summary>
		/// Decodes count bytes with no spill carried between calls; a literal run that crosses
		/// count is cut short.
		/// </summary>
		public void NB(VDB stream, byte[] dest, int offset, int count)
		{
			long ldStart = stream.GB;
			EB();
			byte cc = 0;
			int pXb = 0;
			while (pXb < count)
			{
				sbyte b = (sbyte)stream.LB();
				if (!FB(b, stream.GB - ldStart))
					break;
				int length;
				if ((b & 0x80) == runFlag)
				{
					//byte group
					length = GB(b);
					if (pXb + length > count)
						length = (count - pXb);
					stream.MB(dest, offset + pXb, length);

				}
				else
				{
					//repeat group
					length = HB(b);

					if (pXb + length > count)
					{
						// Near the end, the rest is filled with the previous run's byte (0 if
						// none), and the stream steps back one byte to this run's value byte.
						if (pXb >= count - 2)
						{
							RAB.O(dest, offset + pXb, count - pXb, cc);
							pXb = count;
							//Rewind
							stream.OB(-1, RDB.Current);
						}
						else
						{
							// Rewrites b so that HB gives exactly the remaining bytes. Example:
							// pXb 5, count 10 gives b = -4 and length 5.
							b = (sbyte)(pXb - count + 1);
							length = HB(b);
							cc = stream.LB();
							RAB.O(dest, offset + pXb, length, cc);
						}
					}
					else
					{
						cc = stream.LB();
						RAB.O(dest, offset + pXb, length, cc);
					}
				}
				pXb += length;
			}
		}

		/// <summary>
		/// Measures up to min(10, pixelCount) rows and counts those whose runs decode to more than
		/// length bytes. Three such rows mean overrun, and the stream is always restored to its
		/// start.
		/// </summary>
		private bool DetectOverrun(VDB stream, int pixelCount, int length)
		{
			long ldStart = stream.GB;
			int rCount = Math.Min(10, pixelCount);
			int pXb = 0;
			for (int i = 0; i < rCount; i++)
			{
				pXb += (MeasureRow(stream, length) - length) > 0 ? 1 : 0;
				if (pXb >= 3)
					break;
			}
			stream.OB(ldStart, RDB.Begin);
			return (pXb >= 3);
		}

		/// <summary>
		/// Skips over runs without writing anything. The total returned can exceed count when the
		/// last run crosses it. Example: count 8 with runs of 6 and 4 returns 10.
		/// </summary>
		private int MeasureRow(VDB stream, int count)
		{
			long ldStart = stream.GB;
			int pXb = 0;
			EB();
			pXb = 0;
			while (pXb < count)
			{
				sbyte b = (sbyte)stream.LB();
				if (!FB(b, stream.GB - ldStart))
					break;
				int length;
				if ((b & 0x80) == runFlag)
				{
					//byte group
					length = GB(b);
					stream.OB(length, RDB.Current);
				}
				else
				{
					//repeat group
					length = HB(b);
					stream.OB(1, RDB.Current);
				}
				pXb += length;
			}
			return pXb;
		}

		/// <summary>
		/// The first allocation is exact; later growth doubles the needed size. Old contents are
		/// dropped, which is harmless because every call is followed by a fresh write.
		/// </summary>
		private void EnsureSpillBuffer()
		{
			if (spillBuffer == null)
			{
				spillBuffer = new byte[spillCount];
			}
			else if (spillBuffer.Length < spillCount)
			{
				spillBuffer = new byte[spillCount * 2];
			}
		}
	}


    /// <summary>
    /// VDB view over a list of (offset, length) segments of another VDB
    /// </summary>
    internal class FragmentStream : VDB
    {

        readonly VDB source;
        readonly IList<KeyValuePair<long, int>> segments;
        readonly int totalLength;
        /// <summary>
        /// Logical position in the joined segments, separate from the source stream's own position.
        /// </summary>
        long position;

        /// <summary>
        /// Segment lengths are summed once, so the list must not change after construction.
        /// </summary>
        public FragmentStream(IList<KeyValuePair<long, int>> segmentList, VDB stream)
            :base(stream.BC)
        {
            this.source = stream;
            this.segments = segmentList;
            this.position = 0;
            this.totalLength = 0;
            foreach (var kv in segments)
            {
                this.totalLength += kv.Value;
            }
        }

        internal override void EB()	{}

        public override Stream FB
        {
            get
            {
                return this.source.FB;
            }
        }

        public override long GB
        {
            get
            {
                return this.position;
            }
            set
            {
                this.position = value;
            }
        }

        public override long JB
        {
            get
            {
                return this.totalLength;
            }
            set
            {

            }
        }
        /// <summary>
        /// True when the given logical offset lies within the total length of all segments.
        /// </summary>
        public override bool KB(long length)
        {
            return this.totalLength >= length;
        }

        /// <summary>
        /// Moves only the logical position; the source is positioned on each read.
        /// </summary>
        public override long OB(long offset, RDB origin)
        {
            switch (origin)
            {
                case RDB.Current:
                    this.position += offset;
                    break;
                case RDB.Begin:
                    this.position = offset;
                    break;
                case RDB.End:
                    this.position = JB + offset;
                    break;
            }
            return this.position;
        }

        public override void HB()
        {
            this.source.HB();
        }

        /// <summary>
        /// Each byte read maps the logical position to a source offset, seeks there and reads one
        /// byte.
        /// </summary>
        public override byte LB()
        {
            int count;
            long offset = MapPosition(out count);
            this.source.OB(offset, RDB.Begin);
            byte result = this.source.LB();
            position++;
            return result;
        }

        public override void MB(byte[] dst, int index, int count)
        {
            NB(dst, index, count);
        }

        /// <summary>
        /// Reads across segment boundaries. Example: segments (1000,300) and (5000,200) at position
        /// 250 with count 100 read 50 bytes from 1250 and 50 from 5000. It stops and returns fewer
        /// bytes when no segment remains.
        /// </summary>
        public override int NB(byte[] dst, int index, int count)
        {
            int totalRead = 0;
            int remaining = count;
            while (remaining > 0)
            {
                int tcheck;
                long offset = this.MapPosition(out tcheck);
                this.source.OB(offset, RDB.Begin);
                int toread = Math.Min(tcheck, remaining);
                if (toread <= 0)
                    break;
                source.MB(dst, index, toread);
                position += toread;
                totalRead += toread;
                index += toread;
                remaining -= toread;
            }
            return totalRead;
        }

        public override void IB(byte[] src, int dstIndex, int count)
        {
        }

        /// <summary>
        /// Linear scan over the segments; aux receives the bytes left in the matching segment.
        /// Example: segment (1000,300) at position 250 returns 1250 with aux 50. Past the last
        /// segment it returns 0 with aux 0.
        /// </summary>
        private long MapPosition(out int aux)
        {
            long bTotal = 0;
            foreach (var kv in segments)
            {
                if (position < bTotal + kv.Value)
                {
                    long retValue = kv.Key + (long)position - bTotal;
                    aux = (int)(kv.Key + (long)kv.Value - retValue);
                    return retValue;
                }
                bTotal += kv.Value;
            }
            aux = 0;
            return 0;
        }

    }
}
