/*
 * Represents a version entry that holds comments, a modifier, a version string, a modify date and
 * a nested resource event. AssignFields maps name/value fields onto these members and hands the
 * event value to the event type's Parse method. GetFields writes back the members that are set, in
 * a fixed order, or returns null when none is set.
 */
using System;

using System.Collections.Generic;

using ImageGear.Core;
using StructureField = A.StructureField;




namespace ImageGear.Formats.XMP.MediaManagement
{
    /// <summary>
    /// ImGearXMPVersion
    /// </summary>
    public class ImGearXMPVersion : ImGearXMPStructure
    {
        /// <summary>
        /// URI and short name that identify the version structure type.
        /// </summary>
        internal const string Namespace = "http://ns.adobe.com/xap/1.0/sType/Version#";
        internal const string Name = "stVer";

        #region Attributes

        ImGearXMPString comments;
        /// <summary>
        /// The trailing underscore is needed because event is a C# keyword; version_ follows the
        /// same pattern.
        /// </summary>
        ImGearXMPResourceEvent event_;
        ImGearXMPDate modifyDate;
        ImGearXMPString modifier;
        ImGearXMPString version_;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ImGearXMPVersion()
            : base()
        { }

        /// <summary>
        /// Passes the field array to the base constructor instead of calling AssignFields itself.
        /// </summary>
        internal ImGearXMPVersion(StructureField[] fieldsValues)
            : base(fieldsValues)
        { }

        /// <summary>
        /// Gets/Sets the "Comments" attribute.
        /// </summary>
        public ImGearXMPString Comments
        {
            get { return comments; }
            set { comments = value; }
        }

        /// <summary>
        /// Gets/Sets the "Event" attribute.
        /// </summary>
        public ImGearXMPResourceEvent Event
        {
            get { return event_; }
            set { event_ = value; }
        }

        /// <summary>
        /// Gets/Sets the "ModifyDate" attribute.
        /// </summary>
        public ImGearXMPDate ModifyDate
        {
            get { return modifyDate; }
            set { modifyDate = value; }
        }

        /// <summary>
        /// Gets/Sets the "Modifier" attribute.
        /// </summary>
        public ImGearXMPString Modifier
        {
            get { return modifier; }
            set { modifier = value; }
        }

        /// <summary>
        /// Gets/Sets the "Version" attribute.
        /// </summary>
        public ImGearXMPString Version
        {
            get { return version_; }
            set { version_ = value; }
        }

        internal override void SetValue(string value)
        { }

        /// <summary>
        /// Matches names exactly and case-sensitively and ignores unknown ones. A repeated name
        /// overwrites the earlier value. fieldsValues must not be null.
        /// </summary>
        internal override void AssignFields(StructureField[] fieldsValues)
        {
            for (int i = 0; i < fieldsValues.Length; ++i)
            {
                switch (fieldsValues[i].Property)
                {
                    case "comments":
                        comments = ImGearXMPString.Create(fieldsValues[i].Value);
                        break;

                    // The nested event arrives as a single string and is built by the event type's
                    // static Parse, not by its field-array constructor.
                    case "event":
                        event_ = ImGearXMPResourceEvent.Parse(fieldsValues[i].Value);
                        break;

                    case "modifyDate":
                        modifyDate = ImGearXMPDate.Create(fieldsValues[i].Value);
                        break;

                    case "modifier":
                        modifier = ImGearXMPString.Create(fieldsValues[i].Value);
                        break;

                    case "version":
                        version_ = ImGearXMPString.Create(fieldsValues[i].Value);
                        break;
                }
            }
        }

        /// <summary>
        /// Emits pairs in the order comments, event, modifyDate, modifier, version. For example, if
        /// only version and comments are set, the result is [comments, version].
        /// </summary>
        internal override StructureField[] GetFields()
        {
            List<StructureField> pairs = new List<StructureField>();

            if (comments != null)
                pairs.Add(new StructureField("comments", comments.Value.ToString()));

            // The nested event and the date are written through their own ToString; the string
            // fields go through Value.ToString.
            if (event_ != null)
                pairs.Add(new StructureField("event", event_.ToString()));

            if (modifyDate != null)
                pairs.Add(new StructureField("modifyDate", modifyDate.ToString()));

            if (modifier != null)
                pairs.Add(new StructureField("modifier", modifier.Value.ToString()));

            if (version_ != null)
                pairs.Add(new StructureField("version", version_.Value.ToString()));

            // With nothing set, the result is null rather than an empty array.
            if (pairs.Count > 0)
                return pairs.ToArray();
            else
                return null;
        }
    }
}
