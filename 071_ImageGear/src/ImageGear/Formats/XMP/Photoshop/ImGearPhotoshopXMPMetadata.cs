using System.Collections.Generic;
using ImageGear.Core;
using ResourceStrings = Resources.ResourceStrings;

namespace ImageGear.Formats.XMP.Photoshop
{
    /// <summary>
    /// Class representing Photoshop XMPMetadata
    /// </summary>
    public class ImGearPhotoshopXMPMetadata : ImGearXMPFormatMetadata
    {
        /// <summary>
        /// The prefix names the child node for this group. The lookup and the name check in
        /// SetPhotoshopOnTree compare against it.
        /// </summary>
        private static string namespacePrefix = ResourceStrings.sP();
        private static string namespaceUri = ResourceStrings.sp();

        #region Internal Methods

        internal ImGearPhotoshopXMPMetadata(ImGearMetadataTree tree)
            : base(tree)
        {
        }

        /// <summary>
        /// Constructor for ImGearPhotoshopXMPMetadata
        /// </summary>
        public ImGearPhotoshopXMPMetadata()
        {
        }

        /// <summary>
        /// Returns null when there is no Photoshop child. The wrapper on UserData is kept across
        /// calls and replaced only when it is null or of another type.
        /// </summary>
        internal static ImGearPhotoshopXMPMetadata GetPhotoshopFromTree(ImGearMetadataTree tree)
        {
            ImGearMetadataTree node = tree.Children.A(namespacePrefix);
            if (node != null)
            {
                if ((node.UserData == null) || (!(node.UserData is ImGearPhotoshopXMPMetadata)))
                    node.UserData = new ImGearPhotoshopXMPMetadata(node);

                return (node.UserData as ImGearPhotoshopXMPMetadata);
            }

            return null;
        }

        /// <summary>
        /// A metadata object rooted under another name throws before any change. Otherwise the
        /// existing child is removed first, so there is at most one node under this prefix. A null
        /// argument only clears it.
        /// </summary>
        internal static void SetPhotoshopOnTree(ImGearMetadataTree tree, ImGearPhotoshopXMPMetadata metadata)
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
        /// AuthorsPosition property. Default value is undefined
        /// </summary>
        public ImGearXMPString AuthorsPosition
        {
            // Each property maps to one named entry in this group's node. Getter and setter share
            // the key.
            get { return GetStringProperty(ResourceStrings.sl()); }
            set { SetStringProperty(ResourceStrings.sl(), value); }
        }

        /// <summary>
        /// CaptionWriter property. Default value is undefined
        /// </summary>
        public ImGearXMPString CaptionWriter
        {
            get { return GetStringProperty(ResourceStrings.sM()); }
            set { SetStringProperty(ResourceStrings.sM(), value); }
        }

        /// <summary>
        /// Category property. Default value is undefined
        /// </summary>
        public ImGearXMPString Category
        {
            get { return GetStringProperty(ResourceStrings.kt()); }
            set { SetStringProperty(ResourceStrings.kt(), value); }
        }

        /// <summary>
        /// City property. Default value is undefined
        /// </summary>
        public ImGearXMPString City
        {
            get { return GetStringProperty(ResourceStrings.Lf()); }
            set { SetStringProperty(ResourceStrings.Lf(), value); }
        }

        /// <summary>
        /// Country property. Default value is undefined
        /// </summary>
        public ImGearXMPString Country
        {
            get { return GetStringProperty(ResourceStrings.sm()); }
            set { SetStringProperty(ResourceStrings.sm(), value); }
        }

        /// <summary>
        /// Credit property. Default value is undefined
        /// </summary>
        public ImGearXMPString Credit
        {
            get { return GetStringProperty(ResourceStrings.LJ()); }
            set { SetStringProperty(ResourceStrings.LJ(), value); }
        }

        /// <summary>
        /// DateCreated property. Default value is undefined
        /// </summary>
        public ImGearXMPDate DateCreated
        {
            // DateCreated is read and written as a date value, not as text.
            get { return GetDateProperty(ResourceStrings.LB()); }
            set { SetDateProperty(ResourceStrings.LB(), value); }
        }

        /// <summary>
        /// Headline property. Default value is undefined
        /// </summary>
        public ImGearXMPString Headline
        {
            get { return GetStringProperty(ResourceStrings.Li()); }
            set { SetStringProperty(ResourceStrings.Li(), value); }
        }

        /// <summary>
        /// Instructions property. Default value is undefined
        /// </summary>
        public ImGearXMPString Instructions
        {
            get { return GetStringProperty(ResourceStrings.sN()); }
            set { SetStringProperty(ResourceStrings.sN(), value); }
        }

        /// <summary>
        /// Source property. Default value is undefined
        /// </summary>
        public ImGearXMPString Source
        {
            get { return GetStringProperty(ResourceStrings.Lj()); }
            set { SetStringProperty(ResourceStrings.Lj(), value); }
        }

        /// <summary>
        /// State property. Default value is undefined
        /// </summary>
        public ImGearXMPString State
        {
            get { return GetStringProperty(ResourceStrings.sn()); }
            set { SetStringProperty(ResourceStrings.sn(), value); }
        }

        /// <summary>
        /// SupplementalCategories property. Default value is undefined
        /// </summary>
        public ImGearXMPBag<ImGearXMPString> SupplementalCategories
        {
            // SupplementalCategories is an unordered bag of strings.
            get { return GetStringBag(ResourceStrings.sO()); }
            set { SetStringBag(ResourceStrings.sO(), value); }
        }

        /// <summary>
        /// TransmissionReference property. Default value is undefined
        /// </summary>
        public ImGearXMPString TransmissionReference
        {
            get { return GetStringProperty(ResourceStrings.so()); }
            set { SetStringProperty(ResourceStrings.so(), value); }
        }

        /// <summary>
        /// Urgency property. Default value is undefined
        /// </summary>
        public ImGearXMPInteger Urgency
        {
            // Urgency is stored as an integer entry.
            get { return GetIntegerProperty(ResourceStrings.ks()); }
            set { SetIntegerProperty(ResourceStrings.ks(), value); }
        }
    }
}
