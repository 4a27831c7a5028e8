/*
 * Wraps a native pattern element, either adopting a handle or creating one from a dictionary's
 * handle. FJ exposes the element's underlying object.
 */
namespace A
{
    using ImageGear.Formats.PDF;
    using System;
    using System.Runtime.InteropServices;

    internal class WOC : ImGearPDEElement
    {
        [DllImport("igPDFnu.dll", EntryPoint="CPDEPattern_Create", CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr CreatePattern(IntPtr dict);
        [DllImport("igPDFnu.dll", EntryPoint="CPDEPattern_GetCosObj", CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr GetCosObj(IntPtr handle);
        internal WOC(IntPtr handle)
        {
            this.S = handle;
        }

        /// <summary>
        /// A null dict throws on dict.S, and that exception goes to DR.
        /// </summary>
        internal WOC(ImGearPDFBasDict dict)
        {
            try
            {
                this.S = CreatePattern(dict.S);
                this.ER(false);
            }
            catch (Exception exception)
            {
                this.DR(exception);
            }
        }

        /// <summary>
        /// Has no try. The handle from GetCosObj is passed to ImGearPDFBasObj.TE to build the
        /// returned object.
        /// </summary>
        public ImGearPDFBasObj FJ()
        {
            IntPtr handle = GetCosObj(this.S);
            this.ER(false);
            return ImGearPDFBasObj.TE(handle);
        }
    }
}
