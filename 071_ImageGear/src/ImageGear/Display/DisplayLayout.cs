using ImageGear.Core;

namespace ImageGear.Display
{
	/// <summary>
	/// Everything one draw of a page works with: the display options (layout, background, anti-aliasing,
	/// resampling, orientation, zoom, scroll modes) and the rectangles worked out for it. The display keeps
	/// one as its defaults and copies it for each draw; CopyFrom copies the option objects, so a copy can be
	/// changed without touching the defaults. The layout's image, device and clip rectangles, where set, give
	/// the image, reference and client rectangles.
	/// </summary>
	internal struct DisplayLayout
	{
		public IGLayout Layout;

		public IGBackground Background;

		public IGAntiAlias AntiAlias;

		public IGColorAntiAlias ColorAntiAlias;

		public IGResample Resample;

		public ImGearOrientation Orientation;

		public ImGearZoomComponentInfo HorizontalZoom;

		public ImGearZoomComponentInfo VerticalZoom;

		public ImGearScrollBarModes HorizontalScroll;

		public ImGearScrollBarModes VerticalScroll;

		/// <summary>The part of the image that is shown.</summary>
		public ImGearRectangle ImageRectangle;

		/// <summary>The rectangle the image is fitted into.</summary>
		public ImGearRectangle ReferenceRectangle;

		/// <summary>The drawing area of the device or view.</summary>
		public ImGearRectangle ClientRectangle;

		public bool DoPrint;

		public ImGearFitModes FitMode
		{
			get { return Layout.FitMode; }
			set { Layout.FitMode = value; }
		}

		/// <summary>The aspect correction of the fit: Fixed, and Value as a width to height multiplier.</summary>
		public IImGearAspectRatio AutoFitMode
		{
			get { return Layout.AspectRatio; }
		}

		public ImGearAlignmentHModes HorizontalAlignment
		{
			get { return Layout.Alignment.Horizontal; }
		}

		public ImGearAlignmentVModes VerticalAlignment
		{
			get { return Layout.Alignment.Vertical; }
		}

		public void Init()
		{
			Layout = new IGLayout();
			Layout.InitToDefault();
			Background = new IGBackground();
			Background.InitToDefault();
			AntiAlias = new IGAntiAlias();
			AntiAlias.InitToDefault();
			ColorAntiAlias = new IGColorAntiAlias();
			ColorAntiAlias.InitToDefault();
			Resample = new IGResample();
			Resample.InitToDefault();
			Orientation = new ImGearOrientation(ImGearOrientationModes.TOP_LEFT);
			HorizontalZoom.Value = 1.0;
			HorizontalZoom.Fixed = false;
			VerticalZoom.Value = 1.0;
			VerticalZoom.Fixed = false;
			HorizontalScroll = ImGearScrollBarModes.SCROLLBAR_AUTO;
			VerticalScroll = ImGearScrollBarModes.SCROLLBAR_AUTO;
			ImageRectangle.Empty();
			ReferenceRectangle.Empty();
			ClientRectangle.Empty();
			DoPrint = false;
		}

		public void CopyFrom(ref DisplayLayout source)
		{
			Init();
			Layout.CopyFrom(source.Layout);
			Background.CopyFrom(source.Background);
			AntiAlias.CopyFrom(source.AntiAlias);
			ColorAntiAlias.CopyFrom(source.ColorAntiAlias);
			Resample.CopyFrom(source.Resample);
			Orientation = new ImGearOrientation(source.Orientation.Value);
			HorizontalZoom = source.HorizontalZoom;
			VerticalZoom = source.VerticalZoom;
			HorizontalScroll = source.HorizontalScroll;
			VerticalScroll = source.VerticalScroll;
			ImageRectangle.CopyFrom(source.Layout.ImageRect.IsEmpty() ? (IImGearRectangle)source.ImageRectangle : source.Layout.ImageRect);
			ReferenceRectangle.CopyFrom(source.Layout.DeviceRect.IsEmpty() ? (IImGearRectangle)source.ReferenceRectangle : source.Layout.DeviceRect);
			ClientRectangle.CopyFrom(source.Layout.ClipRect.IsEmpty() ? (IImGearRectangle)source.ClientRectangle : source.Layout.ClipRect);
			DoPrint = source.DoPrint;
		}
	}

	internal enum ScrollBarSide
	{
		Horizontal,
		Vertical
	}

	/// <summary>What a redraw of the page's images follows from.</summary>
	internal enum DisplayCommand
	{
		Zoom
	}

	/// <summary>How the renderer scales image pixels to the device.</summary>
	internal enum ImageScaleMode
	{
		NearestNeighbor,
		Bilinear
	}
}
