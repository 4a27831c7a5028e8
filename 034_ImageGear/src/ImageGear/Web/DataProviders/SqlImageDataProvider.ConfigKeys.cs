namespace ImageGear.Web.DataProviders
{
  /// <summary>
  /// The configuration keys of the SQL data provider: the attribute names of its entry in the web.config
  /// providers section, as the web.config editor (026) writes them; the keys it has no field for are named
  /// after the constant. The command types are those of CommandType.
  /// </summary>
  public partial class SqlImageDataProvider
  {
    private const string DATA_CONNECTION_STRING = "connectionStringName";
    private const string STORED_PROCS_READ_DATA = "sqlCommand";
    private const string STORED_PROCS_TYPE = "sqlCommandType";
    private const string DATA_IDENTIFIER_FIELD = "sqlParameter";
    private const string STORED_PROCS_IMAGE_DATA_PARAM = "sqlImageDataField";
    private const string DATA_IDENTIFIER_FIELD_LENGTH = "parameterKeyLength";
    private const string DATA_IDENTIFIER_TYPE = "parameterKeySqlDatabaseType";
    private const string ENABLE_CACHING = "isCachingEnabled";
    private const string ENABLE_SQLCACHEDEPENDENCY = "isSqlCacheDependencyRequired";
    private const string CACHEABLE_IMAGEITEM_SIZEKB = "maximumImageSize";
    private const string CACHE_EXPIRATION_MINUTES = "cacheTimeLimit";
    private const string ARTDATA_CONNECTION_STRING = "artConnectionStringName";
    private const string ARTDATA_COMMAND_FIELD = "artReadCommand";
    private const string ARTDATA_COMMANDTEXT_OPTION = "artReadCommandType";
    private const string ARTDATA_WRITE_COMMAND_FIELD = "artUpdateCommand";
    private const string ARTDATA_WRITE_COMMANDTEXT_OPTION = "artUpdateCommandType";
    private const string ARTDATA_IMAGEFORMAT_FIELD = "artDataField";
    private const string ARTDATA_IDENTIFIER_FIELD_LENGTH = "artFieldParameterLength";
    private const string ARTDATA_IDENTIFIER_TYPE = "artFieldParameterDatabaseType";
    private const string ARTDATA_IDENTIFIER_FIELD = "artUpdateParameter";

    private const string STORED_PROCS_LAST_MODIFIED_PARAM = "storedProcsLastModifiedParam";
    private const string UPDATE_TIME_FIELD = "updateTimeField";
    private const string READ_OPERATION_TYPE = "readOperationType";
    private const string CACHENAMES_WHENREQUEST = "cacheNamesWhenRequest";
    private const string SAVE_RETRIEVED_NAMES_ClIENTCODE = "saveRetrievedNamesClientCode";
    private const string FILEPATH = "filePath";

    private const string PARAM_TYPE_TEXT = "Text";
    private const string PARAM_TYPE_STORED_PROC = "StoredProcedure";

    /// <summary>A file path starting with this is mapped through the current request.</summary>
    private const string CONST_VROOT = "~";
  }
}
