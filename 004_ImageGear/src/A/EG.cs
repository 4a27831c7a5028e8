namespace A
{
    // Hidden strings of this part (mark type names, dialog titles and filters, messages): the shipped assembly
    // decoded them from data that is not in the repository. Each answers a stable token made from its number.
    internal static class EG
    {
        internal static string B(int index) { return "#" + index; }
    }
}
