using ImageGear.Core;
using System.Collections.Specialized;
using System.IO;

namespace ImageGear.Web.DataProviders
{
    /// <summary>
    /// This document data connection uses the MarkupFileImageDataConnection as its source
    /// for reading, writing and creating the change set of a document.
    /// </summary>
    class MarkupFileImageDocumentDataConnection : MarkupImageDocumentDataConnection
    {
        /// <summary>
        /// The base class is given the file connection, and the casts below depend on it keeping
        /// that connection as ImageDataConnection.
        /// </summary>
        public MarkupFileImageDocumentDataConnection(MarkupFileImageDataConnection MarkupFileImageDataConnection, string DocumentIdentifier, NameValueCollection NameValueCollection) : base(MarkupFileImageDataConnection, DocumentIdentifier, NameValueCollection) { }

        public override Stream Read()
        {
            // If ImageDataConnection were not a MarkupFileImageDataConnection, the "as" cast would
            // give null and this would throw NullReferenceException.
            return (ImageDataConnection as MarkupFileImageDataConnection).GetChangeSet(this.DocumentIdentifier);
        }

        public override void Write(Stream stream)
        {
            (ImageDataConnection as MarkupFileImageDataConnection).SetChangeSet(DocumentIdentifier, stream);
        }

        public override void Create(Stream stream)
        {
            (ImageDataConnection as MarkupFileImageDataConnection).CreateChangeset(DocumentIdentifier, stream);
        }

        /// <summary>
        /// There is nothing of its own to release when the connection closes, so this is left
        /// empty.
        /// </summary>
        protected override void Closed()
        {
            // do nothing
        }
    }
}
