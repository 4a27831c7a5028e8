/*
 * Reads one color value at a given index from a native DeviceN colors element. DJ has no try, so
 * exceptions from the call or from ER reach the caller.
 */
namespace A
{
    using ImageGear.Formats.PDF;
    using System;
    using System.Runtime.InteropServices;

    internal class VOC : ImGearPDEElement
    {
        [DllImport("igPDFnu.dll", EntryPoint="CPDEDeviceNColors_GetColorValue", CallingConvention=CallingConvention.Cdecl)]
        private static extern int GetColorValue(IntPtr handle, int index);
        internal VOC(IntPtr handle)
        {
            this.S = handle;
        }

        public int DJ(int index)
        {
            int num = GetColorValue(this.S, index);
            this.ER(false);
            return num;
        }
    }
}
