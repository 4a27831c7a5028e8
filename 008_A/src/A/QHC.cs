using System;
using System.Reflection;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Security;

namespace A
{
/// <summary>
/// Loads the embedded string table once per AppDomain; every GetString call indexes into the
/// inflated bytes held in Data.
/// </summary>
internal class StringTable
{
internal static readonly byte[] Data;

static StringTable()
{
	if( Data == null )
	{
		string resourceName = "SW1hZ2VHZWFyLkZvcm1hdHMuRGljb21JbWFnZUdlYXIuRm9ybWF0cy5EaWNvbQ==";
		byte[] b64Bytes = System.Convert.FromBase64String( resourceName );
		resourceName = UTF8Encoding.UTF8.GetString( b64Bytes, 0, b64Bytes.Length );
		System.IO.Stream resStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream( resourceName );
		Data = ResourceInflater.Inflate( resStream );
	}
}


/// <summary>
/// Returns the string stored at a byte offset into Data, where a length prefix of 1, 2 or 4 bytes
/// comes first.
/// </summary>
internal static string GetString( int offset )
{
int length;

	// High bit clear: a single prefix byte holds a length of 0..127.
	if( (StringTable.Data[offset] & 0x80) == 0 )
	{
		length = StringTable.Data[offset];
		offset += 1;
	}
	else if( (StringTable.Data[offset] & 0x40) == 0 )
	{
		length = ((StringTable.Data[offset] & (0xff-0x80)) << 8);
		length |= (StringTable.Data[offset+1]);
		offset += 2;
	}
	else
	{
		length = ((StringTable.Data[offset] & (0xff-0xC0)) << 24);
		length |= (StringTable.Data[offset+1] << 16);
		length |= (StringTable.Data[offset+2] <<  8);
		length |= (StringTable.Data[offset+3]);
		offset += 4;
	}

	
	// A zero length yields an empty string without touching the bytes after the prefix.
	if( length < 1 ) return string.Empty;
	
	// The length counts bytes, not characters: UTF-16 uses two bytes per char, so 258 bytes decode
	// to 129 chars.
	string text = System.Text.Encoding.Unicode.GetString( StringTable.Data, offset, length );
	// Interning makes repeated lookups of the same message share one instance.
	return string.Intern( text );
}
}

}

namespace ImageGear.Formats.DICOM
{
using System;
using System.Text;
using ImageGear.Formats.Vector;
using ImageGear.Formats.Common;
using ImageGear.Core;
using A;


/// <summary>
/// This structure represents VOI Window (Volume Of Interest Windowing).
/// </summary>
/// <remarks>
/// <para>
/// C# syntax:
/// <code>public struct ImGearVOIWindow</code>
/// <para/>Visual Basic syntax:
/// <code>Public Structure ImGearVOIWindow</code>
/// </para>
/// </remarks>
/// <seealso cref="ImGearVOITransform"/><seealso cref="ImGearModalityTransform"/>
/// <seealso cref="ImGearLinearTransform"/>
public struct ImGearVOIWindow
{
	long center;


	/// <summary>
	/// This property holds the VOI window's center value.
	/// </summary>
	/// <remarks>
	/// C# syntax:
	/// <code>public int Center {get; set;}</code>
	/// <para/>Visual Basic syntax:
	/// <code>Public Property Center As Integer	'<em>Read/Write</em></code>
	/// </remarks>
	/// <seealso cref="Center" /><seealso cref="Width" />
	/// <seealso cref="ImGearVOIRules.Center" /><seealso cref="ImGearVOIRules.Width" /><seealso cref="ImGearVOIRules.Mode" />
	/// <seealso cref="Width64" /><seealso cref="Center64" />
	public int Center
	{
		get
		{
			// The 32-bit view throws a range error instead of silently truncating a 64-bit center.
			if( center < Int32.MinValue || center > Int32.MaxValue )
				ImGearException.ThrowError( ImGearErrorCodes.ImGeErrRange, StringTable.GetString(0x304DF) );

			return (Int32)center;
		}
		set
		{
			center = (Int64)value;
		}
	}


	/// <summary>
	/// This property holds the VOI window's center value.
	/// </summary>
	/// <remarks>
	/// C# syntax:
	/// <code>public long Center64 {get; set;}</code>
	/// <para/>Visual Basic syntax:
	/// <code>Public Property Center64 As Long	'<em>Read/Write</em></code>
	/// </remarks>
	/// <seealso cref="Center" /><seealso cref="Width" />
	/// <seealso cref="ImGearVOIRules.Center64" /><seealso cref="ImGearVOIRules.Width64" /><seealso cref="ImGearVOIRules.Mode" />
	/// <seealso cref="Width64" /><seealso cref="Center64" />
	public long Center64
	{
		get
		{
			return center;
		}
		set
		{
			center = value;
		}
	}


	long width;


	/// <summary>
	/// This property holds the VOI window's width value.
	/// </summary>
	/// <remarks>
	/// C# syntax:
	/// <code>public int Width {get; set;}</code>
	/// <para/>Visual Basic syntax:
	/// <code>Public Property Width As Integer	'<em>Read/Write</em></code>
	/// </remarks>
	/// <seealso cref="Center" /><seealso cref="Width" />
	/// <seealso cref="ImGearVOIRules.Center" /><seealso cref="ImGearVOIRules.Width" /><seealso cref="ImGearVOIRules.Mode" />
	/// <seealso cref="Width64" /><seealso cref="Center64" />
	public int Width
	{
		get
		{
			// Same rule as Center: a width beyond the Int32 range throws rather than wrapping.
			if( width < Int32.MinValue || width > Int32.MaxValue )
				ImGearException.ThrowError( ImGearErrorCodes.ImGeErrRange, StringTable.GetString(0x30534) );

			return (Int32)width;
		}
		set
		{
			width = (Int64)value;
		}
	}


	/// <summary>
	/// This property holds the VOI window's width value.
	/// </summary>
	/// <remarks>
	/// C# syntax:
	/// <code>public long Width64 {get; set;}</code>
	/// <para/>Visual Basic syntax:
	/// <code>Public Property Width64 As Long	'<em>Read/Write</em></code>
	/// </remarks>
	/// <seealso cref="Center" /><seealso cref="Width" />
	/// <seealso cref="ImGearVOIRules.Center64" /><seealso cref="ImGearVOIRules.Width64" /><seealso cref="ImGearVOIRules.Mode" />
	/// <seealso cref="Width64" /><seealso cref="Center64" />
	public long Width64
	{
		get
		{
			return width;
		}
		set
		{
			width = value;
		}
	}


	public ImGearVOIWindow( int center, int width )
	{
		this.center = center;
		this.width = width;
	}


	public ImGearVOIWindow( long center, long width )
	{
		this.center = center;
		this.width = width;
	}


	public static ImGearVOIWindow CreateDefault()
	{
		return new ImGearVOIWindow( 0, 0 );
	}


	/// <summary>
	/// Builds a window spanning the full value range of a channel with the given bit depth and
	/// signedness.
	/// </summary>
	public static ImGearVOIWindow CreateFromChannelSpec( int inputDepth, bool isSigned )
	{
		// Depths above 16 bits take the 64-bit path, so the width computed as max - min + 1 cannot
		// overflow Int32.
		if( inputDepth > 16 )
		{
			long min = isSigned ? (long)App.ByteConversion.LutDepthChecks.GetMinForDepth( inputDepth ) : App.ByteConversion.LutDepthChecks.GetUnsignedMinForDepth( inputDepth );
			long max = isSigned ? (long)App.ByteConversion.LutDepthChecks.GetMaxForDepth( inputDepth ) : App.ByteConversion.LutDepthChecks.GetUnsignedMaxForDepth( inputDepth );

			return ImGearVOIWindow.CreateFromMinMax64( min, max );
		}

		int min32 = isSigned ? (Int32)App.ByteConversion.LutDepthChecks.GetMinForDepth( inputDepth ) : (Int32)App.ByteConversion.LutDepthChecks.GetUnsignedMinForDepth( inputDepth );
		int max32 = isSigned ? (Int32)App.ByteConversion.LutDepthChecks.GetMaxForDepth( inputDepth ) : (Int32)App.ByteConversion.LutDepthChecks.GetUnsignedMaxForDepth( inputDepth );

		return ImGearVOIWindow.CreateFromMinMax( min32, max32 );
	}


	/// <summary>
	/// The center rounds up when the span is odd, e.g. min 0, max 255 gives center 128 and width
	/// 256, and Min/Max then return 0 and 255.
	/// </summary>
	public static ImGearVOIWindow CreateFromMinMax( int min, int max )
	{
		int center;
		if( ((max - min) % 2) == 0 )
			center = min + (max - min) / 2;
		else
			center = min + (max - min) / 2 + 1;

		// Width counts both ends inclusive, so min == max still gives width 1.
		int width = Math.Abs(max - min) + 1;

		return new ImGearVOIWindow( center, width );
	}


	/// <summary>
	/// 64-bit twin of CreateFromMinMax, with the same rounding and inclusive width.
	/// </summary>
	public static ImGearVOIWindow CreateFromMinMax64( long min, long max )
	{
		long center;
		if( ((max - min) % 2L) == 0L )
			center = min + (max - min) / 2L;
		else
			center = min + (max - min) / 2L + 1L;

		long width = Math.Abs(max - min) + 1L;

		return new ImGearVOIWindow( center, width );
	}


	/// <summary>
	/// This property returns minimum value based on the VOI window's center and width values.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Calculations are performed as defined in the DICOM standard with account for correct
	/// handling of even/odd width.
	/// </para>
	/// <para/>C# syntax:
	/// <code>public int Min {get;}</code>
	/// <para/>Visual Basic syntax:
	/// <code>Public ReadOnly Property Min As Integer</code>
	/// </remarks>
	/// <seealso cref="Max" /><seealso cref="Min64" />
	/// <seealso cref="ImGearVOIRules.Center64" /><seealso cref="ImGearVOIRules.Width64" /><seealso cref="ImGearVOIRules.Mode" />
	public int Min
	{
		get
		{
			if( center < Int32.MinValue ) ImGearException.ThrowError( ImGearErrorCodes.ImGeErrRange, StringTable.GetString(0x30587) );
			
			// An even width splits evenly around the center, e.g. center 128 and width 256 give
			// Min 0.
			if( (width % 2L) == 0L )
				return (int)center - (int)(width / 2L);
			return (int)center - (int)(width + 1L) / 2;
		}
	}


	/// <summary>
	/// This property returns maximum value based on the VOI window's center and width values.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Calculations are performed as defined in the DICOM standard with account for correct
	/// handling of even/odd width.
	/// </para>
	/// <para/>C# syntax:
	/// <code>public int Max {get;}</code>
	/// <para/>Visual Basic syntax:
	/// <code>Public ReadOnly Property Max As Integer</code>
	/// </remarks>
	/// <seealso cref="Min" /><seealso cref="Max64" />
	/// <seealso cref="ImGearVOIRules.Center64" /><seealso cref="ImGearVOIRules.Width64" /><seealso cref="ImGearVOIRules.Mode" />
	public int Max
	{
		get
		{
			if( center > Int32.MaxValue ) ImGearException.ThrowError( ImGearErrorCodes.ImGeErrRange, StringTable.GetString(0x305D6) );
			
			// For an even width the upper edge sits one below center + width/2, e.g. center 128
			// and width 256 give Max 255.
			if( (width % 2L) == 0L )
				return (int)center + (int)(width / 2L) - 1;
			return (int)center + (int)(width - 1L) / 2;
		}
	}


	/// <summary>
	/// This property returns minimum value based on the VOI window's center and width values.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Calculations are performed as defined in the DICOM standard with account for correct
	/// handling of even/odd width.
	/// </para>
	/// <para/>C# syntax:
	/// <code>public long Min64 {get;}</code>
	/// <para/>Visual Basic syntax:
	/// <code>Public ReadOnly Property Min64 As Long</code>
	/// </remarks>
	/// <seealso cref="Max64" /><seealso cref="Min" />
	/// <seealso cref="ImGearVOIRules.Center64" /><seealso cref="ImGearVOIRules.Width64" /><seealso cref="ImGearVOIRules.Mode" />
	public long Min64
	{
		get
		{
			if( (width % 2L) == 0L )
				return (long)center - (width / 2L);
			return (long)center - (width + 1L) / 2L;
		}
	}


	/// <summary>
	/// This property returns maximum value based on the VOI window's center and width values.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Calculations are performed as defined in the DICOM standard with account for correct
	/// handling of even/odd width.
	/// </para>
	/// <para/>C# syntax:
	/// <code>public long Max64 {get;}</code>
	/// <para/>Visual Basic syntax:
	/// <code>Public ReadOnly Property Max64 As Long</code>
	/// </remarks>
	/// <seealso cref="Min64" /><seealso cref="Max" />
	/// <seealso cref="ImGearVOIRules.Center64" /><seealso cref="ImGearVOIRules.Width64" /><seealso cref="ImGearVOIRules.Mode" />
	public long Max64
	{
		get
		{
			if( (width % 2L) == 0L )
				return (long)center + (width / 2L) - 1L;
			return (long)center + (width - 1L) / 2L;
		}
	}


	/// <summary>
	/// Builds a slope/intercept that maps the window [Min64, Max64] onto output levels
	/// 0..2^bitsStored - 1.
	/// </summary>
	internal ImGearLinearTransform CalculateLinearTransform( int bitsStored )
	{
		long minOutput = 0;
		long maxOutput = App.ByteConversion.LutDepthChecks.GetUnsignedMaxForDepth( bitsStored );

		ImGearLinearTransform transform = default(ImGearLinearTransform);
		// The slope is the number of output levels divided by the number of window levels, both
		// counted inclusively; 256 output levels over a window of 0..255 give slope 1.0.
		transform.Slope = ((double)(maxOutput - minOutput + 1L) / (double)(Max64 - Min64 + 1L));
		// Min64 maps to -0.5, so each input level lands on the centre of its output bin. With
		// slope 1 and Min64 0, the intercept is -0.5.
		transform.Intercept = -Min64 * transform.Slope - 0.5;

		return transform;
	}


}	// ImGearVOIWindow


/// <summary>
/// This structure represents linear transform as described in DICOM standard.
/// </summary>
/// <remarks>
/// C# syntax:
/// <code>public struct ImGearLinearTransform</code>
/// <para/>Visual Basic syntax:
/// <code>Public Structure ImGearLinearTransform</code>
/// </remarks>
/// <seealso cref="ImGearVOITransform"/><seealso cref="ImGearModalityTransform"/><seealso cref="ImGearVOIWindow"/>
public struct ImGearLinearTransform
{
	/// <summary>
	/// This field holds slope value of the linear transform.
	/// </summary>
	/// <remarks>
	/// C# syntax:
	/// <code>public double Slope</code>
	/// <para/>Visual Basic syntax:
	/// <code>Public Slope As Double</code>
	/// </remarks>
	/// <seealso cref="Intercept" />
	public double Slope;


	/// <summary>
	/// This field holds offset value of the linear transform.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Linear transform consists of multiplication by Slope and addition of Intercept value.
	/// </para>
	/// <para>
	/// C# syntax:
	/// <code>public double Intercept</code>
	/// <para/>Visual Basic syntax:
	/// <code>Public Intercept As Double</code>
	/// </para>
	/// </remarks>
	/// <seealso cref="Slope" />
	public double Intercept;


	public ImGearLinearTransform( double slope, double intercept )
	{
		Slope = slope;
		Intercept = intercept;
	}


	/// <summary>
	/// Slope 1 and intercept 0 leave values unchanged.
	/// </summary>
	public static ImGearLinearTransform CreateIdentity()
	{
		return new ImGearLinearTransform( 1.0, 0.0 );
	}
};


}	// ImageGear.Formats.DICOM
