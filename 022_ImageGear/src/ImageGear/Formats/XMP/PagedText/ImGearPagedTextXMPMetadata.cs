/*
 * Exposes the paged-text namespace as typed properties over a metadata tree node. Load finds the
 * namespace's node under a tree and returns a wrapper that is cached on that node. Save replaces
 * the node with the one from a given wrapper. The properties forward to base-class helpers for
 * dimensions, integers, structured bags and sequences, and string sequences.
 */
using System.Collections.Generic;

using ImageGear.Core;

namespace ImageGear.Formats.XMP.PagedText
{
    /// <summary>
    /// XMP Paged-Text format specific metadata.
    /// </summary>
    public class ImGearPagedTextXMPMetadata : ImGearXMPFormatMetadata
    {
        /// <summary>
        /// Name is both the prefix and the node name that Load and Save look up.
        /// </summary>
        private static string Name = "paged-text";
        private static string Namespace = "http://ns.adobe.com/xap/1.0/t/pg/";

        internal ImGearPagedTextXMPMetadata(ImGearMetadataTree tree)
            : base(tree)
        { }

        /// <summary>
        /// This constructor creates into empty XMP Paged-Text metadata
        /// </summary>
        public ImGearPagedTextXMPMetadata()
            : base()
        { }

        internal override string Prefix
        {
            get { return Name; }
        }
        internal override string Uri
        {
            get { return Namespace; }
        }

        /// <summary>
        /// Looks up the child format node named Name and returns null if there is none. If node.F
        /// already holds an object of this type, that object is returned as is; otherwise a new
        /// wrapper bound to the node is stored in node.F. Repeated calls therefore return the same
        /// instance.
        /// </summary>
        internal static ImGearPagedTextXMPMetadata Load(ImGearMetadataTree tree)
        {
            ImGearMetadataTree node = tree.Children.FindFormat(Name);

            if (node != null)
            {
                if (node.F == null || !(node.F is ImGearPagedTextXMPMetadata))
                    node.F = new ImGearPagedTextXMPMetadata(node);
                return node.F as ImGearPagedTextXMPMetadata;
            }

            return null;
        }

        /// <summary>
        /// Rejects a wrapper whose node name differs from Name by throwing an unsupported-format
        /// error. Passing null only removes the existing node.
        /// </summary>
        internal static void Save(ImGearMetadataTree tree, ImGearPagedTextXMPMetadata value)
        {
            if (value != null && value.FormatNode.Name != Name)
                ImGearException.ThrowError(ImGearErrorCodes.ImG_UNSUPPORTED_FORMAT_ERROR, "Wrong XMP metadata format.");

            // Removal comes first, so the added node replaces any earlier one instead of sitting
            // beside it.
            tree.Children.Remove(Name);

            if (value != null)
                tree.Children.Add(value.FormatNode);
        }

        /// <summary>
        /// Gets/Sets MaxPageSize
        /// </summary>
        public ImGearXMPDimensions MaxPageSize
        {
            get { return GetDimensions("MaxPageSize"); }
            set { SetDimensions("MaxPageSize", value); }
        }
        /// <summary>
        /// Gets/Sets NPages
        /// </summary>
        public ImGearXMPInteger NPages
        {
            get { return GetValue("NPages"); }
            set { SetValue("NPages", value); }
        }
        /// <summary>
        /// Gets/Sets Fonts
        /// </summary>
        public ImGearXMPBag<ImGearXMPFont> Fonts
        {
            // Structured bag: the getter passes only the structure namespace, while the setter
            // also passes the suggested prefix.
            get { return GetBag<ImGearXMPFont>("Fonts", ImGearXMPFont.FONT_STRUCTURE_NAMESPACE); }
            set { SetBag<ImGearXMPFont>("Fonts", ImGearXMPFont.FONT_STRUCTURE_SUGGESTED_PREFIX, ImGearXMPFont.FONT_STRUCTURE_NAMESPACE, value); }
        }
        /// <summary>
        /// Gets/Sets Colorants
        /// </summary>
        public ImGearXMPSeq<ImGearXMPColorant> Colorants
        {
            // Colorants form a sequence, which is an ordered array, so element order is kept,
            // unlike in the Fonts bag.
            get { return GetSeq<ImGearXMPColorant>("Colorants", ImGearXMPColorant.COLORANTS_STRUCTURE_NAMESPACE); }
            set { SetSeq<ImGearXMPColorant>("Colorants", ImGearXMPColorant.COLORANTS_STRUCTURE_SUGGESTED_PREFIX, ImGearXMPColorant.COLORANTS_STRUCTURE_NAMESPACE, value); }
        }
        /// <summary>
        /// Gets/Sets PlateNames
        /// </summary>
        public ImGearXMPSeq<ImGearXMPString> PlateNames
        {
            get { return GetStringSeq("PlateNames"); }
            set { SetStringSeq("PlateNames", value); }
        }
    }
}
