using System;
using System.IO;

namespace ImageGear.Web.DataProviders
{
	/// <summary>
	/// This is the base document connection for an <see cref="ImageDataProvider"/> that represents an open connection to an open document.
	/// </summary>
	/// <remarks>
	/// This class is only valid if scoped within a try/catch block.
	/// </remarks>
	public abstract class ArtDocumentDataConnection : IDisposable
	{
		/// <summary>
		/// Constructor.  This will be called by the derived <see cref="ArtDataConnection"/> when
		/// it is asked to open a document.
		/// </summary>
		/// <param name="artDataConnection">The open data connection.</param>
		/// <param name="documentIdentifier">The document identifier.</param>
		protected ArtDocumentDataConnection(ArtDataConnection artDataConnection, string documentIdentifier)
		{
			// Registers with the parent during construction, so the parent can dispose this
			// document even if the caller never does.
			this.artDataConnection = artDataConnection;
			this.documentIdentifier = documentIdentifier;
			artDataConnection.AddDataConnection(this);
		}
		/// <summary>
		/// The document identifier.
		/// </summary>
		public string DocumentIdentifier
		{
			get { return documentIdentifier; }
		}
		string documentIdentifier;

		/// <summary>
		/// The open data connection.
		/// </summary>
		public ArtDataConnection ArtDataConnection
		{
			get { return artDataConnection; }
		}
		ArtDataConnection artDataConnection;

		/// <summary>
		/// This defers to the Dispose method.
		/// </summary>
		public void Close()
		{
			this.Dispose();
		}

		/// <summary>
		/// Disposes resources.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Internal to allow a derived <see cref="ArtDocumentDataConnection"/> to add and dispose of anything necessary.
		/// </summary>
		/// <remarks>
		/// Internal only.  This method is only called within this assembly by the Dispose methods.
		/// </remarks>
		/// <param name="disposing"></param>
		internal virtual void Dispose(bool disposing)
		{
			// Unregisters from the parent before derived cleanup runs. Disposing twice is
			// harmless, since removal from a set ignores a missing entry, though Closed is still
			// called again.
			artDataConnection.RemoveDataConnection(this);
			Closed();
		}

		/// <summary>
		/// Overridable.  Returns a read-only <see cref="Stream"/> that represents image data.
		/// </summary>
		/// <returns>An <see cref="Stream"/> that represents image data (most commonly an .art file).</returns>
		public abstract Stream Read();

		/// <summary>
		/// Overridable.  This will be used to write to an <see cref="ArtDocumentDataConnection"/> for get and put.
		/// Basically, get/read and put/write.
		/// </summary>
		/// <param name="artDStream">The image stream to be used to write art data.</param>
		public abstract void Write(Stream artDStream);

		/// <summary>
		/// Overridable.  Called to allow a derived <see cref="ArtDocumentDataConnection"/> to do any necessary cleanup when the
		/// connection is closed.
		/// </summary>
		protected abstract void Closed();
	}
}
