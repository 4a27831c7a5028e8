using ImageGear.Core;

namespace ImageGear.Formats.XMP.AdobePDF
{
    /// <summary>
    /// Adobe PDF XMP metadata: the schema block of an XMP packet, found in the packet by its prefix.
    /// </summary>
    public class ImGearAdobePDFXMPMetadata : ImGearXMPFormatMetadata
    {
        private static string Name = "pdf";
        private static string Namespace = "http://ns.adobe.com/pdf/1.3/";

        internal ImGearAdobePDFXMPMetadata(ImGearMetadataTree tree)
            : base(tree)
        { }

        /// <summary>
        /// Creates empty Adobe PDF metadata.
        /// </summary>
        public ImGearAdobePDFXMPMetadata()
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
        internal static ImGearAdobePDFXMPMetadata GetStructure(ImGearMetadataTree tree)
        {
            ImGearMetadataTree node = tree.Children.FindFormat(Name);

            if (node != null)
            {
                if (node.F == null || !(node.F is ImGearAdobePDFXMPMetadata))
                    node.F = new ImGearAdobePDFXMPMetadata(node);
                return node.F as ImGearAdobePDFXMPMetadata;
            }

            return null;
        }

        /// <summary>
        /// Replaces the schema block of the packet; null removes it.
        /// </summary>
        internal static void SetStructure(ImGearMetadataTree tree, ImGearAdobePDFXMPMetadata value)
        {
            tree.Children.Remove(Name);

            if (value != null)
                tree.Children.Add(value.FormatNode);
        }
    }
}
