/*
 * Rebuilds the PageView's links to its display each time the static property-change callback runs.
 * The callback refreshes command availability, then stops unless the display wraps an
 * ImGearPageDisplay. Next it hooks display, ART-page and DICOM-settings events, and replaces each
 * PropertyWatcher field after disposing the old one. It then sets two-way bindings from the view's
 * dependency properties to the page and to its anti-aliasing, resampling and layout objects. The
 * ART page bounds, orientation and start-index bindings are made only when View access is granted.
 * The hook methods remove each handler before adding it, and Update runs last, after every watcher
 * and binding is in place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ImageGear.ART;
using ImageGear.Display;
using StringTable = ResourceStrings.StringTable;

namespace ImageGear.Windows.Controls
{
	public partial class PageView : Control, IImGearScrollableView, IImGearCommandManager
	{
		/// <summary>
		/// Has the dependency-property change-callback signature and acts on the instance passed as
		/// d. It reads pageView.Display rather than e.NewValue, because WPF raises this callback
		/// after the new value is stored, so Display already returns it. The work runs in a fixed
		/// order: requery, filter by display type, hook events, rebuild watchers and bindings, then
		/// Update.
		/// </summary>
		private static void OnDisplayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// A null owner has nothing to rebind, so the callback leaves at once.
			if( d == null )
			{
				return;
			}

			// A direct cast, not an as-check: the callback only handles PageView owners, and any
			// other owner type makes this line throw InvalidCastException.
			var pageView = (PageView)d;

			// This runs before the null check on the new value, so command availability is
			// refreshed both when a display is assigned and when it is cleared.
			pageView.OnRequerySuggested(EventArgs.Empty);

			// When the display is cleared, the callback stops after the requery. No watcher is
			// disposed and no binding is removed on this path, so the ones built for the previous
			// display stay attached.
			if( e.NewValue == null )
			{
				return;
			}

			// Only a display whose InternalUseOnly() result is an ImGearPageDisplay gets bound.
			// For any other result the method returns before hooking events or building watchers,
			// so nothing below runs. InternalUseOnly() is called twice: once for the type test and
			// once for the cast.
			ImGearPageDisplay page = null;
			if (pageView.Display.InternalUseOnly() is ImGearPageDisplay)
				page = (ImGearPageDisplay)pageView.Display.InternalUseOnly();
			else return;

			// View access defaults to allowed. It becomes false only when ARTPage is an
			// ImGearARTPage with a non-null AccessController that refuses
			// ImGearARTAccessRights.View. For example, if there is no access controller, the flag
			// stays true and the ART page block further down runs.
			bool isViewAccessAllowed = true;
			if((page != null) && (page.ARTPage != null) && (page.ARTPage is ImGearARTPage))
			{
				ImGearARTPage artPage = (ImGearARTPage)page.ARTPage;
				if (artPage.AccessController != null)
				{
					isViewAccessAllowed = artPage.AccessController.IsAccessAllowed(ImGearARTAccessRights.View);
				}
			}

			// hook the display events
			pageView.HookDisplayEvents();

			// Every watcher field follows the same steps: dispose the previous watcher, create a
			// new one, attach a handler. Disposing first matters: otherwise the old watcher would
			// keep its ValueChanged subscription to this view alongside the new one.
			if( pageView.pageWatcher != null )
			{
				pageView.pageWatcher.Dispose();
			}

			// The first four watchers take the Display object as their source and each uses its
			// own handler: page, ART page, value and DICOM changes. Only the third uses the shared
			// notifier_ValueChanged.
			pageView.pageWatcher = new PropertyWatcher(pageView.Display, StringTable.Get(2952));
			pageView.pageWatcher.ValueChanged += pageView.notifier_PageValueChanged;

			if (pageView.artPageWatcher != null)
			{
				pageView.artPageWatcher.Dispose();
			}
			pageView.artPageWatcher = new PropertyWatcher(pageView.Display, StringTable.Get(2961));
			pageView.artPageWatcher.ValueChanged += pageView.notifier_ARTPageValueChanged;

			if (pageView.displayValueWatcher != null)
			{
				pageView.displayValueWatcher.Dispose();
			}
			pageView.displayValueWatcher = new PropertyWatcher(pageView.Display, StringTable.Get(2976));
			pageView.displayValueWatcher.ValueChanged += pageView.notifier_ValueChanged;

			if (pageView.dicomWatcher != null)
			{
				pageView.dicomWatcher.Dispose();
			}
			pageView.dicomWatcher = new PropertyWatcher(pageView.Display, StringTable.Get(2983));
			pageView.dicomWatcher.ValueChanged += pageView.notifier_DicomValueChanged;

			if (pageView.orientationWatcher != null)
			{
				pageView.orientationWatcher.Dispose();
			}
			// From here until the scroll watchers, each watcher takes the view itself as its
			// source. Each one is followed by a binding that connects a dependency property of the
			// view to the page or one of its parts.
			pageView.orientationWatcher = new PropertyWatcher(pageView, StringTable.Get(3024));
			pageView.orientationWatcher.ValueChanged += pageView.notifier_ValueChanged;

			// orientation
			var orientationBinding = new Binding();
			// Source is the page display object resolved above. The path from the string table is
			// resolved against this fixed object, not against the view's DataContext.
			orientationBinding.Source = page;
			orientationBinding.Path = new PropertyPath(StringTable.Get(3057));
			// TwoWay means a change to the view's property is written back to the page. Changes on
			// the page flow to the view whenever the source raises change notifications for that
			// path.
			orientationBinding.Mode = BindingMode.TwoWay;
			// Clearing first removes any local value or earlier binding the property held, so the
			// new binding starts from the new page's value. Every binding below repeats this
			// clear-then-bind order.
			pageView.ClearValue(OrientationValueProperty);
			BindingOperations.SetBinding(pageView, OrientationValueProperty, orientationBinding);

			if (pageView.antiAliasingMethodWatcher != null)
			{
				pageView.antiAliasingMethodWatcher.Dispose();
			}
			pageView.antiAliasingMethodWatcher = new PropertyWatcher(pageView, StringTable.Get(3092));
			pageView.antiAliasingMethodWatcher.ValueChanged += pageView.notifier_ValueChanged;

			// anti-aliasing
			var antiAliasingBinding = new Binding();
			// The source is the AntiAliasing object the page holds at this moment, not the page
			// itself. If the page later holds a different AntiAliasing object, this binding keeps
			// following the one captured here.
			antiAliasingBinding.Source = page.AntiAliasing;
			antiAliasingBinding.Path = new PropertyPath(StringTable.Get(3129));
			antiAliasingBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(AntiAliasingMethodProperty);
			BindingOperations.SetBinding(pageView, AntiAliasingMethodProperty, antiAliasingBinding);

			// display summary LUT
			if (pageView.displaySummaryLUTWatcher != null)
			{
				pageView.displaySummaryLUTWatcher.Dispose();
			}
			// This is the only view-sourced watcher with a dedicated handler,
			// notifier_DisplaySummaryLUTValueChanged. All the other view-sourced watchers share
			// notifier_ValueChanged.
			pageView.displaySummaryLUTWatcher = new PropertyWatcher(pageView, StringTable.Get(3142));
			pageView.displaySummaryLUTWatcher.ValueChanged += pageView.notifier_DisplaySummaryLUTValueChanged;

			var displaySummaryLUTBinding = new Binding();
			// Like the orientation binding, the summary LUT binding uses the page itself as its
			// source, so its path is resolved directly on the ImGearPageDisplay.
			displaySummaryLUTBinding.Source = page;
			displaySummaryLUTBinding.Path = new PropertyPath(StringTable.Get(3187));
			displaySummaryLUTBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(DICOMDisplaySummaryLUTProperty);
			BindingExpressionBase DICOMDisplaySummaryLUTBinding = BindingOperations.SetBinding(pageView, DICOMDisplaySummaryLUTProperty, displaySummaryLUTBinding);

			if (pageView.antiAliasingThresholdWatcher != null)
			{
				pageView.antiAliasingThresholdWatcher.Dispose();
			}
			pageView.antiAliasingThresholdWatcher = new PropertyWatcher(pageView, StringTable.Get(3264));
			pageView.antiAliasingThresholdWatcher.ValueChanged += pageView.notifier_ValueChanged;

			// anti-aliasing threshold
			var antiAliasingThresholdBinding = new Binding();
			// The threshold binding shares the page.AntiAliasing source with the method binding
			// above. Only the path entry differs, so both follow the same captured anti-aliasing
			// object.
			antiAliasingThresholdBinding.Source = page.AntiAliasing;
			antiAliasingThresholdBinding.Path = new PropertyPath(StringTable.Get(3307));
			antiAliasingThresholdBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(AntiAliasingThresholdProperty);
			BindingExpressionBase AntiAliasingThresholdBinding = BindingOperations.SetBinding(pageView, AntiAliasingThresholdProperty, antiAliasingThresholdBinding);

			if (pageView.colorAntiAliasingMethodWatcher != null)
			{
				pageView.colorAntiAliasingMethodWatcher.Dispose();
			}
			pageView.colorAntiAliasingMethodWatcher = new PropertyWatcher(pageView, StringTable.Get(3326));
			pageView.colorAntiAliasingMethodWatcher.ValueChanged += pageView.notifier_ValueChanged;

			// color anti-aliasing
			var colorAntiAliasingBinding = new Binding();
			colorAntiAliasingBinding.Source = page.ColorAntiAliasing;
			// This reuses the path entry of the anti-aliasing method binding, resolved against the
			// ColorAntiAliasing object. The two settings objects therefore expose a member of the
			// same name, and each binding reads its own object.
			colorAntiAliasingBinding.Path = new PropertyPath(StringTable.Get(3129));
			colorAntiAliasingBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(ColorAntiAliasingMethodProperty);
			BindingOperations.SetBinding(pageView, ColorAntiAliasingMethodProperty, colorAntiAliasingBinding);

			if (pageView.layoutFitModeWatcher != null)
			{
				pageView.layoutFitModeWatcher.Dispose();
			}
			pageView.layoutFitModeWatcher = new PropertyWatcher(pageView, StringTable.Get(3373));
			pageView.layoutFitModeWatcher.ValueChanged += pageView.notifier_ValueChanged;

			// layout fit mode
			var layoutFitModeBinding = new Binding();
			// The layout bindings use page.Layout, or an object reached through it, as their
			// source. Each of those objects is read once here and captured, just like the
			// anti-aliasing sources.
			layoutFitModeBinding.Source = page.Layout;
			layoutFitModeBinding.Path = new PropertyPath(StringTable.Get(3400));
			layoutFitModeBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(LayoutFitModeProperty);
			BindingOperations.SetBinding(pageView, LayoutFitModeProperty, layoutFitModeBinding);

			if (pageView.layoutUseImageResolutionWatcher != null)
			{
				pageView.layoutUseImageResolutionWatcher.Dispose();
			}
			pageView.layoutUseImageResolutionWatcher = new PropertyWatcher(pageView, StringTable.Get(3415));
			pageView.layoutUseImageResolutionWatcher.ValueChanged += pageView.notifier_ValueChanged;

			// layout use image resolution
			var layoutUseImageResolutionBinding = new Binding();
			layoutUseImageResolutionBinding.Source = page.Layout;
			layoutUseImageResolutionBinding.Path = new PropertyPath(StringTable.Get(3464));
			layoutUseImageResolutionBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(LayoutUseImageResolutionProperty);
			BindingExpressionBase layoutUseImageResolutionExpression = BindingOperations.SetBinding(pageView, LayoutUseImageResolutionProperty, layoutUseImageResolutionBinding);

			if (pageView.layoutAlignmentHorizontalWatcher != null)
			{
				pageView.layoutAlignmentHorizontalWatcher.Dispose();
			}
			pageView.layoutAlignmentHorizontalWatcher = new PropertyWatcher(pageView, StringTable.Get(3501));
			pageView.layoutAlignmentHorizontalWatcher.ValueChanged += pageView.notifier_ValueChanged;

			// layout alignment horizontal
			var layoutAlignmentHorizontalBinding = new Binding();
			// page.Layout.Alignment is dereferenced now. If Layout were null, this line would
			// throw NullReferenceException, whereas a null AntiAliasing above would only leave
			// that binding without a source.
			layoutAlignmentHorizontalBinding.Source = page.Layout.Alignment;
			layoutAlignmentHorizontalBinding.Path = new PropertyPath(StringTable.Get(3552));
			layoutAlignmentHorizontalBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(LayoutAlignmentHorizontalProperty);
			BindingExpressionBase layoutAlignmentHorizontalExpression = BindingOperations.SetBinding(pageView, LayoutAlignmentHorizontalProperty, layoutAlignmentHorizontalBinding);

			if (pageView.layoutAlignmentVerticalWatcher != null)
			{
				pageView.layoutAlignmentVerticalWatcher.Dispose();
			}
			pageView.layoutAlignmentVerticalWatcher = new PropertyWatcher(pageView, StringTable.Get(3573));
			pageView.layoutAlignmentVerticalWatcher.ValueChanged += pageView.notifier_ValueChanged;

			// layout alignment vertical
			var layoutAlignmentVerticalBinding = new Binding();
			layoutAlignmentVerticalBinding.Source = page.Layout.Alignment;
			layoutAlignmentVerticalBinding.Path = new PropertyPath(StringTable.Get(3620));
			layoutAlignmentVerticalBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(LayoutAlignmentVerticalProperty);
			BindingExpressionBase layoutAlignmentVerticalExpression = BindingOperations.SetBinding(pageView, LayoutAlignmentVerticalProperty, layoutAlignmentVerticalBinding);

			if (pageView.layoutAspectRatioFixedWatcher != null)
			{
				pageView.layoutAspectRatioFixedWatcher.Dispose();
			}
			pageView.layoutAspectRatioFixedWatcher = new PropertyWatcher(pageView, StringTable.Get(3637));
			pageView.layoutAspectRatioFixedWatcher.ValueChanged += pageView.notifier_ValueChanged;

			// layout aspect ratio fixed
			var layoutAspectRatioFixedBinding = new Binding();
			// The fixed flag and the aspect-ratio value both bind to the same captured
			// page.Layout.AspectRatio object, through different path entries.
			layoutAspectRatioFixedBinding.Source = page.Layout.AspectRatio;
			layoutAspectRatioFixedBinding.Path = new PropertyPath(StringTable.Get(3682));
			layoutAspectRatioFixedBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(LayoutAspectRatioFixedProperty);
			BindingExpressionBase LayoutAspectRatioFixedBinding = BindingOperations.SetBinding(pageView, LayoutAspectRatioFixedProperty, layoutAspectRatioFixedBinding);

			if (pageView.layoutAspectRatioValueWatcher != null)
			{
				pageView.layoutAspectRatioValueWatcher.Dispose();
			}
			pageView.layoutAspectRatioValueWatcher = new PropertyWatcher(pageView, StringTable.Get(3693));
			pageView.layoutAspectRatioValueWatcher.ValueChanged += pageView.notifier_ValueChanged;

			// layout aspect ratio value
			var layoutAspectRatioValueBinding = new Binding();
			layoutAspectRatioValueBinding.Source = page.Layout.AspectRatio;
			layoutAspectRatioValueBinding.Path = new PropertyPath(StringTable.Get(3738));
			layoutAspectRatioValueBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(LayoutAspectRatioValueProperty);
			BindingOperations.SetBinding(pageView, LayoutAspectRatioValueProperty, layoutAspectRatioValueBinding);

			if (pageView.layoutClipRectangleBottomWatcher != null)
			{
				pageView.layoutClipRectangleBottomWatcher.Dispose();
			}
			pageView.layoutClipRectangleBottomWatcher = new PropertyWatcher(pageView, StringTable.Get(3749));
			pageView.layoutClipRectangleBottomWatcher.ValueChanged += pageView.notifier_ValueChanged;

			// layout clip rect
			var layoutClipRectangleBottomBinding = new Binding();
			// Each side of ClipRect gets its own watcher and binding. The four side path entries
			// used here (bottom, left, right, top) are reused unchanged for DeviceRect and
			// ImageRect.
			layoutClipRectangleBottomBinding.Source = page.Layout.ClipRect;
			layoutClipRectangleBottomBinding.Path = new PropertyPath(StringTable.Get(3800));
			layoutClipRectangleBottomBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(LayoutClipRectangleBottomProperty);
			BindingOperations.SetBinding(pageView, LayoutClipRectangleBottomProperty, layoutClipRectangleBottomBinding);

			if (pageView.layoutClipRectangleLeftWatcher != null)
			{
				pageView.layoutClipRectangleLeftWatcher.Dispose();
			}
			pageView.layoutClipRectangleLeftWatcher = new PropertyWatcher(pageView, StringTable.Get(3813));
			pageView.layoutClipRectangleLeftWatcher.ValueChanged += pageView.notifier_ValueChanged;

			// The left side uses the second of the shared side path entries. The device and image
			// rectangles pick it up again for their own left side.
			var layoutClipRectangleLeftBinding = new Binding();
			layoutClipRectangleLeftBinding.Source = page.Layout.ClipRect;
			layoutClipRectangleLeftBinding.Path = new PropertyPath(StringTable.Get(3860));
			layoutClipRectangleLeftBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(LayoutClipRectangleLeftProperty);
			BindingExpressionBase layoutClipRectangleLeftExpression = BindingOperations.SetBinding(pageView, LayoutClipRectangleLeftProperty, layoutClipRectangleLeftBinding);

			if (pageView.layoutClipRectangleRightWatcher != null)
			{
				pageView.layoutClipRectangleRightWatcher.Dispose();
			}
			pageView.layoutClipRectangleRightWatcher = new PropertyWatcher(pageView, StringTable.Get(3869));
			pageView.layoutClipRectangleRightWatcher.ValueChanged += pageView.notifier_ValueChanged;

			var layoutClipRectangleRightBinding = new Binding();
			layoutClipRectangleRightBinding.Source = page.Layout.ClipRect;
			layoutClipRectangleRightBinding.Path = new PropertyPath(StringTable.Get(3918));
			layoutClipRectangleRightBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(LayoutClipRectangleRightProperty);
			BindingExpressionBase layoutClipRectangleRightExpression = BindingOperations.SetBinding(pageView, LayoutClipRectangleRightProperty, layoutClipRectangleRightBinding);

			if (pageView.layoutClipRectangleTopWatcher != null)
			{
				pageView.layoutClipRectangleTopWatcher.Dispose();
			}
			pageView.layoutClipRectangleTopWatcher = new PropertyWatcher(pageView, StringTable.Get(3929));
			pageView.layoutClipRectangleTopWatcher.ValueChanged += pageView.notifier_ValueChanged;

			var layoutClipRectangleTopBinding = new Binding();
			layoutClipRectangleTopBinding.Source = page.Layout.ClipRect;
			layoutClipRectangleTopBinding.Path = new PropertyPath(StringTable.Get(3974));
			layoutClipRectangleTopBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(LayoutClipRectangleTopProperty);
			BindingExpressionBase layoutClipRectangleTopExpression = BindingOperations.SetBinding(pageView, LayoutClipRectangleTopProperty, layoutClipRectangleTopBinding);

			if (pageView.layoutDeviceRectangleBottomWatcher != null)
			{
				pageView.layoutDeviceRectangleBottomWatcher.Dispose();
			}
			pageView.layoutDeviceRectangleBottomWatcher = new PropertyWatcher(pageView, StringTable.Get(3981));
			pageView.layoutDeviceRectangleBottomWatcher.ValueChanged += pageView.notifier_ValueChanged;

			// layout device rect
			var layoutDeviceRectangleBottomBinding = new Binding();
			// The DeviceRect bindings reuse ClipRect's side path entries, resolved against the
			// device rectangle object. Their watchers, however, each have their own path entry,
			// like every other watcher here.
			layoutDeviceRectangleBottomBinding.Source = page.Layout.DeviceRect;
			layoutDeviceRectangleBottomBinding.Path = new PropertyPath(StringTable.Get(3800));
			layoutDeviceRectangleBottomBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(LayoutDeviceRectangleBottomProperty);
			BindingExpressionBase layoutDeviceRectangleBottomExpression = BindingOperations.SetBinding(pageView, LayoutDeviceRectangleBottomProperty, layoutDeviceRectangleBottomBinding);

			if (pageView.layoutDeviceRectangleLeftWatcher != null)
			{
				pageView.layoutDeviceRectangleLeftWatcher.Dispose();
			}
			pageView.layoutDeviceRectangleLeftWatcher = new PropertyWatcher(pageView, StringTable.Get(4036));
			pageView.layoutDeviceRectangleLeftWatcher.ValueChanged += pageView.notifier_ValueChanged;

			var layoutDeviceRectangleLeftBinding = new Binding();
			layoutDeviceRectangleLeftBinding.Source = page.Layout.DeviceRect;
			layoutDeviceRectangleLeftBinding.Path = new PropertyPath(StringTable.Get(3860));
			layoutDeviceRectangleLeftBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(LayoutDeviceRectangleLeftProperty);
			BindingOperations.SetBinding(pageView, LayoutDeviceRectangleLeftProperty, layoutDeviceRectangleLeftBinding);

			if (pageView.layoutDeviceRectangleRightWatcher != null)
			{
				pageView.layoutDeviceRectangleRightWatcher.Dispose();
			}
			pageView.layoutDeviceRectangleRightWatcher = new PropertyWatcher(pageView, StringTable.Get(4087));
			pageView.layoutDeviceRectangleRightWatcher.ValueChanged += pageView.notifier_ValueChanged;

			var layoutDeviceRectangleRightBinding = new Binding();
			layoutDeviceRectangleRightBinding.Source = page.Layout.DeviceRect;
			layoutDeviceRectangleRightBinding.Path = new PropertyPath(StringTable.Get(3918));
			layoutDeviceRectangleRightBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(LayoutDeviceRectangleRightProperty);
			BindingExpressionBase layoutDeviceRectangleRightExpression = BindingOperations.SetBinding(pageView, LayoutDeviceRectangleRightProperty, layoutDeviceRectangleRightBinding);

			if (pageView.layoutDeviceRectangleTopWatcher != null)
			{
				pageView.layoutDeviceRectangleTopWatcher.Dispose();
			}
			pageView.layoutDeviceRectangleTopWatcher = new PropertyWatcher(pageView, StringTable.Get(4140));
			pageView.layoutDeviceRectangleTopWatcher.ValueChanged += pageView.notifier_ValueChanged;

			var layoutDeviceRectangleTopBinding = new Binding();
			layoutDeviceRectangleTopBinding.Source = page.Layout.DeviceRect;
			layoutDeviceRectangleTopBinding.Path = new PropertyPath(StringTable.Get(3974));
			layoutDeviceRectangleTopBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(LayoutDeviceRectangleTopProperty);
			BindingExpressionBase layoutDeviceRectangleTopExpression = BindingOperations.SetBinding(pageView, LayoutDeviceRectangleTopProperty, layoutDeviceRectangleTopBinding);

			if (pageView.layoutImageRectangleBottomWatcher != null)
			{
				pageView.layoutImageRectangleBottomWatcher.Dispose();
			}
			pageView.layoutImageRectangleBottomWatcher = new PropertyWatcher(pageView, StringTable.Get(4189));
			pageView.layoutImageRectangleBottomWatcher.ValueChanged += pageView.notifier_ValueChanged;

			// layout image rect
			var layoutImageRectangleBottomBinding = new Binding();
			// The ImageRect bindings repeat the same four shared side paths against
			// page.Layout.ImageRect, captured now like the other rectangle objects.
			layoutImageRectangleBottomBinding.Source = page.Layout.ImageRect;
			layoutImageRectangleBottomBinding.Path = new PropertyPath(StringTable.Get(3800));
			layoutImageRectangleBottomBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(LayoutImageRectangleBottomProperty);
			BindingOperations.SetBinding(pageView, LayoutImageRectangleBottomProperty, layoutImageRectangleBottomBinding);

			if (pageView.layoutImageRectangleLeftWatcher != null)
			{
				pageView.layoutImageRectangleLeftWatcher.Dispose();
			}
			pageView.layoutImageRectangleLeftWatcher = new PropertyWatcher(pageView, StringTable.Get(4242));
			pageView.layoutImageRectangleLeftWatcher.ValueChanged += pageView.notifier_ValueChanged;

			var layoutImageRectangleLeftBinding = new Binding();
			layoutImageRectangleLeftBinding.Source = page.Layout.ImageRect;
			layoutImageRectangleLeftBinding.Path = new PropertyPath(StringTable.Get(3860));
			layoutImageRectangleLeftBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(LayoutImageRectangleLeftProperty);
			BindingOperations.SetBinding(pageView, LayoutImageRectangleLeftProperty, layoutImageRectangleLeftBinding);

			if (pageView.layoutImageRectangleRightWatcher != null)
			{
				pageView.layoutImageRectangleRightWatcher.Dispose();
			}
			pageView.layoutImageRectangleRightWatcher = new PropertyWatcher(pageView, StringTable.Get(4291));
			pageView.layoutImageRectangleRightWatcher.ValueChanged += pageView.notifier_ValueChanged;

			var layoutImageRectangleRightBinding = new Binding();
			layoutImageRectangleRightBinding.Source = page.Layout.ImageRect;
			layoutImageRectangleRightBinding.Path = new PropertyPath(StringTable.Get(3918));
			layoutImageRectangleRightBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(LayoutImageRectangleRightProperty);
			BindingExpressionBase layoutImageRectangleRightExpression = BindingOperations.SetBinding(pageView, LayoutImageRectangleRightProperty, layoutImageRectangleRightBinding);

			if (pageView.layoutImageRectangleTopWatcher != null)
			{
				pageView.layoutImageRectangleTopWatcher.Dispose();
			}
			pageView.layoutImageRectangleTopWatcher = new PropertyWatcher(pageView, StringTable.Get(4342));
			pageView.layoutImageRectangleTopWatcher.ValueChanged += pageView.notifier_ValueChanged;

			var layoutImageRectangleTopBinding = new Binding();
			layoutImageRectangleTopBinding.Source = page.Layout.ImageRect;
			layoutImageRectangleTopBinding.Path = new PropertyPath(StringTable.Get(3974));
			layoutImageRectangleTopBinding.Mode = BindingMode.TwoWay;
			pageView.ClearValue(LayoutImageRectangleTopProperty);
			BindingExpressionBase layoutImageRectangleTopExpression = BindingOperations.SetBinding(pageView, LayoutImageRectangleTopProperty, layoutImageRectangleTopBinding);

			if (pageView.resamplingWatcher != null)
			{
				pageView.resamplingWatcher.Dispose();
			}
			pageView.resamplingWatcher = new PropertyWatcher(pageView, StringTable.Get(4389));
			pageView.resamplingWatcher.ValueChanged += pageView.notifier_ValueChanged;

			// resampling
			var resamplingExpression = new Binding();
			// Resampling reuses the path entry of both anti-aliasing method bindings, applied to
			// the page.Resampling object. This is the last binding made regardless of access
			// rights.
			resamplingExpression.Source = page.Resampling;
			resamplingExpression.Path = new PropertyPath(StringTable.Get(3129));
			resamplingExpression.Mode = BindingMode.TwoWay;
			pageView.ClearValue(ResamplingProperty);
			BindingExpressionBase ResamplingBinding = BindingOperations.SetBinding(pageView, ResamplingProperty, resamplingExpression);

			// When View access is refused, this whole block is skipped. The ARTPage* properties
			// are then neither cleared nor rebound, and their watchers are not replaced.
			if (isViewAccessAllowed)
			{
				if (pageView.artPageBoundsWatcher != null)
				{
					pageView.artPageBoundsWatcher.Dispose();
				}
				pageView.artPageBoundsWatcher = new PropertyWatcher(pageView, StringTable.Get(4410));
				pageView.artPageBoundsWatcher.ValueChanged += pageView.notifier_ValueChanged;

				// ARTPage parameters
				// Bounds
				Binding ARTPageBoundsBinding = new Binding();
				// All five bounds bindings (the whole bounds plus its four sides) take the page
				// itself as their source, unlike the layout sides, which bind to rectangle
				// sub-objects. Their path entries are therefore resolved starting from the page
				// display.
				ARTPageBoundsBinding.Source = page;
				ARTPageBoundsBinding.Path = new PropertyPath(StringTable.Get(4437));
				ARTPageBoundsBinding.Mode = BindingMode.TwoWay;
				pageView.ClearValue(ARTPageBoundsProperty);
				BindingOperations.SetBinding(pageView, ARTPageBoundsProperty, ARTPageBoundsBinding);

				if (pageView.artPageBoundsBottomWatcher != null)
				{
					pageView.artPageBoundsBottomWatcher.Dispose();
				}
				pageView.artPageBoundsBottomWatcher = new PropertyWatcher(pageView, StringTable.Get(4466));
				pageView.artPageBoundsBottomWatcher.ValueChanged += pageView.notifier_ValueChanged;

				// The bottom, left, right and top sides get their own properties next to the
				// whole-bounds binding. The view can then watch and write each side on its own.
				Binding ARTPageBoundsBottomBinding = new Binding();
				ARTPageBoundsBottomBinding.Source = page;
				ARTPageBoundsBottomBinding.Path = new PropertyPath(StringTable.Get(4505));
				ARTPageBoundsBottomBinding.Mode = BindingMode.TwoWay;
				pageView.ClearValue(ARTPageBoundsBottomProperty);
				BindingOperations.SetBinding(pageView, ARTPageBoundsBottomProperty, ARTPageBoundsBottomBinding);

				if (pageView.artPageBoundsLeftWatcher != null)
				{
					pageView.artPageBoundsLeftWatcher.Dispose();
				}
				pageView.artPageBoundsLeftWatcher = new PropertyWatcher(pageView, StringTable.Get(4548));
				pageView.artPageBoundsLeftWatcher.ValueChanged += pageView.notifier_ValueChanged;

				Binding ARTPageBoundsLeftBinding = new Binding();
				ARTPageBoundsLeftBinding.Source = page;
				ARTPageBoundsLeftBinding.Path = new PropertyPath(StringTable.Get(4583));
				ARTPageBoundsLeftBinding.Mode = BindingMode.TwoWay;
				pageView.ClearValue(ARTPageBoundsLeftProperty);
				BindingExpressionBase ARTPageBoundsLeftBinding2 = BindingOperations.SetBinding(pageView, ARTPageBoundsLeftProperty, ARTPageBoundsLeftBinding);

				if (pageView.artPageBoundsRightWatcher != null)
				{
					pageView.artPageBoundsRightWatcher.Dispose();
				}
				pageView.artPageBoundsRightWatcher = new PropertyWatcher(pageView, StringTable.Get(4622));
				pageView.artPageBoundsRightWatcher.ValueChanged += pageView.notifier_ValueChanged;

				Binding ARTPageBoundsRightBinding = new Binding();
				ARTPageBoundsRightBinding.Source = page;
				ARTPageBoundsRightBinding.Path = new PropertyPath(StringTable.Get(4659));
				ARTPageBoundsRightBinding.Mode = BindingMode.TwoWay;
				pageView.ClearValue(ARTPageBoundsRightProperty);
				BindingOperations.SetBinding(pageView, ARTPageBoundsRightProperty, ARTPageBoundsRightBinding);

				if (pageView.artPageBoundsTopWatcher != null)
				{
					pageView.artPageBoundsTopWatcher.Dispose();
				}
				pageView.artPageBoundsTopWatcher = new PropertyWatcher(pageView, StringTable.Get(4700));
				pageView.artPageBoundsTopWatcher.ValueChanged += pageView.notifier_ValueChanged;

				Binding ARTPageBoundsTopBinding = new Binding();
				ARTPageBoundsTopBinding.Source = page;
				ARTPageBoundsTopBinding.Path = new PropertyPath(StringTable.Get(4733));
				ARTPageBoundsTopBinding.Mode = BindingMode.TwoWay;
				pageView.ClearValue(ARTPageBoundsTopProperty);
				BindingExpressionBase ARTPageBoundsTopBinding2 = BindingOperations.SetBinding(pageView, ARTPageBoundsTopProperty, ARTPageBoundsTopBinding);

				if (pageView.artPageOrientationWatcher != null)
				{
					pageView.artPageOrientationWatcher.Dispose();
				}
				pageView.artPageOrientationWatcher = new PropertyWatcher(pageView, StringTable.Get(4770));
				pageView.artPageOrientationWatcher.ValueChanged += pageView.notifier_ValueChanged;

				// Orientation
				Binding ARTPageOrientationBinding = new Binding();
				// Orientation is bound twice, as ARTPageOrientation and ARTPageOrientationValue.
				// Both use the page as their source, through different path entries, and each has
				// its own watcher.
				ARTPageOrientationBinding.Source = page;
				ARTPageOrientationBinding.Path = new PropertyPath(StringTable.Get(4807));
				ARTPageOrientationBinding.Mode = BindingMode.TwoWay;
				pageView.ClearValue(ARTPageOrientationProperty);
				BindingOperations.SetBinding(pageView, ARTPageOrientationProperty, ARTPageOrientationBinding);

				if (pageView.artPageOrientationValueWatcher != null)
				{
					pageView.artPageOrientationValueWatcher.Dispose();
				}
				pageView.artPageOrientationValueWatcher = new PropertyWatcher(pageView, StringTable.Get(4846));
				pageView.artPageOrientationValueWatcher.ValueChanged += pageView.notifier_ValueChanged;

				Binding ARTPageOrientationValueBinding = new Binding();
				ARTPageOrientationValueBinding.Source = page;
				ARTPageOrientationValueBinding.Path = new PropertyPath(StringTable.Get(4893));
				ARTPageOrientationValueBinding.Mode = BindingMode.TwoWay;
				pageView.ClearValue(ARTPageOrientationValueProperty);
				BindingExpressionBase ARTPageOrientationValueBinding2 = BindingOperations.SetBinding(pageView, ARTPageOrientationValueProperty, ARTPageOrientationValueBinding);

				if (pageView.artPageStartIndexWatcher != null)
				{
					pageView.artPageStartIndexWatcher.Dispose();
				}
				pageView.artPageStartIndexWatcher = new PropertyWatcher(pageView, StringTable.Get(4944));
				pageView.artPageStartIndexWatcher.ValueChanged += pageView.notifier_ValueChanged;

				// Start Index
				Binding ARTPageStartIndexBinding = new Binding();
				// The start index is the last ART binding. Like the others in this block, it is
				// two-way against the page.
				ARTPageStartIndexBinding.Source = page;
				ARTPageStartIndexBinding.Path = new PropertyPath(StringTable.Get(4979));
				ARTPageStartIndexBinding.Mode = BindingMode.TwoWay;
				pageView.ClearValue(ARTPageStartIndexProperty);
				BindingExpressionBase ARTPageStartIndexExpression = BindingOperations.SetBinding(pageView, ARTPageStartIndexProperty, ARTPageStartIndexBinding);
			}

			// The three scroll watchers return to the Display object as their source and report
			// through the shared handler. They are rebuilt whether or not View access was granted.
			if (pageView.scrollViewWatcher1 != null)
			{
				pageView.scrollViewWatcher1.Dispose();
			}
			pageView.scrollViewWatcher1 = new PropertyWatcher(pageView.Display, StringTable.Get(5016));
			pageView.scrollViewWatcher1.ValueChanged += pageView.notifier_ValueChanged;

			if (pageView.scrollViewWatcher2 != null)
			{
				pageView.scrollViewWatcher2.Dispose();
			}
			pageView.scrollViewWatcher2 = new PropertyWatcher(pageView.Display, StringTable.Get(5033));
			pageView.scrollViewWatcher2.ValueChanged += pageView.notifier_ValueChanged;

			if (pageView.scrollViewWatcher3 != null)
			{
				pageView.scrollViewWatcher3.Dispose();
			}
			pageView.scrollViewWatcher3 = new PropertyWatcher(pageView.Display, StringTable.Get(5054));
			pageView.scrollViewWatcher3.ValueChanged += pageView.notifier_ValueChanged;
			// Update runs once, after every watcher has been replaced and every binding attached.
			// By then the view's bound properties already refer to the new page.
			pageView.Update();
		}

		/// <summary>
		/// Subscribed in HookDisplayEvents; it passes the display's scroll event arguments on to
		/// OnScrollChanged unchanged.
		/// </summary>
		private void Display_ScrollChanged(object sender, ImGearScrollChangedEventArgs e)
		{
			OnScrollChanged(e);
		}

		/// <summary>
		/// Subscribes the view to the ART page's five mark events: changed, added, removed, z-order
		/// changed and selection changed. It removes each handler before adding it, so with
		/// ordinary delegate-backed events, calling it again does not add a second subscription.
		/// </summary>
		private void HookARTPageEvents()
		{
			// Only null is checked. Each line below casts ARTPage to ImGearARTPage, so an ARTPage
			// of another type throws InvalidCastException at the first cast.
			if (this.Display.ARTPage == null)
				return;
			((ImGearARTPage)this.Display.ARTPage).MarkChanged -= new ImGearARTMarkEventHandler(PageView_MarkChanged);
			((ImGearARTPage)this.Display.ARTPage).MarkAdded -= new ImGearARTMarkEventHandler(PageView_MarkAdded);
			((ImGearARTPage)this.Display.ARTPage).MarkRemoved -= new ImGearARTMarkEventHandler(PageView_MarkRemoved);
			((ImGearARTPage)this.Display.ARTPage).MarkZOrderChanged -= new ImGearARTMarkEventHandler(PageView_MarkZOrderChanged);
			((ImGearARTPage)this.Display.ARTPage).MarkSelectionChanged -= new ImGearARTMarkEventHandler(PageView_MarkSelectionChanged);
			((ImGearARTPage)this.Display.ARTPage).MarkChanged += new ImGearARTMarkEventHandler(PageView_MarkChanged);
			((ImGearARTPage)this.Display.ARTPage).MarkAdded += new ImGearARTMarkEventHandler(PageView_MarkAdded);
			((ImGearARTPage)this.Display.ARTPage).MarkRemoved += new ImGearARTMarkEventHandler(PageView_MarkRemoved);
			((ImGearARTPage)this.Display.ARTPage).MarkZOrderChanged += new ImGearARTMarkEventHandler(PageView_MarkZOrderChanged);
			((ImGearARTPage)this.Display.ARTPage).MarkSelectionChanged += new ImGearARTMarkEventHandler(PageView_MarkSelectionChanged);
		}

		/// <summary>
		/// Subscribes to the DICOM settings' summary-LUT update and then pulls the current LUT at
		/// once, so the view does not wait for the next update event.
		/// </summary>
		private void HookDICOMDisplaySettingsEvents()
		{
			// Without DICOM display settings, the method returns before subscribing, and
			// RefreshDisplaySummaryLUT is not called either.
			if (this.Display.DICOMDisplaySettings == null)
				return;
			// Removing before adding keeps a single subscription when this method runs again for
			// the same settings object.
			this.Display.DICOMDisplaySettings.DisplaySummaryLUTUpdated -= new EventHandler(DICOMDisplaySettings_DisplaySummaryLUTUpdated);
			this.Display.DICOMDisplaySettings.DisplaySummaryLUTUpdated += new EventHandler(DICOMDisplaySettings_DisplaySummaryLUTUpdated);
			// The refresh comes after the subscription, so an update raised during or after the
			// refresh still reaches the handler.
			RefreshDisplaySummaryLUT();
		}

		/// <summary>
		/// Subscribes to the display's scroll, scroll-change, zoom and LUT events, then hooks the
		/// ART page and DICOM settings events and refreshes the display state. OnDisplayChanged
		/// calls it before building any watcher.
		/// </summary>
		private void HookDisplayEvents()
		{
			// With no display there is nothing to hook. The ART page and DICOM hooks and the state
			// refresh are skipped as well, because they all read through Display.
			if (this.Display == null)
				return;
			// All four handlers are removed before any is added. For ordinary events, removing a
			// handler that is not attached does nothing, so a first call and a repeated call both
			// end with one subscription each.
			this.Display.PageScrolled -= new EventHandler(Display_PageScrolled);
			this.Display.ScrollChanged -= new ImGearScrollChangedEventHandler(Display_ScrollChanged);
			this.Display.PageZoomed -= new EventHandler(Display_PageZoomed);
			this.Display.LUTUpdated -= new EventHandler(Display_LUTUpdated);
			this.Display.PageScrolled += new EventHandler(Display_PageScrolled);
			this.Display.ScrollChanged += new ImGearScrollChangedEventHandler(Display_ScrollChanged);
			this.Display.PageZoomed += new EventHandler(Display_PageZoomed);
			this.Display.LUTUpdated += new EventHandler(Display_LUTUpdated);
			// The nested hooks run after the display's own events and before RefreshDisplayState.
			// Each nested hook does its own null check on the object it reads from Display.
			HookARTPageEvents();
			HookDICOMDisplaySettingsEvents();
			// RefreshDisplayState runs last here, after every event subscription is in place.
			RefreshDisplayState();
		}
	}
}
