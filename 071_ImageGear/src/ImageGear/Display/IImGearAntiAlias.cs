/*
 * Anti-aliasing method and integer threshold, with property-change notification.
 */
using System.ComponentModel;

namespace ImageGear.Display
{
	public interface IImGearAntiAlias : IImGearDisplayObject, INotifyPropertyChanged
	{
		ImGearAliasModes Method { get; set; }

		int Threshold { get; set; }
	}
}
