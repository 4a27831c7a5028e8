/*
 * Exposes the attributes of one data-provider XML element as typed properties. Node and SchemaDoc
 * come from the base class. Integer properties read a missing or empty attribute as 0, boolean
 * properties read it as false, and string properties pass values through unchanged. Description
 * formats a few of these values into a multi-line summary, and Clone copies the element into a new
 * provider that shares the same document.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Globalization;

namespace WebConfigEditor.Models
{
    public class SqlDataProvider: DataProvider
    {
        #region Constants
        public const string DefaultClass = "ImageGear.Web.DataProviders.SqlImageDataProvider,";
        #endregion

        #region Constructors
        public SqlDataProvider(IXPathNavigable node, IXPathNavigable document)
            :base(node, document)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Always Sql, whatever the element contains.
        /// </summary>
        public override DataProviderType ProviderType
        {
            get { return DataProviderType.Sql; }
        }

        public int MaximumImageSize
        {
            get
            {
                // Reads the maximumImageSize attribute. A missing or empty value reads as 0, a
                // non-numeric value throws FormatException, and one outside the Int32 range throws
                // OverflowException.
                string attributeValue = GetAttributeValue(Node, "maximumImageSize");
                if (string.IsNullOrEmpty(attributeValue))
                {
                    attributeValue = "0";
                }
                return int.Parse(attributeValue, CultureInfo.CurrentCulture);
            }
            set
            {
                // Invariant formatting writes plain digits, so 1048576 is stored as "1048576". The
                // getter reads that as 1048576 in any culture.
                string attributeValue = value.ToString(CultureInfo.InvariantCulture);
                SetAttributeValue(Node, "maximumImageSize", attributeValue);
            }
        }

        public int CacheTimeLimit
        {
            get
            {
                // Uses the same fallback and parsing as MaximumImageSize. An empty cacheTimeLimit
                // reads as 0.
                string attributeValue = GetAttributeValue(Node, "cacheTimeLimit");
                if (string.IsNullOrEmpty(attributeValue))
                {
                    attributeValue = "0";
                }
                return int.Parse(attributeValue, CultureInfo.CurrentCulture);
            }
            set
            {
                string attributeValue = value.ToString(CultureInfo.InvariantCulture);
                SetAttributeValue(Node, "cacheTimeLimit", attributeValue);
            }
        }

        public bool IsCachingEnabled
        {
            get
            {
                // A missing or empty value reads as false. bool.Parse accepts "true" or "false" in
                // any case and throws FormatException on any other text.
                string attributeValue = GetAttributeValue(Node, "isCachingEnabled");
                if (string.IsNullOrEmpty(attributeValue))
                {
                    attributeValue = "false";
                }
                return bool.Parse(attributeValue);
            }
            set
            {
                // Writes "True" or "False", which the getter reads back because the parse ignores
                // case.
                string attributeValue = value.ToString(CultureInfo.InvariantCulture);
                SetAttributeValue(Node, "isCachingEnabled", attributeValue);
            }
        }

        public string ConnectionStringName
        {
            // The string properties from here on read and write their attributes directly, with no
            // default substituted and no validation of the text.
            get { return GetAttributeValue(Node, "connectionStringName"); }
            set { SetAttributeValue(Node, "connectionStringName", value); }
        }

        public string SqlCommand
        {
            get { return GetAttributeValue(Node,"sqlCommand"); }
            set { SetAttributeValue(Node,"sqlCommand", value); }
        }

        public string SqlCommandType
        {
            get { return GetAttributeValue(Node, "sqlCommandType"); }
            set { SetAttributeValue(Node, "sqlCommandType", value); }
        }

        public string SqlParameter
        {
            get { return GetAttributeValue(Node, "sqlParameter"); }
            set { SetAttributeValue(Node, "sqlParameter", value); }
        }

        public string SqlInsertCommand
        {
            get { return GetAttributeValue(Node, "sqlInsertCommand"); }
            set { SetAttributeValue(Node, "sqlInsertCommand", value); }
        }

        public string SqlInsertCommandType
        {
            get { return GetAttributeValue(Node, "sqlInsertCommandType"); }
            set { SetAttributeValue(Node, "sqlInsertCommandType", value); }
        }

        public string SqlImageDataParameter
        {
            get { return GetAttributeValue(Node, "sqlImageDataParameter"); }
            set { SetAttributeValue(Node, "sqlImageDataParameter", value); }
        }

        public string SqlImageDataField
        {
            get { return GetAttributeValue(Node, "sqlImageDataField"); }
            set { SetAttributeValue(Node, "sqlImageDataField", value); }
        }

        public bool IsSqlImageDataFieldBlobEnabled
        {
            get
            {
                // Uses the same fallback to false and the same parse rules as IsCachingEnabled.
                string attributeValue = GetAttributeValue(Node, "isSqlImageDataFieldBlobEnabled");
                if (string.IsNullOrEmpty(attributeValue))
                {
                    attributeValue = "false";
                }
                return bool.Parse(attributeValue);
            }
            set
            {
                string attributeValue = value.ToString(CultureInfo.InvariantCulture);
                SetAttributeValue(Node, "isSqlImageDataFieldBlobEnabled", attributeValue);
            }
        }

        public int ParameterKeyLength
        {
            get
            {
                // Uses the same fallback to 0 and the same Int32 parse rules as MaximumImageSize.
                string attributeValue = GetAttributeValue(Node, "parameterKeyLength");
                if (string.IsNullOrEmpty(attributeValue))
                {
                    attributeValue = "0";
                }
                return int.Parse(attributeValue, CultureInfo.CurrentCulture);
            }
            set
            {
                string attributeValue = value.ToString(CultureInfo.InvariantCulture);
                SetAttributeValue(Node, "parameterKeyLength", attributeValue);
            }
        }

        public string ParameterKeySqlDatabaseType
        {
            // Stored as free text. Nothing here checks it against a list of database types.
            get { return GetAttributeValue(Node, "parameterKeySqlDatabaseType"); }
            set { SetAttributeValue(Node, "parameterKeySqlDatabaseType", value); }
        }

        public bool IsSqlCacheDependencyRequired
        {
            get
            {
                // A missing or empty value reads as false, and any text other than true or false
                // throws FormatException.
                string attributeValue = GetAttributeValue(Node, "isSqlCacheDependencyRequired");
                if (string.IsNullOrEmpty(attributeValue))
                {
                    attributeValue = "false";
                }
                return bool.Parse(attributeValue);
            }
            set
            {
                string attributeValue = value.ToString(CultureInfo.InvariantCulture);
                SetAttributeValue(Node, "isSqlCacheDependencyRequired", attributeValue);
            }
        }

        public bool DoInitSqlCacheDependency
        {
            get
            {
                // Uses the same fallback and parsing as the other boolean properties on this
                // element.
                string attributeValue = GetAttributeValue(Node, "doInitSqlCacheDependency");
                if (string.IsNullOrEmpty(attributeValue))
                {
                    attributeValue = "false";
                }
                return bool.Parse(attributeValue);
            }
            set
            {
                string attributeValue = value.ToString(CultureInfo.InvariantCulture);
                SetAttributeValue(Node, "doInitSqlCacheDependency", attributeValue);
            }
        }

        public string ArtConnectionStringName
        {
            // The art-prefixed properties are attributes of the same element as the ones above.
            get { return GetAttributeValue(Node, "artConnectionStringName"); }
            set { SetAttributeValue(Node, "artConnectionStringName", value); }
        }

        public string ArtReadCommand
        {
            get { return GetAttributeValue(Node, "artReadCommand"); }
            set { SetAttributeValue(Node, "artReadCommand", value); }
        }

        public string ArtReadCommandType
        {
            get { return GetAttributeValue(Node, "artReadCommandType"); }
            set { SetAttributeValue(Node, "artReadCommandType", value); }
        }

        public string ArtUpdateCommand
        {
            get { return GetAttributeValue(Node, "artUpdateCommand"); }
            set { SetAttributeValue(Node, "artUpdateCommand", value); }
        }

        public string ArtUpdateParameter
        {
            get { return GetAttributeValue(Node, "artUpdateParameter"); }
            set { SetAttributeValue(Node, "artUpdateParameter", value); }
        }

        public string ArtUpdateCommandType
        {
            get { return GetAttributeValue(Node, "artUpdateCommandType"); }
            set { SetAttributeValue(Node, "artUpdateCommandType", value); }
        }

        public string ArtDataField
        {
            get { return GetAttributeValue(Node, "artDataField"); }
            set { SetAttributeValue(Node, "artDataField", value); }
        }

        public int ArtFieldParameterLength
        {
            get
            {
                // A missing or empty value reads as 0. For example, artFieldParameterLength="256"
                // reads as 256.
                string attributeValue = GetAttributeValue(Node, "artFieldParameterLength");
                if (string.IsNullOrEmpty(attributeValue))
                {
                    attributeValue = "0";
                }
                return int.Parse(attributeValue, CultureInfo.CurrentCulture);
            }
            set
            {
                string attributeValue = value.ToString(CultureInfo.InvariantCulture);
                SetAttributeValue(Node, "artFieldParameterLength", attributeValue);
            }
        }

        public string ArtFieldParameterDatabaseType
        {
            get { return GetAttributeValue(Node, "artFieldParameterDatabaseType"); }
            set { SetAttributeValue(Node, "artFieldParameterDatabaseType", value); }
        }

        public override string Description
        {
            get
            {
                // Starts with a line break, then writes each value on its own indented line. For
                // example, caching on, size 0, limit 0 and connection names a and b give the lines
                // "Caching Enabled: True", "Max Image Size: 0" and "Cache Time Limit: 0", a blank
                // line, then the two connection-name lines ending in "a;" and "b;".
                string value = string.Empty;
                value += Environment.NewLine;
                value += "    Caching Enabled: ";
                // The conditional gives "True" or "False" regardless of culture.
                value += (IsCachingEnabled)?"True":"False";
                value += Environment.NewLine;
                value += "    Max Image Size: ";
                // Current-culture formatting with the default format adds no group separators, so
                // 1048576 appears as "1048576".
                value += MaximumImageSize.ToString(System.Globalization.CultureInfo.CurrentCulture);
                value += Environment.NewLine; 
                value += "    Cache Time Limit: ";
                value += CacheTimeLimit.ToString(System.Globalization.CultureInfo.CurrentCulture);
                value += Environment.NewLine; 
                // The second line break leaves a blank line between the numeric settings and the
                // connection names.
                value += Environment.NewLine;
                // A null name concatenates as an empty string, which gives "Connection String
                // Name: ;".
                value += "    Connection String Name: " + ConnectionStringName + @";";
                value += Environment.NewLine; 
                value += "    Remote Accent Client Connection String Name: " + ArtConnectionStringName + @";";
                value += Environment.NewLine; 
                return value;
            }
        }
        #endregion

        #region Methods
        public override object Clone()
        {
            // XmlNode.Clone makes a deep copy with no parent. Edits through the returned provider
            // don't touch the original element, and the copy is not part of the document tree
            // until it is inserted. The new provider shares the same SchemaDoc.
            SqlDataProvider clonedSqlDataProvider = new SqlDataProvider((Node as XmlNode).Clone(), SchemaDoc);
            
            return clonedSqlDataProvider;
        }
        #endregion
    }
}
