using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
	/// <summary>ImGearPDFBasInt is a class for handling low-level PDF integer objects.</summary>
	public sealed class ImGearPDFBasInt : ImGearPDFBasObj
	{
		#region Native method declaration

		[DllImport("igpdfnu", EntryPoint = "CCosInt_GetVal")]
		private static extern System.Int32 GetValue(IntPtr param0);
		[DllImport("igpdfnu")]
		private static extern System.IntPtr CCosInt_Create(System.IntPtr param0,
			ushort param1,
			int param2);

		#endregion

		#region Properties

		/// <summary>
		/// Gets the value of the object.
		/// </summary>
		/// <returns>Integer value</returns>
		public int Value
		{
			get
			{
				int temp = 0;
				try
				{
					temp = GetValue(NativeHandle);
					CheckNativeError(false);
				}
				catch (Exception e)
				{
					ThrowNativeError(e);
				}
				return temp;
			}
		}
		#endregion

		/// <summary>
		/// Wraps an existing native integer without creating one.
		/// </summary>
		internal ImGearPDFBasInt(System.IntPtr param0)
		{
			NativeHandle = param0;
		}

		#region Constructors

		/// <summary>
		/// Internal overload taking the native document directly rather than an ImGearPDFDocument.
		/// </summary>
		internal ImGearPDFBasInt(App.Pdf.PdfDocument param0, bool param1, int param2)
		{
			try
			{
				NativeHandle = CCosInt_Create(param0.NativeHandle, ImGearPDF.GetCONSTBOOL(param1), param2);
				CheckNativeError(false);
			}
			catch (Exception e)
			{
				ThrowNativeError(e);
			}
		}

		/// <summary>
		/// Initializes a new instance of the ImGearPDFBasInt class in the specified document.
		/// </summary>
		/// <param name="document">The ImGearPDFDocument object in which this object will be created.</param>
		/// <param name="isIndirect">True if you want to create indirect object, otherwise false.</param>
		/// <param name="value">Value of the object.</param>
		public ImGearPDFBasInt(ImGearPDFDocument document, bool isIndirect, int value)
		{
			try
			{
				// The indirect flag becomes a ushort through GetCONSTBOOL, and the native document
				// handle is passed directly.
				NativeHandle = CCosInt_Create(document.GetNativeDocument().NativeHandle, ImGearPDF.GetCONSTBOOL(isIndirect), value);
				CheckNativeError(false);
			}
			catch (Exception e)
			{
				ThrowNativeError(e);
			}
		}
		#endregion
	}
}
