namespace ImageGear.Web.DataProviders
{
    using System.Globalization;
    using System.IO;
    using ImageGear.Web.DataProviders.Internals;

    public partial class SqlImageDataConnection
    {
        /// <summary>
        /// Writes the document's image: at once outside a transaction, else through the transaction's stream of
        /// that document (written on commit). The same storage call as <see cref="CreateDocument"/>.
        /// </summary>
        internal void WriteDocument(string documentIdentifier, Stream documentStream)
        {
            this.EnlistInTransaction();
            SqlImageStream stream;
            if (string.IsNullOrEmpty(documentIdentifier))
            {
                string message = string.Format(CultureInfo.InvariantCulture, "No document identifier supplied to write the document", new object[0]);
                this.tracer.Write(2, message, new object[0]);
            }
            else if (!this.isEnlisted)
            {
                stream = new SqlImageStream(documentIdentifier, false, this.provider, this.connection);
                stream.WriteImage(documentStream);
            }
            else
            {
                if (!this.openStreams.TryGetValue(documentIdentifier, out stream))
                {
                    stream = new SqlImageStream(documentIdentifier, true, this.provider, this.connection);
                    this.openStreams.Add(documentIdentifier, stream);
                }
                stream.WriteImage(documentStream);
            }
        }
    }
}
