namespace A
{
    /// <summary>
    /// The tags of the header fields in the metadata tree of the CGP filter (AHB).
    /// </summary>
    internal enum CgpTagIDs
    {
        Height,
        Width,
        Method
    }
}
