/*
 * Holds two static calls into the native graphics layer: one fetches the default graphic state,
 * and the other evaluates a native function on float inputs.
 */
namespace A
{
    using ImageGear.Formats.PDF;
    using System;
    using System.Runtime.InteropServices;

    internal class TOC : ImGearPDFObject
    {
        [DllImport("igPDFnu.dll", EntryPoint="CPDEGeneral_GetDefaultGState", CallingConvention=CallingConvention.Cdecl)]
        private static extern void GetDefaultGState([In, Out] QRC state);
        [DllImport("igPDFnu.dll", EntryPoint="CPDEGeneral_ApplyFunction", CallingConvention=CallingConvention.Cdecl)]
        private static extern void ApplyFunction(IntPtr function, [MarshalAs(UnmanagedType.LPArray)] float[] input, [MarshalAs(UnmanagedType.LPArray)] float[] output);
        public TOC()
        {
        }

        internal override void IC()
        {
        }

        /// <summary>
        /// Fills a QRC from the native default and wraps it. Any exception gives null.
        /// </summary>
        public static ImGearPDEGraphicState DG()
        {
            ImGearPDEGraphicState state = null;
            try
            {
                QRC qrc = new QRC();
                GetDefaultGState(qrc);
                state = new ImGearPDEGraphicState(qrc);
            }
            catch (Exception)
            {
            }
            return state;
        }

        /// <summary>
        /// The output array has 16 slots preset to NaN, so any slot the function does not write
        /// stays NaN. Any exception, including one from the native call, gives null.
        /// </summary>
        internal static float[] FG(IntPtr function, float[] input)
        {
            float[] array = null;
            try
            {
                array = new float[0x10];
                for (int i = 0; i < 0x10; i++)
                {
                    array[i] = float.NaN;
                }
                ApplyFunction(function, input, array);
            }
            catch (Exception)
            {
                array = null;
            }
            return array;
        }
    }
}
