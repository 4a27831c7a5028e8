namespace PngCodec
{
	// The short names under which the camera RAW formats (069) call the TIFF codec's tag value helpers.
	internal partial class CodecFormat
	{
		public static int WEB(object value) { return ReadInt(value); }
		public static uint EMB(object value) { return ReadUInt(value); }
		public static int[] FMB(object value, object dataType = null) { return ToIntArray(value, dataType); }
		public static short[] GMB(object value) { return ToShortArray(value); }
	}

	internal partial class CodecFormat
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
