/*
 * Exposes two text properties, lens and serial number, of an auxiliary EXIF XMP block over one
 * child node of an ImGearMetadataTree. Get finds that child by namespace name and caches a wrapper
 * in its UserData; Set replaces the child with a wrapper's root tree or removes it when given
 * null. Both properties use the string helpers with matching getter and setter keys.
 */
using System.Collections.Generic;
using ImageGear.Core;
using ImageGear.Formats.EXIF;

namespace ImageGear.Formats.XMP.EXIFAux 
{
    public class ImGearEXIFAuxXMPMetadata : ImGearXMPFormatMetadata
    {
        /// <summary>
        /// The namespace name also serves as the child name that Get and Set look up.
        /// </summary>
        static private string m_strName = Resources.ResourceStrings.tI();
        static private string m_strPrefix = Resources.ResourceStrings.ti();

        internal override string NamespacePrefix
        {
            get { return ImGearEXIFAuxXMPMetadata.m_strPrefix; }
        }

        internal override string NamespaceUri
        {
            get { return ImGearEXIFAuxXMPMetadata.m_strName; }
        }

        internal ImGearEXIFAuxXMPMetadata( ImGearMetadataTree metadataTree )
            : base( metadataTree )
        {
        }

        /// <summary>
        /// Returns null when mdTree has no such child; otherwise it reuses or replaces the wrapper
        /// cached in UserData.
        /// </summary>
        internal static ImGearEXIFAuxXMPMetadata Get( ImGearMetadataTree mdTree )
        {
            ImGearMetadataTree chld = mdTree.Children.Find( ImGearEXIFAuxXMPMetadata.m_strName );
            if( chld != null )
            {
                if( chld.UserData == null || !( chld.UserData is ImGearEXIFAuxXMPMetadata ) )
                    chld.UserData = new ImGearEXIFAuxXMPMetadata( chld );
                return chld.UserData as ImGearEXIFAuxXMPMetadata;
            }
            else
                return null;
        }

        /// <summary>
        /// Rejects a wrapper with a differently named root tree, then removes any old block before
        /// adding the new one.
        /// </summary>
        internal static void Set( ImGearMetadataTree mdTree, ImGearEXIFAuxXMPMetadata val )
        {
            if( val != null && val.GetRootTree().Name != ImGearEXIFAuxXMPMetadata.m_strName )
                ImGearException.ThrowError( ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.sH() );
            mdTree.Children.Remove( ImGearEXIFAuxXMPMetadata.m_strName );
            if( val != null )
                mdTree.Children.Add( val.GetRootTree() );
        }

        public ImGearEXIFAuxXMPMetadata()
        {
        }

        /// <summary>
        /// Text property; the getter and setter use the same key.
        /// </summary>
        public ImGearXMPString Lens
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
        public ImGearXMPString SerialNumber
        {
            get
            {
                return this.GetStringProperty( Resources.ResourceStrings.eq() );
            }
            set
            {
                this.SetStringProperty( Resources.ResourceStrings.eq(), value );
            }
        }
    }
}
