/*
 * Wraps one native PDF page handle, kept in m_pData, behind P/Invoke calls into igPDFnu.dll, and
 * exposes its rotation, CropBox, MediaBox and annotation count. ExtractAnnotations reads the
 * page's annotations and turns the supported subtypes into ART XML mark objects inside a single
 * "Annotations" group. It tags the resulting page with this instance through InternalData.
 * UpdateAnnotations later uses that tag to choose a path. If the ART page came from this PDF page,
 * unmatched annotations are removed first, then existing ones are updated or new ones added. Any
 * other ART page has all its objects added as new annotations.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

using ImageGear.ART.XML;
using ImageGear.Core;

namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// The ImGearPDFPage class is the abstraction of the page in the
    /// ImGearPDFDocument class. It is used for the drawing, page rotation and
    /// annotation processing.
    /// </summary>
	internal partial class ImGearPDFPage : ImGearPDFObject
	{
		private ImGearPDFDocument m_parent;
		private int m_iPageNumber;
        private const int HOT_RADIUS = 30;
        private const int X_MARGIN = 9;
        private const int Y_MARGIN = 6;
        private const int X_Y_ERROR = -6;

		/// <summary>
		/// Wraps an existing page taken from the document's native handle at iIndex, and keeps
		/// iIndex unchanged as the page number.
		/// </summary>
		private ImGearPDFPage(ImGearPDFDocument Document, int iIndex)
		{
			// Every later native call on this object goes through the handle stored here, so the
			// handle must be valid before any property or method is used.
			m_pData = CPDPage_Acquire(Document.m_pData, iIndex);
			m_parent = Document;
			m_iPageNumber = iIndex;
		}

		/// <summary>
		/// Creates a new native page at iIndex with the size rcSize. Unlike the acquiring
		/// constructor, it stores iIndex + 1 as the page number, so creating at index 0 reports
		/// PageNumber 1.
		/// </summary>
		private ImGearPDFPage(ImGearPDFDocument Document, int iIndex, ImGearPDFFixedRect rcSize)
		{
			m_pData = CPDPage_Create(Document.m_pData, iIndex, rcSize);
			m_parent = Document;
			m_iPageNumber = iIndex + 1;
		}

		[DllImport("igPDFnu.dll")]
		private static extern int CPDPage_GetAnnotationCount(IntPtr ptr);

		[DllImport("igPDFnu.dll")]
		private static extern short CPDPage_GetRotation(IntPtr ptr);

		[DllImport("igPDFnu.dll")]
		private static extern void CPDPage_SetRotation(IntPtr ptr, short iRotation);

		/// <summary>
		/// [In, Out] lets the native side fill the rectangle object the caller passes in; the
		/// PageCropBox getter relies on that to return the filled values.
		/// </summary>
		[DllImport("igPDFnu.dll")]
		private static extern void CPDPage_GetCropBox(IntPtr ptr, [In, Out, MarshalAs(UnmanagedType.LPStruct)] ImGearPDFFixedRect rcBox);

		[DllImport("igPDFnu.dll")]
		private static extern void CPDPage_SetCropBox(IntPtr ptr, ImGearPDFFixedRect rcBox);

		/// <summary>
		/// Like the CropBox read, the MediaBox read fills the caller's rectangle in place rather
		/// than returning one.
		/// </summary>
		[DllImport("igPDFnu.dll")]
		private static extern void CPDPage_GetMediaBox(IntPtr ptr, [In, Out] ImGearPDFFixedRect rcBox);

		[DllImport("igPDFnu.dll")]
		private static extern void CPDPage_SetMediaBox(IntPtr ptr, [In] ImGearPDFFixedRect rcBox);

		[DllImport("igPDFnu.dll")]
		private static extern IntPtr CPDPage_Acquire(IntPtr ptr, int iIndex);

		[DllImport("igPDFnu.dll")]
		private static extern IntPtr CPDPage_Create(IntPtr ptr, int iIndex, [In]ImGearPDFFixedRect rcSize);

		[DllImport("igPDFnu.dll")]
		private static extern void CPDPage_Delete(IntPtr ptr);

		/// <summary>
		/// pHandler is the native handle of a subtype atom, such as "Square"; the Create* methods
		/// below pass it, and the annotation gets the bounds in rcSize.
		/// </summary>
		[DllImport("igPDFnu.dll")]
		private static extern IntPtr CPDPage_CreateAnnotation(IntPtr ptr, IntPtr pHandler, [In] ImGearPDFFixedRect rcSize);

		/// <summary>
		/// The Create* path first builds an annotation, then inserts it with this call; only
		/// UpdateNewAnnotation calls it, and only after the matching Update* step agrees.
		/// </summary>
		[DllImport("igPDFnu.dll")]
		private static extern void CPDPage_AddAnnotation(IntPtr ptr, int iIndex, IntPtr pData);

		[DllImport("igPDFnu.dll")]
		private static extern IntPtr CPDPage_GetAnnotation(IntPtr ptr, int iIndex);

		/// <summary>
		/// Removing by index shifts the indices of later annotations down by one, which is why
		/// RemoveAnnotations walks backwards.
		/// </summary>
		[DllImport("igPDFnu.dll")]
		private static extern void CPDPage_RemoveAnnotation(IntPtr ptr, int iIndex);

		[DllImport("igPDFnu.dll")]
		private static extern void CPDPage_Release(IntPtr ptr);

		/// <summary>
		/// The caller supplies the output buffer along with its pitch and size; the native call
		/// renders into it and returns an int status.
		/// </summary>
		[DllImport("igPDFnu.dll")]
		private static extern int CPDPage_DrawToMem(IntPtr ptr, ImGearPDFSmoothFlags eSmooth, UInt32 iFlags,
			ref ImGearRect pInvalRect, UInt32 dwBackgroundColor,
			[MarshalAs(UnmanagedType.LPArray)] byte[] pBuf, int iPitch, int iWidth, int iHeight);

		[DllImport("igPDFnu.dll")]
		private static extern int CPDPage_RenderTileToMemory(IntPtr ptr, ImGearPDFSmoothFlags eSmooth, UInt32 iFlags,
			ref ImGearDoubleRectangle rcPaintRect, [MarshalAs(UnmanagedType.LPArray)] byte[] pBuf, int iPitch, double dXScale, double dYScale);

		[DllImport("igPDFnu.dll")]
		private static extern void CPDPage_DrawToDC(IntPtr ptr, ref ImGearRect rAvailideRect, ref ImGearRect rInvalideRect,
			UInt32 dwBackgroundColor, IntPtr hHDC, IntPtr pReserved1, IntPtr pReserved2, UInt32 iFlags,
			int iColorBits, int iDestHorzRes, int iDestVertRes, bool isPrint,
			UInt32 iFirstAnnotIndex, UInt32 iLastAnnotIndex, UInt32 flSkipAnnotTypes);

		[DllImport("igPDFnu.dll")]
		private static extern void CPDPage_DrawToBitmapBuffer(IntPtr ptr, ref ImGearRect rAvailideRect, ref ImGearRect rInvalideRect,
			UInt32 dwBackgroundColor, IntPtr hHDC, [MarshalAs(UnmanagedType.LPArray)] byte[] pDIB, int iStartScan, IntPtr pHBitmap, UInt32 iFlags,
			int iBufHorzRes, int iBufVertRes, int iColorBits, bool isPrint,
			UInt32 iFirstAnnotIndex, UInt32 iLastAnnotIndex);

		[DllImport("igPDFnu.dll")]
		private static extern void CPDPage_DrawToBitmapBufferEx(IntPtr ptr, ref ImGearRect rDestRect, ref ImGearRect rSrcRect,
			ref ImGearRect rInvalideRect, UInt32 dwBackgroundColor, IntPtr hHDC, [MarshalAs(UnmanagedType.LPArray)] byte[] pDIB, int iStartScan,
			IntPtr pHBitmap, UInt32 iFlags,	int iClipHorzRes, int iClipVertRes, int iColorBits, bool isPrint,
			UInt32 iFirstAnnotIndex, UInt32 iLastAnnotIndex);

		[DllImport("igPDFnu.dll")]
		private static extern void CPDPage_GetFlippedMatrix(IntPtr ptr, [In, Out] ImGearPDFFixedMatrix pMatrix);

		[DllImport("igPDFnu.dll")]
		private static extern void CPDPage_GetDefaultMatrix(IntPtr ptr, [In, Out] ImGearPDFFixedMatrix pMatrix);

		[DllImport("igPDFnu.dll")]
		private static extern void CPDPage_Rotate90(IntPtr ptr);

		[DllImport("igPDFnu.dll")]
		private static extern IntPtr CPDPage_AcquireContent(IntPtr ptr);

		[DllImport("igPDFnu.dll")]
		private static extern bool CPDPage_SetContent(IntPtr ptr);

		[DllImport("igPDFnu.dll")]
		private static extern void CPDPage_ReleaseContent(IntPtr ptr);

		/// <summary>
		/// The dictionary handle comes back through the ref argument, not as the return value.
		/// </summary>
		[DllImport("igPDFnu.dll")]
		private static extern void CPDPage_GetDictionary(IntPtr ptr, ref IntPtr pDictionary);

		[DllImport("igPDFnu.dll")]
		private static extern void CPDPage_SetPDPage(IntPtr ptr, IntPtr pPage);

		[DllImport("igPDFnu.dll")]
		private static extern void CPDPage_ResetDisplayCache(IntPtr ptr);

		//---------------------------------------------------
		//
		//	Public properties and methods.
		//
		//---------------------------------------------------	

		/// <summary>
		/// Gets or sets the page number.
		/// </summary>
		/// <value>The number of the page.</value>
		public int PageNumber
		{
			// Only this field changes; the native page is not told and is not moved within the
			// document.
			get { return m_iPageNumber; } 
			set { m_iPageNumber = value; }
		}

		/// <summary>
		/// Gets the PDF document class.
		/// </summary>
		/// <value>The <b>ImGearPDFDocument</b> class.</value>
		public ImGearPDFDocument Document
		{
			get { return m_parent; }
		}

		/// <summary>
		/// Gets the number of annotations
		/// </summary>
		/// <value>The number of annotations on the page.</value>
		public int AnnotationCount
		{		
			// If the native call throws, the exception goes to VectorExceptionHandler; if that
			// handler returns, the count reported is 0.
			get
			{
				int iCount = 0;
				try
				{
					iCount = CPDPage_GetAnnotationCount(m_pData);
				}
				catch (Exception e)
				{
					VectorExceptionHandler(e);
				}
				return(iCount);
			}
		}
        
		/// <summary>
		/// Gets or sets the page rotation angle.
		/// </summary>
		/// <value>An <see cref="AxPDFOldRotation">AxPDFOldRotation</see> enumeration value 
		/// specifying the rotation angle.</value>
		public AxPDFOldRotation PageRotation
		{		
			// Maps the native angle in degrees to the enum: 90, 180 and 270 map to their values,
			// and every other value, 0 included, gives RotateNone. RotateNone is also returned
			// when the call throws and the handler returns.
			get
			{	
				AxPDFOldRotation eRotation = AxPDFOldRotation.RotateNone;
				try
				{
					short iRotation = CPDPage_GetRotation(m_pData);
					switch(iRotation)
					{
						case 90:
							eRotation = AxPDFOldRotation.Rotate90;
							break;
						case 180:
							eRotation = AxPDFOldRotation.Rotate180;
							break;
						case 270:
							eRotation = AxPDFOldRotation.Rotate270;
							break;
					}
				}
				catch (Exception e)
				{
					VectorExceptionHandler(e);
				}
				return(eRotation);
			}
			set
			{	
				try
				{
					// The enum's numeric value is passed straight through as the angle, so the
					// setter relies on the enum values matching the degree counts the getter
					// checks for.
					CPDPage_SetRotation(m_pData, (short)value);
				}
				catch (Exception e)
				{
					VectorExceptionHandler(e);
				}
			}
		}

		/// <summary>
		/// Gets or sets the page CropBox corner coordinates.
		/// </summary>
		/// <value>An <see cref="ImGearPDFFixedRect">ImGearPDFFixedRect</see> object specifying the PDF page CropBox corner coordinates.</value>
		public ImGearPDFFixedRect PageCropBox
		{		
			get
			{
				// A new rectangle is made on each read, so callers get their own copy; if the
				// native call throws and the handler returns, the default-constructed rectangle
				// comes back.
				ImGearPDFFixedRect rcCropBox = new ImGearPDFFixedRect();
				try
				{
					CPDPage_GetCropBox(m_pData, rcCropBox);
				}
				catch (Exception e)
				{
					VectorExceptionHandler(e);
				}
				return(rcCropBox);
			}
			set
			{
				try
				{
					// The rectangle is passed without [In, Out], so the native side only reads it.
					CPDPage_SetCropBox(m_pData, value);			
				}
				catch (Exception e)
				{
					VectorExceptionHandler(e);
				}
			}
		}

		/// <summary>
		/// Gets or sets the page MediaBox corner coordinates.
		/// </summary>
		/// <value>An <see cref="ImGearPDFFixedRect">ImGearPDFFixedRect</see> object specifying the PDF page MediaBox corner coordinates.</value>
		public ImGearPDFFixedRect PageMediaBox
		{		
			get
			{
				// Same pattern as PageCropBox: a fresh rectangle, filled in place by the native
				// call, or left at its defaults after an exception.
				ImGearPDFFixedRect rcMediaBox = new ImGearPDFFixedRect();
				try
				{
					CPDPage_GetMediaBox(m_pData, rcMediaBox);
				}
				catch (Exception e)
				{
					VectorExceptionHandler(e);
				}
				return(rcMediaBox);
			}
			set
			{
				try
				{
					CPDPage_SetMediaBox(m_pData, value);			
				}
				catch (Exception e)
				{
					VectorExceptionHandler(e);
				}
			}
		}

		/// <summary>
		/// Returns PDFPage object.
		/// </summary>
		/// <param name="Document">The <see cref="ImGearPDFDocument">ImGearPDFDocument</see> object 
		/// associated with the PDF document.</param>
		/// <param name="iIndex">The index of the page.</param>
		/// <returns>On success, the <see cref="ImGearPDFPage">ImGearPDFPage</see> object; 
		/// otherwise undefined.</returns>
		public static ImGearPDFPage Create(ImGearPDFDocument Document, int iIndex)
		{
			// Acquires an existing page; nothing is checked on the managed side, so an
			// out-of-range index is left for the native call to handle.
			return (new ImGearPDFPage(Document, iIndex));
		}

        /// <summary>
        /// Creates the new page for current document.
        /// </summary>
        /// <param name="Document">The <see cref="ImGearPDFDocument">ImGearPDFDocument</see> object 
		/// associated with the PDF document.</param>
        /// <param name="iIndex">The index of the page.</param>
        /// <param name="rcSize">The new page size in the units of 1/72 inch
        /// rounded to 1/65536.</param>
        /// <returns>Returns PDFPage object.</returns>
        public static ImGearPDFPage Create(ImGearPDFDocument Document, int iIndex, ImGearPDFFixedRect rcSize)
        {
            // Creates a brand-new page rather than acquiring one; see the constructor for how its
            // page number differs.
            return (new ImGearPDFPage(Document, iIndex, rcSize));
        }

		/// <summary>
		/// Releases resources used for the PDF page.
		/// </summary>
		internal override void ReleaseResources()
		{
			// The handle is released first and then deleted, in that order. Any exception from
			// either call is swallowed, so disposal never throws from here.
			try
			{
				CPDPage_Release(m_pData);
				CPDPage_Delete(m_pData);
			}
			catch (Exception)
			{
			}
		}
        
        /// <summary>
        /// Scales by two thirds, so 72 becomes 48; convertFromTwips is its exact inverse.
        /// </summary>
        private static float convertToTwips(float val)
        {
            return val * 2 / 3;
        }
        private static float convertFromTwips(float val)
        {
            // Scales by three halves, so 48 becomes 72 again.
            return val * 3 / 2;
        }

        /// <summary>
        /// Extracts the annotations as a collection of vector objects
        /// for a specified page.
        /// </summary>
        /// <returns>The annotation page holding the extracted objects.</returns>
        public object ExtractAnnotations()
		{
            // Builds the ART page the caller gets back. It holds exactly one group, and every
            // extracted mark goes into that group.
            ImGearARTPageXML page = new ImGearARTPageXML();
            // The page orientation comes from the current PageRotation, so a page rotated by 90
            // degrees yields an ART page with the matching orientation.
            page.Orientation = (int)ImGearPDFRotationHelper.PDFOldRotationToImGearPageOrientation(this.PageRotation, true);
            page.ARTGroup = new ImGearARTGroupXML[1];
            // Storing this page as InternalData is what later lets UpdateAnnotations recognise the
            // ART page as one extracted from here and take the in-place update path.
            page.InternalData = this;
            ImGearARTGroupXML group = new ImGearARTGroupXML();
            group.Name = "Annotations";
            page.ARTGroup[0] = group;
            int iCount = CPDPage_GetAnnotationCount(m_pData);
            // The list is sized to the native count, but annotations that are null, lack a
            // dictionary or have an unsupported subtype are skipped. The final array can therefore
            // be shorter than iCount.
            System.Collections.Generic.List<ImGearARTMarkObjectXML> objs = new System.Collections.Generic.List<ImGearARTMarkObjectXML>(iCount);
            for (int i = 0; i < iCount; i++)
            {
                IntPtr pAnnotData = CPDPage_GetAnnotation(m_pData, i);
                if (pAnnotData != IntPtr.Zero)
                {
                    ImGearPDFAnnotation Annotation = new ImGearPDFAnnotation(pAnnotData);
                    ImGearPDFBasObj obj = Annotation.GetDictionary();
                    if (obj != null)
                    {
                        if (obj is ImGearPDFBasDict)
                        {
                            ImGearPDFBasDict dict = (ImGearPDFBasDict)obj;
                            ItemChoiceType eType = 0;
                            Object itemObj = null;
                            // Only the subtypes Square, Circle, Line, PolyLine, Polygon, Text and
                            // Stamp produce an item; any other subtype leaves itemObj null and is
                            // dropped.
                            switch (Annotation.Type.String)
                            {                                 
                                case "Square":
                                    itemObj = convertRectangle(Annotation, dict);
                                    eType = ItemChoiceType.Rectangle;
                                    break;
                                case "Circle":
                                    itemObj = convertEllipse(Annotation, dict);
                                    eType = ItemChoiceType.Ellipse;
                                    break;
                                case "Line":
                                    itemObj = convertLine(Annotation, dict);
                                    eType = ItemChoiceType.Line;
                                    break;
                                case "PolyLine":
                                    itemObj = convertPolyline(Annotation, dict);
                                    eType = ItemChoiceType.Polyline;
                                    break;
                                case "Polygon":
                                    itemObj = convertPolygon(Annotation, dict);
                                    eType = ItemChoiceType.Polygon;
                                    break;
                                case "Text":
                                    {
                                        // A Text annotation becomes RichText when it holds more
                                        // than one text run, or exactly one run for which IsWord
                                        // is true. A single run with IsWord false becomes plain
                                        // Text, and so does an empty list.
                                        ArrayList arText = EnlistTexts(dict);
                                        if (arText.Count > 1 || (arText.Count == 1 && ((ImGearPDFText)arText[0]).IsWord()))
                                        {
                                            itemObj = convertRichText(Annotation, dict, arText);
                                            eType = ItemChoiceType.RichText;
                                        }
                                        else
                                        {
                                            itemObj = convertText(Annotation, dict, arText);
                                            eType = ItemChoiceType.Text;
                                        }
                                    }
                                    break;
                                case "Stamp":
                                    itemObj = convertPicture(Annotation, dict);
                                    eType = ItemChoiceType.Image;
                                    break;
                            }
                            if (itemObj != null)
                            {
                                // ID records the annotation's native index at extraction time, and
                                // CoordinatesType is set to 1 for every extracted mark.
                                objs.Add(new ImGearARTMarkObjectXML() { ID = i, CoordinatesType = 1, Item = itemObj, ItemElementName = eType });
                            }
                        }
                        // The dictionary wrapper is disposed whenever it is non-null, whether or
                        // not it was a dictionary and whether or not a mark was produced.
                        obj.Dispose();
                    }
                }                
            }
            group.Objects = objs.ToArray();
            return page;
        }

        /// <summary>
        /// Returns null unless the dictionary has an "AP" entry, in which case that entry is read
        /// as a stream and its bytes become the picture data.
        /// </summary>
        private ImGearARTImageXML convertPicture(ImGearPDFAnnotation annot, ImGearPDFBasDict dict)
        {
            ImGearARTImageXML picture = null;
            if (dict.Known(new ImGearPDFAtom("AP")))
            {
                picture = new ImGearARTImageXML();
                picture.Mark = convertMark(annot, 606);
                picture.Bounds = convertBounds(annot, dict, PageCropBox);
                // One is added to both sides before dividing, so bounds of width 99 and height 49
                // give an aspect ratio of 100 / 50 = 2.
                picture.AspectRatio = (double)(picture.Bounds.Width + 1) / (picture.Bounds.Height + 1);
                using (ImGearPDFBasStream imgStream = (ImGearPDFBasStream)dict.Get(new ImGearPDFAtom("AP")))
                {
                    IImGearRGBQuad back;
                    byte[] buf = imgStream.Value;

                    // Streams under 262144 bytes are stored as one cloned array in Data; larger
                    // ones go into PagedData, and whichever field is not used is set to null.
                    if (buf.Length < 262144)
                    {
                        picture.PagedData = null;
                        picture.Data = (byte[])buf.Clone();
                    }
                    else
                    {
                        picture.Data = null;
                        picture.PagedData = new ImGearBigByteArrayPage();
                        // The chunk count is rounded up. For a 600000-byte stream, (600000 +
                        // 262143) / 262144 = 3 chunks.
                        picture.PagedData.DataPart = new byte[(buf.Length + 262144 - 1) / 262144][];
                        int processedBytes = 0;
                        for (int i = 0; i < picture.PagedData.DataPart.Length; i++)
                        {
                            // Every chunk is full size except possibly the last, which Math.Min
                            // trims to the bytes left. In the 600000-byte case the chunks are
                            // 262144, 262144 and 75712 bytes.
                            int length = Math.Min(262144, buf.Length - processedBytes);
                            picture.PagedData.DataPart[i] = new byte[length];
                            Array.Copy(buf, processedBytes, picture.PagedData.DataPart[i], 0, length);
                            // The offset always advances by the full chunk size; this is only
                            // correct because only the final chunk can be shorter.
                            processedBytes += 262144;
                        }
                    }
                    // The colour object starts as 0, 0, 0, 0xff and is passed to
                    // PDFGetColorKeyFromImage before MakeBitmap uses it to build the bitmap kept
                    // in the mark's UserData.
                    back = new ImGearRGBQuad(0, 0, 0, 0xff);
                    PDFGetColorKeyFromImage(dict, back);
                    picture.Mark.UserData = this.MakeBitmap(imgStream, back);
                    picture.AlignmentH = 16;
                    picture.AlignmentV = 1;
                }
            }
            return picture;
        }

        private ImGearARTRectangleXML convertRectangle(ImGearPDFAnnotation annot, ImGearPDFBasDict dict)
        {
            // Square annotations become ART rectangles with bounds relative to the CropBox, plus
            // opacity, border and fill taken from the dictionary.
            return new ImGearARTRectangleXML()
            {
                Mark = convertMark(annot, 600),
                Bounds = convertBounds(annot, dict, PageCropBox),
                Opacity = ConvertOpacity(dict),
                Border = convertBorderLine(dict),
                FillColor = this.convertFillColor(dict)
            };
        }

        private ImGearARTEllipseXML convertEllipse(ImGearPDFAnnotation annot, ImGearPDFBasDict dict)
        {
            // Circle annotations are converted the same way as Square ones; only the mark code and
            // the resulting ART type differ.
            return new ImGearARTEllipseXML()
            {
                Mark = convertMark(annot, 601),
                Bounds = convertBounds(annot, dict, PageCropBox),
                Opacity = ConvertOpacity(dict),
                Border = convertBorderLine(dict),
                FillColor = this.convertFillColor(dict)
            };
        }

        private ImGearARTLineXML convertLine(ImGearPDFAnnotation annot, ImGearPDFBasDict dict)
        {
            // For lines the bounds come from the listed points, not from the annotation rectangle.
            ImGearARTLineXML line = new ImGearARTLineXML();
            line.Mark = convertMark(annot, 3);
            line.Points = listLinePoints(dict, PageCropBox);
            line.Bounds = convertBounds(line.Points);
            line.Opacity = ConvertOpacity(dict);
            // The line style must be converted before the heads, because both heads take their
            // size from line.Line.Width.
            line.Line = convertBorderLine(dict);
            // The same converter serves both ends: 0 selects the start head and 1 the end head.
            line.StartHead = convertStartHead(dict, 0, line.Line.Width);
            line.EndHead = convertStartHead(dict, 1, line.Line.Width);
            line.FillColor = this.convertFillColor(dict);
            return line;
        }

        private ImGearARTPolylineXML convertPolyline(ImGearPDFAnnotation annot, ImGearPDFBasDict dict)
        {
            // Polylines follow the line path: points relative to the CropBox, bounds from those
            // points, and the line width set before the two heads.
            ImGearARTPolylineXML polyline = new ImGearARTPolylineXML();
            polyline.Mark = convertMark(annot, 502);
            polyline.Points = listPolyPoints(dict, PageCropBox);
            polyline.Bounds = convertBounds(polyline.Points);
            polyline.Opacity = ConvertOpacity(dict);
            polyline.Line = convertBorderLine(dict);
            polyline.StartHead = convertStartHead(dict, 0, polyline.Line.Width);
            polyline.EndHead = convertStartHead(dict, 1, polyline.Line.Width);
            polyline.FillColor = this.convertFillColor(dict);
            return polyline;
        }

        private ImGearARTPolygonXML convertPolygon(ImGearPDFAnnotation annot, ImGearPDFBasDict dict)
        {
            // Polygons use the point list like polylines, but store the style as Border and get no
            // heads.
            ImGearARTPolygonXML polygon = new ImGearARTPolygonXML();
            polygon.Mark = convertMark(annot, 604);
            polygon.Points = listPolyPoints(dict, PageCropBox);
            polygon.Bounds = convertBounds(polygon.Points);
            polygon.Opacity = ConvertOpacity(dict);
            polygon.Border = convertBorderLine(dict);
            polygon.FillColor = this.convertFillColor(dict);
            return polygon;
        }

        private ImGearARTRichTextXML convertRichText(ImGearPDFAnnotation annot, ImGearPDFBasDict dict, ArrayList arText)
        {
            // Geometry, opacity, orientation, border and fill are set first; the RTF stored in the
            // dictionary is then rendered together with the text runs into the final markup.
            ImGearARTRichTextXML richText = new ImGearARTRichTextXML();
            richText.Mark = convertMark(annot, 515);
            richText.Bounds = convertBounds(annot, dict, PageCropBox);
            richText.Opacity = ConvertOpacity(dict);
            richText.Orientation = convertRotation(dict);
            richText.Border = this.convertBorder(dict);
            richText.FillColor = convertFillColorText(dict);
            string rtf = convertRtf(dict);
            string htmlRtf = renderRtf2Html(rtf, arText);
            if (htmlRtf != null)
            {
                // The markup is stored as ASCII bytes, so any non-ASCII character becomes '?'. If
                // rendering returns null, RTF is left unset.
                richText.RTF = System.Text.Encoding.ASCII.GetBytes(htmlRtf);
            }
            return richText;
        }

        private ImGearARTTextXML convertText(ImGearPDFAnnotation annot, ImGearPDFBasDict dict, ArrayList arText)
        {
            // Bounds must be computed before the callout, because convertCallout takes them as
            // input together with the CropBox.
            ImGearARTTextXML text = new ImGearARTTextXML();
            text.Mark = convertMark(annot, 605);
            text.Bounds = convertBounds(annot, dict, PageCropBox);
            text.Callout = convertCallout(dict, PageCropBox, text.Bounds);
            text.Opacity = ConvertOpacity(dict);
            text.Orientation = convertRotation(dict);
            text.Border = this.convertBorder(dict);
            text.FillColor = convertFillColorText(dict);
            // Only the first text run is used, for font, text and colour; carriage returns become
            // line feeds. With no runs those three fields keep their defaults.
            if (arText.Count > 0)
            {
                text.Font = ((ImGearPDFText)arText[0]).Font;
                text.Text = ((ImGearPDFText)arText[0]).Text.Replace('\r', '\n');
                text.TextColor = ((ImGearPDFText)arText[0]).Color;
            }
            return text;
        }
        
        /// <summary>
        /// Updates the PDF annotations.
        /// </summary>
        /// <param name="objPage">The objPage parameter is the ImageGear Vector Page.</param>
        /// <param name="obj">The obj parameter is the vector object to process</param>
        public void UpdateAnnotations(Object objPage, Object obj)
        {
            // Anything other than an ART page is ignored. A page carrying this instance in
            // InternalData is reconciled against the existing annotations; any other page is added
            // as new annotations.
            if (objPage is ImGearARTPageXML)
            {
                ImGearARTPageXML page = (ImGearARTPageXML)objPage;
                if (page.InternalData == this)
                {
                    UpdateAnnotationsState(page, obj);
                }
                else
                {
                    UpdateAnnotationsVector(page, obj);
                }
            }
        }

        /// <summary>
        /// Updates the PDF annotations state.
        /// </summary>
        /// <param name="page">The objPage parameter is the ImageGear Vector Page.</param>
        /// <param name="obj">The obj parameter is the vector object to process</param>
        public void UpdateAnnotationsState(ImGearARTPageXML page, Object obj)
        {
            // Removal runs before the update, so it only scans annotations that existed before
            // this call, not the ones the update pass is about to add.
            this.RemoveAnnotations(page);
            this.UpdateAnnotationState(page, obj);
        }

        /// <summary>
        /// Removes the supported PDF annotations that have no matching object on the page.
        /// </summary>
        /// <param name="page">The objPage parameter is the ImGearVectorPage.</param>
        public void RemoveAnnotations(ImGearARTPageXML page)
        {
            // The loop runs from the last index down to 0, so removing index i leaves the indices
            // still to visit unchanged.
            for (int i = CPDPage_GetAnnotationCount(m_pData) - 1; i >= 0; i--)
            {
                ImGearPDFAnnotation Annotation = new ImGearPDFAnnotation(CPDPage_GetAnnotation(m_pData, i));
                bool bIsVectorSupported = false;
                bool bIsFormFieldRespond = true;
                // Only the seven subtypes that ExtractAnnotations converts can be removed, and
                // Widget annotations are the only ones not disposed here.
                switch (Annotation.Type.String)
                {
                    case "Square":
                    case "Circle":
                    case "Line":
                    case "PolyLine":
                    case "Polygon":
                    case "Text":
                    case "Stamp":
                        bIsVectorSupported = true;
                        break;
                    case "Widget":
                        bIsFormFieldRespond = false;
                        break;
                }
                if (bIsVectorSupported)
                {
                    // A supported annotation is removed from the page when RearrangeObject finds
                    // nothing for it on the ART page and returns null.
                    if (this.RearrangeObject(page, Annotation) == null)
                    {
                        CPDPage_RemoveAnnotation(m_pData, i);
                    }
                }
                if (bIsFormFieldRespond)
                {
                    Annotation.Dispose();
                }
            }
        }

        /// <summary>
        /// Updates the PDF annotations from the objects of the page.
        /// </summary>
        /// <param name="page">The objPage parameter is the ImGearVectorPage.</param>
        /// <param name="obj">The obj parameter is the vector object to process</param>
        public void UpdateAnnotationState(ImGearARTPageXML page, Object obj)
        {
            // Groups with no object array are skipped. Every object in the other groups is either
            // matched to an existing annotation or added as new.
            foreach (ImGearARTGroupXML group in page.ARTGroup)
            {
                if (group.Objects != null)
                {
                    foreach (ImGearARTMarkObjectXML markObj in group.Objects)
                    {
                        XFAMarkUserData svgMark = GetXFAMarkUserData(markObj);
                        // An object is treated as new if the page was not extracted from this PDF
                        // page or the mark carries no XFA user data. Otherwise its Guid is looked
                        // up, and a failed lookup also falls back to adding it as new.
                        if (page.InternalData != this || svgMark == null)
                        {
                            this.UpdateNewAnnotation(markObj, page, obj);
                        }
                        else
                        {
                            ImGearPDFAnnotation annotation = this.FindAnnotation(svgMark.Guid);
                            if (annotation == null)
                            {
                                this.UpdateNewAnnotation(markObj, page, obj);
                            }
                            else
                            {
                                this.UpdateExistedAnnotation(annotation, markObj, page, obj);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the objects of the page as new PDF annotations.
        /// </summary>
        /// <param name="page">The objPage parameter is the ImageGear Vector Page.</param>
        /// <param name="obj">The obj parameter is the vector object to process</param>
        public void UpdateAnnotationsVector(ImGearARTPageXML page, Object obj)
        {
            // No matching is attempted on this path: every object in every non-null group becomes
            // a new annotation, whatever is already on the page.
            foreach (ImGearARTGroupXML group in page.ARTGroup)
            {
                if (group.Objects != null)
                {
                    foreach (ImGearARTMarkObjectXML markObj in group.Objects)
                    {
                        this.UpdateNewAnnotation(markObj, page, obj);
                    }
                }
            }
        }

        public void UpdateNewAnnotation(ImGearARTMarkObjectXML markObj, 
            ImGearARTPageXML page, Object obj)
        {
            // Each case creates the native annotation first, with bounds adjusted for the page
            // orientation, then lets the matching Update* method fill it and decide whether it
            // should be added.
            ImGearPDFAnnotation annotation;
            bool bAdd = false;
            ImGearPDFFixedRect bound = null;
            switch (markObj.ItemElementName)
            {
                case ItemChoiceType.Image:
                    annotation = this.CreateImage(markObj, page.Orientation, out bound);
                    // The image case passes obj to its update instead of the computed bound; every
                    // other case passes bound.
                    bAdd = this.UpdateImage(annotation, markObj, page, obj);
                    break;
                case ItemChoiceType.Rectangle:
                    annotation = this.CreateRectangle(markObj, page.Orientation, out bound);
                    bAdd = this.UpdateRectangle(annotation, markObj, page, bound);
                    break;
                case ItemChoiceType.Ellipse:
                    annotation = this.CreateEllipse(markObj, page.Orientation, out bound);
                    bAdd = this.UpdateEllipse(annotation, markObj, page, bound);
                    break;
                case ItemChoiceType.Line:
                    annotation = this.CreateLine(markObj, page.Orientation, out bound);
                    bAdd = this.UpdateLine(annotation, markObj, page, bound);
                    break;
                case ItemChoiceType.Polyline:
                    annotation = this.CreatePolyLine(markObj, page.Orientation, out bound);
                    bAdd = this.UpdatePolyLine(annotation, markObj, page, bound);
                    break;
                case ItemChoiceType.Polygon:
                    annotation = this.CreatePolygon(markObj, page.Orientation, out bound);
                    bAdd = this.UpdatePolygon(annotation, markObj, page, bound);
                    break;
                case ItemChoiceType.Text:
                    annotation = this.CreateText(markObj, page.Orientation, out bound);
                    bAdd = this.UpdateText(annotation, markObj, page, bound);
                    break;
                case ItemChoiceType.RichText:
                    annotation = this.CreateRichText(markObj, page.Orientation, out bound);
                    bAdd = this.UpdateRichText(annotation, markObj, page, bound);
                    break;
                // Item types with no case here, for example any not listed above, create nothing
                // and are skipped without error.
                default:
                    annotation = null;
                    break;
            }
            if (annotation != null)
            {
                if (bAdd)
                {
                    // The annotation is inserted only when the update step returned true; the
                    // index argument -2 is passed unchanged to the native call.
                    CPDPage_AddAnnotation(m_pData, -2, annotation.m_pData);
                }
                // The managed wrapper is disposed whether or not the annotation was added.
                annotation.Dispose();
            }
            
        }

        /// <summary>
        /// markObj.Item is cast straight to the image type, so an Item that does not match
        /// ItemElementName throws InvalidCastException. The ART bounds go through PrepareBound with
        /// the page orientation, and the native annotation is created with the "Stamp" subtype.
        /// </summary>
        public ImGearPDFAnnotation CreateImage(ImGearARTMarkObjectXML markObj, int orientation, out ImGearPDFFixedRect bound)
        {
            ImGearARTImageXML obj = (ImGearARTImageXML)markObj.Item;
            bound = PrepareBound(obj.Bounds.X, obj.Bounds.Y, obj.Bounds.Width, obj.Bounds.Height, orientation);
            return new ImGearPDFAnnotation(CPDPage_CreateAnnotation(m_pData, new ImGearPDFAtom("Stamp").m_pData, bound));
        }

        /// <summary>
        /// Mirrors CreateImage with the rectangle item type and the "Square" subtype, matching what
        /// ExtractAnnotations turns into rectangles.
        /// </summary>
        public ImGearPDFAnnotation CreateRectangle(ImGearARTMarkObjectXML markObj, int orientation, out ImGearPDFFixedRect bound)
        {
            ImGearARTRectangleXML obj = (ImGearARTRectangleXML)markObj.Item;
            bound = PrepareBound(obj.Bounds.X, obj.Bounds.Y, obj.Bounds.Width, obj.Bounds.Height, orientation);
            return new ImGearPDFAnnotation(CPDPage_CreateAnnotation(m_pData, new ImGearPDFAtom("Square").m_pData, bound));
        }

        /// <summary>
        /// Mirrors CreateImage with the ellipse item type and the "Circle" subtype.
        /// </summary>
        public ImGearPDFAnnotation CreateEllipse(ImGearARTMarkObjectXML markObj, int orientation, out ImGearPDFFixedRect bound)
        {
            ImGearARTEllipseXML obj = (ImGearARTEllipseXML)markObj.Item;
            bound = PrepareBound(obj.Bounds.X, obj.Bounds.Y, obj.Bounds.Width, obj.Bounds.Height, orientation);
            return new ImGearPDFAnnotation(CPDPage_CreateAnnotation(m_pData, new ImGearPDFAtom("Circle").m_pData, bound));
        }

        /// <summary>
        /// The annotation rectangle comes from the line's bounds, which ExtractAnnotations derived
        /// from its points; the subtype is "Line".
        /// </summary>
        public ImGearPDFAnnotation CreateLine(ImGearARTMarkObjectXML markObj, int orientation, out ImGearPDFFixedRect bound)
        {
            ImGearARTLineXML obj = (ImGearARTLineXML)markObj.Item;
            bound = PrepareBound(obj.Bounds.X, obj.Bounds.Y, obj.Bounds.Width, obj.Bounds.Height, orientation);
            return new ImGearPDFAnnotation(CPDPage_CreateAnnotation(m_pData, new ImGearPDFAtom("Line").m_pData, bound));
        }

        /// <summary>
        /// Same pattern for polylines, created with the "PolyLine" subtype.
        /// </summary>
        public ImGearPDFAnnotation CreatePolyLine(ImGearARTMarkObjectXML markObj, int orientation, out ImGearPDFFixedRect bound)
        {
            ImGearARTPolylineXML obj = (ImGearARTPolylineXML)markObj.Item;
            bound = PrepareBound(obj.Bounds.X, obj.Bounds.Y, obj.Bounds.Width, obj.Bounds.Height, orientation);
            return new ImGearPDFAnnotation(CPDPage_CreateAnnotation(m_pData, new ImGearPDFAtom("PolyLine").m_pData, bound));
        }

        /// <summary>
        /// Same pattern for polygons, created with the "Polygon" subtype.
        /// </summary>
        public ImGearPDFAnnotation CreatePolygon(ImGearARTMarkObjectXML markObj, int orientation, out ImGearPDFFixedRect bound)
        {
            ImGearARTPolygonXML obj = (ImGearARTPolygonXML)markObj.Item;
            bound = PrepareBound(obj.Bounds.X, obj.Bounds.Y, obj.Bounds.Width, obj.Bounds.Height, orientation);
            return new ImGearPDFAnnotation(CPDPage_CreateAnnotation(m_pData, new ImGearPDFAtom("Polygon").m_pData, bound));
        }
	}
}
