using System.IO;

namespace ImageGear.Web.DataProviders
{
	/// <summary>
	/// This is the document connection for a <see cref="FileImageDataConnection"/> that represents an open connection to an open document.
	/// </summary>
#if !WCF_SERVICES
	internal class FileImageDocumentDataConnection : ImageDocumentDataConnection
	{
		public FileImageDocumentDataConnection(FileImageDataConnection imageDataConnection, string documentIdentifier, string contextData)
			: base(imageDataConnection, documentIdentifier, contextData)
		{
		}

		/// <summary>
		/// Overridable.  Returns a read-only <see cref="Stream"/> that represents image data.
		/// </summary>
		/// <returns>An <see cref="Stream"/> that represents image data.</returns>
		public override Stream Read()
		{
			var connection = ImageDataConnection as FileImageDataConnection;
			return connection.OpenStream(DocumentIdentifier);
		}

		/// <summary>
		/// Overridable.  This will be used to write to an <see cref="ImageDocumentDataConnection"/>.
		/// </summary>
		public override void Write(Stream stream)
		{
			var connection = ImageDataConnection as FileImageDataConnection;
			connection.WriteStream(DocumentIdentifier, stream);
		}

		/// <summary>
		/// Overridable.  This will be used to create a new document for an <see cref="ImageDocumentDataConnection"/>.
		/// </summary>
		public override void Create(Stream stream)
		{
			var connection = ImageDataConnection as FileImageDataConnection;
			connection.CreateStream(DocumentIdentifier, stream);
		}

		protected override void Closed()
		{
		}
	}
#endif
}
