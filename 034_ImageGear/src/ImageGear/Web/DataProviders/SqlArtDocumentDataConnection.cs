namespace ImageGear.Web.DataProviders
{
  using System.Data.SqlClient;
  using System.IO;
  using System.Web;
  using System.Web.Caching;
  using ImageGear.Web.Utility;

  /// <summary>
  /// Connection to an art document stored in SQL Server.
  /// </summary>
  /// <seealso cref="ImageGear.Web.DataProviders.ArtDocumentDataConnection" />
  internal class SqlArtDocumentDataConnection : ArtDocumentDataConnection
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SqlArtDocumentDataConnection" /> class.
    /// </summary>
    /// <param name="connection">The art data connection.</param>
    /// <param name="documentIdentifier">The document identifier.</param>
    public SqlArtDocumentDataConnection(SqlArtDataConnection connection, string documentIdentifier)
      : base(connection, documentIdentifier)
    {
    }

    /// <summary>
    /// Reads from the document.
    /// </summary>
    /// <returns>
    /// The <see cref="Stream" /> to read from the document.
    /// </returns>
    public override Stream Read()
    {
      // The base connection must be a SqlArtDataConnection. If it is another type, the "as" cast
      // gives null and this throws NullReferenceException.
      return (ArtDataConnection as SqlArtDataConnection).GetOpenDocumentDataStream(this.DocumentIdentifier);
    }

    /// <summary>
    /// Writes to the document.
    /// </summary>
    /// <param name="stream">The <see cref="Stream" /> to write to the document.</param>
    public override void Write(Stream stream)
    {
      (ArtDataConnection as SqlArtDataConnection).SetDocumentDataStream(this.DocumentIdentifier, stream);
    }

    /// <summary>
    /// Called when stream is closed.
    /// </summary>
    protected override void Closed()
    {
    }
  }
}
