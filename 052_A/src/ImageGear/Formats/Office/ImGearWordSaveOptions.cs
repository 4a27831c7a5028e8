namespace ImageGear.Formats.Office
{
	/// <summary>
	/// Save optins to export to different word flavours
	/// </summary>
	public class ImGearWordSaveOptions : ImGearSaveOptions
		{
			/// <summary>
			/// Until it is set, this holds the enum's default value.
			/// </summary>
			private ImGearWordFormats m_wordFileFormat;

			/// <summary>
			/// Default ctor
			/// </summary>
			public ImGearWordSaveOptions()
			{
			}// ImGearWordSaveOptions()

			/// <summary>
			/// Gets or sets the Word file format.
			/// </summary>
			public ImGearWordFormats WordFileFormat
			{
				get { return m_wordFileFormat; }
				set { m_wordFileFormat = value; }
			}// WordFileFormat
		} // class ImGearWordSaveOptions

} // namespace ImageGear.Formats.Office
