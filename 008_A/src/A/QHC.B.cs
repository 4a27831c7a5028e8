namespace A
{
    /// <summary>
    /// The DICOM filter's hidden strings. The encrypted table is not in the repository and is not
    /// decoded: B returns a stable token made from the entry's number.
    /// </summary>
    internal static class QHC
    {
        internal static string B(int index)
        {
            return "#" + index;
        }
    }
}
