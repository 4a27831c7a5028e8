using System;
using System.Collections.Generic;
using System.Text;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.TIF;
using App.ByteConversion;
using App.Core;
using ColorTransforms;
using Palettes;
using Resources;
using StreamOrigin = Palettes.Compression;

namespace PngCodec
{
	internal partial class TiffFormat : RasterCodecBase
	{
		#region Metadata

		/// <summary>
		/// Temporary class for the conversion of the metadata.
		/// </summary>
		public partial class TagWriter : ImageDataBase
		{
			#region Constants

			/// <summary>
			/// Metadata format of a tree that holds a TIFF tree as its child.
			/// </summary>
			private const ImGearMetadataFormats NestedTiffFormat = ImGearMetadataFormats.VPG;

			/// <summary>
			/// General compression code used for JBIG data.
			/// </summary>
			private const ImGearCompressions JbigCompression = ImGearCompressions.JBIG2;

			#endregion

			#region Fields

			public ImGearOrientationModes Orientation;

			private static string ResourceTextOne = ResourceStrings.FirstResourceText();
			private static string ResourceTextTwo = ResourceStrings.SecondResourceText();
			private static string DefaultCopyright = ResourceStrings.CopyrightText();

			#endregion

			#region Constructors

			public TagWriter()
			{
				Orientation = ImGearOrientationModes.TOP_LEFT;
			}
			#endregion

			#region Public

			/// <summary>
			/// Writes metadata to the output stream.
			/// </summary>
			/// <param name="header">The metadata tag.</param>
			/// <param name="ini">The details of the format of metadata.</param>
			public void WriteMetadata( ImGearMetadataHead header, FormatOptions ini )
			{
				ImGearMetadataLeaf meta = null;
				ImGearMetadataTree tree = (ImGearMetadataTree)header.Child;
				if ( tree == null ) return;

				// Metadata section
				if ( tree.Format == ImGearMetadataFormats.TIF || tree.Format == NestedTiffFormat )
				{
					ImGearMetadataTree tiffTree = ( tree.Format == ImGearMetadataFormats.TIF ) ? tree : ( tree.Format == NestedTiffFormat ) ? tree.Children.Find( ImGearMetadataFormats.TIF ) : null;
					if ( tiffTree != null )
					{
						for ( Int32 i = 0; i < tiffTree.Children.Count; i++ )
						{
							ImGearMetadataNode node = tiffTree.Children[i];
							if ( node is ImGearMetadataLeaf )
								meta = (ImGearMetadataLeaf)node;
							else
							{
								switch ( node.Tag )
								{
									// Tag 34377 is skipped entirely. A tree under tag 33723 is
									// serialised back into a byte leaf and detached from its
									// parent.
									case 34377:
										continue;
									case 33723:
										Byte[] iptcArray = IptcSerializer.GetBytes( (ImGearMetadataTree)node );
										if ( node.Parent != null )
											node.ClearParent();
										meta = new ImGearMetadataLeaf( ImGearMetadataFormats.TIF, 33723, iptcArray, ImGearNativeDataTypes.INT8, false );
										break;
									default:
										meta = null;
										break;
								}
							}

							// Check the data type for writing, the tile layout tags are skipped
							if ( meta == null || !IsValidLeaf( meta ) ) continue;
							// Offset and size layout tags are left out, because AdjustOffsets
							// rebuilds the image layout separately.
							if ( ( meta.Tag != 322 ) &&
								 ( meta.Tag != 323 ) &&
								 ( meta.Tag != 325 ) &&
								 ( meta.Tag != 324 ) )
							{
								AddLeaf( meta );
							}
						}
					}
				}

				else if ( tree.Format == ImGearMetadataFormats.JPG )
				{
					if ( ini.EnableCache )
					{
						ImGearMetadataTree exif = tree.Children.Find( new Enum[] { ImGearJPEGTagIDs.APP1, ImGearTIFTagIDs.FORMAT } );
						if ( exif != null )
						{
							for ( Int32 i = 0; i < exif.Children.Count; i++ )
							{
								ImGearMetadataNode node = exif.Children[i];
								if ( node is ImGearMetadataLeaf )
								{
									meta = (ImGearMetadataLeaf)node;
									if ( meta != null && IsValidLeaf( meta ) )
										AddLeaf( meta );
								}
							}
						}
					}

					ImGearMetadataTree irsrTitle = tree.Children.Find( new Enum[] { ImGearJPEGTagIDs.APP13, ImGearJPEGTagIDs.PHOTOSHOP_RESOURCES, ImGearPHOTOSHOPTagIDs.IPTC, ImGearPHOTOSHOPTagIDs.IPTC } );
					if ( irsrTitle != null )
					{
						Byte[] arrIRSR = IptcSerializer.GetBytes( irsrTitle );
						meta = new ImGearMetadataLeaf( ImGearMetadataFormats.TIF, 33723, arrIRSR, ImGearNativeDataTypes.INT8, false );
						if ( IsValidLeaf( meta ) ) AddLeaf( meta );
					}
				}

				// special tags
				if ( ini.WriteExifIfd || ( ini.EnableCache && TiffMetadataWriter.HasExifOrGps( header ) ) )  // add pointers if need
				{
					SetTag( ImGearTIFTagIDs.EXIF_IFDPOINTER, 0, ImGearNativeDataTypes.UINT32 );

					// check GPS IFD 
					if ( ini.EnableCache )
					{
						ImGearMetadataTree gpsTree = TiffMetadataWriter.GetTiffTree( header );
						if ( gpsTree != null )
						{
							if ( gpsTree.Children.Find( ImGearMetadataFormats.EXIF_GPS ) != null )
							{
								SetTag( ImGearTIFTagIDs.GPSINFOIFDPOINTER, 0, ImGearNativeDataTypes.INT32 );
							}
						}
					}
				}
			}

			/// <summary>
			/// Checks the leaf for possible conversion.
			/// </summary>
			/// <param name="leaf">The metadata leaf.</param>
			/// <returns>The result of the conversion.</returns>
			public static Boolean IsValidLeaf( ImGearMetadataLeaf leaf )
			{
				if ( !( leaf.NativeType is ImGearNativeDataTypes ) )
					return false;

				Boolean rez = false;
				switch ( (ImGearNativeDataTypes)leaf.NativeType )
				{
					case ImGearNativeDataTypes.UNKNOWN:
					case ImGearNativeDataTypes.INT8:
					case ImGearNativeDataTypes.UINT8:
					case ImGearNativeDataTypes.RAW_DATA:
						if ( leaf.Data is Byte || leaf.Data is sbyte || leaf.Data is Byte[] || leaf.Data is sbyte[] )
							rez = true;
						break;
					case ImGearNativeDataTypes.INT16:
					case ImGearNativeDataTypes.UINT16:
						if ( leaf.Data is Int16 || leaf.Data is UInt16 || leaf.Data is Int16[] || leaf.Data is UInt16[] )
							rez = true;
						break;
					case ImGearNativeDataTypes.INT32:
					case ImGearNativeDataTypes.UINT32:
						if ( leaf.Data is Int32 || leaf.Data is UInt32 || leaf.Data is Int32[] || leaf.Data is UInt32[] )
							rez = true;
						break;
					case ImGearNativeDataTypes.INT64:
					case ImGearNativeDataTypes.UINT64:
						if ( leaf.Data is Int64 || leaf.Data is UInt64 || leaf.Data is Int64[] || leaf.Data is UInt64[] )
							rez = true;
						break;
					case ImGearNativeDataTypes.RATIONAL_INT32:
					case ImGearNativeDataTypes.RATIONAL_UINT32:
						if ( leaf.Data is ImGearRationalInt || leaf.Data is ImGearRationalInt[] )
							rez = true;
						break;
					case ImGearNativeDataTypes.STRING:
						if ( leaf.Data is String )
							rez = true;
						break;
					case ImGearNativeDataTypes.FLOAT:
						if ( leaf.Data is Single )
							rez = true;
						break;
					case ImGearNativeDataTypes.DOUBLE:
						if ( leaf.Data is Double )
							rez = true;
						break;
				}
				return rez;
			}

			/// <summary>
			/// Reduces each element in entry by the provided value.
			/// </summary>
			/// <param name="sub">The value.</param>
			public void AdjustOffsets( Int32 sub )
			{
				ImGearMetadataLeaf leaf;
				ImGearTIFTagIDs tagId;
				// Rebasing happens before the tags are copied. The offset tag receives the rebased
				// values, and the tags of the unused layout, strips or tiles, are removed.
				for ( Int32 i = 0; i < StripOffsets.Length; i++ )
				{
					StripOffsets[i] -= sub;
				}

				if ( !IsTiled )
				{
					tagId = ImGearTIFTagIDs.STRIP_OFFSETS;
				}
				else
				{
					tagId = ImGearTIFTagIDs.TILE_OFFSETS;
				}

				if ( !IsTiled )
				{
					RemoveTag( ImGearTIFTagIDs.TILE_OFFSETS );
					RemoveTag( ImGearTIFTagIDs.TILE_BYTE_COUNT );
				}
				else
				{
					RemoveTag( ImGearTIFTagIDs.STRIP_OFFSETS );
					RemoveTag( ImGearTIFTagIDs.STRIP_BYTE_COUNT );
					RemoveTag( ImGearTIFTagIDs.ROWS_PER_STRIP );
				}

				leaf = FindTag( tagId );

				// The arrays are copied into existing Int32[] tags; CopyTo needs each tag array to be
				// at least as long as the array copied into it, or it throws.
				if ( leaf != null && leaf.Data is Int32[] )
				{
					Int32[] val = (Int32[])leaf.Data;
					StripOffsets.CopyTo( val, 0 );
				}

				if ( !IsTiled )
				{
					tagId = ImGearTIFTagIDs.STRIP_BYTE_COUNT;
				}
				else
				{
					tagId = ImGearTIFTagIDs.TILE_BYTE_COUNT;
				}

				leaf = FindTag( tagId );

				if ( leaf != null && leaf.Data is Int32[] )
				{
					Int32[] val = (Int32[])leaf.Data;
					StripByteCounts.CopyTo( val, 0 );
				}
			}

			/// <summary>
			/// Brings an array of <code>uint</code>s to <code>y</code> elements.
			/// If the array is shorter than <code>y</code>, it is filled up with
			/// its own last value; if it is longer, it is cut.
			///
			/// If <code>array</code> is <code>null</code> or empty, an error is raised.
			/// </summary>
			/// <param name="array">The source array.</param>
			/// <param name="y">New length.</param>
			/// <returns>The new array.</returns>
			private UInt32[] PadArray( UInt32[] array, Int32 y )
			{
				UInt32[] result = array;
				// The throw helper is expected not to return. Otherwise the length check below
				// would fail on null.
				if ( array == null || array.Length == 0 )
					ImGearException.ThrowError( ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.ParameterHasInvalidValue() );
				if ( array.Length < y )
				{
					// Grows the array one element at a time and repeats the last value. For
					// example, {3} padded to 3 gives {3,3,3}.
					for ( Int32 i = array.Length; i < y; i++ )
					{
						result = (UInt32[])ArrayCodec.ResizeArray( result, result.Length + 1 );
						result[result.Length - 1] = result[result.Length - 2];
					}
				}
				else if ( array.Length > y )
					result = (UInt32[])ArrayCodec.ResizeArray( result, y );
				return result;
			}

			/// <summary>
			/// Writes data with jpeg compression.
			/// </summary>
			/// <param name="jpeg">JPEG information.</param>
			/// <param name="interchangePos">Position of appendix data.</param>
			/// <param name="headerLeng">Length of appendix data.</param>
			public void WriteJpegTables( JpegCodec.JpegFrame jpeg, Int64 interchangePos, Int64 headerLeng )
			{
				SetTag( ImGearTIFTagIDs.JPEG_Q_TABLES, PadArray( jpeg.qtables.TableSelector, SamplesPerPixel ), ImGearNativeDataTypes.UINT32 );
				SetTag( ImGearTIFTagIDs.JPEG_DC_TABLES, PadArray( jpeg.htables.DCTableSelector, SamplesPerPixel ), ImGearNativeDataTypes.UINT32 );
				SetTag( ImGearTIFTagIDs.JPEG_AC_TABLES, PadArray( jpeg.htables.ACTableSelector, SamplesPerPixel ), ImGearNativeDataTypes.UINT32 );

				Int16[] mcuSamp = new Int16[2];
				mcuSamp[0] = (Int16)jpeg.samples.Horizontal;
				mcuSamp[1] = (Int16)jpeg.samples.Vertical;
				SetTag( ImGearTIFTagIDs.YCBCR_SUBSAMPLING, mcuSamp, ImGearNativeDataTypes.INT16 );

				// Positions are truncated to 32 bits, because the tags hold 32-bit values.
				SetTag( ImGearTIFTagIDs.JPEG_INTERCHANGE, (Int32)interchangePos, ImGearNativeDataTypes.UINT32 );
				SetTag( ImGearTIFTagIDs.JPEG_INTERCHANGE_LEN, (Int32)headerLeng, ImGearNativeDataTypes.UINT32 );
			}

			/// <summary>
			/// Gets the general compression that matches the TIFF compression.
			/// </summary>
			public override ImGearCompressions Compression
			{
				get
				{
					// A mapping table between ImGearTIFFCompression and ImGearCompressions
					ImGearCompressions comp = ImGearCompressions.NONE;
					switch ( Compression3 )
					{
						case ImGearTIFFCompression.Uncompressed:
							comp = ImGearCompressions.NONE;
							break;
						case ImGearTIFFCompression.CCITT_1D:
							comp = ImGearCompressions.HUFFMAN;
							break;
						case ImGearTIFFCompression.GROUP_3:
							// For group 3, the values 10 and 11 of CompressionGroup select the
							// two-dimensional variant.
							if ( (Int32)CompressionGroup == 10 ||
								 (Int32)CompressionGroup == 11 )
							{
								comp = ImGearCompressions.CCITT_G32D;
							}
							else
							{
								comp = ImGearCompressions.CCITT_G3;
							}
							break;
						case ImGearTIFFCompression.GROUP_4:
							comp = ImGearCompressions.CCITT_G4;
							break;
						case ImGearTIFFCompression.LZW:
							comp = ImGearCompressions.LZW;
							break;
						case ImGearTIFFCompression.JPEG:
						case ImGearTIFFCompression.JPEG_2:
							comp = ImGearCompressions.JPEG;
							break;
						case ImGearTIFFCompression.Thunderscan:
							comp = ImGearCompressions.PACKED_BITS;
							break;
						case ImGearTIFFCompression.Packbits:
							comp = ImGearCompressions.PACKED_BITS;
							break;
						case ImGearTIFFCompression.ABIC_BW:
							comp = ImGearCompressions.ABIC_BW;
							break;
						case ImGearTIFFCompression.ABIC_GRAY:
							comp = ImGearCompressions.ABIC_GRAY;
							break;
						case ImGearTIFFCompression.ABIC_IOCA:
							comp = ImGearCompressions.ABIC;
							break;
						case ImGearTIFFCompression.JBIG:
							comp = JbigCompression;
							break;
						case ImGearTIFFCompression.Deflate:
						case ImGearTIFFCompression.DeflateObsolete:
							comp = ImGearCompressions.DEFLATE;
							break;
						default:
							comp = ImGearCompressions.AUTO;
							break;
					}
					return comp;
				}
			}
			#endregion

			#region Non public

			private sealed class OffsetCounter
			{
				public Int32 Total;

				internal void Add( Int32 value )
				{
					Total += value;
				}
			}

			#endregion
		}

		#endregion

		#region TiffTagRoutine

		/// <summary>
		/// The single entry of TIFF tags.
		/// </summary>
		public struct IfdEntry
		{
			#region Constants

			/// <summary>
			/// Length of one IFD entry.
			/// </summary>
			public const Int32 EntrySize = 12;

			#endregion

			#region Fields

			/// <summary>
			/// The id of tag
			/// </summary>
			public UInt16 Tag2;
			/// <summary>
			/// The format code
			/// </summary>
			public Int16 Type;
			/// <summary>
			/// The amount of data for this entry
			/// </summary>
			public Int32 Count;
			/// <summary>
			/// The data itself or the offset.
			/// </summary>
			public Int32 ValueOrOffset;

			#endregion

			#region Public

			/// <summary>
			/// Returns .NET format code for the entry.
			/// </summary>
			public ImGearNativeDataTypes NativeType
			{
				get { return TiffFormat.GetDataTypeOfKind( (EntryTypeCode)(UInt16)Type ); }
			}
			/// <summary>
			/// Returns format code of the entry.
			/// </summary>
			public EntryTypeCode TypeCode
			{
				get { return (EntryTypeCode)(UInt16)Type; }
			}
			/// <summary>
			/// The id of the tag.
			/// </summary>
			public ImGearTIFTagIDs Tag
			{
				get { return (ImGearTIFTagIDs)Tag2; }
			}
			/// <summary>
			/// Returns .NET format code for the entry.
			/// </summary>
			public ImGearNativeDataTypes DataType
			{
				get
				{
					ImGearNativeDataTypes type_ = ImGearNativeDataTypes.UNKNOWN;
					DataTypeInfo typ = TiffFormat.FindTagByKind( TypeCode );
					if ( typ != null ) type_ = typ.DataType;
					return type_;
				}
			}
			/// <summary>
			/// Returns value size in bytes.
			/// </summary>
			public Int32 ValueByteSize
			{
				get { return ImGearNativeDataTypeHelper.GetValueSize( NativeType ) * Count; }
			}

			/// <summary>The value size in bytes (ValueByteSize), as the maker-note reader calls it.</summary>
			public Int32 Size
			{
				get { return ValueByteSize; }
			}

			/// <summary>The offset of the data (ValueOrOffset), as the maker-note reader calls it.</summary>
			public Int32 Offset
			{
				get { return ValueOrOffset; }
			}

			/// <summary>
			/// Retrieve one long from given position.
			/// </summary>
			/// <param name="strm">The source stream.</param>
			/// <param name="start">The position in stream.</param>
			/// <param name="index">The index.</param>
			/// <returns>The entry described.</returns>
			public UInt32 ReadValue( BinaryStream strm, Int64 start, Int32 index )
			{
				Int64 pos = strm.Position();
				UInt32 value;
				switch ( TypeCode )
				{
					case EntryTypeCode.Small: // bytes
						// Up to four byte values are packed in ValueOrOffset, and index 1 to 4
						// picks the byte, lowest first. Longer data is read from the stream with a
						// 0-based index. The two index bases differ.
						if ( Count <= 4 )
						{
							switch ( index )
							{
								case 1: value = (UInt32)( ValueOrOffset & 0x0FF ); break;
								case 2: value = (UInt32)( ( ValueOrOffset & 0x0FFFF ) >> 8 ); break;
								case 3: value = (UInt32)( ( ValueOrOffset & 0x0FFFFFF ) >> 16 ); break;
								case 4: value = (UInt32)ValueOrOffset >> 24; break;
								default: throw new ArgumentOutOfRangeException( ResourceStrings.IndexParameterName(), ResourceStrings.IndexOutOfRange() );
							}
						}
						else
						{
							strm.Seek( ValueOrOffset + start + index, StreamOrigin.Begin );
							value = strm.ReadByte();
						}
						break;
					case EntryTypeCode.Large: // shorts
						// Up to two shorts are packed, using index 1 or 2. Otherwise the index is
						// 0-based into the stream data.
						if ( Count <= 2 )
						{
							switch ( index )
							{
								case 1: value = (UInt32)( ValueOrOffset & 0x0FFFF ); break;
								case 2: value = (UInt32)ValueOrOffset >> 16; break;
								default: throw new ArgumentOutOfRangeException( ResourceStrings.IndexParameterName(), ResourceStrings.IndexOutOfRange() );
							}
						}
						else
						{
							strm.Seek( ValueOrOffset + start + index * 2, StreamOrigin.Begin );
							value = (UInt32)strm.ReadInt16();
						}
						break;
					case EntryTypeCode.Wide: // longs
						if ( Count == 1 )
						{
							value = (UInt32)ValueOrOffset;
						}
						else
						{
							strm.Seek( ValueOrOffset + start + index * 4, StreamOrigin.Begin );
							value = (UInt32)strm.ReadInt32();
						}
						break;
					default:
						throw new Exception( ResourceStrings.NotForThisTagType() );
				}
				// Restores the caller's position, so reading a value has no effect on sequential
				// parsing.
				strm.Seek( pos, StreamOrigin.Begin );
				return value;
			}

			/// <summary>
			/// Sets on given position one long value.
			/// </summary>
			/// <param name="strm">The source stream.</param>
			/// <param name="start">The position in stream.</param>
			/// <param name="index">The index.</param>
			/// <param name="value">The value data.</param>
			public void WriteValue( BinaryStream strm, Int64 start, Int32 index, UInt32 value )
			{
				if ( TypeCode != EntryTypeCode.Wide )
					throw new Exception( ResourceStrings.NotLongTagType() );
				if ( Count == 1 )
				{
					// A single long lives in the entry itself, so only index 0 is valid and
					// nothing is written to the stream.
					if ( index != 0 )
						throw new ArgumentOutOfRangeException( ResourceStrings.IndexParameterName(), ResourceStrings.IndexOutOfRangeForLong() );
					ValueOrOffset = (Int32)value; return;
				}
				if ( index < 0 || index >= Count )
					throw new ArgumentOutOfRangeException( ResourceStrings.IndexParameterName(), ResourceStrings.IndexOutOfRangeForLong() );
				Int64 pos = strm.Position();
				strm.Seek( ValueOrOffset + start + index * 4, StreamOrigin.Begin );
				strm.WriteUInt32( value );
				strm.Seek( pos, StreamOrigin.Begin );
			}

			#endregion
		}

		/// <summary>
		/// The class for the creation of different IFD structures (header structures).
		/// </summary>
		public class Ifd
		{
			#region Constants

			/// <summary>
			/// Maximum number of entries in IFD structure.
			/// </summary>
			public const Int32 MaxEntries = 1000;

			#endregion

			#region Fields

			/// <summary>
			/// Array of entries.
			/// </summary>
			public IfdEntry[] Entries;
			/// <summary>
			/// Absolute offset of IFD section end.
			/// </summary>
			public Int32 EndPosition;

			/// <summary>
			/// Number of entries in IFD structure.
			/// </summary>
			private UInt16 entryCount;
			/// <summary>
			/// Relative offset of the next IFD structure.
			/// </summary>
			private UInt32 nextIfdOffset;

			/// <summary>
			/// The starting offset of IFD structure, usually it is zero.
			/// </summary>
			private Int32 baseOffset;
			/// <summary>
			/// The format of header, e.g. TIF.
			/// </summary>
			private ImGearMetadataFormats format;
			/// <summary>
			/// Offsets of the nested IFD structures already read for this tree.
			/// </summary>
			private HashSet<Int32> nestedOffsets;

			#endregion

			#region Constructors

			/// <summary>
			/// Creates new class.
			/// </summary>
			public Ifd()
			{
				baseOffset = 0;
				format = ImGearMetadataFormats.TIF;
			}
			/// <summary>
			/// Creates new class with given offset.
			/// </summary>
			public Ifd( Int32 offset )
			{
				baseOffset = offset;
				format = ImGearMetadataFormats.TIF;
			}
			/// <summary>
			/// Creates new class with given offset and header format.
			/// </summary>
			public Ifd( Int32 offset, ImGearMetadataFormats formatID )
			{
				baseOffset = offset;
				format = formatID;
			}

			#endregion

			#region Public

			/// <summary>
			/// Returns the starting offset of IFD structure.
			/// </summary>
			public Int64 StartOffset
			{
				get { return baseOffset; }
			}
			/// <summary>
			/// Returns relative offset of the next IFD structure.
			/// </summary>
			public UInt32 NextIfdOffset
			{
				get { return nextIfdOffset; }
			}
			/// <summary>
			/// Returns number of entries.
			/// </summary>
			public Int32 EntryCount
			{
				get { return entryCount; }
			}
			/// <summary>
			/// Reads the sub IFD with the given number.
			/// </summary>
			/// <param name="strm">The source stream.</param>
			/// <param name="val">The number of the sub IFD, starting with one.</param>
			public void ReadSubIfd( BinaryStream strm, Int32 val )
			{
				IfdEntry sEntry = GetEntry( 330 );
				// A missing tag comes back as a default entry with Tag2 0, so the tag comparison
				// doubles as a presence check. The val argument is 1-based.
				if ( sEntry.Tag2 == 330 && val > 0 )
				{
					val--;
					if ( sEntry.Count > val )
					{
						UInt32 value = 0;
						// With several sub directories, ValueOrOffset points to a table of 4-byte
						// offsets. With one, it holds the offset itself. If the table runs past
						// the stream end, value stays 0 and reading starts at baseOffset.
						if ( sEntry.Count > 1 ) // if it is not single sub IFD
						{
							if ( strm.HasAtLeast( (UInt32)( sEntry.ValueOrOffset + baseOffset + sEntry.ValueByteSize ) ) )
							{
								strm.Seek( sEntry.ValueOrOffset + baseOffset + val * 4, StreamOrigin.Begin );
								value = (UInt32)strm.ReadInt32();
							}
						}
						else
						{
							value = (UInt32)sEntry.ValueOrOffset;
						}
						strm.Seek( value + baseOffset, StreamOrigin.Begin );
						Read( strm );
					}
					else
						ImGearException.ThrowError( ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.InvalidSubIfdIndex() );
				}
			}
			/// <summary>
			/// Removes the entry with the given order.
			/// </summary>
			/// <param name="index">The order.</param>
			public void RemoveEntry( Int32 index )
			{
				// An out-of-range index leaves the entries unchanged.
				if ( index >= 0 && index < entryCount )
				{
					IfdEntry[] sTemp = new IfdEntry[entryCount - 1];
					Int32 pos = 0;
					for ( Int32 i = 0; i < entryCount; i++ )
					{
						if ( index != i )
						{
							sTemp[pos].Tag2 = Entries[i].Tag2;
							sTemp[pos].Type = Entries[i].Type;
							sTemp[pos].Count = Entries[i].Count;
							sTemp[pos].ValueOrOffset = Entries[i].ValueOrOffset;
							pos++;
						}
					}
					Entries = sTemp;
					entryCount--;
				}
			}
			/// <summary>
			/// Reads the entries.
			/// </summary>
			/// <param name="strm">The source stream.</param>
			public void Read( BinaryStream strm )
			{
				entryCount = (UInt16)strm.ReadInt16();
				// An entry count above MaxEntries is treated as corrupt. The directory is then
				// read as empty, but the next offset is still read.
				if ( entryCount > MaxEntries )
				{
					entryCount = 0;
				}
				Entries = new IfdEntry[entryCount];
				for ( Int32 i = 0; i < entryCount; i++ )
				{
					Entries[i].Tag2 = (UInt16)strm.ReadInt16();
					Entries[i].Type = strm.ReadInt16();
					Entries[i].Count = strm.ReadInt32();
					Entries[i].ValueOrOffset = strm.ReadInt32();

					// Tag 33723 is turned into a byte array of its full byte size, whatever type
					// was declared.
					if ( Entries[i].Tag2 == 33723 )
					{
						Entries[i].Count = Entries[i].ValueByteSize;
						Entries[i].Type = 1;
					}
					// Tag 34310 with more than 16383 values is also reread as bytes.
					if ( Entries[i].Tag2 == 34310 &&
						 Entries[i].Count > 16383 )
						Entries[i].Type = 1;

					// For an unknown type code with a count over 0xFFFF, the count is clamped to 1
					// and a warning reports the entry's start position, which is 12 bytes back.
					if ( Entries[i].Type > 12 &&
						 Entries[i].Count > 0xFFFF )
					{
						Entries[i].Count = 1;
						ImGearWarning.Raise( ImGearErrorCodes.WRONG_METADATA_FORMAT,
							String.Format( ResourceStrings.WrongMetadataFormat(), ( strm.Position() - 12 ) ) );
					}
				}
				// A truncated stream with no room for the next offset ends the chain, with the
				// next offset set to 0.
				if ( strm.HasAtLeast( strm.Position() + 4 ) )
				{
					nextIfdOffset = (UInt32)strm.ReadInt32();
				}
				else
				{
					nextIfdOffset = 0;
				}
				EndPosition = (Int32)strm.Position();
			}
			/// <summary>
			/// Skips one IFD structure and returns the offset of the next one.
			/// </summary>
			/// <param name="strm">The source stream.</param>
			/// <returns>The offset of the next IFD structure.</returns>
			public static Int32 ReadNextOffset( BinaryStream strm )
			{
				Int32 readNumber = strm.ReadInt16();
				if ( readNumber > MaxEntries )
				{
					readNumber = 0;
				}
				// Each entry takes 12 bytes, so this skips the entries and lands on the
				// next-offset field.
				Int32 offset = readNumber * 12;
				strm.Seek( offset, StreamOrigin.Current );
				return strm.ReadInt32();
			}
			/// <summary>
			/// Sets given field in the given stream.
			/// </summary>
			/// <param name="strm">The output stream.</param>
			/// <param name="tagID">The id of the field.</param>
			/// <param name="tagDT">The type of the given data.</param>
			/// <param name="tagLN">The length of the given data.</param>
			/// <param name="val">The value of the given data.</param>
			/// <returns>The offset of the next IFD structure.</returns>
			public static Int32 UpdateEntry( BinaryStream strm, ImGearTIFTagIDs tagID, EntryTypeCode tagDT, Int32 tagLN, Object val )
			{
				Int32 readNumber;
				IfdEntry Entry = new IfdEntry();
				Int32 i;

				readNumber = strm.ReadInt16();
				if ( readNumber > MaxEntries ) readNumber = 0;
				Boolean findEntry = false;

				i = 0;
				// Only an entry whose tag, type and count all match is overwritten in place. The
				// stream is left after the whole directory, positioned to read its next offset.
				while ( i < readNumber && !findEntry )
				{
					Entry.Tag2 = (UInt16)strm.ReadInt16(); // tagID
					Entry.Type = strm.ReadInt16(); // tagDT
					Entry.Count = strm.ReadInt32(); // tagLN
					if ( Entry.Tag2 == (UInt16)tagID && Entry.Type == (Int16)(UInt16)tagDT && Entry.Count == tagLN )
					{
						Int32 pos = TiffFormat.ToPackedInt( tagDT, tagLN, strm.ByteOrder(), val ); // tagData
						strm.WriteInt32( pos );
						findEntry = true;
					}
					else
					{
						strm.Seek( 4, StreamOrigin.Current );
					}
					i++;
				}
				// Skips the entries not yet visited. For example, with 5 entries and a match at
				// the second, i is 2, so 36 bytes are skipped.
				i = ( readNumber - i ) * 12;
				strm.Seek( i, StreamOrigin.Current );
				return strm.ReadInt32(); //next
			}
			/// <summary>
			/// Builds the metadata tree of the entries.
			/// </summary>
			/// <param name="strm">The source stream.</param>
			/// <returns>The metadata tree.</returns>
			public ImGearMetadataTree ToMetadataTree( BinaryStream strm )
			{
				Object value = null;
				ImGearMetadataTree tree = new ImGearMetadataTree( format, (Int32)format );
				for ( Int32 i = 0; i < EntryCount; i++ )
				{
					// Type code 13 marks a nested directory, which is read as a child tree instead
					// of as a leaf value.
					if ( Entries[i].Type == 13 )
					{
						ImGearMetadataTree child = ReadNestedIfd( strm, Entries[i].Tag2, Entries[i].ValueOrOffset );
						if ( child != null )
						{
							tree.Children.Add( child );
						}
					}
					else
					{
						value = ReadValue( strm, i );
						if ( value != null )
						{
							Boolean isMetadata = TiffFormat.IsMetadataTag( (ImGearTIFTagIDs)Entries[i].Tag2 );
							tree.Children.Add( new ImGearMetadataLeaf( format, Entries[i].Tag2, value, Entries[i].NativeType, isMetadata ) );
						}
					}
				}
				// Reading the out-of-line values moves the stream, so EndPosition is pushed
				// forward to cover everything consumed.
				if ( EndPosition < strm.Position() )
				{
					EndPosition = (Int32)strm.Position();
				}
				return tree;
			}
			/// <summary>
			/// Sets data entry from stream.
			/// </summary>
			/// <param name="strm">The source stream.</param>
			/// <param name="index">The number of entry.</param>
			/// <returns>The entry data.</returns>
			public Object ReadValue( BinaryStream strm, Int32 index )
			{
				Object content = null;

				Int32 fieldLength;
				Byte[] readData = null;
				fieldLength = Entries[index].ValueByteSize;

				// Values of four bytes or less are packed inside the entry itself. Longer values
				// sit at ValueOrOffset, which is relative to baseOffset.
				if ( fieldLength > 4 ) //some of them can go with offsets
				{
					if ( strm.HasAtLeast( (UInt32)( Entries[index].ValueOrOffset + baseOffset + fieldLength ) ) )
					{
						strm.Seek( Entries[index].ValueOrOffset + baseOffset, StreamOrigin.Begin );
						readData = strm.ReadBytes( fieldLength );
						content = TiffFormat.ToArrayValue( (EntryTypeCode)(UInt16)Entries[index].Type, Entries[index].Count, strm.ByteOrder(), readData );
					}
					else if ( strm.HasAtLeast( (UInt32)( Entries[index].ValueOrOffset + baseOffset + 1 ) ) )
					{
						// The value runs past the end of the stream. Only the bytes that exist are
						// read, and the array is then grown back to the declared length. Zeros are
						// written from the fill start onward.
						Int32 oldfieldLength = fieldLength;
						Int32 fillOut = RealignValue( strm, Entries[index], ref fieldLength );
						strm.Seek( Entries[index].ValueOrOffset + baseOffset, StreamOrigin.Begin );
						readData = strm.ReadBytes( fieldLength );

						// the missing part of the value is filled with zeros
						if ( oldfieldLength - fieldLength > 0 )
						{
							readData = (Byte[])ArrayCodec.ResizeArray( readData, oldfieldLength );
							ArrayCodec.FillByteRange( readData, fillOut, oldfieldLength - fillOut, (Byte)0 );
						}

						content = TiffFormat.ToArrayValue( (EntryTypeCode)(UInt16)Entries[index].Type, Entries[index].Count, strm.ByteOrder(), readData );
					}
					else
						content = null;
				}
				else
				{
					content = TiffFormat.ToScalarValue(
						(EntryTypeCode)(UInt16)Entries[index].Type,
						Entries[index].Count,
						strm.ByteOrder(),
						Entries[index].ValueOrOffset );
				}
				return content;
			}
			/// <summary>
			/// Reads the directory at the given offset and returns to the current position.
			/// </summary>
			/// <param name="strm">The source stream.</param>
			/// <param name="offset">The offset.</param>
			public void ReadSubDirectory( BinaryStream strm, UInt32 offset )
			{
				Int32 next2;
				next2 = (Int32)strm.Position();
				// set the offset
				strm.Seek( offset, StreamOrigin.Begin );

				TiffMetadataWriter writer = new TiffMetadataWriter();
				writer.SaveTiffPages( strm );

				// return back
				strm.Seek( next2, StreamOrigin.Begin );
			}
			/// <summary>
			/// Returns the entry with the given tag, or an empty entry.
			/// </summary>
			/// <param name="tag">The id of the tag.</param>
			/// <returns>The entry found.</returns>
			public IfdEntry GetEntry( UInt16 tag )
			{
				IfdEntry entry = default( IfdEntry );
				for ( Int32 i = 0; i < Entries.Length; i++ )
				{
					if ( Entries[i].Tag2 == tag )
					{
						entry = Entries[i];
						break;
					}
				}
				return entry;
			}
			/// <summary>
			/// Checks whether the IFD holds an image that may be used.
			/// </summary>
			/// <param name="ifd">The IFD structure.</param>
			/// <param name="allowReduced">Whether reduced resolution images are allowed.</param>
			/// <param name="allowMask">Whether transparency masks are allowed.</param>
			/// <returns>True if the image may be used.</returns>
			public static Boolean CanEmitImage( Ifd ifd, Boolean allowReduced, Boolean allowMask )
			{
				Boolean hasImage = false;
				Boolean isReduced = false;
				Boolean isMask = false;
				// The directory counts as having an image if tag 273, 324 or 513 is present.
				if ( ifd.GetEntry( 273 ).Tag2 != 0 || ifd.GetEntry( 324 ).Tag2 != 0 || ifd.GetEntry( 513 ).Tag2 != 0 )
				{
					hasImage = true;
				}
				IfdEntry entry = ifd.GetEntry( 254 );
				if ( entry.Tag2 != 0 )
				{
					Int32 subfileType = entry.ValueOrOffset;
					// Bit 1 of the subfile type marks a reduced image and bit 4 a mask. The older
					// tag 255 is consulted only when tag 254 is absent, and value 2 there means
					// reduced.
					if ( ( subfileType & 1 ) != 0 )
					{
						isReduced = true;
					}
					if ( ( subfileType & 4 ) != 0 )
					{
						isMask = true;
					}
				}
				else
				{
					entry = ifd.GetEntry( 255 );
					if ( entry.Tag2 != 0 && (UInt16)entry.ValueOrOffset == 2 )
					{
						isReduced = true;
					}
				}
				if ( hasImage && ( allowReduced || !isReduced ) )
				{
					return allowMask || !isMask;
				}
				return false;
			}
			/// <summary>
			/// Returns the size of the metadata tree written as IFD structure.
			/// </summary>
			public static Int32 GetSize( ImGearMetadataTree tree )
			{
				return GetSize( tree, null );
			}
			/// <summary>
			/// Writes the metadata tree as IFD structure and returns its size.
			/// </summary>
			public static Int32 GetSize( ImGearMetadataTree tree, BinaryStream strm )
			{
				return Serialize( tree, strm, 0, 0 );
			}
			/// <summary>
			/// Writes the metadata tree as IFD structure, if the stream is given, and returns its size.
			/// </summary>
			/// <param name="tree">The metadata tree.</param>
			/// <param name="strm">The output stream, may be null.</param>
			/// <param name="origin">The position the offsets are relative to.</param>
			/// <param name="nextOffset">The offset of the next IFD structure.</param>
			/// <returns>The size of the written data.</returns>
			public static Int32 Serialize( ImGearMetadataTree tree, BinaryStream strm, Int32 origin, Int32 nextOffset )
			{
				if ( tree == null )
				{
					return 0;
				}
				// Must skip exactly the same leaves as both loops below: non-leaves, leaves with
				// native type 0, and metadata tags. Otherwise the written entry count disagrees
				// with the entries that follow it.
				Int32 count = CountWritableLeaves( tree );
				IfdEntry entry = default( IfdEntry );
				ImGearMetadataLeaf leaf;
				Int32 valueSize;
				DataTypeInfo info;
				// Without a stream, everything is computed from 0, so only the returned size is
				// meaningful.
				Int32 start = ( strm != null ) ? (Int32)strm.Position() - origin : 0;
				// Values longer than four bytes are placed right after the directory. That
				// directory is 2 bytes of count, 12 bytes per entry and a 4-byte next offset. For
				// example, start 8 with 3 entries gives 8 + 2 + 36 + 4 = 50.
				Int32 dataPos = ComputeIfdSize( start, count );
				DrawMode order = ( strm != null ) ? strm.ByteOrder() : default( DrawMode );
				if ( strm != null )
				{
					strm.WriteInt16( (Int16)count );
				}
				Int32 size;

				// the entries
				for ( Int32 i = 0; i < tree.Children.Count; i++ )
				{
					leaf = tree.Children[i] as ImGearMetadataLeaf;
					if ( leaf == null || (ImGearNativeDataTypes)leaf.NativeType == 0 || TiffFormat.IsMetadataTag( (ImGearTIFTagIDs)leaf.Tag ) )
					{
						continue;
					}
					entry.Tag2 = (UInt16)leaf.Tag;
					info = TiffFormat.FindTagOfDataType( (ImGearNativeDataTypes)leaf.NativeType );
					entry.Type = (Int16)(UInt16)info.Kind;
					entry.Count = GetValueCount( leaf.Data );
					valueSize = entry.Count * info.Size;
					if ( valueSize > 4 )
					{
						// Rounds an odd data offset up to the next even one, so every out-of-line
						// value starts on a word boundary. For example, 27 becomes 28 and 28 stays
						// 28. The second pass below pads the same way, so the offsets written here
						// match where the bytes actually land.
						dataPos += dataPos - ( ( dataPos >> 1 ) << 1 );
						entry.ValueOrOffset = dataPos;
						dataPos += valueSize;
					}
					else
					{
						entry.ValueOrOffset = TiffFormat.ToPackedInt( info.Kind, entry.Count, order, leaf.Data );
					}
					if ( strm != null )
					{
						// Tag 37724 is always written with type code 7, whatever type its data
						// maps to.
						if ( entry.Tag2 == 37724 )
						{
							entry.Type = 7;
						}
						strm.WriteUInt16( entry.Tag2 );
						strm.WriteInt16( entry.Type );
						strm.WriteInt32( entry.Count );
						strm.WriteInt32( entry.ValueOrOffset );
					}
				}
				if ( strm != null )
				{
					strm.WriteInt32( nextOffset );
				}

				// the values that don't fit into the entries
				if ( strm != null )
				{
					// Restarts from the same base as the first pass. The two loops must skip the
					// same leaves and apply the same even padding, or the stored offsets and the
					// written data fall out of step.
					dataPos = ComputeIfdSize( start, count );
					for ( Int32 i = 0; i < tree.Children.Count; i++ )
					{
						leaf = tree.Children[i] as ImGearMetadataLeaf;
						if ( leaf == null || (ImGearNativeDataTypes)leaf.NativeType == 0 || TiffFormat.IsMetadataTag( (ImGearTIFTagIDs)leaf.Tag ) )
						{
							continue;
						}
						info = TiffFormat.FindTagOfDataType( (ImGearNativeDataTypes)leaf.NativeType );
						Int32 valueCount = GetValueCount( leaf.Data );
						valueSize = valueCount * info.Size;
						if ( valueSize > 4 )
						{
							// This is the stream-side version of the rounding at the top. It
							// writes one zero byte whenever the running position is odd.
							if ( dataPos - ( ( dataPos >> 1 ) << 1 ) > 0 )
							{
								dataPos++;
								strm.WriteByte( (Byte)0 );
							}
							strm.WriteBytes( TiffFormat.ToPackedBytes( info.Kind, valueCount, order, leaf.Data ) );
							dataPos += valueSize;
						}
					}
				}
				// Rounds the total size up to an even number. For example, a size of 31 becomes 32
				// and one pad byte is written.
				size = dataPos - start;
				if ( size - ( ( size >> 1 ) << 1 ) > 0 )
				{
					size++;
					if ( strm != null )
					{
						strm.WriteByte( (Byte)0 );
					}
				}
				return size;
			}
			#endregion

			#region Non public

			private Int32 RealignValue( BinaryStream strm, IfdEntry entry, ref Int32 fieldLength )
			{
				Int32 requested = fieldLength;
				Int32 valueSize = ImGearNativeDataTypeHelper.GetValueSize( TiffFormat.GetDataTypeOfKind( (EntryTypeCode)(UInt16)entry.Type ) );
				Int32 missing = 0;
				Int32 padded = 0;
				Int64 pos = strm.Position();
				Int32 fillout = fieldLength;
				strm.Seek( 0, StreamOrigin.End );
				// Shrinks the length to the bytes actually left between the value offset and the
				// end of the stream.
				fieldLength = (Int32)( strm.Position() - ( entry.ValueOrOffset + baseOffset ) );
				missing = requested - fieldLength;
				if ( missing > 0 )
				{
					// Rounds the shortfall up to whole values, with one extra value whenever the
					// shortfall is an exact multiple. For example, 6 missing bytes of 4-byte
					// values gives padded 8. The requested 20 then gives a fill start of 12.
					padded = ( missing / valueSize + 1 ) * valueSize;
					fillout = requested - padded;
					ImGearWarning.Raise( ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.InvalidHeaderForFormat() );
				}
				strm.Seek( pos, StreamOrigin.Begin );
				return fillout;
			}

			/// <summary>
			/// Only the Olympus maker-note format remaps nested tags. A mapping result of 0 falls
			/// back to the directory's own format.
			/// </summary>
			private ImGearMetadataFormats GetFormat( Int32 tag )
			{
				ImGearMetadataFormats result = format;
				if ( result == ImGearMetadataFormats.EXIF_MakerNote_Olympus )
				{
					result = ExifMakerNoteReader.MakerNoteIfdMappingTable.FindTargetFormat( result, tag );
				}
				if ( result == 0 )
				{
					result = format;
				}
				return result;
			}

			private ImGearMetadataTree ReadNestedIfd( BinaryStream strm, Int32 tag, Int32 offset )
			{
				ImGearMetadataTree tree = null;
				if ( nestedOffsets == null )
				{
					nestedOffsets = new HashSet<Int32>();
				}
				// Each nested offset is read only once per tree, because the set is shared with
				// child directories. This stops a directory that points back to itself or to an
				// ancestor from recursing forever.
				if ( !nestedOffsets.Add( offset ) )
				{
					return null;
				}
				strm.Seek( offset + baseOffset, StreamOrigin.Begin );
				ImGearMetadataFormats nestedFormat = GetFormat( tag );
				Ifd ifd = new Ifd( baseOffset, nestedFormat );
				ifd.nestedOffsets = nestedOffsets;
				ifd.Read( strm );
				tree = ifd.ToMetadataTree( strm );
				if ( tree != null )
				{
					if ( nestedFormat != 0 )
					{
						tree.Format = nestedFormat;
					}
					else
					{
						tree.Format = ImGearMetadataFormats.UNKNOWN;
					}
				}
				return tree;
			}

			private static Int32 ComputeIfdSize( Int32 start, Int32 count )
			{
				return start + 2 + count * 12 + 4;
			}

			private static Int32 GetStringByteCount( String value )
			{
				Int32 count = Encoding.UTF8.GetByteCount( value );
				// A string is counted as UTF-8 bytes plus a terminating zero, unless it already
				// ends in one. The empty string counts as 0.
				if ( count > 0 && value[value.Length - 1] != '\0' )
				{
					count++;
				}
				return count;
			}

			private static Int32 GetValueCount( Object data )
			{
				if ( data is Array )
				{
					return ( (Array)data ).Length;
				}
				if ( data is String )
				{
					return GetStringByteCount( (String)data );
				}
				return 1;
			}

			private static Int32 CountWritableLeaves( ImGearMetadataTree tree )
			{
				Int32 count = 0;
				ImGearMetadataLeaf leaf;
				foreach ( ImGearMetadataNode node in tree.Children )
				{
					if ( node is ImGearMetadataLeaf )
					{
						leaf = (ImGearMetadataLeaf)node;
						if ( (ImGearNativeDataTypes)leaf.NativeType != 0 && !TiffFormat.IsMetadataTag( (ImGearTIFTagIDs)leaf.Tag ) )
						{
							count++;
						}
					}
				}
				return count;
			}

			#endregion
		}

		#endregion

		#region TiffRoutine

		/// <summary>
		/// Additional stuff, which helps to read/write TIFF file.
		/// Is a common part of read/write operations.
		/// </summary>
		public partial class FormatOptions : LoadParameters
		{
			public Boolean IncludeThumbnail;
			/// <summary>
			/// The type of Photometric Interpretation
			/// </summary>
			public ImGearPhotoInterpretations PhotometricInterpretation;
			/// <summary>
			/// Strip or tile type.
			/// </summary>
			public ImGearStripModes StripMode;
			public Boolean IncludeIptc;
			public Boolean IncludeXmp;
			public Boolean IncludeIcc;
			public Boolean Strict;
			public Boolean SkipPadding;
			public Int32 Width;
			public Int32 Height;
			public Int32 BitsPerSample;
			public Int32 SamplesPerPixel;
			public Boolean IncludeExif;
			public Boolean WriteExifIfd;
			/// <summary>
			/// How bitones paletted images should be saved
			/// </summary>
			public ImGearTIFFBitonalPaletteMode BitonalPaletteMode;
			public Boolean UseBigEndian;
		}

		#endregion
	}
}
