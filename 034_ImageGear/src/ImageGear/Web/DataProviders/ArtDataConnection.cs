using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;

namespace ImageGear.Web.DataProviders
{
	/// <summary>
	/// This is the base data connection for an <see cref="ImageDataProvider"/> that represents an open connection to Art data.
	/// </summary>
	/// <remarks>
	/// This class is only valid if scoped within a try/catch block.
	/// </remarks>
	public abstract class ArtDataConnection : IDisposable
	{
		HashSet<ArtDocumentDataConnection> OpenDocuments = new HashSet<ArtDocumentDataConnection>();

		/// <summary>
		/// Closes the Art Data Connection.
		/// </summary>
		public void Close()
		{
			// Open document connections are tracked so that closing this connection also closes
			// them.
			if (OpenDocuments.Count > 0)
			{
				// Disposing a document removes it from this set, which shrinks Count while the
				// loop still advances i, so some documents can be passed over here; the Dispose
				// call below closes whatever is left.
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
		/// Disposes the Art Data Connection.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Overridable.  Returns an <see cref="ArtDocumentDataConnection"/> that represents an open connection to Art data.
		/// </summary>
		/// <param name="documentIdentifier">Identifier for the document.</param>
		/// <returns>An <see cref="ArtDocumentDataConnection"/> that represents an open connection to an open document.</returns>
		public abstract ArtDocumentDataConnection OpenDocument(string documentIdentifier);

		/// <summary>
		/// Internal virtual to allow a derived <see cref="ArtDataConnection"/> to add and dispose of anything necessary.
		/// </summary>
		/// <param name="disposing"></param>
		internal virtual void Dispose(bool disposing)
		{
			// Iterates over a copy because each document's Dispose removes itself from the set
			// being enumerated.
			foreach (ArtDocumentDataConnection document in OpenDocuments.ToList())
				document.Dispose();
			// Derived cleanup runs only after every open document has been disposed.
			Closed();
		}

		/// <summary>
		/// This method is called by the <see cref="ArtDocumentDataConnection"/> in its Dispose
		/// to clean up any refrences to itself in the parent context.
		/// </summary>
		/// <param name="artDocumentDataConnection">An open document connection to remove from the set.</param>
		internal void RemoveDataConnection(ArtDocumentDataConnection artDocumentDataConnection)
		{
			if (artDocumentDataConnection != null)
			{
				OpenDocuments.Remove(artDocumentDataConnection);
			}
		}

		/// <summary>
		/// This method is called to clean up any references an open document connection might have unclosed.
		/// </summary>
		/// <param name="artDocumentDataConnection">This is what is added to the set of open document connections managed by this connection.</param>
		internal void AddDataConnection(ArtDocumentDataConnection artDocumentDataConnection)
		{
			// A HashSet is used, so adding the same document twice keeps a single entry.
			OpenDocuments.Add(artDocumentDataConnection);
		}
		/// <summary>
		/// Overridable.  Called to allow a derived <see cref="ArtDataConnection"/> to do any necessary cleanup when the
		/// connection is closed.
		/// </summary>
		protected abstract void Closed();
	}
}
