/*
 * Converts one PDF page into an SVG document written to a stream. ConvertPage maps the crop box to
 * SVG space for the background, then walks the page content with convert_it. That walk recurses
 * into forms, containers and groups and draws images and shadings at once. Text, paths and whole
 * batchable subtrees go to IgnoreContentDrawer, which later redraws them through convert_it with
 * m_bRenderingPaused set. Annotation appearance forms are drawn after the page content by the same
 * walk. Form matrices on m_oMatrixStack and form clip boxes on m_oAnnotationRects are pushed
 * before and popped after each form's content, and deduplicated clip paths, masks and image data
 * are written into the SVG only after all drawing; a page without content is rasterized at 72 dpi
 * and embedded as one bitmap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Globalization;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;


namespace ImageGear.Formats.PDF.ToSVG
{
internal sealed partial class ImGearPDFToSVG
{
    /// <summary>
    /// Page being converted; it is shared with the generator and serves as the base page of every
    /// State built during the walk.
    /// </summary>
    internal ImGearPDFPage m_oInitPage;
    /// <summary>
    /// Set only while IgnoreContentDrawer.Flush redraws a phantom page. It switches convert_it from
    /// batching paths and text to drawing paths, and it turns off text extraction and the
    /// text-in-clip copy in GetClipPath.
    /// </summary>
    private bool m_bRenderingPaused;
    /// <summary>
    /// True while one annotation is being processed, skipped ones included; passed on to path
    /// naming and clip drawing.
    /// </summary>
    private bool IsRenderingAnnot;
    /// <summary>
    /// Template document holding the open phantom page, null when no batch is open;
    /// AddIgnoredElement loads it, while Flush and ConvertTextToPDF dispose it and set it back to
    /// null.
    /// </summary>
    private ImGearPDFDocument m_oPdfDoc;
    /// <summary>
    /// Created anew in each ConvertPage call; it reads and writes this converter's fields,
    /// including m_oPdfDoc and m_bRenderingPaused.
    /// </summary>
    private IgnoreContentDrawer m_oIgnoreContentDrawer;
    internal SvgGenerator m_oSvgGenerator = new SvgGenerator();
    internal FontsManager m_oFontsManager = new FontsManager();
    // Outer XML of a definition and its id
    internal Dictionary<string, string> m_mapDefsIds = new Dictionary<string, string>();
    // Definition id and its element
    internal Dictionary<string, XmlElement> m_mapDefsElements = new Dictionary<string, XmlElement>();
    // Mask image data (Base64) and its id
    internal Dictionary<string, string> m_mapMaskIds = new Dictionary<string, string>();
    // Mask id and its image data
    internal Dictionary<string, ImageSvgData> m_mapMasks = new Dictionary<string, ImageSvgData>();
    /// <summary>
    /// XObject matrices of the forms currently being walked. Every State receives a snapshot via
    /// ToArray, which lists the innermost form first.
    /// </summary>
    internal Stack<ImGearPDFFixedMatrix> m_oMatrixStack = new Stack<ImGearPDFFixedMatrix>();
    /// <summary>
    /// SVG-space clip boxes of enclosing forms and annotation forms. The top entry is already
    /// intersected with the entries beneath it and is used to cull elements that lie outside it.
    /// </summary>
    internal Stack<ImGearDoubleRectangle> m_oAnnotationRects = new Stack<ImGearDoubleRectangle>();
    /// <summary>
    /// Shared image data, written into the SVG by WriteImageData at the end of ConvertPage.
    /// </summary>
    internal ImageDataCache m_oImageDataCache = new ImageDataCache();


/// <summary>
/// Returns true on a normal return; any exception propagates to the caller after the license state
/// is restored.
/// </summary>
public bool ConvertPage(ImGearPDFPage oInputPage, Stream oOutputStream, ImGearSavePDFToSVGOptions saveOptions)
{ 
    // Paired with ModalLicense(false) in the finally block, so the call is undone on every exit
    // path, exceptions included.
    ImGearLicense.ModalLicense(true);
	var bRes = false;
    
	try
	{
		// The generator is started first because later steps, such as the background and
		// AddRectToDefs, create elements in its SvgDocument.
		m_oSvgGenerator.Start();
        // A conversion always begins in batching mode, never in the paused redraw mode.
        m_bRenderingPaused = false;

		m_oInitPage     = oInputPage;
		// The generator keeps its own reference to the page.
		m_oSvgGenerator.m_oInitPage = oInputPage;

		// A null options object is replaced by defaults, so the feature checks in
		// RenderAnnotationsToSvg never see null.
		if (saveOptions == null)
            saveOptions = new ImGearSavePDFToSVGOptions();



        var cropRect = oInputPage.CropRectangle;

        // This state carries the current matrix stack and no element matrix; it is used only to
        // map the crop corners.
        var state = new State(m_oInitPage, m_oMatrixStack.ToArray(), null);

        // The integer crop edges become fixed-point page points, the form that
        // ConvertInitPageToSvgPoint takes.
        var regionTL = new ImGearPDFFixedPoint(ImGearPDF.IntToFixed(cropRect.Left), ImGearPDF.IntToFixed(cropRect.Top));
        var regionBR = new ImGearPDFFixedPoint(ImGearPDF.IntToFixed(cropRect.Right), ImGearPDF.IntToFixed(cropRect.Bottom));


        m_oIgnoreContentDrawer = new IgnoreContentDrawer(this);

        // Convert ImGearPDFFixedPoint to ImGearDoublePoint 
        var conv_regTL = state.ConvertInitPageToSvgPoint(regionTL, false);

        var conv_regBR = state.ConvertInitPageToSvgPoint(regionBR, false);



        // The background spans the crop box as converted to SVG points.
        m_oSvgGenerator.SetBgColor(saveOptions, conv_regTL, conv_regBR);

		// Render pages
		using (ImGearPDEContent content = oInputPage.GetContent())
        {
		    // A page with content is converted element by element; otherwise the page is
		    // rasterized.
		    if (content != null)
            {
				// A null context element marks page-level content; the recursion passes the
				// enclosing form, container or group instead.
				convert_it(null, content, oInputPage);
				// Page content is released before the annotations, which read the content of their
				// own appearance forms.
				oInputPage.ReleaseContent();

                // Annotations come after the page content in the SVG, so they are painted over it.
                RenderAnnotationsToSvg(saveOptions);
            }
            else
            {
                // These are the shared PDF filter parameters. The current resolutions are saved
                // here and restored in the finally block, even when rasterizing throws.
                var loadOptions = ImGearFileFormats.Filters.Get(ImGearFormats.PDF).Parameters;
                int hRes = (int)loadOptions.GetByName(ImGearFormatParameters.ParamPDFHorizontalResolution).Value,
                    vRes = (int)loadOptions.GetByName(ImGearFormatParameters.ParamPDFVerticalResolution).Value;

                // At 72 dpi one raster pixel corresponds to one PDF point of 1/72 inch.
                loadOptions.GetByName(ImGearFormatParameters.ParamPDFHorizontalResolution).Value = 72;
                loadOptions.GetByName(ImGearFormatParameters.ParamPDFVerticalResolution).Value = 72;
                
                try
                {
                    try
                    {
                        var image = oInputPage.Rasterize();

                        // The bitmap is placed at the SVG origin, directly under the root element.
                        m_oSvgGenerator.CreateSvgBitmapImage(m_oSvgGenerator.SvgRootElement, image, 0, 0);
                    }
                    catch (Exception)
                    {
                        // Any failure while rasterizing or embedding is replaced by an internal
                        // error carrying ERR_ILLEGAL_PDFX.
                        ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_INTERNAL_ERROR, ERR_ILLEGAL_PDFX);
                    }
                }
                finally
                {
                    loadOptions.GetByName(ImGearFormatParameters.ParamPDFHorizontalResolution).Value = hRes;
                    loadOptions.GetByName(ImGearFormatParameters.ParamPDFVerticalResolution).Value = vRes;
                }
            }
        }

		// Closes the drawing with the collected fonts, then appends the defs, masks and image
		// data. These calls follow all drawing because the maps keep filling until the last
		// annotation is done; Write serializes the result last.
		m_oSvgGenerator.End(m_oFontsManager);
        m_oSvgGenerator.WriteDefs(m_mapDefsElements);
        m_oSvgGenerator.WriteMasks(m_mapMasks);
        m_oSvgGenerator.WriteImageData(m_oImageDataCache.Images);
        m_oSvgGenerator.Write(oOutputStream);

        bRes = true;

        // Releases a template document if one is still held.
        if (m_oPdfDoc != null)
            m_oPdfDoc.Dispose();

        // Clears the colorspace names the generator may still hold.
        m_oSvgGenerator.ResetColorspaceNames();
	}
	catch
	{
		throw;
	}
	finally
	{
        ImGearLicense.ModalLicense(false);
	}

	return bRes;
}





/// <summary>
/// Builds a clipPath holding one rect with the given SVG-space box and registers it through
/// AddToDefs, so identical boxes share one id, which is returned. Numbers use the invariant
/// culture, so the decimal separator is a dot under any thread culture.
/// </summary>
private string AddRectToDefs(ImGearDoubleRectangle clipRectangle)
{
    var clipPath = m_oSvgGenerator.SvgDocument.CreateElement(SVG_CLIP_PATH_TAG, m_oSvgGenerator.SvgDocument.DocumentElement.NamespaceURI);

    var rect = m_oSvgGenerator.SvgDocument.CreateElement(SVG_RECT_TAG, m_oSvgGenerator.SvgDocument.DocumentElement.NamespaceURI);

    rect.SetAttribute(SVG_ATTR_X, clipRectangle.Left.ToString(NUMBER_FORMAT_MATRIX, CultureInfo.InvariantCulture));
    rect.SetAttribute(SVG_ATTR_Y, clipRectangle.Top.ToString(NUMBER_FORMAT_MATRIX, CultureInfo.InvariantCulture));
    rect.SetAttribute(SVG_ATTR_WIDTH, clipRectangle.Width.ToString(NUMBER_FORMAT_MATRIX, CultureInfo.InvariantCulture));
    rect.SetAttribute(SVG_ATTR_HEIGHT, clipRectangle.Height.ToString(NUMBER_FORMAT_MATRIX, CultureInfo.InvariantCulture));

    clipPath.AppendChild(rect);

    return AddToDefs(clipPath);
}





/// <summary>
/// Converts a form's bounding box to SVG space, narrows it to the current top of
/// m_oAnnotationRects, pushes the result and returns its clip path id. Every call must be followed
/// by AnnotationTransofrmationPost once the form's content is drawn.
/// </summary>
private string FormTransofrmationAnnotation(ImGearPDEForm formPDE, State state)
{
    var tempFixedRect = formPDE.GetBBox();
    var tempRect = ConvertFixedRectToDoubleConvertedToSVG(tempFixedRect, state);


    if (m_oAnnotationRects.Count>0)
    {
        var tempAnnotRect = m_oAnnotationRects.Peek();

        // Example: a top of (0, 0, 100, 100) and a form box of (50, 50, 200, 200) give (50, 50,
        // 100, 100).
        tempRect = IntersectDoubleRect(tempRect, tempAnnotRect);
    }

    // The box is pushed even when the stack was empty, so nested forms and
    // IsElementInAnnotationRect see it.
    m_oAnnotationRects.Push(tempRect);

    return AddRectToDefs(tempRect);
}





/// <summary>
/// Returns false only when the boxes are separated on an axis; both boxes are taken as Left &lt;=
/// Right and Top &lt;= Bottom. The strict comparisons make touching edges count: rect1.Right 10 and
/// rect2.Left 10 still intersect.
/// </summary>
private bool Are2RectsIntersect(ImGearDoubleRectangle rect1, ImGearDoubleRectangle rect2)
{
    var ret = true;


    if (rect1.Left > rect2.Right || rect1.Right < rect2.Left ||
        rect1.Top > rect2.Bottom || rect1.Bottom < rect2.Top)
        ret = false;


    return ret;
}





/// <summary>
/// Undoes the push made by FormTransofrmationAnnotation; the two calls must stay paired or later
/// culling tests against the wrong box.
/// </summary>
private void AnnotationTransofrmationPost()
{
    m_oAnnotationRects.Pop();
}





/// <summary>
/// Decides whether convert_it handles an element. With no form or annotation box on the stack,
/// every element is kept.
/// </summary>
private bool IsElementInAnnotationRect(ImGearPDEElement element, State state)
{
    var ret = true;


    if (m_oAnnotationRects.Count <= 0)
        return ret;


    var tempFixedRect = element.GetBBox();
    var tempRect = ConvertFixedRectToDoubleConvertedToSVG(tempFixedRect, state);


    // An element whose converted box is empty is kept, so elements without a usable box are never
    // culled.
    if (tempRect.IsEmpty())
        return ret;
    

    // Only the top entry is tested, since it already holds the intersection of all enclosing
    // boxes.
    var currentRect = m_oAnnotationRects.Peek();
    ret = Are2RectsIntersect(currentRect, tempRect);
    

    return ret;
}





/// <summary>
/// Draws each annotation's appearance form over the page with the same walk as page content,
/// filtered by the annotation and Acroform flags of the save options.
/// </summary>
private void RenderAnnotationsToSvg(ImGearSavePDFToSVGOptions saveOptions)
{
    for (int i = 0, length = m_oInitPage.AnnotationManager.Count; i < length; i++)
    {
        var annot = m_oInitPage.AnnotationManager.GetAnnotation(i);

        try
        {
            IsRenderingAnnot = true;

            ImGearPDFToSVGAnnotationFeatures annotType;

            // The type name "3D" is mapped by hand because an enum member name cannot start with a
            // digit. Other names must match a member exactly; any other type is skipped through
            // continue, which still runs the finally block.
            if (annot.Type.String == "3D")
                annotType = ImGearPDFToSVGAnnotationFeatures.Annot3D;
            else if (Enum.IsDefined(typeof(ImGearPDFToSVGAnnotationFeatures), annot.Type.String))
                annotType = (ImGearPDFToSVGAnnotationFeatures)Enum.Parse(typeof(ImGearPDFToSVGAnnotationFeatures), annot.Type.String);
            else
                continue;

            if ((saveOptions.AnnotationFeatures & annotType) == annotType)
            {
                // Non-widgets keep None, and (flags & None) == None holds for any flags, so the
                // Acroform check below always passes for them.
                ImGearPDFToSVGAcroformFeatures acroformType = ImGearPDFToSVGAcroformFeatures.None;

                if (annotType == ImGearPDFToSVGAnnotationFeatures.Widget)
                {
                    // Widget subclasses are tested in this order; a widget that matches none of
                    // them is treated as a signature.
                    if (annot is PushButtonWidgetAnnotation)
                        acroformType = ImGearPDFToSVGAcroformFeatures.PushButton;
                    else if (annot is RadioButtonWidgetAnnotation)
                        acroformType = ImGearPDFToSVGAcroformFeatures.RadioButton;
                    else if (annot is CheckBoxWidgetAnnotation)
                        acroformType = ImGearPDFToSVGAcroformFeatures.Checkbox;
                    else if (annot is TextBoxWidgetAnnotation)
                        acroformType = ImGearPDFToSVGAcroformFeatures.Text;
                    else if (annot is ComboBoxWidgetAnnotation)
                        acroformType = ImGearPDFToSVGAcroformFeatures.ComboBox;
                    else if (annot is ListBoxWidgetAnnotation)
                        acroformType = ImGearPDFToSVGAcroformFeatures.ListBox;
                    else
                        acroformType = ImGearPDFToSVGAcroformFeatures.Signature;
                }

                if ((saveOptions.AcroformFeatures & acroformType) == acroformType)
                {
                    using (var annotForm = m_oInitPage.AnnotationManager.Appearances.GetAnnotationForm(annot))
                    {
                        // Annotations without an appearance form draw nothing.
                        if (annotForm != null)
                        { 
                            using (ImGearPDEContent content = annotForm.GetContent())
                            {
                                try
                                {
                                    // Clears the generator's rendered area and image position, as
                                    // convert_it does before each element.
                                    m_oSvgGenerator.m_oRenderedImage.Empty();
                                    m_oSvgGenerator.m_oImagePos = new ImGearDoublePoint(0, 0);

                                    // Content drawn by annotations only goes to the phantom content
                                    if (m_oIgnoreContentDrawer.AreChildsIgnoredByAnnotationsOnly(content))
                                    {
                                        m_oIgnoreContentDrawer.AddIgnoredElement(annotForm);
                                        // continue leaves the try, so the finally block flushes
                                        // this batch before the next annotation.
                                        continue;
                                    }

                                    // Pending batched content is drawn first, so the SVG keeps the
                                    // drawing order.
                                    m_oIgnoreContentDrawer.Flush();

                                    // Render
                                    var formMatrix = annotForm.GetXObjectMatrix();
                                    // The form's XObject matrix is combined with the inverse of
                                    // its own matrix. The product is the element matrix of the
                                    // State used only for the clip box; the content itself is
                                    // walked under the plain XObject matrix pushed below.
                                    var matrixFrom = ConvertMatrixToArray(formMatrix);

                                    var annotFormMatrix = annotForm.GetMatrix();
                                    var matrixTo = State.ReverseMatrix(ConvertMatrixToArray(annotFormMatrix));
                                    // The product is read back below in the ConvertMatrixToArray
                                    // layout: A and B from row 0, C and D from row 1, H and V from
                                    // row 2.
                                    var matrixResult = State.MultiplyMatrices(matrixFrom, matrixTo);


                                    // Prepare matrix for using by Svg engine
                                    var formMatrixConv = new ImGearPDFFixedMatrix
                                    {
                                        A = ImGearPDF.DoubleToFixed(matrixResult[0, 0]),
                                        B = ImGearPDF.DoubleToFixed(matrixResult[0, 1]),
                                        C = ImGearPDF.DoubleToFixed(matrixResult[1, 0]),
                                        D = ImGearPDF.DoubleToFixed(matrixResult[1, 1]),
                                        H = ImGearPDF.DoubleToFixed(matrixResult[2, 0]),
                                        V = ImGearPDF.DoubleToFixed(matrixResult[2, 1])
                                    };

                                    // The state gets a snapshot of the stack taken before this
                                    // form's matrix is pushed.
                                    var stateAnnot = new State(m_oInitPage, m_oMatrixStack.ToArray(), formMatrixConv);

                                    var clipPathId = FormTransofrmationAnnotation(annotForm, stateAnnot);


                                    // Pushed only for the content walk, so every State built
                                    // inside it includes this form's matrix.
                                    m_oMatrixStack.Push(formMatrix);

                                    // The container is clipped to the box pushed by
                                    // FormTransofrmationAnnotation.
                                    m_oSvgGenerator.BeginContainer(annotForm, clipPathId);

                                    convert_it(annotForm, content, m_oInitPage);

                                    m_oSvgGenerator.EndContainer();


                                    m_oMatrixStack.Pop();


                                    AnnotationTransofrmationPost();
                                }
                                finally
                                {
                                    // Flushes whatever the walk batched, even when it throws,
                                    // before the next annotation starts.
                                    m_oIgnoreContentDrawer.Flush();
                                }
                            }
                        }
                    }
                }
            }
        }
        finally
        {
            // The flag is reset for every annotation, skipped ones too. Widget annotations are not
            // disposed here; all other annotation objects are.
            IsRenderingAnnot = false;

            if (!(annot is WidgetAnnotation))
                annot.Dispose();
        }
    }
}





/// <summary>
/// Expands a PDF matrix into a 3x3 affine matrix in row-vector form: row 0 is (A, B, 0), row 1 is
/// (C, D, 0) and row 2 is (H, V, 1), with the zeros coming from the array's defaults. Example: A =
/// D = 1, H = 10, V = 20 gives [[1,0,0],[0,1,0],[10,20,1]], a translation by (10, 20).
/// </summary>
private double[,] ConvertMatrixToArray(ImGearPDFFixedMatrix matrix)
{
    var workingMatrix = new double[3, 3 ];

    workingMatrix[0, 0] = ImGearPDF.FixedToDouble(matrix.A);
    workingMatrix[0, 1] = ImGearPDF.FixedToDouble(matrix.B);
    workingMatrix[1, 0] = ImGearPDF.FixedToDouble(matrix.C);
    workingMatrix[1, 1] = ImGearPDF.FixedToDouble(matrix.D);
    workingMatrix[2, 0] = ImGearPDF.FixedToDouble(matrix.H);
    workingMatrix[2, 1] = ImGearPDF.FixedToDouble(matrix.V);
    workingMatrix[2, 2] = 1;

    return workingMatrix;
}




/// <summary>
/// Walks one content list in order and is the single recursion point for page content, forms,
/// containers, groups, annotation forms and phantom pages. Elements outside the current form box
/// are skipped, and images and shadings are drawn at once after a flush. Text and paths go to the
/// batch unless rendering is paused, and nested lists are either batched whole or walked inside an
/// SVG container.
/// </summary>
private void convert_it(ImGearPDEElement contextElement, ImGearPDEContent content, ImGearPDFPage page)
{
	// Text extraction here and ShowTextBlock in the finally block run only in batching mode, never
	// during a phantom redraw.
	var needIgnoreText = !m_bRenderingPaused;

    if (needIgnoreText)
		m_oSvgGenerator.TextExtractor.ExtractTexts(content);

    // BeginDrawingContent is matched by EndDrawingContent in the finally block.
    m_oSvgGenerator.BeginDrawingContent(content);
    m_oSvgGenerator.Reset();

    try
    {
		// This state carries the stacked form matrices and an element matrix with A and D set to
		// 1. It is used for culling and for form clip boxes, not for drawing.
		var tempMatrix = new ImGearPDFFixedMatrix();
		tempMatrix.A = tempMatrix.D = ImGearPDF.DoubleToFixed(1);
		var tempState = new State(m_oInitPage, m_oMatrixStack.ToArray(), tempMatrix);        

        // Start content drawning
        for (var i = 0; i < content.ElementCount; i++)
        using (var element = content.GetElement(i))
        {
			// Null elements and elements outside the current form or annotation box are skipped.
			if (element == null || !IsElementInAnnotationRect(element, tempState))
                continue;

             var elementType = element.Type;

             // Each element starts with a cleared rendered area and image position; DrawPath and
             // DrawShadedPath fill them in.
             m_oSvgGenerator.m_oRenderedImage.Empty();
             m_oSvgGenerator.m_oImagePos = new ImGearDoublePoint(0, 0);


            switch (elementType)
            {
                case ImGearPDEType.TEXT:
                    // Text is only batched in batching mode; in paused mode text elements are
                    // passed over here.
                    if (!m_bRenderingPaused)
                        m_oIgnoreContentDrawer.AddIgnoredElement(element);
                    break;

                case ImGearPDEType.PATH:
                    // While paused, a path at index 0 of any content list is skipped and other
                    // paths are drawn; while batching, every path goes into the batch.
                    if (m_bRenderingPaused && i == 0)
                        break;
                    
                    if (m_bRenderingPaused)
						DrawPath((ImGearPDEPath)(element));
                    else
                        m_oIgnoreContentDrawer.AddIgnoredElement(element);
                    break;

                case ImGearPDEType.IMAGE:
                    // A direct draw first flushes the batch, so earlier content is emitted before
                    // this element and the SVG keeps content order.
                    m_oIgnoreContentDrawer.Flush();
                    IMGDrawImage((ImGearPDEImage)(element));
                    break;

                case ImGearPDEType.FORM:
                    {
                        var form = (ImGearPDEForm)(element);

                        using (var tempContent = form.GetContent())
                        {
                            // A form whose whole content qualifies for batching is added as one
                            // element; otherwise it is walked with its clip box and matrix in
                            // effect.
                            if (m_oIgnoreContentDrawer.AreChildsIgnoredByAnnotationsOnly(tempContent))
                            {
								m_oIgnoreContentDrawer.AddIgnoredElement(element);
                            }
                            else
                            {
                                m_oIgnoreContentDrawer.Flush();

                                var formMatrix = form.GetXObjectMatrix();
                                
                                // The box pushed here is removed by AnnotationTransofrmationPost
                                // and the matrix push is undone by the pop, both after the
                                // container is closed.
                                var clipPathId = FormTransofrmationAnnotation(form, tempState);

                                m_oMatrixStack.Push(formMatrix);
                                m_oSvgGenerator.BeginContainer(form, clipPathId);
                                convert_it(form, tempContent, page);
                                m_oSvgGenerator.EndContainer();
                                
                                AnnotationTransofrmationPost();

                                m_oMatrixStack.Pop();
                            }
                        }
                        break;
                    }

                case ImGearPDEType.SHADING:
                    m_oIgnoreContentDrawer.Flush();
                    var shading = (ImGearPDEShading)element;
                    // The enclosing element is passed on so that DrawShadedPath can take the clip
                    // and area from a form.
                    DrawShadedPath(contextElement, shading);
                    break;             

                case ImGearPDEType.CONTAINER:
                    {
                        var container = (ImGearPDEContainer)element;
                        // The container's content is disposed in the finally block, whichever
                        // branch runs.
                        var contentContainer = container.GetContent();

                        try
                        {
                            if (m_oIgnoreContentDrawer.AreChildsIgnoredByAnnotationsOnly(contentContainer))
                            {
                                m_oIgnoreContentDrawer.AddIgnoredElement(element);
                            }
                            else
                            {
                                m_oIgnoreContentDrawer.Flush();
                                // Containers and groups open an SVG container with no clip path
                                // id.
                                m_oSvgGenerator.BeginContainer(container, "");

                                convert_it(element, contentContainer, page);

                                m_oSvgGenerator.EndContainer();
                            }
                        }
                        finally
                        {
                            if(contentContainer != null)
                                contentContainer.Dispose();
                        }
                        break;
                    }

                case ImGearPDEType.GROUP:
                    {
                        var grp = (ImGearPDEGroup)element;
                        using (var contentContainer = grp.GetContent())
                        {
                            if (m_oIgnoreContentDrawer.AreChildsIgnoredByAnnotationsOnly(contentContainer))
                            {
                                m_oIgnoreContentDrawer.AddIgnoredElement(element);
                            }
                            else
                            {
                                m_oIgnoreContentDrawer.Flush();
                                m_oSvgGenerator.BeginContainer(grp, "");
                                convert_it(element, contentContainer, page);
                                m_oSvgGenerator.EndContainer();
                            }
                        }
                        break;
                    }
            }
        }
    }
    finally
    {
        // The batch is flushed before EndDrawingContent, so batched elements are drawn within this
        // content's drawing; the colorspace names are reset whenever a list ends.
        m_oIgnoreContentDrawer.Flush();
        m_oSvgGenerator.ResetColorspaceNames();
        m_oSvgGenerator.EndDrawingContent();

        if (needIgnoreText)
            m_oSvgGenerator.TextExtractor.ShowTextBlock();
    }
}






/// <summary>
/// Maps a fixed-point page box to an axis-aligned SVG-space box. All four corners are transformed
/// because the matrix can rotate or flip, and the min and max of the results give Left &lt;= Right
/// and Top &lt;= Bottom. A null box yields a default rectangle.
/// </summary>
private ImGearDoubleRectangle ConvertFixedRectToDoubleConvertedToSVG(ImGearPDFFixedRect fixedRect, State state)
{
    var ret = new ImGearDoubleRectangle();

    if (fixedRect != null)
	{
        var matrix = state.GetInitPageToSvgMatrix();

        var convLeft = ImGearPDF.FixedToDouble(fixedRect.Left);
        var convTop = ImGearPDF.FixedToDouble(fixedRect.Top);
        var convRight = ImGearPDF.FixedToDouble(fixedRect.Right);
        var convBottom = ImGearPDF.FixedToDouble(fixedRect.Bottom);


        // Example: under a matrix mapping (x, y) to (x, 100 - y), a box with Left 10, Top 20,
        // Right 30 and Bottom 40 yields Top 60 and Bottom 80.
        var point1 = State.TransformPoint(matrix, new ImGearDoublePoint(convLeft, convTop));
        var point3 = State.TransformPoint(matrix, new ImGearDoublePoint(convLeft, convBottom));
        var point2 = State.TransformPoint(matrix, new ImGearDoublePoint(convRight, convTop));
        var point4 = State.TransformPoint(matrix, new ImGearDoublePoint(convRight, convBottom));

        ret.Left = Math.Min(point1.X, Math.Min(point3.X, Math.Min(point2.X, point4.X)));
        ret.Top = Math.Min(point1.Y, Math.Min(point3.Y, Math.Min(point2.Y, point4.Y)));
        ret.Right = Math.Max(point1.X, Math.Max(point3.X, Math.Max(point2.X, point4.X)));
        ret.Bottom = Math.Max(point1.Y, Math.Max(point3.Y, Math.Max(point2.Y, point4.Y)));
    }

    return ret;
}





/// <summary>
/// The rendered area is the intersection of the bounding boxes of all clip shapes, converted to SVG
/// space. With no clip or no shapes, the accumulator stays null and a default rectangle is
/// returned.
/// </summary>
private ImGearDoubleRectangle GetRenderingRect(ImGearPDEElement element, State state)
{
    ImGearPDFFixedRect fixedRect = null;

    ImGearPDEClip clip = element.GetClip();

    try
    {
        var clipElementsCount = clip != null ? clip.ShapesCount : 0;
        if (clipElementsCount > 0)
        {
            // Starting from null works because IntersectFixedRect returns a copy of the other box
            // when one side is null.
            for (var i = 0; i < clipElementsCount; i++)
                using (var clipElement = clip.GetElement(i))
                    fixedRect = IntersectFixedRect(fixedRect, clipElement.GetBBox());
        }
    }
    finally
    {
        // The clip is disposed even if reading a shape throws.
        if(clip != null)
            clip.Dispose();
    }

    return ConvertFixedRectToDoubleConvertedToSVG(fixedRect, state);
}





/// <summary>
/// Returns a new object, so the intersection can change the result without touching the caller's
/// box.
/// </summary>
private ImGearPDFFixedRect CopyFixedRect(ImGearPDFFixedRect fixedRect)
{
    return new ImGearPDFFixedRect
    {
        Left = fixedRect.Left,
        Top = fixedRect.Top,
        Right = fixedRect.Right,
        Bottom = fixedRect.Bottom
    };
}



/// <summary>
/// Intersects two fixed boxes. A null side yields a copy of the other box, and two nulls yield
/// null.
/// </summary>
private ImGearPDFFixedRect IntersectFixedRect(ImGearPDFFixedRect fixedRect1, ImGearPDFFixedRect fixedRect2)
{
    if (fixedRect1 == null || fixedRect2 == null)
    {
        if (fixedRect1 != null)
            return CopyFixedRect(fixedRect1);

        if (fixedRect2 != null)
            return CopyFixedRect(fixedRect2);

        return null;
    }


    // The second box is normalized first. The copy of the first keeps its orientation, so when its
    // Right is below its Left the clamps are applied with the roles swapped.
    var ret = CopyFixedRect(fixedRect1);

    int curRight2, curLeft2;
    if (fixedRect2.Right > fixedRect2.Left)
    {
        curLeft2 = fixedRect2.Left;
        curRight2 = fixedRect2.Right;
    }
    else
    {
        curLeft2 = fixedRect2.Right;
        curRight2 = fixedRect2.Left;
    }

    int curBottom2, curTop2;
    if (fixedRect2.Bottom > fixedRect2.Top)
    {
        curTop2 = fixedRect2.Top;
        curBottom2 = fixedRect2.Bottom;
    }
    else
    {
        curTop2 = fixedRect2.Bottom;
        curBottom2 = fixedRect2.Top;
    }


    // Example: first (0, 0, 100, 100) and second Left 150, Right 50, Top 0, Bottom 80 give
    // curLeft2 50 and curRight2 150, hence (50, 0, 100, 80). Boxes that do not overlap, such as
    // (0, 0, 10, 10) and (20, 20, 30, 30), come back with crossed edges: Left 20 and Right 10.
    if (ret.Right > ret.Left)
    {
        ret.Left = Math.Max(ret.Left, curLeft2);
        ret.Right = Math.Min(ret.Right, curRight2);
    }
    else
    {
        ret.Right = Math.Max(ret.Right, curLeft2);
        ret.Left = Math.Min(ret.Left, curRight2);
    }

    if (ret.Bottom > ret.Top)
    {
        ret.Top = Math.Max(ret.Top, curTop2);
        ret.Bottom = Math.Min(ret.Bottom, curBottom2);
    }
    else
    {
        ret.Bottom = Math.Max(ret.Bottom, curTop2);
        ret.Top = Math.Min(ret.Top, curBottom2);
    }


    return ret;
}





/// <summary>
/// The double-precision counterpart of IntersectFixedRect, without null handling: the second box is
/// normalized and the copy of the first keeps its orientation.
/// </summary>
private ImGearDoubleRectangle IntersectDoubleRect(ImGearDoubleRectangle doubleRect1, ImGearDoubleRectangle doubleRect2)
{
	var ret = new ImGearDoubleRectangle();

	ret.CopyFrom(doubleRect1);


    double curLeft2, curRight2;
    if (doubleRect2.Right > doubleRect2.Left)
    {
        curLeft2 = doubleRect2.Left;
        curRight2 = doubleRect2.Right;
    }
    else
    {
        curLeft2 = doubleRect2.Right;
        curRight2 = doubleRect2.Left;
    }

    double curTop2, curBottom2;
    if (doubleRect2.Bottom > doubleRect2.Top)
    {
        curTop2 = doubleRect2.Top;
        curBottom2 = doubleRect2.Bottom;
    }
    else
    {
        curTop2 = doubleRect2.Bottom;
        curBottom2 = doubleRect2.Top;
    }


    if (ret.Right > ret.Left)
    {
        ret.Left = Math.Max(ret.Left, curLeft2);
        ret.Right = Math.Min(ret.Right, curRight2);
    }
    else
    {
        ret.Right = Math.Max(ret.Right, curLeft2);
        ret.Left = Math.Min(ret.Left, curRight2);
    }

    if (ret.Bottom > ret.Top)
    {
        ret.Top = Math.Max(ret.Top, curTop2);
        ret.Bottom = Math.Min(ret.Bottom, curBottom2);
    }
    else
    {
        ret.Bottom = Math.Max(ret.Bottom, curTop2);
        ret.Top = Math.Min(ret.Top, curBottom2);
    }


    return ret;
}





/// <summary>
/// Deduplicates defs by their serialized markup, so equal OuterXml gives the same id. A new id is
/// the prefix plus the number of entries so far, so ids run 0, 1, 2 in first-seen order; the
/// element is stored under its id for WriteDefs. Example: a fourth distinct element gets suffix 3,
/// and repeating the first returns suffix 0.
/// </summary>
internal string AddToDefs(XmlElement element)
{
    var key = element.OuterXml;

    if (!m_mapDefsIds.ContainsKey(key))
    {
        var id = DEFS_ID_PREFIX + m_mapDefsIds.Count;
        m_mapDefsIds.Add(key, id);
        m_mapDefsElements.Add(id, element);
    }

    return m_mapDefsIds[key];
}





/// <summary>
/// Uses the same scheme for masks, keyed by the Base64 text: identical mask images share one id and
/// one stored ImageSvgData, the first one added.
/// </summary>
private string AddImageBase64ToDictionary(ImageSvgData mask)
{
    if (!m_mapMaskIds.ContainsKey(mask.ImageBase64))
    {
        var id = MASK_ID_PREFIX + m_mapMaskIds.Count;
        m_mapMaskIds.Add(mask.ImageBase64, id);
        m_mapMasks.Add(id, mask);
    }

    return m_mapMaskIds[mask.ImageBase64];
}





/// <summary>
/// Starts from Empty() and sets A and D to 1 on every branch.
/// </summary>
internal static ImGearPDFFixedMatrix GetDefaultMatrix(ImGearPDFPage page, ImGearRectangle cropRect)
{
    var matrix = new ImGearPDFFixedMatrix();
    matrix.Empty();

    var rotation = page.Rotation;

    if (rotation == ImGearRotationValues.VALUE_0 || rotation == ImGearRotationValues.VALUE_180)
    {
        matrix.A = ImGearPDF.DoubleToFixed(1.0);
        matrix.D = ImGearPDF.DoubleToFixed(1.0);
    }
    else
    {
        matrix.A = ImGearPDF.DoubleToFixed(1.0);
        matrix.D = ImGearPDF.DoubleToFixed(1.0);
    }

    return matrix;
}





    /// <summary>
    /// Raw data of an image stored in the SVG
    /// </summary>
    internal class ImageData
    {
        /// <summary>
        /// Image bytes as returned by GetData; FindEqual compares them byte by byte.
        /// </summary>
        internal byte[] Data;
        internal string Source;
        /// <summary>
        /// The prefix plus a sequence number that is unique within one cache.
        /// </summary>
        internal string Id;
        internal string Format;
        internal double Width;
        internal double Height;
    }





    /// <summary>
    /// Cache of image data, images with equal data share one entry
    /// </summary>
    internal class ImageDataCache
    {
        /// <summary>
        /// One counter serves all buckets, so each new entry's id is unique in the cache; it is
        /// never reset.
        /// </summary>
        private int m_nNextId;

        /// <summary>
        /// Buckets keyed by GetKey. Each bucket lists images that share size, bit depth, flags and
        /// component count but differ in their bytes.
        /// </summary>
        internal Dictionary<string, List<ImageData>> Images = new Dictionary<string, List<ImageData>>();


        /// <summary>
        /// Returns null when no bucket exists or when no entry has the same bytes.
        /// </summary>
        internal ImageData Find(ImGearPDEImage image)
        {
            ImageData ret = null;
            var key = GetKey(image);

            if (Images.ContainsKey(key))
            {
                var list = Images[key];
                ret = FindEqual(list, image);
            }

            return ret;
        }


        /// <summary>
        /// For equal bytes the existing entry is returned, and this call's source, format, width
        /// and height are dropped. Example: adding the same image twice returns one entry with one
        /// Id.
        /// </summary>
        internal ImageData Add(ImGearPDEImage image, string source, string format, double width, double height)
        {
            ImageData ret = null;
            var key = GetKey(image);

            if (!Images.ContainsKey(key))
                Images.Add(key, new List<ImageData>());

            var list = Images[key];
            var existing = FindEqual(list, image);

            if (existing == null)
            {
                ret = new ImageData();
                ret.Data = image.GetData();
                ret.Id = IMAGE_DATA_ID_PREFIX + (m_nNextId++).ToString();
                ret.Source = source;
                ret.Format = format;
                ret.Width = width;
                ret.Height = height;
                list.Add(ret);
            }
            else
                ret = existing;

            return ret;
        }


        /// <summary>
        /// A linear scan that compares lengths first, then bytes one by one. The first entry with
        /// identical bytes wins; null means none matched.
        /// </summary>
        private ImageData FindEqual(List<ImageData> list, ImGearPDEImage image)
        {
            ImageData ret = null;
            var data = image.GetData();

            foreach (var item in list)
            {
                if (data.Length == item.Data.Length)
                {
                    ret = item;

                    for (var i = 0; i < data.Length; i++)
                    {
                        if (data[i] != item.Data[i])
                        {
                            ret = null;
                            break;
                        }
                    }

                    if (ret != null)
                        break;
                }
            }

            return ret;
        }


        /// <summary>
        /// The key joins width, height, bits per component, flags and the colour component count,
        /// using 0 when the image has no colour space; the colour space is disposed after it is
        /// read.
        /// </summary>
        private string GetKey(ImGearPDEImage image)
        {
            var attrs = image.GetAttributes();
            var colorSpace = image.GetColorSpace();

            var key = string.Format(IMAGE_KEY_FORMAT, attrs.Width.ToString(), attrs.Height.ToString(),
                attrs.BitsPerComponent.ToString(), attrs.Flags.ToString(),
                (colorSpace == null ? 0 : colorSpace.ColorComponents).ToString());

            if (colorSpace != null)
                colorSpace.Dispose();

            return key;
        }
    }


}
}
