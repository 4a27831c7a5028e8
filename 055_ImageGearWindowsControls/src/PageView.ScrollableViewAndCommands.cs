/*
 * Connects the PageView control to its page display and to the annotation layer. Handlers for
 * property-changed and value-changed notifications re-hook channel and summary-LUT events and then
 * call RequerySuggestedImpl, while mark and zoom/scroll events are passed on to the control's own
 * On… methods. The scrollable-view members read and write the two WPF ScrollBar template parts,
 * ElementHorizontalScrollBar and ElementVerticalScrollBar, together with the
 * horizontalScrollBarMouseEnabled and verticalScrollBarMouseEnabled flags, and report layout
 * changes back through Display.UpdateScrollFrom. The command properties each build one
 * ImGearDelegateCommand on first access, pairing an execute handler with a check that needs a
 * Display, and for mark commands also an ART page. Mark commands act through markTool only when
 * AnnotationsAreAvailable() is true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using ART = ImageGear.ART;
using Core = ImageGear.Core;
using WpfInput = System.Windows.Input;
using Display = ImageGear.Display;
using System.ComponentModel;
using IG = ImageGear.Display;
using System.Windows.Input;

namespace ImageGear.Windows.Controls
{
	/// <summary>
	/// Represents the WPF Presentation component's Image View object for page document. 
	/// </summary>
	public partial class PageView : Control, Display.IImGearScrollableView, IImGearCommandManager
	{
		#region functions
		/// <summary>
		/// Removing the handler before adding it means repeated calls leave one registration of
		/// this handler on the summary LUT, not one per call. When there is no summary LUT, nothing
		/// is hooked.
		/// </summary>
		void CreateDisplaySummaryLUTPropertyChangedHandler()
		{
			if (Display.DICOMDisplaySettings.DisplaySummaryLUT == null)
				return;
			Display.DICOMDisplaySettings.DisplaySummaryLUT.PropertyChanged -= new PropertyChangedEventHandler(DisplaySummaryLUT_PropertyChanged);
			Display.DICOMDisplaySettings.DisplaySummaryLUT.PropertyChanged += new PropertyChangedEventHandler(DisplaySummaryLUT_PropertyChanged);
		}


		/// <summary>
		/// Every property change on the summary LUT goes to RequerySuggestedImpl, the same path
		/// used by the channel, LUT and value-changed handlers below.
		/// </summary>
		void DisplaySummaryLUT_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			RequerySuggestedImpl();
		}

		/// <summary>
		/// Hooks the Channels collection first and then each channel in it. When Display.Channels
		/// is null, nothing is hooked at either level.
		/// </summary>
		private void AddPropertyChangedHandlers()
		{
			if (Display.Channels == null)
				return;

			// Same remove-then-add pattern as the summary LUT, so calling this again after a page
			// change does not double the handler.
			Display.Channels.PropertyChanged -= new PropertyChangedEventHandler(Channels_PropertyChanged);
			Display.Channels.PropertyChanged += new PropertyChangedEventHandler(Channels_PropertyChanged);

			AddChannelPropertyChangedHandlers();
		}

		/// <summary>
		/// Walks the channels present at call time. Channels that appear later are hooked when
		/// Channels_PropertyChanged calls this method again.
		/// </summary>
		private void AddChannelPropertyChangedHandlers()
		{ 
			if (Display.Channels == null) 
				return;

			// Each channel gets the remove-then-add pair, so channels already hooked keep a single
			// registration when the loop reruns.
			for (int i = 0; i < Display.Channels.Count; i++)
			{
				Display.Channels[i].PropertyChanged -= new PropertyChangedEventHandler(Channel_PropertyChanged);
				Display.Channels[i].PropertyChanged += new PropertyChangedEventHandler(Channel_PropertyChanged);
			}
		}

		void Channel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			RequerySuggestedImpl();
		}

		/// <summary>
		/// Re-runs the per-channel subscription before the requery, so that any channel now in the
		/// collection is hooked before command state is re-evaluated.
		/// </summary>
		void Channels_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			AddChannelPropertyChangedHandlers();			
			RequerySuggestedImpl();            
		}

		/// <summary>
		/// The mark selection, z-order and change events are handed straight to the matching On…
		/// methods with the same event arguments.
		/// </summary>
		void PageView_MarkSelectionChanged(object sender, ART.ImGearARTMarkEventArgs e)
		{
			OnMarkSelectionChanged(e);
		}

		void PageView_MarkZOrderChanged(object sender, ART.ImGearARTMarkEventArgs e)
		{
			OnMarkZOrderChanged(e);
		}

		/// <summary>
		/// Removing a mark changes the MarkCount that CanMarkBringToFront and CanMarkSendToBack
		/// test, so RequerySuggested is raised before the removal itself is announced.
		/// </summary>
		void PageView_MarkRemoved(object sender, ART.ImGearARTMarkEventArgs e)
		{
			OnRequerySuggested(EventArgs.Empty);
			OnMarkRemoved(e);
		}

		void PageView_MarkChanged(object sender, ART.ImGearARTMarkEventArgs e)
		{
			OnMarkChanged(e);
		}
        
		/// <summary>
		/// Same order as removal: adding a mark can lift MarkCount above 1 and enable the z-order
		/// commands, so the requery comes first.
		/// </summary>
		void PageView_MarkAdded(object sender, ART.ImGearARTMarkEventArgs e)
		{
			OnRequerySuggested(EventArgs.Empty);
			OnMarkAdded(e);			
		}

		/// <summary>
		/// The display's zoom and scroll notifications are raised again as this control's
		/// PageZoomed and PageScrolled events.
		/// </summary>
		void Display_PageZoomed(object sender, EventArgs e)
		{			
			OnPageZoomed(e);
		}

		void Display_PageScrolled(object sender, EventArgs e)
		{
			OnPageScrolled(e);
		}

		/// <summary>
		/// A LUT update on the display only triggers RequerySuggestedImpl here.
		/// </summary>
		void Display_LUTUpdated(object sender, EventArgs e)
		{	       
			RequerySuggestedImpl();
		}

		void DICOMDisplaySettings_DisplaySummaryLUTUpdated(object sender, EventArgs e)
		{
			RequerySuggestedImpl();
		}
		
		void notifier_ValueChanged(object sender, EventArgs e)
		{
			RequerySuggestedImpl();
		}
		
		/// <summary>
		/// When the ART page value changes, RequerySuggested is raised, ProcessARTMarkImageChange
		/// runs, and then RequerySuggestedImpl runs, in that order.
		/// </summary>
		void notifier_ARTPageValueChanged(object sender, EventArgs e)
		{
			OnRequerySuggested(EventArgs.Empty);
			ProcessARTMarkImageChange();
			RequerySuggestedImpl();
		}
		
		/// <summary>
		/// Reacts to a new page. It first reconnects the ART page when annotations are available.
		/// It then copies the page's channels into the presentation display and re-hooks the
		/// channel handlers.
		/// </summary>
		void notifier_PageValueChanged(object sender, EventArgs e)
		{
			// The ART page is reconnected before the type check below, so it happens even when the
			// early return is taken.
			if (AnnotationsAreAvailable())
				ConnectArtPage();

			Display.ImGearPageDisplay page;
			// Only an ImGearPageDisplay carries the channels copied below. For any other result of
			// InternalUseOnly() the method returns without re-hooking or calling
			// RequerySuggestedImpl.
			if (Display.InternalUseOnly() is Display.ImGearPageDisplay)
				page = (Display.ImGearPageDisplay)Display.InternalUseOnly();
			else
				return;

			// When the page has no channels, ChannelsProperty is left holding its previous value
			// instead of being set to null.
			if (page.Channels != null)
				Display.SetValue(IG.ImGearPresentationPageDisplay.ChannelsProperty, page.Channels);

			// Runs after the channels are copied, so the hooks are made against the display's
			// channels as they stand after this update.
			AddPropertyChangedHandlers();
            
			RequerySuggestedImpl();
		}

		/// <summary>
		/// A new DICOM value rebuilds the DICOM display settings handlers before command state is
		/// re-queried.
		/// </summary>
		void notifier_DicomValueChanged(object sender, EventArgs e)
		{
			CreateDICOMDisplaySettingsHandlers();
			RequerySuggestedImpl();
		}

		/// <summary>
		/// Returns with no requery at all when the display has no DICOM settings, because the
		/// summary LUT is reached through them.
		/// </summary>
		void notifier_DisplaySummaryLUTValueChanged(object sender, EventArgs e)
		{
			if (Display.DICOMDisplaySettings == null)
				return;
            
			CreateDisplaySummaryLUTPropertyChangedHandler();
                         
			RequerySuggestedImpl();
		}

		/// <summary>
		/// ConnectArtPage and DisconnectArtPage are thin wrappers over pageArtConnector.
		/// ConnectArtPage is used by notifier_PageValueChanged.
		/// </summary>
		private void ConnectArtPage()
		{
			pageArtConnector.ConnectARTPage();
		}

		private void DisconnectArtPage()
		{
			pageArtConnector.DisconnectARTPage();
		}
		#endregion 
		
		#region IImGearScrollableView interface implementation
		/// <summary>
		/// Return the client rectangle of visible area in current view. 
		/// </summary>
		public Core.ImGearRectangle ClientRectangle
		{
			// Builds a zero-based rectangle whose Right and Bottom are the last usable pixel index
			// on each axis. A scroll bar's thickness is subtracted only when its Visibility is
			// Visible, so a collapsed bar takes no space.
			get
			{
				Core.ImGearRectangle rect = new Core.ImGearRectangle();

				rect.Top = 0;
				rect.Left = 0;
				// ActualWidth is truncated to an int before the 1 is subtracted. For example, an
				// ActualWidth of 500.7 with a visible vertical bar of Width 17 gives Right = 500 -
				// 1 - 17 = 482.
				rect.Right = (int)ActualWidth - 1;
				if (ElementVerticalScrollBar != null)
				{
					if (ElementVerticalScrollBar.Visibility == Visibility.Visible)
						rect.Right -= (int)ElementVerticalScrollBar.Width;
				}

				rect.Bottom = (int)ActualHeight - 1;
				if (ElementHorizontalScrollBar != null)
				{
					if (ElementHorizontalScrollBar.Visibility == Visibility.Visible)
						rect.Bottom -= (int)ElementHorizontalScrollBar.Height;
				}

				// Clamps to 0 when the control is narrower or shorter than a visible scroll bar,
				// so Right and Bottom are never negative.
				if (rect.Right < 0)
					rect.Right = 0;
				if (rect.Bottom < 0)
					rect.Bottom = 0;
                
				return rect;
			}
		}

		/// <summary>
		/// Enables or disables the WPF ScrollBar.
		/// </summary>
        /// <param name="scrollBarType">The ScrollBar Type to enable or disable (Horizontal or Vertical)</param>
        /// <param name="state">Boolean value indicating the required state (Enable/Disable). </param>
		public void EnableScrollBar(Display.ImGearScrollBarType scrollBarType, bool state)
        {
            // Returns with no change, not even to the mouse-enabled flag, when the requested bar
            // is missing from the template.
            switch (scrollBarType)
            {
				case IG.ImGearScrollBarType.Horizontal:
					if (ElementHorizontalScrollBar == null)
						return;
					horizontalScrollBarMouseEnabled = state;
					// Disabling takes effect at once by setting IsEnabled to false. Enabling only
					// sets the flag and leaves IsEnabled to Update(), which is why
					// IsScrollBarEnabled checks both values.
					if (state == false)
					{
						ElementHorizontalScrollBar.IsEnabled = state;
						return;
					}
					Update();
					break;

				case IG.ImGearScrollBarType.Vertical:
					if (ElementVerticalScrollBar == null)
						return;
					verticalScrollBarMouseEnabled = state;
					if (state == false)
					{
						ElementVerticalScrollBar.IsEnabled = state;
						return;
					}
					Update();
					break;
            }
        }

		/// <summary>
		/// Return the dimensions of the specified WPF ScrollBar.
		/// </summary>
        /// <param name="scrollBarType">The ScrollBar Type (Horizontal or Vertical)</param>
		public Core.ImGearSize GetScrollBarDimensions(Display.ImGearScrollBarType scrollBarType)
        {
            // A missing scroll bar leaves both fields of the returned size at their defaults. The
            // bar's Width and Height are truncated to int.
            Core.ImGearSize size = new Core.ImGearSize();

            switch (scrollBarType)
            {
				case IG.ImGearScrollBarType.Horizontal:
					if (ElementHorizontalScrollBar != null)
					{
						size.cX = (int)ElementHorizontalScrollBar.Width;
						size.cY = (int)ElementHorizontalScrollBar.Height;
					}
					break;
                    
				case IG.ImGearScrollBarType.Vertical:
					if (ElementVerticalScrollBar != null)
					{
						size.cX = (int)ElementVerticalScrollBar.Width;
						size.cY = (int)ElementVerticalScrollBar.Height;
					}    
					break;
            }

            return size;
        }
        
		/// <summary>
		/// Return scrolling parameters of the specified Scrollbar.
		/// </summary>
		/// <param name="scrollBarType">The ScrollBar Type (Horizontal or Vertical)</param>
		/// <param name="scrollInfo"> scrollInfo References the scrolling parameters.</param>
		public void GetScrollParams(Display.ImGearScrollBarType scrollBarType, ref Display.ImGearScrollInfo scrollInfo)
        {
			// Converts the WPF range, where Maximum is the largest thumb position, into ImGear
			// terms, where Max is the last scrollable unit. A missing bar leaves scrollInfo
			// unchanged.
			switch (scrollBarType)
			{
				case IG.ImGearScrollBarType.Horizontal:
					if (ElementHorizontalScrollBar == null)
						return;
					// For example, a Maximum of 600 with a ViewportSize of 400 gives Max = 999 and
					// Page = 400. SetScrollParams applies the inverse: 999 - 400 + 1 = 600.
					scrollInfo.Horizontal.Max = (int)(ElementHorizontalScrollBar.Maximum + ElementHorizontalScrollBar.ViewportSize - 1);
					scrollInfo.Horizontal.Min = (int)ElementHorizontalScrollBar.Minimum;
					scrollInfo.Horizontal.Pos = (int)ElementHorizontalScrollBar.Value;
					scrollInfo.Horizontal.Page = (int)ElementHorizontalScrollBar.ViewportSize;
					break;
				case IG.ImGearScrollBarType.Vertical:
					if (ElementVerticalScrollBar == null)
						return;
					scrollInfo.Vertical.Max = (int)(ElementVerticalScrollBar.Maximum + ElementVerticalScrollBar.ViewportSize - 1);
					scrollInfo.Vertical.Min = (int)ElementVerticalScrollBar.Minimum;
					scrollInfo.Vertical.Pos = (int)ElementVerticalScrollBar.Value;
					scrollInfo.Vertical.Page = (int)ElementVerticalScrollBar.ViewportSize;
					break;
			}
        }

		/// <summary>
		/// Returns a value indicating whether the specified scrollbar is visible or not. 
		/// </summary>
		/// <param name="scrollBarType">The ScrollBar Type (Horizontal or Vertical)</param>
		/// <returns>Indicates wheter the specified scroll bar is visible or not.</returns>
		public bool IsScrollBarVisible(Display.ImGearScrollBarType scrollBarType)
		{
			bool state = false;
            
			switch (scrollBarType)
			{
				case IG.ImGearScrollBarType.Horizontal:
					if (ElementHorizontalScrollBar == null)
						return false;
					state = (ElementHorizontalScrollBar.Visibility == Visibility.Visible);
					break;
				case IG.ImGearScrollBarType.Vertical:
					if (ElementVerticalScrollBar == null)
						return false;
					state = (ElementVerticalScrollBar.Visibility == Visibility.Visible);
					break;    
			}
            
			return state;
		}

		/// <summary>
		/// Retrieve a value indicating whether the scroll bar is enabled or not.
		/// </summary>
        /// <param name="scrollBarType">The ScrollBar Type (Horizontal or Vertical)</param>
		/// <returns>true if the scrollbar is enabled. otherwise false.</returns>
		public bool IsScrollBarEnabled(Display.ImGearScrollBarType scrollBarType)
        {
            bool state = false;

            switch (scrollBarType)
            {
				case IG.ImGearScrollBarType.Horizontal:
					if (ElementHorizontalScrollBar == null)
						return false;
					state = ElementHorizontalScrollBar.IsEnabled && horizontalScrollBarMouseEnabled;
					break;

				case IG.ImGearScrollBarType.Vertical:
					if (ElementVerticalScrollBar == null)
						return false;
					state = ElementVerticalScrollBar.IsEnabled && verticalScrollBarMouseEnabled;
					break;
            }

            return state;
        }

		/// <summary>
		/// Sets the scrolling parameters of the specified Scrollbar.
		/// </summary>
		/// <param name="scrollBarType">The ScrollBar Type (Horizontal or Vertical)</param>
		/// <param name="scrollInfo">The required values of the scrolling parameters.</param>
		/// <param name="redraw">Indicates whether the current display should repaint itself.</param>
		public void SetScrollParams(Display.ImGearScrollBarType scrollBarType, Display.ImGearScrollInfo scrollInfo, bool redraw)
        {
            // Writes the ImGear scroll values into the WPF bar, undoing the Max conversion done by
            // GetScrollParams. SmallChange and LargeChange are both derived from the page size.
            switch (scrollBarType)
            {
					case IG.ImGearScrollBarType.Horizontal:
						if (ElementHorizontalScrollBar == null)
							return;
						ElementHorizontalScrollBar.Value = scrollInfo.Horizontal.Pos;
						// The page size is subtracted so that the thumb's largest Value shows the
						// last page instead of scrolling past it.
						ElementHorizontalScrollBar.Maximum = (scrollInfo.Horizontal.Max - scrollInfo.Horizontal.Page + 1);
						ElementHorizontalScrollBar.Minimum = scrollInfo.Horizontal.Min;
                        ElementHorizontalScrollBar.SmallChange = SMALLESTINCREMENT(scrollInfo.Horizontal.Page);                       
						ElementHorizontalScrollBar.LargeChange = LARGESTINCREMENT(scrollInfo.Horizontal.Page);                       						
						ElementHorizontalScrollBar.ViewportSize = scrollInfo.Horizontal.Page;
						break;

					case IG.ImGearScrollBarType.Vertical:
						if (ElementVerticalScrollBar == null)
							return;
						ElementVerticalScrollBar.Value = scrollInfo.Vertical.Pos;
						ElementVerticalScrollBar.Maximum = (scrollInfo.Vertical.Max - scrollInfo.Vertical.Page + 1);
						ElementVerticalScrollBar.Minimum = scrollInfo.Vertical.Min;
                        ElementVerticalScrollBar.SmallChange = SMALLESTINCREMENT(scrollInfo.Vertical.Page);                        
						ElementVerticalScrollBar.LargeChange = LARGESTINCREMENT(scrollInfo.Vertical.Page);                        						
						ElementVerticalScrollBar.ViewportSize = scrollInfo.Vertical.Page;
						break;
            }
            
			// Redraws only when asked. A missing bar has already returned from the switch, so in
			// that case no redraw happens even when redraw is true.
			if (redraw == true)
				Update(true);
        }
        
		/// <summary>
		/// Shows/Hides the specified type scroll bar.
		/// </summary>
		/// <param name="scrollBarType">The ScrollBar Type (Horizontal or Vertical)</param>
		/// <param name="state">true to show the scrollbar, or false to hide.</param>
		[Obsolete("Use the ShowScrollBar(ImGearScrollBarType scrollBarType, ImGearScrollBarModes scrollMode) overload instead.")]
		public void ShowScrollBar(Display.ImGearScrollBarType scrollBarType, bool state)
		{
			// Switches the bar's visibility and gives the other bar a margin so the two do not
			// overlap. It then records the mode in the display's scroll info and resizes the
			// canvases to the new client area.
			switch (scrollBarType)
			{
				case IG.ImGearScrollBarType.Horizontal:
					// Returns when the horizontal bar is absent or its Height is NaN (auto-sized),
					// because that Height is used as a numeric margin below.
					if ((ElementHorizontalScrollBar == null)||(double.IsNaN(ElementHorizontalScrollBar.Height)))
						return;

					if (state == true)
					{
                        ElementHorizontalScrollBar.Visibility = Visibility.Visible;
						// The vertical bar is inset by the horizontal bar's Height on whichever
						// edge the horizontal bar is aligned to, top or otherwise bottom.
						if (ElementHorizontalScrollBar.VerticalAlignment == VerticalAlignment.Top)                        
                            ElementVerticalScrollBar.SetValue(FrameworkElement.MarginProperty, new Thickness(0, ElementHorizontalScrollBar.Height, 0, 0));
						else                                                    
                            ElementVerticalScrollBar.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 0, ElementHorizontalScrollBar.Height));
					}
					else
					{
						// Once the bar is hidden, the vertical bar's margin is cleared so it can
						// span the full height again.
						ElementHorizontalScrollBar.Visibility = Visibility.Collapsed;
                        ElementVerticalScrollBar.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 0, 0));
					}

					// Reads the display's current scroll info, changes only the horizontal Mode,
					// and writes it back through UpdateScrollFrom.
					if (Display != null)
					{
						Display.ImGearScrollInfo scrollInfo = Display.GetScrollInfo(this);
						scrollInfo.Horizontal.Mode = state ? IG.ImGearScrollBarModes.SCROLLBAR_ENABLE : IG.ImGearScrollBarModes.SCROLLBAR_DISABLE;

						Display.UpdateScrollFrom(this, scrollInfo);
					}

					break;
				case IG.ImGearScrollBarType.Vertical:
					// Mirrors the horizontal case using the vertical bar's Width, and checks that
					// Width for NaN because it becomes the horizontal bar's margin.
					if ((ElementVerticalScrollBar == null) || (double.IsNaN(ElementVerticalScrollBar.Width)))
						return;

					if (state == true)
					{
                        ElementVerticalScrollBar.Visibility = Visibility.Visible;
						if (ElementVerticalScrollBar.HorizontalAlignment == HorizontalAlignment.Left)                        
                            ElementHorizontalScrollBar.SetValue(FrameworkElement.MarginProperty, new Thickness(ElementVerticalScrollBar.Width, 0, 0, 0));                            						
						else                                                    
                            ElementHorizontalScrollBar.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, ElementVerticalScrollBar.Width, 0));                            						
					}
					else
					{                                                
                        ElementVerticalScrollBar.Visibility = Visibility.Collapsed;                                                
                        ElementHorizontalScrollBar.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 0, 0));                               						
					}

					if (Display != null)
					{
						Display.ImGearScrollInfo scrollInfo = Display.GetScrollInfo(this);
						scrollInfo.Vertical.Mode = state ? IG.ImGearScrollBarModes.SCROLLBAR_ENABLE : IG.ImGearScrollBarModes.SCROLLBAR_DISABLE;

						Display.UpdateScrollFrom(this, scrollInfo);
					}    

					break;
			}
            
			// ClientRectangle is read after the visibility change, so the canvas sizes already
			// reflect the bar that was shown or hidden.
			Core.ImGearRectangle rect = ClientRectangle;

			ElementCanvas.Width = rect.Width;
			ElementCanvas.Height = rect.Height;

			if (ElementInProgressMarkCanvas != null)
			{
				ElementInProgressMarkCanvas.Width = rect.Width;
				ElementInProgressMarkCanvas.Height = rect.Height;
			}

			Update(true);
		}

		/// <summary>
		/// Shows/Hides the scroll bar.
		/// </summary>
		/// <param name="scrollBarType">The ScrollBar Type (Horizontal or Vertical)</param>
		/// <param name="scrollMode">The visibile mode to apply to the scrollbar.</param>
		public void ShowScrollBar(Display.ImGearScrollBarType scrollBarType, Display.ImGearScrollBarModes scrollMode)
		{
			// Unlike the bool overload, this one has three outcomes per axis: DISABLE hides the
			// bar, ENABLE leaves its visibility as it is, and any other mode shows it.
			switch (scrollBarType)
			{
				case IG.ImGearScrollBarType.Horizontal:
					switch (scrollMode)
					{
						// DISABLE collapses the bar and clears the other bar's margin, the same as
						// passing false to the obsolete overload.
						case IG.ImGearScrollBarModes.SCROLLBAR_DISABLE:
							ElementHorizontalScrollBar.Visibility = Visibility.Collapsed;
							ElementVerticalScrollBar.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 0, 0));
							break;

						// ENABLE changes no visibility here. The mode is still stored in the
						// display's scroll info below.
						case IG.ImGearScrollBarModes.SCROLLBAR_ENABLE:
							break;
						
						// Every mode other than DISABLE and ENABLE makes the bar visible and
						// insets the other bar by this bar's Height on its aligned edge.
						default:
							ElementHorizontalScrollBar.Visibility = Visibility.Visible;
							if (ElementHorizontalScrollBar.VerticalAlignment == VerticalAlignment.Top)
								ElementVerticalScrollBar.SetValue(FrameworkElement.MarginProperty, new Thickness(0, ElementHorizontalScrollBar.Height, 0, 0));
							else
								ElementVerticalScrollBar.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 0, ElementHorizontalScrollBar.Height));
							break;
					}

					// The requested mode is written unchanged into the display's scroll info,
					// whichever of the three visibility branches was taken.
					if (Display != null)
					{
						Display.ImGearScrollInfo scrollInfo = Display.GetScrollInfo(this);
						scrollInfo.Horizontal.Mode = scrollMode;

						Display.UpdateScrollFrom(this, scrollInfo);
					}

					break;
        
				case IG.ImGearScrollBarType.Vertical:
					switch (scrollMode)
					{
						case IG.ImGearScrollBarModes.SCROLLBAR_DISABLE:
							ElementVerticalScrollBar.Visibility = Visibility.Collapsed;                                                
							ElementHorizontalScrollBar.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 0, 0));                               						
							break;

						case IG.ImGearScrollBarModes.SCROLLBAR_ENABLE:
							break;
						
						default:
							ElementVerticalScrollBar.Visibility = Visibility.Visible;
							if (ElementVerticalScrollBar.HorizontalAlignment == HorizontalAlignment.Left)                        
								ElementHorizontalScrollBar.SetValue(FrameworkElement.MarginProperty, new Thickness(ElementVerticalScrollBar.Width, 0, 0, 0));                            						
							else                                                    
								ElementHorizontalScrollBar.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, ElementVerticalScrollBar.Width, 0));                            						
							break;
					}

					if (Display != null)
					{
						Display.ImGearScrollInfo scrollInfo = Display.GetScrollInfo(this);
						scrollInfo.Vertical.Mode = scrollMode;

						Display.UpdateScrollFrom(this, scrollInfo);
					}
					break;
			}

			// As in the bool overload, the canvases are resized to the client area after the
			// visibility change and the view is redrawn with Update(true).
			Core.ImGearRectangle rect = ClientRectangle;

			ElementCanvas.Width = rect.Width;
			ElementCanvas.Height = rect.Height;

			if (ElementInProgressMarkCanvas != null)
			{
				ElementInProgressMarkCanvas.Width = rect.Width;
				ElementInProgressMarkCanvas.Height = rect.Height;
			}

			Update(true);
		}

		#endregion

		#region IImGearCommandSubscriber Members

		/// <summary>
		/// Accepts a boxed int or a string that Int32.TryParse can read. Any other type, an
		/// unparsable string or a negative value gives -1. For example, "150" gives 150, 2.5 gives
		/// -1 and "abc" gives -1.
		/// </summary>
		internal int ValidateZoomPercentValue(object A)
		{
			int Percent = 1;
			
			// A boxed int is unboxed directly. The initial value of 1 is overwritten on every path
			// that reaches the final return.
			if (A is Int32)
				Percent = (int)A;
			else
			{
				if (A is string)
				{
					if (!System.Int32.TryParse((string)A, out Percent))
						return -1;
				}
				else
					return -1;
			}

			// Zero passes this check and is returned as 0, so each caller decides whether 0 is
			// acceptable.
			if (Percent < 0)
				return -1;

			return Percent;
		}

		/// <summary>
		/// Sets a fixed zoom on both axes from a percentage.
		/// </summary>
		private void OnZoomCommand(object A)
		{
			int Percent = ValidateZoomPercentValue(A);

			// Rejects 0 as well as the -1 error value, so a zoom of zero percent is never applied.
			if (Percent <= 0)
				return;

			Display.ImGearZoomInfo zoomInfo = new Display.ImGearZoomInfo();
			zoomInfo.Horizontal.Fixed = true;
			zoomInfo.Vertical.Fixed = true;
			// Converts the percent to a scale factor, for example 150 to 1.5, and uses the same
			// factor for both axes.
			zoomInfo.Vertical.Value = zoomInfo.Horizontal.Value = (double)Percent/(double)100;

			// The zoom is pushed into the display before Update() redraws the view.
			Display.UpdateZoomFrom(zoomInfo);
			Update();
		}

		/// <summary>
		/// The can-execute checks for zoom, fit, antialias, resample and both scaling commands only
		/// require a Display, whatever the parameter is.
		/// </summary>
		private bool CanZoomCommand(object A)
		{
			if (Display == null)
				return false;
			return true;
		}

		/// <summary>
		/// Update the Zoom level of the current page.
		/// </summary>
		public ICommand ZoomCommand
		{
			// Created on first access and then cached in _zoomCommand, so every binding receives
			// the same command instance. The other command properties follow the same pattern.
			get
			{
				if (_zoomCommand == null)
					_zoomCommand = new ImGearDelegateCommand(OnZoomCommand, CanZoomCommand, this);
				return _zoomCommand;
			}
		}

		/// <summary>
		/// Ignores any parameter that is not an ImGearFitModes value.
		/// </summary>
		private void OnSetFitMode(object A)
		{
			if (A is Display.ImGearFitModes)
			{
				Display.ImGearFitModes FitMode = (Display.ImGearFitModes)A;

				Display.ImGearZoomInfo zoomInfo = new Display.ImGearZoomInfo();
				// Clears the fixed-zoom flag on both axes before the fit mode is set, so that the
				// fit mode, not a previous ZoomCommand value, decides the scale.
				zoomInfo.Horizontal.Fixed = false;
				zoomInfo.Vertical.Fixed = false;
				Display.UpdateZoomFrom(zoomInfo);

				// Only the four listed modes are copied into Layout.FitMode. Any other value
				// leaves the fit mode unchanged, but fixed zoom has still been cleared and
				// Update() still runs.
				switch (FitMode)
				{
					case IG.ImGearFitModes.FIT_TO_DEVICE:
						Display.Layout.FitMode = IG.ImGearFitModes.FIT_TO_DEVICE;
						break;

					case IG.ImGearFitModes.FIT_TO_WIDTH:
						Display.Layout.FitMode = IG.ImGearFitModes.FIT_TO_WIDTH;
						break;

					case IG.ImGearFitModes.FIT_TO_HEIGHT:
						Display.Layout.FitMode = IG.ImGearFitModes.FIT_TO_HEIGHT;
						break;

					case IG.ImGearFitModes.ACTUAL_SIZE:
						Display.Layout.FitMode = IG.ImGearFitModes.ACTUAL_SIZE;
						break;
				}
                
				Update();
			}
		}

		private bool CanSetFitMode(object A)
		{
			if (Display == null)
				return false;
			return true;
		}
		/// <summary>
		/// Specifies the fit mode of the display when auto fit is enabled in image view.
		/// </summary>
		public ICommand SetFitModeCommand
		{
			get
			{
				if (_setFitModeCommand == null)
					_setFitModeCommand = new ImGearDelegateCommand(OnSetFitMode, CanSetFitMode, this);
				return _setFitModeCommand;
			}
		}

		/// <summary>
		/// Any parameter that is not a Boolean leaves both antialiasing settings unchanged and
		/// skips the redraw.
		/// </summary>
		private void OnSetAntialias(object A)
		{
			if (!(A is Boolean))
				return;

			// true turns on SCALE_TO_GRAY for bitonal antialiasing and INTERPOLATE for color
			// antialiasing. false sets both to NONE.
			if ((Boolean)A)
			{
				Display.AntiAliasing.Method = IG.ImGearAliasModes.SCALE_TO_GRAY;
				Display.ColorAntiAliasing.Method = IG.ImGearColorAliasModes.INTERPOLATE;
			}
			else
			{
				Display.AntiAliasing.Method = IG.ImGearAliasModes.NONE;
				Display.ColorAntiAliasing.Method = IG.ImGearColorAliasModes.NONE;
			}

			Update();
		}
        
		private bool CanSetAntialias(object A)
		{
			if (Display == null)
				return false;
			return true;
		}
		/// <summary>
		/// Applies the antialiasing method to the displayed image. 
		/// </summary>
		public ICommand SetAntialiasCommand
		{
			get
			{
				if (_setAntialiasCommand == null)
					_setAntialiasCommand = new ImGearDelegateCommand(OnSetAntialias, CanSetAntialias, this);
				return _setAntialiasCommand;
			}
		}

		/// <summary>
		/// A Boolean selects BILINEAR resampling for true and NONE for false. Any other parameter
		/// is ignored with no redraw.
		/// </summary>
		private void OnSetResample(object A)
		{
			if (!(A is Boolean))
				return;

			if ((Boolean)A)
				Display.Resampling.Method = IG.ImGearResampleModes.BILINEAR;
			else
				Display.Resampling.Method = IG.ImGearResampleModes.NONE;

			Update();
		}
        
		private bool CanSetResample(object A)
		{
			if (Display == null)
				return false;
			return true;
		}

		/// <summary>
		/// Applies the resampling method to the displayed image. 
		/// </summary>
		public ICommand SetResampleCommand
		{
			get
			{
				if (_setResampleCommand == null)
					_setResampleCommand = new ImGearDelegateCommand(OnSetResample, CanSetResample, this);
				return _setResampleCommand;
			}
		}

		/// <summary>
		/// The parameter is ignored. Each call assigns a new native scale settings object to
		/// ImageScaleSettings and then redraws.
		/// </summary>
		private void OnSetImageGearScaling(object A)
		{
			ImageScaleSettings = new ImageGear.Display.ImGearNativeDisplayScaleSettings();
			Update();
		}

		private bool CanSetImageGearScaling(object A)
		{
			if (Display == null)
				return false;
			return true;
		}
		/// <summary>
		/// Indicates whether the ImageGear will manage the scaling.
		/// </summary>
		public ICommand SetImageGearScalingCommand
		{
			get
			{
				if (_setImageGearScalingCommand == null)
					_setImageGearScalingCommand = new ImGearDelegateCommand(OnSetImageGearScaling, CanSetImageGearScaling, this);
				return _setImageGearScalingCommand;
			}
		}

		/// <summary>
		/// Same shape as the ImageGear scaling command, but installs WPF display scale settings.
		/// </summary>
		private void OnSetWPFScaling(object A)
		{
			ImageScaleSettings = new ImageGear.Display.ImGearWpfDisplayScaleSettings();
			Update();
		}

		private bool CanSetWPFScaling(object A)
		{
			if (Display == null)
				return false;
			return true;
		}

		/// <summary>
		/// Applies the default WPF scaling to the image.
		/// </summary>
		public ICommand SetWPFScalingCommand
		{
			get
			{
				if (_setWpfScalingCommand == null)
					_setWpfScalingCommand = new ImGearDelegateCommand(OnSetWPFScaling, CanSetWPFScaling, this);
				return _setWpfScalingCommand;
			}
		}

		/// <summary>
		/// Opens the mark property editor for the mark currently selected by markTool. It can
		/// execute only when a Display with an ART page exists.
		/// </summary>
		public ICommand ShowMarkPropertiesWindowCommand
		{
			get
			{
				if (_markPropertiesCommand == null)
					_markPropertiesCommand = new ImGearDelegateCommand(OnMarkPropertiesCommand, CanMarkPropertiesCommand, this);
				return _markPropertiesCommand;
			}
		}

		/// <summary>
		/// Does nothing without a markEditor, because its screen position is used as the window's
		/// anchor point.
		/// </summary>
		private void OnMarkPropertiesCommand(object parameter)
		{
            if (this.markEditor == null)
                return;
            
			if (AnnotationsAreAvailable())
			{
				// PointToScreen returns the editor's top-left corner in device pixels.
				// ShowMarkPropertiesWindow converts this to device-independent units when the
				// window is a WPF Window.
				Point p = markEditor.PointToScreen(new Point(0, 0));
				ShowMarkPropertiesWindow(null, p);
			}
		}

		/// <summary>
		/// Show the window for editing the mark's properties.
		/// </summary>
		/// <param name="mark">The mark to edit. Set to NULL to edit the mark selected by the internal mark tool.</param>
		/// <param name="position">The UI coordinates in screen space where the window should be displayed.</param>
		public void ShowMarkPropertiesWindow(ART.ImGearARTMark mark, Point position)
		{
			// A null mark falls back to markTool's selected mark. When neither gives a mark, no
			// window is built.
			if (mark == null)
			{
				if (markTool != null)
					mark = markTool.GetSelectedMark();
			}

			if (mark == null)
				return;

			// pageArtConnector decides which editor window to build for the mark. A null result
			// means there is nothing to show.
			IImGearMarkEditorWindow window = pageArtConnector.BuildWindow(mark);
			if (window == null)
				return;

			// For windows of this type, the page DIB's ImageResolution is set before the window is
			// shown.
			if (window is global::A.YIE)
				((global::A.YIE)window).PageResolution = this.Display.Page.DIB.ImageResolution;

			if (window != null)
			{
				// The markEditor is closed before the properties window opens.
				if (markEditor != null) 
					markEditor.IsOpen = false;

				// Only a WPF Window gets an owner and has its position rescaled. Other window
				// types receive the position exactly as passed in.
				if (window is System.Windows.Window)
				{
					((System.Windows.Window)window).Owner = System.Windows.Window.GetWindow(this);
										
					PresentationSource p = PresentationSource.FromVisual(((System.Windows.Window)window).Owner);
					// M11 and M22 are the owner's device-pixel-per-unit ratios. At 144 DPI both
					// are 1.5, so the screen point (300, 150) becomes (200, 100).
					double scaleDpiX = p.CompositionTarget.TransformToDevice.M11;
					double scaleDpiY = p.CompositionTarget.TransformToDevice.M22;
					position.X = position.X/scaleDpiX;
					position.Y = position.Y/scaleDpiY;
				}
				// The mark and the final position are passed to the window's Show method.
				window.Show(mark, position);
			}
		}
        
		/// <summary>
		/// The mark commands below share this requirement of a Display with a non-null ARTPage.
		/// Paste and the z-order commands add further conditions.
		/// </summary>
		private bool CanMarkPropertiesCommand(object parameter)
		{
			if (Display == null || Display.ARTPage == null)
				return false;
			return true;
		}

		/// <summary>
		/// Each mark command's execute handler does nothing unless AnnotationsAreAvailable() is
		/// true and a markTool exists. It then delegates to the matching markTool method.
		/// </summary>
		private void OnMarkCutCommand(object A)
		{
			if (AnnotationsAreAvailable())
				MarkCut();
		}

		private void MarkCut()
		{
			if (markTool != null)
				markTool.Cut();
		}

		private bool CanMarkCut(object A)
		{
			if (Display == null || Display.ARTPage == null)
				return false;
			return true;
		}
		/// <summary>
		/// Cuts currently selected mark and puts onto to system clipboard.
		/// </summary>
		public ICommand MarkCutCommand
		{
			get
			{
				if (_markCutCommand == null)
					_markCutCommand = new ImGearDelegateCommand(OnMarkCutCommand, CanMarkCut, this);
				return _markCutCommand;
			}
		}

		private void OnMarkCopyCommand(object A)
		{
			if(AnnotationsAreAvailable())
				MarkCopy();
		}

		private void MarkCopy()
		{
			if (markTool != null)
				markTool.Copy();
		}

		private bool CanMarkCopy(object A)
		{
			if (Display == null || Display.ARTPage == null)
				return false;
			return true;
		}
		/// <summary>
		/// Copies currently selected mark to system clipboard.
		/// </summary>
		public ICommand MarkCopyCommand
		{
			get
			{
				if (_markCopyCommand == null)
					_markCopyCommand = new ImGearDelegateCommand(OnMarkCopyCommand, CanMarkCopy, this);
				return _markCopyCommand;
			}
		}

		private void OnMarkPasteCommand(object A)
		{
			if(AnnotationsAreAvailable())
				MarkPaste();
		}

		private void MarkPaste()
		{
			if (markTool != null)
				markTool.Paste();
		}

		private bool CanMarkPaste(object A)
		{
			if (Display == null || Display.ARTPage == null)
				return false;

			// Paste also needs CanPaste, so the command stays disabled while there is nothing to
			// paste.
			if (!CanPaste)
				return false;
			return true;
		}
		/// <summary>
		/// Pastes a mark onto the current page.
		/// </summary>
		public ICommand MarkPasteCommand
		{
			get
			{
				if (_markPasteCommand == null)
					_markPasteCommand = new ImGearDelegateCommand(OnMarkPasteCommand, CanMarkPaste, this);
				return _markPasteCommand;
			}
		}

		private void OnMarkDeleteCommand(object A)
		{
			if (AnnotationsAreAvailable())
				MarkDelete();
		}

		private void MarkDelete()
		{
			if (markTool != null)
				markTool.Delete();
		}

		private bool CanMarkDelete(object A)
		{
			if (Display == null || Display.ARTPage == null)
				return false;
			return true;
		}
		/// <summary>
		/// Deletes the currently selected mark.
		/// </summary>
		public ICommand MarkDeleteCommand
		{
			get
			{
				if (_markDeleteCommand == null)
					_markDeleteCommand = new ImGearDelegateCommand(OnMarkDeleteCommand, CanMarkDelete, this);
				return _markDeleteCommand;
			}
		}

		private void OnMarkBringToFrontCommand(object A)
		{
			if (AnnotationsAreAvailable())
				MarkBringToFront();
		}

		private void MarkBringToFront()
		{
			if (markTool != null)
				markTool.BringToFront();
		}

		private bool CanMarkBringToFront(object A)
		{
			if (Display == null || Display.ARTPage == null)
				return false;
			// With zero or one mark on the ART page there is nothing to reorder, so bring-to-front
			// stays disabled until MarkCount is 2 or more.
			if (((ImageGear.ART.ImGearARTPage)Display.ARTPage).MarkCount <= 1)
				return false;

			return true;
		}
		/// <summary>
		/// Brings the currently selected mark in front of other marks.
		/// </summary>
		public ICommand MarkBringToFrontCommand
		{
			get
			{
				if (_markBringToFrontCommand == null)
					_markBringToFrontCommand = new ImGearDelegateCommand(OnMarkBringToFrontCommand, CanMarkBringToFront, this);
				return _markBringToFrontCommand;
			}
		}

		private void OnMarkSendToBackCommand(object A)
		{
			if (AnnotationsAreAvailable())
				MarkSendToBack();
		}

		private void MarkSendToBack()
		{
			if (markTool != null)
				markTool.SendToBack();
		}
		
		/// <summary>
		/// Same rule as bring-to-front: disabled unless the ART page holds at least two marks.
		/// </summary>
		private bool CanMarkSendToBack(object A)
		{
			if (Display == null || Display.ARTPage == null)
				return false;
			if (((ImageGear.ART.ImGearARTPage)Display.ARTPage).MarkCount <= 1)
				return false;

			return true;
		}
		/// <summary>
		/// Sends the currently selected mark behind other mark.
		/// </summary>
		public ICommand MarkSendToBackCommand
		{
			get
			{
				if (_markSendToBackCommand == null)
					_markSendToBackCommand = new ImGearDelegateCommand(OnMarkSendToBackCommand, CanMarkSendToBack, this);
				return _markSendToBackCommand;
			}
		}
         
		/// <summary>
		/// Reads the thickness with the same parser as zoom, so it accepts a boxed int or an
		/// integer string.
		/// </summary>
		private void OnSetMarkThickness(object A)
		{
			int thickness = ValidateZoomPercentValue(A);
            
			// Only negative results are rejected here, so a thickness of 0 (for example from "0")
			// reaches markTool, unlike a zero zoom.
			if (thickness < 0)
				return;

			if (AnnotationsAreAvailable())
				MarkChangeThickness(thickness);
		}

		private void MarkChangeThickness(int A)
		{
			if (markTool != null)
				markTool.SetMarkThickness(A);
		}
        
		private bool CanSetMarkThickness(object A)
		{
			if (Display == null || Display.ARTPage == null)
				return false;

			return true;
		}
		/// <summary>
		/// Changes the value that defines the thickness of the mark.
		/// </summary>
		public ICommand SetMarkThicknessCommand
		{
			get
			{
				if (_markThicknessCommand == null)
					_markThicknessCommand = new ImGearDelegateCommand(OnSetMarkThickness, CanSetMarkThickness, this);
				return _markThicknessCommand;
			}
		}

		#endregion
	}
}
