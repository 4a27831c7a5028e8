namespace ImageGear.Web.DataProviders
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;

    using global::ImageGear.Web.DataProviders.Internals;
    using global::ImageGear.Web.MarkupLayers;

    /// <summary>
    /// Implement to provide data connection context.
    /// </summary>
    public abstract class MarkupArtDataConnection : IDisposable
    {
        /// <summary>
        /// Prefix of the markup layer record ids.
        /// </summary>
        private string layerIdPrefix = "kayfvemarkupart";

        private MarkupImageDataProvider provider;
        private NameValueCollection contextData;

        /// <summary>
        /// Set of created(open) connections.
        /// </summary>
        private HashSet<MarkupArtDocumentDataConnection> openConnections = new HashSet<MarkupArtDocumentDataConnection>();

        /// <summary>
        /// The base data connection.
        /// Each implementation must create a Provider class derived from this one
        /// and override the declared methods.
        /// </summary>
        /// <param name="provider">Reference to custom data provider.</param>
        /// <param name="connectionContextData">Context for this specific connection.</param>
        public MarkupArtDataConnection(MarkupImageDataProvider provider, NameValueCollection connectionContextData = null)
        {
            // Context data may be null.
            this.Provider = provider;
            this.ConnectionContextData = connectionContextData;
        }

        public MarkupImageDataProvider Provider
        {
            get { return this.provider; }
            private set { this.provider = value; }
        }

        /// <summary>
        /// (Optional) Client provided connection context data to be used during markup layer create/update/read.  Provided by app by the method: ImageGear.Web_UI.ImageControls.ImageEditor.UseMarkupDataProvider().
        /// </summary>
        public NameValueCollection ConnectionContextData
        {
            get { return this.contextData; }
            private set { this.contextData = value; }
        }

        #region abstract methods other data providers must implement
        /// <summary>
        /// Return reference to Stream for the specific document. Required implementation when deriving from base class.
        /// </summary>
        /// <param name="documentIdentifier">Identifies a document (like a handle) to an external source</param>
        /// <param name="markupLayerRecordId">The markup layer record id.</param>
        /// <param name="connectionContextData">source dependant, may be null or empty - can be used to track the connection source</param>
        /// <returns>created MarkupArtDocumentDataConnection object for this connection and document id.</returns>
        public abstract MarkupArtDocumentDataConnection OpenDocument(string documentIdentifier, string markupLayerRecordId, NameValueCollection connectionContextData = null);

        /// <summary>
        /// Returns the list of available markup layers for the specified document.
        /// </summary>
        /// <param name="documentIdentifer">the document identifier to initialize the connection object to get the markup layers for.</param>
        /// <param name="contextData">(Optional) Client provided connection context data to be used during markup layer create/update/read.  Provided by app by the method: ImageGear.Web_UI.ImageControls.ImageEditor.UseMarkupDataProvider().</param>
        /// <returns>List of available markup layers.</returns>
        public abstract List<MarkupLayerInfo> List(string documentIdentifer, NameValueCollection contextData = null);

        /// <summary>
        /// Implement cleanup when the connection is closed.
        /// </summary>
        protected abstract void Closed();
        #endregion

        #region IDisposable implementation
        /// <summary>
        /// Force close of the connection.
        /// </summary>
        public void Close()
        {
            // Index-based access walks the set while Dispose removes entries, so entries shift and
            // some can be skipped; Dispose below then closes whatever is left.
            int root = this.openConnections.Count;
            if (this.openConnections.Count > 0)
            {
                for (int ix = 0; ix < this.openConnections.Count; ix++)
                {
                    MarkupArtDocumentDataConnection connection = System.Linq.Enumerable.ElementAt(this.openConnections, ix);
                    if (connection != null)
                    {
                        connection.Dispose();
                    }
                }
            }
            this.Dispose();
        }

        /// <summary>
        /// Force close.
        /// </summary>
        public void Dispose()
        {
            this.CloseDocuments(true);
            // No finalizer is declared in this class.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Force close of this object.
        /// </summary>
        /// <param name="disposing">Tell client if forced close.</param>
        internal virtual void CloseDocuments(bool disposing)
        {
            // Iterates over a copy because each Dispose removes itself from openConnections during
            // the loop.
            foreach (MarkupArtDocumentDataConnection connection in new List<MarkupArtDocumentDataConnection>(this.openConnections))
            {
                connection.Dispose();
            }
            // Closed runs after every document connection is disposed.
            this.Closed();   // required implementation 
        }

        /// <summary>
        /// Remove this document from the connections list.
        /// </summary>
        /// <param name="connection">Document connection - object to be removed from <code>current connection's</code> open list.</param>
        internal void RemoveDocumentConnection(MarkupArtDocumentDataConnection connection)
        {
            if (connection != null)
            {
                // Removing a connection that is not in the set does nothing.
                bool removed = this.openConnections.Remove(connection);
            }
        }

        /// <summary>
        /// Add this document to the connections list.
        /// </summary>
        /// <param name="connection">Document connection</param>
        internal void AddDocumentConnection(MarkupArtDocumentDataConnection connection)
        {
            this.openConnections.Add(connection);
        }
 
        #region New methods

        public void UpdateNativeAnnotationLists(string documentIdentifier, List<string> xmlArtPages, System.Collections.Specialized.NameValueCollection contextData = null)
        {
            try
            {
                // The existing layers are listed once; each page then becomes an Update if its
                // layer id is already present, and a Create otherwise.
                List<MarkupLayerInfo> mLayers = this.List(documentIdentifier, contextData);
                for (int page = 0; page < xmlArtPages.Count; page++)
                {
                    string layerId = string.Format("{0}-{1}", this.layerIdPrefix, page);
                    MarkupArtDocumentDataConnection mDataProvider = this.OpenDocument(documentIdentifier, layerId, contextData);
                    try
                    {
                        System.IO.Stream stream = global::A.StreamUtilities.ToMemoryStream(xmlArtPages[page]);
                        if (mLayers.Any(m => m.layerRecordId == layerId))
                        {
                            mDataProvider.Update(stream);
                        }
                        else
                        {
                            string recordId = mDataProvider.Create(stream);
                        }
                    }
                    finally
                    {
                        // Each document connection is disposed per page, which also removes it
                        // from openConnections.
                        if (mDataProvider != null)
                        {
                            ((IDisposable)mDataProvider).Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure is traced and then passed on to the caller.
                DataProviderTrace.Default.Write(-1, "Error class: MarkupArtDataConnection. Message: {0}", this.Provider.ProviderName, documentIdentifier, ex.Message);
                throw;
            }
        }
        #endregion
        #endregion
    }
}
