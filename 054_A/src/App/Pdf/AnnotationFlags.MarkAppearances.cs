/*
 * Turns ART annotation marks, read from their XML form, into PDF annotation dictionary entries and
 * appearance streams, and matches PDF annotations back against marks. ApplyMarkAppearance
 * dispatches on the mark's element kind to one writer per kind. For most kinds it first computes
 * the annotation rectangle from the mark bounds and the page orientation. It then copies the
 * mark's lock and read-only state into the annotation's marker bits. Each writer either writes
 * every entry or only the entries whose change flags are set, and builds the appearance content as
 * a string that BuildAppearanceStream stores with a per-call resource dictionary. The lookup
 * methods treat two annotations as the same when their type strings and the string under the
 * custom data key both match.
 */
using System;
using System.Collections;
using ImageGear.Core;
using ImageGear.ART;
using ImageGear.ART.XML;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using System.Text;
using System.IO;
using Core;

namespace App.Pdf
{
	//========================================================================
	// PDF Annotation
	//========================================================================

	// Class handling PDF annotations.
	internal partial class AnnotationFlags : ImGearPDFObject
	{
		// create free text annotation for a rich text mark
		public ImGearPDFAnnotation CreateRichTextAnnotation(ImGearARTMarkObjectXML objXML, int orientation, out ImGearPDFFixedRect boundsRect)
		{
			// get rich text mark
			ImGearARTRichTextXML rtXML = (ImGearARTRichTextXML)objXML.Item;

			// get bounds
			boundsRect = this.ComputeAnnotationRect( rtXML.Bounds.X, rtXML.Bounds.Y, rtXML.Bounds.Width, rtXML.Bounds.Height, orientation );

			// create free text annotation
			IntPtr annotHandle = CreateAnnotation(NativeHandle, new ImGearPDFAtom(ResourceStrings.FreeTextType()).NativeHandle, boundsRect);
			// The native error check runs before the handle is wrapped, so a failed creation is
			// reported here and never turned into an annotation object.
			base.CheckNativeError(false);
			
			// boundsRect has already been handed back through the out parameter, so the caller
			// gets the same rectangle that was used to create the annotation.
			return new ImGearPDFAnnotation(annotHandle);
		}

		// handle all annotations
		public void ApplyMarkAppearance(ImGearPDFAnnotation pdfMarkup, ImGearARTMarkObjectXML objXML, ImGearARTPageXML artPage, object markupParam)
		{
			// Stays null for image marks and for any kind the switch does not list, such as rich
			// text or custom marks. Those kinds get no appearance from this method.
			ImGearPDFFixedRect boundsRect = null;
			bool visible = false;

			// handle individual annotation types
			switch(objXML.ItemElementName)
			{
				// Image marks are the only kind that receive markupParam and no computed
				// rectangle, because WriteImageAppearance works from the mark data alone.
				case ItemChoiceType.IMAGE:
					visible = ((ImGearARTImageXML)objXML.Item).Mark.Visible;
					this.WriteImageAppearance(pdfMarkup, objXML, artPage, markupParam);
					break;

				// Each shape case follows the same order: cast the item, read its visibility, turn
				// its bounds into a PDF rectangle for this page orientation, then call the
				// matching writer with that rectangle.
				case ItemChoiceType.RECTANGLE:
					ImGearARTRectangleXML rectXML = (ImGearARTRectangleXML)objXML.Item;
					visible = rectXML.Mark.Visible;
					boundsRect = this.ComputeAnnotationRect( rectXML.Bounds.X, rectXML.Bounds.Y, rectXML.Bounds.Width, rectXML.Bounds.Height, artPage.Orientation );
					this.WriteRectangleAppearance(pdfMarkup, objXML, artPage, boundsRect);
					break;

				case ItemChoiceType.ELLIPSE:
					ImGearARTEllipseXML ellipseXML = (ImGearARTEllipseXML)objXML.Item;
					visible = ellipseXML.Mark.Visible;
					boundsRect = this.ComputeAnnotationRect( ellipseXML.Bounds.X, ellipseXML.Bounds.Y, ellipseXML.Bounds.Width, ellipseXML.Bounds.Height, artPage.Orientation );
					this.WriteEllipseAppearance(pdfMarkup, objXML, artPage, boundsRect);
					break;

				case ItemChoiceType.LINE:
					ImGearARTLineXML lineXML = (ImGearARTLineXML)objXML.Item;
					visible = lineXML.Mark.Visible;
					boundsRect = this.ComputeAnnotationRect( lineXML.Bounds.X, lineXML.Bounds.Y, lineXML.Bounds.Width, lineXML.Bounds.Height, artPage.Orientation );
					this.WriteLineAppearance(pdfMarkup, objXML, artPage, boundsRect);
					break;

				case ItemChoiceType.POLYLINE:
					ImGearARTPolylineXML polylineXML = (ImGearARTPolylineXML)objXML.Item;
					visible = polylineXML.Mark.Visible;
					boundsRect = this.ComputeAnnotationRect( polylineXML.Bounds.X, polylineXML.Bounds.Y, polylineXML.Bounds.Width, polylineXML.Bounds.Height, artPage.Orientation );
					this.WritePolylineAppearance(pdfMarkup, objXML, artPage, boundsRect);
					break;

				case ItemChoiceType.POLYGON:
					ImGearARTPolygonXML polygonXML = (ImGearARTPolygonXML)objXML.Item;
					visible = polygonXML.Mark.Visible;
					boundsRect = this.ComputeAnnotationRect( polygonXML.Bounds.X, polygonXML.Bounds.Y, polygonXML.Bounds.Width, polygonXML.Bounds.Height, artPage.Orientation );
					this.WritePolygonAppearance(pdfMarkup, objXML, artPage, boundsRect);
					break;

				case ItemChoiceType.TEXT:
					ImGearARTTextXML textXML = (ImGearARTTextXML)objXML.Item;
					visible = textXML.Mark.Visible;
					boundsRect = this.ComputeAnnotationRect( textXML.Bounds.X, textXML.Bounds.Y, textXML.Bounds.Width, textXML.Bounds.Height, artPage.Orientation );
					this.WriteTextAppearance(pdfMarkup, objXML, artPage, boundsRect);
					break;
			}

			// The handler comes from the same mark InternalData that the writers inspect;
			// GetMarkData returns null for marks that carry no AnnotationHandler, and then the
			// marker bits are left untouched.
			AnnotationHandler markHandler = this.GetMarkData(objXML);
			
			if ( markHandler != null )
			{
				if ( visible == ( !markHandler.IsLocked || !markHandler.IsReadOnly ) )
				{
					// Both bits are cleared before being set again, so the result depends only on
					// the handler. For example, a mark that is locked but not read-only ends with
					// Marker2 set and Marker1 clear, whatever the two bits held before.
					Markers flags = pdfMarkup.GetMarkers() & ~(Markers.Marker1 | Markers.Marker2);
					flags = flags | (markHandler.IsLocked?Markers.Marker2:0) | (markHandler.IsReadOnly?Markers.Marker1:0);
					pdfMarkup.SetMarkers(flags);
				}
			}

		}

		// Export image
		public bool WriteImageAppearance(ImGearPDFAnnotation pdfMarkup, ImGearARTMarkObjectXML objXML, ImGearARTPageXML artPage, object markupParam)
		{
			// The cast assumes the caller dispatched on ItemChoiceType.IMAGE; any other item type
			// throws InvalidCastException here.
			ImGearARTImageXML imageXML = (ImGearARTImageXML)objXML.Item;

			// check if object was modified
			FlagAnnotationHandler imageInfo = imageXML.Mark.InternalData as FlagAnnotationHandler;

			// The write branch runs when the mark has no tracking data, when the page belongs to
			// another object, or when any change flag is set. An unmodified mark on this object's
			// own page skips straight to returning true.
			if ( imageInfo == null || !object.ReferenceEquals(artPage.InternalData, this) || imageInfo.HasAnyFlag() )
			{
				// get annotation dictionary
				ImGearPDFBasObj pdfbdObj = pdfMarkup.GetDictionary();

				if ( pdfbdObj != null )
				{
		 			using ( pdfbdObj )
					{
						// check if annotation dictionary document
						if ( pdfbdObj is ImGearPDFBasDict )
						{
							// get image data
							byte[] pData = null;

							// Image bytes come from the first source present, tried in this order:
							// inline Data, then PagedData parts, then a file named by FileName.
							if ( imageXML.Data != null )
							{
								using ( MemoryStream stream = new MemoryStream(imageXML.Data) )
								{
									ImGearFileFormats.Detect(stream);
								}

								pData = imageXML.Data;
							}
							else if ( imageXML.PagedData != null )
							{
								// The parts are concatenated in array order into one stream. Each
								// part is written for its full length, so the combined buffer's
								// length is the sum of all part lengths.
								using ( MemoryStream stream = new MemoryStream() )
								{
									for ( int nn=0; nn < imageXML.PagedData.DataPart.Length; nn++ )
									{
										stream.Write(imageXML.PagedData.DataPart[nn], 0, imageXML.PagedData.DataPart[nn].Length);
									}

									// The position is rewound because writing left it at the end,
									// and format detection has to read from the first byte.
									stream.Position = 0;
									ImGearFileFormats.Detect(stream);
									pData = stream.ToArray();
								}
							}
							else if ( imageXML.FileName != null )
							{
								// File access and detection errors are caught together. Either one
								// leads to a warning rather than an exception.
								try
								{
									using ( FileStream stream = new FileStream(imageXML.FileName, FileMode.Open, FileAccess.Read) )
									{
										// checked makes a file longer than Int32.MaxValue bytes
										// throw OverflowException, which the catch below turns
										// into the warning.
										Int32 len = checked((Int32)stream.Length);
										pData = new byte[len];

										stream.Read(pData, 0, len);
									}

									using ( Stream memStream = new MemoryStream(pData) )
									{
										ImGearFileFormats.Detect(memStream);
									}
								}
								catch (Exception)
								{
									// The warning message carries the file name, so a missing or
									// unreadable image file is reported against the path that was
									// tried.
									ImGearWarning.Raise(ImGearErrorCodes.CannotReadMarkupImage, string.Format(ResourceStrings.CannotExportImageMessage(), imageXML.FileName));
								}
							}
						}
					}
				}
				
				// Whenever the write branch runs, the result is false, whether or not a dictionary
				// or image data was found.
				return false;
			}
				
			// This is reached only when the mark has tracking data, the page is owned by this
			// object, and no flags are set.
			return true;
		}

		// Export rectangle mark
		public bool WriteRectangleAppearance(ImGearPDFAnnotation pdfMarkup, ImGearARTMarkObjectXML objXML, ImGearARTPageXML artPage, ImGearPDFFixedRect rectBounds)
		{
			// Stays false when the annotation has no dictionary or its dictionary is not a PDF
			// dictionary. Both of the other paths set it to true.
			bool retVal = false;
			ImGearARTRectangleXML rectXML = (ImGearARTRectangleXML)objXML.Item;

			// check if object was modified
			SingleFlagSet rectangleInfo = rectXML.Mark.InternalData as SingleFlagSet;
			// writeAll covers marks with no change tracking and pages owned by another object. In
			// both cases nothing is known about what changed, so every entry and the appearance
			// are written.
			bool writeAll = rectangleInfo == null || !object.ReferenceEquals(artPage.InternalData, this);

			// For a tracked mark with no flags set, nothing is written and the method reports
			// success through the else branch.
			if ( writeAll || rectangleInfo.HasAnyState() )
			{
				// get annotation dictionary
				ImGearPDFBasObj pdfbdObj = pdfMarkup.GetDictionary();

				// The dictionary handle is disposed by the using block, so annotDict must not be
				// kept beyond this scope.
				if ( pdfbdObj != null )
				{
		 			using ( pdfbdObj )
					{
						// check if annotation dictionary document
						if ( pdfbdObj is ImGearPDFBasDict )
						{
							// From here, each flag selects one group of entries to rewrite, and
							// writeAll forces all of the groups.
							ImGearPDFBasDict annotDict = (ImGearPDFBasDict)pdfbdObj;

							// Visibility is reapplied only for the On state, or when everything is
							// written.
							if ( writeAll || rectangleInfo.IsOn() )
							{
								this.ApplyVisibility(rectXML.Mark, pdfMarkup);
							}

							// The subtype and info entries are written on every pass through this
							// branch, whatever flags are set.
							this.AddInfoEntries(annotDict, ResourceStrings.SquareSubtype());

							// The Off and Mixed states both mean the geometry changed, so the Rect
							// array is rewritten for either one.
							if ( writeAll || rectangleInfo.IsOff() || rectangleInfo.IsMixed() )
							{
								this.WriteFixedRectArray(annotDict, rectBounds);
							}

							if ( writeAll || rectangleInfo.Selected )
							{
								this.WriteAlphaValue(annotDict, rectXML.Opacity);
							}

							if ( writeAll || rectangleInfo.IsDisabled() )
							{
								this.WriteLineColorArray(annotDict, rectXML.Border);
							}

							if ( writeAll || rectangleInfo.IsRequired() )
							{
								this.WriteStrokeColor(annotDict, rectXML.FillColor);
							}

							// The appearance is rebuilt unless the only change is the visibility
							// state. Any geometry, color or opacity change invalidates the stream.
							if ( writeAll || !rectangleInfo.IsOnlyOn() )
							{
								string strAppearance = string.Empty;
								// A fresh resource dictionary is created for each build;
								// AppendOpacityState may add a graphics-state resource to it,
								// which the stream built below refers to.
								ImGearPDFBasDict resources = new ImGearPDFBasDict(document, false, 1u);

								// The order matters: opacity state, fill color and line style have
								// to precede the path operators, because PDF painting operators
								// use whatever graphics state was set before them.
								this.AppendOpacityState(ref strAppearance, rectXML.Opacity, resources);
								this.AppendColor(ref strAppearance, rectXML.FillColor);
								this.AppendLineStyle(ref strAppearance, rectXML.Border);
								// A missing border gives width 0, and the last argument asks for a
								// filled path only when a fill color exists. For example, with no
								// border and a fill color, the result is a fill with no stroke
								// width.
								this.AppendRectPath(ref strAppearance, rectXML.Border!=null?rectXML.Border.Width:0, rectBounds, rectXML.FillColor!=null);

								byte[] bytes = Encoding.ASCII.GetBytes(strAppearance);
								this.BuildAppearanceStream(annotDict, rectBounds, bytes, resources, null);
								// The resources are disposed only after BuildAppearanceStream has
								// used them. An exception thrown before this line leaves them
								// undisposed.
								resources.Dispose();
							}

							// Success means the dictionary existed and the selected entries were
							// written. It does not depend on how many flags were set.
							retVal = true;
						}
					}
				}
			}
			else
			{
				// No flags set on a tracked mark counts as success with nothing written.
				retVal = true;
			}

			return retVal;
		}

		// Export ellipse mark
		public bool WriteEllipseAppearance(ImGearPDFAnnotation pdfMarkup, ImGearARTMarkObjectXML objXML, ImGearARTPageXML artPage, ImGearPDFFixedRect rectBounds)
		{
			bool retVal = false;
			ImGearARTEllipseXML ellipseXML = (ImGearARTEllipseXML)objXML.Item;

			// check if object was modified
			MarkupFlagSet ellipseInfo = ellipseXML.Mark.InternalData as MarkupFlagSet;
			// Uses the same write-all rule as the rectangle writer, with the ellipse's own flag
			// set type.
			bool writeAll = ellipseInfo == null || !object.ReferenceEquals(artPage.InternalData, this);

			// AnyFlagSet gates the whole write, so an ellipse with tracking data but no flags
			// leaves its annotation dictionary untouched.
			if ( writeAll || ellipseInfo.AnyFlagSet )
			{
				// get annotation dictionary
				ImGearPDFBasObj pdfbdObj = pdfMarkup.GetDictionary();

				if ( pdfbdObj != null )
				{
		 			using ( pdfbdObj )
					{
						// check if annotation dictionary document
						if ( pdfbdObj is ImGearPDFBasDict )
						{
							ImGearPDFBasDict annotDict = (ImGearPDFBasDict)pdfbdObj;

							if ( writeAll || ellipseInfo.Flag1 )
							{
								this.ApplyVisibility(ellipseXML.Mark, pdfMarkup);
							}

							this.AddInfoEntries(annotDict, ResourceStrings.CircleSubtype());

							// Either of two geometry flags rewrites the Rect. Flag1 alone only
							// reapplies visibility.
							if ( writeAll || ellipseInfo.Flag2|| ellipseInfo.Flag3 )
							{
								this.WriteFixedRectArray(annotDict, rectBounds);
							}

							if ( writeAll || ellipseInfo.Flag6 )
							{
								this.WriteAlphaValue(annotDict, ellipseXML.Opacity);
							}

							if ( writeAll || ellipseInfo.Flag4 )
							{
								this.WriteLineColorArray(annotDict, ellipseXML.Border);
							}

							if ( writeAll || ellipseInfo.Flag5 )
							{
								this.WriteStrokeColor(annotDict, ellipseXML.FillColor);
							}

							// OnlyFirstFlag mirrors IsOnlyOn in the rectangle writer: a
							// visibility-only change keeps the existing appearance.
							if ( writeAll || !ellipseInfo.OnlyFirstFlag )
							{
								string strAppearance = string.Empty;
								ImGearPDFBasDict resources = new ImGearPDFBasDict(document, false, 1u);

								this.AppendOpacityState(ref strAppearance, ellipseXML.Opacity, resources);
								this.AppendColor(ref strAppearance, ellipseXML.FillColor);
								this.AppendLineStyle(ref strAppearance, ellipseXML.Border);
								// The ellipse path is drawn inside rectBounds, with border width 0
								// when there is no border and a fill only when a fill color
								// exists.
								this.AppendEllipsePath(ref strAppearance, ellipseXML.Border!=null?ellipseXML.Border.Width:0, rectBounds, ellipseXML.FillColor!=null);

								byte[] bytes = Encoding.ASCII.GetBytes(strAppearance);
								this.BuildAppearanceStream(annotDict, rectBounds, bytes, resources, null);
								resources.Dispose();
							}
						
							retVal = true;
						}
					}
				}
			}
			else
			{
				// An ellipse with tracking data but no change flags is reported as handled without
				// any write.
				retVal = true;
			}

			return retVal;
		}

		// Export line mark
		public bool WriteLineAppearance(ImGearPDFAnnotation pdfMarkup, ImGearARTMarkObjectXML objXML, ImGearARTPageXML artPage, ImGearPDFFixedRect rectBounds)
		{
			bool retVal = false;
			ImGearARTLineXML lineXML = (ImGearARTLineXML)objXML.Item;

			// check if object was modified
			TextFieldFlagSet lineInfo = lineXML.Mark.InternalData as TextFieldFlagSet;
			// Uses the same write-all rule as the other shape writers.
			bool writeAll = lineInfo == null || !object.ReferenceEquals(artPage.InternalData, this);

			if ( writeAll || lineInfo.AnyFlagSet )
			{
				// get annotation dictionary
				ImGearPDFBasObj pdfbdObj = pdfMarkup.GetDictionary();

				if ( pdfbdObj != null )
				{
		 			using ( pdfbdObj )
					{
						// check if annotation dictionary document
						if ( pdfbdObj is ImGearPDFBasDict )
						{
							ImGearPDFBasDict annotDict = (ImGearPDFBasDict)pdfbdObj;

							if ( writeAll || lineInfo.Flag1 )
							{
								this.ApplyVisibility(lineXML.Mark, pdfMarkup);
							}

							this.AddInfoEntries(annotDict, ResourceStrings.LineType());

							// The line's endpoints are rewritten together with the Rect, so a move
							// updates both and the stored points stay consistent with the bounds.
							if ( writeAll || lineInfo.Flag2 )
							{
								this.WriteFixedRectArray(annotDict, rectBounds);
								this.WriteLinePointsFixed(annotDict, lineXML.Points, artPage.Orientation);
							}

							if ( writeAll || lineInfo.Flag6 )
							{
								this.WriteAlphaValue(annotDict, lineXML.Opacity);
							}

							// Several line-style flags share one entry, so a change to any of them
							// rewrites the whole line color array.
							if ( writeAll || lineInfo.Flag5 || lineInfo.Flag3 || lineInfo.Flag4 )
							{
								this.WriteLineColorArray(annotDict, lineXML.Line);
							}

							if ( writeAll || lineInfo.Flag7 )
							{
								this.WriteStrokeColor(annotDict, lineXML.FillColor);
							}

							// Any of the arrowhead-related flags rewrites both line endings
							// together, because start and end heads are written in a single call.
							if ( writeAll || lineInfo.Flag9 || lineInfo.Flag10 || lineInfo.Flag8 || lineInfo.Flag14 ||
								lineInfo.Flag12 || lineInfo.Flag13 || lineInfo.Flag11 )
							{
								this.WriteLineEndings(annotDict, lineXML.StartHead, lineXML.EndHead);
							}

							if ( writeAll || !lineInfo.OnlyFirstFlag )
							{
								string strAppearance = string.Empty;
								ImGearPDFBasDict resources = new ImGearPDFBasDict(document, false, 1u);
			
								this.AppendOpacityState(ref strAppearance, lineXML.Opacity, resources);
								this.AppendColor(ref strAppearance, lineXML.FillColor);
								this.AppendLineStyle(ref strAppearance, lineXML.Line);
								// The default width here is 1, not 0 as for closed shapes, so a
								// line with no line style still gets a stroke width for its path
								// and arrowheads.
								this.AppendArrowPath(ref strAppearance, lineXML.Points, lineXML.Line!=null?lineXML.Line.Width:1, pdfMarkup.Rect, lineXML.StartHead, lineXML.EndHead);

								byte[] bytes = Encoding.ASCII.GetBytes(strAppearance);
								// The appearance is sized by the annotation's Rect as read at this
								// point, not by rectBounds, so the points and the stream box are
								// measured against the rectangle the annotation currently holds.
								this.BuildAppearanceStream(annotDict, pdfMarkup.Rect, bytes, resources, null);
								resources.Dispose();
							}

							retVal = true;
						}
					}
				}
			}
			else
			{
				retVal = true;
			}

			return retVal;
		}

		// Export polyline mark
		public bool WritePolylineAppearance(ImGearPDFAnnotation pdfMarkup, ImGearARTMarkObjectXML objXML, ImGearARTPageXML artPage, ImGearPDFFixedRect rectBounds)
		{
			bool retVal = false;
			ImGearARTPolylineXML polylineXML = (ImGearARTPolylineXML)objXML.Item;

			// check if object was modified
			ChoiceFlagSet polylineInfo = polylineXML.Mark.InternalData as ChoiceFlagSet;
			// Uses the same write-all rule as the other shape writers, with the polyline's own
			// flag set type.
			bool writeAll = polylineInfo == null || !object.ReferenceEquals(artPage.InternalData, this);

			if ( writeAll || polylineInfo.AnyFlagSet )
			{
				// get annotation dictionary
				ImGearPDFBasObj pdfbdObj = pdfMarkup.GetDictionary();

				if ( pdfbdObj != null )
				{
		 			using ( pdfbdObj )
					{
						// check if annotation dictionary document
						if ( pdfbdObj is ImGearPDFBasDict )
						{
							ImGearPDFBasDict annotDict = (ImGearPDFBasDict)pdfbdObj;

							if ( writeAll || polylineInfo.Flag1 )
							{
								this.ApplyVisibility(polylineXML.Mark, pdfMarkup);
							}

							this.AddInfoEntries(annotDict, ResourceStrings.PolyLineSubtype());

							// The points are written with the page orientation so they land in the
							// same coordinate frame as the rotated Rect.
							if ( writeAll || polylineInfo.Flag2 )
							{
								this.WriteFixedRectArray(annotDict, rectBounds);
								this.WritePolylinePoints(annotDict, polylineXML.Points, artPage.Orientation);
							}

							if ( writeAll || polylineInfo.Flag7 )
							{
								this.WriteAlphaValue(annotDict, polylineXML.Opacity);
							}

							if ( writeAll || polylineInfo.Flag8 )
							{
								this.WriteStrokeColor(annotDict, polylineXML.FillColor);
							}

							if ( writeAll || polylineInfo.Flag4 || polylineInfo.Flag5 || polylineInfo.Flag3 )
							{
								this.WriteLineColorArray(annotDict, polylineXML.Line);
							}

							// Six head-related flags all lead to the same call that writes both
							// line endings.
							if ( writeAll || polylineInfo.Flag9 || polylineInfo.Flag10 || polylineInfo.Flag11 ||
								polylineInfo.Flag12 || polylineInfo.Flag13 || polylineInfo.Flag14 )
							{
								this.WriteLineEndings(annotDict, polylineXML.StartHead, polylineXML.EndHead);
							}

							if ( writeAll || !polylineInfo.OnlyFirstFlag )
							{
								string strAppearance = string.Empty;
								ImGearPDFBasDict resources = new ImGearPDFBasDict(document, false, 1u);

								this.AppendOpacityState(ref strAppearance, polylineXML.Opacity, resources);
								this.AppendColor(ref strAppearance, polylineXML.FillColor);
								this.AppendLineStyle(ref strAppearance, polylineXML.Line);
								// Polylines share the arrow path builder with single lines, with
								// the same default width of 1 and the same use of the annotation's
								// current Rect.
								this.AppendArrowPath(ref strAppearance, polylineXML.Points, polylineXML.Line!=null?polylineXML.Line.Width:1, pdfMarkup.Rect, polylineXML.StartHead, polylineXML.EndHead);

								byte[] bytes = Encoding.ASCII.GetBytes(strAppearance);
								this.BuildAppearanceStream(annotDict, pdfMarkup.Rect, bytes, resources, null);
								resources.Dispose();
							}

							retVal = true;
						}
					}
				}
			}
			else
			{
				retVal = true;
			}

			return retVal;
		}

		// Export polygon mark
		public bool WritePolygonAppearance(ImGearPDFAnnotation pdfMarkup, ImGearARTMarkObjectXML objXML, ImGearARTPageXML artPage, ImGearPDFFixedRect rectBounds)
		{
			bool retVal = false;
			ImGearARTPolygonXML polygonXML = (ImGearARTPolygonXML)objXML.Item;

			// check if object was modified
			SignatureFlagSet polygonInfo = polygonXML.Mark.InternalData as SignatureFlagSet;
			// Uses the same write-all rule as the other shape writers, with the polygon's own flag
			// set type.
			bool writeAll = polygonInfo == null || !object.ReferenceEquals(artPage.InternalData, this);

			if ( writeAll || polygonInfo.AnyFlagSet )
			{
				// get annotation dictionary
				ImGearPDFBasObj pdfbdObj = pdfMarkup.GetDictionary();

				if ( pdfbdObj != null )
				{
		 			using ( pdfbdObj )
					{
						// check if annotation dictionary document
						if ( pdfbdObj is ImGearPDFBasDict )
						{
							ImGearPDFBasDict annotDict = (ImGearPDFBasDict)pdfbdObj;

							if ( writeAll || polygonInfo.Flag1 )
							{
								this.ApplyVisibility(polygonXML.Mark, pdfMarkup);
							}

							this.AddInfoEntries(annotDict, ResourceStrings.PolygonType());

							// Polygons reuse the polyline points writer, so both kinds store their
							// vertices the same way.
							if ( writeAll || polygonInfo.Flag2 )
							{
								this.WriteFixedRectArray(annotDict, rectBounds);
								this.WritePolylinePoints(annotDict, polygonXML.Points, artPage.Orientation);
							}

							if ( writeAll || polygonInfo.Flag5 )
							{
								this.WriteAlphaValue(annotDict, polygonXML.Opacity);
							}

							if ( writeAll || polygonInfo.Flag4 || polygonInfo.Flag2 )
							{
								this.WriteLineColorArray(annotDict, polygonXML.Border);
							}

							if ( writeAll || polygonInfo.Flag3 )
							{
								this.WriteStrokeColor(annotDict, polygonXML.FillColor);
							}

							if ( writeAll || !polygonInfo.OnlyFirstFlag )
							{
								string strAppearance = string.Empty;
								ImGearPDFBasDict resources = new ImGearPDFBasDict(document, false, 1u);
			
								this.AppendOpacityState(ref strAppearance, polygonXML.Opacity, resources);
								this.AppendColor(ref strAppearance, polygonXML.FillColor);
								this.AppendLineStyle(ref strAppearance, polygonXML.Border);
								// The polygon path is filled only when a fill color exists; a
								// missing border gives width 0, as for rectangles and ellipses.
								this.AppendPolylinePath(ref strAppearance, polygonXML.Points, polygonXML.Border!=null?polygonXML.Border.Width:0, pdfMarkup.Rect, polygonXML.FillColor!=null);

								byte[] bytes = Encoding.ASCII.GetBytes(strAppearance);
								this.BuildAppearanceStream(annotDict, pdfMarkup.Rect, bytes, resources, null);
								resources.Dispose();
							}
						
							retVal = true;
						}
					}
				}
			}
			else
			{
				retVal = true;
			}

			return retVal;
		}

		// Export text mark
		public bool WriteTextAppearance(ImGearPDFAnnotation pdfMarkup, ImGearARTMarkObjectXML objXML, ImGearARTPageXML artPage, ImGearPDFFixedRect rectBounds)
		{
			// Stays null unless the callout branch runs. The frame path then falls back to
			// rectBounds.
			ImGearPDFFixedRect adjRectBounds = null;
			bool retVal = false;

			// callout drawing operators
			string strTextNoFonts = string.Empty;

			ImGearARTTextXML textXML = (ImGearARTTextXML)objXML.Item;

			// check if object was modified
			ActionFlagSet textInfo = textXML.Mark.InternalData as ActionFlagSet;
			// Uses the same write-all rule as the shape writers, with the text mark's own flag set
			// type.
			bool writeAll = textInfo == null || !object.ReferenceEquals(artPage.InternalData, this);

			if ( writeAll || textInfo.AnyFlagSet )
			{
				// get annotation dictionary
				ImGearPDFBasObj pdfbdObj = pdfMarkup.GetDictionary();

				if ( pdfbdObj != null )
				{
		 			using ( pdfbdObj )
					{
						// check if annotation dictionary document
						if ( pdfbdObj is ImGearPDFBasDict )
						{
							ImGearPDFBasDict annotDict = (ImGearPDFBasDict)pdfbdObj;

							// For text marks the visibility flag is Flag3, not Flag1 as in the
							// other writers.
							if ( writeAll || textInfo.Flag3 )
							{
								this.ApplyVisibility(textXML.Mark, pdfMarkup);
							}

							this.AddInfoEntries(annotDict, ResourceStrings.FreeTextSubtype());

							// Three flags move or resize the text box, and any one of them
							// rewrites the Rect.
							if ( writeAll || textInfo.Flag1 || textInfo.Flag2 || textInfo.Flag4 )
							{
								this.WriteFixedRectArray(annotDict, rectBounds);
							}

							if ( writeAll || textInfo.Flag14 || textInfo.Flag13 )
							{
								// The copy is taken before rectBounds is passed to the callout
								// writer, and the Rect is written again after that call. The frame
								// in the appearance therefore uses the box as it stood before the
								// callout, while the Rect entry gets whatever rectBounds holds
								// afterwards.
								adjRectBounds = new ImGearPDFFixedRect(rectBounds.Left, rectBounds.Top, rectBounds.Right, rectBounds.Bottom);
								this.WriteCalloutAnnotation(annotDict, textXML, textXML.Callout, artPage.Orientation, textXML.Bounds, rectBounds, ref strTextNoFonts);
								this.WriteFixedRectArray(annotDict, rectBounds);
							}

							if ( writeAll || textInfo.Flag10 )
							{
								this.WriteAlphaValue(annotDict, textXML.Opacity);
							}

							// This is the difference between the page rotation and the rotation
							// implied by the ART page orientation. A zero difference means the
							// text orientation can be written unchanged.
							Rotation rotation = OrientationHelper.SubtractAngle(this.GetPageRotation(), OrientationHelper.ToPageRotation(artPage.Orientation, true));
							int renderOrientation;

							// When the page is rotated relative to the mark's page, the text
							// orientation is combined with that rotation. The combined value is
							// both written and used for rendering, so the entry and the drawn text
							// agree.
							if ( rotation != Rotation.Deg0 )
							{
								// build angle for orientation and rotation
								ImGearOrientation orientation = ImGearOrientation.CombineModes((ImGearOrientationModes)textXML.Orientation, OrientationHelper.ToOrientationMode(rotation, false));
								this.WriteIntEntry(annotDict, (int)orientation.Value);
								renderOrientation = (int)orientation.Value;
							}
							else
							{
								this.WriteIntEntry(annotDict, textXML.Orientation);
								renderOrientation = textXML.Orientation;
							}

							// The text box is rotated with the same orientation that is written to
							// the dictionary, so the text runs are laid out in the rotated frame.
							ImGearPDFFixedRect textBounds = this.RotatedRect(renderOrientation, textXML.Bounds);

							if ( writeAll || textInfo.Flag9 )
							{
								this.WriteLineColorString(annotDict, textXML.Border);
							}

							if ( writeAll || textInfo.Flag8 )
							{
								this.WriteFillColor(annotDict, textXML.FillColor);
							}
							
							string strText = textXML.Text;

							// check if text is file name
							if ( textXML.TextType == 1 )
							{
								// The text is replaced by the file's contents, decoded as UTF-8,
								// only when the file exists and can be read. A missing file or any
								// read error leaves the path itself as the text.
								try
								{
									if ( File.Exists(textXML.Text) )
									{
										using ( FileStream stream = File.OpenRead(textXML.Text) )
										{
											byte[] textBytes = new byte[stream.Length];
											UTF8Encoding utf8 = new UTF8Encoding(true);

											stream.Read(textBytes, 0, textBytes.Length);
											strText = utf8.GetString(textBytes);
										}
									}
								}
								catch (System.Exception)
								{
								}
							}

							// A single run is built with the mark's font and text color, so the
							// rich text value and the drawn text both carry one uniform style.
							ArrayList arrTextGroups = new ArrayList();
							arrTextGroups.Add(new StyledTextRun(strText, textXML.Font, textXML.TextColor));

							// strText now holds the rich text form built from the runs, not the
							// plain text. Only that form is written below.
							strText = this.BuildRichTextValue(annotDict, arrTextGroups);

							// Flag6 alone rewrites the string entry, but the rich text value above
							// is built on every pass through this branch.
							if ( writeAll || textInfo.Flag6 )
							{
								this.WriteStringEntry(annotDict, strText);
							}

							if ( writeAll || !textInfo.OnlyFirstFlag )
							{
								string strAppearance = string.Empty;
								ImGearPDFBasDict resources = new ImGearPDFBasDict(document, false, 1u);

								this.AppendOpacityState(ref strAppearance, textXML.Opacity, resources);
								this.AppendColor(ref strAppearance, textXML.FillColor);
								this.AppendLineStyle(ref strAppearance, textXML.Border);

								// append callout drawing
								strAppearance = strAppearance + strTextNoFonts;

								// The callout operators were appended just before the frame path,
								// so the callout is drawn first and the box is painted over it.
								this.AppendRectPath(ref strAppearance, textXML.Border!=null?textXML.Border.Width:0, adjRectBounds!=null?adjRectBounds:rectBounds, textXML.FillColor!=null);

								// The rotation name comes from the same renderOrientation used for
								// the text bounds, so the text operators and the rotated box stay
								// in one frame.
								string strOrientationLttr = this.RotationName(renderOrientation);
								this.AppendTextRuns(resources, ref strAppearance, textXML.Border!=null?textXML.Border.Width:0, textBounds, arrTextGroups, strOrientationLttr);

								byte[] bytes = Encoding.ASCII.GetBytes(strAppearance);
								// Encoding.ASCII maps any character above 127 to '?', so the
								// content string has to be pure ASCII by the time it reaches here.
								this.BuildAppearanceStream(annotDict, rectBounds, bytes, resources, null);
								resources.Dispose();
							}

							retVal = true;
						}
					}
				}
			}
			else
			{
				retVal = true;
			}

			return retVal;
		}

		// extract annotation custom data
		public string ReadStringEntry(ImGearPDFAnnotation objPDF)
		{
			// Stays null when the key is absent, or when its value is not a PDF string.
			string strTextEx = null;

			ImGearPDFAtom customDataAtom = new ImGearPDFAtom(ResourceStrings.CustomDataKey());

			using ( ImGearPDFBasDict objDict = (ImGearPDFBasDict)objPDF.GetDictionary() )
			{
				// The key is checked with Known before Get, so a missing key returns null without
				// fetching an object.
				if (objDict.Known(customDataAtom))
				{
					ImGearPDFBasObj objBase = objDict.Get(customDataAtom);

					if ( objBase != null )
					{
						using ( objBase )
						{
							if (objBase is ImGearPDFBasString)
							{
								strTextEx=((ImGearPDFBasString)(objBase)).Value;
							}

							// The fetched object is disposed on leaving the using block; only the
							// extracted string value is returned.
							return strTextEx;
						}
					}
				}

				// Reached when the custom data key is absent.
				return strTextEx;
			}
		}

		// find annotation on the page with the same type and custom data
		public ImGearPDFAnnotation FindMatchingAnnotation(ImGearPDFAnnotation pdfAnnot)
		{
			ImGearPDFAnnotation retMarkup=null;
			ImGearPDFAtom customDataAtom = new ImGearPDFAtom(ResourceStrings.CustomDataKey());

			try
			{
				// Annotations with no custom data string are never matched, and the method returns
				// null for them without scanning the page.
				string strCustomData = this.ReadStringEntry(pdfAnnot);

				// look only with annot with extended text
				if ( strCustomData != null )
				{
					string strType = pdfAnnot.Type.String;

					// The count and each annotation handle are read through native calls. Each
					// call is followed by an error check, and any failure ends up in the catch
					// below, which returns null.
					int iNumAnnots = GetAnnotationCount(NativeHandle);
					base.CheckNativeError(false);

					for ( int iAnnot = 0; iAnnot<iNumAnnots; iAnnot++ )
					{
						IntPtr iptrAnnot = GetAnnotation(NativeHandle, iAnnot);

						base.CheckNativeError(false);

						ImGearPDFAnnotation annot = new ImGearPDFAnnotation(iptrAnnot);

						string strFoundType = annot.Type.String;

						// Only annotations whose type string equals the searched one are opened
						// for a custom data comparison. Each of those is disposed when the using
						// block ends.
						if ( strFoundType == strType )
						{
							using ( annot )
							{
								// get custom data
								string strFoundCustomData = this.ReadStringEntry(annot);

								if ( strFoundCustomData != null && strFoundCustomData == strCustomData)
								{
									retMarkup=pdfAnnot;
									break;
								}
							}
						}
						else if ( ResourceStrings.KeptAnnotationType() != strFoundType )
						{
							// Annotations of a different type are disposed here, except those of
							// the kept type, which are left undisposed.
							annot.Dispose();
						}
					}
				}
			}
			catch
			{
			}

			// Null means no custom data, no match, or a failure during the scan.
			return retMarkup;
		}

		// find markup-annotation that conforms to pdfAnnot and pageXML
		public ImGearPDFAnnotation FindAnnotationInPage(ImGearARTPageXML artPage, ImGearPDFAnnotation pdfAnnot)
		{
			ImGearPDFAnnotation retMarkup=null;

			// get PDF annotation custom data and type
			string strCustomData = this.ReadStringEntry(pdfAnnot);
			// The type string is compared below with a per-kind constant, so a mark kind counts
			// only if its PDF type matches this annotation's.
			string strType = pdfAnnot.Type.String;

			// A page with no groups, or groups with no objects, gives null.
			if ( artPage.ARTGroup != null )
			{
				foreach ( ImGearARTGroupXML artGroupXML in artPage.ARTGroup )
				{
					if ( artGroupXML.Objects != null )
					{
						foreach ( ImGearARTMarkObjectXML artObjXML in artGroupXML.Objects )
						{
							// Reset for each object, so a kind with no handler or a type mismatch
							// is skipped.
							AnnotationHandler markInfo = null;
									
							// find annotation by itemtype and custom data
							switch(artObjXML.ItemElementName)
							{
								case ItemChoiceType.ELLIPSE:
									if ( strType == ResourceStrings.CircleType() )
									{
										markInfo = ((ImGearARTEllipseXML)artObjXML.Item).Mark.InternalData as AnnotationHandler;
									}
									break;

								case ItemChoiceType.IMAGE:
									if ( strType == ResourceStrings.StampType() )
									{
										markInfo = ((ImGearARTImageXML)artObjXML.Item).Mark.InternalData as AnnotationHandler;
									}
									break;

								case ItemChoiceType.LINE:
									if ( strType == ResourceStrings.LineType() )
									{
										markInfo = ((ImGearARTLineXML)artObjXML.Item).Mark.InternalData as AnnotationHandler;
									}
									break;

								case ItemChoiceType.POLYGON:
									if ( strType == ResourceStrings.PolygonType() )
									{
										markInfo = ((ImGearARTPolygonXML)artObjXML.Item).Mark.InternalData as AnnotationHandler;
									}
									break;

								case ItemChoiceType.POLYLINE:
									if ( strType == ResourceStrings.PolyLineType())
									{
										markInfo = ((ImGearARTPolylineXML)artObjXML.Item).Mark.InternalData as AnnotationHandler;
									}
									break;

								case ItemChoiceType.RECTANGLE:
									if ( strType == ResourceStrings.SquareType() )
									{
										markInfo = ((ImGearARTRectangleXML)artObjXML.Item).Mark.InternalData as AnnotationHandler;
									}
									break;

								case ItemChoiceType.RICH_TEXT:
									if ( strType == ResourceStrings.FreeTextType())
									{
										markInfo = ((ImGearARTRichTextXML)artObjXML.Item).Mark.InternalData as AnnotationHandler;
									}
									break;

								case ItemChoiceType.TEXT:
									if ( strType == ResourceStrings.FreeTextType())
									{
										markInfo = ((ImGearARTTextXML)artObjXML.Item).Mark.InternalData as AnnotationHandler;
									}
									break;

								// custom objects not supported
								case ItemChoiceType.CUSTOM:
									// Custom marks never get a handler, so they are never matched.
									break;
							}

							// A match needs a handler and equal custom data strings between the
							// handler's annotation and the searched annotation. The first match
							// found ends both loops.
							if (markInfo != null && this.ReadStringEntry(markInfo.Annotation) == strCustomData)
							{
								retMarkup=pdfAnnot;
								break;
							}
						}
					}

					// Stops the outer group loop once the inner loop has found a match.
					if ( retMarkup != null )
					{
						break;
					}
				}
			}

			return retMarkup;
		}

		/// <summary>
		/// Reads the AnnotationHandler stored in the mark's InternalData for each supported kind.
		/// It returns null for custom marks, for kinds not listed, and when InternalData holds any
		/// other type.
		/// </summary>
		public AnnotationHandler GetMarkData(ImGearARTMarkObjectXML objXML)
		{
			AnnotationHandler markInfo = null;
									
			// get mark information
			switch(objXML.ItemElementName)
			{
				case ItemChoiceType.ELLIPSE:
					markInfo = ((ImGearARTEllipseXML)objXML.Item).Mark.InternalData as AnnotationHandler;
					break;

				case ItemChoiceType.IMAGE:
					markInfo = ((ImGearARTImageXML)objXML.Item).Mark.InternalData as AnnotationHandler;
					break;

				case ItemChoiceType.LINE:
					markInfo = ((ImGearARTLineXML)objXML.Item).Mark.InternalData as AnnotationHandler;
					break;

				case ItemChoiceType.POLYGON:
					markInfo = ((ImGearARTPolygonXML)objXML.Item).Mark.InternalData as AnnotationHandler;
					break;

				case ItemChoiceType.POLYLINE:
					markInfo = ((ImGearARTPolylineXML)objXML.Item).Mark.InternalData as AnnotationHandler;
					break;

				case ItemChoiceType.RECTANGLE:
					markInfo = ((ImGearARTRectangleXML)objXML.Item).Mark.InternalData as AnnotationHandler;
					break;

				case ItemChoiceType.RICH_TEXT:
					markInfo = ((ImGearARTRichTextXML)objXML.Item).Mark.InternalData as AnnotationHandler;
					break;

				case ItemChoiceType.TEXT:
					markInfo = ((ImGearARTTextXML)objXML.Item).Mark.InternalData as AnnotationHandler;
					break;

				// custom objects not supported
				case ItemChoiceType.CUSTOM:
					break;
			}

			// Null here means the caller leaves lock and read-only markers unchanged.
			return markInfo;
		}
	}
}
