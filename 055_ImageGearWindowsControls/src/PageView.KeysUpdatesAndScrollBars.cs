using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Represents a control capable of displaying an image along with associated annotations. 
    /// </summary> 
    public partial class PageView : Control, IImGearScrollableView, IImGearCommandManager
    {
#region Events

        /// <summary>
        /// Handles the KeyDown event for the PageView.
        /// </summary>
        /// <param name="sender">
        /// The object that the event occurred on.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.Windows.Input.KeyEventArgs"/> associated with the event.
        /// </param>
        private void ImGearPageView_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Shift and Ctrl switch mark editing modes only with the SelectMark tool and when
            // annotations are available; KeyUp undoes them under the same conditions.
            if (MouseTool == ImGearMouseTool.SelectMark)
            {
                if (AnnotationsAreAvailable() == true)
                {
                    try
                    {
                        if (e.Key == System.Windows.Input.Key.LeftShift || e.Key == System.Windows.Input.Key.RightShift)
                            DynamicallyUpdateMarks(true);
                        if (e.Key == System.Windows.Input.Key.LeftCtrl || e.Key == System.Windows.Input.Key.RightCtrl)
                            DynamicallyUpdateMarkContents(true);
                    }
                    catch (ImGearARTAccessDeniedException)
                    {
                        // it is not necessary to do wrap in this case because we are just
                        //      exposing a MouseTool mode - the developer can set that off all the way
                    }
                }
            }
            // continue and set scroll bar positions - we want keyboard scrolling to be available regardless
            //      whether we're in mark mode or image selection mode.
            if (e.Handled == false)
            {
                // Ctrl is read from the global modifier state, not e.Key, so it changes how Home
                // and End behave while held.
                bool ctrl = ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == System.Windows.Input.ModifierKeys.Control);
                System.Windows.Controls.Orientation scrollBarOrientation = System.Windows.Controls.Orientation.Vertical;
                // ThumbTrack serves as a "no scroll key" marker: only keys that change newValue
                // cause a scroll.
                System.Windows.Controls.Primitives.ScrollEventType newValue = System.Windows.Controls.Primitives.ScrollEventType.ThumbTrack;
                switch (e.Key)
                {
                    case System.Windows.Input.Key.Up:
                        newValue = System.Windows.Controls.Primitives.ScrollEventType.SmallDecrement;
                        break;
                    case System.Windows.Input.Key.Down:
                        newValue = System.Windows.Controls.Primitives.ScrollEventType.SmallIncrement;
                        break;
                    case System.Windows.Input.Key.Left:
                        scrollBarOrientation = System.Windows.Controls.Orientation.Horizontal;
                        newValue = System.Windows.Controls.Primitives.ScrollEventType.SmallDecrement;
                        break;
                    case System.Windows.Input.Key.Right:
                        scrollBarOrientation = System.Windows.Controls.Orientation.Horizontal;
                        newValue = System.Windows.Controls.Primitives.ScrollEventType.SmallIncrement;
                        break;
                    case System.Windows.Input.Key.PageUp:
                        newValue = System.Windows.Controls.Primitives.ScrollEventType.LargeDecrement;
                        break;
                    case System.Windows.Input.Key.PageDown:
                        newValue = System.Windows.Controls.Primitives.ScrollEventType.LargeIncrement;
                        break;
                    case System.Windows.Input.Key.Home:
                        // Home and End scroll horizontally by default; with Ctrl they go to the
                        // vertical top or bottom.
                        if (!ctrl)
                            scrollBarOrientation = System.Windows.Controls.Orientation.Horizontal;
                        newValue = System.Windows.Controls.Primitives.ScrollEventType.First;
                        break;
                    case System.Windows.Input.Key.End:
                        if (!ctrl)
                            scrollBarOrientation = System.Windows.Controls.Orientation.Horizontal;
                        newValue = System.Windows.Controls.Primitives.ScrollEventType.Last;
                        break;
                    default:
                        break;
                }
                if (newValue != System.Windows.Controls.Primitives.ScrollEventType.ThumbTrack)
                {
                    double value;

                    if (scrollBarOrientation == System.Windows.Controls.Orientation.Horizontal)
                    {
                        value = CalculateScrollValue(this.ElementHorizontalScrollBar, newValue);
                        // The bar value is set and then the scroll handler is called directly,
                        // because setting Value in code does not raise the Scroll event the
                        // display relies on.
                        this.ElementHorizontalScrollBar.Value = value;
                        ElementHorizontalScrollBar_Scroll(this.ElementHorizontalScrollBar, new System.Windows.Controls.Primitives.ScrollEventArgs(newValue, value));
                    }
                    else
                    {
                        value = CalculateScrollValue(this.ElementVerticalScrollBar, newValue);
                        this.ElementVerticalScrollBar.Value = value;
                        ElementVerticalScrollBar_Scroll(this.ElementVerticalScrollBar, new System.Windows.Controls.Primitives.ScrollEventArgs(newValue, value));
                    }

                    // Handled is set only for scroll keys, so other keys keep routing.
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Handles the KeyUp event for the PageView.
        /// </summary>
        /// <param name="sender">
        /// The object that the event occurred on.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.Windows.Input.KeyEventArgs"/> associated with the event.
        /// </param>
        private void ImGearPageView_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (MouseTool == ImGearMouseTool.SelectMark)
            {
                if (AnnotationsAreAvailable() == true)
                {
                    if (e.Key == System.Windows.Input.Key.LeftShift || e.Key == System.Windows.Input.Key.RightShift)
                        DynamicallyUpdateMarks(false);
                    if (e.Key == System.Windows.Input.Key.LeftCtrl || e.Key == System.Windows.Input.Key.RightCtrl)
                        DynamicallyUpdateMarkContents(false);
                }
            }
        }

        /// <summary>
        /// An internal method used to calculate values of a given scroll bar.
        /// </summary>
        /// <param name="scrollBar">
        /// A ScrollBar object.
        /// </param>
        /// <param name="newValue">
        /// A ScollEventType value.
        /// </param>
        /// <returns>
        /// Returns a double value.
        /// </returns>
        static private double CalculateScrollValue(ScrollBar scrollBar, System.Windows.Controls.Primitives.ScrollEventType newValue)
        {
            double value = scrollBar.Value;

            switch (newValue)
            {
                case System.Windows.Controls.Primitives.ScrollEventType.LargeDecrement:
                    value -= scrollBar.LargeChange;
                    break;
                case System.Windows.Controls.Primitives.ScrollEventType.LargeIncrement:
                    value += scrollBar.LargeChange;
                    break;
                case System.Windows.Controls.Primitives.ScrollEventType.SmallDecrement:
                    value -= scrollBar.SmallChange;
                    break;
                case System.Windows.Controls.Primitives.ScrollEventType.SmallIncrement:
                    value += scrollBar.SmallChange;
                    break;
                case System.Windows.Controls.Primitives.ScrollEventType.First:
                    value = scrollBar.Minimum;
                    break;
                case System.Windows.Controls.Primitives.ScrollEventType.Last:
                    value = scrollBar.Maximum;
                    break;
                default:
                    break;
            }

            // Check that we don't try to scroll outside of the range of this scrollbar.
            value = Math.Max(Math.Min(value, scrollBar.Maximum), scrollBar.Minimum);

            return value;
        }

#endregion // Events

#region Update Methods & Properties

        /// <summary>
        /// Gets or sets the update mode for the PageView control.
        /// </summary>
        /// <value>
        /// The update mode for the PageView control.
        /// </value>
        public ImGearUpdateMode UpdateMode
        {
            get
            {
                return KE;
            }
            set
            {
                KE = value;
            }
        }

        /// <summary>
        /// Updates all rendering, except for the mark canvas, based on update mode.
        /// </summary>
        private void UpdateForAll()
        {
            // In manual mode nothing is redrawn here; the caller must call Update itself.
            if (UpdateMode == ImGearUpdateMode.Automatic)
                Update();
        }

        /// <summary>
        /// Updates all annotations based on update mode.
        /// </summary>
        /// <param name="updateLayoutOnly">
        /// The updateLayoutOnly parameter sets the UpdateLayoutOnly property of image scale
        /// settings.  This property indicates whether or not image scale settings should 
        /// be used to resize image only.  Do not set this parameter if you are calling this 
        /// method directly from an event handler
        /// </param>
        private void UpdateAnnotationsForAll(bool updateLayoutOnly)
        {
            if (UpdateMode == ImGearUpdateMode.Automatic)
                UpdateAnnotations(updateLayoutOnly);
        }

        /// <summary>
        /// Updates the control.
        /// </summary>
        public void Update()
        {
            Update(false);
        }

        /// <summary>
        /// Updates the control.
        /// </summary>
        /// <param name="updateLayoutOnly">
        /// The updateLayoutOnly parameter sets the UpdateLayoutOnly property of image and annotation
        /// scale settings.  This property indicates whether or not image and annotation scale settings 
        /// should be used to resize image only.  Do not set this parameter if you are calling this 
        /// method directly from an event handler
        /// </param>
        public void Update(bool updateLayoutOnly)
        {
            // Only a false argument is written through; passing true leaves whatever value the
            // settings already hold, which RenderUpdate resets to true after drawing.
            if (updateLayoutOnly == false)
            {
                if (ImageScaleSettings is ImGearWpfDisplayScaleSettings)
                    (ImageScaleSettings as ImGearWpfDisplayScaleSettings).UpdateLayoutOnly = updateLayoutOnly;
                if (AnnotationScaleSettings is ImGearWpfDisplayScaleSettings)
                    (AnnotationScaleSettings as ImGearWpfDisplayScaleSettings).UpdateLayoutOnly = updateLayoutOnly;
            }

            if (Display != null)
            {
                Display.HandleUpdate(this);
            }

            // Display.HandleUpdate above still runs on every call even when a render is already
            // queued, so display state is current when the single pending RenderUpdate draws.
            if (this.J == false)
            {
                if (Display != null)
                {
                    J = true;
                    // The J flag coalesces repeated Update calls into one deferred render at
                    // Render priority; it is set before queuing and cleared first thing in
                    // RenderUpdate, so calls made while a render is pending only refresh the
                    // display state and never queue a second draw.
                    DispatcherOperation ignored = this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new System.Action<object>(RenderUpdate), (object)this);
                }
            }
        }

        /// <summary>
        /// An internal method used to defer the Update method call.
        /// </summary>
        /// <param name="o">
        /// Unused parameter of type object.
        /// </param>
        private void RenderUpdate(object o)
        {
            // Clear the pending flag before drawing so that an Update triggered during or after
            // this render queues a fresh pass instead of being dropped.
            J = false;
            
            if (Display != null)
            {
                if (ElementCanvas != null)
                {
                    ImGearRenderSettings settings = new ImGearRenderSettings();
                    settings.DrawImage = true;
                    settings.DrawAnnotations = true;
                    settings.ImageScaleSettings = this.ImageScaleSettings;
                    settings.AnnotationScaleSettings = this.AnnotationScaleSettings;

                    if (Display.ARTPage != null && AnnotationsAreAvailable() == true)
                    {
                        DecorateRenderSettings(ref settings);
                        settings.HandlesEnabled = true;
                    }

                    Display.DrawToCanvas(this, ElementCanvas, settings);
                }
            }

            // clear whatever updateLayoutOnly we've set ONLY if the settings exist on the display
            if (ImageScaleSettings is ImGearWpfDisplayScaleSettings)
                (ImageScaleSettings as ImGearWpfDisplayScaleSettings).UpdateLayoutOnly = true;
            if (AnnotationScaleSettings is ImGearWpfDisplayScaleSettings)
                (AnnotationScaleSettings as ImGearWpfDisplayScaleSettings).UpdateLayoutOnly = true;

            // m_Updated is raised after drawing and after the layout-only reset, so handlers see the
            // finished canvas and settings already back to layout-only.
            if (m_Updated != null)
            {
                m_Updated(this, new EventArgs());
            }
        }

        /// <summary>
        /// An internal method used to decorate annotations.
        /// </summary>
        /// <param name="settings">
        /// An ImGearRenderSettings structure.
        /// </param>
        private void DecorateRenderSettings(ref ImGearRenderSettings settings)
        {
            if (MouseToolSettings != null)
            {
                if (MouseToolSettings.Annotation != null)
                {
                    settings.AnnotationHandleSize = MouseToolSettings.Annotation.HandleSize;
                }
            }
        }
#endregion // Update Methods & Properties

#region InProgress Mark

        /// <summary>
        /// Gets or sets the in progress mark used in two-phase annotation.
        /// This mark is typically drawn in the InProgressMarkCanvasElement
        /// so that it is not committed to the page.
        /// </summary>
        /// <value>
        /// The in progress mark.
        /// The value can be null if an ART object is not initialized.
        /// </value>
        public ImGearARTMark InProgressMark
        {
            get
            {
                if (AnnotationsAreAvailable() == false)
                    return null;

                if (ARTPage != null)
                {
                    // The ART page of N holds only the in-progress mark, so index 0 is that mark.
                    return ARTPage.MarkGet(0);
                }
                return null;
            }
            set
            {
                if (AnnotationsAreAvailable() == false)
                    return;

                if (ARTPage != null)
                {
                    // Setting replaces any previous in-progress mark; null clears it while still
                    // refreshing the preview.
                    ARTPage.RemoveMarks();
                    if (value != null)
                    {
                        ARTPage.AddMark(value, ImGearARTCoordinatesType.DEVICE_COORD);
                    }
                    // Passing true keeps O true, so the preview redraw only updates non-scaling
                    // objects.
                    UpdateInProgressMark(true);
                }
            }
        }

        /// <summary>
        /// Gets the ART page.
        /// </summary>
        /// <value>
        /// The ART page.
        /// </value>
        internal ImGearARTPage ARTPage
        {
            get
            {
                // Returns null when N or its inner page display is missing, so callers must check
                // before use.
                if (N == null || N.InternalUseOnly() == null)
                    return null;

                return (N.InternalUseOnly() as ImGearPageDisplay).ARTPage as ImGearARTPage;
            }
        }

        /// <summary>
        /// An internal method used to update the in-progress mark.
        /// </summary>
        /// <param name="updateNonScalingObjectsOnly">
        /// A bool value that determines if the non-scaling objects needs to be updated.
        /// </param>
        internal void UpdateInProgressMark(bool updateNonScalingObjectsOnly)
        {
            if (N != null)
            {
                // O starts true and becomes false only when a full (not non-scaling-only) update
                // is requested and the annotation scale settings are WPF settings;
                // RenderInProgressMarkUpdate applies it temporarily.
                O = true;
                if (updateNonScalingObjectsOnly == false)
                {
                    if (AnnotationScaleSettings is ImGearWpfDisplayScaleSettings)
                    {
                        O = updateNonScalingObjectsOnly;
                    }
                }
                DispatcherOperation ignored = this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new System.Action<object>(RenderInProgressMarkUpdate), (object)this);
            }
        }

        /// <summary>
        /// An internal method used to render the in-progress mark.
        /// </summary>
        /// <param name="o">
        /// Unused parameter of type object.
        /// </param>
        private void RenderInProgressMarkUpdate(object o)
        {
            // This clears K, the flag owned by the annotation update path, not a flag of the
            // in-progress path; UpdateInProgressMark queues unconditionally, so repeated calls
            // each queue a render.
            K = false;

            if (N != null)
            {
                ImGearRenderSettings settings = new ImGearRenderSettings();
                // The image is not drawn here; this canvas overlays ElementCanvas and holds only
                // the mark being drawn.
                settings.DrawImage = false;
                settings.ImageScaleSettings = new ImGearNativeDisplayScaleSettings();
                settings.DrawAnnotations = true;
                settings.AnnotationScaleSettings = this.AnnotationScaleSettings;

                // Save the current UpdateLayoutOnly value so it can be put back after drawing; the
                // in-progress canvas must not leave its temporary value behind for the main
                // render.
                bool ignore = true;
                if (settings.AnnotationScaleSettings is ImGearWpfDisplayScaleSettings)
                {
                    ignore = (settings.AnnotationScaleSettings as ImGearWpfDisplayScaleSettings).UpdateLayoutOnly;
                    (settings.AnnotationScaleSettings as ImGearWpfDisplayScaleSettings).UpdateLayoutOnly = O;
                }

                // N is a separate display that draws only the in-progress mark; every layout,
                // orientation, zoom and scroll value is copied from Display so the preview lines
                // up exactly with the committed page underneath.
                N.Page = Display.Page;
                N.Layout.Alignment.Horizontal = Display.Layout.Alignment.Horizontal;
                N.Layout.Alignment.Vertical = Display.Layout.Alignment.Vertical;
                N.Layout.AspectRatio.Fixed = Display.Layout.AspectRatio.Fixed;
                N.Layout.AspectRatio.Value = Display.Layout.AspectRatio.Value;
                N.Layout.ClipRect.Bottom = Display.Layout.ClipRect.Bottom;
                N.Layout.ClipRect.Right = Display.Layout.ClipRect.Right;
                N.Layout.ClipRect.Top = Display.Layout.ClipRect.Top;
                N.Layout.ClipRect.Left = Display.Layout.ClipRect.Left;
                N.Layout.DeviceRect.Bottom = Display.Layout.DeviceRect.Bottom;
                N.Layout.DeviceRect.Right = Display.Layout.DeviceRect.Right;
                N.Layout.DeviceRect.Top = Display.Layout.DeviceRect.Top;
                N.Layout.DeviceRect.Left = Display.Layout.DeviceRect.Left;
                N.Layout.ImageRect.Bottom = Display.Layout.ImageRect.Bottom;
                N.Layout.ImageRect.Right = Display.Layout.ImageRect.Right;
                N.Layout.ImageRect.Top = Display.Layout.ImageRect.Top;
                N.Layout.ImageRect.Left = Display.Layout.ImageRect.Left;
                N.Layout.FitMode = Display.Layout.FitMode;
                N.Orientation.Value = Display.Orientation.Value;
                ((N.InternalUseOnly() as ImGearPageDisplay).ARTPage as ImGearARTPage).Orientation.Value = (Display.ARTPage as ImGearARTPage).Orientation.Value;
                // Zoom and scroll are copied after layout and orientation, since they are taken
                // from Display in its current, already-oriented state.
                N.UpdateZoomFrom(Display.GetZoomInfo(this));
                N.UpdateScrollFrom(this, Display.GetScrollInfo(this));

                N.DrawToCanvas(this, ElementInProgressMarkCanvas, settings);

                if (AnnotationScaleSettings is ImGearWpfDisplayScaleSettings)
                {
                    (AnnotationScaleSettings as ImGearWpfDisplayScaleSettings).UpdateLayoutOnly = ignore;
                }
            }
        }


        /// <summary>
        /// Updates all annotations.
        /// </summary>
        /// <param name="updateLayoutOnly">
        /// The updateLayoutOnly parameter sets the UpdateLayoutOnly property of image scale
        /// settings.  This property indicates whether or not image scale settings should 
        /// be used to resize image only.  Do not set this parameter if you are calling this 
        /// method directly from an event handler
        /// </param>
        public void UpdateAnnotations(bool updateLayoutOnly)
        {
            if (updateLayoutOnly == false)
            {
                if (AnnotationScaleSettings is ImGearWpfDisplayScaleSettings)
                    (AnnotationScaleSettings as ImGearWpfDisplayScaleSettings).UpdateLayoutOnly = updateLayoutOnly;
            }

            // Same coalescing as Update: K prevents queuing a second annotation render while one
            // is pending, and it is set only when Display exists, otherwise nothing is queued.
            if (this.K == false)
            {
                if (Display != null)
                {
                    K = true;
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new System.Action<object>(RenderAnnotationsUpdate), (object)this);
                }
            }
        }

        /// <summary>
        /// An internal method used to render the deferred annotations update.
        /// </summary>
        /// <param name="o">
        /// Unused paramater of object type.
        /// </param>
        private void RenderAnnotationsUpdate(object o)
        {
            // Cleared before drawing so a new UpdateAnnotations call arriving during this pass is
            // not lost.
            K = false;

            if (Display != null)
            {
                ImGearRenderSettings settings = new ImGearRenderSettings();
                settings.DrawImage = false;
                settings.ImageScaleSettings = new ImGearNativeDisplayScaleSettings();
                settings.DrawAnnotations = true;
                settings.AnnotationScaleSettings = this.AnnotationScaleSettings;

                if (Display.ARTPage != null && AnnotationsAreAvailable() == true)
                {
                    DecorateRenderSettings(ref settings);
                    settings.HandlesEnabled = true;
                }

                Display.DrawToCanvas(this, ElementCanvas, settings);
                // Reset to layout-only after drawing, mirroring RenderUpdate, so the next
                // annotation render resizes only unless told otherwise.
                if (AnnotationScaleSettings is ImGearWpfDisplayScaleSettings)
                {
                    (AnnotationScaleSettings as ImGearWpfDisplayScaleSettings).UpdateLayoutOnly = true;
                }
            }
        }
#endregion // InProgress Mark

#region scroll bar manipulation

        /// <summary>
        /// Handles the SizeChanged event for the PageView.
        /// </summary>
        /// <param name="sender">
        /// The object that the event occurred on.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.Windows.SizeChangedEventArgs"/> associated with the event.
        /// </param>
        private void ImGearPageView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Both canvases are sized to the client area so the in-progress overlay stays the same
            // size as the page canvas.
            ImGearRectangle clientRect = ClientRectangle;
            if (ElementCanvas != null)
            {
                ElementCanvas.Width = clientRect.Width;
                ElementCanvas.Height = clientRect.Height;
            }
            if (ElementInProgressMarkCanvas != null)
            {
                ElementInProgressMarkCanvas.Width = clientRect.Width;
                ElementInProgressMarkCanvas.Height = clientRect.Height;
            }
            // Passing true keeps the layout-only flags as they are, so a resize does not force a
            // full rescale.
            Update(true);
        }

        /// <summary>
        /// An internal method used to handle the horizontal scrolling functionality on the page.
        /// </summary>
        /// <param name="sender">Object doing the event sending.</param>
        /// <param name="e">Event arguments sent by the event.</param>
        private void ElementHorizontalScrollBar_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            if (Display != null)
                Display.HandleScroll(this, ImGearScrollBarType.Horizontal, (int)e.NewValue);
        }

        /// <summary>
        /// An internal method used to handle the vertical scrolling functionality on the page.
        /// </summary>
        /// <param name="sender">Object doing the event sending.</param>
        /// <param name="e">Event arguments sent by the event.</param>
        private void ElementVerticalScrollBar_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            if (Display != null)
                Display.HandleScroll(this, ImGearScrollBarType.Vertical, (int)e.NewValue);
        }
#endregion //scroll bar manipulation
    }
}
