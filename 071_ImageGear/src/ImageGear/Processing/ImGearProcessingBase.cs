using ImageGear.Core;
using System;

namespace ImageGear.Processing
{
	/**	
		This type is subject to deprecation in future versions
		Use equivalent of ImGearPixelOperator	
	*/
	public interface IImGearPixelProcessor
	{
		/// <summary>
		/// Called once per pixel and returns the resulting pixel.
		/// </summary>
		ImGearPixel ProcessPixel(ImGearPixel pixel);
	}

	#region enums

	#region ImGearProcessingBase

	#region ImGearBitonalReductionModes

	/// <summary>
	/// Implicit values 0..3; GRAYSCALE is the zero default.
	/// </summary>
	public enum ImGearBitonalReductionModes
	{
		// Grayscale
		GRAYSCALE,
		// Rapid Average
		AVERAGE,
		// Bisselly Weighted
		WEIGHTED,
		// Ordered dither
		OrderedDither,
	}

	#endregion	// enum ImGearBitonalReductionModes

	#region ImGearBrushType

	public enum ImGearBrushType
	{
		// Points
		Points = 0,
		// Sticker
		Sticker,
		// Circle (the name 070_A uses)
		GEAR_BRUSH_CIRCLE
	}

	#endregion // ImGearBrushType
	
	#region ImGearCFAColor

	public enum ImGearCFAColor
	{
		// Red
		Red = 0,
		// Green
		Green,
		// Blue
		Blue,
		// Cyan
		Cyan,
		// Magenta
		Magenta,
		// Yellow
		Yellow,
		// White
		White
	}

	#endregion // ImGearCFAColor

	#region ImGearChannelGroups

	/// <summary>
	/// COLOR_ALPHA, ALPHA_EXTRA and ALL are ordinary sequential values (3, 4, 5), not OR-ed
	/// combinations of the first three, so they cannot be tested with bit masks.
	/// </summary>
	public enum ImGearChannelGroups
	{
		// RGB or Gray channels of an image
		COLOR,
		// The alpha channel of an image
		ALPHA,
		// The extra channels of an image (very first two components are for a CMYK image)
		EXTRA,
		// Both RGB or Gray and alpha channels of an image
		COLOR_ALPHA,
		// Both alpha and extra channels of an image
		ALPHA_EXTRA,
		// All channels of an image
		ALL
	}

	#endregion // enum ImGearChannelGroups

	#region ImGearContrastModes

	public enum ImGearContrastModes
	{
		// Based on the image's palette
		PALETTE,
		// Based on the actual pixel data
		PIXEL,
		// Based on the actual pixel data and only applies with grayscale images 
		AUTO,
		// Solarize's comparison mode, the name 070_A uses
		lessEqual
	}

	#endregion // ImGearContrastModes

	#region ImGearConvolutionResults

	/// <summary>
	/// RAW is 0, so unset options produce unprocessed results. CENTERED adds 128 to the signed
	/// value, so a result of -10 becomes 118.
	/// </summary>
	public enum ImGearConvolutionResults
	{
		// Return values without any post-processing
		RAW,
		// Return the absolute of the values according to IG250, which may cause overflow
		// of the results and wrap around
		ABS,
		// Return the signed values
		SIGNED,
		// Return the signed values + 128
		CENTERED
	}

	#endregion // ImGearConvolutionResults

	#region ImGearDirection

	/// <summary>
	/// The four cardinal directions take 0..3 and the diagonals take 4..7, so value &lt; 4 tests
	/// for a cardinal direction.
	/// </summary>
	public enum ImGearDirection : int
	{
		// North
		North = 0,
		// West
		West = 1,
		// South
		South = 2,
		// East
		East = 3,
		// North West
		NorthWest = 4,
		// South West
		SouthWest = 5,
		// South East
		SouthEast = 6,
		// North East
		NorthEast = 7
		,
		// Names 070_A uses for the values above
		Top = North,
		Left = West,
		Bottom = South,
		Right = East,
		LeftTop = NorthWest,
		LeftBottom = SouthWest,
		RightBottom = SouthEast,
		RightTop = NorthEast

	}

	#endregion // ImGearDirection

	#region ImGearEdgeDetectionMethods

	public enum ImGearEdgeDetectionMethods
	{
		// Maximum gradient over 8 direction masks
		MAXGRADIENT,
		// Finds zero crossings of the second derivative in eight direction masks
		ZEROXC_DERIV2ND,
		//recursively converts an image to binary edge format.  The algorithm
		//estimates the gradient using a two dimensional variant of Sobel's
		//edge detector.  The out put is set to OffValue for all non-edge pixels and
		//OnValue for all edge pixels
		DIFF_RECURSIVE
	}

	#endregion // ImGearEdgeDetectionMethods

	#region ImGearEdgeMapMethods

	/// <summary>
	/// PREWITT is applied to every channel. ROBERTS works on gray or other single-channel images
	/// only.
	/// </summary>
	public enum ImGearEdgeMapMethods
	{
		// Prewitt with All Channels (Used by ImageCleanup) //
		PREWITT,						// It is applied on every single channel

		// Only Gray Imformation Can be Used//Or Other single channel image//
		ROBERTS,

		/// <summary>
		/// These members have no comment; their values continue the implicit numbering from 2 up to
		/// LOG = 8.
		/// </summary>
		SOBEL,
		LAPLACIAN,
		HORIZONTAL,
		VERTICAL,
		DIAG_POS_45,
		DIAG_NEG_45,
		LOG
	}

	#endregion // ImGearEdgeMapMethods

	#region ImGearHalftoneReductionModes

	/// <summary>
	/// Halftone Reduction Modes
	/// </summary>
	public enum ImGearHalftoneReductionModes
	{
		/// <summary>
		/// Squares
		/// </summary>
		SQUARES
	}

	#endregion // enum ImGearHalftoneReductionModes

	#region ImGearIlluminant

	/// <summary>
	/// The numbering has gaps: 5..8 and 16 are unused, and Other is 255. Any member added after
	/// Flash or WhiteFluorescent without an explicit value would collide with these numbering runs.
	/// </summary>
	public enum ImGearIlluminant
	{
		// The light source is unknown
		Unknown = 0,
		// Daylight light source
		Daylight,
		// Flourescent light source
		Fluorescent,
		// Tungsten (Incandescent) light source
		Tungsten,
		// Standard Flash,
		Flash,
		// Fine Weather
		FineWeather = 9,
		// Cloudy Weather
		CloudyWeather,
		/// <summary>
		/// Shade
		/// </summary>
		Shade,
		/// <summary>
		/// Flourescent with a daylight temperature
		/// </summary>
		DaylightFluorescent,
		/// <summary>
		/// Flourescent with a day white temperature
		/// </summary>
		DayWhiteFluorescent,
		/// <summary>
		/// Flourescent with a cool white temperature
		/// </summary>
		CoolWhiteFluorescent,
		/// <summary>
		/// Flourescent with a white temperature
		/// </summary>
		WhiteFluorescent,
		// Standard Light A
		StandardA = 17,
		// Standard Light B
		StandardB,
		// Standard Light C
		StandardC,
		// D55 light source
		D55,
		// D65 light source
		D65,
		// D75 light source
		D75,
		// D50 light source
		D50,
		// ISO Studio Tungsten
		ISOStudioTungsten,
		// the spellings the DNG format (069) uses
		StandardLampA = StandardA,
		DeviceD65 = D65,
		// Some sort of other light source
		Other = 255
	}

	#endregion	// enum ImGearIlluminant	

	#region ImGearInterpolations

	/// <summary>
	/// Type of interpolations
	/// </summary>
	public enum ImGearInterpolations
	{
		/// <summary>
		/// Do not perform the interpolation, do it manually
		/// </summary>
		NONE,
		/// <summary>
		/// Simple averages
		/// </summary>
		AVERAGE,
		/// <summary>
		/// Bilinear interpolation
		/// </summary>
		BILINEAR,
		/// <summary>
		/// Simple discards
		/// </summary>
		NEAREST_NEIGHBOR,

		//
		// Superhack for prhandle.
		//
		/// <summary>
		/// Nearest neighbor but only to/from grayscale, not &lt; 8 bpc
		/// </summary>
		GRAYSCALE,
		/// <summary>
		/// Nearest neighbor but only from bitonal to grayscale, not &lt; 8 bpc, preserves white
		/// </summary>
		PRESERVE_WHITE,
		/// <summary>
		/// Nearest neighbor but only from bitonal to grayscale, not &lt; 8 bpc, preserves black
		/// </summary>
		PRESERVE_BLACK,
		/// <summary>
		/// Bicubic 
		/// </summary>
		BICUBIC,
		// the camera RAW formats' (069) name for the cubic (B-spline) resampling
		ImGearBSplineInterpolation = BICUBIC,
	}

	#endregion	// enum ImGearInterpolations

	#region ImGearLensFlareType

	/// <summary>
	/// Implicit values 0..3.
	/// </summary>
	public enum ImGearLensFlareType
	{
		// Zoom 50-300
		Zoom50_300,
		// Light flare from a digital camera
		Digital,
		// Colour spectrum found between lens and image
		Rainbow,
		// 35mm prime lens flare
		Prime35mm,
		// Flare types 070_A's LensFlare names
		OMagnificentSeven,
		TwoFiveMMPrime,
		FiftyThreeMM,
	}

	#endregion // enum ImGearLensFlareType

	#region ImGearMergeModes

	/// <summary>
	/// Modes used to merge two images
	/// </summary>
	public enum ImGearMergeModes : int
	{
		/// <summary>
		/// Values are implicit 0..6 for ADD through XOR. ADD_SIGN_CENTERED is 7, NOT is 8 and OVER
		/// is 9.
		/// </summary>
		ADD,
		SUB,
		MULT,
		DIVIDE,
		AND,
		OR,
		XOR,
		//
		// these modes where created for prhandle's need
		//
		ADD_SIGN_CENTERED,
		/// <summary>
		/// Placed after the added modes, so inserting members above this line would renumber NOT
		/// and OVER.
		/// </summary>
		NOT,
		OVER
		,
		// The name 070_A uses: the merged page is copied over
		ImGMergeModeCopy = OVER,
		// the name the DNG format (069) uses to paste its tiles in: OR
		ImageGearMergePasteOr = OR
	}

	#endregion	// enum ImGearMergeModes	

	#region ImGearMosaicType

	/// <summary>
	/// The trailing semicolon after the closing brace is allowed in C# and has no effect.
	/// </summary>
	public enum ImGearMosaicType
	{
		// Cartesian
		Cartesian,
		// Polar
		Polar,
		// Spiderweb
		Spiderweb,
		// Cell types 070_A's mosaic names
		Circular,
		Baroque,
		Diamond,
	};

	#endregion // ImGearMosaicType

	#region ImGearNightVisionPresets

	/// <summary>
	/// Implicit values 0..6, in the order listed.
	/// </summary>
	public enum ImGearNightVisionPresets
	{
		// Perfect image
		Camera,
		// Grainy image
		Binoculars,
		// Sniper Scope image
		Sniper,
		// 007 Spy photo 
		SpyPhoto,
		// Television
		Television,
		// As seen on Mars
		Martian,
		// As seen on the moon
		Moonlight,
		// Presets 070_A's NightVision names
		Standard,
		HomeCopier,
		PocketCamera,
		DualCamera,
		NumberOne,
		NumberTwo,
		NumberThree,
	}

	#endregion // enum ImGearNightVisionPresets

	#region ImGearPixelateCellType

	/// <summary>
	/// Rectangle is 0 and is the default.
	/// </summary>
	public enum ImGearPixelateCellType
	{
		//	Rectangle cell
		Rectangle,
		//	Circle cell
		Circle
	}

	#endregion // ImGearPixelateCellType

	#region ImGearPixelateFillMethod

	/// <summary>
	/// Color is the only member that needs a color supplied by the caller.
	/// </summary>
	public enum ImGearPixelateFillMethod
	{
		//	Average value
		Average,
		//	Minimum value 
		Minimum,
		//	Maximum value
		Maximum,
		//	Use the value of center pixel
		Center,
		//	Use the random sampling from random position in cell. 
		Random,
		//	Use user selected color
		Color
	}

	#endregion // ImGearPixelateFillMethod

	#region ImGearReductionMethods

	/// <summary>
	/// Identifies the methods by which to apply a reduction to an image
	/// </summary>
	public enum ImGearReductionMethods
	{
		/// <summary>
		/// Members are in alphabetical order with implicit values 0..7, so adding a name in
		/// alphabetical position renumbers every member after it.
		/// </summary>
		BAYER,
		BITONAL,
		DIFFUSE,
		HALFTONE,
		MEDIAN,
		OCTREE,
		POPULARITY,
		SCALE,
	}

	#endregion	// enum ImGearReductionMethods	

	#region ImGearRipplePattern

	/// <summary>
	/// Implicit values 0..5 match the number in each name.
	/// </summary>
	public enum ImGearRipplePattern
	{
		// Ripple Pattern 0
		Pattern0,
		// Ripple Pattern 1
		Pattern1,
		// Ripple Pattern 2
		Pattern2,
		// Ripple Pattern 3
		Pattern3,
		// Ripple Pattern 4
		Pattern4,
		// Ripple Pattern 5
		Pattern5,
		// Patterns 070_A's Ripple names
		Bidirectional,
		DiamondInside,
		Diamond,
		Elliptical,
		HorizontalShear,
		Radial,
	}

	#endregion // enum ImGearRipplePattern

	#region ImGearRotationModes

	/// <summary>
	/// Identifies the rotation modes
	/// </summary>
	public enum ImGearRotationModes
	{
		/// <summary>
		/// Clip the image during rotation
		/// </summary>
		CLIP,
		/// <summary>
		/// Expand the image during rotation
		/// </summary>
		EXPAND,
		// the spelling the DNG format (069) uses
		ImageGearRotateCrop = CLIP
	}

	#endregion	// enum ImGearRotationModes	

	#region ImGearShearFillStyle

	/// <summary>
	/// NoChange is 0 and is the default.
	/// </summary>
	public enum ImGearShearFillStyle
	{
		// Nothing changes
		NoChange,
		// Fills with the color zero vaule
		FillColor,
		// Repeats the edge
		RepeatEdge,
		// Repeats the whole image
		RepeatRaster,
		// Names 070_A's shear uses: Color fills the gap with the colour, Repeat wraps the line round
		Color = FillColor,
		Repeat = RepeatRaster,
		// Clip caps the shift at the line's length
		Clip = RepeatRaster + 1,
	}

	#endregion // ImGearShearFillStyle

	#region ImGearWhiteBalancePreset

	/// <summary>
	/// Daylight is 0. These values do not line up with ImGearIlluminant, where Daylight is 1.
	/// </summary>
	public enum ImGearWhiteBalancePreset
	{
		// White balance for use in Daylight lighting
		Daylight,
		// White balance for use in Cloudy Weather
		Cloudy,
		// White balance for use in Shade
		Shade,
		// White balance for use in Tungsten/Incandescent lighting
		Tungsten,
		// White balance for use in Flourescent Lighting
		Fluorescent,
		// White balance when using a Flash
		Flash,
		// the camera RAW formats' (069) name for the white a camera is balanced to when its file gives none
		ImageGearCameraWB = Daylight,
	}

	#endregion // ImGearWhiteBalancePreset

	#endregion	// ImGearProcessingBase

	#endregion // enums
}

namespace ImageGear.Processing.ImageClean
{
	#region ImGearProcessingImageClean

	#region ImGearICDirection

	/// <summary>
	/// Values start at 1, so 0 is not a valid direction.
	/// </summary>
	public enum ImGearICDirection : int
	{
		// Left - Right or Right - Left
		HORIZONTAL = 1,
		// Top - Bottom or Bottom - Top
		VERTICAL = 2
	}

	#endregion	// enum ImGearICDirection	

	#region ImGearICDocumentType

	/// <summary>
	/// Image kind
	/// </summary>
	public enum ImGearICDocumentType
	{
		/// <summary>
		/// By default
		/// </summary>
		STANDARD = 1,
		/// <summary>
		/// Position: on left side
		/// </summary>
		LEFT_ALIGNED = 2,
		/// <summary>
		/// Position: on right side
		/// </summary>
		RIGHT_ALIGNED = 3,
	}

	#endregion	// enum ImGearICDocumentType

	#region ImGearICUnits

	/// <summary>
	/// Measurement unit
	/// </summary>
	public enum ImGearICUnits
	{
		/// <summary>
		/// Measure by Pixels     
		/// </summary>
		PIXEL = 0,
		/// <summary>
		/// Measure by Inches     
		/// </summary>
		INCH = 1,
		/// <summary>
		/// Measure by Millimeters
		/// </summary>
		MM = 2
	}

	#endregion	// enum ImGearICUnits

	#endregion // ImGearProcessing ImageClean
}
