namespace ImageGear.Core
{
	internal enum ImGearLicenseFeature
	{
		/// <summary>
		/// NONE is int.MinValue so that it can never collide with ALL (0) or any real feature
		/// index.
		/// </summary>
		NONE = int.MinValue,
		ALL = 0,
		/// <summary>
		/// Values after ALL count up from 1, so inserting a member shifts every later value.
		/// </summary>
		CORE,
		ABIC,
		ART,
		BARCODE_3_OF_9,
		BARCODE_1D,
		BARCODE_2D,
		AUTOCAD,
		HPGL,
		DGN,
		CGM,
		IMAGE_CLEAN,
		FLASHPIX,
		JPEG2K,
		LZW,
		MED,
		MULTIMEDIA,
		OCR,
		PDF,
		SCAN,
		LURA_W_READ,
		LURA_W_WRITE,
		LURA_D_READ,
		LURA_D_WRITE,
		JBIG2,
		FORMATS,
		PROCESSING,
		DISPLAY,
		TWAIN,
		REC_OCR,
		REC_ICR,
		REC_OMR,
		REC_BAR_BASIC,
		REC_BAR_ADV,
		ISIS,
		ADV_DATA_SERVICES,
		PROCESSING_ADV,
		SVG,
		FREQIP_FFTW,
		HDPHOTO,
		MEDC,
		DWF,
		U3D,
		XPS,
		EFFECTS,
		FORMATS_ADV,
		FORMATS_CCITT,
		FORMATS_METADATA_DICOM,
		FORMATS_JPEG,
		FORMATS_META_EXIF,
		FORMATS_META_IPTC,
		FORMATS_META_XMP,
		FORMATS_PNGIF,
		FORMATS_PSD,
		FORMATS_RAW,
		FORMATS_TIFF,
		FORMATS_WINDOWS,
		METADATA_DICTIONARY,
		ASP_NET,
		FORMATS_COMMON,
		FORMATS_VECTOR,
		FORMATS_METADATA,
		ASP_NET_ART,
		REC_PLUS,
		REC_OCR_ASIAN,
		REC_PDF_XPS,
		BARCODE_1D2D,
		BARCODE_UNLIMITED_SPEED,
		FORMATS_OFFICE,
		// the name the simplified metadata checks its licence by
		SimplifiedMetadata = FORMATS_METADATA,
		// the names the vector and CAD formats (028) check their licences by
		Vector = FORMATS_VECTOR,
		RT_3D_U3D = U3D,
		PDF_READ = PDF,
		// the name the effects check their licence by
		ImGearProcessing = PROCESSING,
		// the name the JPEG 2000 formats check their licence by
		JPEG_2000_FORMAT = JPEG2K,
		// the names the OCR library (050) checks its licences by
		OcrEnabled = REC_OCR,
		FormattedOutputEnabled = REC_PDF_XPS,
		AsianOcrEnabled = REC_OCR_ASIAN,
		// the names the web service (034) checks its licences by: PDF loading, annotations, vector annotations
		IMG_FEATURE_ADVANCED_LOAD_PDF = PDF,
		IMG_FEATURE_ANN_ANNO = ART,
		IMG_FEATURE_ANN_ANNVECT = ART
	}
}
