using System;
using App.ByteConversion;
using ImageGear.Core;
using System.Collections.Generic;

namespace ImageGear.Formats.XMP.DynamicMedia
{
    /// <summary>
    /// A specialization of the ImGearXMPStructure class that represents the ProjectLink
    /// element of an XMP metadata block.
    /// </summary>
    public class ImGearXMPProjectLink : ImGearXMPStructure
    {
        // namespace for dynamic media
        internal const string NamespaceUri = "http://ns.adobe.com/xmp/1.0/DynamicMedia/";

        // prefix for dynamic media
        internal const string Prefix = "xmpDM";

        #region Member variables.
        /// <summary>
        /// Both fields start null, and null means the field is absent; ToNodes skips absent fields.
        /// </summary>
        private ImGearXMPString xmpType = null;
        private ImGearXMPString path = null;
        #endregion

        /// <summary>
        /// Left empty on purpose: the node name carries nothing this struct needs to record.
        /// </summary>
        internal override void OnNodeNameSet( string strName )
        {
        }

        /// <summary>
        /// The default constructor.
        /// </summary>
        public ImGearXMPProjectLink()
            : base()
        {
        }

        /// <summary>
        /// The type of the link.
        /// </summary>
        public ImGearXMPString Type
        {
            get { return this.xmpType; }
            set { this.xmpType = value; }
        }

        /// <summary>
        /// The location of the target file, typically a file reference.
        /// </summary>
        public ImGearXMPString Path
        {
            get { return this.path; }
            set { this.path = value; }
        }

        #region Internal XMP processing methods.
        /// <summary>
        /// Creates the structure from the given nodes.
        /// </summary>
        /// <param name="structValue">The underlying value.</param>
        internal ImGearXMPProjectLink( StructField[] structValue )
            : base( structValue )
        {
        }

        /// <summary>
        /// Reads the field values from the given nodes.
        /// </summary>
        internal override void FromNodes( StructField[] nodes )
        {
            // Unrecognised field names are skipped. A repeated name overwrites the earlier value,
            // so the last one wins.
            for( int i = 0; i < nodes.Length; i++ )
            {
                string strName = nodes[i].Name;
                if( strName == Resources.ResourceStrings.EX() )
                {
                    this.xmpType = new ImGearXMPString( nodes[i].Value );
                    continue;
                }
                if( strName == Resources.ResourceStrings.tJ() )
                {
                    this.path = new ImGearXMPString( nodes[i].Value );
                    continue;
                }
            }
        }

        /// <summary>
        /// Generates the value to write to the block.
        /// </summary>
        internal override StructField[] ToNodes()
        {
            // Fields are emitted in a fixed order, type first and then path.
            List<StructField> vars = new List<StructField>();
            if( this.xmpType != null )
                vars.Add( new StructField( Resources.ResourceStrings.EX(), this.xmpType.Value ) );
            if( this.path != null )
                vars.Add( new StructField( Resources.ResourceStrings.tJ(), this.path.Value ) );
            // With no field set, this returns null rather than an empty array, so the caller
            // treats the struct as absent instead of writing an empty one.
            return vars.Count > 0 ? vars.ToArray() : null;
        }
        #endregion
    }
}
