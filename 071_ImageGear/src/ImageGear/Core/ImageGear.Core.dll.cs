namespace ImageGear.Core
{
	/// <summary>
	/// The numbers run from 0 in declaration order with no explicit values, so SUCCESS is 0 and
	/// default(ImGearErrorCodes) reads as SUCCESS. Add new codes only at the end, because inserting
	/// one shifts every later value.
	/// </summary>
	public enum ImGearErrorCodes : System.Int32
	{
		SUCCESS,
		NOT_LICENSED,
		NOT_IMPLEMENTED_YET,
		PARAMETER_HAS_INVALID_VALUE,
		INVALID_TYPE,
		VALUES_ARE_INCOMPATIBLE,
		OWNER_ALREADY_ASSIGNED,
		OWNER_NOT_ASSIGNED,
		CYCLIC_REFERENCE,
		INVALID_BITCOUNT_FOR_FORMAT,
		INVALID_HEADER_FOR_FORMAT,
		INVALID_RESOLUTION_VALUE_FOR_FORMAT,
		CANT_DETECT_FORMAT,
		CANT_FIND_FORMAT,
		FORMAT_ALREADY_ADDED,
		INVALID_COMPRESSION,
		PAGE_NOT_PRESENT,
		TILE_NOT_PRESENT,
		CANT_READ_PIXELS,
		INVALID_IMAGE_DIMENSIONS,
		INVALID_IMAGE_TILE_DIMENSIONS,
		CANT_SAVE_FORMAT,
		INVALID_COMPRESSED_DATA,
		DATA_STREAM_INCOMPLETE,
		INVALID_LOOK_UP_TABLE,
		THUMBNAIL_NOT_PRESENT,
		IP_FUNCTION_NOT_APPLICABLE_TO_DIB,
		PDF_FAILURE,
		JPEG2K_FAILURE,
		TWAIN_FAILURE,
		TWAIN_OPERATION_CANCELED,
		TWAIN_OPERATION_CANCELED_BY_EVENT,
		REC_FAILURE,
		REC_ENGINE_FAILURE,
		REC_ZERO_RESOLUTION,
		INTERNAL_FAILURE,
		CANT_READ_PROFILE,
		PROFILE_CONVERSION_FAILED,
		WRONG_METADATA_FORMAT,
		CANT_LOAD_LIBRARY,
		REQUIRE_8BIT_GRAYSCALE_1CHANNEL,
		REQUIRE_8_16_32BIT_GRAYSCALE_1CHANNEL,
		INVALID_COMPLEX_OBJECT,
		FFTW_NOT_INITIALIZED,
		SPOT_COLOR_IS_UNKNOWN,
		CANT_ADD_COLOR_TO_COLORBOOK,
		CANT_CREATE_COLORBOOK,
		MEDC_FAILURE,
		BARCODE_FAILURE,
		REC_CHAR_UNREPRESENTABLE_BY_FONT,
		REC_CANT_CREATE_UNIQUE_SETTINGS,
		REC_INSTANCE_DISPOSED,
		ART_ACCESS_DENIED,
		ART_FAILURE,
		ART_NONAME_GROUP,
		REC_PDFA_STRUCTURE_FAILURE,
		CANT_FIND_LAYOUT,
		CANT_FIND_LAYER,
		CANT_FIND_VIEW,
		CANT_FIND_VIEW_GROUP,
		CANT_FIND_MODEL,
		INVALID_CAMERA_VIEW_RECT,
		INVALID_PDF_EXPORT_OPTION,
		INCORRECT_DWG_PASSWORD,
		UNABLE_TO_UPDATE_CAD_RENDERER,
		OFFICE_LIM_IS_FULL,
		LICENSE_FILE_UNREADABLE,
		REC_UNEXPECTED_ORIENTATION,
		REC_ZONE_ZERO_AREA,
		OFFICE_INITIALIZE_FAILURE,
		EMAIL_FAILURE,
		HTML_TOOLS_PACKAGE_NOT_FOUND,
		METADATA_READ_FAILURE
	}
	public enum ImGearExtraChannelType : System.Int32
	{
		Unknown,
		Mask,
		Spot
	}
	public enum ImGearFlipModes : System.Int32
	{
		HORIZONTAL,
		VERTICAL
	}
	public enum ImGearMaskChannelModes : System.Int32
	{
		ColorIndicatesSelectedArea,
		ColorIndicatesMaskedArea
	}
	/// <summary>
	/// The members run from 1 to 8 and none is 0, so default(ImGearOrientationModes) is not a named
	/// mode. An uninitialised field needs an explicit value.
	/// </summary>
	public enum ImGearOrientationModes : System.Int32
	{
		TOP_LEFT = 1,
		TOP_RIGHT = 2,
		BOTTOM_RIGHT = 3,
		BOTTOM_LEFT = 4,
		LEFT_TOP = 5,
		RIGHT_TOP = 6,
		RIGHT_BOTTOM = 7,
		LEFT_BOTTOM = 8
	}
	/// <summary>
	/// PERCEPTUAL is 0 and is therefore the default value.
	/// </summary>
	public enum ImGearRenderingIntents : System.Int32
	{
		PERCEPTUAL,
		RELATIVE_COLORIMETRIC,
		SATURATION,
		ABSOLUTE_COLORIMETRIC
	}
	/// <summary>
	/// NO_ABS is 0, so an unset unit defaults to no absolute unit rather than to a length.
	/// </summary>
	public enum ImGearResolutionUnits : System.Int32
	{
		NO_ABS,
		METERS,
		INCHES,
		CENTIMETERS,
		TEN_INCHES,
		TEN_CENTIMETERS
	}
	/// <summary>
	/// These values are indexes 0 to 3, not degrees. For example, VALUE_270 is 3, so use a mapping
	/// rather than casting to get an angle.
	/// </summary>
	public enum ImGearRotationValues : System.Int32
	{
		VALUE_0,
		VALUE_90,
		VALUE_180,
		VALUE_270
	}
	/// <summary>
	/// Two ranges are numbered separately: the Syn members use small values (3 to 11), and the
	/// other books start at 3000. The gaps such as 3014 to 3019 and 3023 have no member, so casting
	/// those numbers gives an unnamed value.
	/// </summary>
	public enum ImGearSpotColorVendorID : System.Int32
	{
		SynPantone = 3,
		SynFocoltone = 4,
		SynTrumatch = 5,
		SynToyo = 6,
		SynHKS = 10,
		SynDIC = 11,
		ANPA = 3000,
		Focoltone = 3001,
		PantoneCoated = 3002,
		PantoneProcess = 3003,
		PantoneProSlim = 3004,
		PantoneUncoated = 3005,
		Toyo = 3006,
		Trumatch = 3007,
		HKSE = 3008,
		HKSK = 3009,
		HKSN = 3010,
		HKSZ = 3011,
		DIC = 3012,
		PantoneMatte = 3013,
		PantonePastelCoated = 3020,
		PantonePastelUncoated = 3021,
		PantoneMetallic = 3022,
		HKSEProcess = 3024,
		HKSKProcess = 3025,
		HKSNProcess = 3026,
		HKSZProcess = 3027,
		PantoneProSlimEuro = 3028,
		PantoneProcessUncoated = 3029,
		UserColorBook = 3100
	}
}
namespace ImageGear.Evaluation
{
	/// <summary>
	/// This class will be removed from the public API in a future release.
	/// The evaluation manager is no longer required to run in evaluation mode.
	/// </summary>
	[System.Obsolete("This class will be removed from the public API in a future release. The evaluation manager is no longer required to run in evaluation mode.")]
	public enum ImGearEvaluationMode : System.Int32
	{
		Watermark
	}
}
namespace ImageGear.Formats
{
	/// <summary>
	/// FormatId ties an implementation to one ImGearFormats member. DetectionEnabled is the only
	/// settable property here.
	/// </summary>
	public interface IImGearFormat
	{
		ImGearFormats FormatId { get; }
		System.String Name { get; }
		System.String FullName { get; }
		System.String DefaultExtension { get; }
		System.String MIMEType { get; }
		System.Boolean DetectionEnabled { get; set; }
		ImGearFormatParameters Parameters { get; }
	}
	/// <summary>
	/// FORMAT (1) equals ImGearFormats.BMP. The tags from SIZE onward take consecutive values from
	/// 100, so SIZE is 100, WIDTH is 101, and TYPE is 117. Inserting a member shifts every later
	/// tag.
	/// </summary>
	public enum ImGearBMPTagIDs : System.Int32
	{
		FORMAT = 1,
		SIZE = 100,
		WIDTH,
		HEIGHT,
		PLANES,
		BITCOUNT,
		COMPRESSION,
		XPELSPERMETER,
		YPELSPERMETER,
		CLRUSED,
		CLRIMPORTANT,
		UNITS,
		RECORDING,
		RENDERING,
		SIZE1,
		SIZE2,
		COLORENCODING,
		IDENTIFIER,
		TYPE
	}
	public enum ImGearBTRTagIDs : System.Int32
	{
		FORMAT = 29,
		MANUFACTURER = 900,
		VERSION,
		IMAGETYPE,
		HORZRES,
		VERTRES,
		BITSPERPIXEL,
		PIXELSPERLINE,
		STORAGEFMT,
		TRANSFMT,
		PREVPAGE,
		NEXTPAGE,
		NUMLINES
	}
	public enum ImGearCALTagIDs : System.Int32
	{
		FORMAT = 2,
		SPECVERSION = 300,
		SRCDOCID,
		DSTDOCID,
		TXTFILID,
		FIGID,
		RTYPE,
		RORIENT,
		RPELCNT,
		RDENSITY,
		SRCGPH,
		DOCCLS,
		FOSIPUBID,
		NOTES
	}
	/// <summary>
	/// FORMAT is set to 1305, outside the tag range. The numbering then restarts at 0 with
	/// NUM_AF_POINTS, so PRIMARY_AF_POINT_or_AFInfo is 11 and PRIMARY_AF_POINT is 12.
	/// </summary>
	public enum ImGearCIFFAFInfoTagIDs : System.Int32
	{
		FORMAT = 1305,
		NUM_AF_POINTS = 0,
		VALID_AF_POINTS,
		CANON_IMAGE_WIDTH,
		CANON_IMAGE_HEIGHT,
		AF_IMAGE_WIDTH,
		AF_IMAGE_HEIGHT,
		AF_AREA_WIDTH,
		AF_AREA_HEIGHT,
		AF_AREA_X_POSITIONS,
		AF_AREA_Y_POSITIONS,
		AF_POINTS_IN_FOCUS,
		PRIMARY_AF_POINT_or_AFInfo,
		PRIMARY_AF_POINT,
		/// <summary>
		/// These explicit values skip numbers, so nothing is named 13 to 21 or 23 to 25.
		/// </summary>
		AFPOINTS_USED = 22,
		AFPOINTS_USED1 = 26
	}
	/// <summary>
	/// Explicit values leave gaps such as 6, 8, 21, and 30 to 31. Each member after a gap continues
	/// from the last explicit value.
	/// </summary>
	public enum ImGearCIFFCanonCameraSettingsTagIDs : System.Int32
	{
		FORMAT = 1302,
		MACRO_MODE = 1,
		SELF_TIMER,
		QUALITY,
		CANON_FLASH_MODE,
		CONTINUOUS_DRIVE,
		FOCUS_MODE = 7,
		RECORD_MODE = 9,
		CANON_IMAGE_SIZE,
		EASY_MODE,
		DIGITAL_ZOOM,
		CONTRAST,
		SATURATION,
		SHARPNESS,
		ISO,
		METERING_MODE,
		FOCUS_TYPE,
		AFPOINT,
		CANON_EXPOSURE_MODE,
		LENS_TYPE = 22,
		LONG_FOCAL,
		SHORT_FOCAL,
		FOCAL_UNITS,
		MAX_APERTURE,
		MIN_APERTURE,
		FLASH_ACTIVITY,
		FLASH_BITS,
		FOCUS_CONTINUOUS = 32,
		AE_SETTING,
		IMAGE_STABILIZATION,
		DISPLAY_APERTURE,
		ZOOMED_RESOLUTION,
		ZOOMED_RESOLUTION_BASE,
		PHOTO_EFFECT = 40,
		MANUAL_FLASH_OUTPUT,
		COLOR_TONE
	}
	public enum ImGearCIFFFocalLengthTagIDs : System.Int32
	{
		FORMAT = 1303,
		TYPE = 0,
		LENGTH,
		PLANE_XSIZE,
		PLANE_YSIZE
	}
	public enum ImGearCIFFImageInfoTagIDs : System.Int32
	{
		FORMAT = 1306,
		WIDTH = 0,
		HEIGHT,
		PIXEL_ASPECT_RATIO,
		ROTATION,
		COMPONENT_BIT_DEPTH,
		COLOR_BIT_DEPTH,
		COLOR_BW
	}
	public enum ImGearCIFFShotInfoTagIDs : System.Int32
	{
		FORMAT = 1304,
		AUTO_ISO = 1,
		ISO,
		MEASURED_EV,
		TARGET_APERTURE,
		TARGET_EXPOSURETIME,
		EXPOSURE_COMPENSATION,
		WHITE_BALANCE,
		SLOW_SHUTTER,
		SEQUENCE_NUMBER,
		OPTICAL_ZOOM_CODE,
		FLASH_GUIDE_NUMBER = 13,
		IXUS_AFPOINT,
		FLASH_EXPOSURE_COMP,
		AUTO_EXPOSURE_BRACKETING,
		AEBBRACKET_VALUE,
		FOCUS_DISTANCE_UPPER = 19,
		FOCUS_DISTANCE_LOWER,
		FNUMBER,
		EXPOSURE_TIME,
		BULB_DURATION = 24,
		CAMERA_TYPE = 26,
		AUTO_ROTATE,
		ND_FILTER,
		SELF_TIMER2,
		FLASH_OUTPUT = 33
	}
	/// <summary>
	/// CANON_FILE_DESCRIPTION and USER_COMMENT share 2053. Converting 2053 back to a name, for
	/// example with ToString, gives only one of them.
	/// </summary>
	public enum ImGearCIFFTagIDs : System.Int32
	{
		FORMAT = 1301,
		NULL_RECORD = 0,
		FREE_BYTES = 1,
		CANON_COLOR_INFO1 = 50,
		CANON_FILE_DESCRIPTION = 2053,
		USER_COMMENT = 2053,
		CANON_RAW_MAKE_MODEL = 2058,
		CANON_FIRMWARE_VERSION = 2059,
		COMPONENT_VERSION = 2060,
		ROM_OPERATION_MODE = 2061,
		OWNER_NAME = 2064,
		CANON_IMAGE_TYPE = 2069,
		ORIGINAL_FILE_NAME = 2070,
		THUMBNAIL_FILE_NAME = 2071,
		TARGET_IMAGE_TYPE = 4106,
		SHUTTER_RELEASE_METHOD = 4112,
		SHUTTER_RELEASE_TIMING = 4113,
		RELEASE_SETTING = 4118,
		BASE_ISO = 4124,
		FOCAL_LENGTH = 4137,
		CANON_SHOT_INFO = 4138,
		CANON_COLOR_INFO2 = 4140,
		CANON_CAMERA_SETTINGS = 4141,
		WHITE_SAMPLE = 4144,
		SENSOR_INFO = 4145,
		CANON_CUSTOM_FUNCTIONS = 4147,
		CANON_PICTURE_INFO = 4152,
		WHITE_BALANCE_TABLE = 4265,
		COLOR_TEMPERATURE = 4270,
		COLOR_SPACE = 4276,
		IMAGE_FORMAT = 6147,
		RECORD_ID = 6148,
		SELF_TIMER_TIME = 6150,
		TARGET_DISTANCE_SETTING = 6151,
		SERIAL_NUMBER = 6155,
		TIME_STAMP = 6158,
		IMAGE_INFO = 6160,
		FLASH_INFO = 6163,
		MEASURED_EV = 6164,
		FILE_NUMBER = 6167,
		EXPOSURE_INFO = 6168,
		DECODER_TABLE = 6197,
		RAW_DATA = 8197,
		JPG_FROM_RAW = 8199,
		THUMBNAIL_IMAGE = 8200,
		IMAGE_DESCRIPTION = 10244,
		CAMERA_OBJECT = 10247,
		SHOOTING_RECORD = 12290,
		MEASURED_INFO = 12291,
		CAMERA_SPECIFICATION = 12292,
		IMAGE_PROPS = 12298,
		EXIF_INFORMATION = 12299
	}
	/// <summary>
	/// FORMAT is 3, the same value as ImGearFormats.CLP. FORMAT_COUNT follows FILE_ID as 1702.
	/// </summary>
	public enum ImGearCLPTagIDs : System.Int32
	{
		FORMAT = 3,
		FILE_ID = 1701,
		FORMAT_COUNT
	}
	/// <summary>
	/// WIDTH restarts at 0 after FORMAT (35), so the tags are 0, 1 and 2.
	/// </summary>
	public enum ImGearCUTTagIDs : System.Int32
	{
		FORMAT = 35,
		WIDTH = 0,
		HEIGHT,
		RESERVED
	}
	/// <summary>
	/// JPEG2000 is 11 (the value between DEFLATE and ASCII; the file formats name it). ASCII is
	/// pinned to 12, so RAW is 13 and ABIC_GRAY is 17. AUTO is 0 and so is the default.
	/// </summary>
	public enum ImGearCompressions : System.Int32
	{
		AUTO,
		NONE,
		HUFFMAN,
		CCITT_G3,
		CCITT_G4,
		CCITT_G32D,
		PACKED_BITS,
		JPEG,
		RLE,
		LZW,
		DEFLATE,
		ASCII = 12,
		RAW,
		IBM_MMR,
		ABIC,
		ABIC_BW,
		ABIC_GRAY,
		JPEG2000 = 11,
		// The spellings the callers use for the same values.
		JPEG2K = JPEG2000,
		JPEG_2000 = JPEG2000,
		DEFAULT = AUTO,
		UNKNOWN = AUTO,
		Unknown = AUTO,
		None = NONE,
		UNCOMPRESSED = NONE,
		Uncompressed = NONE,
		Rle = RLE,
		FLATE = DEFLATE,
		PackBits = PACKED_BITS,
		CcittG4 = CCITT_G4,
		CCITT_G3_2D = CCITT_G32D,
	}
	public enum ImGearDCRAWTagIDs : System.Int32
	{
		FORMAT = 1300,
		COMMON = 4200,
		STATISTICS,
		IMAGEWIDTH,
		IMAGEHEIGHT,
		BITSPERSAMPLE,
		PHOTOMETRICINTERPRETATION,
		SAMPLESPERPIXEL,
		UNIQUECAMERAMODEL,
		MAKE,
		MODEL,
		TIMESTAMP,
		CFAREPEATPATTERNDIM,
		CFAPATTERN,
		BLACKLEVELREPEATDIM,
		BLACKLEVEL,
		ASSHOTNEUTRAL,
		WHITELEVEL,
		CALIBRATIONILLUMINANT1,
		CALIBRATIONILLUMINANT2,
		COLORMATRIX1,
		COLORMATRIX2,
		BASELINEEXPOSURE,
		RAWLEFT,
		RAWTOP,
		RAWWIDTH,
		RAWHEIGHT,
		COLORPLANES,
		AS_SHOT_WHITEXY
	}
	/// <summary>
	/// FORMAT is 4, while the tags start at 500.
	/// </summary>
	public enum ImGearDCXTagIDs : System.Int32
	{
		FORMAT = 4,
		MAGIC = 500,
		PAGE_LIST
	}
	public enum ImGearDisplayInfoTagIDs : System.Int32
	{
		FORMAT = 1124,
		LENGTH = 0,
		DATA
	}
	/// <summary>
	/// The tags count up from 61221, so RESERVEDDATA is 61228.
	/// </summary>
	public enum ImGearEXIFFPXRTagIDs : System.Int32
	{
		FORMAT = 1103,
		HEADER = 61221,
		VERSION,
		EXTENSIONID,
		INTEROPERABILITYCOUNT,
		INDEXTOCONTENTSLIST,
		OFFSETTOSTREAM,
		STREAMDATA,
		RESERVEDDATA
	}
	/// <summary>
	/// VERSIONID restarts at 0 after FORMAT (1101), so DIFFERENTIAL is 30.
	/// </summary>
	public enum ImGearEXIFGPSTagIDs : System.Int32
	{
		FORMAT = 1101,
		VERSIONID = 0,
		LATITUDEREF,
		LATITUDE,
		LONGITUDEREF,
		LONGITUDE,
		ALTITUDEREF,
		ALTITUDE,
		TIMESTAMP,
		SATELLITES,
		STATUS,
		MEASUREMODE,
		DOP,
		SPEEDREF,
		SPEED,
		TRACKREF,
		TRACK,
		IMGDIRECTIONREF,
		IMGDIRECTION,
		MAPDATUM,
		DESTLATITUDEREF,
		DESTLATITUDE,
		DESTLONGITUDEREF,
		DESTLONGITUDE,
		DESTBEARINGREF,
		DESTBEARING,
		DESTDISTANCEREF,
		DESTDISTANCE,
		PROCESSINGMETHOD,
		AREAINFORMATION,
		DATESTAMP,
		DIFFERENTIAL
	}
	public enum ImGearEXIFInterOpTagIDs : System.Int32
	{
		FORMAT = 1102,
		INTEROPERABILITYINDEX = 1,
		INTEROPERABILITYVERSION = 2,
		RELATEDIMAGEFILEFORMAT = 4096,
		RELATEDIMAGEWIDTH = 4097,
		RELATEDIMAGELENGTH = 4098
	}
	public enum ImGearEXIFMakerNoteFujiTagIDs : System.Int32
	{
		FORMAT = 1204,
		VERSION = 0,
		QUALITY = 4096,
		SHARPNESS,
		WHITEBALANCE,
		COLOUR,
		TONE,
		FLASHMODE = 4112,
		FLASHSTRENGTH,
		MACRO = 4128,
		FOCUSMODE,
		SLOWSYNCMODE = 4144,
		PICTUREMODE,
		CONTINUOUSTAKINGORAUTOBRACKETINGMODE = 4352,
		BLURWARNING = 4864,
		FOCUSWARNING,
		AUTOEXPOSUREWARNING
	}
	public enum ImGearEXIFMakerNoteNikonType1TagIDs : System.Int32
	{
		FORMAT = 1202,
		QUALITY = 3,
		COLOURMODE,
		IMAGEADJUSTMENT,
		CCDSENSITIVITY,
		WHITEBALANCELOOKUP,
		WHITEBALANCE,
		DIGITALZOOM = 10,
		CONVERTER
	}
	public enum ImGearEXIFMakerNoteNikonType2TagIDs : System.Int32
	{
		FORMAT = 1203,
		NIKONMAKERNOTEVERSION = 1,
		ISOSPEEDUSED,
		COLOURMODE1,
		QUALITY,
		WHITEBALANCE,
		SHARPNING,
		FOCUSMODE,
		FLASHSETTING,
		AUTOFLASHMODE,
		WHITEBALANCEBIASVALUE = 11,
		WHITEBALANCEREDBLUECOEFFISIENTS,
		ISOSELECTION = 15,
		FLASHCOMPENSATION = 18,
		ISOSPEEDREQUESTED,
		PHOTOCORNERCOORDINATES = 22,
		FLASHBRACKETCOMPENSATIONAPPLIED = 24,
		AEBRACKETCOMPENSATIONAPPLIED,
		IMAGEADJUSTMENT = 128,
		TONECOMPENSATION,
		AUXILIARYLENS,
		LENSTYPE,
		LENSMINMAXFOCALLENGTHMAXAPERTURE,
		MANUALFOCUSDISTANCE,
		DIGITALZOOMFACTOR,
		FLASHUSED,
		AUTOFOCUSAREA,
		BRACKETINGANDSHOOTINGMODE,
		COLOURMODE2 = 141,
		SCENEMODE = 143,
		LIGHTINGTYPE,
		HUEADJUSTMENT = 146,
		SATURATIONLOOKUP = 148,
		NOISEREDUCTION,
		TOTALNUMBEROFSHUTTERRELEASESFORCAMERA = 167,
		IMAGEOPTIMIZATION = 169,
		SATURATION,
		DIGITALVARIPROGRAM
	}
	public enum ImGearEXIFMakerNoteOlympusTagIDs : System.Int32
	{
		/// <summary>
		/// SCENEMODE is 1027, which makes MCS 1028 by counting. FIRMWARE is also explicitly 1028,
		/// so MCS and FIRMWARE are the same value and cannot be told apart after a conversion.
		/// </summary>
		FORMAT = 1200,
		THUMBNAILFILE = 256,
		BODYFIRMWARE = 260,
		SPECIALMODE = 512,
		QUALITY,
		MAKRO,
		BWMODE,
		DIGITALZOOM,
		FOCALPLANEDIAGONAL,
		FIRMWAREVERSION = 519,
		PICTUREINFO,
		CAMERAID,
		PRECAPTUREFRAMES = 768,
		WHITEBOARD,
		ONETOUCHWB,
		WBBRACKET,
		WBBLUEVALUE,
		PRINTMACHING,
		SCENEMODE = 1027,
		MCS,
		FIRMWARE = 1028,
		DATADUMP = 3840,
		DIAGNOSTICINFO,
		DIAGNOSTICINFO2,
		DIAGNOSTICINFO3,
		TIMEVALUE = 4096,
		SENSITIVEVALUE,
		APETUREVALUE,
		BRIGHTNESSVALUE,
		FLASHMODE,
		FLASHDEVICE,
		BRACKET,
		SENSORTEMPERATURE,
		LENSTEMPERATURE,
		LIGHTCONDITION,
		FOCUSRANGE,
		FOCUSMODE,
		FOCUSDISTANCE,
		ZOOM,
		MACROFOCUS,
		SHARPNESS,
		/// <summary>
		/// COLORMATRIX is explicitly 4113, which skips 4112. SHARPNESS is 4111 by counting.
		/// </summary>
		COLORMATRIX = 4113,
		BLACKLEVEL,
		WHITEBALANCE = 4117,
		REDBALANCE = 4119,
		BLUEBALANCE,
		SERIALNUMBER = 4122,
		FLASHBIAS = 4131,
		CONTRAST = 4137,
		SHARPNESSFACTOR,
		COLORCONTROL,
		VALIDBITS,
		CORINGFILTER,
		IMAGEWIDTH,
		IMAGEHEIGHT,
		HARDWAREIFD = 8208,
		CAMERAMODEIFD = 8224,
		APPLICATIONMODEIFD = 8240,
		APPLICATIONMODEIFD2,
		IMAGEPROCESSORIFD = 8256,
		DEBUGIFD = 8272
	}
	/// <summary>
	/// QUALITYLEVEL is 2, so FOCUSMODE is 3 by counting, and FLASHMODE is also explicitly 3. The
	/// two names therefore denote the same tag value.
	/// </summary>
	public enum ImGearEXIFMakerNotePentaxTagIDs : System.Int32
	{
		FORMAT = 1201,
		CAPTUREMODE = 1,
		QUALITYLEVEL,
		FOCUSMODE,
		FLASHMODE = 3,
		WHITEBALANCE = 7,
		DIGITALZOOM = 10,
		SHARPNESS,
		CONTRAST,
		SATURATION,
		ISOSPEED = 20,
		COLOUR = 23,
		PRINTIMAGEMMATCHINGINFO = 3584,
		TIMEZONE = 4096,
		DAYLIGHTSAVINGS
	}
	public enum ImGearEXIFMakerNoteTagIDs : System.Int32
	{
		FORMAT = 1104,
		TYPE = 1,
		PREFIX,
		BINARY = 1000,
		DATA_IFD
	}
	/// <summary>
	/// IG_MAKERNOTE_TYPES_MAX is pinned to 4, equal to IFD_PREFIXED_OFFSET_II. It marks the last
	/// valid type, so it must be updated when a type is appended.
	/// </summary>
	public enum ImGearEXIFMakerNoteType : System.Int32
	{
		UNKNOWN,
		IFD,
		IFD_PREFIXED,
		TIF_HEADER_PREFIXED,
		IFD_PREFIXED_OFFSET_II,
		IG_MAKERNOTE_TYPES_MAX = 4
	}
	public enum ImGearEXIFTagIDs : System.Int32
	{
		FORMAT = 1100,
		EXPOSURETIME = 33434,
		FNUMBER = 33437,
		EXPOSUREPROGRAM = 34850,
		SPECTRALSENSITIVITY = 34852,
		ISOSPEEDRATING = 34855,
		OECF = 34856,
		VERSION = 36864,
		DATETIMEORIGINAL = 36867,
		DATETIMEDIGITIZED = 36868,
		COMPONENTCONFIGURATION = 37121,
		COMPRESSEDBITSPERPIXEL = 37122,
		SHUTTERSPEEDVALUE = 37377,
		APERTUREVALUE = 37378,
		BRIGHTNESSVALUE = 37379,
		EXPOSUREBIASVALUE = 37380,
		MAXAPERTUREVALUE = 37381,
		SUBJECTDISTANCE = 37382,
		METERINGMODE = 37383,
		LIGHTSOURCE = 37384,
		FLASH = 37385,
		FOCALLENGTH = 37386,
		SUBJECTAREA = 37396,
		MAKERNOTE = 37500,
		USERCOMMENT = 37510,
		SUBSECTIME = 37520,
		SUBSECTIMEORIGINAL = 37521,
		SUBSECTIMEDIGITIZED = 37522,
		FLASHPIXVERSION = 40960,
		COLORSPACE = 40961,
		PIXELXDIMENSION = 40962,
		PIXELYDIMENSION = 40963,
		RELATEDSOUNDFILE = 40964,
		INTEROPERABILITYIFD = 40965,
		FLASHENERGY = 41483,
		SPATIALFREQUENCYRESPONSE = 41484,
		FOCALPLANEXRESOLUTION = 41486,
		FOCALPLANEYRESOLUTION = 41487,
		FOCALPLANERESOLUTIONUNIT = 41488,
		SUBJECTLOCATION = 41492,
		EXPOSUREINDEX = 41493,
		SENSINGMETHOD = 41495,
		FILESOURCE = 41728,
		SCENETYPE = 41729,
		CFAPATTERN = 41730,
		CUSTOMRENDERED = 41985,
		EXPOSUREMODE = 41986,
		WHITEBALANCE = 41987,
		DIGITALZOOMRATIO = 41988,
		FOCALLENGTHIN35MMFILM = 41989,
		SCENECAPTURETYPE = 41990,
		GAINCONTROL = 41991,
		CONTRAST = 41992,
		SATURATION = 41993,
		SHARPNESS = 41994,
		DEVICESETTINGDESCRIPTION = 41995,
		SUBJECTDISTANCERANGE = 41996,
		IMAGEUNIQUEID = 42016,
		HEADER = 59935
	}
	/// <summary>
	/// There is no member with the value 0, so default(ImGearFillOrder) is unnamed.
	/// </summary>
	public enum ImGearFillOrder : System.Int32
	{
		MSB = 1,
		LSB = 2
	}
	/// <summary>
	/// UNKNOWN is 0 and is the default. The other values are sparse, and the tag enums' FORMAT
	/// values match some of them, for example BMP 1, CLP 3 and GIF 5. Do not renumber these.
	/// </summary>
	public enum ImGearFormats : System.Int32
	{
		UNKNOWN,
		BMP = 1,
		CLP = 3,
		GIF = 5,
		PDF = 13,
		PNG = 14,
		PS = 15,
		TIF = 20,
		ICO = 26,
		CUR = 27,
		JPG = 46,
		SVG = 49,
		DOCX = 72,
		RAW = 73,
		XLSX = 74,
		PPTX = 75,
		MSG = 76,
		EML = 77,
		RTF = 78,
		// Formats of other parts, numbered as their tag enums' FORMAT values.
		CAL = 2,
		DCX = 4,
		ICA = 6,
		MSP = 9,
		PBM = 10,
		PCD = 11,
		PCX = 12,
		MJ2 = 28,
		BTR = 29,
		IMT = 31,
		KFX = 32,
		LV = 33,
		NCR = 34,
		CUT = 35,
		GEM = 36,
		IFF = 37,
		IMG = 42,
		JP2 = 45,
		JPX = 47,
		WMP = 50,
		// The spellings the callers use for the same values.
		NONE = UNKNOWN,
		None = UNKNOWN,
		Unknown = UNKNOWN,
		fcioFORMAT_GIF = GIF,
		FF_BMP = BMP,
		kPDF = PDF,
		Pdf = PDF,
		IMG_PNG = PNG,
		FF_PNG = PNG,
		TIFF = TIF,
		TIFF_FILE_FORMAT = TIF,
		JPEG = JPG,
		IG_JPEG = JPG,
		FF_JPEG = JPG,
		JPG_CODEC = JPG,
		JFIF = JPG,
		RT_SVG = SVG,
		Cal = CAL,
		FF_CALS = CAL,
		FF_PCX = PCX,
		IMG_FF_GEM = GEM,
	}
	public enum ImGearGEMTagIDs : System.Int32
	{
		FORMAT = 36,
		VERSION = 0,
		HEADERSIZE,
		PLANES,
		PATTERNLENGTH,
		WIDTH,
		HEIGHT
	}
	/// <summary>
	/// GIF tags are grouped by explicit bases, and numbering continues only within a group. For
	/// example, SCR_SCREEN_WIDTH is 513 and SCR_FIELDS is 517, GCE_FIELDS is 3985 and
	/// GCE_TRANSPARENT_COLOR is 3990, and APP_IDENTIFIER is 4081 and XMP is 4084.
	/// </summary>
	public enum ImGearGIFTagIDs : System.Int32
	{
		FORMAT = 5,
		HEADER = 16,
		HDR_SIGNATURE = 257,
		HDR_VERSION,
		SCREEN_DESCRIPTOR = 32,
		SCR_SCREEN_WIDTH = 513,
		SCR_SCREEN_HEIGHT,
		SCR_BACKGROUND_COLOR,
		SCR_ASPECT_RATIO,
		SCR_FIELDS,
		SCR_FLD_GL_COLOR_TABLE = 518,
		SCR_FLD_COLOR_RES,
		SCR_FLD_SORT,
		SCR_FLD_SIZE,
		GLOBAL_COLOR_TABLE = 48,
		IMAGE_DESCRIPTOR = 44,
		IMG_LEFT_POSITION = 705,
		IMG_TOP_POSITION = 706,
		IMG_IMAGE_WIDTH = 707,
		IMG_IMAGE_HEIGHT,
		IMG_FIELDS,
		IMG_FLD_LOC_COLOR_TABLE = 710,
		IMG_FLD_INTERLACE,
		IMG_FLD_SORT,
		IMG_FLD_SIZE,
		LOCAL_COLOR_TABLE = 64,
		GRAPHIC_CONTROL_EXT = 249,
		GCE_FIELDS = 3985,
		GCE_FLD_DISPOSAL_METHOD,
		GCE_FLD_USER_INPUT,
		GCE_FLD_TRANSPARENT,
		GCE_DELAY_TIME,
		GCE_TRANSPARENT_COLOR,
		COMMENT_EXTENSION = 254,
		/// <summary>
		/// PLAIN_TEXT_EXTENSION is pinned to 1, and TXT_GRID_LEFT restarts at 17, so the TXT_ tags
		/// run from 17 to 25. HEADER remains the only member with the value 16.
		/// </summary>
		PLAIN_TEXT_EXTENSION = 1,
		TXT_GRID_LEFT = 17,
		TXT_GRID_TOP,
		TXT_GRID_WIDTH,
		TXT_GRID_HEIGHT,
		TXT_CELL_WIDTH,
		TXT_CELL_HEIGHT,
		TXT_FOREGROUND_COLOR,
		TXT_BACKGROUND_COLOR,
		TXT_TEXT_DATA,
		APP_EXTENSION = 255,
		APP_IDENTIFIER = 4081,
		APP_AUTH_CODE,
		APP_DATA,
		XMP,
		AFTER_IMAGE_EXT = 4095
	}
}
