/*
 * Exposes the TIFF namespace as typed properties over a metadata tree node, mirroring image tags
 * as integers, enums, rationals, sequences, a date, strings and language alternatives. Load
 * returns a wrapper cached on the namespace's node, and Save swaps a wrapper's node into a tree.
 * Each property forwards to a base-class helper chosen by its type and keyed by its own name. The
 * enum properties use the TIFF format's own enum types, so their values share those types'
 * definitions.
 */
using System;
using System.Collections.Generic;

using ImageGear.Core;
using ImageGear.Formats.TIF;

namespace ImageGear.Formats.XMP.TIFF
{
    /// <summary>
    /// XMP TIFF format specific metadata.
    /// </summary>
    public class ImGearTIFFXMPMetadata : ImGearXMPFormatMetadata
    {
        /// <summary>
        /// Name is both the prefix and the node name matched by Load and Save.
        /// </summary>
        private static string Name = "TIFF";
        private static string Namespace = "http://ns.adobe.com/tiff/1.0/";

        /// <summary>
        /// Wraps an existing tree node; Load uses this constructor when no suitable wrapper is
        /// cached.
        /// </summary>
        internal ImGearTIFFXMPMetadata(ImGearMetadataTree tree)
            : base(tree)
        { }

        /// <summary>
        /// This constructor creates into empty TIFF metadata
        /// </summary>
        public ImGearTIFFXMPMetadata()
            : base()
        { }

        internal override string Prefix
        {
            get { return Name; }
        }
        internal override string Uri
        {
            get { return Namespace; }
        }

        /// <summary>
        /// Finds the child format node named Name and returns null if it is missing.
        /// </summary>
        internal static ImGearTIFFXMPMetadata Load(ImGearMetadataTree tree)
        {
            ImGearMetadataTree node = tree.Children.FindFormat(Name);

            if (node != null)
            {
                // Reuses the object in node.F only when it already has this type; otherwise a new
                // wrapper bound to the node is created and stored there, so later loads return the
                // same instance.
                if (node.F == null || !(node.F is ImGearTIFFXMPMetadata))
                    node.F = new ImGearTIFFXMPMetadata(node);
                return node.F as ImGearTIFFXMPMetadata;
            }
            
            return null;
        }

        /// <summary>
        /// Validates before removing anything. A wrapper whose node has another name throws an
        /// unsupported-format error and leaves the tree as it was.
        /// </summary>
        internal static void Save(ImGearMetadataTree tree, ImGearTIFFXMPMetadata value)
        {
            if (value != null && value.FormatNode.Name != Name)
                ImGearException.ThrowError(ImGearErrorCodes.ImG_UNSUPPORTED_FORMAT_ERROR, "Wrong XMP metadata format.");

            // Removal precedes the add, so the new node replaces the old one. When value is null,
            // this removal is the whole effect.
            tree.Children.Remove(Name);
            
            if (value != null)
                tree.Children.Add(value.FormatNode);
        }

        /// <summary>
        /// Gets/Sets ImageWidth
        /// </summary>
        public ImGearXMPInteger ImageWidth
        {
            // Width and length are plain integers read and written by name through GetValue and
            // SetValue.
            get { return GetValue("ImageWidth"); }
            set { SetValue("ImageWidth", value); }
        }
        /// <summary>
        /// Gets/Sets ImageLength
        /// </summary>
        public ImGearXMPInteger ImageLength
        {
            get { return GetValue("ImageLength"); }
            set { SetValue("ImageLength", value); }
        }
        /// <summary>
        /// Gets/Sets BitsPerSample
        /// </summary>
        public ImGearXMPSeq<ImGearXMPInteger> BitsPerSample
        {
            // A per-channel list is stored as an ordered integer sequence, so element order
            // matches channel order.
            get { return GetIntegerSeq("BitsPerSample"); }
            set { SetIntegerSeq("BitsPerSample", value); }
        }
        /// <summary>
        /// Gets/Sets Compression
        /// </summary>
        public ImGearXMPEnum<ImGearTIFFCompression> Compression
        {
            // Enum-valued properties use the generic enum helpers, parameterised with the TIFF
            // format's enum type, so getter and setter must name the same type and key.
            get { return GetValueEnum<ImGearTIFFCompression>("Compression"); }
            set { SetValueEnum<ImGearTIFFCompression>("Compression", value); }
        }
        /// <summary>
        /// Gets/Sets PhotometricInterpretation
        /// </summary>
        public ImGearXMPEnum<ImGearTIFFPhotoInterpretation> PhotometricInterpretation
        {
            // Photometric interpretation uses its own TIFF enum type with the same generic
            // helpers.
            get { return GetValueEnum<ImGearTIFFPhotoInterpretation>("PhotometricInterpretation"); }
            set { SetValueEnum<ImGearTIFFPhotoInterpretation>("PhotometricInterpretation", value); }
        }
        /// <summary>
        /// Gets/Sets Orientation
        /// </summary>
        public ImGearXMPEnum<ImGearTIFFOrientation> Orientation
        {
            // Orientation is likewise stored as a typed enum rather than as a bare integer.
            get { return GetValueEnum<ImGearTIFFOrientation>("Orientation"); }
            set { SetValueEnum<ImGearTIFFOrientation>("Orientation", value); }
        }
        /// <summary>
        /// Gets/Sets SamplesPerPixel
        /// </summary>
        public ImGearXMPInteger SamplesPerPixel
        {
            // The samples count is an integer; it is not checked against the length of
            // BitsPerSample.
            get { return GetValue("SamplesPerPixel"); }
            set { SetValue("SamplesPerPixel", value); }
        }
        /// <summary>
        /// Gets/Sets PlanarConfiguration
        /// </summary>
        public ImGearXMPEnum<ImGearTIFFPlanarConfig> PlanarConfiguration
        {
            // Planar configuration is another typed enum and follows the same get and set pattern.
            get { return GetValueEnum<ImGearTIFFPlanarConfig>("PlanarConfiguration"); }
            set { SetValueEnum<ImGearTIFFPlanarConfig>("PlanarConfiguration", value); }
        }
        /// <summary>
        /// Gets/Sets YCbCrSubSampling
        /// </summary>
        public ImGearXMPSeq<ImGearXMPInteger> YCbCrSubSampling
        {
            // Subsampling factors are kept as an ordered integer sequence.
            get { return GetIntegerSeq("YCbCrSubSampling"); }
            set { SetIntegerSeq("YCbCrSubSampling", value); }
        }
        /// <summary>
        /// Gets/Sets YCbCrPositioning
        /// </summary>
        public ImGearXMPInteger YCbCrPositioning
        {
            // Positioning is read and written as a plain integer, not as an enum.
            get { return GetValue("YCbCrPositioning"); }
            set { SetValue("YCbCrPositioning", value); }
        }
        /// <summary>
        /// Gets/Sets XResolution
        /// </summary>
        public ImGearXMPRational XResolution
        {
            // Resolutions are rationals, read and written through GetRational and SetRational.
            get { return GetRational("XResolution"); }
            set { SetRational("XResolution", value); }
        }
        /// <summary>
        /// Gets/Sets YResolution
        /// </summary>
        public ImGearXMPRational YResolution
        {
            get { return GetRational("YResolution"); }
            set { SetRational("YResolution", value); }
        }
        /// <summary>
        /// Gets/Sets ResolutionUnit
        /// </summary>
        public ImGearXMPEnum<ImGearTIFFResolutionUnit> ResolutionUnit
        {
            // The resolution unit is a typed enum and is stored separately from the two rational
            // values it qualifies.
            get { return GetValueEnum<ImGearTIFFResolutionUnit>("ResolutionUnit"); }
            set { SetValueEnum<ImGearTIFFResolutionUnit>("ResolutionUnit", value); }
        }
        /// <summary>
        /// Gets/Sets TransferFunction
        /// </summary>
        public ImGearXMPSeq<ImGearXMPInteger> TransferFunction
        {
            // The transfer function table is an ordered integer sequence.
            get { return GetIntegerSeq("TransferFunction"); }
            set { SetIntegerSeq("TransferFunction", value); }
        }
        /// <summary>
        /// Gets/Sets WhitePoint
        /// </summary>
        public ImGearXMPSeq<ImGearXMPRational> WhitePoint
        {
            // White point and the following colour values are ordered sequences of rationals, so
            // component order is significant.
            get { return GetRationalSeq("WhitePoint"); }
            set { SetRationalSeq("WhitePoint", value); }
        }
        /// <summary>
        /// Gets/Sets PrimaryCromaticities
        /// </summary>
        public ImGearXMPSeq<ImGearXMPRational> PrimaryCromaticities
        {
            get { return GetRationalSeq("PrimaryCromaticities"); }
            set { SetRationalSeq("PrimaryCromaticities", value); }
        }
        /// <summary>
        /// Gets/Sets YCbCrCoefficients
        /// </summary>
        public ImGearXMPSeq<ImGearXMPRational> YCbCrCoefficients
        {
            get { return GetRationalSeq("YCbCrCoefficients"); }
            set { SetRationalSeq("YCbCrCoefficients", value); }
        }
        /// <summary>
        /// Gets/Sets ReferenceBlackWhite
        /// </summary>
        public ImGearXMPSeq<ImGearXMPRational> ReferenceBlackWhite
        {
            get { return GetRationalSeq("ReferenceBlackWhite"); }
            set { SetRationalSeq("ReferenceBlackWhite", value); }
        }
        /// <summary>
        /// Gets/Sets DateTime
        /// </summary>
        public ImGearXMPDate DateTime
        {
            // The DateTime key is read and written through the date helpers.
            get { return GetDate("DateTime"); }
            set { SetDate("DateTime", value); }
        }
        /// <summary>
        /// Gets/Sets ImageDescription
        /// </summary>
        public ImGearXMPLangAlt ImageDescription
        {
            // The description is a language alternative, holding one text per language.
            get { return GetLangAlt("ImageDescription"); }
            set { SetLangAlt("ImageDescription", value); }
        }
        /// <summary>
        /// Gets/Sets Make
        /// </summary>
        public ImGearXMPString Make
        {
            // Make, Model, Software and Artist are explicit strings keyed by their own names.
            get { return GetValueExpl("Make"); }
            set { SetValueExpl("Make", value); }
        }
        /// <summary>
        /// Gets/Sets Model
        /// </summary>
        public ImGearXMPString Model
        {
            get { return GetValueExpl("Model"); }
            set { SetValueExpl("Model", value); }
        }
        /// <summary>
        /// Gets/Sets Software
        /// </summary>
        public ImGearXMPString Software
        {
            get { return GetValueExpl("Software"); }
            set { SetValueExpl("Software", value); }
        }
        /// <summary>
        /// Gets/Sets Artist
        /// </summary>
        public ImGearXMPString Artist
        {
            get { return GetValueExpl("Artist"); }
            set { SetValueExpl("Artist", value); }
        }
        /// <summary>
        /// Gets/Sets Copyright
        /// </summary>
        public ImGearXMPLangAlt Copyright
        {
            get { return GetLangAlt("Copyright"); }
            set { SetLangAlt("Copyright", value); }
        }
    }
}
