/*
 * Holds a native path-name handle and deletes it through the native library when IC runs. Any
 * exception from the delete goes to DR.
 */
namespace A
{
    using ImageGear.Formats.PDF;
    using System;
    using System.Runtime.InteropServices;

    internal class OOC : ImGearPDFObject
    {
        [DllImport("igPDFnu.dll", EntryPoint="CASPathName_Delete", CallingConvention=CallingConvention.Cdecl)]
        private static extern void DeletePathName(IntPtr handle);
        public OOC(IntPtr handle)
        {
            this.S = handle;
        }

        internal override void IC()
        {
            try
            {
                DeletePathName(this.S);
            }
            catch (Exception exception)
            {
                this.DR(exception);
            }
        }
    }
}
