using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;

using App.Pdf;
using ImageGear.Core;
using ImageGear.Formats.PDF.Forms.Internal;

namespace ImageGear.Formats.PDF.Forms
{
    /// <summary>
	/// Represents a scrollable list box.
	/// </summary>
    public sealed class ListBox : ChoiceField
    {
        /// <summary>
		/// Returns or sets the top index of a ListBox.
		/// </summary>
        public int TopIndex
        {
            get
            {
                int index = -1;
                try
                {
                    // The initial -1 is returned only if the native call fails and
                    // ThrowNativeError does not throw.
                    index = CPDFListBoxAcroformField_GetTopIndex(NativeHandle);
                    CheckNativeError(false);
                }
                catch (Exception ex)
                {
                    ThrowNativeError(ex);
                }

                return index;
            }
            set
            {
                try
                {
                    CPDFListBoxAcroformField_SetTopIndex(NativeHandle, value);
                    CheckNativeError(false);
                }
                catch (Exception ex)
                {
                    ThrowNativeError(ex);
                }
            }
        }

        /// <summary>
		/// Indicates whether list box options should be sorted alphabetically by the option label.
		/// This corresponds to the bit 20 of the field flags.
		/// </summary>
		public bool Sort
        {
            get
            {
                // 524288 is 1 << 19, bit 20 counted from 1; ComboBox.Sort uses the same mask.
                return HasFlag(Attributes.Attribute524288);
            }
            set
            {
                SetFlag(Attributes.Attribute524288, value);
            }
        }

        /// <summary>
		/// Indicates whether more than one option of the list box can be selected at one time.
		/// This corresponds to the bit 22 of the field flags.
		/// </summary>
		public bool MultiSelect
        {
            get
            {
                // 2097152 is 1 << 21, bit 22 counted from 1.
                return HasFlag(Attributes.Attribute2097152);
            }
            set
            {
                SetFlag(Attributes.Attribute2097152, value);
            }
        }

        /// <summary>
		/// Indicates whether the new value for the list box should be committed immediately after a new option is selected.
		/// This corresponds to the bit 27 of the field flags.
		/// </summary>
		public bool CommitOnSelectionChange
        {
            get
            {
                // 67108864 is 1 << 26, bit 27 counted from 1; ComboBox shares this mask for the
                // same meaning.
                return HasFlag(Attributes.Attribute67108864);
            }
            set
            {
                SetFlag(Attributes.Attribute67108864, value);
            }
        }

        [DllImport("igpdfnu")]
        private static extern int CPDFListBoxAcroformField_GetTopIndex(IntPtr p_this);

        [DllImport("igpdfnu")]
        private static extern void CPDFListBoxAcroformField_SetTopIndex(IntPtr p_this, int val);

        internal ListBox(IntPtr pNativeObject, ImGearPDFDocument documentToAccessFrom) :
            base(pNativeObject, documentToAccessFrom)
        {
        }
        /// <summary>
		/// Creates a new ChoiceOption object, which can then be added into the list box or combo box using the appropriate methods.
		/// </summary>
		/// <param name="optionLabel">Must not be null string, contains the text that is displayed in the
		/// ListBox control associated with this option.
		/// </param>
		/// <returns>A ChoiceOption object.</returns>
		/// <remarks>
		/// This method is the equivalent of <see cref="AddOption(String, String)"/>, using optionLabel for the exportLabel.
		/// </remarks>
        public ChoiceOption AddOption(string optionLabel)
        {
            ChoiceOption option = null;
            try
            {
                // The label is passed twice, so the export value equals the label text.
                IntPtr pOption = ChoiceField.CPDFAcroformTextChoiceField_AddChoiceOption(NativeHandle, optionLabel, optionLabel);
                CheckNativeError(false);

                // Unlike RadioGroup.AddOption, no parent field is passed, so OwningRadioGroup
                // stays null and the option skips the form-membership check.
                option = OptionStore.CacheItem(pOption);
            }
            catch (Exception ex)
            {
                ThrowNativeError(ex);
            }

            return option;
        }

        /// <summary>
		/// Creates a new ChoiceOption object, which can then be added into the list box or combo box using the appropriate methods.
		/// </summary>
		/// <param name="optionLabel">Must not be null string, contains the text that is displayed in the ListBox
		/// control associated with this option.
		/// </param>
		/// <param name="exportValue">Must not be null string, contains the text to be exported for the option.</param>
		/// <returns>A ChoiceOption object.</returns>
		/// <remarks>
		/// The label and the export value are set to the specified respective parameters.
		/// If there is no export value in the field already, this method sets the export value
		/// of the field to the specified parameter, so that the user does not have to explicitly
		/// call SetExportValue() to emulate the behavior described in the spec.
		/// </remarks>
        public ChoiceOption AddOption(string optionLabel, string exportValue)
        {
            ChoiceOption option = null;
            try
            {
                // The native method is shared with ComboBox through ChoiceField; list box and
                // combo box add options the same way.
                IntPtr pOption = ChoiceField.CPDFAcroformTextChoiceField_AddChoiceOption(NativeHandle, optionLabel, exportValue);
                CheckNativeError(false);

                option = OptionStore.CacheItem(pOption);
            }
            catch (Exception ex)
            {
                ThrowNativeError(ex);
            }

            return option;
        }
    }
}
