/*
 * Horizontal and vertical alignment of a display object, with property-change notification.
 */
using System.ComponentModel;

namespace ImageGear.Display
{
	public interface IImGearAlignment : IImGearDisplayObject, INotifyPropertyChanged
	{
		ImGearAlignmentHModes Horizontal { get; set; }

		ImGearAlignmentVModes Vertical { get; set; }
	}
}
