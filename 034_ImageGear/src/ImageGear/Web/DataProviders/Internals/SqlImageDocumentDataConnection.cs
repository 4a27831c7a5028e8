/*
 * Binds one document identifier and its context to a SQL image connection, and forwards Read,
 * Write and Create to that connection's document methods with the stored identifier; closing needs
 * no cleanup of its own.
 */
namespace ImageGear.Web.DataProviders.Internals
{
    using global::ImageGear.Web.DataProviders;

    internal class SqlImageDocumentDataConnection : ImageDocumentDataConnection
    {
        public SqlImageDocumentDataConnection(SqlImageDataConnection connection, string documentId, string contextId)
            : base(connection, documentId, contextId)
        {
        }

        public override System.IO.Stream Read()
        {
            // The constructor only accepts a SqlImageDataConnection, so the base connection is
            // cast back to that type to reach its document methods.
            return (this.ImageDataConnection as SqlImageDataConnection).ReadDocument(this.DocumentIdentifier);
        }

        public override void Write(System.IO.Stream stream)
        {
            (this.ImageDataConnection as SqlImageDataConnection).WriteDocument(this.DocumentIdentifier, stream);
        }

        public override void Create(System.IO.Stream stream)
        {
            (this.ImageDataConnection as SqlImageDataConnection).CreateDocument(this.DocumentIdentifier, stream);
        }

        protected override void Closed()
        {
        }
    }
}
