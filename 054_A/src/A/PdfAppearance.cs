/*
 * Wraps a native appearance object from igPDFnu.dll through its handle S, which the constructor
 * creates from a rotation and bounding rectangle and IC deletes. The text methods and WriteTo each
 * pass S to one native export and call ER(false) right after it. Exceptions from those calls go to
 * DR. WriteTo appends the native output to a caller-supplied string.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using ImageGear.Formats.PDF;

namespace A
{
    internal class PdfAppearance : ImGearPDFObject
    {
        public PdfAppearance(double rotation, ImGearPDFFixedRect bounds)
        {
            // The handle must be assigned before any other method runs, since every native call
            // below receives it.
            this.S = CreateAppearance(rotation, bounds);
            this.ER(false);
        }

        internal override void IC()
        {
            // This object will dispose unmanaged resources
            try
            {
                // Any exception from the native delete is swallowed here rather than passed on.
                DeleteAppearance(this.S);
            }
            catch (Exception)
            {
            }
        }

        public void BeginText()
        {
            try
            {
                BeginTextNative(this.S);
                this.ER(false);
            }
            catch (Exception e)
            {
                DR(e);
            }
        }

        public void AddTextItem(EPC font, ImGearPDFBasDict resources, string text, string fontName, float fontSize, int alignment, byte red, byte green, byte blue)
        {
            try
            {
                // The font and resource objects contribute their own S handles. The text and font
                // name are marshaled as ANSI strings, and the colour is passed as three bytes of 0
                // to 255 each.
                AddTextItemNative(this.S, font.S, resources.S, text, fontName, fontSize, alignment, red, green, blue);
                this.ER(false);
            }
            catch (Exception e)
            {
                DR(e);
            }
        }

        public void EndText()
        {
            try
            {
                EndTextNative(this.S);
                this.ER(false);
            }
            catch (Exception e)
            {
                DR(e);
            }
        }

        public void WriteTo(ref string output)
        {
            try
            {
                // The first call passes a null buffer and takes the return value as the capacity
                // for the second call.
                int length = WriteToNative(this.S, null);
                this.ER(false);
                StringBuilder buffer = new StringBuilder(length);
                // The second call fills the buffer sized from the first call, and its return value
                // is stored but not used.
                int written = WriteToNative(this.S, buffer);
                this.ER(false);
                // The result is appended, so existing content in output is kept, and a null output
                // acts as empty.
                output = output + buffer.ToString();
            }
            catch (Exception e)
            {
                DR(e);
            }
        }

        /// <summary>
        /// All exports use the Cdecl calling convention and take the handle returned by
        /// CPDFAppearance_Create.
        /// </summary>
        [DllImport("igPDFnu.dll", EntryPoint = "CPDFAppearance_Create", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr CreateAppearance([In] double rotation, [In] ImGearPDFFixedRect bounds);

        [DllImport("igPDFnu.dll", EntryPoint = "CPDFAppearance_Delete", CallingConvention = CallingConvention.Cdecl)]
        private static extern void DeleteAppearance(IntPtr handle);

        [DllImport("igPDFnu.dll", EntryPoint = "CPDFAppearance_BeginText", CallingConvention = CallingConvention.Cdecl)]
        private static extern void BeginTextNative(IntPtr handle);

        [DllImport("igPDFnu.dll", EntryPoint = "CPDFAppearance_AddTextItem", CallingConvention = CallingConvention.Cdecl)]
        private static extern void AddTextItemNative(IntPtr handle, IntPtr font, IntPtr resources, [MarshalAs(UnmanagedType.LPStr)] string text,
            [MarshalAs(UnmanagedType.LPStr)] string fontName, float fontSize, Int32 alignment, byte red, byte green, byte blue);

        [DllImport("igPDFnu.dll", EntryPoint = "CPDFAppearance_EndText", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EndTextNative(IntPtr handle);

        [DllImport("igPDFnu.dll", EntryPoint = "CPDFAppearance_WriteTo", CallingConvention = CallingConvention.Cdecl)]
        private static extern int WriteToNative(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);
    }
}
