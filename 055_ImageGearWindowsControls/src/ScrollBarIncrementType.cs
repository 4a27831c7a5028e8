namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Specifies the units for the value of a scroll step.
    /// </summary>
    public enum ScrollBarIncrementType { 
        /// <summary>
        /// A value of the scroll step is an absolute offset from the current position of the image.
        /// </summary>
        Absolute, 
        /// <summary>
        /// A value of the scroll step is a factor of the image current dimension, that is, width or height,
        /// depending on the scrollbar's orientation.
        /// </summary>
        Relative 
    }
}
