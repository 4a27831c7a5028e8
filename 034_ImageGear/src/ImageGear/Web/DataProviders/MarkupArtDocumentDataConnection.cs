namespace ImageGear.Web.DataProviders
{
    using System;
    using System.IO;
    using System.Collections.Specialized;

    //implemeters are responsible for supplying concrete implementation
    public abstract class MarkupArtDocumentDataConnection : IDisposable
    {
        private MarkupImageDataProvider provider;
        private MarkupArtDataConnection artDataConnection;
        private string documentIdentifier;
        private string markupLayerRecordId;
        private NameValueCollection documentContextData;

        #region abstract methods
        /// <summary>
        /// Implement to read XML Art stream.
        /// </summary>
        /// <returns>Stream containing the XML art.</returns>
        public abstract Stream Read();

        /// <summary>
        /// Implement to Create a new markup layer document.
        /// </summary>
        /// <param name="artDataStream">Stream containing the XML art.</param>
        /// <returns>Uniqure id to reference this markup layer, if successfully created.</returns>
        public abstract string Create(Stream artDataStream);

        /// <summary>
        /// Implement to Update the specified markup layer document.
        /// </summary>
        /// <param name="artDataStream">Stream containing the XML art.</param>
        public abstract void Update(Stream artDataStream);

        /// <summary>
        /// Implement cleanup when the connection is closed.
        /// </summary>
        protected abstract void Closed();
        #endregion

        #region properties
        /// <summary>
        /// Get or set the data provider implementation responsible for managing the lifetime of this document object.
        /// </summary>
        protected MarkupImageDataProvider Provider
        {
            get { return this.provider; }
            private set { this.provider = value; }
        }

        protected MarkupArtDataConnection ArtDataConnection
        {
            get { return this.artDataConnection; }
            private set { this.artDataConnection = value; }
        }

        /// <summary>
        /// A uniqiue id that will identify the document as known to the client.
        /// </summary>
        protected string DocumentIdentifier
        {
            get { return this.documentIdentifier; }
            private set { this.documentIdentifier = value; }
        }

        /// <summary>
        /// Record id of the markup layer.
        /// </summary>
        protected string MarkupLayerRecordID
        {
            get { return this.markupLayerRecordId; }
            private set { this.markupLayerRecordId = value; }
        }

        protected NameValueCollection DocumentContextData
        {
            get { return this.documentContextData; }
            private set { this.documentContextData = value; }
        }
        #endregion properties
        
        #region constructors
        /// <summary>
        /// Required call by implementor(s) in order to instantiate call the base.
        /// The Provider is taken from the art data connection.
        /// </summary>
        /// <param name="artDataConnection">Implementor supplied class derived from the abstract class MarkupArtDataConnection.</param>
        /// <param name="documentIdentifier">Should be unique to the application caller.</param>
        /// <param name="markupLayerRecordId">The markup layer record id provided by MarkupArtDataConnection.List(), required for reading markup layers.</param>
        /// <param name="documentContextData">(Optional) Client provided connection context data to be used during markup layer create/update/read.  Provided by app by the method: ImageGear.Web_UI.ImageControls.ImageEditor.UseMarkupDataProvider().</param>
        protected MarkupArtDocumentDataConnection(MarkupArtDataConnection artDataConnection, string documentIdentifier, string markupLayerRecordId, System.Collections.Specialized.NameValueCollection documentContextData = null)
        {
            this.ArtDataConnection = artDataConnection;
            // Registering in the constructor lets the parent connection's Close dispose this
            // document.
            this.ArtDataConnection.AddDocumentConnection(this); //place this document in open connections list
            this.Provider = this.ArtDataConnection.Provider;
            this.DocumentIdentifier = documentIdentifier;
            this.MarkupLayerRecordID = markupLayerRecordId;
            this.DocumentContextData = documentContextData;
        }
        #endregion constructors

        #region IDisposable Implementation
        /// <summary>
        /// External close.
        /// </summary>
        public void Close()
        {
            this.Dispose();
        }

        /// <summary>
        /// Force close of this object.
        /// </summary>
        public void Dispose()
        {
            // Removes this object from its parent before calling Closed, and can be called more
            // than once.
            this.CloseDocument(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Force close of this object.
        /// </summary>
        /// <param name="disposing">Tell client if forced close.</param>
        internal virtual void CloseDocument(bool disposing)
        {
            // ArtDataConnection must be non-null here, as it always is after the constructor.
            this.ArtDataConnection.RemoveDocumentConnection(this); //remove this document from open connections list
            this.Closed();  // required implementation
        }
        #endregion IDisposable Implementation
    }
}
