namespace ImageGear.Windows.Controls
{
	/// <summary>
  /// defines enum for display area calculation.
	/// </summary>
	/// <remarks>
	/// The value specifies the area corresponding to mouse interaction.
	/// </remarks>
	public enum ImGearInteractionArea
	{
		/// <summary>
		/// Indicates that the DeviceArea is taken in account for calculations.
		/// </summary>
		Device = 0,
		/// <summary>
		/// Indicates that the ImageArea is taken in account for calculations.
		/// </summary>
		Image = 1
	}
}
