using System;

using ImageGear.Core;

namespace ImageGear.Formats.XMP.DublinCore
{
    /// <summary>
    /// This metadata format allows to store Dublin Core XMP data.
    /// </summary>
    public class ImGearDublinCoreXMPMetadata
        : ImGearXMPFormatMetadata
    {
        #region Internals

        internal override String Uri
        {
            get
            {
                return ImGearDublinCoreXMPMetadata.m_NamespaceURI;
            }
        }

        internal override String Prefix
        {
            get
            {
                return ImGearDublinCoreXMPMetadata.m_PrefixUsedDefault;
            }
        }

        /// <summary>
        /// Wraps an existing child tree. FindMetadata uses this to attach the wrapper to a node it
        /// found.
        /// </summary>
        internal ImGearDublinCoreXMPMetadata(ImGearMetadataTree tree)
            : base(tree)
        { }

        /// <summary>
        /// Returns null when the tree has no child named by the Dublin Core namespace URI.
        /// </summary>
        internal static ImGearDublinCoreXMPMetadata FindMetadata(ImGearMetadataTree tree)
        {
            ImGearMetadataTree child = tree.Children.GetByName(ImGearDublinCoreXMPMetadata.m_NamespaceURI);

            if (child == null)
                return null;

            // The wrapper is cached in UserData and rebuilt only when UserData is empty or holds
            // another type, so lookups on the same node share one instance.
            if (child.UserData == null || (!(child.UserData is ImGearDublinCoreXMPMetadata)))
                child.UserData = new ImGearDublinCoreXMPMetadata(child);

            return child.UserData as ImGearDublinCoreXMPMetadata;
        }

        /// <summary>
        /// Any existing Dublin Core child is removed first. A null value leaves the tree without
        /// one.
        /// </summary>
        internal static void AttachMetadata(ImGearMetadataTree tree, ImGearDublinCoreXMPMetadata metadata)
        {
            // The name is validated before removal, so an argument that fails the check does not
            // change the tree.
            if (metadata != null && metadata.Tree.Name != m_NamespaceURI)
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.InvalidTreeNameMessage());

            tree.Children.Remove(m_NamespaceURI);

            if (metadata != null)
                tree.Children.Add(metadata.Tree);
        }

        #endregion Internals


        public ImGearDublinCoreXMPMetadata()
            : base()
        { }

        #region Tags Getters/Setters

        /// <summary>
        /// Reads the tag as an ordered sequence and wraps each string as a date. Returns null when
        /// the array is absent.
        /// </summary>
        internal new ImGearXMPSeq<ImGearXMPDate> ResolveNamespace(string tag)
        {
            string[] values = ReadPrefixedSequence(Prefix, ImGearXMPTagIDs.Seq, tag);

            if (values == null)
                return null;

            return new ImGearXMPSeq<ImGearXMPDate>(values);
        }

        /// <summary>
        /// Always writes an ordered sequence. A null value is passed on as a null array.
        /// </summary>
        internal void SetIntegerSeq(string tag, ImGearXMPSeq<ImGearXMPDate> value)
        {
            String[] aszVal = value == null ? null : value.ToStringArray();

            WritePrefixedSequence(Prefix, tag, ImGearXMPTagIDs.Seq, aszVal);
        }

        #endregion Tags Getters/Setters

        /// <summary>
        /// Gets/Sets the list of the person or organization who made contributions to the resource.
        /// </summary>
        public ImGearXMPBag<ImGearXMPString> Contributor
        {
            get
            {
                return GetStringBag(Resources.ResourceStrings.ContributorTag());
            }
            set
            {
                SetStringBag(Resources.ResourceStrings.ContributorTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the spatial or temporal topic of the resource.
        /// </summary>
        public ImGearXMPString Coverage
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.CoverageTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.CoverageTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the list of the person or organization who are responsible for making the resource.
        /// </summary>
        public ImGearXMPSeq<ImGearXMPString> Creator
        {
            get
            {
                // Reading accepts either an ordered or an unordered array. Writing through
                // WriteTextSeq always produces an ordered sequence.
                return GetStringSeqOrBag(Resources.ResourceStrings.CreatorTag());
            }
            set
            {
                WriteTextSeq(Resources.ResourceStrings.CreatorTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the relevant dates related to the resource.
        /// </summary>
        public ImGearXMPSeq<ImGearXMPDate> Date
        {
            get
            {
                // Dates are read only from an ordered sequence, through the local ResolveNamespace
                // overload.
                return ResolveNamespace(Resources.ResourceStrings.DateTag());
            }
            set
            {
                SetIntegerSeq(Resources.ResourceStrings.DateTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the explanation of the content of the resource.
        /// </summary>
        public ImGearXMPLangAlt Description
        {
            get
            {
                // Description, rights and title are language alternatives, so each can hold
                // several language variants of one text.
                return GetLangAlt(Resources.ResourceStrings.DescriptionTag());
            }
            set
            {
                SetLangAlt(Resources.ResourceStrings.DescriptionTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the file format used when saving the resource
        /// </summary>
        public ImGearXMPString Format
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.FormatTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.FormatTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the unique identifier or name of the asset. 
        /// </summary>
        public ImGearXMPString Identifier
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.IdentifierTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.IdentifierTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the list of the list of the languages used by the resource.
        /// </summary>
        public ImGearXMPBag<ImGearXMPString> Language
        {
            get
            {
                return GetStringBag(Resources.ResourceStrings.LanguageTag());
            }
            set
            {
                SetStringBag(Resources.ResourceStrings.LanguageTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the list of the publisher of the resource
        /// </summary>
        public ImGearXMPBag<ImGearXMPString> Publisher
        {
            get
            {
                return GetStringBag(Resources.ResourceStrings.PublisherTag());
            }
            set
            {
                SetStringBag(Resources.ResourceStrings.PublisherTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the list of the other resources that are related to this resource.
        /// </summary>
        public ImGearXMPBag<ImGearXMPString> Relation
        {
            get
            {
                return GetStringBag(Resources.ResourceStrings.RelationTag());
            }
            set
            {
                SetStringBag(Resources.ResourceStrings.RelationTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets a legal statement of the copyrights of the resource.
        /// </summary>
        public ImGearXMPLangAlt Rights
        {
            get
            {
                return GetLangAlt(Resources.ResourceStrings.RightsTag());
            }
            set
            {
                SetLangAlt(Resources.ResourceStrings.RightsTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the source of the resource.
        /// </summary>
        public ImGearXMPString Source
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.SourceTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.SourceTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the subjects (in other words, keywords) of the resource.
        /// </summary>
        public ImGearXMPBag<ImGearXMPString> Subject
        {
            get
            {
                return GetStringBag(Resources.ResourceStrings.SubjectTag());
            }
            set
            {
                SetStringBag(Resources.ResourceStrings.SubjectTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the name of the resource (asset).
        /// </summary>
        public ImGearXMPLangAlt Title
        {
            get
            {
                return GetLangAlt(Resources.ResourceStrings.TitleTag());
            }
            set
            {
                SetLangAlt(Resources.ResourceStrings.TitleTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the list of the content types of the resource.
        /// </summary>
        public ImGearXMPBag<ImGearXMPString> Type
        {
            get
            {
                // This property is backed by the content type tag, not by a tag named after the
                // property.
                return GetStringBag(Resources.ResourceStrings.ContentTypeTag());
            }
            set
            {
                SetStringBag(Resources.ResourceStrings.ContentTypeTag(), value);
            }
        }

        /// <summary>
        /// FindMetadata and AttachMetadata key the child tree by this value.
        /// </summary>
        private static string m_NamespaceURI = Resources.ResourceStrings.DublinCoreNamespaceUri();
        private static string m_PrefixUsedDefault = Resources.ResourceStrings.DublinCorePrefix();
    }
}
