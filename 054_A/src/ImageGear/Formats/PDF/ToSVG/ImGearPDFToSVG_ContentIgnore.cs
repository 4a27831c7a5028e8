/*
 * Batches elements that the converter does not draw directly into the content of a template PDF
 * page, then draws the batch in one go. AddIgnoredElement opens a batch by loading the template
 * into the owner's m_oPdfDoc and starting an SVG container; it first closes the current batch when
 * the element's scale differs. Flush commits the page, round-trips the document through a memory
 * stream, and feeds the reloaded page back through convert_it with rendering paused before closing
 * the container. AreChildsIgnoredByAnnotationsOnly decides whether a whole nested content may be
 * batched as one element.
 */
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;


namespace ImageGear.Formats.PDF.ToSVG
{

internal sealed partial class ImGearPDFToSVG 
{
    /// <summary>
    /// Collects elements drawn by annotations into a phantom page and draws them together
    /// </summary>
    internal class IgnoreContentDrawer
    {
		private ImGearPDFToSVG m_pSvgDrawer;
        /// <summary>
        /// Content of the template's first page, which receives the batched elements; null when no
        /// batch is open.
        /// </summary>
        private ImGearPDEContent m_pPhantomContent;
        /// <summary>
        /// Scales of the open batch. They start at 0 and keep their last values after a flush.
        /// </summary>
        private double m_dPhantomXppRatio;
        private double m_dPhantomYppRatio;
        /// <summary>
        /// Next insertion index, so elements keep the order in which they were added; Flush resets
        /// it to 0.
        /// </summary>
        private int m_nElementCount;


        public IgnoreContentDrawer(ImGearPDFToSVG pSvgDrawer)
        {
            m_pSvgDrawer = pSvgDrawer;
        }






        /// <summary>
        /// Add an element to the phantom content
        /// </summary>
        /// <param name="element">Element to add</param>
        public void AddIgnoredElement(ImGearPDEElement element)
        {
            // All elements of a batch share one scale, so any change of HorizontalScale or
            // VerticalScale flushes first. The initial scales of 0 differ from any nonzero scale;
            // that Flush is a no-op, since no batch is open yet.
            var xppRatio = element.HorizontalScale;
            var yppRatio = element.VerticalScale;

            // Elements with another scale start a new phantom content
            if (xppRatio != m_dPhantomXppRatio || yppRatio != m_dPhantomYppRatio)
                Flush();

            // A batch opens when no template document is held; the SVG container started here is
            // closed by Flush.
            if (m_pSvgDrawer.m_oPdfDoc == null)
            {
                m_pSvgDrawer.LoadTemplatePDFDocument();

                var page = (ImGearPDFPage)(m_pSvgDrawer.m_oPdfDoc.Pages[0]);
                m_pPhantomContent = page.GetContent();

                m_pSvgDrawer.m_oSvgGenerator.BeginContainer(element, "");

                m_dPhantomXppRatio = xppRatio;
                m_dPhantomYppRatio = yppRatio;
            }

            // Invisible text is not drawn
            var textElement = element as ImGearPDEText;
            // Only the mode of the first run decides for the whole text element. The test comes
            // after the batch is opened, so an invisible text element can still open one.
            if (textElement != null && textElement.GetState(ImGearPDETextFlags.RUN, 0).RenderMode == 3)
                return;

            m_pPhantomContent.AddElement(m_nElementCount++, element);
        }






        /// <summary>
        /// Draw the collected phantom content and release it
        /// </summary>
        public void Flush()
        {
            // No-op when no batch is open.
            if (m_pSvgDrawer.m_oPdfDoc != null)
            {
                var page = (ImGearPDFPage)(m_pSvgDrawer.m_oPdfDoc.Pages[0]);
                // SetContent commits the added elements into the page before it is saved.
                page.SetContent();
                page.ReleaseContent();

                if (m_pPhantomContent != null)
                {
                    m_pPhantomContent.Dispose();
                    m_pPhantomContent = null;
                }

                ImGearPDFDocument oNewDoc = null;
                using (var stream = new MemoryStream())
                {
                    // Saving and reloading yields a new document whose page content is rebuilt
                    // from the saved data. The template is then disposed and cleared, so the next
                    // AddIgnoredElement opens a new batch.
                    ImGearFileFormats.SaveDocument(m_pSvgDrawer.m_oPdfDoc, stream, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.PDF, null);
                    stream.Position = 0;
                    oNewDoc = (ImGearPDFDocument)ImGearFileFormats.LoadDocument(stream, 0, 1);
                }

                m_pSvgDrawer.m_oPdfDoc.Dispose();
                m_pSvgDrawer.m_oPdfDoc = null;

                oNewDoc.PDFDoc.Prepare();

                // Paused mode makes convert_it draw paths instead of batching them again. The flag
                // is cleared after the container opened in AddIgnoredElement is closed.
                m_pSvgDrawer.m_bRenderingPaused = true;
                m_pSvgDrawer.DrawIgnoredContent(oNewDoc);
                m_pSvgDrawer.m_oSvgGenerator.EndContainer();
                m_pSvgDrawer.m_bRenderingPaused = false;

                oNewDoc.Dispose();

                m_nElementCount = 0;
            }
        }






        /// <summary>
        /// Are all content childs are drawn using annotations
        /// </summary>
        /// <param name="content">content for checking</param>
        /// <returns>True - all childs are drawn using annotations, false - there are drawn childs</returns>
        public bool AreChildsIgnoredByAnnotationsOnly(ImGearPDEContent content)
        {
            // The check starts with the scales of the current batch.
            return AreChildsIgnoredByAnnotationsOnly(content, m_dPhantomXppRatio, m_dPhantomYppRatio);
        }






       /// <summary>
       /// Text and the three nesting types can be batched; any other type, paths included, makes a
       /// content unbatchable.
       /// </summary>
       private bool UsedByAnnotation(ImGearPDEType type)
       {
            switch (type)
            {
                case ImGearPDEType.TEXT:
                case ImGearPDEType.FORM:
                case ImGearPDEType.CONTAINER:
                case ImGearPDEType.GROUP:
                    return true;

                default:
                    return false;
            }
        }






        /// <summary>
        /// Null or non-foreground content is never batchable. Each element needs a batchable type,
        /// and its scale multiplied by the accumulated scale must equal the batch's scale exactly;
        /// nested lists must pass recursively. The result is true only if this level holds at least
        /// one text element, so an empty list or one with only nested elements returns false.
        /// </summary>
        private bool AreChildsIgnoredByAnnotationsOnly(ImGearPDEContent content, double xppRatio, double yppRatio)
        {
            if (content == null)
                return false;

            if (content.Type != ImGearPDEContentType.FOREGROUND)
                return false;


            var ret = false;

            for (var i = 0; i < content.ElementCount; i++)
                using (var element = content.GetElement(i))
                {
                    if (element == null)
                        continue;

                    var type = element.Type;

                    if (!UsedByAnnotation(type))
                        return false;

                    // Example: a batch scale of 1 and an element scale of 2 give 2, which differs
                    // from 1, so the content is rejected; while the batch scales are still 0,
                    // every product is 0 and the test passes.
                    var newXppRatio = element.HorizontalScale * xppRatio;
                    var newYppRatio = element.VerticalScale * yppRatio;

                    if (newXppRatio != m_dPhantomXppRatio || newYppRatio != m_dPhantomYppRatio)
                        return false;

                    // Checking cascadly elements
                    if (type == ImGearPDEType.CONTAINER)
                    {
                        using(var contentLocal = ((ImGearPDEContainer)(element)).GetContent())
                        if (!AreChildsIgnoredByAnnotationsOnly(contentLocal, newXppRatio, newYppRatio))
                            return false;
                        continue;
                    }
                    else if (type == ImGearPDEType.FORM)
                    {
                        using(var contentLocal = ((ImGearPDEForm)(element)).GetContent())
                        if(!AreChildsIgnoredByAnnotationsOnly(contentLocal, newXppRatio, newYppRatio))
                            return false;
                        continue;
                    }
                    else if (type == ImGearPDEType.GROUP)
                    {
                        using(var contentLocal = ((ImGearPDEGroup)(element)).GetContent())
                        if(!AreChildsIgnoredByAnnotationsOnly(contentLocal, newXppRatio, newYppRatio))
                            return false;
                        continue;
                    }

                    ret = true;
                }
            
            return ret;
        }




    }


}
}
