namespace ImageGear.Formats.DICOM
{
    /// <summary>
    /// Pixel sign choices; UNSIGNED is 0, COMPLEMENT_2S is 1, UNKNOWN is 0x63.
    /// </summary>
    public enum ImGearDICOMPixelRepresenations
    {
        UNSIGNED,
        COMPLEMENT_2S,
        UNKNOWN = 0x63
    }
}
