using System;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.TIF;

namespace ImageGear.Formats.EXIF
{

	/// <summary>
	/// Simplified Metadata Interface for EXIF.
	/// </summary>
	/// <remarks>
	/// 	<para> 
	/// The <see cref="ImGearEXIFMetadata"/> is a child class of the <see cref="ImGearFormatMetadata"/> class
	/// and provides a simplified way to manage the EXIF metadata tags.
    /// </para>
	/// <para>
	/// The GPS Tags are children of the root metadata node, and the InterOperability Tags are children of the main EXIF sub-IFD
	/// under the root metadata node.
	/// </para>
	///
	/// <para>For more information, see the <b><i>Working with File Formats and Compression Schemes</i></b> chapter of the 
    /// Administrator's Guide.
    /// </para>
	///
	/// <para><b><i>For more information on the TIFF-EXIF specification, see http://www.exif.org/Exif2-2.PDF</i></b>
	/// </para>		
	/// </remarks>
	public class ImGearEXIFMetadata : ImGearFormatMetadata
	{
		/// <summary>
		///     Instantiates a new instance of the <see cref="ImGearEXIFMetadata"/> class
		/// </summary>
		public ImGearEXIFMetadata() : base(new ImGearMetadataTree (ImGearMetadataFormats.EXIF, Convert.ToInt32(ImGearTIFTagIDs._undefined_metadata)))
		{
		}

		/// <summary>
		///     <para>Instantiates a new instance of the <see cref="ImGearEXIFMetadata"/> class, and pass a tree node to the base.
		///     </para>
		///     <para>
		///     This is an internal constructor for wrapping a new ImGearMetadata around an existing <see cref="ImGearMetadataTree"/>. 
		///     </para>
		/// </summary>
		/// <param name="Node">The metadata tree node to wrap.</param>	
		internal ImGearEXIFMetadata (ImGearMetadataTree Node) : base (Node)
		{
		}	

		/// <summary>
		/// Gets or sets the <i>Image Width</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="ImageWidth"/> property for more information on the <i>Image Width</i> tag.
		///</para>
		///</remarks>
		public uint? ImageWidth
		{
			// Root-level properties use the root node and the EXIF format id. Sub-IFD properties
			// further down use ExifNode and the EXIFFILE id, and the two must not be swapped.
			get{ return I.AB((Enum) ImGearTIFTagIDs.IMAGEWIDTH); }
			set{ I.BB (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.IMAGEWIDTH, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>Image Length</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="ImageLength"/> property for more information on the <i>Image Length</i> tag.
		///</para>
		///</remarks>
		public uint? ImageLength
		{
			get{ return I.AB((Enum) ImGearTIFTagIDs.IMAGELENGTH); }
			set{ I.BB (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.IMAGELENGTH, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>Bits Per Sample</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="BitsPerSample"/> property for more information on the <i>Bits Per Sample</i> tag.
		///</para>
		///</remarks>
		public ushort[] BitsPerSample
		{
			get{ return I.TB((Enum) ImGearTIFTagIDs.BITSPERSAMPLE); }
			set{ I.UB (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.BITSPERSAMPLE, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>Compression</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="Compression"/> property for more information on the <i>Compression</i> tag.
		///</para>
		///</remarks>
		public ImGearTIFFCompression? Compression
		{
			// Root-level tags like this one are read from the root node directly and need no EXIF
			// sub-IFD. A missing tag yields null rather than a default enum value.
			get{ ushort? Result = I.W ((Enum) ImGearTIFTagIDs.COMPRESSION);
				return Result.HasValue ?  (ImGearTIFFCompression) Result.GetValueOrDefault() : (ImGearTIFFCompression?) null;
			}
			// The setter writes under the EXIF format to the root node. Null is passed through
			// unchanged, and the enum is never mapped to 0.
			set{ I.X (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.COMPRESSION, value.HasValue ?  (ushort) value.GetValueOrDefault() : (ushort?) null); } 
		} 
	
		/// <summary>
		/// Gets or sets the <i>Photometric Interpretation</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="PhotometricInterpretation"/> property for more information on the <i>Photometric Interpretation</i> tag.
		///</para>
		///</remarks>
		public ImGearTIFFPhotoInterpretation? PhotometricInterpretation
		{
			get{ ushort? Result = I.W ((Enum) ImGearTIFTagIDs.PHOTOMETRICINTERPRETATION);
				return Result.HasValue ?  (ImGearTIFFPhotoInterpretation) Result.GetValueOrDefault() : (ImGearTIFFPhotoInterpretation?) null;
			}
			set{ I.X (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.PHOTOMETRICINTERPRETATION, value.HasValue ?  (ushort) value.GetValueOrDefault() : (ushort?) null); } 
		} 
	
		/// <summary>
		/// Gets or sets the <i>Image Description</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="ImageDescription"/> property for more information on the <i>Image Description</i> tag.
		///</para>
		///</remarks>
		public string ImageDescription
		{
			get{ return I.O((Enum) ImGearTIFTagIDs.IMAGEDESCRIPTION); }
			set{ I.P (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.IMAGEDESCRIPTION, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>Make</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="Make"/> property for more information on the <i>Make</i> tag.
		///</para>
		///</remarks>
		public string Make
		{
			get{ return I.O((Enum) ImGearTIFTagIDs.MAKE); }
			set{ I.P (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.MAKE, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>Model</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="Model"/> property for more information on the <i>Model</i> tag.
		///</para>
		///</remarks>
		public string Model
		{
			get{ return I.O((Enum) ImGearTIFTagIDs.MODEL); }
			set{ I.P (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.MODEL, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>Strip Offsets</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="StripOffsets"/> property for more information on the <i>Strip Offsets</i> tag.
		///</para>
		///</remarks>
		public uint[] StripOffsets
		{
			get{ return I.XB((Enum) ImGearTIFTagIDs.STRIPOFFSETS); }
			set{ I.YB (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.STRIPOFFSETS, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>Orientation</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="Orientation"/> property for more information on the <i>Orientation</i> tag.
		///</para>
		///</remarks>
		public ImGearTIFFOrientation? Orientation
		{
			get{ ushort? Result = I.W ((Enum) ImGearTIFTagIDs.ORIENTATION);
				return Result.HasValue ?  (ImGearTIFFOrientation) Result.GetValueOrDefault() : (ImGearTIFFOrientation?) null;
			}
			set{ I.X (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.ORIENTATION, value.HasValue ?  (ushort) value.GetValueOrDefault() : (ushort?) null); } 
		} 
	
		/// <summary>
		/// Gets or sets the <i>Samples Per Pixel</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="SamplesPerPixel"/> property for more information on the <i>Samples Per Pixel</i> tag.
		///</para>
		///</remarks>
		public ushort? SamplesPerPixel
		{
			get{ return I.W((Enum) ImGearTIFTagIDs.SAMPLESPERPIXEL); }
			set{ I.X (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.SAMPLESPERPIXEL, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>Rows Per Strip</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="RowsPerStrip"/> property for more information on the <i>Rows Per Strip</i> tag.
		///</para>
		///</remarks>
		public uint? RowsPerStrip
		{
			get{ return I.AB((Enum) ImGearTIFTagIDs.ROWSPERSTRIP); }
			set{ I.BB (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.ROWSPERSTRIP, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>Strip Byte Counts</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="StripByteCounts"/> property for more information on the <i>Strip Byte Counts</i> tag.
		///</para>
		///</remarks>
		public uint[] StripByteCounts
		{
			get{ return I.XB((Enum) ImGearTIFTagIDs.STRIPBYTECOUNTS); }
			set{ I.YB (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.STRIPBYTECOUNTS, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>XResolution</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="XResolution"/> property for more information on the <i>XResolution</i> tag.
		///</para>
		///</remarks>
		public ImGearRationalUInt? XResolution
		{
			get{ return I.IB((Enum) ImGearTIFTagIDs.XRESOLUTION); }
			set{ I.JB (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.XRESOLUTION, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>YResolution</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="YResolution"/> property for more information on the <i>YResolution</i> tag.
		///</para>
		///</remarks>
		public ImGearRationalUInt? YResolution
		{
			get{ return I.IB((Enum) ImGearTIFTagIDs.YRESOLUTION); }
			set{ I.JB (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.YRESOLUTION, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>Planar Configuration</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="PlanarConfig"/> property for more information on the <i>Planar Configuration</i> tag.
		///</para>
		///</remarks>
		public ImGearTIFFPlanarConfig? PlanarConfig
		{
			get{ ushort? Result = I.W ((Enum) ImGearTIFTagIDs.PLANARCONFIG);
				return Result.HasValue ?  (ImGearTIFFPlanarConfig) Result.GetValueOrDefault() : (ImGearTIFFPlanarConfig?) null;
			}
			set{I.X (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.PLANARCONFIG, value.HasValue ?  (ushort) value.GetValueOrDefault() : (ushort?) null); } 
		} 
	
		/// <summary>
		/// Gets or sets the <i>ResolutionUnit</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="ResolutionUnit"/> property for more information on the <i>ResolutionUnit</i> tag.
		///</para>
		///</remarks>
		public ImGearTIFFResolutionUnit? ResolutionUnit
		{
			get{ ushort? Result = I.W ((Enum) ImGearTIFTagIDs.RESOLUTIONUNIT);
				return Result.HasValue ?  (ImGearTIFFResolutionUnit) Result.GetValueOrDefault() : (ImGearTIFFResolutionUnit?) null;
			}
			set{ I.X (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.RESOLUTIONUNIT, value.HasValue ?  (ushort) value.GetValueOrDefault() : (ushort?) null); } 
		} 
	
		/// <summary>
		/// Gets or sets the <i>Transfer Function</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="TransferFunction"/> property for more information on the <i>Transfer Function</i> tag.
		///</para>
		///</remarks>
		public ushort[] TransferFunction
		{
			get{ return I.TB((Enum) ImGearTIFTagIDs.TRANSFERFUNCTION); }
			set{ I.UB (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.TRANSFERFUNCTION, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>Software</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="Software"/> property for more information on the <i>Software</i> tag.
		///</para>
		///</remarks>
		public string Software
		{
			get{ return I.O((Enum) ImGearTIFTagIDs.SOFTWARE); }
			set{ I.P (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.SOFTWARE, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>Date Time</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="DateTime"/> property for more information on the <i>Date Time</i> tag.
		///</para>
		///</remarks>
		public string DateTime
		{
			get{ return I.O((Enum) ImGearTIFTagIDs.DATETIME); }
			set{ I.P (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.DATETIME, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>Artist</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="Artist"/> property for more information on the <i>Artist</i> tag.
		///</para>
		///</remarks>
		public string Artist
		{
			get{ return I.O((Enum) ImGearTIFTagIDs.ARTIST); }
			set{ I.P (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.ARTIST, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>White Point</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="WhitePoint"/> property for more information on the <i>White Point</i> tag.
		///</para>
		///</remarks>
		public ImGearRationalUInt[] WhitePoint
		{
			get{ return I.BC((Enum) ImGearTIFTagIDs.WHITEPOINT); }
			set{ I.CC (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.WHITEPOINT, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>Primary Chromaticities</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="PrimaryChromaticities"/> property for more information on the <i>Primary Chromaticities</i> tag.
		///</para>
		///</remarks>
		public ImGearRationalUInt[] PrimaryChromaticities
		{
			get{ return I.BC((Enum) ImGearTIFTagIDs.CHROMATICS); }
			set{ I.CC (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.CHROMATICS, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>JPEGInterchangeFormat</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="JPEGInterchangeFormat"/> property for more information on the <i>JPEGInterchangeFormat</i> tag.
		///</para>
		///</remarks>
		public uint? JPEGInterchangeFormat
		{
			get{ return I.AB((Enum) ImGearTIFTagIDs.JPEGINTERCHANGFORMAT); }
			set{ I.BB (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.JPEGINTERCHANGFORMAT, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>JPEGInterchangeFormatLength</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="JPEGInterchangeFormatLength"/> property for more information on the <i>JPEGInterchangeFormatLength</i> tag.
		///</para>
		///</remarks>
		public uint? JPEGInterchangeFormatLength
		{
			get{ return I.AB((Enum) ImGearTIFTagIDs.JPEGINTERCHANGEFORMATLENGTH); }
			set{ I.BB (ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.JPEGINTERCHANGEFORMATLENGTH, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>YCbCrCoefficients</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="YCbCrCoefficients"/> property for more information on the <i>YCbCrCoefficients</i> tag.
		///</para>
		///</remarks>
		public ImGearRationalUInt[] YCbCrCoefficients
		{
			get{ return I.BC((Enum) ImGearTIFTagIDs.YCBCRCOEFFICIENS); }
			set{ I.CC(ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.YCBCRCOEFFICIENS, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>YCbCrSubSampling</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="YCbCrSubSampling"/> property for more information on the <i>YCbCrSubSampling</i> tag.
		///</para>
		///</remarks>
		public ushort[] YCbCrSubSampling
		{
			get{ return  I.TB((Enum) ImGearTIFTagIDs.YCBCRSUBSAMPLING); }
			set{ I.UB(ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.YCBCRSUBSAMPLING, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>YCbCrPositioning</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="YCbCrPositioning"/> property for more information on the <i>YCbCrPositioning</i> tag.
		///</para>
		///</remarks>
		public ushort? YCbCrPositioning
		{
			get{ return I.W((Enum) ImGearTIFTagIDs.YCBCRPOSITIONING); }
			set{ I.X(ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.YCBCRPOSITIONING, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>ReferenceBlackWhite</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="ReferenceBlackWhite"/> property for more information on the <i>ReferenceBlackWhite</i> tag.
		///</para>
		///</remarks>
		public uint[] ReferenceBlackWhite
		{
			get{ return I.XB((Enum) ImGearTIFTagIDs.REFERENCEWHITEBLACK); }
			set{ I.YB(ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.REFERENCEWHITEBLACK, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>Copyright</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="Copyright"/> property for more information on the <i>Copyright</i> tag.
		///</para>
		///</remarks>
		public string Copyright
		{
			get{ return I.O((Enum) ImGearTIFTagIDs.COPYRIGHTY); }
			set{ I.P(ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.COPYRIGHTY, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>InterColorProfile</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="InterColorProfile"/> property for more information on the <i>InterColorProfile</i> tag.
		///</para>
		///</remarks>
		public byte[] InterColorProfile
		{
			get{ return I.PB((Enum) ImGearTIFTagIDs.INTERCOLORPROFILE); }
			set{ I.QB(ImGearMetadataFormats.EXIF,  (Enum) ImGearTIFTagIDs.INTERCOLORPROFILE, value);}
		} 

		/// <summary>
		/// Gets or sets the <i>ExifVersion</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="ExifVersion"/> property for more information on the <i>ExifVersion</i> tag.
		///</para>
		///</remarks>
		public byte[] ExifVersion
		{
			// This is the pattern shared by the sub-IFD getters. A missing EXIF sub-IFD reads as
			// null, the same as a missing tag, and reading never adds nodes.
			get{ return ExifNode == null ? null : ExifNode.PB((Enum) ImGearEXIFTagIDs.EXIFVERSION); }
			// This is the pattern shared by the sub-IFD setters. A non-null value creates the EXIF
			// sub-IFD on demand. A null value never creates it, and it is passed on only when the
			// sub-IFD already exists, so clearing a tag on a file without one leaves the tree
			// untouched.
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.QB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.EXIFVERSION, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>FlashPixVersion</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="FlashPixVersion"/> property for more information on the <i>FlashPixVersion</i> tag.
		///</para>
		///</remarks>
		public byte[] FlashPixVersion
		{
			get{ return ExifNode == null ? null : ExifNode.PB((Enum) ImGearEXIFTagIDs.FLASHPIXVERSION); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.QB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.FLASHPIXVERSION, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>ColorSpace</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="ColorSpace"/> property for more information on the <i>ColorSpace</i> tag.
		///</para>
		///</remarks>
		public ImGearEXIFColorSpace? ColorSpace
		{
			// The enum is cast back from the stored ushort without range checks, so values outside
			// the declared members come through as-is.
			get{ if (ExifNode != null)
			{
				ushort? Result = ExifNode.W((Enum) ImGearEXIFTagIDs.COLORSPACE);
				return Result.HasValue ?  (ImGearEXIFColorSpace) Result.GetValueOrDefault() : (ImGearEXIFColorSpace?) null;
			}
			else
				return null;
			}
			// The enum is stored as its raw ushort value. Null stays null, so the tag is cleared
			// rather than written as 0.
			set{if (value != null) EnsureExifNode(); if (ExifNode != null) ExifNode.X(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.COLORSPACE, value.HasValue  ?  (ushort) value.GetValueOrDefault() : (ushort?) null); } 
		} 
	
		/// <summary>
		/// Gets or sets the <i>ComponentsConfiguration</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="ComponentsConfiguration"/> property for more information on the <i>ComponentsConfiguration</i> tag.
		///</para>
		///</remarks>
		public byte[] ComponentsConfiguration
		{
			get{ return ExifNode == null ? null : ExifNode.PB((Enum) ImGearEXIFTagIDs.COMPONENTCONFIGURATION); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.QB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.COMPONENTCONFIGURATION, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>CompressedBitsPerPixel</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="CompressedBitsPerPixel"/> property for more information on the <i>CompressedBitsPerPixel</i> tag.
		///</para>
		///</remarks>
		public ImGearRationalUInt? CompressedBitsPerPixel
		{
			get{ return ExifNode == null ?  null : ExifNode.IB((Enum) ImGearEXIFTagIDs.COMPRESSEDBITSPERPIXEL); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.JB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.COMPRESSEDBITSPERPIXEL, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>PixelXDimension</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="PixelXDimension"/> property for more information on the <i>PixelXDimension</i> tag.
		///</para>
		///</remarks>
		public uint? PixelXDimension
		{
			get{ return  ExifNode == null ?  null : ExifNode.AB((Enum) ImGearEXIFTagIDs.PIXELXDIMENSION); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.BB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.PIXELXDIMENSION, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>PixelYDimension</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="PixelYDimension"/> property for more information on the <i>PixelYDimension</i> tag.
		///</para>
		///</remarks>
		public uint? PixelYDimension
		{
			get{return  ExifNode == null ?  null : ExifNode.AB((Enum) ImGearEXIFTagIDs.PIXELYDIMENSION); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.BB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.PIXELYDIMENSION, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>UserComment</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="UserComment"/> property for more information on the <i>UserComment</i> tag.
		///</para>
		///</remarks>
		public byte[] UserComment
		{
			get{ return ExifNode == null ? null : ExifNode.PB((Enum) ImGearEXIFTagIDs.USER_COMMENT); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.QB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.USER_COMMENT, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>RelatedSoundFile</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="RelatedSoundFile"/> property for more information on the <i>RelatedSoundFile</i> tag.
		///</para>
		///</remarks>
		public string RelatedSoundFile
		{
			get{ return ExifNode == null ? null : ExifNode.O((Enum) ImGearEXIFTagIDs.RELATED_SOUND_FILE); }
			set{ if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.P(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.RELATED_SOUND_FILE, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>DateTimeOriginal</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="DateTimeOriginal"/> property for more information on the <i>DateTimeOriginal</i> tag.
		///</para>
		///</remarks>
		public string DateTimeOriginal
		{
			get{ return ExifNode == null ? null : ExifNode.O((Enum) ImGearEXIFTagIDs.DATETIME_ORIGINAL); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.P(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.DATETIME_ORIGINAL, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>DateTimeDigitized</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="DateTimeDigitized"/> property for more information on the <i>DateTimeDigitized</i> tag.
		///</para>
		///</remarks>
		public string DateTimeDigitized
		{
			get{ return ExifNode == null ? null : ExifNode.O((Enum) ImGearEXIFTagIDs.DATETIME_DIGITIZED); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.P(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.DATETIME_DIGITIZED, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>SubSecTime</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="SubSecTime"/> property for more information on the <i>SubSecTime</i> tag.
		///</para>
		///</remarks>
		public string SubSecTime
		{
			get{ return ExifNode == null ? null : ExifNode.O((Enum) ImGearEXIFTagIDs.SUB_SEC_TIME); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.P(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.SUB_SEC_TIME, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>SubSecTimeOriginal</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="SubSecTimeOriginal"/> property for more information on the <i>SubSecTimeOriginal</i> tag.
		///</para>
		///</remarks>
		public string SubSecTimeOriginal
		{
			get{ return ExifNode == null ? null : ExifNode.O((Enum) ImGearEXIFTagIDs.SUB_SEC_TIME_ORIGINAL); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.P(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.SUB_SEC_TIME_ORIGINAL, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>SubSecTimeDigitized</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="SubSecTimeDigitized"/> property for more information on the <i>SubSecTimeDigitized</i> tag.
		///</para>
		///</remarks>
		public string SubSecTimeDigitized
		{
			get{ return ExifNode == null ? null : ExifNode.O((Enum) ImGearEXIFTagIDs.SUB_SEC_TIME_DIGITIZED); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.P(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.SUB_SEC_TIME_DIGITIZED, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>ExposureTime</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="ExposureTime"/> property for more information on the <i>ExposureTime</i> tag.
		///</para>
		///</remarks>
		public ImGearRationalUInt? ExposureTime
		{
			get{ return ExifNode == null ? null : ExifNode.IB((Enum) ImGearEXIFTagIDs.TIFF_EXPOSURE_TIME); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.JB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.TIFF_EXPOSURE_TIME, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>FNumber</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="FNumber"/> property for more information on the <i>FNumber</i> tag.
		///</para>
		///</remarks>
		public ImGearRationalUInt? FNumber
		{
			get{ return ExifNode == null ?  null : ExifNode.IB((Enum) ImGearEXIFTagIDs.FNUMBER); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.JB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.FNUMBER, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>ExposureProgram</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="ExposureProgram"/> property for more information on the <i>ExposureProgram</i> tag.
		///</para>
		///</remarks>
		public ImGearEXIFExposureProgram? ExposureProgram
		{
			get{ if (ExifNode != null)
			{
				ushort? Result = ExifNode.W((Enum) ImGearEXIFTagIDs.EXPOSUREPROGRAM);
				return Result.HasValue ?  (ImGearEXIFExposureProgram) Result.GetValueOrDefault() : (ImGearEXIFExposureProgram?) null;
			}
			else
				return null;
			}
			set{ if (value != null) EnsureExifNode(); if (ExifNode != null) ExifNode.X(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.EXPOSUREPROGRAM, value.HasValue  ?  (ushort) value.GetValueOrDefault() : (ushort?) null); } 
		} 
	
		/// <summary>
		/// Gets or sets the <i>SpectralSensitivity</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="SpectralSensitivity"/> property for more information on the <i>SpectralSensitivity</i> tag.
		///</para>
		///</remarks>
		public string SpectralSensitivity
		{
			get{ return ExifNode == null ? null : ExifNode.O((Enum) ImGearEXIFTagIDs.SPECTRAL_SENCITIVITY); }
			set{{if (value != null) EnsureExifNode(); if (ExifNode != null) ExifNode.P(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.SPECTRAL_SENCITIVITY, value);}}
		} 
	
		/// <summary>
		/// Gets or sets the <i>ISOSpeedRatings</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="ISOSpeedRatings"/> property for more information on the <i>ISOSpeedRatings</i> tag.
		///</para>
		///</remarks>
		public ushort[] ISOSpeedRatings
		{
			get{ return ExifNode == null ? null : ExifNode.TB((Enum) ImGearEXIFTagIDs.ISO_SPEED_RATING); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.UB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.ISO_SPEED_RATING, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>OECF</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="OECF"/> property for more information on the <i>OECF</i> tag.
		///</para>
		///</remarks>
		public byte[] OECF
		{
			get{ return ExifNode == null ? null : ExifNode.PB((Enum) ImGearEXIFTagIDs.OECFTABLE); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.QB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.OECFTABLE, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>ShutterSpeedValue</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="ShutterSpeedValue"/> property for more information on the <i>ShutterSpeedValue</i> tag.
		///</para>
		///</remarks>
		public ImGearRationalInt? ShutterSpeedValue
		{
			// ShutterSpeedValue, BrightnessValue and ExposureBiasValue use the signed rational
			// type, because their values can be negative. The other rationals here are unsigned.
			get{ return   ExifNode == null ?  null : ExifNode.GB((Enum) ImGearEXIFTagIDs.TIFF_SHUTTER_SPEED_VALUE); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.HB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.TIFF_SHUTTER_SPEED_VALUE, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>ApertureValue</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="ApertureValue"/> property for more information on the <i>ApertureValue</i> tag.
		///</para>
		///</remarks>
		public ImGearRationalUInt? ApertureValue
		{
			get{ return   ExifNode == null ? null : ExifNode.IB((Enum) ImGearEXIFTagIDs.TIFF_APERTURE_VALUE); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.JB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.TIFF_APERTURE_VALUE, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>BrightnessValue</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="BrightnessValue"/> property for more information on the <i>BrightnessValue</i> tag.
		///</para>
		///</remarks>
		public ImGearRationalInt? BrightnessValue
		{
			get{ return ExifNode == null ? null : ExifNode.GB((Enum) ImGearEXIFTagIDs.BRIGHTNES_VALUE); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.HB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.BRIGHTNES_VALUE, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>ExposureBiasValue</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="ExposureBiasValue"/> property for more information on the <i>ExposureBiasValue</i> tag.
		///</para>
		///</remarks>
		public ImGearRationalInt? ExposureBiasValue
		{
			get{ return ExifNode == null ? null : ExifNode.GB((Enum) ImGearEXIFTagIDs.EXPOSUUREBIAS); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.HB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.EXPOSUUREBIAS, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>MaxApertureValue</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="MaxApertureValue"/> property for more information on the <i>MaxApertureValue</i> tag.
		///</para>
		///</remarks>
		public ImGearRationalUInt? MaxApertureValue
		{
			get{ return   ExifNode == null ?  null : ExifNode.IB((Enum) ImGearEXIFTagIDs.MAXAPUERTURE); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.JB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.MAXAPUERTURE, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>SubjectDistance</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="SubjectDistance"/> property for more information on the <i>SubjectDistance</i> tag.
		///</para>
		///</remarks>
		public ImGearRationalUInt? SubjectDistance
		{
			get{ return   ExifNode == null ?  null : ExifNode.IB((Enum) ImGearEXIFTagIDs.SUBJECT_DISTANCE); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.JB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.SUBJECT_DISTANCE, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>MeteringMode</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="MeteringMode"/> property for more information on the <i>MeteringMode</i> tag.
		///</para>
		///</remarks>
		public ImGearEXIFMeteringMode? MeteringMode
		{
			get{ if (ExifNode != null)
			{
				ushort? Result = ExifNode.W((Enum) ImGearEXIFTagIDs.MERTERINGMODE);
				return Result.HasValue ?  (ImGearEXIFMeteringMode) Result.GetValueOrDefault() : (ImGearEXIFMeteringMode?) null;
			}
			else
				return null;
			}
			set{if (value != null) {EnsureExifNode();} if (ExifNode != null) ExifNode.X(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.MERTERINGMODE, value.HasValue  ?  (ushort) value.GetValueOrDefault() : (ushort?) null); } 
		} 
	
		/// <summary>
		/// Gets or sets the <i>LightSource</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="LightSource"/> property for more information on the <i>LightSource</i> tag.
		///</para>
		///</remarks>
		public ImGearEXIFLightSource? LightSource
		{
			get{ if (ExifNode != null)
			{
				ushort? Result = ExifNode.W((Enum) ImGearEXIFTagIDs.LIGHTSOURCE);
				return Result.HasValue ?  (ImGearEXIFLightSource) Result.GetValueOrDefault() : (ImGearEXIFLightSource?) null;
			}
			else
				return null;
			}
			set{if (value != null) EnsureExifNode(); if (ExifNode != null) ExifNode.X(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.LIGHTSOURCE, value.HasValue  ?  (ushort) value.GetValueOrDefault() : (ushort?) null); } 
		} 
	
		/// <summary>
		/// Gets or sets the <i>Flash</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="Flash"/> property for more information on the <i>Flash</i> tag.
		///</para>
		///</remarks>
		public ushort? Flash
		{
			get{ return   ExifNode == null ?  null : ExifNode.W((Enum) ImGearEXIFTagIDs.FLASH); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.X(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.FLASH, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>FocalLength</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="FocalLength"/> property for more information on the <i>FocalLength</i> tag.
		///</para>
		///</remarks>
		public ImGearRationalUInt? FocalLength
		{
			get{ return  ExifNode == null ?  null : ExifNode.IB((Enum) ImGearEXIFTagIDs.FOCALLENGTH); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.JB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.FOCALLENGTH, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>FlashEnergy</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="FlashEnergy"/> property for more information on the <i>FlashEnergy</i> tag.
		///</para>
		///</remarks>
		public ImGearRationalUInt? FlashEnergy
		{
			get{ return ExifNode == null ? null : ExifNode.IB((Enum) ImGearEXIFTagIDs.FLASH_ENERGY); }
			set{EnsureExifNode();ExifNode.JB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.FLASH_ENERGY, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>SpatialFrequencyResponse</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="SpatialFrequencyResponse"/> property for more information on the <i>SpatialFrequencyResponse</i> tag.
		///</para>
		///</remarks>
		public byte[] SpatialFrequencyResponse
		{
			get{ return ExifNode == null ? null : ExifNode.PB((Enum) ImGearEXIFTagIDs.SPATIAL_FREQUENCY_RESPONSE); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.QB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.SPATIAL_FREQUENCY_RESPONSE, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>FocalPlaneXResolution</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="FocalPlaneXResolution"/> property for more information on the <i>FocalPlaneXResolution</i> tag.
		///</para>
		///</remarks>
		public ImGearRationalUInt? FocalPlaneXResolution
		{
			get{ return  ExifNode == null ?  null : ExifNode.IB((Enum) ImGearEXIFTagIDs.FOCAL_PLANE_X_RESOLUTION); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.JB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.FOCAL_PLANE_X_RESOLUTION, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>FocalPlaneYResolution</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="FocalPlaneYResolution"/> property for more information on the <i>FocalPlaneYResolution</i> tag.
		///</para>
		///</remarks>
		public ImGearRationalUInt? FocalPlaneYResolution
		{
			get{ return   ExifNode == null ?  null : ExifNode.IB((Enum) ImGearEXIFTagIDs.FOCAL_PLANE_Y_RESOLOUTION); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.JB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.FOCAL_PLANE_Y_RESOLOUTION, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>FocalPlaneResolutionUnit</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="FocalPlaneResolutionUnit"/> property for more information on the <i>FocalPlaneResolutionUnit</i> tag.
		///</para>
		///</remarks>
		public ImGearTIFFResolutionUnit? FocalPlaneResolutionUnit
		{
			get{ if (ExifNode != null)
			{
				ushort? Result = ExifNode.W((Enum) ImGearEXIFTagIDs.FOCALPLANERESOLUTIONUNIT);
				return Result.HasValue ?  (ImGearTIFFResolutionUnit) Result.GetValueOrDefault() : (ImGearTIFFResolutionUnit?) null;
			}
			else
				return null;
			}
			set{if (value != null) EnsureExifNode(); if (ExifNode != null) ExifNode.X(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.FOCALPLANERESOLUTIONUNIT, value.HasValue  ?  (ushort) value.GetValueOrDefault() : (ushort?) null); } 
		} 
	
		/// <summary>
		/// Gets or sets the <i>SubjectLocation</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="SubjectLocation"/> property for more information on the <i>SubjectLocation</i> tag.
		///</para>
		///</remarks>
		public ushort[] SubjectLocation
		{
			get{ return ExifNode == null ? null : ExifNode.TB((Enum) ImGearEXIFTagIDs.SUBJECT_LOCATION); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.UB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.SUBJECT_LOCATION, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>ExposureIndex</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="ExposureIndex"/> property for more information on the <i>ExposureIndex</i> tag.
		///</para>
		///</remarks>
		public ImGearRationalUInt? ExposureIndex
		{
			get{ return  ExifNode == null ?  null : ExifNode.IB((Enum) ImGearEXIFTagIDs.EXPOSURE_INDEX); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.JB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.EXPOSURE_INDEX, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>SensingMethod</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="SensingMethod"/> property for more information on the <i>SensingMethod</i> tag.
		///</para>
		///</remarks>
		public ImGearEXIFSensingMethod? SensingMethod
		{
			get{ if (ExifNode != null)
			{
				ushort? Result = ExifNode.W((Enum) ImGearEXIFTagIDs.SENSINGMODE);
				return Result.HasValue ?  (ImGearEXIFSensingMethod) Result.GetValueOrDefault() : (ImGearEXIFSensingMethod?) null;
			}
			else
				return null;
			}
			set{if (value != null) EnsureExifNode(); if (ExifNode != null) ExifNode.X(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.SENSINGMODE, value.HasValue  ?  (ushort) value.GetValueOrDefault() : (ushort?)  null); } 
		} 
	
		/// <summary>
		/// Gets or sets the <i>FileSource</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="FileSource"/> property for more information on the <i>FileSource</i> tag.
		///</para>
		///</remarks>
		public ImGearEXIFFileSource? FileSource
		{
			get{ if (ExifNode != null)
			{
				// FileSource and SceneType are stored as single bytes, not ushorts. The enum is
				// narrowed to byte on write, so enum values above 255 would be truncated.
				byte? Result = ExifNode.S((Enum) ImGearEXIFTagIDs.FILESOURCE);
				return Result.HasValue ?  (ImGearEXIFFileSource) Result.GetValueOrDefault () : (ImGearEXIFFileSource?) null;
			}
			else
				return null;
			}
			// The cast to byte matches the byte read in the getter. Changing one without the other
			// would break round-tripping.
			set{if (value != null) EnsureExifNode(); if (ExifNode != null) ExifNode.T(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.FILESOURCE, value.HasValue  ?  (byte) value.GetValueOrDefault () : (byte?) null); } 
		} 
	
		/// <summary>
		/// Gets or sets the <i>SceneType</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="SceneType"/> property for more information on the <i>SceneType</i> tag.
		///</para>
		///</remarks>
		public ImGearEXIFSceneType? SceneType
		{
			get{ if (ExifNode != null)
			{
				byte? Result = ExifNode.S((Enum) ImGearEXIFTagIDs.SCENETYPE);
				return Result.HasValue ?  (ImGearEXIFSceneType) Result.GetValueOrDefault() : (ImGearEXIFSceneType?) null;
			}
			else
				return null;
			}
			set{if (value != null) EnsureExifNode(); if (ExifNode != null) ExifNode.T(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.SCENETYPE, value.HasValue  ?  (byte) value.GetValueOrDefault () : (byte?) null); } 
		} 
	
		/// <summary>
		/// Gets or sets the <i>CFAPattern</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="CFAPattern"/> property for more information on the <i>CFAPattern</i> tag.
		///</para>
		///</remarks>
		public byte[] CFAPattern
		{
			get{ return  ExifNode == null ? null : ExifNode.PB((Enum) ImGearEXIFTagIDs.CFAPATTERN); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.QB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.CFAPATTERN, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>SubjectArea</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="SubjectArea"/> property for more information on the <i>SubjectArea</i> tag.
		///</para>
		///</remarks>
		public ushort[] SubjectArea
		{
			get{ return  ExifNode == null ? null : ExifNode.TB((Enum) ImGearEXIFTagIDs.SUBJECT_AREA); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.UB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.SUBJECT_AREA, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>CustomRendered</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="CustomRendered"/> property for more information on the <i>CustomRendered</i> tag.
		///</para>
		///</remarks>
		public ImGearEXIFCustomRendered? CustomRendered
		{
			get{ if (ExifNode != null)
			{
				ushort? Result = ExifNode.W((Enum) ImGearEXIFTagIDs.CUSTONRENDERD);
				return Result.HasValue ?  (ImGearEXIFCustomRendered) Result.GetValueOrDefault() : (ImGearEXIFCustomRendered?) null;
			}
			else
				return null;
			}
			set{if (value != null) EnsureExifNode(); if (ExifNode != null) ExifNode.X(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.CUSTONRENDERD, value.HasValue  ?  (ushort) value.GetValueOrDefault() : (ushort?) null); } 
		} 
	
		/// <summary>
		/// Gets or sets the <i>ExposureMode</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="ExposureMode"/> property for more information on the <i>ExposureMode</i> tag.
		///</para>
		///</remarks>
		public ImGearEXIFExposureMode? ExposureMode
		{
			get{ if (ExifNode != null)
			{
				ushort? Result = ExifNode.W((Enum) ImGearEXIFTagIDs.EXPOSUREMODE);
				return Result.HasValue ?  (ImGearEXIFExposureMode) Result.GetValueOrDefault() : (ImGearEXIFExposureMode?) null;
			}
			else
				return null;
			}
			set{if (value != null) EnsureExifNode(); if (ExifNode != null) ExifNode.X(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.EXPOSUREMODE, value.HasValue  ?  (ushort) value.GetValueOrDefault() : (ushort?) null); } 
		} 
	
		/// <summary>
		/// Gets or sets the <i>WhiteBalance</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="WhiteBalance"/> property for more information on the <i>WhiteBalance</i> tag.
		///</para>
		///</remarks>
		public ImGearEXIFWhiteBalanceMode? WhiteBalance
		{
			get{ if (ExifNode != null)
			{
				ushort? Result = ExifNode.W((Enum) ImGearEXIFTagIDs.WHITEBALANCE);
				return Result.HasValue ?  (ImGearEXIFWhiteBalanceMode) Result.GetValueOrDefault() : (ImGearEXIFWhiteBalanceMode?) null;
			}
			else
				return null;
			}
			set{if (value != null) EnsureExifNode(); if (ExifNode != null) ExifNode.X(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.WHITEBALANCE, value.HasValue  ?  (ushort) value.GetValueOrDefault() : (ushort?) null); } 
		} 
	
		/// <summary>
		/// Gets or sets the <i>DigitalZoomRatio</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="DigitalZoomRatio"/> property for more information on the <i>DigitalZoomRatio</i> tag.
		///</para>
		///</remarks>
		public ImGearRationalUInt? DigitalZoomRatio
		{
			get{ return  ExifNode == null ?  null : ExifNode.IB((Enum) ImGearEXIFTagIDs.ZOOMRATIO); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.JB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.ZOOMRATIO, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>FocalLengthIn35mmFilm</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="FocalLengthIn35mmFilm"/> property for more information on the <i>FocalLengthIn35mmFilm</i> tag.
		///</para>
		///</remarks>
		public ushort? FocalLengthIn35mmFilm
		{
			get{ return  ExifNode == null ?  null : ExifNode.W((Enum) ImGearEXIFTagIDs.FOCALLENGTHIN35MFFILM); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.X(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.FOCALLENGTHIN35MFFILM, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>SceneCaptureType</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="SceneCaptureType"/> property for more information on the <i>SceneCaptureType</i> tag.
		///</para>
		///</remarks>
		public ushort? SceneCaptureType
		{
			get{ return ExifNode == null ? null : ExifNode.W((Enum) ImGearEXIFTagIDs.SCENECAPTURETYPE); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.X(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.SCENECAPTURETYPE, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>GainControl</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="GainControl"/> property for more information on the <i>GainControl</i> tag.
		///</para>
		///</remarks>
		public ImGearEXIFGainControl? GainControl
		{
			get{ if (ExifNode != null)
			{
				ushort? Result = ExifNode.W((Enum) ImGearEXIFTagIDs.GAINCONTROL);
				return Result.HasValue ?  (ImGearEXIFGainControl) Result.GetValueOrDefault() : (ImGearEXIFGainControl?) null;
			}
			else
				return null;
			}
			set{if (value != null) EnsureExifNode(); if (ExifNode != null) ExifNode.X(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.GAINCONTROL, value.HasValue  ?  (ushort) value.GetValueOrDefault() : (ushort?) null); } 
		} 
	
		/// <summary>
		/// Gets or sets the <i>Contrast</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="Contrast"/> property for more information on the <i>Contrast</i> tag.
		///</para>
		///</remarks>
		public ImGearEXIFContrastMode? Contrast
		{
			get{ if (ExifNode != null)
			{
				ushort? Result = ExifNode.W((Enum) ImGearEXIFTagIDs.CONTRAST);
				return Result.HasValue ?  (ImGearEXIFContrastMode) Result.GetValueOrDefault() : (ImGearEXIFContrastMode?) null;
			}
			else
				return null;
			}
			set{if (value != null) EnsureExifNode(); if (ExifNode != null) ExifNode.X(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.CONTRAST, value.HasValue  ?  (ushort) value.GetValueOrDefault() : (ushort?) null); } 
		} 
	
		/// <summary>
		/// Gets or sets the <i>Saturation</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="Saturation"/> property for more information on the <i>Saturation</i> tag.
		///</para>
		///</remarks>
		public ImGearEXIFSaturationMode? Saturation
		{
			get{ if (ExifNode != null)
			{
				ushort? Result = ExifNode.W((Enum) ImGearEXIFTagIDs.SATURATION);
				return Result.HasValue ?  (ImGearEXIFSaturationMode) Result.GetValueOrDefault() : (ImGearEXIFSaturationMode?) null;
			}
			else
				return null;
			}
			set{if (value != null) EnsureExifNode(); if (ExifNode != null) ExifNode.X(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.SATURATION, value.HasValue  ?  (ushort) value.GetValueOrDefault() : (ushort?) null); } 
		} 
	
		/// <summary>
		/// Gets or sets the <i>Sharpness</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="Sharpness"/> property for more information on the <i>Sharpness</i> tag.
		///</para>
		///</remarks>
		public ImGearEXIFSharpnessMode? Sharpness
		{
			get{ if (ExifNode != null)
			{
				ushort? Result = ExifNode.W((Enum) ImGearEXIFTagIDs.SHARPNESS);
				return Result.HasValue ?  (ImGearEXIFSharpnessMode) Result.GetValueOrDefault() : (ImGearEXIFSharpnessMode?) null;
			}
			else
				return null;
			}
			set{if (value != null) EnsureExifNode(); if (ExifNode != null) ExifNode.X(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.SHARPNESS, value.HasValue  ?  (ushort) value.GetValueOrDefault() : (ushort?) null); } 
		} 
	
		/// <summary>
		/// Gets or sets the <i>DeviceSettingDescription</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="DeviceSettingDescription"/> property for more information on the <i>DeviceSettingDescription</i> tag.
		///</para>
		///</remarks>
		public byte[] DeviceSettingDescription
		{
			get{ return  ExifNode == null ? null : ExifNode.PB((Enum) ImGearEXIFTagIDs.DEVICESETTINGDESCRIPTION); }
			set{if (value != null) EnsureExifNode();if (ExifNode != null) ExifNode.QB(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.DEVICESETTINGDESCRIPTION, value);}
		} 
	
		/// <summary>
		/// Gets or sets the <i>SubjectDistanceRange</i> metadata tag.
		/// </summary>
		/// <remarks>
		///<para>
		///See the <see cref="SubjectDistanceRange"/> property for more information on the <i>SubjectDistanceRange</i> tag.
		///</para>
		///</remarks>
		public ImGearEXIFSubjectDistanceRange? SubjectDistanceRange
		{
			get{ if (ExifNode != null)
			{
				ushort? Result = ExifNode.W((Enum) ImGearEXIFTagIDs.SUBJECTDISTANCERANGE);
				return Result.HasValue ?  (ImGearEXIFSubjectDistanceRange) Result.GetValueOrDefault() : (ImGearEXIFSubjectDistanceRange?) null;
			}
			else
				return null;
			}
			set{if (value != null) EnsureExifNode(); if (ExifNode != null) ExifNode.X(ImGearMetadataFormats.EXIFFILE,  (Enum) ImGearEXIFTagIDs.SUBJECTDISTANCERANGE, value.HasValue  ?  (ushort) value.GetValueOrDefault() : (ushort?) null); } 
		} 
	
		/// <summary>
		/// Gets/sets the EXIF GPS Metadata Tags in Metadata files that support it.
		/// </summary>
		/// <remarks>
		///	<para>
		///	Setting the EXIF GPS Metadata sets a <see cref="ImGearEXIFGPSMetadata"/> object to this Metadata node.
		///	</para>
		/// </remarks>
		public ImGearEXIFGPSMetadata GPS
		{
			get
			{
				// The GPS node hangs directly under the root, not under the EXIF sub-IFD. This
				// differs from the Interoperability node, which is looked up under ExifNode.
				ImGearMetadataTree TestNode =(ImGearMetadataTree)  I.Children.M((Enum) ImGearEXIFGPSTagIDs.GPS_SUB_IFD);
				if (TestNode != null)
				{
					// The wrapper is cached on the tree node. It is replaced only when it is
					// missing or of another type, so repeated reads return the same
					// ImGearEXIFGPSMetadata object.
					if (TestNode.F ==null || ! (TestNode.F is ImGearEXIFGPSMetadata)             ) 
						TestNode.F = new ImGearEXIFGPSMetadata(TestNode);
					return TestNode.F as ImGearEXIFGPSMetadata;
				}
				else
					return null;
			}
			set
			{
				// The old GPS node is removed before anything is added. This way assigning null
				// clears GPS, and assigning a new object never leaves two GPS sub-IFDs side by
				// side.
				I.Children.Remove((int) ImGearEXIFGPSTagIDs.GPS_SUB_IFD);
				if (value != null)
				{
					// The node of the given object is attached itself, not a copy, so later
					// changes through that object show up in this tree. The returned index is not
					// used.
					int I1 = I.Children.AddOrdered(value.I);
				}

			}
		}




		/// <summary>
		/// Gets/sets the EXIF Interoperability Metadata Tags in Metadata files that support it.
		/// </summary>
		/// <remarks>
		///	<para>
		///	Setting the EXIF Interoperability Metadata sets a <see cref="ImGearEXIFInteropMetadata"/> object to this Metadata node.
		///	</para>
		/// </remarks>
		public ImGearEXIFInteropMetadata Interoperability
		{
			get
			{
				// Reading never creates the EXIF sub-IFD. Without it there is nowhere for an
				// Interoperability node to live, so the result is null.
				if (ExifNode == null)
						 return null;
				ImGearMetadataTree TestNode = (ImGearMetadataTree) ExifNode.Children.M((Enum) ImGearEXIFInterOpTagIDs.INTEROP_SUB_IFD);
				if (TestNode != null)
				{
					// This follows the same caching rule as GPS: a wrapper of the wrong type is
					// replaced so the cast below cannot yield null for a present node.
					if (TestNode.F ==null || ! (TestNode.F is ImGearEXIFInteropMetadata)             ) 
						TestNode.F = new ImGearEXIFInteropMetadata(TestNode);
					return TestNode.F as ImGearEXIFInteropMetadata;
				}
				else
					return null;
			}
			set
			{

				// Clearing is done only when the sub-IFD exists. Assigning null on a file without
				// one therefore adds nothing.
				if (ExifNode != null)
					ExifNode.Children.Remove((int) ImGearEXIFInterOpTagIDs.INTEROP_SUB_IFD);
				if (value != null)
				{
					// The EXIF sub-IFD must exist before the Interoperability node can be added
					// beneath it. For that reason it is created only when a non-null value is
					// assigned.
					EnsureExifNode();
					// As with GPS, the passed object's node becomes a child of the EXIF sub-IFD.
					// The index is discarded.
					int I1 = ExifNode.Children.AddOrdered(value.I);
				}

			}
		}

		/// <summary>
        /// Retrieves the root node of the EXIF sub-IFD (<see cref="ImGearEXIFTagIDs.EXIF_SUB_IFD"/>) under the root metadata node,
		/// or null if it is not present.
		/// </summary>
		private ImGearMetadataTree ExifNode
		{
			get
			{
					// A null result means the EXIF sub-IFD is absent. Every getter of a sub-IFD
					// tag relies on that to return null without creating the node.
					return (ImGearMetadataTree) I.Children.M((Enum) ImGearEXIFTagIDs.EXIF_SUB_IFD);
			}
		}

		/// <summary>
		/// Adds the EXIF sub-IFD node <see cref="ImGearEXIFTagIDs.EXIF_SUB_IFD"/> to the root node when it is not present.
		/// </summary>
		private void EnsureExifNode()
		{
				// This guard keeps the method idempotent: repeated setter calls reuse one sub-IFD
				// node instead of adding duplicates under the root.
				if (ExifNode == null)
				{
					// Only the EXIF sub-IFD node is created here, tagged with the EXIFFILE format
					// and the EXIF_SUB_IFD id. The ExifNode lookup finds it by that id, so the two
					// ids must match or every later call would add another node.
					int Index = I.Children.P(
						new ImGearMetadataTree(ImGearMetadataFormats.EXIFFILE,
						Convert.ToInt32(ImGearEXIFTagIDs.EXIF_SUB_IFD)));
				}
		}
	}
}
