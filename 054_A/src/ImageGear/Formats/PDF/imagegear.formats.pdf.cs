/*
 * Exposes PDF documents as page arrays and loads and saves them through a native PDF engine.
 * ImGearPDFDocumentPageArray keeps a managed list of page wrappers in step with the native
 * document. Its public add, insert and remove change the native document first, then the list.
 * They then renumber the native pages from the changed index and adjust the stored page count.
 * List slots may hold null until the indexer builds a wrapper on first read, using the document's
 * page offset. PdfFormatHandler opens streams into native documents for loading, and for saving
 * merges source pages into an existing or new target by saving mode, optionally runs preflight and
 * writes the result from the stream start.
 */
using System;
namespace ImageGear.Formats.PDF {
	using ImageGear.Core;
	using ImageGear.Formats;
	using App.Pdf;
	
	/// <summary>
	/// Specifies image compression options.
	/// </summary>
	/// <remarks>By default all Compress*CompressionLevel options will have ImGearJbig2CompressionLevel.LosslessGeneric, ImGearJpegCompressionLevel.LossyLow, ImGearJpeg2kCompressionLevel.LossyLow values accordingly.</remarks>
	public class ImGearCompressOptions {
		/// <summary>
		/// Backing fields, one behind each public property below: A, a, B, b and C hold the five
		/// switches in the order the properties are declared, and uq, ur and us hold the JBIG2,
		/// JPEG and JPEG2000 levels.
		/// </summary>
		private bool A;
		private bool a;
		private bool B;
		private bool b;
		private bool C;
		private ImGearJbig2CompressionLevel uq;
		private ImGearJpegCompressionLevel ur;
		private ImGearJpeg2kCompressionLevel us;
				
		/// <summary>
		/// Gets or sets compression of images. If <em>true</em>, image compression is enabled.
		/// </summary>
		public bool IsDownsampleImagesEnabled {
			get {
				return A;
			}
			set {
				A = value;
			}
		}
		
		/// <summary>
		/// Gets or sets removing metadata. If <em>true</em>, then document Metadata will be removed.
		/// </summary>
		public bool IsRemoveMetadataEnabled {
			get {
				return a;
			}
			set {
				a = value;
			}
		}
		
		/// <summary>
		/// Gets or sets removing image thumbnails. If <em>true</em>, then thumbnail images will be removed.
		/// </summary>
		public bool IsRemoveImageThumbnailEnabled {
			get {
				return B;
			}
			set {
				B = value;
			}
		}
		
		/// <summary>
		/// Gets or sets field flattening. If <em>true</em>, then form fields will be converted to static content.
		/// </summary>
		public bool IsFieldFlatteningEnabled {
			get {
				return b;
			}
			set {
				b = value;
			}
		}
		
		/// <summary>
		/// Gets or sets J2000 recompression. If <em>true</em>, then color images will be recompressed using JPEG2000 codec with specified in RecompressImageJpeg2kCompressionLevel level of compression.
		/// </summary>
		public bool RecompressUsingJpeg2k {
			get {
				return C;
			}
			set {
				C = value;
			}
		}
		
		/// <summary>
		/// Gets and sets the compression level for monochrome images with JBIG2 compression codec.
		/// </summary>
		public ImGearJbig2CompressionLevel RecompressImageJbig2CompressionLevel {
			get {
				return uq;
			}
			set {
				uq = value;
			}
		}
		
		/// <summary>
		/// Gets and sets the compression level for color and grayscale images with JPEG compression codec.
		/// </summary>
		public ImGearJpegCompressionLevel RecompressImageJpegCompressionLevel {
			get {
				return ur;
			}
			set {
				ur = value;
			}
		}
		
		/// <summary>
		/// Gets and sets the compression level for color and grayscale images with JPEG2000 compression codec.
		/// </summary>
		public ImGearJpeg2kCompressionLevel RecompressImageJpeg2kCompressionLevel {
			get {
				return us;
			}
			set {
				us = value;
			}
		}
		
		/// <summary>
		/// Only downsampling and thumbnail removal start switched on; JPEG2000 recompression,
		/// metadata removal and field flattening start off, so a default instance leaves form
		/// fields and metadata in place.
		/// </summary>
		public ImGearCompressOptions() {
			IsDownsampleImagesEnabled           = true;
			IsRemoveImageThumbnailEnabled       = true;
			RecompressUsingJpeg2k               = false;
			IsRemoveMetadataEnabled             = false;
			IsFieldFlatteningEnabled            = false;
			RecompressImageJbig2CompressionLevel= ImGearJbig2CompressionLevel.LosslessGeneric;
			RecompressImageJpegCompressionLevel = ImGearJpegCompressionLevel.LossyLow;
			RecompressImageJpeg2kCompressionLevel= ImGearJpeg2kCompressionLevel.LossyLow;
		}
	}
	
	/// <summary>
	/// Represents an array of the pages with the Pdf format.
	/// </summary>
	public sealed class ImGearPDFDocumentPageArray : ImGearDocumentPageArray, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable, IDisposable {
		/// <summary>
		/// Set by Dispose(bool) and never cleared, so a second Dispose, or the finalizer after an
		/// explicit Dispose, does no further work.
		/// </summary>
		private bool ut;
		
		
		/// <summary>
		/// The enumerator reads pages through this array's indexer, so enumerating builds wrappers
		/// for any slots that are still null.
		/// </summary>
		internal override System.Collections.IEnumerator GetEnumerator() {
			return new global::Core.PageArrayEnumerator(this);
		}
		
		/// <summary>
		/// The finalizer passes false so only the slots are cleared; the page wrappers themselves
		/// are disposed only from an explicit Dispose.
		/// </summary>
		~ImGearPDFDocumentPageArray() {
			Dispose(false);
		}
		
		
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		
		
		/// <summary>
		/// When b is true each ImGearPDFPage wrapper is disposed first, skipping null slots and
		/// other page types; in both paths every slot is then set to null so the array no longer
		/// holds the pages.
		/// </summary>
		private void Dispose(bool b) {
			if(!ut) {
				if(b) {
					for(int index = 0; index < this.Count; index ++)
						if(base[index] != null && base[index] is ImGearPDFPage)
							((ImGearPDFPage)base[index]).Dispose();
				}
				for(int index = 0; index < this.Count; index ++)
					base[index] = null;
			}
			ut = true;
		}
		
		/// <summary>
		/// Writes each loaded PDF page's list index into its native PageNumber from b to the end,
		/// because inserting or removing shifts every later page by one. A start outside
		/// 0..Count-1, such as any value on an empty array, does nothing. Null slots are skipped
		/// and get their native page from the indexer later. Example: inserting at index 2 of a
		/// five-page array renumbers indices 2 to 5.
		/// </summary>
		private void RenumberPages(int b) {
			if(b >= 0 && b < this.Count) {
				for(int index = b; index < this.Count; index ++)
					if(base[index] != null && base[index] is ImGearPDFPage)
						((ImGearPDFPage)base[index]).GetNativePage().PageNumber = index;
			}
		}
		
		/// <summary>
		/// Appends to the managed list only and leaves the native document untouched; the handler
		/// calls it with null to reserve lazily loaded slots for pages the native document already
		/// has.
		/// </summary>
		internal int AddPage(ImGearPage b) {
			int r = base.Add(b);
			RenumberPages(this.Count - 1);
			return r;
		}
		
		/// <summary>
		/// Adds a new page to the page array of the document.
		/// </summary>
		/// <param name="page">New page to add.</param>
		/// <remarks>You cannot save ImGearVectorPage objects using Pdf format.</remarks>
		public override int Add(ImGearPage page) {
			// The five PDF filter parameters are read on every call, though only the image-page
			// branch below passes them on.
			ImGearPDFTextEncoding txe = (ImGearPDFTextEncoding)ImGearFileFormats.Filters.Get(ImGearFormats.Pdf).Parameters.GetByName(hb.ResourceStrings.aG()).Value;
			bool iet = (bool)ImGearFileFormats.Filters.Get(ImGearFormats.Pdf).Parameters.GetByName(hb.ResourceStrings.@as()).Value;
			int igb = (int)ImGearFileFormats.Filters.Get(ImGearFormats.Pdf).Parameters.GetByName(hb.ResourceStrings.aT()).Value;
			int igg = (int)ImGearFileFormats.Filters.Get(ImGearFormats.Pdf).Parameters.GetByName(hb.ResourceStrings.at()).Value;
			ImGearCompressions comp = (ImGearCompressions)ImGearFileFormats.Filters.Get(ImGearFormats.Pdf).Parameters.GetByName(hb.ResourceStrings.aU()).Value;
			
			// Stays -1 when page is null, in which case neither the native document nor the list
			// changes.
			int nIndex = -1;
			if(page != null) {
				ImGearPDFDocument DOC = (ImGearPDFDocument)this.Document;
				DOC.ResetPageRange();
				PdfDocument file = DOC.GetNativeDocument();
				AnnotationFlags page_real;
				// A PDF page's native page is inserted directly, a vector page is rejected before
				// anything is added, and any other page goes in as an image page built with the
				// filter parameters read above. Both inserts use index -2, the same value the
				// TryAppend saving mode passes to InsertPages.
				if(page is ImGearPDFPage) {
					page_real = ((ImGearPDFPage)page).GetNativePage();
					file.InsertPage(-2, page_real);
				}
				else if(page is ImGearVectorPage) {
					ImGearException.ThrowError(ImGearErrorCodes.GlobalUnsupported);
				}
				else {
					file.InsertImagePage(-2, page, comp, txe, iet, igb, igg, ImGearColorSpaceIDs.Unknown);
				}
				// The list entry is added after the native insert so both keep the same order;
				// renumbering from the new index gives the page its native number, and the stored
				// page count grows by one.
				nIndex = base.Add(page);
				this.RenumberPages(nIndex);
				int pc = DOC.GetPageCount();
				DOC.SetPageCount(pc +1);
			}
			return nIndex;
		}
		
		int System.Collections.IList.Add(object value) {
			return this.Add((ImGearPage)value);
		}
		/// <summary>
		/// Clears the page array.
		/// </summary>
		public override void Clear() {
			ImGearPDFDocument DOC = (ImGearPDFDocument)this.Document;
			DOC.ResetPageRange();
			// Removes at index 0 once per page, so each removal disposes its wrapper and deletes
			// its native page, keeping both sides in step; base.Clear then empties whatever the
			// list still holds.
			int pc= DOC.Pages.Count;
			for(int i =0; i<pc; i++)
				RemoveAt(0);
			base.Clear();
		}
		/// <summary>
		/// Copies the entire ImGearDocumentPageArray to a compatible one-dimensional ArrayList, starting at the specified index of the target ArrayList.
		/// </summary>
		/// <param name="array">The array in which the object is to be copied.</param>
		/// <param name="index">The location in array where the page is to be copied.</param>
		public override void CopyTo(Array array, int index) {
			base.CopyTo(array, index);
		}
		/// <summary>
		/// Like AddPage, this inserts into the list only and renumbers from p, without touching the
		/// native document.
		/// </summary>
		internal void InsertPage(int p, ImGearPage d) {
			base.Insert(p, d);
			RenumberPages(p);
		}
		/// <summary>
		/// Inserts a given page into the page array.
		/// </summary>
		/// <param name="index">The index to insert page at.</param>
		/// <param name="page">The page to insert into the array.</param>
		public override void Insert(int index, ImGearPage page) {
			// Same parameter reads and flow as Add, except that the caller's index is used for
			// both the native insert and the list insert.
			ImGearPDFTextEncoding txe = (ImGearPDFTextEncoding)ImGearFileFormats.Filters.Get(ImGearFormats.Pdf).Parameters.GetByName(hb.ResourceStrings.aG()).Value;
			bool iet = (bool)ImGearFileFormats.Filters.Get(ImGearFormats.Pdf).Parameters.GetByName(hb.ResourceStrings.@as()).Value;
			int igb = (int)ImGearFileFormats.Filters.Get(ImGearFormats.Pdf).Parameters.GetByName(hb.ResourceStrings.aT()).Value;
			int igg = (int)ImGearFileFormats.Filters.Get(ImGearFormats.Pdf).Parameters.GetByName(hb.ResourceStrings.at()).Value;
			ImGearCompressions comp = (ImGearCompressions)ImGearFileFormats.Filters.Get(ImGearFormats.Pdf).Parameters.GetByName(hb.ResourceStrings.aU()).Value;
			
			if(page != null) {
				ImGearPDFDocument DOC = (ImGearPDFDocument)this.Document;
				DOC.ResetPageRange();
				PdfDocument file = DOC.GetNativeDocument();
				AnnotationFlags page_real;
				if(page is ImGearPDFPage) {
					page_real = ((ImGearPDFPage)page).GetNativePage();
					file.InsertPage(index, page_real);
				}
				else if(page is ImGearVectorPage) {
					ImGearException.ThrowError(ImGearErrorCodes.GlobalUnsupported);
				}
				else {
					file.InsertImagePage(index, page, comp, txe, iet, igb, igg, ImGearColorSpaceIDs.Unknown);
				}
				// adding page
				base.Insert(index, page);
				this.RenumberPages(index);
				int pc = DOC.GetPageCount();
				DOC.SetPageCount(pc +1);
			}
		}
		
		void System.Collections.IList.Insert(int index, object value) {
			this.Insert(index, (ImGearPage)value);
		}
		/// <summary>
		/// Removes a page from the page array at a specified index.
		/// </summary>
		/// <param name="index">The index of the element to remove.</param>
		public override void RemoveAt(int index) {
			// Valid indices are 0 to Count-1; anything else is reported as GlobalArgument before
			// the document is touched.
			if(index<0 || index>= this.Count)
				ImGearException.ThrowError(ImGearErrorCodes.GlobalArgument);
				
			ImGearPDFDocument DOC = (ImGearPDFDocument)this.Document;
			DOC.ResetPageRange();
			//clean
			if(base[index] != null && base[index] is ImGearPDFPage) {
				((ImGearPDFPage)base[index]).Dispose();
			}
			// The wrapper is disposed before its native page is deleted. After the list removal
			// every later page has moved down by one, so renumbering starts at index. Example:
			// removing index 1 of four pages makes old pages 2 and 3 become 1 and 2.
			DOC.GetNativeDocument().DeletePages(index, 1);
			// removing page
			base.RemoveAt(index);
			this.RenumberPages(index);
			int pc = DOC.GetPageCount();
			DOC.SetPageCount(pc -1); 
		}
		/// <summary>
		/// Removes the page from the collection.
		/// </summary>
		/// <param name="value">The page to remove from the page array.</param>
		public override void Remove(ImGearPage value) {
			// IndexOf gives -1 for a page not in the array, so removing an unknown page changes
			// nothing.
			int ind = IndexOf(value);
			if(ind >= 0)
				this.RemoveAt(ind);
		}
		
		void System.Collections.IList.Remove(object value) {
			this.Remove((ImGearPage)value);
		}
		/// <summary>
		/// Gets or sets a page of the array at a specified index.
		/// </summary>
		public override ImGearPage this[int index] {
			get {
				// Slots left null by AddPage(null) are filled on first read. The native page
				// number is the document's page offset plus index, so with an offset of 3, index 0
				// reads native page 3. The new wrapper is cached in the slot for later reads.
				if(base[index] == null) {
					ImGearPDFDocument DOC = (ImGearPDFDocument)this.Document;
					PdfDocument native = DOC.GetNativeDocument();
					base[index] = (new ImGearPDFPage(native.GetPage(DOC.GetPageOffset()+index), ((ImGearMetadataNode)DOC.Metadata).Format));
				}
				return base[index];
			}
			set {
				// Replacement is a RemoveAt, which disposes the old wrapper and deletes its native
				// page, followed by an Insert at the same index. A null value makes Insert do
				// nothing, so the array ends one page shorter.
				this.RemoveAt(index);
				this.Insert(index, value);
			}
		}
		//explicit-implemenataion
		object System.Collections.IList.this[int index] {
			get {
				return this[index];
			}
			set {
				this[index] = (ImGearPage)value;
			}
		}
		
	}
	
}

namespace Core {
	using ImageGear.Core;
	using ImageGear.Formats;
	using ImageGear.Formats.PDF;
	using ImageGear.Formats.PDF.ToSVG;
	using App.Pdf;
	
	internal sealed class PageArrayEnumerator : System.Collections.IEnumerator  {
		private ImGearPDFDocumentPageArray pages;
		/// <summary>
		/// Starts before the first page as IEnumerator requires; Current goes through the array's
		/// indexer, so reading it may load the page.
		/// </summary>
		private int position = -1;
		
		internal PageArrayEnumerator(ImGearPDFDocumentPageArray aa) {
			pages = aa;
		}
		
		public object Current {
			get {
				return pages[position];
			}
		}
		public bool MoveNext() {
			// Advances only while another page remains, so an empty array returns false at once
			// and the position stops at Count-1.
			if(position < pages.Count-1) {
				position ++;
				return true;
			}
			return false;
		}
		public void Reset() {
			position = -1;
		}
	}
	
	internal partial class PdfFormatHandler : global::AnnotationModels.FormatBase {
		/// <summary>
		/// Native entry points in the igpdfnu library, wrapped by the private getters and setters
		/// near the end of the class.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("igpdfnu", EntryPoint="CPDFEngine_GetXFAAllowed")]
		private static extern bool GetXfaAllowedNative();
		[System.Runtime.InteropServices.DllImport("igpdfnu", EntryPoint="CPDFEngine_SetXFAAllowed")]
		private static extern void SetXfaAllowedNative(bool p0);
		[System.Runtime.InteropServices.DllImport("igpdfnu", EntryPoint="PDPref_GetAllowRelaxedSyntax")]
		private static extern int GetAllowRelaxedSyntaxNative(out int p0);
		[System.Runtime.InteropServices.DllImport("igpdfnu", EntryPoint="PDPref_SetAllowRelaxedSyntax")]
		private static extern int SetAllowRelaxedSyntaxNative(int p0);
			
		public static IImGearFormat Create() {
			return new PdfFormatHandler();
		}
		
		/// <summary>
		/// Construction first requires a 64-bit process and then calls b and C in that order.
		/// </summary>
		private PdfFormatHandler() {
			ImGearVersion.RequireX64Process();
			b();
			C();
		}
		
		public override bool IsFormat(global::Palettes.BinaryStream aa) {
			// True only when ImGearPDF.A for the stream returns exactly DetectedFormat.
			if(ImGearPDF.A(aa) == DetectedFormat) {
			 	return true;
			}
			return false;
		}
		/// <summary>
		/// Opens the whole stream into a native document just to read its page count, then disposes
		/// it; the load parameters must be this handler's PdfSaveSettings or the cast fails.
		/// </summary>
		public override int GetPageCount(global::Palettes.BinaryStream aa, global::App.Core.LoadParameters ab) {
			PdfSaveSettings settings = (PdfSaveSettings) ab;
			int num = 0;
			PdfDocument document = Open(aa, settings);
			num = document.PageCount;
			document.Dispose();
			return num;
		}
		
		/// <summary>
		/// Always null, so PDF content is reached through LoadPage or LoadDocument.
		/// </summary>
		public override ImGearRasterPage LoadRasterPage(global::Palettes.BinaryStream aa, int ab, global::App.Core.PageMode ac, global::App.Core.LoadParameters ad) {
			//PDF not support this
			return null;
		}
		
		public override ImGearPage LoadPage(global::Palettes.BinaryStream aa, int ab, global::App.Core.PageMode ac, global::App.Core.LoadParameters ad) {
			PdfDocument native = null;
			
			PdfSaveSettings settings = (PdfSaveSettings) ad;
			
			ImGearPDFPage result  = null;
			native = Open(aa, settings);
			result = new ImGearPDFPage(native.GetPage(ab), ImGearMetadataFormats.Pdf);
			// Pads the owning document's page array with ab null slots before adding the result,
			// so the loaded page sits at list index ab, matching its native page. Example: ab = 2
			// adds two nulls, then the page at index 2.
			for(int i =0; i<ab; i++) {
				((ImGearPDFDocumentPageArray)native.document.Pages).AddPage(null);
			}
			((ImGearPDFDocumentPageArray)native.document.Pages).AddPage(result);
			native.Dispose();
			
			return result;
		}
		
		public override void SavePage(ImGearPage aa, global::Palettes.BinaryStream ab, int ac, ImGearCompressions ad, ImGearSavingModes ae, ImGearSaveOptions af, global::App.Core.LoadParameters ag) {
			ImGearLicense.CheckFeature(ImGearLicenseFeature.PDF, hb.ResourceStrings.T());
			PdfPageRenderer renderer = new PdfPageRenderer();
			// Pages that wrap a whole document are saved through SaveDocument with page index 0
			// and the same settings, so the rest of this method handles single pages only.
			global::App.ByteConversion.IDocumentSource decorator = aa as global::App.ByteConversion.IDocumentSource;
			if(decorator != null) {
				this.SaveDocument(decorator.Document, ab, 0, ad, ae, af, ag);
				return;
			}
			
			// None is not passed on; a page saved without compression uses CCITT Group 4 instead.
			if(ad == ImGearCompressions.None)
				ad = ImGearCompressions.CCITTG4;
			
			PdfSaveSettings DPP = (PdfSaveSettings) ag;
			
			PdfDocument file = null;
			
			try {
				// first checking a ready file
				if(ae != ImGearSavingModes.AlwaysOverwrite) {
					switch(ImGearPDF.A(ab)) {
						case ImGearMetadataFormats.Pdf:
							file = PdfDocument.OpenWithPassword(ab, DPP.Password);
							break;
						case ImGearMetadataFormats.Xdp:
							int csn = (int) ImGearFileFormats.Filters.Get(ImGearFormats.Xdp).Parameters.GetByName(hb.ResourceStrings.ag()).Value;
							int psn = (int) ImGearFileFormats.Filters.Get(ImGearFormats.Xdp).Parameters.GetByName(hb.ResourceStrings.aH()).Value;
							string file_local_id = (string) ImGearFileFormats.Filters.Get(ImGearFormats.Xdp).Parameters.GetByName(hb.ResourceStrings.ah()).Value;
							bool igz = (bool) ImGearFileFormats.Filters.Get(ImGearFormats.Xdp).Parameters.GetByName(hb.ResourceStrings.aI()).Value;
							file = PdfDocument.OpenConverted(ab,csn, psn, file_local_id, igz);
							break;
					}
				}
				if(file == null) {
					file = PdfDocument.Create();
				}
				
				// second preparing a added file
				PdfDocument page_real = null;
				int index = 0;
				bool page_real_need_to_be_disposed = true;
				IPageProvider provider;
				
				// Picks the source document and page number. A PDF page uses its own native
				// document, which is not disposed here. A page provider supplies its page the same
				// way, but its document is disposed after saving. Any other non-null page is
				// rendered into a new one-page document at index 0 with the settings' encoding,
				// fonts, resolution, depth and any forced color space. A null page gives an empty
				// new document.
				if(aa is ImGearPDFPage) {
					page_real = ((ImGearPDFPage)aa).GetNativePage().Document;
					index = ((ImGearPDFPage)aa).GetNativePage().PageNumber;
					ImGearLicense.RequireLicensedOperation<ImGearPDFPage>(aa as ImGearPDFPage, (global::App.ByteConversion.IPageProvider<ImGearPDFPage>)renderer);
					page_real_need_to_be_disposed = false;
				}
				else if(aa is IPageProvider) {
					provider = (IPageProvider) aa;
					page_real = provider.GetPage().GetNativePage().Document;
					index = provider.GetPage().GetNativePage().PageNumber;
					page_real_need_to_be_disposed =  true;
				}
				else if (aa != null) {
					page_real = PdfDocument.Create();
					ImGearColorSpaceIDs ago = ImGearColorSpaceIDs.Unknown;
					if(af != null) {
						ago = af.ForceColorspace;
					}
					
					ImGearPage getPageRes = ImGearLicense.RequirePageLicense(aa);
					page_real.InsertImagePage(0, getPageRes, ad, DPP.TextEncoding, DPP.EmbedFonts, DPP.Resolution, DPP.ColorDepth, ago);
					index = 0;
				}
				else {
					page_real = PdfDocument.Create();
				}

				// trying to set parameters
				page_real.CopySecurityTo(file);
				
				// One page is taken from the source, starting at index, and the saving mode
				// decides where it lands: -1 for overwrite, -2 for append, or the caller's ac for
				// page-range overwrite and for the replace used by AppendNewDocument.
				switch(ae) {
					case ImGearSavingModes.AlwaysOverwrite:
						file.InsertPages(-1, page_real, index, 1, 0);
						break;
					case ImGearSavingModes.TryAppend:
						file.InsertPages(-2, page_real, index, 1, 0);
						break;
					case ImGearSavingModes.OverwritePageRange:
						file.InsertPages(ac, page_real, index, 1, 0);
						break;
					case ImGearSavingModes.AppendNewDocument:
						file.ReplacePages(ac, page_real, index, 1, true);
						break;
				}

				// Preflight runs on a managed document whose page array has one null slot per
				// native page, so it can reach every page; its result is not checked.
				if(this.HasPreflightOptions(af)) {
					ImGearPDFDocument preflightDocument = new ImGearPDFDocument(file, global::App.Core.PageMode.None);
					ImGearPDFDocumentPageArray array = (ImGearPDFDocumentPageArray) preflightDocument.Pages;
					for(int i=0; i<file.PageCount; i++)
						array.AddPage(null);
					this.RunPreflight(preflightDocument, af);
				}

				// Rewinds the stream so the merged document is written from its start.
				ab.Seek(0, global::Palettes.Compression.Set);
				file.SaveToStream(DPP.SaveFlags, DPP.StartPage, DPP.EndPage, ab);

				if(page_real_need_to_be_disposed)
					page_real.Dispose();
			}
			finally {
				// The target is disposed even when opening, merging or saving throws.
				if(file != null)
					file.Dispose();
			}
		}
		
		public override ImGearMetadataHead ReadMetadata(global::Palettes.BinaryStream aa, ImGearLoadOptions ab) {
			ImGearMetadataHead result = new ImGearMetadataHead();
			// Loads page 0 of the stream as a document; for a PDF the document's metadata head is
			// returned and the document disposed, otherwise the head stays empty.
			ImGearDocument document = ImGearFileFormats.LoadDocument(aa.BaseStream(), 0,0);
			if(document is ImGearPDFDocument) {
				ImGearPDFDocument pdfDoc = document as ImGearPDFDocument;
				result = pdfDoc.Metadata;
				pdfDoc.Dispose();
			}
			return result;
		}
		public override ImGearMetadataHead ReadPageMetadata(global::Palettes.BinaryStream aa, int ab, ImGearLoadOptions ac) {
			
			// Page-level metadata is not read from the stream; each call returns a fresh head with
			// an empty PDF metadata tree.
			return new ImGearMetadataHead() { Child = new ImGearMetadataTree(ImGearMetadataFormats.Pdf, 13)};
		}
		public override void WriteMetadata(global::Palettes.BinaryStream aa, global::Palettes.BinaryStream ab, ImGearMetadataHead ac) {
			// The whole document is loaded, given the new metadata head and saved to the output
			// stream with AlwaysOverwrite; input that does not load as a PDF document writes
			// nothing.
			ImGearDocument document = ImGearFileFormats.LoadDocument(aa.BaseStream(), 0,-1);
			if(document is ImGearPDFDocument) {
				(document as ImGearPDFDocument).SetMetadataHead(ac);
				(document as ImGearPDFDocument).SaveToStream(ab.BaseStream(), ImGearSavingFormats.Pdf, 0, 0, -1, ImGearSavingModes.AlwaysOverwrite);
				(document as ImGearPDFDocument).Dispose();
			}
		}
		
		
		public override ImGearDocument LoadDocument(global::Palettes.BinaryStream aa, int ab, int ac, global::App.Core.PageMode ad, global::App.Core.LoadParameters ae) {
			
			PdfSaveSettings settings = (PdfSaveSettings) ae;
			
			ImGearPDFDocument result = null;
			PdfDocument native = Open(aa, settings);
			result = new ImGearPDFDocument(native, ad);
			// The start page is clamped into 0..PageCount-1 and the count into what remains from
			// there, with a negative or oversized count meaning all the rest. Example: with 10
			// pages, ab = 12 and ac = -1 give index 9 and count 1, while ab = 3 with ac = 4 gives
			// pages 3 to 6.
			int index = 0;
			if(ab < 0)
				index = 0;
			else if (ab >= native.PageCount)
				index = native.PageCount-1;
			else
				index = ab;
			int count = 0;
			if(ac < 0 || ac > native.PageCount - index)
				count = native.PageCount-index;
			else
				count = ac;
			// One null slot per page in the range; the indexer builds each wrapper on first read
			// from offset plus slot index, which is why the offset and count are stored.
			for(int i=index; i<index+count; i++) {
				((ImGearPDFDocumentPageArray)result.Pages).AddPage(null);
				
			}
			result.SetPageOffset(index);
			result.SetPageCount(count);
			
			return result;
		}
		
		public override void SaveDocument(ImGearDocument aa, global::Palettes.BinaryStream ab, int ac, ImGearCompressions ad, ImGearSavingModes ae, ImGearSaveOptions af, global::App.Core.LoadParameters ag) {
			ImGearLicense.CheckFeature(ImGearLicenseFeature.PDF, hb.ResourceStrings.T());
			PdfPageRenderer renderer = new PdfPageRenderer();
			// As in SavePage, no compression is replaced by CCITT Group 4.
			if(ad == ImGearCompressions.None)
				ad = ImGearCompressions.CCITTG4;
			// With preflight options, JBIG2 and TIFF run-length compression are rejected before
			// any document is opened.
			if(this.HasPreflightOptions(af)) {
				if(ad == ImGearCompressions.JBig2 || ad == ImGearCompressions.RLE_TIFF)
					ImGearException.ThrowError(ImGearErrorCodes.CompressionNotSupported, hb.ResourceStrings.BB());
			}
			PdfSaveSettings DPP = (PdfSaveSettings) ag;
			
			PdfDocument target = null;
			
			PdfDocument file;
			bool file_need_to_be_disposed;
			// first checking a ready file
			if(ae != ImGearSavingModes.AlwaysOverwrite) {
				switch(ImGearPDF.A(ab)) {
						case ImGearMetadataFormats.Pdf:
							target = PdfDocument.OpenWithPassword(ab, DPP.Password);
							break;
						case ImGearMetadataFormats.Xdp:
							int csn = (int) ImGearFileFormats.Filters.Get(ImGearFormats.Xdp).Parameters.GetByName(hb.ResourceStrings.ag()).Value;
							int psn = (int) ImGearFileFormats.Filters.Get(ImGearFormats.Xdp).Parameters.GetByName(hb.ResourceStrings.aH()).Value;
							string file_local_id = (string) ImGearFileFormats.Filters.Get(ImGearFormats.Xdp).Parameters.GetByName(hb.ResourceStrings.ah()).Value;
							bool igz = (bool) ImGearFileFormats.Filters.Get(ImGearFormats.Xdp).Parameters.GetByName(hb.ResourceStrings.aI()).Value;
							target = PdfDocument.OpenConverted(ab,csn, psn, file_local_id, igz);
							break;
				}
			}
			if(target == null) {
				target = PdfDocument.Create();
				
			}
			
			file = null;
			file_need_to_be_disposed = true;
			try {
				// second preparing a added file
				if(aa is ImGearPDFDocument) {
					file = ((ImGearPDFDocument)aa).GetNativeDocument();
					file_need_to_be_disposed = false;
				}
				else if (aa is global::App.ByteConversion.IDocumentSource) {
					file = (((global::App.ByteConversion.IDocumentSource)aa).Document as ImGearPDFDocument).GetNativeDocument();
					file_need_to_be_disposed = true;
				}
				else if(aa != null) {
					file = PdfDocument.Create();
					ImGearColorSpaceIDs csi = ImGearColorSpaceIDs.Unknown;
					if(af != null) {
						csi = af.ForceColorspace;
					}
					for(int i = 0; i < aa.Pages.Count; i++) {
						ImGearPage getPageRes = ImGearLicense.RequirePageLicense(aa.Pages[i]);
						file.InsertImagePage(file.PageCount,getPageRes, ad, DPP.TextEncoding, DPP.EmbedFonts, DPP.Resolution, DPP.ColorDepth, csi);
					}
				}
				else {
					file = PdfDocument.Create();
				}
				
				// trying to set parameters
				file.CopySecurityTo(target);
					
				// For a PDF document only its loaded range is merged, using the offset and count
				// stored by LoadDocument. Example: a document loaded from page 3 with count 4
				// contributes native pages 3 to 6. Other sources contribute all their pages from
				// 0.
				int index = 0;
				int page_count = aa.Pages.Count;
				if(aa is ImGearPDFDocument) {
					index = ((ImGearPDFDocument)aa).GetPageOffset();
					page_count = ((ImGearPDFDocument)aa).GetPageCount();
				}
						
				// Modes map to positions as in SavePage, but here the whole range is merged.
				switch(ae) {
					case ImGearSavingModes.AlwaysOverwrite:
						target.InsertPages(-1, file, index, page_count, 0);
						break;
					case ImGearSavingModes.TryAppend:
						target.InsertPages(-2, file, index, page_count, 0);
						break;
					case ImGearSavingModes.OverwritePageRange:
						target.InsertPages(ac, file, index, page_count, 0);
						break;
					case ImGearSavingModes.AppendNewDocument:
						target.ReplacePages(ac, file, index, page_count, true);
						break;
				}
				
				// For a PDF source the XMP tree under the metadata head is serialized, descending
				// into its first child when it has children, and set on the target as UTF-8 text.
				// With no tree an empty string is set.
				if(aa is ImGearPDFDocument) {
					ImGearMetadataTree metadata = null;
					if(aa.Metadata != null) {
						metadata = (ImGearMetadataTree) aa.Metadata.Child;
					}
					if(metadata != null && metadata.Children != null && metadata.Children.Count > 0) {
						metadata = (ImGearMetadataTree) metadata.Children[0];
					}
					
					byte[] array = new byte[0];
					if(metadata != null) {
						array = global::App.ByteConversion.XmpCodec.ToXmlBytes(metadata);
					}
					
					string m_description = System.Text.Encoding.UTF8.GetString(array);
					target.SetXapMetadata(m_description);
				}

				if(this.HasPreflightOptions(af)) {
					ImGearPDFDocument preflightDocument = new ImGearPDFDocument(target, global::App.Core.PageMode.None);
					ImGearPDFDocumentPageArray array = (ImGearPDFDocumentPageArray) preflightDocument.Pages;
					for(int i=0; i<target.PageCount; i++)
						array.AddPage(null);
					this.RunPreflight(preflightDocument, af);
				}

				ab.Seek(0, global::Palettes.Compression.Set);

				// Before writing, every page of the target is wrapped in a temporary page attached
				// to a throwaway document and passed to the license check; the using blocks
				// dispose each wrapper and the document.
				using (ImGearPDFDocument doc = new ImGearPDFDocument())
				{
					for (int i = 0; i < target.PageCount; i++)
					{
						using (ImGearPDFPage test = new ImGearPDFPage(target.GetPage(i), ImGearMetadataFormats.Pdf))
						{
							test.SetDocument(doc);
							ImGearLicense.RequireLicensedOperation<ImGearPDFPage>(test, (global::App.ByteConversion.IPageProvider<ImGearPDFPage>)renderer);
						}
					}
				}

				target.SaveToStream(DPP.SaveFlags, DPP.StartPage, DPP.EndPage, ab);
			}
			finally {
				// The source is disposed only when this method owns it; the target always is.
				if(file_need_to_be_disposed && file != null)
					file.Dispose();
				if(target != null)
					target.Dispose();
			}
		}
		
		public override bool CanSave(ImGearPage aa, ImGearCompressions ab, ImGearSaveOptions ac) {
			// Whether a page can be saved is decided entirely by ImGearPDF.A.
			return ImGearPDF.A(aa, ab, ac);
		}
		
		// the settings the handler reads, taken from the PDF filter's parameters as the page array takes them
		public override global::App.Core.LoadParameters CreateLoadState() {
			ImGearFormatParameters parameters = ImGearFileFormats.Filters.Get(ImGearFormats.Pdf).Parameters;
			PdfSaveSettings settings = new PdfSaveSettings();
			settings.TextEncoding = (ImGearPDFTextEncoding)parameters.GetByName(hb.ResourceStrings.aG()).Value;
			settings.EmbedFonts = (bool)parameters.GetByName(hb.ResourceStrings.@as()).Value;
			settings.Resolution = (int)parameters.GetByName(hb.ResourceStrings.aT()).Value;
			settings.ColorDepth = (int)parameters.GetByName(hb.ResourceStrings.at()).Value;
			settings.Compression = (ImGearCompressions)parameters.GetByName(hb.ResourceStrings.aU()).Value;
			// EndPage is set explicitly to -1; StartPage stays 0 and Password stays null.
			settings.EndPage = -1;
			return settings;
		}
		
		private bool HasPreflightOptions(ImGearSaveOptions aa) {
			// True only for PDF save options that carry preflight settings; null or other option
			// types mean no preflight.
			if(aa != null && aa is ImGearPDFSaveOptions && ((ImGearPDFSaveOptions)aa).Settings != null) {
				return true;
			}
			return false;
		}
		
		private PdfPreflightConversionOptions GetPreflightOptions(ImGearSaveOptions aa) {
			if(HasPreflightOptions(aa)) {
				return ((ImGearPDFSaveOptions)aa).Settings;
			}
			return null;
		}
		
		private bool RunPreflight(ImGearPDFDocument aa, ImGearSaveOptions ab) {
			// Returns true when there is nothing to run or VerifyAndFix reports status 0; the
			// shown callers ignore the result.
			PdfPreflightConversionOptions options = this.GetPreflightOptions(ab);
			if(options != null) {
				ImGearPDFPreflight preflight = new ImGearPDFPreflight(aa);
				if(preflight.VerifyAndFix(options).Status == 0) {
					return true;
				} else {
					return false;
				}
			} else {
				return true;
			}
		}
			
		private void SetXfaAllowed(object aa) {
			// The setters take object and cast to bool, so a value of another type fails the cast;
			// the getters box the native result.
			SetXfaAllowedNative((bool)aa);
		}
		
		private object GetXfaAllowed() {
    		return GetXfaAllowedNative();
		}
		
		private void SetAllowRelaxedSyntax(object aa) {
			// The bool is passed as 1 or 0; a nonzero native return means failure and becomes a
			// PdfLibraryFailed exception.
			if(SetAllowRelaxedSyntaxNative((bool)aa ? 1 : 0) != 0) {
				throw new ImGearException(ImGearErrorCodes.PdfLibraryFailed, hb.ResourceStrings.Bb());
			}
		}
		
		private object GetAllowRelaxedSyntax() {
			int allowed;
			// The flag comes back through the out parameter as an int, and any nonzero value reads
			// as true.
			if(GetAllowRelaxedSyntaxNative(out allowed) != 0) {
				throw new ImGearException(ImGearErrorCodes.PdfLibraryFailed, hb.ResourceStrings.BC());
			}
			return allowed != 0;
		}
		
		/// <summary>
		/// Concrete load and save state that the handler casts LoadParameters to; fields not
		/// assigned by CreateLoadState keep their type defaults.
		/// </summary>
		private class PdfSaveSettings : global::App.Core.LoadParameters {
			public ImGearPDFTextEncoding TextEncoding;
			public bool EmbedFonts;
			public int Resolution;
			public int ColorDepth;
			public int Dpi;
			public int ImageQuality;
			public ImGearPDFSaveFlags SaveFlags;
			public int Offset;
			public int Limit;
			public int Width;
			public int Height;
			public string Password;
			public ImGearPDFSmoothFlags SmoothMode;
			public ImGearCompressions Compression;
			public bool Linearize;
			public int StartPage;
			public int EndPage;
			public int Rotation;
			public ImGearPDFPageDrawMode DrawMode;
			public ImGearRGBQuad BackgroundColor;
			public int Tolerance;
			public ImGearPDFToSVGAnnotationFeatures AnnotationFeatures;
			public ImGearPDFToSVGAcroformFeatures AcroFormFeatures;
			public bool IncludeMetadata;
			public bool FlattenFields = false;
		}
	}
}
