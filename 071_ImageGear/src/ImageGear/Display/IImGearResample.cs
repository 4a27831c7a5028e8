/*
 * Display resampling method, with property-change notification.
 */
using System.ComponentModel;

namespace ImageGear.Display
{
	public interface IImGearResample : IImGearDisplayObject, INotifyPropertyChanged
	{
		ImGearResampleModes Method { get; set; }
	}
}
