using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Transactions;
using System.Web;
using System.Collections.Specialized;
using System.Web.Configuration;
using ImageGear.Web.PageProcessors;

namespace ImageGear.Web.DataProviders
{
    #region MarkupSqlImageDataConnection

    /// <summary>
    /// Handles the direct interactions with sql server that store markup images.
    /// </summary>
    public class MarkupSqlImageDataConnection : MarkupImageDataConnection, IEnlistmentNotification
    {
        #region Private Fields

        /// <summary>
        /// One SQL connection is opened per instance and shared by every image stream it creates.
        /// </summary>
        private SqlConnection _connection;
        private MarkupSqlImageDataProvider _sqlProvider;
        private bool _inTransaction;
        /// <summary>
        /// Keyed by image identifier only; it holds transactional streams until the enlisted
        /// transaction ends.
        /// </summary>
        private Dictionary<string, RWDataSqlArtStream> _imageStreamCache = new Dictionary<string, RWDataSqlArtStream>();
        private IGSecurityTrace _trace = IGSecurityTrace.Default;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MarkupSqlImageDataConnection"/> class.
        /// </summary>
        /// <param name="sqlProvider">The <see cref="MarkupSqlImageDataProvider"/> that owns this connection.</param>
        public MarkupSqlImageDataConnection(MarkupSqlImageDataProvider sqlProvider)
            : base(sqlProvider, null)
        {
            this._sqlProvider = sqlProvider;

            // Always true inside the constructor, so the connection is opened at construction time
            // and closed in Closed.
            if (_connection == null)
            {
                String connStr = WebConfigurationManager.ConnectionStrings[_sqlProvider.ConnectionStringName].ConnectionString;
                _connection = new SqlConnection(connStr);
                _connection.Open();
            }
        }

        #endregion

        #region MarkupImageDataConnection Members

        /// <summary>
        /// Opens a member image that will be used for reading or writing.
        /// </summary>
        /// <param name="documentIdentifier">The identifier of the image to open.</param>
        /// <param name="contextData">User supplied context information.</param>
        public override MarkupImageDocumentDataConnection OpenDocument(string documentIdentifier, NameValueCollection contextData)
        {
            return new SqlMarkupImageDocumentDataConnection(this, documentIdentifier, contextData);
        }

        #endregion

        #region IEnlistmentNotification Members

        /// <summary>
        /// Commits the transaction.
        /// </summary>
        /// <param name="enlistment">Contains the methods needed to end the enlistment.</param>
        public void Commit(Enlistment enlistment)
        {
            // Buffered image writes reach their final state only here, once per transaction.
            foreach (RWDataSqlArtStream item in this._imageStreamCache.Values)
                item.Commit();

            this.CleanImageStreamCache();

            enlistment.Done();
        }

        /// <summary>
        /// Notification that the outcome of a transaction is not known.
        /// </summary>
        /// <param name="enlistment">Contains the methods needed to end the enlistment.</param>
        public void InDoubt(Enlistment enlistment)
        {
            foreach (RWDataSqlArtStream item in this._imageStreamCache.Values)
                item.Rollback();

            this.CleanImageStreamCache();

            enlistment.Done();
        }

        /// <summary>
        /// The transaction prepared phase of the transaction.
        /// </summary>
        /// <param name="preparingEnlistment">Used to inform the transaction manager as to whether the transaction can commit or need to abort.</param>
        public void Prepare(PreparingEnlistment preparingEnlistment)
        {
            // Always votes prepared; this resource cannot veto the transaction.
            preparingEnlistment.Prepared();
        }

        /// <summary>
        /// Notification that the transaction has been rolled back.
        /// </summary>
        /// <param name="enlistment">Contains the methods needed to end the enlistment.</param>
        public void Rollback(Enlistment enlistment)
        {
            foreach (RWDataSqlArtStream item in this._imageStreamCache.Values)
                item.Rollback();

            this.CleanImageStreamCache();

            enlistment.Done();
        }
        #endregion


        #region Image Related Methods

        /// <summary>
        /// Returns the Image Data for a given image
        /// </summary>
        /// <param name="imageIdentifier">Identifier of the image </param>
        /// <returns>Image stream if found; otherwise null</returns>
        internal Stream GetImageStream(string imageIdentifier)
        {
            this.EnlistTransaction();
            RWDataSqlArtStream sqlImageStream;

            // Within a transaction the web cache is bypassed so reads see uncommitted writes from
            // the same transaction.
            if (_inTransaction)
            {
                if (!this._imageStreamCache.TryGetValue(imageIdentifier, out sqlImageStream))
                {
                    sqlImageStream = new RWDataSqlArtStream(imageIdentifier, null, true, this._sqlProvider, _connection);
                    this._imageStreamCache.Add(imageIdentifier, sqlImageStream);
                }
            }
            else
            {
                byte[] bacInCache = null;
                // The web cache is consulted only when there is a current HTTP context and the
                // provider enables caching; a hit returns a copy-free MemoryStream over the cached
                // bytes.
                if (HttpContext.Current != null && _sqlProvider.CachingEnable)
                    bacInCache = HttpContext.Current.Cache.Get(imageIdentifier) as byte[];
                // Any value that is not a byte array is treated as a cache miss.
                if (bacInCache != null)
                    return new MemoryStream(bacInCache);

                sqlImageStream = new RWDataSqlArtStream(imageIdentifier, null, false, this._sqlProvider, _connection);
            }

            return sqlImageStream.GetImageStream();
        }

        /// <summary>
        /// Puts the data stream into the given image
        /// </summary>
        /// <param name="imageId">Image identifier where to put the image stream</param>
        /// <param name="imageStream">Stream to put in the image</param>
        internal void PutImageStream(string imageId, Stream imageStream)
        {
            // Enlisting happens before the identifier check, so an invalid identifier can still
            // enlist this object in the transaction.
            this.EnlistTransaction();
            RWDataSqlArtStream sqlImageStream;
            // A null or empty identifier is logged and ignored rather than thrown, so callers get
            // no error signal.
            if (String.IsNullOrEmpty(imageId))
            {
                string message = String.Format(CultureInfo.InvariantCulture, Res.GetString("E_InvalidImageIdentifierName"));
                _trace.WriteLine(IGSecurityTrace.Level.Error, message);
                return;
            }

            if (_inTransaction)
            {
                if (!this._imageStreamCache.TryGetValue(imageId, out sqlImageStream))
                {
                    sqlImageStream = new RWDataSqlArtStream(imageId, null, true, this._sqlProvider, _connection);
                    this._imageStreamCache.Add(imageId, sqlImageStream);
                }
            }
            else
            {
                // Note: we do not cache this edit in _imageStreamCache 
                sqlImageStream = new RWDataSqlArtStream(imageId, null, false, this._sqlProvider, _connection);
            }

            // Inside a transaction this write is held by the cached stream until Commit or
            // Rollback.
            sqlImageStream.WriteImageStream(imageStream);
        }
        #endregion

        #region Helper Functions

        /// <summary>
        /// Invoked when the connection is closed.
        /// </summary>
        protected override void Closed()
        {
            if (_connection != null)
            {
                _connection.Close();
                _connection = null;
            }
        }

        private void CleanImageStreamCache()
        {
            // Do not call this function if images still being stored, this will dispose them.
            this._imageStreamCache.Clear();
            // Resetting the flag lets this instance enlist again in a later transaction.
            this._inTransaction = false;
        }

        private void EnlistTransaction()
        {
            // Returns without enlisting when already enlisted, when there is no ambient
            // transaction, or when it is not active.
            if (this._inTransaction || System.Transactions.Transaction.Current == null ||
                TransactionStatus.Active != System.Transactions.Transaction.Current.TransactionInformation.Status)
            {
                return;
            }

            System.Transactions.Transaction.Current.EnlistVolatile(this, EnlistmentOptions.None);
            this._inTransaction = true;
        }

        #endregion
    }

    #endregion
}
