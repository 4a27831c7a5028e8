using System;
using System.Windows.Controls;

namespace ImageGear.Windows.Controls
{
    /// <summary>Defines how much a scroll bar will be moved during a scroll operation.</summary>
    public class ScrollBarIncrement
    {
        /// <summary>
        /// The meaning of this number depends on valueType: a size in points when Absolute,
        /// otherwise a multiplier applied to the control size.
        /// </summary>
        private double value;
        private ScrollBarIncrementType valueType;

        /// <summary>Creates an instance of the ScrollBarIncrement class.</summary>
        public ScrollBarIncrement()
            : this(1.0, ScrollBarIncrementType.Absolute)
        { }

        /// <summary>Creates an instance of the ScrollBarIncrement class.</summary>
        /// <param name="value">A value indicating how much the scrollbar will increase 
        /// in points or percentage of the control.</param>
        /// <param name="valueType">A value indicating whether the value parameter is
        /// in points or percentage.</param>
        public ScrollBarIncrement(double value, ScrollBarIncrementType valueType)
        {
            this.value = value;
            this.valueType = valueType;
        }

        /// <summary>Gets and setsthe number of pixels to increment the scrollbar.</summary>
        public double Value
        {
            get { return value; }
            // No range check is made; zero gives a step of 0 and a negative value reverses the
            // scroll direction.
            set { this.value = value; }
        }

        /// <summary>Gets and sets a value indicating whether the Value property is 
        /// in points or percentage.</summary>
        public ScrollBarIncrementType ValueType
        {
            get { return valueType; }
            set { valueType = value; }
        }

        /// <summary>Gets the value in points for the current ValueType property.</summary>
        /// <param name="sizeInPoints">The size in points for the current zoom percent.</param>
        /// <returns>Returns the Value if the ValueType is Absolute; otherwise a calculated value is returned.</returns>
        internal double ConvertToPoints(double sizeInPoints)
        {
            // Any type other than Absolute is treated as a fraction of the given size.
            if (ValueType == ScrollBarIncrementType.Absolute)
                return Value;

            // For example, Value 0.1 and a size of 800 points gives a step of 80 points; a
            // percentage is expected as a fraction, not as 10.
            return Value * sizeInPoints;
        }
    }
}
