using System;
using System.ComponentModel;
using System.Reflection;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    /// <summary>
    /// One row of the mark property grid: a property of a wrapper object, read and written through
    /// reflection. A failed write raises ValueError instead of throwing; a successful one raises
    /// PropertyChanged for "Value".
    /// </summary>
    internal class PropertyItem : INotifyPropertyChanged
    {
        private readonly object instance;
        private readonly PropertyInfo property;

        public PropertyItem(object instance, PropertyInfo property)
        {
            this.instance = instance;
            this.property = property;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<ExceptionEventArgs> ValueError;

        public string Name
        {
            get { return property.Name; }
        }

        public Type PropertyType
        {
            get { return property.PropertyType; }
        }

        /// <summary>
        /// The name given by CategoryAttribute, or null.
        /// </summary>
        public string Category
        {
            get
            {
                CategoryAttribute category = GetAttribute<CategoryAttribute>();
                return category != null ? category.Category : null;
            }
        }

        public bool CanWrite
        {
            get { return property.CanWrite && property.GetSetMethod() != null; }
        }

        /// <summary>
        /// The bounds given by MinMaxValueAttribute; without one, the whole double range.
        /// </summary>
        public double MinValue
        {
            get
            {
                MinMaxValueAttribute range = GetAttribute<MinMaxValueAttribute>();
                return range != null ? range.MinValue : double.MinValue;
            }
        }

        public double MaxValue
        {
            get
            {
                MinMaxValueAttribute range = GetAttribute<MinMaxValueAttribute>();
                return range != null ? range.MaxValue : double.MaxValue;
            }
        }

        public object Value
        {
            get { return property.GetValue(instance, null); }
            set
            {
                try
                {
                    property.SetValue(instance, value, null);
                }
                catch (Exception ex)
                {
                    // A setter's own exception comes wrapped by reflection.
                    if (ValueError != null)
                        ValueError(this, new ExceptionEventArgs(ex.InnerException ?? ex));
                    return;
                }
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Value"));
            }
        }

        public T GetAttribute<T>() where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(property, typeof(T), true);
        }
    }
}
