namespace ImageGear.Formats.DICOM
{
    /// <summary>
    /// Sample layouts: PIXEL_BY_PIXEL is 0 and PLANE_BY_PLANE is 1.
    /// </summary>
    public enum ImGearDICOMPlanarConfigurations
    {
        PIXEL_BY_PIXEL,
        PLANE_BY_PLANE
    }
}
