/*
 * Colour anti-aliasing method and an unsigned quality, with change notification.
 */
using System.ComponentModel;

namespace ImageGear.Display
{
	public interface IImGearColorAntiAlias : IImGearDisplayObject, INotifyPropertyChanged
	{
		ImGearColorAliasModes Method { get; set; }

		uint Quality { get; set; }
	}
}
