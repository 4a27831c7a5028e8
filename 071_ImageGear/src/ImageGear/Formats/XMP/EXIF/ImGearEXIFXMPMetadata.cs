/*
 * Exposes EXIF and GPS values of an XMP metadata block as typed get/set members over one child
 * node of an ImGearMetadataTree. The static Get finds that child by the class's namespace name and
 * caches a wrapper in the child's UserData. Set swaps the child for the root tree of a given
 * wrapper. Simple properties call typed string, integer, rational, date, enum, integer-sequence
 * and language-alternative helpers, each keyed by a resource string. The four structure kinds
 * (flash, CFA pattern, device settings, OECF/SFR) go through internal Get/Set pairs that convert
 * between StructField arrays and the structure classes. Every property's getter and setter pass
 * the same key, so a value written through a setter is found again by its getter.
 */
using System.Collections.Generic;
using App.ByteConversion;
using ImageGear.Core;
using ImageGear.Formats.EXIF;
using ImageGear.Formats.TIF;

namespace ImageGear.Formats.XMP.EXIF
{
    /// <summary>
    /// An instance either wraps an existing tree node (internal constructor, used by Get) or starts
    /// without one (public constructor). The class itself holds no per-instance fields; all
    /// property data is read and written through the inherited helpers on each access.
    /// </summary>
    public class ImGearEXIFXMPMetadata : ImGearXMPFormatMetadata
    {
        /// <summary>
        /// Namespace name, read from the resources once when the type is initialized. It is
        /// returned as NamespaceUri, used as the child name that Get and Set search for, and passed
        /// to ResolveNamespace by the structure helpers.
        /// </summary>
        static private string m_strName = Resources.ResourceStrings.bz();
        /// <summary>
        /// Default namespace prefix, returned by NamespacePrefix; the structure helpers fall back
        /// to the same resource string when prefix resolution yields null.
        /// </summary>
        static private string m_strPrefix = Resources.ResourceStrings.CA();

        /// <summary>
        /// Returns the static prefix, so every instance reports the same value regardless of which
        /// tree it wraps.
        /// </summary>
        internal override string NamespacePrefix
        {
            get { return ImGearEXIFXMPMetadata.m_strPrefix; }
        }

        /// <summary>
        /// Returns the namespace name, which is the same string Get and Set use to identify this
        /// block's node among a tree's children.
        /// </summary>
        internal override string NamespaceUri
        {
            get { return ImGearEXIFXMPMetadata.m_strName; }
        }

        /// <summary>
        /// Passes an existing tree node to the base class; Get calls this when the child it found
        /// has no wrapper of this type yet.
        /// </summary>
        internal ImGearEXIFXMPMetadata( ImGearMetadataTree metadataTree )
            : base( metadataTree )
        {
        }

        /// <summary>
        /// Returns the wrapper for the EXIF block under mdTree, or null when mdTree has no child
        /// with the namespace name; it never creates a child node, so callers must handle null.
        /// </summary>
        internal static ImGearEXIFXMPMetadata Get( ImGearMetadataTree mdTree )
        {
            ImGearMetadataTree chld = mdTree.Children.Find( ImGearEXIFXMPMetadata.m_strName );
            if( chld != null )
            {
                // A cached wrapper is reused only if UserData already holds this exact type. If
                // UserData is empty or holds some other object, it is overwritten with a new
                // wrapper around the same node. Repeated Get calls on one tree therefore return
                // the same instance until something else replaces UserData.
                if( chld.UserData == null || !(chld.UserData is ImGearEXIFXMPMetadata) )
                    chld.UserData = new ImGearEXIFXMPMetadata( chld );
                // The check above guarantees UserData holds this type here, so the as-cast does
                // not produce null.
                return chld.UserData as ImGearEXIFXMPMetadata;
            }
            else
                return null;
        }

        /// <summary>
        /// Replaces this block in mdTree with val's root tree; passing null only removes the
        /// existing block.
        /// </summary>
        internal static void Set( ImGearMetadataTree mdTree, ImGearEXIFXMPMetadata val )
        {
            // A wrapper whose root tree carries another name is rejected before anything is
            // removed. Without this check a later Get, which looks the child up by the namespace
            // name, would not find what was added here.
            if( val != null && val.GetRootTree().Name != ImGearEXIFXMPMetadata.m_strName )
                ImGearException.ThrowError( ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.sH() );
            // Removal comes before the add, so the old block is dropped even when val is null, and
            // a new block takes the place of the previous one instead of sitting beside it.
            mdTree.Children.Remove( ImGearEXIFXMPMetadata.m_strName );
            if( val != null )
                mdTree.Children.Add( val.GetRootTree() );
        }

        /// <summary>
        /// Public constructor; unlike the internal one it takes no existing node. Set is the call
        /// that puts such a wrapper's root tree into a metadata tree.
        /// </summary>
        public ImGearEXIFXMPMetadata()
        {
        }

        /// <summary>
        /// Reads a structure-valued property named strQName. It resolves the namespace for the
        /// block's name and a prefix, then fetches the child fields. A null field array means the
        /// property is absent and yields null; otherwise the fields go to the ImGearXMPFlash
        /// constructor, so each call builds a new object.
        /// </summary>
        internal ImGearXMPFlash GetFlash( string strQName )
        {
            string prefNs = this.ResolveNamespace( ImGearEXIFXMPMetadata.m_strName );
            string strKeyName = Resources.ResourceStrings.bz();
            string strPrfx = this.ResolveNamespace( strKeyName );
            // When resolution gives null, the default prefix resource is used so that
            // GetStructFields still receives a prefix.
            if( strPrfx == null )
                strPrfx = Resources.ResourceStrings.CA();
            // The namespace, property name and prefix together identify the structure; null here
            // means nothing is stored under that name.
            StructField[] childs = this.GetStructFields( prefNs, strQName, strPrfx );
            if( childs != null )
                return new ImGearXMPFlash( childs );
            return null;
        }

        /// <summary>
        /// Writes a flash structure under strQName using the same namespace and prefix resolution
        /// as GetFlash. The last argument passed to SetStructValue is the namespace-name resource.
        /// </summary>
        internal void SetFlash( string strQName, ImGearXMPFlash val )
        {
            // ToNodes is called only on a non-null val. Assigning null therefore hands a null
            // field array to SetStructValue, and no structure object is consulted.
            StructField[] arrVals = val == null ? null : val.ToNodes();
            string prefNs = this.ResolveNamespace( ImGearEXIFXMPMetadata.m_strName );
            string strKeyName = Resources.ResourceStrings.bz();
            string strPrfx = this.ResolveNamespace( strKeyName );
            if( strPrfx == null )
                strPrfx = Resources.ResourceStrings.CA();
            // The field array goes to SetStructValue as is; nothing stored here keeps a reference
            // to val after this call.
            this.SetStructValue( prefNs, strQName, strPrfx, Resources.ResourceStrings.bz(), arrVals );
        }

        /// <summary>
        /// Same lookup sequence as GetFlash, but the fields are turned into an ImGearXMPCFAPattern.
        /// A missing property yields null.
        /// </summary>
        internal ImGearXMPCFAPattern GetCfaPattern( string strQName )
        {
            string prefNs = this.ResolveNamespace( ImGearEXIFXMPMetadata.m_strName );
            string strKeyName = Resources.ResourceStrings.bz();
            string strPrfx = this.ResolveNamespace( strKeyName );
            if( strPrfx == null )
                strPrfx = Resources.ResourceStrings.CA();
            StructField[] childs = this.GetStructFields( prefNs, strQName, strPrfx );
            if( childs != null )
                return new ImGearXMPCFAPattern( childs );
            return null;
        }

        /// <summary>
        /// Mirror of SetFlash for the CFA pattern structure: a null val becomes a null field array.
        /// </summary>
        internal void SetCfaPattern( string strQName, ImGearXMPCFAPattern val )
        {
            StructField[] arrVals = val == null ? null : val.ToNodes();
            string prefNs = this.ResolveNamespace( ImGearEXIFXMPMetadata.m_strName );
            string strKeyName = Resources.ResourceStrings.bz();
            string strPrfx = this.ResolveNamespace( strKeyName );
            if( strPrfx == null )
                strPrfx = Resources.ResourceStrings.CA();
            this.SetStructValue( prefNs, strQName, strPrfx, Resources.ResourceStrings.bz(), arrVals );
        }

        /// <summary>
        /// Same lookup sequence as GetFlash, producing an ImGearXMPDeviceSettings from the stored
        /// fields, or null when none are stored.
        /// </summary>
        internal ImGearXMPDeviceSettings GetDeviceSettings( string strQName )
        {
            string prefNs = this.ResolveNamespace( ImGearEXIFXMPMetadata.m_strName );
            string strKeyName = Resources.ResourceStrings.bz();
            string strPrfx = this.ResolveNamespace( strKeyName );
            if( strPrfx == null )
                strPrfx = Resources.ResourceStrings.CA();
            StructField[] childs = this.GetStructFields( prefNs, strQName, strPrfx );
            if( childs != null )
                return new ImGearXMPDeviceSettings( childs );
            return null;
        }

        /// <summary>
        /// Mirror of SetFlash for device settings; the prefix falls back to the default resource
        /// when it cannot be resolved.
        /// </summary>
        internal void SetDeviceSettings( string strQName, ImGearXMPDeviceSettings val )
        {
            StructField[] arrVals = val == null ? null : val.ToNodes();
            string prefNs = this.ResolveNamespace( ImGearEXIFXMPMetadata.m_strName );
            string strKeyName = Resources.ResourceStrings.bz();
            string strPrfx = this.ResolveNamespace( strKeyName );
            if( strPrfx == null )
                strPrfx = Resources.ResourceStrings.CA();
            this.SetStructValue( prefNs, strQName, strPrfx, Resources.ResourceStrings.bz(), arrVals );
        }

        /// <summary>
        /// Shared by the OECF and SpatialFrequencyResponse properties, which differ only in the key
        /// passed as strQName. Both therefore produce ImGearXMPOECFSFR objects with the same shape.
        /// </summary>
        internal ImGearXMPOECFSFR GetOecfSfr( string strQName )
        {
            string prefNs = this.ResolveNamespace( ImGearEXIFXMPMetadata.m_strName );
            string strKeyName = Resources.ResourceStrings.bz();
            string strPrfx = this.ResolveNamespace( strKeyName );
            if( strPrfx == null )
                strPrfx = Resources.ResourceStrings.CA();
            StructField[] childs = this.GetStructFields( prefNs, strQName, strPrfx );
            if( childs != null )
                return new ImGearXMPOECFSFR( childs );
            return null;
        }

        /// <summary>
        /// Writes an OECF/SFR structure under strQName; the two properties using it stay separate
        /// because each passes its own key.
        /// </summary>
        internal void SetOecfSfr( string strQName, ImGearXMPOECFSFR val )
        {
            StructField[] arrVals = val == null ? null : val.ToNodes();
            string prefNs = this.ResolveNamespace( ImGearEXIFXMPMetadata.m_strName );
            string strKeyName = Resources.ResourceStrings.bz();
            string strPrfx = this.ResolveNamespace( strKeyName );
            if( strPrfx == null )
                strPrfx = Resources.ResourceStrings.CA();
            this.SetStructValue( prefNs, strQName, strPrfx, Resources.ResourceStrings.bz(), arrVals );
        }

        /// <summary>
        /// Text property: the getter and setter pass one key to the string helpers, so a value set
        /// here is found again by the getter.
        /// </summary>
        public ImGearXMPString ExifVersion
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.HY() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.HY(), value );
            }
        }
        /// <summary>
        /// Text property handled like ExifVersion, under its own key.
        /// </summary>
        public ImGearXMPString FlashpixVersion
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.th() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.th(), value );
            }
        }
        /// <summary>
        /// Enum property: the generic argument picks ImGearEXIFColorSpace as the enum type the
        /// helpers read and write for this key.
        /// </summary>
        public ImGearXMPEnum<ImGearEXIFColorSpace> ColorSpace
        {
            get
            {
                return this.GetEnumProperty<ImGearEXIFColorSpace>( Resources.ResourceStrings.Ca() );
            }
            set
            {
                this.SetEnumProperty<ImGearEXIFColorSpace>( Resources.ResourceStrings.Ca(), value );
            }
        }
        /// <summary>
        /// Integer sequence, read and written as a whole through GetIntegerSeq/SetIntegerSeq rather
        /// than item by item.
        /// </summary>
        public ImGearXMPSeq<ImGearXMPInteger> ComponentsConfiguration
        {
            get
            {
                return this.GetIntegerSeq( Resources.ResourceStrings.CC() );
            }
            set
            {
                this.SetIntegerSeq( Resources.ResourceStrings.CC(), value );
            }
        }
        /// <summary>
        /// Rational property, stored and read through the rational helpers under one key.
        /// </summary>
        public ImGearXMPRational CompressedBitsPerPixel
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.gN() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.gN(), value );
            }
        }
        /// <summary>
        /// Integer property; PixelYDimension below follows the same pattern under a different key.
        /// </summary>
        public ImGearXMPInteger PixelXDimension
        {
            get
            {
                return this.GetIntegerProperty( Resources.ResourceStrings.CB() );
            }
            set
            {
                this.SetIntegerProperty( Resources.ResourceStrings.CB(), value );
            }
        }
        public ImGearXMPInteger PixelYDimension
        {
            get
            {
                return this.GetIntegerProperty( Resources.ResourceStrings.Cb() );
            }
            set
            {
                this.SetIntegerProperty( Resources.ResourceStrings.Cb(), value );
            }
        }
        /// <summary>
        /// Language-alternative value, so one property can hold the comment text in several
        /// languages at once.
        /// </summary>
        public ImGearXMPLangAlt UserComment
        {
            get
            {
                return this.GetLangAlt( Resources.ResourceStrings.ec() );
            }
            set
            {
                this.SetLangAlt( Resources.ResourceStrings.ec(), value );
            }
        }
        /// <summary>
        /// Text property under its own key.
        /// </summary>
        public ImGearXMPString RelatedSoundFile
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.hC() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.hC(), value );
            }
        }
        /// <summary>
        /// Date property read and written through the date helpers; DateTimeDigitized below works
        /// the same way.
        /// </summary>
        public ImGearXMPDate DateTimeOriginal
        {
            get
            {
                return this.GetDateProperty( Resources.ResourceStrings.gm() );
            }
            set
            {
                this.SetDateProperty( Resources.ResourceStrings.gm(), value );
            }
        }
        public ImGearXMPDate DateTimeDigitized
        {
            get
            {
                return this.GetDateProperty( Resources.ResourceStrings.Hy() );
            }
            set
            {
                this.SetDateProperty( Resources.ResourceStrings.Hy(), value );
            }
        }
        /// <summary>
        /// Rational property; the run of rational properties from here on differ only in their
        /// keys.
        /// </summary>
        public ImGearXMPRational ExposureTime
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.fC() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.fC(), value );
            }
        }
        public ImGearXMPRational FNumber
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.fb() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.fb(), value );
            }
        }
        /// <summary>
        /// Enum property typed by ImGearEXIFExposureProgram.
        /// </summary>
        public ImGearXMPEnum<ImGearEXIFExposureProgram> ExposureProgram
        {
            get
            {
                return this.GetEnumProperty<ImGearEXIFExposureProgram>( Resources.ResourceStrings.gJ() );
            }
            set
            {
                this.SetEnumProperty<ImGearEXIFExposureProgram>( Resources.ResourceStrings.gJ(), value );
            }
        }
        /// <summary>
        /// Plain text, not an enum, even though nearby properties use enum types.
        /// </summary>
        public ImGearXMPString SpectralSensitivity
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.gj() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.gj(), value );
            }
        }
        /// <summary>
        /// Integer sequence like ComponentsConfiguration, under its own key.
        /// </summary>
        public ImGearXMPSeq<ImGearXMPInteger> ISOSpeedRatings
        {
            get
            {
                return this.GetIntegerSeq( Resources.ResourceStrings.Hx() );
            }
            set
            {
                this.SetIntegerSeq( Resources.ResourceStrings.Hx(), value );
            }
        }
        /// <summary>
        /// Structure-valued: each read builds a new ImGearXMPOECFSFR from the stored fields, and
        /// values are written only through the setter.
        /// </summary>
        public ImGearXMPOECFSFR OECF
        {
            get
            {
                return this.GetOecfSfr( Resources.ResourceStrings.gk() );
            }
            set
            {
                this.SetOecfSfr( Resources.ResourceStrings.gk(), value );
            }
        }
        /// <summary>
        /// Rational property; the next several (aperture, brightness, exposure bias, maximum
        /// aperture, subject distance) follow the same pattern with distinct keys.
        /// </summary>
        public ImGearXMPRational ShutterSpeedValue
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.gn() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.gn(), value );
            }
        }
        public ImGearXMPRational ApertureValue
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.gO() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.gO(), value );
            }
        }
        public ImGearXMPRational BrightnessValue
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.go() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.go(), value );
            }
        }
        public ImGearXMPRational ExposureBiasValue
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.gP() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.gP(), value );
            }
        }
        public ImGearXMPRational MaxApertureValue
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.gp() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.gp(), value );
            }
        }
        public ImGearXMPRational SubjectDistance
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.gQ() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.gQ(), value );
            }
        }
        /// <summary>
        /// Enum property typed by ImGearEXIFMeteringMode; LightSource below uses its own enum in
        /// the same way.
        /// </summary>
        public ImGearXMPEnum<ImGearEXIFMeteringMode> MeteringMode
        {
            get
            {
                return this.GetEnumProperty<ImGearEXIFMeteringMode>( Resources.ResourceStrings.FH() );
            }
            set
            {
                this.SetEnumProperty<ImGearEXIFMeteringMode>( Resources.ResourceStrings.FH(), value );
            }
        }
        public ImGearXMPEnum<ImGearEXIFLightSource> LightSource
        {
            get
            {
                return this.GetEnumProperty<ImGearEXIFLightSource>( Resources.ResourceStrings.gq() );
            }
            set
            {
                this.SetEnumProperty<ImGearEXIFLightSource>( Resources.ResourceStrings.gq(), value );
            }
        }
        /// <summary>
        /// Structure-valued through GetFlash/SetFlash. A read returns null when nothing is stored,
        /// and a new object otherwise.
        /// </summary>
        public ImGearXMPFlash Flash
        {
            get
            {
                return this.GetFlash( Resources.ResourceStrings.gR() );
            }
            set
            {
                this.SetFlash( Resources.ResourceStrings.gR(), value );
            }
        }
        /// <summary>
        /// Rational property under its own key.
        /// </summary>
        public ImGearXMPRational FocalLength
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.ej() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.ej(), value );
            }
        }
        /// <summary>
        /// Integer sequence; the whole sequence is replaced on assignment.
        /// </summary>
        public ImGearXMPSeq<ImGearXMPInteger> SubjectArea
        {
            get
            {
                return this.GetIntegerSeq( Resources.ResourceStrings.HZ() );
            }
            set
            {
                this.SetIntegerSeq( Resources.ResourceStrings.HZ(), value );
            }
        }
        /// <summary>
        /// Rational property under its own key.
        /// </summary>
        public ImGearXMPRational FlashEnergy
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.gr() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.gr(), value );
            }
        }
        /// <summary>
        /// Uses the same OECF/SFR helpers and structure type as OECF, with a different key.
        /// </summary>
        public ImGearXMPOECFSFR SpatialFrequencyResponse
        {
            get
            {
                return this.GetOecfSfr( Resources.ResourceStrings.gS() );
            }
            set
            {
                this.SetOecfSfr( Resources.ResourceStrings.gS(), value );
            }
        }
        /// <summary>
        /// Rational property; FocalPlaneYResolution below is its counterpart under a different key.
        /// </summary>
        public ImGearXMPRational FocalPlaneXResolution
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.hD() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.hD(), value );
            }
        }
        public ImGearXMPRational FocalPlaneYResolution
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.hd() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.hd(), value );
            }
        }
        /// <summary>
        /// Uses the TIFF resolution-unit enum as the generic argument instead of an EXIF enum.
        /// </summary>
        public ImGearXMPEnum<ImGearTIFFResolutionUnit> FocalPlaneResolutionUnit
        {
            get
            {
                return this.GetEnumProperty<ImGearTIFFResolutionUnit>( Resources.ResourceStrings.gU() );
            }
            set
            {
                this.SetEnumProperty<ImGearTIFFResolutionUnit>( Resources.ResourceStrings.gU(), value );
            }
        }
        /// <summary>
        /// Integer sequence read and written as a whole.
        /// </summary>
        public ImGearXMPSeq<ImGearXMPInteger> SubjectLocation
        {
            get
            {
                return this.GetIntegerSeq( Resources.ResourceStrings.gW() );
            }
            set
            {
                this.SetIntegerSeq( Resources.ResourceStrings.gW(), value );
            }
        }
        /// <summary>
        /// Rational property under its own key.
        /// </summary>
        public ImGearXMPRational ExposureIndex
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.gw() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.gw(), value );
            }
        }
        /// <summary>
        /// Enum properties from here to Sharpness each pass their own EXIF enum type together with
        /// a distinct key.
        /// </summary>
        public ImGearXMPEnum<ImGearEXIFSensingMethod> SensingMethod
        {
            get
            {
                return this.GetEnumProperty<ImGearEXIFSensingMethod>( Resources.ResourceStrings.gx() );
            }
            set
            {
                this.SetEnumProperty<ImGearEXIFSensingMethod>( Resources.ResourceStrings.gx(), value );
            }
        }
        public ImGearXMPEnum<ImGearEXIFFileSource> FileSource
        {
            get
            {
                return this.GetEnumProperty<ImGearEXIFFileSource>( Resources.ResourceStrings.hE() );
            }
            set
            {
                this.SetEnumProperty<ImGearEXIFFileSource>( Resources.ResourceStrings.hE(), value );
            }
        }
        public ImGearXMPEnum<ImGearEXIFSceneType> SceneType
        {
            get
            {
                return this.GetEnumProperty<ImGearEXIFSceneType>( Resources.ResourceStrings.he() );
            }
            set
            {
                this.SetEnumProperty<ImGearEXIFSceneType>( Resources.ResourceStrings.he(), value );
            }
        }
        /// <summary>
        /// Structure-valued through GetCfaPattern/SetCfaPattern; assigning null passes a null field
        /// array on to SetStructValue.
        /// </summary>
        public ImGearXMPCFAPattern CFAPattern
        {
            get
            {
                return this.GetCfaPattern( Resources.ResourceStrings.gy() );
            }
            set
            {
                this.SetCfaPattern( Resources.ResourceStrings.gy(), value );
            }
        }
        public ImGearXMPEnum<ImGearEXIFCustomRendered> CustomRendered
        {
            get
            {
                return this.GetEnumProperty<ImGearEXIFCustomRendered>( Resources.ResourceStrings.hF() );
            }
            set
            {
                this.SetEnumProperty<ImGearEXIFCustomRendered>( Resources.ResourceStrings.hF(), value );
            }
        }
        public ImGearXMPEnum<ImGearEXIFExposureMode> ExposureMode
        {
            get
            {
                return this.GetEnumProperty<ImGearEXIFExposureMode>( Resources.ResourceStrings.hf() );
            }
            set
            {
                this.SetEnumProperty<ImGearEXIFExposureMode>( Resources.ResourceStrings.hf(), value );
            }
        }
        public ImGearXMPEnum<ImGearEXIFWhiteBalanceMode> WhiteBalance
        {
            get
            {
                return this.GetEnumProperty<ImGearEXIFWhiteBalanceMode>( Resources.ResourceStrings.FW() );
            }
            set
            {
                this.SetEnumProperty<ImGearEXIFWhiteBalanceMode>( Resources.ResourceStrings.FW(), value );
            }
        }
        /// <summary>
        /// Rational property under its own key.
        /// </summary>
        public ImGearXMPRational DigitalZoomRatio
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.hG() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.hG(), value );
            }
        }
        /// <summary>
        /// Integer property, unlike the rational FocalLength above.
        /// </summary>
        public ImGearXMPInteger FocalLengthIn35mmFilm
        {
            get
            {
                return this.GetIntegerProperty( Resources.ResourceStrings.hg() );
            }
            set
            {
                this.SetIntegerProperty( Resources.ResourceStrings.hg(), value );
            }
        }
        public ImGearXMPEnum<ImGearEXIFSceneCaptureType> SceneCaptureType
        {
            get
            {
                return this.GetEnumProperty<ImGearEXIFSceneCaptureType>( Resources.ResourceStrings.hH() );
            }
            set
            {
                this.SetEnumProperty<ImGearEXIFSceneCaptureType>( Resources.ResourceStrings.hH(), value );
            }
        }
        public ImGearXMPEnum<ImGearEXIFGainControl> GainControl
        {
            get
            {
                return this.GetEnumProperty<ImGearEXIFGainControl>( Resources.ResourceStrings.hh() );
            }
            set
            {
                this.SetEnumProperty<ImGearEXIFGainControl>( Resources.ResourceStrings.hh(), value );
            }
        }
        public ImGearXMPEnum<ImGearEXIFContrastMode> Contrast
        {
            get
            {
                return this.GetEnumProperty<ImGearEXIFContrastMode>( Resources.ResourceStrings.FF() );
            }
            set
            {
                this.SetEnumProperty<ImGearEXIFContrastMode>( Resources.ResourceStrings.FF(), value );
            }
        }
        public ImGearXMPEnum<ImGearEXIFSaturationMode> Saturation
        {
            get
            {
                return this.GetEnumProperty<ImGearEXIFSaturationMode>( Resources.ResourceStrings.Ff() );
            }
            set
            {
                this.SetEnumProperty<ImGearEXIFSaturationMode>( Resources.ResourceStrings.Ff(), value );
            }
        }
        public ImGearXMPEnum<ImGearEXIFSharpnessMode> Sharpness
        {
            get
            {
                return this.GetEnumProperty<ImGearEXIFSharpnessMode>( Resources.ResourceStrings.FG() );
            }
            set
            {
                this.SetEnumProperty<ImGearEXIFSharpnessMode>( Resources.ResourceStrings.FG(), value );
            }
        }
        /// <summary>
        /// Structure-valued through GetDeviceSettings/SetDeviceSettings, so each read builds a new
        /// ImGearXMPDeviceSettings.
        /// </summary>
        public ImGearXMPDeviceSettings DeviceSettingDescription
        {
            get
            {
                return this.GetDeviceSettings( Resources.ResourceStrings.hI() );
            }
            set
            {
                this.SetDeviceSettings( Resources.ResourceStrings.hI(), value );
            }
        }
        public ImGearXMPEnum<ImGearEXIFSubjectDistanceRange> SubjectDistanceRange
        {
            get
            {
                return this.GetEnumProperty<ImGearEXIFSubjectDistanceRange>( Resources.ResourceStrings.hi() );
            }
            set
            {
                this.SetEnumProperty<ImGearEXIFSubjectDistanceRange>( Resources.ResourceStrings.hi(), value );
            }
        }
        /// <summary>
        /// Text property under its own key.
        /// </summary>
        public ImGearXMPString ImageUniqueID
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.hJ() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.hJ(), value );
            }
        }

        /// <summary>
        /// The GPS properties live in the same block and namespace as the EXIF ones and use the
        /// same helpers; only the keys differ.
        /// </summary>
        public ImGearXMPString GPSVersionID
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.hK() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.hK(), value );
            }
        }
        /// <summary>
        /// Latitude is stored as text, not as a rational; GPSLongitude and the destination
        /// coordinates follow the same pattern.
        /// </summary>
        public ImGearXMPString GPSLatitude
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.hL() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.hL(), value );
            }
        }
        public ImGearXMPString GPSLongitude
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.hM() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.hM(), value );
            }
        }
        /// <summary>
        /// Enum property typed by ImGearEXIFGPSAltitudeReference, while GPSAltitude below is a
        /// rational.
        /// </summary>
        public ImGearXMPEnum<ImGearEXIFGPSAltitudeReference> GPSAltitudeRef
        {
            get
            {
                return this.GetEnumProperty<ImGearEXIFGPSAltitudeReference>( Resources.ResourceStrings.hm() );
            }
            set
            {
                this.SetEnumProperty<ImGearEXIFGPSAltitudeReference>( Resources.ResourceStrings.hm(), value );
            }
        }
        public ImGearXMPRational GPSAltitude
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.hN() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.hN(), value );
            }
        }
        /// <summary>
        /// Read and written through the date helpers rather than as text.
        /// </summary>
        public ImGearXMPDate GPSTimeStamp
        {
            get
            {
                return this.GetDateProperty( Resources.ResourceStrings.hn() );
            }
            set
            {
                this.SetDateProperty( Resources.ResourceStrings.hn(), value );
            }
        }
        /// <summary>
        /// Text properties follow for satellites, status and measure mode, each under its own key.
        /// </summary>
        public ImGearXMPString GPSSatellites
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.hO() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.hO(), value );
            }
        }
        public ImGearXMPString GPSStatus
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.ho() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.ho(), value );
            }
        }
        public ImGearXMPString GPSMeasureMode
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.hP() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.hP(), value );
            }
        }
        /// <summary>
        /// Rational property under its own key.
        /// </summary>
        public ImGearXMPRational GPSDOP
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.hp() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.hp(), value );
            }
        }
        /// <summary>
        /// The speed reference is text while GPSSpeed is rational; the track and destination pairs
        /// further down follow the same text-reference plus rational-value split.
        /// </summary>
        public ImGearXMPString GPSSpeedRef
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.hQ() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.hQ(), value );
            }
        }
        public ImGearXMPRational GPSSpeed
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.hq() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.hq(), value );
            }
        }
        public ImGearXMPString GPSTrackRef
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.hR() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.hR(), value );
            }
        }
        public ImGearXMPRational GPSTrack
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.hr() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.hr(), value );
            }
        }
        /// <summary>
        /// Unlike the other GPS reference values, the image direction reference is an enum typed by
        /// ImGearEXIFGPSDirectionReference.
        /// </summary>
        public ImGearXMPEnum<ImGearEXIFGPSDirectionReference> GPSImgDirectionRef
        {
            get
            {
                return this.GetEnumProperty<ImGearEXIFGPSDirectionReference>( Resources.ResourceStrings.hS() );
            }
            set
            {
                this.SetEnumProperty<ImGearEXIFGPSDirectionReference>( Resources.ResourceStrings.hS(), value );
            }
        }
        public ImGearXMPRational GPSImgDirection
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.hs() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.hs(), value );
            }
        }
        /// <summary>
        /// Text property under its own key.
        /// </summary>
        public ImGearXMPString GPSMapDatum
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.Jc() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.Jc(), value );
            }
        }
        public ImGearXMPString GPSDestLatitude
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.hU() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.hU(), value );
            }
        }
        public ImGearXMPString GPSDestLongitude
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.hV() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.hV(), value );
            }
        }
        public ImGearXMPString GPSDestBearingRef
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.hv() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.hv(), value );
            }
        }
        public ImGearXMPRational GPSDestBearing
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.hW() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.hW(), value );
            }
        }
        public ImGearXMPString GPSDestDistanceRef
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.hw() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.hw(), value );
            }
        }
        public ImGearXMPRational GPSDestDistance
        {
            get
            {
                return this.GetRationalProperty( Resources.ResourceStrings.hX() );
            }
            set
            {
                this.SetRationalProperty( Resources.ResourceStrings.hX(), value );
            }
        }
        /// <summary>
        /// Text properties under their own keys; GPSAreaInformation below works the same way.
        /// </summary>
        public ImGearXMPString GPSProcessingMethod
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.hx() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.hx(), value );
            }
        }
        public ImGearXMPString GPSAreaInformation
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.hY() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.hY(), value );
            }
        }
        /// <summary>
        /// Enum property typed by ImGearEXIFGPSDifferential.
        /// </summary>
        public ImGearXMPEnum<ImGearEXIFGPSDifferential> GPSDifferential
        {
            get
            {
                return this.GetEnumProperty<ImGearEXIFGPSDifferential>( Resources.ResourceStrings.hZ() );
            }
            set
            {
                this.SetEnumProperty<ImGearEXIFGPSDifferential>( Resources.ResourceStrings.hZ(), value );
            }
        }

    }
}
