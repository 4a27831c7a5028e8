namespace A
{
    /// <summary>
    /// How a mark draws its contents (MB.DrawContentsMode): Normal draws through an offscreen bitmap
    /// of the mark's bounds (clipped, with opacity applied); DrawBoundToBitmap draws straight onto the
    /// given graphics, which already stands for the mark's own area (resizing feedback, tile printing).
    /// </summary>
    internal enum DrawContentsMode
    {
        Normal = 0,

        DrawBoundToBitmap = 1
    }
}
