using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;

namespace ImageGear.Web.DataProviders
{
	/// <summary>
	/// MarkupImageDataConnection.
	/// </summary>
	public abstract class MarkupImageDataConnection : IDisposable
	{
		#region Private Fields

		private HashSet<MarkupImageDocumentDataConnection> _openDocuments = new HashSet<MarkupImageDocumentDataConnection>();

		#endregion // Private Fields

		#region Constructor

		/// <summary>
		/// Initializes the data connection.
		/// </summary>
		/// <param name="provider">The provider.</param>
		/// <param name="connectionContextData">Connection context data.</param>
		public MarkupImageDataConnection(MarkupImageDataProvider provider, NameValueCollection connectionContextData = null)
		{
			Provider = provider;
			ConnectionContextData = connectionContextData;
		}

		#endregion // Constructor

		#region Properties

		/// <summary>
		/// Gets the provider.
		/// </summary>
		/// <value>The provider.</value>
		public MarkupImageDataProvider Provider
		{
			get; private set;
		}
		/// <summary>
		/// Gets the connection context data.
		/// </summary>
		/// <value>The connection context data.</value>
		public NameValueCollection ConnectionContextData
		{
			get; private set;
		}

		#endregion // Properties

		#region Public Methods

		/// <summary>
		/// Opens the document.
		/// </summary>
		/// <returns>The document.</returns>
		/// <param name="documentIdentifier">Document identifier.</param>
		/// <param name="documentContextData">Document context data.</param>
		public abstract MarkupImageDocumentDataConnection OpenDocument(string documentIdentifier, NameValueCollection documentContextData = null);

		#endregion // Public Methods

		#region Protected Methods

		/// <summary>
		/// Closed the underlying data connection.
		/// </summary>
		protected abstract void Closed();

		#endregion // Protected Methods

		#region Close and Dispose

		/// <summary>
		/// Close this connection and all its open documents.
		/// </summary>
		public void Close()
		{
			// Each document's Dispose may remove it from _openDocuments, which shifts the indexes
			// while this loop runs.
			if (_openDocuments.Count > 0)
			{
				for (int doc = 0; doc < _openDocuments.Count; doc++)
				{
					var current = _openDocuments.ElementAt(doc);
					if (current != null)
					{
						current.Dispose();
					}
		}
			}
		// Dispose then runs again over the documents that remain and calls Closed.
		Dispose();
		}

		/// <summary>
		/// Releases all resource used by the <see cref="ImageGear.Web.DataProviders.MarkupImageDataConnection"/> object.
		/// </summary>
		/// <remarks>Call <see cref="Dispose"/> when you are finished using the <see cref="ImageGear.Web.DataProviders.MarkupImageDataConnection"/>. The <see cref="Dispose"/> method leaves the
		/// <see cref="ImageGear.Web.DataProviders.MarkupImageDataConnection"/> in an unusable state. After calling <see cref="Dispose"/>, you must release all
		/// references to the <see cref="ImageGear.Web.DataProviders.MarkupImageDataConnection"/> so the garbage collector can reclaim the memory that the <see cref="ImageGear.Web.DataProviders.MarkupImageDataConnection"/>
		/// was occupying.</remarks>
		public void Dispose()
		{
			// Dispose of unmanaged resources.
			Dispose(true);
			// Suppress finalization.
			GC.SuppressFinalize(this);
		}

		internal virtual void Dispose(bool disposing)
		{
			// If a document removes itself from the set during Dispose, the enumeration throws
			// InvalidOperationException.
			foreach (var document in _openDocuments)
			{
				document.Dispose();
			}
			Closed();
		}
		#endregion // Close and Dispose

		#region Private Methods

		internal void RemoveOpenDocument(MarkupImageDocumentDataConnection document)
		{
			if (document != null)
			{
				_openDocuments.Remove(document);
			}
		}

		internal void AddOpenDocument(MarkupImageDocumentDataConnection document)
		{
			_openDocuments.Add(document);
		}

		#endregion // Private Methods
	}
}
