using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    /// <summary>
    /// Edits a whole-number property with a text box and, for writable properties, a slider over
    /// the property's MinValue..MaxValue shown while editing. Text outside the range is ignored.
    /// </summary>
    internal class NumericSliderEditor : ValueEditorBase
    {
        protected TextBox txt;
        protected Slider sld;

        public NumericSliderEditor(PropertyGridLabel label, PropertyItem property)
            : base(label, property)
        {
            property.PropertyChanged += new PropertyChangedEventHandler(property_PropertyChanged);
            property.ValueError += new EventHandler<ExceptionEventArgs>(property_ValueError);

            txt = new TextBox();
            txt.MinWidth = 70;
            txt.Text = property.Value.ToString();
            txt.IsEnabled = property.CanWrite;
            txt.TextChanged += new TextChangedEventHandler(txt_TextChanged);

            StackPanel pnl = new StackPanel();
            pnl.Orientation = Orientation.Horizontal;
            pnl.Children.Add(txt);
            if (property.CanWrite)
            {
                sld = new Slider();
                sld.Minimum = property.MinValue;
                sld.Maximum = property.MaxValue;
                sld.IsSnapToTickEnabled = true;
                sld.TickFrequency = 1;
                sld.MinWidth = 70;
                sld.Visibility = Visibility.Collapsed;
                sld.Value = (int)property.Value;
                sld.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sld_ValueChanged);
                pnl.Children.Add(sld);
            }
            Content = pnl;
        }

        protected override void ShowEditor(Visibility visibility)
        {
            if (sld != null)
                sld.Visibility = visibility;
        }

        private void txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            int val;
            if (int.TryParse(txt.Text, out val) && val >= Property.MinValue && val <= Property.MaxValue
                && (int)Property.Value != val)
            {
                Property.Value = val;
            }
        }

        private void sld_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int val = (int)e.NewValue;
            if ((int)Property.Value != val)
                Property.Value = val;
        }

        private void property_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                string text = Property.Value.ToString();
                if (txt.Text != text)
                    txt.Text = text;
                if (sld != null)
                    sld.Value = (int)Property.Value;
            }
        }

        private void property_ValueError(object sender, ExceptionEventArgs e)
        {
            MessageBox.Show(e.EventException.Message);
        }
    }
}
