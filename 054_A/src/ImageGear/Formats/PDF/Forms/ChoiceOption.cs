/*
 * Wraps one native form-field choice option and exposes its label, export value and selection
 * state through calls into the igpdfnu library. Each accessor checks the native error state right
 * after every native call and sends any caught exception to ThrowNativeError. The string getters
 * read in two passes: a size query with no buffer, then a read into a marshalled buffer of that
 * size. When the option belongs to a radio group, every accessor first confirms that the group can
 * still be found by its full name among the document's form fields.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

using ImageGear.Core;
using ImageGear.Formats.PDF;
using ImageGear.Formats.PDF.Forms.Internal;

namespace ImageGear.Formats.PDF.Forms
{
    /// <summary>
	/// Represents a choice for a choice field, which is either a ComboBox or a ListBox.
	/// </summary>
    public sealed class ChoiceOption : ImGearPDFObject
    {
        /// <summary>
        /// Set only by the constructor that receives a RadioGroup parent. When non-null, every
        /// accessor first looks the group up by FullName in the document's form fields and throws
        /// an invalid-PDF error if it is gone.
        /// </summary>
        internal RadioGroup OwningRadioGroup;

        /// <summary>
		/// Returns or sets the label for this option.
		/// </summary>
		/// <remarks>
		/// When ChoiceOption is retrived from the ListBox or the ComboBox object, 
		/// setting to this property updates the export value and the associated control. 
		/// </remarks>
        public string Label
        {
            get
            {
                // This check sits outside the try block, so its exception reaches the caller
                // directly rather than through ThrowNativeError.
                if(OwningRadioGroup != null)
                    if(OwningRadioGroup.Document.Form.Fields[OwningRadioGroup.FullName] == null)
                        ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_INVALID_PDF,
                            Error.choice_option_invalid);
                
                string result = null;
                try
                {
                    // First pass: a zero pointer and a size of 0 ask only for the label length,
                    // and 0 means no label, which yields an empty string without allocating a
                    // buffer.
                    int length = CPDFAcroformChoiceOption_GetLabel(NativeHandle, IntPtr.Zero, 0);
                    CheckNativeError(false);

                    if(length == 0) // no label
                        return String.Empty;

                    // Second pass: a padded builder is marshalled to a native buffer, and its
                    // capacity plus one is passed as the size. For a reported length of 7 the
                    // builder is created with capacity 7, so if padding leaves that capacity
                    // unchanged, the call gets 8.
                    StringBuilder resultSb = new StringBuilder(length);
                    StringMarshaller.PadBuilder(length, ref resultSb);
                    IntPtr pSb = StringMarshaller.MarshalManagedToNative(resultSb);
                    CPDFAcroformChoiceOption_GetLabel(NativeHandle, pSb, resultSb.Capacity + 1);
                    CheckNativeError(false);

                    result = StringMarshaller.ReadStringAndRelease(pSb);
                }
                catch (Exception ex)
                {
                    ThrowNativeError(ex);
                }

                // Null is returned only if ThrowNativeError returns instead of throwing.
                return result;
            }
            set
            {
                if(OwningRadioGroup != null)
                    if(OwningRadioGroup.Document.Form.Fields[OwningRadioGroup.FullName] == null)
                        ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_INVALID_PDF,
                            Error.choice_option_invalid);

                try
                {
                    CPDFAcroformChoiceOption_SetLabel(NativeHandle, value);
                    CheckNativeError(false);
                }
                catch (Exception ex)
                {
                    ThrowNativeError(ex);
                }
            }
        }

        /// <summary>
		/// Returns or sets the export value associated with this option.
		/// </summary>
        public string ExportValue
        {
            get
            {
                if(OwningRadioGroup != null)
                    if(OwningRadioGroup.Document.Form.Fields[OwningRadioGroup.FullName] == null)
                        ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_INVALID_PDF,
                            Error.choice_option_invalid);
                
                string result = null;
                try
                {
                    // Same two-pass read as Label: a size query first, an empty string on 0, then
                    // a buffer sized from the reported length.
                    int length = CPDFAcroformChoiceOption_GetExportValue(NativeHandle, IntPtr.Zero, 0);
                    CheckNativeError(false);

                    if(length == 0) // no export value
                        return String.Empty;

                    StringBuilder resultSb = new StringBuilder(length);
                    StringMarshaller.PadBuilder(length, ref resultSb);
                    IntPtr pSb = StringMarshaller.MarshalManagedToNative(resultSb);
                    CPDFAcroformChoiceOption_GetExportValue(NativeHandle, pSb, resultSb.Capacity + 1);
                    CheckNativeError(false);

                    result = StringMarshaller.ReadStringAndRelease(pSb);
                }
                catch (Exception ex)
                {
                    ThrowNativeError(ex);
                }

                return result;
            }
            set
            {
                if(OwningRadioGroup != null)
                    if(OwningRadioGroup.Document.Form.Fields[OwningRadioGroup.FullName] == null)
                        ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_INVALID_PDF,
                            Error.choice_option_invalid);

                try
                {
                    CPDFAcroformChoiceOption_SetExportValue(NativeHandle, value);
                    CheckNativeError(false);
                }
                catch (Exception ex)
                {
                    ThrowNativeError(ex);
                }
            }
        }

        /// <summary>
		/// Returns whether this option is selected in its parent choice field.
		/// </summary>
        public bool Selected
        {
            get
            {
                if(OwningRadioGroup != null)
                    if(OwningRadioGroup.Document.Form.Fields[OwningRadioGroup.FullName] == null)
                        ImGearException.ThrowError(ImGearErrorCodes.IG_ERR_INVALID_PDF,
                            Error.choice_option_invalid);
                
                try
                {
                    bool result = CPDFAcroformChoiceOption_GetSelected(NativeHandle);
                    CheckNativeError(false);
                    return result;
                }
                catch (Exception ex)
                {
                    // If ThrowNativeError returns instead of throwing, the option is reported as
                    // not selected.
                    ThrowNativeError(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Label calls this twice: first with IntPtr.Zero and size 0 to learn the length, then with
        /// a buffer and its size.
        /// </summary>
        [DllImport("igpdfnu")]
        private static extern int CPDFAcroformChoiceOption_GetLabel(IntPtr p_this, IntPtr p_label, int size);

        [DllImport("igpdfnu")]
        private static extern int CPDFAcroformChoiceOption_GetExportValue(IntPtr p_this, IntPtr p_exportValue, int size);

        [DllImport("igpdfnu")]
        private static extern int CPDFAcroformChoiceOption_SetLabel(IntPtr p_this, 
            [MarshalAs(UnmanagedType.CustomMarshaler,
            MarshalCookie = "cleanup=none", MarshalType = "Core.StringMarshaler")]
            string p_label);

        [DllImport("igpdfnu")]
        private static extern int CPDFAcroformChoiceOption_SetExportValue(IntPtr p_this, 
            [MarshalAs(UnmanagedType.CustomMarshaler,
            MarshalCookie = "cleanup=none", MarshalType = "Core.StringMarshaler")]
            string p_exportValue);

        [DllImport("igpdfnu")]
        internal static extern bool CPDFAcroformChoiceOption_GetSelected(IntPtr p_this);

        /// <summary>
        /// Per-option marshaler the string getters use to allocate, pad, read and release their
        /// native buffers.
        /// </summary>
        internal global::Core.StringMarshaler StringMarshaller = new global::Core.StringMarshaler();

        /// <summary>
        /// Leaves OwningRadioGroup null, so the accessors skip the form-field lookup.
        /// </summary>
        internal ChoiceOption(IntPtr newObject)
        {
            NativeHandle = newObject;
        }
        
        internal ChoiceOption(IntPtr newObject, Field parentField)
        {
            NativeHandle = newObject;

            // Only RadioGroup parents are recorded. Options of list boxes, combo boxes and other
            // fields keep OwningRadioGroup null.
            if(parentField is RadioGroup)
                this.OwningRadioGroup = (RadioGroup)parentField;
        }

        internal override void ReleaseNative()
        {
            // This is method is for compatibility with NativeObject, which we do not need here
        }
    }
}
