using System;

namespace ImageGear.ART.Windows.Controls.MarkPropertyGrid
{
    /// <summary>
    /// Specifies MinValue and MaxValue for the value in PropertyGrid
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    class MinMaxValueAttribute : Attribute
    {
        public double MinValue { get; private set; }
        public double MaxValue { get; private set; }

        /// <summary>
        /// Limits are doubles so one attribute serves int and float properties. The order of
        /// minimum and maximum is not checked.
        /// </summary>
        public MinMaxValueAttribute(double minValue, double maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }
    }
}
