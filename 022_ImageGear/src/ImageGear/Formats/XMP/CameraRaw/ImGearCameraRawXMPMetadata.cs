using ImageGear.Core;

namespace ImageGear.Formats.XMP.CameraRaw
{
    /// <summary>
    /// Camera Raw settings XMP metadata: the schema block of an XMP packet, found in the packet by its prefix.
    /// </summary>
    public class ImGearCameraRawXMPMetadata : ImGearXMPFormatMetadata
    {
        private static string Name = "crs";
        private static string Namespace = "http://ns.adobe.com/camera-raw-settings/1.0/";

        internal ImGearCameraRawXMPMetadata(ImGearMetadataTree tree)
            : base(tree)
        { }

        /// <summary>
        /// Creates empty Camera Raw settings metadata.
        /// </summary>
        public ImGearCameraRawXMPMetadata()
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
        internal static ImGearCameraRawXMPMetadata GetStructure(ImGearMetadataTree tree)
        {
            ImGearMetadataTree node = tree.Children.FindFormat(Name);

            if (node != null)
            {
                if (node.F == null || !(node.F is ImGearCameraRawXMPMetadata))
                    node.F = new ImGearCameraRawXMPMetadata(node);
                return node.F as ImGearCameraRawXMPMetadata;
            }

            return null;
        }

        /// <summary>
        /// Replaces the schema block of the packet; null removes it.
        /// </summary>
        internal static void SetStructure(ImGearMetadataTree tree, ImGearCameraRawXMPMetadata value)
        {
            tree.Children.Remove(Name);

            if (value != null)
                tree.Children.Add(value.FormatNode);
        }
    }
}
