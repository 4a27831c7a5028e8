/*
 * Exposes the photoshop namespace as typed properties over a metadata tree node. Load returns a
 * wrapper for that namespace's node, cached on the node so repeated loads share one object. Save
 * swaps a wrapper's node into a tree in place of any earlier one. Most properties are explicit
 * strings; DateCreated is a date, SupplementalCategories is a string bag and Urgency is an
 * integer, each routed to the matching base-class helper by its property name.
 */
using System.Collections.Generic;

using ImageGear.Core;

namespace ImageGear.Formats.XMP.Photoshop
{
    /// <summary>
    /// XMP Photoshop format specific metadata.
    /// </summary>
    public class ImGearPhotoshopXMPMetadata : ImGearXMPFormatMetadata
    {
        /// <summary>
        /// Name is used exactly as written, mixed case included, both as the prefix and as the node
        /// name matched by Load and Save.
        /// </summary>
        private static string Name = "PhotoShop";
        private static string Namespace = "http://ns.adobe.com/photoshop/1.0/";

        internal ImGearPhotoshopXMPMetadata(ImGearMetadataTree tree)
            : base(tree)
        { }

        /// <summary>
        /// This constructor creates into empty XMP Photoshop metadata
        /// </summary>
        public ImGearPhotoshopXMPMetadata()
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
        /// Returns null when the tree has no child format node named Name.
        /// </summary>
        internal static ImGearPhotoshopXMPMetadata Load(ImGearMetadataTree tree)
        {
            ImGearMetadataTree node = tree.Children.FindFormat(Name);

            if (node != null)
            {
                // A cached object of another type in node.F is replaced by a fresh wrapper, so the
                // cast below never yields null inside this branch.
                if (node.F == null || !(node.F is ImGearPhotoshopXMPMetadata))
                    node.F = new ImGearPhotoshopXMPMetadata(node);
                return node.F as ImGearPhotoshopXMPMetadata;
            }

            return null;
        }
        
        /// <summary>
        /// Passing null removes the namespace from the tree. Passing a wrapper whose node carries a
        /// different name throws before anything is removed, so the tree is left untouched on that
        /// error.
        /// </summary>
        internal static void Save(ImGearMetadataTree tree, ImGearPhotoshopXMPMetadata value)
        {
            if (value != null && value.FormatNode.Name != Name)
                ImGearException.ThrowError(ImGearErrorCodes.ImG_UNSUPPORTED_FORMAT_ERROR, "Wrong XMP metadata format.");

            // Removing first keeps a second node for the same namespace from accumulating on each
            // save.
            tree.Children.Remove(Name);

            if (value != null)
                tree.Children.Add(value.FormatNode);
        }

        /// <summary>
        /// Gets/Sets AuthorsPosition
        /// </summary>
        public ImGearXMPString AuthorsPosition
        {
            // Each string property passes its own name as the key to GetValueExpl and
            // SetValueExpl; the getter and setter literals must match.
            get { return GetValueExpl("AuthorsPosition"); }
            set { SetValueExpl("AuthorsPosition", value); }
        }
        /// <summary>
        /// Gets/Sets CaptionWriter
        /// </summary>
        public ImGearXMPString CaptionWriter
        {
            get { return GetValueExpl("CaptionWriter"); }
            set { SetValueExpl("CaptionWriter", value); }
        }
        /// <summary>
        /// Gets/Sets Category
        /// </summary>
        public ImGearXMPString Category
        {
            get { return GetValueExpl("Category"); }
            set { SetValueExpl("Category", value); }
        }
        /// <summary>
        /// Gets/Sets City
        /// </summary>
        public ImGearXMPString City
        {
            get { return GetValueExpl("City"); }
            set { SetValueExpl("City", value); }
        }
        /// <summary>
        /// Gets/Sets Country
        /// </summary>
        public ImGearXMPString Country
        {
            get { return GetValueExpl("Country"); }
            set { SetValueExpl("Country", value); }
        }
        /// <summary>
        /// Gets/Sets Credit
        /// </summary>
        public ImGearXMPString Credit
        {
            get { return GetValueExpl("Credit"); }
            set { SetValueExpl("Credit", value); }
        }
        /// <summary>
        /// Gets/Sets DateCreated
        /// </summary>
        public ImGearXMPDate DateCreated
        {
            // DateCreated goes through the date helpers, so it is stored as a typed date rather
            // than as free text.
            get { return GetDate("DateCreated"); }
            set { SetDate("DateCreated", value); }
        }
        /// <summary>
        /// Gets/Sets Headline
        /// </summary>
        public ImGearXMPString Headline
        {
            get { return GetValueExpl("Headline"); }
            set { SetValueExpl("Headline", value); }
        }
        /// <summary>
        /// Gets/Sets Instructions
        /// </summary>
        public ImGearXMPString Instructions
        {
            get { return GetValueExpl("Instructions"); }
            set { SetValueExpl("Instructions", value); }
        }
        /// <summary>
        /// Gets/Sets Source
        /// </summary>
        public ImGearXMPString Source
        {
            get { return GetValueExpl("Source"); }
            set { SetValueExpl("Source", value); }
        }
        /// <summary>
        /// Gets/Sets State
        /// </summary>
        public ImGearXMPString State
        {
            get { return GetValueExpl("State"); }
            set { SetValueExpl("State", value); }
        }
        /// <summary>
        /// Gets/Sets SupplementalCategories
        /// </summary>
        public ImGearXMPBag<ImGearXMPString> SupplementalCategories
        {
            // Supplemental categories form an unordered string bag, read and written as a whole
            // collection.
            get { return GetStringBag("SupplementalCategories"); }
            set { SetStringBag("SupplementalCategories", value); }
        }
        /// <summary>
        /// Gets/Sets TransmissionReference
        /// </summary>
        public ImGearXMPString TransmissionReference
        {
            get { return GetValueExpl("TransmissionReference"); }
            set { SetValueExpl("TransmissionReference", value); }
        }
        /// <summary>
        /// Gets/Sets Urgency
        /// </summary>
        public ImGearXMPInteger Urgency
        {
            // Urgency is the only integer property here and uses GetValue and SetValue instead of
            // the Expl string helpers.
            get { return GetValue("Urgency"); }
            set { SetValue("Urgency", value); }
        }
    }
}
