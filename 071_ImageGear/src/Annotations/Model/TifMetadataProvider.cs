/*
 * Adapts TIFF metadata for a metadata store: it finds the TIFF tree in a metadata head, wraps that
 * tree in an ImGearTIFFMetadata object, and writes a format metadata object's root tree back
 * through TiffMetadataWriter.
 */
namespace Annotations.Model
{
    internal class TifMetadataProvider : Palettes.IMetadataStore
    {
        public TifMetadataProvider() { }
        public ImageGear.Formats.ImGearFormatMetadata GetIptcMetadata(ImageGear.Core.ImGearMetadataHead metadataCollection)
        {
            // A head with no children returns null before any tree lookup is made.
            if (metadataCollection.Child == null)
            {
                return null;
            }
        
            ImageGear.Core.ImGearMetadataTree metadata = App.Core.TiffMetadataWriter.GetTiffTree(metadataCollection);
            if (metadata != null)
            {
                // The wrapper is cached in the tree's UserData. A second call on the same tree
                // returns the same ImGearTIFFMetadata, and any other object found there is
                // replaced.
                if (metadata.UserData == null || !(metadata.UserData is ImageGear.Formats.TIF.ImGearTIFFMetadata))
                {
                    metadata.UserData = new ImageGear.Formats.TIF.ImGearTIFFMetadata(metadata);
                }
                return metadata.UserData as ImageGear.Formats.TIF.ImGearTIFFMetadata;
            }
            return null;
        }
        public void SetMetadata(ImageGear.Core.ImGearMetadataHead metadataCollection, ImageGear.Formats.ImGearFormatMetadata metadata)
        {
            // A null metadata argument passes a null tree to SetTiffTree.
            ImageGear.Core.ImGearMetadataTree tree = metadata != null ? metadata.GetRootTree() : null;
            App.Core.TiffMetadataWriter.SetTiffTree(metadataCollection, tree);
        }
        public ImageGear.Formats.ImGearMetadataFormats Format
        {
            get
            {
                return ImageGear.Formats.ImGearMetadataFormats.TIF;
            }
        }
    }
}
