namespace ImageGear.Formats.JPG
{
	// Decimation dictates the downsampling factor used for Y, Cb and Cr channels (in expresion Decim_YxY_CbxCb_CrxCr)
	public enum ImGearDecimationTypes
	{
		// No downsampling for any channel (1x1 for Y, Cb and Cr) (default)
		Decim_1x1_1x1_1x1,
		// Y downsampling to 2x1 while Cb and Cr are not downsampled (2x1, 1x1, 1x1)
		Decim_2x1_1x1_1x1,
		// Y downsampling to 1x2 while Cb and Cr are not downsampled (1x2, 1x1, 1x1)
		Decim_1x2_1x1_1x1,
		// Y downsampling to 2x2 while Cb and Cr are not downsampled (2x2, 1x1, 1x1)
		Decim_2x2_1x1_1x1,
		// Downsampling to 2x2 for Y and 2x1 for both Cb and Cr (2x2, 2x1, 2x1)
		Decim_2x2_2x1_2x1,
		// Downsampling to 4x2 for Y while Cb and Cr are not downsampled (4x2, 1x1, 1x1)
		Decim_4x2_1x1_1x1,
		// Downsampling to 2x4 for Y while Cb and Cr are not downsampled (2x4, 1x1, 1x1)
		Decim_2x4_1x1_1x1,
		// Downsampling to 4x1 for Y while Cb and Cr are not downsampled (4x1, 1x1, 1x1)
		Decim_4x1_1x1_1x1,
		// Downsampling to 1x4 for Y while Cb and Cr are not downsampled (1x4, 1x1, 1x1)
		Decim_1x4_1x1_1x1,
		// Downsampling to 4x1 for Y and 2x1 for both Cb and Cr (4x1, 2x1, 2x1)
		Decim_4x1_2x1_2x1,
		// Downsampling to 1x4 for Y and 1x2 for both Cb and Cr (1x4, 1x2, 1x2)
		Decim_1x4_1x2_1x2,
		// Downsampling to 4x4 for Y and 2x2 for both Cb and Cr (4x4, 2x2, 2x2)
		Decim_4x4_2x2_2x2,
		// the names the OCR library's PDF output (050) reads the decimation by
		itobAuto = Decim_1x1_1x1_1x1,
		itob1Chroma2 = Decim_2x1_1x1_1x1,
		itob2Chroma1 = Decim_1x2_1x1_1x1,
		itob2Chroma2 = Decim_2x2_1x1_1x1,
		itobAll2Chroma1 = Decim_2x2_2x1_2x1,
		itob4Chroma1 = Decim_4x2_1x1_1x1,
		itob2Chroma4 = Decim_2x4_1x1_1x1,
		itobAll4Chroma1 = Decim_4x1_1x1_1x1,
		itob2Chroma2and1 = Decim_1x4_1x1_1x1,
		itob2Chroma1and2 = Decim_4x1_2x1_2x1,
		itob2Chroma2and2 = Decim_1x4_1x2_1x2,
		itob4Chroma2and2 = Decim_4x4_2x2_2x2,
	}
	/// <summary>
	/// Lossy is 0, so a zeroed options field selects lossy compression.
	/// </summary>
	public enum ImGearJpegSaveType
	{
		// Lossy JPEG compression (default)
		Lossy,
		// Lossless JPEG compression
		Lossless,
		// Progressive JPEG compression
		Progressive,
	}
	// Used both in the Save and Load options
	public enum ImGearQuadComponentColorSpace
	{
		// Detect from the jpeg stream (when loading) or the ImDIB information (when saving) (default)
		Auto,
		// Ignore the color conversion and just store
		Rgba,
		// Remove the k component and store (inversed in case if photometric == REV_CMYK
		Cmyk,
		// If receive four bands - store them as <br> B = J - min (Kv * K, 255) <br> G = Cb - min (Kv * K, 255) <br> R = Cr - min (Kv * K, 255) <br> Alpha = J + min (Cb + Cr - 2 * Kv * K, 0) <br> where Kv = 0.8 when converting from CMYK and Kv = 1 - when converting from YCCK
		Ycck,
	}
}
