/*
 * Helpers that read numbers and a matrix out of low-level PDF objects, plus an enumerator over a
 * document's pages. The numeric readers accept fixed-point and integer objects and return 0 for
 * any other type. B yields the fixed-point form, which C, D, E and the matrix reader build on.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace A
{
    class ZPC
    {
        /// <summary>
        /// Fixed values are converted to double and cast, which truncates toward zero, so 2.75
        /// gives 2 and -2.75 gives -2. Integers are returned as they are.
        /// </summary>
        public static int A(ImageGear.Formats.PDF.ImGearPDFBasObj obj)
        {
            if (obj is ImageGear.Formats.PDF.ImGearPDFBasFixed)
            {
                ImageGear.Formats.PDF.ImGearPDFBasFixed val = obj as ImageGear.Formats.PDF.ImGearPDFBasFixed;
                return (int)ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(val.Value);
            }
            else if (obj is ImageGear.Formats.PDF.ImGearPDFBasInt)
            {
                ImageGear.Formats.PDF.ImGearPDFBasInt val = obj as ImageGear.Formats.PDF.ImGearPDFBasInt;
                return val.Value;
            }
            return 0;
        }
        /// <summary>
        /// Returns a fixed object's Value unchanged and converts an integer with IntToFixed.
        /// </summary>
        public static int B(ImageGear.Formats.PDF.ImGearPDFBasObj obj)
        {
            if (obj is ImageGear.Formats.PDF.ImGearPDFBasFixed)
            {
                ImageGear.Formats.PDF.ImGearPDFBasFixed val = obj as ImageGear.Formats.PDF.ImGearPDFBasFixed;
                return val.Value;
            }
            else if (obj is ImageGear.Formats.PDF.ImGearPDFBasInt)
            {
                ImageGear.Formats.PDF.ImGearPDFBasInt val = obj as ImageGear.Formats.PDF.ImGearPDFBasInt;
                return ImageGear.Formats.PDF.ImGearPDF.IntToFixed(val.Value);
            }
            return 0;
        }

        /// <summary>
        /// The element is disposed after it is read; an element of any other type gives 0.
        /// </summary>
        public static int C(ImageGear.Formats.PDF.ImGearPDFBasArray array, uint index)
        {
            int value = 0;
            using (ImageGear.Formats.PDF.ImGearPDFBasObj obj = array.Get(index))
            {
                value = B(obj);
            }
            return value;
        }

        public static double[] D(ImageGear.Formats.PDF.ImGearPDFBasArray array)
        {
            // Each element goes through B and then FixedToDouble, so integer 3 and fixed 3.0 both
            // give 3.0.
            double[] values = new double[array.Length];
            for (int i = 0; i < values.Length; i++)
            {
                using (ImageGear.Formats.PDF.ImGearPDFBasObj obj = array.Get((uint)i))
                {
                    values[i] = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(B(obj));
                }
            }
            return values;
        }
        /// <summary>
        /// Integers are widened directly, and fixed values go through B, so both paths give the
        /// same double.
        /// </summary>
        public static double E(ImageGear.Formats.PDF.ImGearPDFBasObj obj)
        {
            if (obj is ImageGear.Formats.PDF.ImGearPDFBasFixed)
            {
                return ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(B(obj));
            }
            else if (obj is ImageGear.Formats.PDF.ImGearPDFBasInt)
            {
                ImageGear.Formats.PDF.ImGearPDFBasInt val = obj as ImageGear.Formats.PDF.ImGearPDFBasInt;
                return val.Value;
            }
            return 0.0;
        }
        public static double F(ImageGear.Formats.PDF.ImGearPDFBasArray array, int index)
        {
            using (ImageGear.Formats.PDF.ImGearPDFBasObj obj = array.Get((uint)index))
            {
                return E(obj);
            }
        }

        /// <summary>
        /// Reads a six-element array under the key CVC.B(5274) into A, B, C, D, H and V in that
        /// order, as fixed-point values. If that entry is not an array, the matrix is returned as
        /// newly constructed.
        /// </summary>
        public static ImageGear.Formats.PDF.ImGearPDFFixedMatrix G(ImageGear.Formats.PDF.ImGearPDFBasDict dict)
        {
            ImageGear.Formats.PDF.ImGearPDFFixedMatrix matrix = new ImageGear.Formats.PDF.ImGearPDFFixedMatrix();
            using (ImageGear.Formats.PDF.ImGearPDFBasObj obj = dict.Get(new ImageGear.Formats.PDF.ImGearPDFAtom(CVC.B(5274))))
            {
                if (obj.Type == ImageGear.Formats.PDF.ImGearPDFBasicType.ARRAY)
                {
                    ImageGear.Formats.PDF.ImGearPDFBasArray array = obj as ImageGear.Formats.PDF.ImGearPDFBasArray;
                    matrix.A = ZPC.C(array, 0);
                    matrix.B = ZPC.C(array, 1);
                    matrix.C = ZPC.C(array, 2);
                    matrix.D = ZPC.C(array, 3);
                    matrix.H = ZPC.C(array, 4);
                    matrix.V = ZPC.C(array, 5);
                }
            }
            return matrix;
        }       
    }

    internal sealed class AQC : IEnumerator
    {
        ImageGear.Formats.PDF.ImGearPDFDocumentPageArray pages;

        /// <summary>
        /// -1 means before the first page, so MoveNext must run before Current is read.
        /// </summary>
        int index = -1;

        internal AQC(ImageGear.Formats.PDF.ImGearPDFDocumentPageArray pages)
        {
            this.pages = pages;
        }

        public object Current => pages[index];

        /// <summary>
        /// For two pages it returns true (index 0), true (index 1), then false with the index left
        /// at 1.
        /// </summary>
        public bool MoveNext()
        {
            if (index < pages.Count - 1)
            {
                index++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns to the start, so the next MoveNext yields the first page again.
        /// </summary>
        public void Reset()
        {
            index = -1;
        }
    }


}
