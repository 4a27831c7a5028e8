using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
	/// <summary>ImGearPDFBasName is a class for handling low-level PDF name objects.</summary>
	public sealed class ImGearPDFBasName : ImGearPDFBasObj
	{
		#region Native method declaration

		[DllImport("igpdfnu", EntryPoint = "CCosName_GetVal")]
		private static extern System.IntPtr GetValue(IntPtr param0);
		[DllImport("igpdfnu")]
		private static extern System.IntPtr CCosName_Create(System.IntPtr param0,
			ushort param1,
			System.IntPtr param2);

		#endregion

		#region Properties

		/// <summary>
		/// Gets the value of the object.
		/// </summary>
		/// <returns>ImGearPDFAtom object that holds the value.</returns>
		public ImGearPDFAtom Value
		{
			get
			{
				ImGearPDFAtom temp = null;
				try
				{
					// The returned atom is wrapped without copying, and releasing the atom does
					// nothing.
					temp = new ImGearPDFAtom(GetValue(NativeHandle));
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
		/// Wraps an existing native name without creating one.
		/// </summary>
		internal ImGearPDFBasName(System.IntPtr p0)
		{
			NativeHandle = p0;
		}

		#region Constructors

		internal ImGearPDFBasName(App.Pdf.PdfDocument param0, bool param1, ImGearPDFAtom param2)
		{
			try
			{
				// The atom handle is passed as the name's value.
				NativeHandle = CCosName_Create(param0.NativeHandle, ImGearPDF.GetCONSTBOOL(param1), param2.NativeHandle);
				CheckNativeError(false);
			}
			catch (Exception e)
			{
				ThrowNativeError(e);
			}
		}

		/// <summary>
		/// Initializes a new instance of the ImGearPDFBasName class in the specified document.
		/// </summary>
		/// <param name="document">The ImGearPDFDocument object in which this object will be created.</param>
		/// <param name="isIndirect">True if you want to create indirect object, otherwise false.</param>
		/// <param name="name">The object value to add to object.</param>
		public ImGearPDFBasName(ImGearPDFDocument document, bool isIndirect, ImGearPDFAtom name)
		{
			try
			{
				NativeHandle = CCosName_Create(document.GetNativeDocument().NativeHandle, ImGearPDF.GetCONSTBOOL(isIndirect), name.NativeHandle);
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
