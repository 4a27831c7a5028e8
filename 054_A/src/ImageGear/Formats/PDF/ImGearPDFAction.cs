using System;
using System.Runtime.InteropServices;
using System.Text;
using ImageGear.Core;

namespace ImageGear.Formats.PDF
{
	public sealed class ImGearPDFAction : ImGearPDFObject
	{

		#region Accessing the Native Library Functions

		[DllImport("igpdfnu", EntryPoint = "CPDAction_GetType")]
		private static extern IntPtr CPDActionGetType(IntPtr handle);

		[DllImport("igpdfnu", EntryPoint = "CPDAction_Create")]
		private static extern IntPtr CPDActionCreate(IntPtr handle, IntPtr val2);

		[DllImport("igpdfnu", EntryPoint = "CPDAction_CreateFromDestination")]
		private static extern IntPtr CPDActionCreateFromDestination(IntPtr handle, IntPtr val2, IntPtr val3);

		[DllImport("igpdfnu", EntryPoint = "CPDAction_CreateFromFileName")]
		private static extern IntPtr CPDActionCreateFromFileName(IntPtr handle, IntPtr val2, [MarshalAs(UnmanagedType.LPStr)] string val3);

		[DllImport("igpdfnu", EntryPoint = "CPDAction_Delete")]
		private static extern void CPDActionDelete(IntPtr handle);

		[DllImport("igpdfnu", EntryPoint = "CPDAction_GetDict")]
		private static extern IntPtr CPDActionGetDict(IntPtr handle);

		[DllImport("igpdfnu", EntryPoint = "CPDAction_GetDest")]
		private static extern IntPtr CPDActionGetDest(IntPtr handle);

		[DllImport("igpdfnu", EntryPoint = "CPDAction_GetFileSpec")]
		private static extern Int32 CPDActionGetFileSpec(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] StringBuilder val2, Int32 val3);
		#endregion


		/// <summary>
		/// Gets the action's type.
		/// </summary>
		/// <returns>Action type atom, or null if the action has no type.</returns>
		public ImGearPDFAtom Type
		{
			get
			{
				ImGearPDFAtom typeAtom = null;

				try
				{
					IntPtr intPtr = CPDActionGetType(this.NativeHandle);
					this.CheckNativeError(false);
					// A zero handle means the action has no type, and the getter returns null
					// rather than an empty atom.
					if (intPtr != IntPtr.Zero)
					{
						typeAtom = new ImGearPDFAtom(intPtr);
					}
				}
				catch (Exception exc)
				{
					this.ThrowNativeError(exc);
				}

				return typeAtom;
			}
		}


		/// <summary>
		/// Initializes a new instance of the ImGearPDFAction class.
		/// </summary>
		/// <param name="inaPtr">Unmanaged pointer.</param>
		internal ImGearPDFAction(IntPtr inaPtr)
		{
			NativeHandle = inaPtr;
		}

		/// <summary>
		/// Initializes a new instance of the ImGearPDFAction class.
		/// </summary>
		/// <param name="document">PDF document.</param>
		/// <param name="type">Action type.</param>
		public ImGearPDFAction(ImGearPDFDocument document, ImGearPDFAtom type)
		{
			try
			{
				// A null type is replaced by a default atom so the native call always gets an atom
				// handle.
				if (type == null)
				{
					type = new ImGearPDFAtom();
				}
				NativeHandle = CPDActionCreate(document.GetNativeDocument().NativeHandle, type.NativeHandle);
				this.CheckNativeError(false);
			}
			catch (Exception exc)
			{
				this.ThrowNativeError(exc);
			}
		}

		/// <summary>
		/// Initializes a new instance of the ImGearPDFAction class that goes to a destination.
		/// </summary>
		/// <param name="document">PDF document.</param>
		/// <param name="destination">Destination of the action.</param>
		public ImGearPDFAction(ImGearPDFDocument document, ImGearPDFDestination destination)
		{
			try
			{
				// The document's native handle goes into both the first and third arguments.
				NativeHandle = CPDActionCreateFromDestination(document.GetNativeDocument().NativeHandle, destination.NativeHandle, document.GetNativeDocument().NativeHandle);
				this.CheckNativeError(false);
			}
			catch (Exception exc)
			{
				this.ThrowNativeError(exc);
			}
		}

		/// <summary>
		/// Initializes a new instance of the ImGearPDFAction class that refers to a file.
		/// </summary>
		/// <param name="document">PDF document.</param>
		/// <param name="type">Action type.</param>
		/// <param name="fileName">File name.</param>
		public ImGearPDFAction(ImGearPDFDocument document, ImGearPDFAtom type, string fileName)
		{
			try
			{
				if (type == null)
				{
					type = new ImGearPDFAtom();
				}
				NativeHandle = CPDActionCreateFromFileName(document.GetNativeDocument().NativeHandle, type.NativeHandle, fileName);
				this.CheckNativeError(false);
			}
			catch (Exception exc)
			{
				this.ThrowNativeError(exc);
			}
		}

		/// <summary>
		/// Destroys the native object that this class represents.
		/// </summary>
		internal override void ReleaseNative()
		{
			CPDActionDelete(NativeHandle);
		}

		/// <summary>
		/// Gets the action's dictionary.
		/// </summary>
		/// <returns><see cref="ImGearPDFBasDict"/> object, or null.</returns>
		public ImGearPDFBasDict GetDictionary()
		{
			ImGearPDFBasDict dict = null;

			try
			{
				IntPtr intPtr = CPDActionGetDict(NativeHandle);
				this.CheckNativeError(false);
				// A zero handle becomes null, so callers must check for null before using the
				// dictionary.
				if (intPtr != IntPtr.Zero)
				{
					dict = new ImGearPDFBasDict(intPtr);
				}
			}
			catch (Exception exc)
			{
				this.ThrowNativeError(exc);
			}
			return dict;
		}

		/// <summary>
		/// Gets the action's destination.
		/// </summary>
		/// <returns>Destination of the action, or null.</returns>
		public ImGearPDFDestination GetDestination()
		{
			ImGearPDFDestination dest = null;

			try
			{
				IntPtr intPtr = CPDActionGetDest(NativeHandle);
				this.CheckNativeError(false);
				// A zero handle means the action has no destination. No wrapper is created, so
				// ReleaseNative is never run on an empty handle.
				if (intPtr != IntPtr.Zero)
				{
					dest = new ImGearPDFDestination(intPtr);
				}
			}
			catch (Exception exc)
			{
				this.ThrowNativeError(exc);
			}
			return dest;
		}

		/// <summary>
		/// Gets the file name the action refers to.
		/// </summary>
		/// <returns>File name, or null if there is none.</returns>
		public string GetFileName()
		{
			StringBuilder fileName = null;

			try
			{
				// Two-pass read: the first call passes no buffer and a size of zero to ask only
				// for the length, and the second fills a buffer of that size.
				int length = 0;
				try
				{
					length = CPDActionGetFileSpec(NativeHandle, null, 0);
					this.CheckNativeError(false);
				}
				catch (Exception)
				{
					// If the length query fails, the error becomes a warning instead of an
					// exception. Length stays zero, so the method returns null.
					ImGearWarning.Raise(ImGearErrorCodes.PDF_FAILURE, ResourceStrings.Fx());
				}
				// A length of zero or less means there is no file spec, and the method returns
				// null.
				if (length > 0)
				{
					// One extra character is reserved for the native terminator. For example, a
					// length of 12 gives a capacity of 13.
					fileName = new StringBuilder(ResourceStrings.K(), length + 1);
					CPDActionGetFileSpec(NativeHandle, fileName, length + 1);
					this.CheckNativeError(false);
				}
			}
			catch (Exception exc)
			{
				this.ThrowNativeError(exc);
			}
			if (fileName != null)
			{
				return fileName.ToString();
			}
			return null;
		}
	}
}
