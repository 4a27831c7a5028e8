using System;
using System.Runtime.InteropServices;
using ImageGear.Formats.PDF;

namespace ImageGear.Formats.PDF
{
	/// <summary>
	/// Represents a group PDFlib Element.
	/// </summary>
	/// <remarks>
	/// A group elements is a series of marked content elements (placed and grouped)
	/// It is not to be confused with a "group" XObject, which represents a collection of objects.</remarks>
	public sealed class ImGearPDEGroup : ImGearPDEElement
	{
		#region Internal Constructors

		/// <summary>
		/// Internal Constructor
		/// </summary>
		internal ImGearPDEGroup(IntPtr p)
		{
			NativeHandle = p;
		}

		#endregion

		#region Public Constructors
		/// <summary>
		/// Creates a new group element.
		/// </summary>
		public ImGearPDEGroup()
		{
			try
			{
				NativeHandle = CPDEGroup_Create();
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
		/// Acquires the content of the group.
		/// </summary>
		public ImGearPDEContent GetContent()
		{
			ImGearPDEContent retval = null;
			try
			{
				// As with forms, the group content wrapper is marked as owning its elements once
				// the call succeeds.
				IntPtr p = CPDEGroup_GetContent( NativeHandle );
				CheckNativeError(false);
				retval = new ImGearPDEContent(p);
				retval.ownsElements = true;
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
			return retval;
		}

		/// <summary>
		/// Sets the content of the group.
		/// </summary>
		/// <param name="content">An element of type group or place.</param>
		/// <seealso cref="ImGearPDEContent"/>
		public void SetContent( ImGearPDEContent content )
		{
			try
			{
				// A null content throws before the native call.
				CPDEGroup_SetContent( NativeHandle, content.NativeHandle );
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
		}

		#endregion

		#region PDFlib Imports
		[DllImport("igpdfnu", EntryPoint="CPDEGroup_Create")]
		private static extern IntPtr CPDEGroup_Create();
		[DllImport("igpdfnu", EntryPoint="CPDEGroup_GetContent")]
		private static extern IntPtr CPDEGroup_GetContent(IntPtr pGroup);
		[DllImport("igpdfnu", EntryPoint="CPDEGroup_SetContent")]
		private static extern void CPDEGroup_SetContent(IntPtr pGroup, IntPtr pContent);
		#endregion








	}//end class
}//end namespace
