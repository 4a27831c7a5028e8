namespace ImageGear.Processing
{
	/// <summary>
	/// Describes Picturize distribution settings.
	/// </summary>
	public struct ImGearPicturizeDistributionSettings
	{
		/// <summary>
		/// The number of occurrences of a separate sample pixel.
		/// </summary>
		public int MaxRepeatCount;
	}

	/// <summary>
	/// Describes Picturize mixing settings.
	/// </summary>
	public struct ImGearPicturizeMixingSettings
	{
		/// <summary>
		/// The allow brightness change algorithm modifies the image to account for apparent
		/// changes in brightness (ranges from 0.0 to 1.0).
		/// </summary>
		public double AllowBrightnessChange;
		
		/// <summary>
		/// Allows color mapping.
		/// </summary>
		public double AllowColorChange;

		/// <summary>
		/// An attribute modifies the image to account for apparent changes in detail
		/// or pixels that do not account for brightness or chromatics.
		/// </summary>
		public double AllowPixelsChange;
	}
}
