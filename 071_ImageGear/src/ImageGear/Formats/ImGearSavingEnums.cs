using System;

namespace ImageGear.Formats
{
	/// <summary>
	/// How a page is written into a stream that may already hold pages. The numbers are the ones
	/// the codecs test: 0 writes a new file, 1 appends, 3 replaces the page at the index (the page
	/// count stays). The other names are the spellings the callers use for the same values.
	/// </summary>
	public enum ImGearSavingModes
	{
		OVERWRITE = 0,
		APPEND = 1,
		INSERT = 2,
		REPLACE = 3,

		OVER_WRITE = OVERWRITE,
		Overwrite = OVERWRITE,
		SaveOverwrite = OVERWRITE,
		AlwaysOverwrite = OVERWRITE,
		CREATE_OR_OVERWRITE = OVERWRITE,
		RT_CREATE_OVERWRITE = OVERWRITE,
		IGSAVE_MULTI_OVERWRITE = OVERWRITE,
		CREATE = OVERWRITE,
		CreateNewFile = OVERWRITE,
		IMG_SAVEMODE_CREATE = OVERWRITE,
		ISM_DEFAULT = OVERWRITE,
		ImGearSaveFirst = OVERWRITE,
		None = OVERWRITE,
		AS_IS = OVERWRITE,
		COPY_THROUGH = OVERWRITE,
		MODE_RAW = OVERWRITE,

		Append = APPEND,
		SaveAppend = APPEND,
		TryAppend = APPEND,
		AppendToFile = APPEND,

		Insert = INSERT,
		SaveInsert = INSERT,
		OverwritePageRange = INSERT,

		Replace = REPLACE,
		SaveReplace = REPLACE,
		IGSAVE_MULTI_INSERT = REPLACE,
		OVERLAY = REPLACE,
		AppendNewDocument = REPLACE,
	}

	/// <summary>
	/// A saving format packs the file format (<see cref="ImGearFormats"/>) in the low 16 bits and
	/// the compression (<see cref="ImGearCompressions"/>) in the high bits (see
	/// ImGearFileFormats.GetSaveFormat); a value without compression bits leaves the choice to the
	/// format (AUTO).
	/// </summary>
	public enum ImGearSavingFormats
	{
		UNKNOWN = 0,
		BMP_UNCOMP = (int)ImGearFormats.BMP | ((int)ImGearCompressions.NONE << 16),
		GIF = (int)ImGearFormats.GIF,
		PDF = (int)ImGearFormats.PDF,
		PNG = (int)ImGearFormats.PNG,
		PS = (int)ImGearFormats.PS,
		// Encapsulated PostScript (one page, with a bounding box), written by the PDF library (054): the PostScript
		// filter in the low bits, told from PS by its high bits (054 takes PS and PS with NONE, 65551, as PS)
		EPS = (int)ImGearFormats.PDFEPS | ((int)ImGearCompressions.ASCII << 16),
		TIFF = (int)ImGearFormats.TIF,
		TIF_UNCOMPRESSED = (int)ImGearFormats.TIF | ((int)ImGearCompressions.NONE << 16),
		TIF_PACKED = (int)ImGearFormats.TIF | ((int)ImGearCompressions.PACKED_BITS << 16),
		TIF_LZW = (int)ImGearFormats.TIF | ((int)ImGearCompressions.LZW << 16),
		JPG = (int)ImGearFormats.JPG,
		SVG = (int)ImGearFormats.SVG,
		ImGearFormatJP2 = (int)ImGearFormats.JP2,
		ImGearFormatJPX = (int)ImGearFormats.JPX,
		// the annotations' (012) XML annotation pages: the value the core's own annotation twin uses
		VECTOR_ANNOTATIONS = (int)ImGearFormats.VECTOR_ANNOTATIONS | (1 << 16),
		// XPS documents (003), which the WinForms saving dialogs (060) offer
		XPS = (int)ImGearFormats.XPS,
		// DICOM (008), as the DICOM viewer (013) names it: the codec's choice of compression, and uncompressed
		ImGearFormatDICOM = (int)ImGearFormats.DICOM,
		ImGearFormatDICOMUncompressed = (int)ImGearFormats.DICOM | ((int)ImGearCompressions.NONE << 16),

		Undefined = UNKNOWN,
		BMP = BMP_UNCOMP,
		Bmp = BMP_UNCOMP,
		FF_BMP = BMP_UNCOMP,
		RT_BMP = BMP_UNCOMP,
		Gif = GIF,
		Pdf = PDF,
		Png = PNG,
		POST = PS,
		Tiff = TIFF,
		JPEG = JPG,
		Jpeg = JPG,
		RT_JPEG = JPG,
		ImGearFormatJFIF = JPG,
		RT_SVG = SVG,
		RT_JPEG_2000 = ImGearFormatJP2,
		// the office pages' (052) native saving formats
		MsPowerPoint = (int)ImGearFormats.PPTX,
		ExcelSheetDocument = (int)ImGearFormats.XLSX,
		// the Excel book page's native saves: the workbook itself, and the binary workbook
		PXLNative = ExcelSheetDocument,
		TwoStagePXLClientOnly = (int)ImGearFormats.XLS,
	}

	/// <summary>
	/// How far a page may be converted to fit a saving format: DEFAULT takes the format's first
	/// match, DIRECT_MATCH only an exact one, NO_QUALITY_LOSS no loss of depth, ANY whatever works
	/// (what the save options start with).
	/// </summary>
	public enum ImGearRasterConversionModes
	{
		DEFAULT = 0,
		DIRECT_MATCH = 1,
		NO_QUALITY_LOSS = 2,
		ANY = 3,

		Default = DEFAULT,
		RT_RASTER_CONVERSION_MAX_VALUE = ANY,
	}
}
