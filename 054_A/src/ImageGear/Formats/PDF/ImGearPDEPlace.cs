using System;
using System.Runtime.InteropServices;
using ImageGear.Formats.PDF;

namespace ImageGear.Formats.PDF
{
	/// <summary>
	/// Represents a place PDFlib Element.
	/// </summary>
	/// <remarks>
	/// ImGearPDEPlace elements identify rendered objects (such as text) in a documents structure tree.
	/// </remarks>
	public sealed class ImGearPDEPlace : ImGearPDEElement
	{
		#region Public Properties

		/// <summary>
		/// Gets whether the place element's dictionary is inline or not.
		/// </summary>
		/// <value>Returns <b>true</b> if the place element's dictionary is inline.</value>
		public bool IsDictionaryInline
		{
			get
			{
				bool retval = false;				
				try
				{
					// A dictionary wrapper with a zero handle receives the native dictionary by
					// reference; only the inline flag is kept and the wrapper is disposed at once.
					ImGearPDFBasDict d = new ImGearPDFBasDict(System.IntPtr.Zero);
					CPDEPlace_GetDict(NativeHandle, ref d.NativeHandle, ref retval);
					CheckNativeError(false);
					d.Dispose();
				}
				catch(Exception e)
				{
					ThrowNativeError(e);
				}
				return retval;
			}
		}

		#endregion

		#region Internal Constructors

		/// <summary>
		/// Internal constructor
		/// </summary>
		internal ImGearPDEPlace(IntPtr p)
		{
			NativeHandle = p;
		}

		#endregion Internal Constructors

		#region Public Constructors
		/// <summary>
		/// The constructor is used to create a new place element.
		/// </summary>
		public ImGearPDEPlace(ImGearPDFAtom tag, ImGearPDFBasObj dictionary, bool isInline)
		{
			try
			{
                // The inline flag is passed through PDF_ConvertMake because the native parameter
                // is a ushort, not a marshalled bool.
                NativeHandle = CPDEPlace_Create(tag.NativeHandle, dictionary.NativeHandle, ImGearPDF.PDF_ConvertMake(isInline));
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
		/// Gets the property list of the place element.
		/// </summary>
		/// <returns>A pointer to dictionary object.</returns>
		public ImGearPDFBasDict GetDictionary()
		{
			ImGearPDFBasDict retval = new ImGearPDFBasDict(IntPtr.Zero);
			try
			{
				bool isInline = false;
				// The inline flag is discarded here; IsDictionaryInline reads it with the same
				// call.
				CPDEPlace_GetDict(NativeHandle, ref retval.NativeHandle, ref isInline);
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
			return retval;
		}

		/// <summary>
		/// Sets the place element's dictionary.
		/// </summary>
		/// <param name="dictionary">The property list of the place element.</param>
		/// <param name="isInline">TRUE => dictionary is inline.</param>
		public void SetDictionary( ImGearPDFBasDict dictionary, bool isInline )
		{
			try
			{
				// Unlike the constructor, this passes isInline as a marshalled bool rather than
				// through PDF_ConvertMake.
				CPDEPlace_SetDict( NativeHandle, dictionary.NativeHandle, isInline );
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
		}

		/// <summary>
		/// Gets the the marked content tag of the place element.
		/// </summary>
		/// <return>ImGearPDFAtom* instance corresponding to the MCTag.</return>
		/// <seealso cref="ImGearPDFAtom"/>
		public ImGearPDFAtom GetMCTag()
		{
			ImGearPDFAtom tag = null;
			try
			{
				IntPtr p = CPDEPlace_GetMCTag( NativeHandle );
				CheckNativeError(false);
				tag = new ImGearPDFAtom(p);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
			return tag;
		}

		/// <summary>
		/// Sets the place element's marked content tag.
		/// </summary>
		/// <param name="tag">The marked content tag.</param>
		public void SetMCTag(ImGearPDFAtom tag)
		{
			try
			{
				// A null tag is replaced by a default atom, so the native call always gets an atom
				// handle.
				if (tag == null) tag = new ImGearPDFAtom();
				CPDEPlace_SetMCTag( NativeHandle, tag.NativeHandle );
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
		}

		#endregion

		#region PDFlib Imports
		[DllImport("igpdfnu", EntryPoint="CPDEPlace_GetDict")]
		private static extern bool CPDEPlace_GetDict(IntPtr pPlace, ref IntPtr pDictionary, ref bool pIsInline);
		[DllImport("igpdfnu", EntryPoint="CPDEPlace_Create")]
		private static extern IntPtr CPDEPlace_Create(IntPtr pTag, IntPtr pDictionary, ushort isInlineMakeBool);
		[DllImport("igpdfnu", EntryPoint="CPDEPlace_SetDict")]
		private static extern void CPDEPlace_SetDict(IntPtr pPlace, IntPtr pDictionary, bool isInline);
		[DllImport("igpdfnu", EntryPoint="CPDEPlace_GetMCTag")]
		private static extern IntPtr CPDEPlace_GetMCTag(IntPtr pPlace);
		[DllImport("igpdfnu", EntryPoint="CPDEPlace_SetMCTag")]
		private static extern void CPDEPlace_SetMCTag(IntPtr pPlace, IntPtr pTag);
		#endregion








	}//end class
}//end namespace
