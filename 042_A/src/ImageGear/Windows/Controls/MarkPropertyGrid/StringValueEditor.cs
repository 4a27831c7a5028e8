using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    /// <summary>
    /// Edits a property as text. A string property takes the text as typed; any other type is
    /// shown through ToString and stays read-only.
    /// </summary>
    internal class StringValueEditor : ValueEditorBase
    {
        protected TextBox txt;

        public StringValueEditor(PropertyGridLabel label, PropertyItem property)
            : base(label, property)
        {
            txt = new TextBox();
            txt.Text = ValueText();
            txt.IsReadOnly = !property.CanWrite || property.PropertyType != typeof(string);
            txt.TextChanged += new TextChangedEventHandler(txt_TextChanged);
            property.PropertyChanged += new PropertyChangedEventHandler(property_PropertyChanged);
            property.ValueError += new System.EventHandler<ExceptionEventArgs>(property_ValueError);
            Content = txt;
        }

        protected override void ShowEditor(Visibility visibility)
        {
        }

        private string ValueText()
        {
            object value = Property.Value;
            return value != null ? value.ToString() : string.Empty;
        }

        private void txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!txt.IsReadOnly && (string)Property.Value != txt.Text)
                Property.Value = txt.Text;
        }

        private void property_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value" && txt.Text != ValueText())
                txt.Text = ValueText();
        }

        private void property_ValueError(object sender, ExceptionEventArgs e)
        {
            MessageBox.Show(e.EventException.Message);
        }
    }
}
