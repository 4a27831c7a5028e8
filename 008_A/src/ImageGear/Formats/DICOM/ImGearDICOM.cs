using A;
using ImageGear.Core;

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
        /// Returns a new DICOM format (the filter DicomFormat over DicomCodec).
        /// </summary>
        public static IImGearFormat CreateDICOMFormat()
        {
            return DicomFormat.KOB();
        }

        /// <summary>
        /// An overlay plane taken out of the pixel data: one bit per pixel, packed into 16-bit
        /// words row after row, bit 0 first (the DICOM Overlay Data layout).
        /// </summary>
        internal sealed class Overlay
        {
            internal int Columns;
            internal int Rows;
            internal ushort[] Data;
        }

        /// <summary>
        /// Wraps a bit plane of a columns x rows image as an overlay.
        /// </summary>
        internal static Overlay S(int columns, int rows, ushort[] plane)
        {
            Overlay overlay = new Overlay();
            overlay.Columns = columns;
            overlay.Rows = rows;
            overlay.Data = plane;
            return overlay;
        }

        /// <summary>
        /// Adds the overlay to the data set as overlay group 0x6000 + 2 * index: its rows,
        /// columns, type "G", origin 1\1, one bit allocated at position 0, the data, and the
        /// description when one is given.
        /// </summary>
        internal static void Q(Overlay overlay, ImGearMetadataTree dataSet, string description, int index)
        {
            int group = index << 17;
            Add(dataSet, (int)ImGearDICOMTagsIDs.OverlayRows + group, (ushort)overlay.Rows, ImGearDICOMValueRepresentations.UnsignedShort);
            Add(dataSet, (int)ImGearDICOMTagsIDs.OverlayColumns + group, (ushort)overlay.Columns, ImGearDICOMValueRepresentations.UnsignedShort);
            if (description != null)
            {
                Add(dataSet, (int)ImGearDICOMTagsIDs.OverlayDescription + group, description, ImGearDICOMValueRepresentations.LongString);
            }
            Add(dataSet, (int)ImGearDICOMTagsIDs.OverlayType + group, "G", ImGearDICOMValueRepresentations.CodeString);
            Add(dataSet, (int)ImGearDICOMTagsIDs.OverlayOrigin + group, new short[] { 1, 1 }, ImGearDICOMValueRepresentations.SignedShort);
            Add(dataSet, (int)ImGearDICOMTagsIDs.OverlayBitsAllocated + group, (ushort)1, ImGearDICOMValueRepresentations.UnsignedShort);
            Add(dataSet, (int)ImGearDICOMTagsIDs.OverlayBitPosition + group, (ushort)0, ImGearDICOMValueRepresentations.UnsignedShort);
            Add(dataSet, (int)ImGearDICOMTagsIDs.OverlayData + group, overlay.Data, ImGearDICOMValueRepresentations.OtherWordString);
        }

        private static void Add(ImGearMetadataTree dataSet, int tag, object value, ImGearDICOMValueRepresentations vr)
        {
            dataSet.Children.Remove(tag);
            dataSet.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.DICOM, tag, value, vr, false));
        }
    }
}
