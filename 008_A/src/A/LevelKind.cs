namespace A
{
    /// <summary>
    /// Four ordinal values, First through Fourth, with no members or behaviour.
    /// </summary>
    internal enum LevelKind
    {
        First,
        Second,
        Third,
        Fourth
    }
}
