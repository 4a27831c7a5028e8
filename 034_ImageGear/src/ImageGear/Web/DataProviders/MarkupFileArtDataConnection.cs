/*
 * Stores markup layer files for documents under the provider's art storage folder and keeps a
 * per-document index that pairs each layer record id with its name. List finds a document's layers
 * in this order: a process-wide memory cache, then the index file, then a directory scan. It
 * passes the result through the provider's list hook, then fills the cache and index file if they
 * are empty. Write stores a layer and then calls UpdateMarkupIndex, which reuses List and rewrites
 * the index when a layer is new or renamed. Every file access first tries to join the ambient
 * transaction; while joined, each file keeps one tracked FileConnection until Commit or Rollback.
 */
using A;
using ImageGear.Web.MarkupLayers;
using ImageGear.Web.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Transactions;

namespace ImageGear.Web.DataProviders
{
    /// <summary>
    /// Joins transactions on its own through EnlistInTransaction, as a volatile participant, so
    /// callers only need an ambient TransactionScope for file work here to be tracked.
    /// </summary>
    public class MarkupFileArtDataConnection : MarkupArtDataConnection, IEnlistmentNotification
    {

        public MarkupFileArtDataConnection(MarkupImageDataProvider provider, NameValueCollection connectionContextData = null)
            : base(provider, connectionContextData)
        {

        }

        /// <summary>
        /// Null unless the provider is a MarkupFileImageDataProvider; the members below use it
        /// directly, so this connection needs a provider of that type.
        /// </summary>
        private MarkupFileImageDataProvider _typedProvider { get { return Provider as MarkupFileImageDataProvider; } }

        /// <summary>
        /// File connections opened while enlisted, keyed by the file name relative to the art root
        /// (a layer file or the index file). Reusing the entry means all work on one file during a
        /// transaction goes through one FileConnection, and Commit or Rollback reaches it once.
        /// Emptied by ReleasePendingFileConnections.
        /// </summary>
        private Dictionary<string, FileConnection> _fileConnections = new Dictionary<string, FileConnection>();

        /// <summary>
        /// Set by the first EnlistInTransaction in an active transaction and cleared when the
        /// outcome arrives; it selects a tracked connection (second constructor argument true) over
        /// a one-off one (false).
        /// </summary>
        private bool _isEnlistedInTransaction = false;

        /// <summary>
        /// Static, so every instance in the process shares one cache. Entries are keyed by the
        /// unsanitized document identifier and hold the layer list object itself.
        /// </summary>
        private static ObjectCache _MarkupIndexCache = null;

        static MarkupFileArtDataConnection()
        {
            // Built once per process, before any instance is used.
            MarkupIndexCache = new MemoryCache("MarkupFileArtDataConnection", null);
        }

        private static ObjectCache MarkupIndexCache { get { return _MarkupIndexCache; } set { _MarkupIndexCache = value; } }

        public override MarkupArtDocumentDataConnection OpenDocument(string documentIdentifier, string markupLayerRecordId, NameValueCollection contextData)
        {
            return new MarkupFileArtDocumentDataConnection(this, documentIdentifier, markupLayerRecordId);
        }

        private static string FormatMarkupLayerInfo(string recordId, string name)
        {
            return String.Format("Record Id: {0}, Name: {1}", recordId, name);
        }

        private static string FormatMarkupLayerInfo(MarkupLayerInfo info)
        {
            return FormatMarkupLayerInfo(info.layerRecordId, info.name);
        }

        /// <summary>
        /// Joins entries with ", " for trace output. Two layers give "Record Id: 1, Name: A, Record
        /// Id: 2, Name: B", an empty list gives "" and null gives "&lt;null&gt;".
        /// </summary>
        private static string FormatMarkupLayerInfos(List<MarkupLayerInfo> infos)
        {
            if (infos != null)
                return infos.Select(info => FormatMarkupLayerInfo(info)).Aggregate("", (current, formatted) => (!String.IsNullOrEmpty(current) ? current + ", " : "") + formatted);
            else
                return "<null>";
        }

        public override List<MarkupLayerInfo> List(string documentIdentifier, NameValueCollection contextData = null)
        {
            /// Search process concept:
            /// 
            /// 1) Attempt lookup in the markup files index file.
            ///    a) If found, return the results.
            ///    b) If not found, drop through to the next option ...
            /// 2) Attempt to list artwork using the directory listing.
            ///    a) If found, return the results.
            ///    b) If not found, return an empty list of artwork.
            List<MarkupLayerInfo> infos = null;

            // The sanitized identifier is used only to build file names; the cache lookups below
            // use the raw identifier.
            string janitizedDocumentIdentifier =
                _typedProvider.ReplaceInvalidFileNameCharacters(documentIdentifier);

            string markupIndexFileName =
                _typedProvider.FormatMarkupIndexFileName(janitizedDocumentIdentifier);

            // The full path serves File.Exists and the log messages; FileConnection instead
            // receives the relative name and the root separately.
            string markupIndexFullFileName =
                Path.GetFullPath(Path.Combine(_typedProvider.ArtStorageRootPath, markupIndexFileName));

            TraceLogger.Instance.Verbose("documentIdentifier = {0}, MarkupIndexFileNameFormat = {1}, janitizedDocumentIdentifier = {2}, markupIndexFileName = {3}, markupIndexFullFileName = {4}"
              , documentIdentifier
              , _typedProvider.MarkupIndexFileNameFormat
              , janitizedDocumentIdentifier
              , markupIndexFileName
              , markupIndexFullFileName
            );

            if (_typedProvider.UseMarkupIndexFile)
            {
                // Joins the transaction before any index file access, so the index read and any
                // index write below are tracked when a transaction is active.
                EnlistInTransaction();

                if (_typedProvider.UseMarkupIndexFileCache)
                {
                    // A miss, or an entry that is not a List<MarkupLayerInfo>, leaves infos null,
                    // and the index file is tried next.
                    infos = MarkupIndexCache[documentIdentifier] as List<MarkupLayerInfo>;
                    TraceLogger.Instance.Verbose("Reading from markup index file cache: documentIdentifier = {0}, markup infos = {1}"
                      , documentIdentifier
                      , FormatMarkupLayerInfos(infos)
                    );
                }
                // Read Markup Index File
                if (infos == null)
                {
                    if (File.Exists(markupIndexFullFileName))
                    {
                        try
                        {
                            FileConnection artFileConnection = null;

                            // Inside a transaction the index file's connection is looked up or
                            // added by file name, so a later index write in the same transaction
                            // reuses it.
                            if (_isEnlistedInTransaction)
                            {
                                if (!_fileConnections.TryGetValue(markupIndexFileName, out artFileConnection))
                                {
                                    artFileConnection = new FileConnection(markupIndexFileName, true, _typedProvider.ArtStorageRootPath);

                                    _fileConnections.Add(markupIndexFileName, artFileConnection);
                                }
                            }
                            else
                            {
                                artFileConnection = new FileConnection(markupIndexFileName, false, _typedProvider.ArtStorageRootPath);
                            }
                            using (Stream stream = artFileConnection.Read())
                            {
                                infos = MarkupLayerUtility.MakeListFromMarkupStream(stream);
                            }
                            TraceLogger.Instance.Verbose("Read markup index file: markupIndexFileName = {0}, markup infos = {1}"
                              , markupIndexFileName
                              , FormatMarkupLayerInfos(infos)
                            );
                        }
                        catch (Exception ex)
                        {
                            // A read or parse failure is only logged and leaves infos null, so the
                            // directory listing is tried next.
                            DataProviderTrace.Default.Write(-1
                              , LogEntryMessages.MarkupFileArtDataConnection_List_List_Exception
                              , _typedProvider.ProviderName
                              , documentIdentifier
                              , markupIndexFullFileName
                              , ex.Message
                            );
                        }
                    }
                }
            }
            // Reached when the index is off or was neither cached nor readable.
            if (infos == null)
            {
                // The list is created before the scan, so a failed or empty scan still yields an
                // empty list rather than null.
                if (_typedProvider.UseDirectoryListing)
                {
                    // Get list of records from directory listing:
                    infos = new List<MarkupLayerInfo>();
                    try
                    {
                        DirectoryInfo directoryInfo =
                          new DirectoryInfo(_typedProvider.ArtStorageRootPath)
                        ;

                        // The art file name format with "*" in place of the record id gives a
                        // search pattern that matches every layer file of this document.
                        FileInfo[] artFileInfos =
                          directoryInfo.GetFiles(
                            _typedProvider.FormatArtFileName(
                              janitizedDocumentIdentifier
                            , "*"
                            )
                          )
                        ;

                        foreach (FileInfo artFileInfo in artFileInfos)
                        {
                            try
                            {
                                string documentName = null;
                                string documentLayerRecordId = null;

                                // Files whose names the provider cannot parse are skipped. The
                                // record id comes from the file name and the display name from the
                                // file's contents.
                                if (_typedProvider.ParseArtFileName(
                                      artFileInfo.Name
                                    , out documentName
                                    , out documentLayerRecordId
                                  )
                                )
                                {
                                    string name = null;
                                    FileConnection artFileConnection = null;

                                    if (_isEnlistedInTransaction)
                                    {
                                        if (!_fileConnections.TryGetValue(artFileInfo.Name, out artFileConnection))
                                        {
                                            artFileConnection = new FileConnection(artFileInfo.Name, true, _typedProvider.ArtStorageRootPath);

                                            _fileConnections.Add(artFileInfo.Name, artFileConnection);
                                        }
                                    }
                                    else
                                    {
                                        artFileConnection = new FileConnection(artFileInfo.Name, false, _typedProvider.ArtStorageRootPath);
                                    }

                                    using (Stream stream = artFileConnection.Read())
                                    {
                                        name = MarkupLayerUtility.GetPageNameFromARTStream(stream);
                                    }

                                    infos.Add(
                                      new MarkupLayerInfo
                                      {
                                          layerRecordId = documentLayerRecordId
                                        ,
                                          name = name
                                      }
                                    );
                                    TraceLogger.Instance.Verbose("Read markup file: fileName = {0}, name = {1}"
                                      , artFileInfo.Name
                                      , FormatMarkupLayerInfo(documentLayerRecordId, name)
                                    );
                                }
                            }
                            catch (Exception ex)
                            {
                                // One unreadable layer file is logged and skipped; the remaining
                                // files are still listed.
                                DataProviderTrace.Default.Write(-1
                                  , LogEntryMessages.MarkupFileArtDataConnection_List_List_Exception
                                  , Provider.ProviderName
                                  , documentIdentifier
                                  , artFileInfo.FullName
                                  , ex.Message
                                );
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Directory-level failures end the scan; layers added before the failure
                        // stay in the list.
                        DataProviderTrace.Default.Write(-1
                          , LogEntryMessages.MarkupFileArtDataConnection_List_List_Exception
                          , Provider.ProviderName
                          , documentIdentifier
                          , _typedProvider.ArtStorageRootPath
                          , ex.Message
                        );
                    }
                }
            }
            // Only when neither the index nor the directory listing produced a list.
            if (infos == null)
            {
                infos = new List<MarkupLayerInfo>();
            }

            // The provider hook gets the list by reference and may edit or replace it. What it
            // leaves is what gets cached, written to the index and returned.
            Provider.InvokeArtOnList(
              ref infos
            , documentIdentifier
            , ConnectionContextData
            );

            if (_typedProvider.UseMarkupIndexFile)
            {
                if (_typedProvider.UseMarkupIndexFileCache)
                {
                    {
                        // Fills only an empty cache slot, so an existing entry is not replaced
                        // here; UpdateMarkupIndex is the path that overwrites it.
                        if (MarkupIndexCache[documentIdentifier] == null)
                        {
                            MarkupIndexCache[documentIdentifier] = infos;
                            TraceLogger.Instance.Verbose("Writing into markup index file cache: documentIdentifier = {0}, markup infos = {1}"
                              , documentIdentifier
                              , FormatMarkupLayerInfos(infos)
                            );
                        }
                    }
                }
                // The index file is created only when it is absent, and an existing one is
                // rewritten only by UpdateMarkupIndex. The first List of a document without an
                // index therefore writes the index built from the directory scan.
                if (!File.Exists(markupIndexFullFileName))
                {
                    try
                    {
                        FileConnection artFileConnection = null;

                        if (_isEnlistedInTransaction)
                        {
                            if (!_fileConnections.TryGetValue(markupIndexFileName, out artFileConnection))
                            {
                                artFileConnection = new FileConnection(markupIndexFileName, true, _typedProvider.ArtStorageRootPath);

                                _fileConnections.Add(markupIndexFileName, artFileConnection);
                            }
                        }
                        else
                        {
                            artFileConnection = new FileConnection(markupIndexFileName, false, _typedProvider.ArtStorageRootPath);
                        }
                        artFileConnection.Write(MarkupLayerUtility.MakeMarkupStreamFromList(infos));
                        TraceLogger.Instance.Verbose("Wrote markup index file: markupIndexFileName = {0}, markup infos = {1}"
                          , markupIndexFileName
                          , FormatMarkupLayerInfos(infos)
                        );
                    }
                    catch (Exception ex)
                    {
                        DataProviderTrace.Default.Write(-1
                          , LogEntryMessages.MarkupFileArtDataConnection_List_List_Exception
                          , _typedProvider.ProviderName
                          , documentIdentifier
                          , markupIndexFullFileName
                          , ex.Message
                        );
                    }
                }
            }

            return infos;
        }

        #region IEnlistmentNotification Members

        /// <summary>
        /// Called after Prepare when the transaction commits. Commits each tracked file, forgets
        /// them, then reports completion.
        /// </summary>
        public void Commit(Enlistment enlistment)
        {
            foreach (FileConnection artFileConnection in _fileConnections.Values)
            {
                artFileConnection.Commit();
            }

            // Clearing the flag before Done lets the next transaction enlist this connection
            // again; EnlistInTransaction does nothing while the flag is set.
            ReleasePendingFileConnections();

            enlistment.Done();
        }

        /// <summary>
        /// With the outcome unknown, pending file work is rolled back, just as in Rollback.
        /// </summary>
        public void InDoubt(Enlistment enlistment)
        {
            foreach (FileConnection artFileConnection in _fileConnections.Values)
            {
                artFileConnection.Rollback();
            }

            ReleasePendingFileConnections();

            enlistment.Done();
        }

        /// <summary>
        /// Votes prepared with no checks; the file work itself is finished in Commit or Rollback.
        /// </summary>
        public void Prepare(PreparingEnlistment preparingEnlistment)
        {
            preparingEnlistment.Prepared();
        }

        public void Rollback(Enlistment enlistment)
        {
            foreach (FileConnection artFileConnection in _fileConnections.Values)
            {
                artFileConnection.Rollback();
            }

            ReleasePendingFileConnections();

            enlistment.Done();
        }

        #endregion


        #region Internal Members
        /// <summary>
        /// Maps identifier and record id to one layer file name. Outside a transaction each call
        /// opens a new, untracked connection.
        /// </summary>
        internal Stream Read(string documentIdentifier, string layerRecordId)
        {
            string janitizedDocumentIdentifier =
              _typedProvider.ReplaceInvalidFileNameCharacters(documentIdentifier)
            ;

            string artFileName =
              _typedProvider.FormatArtFileName(
                janitizedDocumentIdentifier
              , layerRecordId
              )
            ;

            EnlistInTransaction();

            if (_isEnlistedInTransaction)
            {
                FileConnection artFileConnection;

                if (!_fileConnections.TryGetValue(artFileName, out artFileConnection))
                {
                    artFileConnection = new FileConnection(artFileName, true, _typedProvider.ArtStorageRootPath);

                    _fileConnections.Add(artFileName, artFileConnection);
                }

                return artFileConnection.Read();
            }
            else
            {
                FileConnection artFileConnection = new FileConnection(artFileName, false, _typedProvider.ArtStorageRootPath);

                return artFileConnection.Read();
            }
        }

        /// <summary>
        /// Writes the layer file, then updates the index from the same input stream, whether or not
        /// a transaction is active.
        /// </summary>
        internal void Write(string documentIdentifier, string layerRecordId, Stream input)
        {
            string janitizedDocumentIdentifier =
              _typedProvider.ReplaceInvalidFileNameCharacters(documentIdentifier)
            ;

            string artFileName =
              _typedProvider.FormatArtFileName(
                janitizedDocumentIdentifier
              , layerRecordId
              )
            ;

            EnlistInTransaction();

            if (_isEnlistedInTransaction)
            {
                FileConnection artFileConnection;

                if (!_fileConnections.TryGetValue(artFileName, out artFileConnection))
                {
                    artFileConnection = new FileConnection(artFileName, true, _typedProvider.ArtStorageRootPath);

                    _fileConnections.Add(artFileName, artFileConnection);
                }

                artFileConnection.Write(input);

                // Passes the raw identifier, because UpdateMarkupIndex sanitizes it for the file
                // name and uses the raw form as the cache key.
                UpdateMarkupIndex(
                  documentIdentifier
                , layerRecordId
                , input
                );
            }
            else
            {
                FileConnection artFileConnection = new FileConnection(artFileName, false, _typedProvider.ArtStorageRootPath);

                artFileConnection.Write(input);

                UpdateMarkupIndex(
                  documentIdentifier
                , layerRecordId
                , input
                );
            }
        }

        /// <summary>
        /// Does nothing when the index is off. Otherwise it reads the layer's page name from the
        /// stream and gets the current list through List, which may itself create the index file
        /// and fill the cache. It then adds or renames the entry for layerRecordId. Only a change
        /// stores the list in the cache and rewrites the index. Example: with index {1:"A"},
        /// writing layer 1 named "B" renames it, writing layer 2 appends it, and writing layer 1
        /// named "A" changes nothing.
        /// </summary>
        internal void UpdateMarkupIndex(
          string documentIdentifier
        , string layerRecordId
        , Stream markupFileData
        )
        {
            if (_typedProvider.UseMarkupIndexFile)
            {
                string janitizedDocumentIdentifier =
                  _typedProvider.ReplaceInvalidFileNameCharacters(documentIdentifier)
                ;

                string markupIndexFileName =
                  _typedProvider.FormatMarkupIndexFileName(
                    janitizedDocumentIdentifier
                  )
                ;

                string markupIndexFullFileName =
                  Path.GetFullPath(Path.Combine(_typedProvider.ArtStorageRootPath, markupIndexFileName))
                ;

                string name = MarkupLayerUtility.GetPageNameFromARTStream(markupFileData);

                // When List returned the cached list, the rename below edits that cached object
                // directly.
                List<MarkupLayerInfo> infos = List(documentIdentifier);

                bool found = false;
                bool updated = false;

                foreach (MarkupLayerInfo info in infos)
                {
                    // Stops at the first match, so at most one entry per record id is changed.
                    if (info.layerRecordId.Equals(layerRecordId))
                    {
                        found = true;

                        if (!info.name.Equals(name))
                        {
                            updated = true;

                            info.name = name;
                        }

                        break;
                    }
                }
                if (!found)
                {
                    infos.Add(
                      new MarkupLayerInfo
                      {
                          layerRecordId = layerRecordId
                        ,
                          name = name
                      }
                    );
                }
                if (!found || updated)
                {
                    if (_typedProvider.UseMarkupIndexFileCache)
                    {
                        {
                            // Overwrites the cache unconditionally, unlike List, so the cache
                            // holds the added or renamed entry.
                            MarkupIndexCache[documentIdentifier] = infos;
                        }
                    }
                    try
                    {
                        // Joins the transaction here as well, which covers callers that reach this
                        // method without going through Read or Write.
                        EnlistInTransaction();

                        if (_isEnlistedInTransaction)
                        {
                            FileConnection artFileConnection;

                            if (!_fileConnections.TryGetValue(markupIndexFileName, out artFileConnection))
                            {
                                artFileConnection = new FileConnection(markupIndexFileName, true, _typedProvider.ArtStorageRootPath);

                                _fileConnections.Add(markupIndexFileName, artFileConnection);
                            }

                            artFileConnection.Write(MarkupLayerUtility.MakeMarkupStreamFromList(infos));
                        }
                        else
                        {
                            FileConnection artFileConnection = new FileConnection(markupIndexFileName, false, _typedProvider.ArtStorageRootPath);

                            artFileConnection.Write(MarkupLayerUtility.MakeMarkupStreamFromList(infos));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed index rewrite is only logged; the layer file already written by
                        // Write stays written.
                        DataProviderTrace.Default.Write(-1
                          , LogEntryMessages.MarkupFileArtDataConnection_Write_UpdateMarkupIndex_Exception
                          , _typedProvider.ProviderName
                          , markupIndexFullFileName
                          , documentIdentifier
                          , ex.Message
                        );
                    }
                }
            }
        }
        #endregion

        #region Provider methods
        protected override void Closed()
        {
        }

        /// <summary>
        /// Drops the tracked connections and the enlistment flag; called by Commit, Rollback and
        /// InDoubt after each connection has been finished.
        /// </summary>
        private void ReleasePendingFileConnections()
        {
            _fileConnections.Clear();

            _isEnlistedInTransaction = false;
        }


        /// <summary>
        /// Joins at most once per transaction, and only when an ambient transaction exists and is
        /// Active; otherwise the flag stays false and callers use untracked connections. The
        /// enlistment is volatile, so it is not recovered after a process crash.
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
