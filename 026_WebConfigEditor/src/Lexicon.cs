using System.Globalization;

namespace WebConfigEditor
{
    /// <summary>
    /// Phrase table read by number (Lexicon.Фразы[n]). Its text is not in the repository, so each
    /// phrase is a stable token made from its number.
    /// </summary>
    internal static class Lexicon
    {
        internal static readonly PhraseTable Фразы = new PhraseTable();

        internal sealed class PhraseTable
        {
            internal string this[int index]
            {
                get { return "Lexicon.Фразы[" + index.ToString(CultureInfo.InvariantCulture) + "]"; }
            }
        }
    }
}
