/*
 * Exposes the rights management namespace as typed properties over a metadata tree node. Load
 * returns a wrapper cached on the namespace's node, and Save replaces that node with the one from
 * a given wrapper. The properties forward by name to base-class helpers for strings, a boolean and
 * a language alternative.
 */
using System.Collections.Generic;

using ImageGear.Core;

namespace ImageGear.Formats.XMP.RightsManagement
{
    /// <summary>
    /// XMP Rights Management format specific metadata.
    /// </summary>
    public class ImGearRightsManagementXMPMetadata : ImGearXMPFormatMetadata
    {
        /// <summary>
        /// Name serves both as the prefix and as the node name that Load and Save match.
        /// </summary>
        private static string Name = "xmpRights";
        private static string Namespace = "http://ns.adobe.com/xap/1.0/rights/";

        internal ImGearRightsManagementXMPMetadata(ImGearMetadataTree tree)
            : base(tree)
        { }

        /// <summary>
        /// This constructor creates into empty XMP Rights Management metadata
        /// </summary>
        public ImGearRightsManagementXMPMetadata()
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
        /// Returns null if the namespace node is absent; otherwise it reuses or creates the wrapper
        /// stored in node.F, so repeated loads return one instance.
        /// </summary>
        internal static ImGearRightsManagementXMPMetadata Load(ImGearMetadataTree tree)
        {
            ImGearMetadataTree node = tree.Children.FindFormat(Name);

            if (node != null)
            {
                if (node.F == null || !(node.F is ImGearRightsManagementXMPMetadata))
                    node.F = new ImGearRightsManagementXMPMetadata(node);
                return node.F as ImGearRightsManagementXMPMetadata;
            }

            return null;
        }

        /// <summary>
        /// Throws an unsupported-format error if the wrapper's node has a different name. Null
        /// removes the namespace. Otherwise the old node is removed and the new one added.
        /// </summary>
        internal static void Save(ImGearMetadataTree tree, ImGearRightsManagementXMPMetadata value)
        {
            if (value != null && value.FormatNode.Name != Name)
                ImGearException.ThrowError(ImGearErrorCodes.ImG_UNSUPPORTED_FORMAT_ERROR, "Wrong XMP metadata format.");

            tree.Children.Remove(Name);

            if (value != null)
                tree.Children.Add(value.FormatNode);
        }

        /// <summary>
        /// Gets/Sets Certificate
        /// </summary>
        public ImGearXMPString Certificate
        {
            get { return GetValueExpl("Certificate"); }
            set { SetValueExpl("Certificate", value); }
        }
        /// <summary>
        /// Gets/Sets Marked
        /// </summary>
        public ImGearXMPBoolean Marked
        {
            // Marked is read and written as a typed boolean through the boolean helpers.
            get { return GetBoolean("Marked"); }
            set { SetBoolean("Marked", value); }
        }
        /// <summary>
        /// Gets/Sets ProperName
        /// </summary>
        public ImGearXMPString ProperName
        {
            get { return GetValueExpl("ProperName"); }
            set { SetValueExpl("ProperName", value); }
        }
        /// <summary>
        /// Gets/Sets UsageTerms
        /// </summary>
        public ImGearXMPLangAlt UsageTerms
        {
            // UsageTerms is a language alternative, which in XMP holds one text per language.
            get { return GetLangAlt("UsageTerms"); }
            set { SetLangAlt("UsageTerms", value); }
        }
        /// <summary>
        /// Gets/Sets WebStatement
        /// </summary>
        public ImGearXMPString WebStatement
        {
            get { return GetValueExpl("WebStatement"); }
            set { SetValueExpl("WebStatement", value); }
        }       
    }
}
