/*
 * Turns annotation mark objects (ellipse, line, polyline, polygon, text, rich text, rectangle and
 * image marks) into PDF annotations and fills in their appearance dictionaries. The UBB to ZBB
 * group creates a bare annotation: each casts the mark's item to its kind, maps its bounds through
 * RCB with the given orientation, and asks NCB for an annotation of a subtype taken from an AVC.B
 * atom. ACB takes an annotation and its mark, picks a per-kind builder from the mark's element
 * kind, and then syncs two annotation flag bits with the properties LCB reports. Each builder
 * compares the mark's InternalData property object and the page's InternalData with this object to
 * decide between a full rebuild and an update. In an update it rewrites only the appearance
 * entries whose change flags are set, and it regenerates the content stream only while MB is
 * false. The shared members S, Z, RAB and OAB supply the handles, page rectangle and settings
 * these steps read.
 */
using System;
using System.Collections;
using System.IO;
using ImageGear.ART.XML;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Formats.Vector;
using ImageGear.Processing;
using ImageGear.Vector;

namespace A
{

internal partial class QPC : ImGearPDFObject
    {
        #region Mark objects operations

        /// <summary>
        /// Builds an ellipse annotation. The cast throws InvalidCastException when the item is not
        /// an ellipse. rectInternal hands the oriented rectangle back to the caller, and the same
        /// rectangle is the one given to NCB.
        /// </summary>
        public ImGearPDFAnnotation UBB(ImGearARTMarkObjectXML obj, int nOrientation, out ImGearPDFFixedRect rectInternal)
        {
            ImGearARTEllipseXML pEllipse = (ImGearARTEllipseXML)obj.Item;
            rectInternal = RCB(pEllipse.Bounds.X, pEllipse.Bounds.Y, pEllipse.Bounds.Width, pEllipse.Bounds.Height, nOrientation);
            IntPtr pAnnotation = NCB(S, new ImGearPDFAtom(AVC.B(2571)).S, rectInternal);
            ER(false);
            return new ImGearPDFAnnotation(pAnnotation);
        }

        /// <summary>
        /// Same steps as the ellipse case but for a line mark, with its own subtype atom. The
        /// line's bounding box, not its end points, gives the annotation rectangle.
        /// </summary>
        public ImGearPDFAnnotation VBB(ImGearARTMarkObjectXML obj, int nOrientation, out ImGearPDFFixedRect rectInternal)
        {
            ImGearARTLineXML pLine = (ImGearARTLineXML)obj.Item;
            rectInternal = RCB(pLine.Bounds.X, pLine.Bounds.Y, pLine.Bounds.Width, pLine.Bounds.Height, nOrientation);
            IntPtr pAnnotation = NCB(S, new ImGearPDFAtom(AVC.B(2584)).S, rectInternal);
            ER(false);
            return new ImGearPDFAnnotation(pAnnotation);
        }

        /// <summary>
        /// Polyline variant. Only the bounding box of the points is used here; the points
        /// themselves are written later by FCB.
        /// </summary>
        public ImGearPDFAnnotation WBB(ImGearARTMarkObjectXML obj, int nOrientation, out ImGearPDFFixedRect rectInternal)
        {
            ImGearARTPolylineXML pPolyline = (ImGearARTPolylineXML)obj.Item;
            rectInternal = RCB(pPolyline.Bounds.X, pPolyline.Bounds.Y, pPolyline.Bounds.Width, pPolyline.Bounds.Height, nOrientation);
            IntPtr pAnnotation = NCB(S, new ImGearPDFAtom(AVC.B(2593)).S, rectInternal);
            ER(false);
            return new ImGearPDFAnnotation(pAnnotation);
        }

        /// <summary>
        /// Polygon variant. It uses the same atom id that GCB later writes as the polygon's marker
        /// operator.
        /// </summary>
        public ImGearPDFAnnotation XBB(ImGearARTMarkObjectXML obj, int nOrientation, out ImGearPDFFixedRect rectInternal)
        {
            ImGearARTPolygonXML pPolygon = (ImGearARTPolygonXML)obj.Item;
            rectInternal = RCB(pPolygon.Bounds.X, pPolygon.Bounds.Y, pPolygon.Bounds.Width, pPolygon.Bounds.Height, nOrientation);
            IntPtr pAnnotation = NCB(S, new ImGearPDFAtom(AVC.B(2610)).S, rectInternal);
            ER(false);
            return new ImGearPDFAnnotation(pAnnotation);
        }

        /// <summary>
        /// Text variant. The rectangle comes from the text box bounds, so any callout outside the
        /// box is not covered by it.
        /// </summary>
        public ImGearPDFAnnotation YBB(ImGearARTMarkObjectXML obj, int nOrientation, out ImGearPDFFixedRect rectInternal)
        {
            ImGearARTTextXML pText = (ImGearARTTextXML)obj.Item;
            rectInternal = RCB(pText.Bounds.X, pText.Bounds.Y, pText.Bounds.Width, pText.Bounds.Height, nOrientation);
            IntPtr pAnnotation = NCB(S, new ImGearPDFAtom(AVC.B(2625)).S, rectInternal);
            ER(false);
            return new ImGearPDFAnnotation(pAnnotation);
        }

        /// <summary>
        /// Rich text marks are created with the same atom id as plain text marks, so both end up
        /// with the same annotation subtype.
        /// </summary>
        public ImGearPDFAnnotation ZBB(ImGearARTMarkObjectXML obj, int nOrientation, out ImGearPDFFixedRect rectInternal)
        {
            ImGearARTRichTextXML pRichText = (ImGearARTRichTextXML)obj.Item;
            rectInternal = RCB(pRichText.Bounds.X, pRichText.Bounds.Y, pRichText.Bounds.Width, pRichText.Bounds.Height, nOrientation);
            IntPtr pAnnotation = NCB(S, new ImGearPDFAtom(AVC.B(2625)).S, rectInternal);
            ER(false);
            return new ImGearPDFAnnotation(pAnnotation);
        }

        /// <summary>
        /// Dispatches on the mark kind and ignores each builder's bool result. Every case except
        /// Image first maps the mark bounds through RCB with the page orientation and passes that
        /// rectangle on; Image passes pCustomData instead. A kind not listed leaves visible false
        /// and calls no builder, but the flag sync below still runs.
        /// </summary>
        public void ACB(ImGearPDFAnnotation pAnnotation, ImGearARTMarkObjectXML mobj, ImGearARTPageXML pg, object pCustomData)
        {
            ImGearPDFFixedRect createRect = null;
            bool visible = false;
            // visible is read from each kind's Mark.Visible so that the flag sync below can
            // compare it with the stored properties.
            switch (mobj.ItemElementName)
            {
                case ItemChoiceType.Image:
                    visible = ((ImGearARTImageXML)mobj.Item).Mark.Visible;
                    BCB(pAnnotation, mobj, pg, pCustomData);
                    break;
                case ItemChoiceType.Rectangle:
                    ImGearARTRectangleXML pRect = (ImGearARTRectangleXML)mobj.Item;
                    visible = pRect.Mark.Visible;
                    createRect = RCB(pRect.Bounds.X, pRect.Bounds.Y, pRect.Bounds.Width, pRect.Bounds.Height, pg.Orientation);
                    CCB(pAnnotation, mobj, pg, createRect);
                    break;
                case ItemChoiceType.Ellipse:
                    ImGearARTEllipseXML pEllipse = (ImGearARTEllipseXML)mobj.Item;
                    visible = pEllipse.Mark.Visible;
                    createRect = RCB(pEllipse.Bounds.X, pEllipse.Bounds.Y, pEllipse.Bounds.Width, pEllipse.Bounds.Height, pg.Orientation);
                    // succ, b and fpbt in these cases only receive the builder result; nothing
                    // later reads them.
                    bool succ = DCB(pAnnotation, mobj, pg, createRect);
                    break;
                case ItemChoiceType.Line:
                    ImGearARTLineXML pLine = (ImGearARTLineXML)mobj.Item;
                    visible = pLine.Mark.Visible;
                    createRect = RCB(pLine.Bounds.X, pLine.Bounds.Y, pLine.Bounds.Width, pLine.Bounds.Height, pg.Orientation);
                    bool b = ECB(pAnnotation, mobj, pg, createRect);
                    break;
                case ItemChoiceType.Polyline:
                    ImGearARTPolylineXML pPolyline = (ImGearARTPolylineXML)mobj.Item;
                    visible = pPolyline.Mark.Visible;
                    createRect = RCB(pPolyline.Bounds.X, pPolyline.Bounds.Y, pPolyline.Bounds.Width, pPolyline.Bounds.Height, pg.Orientation);
                    FCB(pAnnotation, mobj, pg, createRect);
                    break;
                case ItemChoiceType.Text:
                    ImGearARTTextXML pText = (ImGearARTTextXML)mobj.Item;
                    visible = pText.Mark.Visible;
                    createRect = RCB(pText.Bounds.X, pText.Bounds.Y, pText.Bounds.Width, pText.Bounds.Height, pg.Orientation);
                    HCB(pAnnotation, mobj, pg, createRect);
                    break;
                case ItemChoiceType.Polygon:
                    ImGearARTPolygonXML pPolygon = (ImGearARTPolygonXML)mobj.Item;
                    visible = pPolygon.Mark.Visible;
                    createRect = RCB(pPolygon.Bounds.X, pPolygon.Bounds.Y, pPolygon.Bounds.Width, pPolygon.Bounds.Height, pg.Orientation);
                    bool fpbt = GCB(pAnnotation, mobj, pg, createRect);
                    break;
                case ItemChoiceType.RichText:
                    ImGearARTRichTextXML pRichText = (ImGearARTRichTextXML)mobj.Item;
                    visible = pRichText.Mark.Visible;
                    createRect = RCB(pRichText.Bounds.X, pRichText.Bounds.Y, pRichText.Bounds.Width, pRichText.Bounds.Height, pg.Orientation);
                    ICB(pAnnotation, mobj, pg, createRect);
                    break;
            }
            // The flag sync depends only on LCB's result. When LCB returns null the annotation
            // flags are left as they are.
            GPC props = LCB(mobj);
            if (props != null)
            {
                // The flags are rewritten only when visible equals (!C || !B). With C and B both
                // true, the right side is false, so only a hidden mark is updated. With either one
                // false, the right side is true, so only a visible mark is updated.
                if (visible == (!props.C || !props.B))
                {
                    VQC flag = pAnnotation.MHB;
                    // Both bits are cleared first so that a property that is now false removes a
                    // bit set earlier. For example, with C true and B false the result has VQC.B
                    // set and VQC.A cleared.
                    flag &= ~(VQC.B | VQC.A);
                    flag |= (props.C ? VQC.B : 0) |
                        (props.B ? VQC.A : 0);
                    pAnnotation.MHB = flag;
                }
            }
        }

        /// <summary>
        /// Image builder. It reloads the image bytes, and only when the first page decodes as a
        /// vector page does it write graphics state, marker, data, BBox, matrix and a rasterized
        /// resource into the appearance dictionary. It returns false when the appearance is missing
        /// or not a dictionary, when no page loads, or when the page is not vector or has no vector
        /// data.
        /// </summary>
        public bool BCB(ImGearPDFAnnotation pAnnotation, ImGearARTMarkObjectXML mobj, ImGearARTPageXML pg, object pCustomData)
        {
            bool succ = false;
            ImGearARTImageXML image = (ImGearARTImageXML)mobj.Item;
            HPC prop = image.Mark.InternalData as HPC;
            // A rebuild is forced when the mark has no HPC properties or the page's InternalData
            // is not this object. Otherwise it happens only when LB is true; when nothing needs
            // rebuilding the method returns true untouched.
            if (prop == null || pg.InternalData != this || prop.LB == true)
            {
                ImGearPDFBasObj oappearance = pAnnotation.SHB();
                if (oappearance != null)
                {
                    // The appearance object is disposed when this block ends, whether or not
                    // anything was written into it.
                    using (oappearance)
                    {
                        if (oappearance is ImGearPDFBasDict)
                        {
                            ImGearPDFBasDict dappearance = (ImGearPDFBasDict)oappearance;
                            byte[] data = null;
                            ImGearPage page = null;
                            // The sources are tried in order: inline Data, then PagedData, then
                            // FileName. Only the first non-null one is used, and page index 0 is
                            // decoded from it.
                            if (image.Data != null)
                            {
                                using (MemoryStream stream = new MemoryStream(image.Data))
                                {
                                    page = ImGearFileFormats.D(stream, 0);
                                }
                                // The raw bytes are kept as well as the decoded page, because SDB
                                // receives them later alongside the vector data.
                                data = image.Data;
                            }
                            else if (image.PagedData != null)
                            {
                                using (MemoryStream stream = new MemoryStream())
                                {
                                    // The parts are concatenated in array order. Position is reset
                                    // so that D reads from the start, while ToArray returns the
                                    // whole buffer regardless of position.
                                    for (int i = 0; i < image.PagedData.DataPart.Length; ++i)
                                        stream.Write(image.PagedData.DataPart[i], 0, image.PagedData.DataPart[i].Length);
                                    stream.Position = 0;
                                    page = ImGearFileFormats.D(stream, 0);
                                    data = stream.ToArray();
                                }
                            }
                            else if (image.FileName != null)
                            {
                                try
                                {
                                    using (FileStream fs = new FileStream(image.FileName, FileMode.Open, FileAccess.Read))
                                    {
                                        // checked makes files longer than int.MaxValue bytes throw
                                        // OverflowException, which the catch below turns into a
                                        // warning.
                                        int len = checked((int)fs.Length);
                                        data = new byte[len];
                                        fs.Read(data, 0, len);
                                    }
                                    using (Stream stream = new MemoryStream(data))
                                    {
                                        page = ImGearFileFormats.D(stream, 0);
                                    }
                                }
                                catch (Exception)
                                {
                                    // Any read or decode failure becomes a warning carrying the
                                    // file name, not an exception. With page set to null, succ
                                    // stays false.
                                    ImGearWarning.D(ImGearErrorCodes.ERR_READFILE,
                                        string.Format(AVC.B(2662), image.FileName));
                                    page = null;
                                }
                            }
                            // A null page or a raster page skips all the writing, so the method
                            // returns false.
                            if (page is ImGearVectPage)
                            {
                                ImGearVectPage vpage = (ImGearVectPage)page;
                                ImGearVectorData vectorData = vpage.VectorData;
                                if (vectorData != null)
                                {
                                    // Switching the graphics type to vector and setting VQC.C on
                                    // the annotation both happen before anything else is written
                                    // into the appearance.
                                    vectorData.GraphicsType = ImGearVectGraphics.Vector;
                                    pAnnotation.MHB |= VQC.C;
                                    // Set background color
                                    ImGearVectorColor bgColor = default(ImGearVectorColor);
                                    // A background color is set only when the custom data is an
                                    // int[,]. PCB looks it up with the mark's ID; with any other
                                    // custom data the view background is left as it is.
                                    if (pCustomData is int[,])
                                    {
                                        bgColor = PCB((int[,])pCustomData, mobj.ID);
                                        vectorData.GetView(vectorData.ActiveViewIndex).SetBkGnd(bgColor);
                                    }

                                    #region Add attach GraphicsStates to Appearance Stream

                                    // Visibility graphics states are attached unconditionally
                                    // here, unlike the shape builders, which check a change flag
                                    // first.
                                    TCB(image.Mark, pAnnotation);

                                    #region Add basic EGraphicsState operator to Appearance Stream.
                                    UCB(dappearance, AVC.B(2723));
                                    #endregion

                                    // SDB gets both the original bytes and the vector data, so
                                    // data must already be filled. It stays null only when the
                                    // page came from none of the sources, and that case never
                                    // reaches this line.
                                    SDB(dappearance, data, vectorData);

                                    #region Set BBox.
                                    this.TDB(dappearance);
                                    #endregion

                                    #region Add Matrix.

                                    UDB(dappearance, vectorData);

                                    #endregion

                                    #region Add Resources

                                    // ratio is the PDF filter's named parameter, which must box an
                                    // int or the cast throws, divided by ImGearPDF.R. With a
                                    // parameter of 200 and an R of 100 the ratio is 2, so a
                                    // 400x300 vector page is rasterized at 800x600.
                                    float ratio = (float)(int)ImGearFileFormats.Filters.Get(ImGearFormats.PDF).Parameters.GetByName(AVC.B(2734)).Value / (float)ImGearPDF.R;
                                    int origWidth = page.DIB.Width;
                                    int origHeight = page.DIB.Height;
                                    int rasterWidth = (int)(origWidth * ratio);
                                    int rasterHeight = (int)(origHeight * ratio);
                                    // The size is clamped to 1 pixel, because a small page times a
                                    // ratio below 1 truncates to 0. For example, 1 x 0.5 gives 0.
                                    if (rasterWidth < 1)
                                        rasterWidth = 1;
                                    if (rasterHeight < 1)
                                        rasterHeight = 1;
                                    ImGearInterpolationOptions opts = ImGearInterpolationOptions.GetDefault(ImGearInterpolations.DEFAULT);
                                    // before rasterization need to rsize the vector image according with annotation size and dpi of PDF target image 
                                    ImGearProcessing.Resize(vpage, rasterWidth, rasterHeight, opts);
                                    ImGearPage rasterPage = vpage.Rasterize();
                                    // The vector page is resized back after rasterizing so that
                                    // its own dimensions stay as loaded. rasterPage keeps the
                                    // scaled size.
                                    ImGearProcessing.Resize(vpage, origWidth, origHeight, opts);
                                    ImGearPDFFixedRect rectAnnot = new ImGearPDFFixedRect();
                                    // X maps straight to fixed units, but Y is flipped against the
                                    // page height RAB.Top - RAB.Bottom. With a height H, bounds Y
                                    // 100 and height 50, Top is H - fixed(100) and Bottom is H -
                                    // fixed(150).
                                    rectAnnot.Left = ImGearPDF.IntToFixed(image.Bounds.X);
                                    rectAnnot.Top = RAB.Top - RAB.Bottom - ImGearPDF.IntToFixed(image.Bounds.Y);
                                    rectAnnot.Right = ImGearPDF.IntToFixed(image.Bounds.X + image.Bounds.Width);
                                    rectAnnot.Bottom = RAB.Top - RAB.Bottom -
                                        ImGearPDF.IntToFixed(image.Bounds.Y + image.Bounds.Height);

                                    // The operator stream is empty because the drawable content
                                    // here is the raster page that VCB receives as a resource.
                                    byte[] opStream = new byte[0];
                                    ImGearPDFBasDict dictResouces = new ImGearPDFBasDict(Z, false, 1u);
                                    VCB(dappearance, rectAnnot,
                                        opStream, dictResouces, rasterPage);
                                    // The resources dictionary is only needed during VCB and is
                                    // disposed straight after.
                                    dictResouces.Dispose();
                                    #endregion

                                    #endregion

                                    succ = true;
                                }
                            }
                        }
                    }
                }
            }
            else succ = true;
            return succ;
        }

        /// <summary>
        /// Rectangle builder, and the pattern for the other shape builders. Each dictionary entry
        /// is rewritten only when its change flag is set or the properties are new, and the marker
        /// operator is written on every rebuild. The result is false only when the annotation has
        /// no appearance dictionary.
        /// </summary>
        public bool CCB(ImGearPDFAnnotation pAnnotation, ImGearARTMarkObjectXML mobj, ImGearARTPageXML pg, ImGearPDFFixedRect rect)
        {
            bool succ = false;
            ImGearARTRectangleXML rect1 = (ImGearARTRectangleXML)mobj.Item;
            IPC prop = rect1.Mark.InternalData as IPC;
            // The properties count as new when the mark carries no IPC object, or when the page's
            // InternalData is not this object. In that case every change flag check below is
            // bypassed.
            bool bNewProperties = prop == null || pg.InternalData != this;
            // When the properties are not new and LB is false, nothing is touched and true is
            // returned.
            if (bNewProperties || prop.LB == true)
            {
                ImGearPDFBasObj oappearance = pAnnotation.SHB();
                if (oappearance != null)
                {
                    using (oappearance)
                    {
                        if (oappearance is ImGearPDFBasDict)
                        {
                            ImGearPDFBasDict dappearance = (ImGearPDFBasDict)oappearance;

                            if (bNewProperties || prop.IsVisibilityChanged)
                            {
                                // TCB attaches the mark's visibility graphics state to the
                                // annotation, so it runs on visibility changes only, not on
                                // geometry or color changes.
                                TCB(rect1.Mark, pAnnotation);
                            }

                            #region Add MarkInstanceOperator
                            // The marker operator is written on every rebuild, whichever flags
                            // changed.
                            UCB(dappearance, AVC.B(2759));
                            #endregion

                            #region Add rect coords MarkInstanceOperator.
                            if (bNewProperties || prop.IsPositionChanged || prop.IsSizeChanged)
                            {
                                // The rectangle written here is the oriented one computed by ACB,
                                // so a position or a size change both lead to this step.
                                VEB(dappearance, rect);
                            }
                            #endregion

                            #region Add Opacity MarkInstanceOperator.
                            if (bNewProperties || prop.IsOpacityChanged)
                            {
                                LDB(dappearance, rect1.Opacity);
                            }
                            #endregion

                            #region Modify default EGraphicsState operator.
                            if (bNewProperties || prop.IsBorderChanged)
                            {
                                PEB(dappearance, rect1.Border);
                            }
                            #endregion

                            #region Modify default nonStrokingColorSpace operator.
                            if (bNewProperties || prop.IsFillColorChanged)
                            {
                                IEB(dappearance, rect1.FillColor);
                            }
                            #endregion

                            // When MB is true, only the dictionary entries above are refreshed and
                            // the existing content stream is kept. When it is false, the full
                            // operator string is rebuilt.
                            if (bNewProperties || prop.MB == false)
                            {
                                #region Modify Appearance (change set params and call path apply).
                                /// Modify Appearance (change set params and call path apply).
                                string ops = string.Empty;
                                // XCB may add opacity resources into dic, which VCB then stores
                                // with the stream, so dic must live until VCB returns.
                                ImGearPDFBasDict dic = new ImGearPDFBasDict(Z, false, 1u);
                                XCB(ref ops, rect1.Opacity, dic);
                                YCB(ref ops, rect1.FillColor);
                                ZCB(ref ops, rect1.Border);
                                // The operators are built in a fixed order: opacity, fill color,
                                // border, then the path. A missing border gives width 0, and the
                                // fill flag tells ADB whether a fill color exists.
                                ADB(ref ops, (rect1.Border == null) ? 0 : rect1.Border.Width, rect,
                                    rect1.FillColor != null);
                                // Encoding.ASCII replaces any non-ASCII character in the operators
                                // with '?', so the helpers must emit ASCII text.
                                byte[] opStream = System.Text.Encoding.ASCII.GetBytes(ops);
                                VCB(dappearance, rect, opStream, dic, null);
                                dic.Dispose();
                                #endregion
                            }

                            succ = true;
                        }
                    }
                }
            }
            else succ = true;
            return succ;
        }

        /// <summary>
        /// Ellipse builder. It follows the rectangle steps with JPC properties and its own marker
        /// atom, and BDB lays out the path from the same oriented rectangle.
        /// </summary>
        public bool DCB(ImGearPDFAnnotation pAnnotation, ImGearARTMarkObjectXML mobj, ImGearARTPageXML pg, ImGearPDFFixedRect rect)
        {
            bool succ = false;
            ImGearARTEllipseXML ellipse = (ImGearARTEllipseXML)mobj.Item;
            JPC prop = ellipse.Mark.InternalData as JPC;
            bool bNewProperties = prop == null || pg.InternalData != this;
            // The properties are new when the mark carries no JPC object or the page's
            // InternalData is not this object. Otherwise LB must be true for any work to happen.
            if (bNewProperties || prop.LB == true)
            {
                ImGearPDFBasObj oappearance = pAnnotation.SHB();
                if (oappearance != null)
                {
                    using (oappearance)
                    {
                        if (oappearance is ImGearPDFBasDict)
                        {
                            ImGearPDFBasDict dappearance = (ImGearPDFBasDict)oappearance;
                            if (bNewProperties || prop.IsVisibilityChanged)
                            {
                                TCB(ellipse.Mark, pAnnotation);
                            }

                            #region Add MarkInstanceOperator
                            UCB(dappearance, AVC.B(2778));
                            #endregion

                            #region Add rect coords MarkInstanceOperator.
                            if (bNewProperties || prop.IsPositionChanged || prop.IsSizeChanged)
                            {
                                VEB(dappearance, rect);
                            }
                            #endregion

                            #region Add Opacity MarkInstanceOperator.
                            if (bNewProperties || prop.IsOpacityChanged)
                            {
                                LDB(dappearance, ellipse.Opacity);
                            }
                            #endregion

                            #region Modify default EGraphicsState operator.
                            if (bNewProperties || prop.IsBorderChanged)
                            {
                                PEB(dappearance, ellipse.Border);
                            }
                            #endregion

                            #region Modify default nonStrokingColorSpace operator.
                            if (bNewProperties || prop.IsFillColorChanged)
                            {
                                IEB(dappearance, ellipse.FillColor);
                            }
                            #endregion

                            if (bNewProperties || prop.MB == false)
                            {
                                #region Modify Appearance (change set params and call path apply).

                                string ops = string.Empty;
                                ImGearPDFBasDict dic = new ImGearPDFBasDict(Z, false, 1u);
                                XCB(ref ops, ellipse.Opacity, dic);
                                YCB(ref ops, ellipse.FillColor);
                                ZCB(ref ops, ellipse.Border);
                                // BDB draws the ellipse inside rect, with width 0 when there is no
                                // border and a fill only when FillColor is non-null.
                                BDB(ref ops, (ellipse.Border == null) ? 0 : ellipse.Border.Width, rect,
                                    ellipse.FillColor != null);
                                byte[] opStream =System.Text.Encoding.ASCII.GetBytes(ops);
                                VCB(dappearance, rect, opStream, dic, null);
                                dic.Dispose();

                                #endregion
                            }

                            succ = true;
                        }
                    }
                }
            }
            else succ = true;
            return succ;
        }

        /// <summary>
        /// Line builder. Geometry is driven by IsPointChanged rather than by position or size, the
        /// stroke comes from pLine.Line, and head settings go through GFB. The content stream is
        /// laid out in pAnnotation.Rect rather than in the rect argument.
        /// </summary>
        public bool ECB(ImGearPDFAnnotation pAnnotation, ImGearARTMarkObjectXML mobj, ImGearARTPageXML pg, ImGearPDFFixedRect rect)
        {
            bool succ = false;
            ImGearARTLineXML pLine = (ImGearARTLineXML)mobj.Item;
            KPC prop = pLine.Mark.InternalData as KPC;
            // The properties are new when the mark carries no KPC object or the page's
            // InternalData is not this object; without them only LB triggers a rebuild.
            bool bNewProperties = prop == null || pg.InternalData != this;
            if (bNewProperties || prop.LB == true)
            {
                ImGearPDFBasObj oappearance = pAnnotation.SHB();
                if (oappearance != null)
                {
                    using (oappearance)
                    {
                        if (oappearance is ImGearPDFBasDict)
                        {
                            ImGearPDFBasDict dappearance = (ImGearPDFBasDict)oappearance;

                            if (bNewProperties || prop.IsVisibilityChanged)
                            {
                                TCB(pLine.Mark, pAnnotation);
                            }

                            #region Add MarkInstanceOperator
                            UCB(dappearance, AVC.B(2584));
                            #endregion

                            #region Add rect coords MarkInstanceOperator.
                            if (bNewProperties || prop.IsPointChanged)
                            {
                                VEB(dappearance, rect);
                                // BFB stores the line's own points with the page orientation next
                                // to the bounding rectangle, and both are rewritten together on
                                // any point change.
                                BFB(dappearance, pLine.Points, pg.Orientation);
                            }
                            #endregion

                            #region Add Opacity MarkInstanceOperator.
                            if (bNewProperties || prop.IsOpacityChanged)
                            {
                                LDB(dappearance, pLine.Opacity);
                            }
                            #endregion

                            #region Modify default EGraphicsState operator.
                            // Style, width and color are separate flags, but each one rewrites the
                            // whole stroke state from pLine.Line.
                            if (bNewProperties || prop.IsStyleChanged || prop.IsWidthChanged || prop.IsColorChanged)
                            {
                                PEB(dappearance, pLine.Line);
                            }
                            #endregion

                            #region Modify default nonStrokingColorSpace operator.
                            if (bNewProperties || prop.IsHeadFillColorChanged)
                            {
                                // For lines, the fill color entry follows the head fill color
                                // flag, since only the heads are filled.
                                IEB(dappearance, pLine.FillColor);
                            }
                            #endregion

                            #region Add path with line operators apply path operator StrokePath.
                            // Every start and end head attribute, and the cap style, feed one GFB
                            // call that writes both heads.
                            if (bNewProperties || prop.IsStartAngleHeadChanged || prop.IsStartHeadLengthChanged ||
                                prop.IsStartHeadTypeChanged || prop.IsCapStyleChanged ||
                                prop.IsEndHeadAngleChanged || prop.IsEndHeadLengthChanged ||
                                prop.IsEndHeadTypeChanged)
                            {
                                GFB(dappearance, pLine.StartHead, pLine.EndHead);
                            }
                            #endregion

                            if (bNewProperties || prop.MB == false)
                            {
                                #region Modify Appearance (change set params and call path apply).

                                string ops = string.Empty;
                                ImGearPDFBasDict dic = new ImGearPDFBasDict(Z, false, 1u);
                                XCB(ref ops, pLine.Opacity, dic);
                                YCB(ref ops, pLine.FillColor);
                                ZCB(ref ops, pLine.Line);
                                // A missing stroke defaults to width 1 here, unlike the border
                                // shapes, which default to 0, so a line without style still draws.
                                CDB(ref ops, pLine.Points, (pLine.Line == null) ? 1 : pLine.Line.Width,
                                    pAnnotation.Rect, pLine.StartHead, pLine.EndHead);
                                byte[] opStream = System.Text.Encoding.ASCII.GetBytes(ops);
                                // The same annotation rectangle passed to CDB is used as the
                                // stream's frame, so the point coordinates and the frame agree.
                                VCB(dappearance, pAnnotation.Rect, opStream, dic, null);
                                dic.Dispose();

                                #endregion
                            }

                            succ = true;
                        }
                    }
                }
            }
            else succ = true;
            return succ;
        }

        /// <summary>
        /// Polyline builder. It differs from the line builder in using CFB for the points and in
        /// writing the fill color before the stroke state. The path comes from the same CDB call
        /// used for lines.
        /// </summary>
        public bool FCB(ImGearPDFAnnotation pAnnotation, ImGearARTMarkObjectXML mobj, ImGearARTPageXML pg, ImGearPDFFixedRect rect)
        {
            bool succ = false;
            ImGearARTPolylineXML pPolyline = (ImGearARTPolylineXML)mobj.Item;
            LPC prop = pPolyline.Mark.InternalData as LPC;
            // The properties are new when the mark carries no LPC object or the page's
            // InternalData is not this object.
            bool bNewProperties = prop == null || pg.InternalData != this;
            if (bNewProperties || prop.LB == true)
            {
                ImGearPDFBasObj oappearance = pAnnotation.SHB();
                if (oappearance != null)
                {
                    using (oappearance)
                    {
                        if (oappearance is ImGearPDFBasDict)
                        {
                            ImGearPDFBasDict dappearance = (ImGearPDFBasDict)oappearance;

                            if (bNewProperties || prop.IsVisibilityChanged)
                            {
                                TCB(pPolyline.Mark, pAnnotation);
                            }

                            #region Add MarkInstanceOperator
                            UCB(dappearance, AVC.B(2787));
                            #endregion
                            #region Add rect coords MarkInstanceOperator.
                            if (bNewProperties || prop.IsPointChanged)
                            {
                                VEB(dappearance, rect);
                                // CFB stores the full point list with the page orientation,
                                // whereas BFB in the line builder handles a single line.
                                CFB(dappearance, pPolyline.Points, pg.Orientation);
                            }
                            #endregion

                            #region Add Opacity MarkInstanceOperator.
                            if (bNewProperties || prop.IsOpacityChanged)
                            {
                                LDB(dappearance, pPolyline.Opacity);
                            }
                            #endregion

                            #region Modify default nonStrokingColorSpace operator.
                            if (bNewProperties || prop.IsHeadFillColorChanged)
                            {
                                IEB(dappearance, pPolyline.FillColor);
                            }
                            #endregion
                            #region Modify default EGraphicsState operator.
                            if (bNewProperties || prop.IsWidthChanged || prop.IsStyleChanged || prop.IsColorChanged)
                            {
                                PEB(dappearance, pPolyline.Line);
                            }
                            #endregion
                            #region Add path with line operators apply path operator StrokePath.
                            // Unlike the line builder, a cap style change alone does not rewrite
                            // the heads here.
                            if (bNewProperties || prop.IsEndHeadAngleChanged || prop.IsEndHeadLengthChanged ||
                                prop.IsEndHeadTypeChanged || prop.IsStartHeadAngleChanged ||
                                prop.IsStartHeadLengthChanged || prop.IsStartHeadTypeChanged)
                            {
                                GFB(dappearance, pPolyline.StartHead, pPolyline.EndHead);
                            }
                            #endregion

                            if (bNewProperties || prop.MB == false)
                            {
                                #region Modify Appearance (change set params and call path apply).

                                string ops = string.Empty;
                                ImGearPDFBasDict dic = new ImGearPDFBasDict(Z, false, 1u);
                                XCB(ref ops, pPolyline.Opacity, dic);
                                YCB(ref ops, pPolyline.FillColor);
                                ZCB(ref ops, pPolyline.Line);
                                // The width defaults to 1 when Line is null, and the path is laid
                                // out in the annotation's own rectangle.
                                CDB(ref ops, pPolyline.Points, (pPolyline.Line == null) ? 1 : pPolyline.Line.Width,
                                    pAnnotation.Rect, pPolyline.StartHead, pPolyline.EndHead);
                                byte[] opStream = System.Text.Encoding.ASCII.GetBytes(ops);
                                VCB(dappearance, pAnnotation.Rect, opStream, dic, null);
                                dic.Dispose();

                                #endregion
                            }

                            succ = true;
                        }
                    }
                }
            }
            else succ = true;
            return succ;
        }

                      
        /// <summary>
        /// Polygon builder. Its points go through CFB as in the polyline builder, while its stroke
        /// comes from Border, as in the rectangle builder. GDB closes and optionally fills the
        /// path.
        /// </summary>
        public bool GCB(ImGearPDFAnnotation pAnnotation, ImGearARTMarkObjectXML mobj, ImGearARTPageXML pg, ImGearPDFFixedRect rect)
        {
            bool succ = false;
            ImGearARTPolygonXML pPolygon = (ImGearARTPolygonXML)mobj.Item;
            MPC prop = pPolygon.Mark.InternalData as MPC;
            // The properties are new when the mark carries no MPC object or the page's
            // InternalData is not this object.
            bool bNewProperties = prop == null || pg.InternalData != this;
            if (bNewProperties || prop.LB == true)
            {
                ImGearPDFBasObj oappearance = pAnnotation.SHB();
                if (oappearance != null)
                {
                    using (oappearance)
                    {
                        if (oappearance is ImGearPDFBasDict)
                        {
                            ImGearPDFBasDict dappearance = (ImGearPDFBasDict)oappearance;
                            if (bNewProperties || prop.IsVisibilityChanged)
                            {
                                TCB(pPolygon.Mark, pAnnotation);
                            }
                            #region Add MarkInstanceOperator
                            UCB(dappearance, AVC.B(2610));
                            #endregion

                            #region Add rect coords MarkInstanceOperator.
                            if (bNewProperties || prop.IsPointChanged)
                            {
                                VEB(dappearance, rect);
                                CFB(dappearance, pPolygon.Points, pg.Orientation);
                            }
                            #endregion

                            #region Add Opacity MarkInstanceOperator.
                            if (bNewProperties || prop.IsOpacityChanged)
                            {
                                LDB(dappearance, pPolygon.Opacity);
                            }
                            #endregion
                            #region Modify default EGraphicsState operator.
                            // A point change also rewrites the border state, on top of border
                            // changes.
                            if (bNewProperties || prop.IsBorderChanged || prop.IsPointChanged)
                            {
                                PEB(dappearance, pPolygon.Border);
                            }
                            #endregion
                            #region Modify default nonStrokingColorSpace operator.
                            if (bNewProperties || prop.IsFillColorChanged)
                            {
                                IEB(dappearance, pPolygon.FillColor);
                            }
                            #endregion
                            
                            if (bNewProperties || prop.MB == false)
                            {
                                #region Modify Appearance (change set params and call path apply).

                                string ops = string.Empty;
                                ImGearPDFBasDict dic = new ImGearPDFBasDict(Z, false, 1u);
                                XCB(ref ops, pPolygon.Opacity, dic);
                                YCB(ref ops, pPolygon.FillColor);
                                ZCB(ref ops, pPolygon.Border);
                                // The border width defaults to 0 and the fill flag follows
                                // FillColor. The points are laid out in pAnnotation.Rect, not in
                                // the rect argument.
                                this.GDB(ref ops, pPolygon.Points, (pPolygon.Border == null) ? 0 : pPolygon.Border.Width,
                                    pAnnotation.Rect, pPolygon.FillColor != null);
                                byte[] opStream =System.Text.Encoding.ASCII.GetBytes(ops);
                                VCB(dappearance, pAnnotation.Rect, opStream, dic, null);
                                dic.Dispose();

                                #endregion
                            }

                            succ = true;
                        }
                    }
                }
            }
            else succ = true;
            return succ;
        }

        /// <summary>
        /// Text builder. Besides the shape steps it handles callouts through YEB, orientation, an
        /// optional file-based text source, and the text state. Its content stream stacks the
        /// border box, the leader lines and the text block.
        /// </summary>
        public bool HCB(ImGearPDFAnnotation pAnnotation, ImGearARTMarkObjectXML mobj, ImGearARTPageXML pg, ImGearPDFFixedRect rect)
        {
            ImGearPDFFixedRect nRect = null;
            bool succ = false;
            // leader_ops collects the callout operators from YEB. It stays empty when the callout
            // and pin are unchanged, so no leader lines reach the stream then.
            string leader_ops = string.Empty;
            ImGearARTTextXML text = (ImGearARTTextXML)mobj.Item;
            NPC prop = text.Mark.InternalData as NPC;
            // The properties are new when the mark carries no NPC object or the page's
            // InternalData is not this object.
            bool bNewProperties = prop == null || pg.InternalData != this;
            if (bNewProperties || prop.LB == true)
            {

                ImGearPDFBasObj oappearance = pAnnotation.SHB();
                if (oappearance != null)
                {
                    using (oappearance)
                    {
                        if (oappearance is ImGearPDFBasDict)
                        {
                            ImGearPDFBasDict dappearance = (ImGearPDFBasDict)oappearance;
                            if (bNewProperties || prop.IsVisibilityChanged)
                            {
                                TCB(text.Mark, pAnnotation);
                            }

                            #region Add MarkInstanceOperator
                            UCB(dappearance, AVC.B(2816));
                            #endregion

                            #region Add rect coords MarkInstanceOperator.
                            // An orientation change also rewrites the rectangle, on top of
                            // position and size changes.
                            if (bNewProperties || prop.IsPositionChanged || prop.IsSizeChanged || prop.IsOrientationChanged)
                            {
                                VEB(dappearance, rect);
                            }
                            #endregion

                            if (bNewProperties || prop.IsCalloutChanged || prop.IsPinChanged)
                            {
                                // nRect keeps rect's coordinates as they were before YEB runs. The
                                // box path below uses nRect when it is set, while VEB and VCB get
                                // rect.
                                nRect = new ImGearPDFFixedRect(rect.Left, rect.Top, rect.Right, rect.Bottom);
                                YEB(dappearance, text, text.Callout, pg.Orientation, text.Bounds, rect, ref leader_ops);
                                // VEB is called again after YEB so that the stored rectangle
                                // reflects rect as it is after the callout step.
                                VEB(dappearance, rect);
                            }
                            #region Add Opacity MarkInstanceOperator.
                            if (bNewProperties || prop.IsOpacityChanged)
                            {
                                LDB(dappearance, text.Opacity);
                            }
                            #endregion

                            // EPC.C derives a value from the page orientation and EPC.A combines
                            // it with OAB. A result other than DEFAULT means the text orientation
                            // must be adjusted.
                            RQC color = EPC.A(OAB, EPC.C(pg.Orientation, true));

                            int newOrientation;
                            if (color != RQC.DEFAULT) 
                            {
                                // The mark orientation is passed through ImGearOrientation.L with
                                // EPC.D of the color, and the resulting value is both written by
                                // BEB and kept for layout.
                                ImGearOrientation nO = ImGearOrientation.L((ImGearOrientationModes)text.Orientation, EPC.D(color, false));
                                BEB(dappearance, (int)nO.Value);
                                newOrientation = (int)nO.Value; 
                            }
                            else
                            {
                                BEB(dappearance, text.Orientation);
                                // Without an adjustment, the mark's own orientation is written and
                                // used unchanged.
                                newOrientation = text.Orientation;
                            }

                            // txtRect is the text box laid out for newOrientation, and HDB
                            // receives it for text placement instead of rect.
                            ImGearPDFFixedRect txtRect = MCB(newOrientation, text.Bounds);

                            #region Modify default EGraphicsState operator.
                            if (bNewProperties || prop.IsBorderChanged)
                            {
                                QEB(dappearance, text.Border);
                            }
                            #endregion
                            #region Modify default nonStrokingColorSpace operator.
                            if (bNewProperties || prop.IsFillColorChanged)
                            {
                                JEB(dappearance, text.FillColor);
                            }
                            #endregion

                            #region Modify default  TextStateStamp operator.

                            // With TextType 1, Text holds a file path and its contents are read as
                            // UTF-8. If the file is missing or reading throws, t keeps the path
                            // string itself, because the exception is swallowed.
                            string t = text.Text;
                            if (text.TextType == 1)
                            {
                                try
                                {
                                    if (File.Exists(text.Text))
                                    {
                                        using (FileStream fs = File.OpenRead(text.Text))
                                        {
                                            byte[] bt = new byte[fs.Length];
                                            System.Text.UTF8Encoding temp = new System.Text.UTF8Encoding(true);
                                            fs.Read(bt, 0, bt.Length);
                                            t = temp.GetString(bt);
                                        }
                                    }
                                }
                                catch (Exception) { }
                                 
                            }

                            // The text is wrapped as a single FPC run with the mark's font and
                            // text color, so that the same rich text helpers JFB and HDB serve
                            // plain text.
                            ArrayList richTextItem = new ArrayList();
                            richTextItem.Add(new FPC(t, text.Font, text.TextColor));
                            
                            // JFB's result replaces t and is what JDB stores, so the stored text
                            // is the processed form, not the raw mark text.
                            t = JFB(dappearance, richTextItem);

                            if (bNewProperties || prop.IsTextChanged)
                            {
                                JDB(dappearance, t);
                            }
#endregion
                            if (bNewProperties || prop.MB == false)
                            {
                                #region Modify Appearance (change set params and call path apply).

                                /// Modify Appearance (change set params and call path apply).
                                string ops = string.Empty;
                                ImGearPDFBasDict dic = new ImGearPDFBasDict(Z, false, 1u);
                                XCB(ref ops, text.Opacity, dic);
                                YCB(ref ops, text.FillColor);
                                ZCB(ref ops, text.Border);
                                // The leader operators go after the border state and before the
                                // box path, so callout lines are drawn with the same state.
                                ops += leader_ops;
                                // The box path uses the pre-callout nRect when a callout step ran,
                                // and the current rect otherwise.
                                ADB(ref ops, (text.Border == null) ? 0 : text.Border.Width,
                                    (nRect != null) ? nRect : rect, text.FillColor != null);
                                // The font resource name depends on the final orientation, so
                                // rotated text refers to its own font resource.
                                String fontResName = WCB(newOrientation);

                                // HDB appends the text operators and adds the font resources into
                                // dic, using the oriented txtRect and the border width (0 with no
                                // border) for placement.
                                HDB(dic, ref ops, (text.Border == null) ? 0 : text.Border.Width,
                                     	txtRect, richTextItem, fontResName);
                                 byte[] opStream = System.Text.Encoding.ASCII.GetBytes(ops);
                                // The stream's frame is rect, while the box drawn inside it may
                                // come from nRect.
                                VCB(dappearance, rect, opStream, dic, null);
                                dic.Dispose();
                                #endregion
                            }

                            succ = true;
                        }
                    }
                }
            }
            else succ = true;
            return succ;
        }
        #endregion
    }
}
