/*
 * Static-only holder with a private constructor, whose one factory calls ImGearLicense.J and then
 * returns the result of WmpFormat.Create().
 */
using ImageGear.Formats;
using ImageGear.Core;
using A;

namespace ImageGear.WPF.HDP
{
    public sealed class ImGearHDPhoto
    {
        private const ImGearLicenseFeature HDPhotoFeature = (ImGearLicenseFeature)39;

        private ImGearHDPhoto()
        {
        }

        public static IImGearFormat CreateHDPhotoFormat()
        {
            // Runs first, so an exception from this call stops the method before WmpFormat.Create
            // is reached.
            ImGearLicense.J(HDPhotoFeature, KLE.B(6253));
            return WmpFormat.Create();
        }
    }
}
