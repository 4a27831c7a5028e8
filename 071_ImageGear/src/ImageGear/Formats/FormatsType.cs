/*
 * Numbers the metadata trees and their tags. ImGearMetadataFormats gives each file format or
 * metadata tree a number. Each ...TagIDs enum opens with a FORMAT member holding its tree's
 * number, followed by the tag numbers inside that tree, and ImGearNativeDataTypes numbers the
 * value types a tag can hold. A FORMAT written as (int)ImGearMetadataFormats.X follows that
 * member, while a literal FORMAT only matches by having the same number. Many members are declared
 * as another member, so several names share one value. Enum.Parse accepts every such name, but
 * ToString returns one of them without saying which, and a switch cannot hold two case labels of
 * one value.
 */
using System;

namespace ImageGear.Formats
{
	/// <summary>
	/// Apart from the members declared as aliases, every number here is distinct, so a new entry
	/// needs an unused number or must be declared as an existing member. Pixel formats sit at 111
	/// and below, metadata trees from 1100 upward, and the trees with no file format behind them at
	/// 2000 and above.
	/// </summary>
	[Serializable]
	public enum ImGearMetadataFormats
	{
		/// <summary>
		/// Zero is default(ImGearMetadataFormats), so an unset field reads as UNKNOWN, and None and
		/// NOT_RECOGNIZED compare equal to it.
		/// </summary>
		UNKNOWN = 0,
		// INPUT FORMATS
		// pixel and similar formats
		BMP = 1,
		CLP = 3,
		GIF = 5,
		/// <summary>
		/// ImGearJPEGTagIDs.FORMAT takes this value by qualified name, so renumbering JPG moves
		/// that tree's FORMAT with it.
		/// </summary>
		JPG = 46,
		// JPEG 2000, numbered as ImGearFormats (the JP2 and JPX tag ids' FORMAT); JPEG2K is the name 059 uses
		JP2 = 45,
		JPX = 47,
		JPEG2K = JP2,
		None = UNKNOWN,
		PDF = 13,
		PNG = 14,
		PS = 15,
		TIF = 20,
		ICO = 26,
		// the pixel formats the XMP codec also names, numbered as ImGearFormats
		PCX = 12,
		WMF = 30,
		PSD = 48,
		SVG = 49,
		WEBP = 51,
		// the spellings the IPTC and TIFF writers use for the same values
		PHOTOSHOP3 = PSD,
		// the memory (native) format, which holds a TIFF tree under its FORMAT tag
		NATIVE = 7,
		NATIVE_TIF = NATIVE,
		// metadata formats
		// EXIF/DCF format
		EXIF = 1100,
		EXIF_GPS = 1101,
		EXIF_InterOp = 1102,
		EXIF_FPXR = 1103,
		EXIF_MakerNote = 1104,
		// IPTC/NAA format
		IPTC_Record = 1107,
		IPTC_EnvDataset = 1108,
		IPTC_AppDataset = 1109,
		IPTC_PhotoDataset = 1110,
		IPTC_PreObjDataset = 1111,
		IPTC_ObjDataset = 1112,
		IPTC_PostObjDataset = 1113,
		IPTC = 1119,
		// PhotoShop format
		PhotoshopResourceGeneric = 1120,
		PhotoshopResources = 1121,
		ResolutionInfo = 1122,
		ThumbnailInfo = 1123,
		DisplayInfo = 1124,
		PhotoshopVersionInfo = 1125,
		PhotoshopLayerInfo = 1126,
		PhotoshopLayerMaskInfo = 1127,
		PhotoshopAdditionalLayerInfo = 1128,

		Rectangle = 1150,

		/// <summary>
		/// The five maker-note kinds take 1200 to 1204 and the Olympus sub-IFDs 1205 to 1211. Each
		/// sub-IFD has its own TagIDs enum whose FORMAT is cast from the member here.
		/// </summary>
		EXIF_MakerNote_Olympus = 1200,
		EXIF_MakerNote_Pentax = 1201,
		EXIF_MakerNote_NikonType1 = 1202,
		EXIF_MakerNote_NikonType2 = 1203,
		EXIF_MakerNote_Fuji = 1204,

		MakerNote_Olympus_HardwareIFD = 1205,
		MakerNote_Olympus_CameraModeIFD = 1206,
		MakerNote_Olympus_ApplicationModeIFD = 1207,
		MakerNote_Olympus_ApplicationModeIFD2 = 1208,
		MakerNote_Olympus_ImageProcessorIFD = 1209,
		MakerNote_Olympus_DebugIFD = 1210,
		MakerNote_Olympus_CSerieSettings = 1211,
		// Canon RAW image file
		CIFF = 1301,
		CIFFCanonCameraSettings = 1302,
		CIFFFocalLength = 1303,
		CIFFShotInfo = 1304,
		CIFFAFInfo = 1305,
		CIFFImageInfo = 1306,
		// common
		Common = 2000,
		// XMP
		XMP = 3000,
		// RAW formats
		RAWFileFormat = 6000,
		Office = 6001,
		// Other names the metadata classes use for the formats above.
		JPEG = JPG,
		TIFF = TIF,
		EXIFFILE = EXIF,
		EXIF_FormatName = EXIF,
		EXIF_GPSIFD = EXIF_GPS,
		EXIF_InteropIFD = EXIF_InterOp,
		ImGearFormatIPTC = IPTC_Record,
		ImGearFormatIPTCSimplified = IPTC,
		ImGearFormatIPTCEnvelopeData = IPTC_EnvDataset,
		ImGearFormatIPTCPhotoData = IPTC_PhotoDataset,
		ImGearFormatIPTCPreObjectData = IPTC_PreObjDataset,
		IPTC_PreObjectDataset = IPTC_PreObjDataset,
		ImGearFormatIPTCObjectData = IPTC_ObjDataset,
		// the spellings the PDF library (054) uses: its metadata trees and leaves, the detected formats
		// (the converted PostScript format is named XFA/Xdp there) and the unrecognized stream
		Pdf = PDF,
		Pdf2 = PDF,
		Image = PDF,
		ImgTPDF = PDF,
		ImgTPS = PS,
		XFA = PS,
		Xdp = PS,
		Xmp = XMP,
		NOT_RECOGNIZED = UNKNOWN,
		// DICOM, numbered as ImGearFormats; the other names are the spellings the DICOM codec (008) uses
		DICOM = 39,
		ImGearFormatDICOM = DICOM,
		ImGearMetaDataFormatDICOM = DICOM,
		ImGearMetadataDICOM = DICOM,
		ImGeareMFDicom3 = DICOM,
		// the advanced formats' (020) trees, numbered as ImGearFormats: the ones the core numbers,
		// then the ones only 020 reads; Generic (IGCore) is a tree whose tag is the file format
		Cal = 2,
		MSP = 9,
		PBM = 10,
		XPM = 25,
		GEM = 36,
		XGdataformatIFF = 37,
		XWD = 100,
		SGIF = 102,
		ImGearSunRAS = 103,
		SUN3C = 105,
		SCI_CT = 106,
		MAT = 107,
		Cgp = 108,
		INTERPRESS = 109,
		IMG_META_PICT = 110,
		RASTER_LINE = 111,
		Generic = 2001,
		IGCore = Generic,
		// the camera RAW formats' (069) name for the RAW image metadata (ImGearDCRAWTagIDs.FORMAT)
		VPG = 1300,
		// the HD Photo (JPEG XR) format's metadata (003), numbered as its file format (ImGearFormats.WMP)
		WMP = 50,
		// the Dublin Core document properties of XPS packages (003), in a free slot
		Dublin = 3001,

	};
	/// <summary>
	/// Only FORMAT has an explicit value; each later member is one more than the previous one. That
	/// gives PAGE_METADATA 27, DOCUMENT_METADATA 28, TYPE 29 and COUNT 30, and inserting a member
	/// shifts every one after it.
	/// </summary>
	[Serializable]
	public enum ImGearICOTagIDs
	{
		FORMAT = (int)ImGearMetadataFormats.ICO,
		PAGE_METADATA,
		DOCUMENT_METADATA,
		TYPE,
		COUNT,
	};
	[Serializable]
	public enum ImGearJPEGTagIDs
	{
		/// <summary>
		/// The qualified name is needed: inside this enum a bare JPG names the marker member
		/// 0xFFC8, not the format number 46.
		/// </summary>
		FORMAT = (int)ImGearMetadataFormats.JPG,
		/// <summary>
		/// The marker members carry the two-byte JPEG marker codes 0xFF01 to 0xFFFE. FORMAT (46)
		/// and the field tags from 300 up all stay below that range, so no marker shares a value
		/// with them.
		/// </summary>
		SOI = 0xFFD8,
		EOI = 0xFFD9,
		SOF0 = 0xFFC0,
		SOF1 = 0xFFC1,
		SOF2 = 0xFFC2,
		SOF3 = 0xFFC3,
		SOF5 = 0xFFC5,
		SOF6 = 0xFFC6,
		SOF7 = 0xFFC7,
		SOF9 = 0xFFC9,
		SOF10 = 0xFFCA,
		SOF11 = 0xFFCB,
		SOF13 = 0xFFCD,
		SOF14 = 0xFFCE,
		SOF15 = 0xFFCF,
		DQT = 0xFFDB,
		DHT = 0xFFC4,
		SOS = 0xFFDA,
		DRI = 0xFFDD,
		JFIF = 0xFFE0,
		APP1 = 0xFFE1, //APP1 is EXIF Info
		APP2 = 0xFFE2,
		APP3 = 0xFFE3,
		APP4 = 0xFFE4,
		APP5 = 0xFFE5,
		APP6 = 0xFFE6,
		APP7 = 0xFFE7,
		APP8 = 0xFFE8,
		APP9 = 0xFFE9,
		APP10 = 0xFFEA,
		APP11 = 0xFFEB,
		APP12 = 0xFFEC,
		APP13 = 0xFFED,
		APP14 = 0xFFEE,
		APP15 = 0xFFEF,
		COM = 0xFFFE,
		DAC = 0xFFCC,
		DHP = 0xFFDE,
		DNL = 0xFFDC,
		EXP = 0xFFDF,
		JPG = 0xFFC8,
		RST0 = 0xFFD0,
		RST1 = 0xFFD1,
		RST2 = 0xFFD2,
		RST3 = 0xFFD3,
		RST4 = 0xFFD4,
		RST5 = 0xFFD5,
		RST6 = 0xFFD6,
		RST7 = 0xFFD7,
		TEM = 0xFF01,
		/// <summary>
		/// The tags for fields inside segments are grouped in blocks of ten by the segment they
		/// come from: frame header, quantisation table, Huffman table, scan header, restart
		/// interval, comment, JFIF header, then binary, EXIF, Photoshop, ICC and XMP data.
		/// </summary>
		FRAME_PRECISION = 300,
		FRAME_LINES = 301,
		FRAME_SAMPLES_PER_LINE = 302,
		FRAME_NUMBER_OF_COMPONENTS = 303,
		FRAME_COMPONENT_SPEC = 304,
		FRAME_COMPONENT_ID = 305,
		FRAME_COMPONENT_HV_SAMPLING = 306,
		FRAME_COMPONENT_QUANT_SELECTOR = 307,
		QUANT_TABLE = 310,
		QUANT_TABLE_DESCRIPTOR = 311,
		QUANT_TABLE_ELEMENTS = 312,
		HUFFMAN_TABLE = 320,
		HUFFMAN_TABLE_DESCRIPTOR = 321,
		HUFFMAN_TABLE_LENGTHS = 322,
		HUFFMAN_TABLE_VALUES = 323,
		SCAN_COMPONENT_NUMBER = 330,
		SCAN_COMPONENT = 331,
		SCAN_SELECTOR = 332,
		SCAN_DC_AC = 333,
		SCAN_SP_START = 334,
		SCAN_SP_END = 335,
		SCAN_AH_AL = 336,
		RESTART_INTERVAL = 340,
		COMMENT = 350,

		JFIF_ID = 360,
		JFIF_VERSION = 361,
		JFIF_UNITS = 362,
		JFIF_X_RES = 363,
		JFIF_Y_RES = 364,
		JFIF_THUMB_WIDTH =365,
		JFIF_THUMB_HEIGHT=366,



		BINARY_DATA = 370,
		EXIF_ID = 380,

		PHOTOSHOP_ID = 390,
		PHOTOSHOP_RESOURCES = 391,
		IDENTIFIER = 392,

		ICCPROFILEDATA = 393,
		CHUNKNUMBER = 394,
		/// <summary>
		/// Inside this enum XMP means this member (395), not ImGearMetadataFormats.XMP (3000).
		/// </summary>
		XMP = 395,

		XMP_IDENTIFIER = 396,
		
	};
	[Serializable]
	public enum ImGearPCDTagIDs
	{
		/// <summary>
		/// The literal 11 is held by no member of ImGearMetadataFormats. The tags run without a gap
		/// from 4000 to 4026.
		/// </summary>
		FORMAT = 11,

		IPICA_RESERVED = 4000,
		IPICA_IMAGE_PACK_PARAMS = 4001,
		IPICA_BASE4_STOP_OFFSET = 4002,
		IPICA_BASE16_STOP_OFFSET = 4003,
		IPICA_IPE_STOP_OFFSET = 4004,
		IPICA_IP_INTERLEAVE_RATIO = 4005,

		IPI_SIGNATURE = 4006,
		IPI_VERSION_NUMBER = 4007,
		IPI_SOFTWARE_RELEASE = 4008,
		IPI_IMAGE_MAG_DESCRIPTION = 4009,
		IPI_IMAGE_SCAN_TIME = 4010,
		IPI_LAST_MODIFICATION_DATE = 4011,
		IPI_MED_ORIGINAL_RECORDING = 4012,
		IPI_TYPE_ORIGINAL_RECORDING = 4013,
		IPI_SCANNER_VENDOR = 4014,
		IPI_SCANNER_PRODUCT = 4015,
		IPI_SCANNER_FIRMWARE_LEVEL = 4016,
		IPI_SCANNER_FIRMWARE_DATE = 4017,
		IPI_SCANNER_SERIAL_NUMBER = 4018,
		IPI_SCANNER_PIXEL_SIZE = 4019,
		IPI_EQUIPMENT_MANUFACTURER = 4020,
		IPI_PHOTONAME_CHAR_SET = 4021,
		IPI_PHOTONAME_ESC_SEQ = 4022,
		IPI_PHOTONAME = 4023,
		IPI_SBA_DATA = 4024,
		IPI_COPYRIGHT_STATUS = 4025,
		IPI_COPYRIGHT_FILENAME = 4026,
	};
	[Serializable]
	public enum ImGearPCXTagIDs
	{
		/// <summary>
		/// The literal 12 equals ImGearMetadataFormats.PCX, and the header tags run from 400 to 417
		/// without a gap.
		/// </summary>
		FORMAT = 12,
		MANUFACTURER = 400,
		VERSION_INFO = 401,
		ENCODE = 402,
		BIT_PER_PLANE = 403,
		X1 = 404,
		Y1 = 405,
		X2 = 406,
		Y2 = 407,
		H_RES = 408,
		V_RES = 409,
		PALETTE_TABLE = 410,
		VIDEO_MODE = 411,
		NUM_OF_PLANES = 412,
		BYTES_PER_LINE = 413,
		PALETTE_INFO = 414,
		SCANNER_H_RES = 415,
		SCANNER_V_RES = 416,
		EXTRA = 417,
	};
	[Serializable]
	public enum ImGearPBMTagIDs
	{
		/// <summary>
		/// The literal 10 equals ImGearMetadataFormats.PBM. Because the tags number from zero, TYPE
		/// is default(ImGearPBMTagIDs).
		/// </summary>
		FORMAT = 10,

		TYPE = 0,
		WIDTH = 1,
		HEIGHT = 2,
		MAXCOLOR = 3,
		BITCOUNT = 4,
		COMMENTS = 5
	};
	[Serializable]
	public enum ImGearPDFTagIDs
	{
		/// <summary>
		/// Cast from ImGearMetadataFormats.PDF, so this is 13 and equals Pdf, Pdf2, Image and
		/// ImgTPDF as well.
		/// </summary>
		FORMAT = (int)ImGearMetadataFormats.PDF,
		XMP = 14,
	};
	/// <summary>PostScript metadata: the XMP tree (also called METADATA), numbered like the PDF one.</summary>
	[Serializable]
	public enum ImGearPSTagIDs
	{
		FORMAT = (int)ImGearMetadataFormats.PS,
		XMP = 14,
		METADATA = XMP,
	};
	[Serializable]
	public enum ImGearPHOTOSHOPTagIDs
	{
		/// <summary>
		/// The literal 1121 equals ImGearMetadataFormats.PhotoshopResources. The first five tags
		/// are numbered from zero, so HEADER is the default value; the rest start at 1005.
		/// </summary>
		FORMAT = 1121,

		HEADER = 0,
		RESOURCE = 1,
		RESOURCE_SIZE = 2,
		COMMENT = 3,
		SEGMENTDATA = 4,

	    ResolutionInfo = 1005,
		AlphaNames = 1006,
		DisplayInfo = 1007,
		Caption = 1008,
		IPTC = 1028,
		ThumbnailLegacy = 1033,
		Thumbnail = 1036,
		ICCProfile = 1039,
		UnicodeAlphaNames = 1045,
		TransparencyIndex = 1047,
		AlphaIdentifiers = 1053,
		VersionInfo = 1057,
		XMP         = 1060
	};
	// ImGearPNGCompLevel and ImGearPNGStrip stood here too: twins of the ones in 014's
	// ImageGear.Formats.cs, which the core builds.
	[Serializable]
	public enum ImGearIFFTagIDs
	{
		/// <summary>
		/// The literal 37 equals ImGearMetadataFormats.XGdataformatIFF. The fourteen tags run from
		/// 0 to 13, so WIDE is the default value.
		/// </summary>
		FORMAT = 37,

		WIDE = 0,
		HIGH = 1,
		XORG = 2,
		YORG = 3,
		PLANES = 4,
		MASK = 5,
		COMPRESSION = 6,
		TRAN_ASPT = 7,
		PAGE_W = 8,
		PAGE_H = 9,
		VIEW_MODE = 10,
		TRANSP_COLOR = 11,
		X_ASPECT = 12,
		Y_ASPECT = 13,
	}
	[Serializable]
	public enum ImGearNCRTagIDs
	{
		/// <summary>
		/// The literal 34 is held by no member of ImGearMetadataFormats. The tags run without a gap
		/// from 2001 to 2023.
		/// </summary>
		FORMAT = 34,
		DATA_FORMAT = 2001,
		OPTIONS = 2002,
		ENCRYPTION=2003,
		AUTHENTICATION=2004,
		AUTH_MAC=2005,
		DATA_SIZE=2006,
		REAL_BPP=2007,
		STORE_BPP=2008,
		REAL_WIDTH=2009,
		STORE_WIDTH=2010,
		REAL_HEIGHT=2011,
		STORE_HEIGHT=2012,
		ORIENT=2013,
		PMI=2014,
		DATA_ENDIAN=2015,
		FILL_ORDER=2016,
		GRANULARITY=2017,
		MIN_PIX_VALUE=2018,
		MAX_PIX_VALUE=2019,
		X_RES=2020,
		Y_RES=2021,
		RES_UNIT=2022,
		ERROR=2023,
	}
	[Serializable]
	public enum ImGearIPTCTags
	{
		/// <summary>
		/// The literal 7168 is held by no member of ImGearMetadataFormats and differs from
		/// ImGearMetadataFormats.IPTC (1119).
		/// </summary>
		IPTC_FORMAT = 7168,
		// the root tag of the simplified IPTC tree (ImGearIPTCMetadata)
		ImGearIPTCTagsAll = IPTC_FORMAT,
	};
	[Serializable]
	public enum ImGearIPTCRecord1EnvDatasetTags
	{
		/// <summary>
		/// The FORMAT is cast from the format enum and is 1108; the tags below it are IPTC dataset
		/// numbers within the record. Each name in the second block equals its counterpart, e.g.
		/// DateSent == DATE_SENT == 70.
		/// </summary>
		FORMAT = (int)ImGearMetadataFormats.IPTC_EnvDataset,
		MODEL_VERSION = 0,
		DESTINATION = 5,
		FILE_FORMAT = 20,
		FILE_FORMAT_VERSION = 22,
		SERVICE_IDENTIFIER = 30,
		ENVELOPE_NUMBER = 40,
		PRODUCT_ID = 50,
		ENVELOPE_PRIORITY = 60,
		DATE_SENT = 70,
		TIME_SENT = 80,
		CODED_CHARACTER_SET = 90,
		UNO = 100,
		ARM_IDENTIFIER = 120,
		ARM_VERSION = 122,
		// The names the metadata classes use for the tags above.
		ARMIdentifier = ARM_IDENTIFIER,
		ARMVersion = ARM_VERSION,
		CodedCharacterSet = CODED_CHARACTER_SET,
		DateSent = DATE_SENT,
		Destination = DESTINATION,
		EnvelopeNumber = ENVELOPE_NUMBER,
		EnvelopePriority = ENVELOPE_PRIORITY,
		FileFormat = FILE_FORMAT,
		FileFormatVersion = FILE_FORMAT_VERSION,
		ModelVersion = MODEL_VERSION,
		ProductID = PRODUCT_ID,
		ServiceIdentifier = SERVICE_IDENTIFIER,
		TimeSent = TIME_SENT,
	};
	[Serializable]
	public enum ImGearIPTCRecord2AppDatasetTags
	{
		FORMAT = (int)ImGearMetadataFormats.IPTC_AppDataset,
		/// <summary>
		/// RECORD_VERSION and its alias Record2Version are 0, the enum's default value.
		/// </summary>
		RECORD_VERSION = 0,
		OBJ_TYPE_REF = 3,
		OBJ_ATTRIBUTE_REF = 4,
		OBJ_NAME = 5,
		EDIT_STATUS = 7,
		EDITORIAL_UPDATE = 8,
		URGENCY = 10,
		SUBJECT_REFERENCE = 12,
		CATEGORY = 15,
		SUPPLEMENTAL_CATEGORY = 20,
		FIXTURE_IDENTIFIER = 22,
		KEYWORDS = 25,
		CONTENT_LOCATION_CODE = 26,
		CONTENT_LOCATION_NAME = 27,
		RELEASE_DATE = 30,
		RELEASE_TIME = 35,
		EXPIRATION_DATE = 37,
		EXPIRATION_TIME = 38,
		SPECIAL_INSTRUCTIONS = 40,
		ACTION_ADVISED = 42,
		REFERENCE_SERVICE = 45,
		REFERENCE_DATE = 47,
		REFERENCE_NUMBER = 50,
		DATE_CREATED = 55,
		TIME_CREATED = 60,
		DIGITAL_CREATION_DATE = 62,
		DIGITAL_CREATION_TIME = 63,
		ORIGINATING_PROGRAM = 65,
		PROGRAM_VERSION = 70,
		OBJECT_CYCLE = 75,
		BY_LINE = 80,
		BY_LINE_TITLE = 85,
		CITY = 90,
		SUBLOCATION = 92,
		PROVINCE_STATE = 95,
		COUNTRY_PRIMARY_LOC_CODE = 100,
		COUNTRY_PRIMARY_LOC_NAME = 101,
		ORIGINAL_TRANSM_REF = 103,
		HEADLINE = 105,
		CREDIT = 110,
		SOURCE = 115,
		COPYRIGHT_NOTICE = 116,
		CONTACT = 118,
		CAPTION_ABSTRACT = 120,
		WRITER_EDITOR = 122,
		RASTERIZED_CAPTION = 125,
		IMAGE_TYPE = 130,
		IMAGE_ORIENTATION = 131,
		LANGUAGE_IDENTIFIER = 135,
		AUDIO_TYPE = 150,
		AUDIO_SAMPLING_RATE = 151,
		AUDIO_SAMPLING_RESOLUTION = 152,
		AUDIO_DURATION = 153,
		AUDIO_OUTCUE = 154,
		OBJ_DATA_PREV_FILE_FORMAT = 200,
		OBJ_DATA_PREV_FILE_FORMAT_VER = 201,
		OBJ_DATA_PREV_DATA = 202,
		// The names the metadata classes use for the tags above.
		ObjectDataPreviewData = OBJ_DATA_PREV_DATA,
		ObjectDataPreviewFileFormat = OBJ_DATA_PREV_FILE_FORMAT,
		ObjectDataPreviewFileFormatVersion = OBJ_DATA_PREV_FILE_FORMAT_VER,
		ActionAdvised = ACTION_ADVISED,
		AudioDuration = AUDIO_DURATION,
		AudioOutcue = AUDIO_OUTCUE,
		AudioSamplingRate = AUDIO_SAMPLING_RATE,
		AudioSamplingResolution = AUDIO_SAMPLING_RESOLUTION,
		AudioType = AUDIO_TYPE,
		ByLine = BY_LINE,
		ByLineTitle = BY_LINE_TITLE,
		Caption__Abstract = CAPTION_ABSTRACT,
		Category = CATEGORY,
		City = CITY,
		Contact = CONTACT,
		ContentLocationCode = CONTENT_LOCATION_CODE,
		ContentLocationName = CONTENT_LOCATION_NAME,
		CopyrightNotice = COPYRIGHT_NOTICE,
		CountryPrimaryLocationCode = COUNTRY_PRIMARY_LOC_CODE,
		CountryPrimaryLocationName = COUNTRY_PRIMARY_LOC_NAME,
		Credit = CREDIT,
		DateCreated = DATE_CREATED,
		DigitalCreationDate = DIGITAL_CREATION_DATE,
		DigitalCreationTime = DIGITAL_CREATION_TIME,
		EditStatus = EDIT_STATUS,
		EditorialUpdate = EDITORIAL_UPDATE,
		ExpirationDate = EXPIRATION_DATE,
		ExpirationTime = EXPIRATION_TIME,
		FixtureIdentifier = FIXTURE_IDENTIFIER,
		Headline = HEADLINE,
		ImageOrientation = IMAGE_ORIENTATION,
		ImageType = IMAGE_TYPE,
		Keywords = KEYWORDS,
		LanguageIdentifier = LANGUAGE_IDENTIFIER,
		ObjectAttributeReference = OBJ_ATTRIBUTE_REF,
		ObjectCycle = OBJECT_CYCLE,
		ObjectName = OBJ_NAME,
		ObjectTypeReference = OBJ_TYPE_REF,
		OriginalTransmissionReference = ORIGINAL_TRANSM_REF,
		OriginatingProgram = ORIGINATING_PROGRAM,
		ProgramVersion = PROGRAM_VERSION,
		ProvinceState = PROVINCE_STATE,
		RasterizedCaption = RASTERIZED_CAPTION,
		Record2Version = RECORD_VERSION,
		ReferenceDate = REFERENCE_DATE,
		ReferenceNumber = REFERENCE_NUMBER,
		ReferenceService = REFERENCE_SERVICE,
		ReleaseDate = RELEASE_DATE,
		ReleaseTime = RELEASE_TIME,
		Source = SOURCE,
		SpecialInstructions = SPECIAL_INSTRUCTIONS,
		SubjectReference = SUBJECT_REFERENCE,
		Sublocation = SUBLOCATION,
		SupplementalCategory = SUPPLEMENTAL_CATEGORY,
		TimeCreated = TIME_CREATED,
		Urgency = URGENCY,
		Writer__Editor = WRITER_EDITOR,
	};
	[Serializable]
	public enum ImGearIPTCRecord3PhotoDatasetTags
	{
		/// <summary>
		/// Record 3 follows the same scheme: FORMAT from the format enum (1110), dataset numbers,
		/// then aliases. RECORD_VERSION (Record3Version) is 0 and NUMBER_OF_LINE is also reachable
		/// as NumberOfLines.
		/// </summary>
		FORMAT = (int)ImGearMetadataFormats.IPTC_PhotoDataset,
		RECORD_VERSION = 0,
		PICTURE_NUMBER = 10,
		PIXELS_PER_LINE = 20,
		NUMBER_OF_LINE = 30,
		PIXEL_SIZE_SCAN_DIR = 40,
		PIXEL_SIZE_PERP_DIR = 50,
		SUPPLEMENT_TYPE = 55,
		COLOUR_REPRESENTATION = 60,
		INTERCHANGE_COLOUR_SPACE = 64,
		COLOUR_SEQUENCE = 65,
		ICC_INPUT_COLOUR_PROFILE = 66,
		COLOUR_MATRIX_TABLE = 70,
		LOOKUP_TABLE = 80,
		NUMBER_OF_INDEX_ENTRIES = 84,
		COLOUR_PALETTE = 85,
		NUMBER_OF_BITS_PER_SAMPLE = 86,
		SAMPLING_STRUCTURE = 90,
		SCANNING_DIRECTION = 100,
		IMAGE_ROTATION = 102,
		DATA_COMPRESSION_METHOD = 110,
		QUANTISATION_METHOD = 120,
		END_POINTS = 125,
		EXCURSION_TOLERANCE = 130,
		BITS_PER_COMPONENT = 135,
		MAXIMUM_DENSITY_RANGE = 140,
		GAMMA_COMPENSATED_VALUE = 145,
		// The names the metadata classes use for the tags above.
		BitsPerComponent = BITS_PER_COMPONENT,
		ColourCalibrationMatrixTable = COLOUR_MATRIX_TABLE,
		ColourPalette = COLOUR_PALETTE,
		ColourRepresentation = COLOUR_REPRESENTATION,
		ColourSequence = COLOUR_SEQUENCE,
		DataCompressionMethod = DATA_COMPRESSION_METHOD,
		EndPoints = END_POINTS,
		ExcursionTolerance = EXCURSION_TOLERANCE,
		GammaCompensatedValue = GAMMA_COMPENSATED_VALUE,
		ICCInputColourProfile = ICC_INPUT_COLOUR_PROFILE,
		ImageRotation = IMAGE_ROTATION,
		InterchangeColourSpace = INTERCHANGE_COLOUR_SPACE,
		LookupTable = LOOKUP_TABLE,
		MaximumDensityRange = MAXIMUM_DENSITY_RANGE,
		NumberOfBitsPerSample = NUMBER_OF_BITS_PER_SAMPLE,
		NumberOfIndexEntries = NUMBER_OF_INDEX_ENTRIES,
		NumberOfLines = NUMBER_OF_LINE,
		PictureNumber = PICTURE_NUMBER,
		PixelSizeInScanningDirection = PIXEL_SIZE_SCAN_DIR,
		PixelSizePerpendicularToScanningDirection = PIXEL_SIZE_PERP_DIR,
		PixelsPerLine = PIXELS_PER_LINE,
		QuantisationMethod = QUANTISATION_METHOD,
		Record3Version = RECORD_VERSION,
		SamplingStructure = SAMPLING_STRUCTURE,
		ScanningDirection = SCANNING_DIRECTION,
		SupplementType = SUPPLEMENT_TYPE,
	};
	[Serializable]
	public enum ImGearIPTCRecord7PreObjDatasetTags
	{
		FORMAT = (int)ImGearMetadataFormats.IPTC_PreObjDataset,
		SIZE_MODE = 10,
		MAX_SUBFILE_SIZE = 20,
		OBJ_DATA_SIZE_ANN = 90,
		MAX_OBJ_DATA_SIZE = 95,
		// The names the metadata classes use for the tags above.
		MaxSubfileSize = MAX_SUBFILE_SIZE,
		MaximumObjectDataSize = MAX_OBJ_DATA_SIZE,
		ObjectDataSizeAnnounced = OBJ_DATA_SIZE_ANN,
		SizeMode = SIZE_MODE,
	};
	[Serializable]
	public enum ImGearIPTCRecord8ObjDatasetTags
	{
		/// <summary>
		/// Only one tag, with no alias.
		/// </summary>
		FORMAT = (int)ImGearMetadataFormats.IPTC_ObjDataset,
		SUBFILE = 10,
	};
	[Serializable]
	public enum ImGearIPTCRecord9PostObjDatasetTags
	{
		FORMAT = (int)ImGearMetadataFormats.IPTC_PostObjDataset,
		CONFIRMED_OBJ_DATA_SIZE = 10,
		// The names the metadata classes use for the tags above.
		ConfirmedObjectDataSize = CONFIRMED_OBJ_DATA_SIZE,
	};
	[Serializable]
	public enum ImGearIPTCRecordTags
	{
		/// <summary>
		/// The record numbers 1, 2, 3, 7, 8 and 9 match the numbers in the names of the Record
		/// enums above; no member holds 4 to 6.
		/// </summary>
		FORMAT = (int)ImGearMetadataFormats.IPTC_Record,
		ENVELOPE_RECORD = 0x001,
		APPLICATION_RECORD = 0x002,
		DIG_NEWS_PHOTO_PAR_RECORD = 0x003,
		PREOBJ_DESC_RECORD = 0x007,
		OBJECT_RECORD = 0x008,
		POSTOBJ_DESC_RECORD = 0x009,
		UNDEFINED = 0x3E7
	};
	[Serializable]
	public enum ImGearIPTCAppObjAttrTags
	{
		/// <summary>
		/// No FORMAT member here, and the values start at 1. default(ImGearIPTCAppObjAttrTags) is
		/// 0, which has no name, so its ToString is "0".
		/// </summary>
		CURRENT = 1,
		ANALYSIS = 2,
		ARCHIVE_MATERIAL = 3,
		BACKGROUND = 4,
		FEATURE = 5,
		FORECAST = 6,
		HISTORY = 7,
		OBITUARY = 8,
		OPINION = 9,
		POLLS_SURVEYS = 10,
		PROFILE = 11,
		RES_LISTINGS_TABLES = 12,
		SIDE_BAR_SUPPORTING_INFO = 13,
		SUMMARY = 14,
		TRANSCRIPT_VERBATIM = 15
	};
	[Serializable]
	public enum ImGearIPTCAppObjTypeTags
	{
		/// <summary>
		/// As above, numbering starts at 1 and 0 has no name.
		/// </summary>
		NEWS = 1,
		DATA = 2,
		ADVISORY = 3
	};
	[Serializable]
	public enum ImGearIMGTagIDs
	{
		FORMAT = 42,
	};
	[Serializable]
	public enum ImGearJP2FileFormatTagIDs
	{
		/// <summary>
		/// These two enums hold only a FORMAT, in the 5000 and 4000 ranges rather than a format
		/// slot.
		/// </summary>
		FORMAT = 5000,
	};
	[Serializable]
	public enum ImGearJP2CodestreamTagIDs
	{
		FORMAT = 4000,

	};
	[Serializable]
	public enum ImGearMJ2TagIDs
	{
		/// <summary>
		/// The literal 28 is held by no member of ImGearMetadataFormats. Every tag here has the
		/// same name and number as in ImGearJP2TagIDs.
		/// </summary>
		FORMAT = 28,
		ALPHA_CHANNELS = 1001,
		COMPRESSION = 1002,
		IPR = 1003,
		TYPE = 1005,
		XML = 1006,
		ALPHA_MAPPING = 4,
		ALPHA_1 = 7,
		ALPHA_2 = 8,
		ALPHA_3 = 9,
	};
	[Serializable]
	public enum ImGearJP2TagIDs
	{
		/// <summary>
		/// The literal 45 equals ImGearMetadataFormats.JP2.
		/// </summary>
		FORMAT = 45,
		ALPHA_CHANNELS = 1001,
		COMPRESSION = 1002,
		IPR = 1003,
		TYPE = 1005,
		XML = 1006,
		ALPHA_MAPPING = 4,
		ALPHA_1 = 7,
		ALPHA_2 = 8,
		ALPHA_3 = 9,
		COMMENT = 20,
		RESOLUTION = 21,
		DISPLAY_RESOLUTION_X = 24,
		CAPTURE_RESOLUTION_X = 25,
		DISPLAY_RESOLUTION_Y = 26,
		CAPTURE_RESOLUTION_Y = 27,
		UUID = 28,
		UUID_ID = 29,
		UUID_DATA = 30,
		XMP = 31,
		// Names 059's JPEG 2000 code uses: the managed numbers its native tags map to (ToManagedTag)
		// and the numbers of the values it fills from them (Id1001, Id1002, Name1003, Id1005, Text1006)
		None = 0,
		/// <summary>
		/// JP2Signature is declared through FORMAT, so it stays 45 if FORMAT changes. The lines
		/// below give 1001, 1002, 1003, 1005 and 1006 two or three names each; XTSIZ, JP2Colourspec
		/// and COMPRESSION are all 1002.
		/// </summary>
		JP2Signature = FORMAT,
		JP2Colourspec = COMPRESSION,
		JP2ImageHeader = IPR,
		/// <summary>
		/// 5 is free among this enum's values, so JP2ImageResolution shares its number with no
		/// other name.
		/// </summary>
		JP2ImageResolution = 5,
		JP2XML = XML,
		RSIZ = ALPHA_CHANNELS,
		XTSIZ = COMPRESSION,
		TILE_OFFSET = IPR,
		CSTY = TYPE,
		TILE_LAYOUT = XML
	};

	[Serializable]
	public enum ImGearJPXTagIDs
	{
		/// <summary>
		/// The literal 47 equals ImGearMetadataFormats.JPX. Unlike ImGearJP2TagIDs, this enum has
		/// no ALPHA_CHANNELS but adds CHROMA and ALPHA_4.
		/// </summary>
		FORMAT = 47,
		COMPRESSION = 1002,
		IPR = 1003,
		/// <summary>
		/// TYPE still holds 1005 and compares equal to it; each use only draws an obsolete warning.
		/// </summary>
		[Obsolete("Tag identifier is not used.")]
		TYPE = 1005,
		XML = 1006,
		CHROMA = 1007,
		ALPHA_MAPPING = 4,
		ALPHA_1 = 7,
		ALPHA_2 = 8,
		ALPHA_3 = 9,
		ALPHA_4 = 10,
		COMMENT = 20,
		RESOLUTION = 21,
		DISPLAY_RESOLUTION_X = 24,
		CAPTURE_RESOLUTION_X = 25,
		DISPLAY_RESOLUTION_Y = 26,
		CAPTURE_RESOLUTION_Y = 27,
		UUID = 28,
		UUID_ID = 29,
		UUID_DATA = 30,
		XMP = 31,
		// the tags 059's JPEG 2000 codec maps by their native box numbers (2, 3, 6; the free
		// numbers 22 and 23 for the Java labels), distinct because they stand beside XML and UUID
		// as case labels; None for a native tag with no name
		None = 0,
		JP2Signature = 2,
		JP2ImageHeader = 3,
		JP2Colourspec = 6,
		JAVA_CLASS = 22,
		JAVA_TEXT = 23,
	};
	[Serializable]
	public enum ImGearNativeDataTypes
	{
		/// <summary>
		/// Only UNKNOWN, GUID, STREAM and Char have explicit values; the rest count up by one, INT8
		/// 1 through VARIABLE_UINT 16. A member inserted above VARIABLE_UINT would push it to 17
		/// and make it equal to GUID.
		/// </summary>
		UNKNOWN = 0,
		INT8,
		UINT8,
		INT16,
		UINT16,
		INT32,
		UINT32,
		BOOL,
		STRING,
		RATIONAL_INT32,
		RATIONAL_UINT32,
		FLOAT,
		DOUBLE,
		RAW_DATA,
		INT64,
		UINT64,
		VARIABLE_UINT,
		// 059's JPEG 2000 metadata: a 16-byte identifier and a byte stream (new types, at the end)
		GUID = 17,
		STREAM = 18,
		// Names 059's JPEG 2000 metadata reader uses (bytes, ints, text, floats, raw data; none)
		None = UNKNOWN,
		UI8 = UINT8,
		T6X = INT32,
		T3U = STRING,
		T4D = FLOAT,
		T4R = RAW_DATA,
		// the PDF library's (054) spellings
		String = STRING,
		IMG_NDT_STRING = STRING,
		// the advanced formats' (020) spellings
		BYTE = UINT8,
		Byte = UINT8,
		ImGByte = UINT8,
		Raw8 = UINT8,
		UINT8_ARRAY = UINT8,
		XGdatatypeCharacter = INT8,
		SHORT = INT16,
		IMG_TYPE_I2 = INT16,
		INT16ARRAY = INT16,
		WORD = UINT16,
		Word = UINT16,
		ushort_t = UINT16,
		Raw16 = UINT16,
		INT = INT32,
		Int32 = INT32,
		LONG = INT32,
		LONGPTR = INT32,
		IMG_INT4 = INT32,
		IMG_TYPE_I4 = INT32,
		IDreal4 = INT32,
		DWORD = UINT32,
		UINT = UINT32,
		UInt = UINT32,
		uint_t = UINT32,
		ImGUnsignedInt = UINT32,
		Double = DOUBLE,
		ASCII = STRING,
		DString = STRING,
		XGdatatypeRGB = RAW_DATA,
		// the DICOM viewer's (013) metadata editor's spellings; it tells a signed byte (INT8) and a
		// character apart, so the character is a new type at the end
		SByte = INT8,
		UShort = UINT16,
		ULong = UINT32,
		Boolean = BOOL,
		Float = FLOAT,
		/// <summary>
		/// Char is 19, one past STREAM, so the next new type needs 20.
		/// </summary>
		Char = 19,
	}
	[Serializable]
	public enum ImGearIMTTagIDs
	{
		/// <summary>
		/// The literal 31 is held by no member of ImGearMetadataFormats; the tags run from 1000 to
		/// 1007.
		/// </summary>
		FORMAT = 31,
		TYPE = 1000,
		FMT = 1001,
		HEIGHT = 1002,
		WIDTH = 1003,
		RESOLUTION = 1004,
		BITSWAP = 1005,
		SWAB = 1006,
		INVERT = 1007
	}
	[Serializable]
	public enum ImGearICATagIDs
	{
		/// <summary>
		/// The literal 6 is held by no member of ImGearMetadataFormats; the tags run from 1001 to
		/// 1009.
		/// </summary>
		FORMAT = 6,
		WIDTH = 1001,
		HEIGHT = 1002,
		DEPTH = 1003,
		XDPI = 1004,
		YDPI = 1005,
		BITORDER = 1006,
		BASE = 1007,
		COMPRESSION = 1008,
		FILLORDER = 1009
	}

	/// <summary>
	/// Like the debug and camera-settings enums further down, this one holds only the sub-IFD's
	/// FORMAT, cast from the format enum (1207).
	/// </summary>
	[Serializable]
	public enum ImGearMakerNoteOlympusApplicationModeIFDTagIDs
	{
		FORMAT = (int)ImGearMetadataFormats.MakerNote_Olympus_ApplicationModeIFD
	}
	[Serializable]
	public enum ImGearMakerNoteOlympusApplicationModeIFD2TagIDs
	{
		FORMAT = (int)ImGearMetadataFormats.MakerNote_Olympus_ApplicationModeIFD2
	}
	[Serializable]
	public enum ImGearMakerNoteOlympusImageProcessorTagIDs
	{
		/// <summary>
		/// The three matrix series each have thirteen members, numbered 0 to 12. Index n maps to
		/// 513 + n for sRGB, 526 + n for Adobe RGB and 539 + n for ProPhoto RGB; for example
		/// COLORMATRICESADOBERGB4 is 530.
		/// </summary>
		FORMAT = (int)ImGearMetadataFormats.MakerNote_Olympus_ImageProcessorIFD,
		IMAGEPROCESSORIFDVERSION = 0,
		/// <summary>
		/// No member holds 257 or 274, between the single bias tag and the two bias series.
		/// </summary>
		REDBLUEBIASASSHOT = 256,
		REDBLUEBIAS3000K = 258,
		REDBLUEBIAS3300K = 259,
		REDBLUEBIAS3600K = 260,
		REDBLUEBIAS3900K = 261,
		REDBLUEBIAS4000K = 262,
		REDBLUEBIAS4300K = 263,
		REDBLUEBIAS4500K = 264,
		REDBLUEBIAS4800K = 265,
		REDBLUEBIAS5300K = 266,
		REDBLUEBIAS6000K = 267,
		REDBLUEBIAS6600K = 268,
		REDBLUEBIAS7500K = 269,
		REDBLUEBIASCWB1 = 270,
		REDBLUEBIASCWB2 = 271,
		REDBLUEBIASCWB3 = 272,
		REDBLUEBIASCWB4 = 273,
		GREENBIAS3000K = 275,
		GREENBIAS3300K = 276,
		GREENBIAS3600K = 277,
		GREENBIAS3900K = 278,
		GREENBIAS4000K = 279,
		GREENBIAS4300K = 280,
		GREENBIAS4500K = 281,
		GREENBIAS4800K = 282,
		GREENBIAS5300K = 283,
		GREENBIAS6000K = 284,
		GREENBIAS6600K = 285,
		GREENBIAS7500K = 286,
		GREENBIASASSHOT = 287,
		COLORMATRIX2 = 512,
		COLORMATRICESSRGB0 = 513,
		COLORMATRICESSRGB1 = 514,
		COLORMATRICESSRGB2 = 515,
		COLORMATRICESSRGB3 = 516,
		COLORMATRICESSRGB4 = 517,
		COLORMATRICESSRGB5 = 518,
		COLORMATRICESSRGB6 = 519,
		COLORMATRICESSRGB7 = 520,
		COLORMATRICESSRGB8 = 521,
		COLORMATRICESSRGB9 = 522,
		COLORMATRICESSRGB10 = 523,
		COLORMATRICESSRGB11 = 524,
		COLORMATRICESSRGB12 = 525,
		COLORMATRICESADOBERGB0 = 526,
		COLORMATRICESADOBERGB1 = 527,
		COLORMATRICESADOBERGB2 = 528,
		COLORMATRICESADOBERGB3 = 529,
		COLORMATRICESADOBERGB4 = 530,
		COLORMATRICESADOBERGB5 = 531,
		COLORMATRICESADOBERGB6 = 532,
		COLORMATRICESADOBERGB7 = 533,
		COLORMATRICESADOBERGB8 = 534,
		COLORMATRICESADOBERGB9 = 535,
		COLORMATRICESADOBERGB10 = 536,
		COLORMATRICESADOBERGB11 = 537,
		COLORMATRICESADOBERGB12 = 538,
		COLORMATRICESPROPHOTORGB0 = 539,
		COLORMATRICESPROPHOTORGB1 = 540,
		COLORMATRICESPROPHOTORGB2 = 541,
		COLORMATRICESPROPHOTORGB3 = 542,
		COLORMATRICESPROPHOTORGB4 = 543,
		COLORMATRICESPROPHOTORGB5 = 544,
		COLORMATRICESPROPHOTORGB6 = 545,
		COLORMATRICESPROPHOTORGB7 = 546,
		COLORMATRICESPROPHOTORGB8 = 547,
		COLORMATRICESPROPHOTORGB9 = 548,
		COLORMATRICESPROPHOTORGB10 = 549,
		COLORMATRICESPROPHOTORGB11 = 550,
		COLORMATRICESPROPHOTORGB12 = 551,
		COLORMATRIX_1 = 552,
		COLORMATRIX_2 = 553,
		/// <summary>
		/// These three-member series (592 to 600) are separate from the 513 to 551 series above and
		/// do not overlap it.
		/// </summary>
		COLORMATRICES_sRGB1 = 592,
		COLORMATRICES_sRGB2 = 593,
		COLORMATRICES_sRGB3 = 594,
		COLORMATRICES_ADOBERGB1 = 595,
		COLORMATRICES_ADOBERGB2 = 596,
		COLORMATRICES_ADOBERGB3 = 597,
		COLORMATRICES_PROPHOTORGB1 = 598,
		COLORMATRICES_PROPHOTORGB2 = 599,
		COLORMATRICES_PROPHOTORGB3 = 600,
		COLORMATRICES = 601,
		VALUEOfENHANCER2 = 768,
		ENHANCERVALUES = 769,
		VALUEOfCORING2 = 784,
		CORINGVALUES = 785,
		BLACKLEVEL2 = 1536,
		CHROMASUPPLESS_5_0601 = 1537,
		CHROMASUPPLESS_5_0602 = 1538,
		CHROMASUPPLESS_5_0603 = 1539,
		CHROMASUPPLESS_5_0604 = 1540,
		GAINBASE = 1552,
		VALIDBitsPerPixel2 = 1553,
		STARTOFFSETX = 1554,
		STARTOFFSETY = 1555,
		FINALWIDTH = 1556,
		FINALHEIGHT = 1557,

		LENSDISTORTIONPARAMS = 2048,
		LENSSHADINGPARAMS = 2049,

		EDITNOISEREDUCTION = 4112,
		EDITDISTORTIONCORRECTION = 4113,
		EDITSHADINGCOMPENSATION = 4114,

		FACEDETECT = 4608,
		FACEAREA = 4609
	}
	[Serializable]
	public enum ImGearMakerNoteOlympusCameraModeIFDTagIDs
	{
		FORMAT = (int)ImGearMetadataFormats.MakerNote_Olympus_CameraModeIFD
	}
	[Serializable]
	public enum ImGearMakerNoteOlympusHardwareIFDTagIDs
	{
		/// <summary>
		/// Values are written in hex. CAMERATYPE2 and CAMERAÅTYPE2 are both 0x0100 (256), so they
		/// compare equal.
		/// </summary>
		FORMAT = (int)ImGearMetadataFormats.MakerNote_Olympus_HardwareIFD,
		HARDWAREIFDVERSION = 0x0000,
		CAMERATYPE2 = 0x0100, 
		CAMERAÅTYPE2 = 0x0100,
		SERIALNUMBER = 0x0101, 
		MCS = 0x0102,
		FOCUSPLANEDIAGONAL2 = 0x0103,
		BODYFIRMWARE = 0x0104,

		
		LENS = 0x0201,
		LENSSERIALNUMBER = 0x0202,
		LENSID = 0x0203, 
		LENSFIRMWARE = 0x0204, 
		LENSWIDEAPERTURE = 0x0205, 
		LENSTELEAPERTURE = 0x0206, 
		/// <summary>
		/// Each pair on one line shares its value, so both spellings compile and match the same
		/// tag; ToString returns one of them.
		/// </summary>
		LENSWIDEFOCALLENGTH = 0x0207, LENSWIDEFOCALlENGTH = 0x0207, 
		LENSTELEFOCALLENGTH = 0x0208, LENSTELEFOCALlENGTH = 0x0208, 
		LENSMAXAPERTUREATCURRENTFOCAL = 0x020A, 
		LENSFEATURES = 0x020B, LENSfEATURES = 0x020B, 


		EXTENSION = 0x0301,
		EXTENSIONSERIALNUMBER = 0x0302,
		EXTENSIONID = 0x0303,
		EXTENSIONFIRMWARE = 0x0304, EXTENSIONfIRMWARE = 0x0304, 


		FLASHTYPE = 0x1000,
		FLASHMODEL = 0x1001, 
		FLASHFIRMWARE = 0x1002, 
		FLASHSERIALNUMBER = 0x1003
	}
	[Serializable]
	public enum ImGearMakerNoteOlympusDebugIFDTagIDs
	{
		FORMAT = (int)ImGearMetadataFormats.MakerNote_Olympus_DebugIFD
	}
	[Serializable]
	public enum ImGearMakerNoteOlympusCSerieSettingsTagIDs
	{
		FORMAT = (int)ImGearMetadataFormats.MakerNote_Olympus_CSerieSettings
	}
	[Serializable]
	public enum ImGearHDPhotoTagIDs
	{
		/// <summary>
		/// The literal 50 equals ImGearMetadataFormats.WMP. The child-tree tags 51 to 54 sit just
		/// above it, and the remaining tags are large numbers.
		/// </summary>
		FORMAT = 50,
		XMP = 51,
		BIMIPTC = 52,
		BIMIPTCPSTRING = 53,
		BIMIPTCSUB = 54,
		SIMPLERATING = 18246,
		RATING = 18249,
		PIXELFORMAT = 48129,
		TRANSFORMATION = 48130,
		UNCOMPRESSED = 48131,
		IMAGETYPE = 48132,
		IMAGEWIDTH = 48256,
		IMAGHEIGHT = 48257,
		WIDHTRES = 48258,
		HEIGHTRES = 48259,
		IMAGEOFFSET = 48320,
		IMAGEBYTECOUNT = 48321,
		ALPHAOFFSET = 48322,
		ALPHABYTECOUNT = 48323,
		IMAGEDATADISCARD = 48324,
		ALPHADATADISCARD = 48325,
	}
	[Serializable]
	public enum ImGearKFXTagIDs
	{
		/// <summary>
		/// The literal 32 is held by no member of ImGearMetadataFormats; the twenty-five tags run
		/// from 1901 to 1925.
		/// </summary>
		FORMAT = 32,
		ID = 1901,
		HDR_SIZE = 1902,
		HDR_VER = 1903,
		IMAGE_ID = 1904,
		WIDTH = 1905,
		LENGTH = 1906,
		KFX_FORMAT = 1907,
		BIT_SEX = 1908,
		COLOR = 1909,
		XRES = 1910,
		YRES = 1911,
		PLANES = 1912,
		BITS_PER_PIX = 1913,
		PAPER_SIZE = 1914,
		DATE_CRT = 1915,
		DATE_MOD = 1916,
		DATE_ACC = 1917,
		IDX_OFFSET = 1918,
		IDX_LEN = 1919,
		COM_OFFSET = 1920,
		COM_LEN = 1921,
		USER_OFFSET = 1922,
		USER_LEN = 1923,
		DATA_OFFSET = 1924,
		DATA_LEN = 1925,
	}
	[Serializable]
	public enum ImGearLVTagIDs
	{
		/// <summary>
		/// The literal 33 is held by no member of ImGearMetadataFormats; the tags run from 1100 to
		/// 1115.
		/// </summary>
		FORMAT = 33,
		YORIGIN = 1100,
		XORIGIN = 1101,
		LINES = 1102,
		PIXELS = 1103,
		BITSPIX = 1104,
		COMPRESSION = 1105,
		BYTEFORMAT = 1106,
		COMPVERSION = 1107,
		YAXIS = 1108,
		XAXIS = 1109,
		NBLOCKTYPE = 1110,
		DISPLAYMETHOD = 1111,
		XSEPERATION = 1112,
		YSEPERATION = 1113,
		BLOCKLENGTH = 1114,
		TEXT = 1115,
	}
	[Serializable]
	public enum ImGearMSPTagIDs
	{
		/// <summary>
		/// The literal 9 equals ImGearMetadataFormats.MSP; the tags run from 1800 to 1813.
		/// </summary>
		FORMAT = 9,
		KEY1 = 1800,
		KEY2 = 1801,
		WIDTH = 1802,
		HEIGHT = 1803,
		XARBITMAP = 1804,
		YARBITMAP = 1805,
		XARPRINTER = 1806,
		YARPRINTER = 1807,
		PRINTERWIDTH = 1808,
		PRINTERHEIGHT = 1809,
		XASPECTCORR = 1810,
		YASPECTCORR = 1811,
		CHECKSUM = 1812,
		PADDING = 1813,
	}
}
