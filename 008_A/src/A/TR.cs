namespace A
{
    /// <summary>
    /// The DICOM tag names' resource loader. Its resource table is not in the repository: load
    /// returns the key it is given as a stable token.
    /// </summary>
    internal static class TR
    {
        internal static string load(string key)
        {
            return key;
        }
    }
}
