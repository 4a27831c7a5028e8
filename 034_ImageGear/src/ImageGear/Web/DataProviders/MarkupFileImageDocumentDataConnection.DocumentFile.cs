/*
 * Forwards reads and writes of one document's stream to the file image data connection that opened
 * it, passing along the document identifier given at construction.
 */
using System.Collections.Specialized;
using System.IO;

namespace ImageGear.Web.DataProviders
{
	class MarkupFileImageDocumentDataConnection : MarkupImageDocumentDataConnection
	{
		public MarkupFileImageDocumentDataConnection(MarkupFileImageDataConnection imageDataConnecton, string documentIdentifier, NameValueCollection connectionContextData) : base(imageDataConnecton, documentIdentifier, connectionContextData)
		{
		}

		public override Stream Read()
		{
			var fidc = ImageDataConnection as MarkupFileImageDataConnection;

			return fidc.Read(DocumentIdentifier);
		}

		public override void Write(Stream stream)
		{
			var fidc = ImageDataConnection as MarkupFileImageDataConnection;

			fidc.Write(DocumentIdentifier, stream);
		}

		/// <summary>
		/// Creation takes the same Write call as an update, so this connection passes no separate
		/// create mode.
		/// </summary>
		public override void Create(Stream stream)
		{
			var fidc = ImageDataConnection as MarkupFileImageDataConnection;

			fidc.Write(DocumentIdentifier, stream);
		}

		protected override void Closed()
		{
		}
	}
}
