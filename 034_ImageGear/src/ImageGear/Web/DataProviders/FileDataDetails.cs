using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace ImageGear.Web.DataProviders
{
	/// <summary>
	/// Holds the file behind a document and the contents waiting to be written to it.
	/// </summary>
	internal class FileDataDetails
	{
		/// <summary>
		/// Read opens an existing file for reading, Write opens or creates it for read/write, and
		/// Create requires that the file not exist yet.
		/// </summary>
		internal enum FileOpenMode
		{
			Read = 0,
			Write = 1,
			Create = 2,
		}

		bool inTransaction;
		string fileName;
		string rootPath;
		string fileNameFormat;
		string fullFilePath;
		FileStream fileStream;
		Stream pendingStream;

		internal FileDataDetails(string fileName, bool inTransaction, string rootPath, string fileNameFormat)
		{
			this.inTransaction = inTransaction;
			this.fileName = fileName;
			this.rootPath = rootPath;
			this.fileNameFormat = fileNameFormat;
		}

		/// <summary>
		/// Returns the pending contents or the contents of the file as a new stream.
		/// </summary>
		internal Stream OpenStream()
		{
			try
			{
				OpenFile(FileOpenMode.Read);
				MemoryStream contents = new MemoryStream();
				// Pending contents that have not yet been committed take precedence over what is
				// on disk, so a reader inside the transaction sees its own writes.
				if (pendingStream != null)
				{
					pendingStream.CopyToNewStream(contents);
				}
				else if (!File.Exists(fullFilePath) && fileStream == null && !inTransaction)
				{
					// A missing file outside a transaction gives an empty stream rather than an
					// error.
					contents.Write(new byte[0], 0, 0);
					contents.Flush();
					contents.Seek(0, SeekOrigin.Begin);
				}
				else
				{
					fileStream.CopyToNewStream(contents);
				}
				return contents;
			}
			finally
			{
				CloseFile();
			}
		}

		/// <summary>
		/// Sets the contents to be written; they are written at once when not in a transaction.
		/// </summary>
		internal void SaveFileContents(Stream stream)
		{
			try
			{
				OpenFile(FileOpenMode.Write);
				if (pendingStream != null)
				{
					// A later write in the same transaction replaces the earlier pending contents;
					// the old stream is disposed, so the caller must not reuse it.
					pendingStream.Dispose();
					pendingStream = null;
				}
				// Ownership of the caller's stream passes here; Commit or Rollback disposes it.
				pendingStream = stream;
				if (!inTransaction)
				{
					Commit();
				}
			}
			finally
			{
				CloseFile();
			}
		}

		/// <summary>
		/// Sets the contents of a new file; they are written at once when not in a transaction.
		/// </summary>
		internal void CreateFileContents(Stream stream)
		{
			try
			{
				OpenFile(FileOpenMode.Create);
				if (pendingStream != null)
				{
					pendingStream.Dispose();
					pendingStream = null;
				}
				pendingStream = stream;
				if (!inTransaction)
				{
					Commit();
				}
			}
			finally
			{
				CloseFile();
			}
		}

		/// <summary>
		/// Discards the pending contents.
		/// </summary>
		internal void Rollback()
		{
			if (pendingStream != null)
			{
				pendingStream.Dispose();
				pendingStream = null;
			}
			inTransaction = false;
			CloseFile();
		}

		/// <summary>
		/// Writes the pending contents to the file.
		/// </summary>
		internal void Commit()
		{
			if (pendingStream != null)
			{
				pendingStream.CopyToNewStream(fileStream);
				pendingStream.Dispose();
				pendingStream = null;
			}
			inTransaction = false;
			CloseFile();
		}

		void OpenFile(FileOpenMode mode)
		{
			string root = rootPath;
			// Both indexing calls need a root of at least two characters; a shorter one throws
			// IndexOutOfRangeException.
			char first = root[0];
			char second = root[1];
			string path;
			// A root that begins with two separators, such as a UNC share, has the file name
			// joined to it without the name format.
			if ((first == Path.DirectorySeparatorChar || first == Path.AltDirectorySeparatorChar)
				&& first != Path.VolumeSeparatorChar && second == Path.DirectorySeparatorChar)
			{
				path = Path.Combine(root, fileName);
			}
			else if (!string.IsNullOrEmpty(fileNameFormat))
			{
				path = Path.Combine(root, string.Format(CultureInfo.InvariantCulture, fileNameFormat, fileName));
			}
			else
			{
				path = Path.Combine(root, fileName);
			}
			// Rejects paths that resolve outside the root after normalization, such as a name like
			// "..\x".
			if (!IsWithinRoot(path, root))
			{
				throw new UnauthorizedAccessException("The requested document is outside of the storage root.");
			}
			fullFilePath = path;

			if (fileStream != null)
			{
				return;
			}

			// keep trying for a while in case the file is locked by another request
			DateTime start = DateTime.Now;
			TimeSpan elapsed = DateTime.Now - start;
			// Retries for about 10 seconds, sleeping one second after each IOException. The check
			// uses TimeSpan.Seconds, which is the seconds component, not the total.
			while (elapsed.Seconds < 10)
			{
				try
				{
					// Transactional reads also open the file exclusively for read/write, so the
					// file stays locked until commit or rollback.
					if (inTransaction || mode != FileOpenMode.Read)
					{
						if (mode != FileOpenMode.Create)
						{
							fileStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
						}
						else
						{
							fileStream = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None);
						}
					}
					else if (File.Exists(path))
					{
						fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
					}
					// A non-transactional read of a missing file leaves fileStream null and
					// returns without retrying.
					return;
				}
				catch (IOException)
				{
					Thread.Sleep(1000);
					// A Create that fails is not retried, because a file that already exists will
					// not stop existing.
					if (mode == FileOpenMode.Create)
					{
						throw;
					}
					elapsed = DateTime.Now - start;
					if (elapsed.Seconds >= 10)
					{
						throw;
					}
				}
			}
		}

		static bool IsWithinRoot(string path, string root)
		{
			string fullRoot = Path.GetFullPath(root);
			if (!fullRoot.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)
				&& !fullRoot.EndsWith(Path.AltDirectorySeparatorChar.ToString(), StringComparison.Ordinal))
			{
				// The trailing separator makes a root like "C:\data" reject "C:\data2\x", which
				// shares the prefix.
				fullRoot += Path.DirectorySeparatorChar;
			}
			string fullPath = Path.GetFullPath(path);
			return fullPath.StartsWith(fullRoot, StringComparison.OrdinalIgnoreCase);
		}

		void CloseFile()
		{
			// Inside a transaction the file is kept open, and locked, until Commit or Rollback
			// clears inTransaction.
			if (!inTransaction && fileStream != null)
			{
				fileStream.Close();
				fileStream = null;
			}
		}
	}
}
