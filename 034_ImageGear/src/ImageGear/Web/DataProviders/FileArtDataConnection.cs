using System.Collections.Generic;
using System.IO;
using System.Transactions;

namespace ImageGear.Web.DataProviders
{
	/// <summary>
	/// This is an open connection to Art data stored in files.
	/// </summary>
#if !WCF_SERVICES
	public class FileArtDataConnection
		: ArtDataConnection, IEnlistmentNotification
	{
		internal FileArtDataConnection()
		{
		}

		internal string ArtDocumentsRootPath { get; set; }
		internal string ArtDocumentNameFormat { get; set; }

		/// <summary>
		/// This method will return an <see cref="ArtDocumentDataConnection"/> that represents an open connection to Art data.
		/// </summary>
		/// <param name="documentIdentifier">Identifier for the document.</param>
		/// <returns>An <see cref="ArtDocumentDataConnection"/> that represents an open connection to an open document.</returns>
		public override ArtDocumentDataConnection OpenDocument(string documentIdentifier)
		{
			return new FileArtDocumentDataConnection(this, documentIdentifier);
		}

		#region IEnlistmentNotification Members
		/// <summary>
		/// If this method is called, you must issue a response. This is the last chance the Resource Manager
		/// has to either commit or roll back and end a distributed transaction.
		/// </summary>
		public void Commit(Enlistment enlistment)
		{
			foreach (var kvp in FileDetails)
			{
				kvp.Value.Commit();
			}
			ClearTransaction();
			enlistment.Done();
		}

		/// <summary>
		/// If this method is called, you must issue a response. While a transaction status is in doubt, it is not
		/// possible for the transaction manager associated with the transaction to have any knowledge about its status.
		/// </summary>
		public void InDoubt(Enlistment enlistment)
		{
			foreach (var kvp in FileDetails)
			{
				kvp.Value.Rollback();
			}
			ClearTransaction();
			enlistment.Done();
		}

		/// <summary>
		/// If this method is called, you must issue a response. This is the first chance the Resource Manager
		/// has to either vote in favor or against the proposed value of the transaction parameter.
		/// </summary>
		public void Prepare(PreparingEnlistment preparingEnlistment)
		{
			preparingEnlistment.Prepared();
		}

		/// <summary>
		/// If this method is called, you must issue a response. This allows the Resource Manager to either abort
		/// or rollback and end a distributed transaction.
		/// </summary>
		public void Rollback(Enlistment enlistment)
		{
			foreach (var kvp in FileDetails)
			{
				kvp.Value.Rollback();
			}
			ClearTransaction();
			enlistment.Done();
		}
		#endregion IEnlistmentNotification Members

		internal Stream OpenStream(string fileName)
		{
			EnsureTransacionEnlistment();

			FileDataDetails fileDetail;
			if (!inProcess)
			{
				fileDetail = new FileDataDetails(
					fileName,
					false,
					ArtDocumentsRootPath,
					ArtDocumentNameFormat);
				return fileDetail.OpenStream();
			}
			else
			{
				if (!FileDetails.TryGetValue(fileName, out fileDetail))
				{
					fileDetail = new FileDataDetails(fileName, true, ArtDocumentsRootPath, ArtDocumentNameFormat);
					FileDetails.Add(fileName, fileDetail);
				}
				return fileDetail.OpenStream();
			}
		}

		internal void WriteStream(string fileName, Stream streamToSave)
		{
			EnsureTransacionEnlistment();

			FileDataDetails fileDetail;
			if (!inProcess)
			{
				fileDetail = new FileDataDetails(
					fileName,
					false,
					ArtDocumentsRootPath,
					ArtDocumentNameFormat);
				fileDetail.SaveFileContents(streamToSave);
				return;
			}

			if (!FileDetails.TryGetValue(fileName, out fileDetail))
			{
				fileDetail = new FileDataDetails(fileName, true, ArtDocumentsRootPath, ArtDocumentNameFormat);
				FileDetails.Add(fileName, fileDetail);
			}
			fileDetail.SaveFileContents(streamToSave);
		}

		protected override void Closed()
		{
		}

		Dictionary<string, FileDataDetails> FileDetails = new Dictionary<string, FileDataDetails>();

		void ClearTransaction()
		{
			FileDetails.Clear();
			inProcess = false;
		}

		void EnsureTransacionEnlistment()
		{
			if (inProcess ||
				Transaction.Current == null ||
				Transaction.Current.TransactionInformation.Status != TransactionStatus.Active)
			{
				return;
			}

			Enlistment enlistment = Transaction.Current.EnlistVolatile(this, EnlistmentOptions.None);
			inProcess = true;
		}

		bool inProcess = false;
	}
#endif
}
