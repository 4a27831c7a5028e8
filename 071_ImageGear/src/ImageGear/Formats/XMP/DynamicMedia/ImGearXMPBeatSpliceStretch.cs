/*
 * Holds the beat splice stretch parameters that the Dynamic Media metadata exposes as
 * BeatSpliceParams, as three optional values: a boolean, a real and a time. On reading,
 * ApplyEntries turns the struct's named fields into private members. On writing, BuildEntries
 * turns those members back into fields, and the metadata class passes them to SetStructValue. A
 * null member counts as absent.
 */
using System.Collections.Generic;

using App.ByteConversion;
using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Formats.XMP.DynamicMedia
{
    public class ImGearXMPBeatSpliceStretch
        : ImGearXMPStructure
    {
        internal const string BeatSpliceStretchNamespaceUri = "http://ns.adobe.com/xmp/1.0/DynamicMedia/";
        internal const string BeatSpliceStretchPrefix = "xmpDM";

        public ImGearXMPBeatSpliceStretch()
            : base()
        { }

        /// <summary>
        /// Null means unset, and BuildEntries writes no field for it.
        /// </summary>
        public ImGearXMPBoolean UseFileBeatsMarker
        {
            get
            {
                return m_UseFileBeatsMarker;
            }
            set
            {
                m_UseFileBeatsMarker = value;
            }
        }
        public ImGearXMPReal RiseInDecibel
        {
            get
            {
                return m_RiseInDecibel;
            }
            set
            {
                m_RiseInDecibel = value;
            }
        }
        public ImGearXMPTime RiseInTimeDuration
        {
            get
            {
                return m_RiseInTimeDuration;
            }
            set
            {
                m_RiseInTimeDuration = value;
            }
        }

        private ImGearXMPBoolean m_UseFileBeatsMarker;
        private ImGearXMPReal m_RiseInDecibel;
        private ImGearXMPTime m_RiseInTimeDuration;

        /// <summary>
        /// Empty override: values arrive only through ApplyEntries or the property setters.
        /// </summary>
        internal override void ApplyRawValue(string tagName)
        {
            // nothing
        }

        /// <summary>
        /// The metadata class calls this only after GetStructFields returned a non-null array.
        /// </summary>
        internal ImGearXMPBeatSpliceStretch(StructField[] properties)
            : base(properties)
        { }

        /// <summary>
        /// Each field name is compared with the resource tag strings, and its value goes through
        /// the parser for that type. Names matching no tag are skipped, and when a tag repeats, the
        /// last one wins. properties must not be null because its Length is read directly.
        /// </summary>
        internal override void ApplyEntries(StructField[] properties)
        {
            // process all children
            for (int i = 0; i < properties.Length; i++)
            {
                StructField prop = properties[i];
                string name = prop.Name;
                if (name == Resources.ResourceStrings.UseFileBeatsMarkerTag()) // boolean
                    m_UseFileBeatsMarker = ImGearXMPBoolean.FromString(properties[i].Value);
                else if (name == Resources.ResourceStrings.RiseInDecibelTag()) // real
                    m_RiseInDecibel = ImGearXMPReal.Parse(properties[i].Value);
                else if (name == Resources.ResourceStrings.RiseInTimeDurationTag()) // time
                    m_RiseInTimeDuration = ImGearXMPTime.ParseTime(properties[i].Value);
            }
        }

        /// <summary>
        /// gets beat splice stretch properties
        /// </summary>
        internal override StructField[] BuildEntries()
        {
            List<StructField> paramList = new List<StructField>();
            if (m_UseFileBeatsMarker != null)
                paramList.Add(new StructField(Resources.ResourceStrings.UseFileBeatsMarkerTag(), m_UseFileBeatsMarker.Value.ToString()));

            if (m_RiseInDecibel != null)
                paramList.Add(new StructField(Resources.ResourceStrings.RiseInDecibelTag(), m_RiseInDecibel.Value.ToString()));

            if (m_RiseInTimeDuration != null)
                paramList.Add(new StructField(Resources.ResourceStrings.RiseInTimeDurationTag(), m_RiseInTimeDuration.Value.ToString()));

            // With nothing set this returns null rather than an empty array, which is the same
            // input the setter passes for a null value. For example, setting only RiseInDecibel
            // yields a one-element array.
            if (paramList.Count > 0)
                return paramList.ToArray();

            return null;
        }
    }
}
