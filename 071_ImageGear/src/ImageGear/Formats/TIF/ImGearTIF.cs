namespace ImageGear.Formats.TIF
{
	/// <summary>
	/// Two members take their values from ImGearTIFFPhotoInterpretation, so changing those
	/// constants changes these members as well.
	/// </summary>
	public enum ImGearPhotoInterpretations : short
	{
		WHITEZERO = (short)ImGearTIFFPhotoInterpretation.Whitezero,
		BLACKZERO = (short)ImGearTIFFPhotoInterpretation.Blackzero,
		RGB = 2,
		PALETTE = 3,
		TRANSPARENCY = 4,
		CMYK = 5,
		YCBCR = 6,
		CIELAB = 8,
		ICC_CIELAB = 9,
		/// <summary>
		/// 32803 does not fit in a short, so the unchecked cast wraps it to 32803 - 65536 = -32733.
		/// </summary>
		CFA = unchecked((short)ImGearTIFFPhotoInterpretation.CFA), // actually 32803
		/// <summary>
		/// As an unsigned 16-bit value this is -30644 + 65536 = 34892.
		/// </summary>
		YUV = (short)-30644,
	}
	/// <summary>
	/// FIXED_COUNT is 0 and FIXED_BUFFER is 1; TILED_FIXED_COUNT follows TILED_FIXED_SIZE and is
	/// 17.
	/// </summary>
	public enum ImGearStripModes
	{
		FIXED_COUNT,
		FIXED_BUFFER,
		TILED_FIXED_SIZE = 16,
		TILED_FIXED_COUNT,
	}
	/// <summary>
	/// This enum is used to determine how the 1 bit per pixel palette images behave during saving.
	/// </summary>
	public enum ImGearTIFFBitonalPaletteMode
	{
		/// <summary>
		/// Implicit values 0..2; LEGACY is 0, so it is the default for zero-initialized settings.
		/// </summary>
		LEGACY,
		KEEP_AS_IS,
		FIX,
	}
	/// <summary>
	/// Values 2 through 8 follow on from Uncompressed = 1, so CCITT_1D = 2 and Deflate = 8.
	/// Inserting a member before Deflate would shift all of those codes.
	/// </summary>
	public enum ImGearTIFFCompression
	{
		Uncompressed = 1,
		// the spelling the DNG format (069) uses
		ImageGearTIFFNone = Uncompressed,
		CCITT_1D,
		GROUP_3,
		GROUP_4,
		LZW,
		JPEG,
		JPEG_2,
		Deflate,
		/// <summary>
		/// Several members are given explicit hex values because their codes do not continue the
		/// 1..8 run.
		/// </summary>
		DeflateObsolete = 0x80B2,
		Packbits = 0x8005,
		Thunderscan = 0x8029,
		ABIC_Concatenated = 0x7D0A,
		ABIC_BW = 0x8008,
		ABIC_IOCA = 0x8009,
		ABIC_GRAY = 0x800a,
		JBIG = 0x800C,
	}
	/// <summary>
	/// TIFF fill order enum
	/// </summary>
	public enum ImGearTIFFFillOrder
	{
		MostSignificantBitFirst = 1,
		LeastSignificantBitFirst = 2,
	}
	/// <summary>
	/// TIFF NewSubfileType enum
	/// </summary>
	public enum ImGearTIFFNewSubFileTypeMasks
	{
		/// <summary>
		/// thumbnail
		/// </summary>
		Thumbnail = 1,
		/// <summary>
		/// more than one page
		/// </summary>
		PageOfMultipageImage = 2,
		/// <summary>
		/// mask
		/// </summary>
		Alpha = 4,
	}
	/// <summary>
	/// TIFF image orientation enum
	/// </summary>
	public enum ImGearTIFFOrientation
	{
		/// <summary>
		/// row 0 top, col 0 left
		/// </summary>
		TopLeft = 1,
		/// <summary>
		/// row 0 top, col 0 RHS
		/// </summary>
		TopRight = 2,
		/// <summary>
		/// row 0 bottom, col 0 lhs
		/// </summary>
		BottomRight = 3,
		/// <summary>
		/// row 0 bottom, col 0 RHS
		/// </summary>
		BottomLeft = 4,
		/// <summary>
		/// row 0 lhs, col 0 top
		/// </summary>
		LeftTop = 5,
		/// <summary>
		/// row 0 RHS, col 0 top
		/// </summary>
		RightTop = 6,
		/// <summary>
		/// row 0 RHS, col 0 bottom
		/// </summary>
		RightBottom = 7,
		/// <summary>
		/// row 0 lhs, col 0 bottom
		/// </summary>
		LeftBottom = 8,
	}
	/// <summary>
	/// TIFF image color model enum
	/// </summary>
	public enum ImGearTIFFPhotoInterpretation
	{
		/// <summary>
		/// min value is white
		/// </summary>
		Whitezero = 0,
		/// <summary>
		/// min value is black
		/// </summary>
		Blackzero = 1,
		/// <summary>
		/// RGB color model
		/// </summary>
		RGB = 2,
		/// <summary>
		/// color map indexed
		/// </summary>
		Palette = 3,
		/// <summary>
		/// $holdout mask
		/// </summary>
		Transparency = 4,
		/// <summary>
		/// !color separations
		/// </summary>
		CMYK = 5,
		/// <summary>
		/// !CCIR 601
		/// </summary>
		YCbCb = 6,
		/// <summary>
		/// 1976 CIE L*a*b*
		/// </summary>
		CIELab = 8,
		/// <summary>
		/// ICC L*a**b*
		/// </summary>
		ICC_CIELab = 9,
		/// <summary>
		/// Colour Filter Array image
		/// </summary>
		CFA = 32803,
	}
	/// <summary>
	/// TIFF plane configuration contants enum
	/// </summary>
	public enum ImGearTIFFPlanarConfig
	{
		/// <summary>
		/// planar, bands are stored sequentially
		/// </summary>
		Planar = 2,
		/// <summary>
		/// chunky, all thing in one band
		/// </summary>
		Chunky = 1,
	}
	/// <summary>
	/// TIFF predictor type enum
	/// </summary>
	public enum ImGearTIFFPredictorType
	{
		/// <summary>
		/// The value starts at 1, so 0 is not a named predictor.
		/// </summary>
		NONE = 1,
		HORIZ_DIFF = 2,
	}
	public enum ImGearTIFFResolutionUnit
	{
		/// <summary>
		/// no meaningful units; used when image doesn't have horizontal scale and also vertical scale
		/// </summary>
		NoAbsoluteUnit = 1,
		/// <summary>
		/// default
		/// </summary>
		Inch = 2,
		/// <summary>
		/// 2.54 cm means a inch
		/// </summary>
		Centimeter = 3,
	}
	/// <summary>
	/// TIFF SubFileType enumeration
	/// </summary>
	public enum ImGearTIFFSubFileType
	{
		/// <summary>
		/// full-resolution image data
		/// </summary>
		FullResolutionImage = 1,
		/// <summary>
		/// Values continue from 1, so Thumbnail = 2 and PageOfMultipageImage = 3. The codes differ
		/// from the bit masks in ImGearTIFFNewSubFileTypeMasks, and the two enums must not be cast
		/// between.
		/// </summary>
		Thumbnail = 2,
		PageOfMultipageImage = 3,
	}
}
