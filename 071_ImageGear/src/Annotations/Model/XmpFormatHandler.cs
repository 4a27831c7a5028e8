using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.XMP;
using App.ByteConversion;
using Palettes;

namespace Annotations.Model
{
    /// <summary>
    /// XMPFormatHandler
    /// </summary>
    internal class XmpFormatHandler : IMetadataStore
    {
        /// <summary>
        /// GetXMPData
        /// </summary>
        public ImGearFormatMetadata GetIptcMetadata(ImGearMetadataHead head)
        {
            // A head without children has no metadata to search, so this returns null before any
            // lookup.
            if (head.Child == null)
            {
                return null;
            }

            //get the tree from the file
            ImGearMetadataTree ruTree = XmpCodec.FindXmpNode(head);

            //if the tree is good
            if (ruTree != null)
            {
                // The root wrapper is cached on the node's UserData. A missing value or one of
                // another type is replaced, so repeat calls return the same wrapper instance.
                if ((ruTree.UserData == null) || (!(ruTree.UserData is ImGearXMPMetadataRoot)))
                    ruTree.UserData = new ImGearXMPMetadataRoot(ruTree);
                //return the root to the user
                return (ruTree.UserData as ImGearXMPMetadataRoot);
            }

            // Returns null when no XMP node is found, the same as for an empty head.
            return null;
        }
        /// <summary>
        /// SetXMPData
        /// </summary>
        public void SetMetadata(ImGearMetadataHead head, ImGearFormatMetadata format)
        {
            // A null format passes a null tree to XmpCodec.SetXmp.
            ImGearMetadataTree tree = format != null ? format.GetRootTree() : null;
            XmpCodec.SetXmp(head, tree);
        }
        /// <summary>
        /// Property to get format type
        /// </summary>
        public ImGearMetadataFormats Format
        {
            get
            {
                // This handler always reports the XMP format.
                return ImGearMetadataFormats.XMP;
            }
        }

    }
}
