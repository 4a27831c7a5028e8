using ImageGear.Core;


namespace ImageGear.Formats
{	
	/// <summary>
	/// Page saving options.
	/// </summary>
	public class ImGearSaveOptions
	{
		/// <summary>
		/// Represents default save options.
		/// </summary>
		internal static readonly ImGearSaveOptions defaultOptions = new ImGearSaveOptions();

		/// <summary>
		/// Created with the options and exposed read-only; callers change its properties rather
		/// than replacing it.
		/// </summary>
		private ImGearSaveThumbnailOptions thumbnailOptions = new ImGearSaveThumbnailOptions();

		/// <summary>
		/// Initializes a new instance of the ImGearSaveOptions class.
		/// </summary>
		public ImGearSaveOptions()
			: base()
		{
		}


		/// <summary>
		/// Represents thumbnail options.
		/// </summary>
		public ImGearSaveThumbnailOptions Thumbnail
		{
			get { return thumbnailOptions; }
		}


		/// <summary>
		/// Gets or sets the convertion mode.
		/// </summary>
		public ImGearRasterConversionModes ConversionMode
		{
			get { return rasterConversionMode; }
			set { rasterConversionMode = value; }
		}

		/// <summary>
		/// Gets or sets value that indicates whether the color profile from the loaded page
		/// should be saved to the file.
		/// 
		/// If true the color profile would be save to the file.
		/// If false the color profile information will be removed from the file.
		/// This option doesn't change the profile.
		/// </summary>
		public bool EmbedColorProfile
		{
			get { return embedColorProfile; }
			set { embedColorProfile = value; }
		}

		/// <summary>
		/// Sets the colorspace of the page to save and how the source data will be interpreted.
		/// 
		/// This colorspace wouldn't be set in the source page. Only in page to save.
		/// This option could be used when page with wrong colorspace is saved.
		/// It also could be used to save the same page in different ways.
		/// </summary>
		public ImGearColorSpaceIDs ForceColorspace
		{
			get { return forceColorspace; }
			set { forceColorspace = value; }
		}

		/// <summary>
		/// Gets the file filters.
		/// </summary>
		public ImGearFileFilters Filters
		{
			get { return filters; }
			set { filters = value; }
		}

		/// <summary>
		/// Exposes the colorProfileSaving field under a different name.
		/// </summary>
		internal bool UseDefaultColorSpace { get { return colorProfileSaving; } set { colorProfileSaving = value; } }

		internal bool KeepMetadata { get { return m_saveMetadata; } set { m_saveMetadata = value; } }

		private bool colorProfileSaving = true;
		private ImGearRasterConversionModes rasterConversionMode = ImGearRasterConversionModes.ANY;
		private bool embedColorProfile = true;
		/// <summary>
		/// Left at the enum's default value unless set.
		/// </summary>
		private ImGearColorSpaceIDs forceColorspace;
		/// <summary>
		/// Null means use the shared default filters.
		/// </summary>
		private ImGearFileFilters filters = null;
		private bool m_saveMetadata = true;
	}
}
