/*
 * Shows a file path property in a read-only text box with a "..." button that opens a file dialog
 * and writes the chosen path to the property. The text box follows the property through
 * PropertyChanged. The button is hidden when ShowEditor collapses the editor or when the property
 * reports that it cannot be written.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{

    class FileNameEditor : ValueEditorBase
    {
        // main panel
        StackPanel pnl;

        // textbox used to display the value of the property
        protected TextBox txt;

        // button displayed when editing
        protected Button btn;

        // hook up the Read-Only event to the PropertyChanged event
        public FileNameEditor(PropertyGridLabel label, PropertyItem property)
            : base(label, property)
        {
            // Subscribing keeps the box in step with changes made elsewhere and shows value errors
            // as message boxes.
            property.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(
                     property_PropertyChanged);
            property.ValueError += new EventHandler<ExceptionEventArgs>(property_ValueError);

            // text box
            txt = new TextBox();
            txt.Margin = new Thickness(0);
            txt.MaxWidth = 150;
            txt.MinWidth = 100;
            txt.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            txt.TextChanged += new TextChangedEventHandler(this.txt_TextChanged);
            // TextChanged is already wired, so this first assignment runs txt_TextChanged; because
            // the text equals the property value, nothing is written.
            txt.Text = (string)property.Value;
            // Read-only, so the text changes only through code and a path can be chosen only with
            // the button.
            txt.IsReadOnly = true;

            this.pnl = new StackPanel();
            this.pnl.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.pnl.Orientation = System.Windows.Controls.Orientation.Horizontal;
            this.pnl.Children.Add(this.txt);

            // button editor
            this.btn = new Button();
            this.btn.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            TextBlock btnElim = new TextBlock();
            btnElim.Text = "...";
            this.btn.Content = btnElim;
            this.btn.Width = 30;
            int dum = this.pnl.Children.Add(this.btn);
            this.btn.Click += new RoutedEventHandler(btn_Click);

            Content = this.pnl;
        }

        /// <summary>
        /// After any write the box is reset to whatever the property then holds, so it shows the
        /// property's value even if that differs from the text just set.
        /// </summary>
        void txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            if ((string)this.Property.Value != this.txt.Text)
            {
                this.Property.Value = this.txt.Text;
            }
            txt.Text = (string)this.Property.Value;
        }

        /// <summary>
        /// The .igz filter is selected first; a cancelled or closed dialog returns false or null
        /// and leaves the property unchanged.
        /// </summary>
        void btn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "IGZ file (*.igz)|*.igz|All files (*.*)|*.*";
            dlg.FilterIndex = 1;
            bool? result = dlg.ShowDialog();
            if (result.HasValue)
            {
                if (result.Value)
                {
                    this.Property.Value = dlg.FileName;
                }
            }
        }

        /// <summary>
        /// Collapsed hides the button; Visible and Hidden both show it and move focus to it.
        /// </summary>
        protected override void ShowEditor(Visibility visibility)
        {
            if (visibility == Visibility.Collapsed)
            {
                this.ShowTextBox();
            }
            else
            {
                this.ShowButton();
            }
        }

        private void ShowButton()
        {
            this.btn.Visibility = Visibility.Visible;
            this.btn.Focus();
        }
        private void ShowTextBox()
        {
            this.btn.Visibility = Visibility.Collapsed;
        }

        private void property_ValueError(object sender, ExceptionEventArgs e)
        {
            MessageBox.Show(e.EventException.Message);
        }

        private void property_PropertyChanged(object sender,
         PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                this.txt.Text = (string)this.Property.Value;
            }

            // A property turning read-only hides the button at once.
            if (e.PropertyName == "CanWrite")
            {
                if (!this.Property.CanWrite)
                {
                    ShowEditor(Visibility.Collapsed);
                }
            }
        }
    }
}
