using ImageGear.Formats;

namespace A
{
    /// <summary>
    /// The tags under which the PCX filter (PcxFormat) puts the header fields into its metadata tree (tag
    /// 12, the PCX format): the PCX tag ids, in header order.
    /// </summary>
    internal enum PcdTags
    {
        PcdMajorVersionTag = ImGearPCXTagIDs.MANUFACTURER,
        PcdMinorVersionTag = ImGearPCXTagIDs.VERSION_INFO,
        PcdIrrRotationTag = ImGearPCXTagIDs.ENCODE,
        PcdIrrFlipTag = ImGearPCXTagIDs.BIT_PER_PLANE,
        PcdIrrStartingColTag = ImGearPCXTagIDs.X1,
        PcdIrrStartingRowTag = ImGearPCXTagIDs.Y1,
        PcdIrrEndingColTag = ImGearPCXTagIDs.X2,
        PcdIrrEndingRowTag = ImGearPCXTagIDs.Y2,
        PcdIrrPixelsPerIn256Tag = ImGearPCXTagIDs.H_RES,
        PcdIrrMappingTableTag = ImGearPCXTagIDs.PALETTE_TABLE,
        PcdIrrGlobalModeTag = ImGearPCXTagIDs.VIDEO_MODE,
        PcdIrrBitsPerPixelTag = ImGearPCXTagIDs.NUM_OF_PLANES,
        PcdIrrBytesPerRowTag = ImGearPCXTagIDs.BYTES_PER_LINE,
        PcdIrrBytesPerPlaneTag = ImGearPCXTagIDs.PALETTE_INFO,
        PcdIrrInterleavedTag = ImGearPCXTagIDs.SCANNER_H_RES,
        PcdIrrFiller1Tag = ImGearPCXTagIDs.EXTRA
    }
}
