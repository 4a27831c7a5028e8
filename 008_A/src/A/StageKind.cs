namespace A
{
    /// <summary>
    /// Five ordinal values, First through Fifth, with no members or behaviour.
    /// </summary>
    internal enum StageKind
    {
        First,
        Second,
        Third,
        Fourth,
        Fifth
    }
}
