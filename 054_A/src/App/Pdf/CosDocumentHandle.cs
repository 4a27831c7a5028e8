/*
 * Holds a native pointer from the igpdfnu library inside an ImGearPDFObject subclass. The
 * constructor only stores the pointer, and ReleaseNative passes it to CCosDoc_Release unless it is
 * zero.
 */
using System;
using System.Runtime.InteropServices;

namespace App.Pdf
{
    /// <summary>
    /// @ief 
    /// @url ImGearPDFCosDoc.html
    /// </summary>
    internal sealed class CosDocumentHandle : ImageGear.Formats.PDF.ImGearPDFObject
    {
        #region Methods

        [ DllImport( "igpdfnu", EntryPoint = "CCosDoc_Release" ) ]
        private static extern 
	        void CCosDoc_Release( IntPtr p_this );

        #endregion

        internal CosDocumentHandle( IntPtr s )
        {
            NativeHandle = s;
        }

        internal override void ReleaseNative() 
        {
			IntPtr NullPtr = IntPtr.Zero;

			if( !NullPtr.Equals( NativeHandle ) )
				CCosDoc_Release( NativeHandle );
        }
    }
}
