using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF.Signatures
{
	/// <summary>
	/// A representation of the certification signature of a PDF 
	/// document. 
	/// A certification signature is more restrictive than 
	/// approval and usage rights signatures.
	/// </summary>
	public class CertificationSignature : Signature
	{
		/// <summary>
		/// Returns permissions for changes, which current certification 
		/// signature allows.
		/// </summary>
		public CertificationSignaturePermissions PermittedChanges
		{
			get
			{
				// Returned when the native read fails and HandleThrownException returns, so
				// FORM_FILL alone does not prove what the signature permits.
				CertificationSignaturePermissions ret = CertificationSignaturePermissions.FORM_FILL;

				try
				{
					// The native integer is cast straight to the enum, so unlisted values pass
					// through unchecked.
					ret = (CertificationSignaturePermissions)igPDFCertificationSignature_GetPermittedChanges( this.S );
					EvaluateAndThrow();
				}
				catch (Exception e)
				{
					HandleThrownException( e );
				}

				return ret;
			}
		}
		/// <summary>
		/// Constructor used internally to create the object from the private ImGear DLL.
		/// </summary>
		/// <param name="signature">A pointer to the private PDF certification signature object.</param>
		internal CertificationSignature( IntPtr signature )
			: base( signature )
		{
		}


		/// <summary>
		/// Constructor used to create a new certification signature object.
		/// </summary>
		/// <param name="document">The parent document of the signature.</param>
		internal CertificationSignature( ImGearPDFDocument document )
		{
			try
			{
				// Creates a new native certification signature on the document. Failures go to the
				// document's handler, not this object's, and construction still completes.
				this.S = igPDFSignature_CreateCertificationSignature( document.GetNativeDocument().NativeHandle );
				this.EvaluateAndThrow();
			}
			catch (Exception e)
			{
				document.GetNativeDocument().ThrowNativeError( e );
			}
		}

		#region DLL Imports
		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignature_CreateCertificationSignature", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr igPDFSignature_CreateCertificationSignature ( IntPtr documentHandle );

		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFCertificationSignature_GetPermittedChanges", CallingConvention = CallingConvention.Cdecl)]
		private static extern int igPDFCertificationSignature_GetPermittedChanges ( IntPtr signature );			
		#endregion
	}
}
