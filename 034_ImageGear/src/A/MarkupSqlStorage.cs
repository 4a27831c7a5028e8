/*
 * Reads and writes one document's markup layers and its image, taking command texts, parameter
 * names, lengths, SqlDbTypes and storage switches from a MarkupSqlImageDataProvider and running
 * them on the SqlConnection it was given. ReadMarkup, WriteMarkup and ListMarkupLayers query the
 * art commands keyed by DocumentIdentifier and MarkupLayerRecordID. ReadImage and WriteImage use
 * UseImageTable and SqlImageDataFieldBlob to choose between a blob column, a column holding a file
 * name, or a file under StorageRootPath opened through MGE. When caching is enabled and an
 * HttpContext exists, ReadImage also puts the image bytes in the ASP.NET cache under
 * DocumentIdentifier. EnlistedInTransaction is handed to every MGE, and EndTransaction or
 * AbortTransaction clears it.
 */
using ImageGear.Web.MarkupLayers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.Caching;
using System.Web.Configuration;
using System.Data.SqlClient;
using System.Data;
using ImageGear.Web.DataProviders;

namespace A
{
  internal class MarkupSqlStorage
  {
    private static object SyncRoot = new object();
    private MarkupSqlImageDataProvider m_provider;
    private SqlConnection m_sqlConnection;
    private string m_documentIdentifier;
    private string m_markupLayerRecordId;
    private bool m_enlistedInTransaction;

    /// <summary>
    /// No argument is checked here. Each method handles a null connection itself, but a null
    /// provider fails as soon as a method reads one of its settings.
    /// </summary>
    internal MarkupSqlStorage(string documentIdentifier, string markupLayerRecordId, bool enlistedInTransaction, MarkupSqlImageDataProvider provider, SqlConnection sqlConnection)
    {
      Provider = provider;
      SqlConnection = sqlConnection;
      DocumentIdentifier = documentIdentifier;
      MarkupLayerRecordID = markupLayerRecordId;
      EnlistedInTransaction = enlistedInTransaction;
    }

    private MarkupSqlImageDataProvider Provider
    {
      get { return m_provider; }
      set { m_provider = value; }
    }

    private SqlConnection SqlConnection
    {
      get { return m_sqlConnection; }
      set { m_sqlConnection = value; }
    }

    private string DocumentIdentifier
    {
      get { return m_documentIdentifier; }
      set { m_documentIdentifier = value; }
    }

    private string MarkupLayerRecordID
    {
      get { return m_markupLayerRecordId; }
      set { m_markupLayerRecordId = value; }
    }

    private bool EnlistedInTransaction
    {
      get { return m_enlistedInTransaction; }
      set { m_enlistedInTransaction = value; }
    }

    /// <summary>
    /// Builds a new collection with only the requested keys, copying each value from source. A key
    /// absent from source is still added, with a null value, and a key listed twice ends up as a
    /// single entry.
    /// </summary>
    private static System.Collections.Specialized.NameValueCollection FilterCollection(System.Collections.Specialized.NameValueCollection source, params string[] keys)
    {
      System.Collections.Specialized.NameValueCollection result = new System.Collections.Specialized.NameValueCollection();

      foreach (string key in keys)
        result[key] = source[key];

      return result;

    }

    /// <summary>
    /// Returns null when there is no connection. It returns an empty MemoryStream when no row
    /// matches, when the data field is DBNull, or when its type is neither byte[] nor string.
    /// Otherwise it returns the stream RFE.C builds from the markup text.
    /// </summary>
    internal Stream ReadMarkup()
    {
      MemoryStream result = null;

      if (SqlConnection == null)
      {
        KFE.D.F(-1, GHE.B(46687), DocumentIdentifier);
      }
      else
      {
        try
        {
          // The reader is filtered by both the document id and the layer record id, and only the
          // first returned row is read.
          using (SqlDataReader reader = new XFE(SqlConnection, Provider.SqlArtReadCommand, Provider.SqlArtReadCommandType).C(Provider.SqlArtKeyDocumentIdParameter, DocumentIdentifier, Provider.SqlArtKeyDocumentIdParamLength, Provider.SqlArtKeyDocumentIdSqlDbType).C(Provider.SqlArtKeyArtIdParameter, MarkupLayerRecordID, Provider.SqlArtKeyArtIdParamLength, Provider.SqlArtKeyArtIdSqlDbType).Command.ExecuteReader())
          {
            string markup = null;

            if (reader.HasRows)
            {
              reader.Read();
              int ordinal = reader.GetOrdinal(Provider.SqlArtDataField);
              Type fieldType = reader.GetFieldType(ordinal);

              // A binary column is decoded as UTF-8 text, so both column kinds reach RFE.C as a
              // string.
              if (fieldType.Equals(typeof(byte[])))
              {
                markup = reader.IsDBNull(ordinal) ? null : System.Text.Encoding.UTF8.GetString((reader[ordinal] as byte[]));
              }
              else if (fieldType.Equals(typeof(string)))
              {
                markup = reader.IsDBNull(ordinal) ? null : reader[ordinal] as string;
              }

              if (markup != null)
                result = RFE.C(markup);
              else
                result = new MemoryStream();
            }
            else
              result = new MemoryStream();

          }
        }
        catch (Exception ex)
        {
          // Any failure, including a missing data field, is reported and then rethrown as an
          // InvalidOperationException that carries only the command text and the original message.
          KFE.D.F(-1, string.Format(CultureInfo.InvariantCulture, GHE.B(46877), Provider.SqlArtReadCommand, ex.Message));
          throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, GHE.B(46877), Provider.SqlArtReadCommand, ex.Message));
        }
      }

      return result;

    }

    /// <summary>
    /// The QGE mode selects the command: Insert uses the provider's insert command, and any other
    /// value uses its update command. With no connection, nothing is written and no exception is
    /// raised.
    /// </summary>
    internal void WriteMarkup(Stream markupStream, QGE mode)
    {
      string markup;

      if (SqlConnection == null)
      {
        KFE.D.F(-1, GHE.B(47225), DocumentIdentifier, MarkupLayerRecordID);
        return;
      }

      try
      {
        // The stream is turned into text before the command is built. An empty or null result is
        // replaced by the fixed text from GHE.B(22001).
        markup = RFE.B(markupStream);

        if (string.IsNullOrEmpty(markup))
          markup = GHE.B(22001);

        XFE command;

        if (mode == QGE.Insert)
        {
          command = new XFE(SqlConnection, Provider.SqlArtInsertCommand, Provider.SqlArtInsertCommandType);
        }
        else
        {
          command = new XFE(SqlConnection, Provider.SqlArtUpdateCommand, Provider.SqlArtUpdateCommandType);
        }

        command.C(Provider.SqlArtKeyDocumentIdParameter, DocumentIdentifier, Provider.SqlArtKeyDocumentIdParamLength, Provider.SqlArtKeyDocumentIdSqlDbType).C(Provider.SqlArtKeyArtIdParameter, MarkupLayerRecordID, Provider.SqlArtKeyArtIdParamLength, Provider.SqlArtKeyArtIdSqlDbType);

        // The name parameter is added only when the command text mentions its parameter name, so
        // commands without that placeholder do not receive an extra parameter. Its value comes
        // from YFE.G on the same stream RFE.B has already read.
        if (command.CommandText.IndexOf(Provider.SqlArtMarkupNameParameter) != -1)
        {
          command.C(Provider.SqlArtMarkupNameParameter, YFE.G(markupStream), Provider.SqlArtMarkupNameParamLength, Provider.SqlArtMarkupNameSqlDbType);
        }

        command.D(Provider.SqlArtParameter, markup).Command.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        // Failures are reported and rethrown as InvalidDataException, with the mode name included
        // in the message.
        string message = string.Format(CultureInfo.InvariantCulture, GHE.B(47505), mode.ToString(), Provider.SqlArtUpdateCommand, ex.Message);

        KFE.D.F(-1, message);
        throw new InvalidDataException(message);
      }
    }

    /// <summary>
    /// Returns one MarkupLayerInfo per returned row of the document, in reader order. The list is
    /// empty when there is no connection or no row.
    /// </summary>
    internal List<MarkupLayerInfo> ListMarkupLayers()
    {
      List<MarkupLayerInfo> layers = new List<MarkupLayerInfo>();

      if (SqlConnection == null)
      {
        KFE.D.F(-1, GHE.B(47837), DocumentIdentifier);
      }
      else
      {
        try
        {
          using (SqlDataReader reader = new XFE(SqlConnection, Provider.SqlArtListCommand, Provider.SqlArtListCommandType).C(Provider.SqlArtKeyDocumentIdParameter, DocumentIdentifier, Provider.SqlArtKeyDocumentIdParamLength, Provider.SqlArtKeyDocumentIdSqlDbType).Command.ExecuteReader())
          {
            if (reader.HasRows)
            {
              while (reader.Read())
              {
                int ordinal;
                // DBNull.ToString() yields an empty string, not null, so a null database id still
                // produces an entry with an empty id. layerRecordId is null only when the ordinal
                // check fails.
                string layerRecordId = ((ordinal = reader.GetOrdinal(Provider.SqlArtKeyArtIdField)) < 0) || (ordinal >= reader.FieldCount) ? null : reader[ordinal].ToString();
                string layerName = ((ordinal = reader.GetOrdinal(Provider.SqlArtMarkupNameField)) < 0) || (ordinal >= reader.FieldCount) ? null : reader[ordinal].ToString();
                // An empty or DBNull name falls back to the record id. For example, a row with id
                // "7" and no name is listed with the name "7".
                if (string.IsNullOrEmpty(layerName))
                  layerName = layerRecordId;

                if (layerRecordId != null)
                {
                  layers.Add(new MarkupLayerInfo() { layerRecordId = layerRecordId, name = layerName });
                }
              }
            }

          }

        }
        catch (Exception ex)
        {
          KFE.D.F(-1, string.Format(CultureInfo.InvariantCulture, GHE.B(48057), Provider.SqlArtListCommand, ex.Message));
          throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, GHE.B(48057), Provider.SqlArtListCommand, ex.Message));
        }
      }
      return layers;
    }

    /// <summary>
    /// Returns null when nothing is found, when the table path fails, or when a blob read throws.
    /// Otherwise it returns a MemoryStream over the image bytes.
    /// </summary>
    internal Stream ReadImage()
    {

      MemoryStream image = null;
      string fileName = null;

      if (Provider.UseImageTable)
      {
        // Attempting to access image from the table
        if (SqlConnection == null)
        {
          KFE.D.F(-1, GHE.B(46687), DocumentIdentifier);
          return null;
        }
        try
        {
          // The command selects by DocumentIdentifier alone. The SqlCacheDependency is created
          // from it before it executes, and only when the blob, caching and dependency switches
          // are all set and a request context exists.
          SqlCommand command = new XFE(SqlConnection, Provider.SqlCommand, Provider.SqlCommandType).C(Provider.SqlParameter, DocumentIdentifier, Provider.ParamKeyLength, Provider.ParamKeySqlDbType).Command;
          // The dependency must be made before the command runs so that its notification is registered.
          SqlCacheDependency dependency = (Provider.SqlImageDataFieldBlob && Provider.CachingEnable && Provider.SqlCacheDependencyNeeded && HttpContext.Current != null) ? new SqlCacheDependency(command) : null;

          using (SqlDataReader reader = command.ExecuteReader())
          {
            if (reader.HasRows)
            {
              reader.Read();

              // Data found. We must assume it is the found image. Load it:
              if (Provider.SqlImageDataFieldBlob)
              {
                // Blob is in the table
                byte[] data = reader.GetValue(reader.GetOrdinal(Provider.SqlImageDataField)) as byte[];
                // If the blob column is DBNull, data is null and the MemoryStream constructor
                // throws. That exception is caught below, so ReadImage returns null in blob mode.
                image = new MemoryStream(data);

                // caching
                if (
                     HttpContext.Current != null
                    && Provider.CachingEnable)
                {
                  // With a dependency, the bytes are cached only when they are no larger than
                  // MaxImageSizeToCache. Without one, they are cached whatever their size. Both
                  // cases use a sliding expiry of CachingTimeLimit minutes.
                  if (
                      Provider.SqlCacheDependencyNeeded
                      && (HttpContext.Current != null))
                  {
                    if (data.Length <= Provider.MaxImageSizeToCache)
                    {
                      // Put the image into cache with the dependency

                      HttpContext.Current.Cache.Insert(
                          DocumentIdentifier,
                          data,
                          dependency,
                          System.Web.Caching.Cache.NoAbsoluteExpiration,
                          TimeSpan.FromMinutes(Provider.CachingTimeLimit));
                    }
                  }
                  else
                  {
                    // or cache it into memory
                    HttpContext.Current.Cache.Insert(
                        DocumentIdentifier,
                        data,
                        (System.Web.Caching.CacheDependency)null,
                        System.Web.Caching.Cache.NoAbsoluteExpiration,
                        TimeSpan.FromMinutes(Provider.CachingTimeLimit));
                  }
                }
              }
              else
              {
                // Blob is located in the file.
                int dataOrdinal = reader.GetOrdinal(Provider.SqlImageDataField);
                // The column value, or null when it is DBNull, is formatted into the GHE.B(48423)
                // pattern to give the file name that the file section below opens.
                fileName = string.Format(CultureInfo.InvariantCulture, GHE.B(48423), reader.IsDBNull(dataOrdinal) ? null : reader[dataOrdinal].ToString());
                if (string.IsNullOrEmpty(fileName))
                {
                  KFE.D.F(0, GHE.B(35880));
                }
              }
            }
            else
            {
              // If no row matches, this is reported at level 2 and image stays null.
              KFE.D.F(2, GHE.B(35184) + DocumentIdentifier);
            }

          }
        }
        catch (Exception ex)
        {
          // Exceptions here are reported but not rethrown, so execution continues to the file
          // section, which runs only when the table stores file names and fileName was set.
          KFE.D.F(2, GHE.B(48430), ex.Message);
        }
      }
      else
      {
        // Name of the physical file
        fileName = DocumentIdentifier;
      }

      // Documents are not stored in database. Files are stored in the folder.
      if (Provider.UseImageTable == false || Provider.SqlImageDataFieldBlob == false)
      {
        // This section is reached when there is no image table, where the file name is
        // DocumentIdentifier itself, or when the table holds file names.
        if (!string.IsNullOrEmpty(fileName))
        {
          MGE file = new MGE(fileName, EnlistedInTransaction, Provider.StorageRootPath);

          using (Stream fileStream = file.H())
          {
            if (fileStream != null)
            {
              // The file contents are copied into a new MemoryStream, so the returned stream does
              // not depend on fileStream, which is disposed right after.
              image = RFE.E<MemoryStream>(fileStream, new MemoryStream());
            }
          }

          // Check if we have received the image
          if (image != null)
          {
            // Save image to cache
            if (Provider.CachingEnable && HttpContext.Current != null)
            {
              if (image.Length <= Provider.MaxImageSizeToCache)
              {
                byte[] buffer = new byte[image.Length];
                image.Read(buffer, 0, (int)image.Length);
                // The rewind after filling the cache buffer makes the caller read the returned
                // stream from its start.
                image.Seek(0, System.IO.SeekOrigin.Begin);

                // Files are cached without a dependency, using the same size limit and sliding
                // expiry as table blobs.
                HttpContext.Current.Cache.Insert(
                  DocumentIdentifier,
                  buffer,
                  (System.Web.Caching.CacheDependency)null,
                  System.Web.Caching.Cache.NoAbsoluteExpiration,
                  TimeSpan.FromMinutes(Provider.CachingTimeLimit));
              }
            }
          }
          else
          {
            // If no image was obtained from the file, this is reported and null is returned.
            KFE.D.F(-1, GHE.B(48718), DocumentIdentifier, fileName);
          }
        }
      }

      return image;
    }

    /// <summary>
    /// Writes go to the table, to a file, or to both. In name mode the row stores
    /// DocumentIdentifier and the bytes go to a file of that name.
    /// </summary>
    internal void WriteImage(Stream imageStream)
    {
      if (Provider.UseImageTable)
      {
        // attempting to save image to the table
        if (SqlConnection == null)
        {
          KFE.D.F(-1, GHE.B(49008), DocumentIdentifier);
        }
        else
        {
          try
          {
            XFE command = new XFE(SqlConnection, Provider.SqlInsertCommand, Provider.SqlInsertCommandType).C(Provider.SqlParameter, DocumentIdentifier, Provider.ParamKeyLength, Provider.ParamKeySqlDbType);

            if (Provider.SqlImageDataFieldBlob == true)
            {
              // In blob mode the whole stream's bytes, as produced by RFE.A, are the parameter
              // value, and no file is written afterwards.
              command.D(Provider.SqlImageDataParameter, RFE.A(imageStream));
            }
            else
            {
              command.D(Provider.SqlImageDataParameter, DocumentIdentifier);
            }

            command.Command.ExecuteNonQuery();
          }
          catch (Exception ex)
          {
            // A failed insert is rethrown, so the file write below is never reached for that call.
            KFE.D.F(-1, GHE.B(49218), Provider.SqlInsertCommand, DocumentIdentifier, ex.Message);
            throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, GHE.B(49218), Provider.SqlInsertCommand, DocumentIdentifier, ex.Message));
          }
        }
      }

      // When no images are stored in database, save them to a folder
      if (Provider.UseImageTable == false || Provider.SqlImageDataFieldBlob == false)
      {
        // In name mode this still runs even if the connection was null and no row was inserted.
        MGE file = new MGE(DocumentIdentifier, EnlistedInTransaction, Provider.StorageRootPath);
        // The file is written with the EnlistedInTransaction value current at this moment.
        file.J(imageStream);
      }
    }

    /// <summary>
    /// Clears only the flag, so later ReadImage and WriteImage calls build MGE with false. The
    /// SqlConnection is left as it is.
    /// </summary>
    internal void EndTransaction() { EnlistedInTransaction = false; }

    /// <summary>
    /// Has exactly the same effect as EndTransaction: only the enlistment flag is cleared.
    /// </summary>
    internal void AbortTransaction() { EnlistedInTransaction = false; }
  };
}
