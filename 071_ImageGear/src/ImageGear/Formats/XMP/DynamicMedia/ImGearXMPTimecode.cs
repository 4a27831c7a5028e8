using App.ByteConversion;
using ImageGear.Core;
using System.Collections.Generic;

namespace ImageGear.Formats.XMP.DynamicMedia
{
    /// <summary>
    /// A specialization of the ImGearXMPStructure class that represents the Timecode
    /// element of an XMP metadata block.
    /// </summary>
    public class ImGearXMPTimecode : ImGearXMPStructure
    {
        // namespace for dynamic media
        internal const string NamespaceUri = "http://ns.adobe.com/xmp/1.0/DynamicMedia/";

        // prefix for dynamic media
        internal const string Prefix = "xmpDM";

        #region Member variables.
        /// <summary>
        /// Both are kept as raw strings, with no check of the timecode's format.
        /// </summary>
        private ImGearXMPString timeValue = null;
        private ImGearXMPString timeFormat = null;
        #endregion

        internal override void OnNodeNameSet( string strName )
        {
        }

        /// <summary>
        /// The default constructor.
        /// </summary>
        public ImGearXMPTimecode()
            : base()
        {
        }

        /// <summary>
        /// Set this value according to the standard.
        /// </summary>
        public ImGearXMPString TimeValue
        {
            get { return this.timeValue; }
            set { this.timeValue = value; }
        }

        /// <summary>
        /// Set this value according to the standard.
        /// </summary>
        public ImGearXMPString TimeFormat
        {
            get { return this.timeFormat; }
            set { this.timeFormat = value; }
        }

        #region Internal XMP processing methods.
        /// <summary>
        /// Creates the structure from the given nodes.
        /// </summary>
        /// <param name="structValue">The underlying value.</param>
        internal ImGearXMPTimecode( StructField[] structValue )
            : base( structValue )
        {
        }

        /// <summary>
        /// Reads the field values from the given nodes.
        /// </summary>
        internal override void FromNodes( StructField[] nodes )
        {
            // Unknown names are skipped, and the last duplicate wins.
            for( int i = 0; i < nodes.Length; i++ )
            {
                string strName = nodes[i].Name;
                if( strName == Resources.ResourceStrings.tK() )
                {
                    this.timeValue = new ImGearXMPString( nodes[i].Value );
                    continue;
                }
                if( strName == Resources.ResourceStrings.tk() )
                {
                    this.timeFormat = new ImGearXMPString( nodes[i].Value );
                    continue;
                }
            }
        }

        /// <summary>
        /// Generates the value to write to the block.
        /// </summary>
        internal override StructField[] ToNodes()
        {
            // Value comes before format in the output, and unset fields are left out.
            List<StructField> vars = new List<StructField>();
            if( this.timeValue != null )
                vars.Add( new StructField( Resources.ResourceStrings.tK(), this.timeValue.Value ) );
            if( this.timeFormat != null )
                vars.Add( new StructField( Resources.ResourceStrings.tk(), this.timeFormat.Value ) );
            // With nothing set, this returns null so no empty struct is written.
            return vars.Count > 0 ? vars.ToArray() : null;
        }
        #endregion
    }
}
