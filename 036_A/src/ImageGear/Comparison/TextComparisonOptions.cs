using System;

namespace ImageGear.Comparison
{
    /// <summary>
    /// Defines the options for the text comparison.
    /// </summary>
    public sealed class TextComparisonOptions
    {
        /// <summary>
        /// Starts in Default mode. The internal constructor means only the library creates
        /// instances.
        /// </summary>
        internal TextComparisonMode TextOption = TextComparisonMode.Default;

        internal TextComparisonOptions()
        {
        }
    }
}
