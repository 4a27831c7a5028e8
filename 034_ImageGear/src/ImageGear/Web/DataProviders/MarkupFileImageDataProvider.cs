using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Web;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace ImageGear.Web.DataProviders
{
	/// <summary>
	/// MarkupImageDataProvider that stores image and markup data as files on the file system.
	/// </summary>
	public partial class MarkupFileImageDataProvider : MarkupImageDataProvider
	{
		#region Private Fields

		private string _storageRootPath;
		private string _artStorageRootPath;
		private string _separatorToken;
		private string _artDataFileNameFormat;
		private long _maxImageSizeToCache;
		private int _cachingTimeLimit;
		private bool _cachingEnable;
		private bool _useMarkupIndexFile;
		private bool _useMarkupIndexFileCache;
		private string _markupIndexFileNameFormat;
		private bool _useDirectoryListing;

		private RegexReplacer _artFileNameFormatter;
		private RegexReplacer _indexFileNameFormatter;
		private Regex _filenameFormatArtRegex;
		private Regex _filenameFormatIndexRegex;
		private static Regex _invalidFileNameCharacterRegex;

		#endregion // Private Fields

		#region Initialization

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Initialize(string name, NameValueCollection config)
		{
			// Runs first so the art middleware named in config is resolved before any of the
			// settings below are read.
			base.Initialize(name, config);

			// Defaults are assigned up front, so any key that is missing or fails to parse below
			// keeps its default value.
			ArtDataFileNameFormat = Constants.DefaultArtDataFileNameFormat;
			MaxImageSizeToCache = Constants.DefaultMaxImageSizeToCache;
			CachingTimeLimit = Constants.DefaultCachingTimeLimit;
			CachingEnable = Constants.DefaultCachingEnable;
			UseMarkupIndexFile = Constants.DefaultUseMarkupIndexFile;
			MarkupIndexFileNameFormat = Constants.DefaultMarkupIndexFileNameFormat;
			UseDirectoryListing = Constants.DefaultUseDirectoryListing;
			SeparatorToken = Constants.DefaultSeparatorToken;

			// A path beginning with the virtual path prefix is mapped through the current request.
			// Any other value is used exactly as given.
			var storageRootPath = config[ConfigKeys.StorageRootPath];
			StorageRootPath = storageRootPath;
			if (!String.IsNullOrEmpty(storageRootPath))
			{
				if (storageRootPath.StartsWith(VirtualPathPrefix, StringComparison.Ordinal))
				{
					try
					{
						// This needs a live HttpContext. Without a request, MapPath throws, the
						// path becomes null, and the check below raises a configuration error.
						StorageRootPath = HttpContext.Current.Request.MapPath(storageRootPath);
					}
					catch
					{
						StorageRootPath = null;
					}
				}
			}
			// An empty or unmappable storage root is fatal, because every image path is built from
			// it.
			if (String.IsNullOrEmpty(StorageRootPath))
			{
				throw new ConfigurationErrorsException(Logger.Messages.GetString("StorageRootPathConfigurationError"));
			}

			var artStorageRootPath = config[ConfigKeys.ArtStorageRootPath];
			// When no art root is configured, annotation files share the image storage root.
			ArtStorageRootPath = String.IsNullOrEmpty(artStorageRootPath) ? StorageRootPath : artStorageRootPath;
            if (!String.IsNullOrEmpty(artStorageRootPath))
            {
                if (artStorageRootPath.StartsWith(VirtualPathPrefix, StringComparison.Ordinal))
                {
                    try
                    {
                        ArtStorageRootPath = HttpContext.Current.Request.MapPath(artStorageRootPath);
                    }
                    catch
                    {
                        // Unlike the storage root, an art root that cannot be mapped falls back to
                        // StorageRootPath instead of failing.
                        ArtStorageRootPath = StorageRootPath;
                    }
                }
            }

			var separatorToken = config[ConfigKeys.SeparatorToken];
			SeparatorToken = !String.IsNullOrEmpty(separatorToken) ? separatorToken : Constants.DefaultSeparatorToken;

			var artDataFileNameFormat = config[ConfigKeys.ArtDataFileNameFormat];
			// The separator must already be set at this point, because validation builds and
			// parses a sample name that uses it.
			ArtDataFileNameFormat = String.IsNullOrEmpty(artDataFileNameFormat) ? ArtDataFileNameFormat : artDataFileNameFormat;

			// An invalid format only logs a warning. The provider still starts and keeps using
			// that format.
			if (!ValidateArtDataFileNameFormat(ArtDataFileNameFormat))
			{
				Logger.Warn("ArtDataFileNameFormatWarning");
			}

			try
			{
				// The config value is in kilobytes, so 512 becomes 524288 bytes. When the key is
				// missing, the default is kept.
				MaxImageSizeToCache = config[ConfigKeys.MaxImageSizeToCache] == null ? Constants.DefaultMaxImageSizeToCache : Convert.ToInt64(config[ConfigKeys.MaxImageSizeToCache], System.Globalization.CultureInfo.InvariantCulture) * 1024L; // convert from Kilobytes to Bytes
			}
			catch
			{
				// This default is already in bytes and is not multiplied by 1024.
				MaxImageSizeToCache = Constants.DefaultMaxImageSizeToCache;
			}

			try
			{
				CachingTimeLimit = config[ConfigKeys.CachingTimeLimit] == null ? Constants.DefaultCachingTimeLimit : Convert.ToInt32(config[ConfigKeys.CachingTimeLimit], System.Globalization.CultureInfo.InvariantCulture);
			}
			catch
			{
				CachingTimeLimit = Constants.DefaultCachingTimeLimit;
			}

			try
			{
				CachingEnable = Convert.ToBoolean(config[ConfigKeys.CachingEnable], System.Globalization.CultureInfo.InvariantCulture);
			}
			catch
			{
				CachingEnable = Constants.DefaultCachingEnable;
			}

			// Use MarkupIndexFile
			bool result;
			var useMarkupIndexFileString = config[ConfigKeys.UseMarkupIndexFile];
			if (Boolean.TryParse(useMarkupIndexFileString, out result))
			{
				UseMarkupIndexFile = result;
			}

			var useMarkupIndexFileCacheString = config[ConfigKeys.UseMarkupIndexFileCache];
			// The index file cache is forced off whenever UseMarkupIndexFile is false, whatever
			// the cache key says.
			UseMarkupIndexFileCache = UseMarkupIndexFile && (Boolean.TryParse(useMarkupIndexFileCacheString, out result) ? result : Constants.DefaultUseMarkupIndexFileCache);

			if (!String.IsNullOrEmpty(config[ConfigKeys.MarkupIndexFileNameFormat]))
			{
				MarkupIndexFileNameFormat = config[ConfigKeys.MarkupIndexFileNameFormat];
			}
			if (Boolean.TryParse(config[ConfigKeys.UseDirectoryListing], out result))
			{
				UseDirectoryListing = result;
			}
		}

		#endregion // Initialization

		#region Connections

		/// <inheritdoc />
		public override MarkupImageDataConnection OpenImageData(NameValueCollection connectionContextData = null)
		{
			return new MarkupFileImageDataConnection(this, connectionContextData);
		}

		/// <inheritdoc />
		public override MarkupArtDataConnection OpenArtData(NameValueCollection connectionContextData = null)
		{
			return new MarkupFileArtDataConnection(this, connectionContextData);
		}

		#endregion // Connections

		#region Properties

		/// <summary>
		/// Gets the name of the provider.
		/// </summary>
		/// <value>The name of the provider.</value>
		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string Name
		{
			get { return Logger.Messages.GetString("MarkupFileImageDataProvider_Name"); }
		}

		/// <summary>
		/// Gets the description of the provider.
		/// </summary>
		/// <value>The description of the provider.</value>
		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string Description
		{
			get { return Logger.Messages.GetString("MarkupFileImageDataProvider_Description"); }
		}

		/// <summary>
		/// Gets the Storage Root Path where all the files are loaded if not directive is provided. The StorageRoorPath is read from the configuration.
		/// </summary>
		/// <value>The Storage Root Path for all the documents.</value>
		public string StorageRootPath
		{
			get
			{
				return _storageRootPath;
			}

			private set
			{
				_storageRootPath = value;
			}
		}
		/// <summary>
		/// Gets the Art Storage root path where all the annotation files are loaded if not directive is provided. The ArtStorageRoorPath is read from the configuration.
		/// </summary>
		/// <value>The art storage root path for all the documents.</value>
		public string ArtStorageRootPath
		{
			get
			{
				return _artStorageRootPath;
			}

			private set
			{
				_artStorageRootPath = value;
			}
		}

		/// <summary>
		/// Gets the Separator Token used for the default format naming. The SeparatorToken is read from the configuration.
		/// </summary>
		/// <value>The Separator Token use for the default format naming.</value>
		public string SeparatorToken
		{
			get
			{
				return _separatorToken;
			}

			private set
			{
				_separatorToken = value;
			}
		}

		/// <summary>
		/// Gets the string format to be applied when resolving the art associated with an image. The ArtDataFileNameFormat is read from the configuration.
		/// </summary>
		/// <value>The art data file name format.</value>
		public string ArtDataFileNameFormat
		{
			get
			{
				return _artDataFileNameFormat;
			}

			private set
			{
				_artDataFileNameFormat = value;
			}
		}

		/// <summary>
		/// Gets the size of the max image data that will be cached locally. The MaxImageSizeToCache is read from the configuration.
		/// </summary>
		/// <value>The size of the max image data that will be cached locally.</value>
		public long MaxImageSizeToCache
		{
			get
			{
				return _maxImageSizeToCache;
			}

			private set
			{
				_maxImageSizeToCache = value;
			}
		}

		/// <summary>
		/// Gets the amount of time for which the item should be kept after its last use. 0 means the item will never expire.
		/// Only considered when CachingEnable is turned on. The CachingTimeLimit is read from the configuration.
		/// </summary>
		/// <value>The caching time limit.</value>
		public int CachingTimeLimit
		{
			get
			{
				return _cachingTimeLimit;
			}

			private set
			{
				_cachingTimeLimit = value;
			}
		}
		/// <summary>
		/// Gets whether the Caching is enable or not. The CachingEnable is read from the configuration.
		/// </summary>
		/// <value>If caching is enable.</value>
		public bool CachingEnable
		{
			get
			{
				return _cachingEnable;
			}

			private set
			{
				_cachingEnable = value;
			}
		}

		/// <summary>
		/// Returns whether to check the presence of a collection metadata file to list the contents of the url collection. The UseMarkupIndexFile is read from the configuration.
		/// </summary>
		/// <value>if the Provider should check the presence of a collection metadata file.</value>
		public bool UseMarkupIndexFile
		{
			get
			{
				return _useMarkupIndexFile;
			}

			private set
			{
				_useMarkupIndexFile = value;
			}
		}

		/// <summary>
		/// Returns whether to keep cache of the metadata file to list the contents of the url collection. The UseMarkupIndexFileCache is read from the configuration.
		/// </summary>
		/// <value>if the Provider should keep cache the collection metadata file.</value>
		public bool UseMarkupIndexFileCache
		{
			get
			{
				return _useMarkupIndexFileCache;
			}

			private set
			{
				_useMarkupIndexFileCache = value;
			}
		}

		/// <summary>
		/// Gets the string format to be applied when resolving the metadata file which list the content of the url collection. The MarkupIndexFileNameFormat is read from the configuration.
		/// </summary>
		/// <value>The metadata file name format to list the content of the url collection.</value>
		public string MarkupIndexFileNameFormat
		{
			get
			{
				return _markupIndexFileNameFormat;
			}

			private set
			{
				_markupIndexFileNameFormat = value;
			}
		}

		/// <summary>
		/// Returns whether the Provider should use the directory Listing to list the contents of the url collection if if UseUrlCollectionsFile or invalid/missing Url Collection. The UseDirectoryListing is read from the configuration.
		/// </summary>
		/// <value>if the Provider should use directory listing when getting the contents of the url collection.</value>
		public bool UseDirectoryListing
		{
			get
			{
				return _useDirectoryListing;
			}

			private set
			{
				_useDirectoryListing = value;
			}
		}

		#endregion // Properties

		#region File Naming and formating methods

		/// <summary>
		/// Named tokens in the format are rewritten to positional items and then passed to
		/// String.Format. For example, "{DocID}{Sep}{MarkID}.xml" with "doc", "!" and "2" gives
		/// "doc!2.xml".
		/// </summary>
		internal string FormatArtFileName(string format, string documentId, string markupLayerRecordId)
		{
			// The formatter is built lazily on first use and is not synchronized, so concurrent
			// first calls may each build one.
			if (_artFileNameFormatter == null)
			{
				_artFileNameFormatter = new RegexReplacer()
					.Add(ArtFormatDocIdPattern, FormatItemDocId, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.ECMAScript)
					.Add(ArtFormatSeparatorPattern, FormatItemSeparator, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.ECMAScript)
					.Add(ArtFormatMarkIdPattern, FormatItemMarkId, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.ECMAScript);
			}

			format = format ?? ArtDataFileNameFormat;

			// Braces in a custom format that are not tokens are read by String.Format and can make
			// it throw FormatException.
			return String.Format(_artFileNameFormatter.Replace(format), documentId, SeparatorToken, markupLayerRecordId);
		}

		internal string FormatIndexFileName(string format, string documentId)
		{
			if (_indexFileNameFormatter == null)
			{
				_indexFileNameFormatter = new RegexReplacer()
					.Add(IndexFormatDocIdPattern, FormatItemDocId, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.ECMAScript);
			}

			format = format ?? MarkupIndexFileNameFormat;

			return String.Format(_indexFileNameFormatter.Replace(format), documentId);
		}

		/// <summary>
		/// Turns the name format into a regex with named groups, so one pattern serves both
		/// building names and parsing them.
		/// </summary>
		internal bool ParseFromArtFileName(string format, string filename, out string documentId, out string markupLayerRecordId)
		{
			Regex rx;

			// Only the configured format's regex is cached, and it is compiled. An explicit format
			// builds a new uncompiled regex on every call.
			if (format != null || _filenameFormatArtRegex == null)
			{
				var regexformat = new RegexReplacer()
					.Add(ParseDocIdPattern, ParseDocIdGroupPattern, RegexOptions.IgnoreCase | RegexOptions.ECMAScript)
					.Add(ParseSeparatorPattern, Regex.Escape(SeparatorToken), RegexOptions.IgnoreCase | RegexOptions.ECMAScript)
					.Add(ParseMarkIdPattern, ParseMarkIdGroupPattern, RegexOptions.IgnoreCase | RegexOptions.ECMAScript)
					.Replace(Regex.Escape(format ?? ArtDataFileNameFormat));

				rx = new Regex(Regex.Unescape(regexformat),
					RegexOptions.IgnoreCase | RegexOptions.ECMAScript | (format == null ? RegexOptions.Compiled : RegexOptions.None));

				if (format == null)
				{
					_filenameFormatArtRegex = rx;
				}
			}
			else
			{
				rx = _filenameFormatArtRegex;
			}

			var match = rx.Match(filename);

			// Outputs are cleared before the match check, so a failed match always returns nulls.
			documentId = markupLayerRecordId = null;

			if (match.Success)
			{
				// Each group is optional in the result. A format without MarkID still matches, but
				// markupLayerRecordId stays null.
				if (match.Groups[RegexGroupNameDocId].Success)
				{
					documentId = match.Groups[RegexGroupNameDocId].Value;
				}
				if (match.Groups[RegexGroupNameMarkId].Success)
				{
					markupLayerRecordId = match.Groups[RegexGroupNameMarkId].Value;
				}
			}

			return match.Success;
		}

		internal bool ParseFromIndexFileName(string format, string filename, out string documentId)
		{
			Regex rx;

			// Uses the same caching rule as ParseFromArtFileName: only the default format's regex
			// is kept.
			if (format != null || _filenameFormatIndexRegex == null)
			{
				var regexformat = new RegexReplacer()
					.Add(ParseDocIdPattern, ParseDocIdGroupPattern, RegexOptions.IgnoreCase | RegexOptions.ECMAScript)
					.Replace(Regex.Escape(format ?? MarkupIndexFileNameFormat));

				rx = new Regex(Regex.Unescape(regexformat),
					RegexOptions.IgnoreCase | RegexOptions.ECMAScript | (format == null ? RegexOptions.Compiled : RegexOptions.None));

				if (format == null)
				{
					_filenameFormatIndexRegex = rx;
				}
			}
			else
			{
				rx = _filenameFormatIndexRegex;
			}

			var match = rx.Match(filename);

			documentId = null;

			if (match.Success)
			{
				if (match.Groups[RegexGroupNameDocId].Success)
				{
					documentId = match.Groups[RegexGroupNameDocId].Value;
				}
			}

			return match.Success;
		}

		/// <summary>
		/// Validates for a correct ArtDataFileNameFormat.
		/// </summary>
		/// <returns><c>true</c>, if the format is valid, <c>false</c> otherwise.</returns>
		/// <param name="format">The art data file name format.</param>
		internal bool ValidateArtDataFileNameFormat(string format)
		{
			string documentId, markupLayerRecordId;
			var filename = FormatArtFileName(format, PlaceholderDocId, PlaceholderMarkId);

			if (ParseFromArtFileName(format, filename, out documentId, out markupLayerRecordId))
			{
				if (documentId == PlaceholderDocId && markupLayerRecordId == PlaceholderMarkId)
				{
					var s = new Regex(ArtFileExtensionPatternStart + Regex.Escape(SeparatorToken) + ArtFileExtensionPatternEnd, RegexOptions.ECMAScript)
						.IsMatch(filename);
					return s;
				}
			}

			return false;
		}

		/// <summary>
		/// Determines if the metadata filename format is a match.
		/// </summary>
		/// <returns><c>true</c>, if the format is a match, <c>false</c> otherwise.</returns>
		/// <param name="format">The metadata filename format.</param>
		internal bool IsMatchIndexFileNameFormat(string format)
		{
			string documentId;
			// A sample name is built from the format and then parsed back with the same format.
			return ParseFromIndexFileName(format, FormatIndexFileName(format, PlaceholderDocId), out documentId)
				&& documentId == PlaceholderDocId;
		}

		#endregion // File Naming and formating methods
		#region MarkupProvider Naming and formating public methods

		/// <summary>
		/// Replaces the invalid file name characters with a the replacement string.
		/// </summary>
		/// <returns>The filename with the replacement.</returns>
		/// <param name="filename">The filename.</param>
		/// <param name="replacement">The Replacement string.</param>
		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string ReplaceInvalidFileNameCharacters(string filename, string replacement = "_")
		{
			// The regex is static and shared by all provider instances, and it is built lazily
			// without a lock.
			if (_invalidFileNameCharacterRegex == null)
			{
				// First backslash-escape any regex controls characters in the invalid characters
				// Then collapse the Array of characters into a grouped regex
				var pattern = Path.GetInvalidFileNameChars().Cast<char>()
					.Select(c => Regex.Escape(c.ToString()))
					.Aggregate(String.Empty, (p, c) => (String.IsNullOrEmpty(p) ? String.Empty : p + '|') + c);

				_invalidFileNameCharacterRegex = new Regex(pattern, RegexOptions.Compiled | RegexOptions.ECMAScript);
			}

			// Each invalid character is replaced separately. For example, "a:b" with "_" becomes
			// "a_b" wherever ':' is invalid.
			return _invalidFileNameCharacterRegex.Replace(filename, replacement);
		}
		/// <summary>
		/// Builds a filename that matches the ArtDataFileNameFormat pattern using the inputs <paramref name="documentId"/> and <paramref name="markupLayerRecordId"/>.
		/// </summary>
		/// <returns>A result filename.</returns>
		/// <param name="documentId">The Document Id.</param>
		/// <param name="markupLayerRecordId">The Markup Layer Record Id.</param>
		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string FormatArtFileName(string documentId, string markupLayerRecordId)
		{
			return FormatArtFileName(null, documentId, markupLayerRecordId);
		}

		/// <summary>
		/// Builds a metadata filename that matches the MarkupIndexFileNameFormat pattern using the input <paramref name="documentId"/>.
		/// </summary>
		/// <returns>A result filename.</returns>
		/// <param name="documentId">The Document Id.</param>
		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string FormatMarkupIndexFileName(string documentId)
		{
			return FormatIndexFileName(null, documentId);
		}

		/// <summary>
		/// Parses a filename and extracts Document Id and/or Markup Layer Record Id if found, using the ArtDataFileNameFormat pattern.
		/// </summary>
		/// <returns><c>true</c>, if a matching filename was found, <c>false</c> otherwise.</returns>
		/// <param name="filename">The filename.</param>
		/// <param name="documentId">If found, the contained Document Identifier.</param>
		/// <param name="markupLayerRecordId">If found, the contained Markup Layer Record Identifier.</param>
		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ParseArtFileName(string filename, out string documentId, out string markupLayerRecordId)
		{
			return ParseFromArtFileName(null, filename, out documentId, out markupLayerRecordId);
		}

		/// <summary>
		/// Parses a metadata filename and extracts Document Id if found, using the MarkupIndexFileNameFormat pattern.
		/// </summary>
		/// <returns><c>true</c>, if a matching filename was found, <c>false</c> otherwise.</returns>
		/// <param name="filename">The filename.</param>
		/// <param name="documentId">If found, the contained Document Identifier.</param>
		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ParseMarkupIndexFileName(string filename, out string documentId)
		{
			return ParseFromIndexFileName(null, filename, out documentId);
		}

		#endregion // Markup Provider Naming and formating public methods

		#region Configuration Keys

		/// <summary>
		/// Configuration Keys used to configure the MarkupFileImageDataProvider.
		/// </summary>
		public static class ConfigKeys
		{
			/// <summary>
			/// The storageRootPath Key is used to indicate the base Storage Root Path for all the files.
			/// </summary>
			public const string StorageRootPath = "storageRootPath";
			/// <summary>
			/// The artStorageRootPath Key is used to indicate a different base Storage Root Path for annotation files.
			/// </summary>
			public const string ArtStorageRootPath = "artStorageRootPath";
			/// <summary>
			/// The separatorToken Key is used to indicate the Separator Token used for the default format naming.
			/// </summary>
			public const string SeparatorToken = "separatorToken";
			/// <summary>
			/// The artDataFileNameFormat Key is used to indicate the string format to be applied when resolving the art associated with an image.
			/// </summary>
			public const string ArtDataFileNameFormat = "artDataFileNameFormat";
			/// <summary>
			/// The maxImageSizeToCache Key is used to Indicate the size of the max image data that will be cached locally.
			/// </summary>
			public const string MaxImageSizeToCache = "maxImageSizeToCache";
			/// <summary>
			/// The cachingTimeLimit Key is used to indicate the amount of time for which the item should be kept after its last use. 0 means the item will never expire. Only considered when CachingEnable is turned on.
			/// </summary>
			public const string CachingTimeLimit = "cachingTimeLimit";
			/// <summary>
			/// The cachingEnable Key is used to indicate if Caching is enable or not.
			/// </summary>
			public const string CachingEnable = "cachingEnable";
			/// <summary>
			/// The useMarkupIndexFile Key is used to indicate if the Provider should check the presence of a collection metadata file to list the contents of the url collection.
			/// </summary>
			public const string UseMarkupIndexFile = "useMarkupIndexFile";
			/// <summary>
			/// The useMarkupIndexFileCache Key is used to indicate if the Provider should keep cache of the collection metadata file.
			/// </summary>
			public const string UseMarkupIndexFileCache = "useMarkupIndexFileCache";
			/// <summary>
			/// The markupIndexFileNameFormat Key is used to indicate the string format to be applied when resolving the metadata file which list the content of the url collection.
			/// </summary>
			public const string MarkupIndexFileNameFormat = "markupIndexFileNameFormat";
			/// <summary>
			/// The useDirectoryListing Key is used to indicate if Provider should use the directory Listing to list the contents of the url collection if UseUrlCollectionsFile is disable or invalid/missing Url Collection file.
			/// </summary>
			public const string UseDirectoryListing = "useDirectoryListing";
		}
		/// <summary>
		/// Configuration defaults used when a setting is not specified to configure MarkupFileImageDataProvider.
		/// </summary>
		public static class Constants
		{
			/// <summary>
			/// The default string format to be applied when resolving the art associated with an image is: {DocID}{Sep}{MarkID}.xml. This can be override with the ArtDataFileNameFormat configuration setting.
			/// </summary>
			public const string DefaultArtDataFileNameFormat = "{DocID}{Sep}{MarkID}.xml";
			/// <summary>
			/// The default Separator Token used for the default format naming. The DefaultSeparatorToken is: !. It can be changed with the SeparatorToken configuration setting.
			/// </summary>
			public const string DefaultSeparatorToken = "!";
			/// <summary>
			/// Default size of the max image data that will be cached locally is: 524288. It can be change with the MaxImageSizeToCache configuration setting.
			/// </summary>
			public const long DefaultMaxImageSizeToCache = 524288;
			/// <summary>
			/// Default caching Time Limit is: 5. It can be changed with the CachingTimeLimit configuration setting.
			/// </summary>
			public const int DefaultCachingTimeLimit = 5;
			/// <summary>
			/// Default caching Enable is: false. It can be changed with the CachingEnable configuration setting.
			/// </summary>
			public const bool DefaultCachingEnable = false;
			/// <summary>
			/// Default UseMarkupIndexFile is: true. It can be changed with the UseMarkupIndexFile configuration setting.
			/// </summary>
			public const bool DefaultUseMarkupIndexFile = true;
			/// <summary>
			/// Default UseMarkupIndexFileCache is: true. It can be changed with the UseMarkupIndexFileCache configuration setting.
			/// NOTE: The UseMarkupIndexFile must be enable to use this settings.
			/// </summary>
			public const bool DefaultUseMarkupIndexFileCache = true;
			/// <summary>
			/// Default MarkupIndexFileNameFormat is: {DocID}.layers.json. It can be changed with the MarkupIndexFileNameFormat configuration setting.
			/// </summary>
			public const string DefaultMarkupIndexFileNameFormat = "{DocID}.layers.json";
			/// <summary>
			/// Default UseDirectoryListing is: true. It can be changed with the UseDirectoryListing configuration setting.
			/// </summary>
			public const bool DefaultUseDirectoryListing = true;
		}

		#endregion // Configuration Keys
	}
}
