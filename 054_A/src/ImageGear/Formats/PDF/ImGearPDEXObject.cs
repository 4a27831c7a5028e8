using System;
using System.Runtime.InteropServices;
using ImageGear.Formats.PDF;

namespace ImageGear.Formats.PDF
{
	/// <summary>
	/// Represents PDFlib XObject Elements.
	/// </summary>
	/// <remarks>
	/// Simple, self-contained graphical objects that can be referenced by ImGearPDEContent
	/// elements for the drawing or filling purposes. These objects include line art, text, or 
	/// sampled grayscale or color images.<br/><br/>
	/// An ImGearPDEXObject can be a PostScript Object, an image, a form, or a group.
	/// </remarks>
	public sealed class ImGearPDEXObject : ImGearPDEElement
	{
		#region Internal Constructors

		/// <summary>
		/// Internal Constructor
		/// </summary>
		internal ImGearPDEXObject(IntPtr p)
		{
			this.NativeHandle = p;
		}

		#endregion

		#region Public Constructors

		/// <summary>
		/// Creates an XObject element.
		/// </summary>
		/// <param name="value">An object decribing the x object - probably a stream.</param>
		public ImGearPDEXObject(ImGearPDFBasObj value)
		{
			try
			{
				// A null value throws before the native call; the kind of COS object accepted is
				// left to the native side.
				this.NativeHandle = CPDEXObject_Create( value.NativeHandle );
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
		}
		#endregion

		#region PDFlib Imports
		[DllImport("igpdfnu", EntryPoint="CPDEXObject_Create")]
        private static extern IntPtr CPDEXObject_Create(IntPtr pCosObj);
		#endregion
	}//end class
}//end namespace
