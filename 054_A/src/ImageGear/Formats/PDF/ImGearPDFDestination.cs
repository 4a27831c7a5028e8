using System;
using System.Runtime.InteropServices;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;

namespace ImageGear.Formats.PDF
{
	public sealed class ImGearPDFDestination : ImGearPDFObject
	{

		#region Accessing the Native Library Functions

		/// <summary>
		/// The native call fills one attribute per output slot. Each overload passes a ref for
		/// exactly one slot and IntPtr.Zero for the rest, so a getter reads only the attribute it
		/// returns.
		/// </summary>
		[DllImport("igpdfnu", EntryPoint = "CPDDestination_GetExplicitAttrs")]
		private static extern void CPDDestinationGetExplicitAttrs(IntPtr handle, ref Int32 val2, IntPtr val3, IntPtr val4, IntPtr val5);
		
		[DllImport("igpdfnu", EntryPoint = "CPDDestination_GetExplicitAttrs")]
		private static extern void CPDDestinationGetExplicitAttrs(IntPtr handle, IntPtr val2, ref IntPtr val3, IntPtr val4, IntPtr val5);
		
		[DllImport("igpdfnu", EntryPoint = "CPDDestination_GetExplicitAttrs")]
		private static extern void CPDDestinationGetExplicitAttrs(IntPtr handle, IntPtr val2, IntPtr val3, IntPtr val4, ref Int32 val5);

		[DllImport("igpdfnu", EntryPoint = "CPDDestination_GetType")]
		private static extern ImGearPDFDestinationType CPDDestinationGetType(IntPtr handle);

		[DllImport("igpdfnu", EntryPoint = "CPDDestination_Create")]
		private static extern IntPtr CPDDestinationCreate(IntPtr handle, IntPtr val2, IntPtr val3, [In] ImGearPDFFixedRect val4, Int32 val5, Int32 val6);
		
		[DllImport("igpdfnu", EntryPoint = "CPDDestination_Delete")]
		private static extern void CPDDestinationDelete(IntPtr handle);
		
		[DllImport("igpdfnu", EntryPoint = "CPDDestination_Remove")]
		private static extern void CPDDestinationRemove(IntPtr handle);

		/// <summary>
		/// The rectangle is marshalled [In, Out] as a class instance, so the native side writes
		/// into the object passed by the caller instead of into a copy.
		/// </summary>
		[DllImport("igpdfnu", EntryPoint = "CPDDestination_GetExplicitAttrs")]
		private static extern void CPDDestinationGetExplicitAttrs(IntPtr handle, IntPtr val2, IntPtr val3, [Out][In] ImGearPDFFixedRect val4, IntPtr val5);

		[DllImport("igpdfnu", EntryPoint = "CPDDestination_GetNamedAttrs")]
		private static extern IntPtr CPDDestinationGetNamedAttrs(IntPtr handle);

		[DllImport("igpdfnu", EntryPoint = "CPDDestination_Resolve")]
		private static extern IntPtr CPDDestinationResolve(IntPtr handle, IntPtr val2);
		#endregion


		/// <summary>
		/// Gets the destination's page.
		/// </summary>
		/// <returns>Page to which the destination refers. For non-page destinations, 
		/// returns <see cref="PageNumber"/> as zero.</returns>
		public int PageNumber
		{
			get
			{
				// Stays zero when the native call does not write a page number, which is the
				// documented result for non-page destinations.
				int pageNum = 0;
				
				try
				{
					CPDDestinationGetExplicitAttrs(this.NativeHandle, ref pageNum, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
					this.CheckNativeError(false);
				}
				catch (Exception exc)
				{
					ThrowNativeError(exc);
				}
				
				return pageNum;
			}
		}

		/// <summary>
		/// Gets the destination atom for the fit type.
		/// </summary>
		/// <returns>Fit type atom.</returns>
		public ImGearPDFAtom FitType
		{
			get
			{
				ImGearPDFAtom fitTypeAtom = new ImGearPDFAtom();
				
				try
				{
					// The native call writes the atom handle straight into the new atom's
					// NativeHandle field, so no separate wrapping step is needed.
					CPDDestinationGetExplicitAttrs(this.NativeHandle, IntPtr.Zero, ref fitTypeAtom.NativeHandle, IntPtr.Zero, IntPtr.Zero);
					this.CheckNativeError(false);
				}
				catch (Exception exc)
				{
					ThrowNativeError(exc);
				}
				
				return fitTypeAtom;
			}
		}

		/// <summary>
		/// Gets the zoom factor for the required fit type. Applies only to XYZ.
		/// </summary>
		/// <returns>Zoom factor.</returns>
		public int Zoom
		{
			get
			{
				// Stays zero unless the native call writes a zoom. Only XYZ destinations carry
				// one.
				int zoom = 0;
				
				try
				{
					CPDDestinationGetExplicitAttrs(this.NativeHandle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref zoom);
					this.CheckNativeError(false);
				}
				catch (Exception exc)
				{
					ThrowNativeError(exc);
				}
				
				return zoom;
			}
		}

        /// <summary>
        /// Gets destination type.
        /// </summary>
        /// <value>Destination type.</value>
        public ImGearPDFDestinationType Type
        {
			get
			{
				// INVALID is what the getter returns if ThrowNativeError returns instead of
				// throwing.
				ImGearPDFDestinationType type = ImGearPDFDestinationType.INVALID;
				
				try
				{
					type = CPDDestinationGetType(this.NativeHandle);
					this.CheckNativeError(false);
				}
				catch (Exception exc)
				{
					ThrowNativeError(exc);
				}
				
				return type;
			}
		} 


		/// <summary>
		/// Initializes a new instance of the ImGearPDFDestination class.
		/// </summary>
		/// <param name="inaPtr">Unmanaged pointer.</param>
		internal ImGearPDFDestination(IntPtr inaPtr)
		{
			// Wraps an existing native handle without creating a new native object. ReleaseNative
			// on this wrapper still deletes the handle.
			NativeHandle = inaPtr;
		}

		/// <summary>
		/// Initializes a new instance of the ImGearPDFDestination class.
		/// </summary>
		/// <param name="document">PDF document.</param>
		/// <param name="page">PDF page.</param>
		/// <param name="fitType">Magnification factor.</param>
		/// <param name="rect">PDF rectangle.</param>
		/// <param name="zoom">Zoom factor.</param>
		/// <param name="pageNumber">Page number.</param>
		public ImGearPDFDestination(ImGearPDFDocument document, ImGearPDFPage page, 
			ImGearPDFAtom fitType, ImGearPDFFixedRect rect, int zoom, int pageNumber)
		{
			try
			{
				// A null fit type is replaced by a default atom, so the native call always gets an
				// atom handle rather than a missing object.
				if (fitType == null)
				{
					fitType = new ImGearPDFAtom();
				}
				// Needs both document and page; a null for either throws here and is passed to
				// ThrowNativeError.
				NativeHandle = CPDDestinationCreate(document.GetNativeDocument().NativeHandle, page.GetNativePage().NativeHandle, fitType.NativeHandle, rect, zoom, pageNumber);
				CheckNativeError(false);
			}
			catch (Exception exc)
			{
				ThrowNativeError(exc);
			}
		}

		/// <summary>
		/// Destroys the native object that this class represets.
		/// </summary>
		internal override void ReleaseNative()
		{
			CPDDestinationDelete(NativeHandle);
		}
		
		/// <summary>
		/// Removes the destination.
		/// </summary>
		public void Remove()
		{
			try
			{
				CPDDestinationRemove(NativeHandle);
				this.CheckNativeError(false);
			}
			catch (Exception exc)
			{
				this.ThrowNativeError(exc);
			}
		}

		/// <summary>
		/// Gets an IImGearPDFFixedRect object bounding the displayed document rectangle. 
		/// It is only meaningful for <b>XYZ</b>, <b>FitV</b>, <b>FitH</b>, <b>FitBV</b>, 
		/// and <b>FitBH</b>; otherwise, it is (0, 0, 0, 0).
		/// </summary>
		/// <returns>PDF fixed rectangle.</returns>
		public ImGearPDFFixedRect GetRect()
		{
			// Handed to the native call to be filled in place; for fit types without a rectangle
			// it is expected to come back as (0, 0, 0, 0).
			ImGearPDFFixedRect rect = new ImGearPDFFixedRect();

			try
			{
				CPDDestinationGetExplicitAttrs(NativeHandle, IntPtr.Zero, IntPtr.Zero, rect, IntPtr.Zero);
				this.CheckNativeError(false);
			}
			catch (Exception exc)
			{
				ThrowNativeError(exc);
			}
			
			return rect;
		}
		
		/// <summary>
		/// Gets a name object if the object is a named destination.
		/// </summary>
		/// <returns><see cref="ImGearPDFBasObj"/> object.</returns>
		public ImGearPDFBasObj GetName()
		{
			ImGearPDFBasObj obj = null;
			
			try
			{
				IntPtr intPtr = CPDDestinationGetNamedAttrs(this.NativeHandle);
				this.CheckNativeError(false);
				// Conversion runs only after the error check, so a failed native call never gets
				// wrapped as a name object.
				obj = ImGearPDFBasObj.FromHandle(intPtr);
			}
			catch (Exception exc)
			{
				this.ThrowNativeError(exc);
			}
			return obj;
		}
		
		/// <summary>
		/// Resolves quantities to their directly referenced values (when they are references), 
		/// according to the current document state.
		/// </summary>
		/// <param name="document">Document within which to resolve the destination.</param>
		/// <returns>Resolved destination.</returns>
		public ImGearPDFDestination Resolve(ImGearPDFDocument document)
		{
			ImGearPDFDestination dest = null;

			try
			{
				IntPtr intPtr = CPDDestinationResolve(this.NativeHandle, document.GetNativeDocument().NativeHandle);
				this.CheckNativeError(false);
				// The result is always wrapped, even when the handle is zero. Unlike the action
				// getters, this method has no zero check.
				dest = new ImGearPDFDestination(intPtr);
			}
			catch (Exception exc)
			{
				this.ThrowNativeError(exc);
			}
			return dest;
		}
    }
}
