using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF.Signatures
{
	/// <summary>
	/// A representation of the usage rights signature of a PDF document. 
	/// A usage rights signature is less restrictive than certification 
	/// and approval signatures.
	/// </summary>
	public class UsageRightsSignature : Signature
	{
		/// <summary>
		/// Constructor used internally to create the object from the private ImGear DLL.
		/// </summary>
		/// <param name="signature">A pointer to the private PDF usage rights signature object.</param>
		internal UsageRightsSignature( IntPtr signature )
			: base( signature )
		{
		}
		/// <summary>
		/// Constructor used to create a new usage rights signature object.
		/// </summary>
		/// <param name="document">The parent document of the new signature.</param>
		internal UsageRightsSignature( ImGearPDFDocument document )
		{
			try
			{
				// Creates a new native usage rights signature on the document. Failures go to the
				// document's handler, not this object's, and construction still completes.
				this.S = igPDFSignature_CreateUsageRightsSignature( document.GetNativeDocument().NativeHandle );
				this.EvaluateAndThrow();
			}
			catch (Exception e)
			{
				document.GetNativeDocument().ThrowNativeError( e );
			}
		}

		#region DLL Imports		
		[DllImport ( "igPDFnu.dll", EntryPoint = "CPDFSignature_CreateUsageRightsSignature", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr igPDFSignature_CreateUsageRightsSignature ( IntPtr documentHandle );
		#endregion
	}
}
