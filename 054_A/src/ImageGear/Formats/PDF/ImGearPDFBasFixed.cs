using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
	/// <summary>ImGearPDFBasFixed is a class for handling low-level PDF fixed objects.</summary>
	public sealed class ImGearPDFBasFixed : ImGearPDFBasObj
	{
		#region Native method declaration

		[DllImport("igpdfnu", EntryPoint = "CCosFixed_GetVal")]
		private static extern System.Int32 CCosFixed_GetVal(IntPtr param0);
		[DllImport("igpdfnu")]
		private static extern System.IntPtr CCosFixed_Create(System.IntPtr param0,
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
					// The raw fixed-point integer is returned unscaled, so callers must convert it
					// themselves.
					temp = CCosFixed_GetVal(NativeHandle);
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
		/// Wraps an existing native fixed value without creating one.
		/// </summary>
		internal ImGearPDFBasFixed(System.IntPtr param0)
		{
			NativeHandle = param0;
		}

		#region Constructors

		/// <summary>
		/// Internal overload that takes the native document directly.
		/// </summary>
		internal ImGearPDFBasFixed(App.Pdf.PdfDocument param0, bool param1, int param2)
		{
			try
			{
				NativeHandle = CCosFixed_Create(param0.NativeHandle, ImGearPDF.GetCONSTBOOL(param1), param2);
				CheckNativeError(false);
			}
			catch (Exception e)
			{
				ThrowNativeError(e);
			}
		}

		/// <summary>
		/// Initializes a new instance of the ImGearPDFBasFixed class in the specified document.
		/// </summary>
		/// <param name="document">The ImGearPDFDocument object in which this object will be created.</param>
		/// <param name="isIndirect">True if you want to create indirect object, otherwise false.</param>
		/// <param name="value">Value of the object for which low byte is fractional part, and high byte value itself.</param>
		public ImGearPDFBasFixed(ImGearPDFDocument document, bool isIndirect, int value)
		{
			try
			{
				// value is passed in its raw fixed-point form without conversion.
				NativeHandle = CCosFixed_Create(document.GetNativeDocument().NativeHandle, ImGearPDF.GetCONSTBOOL(isIndirect),
					value);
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
