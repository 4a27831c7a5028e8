namespace ImageGear.Formats.Common
{
    /// <summary>
    /// XMP property and structure field names of the dynamic media schema. A name given as schema_name is the
    /// property "name"; the others are the name itself.
    /// </summary>
    internal static class XMPConstants
    {
        internal const string basicMediaMetadata_absPeakAudioFilePath = "absPeakAudioFilePath";
        internal const string basicMediaMetadata_album = "album";
        internal const string basicMediaMetadata_altTapeName = "altTapeName";
        internal const string basicMediaMetadata_artist = "artist";
        internal const string basicMediaMetadata_audioChannelType = "audioChannelType";
        internal const string basicMediaMetadata_audioCompressor = "audioCompressor";
        internal const string basicMediaMetadata_audioModDate = "audioModDate";
        internal const string basicMediaMetadata_audioSampleRate = "audioSampleRate";
        internal const string basicMediaMetadata_audioSampleType = "audioSampleType";
        internal const string basicMediaMetadata_beatSpliceParams = "beatSpliceParams";
        internal const string basicMediaMetadata_composer = "composer";
        internal const string basicMediaMetadata_contributedMedia = "contributedMedia";
        internal const string basicMediaMetadata_copyright = "copyright";
        internal const string basicMediaMetadata_duration = "duration";
        internal const string basicMediaMetadata_engineer = "engineer";
        internal const string basicMediaMetadata_fileDataRate = "fileDataRate";
        internal const string basicMediaMetadata_genre = "genre";
        internal const string basicMediaMetadata_instrument = "instrument";
        internal const string basicMediaMetadata_introTime = "introTime";
        internal const string basicMediaMetadata_key = "key";
        internal const string basicMediaMetadata_logComment = "logComment";
        internal const string basicMediaMetadata_loop = "loop";
        internal const string basicMediaMetadata_markers = "markers";
        internal const string basicMediaMetadata_metadataModDate = "metadataModDate";
        internal const string basicMediaMetadata_numberOfBeats = "numberOfBeats";
        internal const string basicMediaMetadata_outCue = "outCue";
        internal const string basicMediaMetadata_projectRef = "projectRef";
        internal const string basicMediaMetadata_pullDown = "pullDown";
        internal const string basicMediaMetadata_relativePeakAudioFilePath = "relativePeakAudioFilePath";
        internal const string basicMediaMetadata_relativeTimestamp = "relativeTimestamp";
        internal const string basicMediaMetadata_releaseDate = "releaseDate";
        internal const string basicMediaMetadata_resampleParams = "resampleParams";
        internal const string basicMediaMetadata_scaleType = "scaleType";
        internal const string basicMediaMetadata_scene = "scene";
        internal const string basicMediaMetadata_shotDate = "shotDate";
        internal const string basicMediaMetadata_shotLocation = "shotLocation";
        internal const string basicMediaMetadata_shotName = "shotName";
        internal const string basicMediaMetadata_speakerPlacement = "speakerPlacement";
        internal const string basicMediaMetadata_stretchMode = "stretchMode";
        internal const string basicMediaMetadata_tapeName = "tapeName";
        internal const string basicMediaMetadata_tempo = "tempo";
        internal const string basicMediaMetadata_timeScaleParams = "timeScaleParams";
        internal const string basicMediaMetadata_timeSignature = "timeSignature";
        internal const string basicMediaMetadata_videoAlphaMode = "videoAlphaMode";
        internal const string basicMediaMetadata_videoAlphaPremultipleColor = "videoAlphaPremultipleColor";
        internal const string basicMediaMetadata_videoAlphaUnityIsTransparent = "videoAlphaUnityIsTransparent";
        internal const string basicMediaMetadata_videoColorSpace = "videoColorSpace";
        internal const string basicMediaMetadata_videoCompressor = "videoCompressor";
        internal const string basicMediaMetadata_videoFieldOrder = "videoFieldOrder";
        internal const string basicMediaMetadata_videoFrameRate = "videoFrameRate";
        internal const string basicMediaMetadata_videoFrameSize = "videoFrameSize";
        internal const string basicMediaMetadata_videoModDate = "videoModDate";
        internal const string basicMediaMetadata_videoPixelAspectRatio = "videoPixelAspectRatio";
        internal const string basicMediaMetadata_videoPixelDepth = "videoPixelDepth";
        internal const string comment = "comment";
        internal const string dc_mediaMetadata_trackNumber = "trackNumber";
        internal const string duration = "duration";
        internal const string frameOverlappingPercentage = "frameOverlappingPercentage";
        internal const string frameSize = "frameSize";
        internal const string location = "location";
        internal const string managed = "managed";
        internal const string name = "name";
        internal const string path = "path";
        internal const string quality = "quality";
        internal const string riseInDecibel = "riseInDecibel";
        internal const string riseInTimeDuration = "riseInTimeDuration";
        internal const string startTime = "startTime";
        internal const string target = "target";
        internal const string track = "track";
        internal const string type = "type";
        internal const string useFileBeatsMarker = "useFileBeatsMarker";
        internal const string webStatement = "webStatement";
    }
}
