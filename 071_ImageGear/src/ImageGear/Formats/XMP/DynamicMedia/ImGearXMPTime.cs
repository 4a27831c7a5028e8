using System;
using App.ByteConversion;
using ImageGear.Core;
using System.Collections.Generic;

namespace ImageGear.Formats.XMP.DynamicMedia
{
    /// <summary>
    /// A specialization of the ImGearXMPStructure class that represents the Time
    /// element of an XMP metadata block.
    /// </summary>
    public class ImGearXMPTime : ImGearXMPStructure
    {
        // namespace for dynamic media
        internal const string NamespaceUri = "http://ns.adobe.com/xmp/1.0/DynamicMedia/";

        // prefix for dynamic media
        internal const string Prefix = "xmpDM";

        #region Member variables.
        /// <summary>
        /// A null field means not set; only set fields are written out.
        /// </summary>
        private ImGearXMPInteger timeValue = null;
        private ImGearXMPRational timeScale = null;
        #endregion

        internal override void OnNodeNameSet( string strName )
        {
        }

        /// <summary>
        /// The default constructor.
        /// </summary>
        public ImGearXMPTime()
            : base()
        {
        }

        /// <summary>
        /// Set this value according to the standard.
        /// </summary>
        public ImGearXMPInteger Value
        {
            get { return this.timeValue; }
            set { this.timeValue = value; }
        }

        /// <summary>
        /// Set this value according to the standard.
        /// </summary>
        public ImGearXMPRational Scale
        {
            get { return this.timeScale; }
            set { this.timeScale = value; }
        }

        #region Internal XMP processing methods.
        /// <summary>
        /// Takes a string form of the time struct; as shown, the result is always null.
        /// </summary>
        internal static ImGearXMPTime ParseTime( string strVal )
        {
            return null;
        }

        /// <summary>
        /// Creates the structure from the given nodes.
        /// </summary>
        /// <param name="structValue">The underlying value.</param>
        internal ImGearXMPTime( StructField[] structValue )
            : base( structValue )
        {
        }

        /// <summary>
        /// Reads the field values from the given nodes.
        /// </summary>
        internal override void FromNodes( StructField[] nodes )
        {
            // Unknown names are ignored, and a duplicate name keeps the last value.
            for( int i = 0; i < nodes.Length; i++ )
            {
                string strName = nodes[i].Name;
                if( strName == Resources.ResourceStrings.bS() )
                {
                    // Int32.Parse throws on text that is non-numeric or outside the 32-bit range,
                    // so a malformed value stops the whole read.
                    this.timeValue = new ImGearXMPInteger( Int32.Parse( nodes[i].Value ) );
                    continue;
                }
                if( strName == Resources.ResourceStrings.tj() )
                {
                    // Parsing of the rational text is left to ImGearRationalInt.FromString.
                    this.timeScale = new ImGearXMPRational( ImGearRationalInt.FromString( nodes[i].Value ) );
                    continue;
                }
            }
        }

        /// <summary>
        /// Generates the value to write to the block.
        /// </summary>
        internal override StructField[] ToNodes()
        {
            List<StructField> vars = new List<StructField>();
            if( this.timeValue != null )
                vars.Add( new StructField( Resources.ResourceStrings.bS(), this.timeValue.Value.ToString() ) );
            if( this.timeScale != null )
                vars.Add( new StructField( Resources.ResourceStrings.tj(), this.timeScale.Value.ToString() ) );
            // With neither field set, this returns null rather than an empty array.
            return vars.Count > 0 ? vars.ToArray() : null;
        }
        #endregion
    }
}
