/*
 * Represents one entry of the Dynamic Media ContributedMedia bag, read through GetStructBag and
 * written through SetStructBag. It holds six optional members: a path, a track, a start time, a
 * duration, a managed flag and a web statement. ApplyEntries parses named struct fields into the
 * members. BuildEntries rebuilds fields only from the members that are not null.
 */
using System;
using System.Collections.Generic;

using App.ByteConversion;
using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Formats.XMP.DynamicMedia
{
    public class ImGearXMPMedia
        : ImGearXMPStructure
    {
        /// <summary>
        /// Namespace URI and prefix literals for this structure type.
        /// </summary>
        internal const string MediaNamespaceUri = "http://ns.adobe.com/xmp/1.0/DynamicMedia/";
        internal const string MediaPrefix = "xmpDM";

        public ImGearXMPMedia()
            : base()
        { }

        public ImGearXMPString Path
        {
            get
            {
                return m_Path;
            }
            set
            {
                m_Path = value;
            }
        }
        public ImGearXMPString Track
        {
            get
            {
                return m_Track;
            }
            set
            {
                m_Track = value;
            }
        }
        /// <summary>
        /// Parsed with ImGearXMPTime.ParseTime, sharing the StartTime tag string that
        /// ImGearXMPMarker also matches.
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
        /// <summary>
        /// Parsed with ImGearXMPBoolean.FromString and written back as its Value text.
        /// </summary>
        public ImGearXMPBoolean Managed
        {
            get
            {
                return m_Managed;
            }
            set
            {
                m_Managed = value;
            }
        }
        public ImGearXMPString WebStatement
        {
            get
            {
                return m_WebStatement;
            }
            set
            {
                m_WebStatement = value;
            }
        }

        /// <summary>
        /// Null members mean the field is absent from the struct.
        /// </summary>
        private ImGearXMPString m_Path;
        private ImGearXMPString m_Track;
        private ImGearXMPTime m_StartTime;
        private ImGearXMPTime m_Duration;
        private ImGearXMPBoolean m_Managed;
        private ImGearXMPString m_WebStatement;

        /// <summary>
        /// Empty override: values come only through ApplyEntries or the setters.
        /// </summary>
        internal override void ApplyRawValue(string tagName)
        {
            // nothing
        }

        internal ImGearXMPMedia(StructField[] properties)
            : base(properties)
        { }

        /// <summary>
        /// Each field name is matched against the six tag strings, and the field is parsed with the
        /// type noted per branch. Unmatched names are dropped silently, and a duplicated tag keeps
        /// its last value. properties must be non-null.
        /// </summary>
        internal override void ApplyEntries(StructField[] properties)
        {
            // process all children
            for (int i = 0; i < properties.Length; i++)
            {
                StructField prop = properties[i];
                string name = prop.Name;
                if (name == Resources.ResourceStrings.PathTag()) // String
                    m_Path = ImGearXMPString.FromString(properties[i].Value);
                else if (name == Resources.ResourceStrings.TrackTag()) // String
                    m_Track = ImGearXMPString.FromString(properties[i].Value);
                else if (name == Resources.ResourceStrings.StartTimeTag()) // Time
                    m_StartTime = ImGearXMPTime.ParseTime(properties[i].Value);
                else if (name == Resources.ResourceStrings.DurationTag()) // Time
                    m_Duration = ImGearXMPTime.ParseTime(properties[i].Value);
                else if (name == Resources.ResourceStrings.ManagedTag()) // Boolean
                    m_Managed = ImGearXMPBoolean.FromString(properties[i].Value);
                else if (name == Resources.ResourceStrings.WebStatementTag()) // String
                    m_WebStatement = ImGearXMPString.FromString(properties[i].Value);
            }
        }

        /// <summary>
        /// gets media properties
        /// </summary>
        internal override StructField[] BuildEntries()
        {
            // Output order is fixed as Path, Track, StartTime, Duration, Managed, WebStatement,
            // whatever order the fields had when read.
            List<StructField> paramList = new List<StructField>();
            if (m_Path != null)
                paramList.Add(new StructField(Resources.ResourceStrings.PathTag(), m_Path.Value.ToString()));

            if (m_Track != null)
                paramList.Add(new StructField(Resources.ResourceStrings.TrackTag(), m_Track.Value.ToString()));

            if (m_StartTime != null)
                paramList.Add(new StructField(Resources.ResourceStrings.StartTimeTag(), m_StartTime.Value.ToString()));

            if (m_Duration != null)
                paramList.Add(new StructField(Resources.ResourceStrings.DurationTag(), m_Duration.Value.ToString()));

            if (m_Managed != null)
                paramList.Add(new StructField(Resources.ResourceStrings.ManagedTag(), m_Managed.Value.ToString()));

            if (m_WebStatement != null)
                paramList.Add(new StructField(Resources.ResourceStrings.WebStatementTag(), m_WebStatement.Value.ToString()));

            // If every member is null the result is null. For example, an entry with only Path set
            // returns a single Path field.
            if (paramList.Count > 0)
                return paramList.ToArray();

            return null;
        }
    }
}
