using System.Drawing;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Windows.Forms;
using Xunit;

namespace Tests.WinForms;

/// <summary>A page view a test can press the mouse in.</summary>
internal sealed class PressablePageView : ImGearPageView
{
    public void Press(int x, int y) => OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
}

/// <summary>
/// ImGearPageView hands fitting, zooming and scrolling to its page display, as an IImGearScrollableView. Without
/// a display the first test stands in for the control with a plain view of the same size; under Xvfb the control
/// itself is used.
/// </summary>
public class PageViewTests
{
    internal sealed class PlainView : IImGearScrollableView
    {
        private readonly ImGearRectangle client;
        public PlainView(int width, int height) { client = new ImGearRectangle(width, height); }
        public ImGearRectangle ClientRectangle => client;
        public void GetScrollParams(ImGearScrollBarType scrollBarType, ref ImGearScrollInfo scrollInfo) { }
        public void SetScrollParams(ImGearScrollBarType scrollBarType, ImGearScrollInfo scrollInfo, bool redraw) { }
        public bool IsScrollBarVisible(ImGearScrollBarType scrollBarType) => false;
        public bool IsScrollBarEnabled(ImGearScrollBarType scrollBarType) => true;
        public void ShowScrollBar(ImGearScrollBarType scrollBarType, bool state) { }
        public void EnableScrollBar(ImGearScrollBarType scrollBarType, bool state) { }
        public ImGearSize GetScrollBarDimensions(ImGearScrollBarType scrollBarType) => new ImGearSize();
    }

    [Fact]
    public void FitsZoomsAndScrollsAPageThroughItsDisplay()
    {
        PlainView view = new PlainView(100, 50);
        ImGearPageDisplay display = new ImGearPageDisplay(WinFormsSamples.RgbPage(400, 200, 255, 0, 0));
        ImGearZoomInfo fitted = display.GetZoomInfo(view);
        Assert.Equal(0.25, fitted.Horizontal.Value, 3);
        Assert.Equal(0.25, fitted.Vertical.Value, 3);

        // at full size the 100 x 50 view scrolls over the 400 x 200 page; positions count from the centred page
        display.UpdateZoomFrom(new ImGearZoomInfo(1, 1, true, true));
        ImGearScrollInfo scroll = display.ScrollTo(view, 1000, 30);
        Assert.Equal(150, scroll.Horizontal.Pos);
        Assert.Equal(30, scroll.Vertical.Pos);
        ImGearPoint[] corner = { new ImGearPoint(0, 0) };
        display.ConvertCoordinates(view, ImGearCoordConvModes.DEVICE_TO_IMAGE, corner);
        Assert.Equal(300, corner[0].X);
        Assert.Equal(105, corner[0].Y);
    }

    [DisplayFact]
    public void PageViewFitsZoomsAndScrolls()
    {
        using (ImGearPageView view = new ImGearPageView())
        {
            view.Size = new Size(100, 50);
            view.Page = WinFormsSamples.RgbPage(400, 200, 255, 0, 0);
            Assert.Equal(0.25, view.Display.GetZoomInfo(view).Horizontal.Value, 3);
            using (Bitmap shown = new Bitmap(100, 50))
            {
                view.DrawToBitmap(shown, new Rectangle(0, 0, 100, 50));
                // the fitted page fills the view; run unlicensed, it shows under the evaluation cross
                Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), shown.GetPixel(50, 10).ToArgb());
                Assert.Equal(Color.FromArgb(0, 0, 0).ToArgb(), shown.GetPixel(50, 25).ToArgb());
            }
            view.Display.UpdateZoomFrom(new ImGearZoomInfo(1, 1, true, true));
            view.Update();
            IImGearScrollableView scrollable = view;
            Assert.True(scrollable.IsScrollBarVisible(ImGearScrollBarType.Horizontal));
            ImGearScrollInfo scroll = view.Display.ScrollTo(view, 1000, 30);
            Assert.Equal(scroll.Horizontal.Max, scroll.Horizontal.Pos);
            Assert.Equal(30, view.Display.GetScrollInfo(view).Vertical.Pos);
        }
    }
}
