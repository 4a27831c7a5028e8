using ImageGear.Core;
using ResourceStrings = Resources.ResourceStrings;

namespace ImageGear.Formats.XMP.MicrosoftPhoto
{
    /// <summary>
    /// Class representing Microsoft Photo XMPMetadata
    /// </summary>
    public class ImGearMicrosoftPhotoXMPMetadata : ImGearXMPFormatMetadata
    {
        /// <summary>
        /// The prefix and URI identify this group through the overrides below.
        /// </summary>
        private static string namespacePrefix = ResourceStrings.sx();
        private static string namespaceUri = ResourceStrings.sY();

        #region Internal Methods

        internal ImGearMicrosoftPhotoXMPMetadata(ImGearMetadataTree tree)
            : base(tree)
        {
        }

        /// <summary>
        /// Constructor for ImGearMicrosoftPhotoXMPMetadata
        /// </summary>
        public ImGearMicrosoftPhotoXMPMetadata()
        {
        }

        /// <summary>
        /// Unlike the other groups shown, this class has no static tree Get or Set helpers here.
        /// Only the prefix overrides link it to a node.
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
        /// CameraSerialNumber property. Default value is undefined
        /// </summary>
        public ImGearXMPString CameraSerialNumber
        {
            // Each property reads and writes one named entry. Getter and setter use the same key.
            get { return GetStringProperty(ResourceStrings.Hp()); }
            set { SetStringProperty(ResourceStrings.Hp(), value); }
        }

        /// <summary>
        /// DateAcquired property. Default value is undefined
        /// </summary>
        public ImGearXMPDate DateAcquired
        {
            get { return GetDateProperty(ResourceStrings.su()); }
            set { SetDateProperty(ResourceStrings.su(), value); }
        }

        /// <summary>
        /// FlashManufacturer property. Default value is undefined
        /// </summary>
        public ImGearXMPString FlashManufacturer
        {
            get { return GetStringProperty(ResourceStrings.sV()); }
            set { SetStringProperty(ResourceStrings.sV(), value); }
        }

        /// <summary>
        /// FlashModel property. Default value is undefined
        /// </summary>
        public ImGearXMPString FlashModel
        {
            get { return GetStringProperty(ResourceStrings.JK()); }
            set { SetStringProperty(ResourceStrings.JK(), value); }
        }

        /// <summary>
        /// LastKeywordIPTC property. Default value is undefined
        /// </summary>
        public ImGearXMPBag<ImGearXMPString> LastKeywordIPTC
        {
            // The keyword properties are unordered string bags.
            get { return GetStringBag(ResourceStrings.sv()); }
            set { SetStringBag(ResourceStrings.sv(), value); }
        }

        /// <summary>
        /// LastKeywordXMP property. Default value is undefined
        /// </summary>
        public ImGearXMPBag<ImGearXMPString> LastKeywordXMP
        {
            get { return GetStringBag(ResourceStrings.sW()); }
            set { SetStringBag(ResourceStrings.sW(), value); }
        }

        /// <summary>
        /// LensManufacturer property. Default value is undefined
        /// </summary>
        public ImGearXMPString LensManufacturer
        {
            get { return GetStringProperty(ResourceStrings.sw()); }
            set { SetStringProperty(ResourceStrings.sw(), value); }
        }

        /// <summary>
        /// LensModel property. Default value is undefined
        /// </summary>
        public ImGearXMPString LensModel
        {
            get { return GetStringProperty(ResourceStrings.sX()); }
            set { SetStringProperty(ResourceStrings.sX(), value); }
        }

        /// <summary>
        /// Rating property. Default value is undefined
        /// </summary>
        public ImGearXMPInteger Rating
        {
            // Rating is stored as an integer entry.
            get { return GetIntegerProperty(ResourceStrings.gF()); }
            set { SetIntegerProperty(ResourceStrings.gF(), value); }
        }
    }
}
