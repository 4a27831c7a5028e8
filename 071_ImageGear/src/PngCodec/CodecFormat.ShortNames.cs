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
}
