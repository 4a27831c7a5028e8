using System;
using System.Collections.Specialized;
using System.IO;

namespace ImageGear.Web.DataProviders
{
    #region MarkupImageDocumentDataConnection class

    /// <summary>
    /// Defines a connection that is to be used by the markup image data provider when opening the markup image data store for reading or writing.
    /// </summary>
    /// <remarks>
    /// <para>
    /// There are three major operations that this markup image data provider supports:
    /// <list type="number">
    /// <item>
    /// <description>
    /// <strong>Read operation</strong><br />
    /// This operation occurs when the markup image must be read. A markup image data provider will choose a connection that supports the Read method and use it to
    /// read the markup image from its storage. The MarkupImageDataProvider.InvokeImageOnRead method will be called after the image is read
    /// and before the data is returned to the caller.
    /// <br /><br />
    /// <strong>It is important to note that this method will return <c>null</c> if the image does not exist!</strong>
    /// </description>
    /// </item>
    /// <item>
    /// <description>
    /// <strong>Create operation</strong><br />
    /// This operation occurs when an image must be created (either as a publish image or as a copy of the edit image).
    /// A markup image data provider will choose a connection that supports the Create method and use it to store
    /// the new markup image. The MarkupImageDataProvider.InvokeImageOnCreate method will be called before the image data is passed to
    /// the connection method.
    /// </description>
    /// </item>
    /// <item>
    /// <description>
    /// <strong>Write operation</strong><br />
    /// This operation occurs when an image must be updated. A markup image data provider will choose a connection that supports the Write method
    /// and use it to store the image into its data store. The MarkupImageDataProvider.InvokeImageOnWrite method will be called before the image data is passed to
    /// the connection Write method.
    /// </description>
    /// </item>
    /// </list>
    /// </para>
    /// </remarks>
    public abstract class MarkupImageDocumentDataConnection : IDisposable
    {
        #region Constructor

        /// <summary>
        /// Creates a new instance of the <see cref="MarkupImageDocumentDataConnection"/> class.
        /// </summary>
        /// <param name="imageDataConnection"> <see cref="MarkupImageDataConnection"/> that will own this object.</param>
        /// <param name="documentIdentifier"> Identifier of the document whose markup layer will be retrieved.</param>
        /// <param name="documentContextData"> A collection of name value pairs that can be used to store additional context.</param>
        protected MarkupImageDocumentDataConnection(MarkupImageDataConnection imageDataConnection, string documentIdentifier, NameValueCollection documentContextData = null)
        {
            // The owning image connection is assigned before its Provider is read, so the provider
            // always comes from the connection passed in and a null connection fails here.
            this.Provider = (this.ImageDataConnection = imageDataConnection).Provider;
            this.DocumentIdentifier = documentIdentifier;
            this.DocumentContextData = documentContextData;
            // Registration runs last, after every property is set, so the owner sees a fully
            // initialised document connection when it is notified.
            this.ImageDataConnection.AddOpenDocument(this);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Reads the image.
        /// </summary>
        /// <returns>
        /// A Stream containing the image data, or <c>null</c> if the image does not exist.
        /// </returns>
        public abstract Stream Read();

        /// <summary>
        /// Writes the image.
        /// </summary>
        /// <param name="imageDStream">
        /// Stream containing the image data.
        /// </param>
        public abstract void Write(Stream imageDStream);

        /// <summary>
        /// Creates an image.
        /// </summary>
        /// <param name="imageCStream">
        /// A Stream containing the data for the image to create.
        /// </param>
        public abstract void Create(Stream imageCStream);


        #endregion

        #region Public Properties


        /// <summary>
        /// Gets the <see cref ="MarkupImageDataProvider" /> that owns this connection.
        /// </summary>
        protected MarkupImageDataProvider Provider { get; private set; }


        /// <summary>
        /// Gets the <see cref ="MarkupImageDataConnection" /> that owns this connection.
        /// </summary>
        protected MarkupImageDataConnection ImageDataConnection { get; private set; }


        /// <summary>
        /// Gets the identifier of the document whose markup layer will be retrieved.
        /// </summary>
        protected string DocumentIdentifier { get; private set; }


        /// <summary>
        /// Gets a name value collection that contains additional user context.
        /// </summary>
        protected NameValueCollection DocumentContextData { get; private set; }

        #endregion

        #region IDisposable Interface

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            // Close is only an alias for Dispose, so calling both runs the close notification
            // twice.
            this.Dispose();
        }


        /// <summary>
        /// Disposes the data connection.
        /// </summary>
        public void Dispose()
        {
            // Finalisation is suppressed because this type declares no finalizer, and all cleanup
            // happens through the disposing path.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the data connection.
        /// </summary>
        /// <param name="disposing">Set to <c>true</c> if the method is called by Dispose. Otherwise, <c>false</c>.</param>
        virtual internal void Dispose(bool disposing)
        {
            // The owner is told first, then the subclass's Closed hook runs; nothing here guards
            // against a second call, so Closed must tolerate being invoked again.
            this.ImageDataConnection.RemoveOpenDocument(this);
            this.Closed();
        }


        /// <summary>
        /// Invoked when the connection is closed.
        /// </summary>
        protected abstract void Closed();


        #endregion
    }

    #endregion
}
