/*
 * Converts one PDF page into an SVG document written to a stream. SavePDFPage walks the page's
 * content tree through ProcessPdfContent, which recurses into forms, containers and groups. It
 * then walks the annotation appearance forms and finally hands the collected clip paths and images
 * to SvgConverter for writing. Nested forms push their matrix on MatrixStack and a device-space
 * clip rectangle on ClipStack, and every VTC built during the walk takes a snapshot of
 * MatrixStack. Text and other bufferable elements are collected by a VPC into a temporary one-page
 * PDF; on flush that page is saved, reloaded and walked again with _fromContent set, which sends
 * its paths to AddPath.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Security;
using System.Globalization;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Formats.Vector;

namespace A
{
    /// <summary>
    /// Keeps the state of one conversion; nothing in this class clears its dictionaries, stacks or
    /// counters, so an instance reused for another page continues the element and image numbering.
    /// </summary>
    internal sealed class WPC
    {
        /// <summary>
        /// Every SVG node built here is created through its SvgDocument, and SavePDFPage sets its L
        /// to the page being converted.
        /// </summary>
        internal JUC SvgConverter = new JUC();
        internal ImageGear.Formats.PDF.ImGearPDFPage CurrentPage;
        /// <summary>
        /// True while the content of a reloaded temporary document is walked; ProcessPdfContent
        /// then skips the B.J/B.K pair, sends paths straight to AddPath and ignores text, and
        /// GetUserClipElem skips its text-clip lookup.
        /// </summary>
        private bool _fromContent;
        /// <summary>
        /// Set while one annotation is processed and cleared in that annotation's finally block;
        /// AddPath passes it to AUC.H and GetUserClipElem passes it to ITC.D.
        /// </summary>
        private bool _fromAnnotation;
        /// <summary>
        /// Temporary PDF loaded from WSC.small_transp_object. While it is non-null the VPC buffer
        /// treats it as an open batch and adds elements to it; FlushIfApplicable disposes and nulls
        /// it, and CreateTextDoc replaces it.
        /// </summary>
        private ImageGear.Formats.PDF.ImGearPDFDocument _emptyDoc;
        /// <summary>
        /// Created anew by each SavePDFPage call, so elements buffered for one page cannot reach
        /// the next.
        /// </summary>
        private VPC _buffer;
        /// <summary>
        /// Handed to SvgConverter.TB once the page and its annotations have been walked.
        /// </summary>
        internal UTC OutputData = new UTC();
        /// <summary>
        /// Keyed by an element's full OuterXml text, not by a hash; see GetElementId for how the
        /// ids are assigned.
        /// </summary>
        internal Dictionary<string, string> Md5ToSvgElementIdMap = new Dictionary<string, string>();
        /// <summary>
        /// Maps each id handed out by GetElementId to its clipPath element, which is not inserted
        /// into the SVG tree here; SavePDFPage passes the whole map to SvgConverter.WB.
        /// </summary>
        internal Dictionary<string, XmlElement> SvgElementIdToXml = new Dictionary<string,XmlElement>();
        /// <summary>
        /// Keyed by an image's base64 text; GetImageId fills this map and ImageIdToVectorImage
        /// together, so both stay the same size.
        /// </summary>
        internal Dictionary<string, string> ImageBase64ToImageId = new Dictionary<string,string>();
        internal Dictionary<string, WTC> ImageIdToVectorImage = new Dictionary<string,WTC>();
        /// <summary>
        /// Matrices of the forms and appearances currently being walked. Stack&lt;T&gt;.ToArray
        /// returns the innermost entry first, and each VTC receives such a snapshot, so pushes made
        /// later do not affect a handler already built.
        /// </summary>
        internal Stack<ImageGear.Formats.PDF.ImGearPDFFixedMatrix> MatrixStack = new Stack<ImageGear.Formats.PDF.ImGearPDFFixedMatrix>();
        /// <summary>
        /// Device-space clip rectangles of the enclosing forms; ToSvg pushes one per form,
        /// EndUseClip pops it, and IsPassed tests elements against the top entry only.
        /// </summary>
        internal Stack<ImGearDoubleRectangle> ClipStack = new Stack<ImGearDoubleRectangle>();
        /// <summary>
        /// Image store shared for the whole conversion; SavePDFPage passes its ImagesByKey map to
        /// SvgConverter.YB.
        /// </summary>
        internal UPC TempImageUtil = new UPC();
        
        public WPC()
        {
        }

        /// <summary>
        /// Converts Page and writes the result to Output. A null conversionParams is replaced by a
        /// default HTC. Any exception propagates to the caller, so whenever the method returns it
        /// returns true, and the finally block runs ImGearLicense.F(false) on both paths.
        /// </summary>
        public bool SavePDFPage(ImageGear.Formats.PDF.ImGearPDFPage Page, Stream Output, HTC conversionParams)
        {
            // Matched by ImGearLicense.F(false) in the finally block, which runs even when
            // conversion throws.
            ImageGear.Core.ImGearLicense.F(true);
            bool result = false;
            try
            {
                SvgConverter.Q();

                // Cleared so the page-level ProcessPdfContent call takes the didPushOnGS branch
                // and buffers its text and paths.
                _fromContent = false;

                CurrentPage = Page;
                SvgConverter.L = Page;
                if (conversionParams == null)
                {
                    conversionParams = new HTC();
                }

                // The crop rectangle corners are converted to fixed values and mapped through
                // matrixHandler.D; the two mapped points are what SvgConverter.VB receives
                // together with the parameters.
                ImGearRectangle page1dots = Page.CropRectangle;

                VTC matrixHandler = new VTC(CurrentPage, MatrixStack.ToArray(), null);

                ImGearPDFFixedPoint topLeftIn = new ImGearPDFFixedPoint(ImageGear.Formats.PDF.ImGearPDF.IntToFixed(page1dots.Left),
                    ImageGear.Formats.PDF.ImGearPDF.IntToFixed(page1dots.Top));
                ImGearPDFFixedPoint bottomRightIn = new ImGearPDFFixedPoint(ImageGear.Formats.PDF.ImGearPDF.IntToFixed(page1dots.Right),
                    ImageGear.Formats.PDF.ImGearPDF.IntToFixed(page1dots.Bottom));

                _buffer = new VPC(this);
                
                ImGearDoublePoint topLeft = matrixHandler.D(topLeftIn, false);
                ImGearDoublePoint bottomRight = matrixHandler.D(bottomRightIn, false);
                SvgConverter.VB(conversionParams, topLeft, bottomRight);

                using (ImageGear.Formats.PDF.ImGearPDEContent content = Page.GetContent())
                {
                    if (content != null)
                    {
                        // Page-level content has no parent element, hence null.
                        ProcessPdfContent(null, content, CurrentPage);
                        
                        // The page content is released before the annotations are walked; their
                        // appearance forms are fetched through CurrentPage.TC, not from this
                        // content object.
                        CurrentPage.ReleaseContent();
                        // Annotations run after the page content, so their output follows it; a
                        // page without content takes the else branch and gets no annotations.
                        ProcessAnnotations(conversionParams);
                    }
                    else
                    {
                        // If the content is null, raster file and embed it for the page as image.
                        ImGearFormatParameters p = ImGearFileFormats.Filters.Get(ImGearFormats.PDF).Parameters;
                        // The PDF filter's resolutions are saved and set to 72 for rasterizing; at
                        // 72 dpi one pixel covers one PDF unit of 1/72 inch. The finally block
                        // restores the saved values even when rasterizing fails.
                        int h = (int)p.GetByName("XResolution").Value;
                        int v = (int)p.GetByName("YResolution").Value;
                        p.GetByName("XResolution").Value = 72;
                        p.GetByName("YResolution").Value = 72;
                        try
                        {
                            ImGearPage page = CurrentPage.Rasterize();
                            // The rasterized page is passed to SvgConverter.OB with zero offsets,
                            // so it is placed at the origin.
                            SvgConverter.OB(SvgConverter.O, page, 0, 0);
                        }
                        catch(Exception ex)
                        {
                            // Any rasterizing failure is reported as FORMAT_RULE_ERROR through
                            // ImGearException.ThrowError; the caught exception is not passed on.
                            ImGearException.ThrowError(ImGearErrorCodes.FORMAT_RULE_ERROR, "Non-content PDF page can't be rasterized");
                        }
                        finally
                        {
                            p.GetByName("XResolution").Value = h;
                            p.GetByName("YResolution").Value = v;
                        }
                    }
                }

                // The collected maps go to SvgConverter only after all content and annotations are
                // walked, because buffer flushes and nested forms keep adding entries until then;
                // AB then writes to Output.
                SvgConverter.TB(OutputData);
                SvgConverter.WB(SvgElementIdToXml);
                SvgConverter.ZB(ImageIdToVectorImage);
                SvgConverter.YB(TempImageUtil.ImagesByKey);
                SvgConverter.AB(Output);
                result = true;
                // CreateTextDoc leaves its template loaded in _emptyDoc, so it is disposed here.
                if (_emptyDoc != null)
                    _emptyDoc.Dispose();

                SvgConverter.R();
            }
            catch
            {
                throw;
            }
            finally
            {
                ImageGear.Core.ImGearLicense.F(false);
            }
            return result;
        }

        /// <summary>
        /// Builds a clipPath element holding one rect with clipRect's position and size, then
        /// returns the id from GetElementId, which stores the element without inserting it into the
        /// tree. Numbers use the invariant culture, so 12.5 is written as 12.5 and not 12,5 on any
        /// system locale. Two calls with the same rectangle produce identical markup and therefore
        /// get the same id, for example element3 both times.
        /// </summary>
        private string MatrixToSvg(ImGearDoubleRectangle clipRect)
        {
            XmlElement innerClipPath = SvgConverter.SvgDocument.CreateElement("rect", SvgConverter.SvgDocument.DocumentElement.NamespaceURI);
            XmlElement clipPath = SvgConverter.SvgDocument.CreateElement("clipPath", SvgConverter.SvgDocument.DocumentElement.NamespaceURI);
            innerClipPath.SetAttribute("x", clipRect.Left.ToString(CultureInfo.InvariantCulture));
            innerClipPath.SetAttribute("y", clipRect.Top.ToString(CultureInfo.InvariantCulture));
            innerClipPath.SetAttribute("width", clipRect.Width.ToString(CultureInfo.InvariantCulture));
            innerClipPath.SetAttribute("height", clipRect.Height.ToString(CultureInfo.InvariantCulture));
            XmlNode node = clipPath.AppendChild(innerClipPath);
            return GetElementId(clipPath);
        }

        /// <summary>
        /// Gives a form its clip: the form's BBox is mapped to device space, intersected with the
        /// enclosing clip when there is one, pushed on ClipStack and turned into a clipPath id.
        /// Each call must be followed by EndUseClip once the form's content is walked, or later
        /// IsPassed checks use the wrong clip. Example: a form box of (0,0)-(200,200) inside an
        /// outer clip of (50,50)-(300,300) pushes and emits (50,50)-(200,200).
        /// </summary>
        private string ToSvg(ImageGear.Formats.PDF.ImGearPDEForm form, VTC matrixHandler)
        {
            ImGearPDFFixedRect formRect = form.GetBBox();
            ImGearDoubleRectangle clip = CalculateElementRectangle(formRect, matrixHandler);
            if (ClipStack.Count > 0)
            {
                ImGearDoubleRectangle outerClip = ClipStack.Peek();
                // Clip path for SVG <clip path ...> should be in device space - same as other coordinates in this SVG image.
                // Forms, groups and other container elements can have BBox - the clip path for nested form should be FormClip AND outerFormClip
                clip = Rectangle(clip, outerClip);
            }

            ClipStack.Push(clip);
            return MatrixToSvg(clip);
        }

        /// <summary>
        /// Treats the rectangles as overlapping unless one lies wholly to one side of the other;
        /// touching edges count as overlap. It assumes Left &lt;= Right and Top &lt;= Bottom, as
        /// CalculateElementRectangle produces. Example: x-ranges 0..10 and 10..20 give 0 &gt; 20
        /// false and 10 &lt; 10 false, so the result is true.
        /// </summary>
        private bool IntersectsWithClip(ImGearDoubleRectangle rect1, ImGearDoubleRectangle rect2)
        {
            bool hasNoIntersection = rect1.Left > rect2.Right || rect1.Right < rect2.Left || rect1.Top > rect2.Bottom || rect1.Bottom < rect2.Top;
            return !hasNoIntersection;
        }

        /// <summary>
        /// Pops the clip pushed by ToSvg; Stack&lt;T&gt;.Pop throws InvalidOperationException on an
        /// empty stack, so each call needs a matching ToSvg.
        /// </summary>
        private void EndUseClip()
        {
            ImGearDoubleRectangle clip = ClipStack.Pop();
        }

        /// <summary>
        /// Decides whether an element is walked at all. With no clip on the stack every element
        /// passes; an element whose mapped box IsEmpty reports as empty also passes; otherwise the
        /// box must overlap the innermost clip.
        /// </summary>
        private bool IsPassed(ImageGear.Formats.PDF.ImGearPDEElement element, VTC matrixHandler)
        {
            if (ClipStack.Count > 0)
            {
                ImageGear.Formats.PDF.ImGearPDFFixedRect eRect = element.GetBBox();
                ImGearDoubleRectangle eDRect = CalculateElementRectangle(eRect, matrixHandler);
                if (eDRect.IsEmpty())
                {
                    return true;
                }
                ImGearDoubleRectangle clip = ClipStack.Peek();
                return IntersectsWithClip(clip, eDRect);
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Walks annotations by index up to CurrentPage.TC.MAB, picks each one's feature flag from
        /// its subtype, and draws its appearance form only when the annotation flag and, for
        /// widgets, the form-field flag are enabled in convParams. Each drawn appearance gets its
        /// own clip, matrix push and SvgConverter.X/Y pair, as a nested form does in
        /// ProcessPdfContent.
        /// </summary>
        private void ProcessAnnotations(HTC convParams)
        {
            for (int i = 0, icnt = CurrentPage.TC.MAB; i < icnt; ++i)
            {
                // Convert annotations only with appropriate settings:
                ImageGear.Formats.PDF.ImGearPDFAnnotation annotation = CurrentPage.TC.MFB(i);
                try
                {
                    _fromAnnotation = true;
                    // Convert only necessary features
                    ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAnnotationFeatures f;

                    // Enum member names cannot start with a digit, so the "3D" subtype is mapped
                    // by hand. Any other subtype must match an enum name exactly, or the
                    // annotation is skipped.
                    if (annotation.Type.String == "3D")
                    {
                        f = ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAnnotationFeatures.Annot3D;
                    }
                    else if (Enum.IsDefined(typeof(ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAnnotationFeatures), annotation.Type.String))
                    {
                        f = (ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAnnotationFeatures)
                            Enum.Parse(typeof(ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAnnotationFeatures), annotation.Type.String);
                    }
                    else
                    {
                        // This continue still runs the finally block below, so the flag is cleared
                        // and non-widget annotations are disposed for skipped subtypes too.
                        continue;
                    }

                    // Every bit of f must be enabled. Example: with AnnotationFeatures 0b0110, an
                    // f of 0b0100 gives 0b0100 == f and is drawn, while an f of 0b0001 gives 0 and
                    // is skipped.
                    if ((convParams.AnnotationFeatures & f) == f)
                    {
                        // Non-widget annotations keep None, which is then put through the same
                        // acroform test as a widget's field type.
                        ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAcroformFeatures acroformFt = ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAcroformFeatures.None;

                        if (f == ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAnnotationFeatures.Widget)
                        {
                            if (annotation is ImageGear.Formats.PDF.PushButtonWidgetAnnotation)
                            {
                                acroformFt = ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAcroformFeatures.PushButton;
                            }
                            else if (annotation is ImageGear.Formats.PDF.RadioButtonWidgetAnnotation)
                            {
                                acroformFt = ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAcroformFeatures.RadioButton;
                            }
                            else if (annotation is ImageGear.Formats.PDF.CheckBoxWidgetAnnotation)
                            {
                                acroformFt = ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAcroformFeatures.Checkbox;
                            }
                            else if (annotation is ImageGear.Formats.PDF.TextBoxWidgetAnnotation)
                            {
                                acroformFt = ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAcroformFeatures.Text;
                            }
                            else if (annotation is ImageGear.Formats.PDF.ComboBoxWidgetAnnotation)
                            {
                                acroformFt = ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAcroformFeatures.ComboBox;
                            }
                            else if (annotation is ImageGear.Formats.PDF.ListBoxWidgetAnnotation)
                            {
                                acroformFt = ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAcroformFeatures.ListBox;
                            }
                            else
                            {
                                // Any widget that is none of the five classes above is filtered as
                                // a Signature field.
                                acroformFt = ImageGear.Formats.PDF.ToSVG.ImGearPDFToSVGAcroformFeatures.Signature;
                            }
                        }

                        if ((convParams.AcroformFeatures & acroformFt) == acroformFt)
                        {
                            // LAB.SZ supplies the annotation's appearance form; a null result
                            // leaves the annotation undrawn.
                            using (ImageGear.Formats.PDF.ImGearPDEForm apN = CurrentPage.TC.LAB.SZ(annotation))
                            {
                                if (apN != null)
                                using (ImageGear.Formats.PDF.ImGearPDEContent content = apN.GetContent())
                                {
                                    try
                                    {
                                        // E is emptied and F reset to the origin before each
                                        // appearance, the same reset ProcessPdfContent does before
                                        // each element.
                                        SvgConverter.E.Empty();
                                        SvgConverter.F = new ImageGear.Core.ImGearDoublePoint(0, 0);
                                        // A fully bufferable appearance is added to the buffer,
                                        // but the finally block below flushes it before the next
                                        // annotation, so buffered appearances are not merged
                                        // across annotations.
                                        if (_buffer.CheckContent(content))
                                        {
                                            _buffer.Add(apN);
                                            continue;
                                        }

                                        _buffer.FlushIfApplicable();
                                        // apMatrix is what gets pushed for the appearance content;
                                        // the total matrix built below is used only for computing
                                        // the appearance's clip rectangle.
                                        ImGearPDFFixedMatrix apMatrix = apN.EI();
                                        double[,] dApMatrix = MatrixToArray(apMatrix);

                                        ImGearPDFFixedMatrix annotApMatrix = apN.GetMatrix();

                                        // MatrixToArray builds 3x3 arrays that go through VTC.R
                                        // and VTC.Q; the six affine entries of the result are read
                                        // back below from the same positions MatrixToArray writes
                                        // them to.
                                        double[,] dAnnotApMatrixInv = VTC.R(MatrixToArray(annotApMatrix));
                                        double[,] dTotalMatrix = VTC.Q(dApMatrix, dAnnotApMatrixInv);

                                        // The index mapping mirrors MatrixToArray: [0,0] to A,
                                        // [0,1] to B, [1,0] to C, [1,1] to D, [2,0] to H and [2,1]
                                        // to V; the third column is not read.
                                        ImGearPDFFixedMatrix totalApMatrix = new ImGearPDFFixedMatrix()
                                        {
                                            A = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(dTotalMatrix[0, 0]),
                                            B = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(dTotalMatrix[0, 1]),
                                            C = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(dTotalMatrix[1, 0]),
                                            D = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(dTotalMatrix[1, 1]),
                                            H = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(dTotalMatrix[2, 0]),
                                            V = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(dTotalMatrix[2, 1])
                                        };

                                        VTC matrixHandler = new VTC(CurrentPage, MatrixStack.ToArray(), totalApMatrix);
                                        string clipId = ToSvg(apN, matrixHandler);
                                        // The steps run in this order: ToSvg has pushed the clip,
                                        // the matrix is pushed, X opens, the content is walked, Y
                                        // closes, and both stacks are popped, so later annotations
                                        // see the stacks as they were before.
                                        MatrixStack.Push(apMatrix);
                                        SvgConverter.X(apN, clipId);
                                        ProcessPdfContent(apN, content, CurrentPage);
                                        SvgConverter.Y();
                                        MatrixStack.Pop();
                                        EndUseClip();
                                        continue;
                                    }
                                    finally
                                    {
                                        _buffer.FlushIfApplicable();
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Cleared in finally so it is reset after every annotation, including skipped
                    // and failed ones. Widget annotations are left undisposed here; every other
                    // annotation is disposed after use.
                    _fromAnnotation = false;
                    if (!(annotation is ImageGear.Formats.PDF.WidgetAnnotation))
                    {
                        annotation.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Walks one content list in order and sends each element to its handler. TEXT and PATH go
        /// to the buffer, or, while _fromContent is set, paths go straight to AddPath. Images and
        /// shadings are emitted after a flush. Forms, containers and groups are either buffered
        /// whole or walked recursively with an SvgConverter.X/Y pair around the nested call.
        /// Elements outside the current clip are skipped before dispatch, and the finally block
        /// flushes and closes the calls opened at entry.
        /// </summary>
        private void ProcessPdfContent(ImageGear.Formats.PDF.ImGearPDEElement parent, ImageGear.Formats.PDF.ImGearPDEContent content,
            ImageGear.Formats.PDF.ImGearPDFPage page)
        {
            // Content of a reloaded temporary document skips the B.J/B.K pair; every other walk,
            // nested forms included, takes it.
            bool didPushOnGS = !_fromContent;
            if (didPushOnGS)
            {
                SvgConverter.B.J(content);
            }
            // T and V run before the loop; R and U run in the finally block after the last flush.
            SvgConverter.T(content);
            SvgConverter.V();

            try
            {
                // A and D are set to fixed 1 and the other entries keep their defaults; this
                // handler serves the clip tests and form clips at this level.
                ImageGear.Formats.PDF.ImGearPDFFixedMatrix defaultMatrix = new ImageGear.Formats.PDF.ImGearPDFFixedMatrix();
                defaultMatrix.A = defaultMatrix.D = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(1);
                VTC matrixHandler = new VTC(CurrentPage, MatrixStack.ToArray(), defaultMatrix);

                for (int i = 0; i < content.ElementCount; ++i)
                {
                    using (ImageGear.Formats.PDF.ImGearPDEElement element = content.GetElement(i))
                    {
                        if (element == null)
                        {
                            continue;
                        }

                        // Skip elements that lie outside the current clip.
                        if (!IsPassed(element, matrixHandler))
                        {
                            continue;
                        }

                        ImageGear.Formats.PDF.ImGearPDEType elemType = element.Type;
                        // Reset before each element so values set for one element are not seen by
                        // the next.
                        SvgConverter.E.Empty();
                        SvgConverter.F = new ImageGear.Core.ImGearDoublePoint(0, 0);
                        switch (elemType)
                        {
                            case ImageGear.Formats.PDF.ImGearPDEType.TEXT:
                                // Text is buffered only in a normal walk; in a reloaded temporary
                                // document, TEXT elements produce no output here.
                                if (!_fromContent)
                                    _buffer.Add(element);

                                continue;
                            case ImageGear.Formats.PDF.ImGearPDEType.PATH:
                                // In a reloaded temporary document, a path at index 0 is skipped;
                                // paths at later indexes are emitted through AddPath.
                                if (_fromContent && i == 0)
                                    continue;

                                if (_fromContent)
                                {
                                    ImageGear.Formats.PDF.ImGearPDEPath path = (ImageGear.Formats.PDF.ImGearPDEPath)element;
                                    AddPath(path);
                                    continue;
                                }
                                else
                                {
                                    _buffer.Add(element);
                                    continue;
                                }
                            case ImageGear.Formats.PDF.ImGearPDEType.IMAGE:
                                // Flushing first emits the buffered elements before this image,
                                // which keeps the drawing order.
                                _buffer.FlushIfApplicable();
                                ImageGear.Formats.PDF.ImGearPDEImage image = (ImageGear.Formats.PDF.ImGearPDEImage)element;
                                AddImage(image);
                                continue;
                            case ImageGear.Formats.PDF.ImGearPDEType.FORM:
                                ImageGear.Formats.PDF.ImGearPDEForm form = (ImageGear.Formats.PDF.ImGearPDEForm)element;
                                using (ImageGear.Formats.PDF.ImGearPDEContent formContent = form.GetContent())
                                {
                                    // A form whose content is bufferable at the current OG/KG goes
                                    // into the buffer whole; otherwise the buffer is flushed so
                                    // earlier elements are emitted before the form.
                                    if (_buffer.CheckContent(formContent))
                                    {
                                        _buffer.Add(element);
                                        continue;
                                    }
                                    _buffer.FlushIfApplicable();

                                    ImageGear.Formats.PDF.ImGearPDFFixedMatrix formMatrix = form.EI();

                                    // ToSvg pushes a clip that EndUseClip must pop, and formMatrix
                                    // must be on MatrixStack while the form's content is walked so
                                    // that every VTC built inside includes it.
                                    string clipId = ToSvg(form, matrixHandler);
                                    MatrixStack.Push(formMatrix);
                                    SvgConverter.X(form, clipId);
                                    ProcessPdfContent(form, formContent, page);
                                    SvgConverter.Y();
                                    EndUseClip();
                                    MatrixStack.Pop();
                                    continue;
                                }
                            case ImageGear.Formats.PDF.ImGearPDEType.CONTAINER:
                                ImageGear.Formats.PDF.ImGearPDEContainer cont = (ImageGear.Formats.PDF.ImGearPDEContainer)element;
                                using (ImageGear.Formats.PDF.ImGearPDEContent contContent = cont.GetContent())
                                {
                                    if (_buffer.CheckContent(contContent))
                                    {
                                        _buffer.Add(element);
                                        continue;
                                    }
                                    _buffer.FlushIfApplicable();

                                    // Containers and groups get no clip of their own and no matrix
                                    // push; an empty string is passed to X as the clip id.
                                    SvgConverter.X(cont, "");
                                    ProcessPdfContent(element, contContent, page);
                                    SvgConverter.Y();
                                    continue;
                                }
                            case ImageGear.Formats.PDF.ImGearPDEType.GROUP:
                                ImageGear.Formats.PDF.ImGearPDEGroup grp = (ImageGear.Formats.PDF.ImGearPDEGroup)element;
                                using (ImageGear.Formats.PDF.ImGearPDEContent grpContent = grp.GetContent())
                                {
                                    if (_buffer.CheckContent(grpContent))
                                    {
                                        _buffer.Add(element);
                                        continue;
                                    }
                                    _buffer.FlushIfApplicable();
                                    SvgConverter.X(grp, "");
                                    ProcessPdfContent(element, grpContent, page);
                                    SvgConverter.Y();
                                    continue;
                                }
                            case ImageGear.Formats.PDF.ImGearPDEType.SHADING:
                                // The parent is passed so AddShading can take its clip from an
                                // enclosing form instead of from the shading.
                                _buffer.FlushIfApplicable();
                                ImageGear.Formats.PDF.ImGearPDEShading shading = (ImageGear.Formats.PDF.ImGearPDEShading)element;
                                AddShading(parent, shading);
                                continue;

                            // skip element or work with empty objects:
                            default:
                                // Element types without a case produce no output.
                                continue;
                        }
                    }
                }
            }
            finally
            {
                // Flushing here emits whatever was buffered at this level before R, U and B.K run.
                _buffer.FlushIfApplicable();
                SvgConverter.R();
                SvgConverter.U();
                if (didPushOnGS)
                {
                    SvgConverter.B.K();
                }
            }
        }

        /// <summary>
        /// Lays out the PDF matrix [a b c d h v] as a 3x3 array in row-vector form: rows (a, b, 0),
        /// (c, d, 0) and (h, v, 1). Example: a translation by (10, 20) gives rows (1,0,0), (0,1,0)
        /// and (10,20,1).
        /// </summary>
        private double[,] MatrixToArray(ImGearPDFFixedMatrix matrix)
        {
            double[,] ret = new double[3, 3];
            ret[0, 0] = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(matrix.A);
            ret[0, 1] = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(matrix.B);
            ret[1, 0] = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(matrix.C);
            ret[1, 1] = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(matrix.D);
            ret[2, 0] = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(matrix.H);
            ret[2, 1] = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(matrix.V);
            ret[2, 2] = 1;
            return ret;
        }

        /// <summary>
        /// Maps all four BBox corners through VTC.P with matrixHandler.S() and keeps the minimum
        /// and maximum of the results, giving an axis-aligned box with Left &lt;= Right and Top
        /// &lt;= Bottom whatever the matrix does to the corners. Example: mapped corners (10,50),
        /// (10,20), (40,50) and (40,20) give Left 10, Top 20, Right 40 and Bottom 50. A null BBox
        /// returns a new default rectangle.
        /// </summary>
        private ImGearDoubleRectangle CalculateElementRectangle(ImageGear.Formats.PDF.ImGearPDFFixedRect BBox, VTC matrixHandler)
        {
            ImGearDoubleRectangle result = new ImGearDoubleRectangle();
            if(BBox!=null)
            {
                double[,] m = matrixHandler.S();
                double left = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(BBox.Left);
                double top = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(BBox.Top);
                double right = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(BBox.Right);
                double bottom = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(BBox.Bottom);

                ImGearDoublePoint LT = VTC.P(m, new ImGearDoublePoint(left, top));
                ImGearDoublePoint LB = VTC.P(m, new ImGearDoublePoint(left, bottom));
                ImGearDoublePoint RT = VTC.P(m, new ImGearDoublePoint(right, top));
                ImGearDoublePoint RB = VTC.P(m, new ImGearDoublePoint(right, bottom));

                result.Left = Math.Min(LT.X, Math.Min(LB.X, Math.Min(RT.X, RB.X)));
                result.Top = Math.Min(LT.Y, Math.Min(LB.Y, Math.Min(RT.Y, RB.Y)));
                result.Right = Math.Max(LT.X, Math.Max(LB.X, Math.Max(RT.X, RB.X)));
                result.Bottom = Math.Max(LT.Y, Math.Max(LB.Y, Math.Max(RT.Y, RB.Y)));
            }

            return result;
        }

        /// <summary>
        /// Folds the BBoxes of all members of the element's clip into one rectangle with
        /// DoRectangle, then maps it to device space. A missing or empty clip leaves maxRect null,
        /// for which CalculateElementRectangle returns a default rectangle.
        /// </summary>
        private ImGearDoubleRectangle ExtractElementClip(ImageGear.Formats.PDF.ImGearPDEElement element, VTC matrixHandler)
        {
            ImageGear.Formats.PDF.ImGearPDFFixedRect maxRect = null;
            using (ImageGear.Formats.PDF.ImGearPDEClip elementClip = element.GetClip())
            {
                int count = elementClip != null ? elementClip.HH : 0;
                if (count > 0)
                {
                    for (int i = 0; i < count; ++i)
                    {
                        using (ImageGear.Formats.PDF.ImGearPDEElement el = elementClip.GetElement(i))
                        {
                            // The first BBox is copied as it is because maxRect starts null; each
                            // later one is intersected with the running result.
                            maxRect = DoRectangle(maxRect, el.GetBBox());
                        }
                    }
                }
            }

            return CalculateElementRectangle(maxRect, matrixHandler);
        }

        /// <summary>
        /// Returns a copy so DoRectangle can change corners without touching the caller's
        /// rectangle.
        /// </summary>
        private ImageGear.Formats.PDF.ImGearPDFFixedRect ElementClip(ImageGear.Formats.PDF.ImGearPDFFixedRect clip)
        {
            return new ImageGear.Formats.PDF.ImGearPDFFixedRect()
            {
                Left = clip.Left,
                Top = clip.Top,
                Right = clip.Right,
                Bottom = clip.Bottom
            };
        }

        /// <summary>
        /// Intersects two fixed-point rectangles. When one side is null a copy of the other is
        /// returned, and null when both are. rect2 is ordered into a low and a high value per axis,
        /// then a copy of rect1 is clipped while keeping its own orientation. Example: rect1
        /// (L0,T0,R100,B100) and rect2 (L50,T120,R150,B20) give L50, T20, R100, B100. With no
        /// overlap the result is not clamped: x-ranges 0..10 and 20..30 give Left 20 and Right 10.
        /// </summary>
        private ImageGear.Formats.PDF.ImGearPDFFixedRect DoRectangle(ImageGear.Formats.PDF.ImGearPDFFixedRect rect1, ImageGear.Formats.PDF.ImGearPDFFixedRect rect2)
        {
            if (rect1 == null || rect2 == null)
            {
                if (rect1 != null)
                {
                    return ElementClip(rect1);
                }
                if (rect2 != null)
                {
                    return ElementClip(rect2);
                }
                return null;
            }

            ImageGear.Formats.PDF.ImGearPDFFixedRect newRect = ElementClip(rect1);
            int left, right;

            // Despite the names, left/right and bottom/top hold rect2's smaller and larger value
            // on each axis.
            if (rect2.Right > rect2.Left)
            {
                left = rect2.Left;
                right = rect2.Right;
            }
            else
            {
                left = rect2.Right;
                right = rect2.Left;
            }

            int bottom, top;
            if (rect2.Bottom > rect2.Top)
            {
                bottom = rect2.Top;
                top = rect2.Bottom;
            }
            else
            {
                bottom = rect2.Bottom;
                top = rect2.Top;
            }

            // Which branch runs depends on rect1's orientation, so a rectangle stored with Left >
            // Right or Top > Bottom stays that way after clipping.
            if (newRect.Right > newRect.Left)
            {
                newRect.Left = Math.Max(newRect.Left, left);
                newRect.Right = Math.Min(newRect.Right, right);
            }
            else
            {
                newRect.Right = Math.Max(newRect.Right, left);
                newRect.Left = Math.Min(newRect.Left, right);
            }

            if (newRect.Bottom > newRect.Top)
            {
                newRect.Top = Math.Max(newRect.Top, bottom);
                newRect.Bottom = Math.Min(newRect.Bottom, top);
            }
            else
            {
                newRect.Bottom = Math.Max(newRect.Bottom, bottom);
                newRect.Top = Math.Min(newRect.Top, top);
            }

            return newRect;
        }

        /// <summary>
        /// Performs the same intersection as DoRectangle, on double rectangles; ToSvg uses it to
        /// clip a nested form's box by the enclosing clip, keeping rect1's orientation.
        /// </summary>
        private ImGearDoubleRectangle Rectangle(ImGearDoubleRectangle rect1, ImGearDoubleRectangle rect2)
        {
            ImGearDoubleRectangle newRect = new ImGearDoubleRectangle();
            newRect.CopyFrom(rect1);

            double left, right;
            if (rect2.Right > rect2.Left)
            {
                left = rect2.Left;
                right = rect2.Right;
            }
            else
            {
                left = rect2.Right;
                right = rect2.Left;
            }

            double bottom, top;
            if (rect2.Bottom > rect2.Top)
            {
                bottom = rect2.Top;
                top = rect2.Bottom;
            }
            else
            {
                bottom = rect2.Bottom;
                top = rect2.Top;
            }

            if (newRect.Right > newRect.Left)
            {
                newRect.Left = Math.Max(newRect.Left, left);
                newRect.Right = Math.Min(newRect.Right, right);
            }
            else
            {
                newRect.Right = Math.Max(newRect.Right, left);
                newRect.Left = Math.Min(newRect.Left, right);
            }

            if (newRect.Bottom > newRect.Top)
            {
                newRect.Top = Math.Max(newRect.Top, bottom);
                newRect.Bottom = Math.Min(newRect.Bottom, top);
            }
            else
            {
                newRect.Bottom = Math.Max(newRect.Bottom, bottom);
                newRect.Top = Math.Min(newRect.Top, top);
            }

            return newRect;
        }

        /// <summary>
        /// Emits a shading only when FJ() returns a dictionary. The clip comes from the enclosing
        /// form when the parent is a form and from the shading otherwise; E receives that clip's
        /// device-space box and F its smallest x and y. Example: a box with Left 30, Right 10, Top
        /// 5 and Bottom 40 gives F = (10, 5).
        /// </summary>
        private void AddShading(ImageGear.Formats.PDF.ImGearPDEElement element, ImageGear.Formats.PDF.ImGearPDEShading shading)
        {
            using (ImageGear.Formats.PDF.ImGearPDFBasObj dict = shading.FJ())
            {
                if (dict as ImageGear.Formats.PDF.ImGearPDFBasDict != null)
                {
                    ImageGear.Formats.PDF.ImGearPDFFixedMatrix shMatrix;
                    string clipRef = "";
                    
                    // START Build Matrix & Clip params for svg item ------------------------------------------------------------
                    shMatrix = shading.GetMatrix();
                    ImageGear.Formats.PDF.ImGearPDFFixedMatrix defaultMatrix = new ImageGear.Formats.PDF.ImGearPDFFixedMatrix();
                    defaultMatrix.A = defaultMatrix.D = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(1);
                    VTC matrixHandler = new VTC(CurrentPage, MatrixStack.ToArray(), defaultMatrix);
                    ImageGear.Formats.PDF.ImGearPDEElement elem = element != null && element as ImageGear.Formats.PDF.ImGearPDEForm != null ? element : shading;
                    clipRef = GetUserClipElem(elem, matrixHandler);
                    SvgConverter.E = ExtractElementClip(elem, matrixHandler);
                    double xDiff = Math.Min(SvgConverter.E.Left, SvgConverter.E.Right);
                    double yDiff = Math.Min(SvgConverter.E.Top, SvgConverter.E.Bottom);
                    SvgConverter.F = new ImageGear.Core.ImGearDoublePoint(xDiff, yDiff);
                    // END Build Matrix & Clip params for svg item ------------------------------------------------------------

                    SvgConverter.GB(dict, shMatrix, clipRef, MatrixStack.ToArray());
                }
            }
        }

        /// <summary>
        /// Text element is saved as a separate PDF document in memory,
        /// whose page content is then processed like any other content.
        /// </summary>
        private void AddText_Shapes(ImageGear.Formats.PDF.ImGearPDEText text, ImageGear.Formats.PDF.ImGearPDFPage page)
        {
            VTC matrixHandler = new VTC(CurrentPage, MatrixStack.ToArray(), text.GetMatrix());
            GetUserClipElem(text, matrixHandler);

            // The text is placed in a temporary document; the returned copy is walked with
            // _fromContent set and then disposed, while the template stays loaded in _emptyDoc.
            ImGearPDFDocument tempDoc = CreateTextDoc(text);
            tempDoc.PDFDoc.ZV();
            _fromContent = true; // Don't push graphics on stack since we've done this when we're processing outer content.
            ProcessPdfContent(tempDoc);
            _fromContent = false;
            tempDoc.Dispose();
        }

        /// <summary>
        /// Walks only the first page of doc, with no parent, and releases the page content
        /// afterwards; used for documents reloaded from memory.
        /// </summary>
        private void ProcessPdfContent(ImageGear.Formats.PDF.ImGearPDFDocument doc)
        {
            ImageGear.Formats.PDF.ImGearPDFPage page = (ImageGear.Formats.PDF.ImGearPDFPage)doc.Pages[0];
            using (ImageGear.Formats.PDF.ImGearPDEContent content = page.GetContent())
            {
                ProcessPdfContent(null, content, page);
                page.ReleaseContent();
            }
        }

        /// <summary>
        /// Loads WSC.small_transp_object into _emptyDoc. A previous _emptyDoc is not disposed here,
        /// so callers dispose it first (CreateTextDoc) or call only when it is null (VPC.Add).
        /// </summary>
        private void CreateImagingDocument()
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream(WSC.small_transp_object);
            try
            {
                _emptyDoc = (ImageGear.Formats.PDF.ImGearPDFDocument)(ImGearFileFormats.LoadDocument(stream, 0, 1));
            }
            finally
            {
                if (stream != null)
                    stream.Dispose();
            }
        }

        /// <summary>
        /// Inserts element at index 0 of a fresh template page, commits the page, then saves the
        /// template to memory and loads the bytes as a new document. The caller owns and disposes
        /// the returned document; the template stays loaded in _emptyDoc, and any earlier template
        /// is disposed first.
        /// </summary>
        private ImageGear.Formats.PDF.ImGearPDFDocument CreateTextDoc(ImageGear.Formats.PDF.ImGearPDEElement element)
        {
            if (_emptyDoc != null)
            {
                _emptyDoc.Dispose();
            }

            CreateImagingDocument();
            // Make a page from our template, add the element there and flush content.
            ImageGear.Formats.PDF.ImGearPDFPage page = (ImageGear.Formats.PDF.ImGearPDFPage)_emptyDoc.Pages[0];
            using (ImageGear.Formats.PDF.ImGearPDEContent cont = page.GetContent())
            {
                cont.AddElement(0, element);
                // SetContent runs before ReleaseContent so the inserted element is part of the
                // page when the template is saved below.
                page.SetContent();
                page.ReleaseContent();
            }

            // Get our newly created document back and return it
            ImageGear.Formats.PDF.ImGearPDFDocument resultDoc = null;
            using (MemoryStream stream = new MemoryStream())
            {
                ImageGear.Formats.ImGearFileFormats.J(_emptyDoc, stream, 0, ImageGear.Formats.ImGearSavingModes.OVERWRITE, ImageGear.Formats.ImGearSavingFormats.PDF, null);
                // The stream is rewound after saving; LoadDocument reads from the current
                // position, which would otherwise be the end.
                stream.Position = 0;
                resultDoc = (ImGearPDFDocument)ImGearFileFormats.LoadDocument(stream, 0, 1);
            }

            return resultDoc;
        }

        /// <summary>
        /// Emits one path: AUC turns its points into path data, GetUserClipElem supplies a clip id,
        /// and E and F are set from the BBox before SvgConverter.BB receives everything. E gets the
        /// BBox values unmapped, while F gets the Left/Top corner mapped through matrixHandler.D;
        /// with no BBox, F is reset to (0, 0) and E keeps what the caller left in it.
        /// </summary>
        private void AddPath(ImageGear.Formats.PDF.ImGearPDEPath path)
        {
            float[] lpPoints = path.AL();
            ImageGear.Formats.PDF.ImGearPDEPathOpFlags paintOp = path.PaintOp;
            ImageGear.Formats.PDF.ImGearPDEGraphicState state = path.GetGState();

            try
            {
                VTC matrixHandler = new VTC(CurrentPage, MatrixStack.ToArray(), path.GetMatrix());
                AUC converter = new AUC(lpPoints, matrixHandler);
                string d = converter.H(_fromAnnotation);
                string clipRef = string.Empty;
                clipRef = GetUserClipElem(path, matrixHandler);

                ImageGear.Formats.PDF.ImGearPDFFixedRect elemRect;
                elemRect = path.GetBBox();
                if (elemRect != null)
                {
                    SvgConverter.E.Left = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(elemRect.Left);
                    SvgConverter.E.Top = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(elemRect.Top);
                    SvgConverter.E.Right = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(elemRect.Right);
                    SvgConverter.E.Bottom = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(elemRect.Bottom);
                    SvgConverter.F = matrixHandler.D(new ImageGear.Formats.PDF.ImGearPDFFixedPoint(elemRect.Left, elemRect.Top), false);
                }
                else
                {
                    SvgConverter.F.X = 0;
                    SvgConverter.F.Y = 0;
                }

                SvgConverter.BB(lpPoints, d, paintOp, state, clipRef, path.KG, path.OG, matrixHandler);
            }
            finally
            {
                // The graphics state is disposed even when conversion throws.
                if (state != null)
                {
                    state.Dispose();
                }
            }
        }

        /// <summary>
        /// Emits one image. ZTC works on the image, the clip id is fetched first, and the image
        /// dictionary goes to SvgConverter.W; when W returns true, SvgConverter.R runs afterwards,
        /// even on failure. The converter results choose the output: a mask with no ImageDataId
        /// goes to QB with the parent graphics state, an ImageDataId goes to RB, and with neither
        /// nothing is emitted.
        /// </summary>
        private void AddImage(ImageGear.Formats.PDF.ImGearPDEImage image)
        {
            VTC matrixHandler = new VTC(CurrentPage, MatrixStack.ToArray(), image.GetMatrix());
            ZTC converter = new ZTC(image, matrixHandler, this);
            string clipRef = GetUserClipElem(image, matrixHandler);
            bool clipChanged = false;
            string maskRef;
            try
            {
                ImageGear.Formats.PDF.ImGearPDFBasDict dict = image.GetDictionary();
                try
                {
                    clipChanged = SvgConverter.W(dict);
                }
                finally
                {
                    if (dict !=null)
                    {
                        dict.Dispose();
                    }
                }
                converter.N();
            }
            finally
            {
                if (clipChanged)
                {
                    SvgConverter.R();
                }
            }
            // A mask id is taken only when the mask has non-empty base64 text; otherwise maskRef
            // stays empty.
            maskRef = string.Empty;
            if (converter.Mask != null)
            {
                if (converter.Mask.ImageBase64 != null)
                {
                    if (converter.Mask.ImageBase64 != string.Empty)
                    {
                        maskRef = GetImageId(converter.Mask);
                    }
                }
            }

            if (converter.Mask != null && string.IsNullOrEmpty(converter.ImageDataId))
            {
                using (ImageGear.Formats.PDF.ImGearPDEGraphicState parentGs = image.GetGState())
                {
                    SvgConverter.QB(converter, clipRef, maskRef, parentGs);
                }
            }
            else if (!string.IsNullOrEmpty(converter.ImageDataId))
            {
                SvgConverter.RB(converter, clipRef, maskRef);
            }
        }

        /// <summary>
        /// Returns the id of the clip path emitted for element's clip, or an empty string when it
        /// has none. Outside reloaded content, an element whose clip holds text is replaced by
        /// element 1 of a temporary document made from it; when that page has fewer than two
        /// elements, element becomes null and no clip is emitted. The temporary element, page and
        /// document are released in the finally block.
        /// </summary>
        private string GetUserClipElem(ImageGear.Formats.PDF.ImGearPDEElement element, VTC matrixHandler)
        {
            ImageGear.Formats.PDF.ImGearPDFDocument emptyDoc = null;
            ImageGear.Formats.PDF.ImGearPDFPage page = null;
            ImageGear.Formats.PDF.ImGearPDEElement textclip = null;
            string lastClipPathRefId = string.Empty;
            try
            {
                if (!_fromContent)
                {
                    if (ElementHasText(element))
                    {
                        emptyDoc = CreateTextDoc(element);
                        emptyDoc.PDFDoc.ZV();
                        page = (ImageGear.Formats.PDF.ImGearPDFPage)emptyDoc.Pages[0];
                        using (ImageGear.Formats.PDF.ImGearPDEContent content = page.GetContent())
                        {
                            if (content.ElementCount > 1)
                            {
                                textclip = content.GetElement(1);
                            }
                        }
                        element = textclip;
                    }
                }

                if (element != null)
                {
                    using (ImageGear.Formats.PDF.ImGearPDEClip clip = element.GetClip())
                    {
                        if (clip != null)
                        {
                            string sOp = clip.S;
                            // Only a clip with at least one member is handed to ITC, whose
                            // LastClipPathName becomes the result.
                            int clipCnt = clip.HH;
                            if (clipCnt > 0)
                            {
                                ITC addClip = new ITC(this, clip);
                                addClip.D(_fromAnnotation);
                                lastClipPathRefId = addClip.LastClipPathName;
                            }
                        }
                    }
                }
            }
            finally
            {
                if (textclip != null)
                {
                    textclip.Dispose();
                }
                if (page != null)
                {
                    page.ReleaseContent();
                    page.Dispose();
                }
                if (emptyDoc != null)
                {
                    emptyDoc.Dispose();
                }
            }

            return lastClipPathRefId;
        }

        /// <summary>
        /// Check whether there are text objects in the element, i.e. whether the clip text exists in the element or not
        /// </summary>
        /// <param name="element">ImGearPDEElement element</param>
        /// <returns>true, if text exists in the element</returns>
        private bool ElementHasText(ImageGear.Formats.PDF.ImGearPDEElement element)
        {
            // Only the clip's direct members and, through ContentHasText, the contents of
            // container and group members are searched; form members are not entered. A missing
            // clip gives false.
            bool hasText = false;

            using (ImageGear.Formats.PDF.ImGearPDEClip clip = element.GetClip())
            {
                if (clip != null)
                {
                    string clipID = clip.S;
                    int clipCnt = 0;

                    clipCnt = clip.HH;

                    if (clipCnt > 0)
                    {
                        for (int i = 0; i < clipCnt; i++)
                        {
                            using (ImageGear.Formats.PDF.ImGearPDEElement clipelement = clip.GetElement(i))
                            {
                                if (clipelement.Type == ImageGear.Formats.PDF.ImGearPDEType.TEXT)
                                {
                                    return true;
                                }
                                else if (clipelement.Type == ImageGear.Formats.PDF.ImGearPDEType.CONTAINER)
                                {
                                    using (ImageGear.Formats.PDF.ImGearPDEContent cont = ((ImageGear.Formats.PDF.ImGearPDEContainer)clipelement).GetContent())
                                    {
                                        hasText = ContentHasText(cont);
                                    }

                                    // A container without text does not stop the loop, so later
                                    // clip members are still searched.
                                    if (hasText)
                                        break;
                                }
                                else if (clipelement.Type == ImageGear.Formats.PDF.ImGearPDEType.GROUP)
                                {
                                    using (ImageGear.Formats.PDF.ImGearPDEContent content = ((ImageGear.Formats.PDF.ImGearPDEGroup)clipelement).GetContent())
                                    {
                                        hasText = ContentHasText(content);
                                    }

                                    if (hasText)
                                        break;
                                }
                            }
                        }
                    }

                return hasText;
                }

                return false;
            }
        }

        /// <summary>
        /// Check whether there are text objects in the content, i.e. whether the clip text exists in the content or not
        /// </summary>
        /// <param name="content">ImGearPDEContent content</param>
        /// <returns>true, if text exists in the content</returns>
        private bool ContentHasText(ImageGear.Formats.PDF.ImGearPDEContent content)
        {
            // Depth-first search through containers and groups that returns at the first TEXT
            // element; forms are not entered. Example: a group holding a container holding text
            // returns true from the innermost call, and each outer level breaks out with that
            // value.
            bool hasText = false;

            for (int i = 0; i < content.ElementCount; ++i)
            {
                using (ImageGear.Formats.PDF.ImGearPDEElement element = content.GetElement(i))
                {
                    if (element.Type == ImageGear.Formats.PDF.ImGearPDEType.TEXT)
                    {
                        return true;
                    }
                    else if (element.Type == ImageGear.Formats.PDF.ImGearPDEType.CONTAINER)
                    {
                        using (ImageGear.Formats.PDF.ImGearPDEContent cont = ((ImageGear.Formats.PDF.ImGearPDEContainer)element).GetContent())
                        {
                            hasText = ContentHasText(cont);
                        }

                        if (hasText)
                            break;
                    }
                    else if (element.Type == ImageGear.Formats.PDF.ImGearPDEType.GROUP)
                    {
                        using (ImageGear.Formats.PDF.ImGearPDEContent cont = ((ImageGear.Formats.PDF.ImGearPDEGroup)element).GetContent())
                        {
                            hasText = ContentHasText(cont);
                        }

                        if (hasText)
                            break;
                    }
                }
            }

            return hasText;
        }

        /// <summary>
        /// Gives identical markup the same id. The key is the element's OuterXml, and a new key
        /// gets element followed by the number of entries so far. Example: the first two distinct
        /// clips get element0 and element1, and a third clip whose markup equals the first gets
        /// element0 again and adds nothing. Both maps grow together here, so as long as entries are
        /// added only here, a count-based id is not handed out twice.
        /// </summary>
        internal string GetElementId(XmlElement element)
        {
            string md5 = element.OuterXml;
            if (!Md5ToSvgElementIdMap.ContainsKey(md5))
            {
                string autoId = "element" + Md5ToSvgElementIdMap.Count;
                Md5ToSvgElementIdMap.Add(md5, autoId);
                SvgElementIdToXml.Add(autoId, element);
            }
            return Md5ToSvgElementIdMap[md5];
        }
        /// <summary>
        /// Same scheme as GetElementId, keyed by base64 text: the first distinct image gets img0,
        /// the next img1, and repeated base64 returns the earlier id.
        /// </summary>
        private string GetImageId(WTC image)
        {
            if (!ImageBase64ToImageId.ContainsKey(image.ImageBase64))
            {
                string autoId = "img" + ImageBase64ToImageId.Count;
                ImageBase64ToImageId.Add(image.ImageBase64, autoId);
                ImageIdToVectorImage.Add(autoId, image);
            }
            return ImageBase64ToImageId[image.ImageBase64];
        }

        /// <summary>
        /// Starts from m.Empty() and sets A and D to fixed 1 before returning m.
        /// </summary>
        internal static ImageGear.Formats.PDF.ImGearPDFFixedMatrix CalculateBaseUm(ImageGear.Formats.PDF.ImGearPDFPage page, ImGearRectangle imageRectangle)
        {
            ImageGear.Formats.PDF.ImGearPDFFixedMatrix m = new ImGearPDFFixedMatrix();
            m.Empty();
            ImGearRotationValues pageRot = page.Rotation;
            if (pageRot == ImGearRotationValues.IGRV_0 || pageRot == ImGearRotationValues.IGRV_180)
            {
                m.A = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(1);
                m.D = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(1);
            }
            else
            {
                m.A = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(1);
                m.D = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(1);
            }
            return m;
        }

        /// <summary>
        /// One stored image: Data holds the raw bytes that FindMatch compares, Id is assigned by
        /// UPC.GetOrAdd as Id plus a counter, and the other fields keep the values given at
        /// creation.
        /// </summary>
        internal class TPC
        {
            internal byte[] Data;
            internal string Base64;
            internal string Id;
            internal string Format;
            internal double Width;
            internal double Height;
        }

        /// <summary>
        /// De-duplicates images in two steps: a key built from size, bit depth, flags and color
        /// component count picks a list, and a byte-for-byte comparison inside that list finds an
        /// exact match.
        /// </summary>
        internal class UPC
        {
            /// <summary>
            /// Shared across all keys, so ids keep rising over the whole store, Id0, Id1 and so on,
            /// whichever list an image lands in.
            /// </summary>
            private int _idCounter;
            internal Dictionary<string, List<WPC.TPC>> ImagesByKey = new Dictionary<string, List<WPC.TPC>>();

            /// <summary>
            /// Returns null when the key has no list or no candidate has identical bytes; nothing
            /// is added.
            /// </summary>
            internal WPC.TPC Find(ImageGear.Formats.PDF.ImGearPDEImage image)
            {
                WPC.TPC found = null;
                string key = GetKey(image);
                if (ImagesByKey.ContainsKey(key))
                {
                    List<WPC.TPC> candidates = ImagesByKey[key];
                    found = FindMatch(candidates, image);
                }
                return found;
            }
            /// <summary>
            /// Returns the stored entry with identical bytes or creates one. For an existing entry
            /// the base64, format, width and height arguments are not applied. Example: two images
            /// with the same key but different bytes both land in one list, as Id0 and Id1.
            /// </summary>
            internal WPC.TPC GetOrAdd(ImageGear.Formats.PDF.ImGearPDEImage image, string base64, string format, double width, double height)
            {
                WPC.TPC result = null;
                string key = GetKey(image);
                if (!ImagesByKey.ContainsKey(key))
                {
                    ImagesByKey.Add(key, new List<WPC.TPC>());
                }
                List<WPC.TPC> candidates = ImagesByKey[key];
                WPC.TPC existing = FindMatch(candidates, image);
                if (existing == null)
                {
                    result = new WPC.TPC();
                    result.Data = image.GetData();
                    int id = _idCounter;
                    _idCounter = id + 1;
                    result.Id = "Id" + id.ToString();
                    result.Base64 = base64;
                    result.Format = format;
                    result.Width = width;
                    result.Height = height;
                    candidates.Add(result);
                }
                else
                {
                    result = existing;
                }
                return result;
            }
            /// <summary>
            /// Linear scan: a candidate qualifies only when the lengths match and every byte
            /// matches, and the first such candidate is returned. result is set before the byte
            /// loop and cleared at the first difference, so a partial match is not returned.
            /// </summary>
            private WPC.TPC FindMatch(List<WPC.TPC> candidates, ImageGear.Formats.PDF.ImGearPDEImage image)
            {
                WPC.TPC result = null;
                byte[] data = image.GetData();
                foreach (WPC.TPC current in candidates)
                {
                    if (data.Length == current.Data.Length)
                    {
                        result = current;
                        for (int i = 0; i < data.Length; i++)
                        {
                            if (data[i] != current.Data[i])
                            {
                                result = null;
                                break;
                            }
                        }
                        if (result != null)
                        {
                            break;
                        }
                    }
                }
                return result;
            }
            /// <summary>
            /// Example: a 100 x 50 image with 8 bits per component and 3 color components gives
            /// w:100 h:50 b:8 f: followed by the flags text and c:3. A null color space is written
            /// as c:0, and the color space is disposed once read.
            /// </summary>
            private string GetKey(ImageGear.Formats.PDF.ImGearPDEImage image)
            {
                ImageGear.Formats.PDF.ImGearPDEImageAttrs attrs = image.GetAttributes();
                ImageGear.Formats.PDF.ImGearPDEColorSpace colorSpace = image.GetColorSpace();
                string result = string.Format("w:{0} h:{1} b:{2} f:{3} c:{4}", new object[]
				{
					attrs.Width.ToString(),
					attrs.Height.ToString(),
					attrs.BitsPerComponent.ToString(),
					attrs.Flags.ToString(),
					((colorSpace != null) ? colorSpace.ColorComponents : 0).ToString()
				});
                if (colorSpace != null)
                {
                    colorSpace.Dispose();
                }
                return result;
            }
        }
        /// <summary>
        /// Collects consecutive elements that share the same OG and KG values into the content of
        /// the temporary _emptyDoc page. The first Add opens the page and calls SvgConverter.X;
        /// FlushIfApplicable saves and reloads the page, walks the copy through ProcessPdfContent
        /// with _fromContent set and calls SvgConverter.Y, so each batch appears between one X/Y
        /// pair.
        /// </summary>
        internal class VPC
        {
            /// <summary>
            /// PDF text render mode 3 draws neither fill nor stroke; text in that mode is not
            /// added.
            /// </summary>
            private const int InvisibleRenderMode = 3;

            private WPC _owner;
            private ImageGear.Formats.PDF.ImGearPDEContent _content;
            /// <summary>
            /// OG and KG of the current batch, set when a batch opens; both are 0 before the first
            /// one.
            /// </summary>
            private double _currentOG;
            private double _currentKG;
            /// <summary>
            /// Insert position in the batch page; each flush resets it to 0.
            /// </summary>
            private int _elementIndex;
            public VPC(WPC owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// An element whose OG or KG differs from the current batch flushes it first, so one
            /// batch does not mix values. Example: a batch holds elements with OG 1; an element
            /// with OG 0.5 flushes it and opens a new batch at 0.5. Invisible text still opens a
            /// batch when none is open, but is not inserted.
            /// </summary>
            public void Add(ImageGear.Formats.PDF.ImGearPDEElement element)
            {
                double oh = element.OG;
                double lh = element.KG;
                if(oh != _currentOG || lh != _currentKG)
                {
                    FlushIfApplicable();
                }

                if (_owner._emptyDoc == null)
                {
                    _owner.CreateImagingDocument();
                    ImageGear.Formats.PDF.ImGearPDFPage page = (ImageGear.Formats.PDF.ImGearPDFPage)_owner._emptyDoc.Pages[0];
                    _content = page.GetContent();
                    _owner.SvgConverter.X(element, "");
                    _currentOG = oh;
                    _currentKG = lh;
                }

                // Text whose GetState(RUN, 0) render mode is 3 is dropped; every other element is
                // appended at the next index.
                ImageGear.Formats.PDF.ImGearPDEText text = element as ImageGear.Formats.PDF.ImGearPDEText;
                if (text != null)
                {
                    if (text.GetState(ImageGear.Formats.PDF.ImGearPDETextFlags.RUN, 0).RenderMode != InvisibleRenderMode)
                    {
                        _content.AddElement(_elementIndex++, element);
                        return;
                    }
                }
                else
                {
                    _content.AddElement(_elementIndex++, element);
                }
            }
            /// <summary>
            /// Does nothing when no batch is open. Otherwise it commits the page, saves and reloads
            /// it, then walks the copy. _emptyDoc is disposed and nulled before the walk, so any
            /// Add made during it opens a fresh batch instead of writing into the saved one.
            /// </summary>
            public void FlushIfApplicable()
            {
                if (_owner._emptyDoc != null)
                {
                    ImageGear.Formats.PDF.ImGearPDFPage page = (ImageGear.Formats.PDF.ImGearPDFPage)_owner._emptyDoc.Pages[0];
                    page.SetContent();
                    page.ReleaseContent();
                    if (_content != null)
                    {
                        _content.Dispose();
                        _content = null;
                    }
                    ImageGear.Formats.PDF.ImGearPDFDocument flushedDoc = null;
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        ImageGear.Formats.ImGearFileFormats.J(_owner._emptyDoc, memoryStream, 0, ImageGear.Formats.ImGearSavingModes.OVERWRITE, ImageGear.Formats.ImGearSavingFormats.PDF, null);
                        memoryStream.Position = 0L;
                        flushedDoc = (ImageGear.Formats.PDF.ImGearPDFDocument)ImageGear.Formats.ImGearFileFormats.LoadDocument(memoryStream, 0, 1);
                    }
                    _owner._emptyDoc.Dispose();
                    _owner._emptyDoc = null;
                    flushedDoc.PDFDoc.ZV();
                    // With _fromContent set, the walk sends paths straight to AddPath and skips
                    // text instead of buffering them again; the flag is cleared afterwards.
                    _owner._fromContent = true;
                    _owner.ProcessPdfContent(flushedDoc);
                    // Closes the X opened by the Add that started this batch.
                    _owner.SvgConverter.Y();
                    _owner._fromContent = false;
                    flushedDoc.Dispose();
                    _elementIndex = 0;
                }
            }
            /// <summary>
            /// Tests content against the current batch's OG and KG.
            /// </summary>
            public bool CheckContent(ImageGear.Formats.PDF.ImGearPDEContent content)
            {
                return CheckContent(content, _currentOG, _currentKG);
            }
            /// <summary>
            /// PATH is not listed, so content holding any path is not buffered as a whole, though
            /// ProcessPdfContent buffers single paths through Add.
            /// </summary>
            private bool IsBufferableType(ImageGear.Formats.PDF.ImGearPDEType type)
            {
                switch (type)
                {
                    case ImageGear.Formats.PDF.ImGearPDEType.TEXT:
                    case ImageGear.Formats.PDF.ImGearPDEType.FORM:
                    case ImageGear.Formats.PDF.ImGearPDEType.CONTAINER:
                    case ImageGear.Formats.PDF.ImGearPDEType.GROUP:
                        return true;
                }
                return false;
            }
            /// <summary>
            /// Content is bufferable when its Type is 0, each non-null element is of a bufferable
            /// type, each element's OG and KG times the inherited og and kg equal the batch values,
            /// and nested forms, containers and groups pass the same test with those products.
            /// result turns true only at a TEXT element at this level, so empty content, or content
            /// holding only nested forms, containers or groups, returns false even when they pass.
            /// Example: with the batch at OG 1, an element with OG 0.5 under og 1 gives 0.5 and
            /// fails.
            /// </summary>
            private bool CheckContent(ImageGear.Formats.PDF.ImGearPDEContent content, double og, double kg)
            {
                if (content == null || content.Type != 0)
                {
                    return false;
                }
                bool result = false;
                for (int i = 0; i < content.ElementCount; i++)
                {
                    using (ImageGear.Formats.PDF.ImGearPDEElement element = content.GetElement(i))
                    {
                        if (element == null)
                        {
                            continue;
                        }
                        ImageGear.Formats.PDF.ImGearPDEType type = element.Type;
                        if (!IsBufferableType(type))
                        {
                            return false;
                        }
                        double num = element.OG * og;
                        double num2 = element.KG * kg;
                        if (num != _currentOG || num2 != _currentKG)
                        {
                            return false;
                        }
                        if (type == ImageGear.Formats.PDF.ImGearPDEType.CONTAINER)
                        {
                            using (ImageGear.Formats.PDF.ImGearPDEContent inner = (element as ImageGear.Formats.PDF.ImGearPDEContainer).GetContent())
                            {
                                if (!CheckContent(inner, num, num2))
                                {
                                    return false;
                                }
                                continue;
                            }
                        }
                        if (type == ImageGear.Formats.PDF.ImGearPDEType.FORM)
                        {
                            using (ImageGear.Formats.PDF.ImGearPDEContent inner = (element as ImageGear.Formats.PDF.ImGearPDEForm).GetContent())
                            {
                                if (!CheckContent(inner, num, num2))
                                {
                                    return false;
                                }
                                continue;
                            }
                        }
                        if (type == ImageGear.Formats.PDF.ImGearPDEType.GROUP)
                        {
                            using (ImageGear.Formats.PDF.ImGearPDEContent inner = (element as ImageGear.Formats.PDF.ImGearPDEGroup).GetContent())
                            {
                                if (!CheckContent(inner, num, num2))
                                {
                                    return false;
                                }
                                continue;
                            }
                        }
                        result = true;
                    }
                }
                return result;
            }
        }
    }
}
