/*
 * Hosts an ImGearPageDisplay inside a Windows Forms control with its own horizontal and vertical
 * scroll bars, serving as the IImGearScrollableView that the display drives. Bar drags and arrow
 * and page keys become positions handed to the display. The display's ScrollChanged events push
 * ranges, enablement and visibility back onto the bars. Painting goes to the display's DrawEx,
 * then to an optional callback and AfterDrawEvent. A failed paint is remembered so that the next
 * Page assignment can clear the control's internal error state through reflection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;

using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.Windows.Forms
{
	#region ImGearAfterDrawEventArgs
	/// <summary>
	/// Carries the Graphics of the paint just finished, so AfterDrawEvent handlers can draw over
	/// the rendered page with the same clip.
	/// </summary>
	public class ImGearAfterDrawEventArgs : EventArgs
	{
		#region graphics
		/// <summary>
		/// Set once in the constructor; the property exposes it read-only.
		/// </summary>
		private Graphics m_graphics;
		public Graphics graphics{get{return m_graphics;}}
		#endregion

		#region ImGearAfterDrawEventArgs
		public ImGearAfterDrawEventArgs(Graphics graphics)
		{
			m_graphics = graphics;
		}

		#endregion
	}
	#endregion
	
	/// <summary>
	/// Implements IImGearScrollableView members both explicitly (reached only through an interface
	/// cast) and publicly.
	/// </summary>
	public class ImGearPageView : UserControl, IImGearScrollableView
	{
		private System.ComponentModel.Container components = null;
		private HScrollBar horzScrollBar;
		private VScrollBar vertScrollBar;

		public delegate void AfterDraw( Graphics graphics );
		/// <summary>
		/// Set when OnPaint throws and cleared by the Page setter, which then calls
		/// ResetExceptionState.
		/// </summary>
		private bool m_bPaintExceptionOccurred;
		private AfterDraw m_AfterDrawFunc = null;
		/// <summary>
		/// Replaces any earlier callback rather than adding to it, so only one callback runs;
		/// AfterDrawEvent supports several subscribers and runs after this callback.
		/// </summary>
		public void RegisterAfterDraw( AfterDraw callback )
		{
			m_AfterDrawFunc = callback;
		}

		public event EventHandler<ImGearAfterDrawEventArgs> AfterDrawEvent;

		/// <summary>
		/// Stays null until Display is assigned or a non-null Page is set; every method checks it
		/// before use.
		/// </summary>
		ImGearPageDisplay pageDisplay = null;
		/// <summary>
		/// Gets and sets Display
		/// </summary>
		public ImGearPageDisplay Display
		{
			get{ return pageDisplay;}
			// Removing the handler before adding it keeps a display that is assigned twice from
			// raising ScrollChanged into this control twice.
			set
			{ 
				pageDisplay = value; 
				if ( pageDisplay != null )
				{
					// deregister
					pageDisplay.ScrollChanged -= new ImGearScrollChangedEventHandler(pageDisplay_ScrollChanged);
					// register
					pageDisplay.ScrollChanged += new ImGearScrollChangedEventHandler(pageDisplay_ScrollChanged);
				}
			}
		}

		/// <summary>
		/// Caller-controlled enable flags, kept separate from the bars' Enabled state so that a
		/// display request cannot re-enable a bar the caller turned off.
		/// </summary>
		private bool m_bHorzScrollBarEnabled = true;
		private bool m_bVertScrollBarEnabled = true;

		// The offsets for the arrow poking.
		private int nVerticalArrowIncerment = 1;
		/// <summary>
		/// Gets and sets VerticalArrowIncerment
		/// </summary>
		public int VerticalArrowIncerment
		{
			get{ return nVerticalArrowIncerment;}
			set{ nVerticalArrowIncerment = value;}
		}

		private int nHorizontalArrowIncrement = 1;
		/// <summary>
		/// Gets and sets HorizontalArrowIncrement
		/// </summary>
		public int HorizontalArrowIncerment
		{
			get{ return nHorizontalArrowIncrement;}
			set{ nHorizontalArrowIncrement = value;}
		}


		private bool bBindArrowKeyScrolling = false;
		/// <summary>
		/// Gets and sets  BindArrowKeyScrolling
		/// </summary>
		public bool BindArrowKeyScrolling
		{
			get{ return bBindArrowKeyScrolling;}
			set{ bBindArrowKeyScrolling = value;}
		}

		#region ChangeIncrement
		/// <summary>
		/// These four increments are consulted only when UseConfiguredScrollbarIncrements is true;
		/// SetScrollParams then hands them to UpdateScrollBar.
		/// </summary>
		ImGearScrollBarIncrement m_HorizontalSmallChange = new ImGearScrollBarIncrement(1, ImGearScrollBarIncrementType.Absolute);
		public ImGearScrollBarIncrement HorizontalSmallChange
		{
			get { return m_HorizontalSmallChange; }
		}

		ImGearScrollBarIncrement m_HorizontalLargeChange = new ImGearScrollBarIncrement(1, ImGearScrollBarIncrementType.Relative);
		public ImGearScrollBarIncrement HorizontalLargeChange
		{
			get { return m_HorizontalLargeChange; }
		}
	
		ImGearScrollBarIncrement m_VerticalSmallChange = new ImGearScrollBarIncrement(1, ImGearScrollBarIncrementType.Absolute);
		public ImGearScrollBarIncrement VerticalSmallChange
		{
			get { return m_VerticalSmallChange; }
		}
		
		ImGearScrollBarIncrement m_VerticalLargeChange = new ImGearScrollBarIncrement(1, ImGearScrollBarIncrementType.Relative);
		public ImGearScrollBarIncrement VerticalLargeChange
		{
			get { return m_VerticalLargeChange; }
		}
		#endregion
		
		#region UseCongiguredIncrements
		/// <summary>
		/// Switches SetScrollParams and GetScrollParams between copying the display's values
		/// straight onto the bars and storing them while rescaling the bars.
		/// </summary>
		bool m_UseConfiguredScrollbarIncrements = false;
		public bool UseConfiguredScrollbarIncrements
		{
			get { return m_UseConfiguredScrollbarIncrements; }
			set { m_UseConfiguredScrollbarIncrements = value; }
		}
		#endregion
		
		#region Paging
		/// <summary>
		/// Last ranges received in configured mode, returned unchanged by GetScrollParams because
		/// the bars then hold rescaled numbers.
		/// </summary>
		ImGearScrollComponentInfo m_HorizontalScrollInfo;
		ImGearScrollComponentInfo m_VerticalScrollInfo;

		/// <summary>
		/// The delegate receives the display's current scroll info by ref and edits it in place;
		/// the edited copy is then sent back through UpdateScrollFrom.
		/// </summary>
		public delegate void DelegatePageCalculate(ref ImGearScrollInfo scrollInfo); 

		DelegatePageCalculate dNotifyPageUp = null;
		public DelegatePageCalculate NotifyPageUp
		{
			get{ return dNotifyPageUp; }
			set{ dNotifyPageUp = value; }
		}

		DelegatePageCalculate dNotifyPageDown = null;
		public DelegatePageCalculate NotifyPageDown
		{
			get{ return dNotifyPageDown; }
			set{ dNotifyPageDown = value; }
		}
		#endregion

		/// <summary>
		/// Only key-down messages are handled, and only while a Display exists; anything not marked
		/// handled goes on to base.ProcessCmdKey.
		/// </summary>
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
		{
			bool bHandled = false;
			const int WM_KEYDOWN = 0x100;
			if ( WM_KEYDOWN == msg.Msg )
			{
				if ( this.Display != null )
				{
					// Starts as handled, so arrow keys are consumed even when arrow scrolling is
					// off; only page keys without a delegate and unlisted keys reset it.
					bHandled = true;
					switch ( keyData )
					{
						case Keys.Left:
							if ( bBindArrowKeyScrolling )
							{ 
								// Each key reads fresh scroll info from the display, shifts one
								// position by the configured increment, and writes it back.
								// Example: Pos 40 with increment 5 becomes 35 on Left.
								ImGearScrollInfo ScrollInfo = this.Display.GetScrollInfo(this);
								ScrollInfo.Horizontal.Pos -= nHorizontalArrowIncrement;
								this.Display.UpdateScrollFrom(this, ScrollInfo);
							}
							break;
						case Keys.Right:
							if ( bBindArrowKeyScrolling )
							{ 
								ImGearScrollInfo ScrollInfo = this.Display.GetScrollInfo(this);
								ScrollInfo.Horizontal.Pos += nHorizontalArrowIncrement;
								this.Display.UpdateScrollFrom(this, ScrollInfo);
							}
							break;
						case Keys.Up:
							if ( bBindArrowKeyScrolling )
							{ 
								ImGearScrollInfo ScrollInfo = this.Display.GetScrollInfo(this);
								ScrollInfo.Vertical.Pos -= nVerticalArrowIncerment;
								this.Display.UpdateScrollFrom(this, ScrollInfo);
							}
							break;
						case Keys.Down:
							if ( bBindArrowKeyScrolling )
							{ 
								ImGearScrollInfo ScrollInfo = this.Display.GetScrollInfo(this);
								ScrollInfo.Vertical.Pos += nVerticalArrowIncerment;
								this.Display.UpdateScrollFrom(this, ScrollInfo);
							}
                            break;
                        case Keys.PageDown:
							// Without a page delegate the key is left unhandled, so the base class
							// can still process PageDown.
							if ( NotifyPageDown != null )
							{ 
								ImGearScrollInfo ScrollInfo = this.Display.GetScrollInfo(this);
								NotifyPageDown(ref ScrollInfo);
								this.Display.UpdateScrollFrom(this, ScrollInfo);
							}
							else
								bHandled = false;
							break;
						case Keys.PageUp:
							if ( NotifyPageUp != null )
							{ 
								ImGearScrollInfo ScrollInfo = this.Display.GetScrollInfo(this);
								NotifyPageUp(ref ScrollInfo);
								this.Display.UpdateScrollFrom(this, ScrollInfo);
							}
							else
								bHandled = false;
							break;
						default:
							bHandled = false;
							break;
					}
				}
				}
			// Update runs the display's update pass and invalidates, so the new scroll position is
			// repainted.
			if ( bHandled )
			{
				Update();
				return bHandled;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}


		/// <summary>
		/// Get or set the Page for the Display
		/// </summary>
		public ImGearPage Page
		{
			get
			{ 
				if ( this.pageDisplay == null )
					return null;
				return pageDisplay.Page;
			}
			// With no display, a non-null page creates one and subscribes to its scroll changes; a
			// null page then does nothing. Otherwise the page is handed to the existing display.
			set
			{ 
				if ( this.pageDisplay == null )
				{   // no display, create one
					if ( value != null )
					{
						pageDisplay = new ImGearPageDisplay( value);
						pageDisplay.ScrollChanged +=new ImGearScrollChangedEventHandler(pageDisplay_ScrollChanged);
					}
				}
				else
				{
					// set the page on the display
					pageDisplay.Page = value;
				}

				// A new page gives a control that stopped painting after an exception another
				// chance to paint.
				if ( m_bPaintExceptionOccurred )
				{
					m_bPaintExceptionOccurred = false;
					ResetExceptionState();
				}

			}
		}

		// If this control generated exception in WM_PAINT handler then
		// thisn control gets disabled for repaint. Below I use reflection to reset <exception state> of this control.
		private void ResetExceptionState()
		{
			// If such state reset did not work once, then do not try repeat it.
			if ( !m_bOkToResetExceptionState )
				return;

			// Calls the non-public Control.SetState with the flag value and false. Any exception
			// turns off further attempts through m_bOkToResetExceptionState.
			try 
			{
				// Reset <control exception> flag
				typeof (Control).InvokeMember("SetState",
					BindingFlags.InvokeMethod|BindingFlags.NonPublic|BindingFlags.Instance,
					null,
					this,
					new object[]{0x400000, false}
					);
			}
			catch (System.Exception) 
			{
				m_bOkToResetExceptionState = false;
			}
		}

		/// <summary>
		/// Serializes the two Update overloads so the display's HandleUpdate and the invalidation
		/// are not interleaved between callers.
		/// </summary>
		private object updateLock = new Object();

		private bool m_bOkToResetExceptionState = true;

		/// <summary>
		/// Constructor
		/// </summary>
		public ImGearPageView()
		{

			InitializeComponent();

			// ResizeRedraw repaints the whole control on resize. Opaque starts false and is
			// toggled in OnPaint according to whether a display exists.
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.SetStyle(ControlStyles.Opaque, false);

			// Start off with no scrollbars
			horzScrollBar.Visible = false;
			vertScrollBar.Visible = false;

		}
		/// <summary>
		/// Applies the display's scroll notifications to the bars. Enable changes are honoured only
		/// while the caller's flag for that bar is set, while visibility changes always apply.
		/// </summary>
		private void pageDisplay_ScrollChanged(object sender, ImGearScrollChangedEventArgs e)
		{
			switch ( e.ScrollChangeType )
			{
				// SetScrollParams is an explicit interface member, so the cast is needed to call
				// it.
				case ImGearScrollChangeType.PageScrolled:
					#region imgear_scrollchange_parameter
					{
						((IImGearScrollableView)this).SetScrollParams(e.ScrollBarType, 
							e.ScrollInformation, 
							e.Redraw);
					}
					break;
					#endregion
				case ImGearScrollChangeType.ScrollBarEnabledChanged:
					#region imgear_scrollchange_enable
					{
						switch ( e.ScrollBarType )
						{
							case ImGearScrollBarType.Horizontal:
							{
								if ( m_bHorzScrollBarEnabled )
									horzScrollBar.Enabled = e.IsEnabled;
								break;
							}
							case ImGearScrollBarType.Vertical:
							{
								if ( m_bVertScrollBarEnabled )
									vertScrollBar.Enabled = e.IsEnabled;
								break;
							}
						}
					}
					break;
					#endregion
				case ImGearScrollChangeType.ScrollBarVisibleChanged:
					#region imgear_scrollchange_visibility
					{
						switch ( e.ScrollBarType )
						{
							case ImGearScrollBarType.Horizontal:
								horzScrollBar.Visible = e.IsVisible;
								break;
							case ImGearScrollBarType.Vertical:
								vertScrollBar.Visible = e.IsVisible;
								break;
						}
					}
					break;
					#endregion
			}
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.horzScrollBar = new System.Windows.Forms.HScrollBar();
			this.vertScrollBar = new System.Windows.Forms.VScrollBar();
			this.SuspendLayout();
			// 
			// horzScrollBar
			// 
			this.horzScrollBar.Location = new System.Drawing.Point(0, 136);
			this.horzScrollBar.Name = "horzScrollBar";
			this.horzScrollBar.Size = new System.Drawing.Size(136, 16);
			this.horzScrollBar.TabIndex = 0;
			this.horzScrollBar.Resize += new System.EventHandler(this.ImGearPageView_Resize);
			this.horzScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.sbHorz_Scroll);
			this.horzScrollBar.ValueChanged += new System.EventHandler(this.ImGearPageView_SBValueChanged);
			// 
			// vertScrollBar
			// 
			this.vertScrollBar.Location = new System.Drawing.Point(136, 0);
			this.vertScrollBar.Name = "vertScrollBar";
			this.vertScrollBar.Size = new System.Drawing.Size(16, 136);
			this.vertScrollBar.TabIndex = 1;
			this.vertScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.sbVert_Scroll);
			this.vertScrollBar.ValueChanged += new System.EventHandler(this.ImGearPageView_SBValueChanged);
			// 
			// ImGearPageView
			// 
			this.Controls.Add(this.vertScrollBar);
			this.Controls.Add(this.horzScrollBar);
			this.Name = "ImGearPageView";
			this.Resize += new System.EventHandler(this.ImGearPageView_Resize);
			this.ResumeLayout(false);

		}
		#endregion


		#region IImGearScrollableView Members

		/// <summary>
		/// Update the display and invalidate the control
		/// </summary>
		public new void
		Update()
		{
			// Hides Control.Update with new, so code holding this control as a plain Control
			// reaches the base Update instead of this one.
			lock(this.updateLock)
			{
				// update the display
				if ( this.pageDisplay != null )
					pageDisplay.HandleUpdate(this);
				base.Invalidate();
			}
		}
		public new void
		Update(IImGearRectangle updateRect)
		{
			lock(this.updateLock)
			{
				// update the display
				if ( this.pageDisplay != null )
					pageDisplay.HandleUpdate(this);
				// Only a rectangle with positive width and height limits the repaint; a null or
				// empty one invalidates the whole control.
				if ( updateRect != null && updateRect.Width > 0 && updateRect.Height > 0 )
					base.Invalidate(new Rectangle(updateRect.Left, updateRect.Top, updateRect.Width, updateRect.Height));
				else
					base.Invalidate();
			}
		}

		/// <summary>
		/// Passes the bar's proposed new value to the display, which owns the resulting view
		/// position.
		/// </summary>
		private void sbVert_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			if ( this.pageDisplay != null )
				pageDisplay.HandleScroll(this, ImGearScrollBarType.Vertical, e.NewValue);
		}

		private void sbHorz_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			if ( this.pageDisplay != null )
				pageDisplay.HandleScroll(this, ImGearScrollBarType.Horizontal, e.NewValue);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			try {
				// With a display the control is marked opaque, so the display's drawing covers the
				// background. Without one the style goes back to non-opaque and the back colour is
				// filled.
				if ( this.pageDisplay != null )
				{
					// set the style of the control to opaque
					this.SetStyle(ControlStyles.Opaque, true);
					Rectangle clipRect = e.ClipRectangle;
					if ( !clipRect.IsEmpty ) e.Graphics.SetClip(clipRect);

					// draw the image
					this.pageDisplay.DrawEx(this, e.Graphics, true);

					// When both bars show, the square where they meet belongs to neither bar. It
					// is painted in BackColor at (horizontal width, vertical height), sized to the
					// bars' thickness. Example: 16-pixel bars in a 152x152 control fill 16x16 at
					// (136,136).
					if ( horzScrollBar.Visible && vertScrollBar.Visible )
					{
						// erase the unused portion of the control
						Size WindowSize = this.Size;
						Size vertSz = vertScrollBar.Size;
						Size horSz = horzScrollBar.Size;
						e.Graphics.FillRectangle(new SolidBrush(this.BackColor), horSz.Width,	vertSz.Height, horSz.Height, vertSz.Width);
					}
					// call the callback function after drawing.
					if ( m_AfterDrawFunc != null )
						m_AfterDrawFunc( e.Graphics );

					if ( AfterDrawEvent != null )
						AfterDrawEvent( this, new ImGearAfterDrawEventArgs(e.Graphics) );
				}
				else
				{ 
					// set the style of the control to transparent
					this.SetStyle(ControlStyles.Opaque, false);

					// erase the control
					e.Graphics.FillRectangle(new SolidBrush(this.BackColor), 0, 0, this.Width, this.Height);

					// draw the control
					base.OnPaint(e);
				}
			}
			catch( System.Exception )
			{
				// The flag is set before rethrowing, so the next Page assignment knows to reset
				// the control's exception state.
				m_bPaintExceptionOccurred = true;
				throw;
			}
		}

		private void ImGearPageView_SBValueChanged(object sender, System.EventArgs e)
		{
			// Raises this control's own scroll notification with null arguments, so handlers of
			// that event must accept null here.
			this.OnScroll(null);
		}

		private void ImGearPageView_Resize(object sender, System.EventArgs e)
		{
			HandleResizeEvent(e);
		}

		/// <summary>
		/// Docks the horizontal bar along the bottom and the vertical bar along the right. Each bar
		/// is shortened by the other's thickness only while the other is visible. Example: 400x300
		/// with 16-pixel bars both visible gives a 384x16 bar at (0,284) and a 16x284 bar at
		/// (384,0).
		/// </summary>
		private void HandleResizeEvent(System.EventArgs e)
		{
			// Show or hide scrollbars as necessary
			Size WindowSize = this.Size;
			Size sbSize = vertScrollBar.Size;
			Size hsbSize = horzScrollBar.Size;

			int nHBarHeight = hsbSize.Height;
			int nVBarWidth = sbSize.Width;

			// Hide the unecessary scrollbars.
			if ( !horzScrollBar.Visible )
				nHBarHeight = 0;
			if ( !vertScrollBar.Visible )
				nVBarWidth = 0;

			// Horz scroll bar
			horzScrollBar.Location = new Point( 0, WindowSize.Height - hsbSize.Height);
			// Resizing the horizontal bar raises its Resize event, which is wired to this same
			// method, so layout runs again with the new sizes.
			horzScrollBar.Size = new Size(WindowSize.Width - nVBarWidth, hsbSize.Height);

			// Vert scroll bar
			vertScrollBar.Location = new Point(WindowSize.Width - sbSize.Width, 0);
			vertScrollBar.Size = new Size( sbSize.Width, WindowSize.Height - nHBarHeight);

			ImGearPageView_SBValueChanged( this, e );
		}

		bool IImGearScrollableView.IsScrollBarVisible( ImGearScrollBarType scrollBarType )
		{
			bool bState = false;
			switch ( scrollBarType )
			{
				case ImGearScrollBarType.Horizontal:
					bState = horzScrollBar.Visible;
					break;
				case ImGearScrollBarType.Vertical:
					bState = vertScrollBar.Visible;
					break;
			}
			return bState;
		}
		/// <summary>
		/// Reports enabled only when both the bar itself and the caller's flag allow it.
		/// </summary>
		bool IImGearScrollableView.IsScrollBarEnabled( ImGearScrollBarType scrollBarType )
		{
			bool bState = false;
			switch ( scrollBarType )
			{
				case ImGearScrollBarType.Horizontal:
					bState = horzScrollBar.Enabled && m_bHorzScrollBarEnabled;
					break;
				case ImGearScrollBarType.Vertical:
					bState = vertScrollBar.Enabled && m_bVertScrollBarEnabled;
					break;
			}
			return bState;
		}

		/// <summary>
		/// Showing maps to SCROLLBAR_AUTO and hiding to SCROLLBAR_DISABLE in the display's scroll
		/// info, so the display stops driving a hidden bar.
		/// </summary>
		void IImGearScrollableView.ShowScrollBar( ImGearScrollBarType scrollBarType, bool state)
		{
			switch ( scrollBarType )
			{
				case ImGearScrollBarType.Horizontal:
					horzScrollBar.Visible = state;

					// Update the underlying display if there is one
					if ( this.Display != null )
					{
						ImGearScrollInfo scrollInfo = this.Display.GetScrollInfo( this );
						scrollInfo.Horizontal.Mode = state ? ImGearScrollBarModes.SCROLLBAR_AUTO : ImGearScrollBarModes.SCROLLBAR_DISABLE;
						this.Display.UpdateScrollFrom( this, scrollInfo );
					}
					break;
				case ImGearScrollBarType.Vertical:
					vertScrollBar.Visible = state;
					// Update the underlying display if there is one
					if ( this.Display != null )
					{
						ImGearScrollInfo scrollInfo = this.Display.GetScrollInfo( this );
						scrollInfo.Vertical.Mode = state ? ImGearScrollBarModes.SCROLLBAR_AUTO : ImGearScrollBarModes.SCROLLBAR_DISABLE;
						this.Display.UpdateScrollFrom( this, scrollInfo );
					}
					break;
			}
			// Layout runs after the visibility change so the remaining bar takes over the freed
			// edge.
			Update();
			HandleResizeEvent( null );
		}


		/// <summary>
		/// For SCROLLBAR_AUTO the bar's visibility is left for the display to set through
		/// ScrollBarVisibleChanged; any other mode sets it directly, hidden only for
		/// SCROLLBAR_DISABLE.
		/// </summary>
		public void ShowScrollBar( ImGearScrollBarType scrollBarType, ImGearScrollBarModes scrollMode )
		{
			switch ( scrollBarType )
			{
				case ImGearScrollBarType.Horizontal:
					if ( scrollMode != ImGearScrollBarModes.SCROLLBAR_AUTO )
						horzScrollBar.Visible = ( scrollMode != ImGearScrollBarModes.SCROLLBAR_DISABLE );
					// Update the underlying display if there is one
					if ( this.Display != null )
					{
						ImGearScrollInfo scrollInfo = this.Display.GetScrollInfo( this );
						scrollInfo.Horizontal.Mode = scrollMode;
						this.Display.UpdateScrollFrom( this, scrollInfo );
					}
					break;
				case ImGearScrollBarType.Vertical:
					if ( scrollMode != ImGearScrollBarModes.SCROLLBAR_AUTO )
						vertScrollBar.Visible = ( scrollMode != ImGearScrollBarModes.SCROLLBAR_DISABLE );
					// Update the underlying display if there is one
					if ( this.Display != null )
					{
						ImGearScrollInfo scrollInfo = this.Display.GetScrollInfo( this );
						scrollInfo.Vertical.Mode = scrollMode;
						this.Display.UpdateScrollFrom( this, scrollInfo );
					}
					break;
			}
			Update();
			HandleResizeEvent( null );
		}

		/// <summary>
		/// Disabling applies to the flag and the bar at once. Enabling only lifts the flag and runs
		/// Update, leaving the bar's Enabled for the display's next ScrollBarEnabledChanged
		/// notification.
		/// </summary>
		public void EnableScrollBar( ImGearScrollBarType scrollBarType, bool state )
		{
			switch ( scrollBarType )
			{
				case ImGearScrollBarType.Horizontal:
					m_bHorzScrollBarEnabled = state;
					if ( !state )
						horzScrollBar.Enabled = state;
					else
						Update();
					break;
				case ImGearScrollBarType.Vertical:
					m_bVertScrollBarEnabled = state;
					if ( !state )
						vertScrollBar.Enabled = state;
					else
						Update();
					break;
			}
		}


		/// <summary>
		/// An unrecognised bar type yields a 0x0 size.
		/// </summary>
		ImGearSize IImGearScrollableView.GetScrollBarDimensions( ImGearScrollBarType scrollBarType )
		{
			Size size = new Size( 0, 0 );
			switch ( scrollBarType )
			{
				case ImGearScrollBarType.Horizontal:
					size = horzScrollBar.Size;
					break;
				case ImGearScrollBarType.Vertical:
					size = vertScrollBar.Size;
					break;
			}
			return new ImGearSize() { Width = size.Width, Height = size.Height };
		}

		/// <summary>
		/// Returns inclusive edges, so Right and Bottom are size minus one, less the thickness of
		/// each visible bar and clamped at zero. Example: 400x300 with both 16-pixel bars gives
		/// Right 383 and Bottom 283.
		/// </summary>
		ImGearRectangle IImGearScrollableView.ClientRectangle
		{
			get
			{
				ImGearRectangle clientRect = new ImGearRectangle();
				
				Size size = this.Size;

				clientRect.Left = 0;
				clientRect.Top = 0;
				clientRect.Right = size.Width-1;
				clientRect.Bottom = size.Height-1;

				// I need to adjust the dimensions since the scroll bars live in the client.
				if ( horzScrollBar.Visible )
					clientRect.Bottom = clientRect.Bottom - this.horzScrollBar.Size.Height;
				if ( clientRect.Bottom < 0 )
					clientRect.Bottom = 0;
				if ( vertScrollBar.Visible )
					clientRect.Right = clientRect.Right - vertScrollBar.Size.Width;
				if ( clientRect.Right < 0 )
					clientRect.Right = 0;
				return clientRect;
			}
		}

		/// <summary>
		/// In plain mode the display's Max, Min, Pos and Page go onto the bar as they are, with a
		/// small step of 1. In configured mode the values are stored and the bar is rescaled by
		/// UpdateScrollBar.
		/// </summary>
		void IImGearScrollableView.SetScrollParams( ImGearScrollBarType scrollBarType, ImGearScrollInfo scrollInfo, bool redraw)
		{
			switch ( scrollBarType )
			{
				case ImGearScrollBarType.Horizontal:
					if ( !UseConfiguredScrollbarIncrements )
					{
						horzScrollBar.Maximum = scrollInfo.Horizontal.Max;
						horzScrollBar.Minimum = scrollInfo.Horizontal.Min;
						// Value is assigned after the bounds so it is checked against the new
						// range; WinForms raises ArgumentOutOfRangeException for a value outside
						// Minimum..Maximum.
						horzScrollBar.Value = scrollInfo.Horizontal.Pos;
						horzScrollBar.LargeChange = scrollInfo.Horizontal.Page;
						horzScrollBar.SmallChange = 1;
					}
					else
					{
						m_HorizontalScrollInfo = scrollInfo.Horizontal;
						UpdateScrollBar(horzScrollBar, m_HorizontalLargeChange, m_HorizontalSmallChange, scrollInfo.Horizontal);
					}
					break;
				case ImGearScrollBarType.Vertical:
					if ( !UseConfiguredScrollbarIncrements )
					{
						vertScrollBar.Maximum = scrollInfo.Vertical.Max;
						vertScrollBar.Minimum = scrollInfo.Vertical.Min;
						vertScrollBar.Value = scrollInfo.Vertical.Pos;
						vertScrollBar.LargeChange = scrollInfo.Vertical.Page;
						vertScrollBar.SmallChange = 1;
					}
					else
					{
						m_VerticalScrollInfo = scrollInfo.Vertical;
						UpdateScrollBar(vertScrollBar, m_VerticalLargeChange, m_VerticalSmallChange, scrollInfo.Vertical);
					}
					break;
			}
			if ( redraw )
				this.Invalidate();
		}

		/// <summary>
		/// Plain mode reads the bar's values back. Configured mode returns whatever SetScrollParams
		/// last stored, since the rescaled bar no longer matches the display's units.
		/// </summary>
		void IImGearScrollableView.GetScrollParams( ImGearScrollBarType scrollBarType, ref ImGearScrollInfo scrollInfo)
		{
			switch ( scrollBarType )
			{
				case ImGearScrollBarType.Horizontal:
					if ( !UseConfiguredScrollbarIncrements )
					{
						scrollInfo.Horizontal.Max = horzScrollBar.Maximum;
						scrollInfo.Horizontal.Min = horzScrollBar.Minimum;
						scrollInfo.Horizontal.Pos = horzScrollBar.Value;
						scrollInfo.Horizontal.Page = horzScrollBar.LargeChange;
                    }
					else
						scrollInfo.Horizontal = m_HorizontalScrollInfo;
					break;
				case ImGearScrollBarType.Vertical:
					if ( !UseConfiguredScrollbarIncrements )
					{
						scrollInfo.Vertical.Max = vertScrollBar.Maximum;
						scrollInfo.Vertical.Min = vertScrollBar.Minimum;
						scrollInfo.Vertical.Pos = vertScrollBar.Value;
						scrollInfo.Vertical.Page = vertScrollBar.LargeChange;
					}
					else
						scrollInfo.Vertical = m_VerticalScrollInfo;
					break;
			}
		}
		#endregion

		/// <summary>
		/// Maps a display range onto a WinForms bar using the configured increments, then settles
		/// Maximum between max + LargeChange and max + LargeChange + 1, where max is Max - Page +
		/// 1.
		/// </summary>
		private static void UpdateScrollBar(System.Windows.Forms.ScrollBar scrollBar, ImGearScrollBarIncrement largeIncrement, ImGearScrollBarIncrement smallIncrement, ImGearScrollComponentInfo scrollInfo)
		{
			bool bAbsolute = largeIncrement.ValueType == ImGearScrollBarIncrementType.Absolute;
			int max = scrollInfo.Max-scrollInfo.Page+1;
			// Absolute increments start from max, and relative ones start from Max scaled by the
			// large increment's Value.
			scrollBar.Maximum = bAbsolute ? max : (int)( scrollInfo.Max * largeIncrement.Value );
			scrollBar.Minimum = scrollInfo.Min;
			scrollBar.Value = scrollInfo.Pos;
			scrollBar.LargeChange = (int)largeIncrement.GetScrollValue(scrollInfo.Page);
			scrollBar.SmallChange = (int)smallIncrement.GetScrollValue(scrollInfo.Page);
			// Only the absolute case adds LargeChange here. The relative case is lifted by the
			// loop below when its scaled maximum falls short.
			if ( bAbsolute )
				scrollBar.Maximum += scrollBar.LargeChange;
			// Raises Maximum to exactly LargeChange + max whenever it sits lower. Example: Max
			// 1000 and Page 200 give max 801; with LargeChange 200, an absolute start of 801 + 200
			// = 1001 already satisfies it.
			while ( (scrollBar.Maximum - max) < scrollBar.LargeChange )
				scrollBar.Maximum = scrollBar.LargeChange + max;

			// Trims an oversized Maximum down to LargeChange + max + 1. Example: a relative start
			// of 2000 with max 801 and LargeChange 200 gives nDiff 998 and Maximum 1002.
			if ( scrollBar.LargeChange + max < (scrollBar.Maximum - 1))
			{
				int nDiff = scrollBar.Maximum - scrollBar.LargeChange - max - 1;
				scrollBar.Maximum = scrollBar.Maximum - nDiff;
			}
		}
	}
}
