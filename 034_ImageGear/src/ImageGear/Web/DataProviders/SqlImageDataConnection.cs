/*
 * Keeps one open SqlConnection for a provider and routes document reads and creates through
 * SqlImageStream, checking the HTTP cache first when no transaction is in play. When an ambient
 * System.Transactions transaction is active, the connection enlists once as a volatile resource
 * and keeps one stream per document id in openStreams, so repeated calls within the transaction
 * reuse it. Each transaction outcome clears every stream's flag, then empties openStreams and
 * resets enlistment. Closing releases the SqlConnection.
 */
namespace ImageGear.Web.DataProviders
{
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Transactions;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Configuration;

    using ImageGear.Web.DataProviders.Internals;

    /// <summary>
    /// Sql Image Document Data Connection.
    /// </summary>
    public partial class SqlImageDataConnection : ImageDataConnection, IEnlistmentNotification
    {
        /// <summary>
        /// Whether the connection is enlisted in the current transaction.
        /// </summary>
        private bool isEnlisted;

        /// <summary>
        /// Only allow one open
        /// </summary>
        private Dictionary<string, SqlImageStream> openStreams = new System.Collections.Generic.Dictionary<string, SqlImageStream>();

        /// <summary>
        /// Trace writer
        /// </summary>
        private DataProviderTrace tracer = DataProviderTrace.Default;

        /// <summary>
        /// The SQL DB Connection
        /// </summary>
        private SqlConnection connection;

        /// <summary>
        /// Reference to the Provider
        /// </summary>
        private SqlImageDataProvider provider;

        /// <summary>
        /// Initializes a new instance of the SqlImageDataConnection class.
        /// </summary>
        /// <param name="provider"></param>
        internal SqlImageDataConnection(SqlImageDataProvider provider)
        {
            this.provider = provider;
            if (this.connection == null)
            {
                // The connection string is looked up by the provider's ConnectionStringName in web
                // configuration and opened at once; a name that is not configured makes the
                // indexer return null and this line throw NullReferenceException.
                this.connection = new SqlConnection(System.Web.Configuration.WebConfigurationManager.ConnectionStrings[this.provider.ConnectionStringName].ConnectionString);
                this.connection.Open();
            }
        }

        public override ImageDocumentDataConnection OpenDocument(string documentIdentifier, string contextData)
        {
            return new SqlImageDocumentDataConnection(this, documentIdentifier, contextData);
        }

        #region IEnlistmentNotification Members

        public void Commit(Enlistment enlistment)
        {
            // Every stream opened during the transaction has its flag cleared before openStreams
            // is emptied, so later calls create fresh streams.
            foreach (KeyValuePair<string, SqlImageStream> stream in this.openStreams)
            {
                KeyValuePair<string, SqlImageStream> p = stream;
                p.Value.Commit();
            }
            this.ResetEnlistment();
            enlistment.Done();
        }

        public void InDoubt(Enlistment enlistment)
        {
            // An in-doubt outcome is handled the same way as a rollback.
            foreach (var stream in this.openStreams)
            {
                stream.Value.Rollback();
            }
            this.ResetEnlistment();
            enlistment.Done();
        }

        public void Prepare(PreparingEnlistment preparingEnlistment)
        {
            // No work is staged here, so this participant always votes prepared.
            preparingEnlistment.Prepared();
        }

        public void Rollback(Enlistment enlistment)
        {
            foreach (var stream in this.openStreams)
            {
                stream.Value.Rollback();
            }
            this.ResetEnlistment();
            enlistment.Done();
        }

        #endregion

        protected override void Closed()
        {
            if (this.connection != null)
            {
                // Streams created after this get a null connection, so their reads return null and
                // their writes do nothing.
                this.connection.Close();
                this.connection = null;
            }
        }

        #region non-interface methods

        internal Stream ReadDocument(string documentId)
        {
            // Enlisting first decides the path: outside a transaction the cache is consulted,
            // inside one it is not.
            this.EnlistInTransaction();
            SqlImageStream stream;
            if (!this.isEnlisted)
            {
                CachedImage documentToCache = null;
                if (HttpContext.Current != null && this.provider.UseCache)
                {
                    // The cast throws InvalidCastException if another type is stored under the
                    // same key; a hit returns a new MemoryStream, so each caller gets its own
                    // position.
                    documentToCache =
                        (CachedImage)HttpContext.Current.Cache.Get(documentId);
                }

                if (documentToCache != null)
                {
                    return new MemoryStream(documentToCache.ImageBytes);
                }
                else
                {
                    // A miss uses a throwaway non-transactional stream, and ReadImage may fill the
                    // cache for the next call.
                    stream = new SqlImageStream(documentId, false,  this.provider, this.connection);
                    return stream.ReadImage(); 
                }
            }
            // Within a transaction one stream per document id is kept and reused, e.g. two reads
            // of "doc1" share one SqlImageStream until commit or rollback.
            if (!this.openStreams.TryGetValue(documentId, out stream))
            {
                stream = new SqlImageStream(documentId, true, this.provider, this.connection);
                this.openStreams.Add(documentId, stream);
            }
            return stream.ReadImage();
        }

        internal void CreateDocument(string documentIdentifier, Stream documentStream)
        {
            this.EnlistInTransaction();
            SqlImageStream stream;
            // A null or empty identifier is only traced at level 2; nothing is written and no
            // exception is raised.
            if (string.IsNullOrEmpty(documentIdentifier))
            {
                string message = string.Format(CultureInfo.InvariantCulture, "No document identifier supplied to create the document", new object[0]);
                this.tracer.Write(2, message, new object[0]);
            }
            else
            {
                if (!this.isEnlisted)
                {
                    stream = new SqlImageStream(documentIdentifier, false,  this.provider, this.connection);
                    stream.WriteImage(documentStream);
                }
                else
                {
                    if (!this.openStreams.TryGetValue(documentIdentifier, out stream))
                    {
                        stream = new SqlImageStream(documentIdentifier, true,  this.provider, this.connection);
                        this.openStreams.Add(documentIdentifier, stream);
                    }
                    stream.WriteImage(documentStream);
                }
            }
        }

        private void ResetEnlistment()
        {
            // Clearing openStreams and the flag lets the next operation enlist in a new ambient
            // transaction.
            this.openStreams.Clear();
            this.isEnlisted = false;
        }

        private void EnlistInTransaction()
        {
            // Enlists at most once until reset, and only when an ambient transaction exists and is
            // still Active; an aborted or committed one leaves the connection unenlisted.
            if ((!this.isEnlisted && (Transaction.Current != null)) && (Transaction.Current.TransactionInformation.Status == TransactionStatus.Active))
            {
                Transaction.Current.EnlistVolatile(this, EnlistmentOptions.None);
                this.isEnlisted = true;
            }
        } 
        #endregion 
    }
}
