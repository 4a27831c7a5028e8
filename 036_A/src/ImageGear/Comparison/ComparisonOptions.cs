using System;

namespace ImageGear.Comparison
{
    /// <summary>
    /// Defines the options for a comparison.
    /// </summary>
    public sealed class ComparisonOptions
    {
        /// <summary>
        /// The options for the text comparison.
        /// </summary>
        public TextComparisonOptions Text;
        /// <summary>
        /// The options for the image comparison.
        /// </summary>
        public ImageComparisonOptions Image;
    }
}
