/*
 * Builds PDF annotations from ART XML mark objects and writes their dictionary entries and
 * appearance content. UBB through ZBB each cast the mark's item to one shape type, turn its bounds
 * into a fixed rectangle through RCB, create a native annotation through NCB with an atom from
 * CVC.B, and wrap the returned handle. ACB picks a per-shape writer (BCB through HCB) from the
 * mark's element name and then adjusts the low two bits of the annotation's MHB flags from the
 * state LCB returns. Each writer rewrites the annotation only when the mark has no JPC-to-PPC
 * state object, the page's InternalData is not this object, or the state's LB flag is set.
 * Otherwise it returns true at once. A writer gets the annotation dictionary through SHB, sets
 * only the entries whose change flags are on, and rebuilds the content stream with XCB, YCB, ZCB
 * and a shape-specific path writer before handing it to VCB.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.ART;
using ImageGear.ART.XML;
using ImageGear.Vector;
using ImageGear.Processing;

namespace A
{
	internal partial class SPC : ImageGear.Formats.PDF.ImGearPDFObject
	{
		/// <summary>
		/// Creates the annotation for an ellipse mark. B is passed to RCB in the position where ACB
		/// passes the page orientation, and the rectangle RCB produces is returned through C so the
		/// caller can reuse it. The cast throws InvalidCastException if A.Item is not an ellipse,
		/// so callers must select this method by element type.
		/// </summary>
		public ImageGear.Formats.PDF.ImGearPDFAnnotation UBB(ImGearARTMarkObjectXML A, int B, out ImageGear.Formats.PDF.ImGearPDFFixedRect C)
			{
				ImGearARTEllipseXML ellipse = (ImGearARTEllipseXML)A.Item;
				
				C = RCB(ellipse.Bounds.X,	ellipse.Bounds.Y,	ellipse.Bounds.Width, ellipse.Bounds.Height,
						B);
				
				// The native handle is made from S, an atom built from CVC.B(2571), and the
				// computed rectangle. The handle is wrapped only after ER(false) has run.
				IntPtr handle = NCB(
						S, 
						new ImageGear.Formats.PDF.ImGearPDFAtom(CVC.B(2571)).S, 
						C);
				
				this.ER(false);
				
				ImageGear.Formats.PDF.ImGearPDFAnnotation annotation = new ImageGear.Formats.PDF.ImGearPDFAnnotation(handle);
				return annotation;
			}
							
		/// <summary>
		/// Same steps as UBB, but for a line mark and with the atom from CVC.B(2584). ECB later
		/// writes the same CVC.B(2584) value as this annotation's subtype.
		/// </summary>
		public ImageGear.Formats.PDF.ImGearPDFAnnotation VBB(ImGearARTMarkObjectXML A, int B, out ImageGear.Formats.PDF.ImGearPDFFixedRect C)
			{
				ImGearARTLineXML line = (ImGearARTLineXML)A.Item;
				
				C = RCB(line.Bounds.X,	line.Bounds.Y,	line.Bounds.Width, line.Bounds.Height,
						B);
				
				IntPtr handle = NCB(
						S, 
						new ImageGear.Formats.PDF.ImGearPDFAtom(CVC.B(2584)).S, 
						C);
				
				this.ER(false);
				
				ImageGear.Formats.PDF.ImGearPDFAnnotation annotation = new ImageGear.Formats.PDF.ImGearPDFAnnotation(handle);
				
				return annotation;
			}
							
		/// <summary>
		/// Same steps as UBB for a polyline mark, with the atom taken from CVC.B(2593).
		/// </summary>
		public ImageGear.Formats.PDF.ImGearPDFAnnotation WBB(ImGearARTMarkObjectXML A, int B, out ImageGear.Formats.PDF.ImGearPDFFixedRect C)
			{
				ImGearARTPolylineXML polyline = (ImGearARTPolylineXML)A.Item;
				
				C = RCB(polyline.Bounds.X,	polyline.Bounds.Y,	polyline.Bounds.Width, polyline.Bounds.Height,
						B);
				
				IntPtr handle = NCB(
						S, 
						new ImageGear.Formats.PDF.ImGearPDFAtom(CVC.B(2593)).S, 
						C);
				
				this.ER(false);
				
				ImageGear.Formats.PDF.ImGearPDFAnnotation annotation = new ImageGear.Formats.PDF.ImGearPDFAnnotation(handle);
				return annotation;
			}
							
		/// <summary>
		/// Same steps as UBB for a polygon mark. The atom comes from CVC.B(2610), which GCB also
		/// writes as the subtype.
		/// </summary>
		public ImageGear.Formats.PDF.ImGearPDFAnnotation XBB(ImGearARTMarkObjectXML A, int B, out ImageGear.Formats.PDF.ImGearPDFFixedRect C)
			{
				ImGearARTPolygonXML polygon = (ImGearARTPolygonXML)A.Item;
				
				C = RCB(polygon.Bounds.X,	polygon.Bounds.Y,	polygon.Bounds.Width, polygon.Bounds.Height,
						B);
				
				IntPtr handle = NCB(
						S, 
						new ImageGear.Formats.PDF.ImGearPDFAtom(CVC.B(2610)).S, 
						C);
				
				this.ER(false);
				
				ImageGear.Formats.PDF.ImGearPDFAnnotation annotation = new ImageGear.Formats.PDF.ImGearPDFAnnotation(handle);
				return annotation;
			}
							
		/// <summary>
		/// Same steps as UBB for a plain text mark, with the atom taken from CVC.B(2625).
		/// </summary>
		public ImageGear.Formats.PDF.ImGearPDFAnnotation YBB(ImGearARTMarkObjectXML A, int B, out ImageGear.Formats.PDF.ImGearPDFFixedRect C)
			{
				ImGearARTTextXML text = (ImGearARTTextXML)A.Item;
				
				C = RCB(text.Bounds.X,	text.Bounds.Y,	text.Bounds.Width, text.Bounds.Height,
						B);
				
				IntPtr handle = NCB(
						S, 
						new ImageGear.Formats.PDF.ImGearPDFAtom(CVC.B(2625)).S, 
						C);
				
				this.ER(false);
				
				ImageGear.Formats.PDF.ImGearPDFAnnotation annotation = new ImageGear.Formats.PDF.ImGearPDFAnnotation(handle);
				
				return annotation;
			}
							
		/// <summary>
		/// Same steps as YBB for a rich text mark. It uses the same CVC.B(2625) atom, so plain and
		/// rich text marks get annotations of the same kind.
		/// </summary>
		public ImageGear.Formats.PDF.ImGearPDFAnnotation ZBB(ImGearARTMarkObjectXML A, int B, out ImageGear.Formats.PDF.ImGearPDFFixedRect C)
			{
				ImGearARTRichTextXML richText = (ImGearARTRichTextXML)A.Item;
				
				C = RCB(richText.Bounds.X,	richText.Bounds.Y,	richText.Bounds.Width, richText.Bounds.Height,
						B);
				
				IntPtr handle = NCB(
						S, 
						new ImageGear.Formats.PDF.ImGearPDFAtom(CVC.B(2625)).S, 
						C);
				
				this.ER(false);
				
				ImageGear.Formats.PDF.ImGearPDFAnnotation annotation = new ImageGear.Formats.PDF.ImGearPDFAnnotation(handle);
				
				return annotation;
			}
							
		/// <summary>
		/// Writes the appearance for an existing annotation A from mark B on page C. Every shape
		/// except the image computes its rectangle here from the page orientation. D is passed only
		/// to the image writer, which uses it for a background color lookup.
		/// </summary>
		public void ACB(ImageGear.Formats.PDF.ImGearPDFAnnotation A, ImGearARTMarkObjectXML B, ImGearARTPageXML C, object D)
			{
				ImageGear.Formats.PDF.ImGearPDFFixedRect rect = null;
				bool visible = false;
				
				// Bookmark marks and any element type without a case here leave visible false and
				// rect null, and no writer runs. The display-state step below still runs for them.
				switch (B.ItemElementName)
				{
					case ItemChoiceType.Image:
						// The image case reads visibility from the image's own Mark, like the
						// other cases. It passes no rectangle, because BCB computes its own bounds
						// from the image and the page box.
						visible = ((ImGearARTImageXML)B.Item).Mark.Visible;
						
						BCB(A, B, C, D);
						break;
					
					case ItemChoiceType.Rectangle:
						ImGearARTRectangleXML rectangle = (ImGearARTRectangleXML)B.Item;
						visible = rectangle.Mark.Visible;
						
						// Bounds go through RCB with C.Orientation, so the same mark lands in
						// different PDF rectangles on rotated pages. The shape cases below repeat
						// this step with their own bounds.
						rect = RCB(
								rectangle.Bounds.X,
								rectangle.Bounds.Y,
								rectangle.Bounds.Width,
								rectangle.Bounds.Height,
								C.Orientation);
						
						bool rectangleDone = CCB(A, B, C, rect);
						
						break;

					case ItemChoiceType.Ellipse:
						ImGearARTEllipseXML ellipse = (ImGearARTEllipseXML)B.Item;
						visible = ellipse.Mark.Visible;
						
						rect = RCB(
								ellipse.Bounds.X,
								ellipse.Bounds.Y,
								ellipse.Bounds.Width,
								ellipse.Bounds.Height,
								C.Orientation);
						
						DCB(A, B, C, rect);
						
						break;
					
					case ItemChoiceType.Line:
						ImGearARTLineXML line = (ImGearARTLineXML)B.Item;
						visible = line.Mark.Visible;
						
						rect = RCB(
								line.Bounds.X,
								line.Bounds.Y,
								line.Bounds.Width,
								line.Bounds.Height,
								C.Orientation);
						
						ECB(A, B, C, rect);
						
						break;
					
					case ItemChoiceType.Polyline:
						ImGearARTPolylineXML polyline = (ImGearARTPolylineXML)B.Item;
						visible = polyline.Mark.Visible;
						
						rect = RCB(
								polyline.Bounds.X,
								polyline.Bounds.Y,
								polyline.Bounds.Width,
								polyline.Bounds.Height,
								C.Orientation);
						
						bool polylineDone = FCB(A, B, C, rect);
						
						break;
					
					case ItemChoiceType.Polygon:
						ImGearARTPolygonXML polygon = (ImGearARTPolygonXML)B.Item;
						visible = polygon.Mark.Visible;
						
						rect = RCB(
								polygon.Bounds.X,
								polygon.Bounds.Y,
								polygon.Bounds.Width,
								polygon.Bounds.Height,
								C.Orientation);
						
						bool polygonDone = GCB(A, B, C, rect);
						
						break;
					
					case ItemChoiceType.Text:
						ImGearARTTextXML text = (ImGearARTTextXML)B.Item;
						visible = text.Mark.Visible;
						
						rect = RCB(
								text.Bounds.X,
								text.Bounds.Y,
								text.Bounds.Width,
								text.Bounds.Height,
								C.Orientation);
						
						bool textDone = HCB(A, B, C, rect);
						
						break;
					
					case ItemChoiceType.RichText:
						ImGearARTRichTextXML richText = (ImGearARTRichTextXML)B.Item;
						visible = richText.Mark.Visible;
						
						rect = RCB(
								richText.Bounds.X,
								richText.Bounds.Y,
								richText.Bounds.Width,
								richText.Bounds.Height,
								C.Orientation);
						
						bool richTextDone = ICB(A, B, C, rect);

						break;
					
					// Bookmarks produce no appearance at all.
					case ItemChoiceType.Bookmark:
						break;
				}
				
				// A null display state leaves the annotation flags untouched.
				SPC.IPC displayState = LCB(B);
				if (displayState != null)
				{
					// The bits are rewritten only when visible equals "not both C and B". For
					// example, a visible mark with C false and B true gives (true || false) =
					// true, so the bits are updated. A visible mark with both flags set gives
					// false, so the bits are left alone.
					if (visible == (!displayState.C || !displayState.B))
					{
						XQC flags = A.MHB;
						// Clears bit values 1 and 2, then sets bit 2 from C and bit 1 from B. For
						// example, flags 14 with C false and B true becomes 14 & ~3 = 12, then 12
						// | 1 = 13. All other bits are kept.
						flags = (XQC)((int)flags & ~3);
						flags = (XQC)((int)flags | ((displayState.C ? 2 : 0) | (displayState.B ? 1 : 0)));
						A.MHB = flags;
					}
				}
			}
							
		/// <summary>
		/// Writes an image mark's appearance. It loads the embedded or external source, and only a
		/// vector page is turned into a form with a rasterized preview. It returns false when the
		/// dictionary is missing, the source cannot be loaded, or the source is not a vector page
		/// with vector data. It returns true when nothing needed rewriting or the write finished.
		/// </summary>
		public bool BCB(ImageGear.Formats.PDF.ImGearPDFAnnotation A, ImGearARTMarkObjectXML B, ImGearARTPageXML C, object D)
			{
				bool result = false;
				ImGearARTImageXML image = (ImGearARTImageXML)B.Item;
				JPC state = image.Mark.InternalData as JPC;		
				// Unlike the other writers, this check has no separate flag for a new mark. The
				// whole appearance is rebuilt each time any one of the three conditions holds.
				if (state == null || C.InternalData != this || state.LB)
				{			
					// The object from SHB is disposed when this block ends, so dict must not be
					// kept after the method returns.
					using (ImageGear.Formats.PDF.ImGearPDFBasObj obj = A.SHB())
					{
						if (obj != null)
						{
							if (obj is ImageGear.Formats.PDF.ImGearPDFBasDict)
							{
								ImageGear.Formats.PDF.ImGearPDFBasDict dict = (ImageGear.Formats.PDF.ImGearPDFBasDict)obj;

								byte[] data = null;			
								ImageGear.Core.ImGearPage page = null;
					
								// The sources are tried in a fixed order: inline Data, then
								// PagedData chunks, then an external FileName. A mark with none of
								// them leaves page null and the method returns false.
								if (image.Data != null)
								{
									// Read source file as a bunch of bytes saved at the end of the ART file
									using (System.IO.MemoryStream dataStream = new System.IO.MemoryStream(image.Data))
									{
										page = ImageGear.Formats.ImGearFileFormats.D(dataStream, 0);
									}
									data = image.Data;
								}
								else if (image.PagedData != null)
								{
									// Gather source file from chunks
									using (System.IO.MemoryStream pagedStream = new System.IO.MemoryStream())
									{									
										// Chunks are written in array order, so the reassembled
										// bytes match the source file only if DataPart holds the
										// pieces in sequence.
										for (int i = 0; i < image.PagedData.DataPart.Length; i++)
										{
											pagedStream.Write(image.PagedData.DataPart[i], 0, image.PagedData.DataPart[i].Length);
										}
										// The stream is rewound after writing, because reading
										// would otherwise start at the end and find no data.
										pagedStream.Position = 0;
										// Read source file as a bunch of bytes saved at the end of the ART file
										page = ImageGear.Formats.ImGearFileFormats.D(pagedStream, 0);
										// ToArray copies the whole buffer regardless of Position,
										// so the bytes saved for the form match what was just
										// read.
										data = pagedStream.ToArray();
									}
								}
								else if (image.FileName != null)
								{
									// Load source file from an external file
									try
									{
										// Read source file as a bunch of bytes
										using (System.IO.FileStream fileStream = new System.IO.FileStream(image.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
										{
											// checked makes a file longer than int.MaxValue throw
											// OverflowException. The catch below handles it the
											// same way as a missing file.
											int length = checked((int)fileStream.Length);
											
											data = new byte[length];
											int read = fileStream.Read(data, 0, length);
										}
										
										using (System.IO.Stream fileData = new System.IO.MemoryStream(data))
										{							
											page = ImageGear.Formats.ImGearFileFormats.D(fileData, 0);
										}
									}
									catch (System.Exception)
									{
										// Any failure, including open, read or parse errors, is
										// reported as a warning formatted with the file name, and
										// does not throw. page becomes null, so the method goes on
										// to return false.
										ImageGear.Core.ImGearWarning.D((ImageGear.Core.ImGearErrorCodes)27, string.Format(CVC.B(2662), image.FileName));
										page = null;
									}
								}

								// A raster or unrecognized page fails this type test, so no
								// appearance is written and result stays false.
								if (page is ImageGear.Vector.ImGearVectPage)
								{
									ImageGear.Vector.ImGearVectPage vectPage = (ImageGear.Vector.ImGearVectPage)page;
									ImageGear.Vector.ImGearVectorData vectorData = vectPage.VectorData;

									// Do not analyze the vector object searching for include object.
									// The object is a whole page anyway.

				
									if (vectorData != null)
									{
										// Set graphics in the vector data
										vectorData.GraphicsType = (ImageGear.Vector.ImGearVectGraphics)1;
								
										// Set flag to saave options
										A.MHB |= XQC.C;

										// Only an int[,] passed through D sets a background. Any
										// other value, including null, leaves the view's
										// background as it was.
										ImageGear.Vector.ImGearVectorColor backColor = default(ImageGear.Vector.ImGearVectorColor);
										if (D is int[,])
										{
											// The background color is looked up by the mark's ID
											// in the table.
											backColor = PCB((int[,])D, B.ID);
					
											vectorData.GetView(vectorData.ActiveViewIndex).SetBkGnd(backColor);	
										}
							
										// Form object
										TCB(image.Mark, A);
					
										// Set object subtype
										UCB(dict, CVC.B(2723));

										// Set stream as a byte array of the vector document file
										SDB(dict, data, vectorData);
							
										// The dictionary passes through UCB, SDB, TDB and UDB in
										// this order before the preview is drawn.
										this.TDB(dict);

										UDB(dict, vectorData);
							
										// The scale is a filter parameter value, fetched by name
										// from format 13's filter, divided by ImGearPDF.R. It is
										// computed as float division so that fractional scales are
										// kept.
										float scale = (float)((int)ImageGear.Formats.ImGearFileFormats.Filters.Get((ImageGear.Formats.ImGearFormats)13).Parameters.GetByName(CVC.B(2734)).Value/ (float)ImageGear.Formats.PDF.ImGearPDF.R);
														
										int width = ((ImageGear.Core.ImGearPage)vectPage).DIB.Width;
										int height = ((ImageGear.Core.ImGearPage)vectPage).DIB.Height;
					
										// For example, with a scale of 0.5 a 1×1 page truncates to
										// 0×0. The checks below raise each dimension to 1, so
										// Resize is never asked for an empty page.
										int scaledWidth = (int)(width * scale);
										int scaledHeight = (int)(height * scale);
					
										if (scaledWidth < 1)
										{
											scaledWidth = 1;
										}
										if (scaledHeight < 1)
										{
											scaledHeight = 1;
										}
										// The page is shrunk or grown to the scaled size only so
										// that Rasterize produces a preview at that resolution.
										ImageGear.Processing.ImGearProcessing.Resize(vectPage, scaledWidth, scaledHeight, ImageGear.Processing.ImGearInterpolationOptions.GetDefault((ImageGear.Processing.ImGearInterpolations)0));

										ImageGear.Core.ImGearPage rasterPage = ((ImageGear.Core.ImGearVectorPage)vectPage).Rasterize();
										// The page is resized back to its original width and
										// height, so vectPage keeps its size after the raster copy
										// is taken.
										ImageGear.Processing.ImGearProcessing.Resize(vectPage, width, height, ImageGear.Processing.ImGearInterpolationOptions.GetDefault((ImageGear.Processing.ImGearInterpolations)0));
										
										ImageGear.Formats.PDF.ImGearPDFFixedRect bounds = new ImageGear.Formats.PDF.ImGearPDFFixedRect();
										bounds.Left = ImageGear.Formats.PDF.ImGearPDF.IntToFixed(image.Bounds.X);
										// ART Y grows downward, while the PDF rectangle is
										// measured up from the box height. For example, with a
										// height of 792 (as a fixed value), Y = 100 and Height =
										// 50 give Top = 692 and Bottom = 642.
										bounds.Top = this.RAB.Top - this.RAB.Bottom - ImageGear.Formats.PDF.ImGearPDF.IntToFixed(image.Bounds.Y);
										bounds.Right = ImageGear.Formats.PDF.ImGearPDF.IntToFixed(image.Bounds.X + image.Bounds.Width);
										bounds.Bottom = this.RAB.Top - this.RAB.Bottom - ImageGear.Formats.PDF.ImGearPDF.IntToFixed(image.Bounds.Y + image.Bounds.Height);
					
					
										// The image appearance has no drawing operators of its
										// own. VCB receives the empty content together with the
										// rasterized page.
										byte[] content = new byte[0];
					
										// Instanciate a dictionary for filling out GSs
										ImageGear.Formats.PDF.ImGearPDFBasDict resources = new ImageGear.Formats.PDF.ImGearPDFBasDict(Z, false, 1);
					
										VCB(
											dict,
											bounds,
											content,
											resources,
											rasterPage);
					
										// Resources are disposed only after VCB has used them.
										resources.Dispose();
										
										result = true;
									}
								}
							}
						}
					}
				}
				else 
				{
					// No rewrite is needed, and an unchanged mark counts as success.
					result = true;
				}
				return result;
			}
							
		/// <summary>
		/// Rectangle writer. When the mark is not new, each dictionary entry is rewritten only if
		/// its own change flag on the KPC state is set. The appearance stream is rebuilt only when
		/// the mark is new or MB is false. It returns false only when the annotation has no
		/// dictionary.
		/// </summary>
		public bool CCB(ImageGear.Formats.PDF.ImGearPDFAnnotation A, ImGearARTMarkObjectXML B, ImGearARTPageXML C, ImageGear.Formats.PDF.ImGearPDFFixedRect D)
			{
				bool result = false;

				ImGearARTRectangleXML rectangle = (ImGearARTRectangleXML)B.Item;
				KPC state = rectangle.Mark.InternalData as KPC;
				// A mark counts as new when it has no state object, or when its page was last
				// handled by a different object. In either case the change flags cannot be
				// trusted, and every entry is written.
				bool isNew = state == null || C.InternalData != this;
				// When isNew is false, state is known to be non-null here, so reading its flags is
				// safe.
				if (isNew || state.LB)
				{
					using (ImageGear.Formats.PDF.ImGearPDFBasObj obj = A.SHB())
					{
						if (obj != null)
						{
							if (obj is ImageGear.Formats.PDF.ImGearPDFBasDict)
							{
								ImageGear.Formats.PDF.ImGearPDFBasDict dict = (ImageGear.Formats.PDF.ImGearPDFBasDict)obj;
					
								#region Set Mark info
								if (isNew || state.IsVisibilityChanged)
								{
									TCB(rectangle.Mark, A);
								}

								// Set object subtype
								UCB(dict, CVC.B(2759));
					
								#endregion
					
								#region Set Position
								// Position and size share one entry, so a change to either
								// rewrites the rectangle D.
								if (isNew || state.IsPositionChanged || state.IsSizeChanged)
								{
									VEB(dict, D);
								}
								#endregion
					
								#region Set Opacity
								if (isNew || state.IsOpacityChanged)
								{
									LDB(dict, rectangle.Opacity);
								}
								#endregion
								
								#region Set Border
								if (isNew || state.IsBorderChanged)
								{
									PEB(dict, rectangle.Border);
								}
								#endregion
								
								#region Set Fill Color
								if (isNew || state.IsFillColorChanged)
								{
									IEB(dict, rectangle.FillColor);
								}
								#endregion

								// MB true on an existing mark keeps the current appearance stream
								// even when other entries above were updated.
								if (isNew || state.MB == false)
								{
									string content = string.Empty;
					
									// Instanciate a dictionary for filling out GSs
									ImageGear.Formats.PDF.ImGearPDFBasDict resources = new ImageGear.Formats.PDF.ImGearPDFBasDict(Z, false, 1);
					
									// Graphics-state setup goes first (opacity, which may add
									// entries to resources), then fill color, then stroke. The
									// path operators are appended after all of these, so the state
									// they depend on is already set.
									XCB(ref content, rectangle.Opacity, resources);					
									YCB(ref content, rectangle.FillColor);
									ZCB(ref content, rectangle.Border);
									
									// With no border the stroke width is 0, and the last argument
									// tells the path writer whether a fill color exists.
									ADB(ref content, rectangle.Border != null ? rectangle.Border.Width : 0, D, rectangle.FillColor != null);
																
									// The content is encoded as ASCII, so any non-ASCII character
									// the helpers produce becomes '?'.
									byte[] bytes = System.Text.Encoding.ASCII.GetBytes(content);
					
									VCB(
										dict,
										D,
										bytes,
										resources,
										null);
									
									resources.Dispose();							
								}
					
								// Success does not depend on which optional sections ran.
								result = true;
							}
						}
					}
				}
				else
				{
					result = true;
				}
				return result;
			}
							
		/// <summary>
		/// Ellipse writer with the same flow and flags as CCB. It uses LPC state, the subtype from
		/// CVC.B(2778), and BDB for the path.
		/// </summary>
		public bool DCB(ImageGear.Formats.PDF.ImGearPDFAnnotation A, ImGearARTMarkObjectXML B, ImGearARTPageXML C, ImageGear.Formats.PDF.ImGearPDFFixedRect D)
			{
				bool result = false;
				
				ImGearARTEllipseXML ellipse = (ImGearARTEllipseXML)B.Item;
				LPC state = ellipse.Mark.InternalData as LPC;
				bool isNew = state == null || C.InternalData != this;
				if (isNew || state.LB)
				{
					using (ImageGear.Formats.PDF.ImGearPDFBasObj obj = A.SHB())
					{
						if (obj != null)
						{
							if (obj is ImageGear.Formats.PDF.ImGearPDFBasDict)
							{
								ImageGear.Formats.PDF.ImGearPDFBasDict dict = (ImageGear.Formats.PDF.ImGearPDFBasDict)obj;
					
								#region Set Mark info
								if (isNew || state.IsVisibilityChanged)
								{
									TCB(ellipse.Mark, A);
								}

								// Set object subtype
								UCB(dict, CVC.B(2778));
					
								#endregion

								#region Set Position
								if (isNew || state.IsPositionChanged || state.IsSizeChanged)
								{
									VEB(dict, D);
								}
								#endregion
					
								#region Set Opacity
								if (isNew || state.IsOpacityChanged)
								{
									LDB(dict, ellipse.Opacity);
								}
								#endregion
								
								#region Set Border
								if (isNew || state.IsBorderChanged)
								{
									PEB(dict, ellipse.Border);
								}
								#endregion
								
								#region Set Fill Color
								if (isNew || state.IsFillColorChanged)
								{
									IEB(dict, ellipse.FillColor);
								}
								#endregion

								if (isNew || state.MB == false)
								{
									string content = string.Empty;
					
									// Instanciate a dictionary for filling out GSs
									ImageGear.Formats.PDF.ImGearPDFBasDict resources = new ImageGear.Formats.PDF.ImGearPDFBasDict(Z, false, 1);
					
									XCB(ref content, ellipse.Opacity, resources);					
									YCB(ref content, ellipse.FillColor);
									ZCB(ref content, ellipse.Border);
									
									// As for the rectangle, a missing border gives width 0, and
									// whether a fill color exists is passed along.
									BDB(ref content, ellipse.Border != null ? ellipse.Border.Width : 0, D, ellipse.FillColor != null);
								  					
									byte[] bytes = System.Text.Encoding.ASCII.GetBytes(content);
					
									VCB(dict,	D,	bytes,	resources,	null);
									
									resources.Dispose();							
								}
					
								result = true;
							}
						}
					}
				}
				else
				{
					result = true;
				}
				return result;
			}
							
		/// <summary>
		/// Line writer. Position is keyed on IsPointChanged, the stroke on the style, width or
		/// color flags, and the line ends on the head flags. The appearance is drawn against A.Rect
		/// rather than D.
		/// </summary>
		public bool ECB(ImageGear.Formats.PDF.ImGearPDFAnnotation A, ImGearARTMarkObjectXML B, ImGearARTPageXML C, ImageGear.Formats.PDF.ImGearPDFFixedRect D)
			{
				bool result = false;
				
				ImGearARTLineXML line = (ImGearARTLineXML)B.Item;
				MPC state = line.Mark.InternalData as MPC;
				bool isNew = state == null || C.InternalData != this;
				if (isNew || state.LB)
				{
					using (ImageGear.Formats.PDF.ImGearPDFBasObj obj = A.SHB())
					{
						if (obj != null)
						{
							if (obj is ImageGear.Formats.PDF.ImGearPDFBasDict)
							{
								ImageGear.Formats.PDF.ImGearPDFBasDict dict = (ImageGear.Formats.PDF.ImGearPDFBasDict)obj;

								#region Set Mark info
								if (isNew || state.IsVisibilityChanged)
								{
									TCB(line.Mark, A);
								}

								// Set object subtype
								UCB(dict, CVC.B(2584));
								#endregion
					
								#region Set Position
								// The rectangle and the line-end coordinates are written together,
								// because both come from the same points. C.Orientation is used so
								// that the ends match the rotated page.
								if (isNew || state.IsPointChanged)
								{
									VEB(dict, D);
									
									// Set line ends
									BFB(dict, line.Points, C.Orientation);					
								}
								#endregion
					
								#region Set Opacity
								if (isNew || state.IsOpacityChanged)
								{
									LDB(dict, line.Opacity);
								}
								#endregion
								
								#region Set Border
								// The stroke dictionary is built from line.Line and rewritten if
								// any of the three stroke properties changed.
								if (isNew || state.IsStyleChanged
									 || state.IsWidthChanged
									 || state.IsColorChanged)
								{
									PEB(dict, line.Line);
								}
								#endregion
								
								#region Set Fill Color
								if (isNew || state.IsHeadFillColorChanged)
								{
									IEB(dict, line.FillColor);
								}
								#endregion

								#region Set Border Effect
								// Any change to either head's angle, length or type, or to the cap
								// style, rewrites both heads in one call.
								if (isNew || state.IsStartAngleHeadChanged
									 || state.IsStartHeadLengthChanged
									 || state.IsStartHeadTypeChanged
									 || state.IsCapStyleChanged
									 || state.IsEndHeadAngleChanged
									 || state.IsEndHeadLengthChanged
									 || state.IsEndHeadTypeChanged)
								{
									GFB(dict, line.StartHead, line.EndHead);
								}
								#endregion

								// The line width defaults to 1 when there is no Line, unlike the
								// border width of 0 used for closed shapes.
								if (isNew || state.MB == false)
								{
									string content = string.Empty;
					
									ImageGear.Formats.PDF.ImGearPDFBasDict resources = new ImageGear.Formats.PDF.ImGearPDFBasDict(Z, false, 1);
				
									XCB(ref content, line.Opacity, resources);
									YCB(ref content, line.FillColor);
									ZCB(ref content, line.Line);
									
									// The points are mapped into A.Rect, the annotation's current
									// rectangle, which may differ from D.
									CDB(ref content, line.Points, line.Line != null ? line.Line.Width : 1, A.Rect, line.StartHead, line.EndHead);
					
									byte[] bytes = System.Text.Encoding.ASCII.GetBytes(content);
									
									VCB(
										dict,
										A.Rect,
										bytes,
										resources,
										null);
									
									resources.Dispose();							
								}
					
								result = true;
							}
						}
					}
				}
				else
				{
					result = true;
				}
				return result;
			}
							
		/// <summary>
		/// Polyline writer. It follows the ECB flow with NPC state, writes the vertices through
		/// CFB, and has no cap-style flag.
		/// </summary>
		public bool FCB(ImageGear.Formats.PDF.ImGearPDFAnnotation A, ImGearARTMarkObjectXML B, ImGearARTPageXML C, ImageGear.Formats.PDF.ImGearPDFFixedRect D)
			{
				bool result = false;
				
				ImGearARTPolylineXML polyline = (ImGearARTPolylineXML)B.Item;
				NPC state = polyline.Mark.InternalData as NPC;
				bool isNew = state == null || C.InternalData != this;
				if (isNew || state.LB)
				{
					using (ImageGear.Formats.PDF.ImGearPDFBasObj obj = A.SHB())
					{
						if (obj != null)
						{
							if (obj is ImageGear.Formats.PDF.ImGearPDFBasDict)
							{
								ImageGear.Formats.PDF.ImGearPDFBasDict dict = (ImageGear.Formats.PDF.ImGearPDFBasDict)obj;
					
								#region Set Mark info
								if (isNew || state.IsVisibilityChanged)
								{
									TCB(polyline.Mark, A);
								}

								// Set object subtype
								UCB(dict, CVC.B(2787));
								#endregion
								
								#region Set Position
								// The vertex list is rewritten together with the rectangle
								// whenever any point changes.
								if (isNew || state.IsPointChanged)
								{
									VEB(dict, D);
									
									// Set line ends
									CFB(dict, polyline.Points, C.Orientation);
									
								}
								#endregion
					
								#region Set Opacity
								if (isNew || state.IsOpacityChanged)
								{
									LDB(dict, polyline.Opacity);
								}
								#endregion
								
								#region Set Fill Color
								if (isNew || state.IsHeadFillColorChanged)
								{
									IEB(dict, polyline.FillColor);
								}
								#endregion
								
								#region Set Border
								if (isNew || state.IsWidthChanged
									 || state.IsStyleChanged
									 || state.IsColorChanged)
								{
									PEB(dict, polyline.Line);
								}
								#endregion
								
								#region Set Border Effect
								if (isNew || state.IsEndHeadAngleChanged
									 || state.IsEndHeadLengthChanged
									 || state.IsEndHeadTypeChanged
									 || state.IsStartHeadAngleChanged
									 || state.IsStartHeadLengthChanged
									 || state.IsStartHeadTypeChanged)
								{
									GFB(dict, polyline.StartHead, polyline.EndHead);
								}
								#endregion
					
								if (isNew || state.MB == false)
								{
									string content = string.Empty;
					
									ImageGear.Formats.PDF.ImGearPDFBasDict resources = new ImageGear.Formats.PDF.ImGearPDFBasDict(Z, false, 1);
				
									XCB(ref content, polyline.Opacity, resources);					
									YCB(ref content, polyline.FillColor);
									ZCB(ref content, polyline.Line);
									
									// The path is drawn with the line width, defaulting to 1, and
									// both heads, mapped into A.Rect.
									CDB(ref content, polyline.Points, polyline.Line != null ? polyline.Line.Width : 1, A.Rect, polyline.StartHead, polyline.EndHead);

									byte[] bytes = System.Text.Encoding.ASCII.GetBytes(content);
					
									VCB(
										dict,
										A.Rect,
										bytes,
										resources,
										null);
									
									resources.Dispose();							
								}
					
								result = true;
							}
						}
					}
				}
				else
				{
					result = true;
				}
				return result;
			}
							
		/// <summary>
		/// Polygon writer. It uses OPC state, writes vertices through CFB, and closes the path
		/// through GDB with a fill flag.
		/// </summary>
		public bool GCB(ImageGear.Formats.PDF.ImGearPDFAnnotation A, ImGearARTMarkObjectXML B, ImGearARTPageXML C, ImageGear.Formats.PDF.ImGearPDFFixedRect D)
			{
				bool result = false;

				ImGearARTPolygonXML polygon = (ImGearARTPolygonXML)B.Item;
				OPC state = polygon.Mark.InternalData as OPC;
				bool isNew = state == null || C.InternalData != this;
				if (isNew || state.LB)
				{
					using (ImageGear.Formats.PDF.ImGearPDFBasObj obj = A.SHB())
					{
						if (obj != null)
						{
							if (obj is ImageGear.Formats.PDF.ImGearPDFBasDict)
							{
								ImageGear.Formats.PDF.ImGearPDFBasDict dict = (ImageGear.Formats.PDF.ImGearPDFBasDict)obj;
					
								#region Set Mark info
								if (isNew || state.IsVisibilityChanged)
								{
									TCB(polygon.Mark, A);
								}

								// Set object subtype
								UCB(dict, CVC.B(2610));
									
								#endregion
								
								#region Set Position
								if (isNew || state.IsPointChanged)
								{
									VEB(dict, D);
									
									// Set line ends
									CFB(dict, polygon.Points, C.Orientation);
								}
								#endregion
					
								#region Set Opacity
								if (isNew || state.IsOpacityChanged)
								{
									LDB(dict, polygon.Opacity);
								}
								#endregion
								
								#region Set Border
								// The border is rewritten both when it changes and when the points
								// change.
								if (isNew || state.IsBorderChanged
									|| state.IsPointChanged)
								{
									PEB(dict, polygon.Border);
								}
								#endregion
								
								#region Set Fill Color
								if (isNew || state.IsFillColorChanged)
								{
									IEB(dict, polygon.FillColor);
								}
								#endregion
								
								if (isNew || state.MB == false)
								{
									string content = string.Empty;
					
									ImageGear.Formats.PDF.ImGearPDFBasDict resources = new ImageGear.Formats.PDF.ImGearPDFBasDict(Z, false, 1);
				
									XCB(ref content, polygon.Opacity, resources);
									YCB(ref content, polygon.FillColor);
									ZCB(ref content, polygon.Border);
									
									// The border width defaults to 0, and the fill flag is passed
									// so the path writer knows whether a fill color exists.
									GDB(ref content, polygon.Points, polygon.Border != null ? polygon.Border.Width : 0, A.Rect, polygon.FillColor != null);

									byte[] bytes = System.Text.Encoding.ASCII.GetBytes(content);
						
									VCB(
										dict,
										A.Rect,
										bytes,
										resources,
										null);
									
									resources.Dispose();							
								}
					
								result = true;
							}
						}
					}
				}
				else
				{
					result = true;
				}
				return result;
			}
							
		/// <summary>
		/// Text writer. It sets the callout, rotation-aware orientation, border, fill and text
		/// entries. It then builds content with the callout path, the frame path and the text run
		/// inside the rotated text rectangle.
		/// </summary>
		public bool HCB(ImageGear.Formats.PDF.ImGearPDFAnnotation A, ImGearARTMarkObjectXML B, ImGearARTPageXML C, ImageGear.Formats.PDF.ImGearPDFFixedRect D)
			{
				// Remains null unless the callout section runs. The frame below then falls back to
				// D.
				ImageGear.Formats.PDF.ImGearPDFFixedRect calloutRect = null;

				bool result = false;

				// YEB fills this in. It stays empty when the callout is unchanged, so no callout
				// path is drawn in that case.
				string calloutContent = string.Empty;
									
				ImGearARTTextXML textMark = (ImGearARTTextXML)B.Item;
				PPC state = textMark.Mark.InternalData as PPC;
				bool isNew = state == null || C.InternalData != this;
				if (isNew || state.LB)
				{
					using (ImageGear.Formats.PDF.ImGearPDFBasObj obj = A.SHB())
					{
						if (obj != null)
						{
							if (obj is ImageGear.Formats.PDF.ImGearPDFBasDict)
							{
								ImageGear.Formats.PDF.ImGearPDFBasDict dict = (ImageGear.Formats.PDF.ImGearPDFBasDict)obj;
					
								#region Set Mark info
								if (isNew || state.IsVisibilityChanged)
								{
									TCB(textMark.Mark, A);
								}

								// Set object subtype
								UCB(dict, CVC.B(2816));
								#endregion
					
								#region Set Position
								if (isNew || state.IsPositionChanged
										|| state.IsSizeChanged
										|| state.IsOrientationChanged)
								{
									VEB(dict, D);
								}
								#endregion
					
								#region Set Callout
								if (isNew || state.IsCalloutChanged
									|| state.IsPinChanged)
								{
									// A copy of D is taken before YEB runs, so the frame can still
									// be drawn around the box as it was before the callout widened
									// the rectangle.
									calloutRect = new ImageGear.Formats.PDF.ImGearPDFFixedRect(
										D.Left, D.Top, D.Right, D.Bottom);
						
									YEB(dict, textMark, textMark.Callout, C.Orientation, textMark.Bounds, D, ref calloutContent);
				
									// Set the position once again because callout could change the bounding rect
									VEB(dict, D);
								}
								#endregion
					
								#region Set Opacity
								if (isNew || state.IsOpacityChanged)
								{
									LDB(dict, textMark.Opacity);
								}
								#endregion
								
								// The page rotation is combined with the page orientation.
								// Anything other than TQC.A means the mark's own orientation must
								// be rotated to match.
								TQC rotation = SPC.GPC.A(this.OAB, SPC.GPC.C(C.Orientation, true));
								int orientation = 0;
								ImageGear.Formats.PDF.ImGearPDFFixedRect textRect = null;
								string text = null;
								// The orientation written here is the one used later for the text
								// rectangle and the text transform, so these three always agree.
								if (rotation != TQC.A)
								{
									// Mark should be rotated to be the same to page rotation
									ImGearOrientation rotated = ImGearOrientation.L((ImGearOrientationModes)textMark.Orientation, GPC.D(rotation, false));
									// Set form Is rotated flag
									BEB(dict, (int)rotated.Value);

									orientation = (int)rotated.Value;
								}
								else
								{
									BEB(dict, textMark.Orientation);

									orientation = textMark.Orientation;
								}
						
								// The text area comes from the mark bounds laid out for the final
								// orientation, not from D.
								textRect = MCB(orientation, textMark.Bounds);

								#region Set Border
								if (isNew || state.IsBorderChanged)
								{
									QEB(dict, textMark.Border);
								}
								#endregion

								#region Set Fill Color
								if (isNew || state.IsFillColorChanged)
								{
									JEB(dict, textMark.FillColor);
								}
								#endregion
					
								text = textMark.Text;
								// When TextType is 1, the text is treated as a file path and the
								// file's contents are read as UTF-8. If the file is missing or
								// reading fails, the exception is swallowed and the path string
								// itself is used as the text.
								if (textMark.TextType == 1)
								{
									try
									{
										if (System.IO.File.Exists(textMark.Text))
										{
											using (System.IO.FileStream fileStream = System.IO.File.OpenRead(textMark.Text))
											{
												byte[] buffer = new byte[fileStream.Length];
												System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding(true);
												int read = fileStream.Read(buffer, 0, buffer.Length);
												text = encoding.GetString(buffer);
											}
										}
									}
									catch (System.Exception)
									{ 
									}
								}
								
								// Build font data
								ArrayList fonts = new ArrayList();
								// A single font run holds the whole text in the mark's font and
								// color.
								fonts.Add(new HPC(text, textMark.Font, textMark.TextColor));
								// JFB runs every time, because its result is needed both for the
								// text entry and for the appearance run.
								string formattedText = JFB(dict, fonts);

								#region Set Text
								// The formatted text is stored in the dictionary only when the
								// text is new or has changed.
								if (isNew || state.IsTextChanged)
								{
									JDB(dict, formattedText);
								}
								#endregion

								// The content order is graphics state, fill, stroke, then the
								// callout path, then the frame, then the text. Because the text
								// comes last, it is drawn on top.
								if (isNew || state.MB == false)
								{
									string content = string.Empty;
					
									ImageGear.Formats.PDF.ImGearPDFBasDict resources = new ImageGear.Formats.PDF.ImGearPDFBasDict(Z, false, 1);
				
									XCB(ref content, textMark.Opacity, resources);
									YCB(ref content, textMark.FillColor);
									ZCB(ref content, textMark.Border);
									
									content += calloutContent;
									
									// The frame is drawn around calloutRect when the callout was
									// rebuilt, and around D otherwise.
									ADB(ref content, textMark.Border != null ? textMark.Border.Width : 0, calloutRect != null ? calloutRect : D, textMark.FillColor != null);
									
									string transform = null;
									// The transform string comes from the final orientation, so
									// the text run is rotated the same way as textRect.
									transform = WCB(orientation);

									// The text run is inset by the border width (0 when there is
									// no border) and may add font entries to resources before VCB
									// uses them.
									HDB(resources, ref content, textMark.Border != null ? textMark.Border.Width : 0, textRect, fonts, transform);
									
									byte[] bytes = System.Text.Encoding.ASCII.GetBytes(content);
								  					
									VCB(
										dict,
										D,
										bytes,
										resources,
										null);
									
									resources.Dispose();							
								}
					
								result = true;
							}
						}
					}
				}
				else
				{
					// An existing mark with LB clear and no page change is left as it is and
					// reported as success.
					result = true;
				}
				return result;
			}
	}
}
