namespace ImageGear.Formats.PDF.Forms
{
    /// <summary>
    /// Specifies each field type in an interactive form (AcroForm).
    /// </summary>
    public enum FieldType
    {
        /// <summary>
        /// Specifies a push-button field.
        /// </summary>
        PushButtonField = 1,
        /// <summary>
        /// Specifies a radio-button field.
        /// </summary>
        RadioButtonField,
        /// <summary>
        /// Specifies a check-box field.
        /// </summary>
        CheckboxField,
        /// <summary>
        /// Specifies a text field.
        /// </summary>
        TextField,
        /// <summary>
        /// Specifies a combo box field.
        /// </summary>
        ComboBoxField,
        /// <summary>
        /// Specifies a list box field.
        /// </summary>
        ListBoxField,
        /// <summary>
        /// Specifies a signature field.
        /// </summary>
        SignatureField,
        Text = TextField,
        ComboBox = ComboBoxField,
        ListBox = ListBoxField,
        /// <summary>
        /// Specifies a choice field that is neither shown as a combo box nor as a list box (its own value: callers
        /// switch on it beside ComboBox and ListBox).
        /// </summary>
        Choice = 8
    };

    /// <summary>
    /// Defines how the text of the field should be displayed.
    /// </summary>
    public enum TextJustification
    {
        /// <summary>
        /// The values 0, 1 and 2 are fixed explicitly; keep them as they are when adding members.
        /// </summary>
        LEFT_JUSTIFIED = 0,
        CENTERED = 1,
        RIGHT_JUSTIFIED = 2
    };
}
