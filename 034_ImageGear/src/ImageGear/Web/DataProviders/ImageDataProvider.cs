using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Configuration.Provider;
using System.IO;

namespace ImageGear.Web.DataProviders
{
	/// <summary>
	/// This is the base class for an <see cref="ImageDataConnection"/> and <see cref="ArtDataConnection"/> with the ability to <see cref="OpenImageData"/> and <see cref="ArtDataConnection.Close"/>.
	/// Derive from this class to make an abstract provider that can then be used to make an access provider.
	/// </summary>
	public abstract class ImageDataProvider : ProviderBase
	{
		/// <summary>
		/// Overridable.  Returns an <see cref="ImageDataConnection"/> that represents an open connection to image data.
		/// </summary>
		/// <returns>An <see cref="ImageDataConnection"/> that represents an open connection to image data.</returns>
		public virtual ImageDataConnection OpenImageData()
		{
			// Providers that do not override this do not support image data; calling it throws.
			throw new NotSupportedException();
		}
		/// <summary>
		/// Overridable.  Returns an <see cref="ArtDataConnection"/> that represents an open connection to Art data.
		/// </summary>
		/// <returns>An <see cref="ArtDataConnection"/> that represents an open connection to Art data.</returns>
		public abstract ArtDataConnection OpenArtData();

		internal virtual string FindIdentifier(string documentIdentifier)
		{
			return documentIdentifier;
		}
		/// <summary>
		///  Provides access to a particular processed version of an Image.
		///  </summary>
		///  <param name="documentIdentifier">File name of the image</param>
		/// <returns>A stream containing the actual image requested.</returns>
		[Obsolete("Please switch to the OpenImageData API")]
		public virtual Stream GetImage(string documentIdentifier)
		{
			Stream stream = null;
			// Uses the configured default provider rather than this instance. Any other provider
			// type results in null.
			var provider = ImageDataProviderManager.DefaultProvider;
			if (provider is ImageDataProvider)
			{
				// The stream is read before the document and connection are disposed, and it is
				// returned after they are disposed.
				using (var connection = (provider as ImageDataProvider).OpenImageData())
				using (var document = connection.OpenDocument(FindIdentifier(documentIdentifier), ParseToken.Create(ParseToken.RuntimeContextDataToken)))
				{
					stream = document.Read();
				}
			}
			else if (provider is MarkupImageDataProvider)
			{
				using (var connection = (provider as MarkupImageDataProvider).OpenImageData(null))
				using (var document = connection.OpenDocument(documentIdentifier, null))
				{
					stream = document.Read();
				}
			}
			return stream;
		}
		#region Provider Configuration XML
		internal const string StorageRootFilePathConfig = "StorageRootFilePath";
		internal const string ArtStorageRootFilePathConfig = "ArtStorageRootFilePath";
		internal const string ArtStorageNameFormatConfig = "ArtStorageNameFormat";
		/// <summary>
		/// The {0} placeholder receives the document identifier.
		/// </summary>
		internal const string ArtDataFileNameFormatDefault = "{0}.art";
		internal const string ImageDocumentIsCachedConfig = "ImageDocumentIsCached";
		/// <summary>
		/// 512 KB in bytes; a configured value is given in KB and multiplied by 1024.
		/// </summary>
		internal const long MaxImageSizeToCacheDefault = 512 * 1024;
		internal const string MaximumCachedImageSizeConfig = "MaximumCachedImageSize";
		internal const int TimeToCacheDefault = 5; // amount of time to cache images in minutes
		internal const string TimeToCacheConfig = "TimeToCache";
        #endregion Provider Configuration XML
    }
}
