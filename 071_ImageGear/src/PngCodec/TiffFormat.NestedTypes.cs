/*
 * Declares the option record, numeric enumerations and abstract contracts nested in the TIFF codec
 * class. FormatOptions holds per-load settings with their defaults. BufferWriter passes scanline
 * data straight to the stream without encoding it. A decoder returns a RowProcessor that handles
 * runs of rows, and an extension returns a WriteContext with an Encode step and a Flush step; both
 * report a DecoderKind through Output.
 */
using System;
using System.Runtime.CompilerServices;
using App.Core;
using Palettes;
using ColorTransforms;
using ImageGear.Core;
using ImageGear.Formats;
using App.ByteConversion;
namespace PngCodec
{
	internal partial class TiffFormat : RasterCodecBase
	{
		public partial class FormatOptions : LoadParameters
		{
			public ImGearFillOrder FillOrder = ImGearFillOrder.MSB;
			public bool EnableTiling = true;
			public int RowsPerStrip = 32768;
			/// <summary>
			/// The default 1 matches Predictor.Horizontal in the enum below, not
			/// Predictor.NoPredictor, which is 0.
			/// </summary>
			public int Predictor = 1;
			public ImGearCompressions Compression = ImGearCompressions.NONE;
			public bool EnableStrips = true;
			public string Annotation = string.Empty;
			public bool EnableCache = true;
			public bool EnableChecksum = true;
			/// <summary>
			/// Decode JPEG strips as YCbCr whatever the photometric interpretation says; no
			/// parameter sets it, so it stays off.
			/// </summary>
			public bool ForceYCbCr;
			/// <summary>
			/// Read tiled data without the strip tables; no parameter sets it, so it stays off.
			/// </summary>
			public bool IgnoreStrips;
		}
		internal enum DecoderKind
		{
			Unknown = 0,
			Sequential = 1,
			Random = 2,
			Streamed = 3,
			Indexed = 4
		}
		public enum Orientation : ushort
		{
			Normal = 1,
			Rotated = 2,
			Mirrored = 3
		}
		public enum Predictor : ushort
		{
			NoPredictor = 0,
			Horizontal = 1,
			Floating = 2
		}
		public enum SampleKind : ushort
		{
			Raw = 1,
			Packed = 2,
			Planar = 3
		}
		public enum Alignment : int
		{
			Start = 1,
			Center = 2
		}
		public enum Endianness : int
		{
			Little = 1,
			Big = 2,
			Native = 4
		}
		public enum ColorMode : ushort
		{
			/// <summary>
			/// None and Gray take the implicit values 0 and 1, so the explicit Rgb = 2 continues
			/// the same sequence.
			/// </summary>
			None,
			Gray,
			Rgb = 2
		}
		public enum TileMode : int
		{
			/// <summary>
			/// Members without a value follow the one before, so Tile32 is 3, Tile64 is 4, Tile256
			/// is 11 and Tile512 is 12; the numbers are codes, not tile sizes.
			/// </summary>
			Tile16 = 2,
			Tile32,
			Tile64,
			Tile128 = 10,
			Tile256,
			Tile512
		}
		public enum PlanarConfigMode : ushort
		{
			/// <summary>
			/// Declared out of numeric order: casting 1 gives Reverse and casting 2 gives Forward.
			/// </summary>
			Forward = 2,
			Reverse = 1
		}
		public enum ChannelLayout : ushort
		{
			Interleaved = 1,
			Separated = 2
		}
		public enum EntryTypeCode : ushort
		{
			Small = 1,
			Medium = 2,
			Large = 3,
			Wide = 4,
			Tall = 5,
			Square = 6,
			Thumb = 7,
			Preview = 8,
			Half = 9,
			Double = 10,
			Quarter = 11,
			Full = 12,
			Custom = 13,
			// the TIFF field types the page-number update writes: SHORT 3, LONG 4
			Short = Large,
			Long = Wide
		}
		public class BufferWriter : ScanlineEncoder
		{
			public BufferWriter()
			{
			}
			/// <summary>
			/// Writes the requested byte range unchanged, so the encoded output is the raw
			/// scanline.
			/// </summary>
			public override void Encode(BinaryStream stream, byte[] buffer, int offset, int count)
			{
				stream.Write(buffer, offset, count);
			}
			/// <summary>
			/// Writes 16-bit samples unchanged, in whatever byte order the stream's WriteInt16Array
			/// uses.
			/// </summary>
			public override void EncodeWords(BinaryStream stream, short[] buffer, int offset, int count)
			{
				stream.WriteInt16Array(buffer, offset, count);
			}
		}
		internal abstract class RowProcessor
		{
			public abstract int ProcessRow(BinaryStream stream, int row, int count);
		}
		internal abstract class ITiffDecoder
		{
			protected ITiffDecoder()
			{
			}
			public abstract RowProcessor Read(ImGearDIB imGearDIB, TagWriter tagWriter, BinaryStream stream, ScanlineDecoder decoder);
			public abstract DecoderKind Output { get; }
		}
		internal abstract class ITiffExtension
		{
			public abstract WriteContext Write(ImGearDIB imGearDIB, TagWriter tagWriter, BinaryStream stream, ConversionContext context, ScanlineEncoder encoder, ImGearSaveOptions imGearSaveOptions);
			public abstract DecoderKind Output { get; }
		}
		internal abstract class WriteContext
		{
			public abstract int Encode(BinaryStream stream, int row, int count, int width, int height);
			public abstract void Flush();
		}
		private struct MetadataPair
		{
			public IfdEntry First;
			public IfdEntry Second;
			public ImGearMetadataNode Metadata;
		}
	}
}
