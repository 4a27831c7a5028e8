/*
 * Wraps a native text object, either created from a managed string or adopted from a handle, and
 * reads its contents back as a string through LE.
 */
namespace A
{
    using ImageGear.Formats.PDF;
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    internal class SOC : ImGearPDFObject
    {
        [DllImport("igPDFnu.dll", EntryPoint="CASText_Create", CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr CreateText([MarshalAs(UnmanagedType.LPStr)] string text, int length);
        [DllImport("igPDFnu.dll", EntryPoint="CASText_Delete", CallingConvention=CallingConvention.Cdecl)]
        private static extern void DeleteText(IntPtr handle);
        [DllImport("igPDFnu.dll", EntryPoint="CASText_GetText", CallingConvention=CallingConvention.Cdecl)]
        private static extern void GetText(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer, int size, ref int length);
        [DllImport("igPDFnu.dll", EntryPoint="CASText_GetText", CallingConvention=CallingConvention.Cdecl)]
        private static extern void GetText(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer, int size, IntPtr length);
        public SOC(IntPtr handle)
        {
            this.S = handle;
        }

        /// <summary>
        /// The string is marshalled as ANSI, and its char count is passed as the length. A null
        /// string throws, and that exception goes to DR.
        /// </summary>
        public SOC(string text)
        {
            try
            {
                this.S = CreateText(text, text.Length);
                this.ER(false);
            }
            catch (Exception exception)
            {
                this.DR(exception);
            }
        }

        /// <summary>
        /// Unlike most of the wrappers, this delete call has no try, so its exceptions propagate.
        /// </summary>
        internal override void IC()
        {
            DeleteText(this.S);
        }

        /// <summary>
        /// Uses two native calls. The first, with no buffer and a size of 0, only reports the text
        /// length through the ref parameter. The second fills a builder sized length + 1, which
        /// leaves room for the terminator, and uses the overload that passes a zero pointer for the
        /// length. Example: a length of 5 gives capacity 6, and anything past 5 characters is cut
        /// off. Returns null if an exception reached DR.
        /// </summary>
        public string LE()
        {
            string str = null;
            try
            {
                StringBuilder builder = null;
                int length = 0;
                GetText(this.S, null, 0, ref length);
                this.ER(false);
                builder = new StringBuilder(length + 1);
                GetText(this.S, builder, length, IntPtr.Zero);
                this.ER(false);
                str = builder.ToString();
                if (str.Length > length)
                {
                    str = str.Substring(0, length);
                }
            }
            catch (Exception exception)
            {
                this.DR(exception);
            }
            return str;
        }
    }
}
