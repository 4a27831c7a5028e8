/*
 * An aspect-ratio value and a Fixed flag, with property-change notification.
 */
using System.ComponentModel;

namespace ImageGear.Display
{
	public interface IImGearAspectRatio : IImGearDisplayObject, INotifyPropertyChanged
	{
		bool Fixed { get; set; }

		double Value { get; set; }
	}
}
