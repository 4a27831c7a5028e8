namespace ImageGear.Core
{
    /// <summary>
    /// What a page holds: pixels or drawing (ImGearPage.GetKind).
    /// </summary>
    internal enum ImGearPageKind
    {
        Raster,
        Vector
    }
}
