namespace A
{
    /// <summary>
    /// The tags of the header fields in the metadata tree of the CGP filter (CgpFormat).
    /// </summary>
    internal enum CgpTagIDs
    {
        Height,
        Width,
        Method
    }
}
