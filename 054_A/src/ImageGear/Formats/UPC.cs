/*
 * Turns vector annotation data into PDF content-stream text and into PDF dictionary entries, and
 * reads some of those entries back. Arrow heads and closed polylines are appended as path
 * operators to a caller's string, and each emitted point grows a fixed-point bounding rectangle
 * through WCB. Polyline points are offset from the rectangle IAB, and new PDF objects are built
 * against the member Z. View matrices are written as ORIENT_KEYS by JDB and ODB with NDB, and
 * parsed back by GDB. The soft-mask group that LDB and MDB write is the same structure that HDB
 * and IDB read.
 */
using System;
using System.Collections;
using System.Globalization;

using ImageGear.Core;
using ImageGear.Vector;
using ImageGear.ART.XML;
using ImageGear.Formats.PDF;

namespace ImageGear.Formats
{
	/// <summary>
	/// Converted vectors implementation.
	/// </summary>
	internal partial class UPC : ImGearPDFObject
	{

		/// <summary>
		/// Adds an arrow head path to the content string.
		/// </summary>
		private void VCB( ref string str, ImGearDoublePoint a, ImGearDoublePoint b,
			double width, ImGearPDFFixedRect pdfRect, ImGearARTXMLhead head )
		{
			ImGearPDFAtom atom = WEB( head );
			// The head style atom from WEB picks the output: "none" appends nothing and leaves the
			// rectangle untouched.
			if ( atom.String == "none" )
				return;
			// Converts degrees to radians, so an Angle of 30 gives about 0.5236.
			double angle = 3.1415926535 * head.Angle / 180;
			double dx = b.X - a.X;
			double dy = b.Y - a.Y;
			double leg = Math.Sqrt( Math.Pow( dx, 2 ) + Math.Pow( dy, 2 ) );
			// Rotates the shaft vector (a to b) by +angle. Scaling by Length/leg below puts the
			// wing Length units from the tip a. For a=(0,0), b=(10,0), 30 degrees and Length 5,
			// the wings are (4.33, 2.5) and (4.33, -2.5).
			double xDelta = dx * Math.Cos( angle ) - dy * Math.Sin( angle );
			double yDelta = dx * Math.Sin( angle ) + dy * Math.Cos( angle );
			double x = a.X;
			double y = a.Y;
			// When a equals b the shaft has zero length, so the division is skipped and both wings
			// collapse onto the tip.
			if ( leg > 0 )
			{
				x += xDelta * head.Length / leg;
				y += yDelta * head.Length / leg;
			}
			// Each wing point widens the bounding rectangle by the stroke width.
			WCB( pdfRect, width, x, y );
			xDelta = dx * Math.Cos( -angle ) - dy * Math.Sin( -angle );
			yDelta = dx * Math.Sin( -angle ) + dy * Math.Cos( -angle );
			double xx = a.X;
			double yy = a.Y;
			if ( leg > 0 )
			{
				xx += xDelta * head.Length / leg;
				yy += yDelta * head.Length / leg;
			}
			WCB( pdfRect, width, xx, yy );
			// Emits a moveto to one wing, then linetos to the tip and the other wing. This forms
			// an open V whose apex is a.
			str += String.Format( CultureInfo.InvariantCulture, "{0} {1} m ", x, y );
			str += String.Format( CultureInfo.InvariantCulture, "{0} {1} l ", a.X, a.Y );
			str += String.Format( CultureInfo.InvariantCulture, "{0} {1} l ", xx, yy );
			// "out" appends the fill operator f and "fill" appends b (close, fill and stroke). Any
			// other style string leaves the path with no painting operator.
			if ( atom.String == "out" )
				str += String.Format( "f\n" );
			else if ( atom.String == "fill" )
				str += String.Format( "b\n" );
		}

		/// <summary>
		/// Calc MediaBox for Polygon and Polyline.
		/// </summary>
		private void WCB( ImGearPDFFixedRect pdfRect, double width, double x, double y )
		{
			// Converts each coordinate to fixed point and moves each edge only outward. The point
			// plus or minus width is covered as a square. For example, Left 100, x 90 and width 2
			// give Left 88.
			pdfRect.Left   = Math.Min( pdfRect.Left, ImGearPDF.DoubleToFixed( x - width ) );
			pdfRect.Bottom = Math.Min( pdfRect.Bottom, ImGearPDF.DoubleToFixed( y - width ) );
			pdfRect.Right  = Math.Max( pdfRect.Right, ImGearPDF.DoubleToFixed( x + width ) );
			pdfRect.Top    = Math.Max( pdfRect.Top, ImGearPDF.DoubleToFixed( y + width ) );
		}

		/// <summary>
		/// ConstructPolyline().
		/// </summary>
		private void XCB( ref string str, ImGearARTXMLpoint[] points, double width, ImGearPDFFixedRect pdfRect, bool isLine )
		{
			// With fewer than two points nothing is appended and the rectangle is unchanged.
			if ( points == null || points.Length < 2 )
				 return;
			// Point X is added to IAB.Left and point Y is subtracted from IAB.Top, which flips the
			// y axis. For example, Left 72, Top 720 and point (10,20) give "82 700".
			str += String.Format ( CultureInfo.InvariantCulture, "{0} {1} m ", 
				ImGearPDF.FixedToDouble( IAB.Left ) + points[ 0 ].X, 
				ImGearPDF.FixedToDouble( IAB.Top ) - points[ 0 ].Y );
			for ( int i = 1; i < points.Length; i++ )
			{
				str += String.Format ( CultureInfo.InvariantCulture, "{0} {1} l ", 
					ImGearPDF.FixedToDouble( IAB.Left ) + points[ i ].X, 
					ImGearPDF.FixedToDouble( IAB.Top ) - points[ i ].Y );
				// Every vertex after the first widens the rectangle here. The first vertex is
				// covered when the path returns to it below.
				WCB( pdfRect, width, ImGearPDF.FixedToDouble( IAB.Left ) + points[ i ].X, 
					ImGearPDF.FixedToDouble( IAB.Top ) - points[ i ].Y );
			}
			// Draws back to the first point and then emits h, so the shape is always closed, even
			// for a polyline.
			str += String.Format ( CultureInfo.InvariantCulture, "{0} {1} l ", 
				ImGearPDF.FixedToDouble( IAB.Left ) + points[ 0 ].X, 
				ImGearPDF.FixedToDouble( IAB.Top ) - points[ 0 ].Y );
			WCB( pdfRect, width, ImGearPDF.FixedToDouble( IAB.Left ) + points[ 0 ].X, 
				ImGearPDF.FixedToDouble( IAB.Top ) - points[ 0 ].Y );
			str += String.Format ( CultureInfo.InvariantCulture, "h " );
			// A line with zero width strokes only (S). Any nonzero width uses B. A shape that is
			// not a line with zero width uses b.
			if ( isLine )
			{
				if ( width == 0 )
					str += String.Format ( CultureInfo.InvariantCulture, "S " );
				else
					str += String.Format ( CultureInfo.InvariantCulture, "B " );
			}
			else if ( width == 0 )
				str += String.Format ( CultureInfo.InvariantCulture, "b " );
			else
				str += String.Format ( CultureInfo.InvariantCulture, "B " );
		}

		/// <summary>
		/// CreateContent.
		/// </summary>
		private void YCB( ImGearPDFBasDict keys, ref string str, double anchor, ImGearPDFFixedRect pdfRect,
			ArrayList list, string font )
		{
			// The encoder calls must run in this order: TZ once, then VZ for each item, then XZ,
			// and ZZ last to collect the text. The list must hold only JPC items, or the foreach
			// cast throws.
			HPC fontEncoder = new HPC( anchor, pdfRect );
			fontEncoder.TZ();
			foreach ( JPC item in list )
			{
				// Items with no color are drawn in black.
				ImGearARTXMLrgb color = ( item.Color == null ) ? new ImGearARTXMLrgb() { Red = 0, Green = 0, Blue = 0, Reserved = 0 } : item.Color;
				fontEncoder.VZ( Z, keys, item.Text, item.TextStyle.Name, item.TextStyle.Size,
					item.TextStyle.Style, color.Red, color.Green, color.Blue );
			}
			fontEncoder.XZ();
			string content = "";
			fontEncoder.ZZ( ref content );
			// The text ZZ returns contains the %font% placeholder, which is replaced with the
			// caller's font before the text is appended.
			content = content.Replace( "%font%", font );
			str += content;
			fontEncoder.Dispose();
		}

		/// <summary>
		/// Extracts a PDF Name attribute from a Vector Document dictionary.
		/// </summary>
		private string ZCB( ImGearPDFBasDict keys )
		{
			string nameString = "";
			// Returns an empty string when the key is absent. A value that is not a PDF string
			// makes the cast below throw.
			if ( keys.Known( new ImGearPDFAtom( "GEARIMAGE__NAME__" ) ) )
			{
				ImGearPDFBasObj name = keys.Get( new ImGearPDFAtom( "GEARIMAGE__NAME__" ) );
				nameString = ( (ImGearPDFBasString)name ).Value;
				name.Dispose();
			}
			return nameString;
		}


		/// <summary>
		/// Stores the name under the same key ZCB reads, as a PDF string.
		/// </summary>
		private void ADB( ImGearPDFBasDict keys, string name )
		{
			ImGearPDFBasString pdfName = new ImGearPDFBasString( Z, false, name );
			keys.Put( new ImGearPDFAtom( "GEARIMAGE__NAME__" ), pdfName );
			pdfName.Dispose();
		}


		private int BDB( ImGearPDFBasDict keys )
		{
			// Opacity defaults to fully opaque (255) when CA is absent.
			int iOpa = 255;
			if ( keys.Known( new ImGearPDFAtom( "CA" ) ) )
			{
				ImGearPDFBasObj opa = keys.Get( new ImGearPDFAtom( "CA" ) );
				double dOpa = 0;
				// CA may be stored as a fixed or an integer value. Any other type makes the
				// integer cast throw.
				if( opa is ImGearPDFBasFixed )
				{
					dOpa = ImGearPDF.FixedToDouble( ( (ImGearPDFBasFixed)opa ).Value );
				}
				else
				{
					dOpa = ((ImGearPDFBasInt)opa).Value;
				}
				// Truncates the scaled value, so CA 0.5 gives 127. Values above 1 are capped at
				// 255.
				iOpa = (int)( 255.0 * dOpa );
				if ( iOpa > 255 ) 
					iOpa = 255;
				opa.Dispose();
			}
			return iOpa;
		}


		private void CDB( ImGearPDFBasDict keys, int opacity )
		{
			// Inverse of BDB: a 0 to 255 opacity is stored as a 0 to 1 fixed CA, so 255 becomes
			// 1.0.
			keys.PutFixed( new ImGearPDFAtom( "CA" ), false, ImGearPDF.DoubleToFixed( ( (double)opacity ) / 255.0 ) );
		}


		private float DDB( float f )
		{
			return f*f;
		}

		/// <summary>
		/// Takes the determinant of the upper-left 3x3 block of a 16-element matrix (indices 0-2,
		/// 4-6, 8-10), expanded along elements 0, 4 and 8. The identity gives 1.
		/// </summary>
		private float EDB( float[] m )
		{
			float det1 = m[5] * m[10] - m[6] * m[9];
			float det2 = m[1] * m[10] - m[2] * m[9];
			float det3 = m[1] * m[6] - m[2] * m[5];
			float det = m[0] * det1 - m[4] * det2 + m[8] * det3;
			return det;
		}

		/// <summary>
		/// Uses the cofactors divided by the determinant, so the upper 3x3 is inverted. The translation
		/// row becomes -(t × inverse), giving a full affine inverse.
		/// </summary>
		private float[] FDB( float[] m )
		{
			// A singular matrix makes this float division give infinity, so every entry below
			// becomes infinite or NaN without any exception.
			float det = 1 / EDB( m );

			float[] i = new float[ 16 ];
			i[ 0]  = det *  (m[5] * m[10] - m[6] * m[9]);
			i[ 1]  = det * -(m[1] * m[10] - m[2] * m[9] );
			i[ 2]  = det *  (m[1] * m[6] -  m[2] * m[5] );
			i[ 3]  = 0.0f;
			i[ 4]  = det * -(m[4] * m[10] - m[6] * m[8] );
			i[ 5]  = det *  (m[0] * m[10] - m[2] * m[8] );
			i[ 6]  = det * -(m[0] *  m[6] - m[2] * m[4]);
			i[ 7]  = 0.0f;
			i[ 8]  = det *  (m[4] * m[9]  - m[5] * m[8] );
			i[ 9]  = det * -(m[0] * m[9]  - m[1] * m[8] );
			i[10]   = det *  (m[0] * m[5]  - m[1] * m[4] );
			i[11]   = 0.0f;
			// For an identity rotation with translation (5,0,0), the inverse translation is
			// (-5,0,0).
			i[12]  = -(m[12]*i[0] + m[13]*i[4] + m[14]* i[8]);
			i[13]  = -(m[12]*i[1] + m[13]*i[5] + m[14]* i[9]);
			i[14]  = -(m[12]*i[2] + m[13]*i[6] + m[14]* i[10]);
			i[15] = 1.0f;

			return i;
		}

		/// <summary>
		/// Rebuilds a text list of inverted view matrices from the ORIENT_KEYS array that JDB
		/// attaches. Each entry with a name and a 12-value transform adds "name:", sixteen floats
		/// each followed by ':', and then "r:g:b:reserved;". Entries missing either key or not
		/// holding 12 values add nothing, and the result is empty when no entry qualifies.
		/// </summary>
		private string GDB( ImGearPDFBasStream img, IImGearRGBQuad orientColor )
		{
			string transform = "";


			ImGearPDFBasDict dict = img.Dict;
			if( null != dict )
			{
				if( dict.Known( new ImGearPDFAtom( "ORIENT_KEYS" ) ) )
				{
					ImGearPDFBasArray orientKeys = (ImGearPDFBasArray)dict.Get( new ImGearPDFAtom( "ORIENT_KEYS" ) );
					for( int i = 0; i < orientKeys.Length; i++ )
					{
						ImGearPDFBasDict orient = (ImGearPDFBasDict)orientKeys.Get( (uint)i );
						if( orient.Known( new ImGearPDFAtom( "ORIENT_NAME" ) ) )
						{
							if( orient.Known( new ImGearPDFAtom( "ORIENT_TRANSFORM" ) ) )
							{
								ImGearPDFBasString nameString = (ImGearPDFBasString)orient.Get( new ImGearPDFAtom( "ORIENT_NAME" ) );
								ImGearPDFBasArray transformArray = (ImGearPDFBasArray)orient.Get( new ImGearPDFAtom( "ORIENT_TRANSFORM" ) );
								if( transformArray.Length == 12 )
								{
									transform += nameString.Value + ":";
									float[] m = new float[ 16 ];
									m[ 15 ] = 1;
									int j = 0;
									// The 12 values fill rows of three and skip every fourth slot:
									// k 0-2 go to 0-2, 3-5 to 4-6, 6-8 to 8-10 and 9-11 to 12-14.
									// Slots 3, 7 and 11 stay 0 and slot 15 is 1.
									for( int k = 0; k < 12; k++ )
									{
										ImGearPDFBasFixed transformValue = (ImGearPDFBasFixed)transformArray.Get( (uint)k );
										m[ j ] = (float)ImGearPDF.FixedToDouble( transformValue.Value );
										if( ( k + 1 ) % 3 == 0 )
										{
											j++;
										}
										j++;
									}
									// Negating rows 0 and 2 undoes the sign flips NDB applies when
									// writing, which restores NDB's inverted matrix.
									for( int c = 0; c < 3; c++ )
									{
										m[ c ] = -m[ c ];
										m[ c + 8 ] = -m[ c + 8 ];
									}
									// Inverting again gives back approximately the view's original
									// matrix, within fixed-point precision.
									m = FDB( m );

									foreach( float f in m )
									{
										transform += f.ToString( CultureInfo.InvariantCulture ) + ":";
									}

									transform += orientColor.Red + ":" + orientColor.Green + ":" + orientColor.Blue + ":" + orientColor.Reserved + ";";
								}
							}
						}
					}
				}
			}
			return transform;
		}

		/// <summary>
		/// Updates the given color from the soft-mask group only when an SMask entry exists.
		/// </summary>
		private void HDB( ImGearPDFBasDict bme, IImGearRGBQuad backgroundColor )
		{
			if( bme.Known( new ImGearPDFAtom( "SMask" ) ) )
			{
				ImGearPDFBasDict maskDict = (ImGearPDFBasDict)bme.Get( new ImGearPDFAtom( "SMask" ) );
				IDB( maskDict, backgroundColor );
			}
		}

		private void IDB( ImGearPDFBasDict mask, IImGearRGBQuad orientColor )
		{
			// Needs a G group. If G has a Subtype, which may be a name or a string, it must be
			// "Transparency", or the color is left unchanged.
			if( !mask.Known( new ImGearPDFAtom( "G" ) ) )
				return;

			ImGearPDFBasDict maskStream = (ImGearPDFBasDict)mask.Get( new ImGearPDFAtom( "G" ) );
			if( maskStream.Known( new ImGearPDFAtom( "Subtype" ) ) )
			{
				ImGearPDFBasObj subtype = maskStream.Get( new ImGearPDFAtom( "Subtype" ) );
				string subtypeValue = ( subtype is ImGearPDFBasName ) ? ( (ImGearPDFBasName)subtype ).Value.String : ( (ImGearPDFBasString)subtype ).Value;
				if( subtypeValue != "Transparency" )
					return;
			}

			if( maskStream.Known( new ImGearPDFAtom( "BC" ) ) )
			{
				ImGearPDFBasArray bc = (ImGearPDFBasArray)maskStream.Get( new ImGearPDFAtom( "BC" ) );
				if( bc.Length == 3 )
				{
					// The first BC component decides the type. All three components are then read
					// as fixed or all three as integers.
					if( bc.Get( 0 ).Type == ImGearPDFBasicType.FIXED )
					{
						ImGearPDFBasFixed r = (ImGearPDFBasFixed)bc.Get( 0 );
						ImGearPDFBasFixed g = (ImGearPDFBasFixed)bc.Get( 1 );
						ImGearPDFBasFixed b = (ImGearPDFBasFixed)bc.Get( 2 );
						// Scales 0 to 1 components to bytes with truncation, so BC [0.5 0.25 1]
						// gives 127, 63 and 255. Reserved is set to 255 in both branches.
						orientColor.Red  = (byte)( 255.0 * ImGearPDF.FixedToDouble( r.Value ) );
						orientColor.Green = (byte)( 255.0 * ImGearPDF.FixedToDouble( g.Value ) );
						orientColor.Blue  = (byte)( 255.0 * ImGearPDF.FixedToDouble( b.Value ) );
						orientColor.Reserved = (byte)255;
					}
					else
					{
						ImGearPDFBasInt r = (ImGearPDFBasInt)bc.Get( 0 );
						ImGearPDFBasInt g = (ImGearPDFBasInt)bc.Get( 1 );
						ImGearPDFBasInt b = (ImGearPDFBasInt)bc.Get( 2 );
						orientColor.Red  = (byte)( 255 * r.Value );
						orientColor.Green = (byte)( 255 * g.Value );
						orientColor.Blue  = (byte)( 255 * b.Value );
						orientColor.Reserved = (byte)255;
					}
				}
			}
		}

		/// <summary>
		/// Wraps the raw bytes in a stream marked as a PS XObject and attaches one orientation
		/// dictionary per view. GDB later reads these back. The stream is stored under "PS" in bme.
		/// </summary>
		private void JDB( ImGearPDFBasDict bme, byte[] img, ImGearVectorData vectorData )
		{
			ImGearPDFStream imgStream = new ImGearPDFStream( img );
			if( null != imgStream )
			{
				ImGearPDFBasStream stream = new ImGearPDFBasStream( Z, imgStream );
				if( null != stream )
				{
					ImGearPDFBasDict dict = stream.Dict;
					if( null != dict )
					{
						dict.PutName( new ImGearPDFAtom( "Subtype" ), false, new ImGearPDFAtom( "PS" ) );
						dict.PutName( new ImGearPDFAtom( "Type" ), false, new ImGearPDFAtom( "XObject" ) );
						ImGearPDFBasArray keys = ODB( vectorData );
						if( null != keys )
						{
							dict.Put( new ImGearPDFAtom( "ORIENT_KEYS" ), keys );
						}
					}
					bme.Put( new ImGearPDFAtom( "PS" ), stream );
				}
			}
		}

		/// <summary>
		/// Attaches a Resources dictionary with four fixed name entries to bme.
		/// </summary>
		private void KDB( ImGearPDFBasDict bme )
		{
			ImGearPDFBasDict bg = new ImGearPDFBasDict( Z, false, 4 );
			if( null != bg )
			{
				bg.PutName( new ImGearPDFAtom( "CS" ), false, new ImGearPDFAtom( "DeviceRGB" ) );
				bg.PutName( new ImGearPDFAtom( "Pattern" ), false, new ImGearPDFAtom( "Pattern" ) );
				bg.PutName( new ImGearPDFAtom( "Shading" ), false, new ImGearPDFAtom( "Shading" ) );
				bg.PutName( new ImGearPDFAtom( "XObject" ), false, new ImGearPDFAtom( "XObject" ) );
				bme.Put( new ImGearPDFAtom( "Resources" ), bg );
			}
		}

		/// <summary>
		/// Builds the SMask entry from the active view only: NDB's orientation dictionary, with
		/// MDB's transparency group under "G".
		/// </summary>
		private void LDB( ImGearPDFBasDict bme, ImGearVectorData vectorData )
		{
			ImGearVectorView view = vectorData.GetView( vectorData.ActiveViewIndex );
			ImGearPDFBasDict orient = NDB( view );
			if( null != orient )
			{
				ImGearPDFBasDict maskStream = MDB( orient, view );
				if( null != maskStream )
				{
					orient.Put( new ImGearPDFAtom( "G" ), maskStream );
				}
				bme.Put( new ImGearPDFAtom( "SMask" ), orient );
			}
		}

		/// <summary>
		/// Writes the group in the form IDB checks: Subtype Transparency and a three-component BC
		/// taken from the view background.
		/// </summary>
		private ImGearPDFBasDict MDB( ImGearPDFBasDict orient, ImGearVectorView view )
		{
			ImGearPDFBasDict maskStream = new ImGearPDFBasDict( Z, false, 4 );
			ImGearVectorColor backgroundColor = view.GetBkGnd();
			ImGearPDFBasArray backgroundPDFColor = new ImGearPDFBasArray( Z, false, 3 );
			// Maps 0 to 255 background channels into 0 to 1 fixed values, so 255 becomes 1.0.
			ImGearPDFBasFixed r = new ImGearPDFBasFixed( Z, false, ImGearPDF.DoubleToFixed( ( (double)backgroundColor.m_r ) / 255.0 ) );
			ImGearPDFBasFixed g = new ImGearPDFBasFixed( Z, false, ImGearPDF.DoubleToFixed( ( (double)backgroundColor.m_g ) / 255.0 ) );
			ImGearPDFBasFixed b = new ImGearPDFBasFixed( Z, false, ImGearPDF.DoubleToFixed( ( (double)backgroundColor.m_b ) / 255.0 ) );
			backgroundPDFColor.Put( 0, r );
			backgroundPDFColor.Put( 1, g );
			backgroundPDFColor.Put( 2, b );
			maskStream.PutName( new ImGearPDFAtom( "Type" ), false, new ImGearPDFAtom( "Group" ) );
			maskStream.PutName( new ImGearPDFAtom( "S" ), false, new ImGearPDFAtom( "Transparency" ) );
			maskStream.PutName( new ImGearPDFAtom( "Subtype" ), false, new ImGearPDFAtom( "Transparency" ) );
			maskStream.Put( new ImGearPDFAtom( "BC" ), backgroundPDFColor );
			return maskStream;
		}

		/// <summary>
		/// Describes one view as an orientation dictionary: its name, which is stored both as a
		/// string and as a name atom, a type, a number and a 12-value transform of the inverted
		/// view matrix.
		/// </summary>
		private ImGearPDFBasDict NDB( ImGearVectorView view )
		{
			string name = view.GetName();

			float[] matrix = view.GetMatrix();
			matrix = FDB( matrix );
			// The number is the truncated length of the inverse matrix's translation. For example,
			// (3,4,0) gives 5.
			int viewNumber = (int)Math.Sqrt( DDB( (float)matrix[ 12 ] ) + DDB( (float)matrix[ 13 ] ) + DDB( (float)matrix[ 14 ] ) );

			ImGearPDFBasDict orient = new ImGearPDFBasDict( Z, false, 5 );
			if( null == orient )
				return null;

			ImGearPDFBasString nameString = new ImGearPDFBasString( Z, false, name );

			orient.Put( new ImGearPDFAtom( "ORIENT_NAME" ), nameString );
			orient.PutName( new ImGearPDFAtom( "ORIENT_INTENT" ), false, new ImGearPDFAtom( name ) );
			orient.PutName( new ImGearPDFAtom( "ORIENT_TYPE" ), false, new ImGearPDFAtom( "Transform" ) );
			orient.PutInt( new ImGearPDFAtom( "ORIENT_NUMBER" ), false, viewNumber );

			ImGearPDFBasArray transformArray = new ImGearPDFBasArray( Z, false, 12 );
			// Stores the rows in the order GDB expects. Rows 0 and 2 are negated, and GDB flips
			// them back.
			for( int i = 0; i < 3; i++ )
			{
				transformArray.PutFixed( i, false, ImGearPDF.DoubleToFixed( -matrix[ i ] ) );
				transformArray.PutFixed( i + 3, false, ImGearPDF.DoubleToFixed( matrix[ i + 4 ] ) );
				transformArray.PutFixed( i + 6, false, ImGearPDF.DoubleToFixed( -matrix[ i + 8 ] ) );
				transformArray.PutFixed( i + 9, false, ImGearPDF.DoubleToFixed( matrix[ i + 12 ] ) );
			}
			orient.Put( new ImGearPDFAtom( "ORIENT_TRANSFORM" ), transformArray );
			return orient;
		}

		/// <summary>
		/// The array has one slot per view, filled at the view's own index.
		/// </summary>
		private ImGearPDFBasArray ODB( ImGearVectorData vectorData )
		{
			ImGearPDFBasArray keys = new ImGearPDFBasArray( Z, false, (uint)vectorData.ViewCount );
			for( int i = 0; i < vectorData.ViewCount; i++ )
			{
				ImGearVectorView view = vectorData.GetView( i );
				ImGearPDFBasDict orient = NDB( view );
				if( null != orient )
				{
					keys.Put( i, orient );
				}
			}
			return keys;
		}

		/// <summary>
		/// Packs the DIB rows into one buffer at 3 bytes per pixel. A 100x2 image gives 600 bytes,
		/// with row 1 starting at byte 300.
		/// </summary>
		private byte[] PDB( ImGearPage page )
		{
			ImGearDIB dib = page.DIB;
			int size = dib.Width * 3;
			byte[] data = new byte[ size * dib.Height ];
			for( int i = 0; i < dib.Height; i++ )
			{
				ImGearArrayRef arrayRef = dib.GetRaster( i );
				// Copies Width*3 bytes from each raster's offset, so the padding after each row is
				// dropped.
				Array.Copy( (byte[])arrayRef.Content, arrayRef.Offset, data, i * size, size );
			}
			return data;
		}

		/// <summary>
		/// Returns null for any DIB that is not RGB. Otherwise it builds an 8-bit DeviceRGB image
		/// with ASCII85Decode and FlateDecode filter specs, placed over the media box.
		/// </summary>
		private ImGearPDEImage QDB( ImGearPage page, ImGearPDFFixedRect mediaBox )
		{
			ImGearDIB dib = page.DIB;
			if( dib.ColorSpace.Value != ImGearColorSpaceIDs.RGB ) 
				return null;

			byte[] data = PDB( page );
			if( null == data ) 
				return null;

			ImGearPDEColorSpace colorSpace = new ImGearPDEColorSpace( new ImGearPDFAtom( "DeviceRGB" ) );
			ImGearPDEFilterSpec spec1 = new ImGearPDEFilterSpec();
			spec1.Name = new ImGearPDFAtom( "ASCII85Decode" );
			ImGearPDEFilterArray filters = new ImGearPDEFilterArray();
			filters.AddSpec( spec1 );
			ImGearPDEFilterSpec spec2 = new ImGearPDEFilterSpec();
			spec2.Name = new ImGearPDFAtom( "FlateDecode" );
			filters.AddSpec( spec2 );
			ImGearPDEImageAttrs attrs = new ImGearPDEImageAttrs();
			attrs.Flags = ImGearPDEImageAttrFlags.EXTERNAL;
			attrs.Width = dib.Width;
			attrs.Height = dib.Height;
			attrs.BitsPerComponent = 8;
			// Scales the image's unit square to the media box size and moves it to the box's
			// lower-left corner. A box of (0,0)-(612,792) gives A 612 and D 792.
			ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix();
			matrix.A = mediaBox.Right - mediaBox.Left;
			matrix.D = mediaBox.Top - mediaBox.Bottom;
			matrix.H = mediaBox.Left;
			matrix.V = mediaBox.Bottom;
			ImGearPDEImage image = new ImGearPDEImage( attrs, matrix, ImGearPDEImageDataFlags.DECODED, colorSpace, null, filters, null, data );
			return image;
		}


		/// <summary>
		/// Defaults to 1 when the key is absent. A stored value is decoded through IPC.D before it
		/// is returned.
		/// </summary>
		private int RDB( ImGearPDFBasDict keys )
		{
			int number = 1;
			if ( keys.Known( new ImGearPDFAtom( "GEARIMAGE__NUMBER__" ) ) )
			{
				ImGearPDFBasObj num = keys.Get( new ImGearPDFAtom( "GEARIMAGE__NUMBER__" ) );
				number = (int)UPC.IPC.D( ( (ImGearPDFBasInt)num ).Value, false );
				num.Dispose();
			}
			return number;
		}


		/// <summary>
		/// Encodes through IPC.C and writes the value only when the result is positive, so RDB then
		/// falls back to 1.
		/// </summary>
		private void SDB( ImGearPDFBasDict keys, int number )
		{
			int code = (int)UPC.IPC.C( number, false );
			if ( code > 0 )
				keys.PutInt( new ImGearPDFAtom( "GEARIMAGE__NUMBER__" ), false, code );
		}


		/// <summary>
		/// Writes the UQC value as stored, without IPC.C, and skips zero. RDB still decodes it with
		/// IPC.D on read.
		/// </summary>
		private void TDB( ImGearPDFBasDict keys, UQC number )
		{
			if ( number != 0 )
				keys.PutInt( new ImGearPDFAtom( "GEARIMAGE__NUMBER__" ), false, (int)number );
		}


		private ImGearARTXMLrgb UDB( ImGearPDFBasDict keys )
		{
			return this.WDB( keys, "GEARIMAGE__COLOR__" );
		}


		private ImGearARTXMLrgb VDB( ImGearPDFBasDict keys )
		{
			return this.WDB( keys, "C" );
		}


		/// <summary>
		/// Returns null when the key is absent or the value is an empty array. A value that is not
		/// an array, or an array of length 2 or more than 4, yields a default-constructed color.
		/// </summary>
		private ImGearARTXMLrgb WDB( ImGearPDFBasDict keys, string name )
		{
			ImGearARTXMLrgb rgb = null;

			if ( keys.Known( new ImGearPDFAtom( name ) ) )
			{
				ImGearPDFBasObj color = keys.Get( new ImGearPDFAtom( name ) );
				rgb = new ImGearARTXMLrgb();

				if ( ( color as ImGearPDFBasArray ) != null )
				{
					int n = ( (ImGearPDFBasArray)color ).Length;
					switch ( n )
					{
						case 0:
							rgb = null;
							break;
						case 1:
							// A single component is gray, copied into all three channels. Reserved
							// is left at its default.
							double bw = 255 * YDB( (ImGearPDFBasArray)color, 0 );
							rgb.Red = rgb.Green = rgb.Blue = (byte)Math.Round( bw );
							break;
						case 3:
							// Math.Round uses banker's rounding, so [1 0 0.5] gives 255, 0 and
							// 128.
							rgb.Red = (byte)Math.Round( 255.0 * YDB( (ImGearPDFBasArray)color, 0 ) );
							rgb.Green = (byte)Math.Round( 255.0 * YDB( (ImGearPDFBasArray)color, 1 ) );
							rgb.Blue = (byte)Math.Round( 255.0 * YDB( (ImGearPDFBasArray)color, 2 ) );
							rgb.Reserved = 0;
							break;
						case 4:
							double c = YDB( (ImGearPDFBasArray)color, 0 );
							double m = YDB( (ImGearPDFBasArray)color, 1 );
							double y = YDB( (ImGearPDFBasArray)color, 2 );
							double k = YDB( (ImGearPDFBasArray)color, 3 );
							rgb = CMYKtoRGB( c, m, y, k );
							break;
					}
				}
			}

			return rgb;
		}

		private static ImGearARTXMLrgb CMYKtoRGB( double c, double m, double y, double k )
		{
			// Folds black into each ink as c(1-k)+k before inverting. C=M=Y=0 with K=0.5 gives 128
			// in each channel, and K of 1 or more gives black.
			if ( k < 1.0 )
			{
				c = c * ( 1.0 - k ) + k;
				m = m * ( 1.0 - k ) + k;
				y = y * ( 1.0 - k ) + k;
			}
			else
			{
				c = m = y = 1.0;
			}
			ImGearARTXMLrgb rgb = new ImGearARTXMLrgb();
			rgb.Red = (byte)Math.Round( 255.0 * ( 1.0 - c ) );
			rgb.Green = (byte)Math.Round( 255.0 * ( 1.0 - m ) );
			rgb.Blue = (byte)Math.Round( 255.0 * ( 1.0 - y ) );
			rgb.Reserved = 0;
			return rgb;
		}
	}

}
