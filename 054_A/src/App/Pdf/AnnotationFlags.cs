/*
 * Wraps a native PDF page handle through P/Invoke calls into igpdfnu. It exposes the page's
 * rotation, crop box, media box and annotation count, and converts annotations in both directions
 * between the page and ImageGear ART page XML. Export runs through ToArtPageXml, which sends each
 * annotation to a Build* helper chosen by its subtype string. Import runs ApplyChanges, then
 * ApplyPageChanges or ApplyMarksDirect, then ApplyMark, which pairs a Create*Annotation call with
 * a Write*Appearance call before adding the annotation to the page. Markup exported here carries
 * this instance in InternalData, so a later import can tell it came from the same page and sync
 * against it. Every native call is followed by CheckNativeError, and wrapped members pass caught
 * exceptions to ThrowNativeError.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using ImageGear.Core;
using ImageGear.Formats.PDF;
using Core;

namespace App.Pdf
{
	/// <summary>
	/// The <see cref="AnnotationFlags"/> class represents a PDF page.
	/// </summary>
	internal partial class AnnotationFlags: ImGearPDFObject
	{
		// DLL import

		[DllImport("igpdfnu", EntryPoint="CPDPage_GetAnnotationCount")]
		private static extern int GetAnnotationCount(IntPtr hPage);

		[DllImport("igpdfnu", EntryPoint="CPDPage_GetRotation")]
		private static extern short GetRotation(IntPtr hPage);

		[DllImport("igpdfnu", EntryPoint="CPDPage_SetRotation")]
		private static extern void SetRotation(IntPtr hPage, short nRotation);

		/// <summary>
		/// The rectangle is marshalled In/Out as a pointer to the managed object, so the native
		/// side writes the crop box into the instance the caller passes in.
		/// </summary>
		[DllImport("igpdfnu", EntryPoint="CPDPage_GetCropBox")]
		private static extern void GetCropBox(IntPtr hPage, [In, Out,
			MarshalAs(UnmanagedType.LPStruct)] ImGearPDFFixedRect cropBox);

		[DllImport("igpdfnu", EntryPoint="CPDPage_SetCropBox")]
		private static extern void SetCropBox(IntPtr hPage, 
			ImGearPDFFixedRect cropBox);

		/// <summary>
		/// In/Out marshalling lets the native call fill the caller's rectangle object in place; the
		/// MediaBox getter relies on this.
		/// </summary>
		[DllImport("igpdfnu", EntryPoint="CPDPage_GetMediaBox")]
		private static extern void GetMediaBox(IntPtr hPage, [In, Out]
			ImGearPDFFixedRect mediaBox);

		[DllImport("igpdfnu", EntryPoint="CPDPage_SetMediaBox")]
		private static extern void SetMediaBox(IntPtr hPage,
			[In] ImGearPDFFixedRect mediaBox);

		/// <summary>
		/// Used by the Open constructor to attach this wrapper to an existing page at the given
		/// index.
		/// </summary>
		[DllImport("igpdfnu", EntryPoint="CPDPage_Acquire")]
		private static extern IntPtr Acquire(IntPtr hPDDoc, int nPageIndex);

		/// <summary>
		/// Used by the CreateNew constructor to create a page in the document with the given media
		/// box.
		/// </summary>
		[DllImport("igpdfnu", EntryPoint="CPDPage_Create")]
		private static extern IntPtr Create(IntPtr hPDDocument,
			int nPageIndex, [In] ImGearPDFFixedRect mediaBox);
		
		[DllImport("igpdfnu", EntryPoint="CPDPage_Delete")]
		private static extern void Delete(IntPtr hPage);

		[DllImport("igpdfnu", EntryPoint="CPDPage_CreateAnnotation")]
		private static extern IntPtr CreateAnnotation(IntPtr hPage, 
			IntPtr hPDSubtype, [In] ImGearPDFFixedRect mediaBox);

		[DllImport("igpdfnu", EntryPoint="CPDPage_AddAnnotation")]
		private static extern void AddAnnotation(IntPtr hPage, 
			int nIndex, IntPtr newPDAnnotation);

		[DllImport("igpdfnu", EntryPoint="CPDPage_GetAnnotation")]
		private static extern IntPtr GetAnnotation(IntPtr hPage, int nIndex);

		[DllImport("igpdfnu", EntryPoint="CPDPage_RemoveAnnotation")]
		private static extern void RemoveAnnotation(IntPtr hPage, 
			int nIndex);

		/// <summary>
		/// ReleaseNative calls Release and then Delete on the same handle, in that order.
		/// </summary>
		[DllImport("igpdfnu", EntryPoint="CPDPage_Release")]
		private static extern void Release(IntPtr hPage);

		[DllImport("igpdfnu", EntryPoint="CPDPage_DrawToMem")]
		private static extern int DrawToMem(IntPtr hPage, 
			ImGearPDFSmoothFlags smoothFlags, UInt32 renderFlags, 
			ref ImGearRect prectDraw, UInt32 color, 
			[MarshalAs(UnmanagedType.LPArray)] Byte[] image, int width, 
			int height, int scanLineWidthInBytes);

		[DllImport("igpdfnu", EntryPoint="CPDPage_RenderTileToMemory")]
		private static extern int RenderTileToMemory(IntPtr hPage,
			ImGearPDFSmoothFlags smoothFlags, UInt32 renderFlags,
			ref ImGearDoubleRectangle imageRect,
			[MarshalAs(UnmanagedType.LPArray)] Byte[] image, int scanLineWidthInBytes,
			double pageWidth, double pageHeight);

		[DllImport("igpdfnu", EntryPoint="CPDPage_DrawToDC")]
		private static extern void DrawToDC(IntPtr hPage, 
			ref ImGearRect prectSource, ref ImGearRect prectDest,
			UInt32 oleflags, IntPtr hSrcDC, IntPtr hdcDest, 
			IntPtr renderOptions, UInt32 renderFlags, int metafileWidth, 
			int metafileHeight, int nBPP, bool bOverlaps, UInt32 oleJobInfo, 
			UInt32 paletteMapFlags, UInt32 berr);

		[DllImport("igpdfnu", EntryPoint="CPDPage_DrawToBitmapBuffer")]
		private static extern void DrawToBitmapBuffer(IntPtr hPage, 
			ref ImGearRect prectSource, ref ImGearRect prectDest, UInt32 oleflags, 
			IntPtr hFillColor, [MarshalAs(UnmanagedType.LPArray)] byte[] image, 
			int widthInBytes, IntPtr renderOptions, UInt32 renderFlags, 
			int metafileWidth, int metafileHeight, int nBPP, bool bOverlaps, 
			UInt32 paletteMapFlags, UInt32 berr);

		[DllImport("igpdfnu", EntryPoint="CPDPage_DrawToBitmapBufferEx")]
		private static extern void DrawToBitmapBufferEx(IntPtr hPage,
			ref ImGearRect prectSource, ref ImGearRect prectDraw, ref ImGearRect prectDest,
			UInt32 oleFlags, IntPtr hFillColor, [MarshalAs(UnmanagedType.LPArray)] byte[] image,
			int widthInBytes, IntPtr renderOptions, UInt32 renderFlags,
			int metafileWidth, int metafileHeight, int nBPP, bool bOverlaps,
			UInt32 paletteMapFlags, UInt32 berr);

		[DllImport("igpdfnu", EntryPoint="CPDPage_GetFlippedMatrix")]
		private static extern void GetFlippedMatrix(IntPtr hPage,
			[In, Out] ImGearPDFFixedMatrix matrix);

		[DllImport("igpdfnu", EntryPoint="CPDPage_GetDefaultMatrix")]
		private static extern void GetDefaultMatrix(IntPtr hPage,
			[In, Out] ImGearPDFFixedMatrix matrix);

		[DllImport("igpdfnu", EntryPoint="CPDPage_Rotate90")]
		private static extern void Rotate90(IntPtr hPage);

		[DllImport("igpdfnu", EntryPoint="CPDPage_AcquireContent")]
		private static extern IntPtr AcquireContent(IntPtr hPage);

		[DllImport("igpdfnu", EntryPoint="CPDPage_SetContent")]
		private static extern bool SetContent(IntPtr hPage);

		[DllImport("igpdfnu", EntryPoint="CPDPage_ReleaseContent")]
		private static extern void ReleaseContent(IntPtr hPage);

		[DllImport("igpdfnu", EntryPoint="CPDPage_GetDictionary")]
		private static extern void GetDictionary(IntPtr hPage, ref IntPtr dictionary);

		[DllImport("igpdfnu", EntryPoint="CPDPage_SetPDPage")]
		private static extern void SetPDPage(IntPtr hPage, IntPtr hPDPage);

		[DllImport("igpdfnu", EntryPoint="CPDPage_ResetDisplayCache")]
		private static extern void ResetDisplayCache(IntPtr hPage);

		/// <summary>
		/// Gets or sets the number of the page in the document. 
		/// </summary>
		public int PageNumber
		{
			get { return pageNumber; }
			set { pageNumber = value; }
		}

		/// <summary>
		/// Gets the document that this page belongs to. 
		/// </summary>
		public PdfDocument Document
		{
			get { return document; }
		}

		/// <summary>
		/// Gets the number of annotations on the page. 
		/// </summary>
		public int CountAnnotations() 
		{
			int ret = 0;
			try
			{
				// Reads the count straight from the native page, so it reflects annotations added
				// or removed by ApplyMark or RemoveUnmatchedAnnotations.
				ret = GetAnnotationCount(NativeHandle);
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
			return ret;
		}

		/// <summary>
		/// Gets page rotation. The value specifies the clockwise rotation
		/// that should be applied at page display time. 
		/// </summary>
		public Rotation GetPageRotation() 
		{
			// Stays Deg0 for any native value other than 90, 180 or 270; for example, 0 or an
			// unexpected 45 both return Deg0.
			Rotation ret = Rotation.Deg0;
			try
			{
				short nRotation = GetRotation(NativeHandle);
				CheckNativeError(false);
			
				// Maps degrees to enum members explicitly instead of casting, so an unlisted
				// number cannot become an undefined enum value.
				switch (nRotation)
				{
					case 90:
					ret = Rotation.Deg90;
					break;
					case 180:
					ret = Rotation.Deg180;
					break;
					case 270:
					ret = Rotation.Deg270;
					break;
				}
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
			return ret;
		}

		/// <summary>
		/// Sets page rotation. 
		/// </summary>
		public void SetPageRotation(Rotation value) 
		{
			try
			{
				// Unlike the getter, this passes the enum's underlying integer as-is, so the
				// native side receives whatever number the Rotation member holds.
				SetRotation(NativeHandle, (short)value);
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
		}

		/// <summary>
		/// Gets or sets the rectangle to which page contents are clipped.
		/// The Crop Box may not extend beyond the Media Box. If the Crop Box
		/// is omitted, it defaults to the Media Box. 
		/// </summary>
		public ImGearPDFFixedRect CropBox
		{
			get
			{
				// A fresh rectangle is created so the native call has an object to fill through
				// In/Out marshalling.
				ImGearPDFFixedRect ret = new ImGearPDFFixedRect();
				try
				{
					GetCropBox(NativeHandle, ret);
					CheckNativeError(false);
				}
				catch(Exception e)
				{
					ThrowNativeError(e);
				}
				return ret;
			}
			set
			{
				try
				{
					// The value goes straight to the native page and is not checked against the
					// media box here.
					SetCropBox(NativeHandle, value);
					CheckNativeError(false);
				}
				catch(Exception e)
				{
					ThrowNativeError(e);
				}
			}
		}

		/// <summary>
		/// Gets or sets the rectangle representing the size of the page.
		/// The Media Box can be inheritable (extracted from the declaration of the
		/// page's context for example). If the Media Box is not specified, the value 
		/// is returned from the page context. In this case the set operation does
		/// not affect the value. To set an actual value, page context must not contain
		/// any value for the Media Box.
		/// </summary>
		public ImGearPDFFixedRect MediaBox
		{
			get
			{
				// Filled in place by GetMediaBox; the returned object is new on each call, so
				// changing it does not change the page.
				ImGearPDFFixedRect ret = new ImGearPDFFixedRect();
				try
				{
					GetMediaBox(NativeHandle, ret);
					CheckNativeError(false);
				}
				catch(Exception e)
				{
					ThrowNativeError(e);
				}
				return ret;
			}
			set
			{
				try
				{
					// The summary notes that an inherited media box can ignore this set; the
					// wrapper does not detect that case.
					SetMediaBox(NativeHandle, value);
					CheckNativeError(false);
				}
				catch(Exception e)
				{
					ThrowNativeError(e);
				}
			}
		}

		/// <summary>
		/// Set only in the constructors and read through Document.
		/// </summary>
		private PdfDocument document; 
		/// <summary>
		/// Open stores the index it was given, while CreateNew stores that index plus one, so what
		/// this holds depends on which factory made the instance.
		/// </summary>
		private int pageNumber;
		private const int LargeGap = 30;
		private const int SmallGap = 9;
		private const int MediumGap = 6;
		private const int NegativeOffset = -6;

		/// <summary>
		/// This method is used internally.
		/// </summary>
		public static AnnotationFlags Open(PdfDocument document, int pageNumber)
		{
			return new AnnotationFlags(document, pageNumber);
		}

		private AnnotationFlags(PdfDocument document, int pageNumber) {

			// The native handle is acquired and checked before the fields are assigned, so a
			// failed acquire leaves document and pageNumber unset.
			NativeHandle = Acquire(document.NativeHandle, pageNumber);
			CheckNativeError(false);

			this.document = document;
			this.pageNumber = pageNumber;
		}

		/// <summary>
		/// This method is used internally.
		/// </summary>
		public static AnnotationFlags CreateNew(PdfDocument document, int pageNumber,
			ImGearPDFFixedRect mediaBox)
		{
			return new AnnotationFlags(document, pageNumber, mediaBox);
		}

		private AnnotationFlags(PdfDocument document, int pageNumber, ImGearPDFFixedRect mediaBox) 
		{
			// Creates a new native page at the given index using the supplied media box.
			NativeHandle = Create(document.NativeHandle, pageNumber, mediaBox);
			CheckNativeError(false);

			this.document = document;
			// For example, CreateNew(doc, 4, box) stores 5, whereas Open(doc, 4) stores 4.
			this.pageNumber = pageNumber + 1;
		}

		/// <summary>
		/// Releases and then deletes the native page. Any exception from either call is swallowed,
		/// so tearing down never propagates an error to the caller.
		/// </summary>
		internal override void ReleaseNative()
		{
			try
			{
				Release(NativeHandle);

				Delete(NativeHandle);
			}
			catch(Exception){}
		}

		private static float ToPoints(float a) 
		{
			// Scales by two thirds; for example, 150 becomes 100.
			return a * 2f / 3f;
		}

		private static float FromPoints(float a) 
		{
			// The exact inverse of ToPoints: 100 becomes 150, and FromPoints(ToPoints(x)) returns
			// x up to float rounding.
			return a * 3f / 2f;
		}

		/// <summary>
		/// This method is used internally.
		/// </summary>
		public object ToArtPageXml()
		{
			//Group
			ImageGear.ART.XML.ImGearARTPageXML markup = new ImageGear.ART.XML.ImGearARTPageXML();
			// Derives the XML orientation from the page's current rotation, so rotated pages
			// export with a matching orientation mode.
			markup.Orientation = (int)OrientationHelper.ToOrientationMode(GetPageRotation(), true);

			// Every annotation goes into a single group, named from the resource strings.
			markup.ARTGroup = new ImageGear.ART.XML.ImGearARTGroupXML[1];
			// Tags the markup with this instance. ApplyChanges and ApplyMarks compare InternalData
			// by reference to decide whether the markup describes this same page.
			markup.InternalData = this;

			ImageGear.ART.XML.ImGearARTGroupXML group = new ImageGear.ART.XML.ImGearARTGroupXML();
			group.Name = hb.ResourceStrings.LayerName();
			markup.ARTGroup[0] = group;

			// The count is read once, so the loop covers exactly the annotations that exist when
			// export starts.
			int num_objects = GetAnnotationCount(NativeHandle);
			CheckNativeError(false);

			List<ImageGear.ART.XML.ImGearARTMarkObjectXML> objects = new List<ImageGear.ART.XML.ImGearARTMarkObjectXML>(num_objects);
			for (int i = 0 ; i < num_objects; i++)
			{
				// A null handle for an index is skipped without producing an object.
				IntPtr pdAnot = GetAnnotation(NativeHandle, i);
				CheckNativeError(false);

				if (pdAnot != IntPtr.Zero)
				{
					ImGearPDFAnnotation annot = new ImGearPDFAnnotation(pdAnot);

					// Only dictionary entries are converted, but any non-null object returned is
					// disposed at the end of this block.
					ImGearPDFBasObj data = annot.GetDictionary();
					if (data != null)
					{
						if (data is ImGearPDFBasDict) 
						{
							ImGearPDFBasDict d = (ImGearPDFBasDict)data;

							// Stays at its default with item null when the subtype matches none of
							// the branches below, and such annotations are left out of the markup.
							ImageGear.ART.XML.ItemChoiceType typeMarkup = 0;
							object item = null;
							String subtypeString = annot.Type.String;
							if (subtypeString == hb.ResourceStrings.ImageSubtype())
							{
								item = BuildImage(annot, d);
								typeMarkup = ImageGear.ART.XML.ItemChoiceType.IMAGE;
							}
							else if (subtypeString == hb.ResourceStrings.RectangleSubtype())
							{
								item = BuildRectangle(annot, d);
								typeMarkup = ImageGear.ART.XML.ItemChoiceType.RECTANGLE;
							}
							else if (subtypeString == hb.ResourceStrings.EllipseSubtype())
							{
								item = BuildEllipse(annot, d);
								typeMarkup = ImageGear.ART.XML.ItemChoiceType.ELLIPSE;
							}
							else if (subtypeString == hb.ResourceStrings.LineSubtype())
							{
								item = BuildLine(annot, d);
								typeMarkup = ImageGear.ART.XML.ItemChoiceType.LINE;
							}
							else if (subtypeString == hb.ResourceStrings.PolylineSubtype())
							{
								item = BuildPolyline(annot, d);
								typeMarkup = ImageGear.ART.XML.ItemChoiceType.POLYLINE;
							}
							else if (subtypeString == hb.ResourceStrings.PolygonSubtype())
							{
								item = BuildPolygon(annot, d);
								typeMarkup = ImageGear.ART.XML.ItemChoiceType.POLYGON;
							}
							else if (subtypeString == hb.ResourceStrings.FreeTextSubtype())
							{
								// Free text is the only subtype that needs its rich-text runs
								// parsed first; BuildText uses only the first run.
								ArrayList font_info = ParseRichTextRuns(d);
								item = BuildText(annot, d, font_info);
								typeMarkup = ImageGear.ART.XML.ItemChoiceType.TEXT;
							}
							if (item != null)
							{
								// ID is the annotation's page index, so IDs have gaps where
								// annotations were skipped. For example, if index 1 is an
								// unsupported subtype, the IDs are 0, 2 and 3.
								objects.Add(new ImageGear.ART.XML.ImGearARTMarkObjectXML(){
									ID = i,
									CoordinatesType = 1,
									Item = item,
									ItemElementName = typeMarkup
								});
							}
						}
						// Disposes the dictionary whether or not it produced an object.
						data.Dispose();
					}
				}
			}

			group.Objects = objects.ToArray();

			return markup;
		}

		/// <summary>
		/// Gets the image from annotation
		/// </summary>
		private ImageGear.ART.XML.ImGearARTImageXML BuildImage(ImGearPDFAnnotation annot, ImGearPDFBasDict d)
		{
			// Returns null when the dictionary has no image-data entry, and ToArtPageXml then
			// drops the annotation.
			ImageGear.ART.XML.ImGearARTImageXML result = null;

			if (d.Known(new ImGearPDFAtom(hb.ResourceStrings.ImageDataKey())))
			{
				result = new ImageGear.ART.XML.ImGearARTImageXML();
				result.Mark = CreateMarkup(annot, 606);
				result.Bounds = ReadAnnotationRect(annot, d, this.CropBox);
				// Adding one to each side keeps the ratio finite when a dimension is zero. For
				// example, a width of 99 and a height of 49 give 100 / 50 = 2.0, and a height of 0
				// divides by 1.
				result.AspectRatio = (double)((double)result.Bounds.Width + 1) / ((double)result.Bounds.Height + 1);

				// The entry is cast to a stream: an entry of another type throws
				// InvalidCastException, and a null entry makes tmpObj.Value throw. The using block
				// disposes the stream after the color and transform are read.
				using (ImGearPDFBasStream tmpObj = (ImGearPDFBasStream)d.Get(new ImGearPDFAtom(hb.ResourceStrings.ImageDataKey())))
				{
					Byte[] data_array = tmpObj.Value;
					// Data under 262144 bytes is cloned into Data as one array. Anything at or
					// above that size goes into PagedData in chunks of 262144, so exactly 262144
					// bytes gives one full chunk.
					if (data_array.Length < 262144)
					{
						result.PagedData = null;
						result.Data = (Byte[])data_array.Clone();
					}
					else
					{
						result.Data = null;
						result.PagedData = new ImageGear.ART.XML.ImGearBigByteArrayPage();
						// Rounds up to whole chunks. For example, 600000 bytes give (600000 +
						// 262143) / 262144 = 3 chunks.
						result.PagedData.DataPart = new Byte[(data_array.Length + 262143) / 262144][];

						int offset = 0;

						for (int i = 0; i < result.PagedData.DataPart.Length; i++)
						{
							// Only the last chunk can be shorter. In the 600000-byte case the
							// chunks are 262144, 262144 and 75712 bytes.
							int dataCurSize = Math.Min(262144, data_array.Length - offset);
							result.PagedData.DataPart[i] = new Byte[dataCurSize];

							Array.Copy(data_array, offset, result.PagedData.DataPart[i], 0, dataCurSize);

							// Advances by a full chunk even after the short final chunk; the loop
							// ends there, so the overshoot is never used.
							offset += 262144;
						}
					}

					// Set the color for xml format
					IImGearRGBQuad c = new ImGearRGBQuad(0, 0, 0, 255);
					// The color object starts as ImGearRGBQuad(0, 0, 0, 255) and is passed with
					// the dictionary to ReadNestedColor before BuildTransformString combines it
					// with the stream.
					ReadNestedColor(d, c);
					result.Mark.UserData = BuildTransformString(tmpObj, c);
					// Alignment values are fixed for every exported image rather than read from
					// the annotation.
					result.AlignmentH = 16;
					result.AlignmentV = 1;
				}
			}

			return result;
		}

		/// <summary>
		/// Gets the rectangle from annotation
		/// </summary>
		private ImageGear.ART.XML.ImGearARTRectangleXML BuildRectangle(ImGearPDFAnnotation annot, ImGearPDFBasDict d)
		{
			// Rectangles and ellipses are built identically except for the markup code and the XML
			// type. Bounds are taken relative to the page's current crop box.
			return new ImageGear.ART.XML.ImGearARTRectangleXML(){
				Mark = CreateMarkup(annot, 600),
				Bounds = ReadAnnotationRect(annot, d, this.CropBox),
				Opacity = ReadAlphaValue(d),
				Border = ReadLine(d),
				FillColor = ReadStrokeColor(d)
			};
		}

		/// <summary>
		/// Gets the ellipse from annotation
		/// </summary>
		private ImageGear.ART.XML.ImGearARTEllipseXML BuildEllipse(ImGearPDFAnnotation annot, ImGearPDFBasDict d)
		{
			return new ImageGear.ART.XML.ImGearARTEllipseXML(){
				Mark = CreateMarkup(annot, 601),
				Bounds = ReadAnnotationRect(annot, d, this.CropBox),
				Opacity = ReadAlphaValue(d),
				Border = ReadLine(d),
				FillColor = ReadStrokeColor(d)
			};
		}

		/// <summary>
		/// Gets the line from annotation
		/// </summary>
		private ImageGear.ART.XML.ImGearARTLineXML BuildLine(ImGearPDFAnnotation annot, ImGearPDFBasDict d)
		{
			ImageGear.ART.XML.ImGearARTLineXML result = new ImageGear.ART.XML.ImGearARTLineXML();
			result.Mark = CreateMarkup(annot, 3);
			// Line points are read relative to the crop box, and the bounds come from those points
			// rather than from the annotation rectangle.
			result.Points = ReadLinePoints(d, this.CropBox);
			result.Bounds = BoundsFromCorners(result.Points);
			result.Opacity = ReadAlphaValue(d);
			result.Line = ReadLine(d);
			// Line must be assigned before the heads are read, because both ReadLineEndings calls
			// scale by result.Line.Width; 0u selects the start ending and 1u the end ending.
			result.StartHead = ReadLineEndings(d, 0u, result.Line.Width);
			result.EndHead = ReadLineEndings(d, 1u, result.Line.Width);
			result.FillColor = ReadStrokeColor(d);
			return result;
		}

		/// <summary>
		/// Gets the polyline from annotation
		/// </summary>
		private ImageGear.ART.XML.ImGearARTPolylineXML BuildPolyline(ImGearPDFAnnotation annot, ImGearPDFBasDict d)
		{
			ImageGear.ART.XML.ImGearARTPolylineXML result = new ImageGear.ART.XML.ImGearARTPolylineXML();
			result.Mark = CreateMarkup(annot, 502);
			result.Points = ReadPolylinePoints(d, this.CropBox);
			// Polylines take their bounds from BoundingRectOfPoints over every point, whereas
			// BuildLine uses BoundsFromCorners.
			result.Bounds = BoundingRectOfPoints(result.Points);
			result.Opacity = ReadAlphaValue(d);
			result.Line = ReadLine(d);
			result.StartHead = ReadLineEndings(d, 0u, result.Line.Width);
			result.EndHead = ReadLineEndings(d, 1u, result.Line.Width);
			result.FillColor = ReadStrokeColor(d);
			return result;
		}

		/// <summary>
		/// Gets the polygon from annotation
		/// </summary>
		private ImageGear.ART.XML.ImGearARTPolygonXML BuildPolygon(ImGearPDFAnnotation annot, ImGearPDFBasDict d)
		{
			// Same point and bounds handling as BuildPolyline, but with no line heads, and the
			// stroke goes into Border instead of Line.
			ImageGear.ART.XML.ImGearARTPolygonXML result = new ImageGear.ART.XML.ImGearARTPolygonXML();
			result.Mark = CreateMarkup(annot, 604);
			result.Points = ReadPolylinePoints(d, this.CropBox);
			result.Bounds = BoundingRectOfPoints(result.Points);
			result.Opacity = ReadAlphaValue(d);
			result.Border = ReadLine(d);
			result.FillColor = ReadStrokeColor(d);
			return result;
		}

		/// <summary>
		/// Gets the text from annotation
		/// </summary>
		private ImageGear.ART.XML.ImGearARTTextXML BuildText(ImGearPDFAnnotation annot, ImGearPDFBasDict d, ArrayList info)
		{
			ImageGear.ART.XML.ImGearARTTextXML result = new ImageGear.ART.XML.ImGearARTTextXML();
			result.Mark = CreateMarkup(annot, 605);
			// Bounds must be assigned first because ReadCalloutPoints receives result.Bounds.
			result.Bounds = ReadAnnotationRect(annot, d, this.CropBox);
			result.Callout = ReadCalloutPoints(d, this.CropBox, result.Bounds);
			result.Opacity = ReadAlphaValue(d);
			result.Orientation = ReadIntEntry(d);
			result.Border = ReadLineFromContent(d);
			result.FillColor = ReadFillColor(d);

			// Only the first styled run supplies the font, text and color; later runs are ignored.
			// With no runs, those three fields keep their defaults.
			if (info.Count > 0)
			{
				result.Font = ((StyledTextRun)info[0]).Font;
				// Carriage returns become line feeds; for example, "a\rb" becomes "a\nb".
				result.Text = ((StyledTextRun)info[0]).Text.Replace('\r', '\n');
				result.TextColor = ((StyledTextRun)info[0]).Color;
			}

			return result;
		}

		/// <summary>
		/// This method is used internally.
		/// </summary>
		public void ApplyChanges(object markup, object data)
		{
			// Markup of any other type is ignored without error.
			if (markup is ImageGear.ART.XML.ImGearARTPageXML)
			{
				ImageGear.ART.XML.ImGearARTPageXML m = (ImageGear.ART.XML.ImGearARTPageXML)markup;
				// Markup exported from this instance is synced, which removes annotations that are
				// missing from it. Markup from elsewhere only has its marks appended as new
				// annotations.
				if ((object)m.InternalData == (object)this)
					ApplyPageChanges(m, data);
				else
					ApplyMarksDirect(m, data);
			}
		}

		/// <summary>
		/// This method is used internally.
		/// </summary>
		public void ApplyPageChanges(ImageGear.ART.XML.ImGearARTPageXML markup, object data)
		{
			// Removal runs first, so it checks only the annotations that already existed and not
			// the ones ApplyMarks is about to add.
			RemoveUnmatchedAnnotations(markup);
			ApplyMarks(markup, data); 
		}

		/// <summary>
		/// This method is used internally.
		/// </summary>
		public void RemoveUnmatchedAnnotations(ImageGear.ART.XML.ImGearARTPageXML xml)
		{
			int num_annot = GetAnnotationCount(NativeHandle);
			CheckNativeError(false);

			// Walks backwards so that removing index i does not shift indices still to be visited.
			// For example, with five annotations, removing index 3 moves only index 4, which has
			// already been checked.
			for (int i = num_annot - 1 ; i >= 0; i--)
			{
				IntPtr pdAnot = GetAnnotation(NativeHandle, i);
				CheckNativeError(false);

				ImGearPDFAnnotation annot = new ImGearPDFAnnotation(pdAnot);

				// Only the seven subtypes that export handles can be removed. The retained subtype
				// is never removed and its wrapper is not disposed, while every other wrapper is
				// disposed after the check.
				bool supported = false;
				bool dispose = true;
				String subtypeString = annot.Type.String;
				if (subtypeString == hb.ResourceStrings.ImageSubtype()
					|| subtypeString == hb.ResourceStrings.RectangleSubtype()
					|| subtypeString == hb.ResourceStrings.EllipseSubtype()
					|| subtypeString == hb.ResourceStrings.LineSubtype()
					|| subtypeString == hb.ResourceStrings.PolylineSubtype()
					|| subtypeString == hb.ResourceStrings.PolygonSubtype()
					|| subtypeString == hb.ResourceStrings.FreeTextSubtype())
				{
					supported = true;
				}
				else if (subtypeString == hb.ResourceStrings.RetainedSubtype())
				{
					dispose = false;
				}

				// A supported annotation is removed only when FindAnnotationInPage finds no
				// matching mark in the XML.
				if (supported && FindAnnotationInPage(xml, annot) == null)
				{
					RemoveAnnotation(NativeHandle, i);
					CheckNativeError(false);
				}
				if (dispose)
					annot.Dispose();
			}
		}

		/// <summary>
		/// This method is used internally.
		/// </summary>
		public void ApplyMarks(ImageGear.ART.XML.ImGearARTPageXML markup, object data)
		{
			foreach (ImageGear.ART.XML.ImGearARTGroupXML markupGroup in markup.ARTGroup)
			{
				// Groups without objects are skipped, so an empty group changes nothing.
				if (markupGroup.Objects == null)
					continue;

				foreach (ImageGear.ART.XML.ImGearARTMarkObjectXML markupObject in markupGroup.Objects)
				{
					AnnotationHandler idData = GetMarkData(markupObject);
					// A mark becomes a new annotation when the markup came from another source or
					// has no attached data. Otherwise the existing annotation is looked up and, if
					// found, has its appearance rewritten in place.
					if (((object)markup.InternalData != (object)this) || (idData == null))
					{
						ApplyMark(markupObject, markup, data);
					}
					else
					{
						ImGearPDFAnnotation annot = FindMatchingAnnotation(idData.Annotation);
						if (annot == null)
							ApplyMark(markupObject, markup, data);
						else
							ApplyMarkAppearance(annot, markupObject, markup, data);
					}
				}
			}
		}

		/// <summary>
		/// This method is used internally.
		/// </summary>
		public void ApplyMarksDirect(ImageGear.ART.XML.ImGearARTPageXML markup, object data)
		{
			// Every mark becomes a new annotation, with no lookup of existing ones.
			foreach (ImageGear.ART.XML.ImGearARTGroupXML markupGroup in markup.ARTGroup)
			{
				if (markupGroup.Objects == null)
					continue;

				foreach (ImageGear.ART.XML.ImGearARTMarkObjectXML markupObject in markupGroup.Objects)
				{
					ApplyMark(markupObject, markup, data);
				}
			}
		}

		/// <summary>
		/// This method is used internally.
		/// </summary>
		public void ApplyMark(ImageGear.ART.XML.ImGearARTMarkObjectXML markupObject, ImageGear.ART.XML.ImGearARTPageXML markup, object data)
		{
			// Filled through the out parameter of whichever Create* method runs, then passed to
			// the matching Write*Appearance call.
			ImGearPDFFixedRect annotPos = null;
			ImGearPDFAnnotation annot;

			bool pdfAdd = false;

			// The branch follows ItemElementName, so it must agree with the runtime type of Item;
			// otherwise the cast in the Create* method throws InvalidCastException.
			switch (markupObject.ItemElementName)
			{
				case ImageGear.ART.XML.ItemChoiceType.IMAGE:
					annot = CreateImageAnnotation(markupObject, markup.Orientation, out annotPos);
					pdfAdd = WriteImageAppearance(annot, markupObject, markup, data);
					break;
				case ImageGear.ART.XML.ItemChoiceType.RECTANGLE:
					annot = CreateRectangleAnnotation(markupObject, markup.Orientation, out annotPos);
					pdfAdd = WriteRectangleAppearance(annot, markupObject, markup, annotPos);
					break;
				case ImageGear.ART.XML.ItemChoiceType.ELLIPSE:
					annot = CreateEllipseAnnotation(markupObject, markup.Orientation, out annotPos);
					pdfAdd = WriteEllipseAppearance(annot, markupObject, markup, annotPos);
					break;
				case ImageGear.ART.XML.ItemChoiceType.LINE:
					annot = CreateLineAnnotation(markupObject, markup.Orientation, out annotPos);
					pdfAdd = WriteLineAppearance(annot, markupObject, markup, annotPos);
					break;
				case ImageGear.ART.XML.ItemChoiceType.POLYLINE:
					annot = CreatePolylineAnnotation(markupObject, markup.Orientation, out annotPos);
					pdfAdd = WritePolylineAppearance(annot, markupObject, markup, annotPos);
					break;
				case ImageGear.ART.XML.ItemChoiceType.POLYGON:
					annot = CreatePolygonAnnotation(markupObject, markup.Orientation, out annotPos);
					pdfAdd = WritePolygonAppearance(annot, markupObject, markup, annotPos);
					break;
				case ImageGear.ART.XML.ItemChoiceType.TEXT:
					annot = CreateTextAnnotation(markupObject, markup.Orientation, out annotPos);
					pdfAdd = WriteTextAppearance(annot, markupObject, markup, annotPos);
					break;
				default:
					// Unknown element types produce no annotation and leave the page unchanged.
					annot = null;
					break;
			}

			if (annot != null)
			{
				// The annotation is added only when its Write*Appearance call returned true. The
				// managed wrapper is disposed either way, including after an annotation was
				// created natively but not added.
				if (pdfAdd)
				{
					AddAnnotation(NativeHandle, -2, annot.NativeHandle);
					CheckNativeError(false);
				}
				annot.Dispose();
			}
		}

		/// <summary>
		/// Creates annotation from image
		/// </summary>
		public ImGearPDFAnnotation CreateImageAnnotation(ImageGear.ART.XML.ImGearARTMarkObjectXML markupObject, int orientation, out ImGearPDFFixedRect annotPos)
		{
			ImageGear.ART.XML.ImGearARTImageXML markupSource = (ImageGear.ART.XML.ImGearARTImageXML)markupObject.Item;
			// Converts the XML bounds to a PDF rectangle using the markup's orientation. That
			// rectangle becomes both the annotation's native rectangle and the annotPos handed
			// back to ApplyMark.
			annotPos = ComputeAnnotationRect(markupSource.Bounds.X, markupSource.Bounds.Y, markupSource.Bounds.Width, markupSource.Bounds.Height, orientation);

			// The subtype atom is built from the same resource string that export compares
			// against, so the annotation round-trips to the same XML type.
			IntPtr annotPDF = CreateAnnotation(NativeHandle, new ImGearPDFAtom(hb.ResourceStrings.ImageSubtype()).NativeHandle, annotPos);
			CheckNativeError(false);

			return new ImGearPDFAnnotation(annotPDF);
		}

		/// <summary>
		/// Creates annotation from rectangle
		/// </summary>
		public ImGearPDFAnnotation CreateRectangleAnnotation(ImageGear.ART.XML.ImGearARTMarkObjectXML markupObject, int orientation, out ImGearPDFFixedRect annotPos)
		{
			ImageGear.ART.XML.ImGearARTRectangleXML markupSource = (ImageGear.ART.XML.ImGearARTRectangleXML)markupObject.Item;
			// Same pattern as images: the rectangle bounds and orientation decide the native
			// rectangle, and the subtype comes from RectangleSubtype.
			annotPos = ComputeAnnotationRect(markupSource.Bounds.X, markupSource.Bounds.Y, markupSource.Bounds.Width, markupSource.Bounds.Height, orientation);

			IntPtr annotPDF = CreateAnnotation(NativeHandle, new ImGearPDFAtom(hb.ResourceStrings.RectangleSubtype()).NativeHandle, annotPos);
			CheckNativeError(false);

			return new ImGearPDFAnnotation(annotPDF);
		}

		/// <summary>
		/// Creates annotation from ellipse
		/// </summary>
		public ImGearPDFAnnotation CreateEllipseAnnotation(ImageGear.ART.XML.ImGearARTMarkObjectXML markupObject, int orientation, out ImGearPDFFixedRect annotPos)
		{
			ImageGear.ART.XML.ImGearARTEllipseXML markupSource = (ImageGear.ART.XML.ImGearARTEllipseXML)markupObject.Item;
			// Ellipse bounds are converted the same way; the drawn shape comes from the later
			// appearance step.
			annotPos = ComputeAnnotationRect(markupSource.Bounds.X, markupSource.Bounds.Y, markupSource.Bounds.Width, markupSource.Bounds.Height, orientation);

			IntPtr annotPDF = CreateAnnotation(NativeHandle, new ImGearPDFAtom(hb.ResourceStrings.EllipseSubtype()).NativeHandle, annotPos);
			CheckNativeError(false);

			return new ImGearPDFAnnotation(annotPDF);
		}

		/// <summary>
		/// Creates annotation from line
		/// </summary>
		public ImGearPDFAnnotation CreateLineAnnotation(ImageGear.ART.XML.ImGearARTMarkObjectXML markupObject, int orientation, out ImGearPDFFixedRect annotPos)
		{
			ImageGear.ART.XML.ImGearARTLineXML markupSource = (ImageGear.ART.XML.ImGearARTLineXML)markupObject.Item;
			// The annotation rectangle comes from the line's Bounds and not from its end points,
			// so Bounds must enclose the points for the line to fit.
			annotPos = ComputeAnnotationRect(markupSource.Bounds.X, markupSource.Bounds.Y, markupSource.Bounds.Width, markupSource.Bounds.Height, orientation);

			IntPtr annotPDF = CreateAnnotation(NativeHandle, new ImGearPDFAtom(hb.ResourceStrings.LineSubtype()).NativeHandle, annotPos);
			CheckNativeError(false);

			return new ImGearPDFAnnotation(annotPDF);
		}

		/// <summary>
		/// Creates annotation from polyline
		/// </summary>
		public ImGearPDFAnnotation CreatePolylineAnnotation(ImageGear.ART.XML.ImGearARTMarkObjectXML markupObject, int orientation, out ImGearPDFFixedRect annotPos)
		{
			ImageGear.ART.XML.ImGearARTPolylineXML markupSource = (ImageGear.ART.XML.ImGearARTPolylineXML)markupObject.Item;
			// Polyline points are not used here; only the Bounds rectangle sizes the new
			// annotation.
			annotPos = ComputeAnnotationRect(markupSource.Bounds.X, markupSource.Bounds.Y, markupSource.Bounds.Width, markupSource.Bounds.Height, orientation);

			IntPtr annotPDF = CreateAnnotation(NativeHandle, new ImGearPDFAtom(hb.ResourceStrings.PolylineSubtype()).NativeHandle, annotPos);
			CheckNativeError(false);

			return new ImGearPDFAnnotation(annotPDF);
		}

		/// <summary>
		/// Creates annotation from polygon
		/// </summary>
		public ImGearPDFAnnotation CreatePolygonAnnotation(ImageGear.ART.XML.ImGearARTMarkObjectXML markupObject, int orientation, out ImGearPDFFixedRect annotPos)
		{
			ImageGear.ART.XML.ImGearARTPolygonXML markupSource = (ImageGear.ART.XML.ImGearARTPolygonXML)markupObject.Item;
			// As with polylines, only Bounds and orientation determine the polygon's native
			// rectangle.
			annotPos = ComputeAnnotationRect(markupSource.Bounds.X, markupSource.Bounds.Y, markupSource.Bounds.Width, markupSource.Bounds.Height, orientation);

			IntPtr annotPDF = CreateAnnotation(NativeHandle, new ImGearPDFAtom(hb.ResourceStrings.PolygonSubtype()).NativeHandle, annotPos);
			CheckNativeError(false);

			return new ImGearPDFAnnotation(annotPDF);
		}

		/// <summary>
		/// Creates annotation from text
		/// </summary>
		public ImGearPDFAnnotation CreateTextAnnotation(ImageGear.ART.XML.ImGearARTMarkObjectXML markupObject, int orientation, out ImGearPDFFixedRect annotPos)
		{
			ImageGear.ART.XML.ImGearARTTextXML markupSource = (ImageGear.ART.XML.ImGearARTTextXML)markupObject.Item;
			// The text box rectangle comes from Bounds alone; callout points and text content are
			// left to WriteTextAppearance.
			annotPos = ComputeAnnotationRect(markupSource.Bounds.X, markupSource.Bounds.Y, markupSource.Bounds.Width, markupSource.Bounds.Height, orientation);

			IntPtr annotPDF = CreateAnnotation(NativeHandle, new ImGearPDFAtom(hb.ResourceStrings.FreeTextSubtype()).NativeHandle, annotPos);
			CheckNativeError(false);

			return new ImGearPDFAnnotation(annotPDF);
		}
	}
}
