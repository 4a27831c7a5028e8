namespace A
{
    /// <summary>
    /// Three ordinal values, First through Third, with no members or behaviour.
    /// </summary>
    internal enum OrderKind
    {
        First,
        Second,
        Third
    }
}
