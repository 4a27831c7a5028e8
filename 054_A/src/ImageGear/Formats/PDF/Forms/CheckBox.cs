using System;
using System.Runtime.InteropServices;
using System.Linq;
using Core;

namespace ImageGear.Formats.PDF.Forms
{
    /// <summary>
    /// Object predecessor of CheckBox (widget type is ACROFORM_FIELD_BUTTON or ACROFORM_FIELD_CHOICE, button push flag is not set in last case).
    /// </summary>
    public sealed class CheckBox : ChoiceField
    {
        #region P/Invokes
        /// <summary>
        /// isDefault chooses between the current state and the default state used on reset.
        /// </summary>
        [DllImport("igpdfnu")]
        static extern void CPDFCheckBoxAcroformField_SetChecked(IntPtr cbHandle, Boolean isDefault, Boolean value);

        [DllImport("igpdfnu")]
        static extern IntPtr CPDFAcroformButtonChoiceField_AddChoiceOption(IntPtr choiceField, IntPtr widget,
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(StringMarshaler), MarshalCookie = "cleanup=none")] string csExportValue);

        #endregion

        #region Properties

        /// <summary>
        /// Checks or unchecks this checkbox field.
        /// </summary>
        /// <value>Set true to check checkbox, false to uncheck.</value>
        /// <remarks>
        /// This property checks/unchecks all <see cref="ChoiceField.Options">options</see> associated with this checkbox.
        /// </remarks>
        public Boolean Checked
        {
            get
            {
                // Checked means the first value exists and is not the Off value. An empty value
                // list reads as unchecked.
                return (Values != null && Values.Length > 0 && Values [0] != ResourceStrings.Off);
            }
            set
            {
                CPDFCheckBoxAcroformField_SetChecked(this.NativeHandle, false, value);
                CheckNativeError(false);
            }
        }

        /// <summary>
        /// Checks or unchecks this checkbox field default setting for reset actions.
        /// </summary>
        /// <value>Set true to check checkbox, false to uncheck.</value>
        /// <remarks>
        /// This property checks/unchecks all <see cref="ChoiceField.Options">options</see> associated with this checkbox.
        /// </remarks>
        public Boolean CheckedByDefault
        {
            get
            {
                return (DefaultValues != null && DefaultValues.Length > 0 && DefaultValues [0] != ResourceStrings.Off);
            }
            set
            {
                CPDFCheckBoxAcroformField_SetChecked(this.NativeHandle, true, value);
                CheckNativeError(false);
            }
        }

        /// <summary>
        /// Export value.
        /// </summary>
        /// <remarks>
        /// This property handles the first choice option only.
        /// </remarks>
        public String Value
        {
            get
            {
                // Values is read from native code on every access; this getter reads it twice.
                if (Values.Count() == 0)
                    return String.Empty;
                return Values [0];
            }
            set
            {
                // Replaces all values with the single given value. Validation happens in
                // SetValues.
                Values = new String[1] { value };
            }
        }

        /// <summary>
        /// Default value.
        /// </summary>
        /// <remarks>
        /// This property handles the first choice option only.
        /// </remarks>
        public String DefaultValue
        {
            get
            {
                if (DefaultValues.Count() == 0)
                    return String.Empty;
                return DefaultValues [0];
            }
            set
            {
                DefaultValues = new String[1] { value };
            }
        }

        /// <summary>
        /// Export value (the subset of possible values that indicates choice of this choice option).
        /// </summary>
        /// <remarks>
        /// This property handles the first choice option only.
        /// The value is returned only if this choice option is added to parent choice field, and its child widget is attached to the parent field.
        /// </remarks>
        public String ExportValue
        {
            // Reads and writes the first option only. It throws if the check box has no options.
            get { return Options [0].ExportValue; }
            set { Options [0].ExportValue = value; }
        }
        #endregion

        #region Methods on choice options
        /// <summary>
        /// Adds a new choice option to the checkbox with an associated widget and an export value string.
        /// </summary>
        /// <param name="widget">Widget responsible for visualizing the choice option.</param>
        /// <param name="exportValue">New exported value. It contents depends on the document but it could be single character.</param>
        /// <returns>The added choice option.</returns>
        public ChoiceOption AddOption(CheckBoxWidgetAnnotation widget, string exportValue)
        {
            ChoiceOption result = null;
            try
            {
                // Adds the option natively together with its widget. CacheItem then wraps the
                // returned handle in OptionStore.
                IntPtr pChoice = CPDFAcroformButtonChoiceField_AddChoiceOption(this.NativeHandle, widget.NativeHandle, exportValue);
                CheckNativeError(false);
                result = this.OptionStore.CacheItem(pChoice);
            }
            catch (Exception exception)
            {
                ThrowNativeError(exception);
            }
            return result;
        }

        /// <summary>
        /// Adds a new choice option to the checkbox with a widget, that will be created on specified page on locations passed by rect, and an export value string.
        /// </summary>
        /// <param name="page">Target page on which new items shall be visualized.</param>
        /// <param name="rect">Location of widget on the page.</param>
        /// <param name="exportValue">Export value string. It can contain any text character or ASCII code (each unicode character is converted to its low byte)</param>
        /// <returns>The added choice option.</returns>
        public ChoiceOption AddOption(ImGearPDFPage page, ImGearPDFFixedRect rect, string exportValue)
        {
            // A new widget is created on the page for the option. That widget is not added to
            // Widgets here.
            return AddOption(new CheckBoxWidgetAnnotation(page, rect), exportValue);
        }
        #endregion
        internal CheckBox(IntPtr nativeHandle, ImGearPDFDocument document)
            : base(nativeHandle, document)
        {
        }

    }
}
