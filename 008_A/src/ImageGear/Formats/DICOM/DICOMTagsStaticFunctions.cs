using App.ByteConversion;

namespace ImageGear.Formats.DICOM
{
    /// <summary>
    /// The value range and storage width of a bit depth, in the types the display settings use;
    /// the arithmetic is the core's LutDepthChecks.
    /// </summary>
    internal static class DICOMTagsStaticFunctions
    {
        /// <summary>The largest unsigned value of the depth, e.g. 4095 for 12 bits.</summary>
        internal static uint TranslateBitsDeptToMaxValue(int depth)
        {
            return LutDepthChecks.GetDepthBitsMask(depth);
        }

        /// <summary>The smallest unsigned value of the depth (0).</summary>
        internal static uint TranslateBitsDeptToMinValue(int depth)
        {
            return (uint)LutDepthChecks.GetUnsignedMinForDepth(depth);
        }

        /// <summary>The smallest signed value of the depth, e.g. -2048 for 12 bits.</summary>
        internal static int TranslateBitsDeptToSignedMinValue(int depth)
        {
            return (int)LutDepthChecks.GetMinForDepth(depth);
        }

        /// <summary>The storage width of the depth: 8, 16 or 32 bits.</summary>
        internal static int TranslateBitsDeptToStorageDepth(int depth)
        {
            return LutDepthChecks.GetStorageBits(depth);
        }
    }
}
