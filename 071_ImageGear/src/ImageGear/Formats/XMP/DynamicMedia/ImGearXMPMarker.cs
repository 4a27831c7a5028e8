/*
 * Represents one element of the Dynamic Media Markers sequence, read through GetStructSeq and
 * written through SetStructSeq. It holds seven optional members: two times and five strings.
 * ApplyEntries fills the members from named struct fields. BuildEntries turns the members that are
 * set back into fields, in a fixed order. A null member means the field is absent, so clearing a
 * property drops that field on the next write.
 */
using System;
using System.Collections.Generic;

using App.ByteConversion;
using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Formats.XMP.DynamicMedia
{
    public class ImGearXMPMarker
        : ImGearXMPStructure
    {
        /// <summary>
        /// Namespace URI and prefix literals kept alongside this structure type.
        /// </summary>
        internal const string MarkerNamespaceUri = "http://ns.adobe.com/xmp/1.0/DynamicMedia/";
        internal const string MarkerPrefix = "xmpDM";

        public ImGearXMPMarker()
            : base()
        { }

        /// <summary>
        /// Position of the marker. It is read with ImGearXMPTime.ParseTime and written as its Value
        /// text.
        /// </summary>
        public ImGearXMPTime StartTime
        {
            get
            {
                return m_StartTime;
            }
            set
            {
                m_StartTime = value;
            }
        }
        /// <summary>
        /// Length of the marked span, using the same time form as StartTime.
        /// </summary>
        public ImGearXMPTime Duration
        {
            get
            {
                return m_Duration;
            }
            set
            {
                m_Duration = value;
            }
        }
        public ImGearXMPString Comment
        {
            get
            {
                return m_Comment;
            }
            set
            {
                m_Comment = value;
            }
        }
        public ImGearXMPString Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }
        public ImGearXMPString Location
        {
            get
            {
                return m_Location;
            }
            set
            {
                m_Location = value;
            }
        }
        public ImGearXMPString Target
        {
            get
            {
                return m_Target;
            }
            set
            {
                m_Target = value;
            }
        }
        /// <summary>
        /// This is the marker's own Type field and is separate from the metadata class's
        /// content-type bag.
        /// </summary>
        public ImGearXMPString Type
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }

        /// <summary>
        /// Each member stays null until it is set or parsed, and null members are omitted by
        /// BuildEntries.
        /// </summary>
        private ImGearXMPTime m_StartTime;
        private ImGearXMPTime m_Duration;
        private ImGearXMPString m_Comment;
        private ImGearXMPString m_Name;
        private ImGearXMPString m_Location;
        private ImGearXMPString m_Target;
        private ImGearXMPString m_Type;

        /// <summary>
        /// Empty override: this structure's data comes only from named fields.
        /// </summary>
        internal override void ApplyRawValue(string tagName)
        {
            // nothing
        }

        internal ImGearXMPMarker(StructField[] properties)
            : base(properties)
        { }

        /// <summary>
        /// The loop tests each field name against the seven tag strings in order and takes the
        /// first match. Unknown names are ignored, and a repeated tag overwrites the earlier value.
        /// Time tags go through ParseTime, and the rest go through ImGearXMPString.FromString.
        /// properties must be non-null.
        /// </summary>
        internal override void ApplyEntries(StructField[] properties)
        {
            // process all children
            for (int i = 0; i < properties.Length; i++)
            {
                StructField prop = properties[i];
                string name = prop.Name;
                if (name == Resources.ResourceStrings.StartTimeTag()) // time
                    m_StartTime = ImGearXMPTime.ParseTime(properties[i].Value);
                else if (name == Resources.ResourceStrings.DurationTag()) // time
                    m_Duration = ImGearXMPTime.ParseTime(properties[i].Value);
                else if (name == Resources.ResourceStrings.CommentTag()) // string
                    m_Comment = ImGearXMPString.FromString(properties[i].Value);
                else if (name == Resources.ResourceStrings.NameTag()) // string
                    m_Name = ImGearXMPString.FromString(properties[i].Value);
                else if (name == Resources.ResourceStrings.LocationTag()) // string
                    m_Location = ImGearXMPString.FromString(properties[i].Value);
                else if (name == Resources.ResourceStrings.TargetTag()) // string
                    m_Target = ImGearXMPString.FromString(properties[i].Value);
                else if (name == Resources.ResourceStrings.TypeTag()) // string
                    m_Type = ImGearXMPString.FromString(properties[i].Value);
            }
        }

        /// <summary>
        /// gets marker properties
        /// </summary>
        internal override StructField[] BuildEntries()
        {
            // Fields are emitted in the order StartTime, Duration, Comment, Name, Location,
            // Target, Type. Each value is the member's Value.ToString(). For example, a marker
            // with only Name and StartTime gives two fields, with StartTime first.
            List<StructField> paramList = new List<StructField>();
            if (m_StartTime != null)
                paramList.Add(new StructField(Resources.ResourceStrings.StartTimeTag(), m_StartTime.Value.ToString()));

            if (m_Duration != null)
                paramList.Add(new StructField(Resources.ResourceStrings.DurationTag(), m_Duration.Value.ToString()));

            if (m_Comment != null)
                paramList.Add(new StructField(Resources.ResourceStrings.CommentTag(), m_Comment.Value.ToString()));

            if (m_Name != null)
                paramList.Add(new StructField(Resources.ResourceStrings.NameTag(), m_Name.Value.ToString()));

            if (m_Location != null)
                paramList.Add(new StructField(Resources.ResourceStrings.LocationTag(), m_Location.Value.ToString()));

            if (m_Target != null)
                paramList.Add(new StructField(Resources.ResourceStrings.TargetTag(), m_Target.Value.ToString()));

            if (m_Type != null)
                paramList.Add(new StructField(Resources.ResourceStrings.TypeTag(), m_Type.Value.ToString()));

            // When no member is set the result is null, not an empty array.
            if (paramList.Count > 0)
                return paramList.ToArray();

            return null;
        }
    }
}
