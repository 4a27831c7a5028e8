using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Web;
using System.Web.Configuration;

namespace ImageGear.Web.DataProviders
{
    /// <summary>
    /// Provides access to image data from and to the SQL Server database
    /// </summary>
    public class MarkupSqlImageDataProvider : MarkupImageDataProvider
    {
        /// <summary>
        /// Provider name
        /// </summary>
        public override string Name { get { return "SqlImage"; } }

        /// <summary>
        /// Provider short description
        /// </summary>
        public override string Description { get { return "SQL image data provider"; } }

        /// <summary>
        /// Gets ConnectionStringName configuration value
        /// </summary>
        public string ConnectionStringName { get; private set; }

        /// <summary>
        /// Gets SqlCommand configuration value
        /// </summary>
        public string SqlCommand { get; private set; }

        /// <summary>
        /// Gets SqlCommandType configuration value
        /// </summary>
        public CommandType SqlCommandType { get; private set; }

        /// <summary>
        /// Gets SqlImageDataField configuration value
        /// </summary>
        public string SqlImageDataField { get; private set; }

        /// <summary>
        /// Gets SqlImageDataFieldBlob configuration value
        /// </summary>
        public bool SqlImageDataFieldBlob { get; private set; }

        /// <summary>
        /// Gets SqlParameter configuration value
        /// </summary>
        public string SqlParameter { get; private set; }

        /// <summary>
        /// Gets SqlInsertCommand configuration value
        /// </summary>
        public string SqlInsertCommand { get; private set; }

        /// <summary>
        /// Gets SqlImageDataParameter configuration value
        /// </summary>
        public string SqlImageDataParameter { get; private set; }

        /// <summary>
        /// Gets SqlInsertCommandType configuration value
        /// </summary>
        public CommandType SqlInsertCommandType { get; private set; }

        /// <summary>
        /// Gets ParamKeyLength configuration value
        /// </summary>
        public int ParamKeyLength { get; private set; }

        /// <summary>
        /// Gets ParamKeySqlDbType configuration value
        /// </summary>
        public SqlDbType? ParamKeySqlDbType { get; private set; }

        /// <summary>
        /// Gets CachingEnable configuration value
        /// </summary>
        public bool CachingEnable { get; private set; }

        /// <summary>
        /// Gets SqlCacheDependencyNeeded configuration value
        /// </summary>
        public bool SqlCacheDependencyNeeded { get; private set; }

        /// <summary>
        /// Gets InitSqlCacheDependency configuration value
        /// </summary>
        public bool InitSqlCacheDependency { get; private set; }

        /// <summary>
        /// Gets MaxImageSizeToCache configuration value
        /// </summary>
        public long MaxImageSizeToCache { get; private set; }

        /// <summary>
        /// Gets CachingTimeLimit configuration value
        /// </summary>
        public int CachingTimeLimit { get; private set; }

        /// <summary>
        /// Gets ArtConnectionStringName configuration value
        /// </summary>
        public string ArtConnectionStringName { get; private set; }

        /// <summary>
        /// Gets SqlArtReadCommand configuration value
        /// </summary>
        public string SqlArtReadCommand { get; private set; }

        /// <summary>
        /// Gets SqlArtReadCommandType configuration value
        /// </summary>
        public CommandType SqlArtReadCommandType { get; private set; }

        /// <summary>
        /// Gets SqlArtUpdateCommand configuration value
        /// </summary>
        public string SqlArtUpdateCommand { get; private set; }

        /// <summary>
        /// Gets SqlArtUpdateCommandType configuration value
        /// </summary>
        public CommandType SqlArtUpdateCommandType { get; private set; }

        /// <summary>
        /// Gets SqlArtDataField configuration value
        /// </summary>
        public string SqlArtDataField { get; private set; }

        /// <summary>
        /// Gets SqlArtParameter configuration value
        /// </summary>
        public string SqlArtParameter { get; private set; }

        /// <summary>
        /// Gets StorageRootPath configuration value
        /// </summary>
        public string StorageRootPath { get; private set; }

        /// <summary>
        /// Gets SqlArtInsertCommand configuration value
        /// </summary>
        public string SqlArtInsertCommand { get; private set; }

        /// <summary>
        /// Gets SqlArtInsertCommandType configuration value
        /// </summary>
        public CommandType SqlArtInsertCommandType { get; private set; }

        /// <summary>
        /// Gets SqlArtListCommand configuration value
        /// </summary>
        public string SqlArtListCommand { get; private set; }

        /// <summary>
        /// Gets SqlArtListCommandType configuration value
        /// </summary>
        public CommandType SqlArtListCommandType { get; private set; }

        /// <summary>
        /// Gets SqlArtKeyArtIdField configuration value
        /// </summary>
        public string SqlArtKeyArtIdField { get; private set; }

        /// <summary>
        /// Gets SqlArtKeyArtIdParameter configuration value
        /// </summary>
        public string SqlArtKeyArtIdParameter { get; private set; }

        /// <summary>
        /// Gets SqlArtKeyArtIdParamLength configuration value
        /// </summary>
        public int SqlArtKeyArtIdParamLength { get; private set; }

        /// <summary>
        /// Gets SqlArtKeyArtIdSqlDbType configuration value
        /// </summary>
        public SqlDbType? SqlArtKeyArtIdSqlDbType { get; private set; }

        /// <summary>
        /// Gets SqlArtKeyDocumentIdField configuration value
        /// </summary>
        public string SqlArtKeyDocumentIdField { get; private set; }

        /// <summary>
        /// Gets SqlArtKeyDocumentIdParameter configuration value
        /// </summary>
        public string SqlArtKeyDocumentIdParameter { get; private set; }

        /// <summary>
        /// Gets SqlArtKeyDocumentIdParamLength configuration value
        /// </summary>
        public int SqlArtKeyDocumentIdParamLength { get; private set; }

        /// <summary>
        /// Gets SqlArtKeyDocumentIdSqlDbType configuration value
        /// </summary>
        public SqlDbType? SqlArtKeyDocumentIdSqlDbType { get; private set; }

        /// <summary>
        /// Gets SqlArtMarkupNameField configuration value
        /// </summary>
        public string SqlArtMarkupNameField { get; private set; }

        /// <summary>
        /// Gets SqlArtMarkupNameParameter configuration value
        /// </summary>
        public string SqlArtMarkupNameParameter { get; private set; }

        /// <summary>
        /// Gets SqlArtMarkupNameParamLength configuration value
        /// </summary>
        public int SqlArtMarkupNameParamLength { get; private set; }

        /// <summary>
        /// Gets SqlArtMarkupNameSqlDbType configuration value
        /// </summary>
        public SqlDbType? SqlArtMarkupNameSqlDbType { get; private set; }

        /// <summary>
        /// Gets UseImageTable configuration value
        /// </summary>
        public bool UseImageTable { get; private set; }

        /// <summary>
        /// Gets the CommandType value by name
        /// </summary>
        /// <param name="config">Configuration value</param>
        /// <param name="name">Configuration value name</param>
        /// <returns>CommandType value</returns>
        private static CommandType GetCommandType(NameValueCollection config, string name)
        {
            // Parses a command type setting, falling back to CommandType.Text when the value is
            // missing, unparsable or not one of the two kinds accepted here. A missing key is read
            // as an empty string, so it takes the same warning path as a bad value and never
            // throws.
            CommandType commandType;
            if (!Enum.TryParse((config[name] ?? "").Trim(), true, out commandType))
            {
                LogMessage(Info.eLevel.Warning, name + " is incorrect, the default value will be used");
                return CommandType.Text;
            }
            // Enum.TryParse also accepts TableDirect and numeric strings such as "4", so only Text
            // and StoredProcedure pass. Any other parsed value is replaced by Text with the same
            // warning.
            switch (commandType)
            {
                case CommandType.Text:
                case CommandType.StoredProcedure:
                    break;
                default:
                    LogMessage(Info.eLevel.Warning, name + " is incorrect, the default value will be used");
                    return CommandType.Text;
            }
            return commandType;
        }

        /// <summary>
        /// Reads the optional SQL type and maximum length for a key parameter. A type is kept only
        /// when it parses as a SqlDbType name, ignoring case, and otherwise stays null.
        /// </summary>
        private static void GetParamKeyParams(NameValueCollection config, string iParamLengthName, string iParamTypeName,
            out int iParamLength, out SqlDbType? iParamType)
        {
            iParamType = null;
            SqlDbType iParamT;
            if (Enum.TryParse((config[iParamTypeName] ?? "").Trim(), true, out iParamT))
                iParamType = (SqlDbType?)iParamT;
            // A missing or non-numeric length yields -1. A warning is logged only when the type is
            // also unusable, so either setting alone is enough to describe the parameter.
            if (!int.TryParse(config[iParamLengthName], out iParamLength))
            {
                iParamLength = -1;
                if (iParamType == null)
                    LogMessage(Info.eLevel.Warning, iParamTypeName +
                        " is incorrect, when " + iParamLengthName + " isn't defined or can't be parsed");
            }
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="name">Configuration name</param>
        /// <param name="config">Configuration values</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Initialize(string name, NameValueCollection config)
        {
            // Validates and loads all settings in order. The folder check depends on UseImageTable
            // and SqlImageDataFieldBlob, and the connection-string requirement depends on both of
            // them.
            base.Initialize(name, config);
            string error;
            // A missing or unparsable flag falls back to the default, which is true.
            UseImageTable = UseImageTable = bool.TryParse(config[ConfigKeys.UseImageTable], out bool value) ? value : Constants.DefaultUseImageTable;
            // SqlImageDataFieldBlob is assigned only when UseImageTable is true, because the ||
            // short-circuits. Otherwise it keeps its prior value. The folder path is needed
            // whenever image data is not read as a BLOB from the image table.
            if ((!UseImageTable || !(SqlImageDataFieldBlob = bool.TryParse(config[ConfigKeys.SqlImageDataFieldBlob], out value) ? value : Constants.DefaultSqlImageDataFieldBLOB)))
            {
                if (string.IsNullOrEmpty(StorageRootPath = config[ConfigKeys.StorageRootPath]))
                {
                    LogMessage(Info.eLevel.ErrorConfigurationMissing, error = "StorageRootPath must defined");
                    throw new ConfigurationErrorsException(error);
                }
                // A path starting with "~" is resolved against the web application root. That
                // needs a current HTTP request, so outside a request the mapping fails and is
                // reported as a configuration error.
                if (StorageRootPath.StartsWith("~", StringComparison.Ordinal))
                {
                    try
                    {
                        StorageRootPath = HttpContext.Current.Request.MapPath(StorageRootPath);
                    }
                    catch
                    {
                        LogMessage(Info.eLevel.ErrorConfigurationPropertyInvalid, error = "StorageRootPath can't be mapped");
                        throw new ConfigurationErrorsException(error);
                    }
                }
                // The folder must already exist. It is never created here.
                if (!Directory.Exists(StorageRootPath))
                {
                    LogMessage(Info.eLevel.ErrorConfigurationIncorrect, error = "StorageRootPath is invalid");
                    throw new ConfigurationErrorsException(error);
                }
            }
            // A missing connection string name is always logged, but it is fatal only in BLOB
            // table mode. In other modes InitArtOptions still requires ArtConnectionStringName
            // when this is empty.
            if (string.IsNullOrEmpty(ConnectionStringName = config[ConfigKeys.ConnectionStringName]))
            {
                LogMessage(Info.eLevel.ErrorConfigurationIncorrect, error = ConfigKeys.ConnectionStringName + " must defined");
                if (UseImageTable && SqlImageDataFieldBlob)
                    throw new ConfigurationErrorsException(error);
            }
            if (UseImageTable)
            {
                if (SqlImageDataFieldBlob)
                {
                    if (string.IsNullOrEmpty(SqlCommand = config[ConfigKeys.SqlCommand]))
                    {
                        LogMessage(Info.eLevel.ErrorConfigurationPropertyInvalid, error = ConfigKeys.SqlCommand + " must defined");
                        throw new ConfigurationErrorsException(error);
                    }
                    // The insert command is optional. Without it, records cannot be added, but
                    // reading still works.
                    if (string.IsNullOrEmpty(SqlInsertCommand = config[ConfigKeys.SqlInsertCommand]))
                        LogMessage(Info.eLevel.Information, ConfigKeys.SqlInsertCommand + " isn't defined, records can't be added at specified location");
                    if (string.IsNullOrEmpty(SqlParameter = config[ConfigKeys.SqlParameter]))
                    {
                        LogMessage(Info.eLevel.ErrorConfigurationIncorrect, error = ConfigKeys.SqlParameter + " isn't defined, there may be not enough data for data connection");
                        throw new ConfigurationErrorsException(error);
                    }
                    SqlCommandType = GetCommandType(config, ConfigKeys.SqlCommandType);
                    SqlInsertCommandType = GetCommandType(config, ConfigKeys.SqlInsertCommandType);
                    if (string.IsNullOrEmpty(SqlImageDataField = config[ConfigKeys.SqlImageDataField]))
                    {
                        LogMessage(Info.eLevel.ErrorConfigurationIncorrect, error = ConfigKeys.SqlImageDataField + " isn't defined");
                        throw new ConfigurationErrorsException(error);
                    }
                    // The image data parameter may be omitted only when there is no insert
                    // command, because inserting needs somewhere to pass the data.
                    if (string.IsNullOrEmpty(SqlImageDataParameter = config[ConfigKeys.SqlImageDataParameter]))
                    {
                        LogMessage(Info.eLevel.Information, error = ConfigKeys.SqlImageDataParameter + " isn't defined, set value can't be used in connection");
                        if (!string.IsNullOrEmpty(SqlInsertCommand))
                            throw new ConfigurationErrorsException(error + " and is needed for record insertion");
                    }
                    int iParameterLength;
                    SqlDbType? iParameterType;
                    // The key parameter settings are read only in BLOB table mode. Outside that
                    // mode ParamKeyLength stays 0 and ParamKeySqlDbType stays null.
                    GetParamKeyParams(config, ConfigKeys.ParamKeyLength, ConfigKeys.ParamKeySqlDbType, out iParameterLength, out iParameterType);
                    ParamKeyLength = iParameterLength;
                    ParamKeySqlDbType = iParameterType;
                }
            }
            CachingEnable = bool.TryParse(config[ConfigKeys.CachingEnable], out value) ? value : Constants.DefaultCachingEnable;
            if (UseImageTable && SqlImageDataFieldBlob)
            {
                // Each cache flag depends on the one before it. InitSqlCacheDependency requires
                // CachingEnable, and SqlCacheDependencyNeeded requires InitSqlCacheDependency.
                // Outside BLOB table mode both stay false.
                InitSqlCacheDependency = CachingEnable && (bool.TryParse(config[ConfigKeys.InitSqlCacheDependency], out value) ? value : Constants.DefaultInitSqlCacheDependency);
                SqlCacheDependencyNeeded = InitSqlCacheDependency && (bool.TryParse(config[ConfigKeys.SqlCacheDependencyNeeded], out value) ? value : Constants.DefaultSqlCacheDependencyNeeded);
                if (CachingEnable)
                {
                    if (InitSqlCacheDependency)
                    {
                        try
                        {
                            // Starts the SQL Server notification listener for the image connection
                            // string. If the named connection string is absent, or Start throws
                            // for any reason, the catch turns off both dependency flags so caching
                            // falls back to the time limit.
                            var dependencyInitialized = SqlDependency.Start(WebConfigurationManager.ConnectionStrings[ConnectionStringName].ConnectionString);
                        }
                        catch
                        {
                            LogMessage(Info.eLevel.Warning, "SqlDependency.Start error - sql cache dependency feature will be disabled");
                            InitSqlCacheDependency = SqlCacheDependencyNeeded = false;
                        }
                    }
                }
            }
            // Unparsable size or time values fall back to 500 * 1024 = 512000 bytes and 5 minutes.
            // Negative or zero values are accepted as given.
            MaxImageSizeToCache = long.TryParse(config[ConfigKeys.MaxImageSizeToCache], out var size) ? size : Constants.DefaultMaxImageSizeToCache;
            CachingTimeLimit = int.TryParse(config[ConfigKeys.CachingTimeLimit], out var limit) ? limit : Constants.DefaultCachingTimeLimit;
            // Art settings are loaded after the image settings because InitArtOptions falls back
            // to ConnectionStringName, which is set above.
            InitArtOptions(config);
            InitMarkupOptions(config);
        }

        /// <summary>
        /// Initialize configuration values, that are used by Art datatype
        /// </summary>
        /// <param name="config">Configuration values</param>
        private void InitArtOptions(NameValueCollection config)
        {
            string errorPrefix;
            // Uses the image connection string name when no separate art connection string name is
            // given. If neither is set, configuration fails. Whitespace-only values count as
            // missing here.
            if (string.IsNullOrWhiteSpace(ArtConnectionStringName = config[ConfigKeys.ArtConnectionStringName]))
            {
                if (!string.IsNullOrWhiteSpace(ConnectionStringName))
                    ArtConnectionStringName = ConnectionStringName;
                else
                {
                    LogMessage(Info.eLevel.ErrorConfigurationIncorrect, errorPrefix = ConfigKeys.ArtConnectionStringName + " isn't defined, " + ConfigKeys.ConnectionStringName + " can't be used");
                    throw new ConfigurationErrorsException(errorPrefix);
                }
            }
            // The read and update commands, the data field and the parameter are all required for
            // art data, in every storage mode.
            if (string.IsNullOrEmpty(SqlArtReadCommand = config[ConfigKeys.SqlArtReadCommand]))
            {
                LogMessage(Info.eLevel.ErrorConfigurationIncorrect, errorPrefix = ConfigKeys.SqlArtReadCommand + " isn't defined, insufficient data for connection");
                throw new ConfigurationErrorsException(errorPrefix);
            }
            SqlArtReadCommandType = GetCommandType(config, ConfigKeys.SqlArtReadCommandType);
            SqlArtUpdateCommandType = GetCommandType(config, ConfigKeys.SqlArtUpdateCommandType);
            if (string.IsNullOrEmpty(SqlArtUpdateCommand = config[ConfigKeys.SqlArtUpdateCommand]))
            {
                LogMessage(Info.eLevel.ErrorConfigurationIncorrect, errorPrefix = ConfigKeys.SqlArtUpdateCommand + " isn't defined");
                throw new ConfigurationErrorsException(errorPrefix);
            }
            if (string.IsNullOrEmpty(SqlArtDataField = config[ConfigKeys.SqlArtDataField]))
            {
                LogMessage(Info.eLevel.ErrorConfigurationIncorrect, errorPrefix = ConfigKeys.SqlArtDataField + " isn't defined");
                throw new ConfigurationErrorsException(errorPrefix);
            }
            if (string.IsNullOrEmpty(SqlArtParameter = config[ConfigKeys.SqlArtParameter]))
            {
                LogMessage(Info.eLevel.ErrorConfigurationIncorrect, errorPrefix = ConfigKeys.SqlArtParameter + " isn't defined");
                throw new ConfigurationErrorsException(errorPrefix);
            }
        }

        /// <summary>
        /// Initialize configuration values, that are used by the Markup class
        /// </summary>
        /// <param name="config">Configuration values</param>
        private void InitMarkupOptions(NameValueCollection config)
        {
            // All markup list and key settings are optional and may stay null. Lengths default to
            // -1 and SQL types to null, as set by GetParamKeyParams.
            SqlArtInsertCommand = config[ConfigKeys.SqlArtInsertCommand];
            SqlArtInsertCommandType = GetCommandType(config, ConfigKeys.SqlArtInsertCommandType);

            SqlArtListCommand = config[ConfigKeys.SqlArtListCommand];
            SqlArtListCommandType = GetCommandType(config, ConfigKeys.SqlArtListCommandType);

            SqlArtKeyArtIdField = config[ConfigKeys.SqlArtKeyArtIdField];
            SqlArtKeyArtIdParameter = config[ConfigKeys.SqlArtKeyArtIdParameter];
            int iParameterLength;
            SqlDbType? iParameterType;
            GetParamKeyParams(config, ConfigKeys.SqlArtKeyArtIdParamLength, ConfigKeys.SqlArtKeyArtIdSqlDbType, out iParameterLength, out iParameterType);
            SqlArtKeyArtIdParamLength = iParameterLength;
            SqlArtKeyArtIdSqlDbType = iParameterType;

            SqlArtKeyDocumentIdField = config[ConfigKeys.SqlArtKeyDocumentIdField];
            SqlArtKeyDocumentIdParameter = config[ConfigKeys.SqlArtKeyDocumentIdParameter];
            GetParamKeyParams(config, ConfigKeys.SqlArtKeyDocumentIdParamLength, ConfigKeys.SqlArtKeyDocumentIdSqlDbType, out iParameterLength, out iParameterType);
            SqlArtKeyDocumentIdParamLength = iParameterLength;
            SqlArtKeyDocumentIdSqlDbType = iParameterType;

            SqlArtMarkupNameField = config[ConfigKeys.SqlArtMarkupNameField];
            SqlArtMarkupNameParameter = config[ConfigKeys.SqlArtMarkupNameParameter];
            GetParamKeyParams(config, ConfigKeys.SqlArtMarkupNameParamLength, ConfigKeys.SqlArtMarkupNameSqlDbType, out iParameterLength, out iParameterType);
            SqlArtMarkupNameParamLength = iParameterLength;
            SqlArtMarkupNameSqlDbType = iParameterType;
        }

        /// <summary>
        /// Opens document Art or Json image data connection
        /// </summary>
        /// <param name="contextData">Additional context data</param>
        /// <returns>MarkupSqlImageDataConnection object</returns>
        public override MarkupImageDataConnection OpenImageData(NameValueCollection contextData = null)
        {
            // contextData is not passed on. Each call returns a new connection bound to this
            // provider's settings.
            return new MarkupSqlImageDataConnection(this);
        }

        /// <summary>
        /// Opens XML mark-up connection.
        /// </summary>
        /// <param name="contextData">Additional context data</param>
        /// <returns>MarkupSqlArtDataConnection object</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override MarkupArtDataConnection OpenArtData(NameValueCollection contextData = null)
        {
            return new MarkupSqlArtDataConnection(this);
        }

        /// <summary>
        /// Contains the names of web.config configuration values
        /// </summary>
        public static class ConfigKeys
        {
            /// <summary>
            /// Defines a connection string name used when connecting to a database.
            /// </summary>
            public const string ConnectionStringName = "connectionStringName";

            /// <summary>
            /// Defines the SQL command that is used to retrieve document's image data from SQL
            /// </summary>
            public const string SqlCommand = "sqlCommand";

            /// <summary>
            /// Defines the command type of the SQL command
            /// </summary>
            public const string SqlCommandType = "sqlCommandType";

            /// <summary>
            /// Defines the data field name that contains image data BLOB
            /// </summary>
            public const string SqlImageDataField = "sqlImageDataField";

            /// <summary>
            /// Defines whether the data field used contains image data BLOB
            /// </summary>
            public const string SqlImageDataFieldBlob = "sqlImageDataFieldBlob";

            /// <summary>
            /// Defines the SQL parameter name used in the SQL command.
            /// </summary>
            public const string SqlParameter = "sqlParameter";

            /// <summary>
            /// Defines the SQL command that is used to add new document's BLOB with image data to the SQL database.
            /// </summary>
            public const string SqlInsertCommand = "sqlInsertCommand";

            /// <summary>
            /// Defines the SQL parameter name with image data, used in SQL Command. Value must not be specified for the "<param name="sqlImageDataField" />" with data type other than the image(). 
            /// </summary>
            public const string SqlImageDataParameter = "sqlImageDataParameter";

            /// <summary>
            /// Defines the command type of the SQL insert command.
            /// </summary>
            public const string SqlInsertCommandType = "sqlInsertCommandType";

            /// <summary>
            /// Defines the used sql parameter type of key parameter. ParamKeyLength can be defined instead.
            /// </summary>
            public const string ParamKeySqlDbType = "paramKeySqlDbType";

            /// <summary>
            /// Defines the maximum length of the key parameter value. It is possible not to define bothe ParamKeyLength and ParamKeySqlDbType, however the risking of SQL Injection attackes increases.
            /// </summary>
            public const string ParamKeyLength = "paramKeyLength";

            /// <summary>
            /// Defines whether  image data caching is enabled or disabled
            /// </summary>
            public const string CachingEnable = "cachingEnable";

            /// <summary>
            /// Defines whether  SQL cache dependency is needed or not
            /// </summary>
            public const string SqlCacheDependencyNeeded = "sqlCacheDependencyNeeded";

            /// <summary>
            /// Defines whether to initialize SQL notifications
            /// </summary>
            public const string InitSqlCacheDependency = "initSqlCacheDependency";

            /// <summary>
            /// Defines the maximum size in bytes of the cached image data
            /// </summary>
            public const string MaxImageSizeToCache = "maxImageSizeToCache";

            /// <summary>
            /// Defines the time in minutes that will be used to expire the cached image data, in case if SQL cache dependency is not used
            /// </summary>
            public const string CachingTimeLimit = "cachingTimeLimit";

            /// <summary>
            /// Defines the connection string name used for the read or update of document's art data.
            /// </summary>
            public const string ArtConnectionStringName = "ArtConnectionStringName";

            /// <summary>
            /// Defines the SQL command that is used to retrieve document's art data from SQL
            /// </summary>
            public const string SqlArtReadCommand = "sqlArtReadCommand";

            /// <summary>
            /// Defines the command type of the SQL Art Read Command
            /// </summary>
            public const string SqlArtReadCommandType = "sqlArtReadCommandType";

            /// <summary>
            /// Defines the SQL command that is used to update document art data in the SQL
            /// </summary>
            public const string SqlArtUpdateCommand = "sqlArtUpdateCommand";

            /// <summary>
            /// Defines the command type of the SQL Art Update Command
            /// </summary>
            public const string SqlArtUpdateCommandType = "sqlArtUpdateCommandType";

            /// <summary>
            /// Defines the data field name that contains document's art data.
            /// </summary>
            public const string SqlArtDataField = "sqlArtDataField";

            /// <summary>
            /// Defines the SQL parameter name that is used in a SQL command.
            /// </summary>
            public const string SqlArtParameter = "sqlArtParameter";

            /// <summary>
            /// Defines the root path for the Markup Art documents
            /// </summary>
            public const string StorageRootPath = "storageRootPath";

            /// <summary>
            /// Defines the SQL insert command that is used to add new document art entry.
            /// </summary>
            public const string SqlArtInsertCommand = "sqlArtInsertCommand";

            /// <summary>
            /// Defines the command type of the SQL Art Insert Command
            /// </summary>
            public const string SqlArtInsertCommandType = "sqlArtInsertCommandType";

            /// <summary>
            /// Defines the SQL command that is used to select art data identifiers for Markup documents
            /// </summary>
            public const string SqlArtListCommand = "sqlArtListCommand";

            /// <summary>
            /// Defines the command type of the SQL Art List Command
            /// </summary>
            public const string SqlArtListCommandType = "sqlArtListCommandType";

            /// <summary>
            /// Defines the SQL data field that is used to define the art identifier for the listing command.
            /// </summary>
            public const string SqlArtKeyArtIdField = "sqlArtKeyArtIdField";

            /// <summary>
            /// Defines the SqlDbType attribute value of the SQL parameter, that is used to filter the art data using Key
            /// </summary>
            public const string SqlArtKeyArtIdSqlDbType = "sqlArtKeyArtIdSqlDbType";

            /// <summary>
            /// Defines the SQL parameter with unique id value that is used as a unique identifier to specify the selected Markup Art data.
            /// </summary>
            public const string SqlArtKeyArtIdParameter = "sqlArtKeyArtIdParameter";

            /// <summary>
            /// Defines the length of the SQL parameter name that is used top define unique id value.
            /// </summary>
            public const string SqlArtKeyArtIdParamLength = "sqlArtKeyArtIdParamLength";

            /// <summary>
            /// Defines the SQL data field that is used to define the document identifier for the listing command.
            /// </summary>
            public const string SqlArtKeyDocumentIdField = "sqlArtKeyDocumentIdField";

            /// <summary>
            /// Defines the SqlDbType attribute value of the SQL parameter, that is used to filter the document identifiers using Key
            /// </summary>
            public const string SqlArtKeyDocumentIdSqlDbType = "sqlArtKeyDocumentIdDbType";

            /// <summary>
            /// Defines the SQL parameter name that is used to specify the DocumentId to get the list of art records.
            /// </summary>
            public const string SqlArtKeyDocumentIdParameter = "sqlArtKeyDocumentIdParameter";

            /// <summary>
            /// Defines the length of the SQL parameter name that is used to define the DocumentId to get the list of art records.
            /// </summary>
            public const string SqlArtKeyDocumentIdParamLength = "sqlArtKeyDocumentIdParamLength";

            /// <summary>
            /// Defines the field name of  Markup document name value that must be used to get the list of artIds specified to a particular document name
            /// </summary>
            public const string SqlArtMarkupNameField = "sqlArtMarkupNameField";

            /// <summary>
            /// Defines the SqlDbType attribute value of the SQL parameter, that is used to filter art records denoting a specific document name
            /// </summary>
            public const string SqlArtMarkupNameSqlDbType = "sqlArtMarkupNameSqlDbType";

            /// <summary>
            /// Defines the SQL parameter name that is used to define the specific document name, that is updated by the specific Markup document.
            /// </summary>
            public const string SqlArtMarkupNameParameter = "sqlArtMarkupNameParameter";

            /// <summary>
            /// Defines the maximum length of the SQL parameter name that is used to define the specific document name, that is updated by the specific Markup document.
            /// </summary>
            public const string SqlArtMarkupNameParamLength = "sqlArtMarkupNameParamLength";

            /// <summary>
            /// Defines whether the Image Tables is used or not as a storage. This parameter needs to be defined as false when ArtTable is to be used as the sole storage for the documents.
            /// </summary>
            public const string UseImageTable = "useImageTable";
        }

        /// <summary>
        /// Defines the default values of web.config configuration values
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// Defines the default command type of the SQL command
            /// </summary>
            public const CommandType DefaultSqlCommandType = CommandType.Text;

            /// <summary>
            /// Defines the default caching enable value
            /// </summary>
            public const bool DefaultCachingEnable = false;

            /// <summary>
            /// Defines the default SqlCacheDependencyNeeded value
            /// </summary>
            public const bool DefaultSqlCacheDependencyNeeded = false;

            /// <summary>
            /// Defines the default InitSqlCacheDependency value
            /// </summary>
            public const bool DefaultInitSqlCacheDependency = false;

            /// <summary>
            /// Defines the default maximum size in bytes of the cached image data
            /// </summary>
            public const long DefaultMaxImageSizeToCache = 500 * 1024;

            /// <summary>
            /// Defines the default time in minutes that will be used to expire the cached image data, in case if SQL cache dependency is not
            /// </summary>
            public const int DefaultCachingTimeLimit = 5;

            /// <summary>
            /// Defines the default value for whether the data field used contains image data BLOB
            /// </summary>
            public const bool DefaultSqlImageDataFieldBLOB = true;

            /// <summary>
            /// Defines the default value using image table
            /// </summary>
            public const bool DefaultUseImageTable = true;
        }
    }
}
