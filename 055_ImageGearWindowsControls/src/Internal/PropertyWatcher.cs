using System;
using System.Windows;
using System.Windows.Data;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Watches one property (a property path) of a source object through a one-way binding and
    /// raises ValueChanged whenever the bound value changes. Dispose drops the binding.
    /// </summary>
    internal class PropertyWatcher : DependencyObject, IDisposable
    {
        private static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(PropertyWatcher),
                new PropertyMetadata(null, OnValueChanged));

        public event EventHandler ValueChanged;

        public PropertyWatcher(object source, string path)
        {
            Binding binding = new Binding();
            binding.Source = source;
            binding.Path = new PropertyPath(path);
            binding.Mode = BindingMode.OneWay;
            BindingOperations.SetBinding(this, ValueProperty, binding);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyWatcher watcher = (PropertyWatcher)d;
            if (watcher.ValueChanged != null)
            {
                watcher.ValueChanged(watcher, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            ValueChanged = null;
            BindingOperations.ClearBinding(this, ValueProperty);
        }
    }
}
