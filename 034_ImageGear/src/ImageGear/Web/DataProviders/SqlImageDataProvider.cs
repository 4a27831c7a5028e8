/*
 * Configures a SQL Server image source for the web imaging layer and serves images from it.
 * Initialize reads the provider's configuration entries: it throws ConfigurationErrorsException
 * for required keys that are missing, falls back to defaults for optional ones, and then reads the
 * annotation (art) settings in InitializeDatabaseArtInformation. The internal getters pass the
 * stored settings to the connection objects that OpenImageData and OpenArtData create, so
 * Initialize must run before either is used. The obsolete GetImage checks the ASP.NET cache first,
 * then runs the configured read command with the document identifier as a parameter. Depending on
 * the configuration, it either returns the bytes in the image field or treats that field as a file
 * name under filePath.
 */
namespace ImageGear.Web.DataProviders
{
  using System;
  using System.IO;
  using System.Collections.Specialized;
  using System.Configuration;
  using System.Data;
  using System.Data.SqlClient;
  using System.Globalization;
  using System.Web;
  using System.Web.Caching;
  using System.Web.Configuration;
  using System.ComponentModel;
  using System.Transactions;
  using ImageGear.Web.Utility;

  /// <summary>
  /// A data provider used by ImageGear for Web(IG/WEB) that retrieves an image from a Microsoft SQL Server.
  /// </summary>
  /// <remarks>
  /// The <c>SqlImageDataProvider</c> class is a data provider used by ImageGear for Web(IG/WEB)
  /// that retrieves an image from a Microsoft SQL Server. The 
  /// <see cref="ImageGear.Web.DataProviders.SqlImageDataProvider"/> class derives from the
  /// <see cref="ImageGear.Web.DataProviders.ImageDataProvider"/>  provider base class.
  /// </remarks>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public partial class SqlImageDataProvider : ImageDataProvider
  {
    /// <summary>
    /// Codes stored in commandType, readCommandType, artCommandType and artWriteCommandType.
    /// GetImage maps COMMAND_TYPE_STORED_PROC to CommandType.StoredProcedure and any other value to
    /// CommandType.Text.
    /// </summary>
    private const int COMMAND_TYPE_TEXT = 1;
    private const int COMMAND_TYPE_STORED_PROC = 2;

    /// <summary>
    /// Every configuration failure in Initialize is written to this logger before the matching
    /// ConfigurationErrorsException is thrown, so the log shows which key stopped start-up.
    /// </summary>
    private Logger logger = Logger.Instance;
    /// <summary>
    /// Returned by Name. Nothing in this class assigns it, so it does not take the name passed to
    /// Initialize.
    /// </summary>
    private string name = "SqlImageDataProvider"; 
    /// <summary>
    /// Set from the read operation type entry and only exposed through
    /// ImageDataConnection_ReadCommandType. GetImage chooses its command type from commandType
    /// instead.
    /// </summary>
    private int readCommandType = COMMAND_TYPE_TEXT; 
    private string connectionStringName = string.Empty;
    private string storedProcsReadData = string.Empty;
    private string storedProcsUpdateTime = string.Empty;
    private string databaseIdentifier = string.Empty;
    /// <summary>
    /// Only meaningful while isDBIdentifierLengthSpecified is true. Initialize clears that flag
    /// when no identifier type accompanies the length, so a length alone is never applied.
    /// </summary>
    private int databaseIdentifierLength;
    private bool isDBIdentifierLengthSpecified = false;
    /// <summary>
    /// Udt remains the identifier type unless both a length and a recognised type name are
    /// configured. GetImage passes this value to SqlImageParameter in both of its parameter
    /// branches.
    /// </summary>
    private SqlDbType databaseIdentifierType = SqlDbType.Udt;
    private string storedProcsType = string.Empty;
    private string readOperationType = string.Empty;
    private string imageDataField = string.Empty;
    private string updateTimeField = string.Empty;
    /// <summary>
    /// Decides whether GetImage runs storedProcsReadData as a stored procedure or as plain command
    /// text.
    /// </summary>
    private int commandType = COMMAND_TYPE_TEXT;

    /// <summary>
    /// The art settings below are filled only by InitializeDatabaseArtInformation. The art
    /// connection string name falls back to connectionStringName when it is not configured.
    /// </summary>
    private string artConnectionStringName = string.Empty;
    private string databaseArtIdentifier = string.Empty;
    private string artCommandTextOption = string.Empty;
    private int artCommandType = COMMAND_TYPE_TEXT;
    private string artWriteCommandText = string.Empty;
    private int databaseArtIdentifierLength;
    private bool isArtDBIdentifierLengthSpecified = false;
    private SqlDbType databaseArtIdentifierType = SqlDbType.Udt;
    private string artCommandText = string.Empty;
    private string artWriteCommandTextOption = string.Empty;
    private int artWriteCommandType = COMMAND_TYPE_TEXT;
    private string artImageFormatField = string.Empty;

    /// <summary>
    /// enableCaching, enableSqlCacheDependency and saveRetrievedNames must all be true for
    /// SqlDependency.Start to run. If that start fails, enableCaching and enableSqlCacheDependency
    /// are both turned off.
    /// </summary>
    private bool enableCaching = false;
    private bool enableSqlCacheDependency = false;
    private bool isSqlDependencyStarted = false;
    /// <summary>
    /// Gates every cache lookup and insert in GetImage: when it is false, GetImage never reads from
    /// or writes to HttpContext.Current.Cache.
    /// </summary>
    private bool saveRetrievedNames = false;

    /// <summary>
    /// Holds a byte count despite its name. A configured value of 512 becomes 512 * 1024 = 524288,
    /// which equals this default. GetImage compares it directly with the array or file length in
    /// bytes.
    /// </summary>
    private long cacheableImageItemSizeLimitKB = 524288; // default
    /// <summary>
    /// Used as the sliding expiration of cache entries. Each cache hit restarts the window, and
    /// absolute expiry is disabled with DateTime.MaxValue.
    /// </summary>
    private int cacheExpirationMinutes = 5;      // default

    /// <summary>
    /// True makes GetImage read the image bytes from the database. False makes it read a file name
    /// from the same field and open that file under filePath, which Initialize then requires.
    /// </summary>
    private bool saveRetrievedNamesForClientCode = true;
    private string filePath = string.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="SqlImageDataProvider"/> class.
    /// </summary>
    public SqlImageDataProvider()
    {
    }

    /// <summary>
    ///  Gets the friendly name used to refer to the provider during configuration.
    /// </summary>
    /// <remarks>
    /// The <c>Name</c> property is read-only.
    /// </remarks>
    /// <returns>
    /// The friendly name used to refer to the provider during configuration.
    /// </returns> 
    /// <seealso cref="Description"/>
    /// <seealso cref="ImageGear.Web.DataProviders.ImageDataProvider.Name"/> 
    public override string Name
    {
      get
      {
        return name;
      }
    }

    /// <summary>
    ///  Gets a brief, friendly description suitable for display in administrative tools or other user interfaces (UIs).
    /// </summary>
    /// <remarks>
    /// The <c>Description</c> property is read-only.
    /// </remarks>
    /// <returns>
    /// A brief, friendly description suitable for display in administrative tools or other UIs.
    /// </returns>              
    /// <seealso cref="Name"/>
    /// <seealso cref="ImageGear.Web.DataProviders.ImageDataProvider.Description"/> 
    public override string Description
    {
      get
      {
        return "Sql image data provider";
      }
    }

    /// <summary>
    /// These internal getters only return the values that Initialize stored. The connection classes
    /// read their settings through them, and their names are used as they stand.
    /// </summary>
    internal string ImageDataConnection_StoredProcsImageDataField
    {
      get { return imageDataField; }
    }

    internal string ImageDataConnection_StoredProcsUpdateTimeField
    {
      get { return updateTimeField; }
    }

    internal string SqlImageDataProvider_DatabaseIdentifier
    {
      get { return databaseIdentifier; }
    }

    internal int SqlImageDataProvider_DatabaseIdentifierLength
    {
      get { return databaseIdentifierLength; }
    }

    internal SqlDbType SqlImageDataProvider_DatabaseIdentifierType
    {
      get { return databaseIdentifierType; }
    }

    internal string SqlImageDataProvider_ConnectionStringName
    {
      get { return connectionStringName; }
    }
    internal bool SqlImageDataProvider_IsDBIdentifierLengthSpecified
    {
      get { return isDBIdentifierLengthSpecified; }
    }
    /// <summary>
    /// Returns connectionStringName, the same value as SqlImageDataProvider_ConnectionStringName,
    /// not databaseIdentifier.
    /// </summary>
    internal string ImageDataProvider_DatabaseIdentifier
    {
      get { return connectionStringName; }
    }

    internal string ImageDataConnection_StoredProcsReadData
    {
      get { return storedProcsReadData; }
    }

    internal string ImageDataConnection_StoredProcsType
    {
      get { return storedProcsType; }
    }

    internal int ImageDataConnection_CommandType
    {
      get { return commandType; }
    }

    internal string ImageDataConnection_StoredProcsUpdateTime
    {
      get { return storedProcsUpdateTime; }
    }

    internal string ImageDataConnection_ReadOperationType
    {
      get { return readOperationType; }
    }

    internal int ImageDataConnection_ReadCommandType
    {
      get { return readCommandType; }
    }

    /// <summary>
    /// Holds the name of a connection string entry, not the connection string itself. The
    /// SqlArtDataConnection constructor looks it up in WebConfigurationManager.ConnectionStrings
    /// and opens a connection with it.
    /// </summary>
    internal string SqlImageDataProvider_ArtDataConnectionString
    {
      get { return artConnectionStringName; }
    }

    internal string SqlImageDataProvider_DatabaseArtIdentifier
    {
      get { return databaseArtIdentifier; }
    }

    internal string SqlArtDataConnection_CommandTextOption
    {
      get { return artCommandTextOption; }
    }

    internal int SqlArtDataConnection_CommandType
    {
      get { return artCommandType; }
    }

    internal string SqlArtDataConnection_WriteCommandText
    {
      get { return artWriteCommandText; }
    }

    internal string SqlArtDataConnection_ImageFormatField
    {
      get { return artImageFormatField; }
    }

    internal SqlDbType SqlImageDataProvider_DatabaseArtIdentifierType
    {
      get { return databaseArtIdentifierType; }
    }

    internal string SqlArtDataConnection_CommandText
    {
      get { return artCommandText; }
    }

    internal string SqlArtDataConnection_WriteCommandTextOption
    {
      get { return artWriteCommandTextOption; }
    }

    internal int SqlArtDataConnection_WriteCommandType
    {
      get { return artWriteCommandType; }
    }
    
    internal bool SqlImageDataProvider_IsArtDBIdentifierLengthSpecified
    {
      get { return isArtDBIdentifierLengthSpecified; }
    }

    internal int SqlImageDataProvider_DatabaseArtIdentifierLength
    {
      get { return databaseArtIdentifierLength; }
    }

    internal bool SqlImageDataProvider_EnableCaching
    {
      get { return enableCaching; }
    }

    internal bool SqlImageDataProvider_EnableSqlCacheDependency
    {
      get { return enableSqlCacheDependency; }
    }

    internal bool SqlImageDataProvider_IsSqlDependencyStarted
    {
      get { return isSqlDependencyStarted; }
    }

    internal long SqlImageDataProvider_CacheableImageItemSizeLimitKB
    {
      get { return cacheableImageItemSizeLimitKB; }
    }

    internal int SqlImageDataProvider_CacheExpirationMinutes
    {
      get { return cacheExpirationMinutes; }
    }

    internal bool SqlImageDataProvider_SaveRetrievedNames
    {
      get { return saveRetrievedNames; }
    }

    internal bool SqlImageDataProvider_SaveRetrievedNamesForClientCode
    {
      get { return saveRetrievedNamesForClientCode; }
    }

    internal string SqlImageDataProvider_FilePath
    {
      get { return this.filePath; }
    }

    /// <summary>
    /// Initializes the provider.
    /// </summary>
    /// <param name="name">The friendly name of the provider.</param>
    /// <param name="config">A collection of the name/value pairs representing the provider-specific attributes specified in the configuration for this provider.</param>
    /// <exception cref="System.Configuration.ConfigurationErrorsException">In case of configuration error.</exception>
    /// <seealso cref="ImageGear.Web.DataProviders.ImageDataProvider.Name"/>
    /// <seealso cref="ImageGear.Web.DataProviders.ImageDataProvider.Initialize(string,NameValueCollection)"/>  
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override void Initialize(string name, NameValueCollection config)
    {
      base.Initialize(name, config);

      // If this entry is missing, initialization stops here, so every later field keeps its
      // declared default.
      connectionStringName = config[DATA_CONNECTION_STRING];
      if (string.IsNullOrEmpty(connectionStringName))
      {
        string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_NoDataConnectionStringErr));
        logger.Log(KnownEvents.ConfigurationError, logMessage);
        throw new ConfigurationErrorsException(SR.GetString(SR.SQLIDP_Constructor_NoDataConnectionStringErr));
      }

      storedProcsReadData = config[STORED_PROCS_READ_DATA];
      if (string.IsNullOrEmpty(storedProcsReadData))
      {
        string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_NoProcReadOperationErr));
        logger.Log(KnownEvents.Error, logMessage);
        throw new ConfigurationErrorsException(SR.GetString(SR.SQLIDP_Constructor_NoProcReadOperationErr));
      }

      // A missing update-time parameter is only logged. If it is present, however,
      // UPDATE_TIME_FIELD becomes required (see the check further down).
      storedProcsUpdateTime = config[STORED_PROCS_LAST_MODIFIED_PARAM];
      if (string.IsNullOrEmpty(storedProcsUpdateTime))
      {
        string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_NoUpdateTimeParameterErr));
        logger.Log(KnownEvents.FailureAudit, logMessage);
      }

      databaseIdentifier = config[DATA_IDENTIFIER_FIELD];
      if (string.IsNullOrEmpty(databaseIdentifier))
      {
        string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_NoDataIdentifierFieldErr));
        logger.Log(KnownEvents.ConfigurationError, logMessage);
        throw new ConfigurationErrorsException(SR.GetString(SR.SQLIDP_Constructor_NoDataIdentifierFieldErr));
      }

      // A missing command type is logged as a warning and treated as PARAM_TYPE_TEXT, so the read
      // command runs as plain text.
      storedProcsType = config[STORED_PROCS_TYPE];
      if (string.IsNullOrEmpty(storedProcsType))
      {
        string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_NoStoredProcTypeErr));
        logger.Log(KnownEvents.ConfigurationWarning, logMessage);
        storedProcsType = PARAM_TYPE_TEXT;
      }

      readOperationType = config[READ_OPERATION_TYPE];
      if (string.IsNullOrEmpty(readOperationType))
      {
        string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_NoReadOperationTypeErr));
        logger.Log(KnownEvents.ConfigurationWarning, logMessage);
        readOperationType = PARAM_TYPE_TEXT;
      }

      // Surrounding spaces are trimmed, but the comparison is ordinal and case-sensitive. Any
      // value that matches neither constant is logged and treated as text, and storedProcsType is
      // rewritten so its getter reports the type actually used.
      if (storedProcsType.Trim().Equals(PARAM_TYPE_TEXT))
      {
        commandType = COMMAND_TYPE_TEXT;
      }
      else if (storedProcsType.Trim().Equals(PARAM_TYPE_STORED_PROC))
      {
        commandType = COMMAND_TYPE_STORED_PROC;
      }
      else
      {
        string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_InvalidStoredProcTypeErr));
        logger.Log(KnownEvents.ConfigurationWarning, logMessage);
        commandType = COMMAND_TYPE_TEXT;
        storedProcsType = PARAM_TYPE_TEXT;
      }

      // Same parsing as above for the read operation type: trimmed, case-sensitive, and falling
      // back to text with a warning.
      if (readOperationType.Trim().Equals(PARAM_TYPE_TEXT))
      {
        readCommandType = COMMAND_TYPE_TEXT;
      }
      else if (readOperationType.Trim().Equals(PARAM_TYPE_STORED_PROC))
      {
        readCommandType = COMMAND_TYPE_STORED_PROC;
      }
      else
      {
        string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_InvalidReadOperationTypeErr));
        logger.Log(KnownEvents.ConfigurationWarning, logMessage);
        readCommandType = COMMAND_TYPE_TEXT;
        readOperationType = PARAM_TYPE_TEXT;
      }

      // Required in both retrieval modes. GetImage reads this column either as the image bytes or
      // as the stored file name.
      imageDataField = config[STORED_PROCS_IMAGE_DATA_PARAM];
      if (string.IsNullOrEmpty(imageDataField))
      {
        string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_NoImageFieldParameterErr));
        logger.Log(KnownEvents.ConfigurationError, logMessage);
        throw new ConfigurationErrorsException(SR.GetString(SR.SQLIDP_Constructor_NoImageFieldParameterErr));
      }

      // A missing update-time field is only logged when no update-time parameter was configured
      // either.
      updateTimeField = config[UPDATE_TIME_FIELD];
      if (string.IsNullOrEmpty(updateTimeField))
      {
        string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_NoUpdateTimeFieldErr));
        logger.Log(KnownEvents.FailureAudit, logMessage);
        // With a parameter but no field, for example a parameter set and the field left empty, the
        // configuration is rejected, because the parameter alone would have no column to read
        // from.
        if (!string.IsNullOrEmpty(storedProcsUpdateTime))
        {
          throw new ConfigurationErrorsException(SR.GetString(SR.SQLIDP_Constructor_UpdateTimeFieldRequiredErr));
        }
      }

      // The length is converted without a try block here, so a non-numeric value such as "abc"
      // makes Convert.ToInt32 throw a FormatException out of Initialize.
      if (!string.IsNullOrEmpty(config[DATA_IDENTIFIER_FIELD_LENGTH]))
      {
        databaseIdentifierLength = Convert.ToInt32(config[DATA_IDENTIFIER_FIELD_LENGTH], CultureInfo.InvariantCulture);
        isDBIdentifierLengthSpecified = true;
      }
      
      // A length only takes effect together with a type name. Without one, the length flag is
      // cleared and GetImage builds its parameter from the value alone.
      if (isDBIdentifierLengthSpecified)
      {
        if (!string.IsNullOrEmpty(config[DATA_IDENTIFIER_TYPE]))
        {
          string dataType = config[DATA_IDENTIFIER_TYPE];
          bool bFound = false;
          SqlDbType identifierType = SqlDbType.Udt;

          // IndexOf is a case-insensitive pre-filter that any exact name also passes. The final
          // Equals is case-sensitive, so "NVarChar" matches SqlDbType.NVarChar while "nvarchar"
          // finds nothing and ends in the exception below.
          foreach (SqlDbType sqlDbTypeEnum in Enum.GetValues(typeof(SqlDbType)))
          {
            if (sqlDbTypeEnum.ToString().IndexOf(dataType, StringComparison.OrdinalIgnoreCase) >= 0)
            {
              if (sqlDbTypeEnum.ToString().Equals(dataType))
              {
                identifierType = sqlDbTypeEnum;
                bFound = true;
                break;
              }        
            }
          }
          if (bFound)
          {
            databaseIdentifierType = identifierType;
          }
          else
          {
            // An unrecognised type name clears the length flag, logs a warning and then fails
            // initialization.
            isDBIdentifierLengthSpecified = false;       
            string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_InvalidDatabaseIdentifierType));
            logger.Log(KnownEvents.ConfigurationWarning, logMessage);
            throw new ConfigurationErrorsException(SR.GetString(SR.SQLIDP_Constructor_InvalidDatabaseIdentifierType)); 
          }
        }
        else
        {
          // Length is specified but type is not.  Disable length specification.
          isDBIdentifierLengthSpecified = false;
        }
      }

      // CacheNamesWhenRequest option 
      string strCacheNames = config[CACHENAMES_WHENREQUEST];
      // Convert.ToBoolean accepts "true" or "false" in any case and with surrounding spaces. Any
      // other text lands in the catch block and turns the option off. The same pattern repeats for
      // the options below.
      if (string.IsNullOrEmpty(strCacheNames))
      {
      	saveRetrievedNames = false;
      }
      else
      {
      	try
      	{
      		saveRetrievedNames = Convert.ToBoolean(strCacheNames, CultureInfo.InvariantCulture);
      	}
      	catch (Exception ex)
      	{
      		string str = ex.Message;
      		saveRetrievedNames = false;
      	}
      }

      // sqlDependency cache 
      string strEnableSqlCaching = config[ENABLE_CACHING];
      if (string.IsNullOrEmpty(strEnableSqlCaching))
      {
      	enableCaching = false;
      }
      else
      {
      	try
      	{
      		enableCaching = Convert.ToBoolean(strEnableSqlCaching, CultureInfo.InvariantCulture);
      	}
      	catch (Exception ex)
      	{
      		string str = ex.Message;
      		enableCaching = false;
      	}
      }
      
      string strEnableSqlCacheDependency = config[ENABLE_SQLCACHEDEPENDENCY];
      if (string.IsNullOrEmpty(strEnableSqlCacheDependency))
      {
      	enableSqlCacheDependency = false;
      }
      else
      {
      	try
      	{
      		enableSqlCacheDependency = Convert.ToBoolean(strEnableSqlCacheDependency, CultureInfo.InvariantCulture);
      	}
      	catch (Exception ex)
      	{
      		string str = ex.Message;
      		enableSqlCacheDependency = false;
      	}
      }

      // SqlDependency.Start runs once for the image connection string, and only when caching, SQL
      // cache dependency and name saving are all on. GetImage's SqlCacheDependency needs this
      // start.
      if (enableCaching && enableSqlCacheDependency && saveRetrievedNames)
      {
      	try
      	{
      	  if (!string.IsNullOrEmpty(connectionStringName))
      	  {
      		  SqlDependency.Start(WebConfigurationManager.ConnectionStrings[connectionStringName].ConnectionString);
      		  isSqlDependencyStarted = true;
      	  }
      	  else
      	  {
            enableCaching = false;
      	    enableSqlCacheDependency = false;
      	    isSqlDependencyStarted = false;
      	  }
      	}
      	catch (Exception ex)
      	{
      		string str = ex.Message;
      		int lg = (int)KnownEvents.ConfigurationWarning;
      		string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_constructor_sqldependencyFailed));
      		logger.Log((KnownEvents)lg, logMessage);
            enableCaching = false;
      		enableSqlCacheDependency = false;
      		isSqlDependencyStarted = false;
      	}
      }
    
      // Size of cache in memory (optional)
      string strThreshold = config[CACHEABLE_IMAGEITEM_SIZEKB];
      // The configured value is read in kilobytes and stored in bytes: "256" gives 256 * 1024 =
      // 262144. Missing or unparsable text restores 524288.
      if (!string.IsNullOrEmpty(strThreshold))
      {
      	try
      	{
      		cacheableImageItemSizeLimitKB = Convert.ToInt64(strThreshold, CultureInfo.InvariantCulture) * 1024;
      	}
      	catch (Exception ex)
      	{
      		string str = ex.Message;
      		cacheableImageItemSizeLimitKB = 524288;
      	}
      }
      else
      {
      	cacheableImageItemSizeLimitKB = 524288;
      }
      
      // cache expiration in minutes (optional)
      string strMinutes = config[CACHE_EXPIRATION_MINUTES];
      // Missing or non-numeric text leaves a 5-minute sliding window.
      if (!string.IsNullOrEmpty(strMinutes))
      {
      	try
      	{
      		cacheExpirationMinutes = Convert.ToInt32(strMinutes, CultureInfo.InvariantCulture);
      	}
      	catch (Exception ex)
      	{
      		string str = ex.Message;
      		cacheExpirationMinutes = 5;
      	}
      }
      else
      {
      	cacheExpirationMinutes = 5;
      }
      
      // With caching on and the SQL dependency off, this flag is set so GetImage takes its
      // size-limited insert path. In that case the dependency it builds is null, so entries expire
      // only through the sliding window.
      if (enableCaching && !enableSqlCacheDependency)
      {
      	isSqlDependencyStarted = true;
      }
      
      // Defaults to true, which means byte mode. Only an explicit "false" switches GetImage to
      // reading file names.
      string strClientCode = config[SAVE_RETRIEVED_NAMES_ClIENTCODE];
      if (string.IsNullOrEmpty(strClientCode))
      {
        saveRetrievedNamesForClientCode = true;
      }
      else
      {
        try
        {
          saveRetrievedNamesForClientCode = Convert.ToBoolean(strClientCode, CultureInfo.InvariantCulture);
        }
        catch (Exception ex)
        {
          string str = ex.Message;
          saveRetrievedNamesForClientCode = true;
        }
      }

      // File mode needs a base folder for the stored file names. A missing path fails
      // initialization instead of failing later on each read.
      if (!saveRetrievedNamesForClientCode)
      {
        string strFilePath = config[FILEPATH];
        if (string.IsNullOrEmpty(strFilePath))
        {
          int eventType = (int)KnownEvents.ConfigurationError;
          string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_FilePathMissing));
          logger.Log((KnownEvents)eventType, logMessage);
          throw new ConfigurationErrorsException(SR.GetString(SR.SQLIDP_Constructor_FilePathMissing));
        }

        // A path that starts with CONST_VROOT is mapped through the current request. Outside a
        // request, HttpContext.Current is null, the mapping throws, and this becomes a
        // ConfigurationErrorsException.
        if (strFilePath.StartsWith(CONST_VROOT, StringComparison.Ordinal))
        {
          try
          {
            filePath = HttpContext.Current.Request.MapPath(strFilePath);
          }
          catch (Exception )
          {
            int eventType = (int)KnownEvents.ConfigurationError;
            string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_VrootFailure));
            logger.Log((KnownEvents)eventType, logMessage);
            throw new ConfigurationErrorsException(logMessage);
          }
        }
        else
        {
          filePath = strFilePath;
          if (string.IsNullOrEmpty(filePath))
          {
            int eventType = (int)KnownEvents.ConfigurationError;
            string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_FilePathEmpty));
            logger.Log((KnownEvents)eventType, logMessage);
            throw new ConfigurationErrorsException(logMessage);
          }

          // This check passes only when the configured path names an existing folder.
          if (!Directory.Exists(filePath))
          {
            int eventType = (int)KnownEvents.ConfigurationError;
            string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_FilePathNotExist));
            logger.Log((KnownEvents)eventType, logMessage);
            throw new ConfigurationErrorsException(logMessage);
          }
      }
      }
      
      // Initialize database art connection information here.
      InitializeDatabaseArtInformation(config);
    }

    
    /// <summary>
    /// Makes a new Image Data Connection to the provider's data source.
    /// </summary>
    /// <returns>An ImageDataConnection object.</returns>
    public override ImageDataConnection OpenImageData()
    {
      // Each call returns a new connection object that reads its settings back from this provider.
      return new SqlImageDataConnection(this);
    }

    /// <summary>
    /// Makes a new Art Data Provider Connection to the provider's data source.
    /// </summary>
    /// <returns>An SqlArtDataConnection object.</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override ArtDataConnection OpenArtData()
    {
      // The SqlArtDataConnection constructor opens its SqlConnection immediately, so each call
      // holds an open connection until that object's Closed override runs.
      return new SqlArtDataConnection(this);
    }

    /// <summary>
    /// Reads the annotation settings. Unlike the image settings, an unrecognised command option
    /// here throws instead of falling back to text.
    /// </summary>
    private void InitializeDatabaseArtInformation(NameValueCollection config)
    {
      // Without a separate art connection string, annotations use the image connection string. The
      // else branch fails initialization when neither is set.
      artConnectionStringName = config[ARTDATA_CONNECTION_STRING];
      if (string.IsNullOrEmpty(artConnectionStringName))
      {
        if (!string.IsNullOrEmpty(connectionStringName))
        {
          artConnectionStringName = connectionStringName;
        }
        else
        {
          string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_NoArtDataConnectionStringMsg));
          logger.Log(KnownEvents.ConfigurationError, logMessage);
          throw new ConfigurationErrorsException(SR.GetString(SR.SQLIDP_Constructor_NoArtDataConnectionStringErr));
        }
      }

      databaseArtIdentifier = config[ARTDATA_IDENTIFIER_FIELD];
      if (string.IsNullOrEmpty(databaseArtIdentifier))
      {
        string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_NoArtDataIdentifierFieldErr));
        logger.Log(KnownEvents.ConfigurationError, logMessage);
        throw new ConfigurationErrorsException(SR.GetString(SR.SQLIDP_Constructor_NoArtDataIdentifierFieldErr));
      }

      artCommandTextOption = config[ARTDATA_COMMANDTEXT_OPTION];
      if (string.IsNullOrEmpty(artCommandTextOption))
      {
        string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_NoArtDataCommandTextOption));
        logger.Log(KnownEvents.ConfigurationWarning, logMessage);
        artCommandTextOption = PARAM_TYPE_TEXT;
      }

      // Trimmed, case-sensitive match as for the image options. An empty value was already
      // defaulted above, but any other unknown text is a configuration error.
      if (artCommandTextOption.Trim().Equals(PARAM_TYPE_TEXT))
      {
        artCommandType = COMMAND_TYPE_TEXT;
      }
      else if (artCommandTextOption.Trim().Equals(PARAM_TYPE_STORED_PROC))
      {
        artCommandType = COMMAND_TYPE_STORED_PROC;
      }
      else
      {
        string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_InvalidArtCommandTextOption));
        logger.Log(KnownEvents.ConfigurationError, logMessage);
        throw new ConfigurationErrorsException(SR.GetString(SR.SQLIDP_Constructor_InvalidArtCommandTextOptionErr));
      }

      artWriteCommandTextOption = config[ARTDATA_WRITE_COMMANDTEXT_OPTION];
      if (string.IsNullOrEmpty(artWriteCommandTextOption))
      {
        string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_NoArtDataWriteCommandTextOption));
        logger.Log(KnownEvents.ConfigurationWarning, logMessage);
        artWriteCommandTextOption = PARAM_TYPE_TEXT;
      }

      // Same rule for the write command: empty means text, and an unknown value throws.
      if (artWriteCommandTextOption.Trim().Equals(PARAM_TYPE_TEXT))
      {
        artWriteCommandType = COMMAND_TYPE_TEXT;
      }
      else if (artWriteCommandTextOption.Trim().Equals(PARAM_TYPE_STORED_PROC))
      {
        artWriteCommandType = COMMAND_TYPE_STORED_PROC;
      }
      else
      {
        string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_InvalidArtWriteCommandTextOption));
        logger.Log(KnownEvents.ConfigurationError, logMessage);
        throw new ConfigurationErrorsException(SR.GetString(SR.SQLIDP_Constructor_InvalidArtWriteCommandTextOptionErr));
      }

      // The read and write command texts, together with the image format field, are all required
      // for annotations.
      artCommandText = config[ARTDATA_COMMAND_FIELD];
      if (string.IsNullOrEmpty(artCommandText))
      {
        string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_NoArtDataCommandFieldErr));
        logger.Log(KnownEvents.ConfigurationError, logMessage);
        throw new ConfigurationErrorsException(SR.GetString(SR.SQLIDP_Constructor_NoArtDataCommandFieldErr));
      }

      artWriteCommandText = config[ARTDATA_WRITE_COMMAND_FIELD];
      if (string.IsNullOrEmpty(artWriteCommandText))
      {
        string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_NoArtDataWriteCommandFieldErr));
        logger.Log(KnownEvents.ConfigurationError, logMessage);
        throw new ConfigurationErrorsException(SR.GetString(SR.SQLIDP_Constructor_NoArtDataWriteCommandFieldErr));
      }

      artImageFormatField = config[ARTDATA_IMAGEFORMAT_FIELD];
      if (string.IsNullOrEmpty(artImageFormatField))
      {
        string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_NoArtDataImageFormatFieldErr));
        logger.Log(KnownEvents.ConfigurationError, logMessage);
        throw new ConfigurationErrorsException(SR.GetString(SR.SQLIDP_Constructor_NoArtDataImageFormatFieldErr));
      }

      // Unlike the image identifier length, a non-numeric value here is caught and logged, and
      // initialization continues without a length.
      if (!string.IsNullOrEmpty(config[ARTDATA_IDENTIFIER_FIELD_LENGTH]))
      {
        try 
        {
          databaseArtIdentifierLength = Convert.ToInt32(config[ARTDATA_IDENTIFIER_FIELD_LENGTH], CultureInfo.InvariantCulture);
          isArtDBIdentifierLengthSpecified = true;
        }
        catch (Exception)
        {
          string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_InvalidArtDataIdentifierFieldLengthErr));
          logger.Log(KnownEvents.Information, logMessage);
          isArtDBIdentifierLengthSpecified = false;
        }
      }
      
      if (isArtDBIdentifierLengthSpecified)
      {
        if (!string.IsNullOrEmpty(config[ARTDATA_IDENTIFIER_TYPE]))
        {
          string dataType = config[ARTDATA_IDENTIFIER_TYPE];
          bool bFound = false;
          SqlDbType identifierType = SqlDbType.Udt;

          // This comparison ignores case, so "nvarchar" is accepted for the art identifier even
          // though the same text fails for the image identifier.
          foreach (SqlDbType sqlDbTypeEnum in Enum.GetValues(typeof(SqlDbType)))
          {
            if (sqlDbTypeEnum.ToString().IndexOf(dataType, StringComparison.OrdinalIgnoreCase) >= 0)
            {
              if (sqlDbTypeEnum.ToString().Equals(dataType, StringComparison.OrdinalIgnoreCase))
              {
                identifierType = sqlDbTypeEnum;
                bFound = true;
                break;
              }
            }
          }
          if (bFound)
          {
            databaseArtIdentifierType = identifierType;
          }
          else
          {
            // An unknown art type name still fails initialization, although the event is logged at
            // Information level.
            isArtDBIdentifierLengthSpecified = false;
            string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_Constructor_InvalidArtDatabaseIdentifierType));
            logger.Log(KnownEvents.Information, logMessage);
            throw new ConfigurationErrorsException(SR.GetString(SR.SQLIDP_Constructor_InvalidArtDatabaseIdentifierType)); 
          }
        }
        else
        {
          // Length is specified but not the type - disable length setting.
          isArtDBIdentifierLengthSpecified = false;
        }
      }
    }

    /// <summary>
    /// Retrieves the image stored under the given document identifier.
    /// </summary>
    /// <param name="documentIdentifier">The identifier of the image in the database.</param>
    /// <returns>A stream holding the image, or <c>null</c> if the image could not be retrieved.</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Please switch to the OpenImageData API", false)]
    public override Stream GetImage(string documentIdentifier)
    {
      // A null or empty identifier returns null without touching the cache or the database.
      if (string.IsNullOrEmpty(documentIdentifier))
      {
        string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_GetImage_NoDocumentIdentifierErr));
        logger.Log(KnownEvents.Information, logMessage);
        return null;
      }

      CachedImage cachedItem = null;
      // The cache is keyed by the raw document identifier, so the same identifier always maps to
      // the same entry. It is consulted only inside a request and only when saveRetrievedNames is
      // on.
      if (HttpContext.Current != null && saveRetrievedNames)
      {
        cachedItem = (CachedImage)HttpContext.Current.Cache.Get(documentIdentifier);
      }

      if (cachedItem != null)
      {
        // A cache hit wraps the cached byte array in a new MemoryStream and skips the database
        // entirely.
        return new MemoryStream(cachedItem.ImageBytes);
      }

      // The using block disposes the connection on every return path, including the early returns
      // below.
      using (SqlConnection connection = new SqlConnection(WebConfigurationManager.ConnectionStrings[connectionStringName].ConnectionString))
      {
        connection.Open();
        SqlCommand command = connection.CreateCommand();
        if (commandType == COMMAND_TYPE_STORED_PROC)
        {
          command.CommandType = CommandType.StoredProcedure;
        }
        else
        {
          command.CommandType = CommandType.Text;
        }
        // The configured read text is used as-is. It must be either a stored procedure name or a
        // query that accepts a parameter named by databaseIdentifier.
        command.CommandText = storedProcsReadData;

        try
        {
          // With a configured length, the parameter is declared with that type and size. Without
          // one, it is created from the string value. In both cases, SqlValue is then replaced by
          // the SqlImageParameter conversion.
          if (isDBIdentifierLengthSpecified)
          {
            command.Parameters.Add(databaseIdentifier, databaseIdentifierType, databaseIdentifierLength);
            command.Parameters[databaseIdentifier].SqlValue = new Internals.SqlImageParameter(databaseIdentifierType, documentIdentifier).ToSqlValue();
          }
          else
          {
            SqlParameter parameter = new SqlParameter(databaseIdentifier, documentIdentifier);
            command.Parameters.Add(parameter);
            command.Parameters[databaseIdentifier].SqlValue = new Internals.SqlImageParameter(databaseIdentifierType, documentIdentifier).ToSqlValue();
          }
        }
        catch (Exception ex)
        {
          connection.Close();
          // Parameter setup failures surface as InvalidOperationException, with the identifier
          // field name and the original message appended.
          throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_GetImage_InvalidParameterErr) + databaseIdentifier + SR.GetString(SR.SQLIDP_GetImage_InvalidParameterDetail) + ex.Message));
        }

        // Byte mode: the image is read from imageDataField and returned in memory.
        if (saveRetrievedNamesForClientCode)
        {
          try
          {
            // The dependency is made before the command runs, so that its notification registers;
            // only a started SqlDependency lets the command run with it.
            SqlCacheDependency dependency = (HttpContext.Current != null && saveRetrievedNames && enableCaching && enableSqlCacheDependency) ? new SqlCacheDependency(command) : null;
            SqlDataReader reader = command.ExecuteReader();
            // An identifier with no matching row is logged and returns null.
            if (!reader.HasRows)
            {
              string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_GetImage_ImageNotFoundErr) + documentIdentifier);
              logger.Log(KnownEvents.ConfigurationError, logMessage);
              return null;
            }

            reader.Read();
            cachedItem = new CachedImage();
            // The "as byte[]" cast yields null for a DBNull or non-binary value. The MemoryStream
            // constructor then throws, which the catch below turns into a null return.
            cachedItem.ImageBytes = reader.GetValue(reader.GetOrdinal(imageDataField)) as byte[];
            MemoryStream imageStream = new MemoryStream(cachedItem.ImageBytes);
            if (HttpContext.Current != null && saveRetrievedNames)
            {
              // With isSqlDependencyStarted set, only images up to the size limit are cached.
              // Under the default limit of 524288 bytes, a 600 KB image is returned but not
              // cached.
              if (isSqlDependencyStarted)
              {
                if (cachedItem.ImageBytes.Length <= cacheableImageItemSizeLimitKB)
                {
                  // The dependency was made from the command before it ran, so a change to the rows
                  // that query returned evicts the entry.
                  // DateTime.MaxValue disables absolute expiry, so only the sliding window of
                  // cacheExpirationMinutes applies. The default window is 5 minutes.
                  HttpContext.Current.Cache.Insert(documentIdentifier, cachedItem, dependency, DateTime.MaxValue, TimeSpan.FromMinutes(cacheExpirationMinutes));
                }
              }
              else
              {
                // Without a started dependency, the entry is inserted with no size check and no
                // dependency.
                HttpContext.Current.Cache.Insert(documentIdentifier, cachedItem, null, DateTime.MaxValue, TimeSpan.FromMinutes(cacheExpirationMinutes));
              }
            }

            connection.Close();
            return imageStream;
          }
          catch (Exception ex)
          {
            // Any failure while reading or caching closes the connection, logs the message and
            // returns null rather than throwing.
            connection.Close();
            string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_GetImage_ReadErr) + ex.Message);
            logger.Log(KnownEvents.ConfigurationError, logMessage);
            return null;
          }
        }

        // File mode: the field holds a name that is formatted into a file name and opened under
        // filePath.
        Stream fileStream = null;
        string fileName = string.Empty;
        try
        {
          SqlDataReader reader = command.ExecuteReader();
          if (reader.HasRows)
          {
            reader.Read();
            // A DBNull value passes null into the file name format.
            string storedName = reader.IsDBNull(reader.GetOrdinal(imageDataField)) ? null : reader[reader.GetOrdinal(imageDataField)].ToString();
            fileName = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_GetImage_FileNameFormat), storedName);
          }
          else
          {
            string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_GetImage_NoRecordErr));
            logger.Log(KnownEvents.Warning, logMessage);
          }

          // The connection is closed before any file I/O, so it is not held while the file is
          // read.
          connection.Close();

          if (!string.IsNullOrEmpty(fileName))
          {
            // The stream is opened read-only and returned to the caller, who then owns it and must
            // dispose it.
            fileStream = new FileStream(Path.Combine(filePath, fileName), FileMode.Open, FileAccess.Read);
            // The whole file is copied into the cache, then the stream is rewound so the caller
            // still reads from offset 0. This block does not check HttpContext.Current, so outside
            // a request the insert throws and the catch returns null.
            if (saveRetrievedNames && fileStream.Length <= cacheableImageItemSizeLimitKB)
            {
              cachedItem = new CachedImage();
              cachedItem.ImageBytes = new byte[fileStream.Length];
              fileStream.Read(cachedItem.ImageBytes, 0, Convert.ToInt32(fileStream.Length));
              fileStream.Seek(0, SeekOrigin.Begin);
              HttpContext.Current.Cache.Insert(documentIdentifier, cachedItem, null, DateTime.MaxValue, TimeSpan.FromMinutes(cacheExpirationMinutes));
            }
          }
          else
          {
            // With no row, or an empty name, fileStream stays null and the method returns null
            // after this warning.
            string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_GetImage_EmptyFileNameErr));
            logger.Log(KnownEvents.Warning, logMessage);
          }
        }
        catch (Exception ex)
        {
          // Any failure, such as a missing file, is logged as a warning and returns null.
          connection.Close();
          string logMessage = string.Format(CultureInfo.InvariantCulture, SR.GetString(SR.SQLIDP_GetImage_FileReadErr) + ex.Message);
          logger.Log(KnownEvents.Warning, logMessage);
          return null;
        }

        // Returns the open file stream, or null when no file name was found.
        return fileStream;
      }
    }
  }
}
