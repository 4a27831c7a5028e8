namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Specifies whether color profiles are applied
	/// </summary>
	public enum ImGearColorProfileActivationMode
	{
		/// <summary>
		/// Undefined is zero, so a default-initialised value of this type reads as Undefined, not
		/// Disable.
		/// </summary>
		Undefined = 0,
		Disable = 1,
		Enable = 2
	}

	/// <summary>
	/// Specifies the shape of the magnifier
	/// </summary>
	public enum ImGearMagnifierShapeType
	{
		Rectangle = 0,
		Ellipse = 1
	}

	/// <summary>
	/// Specifies how scroll bar increments are interpreted
	/// </summary>
	public enum ImGearScrollBarIncrementType
	{
		Absolute = 0,
		Relative = 1
	}
}
