/*
 * Holds a native document handle and, when IC runs, releases it only if it is non-zero, so an
 * adopted zero handle never reaches the release call.
 */
namespace A
{
    using ImageGear.Formats.PDF;
    using System;
    using System.Runtime.InteropServices;

    internal sealed class ZOC : ImGearPDFObject
    {
        [DllImport("igPDFnu.dll", EntryPoint="CCosDoc_Release", CallingConvention=CallingConvention.Cdecl)]
        private static extern void ReleaseCosDoc(IntPtr handle);
        internal ZOC(IntPtr handle)
        {
            this.S = handle;
        }

        internal override void IC()
        {
            if (!IntPtr.Zero.Equals(this.S))
            {
                ReleaseCosDoc(this.S);
            }
        }
    }
}
