using ImageGear.Core;
using ImageGear.Formats;

namespace App.Core
{
    /// <summary>
    /// Finds the EXIF segment in a JPEG metadata tree.
    /// </summary>
    internal static class JPEGSegmentFixups
    {
        /// <summary>
        /// The first APP1 segment tree that holds a TIFF tree (the EXIF data), or null.
        /// </summary>
        public static ImGearMetadataTree IdentifyAppMpTag(ImGearMetadataTree jpegTree)
        {
            if (jpegTree == null)
            {
                return null;
            }
            foreach (ImGearMetadataNode node in jpegTree.Children)
            {
                ImGearMetadataTree segment = node as ImGearMetadataTree;
                if (segment == null || segment.Tag != (int)ImGearJPEGTagIDs.APP1)
                {
                    continue;
                }
                foreach (ImGearMetadataNode child in segment.Children)
                {
                    if (child is ImGearMetadataTree && child.Tag == (int)ImGearTIFTagIDs.FORMAT)
                    {
                        return segment;
                    }
                }
            }
            return null;
        }
    }
}
