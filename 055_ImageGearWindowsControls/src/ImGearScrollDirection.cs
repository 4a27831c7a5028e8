namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Specifies a direction for scrolling.
    /// </summary>
    public enum ImGearScrollDirection
    {
        /// <summary>
        /// Scrolling is performed horizontally.
        /// </summary>
        Horizontal,
        /// <summary>
        /// Scrolling is performed vertically.
        /// </summary>
        Vertical
    }
}
