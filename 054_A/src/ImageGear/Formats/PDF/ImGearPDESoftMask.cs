using System;
using System.Runtime.InteropServices;
using ImageGear.Formats.PDF;
using App.Pdf;

namespace ImageGear.Formats.PDF
{
	/// <summary>
	/// This <see cref="ImGearPDEElement"/> class represents Soft Masks.
	/// A PDF soft mask is an object which can be attached to the Soft Mask attribute of a graphics state.
	/// </summary>
	public sealed class ImGearPDESoftMask : ImGearPDEElement
	{
		#region Public Properties
		/// <summary>
		/// The name identifying the soft mask (unique within the document).
		/// This is an optional member of a soft mask.
		/// </summary>
		public ImGearPDFAtom Name
		{
			get
			{
				ImGearPDFAtom retval = null;				
				try
				{
					IntPtr p = CPDESoftMask_GetName( NativeHandle );
					CheckNativeError(false);
					retval = new ImGearPDFAtom(p);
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
		/// Internal Constructor
		/// </summary>
		internal ImGearPDESoftMask(IntPtr p)
		{
			NativeHandle = p;
		}

		#endregion

		#region Public Constructors
		/// <summary>
		/// Creates a soft mask from a document.
		/// </summary>
		/// <param name="document">The target document where the soft mask will be created.</param>
		/// <param name="type">The type of Soft Mask. See PDESoftMaskProperty.</param>
		/// <param name="form">Form XObject for the soft mask (can be <see langword="null"/>).</param>
		public ImGearPDESoftMask(ImGearPDFDocument document, ImGearPDESoftMaskCreateFlags type, ImGearPDEForm form)
		{
            try
            {
                // The COS document handle is disposed as soon as creation returns, so the native
                // mask must not depend on it staying open.
                using (CosDocumentHandle cosDocument = document.GetNativeDocument().CosDocument)
                {
                    // A null form is passed as a zero handle, which the documentation allows.
                    NativeHandle = CPDESoftMask_Create(cosDocument.NativeHandle, type, ((form == null) ? IntPtr.Zero : form.NativeHandle));
                    CheckNativeError(false);
                }
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
		}
		
		/// <summary>
		/// Creates a soft mask in a native document.
		/// </summary>
		/// <param name="document">The native document where the soft mask will be created.</param>
		/// <param name="type">The type of Soft Mask. See PDESoftMaskProperty.</param>
		/// <param name="form">Form XObject for the soft mask (can be <see langword="null"/>).</param>
		internal ImGearPDESoftMask(PdfDocument document, ImGearPDESoftMaskCreateFlags type, ImGearPDEForm form)
		{
            try
            {
                // Same as the public constructor, but taking the native document directly.
                using (CosDocumentHandle cosDocument = document.CosDocument)
                {
                    NativeHandle = CPDESoftMask_Create(cosDocument.NativeHandle, type, ((form == null) ? IntPtr.Zero : form.NativeHandle));
                    CheckNativeError(false);
                }
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
		}

		/// <summary>
		/// Creates a soft mask from an existing soft mask.
		/// </summary>
		/// <param name="name">Name of the soft mask.</param>
		public ImGearPDESoftMask(ImGearPDFAtom name)
		{
			try
			{
				// A null name is replaced by a default atom rather than rejected.
				if (name == null) name = new ImGearPDFAtom();
				NativeHandle = CPDESoftMask_CreateFromName(name.NativeHandle);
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
		/// Gets the Form XObject for a soft mask.
		/// </summary>
		/// <param name="matrix">A transform matrix that maps points from the form 
		/// coordinate space to the page default coordinate space.</param>
		/// <returns>Form XObject for the soft mask (can be <see langword="null"/>).</returns>
		public ImGearPDEForm GetForm(ImGearPDFFixedMatrix matrix)
		{
			ImGearPDEForm retval = null;
			try
			{
				// The matrix is marshalled in and out, so the caller's matrix receives the
				// form-to-page transform.
				IntPtr p = CPDESoftMask_AcquireForm( NativeHandle, matrix );
				CheckNativeError(false);
				retval = new ImGearPDEForm( p );
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
			return retval;
		}

		/// <summary>
		/// Sets the Form XObject for a soft mask.
		/// </summary>
		/// <param name="form">The Form XObject to be used by the soft mask.</param>
		public void SetForm(ImGearPDEForm form)
        {
            try
            {
                // The form is set through the native entry named SetXGroup; a null form throws
                // before the call.
                CPDESoftMask_SetXGroup( NativeHandle, form.NativeHandle );
                CheckNativeError(false);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
        }

		/// <summary>
		/// Gets the backdrop color values for a luminosity soft mask.
		/// If the soft mask is not a luminosity soft mask, the color values will be ignored.
		/// If the color values are omitted, the default value will be 0.0 for all color components.
		/// The number of color values in an array corresponds to the number of available color components of the colorspace.
		/// </summary>
		/// <returns>The backdrop color values.</returns>
		public int[] GetBackdropColor()
		{
			int[] colorValues = null;
			try
			{
				// Sizing call: a null buffer with zero capacity returns the component count, and
				// the second call fills an array of that length.
				int count = CPDESoftMask_GetBackdropColor( NativeHandle, null, 0 );
				CheckNativeError(false);
				colorValues = new int[count];
				CPDESoftMask_GetBackdropColor( NativeHandle, colorValues, colorValues.Length );
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
			return colorValues;
		}

		/// <summary>
		/// Sets the backdrop color values for a luminosity soft mask.
		/// If the soft mask is not a luminosity soft mask, the color values will be ignored.
		/// If the color values are omitted, the default value will be 0.0 for all color components.
		/// The number of color values in an array corresponds to the number of available color components of the colorspace.
		/// </summary>
		/// <param name="colorValues">The color values.</param>
		public void SetBackdropColor(int[] colorValues)
		{
			try
			{
				// The array length is sent as the count, so it must match the color space
				// components; a null array throws here.
				CPDESoftMask_SetBackdropColor( NativeHandle, colorValues, colorValues.Length );
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
		}
		#endregion Public Member Functions

		#region PDFlib Imports
		[DllImport("igpdfnu", EntryPoint="CPDESoftMask_GetName")]
		private static extern IntPtr CPDESoftMask_GetName(IntPtr pSoftMask);
		[DllImport("igpdfnu", EntryPoint="CPDESoftMask_Create")]
		private static extern IntPtr CPDESoftMask_Create(IntPtr pCosDocument, ImGearPDESoftMaskCreateFlags type, IntPtr pForm);
		[DllImport("igpdfnu", EntryPoint="CPDESoftMask_CreateFromName")]
		private static extern IntPtr CPDESoftMask_CreateFromName(IntPtr pName);
		[DllImport("igpdfnu", EntryPoint="CPDESoftMask_AcquireForm")]
		private static extern IntPtr CPDESoftMask_AcquireForm(IntPtr pSoftMask, [In, Out]ImGearPDFFixedMatrix matrix);
		[DllImport("igpdfnu", EntryPoint="CPDESoftMask_SetXGroup")]
		private static extern void CPDESoftMask_SetXGroup(IntPtr pSoftMask, IntPtr pForm);
		[DllImport("igpdfnu", EntryPoint="CPDESoftMask_GetBackdropColor")]
		private static extern int CPDESoftMask_GetBackdropColor(IntPtr pSoftMask, [MarshalAs(UnmanagedType.LPArray)]int[] colorValues, int max);
		[DllImport("igpdfnu", EntryPoint="CPDESoftMask_SetBackdropColor")]
		private static extern void CPDESoftMask_SetBackdropColor(IntPtr pSoftMask, [MarshalAs(UnmanagedType.LPArray)]int[] colorValues, int count);
		#endregion
	}//end class
}//end namespace
