/*
 * Holds a fixed set of DICOM tag IDs and answers whether a given tag belongs to it. The set covers
 * the file meta version, the transfer syntax, the image pixel description attributes, the palette
 * lookup tables and the pixel data. YGC wraps a single tag ID, ZGC.A holds eighteen of them, and
 * ZGC.B scans that array.
 */
namespace A
{
    using ImageGear.Formats.DICOM;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Sequential-layout wrapper around one tag ID and the element type of ZGC.A.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct YGC
    {
        public ImGearDICOMTagsIDs A;
        public YGC(ImGearDICOMTagsIDs tagId)
        {
            this.A = tagId;
        }
    }

    internal class ZGC
    {
        /// <summary>
        /// B reads this array on every call, so entries added here change its answer immediately.
        /// </summary>
        public static YGC[] A = new YGC[] { 
            new YGC(ImGearDICOMTagsIDs.FileMetaInformationVersion), new YGC(ImGearDICOMTagsIDs.TransferSyntaxUID), new YGC(ImGearDICOMTagsIDs.SamplesPerPixel), new YGC(ImGearDICOMTagsIDs.PhotometricInterpretation), new YGC(ImGearDICOMTagsIDs.Rows), new YGC(ImGearDICOMTagsIDs.Columns), new YGC(ImGearDICOMTagsIDs.BitsAllocated), new YGC(ImGearDICOMTagsIDs.BitsStored), new YGC(ImGearDICOMTagsIDs.HighBit), new YGC(ImGearDICOMTagsIDs.PixelRepresentation), new YGC(ImGearDICOMTagsIDs.PlanarConfiguration), new YGC(ImGearDICOMTagsIDs.RedPaletteColorLookupTableDescriptor), 
            new YGC(ImGearDICOMTagsIDs.GreenPaletteColorLookupTableDescriptor), new YGC(ImGearDICOMTagsIDs.BluePaletteColorLookupTableDescriptor), new YGC(ImGearDICOMTagsIDs.RedPaletteColorLookupTableData), new YGC(ImGearDICOMTagsIDs.GreenPaletteColorLookupTableData), new YGC(ImGearDICOMTagsIDs.BluePaletteColorLookupTableData), new YGC(ImGearDICOMTagsIDs.PixelData)
         };

        /// <summary>
        /// Linear scan with enum equality that returns at the first match, so PixelData yields true
        /// and PatientName false.
        /// </summary>
        public static bool B(ImGearDICOMTagsIDs tagId)
        {
            YGC[] tags = A;
            for (int i = 0; i < tags.Length; i++)
            {
                if (tags[i].A == tagId)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
