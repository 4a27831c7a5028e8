/*
 * Edits a color property through three rows for red, green and blue, each with a text box and a
 * 0–255 slider, above a swatch showing the current color. The sliders drive the value: a slider
 * change runs SetValue, which rebuilds an opaque color from all three sliders, repaints the swatch
 * and writes the property. A valid number typed in a box only moves its slider. GetValue works the
 * other way, pushing currentValue into the sliders, boxes and swatch, and changes made to the
 * property elsewhere arrive through PropertyChanged and reload the controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    class ColorEditor : ValueEditorBase
    {
        /// <summary>
        /// Boxed color last read from or written to the property; GetValue reads it and SetValue
        /// replaces it.
        /// </summary>
        private object currentValue;
        // main panel
        StackPanel pnl;

        // panels for various colors
        StackPanel[] pnlColor;

        // textboxes for individual colors
        TextBox[] boxColor;

        // sliders for individual colors
        Slider[] sldColor;

        // toggle to stop initial slidebar changed event firing too early
        bool initialized;

        // rectangle which displays current color
        Border sampleRectangle;

        /// <summary>
        /// Subscribes to the property so that outside value changes and value errors reach this
        /// editor.
        /// </summary>
        public ColorEditor(PropertyGridLabel label, PropertyItem property)
            : base(label, property)
        {
            currentValue = property.Value;

            property.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(property_PropertyChanged);
            property.ValueError += new EventHandler<ExceptionEventArgs>(property_ValueError);
            System.Windows.Media.Color? c = (System.Windows.Media.Color?)currentValue;

            pnlColor = new StackPanel[3];
            boxColor = new TextBox[3];
            sldColor = new Slider[3];

            // build up ui
            CreateColorPanel("R:", 0);
            CreateColorPanel("G:", 1);
            CreateColorPanel("B:", 2);

            // create sample color rectangle
            sampleRectangle = new Border();
            sampleRectangle.Height = 16;
            sampleRectangle.HorizontalAlignment = HorizontalAlignment.Stretch;
            sampleRectangle.BorderBrush = new SolidColorBrush(Colors.DarkGray);
            sampleRectangle.BorderThickness = new Thickness(1);
            sampleRectangle.CornerRadius = new CornerRadius(3);
            sampleRectangle.Background = new SolidColorBrush(Colors.Blue);
            sampleRectangle.Margin = new Thickness(2);

            // Must come after the swatch is created, because GetValue and the SetValue runs its
            // slider writes trigger both repaint it; this also replaces the placeholder blue.
            GetValue();

            // add panels to main panel
            this.pnl = new StackPanel();
            int dum = this.pnl.Children.Add(this.sampleRectangle);
            for (int i = 0; i < 3; i++)
            {
                this.pnl.Children.Add(this.pnlColor[i]);
            }

            this.Content = this.pnl;

            // Set only now: until this point SetValue updates the swatch and currentValue without
            // touching Property.Value.
            this.initialized = true;
        }

        /// <summary>
        /// The color rows open only for writable properties; a read-only one keeps just the swatch.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            if (this.Property.CanWrite)
            {
                this.ShowEditor(Visibility.Visible);
            }
        }

        /// <summary>
        /// Creates the row at index (0 red, 1 green, 2 blue) and stores its panel, box and slider
        /// at that same index, which the event handlers rely on to pair a box with its slider.
        /// </summary>
        private void CreateColorPanel(string name, int index)
        {
            // color label
            TextBlock lbl = new TextBlock();
            lbl.Text = name;
            lbl.Width = 35;
            lbl.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            // add controls to panel
            StackPanel p = new StackPanel();
            p.Orientation = Orientation.Horizontal;
            // Rows start hidden until ShowEditor reveals them.
            p.Visibility = Visibility.Collapsed;
            p.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            int dum = p.Children.Add(lbl);

            // edit textbox
            TextBox txt = new TextBox();
            txt.TextChanged += new TextChangedEventHandler(this.box_TextChanged);
            txt.LostFocus += new RoutedEventHandler(box_LostFocus);
            txt.Width = 30;
            txt.Margin = new Thickness(2);
            int idx = p.Children.Add(txt);

            // full sized slide bar
            Slider sld = new Slider();
            sld.Minimum = 0;
            sld.Maximum = 255;
            sld.MinWidth = 80;
            sld.Margin = new Thickness(2);
            sld.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            sld.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            sld.ValueChanged += new RoutedPropertyChangedEventHandler<double>(this.sld_ValueChanged);
            sld.LostFocus += new RoutedEventHandler(sld_LostFocus);
            int dum1 = p.Children.Add(sld);

            this.pnlColor[index] = p;
            this.boxColor[index] = txt;
            this.sldColor[index] = sld;
        }

        /// <summary>
        /// Reloads all controls from currentValue, so a box left empty or out of range shows its
        /// slider's number again.
        /// </summary>
        void box_LostFocus(object sender, RoutedEventArgs e)
        {
            this.GetValue();
        }

        private void box_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txt = (TextBox)sender;
            int val;
            bool parsed = int.TryParse(txt.Text, out val);

            // ensure value is in valid range
            if (parsed)
            {
                // Out-of-range numbers such as 300 or -5 parse but are ignored, leaving the slider
                // and color unchanged until the box loses focus.
                if ((val >= 0) && (val <= 255))
                {
                    // ensure event not fired from slider
                    for (int i = 0; i < 3; i++)
                    {
                        if (txt == this.boxColor[i])
                        {
                            // The equality check stops a loop with sld_ValueChanged, which writes
                            // the box text back.
                            if (this.sldColor[i].Value != val)
                            {
                                this.sldColor[i].Value = val;
                            }
                        }
                    }
                }
            }
            if (!parsed)
            {
                // Empty text is tolerated so a box can be cleared and retyped; other unparseable
                // text such as "ab" restores every box from currentValue.
                if (txt.Text.Length > 0)
                {
                    this.GetValue();
                }
            }
        }

        void sld_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void sld_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Runs before the box is synced, so the color is already rebuilt when the box text
            // changes.
            this.SetValue();
            // ensure event not fired from textbox 
            Slider sld = (Slider)sender;
            for (int i = 0; i < 3; i++)
            {
                if (sld == this.sldColor[i])
                {
                    // The slider holds a double; truncation shows 127.8 as 127, matching the byte
                    // cast in SetValue.
                    string val = ((int)sld.Value).ToString();
                    if (this.boxColor[i].Text != val)
                    {
                        this.boxColor[i].Text = val;
                    }
                }
            }
        }

        private void SetValue()
        {
            System.Windows.Media.Color? c = (System.Windows.Media.Color?)currentValue;
            // Alpha is always 255, so any transparency in the property's color is dropped on the
            // first slider change; sliders at 255, 128 and 0 give #FFFF8000.
            c = System.Windows.Media.Color.FromArgb(255, (byte)this.sldColor[0].Value, (byte)this.sldColor[1].Value, (byte)this.sldColor[2].Value);
            this.currentValue = c;
            this.sampleRectangle.Background = new SolidColorBrush(c.Value);
            if (this.initialized)
            {
                this.Property.Value = currentValue;
            }
        }

        /// <summary>
        /// Requires currentValue to hold a Color, since it is unboxed to a non-nullable Color.
        /// Sliders are written one at a time, and each one whose value changes runs SetValue while
        /// the later sliders still hold their earlier values.
        /// </summary>
        private void GetValue()
        {
            System.Windows.Media.Color c = (System.Windows.Media.Color)currentValue;
            this.sldColor[0].Value = (int)c.R;
            this.sldColor[1].Value = (int)c.G;
            this.sldColor[2].Value = (int)c.B;
            for (int i = 0; i < 3; i++)
            {
                this.boxColor[i].Text = ((int)this.sldColor[i].Value).ToString();
            }
            this.sampleRectangle.Background = new SolidColorBrush(c);
        }

        // shows or hides the color panels
        protected override void ShowEditor(Visibility visibility)
        {
            // Only the three rows are toggled; the swatch stays visible in every mode.
            for (int i = 0; i < 3; i++)
            {
                this.pnlColor[i].Visibility = visibility;
            }
        }

        /// <summary>
        /// Surfaces an error the property reports while setting a value as a message box showing
        /// the exception message.
        /// </summary>
        void property_ValueError(object sender, ExceptionEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(e.EventException.Message);
        }

        void property_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                System.Windows.Media.Color? cCurrent = (System.Windows.Media.Color?)currentValue;
                System.Windows.Media.Color? cProperty = (System.Windows.Media.Color?)this.Property.Value;
                // When SetValue caused the change, currentValue already equals the new value, so
                // nothing reloads; only a differing color from elsewhere replaces currentValue and
                // refreshes the sliders, boxes and swatch.
                if (cCurrent != cProperty)
                {
                    currentValue = Property.Value;
                    GetValue();
                }
            }
        }
    }
}
