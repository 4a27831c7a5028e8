namespace A
{
    /// <summary>
    /// This assembly's hidden-string lookup, called by its offset. The encrypted table it reads is not
    /// part of the sources, so each offset gives a stable token made from the offset, not the text.
    /// </summary>
    internal sealed class EDE
    {
        private EDE()
        {
        }

        internal static string B(int offset)
        {
            return "#" + offset;
        }
    }
}
