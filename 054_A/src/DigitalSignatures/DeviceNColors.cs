using System;
using System.Runtime.InteropServices;
using ImageGear.Formats.PDF;

namespace DigitalSignatures
{
	/// <summary>
	/// Class to get color values from PDF DeviceN colorspace Colors.
	/// </summary>
	internal class DeviceNColorValues : ImageGear.Formats.PDF.ImGearPDEElement
	{
		#region Internal Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		internal DeviceNColorValues(IntPtr pDeviceN)
		{
			this.NativeHandle = pDeviceN;
		}

		#endregion Constructor

		#region Public Methods
		/// <summary>
		/// Gets a color value of the DeviceN colorspace
		/// </summary>
		/// <param name="index">The value index</param>
		/// <returns>Returns the color value at the specified index</returns>
		public int GetColorValue(int index)
		{
			// Unlike the other wrappers, errors here propagate straight from CheckNativeError
			// without passing through ThrowNativeError.
			int retval = CPDEDeviceNColors_GetColorValue( this.NativeHandle, index );
			CheckNativeError(false);
			return retval;
		}

		#endregion Public Methods

		#region PDFlib Imports
		[DllImport("igpdfnu", EntryPoint="CPDEDeviceNColors_GetColorValue")]
		private static extern int CPDEDeviceNColors_GetColorValue(IntPtr pDevN, int index);
		#endregion

	}//end class
}//end namespace

namespace DigitalSignatures
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Represents a PDF pattern element.
	/// </summary>
	internal class Pattern : ImageGear.Formats.PDF.ImGearPDEElement
	{
		#region PDFlib Imports
		[DllImport("igpdfnu", EntryPoint="CPDEPattern_Create")]
		private static extern System.IntPtr CPDEPattern_Create(System.IntPtr pDictionary);

		[DllImport("igpdfnu", EntryPoint="CPDEPattern_GetCosObj")]
		private static extern System.IntPtr CPDEPattern_GetCosObj(System.IntPtr pPattern);
		#endregion

		#region Internal Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		internal Pattern(System.IntPtr pPattern)
		{
			this.NativeHandle = pPattern;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		internal Pattern(ImGearPDFBasDict dictionary)
		{
			try
			{
				// A null dictionary throws before the native call and is routed through
				// ThrowNativeError.
				this.NativeHandle = CPDEPattern_Create( dictionary.NativeHandle );
				CheckNativeError(false);
			}
			catch(System.Exception e)
			{
				ThrowNativeError(e);
			}
		}

		#endregion Constructor

		#region Public Methods
		/// <summary>
		/// Gets the entire object representation of the pattern.
		/// </summary>
		/// <returns>Returns the entire object representation of the pattern.</returns>
		public ImGearPDFBasObj GetFillOpacity()
		{			
			// Despite its name, this returns the pattern's COS object; errors are not routed
			// through ThrowNativeError.
			System.IntPtr pObj = CPDEPattern_GetCosObj( this.NativeHandle );
			CheckNativeError( false );
			return ImGearPDFBasObj.FromHandle( pObj );
		}

		#endregion Public Methods
	}//end class
}//end namespace
