/*
 * Exposes the rights-management XMP properties (certificate, marked flag, owner name, usage terms
 * and web statement) as typed accessors over one metadata tree node. Storage is delegated to the
 * ImGearXMPFormatMetadata helpers, keyed by ResourceStrings keys. GetRightsFromTree and
 * SetRightsOnTree attach an instance to the child node named by the namespace prefix. The getter
 * caches the wrapper in UserData, and the setter replaces the child node.
 */
using System.Collections.Generic;
using ImageGear.Core;
using ResourceStrings = Resources.ResourceStrings;

namespace ImageGear.Formats.XMP.RightsManagement
{
    /// <summary>
    /// Class representing Rights management XMPMetadata
    /// </summary>
    public class ImGearRightsManagementXMPMetadata : ImGearXMPFormatMetadata
    {
        /// <summary>
        /// Read once from ResourceStrings at type initialization; the prefix is also the child name
        /// looked up and replaced on a tree.
        /// </summary>
        private static string namespacePrefix = ResourceStrings.sk();
        private static string namespaceUri = ResourceStrings.sL();

        #region Internal Methods

        internal ImGearRightsManagementXMPMetadata(ImGearMetadataTree tree)
            : base(tree)
        {
        }

        /// <summary>
        /// Constructor for ImGearRightsManagementXMPMetadata
        /// </summary>
        public ImGearRightsManagementXMPMetadata()
        {
        }

        /// <summary>
        /// Returns null when Children.A yields no node for the prefix. A UserData that is missing
        /// or of another type is replaced by a new wrapper; otherwise the existing wrapper is
        /// returned, so callers share one instance per node.
        /// </summary>
        internal static ImGearRightsManagementXMPMetadata GetRightsFromTree(ImGearMetadataTree tree)
        {
            ImGearMetadataTree node = tree.Children.A(namespacePrefix);
            if (node != null)
            {
                if ((node.UserData == null) || (!(node.UserData is ImGearRightsManagementXMPMetadata)))
                    node.UserData = new ImGearRightsManagementXMPMetadata(node);

                return (node.UserData as ImGearRightsManagementXMPMetadata);
            }

            return null;
        }

        /// <summary>
        /// The root name is compared with the prefix before Remove is called. The old child is then
        /// removed and the new root added. With null metadata, only the removal happens.
        /// </summary>
        internal static void SetRightsOnTree(ImGearMetadataTree tree, ImGearRightsManagementXMPMetadata metadata)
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

        /// <summary>
        /// Returns the shared static values, so every instance reports the same prefix and URI.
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
        /// Certificate property. Default value is undefined
        /// </summary>
        public ImGearXMPString Certificate
        {
            // Each property is a pass-through to the base helper for its value type under its own
            // key; nothing is cached or validated here.
            get { return GetStringProperty(ResourceStrings.sI()); }
            set { SetStringProperty(ResourceStrings.sI(), value); }
        }

        /// <summary>
        /// Marked property. Default value is undefined
        /// </summary>
        public ImGearXMPBoolean Marked
        {
            get { return GetBooleanProperty(ResourceStrings.si()); }
            set { SetBooleanProperty(ResourceStrings.si(), value); }
        }

        /// <summary>
        /// ProperName property. Default value is undefined
        /// </summary>
        public ImGearXMPString ProperName
        {
            get { return GetStringProperty(ResourceStrings.sJ()); }
            set { SetStringProperty(ResourceStrings.sJ(), value); }
        }

        /// <summary>
        /// UsageTerms property. Default value is undefined
        /// </summary>
        public ImGearXMPLangAlt UsageTerms
        {
            // UsageTerms uses the language-alternative helpers, so one key can hold several
            // localized texts.
            get { return GetLangAlt(ResourceStrings.sj()); }
            set { SetLangAlt(ResourceStrings.sj(), value); }
        }

        /// <summary>
        /// WebStatement property. Default value is undefined
        /// </summary>
        public ImGearXMPString WebStatement
        {
            get { return GetStringProperty(ResourceStrings.sK()); }
            set { SetStringProperty(ResourceStrings.sK(), value); }
        }
    }
}
