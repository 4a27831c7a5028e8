using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Transactions;
using System.Web;
using System.Collections.Specialized;
using System.Web.Configuration;
using ImageGear.Web.PageProcessors;
using ImageGear.Web.MarkupLayers;

namespace ImageGear.Web.DataProviders
{
    #region MarkupSqlArtDataConnection

    /// <summary>
    /// Art layer store for one SQL connection that also takes part in ambient transactions as a
    /// volatile resource, buffering layer streams until the transaction ends.
    /// </summary>
    public class MarkupSqlArtDataConnection : MarkupArtDataConnection, IEnlistmentNotification
    {
        #region Private Fields

        private SqlConnection _connection;
        private bool _inTransaction;
        /// <summary>
        /// Keyed by document and layer so that repeated reads and writes of the same layer inside
        /// one transaction share a single stream.
        /// </summary>
        private Dictionary<ImageArtTuple, RWDataSqlArtStream> _artStreamCache = new Dictionary<ImageArtTuple, RWDataSqlArtStream>();

        #endregion

        #region Constructor

        public MarkupSqlArtDataConnection(MarkupSqlImageDataProvider sqlProvider)
            : base(sqlProvider, null)
        {
            // The field is always null at this point in the constructor, so the connection is
            // opened unconditionally and stays open until Closed.
            if (_connection == null)
            {
                // The connection string name comes from the SQL provider; if the provider is not a
                // MarkupSqlImageDataProvider, SQLProvider is null and this throws.
                String connStr = WebConfigurationManager.ConnectionStrings[SQLProvider.ArtConnectionStringName].ConnectionString;
                _connection = new SqlConnection(connStr);
                _connection.Open();
            }            
        }

        private MarkupSqlImageDataProvider SQLProvider
        {
            get { return Provider as MarkupSqlImageDataProvider; }
        }

        #endregion

        #region MarkupArtDataConnection Members

        /// <summary>
        /// Gets all markup layers related to the document
        /// </summary>      
        /// <param name="documentIdentifier"> Identifier of the document whose markup layers will be returned.</param>
        /// <param name="contextData"> A collection of name value pairs that can be used to store additional context.</param>
        /// <returns> A collection of metainformation about available markup layers.</returns>
        public override List<MarkupLayerInfo> List(string documentIdentifier, NameValueCollection contextData)
        {
            // Listing does not enlist in the transaction and uses a non-transactional stream, so
            // uncommitted layers written in the current transaction are not seen through the
            // stream cache.
            List<MarkupLayerInfo> ids = new RWDataSqlArtStream(documentIdentifier,
                null, false, SQLProvider, _connection).ListLayers();

            // The provider hook may replace the list through the ref argument, so the returned
            // list can differ from what the database returned.
            this.Provider.InvokeArtOnList(ref ids, documentIdentifier, this.ConnectionContextData);

            return ids;
        }

        public override MarkupArtDocumentDataConnection OpenDocument(string documentIdentifier,
                                                                    string markupLayerRecordId,
                                                                    NameValueCollection contextData)
        {
            return new MarkupSqlArtDocumentDataConnection(this, documentIdentifier, markupLayerRecordId);
        }
        #endregion

        #region IEnlistmentNotification Members

        public void Commit(Enlistment enlistment)
        {
            // Every cached stream is committed before the cache is cleared, since clearing drops
            // the only references to them.
            foreach (RWDataSqlArtStream artStream in _artStreamCache.Values)
                artStream.Commit();

            CleanArtStreamCache();

            // Done is signalled only after cleanup so the transaction manager does not reuse this
            // object while the cache still holds streams.
            enlistment.Done();
        }

        public void InDoubt(Enlistment enlistment)
        {
            // An unknown outcome is handled like a rollback of the buffered streams.
            foreach(RWDataSqlArtStream artStream in _artStreamCache.Values)
                artStream.Rollback();

            CleanArtStreamCache();

            enlistment.Done();
        }

        public void Prepare(PreparingEnlistment preparingEnlistment)
        {
            // Prepare always votes yes; any failure only surfaces later in Commit.
            preparingEnlistment.Prepared();
        }

        public void Rollback(Enlistment enlistment)
        {
            foreach (RWDataSqlArtStream artStream in _artStreamCache.Values)
                artStream.Rollback();

            CleanArtStreamCache();
            enlistment.Done();
        }
        #endregion


        #region Art Related Methods

        /// <summary>
        /// Returns read only art stream corresponding document identified with markupLayerRecordId and documentIdentifier
        /// </summary>
        /// <param name="documentIdentifier">Document identifier</param>
        /// <param name="markupLayerRecordId">Id of art record</param>
        /// <returns>Art stream if found, or NULL</returns>
        internal Stream GetArtStream(string documentIdentifier, string markupLayerRecordId)
        {
            // Enlisting first ensures _inTransaction reflects the current ambient transaction
            // before choosing between the cached and the one-off stream.
            this.EnlistTransaction();

            RWDataSqlArtStream sqlArtStream;

            if (_inTransaction)
            {
                ImageArtTuple key = new ImageArtTuple(documentIdentifier, markupLayerRecordId);
                // Inside a transaction the cached stream is reused so a read sees writes made
                // earlier in the same transaction.
                if (!this._artStreamCache.TryGetValue(key, out sqlArtStream))
                {
                    sqlArtStream = new RWDataSqlArtStream(documentIdentifier, markupLayerRecordId,
                       true, SQLProvider, _connection);


                    this._artStreamCache.Add(key, sqlArtStream);
                }
            }
            else
            {
                // Outside a transaction each call gets a fresh stream that is not kept, so nothing
                // is held for later commit.
                sqlArtStream = new RWDataSqlArtStream(documentIdentifier, markupLayerRecordId,
                    false, SQLProvider, _connection);
            }

            return sqlArtStream.GetStream();
        }

        /// <summary>
        /// Writes the art stream of the art record, using a cached read and write stream while in a transaction
        /// </summary>
        /// <param name="documentIdentifier">Document identifier</param>
        /// <param name="markupLayerRecordId">Id of art record</param>
        /// <param name="artLifeCycle">Kind of write operation</param>
        /// <param name="artStream">Stream to write</param>
        internal void SetArtStream(string documentIdentifier, string markupLayerRecordId, RWDataSqlArtStream.ArtLifeCycleEnum artLifeCycle,
            Stream artStream)
        {
            RWDataSqlArtStream sqlArtStream;

            ImageArtTuple key = new ImageArtTuple(documentIdentifier, markupLayerRecordId);

            // Enlisting happens after the key is built but before the cache lookup, so the first
            // write in a transaction creates and caches a transactional stream.
            this.EnlistTransaction();
            if (_inTransaction)
            {
                if (!this._artStreamCache.TryGetValue(key, out sqlArtStream))
                {
                    sqlArtStream = new RWDataSqlArtStream(documentIdentifier, markupLayerRecordId,
                        true, SQLProvider, _connection);
                    _artStreamCache.Add(key, sqlArtStream);
                }
            }
            else
            {
                // Note: we do not cache this edit in _artStreamCache 
                sqlArtStream = new RWDataSqlArtStream(documentIdentifier, markupLayerRecordId,
                    false, SQLProvider, _connection );
            }

            // In a transaction this write is deferred until Commit or Rollback; otherwise the
            // non-transactional stream applies it directly.
            sqlArtStream.Write(artStream, artLifeCycle);
        }

        #endregion


        #region Helper Functions
        protected override void Closed()
        {
            if (_connection != null)
            {
                _connection.Close();
                _connection = null;
            }
        }

        /// <summary>
        /// Clearing also resets _inTransaction so the next call enlists in whatever ambient
        /// transaction is current then.
        /// </summary>
        private void CleanArtStreamCache()
        {
            // Do not call this function if images still being stored, this will dispose them.
            _artStreamCache.Clear();
            _inTransaction = false;
        }

        private void EnlistTransaction()
        {
            // Only an active ambient transaction is joined, and at most once per transaction
            // because of the flag.
            if (!_inTransaction && null != System.Transactions.Transaction.Current &&
                TransactionStatus.Active == System.Transactions.Transaction.Current.TransactionInformation.Status)
            {
                System.Transactions.Transaction.Current
                 .EnlistVolatile(this, EnlistmentOptions.None);

                _inTransaction = true;
            }
        }
        #endregion
    }

    #endregion
}
