/*
 * Edits a Color property through a preview swatch and three rows, red, green and blue, each
 * pairing a text box with a 0 to 255 slider. The field currentValue holds the editor's working
 * color. Moving a slider rebuilds an opaque color from all three sliders, repaints the swatch and,
 * after construction, writes the color to Property.Value. Typing a valid number moves the matching
 * slider and so takes the same path. Outside changes to the property's Value reload the controls
 * through GetValue, and the rows start collapsed until the editor gets focus on a writable
 * property.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace ImageGear.ART.Windows.Controls.MarkPropertyGrid
{
    class ColorEditor : ValueEditorBase
    {
        /// <summary>
        /// Cast to Color wherever it is read, so the property's value must be a Color or the
        /// constructor throws InvalidCastException.
        /// </summary>
        object currentValue;
        StackPanel pnl;
        private StackPanel[] pnlColor;
        private TextBox[] boxColor;
        private Slider[] sldColor;
        /// <summary>
        /// False while the constructor runs, so the slider events fired by the first GetValue
        /// repaint the swatch without writing back to the property.
        /// </summary>
        private bool initialized;
        private Border sampleRectangle;

        public ColorEditor(PropertyGridLabel label, PropertyItem property)
            : base(label, property)
        {
            currentValue = property.Value;
            property.PropertyChanged += new PropertyChangedEventHandler(property_PropertyChanged);
            property.ValueError += new EventHandler<ExceptionEventArgs>(property_ValueError);
            Color originalColor = (Color)currentValue;

            // Create sliders and textboxes dynamically
            pnlColor = new StackPanel[3];
            boxColor = new TextBox[3];
            sldColor = new Slider[3];

            CreateColorPanel("Red", 0);
            CreateColorPanel("Green", 1);
            CreateColorPanel("Blue", 2);

            sampleRectangle = new Border();
            sampleRectangle.Height = 24;
            sampleRectangle.HorizontalAlignment = HorizontalAlignment.Stretch;
            sampleRectangle.BorderBrush = new SolidColorBrush(Colors.DarkGray);
            sampleRectangle.BorderThickness = new Thickness(1);
            sampleRectangle.CornerRadius = new CornerRadius(3);
            // Placeholder only; the GetValue call that follows replaces it with the current color.
            sampleRectangle.Background = new SolidColorBrush(Colors.Blue);
            sampleRectangle.Margin = new Thickness(2);
            GetValue();

            // Add new controls to stackpanel
            pnl = new StackPanel();
            pnl.Children.Add(sampleRectangle);
            for (int i = 0; i < 3; i++)
            {
                pnl.Children.Add(pnlColor[i]);
            }
            this.Content = pnl;
            initialized = true;
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            // A read-only property keeps the rows collapsed and shows just the swatch.
            if (Property.CanWrite)
            {
                ShowEditor(Visibility.Visible);
            }
        }

        /// <summary>
        /// The index is the channel position that SetValue and GetValue rely on: 0 is red, 1 is
        /// green and 2 is blue.
        /// </summary>
        private void CreateColorPanel(string name, int index)
        {
            // Create new controls
            StackPanel pnlControl = new StackPanel();
            pnlControl.Orientation = Orientation.Horizontal;
            pnlControl.Visibility = Visibility.Collapsed;
            pnlControl.HorizontalAlignment = HorizontalAlignment.Stretch;

            TextBlock tb = new TextBlock();
            tb.Text = name;
            tb.Width = 35;
            tb.VerticalAlignment = VerticalAlignment.Center;
            pnlControl.Children.Add(tb);

            TextBox box = new TextBox();
            box.TextChanged += new TextChangedEventHandler(box_TextChanged);
            box.LostFocus += new RoutedEventHandler(box_LostFocus);
            box.Width = 30;
            box.Margin = new Thickness(2);
            pnlControl.Children.Add(box);

            Slider slider = new Slider();
            slider.Minimum = 0;
            slider.Maximum = 255;
            slider.MinWidth = 80;
            slider.Margin = new Thickness(2);
            slider.VerticalAlignment = VerticalAlignment.Center;
            slider.HorizontalAlignment = HorizontalAlignment.Stretch;
            slider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sld_ValueChanged);
            slider.LostFocus += new RoutedEventHandler(sld_LostFocus);
            pnlControl.Children.Add(slider);

            pnlColor[index] = pnlControl;
            boxColor[index] = box;
            sldColor[index] = slider;
        }

        private void box_LostFocus(object sender, RoutedEventArgs e)
        {
            GetValue();
        }

        private void box_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox b = (TextBox)sender;
            int result;
            bool ok = Int32.TryParse(b.Text, out result);
            // Examples: "300" parses but is out of range, so nothing happens until focus leaves
            // and GetValue restores the box. "abc" fails to parse and is reset at once. An empty
            // box is left alone.
            if (ok && result >= 0 && result <= 255)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (b == boxColor[i])
                    {
                        // The equality checks here and in sld_ValueChanged stop the box and the
                        // slider from updating each other in a loop.
                        if (sldColor[i].Value != result)
                        {
                            sldColor[i].Value = result;
                        }
                    }
                }
            }
            if (!ok && b.Text.Length > 0)
            {
                GetValue();
            }
        }

        private void sld_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void sld_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Runs before the box update. The box then shows the slider value truncated, so 127.8
            // shows as 127, matching the byte cast in SetValue.
            SetValue();

            // Set textbox
            Slider slider = (Slider)sender;
            for (int i = 0; i < 3; i++)
            {
                if (slider == sldColor[i])
                {
                    string tmp = ((int)slider.Value).ToString();
                    if (boxColor[i].Text != tmp)
                    {
                        boxColor[i].Text = tmp;
                    }
                }
            }
        }

        private void SetValue()
        {
            Color value = (Color)currentValue;
            // Alpha is always set to 255, so any transparency in the incoming color is lost. The 0
            // to 255 slider range keeps each cast within a byte.
            value = Color.FromArgb(255, (byte)sldColor[0].Value, (byte)sldColor[1].Value, (byte)sldColor[2].Value);
            currentValue = value;
            sampleRectangle.Background = new SolidColorBrush(value);
            if (initialized)
            {
                Property.Value = currentValue;
            }
        }

        private void GetValue()
        {
            // The color is copied to a local first because each slider assignment below fires
            // sld_ValueChanged, which overwrites currentValue with the partly updated sliders.
            Color value = (Color)currentValue;
            sldColor[0].Value = value.R;
            sldColor[1].Value = value.G;
            sldColor[2].Value = value.B;
            for (int i = 0; i < 3; i++)
            {
                boxColor[i].Text = ((int)(sldColor[i].Value)).ToString();
            }
            sampleRectangle.Background = new SolidColorBrush(value);
        }

        protected override void ShowEditor(Visibility visibility)
        {
            for (int i = 0; i < 3; i++)
            {
                pnlColor[i].Visibility = visibility;
            }
        }

        void property_ValueError(object sender, ExceptionEventArgs e)
        {
            MessageBox.Show(e.EventException.Message);
        }

        private void property_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // If the property reports the value this editor just wrote, currentValue already
            // equals it and nothing reloads.
            if ((e.PropertyName == "Value") && ((Color)currentValue != (Color)Property.Value))
            {
                currentValue = Property.Value;
                GetValue();
            }
        }
    }
}
