/*
 * Page layout: read-only image, device and clip rectangles, a fit mode and a flag for using image
 * resolution. The aspect-ratio and alignment sub-objects cannot be replaced, only changed through
 * their own setters.
 */
using System.ComponentModel;
using ImageGear.Core;

namespace ImageGear.Display
{
	public interface IImGearLayout : IImGearDisplayObject, INotifyPropertyChanged
	{
		IImGearRectangle ImageRect { get; }

		IImGearRectangle DeviceRect { get; }

		IImGearRectangle ClipRect { get; }

		ImGearFitModes FitMode { get; set; }

		IImGearAspectRatio AspectRatio { get; }

		bool UseImageResolution { get; set; }

		IImGearAlignment Alignment { get; }
	}
}
