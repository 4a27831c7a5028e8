/*
 * Converts one PDF page into an SVG document. Export paints a background rectangle for the crop
 * box, walks the page's content tree through RenderContent, renders the enabled annotations, and
 * then hands the collected fonts, resources and cached images to the PdfXmlWriter before saving.
 * Runs of text-bearing elements are not written one by one: ElementBatch copies them into a
 * scratch template document, saves and reloads it, converts its text to paths and renders the
 * result in a flattened mode. Nested forms are tracked with a matrix stack and a stack of clip
 * bounds, which must be pushed and popped in pairs around each form. Clip paths, resources and
 * images are deduplicated through dictionaries keyed by markup, name or pixel data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using App.Pdf;
using ImageGear.Formats.PDF.ToSVG;

namespace Core
{
    internal sealed partial class SvgPageExporter
    {
        /// <summary>
        /// Second value fed into the SVG id format in GetSvgElementId, so ids from exporters with
        /// different indexes differ even when their counters match.
        /// </summary>
        internal int documentIndex;
        /// <summary>
        /// Page being exported; Export sets it, and every PageMatrix built in this class reads it.
        /// </summary>
        internal ImageGear.Formats.PDF.ImGearPDFPage page;
        /// <summary>
        /// True only while ElementBatch.Flush renders its round-tripped batch. In that mode
        /// RenderContent drops text, draws paths directly and skips the per-content
        /// ColorSpaceWriter push, and GetClipId skips its text-to-path conversion.
        /// </summary>
        private bool renderingFlattened;
        /// <summary>
        /// Set for each annotation pass in RenderAnnotations and cleared in its finally; passed to
        /// PathWriter and SvgContentWriter when they build path and clip data.
        /// </summary>
        private bool renderingAnnotation;
        /// <summary>
        /// Scratch document loaded from the embedded template. A non-null value means a batch is
        /// open: ElementBatch.AddElement loads it on demand, Flush saves and disposes it, and
        /// CreateElementDocument replaces it and then disposes it.
        /// </summary>
        private ImageGear.Formats.PDF.ImGearPDFDocument templateDocument;
        /// <summary>
        /// Created once per Export call, after the background rectangle is added and before any
        /// content is rendered.
        /// </summary>
        private ElementBatch elementBatch;
        internal PdfXmlWriter writer = new PdfXmlWriter();
        /// <summary>
        /// svgIdByMarkup maps an element's OuterXml to its id, and svgElementsById maps that id
        /// back to the element. GetSvgElementId fills both together, so they always hold the same
        /// number of entries.
        /// </summary>
        internal Dictionary<string, string> svgIdByMarkup = new Dictionary<string, string>();
        internal Dictionary<string, XmlElement> svgElementsById = new Dictionary<string, XmlElement>();
        /// <summary>
        /// Same pairing for image resources, keyed by ResourceInfo.Name, filled by GetResourceId
        /// and written out at the end of Export.
        /// </summary>
        internal Dictionary<string, string> resourceIdByKey = new Dictionary<string, string>();
        internal Dictionary<string, ResourceInfo> resourcesById = new Dictionary<string, ResourceInfo>();
        /// <summary>
        /// Form matrices of the forms currently being rendered, innermost on top. Each PageMatrix
        /// receives a snapshot of it through ToArray, and every push in RenderContent or
        /// RenderAnnotations has a matching pop after the form's content is written.
        /// </summary>
        internal Stack<ImageGear.Formats.PDF.ImGearPDFFixedMatrix> matrixStack = new Stack<ImageGear.Formats.PDF.ImGearPDFFixedMatrix>();
        /// <summary>
        /// Device-space bounds of the enclosing form clips, each already intersected with its
        /// parent. IsVisible tests elements against the top entry.
        /// </summary>
        internal Stack<ImageGear.Core.ImGearDoubleRectangle> clipBoundsStack = new Stack<ImageGear.Core.ImGearDoubleRectangle>();
        /// <summary>
        /// Shared across the whole page so identical image data is stored once; Export writes its
        /// entries after rendering.
        /// </summary>
        internal ImageResourceCache imageCache = new ImageResourceCache();

        /// <summary>
        /// A method that converts a PDF page object stream to an SVG stream.
        /// </summary>
        /// <param name="pdfPage">The PDF page to be converted.</param>
        /// <param name="stream">The file stream the generated SVG will use as its destination.</param>
        /// <param name="options">Options for content serialization in the SVG.</param>
        public bool Export(ImageGear.Formats.PDF.ImGearPDFPage pdfPage, Stream stream, SvgExportOptions options)
        {
            // The processing flag is set before any work and cleared in the outer finally, so it
            // is reset whether Export returns or throws.
            ImageGear.Core.ImGearLicense.SetProcessing(true);
            bool result = false;
            try
            {
                // Paired with the RestoreColorProfiles call after the SVG is saved.
                this.writer.ApplyColorProfiles();
                this.renderingFlattened = false;
                this.page = pdfPage;
                this.writer.Page = pdfPage;

                // A null options argument falls back to a default SvgExportOptions, which
                // RenderAnnotations later reads for its feature flags.
                if (options == null)
                {
                    options = new SvgExportOptions();
                }
                // The crop box corners are converted to fixed point and mapped to device space, so
                // the background rectangle covers the visible page area. The page matrix is built
                // with null as its third argument, unlike the identity or element matrices passed
                // elsewhere.
                ImageGear.Core.ImGearRectangle cropRectangle = pdfPage.CropRectangle;
                PageMatrix pageMatrix = new PageMatrix(this.page, this.matrixStack.ToArray(), null);
                ImageGear.Formats.PDF.ImGearPDFFixedPoint topLeft = new ImageGear.Formats.PDF.ImGearPDFFixedPoint(ImageGear.Formats.PDF.ImGearPDF.IntToFixed(cropRectangle.Left), ImageGear.Formats.PDF.ImGearPDF.IntToFixed(cropRectangle.Top));
                ImageGear.Formats.PDF.ImGearPDFFixedPoint bottomRight = new ImageGear.Formats.PDF.ImGearPDFFixedPoint(ImageGear.Formats.PDF.ImGearPDF.IntToFixed(cropRectangle.Right), ImageGear.Formats.PDF.ImGearPDF.IntToFixed(cropRectangle.Bottom));
                // The batch must exist before RenderContent or RenderAnnotations run, because both
                // call into it for text, forms, containers and groups.
                this.elementBatch = new ElementBatch(this);
                ImageGear.Core.ImGearDoublePoint deviceTopLeft = pageMatrix.ToDevicePoint(topLeft, false);
                ImageGear.Core.ImGearDoublePoint deviceBottomRight = pageMatrix.ToDevicePoint(bottomRight, false);
                this.writer.AddColoredRectangle(options, deviceTopLeft, deviceBottomRight);
                // When GetContent yields null, the page is exported as a single raster image
                // instead of vector elements, and no annotations are rendered.
                using (ImageGear.Formats.PDF.ImGearPDEContent content = pdfPage.GetContent())
                {
                    if (content != null)
                    {
                        // Page content is released after rendering and before annotations are
                        // drawn, so annotations are rendered after the page content through their
                        // own appearance forms.
                        RenderContent(null, content, pdfPage);
                        pdfPage.ReleaseContent();
                        RenderAnnotations(options);
                    }
                    else
                    {
                        // Rasterization fallback: the PDF filter's X and Y resolution are saved
                        // and forced to 72, so one pixel matches one PDF unit. They are restored
                        // in the finally even when rasterizing fails.
                        ImageGear.Formats.ImGearFormatParameters parameters = ImageGear.Formats.ImGearFileFormats.Filters.Get(ImageGear.Formats.ImGearFormats.PDF).Parameters;
                        int resolutionX = (int)parameters.GetByName(ResourceStrings.ResolutionXParameter()).Value;
                        int resolutionY = (int)parameters.GetByName(ResourceStrings.ResolutionYParameter()).Value;
                        parameters.GetByName(ResourceStrings.ResolutionXParameter()).Value = 72;
                        parameters.GetByName(ResourceStrings.ResolutionYParameter()).Value = 72;
                        try
                        {
                            ImageGear.Core.ImGearPage rasterPage = pdfPage.Rasterize();
                            // The raster page is appended at offset 0,0 into the writer's current
                            // element.
                            this.writer.AppendImageData(this.writer.CurrentElement, rasterPage, 0, 0);
                        }
                        catch (Exception)
                        {
                            // Any rasterization failure is reported as a BadArgument
                            // ImGearException carrying the rasterize-failed message.
                            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BadArgument, ResourceStrings.RasterizeFailedMessage());
                        }
                        finally
                        {
                            parameters.GetByName(ResourceStrings.ResolutionXParameter()).Value = resolutionX;
                            parameters.GetByName(ResourceStrings.ResolutionYParameter()).Value = resolutionY;
                        }
                    }
                }
                // Collected resources are appended only after all content and annotations are
                // done, because clip paths, masks and images are registered as they are met.
                this.writer.AddFontResources(this.svgElementsById);
                this.writer.AddResourceImages(this.resourcesById);
                this.writer.AddCachedImages(this.imageCache.imagesByKey);
                // result becomes true only after Save returns; any earlier exception propagates to
                // the caller.
                this.writer.Save(stream);
                result = true;

                // Flush and CreateElementDocument clear templateDocument, so it is normally
                // null here.
                if (this.templateDocument != null)
                    this.templateDocument.Dispose();

                this.writer.RestoreColorProfiles();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                ImageGear.Core.ImGearLicense.SetProcessing(false);
            }

            return result;
        }

        /// <summary>
        /// Wraps a device-space rectangle in a clipPath element holding one rect and returns its
        /// shared id. GetSvgElementId reuses the id when an identical clipPath was registered
        /// before, so forms with equal bounds share one clip path.
        /// </summary>
        private string RegisterClipRectangle(ImageGear.Core.ImGearDoubleRectangle rectangle)
        {
            // Both elements are created in the namespace of the writer's document but are not
            // attached to its tree here. GetSvgElementId keeps them in svgElementsById, which
            // Export passes to AddFontResources.
            XmlElement clipPath = this.writer.Document.CreateElement(ResourceStrings.ClipPathElement(), this.writer.Document.DocumentElement.NamespaceURI);

            XmlElement rect = this.writer.Document.CreateElement(ResourceStrings.RectElement(), this.writer.Document.DocumentElement.NamespaceURI);
            // Coordinates are formatted with the invariant culture, so a locale with a decimal
            // comma cannot change the markup. This also matters because the markup text is the
            // deduplication key.
            rect.SetAttribute(ResourceStrings.XAttribute(), rectangle.Left.ToString(ResourceStrings.NumberFormat(), System.Globalization.CultureInfo.InvariantCulture));
            rect.SetAttribute(ResourceStrings.YAttribute(), rectangle.Top.ToString(ResourceStrings.NumberFormat(), System.Globalization.CultureInfo.InvariantCulture));
            rect.SetAttribute(ResourceStrings.WidthAttribute(), rectangle.Width.ToString(ResourceStrings.NumberFormat(), System.Globalization.CultureInfo.InvariantCulture));
            rect.SetAttribute(ResourceStrings.HeightAttribute(), rectangle.Height.ToString(ResourceStrings.NumberFormat(), System.Globalization.CultureInfo.InvariantCulture));

            clipPath.AppendChild(rect);

            return GetSvgElementId(clipPath);
        }

        /// <summary>
        /// Computes the device-space bounds of the form's bounding box under transform, narrows
        /// them to the enclosing clip if one is active, pushes the result and returns a clipPath id
        /// for it. Every call must be balanced by PopFormClip once the form's content is written.
        /// For example, form bounds of 0..100 by 0..50 inside a parent clip of 20..200 by 10..30
        /// push 20..100 by 10..30.
        /// </summary>
        private string PushFormClip(ImageGear.Formats.PDF.ImGearPDEForm form, PageMatrix transform)
        {
            ImageGear.Formats.PDF.ImGearPDFFixedRect boundingBox = form.GetBBox();
            ImageGear.Core.ImGearDoubleRectangle bounds = TransformBounds(boundingBox, transform);
            if (this.clipBoundsStack.Count > 0)
            {
                ImageGear.Core.ImGearDoubleRectangle parentBounds = this.clipBoundsStack.Peek();
                bounds = IntersectRectangles(bounds, parentBounds);
            }

            this.clipBoundsStack.Push(bounds);

            return RegisterClipRectangle(bounds);
        }

        /// <summary>
        /// Closed-interval overlap test that expects Left&lt;=Right and Top&lt;=Bottom, as
        /// TransformBounds produces. Rectangles that only share an edge count as intersecting, for
        /// example Right 10 against Left 10.
        /// </summary>
        private bool Intersects(ImageGear.Core.ImGearDoubleRectangle first, ImageGear.Core.ImGearDoubleRectangle second)
        {
            if (first.Left > second.Right || first.Right < second.Left || first.Top > second.Bottom || first.Bottom < second.Top)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes the clip pushed by the matching PushFormClip; calling it without a prior push
        /// makes Stack.Pop throw InvalidOperationException.
        /// </summary>
        private void PopFormClip()
        {
            this.clipBoundsStack.Pop();
        }

        /// <summary>
        /// Culls elements whose transformed bounding box misses the innermost form clip. With no
        /// form clip active, or when the transformed bounds are empty, the element is treated as
        /// visible and is still rendered.
        /// </summary>
        private bool IsVisible(ImageGear.Formats.PDF.ImGearPDEElement element, PageMatrix transform)
        {
            if (this.clipBoundsStack.Count > 0)
            {
                ImageGear.Formats.PDF.ImGearPDFFixedRect boundingBox = element.GetBBox();
                ImageGear.Core.ImGearDoubleRectangle bounds = TransformBounds(boundingBox, transform);
                if (bounds.IsEmpty())
                {
                    return true;
                }

                ImageGear.Core.ImGearDoubleRectangle clipBounds = this.clipBoundsStack.Peek();
                return Intersects(clipBounds, bounds);
            }
            return true;
        }

        /// <summary>
        /// Renders each annotation's appearance as a form when its annotation feature is enabled in
        /// options and, for widgets, its AcroForm feature is enabled too. Widget subtypes are told
        /// apart by runtime class in the order listed, and any widget that is none of the six
        /// listed classes is treated as a signature.
        /// </summary>
        private void RenderAnnotations(SvgExportOptions options)
        {
            // The count is read once before the loop, so annotations added during rendering are
            // not visited.
            for (int count = this.page.GetNativePage().CountAnnotations(), index = 0; index < count; index++)
            {
                ImageGear.Formats.PDF.ImGearPDFAnnotation annotation = this.page.GetNativePage().GetAnnotationAt(index);
                try
                {
                    renderingAnnotation = true;
                    ImGearPDFToSVGAnnotationFeatures annotationFeature;
                    // 3D annotations are matched by comparing the type string with a resource
                    // string rather than by enum member name.
                    if (annotation.Type.String == ResourceStrings.Annotation3DType())
                    {
                        annotationFeature = ImGearPDFToSVGAnnotationFeatures.Annot3D;
                    }
                    else if (Enum.IsDefined(typeof(ImGearPDFToSVGAnnotationFeatures), annotation.Type.String))
                    {
                        // Enum.Parse maps the annotation type by enum member name. A name with no
                        // matching member is skipped; the finally below still runs for it.
                        annotationFeature = (ImGearPDFToSVGAnnotationFeatures)Enum.Parse(typeof(ImGearPDFToSVGAnnotationFeatures), annotation.Type.String);
                    }
                    else
                    {
                        continue;
                    }

                    // A feature counts as enabled only when all of its bits are set in the options
                    // mask.
                    if ((options.GetAnnotationFeatures() & annotationFeature) == annotationFeature)
                    {
                        ImGearPDFToSVGAcroformFeatures acroFormFeature = ImGearPDFToSVGAcroformFeatures.None;
                        if (annotationFeature == ImGearPDFToSVGAnnotationFeatures.Widget)
                        {
                            if (annotation is ImageGear.Formats.PDF.PushButtonWidgetAnnotation)
                            {
                                acroFormFeature = ImGearPDFToSVGAcroformFeatures.PushButton;
                            }
                            else if (annotation is ImageGear.Formats.PDF.RadioButtonWidgetAnnotation)
                            {
                                acroFormFeature = ImGearPDFToSVGAcroformFeatures.RadioButton;
                            }
                            else if (annotation is ImageGear.Formats.PDF.CheckBoxWidgetAnnotation)
                            {
                                acroFormFeature = ImGearPDFToSVGAcroformFeatures.Checkbox;
                            }
                            else if (annotation is ImageGear.Formats.PDF.TextBoxWidgetAnnotation)
                            {
                                acroFormFeature = ImGearPDFToSVGAcroformFeatures.Text;
                            }
                            else if (annotation is ImageGear.Formats.PDF.ComboBoxWidgetAnnotation)
                            {
                                acroFormFeature = ImGearPDFToSVGAcroformFeatures.ComboBox;
                            }
                            else if (annotation is ImageGear.Formats.PDF.ListBoxWidgetAnnotation)
                            {
                                acroFormFeature = ImGearPDFToSVGAcroformFeatures.ListBox;
                            }
                            else
                            {
                                acroFormFeature = ImGearPDFToSVGAcroformFeatures.Signature;
                            }
                        }

                        // Non-widget annotations reach this check with None, while widgets must
                        // have their subtype's bit enabled.
                        if ((options.GetAcroFormFeatures() & acroFormFeature) == acroFormFeature)
                        {
                            // The form built from the annotation appearance can be null, in which
                            // case nothing is drawn for the annotation.
                            using (ImageGear.Formats.PDF.ImGearPDEForm form = this.page.GetNativePage().Document.CreateFormFromAnnotation(annotation))
                            {
                                if (form != null)
                                {
                                    using (ImageGear.Formats.PDF.ImGearPDEContent content = form.GetContent())
                                    {
                                        try
                                        {
                                            // The writer's clip rectangle and origin are reset
                                            // before each annotation so that values from the
                                            // previous element do not carry over.
                                            this.writer.ClipRectangle.Empty();
                                            this.writer.Origin = new ImageGear.Core.ImGearDoublePoint(0, 0);
                                            // A form whose content qualifies for batching is added
                                            // to the open batch. The continue still runs the
                                            // finally below, so the batch is flushed before the
                                            // next annotation.
                                            if (this.elementBatch.CanBatchContent(content))
                                            {
                                                this.elementBatch.AddElement(form);
                                                continue;
                                            }
                                            this.elementBatch.Flush();

                                            if (content == null)
                                            {
                                                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BadArgument, ResourceStrings.MissingContentMessage());
                                            }
                                            // The form matrix is combined with the inverse of the
                                            // appearance matrix from GetMatrix. The product is
                                            // used only to build the PageMatrix for the clip
                                            // bounds, while matrixStack still receives the plain
                                            // form matrix.
                                            ImageGear.Formats.PDF.ImGearPDFFixedMatrix formMatrix = form.GetFormMatrix();
                                            double[,] formValues = ToMatrix(formMatrix);
                                            ImageGear.Formats.PDF.ImGearPDFFixedMatrix appearanceMatrix = form.GetMatrix();
                                            double[,] inverse = PageMatrix.Invert(ToMatrix(appearanceMatrix));
                                            double[,] combined = PageMatrix.Concatenate(formValues, inverse);
                                            // The fixed-point A, B, C, D, H and V are taken from
                                            // the 3x3 product in the layout ToMatrix uses: rows 0
                                            // and 1 hold the linear part and row 2 the
                                            // translation.
                                            ImageGear.Formats.PDF.ImGearPDFFixedMatrix adjusted = new ImageGear.Formats.PDF.ImGearPDFFixedMatrix();
                                            adjusted.A = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(combined[0, 0]);
                                            adjusted.B = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(combined[0, 1]);
                                            adjusted.C = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(combined[1, 0]);
                                            adjusted.D = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(combined[1, 1]);
                                            adjusted.H = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(combined[2, 0]);
                                            adjusted.V = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(combined[2, 1]);
                                            PageMatrix transform = new PageMatrix(this.page, this.matrixStack.ToArray(), adjusted);
                                            // The clip is computed before formMatrix is pushed, so
                                            // this form's own placement enters the clip transform
                                            // only through the adjusted matrix.
                                            string clipId = PushFormClip(form, transform);
                                            this.matrixStack.Push(formMatrix);
                                            this.writer.BeginElement(form, clipId);
                                            RenderContent(form, content, this.page);
                                            this.writer.EndElement();
                                            this.matrixStack.Pop();
                                            PopFormClip();
                                        }
                                        finally
                                        {
                                            // Flushing after every annotation keeps batched
                                            // annotation content from merging with the next
                                            // annotation or staying open when the loop ends.
                                            this.elementBatch.Flush();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Widget annotations are not disposed here. Every other annotation object is
                    // disposed after its pass, including those skipped by continue.
                    renderingAnnotation = false;
                    if (!(annotation is ImageGear.Formats.PDF.WidgetAnnotation))
                    {
                        annotation.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Walks the elements of one content stream in order and dispatches each by type. Text, and
        /// paths outside flattened mode, go to the batch; images and shadings flush the batch and
        /// are drawn directly; forms, containers and groups are either batched whole or rendered
        /// recursively inside their own SVG element. parentElement is read only by shading.
        /// Color-space state is pushed on entry and popped in reverse order in the finally, where
        /// the batch is also flushed so that no batch outlives the content that started it.
        /// </summary>
        private void RenderContent(ImageGear.Formats.PDF.ImGearPDEElement parentElement, ImageGear.Formats.PDF.ImGearPDEContent content, ImageGear.Formats.PDF.ImGearPDFPage pdfPage)
        {
            // In flattened mode the ColorSpaceWriter push is skipped; the flag is stored so the
            // finally pops only when a push was made.
            bool pushColorSpaces = !this.renderingFlattened;
            if (pushColorSpaces)
            {
                this.writer.ColorSpaceWriter.PushColorSpaces(content);
            }

            this.writer.PushColorSpaces(content);

            this.writer.ApplyCurrentColorSpaces();
            try
            {
                // An element matrix with A and D set to fixed 1 yields a transform from the
                // stacked form matrices, used here for visibility tests and nested form clips.
                ImageGear.Formats.PDF.ImGearPDFFixedMatrix identity = new ImageGear.Formats.PDF.ImGearPDFFixedMatrix();
                identity.A = identity.D = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(1);
                PageMatrix transform = new PageMatrix(this.page, this.matrixStack.ToArray(), identity);
                for (int index = 0; index < content.ElementCount; index++)
                {
                    // Null elements and those outside the current form clip are skipped before any
                    // writer state is touched.
                    using (ImageGear.Formats.PDF.ImGearPDEElement element = content.GetElement(index))
                    {
                        if (element == null)
                            continue;

                        if (!IsVisible(element, transform))
                            continue;

                        ImageGear.Formats.PDF.ImGearPDEType elementType = element.Type;

                        // The writer's clip and origin are reset for each element; RenderPath and
                        // RenderShading then overwrite them for their own element.
                        this.writer.ClipRectangle.Empty();
                        this.writer.Origin = new ImageGear.Core.ImGearDoublePoint(0, 0);

                        switch (elementType)
                        {
                            case ImageGear.Formats.PDF.ImGearPDEType.TEXT:
                                // Flattened mode drops text elements; text is batched only outside
                                // that mode.
                                if (this.renderingFlattened)
                                {
                                    break;
                                }
                                this.elementBatch.AddElement(element);
                                break;
                            case ImageGear.Formats.PDF.ImGearPDEType.PATH:
                                // In flattened mode the path at index 0 of each content is
                                // skipped, and the remaining paths are drawn one by one with
                                // RenderPath instead of being batched.
                                if (this.renderingFlattened && index == 0)
                                {
                                    break;
                                }

                                if (!this.renderingFlattened)
                                {
                                    this.elementBatch.AddElement(element);
                                }
                                else
                                {
                                    ImageGear.Formats.PDF.ImGearPDEPath path = (ImageGear.Formats.PDF.ImGearPDEPath)element;
                                    RenderPath(path);
                                }
                                break;
                            case ImageGear.Formats.PDF.ImGearPDEType.IMAGE:
                                {
                                    // Images and shadings cannot be batched, so any open batch is
                                    // flushed first to keep the output in paint order.
                                    this.elementBatch.Flush();
                                    ImageGear.Formats.PDF.ImGearPDEImage image = (ImageGear.Formats.PDF.ImGearPDEImage)element;
                                    RenderImage(image);
                                    break;
                                }
                            case ImageGear.Formats.PDF.ImGearPDEType.FORM:
                                {
                                    ImageGear.Formats.PDF.ImGearPDEForm form = (ImageGear.Formats.PDF.ImGearPDEForm)element;
                                    using (ImageGear.Formats.PDF.ImGearPDEContent formContent = form.GetContent())
                                    {
                                        // A form whose whole content tree can join the batch is
                                        // added as a single element. Otherwise the batch is
                                        // flushed and the form is rendered recursively with its
                                        // own clip and matrix.
                                        if (this.elementBatch.CanBatchContent(formContent))
                                        {
                                            this.elementBatch.AddElement(element);
                                            break;
                                        }
                                        this.elementBatch.Flush();

                                        // Null content raises a BadArgument error. The check comes
                                        // after CanBatchContent, which already returns false for
                                        // null.
                                        if (formContent == null)
                                        {
                                            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BadArgument, ResourceStrings.MissingContentMessage());
                                        }
                                        ImageGear.Formats.PDF.ImGearPDFFixedMatrix formMatrix = form.GetFormMatrix();
                                        // PushFormClip uses the transform built before formMatrix
                                        // is pushed. The clip and matrix pushed here are both
                                        // popped once the nested content has been rendered.
                                        string clipId = PushFormClip(form, transform);

                                        this.matrixStack.Push(formMatrix);
                                        this.writer.BeginElement(form, clipId);
                                        RenderContent(form, formContent, pdfPage);
                                        this.writer.EndElement();
                                        PopFormClip();
                                        this.matrixStack.Pop();
                                    }
                                    break;
                                }
                            case ImageGear.Formats.PDF.ImGearPDEType.SHADING:
                                {
                                    this.elementBatch.Flush();
                                    ImageGear.Formats.PDF.ImGearPDEShading shading = (ImageGear.Formats.PDF.ImGearPDEShading)element;
                                    RenderShading(parentElement, shading);
                                    break;
                                }
                            case ImageGear.Formats.PDF.ImGearPDEType.CONTAINER:
                                {
                                    // Container content is disposed in an explicit finally, so it
                                    // is released both on the break taken after batching and after
                                    // recursion.
                                    ImageGear.Formats.PDF.ImGearPDEContainer container = (ImageGear.Formats.PDF.ImGearPDEContainer)element;
                                    ImageGear.Formats.PDF.ImGearPDEContent containerContent = container.GetContent();
                                    try
                                    {
                                        if (this.elementBatch.CanBatchContent(containerContent))
                                        {
                                            this.elementBatch.AddElement(element);
                                            break;
                                        }
                                        this.elementBatch.Flush();

                                        if (containerContent == null)
                                        {
                                            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BadArgument, ResourceStrings.MissingContentMessage());
                                        }

                                        // Containers and groups get a wrapping element with no
                                        // clip, and they leave the matrix and clip stacks
                                        // untouched.
                                        this.writer.BeginElement(container, ResourceStrings.NoClipId());
                                        RenderContent(element, containerContent, pdfPage);
                                        this.writer.EndElement();
                                    }
                                    finally
                                    {
                                        if (containerContent != null)
                                            containerContent.Dispose();
                                    }
                                    break;
                                }
                            case ImageGear.Formats.PDF.ImGearPDEType.GROUP:
                                {
                                    ImageGear.Formats.PDF.ImGearPDEGroup group = (ImageGear.Formats.PDF.ImGearPDEGroup)element;
                                    using (ImageGear.Formats.PDF.ImGearPDEContent groupContent = group.GetContent())
                                    {
                                        if (this.elementBatch.CanBatchContent(groupContent))
                                        {
                                            this.elementBatch.AddElement(element);
                                            break;
                                        }
                                        this.elementBatch.Flush();

                                        if (groupContent == null)
                                        {
                                            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BadArgument, ResourceStrings.MissingContentMessage());
                                        }

                                        this.writer.BeginElement(group, ResourceStrings.NoClipId());
                                        RenderContent(element, groupContent, pdfPage);
                                        this.writer.EndElement();
                                    }
                                    break;
                                }
                        }
                    }
                }
            }
            finally
            {
                // The flush runs before color spaces are popped, so flattened batch content is
                // rendered while this content's color spaces are still active.
                this.elementBatch.Flush();

                // The profile restore and the two pops mirror the pushes at the top of the method,
                // in reverse order.
                this.writer.RestoreColorProfiles();
                this.writer.PopColorSpaces();
                if (pushColorSpaces)
                {
                    this.writer.ColorSpaceWriter.PopColorSpaces();
                }
            }
        }

        /// <summary>
        /// Expands a fixed-point PDF matrix into a 3x3 double array. Rows 0 and 1 hold the linear
        /// terms and row 2 holds the translation H and V, with a third column of 0, 0, 1. This is
        /// the layout that PageMatrix.Invert and Concatenate receive.
        /// </summary>
        private double[,] ToMatrix(ImageGear.Formats.PDF.ImGearPDFFixedMatrix matrix)
        {
            return new double[,]{
            { ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(matrix.A), ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(matrix.B), 0 },
            { ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(matrix.C), ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(matrix.D), 0 },
            { ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(matrix.H), ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(matrix.V), 1 },
            };
        }

        /// <summary>
        /// Maps all four corners of a PDF rectangle through transform and returns their
        /// axis-aligned envelope, so rotations or flips still yield Left&lt;=Right and
        /// Top&lt;=Bottom. For example, corners mapped to x values 4, 4, 9, 9 and y values 1, 7, 1,
        /// 7 give Left 4, Top 1, Right 9 and Bottom 7. A null rectangle returns the newly
        /// constructed rectangle without setting any coordinate.
        /// </summary>
        private ImageGear.Core.ImGearDoubleRectangle TransformBounds(ImageGear.Formats.PDF.ImGearPDFFixedRect rectangle, PageMatrix transform)
        {
            ImageGear.Core.ImGearDoubleRectangle result;
            result = new ImageGear.Core.ImGearDoubleRectangle();
            if (rectangle != null)
            {
                double[,] matrix = transform.GetMatrix();
                double left = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(rectangle.Left);
                double top = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(rectangle.Top);
                double right = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(rectangle.Right);
                double bottom = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(rectangle.Bottom);

                ImageGear.Core.ImGearDoublePoint topLeft = PageMatrix.TransformPoint(matrix, new ImageGear.Core.ImGearDoublePoint(left, top));
                ImageGear.Core.ImGearDoublePoint bottomLeft = PageMatrix.TransformPoint(matrix, new ImageGear.Core.ImGearDoublePoint(left, bottom));
                ImageGear.Core.ImGearDoublePoint topRight = PageMatrix.TransformPoint(matrix, new ImageGear.Core.ImGearDoublePoint(right, top));
                ImageGear.Core.ImGearDoublePoint bottomRight = PageMatrix.TransformPoint(matrix, new ImageGear.Core.ImGearDoublePoint(right, bottom));

                result.Left = Math.Min(topLeft.X, Math.Min(bottomLeft.X, Math.Min(topRight.X, bottomRight.X)));
                result.Top = Math.Min(topLeft.Y, Math.Min(bottomLeft.Y, Math.Min(topRight.Y, bottomRight.Y)));
                result.Right = Math.Max(topLeft.X, Math.Max(bottomLeft.X, Math.Max(topRight.X, bottomRight.X)));
                result.Bottom = Math.Max(topLeft.Y, Math.Max(bottomLeft.Y, Math.Max(topRight.Y, bottomRight.Y)));
            }
            return result;
        }

        /// <summary>
        /// Intersects the PDF-space bounding boxes of every element in the element's clip, then
        /// maps the result through transform. Starting from null, the first clip box is copied and
        /// each later box narrows it. With no clip elements the null box goes to TransformBounds,
        /// which returns an unset rectangle.
        /// </summary>
        private ImageGear.Core.ImGearDoubleRectangle GetClipBounds(ImageGear.Formats.PDF.ImGearPDEElement element, PageMatrix transform)
        {
            ImageGear.Formats.PDF.ImGearPDFFixedRect bounds = null;
            using (ImageGear.Formats.PDF.ImGearPDEClip clip = element.GetClip())
            {
                int count = clip != null ? clip.GetElementCount() : 0;
                if (count > 0)
                {
                    for (int index = 0; index < count; index++)
                    {
                        using (ImageGear.Formats.PDF.ImGearPDEElement clipElement = clip.GetElement(index))
                        {
                            bounds = IntersectRects(bounds, clipElement.GetBBox());
                        }
                    }
                }
            }
            return TransformBounds(bounds, transform);
        }

        /// <summary>
        /// Copies the four coordinates into a new rect, so IntersectRects never modifies its
        /// arguments.
        /// </summary>
        private ImageGear.Formats.PDF.ImGearPDFFixedRect CopyRect(ImageGear.Formats.PDF.ImGearPDFFixedRect rectangle)
        {
            return new ImageGear.Formats.PDF.ImGearPDFFixedRect()
            {
                Left = rectangle.Left,
                Top = rectangle.Top,
                Right = rectangle.Right,
                Bottom = rectangle.Bottom
            };
        }

        /// <summary>
        /// Intersects two fixed-point rects while keeping the orientation of first. A null argument
        /// yields a copy of the other, and two nulls yield null. The second rect is normalized to
        /// min and max, then first's lower edge is raised and its upper edge lowered. Example:
        /// first Left 10, Right 0 against second Left 8, Right 2 gives Left 8, Right 2. Disjoint
        /// inputs come out inverted, such as Left 20, Right 10 for 0..10 against 20..30.
        /// </summary>
        private ImageGear.Formats.PDF.ImGearPDFFixedRect IntersectRects(ImageGear.Formats.PDF.ImGearPDFFixedRect first, ImageGear.Formats.PDF.ImGearPDFFixedRect second)
        {
            if (first == null || second == null)
            {
                if (first != null)
                    return CopyRect(first);
                if (second != null)
                    return CopyRect(second);
                return null;
            }

            ImageGear.Formats.PDF.ImGearPDFFixedRect result = CopyRect(first);

            int minX, maxX;
            if (second.Right > second.Left)
            {
                minX = second.Left;
                maxX = second.Right;
            }
            else
            {
                minX = second.Right;
                maxX = second.Left;
            }
            int minY, maxY;
            if (second.Bottom > second.Top)
            {
                minY = second.Top;
                maxY = second.Bottom;
            }
            else
            {
                minY = second.Bottom;
                maxY = second.Top;
            }

            if (result.Right > result.Left)
            {
                result.Left = Math.Max(result.Left, minX);
                result.Right = Math.Min(result.Right, maxX);
            }
            else
            {
                result.Right = Math.Max(result.Right, minX);
                result.Left = Math.Min(result.Left, maxX);
            }

            if (result.Bottom > result.Top)
            {
                result.Top = Math.Max(result.Top, minY);
                result.Bottom = Math.Min(result.Bottom, maxY);
            }
            else
            {
                result.Bottom = Math.Max(result.Bottom, minY);
                result.Top = Math.Min(result.Top, maxY);
            }
            return result;
        }

        /// <summary>
        /// Double-valued counterpart of IntersectRects with the same orientation rules, used to
        /// narrow a form clip to its parent. It has no null handling, and it writes into a new
        /// rectangle, so neither argument changes.
        /// </summary>
        private ImageGear.Core.ImGearDoubleRectangle IntersectRectangles(ImageGear.Core.ImGearDoubleRectangle first, ImageGear.Core.ImGearDoubleRectangle second)
        {
            ImageGear.Core.ImGearDoubleRectangle result;
            result = new ImageGear.Core.ImGearDoubleRectangle();
            result.CopyFrom(first);

            double minX, maxX;
            if (second.Right > second.Left)
            {
                minX = second.Left;
                maxX = second.Right;
            }
            else
            {
                minX = second.Right;
                maxX = second.Left;
            }
            double minY, maxY;
            if (second.Bottom > second.Top)
            {
                minY = second.Top;
                maxY = second.Bottom;
            }
            else
            {
                minY = second.Bottom;
                maxY = second.Top;
            }

            if (result.Right > result.Left)
            {
                result.Left = Math.Max(result.Left, minX);
                result.Right = Math.Min(result.Right, maxX);
            }
            else
            {
                result.Right = Math.Max(result.Right, minX);
                result.Left = Math.Min(result.Left, maxX);
            }

            if (result.Bottom > result.Top)
            {
                result.Top = Math.Max(result.Top, minY);
                result.Bottom = Math.Min(result.Bottom, maxY);
            }
            else
            {
                result.Bottom = Math.Max(result.Bottom, minY);
                result.Top = Math.Min(result.Top, maxY);
            }
            return result;
        }

        /// <summary>
        /// Draws a shading element as a raster shading. The clip comes from the enclosing form when
        /// the shading sits directly in a form, and from the shading's own clip otherwise. Only
        /// shading objects that are dictionaries are drawn. The writer's clip rectangle becomes the
        /// device-space clip bounds, and the origin becomes their minimum corner.
        /// </summary>
        private void RenderShading(ImageGear.Formats.PDF.ImGearPDEElement parentElement, ImageGear.Formats.PDF.ImGearPDEShading shading)
        {
            using (ImageGear.Formats.PDF.ImGearPDFBasObj shadingObject = shading.GetShadingObject())
            {
                if (shadingObject is ImageGear.Formats.PDF.ImGearPDFBasDict)
                {
                    ImageGear.Formats.PDF.ImGearPDFFixedMatrix matrix = shading.GetMatrix();
                    ImageGear.Formats.PDF.ImGearPDFFixedMatrix identity = new ImageGear.Formats.PDF.ImGearPDFFixedMatrix();
                    identity.A = identity.D = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(1);
                    PageMatrix transform = new PageMatrix(this.page, this.matrixStack.ToArray(), identity);

                    ImageGear.Formats.PDF.ImGearPDEElement clipSource = (parentElement != null && parentElement is ImageGear.Formats.PDF.ImGearPDEForm) ? parentElement : shading;

                    string clipId = GetClipId(clipSource, transform);
                    this.writer.ClipRectangle = GetClipBounds(clipSource, transform);
                    double minX = Math.Min(this.writer.ClipRectangle.Left, this.writer.ClipRectangle.Right);
                    double minY = Math.Min(this.writer.ClipRectangle.Top, this.writer.ClipRectangle.Bottom);

                    this.writer.Origin = new ImageGear.Core.ImGearDoublePoint(minX, minY);

                    this.writer.AddRasterShading(shadingObject, matrix, clipId, this.matrixStack.ToArray());
                }
            }
        }

        /// <summary>
        /// Renders the first page of a round-tripped document through RenderContent with no parent
        /// element, then releases its page content. ElementBatch.Flush calls it in flattened mode.
        /// </summary>
        private void RenderDocument(ImageGear.Formats.PDF.ImGearPDFDocument document)
        {
            ImageGear.Formats.PDF.ImGearPDFPage documentPage = (ImageGear.Formats.PDF.ImGearPDFPage)document.Pages[0];
            using (ImageGear.Formats.PDF.ImGearPDEContent content = documentPage.GetContent())
            {
                if (content == null)
                {
                    ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BadArgument, ResourceStrings.MissingContentMessage());
                }

                RenderContent(null, content, documentPage);
                documentPage.ReleaseContent();
            }
        }

        /// <summary>
        /// Loads the first page of the template PDF stored as a manifest resource in the assembly
        /// that defines ImGearPDFDocument, and assigns it to templateDocument. Callers check for or
        /// dispose any previous template first.
        /// </summary>
        private void LoadTemplateDocument()
        {
            Stream resourceStream = typeof(ImageGear.Formats.PDF.ImGearPDFDocument).GetTypeInfo().Assembly.GetManifestResourceStream(ResourceStrings.TemplateResourceName());
            this.templateDocument = (ImageGear.Formats.PDF.ImGearPDFDocument)ImageGear.Formats.ImGearFileFormats.LoadDocument(resourceStream, 0, 1);
        }

        /// <summary>
        /// Save an element in a new PDF then load the file to do a transformation for the new PDF document.
        /// </summary>
        /// <param name="element">the PDE element being saved into a PDF</param>
        /// <returns>the document transformed into the new coordinate system</returns>
        private ImageGear.Formats.PDF.ImGearPDFDocument CreateElementDocument(ImageGear.Formats.PDF.ImGearPDEElement element)
        {
            // Disposes any existing template before loading a fresh copy, so only this element
            // ends up in the saved document.
            if (this.templateDocument != null)
            {
                this.templateDocument.Dispose();
            }

            LoadTemplateDocument();
            ImageGear.Formats.PDF.ImGearPDFPage templatePage = (ImageGear.Formats.PDF.ImGearPDFPage)this.templateDocument.Pages[0];
            using (ImageGear.Formats.PDF.ImGearPDEContent content = templatePage.GetContent())
            {
                if (content == null)
                {
                    ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BadArgument, ResourceStrings.MissingContentMessage());
                }

                // The element is inserted at index 0 and committed with SetContent before the page
                // content is released. The save and reload below then produce an independent
                // document that the caller must dispose.
                content.AddElement(0, element);
                templatePage.SetContent();
                templatePage.ReleaseContent();
            }

            ImageGear.Formats.PDF.ImGearPDFDocument document = null;
            using (MemoryStream stream = new MemoryStream())
            {
                ImageGear.Formats.ImGearFileFormats.SaveDocument(this.templateDocument, stream, 0,
                    ImageGear.Formats.ImGearSavingModes.OVERWRITE, ImageGear.Formats.ImGearSavingFormats.PDF, null);
                stream.Position = 0;
                document = (ImageGear.Formats.PDF.ImGearPDFDocument)ImageGear.Formats.ImGearFileFormats.LoadDocument(stream, 0, 1);
            }
            // The template is disposed and cleared, so after this call templateDocument is null
            // and no batch is open.
            this.templateDocument.Dispose();
            this.templateDocument = null;
            return document;
        }

        /// <summary>
        /// Draws one path directly; RenderContent calls it only in flattened mode. The path matrix
        /// is combined with the stacked form matrices, PathWriter turns the points into path data,
        /// and GetClipId supplies a clip path. The writer's clip rectangle receives the raw
        /// PDF-space bounding box, while the origin is that box's left-top corner mapped to device
        /// space. With no bounding box the origin is reset to 0,0.
        /// </summary>
        private void RenderPath(ImageGear.Formats.PDF.ImGearPDEPath path)
        {
            float[] points = path.GetPoints();
            ImageGear.Formats.PDF.ImGearPDEPathOpFlags paintOp = path.PaintOp;
            using (ImageGear.Formats.PDF.ImGearPDEGraphicState graphicState = path.GetGState())
            {
                PageMatrix transform = new PageMatrix(this.page, this.matrixStack.ToArray(), path.GetMatrix());
                PathWriter pathWriter = new PathWriter(points, transform);
                string pathData = pathWriter.BuildPathString(this.renderingAnnotation);
                string clipId = GetClipId(path, transform);

                ImageGear.Formats.PDF.ImGearPDFFixedRect boundingBox = path.GetBBox();
                if (boundingBox != null)
                {
                    this.writer.ClipRectangle.Left = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(boundingBox.Left);
                    this.writer.ClipRectangle.Top = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(boundingBox.Top);
                    this.writer.ClipRectangle.Right = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(boundingBox.Right);
                    this.writer.ClipRectangle.Bottom = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(boundingBox.Bottom);
                    this.writer.Origin = transform.ToDevicePoint(new ImageGear.Formats.PDF.ImGearPDFFixedPoint(boundingBox.Left, boundingBox.Top), false);
                }
                else
                {
                    this.writer.Origin.X = 0;
                    this.writer.Origin.Y = 0;
                }
                this.writer.AddPath(points, pathData, paintOp, graphicState, clipId, path.GetFillOpacity(), path.GetStrokeOpacity(), transform);
            }
        }

        /// <summary>
        /// Encodes one image element and writes it either as a rectangle element or as mask markup.
        /// An embedded ICC profile accepted by TryApplyIccProfile stays active only while the
        /// markup is built, and it is restored in the finally even if encoding throws.
        /// </summary>
        private void RenderImage(ImageGear.Formats.PDF.ImGearPDEImage image)
        {
            PageMatrix transform = new PageMatrix(this.page, this.matrixStack.ToArray(), image.GetMatrix());
            PdfImageEncoder encoder = new PdfImageEncoder(image, transform, this);
            string clipId = GetClipId(image, transform);
            bool profileApplied = false;
            try
            {
                using (ImageGear.Formats.PDF.ImGearPDFBasDict dictionary = image.GetDictionary())
                {
                    profileApplied = this.writer.TryApplyIccProfile(dictionary);
                }
                encoder.BuildImageMarkup();
            }
            finally
            {
                if (profileApplied)
                {
                    this.writer.RestoreColorProfiles();
                }
            }

            // A mask id is assigned only when the encoder reports a tag with a non-empty name.
            // Tags with equal names share one resource id.
            string maskId = string.Empty;
            if (encoder.Tag != null && encoder.Tag.Name != null && encoder.Tag.Name != string.Empty)
            {
                maskId = GetResourceId(encoder.Tag);
            }

            // A tag without markup produces a rectangle element that uses the image's graphic
            // state. Any markup produces a mask element. With neither, nothing is written for the
            // image.
            if (encoder.Tag != null && string.IsNullOrEmpty(encoder.ResultMarkup))
            {
                using (ImageGear.Formats.PDF.ImGearPDEGraphicState graphicState = image.GetGState())
                {
                    this.writer.AddRectangleElement(encoder, clipId, maskId, graphicState);
                }
            }
            else if (!string.IsNullOrEmpty(encoder.ResultMarkup))
            {
                this.writer.AddMaskElement(encoder, clipId, maskId);
            }
        }

        /// <summary>
        /// Returns the SVG clip path id for an element's clip, or an empty string when there is
        /// none. Outside flattened mode, a clip that contains text is first made vector-only: the
        /// element is copied into a round-tripped template document, its text is converted to
        /// paths, and the copy at index 1 is used in its place. If that document holds one element
        /// or fewer, element becomes null and the empty id is returned. The finally disposes the
        /// copy, then releases and disposes the page, then disposes the document.
        /// </summary>
        private string GetClipId(ImageGear.Formats.PDF.ImGearPDEElement element, PageMatrix transform)
        {
            ImageGear.Formats.PDF.ImGearPDFDocument document = null;
            ImageGear.Formats.PDF.ImGearPDFPage documentPage = null;
            ImageGear.Formats.PDF.ImGearPDEElement copiedElement = null;
            string clipId = string.Empty;
            try
            {
                if (!this.renderingFlattened && ClipContainsText(element))
                {
                    document = CreateElementDocument(element);
                    document.GetNativeDocument().ConvertTextToPaths();
                    documentPage = (ImageGear.Formats.PDF.ImGearPDFPage)document.Pages[0];
                    using (ImageGear.Formats.PDF.ImGearPDEContent content = documentPage.GetContent())
                    {
                        if (content == null)
                        {
                            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BadArgument, ResourceStrings.MissingContentMessage());
                        }

                        if (content.ElementCount > 1)
                        {
                            copiedElement = content.GetElement(1);
                        }
                    }
                    element = copiedElement;
                }

                if (element != null)
                {
                    using (ImageGear.Formats.PDF.ImGearPDEClip clip = element.GetClip())
                    {
                        if (clip != null)
                        {
                            if (clip.GetElementCount() > 0)
                            {
                                SvgContentWriter clipWriter = new SvgContentWriter(this, clip);
                                clipWriter.WriteClipPaths(this.renderingAnnotation);
                                clipId = clipWriter.GetClipId();
                            }
                        }
                    }
                }
            }
            finally
            {
                if (copiedElement != null)
                {
                    copiedElement.Dispose();
                }
                if (documentPage != null)
                {
                    documentPage.ReleaseContent();
                    documentPage.Dispose();
                }
                if (document != null)
                {
                    document.Dispose();
                }
            }
            return clipId;
        }

        /// <summary>
        /// Reports whether an element's clip contains a text element, either directly or inside
        /// nested containers and groups. The search is depth-first and stops at the first hit.
        /// Other element types in the clip are ignored, and a container or group whose content is
        /// null raises a BadArgument error.
        /// </summary>
        private bool ClipContainsText(ImageGear.Formats.PDF.ImGearPDEElement element)
        {
            bool containsText = false;
            using (ImageGear.Formats.PDF.ImGearPDEClip clip = element.GetClip())
            {
                if (clip != null)
                {
                    int count = clip.GetElementCount();

                    if (count > 0)
                    {
                        for (int index = 0; index < count; index++)
                        {
                            using (ImageGear.Formats.PDF.ImGearPDEElement clipElement = clip.GetElement(index))
                            {
                                if (clipElement.Type == ImageGear.Formats.PDF.ImGearPDEType.TEXT)
                                {
                                    return true;
                                }
                                else if (clipElement.Type == ImageGear.Formats.PDF.ImGearPDEType.CONTAINER)
                                {
                                    using (ImageGear.Formats.PDF.ImGearPDEContent nestedContent = ((ImageGear.Formats.PDF.ImGearPDEContainer)clipElement).GetContent())
                                    {
                                        if (nestedContent == null)
                                        {
                                            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BadArgument, ResourceStrings.MissingContentMessage());
                                        }

                                        containsText = ContainsText(nestedContent);
                                    }
                                    if (containsText)
                                    {
                                        break;
                                    }
                                }
                                else if (clipElement.Type == ImageGear.Formats.PDF.ImGearPDEType.GROUP)
                                {
                                    using (ImageGear.Formats.PDF.ImGearPDEContent nestedContent = ((ImageGear.Formats.PDF.ImGearPDEGroup)clipElement).GetContent())
                                    {
                                        if (nestedContent == null)
                                        {
                                            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BadArgument, ResourceStrings.MissingContentMessage());
                                        }

                                        containsText = ContainsText(nestedContent);
                                    }
                                    if (containsText)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Reached after the scan, so a clip with no text or no elements gives false
                    // here; a missing clip gives false below.
                    return containsText;
                }
            }
            return false;
        }

        /// <summary>
        /// Same recursive search over a content stream; an empty stream gives false.
        /// </summary>
        private bool ContainsText(ImageGear.Formats.PDF.ImGearPDEContent content)
        {
            bool containsText = false;
            for (int index = 0; index < content.ElementCount; index++)
            {
                using (ImageGear.Formats.PDF.ImGearPDEElement element = content.GetElement(index))
                {
                    if (element.Type == ImageGear.Formats.PDF.ImGearPDEType.TEXT)
                    {
                        return true;
                    }
                    else if (element.Type == ImageGear.Formats.PDF.ImGearPDEType.CONTAINER)
                    {
                        using (ImageGear.Formats.PDF.ImGearPDEContent nestedContent = ((ImageGear.Formats.PDF.ImGearPDEContainer)element).GetContent())
                        {
                            if (nestedContent == null)
                            {
                                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BadArgument, ResourceStrings.MissingContentMessage());
                            }

                            containsText = ContainsText(nestedContent);
                        }
                        if (containsText)
                        {
                            break;
                        }
                    }
                    else if (element.Type == ImageGear.Formats.PDF.ImGearPDEType.GROUP)
                    {
                        using (ImageGear.Formats.PDF.ImGearPDEContent nestedContent = ((ImageGear.Formats.PDF.ImGearPDEGroup)element).GetContent())
                        {
                            if (nestedContent == null)
                            {
                                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BadArgument, ResourceStrings.MissingContentMessage());
                            }

                            containsText = ContainsText(nestedContent);
                        }
                        if (containsText)
                        {
                            break;
                        }
                    }
                }
            }
            return containsText;
        }

        /// <summary>
        /// Deduplicates SVG elements by their exact serialized markup. New markup gets an id built
        /// from the current entry count and documentIndex, so the first distinct element uses count
        /// 0 and the second count 1. Repeated markup returns the earlier id, and the later element
        /// object is not stored. Any difference in attribute text, even in number formatting,
        /// yields a separate id.
        /// </summary>
        internal string GetSvgElementId(XmlElement element)
        {
            string markup = element.OuterXml;
            if (!this.svgIdByMarkup.ContainsKey(markup))
            {
                string id = string.Format(ResourceStrings.SvgIdFormat(), this.svgIdByMarkup.Count, this.documentIndex);
                this.svgIdByMarkup.Add(markup, id);
                this.svgElementsById.Add(id, element);
            }
            return this.svgIdByMarkup[markup];
        }

        /// <summary>
        /// Deduplicates image resources by Name. The first distinct name receives the prefix
        /// followed by 0 and the next by 1, and a repeated name returns its earlier id while the
        /// first ResourceInfo is kept.
        /// </summary>
        private string GetResourceId(ResourceInfo resource)
        {
            if (!this.resourceIdByKey.ContainsKey(resource.Name))
            {
                string id = ResourceStrings.ResourceIdPrefix() + this.resourceIdByKey.Count.ToString();
                this.resourceIdByKey.Add(resource.Name, id);
                this.resourcesById.Add(id, resource);
            }
            return this.resourceIdByKey[resource.Name];
        }

        internal static ImageGear.Formats.PDF.ImGearPDFFixedMatrix ComputePageMatrix(ImageGear.Formats.PDF.ImGearPDFPage pdfPage, ImageGear.Core.ImGearRectangle rectangle)
        {
            ImageGear.Formats.PDF.ImGearPDFFixedMatrix matrix = new ImageGear.Formats.PDF.ImGearPDFFixedMatrix();
            matrix.Empty();

            ImageGear.Core.ImGearRotationValues rotation = pdfPage.Rotation;
            if (rotation == ImageGear.Core.ImGearRotationValues.VALUE_0 || rotation == ImageGear.Core.ImGearRotationValues.VALUE_180)
            {
                matrix.A = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(1);
                matrix.D = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(1);
            }
            else
            {
                matrix.A = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(1);
                matrix.D = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(1);
            }

            return matrix;
        }

        /// <summary>
        /// One cached image: its raw data, used for byte-wise matching, plus the id and the color
        /// space, filter and size recorded when it was first added.
        /// </summary>
        internal class ImageCacheEntry
        {
            internal byte[] Data;
            internal string ColorSpace;
            internal string Id;
            internal string Filter;
            internal double Width;
            internal double Height;
        }

        /// <summary>
        /// Groups images under a key built from width, height, bits per component, flags and color
        /// component count, and within each group tells images apart by comparing their data byte
        /// for byte. For example, two images with equal attributes but different pixels share a key
        /// and get two entries, with ids prefix+0 and prefix+1. A third image identical to the
        /// first reuses the first entry.
        /// </summary>
        internal class ImageResourceCache
        {
            /// <summary>
            /// One counter is shared by all keys, so image ids are unique across the whole cache.
            /// </summary>
            private int nextId;
            internal Dictionary<string, List<ImageCacheEntry>> imagesByKey = new Dictionary<string, List<ImageCacheEntry>>();

            /// <summary>
            /// Lookup only: returns the entry with a matching key and identical data, or null, and
            /// never adds anything.
            /// </summary>
            internal ImageCacheEntry FindCachedImage(ImageGear.Formats.PDF.ImGearPDEImage image)
            {
                ImageCacheEntry entry = null;
                string key = BuildKey(image);
                if (imagesByKey.ContainsKey(key))
                {
                    List<ImageCacheEntry> entries = imagesByKey[key];
                    entry = FindMatch(entries, image);
                }
                return entry;
            }

            /// <summary>
            /// For identical data under the same key, returns the existing entry and ignores the
            /// new colorSpace, filter and size values. Otherwise it stores a new entry with the
            /// image data and the next id.
            /// </summary>
            internal ImageCacheEntry GetOrAddImage(ImageGear.Formats.PDF.ImGearPDEImage image, string colorSpace, string filter, double width, double height)
            {
                ImageCacheEntry entry = null;
                string key = BuildKey(image);
                if (!imagesByKey.ContainsKey(key))
                {
                    // A new key starts with an empty list, so the match below finds nothing and a
                    // new entry is added.
                    imagesByKey.Add(key, new List<ImageCacheEntry>());
                }
                List<ImageCacheEntry> entries = imagesByKey[key];
                ImageCacheEntry existing = FindMatch(entries, image);
                if (existing == null)
                {
                    entry = new ImageCacheEntry();
                    entry.Data = image.GetData();
                    entry.Id = ResourceStrings.ImageIdPrefix() + (nextId++).ToString();
                    entry.ColorSpace = colorSpace;
                    entry.Filter = filter;
                    entry.Width = width;
                    entry.Height = height;
                    entries.Add(entry);
                }
                else
                {
                    entry = existing;
                }
                return entry;
            }

            /// <summary>
            /// Linear scan that returns the first entry whose data has the same length and
            /// identical bytes. An empty list or no match yields null. The image data is fetched
            /// once per call.
            /// </summary>
            private ImageCacheEntry FindMatch(List<ImageCacheEntry> entries, ImageGear.Formats.PDF.ImGearPDEImage image)
            {
                ImageCacheEntry match = null;
                byte[] data = image.GetData();
                foreach (ImageCacheEntry entry in entries)
                {
                    if (data.Length == entry.Data.Length)
                    {
                        match = entry;
                        for (int index = 0; index < data.Length; index++)
                        {
                            if (data[index] != entry.Data[index])
                            {
                                match = null;
                                break;
                            }
                        }
                        if (match != null)
                        {
                            break;
                        }
                    }
                }
                return match;
            }

            /// <summary>
            /// The color space is disposed after its component count is read; a missing color space
            /// counts as 0 components.
            /// </summary>
            private string BuildKey(ImageGear.Formats.PDF.ImGearPDEImage image)
            {
                ImageGear.Formats.PDF.ImGearPDEImageAttrs attributes = image.GetAttributes();
                ImageGear.Formats.PDF.ImGearPDEColorSpace colorSpace = image.GetColorSpace();
                string key = string.Format(ResourceStrings.ImageKeyFormat(), new object[] { attributes.Width.ToString(), attributes.Height.ToString(), attributes.BitsPerComponent.ToString(), attributes.Flags.ToString(), (colorSpace == null ? 0 : colorSpace.ColorComponents).ToString() });
                if (colorSpace != null)
                {
                    colorSpace.Dispose();
                }
                return key;
            }
        }

        /// <summary>
        /// Collects consecutive text-bearing elements into the scratch template page. On Flush it
        /// saves that page to memory, reloads it, converts its text to paths and renders the result
        /// in flattened mode inside one SVG element. A batch opens when AddElement loads the
        /// template and calls BeginElement, and it closes when Flush calls EndElement. All elements
        /// in one batch share a single stroke opacity and a single fill opacity.
        /// </summary>
        internal class ElementBatch
        {
            private SvgPageExporter exporter;
            private ImageGear.Formats.PDF.ImGearPDEContent batchContent;
            /// <summary>
            /// Opacities of the open batch; both are 0 before the first batch starts.
            /// </summary>
            private double strokeOpacity;
            private double fillOpacity;
            /// <summary>
            /// Insertion position for the next element in the template content; Flush resets it to
            /// 0.
            /// </summary>
            private int elementIndex;

            public ElementBatch(SvgPageExporter exporter)
            {
                this.exporter = exporter;
            }

            /// <summary>
            /// An element whose opacity differs from the batch's closes the current batch first.
            /// The template is then loaded if no batch is open, and this element's opacities are
            /// recorded. For example, after a batch at stroke 1 and fill 1, an element at fill 0.5
            /// flushes it and starts a new batch at 1 and 0.5.
            /// </summary>
            public void AddElement(ImageGear.Formats.PDF.ImGearPDEElement element)
            {
                double stroke = element.GetStrokeOpacity();
                double fill = element.GetFillOpacity();
                if (stroke != strokeOpacity || fill != fillOpacity)
                {
                    Flush();
                }
                if (exporter.templateDocument == null)
                {
                    exporter.LoadTemplateDocument();
                    ImageGear.Formats.PDF.ImGearPDFPage templatePage = (ImageGear.Formats.PDF.ImGearPDFPage)exporter.templateDocument.Pages[0];
                    batchContent = templatePage.GetContent();
                    // The batch's SVG element is opened with its first element and no clip id;
                    // later elements in the same batch open no element of their own.
                    exporter.writer.BeginElement(element, ResourceStrings.NoClipId());
                    strokeOpacity = stroke;
                    fillOpacity = fill;
                }
                // batchContent is null when the template page yields no content, and that raises a
                // BadArgument error before anything is added.
                if (batchContent == null)
                {
                    ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BadArgument, ResourceStrings.MissingContentMessage());
                }

                ImageGear.Formats.PDF.ImGearPDEText text = element as ImageGear.Formats.PDF.ImGearPDEText;
                if (text != null)
                {
                    // Text in render mode 3, which PDF defines as neither filled nor stroked, is
                    // not added to the batch, although it may already have opened one above.
                    int renderMode = text.GetState(ImageGear.Formats.PDF.ImGearPDETextFlags.RUN, 0).RenderMode;
                    if (renderMode != 3)
                    {
                        batchContent.AddElement(elementIndex++, element);
                    }
                    return;
                }
                batchContent.AddElement(elementIndex++, element);
            }

            /// <summary>
            /// Does nothing when no batch is open. Otherwise it commits the template page, disposes
            /// the batch content, round-trips the template through a memory stream, converts the
            /// copy's text to paths and renders it with renderingFlattened set. In that mode the
            /// nested RenderContent draws paths directly and skips text.
            /// </summary>
            public void Flush()
            {
                if (exporter.templateDocument != null)
                {
                    ImageGear.Formats.PDF.ImGearPDFPage templatePage = (ImageGear.Formats.PDF.ImGearPDFPage)exporter.templateDocument.Pages[0];
                    templatePage.SetContent();
                    templatePage.ReleaseContent();
                    if (batchContent != null)
                    {
                        batchContent.Dispose();
                        batchContent = null;
                    }

                    ImageGear.Formats.PDF.ImGearPDFDocument flattened = null;
                    using (MemoryStream stream = new MemoryStream())
                    {
                        ImageGear.Formats.ImGearFileFormats.SaveDocument(exporter.templateDocument, stream, 0,
                            ImageGear.Formats.ImGearSavingModes.OVERWRITE, ImageGear.Formats.ImGearSavingFormats.PDF, null);
                        stream.Position = 0;
                        flattened = (ImageGear.Formats.PDF.ImGearPDFDocument)ImageGear.Formats.ImGearFileFormats.LoadDocument(stream, 0, 1);
                    }
                    exporter.templateDocument.Dispose();
                    exporter.templateDocument = null;
                    // templateDocument is cleared before RenderDocument runs, so the Flush inside
                    // that nested RenderContent finds no open batch and returns at once.
                    flattened.GetNativeDocument().ConvertTextToPaths();
                    exporter.renderingFlattened = true;
                    exporter.RenderDocument(flattened);
                    // Closes the SVG element opened by the BeginElement call in AddElement.
                    exporter.writer.EndElement();
                    exporter.renderingFlattened = false;
                    flattened.Dispose();
                    elementIndex = 0;
                }
            }

            /// <summary>
            /// Checks a content tree against the current batch opacities, which serve as both the
            /// scale and the target. For a batch at stroke 0.5, a child at stroke 1 gives 0.5 and
            /// passes, while a child at 0.5 gives 0.25 and fails.
            /// </summary>
            public bool CanBatchContent(ImageGear.Formats.PDF.ImGearPDEContent content)
            {
                return CanBatchContent(content, strokeOpacity, fillOpacity);
            }

            /// <summary>
            /// Text, containers, groups and forms are batchable; paths, images, shadings and every
            /// other type are not.
            /// </summary>
            private bool IsBatchableType(ImageGear.Formats.PDF.ImGearPDEType type)
            {
                switch (type)
                {
                    case ImageGear.Formats.PDF.ImGearPDEType.TEXT:
                    case ImageGear.Formats.PDF.ImGearPDEType.CONTAINER:
                    case ImageGear.Formats.PDF.ImGearPDEType.GROUP:
                        return true;
                    default:
                        if (type == ImageGear.Formats.PDF.ImGearPDEType.FORM)
                        {
                            return true;
                        }
                        break;
                }
                return false;
            }

            /// <summary>
            /// Returns true only when all of these hold: content is a non-null CONTENT stream;
            /// every non-null element is batchable with scaled opacities equal to the batch's;
            /// every nested container, form and group content also passes; and this level directly
            /// holds at least one text element. Scaled opacities are passed down, so a container at
            /// stroke 1 under scale 0.5 hands 0.5 to its children. An empty content returns false,
            /// as does content whose only elements are containers, even if those hold text.
            /// </summary>
            private bool CanBatchContent(ImageGear.Formats.PDF.ImGearPDEContent content, double strokeScale, double fillScale)
            {
                if (content == null || content.Type != ImageGear.Formats.PDF.ImGearPDEType.CONTENT)
                {
                    return false;
                }

                bool found = false;
                for (int index = 0; index < content.ElementCount; index++)
                {
                    using (ImageGear.Formats.PDF.ImGearPDEElement element = content.GetElement(index))
                    {
                        if (element != null)
                        {
                            ImageGear.Formats.PDF.ImGearPDEType type = element.Type;
                            if (!IsBatchableType(type))
                            {
                                return false;
                            }

                            double stroke = element.GetStrokeOpacity() * strokeScale;
                            double fill = element.GetFillOpacity() * fillScale;
                            if (stroke != strokeOpacity || fill != fillOpacity)
                            {
                                return false;
                            }

                            if (type == ImageGear.Formats.PDF.ImGearPDEType.CONTAINER)
                            {
                                using (ImageGear.Formats.PDF.ImGearPDEContent nestedContent = ((ImageGear.Formats.PDF.ImGearPDEContainer)element).GetContent())
                                {
                                    if (!CanBatchContent(nestedContent, stroke, fill))
                                        return false;
                                }
                            }
                            else if (type == ImageGear.Formats.PDF.ImGearPDEType.FORM)
                            {
                                using (ImageGear.Formats.PDF.ImGearPDEContent nestedContent = ((ImageGear.Formats.PDF.ImGearPDEForm)element).GetContent())
                                {
                                    if (!CanBatchContent(nestedContent, stroke, fill))
                                        return false;
                                }
                            }
                            else if (type == ImageGear.Formats.PDF.ImGearPDEType.GROUP)
                            {
                                using (ImageGear.Formats.PDF.ImGearPDEContent nestedContent = ((ImageGear.Formats.PDF.ImGearPDEGroup)element).GetContent())
                                {
                                    if (!CanBatchContent(nestedContent, stroke, fill))
                                        return false;
                                }
                            }
                            else
                            {
                                // Only text reaches here, because every other batchable type is
                                // handled by the branches above.
                                found = true;
                            }
                        }
                    }
                }
                return found;
            }
        }
    }
}
