/*
 * Reads and writes IPTC metadata on a metadata head, caching the IPTC wrapper in the tree's
 * UserData so that later reads of the same tree reuse it.
 */
using ImageGear.Core;
using App.Core;
using Palettes;

namespace Annotations.Model
{
    internal class IptcMetadataProvider : IMetadataStore
    {
        public ImageGear.Formats.ImGearFormatMetadata GetIptcMetadata(ImageGear.Core.ImGearMetadataHead head)
        {
            // A head with no child holds no metadata, so null is returned without asking the
            // serializer.
            if (head.Child == null)
            {
                return null;
            }

            ImGearMetadataTree tree = IptcSerializer.GetIptcTree(head);
            if (tree != null)
            {
                // Any other UserData value is replaced, so the cast below never yields null.
                if (tree.UserData == null || !(tree.UserData is ImageGear.Formats.IPTC.ImGearIPTCMetadata))
                {
                    tree.UserData = new ImageGear.Formats.IPTC.ImGearIPTCMetadata(tree);
                }

                return tree.UserData as ImageGear.Formats.IPTC.ImGearIPTCMetadata;
            }

            return null;
        }

        public void SetMetadata(ImageGear.Core.ImGearMetadataHead head, ImageGear.Formats.ImGearFormatMetadata formatMetadata)
        {
            // Null format metadata passes a null tree to the serializer.
            ImGearMetadataTree metadata = formatMetadata != null ? formatMetadata.GetRootTree() : null;
            IptcSerializer.SetIptcTree(head, metadata);
        }

        public ImageGear.Formats.ImGearMetadataFormats Format { get { return ImageGear.Formats.ImGearMetadataFormats.IPTC; } }
    };
}
