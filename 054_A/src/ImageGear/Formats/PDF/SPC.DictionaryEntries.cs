using System;
using System.Globalization;
using System.IO;
using ImageGear.Core;
using ImageGear.Vector;
using ImageGear.ART.XML;

namespace ImageGear.Formats.PDF
{
    /// <summary>Converts between ART XML annotation data and PDF annotation dictionaries.
    /// </summary>
	internal partial class SPC : ImGearPDFObject
	{
    /// <summary>Builds a dictionary that describes the given vector view.
    /// </summary>
    private ImGearPDFBasDict Read_Vector(ImGearVectorView vView)
    {
        string       descript = vView.GetName();
        float[]      matrix   = vView.GetMatrix();

        matrix = ODB(matrix);

        // SEQNO holds the rounded length of the fourth row after ODB, e.g. 3, 4, 0 give 5; MDB is
        // applied to each element before summing.
        int scale = (int)(Math.Sqrt(MDB(matrix[12])+MDB(matrix[13])+MDB(matrix[14])));

        // The dictionary is sized for the five entries put below.
        ImGearPDFBasDict basDict = new ImGearPDFBasDict(Z, false, 5);
        if (basDict == null)
            return null;
        ImGearPDFBasString  Name = new ImGearPDFBasString(Z, false, descript);
        basDict.Put(new ImGearPDFAtom("Name"), Name);

        basDict.PutName(new ImGearPDFAtom("VType"), false, new ImGearPDFAtom(descript));
        basDict.PutName(new ImGearPDFAtom("HOWTOPAINT"), false, new ImGearPDFAtom("ON"));
        basDict.PutInt (new ImGearPDFAtom("SEQNO"), false, scale);

        //The CTM array on the voview using 12numbers
        //3x3 matrix and a 3x vector [A B C
        //                            D E F
        //                            G H I
        //                            J K L]
        ImGearPDFBasArray basCTM = new ImGearPDFBasArray(Z, false, 12);
        // Row one and row three are negated and row four kept; the source is read in rows of four,
        // so elements 3, 7, 11 and 15 are skipped.
        for (int i = 0; i < 3; i++)
        {
            basCTM.PutFixed (i,     false, ImGearPDF.DoubleToFixed(-matrix[i]));
            basCTM.PutFixed (i+3,   false, ImGearPDF.DoubleToFixed( matrix[i+4]));
            basCTM.PutFixed (i+6,   false, ImGearPDF.DoubleToFixed(-matrix[i+8]));
            basCTM.PutFixed (i+9,   false, ImGearPDF.DoubleToFixed( matrix[i+12]));
        }
        basDict.Put(new ImGearPDFAtom("CTM"), basCTM);

        return basDict;
    }


		/// <summary>Builds an array with one dictionary for each view of the vector data.
		/// </summary>
		private ImGearPDFBasArray Read_ImGearVectorData(ImGearVectorData vectorData)
		{
			int count = vectorData.ViewCount;

			// A view whose dictionary could not be built leaves its slot in the array unset.
			ImGearPDFBasArray basArr = new ImGearPDFBasArray(Z, false, (uint)count);
			for (int zz = 0; zz < count; zz++)
			{
				ImGearVectorView editdata = vectorData.GetView(zz);
				ImGearPDFBasDict pdfdata  = Read_Vector(editdata);
				if (pdfdata != null)
				{
					basArr.Put(zz, pdfdata);
				}
			}

			return basArr;
		}

		private byte[] ExtractRGBPixels(ImGearPage pct)
		{
			ImGearDIB dib = pct.DIB;

			// Each output row is exactly width*3 bytes, so the raster is assumed to be 8-bit RGB
			// with no padding copied.
			int uOutImageSize  = dib.Width * 3;
			byte[] pchDestBits = new byte[uOutImageSize * dib.Height];

			int z;
			for (z = 0; z < dib.Height; ++z)
			{
				ImGearArrayRef arrayRef = dib.GetRaster(z);
				// Copies one row at its offset into a tightly packed buffer; rows of fewer bytes
				// than width*3 would throw.
				System.Array.Copy((byte[])(Array)arrayRef.Content, arrayRef.Offset,
							pchDestBits, z * uOutImageSize, uOutImageSize);
			}

			return pchDestBits;
		}

		/// <summary>Creates an image element from the RGB pixels of the page, placed in the stamp rectangle
		/// </summary>
		private ImGearPDEImage ReadPageData(ImGearPage pct, ImGearPDFFixedRect stampRect)
		{
			ImGearDIB dib = pct.DIB;

			// Only RGB pages are supported
			if (dib.ColorSpace.Value != ImGearColorSpaceIDs.RGB)
				return null;

			byte[] pchDestBits = ExtractRGBPixels(pct);
			if (pchDestBits == null)
				return null;

			// Add this page's compressed data
			ImGearPDEColorSpace colorSpace  = new ImGearPDEColorSpace(new ImGearPDFAtom("DeviceRGB"));
			ImGearPDEFilterSpec flateFilter = new ImGearPDEFilterSpec();
			flateFilter.Name = new ImGearPDFAtom("FlateDecode");
			ImGearPDEFilterArray filterArray = new ImGearPDEFilterArray();
			filterArray.AddSpec (flateFilter);
			ImGearPDEFilterSpec rleFilter = new ImGearPDEFilterSpec();
			rleFilter.Name = new ImGearPDFAtom("RunLengthDecode");
			filterArray.AddSpec (rleFilter);

			ImGearPDEImageAttrs imageAttrs = new ImGearPDEImageAttrs();

			imageAttrs.Flags            = ImGearPDEImageAttrFlags.EXTERNAL;
			imageAttrs.Width            = dib.Width;
			imageAttrs.Height           = dib.Height;
			imageAttrs.BitsPerComponent = 8;
			ImGearPDFFixedMatrix CTM      = new ImGearPDFFixedMatrix();
			// The image unit square is scaled to the stamp size and moved to its lower-left
			// corner.
			CTM.A = stampRect.Right - stampRect.Left;
			CTM.D = stampRect.Top   - stampRect.Bottom;
			CTM.H = stampRect.Left;
			CTM.V = stampRect.Bottom;

			ImGearPDEImage imageData = new ImGearPDEImage(imageAttrs, CTM, ImGearPDEImageDataFlags.DECODED,
						colorSpace, null, filterArray, null, pchDestBits);

			return imageData;
		}

		/// <summary>Reads the PageNumber from the PDF File and returns the PageNumber that was created.
		/// </summary>
		private int Read_SEQNO(ImGearPDFBasDict dict)
		{
			// Absent SEQNO reads as 1.
			int seqNo = 1;

			if (dict.Known(new ImGearPDFAtom("SEQNO")))
			{
				ImGearPDFBasObj seqObj = dict.Get(new ImGearPDFAtom("SEQNO"));
				// The stored value passes through GPC.D before use; a SEQNO that is not an integer
				// throws at the cast.
				seqNo = (int)GPC.D((seqObj as ImGearPDFBasInt).Value, false);
				seqObj.Dispose();
			}

			return seqNo;
		}

		/// <summary>Writes the PageNumber to the PDF File with the pagenumber value that was provided by the ImGEarStamp.
		/// </summary>
		private void Write_SEQNO(ImGearPDFBasDict dict, int pageNumber)
		{
			int seqNo = (int)GPC.C(pageNumber, false);
			// Non-positive converted numbers are not written, so SEQNO is left as it was.
			if (seqNo > 0)
				dict.PutInt(new ImGearPDFAtom("SEQNO"), false, seqNo);
		}



		/// <summary>Writes the PageNumber to the PDF File with the pagenumber value that was provided by the User.
		/// </summary>
		private void Write_SEQNO(ImGearPDFBasDict dict, TQC pageMode)
		{
			// Mode 0 writes nothing.
			if ((int)pageMode != 0)
				dict.PutInt(new ImGearPDFAtom("SEQNO"), false, (int)pageMode);
		}

		/// <summary>Reads the Fill color from the PDF File and returns the ImGearARTXMLrgb value created.
		/// </summary>
		private ImGearARTXMLrgb Read_Fill_Color(ImGearPDFBasDict dict)
		{
			return Read_Rgb(dict, "IC");
		}

		/// <summary>Reads the Text color from the PDF File and returns the ImGearARTXMLrgb fill value created.
		/// </summary>
		private ImGearARTXMLrgb Read_Text_Color(ImGearPDFBasDict dict)
		{
			return Read_Rgb(dict, "C");
		}

		/// <summary>Reads the Fill color or Text color from the PDF File and returns the ImGearARTXMLrgb value created.
		/// </summary>
		private ImGearARTXMLrgb Read_Rgb(ImGearPDFBasDict dict, string Value)
		{
			ImGearARTXMLrgb   rgb = null;
			if (dict.Known(new ImGearPDFAtom(Value)))
			{
				ImGearPDFBasObj colorObj = dict.Get(new ImGearPDFAtom(Value));
				rgb = new ImGearARTXMLrgb();
				// A color value that is not an array still returns a new rgb with default
				// channels, not null.
				if (colorObj is ImGearPDFBasArray)
				{
					// Only lengths 0, 1, 3 and 4 are handled; any other length leaves a new rgb
					// with its default channel values rather than null, while length 0 yields null
					// like an absent key.
					switch (((ImGearPDFBasArray)colorObj).Length)
					{
						case 0:
							rgb = null;
							break;
						case 1:
							// A one-element array is gray, so the same scaled value goes to all
							// three channels, e.g. 0.5 gives round(127.5) = 128.
							double gray = 255.0 *
								ReadFixedFromArray((ImGearPDFBasArray)colorObj, 0);
							rgb.Red =
								rgb.Green =
								rgb.Blue =
								(byte)Math.Round (gray);
							break;
						case 3:
							rgb.Red = (byte)Math.Round(255.0 *
								ReadFixedFromArray((ImGearPDFBasArray)(colorObj), 0));
							rgb.Green = (byte)Math.Round(255.0 *
								ReadFixedFromArray((ImGearPDFBasArray)(colorObj), 1));
							rgb.Blue = (byte)Math.Round(255.0 *
								ReadFixedFromArray((ImGearPDFBasArray)(colorObj), 2));
							rgb.Reserved = 0;
							break;
						case 4:
							double cyan    = ReadFixedFromArray((ImGearPDFBasArray)(colorObj), 0);
							double magenta = ReadFixedFromArray((ImGearPDFBasArray)(colorObj), 1);
							double yellow  = ReadFixedFromArray((ImGearPDFBasArray)(colorObj), 2);
							double key     = ReadFixedFromArray((ImGearPDFBasArray)(colorObj), 3);
							rgb = ToRGBFromCMYK(cyan, magenta, yellow, key);
							break;
					}
				}
			}
			return rgb;
		}

		/// <summary>Creates the ImGearARTXMLrgb object from the CMYK values received
		/// </summary>
		private static ImGearARTXMLrgb ToRGBFromCMYK(
			 double cyan,
			 double magenta,
			 double yellow,
			 double key)
		{
			// A key of 1.0 or more forces all three inks to full, so the result is black whatever
			// the other components hold; below that, each ink is blended toward full by the key,
			// e.g. C=0.2, K=0.5 gives 0.2*0.5+0.5 = 0.6, so Red = round(255*0.4) = 102.
			if (key < 1.0)
			{
				cyan    = cyan    * (1.0 - key) + key;
				magenta = magenta * (1.0 - key) + key;
				yellow  = yellow  * (1.0 - key) + key;
			}
			else
			{
				yellow = magenta = cyan = 1.0;
			}

			ImGearARTXMLrgb rgb = new ImGearARTXMLrgb();
			rgb.Red   = (byte)Math.Round(255.0 * (1.0 - cyan));
			rgb.Green = (byte)Math.Round(255.0 * (1.0 - magenta));
			rgb.Blue  = (byte)Math.Round(255.0 * (1.0 - yellow));
			rgb.Reserved = 0;

			return rgb;
		}

		/// <summary>Gets the ImGearPDFBasFixed value from the PDFBasObject array
		/// </summary>
		private double ReadFixedFromArray(ImGearPDFBasArray array, uint index)
		{
			// Elements that are neither fixed nor integer read as 0.
			double value = 0.0;
			ImGearPDFBasObj obj = array.Get(index);
			if (obj is ImGearPDFBasFixed)
			{
				value = ImGearPDF.FixedToDouble(((obj as ImGearPDFBasFixed).Value));
			}
			else if (obj is ImGearPDFBasInt)
			{
				value = (obj as ImGearPDFBasInt).Value;
			}
			return value;
		}

		/// <summary>Writes the ImGearARTXMLrgb object value to the PDF File as Fill color
		/// </summary>
		private void Write_Fill_Color(ImGearPDFBasDict dict, ImGearARTXMLrgb rgb)
		{
			if (rgb != null)
			{
				ImGearPDFBasArray colorArray = new ImGearPDFBasArray(Z, false, 3);
				colorArray.PutFixed(0, false, ImGearPDF.DoubleToFixed(rgb.Red / 255.0));
				colorArray.PutFixed(1, false, ImGearPDF.DoubleToFixed(rgb.Green / 255.0));
				colorArray.PutFixed(2, false, ImGearPDF.DoubleToFixed(rgb.Blue / 255.0));
				dict.Put(new ImGearPDFAtom("IC"), colorArray);
				// The array is disposed after Put, so the dictionary must hold its own reference.
				colorArray.Dispose();
			}
			else
			{
				// A null color is written as an explicit null rather than removing the key.
				dict.Put(new ImGearPDFAtom("IC"), new ImGearPDFBasNull());
			}
		}

		/// <summary>Writes the ImGearARTXMLrgb object value to the PDF File as Text color
		/// </summary>
		private void Write_Text_Color(ImGearPDFBasDict dict, ImGearARTXMLrgb rgb)
		{
			if (rgb != null)
			{
				ImGearPDFBasArray colorArray = new ImGearPDFBasArray(Z, false, 3);
				colorArray.PutFixed(0, false, ImGearPDF.DoubleToFixed(rgb.Red / 255.0));
				colorArray.PutFixed(1, false, ImGearPDF.DoubleToFixed(rgb.Green / 255.0));
				colorArray.PutFixed(2, false, ImGearPDF.DoubleToFixed(rgb.Blue / 255.0));
				dict.Put(new ImGearPDFAtom("C"), colorArray);
				colorArray.Dispose();
			}
			else
			{
				// A null color is written as an explicit null rather than removing the key.
				dict.Put(new ImGearPDFAtom("C"), new ImGearPDFBasNull());
			}
		}

		/// <summary>Reads the border width and dash style from the PDF File into the ImGearARTXMLline object
		/// </summary>
		private void Read_Line_Attributes(ImGearPDFBasDict dict, ImGearARTXMLline line)
		{
			if (dict.Known(new ImGearPDFAtom("BS")))
			{
				ImGearPDFBasObj bsObj = dict.Get(new ImGearPDFAtom("BS"));
				if (bsObj is ImGearPDFBasDict)
				{
					ImGearPDFBasDict bdict = (ImGearPDFBasDict)bsObj;

					//W Set/Get
					if (bdict.Known(new ImGearPDFAtom("W")))
					{
						ImGearPDFBasObj widthObj = bdict.Get(new ImGearPDFAtom("W"));
						int width = 0;
						if (widthObj is ImGearPDFBasFixed)
							width = ImGearPDF.FixedRoundToInt((widthObj as ImGearPDFBasFixed).Value);
						else if (widthObj is ImGearPDFBasInt)
							width = (widthObj as ImGearPDFBasInt).Value;
						// A border width of zero clears the line color, so on writing
						// Write_Line_Attributes emits W 0 again for this line; the two sides
						// depend on each other.
						if (width == 0)
							line.Color = null;
						line.Width = width;
						widthObj.Dispose();
					}

					//S Set/Get
					if (bdict.Known(new ImGearPDFAtom("S")))
					{
						ImGearPDFBasObj styleObj = bdict.Get(new ImGearPDFAtom("S"));
						if ((styleObj as ImGearPDFBasName).Value.String == "D")
						{
							ImGearPDFBasObj dashObj = bdict.Get(new ImGearPDFAtom("D"));
							ImGearPDFBasArray dashArray = dashObj as ImGearPDFBasArray;
							// No dash array (the default dash) matches no style.
							int[] dash = new int[dashArray != null ? dashArray.Length : 0];
							for (int index = 0; index < dash.Length; index++)
							{
								// Dash lengths are truncated to int before comparison, so 3.7
								// matches a pattern entry of 3.
								dash[index] = (int)ReadFixedFromArray(dashArray, (uint)index);
							}

							// Styles 1 to 10 are the only ones Get_Dash_Pattern knows; a dash
							// array matching none of them leaves line.Style unchanged.
							for (int style = 1; style <= 10; style++)
							{
								float[] dashPattern = Get_Dash_Pattern(style);
								// Patterns are compared by length first, so the 2-element styles
								// never collide with the 4- and 6-element ones.
								if (dashPattern.Length != dash.Length)
									continue;
								bool same = true;
								for (int index = 0; index < dash.Length; index++)
								{
									if (dash[index] != (int)dashPattern[index])
									{
										same = false;
										break;
									}
								}
								if (same)
								{
									line.Style = style;
									break;
								}
							}
							dashObj.Dispose();
						}
						styleObj.Dispose();
					}
				}
				bsObj.Dispose();
			}
		}

		/// <summary>Reads the Line Style PDF File and creates the ImGearARTXMLline object
		/// </summary>
		private ImGearARTXMLline Read_Line_Style(ImGearPDFBasDict dict)
		{
			ImGearARTXMLline line = new ImGearARTXMLline();
			if (dict.Known(new ImGearPDFAtom("C")))
			{
				ImGearPDFBasObj colorObj = dict.Get(new ImGearPDFAtom("C"));
				line.Color = new ImGearARTXMLrgb();
				// Unlike Read_Rgb, these channels are truncated rather than rounded, so 0.5 gives
				// 127, not 128.
				line.Color.Red   = (byte)(255.0 * ReadFixedFromArray((ImGearPDFBasArray)colorObj, 0));
				line.Color.Green = (byte)(255.0 * ReadFixedFromArray((ImGearPDFBasArray)colorObj, 1));
				line.Color.Blue  = (byte)(255.0 * ReadFixedFromArray((ImGearPDFBasArray)colorObj, 2));
				line.Color.Reserved = 0;
				// Style 0 and width 1 are the defaults once a color is present;
				// Read_Line_Attributes then overrides them from BS.
				line.Style       = 0;
				line.Width       = 1;
				colorObj.Dispose();
			}
			// Runs even without C, so a line with no color can still pick up width and style.
			Read_Line_Attributes(dict, line);
			return line;
		}

		/// <summary>Reads the Line Attribute from the PDF File and creates the ImGearARTXMLline object
		/// </summary>
		private ImGearARTXMLline Read_Freetext_Line_Style(ImGearPDFBasDict dict)
		{
			ImGearARTXMLline line = new ImGearARTXMLline();
			if (dict.Known(new ImGearPDFAtom("DA")))
			{
				ImGearPDFBasObj textObj = dict.Get(new ImGearPDFAtom("DA"));
				// Both separator characters are removed before splitting, so the split on ' ' only
				// has an effect if those constants differ from the space character.
				string[] tokens = (textObj as ImGearPDFBasString).Value.Replace(ImGearANConstants.ImGearANConst_CHAR_SPACE.ToString(), "").Replace(ImGearANConstants.ImGearANConst_CHAR_LF.ToString(), "").Split(' ');
				line.Color = new ImGearARTXMLrgb();
				line.Style = 0;
				line.Width = 1;
				for (int x = 0; x < tokens.Length; x++)
				{
					string token = tokens[x];
					if (token == "rg")
					{
						// The three tokens before "rg" are taken as red, green and blue; an "rg"
						// among the first three tokens would index below zero.
						line.Color.Red   = (byte)(255.0 * Double.Parse(tokens[x - 3], CultureInfo.InvariantCulture));
						line.Color.Green = (byte)(255.0 * Double.Parse(tokens[x - 2], CultureInfo.InvariantCulture));
						line.Color.Blue  = (byte)(255.0 * Double.Parse(tokens[x - 1], CultureInfo.InvariantCulture));
						line.Color.Reserved = 0;
					}
				}
				textObj.Dispose();
			}
			Read_Line_Attributes(dict, line);
			return line;
		}

		/// <summary>Gets the dash of for pattern the appropriate value on passing the style
		/// </summary>
		private float[] Get_Dash_Pattern(int style)
		{
			 float[] dashPattern = null;
			 switch (style)
			 {
				 case 1:
					dashPattern    = new float[2];
					dashPattern[0] = 3;
					dashPattern[1] = 1;
					break;

				 case 2:
					dashPattern    = new float[2];
					dashPattern[0] = 1;
					dashPattern[1] = 1;
					break;

				 case 3:
					dashPattern    = new float[4];
					dashPattern[0] = 3;
					dashPattern[1] = 1;
					dashPattern[2] = 1;
					dashPattern[3] = 1;
					break;

				 case 4:
					dashPattern    = new float[6];
					dashPattern[0] = 3;
					dashPattern[1] = 1;
					dashPattern[2] = 1;
					dashPattern[3] = 1;
					dashPattern[4] = 1;
					dashPattern[5] = 1;
					break;

				 case 5:
					dashPattern    = new float[2];
					dashPattern[0] = 2;
					dashPattern[1] = 2;
					break;

				 case 6:
					dashPattern    = new float[2];
					dashPattern[0] = 3;
					dashPattern[1] = 3;
					break;

				 case 7:
					dashPattern    = new float[2];
					dashPattern[0] = 4;
					dashPattern[1] = 4;
					break;

				 case 8:
					dashPattern    = new float[4];
					dashPattern[0] = 4;
					dashPattern[1] = 3;
					dashPattern[2] = 2;
					dashPattern[3] = 3;
					break;

				 case 9:
					dashPattern    = new float[4];
					dashPattern[0] = 4;
					dashPattern[1] = 3;
					dashPattern[2] = 16;
					dashPattern[3] = 3;
					break;

				 case 10:
					dashPattern    = new float[4];
					dashPattern[0] = 8;
					dashPattern[1] = 4;
					dashPattern[2] = 4;
					dashPattern[3] = 4;
					break;
			 }

			 return dashPattern;
		}


		/// <summary>Writes the border width and dash style of the ImGearARTXMLline object to the PDF File
		/// </summary>
		private void Write_Line_Attributes(ImGearPDFBasDict dict, ImGearARTXMLline line)
		{
			//Style Width Set/Get
			ImGearPDFBasDict bdict = null;

			if (line == null)
			{
				// Default No Border
				bdict = new ImGearPDFBasDict(Z, false, 1);
				bdict.PutFixed(new ImGearPDFAtom("W"), false, ImGearPDF.IntToFixed (0));
				dict.Put (new ImGearPDFAtom("BS"), bdict);
				bdict.Dispose();
				return;
			}

		   //W Set/Get
			if (line.Color == null)
			{
				bdict = new ImGearPDFBasDict(Z, false, 1);
				bdict.PutFixed(new ImGearPDFAtom("W"), false, ImGearPDF.IntToFixed (0));
			}
			else if (line.Width != 1)
			{
				if (bdict == null)
					bdict = new ImGearPDFBasDict(Z, false, 1);
				bdict.PutFixed(new ImGearPDFAtom("W"), false, ImGearPDF.IntToFixed (line.Width));
			}

			//S Set/Get
			float[] dashPattern  = Get_Dash_Pattern(line.Style);

			if (dashPattern != null)
			{
				if (bdict == null)
					bdict = new ImGearPDFBasDict(Z, false, 1);

				ImGearPDFBasName sName = new ImGearPDFBasName(Z, false, new ImGearPDFAtom("D"));
				bdict.Put(new ImGearPDFAtom("S"), sName);
				sName.Dispose();


				ImGearPDFBasArray dashArray = new ImGearPDFBasArray(Z, false, (uint)dashPattern.Length);
				for (int index = 0; index < dashPattern.Length; index++)
				{
					dashArray.PutFixed(index, false, ImGearPDF.DoubleToFixed(dashPattern[index]));
				}
				bdict.Put(new ImGearPDFAtom("D"), dashArray);
				dashArray.Dispose();
			}

			// BS is only written when width, color or dash need it, so a plain 1-wide solid
			// colored line leaves any existing BS untouched.
			if (bdict != null)
			{
				dict.Put(new ImGearPDFAtom("BS"), bdict);
				bdict.Dispose();
			}
		}

		/// <summary>Writes the Line Style to the PDF File
		/// </summary>
		private void Write_Line_Style(ImGearPDFBasDict dict, ImGearARTXMLline line)
		{
			// A null line is replaced by a default one with width 0 and a new color, so C is still
			// written with the color's default channels and W 0 is not forced by the color check.
			if (line == null)
			{
				line       = new ImGearARTXMLline();
				line.Color = new ImGearARTXMLrgb();
				line.Width = 0;
			}

			//Color Set/Get
			if (line.Color != null)
			{
				ImGearPDFBasArray colorArray = new ImGearPDFBasArray(Z, false, 3);
				colorArray.PutFixed(0, false, ImGearPDF.DoubleToFixed(line.Color.Red / 255.0));
				colorArray.PutFixed(1, false, ImGearPDF.DoubleToFixed(line.Color.Green / 255.0));
				colorArray.PutFixed(2, false, ImGearPDF.DoubleToFixed(line.Color.Blue / 255.0));
				dict.Put(new ImGearPDFAtom("C"), colorArray);
				colorArray.Dispose();
			}

			Write_Line_Attributes(dict, line);
		}

		/// <summary>Writes the Freetext Style to the PDF File
		/// </summary>
		private void Write_Freetext_Style(ImGearPDFBasDict dict, ImGearARTXMLline line)
		{
			if (line == null)
			{
				line       = new ImGearARTXMLline();
				line.Color = new ImGearARTXMLrgb();
				line.Width = 0;
			}

			//Color Set/Get
			if (line != null && line.Color != null)
			{
				// The text color is stored in the default appearance string as fractions of 255;
				// Read_Freetext_Line_Style looks for the "rg" operator and the three tokens before
				// it.
				ImGearPDFBasString formatStr =  new ImGearPDFBasString(Z, false, string.Format (CultureInfo.InvariantCulture, "/Helv 12 Tf {0:6f} {1:6f} {2:6f} rg", (line.Color.Red / 255.0), (line.Color.Green / 255.0), (line.Color.Blue / 255.0)));
				dict.Put(new ImGearPDFAtom("DA"), formatStr);
				formatStr.Dispose();
			}

			Write_Line_Attributes(dict, line);
		}

		/// <summary>Reads the Rect from the PDF File and creates the ImGearARTXMLrect object
		/// </summary>
		private ImGearARTXMLrect Read_Rect(ImGearPDFAnnotation annotation, ImGearPDFBasDict dict, ImGearPDFFixedRect currPage)
		{
			ImGearARTXMLrect rect       = new    ImGearARTXMLrect();

			// Get the Annotations Visible Rect
			ImGearPDFFixedRect Rect     = annotation.Rect;
			// Get whether Rect contains differences
			if (dict.Known (new ImGearPDFAtom ("RD")))
			{
				ImGearPDFBasObj RD_Array     = dict.Get(new ImGearPDFAtom("RD"));

				// RD is an inset: left and bottom move in, right and top move in the other way;
				// the type of the first element decides how all four are read.
				if (((ImGearPDFBasArray)RD_Array).Get(0).Type == ImGearPDFBasicType.FIXED)
				{
					//Left =   Left + RD[0]
					Rect.Left   += ((ImGearPDFBasFixed)((ImGearPDFBasArray)RD_Array).Get(0)).Value;
					//Top  = (Top - RD[1]);
					Rect.Top    -= ((ImGearPDFBasFixed)((ImGearPDFBasArray)RD_Array).Get(1)).Value;
					//Right = (Right - RD[2])
					Rect.Right  -=  ((ImGearPDFBasFixed)((ImGearPDFBasArray)RD_Array).Get(2)).Value;
					//Bottom =  (Bottom + RD[3]);
					Rect.Bottom += ((ImGearPDFBasFixed)((ImGearPDFBasArray)RD_Array).Get(3)).Value;
				}
				else if (((ImGearPDFBasArray)RD_Array).Get(0).Type == ImGearPDFBasicType.INTEGER)
				{
					//Left =   Left + RD[0]
					Rect.Left   += ReadIntAsFixedFromArray((ImGearPDFBasArray)RD_Array, 0);
					//Top  = (Top - RD[1]);
					Rect.Top    -=  ReadIntAsFixedFromArray((ImGearPDFBasArray)RD_Array, 1);
					//Right = (Right - RD[2])
					Rect.Right  -= ReadIntAsFixedFromArray((ImGearPDFBasArray)RD_Array, 2);
					//Bottom =  (Bottom + RD[3]);
					Rect.Bottom += ReadIntAsFixedFromArray((ImGearPDFBasArray)RD_Array, 3);
				}
				RD_Array.Dispose();
			}

			// X is measured from the page left and Y downward from the page top, flipping PDF's
			// upward y axis; e.g. page top 792, rect top 700 gives Y = 92.
			rect.X      = ImGearPDF.FixedRoundToInt (Rect.Left - currPage.Left);
			rect.Y      = ImGearPDF.FixedRoundToInt (currPage.Top - Rect.Top);
			rect.Width  = ImGearPDF.FixedRoundToInt (Rect.Right - Rect.Left);
			rect.Height = ImGearPDF.FixedRoundToInt (Rect.Top - Rect.Bottom);

			return rect;
		}


		/// <summary>Reads an integer from the array and returns it as a fixed value
		/// </summary>
		private int ReadIntAsFixedFromArray(ImGearPDFBasArray array, uint index)
		{
			return ImGearPDF.IntToFixed ((array.Get(index) as ImGearPDFBasInt).Value);
		}

		/// <summary>Reads the Rectangle from the Pointer array and creates the ImGearARTXMLrect object
		/// </summary>
		private ImGearARTXMLrect ReadRectangleFromPoints(ImGearARTXMLpoint[] array)
		{
			return new ImGearARTXMLrect()
			{
				X = Math.Min(array[0].X, array[1].X),
				Y = Math.Min(array[0].Y, array[1].Y),
				Width = Math.Abs(array[1].X - array[0].X) + 1,
				Height = Math.Abs(array[1].Y - array[0].Y) + 1,
			};
		}

		/// <summary>Reads the Rectangle for the Freetext from the Pointer array and creates the ImGearARTXMLrect object
		/// </summary>
		private ImGearARTXMLrect ReadFreetextRectangular(ImGearARTXMLpoint[] array)
		{
			// The rectangle starts empty at the first point and grows by joining each point; an
			// empty array throws here.
			ImGearRectangle rect = new ImGearRectangle(array[0].X, array[0].Y, 0, 0);
			for (int x = 0; x < array.Length; x++)
			{
				rect.Join(new ImGearPoint(array[x].X, array[x].Y));
			}
			return new ImGearARTXMLrect()
			{
			X = rect.Left,
			Y = rect.Top,
			Width = rect.Width,
			Height = rect.Height,
			};
			}
  }
}
