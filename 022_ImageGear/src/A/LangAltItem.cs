/*
 * Pairs a text with its lookup key; string.Copy throws on null, so both arguments are required.
 */
namespace A
{
    internal struct LangAltItem
    {
        public string Text;
        public string Key;
        public LangAltItem(string text, string key)
        {
            Text = string.Copy( text );
            Key = string.Copy( key );
        }
    }
}
