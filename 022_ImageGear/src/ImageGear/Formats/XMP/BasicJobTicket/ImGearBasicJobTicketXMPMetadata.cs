using ImageGear.Core;

namespace ImageGear.Formats.XMP.BasicJobTicket
{
    /// <summary>
    /// XMP basic job ticket XMP metadata: the schema block of an XMP packet, found in the packet by its prefix.
    /// </summary>
    public class ImGearBasicJobTicketXMPMetadata : ImGearXMPFormatMetadata
    {
        private static string Name = "xmpBJ";
        private static string Namespace = "http://ns.adobe.com/xap/1.0/bj/";

        internal ImGearBasicJobTicketXMPMetadata(ImGearMetadataTree tree)
            : base(tree)
        { }

        /// <summary>
        /// Creates empty XMP basic job ticket metadata.
        /// </summary>
        public ImGearBasicJobTicketXMPMetadata()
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
        internal static ImGearBasicJobTicketXMPMetadata GetStructure(ImGearMetadataTree tree)
        {
            ImGearMetadataTree node = tree.Children.FindFormat(Name);

            if (node != null)
            {
                if (node.F == null || !(node.F is ImGearBasicJobTicketXMPMetadata))
                    node.F = new ImGearBasicJobTicketXMPMetadata(node);
                return node.F as ImGearBasicJobTicketXMPMetadata;
            }

            return null;
        }

        /// <summary>
        /// Replaces the schema block of the packet; null removes it.
        /// </summary>
        internal static void SetStructure(ImGearMetadataTree tree, ImGearBasicJobTicketXMPMetadata value)
        {
            tree.Children.Remove(Name);

            if (value != null)
                tree.Children.Add(value.FormatNode);
        }
    }
}
