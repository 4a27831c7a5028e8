using System;

using App.ByteConversion;
using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Formats.XMP.DynamicMedia
{
    /// <summary>
    /// This metadata format allows to store Adobe's Dynamic Media data that
    /// describes the media storage of a StillImage Container.
    /// </summary>
    public class ImGearDynamicMediaXMPMetadata
        : ImGearXMPFormatMetadata
    {
        #region Internals

        internal override String NamespacePrefix
        {
            get
            {
                return ImGearDynamicMediaXMPMetadata.m_PrefixUsedDefault;
            }
        }

        internal override String NamespaceUri
        {
            get
            {
                return ImGearDynamicMediaXMPMetadata.m_NamespaceURI;
            }
        }

        /// <summary>
        /// Wraps an existing child tree. FindMetadata uses this to attach the wrapper to a node it
        /// found.
        /// </summary>
        internal ImGearDynamicMediaXMPMetadata(ImGearMetadataTree tree)
            : base(tree)
        { }

        /// <summary>
        /// Looks up the child tree named by the DynamicMedia namespace URI and returns null when
        /// there is none.
        /// </summary>
        internal static ImGearDynamicMediaXMPMetadata FindMetadata(ImGearMetadataTree tree)
        {
            ImGearMetadataTree child = tree.Children.GetByName(ImGearDynamicMediaXMPMetadata.m_NamespaceURI);

            if (child == null)
                return null;

            // The wrapper is cached in UserData. It is replaced only when UserData is empty or
            // holds another type, so repeated lookups on the same node return the same instance.
            if (child.UserData == null || (!(child.UserData is ImGearDynamicMediaXMPMetadata)))
                child.UserData = new ImGearDynamicMediaXMPMetadata(child);

            return child.UserData as ImGearDynamicMediaXMPMetadata;
        }

        /// <summary>
        /// Replaces any existing DynamicMedia child of the tree. Passing null only removes it.
        /// </summary>
        internal static void AttachMetadata(ImGearMetadataTree tree, ImGearDynamicMediaXMPMetadata metadata)
        {
            // The name is checked before anything is removed, so an argument that fails the check
            // leaves the tree as it was.
            if (metadata != null && metadata.Tree.Name != m_NamespaceURI)
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.InvalidTreeNameMessage());

            tree.Children.Remove(m_NamespaceURI);

            if (metadata != null)
                tree.Children.Add(metadata.Tree);
        }

        #endregion Internals


        /// <summary>
        /// Creates metadata that is not yet attached to a tree. AttachMetadata adds its tree as a
        /// child.
        /// </summary>
        public ImGearDynamicMediaXMPMetadata()
            : base()
        { }

        #region Tags Getters/Setters
        /// <summary>
        /// Reads the struct named by the tag as a project link and returns null when the struct is
        /// absent.
        /// </summary>
        internal new ImGearXMPProjectLink ResolveNamespace(string firstSubSectionHint)
        {
            String szSpace = base.ResolveNamespace(m_NamespaceURI);
            String szNamespace = Resources.ResourceStrings.DynamicMediaNamespaceUri();
            String szNSPrefix = base.ResolveNamespace(szNamespace);
            // If the document declares no prefix for the DynamicMedia namespace, the default
            // prefix from resources is used. The other struct accessors below fall back in the
            // same way.
            if (szNSPrefix == null)
                szNSPrefix = Resources.ResourceStrings.DynamicMediaPrefix();
            StructField[] properties = GetStructFields(szSpace, firstSubSectionHint, szNSPrefix);

            if (properties == null)
                return null;

            return new ImGearXMPProjectLink(properties);
        }

        /// <summary>
        /// A null value is handed to SetStructValue as null fields.
        /// </summary>
        internal void SetProjectLink(string firstSubSectionHint, ImGearXMPProjectLink value)
        {
            StructField[] properties = value == null ? null : value.ToNodes();
            String szSpace = base.ResolveNamespace(m_NamespaceURI);
            String szNamespace = Resources.ResourceStrings.DynamicMediaNamespaceUri();
            String szNSPrefix = base.ResolveNamespace(szNamespace);
            if (szNSPrefix == null)
                szNSPrefix = Resources.ResourceStrings.DynamicMediaPrefix();
            SetStructValue(szSpace,
                firstSubSectionHint, szNSPrefix,
                Resources.ResourceStrings.DynamicMediaNamespaceUri(), properties);
        }

        /// <summary>
        /// Reads the named tag as a time structure and returns null when it is absent. This member
        /// hides the base member of the same name, so integer tags must call
        /// base.GetIntegerProperty explicitly, as AudioSampleRate and TrackNumber do.
        /// </summary>
        internal new ImGearXMPTime GetIntegerProperty(string firstSubSectionHint)
        {
            String szSpace = base.ResolveNamespace(m_NamespaceURI);
            String szNamespace = Resources.ResourceStrings.DynamicMediaNamespaceUri();
            String szNSPrefix = base.ResolveNamespace(szNamespace);
            if (szNSPrefix == null)
                szNSPrefix = Resources.ResourceStrings.DynamicMediaPrefix();
            StructField[] properties = GetStructFields(szSpace, firstSubSectionHint, szNSPrefix);

            if (properties == null)
                return null;

            return new ImGearXMPTime(properties);
        }

        /// <summary>
        /// Time values are serialized with ToNodes. A null value is passed on as null fields.
        /// </summary>
        internal void SetTime(string firstSubSectionHint, ImGearXMPTime value)
        {
            StructField[] properties = value == null ? null : value.ToNodes();
            String szSpace = base.ResolveNamespace(m_NamespaceURI);
            String szNamespace = Resources.ResourceStrings.DynamicMediaNamespaceUri();
            String szNSPrefix = base.ResolveNamespace(szNamespace);
            if (szNSPrefix == null)
                szNSPrefix = Resources.ResourceStrings.DynamicMediaPrefix();
            SetStructValue(szSpace,
                firstSubSectionHint, szNSPrefix,
                Resources.ResourceStrings.DynamicMediaNamespaceUri(), properties);
        }

        /// <summary>
        /// Reads the named tag as time-scale stretch parameters and returns null when they are
        /// absent.
        /// </summary>
        internal new ImGearXMPTimeScaleStretch GetEnumProperty(string firstSubSectionHint)
        {
            String szSpace = base.ResolveNamespace(m_NamespaceURI);
            String szNamespace = Resources.ResourceStrings.DynamicMediaNamespaceUri();
            String szNSPrefix = base.ResolveNamespace(szNamespace);
            if (szNSPrefix == null)
                szNSPrefix = Resources.ResourceStrings.DynamicMediaPrefix();
            StructField[] properties = GetStructFields(szSpace, firstSubSectionHint, szNSPrefix);

            if (properties == null)
                return null;

            return new ImGearXMPTimeScaleStretch(properties);
        }

        /// <summary>
        /// Serialization goes through BuildEntries, so a stretch with no fields set is passed on as
        /// null, the same as a null value.
        /// </summary>
        internal void SetTimeScaleStretch(string firstSubSectionHint, ImGearXMPTimeScaleStretch value)
        {
            StructField[] properties = value == null ? null : value.BuildEntries();
            String szSpace = base.ResolveNamespace(m_NamespaceURI);
            String szNamespace = Resources.ResourceStrings.DynamicMediaNamespaceUri();
            String szNSPrefix = base.ResolveNamespace(szNamespace);
            if (szNSPrefix == null)
                szNSPrefix = Resources.ResourceStrings.DynamicMediaPrefix();
            SetStructValue(szSpace,
                firstSubSectionHint, szNSPrefix, 
                Resources.ResourceStrings.DynamicMediaNamespaceUri(), properties);
        }

        /// <summary>
        /// Reads the named tag as beat splice parameters. This hides the base member, so boolean
        /// tags such as Loop call base.GetBooleanProperty explicitly.
        /// </summary>
        internal new ImGearXMPBeatSpliceStretch GetBooleanProperty(string firstSubSectionHint)
        {
            String szSpace = base.ResolveNamespace(m_NamespaceURI);
            String szNamespace = Resources.ResourceStrings.DynamicMediaNamespaceUri();
            String szNSPrefix = base.ResolveNamespace(szNamespace);
            if (szNSPrefix == null)
                szNSPrefix = Resources.ResourceStrings.DynamicMediaPrefix();
            StructField[] properties = GetStructFields(szSpace, firstSubSectionHint, szNSPrefix);

            if (properties == null)
                return null;

            return new ImGearXMPBeatSpliceStretch(properties);
        }

        /// <summary>
        /// Serialization goes through BuildEntries, so an empty beat splice structure is passed on
        /// as null.
        /// </summary>
        internal void SetBeatSpliceStretch(string firstSubSectionHint, ImGearXMPBeatSpliceStretch value)
        {
            StructField[] properties = value == null ? null : value.BuildEntries();
            String szSpace = base.ResolveNamespace(m_NamespaceURI);
            String szNamespace = Resources.ResourceStrings.DynamicMediaNamespaceUri();
            String szNSPrefix = base.ResolveNamespace(szNamespace);
            if (szNSPrefix == null)
                szNSPrefix = Resources.ResourceStrings.DynamicMediaPrefix();
            SetStructValue(szSpace,
                firstSubSectionHint, szNSPrefix, 
                Resources.ResourceStrings.DynamicMediaNamespaceUri(), properties);
        }

        /// <summary>
        /// Reads a colorant. Unlike the other accessors, its field prefix is resolved against the
        /// Colorant namespace and falls back to the Colorant prefix. This hides the base member, so
        /// real-valued tags such as Tempo call base.GetRealProperty.
        /// </summary>
        internal new ImGearXMPColorant GetRealProperty(string firstSubSectionHint)
        {
            String szSpace = base.ResolveNamespace(m_NamespaceURI);
            String szNamespace = Resources.ResourceStrings.ColorantNamespaceUri();
            String szNSPrefix = base.ResolveNamespace(szNamespace);
            if (szNSPrefix == null)
                szNSPrefix = Resources.ResourceStrings.ColorantPrefix();
            StructField[] properties = GetStructFields(szSpace, firstSubSectionHint, szNSPrefix);

            if (properties == null)
                return null;

            return new ImGearXMPColorant(properties);
        }

        /// <summary>
        /// Colorant fields come from GetFields and are written under the Colorant namespace,
        /// matching how GetRealProperty reads them.
        /// </summary>
        internal void SetColorant(string firstSubSectionHint, ImGearXMPColorant value)
        {
            StructField[] properties = value == null ? null : value.GetFields();
            String szSpace = base.ResolveNamespace(m_NamespaceURI);
            String szNamespace = Resources.ResourceStrings.ColorantNamespaceUri();
            String szNSPrefix = base.ResolveNamespace(szNamespace);
            if (szNSPrefix == null)
                szNSPrefix = Resources.ResourceStrings.ColorantPrefix();
            SetStructValue(szSpace,
                firstSubSectionHint, szNSPrefix,
                Resources.ResourceStrings.ColorantNamespaceUri(), properties);
        }
        #endregion Tags Getters/Setters


        /// <summary>
        /// Gets/Sets a reference to the project containing this asset.
        /// </summary>
        public ImGearXMPProjectLink ProjectRef
        {
            get
            {
                // The local ResolveNamespace overload is selected by its string argument and
                // returns a project link.
                return ResolveNamespace(Resources.ResourceStrings.ProjectRefTag());
            }
            set
            {
                SetProjectLink(Resources.ResourceStrings.ProjectRefTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the video frame rate.
        /// </summary>
        public ImGearXMPString VideoFrameRate
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.VideoFrameRateTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.VideoFrameRateTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets video frame size.
        /// </summary>
        public ImGearXMPDimensions VideoFrameSize
        {
            get
            {
                return GetDimensionsProperty(Resources.ResourceStrings.VideoFrameSizeTag());
            }
            set
            {
                SetDimensionsProperty(Resources.ResourceStrings.VideoFrameSizeTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets Video pixel aspect ratio.
        /// </summary>
        public ImGearXMPRational VideoPixelAspectRatio
        {
            get
            {
                return GetRationalProperty(Resources.ResourceStrings.VideoPixelAspectRatioTag());
            }
            set
            {
                SetRationalProperty(Resources.ResourceStrings.VideoPixelAspectRatioTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets Video pixel depth.
        /// </summary>
        public ImGearXMPString VideoPixelDepth
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.VideoPixelDepthTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.VideoPixelDepthTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets video color space.
        /// </summary>
        public ImGearXMPString VideoColorSpace
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.VideoColorSpaceTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.VideoColorSpaceTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets video alpha mode.
        /// </summary>
        public ImGearXMPString VideoAlphaMode
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.VideoAlphaModeTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.VideoAlphaModeTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets video alpha premultipled color.
        /// </summary>
        public ImGearXMPColorant VideoAlphaPremultipleColor
        {
            get
            {
                // GetRealProperty here is the local overload, which returns a colorant and not a
                // real.
                return GetRealProperty(Resources.ResourceStrings.VideoAlphaPremultipleColorTag());
            }
            set
            {
                SetColorant(Resources.ResourceStrings.VideoAlphaPremultipleColorTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets value whether pixels with alpha=1 are considered transparent.
        /// </summary>
        public ImGearXMPBoolean VideoAlphaUnityIsTransparent
        {
            get
            {
                // The base member is called explicitly because the local GetBooleanProperty
                // returns beat splice parameters.
                return base.GetBooleanProperty(Resources.ResourceStrings.VideoAlphaUnityIsTransparentTag());
            }
            set
            {
                SetBooleanProperty(Resources.ResourceStrings.VideoAlphaUnityIsTransparentTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the video compression ID.
        /// </summary>
        public ImGearXMPString VideoCompressor
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.VideoCompressorTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.VideoCompressorTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the field order for interlaced video. Value can be "Upper", "Lower" or an empty string."
        /// </summary>
        public ImGearXMPString VideoFieldOrder
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.VideoFieldOrderTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.VideoFieldOrderTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the pull-down phase for film-original material. Value can be "WSSWW", "SSWWW", "SWWWS", "WWWSS", "WWSSW" or an empty string.
        /// </summary>
        public ImGearXMPString PullDown
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.PullDownTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.PullDownTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the audio sample rate.
        /// </summary>
        public ImGearXMPInteger AudioSampleRate
        {
            get
            {
                // The base member is called explicitly because the local GetIntegerProperty
                // returns a time.
                return base.GetIntegerProperty(Resources.ResourceStrings.AudioSampleRateTag());
            }
            set
            {
                SetIntegerProperty(Resources.ResourceStrings.AudioSampleRateTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the encoded sample format. Value can be "Int", "Float" or an empty string.
        /// </summary>
        public ImGearXMPString AudioSampleType
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.AudioSampleTypeTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.AudioSampleTypeTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the audio channel configuration. Value can be "1AD", "1DM", "1C", "1M", "1Lt", "1Rt", "2AD", "2DM", "2Lt_Rt", "2Lt_Rt_DM", "2Lt_Rt_Doly", "3Lt_Ct_Rt", "4Lt_Rt_Ls_Rs", "5Lt_Rt_Ls_Rs_C", "6Lt_Rt_Lc_Rc_C_Cs", "7Lt_Rt_Lc_Rc_C_Ls_Rs", "8Lt_Rt_Ls_Rs_C_Lsx_Rsx_Cs" or an empty string."
        /// </summary>
        public ImGearXMPString AudioChannelType
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.AudioChannelTypeTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.AudioChannelTypeTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the name of the audio compression used. Value can be "MACE3", "MACE6", "ADPCM" or an empty string."
        /// </summary>
        public ImGearXMPString AudioCompressor
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.AudioCompressorTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.AudioCompressorTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the speaker configuration of the 5.1 audio file. Value can be "L, R, C, LFE, Ls, Rs" or an empty string."
        /// </summary>
        public ImGearXMPString SpeakerPlacement
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.SpeakerPlacementTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.SpeakerPlacementTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the file data rate in bytes/second.
        /// </summary>
        public ImGearXMPRational FileDataRate
        {
            get
            {
                return GetRationalProperty(Resources.ResourceStrings.FileDataRateTag());
            }
            set
            {
                SetRationalProperty(Resources.ResourceStrings.FileDataRateTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the name of the tape the clip was recorded to.
        /// </summary>
        public ImGearXMPString TapeName
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.TapeNameTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.TapeNameTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets alternative tape name, set from a remote system.
        /// </summary>
        public ImGearXMPString AltTapeName
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.AltTapeNameTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.AltTapeNameTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the duration of the media element.
        /// </summary>
        public ImGearXMPTime Duration
        {
            get
            {
                // The local GetIntegerProperty reads the media duration tag as a time structure.
                return GetIntegerProperty(Resources.ResourceStrings.MediaDurationTag());
            }
            set
            {
                SetTime(Resources.ResourceStrings.MediaDurationTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the name of the video scene.
        /// </summary>
        public ImGearXMPString Scene
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.SceneTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.SceneTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the name of the video shot or take.
        /// </summary>
        public ImGearXMPString ShotName
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.ShotNameTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.ShotNameTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the date the video shot or take was taken.
        /// </summary>
        public ImGearXMPDate ShotDate
        {
            get
            {
                return GetDateProperty(Resources.ResourceStrings.ShotDateTag());
            }
            set
            {
                SetDateProperty(Resources.ResourceStrings.ShotDateTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the name of the general location the video shot or take was taken.
        /// </summary>
        public ImGearXMPString Shotlocation
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.ShotLocationTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.ShotLocationTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets a comment made by the logger when the clip was originally logged.
        /// </summary>
        public ImGearXMPString LogComment
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.LogCommentTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.LogCommentTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets a list of markers: positions in video that are of interest to the user or software.
        /// </summary>
        public ImGearXMPSeq<ImGearXMPMarker> Markers
        {
            get
            {
                // Markers are read by matching the namespace URI. Writing also passes the prefix
                // so that new elements can be qualified.
                return GetStructSeq<ImGearXMPMarker>(Resources.ResourceStrings.MarkersTag(), Resources.ResourceStrings.DynamicMediaNamespaceUri());
            }
            set
            {
                // The items are written as an ordered sequence, so the order of the markers is
                // kept.
                SetStructSeq<ImGearXMPMarker>(Resources.ResourceStrings.MarkersTag(), 
                    Resources.ResourceStrings.DynamicMediaPrefix(), 
                    Resources.ResourceStrings.DynamicMediaNamespaceUri(), value);
            }
        }

        /// <summary>
        /// Gets/Sets a list of media referenced from this media element.
        /// </summary>
        public ImGearXMPBag<ImGearXMPMedia> ContributedMedia
        {
            get
            {
                // Contributed media is read as an unordered bag of media structures.
                return GetStructBag<ImGearXMPMedia>(Resources.ResourceStrings.ContributedMediaTag(), Resources.ResourceStrings.DynamicMediaNamespaceUri());
            }
            set
            {
                SetStructBag<ImGearXMPMedia>(Resources.ResourceStrings.ContributedMediaTag(), 
                    Resources.ResourceStrings.DynamicMediaPrefix(), 
                    Resources.ResourceStrings.DynamicMediaNamespaceUri(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the absolute path to an audio file containing all of the peak data for the video file media.
        /// </summary>
        public ImGearXMPString AbsPeakAudioFilePath
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.AbsPeakAudioFilePathTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.AbsPeakAudioFilePathTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the path to an audio file containing all of the peak data for the video file media. Relative to the media path, may be a simple filename.
        /// </summary>
        public ImGearXMPString RelativePeakAudioFilePath
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.RelativePeakAudioFilePathTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.RelativePeakAudioFilePathTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the file modification date of the video file.
        /// </summary>
        public ImGearXMPDate VideoModDate
        {
            get
            {
                return GetDateProperty(Resources.ResourceStrings.VideoModDateTag());
            }
            set
            {
                SetDateProperty(Resources.ResourceStrings.VideoModDateTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the file modification date of the audio file.
        /// </summary>
        public ImGearXMPDate AudioModDate
        {
            get
            {
                return GetDateProperty(Resources.ResourceStrings.AudioModDateTag());
            }
            set
            {
                SetDateProperty(Resources.ResourceStrings.AudioModDateTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the date the metadata xmpDM:videoMod, xmpDM:audioMod and xmpDM:media. 
        /// modified properties were modified. This may be later than the actual file modification date if that is updated only when the #video or #audio media data is changed.
        /// </summary>
        public ImGearXMPDate MetadataModDate
        {
            get
            {
                return GetDateProperty(Resources.ResourceStrings.MetadataModDateTag());
            }
            set
            {
                SetDateProperty(Resources.ResourceStrings.MetadataModDateTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the artist name.
        /// </summary>
        public ImGearXMPString Artist
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.ArtistTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.ArtistTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the album name.
        /// </summary>
        public ImGearXMPString Album
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.AlbumTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.AlbumTag(), value);
            }
        }

        /// <summary>
        /// Gets or sets the track number.
        /// </summary>
        public ImGearXMPInteger TrackNumber
        {
            get
            {
                // The base member is called explicitly, since the local GetIntegerProperty is the
                // time accessor.
                return base.GetIntegerProperty(Resources.ResourceStrings.TrackNumberTag());
            }
            set
            {
                SetIntegerProperty(Resources.ResourceStrings.TrackNumberTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the music genre.
        /// </summary>
        public ImGearXMPString Genre
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.GenreTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.GenreTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the copyright information.
        /// </summary>
        public ImGearXMPString Copyright
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.CopyrightTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.CopyrightTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the release date.
        /// </summary>
        public ImGearXMPDate ReleaseDate
        {
            get
            {
                return GetDateProperty(Resources.ResourceStrings.ReleaseDateTag());
            }
            set
            {
                SetDateProperty(Resources.ResourceStrings.ReleaseDateTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the music composer.
        /// </summary>
        public ImGearXMPString Composer
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.ComposerTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.ComposerTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the engineer who worked on this music.
        /// </summary>
        public ImGearXMPString Engineer
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.EngineerTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.EngineerTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the tempo in beats per minute (BPM).
        /// </summary>
        public ImGearXMPReal Tempo
        {
            get
            {
                // The base member is called explicitly, since the local GetRealProperty returns a
                // colorant.
                return base.GetRealProperty(Resources.ResourceStrings.TempoTag());
            }
            set
            {
                SetRealProperty(Resources.ResourceStrings.TempoTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the main instrument.
        /// </summary>
        public ImGearXMPString Instrument
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.InstrumentTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.InstrumentTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the introduction time.
        /// </summary>
        public ImGearXMPTime IntroTime
        {
            get
            {
                // Intro time, out cue and relative time stamp are all times, read through the
                // local GetIntegerProperty.
                return GetIntegerProperty(Resources.ResourceStrings.IntroTimeTag());
            }
            set
            {
                SetTime(Resources.ResourceStrings.IntroTimeTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the outcue time.
        /// </summary>
        public ImGearXMPTime OutCue
        {
            get
            {
                return GetIntegerProperty(Resources.ResourceStrings.OutCueTag());
            }
            set
            {
                SetTime(Resources.ResourceStrings.OutCueTag(), value);
            }
        }
        /// <summary>
        /// Gets/Sets the relative time stamp time.
        /// </summary>
        public ImGearXMPTime RelativeTimeStamp
        {
            get
            {
                return GetIntegerProperty(Resources.ResourceStrings.RelativeTimeStampTag());
            }
            set
            {
                SetTime(Resources.ResourceStrings.RelativeTimeStampTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets whether this file can be looped seamlessly.
        /// </summary>
        public ImGearXMPBoolean Loop
        {
            get
            {
                // The base member is called explicitly, since the local GetBooleanProperty returns
                // beat splice parameters.
                return base.GetBooleanProperty(Resources.ResourceStrings.LoopTag());
            }
            set
            {
                SetBooleanProperty(Resources.ResourceStrings.LoopTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the number of beats.
        /// </summary>
        public ImGearXMPReal NumberOfBeats
        {
            get
            {
                // The base member is called explicitly to get a real and not a colorant.
                return base.GetRealProperty(Resources.ResourceStrings.NumberOfBeatsTag());
            }
            set
            {
                SetRealProperty(Resources.ResourceStrings.NumberOfBeatsTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the musical key that the music is in. Value can be "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" or an empty string.
        /// </summary>
        public ImGearXMPString Key
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.KeyTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.KeyTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the audio stretch algorithm to be used when scaling the media item while placing it in the project. Value can be "Fixed length", "Time-Scale", "Resample", "Beat Splice" or an empty string
        /// </summary>
        public ImGearXMPString StretchMode
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.StretchModeTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.StretchModeTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the parameters of the time-scale stretch mode.
        /// </summary>
        public ImGearXMPTimeScaleStretch TimeScaleParams
        {
            get
            {
                // The local GetEnumProperty returns time-scale stretch parameters, or null when
                // they are absent.
                return GetEnumProperty(Resources.ResourceStrings.TimeScaleParamsTag());
            }
            set
            {
                SetTimeScaleStretch(Resources.ResourceStrings.TimeScaleParamsTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the parameters of the resample stretch mode.
        /// </summary>
        public ImGearXMPString ResampleParams
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.ResampleParamsTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.ResampleParamsTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the parameters of the beat splice stretch mode.
        /// </summary>
        public ImGearXMPBeatSpliceStretch BeatSpliceParams
        {
            get
            {
                // The local GetBooleanProperty returns beat splice parameters, or null when they
                // are absent.
                return GetBooleanProperty(Resources.ResourceStrings.BeatSpliceParamsTag());
            }
            set
            {
                SetBeatSpliceStretch(Resources.ResourceStrings.BeatSpliceParamsTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the time signature of the music.
        /// </summary>
        public ImGearXMPString TimeSignature
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.TimeSignatureTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.TimeSignatureTag(), value);
            }
        }

        /// <summary>
        /// Gets/Sets the musical scale that the music is in.
        /// </summary>
        public ImGearXMPString ScaleType
        {
            get
            {
                return GetStringProperty(Resources.ResourceStrings.ScaleTypeTag());
            }
            set
            {
                SetStringProperty(Resources.ResourceStrings.ScaleTypeTag(), value);
            }
        }

        /// <summary>
        /// FindMetadata and AttachMetadata key the child tree by this value, so it must match the
        /// name of the tree being attached.
        /// </summary>
        private static string m_NamespaceURI = Resources.ResourceStrings.DynamicMediaNamespaceUri();
        private static string m_PrefixUsedDefault = Resources.ResourceStrings.DynamicMediaPrefix();
    }
}
