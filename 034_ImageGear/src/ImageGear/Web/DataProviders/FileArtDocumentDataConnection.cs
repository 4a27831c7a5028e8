using System.IO;

namespace ImageGear.Web.DataProviders
{
	/// <summary>
	/// This is the document connection for a <see cref="FileArtDataConnection"/> that represents an open connection to an open document.
	/// </summary>
#if !WCF_SERVICES
	internal class FileArtDocumentDataConnection : ArtDocumentDataConnection
	{
		public FileArtDocumentDataConnection(FileArtDataConnection artDataConnection, string documentIdentifier)
			: base(artDataConnection, documentIdentifier)
		{
		}

		/// <summary>
		/// Overridable.  Returns a read-only <see cref="Stream"/> that represents image data.
		/// </summary>
		/// <returns>An <see cref="Stream"/> that represents image data (most commonly an .art file).</returns>
		public override Stream Read()
		{
			var connection = ArtDataConnection as FileArtDataConnection;
			return connection.OpenStream(DocumentIdentifier);
		}

		/// <summary>
		/// Overridable.  This will be used to write to an <see cref="FileArtDocumentDataConnection"/>.
		/// </summary>
		public override void Write(Stream stream)
		{
			var connection = ArtDataConnection as FileArtDataConnection;
			connection.WriteStream(DocumentIdentifier, stream);			
		}

		protected override void Closed()
		{
		}
	}
#endif
}
