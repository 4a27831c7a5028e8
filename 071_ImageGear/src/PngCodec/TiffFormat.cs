/*
 * Reads TIFF data: it recognizes the format by an existing TIF metadata tree or by the byte-order
 * mark at the start of the stream, reads image file directories into TagWriter page objects, and
 * decodes strips or tiles through a row decoder chosen by the page's compression. Pages come from
 * ReadHeaderWithState, CreatePageFromTree, CreatePageFromOptions or CreatePageFromMetadata, and
 * ApplyHeader and RenderTile then use them to fill a DIB. Load settings are registered as named
 * control parameters in the constructor and copied into a FormatOptions by CreateLoadState. Static
 * helpers convert tag values between a packed 32-bit field, raw byte arrays and typed scalars or
 * arrays, using tables built once in the static constructor.
 */
using System;
using System.Text;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.TIF;
using System.Collections;
using App.ByteConversion;
using Annotations.Model;
using AnnotationModels;
using Palettes;
using App.Core;
using ColorTransforms;
using TifCodecs;
using JpegEncoding;
using Resources;

namespace PngCodec
{
	internal partial class TiffFormat : RasterCodecBase
	{
		/// <summary>
		/// Byte-order marks from the first two bytes of a TIFF stream. The same values are compared
		/// as literals in DetectFormat, ReadDirectory and ApplyByteOrder.
		/// </summary>
		private const short ByteOrderMarkLittle = 0x4949;
		private const short ByteOrderMarkBig = 0x4d4d;
		private const short ByteOrderMarkBigCopy = 0x4d4d;
		/// <summary>
		/// Master table that gives, for each entry type code, its native data type and its size in
		/// bytes per element. The two arrays below are sorted copies of it.
		/// </summary>
		private static DataTypeInfo[] TagTable;
		private static DataTypeInfo[] TagsByKind;
		private static DataTypeInfo[] TagsByDataType;
		/// <summary>
		/// Sorted once in the static constructor, so it is in ascending enum order after type
		/// initialization.
		/// </summary>
		private static ImGearTIFTagIDs[] KnownTags;
		private static ImGearTIFTagIDs[] ExcludedTags;

		static TiffFormat()
		{
			// Table order matters to the linear lookups GetDataTypeOfKind and FindTagOfDataType,
			// which return the first match.
			TagTable = new DataTypeInfo[] {
				new DataTypeInfo(EntryTypeCode.Small, ImGearNativeDataTypes.UINT8, 1),
				new DataTypeInfo(EntryTypeCode.Medium, ImGearNativeDataTypes.STRING, 1),
				new DataTypeInfo(EntryTypeCode.Large, ImGearNativeDataTypes.UINT16, 2),
				new DataTypeInfo(EntryTypeCode.Wide, ImGearNativeDataTypes.UINT32, 4),
				new DataTypeInfo(EntryTypeCode.Tall, ImGearNativeDataTypes.RATIONAL_UINT32, 8),
				new DataTypeInfo(EntryTypeCode.Square, ImGearNativeDataTypes.INT8, 1),
				new DataTypeInfo(EntryTypeCode.Preview, ImGearNativeDataTypes.INT16, 2),
				new DataTypeInfo(EntryTypeCode.Half, ImGearNativeDataTypes.INT32, 4),
				new DataTypeInfo(EntryTypeCode.Double, ImGearNativeDataTypes.RATIONAL_INT32, 8),
				new DataTypeInfo(EntryTypeCode.Quarter, ImGearNativeDataTypes.FLOAT, 4),
				new DataTypeInfo(EntryTypeCode.Full, ImGearNativeDataTypes.DOUBLE, 8),
				new DataTypeInfo(EntryTypeCode.Thumb, ImGearNativeDataTypes.RAW_DATA, 1)
			};

			TagsByKind = null;
			TagsByDataType = null;
			KnownTags = new ImGearTIFTagIDs[] { ImGearTIFTagIDs.DOC_NAME, ImGearTIFTagIDs.DESCRIPTION, ImGearTIFTagIDs.MAKE, ImGearTIFTagIDs.MODEL, ImGearTIFTagIDs.PAGE_NAME, ImGearTIFTagIDs.SOFTWARE, ImGearTIFTagIDs.DATE_TIME, ImGearTIFTagIDs.ARTIST, ImGearTIFTagIDs.HOST_COMPUTER, ImGearTIFTagIDs.TARGET_PRINTER, ImGearTIFTagIDs.COPYRIGHT, ImGearTIFTagIDs.XMP, ImGearTIFTagIDs.IPTC_NAA, ImGearTIFTagIDs.PHOTOSHOP_RESOURCES, ImGearTIFTagIDs.EXIF_IFDPOINTER, (ImGearTIFTagIDs)1100 };
			ExcludedTags = new ImGearTIFTagIDs[] { ImGearTIFTagIDs.Padding };
			// Array.BinarySearch needs sorted input, so each lookup array is sorted with the same
			// comparer that its Find method later searches with.
			System.Array.Sort<ImGearTIFTagIDs>(KnownTags);
			TagsByKind = new DataTypeInfo[TagTable.Length];
			// Copies are taken so TagTable keeps its declared order while each copy is sorted by
			// its own key.
			System.Array.Copy(TagTable, 0, TagsByKind, 0, TagTable.Length);
			System.Array.Sort<DataTypeInfo>(TagsByKind, DataTypeInfo.ByKind);
			TagsByDataType = new DataTypeInfo[TagTable.Length];
			System.Array.Copy(TagTable, 0, TagsByDataType, 0, TagTable.Length);
			System.Array.Sort<DataTypeInfo>(TagsByDataType, DataTypeInfo.ByDataType);
		}

		private static DataTypeInfo FindTagByKind(EntryTypeCode kind)
		{
			DataTypeInfo result = null;
			// Only the kind in this search key matters to the ByKind comparer; the data type and
			// size are filler.
			DataTypeInfo key = new DataTypeInfo(kind, ImageGear.Formats.ImGearNativeDataTypes.INT8, 0);
			int index = System.Array.BinarySearch<DataTypeInfo>(TagsByKind, key, DataTypeInfo.ByKind);
			// A negative index from BinarySearch means no entry has this kind, so the method
			// returns null.
			if (index >= 0)
			{
				result = TagsByKind[index];
			}

			return result;
		}

		private static DataTypeInfo FindTagByDataType(ImageGear.Formats.ImGearNativeDataTypes dataType)
		{
			DataTypeInfo result = null;
			// The search key is built the same way as in FindTagByKind: only dataType is
			// meaningful here, and Thumb and the zero size are filler.
			DataTypeInfo key = new DataTypeInfo(EntryTypeCode.Thumb, dataType, 0);
			int index = System.Array.BinarySearch<DataTypeInfo>(TagsByDataType, key, DataTypeInfo.ByDataType);
			if (index >= 0)
			{
				result = TagsByDataType[index];
			}

			return result;
		}

		private static ImageGear.Formats.ImGearNativeDataTypes GetDataTypeOfKind(EntryTypeCode kind)
		{
			// Linear scan of TagTable that returns UNKNOWN when no entry has the given kind.
			ImageGear.Formats.ImGearNativeDataTypes result = ImageGear.Formats.ImGearNativeDataTypes.UNKNOWN;
			foreach (DataTypeInfo info in TagTable)
			{
				if (info.Kind == kind)
				{
					result = info.DataType;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Returns false and sets the tile size to the whole image unless StripMode is one of the
		/// two tiled modes. Both modes write the computed values back into options, and zero inputs
		/// are raised to 1 so that the division cannot fail.
		/// </summary>
		private static bool ComputeTileLayout(FormatOptions options, int imageWidth, int imageHeight, out int tileWidth, out int tileHeight)
		{
			bool tiled = false;
			tileHeight = imageHeight;
			tileWidth = imageWidth;
			if (options.StripMode == ImageGear.Formats.TIF.ImGearStripModes.TILED_FIXED_COUNT)
			{
				tiled = true;
				if (options.Width == 0)
				{
					options.Width = 1;
				}

				// In fixed-count mode, Width and Height hold the number of tiles, and the tile
				// size is a ceiling division stored in BitsPerSample and SamplesPerPixel. Example:
				// imageWidth 1000 with Width 3 gives 999/3+1 = 334, and imageHeight 500 with
				// Height 10 gives 50.
				options.BitsPerSample = (imageWidth - 1) / options.Width + 1;
				if (options.Height == 0)
				{
					options.Height = 1;
				}

				options.SamplesPerPixel = (imageHeight - 1) / options.Height + 1;
				tileHeight = options.SamplesPerPixel;
				tileWidth = options.BitsPerSample;
			}
			else if (options.StripMode == ImageGear.Formats.TIF.ImGearStripModes.TILED_FIXED_SIZE)
			{
				tiled = true;
				if (options.BitsPerSample == 0)
				{
					options.BitsPerSample = 1;
				}

				// Fixed-size mode is the reverse case: BitsPerSample and SamplesPerPixel hold the
				// tile size, and Width and Height receive the tile counts. Example: imageWidth
				// 1000 with a tile width of 256 gives 999/256+1 = 4 tiles across.
				options.Width = (imageWidth - 1) / options.BitsPerSample + 1;
				if (options.SamplesPerPixel == 0)
				{
					options.SamplesPerPixel = 1;
				}

				options.Height = (imageHeight - 1) / options.SamplesPerPixel + 1;
				tileHeight = options.SamplesPerPixel;
				tileWidth = options.BitsPerSample;
			}

			return tiled;
		}

		private static DataTypeInfo FindTagOfDataType(ImageGear.Formats.ImGearNativeDataTypes dataType)
		{
			DataTypeInfo result = null;
			// Linear scan that returns the first table entry with this data type, or null when
			// there is none.
			foreach (DataTypeInfo info in TagTable)
			{
				if (info.DataType == dataType)
				{
					result = info;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Turns a value held in the 32-bit field of a directory entry into a typed object. When
		/// count is above 1, the int is written back to four bytes in the stream order and decoded
		/// as an array by ToArrayValue.
		/// </summary>
		private static object ToScalarValue(EntryTypeCode kind, int count, DrawMode order, int value)
		{
			object result = null;
			if (count > 1)
			{
				byte[] bytes = EndianConverter.GetBytesInt32(value, order);
				result = ToArrayValue(kind, count, order, bytes);
			}
			else
			{
				// For a single value, a narrow type sits in the low bits under DrawNone, the order
				// ReadDirectory picks for the 0x4949 mark. Under any other order it sits in the
				// high bits, so it is shifted down.
				switch (kind)
				{
					// A single Full value leaves result null, so the null check after the switch
					// reports INTERNAL_FAILURE.
					case EntryTypeCode.Full:
						break;
					case EntryTypeCode.Medium:
						if (order == DrawMode.DrawNone)
						{
							// Convert.ToString of a byte gives its decimal text. Under the other
							// order, value 0x41000000 takes the top byte 0x41 and becomes "65".
							result = System.Convert.ToString((byte)value);
							break;
						}

						result = System.Convert.ToString((byte)((value >> 24)));
						break;
					case EntryTypeCode.Large:
					case EntryTypeCode.Preview:
						if (order == DrawMode.DrawNone)
						{
							result = (short)value;
							break;
						}

						// Example: 0x00120000 under the other order yields the high half 0x0012,
						// which is 18.
						result = (short)((value >> 16));
						break;
					case EntryTypeCode.Wide:
					case EntryTypeCode.Half:
						result = value;
						break;
					case EntryTypeCode.Tall:
					case EntryTypeCode.Double:
						// A rational needs eight bytes and cannot come from a 4-byte field, so 0/1
						// is returned and a warning is raised instead of an error.
						result = new ImGearRationalInt(0, 1);
						ImGearWarning.Raise(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.Ym());
						break;
					case EntryTypeCode.Quarter:
						// Reinterprets the int's bits as a float through BitConverter, which uses
						// the machine's byte order rather than order.
						result = System.BitConverter.ToSingle(System.BitConverter.GetBytes(value), 0);
						break;
					default:
						if (order == DrawMode.DrawNone)
						{
							result = (byte)value;
						}
						else
						{
							result = (byte)((value >> 24));
						}

						break;
				}
			}

			if (result == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE);
			}

			return result;
		}

		/// <summary>
		/// Decodes raw entry bytes into a typed object. Every numeric branch limits count to the
		/// whole elements that bytes can hold, so a count larger than the data cannot read past the
		/// buffer.
		/// </summary>
		private static object ToArrayValue(EntryTypeCode kind, int count, DrawMode order, byte[] bytes)
		{
			object result = null;
			switch (kind)
			{
				case EntryTypeCode.Medium:
					result = ByteStringCodec.GetString(count, bytes, 0);
					break;
				case EntryTypeCode.Large:
				case EntryTypeCode.Preview:
					// Example: count 5 with 8 bytes gives Min(5, 4) = 4 shorts.
					count = System.Math.Min(count, bytes.Length / 2);
					result = ArrayCodec.UnpackShorts(count, bytes, 0, order);
					break;
				case EntryTypeCode.Wide:
				case EntryTypeCode.Half:
					count = System.Math.Min(count, bytes.Length / 4);
					result = ArrayCodec.UnpackInts(count, bytes, 0, order);
					break;
				case EntryTypeCode.Tall:
				case EntryTypeCode.Double:
					count = System.Math.Min(count, bytes.Length / 8);
					ImGearRationalInt[] rationals = ArrayCodec.UnpackRationalInts(count, bytes, 0, order);
					// Rationals, floats and doubles are returned as one object when there is
					// exactly one, and as an array otherwise. Shorts and ints always stay arrays.
					if (count == 1)
					{
						result = rationals[0];
					}
					else
					{
						result = rationals;
					}

					break;
				case EntryTypeCode.Quarter:
					count = System.Math.Min(count, bytes.Length / 4);
					float[] floats = ArrayCodec.UnpackFloats(count, bytes, 0);
					if (count == 1)
					{
						result = floats[0];
					}
					else
					{
						result = floats;
					}

					break;
				case EntryTypeCode.Full:
					count = System.Math.Min(count, bytes.Length / 8);
					double[] doubles = ArrayCodec.UnpackDoubles(count, bytes, 0);
					if (count == 1)
					{
						result = doubles[0];
					}
					else
					{
						result = doubles;
					}

					break;
				default:
					// Byte kinds are resized to exactly count elements, which either truncates the
					// data or extends it through ResizeArray.
					if (count != bytes.Length)
					{
						bytes = (byte[])ArrayCodec.ResizeArray(bytes, count);
					}

					result = bytes;
					break;
			}

			if (result == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE);
			}

			return result;
		}

		/// <summary>
		/// The inverse of ToScalarValue: it packs a typed value into the 32-bit field form, placing
		/// narrow types in the high bits for any order other than DrawNone.
		/// </summary>
		private static int ToPackedInt(EntryTypeCode kind, int count, DrawMode order, object value)
		{
			int result = 0;
			// Arrays, strings and multi-value entries are packed to bytes, and the first four
			// bytes are read back as an int in the stream order. Shorter data leaves the trailing
			// bytes zero, and packed data longer than four bytes makes CopyTo into the 4-byte
			// buffer throw.
			if (count > 1 || value is System.Array || value is string)
			{
				byte[] packed = ToPackedBytes(kind, count, order, value);
				byte[] buffer = new byte[4];
				packed.CopyTo(buffer, 0);
				result = EndianConverter.ReadInt32(buffer, 0, order);
			}
			else if (value is byte)
			{
				if (order == DrawMode.DrawNone)
				{
					result = (byte)value;
				}
				else
				{
					// Example: byte 0x12 becomes 0x12000000, which is the value ToScalarValue
					// shifts back down by 24.
					result = (byte)value << 24;
				}
			}
			else if (value is sbyte)
			{
				if (order == DrawMode.DrawNone)
				{
					result = (sbyte)value;
				}
				else
				{
					result = (sbyte)value << 24;
				}
			}
			else if (value is string)
			{
				if (order == DrawMode.DrawNone)
				{
					result = System.Convert.ToByte((string)value);
				}
				else
				{
					result = System.Convert.ToByte((string)value) << 24;
				}
			}
			else if (value is ushort)
			{
				if (order == DrawMode.DrawNone)
				{
					result = (ushort)value;
				}
				else
				{
					result = (ushort)value << 16;
				}
			}
			else if (value is short)
			{
				if (order == DrawMode.DrawNone)
				{
					result = (short)value;
				}
				else
				{
					result = (short)value << 16;
				}
			}
			else if (value is uint)
			{
				// A uint is reinterpreted bit for bit, so 0xFFFFFFFF becomes -1.
				result = (int)(uint)value;
			}
			else if (value is int)
			{
				result = (int)value;
			}
			else if (value is ImGearRationalInt)
			{
				// Rationals and doubles take eight bytes and cannot fit the 4-byte field, so they
				// are reported as INTERNAL_FAILURE.
				ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE);
			}
			else if (value is float)
			{
				// A float's bit pattern is copied into the int through BitConverter in machine
				// byte order.
				result = System.BitConverter.ToInt32(System.BitConverter.GetBytes((float)value), 0);
			}
			else if (value is double)
			{
				ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE);
			}
			else
			{
				ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, ResourceStrings.YN() + value.GetType().ToString() + ResourceStrings.m());
			}

			return result;
		}

		/// <summary>
		/// Serializes a tag value to bytes. The array branches ask the packers for count times the
		/// element size, so count must not exceed the array length.
		/// </summary>
		private static byte[] ToPackedBytes(EntryTypeCode kind, int count, DrawMode order, object value)
		{
			byte[] result = null;
			if (value is ImGearRationalInt)
			{
				result = new byte[8];
				// Single rationals take eight bytes: two 32-bit parts written in the stream order.
				EndianConverter.WriteRationalInt((ImGearRationalInt)value, result, 0, order);
			}
			else if (value is ImGearRationalUInt)
			{
				result = new byte[8];
				EndianConverter.WriteRationalUInt((ImGearRationalUInt)value, result, 0, order);
			}
			else if (value is double)
			{
				result = new byte[8];
				EndianConverter.WriteDouble((double)value, result, 0);
			}
			else if (value is byte[])
			{
				// Byte arrays are returned as the same array instance, so later writes to the
				// result change the caller's array.
				result = (byte[])value;
			}
			else if (value is sbyte[])
			{
				result = new byte[count];
				((sbyte[])value).CopyTo(result, 0);
			}
			else if (value is string)
			{
				string text = (string)value;
				// Strings are stored NUL-terminated. An empty string or one without a trailing NUL
				// gets one appended, so "" becomes a single NUL byte.
				if (text.Length == 0 || text[text.Length - 1] != 0)
				{
					text += '\0';
				}

				result = ByteStringCodec.GetBytes(text);
			}
			else if (value is ushort[])
			{
				result = ArrayCodec.PackUShorts(count * 2, (ushort[])value, 0, order);
			}
			else if (value is short[])
			{
				result = ArrayCodec.PackShorts(count * 2, (short[])value, 0, order);
			}
			else if (value is uint[])
			{
				result = ArrayCodec.PackUInts(count * 4, (uint[])value, 0, order);
			}
			else if (value is int[])
			{
				result = ArrayCodec.PackInts(count * 4, (int[])value, 0, order);
			}
			else if (value is ImGearRationalInt[])
			{
				// Each rational takes two 4-byte parts, so the byte length is count * 4 * 2.
				result = ArrayCodec.PackRationalInts(count * 4 * 2, (ImGearRationalInt[])value, 0, order);
			}
			else if (value is ImGearRationalUInt[])
			{
				result = ArrayCodec.PackRationalUInts(count * 4 * 2, (ImGearRationalUInt[])value, 0, order);
			}
			else if (value is float[])
			{
				result = ArrayCodec.PackFloats(count * 4, (float[])value, 0, order);
			}
			else if (value is double[])
			{
				result = ArrayCodec.PackDoubles(count * 8, (double[])value, 0, order);
			}
			else
			{
				ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, ResourceStrings.YN() + value.GetType().ToString() + ResourceStrings.m());
			}

			return result;
		}

		/// <summary>
		/// Widens a short, int or byte tag value to int, with sign extension for short. Any other
		/// type, arrays included, yields 0.
		/// </summary>
		public static int ReadInt(object value)
		{
			if (value is short)
			{
				return (short)value;
			}
			else if (value is int)
			{
				return (int)value;
			}
			else if (value is byte)
			{
				return (byte)value;
			}
			return 0;
		}

		/// <summary>
		/// A short is reinterpreted as unsigned before widening, so -1 gives 65535, and int -1
		/// gives 4294967295. Any other type, byte included, yields 0.
		/// </summary>
		public static uint ReadUInt(object value)
		{
			if (value is short)
			{
				return (ushort)(short)value;
			}
			else if (value is int)
			{
				return (uint)(int)value;
			}
			return 0;
		}

		/// <summary>
		/// Normalizes a short, int, short[] or int[] tag value to a new int array, and returns null
		/// for any other type. Passing UINT16 as dataType reads shorts as unsigned, so -1 becomes
		/// 65535 instead of -1.
		/// </summary>
		public static int[] ToIntArray(object value, object dataType = null)
		{
			int[] result = null;
			if (value is short)
			{
				if (dataType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)dataType == ImageGear.Formats.ImGearNativeDataTypes.UINT16)
				{
					result = new int[] { (ushort)(short)value };
				}
				else
				{
					result = new int[] { (short)value };
				}
			}
			else if (value is int)
			{
				result = new int[] { (int)value };
			}
			else if (value is short[])
			{
				short[] source = (short[])value;
				int length = source.GetLength(0);
				result = new int[length];
				if (dataType is ImageGear.Formats.ImGearNativeDataTypes && (ImageGear.Formats.ImGearNativeDataTypes)dataType == ImageGear.Formats.ImGearNativeDataTypes.UINT16)
				{
					for (int i = 0; i < length; i++)
					{
						result[i] = (ushort)source[i];
					}
				}
				else
				{
					for (int j = 0; j < length; j++)
					{
						result[j] = source[j];
					}
				}
			}
			else if (value is int[])
			{
				// The int[] is cloned, so callers can change the result without touching the
				// stored tag data.
				result = (int[])((int[])value).Clone();
			}

			return result;
		}

		/// <summary>
		/// Normalizes short or byte data, scalar or array, to a new short array, with bytes widened
		/// unsigned so that 200 stays 200. Any other type yields null.
		/// </summary>
		public static short[] ToShortArray(object value)
		{
			short[] result = null;
			if (value is short)
			{
				result = new short[] { (short)value };
			}
			else if (value is short[])
			{
				result = (short[])((short[])value).Clone();
			}
			else if (value is byte)
			{
				result = new short[] { (byte)value };
			}
			else if (value is byte[])
			{
				byte[] source = (byte[])value;
				result = new short[source.Length];
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = (short)source[i];
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the output of the first registered handler whose Output equals kind, so
		/// registration order decides which factory wins when two factories share a kind. No match
		/// is reported as CANT_FIND_FORMAT.
		/// </summary>
		private RowProcessor CreateDecoder(DecoderKind kind, ImGearDIB dib, TagWriter writer, BinaryStream stream, ScanlineDecoder decoder)
		{
			foreach (object item in RegisteredHandlers)
			{
				ITiffDecoder handler = item as ITiffDecoder;
				if (handler != null && handler.Output == kind)
				{
					return handler.Read(dib, writer, stream, decoder);
				}
			}

			ImGearException.ThrowError(ImGearErrorCodes.CANT_FIND_FORMAT, ResourceStrings.Yn() + kind.ToString() + ResourceStrings.m());
			return null;
		}

		internal void RegisterHandler(ITiffDecoder handler)
		{
			RegisteredHandlers.Add(handler);
		}
		/// <summary>
		/// Holds ITiffDecoder factories in registration order. CreateDecoder skips entries that are
		/// not ITiffDecoder.
		/// </summary>
		private System.Collections.ArrayList RegisteredHandlers = new System.Collections.ArrayList();
		private System.Collections.ArrayList ReservedList = new System.Collections.ArrayList();

		/// <summary>
		/// InitializeControlParameters must run before any call to CreateLoadState, which looks up
		/// each parameter by name. The handler order below is the search order used by
		/// CreateDecoder.
		/// </summary>
		public TiffFormat() : base()
		{
			this.InitializeInfo();
			this.InitializeControlParameters();
			this.RegisterHandler(new TifUncompressedReaderFactory());
			this.RegisterHandler(new JpegRowReaderFactory());
			this.RegisterHandler(new TifDeflateReaderFactory());
			this.RegisterHandler(new JpegScanFactory());
			this.RegisterHandler(new TifJpegReaderFactory());
			this.RegisterHandler(new TifUncompressedWriterFactory());
			this.RegisterHandler(new JpegStripWriterFactory());
			this.RegisterHandler(new JpegPageWriterFactory());
			this.RegisterHandler(new TifDeflateWriterFactory());
			this.RegisterHandler(new TifJpegWriterFactory());
		}

		public override bool IsFormat(BinaryStream stream)
		{
			ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INTERNAL_FAILURE, ResourceStrings.YO());
			return false;
		}

		/// <summary>
		/// Detection succeeds if the holder already carries a TIF metadata tree. Otherwise it reads
		/// up to three bytes from the current position and does not rewind them.
		/// </summary>
		public override bool DetectFormat(BinaryStream stream, ref MetadataHeadHolder holder)
		{
			bool detected = false;
			if (holder.PrimaryHead != null && holder.PrimaryHead.Child is ImageGear.Core.ImGearMetadataTree && holder.PrimaryHead.Format == ImageGear.Formats.ImGearMetadataFormats.TIF)
			{
				detected = true;
			}

			if (!detected)
			{
				byte[] header = new byte[2];
				if (stream.Read(header, 0, 2) == 2)
				{
					// Both marks read the same in either byte order, so reading them under
					// DrawNone is enough to test for either one.
					short mark = EndianConverter.ReadInt16(header, 0, DrawMode.DrawNone);
					if (mark == 0x4949 || mark == 0x4d4d)
					{
						byte marker = 188;
						// A valid mark alone is not enough: the following byte must also differ
						// from this fixed value, and a stream that ends there also counts, since
						// ReadByte then returns a value that cannot match.
						if (stream.ReadByte() != marker)
						{
							detected = true;
						}
					}
				}
			}

			return detected;
		}

		/// <summary>
		/// Rewinds to the start and reads all directories to count pages. Without FormatOptions
		/// settings the byte-order flag defaults to false.
		/// </summary>
		public override int GetPageCount(BinaryStream stream, LoadParameters settings)
		{
			TiffDirectoryReader reader = new TiffDirectoryReader();
			FormatOptions options = settings as FormatOptions;
			bool useBigEndian = false;
			if (options != null)
			{
				useBigEndian = options.UseBigEndian;
			}

			stream.Seek(0, Compression.Begin);
			reader.Read(stream, true, useBigEndian);
			reader.CreateHeaderMetadata();
			return ((PageIndex)reader).GetPageCount();
		}

		private void InitializeInfo()
		{
			formatId = ImageGear.Formats.ImGearFormats.TIF;
			formatName = ResourceStrings.Yo();
			fullFormatName = ResourceStrings.YP();
			defaultExtension = ResourceStrings.Yp();
			mimeType = ResourceStrings.YQ();
		}

		/// <summary>
		/// Registers every named setting with its default. CreateLoadState reads each one back by
		/// the same ResourceStrings key, so adding a parameter here also needs the matching read
		/// there.
		/// </summary>
		private void InitializeControlParameters()
		{
			parameters.Add(new ImGearControlParameter(ResourceStrings.Yq(), false));
			parameters.Add(new ImGearControlParameter(ResourceStrings.Gc(), ImGearFillOrder.MSB));
			parameters.Add(new ImGearControlParameter(ResourceStrings.YR(), ImageGear.Formats.TIF.ImGearPhotoInterpretations.WHITEZERO));
			parameters.Add(new ImGearControlParameter(ResourceStrings.Yr(), true));
			parameters.Add(new ImGearControlParameter(ResourceStrings.YS(), ImageGear.Formats.TIF.ImGearStripModes.FIXED_COUNT));
			parameters.Add(new ImGearControlParameter(ResourceStrings.Ys(), 32768));
			parameters.Add(new ImGearControlParameter(ResourceStrings.wf(), 1));
			parameters.Add(new ImGearControlParameter(ResourceStrings.YT(), ImGearCompressions.NONE));
			parameters.Add(new ImGearControlParameter(ResourceStrings.Yt(), 10));
			parameters.Add(new ImGearControlParameter(ResourceStrings.YU(), 10));
			// These four defaults (10, 10, 64, 64) become Width, Height, BitsPerSample and
			// SamplesPerPixel, which ComputeTileLayout treats as tile counts or tile sizes
			// depending on the strip mode.
			parameters.Add(new ImGearControlParameter(ResourceStrings.Gr(), 64));
			parameters.Add(new ImGearControlParameter(ResourceStrings.Yu(), 64));
			parameters.Add(new ImGearControlParameter(ResourceStrings.YV(), false));
			parameters.Add(new ImGearControlParameter(ResourceStrings.Yv(), false));
			parameters.Add(new ImGearControlParameter(ResourceStrings.YW(), ResourceStrings.j()));
			parameters.Add(new ImGearControlParameter(ResourceStrings.Yw(), false));
			parameters.Add(new ImGearControlParameter(ResourceStrings.YX(), true));
			parameters.Add(new ImGearControlParameter(ResourceStrings.Yx(), false));
			parameters.Add(new ImGearControlParameter(ResourceStrings.WY(), false));
			parameters.Add(new ImGearControlParameter(ResourceStrings.Wy(), true));
			parameters.Add(new ImGearControlParameter(ResourceStrings.YY(), true));
			parameters.Add(new ImGearControlParameter(ResourceStrings.Yy(), ImageGear.Formats.TIF.ImGearTIFFBitonalPaletteMode.LEGACY));
			parameters.Add(new ImGearControlParameter(ResourceStrings.YZ(), false));
		}

		/// <summary>
		/// Builds a fresh FormatOptions from the current control parameter values. Each cast must
		/// match the type of the registered default, or the unboxing throws.
		/// </summary>
		public override LoadParameters CreateLoadState()
		{
			FormatOptions options = new FormatOptions();
			options.IncludeThumbnail = (bool)parameters.GetByName(ResourceStrings.Yq()).Value;
			options.FillOrder = (ImageGear.Formats.ImGearFillOrder)parameters.GetByName(ResourceStrings.Gc()).Value;
			options.PhotometricInterpretation = (ImageGear.Formats.TIF.ImGearPhotoInterpretations)parameters.GetByName(ResourceStrings.YR()).Value;
			options.EnableTiling = (bool)parameters.GetByName(ResourceStrings.Yr()).Value;
			options.StripMode = (ImageGear.Formats.TIF.ImGearStripModes)parameters.GetByName(ResourceStrings.YS()).Value;
			options.Predictor = (int)parameters.GetByName(ResourceStrings.wf()).Value;
			options.RowsPerStrip = (int)parameters.GetByName(ResourceStrings.Ys()).Value;
			options.Compression = (ImageGear.Formats.ImGearCompressions)parameters.GetByName(ResourceStrings.YT()).Value;
			options.Width = (int)parameters.GetByName(ResourceStrings.Yt()).Value;
			options.SamplesPerPixel = (int)parameters.GetByName(ResourceStrings.Yu()).Value;
			options.Height = (int)parameters.GetByName(ResourceStrings.YU()).Value;
			options.BitsPerSample = (int)parameters.GetByName(ResourceStrings.Gr()).Value;
			options.IncludeXmp = (bool)parameters.GetByName(ResourceStrings.YV()).Value;
			options.IncludeIcc = (bool)parameters.GetByName(ResourceStrings.Yv()).Value;
			options.Annotation = (string)parameters.GetByName(ResourceStrings.YW()).Value;
			options.Strict = (bool)parameters.GetByName(ResourceStrings.Yw()).Value;
			options.EnableStrips = (bool)parameters.GetByName(ResourceStrings.YX()).Value;
			options.WriteExifIfd = (bool)parameters.GetByName(ResourceStrings.WY()).Value;
			options.EnableCache = (bool)parameters.GetByName(ResourceStrings.Wy()).Value;
			options.EnableChecksum = (bool)parameters.GetByName(ResourceStrings.YY()).Value;
			options.BitonalPaletteMode = (ImageGear.Formats.TIF.ImGearTIFFBitonalPaletteMode)parameters.GetByName(ResourceStrings.Yy()).Value;
			options.UseBigEndian = (bool)parameters.GetByName(ResourceStrings.YZ()).Value;
			options.IncludeExif = (bool)parameters.GetByName(ResourceStrings.Yx()).Value;
			return options;
		}

		/// <summary>
		/// Saves the stream position and restores it after parsing, so callers can read metadata
		/// without losing their place. Defaults from CreateLoadState are used for parsing.
		/// </summary>
		public override ImageGear.Core.ImGearMetadataHead ReadMetadata(BinaryStream stream, ImageGear.Formats.ImGearLoadOptions loadOptions)
		{
			long position = stream.Position();
			PageIndex index = ReadDocumentHeader(stream, true, CreateLoadState());
			ImageGear.Core.ImGearMetadataHead head = new ImageGear.Core.ImGearMetadataHead(ImageGear.Formats.ImGearMetadataFormats.TIF);
			head.Child = index.GetPageMetadata();
			stream.Seek(position, Compression.Begin);
			return head;
		}

		/// <summary>
		/// The TiffDirectoryReader itself is returned as the PageIndex, after CreateHeaderMetadata
		/// has built its metadata.
		/// </summary>
		public override PageIndex ReadDocumentHeader(BinaryStream stream, bool headerOnly, LoadParameters settings)
		{
			TiffDirectoryReader reader = new TiffDirectoryReader();
			bool useBigEndian = false;
			FormatOptions options = settings as FormatOptions;
			if (options != null)
			{
				useBigEndian = options.UseBigEndian;
			}

			reader.Read(stream, true, useBigEndian);
			reader.CreateHeaderMetadata();
			return reader;
		}

		/// <summary>
		/// A page counts as reduced when NEW_SUBFILE_TYPE has bit 0 set (for example 1 or 3). Only
		/// when that tag is absent is SUBFILE_TYPE used, and then only a short value of 2 counts.
		/// </summary>
		private bool IsReducedImage(ImGearMetadataTree tree)
		{
			bool reduced = false;
			ImGearMetadataLeaf leaf = tree.Children.LookUpLeafByEnum(ImGearTIFTagIDs.NEW_SUBFILE_TYPE);
			if (leaf != null)
			{
				reduced = (ReadInt(leaf.Data) & 1) == 1;
			}
			else
			{
				leaf = tree.Children.LookUpLeafByEnum(ImGearTIFTagIDs.SUBFILE_TYPE);
				if (leaf != null && leaf.Data is short)
				{
					reduced = ReadInt(leaf.Data) == 2;
				}
			}

			return reduced;
		}

		/// <summary>
		/// Parses a TIFF embedded at offset: it sets the stream byte order from the mark and
		/// follows the first IFD pointer, which is relative to offset. It returns null when no
		/// recognized mark is found.
		/// </summary>
		public ImGearMetadataTree ReadDirectory(BinaryStream stream, long offset)
		{
			stream.Seek(offset, Compression.Begin);
			short mark = stream.ReadInt16();
			if (mark == 0x4949)
			{
				stream.ByteOrder(DrawMode.DrawNone);
			}
			else if (mark == 0x4d4d)
			{
				stream.ByteOrder(DrawMode.DrawAlt);
			}
			else
			{
				return null;
			}

			// Skips the 16-bit field that follows the byte-order mark in the TIFF header.
			stream.ReadInt16();
			long ifdOffset = stream.ReadInt32();
			FormatOptions options = (FormatOptions)CreateLoadState();
			TagWriter writer = new TagWriter();
			stream.Seek(ifdOffset + offset, Compression.Begin);
			writer.ReadDirectory(stream, options, new ImageGear.Formats.ImGearLoadOptions(), (int)offset);
			// The tree is cloned so the caller owns a copy that is independent of the temporary
			// TagWriter.
			return (ImGearMetadataTree)writer.GetMetadata().Clone();
		}

		/// <summary>
		/// Sets the stream byte order from a BYTE_ORDER leaf. A null tree, a missing leaf or an
		/// unrecognized value leaves the current order unchanged.
		/// </summary>
		private void ApplyByteOrder(ImGearMetadataTree tree, BinaryStream stream)
		{
			if (tree != null)
			{
				ImGearMetadataLeaf leaf = FindTagLeaf(tree, ImGearTIFTagIDs.BYTE_ORDER);
				if (leaf != null)
				{
					short mark = (short)ReadInt(leaf.Data);
					if (mark == 0x4949)
					{
						stream.ByteOrder(DrawMode.DrawNone);
						return;
					}
					else if (mark == 0x4d4d)
					{
						stream.ByteOrder(DrawMode.DrawAlt);
						return;
					}
				}
			}
		}

		public override ImageDataBase ReadHeader(BinaryStream stream, int pageIndex, bool headerOnly, LoadParameters settings)
		{
			ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, ResourceStrings.YO());
			return null;
		}

		/// <summary>
		/// For page 0, a TIF tree already in the holder is used to build the page without
		/// reparsing. Every other case rereads the directories from the stream start and seeks to
		/// the requested page.
		/// </summary>
		public override ImageDataBase ReadHeaderWithState(BinaryStream stream, int pageIndex, bool headerOnly, LoadParameters settings, MetadataHeadHolder holder, ImGearLoadOptions loadOptions)
		{
			ImageDataBase page = null;
			FormatOptions options = settings as FormatOptions;
			if (holder.PrimaryHead != null)
			{
				if (pageIndex == 0)
				{
					if (holder.PrimaryHead.Child is ImageGear.Core.ImGearMetadataTree && holder.PrimaryHead.Format == ImageGear.Formats.ImGearMetadataFormats.TIF)
					{
						ImGearMetadataTree tree = (ImGearMetadataTree)holder.PrimaryHead.Child;
						if (tree.Children.Count != 0)
						{
							// The cached tree is skipped for a reduced image unless options is
							// null or UseBigEndian is set, and the page is then read again from
							// the stream.
							if (options == null || options.UseBigEndian || !IsReducedImage(tree))
							{
								page = CreatePageFromTree(stream, options, tree);
							}

							if (page != null && holder.SecondaryHead != null)
							{
								// Once a page has been built from the cached tree, the stream byte
								// order comes from the secondary head's metadata before any pixels
								// are read.
								ApplyByteOrder((ImGearMetadataTree)holder.SecondaryHead.Child, stream);
							}
						}
					}
				}
			}

			if (page == null)
			{
				TiffDirectoryReader reader = new TiffDirectoryReader();
				stream.Seek(0, Compression.Begin);
				// Only pageIndex + 1 directories are read, which is enough to reach the requested
				// page. Example: page 2 reads three directories.
				reader.Read(stream, true, pageIndex + 1, options.UseBigEndian);
				// An index beyond the pages found is reported as PAGE_NOT_PRESENT, with the index
				// and the page count.
				if (pageIndex >= ((PageIndex)reader).GetPageCount())
				{
					ImGearException.ThrowError(ImGearErrorCodes.PAGE_NOT_PRESENT, ResourceStrings.aj(), pageIndex, ((PageIndex)reader).GetPageCount());
				}

				stream.Seek(reader.GetPageOffset(pageIndex), Compression.Begin);
				page = CreatePageFromOptions(stream, (FormatOptions)settings, loadOptions);
			}

			return page;
		}

		/// <summary>
		/// Decodes one tile by limiting StripOffsets to that tile's data, running the normal
		/// ApplyHeader path, and then putting the full offset list back.
		/// </summary>
		public override void RenderTile(ImGearRasterPage page, BinaryStream stream, ImageDataBase data, IImGearPoint tile)
		{
			TagWriter writer = (TagWriter)data;
			GetTileSize(data);
			// Tiles across is a ceiling division. Example: width 1000 with tile width 256 gives 3
			// + 1 = 4, so tile (1, 2) has index 1 + 2*4 = 9.
			int tilesAcross = writer.ImageWidth / writer.TileWidth + (writer.ImageWidth % writer.TileWidth > 0 ? 1 : 0);
			int tileIndex = tile.X + tile.Y * tilesAcross;
			// A tile index past the offset table decodes nothing and leaves the page unchanged.
			if (tileIndex < writer.StripOffsets.Length)
			{
				int[] savedOffsets = writer.StripOffsets;
				int[] tileOffsets = null;

				if (writer.PlanarConfig == PlanarConfigMode.Reverse)
				{
					tileOffsets = new int[] { writer.StripOffsets[tileIndex] };
				}
				else
				{
					// Otherwise each channel's tiles form a separate plane. Example: height 600
					// with tile height 256 gives 3 rows, so 12 tiles per plane, and channel 2 of
					// tile 9 reads offset 9 + 2*12 = 33. An offset past the table stays 0.
					int offsetIndex = 0;
					int channelCount = page.DIB.ChannelDepths.Length;
					int tilesPerPlane = tilesAcross * (writer.ImageHeight / writer.TileHeight + (writer.ImageHeight % writer.TileHeight > 0 ? 1 : 0));
					tileOffsets = new int[channelCount];
					for (int channel = 0; channel < channelCount; channel++)
					{
						offsetIndex = tileIndex + channel * tilesPerPlane;
						if (offsetIndex < writer.StripOffsets.Length)
						{
							tileOffsets[channel] = writer.StripOffsets[offsetIndex];
						}
					}
				}

				writer.StripOffsets = tileOffsets;
				ApplyHeader(page, stream, data);
				writer.StripOffsets = savedOffsets;
			}
		}

		/// <summary>
		/// Returns 0 by 0 when data is not a TagWriter.
		/// </summary>
		public override ImGearSize GetImageSize(ImageDataBase data)
		{
			ImGearSize size = new ImGearSize();
			size.Width = size.Height = 0;
			if (data is TagWriter)
			{
				TagWriter writer = (TagWriter)data;
				size.Height = writer.ImageHeight;
				size.Width = writer.ImageWidth;
			}

			return size;
		}

		/// <summary>
		/// Returns 0 by 0 unless data is a tiled TagWriter, which matches SupportsTiling below.
		/// </summary>
		public override ImGearSize GetTileSize(ImageDataBase data)
		{
			ImGearSize size = new ImGearSize();
			size.Width = size.Height = 0;
			if (data is TagWriter && ((TagWriter)data).IsTiled)
			{
				TagWriter writer = (TagWriter)data;
				size.Height = writer.TileHeight;
				size.Width = writer.TileWidth;
			}

			return size;
		}

		public override bool SupportsTiling(ImageDataBase data)
		{
			return data is TagWriter && ((TagWriter)data).IsTiled;
		}

		/// <summary>
		/// Builds a page from a cloned metadata tree, so loading tags cannot change the holder's
		/// tree. Options is assigned after LoadTags, which works from the settings argument.
		/// </summary>
		public ImageDataBase CreatePageFromTree(BinaryStream stream, LoadParameters settings, ImGearMetadataTree tree)
		{
			TagWriter writer = new TagWriter();
			writer.SetMetadata((ImGearMetadataTree)tree.Clone());
			writer.LoadTags(stream, (FormatOptions)settings);
			writer.Options = (FormatOptions)settings;
			return writer;
		}

		public ImageDataBase CreatePageFromOptions(BinaryStream stream, LoadParameters settings, ImGearLoadOptions loadOptions)
		{
			TagWriter writer = new TagWriter();
			writer.LoadPage(stream, (FormatOptions)settings, loadOptions);
			writer.Options = (FormatOptions)settings;
			return writer;
		}

		/// <summary>
		/// Picks a row decoder kind from the page's TIFF compression and runs WriteStripRows with
		/// it. The kinds map to handlers registered in the constructor through CreateDecoder.
		/// </summary>
		public override void ApplyHeader(ImGearRasterPage page, BinaryStream stream, ImageDataBase data)
		{
			TagWriter writer = (TagWriter)data;
			ImGearDIB dib = page.DIB;
			RowProcessor processor = null;
			ImGearTIFFCompression compression = writer.Compression3;
			switch (compression)
			{
				case ImageGear.Formats.TIF.ImGearTIFFCompression.Uncompressed:
					processor = CreateDecoder(DecoderKind.Unknown, dib, writer, stream, new BlockWriter());
					break;
				case ImageGear.Formats.TIF.ImGearTIFFCompression.Packbits:
					bool reverse = false;
					bool invert = false;
					// For Packbits with a Separated fill order the decoder reverses, and it also
					// inverts unless the writer reports known software.
					if (writer.FillOrder == ChannelLayout.Separated)
					{
						reverse = true;
						if (!writer.IsKnownSoftware)
						{
							invert = true;
						}
					}

					processor = CreateDecoder(DecoderKind.Unknown, dib, writer, stream, new WordRunLengthDecoder(stream.ByteOrder(), reverse, invert));
					break;
				case ImageGear.Formats.TIF.ImGearTIFFCompression.CCITT_1D:
				case ImageGear.Formats.TIF.ImGearTIFFCompression.GROUP_3:
				case ImageGear.Formats.TIF.ImGearTIFFCompression.GROUP_4:
					processor = CreateDecoder(DecoderKind.Sequential, dib, writer, stream, null);
					break;
				case ImageGear.Formats.TIF.ImGearTIFFCompression.LZW:
					processor = CreateDecoder(DecoderKind.Streamed, dib, writer, stream, null);
					break;
				case ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG:
				case ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG_2:
					processor = CreateDecoder(DecoderKind.Indexed, dib, writer, stream, null);
					break;
				case ImageGear.Formats.TIF.ImGearTIFFCompression.Deflate:
				case ImageGear.Formats.TIF.ImGearTIFFCompression.DeflateObsolete:
					processor = CreateDecoder(DecoderKind.Random, dib, writer, stream, null);
					break;
				// Any compression not listed here is reported as CANT_READ_PIXELS.
				default:
					ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.CANT_READ_PIXELS, ResourceStrings.Yz());
					break;
			}

			try
			{
				// A stream that ends early stops decoding without an error, so a truncated file
				// keeps the rows already written to the DIB.
				WriteStripRows(dib, stream, writer, processor);
			}
			catch (System.IO.EndOfStreamException)
			{
			}
		}

		/// <summary>
		/// Unlike CreateLoadState, this path uses a new default FormatOptions, so the control
		/// parameter values do not apply to the page.
		/// </summary>
		public ImageDataBase CreatePageFromMetadata(BinaryStream stream, ImGearMetadataTree tree, int offset)
		{
			TagWriter writer = new TagWriter();
			LoadParameters settings = new FormatOptions();
			writer.ReadIfd(stream, settings, tree, offset);
			writer.Options = (FormatOptions)settings;
			return writer;
		}
	}
}
