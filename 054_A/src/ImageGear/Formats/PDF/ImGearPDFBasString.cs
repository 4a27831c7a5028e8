using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
    /// <summary>ImGearPDFBasString is a class for handling low-level PDF string objects.</summary>
    public sealed class ImGearPDFBasString : ImGearPDFBasObj
    {
        #region Native method declaration

        [DllImport("igpdfnu")]
        private static extern int CCosString_GetVal(System.IntPtr param0,
            [MarshalAs(UnmanagedType.LPStr)]
            System.Text.StringBuilder param1,
            int param2,
            out int param3);
        [DllImport("igpdfnu", EntryPoint = "CCosString_Create")]
        private static extern System.IntPtr CCosString_Create(
            System.IntPtr param0,
            ushort param1,
            [MarshalAs(UnmanagedType.LPStr)]
            String param2,
            int param3);
        #endregion

        #region Properties

        /// <summary>
        /// Gets the value of the object.
        /// </summary>
        /// <returns>String with value from object.</returns>
        public string Value
        {
            get
            {
                System.Text.StringBuilder temp = null;
                try
                {
                    int iLen = 0;
                    // The first call with a null buffer only asks for the length.
                    CCosString_GetVal(NativeHandle, null, 0, out iLen);
                    CheckNativeError(false);
                    // The capacity is the reported length, and the same capacity is passed on the
                    // second call.
                    temp = new System.Text.StringBuilder(iLen);
                    CCosString_GetVal(NativeHandle, temp, temp.Capacity, out iLen);
                    CheckNativeError(false);
                }
                catch (Exception e)
                {
                    ThrowNativeError(e);
                }
                // If ThrowNativeError returns without throwing after a failure, temp may be null
                // here.
                return temp.ToString();
            }
        }
        #endregion

        internal ImGearPDFBasString(System.IntPtr p0)
        {
            NativeHandle = p0;
        }

        #region Constructors

        internal ImGearPDFBasString(App.Pdf.PdfDocument param0, bool param1, string param2)
        {
            try
            {
                // The length passed is the count of bytes in the marshalled ANSI string.
                NativeHandle = CCosString_Create(param0.NativeHandle, ImGearPDF.GetCONSTBOOL(param1), param2, System.Text.Encoding.Default.GetByteCount(param2));
                CheckNativeError(false);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
        }

        /// <summary>
        /// Initializes a new instance of the ImGearPDFBasString class in the specified document.
        /// </summary>
        /// <param name="document">The ImGearPDFDocument object in which this object will be created.</param>
        /// <param name="isIndirect">True if you want to create indirect object, otherwise false.</param>
        /// <param name="value">Value of the object.</param>
        public ImGearPDFBasString(ImGearPDFDocument document, bool isIndirect, string value)
        {
            try
            {
                NativeHandle = CCosString_Create(document.GetNativeDocument().NativeHandle, ImGearPDF.GetCONSTBOOL(isIndirect), value, System.Text.Encoding.Default.GetByteCount(value));
                CheckNativeError(false);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
        }
        #endregion
    }
}
