/*
 * Exposes the properties of one photo metadata namespace as typed accessors over a metadata tree
 * node. Each property forwards to a base-class helper keyed by the property name, and the helper
 * is chosen by type: explicit string, date, string bag or integer. Prefix and Uri give the base
 * class the short name and namespace URI for this schema.
 */
using ImageGear.Core;

namespace ImageGear.Formats.XMP.MicrosoftPhoto
{
    /// <summary>
    /// XMP MicrosoftPhoto format specific metadata.
    /// </summary>
    public class ImGearMicrosoftPhotoXMPMetadata : ImGearXMPFormatMetadata
    {
        /// <summary>
        /// Name doubles as the namespace prefix returned by Prefix.
        /// </summary>
        private static string Name = "xmp";
        private static string Namespace = "http://ns.microsoft.com/photo/1.0";

        /// <summary>
        /// Wraps an existing tree node; the public constructor starts with empty metadata instead.
        /// </summary>
        internal ImGearMicrosoftPhotoXMPMetadata(ImGearMetadataTree tree)
            : base(tree)
        { }

        /// <summary>
        /// This constructor creates into empty XMP MicrosoftPhoto metadata
        /// </summary>
        public ImGearMicrosoftPhotoXMPMetadata()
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
        /// Gets/Sets CameraSerialNumber
        /// </summary>
        public ImGearXMPString CameraSerialNumber
        {
            // The getter and setter share one literal key, so the two must stay identical or reads
            // and writes would address different properties.
            get { return GetValueExpl("CameraSerialNumber"); }
            set { SetValueExpl("CameraSerialNumber", value); }
        }
        /// <summary>
        /// Gets/Sets DateAcquired
        /// </summary>
        public ImGearXMPDate DateAcquired
        {
            // DateAcquired uses the date helpers, so it is read and written as a typed date rather
            // than as raw text.
            get { return GetDate("DateAcquired"); }
            set { SetDate("DateAcquired", value); }
        }
        /// <summary>
        /// Gets/Sets FlashManufacturer
        /// </summary>
        public ImGearXMPString FlashManufacturer
        {
            get { return GetValueExpl("FlashManufacturer"); }
            set { SetValueExpl("FlashManufacturer", value); }
        }
        /// <summary>
        /// Gets/Sets FlashModel
        /// </summary>
        public ImGearXMPString FlashModel
        {
            get { return GetValueExpl("FlashModel"); }
            set { SetValueExpl("FlashModel", value); }
        }
        /// <summary>
        /// Gets/Sets LastKeywordIPTC
        /// </summary>
        public ImGearXMPBag<ImGearXMPString> LastKeywordIPTC
        {
            // Keyword lists are bags, which in XMP are unordered collections; the two lists use
            // separate keys.
            get { return GetStringBag("LastKeywordIPTC"); }
            set { SetStringBag("LastKeywordIPTC", value); }
        }
        /// <summary>
        /// Gets/Sets LastKeywordXMP
        /// </summary>
        public ImGearXMPBag<ImGearXMPString> LastKeywordXMP
        {
            get { return GetStringBag("LastKeywordXMP"); }
            set { SetStringBag("LastKeywordXMP", value); }
        }
        /// <summary>
        /// Gets/Sets LensManufacturer
        /// </summary>
        public ImGearXMPString LensManufacturer
        {
            get { return GetValueExpl("LensManufacturer"); }
            set { SetValueExpl("LensManufacturer", value); }
        }
        /// <summary>
        /// Gets/Sets LensModel
        /// </summary>
        public ImGearXMPString LensModel
        {
            get { return GetValueExpl("LensModel"); }
            set { SetValueExpl("LensModel", value); }
        }
        /// <summary>
        /// Gets/Sets Rating
        /// </summary>
        public ImGearXMPInteger Rating
        {
            // Rating goes through the integer helpers GetValue and SetValue, unlike the string
            // properties, which use the Expl variants.
            get { return GetValue("Rating"); }
            set { SetValue("Rating", value); }
        }
    }
}
