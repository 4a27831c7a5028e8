using ImageGear.Formats.PDF;

namespace Core
{
    /// <summary>
    /// Reads numbers out of Cos objects: arrays of numbers, and single numbers, integer or fixed.
    /// </summary>
    internal static class BasObjReader
    {
        /// <summary>The numbers of the array, or null when there is no array.</summary>
        internal static double[] ReadDoubleArray(ImGearPDFBasArray array)
        {
            if (array == null)
                return null;
            double[] values = new double[array.Length];
            for (int i = 0; i < values.Length; i++)
            {
                using (ImGearPDFBasObj item = array.Get((uint)i))
                {
                    values[i] = ImGearPDF.NumericToDouble(item);
                }
            }
            return values;
        }

        /// <summary>The number, or 0 when there is none.</summary>
        internal static double ReadNumbers(ImGearPDFBasObj number)
        {
            return number == null ? 0 : ImGearPDF.NumericToDouble(number);
        }
    }

    /// <summary>
    /// Reads one number of a Cos array: as a 16.16 fixed value (uint index) or as a double (int index); or a single
    /// number as an integer.
    /// </summary>
    internal static class BasNumberReader
    {
        internal static int A(ImGearPDFBasArray array, uint index)
        {
            using (ImGearPDFBasObj item = array.Get(index))
            {
                ImGearPDFBasFixed fixedNumber = item as ImGearPDFBasFixed;
                return fixedNumber != null ? fixedNumber.Value : ImGearPDF.IntToFixed(((ImGearPDFBasInt)item).Value);
            }
        }

        /// <summary>The value of an integer or fixed number, as an integer.</summary>
        internal static int A(ImGearPDFBasObj number)
        {
            return (int)ImGearPDF.NumericToDouble(number);
        }

        internal static double A(ImGearPDFBasArray array, int index)
        {
            using (ImGearPDFBasObj item = array.Get((uint)index))
            {
                return ImGearPDF.NumericToDouble(item);
            }
        }
    }
}
