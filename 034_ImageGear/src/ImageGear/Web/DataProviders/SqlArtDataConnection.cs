namespace ImageGear.Web.DataProviders
{
  using System.Collections.Generic;
  using System.Data.SqlClient;
  using System.IO;
  using System.Transactions;
  using System.Web.Configuration;
  using ImageGear.Web.DataProviders.Internals;

  /// <summary>
  /// The sql art data connection.
  /// </summary>
  /// <seealso cref="System.Transactions.IEnlistmentNotification" />
  public class SqlArtDataConnection : ArtDataConnection, IEnlistmentNotification
  {
    /// <summary>
    /// A dictionary that contains all modified documents in the current transaction scope.
    /// </summary>
    private Dictionary<string, SqlImageStream> transactedDocumentsData = new Dictionary<string, SqlImageStream>();
    /// <summary>
    /// Opened in the constructor and kept open until Closed, and shared by every document read or
    /// written through this connection.
    /// </summary>
    private SqlConnection sqlConnection;
    private SqlImageDataProvider dataProvider;
    /// <summary>
    /// True between enlisting in an ambient transaction and that transaction's outcome. While true,
    /// document data is tracked per identifier so the outcome can be applied to it.
    /// </summary>
    private bool wasOpenedInTransaction;

    /// <summary>
    /// Initializes a new instance of the <see cref="SqlArtDataConnection" /> class.
    /// </summary>
    /// <param name="dataProvider">The data provider.</param>
    internal SqlArtDataConnection(SqlImageDataProvider dataProvider)
    {
      this.dataProvider = dataProvider;

      // Always null at this point in the constructor, so a connection is always created and opened
      // here.
      if (this.sqlConnection == null)
      {
        this.sqlConnection = new SqlConnection(WebConfigurationManager.ConnectionStrings[dataProvider.SqlImageDataProvider_ArtDataConnectionString].ConnectionString);
        this.sqlConnection.Open();
      }
    }

    /// <summary>
    /// Opens the document.
    /// </summary>
    /// <param name="documentIdentifier">The document identifier.</param>
    /// <returns>
    /// The <see cref="ArtDocumentDataConnection" /> to the document.
    /// </returns>
    public override ArtDocumentDataConnection OpenDocument(string documentIdentifier)
    {
      return new SqlArtDocumentDataConnection(this, documentIdentifier);
    }

    #region IEnlistmentNotification Members

    /// <summary>
    /// Commits the changes.
    /// </summary>
    /// <param name="enlistment">The enlistment.</param>
    public void Commit(Enlistment enlistment)
    {
      // Transacted changes are made permanent only here, after the transaction manager reports
      // success.
      foreach (KeyValuePair<string, SqlImageStream> transactedDocument in this.transactedDocumentsData)
      {
        transactedDocument.Value.Commit();
      }

      ClearTransactionalData();
      // Done is called after the data is cleared, so a later transaction on this connection starts
      // with an empty set.
      enlistment.Done();
    }

    /// <summary>
    /// Discards the changes when the transaction outcome is in doubt.
    /// </summary>
    /// <param name="enlistment">The enlistment.</param>
    public void InDoubt(Enlistment enlistment)
    {
      // An unknown outcome is handled like a rollback: the pending changes are discarded.
      foreach (KeyValuePair<string, SqlImageStream> transactedDocument in this.transactedDocumentsData)
      {
        transactedDocument.Value.Rollback();
      }

      ClearTransactionalData();
      enlistment.Done();
    }

    /// <summary>
    /// Prepares to commit the specified preparing enlistment.
    /// </summary>
    /// <param name="preparingEnlistment">The preparing enlistment.</param>
    public void Prepare(PreparingEnlistment preparingEnlistment)
    {
      // Always votes yes. Nothing is checked or persisted during the prepare phase.
      preparingEnlistment.Prepared();
    }

    /// <summary>
    /// Rollbacks the changes.
    /// </summary>
    /// <param name="enlistment">The enlistment.</param>
    public void Rollback(Enlistment enlistment)
    {
      foreach (KeyValuePair<string, SqlImageStream> transactedDocument in this.transactedDocumentsData)
      {
        transactedDocument.Value.Rollback();
      }

      ClearTransactionalData();
      enlistment.Done();
    }
    #endregion

    /// <summary>
    /// Gets the open document data stream.
    /// </summary>
    /// <param name="documentIdentifier">The document identifier.</param>
    /// <returns>The document data stream.</returns>
    internal Stream GetOpenDocumentDataStream(string documentIdentifier)
    {
      // Enlists in the ambient transaction on first use, so whether data is transacted is decided
      // per call.
      this.OpenTranscationalData();

      SqlImageStream sqlDocumentData;
      if (!this.wasOpenedInTransaction)
      {
        sqlDocumentData = new SqlImageStream(documentIdentifier, false, this.dataProvider, this.sqlConnection);
        return sqlDocumentData.ReadText();
      }
      else
      {
        // One data object per document per transaction, so a read after a write in the same scope
        // sees the pending write.
        if (!this.transactedDocumentsData.TryGetValue(documentIdentifier, out sqlDocumentData))
        {
          sqlDocumentData = new SqlImageStream(documentIdentifier, true, this.dataProvider, this.sqlConnection);
          this.transactedDocumentsData.Add(documentIdentifier, sqlDocumentData);
        }

        return sqlDocumentData.ReadText();
      }
    }

    /// <summary>
    /// Sets the document data stream.
    /// </summary>
    /// <param name="documentIdentifier">The document identifier.</param>
    /// <param name="stream">The stream.</param>
    internal void SetDocumentDataStream(string documentIdentifier, Stream stream)
    {
      this.OpenTranscationalData();

      SqlImageStream sqlDocumentData;
      // Outside a transaction, the write goes straight through a new untransacted data object.
      if (!this.wasOpenedInTransaction)
      {
        sqlDocumentData = new SqlImageStream(documentIdentifier, false, this.dataProvider, this.sqlConnection);
        sqlDocumentData.WriteText(stream);
        return;
      }

      if (!this.transactedDocumentsData.TryGetValue(documentIdentifier, out sqlDocumentData))
      {
        sqlDocumentData = new SqlImageStream(documentIdentifier, true, this.dataProvider, this.sqlConnection);
        this.transactedDocumentsData.Add(documentIdentifier, sqlDocumentData);
      }

      sqlDocumentData.WriteText(stream);
    }

    /// <summary>
    /// Called when the data connection is closed.
    /// </summary>
    protected override void Closed()
    {
      if (this.sqlConnection != null)
      {
        // Pending transacted data is not touched here. Only the SQL connection is released.
        this.sqlConnection.Close();
        this.sqlConnection = null;
      }
    }

    /// <summary>
    /// Clears the transactional data.
    /// </summary>
    private void ClearTransactionalData()
    {
      this.transactedDocumentsData.Clear();
      // Resetting the flag lets the next active transaction enlist this connection again.
      this.wasOpenedInTransaction = false;
    }

    /// <summary>
    /// Opens the transcational data.
    /// </summary>
    private void OpenTranscationalData()
    {
      // If connection was already opened in transaction, or there is no active transaction scope, there is nothing to open here.
      if (this.wasOpenedInTransaction || Transaction.Current == null || Transaction.Current.TransactionInformation.Status != TransactionStatus.Active)
      {
        return;
      }

      // A volatile enlistment takes part in commit and rollback but not in recovery, so pending
      // changes are lost if the process ends mid-transaction.
      Transaction.Current.EnlistVolatile(this, EnlistmentOptions.None);
      this.wasOpenedInTransaction = true;
    }
  }
}
