using ImageGear.Core;

namespace ImageGear.Formats.CAD
{
    /// <summary>
    /// Creates <see cref="IImGearFormat"/> instances for CAD formats and manages its static members.
    /// Only  <see cref="Formats.CAD.ImGearCAD"/> is supported in the current version of the software.
    /// </summary>
    public sealed class ImGearCAD
    {
        /// <summary>
        /// The constructor is internal, so callers go through the static factory methods instead.
        /// </summary>
        internal ImGearCAD()
        {
        }

        /// <summary>
        /// The name of the DWG format's flag parameter (false by default) that renders the drawing's layout, as the
        /// web renderer (011) sets it.
        /// </summary>
        public static readonly string RENDER_LAYOUT = global::A.KSD.B(35243);

        /// <summary>
        /// Create a new DWG format handler.
        /// </summary>
        /// <returns>An instance of the DWG format handler interface. </returns>
        public static IImGearFormat CreateDWGFormat()
        {
            // The license restriction check runs on every call, before the handler object is
            // created.
            ImGearLicense.CheckFeature(ImGearLicenseFeature.PDF_READ, DefaultFormatsResources.FEATURE_IS_UNAVAILABLE);
            // Each call returns a new handler instance.
            return new global::A.DWGFormatFilter();
        }

        /// <summary>
        /// Create a new DXF format handler.
        /// </summary>
        /// <returns>An instance of the DXF format handler interface. </returns>
        public static IImGearFormat CreateDXFFormat()
        {
            ImGearLicense.CheckFeature(ImGearLicenseFeature.PDF_READ, DefaultFormatsResources.FEATURE_IS_UNAVAILABLE);
            return new global::A.DXFFormatFilter();
        }

        /// <summary>
        /// Create a new DGN format handler.
        /// </summary>
        /// <returns>An instance of the DGN format handler interface. </returns>
        public static IImGearFormat CreateDGNFormat()
        {
            ImGearLicense.CheckFeature(ImGearLicenseFeature.PDF_READ, DefaultFormatsResources.FEATURE_IS_UNAVAILABLE);
            return new global::A.DGNFormatFilter();
        }
    }
}
