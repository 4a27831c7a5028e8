using A;

namespace ImageGear.Formats.DICOM
{
    /// <summary>
    /// Creates the DICOM format object, which programs add to ImGearFileFormats.Filters.
    /// </summary>
    public sealed class ImGearDICOM
    {
        private ImGearDICOM()
        {
        }

        /// <summary>
        /// Returns a new DICOM format (the filter KFC over the codec CGC).
        /// </summary>
        public static IImGearFormat CreateDICOMFormat()
        {
            return KFC.KOB();
        }
    }
}
