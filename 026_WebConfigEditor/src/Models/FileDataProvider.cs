/*
 * Adds file-storage settings to a provider element, each property reading or writing one of its
 * attributes. Numeric and boolean attributes are parsed on read, where a missing or empty
 * attribute reads as 0 or false. They are written back in invariant form. Description joins the
 * values into the summary text for the provider.
 */
using System.Globalization;
using System.Xml;
using System.Xml.XPath;

namespace WebConfigEditor.Models
{
	public class FileDataProvider : DataProvider
	{
		public FileDataProvider(IXPathNavigable node, IXPathNavigable document) : base(node, document) { }

		public override DataProviderType ProviderType
		{
			get
			{
				return DataProviderType.File;
			}
		}

		public string StorageRootPath
		{
			get
			{
				return GetAttributeValue(Node, "storageRootPath");
			}
			set
			{
				SetAttributeValue(Node, "storageRootPath", value);
			}
		}

		public int MaximumImageSize
		{
			get
			{
				string text = GetAttributeValue(Node, "maximumImageSize");
				if (string.IsNullOrEmpty(text))
				{
					text = "0";
				}
				// Text that is not a whole number makes int.Parse throw FormatException.
				return int.Parse(text, CultureInfo.CurrentCulture);
			}
			set
			{
				string text = value.ToString(CultureInfo.InvariantCulture);
				SetAttributeValue(Node, "maximumImageSize", text);
			}
		}

		public int CacheTimeLimit
		{
			get
			{
				string text = GetAttributeValue(Node, "sourceCacheTimeLimit");
				if (string.IsNullOrEmpty(text))
				{
					text = "0";
				}
				return int.Parse(text, CultureInfo.CurrentCulture);
			}
			set
			{
				string text = value.ToString(CultureInfo.InvariantCulture);
				SetAttributeValue(Node, "sourceCacheTimeLimit", text);
			}
		}

		public bool IsCachingEnabled
		{
			get
			{
				string text = GetAttributeValue(Node, "isCachingEnabled");
				if (string.IsNullOrEmpty(text))
				{
					text = "false";
				}
				// bool.Parse ignores case, so the "True" or "False" the setter writes reads back;
				// any other text throws FormatException.
				return bool.Parse(text);
			}
			set
			{
				string text = value.ToString(CultureInfo.InvariantCulture);
				SetAttributeValue(Node, "isCachingEnabled", text);
			}
		}

		public string ArtStorageRootPath
		{
			get
			{
				return GetAttributeValue(Node, "artStorageRootPath");
			}
			set
			{
				SetAttributeValue(Node, "artStorageRootPath", value);
			}
		}

		public string ArtFileNameFormat
		{
			get
			{
				return GetAttributeValue(Node, "artFileNameFormat");
			}
			set
			{
				SetAttributeValue(Node, "artFileNameFormat", value);
			}
		}

		public override string Description
		{
			get
			{
				string builder = string.Empty;
				builder += "Caching: ";
				// Caching on, size 0 and limit 60 give "Caching: enabled, Maximum Image Size: 0,
				// Cache Limit (seconds): 60", then the two root-path lines.
				builder += (!IsCachingEnabled ? "disabled" : "enabled");
				builder += ", Maximum Image Size: ";
				builder += MaximumImageSize.ToString(CultureInfo.CurrentCulture);
				builder += ", Cache Limit (seconds): ";
				builder += CacheTimeLimit.ToString(CultureInfo.CurrentCulture);
				builder += "\nStorage Root: ";
				builder += StorageRootPath;
				builder += "\nArt Storage Root: ";
				builder += ArtStorageRootPath;
				return builder;
			}
		}

		public override object Clone()
		{
			return new FileDataProvider((Node as XmlNode).Clone(), _document);
		}

		/// <summary>
		/// Ends in a comma, matching the class,assembly form that Class and Assembly split on.
		/// </summary>
		public const string DefaultClass = "ImageGear.Web.DataProviders.FileImageDataProvider,";
	}
}
