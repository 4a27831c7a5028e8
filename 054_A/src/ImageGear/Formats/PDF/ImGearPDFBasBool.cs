using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
	/// <summary>ImGearPDFBasBool is a class for handling low-level PDF boolean objects.</summary>
	public sealed class ImGearPDFBasBool : ImGearPDFBasObj
	{
		#region Native method declaration

		/// <summary>
		/// The native call is bound under a managed name, GetValue.
		/// </summary>
		[DllImport("igpdfnu", EntryPoint = "CCosBool_GetVal")]
		private static extern bool GetValue(IntPtr param0);
		[DllImport("igpdfnu")]
		private static extern System.IntPtr CCosBool_Create(System.IntPtr param0,
			ushort param1,
			ushort param2);

		#endregion

		#region Properties

		/// <summary>
		/// Gets the value of the object.
		/// </summary>
		/// <returns>True or False</returns>
		public bool Value
		{
			get
			{
				bool temp = false;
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
		/// Wraps an existing native boolean without creating one.
		/// </summary>
		internal ImGearPDFBasBool(System.IntPtr param0)
		{
			NativeHandle = param0;
		}

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the ImGearPDFBasBool class in the specified document.
		/// </summary>
		/// <param name="document">The ImGearPDFDocument object in which this object will be created.</param>
		/// <param name="isIndirect">True if you want to create indirect object, otherwise false.</param>
		/// <param name="value">Value of the object.</param>
		public ImGearPDFBasBool(ImGearPDFDocument document, bool isIndirect, bool value)
		{
			try
			{
				// The flags go through ImGearPDF.GetCONSTBOOL to become the ushort the native call
				// expects.
				NativeHandle = CCosBool_Create(document.GetNativeDocument().NativeHandle, ImGearPDF.GetCONSTBOOL(isIndirect),
					ImGearPDF.GetCONSTBOOL(value));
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
