using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using App.Pdf;
using DigitalSignatures;
using ImageGear.Core;
using ImageGear.Formats.PDF;
using JetBrains.Annotations;
#pragma warning disable 1591

namespace ImageGear.Formats.PDF.Forms
{
	[PublicAPI]
	public sealed class Form : ImGearPDFObject
	{
		readonly FieldArray _fields;
		readonly ImGearPDFDocument _mDocument;

		[DllImport("igpdfnu")]
		static extern IntPtr CPDFAcroform_Create(IntPtr hDoc);

		[DllImport("igpdfnu")]
		static extern IntPtr CPDFAcroform_Get(IntPtr hDoc);

		[DllImport("igpdfnu")]
		static extern void CPDFAcroform_Delete(IntPtr hDoc);

		[DllImport("igpdfnu")]
		internal static extern int CPDFAcroform_GetFieldCount(IntPtr hForm);

		[DllImport("igpdfnu")]
		static extern int CPDFAcroform_GetTextJustification(IntPtr hForm);

		[DllImport("igpdfnu")]
		static extern void CPDFAcroform_SetTextJustification(IntPtr hForm, int nJustification);

		[DllImport("igpdfnu")]
		internal static extern void CPDFAcroform_RemoveField(IntPtr hForm, IntPtr hField);

		[DllImport("igpdfnu")]
		internal static extern IntPtr CPDFAcroform_GetField(IntPtr hForm, int nField);

		[DllImport("igpdfnu")]
		internal static extern void CPDFAcroform_AddField(IntPtr hForm, IntPtr hField, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Core.StringMarshaler", MarshalCookie = "cleanup=none")] string fullName, int length);

		[DllImport("igpdfnu")]
		internal static extern IntPtr CPDFAcroform_FindField(IntPtr hForm, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Core.StringMarshaler", MarshalCookie = "cleanup=none")] string fullName);

		[DllImport("igpdfnu")]
		internal static extern int CPDFAcroform_IndexOfFieldByName(IntPtr hForm, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Core.StringMarshaler", MarshalCookie = "cleanup=none")] string fullName);

		[DllImport("igpdfnu")]
		internal static extern int CPDFAcroform_IndexOfFieldByValue(IntPtr hForm, IntPtr hField);

		[DllImport("igpdfnu")]
		static extern int CPDFAcroformField_GetFieldType(IntPtr hField);

		[DllImport("igpdfnu")]
		static extern IntPtr CPDFCheckBoxAcroformField_CreateWithWidget(IntPtr hField, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Core.StringMarshaler", MarshalCookie = "cleanup=none")] string fullName, IntPtr hWidget);

		[DllImport("igpdfnu")]
		static extern IntPtr CPDFCheckBoxAcroformField_Create(IntPtr hField, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Core.StringMarshaler", MarshalCookie = "cleanup=none")] string fullName, IntPtr hPage, [In] ImGearPDFFixedRect nativeRect, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Core.StringMarshaler", MarshalCookie = "cleanup=none")] string exportValue);

		[DllImport("igpdfnu")]
		static extern IntPtr CPDFRadioGroupAcroformField_Create(IntPtr hField, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Core.StringMarshaler", MarshalCookie = "cleanup=none")] string fullName);

		[DllImport("igpdfnu")]
		static extern IntPtr CPDFListBoxAcroformField_CreateWithWidget(IntPtr hField, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Core.StringMarshaler", MarshalCookie = "cleanup=none")] string fullName, int length, IntPtr hWidget);

		[DllImport("igpdfnu")]
		static extern IntPtr CPDFListBoxAcroformField_Create(IntPtr hField, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Core.StringMarshaler", MarshalCookie = "cleanup=none")] string fullName, IntPtr hPage, [In] ImGearPDFFixedRect nativeRect);

		[DllImport("igpdfnu")]
		static extern IntPtr CPDFComboBoxAcroformField_CreateWithWidget(IntPtr hField, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Core.StringMarshaler", MarshalCookie = "cleanup=none")] string fullName, IntPtr hWidget);

		[DllImport("igpdfnu")]
		static extern IntPtr CPDFComboBoxAcroformField_Create(IntPtr hField, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Core.StringMarshaler", MarshalCookie = "cleanup=none")] string fullName, IntPtr hPage, [In] ImGearPDFFixedRect nativeRect);


		[DllImport("igpdfnu")]
		static extern IntPtr CPDFTextAcroformField_CreateWithWidget(IntPtr hField, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Core.StringMarshaler", MarshalCookie = "cleanup=none")] string fullName, IntPtr hWidget);

		[DllImport("igpdfnu")]
		static extern IntPtr CPDFTextAcroformField_Create(IntPtr hField, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Core.StringMarshaler", MarshalCookie = "cleanup=none")] string fullName, IntPtr hPage, [In] ImGearPDFFixedRect nativeRect);


		[DllImport("igpdfnu")]
		static extern IntPtr CPDFSignatureAcroformField_CreateWithWidget(
			IntPtr hField,
			[MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Core.StringMarshaler", MarshalCookie = "cleanup=none")]
			string fullName, 
			IntPtr hWidget);

		[DllImport("igpdfnu")]
		static extern IntPtr CPDFSignatureAcroformField_Create(
			IntPtr hField, 
			[MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Core.StringMarshaler", MarshalCookie = "cleanup=none")]
			string fullName, 
			IntPtr hPage, 
			[In] ImGearPDFFixedRect nativeRect);

		[DllImport("igpdfnu")]
		static extern IntPtr CPDFPushButtonAcroformField_CreateWithWidget(
			IntPtr hField,
			[MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Core.StringMarshaler", MarshalCookie = "cleanup=none")]
			string fullName,
			IntPtr hWidget);

		[DllImport("igpdfnu")]
		static extern IntPtr CPDFPushButtonAcroformField_Create(
			IntPtr hField,
			[MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Core.StringMarshaler", MarshalCookie = "cleanup=none")]
			string fullName,
			IntPtr hPage,
			[In] ImGearPDFFixedRect nativeRect,
			[MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Core.StringMarshaler", MarshalCookie = "cleanup=none")]
			string caption);

		[DllImport("igpdfnu")]
		static extern bool CPDFAcroform_HasSignatureFields(IntPtr hForm);

		readonly FontCollection _fonts = new FontCollection();

		internal Form(ImGearPDFDocument document, bool create = false)
		{
			_mDocument = document;
			_fields = new FieldArray(this);
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				NativeHandle = create ? CPDFAcroform_Create(_mDocument.GetNativeDocument().NativeHandle) : CPDFAcroform_Get(_mDocument.GetNativeDocument().NativeHandle);
				CheckNativeError(false);
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch (Exception exception)
			{
				ThrowNativeError(exception);
			}
#endif
		}

		/// <exclude/>
		internal override void ReleaseNative()
		{
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				CPDFAcroform_Delete(_mDocument.GetNativeDocument().NativeHandle);
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch (Exception exception)
			{
				ThrowNativeError(exception);
			}
#endif
		}

		internal ImGearPDFDocument GetDocument()
		{
			return _mDocument;
		}

		/// <summary>
		/// Gets document form fields
		/// </summary>
		public FieldArray Fields => _fields;

		internal FontCollection GetFonts()
		{
			return _fonts;
		}

		/// <summary>
		/// Gets or sets the starting justification of this option.
		/// </summary>
		[PublicAPI]
		[SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
		public TextJustification Justification
		{
			get
			{
				int res = CPDFAcroform_GetTextJustification(NativeHandle);
				CheckNativeError(false);
				return (TextJustification)res;
			}
			set
			{
				CPDFAcroform_SetTextJustification(NativeHandle, (int)value);
				CheckNativeError(false);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has signature fields.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance has signature fields; otherwise, <c>false</c>.
		/// </value>
		[PublicAPI]
		public bool HasSignatureFields
		{
			get
			{
				bool res = false;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
				try
				{
#endif
					res = CPDFAcroform_HasSignatureFields(NativeHandle);
					CheckNativeError(false);
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
				}
				catch ( Exception exception )
				{
					ThrowNativeError(exception);
				}
#endif
				return res;
			}
		}

		/// <summary>
		/// Creates or adds the new check box field
		/// </summary>
		/// <param name="fullName">A full name of the checkbox field required.</param>
		/// <param name="widget">specified widget.</param>
		/// <returns>the new check box field.</returns>
		[PublicAPI]
		public CheckBox CreateCheckBox(string fullName, CheckBoxWidgetAnnotation widget)
		{
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				IntPtr native = CPDFCheckBoxAcroformField_CreateWithWidget(NativeHandle, fullName, widget.NativeHandle);
				CheckNativeError(false);
				return _fields.CacheItem(native) as CheckBox;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				ThrowNativeError(exception);
			}
			return null;
#endif
		}

		/// <summary>
		/// Creates new check box field.
		/// </summary>
		/// <param name="fullName">A full name of the checkbox field required.</param>
		/// <param name="page">The page that will contain the field</param>
		/// <param name="rect">The field bounding box</param>
		/// <param name="exportValue">the value of this checkbox when it is on (until the value of the entire field changes)</param>
		/// <returns>the new check box field.</returns>
		[PublicAPI]
		public CheckBox CreateCheckBox(string fullName, ImGearPDFPage page, ImGearPDFFixedRect rect, string exportValue)
		{
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				IntPtr native = CPDFCheckBoxAcroformField_Create(NativeHandle, fullName, page.GetNativePage().NativeHandle, rect, exportValue);
				CheckNativeError(false);
				return _fields.CacheItem(native) as CheckBox;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				ThrowNativeError(exception);
			}
			return null;
#endif
		}

		/// <summary>
		/// Creates new radio group field.
		/// </summary>
		/// <param name="fullName">A full name of the radio group field required.</param>
		/// <remarks>Once a new radio group field is created, you should call the <see cref="RadioGroup.Add(CheckBoxWidgetAnnotation,string)"/> method to add some check box fields to the radio group.</remarks>
		/// <returns>The new radio group field.</returns>
		[PublicAPI]
		public RadioGroup CreateRadioGroup(string fullName)
		{
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				IntPtr native = CPDFRadioGroupAcroformField_Create(NativeHandle, fullName);
				CheckNativeError(false);
				return _fields.CacheItem(native) as RadioGroup;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				ThrowNativeError(exception);
			}
			return null;
#endif
		}

		/// <summary>
		/// Creates new list box field.
		/// </summary>
		/// <param name="fullName">A full name of the list box field required.</param>
		/// <param name="widget">specified widget.</param>
		/// <returns>The new list box field.</returns>
		/// <remarks>Once a new list box field is created, you should call the <see cref="ListBox.Add(string)"/> method to add some items.</remarks>
		[PublicAPI]
		public ListBox CreateListBox(string fullName, ListBoxWidgetAnnotation widget)
		{
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				IntPtr native = CPDFListBoxAcroformField_CreateWithWidget(NativeHandle, fullName, fullName.Length, widget.NativeHandle);
				CheckNativeError(false);
				return _fields.CacheItem(native) as ListBox;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				ThrowNativeError(exception);
			}
			return null;
#endif
		}

		/// <summary>
		/// Creates new list box field.
		/// </summary>
		/// <param name="fullName">A full name of the list box field required.</param>
		/// <param name="page">The page that will contain the field</param>
		/// <param name="rect">The field bounding box</param>
		/// <returns>The new list box field.</returns>
		/// <remarks>Once a new list box field is created, you should call the <see cref="ListBox.Add(string)"/> method to add some items.</remarks>
		[PublicAPI]
		public ListBox CreateListBox(string fullName, ImGearPDFPage page, ImGearPDFFixedRect rect)
		{
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				IntPtr native = CPDFListBoxAcroformField_Create(NativeHandle, fullName, page.GetNativePage().NativeHandle, rect);
				CheckNativeError(false);
				return _fields.CacheItem(native) as ListBox;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				ThrowNativeError(exception);
			}
			return null;
#endif
		}

		/// <summary>
		/// Creates new combo box field.
		/// </summary>
		/// <param name="fullName">A full name of the combo box field required.</param>
		/// <param name="widget">specified widget.</param>
		/// <returns>The new combo box field.</returns>
		/// <remarks>Once a new combo box field is created, you should call the <see cref="ComboBox.Add(string)"/> method to add some items.</remarks>
		[PublicAPI]
		public ComboBox CreateComboBox(string fullName, ComboBoxWidgetAnnotation widget)
		{
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				IntPtr native = CPDFComboBoxAcroformField_CreateWithWidget(NativeHandle, fullName, widget.NativeHandle);
				CheckNativeError(false);
				return _fields.CacheItem(native) as ComboBox;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				ThrowNativeError(exception);
			}
			return null;
#endif
		}

		/// <summary>
		/// Creates new combo box field.
		/// </summary>
		/// <param name="fullName">A full name of the combo box field required.</param>
		/// <param name="page">The page that will contain the field</param>
		/// <param name="rect">The field bounding box</param>
		/// <returns>The new combo box field.</returns>
		/// <remarks>Once a new combo box field is created, you should call the <see cref="ComboBox.Add(string)"/> method to add some items.</remarks>
		[PublicAPI]
		public ComboBox CreateComboBox(string fullName, ImGearPDFPage page, ImGearPDFFixedRect rect)
		{
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				IntPtr native = CPDFComboBoxAcroformField_Create(NativeHandle, fullName, page.GetNativePage().NativeHandle, rect);
				CheckNativeError(false);
				return _fields.CacheItem(native) as ComboBox;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				ThrowNativeError(exception);
			}
			return null;
#endif
		}

		/// <summary>
		/// Creates new text field field.
		/// </summary>
		/// <param name="fullName">A full name of the combo box field required.</param>
		/// <param name="widget">specified widget.</param>
		/// <returns>The new text field.</returns>
		[PublicAPI]
		public TextField CreateTextField(string fullName, TextBoxWidgetAnnotation widget)
		{
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				IntPtr native = CPDFTextAcroformField_CreateWithWidget(NativeHandle, fullName, widget.NativeHandle);
				CheckNativeError(false);
				return _fields.CacheItem(native) as TextField;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				ThrowNativeError(exception);
			}
			return null;
#endif
		}

		/// <summary>
		/// Creates new text field field.
		/// </summary>
		/// <param name="fullName">A full name of the combo box field required.</param>
		/// <param name="page">The page that will contain the field</param>
		/// <param name="rect">The field bounding box</param>
		/// <returns>The new text field.</returns>
		[PublicAPI]
		public TextField CreateTextField(string fullName, ImGearPDFPage page, ImGearPDFFixedRect rect)
		{
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				IntPtr native = CPDFTextAcroformField_Create(NativeHandle, fullName, page.GetNativePage().NativeHandle, rect);
				CheckNativeError(false);
				return _fields.CacheItem(native) as TextField;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				ThrowNativeError(exception);
			}
			return null;
#endif
		}

		/// <summary>
		/// Creates a new signature field.
		/// </summary>
		/// <param name="fullName">A full name of the signature field required.</param>
		/// <param name="widget">specified widget.</param>
		/// <returns>The new signature field, or '<c>null</c>' if error occurs.</returns>
		[PublicAPI]
		public SignatureField CreateSignatureField(string fullName, SignatureFieldWidgetAnnotation widget)
		{
			SignatureField val = null;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				IntPtr native = CPDFSignatureAcroformField_CreateWithWidget(NativeHandle, fullName, widget.NativeHandle);
				CheckNativeError(false);
				val = _fields.CacheItem(native) as SignatureField;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				ThrowNativeError(exception);
			}
#endif
			return val;
		}

		/// <summary>
		/// Creates a new signature field.
		/// </summary>
		/// <param name="fullName">A full name of the signature field required.</param>
		/// <param name="page">The page that will contain the field</param>
		/// <param name="rect">The field bounding box</param>
		/// <returns>The new signature field, or '<c>null</c>' if error occurs.</returns>
		[PublicAPI]
		public SignatureField CreateSignatureField(string fullName, ImGearPDFPage page, ImGearPDFFixedRect rect)
		{
			SignatureField val = null;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				IntPtr native = CPDFSignatureAcroformField_Create(NativeHandle, fullName, page.GetNativePage().NativeHandle, rect);
				CheckNativeError(false);
				val = _fields.CacheItem(native) as SignatureField;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				ThrowNativeError(exception);
			}
#endif
			return val;
		}

		/// <summary>
		/// Creates new push button field.
		/// </summary>
		/// <param name="fullName">A full name of the push button field required.</param>
		/// <param name="widget">specified widget.</param>
		/// <param name="caption">caption text</param>
		/// <returns>the new push button field.</returns>
		/// <remarks>Once a new push button field is created, you should call the <see cref="PushButton.Caption"/> method to set the widget caption.</remarks>
		[PublicAPI]
		public PushButton CreatePushButton(string fullName, PushButtonWidgetAnnotation widget, string caption)
		{
			PushButton val = null;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				IntPtr native = CPDFPushButtonAcroformField_CreateWithWidget(NativeHandle, fullName, widget.NativeHandle);
				CheckNativeError(false);
				val = _fields.CacheItem(native) as PushButton;
				if ( val != null && caption != null )
				{
					widget.Caption = caption;
				}
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				ThrowNativeError(exception);
			}
#endif
			return val;
		}

		/// <summary>
		/// Creates new push button field.
		/// </summary>
		/// <param name="fullName">A full name of the push button field required.</param>
		/// <param name="page">The page that will contain the field</param>
		/// <param name="rect">The field bounding box</param>
		/// <param name="caption">caption text</param>
		/// <returns>the new push button field.</returns>
		/// <remarks>Once a new push button field is created, you should call the <see cref="PushButton.Caption"/> method to set the widget caption.</remarks>
		[PublicAPI]
		public PushButton CreatePushButton(string fullName, ImGearPDFPage page, ImGearPDFFixedRect rect, string caption)
		{
			PushButton val = null;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				IntPtr native = CPDFPushButtonAcroformField_Create(NativeHandle, fullName, page.GetNativePage().NativeHandle, rect, caption);
				CheckNativeError(false);
				val = _fields.CacheItem(native) as PushButton;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				ThrowNativeError(exception);
			}
#endif
			return val;
		}


		/// <summary>
		/// Removes the field from the field collection
		/// </summary>
		/// <param name="field">the field that must be removed</param>
		[PublicAPI]
		public void RemoveField(Field field)
		{
			if ( field == null )
			{
				throw new ArgumentNullException();
			}
			_fields.Remove(field);
		}

		/// <summary>
		/// Removes the field by its full name from the collection.
		/// </summary>
		/// <param name="fullName">
		/// The fully qualified name of the field to be removed.
		/// </param>
		[PublicAPI]
		public void RemoveField(string fullName)
		{
			Field val = _fields[fullName];
			if ( val != null )
			{
				RemoveField(val);
			}
			else
			{
				ImGearException.ThrowError(ImGearErrorCodes.InvalidFieldName, "Can't find field with specified name.");
			}
		}

		/// <summary>
		/// Removes the field by specified index.
		/// </summary>
		/// <param name="index">Index of field to be removed.</param>
		[PublicAPI]
		public void RemoveField(int index)
		{
			RemoveField(_fields[index]);
		}

		/// <summary>
		/// Resets the form.
		/// </summary>
		public void Reset()
		{
			foreach ( Field val in _fields )
			{
				val.Reset();
			}
		}

		internal static Field CreateField(IntPtr native, ImGearPDFDocument document)
		{
			if ( native != IntPtr.Zero )
			{
				int fieldType = CPDFAcroformField_GetFieldType(native);
				switch ( (FieldType)fieldType )
				{
				case FieldType.PushButtonField:
					return new PushButton(native, document);
				case FieldType.RadioButtonField:
					return new RadioGroup(native, document);
				case FieldType.CheckboxField:
					return new CheckBox(native, document);
				case FieldType.TextField:
					return new TextField(native, document);
				case FieldType.ComboBoxField:
					return new ComboBox(native, document);
				case FieldType.ListBoxField:
					return new ListBox(native, document);
				case FieldType.SignatureField:
					return new SignatureField(native, document);
				default:
					throw new Exception("Get native Field object with unknown type ( " + fieldType);
				}
			}
			return null;
		}

		internal static bool IsNativeFieldValid(PdfDocument doc)
		{
			return CPDFAcroform_Get(doc.NativeHandle) != IntPtr.Zero;
		}

#region IEnumerable support
		internal IEnumerable<Field> FieldsWithPrefix(string fullName)
		{
			return new FieldPrefixEnumerable(this, fullName);
		}
#endregion
	}

	/// <summary>
	/// Represents an array of fields.
	/// </summary>
	/// <remarks>
	/// You obtain a FieldArray object by accessing a Fields property of the
	/// Form object.
	/// </remarks>
	public sealed class FieldArray :
		Forms.Internal.NativeObjectArray<Field, Form>
	{
		internal FieldArray(Form form)
			: base(form)
		{
		}

		/// <summary>
		/// Gets the <see cref="ImageGear.Formats.PDF.Forms.Field"/> with the specified name from the field array.
		/// </summary>
		/// <value></value>
		public Field this[string fullName]
		{
			get
			{
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
				try
				{
#endif
					int nIndex = Form.CPDFAcroform_IndexOfFieldByName(m_parent.NativeHandle, fullName);
					m_parent.CheckNativeError(false);
					if ( nIndex != -1 )
					{
						return this[nIndex];
					}
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
				}
				catch ( Exception exception )
				{
					m_parent.ThrowNativeError(exception);
				}
#endif
				return null;
			}
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		/// <param name="index">Always ignored.</param>
		/// <param name="item">Always ignored.</param>
		public override void Insert(int index, Field item)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		/// <param name="index">Always ignored.</param>
		public override void RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		public override void Clear()
		{
			throw new NotSupportedException();
		}

		internal override Field CreateItem(IntPtr native)
		{
			return Form.CreateField(native, m_parent.GetDocument());
		}

		internal override Field CreateItem(IntPtr native, Field field)
		{
			return Form.CreateField(native, m_parent.GetDocument());
		}

		internal override int GetNativeCount()
		{
			int count = Form.CPDFAcroform_GetFieldCount(m_parent.NativeHandle);
			m_parent.CheckNativeError(false);
			return count;
		}

		internal override IntPtr GetHandleAt(int nIndex)
		{
			IntPtr native = Form.CPDFAcroform_GetField(m_parent.NativeHandle, nIndex);
			m_parent.CheckNativeError(false);
			return native;
		}

		internal override void RemoveNative(IntPtr hItem)
		{
			Form.CPDFAcroform_RemoveField(m_parent.NativeHandle, hItem);
			m_parent.CheckNativeError(false);
		}

		internal override int IndexOfHandle(IntPtr hItem)
		{
			int native = Form.CPDFAcroform_IndexOfFieldByValue(m_parent.NativeHandle, hItem);
			m_parent.CheckNativeError(false);
			return native;
		}

		internal override void AddNative(IntPtr hItem)
		{
			throw new NotSupportedException();
		}

		internal override void RemoveNativeAt(int index)
		{
			IntPtr native = GetHandleAt(index);
			RemoveNative(native);
		}
	}
}

namespace DigitalSignatures
{
	/// <summary>
	/// Provides access to fonts contained in a form.
	/// </summary>
	[DefaultMember("Item")]
	[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
	[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
	internal sealed class FontCollection : ImGearPDFObject, IEnumerable
	{
		[DllImport("igpdfnu")]
		internal static extern int CPDFAcroformField_GetFontCount();

		[DllImport("igpdfnu")]
		internal static extern ImGearPDEFont CPDFAcroformField_GetFontByName(
			[MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Core.StringMarshaler", MarshalCookie = "cleanup=none")] string name);

		[DllImport("igpdfnu")]
		internal static extern ImGearPDEFont CPDFAcroformField_GetFontByIndex(int nNumber);

		internal FontCollection()
		{
		}

		/// <exclude/>
		internal override void ReleaseNative()
		{
		}

		/// <summary>
		/// Returns fonts count.
		/// </summary>
		public int GetCount()
		{
			int res = 0;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				res = CPDFAcroformField_GetFontCount();
				CheckNativeError(false);
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				ThrowNativeError(exception);
			}
#endif
			return res;
		}

		/// <summary>
		/// Gets the <see cref="ImGearPDEFont"/> with the specified font full name.
		/// </summary>
		public ImGearPDEFont GetFontByName(string name)
		{
			ImGearPDEFont font = null;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				font = CPDFAcroformField_GetFontByName(name);
				CheckNativeError(false);
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				ThrowNativeError(exception);
			}
#endif
			return font;
		}

		/// <summary>
		/// Gets the <see cref="ImGearPDEFont"/> at the specified index.
		/// </summary>
		/// <param name="index">The index..</param>
		public ImGearPDEFont GetFontByIndex(int index)
		{
			ImGearPDEFont font = null;
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			try
			{
#endif
				font = CPDFAcroformField_GetFontByIndex(index);
				CheckNativeError(false);
#if !ALTERNATIVE_IMGDLL_EXCEPTIONS_MECHANISM
			}
			catch ( Exception exception )
			{
				ThrowNativeError(exception);
			}
#endif
			return font;
		}

		/// <summary>
		/// Gets enumerator to collection.
		/// </summary>
		/// <returns>Enumerator to collection.</returns>
		public IEnumerator<ImGearPDEFont> CreateEnumerator()
		{
			return null;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return CreateEnumerator();
		}
	}
}
