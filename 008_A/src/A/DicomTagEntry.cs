/*
 * Holds one DICOM tag ID as an entry in tag tables.
 */
using ImageGear.Formats.DICOM;

namespace A
{
  internal struct DicomTagEntry
  {
    public ImGearDICOMTagsIDs Tag;

    public DicomTagEntry(ImGearDICOMTagsIDs tag)
    {
      this.Tag = tag;
    }
  }
}
