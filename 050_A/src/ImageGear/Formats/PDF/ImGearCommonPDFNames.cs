namespace ImageGear.Formats.PDF
{
	// The PDF names and the text render mode the OCR library's PDF output writes.

	/// <summary>Names of the device colour spaces.</summary>
	internal static class ImGearCommonPDFColorSpace
	{
		public const string DeviceGray = "DeviceGray";
	}

	/// <summary>Names of the stream filters.</summary>
	internal static class ImGearCommonPDFDecodeFilters
	{
		public const string DCTDecode = "DCTDecode";
		public const string RunLengthDecode = "RunLengthDecode";
		public const string LZWDecode = "LZWDecode";
		public const string FlateDecode = "FlateDecode";
	}

	/// <summary>Names of the font encodings.</summary>
	internal static class ImGearCommonPDFEncoding
	{
		public const string MacRoman = "MacRomanEncoding";
	}

	/// <summary>Text render modes (the Tr operator's operand).</summary>
	internal enum ImGearPDETextRenderModeEnums
	{
		Invisible = 3
	}
}
