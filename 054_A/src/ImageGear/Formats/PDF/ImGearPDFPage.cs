/*
 * Wraps a native page object held in nativePage and presents it as a vector page, with a 24-bit
 * RGB DIB at 72 dpi whose size comes from the page box and, when wrapping an existing page, from
 * its rotation. Crop and media boxes cross between fixed-point and integer rectangles, and
 * RotateRect and RotateFixedRect map coordinates between the rotated DIB frame and the page's own
 * frame. The rasterize entry points take bit depth, resolution and smoothing either as arguments
 * or from named format filter parameters, build a raster page with a matching palette, and fill it
 * through the native DrawSmoothRectangle; bilevel output is repacked into run-length rows.
 * AddImage calls GetContent, then CreateImageObject, which chains SplitImageData,
 * CreateColorSpace, CreateImageAttrs, CreateImageMatrix and CreateFilterArray, then SetContent and
 * ResetDisplayCache, and always ends with ReleaseContent.
 */
using System;
using ImageGear.Core;

using _a = App.Pdf;
using _C = Imaging;
using _A = Core;
using hb;

namespace ImageGear.Formats.PDF
{
	#region ImGearPDFPage

	/// <summary>Represents PDF page in a <b>ImGearPDFDocument.</b></summary>
	public sealed class ImGearPDFPage
		: ImGearVectorPage
		, ICloneable
		, IDisposable
	{
		#region Private

		/// <summary>Wrapped implementation.</summary>
		private _a.AnnotationFlags nativePage;

		/// <summary>True, if <i>Dispose</i> was called. Needed in finilizer.</summary>
		internal bool isDisposed = false;

		/// <summary><i>PDF</i> logical size unit is 1/72 inch. Constant that represents this factor (72).</summary>
		private const int PdfResolution = 72;

        /// <summary>For fixed-point arithmetic, 2^16.</summary>
        internal const int FixedPointOne = 65536;

        /// <inheritdoc/>
		internal override Palettes.Permissions Capabilities() { return Palettes.Permissions.Crop | Palettes.Permissions.Rotate; }

		#endregion

		//------------------------------
		// Internal properties

		/// <summary>Gets wrapped implementation.</summary>
		internal _a.AnnotationFlags GetNativePage() { return this.nativePage; }

		/// <summary>Sets the specified value to internal implementation.</summary>
		/// <param name="value">Value accepting by setter.</param>
		internal void SetNativePage(_a.AnnotationFlags value)
		{
			// Only the reference is replaced: the previous native object is not disposed here, and
			// isDisposed is not reset.
			this.nativePage = value;
		}

		//-----------------------------------
		// Public properties

		/// <summary>Gets or sets the orientation of animage rotated clockwise in steps of 90 degrees.</summary>

		public ImageGear.Core.ImGearRotationValues Rotation
		{
			get
			{
				// The native rotation's integer value is treated as degrees, which SetResolution's
				// arithmetic also relies on; integer division by 90 turns 0, 90, 180 and 270 into
				// steps 0 to 3, so 270 becomes 3.
				return (ImageGear.Core.ImGearRotationValues)((int)this.nativePage.GetPageRotation() / 90);
			}
		}

		/// <summary>Gets crop box.</summary>
		internal ImageGear.Core.ImGearRectangle GetCropRectangle()
		{
            // Each edge of the fixed-point crop box is rounded to an integer on its own, with no
            // reordering of Top and Bottom, so the result keeps whatever edge order the page
            // stores.
            ImGearPDFFixedRect fixedBox = this.nativePage.CropBox;
            // The zero values passed to the constructor are all overwritten by the object
            // initializer.
            return new ImageGear.Core.ImGearRectangle(0, 0, 0, 0)
            {
                Left = ImGearPDF.FixedRoundToInt(fixedBox.Left), 
                Top = ImGearPDF.FixedRoundToInt(fixedBox.Top), 
                Right = ImGearPDF.FixedRoundToInt(fixedBox.Right), 
                Bottom = ImGearPDF.FixedRoundToInt(fixedBox.Bottom)
            };
		}

		/// <summary>Sets crop box.</summary>
		internal void SetCropBox(ImageGear.Core.ImGearRectangle rect)
		{
			// Each integer edge is converted back to fixed point, the inverse of the rounding in
			// GetCropRectangle, so a round trip of integer values keeps them.
			ImGearPDFFixedRect fixRect = new ImGearPDFFixedRect();
            fixRect.Left = ImGearPDF.IntToFixed(rect.Left);
            fixRect.Top = ImGearPDF.IntToFixed(rect.Top);
            fixRect.Right = ImGearPDF.IntToFixed(rect.Right);
            fixRect.Bottom = ImGearPDF.IntToFixed(rect.Bottom);
			// The whole rectangle is assigned back to the native page in one step, not edge by
			// edge.
			this.nativePage.CropBox = fixRect;
		}

		//--------------------------------
		// Private methods

		/// <inheritdoc/>
		internal override bool HandlesRegion(global::Palettes.BinaryStream stream, int width, int height, int bitDepth)
		{
			// Only a bit depth of 49 on a stream whose base stream is a FileStream is handled; any
			// other request returns false without touching the stream.
			if(bitDepth != 49 || !(stream.BaseStream() is System.IO.FileStream))
			{
				return false;
			}
			try
			{
                _A.SvgPageExporter converter = new _A.SvgPageExporter();
				_A.SvgExportOptions parameters = new _A.SvgExportOptions();

				// Export settings come from the registered PDF filter's parameters, looked up by
				// name; each value is cast to the type its setter expects, so a value of another
				// type throws InvalidCastException, which reaches the general catch below.
				ImGearFormatParameters formatParameters = ImGearFileFormats.Filters.Get(ImGearFormats.PDF).Parameters;

                parameters.SetBackground((ImageGear.Core.ImGearRGBQuad)formatParameters.GetByName(ResourceStrings.aM()).Value);
                parameters.SetResolution((int)formatParameters.GetByName(ResourceStrings.am()).Value);
                parameters.SetAnnotationFeatures((ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAnnotationFeatures)formatParameters.GetByName(ResourceStrings.aN()).Value);
                parameters.SetAcroFormFeatures((ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAcroformFeatures)formatParameters.GetByName(ResourceStrings.an()).Value);

                // The exporter writes the SVG output for this page straight into the underlying
                // FileStream.
                converter.Export(this, stream.BaseStream() as System.IO.FileStream, parameters);
			}
			catch (ImageGear.Core.ImGearException)
			{
                // ImGearException is rethrown as is, so its original error code reaches the caller
                // unchanged.
                throw; 
			}
			catch (Exception ex)
			{
                // Any other exception is passed, with the CantSaveToFile code and a resource
                // message, to ImGearException.A along with the original exception.
                ImageGear.Core.ImGearException.A(ImageGear.Core.ImGearErrorCodes.CantSaveToFile, ResourceStrings.aq(), ex);
			}
			return true;
		}

		//------------------------------------------------------------------
		// Public properties
		/// <summary>Gets the crop rectangle of the input vector page. The crop rectangle is the region of the vector page to view. </summary>
		public ImGearRectangle CropRectangle { get { return this.GetCropRectangle(); } }

		/// <summary>Gets the media rectangle of the vector page.</summary>
		public ImGearRectangle MediaRect
		{
			get
			{
                // The media box goes through the same per-edge fixed-to-int rounding as the crop
                // box.
                ImGearPDFFixedRect fixedRect = this.nativePage.MediaBox;

                return new ImageGear.Core.ImGearRectangle(0, 0, 0, 0)
                {
                    Left = ImGearPDF.FixedRoundToInt(fixedRect.Left), 
                    Top = ImGearPDF.FixedRoundToInt(fixedRect.Top), 
                    Right = ImGearPDF.FixedRoundToInt(fixedRect.Right), 
                    Bottom = ImGearPDF.FixedRoundToInt(fixedRect.Bottom)
                };
			}
		}
		//--------------------------------------
		// Private properties

        /// <inheritdoc/>
		internal override ImGearVectorPage ParentPage() { return null; }

		//--------------------------------------
		// Internal methods

		/// <summary>Internal constructor. Creates a new page in the specified document.</summary>
		internal ImGearPDFPage(ImGearPDFDocument doc, int pageIndex, ImGearPDFFixedRect pageSize)
		{
			// A new native page is created inside the document's native object at pageIndex with
			// the given size, before any managed state is set up.
			this.nativePage = _a.AnnotationFlags.CreateNew(doc.GetNativeDocument(), pageIndex, pageSize);
			
			//---------
			// Setup DIB with output size
			int width = System.Math.Abs(ImGearPDF.FixedRoundToInt(pageSize.Right - pageSize.Left));
            // Abs makes the size positive whatever the edge order; a box with Top at 792 and
            // Bottom at 0 gives Bottom minus Top of -792 and a height of 792.
            int height = System.Math.Abs(ImGearPDF.FixedRoundToInt(pageSize.Bottom - pageSize.Top));
			int[] channelDepths = new int[3] { 8, 8, 8 };
			// The page's DIB is always 8-8-8 RGB here, whatever the page contains.
			base.A(ImageGear.Core.ImGearDIB.A(width, height, new ImageGear.Core.ImGearColorSpace(ImGearColorSpaceIDs.RGB), channelDepths, false));
			//--------
			// Set PDF page resolution 72 dpi
			base.DIB.ImageResolution.Units = ImageGear.Core.ImGearResolutionUnits.Inches;
			// With 72 over 1 on both axes, the DIB's pixel size matches the page size in PDF
			// units.
			base.DIB.ImageResolution.XNumerator = ImGearPDFPage.PdfResolution; 
			base.DIB.ImageResolution.XDenominator = 1;
			base.DIB.ImageResolution.YNumerator = ImGearPDFPage.PdfResolution;
			base.DIB.ImageResolution.YDenominator = 1;

			((ImGearPDFDocumentPageArray)doc.Pages).InsertPage(this.GetNativePage().PageNumber, this);
			// The count is bumped only after the page is inserted into the page array, so the two
			// stay in step once the constructor finishes.
			int cnt = doc.GetPageCount();
			doc.SetPageCount(++cnt);

            //---------
            // metadata
            ((ImageGear.Core.ImGearMetadataNode)base.Metadata).Format = ImGearMetadataFormats.PDF;
            // The metadata child tree is built for the PDF format with 13 as its second argument.
            base.Metadata.Child = new ImageGear.Core.ImGearMetadataTree(ImGearMetadataFormats.PDF, 13);
		}
		/// <summary>Internal constructor.</summary>
		internal ImGearPDFPage(_a.AnnotationFlags wrappedPDFPage, ImGearMetadataFormats metaFormat)
		{
			// This constructor adopts an existing native page instead of creating one; nothing is
			// added to any document's page array or count.
			this.nativePage = wrappedPDFPage;


			ImGearPDFFixedRect pageSize = this.nativePage.CropBox;
            // The crop box is turned by the page rotation before sizing, so 90 and 270 swap the
            // DIB's sides: a crop of Left 0, Right 612, Top 792, Bottom 0 at Deg90 (wid 612)
            // becomes Top 612, Left 0, Bottom 0, Right 792, giving width 792 and height 612.
            pageSize = this.RotateFixedRect(pageSize, this.nativePage.GetPageRotation(), System.Math.Abs(pageSize.Right - pageSize.Left), System.Math.Abs(pageSize.Bottom - pageSize.Top));
            int width = System.Math.Abs(ImGearPDF.FixedRoundToInt(pageSize.Right - pageSize.Left));
			int height = System.Math.Abs(ImGearPDF.FixedRoundToInt(pageSize.Bottom - pageSize.Top));
			
			int[] channelDepths = new int[3] { 8, 8, 8 };
			base.A(ImGearDIB.A(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), channelDepths, false));
				
			//--------
			// Set PDF page to 72 dpi
			base.DIB.ImageResolution.Units = ImGearResolutionUnits.Inches;
			base.DIB.ImageResolution.XNumerator = ImGearPDFPage.PdfResolution; 
			base.DIB.ImageResolution.XDenominator = 1;
			base.DIB.ImageResolution.YNumerator = ImGearPDFPage.PdfResolution;
			base.DIB.ImageResolution.YDenominator = 1;

			//Set metadata
			((ImageGear.Core.ImGearMetadataNode)base.Metadata).Format = metaFormat;
			// Unlike the other constructor, the tree's second argument here is the metadata
			// format's own integer value.
			base.Metadata.Child = new ImGearMetadataTree(metaFormat, (int)metaFormat);
		}

		~ImGearPDFPage()
		{
			// Called from the finalizer with false, so the native page is only dropped, never
			// disposed, on this path.
			this.Dispose(false);
		}

		//-----------------------
		/// <inheritdoc/>
		/// <exception cref="ImGearPDFException">Something has gone wrong in PDFLib engine or in ImGearPDF</exception>
		public void Dispose()
		{
			this.Dispose(true);
			// Once Dispose has run, the finalizer is suppressed, so Dispose(false) does not run a
			// second time.
			System.GC.SuppressFinalize(this);
		}

		/// <summary>Releases used resources.</summary>
		/// <param name="disposing">If value is true, then it disposes unmanaged objects.
		/// Note: It is used in Dispose() and in finilizer.</param>
		private void Dispose(bool disposing)
		{
			// The guard makes repeated calls harmless: the native page is disposed at most once,
			// and only on the explicit Dispose path.
			if (!this.isDisposed)
			{
				if (disposing && this.nativePage != null)
				{
					this.nativePage.Dispose( );
				}
				// The reference is cleared on both paths, so any later member that reads
				// nativePage meets null.
				this.nativePage = null;
			}
			isDisposed = true;
		}

        /// <summary>
        /// Maps a fixed-point rectangle into the frame turned by the given rotation, using wid and
        /// hei as the extents; Deg0 copies the edges, and any other value leaves Box as it was
        /// constructed.
        /// </summary>
        private ImGearPDFFixedRect RotateFixedRect(ImGearPDFFixedRect Rect, _A.Rotation For, int wid, int hei)
        {
            ImGearPDFFixedRect Box = new ImGearPDFFixedRect();
            switch (For)
            {				//Image is rotated
                case _A.Rotation.Deg0:
                    //  None
                    Box.Top = Rect.Top;
                    Box.Left = Rect.Left;
                    Box.Bottom = Rect.Bottom;
                    Box.Right = Rect.Right;
                    break;
                case _A.Rotation.Deg90:
                    //  Clockwise
                    Box.Top = wid - Rect.Left;
                    Box.Left = Rect.Bottom;
                    Box.Bottom = wid - Rect.Right;
                    Box.Right = Rect.Top;
                    break;
                case _A.Rotation.Deg180:
                    //  Oreitation_180
                    Box.Right = wid - Rect.Left;
                    Box.Left = wid - Rect.Right;
                    Box.Top = hei - Rect.Bottom;
                    Box.Bottom = hei - Rect.Top;
                    break;
                case _A.Rotation.Deg270:
                    //  Counter clockwise
                    Box.Right = hei - Rect.Bottom;
                    Box.Bottom = Rect.Left;
                    Box.Left = hei - Rect.Top;
                    Box.Top = Rect.Right;
                    break;
            }
            return Box;
        }
        //----------------
        private void RenderToDib(ImageGear.Core.ImGearDIB data, ImageGear.Core.IImGearRectangle area, ImageGear.Core.ImGearOrientationModes orientation, ImGearPDFSmoothFlags smooth)
        {
            // Only the size of area is used; rendering always starts at the origin of the target
            // buffer.
            ImGearRectangle rect = new ImGearRectangle(0, 0, area.Width, area.Height);
            //-------------------------
            ImageGear.Core.ImGearArrayRef image;
            // byteWid is the row width the renderer writes with, aligned to 64 bits in a 64-bit
            // process; realByteWid is the 32-bit aligned width used when copying into the DIB's
            // rows. For 100 pixels at 24 bits they are 304 and 300 bytes.
            int byteWid = this.GetPlatformStride(data.Width, data.BitDepth);
            int realByteWid = this.GetStride32(data.Width, data.BitDepth);
            // Bilevel run-length DIBs are rendered into a scratch packed buffer, which is turned
            // into runs after drawing.
            if (data is A.BilevelRunLengthDIB)
            {
                int byteStore = byteWid * data.Height;
                image = new ImageGear.Core.ImGearArrayRef(new byte[byteStore]);
            }
            else if (byteWid != realByteWid)
            {
                // When the two strides differ, rendering goes into a scratch buffer laid out with
                // byteWid rows, copied row by row into the DIB below.
                image = new ImageGear.Core.ImGearArrayRef(new byte[byteWid * data.Height]);
            }
            else
            {
                // When the strides match, the renderer writes directly into the array returned by
                // GetImage, and no copy step follows.
                image = data.GetImage();
            }

            //----------------
            this.nativePage.DrawSmoothRectangle(smooth, (uint)data.BitDepth, rect, orientation, (byte[])image.Content, image.Content.Length, byteWid);
            //--------------------------------------
            //Fill the DIB
            if (data is A.BilevelRunLengthDIB)
            {
                // Each packed row is copied out, turned into runs, trimmed and stored as that row
                // of the run-length DIB; the return skips the stride copy, which does not apply to
                // this layout.
                A.BilevelRunLengthDIB mono = (A.BilevelRunLengthDIB)data;
                byte[] line = new byte[byteWid];
                int[] bits = _C.RunLengthHelpers.CreateRuns(data.Width);
                for (int i = 0; i < data.Height; i++)
                {
                    Array.Copy((byte[])image.Content, i*byteWid, line, 0, byteWid);
                    _C.RunLengthHelpers.PackedBitsToRuns(line, 0, bits, data.Width);
                    mono.Rows[i] = _C.RunLengthHelpers.TrimRuns(bits);
                }
                return;
            }
            if (byteWid != realByteWid)
            {
                // Only realByteWid bytes of each scratch row are copied into the DIB's raster, so
                // the extra padding of the wider platform stride is dropped.
                A.InterleavedDIB indexDIB = data as A.InterleavedDIB;
                for (int i = 0; i < ((ImageGear.Core.ImGearDIB)indexDIB).Height; i++)
                {
                    ImageGear.Core.ImGearArrayRef row = ((ImageGear.Core.ImGearDIB)indexDIB).GetRaster(i);
                    Array.Copy((byte[])image.Content, i*byteWid, row.Content, row.Offset, realByteWid);
                }
            }
            //----------------
        }
        /// <summary>
        /// The rectangle is a structure, so Box is a copy of rect: rect's fields still read their old
        /// values while Box's are written, and callers take the mapped rectangle from the result.
        /// The +1 terms treat the edges as inclusive pixel positions.
        /// </summary>
        private ImageGear.Core.ImGearRectangle RotateRect(ImageGear.Core.IImGearRectangle rect, _A.Rotation For, int wid, int hei)
        {
            // The explicit cast from the interface unboxes the rectangle, so an argument of any
            // other type throws InvalidCastException. For Deg0 and any unlisted value, the copy is
            // returned unchanged.
            ImageGear.Core.ImGearRectangle Box = (ImageGear.Core.ImGearRectangle)rect;
            switch (For)
            {
                case _A.Rotation.Deg90:
                    // Deg90 example with hei 100: Left 10, Right 20, Top 5, Bottom 15 becomes Top
                    // 10, Left 86, Bottom 20, Right 96.
                    Box.Top = rect.Left;
                    Box.Left = hei - rect.Bottom + 1;
                    Box.Bottom = rect.Right;
                    Box.Right = hei - rect.Top + 1;
                    break;
                case _A.Rotation.Deg180:
                    Box.Right = wid - rect.Left + 1;
                    Box.Left = wid - rect.Right + 1;
                    Box.Top = hei - rect.Bottom + 1;
                    Box.Bottom = hei - rect.Top + 1;
                    break;
                case _A.Rotation.Deg270:
                    Box.Right = rect.Bottom;
                    Box.Bottom = wid - rect.Left + 1;
                    Box.Left = rect.Top;
                    Box.Top = wid - rect.Right + 1;
                    break;
            }
            return Box;
        }
        /// <summary>
        /// Starts from the current crop box and moves its edges inward by how far area lies from
        /// each edge of the DIB, so the result is a crop box in page units that shows only area.
        /// </summary>
        private ImageGear.Core.ImGearRectangle GetUncroppedRectangle(ImageGear.Core.IImGearRectangle area)
        {
            //-------------------
            ImageGear.Core.ImGearRectangle rect = this.GetCropRectangle();
            _A.Rotation pageRot = this.nativePage.GetPageRotation();
            switch (pageRot)
            {
                case _A.Rotation.Deg0:
                    // Deg0 example with crop Left 0, Top 792, Right 612, Bottom 0, a DIB of 612 by
                    // 792, and area 10, 20, 601, 771: the result is Left 10, Right 602, Top 772,
                    // Bottom 20. Top falls and Bottom rises because the page's vertical axis runs
                    // the other way from the DIB's.
                    rect.Left += area.Left;
                    rect.Right -= base.DIB.Width - area.Right - 1;
                    rect.Top -= area.Top;
                    rect.Bottom += base.DIB.Height - area.Bottom - 1;
                    break;
                case _A.Rotation.Deg90:
                    //Page is rotated Clockwise
                    area = this.RotateRect(area, _A.Rotation.Deg270, base.DIB.Width, base.DIB.Height);
                    rect.Left += area.Left;
                    rect.Right -= base.DIB.Height - area.Right - 1;
                    // Each rotated case carries its own constant adjustments, and these interact
                    // with RotateRect's +1 terms, so a change to either shifts these results.
                    rect.Top -= area.Top - 2;
                    rect.Bottom += base.DIB.Width - area.Bottom + 1;
                    break;
                case _A.Rotation.Deg180:
                    //Page was rotated on 180 degree
                    area = this.RotateRect(area, _A.Rotation.Deg180, base.DIB.Width, base.DIB.Height);
                    rect.Left += area.Left - 2;
                    rect.Right -= base.DIB.Width - area.Right + 1;
                    rect.Top -= area.Top - 2;
                    rect.Bottom += base.DIB.Height - area.Bottom + 1;
                    break;
                case _A.Rotation.Deg270:
                    //Page was rotated Counter Clockwise
                    area = this.RotateRect(area, _A.Rotation.Deg90, base.DIB.Width, base.DIB.Height);
                    //------
                    rect.Left += area.Left - 2;
                    // Deg270 is undone with Deg90, and Height and Width swap roles again as in the
                    // Deg90 case.
                    rect.Right -= base.DIB.Height - area.Right + 1;
                    rect.Top -= area.Top;
                    rect.Bottom += base.DIB.Width - area.Bottom - 1;
                    break;
            }
            //----------------

            return rect;
        }
        internal override void SetBounds(Palettes.IRectangleSource e)
        {
            // The rotation is read before the crop box changes and is used after to size the new
            // DIB.
            _A.Rotation pageRot = this.nativePage.GetPageRotation();
            // The uncropped rectangle has to be computed before SetCropBox, because
            // GetUncroppedRectangle reads the current crop box as its starting point.
            ImageGear.Core.ImGearRectangle uncrop = this.GetUncroppedRectangle(e.Bounds());
            this.SetCropBox(uncrop);
            // The uncropped rectangle is turned by the page rotation using its own extents, so the
            // new DIB's sides swap for 90 and 270 just as in the wrapping constructor.
            ImageGear.Core.ImGearRectangle area = this.RotateRect(uncrop, pageRot, System.Math.Abs(uncrop.Right - uncrop.Left), System.Math.Abs(uncrop.Top - uncrop.Bottom));
            //-------
            ImageGear.Core.ImGearDIB dib = ImageGear.Core.ImGearDIB.A(System.Math.Abs(area.Right - area.Left), System.Math.Abs(area.Top - area.Bottom), this.DIB.ColorSpace, this.DIB.ChannelDepths, false);

            // The new DIB keeps the old color space and channel depths; ImGearDIB.A receives it
            // along with the current DIB before base.A is given it.
            ImGearDIB.A(dib, this.DIB);	//copy data
            base.A(dib);
        }

        /// <summary>
        /// For PDF pages no rectangle properties are applied; the call has no effect.
        /// </summary>
        internal override void ApplyOptions(Palettes.IRectangleProperties r)
        {
        }
        //-------
        private int GetStride32(int w, int b)
        {
            // Depths from 9 to 15 are counted as 16 bits per pixel before the row width is
            // computed.
            if (b > 8 && b < 16)
            {
                b = 16;
            }
            // Addition binds tighter than the bitwise and, so the bit count is rounded up to a
            // multiple of 32 and then shifted into bytes: 10 pixels at 1 bit give 41 and ~31,
            // which is 32 bits or 4 bytes.
            return ((w * b) + 31 & ~(int)31) >> 3;
        }

        private int GetStride64(int w, int b)
        {
            if (b > 8 && b < 16)
            {
                b = 16;
            }
            // Same as GetStride32 with 64-bit alignment: 10 pixels at 1 bit round up to 64 bits,
            // or 8 bytes.
            return ((w * b) + 63 & ~(int)63) >> 3;
        }

        private bool Is64BitProcess()
        {
            // The pointer size is 8 bytes only in a 64-bit process.
            return (System.IntPtr.Size == 8);
        }

        private int GetPlatformStride(int w, int b)
        {
            // This platform stride is the row width handed to the renderer, so the renderer's
            // buffer layout follows process bitness, not the DIB's layout.
            if (Is64BitProcess())
                return GetStride64(w, b);
            return GetStride32(w, b);
        }
        //----------------
        /// <summary>Rasterizes the page with the specified bit depth and resolution.</summary>
        private ImageGear.Core.ImGearRasterPage RasterizeAt(int bitDepth, int resolutionX, int resolutionY)
        {
            // The smoothing flags come from the filter of the document's own format, by parameter
            // name, not from the PDF filter that GetRenderedPage uses.
            ImGearPDFSmoothFlags smooth = (ImGearPDFSmoothFlags)ImGearFileFormats.Filters.Get(this.nativePage.Document.Format).Parameters.GetByName(ResourceStrings.aY()).Value;
            ImageGear.Core.ImGearRGBQuad[] palette = null;
            int[] channels = null;
            ImageGear.Core.ImGearColorSpaceIDs colorSpace = ImGearColorSpaceIDs.RGB;
            switch (bitDepth)
            {
                // 1-bit output is gray with a two-entry palette: entry 0 is black and entry 1 is
                // white (1 times 255).
                case 1:
                    channels = new int[1] { 1, };
                    colorSpace = ImGearColorSpaceIDs.Gray;
                    palette = new ImGearRGBQuad[2];
                    for (int k = 0; k < palette.Length; k++)
                    {
                        palette[k].Red = (byte)(k * 255);
                        palette[k].Green = (byte)(k * 255);
                        palette[k].Blue = (byte)(k * 255);
                    }
                    break;
                // 8-bit output is gray with a 256-entry ramp where entry k holds k in all three
                // channels.
                case 8:
                    channels = new int[1] { 8 };
                    colorSpace = ImGearColorSpaceIDs.Gray;
                    //create 8bit palette
                    palette = new ImGearRGBQuad[256];
                    for (int k = 0; k < palette.Length; k++)
                    {
                        palette[k].Red = (byte)k;
                        palette[k].Green = (byte)k;
                        palette[k].Blue = (byte)k;
                    }
                    break;
                case 24:
                    channels = new int[3] { 8, 8, 8 };
                    colorSpace = ImGearColorSpaceIDs.RGB;
                    break;
                // 32-bit output is four 8-bit channels in CMYK, not RGB with alpha, and carries no
                // palette.
                case 32:
                    channels = new int[4] { 8, 8, 8, 8 };
                    colorSpace = ImGearColorSpaceIDs.CMYK;
                    break;
                default:
                    // Depths other than 1, 8, 24 and 32 are reported through ThrowError with
                    // BadBitDepth.
                    ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BadBitDepth);
                    break;

            }
            // Output pixels scale the DIB size by the resolution over ImGearPDF.C(); multiplying
            // before dividing keeps integer precision, and the result is truncated.
            int h = base.DIB.Width * resolutionX / ImGearPDF.C();
            //--------
            int hei = base.DIB.Height * resolutionY / ImGearPDF.C();
            //--------
            ImageGear.Core.ImGearRasterPage outputPage = new ImageGear.Core.ImGearRasterPage(h, hei, new ImageGear.Core.ImGearColorSpace(colorSpace), channels, true);
            (outputPage).DIB.Palette = palette;
            (outputPage).DIB.ImageResolution = new ImageGear.Core.ImGearResolution(resolutionX, 1, resolutionY, 1, ImageGear.Core.ImGearResolutionUnits.Inches);
            // The rectangle covers the whole output page; RenderToDib uses only its width and
            // height.
            ImageGear.Core.ImGearRectangle outputRc = new ImageGear.Core.ImGearRectangle((outputPage).DIB.Width, (outputPage).DIB.Height);
            //--------
            this.RenderToDib((outputPage).DIB,
                    outputRc, 
                    ImageGear.Core.ImGearOrientationModes.TOP_LEFT, 
                    smooth);

            (outputPage).Metadata.Child = base.Metadata.Child.Clone();

            return outputPage;
        }

        /// <inheritdoc/>
        /// <remarks>Note: PDF page can be rasterized only to 1, 8, 24, and 32 bit DIB.</remarks>
        public override ImageGear.Core.ImGearRasterPage Rasterize()
        {
            // Bit depth and both resolutions are read separately by name from the document
            // format's filter parameters, and each is cast to int, so the stored values have to be
            // integers.
            int bitDepth = (int)ImGearFileFormats.Filters.Get(this.nativePage.Document.Format).Parameters.GetByName(ResourceStrings.aX()).Value;
            int x = (int)ImGearFileFormats.Filters.Get(this.nativePage.Document.Format).Parameters.GetByName(ResourceStrings.E()).Value;
            int y = (int)ImGearFileFormats.Filters.Get(this.nativePage.Document.Format).Parameters.GetByName(ResourceStrings.e()).Value;
            return RasterizeAt(bitDepth, x, y);
        }
        /// <inheritdoc/>
        public override ImageGear.Core.ImGearRasterPage Rasterize(int bitDepth, int resolutionX, int resolutionY)
        {
            // Arguments pass through unchanged; the bit depth check happens inside RasterizeAt.
            return this.RasterizeAt(bitDepth, resolutionX, resolutionY);
        }      
        /// <inheritdoc/>
		/// <exception cref="ImGearException">Throw error if resolution options have bad values.</exception>
		public ImageGear.Core.ImGearRasterPage Rasterize(ImageGear.Core.ImGearDoublePoint location, ImageGear.Core.ImGearSize size, int bitDepth, double resolutionX, double resolutionY)
		{
			// Zero or negative sizes and resolutions are rejected before any buffer is allocated.
			if (size.Width <= 0 || size.Height <= 0)
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BadParameterInvalidValue, ResourceStrings.Bd());
			if (resolutionX <= 0.0 || resolutionY <= 0.0)
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BadParameterInvalidValue, ResourceStrings.BE());
			ImageGear.Core.ImGearRGBQuad[] palette = null;
			int[] channels = null;
			ImageGear.Core.ImGearColorSpaceIDs colorSpace = ImGearColorSpaceIDs.RGB;
			// Same bit depth to channel, color space and palette mapping as RasterizeAt, so both
			// paths give matching output layouts.
			switch( bitDepth )
			{
				case 1:
					channels = new int[1] {1, };
					colorSpace = ImGearColorSpaceIDs.Gray;
					palette = new ImGearRGBQuad[2];
					for (int k = 0; k < palette.Length; k++)
					{
                        palette[k].Red = (byte)(k * 255);
                        palette[k].Green = (byte)(k * 255);
						palette[k].Blue = (byte)(k * 255);
					}
					break;
				case 8:
					channels = new int[1] {8};
					colorSpace = ImGearColorSpaceIDs.Gray;
					//create 8bit palette
					palette = new ImGearRGBQuad[256];
					for (int k = 0; k < palette.Length; k++)
					{
                        palette[k].Red = (byte)k;
                        palette[k].Green = (byte)k;
                        palette[k].Blue = (byte)k;
					}
					break;
				case 24:
					channels = new int[3] {8, 8, 8};
					colorSpace = ImGearColorSpaceIDs.RGB;
					break;
				case 32:
						channels = new int[4] {8, 8, 8, 8};
						colorSpace = ImGearColorSpaceIDs.CMYK;
					break;
				default:
					ImGearException.ThrowError(ImGearErrorCodes.BadBitDepth);
					break;

			}
			// The scale is kept as a double here, unlike RasterizeAt's integer size arithmetic.
			double scaleX = resolutionX / ImGearPDF.C();
			double scaleY = resolutionY / ImGearPDF.C();
			//---------------------------
			ImageGear.Core.ImGearDoubleRectangle outputRatio = new ImageGear.Core.ImGearDoubleRectangle();
			// The requested region in page terms is location plus size on each axis; the renderer
			// receives it together with the scales.
			outputRatio.Left = location.X;
			outputRatio.Right = location.X + size.Width;
			outputRatio.Top = location.Y;
			outputRatio.Bottom = location.Y + size.Height;
			//---------------------
			int w = size.Width; 
			int h = size.Height;
			// The output always has exactly size.Width by size.Height pixels; the resolution
			// affects only the drawing scale and the stored resolution.
			ImageGear.Core.ImGearRasterPage outputPage = new ImageGear.Core.ImGearRasterPage( w, h, new ImageGear.Core.ImGearColorSpace(colorSpace), channels, true);
			(outputPage).DIB.Palette = palette;
			// The resolution is stored as an integer fraction: 150.5 gets factor 10 and is stored
			// as 1505 over 10, while 96 gets factor 1.
			int factorX = this.GetResolutionFactor(resolutionX);
			int factorY = this.GetResolutionFactor(resolutionY);
			(outputPage).DIB.ImageResolution = new ImageGear.Core.ImGearResolution((int)(resolutionX * factorX), factorX, (int)(resolutionY * factorY), factorY, ImageGear.Core.ImGearResolutionUnits.Inches);
			//-----------------------
			
			
			this.RenderScaled((outputPage).DIB, outputRatio, scaleX, scaleY);

            (outputPage).Metadata.Child = base.Metadata.Child.Clone();
            
			return outputPage;
			
		}

		/// <summary>
		/// Tries factors 1, 10, 100 and so on, up to twenty tries, stopping at the first one that
		/// leaves a fractional part under 0.0001; 72.25 fails at 1 and at 10 (722.5) and passes at
		/// 100 (7225). If all tries fail, BadEnumValue is reported through ThrowError.
		/// </summary>
		private int GetResolutionFactor(double value)
		{
			const double cons = 0.0001;
			const int type = 20;
			double factor = 1.0;
			int i;
			for (i = 0; i < type; i++)
			{
				if (value * factor - System.Math.Floor(value * factor) < cons)
				{
					break;
				}
				factor *= 10.0;
			}
			if (i >= type)
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BadEnumValue, ResourceStrings.Be(), 13, (int)value);

			return (int)factor;
		}

        private void RenderScaled(ImageGear.Core.ImGearDIB dib, ImageGear.Core.ImGearDoubleRectangle outputRatio, double scaleX, double scaleY)
        {
            // Smoothing flags are read the same way as in RasterizeAt, from the document format's
            // filter.
            ImGearPDFSmoothFlags smooth = (ImGearPDFSmoothFlags)ImGearFileFormats.Filters.Get(this.nativePage.Document.Format).Parameters.GetByName(ResourceStrings.aY()).Value;

            ImageGear.Core.ImGearArrayRef image;
            if (dib is A.BilevelRunLengthDIB)
            {
                // Only bilevel output gets a scratch buffer, sized with the platform stride,
                // because its rows must be turned into runs afterwards.
                int byteStore = this.GetPlatformStride(dib.Width, dib.BitDepth) * dib.Height;
                image = new ImageGear.Core.ImGearArrayRef(new byte[byteStore]);
            }
            else
            {
                // Other DIBs are drawn straight into the array from GetImage; no stride is passed
                // to this renderer overload and no row copy follows.
                image = dib.GetImage();
            }
            // This overload takes the double region and the two scales rather than an orientation
            // and a target rectangle.
            this.nativePage.DrawSmoothRectangle( smooth,
                        (uint)dib.BitDepth,
                        outputRatio,
                        (byte[])image.Content,
                        image.Content.Length,
                        scaleX,
                        scaleY );
            //--------------------------------------

            if (dib is A.BilevelRunLengthDIB)
            {
                // The scratch buffer is turned into trimmed runs row by row, as in RenderToDib,
                // using the same platform stride it was sized with.
                A.BilevelRunLengthDIB mono = (A.BilevelRunLengthDIB)dib;
                //--------------------
                int byteWid = this.GetPlatformStride(dib.Width, dib.BitDepth);
                byte[] line = new byte[byteWid];
                int[] bits = _C.RunLengthHelpers.CreateRuns(dib.Width);
                for (int i = 0; i < dib.Height; i++)
                {
                    Array.Copy((byte[])image.Content, i * byteWid, line, 0, byteWid);
                    _C.RunLengthHelpers.PackedBitsToRuns(line, 0, bits, dib.Width);
                    mono.Rows[i] = _C.RunLengthHelpers.TrimRuns(bits);
                }
            }
        }
        
        /// <inheritdoc/>
        internal override ImageGear.Core.ImGearRasterPage GetRenderedPage()
        {
            // Bit depth and resolutions are read from the PDF filter by names different from those
            // Rasterize uses, so the rendered page and Rasterize can differ in settings.
            int bitDepth = (int)ImGearFileFormats.Filters.Get(ImGearFormats.PDF).Parameters.GetByName(ResourceStrings.ax()).Value;
            int x = (int)ImGearFileFormats.Filters.Get(ImGearFormats.PDF).Parameters.GetByName(ResourceStrings.aW()).Value;
            int y = (int)ImGearFileFormats.Filters.Get(ImGearFormats.PDF).Parameters.GetByName(ResourceStrings.aw()).Value;
            return this.RasterizeAt(bitDepth, x, y);
        }

        /// <inheritdoc/>
        internal override ImageGear.Core.ImGearRasterPage RasterizeAt(int bitDepth, double resolutionX, double resolutionY)
        {
            // The resolution is multiplied by (int)ImGearPDF.C() and rounded inside
            // RasterizeScaledBy.
            return this.RasterizeScaledBy(bitDepth, resolutionX, resolutionY, (int)ImGearPDF.C());
        }

		/// <summary>
		/// Rasterize current page with a specified resolution factor.
		/// </summary>
		/// <param name="bitDepth">Bit depth of rasterized image.</param>
		/// <param name="resolutionX">Horizontal resolution.</param>
		/// <param name="resolutionY">Vertical resolution.</param>
		internal ImageGear.Core.ImGearRasterPage RasterizeScaledBy(int bitDepth, double resolutionX, double resolutionY, int resolutionFactor)
		{
			// Adding 0.5 before the int cast rounds half up for non-negative values: 0.5 times a
			// factor of 3 gives 1.5, then 2.0, then 2.
			int x = (int)(resolutionX * resolutionFactor + 0.5);
			int y = (int)(resolutionY * resolutionFactor + 0.5);
			// x and y are int, so overload resolution picks the private int version, not the
			// double override that calls this method.
			return this.RasterizeAt(bitDepth, x, y);
		}
        //----------------
        /// <inheritdoc/>
        internal override void SetResolution(Palettes.IFloatProperties e)
        {
            // The value from e is used as a rotation angle in degrees and added to the page's
            // current rotation.
            int angle = (int)e.Resolution();
            int newAngle = (int)this.nativePage.GetPageRotation();
            newAngle += angle;
            // The sum is wrapped by a single subtraction: 270 plus 180 gives 450 and then 90. A
            // sum of 720 or more would stay above 360.
            if (newAngle >= 360)
            {
                newAngle -= 360;
            }
            // The native rotation is set before the DIB changes, so Rotation already reports the
            // new angle while the DIB is being rebuilt.
            this.nativePage.SetPageRotation((_A.Rotation)newAngle);
            //--------
            // Rotate the data
            if (angle == 90 || angle == 270)
            {
                ImGearDIB dib = ImGearDIB.A(this.DIB.Height, this.DIB.Width, this.DIB.ColorSpace, this.DIB.ChannelDepths, false);
                ImGearDIB.A(dib, this.DIB);
                base.A(dib);
                // ResetPage runs after the new DIB is in place.
                this.nativePage.ResetPage();
            }
        }

		internal override object GetUserData()
		{
			// The user data is the XML text the native page gives back, produced fresh on each
			// call.
			return this.GetNativePage().ToArtPageXml();
		}

		internal override void Bind(object key, object data)
		{
			// The key and data go unchanged to the native page's ApplyChanges.
			this.GetNativePage().ApplyChanges(key, data);
		}

		//-------------------------
		// ImGearPDFDevContent methods

        /// <summary>Return a description of the content of a page.</summary>
        /// <returns>Descriptor of the content of a page.</returns>
        /// <remarks>The caller shall call the <see cref="ReleaseContent"/> method once it is done with the content.</remarks>
        // <exception cref="ImGearPDFException">Thrown in the case of a content that is currently being altered by another program.</exception>
        public ImGearPDEContent GetContent()
        {
            // The content descriptor comes from the native page; AddImage pairs it with
            // ReleaseContent in a finally block.
            return this.GetNativePage().GetContent();
        }

        /// <summary>Set the complete description of the content of a page to a new one.</summary>
        /// <returns><b>True</b> if succeeded, <b>false</b> if there was a problem.</returns>
        // <exception cref="ImGearPDFException">Thrown in the case of a content that is currently being altered by another program. Also be thrown when the caller does not currently have a get content descriptor that it has called <see cref="SetContent"/> for.</exception>
        public bool SetContent()
        {
            // The returned value is the native page's IsDirty result.
            return this.GetNativePage().IsDirty();
        }

        /// <summary>Releases a content descriptor, retrieved through previously calling <see cref="GetContent"/>.</summary>
        // <exception cref="ImGearPDFException">Thrown when the caller does not currently have a get content descriptor that it can release due to <see cref="GetContent"/> not having been called.</exception>
        public void ReleaseContent()
        {
            // Releasing the content is done by committing the native page.
            this.GetNativePage().Commit();
        }
        object System.ICloneable.Clone()
        {
            // The explicit interface member forwards to the public Clone, so both give the same
            // result.
            return this.Clone();
        }

        /// <summary>Return page dictionary of the page.</summary>
        /// <returns>Page's dictionary.</returns>
        /// <exception cref="ImGearPDFException">Thrown in the case that there is no page dictionary.</exception>
        public ImGearPDFBasDict GetDictionary()
        {
            // The dictionary comes straight from the native page; GetImageBounds wraps it in a
            // using block.
            return this.GetNativePage().GetDictionary();
        }

        //----------------
        /// <inheritdoc/>
        public override ImageGear.Core.ImGearPage Clone()
        {
            // A temporary document receives a copy of this single page, inserted at -1 from this
            // page's document and page number with a count of 1.
            _a.PdfDocument wrapDoc = _a.PdfDocument.Create();
            wrapDoc.InsertPages(-1, this.GetNativePage().Document, this.GetNativePage().PageNumber, 1, 0);
            // The copy is wrapped with the adopting constructor and the current metadata format,
            // and its DIB is then replaced by a clone of this page's DIB through outPage.A.
            ImGearPDFPage outPage = new ImGearPDFPage(wrapDoc.GetPage(0), ((ImageGear.Core.ImGearMetadataNode)base.Metadata).Format);
            outPage.A( this.DIB.Clone() );
            // The temporary document is disposed before the clone is returned, while the clone
            // still wraps the page fetched from it.
            wrapDoc.Dispose();
            return outPage;
        }
        /// <summary>Reset the display sequence cache.</summary>
        public void ResetDisplayCache()
        {
            // Resetting the cache is done through the native page's Finish.
            this.GetNativePage().Finish();
        }
        //----------------		
        /// <inheritdoc/>
        internal override bool CanSaveAs(ImGearSavingFormats compression)
        {
            // Of the saving formats, only SVG is accepted here.
            if (compression == ImGearSavingFormats.SVG)
                return true;
            return false;
        }
        //Helper methods to add an image onto a page
        /// <summary>Add an image onto a page. This method doesn't support 16-bit images.</summary>
        /// <param name="image">An image to add.</param>
        // <exception cref="ImGearPDFException">Something has gone wrong in PDFLib engine.</exception>
        // <exception cref="ArgumentException">The image depth is 16 or the image depth is 8 but no any palette was defined in the specified <paramref>image</paramref>.</exception>
        public void AddImage(ImageGear.Core.ImGearPage image)
        {
            // Defaults to full opacity and an all-zero rectangle, which CreateImageMatrix reads as
            // the whole page.
            this.AddImage( image, 1.0, new ImageGear.Core.ImGearDoubleRectangle() );
        }

        /// <summary>Add an image onto a page. This method doesn't support 16-bit images.</summary>
        /// <param name="image">An image to add.</param>
        /// <param name="opacity">Constant image opacity. 1 means image is completely opaque, 0 means image is completely transparent.</param>
        // <exception cref="ImGearPDFException">Something has gone wrong in PDFLib engine.</exception>
        // <exception cref="ArgumentException">The image depth is 16 or the image depth is 8 but no any palette was defined in the specified <paramref>image</paramref>.</exception>
        // <exception cref="ArgumentOutOfRangeException"><paramref>opacity</paramref> not in interval[0,1].</exception>
        public void AddImage(ImageGear.Core.ImGearPage image, double opacity)
        {
            // An all-zero area means the image is fitted to the whole page.
            this.AddImage(image, opacity, new ImageGear.Core.ImGearDoubleRectangle() );
        }

        /// <summary>Add an image onto a page. This method doesn't support 16-bit images.</summary>
        /// <param name="image">An image to add.</param>
        /// <param name="areaOnPage">The output area (in PDF user units) on the page to place the image.</param>
        // <exception cref="ImGearPDFException">Something has gone wrong in PDFLib engine.</exception>
        // <exception cref="ArgumentException">The image depth is 16 or the image depth is 8 but no any palette was defined in the specified <paramref>image</paramref>.</exception>

        public void AddImage(ImageGear.Core.ImGearPage image, ImageGear.Core.ImGearDoubleRectangle areaOnPage)
        {
            // Full opacity means no soft mask unless the image itself has alpha.
            this.AddImage(image, 1.0, areaOnPage);
        }

        /// <summary>Add an image onto a page. This method doesn't support 16-bit images.</summary>
        /// <param name="image">An image to add.</param>
        /// <param name="opacity">Constant image opacity. 1 means image is completely opaque, 0 means image is completely transparent.</param>
        /// <param name="areaOnPage">The output area (in PDF user units) on the page to place the image.</param>
        // <exception cref="ImGearPDFException">Something has gone wrong in PDFLib engine.</exception>
        // <exception cref="ArgumentException">The image depth is 16 or the image depth is 8 but no any palette was defined in the specified <paramref>image</paramref>.</exception>
        // <exception cref="ArgumentOutOfRangeException"><paramref>opacity</paramref> not in interval[0,1].</exception>
        public void AddImage(ImageGear.Core.ImGearPage image, double opacity, ImageGear.Core.ImGearDoubleRectangle areaOnPage)
        {
            // Both ends are allowed: 0.0 and 1.0 are accepted.
            if( opacity < 0.0 || opacity > 1.0 )
            {
                throw new ArgumentOutOfRangeException(ResourceStrings.BF(), ResourceStrings.Bf());
            }
            // Traced case by case, the nested checks accept depths 1 to 8, 24, and any 32-bit
            // image with or without alpha; 16, 0 and other depths throw ArgumentException.
            if( image.DIB.BitDepth < 1 || image.DIB.BitDepth > 8 )
                if( image.DIB.BitDepth != 24 )
                    if( image.DIB.BitDepth != 32 || !image.DIB.ColorSpace.ContainsAlpha )
                        if( image.DIB.BitDepth != 32 )
                            throw new ArgumentException(ResourceStrings.BG(), ResourceStrings.Bg());
            // The try/finally makes ReleaseContent run even when content creation, image building
            // or insertion throws.
            try
            {

                using( ImGearPDEContent destContent = this.GetContent() )
                {
                    // A null content descriptor is reported as DocumentCorrupted through
                    // ThrowError before any image work starts.
                    if (destContent == null)
                        ImGearException.ThrowError(ImGearErrorCodes.DocumentCorrupted, ResourceStrings.j());
                    using( ImGearPDEImage pdeImage = ImGearPDFPage.CreateImageObject( this,
                                                                                image,
                                                                                opacity,
                                                                                areaOnPage ) )
                    {
                        // The image element is added with int.MaxValue - 1 as its index.
                        destContent.AddElement(int.MaxValue - 1, pdeImage);
                        // SetContent's result is not checked; the display cache is reset after the
                        // content changes.
                        this.SetContent();
                        this.ResetDisplayCache();
                    }
                }
            }
            finally
            {
                // Runs after both using blocks have disposed the image and the content descriptor.
                this.ReleaseContent();
            }
        }

        /// <summary>Prepare image DIB for populate to PDF.</summary>
        /// <param name="image">An image.</param>
        /// <param name="opacity">Constant image opacity. 1 means image is completely opaque, 0 means image is completely transparent.</param>
        /// <param name="imageData">When this method completes, contains prepared image data.</param>
        /// <param name="imageMask">When this method completes, contains prepared transparency mask.</param>
        internal static void SplitImageData(ImageGear.Core.ImGearPage image, double opacity, out byte[] imageData, out byte[] imageMask)
        {
            // A 32-bit image with alpha is split into 24-bit color data and a separate alpha mask;
            // a soft mask is needed whenever there is alpha or the opacity is not exactly 1.
            bool segmentedAlpha = image.DIB.BitDepth == 32 && image.DIB.ColorSpace.ContainsAlpha;
            int bitDepth = segmentedAlpha ? 24 : image.DIB.BitDepth;
            bool needSoftMask = segmentedAlpha || (opacity != 1.0);
            // Rows are packed to whole bytes with no further alignment: 10 pixels at 1 bit take 2
            // bytes, and at 24 bits take 30 bytes. The mask holds one byte per pixel.
            int imageStride = (image.DIB.Width * bitDepth + 7) / 8;
            //-------------
            imageData = new byte[imageStride * image.DIB.Height];
            imageMask = needSoftMask ? new byte[image.DIB.Width * image.DIB.Height] : null;
            for( int y = 0; y < image.DIB.Height; y++ )
            {
                ImageGear.Core.ImGearArrayRef row;
                if( 1 == image.DIB.BitDepth )
                {
                    for( int x = 0; x < imageStride; x++ )
                    {
                        // Eight pixels are packed into one byte, the first in the highest bit;
                        // positions past the width add 0, so with width 10 the second byte holds
                        // pixels 8 and 9 in bits 7 and 6.
                        imageData[y * imageStride + x] = (byte)(  ( x * 8 < image.DIB.Width ? 
                                                                  image.DIB.GetPixelCopy(x * 8, y)[0] << 7 : 0 )
                                                                + ( x * 8 + 1 < image.DIB.Width ? 
                                                                    image.DIB.GetPixelCopy(x * 8 + 1, y)[0] << 6 : 0 )
                                                                + ( x * 8 + 2 < image.DIB.Width ? 
                                                                    image.DIB.GetPixelCopy(x * 8 + 2, y)[0] << 5 : 0 )
                                                                + ( x * 8 + 3 < image.DIB.Width ? 
                                                                    image.DIB.GetPixelCopy(x * 8 + 3, y)[0] << 4 : 0 )
                                                                + ( x * 8 + 4 < image.DIB.Width ? 
                                                                    image.DIB.GetPixelCopy(x * 8 + 4, y)[0] << 3 : 0 )
                                                                + ( x * 8 + 5 < image.DIB.Width ? 
                                                                    image.DIB.GetPixelCopy(x * 8 + 5, y)[0] << 2 : 0 )
                                                                + ( x * 8 + 6 < image.DIB.Width ? 
                                                                    image.DIB.GetPixelCopy(x * 8 + 6, y)[0] << 1 : 0 )
                                                                + ( x * 8 + 7 < image.DIB.Width ? 
                                                                    image.DIB.GetPixelCopy(x * 8 + 7, y)[0] : 0 ) );
                    }
                }
                else if( 4 == image.DIB.BitDepth )
                {
                    row = image.DIB.GetRaster(y);
                    for( int x = 0; x < imageStride; x++ )
                    {
                        // Two source bytes, each holding one 4-bit value, are merged into one
                        // byte, the first in the high nibble.
                        imageData[y * imageStride + x] = (byte)(  
                      ( ((byte[])row.Content)[row.Offset + x * 2] << 4 )
                    + ( ((byte[])row.Content)[row.Offset + x * 2 + 1] ) );
                    }
                }
                else
                {
                    row = image.DIB.GetRaster(y);
                    if( segmentedAlpha )
                    {
                        int imageDataIndex = 0, rowIndex = 0;
                        // The color output has three bytes per pixel with no row padding, so row y
                        // starts at y times width times 3.
                        imageDataIndex = y * image.DIB.Width * 3;
                        if( null != imageMask )
                        {
                            int imageMaskIndex = y * image.DIB.Width;
                            for( int x = 0; x < image.DIB.Width; x++ )
                            {
                                imageData[imageDataIndex++] = ((byte[])row.Content)[row.Offset + rowIndex++]; //Red
                                imageData[imageDataIndex++] = ((byte[])row.Content)[row.Offset + rowIndex++]; //Green
                                imageData[imageDataIndex++] = ((byte[])row.Content)[row.Offset + rowIndex++]; //Blue
                                // Each pixel's source bytes are read in order as red, green, blue
                                // and alpha; the alpha is scaled by opacity and truncated, so 200
                                // at opacity 0.5 becomes 100.
                                imageMask[imageMaskIndex++] = (byte)(((byte[])row.Content)[row.Offset + rowIndex++] * opacity);    //Alpha
                            }
                        }
                        else
                        {
                            for( int x = 0; x < image.DIB.Width; x++ )
                            {
                                imageData[imageDataIndex++] = ((byte[])row.Content)[row.Offset + rowIndex++]; //Red
                                imageData[imageDataIndex++] = ((byte[])row.Content)[row.Offset + rowIndex++]; //Green
                                imageData[imageDataIndex++] = ((byte[])row.Content)[row.Offset + rowIndex++]; //Blue
                                rowIndex++; // skip alpha
                            }
                        }
                    }
                    else
                        Array.Copy((byte[])row.Content, row.Offset, imageData, y * imageStride, imageStride);
                }

                if( null != imageMask && !segmentedAlpha )
                {
                    // Without per-pixel alpha, every mask byte holds the same opacity times 255,
                    // truncated, so 0.5 gives 127.
                    byte currentOpacity = (byte)(opacity * 255);
                    int imageMaskIndex = y * image.DIB.Width;
                    for( int x = 0; x < image.DIB.Width; x++ )
                        imageMask[imageMaskIndex++] = currentOpacity;
                }
            }
        }
        /// <summary>Gets image attributes by specified image.</summary>
        /// <param name="image">An image to add.</param>
        internal static ImGearPDEImageAttrs CreateImageAttrs(ImageGear.Core.ImGearPage image)
        {
            // The attributes always carry the EXTERNAL flag; INDEXED is added whenever the DIB has
            // a palette.
            ImGearPDEImageAttrs attr = new ImGearPDEImageAttrs();
            attr.Width = image.DIB.Width;
            attr.Height = image.DIB.Height;
            attr.Flags = ImGearPDEImageAttrFlags.EXTERNAL;
            if( image.DIB.Palette != null )
                attr.Flags |= ImGearPDEImageAttrFlags.INDEXED;
            // 8, 24 and 32-bit images are described as 8 bits per component; 1 to 7 and 16 use the
            // depth itself, so a 4-bit image gives 4. Any other depth throws ArgumentException.
            if( 8 == image.DIB.BitDepth ||
                24 == image.DIB.BitDepth ||
                32 == image.DIB.BitDepth )
                attr.BitsPerComponent = 8;
            else if( (image.DIB.BitDepth >= 1 && image.DIB.BitDepth <= 7 ) ||
                        16 == image.DIB.BitDepth )
                attr.BitsPerComponent = image.DIB.BitDepth;
            else
                throw new ArgumentException( string.Format( ResourceStrings.BH(), image.DIB.BitDepth ),
                                            ResourceStrings.Bh() );
            return attr;
        }
        /// <summary>Gets attributes of color space by specified image.</summary>
        /// <param name="image">An image to add.</param>
        internal static ImGearPDEColorSpace CreateColorSpace(ImageGear.Core.ImGearPage image)
        {
            // Depths 1 to 8 become an indexed color space over a base space named by
            // ResourceStrings.BI().
            if( image.DIB.BitDepth >= 1 && image.DIB.BitDepth <= 8 )
            {
                using( ImGearPDEColorSpace baseColorSpace = new ImGearPDEColorSpace(new ImGearPDFAtom(ResourceStrings.BI())) )
                {
                    ImGearPDEColorDataIndexed colorValue = new ImGearPDEColorDataIndexed();
                    colorValue.BaseColorSpace = baseColorSpace;
                    ImageGear.Core.ImGearRGBQuad[] palette = image.DIB.Palette;
                    if( palette == null )
                    {
                        // With no palette a gray ramp of 2 to the power of depth entries is built,
                        // value 255 times i over the count minus one; depth 2 gives 0, 85, 170 and
                        // 255.
                        palette = new ImageGear.Core.ImGearRGBQuad[1 << image.DIB.BitDepth];
                        for( int i = 0; i < palette.Length; i++ )
                        {
                            byte value = (byte)(255 * i / (palette.Length - 1));
                            palette[i].Red = palette[i].Green = palette[i].Blue = value;
                        }
                    }
                    // HiVal is the highest palette index, and LookUp packs each entry as three
                    // bytes in red, green, blue order.
                    colorValue.HiVal = palette.Length - 1;
                    colorValue.LookUp = new byte[palette.Length * 3];
                    for( int i = 0; i < palette.Length; i++ )
                    {
                        colorValue.LookUp[i * 3] = palette[i].Red;
                        colorValue.LookUp[i * 3 + 1] = palette[i].Green;
                        colorValue.LookUp[i * 3 + 2] = palette[i].Blue;
                    }
            
                    // The base color space is disposed when the using block ends, after the
                    // returned color space has been built from colorValue.
                    return new ImGearPDEColorSpace( new ImGearPDFAtom(ResourceStrings.Bi()), colorValue);
                }
            }
            else
            {
                // 24-bit images and 32-bit images with alpha share the same color space name as
                // the indexed base, because SplitImageData has already stripped the alpha to 24
                // bits.
                if( 24 == image.DIB.BitDepth || 
                    (32 == image.DIB.BitDepth && image.DIB.ColorSpace.ContainsAlpha) )
                    return new ImGearPDEColorSpace(new ImGearPDFAtom(ResourceStrings.BI()));
                else if( 32 == image.DIB.BitDepth )
                    return new ImGearPDEColorSpace(new ImGearPDFAtom(ResourceStrings.BJ()));
                else
                    throw new ArgumentException(ResourceStrings.BG(), ResourceStrings.Bh());
            }
        }
        /// <summary>Gets media box of the specified page.</summary>
        /// <param name="page">An destination page.</param>
        internal static ImageGear.Core.IImGearDoubleRectangle GetImageBounds(ImGearPDFPage page)
        {
            using( ImGearPDFBasDict pDict = page.GetDictionary() )
            {
                ImGearPDFAtom atomMediaBox = new ImGearPDFAtom(ResourceStrings.Bj());
                // Two dictionary keys are tried in turn; only when neither is present are the
                // bounds taken from the crop rectangle.
                if( !pDict.Known( atomMediaBox ) )
                {
                    atomMediaBox = new ImGearPDFAtom(ResourceStrings.BK());
                    if( !pDict.Known( atomMediaBox ) )
                    {
                        ImageGear.Core.IImGearRectangle rect = page.GetCropRectangle();
                        // Height is Top minus Bottom, which is positive when Top lies above Bottom
                        // as in the page's own coordinates.
                        double mediaBoxWidth = rect.Right - rect.Left;
                        double mediaBoxHeight = rect.Top - rect.Bottom;
                        return new ImageGear.Core.ImGearDoubleRectangle( rect.Left,
                                                        rect.Right, 
                                                        mediaBoxWidth, 
                                                        mediaBoxHeight );
                    }
                }
                    
                ImGearPDFBasArray arrayMediaBox = (ImGearPDFBasArray)pDict.Get( atomMediaBox );
                // The four array entries are read as x1, y1, x2 and y2; a box of 0, 0, 612, 792
                // gives the arguments 0, 0, 612 and 792, since the second is the height minus y2.
                double x1 = ImGearPDF.NumericToDouble( arrayMediaBox.Get(0) );
                double y1 = ImGearPDF.NumericToDouble( arrayMediaBox.Get(1) );
                double x2 = ImGearPDF.NumericToDouble( arrayMediaBox.Get(2) );
                double y2 = ImGearPDF.NumericToDouble( arrayMediaBox.Get(3) );
                double mediaBoxWidth9 = x2 - x1;
                double mediaBoxHeight9 = y2 - y1;
                return new ImageGear.Core.ImGearDoubleRectangle(x1, mediaBoxHeight9 - y2, mediaBoxWidth9, mediaBoxHeight9);
            }
        }
        /// <summary>Gets affine transform matrix by specified page, image, output area, proportions settings.</summary>
        /// <param name="page">An destination page.</param>
        /// <param name="image">An image to add.</param>
        /// <param name="preserveRatio">Preserve image aspect ratio.</param>
        /// <param name="areaOnPage">The output area (in PDF user units) on the page to place the image.</param>
        internal static ImGearPDFFixedMatrix CreateImageMatrix(ImGearPDFPage page, ImageGear.Core.ImGearPage image, bool preserveRatio, ImageGear.Core.ImGearDoubleRectangle areaOnPage)
        {
            ImageGear.Core.IImGearDoubleRectangle mediaBox = ImGearPDFPage.GetImageBounds(page);
            // Page size is the bounds divided by ImGearPDF.C(), and image size is the pixel count
            // divided by image.DIB.B() or image.DIB.b(); a 0 from either is replaced by 96.0 so
            // the division never fails.
            double pageWidth = (double)mediaBox.Width / ImGearPDF.C();
            double pageHeight = (double)mediaBox.Height / ImGearPDF.C();
            double resX = image.DIB.B();
            if( resX == 0 )
                resX = 96.0;
            double resY = image.DIB.b();
            if( resY == 0 )
                resY = 96.0;
            double imageWidth = image.DIB.Width / resX;
            double imageHeight = image.DIB.Height / resY;

            double imageXPos = 0;
            double imageYPos = 0;

            double scaleWidth = pageWidth;
            double scaleHeight = pageHeight;

            // An all-zero area means the whole page; otherwise the area gives the target box, and
            // its top edge is flipped because the matrix offset is measured from the bottom.
            if( 0.0 != areaOnPage.Left || 0.0 != areaOnPage.Right  ||
                0.0 != areaOnPage.Top  || 0.0 != areaOnPage.Bottom    )
            {
                imageXPos = areaOnPage.Left;
                imageYPos = (pageHeight - (areaOnPage.Top + areaOnPage.Height) );
                scaleWidth = areaOnPage.Width;
                scaleHeight = areaOnPage.Height;
            }

            double xScale = 1.0;
            double yScale = 1.0;
            // With preserveRatio, one scale fits the image inside the box; CreateImageObject
            // always passes true. Without it, both scales stay 1 and the image keeps its natural
            // size.
            if( preserveRatio )
            {
                xScale = yScale = System.Math.Min( scaleWidth / imageWidth,
                                                    scaleHeight / imageHeight );
            }

            
            //--------------
            ImGearPDFFixedMatrix res = new ImGearPDFFixedMatrix();
            // Example before multiplying by C(): a box of 8 by 10 and an image of 4 by 4 give
            // scale min(2, 2.5) = 2, a drawn size of 8 by 8, and offsets 0 horizontally and 1
            // vertically, which centers the image.
            res.A = ImGearPDF.DoubleToFixed(ImGearPDF.C() * imageWidth * xScale);
            res.B = 0;
            res.C = 0;
            res.D = ImGearPDF.DoubleToFixed(ImGearPDF.C() * imageHeight * yScale);
            res.H = ImGearPDF.DoubleToFixed(ImGearPDF.C() * ((scaleWidth - imageWidth * xScale) / 2 + imageXPos));
            res.V = ImGearPDF.DoubleToFixed(ImGearPDF.C() * ((scaleHeight - imageHeight * yScale) / 2 + imageYPos));
            return res;
        }
        /// <summary>Gets filter array by specified image.</summary>
        /// <param name="image">An image to add.</param>
        internal static ImGearPDEFilterArray CreateFilterArray(ImGearPDFDocument document, ImageGear.Core.ImGearPage image)
        {
            // The filter array depends on the source depth; depths that match no branch, such as
            // 32 bits without alpha, get an empty array.
            ImGearPDEFilterArray filters = new ImGearPDEFilterArray();
            if( (32 == image.DIB.BitDepth &&
                    image.DIB.ColorSpace.ContainsAlpha) ||
                24 == image.DIB.BitDepth)
            {
                // 24-bit data and 32-bit data with alpha (already cut to 24 bits) get one filter
                // whose parameters are width, height and 3; the same dictionary serves as both
                // decode and encode parameters.
                ImGearPDFBasDict decodeDict = new ImGearPDFBasDict(document, false, 3 );
                decodeDict.PutInt( new ImGearPDFAtom(ResourceStrings.Bk()), false, image.DIB.Width );
                decodeDict.PutInt( new ImGearPDFAtom(ResourceStrings.BL()), false, image.DIB.Height );
                decodeDict.PutInt( new ImGearPDFAtom(ResourceStrings.Bl()), false, 3 );
                ImGearPDEFilterSpec pdfFilter = new ImGearPDEFilterSpec();
                pdfFilter.Name = new ImGearPDFAtom(ResourceStrings.BM());
                pdfFilter.DecodeParams = decodeDict;
                pdfFilter.EncodeParams = decodeDict;
                filters.AddSpec(pdfFilter);
            }
            else if( 8 == image.DIB.BitDepth )
            {
                ImGearPDEFilterSpec pdfFilter = new ImGearPDEFilterSpec();
                pdfFilter.Name = new ImGearPDFAtom(ResourceStrings.Bm());
                filters.AddSpec(pdfFilter);
            }
            else if( 4 == image.DIB.BitDepth )
            {
                ImGearPDEFilterSpec pdfFilter = new ImGearPDEFilterSpec();
                // 4-bit images use the same filter name that CreateImageObject gives the soft
                // mask.
                pdfFilter.Name = new ImGearPDFAtom(ResourceStrings.BN());
                filters.AddSpec(pdfFilter);
            }
            else if( 1 == image.DIB.BitDepth )
            {
                // 1-bit images get a filter whose parameters are -1 and the image width, again
                // shared by decode and encode.
                ImGearPDFBasDict decodeDict = new ImGearPDFBasDict(document, false, 2);
                decodeDict.PutInt( new ImGearPDFAtom(ResourceStrings.Bn()), false, -1 );
                decodeDict.PutInt( new ImGearPDFAtom(ResourceStrings.Bk()), false, image.DIB.Width );
            
                ImGearPDEFilterSpec pdfFilter = new ImGearPDEFilterSpec();
                pdfFilter.Name = new ImGearPDFAtom(ResourceStrings.BO());
                pdfFilter.DecodeParams = decodeDict;
                pdfFilter.EncodeParams = decodeDict;
            
                filters.AddSpec(pdfFilter);
            }
            return filters;
        }
        /// <summary>Adding an image onto a page.</summary>
        /// <param name="page">An target page.</param>
        /// <param name="image">An image to add.</param>
        /// <param name="opacity">Constant image opacity. 1 means image is completely opaque, 0 means image is completely transparent.</param>
        /// <param name="areaOnPage">The output area (in PDF user units) on the page to place the image.</param>
        internal static ImGearPDEImage CreateImageObject(ImGearPDFPage page, ImageGear.Core.ImGearPage image, double opacity, ImageGear.Core.ImGearDoubleRectangle areaOnPage)
        {
            // Builds the image in a fixed order: split pixels, color space, attributes, matrix,
            // filters, the image object itself, and the optional soft mask.
            ImGearPDEImage pdeImage = null;
            try
            {
                //------------------
                byte[] image_data = null;
                byte[] image_mask = null;
                // SplitImageData runs first because whether image_mask is null decides below if a
                // soft mask is built.
                ImGearPDFPage.SplitImageData( image, opacity, out image_data, out image_mask );
                //-------------------
                using( ImGearPDEColorSpace imageColorSpace = ImGearPDFPage.CreateColorSpace( image ) )
                {
                    //-------------------
                    ImGearPDEImageAttrs imageAttrs = ImGearPDFPage.CreateImageAttrs( image );
                    //-------------------
                    ImGearPDFFixedMatrix imageMatrix = ImGearPDFPage.CreateImageMatrix( page, image, true, areaOnPage );
                    //------------------
                    ImGearPDEFilterArray imageFilters = ImGearPDFPage.CreateFilterArray( (ImGearPDFDocument)page.Document, image );
                    //------------------

                    pdeImage = new ImGearPDEImage(  imageAttrs, 
                                                    imageMatrix,
                                                    ImGearPDEImageDataFlags.DECODED,
                                                    imageColorSpace,
                                                    null,
                                                    imageFilters,
                                                    null,
                                                    image_data);

                    if( null != image_mask )
                    {
                        // The mask is one 8-bit channel in the color space named by
                        // ResourceStrings.Bo(), with the same size and matrix as the image, so
                        // each mask byte lines up with one pixel.
                        using( ImGearPDEColorSpace maskColorSpace = new ImGearPDEColorSpace( new ImGearPDFAtom(ResourceStrings.Bo()) ) )
                        {
                            ImGearPDEFilterSpec flateSpec = new ImGearPDEFilterSpec();
                            flateSpec.Name = new ImGearPDFAtom(ResourceStrings.BN());
                            ImGearPDEFilterArray maskFilters = new ImGearPDEFilterArray();
                            maskFilters.AddSpec(flateSpec);
                            ImGearPDEImageAttrs maskAtters = new ImGearPDEImageAttrs();
                            maskAtters.Width = imageAttrs.Width;
                            maskAtters.Height = imageAttrs.Height;
                            maskAtters.BitsPerComponent = 8;
                            maskAtters.Flags = ImGearPDEImageAttrFlags.EXTERNAL;

                            //-------------------
                            using( ImGearPDEImage pdeImageAlpha = new ImGearPDEImage(   maskAtters,
                                                                                        imageMatrix,
                                                                                        ImGearPDEImageDataFlags.DECODED,
                                                                                        maskColorSpace,
                                                                                        null,
                                                                                        maskFilters,
                                                                                        null,
                                                                                        image_mask))
                            {
                                // The mask object is disposed when this using block ends, right
                                // after SetSoftMask.
                                pdeImage.SetSoftMask(pdeImageAlpha);
                            }
                        }
                    }
                    // The color space is disposed by its using block as this return leaves it; the
                    // image object itself goes to the caller, who disposes it.
                    return pdeImage;
                }
            }
            catch
            {
                // On any failure the image built so far is disposed before the exception is
                // rethrown, so nothing is returned.
                if (pdeImage != null)
                {
                    pdeImage.Dispose();
                }
                throw;
            }
        }
        }

	#endregion
}
