using System;
using System.Linq;
using System.Security.Permissions;
using System.Diagnostics.CodeAnalysis;

using App.Pdf;
using ImageGear.Core;
using ImageGear.Formats.PDF;
using ImageGear.Formats.PDF.Forms.Internal;

namespace ImageGear.Formats.PDF.Forms
{
	/// <summary>
	/// Represents a drop-down list box.
	/// </summary>
    public sealed class ComboBox : ChoiceField
    {
        /// <summary>
		/// Returns or sets the value of the combo box.
		/// </summary>
        public string Value
        {
            get
            {
                // No value yet reads as String.Empty; setting replaces the whole array with one
                // element.
                if(Values.Count() <= 0)
                    return String.Empty;
                return Values[0];
            }
            set
            {
                Values = new string[] {value};
            }
        }

        /// <summary>
		/// Returns or sets the default value of the combo box.
		/// </summary>
        public string DefaultValue
        {
            get
            {
                // An empty default array reads as String.Empty rather than throwing.
                if(DefaultValues.Count() <= 0)
                    return String.Empty;
                return DefaultValues[0];
            }
            set
            {
                DefaultValues = new string[] {value};
            }
        }

        /// <summary>
		/// Indicates whether the user may type in a new value for the combo box.
		/// This corresponds to the bit 19 of the field flags.
		/// </summary>
		public bool Edit
        {
            get
            {
                // 262144 is 1 << 18, bit 19 counted from 1.
                return HasFlag(Attributes.Attribute262144);
            }
            set
            {
                SetFlag(Attributes.Attribute262144, value);
            }
        }

        /// <summary>
		/// Indicates whether combo box options should be sorted alphabetically by the option label.
		/// This corresponds to the bit 20 of the field flags.
		/// </summary>
		public bool Sort
        {
            get
            {
                return HasFlag(Attributes.Attribute524288);
            }
            set
            {
                SetFlag(Attributes.Attribute524288, value);
            }
        }

        /// <summary>
		/// Indicates whether the text entered in a combo box should be checked for spelling.
		/// This corresponds to the bit 23 of the field flags.
		/// </summary>
		public bool DoNotSpellCheck
        {
            get
            {
                // 4194304 is 1 << 22, bit 23 counted from 1; TextField.DoNotSpellCheck uses the
                // same mask.
                return HasFlag(Attributes.Attribute4194304);
            }
            set
            {
                SetFlag(Attributes.Attribute4194304, value);
            }
        }

        /// <summary>
		/// Indicates whether the new value for the combo box should be committed immediately after a new option is selected.
		/// This corresponds to the bit 27 of the field flags.
		/// </summary>
		public bool CommitOnSelectionChange
        {
            get
            {
                return HasFlag(Attributes.Attribute67108864);
            }
            set
            {
                SetFlag(Attributes.Attribute67108864, value);
            }
        }

        internal ComboBox(IntPtr pNativeObject, ImGearPDFDocument documentToAccessFrom) : 
            base(pNativeObject, documentToAccessFrom)
        {}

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
                // Label doubles as export value, as in ListBox.AddOption(string).
                IntPtr pOption = ChoiceField.CPDFAcroformTextChoiceField_AddChoiceOption(NativeHandle, optionLabel, optionLabel);
                CheckNativeError(false);

                // No parent is passed, so the cached option has no OwningRadioGroup and its
                // accessors skip the membership check.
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
                // Uses the shared ChoiceField native entry, so combo box and list box options
                // behave alike.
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
