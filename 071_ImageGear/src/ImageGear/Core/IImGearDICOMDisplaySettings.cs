/*
 * DICOM display settings built around a summary LUT. UpdateDisplaySummaryLUT refreshes it from a
 * DIB and BuildSummaryLUT returns one; there is also an Inverted flag, an update event and Clone.
 */
using System;
using System.ComponentModel;

namespace ImageGear.Core
{
	public interface IImGearDICOMDisplaySettings : INotifyPropertyChanged
	{
		event EventHandler DisplaySummaryLUTUpdated;

		ImGearLUT DisplaySummaryLUT { get; }

		void UpdateDisplaySummaryLUT(ImGearDIB dib);

		ImGearLUT BuildSummaryLUT(ImGearDIB dib);

		bool Inverted { get; set; }

		IImGearDICOMDisplaySettings Clone();
	}
}
