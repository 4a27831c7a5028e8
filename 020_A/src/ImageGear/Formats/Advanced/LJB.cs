/*
 * Reads and writes a segmented one-bit raster format. ReadPCDInfo walks a tag-driven header until
 * the image data tag. GetImageInfo adds a black and white palette and optional metadata. ReadImage
 * builds an empty page, and LoadPageDIB decodes into it through a decoder chosen by the
 * compression code. SaveImage writes the header with WriteHeader, then streams encoded rows
 * through a PCDFile wrapper and ends with FlushSegment(true). PCDSegmentFile frames payload bytes
 * as segments inside length-prefixed records. On read it finds each segment marker and checks
 * record boundaries; on write it buffers bytes and emits a framed record per flush.
 */
using System;
using System.Collections;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Formats.Advanced
{
	/// <summary>
	/// On read, payload bytes arrive in segments, each starting with the marker pair 0xfe 0x92 and
	/// a two-byte big-endian length, nested in records with their own length prefix. On write, up
	/// to m_SegmentSize bytes are buffered and then emitted as one such record.
	/// </summary>
	internal class PCDSegmentFile : ImGearStreamFile
	{
		private ushort m_SegmentSize;
		/// <summary>
		/// Bytes consumed in the current record; when it equals m_RecordLength, the next record
		/// header is read.
		/// </summary>
		private int m_RecordPosition;
		/// <summary>
		/// Payload bytes read or buffered in the current segment. On read, zero (the initial state)
		/// forces a marker search before the first byte.
		/// </summary>
		private int m_SegmentPosition;
		/// <summary>
		/// Payload length taken from the last segment marker, replacing the constructor's initial
		/// value of m_SegmentSize.
		/// </summary>
		private ushort m_SegmentLength;
		private ushort m_RecordLength;
		private byte[] m_Buffer;
		/// <summary>
		/// Segments flushed so far; zero means the next flush also writes the format header and
		/// uses the larger record length.
		/// </summary>
		private long m_SegmentCount;
		private ImGearRasterPage m_Page;
		private ImGearFile m_HeaderFile;
		private ImGearCompressions m_Compression;

		/// <summary>
		/// Reading constructor: the caller supplies the first record's payload length, since no
		/// record header precedes it here.
		/// </summary>
		public PCDSegmentFile(Stream stream, BIT_ORDER bitOrder, bool ownsStream, ushort segmentSize, ushort recordLength) : base(stream, bitOrder, ownsStream)
		{
			m_SegmentPosition = 0;
			m_RecordPosition = 0;
			m_SegmentSize = segmentSize;
			m_SegmentLength = m_SegmentSize;
			m_RecordLength = recordLength;
			m_Buffer = new byte[m_SegmentSize];
			m_SegmentCount = 0;
		}

		/// <summary>
		/// Writing constructor: keeps page, header file and compression so the first FlushSegment
		/// can call PCD.WriteHeader; m_RecordLength stays zero.
		/// </summary>
		public PCDSegmentFile(Stream stream, BIT_ORDER bitOrder, bool ownsStream, ushort segmentSize, ImGearRasterPage page, ImGearFile headerFile, ImGearCompressions compression) : base(stream, bitOrder, ownsStream)
		{
			m_RecordPosition = 0;
			m_SegmentPosition = 0;
			m_SegmentSize = segmentSize;
			m_SegmentLength = m_SegmentSize;
			m_Buffer = new byte[m_SegmentSize];
			m_SegmentCount = 0;
			m_Page = page;
			m_Compression = compression;
			m_HeaderFile = headerFile;
		}

		/// <summary>
		/// Reads a two-byte big-endian record length, subtracts the 8 header bytes to get the
		/// payload count, and skips the six remaining header bytes. Example: 0x00 0x20 gives 32 - 8
		/// = 24.
		/// </summary>
		private void ReadNextRecordHeader()
		{
			if (m_RecordPosition == m_RecordLength)
			{
				m_RecordPosition = 0;
				byte high = (byte)BaseStream.ReadByte();
				byte low = (byte)BaseStream.ReadByte();
				m_RecordLength = (ushort)((high << 8 | low) - 8);
				byte[] header = new byte[6];
				BaseStream.Read(header, 0, 6);
			}
		}

		/// <summary>
		/// A marker search runs when the segment is used up or on the first call. Marker and length
		/// bytes count toward the record only after the first segment, so record-boundary checks
		/// can fall between the marker bytes.
		/// </summary>
		public override byte ReadByte()
		{
			if (m_RecordPosition == m_RecordLength)
			{
				ReadNextRecordHeader();
			}

			if (m_SegmentPosition == m_SegmentLength || m_SegmentPosition == 0)
			{
				byte first = 0;
				byte second = 0;
				long length;
				do
				{
					first = (byte)BaseStream.ReadByte();
					if (m_SegmentPosition != 0)
					{
						m_RecordPosition++;
					}
					if (m_RecordPosition == m_RecordLength)
					{
						ReadNextRecordHeader();
					}
					if (first == 0xfe)
					{
						second = (byte)BaseStream.ReadByte();
					}
					if (m_SegmentPosition != 0)
					{
						m_RecordPosition++;
					}
					if (m_RecordPosition == m_RecordLength)
					{
						ReadNextRecordHeader();
					}
					length = BaseStream.Length;
				}
				while (length > BaseStream.Position && (first != 0xfe || second != 0x92));

				// The stream ended without finding a marker.
				if (first != 0xfe || second != 0x92)
				{
					ImGearException.ThrowError(ImGearErrorCodes.ERR_CorruptedData, StringTable.GetString(4785));
				}

				byte high = (byte)BaseStream.ReadByte();
				if (m_SegmentPosition != 0)
				{
					m_RecordPosition++;
				}
				if (m_RecordPosition == m_RecordLength)
				{
					ReadNextRecordHeader();
				}

				byte low = (byte)BaseStream.ReadByte();
				if (m_SegmentPosition != 0)
				{
					m_RecordPosition++;
				}
				if (m_RecordPosition == m_RecordLength)
				{
					ReadNextRecordHeader();
				}

				m_SegmentPosition = 0;
				// Big-endian length; for example, 0x1f 0xd9 gives 8153, the same as
				// DefaultSegmentSize.
				m_SegmentLength = (ushort)(high << 8 | low);
			}

			// Both counters advance per payload byte, so the record and segment boundaries stay in
			// step with the stream.
			m_SegmentPosition++;
			m_RecordPosition++;

			int value = BaseStream.ReadByte();
			if (value == -1)
			{
				throw new EndOfStreamException();
			}
			return (byte)value;
		}

		public void FlushSegment(bool last)
		{
			// 12 bytes of framing are added: a two-byte length, a four-byte id, two zeros, the
			// two-byte marker and a two-byte segment length. The first segment adds the 23 header
			// bytes WriteHeader emits, counting two per ushort write. Example: 100 buffered bytes
			// in a first and last segment give 100 + 35 + 4 = 139.
			ushort length = (ushort)(m_SegmentCount == 0 ? m_SegmentPosition + 35 : m_SegmentPosition + 12);
			if (last)
			{
				// Room for the four trailer bytes written at the end.
				length += 4;
			}

			BaseStream.WriteByte((byte)(length >> 8));
			BaseStream.WriteByte((byte)(length & 0xff));

			uint fieldId = 0xD3EEFB00;
			byte[] id = new byte[4];
			id[0] = (byte)(fieldId >> 24);
			id[1] = (byte)(fieldId >> 16);
			id[2] = (byte)(fieldId >> 8);
			id[3] = (byte)fieldId;
			BaseStream.Write(id, 0, 4);
			BaseStream.WriteByte(0);
			BaseStream.WriteByte(0);

			// Only the first segment carries the format header, placed between the record prefix
			// and the segment marker.
			if (m_SegmentCount == 0)
			{
				PCD.WriteHeader(m_Page, m_HeaderFile, m_Compression);
			}

			BaseStream.WriteByte(0xfe);
			BaseStream.WriteByte(0x92);
			BaseStream.WriteByte((byte)(m_SegmentPosition >> 8));
			BaseStream.WriteByte((byte)(m_SegmentPosition & 0xff));
			BaseStream.Write(m_Buffer, 0, m_SegmentPosition);

			// Resets the counters so the next Write starts a new segment in the same buffer.
			m_SegmentPosition = 0;
			m_RecordPosition = 0;
			m_SegmentCount++;

			if (last)
			{
				BaseStream.WriteByte(0x93);
				BaseStream.WriteByte(0);
				BaseStream.WriteByte(0x71);
				BaseStream.WriteByte(0);
			}
		}

		public void FlushSegment()
		{
			FlushSegment(false);
		}

		/// <summary>
		/// A full buffer is flushed only when more data arrives, so the caller must end with
		/// FlushSegment(true) to write what remains and the trailer.
		/// </summary>
		public override void Write(byte[] data, int offset, int count)
		{
			if (m_SegmentPosition == m_SegmentSize)
			{
				FlushSegment();
			}
			Array.Copy(data, offset, m_Buffer, m_SegmentPosition, count);
			m_SegmentPosition += count;
		}
	}

	internal class PCD : AFormat
	{
		public PCD() {InitPCD();}

		/// <summary>
		/// Payload bytes per segment used by the MMR save path.
		/// </summary>
		public static ushort DefaultSegmentSize()
		{
			return 0x1fd9;
		}

		private void InitPCD() 
		{
			m_Code = ImGearFormats.PCD;
			ShortName = ImGearErrorStrings.PCDFormatNameShort;
			FullName = ImGearErrorStrings.PCDFormatName;
			Extensions = ImGearFormatStrings.PCDExtList;

		}

		public class PCDInformation : AImageInformation 
		{
			public PCDInformation() 
			{
			}

			/// <summary>
			/// Maps the stored compression code to a library compression. Codes 3 and 11 both give
			/// NONE, and unknown codes give AUTO.
			/// </summary>
			public override ImGearCompressions Compression
			{
				get
				{
					ImGearCompressions res; 

					switch(Info1.CompressionId)
					{
						case 1:
							res = ImGearCompressions.IBM_MMR;
							break;
						case 3: 
							res = ImGearCompressions.NONE;
							break;
						case 6:
							res = ImGearCompressions.RLE;
							break;
						case 8:
							res = ImGearCompressions.ABIC;
							break;
						case 10:
							res = ImGearCompressions.ABIC_CONCATENATED;
							break;
						case 11:
							res = ImGearCompressions.NONE;
							break;
						case 0x80:
							res = ImGearCompressions.CCITT_G3;
							break;
						case 0x81:
							res = ImGearCompressions.CCITT_G3_2D;
							break;
						case 0x82:
							res = ImGearCompressions.CCITT_G4;
							break;
						case 0x83:
							res = ImGearCompressions.JPEG;
							break;
						default:
							res = ImGearCompressions.AUTO;
							break;
					}

					return res;
				}
			}

			/// <summary>
			/// Filled by ReadPCDInfo.
			/// </summary>
			public PCDInfo Info1;

		}

		public override int WriteOptions(ImGearFile file, AIOPackage package)
		{
			return 1;
		}
		

		/// <summary>
		/// Each supported branch seeks back four bytes, the tag, length and value word ReadPCDInfo
		/// consumed for the image data tag. The decoder then starts at that tag. The PCDFile size
		/// argument differs by code: 0x1fd9 for both G3 codes, 0xffff for G4, 0x1ffc for MMR, and
		/// the header's DataLength for uncompressed data.
		/// </summary>
		public override void LoadPageDIB(ImGearRasterPage page, ImGearFile file, AImageInformation imageInfo) 
		{
			PCDInformation info = (PCDInformation) imageInfo;

			switch(info.Info1.CompressionId)
			{
				case 0x80:
				{
					// A BitOrderId of 1 selects the decoder's alternate bit order.
					PCDDecoder decoder = new PCDDecoder(info.Info1.BitOrderId == 1, false);
					file.Seek(-4, SEEK_ORIGIN.CUR);
					PCDFile data = new PCDFile(file.BaseStream, file.BitOrder, false, 0x1fd9);
					decoder.DecodeG3(data, 0, page.DIB, (int)info.Info1.Height, 0, false, false, false);

					break;
				}
				case 0x81:
				{
					PCDDecoder decoder = new PCDDecoder(info.Info1.BitOrderId == 1, false);
					file.Seek(-4, SEEK_ORIGIN.CUR);
					PCDFile data = new PCDFile(file.BaseStream, file.BitOrder, false, 0x1fd9);
					decoder.DecodeG32D(data, 0, page.DIB, (int)info.Info1.Height, 0);
					
					break;
				}
				case 0x82:
				{
					PCDDecoder decoder = new PCDDecoder(info.Info1.BitOrderId == 1, false);
					file.Seek(-4, SEEK_ORIGIN.CUR);
					PCDFile data = new PCDFile(file.BaseStream, file.BitOrder, false, 0xffff);
					decoder.DecodeG4(data, 0, page.DIB, (int)info.Info1.Height, 0);
					
					break;
				}
				// JPEG, RLE and codes 8, 10 and 11 are recognised but raise an
				// unsupported-compression error.
				case 0x83:
				{
					ImGearException.ThrowError(ImGearErrorCodes.ERR_UnSupportedCompression, ImGearErrorStrings.Huffman);
					break;
				}
				case 1:
				{
					PCDDecoder decoder = new PCDDecoder(info.Info1.BitOrderId == 1, false);
					file.Seek(-4, SEEK_ORIGIN.CUR);
					PCDFile data = new PCDFile(file.BaseStream, file.BitOrder, false, 0x1ffc);
					decoder.DecodeMMR(data, 0, page.DIB, (int)info.Info1.Height, 0);

					break;
				}
				case 3:
				{
					PCDDecoder decoder = new PCDDecoder(info.Info1.BitOrderId == 1, false);
					file.Seek(-4, SEEK_ORIGIN.CUR);
					PCDFile data = new PCDFile(file.BaseStream, file.BitOrder, false, info.Info1.DataLength);
					decoder.DecodeUncompressed(data, 0, page.DIB, (int)info.Info1.Height, 0);

					break;
				}
				case 6:
				{
					ImGearException.ThrowError(ImGearErrorCodes.ERR_UnSupportedCompression, ImGearErrorStrings.Huffman);
					break;
				}
				case 8:
				{
					ImGearException.ThrowError(ImGearErrorCodes.ERR_UnSupportedCompression, ImGearErrorStrings.PCD_New_Huffman);
					break;
				}
				case 10:
				{
					ImGearException.ThrowError(ImGearErrorCodes.ERR_UnSupportedCompression, ImGearErrorStrings.PCD_Plain_New_Huffman);
					break;
				}
				case 11:
				{
					ImGearException.ThrowError(ImGearErrorCodes.ERR_UnSupportedCompression, ImGearErrorStrings.PCD);
					break;
				}
				default:
				{
					ImGearException.ThrowError(ImGearErrorCodes.ERR_UnSupportedCompression, ImGearErrorStrings.Not_Decompress);
					break;
				}
			}


			return;
		}

		/// <summary>
		/// Each entry is a tag byte and a length byte. For ExtendedCode, the length byte is the
		/// real tag and a big-endian word follows, kept in val. The loop stops after the ImageData
		/// tag, leaving the stream just past its value word.
		/// </summary>
		public static PCDInformation ReadPCDInfo(ImGearFile file) 
		{
			ushort val = 0;
			file.BitOrder = BIT_ORDER.MSB_FIRST;

			PCDInformation info = new PCD.PCDInformation();

			PCDTag tag;
			do
			{
				tag = (PCDTag)file.ReadByte();
				byte length = file.ReadByte();

				if (tag == PCDTag.ExtendedCode)
				{
					tag = (PCDTag)length;
					val = (ushort)file.ReadMotorolaWord();
				}

				switch (tag)
				{
					case PCDTag.BeginSegment:
					{
						file.Seek(length, SEEK_ORIGIN.CUR);
						break;
					}
					case PCDTag.BeginImageContent:
					{
						file.Seek(length, SEEK_ORIGIN.CUR);
						break;
					}
					case PCDTag.ImageSize:
					{
						info.Info1.ResolutionUnit = file.ReadByte();
						info.Info1.XResolution = file.ReadMotorolaWord();
						info.Info1.YResolution = file.ReadMotorolaWord();

						// Unit 0 maps to tens of inches, 1 to tens of centimetres, and anything
						// else to no absolute unit; WriteHeader uses the same codes.
						info.Info1.Resolution = new ImGearResolution(info.Info1.ResolutionUnit == 0 ? ImGearResolutionUnits.TEN_INCHES : info.Info1.ResolutionUnit == 1 ? ImGearResolutionUnits.TEN_CENTIMETERS : ImGearResolutionUnits.NO_ABS);
						info.Info1.Resolution.XNumerator = (int)info.Info1.XResolution;
						info.Info1.Resolution.XDenominator = 1;
						info.Info1.Resolution.YNumerator = (int)info.Info1.YResolution;
						info.Info1.Resolution.YDenominator = 1;

						info.Info1.Width = file.ReadMotorolaWord();
						info.Info1.Height = file.ReadMotorolaWord();

						break;
					}
					case PCDTag.ImageData:
					{
						// Uses the word read with the extended tag, so DataLength comes from that
						// tag's own entry.
						info.Info1.DataLength = val;
						break;
					}
					case PCDTag.IdeSize:
					{
						info.Info1.IdeSize = file.ReadByte();
						break;
					}
					case PCDTag.ImageEncoding:
					{
						info.Info1.CompressionId = file.ReadByte();
						info.Info1.RecordingId = file.ReadByte();

						// A two-byte entry has no bit-order byte and gets fill order 1. A
						// three-byte entry gives fill order 1 for bit order 0, otherwise 2. Other
						// lengths leave the fill order unchanged.
						if (length == 2)
						{
							info.Info1.FillOrder = 1;
						}
						else if (length == 3)
						{
							info.Info1.BitOrderId = file.ReadByte();
							info.Info1.FillOrder = (byte)(info.Info1.BitOrderId == 0 ? 1 : 2);
						}
						break;
					}
					case PCDTag.EndImageContent:
					case PCDTag.EndSegment:
					case PCDTag.ImageLutId:
					{
						break;
					}
				}
											
			}
			while (tag != PCDTag.ImageData);

			return info;
			
		}



		public override AImageInformation GetImageInfo(ImGearFile file, int pageNumber, bool includeMetadata, AIOPackage package)
		{
			PCDInformation info = ReadPCDInfo(file);
			
			// Index 0 is black and index 1 is white.
			info.Palette = new ImGearRGBQuad[2];

			info.Palette[0].Red = info.Palette[0].Green = info.Palette[0].Blue = 0;
			info.Palette[1].Red = info.Palette[1].Green = info.Palette[1].Blue = 0xff;


			info.Palette[0].Reserved = info.Palette[1].Reserved = 0;

			if(includeMetadata)
			{
				info.Metadata = new ImGearMetadataTree(ImGearMetadataFormats.PCD, 6);
				
				// Header values are stored as leaves with ids 1001 to 1009.
				info.Metadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PCD, 1001, info.Info1.Width, ImGearNativeDataTypes.WORD, false));
				info.Metadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PCD, 1002, info.Info1.Height, ImGearNativeDataTypes.WORD, false));
				info.Metadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PCD, 1003, info.Info1.IdeSize, ImGearNativeDataTypes.WORD, false));
				info.Metadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PCD, 1004, info.Info1.XResolution, ImGearNativeDataTypes.WORD, false));
				info.Metadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PCD, 1005, info.Info1.YResolution, ImGearNativeDataTypes.WORD, false));
				info.Metadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PCD, 1006, info.Info1.BitOrderId, ImGearNativeDataTypes.BYTE, false));
				info.Metadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PCD, 1007, info.Info1.ResolutionUnit, ImGearNativeDataTypes.BYTE, false));
				info.Metadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PCD, 1008, info.Info1.CompressionId, ImGearNativeDataTypes.BYTE, false));
				info.Metadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PCD, 1009, info.Info1.FillOrder, ImGearNativeDataTypes.WORD, false));
			}

			return info;
		}

		public override LineConverter CreateLineConverter(ImGearRasterPage page, AIOPackage package, ImGearCompressions compression, ImGearSaveOptions options, bool checkOnly)
		{
			ArrayList targets = new ArrayList();
			// Rows are converted to a single target, the IP colour space at one bit per pixel.
			targets.Add(new ColorSpaceTarget(ImGearColorSpaceIDs.IP, 1, 0, null));
			return LineConverterFactory.Create(page, targets, options, checkOnly);
		}

		public override bool DetectFormat(ImGearFile file)
		{
			if (!file.HasBytes(2))
			{
				return false;
			}
			byte[] header = file.ReadBytes(2);
			// Accepts 0x70 followed by 0 or 4; WriteHeader writes 0x70 0x00.
			return header[0] == 0x70 && (header[1] == 0 || header[1] == 4);
		}

		public override AIOPackage CreateIOPackage()
		{
			return new PCDSaveInfo();
		}

		/// <summary>
		/// Creates an empty one-bit, single-channel page with the header's size and resolution;
		/// LoadPageDIB fills the pixels.
		/// </summary>
		public override ImGearRasterPage ReadImage(AImageInformation imageInfo)
		{
			
			ImGearColorSpace clrSpace = new ImGearColorSpace(ImGearColorSpaceIDs.I);
			int [] bitsPerComponent = new int[1] {1};

			PCDInformation info = (PCDInformation) imageInfo;

			ImGearRasterPage page = new ImGearRasterPage((int)info.Info1.Width, (int)info.Info1.Height, clrSpace, bitsPerComponent, false);

			page.DIB.ImageResolution = info.Info1.Resolution;

			page.Metadata.Child = imageInfo.Metadata;

			return page;
		}

		public override void SaveImage(ImGearRasterPage page, ImGearFile file, int pageNumber, ImGearCompressions compression, ImGearSavingModes mode, ImGearSaveOptions options, AIOPackage package)
		{
			file.BitOrder = BIT_ORDER.MSB_FIRST;
			
			PCDSaveInfo info = (PCDSaveInfo) package;

			using (LineConverter converter = base.CreateLineConverter(page, package, compression, options))
			{
				if (converter == null)
				{
					// Raised when the page cannot be converted for this format and compression.
					ImGearException.ThrowError(ImGearErrorCodes.ERR_SaveNotSupported, StringTable.GetString(31), (int)ImGearFormats.PCD, (int)compression);
				}

				// The header goes out before any encoded data.
				BuildAndWriteHeader(page, file, info, converter, compression);

				switch(compression)
				{
					// AUTO is encoded as one-dimensional G3, matching the 0x80 code WriteHeader
					// writes for it.
					case ImGearCompressions.AUTO:
					case ImGearCompressions.CCITT_G3:
					{
						PCDFile data = new PCDFile(file.BaseStream, file.BitOrder, false, 0x1fd9);
						IFaxEncoder encoder = new G3Encoder(data, false, false, page.DIB.Width, FaxEncodingModes.Group3OneDimensional, false, false);
						encoder.Begin();
						for (int row = 0; row < page.DIB.Height; row++)
						{
							ImGearArrayRef line = converter.LineReader(page.DIB, row, converter);
							int[] content = (int[])line.Content;
							// A row with no converted content is replaced with a fresh array of
							// image width.
							if (content == null)
							{
								content = ArrayHelper.CreateIntArray(page.DIB.Width);
							}
							// The last-row flag lets the encoder finish its final line.
							encoder.EncodeLine(file, content, page.DIB.Width, row == page.DIB.Height - 1);
						}
						encoder.End(true);
						// Called after End so the final segment follows everything the encoder
						// emits.
						data.FlushSegment(true);

						break;
					}
					case ImGearCompressions.CCITT_G4:
					{
						PCDFile data = new PCDFile(file.BaseStream, file.BitOrder, false, 0x1fd9);
						IFaxEncoder encoder = new G4Encoder(data, false, false, page.DIB.Width);
						encoder.Begin();
						for (int row = 0; row < page.DIB.Height; row++)
						{
							ImGearArrayRef line = converter.LineReader(page.DIB, row, converter);
							int[] content = (int[])line.Content;
							if (content == null)
							{
								content = ArrayHelper.CreateIntArray(page.DIB.Width);
							}
							encoder.EncodeLine(file, content, page.DIB.Width, row == page.DIB.Height - 1);
						}
						encoder.End();
						data.FlushSegment(true);

						break;
					}
					case ImGearCompressions.IBM_MMR:
					{
						PCDFile data = new PCDFile(file.BaseStream, file.BitOrder, false, DefaultSegmentSize());
						IFaxEncoder encoder = new MMREncoder(data, false, false, page.DIB.Width);
						encoder.Begin();
						for (int row = 0; row < page.DIB.Height; row++)
						{
							int[] content = (int[])converter.LineReader(page.DIB, row, converter).Content;
							if (content == null)
							{
								content = ArrayHelper.CreateIntArray(page.DIB.Width);
							}
							encoder.EncodeLine(file, content, page.DIB.Width, row == page.DIB.Height - 1);
						}
						encoder.End();
						data.FlushSegment(true);

						break;
					}
					default:
					{
						break;
					}
				}
			}

			return;
			
		}

		/// <summary>
		/// Emits a fixed seven-byte prefix, a resolution unit, resolution, width, height, an
		/// encoding block and a final three-byte block.
		/// </summary>
		internal static void WriteHeader(ImGearRasterPage page, ImGearFile B, ImGearCompressions compression)
		{
			B.Write((byte)0x70);
			B.Write((byte)0);
			B.Write((byte)0x91);
			B.Write((byte)1);
			B.Write((byte)0xff);
			B.Write((byte)0x94);
			B.Write((byte)9);

			ImGearResolution resolution = (ImGearResolution)page.DIB.ImageResolution;

			byte unit = 0;

			// Metric units are written as code 1 in tens of centimetres, and inch units as code 0
			// in tens of inches. Any other unit gets code 2 with no conversion.
			if ((resolution.Units == ImGearResolutionUnits.CENTIMETERS) || (resolution.Units == ImGearResolutionUnits.TEN_CENTIMETERS) || (resolution.Units == ImGearResolutionUnits.METERS))
			{
				unit = 1;
				resolution.ConvertUnits(ImGearResolutionUnits.TEN_CENTIMETERS);
			}
			else
			{
				if ((resolution.Units == ImGearResolutionUnits.INCHES) || (resolution.Units == ImGearResolutionUnits.TEN_INCHES))
				{
					unit = 0;
					resolution.ConvertUnits(ImGearResolutionUnits.TEN_INCHES);
				}
				else
				{
					unit = 2;
				}
			}

			B.Write(unit);
			// The integer quotient is written; for example, 3000/10 gives 300.
			B.Write((ushort) (resolution.XNumerator/resolution.XDenominator));
			B.Write((ushort) (resolution.YNumerator/resolution.YDenominator));
			
			B.Write((ushort) page.DIB.Width);
			B.Write((ushort) page.DIB.Height);

			byte img_type = 0;
			
			// Codes match PCDInformation.Compression: AUTO and G3 give 0x80, G4 gives 0x82, and
			// MMR gives 1. Other compressions leave 0.
			switch(compression)
			{
				case ImGearCompressions.AUTO:
				{
					img_type = 0x80;
					break;
				}
				case ImGearCompressions.CCITT_G3:
				{
					img_type = 0x80;
					break;
				}
				case ImGearCompressions.CCITT_G4:
				{
					img_type = 0x82;
					break;
				}
				case ImGearCompressions.IBM_MMR:
				{
					img_type = 1;
					break;
				}
				default:
				{
					break;
				}
			}

			B.Write((byte)0x95);
			B.Write((byte)0x02);
			B.Write(img_type);
			B.Write((byte)1);

			B.Write((byte)0x96);
			B.Write((byte)1);
			B.Write((byte)1);
			
			return;
					

		}

		private void BuildAndWriteHeader(ImGearRasterPage page, ImGearFile B, PCDSaveInfo info, LineConverter converter, ImGearCompressions compression)
		{
			WriteHeader(page, B, compression);
		}
	}

}
