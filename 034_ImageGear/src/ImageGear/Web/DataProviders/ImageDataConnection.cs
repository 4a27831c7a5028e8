using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;

namespace ImageGear.Web.DataProviders
{
	/// <summary>
	/// This is the base data connection for an <see cref="ImageDataProvider"/> that represents an open connection to image data.
	/// </summary>
	/// <remarks>
	/// This class is only valid if scoped within a try/catch block.
	/// </remarks>
	public abstract class ImageDataConnection : IDisposable
	{
		/// <summary>
		/// Tracks the document connections opened through this connection so they can be closed
		/// along with it.
		/// </summary>
		HashSet<ImageDocumentDataConnection> OpenDocuments = new HashSet<ImageDocumentDataConnection>();

		/// <summary>
		/// Closes the Image Data Connection.
		/// </summary>
		public void Close()
		{
			if (OpenDocuments.Count > 0)
			{
				// Each Dispose removes the item from the set, so Count shrinks while i grows and
				// some documents can be skipped here; the Dispose call below handles the rest.
				for (int i = 0; i < OpenDocuments.Count; i++)
				{
					var item = OpenDocuments.ElementAt(i);
					if (item != null)
					{
						item.Dispose();
					}
				}
			}
			this.Dispose();
		}

		/// <summary>
		/// Disposes the Image Data Connection.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Overridable.  Returns an <see cref="ImageDocumentDataConnection"/> that represents an open connection to image data.
		/// </summary>
		/// <param name="documentIdentifier">Identifier for the document.</param>
		/// <returns>An <see cref="ImageDocumentDataConnection"/> that represents an open connection to an open document.</returns>
		public abstract ImageDocumentDataConnection OpenDocument(string documentIdentifier, string contextData);

		/// <summary>
		/// Internal virtual to allow a derived <see cref="ImageDataConnection"/> to add and dispose of anything necessary.
		/// </summary>
		/// <param name="disposing"></param>
		internal virtual void Dispose(bool disposing)
		{
			// Iterates over a copy because each document removes itself from the set while it is
			// disposed.
			foreach (ImageDocumentDataConnection document in OpenDocuments.ToList())
				document.Dispose();
			// Derived cleanup runs only after every open document has been disposed.
			Closed();
		}

		/// <summary>
		/// This method is called by the <see cref="ImageDocumentDataConnection"/> in its Dispose
		/// to clean up any refrences to itself in the parent context.
		/// </summary>
		/// <param name="imageDocumentDataConnection">An open document connection to remove from the set.</param>
		internal void RemoveDataConnection(ImageDocumentDataConnection imageDocumentDataConnection)
		{
			if (imageDocumentDataConnection != null)
			{
				OpenDocuments.Remove(imageDocumentDataConnection);
			}
		}

		/// <summary>
		/// This method is called to clean up any references an open document connection might have unclosed.
		/// </summary>
		/// <param name="imageDocumentDataConnection">This is what is added to the set of open document connections
		/// managed by this connection.</param>
		internal void AddDataConnection(ImageDocumentDataConnection imageDocumentDataConnection)
		{
			// Because this is a set, registering the same document twice has no effect.
			OpenDocuments.Add(imageDocumentDataConnection);
		}
		/// <summary>
		/// Overridable.  Called to allow a derived <see cref="ImageDataConnection"/> to do any necessary cleanup when the
		/// connection is closed.
		/// </summary>
		protected abstract void Closed();
	}
}
