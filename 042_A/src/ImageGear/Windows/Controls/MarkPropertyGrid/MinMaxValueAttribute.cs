using System;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    class MinMaxValueAttribute : Attribute
    {
        /// <summary>
        /// Both bounds are stored unchanged and become read-only after construction through the
        /// private setters.
        /// </summary>
        public MinMaxValueAttribute(double minValue, double maxValue)
        {
            this.MinValue = minValue;
            this.MaxValue = maxValue;
        }

        /// <summary>
        /// Minimum value the property can be assigned when using the slider.
        /// </summary>
        public double MinValue { get; private set; }

        /// <summary>
        /// Maximum value the property can be assigned when using the slider.
        /// </summary>
        public double MaxValue { get; private set; }
    }
}
