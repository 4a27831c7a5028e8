/*
 * Matches PDF annotations against other annotations on the page, or against marks in an ART XML
 * page, and builds the parts a PDF annotation needs: rectangles, colors, link annotations, info
 * entries and appearance streams. Both matchers compare the string ACB yields for each side, so a
 * match means those strings are equal. The drawing helpers append content-stream text to one
 * shared ref string, so the order a caller invokes them in is the order of their text in the
 * stream. MCB then wraps the finished bytes into an appearance stream with a bounding box.
 * Geometry uses the fixed-point instance rectangle IAB to turn top-down mark coordinates into
 * bottom-up page coordinates.
 */
using System;
using System.Globalization;
using ImageGear.ART.XML;
using ImageGear.Core;
using ImageGear.Formats.PDF;
using ImageGear.Vector;

namespace A
{
	internal partial class UPC : ImGearPDFObject
	{
		/// <summary>
		/// Returns the given annotation when one of the page's annotations (counted by EAB, fetched
		/// by EFB) has the same type name and an equal ACB string, otherwise null. Null also comes
		/// back when ACB gives null for the input or when anything throws, since the catch swallows
		/// every exception.
		/// </summary>
		public ImGearPDFAnnotation BCB(ImGearPDFAnnotation annotation)
		{
			ImGearPDFAnnotation result = null;
			new ImGearPDFAtom(DVC.B(2117));
			try
			{
				string internalData = ACB(annotation);
				if (internalData != null)
				{
					string typeName = annotation.Type.String;
					int count = EAB(S);
					for (int i = 0; i < count; i++)
					{
						ImGearPDFAnnotation pageAnnotation = new ImGearPDFAnnotation(EFB(S, i));
						string pageTypeName = pageAnnotation.Type.String;
						if (pageTypeName == typeName)
						{
							// Same-type candidates are disposed by the using block whether or not
							// they match. The continue skips the disposal test further down, so
							// each candidate is disposed once.
							using (pageAnnotation)
							{
								string text = ACB(pageAnnotation);
								if (text != null)
								{
									if (text == internalData)
									{
										result = annotation;
										break;
									}
								}
								continue;
							}
						}
						// Other-type candidates are disposed here too, except those whose type
						// name equals this one string, which are left undisposed.
						if (DVC.B(1933) != pageTypeName)
						{
							pageAnnotation.Dispose();
						}
					}
				}
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Scans every group and mark in the ART page and returns the given annotation once a
		/// mark's KPC data gives an ACB string equal to the annotation's. Otherwise it returns
		/// null, including when the page has no groups. A mark counts only if its element kind fits
		/// the annotation's type name.
		/// </summary>
		public ImGearPDFAnnotation BCB(ImGearARTPageXML page, ImGearPDFAnnotation annotation)
		{
			ImGearPDFAnnotation result = null;
			string internalData = ACB(annotation);
			string typeString = annotation.Type.String;
			if (page.ARTGroup == null)
			{
				return result;
			}
			ImGearARTGroupXML[] groups = page.ARTGroup;
			for (int i = 0; i < groups.Length; i++)
			{
				ImGearARTMarkObjectXML[] objects = groups[i].Objects;
				if (objects != null)
				{
					foreach (ImGearARTMarkObjectXML markObject in objects)
					{
						KPC markData = null;
						switch (markObject.ItemElementName)
						{
						case ItemChoiceType.Ellipse:
							if (typeString == DVC.B(1855))
							{
								markData = (((ImGearARTEllipseXML)markObject.Item).Mark.InternalData as KPC);
							}
							break;
						case ItemChoiceType.Image:
							if (typeString == DVC.B(2007))
							{
								markData = (((ImGearARTImageXML)markObject.Item).Mark.InternalData as KPC);
							}
							break;
						case ItemChoiceType.Line:
							if (typeString == DVC.B(1868))
							{
								markData = (((ImGearARTLineXML)markObject.Item).Mark.InternalData as KPC);
							}
							break;
						case ItemChoiceType.Polygon:
							if (typeString == DVC.B(1894))
							{
								markData = (((ImGearARTPolygonXML)markObject.Item).Mark.InternalData as KPC);
							}
							break;
						case ItemChoiceType.Polyline:
							if (typeString == DVC.B(1877))
							{
								markData = (((ImGearARTPolylineXML)markObject.Item).Mark.InternalData as KPC);
							}
							break;
						case ItemChoiceType.Rectangle:
							if (typeString == DVC.B(1842))
							{
								markData = (((ImGearARTRectangleXML)markObject.Item).Mark.InternalData as KPC);
							}
							break;
						// RichText and Text marks both accept the same type name, so a text
						// annotation can match either kind.
						case ItemChoiceType.RichText:
							if (typeString == DVC.B(1909))
							{
								markData = (((ImGearARTRichTextXML)markObject.Item).Mark.InternalData as KPC);
							}
							break;
						case ItemChoiceType.Text:
							if (typeString == DVC.B(1909))
							{
								markData = (((ImGearARTTextXML)markObject.Item).Mark.InternalData as KPC);
							}
							break;
						}
						// Marks of a non-fitting kind, or without KPC data, leave markData null
						// and are skipped.
						if (markData == null || !(ACB(markData.A) == internalData))
						{
							continue;
						}
						result = annotation;
						break;
					}
				}
				// The inner break only leaves the mark loop, so this check stops the group loop as
				// well once a match is found.
				if (result != null)
				{
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Same kind-by-kind extraction as above, but with no type filter: it returns the mark's
		/// InternalData as KPC for the eight shape and text kinds. Any other kind, or data that is
		/// not a KPC, gives null.
		/// </summary>
		public KPC CCB(ImGearARTMarkObjectXML markObject)
		{
			KPC result = null;
			switch (markObject.ItemElementName)
			{
			case ItemChoiceType.Ellipse:
				result = (((ImGearARTEllipseXML)markObject.Item).Mark.InternalData as KPC);
				break;
			case ItemChoiceType.Image:
				result = (((ImGearARTImageXML)markObject.Item).Mark.InternalData as KPC);
				break;
			case ItemChoiceType.Line:
				result = (((ImGearARTLineXML)markObject.Item).Mark.InternalData as KPC);
				break;
			case ItemChoiceType.Polygon:
				result = (((ImGearARTPolygonXML)markObject.Item).Mark.InternalData as KPC);
				break;
			case ItemChoiceType.Polyline:
				result = (((ImGearARTPolylineXML)markObject.Item).Mark.InternalData as KPC);
				break;
			case ItemChoiceType.Rectangle:
				result = (((ImGearARTRectangleXML)markObject.Item).Mark.InternalData as KPC);
				break;
			case ItemChoiceType.RichText:
				result = (((ImGearARTRichTextXML)markObject.Item).Mark.InternalData as KPC);
				break;
			case ItemChoiceType.Text:
				result = (((ImGearARTTextXML)markObject.Item).Mark.InternalData as KPC);
				break;
			}
			return result;
		}

		/// <summary>
		/// Maps an ART rectangle into page space for four orientation codes, using the page height
		/// IAB.Top - IAB.Bottom. Example for code 1 with height h and a rect at X=10, Y=20, W=30,
		/// H=40: Left=fixed(10), Top=h-fixed(20), Right=fixed(40), Bottom=h-fixed(60). Codes 3, 6
		/// and 8 negate or swap axes, and any other code returns the newly constructed rectangle
		/// unchanged.
		/// </summary>
		private ImGearPDFFixedRect DCB(int orientation, ImGearARTXMLrect rect)
		{
			ImGearPDFFixedRect result = new ImGearPDFFixedRect();
			switch (orientation)
			{
			case 1:
				result.Left = ImGearPDF.IntToFixed(rect.X);
				result.Top = IAB.Top - IAB.Bottom - ImGearPDF.IntToFixed(rect.Y);
				result.Right = ImGearPDF.IntToFixed(rect.X + rect.Width);
				result.Bottom = IAB.Top - IAB.Bottom - ImGearPDF.IntToFixed(rect.Y + rect.Height);
				break;
			case 3:
				result.Left = -ImGearPDF.IntToFixed(rect.X + rect.Width);
				result.Top = -(IAB.Top - IAB.Bottom) + ImGearPDF.IntToFixed(rect.Y + rect.Height);
				result.Right = -ImGearPDF.IntToFixed(rect.X);
				result.Bottom = -(IAB.Top - IAB.Bottom) + ImGearPDF.IntToFixed(rect.Y);
				break;
			case 6:
				result.Left = -(IAB.Top - IAB.Bottom) + ImGearPDF.IntToFixed(rect.Y);
				result.Top = ImGearPDF.IntToFixed(rect.X + rect.Width);
				result.Right = -(IAB.Top - IAB.Bottom) + ImGearPDF.IntToFixed(rect.Y + rect.Height);
				result.Bottom = ImGearPDF.IntToFixed(rect.X);
				break;
			case 8:
				result.Left = IAB.Top - IAB.Bottom - ImGearPDF.IntToFixed(rect.Y + rect.Height);
				result.Top = -ImGearPDF.IntToFixed(rect.X);
				result.Right = IAB.Top - IAB.Bottom - ImGearPDF.IntToFixed(rect.Y);
				result.Bottom = -ImGearPDF.IntToFixed(rect.X + rect.Width);
				break;
			}
			return result;
		}

		/// <summary>
		/// Finds the first row whose column 0 equals colorKey and unpacks column 1 as bytes from
		/// high to low: 0x11223344 gives r=0x11, g=0x22, b=0x33, a=0x44. A null table or no
		/// matching row returns the default-constructed color.
		/// </summary>
		private ImGearVectorColor GCB(int[,] colorTable, int colorKey)
		{
			ImGearVectorColor result = new ImGearVectorColor();
			if (colorTable == null)
			{
				return result;
			}
			for (int i = 0; i < colorTable.GetLength(0); i++)
			{
				if (colorTable[i, 0] == colorKey)
				{
					result.m_r = (byte)(colorTable[i, 1] >> 24);
					result.m_g = (byte)(colorTable[i, 1] >> 16);
					result.m_b = (byte)(colorTable[i, 1] >> 8);
					result.m_a = (byte)colorTable[i, 1];
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Creates an annotation over rect through ECB and stores the action's dictionary in its
		/// object. It also stores a three-entry array of zeros under a second key, then passes the
		/// annotation to FCB with -2. Both entries are written only when the object is a
		/// dictionary.
		/// </summary>
		internal void HCB(ImGearPDFFixedRect rect, ImGearPDFAction action)
		{
			ImGearPDFAnnotation linkAnnotation = new ImGearPDFAnnotation(ECB(S, new ImGearPDFAtom(DVC.B(2122)).S, rect));
			ImGearPDFBasObj annotationObject = linkAnnotation.JHB();
			if (annotationObject is ImGearPDFBasDict)
			{
				(annotationObject as ImGearPDFBasDict).Put(new ImGearPDFAtom(DVC.B(2131)), action.GetDictionary());
				ImGearPDFBasArray border = new ImGearPDFBasArray(Z, false, 3u);
				for (int i = 0; i < 3; i++)
				{
					border.PutInt(i, false, 0);
				}
				(annotationObject as ImGearPDFBasDict).Put(new ImGearPDFAtom(DVC.B(2134)), border);
				// Put has already stored the array, so the local handle is disposed, just as the
				// underlying object is below.
				border.Dispose();
			}
			annotationObject.Dispose();
			if (linkAnnotation != null)
			{
				FCB(S, -2, linkAnnotation.S);
				linkAnnotation.Dispose();
			}
		}

		/// <summary>
		/// Turns a top-down box (x, y, width, height) into a page rectangle. It takes an
		/// orientation from FAB and the rotation, offsets the two corners from IAB, and transforms
		/// each corner through IPC.B with LAB.
		/// </summary>
		private ImGearPDFFixedRect ICB(int x, int y, int width, int height, int rotation)
		{
			UQC orientation = UPC.IPC.A(FAB, UPC.IPC.C(rotation, true));
			ImGearPDFFixedPoint firstPoint = new ImGearPDFFixedPoint();
			ImGearPDFFixedPoint secondPoint = new ImGearPDFFixedPoint();
			firstPoint.H = IAB.Left + ImGearPDF.IntToFixed(x);
			secondPoint.H = IAB.Left + ImGearPDF.IntToFixed(x + width);
			// For orientations UQC.B and UQC.D the vertical offset is measured down from IAB.Right
			// instead of IAB.Top.
			if (orientation == UQC.B || orientation == UQC.D)
			{
				firstPoint.V = IAB.Right - ImGearPDF.IntToFixed(y);
				secondPoint.V = IAB.Right - ImGearPDF.IntToFixed(y + height);
			}
			else
			{
				firstPoint.V = IAB.Top - ImGearPDF.IntToFixed(y);
				secondPoint.V = IAB.Top - ImGearPDF.IntToFixed(y + height);
			}
			firstPoint = UPC.IPC.B(firstPoint, orientation, LAB);
			secondPoint = UPC.IPC.B(secondPoint, orientation, LAB);
			// The transform can flip either axis, so min/max put the corners back in order: Left
			// <= Right and Bottom <= Top.
			return new ImGearPDFFixedRect
			{
				Left = Math.Min(firstPoint.H, secondPoint.H),
				Right = Math.Max(firstPoint.H, secondPoint.H),
				Top = Math.Max(firstPoint.V, secondPoint.V),
				Bottom = Math.Min(firstPoint.V, secondPoint.V)
			};
		}

		/// <summary>
		/// Builds an ART mark of the given type whose InternalData is the KPC that KPC.KB makes
		/// from the annotation. The mark is hidden only when both C and B on that data are true.
		/// </summary>
		private ImGearARTMarkXML JCB(ImGearPDFAnnotation annotation, int markType)
		{
			ImGearARTMarkXML mark = new ImGearARTMarkXML();
			KPC internalData = KPC.KB(markType, annotation, this);
			mark.InternalData = internalData;
			mark.Type = markType;
			mark.Visible = (!internalData.C || !internalData.B);
			return mark;
		}

		/// <summary>
		/// Writes the mark's visibility back to the annotation flags, the reverse of JCB: a hidden
		/// mark gets YQC.A | YQC.B, and a visible one gets YQC.C alone.
		/// </summary>
		private void KCB(ImGearARTMarkXML mark, ImGearPDFAnnotation annotation)
		{
			if (!mark.Visible)
			{
				annotation.DHB = (YQC.A | YQC.B);
			}
			else
			{
				annotation.DHB = YQC.C;
			}
		}

		/// <summary>
		/// Writes three strings into the annotation dictionary: the current OS user name, the given
		/// contents, and the local time formatted from year, month, day, hour, minute and second.
		/// Each string object is disposed after Put has stored it.
		/// </summary>
		private void LCB(ImGearPDFBasDict dict, string contents)
		{
			ImGearPDFBasString author = new ImGearPDFBasString(Z, false, Environment.UserName);
			dict.Put(new ImGearPDFAtom(DVC.B(2147)), author);
			author.Dispose();
			ImGearPDFBasString contentsString = new ImGearPDFBasString(Z, false, contents);
			dict.Put(new ImGearPDFAtom(DVC.B(2150)), contentsString);
			contentsString.Dispose();
			DateTime now = DateTime.Now;
			string dateText = string.Format(DVC.B(2159), now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
			ImGearPDFBasString modified = new ImGearPDFBasString(Z, false, dateText);
			dict.Put(new ImGearPDFAtom(DVC.B(2250)), modified);
			modified.Dispose();
		}

		/// <summary>
		/// Wraps content in a stream, sets two names on its dictionary, puts a one-name array into
		/// resources, and writes the bounding box. The stream is then stored in a new dictionary,
		/// which goes into annotationDict.
		/// </summary>
		private void MCB(ImGearPDFBasDict annotationDict, ImGearPDFFixedRect rect, byte[] content, ImGearPDFBasDict resources, ImGearPage page)
		{
			ImGearPDFBasDict appearance = new ImGearPDFBasDict(Z, false, 1u);
			ImGearPDFStream stream = new ImGearPDFStream(content);
			ImGearPDFBasObj appearanceStream = new ImGearPDFBasStream(Z, stream);
			ImGearPDFBasDict dict = (appearanceStream as ImGearPDFBasStream).Dict;
			dict.PutName(new ImGearPDFAtom(DVC.B(2253)), false, new ImGearPDFAtom(DVC.B(2268)));
			ImGearPDFBasArray procSet = new ImGearPDFBasArray(Z, false, 1u);
			procSet.PutName(0, false, new ImGearPDFAtom(DVC.B(2277)));
			resources.Put(new ImGearPDFAtom(DVC.B(2284)), procSet);
			dict.PutName(new ImGearPDFAtom(DVC.B(2299)), false, new ImGearPDFAtom(DVC.B(2308)));
			// The box array order is Left, Bottom, Right, Top, taken straight from rect.
			ImGearPDFBasArray bBox = new ImGearPDFBasArray(Z, false, 4u);
			bBox.PutFixed(0, false, rect.Left);
			bBox.PutFixed(1, false, rect.Bottom);
			bBox.PutFixed(2, false, rect.Right);
			bBox.PutFixed(3, false, rect.Top);
			dict.Put(new ImGearPDFAtom(DVC.B(2323)), bBox);
			dict.PutInt(new ImGearPDFAtom(DVC.B(2332)), false, 1);
			stream.Flush();
			ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix();
			// Only A and D are set to 1, giving a unit-scale matrix for the form.
			matrix.A = (matrix.D = ImGearPDF.DoubleToFixed(1.0));
			ImGearPDEForm form = new ImGearPDEForm(dict, resources, matrix);
			// With a page, the image QDB builds for rect is added to the form's content, and the
			// dictionary LN produces replaces the plain stream as the value stored below.
			if (page != null)
			{
				ImGearPDEImage image = QDB(page, rect);
				ImGearPDEContent formContent = form.GetContent();
				formContent.AddElement(int.MaxValue - 1, image);
				ImGearPDFBasDict contentDict = null;
				ImGearPDFBasDict contentResources = null;
				formContent.LN(Z, ref contentDict, ref contentResources);
				appearanceStream = contentDict;
				form = new ImGearPDEForm(contentDict, contentResources, matrix);
			}
			appearance.Put(new ImGearPDFAtom(DVC.B(2349)), appearanceStream);
			annotationDict.Put(new ImGearPDFAtom(DVC.B(2352)), appearance);
		}

		/// <summary>
		/// Returns a fixed string for orientation codes 1, 3, 6 and 8 and an empty string for any
		/// other code.
		/// </summary>
		private string NCB(int orientation)
		{
			switch (orientation)
			{
			case 1:
				return DVC.B(2357);
			case 8:
				return DVC.B(2388);
			case 3:
				return DVC.B(2421);
			case 6:
				return DVC.B(2456);
			default:
				return "";
			}
		}

		/// <summary>
		/// Opacity of 255 or more leaves both content and resources untouched. Below that, alpha =
		/// opacity / 255 (128 gives about 0.502) is written twice into a graphics-state dictionary,
		/// which is registered in resources, and a reference snippet is appended to content.
		/// </summary>
		private void OCB(ref string content, int opacity, ImGearPDFBasDict resources)
		{
			if (opacity < 255)
			{
				double alpha = (double)opacity / 255.0;
				ImGearPDFBasDict graphicsState = new ImGearPDFBasDict(Z, false, 1u);
				graphicsState.PutName(new ImGearPDFAtom(DVC.B(2299)), false, new ImGearPDFAtom(DVC.B(2489)));
				graphicsState.PutFixed(new ImGearPDFAtom(DVC.B(2508)), false, ImGearPDF.DoubleToFixed(alpha));
				graphicsState.PutFixed(new ImGearPDFAtom(DVC.B(2513)), false, ImGearPDF.DoubleToFixed(alpha));
				graphicsState.PutBool(new ImGearPDFAtom(DVC.B(2518)), false, false);
				ImGearPDFBasDict extGState = new ImGearPDFBasDict(Z, false, 1u);
				extGState.Put(new ImGearPDFAtom(DVC.B(2525)), graphicsState);
				resources.Put(new ImGearPDFAtom(DVC.B(2489)), extGState);
				extGState.Dispose();
				content += DVC.B(2530);
			}
		}

		/// <summary>
		/// A null color appends nothing. Equal red, green and blue use the one-value format;
		/// otherwise three values are written, each channel divided by 255 (so 128 becomes about
		/// 0.502). The invariant culture keeps '.' as the decimal separator.
		/// </summary>
		private void PCB(ref string content, ImGearARTXMLrgb color)
		{
			if (color != null)
			{
				if (color.Red == color.Green && color.Green == color.Blue)
				{
					content += string.Format(CultureInfo.InvariantCulture, DVC.B(2545), (double)color.Red / 255.0);
				}
				else
				{
					content += string.Format(CultureInfo.InvariantCulture, DVC.B(2562), (double)color.Red / 255.0, (double)color.Green / 255.0, (double)color.Blue / 255.0);
				}
			}
		}

		private void QCB(ref string content, ImGearARTXMLline line)
		{
			// A null line is replaced by one with an empty color and width 0, so the color branch
			// below still runs.
			if (line == null)
			{
				line = new ImGearARTXMLline();
				line.Color = new ImGearARTXMLrgb();
				line.Width = 0;
			}
			// A line whose Color is null gets only these two fixed snippets; width and dash
			// settings are skipped.
			if (line.Color == null)
			{
				content += string.Format(DVC.B(2605));
				content += string.Format(DVC.B(2614));
			}
			else
			{
				if (line.Color.Red == line.Color.Green && line.Color.Green == line.Color.Blue)
				{
					content += string.Format(CultureInfo.InvariantCulture, DVC.B(2623), (double)line.Color.Red / 255.0);
				}
				else
				{
					content += string.Format(CultureInfo.InvariantCulture, DVC.B(2640), (double)line.Color.Red / 255.0, (double)line.Color.Green / 255.0, (double)line.Color.Blue / 255.0);
				}
				// Width 1 writes nothing. Any other integer width is formatted without a culture
				// argument.
				if (line.Width != 1)
				{
					content += string.Format(DVC.B(2683), line.Width);
				}
				// Dash lengths come from EEB for the line style and are cut to integers, then
				// written between an opening and a closing snippet. Null or empty arrays write
				// nothing.
				float[] dashes = EEB(line.Style);
				if (dashes != null && dashes.Length != 0)
				{
					content += string.Format(DVC.B(2700));
					for (int i = 0; i < dashes.Length; i++)
					{
						int dash = (int)dashes[i];
						content += string.Format(DVC.B(2703), dash);
					}
					content += string.Format(DVC.B(2716));
				}
			}
		}

		/// <summary>
		/// Insets the rectangle by half the line width on every side. For Left=0, Bottom=0,
		/// Right=100, Top=50 and width 2 it writes 1, 1, 98, 48 as x, y, width, height. It then
		/// appends one of four endings, chosen by whether the shape is filled and whether the width
		/// is zero.
		/// </summary>
		private void RCB(ref string content, double lineWidth, ImGearPDFFixedRect rect, bool filled)
		{
			content += string.Format(CultureInfo.InvariantCulture, DVC.B(2729), ImGearPDF.FixedToDouble(rect.Left) + lineWidth / 2.0, ImGearPDF.FixedToDouble(rect.Bottom) + lineWidth / 2.0, ImGearPDF.FixedToDouble(rect.Right - rect.Left) - lineWidth, ImGearPDF.FixedToDouble(rect.Top - rect.Bottom) - lineWidth);
			if (filled)
			{
				if (lineWidth == 0.0)
				{
					content += string.Format(DVC.B(2784));
				}
				else
				{
					content += string.Format(DVC.B(2789));
				}
			}
			else if (lineWidth == 0.0)
			{
				content += string.Format(DVC.B(2794));
			}
			else
			{
				content += string.Format(DVC.B(2799));
			}
		}

		/// <summary>
		/// Approximates an ellipse inside rect with four cubic curves, starting at top center and
		/// passing the right, bottom and left midpoints. Control points sit kappa = 4/3*(sqrt 2 -
		/// 1), about 0.5523, of each half-axis away from those points.
		/// </summary>
		private void SCB(ref string content, double lineWidth, ImGearPDFFixedRect rect, bool filled)
		{
			double startX = 0.0;
			double startY = 0.0;
			double x1 = 0.0;
			double y1 = 0.0;
			double x2 = 0.0;
			double y2 = 0.0;
			double x3 = 0.0;
			double y3 = 0.0;
			// The center is found in fixed-point integers, so odd spans are cut by integer
			// division before conversion.
			int centerX = (rect.Right - rect.Left) / 2 + rect.Left;
			int centerY = (rect.Top - rect.Bottom) / 2 + rect.Bottom;
			double kappa = (Math.Sqrt(2.0) - 1.0) * 4.0 / 3.0;
			// Halving here means every inset below is half the stroke width. A zero width is still
			// zero, so the ending chosen later matches RCB's.
			lineWidth /= 2.0;
			startX = ImGearPDF.FixedToDouble(centerX);
			startY = ImGearPDF.FixedToDouble(rect.Top) - lineWidth;
			content += string.Format(CultureInfo.InvariantCulture, DVC.B(2804), startX, startY);
			x1 = ImGearPDF.FixedToDouble(rect.Right - centerX) * kappa + ImGearPDF.FixedToDouble(centerX);
			y1 = ImGearPDF.FixedToDouble(rect.Top) - lineWidth;
			x2 = ImGearPDF.FixedToDouble(rect.Right) - lineWidth;
			y2 = ImGearPDF.FixedToDouble(rect.Top - centerY) * kappa + ImGearPDF.FixedToDouble(centerY);
			x3 = ImGearPDF.FixedToDouble(rect.Right) - lineWidth;
			y3 = ImGearPDF.FixedToDouble(centerY);
			content += string.Format(CultureInfo.InvariantCulture, DVC.B(2833), x1, y1, x2, y2, x3, y3);
			x1 = ImGearPDF.FixedToDouble(rect.Right) - lineWidth;
			y1 = ImGearPDF.FixedToDouble(centerY) - ImGearPDF.FixedToDouble(centerY - rect.Bottom) * kappa;
			x2 = ImGearPDF.FixedToDouble(rect.Right - centerX) * kappa + ImGearPDF.FixedToDouble(centerX);
			y2 = ImGearPDF.FixedToDouble(rect.Bottom) + lineWidth;
			x3 = ImGearPDF.FixedToDouble(centerX);
			y3 = ImGearPDF.FixedToDouble(rect.Bottom) + lineWidth;
			content += string.Format(CultureInfo.InvariantCulture, DVC.B(2833), x1, y1, x2, y2, x3, y3);
			x1 = ImGearPDF.FixedToDouble(centerX) - ImGearPDF.FixedToDouble(centerX - rect.Left) * kappa;
			y1 = ImGearPDF.FixedToDouble(rect.Bottom) + lineWidth;
			x2 = ImGearPDF.FixedToDouble(rect.Left) + lineWidth;
			y2 = ImGearPDF.FixedToDouble(centerY) - ImGearPDF.FixedToDouble(centerY - rect.Bottom) * kappa;
			x3 = ImGearPDF.FixedToDouble(rect.Left) + lineWidth;
			y3 = ImGearPDF.FixedToDouble(centerY);
			content += string.Format(CultureInfo.InvariantCulture, DVC.B(2833), x1, y1, x2, y2, x3, y3);
			x1 = ImGearPDF.FixedToDouble(rect.Left) + lineWidth;
			y1 = ImGearPDF.FixedToDouble(rect.Top - centerY) * kappa + ImGearPDF.FixedToDouble(centerY);
			x2 = ImGearPDF.FixedToDouble(centerX) - ImGearPDF.FixedToDouble(centerX - rect.Left) * kappa;
			y2 = ImGearPDF.FixedToDouble(rect.Top) - lineWidth;
			x3 = ImGearPDF.FixedToDouble(centerX);
			y3 = ImGearPDF.FixedToDouble(rect.Top) - lineWidth;
			content += string.Format(CultureInfo.InvariantCulture, DVC.B(2833), x1, y1, x2, y2, x3, y3);
			content += string.Format(DVC.B(2910));
			if (filled)
			{
				if (lineWidth == 0.0)
				{
					content += string.Format(DVC.B(2784));
				}
				else
				{
					content += string.Format(DVC.B(2789));
				}
			}
			else if (lineWidth == 0.0)
			{
				content += string.Format(DVC.B(2794));
			}
			else
			{
				content += string.Format(DVC.B(2799));
			}
		}

		/// <summary>
		/// Needs at least two points and writes nothing otherwise. Each point is mapped as
		/// (IAB.Left + X, IAB.Top - Y). The method passes each end segment to UCB, writes a path
		/// from the first point through the middle points to the last, and appends the ending RCB
		/// uses for an unfilled stroke of nonzero width. It then calls VCB once for each end with
		/// that end's neighbor and head.
		/// </summary>
		private void TCB(ref string content, ImGearARTXMLpoint[] points, double lineWidth, ImGearPDFFixedRect rect, ImGearARTXMLhead startHead, ImGearARTXMLhead endHead)
		{
			if (points != null && points.Length >= 2)
			{
				ImGearDoublePoint start = new ImGearDoublePoint(ImGearPDF.FixedToDouble(IAB.Left) + (double)points[0].X, ImGearPDF.FixedToDouble(IAB.Top) - (double)points[0].Y);
				ImGearDoublePoint next = new ImGearDoublePoint(ImGearPDF.FixedToDouble(IAB.Left) + (double)points[1].X, ImGearPDF.FixedToDouble(IAB.Top) - (double)points[1].Y);
				UCB(start, next, lineWidth, startHead);
				ImGearDoublePoint end = new ImGearDoublePoint(ImGearPDF.FixedToDouble(IAB.Left) + (double)points[points.Length - 1].X, ImGearPDF.FixedToDouble(IAB.Top) - (double)points[points.Length - 1].Y);
				ImGearDoublePoint previous = new ImGearDoublePoint(ImGearPDF.FixedToDouble(IAB.Left) + (double)points[points.Length - 2].X, ImGearPDF.FixedToDouble(IAB.Top) - (double)points[points.Length - 2].Y);
				UCB(end, previous, lineWidth, endHead);
				content += string.Format(CultureInfo.InvariantCulture, DVC.B(2804), start.X, start.Y);
				for (int i = 1; i < points.Length - 1; i++)
				{
					content += string.Format(CultureInfo.InvariantCulture, DVC.B(2915), ImGearPDF.FixedToDouble(IAB.Left) + (double)points[i].X, ImGearPDF.FixedToDouble(IAB.Top) - (double)points[i].Y);
				}
				content += string.Format(CultureInfo.InvariantCulture, DVC.B(2915), end.X, end.Y);
				content += string.Format(DVC.B(2799));
				VCB(ref content, start, next, lineWidth, rect, startHead);
				VCB(ref content, end, previous, lineWidth, rect, endHead);
			}
		}

		/// <summary>
		/// With a head, computes offset = lineWidth / sin(angle) / 2 and moves first toward second,
		/// and second toward first, by that distance along the segment. Width 2 at 30 degrees gives
		/// 2 / 0.5 / 2 = 2 units. A zero-length segment is left as is, which avoids dividing by
		/// zero.
		/// </summary>
		private void UCB(ImGearDoublePoint first, ImGearDoublePoint second, double lineWidth, ImGearARTXMLhead head)
		{
			if (head != null)
			{
				double angle = 3.1415926535 * (double)head.Angle / 180.0;
				double dx = second.X - first.X;
				double dy = second.Y - first.Y;
				double length = Math.Sqrt(Math.Pow(dx, 2.0) + Math.Pow(dy, 2.0));
				double offset = lineWidth / Math.Sin(angle) / 2.0;
				if (length > 0.0)
				{
					first.X += offset * dx / length;
					first.Y += offset * dy / length;
					second.X -= offset * dx / length;
					second.Y -= offset * dy / length;
				}
			}
		}
	}
}
