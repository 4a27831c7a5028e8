using ImageGear.Core;

namespace A
{
    /// <summary>
    /// The service's licence start (FFE): the licence is reset to a clean state before the service's solution name
    /// and keys from its settings are applied.
    /// </summary>
    internal static class YGE
    {
        internal static void O()
        {
            ImGearLicense.Reset();
        }
    }

    /// <summary>
    /// The annotation licence check before a page's annotations are loaded: requires the ART feature.
    /// </summary>
    internal static class YEE
    {
        internal static void Z()
        {
            ImGearLicense.LockLicense(ImGearLicenseFeature.ART, "YEE.Z");
        }
    }
}
