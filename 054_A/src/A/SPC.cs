/*
 * Wraps one native PDF page handle, exposes its rotation, crop box, media box and annotation
 * count, and converts the page's annotations to and from ART XML markup. Export runs through
 * ToARTPageXML, which reads each native annotation, matches its type string and hands it to a
 * Generate*XML builder; the builders share CropBox for coordinate conversion. Import enters
 * through ImportFromXML, which checks whether the XML page was produced by this same object. If it
 * was, it reconciles: annotations missing from the XML are removed, and each mark either updates
 * its native counterpart or becomes a new annotation. Otherwise every mark is appended as a new
 * annotation. Each native call is followed by CheckForError(false), and the property accessors
 * send any exception to HandleExceptionError.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using ImageGear.Core;
using ImageGear.Formats.PDF;
using ImageGear.ART.XML;

namespace A
{
	internal partial class SPC : ImGearPDFObject
	{
		//
		// Private Members
		//
		private EPC m_pDocument;

		/// <summary>
		/// Page number kept on the managed side; the acquire constructor stores it as given and the
		/// create constructor stores the given position plus one.
		/// </summary>
		private int m_nPageNumber;

		//
		// Private Constants
		//
		private const int m_nMAX_POINTS = 30;
		private const int m_nDEFAULT_BORDER_WIDTH = 9;
		private const int m_nLINE_HEAD_CUT_OUT = 6;
		private const int m_nTEXT_LINE_SPACE = -6;

		//
		// Dll Functions
		//

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern int CPDPage_GetAnnotationCount(IntPtr pPage);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern short CPDPage_GetRotation(IntPtr pPage);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDPage_SetRotation(IntPtr pPage,
													   short nRotation);

		/// <summary>
		/// [In, Out] on this reference-type rect copies the native results back into the object
		/// passed in, which is how the CropBox getter fills its fresh rect.
		/// </summary>
		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDPage_GetCropBox(IntPtr pPage,
													  [In, Out, MarshalAs(UnmanagedType.LPStruct)]
																	ImGearPDFFixedRect pCropBox);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDPage_SetCropBox(IntPtr pPage,
													  ImGearPDFFixedRect pCropBox);

		/// <summary>
		/// Like the crop box import, [In, Out] lets the native side fill the caller's rect; the
		/// MediaBox getter depends on this.
		/// </summary>
		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDPage_GetMediaBox(IntPtr pPage,
													   [In, Out]
																	ImGearPDFFixedRect pMediaBox);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDPage_SetMediaBox(IntPtr pPage,
													   [In]
																	ImGearPDFFixedRect pMediaBox);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr CPDPage_Acquire(IntPtr pDocument,
													 int nPageNumber);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr CPDPage_Create(IntPtr pDocument,
													int nPageNumber,
													[In] ImGearPDFFixedRect pMediaBox);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDPage_Delete(IntPtr pPage);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr CPDPage_CreateAnnotation(IntPtr pPage,
															  IntPtr pAtom,
															  [In]
																ImGearPDFFixedRect
																	pRect);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDPage_AddAnnotation(IntPtr pPage,
														 int nPos,
														 IntPtr pAnnot);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr CPDPage_GetAnnotation(IntPtr pPage,
														   int nPos);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDPage_RemoveAnnotation(IntPtr pPage,
															int nPos);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDPage_Release(IntPtr pPage);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern int CPDPage_DrawToMem(IntPtr pPage,
													ImGearPDFSmoothFlags nSmoothMode,
													uint nPageFlags,
													ref ImGearRect rect,
													uint sizeFlags,
													[MarshalAs(UnmanagedType.LPArray)]
													byte[] pBuffer,
													int nBytesPerScanLine,
													int nBytesPerPixel,
													int nubBitsPerPixel);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern int CPDPage_RenderTileToMemory(IntPtr pPage,
															 ImGearPDFSmoothFlags nSmoothMode,
															 uint nPageFlags,
															 ref ImGearDoubleRectangle rect,
															 [MarshalAs(UnmanagedType.LPArray)]
															 byte[] pBuffer,
															 int nNextScanLineOffset,
															 double dSmoothX,
															 double dSmoothY);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDPage_DrawToDC(IntPtr pPage,
													ref ImGearRect pDestRect,
												   ref ImGearRect pSrcRect,
												   uint nPageFlags,
												   IntPtr hDrawDC,
												   IntPtr hMemDC,
												   IntPtr hPalette,
												   uint nSmoothMode,
												   int nDrawResX,
												   int nDrawResY,
												   int nFlags,
												   bool IsFidelityDraw,
												   uint flags,
												   uint optimizationThreshold,
												   uint smoothFlags);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDPage_DrawToBitmapBuffer(IntPtr pPage,
															  ref ImGearRect pDestRect,
														   ref ImGearRect pSrcRect,
														   uint nPageFlags,
														   IntPtr pBitmapBuffer,
														   [MarshalAs(UnmanagedType.LPArray)]
														   byte[] pBitmapInfoBuffer,
														   int nBiInfoBufferSize,
														   IntPtr hDrawDC,
														   uint hPalette,
														   int nSmoothMode,
														   int nDrawResX,
														   int nDrawResY,
														   bool IsFidelityDraw,
														   uint flags,
														   uint optimizationThreshold);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDPage_DrawToBitmapBufferEx(IntPtr pPage,
																ref ImGearRect pDestRect,
																ref ImGearRect pSrcRect,
																ref ImGearRect pClipRect,
																uint nPageFlags,
																IntPtr pBitmapBuffer,
																[MarshalAs(UnmanagedType.LPArray)]
																byte[] pBitmapInfoBuffer,
																int nBiInfoBufferSize,
																IntPtr hDrawDC,
																uint hPalette,
																int nSmoothMode,
																int nDrawResX,
																int nDrawResY,
																bool IsFidelityDraw,
																uint flags,
																uint optimizationThreshold);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDPage_GetFlippedMatrix(IntPtr pPage,
															[In, Out]
																ImGearPDFFixedMatrix pFlippedMatrix);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDPage_GetDefaultMatrix(IntPtr pPage,
															[In, Out]
																ImGearPDFFixedMatrix pDefaultMatrix);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDPage_Rotate90(IntPtr pPage);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr CPDPage_AcquireContent(IntPtr pPage);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern bool CPDPage_SetContent(IntPtr pPage);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDPage_ReleaseContent(IntPtr pContent);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDPage_GetDictionary(IntPtr pPage,
														 ref IntPtr ppDictionary);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDPage_SetPDPage(IntPtr pPage,
													 IntPtr pPDPage);

		[DllImport("igPDFnu.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void CPDPage_ResetDisplayCache(IntPtr pPage);

		//
		// Constructors, etc.
		//
		public static SPC Create(EPC pDocument, int nPageNumber)
		{
			return new SPC(pDocument, nPageNumber);
		}

		/// <summary>
		/// Creates a brand new page with the given media box at the given position, while the
		/// two-argument overload acquires a page that already exists.
		/// </summary>
		public static SPC Create(EPC pDocument, int nPageNumber, ImGearPDFFixedRect pMediaBox)
		{
			return new SPC(pDocument, nPageNumber, pMediaBox);
		}

		/// <summary>
		/// Acquires an existing page by number from the document's native handle and checks the
		/// native error state before keeping any managed fields.
		/// </summary>
		private SPC(EPC pDocument, int nPageNumber)
		{
			m_pHandle = CPDPage_Acquire(pDocument.m_pHandle, nPageNumber);
			CheckForError(false);
			m_pDocument = pDocument;
			m_nPageNumber = nPageNumber;
		}

		private SPC(EPC pDocument, int nPageNumber, ImGearPDFFixedRect pMediaBox)
		{
			m_pHandle = CPDPage_Create(pDocument.m_pHandle, nPageNumber, pMediaBox);
			CheckForError(false);
			m_pDocument = pDocument;
			// The stored number is one greater than the position passed to CPDPage_Create, so
			// Number differs from nPageNumber after this constructor.
			m_nPageNumber = nPageNumber + 1;
		}

		/// <summary>
		/// The setter only changes the managed field and makes no native call, so the page itself
		/// is not moved.
		/// </summary>
		public int Number
		{
			get
			{
				return m_nPageNumber;
			}

			set
			{
				m_nPageNumber = value;
			}
		}

		public EPC Document
		{
			get
			{
				return m_pDocument;
			}
		}

		/// <summary>
		/// If the native call or the error check throws, the exception goes to
		/// HandleExceptionError, and if that returns, the count reported is 0.
		/// </summary>
		public int AnnotationCount
		{
			get
			{
				int nReturn = 0;
				try
				{
					nReturn = CPDPage_GetAnnotationCount(m_pHandle);
					CheckForError(false);
				}
				catch (Exception exp)
				{
					HandleExceptionError(exp);
				}
				return nReturn;
			}
		}

		/// <summary>
		/// The getter falls back to None both for a native rotation of 0 and for any value that is
		/// not exactly 90, 180 or 270, and also when an error is handled.
		/// </summary>
		public ImGearPDFPageRotation Rotate
		{
			get
			{
				ImGearPDFPageRotation nRotation = ImGearPDFPageRotation.None;
				try
				{
					short nPageRot = CPDPage_GetRotation(m_pHandle);
					CheckForError(false);

					// Example: a native value of 180 gives Rotate180, while 45 or -90 matches no
					// case and leaves None.
					switch (nPageRot)
					{
						case 90:
							nRotation = ImGearPDFPageRotation.Rotate90;
							break;
						case 180:
							nRotation = ImGearPDFPageRotation.Rotate180;
							break;
						case 270:
							nRotation = ImGearPDFPageRotation.Rotate270;
							break;
						default:
							break;
					}
				}
				catch (Exception exp)
				{
					HandleExceptionError(exp);
				}
				return nRotation;
			}

			set
			{
				try
				{
					// The enum is cast straight to short, so the value written is the enum's
					// underlying number, with no reverse mapping through the switch used by the
					// getter.
					CPDPage_SetRotation(m_pHandle,
										(short) value);
					CheckForError(false);
				}
				catch (Exception exp)
				{
					HandleExceptionError(exp);
				}
			}
		}

		public ImGearPDFFixedRect CropBox
		{
			get
			{
				// A new rect is created on each read, so callers get their own object; if an error
				// is handled it is returned with whatever the native call had filled in, or
				// untouched.
				ImGearPDFFixedRect pCropBox = new ImGearPDFFixedRect();
				try
				{
					CPDPage_GetCropBox(m_pHandle,
									   pCropBox);
					CheckForError(false);
				}
				catch (Exception exp)
				{
					HandleExceptionError(exp);
				}
				return pCropBox;
			}

			set
			{
				try
				{
					CPDPage_SetCropBox(m_pHandle,
									   value);
					CheckForError(false);
				}
				catch (Exception exp)
				{
					HandleExceptionError(exp);
				}
			}
		}

		public ImGearPDFFixedRect MediaBox
		{
			get
			{
				// Same pattern as CropBox: a fresh rect filled in place by the native call and
				// returned even when an error was handled.
				ImGearPDFFixedRect pMediaBox = new ImGearPDFFixedRect();
				try
				{
					CPDPage_GetMediaBox(m_pHandle,
										pMediaBox);
					CheckForError(false);
				}
				catch (Exception exp)
				{
					HandleExceptionError(exp);
				}
				return pMediaBox;
			}

			set
			{
				try
				{
					CPDPage_SetMediaBox(m_pHandle,
										value);
					CheckForError(false);
				}
				catch (Exception exp)
				{
					HandleExceptionError(exp);
				}
			}
		}

		//
		// Overridden Functions
		//

		internal override void _DisposeInternal()
		{
			try
			{
				// The page is released before it is deleted. Any exception from either call is
				// swallowed, so dispose never throws from here.
				CPDPage_Release(m_pHandle);

				CPDPage_Delete(m_pHandle);
			} 
			catch (Exception)
			{
				// Intentionally suppressed: Any exceptions are OK here.
			}
		}

		/// <summary>
		/// Scales by 2/3, the inverse of D2CF: 12 becomes 8, and D2CF turns 8 back into 12.
		/// </summary>
		private static float C2DF(float fVal)
		{
			return (fVal * 2.0f / 3.0f);
		}

		private static float D2CF(float fVal)
		{
			return (fVal * 3.0f / 2.0f);
		}

		/// <summary>
		/// Builds a page XML with a single group whose marks are produced from the native
		/// annotations in page order. Annotation types that match no branch, and builders that
		/// return null, add no mark. The native count and fetch calls here are not wrapped in
		/// try/catch, so their errors propagate to the caller.
		/// </summary>
		public object ToARTPageXML()
		{
			ImGearARTPageXML xmlPage = new ImGearARTPageXML();
			xmlPage.Orientation = (int)SPC.OrientationConverter.ToArtOrientation(this.Rotate, true);
			xmlPage.ARTGroup = new ImGearARTGroupXML[1];
			// InternalData holds this page object so that ImportFromXML can later tell whether XML
			// handed back to it came from this same page.
			xmlPage.InternalData = this;

			ImGearARTGroupXML xmlGroup = new ImGearARTGroupXML();
			xmlGroup.Name = CVC.B(2532);
			xmlPage.ARTGroup[0] = xmlGroup;

			int nMarkCount = CPDPage_GetAnnotationCount(m_pHandle);
			CheckForError(false);
			// Capacity is only a hint; the list may end up shorter because skipped annotations add
			// nothing.
			List<ImGearARTMarkObjectXML> arrMarks = new List<ImGearARTMarkObjectXML>(nMarkCount);
			for (int i = 0; i < nMarkCount; i++)
			{
				IntPtr pHandle = CPDPage_GetAnnotation(m_pHandle, i);
				CheckForError(false);
				// A zero handle is skipped silently, and the mark IDs of later annotations keep
				// their own index, so IDs can have gaps.
				if (pHandle != IntPtr.Zero)
				{
					ImGearPDFAnnotation pAnnot = new ImGearPDFAnnotation(pHandle);
					ImGearPDFBasObj pAnnotDict = pAnnot.GetDictionary();
					if (pAnnotDict != null)
					{
						if (pAnnotDict is ImGearPDFBasDict)
						{
							ImGearPDFBasDict pAnnotBasDict = (ImGearPDFBasDict) pAnnotDict;
							// eMarkType keeps its default and pChoice stays null unless one of the
							// type branches below matches.
							ItemChoiceType eMarkType = default(ItemChoiceType);
							object pChoice = null;
							string strAnnotType = pAnnot.Type.String;
							// The annotation's type string selects the builder; the literals come
							// from CVC.B and are compared for exact equality.
							if (strAnnotType == CVC.B(2553))
							{
								pChoice = GenerateEmbeddedImageXML(pAnnot, pAnnotBasDict);
								eMarkType = ItemChoiceType.ImageRectangle;
							}
							else if (strAnnotType == CVC.B(2558))
							{
								pChoice = GenerateRectangleXML(pAnnot, pAnnotBasDict);
								eMarkType = ItemChoiceType.RectangleMark;
							}
							else if (strAnnotType == CVC.B(2571))
							{
								pChoice = GenerateEllipseXML(pAnnot, pAnnotBasDict);
								eMarkType = ItemChoiceType.EllipseMark;
							}
							else if (strAnnotType == CVC.B(2584))
							{
								pChoice = GenerateLineXML(pAnnot, pAnnotBasDict);
								eMarkType = ItemChoiceType.LineMark;
							}
							else if (strAnnotType == CVC.B(2593))
							{
								pChoice = GeneratePolylineXML(pAnnot, pAnnotBasDict);
								eMarkType = ItemChoiceType.PolylineMark;
							}
							else if (strAnnotType == CVC.B(2610))
							{
								pChoice = GeneratePolygonXML(pAnnot, pAnnotBasDict);
								eMarkType = ItemChoiceType.PolygonMark;
							}
							else if (strAnnotType == CVC.B(2625))
							{
								// The text content is parsed into runs first, because the choice
								// between rich and plain text depends on it: two or more runs, or
								// a single run that reports IsRich, gives rich text; one plain run
								// or none gives plain text.
								ArrayList xMarkContent = PDFObjectToTaggedContent(pAnnotBasDict);
								if (xMarkContent.Count > 1 ||
									(xMarkContent.Count == 1 && ((SPC.TextRun) xMarkContent[0]).IsRich()))
								{
									pChoice = GenerateRichTextXML(pAnnot, pAnnotBasDict, xMarkContent);
									eMarkType = ItemChoiceType.RichTextMark;
								}
								else
								{
									pChoice = GenerateTextXML(pAnnot, pAnnotBasDict, xMarkContent);
									eMarkType = ItemChoiceType.TextMark;
								}
							}
							// A null result, for example an image annotation without the stream
							// key checked in GenerateEmbeddedImageXML, leaves this annotation out
							// of the output.
							if (pChoice != null)
							{
								ImGearARTMarkObjectXML xmlMark = new ImGearARTMarkObjectXML();
								// The mark ID is the annotation's native index at export time, so
								// later updates that look marks up by ID depend on the page's
								// annotation order.
								xmlMark.ID = i;
								xmlMark.CoordinatesType = 1;
								xmlMark.Item = pChoice;
								xmlMark.ItemElementName = eMarkType;
								arrMarks.Add(xmlMark);
							}
						}
						// The dictionary is disposed whether or not it was a BasDict, once the
						// mark has been built from it.
						pAnnotDict.Dispose();
					}
				}
			}
			xmlGroup.Objects = arrMarks.ToArray();
			return xmlPage;
		}

		/// <summary>
		/// Returns null when the dictionary lacks the stream key, and the caller then drops the
		/// annotation. Otherwise the stream bytes are copied either into one array or into
		/// fixed-size pages.
		/// </summary>
		private ImGearARTImageXML GenerateEmbeddedImageXML(ImGearPDFAnnotation pAnnot,
														   ImGearPDFBasDict pAnnotBasDict)
		{
			const int nMaxInMemorySize = 262144;
			ImGearARTImageXML xmlMark = null;
			if (pAnnotBasDict.Known(new ImGearPDFAtom(CVC.B(2642))))
			{
				xmlMark = new ImGearARTImageXML();
				xmlMark.Mark = GenerateMarkXML(pAnnot, 606);
				xmlMark.Bounds = GenerateBoundsXML(pAnnot, pAnnotBasDict, CropBox);
				// One is added to each side before dividing, so a zero height cannot divide by
				// zero: Width 99 and Height 49 give 100/50 = 2.0, and Width 10 with Height 0 gives
				// 11.
				xmlMark.AspectRatio = ((double)xmlMark.Bounds.Width + 1) / ((double)xmlMark.Bounds.Height + 1);
				// The stream is disposed at the end of the using block, so all of its data and
				// user data must be read inside it.
				using (ImGearPDFBasStream pStream = (ImGearPDFBasStream)pAnnotBasDict.Get(new ImGearPDFAtom(CVC.B(2642))))
				{
					byte[] sData = pStream.Value;
					// Data of 262143 bytes or fewer is cloned into Data; 262144 bytes or more goes
					// into PagedData and Data is set to null.
					if (sData.Length < nMaxInMemorySize)
					{
						xmlMark.PagedData = null;
						xmlMark.Data = (byte[])sData.Clone();
					}
					else
					{
						xmlMark.Data = null;
						xmlMark.PagedData = new ImGearBigByteArrayPage();
						// Ceiling division gives the number of parts: 600000 bytes gives (600000 +
						// 262143) / 262144 = 3 parts.
						xmlMark.PagedData.DataPart = new byte[(sData.Length + nMaxInMemorySize - 1) / nMaxInMemorySize][];
						int iDataPos = 0;
						for (int i = 0; i < xmlMark.PagedData.DataPart.Length; i++)
						{
							// Only the last part can be shorter: for 600000 bytes the parts are
							// 262144, 262144 and 600000 - 524288 = 75712 bytes.
							int iPartSize = Math.Min(nMaxInMemorySize, sData.Length - iDataPos);
							xmlMark.PagedData.DataPart[i] = new byte[iPartSize];
							Array.Copy(sData, iDataPos, xmlMark.PagedData.DataPart[i], 0, iPartSize);
							iDataPos += nMaxInMemorySize;
						}
					}
					// Starts from an RGB quad built from (0, 0, 0, 255), which
					// FindImagePropertiesMapKeyColor may then overwrite from the dictionary before
					// the user data is generated.
					IImGearRGBQuad sKeyColor = new ImGearRGBQuad(0, 0, 0, 255);
					FindImagePropertiesMapKeyColor(pAnnotBasDict, sKeyColor);
					xmlMark.Mark.UserData = GenerateUserData(pStream, sKeyColor);
				}
				xmlMark.AlignmentH = 16;
				xmlMark.AlignmentV = 1;
			}
			return xmlMark;
		}

		/// <summary>
		/// Builds the rectangle mark from the annotation's bounds against the current crop box,
		/// plus opacity, border and fill taken from the dictionary.
		/// </summary>
		private ImGearARTRectangleXML GenerateRectangleXML(ImGearPDFAnnotation pAnnot,
														   ImGearPDFBasDict pAnnotBasDict)
		{
			ImGearARTRectangleXML xmlMark = new ImGearARTRectangleXML();
			xmlMark.Mark = GenerateMarkXML(pAnnot, 600);
			xmlMark.Bounds = GenerateBoundsXML(pAnnot, pAnnotBasDict, CropBox);
			xmlMark.Opacity = GetAnnotOpacity(pAnnotBasDict);
			xmlMark.Border = GenerateBorderXML(pAnnotBasDict);
			xmlMark.FillColor = GenerateFillColorXML(pAnnotBasDict);
			return xmlMark;
		}

		/// <summary>
		/// Same steps as the rectangle builder, differing only in the XML type and the mark code
		/// passed to GenerateMarkXML.
		/// </summary>
		private ImGearARTEllipseXML GenerateEllipseXML(ImGearPDFAnnotation pAnnot,
													   ImGearPDFBasDict pAnnotBasDict)
		{
			ImGearARTEllipseXML xmlMark = new ImGearARTEllipseXML();
			xmlMark.Mark = GenerateMarkXML(pAnnot, 601);
			xmlMark.Bounds = GenerateBoundsXML(pAnnot, pAnnotBasDict, CropBox);
			xmlMark.Opacity = GetAnnotOpacity(pAnnotBasDict);
			xmlMark.Border = GenerateBorderXML(pAnnotBasDict);
			xmlMark.FillColor = GenerateFillColorXML(pAnnotBasDict);
			return xmlMark;
		}

		/// <summary>
		/// Bounds are derived from the converted points rather than read from the annotation rect,
		/// so they follow the line's endpoints.
		/// </summary>
		private ImGearARTLineXML GenerateLineXML(ImGearPDFAnnotation pAnnot,
												 ImGearPDFBasDict pAnnotBasDict)
		{
			ImGearARTLineXML xmlMark = new ImGearARTLineXML();
			xmlMark.Mark = GenerateMarkXML(pAnnot, 3);
			xmlMark.Points = GeneratePointsXML(pAnnotBasDict, CropBox);
			xmlMark.Bounds = CalcBBFromPointsXML(xmlMark.Points);
			xmlMark.Opacity = GetAnnotOpacity(pAnnotBasDict);
			xmlMark.Line = GenerateBorderXML(pAnnotBasDict);
			// Line must be assigned before the heads because both head builders take
			// xmlMark.Line.Width; index 0u builds the start head and 1u the end head.
			xmlMark.StartHead = GenerateLineHeadXML(pAnnotBasDict, 0u, xmlMark.Line.Width);
			xmlMark.EndHead = GenerateLineHeadXML(pAnnotBasDict, 1u, xmlMark.Line.Width);
			xmlMark.FillColor = GenerateFillColorXML(pAnnotBasDict);
			return xmlMark;
		}

		/// <summary>
		/// Same flow as the line builder but with the multi-point conversion and its own
		/// bounding-box calculation.
		/// </summary>
		private ImGearARTPolylineXML GeneratePolylineXML(ImGearPDFAnnotation pAnnot,
														 ImGearPDFBasDict pAnnotBasDict)
		{
			ImGearARTPolylineXML xmlMark = new ImGearARTPolylineXML();
			xmlMark.Mark = GenerateMarkXML(pAnnot, 502);
			xmlMark.Points = GeneratePolylinePointsXML(pAnnotBasDict, CropBox);
			xmlMark.Bounds = CalcBBFromPolylinePointsXML(xmlMark.Points);
			xmlMark.Opacity = GetAnnotOpacity(pAnnotBasDict);
			xmlMark.Line = GenerateBorderXML(pAnnotBasDict);
			xmlMark.StartHead = GenerateLineHeadXML(pAnnotBasDict, 0u, xmlMark.Line.Width);
			xmlMark.EndHead = GenerateLineHeadXML(pAnnotBasDict, 1u, xmlMark.Line.Width);
			xmlMark.FillColor = GenerateFillColorXML(pAnnotBasDict);
			return xmlMark;
		}

		/// <summary>
		/// Shares the polyline point conversion and bounds calculation, but sets a Border instead
		/// of Line and has no line heads.
		/// </summary>
		private ImGearARTPolygonXML GeneratePolygonXML(ImGearPDFAnnotation pAnnot,
													   ImGearPDFBasDict pAnnotBasDict)
		{
			ImGearARTPolygonXML xmlMark = new ImGearARTPolygonXML();
			xmlMark.Mark = GenerateMarkXML(pAnnot, 604);
			xmlMark.Points = GeneratePolylinePointsXML(pAnnotBasDict, CropBox);
			xmlMark.Bounds = CalcBBFromPolylinePointsXML(xmlMark.Points);
			xmlMark.Opacity = GetAnnotOpacity(pAnnotBasDict);
			xmlMark.Border = GenerateBorderXML(pAnnotBasDict);
			xmlMark.FillColor = GenerateFillColorXML(pAnnotBasDict);
			return xmlMark;
		}

		/// <summary>
		/// Fills the rich text mark from the dictionary and turns the annotation's stored content,
		/// merged with the parsed runs by ApplyChangesToRichText, into RTF bytes.
		/// </summary>
		private ImGearARTRichTextXML GenerateRichTextXML(ImGearPDFAnnotation pAnnot,
														 ImGearPDFBasDict pAnnotBasDict,
														 ArrayList xMarkContent)
		{
			ImGearARTRichTextXML xmlMark = new ImGearARTRichTextXML();
			xmlMark.Mark = GenerateMarkXML(pAnnot, 515);
			xmlMark.Bounds = GenerateBoundsXML(pAnnot, pAnnotBasDict, CropBox);
			xmlMark.Opacity = GetAnnotOpacity(pAnnotBasDict);
			xmlMark.Orientation = GenerateTextBlockOrientation(pAnnotBasDict);
			xmlMark.Border = GenerateTextBorderXML(pAnnotBasDict);
			xmlMark.FillColor = GenerateTextFillColorXML(pAnnotBasDict);
			string strRichContent = GetAnnotContent(pAnnotBasDict);
			string strRTF = ApplyChangesToRichText(strRichContent, xMarkContent);
			// A null result leaves RTF unset. Encoding.ASCII turns any character outside 0–127
			// into '?', so only ASCII RTF survives unchanged.
			if (strRTF != null)
			{
				xmlMark.RTF = Encoding.ASCII.GetBytes(strRTF);
			}
			return xmlMark;
		}

		private ImGearARTTextXML GenerateTextXML(ImGearPDFAnnotation pAnnot,
												 ImGearPDFBasDict pAnnotBasDict,
												 ArrayList xMarkContent)
		{
			ImGearARTTextXML xmlMark = new ImGearARTTextXML();
			xmlMark.Mark = GenerateMarkXML(pAnnot, 605);
			xmlMark.Bounds = GenerateBoundsXML(pAnnot, pAnnotBasDict, CropBox);
			// Bounds are computed first because the callout conversion takes them as input.
			xmlMark.Callout = GenerateCalloutPointsXML(pAnnotBasDict, CropBox, xmlMark.Bounds);
			xmlMark.Opacity = GetAnnotOpacity(pAnnotBasDict);
			xmlMark.Orientation = GenerateTextBlockOrientation(pAnnotBasDict);
			xmlMark.Border = GenerateTextBorderXML(pAnnotBasDict);
			xmlMark.FillColor = GenerateTextFillColorXML(pAnnotBasDict);
			// Only the first run is used; with no runs, Font, Text and TextColor stay unset.
			// Carriage returns in the text become line feeds.
			if (xMarkContent.Count > 0)
			{
				xmlMark.Font = ((SPC.TextRun) xMarkContent[0]).Font;
				xmlMark.Text = ((SPC.TextRun) xMarkContent[0]).Text.Replace('\r', '\n');
				xmlMark.TextColor = ((SPC.TextRun) xMarkContent[0]).TextColor;
			}
			return xmlMark;
		}

		/// <summary>
		/// Sources that are not ImGearARTPageXML are ignored. The reference check on InternalData
		/// decides between reconciling with this page and appending everything as new annotations.
		/// </summary>
		public void ImportFromXML(object pSource, object pMarkup)
		{
			if (pSource is ImGearARTPageXML)
			{
				ImGearARTPageXML pSourcePage = (ImGearARTPageXML) pSource;
				// The casts to object force a reference comparison, so an equal but different page
				// object still counts as foreign XML.
				if ((object)pSourcePage.InternalData == (object)this)
				{
					UpdateFromOwnXML(pSourcePage, pMarkup);
				}
				else
				{
					AddAnnotationsFromXML(pSourcePage, pMarkup);
				}
			}
		}

		/// <summary>
		/// Deletion runs before the update pass, so index-based removals finish before any new
		/// annotations are added.
		/// </summary>
		public void UpdateFromOwnXML(ImGearARTPageXML xmlSourcePage, object pMarkup)
		{
			RemoveDeletedAnnotations(xmlSourcePage);
			UpdateAnnotationsFromXML(xmlSourcePage, pMarkup);
		}

		/// <summary>
		/// Removes each native annotation of a type this class converts whose counterpart
		/// FindCounterpart cannot locate in the XML. Annotations of other types are left on the
		/// page.
		/// </summary>
		public void RemoveDeletedAnnotations(ImGearARTPageXML xmlSourcePage)
		{
			int nNativeMarkCount = CPDPage_GetAnnotationCount(m_pHandle);
			CheckForError(false);
			// The loop walks backwards so that removing index i does not shift the indices still
			// to be visited.
			for (int i = nNativeMarkCount - 1; i >= 0; i--)
			{
				ImGearPDFAnnotation pBaseAnnot = new ImGearPDFAnnotation(CPDPage_GetAnnotation(m_pHandle, i));
				CheckForError(false);
				bool bTakeOwnerShipOfAnnot = false;
				bool bDisposeAnnot = true;
				string strAnnotType = pBaseAnnot.Type.String;
				if (strAnnotType == CVC.B(2553) ||
					strAnnotType == CVC.B(2558) ||
					strAnnotType == CVC.B(2571) ||
					strAnnotType == CVC.B(2584) ||
					strAnnotType == CVC.B(2593) ||
					strAnnotType == CVC.B(2610) ||
					strAnnotType == CVC.B(2625))
				{
					bTakeOwnerShipOfAnnot = true;
				}
				else if (strAnnotType == CVC.B(2649))
				{
					// Annotations of this one type are neither taken over nor disposed here; every
					// other fetched annotation wrapper is disposed after the check.
					bDisposeAnnot = false;
				}
				// Removal needs both conditions, so annotations of types this class does not
				// handle are never removed even when the XML has no match for them.
				if ((bTakeOwnerShipOfAnnot && FindCounterpart(xmlSourcePage, pBaseAnnot) == null))
				{
					CPDPage_RemoveAnnotation(m_pHandle, i);
					CheckForError(false);
				}
				if (bDisposeAnnot)
				{
					pBaseAnnot.Dispose();
				}
			}
		}

		/// <summary>
		/// Each mark either updates its native counterpart or becomes a new annotation. A new
		/// annotation is made when the page is foreign, when FindNativeMarkInfo returns null, or
		/// when the recorded native ID no longer resolves.
		/// </summary>
		public void UpdateAnnotationsFromXML(ImGearARTPageXML xmlPage, object pMarkup)
		{
			foreach (ImGearARTGroupXML xmlGroup in xmlPage.ARTGroup)
			{
				if (xmlGroup.Objects != null)
				{
					foreach (ImGearARTMarkObjectXML xmlMark in xmlGroup.Objects)
					{
						SPC.NativeMarkInfo pMarkInfo = FindNativeMarkInfo(xmlMark);
						// The InternalData check is repeated here because this method is public
						// and may be called with a page that did not come from this object.
						if (((object)xmlPage.InternalData != (object)this) || (pMarkInfo == null))
						{
							MarkupMarkObjectXML(xmlMark, xmlPage, pMarkup);
						}
						else
						{
							ImGearPDFAnnotation pAnnot = FindCounterpart(pMarkInfo.NativeMarkID);
							if (pAnnot == null)
							{
								MarkupMarkObjectXML(xmlMark, xmlPage, pMarkup);
							}
							else
							{
								// Only this branch changes an existing annotation in place; every
								// other path goes through MarkupMarkObjectXML and adds a new one.
								TransferMarkupInAnnot(pAnnot, xmlMark, xmlPage, pMarkup);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Every mark in every group is created as a new annotation, with no matching against what
		/// the page already holds; groups with null Objects are skipped.
		/// </summary>
		public void AddAnnotationsFromXML(ImGearARTPageXML xmlSourcePage, object pMarkup)
		{
			foreach (ImGearARTGroupXML xmlGroup in xmlSourcePage.ARTGroup)
			{
				if (xmlGroup.Objects != null)
				{
					foreach (ImGearARTMarkObjectXML xmlMark in xmlGroup.Objects)
					{
						MarkupMarkObjectXML(xmlMark, xmlSourcePage, pMarkup);
					}
				}
			}
		}

		/// <summary>
		/// Creates a native annotation for the mark's type, then lets the matching Export method
		/// fill it and decide whether it belongs on the page. Unknown mark types create nothing.
		/// </summary>
		public void MarkupMarkObjectXML(ImGearARTMarkObjectXML xmlMark, ImGearARTPageXML xmlPage, object pMarkup)
		{
			ImGearPDFAnnotation pAnnot;
			bool bTakeOwnerShip = false;
			ImGearPDFFixedRect pNewBounds = null;
			
			switch (xmlMark.ItemElementName)
			{
				case ItemChoiceType.ImageRectangle:
					pAnnot = CreateEmbeddedImageAnnot(xmlMark, xmlPage.Orientation, out pNewBounds);
					// The image export receives pMarkup, while the other mark types receive the
					// bounds produced by their Create method.
					bTakeOwnerShip = ExportEmbeddedImageXML(
						pAnnot, xmlMark, xmlPage, pMarkup);
					break;
				case ItemChoiceType.RectangleMark:
					pAnnot = CreateRectangleAnnot(xmlMark, xmlPage.Orientation, out pNewBounds);
					bTakeOwnerShip = ExportRectangleXML(
						pAnnot, xmlMark, xmlPage, pNewBounds);
					break;
				case ItemChoiceType.EllipseMark:
					pAnnot = CreateEllipseAnnot(xmlMark, xmlPage.Orientation, out pNewBounds);
					bTakeOwnerShip = ExportEllipseXML(
						pAnnot, xmlMark, xmlPage, pNewBounds);
					break;
				case ItemChoiceType.LineMark:
					pAnnot = CreateLineAnnot(xmlMark, xmlPage.Orientation, out pNewBounds);
					bTakeOwnerShip = ExportLineXML(
						pAnnot, xmlMark, xmlPage, pNewBounds);
					break;
				case ItemChoiceType.PolylineMark:
					pAnnot = CreatePolylineAnnot(xmlMark, xmlPage.Orientation, out pNewBounds);
					bTakeOwnerShip = ExportPolylineXML(
						pAnnot, xmlMark, xmlPage, pNewBounds);
					break;
				case ItemChoiceType.PolygonMark:
					pAnnot = CreatePolygonAnnot(xmlMark, xmlPage.Orientation, out pNewBounds);
					bTakeOwnerShip = ExportPolygonXML(
						pAnnot, xmlMark, xmlPage, pNewBounds);
					break;
				case ItemChoiceType.TextMark:
					pAnnot = CreateTextAnnot(xmlMark, xmlPage.Orientation, out pNewBounds);
					bTakeOwnerShip = ExportTextXML(
						pAnnot, xmlMark, xmlPage, pNewBounds);
					break;
				case ItemChoiceType.RichTextMark:
					pAnnot = CreateRichTextAnnot(xmlMark, xmlPage.Orientation, out pNewBounds);
					bTakeOwnerShip = ExportRichTextXML(
						pAnnot, xmlMark, xmlPage, pNewBounds);
					break;
				default:
					pAnnot = null;
					break;
			}
			if (pAnnot != null)
			{
				// The annotation is added to the page only when the export step reports ownership.
				// The managed wrapper is disposed in both cases, after the add if there is one.
				if (bTakeOwnerShip)
				{
					CPDPage_AddAnnotation(m_pHandle, -2, pAnnot.m_pHandle);
					CheckForError(false);
				}
				pAnnot.Dispose();
			}
		}

		/// <summary>
		/// Converts the mark's XML bounds to a PDF rect using the page orientation passed in
		/// nJurisdiction, creates a native annotation of the image type with that rect, and also
		/// hands the rect back through pRect for the caller's export step.
		/// </summary>
		public ImGearPDFAnnotation CreateEmbeddedImageAnnot(ImGearARTMarkObjectXML xmlMark, int nJurisdiction, out ImGearPDFFixedRect pRect)
		{
			ImGearARTImageXML xmlMarkObject = (ImGearARTImageXML) xmlMark.Item;
			pRect = RectXofToFixedPDFRect(
				xmlMarkObject.Bounds.X, xmlMarkObject.Bounds.Y,
				xmlMarkObject.Bounds.Width, xmlMarkObject.Bounds.Height,
				nJurisdiction);
			IntPtr pHandle = CPDPage_CreateAnnotation(
				m_pHandle,
				new ImGearPDFAtom(CVC.B(2553)).m_pHandle,
				pRect);
			CheckForError(false);
			return new ImGearPDFAnnotation(pHandle);
		}

		/// <summary>
		/// Follows the same steps as the image version, but casts the mark to rectangle XML and
		/// creates the annotation under the rectangle type string.
		/// </summary>
		public ImGearPDFAnnotation CreateRectangleAnnot(ImGearARTMarkObjectXML pMark, int nJurisdiction, out ImGearPDFFixedRect pRect)
		{
			ImGearARTRectangleXML xmlMark = (ImGearARTRectangleXML) pMark.Item;
			pRect = RectXofToFixedPDFRect(
				xmlMark.Bounds.X, xmlMark.Bounds.Y,
				xmlMark.Bounds.Width, xmlMark.Bounds.Height,
				nJurisdiction);
			IntPtr pHandle = CPDPage_CreateAnnotation(
				m_pHandle,
				new ImGearPDFAtom(CVC.B(2558)).m_pHandle,
				pRect);
			CheckForError(false);
			return new ImGearPDFAnnotation(pHandle);
		}
	}
}
