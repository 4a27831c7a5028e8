/*
 * Edits a numeric property as one-decimal text in a text box, plus a slider bounded by the
 * property's MinValue and MaxValue that exists only when the property is writable and shows only
 * in edit mode. Typed text and slider moves each write the property when the number differs from
 * it. PropertyChanged copies outside changes into currentValue, the slider and the box.
 * CurrentValueToString formats currentValue for display, and the box is reformatted with it
 * whenever edit mode ends or the value changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    /// <summary>
    /// This editor provides a TextBox for a float value.
    /// Values are checked to min, max values
    /// </summary>
    class FloatSliderEditor : ValueEditorBase
    {
        private object currentValue;
        // main panel
        StackPanel pnl;

        // textbox used to display the value of the property
        protected TextBox txt;
        protected Slider sld;

        // hook up the Read-Only event to the PropertyChanged event
        public FloatSliderEditor(PropertyGridLabel label, PropertyItem property)
            : base(label, property)
        {
            currentValue = property.Value;

            property.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(
                     property_PropertyChanged);
            property.ValueError += new EventHandler<ExceptionEventArgs>(property_ValueError);

            // create textbox
            this.txt = new TextBox();
            txt.Height = 24;
            txt.MinWidth = 70;
            txt.MaxWidth = 70;
            txt.BorderThickness = new Thickness(0);
            txt.Margin = new Thickness(0);
            txt.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            // init textbox
            txt.Text = this.CurrentValueToString();
            // Wired after the first text is set, so loading it does not write to the property.
            txt.TextChanged += new TextChangedEventHandler(this.txt_TextChanged);
            // Read-only properties get a gray, disabled box and no slider.
            txt.Foreground = this.Property.CanWrite ? new SolidColorBrush(Colors.Black) : new SolidColorBrush(Colors.Gray);
            txt.Text = this.CurrentValueToString();
            if (!this.Property.CanWrite)
            {
                txt.IsEnabled = false;
            }


            // add controls to panel
            pnl = new StackPanel();
            pnl.Orientation = System.Windows.Controls.Orientation.Horizontal;
            pnl.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            int dum = pnl.Children.Add(txt);
            pnl.Background = new SolidColorBrush(Colors.Transparent);

            // sld stays null for read-only properties, which is why ShowEditor and
            // property_PropertyChanged check it.
            if (this.Property.CanWrite)
            {
                // create slider
                sld = new Slider();
                sld.Minimum = property.MinValue;
                sld.Maximum = property.MaxValue;
                sld.Visibility = Visibility.Collapsed;
                sld.Margin = new Thickness(0);
                sld.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                sld.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                sld.MinWidth = 70;
                sld.Orientation = System.Windows.Controls.Orientation.Horizontal;
                // init slider
                sld.ValueChanged += new RoutedPropertyChangedEventHandler<double>(this.sld_ValueChanged);
                // The handler is already wired, so when this assignment changes the slider it runs
                // sld_ValueChanged. Slider coerces Value into Minimum..Maximum, so a property
                // value of 20 with MaxValue 10 arrives as 10 and is written back to the property.
                sld.Value = (float)property.Value;

                int dum1 = pnl.Children.Add(sld);
            }

            Content = pnl;
        }

        /// <summary>
        /// With MinValue 0 and MaxValue 10, "4.5" is written, "12" parses but is ignored and stays
        /// in the box until edit mode ends, and "x" is replaced by the property's value; empty text
        /// is left so the box can be retyped.
        /// </summary>
        void txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            float val;
            bool parsed = float.TryParse(txt.Text, out val);

            // if value is valid change property
            if (parsed)
            {
                if (val >= this.Property.MinValue)
                {
                    if (val <= this.Property.MaxValue)
                    {
                        // if property value and value in box are same ignore it
                        if ((float)this.Property.Value != val)
                        {
                            this.Property.Value = val;
                        }
                    }
                }
            }
            // if value is not valid revert back to property value
            if (!parsed)
            {
                if (txt.Text.Length > 0)
                {
                    // Uses the value's own ToString rather than the one-decimal format, so the
                    // text may show more digits.
                    this.txt.Text = this.Property.Value.ToString();
                }
            }
        }

        private void sld_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The box shows one decimal, for example 3.14159 as "3.1", while the property is given
            // the unrounded slider value.
            this.txt.Text = ((float)e.NewValue).ToString("F1");
            if ((float)this.Property.Value != (float)e.NewValue)
            {
                this.Property.Value = (float)e.NewValue;
            }
        }

        /// <summary>
        /// Leaving edit mode discards any text that was never written, such as an out-of-range
        /// number, by reformatting currentValue.
        /// </summary>
        protected override void ShowEditor(Visibility visibility)
        {
            if (sld != null)
            {
                sld.Visibility = visibility;
            }
            // if leaving edit mode update the textbox
            if (visibility != Visibility.Visible)
            {
                this.txt.Text = this.CurrentValueToString();
            }
        }

        void property_ValueError(object sender, ExceptionEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(e.EventException.Message);
        }

        void property_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The slider is updated first, so the box ends with the one-decimal form of
            // currentValue.
            if (e.PropertyName == "Value")
            {
                this.currentValue = Property.Value;
                if (this.sld != null)
                {
                    this.sld.Value = (float)currentValue;
                }
                this.txt.Text = this.CurrentValueToString();
            }
        }

        /// <summary>
        /// Unboxes a float and widens it to double, and unboxes anything else as double; a float 7
        /// gives "7.0".
        /// </summary>
        private string CurrentValueToString()
        {
            double val = 0;
            if (this.currentValue.GetType() == typeof(float))
            {
                val = (float)currentValue;
            }
            else
            {
                val = (double)currentValue;
            }
            return val.ToString("F1");
        }
    }
}
