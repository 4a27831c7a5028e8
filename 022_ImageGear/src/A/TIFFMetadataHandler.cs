using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
  internal class TIFFMetadataHandler : ImGearFormatProcessor
  {
    public TIFFMetadataHandler()
      : base()
    {
    }

    public ImageGear.Formats.ImGearFormatMetadata GetFormatMetadata(ImageGear.Core.ImGearMetadataHead head)
    {
      if (head.Child == null)
      {
        return null;
      }
      ImageGear.Core.ImGearMetadataTree tree = App.Core.TiffMetadataWriter.GetTiffTree(head);
      if (tree != null)
      {
        // F is replaced only when it is missing or holds another metadata type, so the wrapper is
        // created once and reused, and the cast below yields it.
        if ((tree.F == null) || (!(tree.F is ImageGear.Formats.TIF.ImGearTIFFMetadata)))
        {
          tree.F = new ImageGear.Formats.TIF.ImGearTIFFMetadata(tree);
        }
        return tree.F as ImageGear.Formats.TIF.ImGearTIFFMetadata;
      }
      return null;
    }

    public void SetFormatMetadata(ImageGear.Core.ImGearMetadataHead head, ImageGear.Formats.ImGearFormatMetadata metadata)
    {
      ImageGear.Core.ImGearMetadataTree tree = (metadata != null) ? metadata.I : null;
      App.Core.TiffMetadataWriter.SetTiffTree(head, tree);
    }

    public ImageGear.Formats.ImGearMetadataFormats MetadataFormat
    {
      get
      {
        return ImageGear.Formats.ImGearMetadataFormats.TIFF;
      }
    }
  }
}
