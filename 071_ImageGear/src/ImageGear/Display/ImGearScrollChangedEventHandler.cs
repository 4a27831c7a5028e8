/*
 * Signature of the ScrollChanged event handlers on a page display.
 */
namespace ImageGear.Display
{
	public delegate void ImGearScrollChangedEventHandler(object sender, ImGearScrollChangedEventArgs e);
}
