/*
 * Moves one document's data between SQL Server and callers, either as annotation text or as image
 * bytes. Each operation builds a command from provider settings (command type, text, key parameter
 * name, type and size), binds the document id as the key and runs it on the shared open
 * SqlConnection. Images live either in a database column or as files under the provider's local
 * storage path, with the column then holding the relative path, and reads may fill the ASP.NET
 * cache keyed by document id. The transaction flag is passed into file storage and cleared by
 * Commit or Rollback.
 */
namespace ImageGear.Web.DataProviders.Internals
{
    using System;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.IO;
    using System.Web;
    using System.Web.Caching;
    using global::ImageGear.Web.DataProviders;

    /// <summary>
    /// SQLStream used to stream documents in and out of the Sql Server DB.
    /// </summary>
    internal class SqlImageStream
    {
        /// <summary>
        /// Whether the stream takes part in a transaction.
        /// </summary>
        private bool isTransactioning;

        /// <summary>
        /// Id of current selected document
        /// </summary>
        private string documentId;

        /// <summary>
        /// The SQL DB Connection
        /// </summary>
        private SqlConnection connection;

        /// <summary>
        /// The class reference for cache and data provider
        /// </summary>
        private SqlImageDataProvider dataProvider;

        /// <summary>
        /// Initializes a new instance of the SQLStream class for the documentId.
        /// </summary>
        /// <param name="documentId">The documentId</param>
        /// <param name="isTransactioning">Whether the stream takes part in a transaction.</param>
        /// <param name="dataProvider">The data provider holding the settings.</param>
        /// <param name="conn">The open SQL connection.</param>
        internal SqlImageStream(string documentId, bool isTransactioning, SqlImageDataProvider dataProvider, SqlConnection conn)
        {
            // The connection is supplied and owned by the caller; this class never opens or closes
            // it, and a null connection turns each read into a null result and each write into a
            // no-op.
            this.isTransactioning = isTransactioning;
            this.documentId = documentId;
            this.connection = conn;
            this.dataProvider = dataProvider;
        }

        /// <summary>
        /// Reads the text of the current document immediately.
        /// </summary>
        internal Stream ReadText()
        {
            if (this.connection == null)
                return null;

            MemoryStream documentStream = null;
            if (this.connection != null)
            {
                try
                {
                    SqlCommand command = this.connection.CreateCommand();
                    // Command type comes from the provider's annotation read setting compared with
                    // the StoredProcedure enum value; any other value runs the command as plain
                    // SQL text.
                    if (this.dataProvider.AnnotationReadCommandType == (int)SqlDataProviderCommandType.StoredProcedure)
                    {
                        command.CommandType = System.Data.CommandType.StoredProcedure;
                    }
                    else
                    {
                        command.CommandType = System.Data.CommandType.Text;
                    }
                    command.CommandText = this.dataProvider.AnnotationReadCommandText;

                    int length = this.documentId.Length;
                    try
                    {
                        // With AnnotationKeyHasSize the key parameter is declared with
                        // KeyParameterSize, e.g. an NVarChar of 50; otherwise its size is left for
                        // SqlClient to infer from the value.
                        if (this.dataProvider.AnnotationKeyHasSize)
                        {
                         SqlParameter keyParam =  command.Parameters.Add(this.dataProvider.KeyParameterName, this.dataProvider.KeyParameterType, this.dataProvider.KeyParameterSize);
                            // The document id string is converted to the key's SQL type first, so
                            // a UniqueIdentifier key needs a GUID-formatted id and an Int key
                            // needs a numeric one.
                            command.Parameters[this.dataProvider.KeyParameterName].SqlValue = new SqlImageParameter(this.dataProvider.KeyParameterType, this.documentId).ToSqlValue();
                        }
                        else
                        {
                            command.Parameters.Add(this.dataProvider.KeyParameterName, this.dataProvider.KeyParameterType);
                            command.Parameters[this.dataProvider.KeyParameterName].SqlValue = new SqlImageParameter( this.dataProvider.KeyParameterType, this.documentId).ToSqlValue();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Conversion failures are wrapped here and then wrapped again by the outer
                        // catch as InvalidOperationException, so both messages end up in the final
                        // text.
                        throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Invariant parameter converted error:  " + this.dataProvider.KeyParameterName + " , exception: " + ex.Message));
                    }
                    // The reader is closed on each return path below; without that the shared
                    // connection could not run its next command.
                    SqlDataReader r = command.ExecuteReader();
                    string base64 = string.Empty;
                    documentStream = new MemoryStream();
                    // Only the first row is used; with no rows an empty stream is returned instead
                    // of null.
                    if (r.HasRows)
                    {
                        bool rOK = r.Read();
                        // The NULL test looks up the column named AnnotationColumnName, while the
                        // text is read from column 0, so the two agree when the query returns that
                        // column first.
                        base64 = r.IsDBNull(r.GetOrdinal(this.dataProvider.AnnotationColumnName)) ? null : r[0].ToString();
                        if (base64 != null)
                        {
                            // The text is encoded as UTF-8 bytes, e.g. a 10-character ASCII string
                            // yields 10 bytes, and the stream is rewound so the caller reads from
                            // the start.
                            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(base64);
                            documentStream.Write(buffer, 0, (int)buffer.Length);
                            documentStream.Seek(0, SeekOrigin.Begin);
                            r.Close();
                            return documentStream;

                        }
                        else
                        {
                            // A NULL annotation yields an empty stream at position 0, the same
                            // result as when no row is found.
                            documentStream.Write(new byte[0], 0, 0);
                            documentStream.Flush();
                            documentStream.Seek(0, SeekOrigin.Begin);
                            r.Close();
                            return documentStream;
                        }
                    }
                    else
                    {
                        documentStream.Write(new byte[0], 0, 0);
                        documentStream.Flush();
                        long seekPos = documentStream.Seek(0, SeekOrigin.Begin);
                        r.Close();
                        return documentStream;
                    }
                }
                catch (Exception except)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Invariant stream read operation error:  " + this.dataProvider.KeyParameterName + " , exception: " + except.Message));
                }
            }
            else
            {
                return documentStream;
            }
        }


        /// <summary>
        /// Writes the text of the stream to the document record.
        /// </summary>
        /// <param name="stream">The stream to write to the document</param>
        internal void WriteText(Stream stream)
        {
            if (this.connection == null)
                return;

            try
            {
                SqlCommand command = this.connection.CreateCommand();
                // Writing uses the annotation write command type and text, set separately from the
                // read settings.
                if (this.dataProvider.AnnotationWriteCommandType == (int)SqlDataProviderCommandType.StoredProcedure)
                {
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                }
                else
                {
                    command.CommandType = System.Data.CommandType.Text;
                }
                command.CommandText = this.dataProvider.AnnotationWriteCommandText;

                int length = this.documentId.Length;
                SqlParameter keyParam;
                SqlParameter descrParam;
                // ReadString rewinds the incoming stream and reads it to the end; an empty result
                // is stored as an empty string, not as DB NULL.
                string keyDescr = this.ReadString(stream);
                if (string.IsNullOrEmpty(keyDescr))
                {
                    keyDescr = "";
                }
                try
                {
                    // The sized branch converts the id to KeyParameterType, while the unsized
                    // branch passes the raw id string, so SqlClient infers NVarChar for the key
                    // whatever KeyParameterType says.
                    if (this.dataProvider.AnnotationKeyHasSize)
                    {
                        keyParam = new SqlParameter(this.dataProvider.KeyParameterName, this.dataProvider.KeyParameterType, this.dataProvider.KeyParameterSize);
                        command.Parameters.Add(keyParam);
                        command.Parameters[this.dataProvider.KeyParameterName].SqlValue = new SqlImageParameter(this.dataProvider.KeyParameterType, this.documentId).ToSqlValue();
                    }
                    else
                    {
                        keyParam = new SqlParameter(this.dataProvider.KeyParameterName, this.documentId);
                        command.Parameters.Add(keyParam);
                    }
                    // The annotation text parameter is created from a string, so its type is
                    // inferred as NVarChar with a size taken from the value.
                    descrParam = new SqlParameter(this.dataProvider.AnnotationParameterName, keyDescr);
                    command.Parameters.Add(descrParam);
                }
                catch (Exception ex)
                {
                    throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Invariant parameter create error:  " + this.dataProvider.KeyParameterName + "Exception: " + ex.Message));
                }
                // The returned row count is not inspected; only an exception from the command is
                // reported, wrapped as InvalidDataException.
                int result = command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Invariant stream write operation error:  " + this.dataProvider.KeyParameterName + " , exception: " + ex.Message));
            }
        }

        /// <summary>
        /// Returns a stream over the image for the document id: a MemoryStream over the column
        /// bytes in database mode, or the opened file stream in file mode, filling the HTTP cache
        /// when enabled. Failures and missing rows are traced rather than thrown, and the method
        /// then returns null, or in database mode whatever stream had already been made.
        /// </summary>
        internal Stream ReadImage()
        {
            if (this.connection == null)
                return null;

            MemoryStream documentStream = null;
            SqlDataReader r = null;
            if (this.connection != null)
            {
                try
                {
                    SqlCommand command = this.connection.CreateCommand();
                    // Image reads and writes share ImageCommandType; only the command text differs
                    // between them.
                    if (this.dataProvider.ImageCommandType == (int)SqlDataProviderCommandType.StoredProcedure)
                    {
                        command.CommandType = System.Data.CommandType.StoredProcedure;
                    }
                    else
                    {
                        command.CommandType = System.Data.CommandType.Text;
                    }
                    command.CommandText = this.dataProvider.ImageReadCommandText;

                    int length = this.documentId.Length;
                    try
                    {
                        // ImageKeyHasSize decides whether the key parameter carries
                        // KeyParameterSize, as in the annotation read.
                        if (this.dataProvider.ImageKeyHasSize)
                        {
                            command.Parameters.Add(this.dataProvider.KeyParameterName, this.dataProvider.KeyParameterType, this.dataProvider.KeyParameterSize);
                            command.Parameters[this.dataProvider.KeyParameterName].SqlValue = new SqlImageParameter(this.dataProvider.KeyParameterType, this.documentId).ToSqlValue();
                        }
                        else
                        {
                            command.Parameters.Add(this.dataProvider.KeyParameterName, this.dataProvider.KeyParameterType);
                            command.Parameters[this.dataProvider.KeyParameterName].SqlValue = new SqlImageParameter(this.dataProvider.KeyParameterType, this.documentId).ToSqlValue();
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Invariant parameter converted error:  " + this.dataProvider.KeyParameterName + " , exception: " + ex.Message));
                    }
                    // The dependency is made before the command runs, and only once the provider has
                    // started SqlDependency, which a command with a dependency needs to execute.
                    SqlCacheDependency signal = null;
                    // All five conditions must hold; otherwise signal stays null and any
                    // database-mode cache entry under UseSqlCacheDependency is inserted with a
                    // null dependency.
                    if (HttpContext.Current != null && this.dataProvider.StoreImageInDatabase && this.dataProvider.UseCache && this.dataProvider.UseSqlCacheDependency
                        && this.dataProvider.SqlImageDataProvider_IsSqlDependencyStarted)
                    {
                        signal = new SqlCacheDependency(command);
                    }
                    r = command.ExecuteReader();
                    string descField = string.Empty;

                    if (r.HasRows)
                    {
                        var documentToCache = new CachedImage();
                        r.Read();

                        // StoreImageInDatabase chooses between reading bytes from the image column
                        // and treating that column as a relative file path.
                        if (this.dataProvider.StoreImageInDatabase)
                        {
                            // GetValue with "as byte[]" yields null when the column is DBNull or
                            // not binary; the MemoryStream constructor then throws
                            // ArgumentNullException, which the outer catch traces.
                            documentToCache.ImageBytes =
                                r.GetValue(r.GetOrdinal(this.dataProvider.ImageColumnName)) as byte[];

                            documentStream = new MemoryStream(documentToCache.ImageBytes);

                            if (HttpContext.Current != null && this.dataProvider.UseCache)
                            {
                                if (this.dataProvider.UseSqlCacheDependency)
                                {
                                         // Only images no larger than MaxCacheSize bytes are
                                         // cached here, e.g. with a limit of 1048576 a
                                         // 2,000,000-byte image is returned but not cached.
                                         if ((HttpContext.Current != null) && documentToCache.ImageBytes.Length <=
                                        this.dataProvider.MaxCacheSize)
                                    {
                                        // The entry has no absolute expiry and a sliding expiry of
                                        // CacheMinutes, so it stays while it is read at least that
                                        // often, and it is dropped when the SQL dependency reports
                                        // a change to the queried rows.
                                        HttpContext.Current.Cache.Insert(
                                            this.documentId,
                                            documentToCache,
                                            signal,
                                            DateTime.MaxValue,
                                            TimeSpan.FromMinutes(this.dataProvider.CacheMinutes));
                                    }    
                                                               
                                }
                                else
                                {
                                    // Without a SQL dependency the entry relies only on the
                                    // sliding expiry, and this branch caches without checking
                                    // MaxCacheSize.
                                    HttpContext.Current.Cache.Insert(
                                        this.documentId,
                                        documentToCache,
                                        null,
                                        DateTime.MaxValue,
                                        TimeSpan.FromMinutes(this.dataProvider.CacheMinutes));
                                }
                            }
                        }
                        else
                        {
                            Stream blobStream = null;
                            var filepath = string.Empty;

                            // In file mode the image column holds a path relative to
                            // LocalStoragePath, which is read through LocalStorage.
                            descField = r.IsDBNull(r.GetOrdinal(this.dataProvider.ImageColumnName))
                                            ? null
                                            : r[r.GetOrdinal(this.dataProvider.ImageColumnName)].ToString();
                            filepath = string.Format(
                                CultureInfo.InvariantCulture, @"{0}", descField);
                            if (!string.IsNullOrEmpty(filepath))
                            {
                                // The transaction flag and storage root go to the file helper; the
                                // stream it opens is returned to the caller open and is not closed
                                // here.
                                var currentDocStream =
                                    new FileDataDetails(
                                        filepath, this.isTransactioning, this.dataProvider.LocalStoragePath, null);
                                blobStream = currentDocStream.OpenStream();
                                if (HttpContext.Current != null && this.dataProvider.UseCache && blobStream.Length <= this.dataProvider.MaxCacheSize)
                                {
                                    documentToCache.ImageBytes = new byte[blobStream.Length];
                                    blobStream.Read(
                                        documentToCache.ImageBytes,
                                        0,
                                        Convert.ToInt32(blobStream.Length));
                                    // Copying into the cache leaves the file stream at its end, so
                                    // it is rewound before being handed to the caller.
                                    blobStream.Seek(0, SeekOrigin.Begin);
                                    HttpContext.Current.Cache.Insert(
                                        this.documentId,
                                        documentToCache,
                                        null,
                                        DateTime.MaxValue,
                                        TimeSpan.FromMinutes(this.dataProvider.CacheMinutes));
                                }
                            }
                            else
                            {
                                int level = 0;
                                string message = string.Format(
                                    CultureInfo.InvariantCulture, "The specified file does not exist.");
                                DataProviderTrace.Default.Write(level, message, new object[0]);
                            }

                            // File mode returns from inside the try, so the finally still closes
                            // the reader before the caller gets the stream.
                            return blobStream;
                        }
                    }
                    else
                    {
                        int level = 2;
                        string message = string.Format(CultureInfo.InvariantCulture,
                                                       "The document id was not found in the database: " + this.documentId);
                        DataProviderTrace.Default.Write(level, message, new object[0]);
                    }
                }
                catch (Exception e)
                {
                    // Any failure here, including a missing file or a cache error, is traced at
                    // level 2 and not rethrown.
                    string m = e.Message;
                    int level = 2;
                    string message = string.Format(CultureInfo.InvariantCulture,
                                                   "Sql Image DataProvider Read operation failed!  ERROR:" + m);
                    DataProviderTrace.Default.Write(level, message, new object[0]);
                }
                finally
                {
                    if (r != null)
                    {
                        // Closing on every path, including the early return in file mode, frees
                        // the shared connection for the next command.
                        r.Close();
                    }
                }
            }
            return documentStream;
        }

        /// <summary>
        /// Writes the image of the stream to the document record or to local storage.
        /// </summary>
        /// <param name="stream">The stream to write to the document</param>
        internal void WriteImage(Stream stream)
        {
            if (this.connection == null)
                return;

            try
            {
                SqlCommand command = this.connection.CreateCommand();
                // Writes use the same ImageCommandType as reads, paired with
                // ImageWriteCommandText.
                if (this.dataProvider.ImageCommandType == (int)SqlDataProviderCommandType.StoredProcedure)
                {
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                }
                else
                {
                    command.CommandType = System.Data.CommandType.Text;
                }
                command.CommandText = this.dataProvider.ImageWriteCommandText;

                int length = this.documentId.Length;
                try
                {
                    SqlParameter keyParam;
                    SqlParameter dataParam;
                    // As in WriteText, only the sized branch converts the id to KeyParameterType;
                    // otherwise the key goes in as a plain string.
                    if (this.dataProvider.ImageKeyHasSize)
                    {
                        keyParam = new SqlParameter(this.dataProvider.KeyParameterName, this.dataProvider.KeyParameterType, this.dataProvider.KeyParameterSize);
                        command.Parameters.Add(keyParam);
                        command.Parameters[this.dataProvider.KeyParameterName].SqlValue = new SqlImageParameter(this.dataProvider.KeyParameterType, this.documentId).ToSqlValue();
                    }
                    else
                    {
                        keyParam = new SqlParameter(this.dataProvider.KeyParameterName, this.documentId);
                        command.Parameters.Add(keyParam);
                    }

                    // In file mode the bytes go to local storage and the command stores the
                    // document id itself as the image column value, which ReadImage later opens as
                    // the relative path.
                    if (!this.dataProvider.StoreImageInDatabase)
                    {
                        // IsStorageRelativeName rejects rooted paths and dot-only segments
                        // containing "..", so an id like "scans/../x.tif" raises ArgumentException
                        // before any file is written.
                        if (!IsStorageRelativeName(this.documentId))
                        {
                            throw new ArgumentException("The document identifier is not a relative storage file name.");
                        }

                        var mpath = new FileDataDetails(this.documentId, this.isTransactioning, this.dataProvider.LocalStoragePath, null);
                        // The file is saved before ExecuteNonQuery runs, so the record is only
                        // written once the file contents are in storage.
                        mpath.SaveFileContents(stream);
                        dataParam = new SqlParameter(this.dataProvider.ImageParameterName, this.documentId);
                        command.Parameters.Add(dataParam);
                    }
                    else
                    {
                        // In database mode the whole stream is read into one byte array and passed
                        // as the image parameter, whose SQL type SqlClient infers from byte[] as
                        // VarBinary.
                        byte[] streamData = this.ReadBytes(stream);
                        dataParam = new SqlParameter(this.dataProvider.ImageParameterName, streamData);
                        command.Parameters.Add(dataParam);
                    }
                }
                catch (Exception ex)
                {
                    // The ArgumentException from the name check is wrapped here as well, then
                    // wrapped again by the outer catch.
                    throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Invariant parameter create error:  " + this.dataProvider.KeyParameterName + "Exception: " + ex.Message));
                }
                int result = command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Invariant stream write operation error:  " + this.dataProvider.KeyParameterName + " , exception: " + ex.Message));
            }
        }

        /// <summary>
        /// Commit only clears the transaction flag; no data is written or removed here.
        /// </summary>
        internal void Commit()
        {
            this.isTransactioning = false;
        }

        /// <summary>
        /// Rollback does the same as Commit, clearing the flag so later operations on this instance
        /// run as non-transactional.
        /// </summary>
        internal void Rollback()
        {
            this.isTransactioning = false;
        }

        /// <summary>
        /// Rewinds the stream and reads it all as text; StreamReader honours a byte order mark and
        /// otherwise decodes UTF-8. The stream must be seekable, and disposing the reader also
        /// closes the caller's stream.
        /// </summary>
        private string ReadString(Stream stream)
        {
            string stringDoc = string.Empty;
            long seekPos = stream.Seek(0, SeekOrigin.Begin);
            var reader = new StreamReader(stream);
            using (reader)
            {
               stringDoc = reader.ReadToEnd();
            }

            return stringDoc;
        }

        /// <summary>
        /// Returns false for null or rooted names such as "C:\a" or "/a", and for any segment
        /// between either separator kind that contains ".." and has nothing but dots and spaces,
        /// e.g. ".." or " ...". A segment like "a..b" passes, since trimming leaves letters.
        /// </summary>
        private static bool IsStorageRelativeName(string name)
        {
            if (name == null || Path.IsPathRooted(name))
            {
                return false;
            }

            foreach (string part in name.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))
            {
                if (part.Contains("..") && part.Trim(' ', '.').Length == 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Rewinds and reads Length bytes into one array, so the stream must be seekable and under
        /// 2 GB for the int cast; disposing the BinaryReader closes the caller's stream.
        /// </summary>
        private byte[] ReadBytes(Stream stream)
        {
            byte[] memory = null;
                long seekPos = stream.Seek(0, SeekOrigin.Begin);
                using (var reader = new BinaryReader(stream))
                {
                    memory = reader.ReadBytes((int)stream.Length);
                }
            return memory;
        }
    }
}
