/*
 * Wraps a native appearance object from igPDFnu.dll. The constructor creates it from a value and
 * bounds and keeps the returned handle in S. TZ, VZ and XZ pass S to the native BeginText,
 * AddTextItem and EndText calls, and ZZ serializes the appearance into a caller's string. Each of
 * these hands any exception to AR, while HC deletes the native object and discards errors.
 */
using System;
using System.Text;

using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{

    internal class HPC : ImGearPDFObject
    {
        public HPC(double value, ImGearPDFFixedRect bounds)
        {
            // Every later native call passes this handle back, so S must be set before any other
            // member runs.
            S = CreateAppearance(value, bounds);
        }

        [DllImport("igPDFnu.dll", EntryPoint = "CPDFAppearance_Create")]
        static extern IntPtr CreateAppearance([In]double value, [In]ImGearPDFFixedRect bounds);

        internal override void HC()
        {
            try
            {
                // Errors from the native delete are caught and dropped, so HC does not throw.
                DeleteAppearance(S);
            }
            catch (Exception)
            {
            }
        }
        
        public void TZ()
        {
            try
            {
                BeginText(S);
            }
            catch (Exception e)
            {
                AR(e);
            }
        }

        public void VZ(GPC font, ImGearPDFBasDict resources, string fontName, string text, float size, int mode, byte red, byte green, byte blue)
        {
            try
            {
                // font.S and resources.S are passed as native pointers, and both strings are
                // marshaled as ANSI C strings.
                AddTextItem(S, font.S, resources.S, fontName, text, size, mode, red, green, blue);
            }
            catch (Exception e)
            {
                AR(e);
            }
        }

        public void XZ()
        {
            try
            {
                EndText(S);
            }
            catch (Exception e)
            {
                AR(e);
            }
        }
        
        public void ZZ(ref string content)
        {
            try
            {
                // The first WriteTo call with a null buffer is used only for its return value,
                // which sets the StringBuilder's initial capacity. The second call then fills that
                // buffer.
                StringBuilder buffer = new StringBuilder(WriteTo(S, null));
                int errCode = WriteTo(S, buffer);
                // The output is appended, so earlier text in content is kept. If a call throws,
                // content is left unchanged.
                content = content + buffer.ToString();
            }
            catch (Exception e)
            {
                AR(e);
            }
        }

        [DllImport("igPDFnu.dll", EntryPoint = "CPDFAppearance_Delete")]
        static extern void DeleteAppearance(IntPtr appearance);
        [DllImport("igPDFnu.dll", EntryPoint = "CPDFAppearance_BeginText")]
        static extern void BeginText(IntPtr appearance);
        [DllImport("igPDFnu.dll", EntryPoint = "CPDFAppearance_AddTextItem")]
        static extern void AddTextItem(IntPtr appearance, IntPtr font, IntPtr resources, [MarshalAs(UnmanagedType.LPStr)] String fontName, [MarshalAs(UnmanagedType.LPStr)] String text, float size, int mode, byte red, byte green, byte blue);
        [DllImport("igPDFnu.dll", EntryPoint = "CPDFAppearance_EndText")]
        static extern void EndText(IntPtr appearance);
        [DllImport("igPDFnu.dll", EntryPoint = "CPDFAppearance_WriteTo")]
        static extern int WriteTo(IntPtr appearance, [MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer);
    }
}
