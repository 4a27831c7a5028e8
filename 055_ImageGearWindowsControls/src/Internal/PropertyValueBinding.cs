using System;
using System.Windows;
using System.Windows.Data;

namespace ImageGear.Windows.Controls.Internal
{
    /// <summary>
    /// Represents a binding wrapper.
    /// </summary>
    internal sealed class PropertyValueBinding : DependencyObject
    {
        /// <summary>
        /// Held weakly so this binding does not keep the source object alive; Target returns null
        /// once it has been collected.
        /// </summary>
        private WeakReference target;
        /// <summary>
        /// Handlers are stored on this instance and are not removed by Unbind; callers must detach
        /// them with ValueChanged -= themselves.
        /// </summary>
        private EventHandler valueChanged;

        /// <summary>Constructor accepting property name.</summary>
        public PropertyValueBinding(DependencyObject obj, String propertyName)
            : this(obj, new PropertyPath(propertyName))
        { }

        /// <summary>Constructor accepting dependency property.</summary>
        public PropertyValueBinding(DependencyObject obj, DependencyProperty dp)
            : this(obj, new PropertyPath(dp))
        { }

        /// <summary>Constructor accepting property path.</summary>
        public PropertyValueBinding(DependencyObject obj, PropertyPath propertyPath)
        {
            // Check the arguments for validity.
            if (obj == null)
                throw new ArgumentNullException(EncodedStrings.Get(5465));

            if (propertyPath == null)
                throw new ArgumentNullException(EncodedStrings.Get(5494));

            // Assign the private variables.
            target = new WeakReference(obj);

            // Bind to the property specified in the parameters.
            Binding binding = new Binding();
            // The path is resolved against obj, so a path that walks through sub-properties is
            // re-evaluated when an intermediate object is replaced.
            binding.Path = propertyPath;
            // One-way means changes flow only from the source into Value; setting Value here does
            // not write back to the source property.
            binding.Mode = BindingMode.OneWay;
            binding.Source = obj;
            // Setting the binding evaluates it at once, so OnPropertyChanged can fire from inside
            // the constructor if the source already holds a non-null value.
            BindingOperations.SetBinding(this, ValueProperty, binding);
        }

        // This dependency property is used to maintain the Binding to the target object.
        // This is required in circumstances when the parameter property changes source
        // in response to an event within the target object.
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(EncodedStrings.Get(3738), typeof(Object), typeof(PropertyValueBinding),
            new PropertyMetadata(null, new PropertyChangedCallback(OnPropertyChanged)));

        /// <summary>Retrieves the owning object for this Binding, if any.</summary>
        public DependencyObject Target
        {
            get
            {
                // Any exception while reading the weak reference is swallowed and reported as
                // null, the same as a collected target.
                try
                {
                    // Target can be collected between the IsAlive check and the read, so callers
                    // must still handle null here.
                    return target.IsAlive ?
                        target.Target as DependencyObject :
                        null;
                }
                catch { }

                return null;
            }
        }

        /// <summary>Called when any binding property changes.</summary>
        private static void OnPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            PropertyValueBinding binding = (PropertyValueBinding)d;

            // The sender is the source object rather than this binding, and it may be null if the
            // source has been collected.
            if (null != binding.valueChanged)
                binding.valueChanged(binding.Target, EventArgs.Empty);
        }

        #region Public properties

        /// <summary>Retrieves/sets the value of the parameter property.</summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.Description("Returns/sets the value of the property")]
        public Object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        #endregion Public properties

        #region Public events

        /// <summary>Raised whenever the parameter property changes.</summary>
        public event EventHandler ValueChanged
        {
            add { valueChanged += value; }
            remove { valueChanged -= value; }
        }

        #endregion Public events

        #region Public methods

        /// <summary>Disassociates the binding from the target source and event handlers.</summary>
        public void Unbind()
        {
            // Clearing the binding leaves Value at its default of null, which is itself a change
            // and raises ValueChanged once more.
            BindingOperations.ClearBinding(this, ValueProperty);
        }

        #endregion Public methods
    }
}
