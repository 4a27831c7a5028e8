using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Transactions;

namespace ImageGear.Web.DataProviders
{
	/// <summary>
	/// This is an open connection to image data stored in files.
	/// </summary>
#if !WCF_SERVICES
	public class FileImageDataConnection
		: ImageDataConnection, IEnlistmentNotification
	{
		internal FileImageDataConnection()
		{
		}

		internal string ImageDocumentsRootPath { get; set; }
		internal bool ImageDocumentIsCached { get; set; }
		internal long MaxImageSizeToCache { get; set; }
		internal int TimeToCache { get; set; }
		Dictionary<string, FileDataDetails> FileDetails = new Dictionary<string, FileDataDetails>();
		DataProviderTrace DataProviderTraceSource = DataProviderTrace.Default;

		/// <summary>
		/// This method will return an <see cref="ImageDocumentDataConnection"/> that represents an open connection to image data.
		/// </summary>
		/// <param name="documentIdentifier">Identifier for the document.</param>
		/// <returns>An <see cref="ImageDocumentDataConnection"/> that represents an open connection to an open document.</returns>
		public override ImageDocumentDataConnection OpenDocument(string documentIdentifier, string contextData)
		{
			return new FileImageDocumentDataConnection(this, documentIdentifier, contextData);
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
			if (String.IsNullOrEmpty(fileName))
			{
				System.Diagnostics.TraceEventType eventLevel = System.Diagnostics.TraceEventType.Error;
				String eventValue = String.Format(CultureInfo.InvariantCulture, StringTable.Get(24474));
				DataProviderTraceSource.TraceEvent(eventLevel, eventValue);
				return null;
			}

			EnsureTransacionEnlistment();

			FileDataDetails fileDetail;
			if (!inProcess)
			{
				string cacheFullFilePath = null;
				if (ImageDocumentIsCached)
				{
					cacheFullFilePath = Path.Combine(ImageDocumentsRootPath, fileName);
					CachedImage imageCache = (CachedImage)System.Web.HttpContext.Current.Cache.Get(cacheFullFilePath);
					if (imageCache != null)
					{
						return new MemoryStream(imageCache.ImageBytes);
					}
				}

				fileDetail = new FileDataDetails(fileName, false, ImageDocumentsRootPath, null);
				Stream imageStream = fileDetail.OpenStream();
				if (ImageDocumentIsCached)
				{
					if (imageStream.Length <= MaxImageSizeToCache)
					{
						CachedImage imageCache = new CachedImage();
						imageCache.ImageBytes = new byte[imageStream.Length];
						imageStream.Read(imageCache.ImageBytes, 0, Convert.ToInt32(imageStream.Length));
						imageStream.Seek(0, SeekOrigin.Begin);
						System.Web.HttpContext.Current.Cache.Insert(
							cacheFullFilePath,
							imageCache,
							null,
							System.Web.Caching.Cache.NoAbsoluteExpiration,
							TimeSpan.FromMinutes(TimeToCache));
					}
				}
				return imageStream;
			}
			else
			{
				if (!FileDetails.TryGetValue(fileName, out fileDetail))
				{
					fileDetail = new FileDataDetails(fileName, true, ImageDocumentsRootPath, null);
					FileDetails.Add(fileName, fileDetail);
				}
				return fileDetail.OpenStream();
			}
		}

		internal void WriteStream(string fileName, Stream streamToSave)
		{
			if (String.IsNullOrEmpty(fileName))
			{
				System.Diagnostics.TraceEventType eventLevel = System.Diagnostics.TraceEventType.Error;
				String eventValue = String.Format(CultureInfo.InvariantCulture, "Document identifier for sending a stream to WriteStream not supplied.");
				DataProviderTraceSource.TraceEvent(eventLevel, eventValue);
				return;
			}

			EnsureTransacionEnlistment();

			FileDataDetails fileDetail;
			if (!inProcess)
			{
				fileDetail = new FileDataDetails(fileName, false, ImageDocumentsRootPath, null);
				fileDetail.SaveFileContents(streamToSave);
				if (ImageDocumentIsCached)
				{
					// the document is no longer valid if it was changed by someone so invalidate the cache if it exists
					string cacheFullFilePath = Path.Combine(ImageDocumentsRootPath, fileName);
					if (System.Web.HttpContext.Current.Cache.Remove(cacheFullFilePath) != null)
					{
						object imageCacheObject = System.Web.HttpContext.Current.Cache.Remove(cacheFullFilePath);
					}
				}
			}
			else
			{
				if (!FileDetails.TryGetValue(fileName, out fileDetail))
				{
					fileDetail = new FileDataDetails(fileName, true, ImageDocumentsRootPath, null);
					FileDetails.Add(fileName, fileDetail);
				}
				fileDetail.SaveFileContents(streamToSave);
				if (ImageDocumentIsCached)
				{
					// the document is no longer valid if it was changed by someone so invalidate the cache if it exists
					string cacheFullFilePath = Path.Combine(ImageDocumentsRootPath, fileName);
					if (System.Web.HttpContext.Current.Cache.Remove(cacheFullFilePath) != null)
					{
						object imageCacheObject = System.Web.HttpContext.Current.Cache.Remove(cacheFullFilePath);
					}
				}
			}

		}

		internal void CreateStream(string fileName, Stream streamToSave)
		{
			EnsureTransacionEnlistment();

			if (String.IsNullOrEmpty(fileName))
			{
				System.Diagnostics.TraceEventType eventLevel = System.Diagnostics.TraceEventType.Error;
				String eventValue = String.Format(CultureInfo.InvariantCulture, "Document identifier for sending a stream to CreateStream not supplied.");
				DataProviderTraceSource.TraceEvent(eventLevel, eventValue);
				return;
			}

			FileDataDetails fileDetail;
			if (!inProcess)
			{
				fileDetail = new FileDataDetails(
						fileName,
						false,
						ImageDocumentsRootPath,
						null);
				fileDetail.CreateFileContents(streamToSave);
				return;
			}

			if (!FileDetails.TryGetValue(fileName, out fileDetail))
			{
				fileDetail = new FileDataDetails(fileName, true, ImageDocumentsRootPath, null);
				FileDetails.Add(fileName, fileDetail);
			}
			fileDetail.CreateFileContents(streamToSave);
		}

		protected override void Closed()
		{
		}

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
