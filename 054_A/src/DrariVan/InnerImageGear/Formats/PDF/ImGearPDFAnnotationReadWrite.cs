using System;
using System.Collections.Generic;

using ImageGear.ART.XML;
using ImageGear.Core;
using ImageGear.Formats.PDF;


namespace DrariVan.InnerImageGear.Formats.PDF {
	/// <summary>
	/// Handle PDF annotation serialization/deserialization from/to ART annotation.
	/// </summary>
	internal partial class ImGearPDFAnnotationReadWrite : ImGearPDFObject {

		#region Protected Methods

		/// <summary>
		/// Get color value from PDF array for ART RGB.
		/// </summary>
		/// <param name="AArray">PDF array</param>
		/// <param name="AIndex">index of array</param>
		/// <returns>Color value from PDF array</returns>
		/// <date>05/04/2012</date>
		private double GetARTRGBFromPDFArray(ImGearPDFBasArray AArray, uint AIndex) {

			// Components that are neither fixed nor integer read as 0.
			double result = 0;
			ImGearPDFBasObj obj = AArray.Get(AIndex);

			if (obj is ImGearPDFBasFixed) {
				result = ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)obj).Value);
			}
			else if (obj is ImGearPDFBasInt) {
				result = ((ImGearPDFBasInt)obj).Value;
			}

			return result;
		}

		/// <summary>
		/// Create border dictionary/callout color.
		/// </summary>
		/// <param name="ADict">PDF dictionaty</param>
		/// <param name="AColor">ART color</param>
		/// <date>05/04/2012</date>
		private void CreateBorderColor(ImGearPDFBasDict ADict, ImGearARTXMLrgb AColor) {

			// A null color writes a PDF null under the key rather than omitting it.
			if (AColor == null) {
				// Set black transparent.
				ADict.Put(new ImGearPDFAtom(PDFConstants.PDFKEY_CO), new ImGearPDFBasNull());
			}
			else {
				// Bytes 0..255 map to the 0..1 range PDF uses. Example: Red 128 gives 128 / 255 ≈
				// 0.502.
				ImGearPDFBasArray color = new ImGearPDFBasArray(Z, false, 3);
				color.PutFixed(0, false, ImGearPDF.DoubleToFixed((double)AColor.Red / (double)255));
				color.PutFixed(1, false, ImGearPDF.DoubleToFixed((double)AColor.Green / (double)255));
				color.PutFixed(2, false, ImGearPDF.DoubleToFixed((double)AColor.Blue / (double)255));

				ADict.Put(new ImGearPDFAtom(PDFConstants.PDFKEY_CO), color);
				
				// The local array is released only after Put has stored it.
				color.Dispose();
			}
		}

		/// <summary>
		/// Create border dictionary/callout interior color.
		/// </summary>
		/// <param name="ADict">PDF dictionaty</param>
		/// <param name="AColor">ART color</param>
		/// <date>05/04/2012</date>
		private void CreateICColor(ImGearPDFBasDict ADict, ImGearARTXMLrgb AColor) {

			if (AColor == null) {
				// Set black transparent.
				ADict.Put(new ImGearPDFAtom(PDFConstants.PDFKEY_IC), new ImGearPDFBasNull());
			}
			else {
				ImGearPDFBasArray color = new ImGearPDFBasArray(Z, false, 3);
				color.PutFixed(0, false, ImGearPDF.DoubleToFixed((double)AColor.Red / (double)255));
				color.PutFixed(1, false, ImGearPDF.DoubleToFixed((double)AColor.Green / (double)255));
				color.PutFixed(2, false, ImGearPDF.DoubleToFixed((double)AColor.Blue / (double)255));

				ADict.Put(new ImGearPDFAtom(PDFConstants.PDFKEY_IC), color);
				
				color.Dispose();
			}
		}

		/// <summary>
		/// Get border from PDF dictionary for callout color.
		/// </summary>
		/// <param name="ADict">PDF dictionaty</param>
		/// <param name="ALine">ART line</param>
		/// <date>05/04/2012</date>
		private void GetBorder(ImGearPDFBasDict ADict, ImGearARTXMLline ALine) {

			if (ADict.Known(new ImGearPDFAtom(PDFConstants.PDFKEY_BORDER))) {

				// Get border array.
				ImGearPDFBasObj obj = ADict.Get(new ImGearPDFAtom(PDFConstants.PDFKEY_BORDER));

				// Only the dictionary form of Border is read. Any other form leaves ALine
				// unchanged.
				if (obj is ImGearPDFBasDict) { // Ok, its dictonary...
					ImGearPDFBasDict dict = (ImGearPDFBasDict)obj;

					// Width.
					if (dict.Known(new ImGearPDFAtom(PDFConstants.PDFKEY_W))) {
						ImGearPDFBasObj borderObj = dict.Get(new ImGearPDFAtom(PDFConstants.PDFKEY_W));

						int width = 0;
						if (borderObj is ImGearPDFBasFixed) {
							width = ImGearPDF.FixedRoundToInt(((ImGearPDFBasFixed)borderObj).Value);
						} else if (borderObj is ImGearPDFBasInt) {
							width = ((ImGearPDFBasInt)borderObj).Value;
						}
						// A missing, zero or non-numeric width clears the color. CreateBorder
						// turns a null color back into W 0, so zero width round-trips.
						if (width == 0) {
							ALine.Color = null;
						}
						ALine.Width = width;
						// Every object taken with Get is disposed once its value has been read.
						borderObj.Dispose();
					}

					// Style and array.
					if (dict.Known(new ImGearPDFAtom(PDFConstants.PDFKEY_S))) {
						ImGearPDFBasObj borderObj = dict.Get(new ImGearPDFAtom(PDFConstants.PDFKEY_S));
					
						// S must be a name; any other type throws on the cast.
						if (((ImGearPDFBasName)borderObj).Value.String == PDFConstants.PDFKEY_D) {
							// Is dashed, get dash array.
							ImGearPDFBasObj darray = dict.Get(new ImGearPDFAtom(PDFConstants.PDFKEY_D));
							
							ImGearPDFBasArray array = darray as ImGearPDFBasArray;
							// Lengths 2, 4 and 6 mirror CreateDashArray. Entries are truncated to
							// int (3.7 becomes 3), must be fixed values, and any unmatched pattern
							// leaves Style as it was.
							if (array == null) {
								// No dash array: the default dash applies and Style stays as it was.
							}
							else if (array.Length == 2) {
								int segment = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)array.Get(0)).Value);
								int gap = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)array.Get(1)).Value);
								
								if (segment == 3 && gap == 1) {
									ALine.Style = 1; // Dash
								}
								else if (segment == 1 && gap == 1) {
									ALine.Style = 2; // Dot
								}
								else if (segment == 2 && gap == 2) {
									ALine.Style = 5; // Dot 2
								}
								else if (segment == 3 && gap == 3) {
									ALine.Style = 6; // Dot 3
								}
								else if (segment == 4 && gap == 4) {
									ALine.Style = 7; // Dot 4
								}
							}
							else if (array.Length == 4) {
								int segment = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)array.Get(0)).Value);
								int gap = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)array.Get(1)).Value);
								int segment2 = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)array.Get(2)).Value);
								int gap2 = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)array.Get(3)).Value);

								if (segment == 3 && gap == 1 && segment2 == 1 && gap2 == 1) {
									ALine.Style = 3; // Dash dot
								}
								else if (segment == 4 && gap == 3 && segment2 == 2 && gap2 == 3) {
									ALine.Style = 8; // Dot long dot
								}
								else if (segment == 4 && gap == 3 && segment2 == 16 && gap2 == 3) {
									ALine.Style = 9; // Dot space dot
								}
								else if (segment == 8 && gap == 4 && segment2 == 4 && gap2 == 4) {
									ALine.Style = 10; // Dot dash dot
								}
							}
							else if (array.Length == 6) {
								int segment = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)array.Get(0)).Value);
								int gap = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)array.Get(1)).Value);
								int segment2 = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)array.Get(2)).Value);
								int gap2 = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)array.Get(3)).Value);
								int segment3 = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)array.Get(4)).Value);
								int gap3 = (int)ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)array.Get(5)).Value);

								if (segment == 3 && gap == 1 && segment2 == 1 && gap2 == 1 && segment3 == 1 && gap3 == 1) {
									ALine.Style = 4; // Dash dot dot
								}
							}

							if (darray != null) {
								darray.Dispose();
							}
						}

						borderObj.Dispose();
					}
				}

				obj.Dispose();
			}
		}

		/// <summary>
		/// Create border dictionary (style, dash, width).
		/// </summary>
		/// <param name="ADict">PDF dictionaty</param>
		/// <param name="ALine">ART line xml</param>
		/// <date>07/04/2012</date>
		private void CreateBorder(ImGearPDFBasDict ADict, ImGearARTXMLline ALine) {

			// No line: create border dictionary with zero width.
			ImGearPDFBasDict border = null;
			// With no line at all, only W 0 is written, with no style or dash.
			if (ALine == null) {
				border = new ImGearPDFBasDict(Z, false, 1);
				border.PutFixed(new ImGearPDFAtom(PDFConstants.PDFKEY_W), false, ImGearPDF.IntToFixed(0));
				
				ADict.Put(new ImGearPDFAtom(PDFConstants.PDFKEY_BORDER), border);
				border.Dispose();
				
				return;
			}
			
			// Color is Null then width must Zero.
			if (ALine.Color == null) {	
				if (border == null) {
					border = new ImGearPDFBasDict(Z, false, 1);
				}

				border.PutFixed(new ImGearPDFAtom(PDFConstants.PDFKEY_W), false, ImGearPDF.IntToFixed(0));
			}
			else if (ALine.Width != 1) {
				if (border == null) {
					border = new ImGearPDFBasDict(Z, false, 1);
				}

				border.PutFixed(new ImGearPDFAtom(PDFConstants.PDFKEY_W), false, ImGearPDF.IntToFixed(ALine.Width));
			}

			// Style 0 or an unknown style yields null, so no S or D entry is written.
			float[] darray = CreateDashArray(ALine.Style);
			if (darray != null) {
				if (border == null) {
					border = new ImGearPDFBasDict(Z, false, 1);
				}

				ImGearPDFBasName type = new ImGearPDFBasName(Z, false, new ImGearPDFAtom(PDFConstants.PDFKEY_D));
				border.Put(new ImGearPDFAtom(PDFConstants.PDFKEY_S), type);
				type.Dispose();

				ImGearPDFBasArray dash = new ImGearPDFBasArray(Z, false, (uint)darray.Length);
				for (int i = 0; i < darray.Length; i++) {
					dash.PutFixed(i, false, ImGearPDF.DoubleToFixed(darray[i]));
				}
				border.Put(new ImGearPDFAtom(PDFConstants.PDFKEY_D), dash);
				dash.Dispose();
			}

			// Dictionary not empty.
			if (border != null) {
				ADict.Put(new ImGearPDFAtom(PDFConstants.PDFKEY_BORDER), border);
				border.Dispose();
			}
		}

		/// <summary>
		/// Get border from PDF dictionary for circle/rect color.
		/// </summary>
		/// <param name="ADict">PDF dictionaty</param>
		/// <date>05/04/2012</date>
		private ImGearARTXMLline GetBorderColor(ImGearPDFBasDict ADict) {

			ImGearARTXMLline result = new ImGearARTXMLline();

			if (ADict.Known(new ImGearPDFAtom(PDFConstants.PDFKEY_IC))) {
				
				// Add border color - border based.
				ImGearPDFBasObj colorobj = ADict.Get(new ImGearPDFAtom(PDFConstants.PDFKEY_IC));

				result.Color = new ImGearARTXMLrgb();
				// Components in 0..1 are scaled and truncated to a byte. Example: 0.502 * 255 =
				// 128.01 gives 128.
				result.Color.Red = (byte)(255 * GetARTRGBFromPDFArray((ImGearPDFBasArray)colorobj, 0));
				result.Color.Green = (byte)(255 * GetARTRGBFromPDFArray((ImGearPDFBasArray)colorobj, 1));
				result.Color.Blue = (byte)(255 * GetARTRGBFromPDFArray((ImGearPDFBasArray)colorobj, 2));
				result.Color.Reserved = 0;

				result.Style = 0;
				result.Width = 1;

				colorobj.Dispose();
			}

			// The border is read after the color, so a zero width can clear the color just taken
			// from IC.
			GetBorder(ADict, result);
			
			return result;
		}
		
		/// <summary>
		/// Get border from PDF dicionary for (text, ink) color.
		/// </summary>
		/// <param name="ADict">PDF dictionaty</param>
		/// <date>05/04/2012</date>
		private ImGearARTXMLline GetBorderTextInk(ImGearPDFBasDict ADict) {

			ImGearARTXMLline result = new ImGearARTXMLline();

			// Text and ink colors come from the DA string, not from an array entry.
			if (ADict.Known(new ImGearPDFAtom(PDFConstants.PDFKEY_DA))) {
				
				// Add border color - border based.
				ImGearPDFBasObj colorobj = ADict.Get(new ImGearPDFAtom(PDFConstants.PDFKEY_DA));

				// Get CS in DA value (color and space).
				string[] acrotext = ((ImGearPDFBasString)colorobj).Value.Replace("(", "").Replace(")", "").Split(' ');

				// Color is allocated before the search, so a DA without "rg" still yields a
				// non-null color.
				result.Color = new ImGearARTXMLrgb();
				result.Style = 0;
				result.Width = 1;
				// Just looking for CS in DA value.
				for (int i = 0; i < acrotext.Length; i++) {
					string text = acrotext[i];
					// The loop does not stop at a match, so the last "rg" operator wins.
					if (text == PDFConstants.PDFKEY_RG) {
						// Color found, now collect data.
						result.Color.Red = (byte)(255 * Double.Parse(acrotext[i-3], System.Globalization.CultureInfo.InvariantCulture));
						result.Color.Green = (byte)(255 * Double.Parse(acrotext[i-2], System.Globalization.CultureInfo.InvariantCulture));
						result.Color.Blue = (byte)(255 * Double.Parse(acrotext[i-1], System.Globalization.CultureInfo.InvariantCulture));
						result.Color.Reserved = 0;
					}
				}

				colorobj.Dispose();
			}

			GetBorder(ADict, result);
			
			return result;
		}

		/// <summary>
		/// Create style and dash array.
		/// </summary>
		/// <param name="AStyle">ART style</param>
		/// <returns>Array if created or null</returns>
		/// <date>07/04/2012</date>
		private float[] CreateDashArray(int AStyle) {

			float[] darray = null;

			// Values are dash and gap lengths in PDF units; GetBorder compares them after
			// truncating to int.
			switch (AStyle) {

				case 1: { // Dash
					darray = new float[2];
					darray[0] = 3;
					darray[1] = 1;
					break;
				}
				case 2: { // Dot
					darray = new float[2];
					darray[0] = 1;
					darray[1] = 1;
					break;
				}
				case 3: { // Dash dot
					darray = new float[4];
					darray[0] = 3;
					darray[1] = 1;
					darray[2] = 1;
					darray[3] = 1;
					break;
				}
				case 4: { // Dash dot dot
					darray = new float[6];
					darray[0] = 3;
					darray[1] = 1;
					darray[2] = 1;
					darray[3] = 1;
					darray[4] = 1;
					darray[5] = 1;
					break;
				}
				case 5: { // Dot 2
					darray = new float[2];
					darray[0] = 2;
					darray[1] = 2;
					break;
				}
				case 6: { // Dot 3
					darray = new float[2];
					darray[0] = 3;
					darray[1] = 3;
					break;
				}
				case 7: { // Dot 4
					darray = new float[2];
					darray[0] = 4;
					darray[1] = 4;
					break;
				}
				case 8: { // Dot long dot
					darray = new float[4];
					darray[0] = 4;
					darray[1] = 3;
					darray[2] = 2;
					darray[3] = 3;
					break;
				}
				case 9: { // Dot space dot
					darray = new float[4];
					darray[0] = 4;
					darray[1] = 3;
					darray[2] = 16;
					darray[3] = 3;
					break;
				}
				case 10: { // Dot dash dot
					darray = new float[4];
					darray[0] = 8;
					darray[1] = 4;
					darray[2] = 4;
					darray[3] = 4;
					break;
				}
				case 0:
				default: {
					// Default border style (no dearray); not set.
					break;
				}
			}

			return darray;
		}

		/// <summary>
		/// Create interior color and border for circle/rect.
		/// </summary>
		/// <param name="ADict">PDF dictionaty</param>
		/// <param name="ALine">ART line xml</param>
		private void CreateBorderShape(ImGearPDFBasDict ADict, ImGearARTXMLline ALine) {

			// A null line becomes width 0 with a new ART color, so IC is written from that color
			// and the border gets W 0.
			if (ALine == null) {
				ALine = new ImGearARTXMLline();
				ALine.Color = new ImGearARTXMLrgb();
				ALine.Width = 0;
			}

			// A null color writes no IC, but CreateBorder still writes W 0.
			if (ALine.Color != null) {
				ImGearPDFBasArray color = new ImGearPDFBasArray(Z, false, 3);
				color.PutFixed(0, false, ImGearPDF.DoubleToFixed((double)ALine.Color.Red / (double)255));
				color.PutFixed(1, false, ImGearPDF.DoubleToFixed((double)ALine.Color.Green / (double)255));
				color.PutFixed(2, false, ImGearPDF.DoubleToFixed((double)ALine.Color.Blue / (double)255));

				ADict.Put(new ImGearPDFAtom(PDFConstants.PDFKEY_IC), color);

				color.Dispose();
			}

			CreateBorder(ADict, ALine);
		}

		/// <summary>
		/// Get callout values using border style, width, array.
		/// </summary>
		/// <param name="ADict">PDF dictionaty</param>
		/// <param name="ALine">ART line xml</param>
		/// <date>07/04/2012</date>
		private void CreateBorderTextInk(ImGearPDFBasDict ADict, ImGearARTXMLline ALine) {

			// A null line becomes width 0 with a new ART color, so the color is still written and
			// the border gets W 0.
			if (ALine == null) {
				ALine = new ImGearARTXMLline();
				ALine.Color = new ImGearARTXMLrgb();
				ALine.Width = 0;
			}

			if ( (ALine != null) && (ALine.Color != null)) {

				// Invariant culture keeps '.' as the decimal separator to match the invariant
				// parse in GetBorderTextInk. Example: red 255, green 0, blue 128 writes "1.000000
				// 0.000000 0.501961 rg".
				ImGearPDFBasString astr = new ImGearPDFBasString(Z, false, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:f6} {1:f6} {2:f6} rg", 
					(double)ALine.Color.Red / (double)255, (double)ALine.Color.Green / (double)255, (double)ALine.Color.Blue / (double)255));
				ADict.Put(new ImGearPDFAtom(PDFConstants.PDFKEY_DA), astr);
				astr.Dispose();
			}

			CreateBorder(ADict, ALine);
		}

		/// <summary>
		/// Create page rectangle from given.
		/// </summary>
		/// <param name="AAnnot">Anotation</param>
		/// <param name="AAnnotDict">Anotation dictionary</param>
		/// <param name="ADocRect">Page rectangle</param>
		/// <returns>Rectangle</returns>
		/// <date>07/04/2012</date>
		private ImGearARTXMLrect ReadRectangle(ImGearPDFAnnotation AAnnot, ImGearPDFBasDict AAnnotDict, ImGearPDFFixedRect ADocRect) {

			ImGearARTXMLrect result = new ImGearARTXMLrect();
			
			// Annotation rectangle by values anonatation factory.
			ImGearPDFFixedRect frect = AAnnot.Rect;
			
			// Adjust rectangle by difference if exists.
			if (AAnnotDict.Known(new ImGearPDFAtom(PDFConstants.PDFKEY_RECTDIFF))) {

				ImGearPDFBasObj rectDiff = AAnnotDict.Get(new ImGearPDFAtom(PDFConstants.PDFKEY_RECTDIFF));
				ImGearPDFBasArray rectArray = (ImGearPDFBasArray)rectDiff;
				// The type of the first RD entry decides how all four are read, so a mix of fixed
				// and integer entries fails a cast.
				if (rectArray.Get(0).Type == ImGearPDFBasicType.FIXED) {
					// RD insets the rectangle: left and bottom move in, top and right move back.
					frect.Left += ((ImGearPDFBasFixed)((ImGearPDFBasArray)rectDiff).Get(0)).Value;
					frect.Top -= ((ImGearPDFBasFixed)((ImGearPDFBasArray)rectDiff).Get(1)).Value;
					frect.Right -= ((ImGearPDFBasFixed)((ImGearPDFBasArray)rectDiff).Get(2)).Value;
					frect.Bottom += ((ImGearPDFBasFixed)((ImGearPDFBasArray)rectDiff).Get(3)).Value;
				}
				else if (rectArray.Get(0).Type == ImGearPDFBasicType.INTEGER) {
					frect.Left += GetPDFArrayValueAsFixed(rectArray, 0);
					frect.Top -= GetPDFArrayValueAsFixed(rectArray, 1);
					frect.Right -= GetPDFArrayValueAsFixed(rectArray, 2);
					frect.Bottom += GetPDFArrayValueAsFixed(rectArray, 3);
				}
				rectDiff.Dispose();
			}

			// Calculate annotation rectangle relating to page rectangle.
			result.X = ImGearPDF.FixedRoundToInt(frect.Left - ADocRect.Left);
			result.Y = ImGearPDF.FixedRoundToInt(ADocRect.Top - frect.Top);
			result.Width = ImGearPDF.FixedRoundToInt(frect.Right - frect.Left);
			result.Height = ImGearPDF.FixedRoundToInt(frect.Top - frect.Bottom);
			
			return result;
		}

		/// <summary>
		/// Get array value as ART/PDF type int (INTEGER based).
		/// </summary>
		/// <param name="AArray">PDF array</param>
		/// <param name="AIndex">index of array</param>
		/// <returns>Fixed value</returns>
		/// <date>07/04/2012</date>
		private int GetPDFArrayValueAsFixed(ImGearPDFBasArray AArray, uint AIndex) {

			// The element must be a PDF integer; it is converted to fixed so it can be added to
			// fixed rectangle edges.
			return ImGearPDF.IntToFixed(((ImGearPDFBasInt)AArray.Get(AIndex)).Value);
		}

		/// <summary>
		/// Get bounary rectangle from points array.
		/// </summary>
		/// <param name="AArray">PDF array</param>
		/// <returns>Rectangle</returns>
		/// <date>07/04/2012</date>
		private ImGearARTXMLrect ReadRectFrom2Points(ImGearARTXMLpoint[] AArray) {

			// AArray must be: p1(Lef,Top) p2(Right,Bottom); sometimes its p1(Right,Bottom) p2(Left,Top).
			return new ImGearARTXMLrect() { 

				X = Math.Min(AArray[0].X, AArray[1].X),
				Y = Math.Min(AArray[0].Y, AArray[1].Y),
				Width = Math.Abs(AArray[1].X - AArray[0].X) + 1,
				Height = Math.Abs(AArray[1].Y - AArray[0].Y) + 1
				
			};
		}

		/// <summary>
		/// Get boundary rectangle from points array.
		/// </summary>
		/// <param name="AArray">PDF array</param>
		/// <returns>Rectangle</returns>
		/// <date>07/04/2012</date>
		private ImGearARTXMLrect ReadRectFromPoints(ImGearARTXMLpoint[] AArray) {

			// The bounds start as a zero-size rectangle at the first point. The array must not be
			// empty.
			ImGearRectangle rect = new ImGearRectangle(AArray[0].X, AArray[0].Y, 0, 0);

			for (int i = 0; i < AArray.Length; i++) {
				rect.Join(new ImGearPoint(AArray[i].X, AArray[i].Y));
			}

			return new ImGearARTXMLrect() {

				X = rect.Left,
				Y = rect.Top,
				Width = rect.Width,
				Height = rect.Height

			};
		}
		
		/// <summary>
		/// Create rectanle array from rectangle.
		/// </summary>
		/// <param name="ADict">PDF dictionaty</param>
		/// <param name="ADocRect">Rectange of the page</param>
		/// <date>07/04/2012</date>
		private void CreateRectArray(ImGearPDFBasDict ADict, ImGearPDFFixedRect ADocRect) {

			// Points array.
			using (ImGearPDFBasArray rectpoints = new ImGearPDFBasArray(Z, false, 4)) {
				// Bounds are rounded to whole units and written as Left, Top, Right, Bottom.
				using (ImGearPDFBasInt p1 = new ImGearPDFBasInt(Z, false, ImGearPDF.FixedRoundToInt(ADocRect.Left))) {
					rectpoints.Put(0, p1);
				}
				using (ImGearPDFBasInt p2 = new ImGearPDFBasInt(Z, false, ImGearPDF.FixedRoundToInt(ADocRect.Top))) {
					rectpoints.Put(1, p2);
				}
				using (ImGearPDFBasInt p3 = new ImGearPDFBasInt(Z, false, ImGearPDF.FixedRoundToInt(ADocRect.Right))) {
					rectpoints.Put(2, p3);
				}
				using (ImGearPDFBasInt p4 = new ImGearPDFBasInt(Z, false, ImGearPDF.FixedRoundToInt(ADocRect.Bottom))) {
					rectpoints.Put(3, p4);
				}
				ADict.Put(new ImGearPDFAtom(PDFConstants.PDFKEY_RECT), rectpoints);
			}
		}

		/// <summary>
		/// Create callout annotations from document indics and array/line.
		/// </summary>
		/// <param name="ADict">PDF dictionaty</param>
		/// <param name="ADocRect">PDF rectangle of the page</param>
		/// <param name="AAannotRect">PDF rectangle of the annotation</param>
		/// <returns>Callout</returns>
		/// <date>07/04/2012</date>
		private ImGearARTXMLcallout ReadLineCallout(ImGearPDFBasDict ADict, ImGearPDFFixedRect ADocRect, ImGearARTXMLrect AAannotRect) {

			ImGearARTXMLcallout type = null;

			if (ADict.Known(new ImGearPDFAtom(PDFConstants.PDFKEY_POINTLIST))) {
				// Acroexchange can use line or polygone. We take only 2 points(line) - src/dst.
				type = new ImGearARTXMLcallout();

				ImGearPDFBasObj points = ADict.Get(new ImGearPDFAtom(PDFConstants.PDFKEY_POINTLIST));
				ImGearPDFBasArray arr = (ImGearPDFBasArray)points;
				
				// Only the first point is used. A trailing odd coordinate is dropped by the
				// halving, and fewer than two entries leave pointsArray empty, so indexing [0]
				// throws.
				ImGearARTXMLpoint[] pointsArray = new ImGearARTXMLpoint[arr.Length / 2];
				for (uint i = 0; i < pointsArray.Length; i++) {
					pointsArray[i] = new ImGearARTXMLpoint();
					// PDF y grows upward, so Y is measured down from the page top. Every entry
					// must be a fixed value; an integer entry fails the cast.
					pointsArray[i].X = ImGearPDF.FixedRoundToInt(((ImGearPDFBasFixed)arr.Get( i * 2)).Value - ADocRect.Left);
					pointsArray[i].Y = ImGearPDF.FixedRoundToInt(ADocRect.Top -  ((ImGearPDFBasFixed)arr.Get( i * 2 + 1 )).Value);
				}

				points.Dispose();

				type.Type = 0;
				
				// Callout X/Y are stored relative to the annotation rectangle, and
				// CreateLineCallout adds ABoundary back. Example: point X 150 with rect X 100
				// stores 50.
				type.X = pointsArray[0].X - AAannotRect.X;
				type.Y = pointsArray[0].Y - AAannotRect.Y;
				
				type.Line = null;
			}

			return type;
		}

		/// <summary>
		/// Get end pointdepend on boundary rectangle to draw line from source of line.
		/// </summary>
		/// <param name="AAnnot">Callout (line)</param>
		/// <param name="ABoundary">Boundary rectangle</param>
		/// <returns>End point</returns>
		/// <date>08/04/2012</date>
		private ImGearARTXMLpoint ReadLineDestination(ImGearARTXMLcallout AAnnot, ImGearARTXMLrect ABoundary) {

			int retX = 0;
			int retY = 0;

			// Find cross point to draw the line.
			int x1 = AAnnot.X + ABoundary.X; int y1 = AAnnot.Y + ABoundary.Y;

			// Find closed point to the line source.
			double min = Double.MaxValue;
			// Candidates are the quarter and three-quarter marks of each side. Example: X 0, Y 0,
			// Width 100, Height 40 gives (25,0) (75,0) (25,40) (75,40) (0,10) (0,30) (100,10)
			// (100,30). Width / 4 is integer division, so Width 101 still gives 25 and 75.
			foreach (ImGearARTXMLpoint point in new ImGearARTXMLpoint[] {	new ImGearARTXMLpoint() {X = ABoundary.X + (ABoundary.Width / 4), Y = ABoundary.Y}, 
																			new ImGearARTXMLpoint() {X = ABoundary.X + (ABoundary.Width / 2) + (ABoundary.Width / 4), Y = ABoundary.Y},
																			new ImGearARTXMLpoint() {X = ABoundary.X + (ABoundary.Width / 4), Y = ABoundary.Y + ABoundary.Height},
																			new ImGearARTXMLpoint() {X = ABoundary.X + (ABoundary.Width / 2) + (ABoundary.Width / 4), Y = ABoundary.Y + ABoundary.Height},
																			new ImGearARTXMLpoint() {X = ABoundary.X, Y = ABoundary.Y + (ABoundary.Height / 4)},
																			new ImGearARTXMLpoint() {X = ABoundary.X, Y = ABoundary.Y + (ABoundary.Height / 2) + (ABoundary.Height / 4)},
																			new ImGearARTXMLpoint() {X = ABoundary.X + ABoundary.Width, Y = ABoundary.Y + (ABoundary.Height / 4)},
																			new ImGearARTXMLpoint() {X = ABoundary.X + ABoundary.Width, Y = ABoundary.Y + (ABoundary.Height / 2) + (ABoundary.Height / 4)}
			}) {
				
				double distX = Math.Abs(x1 - point.X);
				double distY = Math.Abs(y1 - point.Y);

				// Squared distance is enough to compare, so no square root is taken. Example:
				// source (120,35) is 425 from (100,30) and 2050 from (75,40), so (100,30) wins.
				double dist = (distX * distX) + (distY * distY);
				// The strict comparison keeps the earlier candidate on a tie.
				if (dist < min) {
					min = dist;
					retX = point.X;
					retY = point.Y;
				}
			}
			
			return new ImGearARTXMLpoint() { X = retX, Y = retY };
		}

		/// <summary>
		/// Create callout annotations from document indics and array/line.
		/// </summary>
		/// <param name="ADict">PDF dictionaty</param>
		/// <param name="AText">Annotation text properties</param>
		/// <param name="ACallout">Callout properties</param>
		/// <param name="AOrientation">Annotation orientation</param>
		/// <param name="ABoundary">Unary rectangle</param>
		/// <param name="ADocRect">Document rect</param>
		/// <param name="ADApText">DA text (ACROFORM)</param>
		/// <date>07/04/2012</date>
		private void CreateLineCallout(ImGearPDFBasDict ADict, ImGearARTTextXML AText, 
			ImGearARTXMLcallout ACallout, int AOrientation, ImGearARTXMLrect ABoundary, 
			ImGearPDFFixedRect ADocRect, ref string ADApText) {

			// A null callout writes nothing and leaves ADApText as given.
			if (ACallout == null) {
				return;
			}

			// Adjust source x/y by boundary rectangle.
			int x1 = ACallout.X + ABoundary.X; int y1 = ACallout.Y + ABoundary.Y;

			// Some viewers does'nt work well when border is below 1/2 of width (overdrawing callouts...).
			int border = 0;
			// Without a text border, the width used for the margins below is 0.
			if (AText.Border != null) {
				border = AText.Border.Width;
			}

			// Combine page rotation with annotation orientation.
			ImGearPDFRotation rotation = RotationHelper.Combine(FAB, RotationHelper.FromAngle(AOrientation, true));

			// Based on only two points.
			ImGearARTXMLpoint[] points = new ImGearARTXMLpoint[2];
			points[0] = new ImGearARTXMLpoint() { X = x1, Y = y1 };
			points[1] = ReadLineDestination(ACallout, ABoundary);

			ImGearPDFAnnotPath path = new ImGearPDFAnnotPath();
			
			using (ImGearPDFBasArray rectpoints = new ImGearPDFBasArray(Z, false, (uint)points.Length * 2)) {

				for (int i = 0; i < points.Length; i++) {
					// Calculate fixed point (x, top-pdf_y) based; depend on page rotation.
					ImGearPDFFixedPoint fpoint = new ImGearPDFFixedPoint();
					fpoint.H = IAB.Left + ImGearPDF.IntToFixed(points[i].X);
					
					// For quarter turns, the vertical offset is taken from IAB.Right instead of
					// IAB.Top.
					if ((rotation == ImGearPDFRotation.Rotate90) || 
						(rotation == ImGearPDFRotation.Rotate270)) {
						
						fpoint.V = IAB.Right - ImGearPDF.IntToFixed(points[i].Y);
					} else {
						fpoint.V = IAB.Top - ImGearPDF.IntToFixed(points[i].Y);
					}
					
					// Both coordinates must be set before rotating back by the combined rotation.
					fpoint = RotationHelper.RotateBack(fpoint, rotation, LAB);

					// Place points starting to the bottom on the page.
					rectpoints.PutFixed(i * 2, false, fpoint.H);
					rectpoints.PutFixed((i * 2) + 1, false, fpoint.V);

					double left = ImGearPDF.FixedToDouble(fpoint.H);
					double top = ImGearPDF.FixedToDouble(fpoint.V);
					
					// Create dictionary to make some fitting.
					CreateLineFitDictionary(ADocRect, border, left, top);

					// Build callout line.
					if (i == 0) {
						path.MoveTo(left, top);
					}
					else {
						path.LineTo(left, top);
					}
				}

				ADict.Put(new ImGearPDFAtom(PDFConstants.PDFKEY_POINTLIST), rectpoints);
			}

			// The stroke is appended, so content already in ADApText stays in front.
			ADApText = ADApText + path.Stroke().Action();

			// Set what to draw if the line don't crossing...
			using (ImGearPDFBasArray draw = new ImGearPDFBasArray(Z, false, 4)) {
				// RD margins default to half the border width on every side; only the side the
				// source point lies beyond grows. Example: border 4 and source 30 units left of
				// the boundary gives startX1 = 30 - 2 = 28, and the other three entries stay at 2.
				double startX1 = border / 2.0f;
				double startY1 = border / 2.0f;
				double startX2 = border / 2.0f;
				double startY2 = border / 2.0f;

				if (x1 < ABoundary.X) { // New point to the left
					startX1 = ABoundary.X - x1 - (border / 2.0f);
				}
				else if (x1 > ABoundary.X + ABoundary.Width) { // Right
					startX2 = x1 - (ABoundary.X + ABoundary.Width) - (border / 2.0f);
				}
				// Y is in top-left page coordinates here, so y1 above the boundary widens index 1,
				// which ReadRectangle subtracts from the rectangle top.
				if (y1 < ABoundary.Y) {
					startY1 = ABoundary.Y - y1 - (border / 2.0f);
				}
				else if (y1 > ABoundary.Y + ABoundary.Height) {
					startY2 = y1 - (ABoundary.Y + ABoundary.Height) - (border / 2.0f);
				}
				
				// Entry order is left, top, right, bottom, the same order ReadRectangle applies
				// when it shrinks Rect by RD.
				draw.PutFixed(0, false, ImGearPDF.DoubleToFixed(startX1));
				draw.PutFixed(1, false, ImGearPDF.DoubleToFixed(startY1));
				draw.PutFixed(2, false, ImGearPDF.DoubleToFixed(startX2));
				draw.PutFixed(3, false, ImGearPDF.DoubleToFixed(startY2));

				ADict.Put(new ImGearPDFAtom(PDFConstants.PDFKEY_RECTDIFF), draw);
			}

			// Set borders for callout.
			ADict.PutName(new ImGearPDFAtom(PDFConstants.PDFKEY_LE), false, new ImGearPDFAtom(PDFConstants.PDFKEY_CIRCLE));
			ADict.PutName(new ImGearPDFAtom(PDFConstants.PDFKEY_IT), false, new ImGearPDFAtom(PDFConstants.PDFKEY_FREETEXTCALLOUT));
		}

		/// <summary>
		/// Get fixed value from PDF object (fixed or integer).
		/// </summary>
		/// <param name="APoint">PDF object</param>
		/// <returns>Fixed value</returns>
		/// <date>07/04/2012</date>
		private int GetPointArrayValueAsFixed(ImGearPDFBasObj APoint) {

			// Fixed values pass through raw and integers are converted to fixed. Any other type
			// raises an invalid-argument error.
			int result = 0;
			if (APoint is ImGearPDFBasFixed) {
				result = ((ImGearPDFBasFixed)APoint).Value;
			}
			else if (APoint is ImGearPDFBasInt) {
				result = ((ImGearPDFBasInt)APoint).Value;
				result = ImGearPDF.IntToFixed(result);
			}
			else {
				ImGearException.ThrowError(ImGearErrorCodes.gc_EXCEPTION_INVALID_ARGUMENT, "AArray object");
			}

			return result;
		}

		#endregion

	}
}
