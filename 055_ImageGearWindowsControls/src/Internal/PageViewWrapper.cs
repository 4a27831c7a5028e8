using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;

namespace ImageGear.Windows.Controls.Internal
{
    /// <summary>
    /// Represents wrapper for the PageView control.
    /// </summary>
	internal class PageViewWrapper : ScrollableViewBase, ImageGear.Display.IImGearScrollableView
	{
		/// <summary>
		/// Every member forwards to this control; the constructor accepts null, and only the Page
		/// setter guards against it.
		/// </summary>
		private ImageGear.Windows.Controls.PageView pageView;

		/// <summary>Creates an instance of the wrapper class.</summary>
        /// <param name="pageView">An instance of a PageView control to wrap.</param>
		internal PageViewWrapper(ImageGear.Windows.Controls.PageView pageView)
		{
			this.pageView = pageView;
		}

		#region IImGearScrollableView members

        /// <summary>Converts a point from absolute mark coordinates to client coordinates.</summary>
        /// <param name="point">The ImGearMarkCreatingEventArgs object to be converted.</param>
		public void ConvertCoordinatesMarkToClient(ref ImageGear.Windows.Controls.ImGearMarkCreatingEventArgs point)
		{
			pageView.ConvertMarkCoordinatesToClient(point);
		}

        /// <summary>Updates the annotations.</summary>
        /// <param name="forceClear">A value indicating whether or not to force annotation clearing.</param>
		public void UpdateAnnotations(bool forceClear)
		{
			pageView.UpdateAnnotations(forceClear);
		}

        /// <summary>Update the PageView.</summary>
		public void Update()
		{
			// Always passes true to the page view, so callers of Update cannot choose the other
			// mode.
			pageView.Update(true);
		}

        /// <summary>Gets and sets the Page to be displayed by the PageView.</summary>
		public ImageGear.Core.ImGearPage Page 
		{ 
			get { return pageView.Page; } 
			set 
			{
				// Only this setter checks for a null page view; its getter and all other members
				// would throw NullReferenceException instead.
				if (null != pageView)
					pageView.Page = value;
			}
		}

        /// <summary>Gets and sets the image presentation engine.</summary>
		public ImageGear.Display.ImGearPresentationPageDisplay Display
		{ 
			get { return pageView.Display; }
			set { pageView.Display = value; }
		}

        /// <summary>Gets the synchronization zoom properties.</summary>
		public ImageGear.Display.ImGearZoomInfo GetZoomInfo()
		{
			// Passes the page view itself so the display can compute zoom relative to this
			// control's size.
			return pageView.Display.GetZoomInfo(pageView);
		}

        /// <summary>
        /// Invalidates the image area and forces the image content to be repainted.
        /// The background is also repainted if defined.
        /// </summary>
		public void InvalidateImage()
		{
			pageView.InvalidateImage();
		}

        /// <summary>Add display specific menu items to the specified MenuItem.</summary>
        /// <param name="menuItem">The MenuItem to which we add items.</param>
        public void AddMenuItems(ref MenuItem menuItem)
		{
			pageView.AddMenuItems(ref menuItem);
		}

        /// <summary>Creates a new instance of a MenuItem.</summary>
        /// <param name="item">The item associated with this MenuItem.</param>
        /// <returns>Returns a MenuItem if successful or null otherwise.</returns>
		public object CreateMenuItem(object item)
		{
			// Only MenuItem and Separator are recognised; any other item type yields null and
			// callers must skip it.
			if (item is MenuItem)
				return pageView.CreateMenuItem((MenuItem)item);

			if (item is Separator)
				return pageView.CreateSeparator((Separator)item);

			return null;
		}

        /// <summary>Adds annotation specific menu items to the specified MenuItem.</summary>
        /// <param name="menuItem">The MenuItem to which we add items.</param>
        public void AddAnnotationMenuItems(ref MenuItem menuItem)
		{
			pageView.AddAnnotationMenuItems(ref menuItem);
		}

        /// <summary>Invokes a menu command.</summary>
        /// <param name="item">The MenuItem we invoke.</param>
        /// <returns>Return the index of a menu item in the PageView navigation menu.</returns>
		public int OnMenuCommand(object item)
		{
			return pageView.OnMenuCommand(item);
		}

        /// <summary>Gets the canvas used to display annotations.</summary>
		public Canvas Canvas
		{
			get { return pageView.Canvas; }
		}

        /// <summary>Gets the width of the canvas used to display annotations.</summary>
		public double ActualWidth
		{
			get { return pageView.ActualWidth; }
		}

        /// <summary>Gets the height of the canvas used to display annotations.</summary>
		public double ActualHeight
		{
			get { return pageView.ActualHeight; }
		}

        /// <summary>Captures mouse events.</summary>
		public void CaptureMouse()
		{
			pageView.CaptureMouse();
		}

        /// <summary>Gets and sets the cursor of the PageView.</summary>
		public Cursor Cursor
		{
			get { return pageView.Cursor; }
			set { pageView.Cursor = value; }
		}

        /// <summary>Sets focus on the PageView.</summary>
		public void Focus()
		{
			pageView.Focus();
		}

        /// <summary>Releases the mouse capture.</summary>
		public void ReleaseMouseCapture()
		{
			pageView.ReleaseMouseCapture();
		}

        /// <summary>Gets and sets the ImGearMouseTool to be used to create marks interactively.</summary>
        public ImageGear.Windows.Controls.ImGearMouseTool SelectedMouseTool
        {
            get { return pageView.MouseTool; }
            set { pageView.MouseTool = value; }
        }

        /// <summary>Gets and sets the name of active custom mark controller (e.g. "ART").</summary>
        public string SelectedCustomMarkController
        {
            get { return pageView.CustomMarkController; }
            set { pageView.CustomMarkController = value; }
        }

        /// <summary>Gets the Annotator color used by the ImGearMouseTool.</summary>
        /// <returns>Returns the color specified for the ImGearMouseTool.AnnotationCreator property.</returns>
		public Color GetAnnotatorColor()
		{	
			// Every settings getter below falls back to a fixed default when MouseToolSettings or
			// its Annotation part is null, so callers always get a usable value.
			if (null != pageView.MouseToolSettings)
				if (null != pageView.MouseToolSettings.Annotation)
					return pageView.MouseToolSettings.Annotation.CreatorColor;

			return Colors.Gray;
		}

        /// <summary>Gets the Annotator opacity used by the ImGearMouseTool.</summary>
        /// <returns>Returns the opacity specified for the ImGearMouseTool.AnnotationCreator property.</returns>
		public byte GetAnnotatorOpacity()
		{
			if (null != pageView.MouseToolSettings)
				if (null != pageView.MouseToolSettings.Annotation)
					return pageView.MouseToolSettings.Annotation.CreatorOpacity;

			// Fallback opacity of 127 on the 0 to 255 byte scale, roughly half transparent.
			return 127;
		}

        /// <summary>Gets the ImGearMouseTool.IsPreviewEnabled property.</summary>
        /// <returns>Returns true if the ImGearMouseTool.IsPreviewEnabled is true; false otherwise.</returns>
		public bool IsMouseToolPreviewEnabled()
		{
			if (null != pageView.MouseToolSettings)
				if (null != pageView.MouseToolSettings.Annotation)
					return pageView.MouseToolSettings.Annotation.DrawPreview;
			return false;
		}

        /// <summary>Gets the handle size of marks draw with the ImGearMouseTool.</summary>
        /// <returns>Returns the handle size specified in the ImGearMouseTool.Annotation property.</returns>
		public double GetMouseToolHandleSize()
		{	
			if (null != pageView.MouseToolSettings)
				if (null != pageView.MouseToolSettings.Annotation)
					return pageView.MouseToolSettings.Annotation.HandleSize;
			return 8;
		}

        /// <summary>Gets a value indicating whether the marks are created on the image.</summary>
        /// <returns>Returns true if the ImGearMouseTool.Annotation.InteractionArea is set 
        /// to ImGearInteractionArea.Image; false otherwise.</returns>
		public bool IsMouseToolOnImage()
		{	
			// With no settings the result is false, meaning marks are not treated as created on
			// the image.
			if (null != pageView.MouseToolSettings && null != pageView.MouseToolSettings.Annotation)
				return pageView.MouseToolSettings.Annotation.InteractionArea == 
					ImageGear.Windows.Controls.ImGearInteractionArea.Image;
			return false;
		}

        /// <summary>Gets the image for marks draw with the ImGearMouseTool.</summary>
        /// <returns>Returns the image specified in the ImGearMouseTool.Annotation property.</returns>
		public ImageGear.Core.ImGearPage GetMouseToolImage()
		{
			if (null != pageView.MouseToolSettings)
				if (null != pageView.MouseToolSettings.Annotation)
				{
					// DefaultImage takes precedence; the image template's page is used only when
					// no default image is set.
					if (null != pageView.MouseToolSettings.Annotation.DefaultImage)
						return pageView.MouseToolSettings.Annotation.DefaultImage;
					else if (null != pageView.MouseToolSettings.Annotation.Templates.Image)
						return pageView.MouseToolSettings.Annotation.Templates.Image.Page;
				}
			return null;
		}

        /// <summary>Gets the ImGearMouseTool.IsCloseEnabled property.</summary>
        /// <returns>Returns true if the ImGearMouseTool.IsCloseEnabled property is true; false otherwise.</returns>
		public bool IsMouseToolCloseEnabled()
		{
			if (null != pageView.MouseToolSettings)
				if (null != pageView.MouseToolSettings.Annotation)
					return pageView.MouseToolSettings.Annotation.IsPolylineAutoCloseEnabled;

			return false;
		}

        /// <summary>Gets the value if auto rollback for polymarks is enabled.</summary>
        /// <returns>Returns the value of ImGearMouseTool.IsPolyMarkAutoRollbackEnabled property. </returns>
		public bool IsMouseToolPolyMarkAutoRollbackEnabled()
		{
			if (null != pageView.MouseToolSettings)
				if (null != pageView.MouseToolSettings.Annotation)
					return pageView.MouseToolSettings.Annotation.IsPolyMarkAutoRollbackEnabled;

			return false;
		}

        /// <summary>Gets the value for poly mark threshold.</summary>
        /// <returns>Returns the value of ImGearMouseTool.PolyMarkPointRadiusThreshold property.</returns>
		public int GetMouseToolPolyMarkThreshold()
		{
			if (null != pageView.MouseToolSettings)
				if (null != pageView.MouseToolSettings.Annotation)
					return pageView.MouseToolSettings.Annotation.PolyMarkPointRadiusThreshold;

			return 50;
		}

        /// <summary>Gets the value for poly auto rollback threshold.</summary>
        /// <returns>Returns the value of ImGearMouseTool.PolyMarkAutoRollbackThreshold property.</returns>
		public double GetMouseToolPolyMarkAutoRollbackThreshold()
		{
			if (null != pageView.MouseToolSettings)
				if (null != pageView.MouseToolSettings.Annotation)
					return pageView.MouseToolSettings.Annotation.PolyMarkAutoRollbackThreshold;

			// This fallback equals 40 times pi (40 × 3.14159... ≈ 125.66).
			return 125.66370614359172;
		}

        /// <summary>Gets the value for mark double click threshold.</summary>
        /// <returns>Returns the value of ImGearMouseTool.DoubleClickThreshold property.</returns>
		public int GetMouseToolDoubleClickThreshold()
		{
			if (null != pageView.MouseToolSettings)
				if (null != pageView.MouseToolSettings.Annotation)
					return pageView.MouseToolSettings.Annotation.DoubleClickThreshold;

			return 250;
		}

        /// <summary>Gets a value indicating whether after creating a mark the current mark tool would be reset to Selector.</summary>
        /// <returns>Returns true if after creating a mark the current mark tool would be reset to Selector; false otherwise.</returns>
		public bool IsResetToolEnabled()
		{
			if (null != pageView.MouseToolSettings)
				if (null != pageView.MouseToolSettings.Annotation)
					return pageView.MouseToolSettings.Annotation.IsResetToolEnabled;

			// Unlike the other boolean settings, this one and the clipboard setting default to
			// true when settings are absent.
			return true;
		}

        /// <summary>Gets a value indicating whether ART marks can be copied or cut to the clipboard with Ctrl+C and Ctrl+X and pasted from the clipboard with Ctrl+V</summary>
        /// <returns>Returns true if ART marks can be copied or cut to the clipboard with Ctrl+C and Ctrl+X and pasted from the clipboard with Ctrl+V; false otherwise.</returns>
		public bool IsTextClipboardEnabled()
		{
			if (null != pageView.MouseToolSettings)
				if (null != pageView.MouseToolSettings.Annotation)
					return pageView.MouseToolSettings.Annotation.IsTextClipboardEnabled;

			return true;
		}

        /// <summary>Gets the selection style for ART marks.</summary>
        /// <returns>Returns the value of ImGearMouseTool.SelectionStyle property.</returns>
		public Style GetSelectionStyle()
		{
			if (null != pageView.MouseToolSettings)
				if (null != pageView.MouseToolSettings.Annotation)
					return pageView.MouseToolSettings.Annotation.SelectionStyle;

			// A null style means no selection style has been configured, and callers must handle
			// that.
			return null;
		}

        /// <summary>Gets cloned instance of text mark template.</summary>
        /// <returns>Returns cloned instance of text mark template.</returns>
		public ImageGear.ART.ImGearARTText GetTextMarkTemplate()
		{
			// Unlike the settings getters above, the template getters have no null checks and
			// throw when settings, Annotation or the template are missing.
			return pageView.MouseToolSettings.Annotation.Templates.Text.Clone() as ImageGear.ART.ImGearARTText;
		}

        /// <summary>Gets cloned instance of rectangle mark template.</summary>
        /// <returns>Returns cloned instance rectangle mark template.</returns>
		public ImageGear.ART.ImGearARTRectangle GetRectMarkTemplate()
		{
			return pageView.MouseToolSettings.Annotation.Templates.Rectangle.Clone() as ImageGear.ART.ImGearARTRectangle;
		}

        /// <summary>Gets cloned instance of ellipse mark template.</summary>
        /// <returns>Returns cloned instance of ellipse mark template.</returns>
		public ImageGear.ART.ImGearARTEllipse GetEllipseMarkTemplate()
		{
			return pageView.MouseToolSettings.Annotation.Templates.Ellipse.Clone() as ImageGear.ART.ImGearARTEllipse;
		}

        /// <summary>Gets cloned instance of line mark template.</summary>
        /// <returns>Returns cloned instance of line mark template.</returns>
		public ImageGear.ART.ImGearARTLine GetLineMarkTemplate()
		{
			return pageView.MouseToolSettings.Annotation.Templates.Line.Clone() as ImageGear.ART.ImGearARTLine;
		}

        /// <summary>Gets cloned instance of polygon mark template.</summary>
        /// <returns>Returns cloned instance of polygon mark template.</returns>
		public ImageGear.ART.ImGearARTPolygon GetPolygonMarkTemplate()
		{
			return pageView.MouseToolSettings.Annotation.Templates.Polygon.Clone() as ImageGear.ART.ImGearARTPolygon;
		}

        /// <summary>Gets cloned instance of polyline mark template.</summary>
        /// <returns>Returns cloned instance of polyline mark template.</returns>
		public ImageGear.ART.ImGearARTPolyline GetPolylineMarkTemplate()
		{
			return pageView.MouseToolSettings.Annotation.Templates.Polyline.Clone() as ImageGear.ART.ImGearARTPolyline;
		}

        /// <summary>Gets cloned instance of polyruler mark template.</summary>
        /// <returns>Returns cloned instance ofpolyruler mark template.</returns>
		public ImageGear.ART.ImGearARTPolyRuler GetPolyRulerMarkTemplate()
		{
			return pageView.MouseToolSettings.Annotation.Templates.PolyRuler.Clone() as ImageGear.ART.ImGearARTPolyRuler;
		}

        /// <summary>Gets cloned instance of point mark template.</summary>
        /// <returns>Returns cloned instance of point mark template.</returns>
		public ImageGear.ART.ImGearARTPoint GetPointMarkTemplate()
		{
			return pageView.MouseToolSettings.Annotation.Templates.Point.Clone() as ImageGear.ART.ImGearARTPoint;
		}

        /// <summary>Gets cloned instance of curve mark template.</summary>
        /// <returns>Returns cloned instance of curve mark template.</returns>
		public ImageGear.ART.ImGearARTCurve GetCurveMarkTemplate()
		{
			return pageView.MouseToolSettings.Annotation.Templates.Curve.Clone() as ImageGear.ART.ImGearARTCurve;
		}

        /// <summary>Gets cloned instance of freehand mark template.</summary>
        /// <returns>Returns cloned instance of freehand mark template.</returns>
		public ImageGear.ART.ImGearARTPolyline GetFreehandMarkTemplate()
		{
			// The freehand template is returned as a polyline, so freehand marks share the
			// polyline type.
			return pageView.MouseToolSettings.Annotation.Templates.Freehand.Clone() as ImageGear.ART.ImGearARTPolyline;
		}

        /// <summary>Gets cloned instance of image mark template.</summary>
        /// <returns>Returns the cloned instance of image mark template.</returns>
		public ImageGear.ART.ImGearARTImage GetImageMarkTemplate()
		{
			// Each call returns a fresh clone, so changes made by callers never alter the shared
			// template.
			return pageView.MouseToolSettings.Annotation.Templates.Image.Clone() as ImageGear.ART.ImGearARTImage;
		}

        /// <summary>Gets cloned instance of ruler mark template.</summary>
        /// <returns>Returns cloned instance of ruler mark template.</returns>
		public ImageGear.ART.ImGearARTRuler GetRulerMarkTemplate()
		{
			return pageView.MouseToolSettings.Annotation.Templates.Ruler.Clone() as ImageGear.ART.ImGearARTRuler;
		}

        /// <summary>Gets cloned instance of protractor mark template.</summary>
        /// <returns>Returns the cloned instance of protractor mark template.</returns>
		public ImageGear.ART.ImGearARTProtractor GetProtractorMarkTemplate()
		{
			return pageView.MouseToolSettings.Annotation.Templates.Protractor.Clone() as ImageGear.ART.ImGearARTProtractor;
		}

        /// <summary>Gets cloned instance of popup text mark template.</summary>
        /// <returns>Returns cloned instance of popup text mark template.</returns>
		public ImageGear.ART.ImGearARTPopupText GetPopupTextMarkTemplate()
		{
			return pageView.MouseToolSettings.Annotation.Templates.PopupText.Clone() as ImageGear.ART.ImGearARTPopupText;
		}

        /// <summary>Gets and sets the selected type of mark.</summary>
		public ImageGear.ART.ImGearARTMarkType SelectedMarkType
		{
			get { return pageView.SelectedMarkType; }
			set { pageView.SelectedMarkType = value; }
		}

        /// <summary>Gets the name of the annotator component selected in the PageView.</summary>
		public string SelectedMarkAnnotator
		{
			get { return pageView.SelectedMarkAnnotator; }
		}

        /// <summary>Gets an ART page associated with the PageView.Display.</summary>
        /// <returns>Returns the value of PageView.Display.ArtPage.</returns>
		public ImageGear.ART.ImGearARTPage GetArtPage()
		{
			return pageView.GetArtPage();
		}

        /// <summary>Focus the PageView.</summary>
        /// <param name="remove">If true - remove the focus; if false - set focus on the control.</param>
		public void Focus(bool remove)
		{
			pageView.Focus(remove);
		}
		#endregion IImGearScrollableView members

		#region IScrollBarHandler members

        /// <summary>Gets the client rectangle for page view display area. </summary>
		public ImageGear.Core.ImGearRectangle ClientRectangle
		{
			get { return pageView.ClientRectangle; }
		}

        /// <summary>Enable/disable scrollbar of a specified type</summary>
        /// <param name="scrollBarType">Type of scroll bar to modify.</param>
        /// <param name="state">True to enable scrollbar;False to disable.</param>
		public void EnableScrollBar(ImageGear.Display.ImGearScrollBarType scrollBarType, bool state)
		{
			pageView.EnableScrollBar(scrollBarType, state);
		}

        /// <summary>Returns scroll bar dimensions.</summary>
        /// <param name="scrollBarType">Type of scroll bar.</param>
        /// <returns>Returns dimensions of specified scroll bar.</returns>
		public ImageGear.Core.ImGearSize GetScrollBarDimensions(ImageGear.Display.ImGearScrollBarType scrollBarType)
		{
			return pageView.GetScrollBarDimensions(scrollBarType);
		}

        /// <summary>Get scroll bar range and position .</summary>
        /// <param name="scrollBarType">Type of scroll bar.</param>
        /// <param name="scrollInfo">Scroll bar info.</param>
		public void GetScrollParams(ImageGear.Display.ImGearScrollBarType scrollBarType, ref ImageGear.Display.ImGearScrollInfo scrollInfo)
		{
			// scrollInfo is passed by reference so the page view can fill it in for the caller.
			pageView.GetScrollParams(scrollBarType, ref scrollInfo);
		}

        /// <summary>Check if scroll bar is visible.</summary>
        /// <param name="scrollBarType">Type of scroll bar.</param>
        /// <returns>Returns true if scroll bar is visible; false otherwise.</returns>
		public bool IsScrollBarVisible(ImageGear.Display.ImGearScrollBarType scrollBarType)
		{
			return pageView.IsScrollBarVisible(scrollBarType);
		}

        /// <summary>Check if scroll bar is enabled.</summary>
        /// <param name="scrollBarType">Type of scroll bar.</param>
        /// <returns>Returns true if scroll bar is enabled; false otherwise.</returns>
		public bool IsScrollBarEnabled(ImageGear.Display.ImGearScrollBarType scrollBarType)
		{
			return pageView.IsScrollBarEnabled(scrollBarType);
		}

        /// <summary>Set scroll bar range and position.</summary>
        /// <param name="scrollBarType">Type of scroll bar.</param>
        /// <param name="scrollInfo">Scroll bar info.</param>
        /// <param name="redraw">True to repaint scrollbar.</param>
        public void SetScrollParams(ImageGear.Display.ImGearScrollBarType scrollBarType, ImageGear.Display.ImGearScrollInfo scrollInfo, bool redraw)
		{
			pageView.SetScrollParams(scrollBarType, scrollInfo, redraw);
		}

        /// <summary> Show/hide a scroll bar of a specified type.</summary>
        /// <param name="scrollBarType">Type of scroll bar.</param>
        /// <param name="state">True to show;False to hide.</param>
		public void ShowScrollBar(ImageGear.Display.ImGearScrollBarType scrollBarType, bool state)
		{
			pageView.ShowScrollBar(scrollBarType, state);
		}
		#endregion IScrollBarHandler members

		#region Commands

        /// <summary>Gets zoom command.</summary>
		public ICommand ZoomCommand
		{
			// All command getters return the page view's own command instances, so bindings made
			// through this wrapper act on the wrapped control.
			get { return pageView.ZoomCommand; }
		}

        /// <summary>Gets SetFitMode command.</summary>
		public ICommand SetFitModeCommand
		{
			get { return pageView.SetFitModeCommand; }
		}

        /// <summary>Gets SetAntialias command.</summary>
		public ICommand SetAntialiasCommand
		{
			get { return pageView.SetAntialiasCommand; }
		}

        /// <summary>Gets SetResample</summary>
		public ICommand SetResampleCommand
		{
			get { return pageView.SetResampleCommand; }
		}

        /// <summary>Gets ShowPropertiesWindow command.</summary>
		public ICommand ShowMarkPropertiesWindowCommand
		{
			get { return pageView.ShowMarkPropertiesWindowCommand; }
		}

        /// <summary>Gets MarkCut command.</summary>
		public ICommand MarkCutCommand
		{
			get { return pageView.MarkCutCommand; }
		}

        /// <summary>Gets MarkCopy command.</summary>
		public ICommand MarkCopyCommand
		{
			get { return pageView.MarkCopyCommand; }
		}

        /// <summary>Gets MarkPaste command.</summary>
		public ICommand MarkPasteCommand
		{
			get { return pageView.MarkPasteCommand; }
		}

        /// <summary>Gets MarkDelete command.</summary>
		public ICommand MarkDeleteCommand
		{
			get { return pageView.MarkDeleteCommand; }
		}

        /// <summary>Gets MarkBringToFront command.</summary>
		public ICommand MarkBringToFrontCommand
		{
			get { return pageView.MarkBringToFrontCommand; }
		}

        /// <summary>Gets MarkSendToBack command.</summary>
		public ICommand MarkSendToBackCommand
		{
			get { return pageView.MarkSendToBackCommand; }
		}

        /// <summary>Gets SetMarkThickness command.</summary>
		public ICommand SetMarkThicknessCommand
		{
			get { return pageView.SetMarkThicknessCommand; }
		}

        /// <summary>Gets SetMarkStartHeadType command.</summary>
		public ICommand SetMarkStartHeadTypeCommand
		{
			get { return pageView.SetMarkStartHeadTypeCommand; }
		}

        /// <summary>Gets SetMarkEndHeadType command.</summary>
		public ICommand SetMarkEndHeadTypeCommand
		{
			get { return pageView.SetMarkEndHeadTypeCommand; }
		}

        /// <summary>Gets SetMarkStyleCommand</summary>
		public ICommand SetMarkStyleCommand
		{
			get { return pageView.SetMarkStyleCommand; }
		}

        /// <summary>Gets SetMarkPrecision command.</summary>
		public ICommand SetMarkPrecisionCommand
		{
			get { return pageView.SetMarkPrecisionCommand; }
		}

        /// <summary>Gets SetMarkOrientation command.</summary>
		public ICommand SetMarkOrientationCommand
		{
			get { return pageView.SetMarkOrientationCommand; }
		}

        /// <summary>Gets SetMarkImageFitModeCommand command.</summary>
		public ICommand SetMarkImageFitModeCommand
		{
			get { return pageView.SetMarkImageFitModeCommand; }
		}

        /// <summary>Gets SetMarkClosedCommand command.</summary>
		public ICommand SetMarkClosedCommand
		{
			get { return pageView.SetMarkClosedCommand; }
		}

        /// <summary>Gets SetMarkStartLength command.</summary>
		public ICommand SetMarkStartLengthCommand
		{
			get { return pageView.SetMarkStartLengthCommand; }
		}

        /// <summary>Gets SetMarkEndLength commands.</summary>
		public ICommand SetMarkEndLengthCommand
		{
			get { return pageView.SetMarkEndLengthCommand; }
		}

        /// <summary>Gets SetMarkTextBorderShading command.</summary>
		public ICommand SetMarkTextBorderShadingCommand
		{
			get { return pageView.SetMarkTextBorderShadingCommand; }
		}

        /// <summary>Gets SetMarkPinAlignment command.</summary>
		public ICommand SetMarkPinAlignmentCommand
		{
			get { return pageView.SetMarkPinAlignmentCommand; }
		}
		#endregion Commands
	}
}
