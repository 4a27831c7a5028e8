/*
 * Holds a version entry (comments, a nested resource event, a modify date, the modifier and a
 * version string) and converts it to and from StructField arrays. LoadAttributes compares each
 * entry's A member against five ResourceStrings keys. It hands the event entry to
 * ImGearXMPResourceEvent.ParseEvent and converts the other entries with FromString. ToAttributes
 * writes the fields that are not null back in the same order, with the nested event written
 * through its ToString.
 */
using System;
using System.Collections.Generic;
using App.ByteConversion;
using ResourceStrings = Resources.ResourceStrings;

namespace ImageGear.Formats.XMP.MediaManagement
{
    /// <summary>
    /// Class representing XMPVersion
    /// </summary>
    public class ImGearXMPVersion : ImGearXMPStructure
    {
        /// <summary>
        /// Namespace URI and type prefix that identify the version structure; both are compile-time
        /// constants visible across the assembly.
        /// </summary>
        internal const string VersionNamespaceUri = "http://ns.adobe.com/xap/1.0/sType/Version#";
        internal const string VersionTypeName = "stVer";
        /// <summary>
        /// All five fields start null; null fields are left out of ToAttributes, and the setters
        /// can put a field back to null.
        /// </summary>
        private ImGearXMPString comments;
        private ImGearXMPResourceEvent resourceEvent;
        private ImGearXMPDate modifyDate;
        private ImGearXMPString modifier;
        private ImGearXMPString version;
        /// <summary>
        /// Constructor for ImGearXMPVersion
        /// </summary>
        public ImGearXMPVersion()
        {
        }

        #region Public Properties
        /// <summary>
        /// Get and set Comments of ImGearXMPVersion
        /// </summary>
        public ImGearXMPString Comments
        {
            get { return comments; }
            set { comments = value; }
        }

        /// <summary>
        /// Get and set Event of ImGearXMPVersion
        /// </summary>
        public ImGearXMPResourceEvent Event
        {
            get { return resourceEvent; }
            set { resourceEvent = value; }
        }
        /// <summary>
        /// Get and set Modify Date of ImGearXMPVersion
        /// </summary>
        public ImGearXMPDate ModifyDate
        {
            get { return modifyDate; }
            set { modifyDate = value; }
        }
        /// <summary>
        /// Get and set Modifier of ImGearXMPVersion
        /// </summary>
        public ImGearXMPString Modifier
        {
            get { return modifier; }
            set { modifier = value; }
        }
        /// <summary>
        /// Get and set Version of ImGearXMPVersion
        /// </summary>
        public ImGearXMPString Version
        {
            get { return version; }
            set { version = value; }
        }
        #endregion Public Properties

        #region Internal Methods
        internal override void LoadValue(string value)
        {
        }

        /// <summary>
        /// Hands the fields to the base constructor and does no work of its own.
        /// </summary>
        internal ImGearXMPVersion(StructField[] fields)
            : base(fields)
        {
        }

        /// <summary>
        /// Entries are handled in array order, so a repeated key keeps its last value, and unknown
        /// keys are skipped. Fields are not cleared first. For example, an array holding only an
        /// mA() entry replaces comments and leaves the other four fields untouched. A null array
        /// throws at fields.Length.
        /// </summary>
        internal override void LoadAttributes(StructField[] fields)
        {
            int i = 0;
            for (i = 0; i < fields.Length; i++)
            {
                string name = fields[i].A;
                if (name == ResourceStrings.mA())
                    this.comments = ImGearXMPString.FromString(fields[i].a);
                else if (name == ResourceStrings.TF())
                    this.resourceEvent = ImGearXMPResourceEvent.ParseEvent(fields[i].a);
                else if (name == ResourceStrings.Tf())
                    this.modifyDate = ImGearXMPDate.FromString(fields[i].a);
                else if (name == ResourceStrings.TG())
                    this.modifier = ImGearXMPString.FromString(fields[i].a);
                else if (name == ResourceStrings.fr())
                    this.version = ImGearXMPString.FromString(fields[i].a);
            }
        }

        /// <summary>
        /// Writes comments, event, modify date, modifier and version in that order, skipping null
        /// fields. Returns null rather than an empty array when nothing is set.
        /// </summary>
        internal override StructField[] ToAttributes()
        {
            List<StructField> list = new List<StructField>();

            if (this.comments != null)
                list.Add(new StructField(ResourceStrings.mA(), this.comments.Value.ToString()));
            if (this.resourceEvent != null)
                list.Add(new StructField(ResourceStrings.TF(), this.resourceEvent.ToString()));
            if (this.modifyDate != null)
                list.Add(new StructField(ResourceStrings.Tf(), this.modifyDate.ToString()));
            if (this.modifier != null)
                list.Add(new StructField(ResourceStrings.TG(), this.modifier.Value.ToString()));
            if (this.version != null)
                list.Add(new StructField(ResourceStrings.fr(), this.version.Value.ToString()));

            if (list.Count > 0)
                return list.ToArray();

            return null;
        }
    }
    #endregion Internal Methods
}
