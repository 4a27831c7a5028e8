using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections;
using ImageGear.ART.XML;
using ImageGear.Core;
using ImageGear.Formats.PDF;
using ImageGear.Formats.PDF.Forms;
using System;

namespace ImageGear.Formats.PDF
{
	internal partial class Annotation : ImGearPDFObject
	{
		private const int FlattenOnSaveFlag = 4;

		/// <summary>
		/// Reads the two end points of a line annotation from its "L" array, relative to the
		/// annotation rectangle. X is measured from the left edge and Y downward from the top edge.
		/// For example, Left 100, Top 500 and L = [110 480 ...] gives the point (10, 20). The "L"
		/// entry must exist and hold four numbers, because the cast and the Get calls are not
		/// guarded.
		/// </summary>
		private ImGearARTXMLpoint[] LineGetPoints(ImGearPDFBasDict dict, ImGearPDFFixedRect annrect)
		{
			ImGearARTXMLpoint[] pts = new ImGearARTXMLpoint[2];

			ImGearPDFBasObj obj = dict.Get(new ImGearPDFAtom("L"));
			ImGearPDFBasArray arr = (ImGearPDFBasArray) obj;
			
			pts[0] = new ImGearARTXMLpoint();
			pts[0].X = ImGearPDF.FixedRoundToInt(ToFixed(arr.Get(0)) - annrect.Left);
			// Y is flipped because PDF space grows upward while the markup model grows downward.
			pts[0].Y = ImGearPDF.FixedRoundToInt(annrect.Top - ToFixed(arr.Get(1)));
			pts[1] = new ImGearARTXMLpoint();
			pts[1].X = ImGearPDF.FixedRoundToInt(ToFixed(arr.Get(2)) - annrect.Left);
			pts[1].Y = ImGearPDF.FixedRoundToInt(annrect.Top - ToFixed(arr.Get(3)));
			obj.Dispose();

			return pts;
		}

		/// <summary>
		/// Writes the two line points back into "L" in unrotated page space. A null points array
		/// leaves the dictionary unchanged, and otherwise at least two points are required.
		/// </summary>
		private void LineSetPoints(ImGearPDFBasDict dict, ImGearARTXMLpoint[] points, int rotate)
		{
			if (points == null)
				return;

			// The angle still to undo is the page rotation less the rotation implied by the markup
			// orientation. GetRotation is called with fAdd90 set to true.
			RotationAngle a = RotationDef.Subtract(PageRotation, RotationDef.GetRotation(rotate, true));

			ImGearPDFFixedPoint p1 = new ImGearPDFFixedPoint();
			ImGearPDFFixedPoint p2 = new ImGearPDFFixedPoint();

			p1.H = RectNormalZone.Left + ImGearPDF.IntToFixed(points[0].X);
			p2.H = RectNormalZone.Left + ImGearPDF.IntToFixed(points[1].X);
			// At 90 or 270 degrees the zone's width and height trade places, so Y is measured from
			// the right edge instead of the top.
			if (a == RotationAngle.Angle90 || a == RotationAngle.Angle270)
			{
				p1.V = RectNormalZone.Right - ImGearPDF.IntToFixed(points[0].Y);
				p2.V = RectNormalZone.Right - ImGearPDF.IntToFixed(points[1].Y);
			}
			else
			{
				p1.V = RectNormalZone.Top - ImGearPDF.IntToFixed(points[0].Y);
				p2.V = RectNormalZone.Top - ImGearPDF.IntToFixed(points[1].Y);
			}

			// Rotate into zero-angle page space, using RectBefore to shift the result back into
			// positive coordinates.
			p1 = RotationDef.TransformPointToZero(p1, a, RectBefore);
			p2 = RotationDef.TransformPointToZero(p2, a, RectBefore);

			ImGearPDFBasArray arr = new ImGearPDFBasArray(DocPointer, false, 4);
			arr.PutFixed(0, false, p1.H);
			arr.PutFixed(1, false, p1.V);
			arr.PutFixed(2, false, p2.H);
			arr.PutFixed(3, false, p2.V);
			
			dict.Put(new ImGearPDFAtom("L"), arr);
			arr.Dispose();
		}

		/// <summary>
		/// Stores all points as one flat list in "InkList", [x0 y0 x1 y1 ...], using the same
		/// rotation rules as LineSetPoints. An empty points array writes an empty InkList.
		/// </summary>
		private void InkSetInkListArray(ImGearPDFBasDict dict, ImGearARTXMLpoint[] points, int rotate)
		{
			if (points == null)
				return;

			RotationAngle a = RotationDef.Subtract(PageRotation, RotationDef.GetRotation(rotate, true));

			// Two entries per point, so the array length is twice the point count.
			ImGearPDFBasArray arr = new ImGearPDFBasArray(DocPointer, false, (uint) points.Length * 2);
			for (int i = 0; i < points.Length; i++)
			{
				ImGearPDFFixedPoint p = new ImGearPDFFixedPoint();
				p.H = RectNormalZone.Left + ImGearPDF.IntToFixed(points[i].X);
				if (a == RotationAngle.Angle90 || a == RotationAngle.Angle270)
					p.V = RectNormalZone.Right - ImGearPDF.IntToFixed(points[i].Y);
				else
					p.V = RectNormalZone.Top - ImGearPDF.IntToFixed(points[i].Y);
				p = RotationDef.TransformPointToZero(p, a, RectBefore);
				arr.PutFixed(i * 2, false, p.H);
				arr.PutFixed(i * 2 + 1, false, p.V);
			}
			dict.Put(new ImGearPDFAtom("InkList"), arr);
			arr.Dispose();
		}

		/// <summary>
		/// Reverse of InkSetInkListArray. An odd trailing coordinate is dropped by the integer
		/// division. Every entry is cast straight to ImGearPDFBasFixed, so a non-fixed number in
		/// the array throws here.
		/// </summary>
		private ImGearARTXMLpoint[] InkGetInkListArray(ImGearPDFBasDict dict, ImGearPDFFixedRect annrect)
		{
			ImGearPDFBasObj obj = dict.Get(new ImGearPDFAtom("InkList"));
			ImGearPDFBasArray arr = (ImGearPDFBasArray) obj;

			ImGearARTXMLpoint[] pts = new ImGearARTXMLpoint[arr.Length / 2];
			for (uint i = 0; i < pts.Length; i++)
			{
				pts[i] = new ImGearARTXMLpoint();
				pts[i].X = ImGearPDF.FixedRoundToInt(((ImGearPDFBasFixed) arr.Get(i * 2)).Value - annrect.Left);
				pts[i].Y = ImGearPDF.FixedRoundToInt(annrect.Top - ((ImGearPDFBasFixed) arr.Get(i * 2 + 1)).Value);
			}
			obj.Dispose();

			return pts;
		}

		/// <summary>
		/// Builds the arrow head for end `index` (0 or 1) of the "LE" array. The head length is
		/// nine times distx. When "LE" is absent, or the name is not recognised, Type keeps its
		/// default value.
		/// </summary>
		private ImGearARTXMLhead MarkupGetTipType(ImGearPDFBasDict dict, uint index, int distx)
		{
			ImGearARTXMLhead tip = new ImGearARTXMLhead();
			tip.Angle = DefaultTipAngle;
			tip.Length = distx * 9;

			if (dict.Known(new ImGearPDFAtom("LE")))
			{
				ImGearPDFBasObj obj = dict.Get(new ImGearPDFAtom("LE"));
				string ename = ((ImGearPDFBasName) ((ImGearPDFBasArray) obj).Get(index)).Value.String;

				if (ename == StringTable.Get(2953))
					tip.Type = 0;
				else if (ename == StringTable.Get(2972))
					tip.Type = 1;
				else if (ename == StringTable.Get(2944))
					tip.Type = 4;
				else if (ename == StringTable.Get(1842))
					tip.Type = 5;
				else if (ename == StringTable.Get(3389))
					tip.Type = 6;
				else if (ename == StringTable.Get(1855))
					tip.Type = 7;
				else if (ename == StringTable.Get(3404))
					tip.Type = 8;

				obj.Dispose();
			}

			return tip;
		}

		/// <summary>
		/// Maps a head type to an ending name. Types 2 and 3 share the names of 1 and 0, so they do
		/// not round-trip through MarkupGetTipType. Null and type 4 use the same name as the
		/// default case.
		/// </summary>
		private ImGearPDFAtom MarkupSetTipType(ImGearARTXMLhead head)
		{
			if (head == null)
				return new ImGearPDFAtom(StringTable.Get(2944));
			switch (head.Type)
			{
			case 0: 
				return new ImGearPDFAtom(StringTable.Get(2953));
			case 1: 
				return new ImGearPDFAtom(StringTable.Get(2972));
			case 2: 
				return new ImGearPDFAtom(StringTable.Get(2972));
			case 3: 
				return new ImGearPDFAtom(StringTable.Get(2953));
			case 5: 
				return new ImGearPDFAtom(StringTable.Get(1842));
			case 6: 
				return new ImGearPDFAtom(StringTable.Get(3389));
			case 7: 
				return new ImGearPDFAtom(StringTable.Get(1855));
			case 8: 
				return new ImGearPDFAtom(StringTable.Get(3404));
			default:
				return new ImGearPDFAtom(StringTable.Get(2944));
			}
		}

		private void MarkupSetTips(ImGearPDFBasDict dict, ImGearARTXMLhead head1, ImGearARTXMLhead head2)
		{
			ImGearPDFAtom atom1 = MarkupSetTipType(head1);
			ImGearPDFAtom atom2 = MarkupSetTipType(head2);

			// "LE" is written only when at least one end differs from the type-4 name. When both
			// match it, an existing "LE" entry is left untouched and not removed.
			if (atom1.String != StringTable.Get(2944) || atom2.String != StringTable.Get(2944))
			{
				ImGearPDFBasArray arr = new ImGearPDFBasArray(DocPointer, false, 2);
				arr.PutName(0, false, atom1);
				arr.PutName(1, false, atom2);
				dict.Put(new ImGearPDFAtom("LE"), arr);
				arr.Dispose();
			}
		}

		/// <summary>
		/// Splits the rich-text caption into runs that share formatting. Each start tag pushes a
		/// copy of the current style onto temp, and each matching end tag pops it. Runs of text are
		/// then merged with the previous run when IsEqual holds.
		/// </summary>
		private ArrayList GetCaptionInfo(ImGearPDFBasDict dict)
		{
			ArrayList info = new ArrayList();

			if (dict.Known(new ImGearPDFAtom(StringTable.Get(3415))))
			{
				ImGearPDFBasString rc = (ImGearPDFBasString) dict.Get(new ImGearPDFAtom(StringTable.Get(3415)));

				XmlNamespaceManager name = new XmlNamespaceManager(new NameTable());
				XmlParserContext context = new XmlParserContext(null, name, null, XmlSpace.None, Encoding.ASCII);
				XmlTextReader reader = new XmlTextReader(rc.Value, XmlNodeType.Element, context);
				// Turns off external resolution so the reader never fetches entities or DTDs that
				// the caption refers to.
				reader.XmlResolver = null;
				ArrayList temp = new ArrayList();

				CaptionInfo prevOne = null;
				while (reader.Read())
				{
					if (reader.IsStartElement())
					{
						switch (reader.Name)
						{
						case "body": 
                        {
							CaptionInfo newInfo = new CaptionInfo(GetContents(dict));
                            newInfo.SetFontName(reader.GetAttribute("face"));
							int index = temp.Add(newInfo);
							prevOne = newInfo;
							break;
                        }
						case "font": 
                        {
							// Duplicates the style on top of the stack. This throws if a "font",
							// "b", "i" or "span" element appears before "body" has pushed
							// anything.
							CaptionInfo newInfo = ((CaptionInfo)temp[temp.Count - 1]).Duplicate();
							newInfo.SetFontName(reader.GetAttribute("face"));
							int index = temp.Add(newInfo);
							prevOne = newInfo;
							break;
                        }
						case "b": 
						{
							CaptionInfo newInfo = ((CaptionInfo)temp[temp.Count - 1]).Duplicate();
							// Style is increased by one for "b" and by two for "i". Combined with
							// the cast to System.Drawing.FontStyle in RichEditInfo, 1 reads as Bold
							// and 2 as Italic.
							newInfo.Font.Style++;
							int index = temp.Add(newInfo);
							prevOne = newInfo;
							break;
						}
						case "i":
						{
							CaptionInfo newInfo = ((CaptionInfo)temp[temp.Count - 1]).Duplicate();
							newInfo.Font.Style += 2;
							temp.Add(newInfo);
							prevOne = newInfo;
							break;
						}
						case "span": 
						{
							CaptionInfo newInfo = ((CaptionInfo)temp[temp.Count - 1]).Duplicate();
							newInfo.SetFontName(reader.GetAttribute("face"));
							int index = temp.Add(newInfo);
							prevOne = newInfo;
							break;
						}
						}
					}
					else if (reader.HasValue)
					{
						if (temp.Count > 0)
						{
							CaptionInfo cptInfo = (CaptionInfo) temp[temp.Count - 1];
							cptInfo.Value = reader.Value;
							// Adjacent text with equal formatting is appended to the previous run,
							// so the output holds no two consecutive equal runs.
							if (info.Count > 0)
							{
								CaptionInfo prevCptInfo = (CaptionInfo) info[info.Count - 1];
								if (prevCptInfo.IsEqual(cptInfo))
								{
									prevCptInfo.Value += cptInfo.Value;
									continue;
								}
							}
							int index = info.Add(cptInfo);
						}
					}
					else
					{
						switch (reader.Name)
						{
						case "body": 
						case "font": 
						case "b": 
						case "i": 
						case "span": 
							temp.RemoveAt(temp.Count - 1);
							break;
						}
					}
				}
				reader.Close();

				// A caption that has markup but no text still yields one run carrying the last
				// style seen.
				if (info.Count == 0 && prevOne != null)
					info.Add(prevOne);
			}
			else
			{
				// When the rich-text entry is missing, the caption becomes a single default run
				// built from the plain contents.
				CaptionInfo newInfo = new CaptionInfo(GetContents(dict));
				info.Add(newInfo);
			}

			return info;
		}

		/// <summary>
		/// Converting to ASCII replaces any character outside 0..127 with the encoder's fallback
		/// character, so accented text is not kept.
		/// </summary>
		private string SetCaptionRTFValue(string value)
		{
			Encoding encAnsi = Encoding.ASCII;
			Encoding encUnicode = Encoding.Unicode;
			byte[] ba = encUnicode.GetBytes(value);
			byte[] nb = Encoding.Convert(encUnicode, encAnsi, ba);
			string dstValue = encAnsi.GetString(nb);
			return dstValue;
		}

		/// <summary>
		/// Rebuilds the rich-text entry as one span per run and returns the plain text of the
		/// caption at the same time. A run ending in the line-break marker closes the paragraph and
		/// opens a new one.
		/// </summary>
		private string SetCaptionInfo(ImGearPDFBasDict dict, ArrayList info)
		{
			string value = "";
			string rc = StringTable.Get(3458);
			rc += StringTable.Get(3501);
			rc += StringTable.Get(3514);
			rc += StringTable.Get(3589);
			rc += StringTable.Get(3694);
			rc += StringTable.Get(3757);
			rc += StringTable.Get(3792);
			foreach (CaptionInfo tmpInfo in info)
			{
				rc += "<span ";
				rc += tmpInfo.GetAttributes();
				rc += ">";

				string str = tmpInfo.Value.Replace(StringTable.Get(3851), StringTable.Get(3856));
				str = SetCaptionRTFValue(str);
				rc += str.Replace(StringTable.Get(3856), StringTable.Get(3859));

				// The plain value uses '\r' as the line separator.
				value += str.Replace('\n', '\r');

				rc += "</span>";
				if (tmpInfo.Value.EndsWith(StringTable.Get(3856)))
				{
					rc += "</p><p>";
				}
			}
			rc += "</p>";
			rc += "</body>";

			ImGearPDFBasString bsRC = new ImGearPDFBasString(DocPointer, false, rc);
			dict.Put(new ImGearPDFAtom(StringTable.Get(3415)), bsRC);
			bsRC.Dispose();

			return value;
		}

		/// <summary>
		/// Applies each run's formatting to a RichTextBox and returns it as RTF. pos moves forward
		/// only by the current selection, so the runs must appear in the caption in the same order
		/// as the list.
		/// </summary>
		private string RichEditInfo(string caption, ArrayList info)
		{
			RichTextBox reCaption = new RichTextBox();
			reCaption.Text = caption;
			
			int pos = 0;
			foreach (CaptionInfo cpt in info)
			{
				// Look for the value
				int next = reCaption.Find(cpt.Value, pos, RichTextBoxFinds.None);

				reCaption.SelectionAlignment = cpt.Alignment;
				// A non-zero offset marks super- or subscript, and the size is then normalised.
				if (cpt.Offset != 0)
					cpt.Font.Size = NormFontSizeFromPS(cpt.Font.Size);				

				reCaption.SelectionCharOffset = cpt.Offset;
				System.Drawing.FontStyle fontstyle = (System.Drawing.FontStyle) cpt.Font.Style;
				reCaption.SelectionFont = new System.Drawing.Font(cpt.Font.Name, cpt.Font.Size, fontstyle);
				reCaption.SelectionColor = System.Drawing.Color.FromArgb(cpt.Color.Red, cpt.Color.Green, cpt.Color.Blue);

				pos += reCaption.SelectedText.Length;
			}
			return reCaption.Rtf;
		}

		/// <summary>
		/// Walks the RTF one character at a time and starts a new run whenever the formatting
		/// changes. A newline always stays in the current run. Empty RTF gives an empty list.
		/// </summary>
		private ArrayList RichEditList(string rtfText)
		{
			ArrayList list = new ArrayList();
			RichTextBox reCaption = new RichTextBox();
			reCaption.Rtf = rtfText;

			CaptionInfo cptInfo = null;
			int i = 0;
			while (i < reCaption.Text.Length)
			{
				// The caret is placed after character i, so the selection properties read are
				// those of that character.
				reCaption.Select(i + 1, 0);
				if (cptInfo != null)
				{
					if ((reCaption.Text[i] == '\n') || cptInfo.IsEqual(reCaption.SelectionFont, reCaption.SelectionColor, reCaption.SelectionAlignment, reCaption.SelectionCharOffset))
						cptInfo.Value += reCaption.Text[i];
					else
					{
						int index = list.Add(cptInfo);
						cptInfo = new CaptionInfo(reCaption.Text[i].ToString(), reCaption.SelectionFont, reCaption.SelectionColor, reCaption.SelectionAlignment, reCaption.SelectionCharOffset);
					}
				}
				else
					cptInfo = new CaptionInfo(reCaption.Text[i].ToString(), reCaption.SelectionFont, reCaption.SelectionColor, reCaption.SelectionAlignment, reCaption.SelectionCharOffset);

				i++;
			}
			if (cptInfo != null)
			{
				int index = list.Add(cptInfo);
			}

			return list;
		}

		/// <summary>
		/// Retrieves the reference to the annotation by the index.
		/// </summary>
		/// <param name="index">Index of the annotation</param>
		/// <returns>
		/// Annotation which corresponds to the specified index. 
		/// If the annotation is a form widget, an instance of 
		/// WidgetAnnotation will be returned.</returns>
		public ImGearPDFAnnotation GetAnnotation(int index)
		{
			ImGearPDFAnnotation ann = null;

			try
			{
				ann = new ImGearPDFAnnotation(Router_GetAnnotation(this.m_ptr, index));
				ImGearPDFBasName subType = ann.Type;

				// For widgets, the form field that owns this widget is looked up, and the matching
				// WidgetAnnotation from that field is returned in its place. If no match is found,
				// the plain annotation is returned.
				if (subType.String == "Widget")
				{
					// Check if this is a widget.
					IntPtr field = WidgetAnnotation.Router_Widget_GetField(ann.m_ptr);
					if (m_Document.Document != null)
					{
						ImageGear.Formats.PDF.Forms.Form form = m_Document.Document.Form;
						if (form != null)
						{
							// Find form field by ptr
							Field parentField = null;
							foreach (Field tmpField in form.Fields)
							{
								if (tmpField.m_ptr == field)
								{
									parentField = tmpField;
									break;
								}						
							}

							if (parentField != null)
							{
								// Get field widget
								foreach (WidgetAnnotation tmpWidget in parentField.Widgets)
								{
									if (tmpWidget.m_ptr == ann.m_ptr)
									{
										ann = tmpWidget;
										break;
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				PdfException(ex);
			}
			return ann;
		}

		/// <summary>
		/// Deletes the specified annotation from the page.
		/// </summary>
		/// <param name="index">Index of the annotation to delete</param>
		public void DeleteAnnotation(int index)
		{
			try
			{
				Router_DeleteAnnotation(this.m_ptr, index);
			}
			catch(Exception ex)
			{
				PdfException(ex);
			}
		}

		/// <summary>
		/// Flattens form fields on the current page.
		/// </summary>
		/// <remarks>
		/// <para>Flattening removes the interactivity aspect of a form field 
		/// but preserves its visual image. Interactivity makes a form field 
		/// respond to user mouse-clicks or key-strokes.</para>
		/// <para>NOTE: Flattening is commonly performed on a form field after 
		/// it has already been filled. In this case the field's value will be 
		/// preserved in its visual image.</para></remarks>
		public void FlattenFields()
		{
			try
			{
				Router_FlattenFields(this.m_ptr);
			}
			catch (Exception ex)
			{
				PdfException(ex);
			}
		}

		/// <summary>
		/// Draws an image object rendering it within the specified rectangle.
		/// </summary>
		/// <param name="flags">Flags used for smoothing.</param>
		/// <param name="interpolate">Boolean value determining if the image's pixel data should be interpolated</param>
		/// <param name="destRect">Rectangle on the page which will be rendered</param>
		/// <param name="orientation">Orientation of the page. See ImGearOrientationModes for valid values.</param>
		/// <param name="imageData">Image pixel data as a byte[] array</param>
		/// <param name="imageHeight">Height of the image</param>
		/// <param name="imageWidth">Width of the image</param>
		public void DrawImage(ImGearPDFSmoothFlags flags, uint interpolate, ImGearRectangle destRect, ImGearOrientationModes orientation, byte[] imageData, int imageHeight, int imageWidth)
		{
			ImGearRect dr = new ImGearRect();

			try
			{
				// Fixed resolution passed to the native routine along with the image.
				const int resolution = 720;
				dr.Left = (IntPtr) destRect.Left;
				dr.Bottom = (IntPtr) destRect.Bottom;
				dr.Right = (IntPtr) destRect.Right;
				dr.Top = (IntPtr) destRect.Top;
				int ret = Router_DrawImage(m_ptr, flags, interpolate, ref dr, (uint) orientation, imageData, imageHeight, resolution, imageWidth);
			}
			catch (Exception ex)
			{
				PdfException(ex);
			}
		}

		/// <summary>
		/// Draws an image object rendering it within the specified rectangle.
		/// </summary>
		/// <param name="flags">Flags used for smoothing.</param>
		/// <param name="interpolate">Boolean value determining if the image's pixel data should be interpolated</param>
		/// <param name="destRect">Rectangle on the page which will be rendered</param>
		/// <param name="imageData">Image pixel data as a byte[] array</param>
		/// <param name="imageHeight">Height of the image</param>
		/// <param name="resX">Resolution of the image along the x-axis</param>
		/// <param name="resY">Resolution of the image along the y-axis</param>
		public void DrawImage(ImGearPDFSmoothFlags flags, uint interpolate, ImGearDoubleRectangle destRect, byte[] imageData, int imageHeight, double resX, double resY)
		{
			try
			{
				Router_DrawImageFit(m_ptr, flags, interpolate, ref destRect, imageData, imageHeight, resX, resY);
			}
			catch (Exception ex)
			{
				PdfException(ex);
			}
		}

		/// <summary>
		/// Draws the page content from the source rectangle scaled into the destination rectangle.
		/// </summary>
		/// <param name="srcRect">Rectangle of the content that will be rendered.</param>
		/// <param name="destRect">Rectangle into which the content is rendered.</param>
		/// <param name="grain">Graininess rendering flag.</param>
		/// <param name="font">Native font handle.</param>
		/// <param name="style">Native style handle.</param>
		/// <param name="tiling">Tiling value.</param>
		/// <param name="red">Red component of the background color.</param>
		/// <param name="green">Green component of the background color.</param>
		/// <param name="blue">Blue component of the background color.</param>
		/// <param name="preBlend">Whether to pre-blend.</param>
		/// <param name="mode">Page draw mode.</param>
		/// <param name="flags">Drawing flags.</param>
		/// <param name="smoothFlags">Flags used for smoothing.</param>
		public void DrawImageAndScale(IImGearRectangle srcRect, IImGearRectangle destRect, uint grain, IntPtr font, IntPtr style, uint tiling, byte red, byte green, byte blue, bool preBlend, ImGearPDFPageDrawMode mode, uint flags, ImGearPDFSmoothFlags smoothFlags)
		{
			ImGearRectangle srcRect_ = new ImGearRectangle(srcRect);
			ImGearRectangle destRect_ = new ImGearRectangle(destRect);
			ImGearRect nativeSrcRect = new ImGearRect();
			ImGearRect nativeDestRect = new ImGearRect();

			try
			{
				int tempVal = srcRect_.Width;
				int tempVal2 = srcRect_.Height;
				nativeSrcRect.Left = (IntPtr) srcRect_.Left;
				nativeSrcRect.Top = (IntPtr) srcRect_.Top;
				// The native rectangle carries the width and height in its Right and Bottom
				// fields, not the edge coordinates.
				nativeSrcRect.Right = (IntPtr) tempVal;
				nativeSrcRect.Bottom = (IntPtr) tempVal2;

				tempVal = destRect_.Width;
				tempVal2 = destRect_.Height;
				nativeDestRect.Left = (IntPtr) destRect_.Left;
				nativeDestRect.Top = (IntPtr) destRect_.Top;
				nativeDestRect.Right = (IntPtr) tempVal;
				nativeDestRect.Bottom = (IntPtr) tempVal2;

				Router_DrawImageAndScaleFlags(m_ptr, ref nativeSrcRect, ref nativeDestRect, grain, font, style, IntPtr.Zero, tiling, red, green, blue, preBlend, (uint)mode, flags, (uint)smoothFlags);
			}
			catch (Exception ex)
			{
				PdfException(ex);
			}
		}

		/// <summary>
		/// Draws an image and scales it with option given flag or optional masking rectangle.
		/// </summary>
		public void DrawImageAndScale(IImGearRectangle srcRect, IImGearRectangle destRect, IImGearRectangle maskRect,
			uint grain, IntPtr font, byte[] imageData, int dataSize, uint tiling, byte red, byte green, byte blue, 
			bool preBlend, ImGearPDFPageDrawMode mode, uint flags)
		{
			ImGearRectangle srcRect_ = new ImGearRectangle(srcRect);
			ImGearRectangle destRect_ = new ImGearRectangle(destRect);
			ImGearRect nativeSrcRect = new ImGearRect();
			ImGearRect nativeDestRect = new ImGearRect();

			try
			{
				int tempVal = srcRect_.Width;
				int tempVal2 = srcRect_.Height;
				nativeSrcRect.Left = (IntPtr) srcRect_.Left;
				nativeSrcRect.Top = (IntPtr) srcRect_.Top;
				nativeSrcRect.Right = (IntPtr) tempVal;
				nativeSrcRect.Bottom = (IntPtr) tempVal2;

				tempVal = destRect_.Width;
				tempVal2 = destRect_.Height;
				nativeDestRect.Left = (IntPtr) destRect_.Left;
				nativeDestRect.Top = (IntPtr) destRect_.Top;
				nativeDestRect.Right = (IntPtr) tempVal;
				nativeDestRect.Bottom = (IntPtr) tempVal2;

				// An empty mask selects the call without masking.
				if (maskRect.IsEmpty())
				{
					Router_DrawImageAndScale(m_ptr, ref nativeSrcRect, ref nativeDestRect, grain, font, imageData, dataSize, IntPtr.Zero, tiling, red, green, blue, preBlend, (uint)mode, flags);
				}
				else
				{
					ImGearRect maskRectangle = new ImGearRect();
					maskRectangle.Left = (IntPtr) maskRect.Left;
					maskRectangle.Top = (IntPtr) maskRect.Top;
					maskRectangle.Right = (IntPtr) maskRect.Width;
					maskRectangle.Bottom = (IntPtr) maskRect.Height;
					Router_DrawImageAndScaleMasking(m_ptr, ref nativeSrcRect, ref nativeDestRect, ref maskRectangle, grain, font, imageData, dataSize, IntPtr.Zero, tiling, red, green, blue, preBlend, (uint)mode, flags);
				}
			}
			catch (Exception ex)
			{
				PdfException(ex);
			}
		}

		/// <summary>
		/// Gets the display matrix from the ImGearPDFPage instance.
		/// </summary>
		/// <returns>A new instance containing the display matrix</returns>
		public ImGearPDFFixedMatrix DisplayMatrix()
		{
			ImGearPDFFixedMatrix ret = new ImGearPDFFixedMatrix();

			try
			{
				Router_GetDisplayMatrix(m_ptr, ret);
			}
			catch (Exception ex)
			{
				PdfException(ex);
			}

			return ret;
		}

		/// <summary>
		/// Gets the layout matrix from the ImGearPDFPage instance.
		/// </summary>
		/// <returns>A new instance containing the layout matrix</returns>
		public ImGearPDFFixedMatrix LayoutMatrix()
		{
			ImGearPDFFixedMatrix ret = new ImGearPDFFixedMatrix();

			try
			{
				Router_GetLayoutMatrix(m_ptr, ret);
			}
			catch (Exception ex)
			{
				PdfException(ex);
			}

			return ret;
		}

		/// <summary>
		/// Flattens annotations linked to the current page.
		/// </summary>
		/// <remarks>Annotations found will be burned onto the page after flattening is complete.</remarks>
		public void FlattenAnnotations()
		{
			try
			{
				Router_FlattenAnnotations(m_ptr);
			}
			catch (Exception ex)
			{
				PdfException(ex);
			}
		}

		/// <summary>
		/// Gets the page's contents.
		/// </summary>
		/// <returns>A new instance of ImGearPDEContent containing the page contents.</returns>
		/// <remarks>This method returns null if the page lacks the contents.</remarks>
		public ImGearPDEContent GetContents()
		{
			ImGearPDEContent c = null;

			try
			{
				IntPtr ptr = Router_GetContents(m_ptr);
				if (ptr != IntPtr.Zero)
					c = new ImGearPDEContent(ptr);
			}
			catch (Exception ex)
			{
				PdfException(ex);
			}

			return c;
		}

		/// <summary>
		/// Determines if a page has one or more annotation dictionaries
		/// whose "Hidden" attribute is "false" and whose "NoView" attribute 
		/// within the appearance dictionary is "true".
		/// </summary>
		/// <returns>
		/// <i>true</i> if any annotation attached to this page is both not 
		/// hidden and not displayed otherwise. <i>false</i> otherwise.
		/// </returns>
		public bool HasViewEnabledAnnotations()
		{
			bool ret = false;

			try
			{
				ret = Router_HasViewEnabledAnnotations(m_ptr);
			}
			catch (Exception ex)
			{
				PdfException(ex);
			}

			return ret;
		}

		/// <summary>
		/// Recalculates contents of the fields.
		/// </summary>
		/// <remarks>Calls Calculate Order JavaScript functions on the page.</remarks>
		public void RecalculateFields()
		{
			try
			{
				Router_RecalculateFields(m_ptr);
			}
			catch (Exception ex)
			{
				PdfException(ex);
			}
		}

		/// <summary>
		/// Gets the page's resource dictionary.
		/// </summary>
		/// <returns>A new instance of ImGearPDFBasDict containing the resource information.</returns>
		public ImGearPDFBasDict GetResourcesDictionary()
		{
			ImGearPDFBasDict dict = null;

			try
			{
				IntPtr dictPtr = IntPtr.Zero;
				Router_GetResourcesDictionary(m_ptr, ref dictPtr);
				dict = new ImGearPDFBasDict(dictPtr);
			}
			catch (Exception ex)
			{
				PdfException(ex);
			}

			return dict;
		}

		/// <summary>
		/// Saves the current PDF page.  Allows software to specify compression type, 
		/// tile width and height.
		/// </summary>
		/// <param name="flags">Type of saving flag.</param>
		/// <param name="tileWidth">Width of a single tile.</param>
		/// <param name="tileHeight">Height of a single tile.</param>
		/// <param name="encoder">Text encoder used to save documents containing extended ANSI string characters. A value of null saves characters according to their byte val for backwards compatibility.</param>
		public void WriteFile(ImGearPDFSaveFlags flags, int tileWidth, int tileHeight, IImGearTextEncoder encoder) 
		{
			try 
			{
				// Bit 4 in the save flags requests flattening before the write. The finally block
				// reloads the page so the in-memory page is refreshed after flattening, even if
				// writing fails.
				if (((int) flags & FlattenOnSaveFlag) > 0)
					FlattenFields();

				// Letter size in points is used only as the initial art page. The PDF page is
				// interpreted into it before writing.
				ImGearRectangle rect = new ImGearRectangle(612, 792);
				ImGearPages pages = ImGearPages.CreatePages();
				pages.AppendArt(-1, rect).Dispose();
				pages.InterpretPDFPage(0, m_Document, m_Page, 1, true);
				pages.WriteFile(flags, tileWidth, tileHeight, encoder);
			}
			finally
			{
				if (((int) flags & FlattenOnSaveFlag) > 0)
				{
					ReloadPage(m_Document.GetPageContentRender(m_Page));
				}
			}
		}

		/// <summary>
		/// Reloads the internal ptr, updating the ptr to a new pdf page.
		/// </summary>
		/// <param name="ptr">A CPdfPage object.</param>
		public void ReloadPage(IntPtr ptr) 
		{
			try 
			{
				Router_ReloadPage(m_ptr, ptr);
			}
			catch(Exception ex) 
			{
				PdfException(ex);
			}
		}

		/// <summary>
		/// Writes the current page as PostScript.
		/// </summary>
		public void WritePostScriptFile(ImGearPSType psType, ImGearPSLevel psLevel, ImGearPDFTextEncoding encoding, IImGearTextEncoder encoder) 
		{
			ImGearRectangle rect = new ImGearRectangle(612, 792);
			ImGearPages pages = ImGearPages.CreatePages();
			pages.AppendArt(-1, rect).Dispose();
			pages.InterpretPDFPage(0, m_Document, m_Page, 1, true);
			pages.WritePostScript(psType, psLevel, encoding, encoder);		
		}

		/// <summary>
		/// Flushes the drawing back to the system (Cache flushes).
		/// </summary>
		public void FlushDrawing() 
		{
			try 
			{
				Router_FlushDrawing(m_ptr);
			}
			catch(Exception ex) 
			{
				PdfException(ex);
			}
		}

		/// <summary>
		/// Rotation helpers. Angles are handled as whole degrees, so only 0, 90, 180 and 270 are
		/// expected in RotationAngle.
		/// </summary>
		private static class RotationDef
		{
			// difference of two rotation angles
			internal static RotationAngle Subtract(RotationAngle first, RotationAngle second)
			{
				// Wraps negative differences into 0..359, e.g. first 90, second 270 gives -180,
				// which becomes 180. A positive difference is not reduced, so inputs above 359 are
				// not wrapped.
				int angle = (int) first - (int) second;
				if (angle < 0)
					angle += 360;
				return (RotationAngle) angle;
			}

			// apply angle to the pdf object dimensions
			internal static ImGearPDFFixedPoint TransformPointToZero(ImGearPDFFixedPoint point, RotationAngle angle, ImGearPDFFixedRect rect)
			{
				ImGearPDFFixedPoint ptZero = new ImGearPDFFixedPoint();
				// Converts degrees to radians. For 90, 180 and 270 the sine and cosine are near 0
				// or ±1, so the (int) casts below truncate tiny residues towards zero.
				double a = ((int) angle) * 3.14159265359 / 180;
				double cosA = Math.Cos(a);
				double sinA = Math.Sin(a);
				double sinmA = -Math.Sin(a);
				double cosmA = Math.Cos(a);
				int rx = 0;
				int ry = 0;
				// After the rotation the point is shifted back into the rectangle by its right
				// edge, top edge or both, so a rotated point keeps positive coordinates. Angle 0
				// needs no shift.
				switch (angle)
				{
				case RotationAngle.Angle90: 
					rx = rect.Right;
					break;
				case RotationAngle.Angle180: 
					rx = rect.Right;
					ry = rect.Top;
					break;
				case RotationAngle.Angle270: 
					ry = rect.Top;
					break;
				}
				// Standard 2D rotation. For 90 degrees, (H, V) becomes (-V, H) and then H gains
				// rect.Right. The (int) cast truncates, so a residue such as -0.0000001 becomes 0
				// and not -1.
				ptZero.H = (int) (cosA * point.H + sinmA * point.V) + rx;
				ptZero.V = (int) (sinA * point.H + cosmA * point.V) + ry;
				return ptZero;
			}

			internal static RotationAngle GetRotation(ImGearOrientationModes orientation, bool fAdd90)
			{
				RotationAngle angle = RotationAngle.Angle0;
				switch (orientation)
				{
				case ImGearOrientationModes.TOP_LEFT: 
					angle = RotationAngle.Angle0;
					break;
				case ImGearOrientationModes.BOTTOM_RIGHT: 
					angle = RotationAngle.Angle180;
					break;
				// fAdd90 chooses which way the side orientations map. RIGHT_TOP is 90 with it and
				// 270 without, and LEFT_BOTTOM is the reverse. Any orientation not listed here
				// maps to 0.
				case ImGearOrientationModes.RIGHT_TOP: 
					if (fAdd90)
						angle = RotationAngle.Angle90;
					else
						angle = RotationAngle.Angle270;
					break;
				case ImGearOrientationModes.LEFT_BOTTOM: 
					if (fAdd90)
						angle = RotationAngle.Angle270;
					else
						angle = RotationAngle.Angle90;
					break;
				}
				return angle;
			}

			internal static RotationAngle GetRotation(int orientation, bool fAdd90)
			{
				return GetRotation((ImGearOrientationModes) orientation, fAdd90);
			}

			/// <summary>
			/// Inverse of GetRotation for the same fAdd90 value, so the two round-trip for the four
			/// handled angles.
			/// </summary>
			internal static ImGearOrientationModes GetRotationMode(RotationAngle Angle, bool fAdd90)
			{
				ImGearOrientationModes imgear = ImGearOrientationModes.TOP_LEFT;
				switch (Angle)
				{
				case RotationAngle.Angle0: 
					imgear = ImGearOrientationModes.TOP_LEFT;
					break;
				case RotationAngle.Angle180: 
					imgear = ImGearOrientationModes.BOTTOM_RIGHT;
					break;
				case RotationAngle.Angle90: 
					if (fAdd90)
						imgear = ImGearOrientationModes.RIGHT_TOP;
					else
						imgear = ImGearOrientationModes.LEFT_BOTTOM;
					break;
				case RotationAngle.Angle270: 
					if (fAdd90)
						imgear = ImGearOrientationModes.LEFT_BOTTOM;
					else
						imgear = ImGearOrientationModes.RIGHT_TOP;
					break;
				}
				return imgear;
			}

			internal static ImGearOrientationModes GetRotationMode(int Angle, bool fAdd90)
			{
				return GetRotationMode((RotationAngle) Angle, fAdd90);
			}
		}
	}
}
