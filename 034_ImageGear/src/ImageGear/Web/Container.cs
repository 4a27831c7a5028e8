namespace ImageGear.Web
{
    using System;
    using System.Drawing;

    /// <summary>
    /// What the hosting process offers the service.
    /// </summary>
    internal static class Container
    {
        /// <summary>True when the process can make raster images (GDI+ is there).</summary>
        internal static bool IsRasterImageSupportAvailable()
        {
            try
            {
                using (Bitmap probe = new Bitmap(1, 1))
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
