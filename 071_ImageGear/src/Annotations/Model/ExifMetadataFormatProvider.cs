/*
 * Links the annotation model to EXIF metadata kept under an ImGearMetadataHead. GetIptcMetadata
 * returns null when the head has no child or no TIFF tree is found; otherwise it returns the
 * ImGearEXIFMetadata wrapper held in that tree's UserData. SetMetadata hands a wrapper's root tree
 * back to TiffMetadataWriter, and Format always reports EXIF.
 */
using App.Core;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.EXIF;

namespace Annotations.Model {
    internal class ExifMetadataFormatProvider : Palettes.IMetadataStore {
        public ImGearFormatMetadata GetIptcMetadata (ImGearMetadataHead head) {
            if (head.Child == null) {
                return null;
            }
            ImGearMetadataTree tree = TiffMetadataWriter.GetTiffTree (head);
            if (tree != null) {
                // A new wrapper is built only when UserData is empty or holds another type, so
                // later calls on the same tree reuse the one already stored.
                if (tree.UserData == null || ! (tree.UserData is ImGearEXIFMetadata)) {
                    tree.UserData = new ImGearEXIFMetadata (tree);
                }
                return (tree.UserData as ImGearEXIFMetadata);
            }
            return null;
        }

        public void SetMetadata (ImGearMetadataHead head, ImGearFormatMetadata metadata) {
            // A null metadata argument passes a null tree to SetTiffTree rather than throwing.
            ImGearMetadataTree tree = (metadata == null) ? null : metadata.GetRootTree();
            TiffMetadataWriter.SetTiffTree(head, tree);
        }

        public ImGearMetadataFormats Format {
            get {
                return ImGearMetadataFormats.EXIF;
            }
        }
    }
}
