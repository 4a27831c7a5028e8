namespace ImageGear.Formats.DICOM
{
    /// <summary>
    /// DICOM photometric interpretation names; UNKNOWN is zero and the others follow in declared
    /// order.
    /// </summary>
    public enum ImGearDICOMPhotoInterpretations
    {
        UNKNOWN,
        MONOCHROME1,
        MONOCHROME2,
        PALETTE_COLOR,
        RGB,
        HSV,
        ARGB,
        CMYK,
        YBR_FULL,
        YBR_FULL_422,
        YBR_PARTIAL_422,
        YBR_ICT,
        YBR_RCT
    }
}
