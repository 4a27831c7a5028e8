using ImageGear.Core;
using ImageGear.Formats;
using ColorTransforms;

namespace ImageGear.Formats.SVG
{
    /// <summary>
    /// Describes SVG format of ImageGear for .NET.
    /// </summary>
    public static class ImGearSVG
    {
        /// <summary>The name of the SVG format's low-level rendering parameter, as the web renderer (011) sets it.</summary>
        public const string USE_LOW_LEVEL_RENDERING = "UseLowLevelRendering";

        /// <summary>
        /// Creates instance of ImageGear format to work with SVG.
        /// </summary>
        /// <returns>
        /// Returns instance of ImageGear format to work with SVG
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "The method returns new inctance of class SvgFormatHandler.")]
        public static IImGearFormat CreateSvgFormat()
        {
            // Every call returns a new handler, so callers share no state through it.
            return new SvgFormatHandler();
        }        
    }    
}
