using System;
using System.Runtime.InteropServices;

using ImageGear.Core;
using ImageGear.Formats.PDF;
using ImageGear.Comparison;
using System.Drawing;

namespace A
{
    /// <summary>
    /// Wraps a native markup placer that draws insert and delete highlights straight into the
    /// content streams of pages. S holds the native handle. It is created in the constructor and
    /// freed in IC.
    /// </summary>
    class GH : ImGearPDFObject, FH
    {
        [DllImport("igPDFnu.dll", EntryPoint = "CPDFMarkupPlacer_Create")]
        private static extern IntPtr CreateMarkupPlacer();

        [DllImport("igPDFnu.dll", EntryPoint = "CPDFMarkupPlacer_Delete")]
        private static extern IntPtr DeleteMarkupPlacer(IntPtr pMarkupPlacer);

        [DllImport("igPDFnu.dll", EntryPoint = "CPDFMarkupPlacer_MarkWordDeleted")]
        private static extern void MarkWordDeleted(IntPtr pMarkupPlacer,
                                                   [MarshalAs(UnmanagedType.LPWStr)]
                                                   string description,
                                                    [In]
                                                   IH[] quads,
                                                   int quadsCount,
                                                   IntPtr contentStream,
                                                   CRC value);

        [DllImport("igPDFnu.dll", EntryPoint = "CPDFMarkupPlacer_MarkImageInserted")]
        private static extern void MarkImageInserted(IntPtr pMarkupPlacer,
                                   ImGearPDFFixedRect bbox,
                                   IntPtr contentStream,
                                    CRC value);

        [DllImport("igPDFnu.dll", EntryPoint = "CPDFMarkupPlacer_MarkImageDeleted")]
        private static extern void MarkImageDeleted(IntPtr pMarkupPlacer,
                                   ImGearPDFFixedRect bbox,
                                   IntPtr contentStream,
                                    CRC value);

        [DllImport("igPDFnu.dll", EntryPoint = "CPDFMarkupPlacer_MarkWordInserted")]
        private static extern void MarkWordInserted(IntPtr pMarkupPlacer,
                                                    [MarshalAs(UnmanagedType.LPWStr)]
                                                   string description,
                                                    [In]
                                                   IH[] quads,
                                                   int quadsCount,
                                                   IntPtr contentStream,
                                                    CRC value);

        public GH()
        {
            S = CreateMarkupPlacer();
        }

        /// <summary>
        /// The finalizer calls Dispose so the native placer is freed even when the caller does not
        /// use a using block.
        /// </summary>
        ~GH()
        {
            Dispose();
        }

        internal override void IC()
        {
            DeleteMarkupPlacer(S);
        }

        #region Mark methods

        // Marks the CH object as deleted with a bounding box of the given color.
        public void EC(ImGearDocument A, CH B, Color color)
        {
            // B.PageNumber must already exist in A. The callers make sure of this by creating the
            // page before marking it.
            ImGearPDFPage pageOriginal = ((ImGearDocument)DocumentToPdfDocument(A)).Pages[B.PageNumber] as ImGearPDFPage;
            CRC crc = CRC.H(color);
            // The bounding box is converted to fixed-point values. The native call then receives
            // the raw handle of the page's content object.
            MarkImageDeleted(S, ConvertToFixedRect(B.BBox), ((ImGearPDFObject)pageOriginal.TC).S, crc);
        }

        // Marks the CH object as inserted with a bounding box of the given color.
        public void FC(ImGearDocument A, CH B, Color color)
        {
            ImGearPDFPage page2 = ((ImGearDocument)DocumentToPdfDocument(A)).Pages[B.PageNumber] as ImGearPDFPage;
            CRC crc = CRC.H(color);
            MarkImageInserted(S, ConvertToFixedRect(B.BBox), ((ImGearPDFObject)page2.TC).S, crc);
        }

        // Marks the BH object as deleted with a highlight of the given color.
        public void HC(ImGearDocument A, BH B, Color color)
        {
            ImGearPDFPage pageOriginal = ((ImGearDocument)DocumentToPdfDocument(A)).Pages[B.PageNumber] as ImGearPDFPage;
            CRC crc = CRC.H(color);

            // Each quad is copied into the blittable IH layout, because the native call expects an
            // array with the count passed separately.
            IH[] quads = new IH[B.Quads.Count];
            for (int i = 0; i < B.Quads.Count; i ++)
            {
                quads[i] = ConvertToFixedQuad(B.Quads[i]);
            }

            // The word's quads are used as they stand. A word with no quads passes an empty array
            // and a count of 0.
            MarkWordDeleted(S, B.ToString(), quads, quads.Length, ((ImGearPDFObject)pageOriginal.TC).S, crc);
        }

        // Marks the BH object as inserted with a highlight of the given color.
        public void GC(ImGearDocument A, BH B, Color color)
        {
            ImGearPDFPage page2 = ((ImGearDocument)DocumentToPdfDocument(A)).Pages[B.PageNumber] as ImGearPDFPage;
            CRC crc = CRC.H(color);

            IH[] quads = new IH[B.Quads.Count];
            for (int i = 0; i < B.Quads.Count; i++)
            {
                quads[i] = ConvertToFixedQuad(B.Quads[i]);
            }

            MarkWordInserted(S, B.ToString(), quads, quads.Length, ((ImGearPDFObject)page2.TC).S, crc);
        }
        #endregion

        #region Private methods

        // Returns self as an ImGearPDFDocument pointer if the source document is a PDF document.  Otherwise an exception is thrown.
        private ImGearPDFDocument DocumentToPdfDocument(ImGearDocument A)
        {
            // Any document that is not a PDF raises an ImGear error rather than a cast failure.
            if (A is ImGearPDFDocument == false)
            {
                ImGearException.ThrowError(ImGearErrorCodes.JetErrorArgScanSourceWrong, "This result can only be saved to PDF documents.");
            }
            return A as ImGearPDFDocument;
        }

        private ImGearPDFFixedRect ConvertToFixedRect(RectangleF src)
        {
            ImGearPDFFixedRect dest = new ImGearPDFFixedRect();
            // Each edge is converted on its own. Bottom and Right come from RectangleF, so they
            // equal Top plus Height and Left plus Width.
            dest.Top = ImGearPDF.DoubleToFixed(src.Top);
            dest.Bottom = ImGearPDF.DoubleToFixed(src.Bottom);
            dest.Left = ImGearPDF.DoubleToFixed(src.Left);
            dest.Right = ImGearPDF.DoubleToFixed(src.Right);

            return dest;
        }

        private IH ConvertToFixedQuad(ImGearPDFFixedQuad src)
        {
            // The corners are copied into their fixed slots, A top-left, B top-right, C
            // bottom-left and D bottom-right. H maps to the first coordinate and V to the second.
            return new IH()
            {
                A = new HH() { A = src.TopLeft.H, B = src.TopLeft.V},
                B = new HH() { A = src.TopRight.H, B = src.TopRight.V},
                C = new HH() { A = src.BottomLeft.H, B = src.BottomLeft.V},
                D = new HH() { A = src.BottomRight.H, B = src.BottomRight.V},
            };
        }
        #endregion
    }
}
