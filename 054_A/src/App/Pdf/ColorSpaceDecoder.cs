/*
 * Turns a PDF color space object, either a bare name or an array, into an ImageGear color space,
 * and converts float color samples into bytes for it. The constructor reads the space name. For
 * Separation and DeviceN it keeps array element 2 as the alternate space, and for ICCBased,
 * CalGray, CalRGB and Lab it builds a ColorSpaceResource from element 1. Other names keep neither.
 * GetColorSpace and EncodeSamples branch on which of the two was set, and Dispose releases the
 * object passed in together with everything derived from it.
 */
namespace App.Pdf {
	using System;
	using ImageGear.Formats.PDF;
	using ImageGear.Core;
	using hb;

	internal sealed class ColorSpaceDecoder : IDisposable {
		/// <summary>
		/// Name found by GetSpaceName; the constructor uses it to pick which of the fields below to
		/// fill.
		/// </summary>
		private string ccColorSpace;

		// The color space object from the PDF.
		private ImGearPDFBasObj colorSpaceObj;

		// For Separation and DeviceN this is colorSpaceObj[2], i.e. the alternate color space.
		private ImGearPDFBasObj alternateSpace;

		// For the other supported color spaces this is built from colorSpaceObj[1].
		private ColorSpaceResource baseColorSpace;

		// Derive the colorspace name from the provided object.
		public static string GetSpaceName( ImGearPDFBasObj colorSpaceObj ) {
			// Falls back to UnknownSpace unless the object is a name, or an array whose element 0
			// is a name; e.g. [ /Lab dict ] gives Lab.
			var res = ResourceStrings.UnknownSpace();
			if( colorSpaceObj is ImGearPDFBasName ) {
				res = ( (ImGearPDFBasName)colorSpaceObj ).Value.String;
			} else if( colorSpaceObj is ImGearPDFBasArray ) {
				using( var colorSpaceChildObj = ( (ImGearPDFBasArray)colorSpaceObj ).Get( 0 ) ) {
					if( colorSpaceChildObj is ImGearPDFBasName ) {
						res = ( (ImGearPDFBasName)colorSpaceChildObj ).Value.String;
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Returns the stream bytes only when element 0 is the ICCBased name and element 1 is a
		/// stream; otherwise it returns null.
		/// </summary>
		private static byte[] ReadIccStream( ImGearPDFBasArray profileObj ) {
			byte[] result = null;
			using( var obj1 = profileObj.Get( 0 ) ) {
				if( ( obj1 is ImGearPDFBasName ) && ( (ImGearPDFBasName)obj1 ).Value.String == ResourceStrings.ICCBased() ) {
					using( var stmObj = profileObj.Get( 1 ) ) {
						if( stmObj is ImGearPDFBasStream ) {
							result = ( (ImGearPDFBasStream)stmObj ).Value;
						}
					}
				}
			}
			return result;
		}

		// Returns the ICC profile data of the base color space, if any.
		public byte[] GetIccProfile() {
			// Icc is only set for an ICCBased base space, and LookupTable is null when element 1
			// was a bare dictionary rather than a stream.
			if( ( baseColorSpace != null ) && ( baseColorSpace.Icc != null ) ) {
				return baseColorSpace.Icc.LookupTable;
			}
			return null;
		}

		/// <summary>
		/// Static, and it does not dispose colorSpaceObj. An array is read directly; a dictionary
		/// is searched for an array under three keys in turn.
		/// </summary>
		public static byte[] ExtractIccProfile( ImGearPDFBasObj colorSpaceObj ) {
			byte[] result = null;
			if( colorSpaceObj != null ) {
				if( colorSpaceObj is ImGearPDFBasArray ) {
					result = ReadIccStream( (ImGearPDFBasArray)colorSpaceObj );
				} else if( colorSpaceObj is ImGearPDFBasDict ) {
					var childObj = ( (ImGearPDFBasDict)colorSpaceObj ).GetOrNull( new ImGearPDFAtom( ResourceStrings.IccEntryPrimary() ) );
					// Moves to the next key only when the lookup yields a PDF null object.
					if( childObj is ImGearPDFBasNull ) {
						childObj = ( (ImGearPDFBasDict)colorSpaceObj ).GetOrNull( new ImGearPDFAtom( ResourceStrings.IccEntrySecondary() ) );
					}
					if( childObj is ImGearPDFBasNull ) {
						childObj = ( (ImGearPDFBasDict)colorSpaceObj ).GetOrNull( new ImGearPDFAtom( ResourceStrings.IccEntryFallback() ) );
					}
					if( ( childObj is ImGearPDFBasArray ) && ( childObj is ImGearPDFBasArray ) ) {
						result = ReadIccStream( (ImGearPDFBasArray)childObj );
					}
					if( childObj != null ) {
						childObj.Dispose();
					}
				}
			}
			return result;
		}

		public void Dispose() {
			if( alternateSpace != null ) {
				alternateSpace.Dispose();
			}
			if( baseColorSpace != null ) {
				baseColorSpace.Dispose();
			}
			if( colorSpaceObj != null ) {
				colorSpaceObj.Dispose();
			}
			GC.SuppressFinalize( this );
		}

		// Provide the colorspace object from the PDF, this is normally an array,
		// but can sometimes just be a name, e.g. [ /DeviceRGB ] or simply /DeviceRGB.
		public ColorSpaceDecoder( ImGearPDFBasObj aColorSpaceObject ) {
			// Dispose releases this object along with the alternate and base spaces taken from it.
			colorSpaceObj = aColorSpaceObject;
			ccColorSpace = GetSpaceName( aColorSpaceObject );
			var val = ccColorSpace;
			if( val == ResourceStrings.Separation() ||
				val == ResourceStrings.DeviceN() ) {
				// Returning here keeps Separation and DeviceN from also getting a base space, so
				// at most one of alternateSpace and baseColorSpace is set.
				InitAlternateColorSpace( ccColorSpace );
				return;
			}
			if( val == ResourceStrings.ICCBased() ||
				val == ResourceStrings.CalGray() ||
				val == ResourceStrings.CalRGB() ||
				val == ResourceStrings.Lab() ) {
				InitBaseColorSpace( ccColorSpace );
			}
		}

		private void InitBaseColorSpace( string aResName ) {
			if( ( colorSpaceObj is ImGearPDFBasArray ) && ( colorSpaceObj as ImGearPDFBasArray ).Length >= 2 ) {
				// The resource reads all its values in its constructor, before this using block
				// disposes element 1.
				using( var csObj = ( colorSpaceObj as ImGearPDFBasArray ).Get( 1 ) ) {
					baseColorSpace = new ColorSpaceResource( aResName, csObj );
				}
			}
		}

		private void InitAlternateColorSpace( string aResName ) {
			if( colorSpaceObj is ImGearPDFBasArray ) {
				var cMArray = colorSpaceObj as ImGearPDFBasArray;
				// Held in the field rather than a using block because GetColorSpace reads it
				// later; Dispose releases it.
				alternateSpace = cMArray.Get( 2 );
			}
		}

		// Forms a byte array along the x axis that represents the number of colors per pixel along the y axis.
		// Outer index selects pixel (y) value, inner index selects color for that pixel (x)
		public byte[] EncodeSamples( float[][] inputBytes ) {
			byte[] convertedBytes;
			var index = 0;
			// Without an alternate space the floats are copied row by row, each clamped and scaled
			// to a byte. Every row must be as long as row 0, and the input needs at least one row.
			if( alternateSpace == null ) {
				convertedBytes = new byte[inputBytes.Length*inputBytes[0].Length];
				for( var i = 0; i < inputBytes.Length; ++i ) {
					for( var j = 0; j < inputBytes[i].Length; ++j ) {
						convertedBytes[index++] = GetByteFromFloat( inputBytes[i][j] );
					}
				}
			} else {
				// Element 3 of a Separation or DeviceN array is the tint transform, run on each
				// sample to get the alternate-space components.
				using( var tintTransform = ( colorSpaceObj as ImGearPDFBasArray ).Get( 3 ) ) {
					var colours = GraphicStateHelper.ApplyFunction( tintTransform.NativeHandle, inputBytes[0] );
					var componentCount = 0;
					// The component count is the number of leading non-NaN results for row 0; e.g.
					// four values then NaN gives four bytes per row.
					for( ; !float.IsNaN( colours[componentCount] ); componentCount++ ) {
					}
					convertedBytes = new byte[inputBytes.Length*componentCount];
					for( var i = 0; i < inputBytes.Length; ++i ) {
						colours = GraphicStateHelper.ApplyFunction( tintTransform.NativeHandle, inputBytes[i] );
						for( var j = 0; j < componentCount; ++j ) {
							convertedBytes[index++] = GetByteFromFloat( colours[j] );
						}
					}
				}
			}
			return convertedBytes;
		}

		private byte GetByteFromFloat( double c ) {
			// Clamps to 0..1 and rounds: 0.5 gives 128 (127.5 + 0.5), 1.0 gives 255, and -0.2
			// gives 0.
			if( c > 1.0 ) {
				c = 1.0;
			} else if( c < 0.0 ) {
				c = 0.0;
			}
			return (byte)( c*255 + 0.5 );
		}

		private ImGearColorSpace ColorSpaceConversion( string resName ) {
			ImGearColorSpace result;
			// Only these four names map to a known id. CalGray and CalRGB arrive here as
			// DeviceGray and DeviceRGB, and anything else, null included, becomes Unknown.
			if( resName == ResourceStrings.DeviceGray() ) {
				result = new ImGearColorSpace( ImGearColorSpaceIDs.I );
			} else if( resName == ResourceStrings.DeviceRGB() ) {
				result = new ImGearColorSpace( ImGearColorSpaceIDs.RGB );
			} else if( resName == ResourceStrings.DeviceCMYK() ) {
				result = new ImGearColorSpace( ImGearColorSpaceIDs.CMYK );
			} else if( resName == ResourceStrings.Lab() ) {
				result = new ImGearColorSpace( ImGearColorSpaceIDs.Lab );
			} else {
				result = new ImGearColorSpace( ImGearColorSpaceIDs.Unknown );
			}
			return result;
		}

		private ImGearColorSpace ColorSpaceConversion( ImGearPDFBasObj colorSpaceObj ) {
			var spaceName = GetSpaceName( colorSpaceObj );
			return ColorSpaceConversion( spaceName );
		}

		// Determine the color space based on ccColorSpace and assign it to ImGearColorSpace.
		public ImGearColorSpace GetColorSpace() {
			ImGearColorSpace result;
			if( alternateSpace != null ) {
				var spaceName = GetSpaceName( alternateSpace );
				// An ICCBased alternate is resolved through a temporary resource built from its
				// stream, which names the device space from its Alternate or N entries.
				if( spaceName == ResourceStrings.ICCBased() && alternateSpace is ImGearPDFBasArray ) {
					if( ( alternateSpace as ImGearPDFBasArray ).Length >= 2 ) {
						using( var profileObj = ( alternateSpace as ImGearPDFBasArray ).Get( 1 ) ) {
							using( var profileSpace = new ColorSpaceResource( spaceName, profileObj ) ) {
								result = ColorSpaceConversion( profileSpace.ColorSpaceName );
							}
						}
					} else {
						result = new ImGearColorSpace( ImGearColorSpaceIDs.Unknown );
					}
				} else {
					result = ColorSpaceConversion( alternateSpace );
				}
			} else if( baseColorSpace != null ) {
				// E.g. [ /ICCBased stream ] with three components and no alternate gives
				// DeviceRGB, hence RGB.
				result = ColorSpaceConversion( baseColorSpace.ColorSpaceName );
			} else {
				// Plain names such as /DeviceCMYK are mapped by their own name, and Indexed or
				// Pattern end up Unknown.
				result = ColorSpaceConversion( colorSpaceObj );
			}
			return result;
		}
	}
}
