using System;
using ImageGear.Core;

namespace ImageGear.Formats.DICOM
{
    /// <summary>
    /// Sets and removes DICOM elements among the children of a data set or sequence item.
    /// </summary>
    internal static class DICOMMetadataHelper
    {
        /// <summary>Removes the element with the tag, if there is one.</summary>
        internal static void DeleteTag(ImGearMetadataTree tree, ImGearDICOMTagsIDs tag)
        {
            tree.Children.Remove((int)tag);
        }

        /// <summary>
        /// Gives the element with the tag the value: an existing element keeps its value
        /// representation, a new one gets its representation from the dictionary when it is
        /// written.
        /// </summary>
        internal static void SetTagValue(ImGearMetadataTree tree, ImGearDICOMTagsIDs tag, object value)
        {
            // The whole numbers set here (the window's center and width) are decimal strings (DS) in DICOM,
            // which the reader and the display settings take as double.
            if (value is long || value is int)
            {
                value = Convert.ToDouble(value);
            }
            ImGearMetadataLeaf leaf = tree.Children.LookUp((int)tag) as ImGearMetadataLeaf;
            if (leaf != null)
            {
                leaf.Data = value;
                return;
            }
            tree.Children.Remove((int)tag);
            tree.Children.Add(new ImGearMetadataLeaf(tree.Format, (int)tag, value, null, false));
        }

        /// <summary>Gives the element with the tag a multi-valued value.</summary>
        internal static void SetTagArrayValue(ImGearMetadataTree tree, ImGearDICOMTagsIDs tag, Array values)
        {
            SetTagValue(tree, tag, values);
        }
    }
}
