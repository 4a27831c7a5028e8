/*
 * Exposes the paged-text XMP properties (maximum page size, page count, fonts, colorants and plate
 * names) as typed accessors over a metadata tree node. Storage is delegated to the
 * ImGearXMPFormatMetadata helpers, keyed by ResourceStrings keys. GetPagedTextFromTree and
 * SetPagedTextOnTree bind one instance to the child node named by the namespace prefix. The getter
 * caches the wrapper in that node's UserData, and the setter swaps the child node out.
 */
using System.Collections.Generic;
using ImageGear.Core;
using ResourceStrings = Resources.ResourceStrings;

namespace ImageGear.Formats.XMP.PagedText
{
    /// <summary>
    /// Class representing Paged-Text XMPMetadata
    /// </summary>
    public class ImGearPagedTextXMPMetadata : ImGearXMPFormatMetadata
    {
        /// <summary>
        /// Read once from ResourceStrings at type initialization; the prefix is also the child name
        /// this class looks up and replaces on a tree.
        /// </summary>
        private static string namespacePrefix = ResourceStrings.st();
        private static string namespaceUri = ResourceStrings.sU();

        #region Internal Methods

        internal ImGearPagedTextXMPMetadata(ImGearMetadataTree tree)
            : base(tree)
        {
        }

        /// <summary>
        /// Constructor for ImGearPagedTextXMPMetadata
        /// </summary>
        public ImGearPagedTextXMPMetadata()
        {
        }

        /// <summary>
        /// Takes the node that Children.A returns for the prefix and returns null if there is none.
        /// If the node's UserData is missing or of another type, it is replaced by a new wrapper;
        /// otherwise the stored wrapper is reused, so repeated calls return the same object.
        /// </summary>
        internal static ImGearPagedTextXMPMetadata GetPagedTextFromTree(ImGearMetadataTree tree)
        {
            ImGearMetadataTree node = tree.Children.A(namespacePrefix);
            if (node != null)
            {
                if ((node.UserData == null) || (!(node.UserData is ImGearPagedTextXMPMetadata)))
                    node.UserData = new ImGearPagedTextXMPMetadata(node);

                return (node.UserData as ImGearPagedTextXMPMetadata);
            }

            return null;
        }

        /// <summary>
        /// The name check runs before anything is removed. The old child under the prefix is
        /// removed first, so the tree never holds two of them. Passing null only performs the
        /// removal.
        /// </summary>
        internal static void SetPagedTextOnTree(ImGearMetadataTree tree, ImGearPagedTextXMPMetadata metadata)
        {
            if (metadata != null && metadata.GetRootTree().Name != namespacePrefix)
            {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.sH());
            }
            tree.Children.Remove(namespacePrefix);
            if (metadata != null)
            {
                tree.Children.Add(metadata.GetRootTree());
            }
        }

        /// <summary>
        /// Returns the shared static values, so every instance reports the same prefix and URI.
        /// </summary>
        internal override string NamespacePrefix
        {
            get { return namespacePrefix; }
        }

        internal override string NamespaceUri
        {
            get { return namespaceUri; }
        }
        #endregion

        /// <summary>
        /// MaxPageSize property. Default value is undefined
        /// </summary>
        public ImGearXMPDimensions MaxPageSize
        {
            get { return GetDimensionsProperty(ResourceStrings.sQ()); }
            set { SetDimensionsProperty(ResourceStrings.sQ(), value); }
        }

        /// <summary>
        /// NPages property. Default value is undefined
        /// </summary>
        public ImGearXMPInteger NPages
        {
            get { return GetIntegerProperty(ResourceStrings.sq()); }
            set { SetIntegerProperty(ResourceStrings.sq(), value); }
        }

        /// <summary>
        /// Fonts property. Default value is undefined
        /// </summary>
        public ImGearXMPBag<ImGearXMPFont> Fonts
        {
            // Structure bags and sequences take more ResourceStrings keys than plain properties,
            // and each setter passes one more key than its getter.
            get { return GetStructBag<ImGearXMPFont>(ResourceStrings.fr(), ResourceStrings.sR()); }
            set { SetStructBag<ImGearXMPFont>(ResourceStrings.fr(), ResourceStrings.sr(), ResourceStrings.sR(), value); }
        }

        /// <summary>
        /// Colorants property. Default value is undefined
        /// </summary>
        public ImGearXMPSeq<ImGearXMPColorant> Colorants
        {
            get { return GetStructSeq<ImGearXMPColorant>(ResourceStrings.fr(), ResourceStrings.sS()); }
            set { SetStructSeq<ImGearXMPColorant>(ResourceStrings.fr(), ResourceStrings.ss(), ResourceStrings.sS(), value); }
        }

        /// <summary>
        /// PlateNames property. Default value is undefined
        /// </summary>
        public ImGearXMPSeq<ImGearXMPString> PlateNames
        {
            get { return GetStringSeq(ResourceStrings.sT()); }
            set { SetIntegerSeq(ResourceStrings.sT(), value); }
        }
    }
}
