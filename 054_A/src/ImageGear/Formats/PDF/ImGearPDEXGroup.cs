using System;
using System.Runtime.InteropServices;
using ImageGear.Formats.PDF;
using App.Pdf;

namespace ImageGear.Formats.PDF
{
	/// <summary>
	/// This <see cref="ImGearPDEElement"/> class represents Transparency Group XObjects.
	/// </summary>
	public sealed class ImGearPDEXGroup : ImGearPDEElement
	{

		#region Public Properties

		/// <summary>
		/// Gets or sets whether the transparency group is isolated.
		/// An optional part of transparency group.
		/// </summary>
		public bool Isolated
		{
			get
			{
				bool retval = false;	
				try
				{
					retval = CPDEXGroup_GetIsolated( NativeHandle );
					CheckNativeError(false);
				}
				catch(Exception e)
				{
					ThrowNativeError(e);
				}
				return retval;
			}
			set
			{			
				try
				{
					// Booleans go to the native side as a ushort through PDF_ConvertMake, while
					// the getter receives a marshalled bool.
					CPDEXGroup_SetIsolated( NativeHandle, ImGearPDF.PDF_ConvertMake(value) );
					CheckNativeError(false);
				}
				catch(Exception e)
				{
					ThrowNativeError(e);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the transparency group is a knockout group.
		/// An optional part of transparency group.
		/// </summary>
		public bool Knockout
		{
			get
			{
				bool retval = false;	
				try
				{
					retval = CPDEXGroup_GetKnockout( NativeHandle );
					CheckNativeError(false);
				}
				catch(Exception e)
				{
					ThrowNativeError(e);
				}
				return retval;
			}
			set
			{			
				try
				{
					// Same conversion as Isolated.
					CPDEXGroup_SetKnockout( NativeHandle, ImGearPDF.PDF_ConvertMake(value) );
					CheckNativeError(false);
				}
				catch(Exception e)
				{
					ThrowNativeError(e);
				}
			}
		}

		#endregion

		#region Internal Constructors

		/// <summary>
		/// Internal Constructor
		/// </summary>
		internal ImGearPDEXGroup(IntPtr p)
		{
			NativeHandle = p;
		}

		#endregion

		#region Public Constructors
		/// <summary>
		/// Creates a Transparency form XObject from a document.
		/// </summary>
		/// <param name="document">The target document where the Transparency form 
		/// XObject will be created.</param>
		/// <param name="options">The options used to create the Transparency form 
		/// XObject.</param>
		public ImGearPDEXGroup(ImGearPDFDocument document, ImGearPDEXGroupCreateFlags options)
		{
			try
			{
                using (CosDocumentHandle cosDocument = document.GetNativeDocument().CosDocument)
                {
                    // Unlike the internal overload, no CheckNativeError follows this creation, so
                    // a native failure is not reported here.
                    NativeHandle = CPDEXGroup_Create(cosDocument.NativeHandle, options);
                }
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
		}
		
		/// <summary>
		/// Creates a Transparency form XObject in a native document.
		/// </summary>
		/// <param name="document">The native document where the Transparency form 
		/// XObject will be created.</param>
		/// <param name="options">The options used to create the Transparency form 
		/// XObject.</param>
		internal ImGearPDEXGroup(PdfDocument document, ImGearPDEXGroupCreateFlags options)
		{
			try
			{
                using (CosDocumentHandle cosDocument = document.CosDocument)
                {
                    // The COS handle is released right after creation, as in the soft mask
                    // constructors.
                    NativeHandle = CPDEXGroup_Create(cosDocument.NativeHandle, options);
                    CheckNativeError(false);
                }
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
		}

		#endregion

		#region Public Member Functions

		/// <summary>
		/// Gets the color space of a transparency group XObject.
		/// </summary>
		/// <returns>The group color space.</returns>
		public ImGearPDEColorSpace GetColorSpace()
		{
			ImGearPDEColorSpace retval = null;
			try
			{
				IntPtr p = CPDEXGroup_AcquireColorSpace( NativeHandle );
				CheckNativeError(false);
				// The color space wrapper is created only after the acquire reports no error.
				retval = new ImGearPDEColorSpace( p );
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
			return retval;
		}
		/// <summary>
		/// Sets the color space of a transparency group XObject.
		/// </summary>
		/// <param name="colorSpace">The group color space.</param>
		public void SetColorSpace(ImGearPDEColorSpace colorSpace)
		{
			try
			{
				// A null color space throws before the native call.
				CPDEXGroup_SetColorSpace( NativeHandle, colorSpace.NativeHandle );
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
		}
		
		#endregion

		#region PDFlib Imports
		[DllImport("igpdfnu", EntryPoint="CPDEXGroup_GetIsolated")]
		private static extern bool CPDEXGroup_GetIsolated(IntPtr pXGroup);
		[DllImport("igpdfnu", EntryPoint="CPDEXGroup_SetIsolated")]
		private static extern void CPDEXGroup_SetIsolated(IntPtr pXGroup, ushort isMakeBool);
		[DllImport("igpdfnu", EntryPoint="CPDEXGroup_GetKnockout")]
		private static extern bool CPDEXGroup_GetKnockout(IntPtr pXGroup);
		[DllImport("igpdfnu", EntryPoint="CPDEXGroup_SetKnockout")]
		private static extern void CPDEXGroup_SetKnockout(IntPtr pXGroup, ushort isMakeBool);
		[DllImport("igpdfnu", EntryPoint="CPDEXGroup_Create")]
		private static extern IntPtr CPDEXGroup_Create(IntPtr pCosDocument, ImGearPDEXGroupCreateFlags options);
		[DllImport("igpdfnu", EntryPoint="CPDEXGroup_AcquireColorSpace")]
		private static extern IntPtr CPDEXGroup_AcquireColorSpace(IntPtr pXGroup);
		[DllImport("igpdfnu", EntryPoint="CPDEXGroup_SetColorSpace")]
		private static extern void CPDEXGroup_SetColorSpace(IntPtr pXGroup, IntPtr pColorSpace);
		#endregion








	}//end class
}//end namespace
