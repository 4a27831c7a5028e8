/*
 * Keeps a fixed list of eighteen tags covering file meta version and transfer syntax, image
 * dimensions and pixel format, palette lookup tables and pixel data, and answers whether a given
 * tag is in it.
 */
using ImageGear.Formats.DICOM;

namespace A
{
  internal class ImageTags
  {
    /// <summary>
    /// Order has no effect on Contains. Only membership matters.
    /// </summary>
    public static DicomTagEntry[] Entries = new DicomTagEntry[]{ new DicomTagEntry(ImGearDICOMTagsIDs.FileMetaInformationVersion), new DicomTagEntry(ImGearDICOMTagsIDs.TransferSyntaxUID), new DicomTagEntry(ImGearDICOMTagsIDs.SamplesPerPixel), new DicomTagEntry(ImGearDICOMTagsIDs.PhotometricInterpretation), new DicomTagEntry(ImGearDICOMTagsIDs.Rows), new DicomTagEntry(ImGearDICOMTagsIDs.Columns), new DicomTagEntry(ImGearDICOMTagsIDs.BitsAllocated), new DicomTagEntry(ImGearDICOMTagsIDs.BitsStored), new DicomTagEntry(ImGearDICOMTagsIDs.HighBit), new DicomTagEntry(ImGearDICOMTagsIDs.PixelRepresentation), new DicomTagEntry(ImGearDICOMTagsIDs.PlanarConfiguration), new DicomTagEntry(ImGearDICOMTagsIDs.RedPaletteColorLookupTableDescriptor), new DicomTagEntry(ImGearDICOMTagsIDs.GreenPaletteColorLookupTableDescriptor), new DicomTagEntry(ImGearDICOMTagsIDs.BluePaletteColorLookupTableDescriptor), new DicomTagEntry(ImGearDICOMTagsIDs.RedPaletteColorLookupTableData), new DicomTagEntry(ImGearDICOMTagsIDs.GreenPaletteColorLookupTableData), new DicomTagEntry(ImGearDICOMTagsIDs.BluePaletteColorLookupTableData), new DicomTagEntry(ImGearDICOMTagsIDs.PixelData) };

    public ImageTags()
    {
    }

    /// <summary>
    /// Linear scan over Entries. Because that array is public and not readonly, replacing or
    /// editing it changes the answer.
    /// </summary>
    public static bool Contains(ImGearDICOMTagsIDs tag)
    {
      DicomTagEntry[] entries = ImageTags.Entries;
      for (int index = 0; index < entries.Length; ++index)
      {
        if (entries[index].Tag == tag)
          return true;
      }
      return false;
    }
  }
}
