using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    /// <summary>
    /// The colour editor for a colour that may be absent: a "None" box above the colour channels
    /// sets the property to null; moving a channel writes a colour again.
    /// </summary>
    internal class NullableColorEditor : ColorEditor
    {
        private CheckBox none;

        public NullableColorEditor(PropertyGridLabel label, PropertyItem property)
            : base(label, property)
        {
            none = new CheckBox();
            none.Content = "None";
            none.IsChecked = property.Value == null;
            none.IsEnabled = property.CanWrite;
            none.Checked += new RoutedEventHandler(none_Checked);
            property.PropertyChanged += new PropertyChangedEventHandler(property_PropertyChanged);

            UIElement channels = (UIElement)Content;
            Content = null;
            StackPanel pnl = new StackPanel();
            pnl.Children.Add(none);
            pnl.Children.Add(channels);
            Content = pnl;
        }

        private void none_Checked(object sender, RoutedEventArgs e)
        {
            if (Property.Value != null)
                Property.Value = null;
        }

        private void property_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
                none.IsChecked = Property.Value == null;
        }
    }
}
