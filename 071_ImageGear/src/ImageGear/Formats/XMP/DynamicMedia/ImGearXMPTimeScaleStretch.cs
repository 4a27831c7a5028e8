/*
 * Holds the time-scale stretch parameters that the Dynamic Media metadata exposes as
 * TimeScaleParams, made of a quality string and two real values. ApplyEntries parses named struct
 * fields into members, and BuildEntries writes the non-null members back as fields for
 * SetStructValue.
 */
using System.Collections.Generic;

using App.ByteConversion;
using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Formats.XMP.DynamicMedia
{
    public class ImGearXMPTimeScaleStretch
        : ImGearXMPStructure
    {
        internal const string TimeScaleStretchNamespaceUri = "http://ns.adobe.com/xmp/1.0/DynamicMedia/";
        internal const string TimeScaleStretchPrefix = "xmpDM";

        public ImGearXMPTimeScaleStretch()
            : base()
        { }

        /// <summary>
        /// Plain string, read with ImGearXMPString.FromString.
        /// </summary>
        public ImGearXMPString Quality
        {
            get
            {
                return m_Quality;
            }
            set
            {
                m_Quality = value;
            }
        }
        /// <summary>
        /// Real value, parsed with ImGearXMPReal.Parse.
        /// </summary>
        public ImGearXMPReal FrameSize
        {
            get
            {
                return m_FrameSize;
            }
            set
            {
                m_FrameSize = value;
            }
        }
        public ImGearXMPReal FrameOverlappingPercentage
        {
            get
            {
                return m_FrameOverlappingPercentage;
            }
            set
            {
                m_FrameOverlappingPercentage = value;
            }
        }

        private ImGearXMPString m_Quality;
        private ImGearXMPReal m_FrameSize;
        private ImGearXMPReal m_FrameOverlappingPercentage;

        /// <summary>
        /// Empty override: values come only through ApplyEntries or the setters.
        /// </summary>
        internal override void ApplyRawValue(string tagName)
        {
            // nothing
        }

        /// <summary>
        /// The metadata class calls this only when GetStructFields returned a non-null array.
        /// </summary>
        internal ImGearXMPTimeScaleStretch(StructField[] properties)
            : base(properties)
        { }

        /// <summary>
        /// Names are compared with the three tag strings, and unknown names are skipped. A repeated
        /// tag keeps its last value, and properties must be non-null.
        /// </summary>
        internal override void ApplyEntries(StructField[] properties)
        {
            // process all children
            for (int i = 0; i < properties.Length; i++)
            {
                StructField prop = properties[i];
                string name = prop.Name;
                if (name == Resources.ResourceStrings.QualityTag()) // string
                    m_Quality = ImGearXMPString.FromString(properties[i].Value);
                else if (name == Resources.ResourceStrings.FrameSizeTag()) // real
                    m_FrameSize = ImGearXMPReal.Parse(properties[i].Value);
                else if (name == Resources.ResourceStrings.FrameOverlappingPercentageTag()) // real
                    m_FrameOverlappingPercentage = ImGearXMPReal.Parse(properties[i].Value);
            }
        }

        /// <summary>
        /// gets time-scale stretch properties
        /// </summary>
        internal override StructField[] BuildEntries()
        {
            // Order is Quality, FrameSize, FrameOverlappingPercentage, and each value is
            // Value.ToString().
            List<StructField> paramList = new List<StructField>();
            if (m_Quality != null)
                paramList.Add(new StructField(Resources.ResourceStrings.QualityTag(), m_Quality.Value.ToString()));

            if (m_FrameSize != null)
                paramList.Add(new StructField(Resources.ResourceStrings.FrameSizeTag(), m_FrameSize.Value.ToString()));

            if (m_FrameOverlappingPercentage != null)
                paramList.Add(new StructField(Resources.ResourceStrings.FrameOverlappingPercentageTag(), m_FrameOverlappingPercentage.Value.ToString()));

            // With no member set this returns null. For example, only FrameSize set gives one
            // field.
            if (paramList.Count > 0)
                return paramList.ToArray();

            return null;
        }
    }
}
