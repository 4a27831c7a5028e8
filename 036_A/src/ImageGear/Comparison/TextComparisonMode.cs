using System;

namespace ImageGear.Comparison
{
    /// <summary>
    /// How the text of a document is cut into items for the comparison.
    /// </summary>
    internal enum TextComparisonMode
    {
        /// <summary>
        /// One item per character, with no quads and no font.
        /// </summary>
        Character,

        /// <summary>
        /// One item per word, with its quads, font name and size.
        /// </summary>
        Word,

        /// <summary>
        /// Words: the marked-up output document redraws each item in its font and size.
        /// </summary>
        Default = Word
    }
}
