namespace ImageGear.Web.UI
{
    /// <summary>
    /// This enum is used to determine how images are rendered on client side. If this option
    /// is set to SVG, vector images are rendered as SVG content in the browser,
    /// otherwise they are rendered as raster images.
    /// </summary>
    public enum VectorFormatsRendering
    {
        /// <summary>
        /// SVG is 0, so it is the default when no value is set.
        /// </summary>
        SVG = 0,
        /// <summary>
        /// Raster is fixed at 1; it is the alternative to SVG.
        /// </summary>
        Raster = 1
    }
}
