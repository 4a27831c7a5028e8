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
    /// content streams of pages. NativeHandle holds the native handle. It is created in the
    /// constructor and freed in ReleaseNative.
    /// </summary>
    class MarkupPlacer : ImGearPDFObject, IChangeMarker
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
                                                   IntPairSet[] quads,
                                                   int quadsCount,
                                                   IntPtr contentStream,
                                                   MarkupColor value);

        [DllImport("igPDFnu.dll", EntryPoint = "CPDFMarkupPlacer_MarkImageInserted")]
        private static extern void MarkImageInserted(IntPtr pMarkupPlacer,
                                   ImGearPDFFixedRect bbox,
                                   IntPtr contentStream,
                                    MarkupColor value);

        [DllImport("igPDFnu.dll", EntryPoint = "CPDFMarkupPlacer_MarkImageDeleted")]
        private static extern void MarkImageDeleted(IntPtr pMarkupPlacer,
                                   ImGearPDFFixedRect bbox,
                                   IntPtr contentStream,
                                    MarkupColor value);

        [DllImport("igPDFnu.dll", EntryPoint = "CPDFMarkupPlacer_MarkWordInserted")]
        private static extern void MarkWordInserted(IntPtr pMarkupPlacer,
                                                    [MarshalAs(UnmanagedType.LPWStr)]
                                                   string description,
                                                    [In]
                                                   IntPairSet[] quads,
                                                   int quadsCount,
                                                   IntPtr contentStream,
                                                    MarkupColor value);

        public MarkupPlacer()
        {
            NativeHandle = CreateMarkupPlacer();
        }

        /// <summary>
        /// The finalizer calls Dispose so the native placer is freed even when the caller does not
        /// use a using block.
        /// </summary>
        ~MarkupPlacer()
        {
            Dispose();
        }

        internal override void ReleaseNative()
        {
            DeleteMarkupPlacer(NativeHandle);
        }

        #region Mark methods

        // Marks the ImageItem object as deleted with a bounding box of the given color.
        public void MarkDeletedBlock(ImGearDocument A, ImageItem B, Color color)
        {
            // B.PageNumber must already exist in A. The callers make sure of this by creating the
            // page before marking it.
            ImGearPDFPage pageOriginal = ((ImGearDocument)DocumentToPdfDocument(A)).Pages[B.PageNumber] as ImGearPDFPage;
            MarkupColor crc = MarkupColor.H(color);
            // The bounding box is converted to fixed-point values. The native call then receives
            // the raw handle of the page's content object.
            MarkImageDeleted(NativeHandle, ConvertToFixedRect(B.BBox), ((ImGearPDFObject)pageOriginal.GetNativePage()).NativeHandle, crc);
        }

        // Marks the ImageItem object as inserted with a bounding box of the given color.
        public void MarkInsertedBlock(ImGearDocument A, ImageItem B, Color color)
        {
            ImGearPDFPage page2 = ((ImGearDocument)DocumentToPdfDocument(A)).Pages[B.PageNumber] as ImGearPDFPage;
            MarkupColor crc = MarkupColor.H(color);
            MarkImageInserted(NativeHandle, ConvertToFixedRect(B.BBox), ((ImGearPDFObject)page2.GetNativePage()).NativeHandle, crc);
        }

        // Marks the TextItem object as deleted with a highlight of the given color.
        public void MarkDeletedWord(ImGearDocument A, TextItem B, Color color)
        {
            ImGearPDFPage pageOriginal = ((ImGearDocument)DocumentToPdfDocument(A)).Pages[B.PageNumber] as ImGearPDFPage;
            MarkupColor crc = MarkupColor.H(color);

            // Each quad is copied into the blittable IntPairSet layout, because the native call expects an
            // array with the count passed separately.
            IntPairSet[] quads = new IntPairSet[B.Quads.Count];
            for (int i = 0; i < B.Quads.Count; i ++)
            {
                quads[i] = ConvertToFixedQuad(B.Quads[i]);
            }

            // The word's quads are used as they stand. A word with no quads passes an empty array
            // and a count of 0.
            MarkWordDeleted(NativeHandle, B.ToString(), quads, quads.Length, ((ImGearPDFObject)pageOriginal.GetNativePage()).NativeHandle, crc);
        }

        // Marks the TextItem object as inserted with a highlight of the given color.
        public void MarkInsertedWord(ImGearDocument A, TextItem B, Color color)
        {
            ImGearPDFPage page2 = ((ImGearDocument)DocumentToPdfDocument(A)).Pages[B.PageNumber] as ImGearPDFPage;
            MarkupColor crc = MarkupColor.H(color);

            IntPairSet[] quads = new IntPairSet[B.Quads.Count];
            for (int i = 0; i < B.Quads.Count; i++)
            {
                quads[i] = ConvertToFixedQuad(B.Quads[i]);
            }

            MarkWordInserted(NativeHandle, B.ToString(), quads, quads.Length, ((ImGearPDFObject)page2.GetNativePage()).NativeHandle, crc);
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

        private IntPairSet ConvertToFixedQuad(ImGearPDFFixedQuad src)
        {
            // The corners are copied into their fixed slots, First top-left, Second top-right, Third
            // bottom-left and Fourth bottom-right. H maps to the first coordinate and V to the second.
            return new IntPairSet()
            {
                First = new IntPair() { First = src.TopLeft.H, Second = src.TopLeft.V},
                Second = new IntPair() { First = src.TopRight.H, Second = src.TopRight.V},
                Third = new IntPair() { First = src.BottomLeft.H, Second = src.BottomLeft.V},
                Fourth = new IntPair() { First = src.BottomRight.H, Second = src.BottomRight.V},
            };
        }
        #endregion
    }
}
