namespace ImageGear.Windows.Forms
{
	using System.IO;
	using ImageGear.Core;
	using ImageGear.Formats;
	
	#region Class ImGearFile
	/// <summary>
	/// Represents an ancestor class for working with image files.
	/// This class must be subclassed to load image from file.
	/// </summary>
	public class ImGearFile {
		/// <summary>
		/// This member is used internally. Stores file path to save/load image from file.
		/// </summary>
		public string Path;

		/// <summary>
		/// Creates an instance of ImGearFile class with specified file path. This constructor is protected
		/// because an instance of this class can't be created outside the class. Use its inherited classes instead.
		/// </summary>
		/// <param name="path">A string that represents file path (file name including extension).</param>
		protected ImGearFile(string path){
			// The path is stored as given with no validation; the parameterless subclass
			// constructor passes an empty string.
			this.Path = path;
		}
	}
	#endregion

	#region Class ImGearLocalFile
	/// <summary>
	/// Represents a class for working with image files stored on local file system.
	/// </summary>
	public class ImGearLocalFile : ImGearFile {
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the ImGearLocalFile class with an empty path.
		/// </summary>
		public ImGearLocalFile() : this(string.Empty){}

		/// <summary>
		/// Initializes a new instance of the ImGearLocalFile class using specified path and
		/// file name for new file instance.
		/// </summary>
		/// <param name="path">A string that contains path and file name to save this image file.</param>
		public ImGearLocalFile(string path) : base(path){}

		#endregion

		#region Opening file for reading
		/// <summary>
		/// Opens local file to read.
		/// </summary>
		/// <returns>A FileStream object used for reading only.</returns>
		public FileStream OpenToRead(){
			// FileMode.Open throws if the file is missing. FileShare.Read lets others read but not
			// write while the stream is open. The caller owns and must dispose the returned
			// stream.
			return new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.Read);
		}

		#endregion

		#region Opening file for writing
		/// <summary>
		/// Opens local file to write.
		/// </summary>
		/// <returns>A FileStream object used for reading and writing.</returns>
		/// <remarks>
		/// For existed file: Overwrites some portions of file and does not truncate the rest ones. 
		/// I.e. origin file size is not changed (see documentation for FileMode enumeration).
		/// <para>For new file: Creates new file.</para>
		/// </remarks>
		public FileStream OpenToWrite(){
			// FileShare.None opens the file exclusively until the stream is disposed. If the new
			// content is shorter, the caller must call SetLength to drop the old trailing bytes.
			return new FileStream(Path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
		}
		#endregion
	}
	#endregion
}
