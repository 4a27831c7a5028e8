using System.Collections.Generic;
using ImageGear.Core;
using StructureField = A.StructureField;
using ImageGear.Formats.Common;

namespace ImageGear.Formats.XMP.DynamicMedia
{
    #region ImGearDynamicMediaXMPMetadata

    /// <summary>
    /// Metadata node that represents a block of XMP metadata containing data formatted according to the DynamicMedia XMP specification.
    /// </summary>
    public class ImGearDynamicMediaXMPMetadata : ImGearXMPFormatMetadata
    {
        /// <summary>
        /// Wraps a node already present in a metadata tree. _GetMetadataBlock uses this to attach a
        /// wrapper to the node it finds by name.
        /// </summary>
        internal ImGearDynamicMediaXMPMetadata(ImGearMetadataTree treeData) : base(treeData) { }

        /// <summary>
        /// Initializes a new instance of the ImGearDynamicMediaXMPMetadata class.
        /// </summary>
        public ImGearDynamicMediaXMPMetadata() : base() { }

        /// <summary>
        /// The block is identified by the dynamic media namespace URI. _GetMetadataBlock and
        /// _SetMetadataBlock both find or replace the child node by this string, so it must stay
        /// equal to the namespace the fields are written under.
        /// </summary>
        static string _name = ImGearXMPMarker.Namespace;
        static string _prefix = ImGearXMPMarker.Prefix;

        internal override string Uri
        {
            get { return _name; }
        }

        internal override string Prefix
        {
            get { return _prefix; }
        }

        /// <summary>
        /// Returns the dynamic media block under tree, or null when tree has no child with this
        /// name. The wrapper is cached in the node's _Tag, so repeated calls on the same node
        /// return the same instance.
        /// </summary>
        internal static ImGearDynamicMediaXMPMetadata _GetMetadataBlock(ImGearMetadataTree tree)
        {
            ImGearMetadataTree node = tree.Children.GetByName(_name);
            if (node != null)
            {
                // A tag of any other type is overwritten. Afterwards the tag is always this
                // wrapper, and the cast below never yields null.
                if (node._Tag == null || !(node._Tag is ImGearDynamicMediaXMPMetadata))
                    node._Tag = new ImGearDynamicMediaXMPMetadata(node);
                return node._Tag as ImGearDynamicMediaXMPMetadata;
            }
            return null;
        }

        /// <summary>
        /// Replaces the dynamic media block of tree with data, or only removes it when data is
        /// null.
        /// </summary>
        internal static void _SetMetadataBlock(ImGearMetadataTree tree, ImGearDynamicMediaXMPMetadata data)
        {
            // The name check runs before anything is removed. A block whose parent node belongs to
            // another format is refused with InvalidParameter, and the existing block stays in
            // place.
            if (data != null && ((ImGearMetadataNode)data._Parent).Name != _name)
                ImGearException.ThrowError(ImGearErrorCodes.InvalidParameter, "This metadata block contains metadata defined by wrong format. It is impossible to add such metadata.");

            // The current block is removed by name first, so data's node is added in its place
            // rather than beside it.
            tree.Children.Remove(_name);
            if (data != null)
                tree.Children.Add((ImGearMetadataNode)data._Parent);
        }

        #region Internal properties

        /// <summary>
        /// Reads a structure-valued field. mediaPrefix is the prefix this block uses for its own
        /// namespace. schemaPrefix is the prefix for the fields inside the structure, and falls
        /// back to xmpDM when the block declares none for that namespace.
        /// </summary>
        internal ImGearXMPProjectLink _GetProjectRef(string name)
        {
            string mediaPrefix = _GetNamespacePrefix(_name);
            string schema = ImGearXMPMarker.Namespace;
            string schemaPrefix = _GetNamespacePrefix(schema);
            if (schemaPrefix == null)
                schemaPrefix = ImGearXMPMarker.Prefix;

            StructureField[] props = GetStructure(mediaPrefix, name, schemaPrefix);
            // Null when the field is absent. Otherwise every call builds a new object from the
            // stored properties, so editing the result does not change the metadata until it is
            // assigned back.
            return props != null ? new ImGearXMPProjectLink(props) : null;
        }

        /// <summary>
        /// Writes or clears a structure-valued field. A null value and a value with no fields set
        /// both send null properties to SetStructure, which the public setters document as
        /// unsetting the field.
        /// </summary>
        internal void _SetProjectRef(string name, ImGearXMPProjectLink value)
        {
            StructureField[] props = value == null ? null : value.GetFields();
            string mediaPrefix = _GetNamespacePrefix(_name);
            string schema = ImGearXMPMarker.Namespace;
            string schemaPrefix = _GetNamespacePrefix(schema);
            if (schemaPrefix == null)
                schemaPrefix = ImGearXMPMarker.Prefix;

            SetStructure(mediaPrefix, name, schemaPrefix, ImGearXMPMarker.Namespace, props);
        }

        /// <summary>
        /// Time values are stored as structures rather than simple strings. They go through
        /// GetStructure and are rebuilt as a new ImGearXMPTime on every read.
        /// </summary>
        internal ImGearXMPTime _GetTime(string name)
        {
            string mediaPrefix = _GetNamespacePrefix(_name);
            string schema = ImGearXMPMarker.Namespace;
            string schemaPrefix = _GetNamespacePrefix(schema);
            if (schemaPrefix == null)
                schemaPrefix = ImGearXMPMarker.Prefix;

            StructureField[] props = GetStructure(mediaPrefix, name, schemaPrefix);
            // Null means no time is stored under this name.
            return props != null ? new ImGearXMPTime(props) : null;
        }

        /// <summary>
        /// A null time passes null properties to SetStructure, the same path used to clear any
        /// other structure field.
        /// </summary>
        internal void _SetTime(string name, ImGearXMPTime value)
        {
            StructureField[] props = value == null ? null : value.GetFields();
            string mediaPrefix = _GetNamespacePrefix(_name);
            string schema = ImGearXMPMarker.Namespace;
            string schemaPrefix = _GetNamespacePrefix(schema);
            if (schemaPrefix == null)
                schemaPrefix = ImGearXMPMarker.Prefix;

            SetStructure(mediaPrefix, name, schemaPrefix, ImGearXMPMarker.Namespace, props);
        }

        /// <summary>
        /// Inner properties of the stretch use the dynamic media prefix, with the same xmpDM
        /// fallback as the other structure readers.
        /// </summary>
        internal ImGearXMPTimeScaleStretch _GetTimeScaleStretch(string name)
        {
            string mediaPrefix = _GetNamespacePrefix(_name);
            string schema = ImGearXMPMarker.Namespace;
            string schemaPrefix = _GetNamespacePrefix(schema);
            if (schemaPrefix == null)
                schemaPrefix = ImGearXMPMarker.Prefix;

            StructureField[] props = GetStructure(mediaPrefix, name, schemaPrefix);
            return props != null ? new ImGearXMPTimeScaleStretch(props) : null;
        }

        /// <summary>
        /// Passing null, or a stretch whose fields are all null, clears the stored structure.
        /// </summary>
        internal void _SetTimeScaleStretch(string name, ImGearXMPTimeScaleStretch value)
        {
            StructureField[] props = value == null ? null : value.GetFields();
            string mediaPrefix = _GetNamespacePrefix(_name);
            string schema = ImGearXMPMarker.Namespace;
            string schemaPrefix = _GetNamespacePrefix(schema);
            if (schemaPrefix == null)
                schemaPrefix = ImGearXMPMarker.Prefix;

            SetStructure(mediaPrefix, name, schemaPrefix, ImGearXMPMarker.Namespace, props);
        }

        /// <summary>
        /// Returns null when the field is absent; otherwise returns a fresh object on every call.
        /// </summary>
        internal ImGearXMPBeatSpliceStretch _GetBeatSpliceStretch(string name)
        {
            string mediaPrefix = _GetNamespacePrefix(_name);
            string schema = ImGearXMPMarker.Namespace;
            string schemaPrefix = _GetNamespacePrefix(schema);
            if (schemaPrefix == null)
                schemaPrefix = ImGearXMPMarker.Prefix;

            StructureField[] props = GetStructure(mediaPrefix, name, schemaPrefix);
            return props != null ? new ImGearXMPBeatSpliceStretch(props) : null;
        }

        /// <summary>
        /// Null and an all-unset object both clear the stored structure.
        /// </summary>
        internal void _SetBeatSpliceStretch(string name, ImGearXMPBeatSpliceStretch value)
        {
            StructureField[] props = value == null ? null : value.GetFields();
            string mediaPrefix = _GetNamespacePrefix(_name);
            string schema = ImGearXMPMarker.Namespace;
            string schemaPrefix = _GetNamespacePrefix(schema);
            if (schemaPrefix == null)
                schemaPrefix = ImGearXMPMarker.Prefix;

            SetStructure(mediaPrefix, name, schemaPrefix, ImGearXMPMarker.Namespace, props);
        }

        /// <summary>
        /// Colorant fields take their inner prefix from the colorant schema's own namespace,
        /// falling back to ImGearXMPColorant.COLORANTS_STRUCTURE_SUGGESTED_PREFIX. The outer property name still uses this
        /// block's prefix.
        /// </summary>
        internal ImGearXMPColorant _GetColorant(string name)
        {
            string mediaPrefix = _GetNamespacePrefix(_name);
            string schema = ImGearXMPColorant.COLORANTS_STRUCTURE_NAMESPACE;
            string schemaPrefix = _GetNamespacePrefix(schema);
            if (schemaPrefix == null)
                schemaPrefix = ImGearXMPColorant.COLORANTS_STRUCTURE_SUGGESTED_PREFIX;

            StructureField[] props = GetStructure(mediaPrefix, name, schemaPrefix);
            return props != null ? new ImGearXMPColorant(props) : null;
        }

        /// <summary>
        /// The colorant namespace URI, not the dynamic media one, goes to SetStructure so the inner
        /// properties are written under the colorant schema.
        /// </summary>
        internal void _SetColorant(string name, ImGearXMPColorant value)
        {
            StructureField[] props = value == null ? null : value.GetFields();
            string mediaPrefix = _GetNamespacePrefix(_name);
            string schema = ImGearXMPColorant.COLORANTS_STRUCTURE_NAMESPACE;
            string schemaPrefix = _GetNamespacePrefix(schema);
            if (schemaPrefix == null)
                schemaPrefix = ImGearXMPColorant.COLORANTS_STRUCTURE_SUGGESTED_PREFIX;

            SetStructure(mediaPrefix, name, schemaPrefix, ImGearXMPColorant.COLORANTS_STRUCTURE_NAMESPACE, props);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets a ImGearXMPProjectLink value containing a reference to an Adobe Premiere project that contains a media file.
        /// </summary>
        public ImGearXMPProjectLink ProjectRef
        {
            // Stored as a structure, so each get returns a newly built link, and assigning null
            // clears it.
            get { return _GetProjectRef(XMPConstants.basicMediaMetadata_projectRef); }
            set { _SetProjectRef(XMPConstants.basicMediaMetadata_projectRef, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the frame rate of a video file in frames/seconds in Edit Time. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString VideoFrameRate
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_videoFrameRate); }
            set { _SetString(XMPConstants.basicMediaMetadata_videoFrameRate, value); }
        }

        /// <summary>
        /// Gets or sets a ImGearXMPDimensions value containing the size in pixels of a video frame at editTime. Can be null to unset the value.
        /// </summary>
        public ImGearXMPDimensions VideoFrameSize
        {
            get { return _GetDimensions(XMPConstants.basicMediaMetadata_videoFrameSize); }
            set { _SetDimensions(XMPConstants.basicMediaMetadata_videoFrameSize, value); }
        }

        /// <summary>
        /// Gets or sets a ImGearXMPRational value containing the aspect ratio of a video frame. Can be null to unset the value.
        /// </summary>
        public ImGearXMPRational VideoPixelAspectRatio
        {
            get { return _GetRational(XMPConstants.basicMediaMetadata_videoPixelAspectRatio); }
            set { _SetRational(XMPConstants.basicMediaMetadata_videoPixelAspectRatio, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the pixel depth of a video frame in bits/pixel. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString VideoPixelDepth
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_videoPixelDepth); }
            set { _SetString(XMPConstants.basicMediaMetadata_videoPixelDepth, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the color space of a video frame. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString VideoColorSpace
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_videoColorSpace); }
            set { _SetString(XMPConstants.basicMediaMetadata_videoColorSpace, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the alpha mode. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString VideoAlphaMode
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_videoAlphaMode); }
            set { _SetString(XMPConstants.basicMediaMetadata_videoAlphaMode, value); }
        }

        /// <summary>
        /// Gets or sets a ImGearXMPColorant value containing the alpha premultiple color. Can be null to unset the value.
        /// </summary>
        public ImGearXMPColorant VideoAlphaPremultipleColor
        {
            // Stored as a colorant structure under the colorant schema. A returned value must be
            // assigned back for edits to take effect.
            get { return _GetColorant(XMPConstants.basicMediaMetadata_videoAlphaPremultipleColor); }
            set { _SetColorant(XMPConstants.basicMediaMetadata_videoAlphaPremultipleColor, value); }
        }

        /// <summary>
        /// Gets or sets a XMPBoolean value indicating if unity alpha is transparent. Can be null to unset the value.
        /// </summary>
        public ImGearXMPBoolean VideoAlphaUnityIsTransparent
        {
            get { return _GetBoolean(XMPConstants.basicMediaMetadata_videoAlphaUnityIsTransparent); }
            set { _SetBoolean(XMPConstants.basicMediaMetadata_videoAlphaUnityIsTransparent, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the video compression format. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString VideoCompressor
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_videoCompressor); }
            set { _SetString(XMPConstants.basicMediaMetadata_videoCompressor, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value indicating which video field is displayed first. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString VideoFieldOrder
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_videoFieldOrder); }
            set { _SetString(XMPConstants.basicMediaMetadata_videoFieldOrder, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the pull-down mode. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString PullDown
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_pullDown); }
            set { _SetString(XMPConstants.basicMediaMetadata_pullDown, value); }
        }

        /// <summary>
        /// Gets or sets a XMPInteger value containing the sample rate of an audio file in Hertz. Can be null to unset the value.
        /// </summary>
        public ImGearXMPInteger AudioSampleRate
        {
            get { return _GetInteger(XMPConstants.basicMediaMetadata_audioSampleRate); }
            set { _SetInteger(XMPConstants.basicMediaMetadata_audioSampleRate, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the size of audio samples. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString AudioSampleType
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_audioSampleType); }
            set { _SetString(XMPConstants.basicMediaMetadata_audioSampleType, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the type of the audio in the file. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString AudioChannelType
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_audioChannelType); }
            set { _SetString(XMPConstants.basicMediaMetadata_audioChannelType, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the audio compression format. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString AudioCompressor
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_audioCompressor); }
            set { _SetString(XMPConstants.basicMediaMetadata_audioCompressor, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the location (azimuth) of each speaker. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString SpeakerPlacement
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_speakerPlacement); }
            set { _SetString(XMPConstants.basicMediaMetadata_speakerPlacement, value); }
        }

        /// <summary>
        /// Gets or sets a ImGearXMPRational containing the file data rate in megabytes per second. Can be null to unset the value.
        /// </summary>
        public ImGearXMPRational FileDataRate
        {
            get { return _GetRational(XMPConstants.basicMediaMetadata_fileDataRate); }
            set { _SetRational(XMPConstants.basicMediaMetadata_fileDataRate, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the name of the videotape and its reel. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString TapeName
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_tapeName); }
            set { _SetString(XMPConstants.basicMediaMetadata_tapeName, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing alternate names for the videotape and its reel. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString AltTapeName
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_altTapeName); }
            set { _SetString(XMPConstants.basicMediaMetadata_altTapeName, value); }
        }

        /// <summary>
        /// Gets or sets a ImGearXMPTime value containing the media duration corresponding to the value of the format property.  The duration is interpreted with respect to the value of the useVideoFrameRate property and the frameRate property. Can be null to unset the value.
        /// </summary>
        public ImGearXMPTime Duration
        {
            // Stored as a time structure through _GetTime and _SetTime, not as a plain string.
            get { return _GetTime(XMPConstants.basicMediaMetadata_duration); }
            set { _SetTime(XMPConstants.basicMediaMetadata_duration, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the scene number for the clip. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString Scene
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_scene); }
            set { _SetString(XMPConstants.basicMediaMetadata_scene, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the name of the video clip. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString ShotName
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_shotName); }
            set { _SetString(XMPConstants.basicMediaMetadata_shotName, value); }
        }

        /// <summary>
        /// Gets or sets a ImGearXMPDate value containing the date and time of the media's creation. Can be null to unset the value.
        /// </summary>
        public ImGearXMPDate ShotDate
        {
            get { return _GetDate(XMPConstants.basicMediaMetadata_shotDate); }
            set { _SetDate(XMPConstants.basicMediaMetadata_shotDate, value); }
        }

        /// <summary>
        /// Gets or sets a Xmpstring value containing the venue and country of the project's location. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString Shotlocation
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_shotLocation); }
            set { _SetString(XMPConstants.basicMediaMetadata_shotLocation, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString containing a comment on the media. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString LogComment
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_logComment); }
            set { _SetString(XMPConstants.basicMediaMetadata_logComment, value); }
        }

        /// <summary>
        /// Gets or sets a ImageGear.Formats.XMP.DynamicMedia.ImGearXMPSeq[ImGearXMPMarker] containing a ordered collection of markers. The value may also be set to null to unset it.
        /// </summary>
        public ImGearXMPSeq<ImGearXMPMarker> Markers
        {
            // Markers are a Seq, so their order is part of the data. The getter needs only the
            // namespace, while the setter also takes the prefix used when writing the items.
            get { return _GetStructureSeq<ImGearXMPMarker>(XMPConstants.basicMediaMetadata_markers, ImGearXMPMarker.Namespace); }
            set { _SetStructureSeq<ImGearXMPMarker>(XMPConstants.basicMediaMetadata_markers, ImGearXMPMarker.Prefix, ImGearXMPMarker.Namespace, value); }
        }

        /// <summary>
        /// Gets or sets a ImageGear.Formats.XMP.DynamicMedia.ImGearXMPBag[ImGearXMPMedia] containing an unordered collection of ancillary files that were used in the creation of the resource. The value may also be set to null to unset it.
        /// </summary>
        public ImGearXMPBag<ImGearXMPMedia> ContributedMedia
        {
            // ContributedMedia is a Bag, so the order in which items are read back carries no
            // meaning.
            get { return _GetStructureBag<ImGearXMPMedia>(XMPConstants.basicMediaMetadata_contributedMedia, ImGearXMPMedia.Namespace); }
            set { _SetStructureBag<ImGearXMPMedia>(XMPConstants.basicMediaMetadata_contributedMedia, ImGearXMPMedia.Prefix, ImGearXMPMedia.Namespace, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the absolute file path for the peak audio file. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString AbsPeakAudioFilePath
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_absPeakAudioFilePath); }
            set { _SetString(XMPConstants.basicMediaMetadata_absPeakAudioFilePath, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the relative file path for the peak audio file. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString RelativePeakAudioFilePath
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_relativePeakAudioFilePath); }
            set { _SetString(XMPConstants.basicMediaMetadata_relativePeakAudioFilePath, value); }
        }

        /// <summary>
        /// Gets or sets a ImGearXMPDate value containing the date and time the media file was last modified. This value is expressed using ISO 8601 and in the time zone as given in the mediator’s file system. These values are not necessarily UTC. Can be null to unset the value.
        /// </summary>
        public ImGearXMPDate VideoModDate
        {
            get { return _GetDate(XMPConstants.basicMediaMetadata_videoModDate); }
            set { _SetDate(XMPConstants.basicMediaMetadata_videoModDate, value); }
        }

        /// <summary>
        /// Gets or sets a ImGearXMPDate value containing the date and time the audio was last modified. This value is expressed using ISO 8601 and in the time zone as given in the mediator’s file system. These values are not necessarily UTC. Can be null to unset the value.
        /// </summary>
        public ImGearXMPDate AudioModDate
        {
            get { return _GetDate(XMPConstants.basicMediaMetadata_audioModDate); }
            set { _SetDate(XMPConstants.basicMediaMetadata_audioModDate, value); }
        }

        /// <summary>
        /// Gets or sets a ImGearXMPDate value containing the date and time that this metadata was last modified. Can be null to unset the value.
        /// </summary>
        public ImGearXMPDate MetadataModDate
        {
            get { return _GetDate(XMPConstants.basicMediaMetadata_metadataModDate); }
            set { _SetDate(XMPConstants.basicMediaMetadata_metadataModDate, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the name of the lead performer or creator of the audio file. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString Artist
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_artist); }
            set { _SetString(XMPConstants.basicMediaMetadata_artist, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the name of the entire recording project. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString Album
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_album); }
            set { _SetString(XMPConstants.basicMediaMetadata_album, value); }
        }

        /// <summary>
        /// Gets or sets a XMPInteger value containing the track number of the media file. Can be null to unset the value.
        /// </summary>
        public ImGearXMPInteger TrackNumber
        {
            get { return _GetInteger(XMPConstants.dc_mediaMetadata_trackNumber); }
            set { _SetInteger(XMPConstants.dc_mediaMetadata_trackNumber, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the genre of the audio. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString Genre
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_genre); }
            set { _SetString(XMPConstants.basicMediaMetadata_genre, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the copyright information for the audio recording. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString Copyright
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_copyright); }
            set { _SetString(XMPConstants.basicMediaMetadata_copyright, value); }
        }

        /// <summary>
        /// Gets or sets a ImGearXMPDate value containing the date that the title was released. Can be null to unset the value.
        /// </summary>
        public ImGearXMPDate ReleaseDate
        {
            get { return _GetDate(XMPConstants.basicMediaMetadata_releaseDate); }
            set { _SetDate(XMPConstants.basicMediaMetadata_releaseDate, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the composer of a musical work. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString Composer
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_composer); }
            set { _SetString(XMPConstants.basicMediaMetadata_composer, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the engineer who recorded, mixed or produced the music. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString Engineer
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_engineer); }
            set { _SetString(XMPConstants.basicMediaMetadata_engineer, value); }
        }

        /// <summary>
        /// Gets or sets a ImGearXMPReal value containing the tempo of musical compositions in beats per minute. Can be null to unset the value.
        /// </summary>
        public ImGearXMPReal Tempo
        {
            get { return _GetReal(XMPConstants.basicMediaMetadata_tempo); }
            set { _SetReal(XMPConstants.basicMediaMetadata_tempo, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the names of the instruments played on this recording separated by commas. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString Instrument
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_instrument); }
            set { _SetString(XMPConstants.basicMediaMetadata_instrument, value); }
        }

        /// <summary>
        /// Gets or sets a ImGearXMPTime value containing the time offset from the start of the track to the first significant audio information. Can be null to unset the value.
        /// </summary>
        public ImGearXMPTime IntroTime
        {
            // Stored as a time structure. A null assignment clears it through SetStructure.
            get { return _GetTime(XMPConstants.basicMediaMetadata_introTime); }
            set { _SetTime(XMPConstants.basicMediaMetadata_introTime, value); }
        }

        /// <summary>
        /// Gets or sets a ImGearXMPTime value containing the starting point of audio being held till the FadeOutTime. Can be null to unset the value.
        /// </summary>
        public ImGearXMPTime OutCue
        {
            get { return _GetTime(XMPConstants.basicMediaMetadata_outCue); }
            set { _SetTime(XMPConstants.basicMediaMetadata_outCue, value); }
        }

        /// <summary>
        /// Gets or sets a ImGearXMPTime value containing the time in this file that identifies a point represented by the timestamp in the XMP to be added by AfterEffects. This value is used as a reference point when applying metadata given the current time offset in this file. For example, Frame Data with a time stamp and a frame rate equal to the value of the relativeTimestamp, but expressed relative to time 0 in this file. A value of all 0’s specifies that the relativeTimestamp value is the same as the time stamp indicated in the XMP Media Management schema is relative to the beginning of AfterEffect’s time line. Can be null to unset the value.
        /// </summary>
        public ImGearXMPTime RelativeTimeStamp
        {
            get { return _GetTime(XMPConstants.basicMediaMetadata_relativeTimestamp); }
            set { _SetTime(XMPConstants.basicMediaMetadata_relativeTimestamp, value); }
        }

        /// <summary>
        /// Gets or sets a XMPBoolean value indicating whether the audio is seamlessly repeatable. Can be null to unset the value.
        /// </summary>
        public ImGearXMPBoolean Loop
        {
            get { return _GetBoolean(XMPConstants.basicMediaMetadata_loop); }
            set { _SetBoolean(XMPConstants.basicMediaMetadata_loop, value); }
        }

        /// <summary>
        /// Gets or sets a XMPReal value containing the number of musical beats in the audio track. Can be null to unset the value.
        /// </summary>
        public ImGearXMPReal NumberOfBeats
        {
            get { return _GetReal(XMPConstants.basicMediaMetadata_numberOfBeats); }
            set { _SetReal(XMPConstants.basicMediaMetadata_numberOfBeats, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the musical key associated with an audio composition. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString Key
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_key); }
            set { _SetString(XMPConstants.basicMediaMetadata_key, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the time-scaling algorithm that was used. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString StretchMode
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_stretchMode); }
            set { _SetString(XMPConstants.basicMediaMetadata_stretchMode, value); }
        }

        /// <summary>
        /// Gets or sets a ImageGear.Formats.XMP.DynamicMedia.ImGearXMPTimeScaleStretch object containing the parameters for time-scale stretch. Can be null to unset this structure.
        /// </summary>
        public ImGearXMPTimeScaleStretch TimeScaleParams
        {
            // Each get returns a new ImGearXMPTimeScaleStretch. Changing its fields has no effect
            // on the metadata until the object is assigned back to this property.
            get { return _GetTimeScaleStretch(XMPConstants.basicMediaMetadata_timeScaleParams); }
            set { _SetTimeScaleStretch(XMPConstants.basicMediaMetadata_timeScaleParams, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the text description of the resampling algorithm to use for vari-speed play back. This parameter also reflects oscillator-based synthesis and processing. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString ResampleParams
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_resampleParams); }
            set { _SetString(XMPConstants.basicMediaMetadata_resampleParams, value); }
        }

        /// <summary>
        /// Gets or sets a ImageGear.Formats.XMP.DynamicMedia.ImGearXMPBeatSpliceStretch object containing the parameters for beat-splice stretch. Can be null to unset this structure.
        /// </summary>
        public ImGearXMPBeatSpliceStretch BeatSpliceParams
        {
            // Each get returns a new ImGearXMPBeatSpliceStretch. Edits must be assigned back to be
            // stored, and an object with no fields set clears the structure just as null does.
            get { return _GetBeatSpliceStretch(XMPConstants.basicMediaMetadata_beatSpliceParams); }
            set { _SetBeatSpliceStretch(XMPConstants.basicMediaMetadata_beatSpliceParams, value); }
        }

        /// <summary>
        /// Gets or sets a XMPString value containing the time signature of a musical composition. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString TimeSignature
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_timeSignature); }
            set { _SetString(XMPConstants.basicMediaMetadata_timeSignature, value); }
        }

        /// <summary>
        /// Gets or sets a XMPSString value containing the musical scale used in the audio file's scaleType. Can be null to unset the value.
        /// </summary>
        public ImGearXMPString ScaleType
        {
            get { return _GetString(XMPConstants.basicMediaMetadata_scaleType); }
            set { _SetString(XMPConstants.basicMediaMetadata_scaleType, value); }
        }

        #endregion
    }

    #endregion
}
