/*
 * Reads and writes image files under the provider's StorageRootPath for
 * MarkupFileImageDocumentDataConnection, after checking that each name resolves inside that
 * folder. Outside a transaction, reads can be served from and stored in the ASP.NET HttpContext
 * cache, keyed by full path, and writes remove that key. Inside an active ambient transaction,
 * reads bypass the cache, and each file gets one tracked ImageFileConnection that Commit or
 * Rollback finishes.
 */
using A;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Transactions;
using System.Web;

namespace ImageGear.Web.DataProviders
{
    public class MarkupFileImageDataConnection : MarkupImageDataConnection, IEnlistmentNotification
    {

        public MarkupFileImageDataConnection(MarkupImageDataProvider provider, NameValueCollection connectionContextData = null)
            : base(provider, connectionContextData)
        {

        }

        private MarkupFileImageDataProvider _typedProvider { get { return Provider as MarkupFileImageDataProvider; } }

        public override MarkupImageDocumentDataConnection OpenDocument(string documentIdentifier, NameValueCollection documentContextData)
        {
            return new MarkupFileImageDocumentDataConnection(this, documentIdentifier, documentContextData);
        }

        /// <summary>
        /// Connections opened while enlisted, keyed by the relative file name, so that each file
        /// has one connection per transaction.
        /// </summary>
        private Dictionary<string, ImageFileConnection> _fileConnections = new Dictionary<string, ImageFileConnection>();

        /// <summary>
        /// Selects tracked connections over one-off ones; set by EnlistInTransaction and cleared by
        /// ReleasePendingFileConnections.
        /// </summary>
        private bool _isEnlistedInTransaction = false;

        #region IEnlistmentNotification Members

        /// <summary>
        /// Commits every tracked file, forgets them, then reports completion to the transaction.
        /// </summary>
        public void Commit(Enlistment enlistment)
        {
            foreach (ImageFileConnection fileConnection in _fileConnections.Values)
            {
                fileConnection.Commit();
            }

            ReleasePendingFileConnections();

            enlistment.Done();
        }

        /// <summary>
        /// With the outcome unknown, tracked files are rolled back.
        /// </summary>
        public void InDoubt(Enlistment enlistment)
        {
            foreach (ImageFileConnection fileConnection in _fileConnections.Values)
            {
                fileConnection.Rollback();
            }

            ReleasePendingFileConnections();

            enlistment.Done();
        }

        public void Prepare(PreparingEnlistment preparingEnlistment)
        {
            preparingEnlistment.Prepared();
        }

        public void Rollback(Enlistment enlistment)
        {
            foreach (ImageFileConnection fileConnection in _fileConnections.Values)
            {
                fileConnection.Rollback();
            }

            ReleasePendingFileConnections();

            enlistment.Done();
        }

        #endregion


        #region Internal Members
        /// <summary>
        /// Returns null for a null or empty name after a trace entry. A name that resolves outside
        /// the storage root throws before any file access.
        /// </summary>
        internal Stream Read(string fileName)
        {
            ImageFileConnection fileConnection;
            byte[] cachedBytes = null;
            string cachedKey = null;

            if (String.IsNullOrEmpty(fileName))
            {
                DataProviderTrace.Default.Write(2, "IronForge.Server.Services.DataProviders.FileImageDataConnection.Read(): Filename is null or empty", new object[0]);
                return null;
            }

            EnsureWithinStorageRoot(fileName);

            EnlistInTransaction();

            // The cache is used only outside a transaction.
            if (!_isEnlistedInTransaction)
            {
                Stream readStream = null;

                if (_typedProvider.CachingEnable)
                {
                    // The key is the full resolved path, so different relative spellings of one
                    // file share one cache entry.
                    cachedKey = Path.GetFullPath(Path.Combine(_typedProvider.StorageRootPath, fileName));

                    // Needs a current HTTP request, because the cache is reached through
                    // HttpContext.Current.
                    cachedBytes = HttpContext.Current.Cache.Get(cachedKey) as byte[];

                    if (cachedBytes != null)
                    {
                        readStream = new MemoryStream(cachedBytes);
                        return readStream;
                    }
                }

                fileConnection = new ImageFileConnection(fileName, false, _typedProvider.StorageRootPath);

                readStream = fileConnection.Read();

                if (_typedProvider.CachingEnable)
                {
                    // Only files no larger than MaxImageSizeToCache bytes are cached. With a limit
                    // of 1048576, a 2 MB file is read from disk every time.
                    if (readStream.Length <= _typedProvider.MaxImageSizeToCache)
                    {
                        cachedBytes = new byte[readStream.Length];

                        var x = readStream.Read(cachedBytes, 0, Convert.ToInt32(readStream.Length));

                        // Rewinds after copying into the buffer so the caller reads the stream
                        // from its start.
                        var y = readStream.Seek(0, SeekOrigin.Begin);

                        // DateTime.MaxValue equals Cache.NoAbsoluteExpiration, so only the sliding
                        // window of CachingTimeLimit minutes applies and each access renews it.
                        HttpContext.Current.Cache.Insert(cachedKey, cachedBytes, null, DateTime.MaxValue
                            , TimeSpan.FromMinutes(_typedProvider.CachingTimeLimit));
                    }
                }

                return readStream;
            }
            else
            {
                if (!_fileConnections.TryGetValue(fileName, out fileConnection))
                {
                    fileConnection = new ImageFileConnection(fileName, true, _typedProvider.StorageRootPath);

                    _fileConnections.Add(fileName, fileConnection);
                }
                return fileConnection.Read();
            }                        
        }

        /// <summary>
        /// Same name checks as Read. Both branches remove the cache entry afterwards, so a later
        /// non-transactional Read goes back to the file.
        /// </summary>
        internal void Write(string fileName, Stream input)
        {
            ImageFileConnection fileConnection;
            string cachedKey = null;

            if (String.IsNullOrEmpty(fileName))
            {
                DataProviderTrace.Default.Write(2, "IronForge.Server.Services.DataProviders.FileImageDataConnection.Read(): Filename is null or empty", new object[0]);
                return;
            }

            EnsureWithinStorageRoot(fileName);

            EnlistInTransaction();

            if (!_isEnlistedInTransaction)
            {
                fileConnection = new ImageFileConnection(fileName, false, _typedProvider.StorageRootPath);

                fileConnection.Write(input);

                // clean image from cache if it was already used.
                if (_typedProvider.CachingEnable)
                {
                    cachedKey = Path.GetFullPath(Path.Combine(_typedProvider.StorageRootPath, fileName));

                    if (HttpContext.Current.Cache[cachedKey] != null)
                    {
                        var x = HttpContext.Current.Cache.Remove(cachedKey);
                    }
                }
            }
            else
            {
                if (!_fileConnections.TryGetValue(fileName, out fileConnection))
                {
                    fileConnection = new ImageFileConnection(fileName, true, _typedProvider.StorageRootPath);

                    _fileConnections.Add(fileName, fileConnection);
                }
                fileConnection.Write(input);

                // clean image from cache if it was already used.
                if (_typedProvider.CachingEnable)
                {
                    cachedKey = Path.GetFullPath(Path.Combine(_typedProvider.StorageRootPath, fileName));

                    if (HttpContext.Current.Cache[cachedKey] != null)
                    {
                        HttpContext.Current.Cache.Remove(cachedKey);
                    }
                }
            }                        
        }

        internal void WriteRawData(string fileName, Stream input)
        {
            // Joins the transaction before checking the name, so even an empty name enlists this
            // connection in an active transaction.
            EnlistInTransaction();

            if (String.IsNullOrEmpty(fileName))
            {
                int lvl = 2;
                string buf = string.Format(CultureInfo.InvariantCulture,
                    "IronForge.Server.Services.DataProviders.FileImageDataConnection.Read(): Filename is null or empty", new object[0]);
                DataProviderTrace.Default.Write(lvl, buf, new object[0]);
                return;
            }

            EnsureWithinStorageRoot(fileName);

            ImageFileConnection fileConnection;

            // Writes raw data without touching the cache.
            if (!_isEnlistedInTransaction)
            {
                fileConnection = new ImageFileConnection(fileName, false, _typedProvider.StorageRootPath);
                fileConnection.WriteRawData(input);
            }
            else
            {
                if (!_fileConnections.TryGetValue(fileName, out fileConnection))
                {
                    fileConnection = new ImageFileConnection(fileName, true, _typedProvider.StorageRootPath);
                    _fileConnections.Add(fileName, fileConnection);
                }
                fileConnection.WriteRawData(input);
            }
        }
        #endregion

        #region Provider methods

        protected override void Closed()
        {
        }

        private void ReleasePendingFileConnections()
        {
            _fileConnections.Clear();

            _isEnlistedInTransaction = false;
        }

        /// <summary>
        /// Resolves the name against the root and throws ArgumentException when the result is not
        /// under it. Example: with root C:\store, "a\b.png" gives C:\store\a\b.png and passes,
        /// while "..\x.png" gives C:\x.png and throws.
        /// </summary>
        private void EnsureWithinStorageRoot(string fileName)
        {
            string root = _typedProvider.StorageRootPath;
            // An empty root means the current directory.
            string rootFullPath = Path.GetFullPath(String.IsNullOrEmpty(root) ? "." : root);
            // The trailing separator keeps a sibling folder such as C:\store2 from matching the
            // prefix C:\store.
            if (!rootFullPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                rootFullPath += Path.DirectorySeparatorChar;

            string fullPath = Path.GetFullPath(Path.Combine(rootFullPath, fileName));
            // The comparison ignores case; an absolute fileName replaces the root in Path.Combine
            // and is checked the same way.
            if (!fullPath.StartsWith(rootFullPath, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("File name resolves outside the storage folder.", "fileName");
        }

        /// <summary>
        /// Joins at most once, and only when an ambient transaction exists and is Active.
        /// </summary>
        private void EnlistInTransaction()
        {
            if (!_isEnlistedInTransaction && Transaction.Current != null && Transaction.Current.TransactionInformation.Status == TransactionStatus.Active)
            {
                Enlistment enlistment =
                  Transaction.Current.EnlistVolatile(this, EnlistmentOptions.None)
                ;

                _isEnlistedInTransaction = true;

                return;
            }
        }
        #endregion
    }
}
