namespace ImageGear.Web.DataProviders
{
  using System.Data;

  /// <summary>
  /// The provider's settings under the names the SQL image stream (Internals.SqlImageStream) and the SQL image
  /// connection read them by; each is the setting beside it.
  /// </summary>
  public partial class SqlImageDataProvider
  {
    internal string ConnectionStringName { get { return SqlImageDataProvider_ConnectionStringName; } }

    // the document key parameter
    internal string KeyParameterName { get { return SqlImageDataProvider_DatabaseIdentifier; } }
    internal SqlDbType KeyParameterType { get { return SqlImageDataProvider_DatabaseIdentifierType; } }
    internal int KeyParameterSize { get { return SqlImageDataProvider_DatabaseIdentifierLength; } }
    internal bool ImageKeyHasSize { get { return SqlImageDataProvider_IsDBIdentifierLengthSpecified; } }
    internal bool AnnotationKeyHasSize { get { return SqlImageDataProvider_IsArtDBIdentifierLengthSpecified; } }

    // image reads and writes
    internal int ImageCommandType { get { return ImageDataConnection_CommandType; } }
    internal string ImageReadCommandText { get { return ImageDataConnection_StoredProcsReadData; } }
    /// <summary>This provider has no image write command (its settings name a read command only), so an image
    /// write command has no text and fails when run.</summary>
    internal string ImageWriteCommandText { get { return null; } }
    internal string ImageColumnName { get { return ImageDataConnection_StoredProcsImageDataField; } }
    internal string ImageParameterName { get { return ImageDataConnection_StoredProcsImageDataField; } }

    // annotation (art) reads and writes
    internal int AnnotationReadCommandType { get { return SqlArtDataConnection_CommandType; } }
    internal string AnnotationReadCommandText { get { return SqlArtDataConnection_CommandText; } }
    internal int AnnotationWriteCommandType { get { return SqlArtDataConnection_WriteCommandType; } }
    internal string AnnotationWriteCommandText { get { return SqlArtDataConnection_WriteCommandText; } }
    internal string AnnotationColumnName { get { return SqlArtDataConnection_ImageFormatField; } }
    internal string AnnotationParameterName { get { return SqlImageDataProvider_DatabaseArtIdentifier; } }

    // caching and file storage
    internal bool UseCache { get { return SqlImageDataProvider_EnableCaching; } }
    internal bool UseSqlCacheDependency { get { return SqlImageDataProvider_EnableSqlCacheDependency; } }
    internal long MaxCacheSize { get { return SqlImageDataProvider_CacheableImageItemSizeLimitKB; } }
    internal int CacheMinutes { get { return SqlImageDataProvider_CacheExpirationMinutes; } }
    internal string LocalStoragePath { get { return SqlImageDataProvider_FilePath; } }
    /// <summary>Images are kept in the database unless a file path is configured (file mode: the row names
    /// the file under that path).</summary>
    internal bool StoreImageInDatabase { get { return string.IsNullOrEmpty(SqlImageDataProvider_FilePath); } }
  }

  /// <summary>The command types the provider settings give as numbers (text 1, stored procedure 2).</summary>
  internal enum SqlDataProviderCommandType
  {
    Text = 1,
    StoredProcedure = 2,
  }
}
