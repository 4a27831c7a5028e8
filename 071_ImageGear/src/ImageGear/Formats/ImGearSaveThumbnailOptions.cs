namespace ImageGear.Formats
{
	/// <summary>
	/// Represents saving thumbnail options.
	/// This class can't be inherited.
	/// </summary>
	public sealed class ImGearSaveThumbnailOptions
	{
		/// <summary>
		/// Internal constructor: instances are obtained only through ImGearSaveOptions.Thumbnail.
		/// </summary>
		internal ImGearSaveThumbnailOptions()
		{
		}

		/// <summary>
		/// Thumbnail width.
		/// </summary>
		public int Width { get { return width; } set { width = value; } }

		/// <summary>
		/// Thumbnail height.
		/// </summary>
		public int Height { get { return height; } set { height = value; } }

		/// <summary>
		/// Enables or disables thumbnail saving.
		/// </summary>
		public bool Enabled { get { return enabled; } set { enabled = value; } }

		/// <summary>
		/// Indicates whether thumbnails are compressed or not.
		/// </summary>
		public bool Compressed { get { return compressed; } set { compressed = value; } }

		/// <summary>
		/// Thumbnails are off by default; width and height default to 64.
		/// </summary>
		private bool enabled;
		private bool compressed;
		private int width = 64;
		private int height = 64;
	}
}
