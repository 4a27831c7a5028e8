using System;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.IO;
using System.Collections.Generic;
using ImageGear.Web.MarkupLayers;
using ImageGear.ART.XML;

namespace ImageGear.Web.DataProviders
{
	/// <summary>
	/// Markup image data provider, provides an interface to access image and markup data. It also invokes any registered Art Middleware
	/// to add the ability to customize / modify image / art data during server requests. Please check <see cref="ImageGear.Web.DataProviders.MarkupFileImageDataProvider"/>
	/// for an implementation of a MarkupImageDataProvider that uses the physical drive for storage.
	/// </summary>
	public abstract class MarkupImageDataProvider : ProviderBase
	{
		/// <summary>
		/// Configuration Keys used to configure the MarkupImageDataProvider.
		/// </summary>
		public static class ConfigKeys
		{
			/// <summary>
			/// The artMiddleware Key is used to indicate the type name of a registered ArtMiddleware.
			/// </summary>
			public const string ArtMiddleware = "artMiddleware";
		}
		/// <summary>
		/// Opens the image data.
		/// </summary>
		/// <returns>A Markup Image Data Connection.</returns>
		/// <param name="connectionContextData">Contextual data relevant to the connection.</param>
		public abstract MarkupImageDataConnection OpenImageData(NameValueCollection connectionContextData = null);
		/// <summary>
		/// Opens the art data.
		/// </summary>
		/// <returns>A Markup Art Data Connection.</returns>
		/// <param name="connectionContextData">Contextual data relevant to the connection.</param>
		public abstract MarkupArtDataConnection OpenArtData(NameValueCollection connectionContextData = null);

		/// <summary>
		/// Initializes a new instance of <see cref="ImageGear.Web.DataProviders.MarkupImageDataProvider"/> class.
		/// </summary>
		protected MarkupImageDataProvider()
		{
		}

		/// <summary>
		/// Gets the name of the provider.
		/// </summary>
		/// <value>The name of the provider.</value>
		public string ProviderName
		{
			get; private set;
		}

		/// <summary>
		/// Gets the <see cref="System.Collections.Specialized.NameValueCollection"/> settings for the provider.
		/// </summary>
		/// <value>The <see cref="System.Collections.Specialized.NameValueCollection"/> settings for the provider.</value>
		public NameValueCollection ProviderSettings
		{
			get; private set;
		}

		/// <summary>
		/// Gets the art middleware.
		/// </summary>
		/// <value>The art middleware.</value>
		public MarkupArtMiddleware ArtMiddleware
		{
			get; private set;
		}

		#region ProviderBase Overrides

		/// <exclude />
		public override void Initialize(string name, NameValueCollection config)
		{
			base.Initialize(name, config);
			ProviderName = name;
			ProviderSettings = config;

			var artMiddleware = config[ConfigKeys.ArtMiddleware];
			// The middleware is optional. A name that cannot be resolved is logged as fatal and
			// leaves ArtMiddleware null.
			if (artMiddleware != null)
			{
				ArtMiddleware = ImageDataProviderManager.CreateInstanceFromType<MarkupArtMiddleware>(artMiddleware, null);
				if (ArtMiddleware == null)
				{
					Logger.Fatal("ArtMiddlewareConfigurationError", artMiddleware, Name);
				}
			}
		}
		#endregion ProviderBase Overrides

		#region Invokes

		/// <summary>
		/// Invokes the art middleware OnRead callback method.
		/// </summary>
		/// <param name="stream">Stream.</param>
		/// <param name="documentIdentifier">The document Identifier.</param>
		/// <param name="markupLayerRecordId">The markup layer record identifier.</param>
		/// <param name="documentContextData">Document context data.</param>
		public void InvokeArtOnRead(ref Stream stream, string documentIdentifier, string markupLayerRecordId, NameValueCollection documentContextData)
		{
			// Without middleware, the stream is returned unchanged.
			if (ArtMiddleware != null)
			{
				try
				{
					var art = MarkupLayer.StreamToArtDocumentXmlServer(stream);

					try
					{
						ArtMiddleware.OnRead(ref art, documentIdentifier, markupLayerRecordId, documentContextData);
					}
					catch (System.Exception e)
					{
						art = null;
						Logger.Warn("ArtDataProviderError", this.GetType().ToString(), ProviderName, e.Message);
						// The outer catch logs and swallows this rethrow, so callers never see
						// middleware exceptions. The stream is then discarded and the caller
						// receives null.
						throw (e);
					}

					if (art != null)
					{
						// The original stream is disposed and replaced by the reserialized
						// document, so the caller must use the new reference.
						stream.Dispose();
						stream = MarkupLayer.ConvertDocToStream(art);
						}
					else
					{
						// When the middleware sets art to null, the read is vetoed and the caller
						// receives a null stream.
						stream = null;
						Logger.Warn("ArtMiddlewareNonParticipatory_Read", this.GetType().ToString(), ProviderName, documentIdentifier, markupLayerRecordId);
					}
				}
				catch (System.Exception e)
				{
					Logger.Fatal("ArtProviderError", this.GetType().ToString(), ProviderName, e.Message);
					if (stream != null) stream.Dispose();
					stream = null;
				}
			}
		}

		/// <summary>
		/// Invokes the art middleware OnCreate callback method.
		/// </summary>
		/// <param name="stream">Stream.</param>
		/// <param name="documentIdentifier">The document Identifier.</param>
		/// <param name="markupLayerRecordId">The markup layer record identifier.</param>
		/// <param name="documentContextData">Document context data.</param>
		public void InvokeArtOnCreate(ref Stream stream, string documentIdentifier, ref string markupLayerRecordId, NameValueCollection documentContextData)
		{
			if (ArtMiddleware != null)
			{
				try
				{
					var art = MarkupLayer.StreamToArtDocumentXmlServer(stream);

					try
					{
						ArtMiddleware.OnCreate(ref art, documentIdentifier, ref markupLayerRecordId, documentContextData);
					}
					catch (System.Exception e)
					{
						art = null;
						Logger.Warn("ArtDataProviderError", this.GetType().ToString(), ProviderName, e.Message);
						throw (e);
					}

					// The layer is kept only if the middleware keeps both the document and a
					// record id. Clearing either one vetoes the create.
					if (art != null && markupLayerRecordId != null)
					{
						stream.Dispose();
						stream = MarkupLayer.ConvertDocToStream(art);
					}
					else
					{
						stream = null;
					}
				}
				catch (System.Exception e)
				{
					Logger.Fatal("ArtProviderError", this.GetType().ToString(), ProviderName, e.Message);
					if (stream != null) stream.Dispose();
					stream = null;
				}
			}
		}

		/// <summary>
		/// Invokes the art middleware OnUpdate callback method.
		/// </summary>
		/// <param name="stream">Stream.</param>
		/// <param name="documentIdentifier">The document Identifier.</param>
		/// <param name="markupLayerRecordId">The markup layer record identifier.</param>
		/// <param name="documentContextData">Document context data.</param>
		public void InvokeArtOnUpdate(ref Stream stream, string documentIdentifier, string markupLayerRecordId, NameValueCollection documentContextData)
		{
			if (ArtMiddleware != null)
			{
				try
				{
					var art = MarkupLayer.StreamToArtDocumentXmlServer(stream);

					try
					{
						ArtMiddleware.OnUpdate(ref art, documentIdentifier, markupLayerRecordId, documentContextData);
					}
					catch (System.Exception e)
					{
						art = null;
						Logger.Warn("ArtDataProviderError", this.GetType().ToString(), ProviderName, e.Message);
						throw (e);
					}

					if (art != null)
					{
						stream.Dispose();
						stream = MarkupLayer.ConvertDocToStream(art);
					}
					else
					{
						// When art is set to null, the update is vetoed and the caller receives a
						// null stream.
						stream = null;
						Logger.Warn("ArtMiddlewareNonParticipatory_Update", this.GetType().ToString(), ProviderName, documentIdentifier, markupLayerRecordId);
					}
				}
				catch (System.Exception e)
				{
					Logger.Fatal("ArtProviderError", this.GetType().ToString(), ProviderName, e.Message);
					if (stream != null) stream.Dispose();
					stream = null;
				}
			}
		}

		/// <summary>
		/// Invokes the art middleware OnList callback method.
		/// </summary>
		/// <param name="markupLayerList">List of markup layers.</param>
		/// <param name="documentIdentifier">The document Identifier.</param>
		/// <param name="connectionContextData">Connection context data.</param>
		public void InvokeArtOnList(ref List<MarkupLayerInfo> markupLayerList, string documentIdentifier, NameValueCollection connectionContextData)
		{
			if (ArtMiddleware != null)
			{
				try
				{
					// Errors in the middleware are only logged as warnings here. Unlike the other
					// hooks, they never escalate to fatal.
					ArtMiddleware.OnList(ref markupLayerList, documentIdentifier, connectionContextData);
				}
				catch (Exception e)
				{
					markupLayerList = null;

					Logger.Warn("ArtDataProviderListingError", this.GetType().ToString(), ProviderName, documentIdentifier, e.Message);
				}

				// Guarantees that callers never receive a null list. A failed or vetoing
				// middleware produces an empty list.
				if (markupLayerList == null)
				{
					markupLayerList = new List<MarkupLayerInfo>();
				}
			}
		}
		#endregion invokes

		/// <summary>
		/// The image hooks of the document connections (read, write, create). The provider has middleware for art
		/// only (<see cref="ArtMiddleware"/>), so the image stream passes unchanged.
		/// </summary>
		internal void InvokeImageOnRead(ref Stream stream, string documentIdentifier, NameValueCollection documentContextData)
		{
		}

		internal void InvokeImageOnWrite(ref Stream stream, string documentIdentifier, NameValueCollection documentContextData)
		{
		}

		internal void InvokeImageOnCreate(ref Stream stream, string documentIdentifier, NameValueCollection documentContextData)
		{
		}

		/// <summary>
		/// Logs a configuration message of the provider: the error levels as errors, a warning as a warning,
		/// information as information.
		/// </summary>
		internal static void LogMessage(Info.eLevel level, string message)
		{
			switch (level)
			{
				case Info.eLevel.Information:
					TraceLogger.Instance.Information(message);
					break;
				case Info.eLevel.Warning:
					TraceLogger.Instance.Warning(0, message);
					break;
				default:
					TraceLogger.Instance.Error(0, message);
					break;
			}
		}
	}
}
