/*
 * Supports the drawing steps with text-aware clipping, phantom-page redraws, and path and image
 * output. GetClipPath uses IsTextInClip and IsTextInContent to check whether an element's clip
 * holds text. If it does and rendering is not paused, ConvertTextToPDF copies the element into a
 * fresh template document and round-trips it through a memory stream, and the clip is read from
 * the copy. DrawPath and IMGDrawImage each build a State from the matrix stack and the element's
 * matrix, obtain a clip id and call the generator, while DrawIgnoredContent runs the first page of
 * a reloaded phantom document back through convert_it.
 */
using System;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;


namespace ImageGear.Formats.PDF.ToSVG
{
internal sealed partial class ImGearPDFToSVG 
{





    private ImGearPDFDocument ConvertTextToPDF(ImGearPDEElement textElement)
    {
        // Any template document still held is disposed before a fresh one is loaded.
        if(m_oPdfDoc != null)
            m_oPdfDoc.Dispose();

        LoadTemplatePDFDocument();
        
        var page = (ImGearPDFPage)(m_oPdfDoc.Pages[0]);

        using (var content = page.GetContent())
        {
            // The element goes in at index 0, and SetContent commits it into the page.
            content.AddElement(0, textElement);
            var res = page.SetContent();

            page.ReleaseContent();
        }

        ImGearPDFDocument oNewInitPDFDoc = null;
        using (var stream = new MemoryStream())
        {
            // The caller owns the reloaded document; m_oPdfDoc is disposed and left null.
            ImGearFileFormats.SaveDocument(m_oPdfDoc, stream, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.PDF, null);
            stream.Position = 0;
            oNewInitPDFDoc = (ImGearPDFDocument)ImGearFileFormats.LoadDocument(stream, 0, 1);
        }
        m_oPdfDoc.Dispose();
        m_oPdfDoc = null;

        return oNewInitPDFDoc;
    }





    /// <summary>
    /// Loads the embedded template resource into m_oPdfDoc; callers add elements to the content of
    /// its first page.
    /// </summary>
    private void LoadTemplatePDFDocument()
    {
        using (var stream = new MemoryStream(Resources.small_transp_object))
            m_oPdfDoc = (ImGearPDFDocument)ImGearFileFormats.LoadDocument(stream, 0, 1);
    }





    /// <summary>
    /// Callers set m_bRenderingPaused first, so convert_it draws instead of batching. The content
    /// is disposed in any case, but the page content is released only after a successful walk.
    /// </summary>
    private void DrawIgnoredContent(ImGearPDFDocument document)
    {
        var page = (ImGearPDFPage)(document.Pages[0]);
        var content = page.GetContent();

        try
        {
            convert_it(null, content, page);
            page.ReleaseContent();
        }
        finally
        {
            if (content != null)
                content.Dispose();
        }
    }





    /// <summary>
    /// Returns an empty string when there is no element, no clip or no clip shapes; otherwise it
    /// returns the name of the clip path that RenderClip wrote.
    /// </summary>
    private string GetClipPath(ImGearPDEElement element, State state)
    {
        ImGearPDFDocument tempDoc = null;
        ImGearPDFPage tempPage = null;
        ImGearPDEElement tempElement = null;
        var clipPathId = string.Empty;

        try
        {
            // A clip that holds text is taken from a copy of the element
            if (!m_bRenderingPaused && IsTextInClip(element))
            {
                tempDoc = ConvertTextToPDF(element);
                tempDoc.PDFDoc.Prepare();
                tempPage = (ImGearPDFPage)(tempDoc.Pages[0]);

                var content = tempPage.GetContent();
                try
                {
                    // The copy's element is taken from index 1, and only when more than one
                    // element exists; with fewer, element becomes null and no clip is drawn.
                    if (content.ElementCount > 1)
                        tempElement = content.GetElement(1);
                }
                finally
                {
                    if (content != null)
                        content.Dispose();
                }

                element = tempElement;
            }

            if (element != null)
            {
                using (var clip = element.GetClip())
                {
                    if (clip != null)
                    {
                        if (clip.ShapesCount > 0)
                        {
                            var clipRenderer = new RenderClip(this, clip);
                            // IsRenderingAnnot is passed on to the clip drawing.
                            clipRenderer.DrawClip(IsRenderingAnnot);
                            clipPathId = clipRenderer.LastClipPathName;
                        }
                    }
                }
            }
        }
        finally
        {
            // The copied element, its page and the temporary document are released in that order,
            // on every way out.
            if (tempElement != null)
                tempElement.Dispose();

            if (tempPage != null)
            {
                tempPage.ReleaseContent();
                tempPage.Dispose();
            }

            if (tempDoc != null)
                tempDoc.Dispose();
        }

        return clipPathId;
    }
    
    
    
    /// <summary>
    /// Looks for text among the clip shapes, searching containers and groups at any depth but not
    /// forms. It stops at the first hit and returns false when there is no clip.
    /// </summary>
    private bool IsTextInClip(ImGearPDEElement element)
    {
        bool ret = false;
        using(var clip = element.GetClip())
        {
            if(clip != null)
            {
                int hh = 0;
            
                hh = clip.ShapesCount;
                if(hh>0)
                {
                    for(var j = 0; j < hh; j++)
                    {
                        using(var clipElem = clip.GetElement(j))
                        {
                            if(clipElem.Type == ImGearPDEType.TEXT)
                                return true;
                            else if(clipElem.Type == ImGearPDEType.CONTAINER)
                            {
                                using (var contentLocal = ((ImGearPDEContainer)(clipElem)).GetContent())
                                    ret = IsTextInContent(contentLocal);
                                if(ret == true)
                                    break;
                            }
                            else if(clipElem.Type == ImGearPDEType.GROUP)
                            {
                                using (var contentLocal = ((ImGearPDEGroup)(clipElem)).GetContent())
                                    ret = IsTextInContent(contentLocal);
                                if(ret == true)
                                    break;
                            }
                        }
                    }
                }
                
                return ret;
            }
        }

        return false;
    }


    
    /// <summary>
    /// The same recursive search over a content list; it returns true at the first text element.
    /// </summary>
    private bool IsTextInContent(ImGearPDEContent content)
    {
        bool ret = false;

        var count = content.ElementCount;
        for(int i = 0; i < count; i++)
        using(var elem = content.GetElement(i))
        {
            if(elem.Type == ImGearPDEType.TEXT)
                return true;
            else if(elem.Type == ImGearPDEType.CONTAINER)
            {
                using (var contentLocal = ((ImGearPDEContainer)(elem)).GetContent())
                    ret = IsTextInContent(contentLocal);
                if (ret)
                    break;
            }
            else if(elem.Type == ImGearPDEType.GROUP)
            {
                using (var contentLocal = ((ImGearPDEGroup)(elem)).GetContent())
                    ret = IsTextInContent(contentLocal);
                if(ret == true)
                    break;
            }
        }

        return ret;
    }





    /// <summary>
    /// Builds the state from the stacked matrices and the path's own matrix, then sets the
    /// rendered-area fields before the generator draws.
    /// </summary>
    private void DrawPath(ImGearPDEPath path)
    {
        var opArray = path.GetPathData();
        var flags = path.PaintOp;

        using (var gs = path.GetGState())
        {
			var state = new State(m_oInitPage, m_oMatrixStack.ToArray(), path.GetMatrix());
			var renderData = new RenderData(opArray, state);
            
            var pathName = renderData.CreatePathName(IsRenderingAnnot);
            
            var clipPathId = GetClipPath(path, state);

            // The rectangle keeps the raw box values in page units, while the position is the
            // box's Left and Top corner mapped into SVG space by the state. Without a box, the
            // position is 0,0 and the rectangle stays as convert_it cleared it.
            var fixedBBox = path.GetBBox();

            if (fixedBBox != null)
            {
                m_oSvgGenerator.m_oRenderedImage.Left = ImGearPDF.FixedToDouble(fixedBBox.Left);
                m_oSvgGenerator.m_oRenderedImage.Top = ImGearPDF.FixedToDouble(fixedBBox.Top);
                m_oSvgGenerator.m_oRenderedImage.Right = ImGearPDF.FixedToDouble(fixedBBox.Right);
                m_oSvgGenerator.m_oRenderedImage.Bottom = ImGearPDF.FixedToDouble(fixedBBox.Bottom);

                m_oSvgGenerator.m_oImagePos = state.ConvertInitPageToSvgPoint(new ImGearPDFFixedPoint(fixedBBox.Left, fixedBBox.Top), false);
            }
            else
            {
                m_oSvgGenerator.m_oImagePos.X = 0;
                m_oSvgGenerator.m_oImagePos.Y = 0;
            }
			
            m_oSvgGenerator.DrawPath(opArray, pathName, flags, gs, clipPathId, path.VerticalScale, path.HorizontalScale, state);
        }
    }





    /// <summary>
    /// Order matters here: the clip is taken before Prepare, and the colour space names from the
    /// image dictionary are set only for Prepare and reset afterward if they were set.
    /// </summary>
    private void IMGDrawImage(ImGearPDEImage image)
    {
        var state = new State(m_oInitPage, m_oMatrixStack.ToArray(), image.GetMatrix());
        var imageSVG = new ImageSVG(image, state, this);


        var clipPathId = GetClipPath(image, state);

        var maskData = "";

        var colorSpaceSet = false;

        try
        {
            var dict = image.GetDictionary();

            try
            {
                colorSpaceSet = m_oSvgGenerator.SetColorspaceNames(dict);
            }
            finally
            {
                if(dict != null)
                    dict.Dispose();
            }

            imageSVG.Prepare();
        }
        finally
        {
            if(colorSpaceSet)
                m_oSvgGenerator.ResetColorspaceNames();
        }

        maskData = "";
        // A mask id is registered only for a non-empty Base64 string; identical masks share one
        // id.
        if (imageSVG.Mask != null)
            if (imageSVG.Mask.ImageBase64 != null)
                if (imageSVG.Mask.ImageBase64 != "")
                    maskData = AddImageBase64ToDictionary(imageSVG.Mask);

        
        // With a mask and no image data id, the image is drawn with its graphics state; with a
        // data id it is drawn without one; with neither, nothing is drawn.
        if (imageSVG.Mask != null && string.IsNullOrEmpty(imageSVG.ImageDataId))
        {
            using(var gs = image.GetGState())
            {
                m_oSvgGenerator.DrawImage(imageSVG, clipPathId, maskData, gs);
            }
        }
        else if (!string.IsNullOrEmpty(imageSVG.ImageDataId))
            m_oSvgGenerator.DrawImage(imageSVG, clipPathId, maskData);

    }
    


}
}
