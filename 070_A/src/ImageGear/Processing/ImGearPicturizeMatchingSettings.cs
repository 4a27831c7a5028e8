/*
 * Holds two public settings, a comparison size and a colour-matching factor, in a mutable value
 * type.
 */
namespace ImageGear.Processing
{
	public struct ImGearPicturizeMatchingSettings
	{
		public int CompareSize;
		public double ColorMatchingFactor;

		/// <summary>
		/// Because this constructor is private, other code gets a zeroed instance from the default
		/// constructor and sets the fields directly. The int factor here widens to double.
		/// </summary>
		private ImGearPicturizeMatchingSettings(int CompareSize, int ColorMatchingFactor)
		{
			this.CompareSize = CompareSize;
			this.ColorMatchingFactor = ColorMatchingFactor;
		}
	}
}
