namespace PngCodec
{
	// The short names under which the camera RAW formats (069) call the TIFF codec's tag value helpers.
	internal partial class TiffFormat
	{
		public static int WEB(object value) { return ReadInt(value); }
		public static uint EMB(object value) { return ReadUInt(value); }
		public static int[] FMB(object value, object dataType = null) { return ToIntArray(value, dataType); }
		public static short[] GMB(object value) { return ToShortArray(value); }
	}

	internal partial class TiffFormat
	{
		// A TIFF page's header fields under the short names the camera RAW formats (069) read.
		public partial class TagWriter
		{
			internal int E { get { return ImageWidth; } set { ImageWidth = value; } }
			internal int F { get { return ImageHeight; } set { ImageHeight = value; } }
			internal int AJ { get { return SamplesPerPixel; } set { SamplesPerPixel = value; } }
			internal int[] JE { get { return BitsPerSample; } set { BitsPerSample = value; } }
			internal ImageGear.Formats.TIF.ImGearPhotoInterpretations BJ { get { return PhotoInterpretation; } set { PhotoInterpretation = value; } }
			internal int[] XG { get { return StripOffsets; } set { StripOffsets = value; } }
			internal ImageGear.Formats.TIF.ImGearTIFFCompression RG { get { return Compression3; } set { Compression3 = value; } }
			internal ImageGear.Core.ImGearOrientationModes XE { get { return Orientation; } set { Orientation = value; } }
			internal ImageGear.Core.ImGearResolution OD { get { return Resolution; } set { Resolution = value; } }
			internal int JJ { get { return TileWidth; } set { TileWidth = value; } }
			internal int KJ { get { return TileHeight; } set { TileHeight = value; } }
			internal ImageGear.Core.ImGearMetadataTree AL { get { return metadata; } set { metadata = value; } }
			internal ImageGear.Formats.ImGearCompressions ZK { get { return Compression; } }
		}
	}
}

namespace PngCodec
{
	// The TIFF codec under the short names the camera RAW formats (069) call it by, on the short-named stream
	// VDB: JP DetectFormat, KMB ReadDirectory (an embedded TIFF at an offset), PP CreateLoadState,
	// RP ReadHeaderWithState, UP CreatePage, TP ApplyHeader; FCC the header reader, JCC one directory.
	internal partial class TiffFormat
	{
		public bool JP(A.VDB stream, ref A.CY detection)
		{
			App.Core.MetadataHeadHolder holder = detection;
			return DetectFormat(A.VDBStreams.Readable(stream), ref holder);
		}

		public ImageGear.Core.ImGearMetadataTree KMB(A.VDB stream, long offset)
		{
			Palettes.BinaryStream readable = A.VDBStreams.Readable(stream);
			ImageGear.Core.ImGearMetadataTree tree = ReadDirectory(readable, offset);
			A.VDBStreams.TakeByteOrder(stream, readable);
			return tree;
		}

		public App.Core.LoadParameters PP() { return CreateLoadState(); }

		public App.Core.ImageDataBase RP(A.VDB stream, int pageIndex, bool headerOnly, App.Core.LoadParameters settings, App.Core.MetadataHeadHolder holder, ImageGear.Formats.ImGearLoadOptions loadOptions)
		{
			Palettes.BinaryStream readable = A.VDBStreams.Readable(stream);
			App.Core.ImageDataBase page = ReadHeaderWithState(readable, pageIndex, headerOnly, settings, holder, loadOptions);
			A.VDBStreams.TakeByteOrder(stream, readable);
			return page;
		}

		public ImageGear.Core.ImGearRasterPage UP(App.Core.ImageDataBase data) { return CreatePage(data); }

		public void TP(ImageGear.Core.ImGearRasterPage page, A.VDB stream, App.Core.ImageDataBase data) { ApplyHeader(page, A.VDBStreams.Readable(stream), data); }

		public partial class FormatOptions
		{
			// whether reduced-resolution pages are read too
			internal bool QC { get { return UseBigEndian; } set { UseBigEndian = value; } }
		}

		public partial class TagWriter
		{
			internal void DP(FormatOptions options, A.VDB stream) { ParseCompressionAndLayout(options, A.VDBStreams.Readable(stream)); }
		}

		public class FCC : TiffDirectoryReader
		{
			public FCC(int baseOffset) : base(baseOffset) { }

			public void O(A.VDB stream)
			{
				Palettes.BinaryStream readable = A.VDBStreams.Readable(stream);
				ReadHeader(readable);
				A.VDBStreams.TakeByteOrder(stream, readable);
				stream.GB = readable.Position();
			}
		}

		public class JCC : Ifd
		{
			public JCC(int offset, ImageGear.Formats.ImGearMetadataFormats format) : base(offset, format) { }

			public uint I { get { return NextIfdOffset; } }

			public void M(A.VDB stream)
			{
				Palettes.BinaryStream readable = A.VDBStreams.Readable(stream);
				Read(readable);
				stream.GB = readable.Position();
			}

			public ImageGear.Core.ImGearMetadataTree S(A.VDB stream) { return ToMetadataTree(A.VDBStreams.Readable(stream)); }
		}
	}
}
