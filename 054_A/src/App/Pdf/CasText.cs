using System;
using System.Runtime.InteropServices;
using System.Text;

namespace App.Pdf
{
    /// <summary>CasText is a class for dealing with a PDF text string.</summary>
    class CasText : ImageGear.Formats.PDF.ImGearPDFObject
    {
        #region Native method declaration

        [DllImport("igpdfnu")]
        private static extern System.IntPtr CASText_Create(
            [MarshalAs(UnmanagedType.LPStr)]
            String param0,
            int param1);
        [DllImport("igpdfnu")]
        private static extern void CASText_Delete(System.IntPtr param0);
        [DllImport("igpdfnu", EntryPoint = "CASText_GetText")]
        private static extern void CASText_GetText(System.IntPtr param0,
            [MarshalAs(UnmanagedType.LPStr)]
            StringBuilder param1,
            int param2,
            out int param3);
        [DllImport("igpdfnu", EntryPoint = "CASText_GetText")]
        private static extern void CASText_GetText(
            System.IntPtr param0,
            [MarshalAs(UnmanagedType.LPStr)]
            System.Text.StringBuilder param1,
            int param2,
            System.IntPtr param3);


        #endregion

        #region Methods
        /// <summary>
        /// Takes over an existing native text handle.
        /// </summary>
        public CasText(System.IntPtr p0)
        {
            NativeHandle = p0;
        }

        /// <summary>
        /// Constructs an instance of an text string representing the contents of a text string.
        /// </summary>
        /// <param name="InitValue">Space separated string with codes.</param>
        public CasText(String InitValue)
        {
            try
            {
                // The length passed is the count of UTF-16 characters, which can differ from the
                // byte count after ANSI conversion for non-ASCII text.
                NativeHandle = CASText_Create(InitValue, InitValue.Length);
                base.CheckNativeError(false);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
        }


        internal override void ReleaseNative()
        {
            CASText_Delete(NativeHandle);
        }

        /// <summary>
        /// Gets a copy of the string that contains content of text string.
        /// </summary>
        /// <returns>A copy of the string contained in the text string.</returns>
        public String GetText()
        {
            System.String str = null;
            try
            {
                System.Text.StringBuilder builder = null;
                int length = 0;
                // The first call passes no buffer and only asks for the length.
                CASText_GetText(NativeHandle, null, 0, out length);
                base.CheckNativeError(false);
                // One extra slot of capacity is left for the native terminator.
                builder = new System.Text.StringBuilder(length + 1);
                CASText_GetText(NativeHandle, builder, length, System.IntPtr.Zero);
                base.CheckNativeError(false);
                str = builder.ToString();
                // The result is cut to the reported length in case the buffer held more
                // characters.
                if (str.Length > length)
                {
                    str = str.Substring(0, length);
                }
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
            return str;
        }
        #endregion
    }
}
