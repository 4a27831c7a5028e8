using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF.Signatures
{
	/// <summary>
	/// A representation of the approval signature in a PDF document. 
	/// An approval signature is more generic than a certification 
	/// signature, but is more restrictive than a usage rights signature.
	/// </summary>
	public class ApprovalSignature : Signature
	{
		/// <summary>
		/// Constructor used to create the object from the private ImGear DLL.
		/// </summary>
		/// <param name="signature">A pointer to the private PDF approval signature object.</param>
		internal ApprovalSignature( IntPtr signature )
			: base( signature )
		{
		}
		/// <summary>
		/// Constructor used to create a new approval signature.
		/// </summary>
		/// <param name="document">The parent document of the signature.</param>
		public ApprovalSignature ( ImGearPDFDocument document )
		{
			try
			{
				// Creates a new native approval signature on the document. Failures go to the
				// document's handler, not this object's, and construction still completes.
				this.S = igPDFSignature_CreateApprovalSignature(document.GetNativeDocument().NativeHandle);
				this.EvaluateAndThrow();
			}
			catch ( Exception e )
			{
				document.GetNativeDocument().ThrowNativeError( e );

			}
		}
		#region DLL Imports
		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignature_CreateApprovalSignature", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr igPDFSignature_CreateApprovalSignature ( IntPtr documentHandle );
		#endregion
	}
}
