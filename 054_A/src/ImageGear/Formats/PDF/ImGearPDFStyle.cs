/*
 * Wraps a native style pointer that yields a font, a font size and a color. Font returns a new
 * ImGearPDFFont around the native font pointer, and FontSize passes the native int through.
 * ReadColor returns the raw NativeColor filled by native code, not an ImGearPixel. ReleaseNative
 * frees the style through CPDStyle_Delete.
 */
using System;

using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// @ief 
    /// @url ImGearPDFStyle.html
    /// </summary>
    public sealed class ImGearPDFStyle : ImGearPDFObject
    {
        #region Methods

        [DllImport("igpdfnu", EntryPoint = "CPDStyle_GetFont")]
        private static extern
            IntPtr CPDStyle_GetFont(IntPtr p_this);

        [DllImport("igpdfnu", EntryPoint = "CPDStyle_GetFontSize")]
        private static extern
            int CPDStyle_GetFontSize(IntPtr p_this);

        [DllImport("igpdfnu", EntryPoint = "CPDStyle_GetColor")]
        private static extern
            void CPDStyle_GetColor(IntPtr p_this
                                 , [In, Out] global::Core.NativeColor color);

        [DllImport("igpdfnu", EntryPoint = "CPDStyle_Delete")]
        private static extern
            void CPDStyle_Delete(IntPtr p_this);

        #endregion

        #region Properties

        /// <summary>
        /// Gets the font.
        /// </summary>
        /// <returns></returns>
        public ImGearPDFFont Font
        {
            // Wraps the returned pointer without a zero test, and a new ImGearPDFFont is created
            // on every read.
            get
            {
                ImGearPDFFont fontPtr = null;

                try
                {
                    IntPtr pData = CPDStyle_GetFont(NativeHandle);
                    CheckNativeError( false );
                    
				    fontPtr = new ImGearPDFFont( pData );
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }

                return fontPtr;
            }
        }

        /// <summary>
        /// Returns the native int unchanged; 0 is only the starting value before the call.
        /// </summary>
        public int FontSize
        {
            get
            {
                int fSize = 0;

                try
                {
                    fSize = CPDStyle_GetFontSize(NativeHandle);
                    CheckNativeError( false );
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }

                return fSize;
            }
        }

        // for internal use
        internal global::Core.NativeColor ReadColor()
        {
            global::Core.NativeColor pColor = null;

            try
            {
                pColor = new global::Core.NativeColor();
                CPDStyle_GetColor(NativeHandle, pColor);
                CheckNativeError( false );
            }
            catch( Exception ex )
            {
                    ThrowNativeError( ex );
            }

            return pColor;
        }

        #endregion
        internal ImGearPDFStyle(IntPtr p)
        {
            NativeHandle = p;
        }

        internal override void ReleaseNative() 
        {
            CPDStyle_Delete(NativeHandle);
        }
    }
}
