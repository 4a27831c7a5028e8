using System;
using System.Collections.Generic;
using ImageGear.Core;
using StructureField = A.StructureField;
using ImageGear.Formats.Common;
using System.IO;

namespace ImageGear.Formats.XMP.DynamicMedia
{
    #region ImGearXMPMarker

    /// <summary>
    /// Metadata node that describes a marker on a time scale.
    /// </summary>
    /// <seealso cref="ImGearDynamicMediaXMPMetadata.Markers"/>
    public class ImGearXMPMarker : ImGearXMPStructure
    {
        /// <summary>
        /// The metadata block uses this namespace and prefix as its own block name and as the
        /// schema for its time and stretch structures. Changing either one also changes where
        /// existing blocks and fields are looked up.
        /// </summary>
        internal const string Namespace = "http://ns.adobe.com/xmp/1.0/DynamicMedia/";
        internal const string Prefix = "xmpDM";

        /// <summary>
        /// A null field means unset. Only non-null fields are written back by _GetProperties.
        /// </summary>
        private ImGearXMPTime _startTime;
        private ImGearXMPTime _duration;
        private ImGearXMPString _comment;
        private ImGearXMPString _name;
        private ImGearXMPString _location;
        private ImGearXMPString _target;
        private ImGearXMPString _type;

        /// <summary>
        /// Initializes a new instance of the ImGearXMPMarker class.
        /// </summary>
        public ImGearXMPMarker() { }

        internal ImGearXMPMarker(StructureField[] properites) : base(properites) { }

        /// <summary>
        /// Gets or sets a XMPTime value containing the start time of the marker. If the marker has no duration, the value of startTime indicates a single moment in time. Can be null to unset the value.
        /// </summary>
        /// <seealso cref="Duration"/>
        public ImGearXMPTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        /// <summary>
        /// Gets or sets a XMPTime value containing the duration of the marker, or null if the marker has no duration. Can be null to unset the value.
        /// </summary>
        /// <seealso cref="StartTime"/>
        public ImGearXMPTime Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing a comment attached to the marker. This value appearing in the XMP Metadata panel of the Adobe Bridge as the value in the Description field for the corresponding marker. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing a name attached to the marker. This value is the same as the value in the Name column for the marker in the XMP Metadata panel of the Adobe Bridge. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the URI of a location associated with the marker. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString Location
        {
            get { return _location; }
            set { _location = value; }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the target for the location referenced by the location property. For example, the target of a location may be a slide number in a PowerPoint deck or the name of a chapter of a DVD. Can be null to unset the value.
        /// </summary>
        /// <seealso cref="Location"/>
        public ImGearXMPString Target
        {
            get { return _target; }
            set { _target = value; }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the type of Cue Point. For a video file, Flash uses the cue point type. For example, “FLVCoreCuePoint” is the cue point type when the marker is used as a cue point in a Flash Video file.  Can be null to unset the value.
        /// </summary>
        public ImGearXMPString Type
        {
            get { return _type; }
            set { _type = value; }
        }

        #region ImGearXMPStructure Members

        /// <summary>
        /// This structure has no attribute form. Every field is read and written as a named
        /// property, so any attribute name passed here is ignored.
        /// </summary>
        internal override void SetValue(string name) { }

        /// <summary>
        /// Fills fields from parsed properties, and properites must not be null. Names that match
        /// no field are skipped. A name that appears twice keeps the last value. A field missing
        /// from the array keeps whatever it held before, so this does not reset the object.
        /// </summary>
        internal override void AssignFields(StructureField[] properites)
        {
            for (int i = 0; i < properites.Length; i++)
            {
                string name = properites[i].Property;
                if (name == XMPConstants.startTime)
                    _startTime = ImGearXMPTime.Create(properites[i].Value);
                else if (name == XMPConstants.duration)
                    _duration = ImGearXMPTime.Create(properites[i].Value);
                else if (name == XMPConstants.comment)
                    _comment = ImGearXMPString.Create(properites[i].Value);
                else if (name == XMPConstants.name)
                    _name = ImGearXMPString.Create(properites[i].Value);
                else if (name == XMPConstants.location)
                    _location = ImGearXMPString.Create(properites[i].Value);
                else if (name == XMPConstants.target)
                    _target = ImGearXMPString.Create(properites[i].Value);
                else if (name == XMPConstants.type)
                    _type = ImGearXMPString.Create(properites[i].Value);
            }
        }

        /// <summary>
        /// Emits the set fields in a fixed order: startTime, duration, comment, name, location,
        /// target, type. Unset fields are left out rather than written empty.
        /// </summary>
        internal override StructureField[] GetFields()
        {
            List<StructureField> props = new List<StructureField>();
            if (_startTime != null)
                props.Add(new StructureField(XMPConstants.startTime, _startTime.Value.ToString()));
            if (_duration != null)
                props.Add(new StructureField(XMPConstants.duration, _duration.Value.ToString()));
            if (_comment != null)
                props.Add(new StructureField(XMPConstants.comment, _comment.Value.ToString()));
            if (_name != null)
                props.Add(new StructureField(XMPConstants.name, _name.Value.ToString()));
            if (_location != null)
                props.Add(new StructureField(XMPConstants.location, _location.Value.ToString()));
            if (_target != null)
                props.Add(new StructureField(XMPConstants.target, _target.Value.ToString()));
            if (_type != null)
                props.Add(new StructureField(XMPConstants.type, _type.Value.ToString()));

            // Returns null, not an empty array, when no field is set. Callers that test for null
            // treat an empty marker the same as no marker.
            return props.Count > 0 ? props.ToArray() : null;
        }

        #endregion
    }

    #endregion

    #region ImGearXMPMedia

    /// <summary>
    /// Metadata node that describes an item in the contirbutedMedia bag.
    /// </summary>
    /// <seealso cref="ImGearDynamicMediaXMPMetadata.ContributedMedia"/>
    public class ImGearXMPMedia : ImGearXMPStructure
    {
        internal const string Namespace = "http://ns.adobe.com/xmp/1.0/DynamicMedia/";
        internal const string Prefix = "xmpDM";

        /// <summary>
        /// As in the marker, a null field is unset and is not written.
        /// </summary>
        private ImGearXMPString _path;
        private ImGearXMPString _track;
        private ImGearXMPTime _startTime;
        private ImGearXMPTime _duration;
        private ImGearXMPBoolean _managed;
        private ImGearXMPString _webStatement;

        /// <summary>
        /// Initializes a new instance of the ImGearXMPMedia class.
        /// </summary>
        public ImGearXMPMedia() { }

        internal ImGearXMPMedia(StructureField[] properites) : base(properites) { }

        /// <summary>
        /// Gets or sets a XMPString value containing the path for a media file. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString Path
        {
            get { return _path; }
            set { _path = value; }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the track that references a media file within the project. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString Track
        {
            get { return _track; }
            set { _track = value; }
        }

        /// <summary>
        /// Gets or sets a XMPTime value containing the start time of a media file within a project. Can be null to unset the value.
        /// </summary>
        /// <seealso cref="Duration"/>
        public ImGearXMPTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        /// <summary>
        /// Gets or sets a XMPTime value containing the duration of a media file within the project, without the slipInTime or slipOutTime being accounted for. Can be null to unset the value.
        /// </summary>
        /// <seealso cref="StartTime"/>
        public ImGearXMPTime Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        /// <summary>
        /// Gets or sets a XMPBoolean value indicating whether any embedded media is managed. Can be null to unset the value.
        /// </summary>
        public ImGearXMPBoolean Managed
        {
            get { return _managed; }
            set { _managed = value; }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the path for the web URL when marked as managed. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString WebStatement
        {
            get { return _webStatement; }
            set { _webStatement = value; }
        }

        #region ImGearXMPStructure Members

        /// <summary>
        /// Attributes are ignored, because every media field travels as a named property.
        /// </summary>
        internal override void SetValue(string name) { }

        /// <summary>
        /// properites must not be null. Unknown names are skipped, the last duplicate wins, and
        /// fields not present keep their previous value.
        /// </summary>
        internal override void AssignFields(StructureField[] properites)
        {
            for (int i = 0; i < properites.Length; i++)
            {
                string name = properites[i].Property;
                if (name == XMPConstants.path)
                    _path = ImGearXMPString.Create(properites[i].Value);
                else if (name == XMPConstants.track)
                    _track = ImGearXMPString.Create(properites[i].Value);
                else if (name == XMPConstants.startTime)
                    _startTime = ImGearXMPTime.Create(properites[i].Value);
                else if (name == XMPConstants.duration)
                    _duration = ImGearXMPTime.Create(properites[i].Value);
                else if (name == XMPConstants.managed)
                    _managed = ImGearXMPBoolean.Create(properites[i].Value);
                else if (name == XMPConstants.webStatement)
                    _webStatement = ImGearXMPString.Create(properites[i].Value);
            }
        }

        /// <summary>
        /// Output order is path, track, startTime, duration, managed, webStatement. Null fields are
        /// omitted.
        /// </summary>
        internal override StructureField[] GetFields()
        {
            List<StructureField> props = new List<StructureField>();
            if (_path != null)
                props.Add(new StructureField(XMPConstants.path, _path.Value.ToString()));
            if (_track != null)
                props.Add(new StructureField(XMPConstants.track, _track.Value.ToString()));
            if (_startTime != null)
                props.Add(new StructureField(XMPConstants.startTime, _startTime.Value.ToString()));
            if (_duration != null)
                props.Add(new StructureField(XMPConstants.duration, _duration.Value.ToString()));
            if (_managed != null)
                props.Add(new StructureField(XMPConstants.managed, _managed.Value.ToString()));
            if (_webStatement != null)
                props.Add(new StructureField(XMPConstants.webStatement, _webStatement.Value.ToString()));

            // Returns null rather than an empty array when nothing is set.
            return props.Count > 0 ? props.ToArray() : null;
        }

        #endregion
    }

    #endregion

    #region ImGearXMPTimeScaleStretch

    /// <summary>
    /// Metadata node that describes parameters for time-scale stretch.
    /// </summary>
    public class ImGearXMPTimeScaleStretch : ImGearXMPStructure
    {
        internal const string Namespace = "http://ns.adobe.com/xmp/1.0/DynamicMedia/";
        internal const string Prefix = "xmpDM";

        private ImGearXMPString _quality;
        private ImGearXMPReal _frameSize;
        private ImGearXMPReal _frameOverlappingPercentage;

        /// <summary>
        /// Initializes a new instance of the ImGearXMPTimeScaleStretch class.
        /// </summary>
        public ImGearXMPTimeScaleStretch() { }

        /// <summary>
        /// _GetTimeScaleStretch calls this only with a non-null array, so a stretch read from a
        /// file always has at least one stored property behind it.
        /// </summary>
        internal ImGearXMPTimeScaleStretch(StructureField[] properites) : base(properites) { }

        /// <summary>
        /// Gets or sets a XMPString value that defines what quality algorithm is to be used for the stretch. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString Quality
        {
            get { return _quality; }
            set { _quality = value; }
        }

        /// <summary>
        /// Gets or sets a XMPReal value in milliseconds that represents the size of the grains used when time scaling a file. Can be null to unset the value.
        /// </summary>
        public ImGearXMPReal FrameSize
        {
            get { return _frameSize; }
            set { _frameSize = value; }
        }

        /// <summary>
        /// Gets or sets a XMPReal value as a percentage that represents the amount of overlap used when reconstructing the grains for the time scaled audio. Can be null to unset the value.
        /// </summary>
        public ImGearXMPReal FrameOverlappingPercentage
        {
            get { return _frameOverlappingPercentage; }
            set { _frameOverlappingPercentage = value; }
        }

        #region ImGearXMPStructure Members

        /// <summary>
        /// Attributes are ignored; quality, frameSize and frameOverlappingPercentage are read only
        /// as named properties.
        /// </summary>
        internal override void SetValue(string name) { }

        /// <summary>
        /// Unknown names are skipped, a repeated name keeps its last value, and absent fields stay
        /// as they were.
        /// </summary>
        internal override void AssignFields(StructureField[] properites)
        {
            for (int i = 0; i < properites.Length; i++)
            {
                string name = properites[i].Property;
                if (name == XMPConstants.quality)
                    _quality = ImGearXMPString.Create(properites[i].Value);
                else if (name == XMPConstants.frameSize)
                    _frameSize = ImGearXMPReal.Create(properites[i].Value);
                else if (name == XMPConstants.frameOverlappingPercentage)
                    _frameOverlappingPercentage = ImGearXMPReal.Create(properites[i].Value);
            }
        }

        /// <summary>
        /// Writes quality, then frameSize, then frameOverlappingPercentage, skipping any that are
        /// null.
        /// </summary>
        internal override StructureField[] GetFields()
        {
            List<StructureField> props = new List<StructureField>();
            if (_quality != null)
                props.Add(new StructureField(XMPConstants.quality, _quality.Value.ToString()));
            if (_frameSize != null)
                props.Add(new StructureField(XMPConstants.frameSize, _frameSize.Value.ToString()));
            if (_frameOverlappingPercentage != null)
                props.Add(new StructureField(XMPConstants.frameOverlappingPercentage, _frameOverlappingPercentage.Value.ToString()));

            // With no field set this returns null. _SetTimeScaleStretch then passes the same null
            // as it would for a null value, so assigning an empty stretch object clears the stored
            // structure instead of writing an empty one.
            return props.Count > 0 ? props.ToArray() : null;
        }

        #endregion
    }

    #endregion

    #region ImGearXMPBeatSpliceStretch

    /// <summary>
    /// Metadata node that describes parameters for beat-splice stretch.
    /// </summary>
    public class ImGearXMPBeatSpliceStretch : ImGearXMPStructure
    {
        internal const string Namespace = "http://ns.adobe.com/xmp/1.0/DynamicMedia/";
        internal const string Prefix = "xmpDM";

        private ImGearXMPBoolean _useFileBeatsMarker;
        private ImGearXMPReal _riseInDecibel;
        private ImGearXMPTime _riseInTimeDuration;

        /// <summary>
        /// Initializes a new instance of the ImGearXMPBeatSpliceStretch class.
        /// </summary>
        public ImGearXMPBeatSpliceStretch() { }

        /// <summary>
        /// _GetBeatSpliceStretch calls this only when the stored structure has properties.
        /// </summary>
        internal ImGearXMPBeatSpliceStretch(StructureField[] properites) : base(properites) { }

        /// <summary>
        /// Gets or sets a XMPBoolean value used to designate an audio file’s beat marker. Can be null to unset the value.
        /// </summary>
        public ImGearXMPBoolean UseFileBeatsMarker
        {
            get { return _useFileBeatsMarker; }
            set { _useFileBeatsMarker = value; }
        }

        /// <summary>
        /// Gets or sets a XMPReal value that represents the statistical risk of the attack occurring. Can be null to unset the value.
        /// </summary>
        public ImGearXMPReal RiseInDecibel
        {
            get { return _riseInDecibel; }
            set { _riseInDecibel = value; }
        }

        /// <summary>
        /// Gets or sets a XMPTime value that represents the statistical risk of the attack occurring. Can be null to unset the value.
        /// </summary>
        public ImGearXMPTime RiseInTimeDuration
        {
            get { return _riseInTimeDuration; }
            set { _riseInTimeDuration = value; }
        }

        #region ImGearXMPStructure Members

        /// <summary>
        /// Attributes are ignored for this structure as well.
        /// </summary>
        internal override void SetValue(string name) { }

        /// <summary>
        /// Unknown names are skipped, the last duplicate wins, and fields not present keep their
        /// previous value.
        /// </summary>
        internal override void AssignFields(StructureField[] properites)
        {
            for (int i = 0; i < properites.Length; i++)
            {
                string name = properites[i].Property;
                if (name == XMPConstants.useFileBeatsMarker)
                    _useFileBeatsMarker = ImGearXMPBoolean.Create(properites[i].Value);
                else if (name == XMPConstants.riseInDecibel)
                    _riseInDecibel = ImGearXMPReal.Create(properites[i].Value);
                else if (name == XMPConstants.riseInTimeDuration)
                    _riseInTimeDuration = ImGearXMPTime.Create(properites[i].Value);
            }
        }

        /// <summary>
        /// Output order is useFileBeatsMarker, riseInDecibel, riseInTimeDuration, with null fields
        /// left out.
        /// </summary>
        internal override StructureField[] GetFields()
        {
            List<StructureField> props = new List<StructureField>();
            if (_useFileBeatsMarker != null)
                props.Add(new StructureField(XMPConstants.useFileBeatsMarker, _useFileBeatsMarker.Value.ToString()));
            if (_riseInDecibel != null)
                props.Add(new StructureField(XMPConstants.riseInDecibel, _riseInDecibel.Value.ToString()));
            if (_riseInTimeDuration != null)
                props.Add(new StructureField(XMPConstants.riseInTimeDuration, _riseInTimeDuration.Value.ToString()));

            // Returns null when nothing is set. _SetBeatSpliceStretch then treats an empty object
            // exactly like null and clears the stored structure.
            return props.Count > 0 ? props.ToArray() : null;
        }

        #endregion
    }

    #endregion
}
