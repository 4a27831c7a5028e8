namespace ImageGear.Formats.PDF
{
	using System;
	using System.Runtime.InteropServices;
	using ImageGear.Formats.PDF;
	


	/// <summary>
	/// Represents a form (Form XObject) PDFlib Elements.
	/// </summary>
	/// <remarks><para>A form, also called a form XObject, is a self-contained graphical entity
	/// that can be composed of paths, text, and raster images.
	/// A particular form can be referenced by any number of content streams,
	/// annotation dictionaries, or pattern cells, allowing it to be defined only once and drawn in multiple places.
	/// (An XObject is an object that includes objects other than text, such as line art and scanned images.)</para></remarks>
	public sealed class ImGearPDEForm : ImGearPDEElement
	{
		#region Public Properties

		/// <summary>
		/// Gets whether a form contains transparency. 
		/// Only forms with transparency transform the result of the complete drawing sequence.
		/// </summary>
		/// <value>Returns <b>true</b> if the form contains transparency.</value>
		public bool HasXGroup
		{
			get
			{
				bool retval = false;				
				try
				{
					// The native result is taken before the error check, so a failed call still
					// overwrites the false default before the exception is raised.
					retval = CPDEForm_HasXGroup( NativeHandle );
					CheckNativeError(false);
				}
				catch(Exception e)
				{
					// Every failure, native or managed, leaves through ThrowNativeError, so
					// callers see one error path.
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
		internal ImGearPDEForm( IntPtr p )
		{
			NativeHandle = p;
		}

		#endregion

		#region Public Constructors

		/// <summary>
		/// Creates a Form XObject.
		/// </summary>
		/// <param name="formStream">The form content stream - expected to be of type stream.</param>
		/// <param name="formDictionary">An attribute dictionary that specifies additional information 
		/// about the form - expected to be of type dictionary.</param>
		/// <param name="matrix">A transform matrix that maps points from the form coordinate space to the output document space.</param>
		public ImGearPDEForm( ImGearPDFBasObj formStream, ImGearPDFBasObj formDictionary, ImGearPDFFixedMatrix matrix )
		{
			try
			{
                // A null stream or dictionary throws here before any native call, and that
                // exception is also routed through ThrowNativeError.
                NativeHandle = CPDEForm_Create(formStream.NativeHandle, formDictionary.NativeHandle, matrix);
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
		/// Acquires the content of the form.
		/// </summary>
		/// <return>A pointer to the content of a form. This content can be either: a group or a place.</return>
		/// <seealso cref="ImGearPDEContent"/>
		public ImGearPDEContent GetContent()
		{
			ImGearPDEContent retval = null;
			try
			{
				// The wrapper is built before the error check, so a failed call may still allocate
				// a wrapper that is then discarded.
				retval = new ImGearPDEContent(CPDEForm_GetContent(NativeHandle));
				CheckNativeError(false);
                // Marking the content as owning its elements ties their lifetime to this wrapper;
                // it is set only after the native call reported no error.
                retval.ownsElements = true;
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
			return retval;
		}

		/// <summary>
		/// Sets the content of the form.
		/// </summary>
		/// <param name="content">An element of type group or place.</param>
		/// <seealso cref="ImGearPDEContent"/>
		public void SetContent( ImGearPDEContent content )
		{
			try
			{
				CPDEForm_SetContent( NativeHandle, content.NativeHandle );
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
		}

		/// <summary>
		/// Gets the transparency dictionary for the specified form. 
		/// </summary>
		/// <return>An XGroup used to contain information about the transparent imaging state of a Form XObject.</return>
		/// <remarks>	
		/// XGroup used to support transparency for a form, and must be a attribute member for the form
		/// This attribute needs to be set before the form is added to the page
		/// XGroup is only needed for forms that require transparency.</remarks>
		public ImGearPDEXGroup GetXGroup()
		{
			ImGearPDEXGroup retval = null;
			try
			{
                // The handle is checked before wrapping, so no wrapper exists for a failed
                // acquire.
                System.IntPtr pXGroup = CPDEForm_AcquireXGroup(NativeHandle);
				CheckNativeError(false);
				retval = new ImGearPDEXGroup( pXGroup );
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
			return retval;
		}

		/// <summary>
		/// Sets the transparency dictionary for a Form XObject. 
		/// </summary>
		/// <param name="transparencyDictionary">The transparency dictionary: XGroup, for the form.</param>
		/// <see cref="ImGearPDEForm.GetXGroup"/>
		public void SetContent( ImGearPDEXGroup transparencyDictionary )
		{
			try
			{
				// A null transparencyDictionary throws before the native call.
				CPDEForm_SetXGroup( NativeHandle, transparencyDictionary.NativeHandle );
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
		}

		/// <summary>
		/// Creates a new form (Form XObject) element from an existing form element.
		/// </summary>
		/// <returns>A form element</returns>
		public ImGearPDEForm Clone()
		{
			ImGearPDEForm retval = null;
			try
			{				
				// The clone is a new native element, wrapped only after the error check passes.
				IntPtr p = CPDEForm_CreateClone( NativeHandle );
				CheckNativeError(false);
				retval = new ImGearPDEForm( p );
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
			return retval;
		}

		#endregion

		#region Internal Member Functions

		/// <summary>
		/// Returns the form matrix, filled in place by the native call into a new matrix.
		/// </summary>
		internal ImGearPDFFixedMatrix GetFormMatrix()
		{
			ImGearPDFFixedMatrix retval = new ImGearPDFFixedMatrix();
			try
			{				
				CPDEForm_GetFormMatrix( NativeHandle, retval );
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
			return retval;
		}

		/// <summary>
		/// Despite its name, this asks the native side to recalculate the form bounding box and
		/// returns nothing.
		/// </summary>
		internal void GetStrokeOpacity()
		{
			try
			{				
				CPDEForm_CalcBBox( NativeHandle );
				CheckNativeError(false);
			}
			catch(Exception e)
			{
				ThrowNativeError(e);
			}
		}

		#endregion

		#region PDFlib Imports
		[DllImport("igpdfnu", EntryPoint="CPDEForm_HasXGroup")]
		private static extern bool CPDEForm_HasXGroup(IntPtr pForm);
		[DllImport("igpdfnu", EntryPoint="CPDEForm_Create")]
		private static extern IntPtr CPDEForm_Create(IntPtr pFormStream, IntPtr pFormDictionary, [In]ImGearPDFFixedMatrix matrix);
		[DllImport("igpdfnu", EntryPoint="CPDEForm_GetContent")]
		private static extern IntPtr CPDEForm_GetContent(IntPtr pForm);
		[DllImport("igpdfnu", EntryPoint="CPDEForm_SetContent")]
		private static extern void CPDEForm_SetContent(IntPtr pForm, IntPtr pContent);
		[DllImport("igpdfnu", EntryPoint="CPDEForm_AcquireXGroup")]
		private static extern IntPtr CPDEForm_AcquireXGroup(IntPtr pForm);
		[DllImport("igpdfnu", EntryPoint="CPDEForm_SetXGroup")]
		private static extern void CPDEForm_SetXGroup(IntPtr pForm, IntPtr pXGroup);
		[DllImport("igpdfnu", EntryPoint="CPDEForm_CreateClone")]
		private static extern IntPtr CPDEForm_CreateClone(IntPtr pForm);
		[DllImport("igpdfnu", EntryPoint="CPDEForm_GetFormMatrix")]
		private static extern void CPDEForm_GetFormMatrix(IntPtr pForm, [In, Out]ImGearPDFFixedMatrix matrix);
		[DllImport("igpdfnu", EntryPoint="CPDEForm_CalcBBox")]
		private static extern void CPDEForm_CalcBBox(IntPtr pForm);
		#endregion
	}//end class




}//end namespace
