namespace ImageGear.Formats
{
    /// <summary>
    /// Tags of the SGI header fields in the metadata tree the SGI filter (SgiFormat) builds, in header order.
    /// </summary>
    public enum ImGearSGITagIDs
    {
        Magic,
        Storage,
        BytesPerChannel,
        Dimension,
        XSize,
        YSize,
        ZSize,
        PixelMin,
        PixelMax,
        Dummy,
        ImageName,
        ColorMap,
        Unused
    }
}
