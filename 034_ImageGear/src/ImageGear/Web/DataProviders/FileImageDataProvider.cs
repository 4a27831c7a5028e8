using ImageGear.Core;
using System;
using System.ComponentModel;
using System.Configuration.Provider;
using System.Diagnostics;
using System.Globalization;
using System.IO;
namespace ImageGear.Web.DataProviders
{
	/// <summary>
	/// This is an <see cref="ImageDataProvider"/> that keeps image data and Art data in the file system.
	/// </summary>
#if !WCF_SERVICES
	public class FileImageDataProvider : ImageDataProvider
	{
		/// <summary>
		/// The Name to use for this provider.  This is used by the <see cref="ImageDataProviderManager"/> to
		/// manage multiple providers and map an Identifier to a particular provider.
		/// </summary>
		public override string Name
		{
			get { return "FileImageProvider"; }
		}

		/// <summary>
		/// The Description for this provider for diagnostic purposes.
		/// </summary>
		public override string Description
		{
			get { return "Provider to support a file proxy for the image data service."; }
		}

		/// <summary>
		/// Initializes the provider.
		/// </summary>
		/// <param name="name">The name of this provider.</param>
		/// <param name="config">Configuration values for the provider.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Initialize(string name, System.Collections.Specialized.NameValueCollection config)
		{
			base.Initialize(name, config);

			string storageRootString = config[StorageRootFilePathConfig];
			storageRootFilePath = storageRootString;
			if (!String.IsNullOrEmpty(storageRootString))
			{
				// StorageRootFilePath can be literal or it can map to HttpContext
				if (storageRootString.StartsWith("~", StringComparison.Ordinal))
				{
					try
					{
						storageRootFilePath = System.Web.HttpContext.Current.Request.MapPath(storageRootString);
					}
					catch
					{
						storageRootFilePath = null;
					}
				}
			}
			if (String.IsNullOrEmpty(storageRootFilePath))
			{
				throw new System.Configuration.ConfigurationErrorsException("The StorageRootFilePath is required.");
			}

			// default is to use the same storage root for art
			string artStorageRootString = config[ArtStorageRootFilePathConfig];
			artDataStorageRootPath = String.IsNullOrEmpty(artStorageRootString) ? storageRootFilePath : artStorageRootString;
			if (!String.IsNullOrEmpty(artStorageRootString))
			{
				// ArtStorageRootFilePath can be literal or it can map to HttpContext
				if (artStorageRootString.StartsWith("~", StringComparison.Ordinal))
				{
					try
					{
						artDataStorageRootPath = System.Web.HttpContext.Current.Request.MapPath(artStorageRootString);
					}
					catch
					{
						artDataStorageRootPath = storageRootFilePath;
					}
				}
			}

			string artFormatString = config[ArtStorageNameFormatConfig];
			artDataFileNameFormat = String.IsNullOrEmpty(artFormatString) ? artDataFileNameFormat : artFormatString;
			
			try
			{
				maxImageSizeToCache = config[MaximumCachedImageSizeConfig] == null ? MaxImageSizeToCacheDefault : Convert.ToInt64(config[MaximumCachedImageSizeConfig], System.Globalization.CultureInfo.InvariantCulture) * 1024;
			}
			catch
			{
				maxImageSizeToCache = MaxImageSizeToCacheDefault;
			}

			try
			{
				timeToCache = config[TimeToCacheConfig] == null ? TimeToCacheDefault : Convert.ToInt32(config[TimeToCacheConfig], System.Globalization.CultureInfo.InvariantCulture);
			}
			catch
			{
				timeToCache = TimeToCacheDefault;
			}

			try
			{
				cachingEnabled = Convert.ToBoolean(config[ImageDocumentIsCachedConfig], System.Globalization.CultureInfo.InvariantCulture);
			}
			catch
			{
				cachingEnabled = false;
			}
		}

		/// <summary>
		/// This method will return an <see cref="ImageDataConnection"/> that represents an open connection to image data.
		/// </summary>
		/// <returns>An <see cref="ImageDataConnection"/> that represents an open connection to image data.</returns>
		public override ImageDataConnection OpenImageData()
		{
			return new FileImageDataConnection()
			{
				ImageDocumentsRootPath = storageRootFilePath,
				ImageDocumentIsCached = cachingEnabled,
				TimeToCache = timeToCache,
				MaxImageSizeToCache = maxImageSizeToCache
			};
		}

		/// <summary>
		/// This method will return an <see cref="ArtDataConnection"/> that represents an open connection to Art data.
		/// </summary>
		/// <returns>An <see cref="ArtDataConnection"/> that represents an open connection to Art data.</returns>
		public override ArtDataConnection OpenArtData()
		{
			return new FileArtDataConnection()
			{
				ArtDocumentsRootPath = artDataStorageRootPath,
				ArtDocumentNameFormat = artDataFileNameFormat,
			};
		}

		internal bool DocumentExists(string documentIdentifier)
		{
			return File.Exists(Path.Combine(storageRootFilePath, documentIdentifier));
		}

		internal override string FindIdentifier(string documentIdentifier)
		{
			return documentIdentifier;
		}

		/// <summary>
		///  Provides access to a particular processed version of an Image.
		///  </summary>
		///  <param name="documentIdentifier">Name of file that holds the source image.</param>
		/// <returns>A stream containing the actual image requested.</returns>
		[Obsolete("Please switch to the OpenImageData API")]
		public override Stream GetImage(string documentIdentifier)
		{
			Stream imageStreamToReturn = null;
			if (String.IsNullOrEmpty(documentIdentifier))
			{
				System.Diagnostics.TraceEventType eventLevel = System.Diagnostics.TraceEventType.Error;
				string eventValue = String.Format(CultureInfo.InvariantCulture, "Document identifier for GetImage not supplied.");
				DataProviderTraceSource.TraceEvent(eventLevel, eventValue);
				return null;
			}

			imageStreamToReturn = null;

			string fullFilePath = Path.Combine(storageRootFilePath, documentIdentifier);
			if (!File.Exists(fullFilePath))
			{
				System.Diagnostics.TraceEventType eventLevel = System.Diagnostics.TraceEventType.Error;
				string eventValue = String.Format(CultureInfo.InvariantCulture, "GetImage request read failed for document request: {0}", documentIdentifier);
				DataProviderTraceSource.TraceEvent(eventLevel, eventValue);
				return null;
			}

			try
			{
				if (DataProviderTraceSource != null && DataProviderTraceSource.ShouldTrace(SourceLevels.Information))
				{
					string eventValue = String.Format(CultureInfo.InvariantCulture, "Reading image from file: {0}", fullFilePath);
					DataProviderTraceSource.TraceEvent(eventValue);
				}

				imageStreamToReturn = OpenImageData().OpenDocument(fullFilePath, null).Read();

				if (imageStreamToReturn == null)
				{
					System.Diagnostics.TraceEventType eventLevel = System.Diagnostics.TraceEventType.Error;
					string eventValue = String.Format(CultureInfo.InvariantCulture, "GetImage request read failed for document request: {0}", documentIdentifier);
					DataProviderTraceSource.TraceEvent(eventLevel, eventValue);
					return imageStreamToReturn;
				}

				if (DataProviderTraceSource != null && DataProviderTraceSource.ShouldTrace(SourceLevels.Information))
				{
					string eventValue = String.Format(CultureInfo.InvariantCulture, "Successfully read image from file: {0}", fullFilePath);
					DataProviderTraceSource.TraceEvent(eventValue);
				}
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException("GetImage request read failed for document request: " + documentIdentifier + ".  Error: " + ex.Message);
			}
			return imageStreamToReturn;
		}

		protected string storageRootFilePath;
		protected string artDataStorageRootPath;
		
		protected bool cachingEnabled = false;
		protected string artDataFileNameFormat = ArtDataFileNameFormatDefault;
		protected long maxImageSizeToCache = MaxImageSizeToCacheDefault;
		protected int timeToCache = TimeToCacheDefault;
		DataProviderTrace DataProviderTraceSource = DataProviderTrace.Default;
}
#endif
}
