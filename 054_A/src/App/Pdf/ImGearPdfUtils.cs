/*
 * Holds three independent helpers. ColorSpaceResource pulls values out of a CIE-based or ICC color
 * space dictionary and names the device space it maps to. PageMatrix builds and composes 3×3
 * affine matrices that take PDF user space to top-left-origin page coordinates. Ascii85Decoder
 * decodes base-85 text to bytes. Matrices use row vectors: a point (x, y, 1) is multiplied on the
 * left and row 2 holds the translation, so in a product A·B, A acts first.
 */
using System;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats.PDF;
using hb;

namespace App.Pdf {
	// This class is used to access all color space data within a PDF file
	internal class ColorSpaceResource : IDisposable {
		// The name of the device color space this color space maps to.
		public string ColorSpaceName;

		public string Label;

		/// <summary>
		/// Owned by this resource and released in Dispose.
		/// </summary>
		public ImGearPDFBasObj PdfObject = null;
		/// <summary>
		/// Either the dictionary itself or a stream's dictionary; only in the stream case is it a
		/// separate object that Dispose releases on its own.
		/// </summary>
		private ImGearPDFBasDict DictObj = null;

		/// <summary>
		/// At most one of these four is filled, chosen by name: ICCBased fills Icc, CalGray fills
		/// CalRgb, CalRGB fills Lab and Lab fills Indexed, each only when the object is a
		/// dictionary or stream.
		/// </summary>
		public ColorSpaceInfo Icc = null;
		public ColorBounds CalRgb = null;
		public ColorTransform Lab = null;
		public ColorSampleRange Indexed = null;

		public void Dispose() {
			if( PdfObject != null ) {
				if( ( PdfObject is ImGearPDFBasStream ) && ( DictObj != null ) ) {
					DictObj.Dispose();
				}
				PdfObject.Dispose();
			}
			GC.SuppressFinalize( this );
		}

		public ColorSpaceResource( string aName, ImGearPDFBasObj aObj ) {
			PdfObject = aObj;
			if( aObj is ImGearPDFBasDict ) {
				DictObj = aObj as ImGearPDFBasDict;
			} else if( aObj is ImGearPDFBasStream ) {
				DictObj = ( aObj as ImGearPDFBasStream ).Dict;
			}

			// Names other than these four leave every value field and ColorSpaceName null.
			if( aName == ResourceStrings.CalGray() ) {
				InitCalGray();
			} else if( aName == ResourceStrings.CalRGB() ) {
				InitCalRGB();
			} else if( aName == ResourceStrings.Lab() ) {
				InitLab();
			} else if( aName == ResourceStrings.ICCBased() ) {
				// Only a stream carries profile bytes; a bare dictionary yields a null
				// LookupTable.
				InitICCBased( ( aObj is ImGearPDFBasStream ) ? ( ( aObj as ImGearPDFBasStream ).Value ) : null );
			}
		}

		// This function reads a three component value from the dictionary, if any.
		private TristimulusValue GetColorRange( string arrName ) {
			// Null when there is no dictionary, when the entry is missing or not an array, or when
			// it does not hold exactly three numbers.
			TristimulusValue result = null;
			if( DictObj != null ) {
				using( var arrObj = DictObj.GetOrNull( new ImGearPDFAtom( arrName ) ) ) {
					if( arrObj is ImGearPDFBasArray ) {
						var aList = global::Core.BasObjReader.ReadDoubleArray( arrObj as ImGearPDFBasArray );
						if( aList.Length == 3 ) {
							result   = new TristimulusValue();
							result.X = aList[0];
							result.Y = aList[1];
							result.Z = aList[2];
						}
					}
				}
			}
			return result;
		}

		private TristimulusValue GetWhitePoint() {
			return GetColorRange( ResourceStrings.WhitePoint() );
		}
		private TristimulusValue GetBlackPoint() {
			return GetColorRange( ResourceStrings.BlackPoint() );
		}

		private void InitICCBased( byte[] bits ) {
			if( DictObj != null ) {
				Icc = new ColorSpaceInfo();
				using( var intObj = DictObj.GetOrNull( new ImGearPDFAtom( ResourceStrings.N() ) ) ) {
					// The N entry must be an integer object; the direct cast throws when it is
					// absent or of another type.
					Icc.ComponentCount = ( (ImGearPDFBasInt)intObj ).Value;
				}
				Icc.LookupTable = bits;
				using( var nameObj = DictObj.GetOrNull( new ImGearPDFAtom( ResourceStrings.Alternate() ) ) ) {
					// A name, or an array whose element 0 is a name, sets ColorSpaceName directly.
					// An array starting with anything else leaves it null without falling back to
					// N.
					if( nameObj is ImGearPDFBasName ) {
						Icc.SpaceName = ( nameObj as ImGearPDFBasName ).Value.String;
						ColorSpaceName = Icc.SpaceName;
					} else if( nameObj is ImGearPDFBasArray ) {
						using( var arrObj = ( nameObj as ImGearPDFBasArray ).Get( 0 ) ) {
							if( arrObj is ImGearPDFBasName ) {
								Icc.SpaceName = ( arrObj as ImGearPDFBasName ).Value.String;
								ColorSpaceName = Icc.SpaceName;
							}
						}
					} else {
						// No alternate color spaces
						switch( Icc.ComponentCount ) {
						case 1:
							ColorSpaceName = ResourceStrings.DeviceGray();
							break;
						case 3:
							ColorSpaceName = ResourceStrings.DeviceRGB();
							break;
						case 4:
							ColorSpaceName = ResourceStrings.DeviceCMYK();
							break;
						}
					}
				}
			}
		}

		private void InitCalGray() {
			if( DictObj != null ) {
				CalRgb = new ColorBounds();
				// White point goes to Minimum and black point to Maximum; either is null when
				// absent or malformed.
				CalRgb.Minimum = GetWhitePoint();
				CalRgb.Maximum = GetBlackPoint();
			}
			// Set even without a dictionary, so a CalGray space still maps to gray.
			ColorSpaceName = ResourceStrings.DeviceGray();
		}

		private void InitCalRGB() {
			if( DictObj != null ) {
				Lab = new ColorTransform();
				// White point, black point, gamma and matrix are stored as Source, Target, Weight
				// and Matrix.
				Lab.Source = GetWhitePoint();
				Lab.Target = GetBlackPoint();
				using( var gammaObj = DictObj.GetOrNull( new ImGearPDFAtom( ResourceStrings.Gamma() ) ) ) {
					Lab.Weight = global::Core.BasObjReader.ReadNumbers( gammaObj );
				}
				using( var matrixObj = DictObj.GetOrNull( new ImGearPDFAtom( ResourceStrings.Matrix() ) ) ) {
					Lab.Matrix = global::Core.BasObjReader.ReadDoubleArray( matrixObj as ImGearPDFBasArray );
				}
			}
			ColorSpaceName = ResourceStrings.DeviceRGB();
		}

		private void InitLab() {
			if( DictObj != null ) {
				Indexed = new ColorSampleRange();
				// White point, black point and the Range array are stored as Start, End and
				// Samples.
				Indexed.Start = GetWhitePoint();
				Indexed.End = GetBlackPoint();
				using( var rangeObj = DictObj.GetOrNull( new ImGearPDFAtom( ResourceStrings.Range() ) ) ) {
					Indexed.Samples = global::Core.BasObjReader.ReadDoubleArray( rangeObj as ImGearPDFBasArray );
				}
			}
			ColorSpaceName = ResourceStrings.Lab();
		}
	}

	// Class for Affine Conversions using Matrix
	// The new x' and y' are computed as follows:
	// x' = x * a + y * c + e
	// y' = x * b + y * d + f
	// 
	// X00 X01 0
	// X10 X11 0
	// X20 X21 1
	internal class PageMatrix {
		/// <summary>
		/// Applied to points before Matrix; it is the passed initial matrix, or identity when none
		/// is given.
		/// </summary>
		private double[,] InitialMatrix;
		/// <summary>
		/// Page transform with the entered matrices composed in front of it; stays null when there
		/// is no page and no matrices.
		/// </summary>
		public double[,] Matrix = null;
		private ImGearPDFPage PageObj = null;

		public PageMatrix( ImGearPDFPage page, ImGearPDFFixedMatrix[] matrix, ImGearPDFFixedMatrix initMatrix ) {
			InitialMatrix = ToMatrix( initMatrix );
			if( InitialMatrix == null ) {
				InitialMatrix = InitMatrix();
			}
			PageObj = page;
			if( PageObj != null ) {
				CreatePageTransformation();
			}
			// Entered after the page transform, so the matrices are prepended and act on points
			// before it.
			EnterMatrix( matrix );
		}
		public ImGearDoublePoint ToDevicePoint( ImGearPDFFixedPoint p, bool f = false ) {
			var result = new ImGearDoublePoint( ImGearPDF.FixedToDouble( p.H ), ImGearPDF.FixedToDouble( p.V ) );

			return ToDevicePoint( result, f );
		}

		public ImGearDoublePoint ToDevicePoint( ImGearDoublePoint p, bool f = false ) {
			// With f true, identity replaces InitialMatrix; CreatePageTransformation uses this to
			// map crop corners through Matrix alone. Matrix must not be null here.
			var temp = GetPoint( p, f ? InitMatrix() : InitialMatrix );
			return GetPoint( temp, Matrix );
		}

		private void EnterMatrix( ImGearPDFFixedMatrix[] matrix ) {
			// Walking from the last entry and prepending each gives matrix[0]·matrix[1]·…·Matrix,
			// so entry 0 acts first. Multiply needs both operands, so with no page the array must
			// be empty.
			for( var aInd = matrix.Length - 1; aInd >= 0; aInd-- ) {
				var matr = ToMatrix( matrix[aInd] );
				Matrix = Multiply( matr, Matrix );
			}
		}

		private double[,] InitMatrix() {
			var inMatrix = new double[3, 3] {
				{0, 0, 0},
				{0, 0, 0},
				{0, 0, 0}
			};
			inMatrix[2, 2] = inMatrix[0, 0] = inMatrix[1, 1] = 1;

			return inMatrix;
		}

		/// <summary>
		/// Move, Scale and Rotation append their step, so it acts after everything already in
		/// matrix.
		/// </summary>
		private double[,] Move( double[,] matrix, double x_move, double y_move ) {
			var move = InitMatrix();
			move[2, 0] = x_move;
			move[2, 1] = y_move;
			return Multiply( matrix, move );
		}

		private double[,] Scale( double[,] matrix, double x_scale, double y_scale ) {
			var scale = InitMatrix();
			scale[0, 0] = x_scale;
			scale[1, 1] = y_scale;
			return Multiply( matrix, scale );
		}

		private double[,] Rotation( double[,] matrix, ImGearRotationValues aRotation ) {
			var rotate = InitMatrix();
			switch( aRotation ) {
			// VALUE_90 maps (x, y) to (-y, x) and VALUE_270 maps it to (y, -x); other values keep
			// the identity.
			case ImGearRotationValues.VALUE_180:
				rotate[0, 0] = rotate[1, 1] = -1;
				break;
			case ImGearRotationValues.VALUE_270:
				rotate[0, 0] = rotate[1, 1] = 0;
				rotate[0, 1] = -1;
				rotate[1, 0] = 1;
				break;
			case ImGearRotationValues.VALUE_90:
				rotate[0, 0] = rotate[1, 1] = 0;
				rotate[0, 1] = 1;
				rotate[1, 0] = -1;
				break;
			}
			return Multiply( matrix, rotate );
		}

		/// <summary>
		/// Plain 3×3 product left·right; with row vectors, left acts first.
		/// </summary>
		private double[,] Multiply( double[,] left, double[,] right ) {
			var aMatrix = left;
			var bMatrix = right;
			var cMatrix = new double[3, 3];
			for( var i = 0; i < 3; i++ ) {
				for( var j = 0; j < 3; j++ ) {
					cMatrix[i, j] = 0;
					for( var k = 0; k < 3; k++ ) {
						cMatrix[i, j] += aMatrix[i, k]*bMatrix[k, j];
					}
				}
			}
			return cMatrix;
		}

		/// <summary>
		/// Puts A, B, C and D in the linear part and H, V in row 2 as the translation; a null input
		/// gives null.
		/// </summary>
		public static double[,] ToMatrix( ImGearPDFFixedMatrix page ) {
			if( page == null ) {
				return null;
			}
			return new[,] {
				{ImGearPDF.FixedToDouble( page.A ), ImGearPDF.FixedToDouble( page.B ), 0},
				{ImGearPDF.FixedToDouble( page.C ), ImGearPDF.FixedToDouble( page.D ), 0},
				{ImGearPDF.FixedToDouble( page.H ), ImGearPDF.FixedToDouble( page.V ), 1}
			};
		}

		private void CreatePageTransformation() {
			// yMove is |Top|, plus |Bottom| when Bottom is negative.
			var yMove = Math.Abs( PageObj.CropRectangle.Top );
			if( PageObj.CropRectangle.Bottom < 0 ) {
				yMove -= PageObj.CropRectangle.Bottom;
			}
			// E.g. crop 0,0 to 612,792 with no rotation: yMove is 792, (0, 792) goes to (0, 0) and
			// (612, 0) goes to (612, 792), so the top-left corner becomes the origin and y grows
			// downward.
			Matrix = InitMatrix();
			Matrix = Move( Matrix, 0, -yMove );
			Matrix = Scale( Matrix, 1, -1 );
			Matrix = Move( Matrix, -PageObj.CropRectangle.Left, 0 );
			Matrix = Rotation( Matrix, PageObj.Rotation );
			var temp1 = new ImGearPDFFixedPoint( ImGearPDF.IntToFixed( PageObj.CropRectangle.Left ), ImGearPDF.IntToFixed( PageObj.CropRectangle.Top ) );
			var temp2 = new ImGearPDFFixedPoint( ImGearPDF.IntToFixed( PageObj.CropRectangle.Right ), ImGearPDF.IntToFixed( PageObj.CropRectangle.Bottom ) );
			// Both crop corners are mapped through the steps so far. Shifting by their minima
			// returns the page's top-left to the origin after a rotation has made coordinates
			// negative.
			var user1 = ToDevicePoint( temp1, true );
			var user2 = ToDevicePoint( temp2, true );
			var xshift = Math.Min( user1.X, user2.X );
			var yshift = Math.Min( user1.Y, user2.Y );
			Matrix = Move( Matrix, -xshift, -yshift );
		}

		private ImGearDoublePoint GetPoint( ImGearDoublePoint p, double[,] matrix ) {
			// p' ( p'x , p'y , 1 ) = p ( px , py , 1 ) * matrix ( 3 * 3 )
			var result = new ImGearDoublePoint {
				X = matrix[0, 0]*p.X + matrix[1, 0]*p.Y + matrix[2, 0],
				Y = matrix[0, 1]*p.X + matrix[1, 1]*p.Y + matrix[2, 1]
			};
			return result;
		}

		/// <summary>
		/// With after true it returns scale·matrix, so points are scaled before matrix acts; with
		/// false it returns matrix·scale.
		/// </summary>
		public static double[,] CreateScale( double[,] matrix, double x_scale, double y_scale, bool after ) {
			var myMatrix = new double[3, 3] {
				{0, 0, 0},
				{0, 0, 0},
				{0, 0, 0}
			};
			myMatrix[0, 0] = x_scale;
			myMatrix[1, 1] = y_scale;
			myMatrix[2, 2] = 1;
			return after ? Concatenate( matrix, myMatrix ) : Concatenate( myMatrix, matrix );
		}

		/// <summary>
		/// Same ordering as CreateScale, with (x_move, y_move) placed in the translation row.
		/// </summary>
		public static double[,] CreateTranslate( double[,] matrix, double x_move, double y_move, bool after ) {
			var move = new double[3, 3] {
				{0, 0, 0},
				{0, 0, 0},
				{0, 0, 0}
			};
			move[0, 0] = 1;
			move[1, 1] = 1;
			move[2, 2] = 1;
			move[2, 0] = x_move;
			move[2, 1] = y_move;
			return after ? Concatenate( matrix, move ) : Concatenate( move, matrix );
		}

		public static ImGearDoublePoint TransformPoint( double[,] matrix, ImGearDoublePoint p ) {
			// p' ( p'x , p'y , 1 ) = p ( px , py , 1 ) * matrix ( 3 * 3 )
			var result = new ImGearDoublePoint {
				X = matrix[0, 0]*p.X + matrix[1, 0]*p.Y + matrix[2, 0],
				Y = matrix[0, 1]*p.X + matrix[1, 1]*p.Y + matrix[2, 1]
			};
			return result;
		}

		// This function transforms inPointX, inPointY in place
		public static void TransformInPlace( double[,] matrix, ref double inPointX, ref double inPointY ) {
			// The new x is kept aside so that the y formula still reads the original x.
			var XCoord = matrix[0, 0]*inPointX + matrix[1, 0]*inPointY + matrix[2, 0];
			inPointY = matrix[0, 1]*inPointX + matrix[1, 1]*inPointY + matrix[2, 1];
			inPointX = XCoord;
		}

		public static double[,] Concatenate( double[,] matrix, double[,] newMatrix ) {
			var tempMatrix = new double[3, 3];
			for( var i = 0; i < 3; i++ ) {
				for( var j = 0; j < 3; j++ ) {
					// Entry [j, i] is row j of newMatrix times column i of matrix, so the result
					// is newMatrix·matrix and newMatrix acts on points first.
					tempMatrix[j, i] = matrix[0, i]*newMatrix[j, 0] + matrix[1, i]*newMatrix[j, 1] + matrix[2, i]*newMatrix[j, 2];
				}
			}
			return tempMatrix;
		}

		// This function returns the inverted matrix, or null if it cannot be inverted
		public static double[,] Invert( double[,] matrix ) {
			if( matrix.GetLength( 0 ) != matrix.GetLength( 1 ) ) {
				return null;
			}
			if( matrix.GetLength( 0 ) != 3 ) {
				return null;
			}
			// The letters read the matrix transposed (b is [1,0], d is [0,1]), and the cofactors
			// are written back in the same layout, which gives the inverse. E.g. a translation of
			// 5 in [2,0] inverts to -5. Only an exactly zero determinant returns null.
			var a = matrix[0, 0];
			var b = matrix[1, 0];
			var c = matrix[2, 0];
			var d = matrix[0, 1];
			var e = matrix[1, 1];
			var f = matrix[2, 1];
			var g = matrix[0, 2];
			var h = matrix[1, 2];
			var i = matrix[2, 2];
			var determ = a*e*i + b*f*g + c*d*h - a*f*h - b*d*i - c*e*g;
			if( determ == 0 ) {
				return null;
			}
			var invMatrix = new[,] {
				{(e*i - h*f)/determ, -(d*i - g*f)/determ, (d*h - g*e)/determ},
				{-(b*i - h*c)/determ, (a*i - g*c)/determ, -(a*h - g*b)/determ},
				{(b*f - e*c)/determ, -(a*f - d*c)/determ, (a*e - d*b)/determ}
			};
			return invMatrix;
		}

		/// <summary>
		/// Without Matrix it returns a copy of InitialMatrix; otherwise it returns
		/// InitialMatrix·Matrix, the same order ToDevicePoint applies.
		/// </summary>
		public double[,] GetMatrix() {
			double[,] matrix = new double[3, 3];
			if( Matrix == null ) {
				Array.Copy( InitialMatrix, 0, matrix, 0, 9 );
				return matrix;
			}
			return Concatenate( Matrix, InitialMatrix );
		}
	}

	// Utility functions to decode PDF ASCII85 data
	// (base-85) numbering system to encode binary data
	internal static class Ascii85Decoder {
		private const char EA85FirstChar = '!';

		// this is the character that maps to the number 84
		private const char EA85LastChar = 'u';
		private static readonly uint[] intexp = new uint[] {52200625, 614125, 7225, 85, 1};

		// 85**4, 85**3, 85**2, 85**1, 85**0

		public static byte[] Decode( string data ) {
			if( data == null ) {
				throw new ArgumentNullException( ResourceStrings.Ascii85NullData() );
			}
			using( var ms = new MemoryStream( data.Length*4/5 ) ) {
				// n counts the digits in the current group, d accumulates its value, and zD marks
				// that '~' was seen and '>' must follow.
				var n = 0;
				uint d = 0;
				var zD = false;
				var sData = data.ToCharArray();
				for( var i = 0; i < sData.Length; i++ ) {
					var ch = sData[i];
					if( zD ) {
						if( ch != '>' ) {
							throw new FormatException( ResourceStrings.Ascii85InvalidData() );
						}
						zD = false;
						continue;
					}
					// 'z' is only accepted between groups, where d is 0, so it writes four zero
					// bytes. Inside a group it ends in the invalid-data error, because 'z' lies
					// above 'u'.
					if( (Char)ch == (Char)'z' && n == 0 ) {
						WriteOut( ms, d );
						continue;
					}
					if( (Char)ch >= (Char)EA85FirstChar && (Char)ch <= (Char)EA85LastChar ) {
						try {
							// Each digit adds (char - 33) times its place value, and checked
							// arithmetic turns a group above uint.MaxValue into a FormatException.
							// E.g. "!!!!!" gives four zero bytes.
							d = checked( d + intexp[n]*( (UInt32)ch - 33 ) );
						} catch( OverflowException e ) {
							throw new FormatException( ResourceStrings.Ascii85Overflow(), e );
						}
						n++;
						if( n == 5 ) {
							WriteOut( ms, d );
							n = 0;
							d = 0U;
						}
						continue;
					}
					if( !IsWhiteSpace( ch ) ) {
						// '~' must be followed immediately by '>'; decoding then carries on with
						// any characters after it.
						if( ch == '~' ) {
							zD = true;
						} else {
							throw new FormatException( ResourceStrings.Ascii85InvalidData() );
						}
					}
				}
				// A final group of one digit cannot encode a byte. A group of 2 to 4 digits is
				// padded with 'u' (84) and gives n - 1 bytes.
				if( n == 1 ) {
					throw new FormatException( ResourceStrings.Ascii85Truncated() );
				}
				if( n > 1 ) {
					for( int i = n; i < 5; i++ ) {
						try {
							d = checked( d + 84*intexp[i] );
						} catch( OverflowException e ) {
							throw new FormatException( ResourceStrings.Ascii85Overflow(), e );
						}
					}
					WriteOut( ms, d, 5 - n );
				}
				return ms.ToArray();
			}
		}

		private static bool IsWhiteSpace( char c ) {
			// NUL, tab, LF, FF, CR and space are skipped between digits.
			return c == '\0' || c == '\t' || c == '\n' || c == '\f' || c == '\r' || c == ' ';
		}

		private static void WriteOut( Stream ms, uint ud, int cB = 0 ) {
			// Writes the bytes of ud high byte first, dropping cB bytes from the end; e.g. cB 3
			// keeps only the high byte.
			ms.WriteByte( (byte)( ud >> 24 ) );
			if( cB == 3 ) {
				return;
			}
			ms.WriteByte( (byte)( ( ud >> 16 ) & 0xFF ) );
			if( cB == 2 ) {
				return;
			}
			ms.WriteByte( (byte)( ( ud >> 8 ) & 0xFF ) );
			if( cB == 1 ) {
				return;
			}
			ms.WriteByte( (byte)( ud & 0xFF ) );
		}
	}
} //namespace
