using System;
using System.IO;
using System.Text;

namespace App.ByteConversion
{
    /// <summary>
    /// String writer that reports the given encoding
    /// </summary>
    internal sealed class EncodingStringWriter : StringWriter
    {
        /// <summary>
        /// Returned from Encoding in place of StringWriter's UTF-16, so an XmlWriter built on this
        /// writer declares this encoding in its XML declaration.
        /// </summary>
        private readonly Encoding encoding;

        /// <summary>
        /// Encoding
        /// </summary>
        public override Encoding Encoding
        {
            get { return this.encoding; }
        }

        /// <summary>
        /// The encoding only changes what Encoding reports; the text is still kept as a .NET
        /// string.
        /// </summary>
        public EncodingStringWriter(Encoding encoding)
        {
            this.encoding = encoding;
        }
    }
}
