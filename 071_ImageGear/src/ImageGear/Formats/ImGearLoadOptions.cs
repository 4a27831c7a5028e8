namespace ImageGear.Formats
{	
	/// <summary>
	/// Page loading options.
	/// </summary>
	public class ImGearLoadOptions
	{
		internal static long DefaultOfficeTimeout
		{
			// In milliseconds: 5 * 60 * 1000 = 300000.
			get { return 5 * 60 * 1000L; } // 5 min.
		}

		/// <summary>
		/// Defines a rectangle of tile(s) to be stitched together.
		/// </summary>
		public ImageGear.Core.ImGearRectangle TilesToStitch
		{
			get { return m_TilesToStitch; }
			set { m_TilesToStitch = value; }
		}

		/// <summary>
		/// Gets or sets the format to use.
		/// </summary>
		public ImGearFormats Format
		{
			get { return m_Format; }
			set { m_Format = value; }
		}


		/// <summary>
		/// Indicates that the thumbnail image of a page should be loaded instead of a main image, if thumbnail exists.
		/// </summary>
		public bool ThumbnailLoading
		{
			get { return m_ThumbnailLoading; }
			set { m_ThumbnailLoading = value; }
		}

		/// <summary>
		/// Gets or sets a value.
		/// 
		/// Defines if the XMP metadata(if any) should be parsed when being loaded.
		/// </summary>
		public bool ParseXMP
		{
			get { return m_parseXMP; }
			set { m_parseXMP = value; }
		}

		/// <summary>
		/// Indicates whether to load a hidden sheet(s) or not.
		/// </summary>
		public bool OfficeLoadHiddenSheets
		{
			get { return officeLoadHiddenSheets; }
			set { officeLoadHiddenSheets = value; }
		}

		/// <summary>
		/// Indicates whether to load a sheet in a Microsoft Office file as single-page or multi-page image.
		/// </summary>
		public bool OfficeLoadSheetAsSinglePage
		{
			get { return officeLoadSheetAsSinglePage; }
			set { officeLoadSheetAsSinglePage = value; }
		}

		/// <summary>
		/// Specifies a time in milliseconds to wait until the handler of a Microsoft Office file will stop its processing
		/// in a case of unhandled error raises on the native level. Default value is 5 minutes.
		/// </summary>
		public long OfficeProcessingTimeout
		{
			get { return officeProcessingTimeout; }
			set { officeProcessingTimeout = value; }
		}

		/// <summary>
		/// Gets the file filters.
		/// </summary>
		public ImGearFileFilters Filters
		{
			get { return filters; }
			set { filters = value; }
		}

		internal bool HasSameOptionsAs(ImGearLoadOptions options)
		{
			// The Office sheet settings and Filters are not compared, so options differing only in
			// those count as the same.
			if (options != null && TilesToStitch.Equals(options.TilesToStitch) && Format == options.Format &&
				ThumbnailLoading == options.ThumbnailLoading && ParseXMP == options.ParseXMP &&
				OfficeProcessingTimeout == options.OfficeProcessingTimeout)
			{
				return true;
			}
			return false;
		}

		private ImGearFormats m_Format = ImGearFormats.UNKNOWN;
		private bool m_ThumbnailLoading = false;
		/// <summary>
		/// Both corners at the origin mark an empty tile rectangle.
		/// </summary>
		private ImageGear.Core.ImGearRectangle m_TilesToStitch = new ImageGear.Core.ImGearRectangle(new ImageGear.Core.ImGearPoint(0, 0), new ImageGear.Core.ImGearPoint(0, 0));
		/// <summary>
		/// Null means use the shared default filters.
		/// </summary>
		private ImGearFileFilters filters = null;
		private bool m_parseXMP = true;
		private bool officeLoadHiddenSheets = true;
		private bool officeLoadSheetAsSinglePage = false;
		private long officeProcessingTimeout = DefaultOfficeTimeout;
	}
}
