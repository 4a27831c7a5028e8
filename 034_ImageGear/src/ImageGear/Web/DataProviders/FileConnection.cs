using System.IO;

namespace ImageGear.Web.DataProviders
{
	/// <summary>
	/// The file behind a markup document or markup index, under the names the markup file connections call it
	/// by: <see cref="FileDataDetails"/> (Read is OpenStream, Write is SaveFileContents), without a file name format.
	/// </summary>
	internal class FileConnection : FileDataDetails
	{
		internal FileConnection(string fileName, bool inTransaction, string rootPath)
			: base(fileName, inTransaction, rootPath, null)
		{
		}

		internal Stream Read()
		{
			return OpenStream();
		}

		internal void Write(Stream stream)
		{
			SaveFileContents(stream);
		}
	}

	/// <summary>
	/// The file behind a markup image; raw data is written the same way as the image.
	/// </summary>
	internal class ImageFileConnection : FileConnection
	{
		internal ImageFileConnection(string fileName, bool inTransaction, string rootPath)
			: base(fileName, inTransaction, rootPath)
		{
		}

		internal void WriteRawData(Stream stream)
		{
			SaveFileContents(stream);
		}
	}
}
