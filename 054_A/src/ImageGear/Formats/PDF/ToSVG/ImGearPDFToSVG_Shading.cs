/*
 * Draws one shading element: when its shading resource is a dictionary, it computes a clip path
 * and the rendered area in SVG space, then hands the dictionary, the shading matrix, the clip id
 * and the stacked form matrices to the generator.
 */
using System;
using ImageGear.Core;
using ImageGear.Formats.PDF;


namespace ImageGear.Formats.PDF.ToSVG
{

internal sealed partial class ImGearPDFToSVG 
{





    private void DrawShadedPath(ImGearPDEElement oContextElement, ImGearPDEShading oShading)
    {
        using (var shadingDict = oShading.GetShading())
            if (shadingDict is ImGearPDFBasDict)
            {
                var curMatrix = oShading.GetMatrix();

                var tempMatrix = new ImGearPDFFixedMatrix();
                tempMatrix.A = tempMatrix.D = ImGearPDF.DoubleToFixed(1.0);
                var tempState = new State(m_oInitPage, m_oMatrixStack.ToArray(), tempMatrix);

                // Inside a form, the clip and area come from the form, not from the shading.
                var element = (oContextElement is ImGearPDEForm) ? oContextElement : oShading;

                string clipPathId = GetClipPath(element, tempState);


                m_oSvgGenerator.m_oRenderedImage = GetRenderingRect(element, tempState);


                // The smaller edge on each axis becomes the image position.
                var minLeft = Math.Min(m_oSvgGenerator.m_oRenderedImage.Left, m_oSvgGenerator.m_oRenderedImage.Right);
                var minTop = Math.Min(m_oSvgGenerator.m_oRenderedImage.Top, m_oSvgGenerator.m_oRenderedImage.Bottom);

                m_oSvgGenerator.m_oImagePos = new ImGearDoublePoint(minLeft, minTop);

                // Rendering
                m_oSvgGenerator.DrawShadedPath(shadingDict, curMatrix, clipPathId, m_oMatrixStack.ToArray());

            }
    }


}
}
