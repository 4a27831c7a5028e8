/*
 * Shows one page: it holds the page and its annotation page and display settings, including LUT,
 * DICOM, channels, anti-aliasing, resampling, background, layout and orientation. Zoom, scroll and
 * coordinate conversion work against an IImGearScrollableView passed into each call rather than
 * stored. Events report LUT, zoom and scroll changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using ImageGear.Core;

namespace ImageGear.Display
{
	/// <summary>
	/// ComVisible(false) keeps the interface out of COM type export, and the TypeConverter names
	/// its converter for designers.
	/// </summary>
	[TypeConverter(typeof(ImGearPageDisplayConverter))]
	[ComVisible(false)]
	public interface IImGearPageDisplay : ICloneable
	{
		IImGearDICOMDisplaySettings DICOMDisplaySettings { get; set; }

		ImGearMultichannelLUT LUT { get; set; }

		/// <summary>
		/// Takes a colour LUT together with contrast settings, unlike the LUT setter, which takes
		/// only the LUT.
		/// </summary>
		void UpdateLUT(ImGearMultichannelLUT colorLUT, IImGearContrastSettings contrastSettings);

		ImGearDisplayChannels Channels { get; }

		IImGearAntiAlias AntiAliasing { get; }

		IImGearColorAntiAlias ColorAntiAliasing { get; }

		IImGearResample Resampling { get; }

		IImGearBackground Background { get; }

		IImGearLayout Layout { get; }

		ImGearPage Page { get; set; }

		ImGearAnnotationPage ARTPage { get; set; }

		IImGearOrientation Orientation { get; }

		object InternalUseOnly();

		/// <summary>
		/// UpdateZoomFrom applies an ImGearZoomInfo, and GetZoomInfo reads one back for a given
		/// view.
		/// </summary>
		void UpdateZoomFrom(ImGearZoomInfo zoomInfo);

		ImGearZoomInfo GetZoomInfo(IImGearScrollableView pageView);

		void ZoomToRectangle(IImGearScrollableView pageView, ImGearRectangle rect);

		ImGearScrollInfo GetScrollInfo(IImGearScrollableView pageView);

		void UpdateScrollFrom(IImGearScrollableView pageView, ImGearScrollInfo scrollInfo);

		/// <summary>
		/// Returns the ImGearScrollInfo that results from scrolling to the given position.
		/// </summary>
		ImGearScrollInfo ScrollTo(IImGearScrollableView pageView, int positionX, int positionY);

		void HandleScroll(IImGearScrollableView pageView, ImGearScrollBarType scrollBarType, int scrollValue);

		/// <summary>
		/// Both overloads return void, so converted coordinates come back through array, in the
		/// direction mode gives. This one also takes a Graphics.
		/// </summary>
		void ConvertCoordinates(IImGearScrollableView pageView, Graphics graphics, ImGearCoordConvModes mode, Array array);

		void ConvertCoordinates(IImGearScrollableView pageView, ImGearCoordConvModes mode, Array array);

		event EventHandler LUTUpdated;

		event EventHandler PageZoomed;

		event EventHandler PageScrolled;

		event ImGearScrollChangedEventHandler ScrollChanged;
	}
}
