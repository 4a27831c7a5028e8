using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    /// <summary>
    /// A value editor that picks the property's value from a list: derived editors fill the list
    /// in InitializeCombo; choosing an item writes the property.
    /// </summary>
    internal abstract class ComboBoxEditorBase : ValueEditorBase
    {
        protected ComboBox cbo;

        protected ComboBoxEditorBase(PropertyGridLabel label, PropertyItem property)
            : base(label, property)
        {
            cbo = new ComboBox();
            cbo.IsEnabled = property.CanWrite;
            InitializeCombo();
            cbo.SelectedItem = property.Value;
            cbo.SelectionChanged += new SelectionChangedEventHandler(cbo_SelectionChanged);
            property.PropertyChanged += new PropertyChangedEventHandler(property_PropertyChanged);
            Content = cbo;
        }

        public abstract void InitializeCombo();

        protected void LoadItems(object[] items)
        {
            foreach (object item in items)
                cbo.Items.Add(item);
        }

        protected override void ShowEditor(Visibility visibility)
        {
        }

        private void cbo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbo.SelectedItem != null && !cbo.SelectedItem.Equals(Property.Value))
                Property.Value = cbo.SelectedItem;
        }

        private void property_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
                cbo.SelectedItem = Property.Value;
        }
    }
}
