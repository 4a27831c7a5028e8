using ImageGear.Display;
namespace A
{
    public class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}

namespace ImageGear.Display
{
    /// <summary>
    /// This class takes evrolia of initializing Presentation specific parts of the ImageGear for .NET.
    /// </summary>
    public static class ImGearPresentation
    {
        /// <summary>
        /// Initializes the Presentation specific parts of the ImageGear for .NET.
        /// </summary>
        public static void Initialize()
        {
            // Registers the vector page renderer only when none is set, so calling Initialize
            // again keeps any renderer already assigned.
            if (ImageGear.Core.ImGearVectorPage.WpfRenderer == null)
                ImageGear.Core.ImGearVectorPage.WpfRenderer = new ImGearNetDisplayEngine();
            // what the display shows unlicensed is marked (ImGearLicense.H)
            ImageGear.Core.ImGearLicense.ContentRestrictions = global::A.ContentRestrictions.Mark;
        }
    }
}
