namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// What a drag on a selected mark changes: one of its points, or the edge or corner of its
    /// bounds in the compass direction named.
    /// </summary>
    public enum ImGearResizeType
    {
        Point,
        North,
        NorthEast,
        East,
        SouthEast,
        South,
        SouthWest,
        West,
        NorthWest
    }
}
