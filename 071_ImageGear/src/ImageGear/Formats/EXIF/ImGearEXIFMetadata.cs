using System;
using ImageGear.Core;
using ImageGear.Formats.TIF;

namespace ImageGear.Formats.EXIF
{
	/// <summary>
	/// The EXIF processor class is used to store EXIF information in memory. 
	/// Attach TIFF encoders/decoders and Metadata objects to this object to store EXIF information in the internal format.
	/// The object sets the internal TIFF tags required to store the EXIF information.
	/// <para>If no EXIF compliant information is added to the object then no EXIF attributes (tags) will be added to the internal TIFF information.</para>
	/// <para>EXIF cannot be saved without TIFF. This object will set the correct TIFF data if needed.</para>
	/// </summary>
	/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata[@name="none"]'/>
	public class ImGearEXIFMetadata : ImGearFormatMetadata
	{
		/// <summary>
		/// Initialize a new instance of ImGearEXIFMetadata.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata[@name="none"]'/>
		public ImGearEXIFMetadata() : base(new ImGearMetadataTree(ImGearMetadataFormats.TIF, Convert.ToInt32(ImGearTIFTagIDs.FORMAT)))
		{
		}

		/// <summary>
		/// Wraps an existing tree, such as one read from a file, without adding or changing any
		/// nodes.
		/// </summary>
		internal ImGearEXIFMetadata(ImGearMetadataTree tree) : base(tree)
		{
		}

		/// <summary>
		/// For display use. This gets the width of the image in pixels. The image width generally corresponds to the thumbnail size.
		/// If the thumbnail is actually the full size of the image, then you will want to set the reported image width (to the actual full
		/// image size expected by DCF specifications).
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/ImageWidth/get_set/*'/>
		public uint? ImageWidth
		{
			// The TIFF-level properties read and write the root tree directly. Setting them never
			// creates the camera section, so an object holding only these values adds no EXIF
			// section.
			get { return GetRootTree().GetUInt32(ImGearTIFTagIDs.IMAGE_WIDTH); }
			// The value is passed through the tree's SetInt16 overload for the nullable unsigned
			// type. The getter reads back with GetUInt32, so a round trip depends on the tree
			// keeping the unsigned width.
			set { GetRootTree().SetInt16(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.IMAGE_WIDTH, value); }
		}

		/// <summary>
		/// For display use. This gets the height of the image in pixels. The image height generally corresponds to the thumbnail size.
		/// If the thumbnail is actually the full size of the image, then you will want to set the reported image height (to the actual full
		/// image size expected by DCF specifications).
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/ImageLength/get_set/*'/>
		public uint? ImageLength
		{
			get { return GetRootTree().GetUInt32(ImGearTIFTagIDs.IMAGE_HEIGHT); }
			// This uses the same storage and read-back as ImageWidth, keyed by the image-height
			// tag.
			set { GetRootTree().SetInt16(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.IMAGE_HEIGHT, value); ; }
		}

		/// <summary>
		/// Determines whether or not posterization/color banding is used in the image and if so, by how many bits.
		/// <para>For RGB color images this would be an array of 3 values, one for each band.</para>
		/// <para>Note: Because this is temporarily being mapped onto the ImGearTIFImageBase class you cannot change the number of values here even if you add an ImGearTIFImageBase to this EXIF object
		/// because all the samples-per-pixel data is in the TIF object.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/BitsPerSample/get_set/*'/>
		public UInt16[] BitsPerSample
		{
			get { return GetRootTree().GetUInt16Array(ImGearTIFTagIDs.BITS_PER_SAMPLE); }
			set { GetRootTree().SetUInt16Array(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.BITS_PER_SAMPLE, value); }
		}

		/// <summary>
		/// Specifies the compression used on the image.
		/// <para>Mapped to the ImGearTIFImageBase attribute that has the same name. This actually affects the underlying TIF.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/Compression/get_set/*'/>
		public ImGearTIFFCompression? Compression
		{
			// Casting a null ushort? to the nullable enum yields null, so an absent tag reads as
			// null, not as enum value zero.
			get { return (ImGearTIFFCompression?)GetRootTree().GetUInt16(ImGearTIFTagIDs.COMPRESSION); }
			// The enum is cast to ushort? so that null stays null. Any ushort stored this way
			// reads back through the same cast in the getter.
			set { GetRootTree().SetInt16(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.COMPRESSION, (ushort?)value); }
		}

		/// <summary>
		/// Specifies the pixel composition. This indicates what the black and white point values are, how to depict a plane or multiple planes etc.
		/// <para>Mapped to the ImGearTIFImageBase attribute that has the same name. This actually affects the underlying TIF.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/PhotometricInterpretation/get_set/*'/>
		public ImGearTIFFPhotoInterpretation? PhotometricInterpretation
		{
			// The explicit null test gives the same result as the direct nullable cast used by the
			// other enum getters.
			get { ushort? n = GetRootTree().GetUInt16(ImGearTIFTagIDs.PHOTO_INTERP); return (n == null) ? (ImGearTIFFPhotoInterpretation?)null : (ImGearTIFFPhotoInterpretation?)n; }
			// Nullable enum cast keeps null as null when writing the tag.
			set { GetRootTree().SetInt16(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.PHOTO_INTERP, (ushort?)value); } 
		}

		/// <summary>
		/// Gets or sets the description of the image.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/ImageDescription/get_set/*'/>
		public string ImageDescription
		{
			get { return GetRootTree().GetString(ImGearTIFTagIDs.DESCRIPTION); }
			set { GetRootTree().SetString(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.DESCRIPTION, value); }
		}

		/// <summary>
		/// Gets or sets the name of the device manufacturer. This tag name conflicts with the ImGearTIFFDecoder property called Vendor (this tag is not the ImGearTIFFDecoder Vendor tag).
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/Make/get_set/*'/>
		public string Make
		{
			get { return GetRootTree().GetString(ImGearTIFTagIDs.MAKE); }
			set { GetRootTree().SetString(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.MAKE, value); }
		}

		/// <summary>
		/// Gets or sets the model name of the device.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/Model/get_set/*'/>
		public string Model
		{
			get { return GetRootTree().GetString(ImGearTIFTagIDs.MODEL); }
			set { GetRootTree().SetString(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.MODEL, value); }
		}
			
		/// <summary>
		/// Returns the offsets for the strips in the file. This is an array of UInt32 values. The number of strips is equal to the number of values in StripOffsets. (so there is one StripOffsets value per strip)
		/// <para>Note: If there are more than 4,294,967,295 bytes in the file it won't be able to contain all the strip offsets.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/StripOffsets/get_set/*'/>
		public uint[] StripOffsets
		{
			get { return GetRootTree().GetUInt32Array(ImGearTIFTagIDs.STRIP_OFFSETS); }
			// Strip offsets and byte counts are kept as separate arrays. They are expected to have
			// one entry per strip each, and nothing here checks that their lengths match.
			set { GetRootTree().SetUInt32Array(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.STRIP_OFFSETS, value); ; }
		}

		/// <summary>
		/// The orientation of the image with respect to the rows and columns.
		/// <para>Mapped to the ImGearTIFFEncoder attribute of the same name. This actually affects the underlying TIF.</para>
		/// <para>This is a required tag for EXIF, so you can transfer the orientation without mapping this tag if you like.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/Orientation/get_set/*'/>
		public ImGearTIFFOrientation? Orientation
		{
			get { return (ImGearTIFFOrientation?)GetRootTree().GetUInt16(ImGearTIFTagIDs.ORIENTATION); }
			set { GetRootTree().SetInt16(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.ORIENTATION, (ushort?)value); }
		}

		/// <summary>
		/// The number of components or planes per pixel.
		/// <para>Note: Because this is temporarily being mapped onto the ImGearTIFImageBase class you cannot change the number of values here even if you add an ImGearTIFImageBase to this EXIF object
		/// because all the samples-per-pixel data is in the TIF object.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/SamplesPerPixel/get_set/*'/>
		public ushort? SamplesPerPixel
		{
			get { return GetRootTree().GetUInt16(ImGearTIFTagIDs.SAMPLES_PER_PIXEL); }
			set { GetRootTree().SetInt16(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.SAMPLES_PER_PIXEL, value); }
		}

		/// <summary>
		/// Determines the number of consecutive rows each strip contains defining the size of the strip.
		/// <para>If the value for <see cref="StripOffsets"/> does not match the data in the file, the result of this field will be unpredictable.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/RowsPerStrip/get_set/*'/>
		public uint? RowsPerStrip
		{
			get { return GetRootTree().GetUInt32(ImGearTIFTagIDs.ROWS_PER_STRIP); }
			// RowsPerStrip is read with GetUInt32, so it keeps the full unsigned 32-bit range.
			set { GetRootTree().SetInt16(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.ROWS_PER_STRIP, value); }
		}

		/// <summary>
		/// For uncompressed images, this gets the number of bytes for each of the corresponding strips.
		/// <para>For compressed images, the tag does not give the storage required to hold the uncompressed strips, rather, it gives the number of bytes in each (hence the "Counts") strip.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/StripByteCount/get_set/*'/>
		public uint[] StripByteCounts
		{
			get { return GetRootTree().GetUInt32Array(ImGearTIFTagIDs.STRIP_BYTE_COUNT); }
			set { GetRootTree().SetUInt32Array(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.STRIP_BYTE_COUNT, value); }
		}

		/// <summary>
		/// Gets the number of pixels per <see cref="ResolutionUnit"/> in the <see cref="ImageWidth"/> direction.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/XResolution/get_set/*'/>
		public ImGearRationalUInt? XResolution
		{
			get { return GetRootTree().GetRationalUInt(ImGearTIFTagIDs.X_RES); }
			// Resolution is stored as an unsigned rational. A null value is passed to the tree as
			// it is and never becomes zero.
			set { GetRootTree().SetInt16(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.X_RES, value); }
		}

		/// <summary>
		/// Gets the number of pixels per <see cref="ResolutionUnit"/> in the <see cref="ImageLength"/> direction.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/YResolution/get_set/*'/>
		public ImGearRationalUInt? YResolution
		{
			get { return GetRootTree().GetRationalUInt(ImGearTIFTagIDs.Y_RES); }
			set { GetRootTree().SetInt16(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.Y_RES, value); }
		}

		/// <summary>
		/// Specifies how the components of each pixel are stored.
		/// <para>Mapped to the ImGearTIFFDEncoder attribute of the same name. This actually affects the underlying TIF.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/PlanarConfig/get_set/*'/>
		public ImGearTIFFPlanarConfig? PlanarConfig
		{
			get { return (ImGearTIFFPlanarConfig?)GetRootTree().GetUInt16(ImGearTIFTagIDs.PLANAR_CONFIG); }
			// The enum is cast to ushort? before storing, matching the nullable cast in the
			// getter.
			set { GetRootTree().SetInt16(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.PLANAR_CONFIG, (ushort?)value); } 
		}

		/// <summary>
		/// Specifies the resolution unit of the x-resolution and y-resolution.
		/// <para>If the X and Y resolution are both set (this is a required tag in <see cref="ImGearFormats.EXIF"/>), then updating this property should not change the image.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearTIFEncoder/ResolutionUnit/get_set/*'/>
		public ImGearTIFFResolutionUnit? ResolutionUnit
		{
			get { return (ImGearTIFFResolutionUnit?)GetRootTree().GetUInt16(ImGearTIFTagIDs.RES_UNIT); }
			// The unit applies to both XResolution and YResolution. Changing it alone reinterprets
			// both values without rescaling them.
			set { GetRootTree().SetInt16(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.RES_UNIT, (ushort?)value); }
		}

		/// <summary>
		/// Gets the transfer function.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/TransferFunction/get_set/*'/>
		public UInt16[] TransferFunction
		{
			get { return GetRootTree().GetUInt16Array(ImGearTIFTagIDs.TRANSFER_FUNC); }
			set { GetRootTree().SetUInt16Array(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.TRANSFER_FUNC, value); }
		}

		/// <summary>
		/// Gets or sets the name and version number of the software package that created the image.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/Software/get_set/*'/>
		public string Software
		{
			get { return GetRootTree().GetString(ImGearTIFTagIDs.SOFTWARE); }
			set { GetRootTree().SetString(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.SOFTWARE, value); }
		}

		/// <summary>
		/// This image creation tag contains the date and time of the creation of the image.
		/// <para>This is a 20 byte ASCII string (19 printable characters plus an end of string character) that indicates the date as well as the time. 
		/// This is useful for display and indexing purposes.</para>
		/// <para>A typical example might be 2001:07:25 15:36:05</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/DateTime/get_set/*'/>
		public string DateTime
		{
			get { return GetRootTree().GetString(ImGearTIFTagIDs.DATE_TIME); }
			// The string is stored as given. Its length and the "YYYY:MM:DD HH:MM:SS" layout are
			// not checked here.
			set { GetRootTree().SetString(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.DATE_TIME, value); }
		}

		/// <summary>
		/// This image creation tag specifies the name of the person who created the image.
		/// <para>When the field is left blank, it is treated as unknown.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/Artist/get_set/*'/>
		public string Artist
		{
			get { return GetRootTree().GetString(ImGearTIFTagIDs.ARTIST); }
			set { GetRootTree().SetString(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.ARTIST, value); }
		}

		/// <summary>
		/// This image creation tag contains an array of two rational values that are the X and Y chromaticity coordinates of the white point according to <see cref="ImGearCIE"/>.
		/// <para>This tag contains an array of two rational values that are the X and Y chromaticity coordinates of the white point according to <see cref="ImGearCIE"/>.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/WhitePoint/get_set/*'/>
		public ImGearRationalUInt[] WhitePoint
		{
			get { return GetRootTree().GetRationalUIntArray(ImGearTIFTagIDs.WHITE_POINT); }
			set { GetRootTree().SetRationalUIntArray(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.WHITE_POINT, value); }
		}

		/// <summary>
		/// This image creation tag contains an array of six rational values that form the chromaticities of the primary color values. There are a total of three different primary colors.
		/// <para>An array of six rational values, two values (x,y) per primary color value, that are defined in <see cref="ImGearCIE"/>.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/PrimaryChromaticities/get_set/*'/>
		public ImGearRationalUInt[] PrimaryChromaticities
		{
			get { return GetRootTree().GetRationalUIntArray(ImGearTIFTagIDs.PRIMARY_CHROMA); }
			set { GetRootTree().SetRationalUIntArray(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.PRIMARY_CHROMA, value); }
		}

		/// <summary>
		/// This tag is used for JPEG compressed data.
		/// <para>Gets the offset to the compressed data of the image in the file. This value equals the number of bytes between the start of the TIFF header and the extent of the compressed data. 
		/// Note that for newly ADDED JPEG data, ImGear totally ignores this tag and creates new offsets. It is basically a function call for information about the JPEG component of the file.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/JPEGInterchangeFormat/get_set/*'/>
		public uint? JPEGInterchangeFormat
		{
			get { return GetRootTree().GetUInt32(ImGearTIFTagIDs.JPEG_INTERCHANGE); }
			// This offset and the length below are stored as plain 32-bit values. Nothing here
			// keeps them consistent with the actual compressed data.
			set { GetRootTree().SetInt16(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.JPEG_INTERCHANGE, value); }
		}

		/// <summary>
		/// This tag is used for JPEG compressed data.
		/// <para>Gets the number of bytes the compressed image data occupies. This value equals the number of bytes between the start of the TIFF header and the extent of the compressed data. 
		/// This is basically a function call for information about the JPEG component of the file.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/JPEGInterchangeFormatLength/get_set/*'/>
		public uint? JPEGInterchangeFormatLength
		{
			get { return GetRootTree().GetUInt32(ImGearTIFTagIDs.JPEG_INTERCHANGE_LEN); }
			set { GetRootTree().SetInt16(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.JPEG_INTERCHANGE_LEN, value); }
		}

		/// <summary>
		/// This tag is used for YCbCr encoded images using JPEG compression or high resolution TIFF files.
		/// <para>Returns a group of three values that are the ratios (since these values are rationals) used to convert from <see cref="ImGearCIE"/> RGB to <see cref="ImGearCIE"/> YCbCr.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/YCbCrCoefficients/get_set/*'/>
		public ImGearRationalUInt[] YCbCrCoefficients
		{
			get { return GetRootTree().GetRationalUIntArray(ImGearTIFTagIDs.YCBCR_COEFFICIENTS); }
			set { GetRootTree().SetRationalUIntArray(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.YCBCR_COEFFICIENTS, value); }
		}

		/// <summary>
		/// This tag is used for YCbCr encoded images.
		/// <para>This tag defines the sampling ratio of chrominance components in relation to the luminance component. In the case of JPEG compressed data a JPEG marker is used instead of this tag.</para>
		/// <para>Returns an array of UInt16 (usually one value initially) where the first value is the value of YCbCrSubSampleHoriz [horizontal sample] and the second one is the value of YCbCrSubSampleVert [vertical sample].</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/YCbCrSubSampling/get_set/*'/>
		public UInt16[] YCbCrSubSampling
		{
			get { return GetRootTree().GetUInt16Array(ImGearTIFTagIDs.YCBCR_SUBSAMPLING); }
			// Subsampling is an array, usually holding the horizontal value first and the vertical
			// value second. Its length is not checked.
			set { GetRootTree().SetUInt16Array(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.YCBCR_SUBSAMPLING, value); }
		}

		/// <summary>
		/// This tag is used for YCbCr encoded images.
		/// <para>Specifies the positioning of subsampled chrominance components in relation to the luminance component to match that of a particular authoring environment.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/YCbCrPositioning/get_set/*'/>
		public UInt16? YCbCrPositioning
		{
			get { return GetRootTree().GetUInt16(ImGearTIFTagIDs.YCBCR_POS); }
			set { GetRootTree().SetInt16(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.YCBCR_POS, value); }
			
		}

		/// <summary>
		/// Gets the reference black and white point values.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/ReferenceBlackWhite/get_set/*'/>
		public uint[] ReferenceBlackWhite
		{
			get { return GetRootTree().GetUInt32Array(ImGearTIFTagIDs.REFERENCE_BLACK_WHITE); }
			set { GetRootTree().SetUInt32Array(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.REFERENCE_BLACK_WHITE, value); }
		}

		/// <summary>
		/// Gets or sets the copyright notice of the person or organization that claims the copyright of the image.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/Copyright/get_set/*'/>
		public string Copyright
		{
			get { return GetRootTree().GetString(ImGearTIFTagIDs.COPYRIGHT); }
			set { GetRootTree().SetString(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.COPYRIGHT, value); }
		}

		/// <summary>
		/// Gets and sets the data. The format should look as the demands of a *.icc file. The location should be stored here.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/InterColorProfile/get_set/*'/>
		public byte[] InterColorProfile
		{
			get { return GetRootTree().GetUInt8Array(ImGearTIFTagIDs.ICC_PROFILE); }
			// The ICC profile is stored as raw bytes with no validation of its contents.
			set { GetRootTree().SetUInt8Array(ImGearMetadataFormats.TIF, ImGearTIFTagIDs.ICC_PROFILE, value); }
		}

		#region EXIF Properties

		/// <summary>
		/// Gets or sets the EXIF version.
		/// <para>Note: This property is read-only in EXIF 1.1. In EXIF 2.0 (or higher) this property can be written.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/ExifVersion/get_set/*'/>
		public byte[] ExifVersion
		{
			// This is the pattern every camera-section getter follows. It returns null when the
			// section does not exist, so a missing section and a missing tag look the same to the
			// caller.
			get { return ExifTree != null ? ExifTree.GetUInt8Array(ImGearEXIFTagIDs.VERSION) : null; }
			// This is the pattern every camera-section setter follows. A non-null value creates
			// the section first and is then written. A null value never creates the section: if
			// the section is absent the assignment does nothing, and if it exists the null is
			// handed to the tree's setter for this tag.
			set { if (value != null) VerifyChildExists(); if (ExifTree != null) ExifTree.SetUInt8Array(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.VERSION, value); } 
		}

		/// <summary>
		/// Gets or sets the supported FlashPix version.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/FlashpixVersion/get_set/*'/>
		public byte[] FlashPixVersion
		{
			get { return ExifTree != null ? ExifTree.GetUInt8Array(ImGearEXIFTagIDs.FLASHPIXVERSION) : null; }
			set { if (value != null) VerifyChildExists(); if (ExifTree != null) ExifTree.SetUInt8Array(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.FLASHPIXVERSION, value); }
		}

		/// <summary>
		/// Gets or sets the color space information tag. Always ImGearEXIFColorSpace.sRGB if the image data is stored in the sRGB color space or the value is ImGearEXIFColorSpace.Uncalibrated if the image data is stored in the Uncalibrated color space.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/ColorSpace/get_set/*'/>
		public ImGearEXIFColorSpace? ColorSpace
		{
			get { return ExifTree != null ? (ImGearEXIFColorSpace?)ExifTree.GetUInt16(ImGearEXIFTagIDs.COLORSPACE) : null; }
			// Nullable enums test HasValue rather than comparing to null. The enum is cast to
			// ushort? so that a null value stays null instead of becoming zero.
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.COLORSPACE, (ushort?)value); } 
		}

		/// <summary>
		/// Gets or sets the specific information about the components.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/ComponentsConfiguration/get_set/*'/>
		public byte[] ComponentsConfiguration
		{
			get { return ExifTree != null ? ExifTree.GetUInt8Array(ImGearEXIFTagIDs.COMPONENTCONFIGURATION) : null; }
			set { if (value != null) VerifyChildExists(); if (ExifTree != null) ExifTree.SetUInt8Array(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.COMPONENTCONFIGURATION, value); }
		}

		/// <summary>
		/// Gets or sets information specific to compressed data. The compression mode used for a compressed image is indicated in unit bits per pixel.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/CompressedBitsPerPixel/get_set/*'/>
		public ImGearRationalUInt? CompressedBitsPerPixel
		{
			get { return ExifTree != null ? ExifTree.GetRationalUInt(ImGearEXIFTagIDs.COMPRESSEDBITSPERPIXEL) : null; }
			// Rational camera values are stored through the tree's SetInt16 overload for
			// rationals. Null is guarded by HasValue before the section is created.
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.COMPRESSEDBITSPERPIXEL, value); }
		}

		/// <summary>
		/// Gets or sets information specific to compressed data. It is the valid width of the meaningful image. If a JPEG marker is used in compressed data, this tag is ignored.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/PixelXDimension/get_set/*'/>
		public uint? PixelXDimension
		{
			get { return ExifTree != null ? ExifTree.GetUInt32(ImGearEXIFTagIDs.PIXELXDIMENSION) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.PIXELXDIMENSION, value); }
		}

		/// <summary>
		/// Gets or sets information specific to compressed data. It is the valid height of the meaningful image. If a JPEG marker is used in compressed data, this tag is ignored.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/PixelYDimension/get_set/*'/>
		public uint? PixelYDimension
		{
			get { return ExifTree != null ? ExifTree.GetUInt32(ImGearEXIFTagIDs.PIXELYDIMENSION) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.PIXELYDIMENSION, value); }
		}

		/// <summary>
		/// Gets or sets information specific to user comments.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/UserComment/get_set/*'/>
		public byte[] UserComment
		{
			get { return ExifTree != null ? ExifTree.GetUInt8Array(ImGearEXIFTagIDs.USERCOMMENT) : null; }
			set { if (value != null) VerifyChildExists(); if (ExifTree != null) ExifTree.SetUInt8Array(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.USERCOMMENT, value); }
		}

		/// <summary>
		/// Gets or sets information specific to related audio file.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/RelatedSoundFile/get_set/*'/>
		public string RelatedSoundFile
		{
			get { return ExifTree != null ? ExifTree.GetString(ImGearEXIFTagIDs.RELATEDSOUNDFILE) : null; }
			set { if (value != null) VerifyChildExists(); if (ExifTree != null) ExifTree.SetString(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.RELATEDSOUNDFILE, value); }
		}

		/// <summary>
		/// Gets or sets the date and the time the original image data was generated.
		/// <para>For a digital still camera the date and time the picture was taken are recorded.</para>
		/// <para>The format is "YYYY:MM:DD HH:MM:SS" with time shown in 24-hour format, and the date and time separated by one blank character (0x2000).</para>
		/// <para>When the date and time are unknown, all the character spaces except colons (":") should be filled with blank characters, or else the Interoperability field should record 
		/// "7" only. When the date and time are completely unknown, all the character spaces including colons (":") should be filled with blank characters, or else the Interoperability field should 
		/// record "7" only.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/DateTimeOriginal/get_set/*'/>
		public string DateTimeOriginal
		{
			get { return ExifTree != null ? ExifTree.GetString(ImGearEXIFTagIDs.DATETIMEORIGINAL) : null; }
			set { if (value != null) VerifyChildExists(); if (ExifTree != null) ExifTree.SetString(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.DATETIMEORIGINAL, value); }
		}

		/// <summary>
		/// Gets or sets the date and the time the image data was stored as digital data.
		/// <para>If, for example, an image is captured by a digital still camera and at the same time the file is recorded, then del-time dt-ime original dt-ime will be the same.</para>
		/// <para>The format is "YYYY:MM:DD HH:MM:SS" with time shown in 24-hour format, and the date and time separated by one blank character (0x2000).</para>
		/// <para>When the date and time are unknown, all the character spaces except colons (":") should be filled with blank characters, or else the Interoperability field should record 
		/// "7" only. When the date and time are completely unknown, all the character spaces including colons (":") should be filled with blank characters, or else the Interoperability field should 
		/// record "7" only.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/DateTimeDigitized/get_set/*'/>
		public string DateTimeDigitized
		{
			get { return ExifTree != null ? ExifTree.GetString(ImGearEXIFTagIDs.DATETIMEDIGITIZED) : null; }
			set { if (value != null) VerifyChildExists(); if (ExifTree != null) ExifTree.SetString(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.DATETIMEDIGITIZED, value); }
		}

		/// <summary>
		/// Gets or sets the fractions of seconds for the <see cref="DateTime"/> tag.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/SubSecTime/get_set/*'/>
		public string SubSecTime
		{
			get { return ExifTree != null ? ExifTree.GetString(ImGearEXIFTagIDs.SUBSECTIME) : null; }
			set { if (value != null) VerifyChildExists(); if (ExifTree != null) ExifTree.SetString(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.SUBSECTIME, value); }
		}

		/// <summary>
		/// Gets or sets the fractions of seconds for the <see cref="DateTimeOriginal"/> tag.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/SubSecTimeOriginal/get_set/*'/>
		public string SubSecTimeOriginal
		{
			get { return ExifTree != null ? ExifTree.GetString(ImGearEXIFTagIDs.SUBSECTIMEORIGINAL) : null; }
			set { if (value != null) VerifyChildExists(); if (ExifTree != null) ExifTree.SetString(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.SUBSECTIMEORIGINAL, value); }
		}

		/// <summary>
		/// Gets or sets the fractions of seconds for the <see cref="DateTimeDigitized"/> tag.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/SubSecTimeDigitized/get_set/*'/>
		public string SubSecTimeDigitized
		{
			get { return ExifTree != null ? ExifTree.GetString(ImGearEXIFTagIDs.SUBSECTIMEDIGITIZED) : null; }
			set { if (value != null) VerifyChildExists(); if (ExifTree != null) ExifTree.SetString(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.SUBSECTIMEDIGITIZED, value); }
		}

		/// <summary>
		/// Gets or sets the exposure time, given in seconds (sec).
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/ExposureTime/get_set/*'/>
		public ImGearRationalUInt? ExposureTime
		{
			get { return ExifTree != null ? ExifTree.GetRationalUInt(ImGearEXIFTagIDs.EXPOSURETIME) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.EXPOSURETIME, value); }
		}

		/// <summary>
		/// Gets or sets the F value
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/FNumber/get_set/*'/>
		public ImGearRationalUInt? FNumber
		{
			get { return ExifTree != null ? ExifTree.GetRationalUInt(ImGearEXIFTagIDs.FNUMBER) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.FNUMBER, value); }
		}

		/// <summary>
		/// Gets or sets The class of the program used by the camera to set exposure when the picture was taken.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/ExposureProgram/get_set/*'/>
		public ImGearEXIFExposureProgram? ExposureProgram
		{
			get { return ExifTree != null ? (ImGearEXIFExposureProgram?)ExifTree.GetUInt16(ImGearEXIFTagIDs.EXPOSUREPROGRAM) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.EXPOSUREPROGRAM, (ushort?)value); } 
		}

		/// <summary>
		/// Gets or sets the spectral sensitivity of each channel of the camera used.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/SpectralSensitivity/get_set/*'/>
		public string SpectralSensitivity
		{
			get { return ExifTree != null ? ExifTree.GetString(ImGearEXIFTagIDs.SPECTRALSENSITIVITY) : null; }
			set { if (value != null) VerifyChildExists(); if (ExifTree != null) ExifTree.SetString(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.SPECTRALSENSITIVITY, value); }
		}

		/// <summary>
		/// Gets or sets the ISO speed and ISO latitude of the camera or input device as specified in ISO 12232.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/ISOSpeedRatings/get_set/*'/>
		public UInt16[] ISOSpeedRatings
		{
			get { return ExifTree != null ? ExifTree.GetUInt16Array(ImGearEXIFTagIDs.ISOSPEEDRATING) : null; }
			set { if (value != null) VerifyChildExists(); if (ExifTree != null) ExifTree.SetUInt16Array(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.ISOSPEEDRATING, value); }
		}

		/// <summary>
		/// Gets or sets the Opto-Electoric convers factor (OECF) specified in ISO 14524. <see cref="byte"/>[] contains raw data.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/OECF/get_set/*'/>
		public byte[] OECF
		{
			get { return ExifTree != null ? ExifTree.GetUInt8Array(ImGearEXIFTagIDs.OECF) : null; }
			set { if (value != null) VerifyChildExists(); if (ExifTree != null) ExifTree.SetUInt8Array(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.OECF, value); }
		}

		/// <summary>
		/// Gets or sets the shutter speed. The unit is the APEX (Additive System of Photographic Exposure) setting.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/ShutterSpeedValue/get_set/*'/>
		public ImGearRationalInt? ShutterSpeedValue
		{
			get { return ExifTree != null ? ExifTree.GetRationalInt(ImGearEXIFTagIDs.SHUTTERSPEEDVALUE) : null; }
			// Shutter speed, brightness and exposure bias are signed rationals because their
			// values can be negative. The aperture values and the other rationals here are
			// unsigned.
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.SHUTTERSPEEDVALUE, value); }
		}

		/// <summary>
		/// Gets or sets the lens aperture. The unit is the APEX (Additive System of Photographic Exposure) setting.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/ApertureValue/get_set/*'/>
		public ImGearRationalUInt? ApertureValue
		{
			get { return ExifTree != null ? ExifTree.GetRationalUInt(ImGearEXIFTagIDs.APERTUREVALUE) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.APERTUREVALUE, value); }
		}

		/// <summary>
		/// Gets or sets the value of brightness.The unit is the APEX (Additive System of Photographic Exposure) setting.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/BrightnessValue/get_set/*'/>
		public ImGearRationalInt? BrightnessValue
		{
			get { return ExifTree != null ? ExifTree.GetRationalInt(ImGearEXIFTagIDs.BRIGHTNESSVALUE) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.BRIGHTNESSVALUE, value); }
		}

		/// <summary>
		/// Gets or sets the exposure bias. The units is the APEX (Additive System of Photographic Exposure) setting.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/ExposureBiasValue/get_set/*'/>
		public ImGearRationalInt? ExposureBiasValue
		{
			get { return ExifTree != null ? ExifTree.GetRationalInt(ImGearEXIFTagIDs.EXPOSUREBIASVALUE) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.EXPOSUREBIASVALUE, value); }
		}

		/// <summary>
		/// Gets or sets the smallest F number of the lens. The unit is the APEX (Additive System of Photographic Exposure) setting.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/MaxApertureValue/get_set/*'/>
		public ImGearRationalUInt? MaxApertureValue
		{
			get { return ExifTree != null ? ExifTree.GetRationalUInt(ImGearEXIFTagIDs.MAXAPERTUREVALUE) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.MAXAPERTUREVALUE, value); }
		}

		/// <summary>
		/// Gets or sets the distance to the subject, given in meters.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/SubjectDistance/get_set/*'/>
		public ImGearRationalUInt? SubjectDistance
		{
			get { return ExifTree != null ? ExifTree.GetRationalUInt(ImGearEXIFTagIDs.SUBJECTDISTANCE) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.SUBJECTDISTANCE, value); }
		}

		/// <summary>
		/// Gets or sets the metering mode.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/MeteringMode/get_set/*'/>
		public ImGearEXIFMeteringMode? MeteringMode
		{
			get { return ExifTree != null ? (ImGearEXIFMeteringMode?)ExifTree.GetUInt16(ImGearEXIFTagIDs.METERINGMODE) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.METERINGMODE, (ushort?)value); }
		}

		/// <summary>
		/// Gets or sets the kind of light source.
		/// If the camera cannot identify the type of light source, it is reported as ImGearEXIFLightSource.Unknown.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/LightSource/get_set/*'/>
		public ImGearEXIFLightSource? LightSource
		{
			get { return ExifTree != null ? (ImGearEXIFLightSource?)ExifTree.GetUInt16(ImGearEXIFTagIDs.LIGHTSOURCE) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.LIGHTSOURCE, (ushort?)value); }
		}

		/// <summary>
		/// Gets or sets the status of flash when the image was shot.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/Flash/get_set/*'/>
		public ushort? Flash
		{
			get { return ExifTree != null ? ExifTree.GetUInt16(ImGearEXIFTagIDs.FLASH) : null; }
			// Flash is kept as a raw ushort rather than an enum, so callers must interpret the
			// bits themselves.
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.FLASH, value); }
		}

		/// <summary>
		/// Gets or sets the actual focal length (in millimeters) of the lens.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/FocalLength/get_set/*'/>
		public ImGearRationalUInt? FocalLength
		{
			get { return ExifTree != null ? ExifTree.GetRationalUInt(ImGearEXIFTagIDs.FOCALLENGTH) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.FOCALLENGTH, value); }
		}

		/// <summary>
		/// Gets or sets the strobe energy when the image was captured , in watt-seconds or beam candle power seconds.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/FlashEnergy/get_set/*'/>
		public ImGearRationalUInt? FlashEnergy
		{
			get { return ExifTree != null ? ExifTree.GetRationalUInt(ImGearEXIFTagIDs.FLASHENERGY) : null; }
			// Unlike its neighbours, this setter creates the camera section even when the value is
			// null and writes without a null guard on ExifTree. Assigning null therefore leaves an
			// otherwise empty section in the tree.
			set { VerifyChildExists(); ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.FLASHENERGY, value); }
		}

		/// <summary>
		/// Gets or sets information specific to the image sensor. <see cref="byte"/>[] contains the value of the camera's frequency response.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/SpatialFrequencyResponse/get_set/*'/>
		public byte[] SpatialFrequencyResponse
		{
			get { return ExifTree != null ? ExifTree.GetUInt8Array(ImGearEXIFTagIDs.SPATIALFREQUENCYRESPONSE) : null; }
			set { if (value != null) VerifyChildExists(); if (ExifTree != null) ExifTree.SetUInt8Array(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.SPATIALFREQUENCYRESPONSE, value); }
		}

		/// <summary>
		/// Gets or sets the number of pixels per resolution unit in the FocalPlaneXResolution direction.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/FocalPlaneXResolution/get_set/*'/>
		public ImGearRationalUInt? FocalPlaneXResolution
		{
			get { return ExifTree != null ? ExifTree.GetRationalUInt(ImGearEXIFTagIDs.FOCALPLANEXRESOLUTION) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.FOCALPLANEXRESOLUTION, value); }
		}

		/// <summary>
		/// Gets or sets the number of pixels per resolution unit in the FocalPlaneYResolution direction.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/FocalPlaneYResolution/get_set/*'/>
		public ImGearRationalUInt? FocalPlaneYResolution
		{
			get { return ExifTree != null ? ExifTree.GetRationalUInt(ImGearEXIFTagIDs.FOCALPLANEYRESOLUTION) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.FOCALPLANEYRESOLUTION, value); }
		}

		/// <summary>
		/// Gets or sets the unit for measuring the FocalPlaneXResolution and FocalPlaneYResolution tag values.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/FocalPlaneResolutionUnit/get_set/*'/>
		public ImGearTIFFResolutionUnit? FocalPlaneResolutionUnit
		{
			get { return ExifTree != null ? (ImGearTIFFResolutionUnit?)ExifTree.GetUInt16(ImGearEXIFTagIDs.FOCALPLANERESOLUTIONUNIT) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.FOCALPLANERESOLUTIONUNIT, (ushort?)value); } 
		}

		/// <summary>
		/// Gets or sets the subject location.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/SubjectLocation/get_set/*'/>
		public UInt16[] SubjectLocation
		{
			get { return ExifTree != null ? ExifTree.GetUInt16Array(ImGearEXIFTagIDs.SUBJECTLOCATION) : null; }
			set { if (value != null) VerifyChildExists(); if (ExifTree != null) ExifTree.SetUInt16Array(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.SUBJECTLOCATION, value); }
		}

		/// <summary>
		/// Gets or sets the symbol of <see cref="ExposureIndex"/> selected instead of the recommended exposure index in ISO 12232 tag. If the sensitivity is automatically set, ISO Rating Tag is recorded. 
		/// If the recommended exposure index is selected manually, ISO Rating Tag and ExposureIndex Tag are recorded. If the SOS or REI value is used, 
		/// ISO Rating Tag and ExposureIndex Tag can be omitted.
		/// <para>The exposure indicator (EI) is what is set on the camera, which usually corresponds to the ISO, but not always.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/ExposureIndex/get_set/*'/>
		public ImGearRationalUInt? ExposureIndex
		{
			get { return ExifTree != null ? ExifTree.GetRationalUInt(ImGearEXIFTagIDs.EXPOSUREINDEX) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.EXPOSUREINDEX, value); }
		}

		/// <summary>
		/// Gets or sets the image sensor type on the camera or input device.
		/// If no sensor is detected, ImGearEXIFSensingMethod.Undefined is set.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/SensingMethod/get_set/*'/>
		public ImGearEXIFSensingMethod? SensingMethod
		{
			get { return ExifTree != null ? (ImGearEXIFSensingMethod?)ExifTree.GetUInt16(ImGearEXIFTagIDs.SENSINGMETHOD) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.SENSINGMETHOD, (ushort?)value); }
		}

		/// <summary>
		/// Gets or sets the image source.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/FileSource/get_set/*'/>
		public ImGearEXIFFileSource? FileSource
		{
			get { return ExifTree != null ? (ImGearEXIFFileSource?)ExifTree.GetUInt8(ImGearEXIFTagIDs.FILESOURCE) : null; }
			// FileSource is stored as a single byte, not as a 16-bit value. The getter reads it
			// back with GetUInt8, so both sides must keep the byte width to round-trip.
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.FILESOURCE, (byte?)value); }
		}

		/// <summary>
		/// Gets or sets the type of scene.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/SceneType/get_set/*'/>
		public ImGearEXIFSceneType? SceneType
		{
			get { return ExifTree != null ? (ImGearEXIFSceneType?)ExifTree.GetUInt8(ImGearEXIFTagIDs.SCENETYPE) : null; }
			// SceneType is stored as a single byte for the same reason as FileSource, and is read
			// back with GetUInt8.
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.SCENETYPE, (byte?)value); }
		}

		/// <summary>
		/// Gets or sets the color filter array geometric pattern of the image sensor when a one-chip color area sensor is used. It does not apply to all sensing methods.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/CFAPattern/get_set/*'/>
		public byte[] CFAPattern
		{
			get { return ExifTree != null ? ExifTree.GetUInt8Array(ImGearEXIFTagIDs.CFAPATTERN) : null; }
			set { if (value != null) VerifyChildExists(); if (ExifTree != null) ExifTree.SetUInt8Array(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.CFAPATTERN, value); }
		}

		/// <summary>
		/// Gets or sets the location and area of main subject in the overall scene.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/SubjectArea/get_set/*'/>
		public UInt16[] SubjectArea
		{
			get { return ExifTree != null ? ExifTree.GetUInt16Array(ImGearEXIFTagIDs.SUBJECTAREA) : null; }
			set { if (value != null) VerifyChildExists(); if (ExifTree != null) ExifTree.SetUInt16Array(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.SUBJECTAREA, value); }
		}

		/// <summary>
		/// Gets or sets the use of special processing in image data.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/CustomRendered/get_set/*'/>
		public ImGearEXIFCustomRendered? CustomRendered
		{
			get { return ExifTree != null ? (ImGearEXIFCustomRendered?)ExifTree.GetUInt16(ImGearEXIFTagIDs.CUSTOMRENDERED) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.CUSTOMRENDERED, (ushort?)value); }
		}

		/// <summary>
		/// Gets or sets the exposure mode setting of the digital still camera.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/ExposureMode/get_set/*'/>
		public ImGearEXIFExposureMode? ExposureMode
		{
			get { return ExifTree != null ? (ImGearEXIFExposureMode?)ExifTree.GetUInt16(ImGearEXIFTagIDs.EXPOSUREMODE) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.EXPOSUREMODE, (ushort?)value); }
		}

		/// <summary>
		/// Gets or sets the white balance mode set when the image was shot.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/WhiteBalance/get_set/*'/>
		public ImGearEXIFWhiteBalanceMode? WhiteBalance
		{
			get { return ExifTree != null ? (ImGearEXIFWhiteBalanceMode?)ExifTree.GetUInt16(ImGearEXIFTagIDs.WHITEBALANCE) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.WHITEBALANCE, (ushort?)value); }
		}

		/// <summary>
		/// Gets or sets the digital zoom ratio when the image was shot.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/DigitalZoomRatio/get_set/*'/>
		public ImGearRationalUInt? DigitalZoomRatio
		{
			get { return ExifTree != null ? ExifTree.GetRationalUInt(ImGearEXIFTagIDs.DIGITALZOOMRATIO) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.DIGITALZOOMRATIO, value); }
		}

		/// <summary>
		/// Gets or sets the equivalent focal length assuming a sensor size of 35mm film. The value is not exact: it is the focal length value you have to apply while using a 35mm camera in order to get the image angle corresponding to that of the digital camera.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/FocalLengthIn35mmFilm/get_set/*'/>
		public UInt16? FocalLengthIn35mmFilm
		{
			get { return ExifTree != null ? ExifTree.GetUInt16(ImGearEXIFTagIDs.FOCALLENGTHIN35MMFILM) : null; }
			// This value is a plain ushort in millimetres, not a rational like FocalLength.
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.FOCALLENGTHIN35MMFILM, value); }
		}

		/// <summary>
		/// Gets or sets the type of scene that was shot.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/SceneCaptureType/get_set/*'/>
		public UInt16? SceneCaptureType
		{
			get { return ExifTree != null ? ExifTree.GetUInt16(ImGearEXIFTagIDs.SCENECAPTURETYPE) : null; }
			// SceneCaptureType is exposed as a raw ushort, not as an enum like the other mode
			// tags.
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.SCENECAPTURETYPE, value); }
		}

		/// <summary>
		/// Gets or sets the degree of overall image gain adjustment.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/GainControl/get_set/*'/>
		public ImGearEXIFGainControl? GainControl
		{
			get { return ExifTree != null ? (ImGearEXIFGainControl?)ExifTree.GetUInt16(ImGearEXIFTagIDs.GAINCONTROL) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.GAINCONTROL, (ushort?)value); }
		}

		/// <summary>
		/// Gets or sets the direction of contrast processing applied by the camera when the image was shot.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/Contrast/get_set/*'/>
		public ImGearEXIFContrastMode? Contrast
		{
			get { return ExifTree != null ? (ImGearEXIFContrastMode?)ExifTree.GetUInt16(ImGearEXIFTagIDs.CONTRAST) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.CONTRAST, (ushort?)value); }
		}

		/// <summary>
		/// Gets or sets the direction of saturation processing applied by the camera when the image was shot.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/Saturation/get_set/*'/>
		public ImGearEXIFSaturationMode? Saturation
		{
			get { return ExifTree != null ? (ImGearEXIFSaturationMode?)ExifTree.GetUInt16(ImGearEXIFTagIDs.SATURATION) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.SATURATION, (ushort?)value); }
		}

		/// <summary>
		/// Gets or sets the direction of sharpness processing applied by the camera when the image was shot.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/Sharpness/get_set/*'/>
		public ImGearEXIFSharpnessMode? Sharpness
		{
			get { return ExifTree != null ? (ImGearEXIFSharpnessMode?)ExifTree.GetUInt16(ImGearEXIFTagIDs.SHARPNESS) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.SHARPNESS, (ushort?)value); }
		}

		/// <summary>
		/// Gets or sets the information on the picture-taking conditions of a particular camera model.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/DeviceSettingDescription/get_set/*'/>
		public byte[] DeviceSettingDescription
		{
			get { return ExifTree != null ? ExifTree.GetUInt8Array(ImGearEXIFTagIDs.DEVICESETTINGDESCRIPTION) : null; }
			set { if (value != null) VerifyChildExists(); if (ExifTree != null) ExifTree.SetUInt8Array(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.DEVICESETTINGDESCRIPTION, value); }
		}

		/// <summary>
		/// Gets or sets the distance to the subject.
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/SubjectDistanceRange/get_set/*'/>
		public ImGearEXIFSubjectDistanceRange? SubjectDistanceRange
		{
			get { return ExifTree != null ? (ImGearEXIFSubjectDistanceRange?)ExifTree.GetUInt16(ImGearEXIFTagIDs.SUBJECTDISTANCERANGE) : null; }
			set { if (value.HasValue) VerifyChildExists(); if (ExifTree != null) ExifTree.SetInt16(ImGearMetadataFormats.EXIF, ImGearEXIFTagIDs.SUBJECTDISTANCERANGE, (ushort?)value); }
		}


		#endregion

		/// <summary>
		/// Gets/Sets information about all GPS metadata for the image. Typically information is assigned automatically when an image is captured by a digital camera with a GPS input device.
		/// <para>Associating these pieces of information with images will enhance future accessibility and retrieval.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/GPS/get_set/*'/>
		public ImGearEXIFGPSMetadata GPS
		{
			// The GPS section is a direct child of the root tree, not of the camera section, so it
			// can exist without any camera attributes.
			get
			{
				// A null result means the image has no GPS section, and the getter returns null
				// rather than creating one.
				ImGearMetadataTree gpspTree = GetRootTree().Children.Find(ImGearEXIFGPSTagIDs.FORMAT);
				if (gpspTree != null)
				{
					// The wrapper is cached in the node's UserData, so repeated reads return the
					// same ImGearEXIFGPSMetadata instance. It is rebuilt only when UserData is
					// empty or holds an object of another type.
					if (gpspTree.UserData == null || !(gpspTree.UserData is ImGearEXIFGPSMetadata))
						gpspTree.UserData = new ImGearEXIFGPSMetadata(gpspTree);

					// Because UserData was just set or checked to be an ImGearEXIFGPSMetadata,
					// this "as" never yields null here.
					return gpspTree.UserData as ImGearEXIFGPSMetadata;
				}
				return null;
			}
			set
			{
				// Any existing child with this ID is removed first, so an assignment replaces the
				// section rather than adding a second one. A null assignment stops after this
				// removal.
				GetRootTree().Children.Remove(1101);

				// AddOrdered inserts the new section's own tree, so later edits through the
				// assigned object change this metadata directly.
				if (value != null)
					GetRootTree().Children.AddOrdered(value.GetRootTree());
			}
		}

		/// <summary>
		/// Gets information about all all Interoperability metadata for the image. Typically information is assigned automatically when an image is captured by a digital camera with an interoperability input device.
		/// <para>Associating these pieces of information with images will enhance future accessibility and retrieval. Transfer function data related to conversion can also be stored here.</para>
		/// </summary>
		/// <include file="../../../TIFMing Codes.xml" path='TIFMing/EXIF/ImGearEXIFMetadata/Interoperability/get_set/*'/>
		public ImGearEXIFInteropMetadata Interoperability
		{
			// Unlike GPS, the interoperability section lives under the camera section. With no
			// camera section there can be no interoperability data.
			get
			{
				// Returning early avoids dereferencing a missing camera section. This getter never
				// creates the section.
				if (ExifTree == null)
					return null;

				// Searches only the camera section's children, so interoperability data placed
				// directly under the root is not found here.
				ImGearMetadataTree parentTree = ExifTree.Children.Find(ImGearEXIFInterOpTagIDs.FORMAT);
				if (parentTree != null)
				{
					// The wrapper is cached in UserData in the same way as for GPS, so one
					// instance is shared across reads until the node's UserData changes type.
					if (parentTree.UserData == null || !(parentTree.UserData is ImGearEXIFInteropMetadata))
						parentTree.UserData = new ImGearEXIFInteropMetadata(parentTree);

					// UserData holds an ImGearEXIFInteropMetadata at this point, so the cast
					// succeeds.
					return parentTree.UserData as ImGearEXIFInteropMetadata;
				}
				return null;
			}
			set
			{
				// The old section can be removed only when the camera section already exists.
				// Assigning null with no camera section is therefore a no-op.
				if (ExifTree != null)
					ExifTree.Children.Remove(1102);

				if (value != null)
				{
					// The camera section must exist before the interoperability tree can be
					// attached under it. This call guarantees that ExifTree is non-null on the
					// next line.
					VerifyChildExists();
					// As with GPS, the assigned object's own tree is inserted in order, so it
					// stays linked to this metadata.
					ExifTree.Children.AddOrdered(value.GetRootTree());
				}
			}
		}

		#region Private Methods

		/// <summary>
		/// The camera section is looked up in the root's children on every access and never cached.
		/// A section added by VerifyChildExists, or one replaced in the tree from elsewhere, is
		/// therefore seen at once. The value is null until something creates the section.
		/// </summary>
		private ImGearMetadataTree ExifTree
		{
			// Find returns null when no child with this format ID exists. Every camera-section
			// getter relies on that to return null instead of throwing.
			get { return GetRootTree().Children.Find(ImGearEXIFTagIDs.FORMAT); }
		}

		/// <summary>
		/// Creates the camera (EXIF) section under the root only when none is there yet, so it is
		/// safe to call before every write. Setters call it only for a non-null value, which keeps
		/// reads and null assignments from adding an empty section to the tree.
		/// </summary>
		private void VerifyChildExists()
		{
			if (ExifTree == null)
				GetRootTree().Children.AddNode((ImGearMetadataNode)new ImGearMetadataTree(ImGearMetadataFormats.EXIF, Convert.ToInt32(ImGearEXIFTagIDs.FORMAT)));
		}

		#endregion
	}

}
