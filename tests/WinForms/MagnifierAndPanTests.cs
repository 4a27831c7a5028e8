using System.Drawing;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Windows.Forms;
using Xunit;

namespace Tests.WinForms;

public class MagnifierAndPanTests
{
    private static ImGearPoint ImagePointAt(ImGearPageDisplay display, IImGearScrollableView view, int x, int y)
    {
        ImGearPoint[] point = { new ImGearPoint(x, y) };
        display.ConvertCoordinates(view, ImGearCoordConvModes.DEVICE_TO_IMAGE, point);
        return point[0];
    }

    [Fact]
    public void MagnifiedViewStartsAtTheImagePointUnderTheSourcePoint()
    {
        // the magnifier's path: a source point to the image, the image point to the magnified view scrolled to
        // its origin, and that view scrolled there
        ImGearRasterPage page = WinFormsSamples.RgbPage(400, 200, 0, 255, 0);
        PageViewTests.PlainView sourceView = new PageViewTests.PlainView(200, 100);
        ImGearPageDisplay source = new ImGearPageDisplay(page);
        PageViewTests.PlainView magnifiedView = new PageViewTests.PlainView(100, 100);
        ImGearPageDisplay magnified = new ImGearPageDisplay(page);
        magnified.UpdateZoomFrom(new ImGearZoomInfo(2, 2, true, true));

        ImGearPoint[] point = { new ImGearPoint(87, 37) };
        source.ConvertCoordinates(sourceView, ImGearCoordConvModes.DEVICE_TO_IMAGE, point);
        Assert.Equal(174, point[0].X);
        Assert.Equal(74, point[0].Y);
        magnified.ScrollTo(magnifiedView, 0, 0);
        magnified.ConvertCoordinates(magnifiedView, ImGearCoordConvModes.IMAGE_TO_DEVICE, point);
        magnified.ScrollTo(magnifiedView, point[0].X, point[0].Y);

        ImGearPoint corner = ImagePointAt(magnified, magnifiedView, 0, 0);
        Assert.Equal(174, corner.X);
        Assert.Equal(74, corner.Y);
    }

    [DisplayFact]
    public void MagnifierShowsTheRegionAroundTheSourceCentreAndPanCentresTheClickedPoint()
    {
        ImGearRasterPage page = WinFormsSamples.RgbPage(400, 200, 0, 255, 0);
        using (ImGearPageView source = new ImGearPageView { Size = new Size(200, 100), Page = page })
        using (ImGearPageView magnified = new ImGearPageView { Size = new Size(120, 120) })
        using (ImGearMagnifier magnifier = new ImGearMagnifier())
        {
            magnifier.DestinationView = magnified;
            magnifier.IsPopUp = false;
            magnifier.SourceView = source;
            magnifier.Zoom = 2;
            // a new size of the magnified view takes the zoom and shows the source's centre again
            magnified.Size = new Size(100, 100);
            Assert.Equal(2, magnified.Display.GetZoomInfo(magnified).Horizontal.Value, 3);
            // the 25 x 25 source region around (100, 50) starts at the image point under (87, 37)
            ImGearPoint corner = ImagePointAt(magnified.Display, magnified, 0, 0);
            Assert.Equal(174, corner.X);
            Assert.Equal(74, corner.Y);
        }

        using (ImGearPageView source = new ImGearPageView { Size = new Size(100, 50), Page = page })
        using (PressablePageView overview = new PressablePageView { Size = new Size(100, 50), Page = page })
        using (ImGearPan pan = new ImGearPan())
        {
            source.Display.UpdateZoomFrom(new ImGearZoomInfo(1, 1, true, true));
            source.Update();
            pan.SourceView = source;
            pan.DestinationView = overview;
            // the fitted overview shows the page at a quarter: (75, 25) is the image point (300, 100)
            overview.Press(75, 25);
            ImGearPoint centre = ImagePointAt(source.Display, source, source.ClientRectangle.Width / 2, source.ClientRectangle.Height / 2);
            Assert.Equal(300, centre.X);
            Assert.Equal(100, centre.Y);
        }
    }
}
