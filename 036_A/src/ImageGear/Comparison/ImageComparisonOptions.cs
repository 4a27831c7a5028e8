using System;
using ImageGear.Core;

namespace ImageGear.Comparison
{
    /// <summary>
    /// Defines the options for the image comparison.
    /// </summary>
    public sealed class ImageComparisonOptions
    {
        /// <summary>
        /// The internal constructor means only the library creates these. No image settings exist
        /// yet.
        /// </summary>
        internal ImageComparisonOptions()
        {
        }
    }
}
