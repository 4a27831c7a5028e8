using System;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.IO;
using PrintDialog = System.Windows.Controls.PrintDialog;
using Path = System.IO.Path;


using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Windows.Forms;

using ImGearPoint = ImageGear.Core.ImGearPoint;
using System.Windows.Media.Imaging;

namespace ImageGear.WPF
{
    public class ImGearMagnifierCtl : System.Windows.Controls.Control {
#region Fields

/**
 * Specifies that this Style type is the default for the ImGearMagnifierCtl.
 * For more information, see remarks of the base class's
 * <see cref="FrameworkElement.DefaultStyleKeyProperty"/>.
 */
static ImGearMagnifierCtl() {
    DefaultStyleKeyProperty.OverrideMetadata(typeof(ImGearMagnifierCtl),
                                                new FrameworkPropertyMetadata(typeof(ImGearMagnifierCtl)));
}

private System.Windows.Forms.Cursor savedCursor;

private MagnifierPopup popup;
private System.Windows.Rect magnifierRect;
private Point lastPoint = new Point(-1, -1);
private ImGearPageView offscreenView;

// using BitmapSourceFromBitmap
private BitmapSourceConversion.ImGearBitmapSourceConverter bitmapConverter = 
    new BitmapSourceConversion.ImGearBitmapSourceConverter();

public static readonly DependencyProperty ZoomProperty =
    DependencyProperty.Register("ZoomProperty",
                                typeof(double),
                                typeof(ImGearMagnifierCtl),
                                new FrameworkPropertyMetadata(2.0,
                                OnSizeChanged), 
                                new ValidateValueCallback(ValidateZoom));

public static readonly DependencyProperty BorderWidthProperty =
DependencyProperty.Register("BorderWidthProperty",
                            typeof(double),
                            typeof(ImGearMagnifierCtl),
                            new FrameworkPropertyMetadata(10.0,
                            OnSizeChanged));

public static readonly DependencyProperty IsPopUpProperty =
DependencyProperty.Register("IsPopUpProperty",
                            typeof(bool),
                            typeof(ImGearMagnifierCtl),
                            new FrameworkPropertyMetadata(true,
                            OnSizeChanged));

public static readonly DependencyProperty SourceViewProperty =
DependencyProperty.Register("SourceViewProperty",
                            typeof(ImGearPageView),
                            typeof(ImGearMagnifierCtl),
                            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

public static readonly DependencyProperty SourceViewHostProperty =
DependencyProperty.Register("SourceViewHostProperty",
                            typeof(UIElement),
                            typeof(ImGearMagnifierCtl),
                            new FrameworkPropertyMetadata((PropertyChangedCallback)null));
                            
public static readonly DependencyProperty DestinationViewProperty =
DependencyProperty.Register("DestinationViewProperty",
                            typeof(ImGearPageView),
                            typeof(ImGearMagnifierCtl),
                            new FrameworkPropertyMetadata((ImGearPageView) null,
                            OnSizeChanged));

public static readonly DependencyProperty ShapeTypeProperty =
DependencyProperty.Register("ShapeTypeProperty",
                            typeof(ImGearMagnifierShapeType),
                            typeof(ImGearMagnifierCtl),
                            new FrameworkPropertyMetadata(ImGearMagnifierShapeType.Rectangle,
                            OnSizeChanged));                                                        

public static readonly DependencyProperty PopupWidthProperty =
DependencyProperty.Register("PopupWidthProperty",
                            typeof(int),
                            typeof(ImGearMagnifierCtl),
                            new FrameworkPropertyMetadata(100,
                            OnSizeChanged));

public static readonly DependencyProperty PopupHeightProperty =
DependencyProperty.Register("PopupHeightProperty",
                            typeof(int),
                            typeof(ImGearMagnifierCtl),
                            new FrameworkPropertyMetadata(100,
                            OnSizeChanged));

private static readonly DependencyProperty MagnifiedImageProperty =
DependencyProperty.Register("MagnifiedImageProperty",
                            typeof(BitmapSource),
                            typeof(ImGearMagnifierCtl),
                            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

#endregion

#region Constructor

public ImGearMagnifierCtl() {
    DataContext = this;
}

#endregion

#region Methods

private static bool ValidateZoom(Object value) {
    double zoom = (double)value;
    // Any zoom outside 1 to 500 makes SetValue throw an ArgumentException, and the current value
    // is kept.
    return (zoom >= 1 && zoom <= 500);
}

private static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
    // Resizes first so that scrolling the destination uses the new magnifier rectangle.
    ImGearMagnifierCtl magnifierCtrl = (ImGearMagnifierCtl)(object)d;
    magnifierCtrl.UpdateMagnifierSize();
    magnifierCtrl.UpdateDestinationView();
}

#endregion

#region Public Properties

public BitmapSource MagnifiedImage {
    get { return (BitmapSource)GetValue(MagnifiedImageProperty); }
    set { SetValue(MagnifiedImageProperty, value); }
}

#region Filter Properties

/// <summary>
/// Gets or sets the page viewer that this control magnifies its page.
/// </summary>
[ReadOnly(true)]
public ImGearPageView SourceView {
    get
    {
        return (ImGearPageView)GetValue(SourceViewProperty);
    }
    set
    {       
        // Handlers are attached only when a viewer is given; setting a second viewer does not
        // detach the first one.
        if (value != null) {
            value.MouseMove += new System.Windows.Forms.MouseEventHandler(this.sourceView_MouseMove);
            value.MouseDown += new System.Windows.Forms.MouseEventHandler(this.sourceView_MouseDown);
            value.MouseUp += new System.Windows.Forms.MouseEventHandler(this.sourceView_MouseUp); 
            value.SizeChanged += new EventHandler(this.sourceView_SizeChanged);
            UpdateDestinationView();
         } else if (SourceView != null) {      
            SourceView.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.sourceView_MouseMove);
            SourceView.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.sourceView_MouseDown);
            SourceView.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.sourceView_MouseUp);
            SourceView.SizeChanged -= new EventHandler(this.sourceView_SizeChanged);
        }        
        SetValue(SourceViewProperty, value);         
    }
}

void sourceView_SizeChanged(object sender, EventArgs e)
{
    // In pop-up mode the size comes from PopupWidth and PopupHeight, so a resize of the source
    // viewer does not affect it.
    if (!IsPopUp)
    {
        UpdateMagnifierSize();
        UpdateDestinationView();
    }
}

[ReadOnly(true)]
public UIElement SourceViewHost
{
    get
    {
        return (UIElement)GetValue(SourceViewHostProperty);
    }
    set
    {

        SetValue(SourceViewHostProperty, value);
    }
}

/// <summary>
/// Gets or sets the destination page viewer that the control zooms in and displays a bitmap.
/// </summary>
[ReadOnly(true)]
public ImGearPageView DestinationView {
    get
    {
        return (ImGearPageView)GetValue(DestinationViewProperty);
    }
    set
    {
        if (value != null) {
             value.SizeChanged += new EventHandler(this.destinationView_SizeChanged);
        } else if (DestinationView != null) {
             DestinationView.SizeChanged -= new EventHandler(this.destinationView_SizeChanged);
        }
        SetValue(DestinationViewProperty, value);
        // Scrolls right away so a newly assigned destination shows the last magnified spot.
        UpdateDestinationView();
    }
}

/// <summary>
/// Gets or sets the magnification the pop-up window should used.
/// </summary>
/// <value>
/// A double value between 1 and 500 depicting the magnification
/// that the pop-up/destination window should display its current page within.
/// </value>

[ImGearFilter("Default")]
public double Zoom {
    get
    {
        return (double)GetValue(ZoomProperty);
    }
    set
    {
        SetValue(ZoomProperty, value);
    }
}

/// <summary>
/// Gets or sets the shape of the magnifier glass.
/// </summary>
/// <value>
/// An ImGearMagnifierShapeType value depicting the shape of the magnified region.
/// </value>

[ImGearFilter("Default")]
public ImGearMagnifierShapeType ShapeType {
    get
    {
        return (ImGearMagnifierShapeType)GetValue(ShapeTypeProperty);
    }
    set
    {
        SetValue(ShapeTypeProperty, value);

    }
}

/// <summary>
/// Gets or sets whether the magnified view is displayed using a pop-up window.
/// </summary>
/// <value> A Boolean value indicating whether the
/// magnified areas are displayed in a pop-up window.
/// Specify <b>true</b> to display the zoomed image
/// in a pop-up window. Specify <b>false</b> to display the zoomed
/// image in the destination window. </value>

[ImGearFilter("Default")]
public bool IsPopUp {
        get
        {
            return (bool)GetValue(IsPopUpProperty);
        }
        set
        {
            SetValue(IsPopUpProperty, value);
            
        }
    }
    
/// <summary>
    /// Gets or sets the width of the pop-up window.
    /// </summary>
    /// <value> An integer representing the width of
    /// the pop-up Magnifier window. </value>
    /// <remarks>
    /// <para>
    /// Using the ImGearMagnifierCtl you can control the the width of the pop-up window.
    /// </para>
    /// </remarks>

   [ImGearFilter("Default")]
    public int PopupWidth {
        get
        {
            return (int)GetValue(PopupWidthProperty);
        }
        set
        {
            SetValue(PopupWidthProperty, value);
        }
    }
    
/// <summary>
    /// Gets or sets the height of the pop-up window.
    /// </summary>
    /// <value> An integer representing the height of the pop-up
    /// Magnifier window. </value>
    /// <remarks>
    /// <para>
    /// Using the ImGearMagnifierCtl you can control the the height of the pop-up window.
    /// </para>
    /// </remarks>

    [ImGearFilter("Default")]
    public int PopupHeight {
        get
        {
            return (int)GetValue(PopupHeightProperty);
        }
        set
        {
            SetValue(PopupHeightProperty, value);
            // Only the height setter resizes here, but the property change callback resizes in
            // either case.
            UpdateMagnifierSize();
        }
    }
    
/// <summary>
    /// Gets or sets the border width of the magnifier/pop-up window.
    /// </summary>
    /// <value> A double representing the border width, in pixels, of
    /// the pop-up Magnifier window. </value>
    /// <remarks>
    /// <para>
    /// Using the ImGearMagnifierCtl you can control the the border width of the pop-up window.
    /// </para>
    /// </remarks>

    [ImGearFilter("Default")]
    public double BorderWidth {
        get
        {
            return (double)GetValue(BorderWidthProperty);
        }
        set
        {
            SetValue(BorderWidthProperty, value);
        }
    }
    
#endregion
#endregion

#region Helper Methods

/// <summary>
/// Swaps the edges so that width and height are not negative.
/// </summary>
private ImGearRectangle NormalizeRectangle(ImGearRectangle rect)
{
        if (rect.Width < 0) {
            int tmp;
            tmp = rect.Left;
            rect.Left = rect.Right;
            rect.Right = tmp;
        }
        if (rect.Height < 0) {
            int tmp;
            tmp = rect.Top;
            rect.Top = rect.Bottom;
            rect.Bottom = tmp;            
        }
    return rect;
}

private void CopyDisplaySettings(ImGearPageView source, ImGearPageView target)
{
    //default value of orientation is upper left.
    target.Display.Orientation.Value = source.Display.Orientation.Value;

    //default value of layout alignment is center(i.e 1)
    //shold be 0 in that case zooming was not prorper.
    //set alignment to upper left instead of center
    target.Display.Layout.Alignment.Horizontal = ImGearAlignmentHModes.LEFT;
    target.Display.Layout.Alignment.Vertical = ImGearAlignmentVModes.TOP;

    //always want to display scroll bars if needed
    ImGearScrollInfo scrollInfo = target.Display.GetScrollInfo(target);
    scrollInfo.Horizontal.Mode = ImGearScrollBarModes.SCROLLBAR_AUTO;
    scrollInfo.Vertical.Mode = ImGearScrollBarModes.SCROLLBAR_AUTO;
    // The changed scroll modes take effect only once they are written back.
    target.Display.UpdateScrollFrom(target, scrollInfo);

    //copy antialiasing settings to the popup window
    target.Display.AntiAliasing.Method = source.Display.AntiAliasing.Method;
    target.Display.AntiAliasing.Threshold =
            source.Display.AntiAliasing.Threshold;
    target.Display.ColorAntiAliasing.Method =
            source.Display.ColorAntiAliasing.Method;
}

private void sourceView_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
{
    // The rectangle is built at the cursor and then moved to screen coordinates, centered on the
    // pointer.
    Rect newRect = new Rect(e.X, e.Y, magnifierRect.Width, magnifierRect.Height);
    // An empty rectangle means the magnifier size was never set, so the move is ignored.
    if (newRect.IsEmpty) {
        return;
    }
    if (SourceView.Display == null) {
        return;
    }
    // The popup exists only between a left-button down and the following up or leave.
    if (popup == null) {
        return;
    }

    System.Drawing.Point screenOffset = SourceView.PointToScreen(new System.Drawing.Point(e.X, e.Y));
    // Centers the rectangle on the screen point; with a 100 by 100 rectangle at (10,10) and the
    // pointer at screen (500,300), it moves to (450,250).
    newRect.Offset(screenOffset.X - (newRect.Right + newRect.Left) / 2.0, screenOffset.Y - (newRect.Bottom + newRect.Top) / 2.0);
    magnifierRect = newRect;

        if ((e.Button & System.Windows.Forms.MouseButtons.Left)
        == System.Windows.Forms.MouseButtons.Left) // Drag the magnifier
    {
        System.Drawing.Rectangle clientRect = SourceView.Bounds;

        // Moves outside the viewer bounds keep the last image and placement.
        if (clientRect.Contains(new System.Drawing.Point(e.X, e.Y))) {
        
            if (IsPopUp) {      
                UpdatePopupImage(e.X, e.Y);
            } else {
                // Clears any pop-up image so that the destination viewer is the only magnified
                // view.
                MagnifiedImage = null;
                ScrollDestinationView(e.X, e.Y);      
            }

            popup.PlacementRectangle = magnifierRect;

            if ((IsPopUp == true) && (popup.IsOpen == false)) {
                popup.IsOpen = true;
            }
        }        
    }
}

private void UpdatePopupImage(int x, int y) {   
    SourceView.Refresh();
    // Source area in source screen pixels: a 100 wide pop-up at zoom 2 covers 50 pixels.
    System.Drawing.Size mSize = new System.Drawing.Size((int)(PopupWidth / Zoom),
                         (int)(PopupHeight / Zoom));
    ImGearPoint[] mPoint = new ImGearPoint[1];
    // Top-left corner of that source area around the pointer; at x=200 with a width of 50 it is
    // 174.
    mPoint[0].X = x - mSize.Width / 2 - 1;
    mPoint[0].Y = y - mSize.Height / 2 - 1;
    System.Drawing.Graphics g = SourceView.CreateGraphics();
    SourceView.Display.ConvertCoordinates(SourceView,
                               g,
                               ImGearCoordConvModes.DEVICE_TO_IMAGE,
                               mPoint);
    System.Drawing.Bitmap pageBitmap = null;
    
     // Both dimensions are checked so that a zero-size page never creates a bitmap.
     if (SourceView.Page.DIB.Width != 0) {
         if (SourceView.Page.DIB.Height != 0) { 
            if (offscreenView == null || offscreenView.Page != SourceView.Page ||
                offscreenView.Width != PopupWidth || offscreenView.Height != PopupHeight) 
            {
                // Created once and reused for every move; it takes the current page and pop-up
                // size whenever either changes.
                if (offscreenView == null)
                    offscreenView = new ImGearPageView();
                offscreenView.Page = SourceView.Page;
                offscreenView.Width = PopupWidth;
                offscreenView.Height = PopupHeight;
                // the copying of properties must be done after the size of the popup is set; otherwise, scroll bar
                // calculation may be off, especially with large bitmaps (defect 14917)
                CopyDisplaySettings(SourceView, offscreenView);
            } 

            ImGearZoomInfo mZoomInfo = SourceView.Display.GetZoomInfo(SourceView);
            // The user's zoom multiplies the viewer's current zoom, so 1.5 times 2 shows at 3.
            double t_ZoomH = mZoomInfo.Horizontal.Value * Zoom;
            double t_ZoomV = mZoomInfo.Vertical.Value * Zoom;         
            offscreenView.Display.UpdateZoomFrom(new ImGearZoomInfo(t_ZoomH, t_ZoomV, true, true));
            
            // Scrolls to the origin first so the conversion from screen gives absolute page-based
            // coordinates, which are then used as the scroll target.
            offscreenView.Display.ScrollTo(offscreenView, 0, 0);            
            offscreenView.Display.ConvertCoordinates(offscreenView, 
                                         g,
                                         ImGearCoordConvModes.IMAGE_TO_DEVICE,
                                         mPoint);                                  
            ImGearScrollInfo mScrollInfo = offscreenView.Display.ScrollTo(offscreenView, mPoint[0].X,
                                                 mPoint[0].Y);
            // Built from the screen Graphics so the bitmap takes its resolution.
            pageBitmap = new System.Drawing.Bitmap(PopupWidth, PopupHeight, g);
            System.Drawing.Graphics gfx = System.Drawing.Graphics.FromImage(pageBitmap);               
            offscreenView.Display.Draw(offscreenView, gfx);
            gfx.Dispose();
         }
     }
    g.Dispose();          
    if(pageBitmap != null)
    {
        MagnifiedImage = bitmapConverter.BitmapSourceFromBitmap(pageBitmap);
        pageBitmap.Dispose();
    }
}

    private void UpdateDestinationView() {
        if (SourceView != null) {
            // Falls back to the viewer center when there is no valid last point, which includes
            // the initial (-1,-1).
            if (lastPoint.X < 0 || lastPoint.X > SourceView.Width ||
                lastPoint.Y < 0 || lastPoint.Y > SourceView.Height) {
                lastPoint = new Point(SourceView.Width / 2, SourceView.Height / 2);
            }     

            ScrollDestinationView((int)lastPoint.X, (int)lastPoint.Y);
        }
}

private void ScrollDestinationView(int x, int y)
{
    if (DestinationView != null && SourceView != null && SourceView.Page != null) {
        // Pages are attached lazily here; UpdateMagnifierSize and MouseDown clear the page so the
        // settings and zoom get copied again.
        if (DestinationView.Page == null) {
            DestinationView.Page = SourceView.Page;
            CopyDisplaySettings(SourceView, DestinationView);
            // This absolute zoom is set only when the page is attached; later changes reach it
            // through a cleared page.
            DestinationView.Display.UpdateZoomFrom(new ImGearZoomInfo(
                                         Zoom, Zoom, true, true));
        }
         
        if (SourceView.Display == null) {
            return;
        }
        Size mSize = magnifierRect.Size;
        ImGearPoint[] mPoint = new ImGearPoint[2];
        
        // Same top-left calculation as the pop-up, but using the size of the magnifier rectangle.
        mPoint[0].X = x - (int)mSize.Width / 2 - 1;
        mPoint[0].Y = y - (int)mSize.Height / 2 - 1;
        System.Drawing.Graphics g = SourceView.CreateGraphics();
        SourceView.Display.ConvertCoordinates(SourceView, g, ImGearCoordConvModes.DEVICE_TO_IMAGE, mPoint);

        // A scroll to the origin makes the following conversion from screen relative to the page
        // start.
        ImGearScrollInfo t_mScrollInfo = DestinationView.Display.ScrollTo(DestinationView, 0, 0);
        DestinationView.Display.ConvertCoordinates(DestinationView, g, ImGearCoordConvModes.IMAGE_TO_DEVICE, mPoint);
        ImGearScrollInfo mScrollInfo = DestinationView.Display.ScrollTo(DestinationView, mPoint[0].X, mPoint[0].Y);
        g.Dispose();
        DestinationView.Refresh();          
        // Saved so that a later resize or setting change can scroll to the same spot again.
        lastPoint = new Point(x, y); 
    }
}

private void sourceView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
{
    if ((e.Button & System.Windows.Forms.MouseButtons.Left) ==
    System.Windows.Forms.MouseButtons.Left) {
        if (SourceView.Page != null) {
            // A new popup is made for each press so that a changed shape or pop-up mode is picked
            // up.
            popup = new MagnifierPopup(this);
            this.savedCursor = SourceView.Cursor;

            if (IsPopUp || DestinationView != null) {
                popup.PlacementTarget = SourceViewHost;
                popup.Placement = PlacementMode.Absolute;
                popup.IsOpen = true;
                // Capture keeps mouse-up and leave events coming to the popup while the button is
                // held.
                bool mTmp = popup.CaptureMouse();
                popup.MouseLeave += new System.Windows.Input.MouseEventHandler(
                this.popupForm_MouseLeave);
                popup.MouseUp += new System.Windows.Input.MouseButtonEventHandler(
                this.popupForm_MouseUp);
            }
            if (!IsPopUp) {
                if (DestinationView != null) {
                    // Forces ScrollDestinationView to attach the page again with the current zoom.
                    DestinationView.Page = null;
                }
            }
            SourceView.Cursor = System.Windows.Forms.Cursors.Cross;
            // Draws the first view immediately instead of waiting for a move.
            sourceView_MouseMove(sender, e);
        }
    }
}

private void popupForm_MouseUp(
object sender, System.Windows.Input.MouseButtonEventArgs e)
{
    // Mouse-up, leave and the source viewer's own mouse-up can all arrive; whichever comes first
    // closes the popup and restores the cursor.
    if (popup != null) {
        popup.IsOpen = false;
        popup = null;
        if (SourceView != null) {
            SourceView.Cursor = this.savedCursor;
        }
    }
}

private void popupForm_MouseLeave(
object sender, System.Windows.Input.MouseEventArgs e)
{
    if(popup != null)
     {
         popup.IsOpen = false;
         popup = null;
          if (SourceView != null) {
              SourceView.Cursor = this.savedCursor;
          }
    }
}

private void sourceView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
{
    if ((e.Button & System.Windows.Forms.MouseButtons.Left)
    == System.Windows.Forms.MouseButtons.Left) {
        if (popup != null) {
            popup.IsOpen = false;
            popup = null;
            if (SourceView != null) {
                SourceView.Cursor = this.savedCursor;
            }
        }
    }
}

private void UpdateMagnifierSize()
{
    Size newPopSize = new Size();
    Rect newImageRect = new Rect();
    Point centerOfImage;

    if (IsPopUp) {
        newPopSize.Width = PopupWidth;
        newPopSize.Height = PopupHeight;        
    } else {
          if (DestinationView != null) {
              DestinationView.Page = null;
          }

        if ((DestinationView != null) && (SourceView != null && SourceView.Display != null))
        {
             ImGearZoomInfo mZoomInfo = SourceView.Display.GetZoomInfo(SourceView);
             // The destination size is converted back to source pixels; a 400 wide destination at
             // zoom 2 with source zoom 0.5 gives 100.
             newPopSize.Width = (int)(DestinationView.Width / Zoom * mZoomInfo.Horizontal.Value);
             newPopSize.Height = (int)(DestinationView.Height / Zoom * mZoomInfo.Vertical.Value);
             // this isn't complete, as this should really be the size of the unscaled stretched image,
             // if the page is still being zoomed for fitting (defect 16122)
             if (newPopSize.Width == 0) newPopSize.Width = 1;
             if (newPopSize.Height == 0) newPopSize.Height= 1;

             // Written with SetValue so the setter's extra resize does not run again; the property
             // callbacks still fire.
             SetValue(PopupWidthProperty, (int)newPopSize.Width);
             SetValue(PopupHeightProperty, (int)newPopSize.Height);
        }
        else
        {       
            // Without a destination the rectangle is zero-sized, and mouse moves are then ignored.
            newPopSize.Width = 0;
            newPopSize.Height = 0;
        }         
    }        
      
    centerOfImage = new Point((newImageRect.Left + newImageRect.Right) / 2,
                           (newImageRect.Top + newImageRect.Bottom) / 2);

    newImageRect.X = 0;
    newImageRect.Width = newPopSize.Width;
    newImageRect.Y = 0;
    newImageRect.Height = newPopSize.Height;
    // Always placed at the origin; the mouse-move handler moves it to the pointer.
    magnifierRect = newImageRect;
}

private void destinationView_SizeChanged(object sender, EventArgs e)
{
    // Only the destination mode takes its size from the destination viewer.
    if (!IsPopUp) {
        UpdateMagnifierSize();
        UpdateDestinationView();
    }
}

#endregion
}
}
