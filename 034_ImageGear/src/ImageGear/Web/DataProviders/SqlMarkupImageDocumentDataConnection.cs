using System.Collections.Specialized;
using System.IO;

namespace ImageGear.Web.DataProviders
{
    #region SqlMarkupImageDocumentDataConnection class

    /// <summary>
    /// Connection passed to the Sql markup image data provider when Read, Write and Create methods are to be executed.
    /// </summary>
    internal class SqlMarkupImageDocumentDataConnection : MarkupImageDocumentDataConnection
    {
        #region Constructor

        /// <summary>
        /// Creates a new instance of the <see cref="SqlMarkupImageDocumentDataConnection"/> class.
        /// </summary>
        /// <param name="imageDataConnection">The <see cref="MarkupSqlImageDataConnection"/> that will own this connection.</param>
        /// <param name="documentIdentifier">The identifier of the document to open.</param>
        /// <param name="contextData">A collection of name value pairs that can be used to store additional context.</param>
        public SqlMarkupImageDocumentDataConnection(MarkupSqlImageDataConnection imageDataConnection, string documentIdentifier, NameValueCollection contextData)
            : base(imageDataConnection, documentIdentifier, contextData)
        {
        }

        #endregion

        #region MarkupImageDocumentDataConnection Members

        /// <summary>
        /// Reads the image.
        /// </summary>
        /// <returns>
        /// A Stream containing the image data, or <c>null</c> if the image does not exist.
        /// </returns>
        public override Stream Read()
        {
            // The image stream may be null when the image is missing; the read hook still runs
            // with null and may provide data.
            Stream stream = (this.ImageDataConnection as MarkupSqlImageDataConnection).GetImageStream(this.DocumentIdentifier);
            this.Provider.InvokeImageOnRead(ref stream, this.DocumentIdentifier, this.DocumentContextData);
            return stream;
        }

        /// <summary>
        /// Writes the image.
        /// </summary>
        /// <param name="imageStream">
        /// Stream containing the image data.
        /// </param>
        public override void Write(Stream imageStream)
        {
            // The write hook may replace or null the stream; a null result skips storage without
            // error.
            this.Provider.InvokeImageOnWrite(ref imageStream, this.DocumentIdentifier, this.DocumentContextData);
            if (imageStream != null)
            {
                (this.ImageDataConnection as MarkupSqlImageDataConnection).PutImageStream(this.DocumentIdentifier, imageStream);
            }
        }

        /// <summary>
        /// Creates an image.
        /// </summary>
        /// <param name="imageStream">
        /// A Stream containing the data for the image to create.
        /// </param>
        public override void Create(Stream imageStream)
        {
            // Create uses the same storage call as Write, so creating an existing image overwrites
            // it.
            this.Provider.InvokeImageOnCreate(ref imageStream, this.DocumentIdentifier, this.DocumentContextData);
            if (imageStream != null)
            {
                (this.ImageDataConnection as MarkupSqlImageDataConnection).PutImageStream(this.DocumentIdentifier, imageStream);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Invoked whenthe connection is closed.
        /// </summary>
        protected override void Closed()
        {
        }

        #endregion
    }

    #endregion
}
