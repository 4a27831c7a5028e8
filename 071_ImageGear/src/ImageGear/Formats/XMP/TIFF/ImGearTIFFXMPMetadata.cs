/*
 * Exposes the TIFF fields of XMP (image size, sample layout, compression, color and resolution
 * data, date and descriptive text) as typed properties over one metadata tree node. Each property
 * passes straight through to an ImGearXMPFormatMetadata helper under a fixed ResourceStrings key,
 * so nothing is cached or checked here. The helper that is chosen sets the value's shape: a single
 * integer, an integer or rational sequence, a TIFF enum, a rational, a date, a string or a
 * language alternative. GetTiffFromTree and SetTiffOnTree bind an instance to the child node named
 * by the namespace prefix and cache the wrapper in that node's UserData.
 */
using System;
using System.Collections.Generic;
using ImageGear.Core;
using ImageGear.Formats.TIF;
using ResourceStrings = Resources.ResourceStrings;

namespace ImageGear.Formats.XMP.TIFF
{
    /// <summary>
    /// Class representing ImGearTIFFXMPMetadata
    /// </summary>
    public class ImGearTIFFXMPMetadata : ImGearXMPFormatMetadata
    {
        /// <summary>
        /// Read once from ResourceStrings at type initialization; the prefix is both what
        /// NamespacePrefix reports and the child name looked up and replaced on a tree.
        /// </summary>
        private static string namespacePrefix = ResourceStrings.bs();
        private static string namespaceUri = ResourceStrings.bT();

        #region Internal Methods

        /// <summary>
        /// Used by GetTiffFromTree to wrap the node it finds; the public constructor calls the base
        /// without a tree.
        /// </summary>
        internal ImGearTIFFXMPMetadata(ImGearMetadataTree tree)
            : base(tree)
        {
        }

        /// <summary>
        /// Constructor for ImGearTIFFXMPMetadata
        /// </summary>
        public ImGearTIFFXMPMetadata()
        {
        }

        /// <summary>
        /// Takes the node that Children.A returns for the prefix and returns null if there is none.
        /// If UserData is missing or holds another type, it is overwritten with a new wrapper;
        /// otherwise the stored wrapper is returned. As a result, two calls on the same tree yield
        /// the same instance.
        /// </summary>
        internal static ImGearTIFFXMPMetadata GetTiffFromTree(ImGearMetadataTree tree)
        {
            ImGearMetadataTree node = tree.Children.A(namespacePrefix);
            if (node != null)
            {
                if ((node.UserData == null) || (!(node.UserData is ImGearTIFFXMPMetadata)))
                    node.UserData = new ImGearTIFFXMPMetadata(node);

                return (node.UserData as ImGearTIFFXMPMetadata);
            }

            return null;
        }

        /// <summary>
        /// The root name is compared with the prefix before the tree is touched. Then the old child
        /// under the prefix is removed and the new root added. With null metadata, only the removal
        /// happens, which clears the TIFF schema from the tree.
        /// </summary>
        internal static void SetTiffOnTree(ImGearMetadataTree tree, ImGearTIFFXMPMetadata metadata)
        {
            if (metadata != null && metadata.GetRootTree().Name != namespacePrefix)
            {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.sH());
            }
            tree.Children.Remove(namespacePrefix);
            if (metadata != null)
            {
                tree.Children.Add(metadata.GetRootTree());
            }
        }

        /// <summary>
        /// Returns the shared static values, so every instance reports the same prefix and URI.
        /// </summary>
        internal override string NamespacePrefix
        {
            get { return namespacePrefix; }
        }

        internal override string NamespaceUri
        {
            get { return namespaceUri; }
        }
       
        #endregion

        #region Public Properties

        /// <summary>
        /// ImageWidth property. Default value is undefined
        /// </summary>
        public ImGearXMPInteger ImageWidth
        {
            // ImageWidth and ImageLength are single integers. In TIFF terms, ImageLength is the
            // number of rows, that is, the height.
            get { return GetIntegerProperty(ResourceStrings.bt()); }
            set { SetIntegerProperty(ResourceStrings.bt(), value); }
        }

        /// <summary>
        /// ImageLength property. Default value is undefined
        /// </summary>
        public ImGearXMPInteger ImageLength
        {
            get { return GetIntegerProperty(ResourceStrings.bU()); }
            set { SetIntegerProperty(ResourceStrings.bU(), value); }
        }

        /// <summary>
        /// BitsPerSample property. Default value is undefined
        /// </summary>
        public ImGearXMPSeq<ImGearXMPInteger> BitsPerSample
        {
            // A sequence with one integer per sample. For example, 8-bit RGB gives three entries
            // of 8.
            get { return GetIntegerSeq(ResourceStrings.bu()); }
            set { SetIntegerSeq(ResourceStrings.bu(), value); }
        }

        /// <summary>
        /// Compression property. Default value is undefined
        /// </summary>
        public ImGearXMPEnum<ImGearTIFFCompression> Compression
        {
            // Enum properties go through the generic helpers with the TIFF enum type as the type
            // argument. Compression, PhotometricInterpretation, Orientation, PlanarConfiguration
            // and ResolutionUnit all follow this pattern.
            get { return GetEnumProperty<ImGearTIFFCompression>(ResourceStrings.bV()); }
            set { SetEnumProperty<ImGearTIFFCompression>(ResourceStrings.bV(), value); }
        }

        /// <summary>
        /// PhotoInterpretation property. Default value is undefined
        /// </summary>
        public ImGearXMPEnum<ImGearTIFFPhotoInterpretation> PhotometricInterpretation
        {
            // The public name PhotometricInterpretation differs from its enum type,
            // ImGearTIFFPhotoInterpretation; both refer to the same key, bv().
            get { return GetEnumProperty<ImGearTIFFPhotoInterpretation>(ResourceStrings.bv()); }
            set { SetEnumProperty<ImGearTIFFPhotoInterpretation>(ResourceStrings.bv(), value); }
        }

        /// <summary>
        /// Orientation property. Default value is undefined
        /// </summary>
        public ImGearXMPEnum<ImGearTIFFOrientation> Orientation
        {
            get 
            { 
                // Reads the orientation stored under the GF() key as an ImGearTIFFOrientation enum
                // wrapper.
                return GetEnumProperty<ImGearTIFFOrientation>(ResourceStrings.GF()); 
            }
            set 
            { 
                SetEnumProperty<ImGearTIFFOrientation>(ResourceStrings.GF(), value); 
            }
        }

        /// <summary>
        /// SamplesPerPixel property. Default value is undefined
        /// </summary>
        public ImGearXMPInteger SamplesPerPixel
        {
            get 
            { 
                // A single integer. In TIFF it matches the number of entries in BitsPerSample, but
                // nothing here enforces that.
                return GetIntegerProperty(ResourceStrings.bW()); 
            }
            set 
            { 
                SetIntegerProperty(ResourceStrings.bW(), value); 
            }
        }

        /// <summary>
        /// PlanarConfig property. Default value is undefined
        /// </summary>
        public ImGearXMPEnum<ImGearTIFFPlanarConfig> PlanarConfiguration
        {
            get 
            { 
                // Enum wrapper typed to ImGearTIFFPlanarConfig, stored under the bw() key.
                return GetEnumProperty<ImGearTIFFPlanarConfig>(ResourceStrings.bw()); 
            }
            set 
            { 
                SetEnumProperty<ImGearTIFFPlanarConfig>(ResourceStrings.bw(), value); 
            }
        }

        /// <summary>
        /// YCbCrSubSampling property. Default value is undefined
        /// </summary>
        public ImGearXMPSeq<ImGearXMPInteger> YCbCrSubSampling
        {
            get 
            { 
                // A sequence, normally two integers: the horizontal and then the vertical factor.
                // For example, 2 and 1 describe 4:2:2. Its length is not checked here.
                return GetIntegerSeq(ResourceStrings.by()); 
            }
            set 
            { 
                SetIntegerSeq(ResourceStrings.by(), value); 
            }
        }

        /// <summary>
        /// YCbCrPositioning property. Default value is undefined
        /// </summary>
        public ImGearXMPInteger YCbCrPositioning
        {
            get 
            { 
                // Stored as a plain integer rather than an enum, so any integer value can be set.
                return GetIntegerProperty(ResourceStrings.bZ()); 
            }
            set 
            { 
                SetIntegerProperty(ResourceStrings.bZ(), value); 
            }
        }

        /// <summary>
        /// XResolution property. Default value is undefined
        /// </summary>
        public ImGearXMPRational XResolution
        {
            get 
            { 
                // Resolutions are rationals read together with ResolutionUnit. For example, 300/1
                // with an inch unit means 300 pixels per inch.
                return GetRationalProperty(ResourceStrings.bX()); 
            }
            set 
            { 
                SetRationalProperty(ResourceStrings.bX(), value); 
            }
        }

        /// <summary>
        /// YResolution property. Default value is undefined
        /// </summary>
        public ImGearXMPRational YResolution
        {
            get 
            { 
                return GetRationalProperty(ResourceStrings.bx()); 
            }
            set 
            { 
                SetRationalProperty(ResourceStrings.bx(), value); 
            }
        }

        /// <summary>
        /// ResolutionUnit property. Default value is undefined
        /// </summary>
        public ImGearXMPEnum<ImGearTIFFResolutionUnit> ResolutionUnit
        {
            get 
            { 
                // The unit enum that gives XResolution and YResolution their meaning.
                return GetEnumProperty<ImGearTIFFResolutionUnit>(ResourceStrings.bY()); 
            }
            set 
            { 
                SetEnumProperty<ImGearTIFFResolutionUnit>(ResourceStrings.bY(), value); 
            }
        }

        /// <summary>
        /// TransferFunction property. Default value is undefined
        /// </summary>
        public ImGearXMPSeq<ImGearXMPInteger> TransferFunction
        {
            get 
            { 
                // An integer sequence read and written under the Gm() key.
                return GetIntegerSeq(ResourceStrings.Gm()); 
            }
            set 
            { 
                SetIntegerSeq(ResourceStrings.Gm(), value); 
            }
        }

        /// <summary>
        /// WhitePoint property. Default value is undefined
        /// </summary>
        public ImGearXMPSeq<ImGearXMPRational> WhitePoint
        {
            get 
            { 
                // WhitePoint, PrimaryCromaticities, YCbCrCoefficients and ReferenceBlackWhite are
                // all read as rational sequences through GetRationalSeq, each under its own key.
                return GetRationalSeq(ResourceStrings.Gp()); 
            }
            set 
            { 
                SetIntegerSeq(ResourceStrings.Gp(), value); 
            }
        }

        /// <summary>
        /// PrimaryCromaticities property. Default value is undefined
        /// </summary>
        public ImGearXMPSeq<ImGearXMPRational> PrimaryCromaticities
        {
            get 
            { 
                return GetRationalSeq(ResourceStrings.sh()); 
            }
            set 
            { 
                SetIntegerSeq(ResourceStrings.sh(), value); 
            }
        }

        /// <summary>
        /// YCbCrCoefficients property. Default value is undefined
        /// </summary>
        public ImGearXMPSeq<ImGearXMPRational> YCbCrCoefficients
        {
            get 
            { 
                return GetRationalSeq(ResourceStrings.gE()); 
            }
            set 
            { 
                SetIntegerSeq(ResourceStrings.gE(), value); 
            }
        }

        /// <summary>
        /// ReferenceBlackWhite property. Default value is undefined
        /// </summary>
        public ImGearXMPSeq<ImGearXMPRational> ReferenceBlackWhite
        {
            get 
            { 
                return GetRationalSeq(ResourceStrings.ge()); 
            }
            set 
            { 
                SetIntegerSeq(ResourceStrings.ge(), value); 
            }
        }

        /// <summary>
        /// DateTime property. Default value is undefined
        /// </summary>
        public ImGearXMPDate DateTime
        {
            get 
            { 
                // A date property under the Gn() key, handled by the shared date helpers.
                return GetDateProperty(ResourceStrings.Gn()); 
            }
            set 
            { 
                SetDateProperty(ResourceStrings.Gn(), value); 
            }
        }

        /// <summary>
        /// ImageDescription property. Default value is undefined
        /// </summary>
        public ImGearXMPLangAlt ImageDescription
        {
            get 
            { 
                return GetLangAlt(ResourceStrings.eW()); 
            }
            set 
            { 
                SetLangAlt(ResourceStrings.eW(), value); 
            }
        }

        /// <summary>
        /// Make property. Default value is undefined
        /// </summary>
        public ImGearXMPString Make
        {
            get 
            { 
                // Make, Model, Software and Artist are plain strings, each stored under its own
                // key through the string helpers.
                return GetStringProperty(ResourceStrings.Gd()); 
            }
            set 
            { 
                SetStringProperty(ResourceStrings.Gd(), value); 
            }
        }

        /// <summary>
        /// Model property. Default value is undefined
        /// </summary>
        public ImGearXMPString Model
        {
            get 
            { 
                return GetStringProperty(ResourceStrings.GE()); 
            }
            set 
            { 
                SetStringProperty(ResourceStrings.GE(), value); 
            }
        }

        /// <summary>
        /// Software property. Default value is undefined
        /// </summary>
        public ImGearXMPString Software
        {
            get 
            { 
                return GetStringProperty(ResourceStrings.GN()); 
            }
            set 
            { 
                SetStringProperty(ResourceStrings.GN(), value); 
            }
        }

        /// <summary>
        /// Artist property. Default value is undefined
        /// </summary>
        public ImGearXMPString Artist
        {
            get 
            { 
                return GetStringProperty(ResourceStrings.GO()); 
            }
            set 
            { 
                SetStringProperty(ResourceStrings.GO(), value); 
            }
        }

        /// <summary>
        /// Copyright property. Default value is undefined
        /// </summary>
        public ImGearXMPLangAlt Copyright
        {
            get 
            { 
                return GetLangAlt(ResourceStrings.gG()); 
            }
            set 
            { 
                SetLangAlt(ResourceStrings.gG(), value); 
            }
        }


    #endregion

    }
}
