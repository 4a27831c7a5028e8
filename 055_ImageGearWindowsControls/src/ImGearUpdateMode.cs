namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Defines how the layout data of the image view object is calculated.
    /// </summary>
    public enum ImGearUpdateMode
    {
        /// <summary>
        /// Layout recalculations when changing the current section, the current scale factor and
        /// the source, display, view rotation angle, as well as in some other cases, is postponed
        /// until the necessary information is requested from the <see cref="ImGearImageView"/>.
        /// </summary>
        /// <remarks>
        /// For example, a getter of the <see cref="ImGearImageView.TotalHorizontalRange"/> property always
        /// returns correct value since in this case layout recalculation is performed on-demand.
        /// A useful performance feature of the <b>Manual</b> mode is that several consecutive changes
        /// of the image view data (section, scale factor, etc.) immediately followed by a getter of some layout-specific 
        /// properties are handled in an optimized manner. The data-updating process is called only once, 
        /// when retrieving a layout-related information is requested.
        /// </remarks>
        Manual,
        /// <summary>
        /// The data-updating process is started immediately when the image view data (section, scale factor, etc.)
        /// are being changed.
        /// </summary>
        Automatic
    }
}
