namespace ImageGear.Processing.ImageClean
{
	/// <summary>
	/// Defines directions.
	/// </summary>
	public enum ImGearICDirection
	{
		/// <summary>
		/// Horizontal direction.
		/// </summary>
		HORIZONTAL = 1,
		/// <summary>
		/// Vertical direction.
		/// </summary>
		VERTICAL = 2
	}

	/// <summary>
	/// Defines document types.
	/// </summary>
	public enum ImGearICDocumentType
	{
		/// <summary>
		/// Standard document.
		/// </summary>
		STANDARD = 1,
		/// <summary>
		/// Left aligned document.
		/// </summary>
		LEFT_ALIGNED = 2,
		/// <summary>
		/// Right aligned document.
		/// </summary>
		RIGHT_ALIGNED = 3
	}
	
	/// <summary>
	/// Defines ImGearIC units.
	/// </summary>
	public enum ImGearICUnits
	{
		/// <summary>
		/// Pixel, default.
		/// </summary>
		PIXEL = 0,
		/// <summary>
		/// Inch.
		/// </summary>
		INCH = 1,
		/// <summary>
		/// Millimeter.
		/// </summary>
		MM = 2
	}
}
