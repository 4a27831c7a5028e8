namespace ImageGear.Web.PageProcessors
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Text;
    using System.Web;
    using ImageGear.Web.DataProviders;
    using ImageGear.Web.MarkupLayers;
    using ImageGear.Web.Utilities;

    /// <summary>
    /// One image, or one markup layer of a document, of the markup SQL provider, read and written with the
    /// commands its settings give (the values are bound as parameters). Inside a transaction the writes are held
    /// until <see cref="Commit"/>; <see cref="Rollback"/> drops them.
    /// </summary>
    internal class RWDataSqlArtStream
    {
        /// <summary>Kind of a markup layer write: a new layer (insert command) or an update of one.</summary>
        internal enum ArtLifeCycleEnum
        {
            Create,
            Write,
        }

        private readonly string _documentId;
        private readonly string _markupLayerRecordId;
        private readonly bool _inTransaction;
        private readonly MarkupSqlImageDataProvider _provider;
        private readonly SqlConnection _connection;

        private byte[] _pendingImage;
        private byte[] _pendingArt;
        private ArtLifeCycleEnum _pendingArtLifeCycle;

        internal RWDataSqlArtStream(string documentId, string markupLayerRecordId, bool inTransaction,
            MarkupSqlImageDataProvider provider, SqlConnection connection)
        {
            _documentId = documentId;
            _markupLayerRecordId = markupLayerRecordId;
            _inTransaction = inTransaction;
            _provider = provider;
            _connection = connection;
        }

        /// <summary>
        /// The image: the bytes of its data field, or, when that field names a file, the file under the storage
        /// root. Null when the image has no row. A read image small enough is kept in the web cache.
        /// </summary>
        internal Stream GetImageStream()
        {
            if (_pendingImage != null)
                return new MemoryStream(_pendingImage);

            byte[] data = null;
            using (SqlCommand command = CreateCommand(_provider.SqlCommand, _provider.SqlCommandType))
            {
                AddParameter(command, _provider.SqlParameter, _documentId, _provider.ParamKeySqlDbType, _provider.ParamKeyLength);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        return null;
                    object value = ReadField(reader, _provider.SqlImageDataField);
                    if (value == null)
                        return null;
                    if (_provider.SqlImageDataFieldBlob)
                        data = (byte[])value;
                    else
                        data = File.ReadAllBytes(Path.Combine(_provider.StorageRootPath, value.ToString()));
                }
            }

            if (HttpContext.Current != null && _provider.CachingEnable && data.Length <= _provider.MaxImageSizeToCache)
            {
                HttpContext.Current.Cache.Insert(_documentId, data, null, DateTime.MaxValue, TimeSpan.FromMinutes(_provider.CachingTimeLimit));
            }
            return new MemoryStream(data);
        }

        /// <summary>Stores the image with the insert command (held until commit inside a transaction).</summary>
        internal void WriteImageStream(Stream imageStream)
        {
            byte[] data = ReadAll(imageStream);
            if (_inTransaction)
                _pendingImage = data;
            else
                StoreImage(data);
        }

        /// <summary>The markup layers of the document (record id and name of each row of the list command).</summary>
        internal List<MarkupLayerInfo> ListLayers()
        {
            List<MarkupLayerInfo> layers = new List<MarkupLayerInfo>();
            using (SqlCommand command = CreateCommand(_provider.SqlArtListCommand, _provider.SqlArtListCommandType))
            {
                AddParameter(command, _provider.SqlArtKeyDocumentIdParameter, _documentId, _provider.SqlArtKeyDocumentIdSqlDbType, _provider.SqlArtKeyDocumentIdParamLength);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        MarkupLayerInfo info = new MarkupLayerInfo();
                        object id = ReadField(reader, _provider.SqlArtKeyArtIdField);
                        object name = string.IsNullOrEmpty(_provider.SqlArtMarkupNameField) ? null : ReadField(reader, _provider.SqlArtMarkupNameField);
                        info.layerRecordId = id == null ? "" : id.ToString();
                        info.name = name == null ? "" : name.ToString();
                        layers.Add(info);
                    }
                }
            }
            return layers;
        }

        /// <summary>The markup layer's ART XML, or null when it has no row.</summary>
        internal Stream GetStream()
        {
            if (_pendingArt != null)
                return new MemoryStream(_pendingArt);

            using (SqlCommand command = CreateCommand(_provider.SqlArtReadCommand, _provider.SqlArtReadCommandType))
            {
                AddArtKeys(command);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        return null;
                    object value = ReadField(reader, _provider.SqlArtDataField);
                    if (value == null)
                        return null;
                    byte[] bytes = value as byte[];
                    return new MemoryStream(bytes ?? Encoding.UTF8.GetBytes(value.ToString()));
                }
            }
        }

        /// <summary>Stores the markup layer, as a new row or over its row (held until commit inside a transaction).</summary>
        internal void Write(Stream artStream, ArtLifeCycleEnum artLifeCycle)
        {
            byte[] data = ReadAll(artStream);
            if (_inTransaction)
            {
                _pendingArt = data;
                _pendingArtLifeCycle = artLifeCycle;
            }
            else
            {
                StoreArt(data, artLifeCycle);
            }
        }

        internal void Commit()
        {
            if (_pendingImage != null)
                StoreImage(_pendingImage);
            if (_pendingArt != null)
                StoreArt(_pendingArt, _pendingArtLifeCycle);
            _pendingImage = null;
            _pendingArt = null;
        }

        internal void Rollback()
        {
            _pendingImage = null;
            _pendingArt = null;
        }

        private void StoreImage(byte[] data)
        {
            using (SqlCommand command = CreateCommand(_provider.SqlInsertCommand, _provider.SqlInsertCommandType))
            {
                AddParameter(command, _provider.SqlParameter, _documentId, _provider.ParamKeySqlDbType, _provider.ParamKeyLength);
                if (_provider.SqlImageDataFieldBlob)
                {
                    AddParameter(command, _provider.SqlImageDataParameter, data, null, 0);
                }
                else
                {
                    // File mode: the image goes to a file under the storage root, the row keeps its name.
                    File.WriteAllBytes(Path.Combine(_provider.StorageRootPath, _documentId), data);
                    AddParameter(command, _provider.SqlImageDataParameter, _documentId, null, 0);
                }
                command.ExecuteNonQuery();
            }
        }

        private void StoreArt(byte[] data, ArtLifeCycleEnum artLifeCycle)
        {
            SqlCommand command = artLifeCycle == ArtLifeCycleEnum.Create
                ? CreateCommand(_provider.SqlArtInsertCommand, _provider.SqlArtInsertCommandType)
                : CreateCommand(_provider.SqlArtUpdateCommand, _provider.SqlArtUpdateCommandType);
            using (command)
            {
                AddArtKeys(command);
                AddParameter(command, _provider.SqlArtParameter, Encoding.UTF8.GetString(data), null, 0);
                if (!string.IsNullOrEmpty(_provider.SqlArtMarkupNameParameter))
                {
                    string name;
                    using (MemoryStream art = new MemoryStream(data))
                        name = MarkupLayerUtility.GetPageNameFromARTStream(art);
                    AddParameter(command, _provider.SqlArtMarkupNameParameter, (object)name ?? DBNull.Value, _provider.SqlArtMarkupNameSqlDbType, _provider.SqlArtMarkupNameParamLength);
                }
                command.ExecuteNonQuery();
            }
        }

        private void AddArtKeys(SqlCommand command)
        {
            AddParameter(command, _provider.SqlArtKeyDocumentIdParameter, _documentId, _provider.SqlArtKeyDocumentIdSqlDbType, _provider.SqlArtKeyDocumentIdParamLength);
            AddParameter(command, _provider.SqlArtKeyArtIdParameter, (object)_markupLayerRecordId ?? DBNull.Value, _provider.SqlArtKeyArtIdSqlDbType, _provider.SqlArtKeyArtIdParamLength);
        }

        private SqlCommand CreateCommand(string commandText, CommandType commandType)
        {
            SqlCommand command = _connection.CreateCommand();
            command.CommandText = commandText;
            command.CommandType = commandType;
            return command;
        }

        /// <summary>Binds a value to a named parameter (a parameter with no name configured is left out).</summary>
        private static void AddParameter(SqlCommand command, string name, object value, SqlDbType? type, int length)
        {
            if (string.IsNullOrEmpty(name))
                return;
            if (type.HasValue && length > 0)
                command.Parameters.Add(name, type.Value, length).Value = value;
            else if (type.HasValue)
                command.Parameters.Add(name, type.Value).Value = value;
            else
                command.Parameters.AddWithValue(name, value);
        }

        /// <summary>The named field of the row (the first when no name is configured); null for DBNull.</summary>
        private static object ReadField(SqlDataReader reader, string field)
        {
            int ordinal = string.IsNullOrEmpty(field) ? 0 : reader.GetOrdinal(field);
            return reader.IsDBNull(ordinal) ? null : reader.GetValue(ordinal);
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (MemoryStream copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }
    }
}
