/*
 * Forwards reads, writes and creation of one document's image data to the SQL image data
 * connection it was built with, passing along its document identifier; it holds no data or
 * resources of its own.
 */
using System.Collections.Specialized;
using System.IO;

namespace ImageGear.Web.DataProviders
{
    class MarkupSqlImageDocumentDataConnection : MarkupImageDocumentDataConnection
    {
        public MarkupSqlImageDocumentDataConnection(MarkupSqlImageDataConnection imageDataConnection, string documentIdentifier, NameValueCollection contextData = null):
            base(imageDataConnection, documentIdentifier, contextData)
        { }

        public override Stream Read()
        {
            // The "as" cast yields null for any other connection type, so this call would then
            // throw NullReferenceException.
            return (ImageDataConnection as MarkupSqlImageDataConnection).ReadData(DocumentIdentifier);
        }

        public override void Write(Stream stream)
        {
            (ImageDataConnection as MarkupSqlImageDataConnection).WriteData(DocumentIdentifier, stream);
        }

        public override void Create(Stream stream)
        {
            (ImageDataConnection as MarkupSqlImageDataConnection).CreateData(DocumentIdentifier, stream);
        }
        /// <summary>
        /// Nothing to release here, since every operation is handed to the owning connection.
        /// </summary>
        protected override void Closed()
        {
        }
    }
}
