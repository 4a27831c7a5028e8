using ImageGear.Core;

namespace ImageGear.Formats.XMP.Basic
{
    /// <summary>
    /// XMP basic XMP metadata: the schema block of an XMP packet, found in the packet by its prefix.
    /// </summary>
    public class ImGearBasicXMPMetadata : ImGearXMPFormatMetadata
    {
        private static string Name = "xmp";
        private static string Namespace = "http://ns.adobe.com/xap/1.0/";

        internal ImGearBasicXMPMetadata(ImGearMetadataTree tree)
            : base(tree)
        { }

        /// <summary>
        /// Creates empty XMP basic metadata.
        /// </summary>
        public ImGearBasicXMPMetadata()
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
        /// The schema block of the packet, or null when the packet has none. The wrapper is kept on the node, so
        /// repeated calls return the same object.
        /// </summary>
        internal static ImGearBasicXMPMetadata GetStructure(ImGearMetadataTree tree)
        {
            ImGearMetadataTree node = tree.Children.FindFormat(Name);

            if (node != null)
            {
                if (node.F == null || !(node.F is ImGearBasicXMPMetadata))
                    node.F = new ImGearBasicXMPMetadata(node);
                return node.F as ImGearBasicXMPMetadata;
            }

            return null;
        }

        /// <summary>
        /// Replaces the schema block of the packet; null removes it.
        /// </summary>
        internal static void SetStructure(ImGearMetadataTree tree, ImGearBasicXMPMetadata value)
        {
            tree.Children.Remove(Name);

            if (value != null)
                tree.Children.Add(value.FormatNode);
        }
    }
}
