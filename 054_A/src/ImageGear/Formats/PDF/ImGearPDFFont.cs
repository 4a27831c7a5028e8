/*
 * Wraps a native font pointer and exposes only its name. ReleaseNative passes the pointer to
 * CPDFont_Delete.
 */
using System;
using System.Text;

using System.Runtime.InteropServices;

using ImageGear.Core;

namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// @ief 
    /// @url ImGearPDFFont.html
    /// </summary>
    public sealed class ImGearPDFFont : ImGearPDFObject
    {
        #region Methods

        [DllImport( "igpdfnu", EntryPoint = "CPDFont_Delete" )]
        private static extern 
	        void CPDFont_Delete( IntPtr p_this );
        
        [DllImport( "igpdfnu", EntryPoint = "CPDFont_GetName" )]
        private static extern
            int CPDFont_GetName( IntPtr p_this
                               , [MarshalAs( UnmanagedType.LPStr )]
                                 StringBuilder pStrBuffer
                               , int strSize );
        #endregion

        internal ImGearPDFFont( IntPtr p )
        {
            NativeHandle = p;
        }

        internal override void ReleaseNative() 
        {
            CPDFont_Delete(NativeHandle);
        }

        #region Properties

        /// <summary>
        /// Uses two native calls. The first, with a null buffer and size 0, returns the name
        /// length. The second fills a StringBuilder made with that length plus one, and the same
        /// enlarged size is passed to native code. A reported length of 10 therefore gives a size
        /// of 11.
        /// </summary>
        public string Name
        {
            get
            {
                StringBuilder strBuffer = null;

                try 
                {
                    int nameLength = CPDFont_GetName(NativeHandle, null, 0);
                    CheckNativeError( false );

				    strBuffer = new StringBuilder( ImGearCore.DefaultNativeCharSet, nameLength + 1 );
                    CPDFont_GetName(NativeHandle, strBuffer, nameLength + 1);
                    CheckNativeError( false );
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }

                return strBuffer.ToString();
            }
        }
        #endregion
    }
}
