using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Formats.XMP
{
    /// <summary>
    /// This is a thumbnail value. 
    /// </summary>
    public class ImGearXMPThumbnail : ImGearXMPValue
    {
        /// <summary>
        /// Constructs an XMP thumbnail value.
        /// </summary>
        public ImGearXMPThumbnail()
            : base()
        {
        }

        /// <summary>
        /// Constructs an XMP thumbnail value with a given image.
        /// </summary>
        /// <param name="page">The image.</param>
        public ImGearXMPThumbnail( ImGearPage page )
            : base()
        {
        }

        /// <summary>
        /// This property allows the value of the <see cref="ImGearXMPThumbnail"/> to be set or
        /// retrieved.
        /// </summary>
        public ImGearPage Value
        {
            get 
            {
                return null; 
            }
            set
            {
            }
        }

        internal override void SetValue( string Value )
        {
        }
    }
}
