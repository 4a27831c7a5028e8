/*
 * Exposes the signature attached to a PDF form signature field and keeps the document's signature
 * list, reached through Document.ItemList, in step with it. Reading maps the native signature
 * handle through that list. Writing compares handles, may reject the new signature, and updates
 * the list around the native set call, routing any failure through ThrowNativeError. The field has
 * no value: Values reads as an empty array and refuses writes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

using DigitalSignatures;
using ImageGear.Core;
using ImageGear.Formats.PDF;
using ImageGear.Formats.PDF.Forms.Internal;

namespace ImageGear.Formats.PDF.Forms
{
    /// <summary>
	/// Represents a digitally signature field.
	/// </summary>
    public sealed class SignatureField : Field
    {
        [DllImport("igpdfnu")]
        private static extern IntPtr CPDFSignatureAcroformField_GetSignature(IntPtr p_this);

        [DllImport("igpdfnu")]
        private static extern void CPDFSignatureAcroformField_SetSignature(IntPtr p_this, IntPtr p_signature);

        internal SignatureField(IntPtr pNativeObject, ImGearPDFDocument documentToAccessFrom) :
            base(pNativeObject, documentToAccessFrom)
        {}
        [ExcludeFromCodeCoverage]
        public ImageGear.Formats.PDF.Signatures.Signature Signature
        {
            get
            {
                try
                {
                    // The native handle is mapped back to a managed Signature through the
                    // document's signature list.
                    IntPtr pSig = CPDFSignatureAcroformField_GetSignature(NativeHandle);
                    CheckNativeError(false);

                    // The cast requires ItemList to be an A.DocumentSignatureList. A failed cast
                    // is caught and routed through ThrowNativeError like a native error.
                    return ((A.DocumentSignatureList)Document.ItemList).GJB(pSig);
                }
                catch (Exception ex)
                {
                    ThrowNativeError(ex);
                }

                return null;
            }
            set
            {
                try
                {
                    A.DocumentSignatureList nativeFactory = (A.DocumentSignatureList)Document.ItemList;

                    var pCurrentSignature = CPDFSignatureAcroformField_GetSignature(NativeHandle);
                    CheckNativeError(false);
                    // Null maps to IntPtr.Zero, so assigning null sets a zero handle natively and
                    // skips HJB.
                    var pNewSignature = value != null ? value.NativeHandle : IntPtr.Zero;
                    
                    if(pCurrentSignature == pNewSignature)
                        return;

                    // Checked before any change, so when JJB reports true the field and the list
                    // are left as they were.
                    if(nativeFactory.JJB(pNewSignature))
                        ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_ALREADYUSED, Error.image_in_use);

                    // IJB gets the old handle before the native set, and HJB gets the new
                    // signature only after the set passes its error check.
                    nativeFactory.IJB(pCurrentSignature);

                    CPDFSignatureAcroformField_SetSignature(NativeHandle, pNewSignature);
                    CheckNativeError(false);

                    if (value != null)
                        nativeFactory.HJB(value);
                }
                catch (Exception ex)
                {
                    ThrowNativeError(ex);
                }
            }
        }

        /// <summary>
		/// Returns an empty array, because a signature field has no value.
		/// </summary>
		/// <remarks>
		/// Setting this property always throws exception because there is no value to set for a signature field.
		/// </remarks>
        public override string[] Values
        {
            get
            {
                return new string[0];
            }
            set
            {
                throw new InvalidOperationException();
            }
        }
    }
}
