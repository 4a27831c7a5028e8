using System.Linq;

namespace ImageGear.Formats.DICOM
{
    /// <summary>
    /// Defines the method by which the selected initial values for the image presentation state are set.
    /// </summary>
    public struct ImGearPresStateOptions
    {
        /// <summary>
        /// When set to true, the presentation LUT will be applied.
        /// </summary>
        public bool UsePresentationLUT;

        /// <summary>
        /// When this is set to true, the modality LUT, if present, will be applied.
        /// </summary>
        public bool UseModalityLUT;

        /// <summary>
        /// When this is set to true, the VOI LUT, if present, will be applied.
        /// </summary>
        public bool UseVOILUT;

        /// <summary>
        /// When this is set to true, the displayed area setting, if present, will be applied.
        /// </summary>
        public bool UseDisplayedArea;

        /// <summary>
        /// When this is set to true, the orientation setting, if present, will be applied.
        /// </summary>
        public bool UseOrientation;

        /// <summary>
        /// When this is set to true, the annotation overlay, if present, will be applied.
        /// </summary>
        public bool UseAnnotations;
    }

    /// <summary>
    /// This enumeration lists the pseudocolor schemes which can be used for a grayscale
    /// sample of a DICOM image read by CPImgDICOM::ReadCPImage().
    /// </summary>
    public enum ImGearPseudocolorSchemes
    {
        /// <summary>
        /// The default pseudocolor scheme.
        /// </summary>
        Default,

        /// <summary>
        /// A pseudocolor mapping ranging from dark brown via orange
        /// and yellow to cream.
        /// </summary>
        OilFilm,

        /// <summary>
        /// A pseudocolor mapping ranging from blue via purple to red.
        /// </summary>
        DarkBlueToBightRed,

        /// <summary>
        /// A pseudocolor mapping ranging from green via yellow to red.
        /// </summary>
        GreenToRed,

        /// <summary>
        /// A pseudocolor mapping with bands of alternating red, green
        /// and blue, similar to an old television test card.
        /// </summary>
        RedGreenBlue,

        /// <summary>
        /// A pseudocolor mapping ranging from black via red, orange and
        /// yellow to white.
        /// </summary>
        Thermal,

        /// <summary>
        /// A pseudocolor mapping ranging from blue via cyan, yellow, and
        /// red to maroon.
        /// </summary>
        BrightRainbow,
    }
}
