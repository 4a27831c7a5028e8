/*
 * Background mode plus a colour object that the property never replaces, with change notification.
 */
using System.ComponentModel;
using ImageGear.Core;

namespace ImageGear.Display
{
	public interface IImGearBackground : IImGearDisplayObject, INotifyPropertyChanged
	{
		ImGearBackgroundModes Mode { get; set; }

		IImGearRGBQuad Color { get; }
	}
}
