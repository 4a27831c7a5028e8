using System;
using System.Runtime.InteropServices;
using ImageGear.Formats.PDF;

namespace ImageGear.Formats.PDF
{
	/// <summary>
	/// Represents PDFlib Shading objects.
	/// </summary>
	public sealed class ImGearPDEShading : ImGearPDEElement
	{
		#region Internal Constructors

		/// <summary>
		/// Internal Constructor
		/// </summary>
		internal ImGearPDEShading(IntPtr p)
		{
			NativeHandle = p;
		}

		#endregion

		#region Public Constructors

		/// <summary>
		/// Creates a shading pattern element.
		/// </summary>
		/// <param name="dictionary">The shading pattern dictionary. Can not be NULL.</param>
		public ImGearPDEShading(ImGearPDFBasObj dictionary, ImGearPDFFixedMatrix matrix)
		{
			try
			{
				// The dictionary must not be null, as the documentation states; the matrix is
				// marshalled in only.
				NativeHandle = CPDEShading_Create( dictionary.NativeHandle, matrix );
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
		}
		#endregion

		#region Public Member Functions
		/// <summary>
		/// Gets the entire PDF object representation of the shading element.
		/// </summary>
		/// <returns>The PDF object of the shading element, as opposed to the dictionary object, see GetDictionary.</returns>
		internal ImGearPDFBasObj GetShadingObject()
		{
			// Despite its name, this returns the whole COS object rather than the dictionary,
			// without the usual try/catch wrapper.
			IntPtr p = CPDEShading_GetCosObj( NativeHandle );
			CheckNativeError(false);
			return ImGearPDFBasObj.FromHandle(p);
		}

		/// <summary>
		/// Gets the shading element dictionary.
		/// </summary>
		/// <returns>The shading element dictionary.</returns>
		public ImGearPDFBasDict GetDictionary()
		{
			ImGearPDFBasDict retval = null;
			try
			{
				IntPtr p = CPDEShading_GetDict( NativeHandle );
				CheckNativeError(false);
				// A new dictionary wrapper is built from the native handle only after the error
				// check passes.
				retval = new ImGearPDFBasDict(p);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
			return retval;
		}

		#endregion
		#region PDFlib Imports
		[DllImport("igpdfnu", EntryPoint="CPDEShading_Create")]
		private static extern IntPtr CPDEShading_Create(IntPtr pDictionary, [In]ImGearPDFFixedMatrix matrix);
		[DllImport("igpdfnu", EntryPoint="CPDEShading_GetCosObj")]
		private static extern IntPtr CPDEShading_GetCosObj(IntPtr pShading);
		[DllImport("igpdfnu", EntryPoint="CPDEShading_GetDict")]
		private static extern IntPtr CPDEShading_GetDict(IntPtr pShading);
		#endregion








	}//end class
}//end namespace
