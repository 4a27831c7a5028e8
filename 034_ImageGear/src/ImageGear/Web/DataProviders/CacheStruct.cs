using System;
using System.IO;

namespace ImageGear.Web.DataProviders
{
	/// <summary>
	/// Cache struct wrapper.
	/// </summary>
	internal sealed class CacheStruct
	{
		private bool _opened;
		private string _filename;
		private string _folder;
		private string _filepath;
		private FileStream _fileStream;
		private Stream _stream;

		/// <summary>
		/// Initializes a new instance of the <see cref="ImageGear.Web.DataProviders.CacheStruct"/> class.
		/// </summary>
		/// <param name="filename">Filename.</param>
		/// <param name="opened">the stream is opened.</param>
		/// <param name="folder">Folder.</param>
		internal CacheStruct(string filename, bool opened, string folder)
		{
			_opened = opened;
			_filename = filename;
			_folder = folder;
			_filepath = Path.Combine(_folder, _filename);

			// The check is a string prefix test against the folder path ending with a separator,
			// so a sibling folder whose name extends the folder name does not pass.
			var fullFolder = Path.GetFullPath(_folder);
			if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
			{
				fullFolder += Path.DirectorySeparatorChar;
			}
			if (!Path.GetFullPath(_filepath).StartsWith(fullFolder, StringComparison.Ordinal))
			{
				Logger.Error("CombinedPathError", filename);
				throw new UnauthorizedAccessException(Logger.Messages.GetString("CombinedFilePathError"));
			}
		}

		/// <summary>
		/// Reads the file.
		/// </summary>
		/// <returns>The file.</returns>
		internal Stream ReadFile()
		{
			try
			{
				// use Read only mode so other cachestruct classes can lock
				Lock(LockMode.Read);

				var ms = new MemoryStream();
				// A pending stream that has not been saved takes priority over the file on disk,
				// so readers see the latest written data.
				if (_stream == null)
				{
					// When there is no file and nothing is pending, an empty stream is returned
					// instead of an error.
					if (!File.Exists(_filepath) && _fileStream == null && !_opened)
					{
						ms.Write(new byte[0], 0, 0); // just to generate a 0 bytes file
						ms.Flush();
						ms.Seek(0, SeekOrigin.Begin);

						return ms;
					}

					// _fileStream may be null here if a read lock could not open the file.
					CopyStreamToStream(ms, _fileStream);
				}
				else
				{
					CopyStreamToStream(ms, _stream);
				}

				return ms;
			}
			finally
			{
				Unlock(); // Immediately close the internal file Stream.
			}
		}

		/// <summary>
		/// Reads a pending stream to the file.
		/// </summary>
		/// <param name="stream">The stream to write..</param>
		internal void WriteFile(Stream stream)
		{
			try
			{
				// The close will be executed immediately to save the file.
				Lock(LockMode.Write);

				// The previous pending stream is disposed before being replaced. The stream passed
				// in is now owned by this instance and is disposed after saving.
				if (_stream != null)
				{
					_stream.Dispose();
					_stream = null;
				}

				_stream = stream;

				// Check the need to save this on the cache
				if (!_opened)
				{
					// When the instance is not held open, the data goes to disk right away. An
					// opened instance keeps the stream until Save is called.
					Save();
				}
			}
			finally
			{
				Unlock(); // Immediately close the internal file Stream.
			}
		}

		/// <summary>
		/// Creates the file.
		/// </summary>
		/// <param name="stream">The stream to write.</param>
		internal void CreateFile(Stream stream)
		{
			try
			{
				// The close will be executed immediately to save the file.
				Lock(LockMode.NewWrite);

				if (_stream != null)
				{
					_stream.Dispose();
					_stream = null;
				}

				_stream = stream;

				// Check the need to save this on the cache
				if (!_opened)
				{
					Save();
				}
			}
			finally
			{
				Unlock(); // Immediately close the internal file Stream.
			}
		}

		/// <summary>
		/// Cancels any pending write and close the cache file if it was openned.
		/// </summary>
		internal void CancelWriteCloseFile()
		{
			if (_stream != null)
			{
				_stream.Dispose();
				_stream = null;
			}
			_opened = false;

			// _opened is cleared first so that Unlock actually closes the held file stream.
			Unlock();
		}

		/// <summary>
		/// Copies the stream to stream.
		/// </summary>
		/// <param name="destinationStream">Destination stream.</param>
		/// <param name="sourceStream">Source stream.</param>
		private static void CopyStreamToStream(Stream destinationStream, Stream sourceStream)
		{
			// make sure the streams are at the beginning.
			sourceStream.Seek(0, SeekOrigin.Begin);
			destinationStream.Seek(0, SeekOrigin.Begin);

			// Override of the file data.
			destinationStream.SetLength(0);

			// chunk size is 256 bytes
			var chunckSize = 256;
			var chunck = new byte[chunckSize];

			for (var readed = sourceStream.Read(chunck, 0, chunckSize); readed > 0;
				readed = sourceStream.Read(chunck, 0, chunckSize))
			{
				destinationStream.Write(chunck, 0, readed);
			}

			// make sure the streams reamain at the beginning
			destinationStream.Flush();
			destinationStream.Seek(0, SeekOrigin.Begin);

			sourceStream.Flush();
		}

		/// <summary>
		/// Determines whether a pending stream or the cache file exists.
		/// </summary>
		/// <returns><c>true</c> if a pending stream or the file exists; otherwise, <c>false</c>.</returns>
		internal bool Exists()
		{
			if (_stream == null)
			{
				return File.Exists(_filepath);
			}
			return true;
		}
		/// <summary>
		/// Saves the the pendinf stream to a designated file..
		/// </summary>
		internal void Save()
		{
			if (_stream == null)
			{
				_opened = false;
				Unlock();
				return;
			}
			// _fileStream must be open here, so this assumes Lock already succeeded earlier.
			CopyStreamToStream(_fileStream, _stream);

			_stream.Dispose();
			_stream = null;

			_opened = false;

			Unlock();
		}

		/// <summary>
		/// Locks the file to the logic scope.
		/// NOTE: If the  stream is openned not lock or handling is necessary as long it is true.
		/// </summary>
		private void Lock(LockMode lockMode)
		{
			// If the file is already open then there is no need for lock here.
			if (_fileStream != null)
			{
				return;
			}

			// Retries for about ten seconds while another writer holds the exclusive share. Each
			// IOException waits one second before the next attempt.
			var inittime = DateTime.Now;
			var elapsedtime = DateTime.Now - inittime;

			// Uses TimeSpan.Seconds, the seconds component, rather than TotalSeconds. Waits of a
			// minute or more would reset this value.
			while (elapsedtime.Seconds < 10)
			{
				try
				{
					// with the cache, if it is to keep open the files will be created
					if (_opened || lockMode != LockMode.Read)
					{
						if (lockMode == LockMode.NewWrite)
						{
							_fileStream = new FileStream(_filepath, FileMode.CreateNew,
								FileAccess.Write, FileShare.None);
						}
						else
						{
							_fileStream = new FileStream(_filepath, FileMode.OpenOrCreate,
								FileAccess.ReadWrite, FileShare.None);
						}

						if (_fileStream != null)
						{
							break;
						}
					}
					else
					{
						// A read of a missing file returns without a stream. ReadFile then handles
						// the missing file.
						if (File.Exists(_filepath))
						{
							_fileStream = new FileStream(_filepath, FileMode.Open, FileAccess.Read);
						}
						break;
					}
				}
				catch (IOException e)
				{
					System.Threading.Thread.Sleep(1000);

					if (lockMode == LockMode.NewWrite)
					{
						// Retrying would not help, because the file exists and CreateNew will keep
						// failing.
						throw e;
					}
				}

				elapsedtime = DateTime.Now - inittime;
			}
		}

		/// <summary>
		/// Unlocks the file.
		/// </summary>
		private void Unlock()
		{
			// As close as possible solution that avoids the files from being open for a long time
			if (!_opened)
			{
				if (_fileStream != null)
				{
					_fileStream.Close();
					_fileStream = null;
				}
			}
		}

		internal enum LockMode
		{
			Read,
			Write,
			NewWrite
		}
	}

}
