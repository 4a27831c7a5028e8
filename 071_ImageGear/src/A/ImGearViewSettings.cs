/*
 * Holds one view's display settings: layout, anti-aliasing, color anti-aliasing, resampling,
 * background, orientation, per-axis zoom and scroll-bar modes. Initialize creates each settings
 * object and gives it defaults. It must run first, because the interface-typed fields start out
 * null in a default struct, and CopyFrom and the layout-backed properties dereference them.
 * CopyFrom then pulls values from another initialized instance into this instance's own objects.
 * The rectangle, fit-mode, aspect-ratio, resolution and alignment properties all read or write
 * through the layout object.
 */
using ImageGear.Display;
using ImageGear.Core;
using System.Drawing.Design;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using System.ComponentModel.Design;

namespace A
{
	/// <summary>
	/// Assigning one instance to another copies only the references held in the interface-typed
	/// fields, so both copies share the same layout and other settings objects; CopyFrom copies
	/// their contents instead.
	/// </summary>
	internal struct ImGearViewSettings
	{	
		private ImageGear.Display.IImGearLayout layout;
		private ImageGear.Display.IImGearAntiAlias antiAlias;
		private ImageGear.Display.IImGearColorAntiAlias colorAntiAlias;
		private ImageGear.Display.IImGearResample resample;
		private ImageGear.Display.IImGearBackground background;
		private CDB orientation;
		public ImageGear.Display.ImGearZoomComponentInfo ZoomInfoX; 
		public ImageGear.Display.ImGearZoomComponentInfo ZoomInfoY;
		public ImageGear.Display.ImGearScrollBarModes HScrollBarMode;
		public ImageGear.Display.ImGearScrollBarModes VScrollBarMode;

		/// <summary>
		/// Copies into the objects this instance already holds rather than taking the source's
		/// references, so both this instance and the source must have been initialized. Zoom info
		/// and scroll-bar modes are assigned directly.
		/// </summary>
		public  void CopyFrom(ref ImGearViewSettings settings)
		{
			this.layout.CopyFrom(settings.ImGearLayout);
			antiAlias.CopyFrom(settings.ImGearAntiAlias);
			colorAntiAlias.CopyFrom(settings.ImGearColorAntiAlias);
			resample.CopyFrom(settings.ImGearResample);
			background.CopyFrom(settings.ImGearBackground); 
			orientation.Value = settings.Orientation.Value;
			ZoomInfoX = settings.ZoomInfoX;
			ZoomInfoY = settings.ZoomInfoY;
			HScrollBarMode = settings.HScrollBarMode;
			VScrollBarMode = settings.VScrollBarMode;
		} // public void CopyFrom(...)

		public ImageGear.Display.IImGearLayout ImGearLayout 
		{
			get {return layout;}
		} // public ImageGear.Display.IImGearLayout ImGearLayout

		public ImageGear.Display.IImGearAntiAlias ImGearAntiAlias 
		{
			get {return antiAlias;}
		} // public ImageGear.Display.IImGearAntiAlias ImGearAntiAlias
	
		public ImageGear.Display.IImGearColorAntiAlias ImGearColorAntiAlias
		{
			get {return colorAntiAlias;}
		} // public ImageGear.Display.IImGearColorAntiAlias ImGearColorAntiAlias

		public ImageGear.Display.IImGearResample ImGearResample 
		{
			get {return resample;}
		} // public ImageGear.Display.IImGearResample ImGearResample

		public ImageGear.Display.IImGearBackground ImGearBackground 
		{
			get {return background;}
		} // public ImageGear.Display.IImGearBackground ImGearBackground

		public ImageGear.Core.IImGearOrientation Orientation
		{ 
			get { return orientation; }
		} // public ImageGear.Core.IImGearOrientation Orientation

		public ImageGear.Core.IImGearRectangle ImageRect
		{
			// ImageRect, DeviceRect and ClipRect pass straight through to the layout, so reading
			// them before Initialize fails on the null layout.
			get {return layout.ImageRect;}
		} // public ImageGear.Core.IImGearRectangle ImageRect

		public ImageGear.Core.IImGearRectangle DeviceRect
		{
			get {return layout.DeviceRect;}
		} // public ImageGear.Core.IImGearRectangle DeviceRect

		public ImageGear.Core.IImGearRectangle ClipRect
		{
			get {return layout.ClipRect;}
		} // public ImageGear.Core.IImGearRectangle ClipRect

		public ImageGear.Display.ImGearFitModes FitMode
		{
			get {return layout.FitMode;}
			set {layout.FitMode = value;}
		} // public ImageGear.Display.ImGearFitModes FitMode

		public ImageGear.Display.IImGearAspectRatio AspectRatio
		{
			get {return layout.AspectRatio;}
		} // public ImageGear.Display.IImGearAspectRatio AspectRatio

		public bool UseResolution
		{
			get {return layout.UseImageResolution;}
			set {layout.UseImageResolution = value;}
		} // public bool UseResolution

		public ImageGear.Display.ImGearAlignmentHModes AlignmentHorizontal
		{
			get {return layout.Alignment.Horizontal;}
			set {layout.Alignment.Horizontal = value;}
		} // public ImageGear.Display.ImGearAlignmentHModes AlignmentHorizontal
		
		public ImageGear.Display.ImGearAlignmentVModes AlignmentVertical
		{
			get {return layout.Alignment.Vertical;}
			set {layout.Alignment.Vertical = value;}
		} // public ImageGear.Display.ImGearAlignmentVModes AlignmentVertical

		/// <summary>
		/// Replaces any existing settings objects with new ones, so references handed out earlier
		/// by the getters no longer reflect this instance. Zoom defaults to 1.0 on both axes and is
		/// not fixed; orientation starts at TOP_LEFT, and both scroll bars are automatic.
		/// </summary>
		public void Initialize()
		{
			layout = new ImageGear.Display.IGLayout();
			layout.InitToDefault();

			antiAlias = new ImageGear.Display.IGAntiAlias();
			antiAlias.InitToDefault();

			colorAntiAlias = new ImageGear.Display.IGColorAntiAlias();
			colorAntiAlias.InitToDefault();

			resample = new ImageGear.Display.IGResample();
			resample.InitToDefault();

			background = new ImageGear.Display.IGBackground();
			background.InitToDefault();

			orientation = new CDB(ImageGear.Core.ImGearOrientationModes.TOP_LEFT);
			
			ZoomInfoX.Fixed = false;
			ZoomInfoY.Fixed = false;

			ZoomInfoX.Value = 1.0;
			ZoomInfoY.Value = 1.0;

			HScrollBarMode = ImageGear.Display.ImGearScrollBarModes.SCROLLBAR_AUTO;
			VScrollBarMode = ImageGear.Display.ImGearScrollBarModes.SCROLLBAR_AUTO;
		}
	} // internal struct ImGearViewSettings
} // namespace A
