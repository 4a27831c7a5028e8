/*
 * Wraps a native PDF document from igPDFnu.dll: the inherited S value is passed as the doc
 * argument of the native calls. Static factories open a document from a file, from the rest of a
 * YDB stream, or after converting PTIFF or PDFA_TIFF input. Authorize is handed to the native open
 * as the password callback, so a refused password can be told apart from other open failures. Most
 * instance methods forward to one native export inside a try/catch that passes errors to AR. The
 * larger paths place a raster page as an image on a new page (MX and its color space, filter and
 * soft-mask helpers), copy security settings between documents, and save or print through
 * temporary native streams or a BufferedWriter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.JPG;
using ImageGear.Formats.PDF;
using ImageGear.Formats.PDF.Forms;
using ImageGear.Formats.PDF.Signatures;
using ImageGear.Processing;

namespace A
{
	/// <summary>
	/// Holds one native document and releases it through ReleaseDocument. That release depends on
	/// the native reference count reported by FQ.
	/// </summary>
	internal class GPC : ImGearPDFObject
	{
		/// <summary>
		/// Turns bytes into text by looking each byte up in a fixed 256-entry table, one entry per
		/// possible byte value. Any byte indexes in range, and the output length always equals the
		/// input length.
		/// </summary>
		private static class PdfDocEncoding
		{
			/// <summary>
			/// Entry i is the UTF-16 code unit emitted for byte i. Decode casts each entry to char,
			/// so every value here must fit in 16 bits.
			/// </summary>
			private static int[] CodePoints = new int[256]
			{
				0,
				65533,
				65533,
				65533,
				65533,
				65533,
				65533,
				65533,
				65533,
				9,
				10,
				65533,
				12,
				13,
				65533,
				65533,
				65533,
				65533,
				65533,
				65533,
				65533,
				65533,
				65533,
				65533,
				728,
				711,
				710,
				729,
				733,
				731,
				730,
				732,
				32,
				33,
				34,
				35,
				36,
				37,
				38,
				39,
				40,
				41,
				42,
				43,
				44,
				45,
				46,
				47,
				48,
				49,
				50,
				51,
				52,
				53,
				54,
				55,
				56,
				57,
				58,
				59,
				60,
				61,
				62,
				63,
				64,
				65,
				66,
				67,
				68,
				69,
				70,
				71,
				72,
				73,
				74,
				75,
				76,
				77,
				78,
				79,
				80,
				81,
				82,
				83,
				84,
				85,
				86,
				87,
				88,
				89,
				90,
				91,
				92,
				93,
				94,
				95,
				96,
				97,
				98,
				99,
				100,
				101,
				102,
				103,
				104,
				105,
				106,
				107,
				108,
				109,
				110,
				111,
				112,
				113,
				114,
				115,
				116,
				117,
				118,
				119,
				120,
				121,
				122,
				123,
				124,
				125,
				126,
				65533,
				8226,
				8224,
				8225,
				8230,
				8212,
				8211,
				402,
				8260,
				8249,
				8250,
				8722,
				8240,
				8222,
				8220,
				8221,
				8216,
				8217,
				8218,
				8482,
				64257,
				64258,
				321,
				338,
				352,
				376,
				381,
				305,
				322,
				339,
				353,
				382,
				65533,
				8364,
				161,
				162,
				163,
				164,
				165,
				166,
				167,
				168,
				169,
				170,
				171,
				172,
				65533,
				174,
				175,
				176,
				177,
				178,
				179,
				180,
				181,
				182,
				183,
				184,
				185,
				186,
				187,
				188,
				189,
				190,
				191,
				192,
				193,
				194,
				195,
				196,
				197,
				198,
				199,
				200,
				201,
				202,
				203,
				204,
				205,
				206,
				207,
				208,
				209,
				210,
				211,
				212,
				213,
				214,
				215,
				216,
				217,
				218,
				219,
				220,
				221,
				222,
				223,
				224,
				225,
				226,
				227,
				228,
				229,
				230,
				231,
				232,
				233,
				234,
				235,
				236,
				237,
				238,
				239,
				240,
				241,
				242,
				243,
				244,
				245,
				246,
				247,
				248,
				249,
				250,
				251,
				252,
				253,
				254,
				255
			};

			/// <summary>
			/// An empty array yields an empty string. A null array throws on bytes.Length before
			/// the loop starts.
			/// </summary>
			public static string Decode(byte[] bytes)
			{
				StringBuilder builder = new StringBuilder(bytes.Length);
				for (int i = 0; i < bytes.Length; i++)
				{
					byte value = bytes[i];
					char character = (char)CodePoints[value];
					builder.Append(character);
				}
				return builder.ToString();
			}
		}

		/// <summary>
		/// Collects written byte arrays in an internal YDB and passes them to a target YDB in
		/// batches. Write forwards once buffer.JB reaches flushThreshold, and Flush forwards
		/// whatever remains. SetTarget must run before anything is forwarded, because target starts
		/// null.
		/// </summary>
		private class BufferedWriter
		{
			/// <summary>
			/// Batch limit used by the parameterless constructor; the other constructor replaces it
			/// with its argument.
			/// </summary>
			private readonly long flushThreshold = 32768L;

			private readonly YDB buffer;

			private YDB target;

			public BufferedWriter()
			{
				buffer = YDB.ZB();
			}

			public BufferedWriter(long threshold)
			{
				flushThreshold = threshold;
				buffer = YDB.ZB();
			}

			/// <summary>
			/// Calls HB on the new target before any bytes reach it. CZ calls this before it
			/// creates the print stream.
			/// </summary>
			public void SetTarget(YDB output)
			{
				target = output;
				target.HB();
			}

			/// <summary>
			/// The check comes after the append. A single array larger than the threshold is
			/// therefore forwarded at once, together with anything already buffered.
			/// </summary>
			public void Write(byte[] data)
			{
				buffer.IB(data);
				if (buffer.JB >= flushThreshold)
				{
					buffer.AC(target);
					buffer.EB();
				}
			}

			/// <summary>
			/// Forwards the remainder regardless of size. CZ calls it in a finally block, so bytes
			/// left after the last threshold crossing still reach the target.
			/// </summary>
			public void Flush()
			{
				buffer.AC(target);
				buffer.EB();
			}
		}

		/// <summary>
		/// Signature of the password callback given to the native open calls. It receives the
		/// native document being opened and the password; Authorize builds its ushort result from a
		/// bool with ImGearPDF.FB.
		/// </summary>
		public delegate ushort CPC(IntPtr pNativePDDoc, string Password);

		public struct DPC
		{
			/// <summary>
			/// Each bool is marshalled as a single byte (I1) instead of the default four-byte form.
			/// Reordering or retyping these fields changes the block the native side receives.
			/// </summary>
			[MarshalAs(UnmanagedType.I1)]
			public bool A;
			[MarshalAs(UnmanagedType.I1)]
			public bool B;
			[MarshalAs(UnmanagedType.I1)]
			public bool C;
			[MarshalAs(UnmanagedType.I1)]
			public bool D;
			[MarshalAs(UnmanagedType.I1)]
			public bool E;
			public int F;
			public int G;
			public int H;
			[MarshalAs(UnmanagedType.I1)]
			public bool I;
		}

		/// <summary>
		/// Holds the delegate passed to the native open calls. Keeping it in a field keeps it
		/// reachable for the life of this object, which a delegate marshalled as an unmanaged
		/// function pointer needs.
		/// </summary>
		private CPC authProc;

		/// <summary>
		/// Set true by ReleaseDocument only when the native document was actually let go. It stays
		/// false while FQ shows other references.
		/// </summary>
		private bool disposed;

		/// <summary>
		/// Managed document wrapper. The file and buffer constructors create it only after the
		/// native open returns a non-zero handle; the parameterless constructor leaves it null.
		/// </summary>
		internal ImGearPDFDocument X;

		/// <summary>
		/// Length of the character sequence StripPasswordMarker searches for; that method uses the
		/// literal 9 itself.
		/// </summary>
		private const int PasswordMarkerLength = 9;

		/// <summary>
		/// Starts true and is written only by Authorize. The open constructors read it in their
		/// catch blocks to tell a refused password from other failures.
		/// </summary>
		private bool authorized = true;

		/// <summary>
		/// Count of optional content groups reported by the native document. Stays 0 if the native
		/// call throws and AR returns.
		/// </summary>
		public int QU
		{
			get
			{
				int result = 0;
				try
				{
					result = PDDocGetOCGsCount(S);
				}
				catch (Exception ex)
				{
					AR(ex);
				}
				return result;
			}
		}

		/// <summary>
		/// Native reference count, or 0 when S is IntPtr.Zero, so a released document reads as
		/// unreferenced. ReleaseDocument keeps the native document alive while this is above 1.
		/// </summary>
		public int FQ
		{
			get
			{
				int result = 0;
				try
				{
					if (S != IntPtr.Zero)
					{
						result = PDDocGetRefCount(S);
					}
				}
				catch (Exception ex)
				{
					AR(ex);
				}
				return result;
			}
		}

		/// <summary>
		/// Page count from the native document. IX, JX and KX use it as the bound for page indexes.
		/// </summary>
		public int XU
		{
			get
			{
				int result = 0;
				try
				{
					result = PDDocGetPageCount(S);
				}
				catch (Exception ex)
				{
					AR(ex);
				}
				return result;
			}
		}

		/// <summary>
		/// Reverses the format mapping in the open constructors. RQC.B gives PTIFF, RQC.C gives
		/// PDFA_TIFF, and any other code, including RQC.A, gives UNKNOWN.
		/// </summary>
		public ImGearFormats BV
		{
			get
			{
				ImGearFormats result = ImGearFormats.UNKNOWN;
				try
				{
					RQC format = PDFDocumentGetFormat(S);
					switch (format)
					{
						case RQC.B:
							result = ImGearFormats.PTIFF;
							break;
						case RQC.C:
							result = ImGearFormats.PDFA_TIFF;
							break;
					}
				}
				catch (Exception ex)
				{
					AR(ex);
				}
				return result;
			}
		}

		/// <summary>
		/// Checks for XFA first and only then for dynamic XFA, so a document without XFA is NONE.
		/// Unlike its neighbours this property has no try/catch, so native errors propagate.
		/// </summary>
		public ImGearPDFXFAContentTypes DV
		{
			get
			{
				if (PDFDocumentHasXFA(S))
				{
					if (PDFDocumentHasDynamicXFA(S))
					{
						return ImGearPDFXFAContentTypes.DYNAMIC;
					}
					return ImGearPDFXFAContentTypes.STATIC;
				}
				return ImGearPDFXFAContentTypes.NONE;
			}
		}

		/// <summary>
		/// Wraps the native Cos document in a new BPC on every read. Returns null if the native
		/// call throws and AR returns.
		/// </summary>
		internal BPC GV
		{
			get
			{
				BPC result = null;
				try
				{
					result = new BPC(PDDocGetCosDoc(S));
				}
				catch (Exception ex)
				{
					AR(ex);
				}
				return result;
			}
		}

		/// <summary>
		/// Static, so it needs no open document.
		/// </summary>
		public static int UU => PDDocGetHostEncoding();

		/// <summary>
		/// Each extern below binds to an export of igPDFnu.dll. Most take the native document
		/// handle as their first argument.
		/// </summary>
		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_GetOCGsCount")]
		private static extern int PDDocGetOCGsCount(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_IsModified")]
		private static extern bool PDFDocumentIsModified(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_GetHostEncoding")]
		private static extern int PDDocGetHostEncoding();

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_GetRefCount")]
		private static extern int PDDocGetRefCount(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_GetPageCount")]
		private static extern int PDDocGetPageCount(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_DeleteAcroform")]
		private static extern void PDDocDeleteAcroform(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_GetFormat")]
		private static extern RQC PDFDocumentGetFormat(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_HasXFA")]
		private static extern bool PDFDocumentHasXFA(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_HasDynamicXFA")]
		private static extern bool PDFDocumentHasDynamicXFA(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_GetCosDoc")]
		private static extern IntPtr PDDocGetCosDoc(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_Create")]
		private static extern IntPtr PDFDocumentCreate();

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_OpenBuffer")]
		private static extern IntPtr PDFDocumentOpenBuffer(RQC format, byte[] buffer, int length, [MarshalAs(UnmanagedType.LPStr)] string password, [MarshalAs(UnmanagedType.FunctionPtr)] CPC authCallback);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_OpenFileName")]
		private static extern IntPtr PDFDocumentOpenFileName(RQC format, [MarshalAs(UnmanagedType.LPStr)] string fileName, [MarshalAs(UnmanagedType.LPStr)] string password, [MarshalAs(UnmanagedType.FunctionPtr)] CPC authCallback);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_TranslateToHostEncoding")]
		private static extern int PDDocTranslateToHostEncoding([MarshalAs(UnmanagedType.LPStr)] StringBuilder text, int length);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_RegisterAuthProc")]
		private static extern void PDFDocumentRegisterAuthProc([MarshalAs(UnmanagedType.FunctionPtr)] CPC authCallback, IntPtr clientData);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_ConvertTextToPaths")]
		private static extern int PDFDocumentConvertTextToPaths(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_Delete")]
		private static extern void PDFDocumentDelete(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_GetBookmarkRoot")]
		private static extern IntPtr PDDocGetBookmarkRoot(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_GetSecurityData")]
		private static extern IntPtr PDDocGetSecurityData(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_GetNewCryptHandler")]
		private static extern IntPtr PDDocGetNewCryptHandler(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_GetNewSecurityData")]
		private static extern IntPtr PDDocGetNewSecurityData(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_GetNewSecurityInfo")]
		private static extern ImGearPDFSecurityInfoFlags PDDocGetNewSecurityInfo(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_SetNewCryptHandler")]
		private static extern ImGearPDFSecurityInfoFlags PDDocSetNewCryptHandler(IntPtr doc, IntPtr handlerName, IntPtr reserved);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_SetNewSecurityData")]
		private static extern ImGearPDFSecurityInfoFlags PDDocSetNewSecurityData(IntPtr doc, [MarshalAs(UnmanagedType.LPStruct)] ImGearPDFSecurityData data);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_GetOCG")]
		private static extern IntPtr PDDocGetOCG(IntPtr doc, int index);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_SetInfoAuto")]
		private static extern void PDFDocumentSetInfoAuto(IntPtr doc, [MarshalAs(UnmanagedType.LPStr)] string key, [MarshalAs(UnmanagedType.LPStr)] string value, int length);

		/// <summary>
		/// Declared twice with the same entry point. The IntPtr form is called with IntPtr.Zero and
		/// length 0 to get the needed size; the StringBuilder form then fills a buffer of that size
		/// (see CX).
		/// </summary>
		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_GetInfoAuto")]
		private static extern int PDFDocumentGetInfoAuto(IntPtr doc, [MarshalAs(UnmanagedType.LPStr)] string key, [MarshalAs(UnmanagedType.LPStr)] StringBuilder value, int length);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_GetInfoAuto")]
		private static extern int PDFDocumentGetInfoAuto(IntPtr doc, [MarshalAs(UnmanagedType.LPStr)] string key, IntPtr value, int length);

		/// <summary>
		/// Same two-call pattern as GetInfoAuto, but returns raw bytes that EX decodes itself.
		/// </summary>
		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_GetInfoNonXmp")]
		private static extern int PDFDocumentGetInfoNonXmp(IntPtr doc, [MarshalAs(UnmanagedType.LPStr)] string key, byte[] value, int length);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_GetInfoNonXmp")]
		private static extern int PDFDocumentGetInfoNonXmp(IntPtr doc, [MarshalAs(UnmanagedType.LPStr)] string key, IntPtr value, int length);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_IsSame")]
		private static extern bool PDFDocumentIsSame(IntPtr doc, [MarshalAs(UnmanagedType.LPStr)] string fileName);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_Print")]
		private static extern void PDDocPrint(IntPtr doc, [MarshalAs(UnmanagedType.LPStruct)] ImGearPDFPrintOptions options);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_SetDrariVanCreator")]
		private static extern void PDFDocumentSetCreator(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_SetXAPMetadata")]
		private static extern void PDDocSetXAPMetadata(IntPtr doc, IntPtr metadata);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_GetXAPMetadata")]
		private static extern IntPtr PDDocGetXAPMetadata(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_GetRoot")]
		private static extern void PDDocGetRoot(IntPtr doc, ref IntPtr root);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_InsertPages")]
		private static extern void PDDocInsertPages(IntPtr doc, int afterPage, IntPtr sourceDoc, int startPage, int pageCount, ushort flags);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_ReplacePages")]
		private static extern void PDDocReplacePages(IntPtr doc, int startPage, IntPtr sourceDoc, int sourceStartPage, int pageCount, ushort mergeTextAnnots);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_DeletePages")]
		private static extern void PDDocDeletePages(IntPtr doc, int firstPage, int lastPage);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_Release")]
		private static extern void PDDocRelease(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_AcquirePDPage")]
		private static extern IntPtr PDDocAcquirePDPage(IntPtr doc, int pageNumber);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_Authorize")]
		private static extern ImGearPDFPermsFlags PDDocAuthorize(IntPtr doc, ImGearPDFPermsFlags permissions, [MarshalAs(UnmanagedType.LPStr)] string password);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_PermRequest")]
		private static extern ImGearPDFPermReqStatus PDDocPermRequest(IntPtr doc, ImGearPDFPermReqObj requestObject, ImGearPDFPermReqOpr operation, [MarshalAs(UnmanagedType.LPStr)] string authData);

		/// <summary>
		/// These three password exports marshal wide (LPWStr) strings, unlike the LPStr strings in
		/// the other declarations.
		/// </summary>
		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_GetUserOrOwnerPassword")]
		private static extern int PDFDocumentGetUserOrOwnerPassword(IntPtr doc, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder password, int length);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_GetUserPassword")]
		private static extern int PDFDocumentGetUserPassword(IntPtr doc, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder password, int length);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_GetOwnerPassword")]
		private static extern int PDFDocumentGetOwnerPassword(IntPtr doc, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder password, int length);

		/// <summary>
		/// Hands back two native handles through the ref parameters: one is wrapped as a stream,
		/// the other as temporary storage. VY and YY copy from the first and release the second.
		/// </summary>
		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_SaveCopyToTemp")]
		private static extern void PDFDocumentSaveCopyToTemp(IntPtr doc, ImGearPDFSaveFlags flags, int flags2, int version, ref IntPtr stream, ref IntPtr file);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_SaveToPDFFile")]
		private static extern void PDFDocumentSaveToPDFFile(IntPtr doc, [MarshalAs(UnmanagedType.LPStr)] string fileName, SQC format, ImGearPDFSaveFlags flags, int flags2, int version);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_SaveCompressedCopyToTempEx")]
		private static extern void PDFDocumentSaveCompressedCopyToTempEx(IntPtr doc, ImGearPDFSaveFlags flags, int flags2, int version, ref IntPtr stream, ref IntPtr file, ref DPC options);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_SaveCompressedToPDFFileEx")]
		private static extern void PDFDocumentSaveCompressedToPDFFileEx(IntPtr doc, [MarshalAs(UnmanagedType.LPStr)] string fileName, SQC format, ImGearPDFSaveFlags flags, int flags2, int version, ref DPC options);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_VerifySignatures")]
		private static extern int PDDocVerifySignatures(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_RemoveXFA")]
		private static extern void PDFDocumentRemoveXFA(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDDoc_GetCASFile")]
		private static extern IntPtr PDDocGetCASFile(IntPtr doc);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_CreatePDEFormFromAnnotation")]
		private static extern IntPtr PDFDocumentCreatePDEFormFromAnnotation(IntPtr doc, IntPtr annotation);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_FlattenAnnotation")]
		private static extern IntPtr PDFDocumentFlattenAnnotation(IntPtr doc, IntPtr annotation, bool flag);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_FlattenFormField")]
		private static extern void PDFDocumentFlattenFormField(IntPtr doc, IntPtr field, bool flag);

		[DllImport("igPDFnu.dll", EntryPoint = "CPDFDocument_FlattenFormFields")]
		private static extern void PDFDocumentFlattenFormFields(IntPtr doc, bool flag);

		/// <summary>
		/// Creates an empty native document and sets up no password callback, so X stays null. A
		/// zero handle becomes a PDF_ErrorOpeningFile error, which the catch passes to AR like any
		/// native exception.
		/// </summary>
		private GPC()
		{
			try
			{
				S = PDFDocumentCreate();
				if (S == IntPtr.Zero)
				{
					ImGearException.ThrowError(ImGearErrorCodes.PDF_ErrorOpeningFile, DVC.B(1613));
				}
			}
			catch (Exception ex)
			{
				AR(ex);
			}
		}

		/// <summary>
		/// Opens a document from a byte buffer. InitAuthProc must run first because authProc is
		/// passed as the callback. A null buffer throws on buffer.Length.
		/// </summary>
		private GPC(ImGearFormats format, byte[] buffer, string password)
		{
			InitAuthProc();
			// Formats other than PTIFF and PDFA_TIFF open as RQC.A; BV maps the codes back.
			RQC nativeFormat = RQC.A;
			switch (format)
			{
				case ImGearFormats.PTIFF:
					nativeFormat = RQC.B;
					break;
				case ImGearFormats.PDFA_TIFF:
					nativeFormat = RQC.C;
					break;
			}
			try
			{
				S = PDFDocumentOpenBuffer(nativeFormat, buffer, buffer.Length, password, authProc);
				if (S == IntPtr.Zero)
				{
					ImGearException.ThrowError(ImGearErrorCodes.PDF_ErrorOpeningFile, DVC.B(1660));
				}
				X = new ImGearPDFDocument(this, (MY)0);
			}
			catch (Exception ex)
			{
				// The order of checks matters. A password refused by Authorize during the native
				// call is reported first, then a missing handle. Only failures after a successful
				// open, such as building X, go to AR.
				if (!authorized)
				{
					ImGearException.ThrowError(ImGearErrorCodes.PDF_ErrorOpeningFile, DVC.B(1703));
				}
				if (S == IntPtr.Zero)
				{
					ImGearException.ThrowError(ImGearErrorCodes.PDF_ErrorOpeningFile, DVC.B(1660));
				}
				AR(ex);
			}
			// Runs after both the successful path and the path handled by AR.
			BR();
		}

		/// <summary>
		/// Same flow as the buffer constructor, except that the native side reads the named file
		/// itself.
		/// </summary>
		private GPC(ImGearFormats format, string fileName, string password)
		{
			InitAuthProc();
			RQC nativeFormat = RQC.A;
			switch (format)
			{
				case ImGearFormats.PTIFF:
					nativeFormat = RQC.B;
					break;
				case ImGearFormats.PDFA_TIFF:
					nativeFormat = RQC.C;
					break;
			}
			try
			{
				S = PDFDocumentOpenFileName(nativeFormat, fileName, password, authProc);
				if (S == IntPtr.Zero)
				{
					ImGearException.ThrowError(ImGearErrorCodes.PDF_ErrorOpeningFile, DVC.B(1660));
				}
				X = new ImGearPDFDocument(this, (MY)0);
			}
			catch (Exception ex)
			{
				if (!authorized)
				{
					ImGearException.ThrowError(ImGearErrorCodes.PDF_ErrorOpeningFile, DVC.B(1703));
				}
				if (S == IntPtr.Zero)
				{
					ImGearException.ThrowError(ImGearErrorCodes.PDF_ErrorOpeningFile, DVC.B(1660));
				}
				AR(ex);
			}
			BR();
		}

		/// <summary>
		/// Returns true when the native call throws and AR returns, so an error reads as modified.
		/// </summary>
		public bool SU()
		{
			bool result = true;
			try
			{
				result = PDFDocumentIsModified(S);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
			return result;
		}

		/// <summary>
		/// Calls the native export directly, with no try/catch.
		/// </summary>
		public void ZU()
		{
			PDDocDeleteAcroform(S);
		}

		/// <summary>
		/// Factory for an empty document, built by the private constructor.
		/// </summary>
		public static GPC SE()
		{
			return new GPC();
		}

		/// <summary>
		/// Detects the format of file A and opens it through the matching factory. PTIFF uses the
		/// string value of one PTIFF filter parameter as the password. PDFA_TIFF is converted using
		/// four PDFA_TIFF filter parameters. Any other detected format returns null. The stream is
		/// disposed in finally after the factory has opened the document by file name.
		/// </summary>
		public static GPC JV(string A)
		{
			ImGearMetadataFormats imGearMetadataFormats = default(ImGearMetadataFormats);
			FileStream fileStream = new FileStream(A, FileMode.Open, FileAccess.Read, FileShare.Read);
			try
			{
				// The stream is wrapped by YDB.VB and passed to ImGearPDF.Z, whose result selects
				// the branch.
				imGearMetadataFormats = ImGearPDF.Z(YDB.VB(fileStream));
				switch (imGearMetadataFormats)
				{
					case ImGearMetadataFormats.PTIFF:
					{
						// The parameter value is cast to string. A value of another type throws
						// InvalidCastException before KV runs.
						string fileName = (string)ImGearFileFormats.Filters.Get(ImGearFormats.PTIFF).Parameters.GetByName(DVC.B(663)).Value;
						return KV(fileStream, fileName);
					}
					case ImGearMetadataFormats.PDFA_TIFF:
					{
						// Each value is cast directly to int, string or bool. A parameter of
						// another type throws InvalidCastException before MV is reached.
						int width = (int)ImGearFileFormats.Filters.Get(ImGearFormats.PDFA_TIFF).Parameters.GetByName(DVC.B(680)).Value;
						int height = (int)ImGearFileFormats.Filters.Get(ImGearFormats.PDFA_TIFF).Parameters.GetByName(DVC.B(691)).Value;
						string codePageName = (string)ImGearFileFormats.Filters.Get(ImGearFormats.PDFA_TIFF).Parameters.GetByName(DVC.B(704)).Value;
						bool option = (bool)ImGearFileFormats.Filters.Get(ImGearFormats.PDFA_TIFF).Parameters.GetByName(DVC.B(733)).Value;
						return MV(fileStream, width, height, codePageName, option);
					}
					default:
						return null;
				}
			}
			finally
			{
				if (fileStream != null)
				{
					((IDisposable)fileStream).Dispose();
				}
			}
		}

		/// <summary>
		/// Only the stream's Name is used: the native side opens the file by path with B as the
		/// password. The stream's position and contents play no part.
		/// </summary>
		public static GPC KV(FileStream A, string B)
		{
			return new GPC(ImGearFormats.PTIFF, A.Name, B);
		}

		/// <summary>
		/// Probes whether the stream's file can be opened again for reading with
		/// FileShare.ReadWrite. Non-FileStream streams and any open failure give false, and a
		/// successful probe handle is closed at once.
		/// </summary>
		private static bool CanReopenFile(Stream stream)
		{
			if (!(stream is FileStream))
			{
				return false;
			}
			FileStream fileStream = null;
			try
			{
				fileStream = new FileStream(((FileStream)stream).Name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			}
			catch (Exception)
			{
				return false;
			}
			fileStream.Close();
			return true;
		}

		/// <summary>
		/// Reads from the stream's current position, taken from A.GB, to the end into a byte array,
		/// then opens it as PTIFF with password B. If nothing remains, no document is created and
		/// null is returned. The finally block moves the stream back to startPosition with OB, so
		/// callers see the position unchanged on success or failure.
		/// </summary>
		public static GPC KV(YDB A, string B)
		{
			GPC document = null;
			long startPosition = 0L;
			try
			{
				startPosition = A.GB;
				A.OB(0L, UDB.END);
				// The span is narrowed to int. For example, a start of 100 and an end of 1100 give
				// a length of 1000.
				int length = (int)(A.GB - startPosition);
				if (length > 0)
				{
					A.OB(startPosition, UDB.BEGIN);
					byte[] array = new byte[length];
					A.MB(array, (int)startPosition, length);
					document = new GPC(ImGearFormats.PTIFF, array, B);
				}
			}
			finally
			{
				A.OB(startPosition, UDB.BEGIN);
			}
			return document;
		}

		/// <summary>
		/// Converts the file at A.Name with ImGearPDF.CB using B through E, then opens the
		/// resulting file name as PDFA_TIFF with an empty password.
		/// </summary>
		public static GPC MV(FileStream A, int B, int C, string D, bool E)
		{
			string fileName = ImGearPDF.CB(A.Name, B, C, D, E);
			return new GPC(ImGearFormats.PDFA_TIFF, fileName, "");
		}

		/// <summary>
		/// Prefers converting by file name when the stream wraps a FileStream whose file can be
		/// reopened. Any exception on that path is swallowed. The method then falls back to
		/// converting the stream itself with the YDB overload of ImGearPDF.CB, reading the result
		/// into a buffer as KV(YDB) does.
		/// </summary>
		public static GPC MV(YDB A, int B, int C, string D, bool E)
		{
			if (A.FB is FileStream && CanReopenFile(A.FB))
			{
				try
				{
					string fileName = ImGearPDF.CB(((FileStream)A.FB).Name, B, C, D, E);
					return new GPC(ImGearFormats.PDFA_TIFF, fileName, "");
				}
				catch (Exception)
				{
				}
			}
			GPC document = null;
			// The finally block repositions the converted stream to its own startPosition. Stream
			// A is not repositioned here.
			YDB converted = ImGearPDF.CB(A, B, C, D, E);
			long startPosition = 0L;
			try
			{
				startPosition = converted.GB;
				converted.OB(0L, UDB.END);
				int length = (int)(converted.GB - startPosition);
				if (length > 0)
				{
					converted.OB(startPosition, UDB.BEGIN);
					byte[] array = new byte[length];
					converted.MB(array, (int)startPosition, length);
					document = new GPC(ImGearFormats.PDFA_TIFF, array, "");
				}
			}
			finally
			{
				converted.OB(startPosition, UDB.BEGIN);
			}
			return document;
		}

		/// <summary>
		/// Creates the callback delegate. Both open constructors call this before the native open,
		/// so the field is set when it is marshalled.
		/// </summary>
		private void InitAuthProc()
		{
			authProc = Authorize;
		}

		/// <summary>
		/// Converts A with the native host-encoding translation, using the builder's length as the
		/// buffer length. The translated text replaces A only after the native call returns.
		/// </summary>
		public static void PV(ref string A)
		{
			StringBuilder stringBuilder = new StringBuilder(A);
			PDDocTranslateToHostEncoding(stringBuilder, stringBuilder.Length);
			A = stringBuilder.ToString();
		}

		/// <summary>
		/// Registers A with the native library, with null client data and no use of S. Unlike the
		/// open constructors, this keeps no reference to A, so the caller must keep the delegate
		/// reachable while native code may call it.
		/// </summary>
		public void RV(CPC A)
		{
			try
			{
				PDFDocumentRegisterAuthProc(A, IntPtr.Zero);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
		}

		/// <summary>
		/// Passes disposing=false, so neither managed disposal nor the native delete runs from the
		/// finalizer.
		/// </summary>
		~GPC()
		{
			ReleaseDocument(false);
		}

		/// <summary>
		/// Suppresses finalization even when ReleaseDocument kept the native document alive because
		/// of other references.
		/// </summary>
		public override void Dispose()
		{
			ReleaseDocument(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// When FQ is above 1, other references exist. An explicit Dispose then only calls HC (the
		/// native delete call), and S and disposed stay as they are. With 1 or fewer, Dispose runs
		/// base.Dispose, and both the Dispose and finalizer paths zero S and set disposed. Example:
		/// FQ of 2 with disposing true calls HC and keeps S; FQ of 1 calls base.Dispose and clears
		/// S.
		/// </summary>
		private void ReleaseDocument(bool disposing)
		{
			bool release = true;
			if (!disposed)
			{
				if (FQ > 1)
				{
					release = false;
				}
				if (disposing)
				{
					if (release)
					{
						base.Dispose();
					}
					else
					{
						HC();
					}
				}
				if (release)
				{
					S = IntPtr.Zero;
				}
			}
			// On a call after release, release is still true, so disposed stays true and nothing
			// else runs.
			disposed = release;
		}

		/// <summary>
		/// Asks the native document to convert its text to paths and ignores the int it returns.
		/// </summary>
		internal void TV()
		{
			try
			{
				PDFDocumentConvertTextToPaths(S);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
		}

		/// <summary>
		/// Deletes the native object for S. ReleaseDocument calls this instead of base.Dispose when
		/// other references remain.
		/// </summary>
		internal override void HC()
		{
			try
			{
				PDFDocumentDelete(S);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
		}

		/// <summary>
		/// Removes the first occurrence of a fixed nine-character sequence from UserPW, then
		/// separately from OwnerPW. A null data object returns at once, and null or shorter fields
		/// are left alone. Example, with M standing for the sequence: "abMcd" becomes "abcd", and
		/// "MabM" loses only the leading M.
		/// </summary>
		private void StripPasswordMarker(ref ImGearPDFSecurityData data)
		{
			if (data == null)
			{
				return;
			}
			if (data.UserPW != null && data.UserPW.Length >= 9)
			{
				int i = 0;
				// The bound Length - 9 keeps i + 8 inside the string. For a 12-character password,
				// i runs from 0 to 3.
				while (i <= data.UserPW.Length - 9)
				{
					if (data.UserPW[i] == '(' && data.UserPW[i + 1] == (char)1111 && data.UserPW[i + 2] == 'N' && data.UserPW[i + 3] == '^' && data.UserPW[i + 4] == 'N' && data.UserPW[i + 5] == 'u' && data.UserPW[i + 6] == (char)1033 && data.UserPW[i + 7] == 'A' && data.UserPW[i + 8] == 'd')
					{
						data.UserPW = data.UserPW.Remove(i, 9);
						break;
					}
					i++;
				}
			}
			// Written as an early return, so a missing or short owner password ends the method
			// after the user password is handled.
			if (data.OwnerPW == null || data.OwnerPW.Length < 9)
			{
				return;
			}
			int j = 0;
			while (j <= data.OwnerPW.Length - 9)
			{
				if (data.OwnerPW[j] == '(' && data.OwnerPW[j + 1] == (char)1111 && data.OwnerPW[j + 2] == 'N' && data.OwnerPW[j + 3] == '^' && data.OwnerPW[j + 4] == 'N' && data.OwnerPW[j + 5] == 'u' && data.OwnerPW[j + 6] == (char)1033 && data.OwnerPW[j + 7] == 'A' && data.OwnerPW[j + 8] == 'd')
				{
					data.OwnerPW = data.OwnerPW.Remove(j, 9);
					break;
				}
				j++;
			}
		}

		/// <summary>
		/// Chooses a PDF color space for the DIB from the bit depth GBB.N reports for format.C.
		/// Depths 1 to 8 use the DVC.B(758) space when there is no palette or GDB.E accepts the
		/// palette; other palettes build an indexed space over the DVC.B(779) base. 24 bits use
		/// DVC.B(779), 32 bits use DVC.B(29), and any other depth throws PDF_FormatNotSupported.
		/// The caller disposes the result.
		/// </summary>
		private ImGearPDEColorSpace CreateColorSpace(ImGearDIB dib, XY format)
		{
			ImGearPDEColorSpace imGearPDEColorSpace = null;
			ImGearPDEColorSpace baseColorSpace = null;
			bool indexed = false;
			ImGearPDEColorDataIndexed imGearPDEColorDataIndexed = null;
			int paletteSize = 0;
			try
			{
				ImGearRGBQuad[] palette = format.B.B;
				int bitDepth = GBB.N(format.C);
				switch (bitDepth)
				{
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
					case 8:
						if (palette == null || GDB.E(palette))
						{
							imGearPDEColorSpace = new ImGearPDEColorSpace(new ImGearPDFAtom(DVC.B(758)));
							break;
						}
						indexed = true;
						baseColorSpace = new ImGearPDEColorSpace(new ImGearPDFAtom(DVC.B(779)));
						break;
					case 24:
						imGearPDEColorSpace = new ImGearPDEColorSpace(new ImGearPDFAtom(DVC.B(779)));
						break;
					case 32:
						imGearPDEColorSpace = new ImGearPDEColorSpace(new ImGearPDFAtom(DVC.B(29)));
						break;
					default:
						ImGearException.ThrowError(ImGearErrorCodes.PDF_FormatNotSupported);
						break;
				}
				// The lookup table holds three bytes per entry, in red, green, blue order. If
				// GDB.C gives 16, HiVal is 15 and LookUp is 48 bytes. The palette then needs at
				// least 16 entries, or the loop throws IndexOutOfRangeException.
				if (indexed)
				{
					paletteSize = GDB.C(bitDepth);
					imGearPDEColorDataIndexed = new ImGearPDEColorDataIndexed();
					imGearPDEColorDataIndexed.BaseColorSpace = baseColorSpace;
					imGearPDEColorDataIndexed.HiVal = paletteSize - 1;
					imGearPDEColorDataIndexed.LookUp = new byte[paletteSize * 3];
					for (int i = 0; i < paletteSize; i++)
					{
						imGearPDEColorDataIndexed.LookUp[i * 3] = palette[i].Red;
						imGearPDEColorDataIndexed.LookUp[i * 3 + 1] = palette[i].Green;
						imGearPDEColorDataIndexed.LookUp[i * 3 + 2] = palette[i].Blue;
					}
					imGearPDEColorSpace = new ImGearPDEColorSpace(new ImGearPDFAtom(DVC.B(14)), imGearPDEColorDataIndexed);
				}
			}
			finally
			{
				// The base space is disposed in finally, both after the indexed space is built
				// from it and on the error path.
				baseColorSpace?.Dispose();
			}
			return imGearPDEColorSpace;
		}

		/// <summary>
		/// Maps the integer from ImGearCommonFormats.C().KB to a decimal using two curves that meet
		/// at 75, where both give 0.54234. From 75 up, the value falls linearly to about 0.0083 at
		/// 100. Below 75 it rises logarithmically: 50 gives about 2.84 and 1 gives 25. A setting of
		/// 0 makes Math.Log(0) negative infinity, so the result becomes positive infinity.
		/// </summary>
		private double GetJpegQuality()
		{
			int quality = ImGearCommonFormats.C().KB;
			double result = ((quality >= 75) ? ((quality - 75.0) * -0.5340066666666667 / 25.0 + 0.54234) : (-24.45766 / Math.Log(75.0) * Math.Log(quality) + 25.0));
			return result;
		}

		/// <summary>
		/// AW calls this twice. The first call, with null arrays, only learns that each array needs
		/// 3 entries; the second fills arrays of that size. The decimation setting from
		/// ImGearCommonFormats.C().LB picks the horizontal and vertical factors per component;
		/// H2V2H1V1H1V1 gives [2,1,1] for both. An unlisted setting leaves the entries unset, while
		/// the counts are always 3.
		/// </summary>
		private void FillSamplingFactors(ImGearPDFBasArray hSamples, ref uint hCount, ImGearPDFBasArray vSamples, ref uint vCount)
		{
			ImGearDecimationTypes decimation = ImGearCommonFormats.C().LB;
			if (hSamples != null && vSamples != null)
			{
				switch (decimation)
				{
					case ImGearDecimationTypes.H1V1H1V1H1V1:
						hSamples.PutInt(0, bLocked: false, 1);
						hSamples.PutInt(1, bLocked: false, 1);
						hSamples.PutInt(2, bLocked: false, 1);
						vSamples.PutInt(0, bLocked: false, 1);
						vSamples.PutInt(1, bLocked: false, 1);
						vSamples.PutInt(2, bLocked: false, 1);
						break;
					case ImGearDecimationTypes.H2V1H1V1H1V1:
						hSamples.PutInt(0, bLocked: false, 2);
						hSamples.PutInt(1, bLocked: false, 1);
						hSamples.PutInt(2, bLocked: false, 1);
						vSamples.PutInt(0, bLocked: false, 1);
						vSamples.PutInt(1, bLocked: false, 1);
						vSamples.PutInt(2, bLocked: false, 1);
						break;
					case ImGearDecimationTypes.H1V2H1V1H1V1:
						hSamples.PutInt(0, bLocked: false, 1);
						hSamples.PutInt(1, bLocked: false, 1);
						hSamples.PutInt(2, bLocked: false, 1);
						vSamples.PutInt(0, bLocked: false, 2);
						vSamples.PutInt(1, bLocked: false, 1);
						vSamples.PutInt(2, bLocked: false, 1);
						break;
					case ImGearDecimationTypes.H2V2H1V1H1V1:
						hSamples.PutInt(0, bLocked: false, 2);
						hSamples.PutInt(1, bLocked: false, 1);
						hSamples.PutInt(2, bLocked: false, 1);
						vSamples.PutInt(0, bLocked: false, 2);
						vSamples.PutInt(1, bLocked: false, 1);
						vSamples.PutInt(2, bLocked: false, 1);
						break;
					case ImGearDecimationTypes.H2V2H2V1H2V1:
						hSamples.PutInt(0, bLocked: false, 2);
						hSamples.PutInt(1, bLocked: false, 2);
						hSamples.PutInt(2, bLocked: false, 2);
						vSamples.PutInt(0, bLocked: false, 2);
						vSamples.PutInt(1, bLocked: false, 1);
						vSamples.PutInt(2, bLocked: false, 1);
						break;
					case ImGearDecimationTypes.H4V2H1V1H1V1:
						hSamples.PutInt(0, bLocked: false, 4);
						hSamples.PutInt(1, bLocked: false, 1);
						hSamples.PutInt(2, bLocked: false, 1);
						vSamples.PutInt(0, bLocked: false, 2);
						vSamples.PutInt(1, bLocked: false, 1);
						vSamples.PutInt(2, bLocked: false, 1);
						break;
					case ImGearDecimationTypes.H2V4H1V1H1V1:
						hSamples.PutInt(0, bLocked: false, 2);
						hSamples.PutInt(1, bLocked: false, 1);
						hSamples.PutInt(2, bLocked: false, 1);
						vSamples.PutInt(0, bLocked: false, 4);
						vSamples.PutInt(1, bLocked: false, 1);
						vSamples.PutInt(2, bLocked: false, 1);
						break;
					case ImGearDecimationTypes.H4V1H1V1H1V1:
						hSamples.PutInt(0, bLocked: false, 4);
						hSamples.PutInt(1, bLocked: false, 1);
						hSamples.PutInt(2, bLocked: false, 1);
						vSamples.PutInt(0, bLocked: false, 1);
						vSamples.PutInt(1, bLocked: false, 1);
						vSamples.PutInt(2, bLocked: false, 1);
						break;
					case ImGearDecimationTypes.H1V4H1V1H1V1:
						hSamples.PutInt(0, bLocked: false, 1);
						hSamples.PutInt(1, bLocked: false, 1);
						hSamples.PutInt(2, bLocked: false, 1);
						vSamples.PutInt(0, bLocked: false, 4);
						vSamples.PutInt(1, bLocked: false, 1);
						vSamples.PutInt(2, bLocked: false, 1);
						break;
					case ImGearDecimationTypes.H4V1H2V1H2V1:
						hSamples.PutInt(0, bLocked: false, 4);
						hSamples.PutInt(1, bLocked: false, 2);
						hSamples.PutInt(2, bLocked: false, 2);
						vSamples.PutInt(0, bLocked: false, 1);
						vSamples.PutInt(1, bLocked: false, 1);
						vSamples.PutInt(2, bLocked: false, 1);
						break;
					case ImGearDecimationTypes.H1V4H1V2H1V2:
						hSamples.PutInt(0, bLocked: false, 1);
						hSamples.PutInt(1, bLocked: false, 1);
						hSamples.PutInt(2, bLocked: false, 1);
						vSamples.PutInt(0, bLocked: false, 4);
						vSamples.PutInt(1, bLocked: false, 2);
						vSamples.PutInt(2, bLocked: false, 2);
						break;
					case ImGearDecimationTypes.H4V4H2V2H2V2:
						hSamples.PutInt(0, bLocked: false, 4);
						hSamples.PutInt(1, bLocked: false, 2);
						hSamples.PutInt(2, bLocked: false, 2);
						vSamples.PutInt(0, bLocked: false, 4);
						vSamples.PutInt(1, bLocked: false, 2);
						vSamples.PutInt(2, bLocked: false, 2);
						break;
				}
			}
			hCount = 3u;
			vCount = 3u;
		}

		/// <summary>
		/// Sets the filter name in spec A for compression B and builds a parameter dictionary,
		/// returned so the caller can dispose it. The three Huffman cases share two keys: the first
		/// holds 0, 4 or -1, the second the DIB width. JPEG adds width, height, component count D,
		/// a fixed-point value from GetJpegQuality and the sampling arrays. JPEG 2000 adds width
		/// and height. LZW, JBIG2 and FLATE get no dictionary, and other values such as RAW leave
		/// A.Name unchanged.
		/// </summary>
		internal ImGearPDFBasDict AW(ref ImGearPDEFilterSpec A, ImGearCompressions B, ImGearDIB C, int D)
		{
			ImGearPDFBasDict imGearPDFBasDict = null;
			ImGearPDFBasArray hSamples = null;
			ImGearPDFBasArray vSamples = null;
			uint hCount = 0u;
			uint vCount = 0u;
			switch (B)
			{
				case ImGearCompressions.HUFFMAN_G3:
					A.Name = new ImGearPDFAtom(DVC.B(798));
					imGearPDFBasDict = new ImGearPDFBasDict(this, bLocked: false, 2u);
					imGearPDFBasDict.PutInt(new ImGearPDFAtom(DVC.B(827)), bLocked: false, 0);
					imGearPDFBasDict.PutInt(new ImGearPDFAtom(DVC.B(830)), bLocked: false, C.Width);
					break;
				case ImGearCompressions.HUFFMAN_G32D:
					A.Name = new ImGearPDFAtom(DVC.B(798));
					imGearPDFBasDict = new ImGearPDFBasDict(this, bLocked: false, 2u);
					imGearPDFBasDict.PutInt(new ImGearPDFAtom(DVC.B(827)), bLocked: false, 4);
					imGearPDFBasDict.PutInt(new ImGearPDFAtom(DVC.B(830)), bLocked: false, C.Width);
					break;
				case ImGearCompressions.HUFFMAN_G4:
					A.Name = new ImGearPDFAtom(DVC.B(798));
					imGearPDFBasDict = new ImGearPDFBasDict(this, bLocked: false, 2u);
					imGearPDFBasDict.PutInt(new ImGearPDFAtom(DVC.B(827)), bLocked: false, -1);
					imGearPDFBasDict.PutInt(new ImGearPDFAtom(DVC.B(830)), bLocked: false, C.Width);
					break;
				case ImGearCompressions.JPEG:
					A.Name = new ImGearPDFAtom(DVC.B(845));
					imGearPDFBasDict = new ImGearPDFBasDict(this, bLocked: false, 6u);
					imGearPDFBasDict.PutInt(new ImGearPDFAtom(DVC.B(830)), bLocked: false, C.Width);
					imGearPDFBasDict.PutInt(new ImGearPDFAtom(DVC.B(864)), bLocked: false, C.Height);
					imGearPDFBasDict.PutInt(new ImGearPDFAtom(DVC.B(873)), bLocked: false, D);
					imGearPDFBasDict.PutFixed(new ImGearPDFAtom(DVC.B(886)), bLocked: false, ImGearPDF.DoubleToFixed(GetJpegQuality()));
					// This first call only fills hCount and vCount, so the arrays can be sized
					// before the second call writes into them.
					FillSamplingFactors(null, ref hCount, null, ref vCount);
					hSamples = new ImGearPDFBasArray(this, bLocked: false, hCount);
					vSamples = new ImGearPDFBasArray(this, bLocked: false, vCount);
					FillSamplingFactors(hSamples, ref hCount, vSamples, ref vCount);
					imGearPDFBasDict.Put(new ImGearPDFAtom(DVC.B(901)), hSamples);
					imGearPDFBasDict.Put(new ImGearPDFAtom(DVC.B(918)), vSamples);
					break;
				case ImGearCompressions.LZW:
					A.Name = new ImGearPDFAtom(DVC.B(935));
					break;
				case ImGearCompressions.JPEG2000:
					A.Name = new ImGearPDFAtom(DVC.B(958));
					imGearPDFBasDict = new ImGearPDFBasDict(this, bLocked: false, 2u);
					imGearPDFBasDict.PutInt(new ImGearPDFAtom(DVC.B(680)), bLocked: false, C.Width);
					imGearPDFBasDict.PutInt(new ImGearPDFAtom(DVC.B(691)), bLocked: false, C.Height);
					break;
				case ImGearCompressions.JBIG2:
					A.Name = new ImGearPDFAtom(DVC.B(977));
					break;
				case ImGearCompressions.FLATE:
					A.Name = new ImGearPDFAtom(DVC.B(996));
					break;
			}
			// Both slots refer to the one returned dictionary, or are null for the filters that
			// take none.
			A.DecodeParams = imGearPDFBasDict;
			A.EncodeParams = imGearPDFBasDict;
			return imGearPDFBasDict;
		}

		/// <summary>
		/// Names the spec DVC.B(1027) for ASCII_85 or DVC.B(1054) for ASCII_HEX; any other encoding
		/// keeps the existing name. The parameters are cleared in every case.
		/// </summary>
		private void SetTextEncodingFilter(ref ImGearPDEFilterSpec spec, ImGearPDFTextEncoding encoding)
		{
			if (encoding != ImGearPDFTextEncoding.ASCII_85)
			{
				if (encoding == ImGearPDFTextEncoding.ASCII_HEX)
				{
					spec.Name = new ImGearPDFAtom(DVC.B(1054));
				}
			}
			else
			{
				spec.Name = new ImGearPDFAtom(DVC.B(1027));
			}
			spec.DecodeParams = null;
			spec.EncodeParams = null;
		}

		/// <summary>
		/// Builds the list of (color space, bit depth) pairs that compression D can hold and asks
		/// GZ.U for a matching format for page A, with C forced as the color space. JPEG drops 1-
		/// and 4-bit bilevel, JBIG2 drops indexed and RGB, and the Huffman compressions accept only
		/// 1-bit bilevel. Compressions outside the listed cases accept bilevel 1 to 8, indexed,
		/// RGB, and gray 8 and 16. MX treats a null result as unsupported.
		/// </summary>
		internal XY CW(ImGearPage A, bool B, ImGearColorSpaceIDs C, ImGearCompressions D)
		{
			ArrayList arrayList = new ArrayList();
			switch (D)
			{
				case ImGearCompressions.RAW:
				case ImGearCompressions.JPEG:
				case ImGearCompressions.FLATE:
				case ImGearCompressions.JBIG2:
				case ImGearCompressions.LZW:
				case ImGearCompressions.JPEG2000:
					// For example, LZW gets bilevel 1, 4 and 8, indexed 8, RGB 8 and gray 8. JBIG2
					// gets bilevel 1, 4 and 8 and gray 8.
					if (D != ImGearCompressions.JPEG)
					{
						arrayList.Add(new EZ(ImGearColorSpaceIDs.BILEVEL, 1, 0, null));
						arrayList.Add(new EZ(ImGearColorSpaceIDs.BILEVEL, 4, 0, null));
					}
					arrayList.Add(new EZ(ImGearColorSpaceIDs.BILEVEL, 8, 0, null));
					if (D != ImGearCompressions.JBIG2)
					{
						arrayList.Add(new EZ(ImGearColorSpaceIDs.INDEXED, 8, 0, null));
						arrayList.Add(new EZ(ImGearColorSpaceIDs.RGB, 8, 0, null));
					}
					arrayList.Add(new EZ(ImGearColorSpaceIDs.GRAY, 8, 0, null));
					break;
				case ImGearCompressions.HUFFMAN_G3:
				case ImGearCompressions.HUFFMAN_G4:
				case ImGearCompressions.HUFFMAN_G32D:
					arrayList.Add(new EZ(ImGearColorSpaceIDs.BILEVEL, 1, 0, null));
					break;
				default:
					for (int i = 1; i <= 8; i++)
					{
						arrayList.Add(new EZ(ImGearColorSpaceIDs.BILEVEL, i, 0, null));
					}
					arrayList.Add(new EZ(ImGearColorSpaceIDs.INDEXED, 8, 0, null));
					arrayList.Add(new EZ(ImGearColorSpaceIDs.RGB, 8, 0, null));
					arrayList.Add(new EZ(ImGearColorSpaceIDs.GRAY, 8, 0, null));
					arrayList.Add(new EZ(ImGearColorSpaceIDs.GRAY, 16, 0, null));
					break;
			}
			// ImGearSaveOptions.H is taken here, and its ForceColorspace is set to C before the
			// call.
			ImGearSaveOptions imGearSaveOptions = ImGearSaveOptions.H;
			imGearSaveOptions.ForceColorspace = C;
			return GZ.U(A, arrayList, imGearSaveOptions, B, true);
		}

		/// <summary>
		/// Asks GZ.U for an 8-bit gray format only. CreateSoftMask uses it on the alpha channel
		/// copy.
		/// </summary>
		private XY ConvertToGray(ImGearPage page, bool flag)
		{
			return GZ.U(page, new ArrayList
			{
				new EZ(ImGearColorSpaceIDs.GRAY, 8, 0, null)
			}, ImGearSaveOptions.H, flag);
		}

		/// <summary>
		/// Copies the DIB row by row into a temporary native stream and wraps it as a decoded PDF
		/// image with the given color space and filters. The caller owns the result. The stream
		/// objects and their temporary storage are released in finally, on both success and
		/// failure.
		/// </summary>
		private ImGearPDEImage CreateImage(ImGearDIB dib, XY format, double scaleX, double scaleY, ImGearPDEColorSpace colorSpace, ImGearPDEFilterArray filters)
		{
			ImGearPDEImage result = null;
			ImGearPDEImageAttrs imGearPDEImageAttrs = new ImGearPDEImageAttrs();
			ImGearPDFFixedMatrix imGearPDFFixedMatrix = new ImGearPDFFixedMatrix();
			OOC dataStream = null;
			POC streamManager = null;
			QOC storage = null;
			ImGearPDFStream imGearPDFStream = null;
			try
			{
				streamManager = new POC();
				storage = streamManager.OD(null);
				dataStream = new OOC(streamManager, storage, TQC.G);
				// Rows are packed to whole bytes. Data of 9 to 16 bits is stored at 16 bits per
				// pixel, and everything else at its own depth. A 100-pixel 1-bit row needs (100 +
				// 7) / 8 = 13 bytes; a 100-pixel 24-bit row needs 300.
				int rowSize = 0;
				int bitDepth = GBB.N(format.C);
				switch (bitDepth)
				{
					case 9:
					case 10:
					case 11:
					case 12:
					case 13:
					case 14:
					case 15:
					case 16:
						rowSize = (dib.Width * 16 + 7) / 8;
						break;
					default:
						rowSize = (dib.Width * bitDepth + 7) / 8;
						break;
				}
				byte[] row = new byte[rowSize];
				for (int i = 0; i < dib.Height; i++)
				{
					// Rows take one of three copy routes. Int-backed rows go through JDB.S. A
					// format.C holding the single value 4 goes through JDB.FB with twice rowSize
					// as its count. All others are copied directly from the row's offset.
					ImGearArrayRef imGearArrayRef = format.K(dib, i, format);
					if (JDB.H(format.C) == JDB.HDB.C)
					{
						JDB.S((int[])imGearArrayRef.Content, row, 0, rowSize);
					}
					else if (format.C.Length == 1 && format.C[0] == 4)
					{
						JDB.FB((byte[])imGearArrayRef.Content, imGearArrayRef.Offset, row, 0, rowSize * 2);
					}
					else
					{
						Array.Copy((byte[])imGearArrayRef.Content, imGearArrayRef.Offset, row, 0, rowSize);
					}
					dataStream.KD(row);
				}
				// GD(0) is called once every row is written and before the stream is wrapped as an
				// ImGearPDFStream.
				dataStream.GD(0);
				imGearPDFStream = new ImGearPDFStream(dataStream, 0);
				imGearPDEImageAttrs.Flags = ImGearPDEImageAttrFlags.EXTERNAL;
				// The indexed flag depends on the color space name DVC.B(14), the same name
				// CreateColorSpace gives its indexed space.
				if (colorSpace.Name.String == DVC.B(14))
				{
					imGearPDEImageAttrs.Flags |= ImGearPDEImageAttrFlags.INDEXED;
				}
				imGearPDEImageAttrs.Width = dib.Width;
				imGearPDEImageAttrs.Height = dib.Height;
				// Depths 1 to 7 keep their value and 16 stays 16. Every other depth, including 8,
				// 24, 32 and 9 to 15, is declared as 8 bits per component.
				switch (bitDepth)
				{
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
						imGearPDEImageAttrs.BitsPerComponent = bitDepth;
						break;
					case 16:
						imGearPDEImageAttrs.BitsPerComponent = 16;
						break;
					default:
						imGearPDEImageAttrs.BitsPerComponent = 8;
						break;
				}
				// The matrix places the image at the origin, scaled to the target size and
				// truncated to whole units. A 1000-pixel width with scaleX 0.72 gives 720.
				imGearPDFFixedMatrix.A = ImGearPDF.IntToFixed((int)((double)dib.Width * scaleX));
				imGearPDFFixedMatrix.D = ImGearPDF.IntToFixed((int)((double)dib.Height * scaleY));
				imGearPDFFixedMatrix.B = imGearPDFFixedMatrix.C = 0;
				imGearPDFFixedMatrix.H = ImGearPDF.IntToFixed(0);
				imGearPDFFixedMatrix.V = ImGearPDF.IntToFixed(0);
				result = new ImGearPDEImage(imGearPDEImageAttrs, imGearPDFFixedMatrix, ImGearPDEImageDataFlags.DECODED, colorSpace, null, filters, imGearPDFStream, null);
			}
			finally
			{
				// Disposal runs in order: the PDF stream, then the data stream, then the storage
				// (passed to SD and QD and then disposed), and last the manager.
				imGearPDFStream?.Dispose();
				dataStream?.Dispose();
				if (streamManager != null)
				{
					if (storage != null)
					{
						streamManager.SD(storage);
						streamManager.QD(storage);
						storage.Dispose();
					}
					streamManager.Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the same row copy as CreateImage but builds its own color space and a single
		/// compression filter from D. It takes the caller's matrix C instead of computing one. The
		/// dictionary and color space built here are disposed in finally after the image is
		/// created.
		/// </summary>
		internal ImGearPDEImage FW(ImGearDIB A, XY B, ImGearPDFFixedMatrix C, ImGearCompressions D)
		{
			ImGearPDEImage result = null;
			ImGearPDEImageAttrs imGearPDEImageAttrs = new ImGearPDEImageAttrs();
			OOC dataStream = null;
			POC streamManager = null;
			QOC storage = null;
			ImGearPDFStream imGearPDFStream = null;
			ImGearPDEColorSpace imGearPDEColorSpace = null;
			ImGearPDFBasDict imGearPDFBasDict = null;
			ImGearPDEFilterArray imGearPDEFilterArray = null;
			try
			{
				streamManager = new POC();
				storage = streamManager.OD(null);
				dataStream = new OOC(streamManager, storage, TQC.G);
				int rowSize = 0;
				int bitDepth = GBB.N(B.C);
				switch (bitDepth)
				{
					case 9:
					case 10:
					case 11:
					case 12:
					case 13:
					case 14:
					case 15:
					case 16:
						rowSize = (A.Width * 16 + 7) / 8;
						break;
					default:
						rowSize = (A.Width * bitDepth + 7) / 8;
						break;
				}
				byte[] row = new byte[rowSize];
				for (int i = 0; i < A.Height; i++)
				{
					ImGearArrayRef imGearArrayRef = B.K(A, i, B);
					if (JDB.H(B.C) == JDB.HDB.C)
					{
						JDB.S((int[])imGearArrayRef.Content, row, 0, rowSize);
					}
					else if (B.C.Length == 1 && B.C[0] == 4)
					{
						JDB.FB((byte[])imGearArrayRef.Content, imGearArrayRef.Offset, row, 0, rowSize * 2);
					}
					else
					{
						Array.Copy((byte[])imGearArrayRef.Content, imGearArrayRef.Offset, row, 0, rowSize);
					}
					dataStream.KD(row);
				}
				dataStream.GD(0);
				imGearPDFStream = new ImGearPDFStream(dataStream, 0);
				imGearPDEImageAttrs.Flags = ImGearPDEImageAttrFlags.EXTERNAL;
				// The color space must exist before AW, because its ColorComponents count feeds
				// the JPEG parameters.
				imGearPDEColorSpace = CreateColorSpace(A, B);
				if (imGearPDEColorSpace.Name.String == DVC.B(14))
				{
					imGearPDEImageAttrs.Flags |= ImGearPDEImageAttrFlags.INDEXED;
				}
				imGearPDEImageAttrs.Width = A.Width;
				imGearPDEImageAttrs.Height = A.Height;
				switch (bitDepth)
				{
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
						imGearPDEImageAttrs.BitsPerComponent = bitDepth;
						break;
					case 16:
						imGearPDEImageAttrs.BitsPerComponent = 16;
						break;
					default:
						imGearPDEImageAttrs.BitsPerComponent = 8;
						break;
				}
				imGearPDEFilterArray = new ImGearPDEFilterArray();
				ImGearPDEFilterSpec filterSpec = new ImGearPDEFilterSpec();
				imGearPDFBasDict = AW(ref filterSpec, D, A, imGearPDEColorSpace.ColorComponents);
				imGearPDEFilterArray.AddSpec(filterSpec);
				result = new ImGearPDEImage(imGearPDEImageAttrs, C, ImGearPDEImageDataFlags.DECODED, imGearPDEColorSpace, null, imGearPDEFilterArray, imGearPDFStream, null);
			}
			finally
			{
				imGearPDFBasDict?.Dispose();
				imGearPDEColorSpace?.Dispose();
				imGearPDFStream?.Dispose();
				dataStream?.Dispose();
				if (streamManager != null)
				{
					if (storage != null)
					{
						streamManager.SD(storage);
						streamManager.QD(storage);
						storage.Dispose();
					}
					streamManager.Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// Encodes a clone of the page as JPEG 2000 into memory and embeds those bytes as an
		/// already-encoded image, so there is no row copy. If format.F is set, LR.Q applies it to
		/// the clone first. Width, height and bits per component come from the clone's DIB.
		/// </summary>
		private ImGearPDEImage CreateJpeg2000Image(ImGearPage page, XY format, double scaleX, double scaleY, ImGearPDEColorSpace colorSpace, ImGearPDEFilterArray filters)
		{
			ImGearPDEImage result = null;
			ImGearPDEImageAttrs imGearPDEImageAttrs = new ImGearPDEImageAttrs();
			ImGearPDFFixedMatrix imGearPDFFixedMatrix = new ImGearPDFFixedMatrix();
			OOC dataStream = null;
			POC streamManager = null;
			QOC storage = null;
			ImGearPDFStream imGearPDFStream = null;
			try
			{
				ImGearRasterPage imGearRasterPage = page.Clone() as ImGearRasterPage;
				if (format.F != null)
				{
					((LR)format.F).Q(imGearRasterPage);
				}
				// The in-memory result is moved back with OB(0, BEGIN) before it is copied into
				// the native stream.
				YDB encoded = YDB.ZB();
				ImGearFileFormats.I(imGearRasterPage, encoded, 0, ImGearSavingModes.MODE_RAW, ImGearSavingFormats.JPEG2000, null);
				encoded.OB(0L, UDB.BEGIN);
				streamManager = new POC();
				storage = streamManager.OD(null);
				dataStream = new OOC(streamManager, storage, TQC.G);
				dataStream.KD(encoded);
				dataStream.GD(0);
				imGearPDFStream = new ImGearPDFStream(dataStream, 0);
				imGearPDEImageAttrs.Flags = ImGearPDEImageAttrFlags.EXTERNAL;
				if (colorSpace.Name.String == DVC.B(14))
				{
					imGearPDEImageAttrs.Flags |= ImGearPDEImageAttrFlags.INDEXED;
				}
				imGearPDEImageAttrs.Width = imGearRasterPage.DIB.Width;
				imGearPDEImageAttrs.Height = imGearRasterPage.DIB.Height;
				switch (imGearRasterPage.DIB.BitDepth)
				{
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
						imGearPDEImageAttrs.BitsPerComponent = imGearRasterPage.DIB.BitDepth;
						break;
					case 16:
						imGearPDEImageAttrs.BitsPerComponent = 16;
						break;
					default:
						imGearPDEImageAttrs.BitsPerComponent = 8;
						break;
				}
				imGearPDFFixedMatrix.A = ImGearPDF.IntToFixed((int)((double)imGearRasterPage.DIB.Width * scaleX));
				imGearPDFFixedMatrix.D = ImGearPDF.IntToFixed((int)((double)imGearRasterPage.DIB.Height * scaleY));
				imGearPDFFixedMatrix.C = 0;
				imGearPDFFixedMatrix.B = 0;
				imGearPDFFixedMatrix.H = ImGearPDF.IntToFixed(0);
				imGearPDFFixedMatrix.V = ImGearPDF.IntToFixed(0);
				// Passes the byte count from encoded.JB together with the ENCODED flag, unlike the
				// DECODED flag used for raw rows.
				result = new ImGearPDEImage(imGearPDEImageAttrs, imGearPDFFixedMatrix, ImGearPDEImageDataFlags.ENCODED, colorSpace, null, filters, imGearPDFStream, null, (int)encoded.JB);
				ImGearPDFBasDict dictionary = result.GetDictionary();
				dictionary.Remove(new ImGearPDFAtom(DVC.B(1083)));
				dictionary.Remove(new ImGearPDFAtom(DVC.B(1104)));
			}
			finally
			{
				imGearPDFStream?.Dispose();
				dataStream?.Dispose();
				if (streamManager != null)
				{
					if (storage != null)
					{
						streamManager.SD(storage);
						streamManager.QD(storage);
						storage.Dispose();
					}
					streamManager.Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// Returns null when the document has no bookmark root.
		/// </summary>
		public ImGearPDFBookmark HW()
		{
			ImGearPDFBookmark result = null;
			try
			{
				IntPtr intPtr = PDDocGetBookmarkRoot(S);
				if (intPtr != IntPtr.Zero)
				{
					result = new ImGearPDFBookmark(intPtr);
				}
			}
			catch (Exception ex)
			{
				AR(ex);
			}
			return result;
		}

		/// <summary>
		/// Copies the native security data into a managed object with Marshal.PtrToStructure and
		/// strips the fixed sequence from its passwords. Returns null when the document has none.
		/// Changes to the returned copy reach the document only through TW.
		/// </summary>
		public ImGearPDFSecurityData JW()
		{
			ImGearPDFSecurityData result = null;
			try
			{
				IntPtr intPtr = PDDocGetSecurityData(S);
				if (intPtr != IntPtr.Zero)
				{
					result = (ImGearPDFSecurityData)Marshal.PtrToStructure(intPtr, typeof(ImGearPDFSecurityData));
					StripPasswordMarker(ref result);
				}
			}
			catch (Exception ex)
			{
				AR(ex);
			}
			return result;
		}

		/// <summary>
		/// Wraps the native new-crypt-handler atom, or returns null. OY passes it to the target
		/// document through RW.
		/// </summary>
		public ImGearPDFAtom LW()
		{
			ImGearPDFAtom result = null;
			try
			{
				IntPtr intPtr = PDDocGetNewCryptHandler(S);
				if (intPtr != IntPtr.Zero)
				{
					result = new ImGearPDFAtom(intPtr);
				}
			}
			catch (Exception ex)
			{
				AR(ex);
			}
			return result;
		}

		/// <summary>
		/// Same as JW, but reads the new security data instead of the current one.
		/// </summary>
		public ImGearPDFSecurityData NW()
		{
			ImGearPDFSecurityData result = null;
			try
			{
				IntPtr intPtr = PDDocGetNewSecurityData(S);
				if (intPtr != IntPtr.Zero)
				{
					result = (ImGearPDFSecurityData)Marshal.PtrToStructure(intPtr, typeof(ImGearPDFSecurityData));
					StripPasswordMarker(ref result);
				}
			}
			catch (Exception ex)
			{
				AR(ex);
			}
			return result;
		}

		/// <summary>
		/// Stays NONE when the native call throws and AR returns.
		/// </summary>
		public ImGearPDFSecurityInfoFlags PW()
		{
			ImGearPDFSecurityInfoFlags result = ImGearPDFSecurityInfoFlags.NONE;
			try
			{
				result = PDDocGetNewSecurityInfo(S);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
			return result;
		}

		/// <summary>
		/// Passes the atom's handle with a zero reserved argument and ignores the returned flags.
		/// </summary>
		public void RW(ImGearPDFAtom A)
		{
			try
			{
				PDDocSetNewCryptHandler(S, A.S, IntPtr.Zero);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
		}

		/// <summary>
		/// The object is marshalled as LPStruct, and the returned flags are ignored.
		/// </summary>
		public void TW(ImGearPDFSecurityData A)
		{
			try
			{
				PDDocSetNewSecurityData(S, A);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
		}

		/// <summary>
		/// Returns the layer at index A, or null when the native side returns zero. There is no
		/// bounds check here; QU gives the count.
		/// </summary>
		public ImGearPDFLayer VW(int A)
		{
			ImGearPDFLayer result = null;
			try
			{
				IntPtr intPtr = PDDocGetOCG(S, A);
				if (intPtr != IntPtr.Zero)
				{
					result = new ImGearPDFLayer(intPtr);
				}
			}
			catch (Exception ex)
			{
				AR(ex);
			}
			return result;
		}

		/// <summary>
		/// Creates a layer in this document from A through ImGearPDFLayer.SE.
		/// </summary>
		public ImGearPDFLayer XW(string A)
		{
			ImGearPDFLayer result = null;
			try
			{
				result = ImGearPDFLayer.SE(this, A);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
			return result;
		}

		/// <summary>
		/// Forwards to the layer's KS, with no try/catch.
		/// </summary>
		public void YW(ImGearPDFLayer A)
		{
			A.KS();
		}

		/// <summary>
		/// Builds a dictionary for the given layers and visibility policy through
		/// ImGearPDFDictionary.SE.
		/// </summary>
		public ImGearPDFDictionary ZW(ImGearPDFLayer[] A, ImGearPDFOCMDVisPolicy B)
		{
			return ImGearPDFDictionary.SE(this, A, B);
		}

		/// <summary>
		/// Passes B.Length, a count of UTF-16 characters, as the length. A null B throws
		/// NullReferenceException inside the try.
		/// </summary>
		public void AX(string A, string B)
		{
			try
			{
				PDFDocumentSetInfoAuto(S, A, B, B.Length);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
		}

		/// <summary>
		/// Makes two native calls. The first, with IntPtr.Zero and 0, returns the size used as the
		/// builder's capacity; the second fills the builder up to that capacity.
		/// </summary>
		public string CX(string A)
		{
			StringBuilder stringBuilder = null;
			try
			{
				stringBuilder = new StringBuilder(PDFDocumentGetInfoAuto(S, A, IntPtr.Zero, 0));
				PDFDocumentGetInfoAuto(S, A, stringBuilder, stringBuilder.Capacity);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Reads a document info entry as raw bytes and decodes it. Bytes starting 254, 255 (the
		/// UTF-16 big-endian byte order mark) are decoded as big-endian UTF-16 from index 2, with
		/// the last byte left out. Anything else goes through PdfDocEncoding with trailing NUL
		/// characters trimmed. No bytes give an empty string. Example: bytes 254, 255, 0, 65, 0
		/// decode two bytes into "A".
		/// </summary>
		internal string EX(string A)
		{
			byte[] array = null;
			try
			{
				int length = PDFDocumentGetInfoNonXmp(S, A, IntPtr.Zero, 0);
				array = new byte[length];
				PDFDocumentGetInfoNonXmp(S, A, array, length);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
			// new char[1] holds a single '\0', so TrimEnd removes only trailing NULs.
			char[] trimChars = new char[1];
			if (array != null && array.GetLength(0) > 0)
			{
				// Needs more than two bytes, so a lone two-byte mark falls through to
				// PdfDocEncoding.
				if (array.GetLength(0) > 2 && array[0] == 254 && array[1] == byte.MaxValue)
				{
					return Encoding.BigEndianUnicode.GetString(array, 2, array.GetLength(0) - 3);
				}
				return PdfDocEncoding.Decode(array).TrimEnd(trimChars);
			}
			return string.Empty;
		}

		/// <summary>
		/// True when the native side reports this document as the same as file A. Stays false on
		/// error if AR returns.
		/// </summary>
		public bool GX(string A)
		{
			bool result = false;
			try
			{
				result = PDFDocumentIsSame(S, A);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
			return result;
		}

		/// <summary>
		/// Zero-based: valid indexes run from 0 to XU - 1. Anything else raises InvalidParameter
		/// before UPC.OAB is called.
		/// </summary>
		public UPC IX(int A)
		{
			if (A < 0 || A >= XU)
			{
				ImGearException.ThrowError(ImGearErrorCodes.InvalidParameter);
			}
			return UPC.OAB(this, A);
		}

		/// <summary>
		/// Creates a page whose rectangle is B converted to fixed point. The index is translated
		/// first: -2, or any value at or past XU, becomes XU - 1; values below 1 become -1; others
		/// are decremented. With 5 pages, A = 3 gives 2, A = 0 gives -1 and A = 9 gives 4.
		/// </summary>
		public UPC JX(int A, IImGearRectangle B)
		{
			ImGearPDFFixedRect imGearPDFFixedRect = new ImGearPDFFixedRect();
			A = ((A != -2 && A < XU) ? ((A < 1) ? (-1) : (A - 1)) : (XU - 1));
			imGearPDFFixedRect.Top = ImGearPDF.IntToFixed(B.Top);
			imGearPDFFixedRect.Left = ImGearPDF.IntToFixed(B.Left);
			imGearPDFFixedRect.Right = ImGearPDF.IntToFixed(B.Right);
			imGearPDFFixedRect.Bottom = ImGearPDF.IntToFixed(B.Bottom);
			return UPC.SE(this, A, imGearPDFFixedRect);
		}

		/// <summary>
		/// Inserts one page from B.CAB, starting at B.BAB, with flags 0. -2 and -1 pass through
		/// unchanged. Otherwise an index at or past XU becomes -2, 1 or more is decremented, and
		/// anything lower becomes -1. With 5 pages, A = 5 gives -2 and A = 2 gives 1.
		/// </summary>
		public void KX(int A, UPC B)
		{
			if (A != -2 && A != -1)
			{
				A = ((A >= XU) ? (-2) : ((A >= 1) ? (A - 1) : (-1)));
			}
			ZX(A, B.CAB, B.BAB, 1, 0);
		}

		/// <summary>
		/// Rasterizes B and passes the raster page to MX with the other arguments unchanged. B must
		/// be an ImGearVectorPage, or the cast throws.
		/// </summary>
		internal void LX(int A, PQD B, ImGearCompressions C, ImGearPDFTextEncoding D, bool E, int F, int G, ImGearColorSpaceIDs H)
		{
			ImGearRasterPage rasterPage = ((ImGearVectorPage)B).Rasterize();
			MX(A, rasterPage, C, D, E, F, G, H);
		}

		/// <summary>
		/// Places raster page B as an image on a new page that JX creates at index A. The page is F
		/// by G when E is set and both are positive. Otherwise the size comes from the DIB and its
		/// I() and J() values, capped at 14400 on the larger side. Compression C and text encoding
		/// D choose the filters, H forces the color space of the converted data, and an alpha
		/// channel becomes a soft mask.
		/// </summary>
		public void MX(int A, ImGearPage B, ImGearCompressions C, ImGearPDFTextEncoding D, bool E, int F, int G, ImGearColorSpaceIDs H)
		{
			ImGearRectangle imGearRectangle = new ImGearRectangle(0, 0);
			ImGearPDFBasDict imGearPDFBasDict = null;
			if (E && F > 0 && G > 0)
			{
				imGearRectangle.Left = 0;
				imGearRectangle.Right = F;
				imGearRectangle.Top = G;
				imGearRectangle.Bottom = 0;
			}
			else
			{
				imGearRectangle.Left = 0;
				// When DIB.I() or DIB.J() is 0 or negative, the pixel count is used as it is.
				// Otherwise it is scaled by ImGearPDF.P over that value.
				imGearRectangle.Right = ((B.DIB.I() <= 0) ? B.DIB.Width : (B.DIB.Width * ImGearPDF.P / B.DIB.I()));
				imGearRectangle.Top = ((B.DIB.J() <= 0) ? B.DIB.Height : (B.DIB.Height * ImGearPDF.P / B.DIB.J()));
				imGearRectangle.Bottom = 0;
				// The cap keeps the aspect ratio: 20000 by 10000 gives a scale of 0.72 and becomes
				// 14400 by 7200.
				if (Math.Max(imGearRectangle.Right, imGearRectangle.Top) > 14400)
				{
					double scale = 14400.0 / (double)Math.Max(imGearRectangle.Right, imGearRectangle.Top);
					imGearRectangle.Right = (int)(scale * (double)imGearRectangle.Right);
					imGearRectangle.Top = (int)(scale * (double)imGearRectangle.Top);
				}
			}
			// The using block disposes the format from CW once all the page work has finished.
			using (XY format = CW(B, B: true, H, C))
			{
				if (format == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.UnsupportedColorSpace, DVC.B(1137), 13);
				}
				// JPEG 2000 is refused for 1-, 4- or 8-bit bilevel data when format.B.B holds no
				// palette.
				if (C == ImGearCompressions.JPEG2000 && format.A.Value == ImGearColorSpaceIDs.BILEVEL && (format.C[0] == 1 || format.C[0] == 4 || format.C[0] == 8) && format.B.B == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.InvalidParameter, DVC.B(1236));
				}
				UPC page = JX(A, imGearRectangle);
				ImGearPDEContent content = page.XFB();
				ImGearPDEColorSpace colorSpace = CreateColorSpace(B.DIB, format);
				ImGearPDEFilterArray imGearPDEFilterArray = new ImGearPDEFilterArray();
				// The second array is for the soft mask. It receives the text-encoding spec but
				// not the image's compression spec, because CreateSoftMask appends its own.
				ImGearPDEFilterArray imGearPDEFilterArray2 = new ImGearPDEFilterArray();
				if (D != ImGearPDFTextEncoding.NONE)
				{
					ImGearPDEFilterSpec encodingSpec = new ImGearPDEFilterSpec();
					SetTextEncodingFilter(ref encodingSpec, D);
					imGearPDEFilterArray.AddSpec(encodingSpec);
					imGearPDEFilterArray2.AddSpec(encodingSpec);
				}
				// RAW adds no compression spec. Otherwise the dictionary from AW is kept so it can
				// be disposed after the image is added.
				if (C != ImGearCompressions.RAW)
				{
					ImGearPDEFilterSpec compressionSpec = new ImGearPDEFilterSpec();
					imGearPDFBasDict = AW(ref compressionSpec, C, B.DIB, colorSpace.ColorComponents);
					imGearPDEFilterArray.AddSpec(compressionSpec);
				}
				// Scale is the target size over the pixel count. A 1000-pixel-wide DIB on a
				// 720-wide page gives 0.72.
				double scaleX = (double)imGearRectangle.Right / (double)B.DIB.Width;
				double scaleY = (double)imGearRectangle.Top / (double)B.DIB.Height;
				// JPEG 2000 takes the encoded path on the whole page. Every other compression uses
				// the row-copy path on the DIB.
				ImGearPDEImage imGearPDEImage = ((C != ImGearCompressions.JPEG2000) ? CreateImage(B.DIB, format, scaleX, scaleY, colorSpace, imGearPDEFilterArray) : CreateJpeg2000Image(B, format, scaleX, scaleY, colorSpace, imGearPDEFilterArray));
				ImGearPDEImage softMask = CreateSoftMask(B, C, scaleX, scaleY, imGearPDEFilterArray2);
				if (softMask != null)
				{
					imGearPDEImage.SetSoftMask(softMask);
				}
				// int.MaxValue - 1 is passed as the position at which the new element is added.
				content.AddElement(int.MaxValue - 1, imGearPDEImage);
				// Cleanup runs in order: ZFB on the page, then disposal of the mask, image,
				// dictionary and color space, then BGB and DBB with B.H, and last the content and
				// page.
				page.ZFB();
				softMask?.Dispose();
				imGearPDEImage.Dispose();
				imGearPDFBasDict?.Dispose();
				colorSpace.Dispose();
				page.BGB();
				page.DBB(B.H, null);
				content.Dispose();
				page.Dispose();
			}
		}

		/// <summary>
		/// Works only on pages whose color space has alpha. It copies that channel into its own
		/// raster page, converts it to 8-bit gray, appends a compression spec from
		/// GetMaskCompression to filters, and builds a row-copy image. Pages without alpha return
		/// null. The page is cast to ImGearRasterPage, so other page types throw.
		/// </summary>
		private ImGearPDEImage CreateSoftMask(ImGearPage page, ImGearCompressions compression, double scaleX, double scaleY, ImGearPDEFilterArray filters)
		{
			ImGearPDEImage result = null;
			if (page.DIB.ColorSpace.ContainsAlpha)
			{
				int alphaIndex = page.DIB.ColorSpace.AlphaIndex;
				ImGearRasterPage imGearRasterPage = ImGearRasterProcessing.CreateChannelCopy((ImGearRasterPage)page, alphaIndex);
				XY format = ConvertToGray(imGearRasterPage, true);
				if (compression == ImGearCompressions.JPEG2000 && format.A.Value == ImGearColorSpaceIDs.BILEVEL && (format.C[0] == 1 || format.C[0] == 4 || format.C[0] == 8) && format.B.B == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.InvalidParameter, DVC.B(1236));
				}
				using (ImGearPDEColorSpace imGearPDEColorSpace = CreateColorSpace(imGearRasterPage.DIB, format))
				{
					ImGearPDEFilterSpec filterSpec = new ImGearPDEFilterSpec();
					AW(ref filterSpec, GetMaskCompression(compression), imGearRasterPage.DIB, imGearPDEColorSpace.ColorComponents);
					filters.AddSpec(filterSpec);
					result = CreateImage(imGearRasterPage.DIB, format, scaleX, scaleY, imGearPDEColorSpace, filters);
				}
			}
			return result;
		}

		/// <summary>
		/// FLATE and LZW are kept. Every other compression, including RAW, JPEG and JPEG 2000, maps
		/// to LZW, so the mask always uses one of these two lossless filters.
		/// </summary>
		private ImGearCompressions GetMaskCompression(ImGearCompressions compression)
		{
			switch (compression)
			{
				case ImGearCompressions.FLATE:
				case ImGearCompressions.LZW:
					return compression;
				case ImGearCompressions.RAW:
				case ImGearCompressions.JPEG:
				case ImGearCompressions.JPEG2000:
					return ImGearCompressions.LZW;
				default:
					return ImGearCompressions.LZW;
			}
		}

		/// <summary>
		/// On error, APC.MQ runs before AR.
		/// </summary>
		public void PX(ImGearPDFPrintOptions A)
		{
			try
			{
				PDDocPrint(S, A);
			}
			catch (Exception ex)
			{
				APC.MQ();
				AR(ex);
			}
		}

		/// <summary>
		/// CZ calls this first, before setting up printing.
		/// </summary>
		public void RX()
		{
			try
			{
				PDFDocumentSetCreator(S);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
		}

		/// <summary>
		/// Sets the XMP metadata from string A through a UOC that is disposed after the call. On
		/// failure, DR reads a code and text into a 256-character buffer. Code -5531 with text
		/// DVC.B(1317) becomes a DocUpgradedToPdfa warning; anything else goes to AR.
		/// </summary>
		public void TX(string A)
		{
			try
			{
				using (UOC metadata = new UOC(A))
				{
					PDDocSetXAPMetadata(S, metadata.S);
				}
			}
			catch (Exception ex)
			{
				StringBuilder stringBuilder = new StringBuilder(256);
				if (DR(S, stringBuilder, 256u) == -5531 && stringBuilder.ToString() == DVC.B(1317))
				{
					ImGearWarning.D(ImGearErrorCodes.DocUpgradedToPdfa, DVC.B(1430));
				}
				else
				{
					AR(ex);
				}
			}
		}

		/// <summary>
		/// Returns an empty string when the document has no XMP metadata. The UOC is disposed after
		/// KE reads it.
		/// </summary>
		public string VX()
		{
			string result = string.Empty;
			try
			{
				IntPtr intPtr = PDDocGetXAPMetadata(S);
				if (intPtr != IntPtr.Zero)
				{
					UOC metadata = new UOC(intPtr);
					result = metadata.KE();
					metadata.Dispose();
				}
			}
			catch (Exception ex)
			{
				AR(ex);
			}
			return result;
		}

		/// <summary>
		/// The root handle is filled through the ref argument. The wrapper is created even if the
		/// handle stays zero.
		/// </summary>
		public ImGearPDFBasDict XX()
		{
			ImGearPDFBasDict result = null;
			try
			{
				IntPtr root = IntPtr.Zero;
				PDDocGetRoot(S, ref root);
				result = new ImGearPDFBasDict(root);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
			return result;
		}

		/// <summary>
		/// Inserts D pages of B, starting at C, after index A with flags E. KX calls this with one
		/// page and flags 0.
		/// </summary>
		public void ZX(int A, GPC B, int C, int D, ushort E)
		{
			try
			{
				PDDocInsertPages(S, A, B.S, C, D, E);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
		}

		/// <summary>
		/// E is converted by ImGearPDF.FB into the ushort the native call takes.
		/// </summary>
		public void BY(int A, GPC B, int C, int D, bool E)
		{
			try
			{
				PDDocReplacePages(S, A, B.S, C, D, ImGearPDF.FB(E));
			}
			catch (Exception ex)
			{
				AR(ex);
			}
		}

		/// <summary>
		/// Deletes pages A through B as given; no index translation happens here.
		/// </summary>
		public void DY(int A, int B)
		{
			try
			{
				PDDocDeletePages(S, A, B);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
		}

		/// <summary>
		/// Calls the native release without changing S or disposed, unlike Dispose.
		/// </summary>
		public void FY()
		{
			try
			{
				PDDocRelease(S);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
		}

		/// <summary>
		/// Returns IntPtr.Zero when the native call throws and AR returns.
		/// </summary>
		public IntPtr HY(int A)
		{
			IntPtr result = IntPtr.Zero;
			try
			{
				result = PDDocAcquirePDPage(S, A);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
			return result;
		}

		/// <summary>
		/// Native open callback. If ImGearPDFDocument.Z is set, S is switched to the document being
		/// opened and a temporary wrapper is passed to Z with ImGearPDFDocument.AB. The wrapper's
		/// PDFDoc is then cleared, the wrapper disposed, and S restored. Otherwise it requests ALL
		/// permissions with the password. Either way, the outcome is stored in authorized for the
		/// constructors to check.
		/// </summary>
		private ushort Authorize(IntPtr pdDoc, string password)
		{
			if (ImGearPDFDocument.Z != null)
			{
				IntPtr previous = S;
				S = pdDoc;
				ImGearPDFDocument imGearPDFDocument = new ImGearPDFDocument(this, (MY)2);
				authorized = ImGearPDFDocument.Z(imGearPDFDocument, ImGearPDFDocument.AB);
				imGearPDFDocument.PDFDoc = null;
				imGearPDFDocument.Dispose();
				S = previous;
			}
			else
			{
				ImGearPDFPermsFlags requested = ImGearPDFPermsFlags.ALL;
				// Partial grants count as refusal: if only some of the ALL flags come back,
				// authorized is false.
				ImGearPDFPermsFlags granted = PDDocAuthorize(pdDoc, requested, password);
				authorized = requested == granted;
			}
			return ImGearPDF.FB(authorized);
		}

		/// <summary>
		/// Returns the flags granted for request A with password B, or NONE on error if AR returns.
		/// </summary>
		public ImGearPDFPermsFlags KY(ImGearPDFPermsFlags A, string B)
		{
			ImGearPDFPermsFlags result = ImGearPDFPermsFlags.NONE;
			try
			{
				result = PDDocAuthorize(S, A, B);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
			return result;
		}

		/// <summary>
		/// Starts as DENIED, so an error that AR lets pass leaves it DENIED.
		/// </summary>
		public ImGearPDFPermReqStatus MY(ImGearPDFPermReqObj A, ImGearPDFPermReqOpr B, string C)
		{
			ImGearPDFPermReqStatus result = ImGearPDFPermReqStatus.DENIED;
			try
			{
				result = PDDocPermRequest(S, A, B, C);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
			return result;
		}

		/// <summary>
		/// Copies this document's security settings to A, but only when this document has security
		/// data and A has none. Password flags and strings are reset, then set again from RY and TY
		/// when those are non-empty. The crypt handler is set on A before the security data.
		/// </summary>
		internal void OY(GPC A)
		{
			ImGearPDFSecurityData imGearPDFSecurityData = JW();
			ImGearPDFSecurityData structure = A.JW();
			if (imGearPDFSecurityData == null || structure != null)
			{
				return;
			}
			structure = imGearPDFSecurityData;
			structure.NewUserPW = false;
			structure.HasUserPW = false;
			structure.UserPW = string.Empty;
			structure.NewOwnerPW = false;
			structure.HasOwnerPW = false;
			structure.OwnerPW = string.Empty;
			// An empty user password leaves both user flags false. The owner password is handled
			// the same way, independently.
			string text = RY();
			if (!string.IsNullOrEmpty(text))
			{
				structure.NewUserPW = true;
				structure.HasUserPW = true;
				structure.UserPW = text;
			}
			string text2 = TY();
			if (!string.IsNullOrEmpty(text2))
			{
				structure.NewOwnerPW = true;
				structure.HasOwnerPW = true;
				structure.OwnerPW = text2;
			}
			A.RW(LW());
			A.TW(structure);
		}

		/// <summary>
		/// Each of these three getters uses a fixed capacity of 256 wide characters and ignores the
		/// native return value.
		/// </summary>
		internal string PY()
		{
			int capacity = 256;
			StringBuilder stringBuilder = new StringBuilder(capacity);
			PDFDocumentGetUserOrOwnerPassword(S, stringBuilder, capacity);
			return stringBuilder.ToString();
		}

		internal string RY()
		{
			int capacity = 256;
			StringBuilder stringBuilder = new StringBuilder(capacity);
			PDFDocumentGetUserPassword(S, stringBuilder, capacity);
			return stringBuilder.ToString();
		}

		internal string TY()
		{
			int capacity = 256;
			StringBuilder stringBuilder = new StringBuilder(capacity);
			PDFDocumentGetOwnerPassword(S, stringBuilder, capacity);
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Saves a copy to native temporary storage, then copies it into D. The stream handle is
		/// wrapped in OOC, ED is read between two GD(0) calls, and ID copies that many bytes to D.
		/// The file handle is then released through POC.SD and QD and disposed. Errors go to AR.
		/// </summary>
		public void VY(ImGearPDFSaveFlags A, int B, int C, YDB D)
		{
			int length = 0;
			QOC storage = null;
			try
			{
				IntPtr stream = IntPtr.Zero;
				IntPtr file = IntPtr.Zero;
				PDFDocumentSaveCopyToTemp(S, A, B, C, ref stream, ref file);
				OOC oOC = new OOC(stream);
				oOC.GD(0);
				length = oOC.ED();
				oOC.GD(0);
				oOC.ID(length, D);
				oOC.Dispose();
				POC pOC = new POC();
				storage = new QOC(file);
				pOC.SD(storage);
				pOC.QD(storage);
				storage.Dispose();
				pOC.Dispose();
			}
			catch (Exception ex)
			{
				AR(ex);
			}
		}

		/// <summary>
		/// Writes directly to file E in format A, with no temporary copy.
		/// </summary>
		public void VY(SQC A, ImGearPDFSaveFlags B, int C, int D, string E)
		{
			try
			{
				PDFDocumentSaveToPDFFile(S, E, A, B, C, D);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
		}

		public void YY(ImGearPDFSaveFlags A, int B, int C, YDB D, ImGearCompressOptions E, bool F)
		{
			int length = 0;
			QOC storage = null;
			try
			{
				IntPtr stream = IntPtr.Zero;
				IntPtr file = IntPtr.Zero;
				DPC options = default(DPC);
				options.D = E.IsRemoveImageThumbnailEnabled;
				options.A = E.IsDownsampleImagesEnabled;
				options.C = E.IsRemoveMetadataEnabled;
				options.B = E.RecompressUsingJpeg2k;
				options.E = E.IsFieldFlatteningEnabled;
				options.F = (int)E.RecompressImageJpegCompressionLevel;
				options.G = (int)E.RecompressImageJbig2CompressionLevel;
				options.H = (int)E.RecompressImageJpeg2kCompressionLevel;
				options.I = F;
				PDFDocumentSaveCompressedCopyToTempEx(S, A, B, C, ref stream, ref file, ref options);
				OOC oOC = new OOC(stream);
				oOC.GD(0);
				length = oOC.ED();
				oOC.GD(0);
				oOC.ID(length, D);
				oOC.Dispose();
				POC pOC = new POC();
				storage = new QOC(file);
				pOC.SD(storage);
				pOC.QD(storage);
				storage.Dispose();
				pOC.Dispose();
			}
			catch (Exception)
			{
				ImGearException.ThrowError(ImGearErrorCodes.PDF_ErrorOpeningFile, DVC.B(1539));
			}
		}

		/// <summary>
		/// When G is false, first compresses to a temporary copy and writes file E only if that
		/// copy is smaller than HZ().ED(). When G is true, it writes unconditionally. Example: a
		/// copy of 800000 against 1000000 saves; 1200000 returns without writing. Here options.I is
		/// always true.
		/// </summary>
		public void YY(SQC A, ImGearPDFSaveFlags B, int C, int D, string E, ImGearCompressOptions F, bool G)
		{
			bool save = G;
			DPC options = default(DPC);
			options.A = F.IsDownsampleImagesEnabled;
			options.C = F.IsRemoveMetadataEnabled;
			options.B = F.RecompressUsingJpeg2k;
			options.E = F.IsFieldFlatteningEnabled;
			options.F = (int)F.RecompressImageJpegCompressionLevel;
			options.G = (int)F.RecompressImageJbig2CompressionLevel;
			options.D = F.IsRemoveImageThumbnailEnabled;
			options.H = (int)F.RecompressImageJpeg2kCompressionLevel;
			options.I = true;
			if (!G)
			{
				try
				{
					IntPtr stream = IntPtr.Zero;
					IntPtr file = IntPtr.Zero;
					PDFDocumentSaveCompressedCopyToTempEx(S, B, C, D, ref stream, ref file, ref options);
					OOC oOC = new OOC(stream);
					int compressedLength = oOC.ED();
					oOC.Dispose();
					// The copy must be strictly smaller; equal sizes skip the save.
					save = compressedLength < HZ().ED();
					POC pOC = new POC();
					QOC storage = new QOC(file);
					pOC.SD(storage);
					pOC.QD(storage);
					storage.Dispose();
					pOC.Dispose();
				}
				catch (Exception)
				{
					ImGearException.ThrowError(ImGearErrorCodes.PDF_ErrorOpeningFile, DVC.B(1539));
				}
			}
			if (!save)
			{
				return;
			}
			try
			{
				PDFDocumentSaveCompressedToPDFFileEx(S, E, A, B, C, D, ref options);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
		}

		/// <summary>
		/// Writer callback for the print stream. It forwards data to the BufferedWriter given as
		/// client data and reports data.Length bytes written. An IOException, or client data of
		/// another type, reports 0.
		/// </summary>
		private int WriteToBuffer(byte[] data, object clientData)
		{
			int result = 0;
			if (clientData is BufferedWriter)
			{
				BufferedWriter writer = clientData as BufferedWriter;
				try
				{
					writer.Write(data);
				}
				catch (IOException)
				{
					return 0;
				}
				result = data.Length;
			}
			return result;
		}

		/// <summary>
		/// Prints the document as PostScript of type A and level B into D through a BufferedWriter.
		/// Text encoding C decides whether binary output is allowed: NONE allows it, ASCII_85 and
		/// ASCII_HEX forbid it, and other values leave the defaults. An ImGearException is thrown
		/// again with its code and message. The finally block disposes the print stream and flushes
		/// the writer, so buffered output reaches D even on failure.
		/// </summary>
		public void CZ(ImGearPSType A, ImGearPSLevel B, ImGearPDFTextEncoding C, YDB D)
		{
			ImGearPDFPrintOptions imGearPDFPrintOptions = new ImGearPDFPrintOptions();
			ImGearPDFStream.ImGearPDFStreamWriter streamWriter = WriteToBuffer;
			ImGearPDFStream imGearPDFStream = null;
			BufferedWriter writer = new BufferedWriter();
			RX();
			imGearPDFPrintOptions.ShrinkToFit = true;
			imGearPDFPrintOptions.TB = B;
			imGearPDFPrintOptions.UB = A;
			imGearPDFPrintOptions.VB = QQC.C;
			imGearPDFPrintOptions.WB = QQC.A;
			imGearPDFPrintOptions.XB = QQC.A;
			imGearPDFPrintOptions.YB = QQC.B;
			imGearPDFPrintOptions.ZB = QQC.A;
			imGearPDFPrintOptions.AC = QQC.A;
			imGearPDFPrintOptions.BC = QQC.A;
			imGearPDFPrintOptions.CC = QQC.A;
			imGearPDFPrintOptions.DC = true;
			imGearPDFPrintOptions.EC = true;
			imGearPDFPrintOptions.FC = true;
			imGearPDFPrintOptions.GC = true;
			imGearPDFPrintOptions.HC = false;
			imGearPDFPrintOptions.JC = false;
			imGearPDFPrintOptions.KC = true;
			imGearPDFPrintOptions.LC = 100f;
			imGearPDFPrintOptions.MC = true;
			imGearPDFPrintOptions.NC = false;
			imGearPDFPrintOptions.OC = true;
			imGearPDFPrintOptions.PC = false;
			imGearPDFPrintOptions.QC = true;
			imGearPDFPrintOptions.RC = false;
			imGearPDFPrintOptions.SC = false;
			imGearPDFPrintOptions.TC = false;
			imGearPDFPrintOptions.UC = true;
			imGearPDFPrintOptions.VC = true;
			imGearPDFPrintOptions.WC = true;
			imGearPDFPrintOptions.XC = true;
			switch (C)
			{
				case ImGearPDFTextEncoding.NONE:
					imGearPDFPrintOptions.IC = true;
					imGearPDFPrintOptions.BinaryOK = true;
					break;
				case ImGearPDFTextEncoding.ASCII_85:
				case ImGearPDFTextEncoding.ASCII_HEX:
					imGearPDFPrintOptions.IC = false;
					imGearPDFPrintOptions.BinaryOK = false;
					break;
			}
			// SetTarget must come before printing, because Write forwards to the target whenever
			// the threshold is reached.
			writer.SetTarget(D);
			imGearPDFStream = new ImGearPDFStream(streamWriter, null, writer);
			imGearPDFPrintOptions.QB = PQC.B;
			imGearPDFPrintOptions.RB = imGearPDFStream;
			try
			{
				PX(imGearPDFPrintOptions);
			}
			catch (ImGearException ex)
			{
				ImGearException.ThrowError(ex.ErrorCode, ex.Message);
			}
			finally
			{
				imGearPDFStream?.Dispose();
				writer.Flush();
			}
		}

		/// <summary>
		/// Opens D for writing, wraps it with YDB.VB and prints through the stream overload. The
		/// finally block disposes the file even when printing throws.
		/// </summary>
		public void CZ(ImGearPSType A, ImGearPSLevel B, ImGearPDFTextEncoding C, string D)
		{
			// Create truncates an existing file, so no earlier bytes remain after the output.
			FileStream fileStream = new FileStream(D, FileMode.Create, FileAccess.Write, FileShare.None);
			try
			{
				CZ(A, B, C, YDB.VB(fileStream));
			}
			finally
			{
				if (fileStream != null)
				{
					((IDisposable)fileStream).Dispose();
				}
			}
		}

		/// <summary>
		/// Casts the native int directly to the enum. Stays INTEGRITY_PROBLEM when the call throws
		/// and AR returns.
		/// </summary>
		public SignatureVerificationResult DZ()
		{
			SignatureVerificationResult result = SignatureVerificationResult.INTEGRITY_PROBLEM;
			try
			{
				result = (SignatureVerificationResult)PDDocVerifySignatures(S);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
			return result;
		}

		/// <summary>
		/// Calls the native export with no try/catch.
		/// </summary>
		public void FZ()
		{
			PDFDocumentRemoveXFA(S);
		}

		/// <summary>
		/// Wraps the native CAS file handle in OOC, or returns null when there is none. YY compares
		/// against its ED().
		/// </summary>
		internal OOC HZ()
		{
			OOC oOC = null;
			try
			{
				IntPtr intPtr = PDDocGetCASFile(S);
				if (intPtr != IntPtr.Zero)
				{
					oOC = new OOC(intPtr);
				}
			}
			catch (Exception ex)
			{
				AR(ex);
			}
			return oOC;
		}

		/// <summary>
		/// Returns null when the native call returns zero.
		/// </summary>
		internal ImGearPDEForm JZ(ImGearPDFAnnotation A)
		{
			ImGearPDEForm result = null;
			try
			{
				IntPtr intPtr = PDFDocumentCreatePDEFormFromAnnotation(S, A.S);
				result = ((!(intPtr != IntPtr.Zero)) ? null : new ImGearPDEForm(intPtr));
			}
			catch (Exception ex)
			{
				AR(ex);
			}
			return result;
		}

		/// <summary>
		/// After flattening, the annotation's handle is set to IntPtr.Zero, so the
		/// ImGearPDFAnnotation no longer holds it.
		/// </summary>
		internal void LZ(ImGearPDFAnnotation A, bool B)
		{
			try
			{
				PDFDocumentFlattenAnnotation(S, A.S, B);
				A.S = IntPtr.Zero;
			}
			catch (Exception ex)
			{
				AR(ex);
			}
		}

		/// <summary>
		/// TAB.R.X runs with the JBIG2ENCODEDECODE feature and DVC.B(1582) before flattening. If it
		/// throws, the flatten call is skipped and the exception goes to AR.
		/// </summary>
		internal void NZ(Field A, bool B)
		{
			try
			{
				TAB.R.X(ImGearLicenseFeature.JBIG2ENCODEDECODE, DVC.B(1582));
				PDFDocumentFlattenFormField(S, A.S, B);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
		}

		/// <summary>
		/// Flattens every form field with flag A, after the same TAB.R.X call as NZ.
		/// </summary>
		internal void PZ(bool A)
		{
			try
			{
				TAB.R.X(ImGearLicenseFeature.JBIG2ENCODEDECODE, DVC.B(1582));
				PDFDocumentFlattenFormFields(S, A);
			}
			catch (Exception ex)
			{
				AR(ex);
			}
		}
	}
}
