/*
 * Contrast, brightness and gamma as doubles, with no change notification.
 */
namespace ImageGear.Display
{
	public interface IImGearContrastSettings
	{
		double Contrast { get; set; }

		double Brightness { get; set; }

		double Gamma { get; set; }
	}
}
