/*
 * Exposes XMP metadata for the "exif" and "aux" namespaces as typed properties, plus three small
 * structure types for the DynamicMedia schema. Each EXIF or AUX wrapper sits on one child of a
 * metadata tree, found by the key "exif" or "aux"; its static GetMetadata and SetMetadata attach a
 * wrapper to that child or detach it. Scalar properties go through the base class's typed Get/Set
 * helpers under a fixed property name. Structure-valued properties go through GetStructureElements
 * and SetStructureElements as StructureField arrays. Those arrays are built into typed objects on
 * read and flattened back with GetFields on write. The DynamicMedia types do the same conversion
 * between named fields and their own typed members.
 */
using System;
using System.Collections.Generic;
using ImageGear.Core;
using StructureField = A.StructureField;
using ImageGear.Formats.EXIF;
using ImageGear.Formats.TIF;
using ImageGear.Formats.Common;

namespace ImageGear.Formats.XMP.EXIF
{
    /// <summary>
    /// Typed view over the metadata subtree keyed "exif". Every property reads from and writes to
    /// that subtree through the base class, so the wrapper keeps no values of its own.
    /// </summary>
    public class ImGearEXIFXMPMetadata : ImGearXMPFormatMetadata
    {
        /// <summary>
        /// Wraps a subtree that already exists; GetMetadata uses this to build a wrapper around the
        /// child it finds.
        /// </summary>
        internal ImGearEXIFXMPMetadata(ImGearMetadataTree tree) : base(tree)
        {
        }

        public ImGearEXIFXMPMetadata()
            : base()
        {
        }

        /// <summary>
        /// One string serves as the child key in the parent tree, as the namespace passed to
        /// GetNamespacePrefix, and as the value returned by Uri. SetMetadata compares a wrapper's
        /// tree name against it, so changing it changes which child is found, replaced and
        /// accepted.
        /// </summary>
        private static string name = "exif";
        /// <summary>
        /// Fallback prefix used by subPrefix when the tree has no prefix registered for the
        /// namespace; Prefix also returns it.
        /// </summary>
        private static string prefix = "exif";

        /// <summary>
        /// Returns the same "exif" string that Prefix returns, not a separate URI value.
        /// </summary>
        internal override string Uri
        {
            get
            {
                return name;
            }
        }

        internal override string Prefix
        {
            get
            {
                return prefix;
            }
        }

        /// <summary>
        /// Picks the prefix for structure field names. For example, if the tree maps the namespace
        /// to "ex", fields are looked up under "ex"; if GetNamespacePrefix returns null, it falls
        /// back to "exif". The structure methods pass the raw lookup result as well, which can
        /// still be null where this property cannot.
        /// </summary>
        private string subPrefix
        {
            get
            {
                string result = GetNamespacePrefix(name);
                if (result == null)
                    result = prefix;
                return result;
            }
        }

        /// <summary>
        /// Returns null when the parent has no "exif" child. Otherwise it caches the wrapper in the
        /// child's Object slot, so repeated calls return the same instance and share its state.
        /// </summary>
        internal static ImGearEXIFXMPMetadata GetMetadata(ImGearMetadataTree tree)
        {
            ImGearMetadataTree subtree = tree.Children.GetTree(name);

            if (subtree != null)
            {
                // Any object of another type stored in the slot is replaced by a new wrapper
                // around the same subtree.
                if ((subtree.Object == null) || !(subtree.Object is ImGearEXIFXMPMetadata))
                    subtree.Object = new ImGearEXIFXMPMetadata(subtree);

                // The slot holds a wrapper of this type at this point, so the cast does not yield
                // null here.
                return subtree.Object as ImGearEXIFXMPMetadata;
            }
            else
                return null;
        }

        /// <summary>
        /// The type check runs before the parent is touched, so a wrapper whose tree has a
        /// different name never removes the existing child. A null metadata argument passes the
        /// check and only removes the current "exif" child.
        /// </summary>
        internal static void SetMetadata(ImGearMetadataTree tree, ImGearEXIFXMPMetadata metadata)
        {
            if (metadata != null && metadata.Tree.Name != name)
                ImGearException.ThrowError(ImGearErrorCodes.BadMetadataType, "Invalid metadata type.");

            // The previous "exif" child is dropped before the new tree is added, so the new tree
            // takes its place in the parent's children.
            tree.Children.Remove(name);
            if (metadata != null)
                tree.Children.Add(metadata.Tree);
        }

        /// <summary>
        /// Reads the fields stored under beginName and wraps them in a Flash structure. A null
        /// field array becomes a null result, so an absent structure reads as a null property
        /// rather than an empty object.
        /// </summary>
        internal ImGearXMPFlash GetFlash(string beginName)
        {
            StructureField[] structChildren = GetStructureElements(GetNamespacePrefix(name), beginName, subPrefix);
            if (structChildren != null)
                return new ImGearXMPFlash(structChildren);
            return null;
        }

        /// <summary>
        /// A null value sends null fields to SetStructureElements. A non-null value is flattened
        /// with GetFields first; the field list, the namespace name and both prefixes are passed on
        /// together.
        /// </summary>
        internal void SetFlash(string beginName, ImGearXMPFlash value)
        {
            StructureField[] structChildren = value == null ? null : value.GetFields();
            SetStructureElements(GetNamespacePrefix(name), beginName, subPrefix, name, structChildren);
        }

        /// <summary>
        /// Same read path as GetFlash; only the structure type built from the fields differs.
        /// </summary>
        internal ImGearXMPCFAPattern GetCFAPattern(string beginName)
        {
            StructureField[] structChildren = GetStructureElements(GetNamespacePrefix(name), beginName, subPrefix);
            if (structChildren != null)
                return new ImGearXMPCFAPattern(structChildren);
            return null;
        }

        /// <summary>
        /// Same write path as SetFlash: null value gives null fields, otherwise the CFA pattern's
        /// own GetFields output is stored.
        /// </summary>
        internal void SetCFAPattern(string beginName, ImGearXMPCFAPattern value)
        {
            StructureField[] structChildren = value == null ? null : value.GetFields();
            SetStructureElements(GetNamespacePrefix(name), beginName, subPrefix, name, structChildren);
        }

        /// <summary>
        /// Same read path as GetFlash, building a device-settings structure; null when no fields
        /// are found.
        /// </summary>
        internal ImGearXMPDeviceSettings GetDeviceSettingDescription(string beginName)
        {
            StructureField[] structChildren = GetStructureElements(GetNamespacePrefix(name), beginName, subPrefix);
            if (structChildren != null)
                return new ImGearXMPDeviceSettings(structChildren);
            return null;
        }

        /// <summary>
        /// Same write path as SetFlash, flattening the device-settings structure with GetFields.
        /// </summary>
        internal void SetDeviceSettingDescription(string beginName, ImGearXMPDeviceSettings value)
        {
            StructureField[] structChildren = value == null ? null : value.GetFields();
            SetStructureElements(GetNamespacePrefix(name), beginName, subPrefix, name, structChildren);
        }

        /// <summary>
        /// Same read path as GetFlash, building an OECF/SFR structure; used by both OECF and
        /// SpatialFrequencyResponse under different beginName values.
        /// </summary>
        internal ImGearXMPOECFSFR GetOECFSFR(string beginName)
        {
            StructureField[] structChildren = GetStructureElements(GetNamespacePrefix(name), beginName, subPrefix);
            if (structChildren != null)
                return new ImGearXMPOECFSFR(structChildren);
            return null;
        }

        /// <summary>
        /// Same write path as SetFlash for the OECF/SFR structure.
        /// </summary>
        internal void SetOECFSFR(string beginName, ImGearXMPOECFSFR value)
        {
            StructureField[] structChildren = value == null ? null : value.GetFields();
            SetStructureElements(GetNamespacePrefix(name), beginName, subPrefix, name, structChildren);
        }
        #region EXIF namespace properties

        /// <summary>
        /// Each property in this region maps to an XMP property whose name is the string literal
        /// passed to the helper. The getter returns whatever the base helper yields for that name,
        /// and the setter hands the value straight to the matching Set helper. Renaming a literal
        /// changes which stored property is read and written.
        /// </summary>
        public ImGearXMPString ExifVersion
        {
            get { return GetString("ExifVersion"); }
            set { SetString("ExifVersion", value); }
        }
        public ImGearXMPString FlashpixVersion
        {
            get { return GetString("FlashpixVersion"); }
            set { SetString("FlashpixVersion", value); }
        }
        /// <summary>
        /// Enum-typed properties wrap the stored value in ImGearXMPEnum of the given EXIF enum
        /// type, so the enum chosen here decides how the stored value is interpreted.
        /// </summary>
        public ImGearXMPEnum<ImGearEXIFColorSpace> ColorSpace
        {
            get { return GetEnum<ImGearEXIFColorSpace>("ColorSpace"); }
            set { SetEnum<ImGearEXIFColorSpace>("ColorSpace", value); }
        }
        /// <summary>
        /// Stored as an ordered sequence of integers through GetSeqInteger, not as a single value.
        /// </summary>
        public ImGearXMPSeq<ImGearXMPInteger> ComponentsConfiguration
        {
            get { return GetSeqInteger("ComponentsConfiguration"); }
            set { SetSeqInteger("ComponentsConfiguration", value); }
        }
        public ImGearXMPRational CompressedBitsPerPixel
        {
            get { return GetRational("CompressedBitsPerPixel"); }
            set { SetRational("CompressedBitsPerPixel", value); }
        }
        public ImGearXMPInteger PixelXDimension
        {
            get { return GetInteger("PixelXDimension"); }
            set { SetInteger("PixelXDimension", value); }
        }
        public ImGearXMPInteger PixelYDimension
        {
            get { return GetInteger("PixelYDimension"); }
            set { SetInteger("PixelYDimension", value); }
        }
        /// <summary>
        /// UserComment is a language-alternative value, so it can hold text in more than one
        /// language.
        /// </summary>
        public ImGearXMPLangAlt UserComment
        {
            get { return GetLangAlt("UserComment"); }
            set { SetLangAlt("UserComment", value); }
        }
        public ImGearXMPString RelatedSoundFile
        {
            get { return GetString("RelatedSoundFile"); }
            set { SetString("RelatedSoundFile", value); }
        }
        /// <summary>
        /// DateTimeOriginal and DateTimeDigitized are read and written as XMP dates through GetDate
        /// and SetDate.
        /// </summary>
        public ImGearXMPDate DateTimeOriginal
        {
            get { return GetDate("DateTimeOriginal"); }
            set { SetDate("DateTimeOriginal", value); }
        }
        public ImGearXMPDate DateTimeDigitized
        {
            get { return GetDate("DateTimeDigitized"); }
            set { SetDate("DateTimeDigitized", value); }
        }
        public ImGearXMPRational ExposureTime
        {
            get { return GetRational("ExposureTime"); }
            set { SetRational("ExposureTime", value); }
        }
        public ImGearXMPRational FNumber
        {
            get { return GetRational("FNumber"); }
            set { SetRational("FNumber", value); }
        }
        public ImGearXMPEnum<ImGearEXIFExposureProgram> ExposureProgram
        {
            get { return GetEnum<ImGearEXIFExposureProgram>("ExposureProgram"); }
            set { SetEnum<ImGearEXIFExposureProgram>("ExposureProgram", value); }
        }
        public ImGearXMPString SpectralSensitivity
        {
            get { return GetString("SpectralSensitivity"); }
            set { SetString("SpectralSensitivity", value); }
        }
        /// <summary>
        /// Seq Integer
        /// </summary>
        public ImGearXMPSeq<ImGearXMPInteger> ISOSpeedRatings
        {
            get { return GetSeqInteger("ISOSpeedRatings"); }
            set { SetSeqInteger("ISOSpeedRatings", value); }
        }
        /// <summary>
        /// Point to OECF->SFR structure
        /// </summary>
        public ImGearXMPOECFSFR OECF
        {
            // Uses the OECF/SFR structure path rather than a scalar helper; a null value passed to
            // the setter goes through SetOECFSFR as null fields.
            get { return GetOECFSFR("OECF"); }
            set { SetOECFSFR("OECF", value); }
        }
        public ImGearXMPRational ShutterSpeedValue
        {
            get { return GetRational("ShutterSpeedValue"); }
            set { SetRational("ShutterSpeedValue", value); }
        }
        public ImGearXMPRational ApertureValue
        {
            get { return GetRational("ApertureValue"); }
            set { SetRational("ApertureValue", value); }
        }
        public ImGearXMPRational BrightnessValue
        {
            get { return GetRational("BrightnessValue"); }
            set { SetRational("BrightnessValue", value); }
        }
        public ImGearXMPRational ExposureBiasValue
        {
            get { return GetRational("ExposureBiasValue"); }
            set { SetRational("ExposureBiasValue", value); }
        }
        public ImGearXMPRational MaxApertureValue
        {
            get { return GetRational("MaxApertureValue"); }
            set { SetRational("MaxApertureValue", value); }
        }
        public ImGearXMPRational SubjectDistance
        {
            get { return GetRational("SubjectDistance"); }
            set { SetRational("SubjectDistance", value); }
        }
        /// <summary>
        /// Possible value of this property depends from ImGearEXIFMeteringMode type
        /// </summary>
        public ImGearXMPEnum<ImGearEXIFMeteringMode> MeteringMode
        {
            get { return GetEnum<ImGearEXIFMeteringMode>("MeteringMode"); }
            set { SetEnum<ImGearEXIFMeteringMode>("MeteringMode", value); }
        }
        /// <summary>
        /// Possible value of this property depends from ImGearEXIFLightSource type
        /// </summary>
        public ImGearXMPEnum<ImGearEXIFLightSource> LightSource
        {
            get { return GetEnum<ImGearEXIFLightSource>("LightSource"); }
            set { SetEnum<ImGearEXIFLightSource>("LightSource", value); }
        }
        /// <summary>
        /// Flash is a structure, so it goes through GetFlash and SetFlash under the field name
        /// "Flash" instead of a scalar helper.
        /// </summary>
        public ImGearXMPFlash Flash
        {
            get { return GetFlash("Flash"); }
            set { SetFlash("Flash", value); }
        }
        public ImGearXMPRational FocalLength
        {
            get { return GetRational("FocalLength"); }
            set { SetRational("FocalLength", value); }
        }
        public ImGearXMPSeq<ImGearXMPInteger> SubjectArea
        {
            get { return GetSeqInteger("SubjectArea"); }
            set { SetSeqInteger("SubjectArea", value); }
        }
        public ImGearXMPRational FlashEnergy
        {
            get { return GetRational("FlashEnergy"); }
            set { SetRational("FlashEnergy", value); }
        }
        /// <summary>
        /// Shares the OECF/SFR structure type with OECF; only the field name differs.
        /// </summary>
        public ImGearXMPOECFSFR SpatialFrequencyResponse
        {
            get { return GetOECFSFR("SpatialFrequencyResponse"); }
            set { SetOECFSFR("SpatialFrequencyResponse", value); }
        }
        public ImGearXMPRational FocalPlaneXResolution
        {
            get { return GetRational("FocalPlaneXResolution"); }
            set { SetRational("FocalPlaneXResolution", value); }
        }
        public ImGearXMPRational FocalPlaneYResolution
        {
            get { return GetRational("FocalPlaneYResolution"); }
            set { SetRational("FocalPlaneYResolution", value); }
        }
        /// <summary>
        /// Uses the TIFF resolution-unit enum, not an EXIF-specific one.
        /// </summary>
        public ImGearXMPEnum<ImGearTIFFResolutionUnit> FocalPlaneResolutionUnit
        {
            get { return GetEnum<ImGearTIFFResolutionUnit>("FocalPlaneResolutionUnit"); }
            set { SetEnum<ImGearTIFFResolutionUnit>("FocalPlaneResolutionUnit", value); }
        }
        /// <summary>
        /// Integer(Zero-based column) Integer(Zero-based row)
        /// </summary>
        public ImGearXMPSeq<ImGearXMPInteger> SubjectLocation
        {
            get { return GetSeqInteger("SubjectLocation"); }
            set { SetSeqInteger("SubjectLocation", value); }
        }
        public ImGearXMPRational ExposureIndex
        {
            get { return GetRational("ExposureIndex"); }
            set { SetRational("ExposureIndex", value); }
        }
        /// <summary>
        /// Possible value of this property depends from ImGearEXIFSensingMethod type
        /// </summary>
        public ImGearXMPEnum<ImGearEXIFSensingMethod> SensingMethod
        {
            get { return GetEnum<ImGearEXIFSensingMethod>("SensingMethod"); }
            set { SetEnum<ImGearEXIFSensingMethod>("SensingMethod", value); }
        }
        /// <summary>
        /// Possible value of this property depends from ImGearEXIFFileSource type
        /// </summary>
        public ImGearXMPEnum<ImGearEXIFFileSource> FileSource
        {
            get { return GetEnum<ImGearEXIFFileSource>("FileSource"); }
            set { SetEnum<ImGearEXIFFileSource>("FileSource", value); }
        }
        /// <summary>
        /// Possible value of this property depends from ImGearEXIFSceneType type
        /// </summary>
        public ImGearXMPEnum<ImGearEXIFSceneType> SceneType
        {
            get { return GetEnum<ImGearEXIFSceneType>("SceneType"); }
            set { SetEnum<ImGearEXIFSceneType>("SceneType", value); }
        }
        /// <summary>
        /// CFAPattern is read and written through the CFA-pattern structure helpers.
        /// </summary>
        public ImGearXMPCFAPattern CFAPattern
        {
            get { return GetCFAPattern("CFAPattern"); }
            set { SetCFAPattern("CFAPattern", value); }
        }
        public ImGearXMPEnum<ImGearEXIFCustomRendered> CustomRendered
        {
            get { return GetEnum<ImGearEXIFCustomRendered>("CustomRendered"); }
            set { SetEnum<ImGearEXIFCustomRendered>("CustomRendered", value); }
        }
        public ImGearXMPEnum<ImGearEXIFExposureMode> ExposureMode
        {
            get { return GetEnum<ImGearEXIFExposureMode>("ExposureMode"); }
            set { SetEnum<ImGearEXIFExposureMode>("ExposureMode", value); }
        }
        public ImGearXMPEnum<ImGearEXIFWhiteBalanceMode> WhiteBalance
        {
            get { return GetEnum<ImGearEXIFWhiteBalanceMode>("WhiteBalance"); }
            set { SetEnum<ImGearEXIFWhiteBalanceMode>("WhiteBalance", value); }
        }
        public ImGearXMPRational DigitalZoomRatio
        {
            get { return GetRational("DigitalZoomRatio"); }
            set { SetRational("DigitalZoomRatio", value); }
        }
        /// <summary>
        /// Unlike the other focal values, this one is an integer, not a rational.
        /// </summary>
        public ImGearXMPInteger FocalLengthIn35mmFilm
        {
            get { return GetInteger("FocalLengthIn35mmFilm"); }
            set { SetInteger("FocalLengthIn35mmFilm", value); }
        }
        public ImGearXMPEnum<ImGearEXIFSceneCaptureType> SceneCaptureType
        {
            get { return GetEnum<ImGearEXIFSceneCaptureType>("SceneCaptureType"); }
            set { SetEnum<ImGearEXIFSceneCaptureType>("SceneCaptureType", value); }
        }
        public ImGearXMPEnum<ImGearEXIFGainControl> GainControl
        {
            get { return GetEnum<ImGearEXIFGainControl>("GainControl"); }
            set { SetEnum<ImGearEXIFGainControl>("GainControl", value); }
        }
        public ImGearXMPEnum<ImGearEXIFContrastMode> Contrast
        {
            get { return GetEnum<ImGearEXIFContrastMode>("Contrast"); }
            set { SetEnum<ImGearEXIFContrastMode>("Contrast", value); }
        }
        public ImGearXMPEnum<ImGearEXIFSaturationMode> Saturation
        {
            get { return GetEnum<ImGearEXIFSaturationMode>("Saturation"); }
            set { SetEnum<ImGearEXIFSaturationMode>("Saturation", value); }
        }
        public ImGearXMPEnum<ImGearEXIFSharpnessMode> Sharpness
        {
            get { return GetEnum<ImGearEXIFSharpnessMode>("Sharpness"); }
            set { SetEnum<ImGearEXIFSharpnessMode>("Sharpness", value); }
        }
        /// <summary>
        /// Device settings are a structure, handled by GetDeviceSettingDescription and
        /// SetDeviceSettingDescription.
        /// </summary>
        public ImGearXMPDeviceSettings DeviceSettingDescription
        {
            get { return GetDeviceSettingDescription("DeviceSettingDescription"); }
            set { SetDeviceSettingDescription("DeviceSettingDescription", value); }
        }
        public ImGearXMPEnum<ImGearEXIFSubjectDistanceRange> SubjectDistanceRange
        {
            get { return GetEnum<ImGearEXIFSubjectDistanceRange>("SubjectDistanceRange"); }
            set { SetEnum<ImGearEXIFSubjectDistanceRange>("SubjectDistanceRange", value); }
        }
        public ImGearXMPString ImageUniqueID
        {
            get { return GetString("ImageUniqueID"); }
            set { SetString("ImageUniqueID", value); }
        }
        /// <summary>
        /// GPS values are stored in this same exif namespace by these properties. GPSVersionID,
        /// GPSLatitude and GPSLongitude are plain strings, so any conversion into numbers or
        /// degrees is left to the caller.
        /// </summary>
        public ImGearXMPString GPSVersionID 
        {
            get { return GetString("GPSVersionID"); }
            set { SetString("GPSVersionID", value); }
        }
        public ImGearXMPString GPSLatitude
        {
            get { return GetString("GPSLatitude"); }
            set { SetString("GPSLatitude", value); }
        }
        public ImGearXMPString GPSLongitude
        {
            get { return GetString("GPSLongitude"); }
            set { SetString("GPSLongitude", value); }
        }
        /// <summary>
        /// GPSAltitudeRef is typed as an enum, while the speed, track, bearing and distance
        /// reference values below are plain strings.
        /// </summary>
        public ImGearXMPEnum<ImGearEXIFGPSAltitudeReference> GPSAltitudeRef
        {
            get { return GetEnum<ImGearEXIFGPSAltitudeReference>("GPSAltitudeRef"); }
            set { SetEnum<ImGearEXIFGPSAltitudeReference>("GPSAltitudeRef", value); }
        }
        public ImGearXMPRational GPSAltitude
        {
            get { return GetRational("GPSAltitude"); }
            set { SetRational("GPSAltitude", value); }
        }
        /// <summary>
        /// GPSTimeStamp uses the date helper, like the DateTime properties.
        /// </summary>
        public ImGearXMPDate GPSTimeStamp
        {
            get { return GetDate("GPSTimeStamp"); }
            set { SetDate("GPSTimeStamp", value); }
        }
        public ImGearXMPString GPSSatellites
        {
            get { return GetString("GPSSatellites"); }
            set { SetString("GPSSatellites", value); }
        }
        public ImGearXMPString GPSStatus
        {
            get { return GetString("GPSStatus"); }
            set { SetString("GPSStatus", value); }
        }
        public ImGearXMPString GPSMeasureMode
        {
            get { return GetString("GPSMeasureMode"); }
            set { SetString("GPSMeasureMode", value); }
        }
        public ImGearXMPRational GPSDOP
        {
            get { return GetRational("GPSDOP"); }
            set { SetRational("GPSDOP", value); }
        }
        public ImGearXMPString GPSSpeedRef
        {
            get { return GetString("GPSSpeedRef"); }
            set { SetString("GPSSpeedRef", value); }
        }
        public ImGearXMPRational GPSSpeed
        {
            get { return GetRational("GPSSpeed"); }
            set { SetRational("GPSSpeed", value); }
        }
        public ImGearXMPString GPSTrackRef
        {
            get { return GetString("GPSTrackRef"); }
            set { SetString("GPSTrackRef", value); }
        }
        public ImGearXMPRational GPSTrack
        {
            get { return GetRational("GPSTrack"); }
            set { SetRational("GPSTrack", value); }
        }
        /// <summary>
        /// Image-direction reference is an enum, unlike GPSTrackRef and GPSDestBearingRef, which
        /// are strings.
        /// </summary>
        public ImGearXMPEnum<ImGearEXIFGPSDirectionReference> GPSImgDirectionRef
        {
            get { return GetEnum<ImGearEXIFGPSDirectionReference>("GPSImgDirectionRef"); }
            set { SetEnum<ImGearEXIFGPSDirectionReference>("GPSImgDirectionRef", value); }
        }
        public ImGearXMPRational GPSImgDirection
        {
            get { return GetRational("GPSImgDirection"); }
            set { SetRational("GPSImgDirection", value); }
        }
        public ImGearXMPString GPSMapDatum
        {
            get { return GetString("GPSMapDatum"); }
            set { SetString("GPSMapDatum", value); }
        }
        public ImGearXMPString GPSDestLatitude
        {
            get { return GetString("GPSDestLatitude"); }
            set { SetString("GPSDestLatitude", value); }
        }
        public ImGearXMPString GPSDestLongitude
        {
            get { return GetString("GPSDestLongitude"); }
            set { SetString("GPSDestLongitude", value); }
        }
        public ImGearXMPString GPSDestBearingRef
        {
            get { return GetString("GPSDestBearingRef"); }
            set { SetString("GPSDestBearingRef", value); }
        }
        public ImGearXMPRational GPSDestBearing
        {
            get { return GetRational("GPSDestBearing"); }
            set { SetRational("GPSDestBearing", value); }
        }
        public ImGearXMPString GPSDestDistanceRef
        {
            get { return GetString("GPSDestDistanceRef"); }
            set { SetString("GPSDestDistanceRef", value); }
        }
        public ImGearXMPRational GPSDestDistance
        {
            get { return GetRational("GPSDestDistance"); }
            set { SetRational("GPSDestDistance", value); }
        }
        public ImGearXMPString GPSProcessingMethod
        {
            get { return GetString("GPSProcessingMethod"); }
            set { SetString("GPSProcessingMethod", value); }
        }
        public ImGearXMPString GPSAreaInformation
        {
            get { return GetString("GPSAreaInformation"); }
            set { SetString("GPSAreaInformation", value); }
        }
        public ImGearXMPEnum<ImGearEXIFGPSDifferential> GPSDifferential
        {
            get { return GetEnum<ImGearEXIFGPSDifferential>("GPSDifferential"); }
            set { SetEnum<ImGearEXIFGPSDifferential>("GPSDifferential", value); }
        }
        #endregion
    }
}

namespace ImageGear.Formats.XMP.EXIFAux
{
    /// <summary>
    /// Typed view over the subtree keyed "aux". It follows the same GetMetadata/SetMetadata pattern
    /// as the EXIF wrapper but has only scalar string properties, so it needs no structure helpers
    /// or field-prefix fallback.
    /// </summary>
    public class ImGearEXIFAuxXMPMetadata : ImGearXMPFormatMetadata
    {
        internal ImGearEXIFAuxXMPMetadata(ImGearMetadataTree tree) : base(tree)
        {
        }

        public ImGearEXIFAuxXMPMetadata()
            : base()
        {
        }

        /// <summary>
        /// Used as the child key, as Uri's value and in SetMetadata's name check, as in the EXIF
        /// wrapper.
        /// </summary>
        private static string name = "aux";
        private static string prefix = "aux";

        internal override string Uri
        {
            get
            {
                return name;
            }
        }

        internal override string Prefix
        {
            get
            {
                return prefix;
            }
        }

        /// <summary>
        /// Returns null when there is no "aux" child. Otherwise it reuses or installs the wrapper
        /// in the child's Object slot, so callers share one instance per subtree.
        /// </summary>
        internal static ImGearEXIFAuxXMPMetadata GetMetadata(ImGearMetadataTree tree)
        {
            ImGearMetadataTree subtree = tree.Children.GetTree(name);

            if (subtree != null)
            {
                if ((subtree.Object == null) || !(subtree.Object is ImGearEXIFAuxXMPMetadata))
                    subtree.Object = new ImGearEXIFAuxXMPMetadata(subtree);

                return subtree.Object as ImGearEXIFAuxXMPMetadata;
            }
            else
                return null;
        }

        /// <summary>
        /// A wrapper whose tree is not named "aux" is rejected before the parent changes; null
        /// removes the current "aux" child without adding one.
        /// </summary>
        internal static void SetMetadata(ImGearMetadataTree tree, ImGearEXIFAuxXMPMetadata metadata)
        {
            if (metadata != null && metadata.Tree.Name != name)
                ImGearException.ThrowError(ImGearErrorCodes.BadMetadataType, "Invalid metadata type.");

            // Removal comes first so the new tree replaces the previous "aux" child.
            tree.Children.Remove(name);
            if (metadata != null)
                tree.Children.Add(metadata.Tree);
        }

        #region AUX namespace properties

        /// <summary>
        /// Each property here reads and writes a string under the literal name through the base
        /// helpers.
        /// </summary>
        public ImGearXMPString Lens
        {
            get { return GetString("Lens"); }
            set { SetString("Lens", value); }
        }
        /// <summary>
        /// Serial number
        /// </summary>
        public ImGearXMPString SerialNumber
        {
            get { return GetString("SerialNumber"); }
            set { SetString("SerialNumber", value); }
        }
        #endregion


    }
}
namespace ImageGear.Formats.XMP.DynamicMedia
{
    /// <summary>
    /// Holds two optional string fields, "type" and "path". It converts between them and a
    /// StructureField array so it can be stored as an XMP structure.
    /// </summary>
    public class ImGearXMPProjectLink : ImGearXMPStructure
    {
        /// <summary>
        /// The DynamicMedia namespace URI and its default prefix "xmpDM"; the same pair is repeated
        /// in the other two structure types.
        /// </summary>
        internal const string NamespaceURI = "http://ns.adobe.com/xmp/1.0/DynamicMedia/";
        internal const string DefaultPrefix = "xmpDM";

        /// <summary>
        /// Null means the field is absent; GetFields leaves out null members.
        /// </summary>
        private ImGearXMPString m_type = null;
        private ImGearXMPString m_path = null;

        public ImGearXMPProjectLink()
        {
        }
        internal ImGearXMPProjectLink(StructureField[] values) : 
            base(values)
        {
        }

        public ImGearXMPString Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public ImGearXMPString Path
        {
            get { return m_path; }
            set { m_path = value; }
        }

        /// <summary>
        /// Has no effect; this structure's data is carried only by its named fields.
        /// </summary>
        internal override void SetValue(string value)
        {
        }

        /// <summary>
        /// Property names are matched exactly and case-sensitively; unknown names are ignored. When
        /// a name repeats, the last occurrence wins: for type=a, path=p, type=b, m_type ends up
        /// holding "b". Members are not reset first, so a field missing from values keeps its
        /// earlier value, and a null array fails at values.Length.
        /// </summary>
        internal override void AssignFields(StructureField[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                switch (values[i].Property)
                {
                    case "type":
                        {
                            m_type = new ImGearXMPString(values[i].Value);
                            break;
                        }
                    case "path":
                        {
                            m_path = new ImGearXMPString(values[i].Value);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Emits type before path and only for non-null members. With both members null it returns
        /// null rather than an empty array, matching how the EXIF Set* methods pass null fields for
        /// a null structure.
        /// </summary>
        internal override StructureField[] GetFields()
        {
            List<StructureField> list = new List<StructureField>();
            if (m_type != null)
            {
                list.Add(new StructureField("type", m_type.Value));
            }
            if (m_path != null)
            {
                list.Add(new StructureField("path", m_path.Value));
            }
            if (list.Count > 0)
            {
                return list.ToArray();
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Holds an integer "value" and a rational "scale", each optional, converted to and from
    /// StructureField strings.
    /// </summary>
    public class ImGearXMPTime : ImGearXMPStructure
    {
        internal const string NamespaceURI = "http://ns.adobe.com/xmp/1.0/DynamicMedia/";
        internal const string DefaultPrefix = "xmpDM";

        /// <summary>
        /// Both start null and stay null until set or assigned, so GetFields writes only what has a
        /// value.
        /// </summary>
        private ImGearXMPInteger m_value = null;
        private ImGearXMPRational m_scale = null;

        public ImGearXMPTime()
        {
        }
        internal ImGearXMPTime(StructureField[] values) :
            base(values)
        {
        }

        public ImGearXMPInteger Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public ImGearXMPRational Scale
        {
            get { return m_scale; }
            set { m_scale = value; }
        }

        internal override void SetValue(string value)
        {
        }

        internal static ImGearXMPTime Create(string structValue)
        {
            return null;
        }

        /// <summary>
        /// Unknown property names are skipped and a repeated name overwrites the earlier one. A
        /// failed parse throws out of the loop, so fields assigned before the bad entry keep their
        /// new values and later ones are not read.
        /// </summary>
        internal override void AssignFields(StructureField[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                switch (values[i].Property)
                {
                    case "value":
                        {
                            // int.Parse accepts only integer text: "1500" gives 1500 and "-3"
                            // gives -3, while "1.5" throws FormatException and values beyond the
                            // int range throw OverflowException.
                            m_value = new ImGearXMPInteger(int.Parse(values[i].Value));
                            break;
                        }
                    case "scale":
                        {
                            // The scale text must be in a form ImGearRationalInt.FromString
                            // accepts. GetFields writes it back with ToString, so a round trip
                            // depends on the two agreeing.
                            m_scale = new ImGearXMPRational(ImGearRationalInt.FromString(values[i].Value));
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Writes value before scale, each with ToString, skipping null members. It returns null
        /// when neither is set.
        /// </summary>
        internal override StructureField[] GetFields()
        {
            List<StructureField> list = new List<StructureField>();
            if (m_value != null)
            {
                list.Add(new StructureField("value", m_value.Value.ToString()));
            }
            if (m_scale != null)
            {
                list.Add(new StructureField("scale", m_scale.Value.ToString()));
            }
            if (list.Count > 0)
            {
                return list.ToArray();
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Holds the strings "timeValue" and "timeFormat", matched by those exact camel-case names when
    /// reading fields.
    /// </summary>
    public class ImGearXMPTimecode : ImGearXMPStructure
    {
        internal const string NamespaceURI = "http://ns.adobe.com/xmp/1.0/DynamicMedia/";
        internal const string DefaultPrefix = "xmpDM";

        /// <summary>
        /// No initializer is given, so both default to null and are treated as absent by GetFields.
        /// </summary>
        private ImGearXMPString m_timeValue;
        private ImGearXMPString m_timeFormat;

        public ImGearXMPTimecode()
        {
        }
        internal ImGearXMPTimecode(StructureField[] values) :
            base(values)
        {
        }

        public ImGearXMPString TimeValue
        {
            get { return m_timeValue; }
            set { m_timeValue = value; }
        }

        public ImGearXMPString TimeFormat
        {
            get { return m_timeFormat; }
            set { m_timeFormat = value; }
        }

        internal override void SetValue(string value)
        {
        }
        /// <summary>
        /// Same rules as the other structures: exact-name matching, unknown names ignored, last
        /// duplicate wins, and members not present in values keep their earlier state.
        /// </summary>
        internal override void AssignFields(StructureField[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                switch (values[i].Property)
                {
                    case "timeValue":
                        {
                            m_timeValue = new ImGearXMPString(values[i].Value);
                            break;
                        }
                    case "timeFormat":
                        {
                            m_timeFormat = new ImGearXMPString(values[i].Value);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Emits timeValue before timeFormat for non-null members and returns null instead of an
        /// empty array when both are unset.
        /// </summary>
        internal override StructureField[] GetFields()
        {
            List<StructureField> list = new List<StructureField>();
            if (m_timeValue != null)
            {
                list.Add(new StructureField("timeValue", m_timeValue.Value));
            }
            if (m_timeFormat != null)
            {
                list.Add(new StructureField("timeFormat", m_timeFormat.Value));
            }
            if (list.Count > 0)
            {
                return list.ToArray();
            }
            else
            {
                return null;
            }
        }
    }
}
