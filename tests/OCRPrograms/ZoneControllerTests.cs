using System.IO;
using System.Windows.Forms;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.OCR;
using ImageGear.OCR.Forms;
using ImageGear.Windows.Forms;
using Tests.WinForms;
using Xunit;

namespace Tests.OCRPrograms;

// 017's zone controller shows the zones of an OCR page as rectangle marks, one per zone in zone order, in a group
// of their own on the page view's ART page.
public class ZoneControllerTests
{
    [DisplayFact]
    public void Update_shows_each_zone_of_the_OCR_page_as_a_rectangle_mark_on_the_page_view()
    {
        string resources = Path.Combine(Path.GetTempPath(), "ocr-zones-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(resources);
        ImGearRasterPage raster = WinFormsSamples.RgbPage(120, 80, 255, 255, 255);
        using (Form form = new Form())
        using (ImGearPageView view = new ImGearPageView())
        using (ImGearOcrZoneGuiController controller = new ImGearOcrZoneGuiController())
        using (ImGearOCR engine = ImGearOCR.Create(resources))
        using (ImGearOCRPage ocrPage = engine.ImportPage(raster))
        {
            form.Controls.Add(view);
            form.Show();
            controller.PageView = view;
            foreach (ImGearRectangle rect in new[] { new ImGearRectangle(4, 4, 50, 20), new ImGearRectangle(10, 40, 60, 30) })
            {
                ImGearOCRZone zone = new ImGearOCRZone();
                zone.Rect.CopyFrom(rect);
                ocrPage.Zones.Add(zone);
            }

            controller.Update(ocrPage, raster);

            Assert.Same(raster, view.Page);
            ImGearARTGroup group = ((ImGearARTPage)view.Display.ARTPage).Groups["OCR Zones"];
            Assert.Equal(2, group.Count);
            ImGearARTRectangle second = Assert.IsType<ImGearARTRectangle>(group[1]);
            Assert.Equal(10, second.Bounds.Left);
            Assert.Equal(40, second.Bounds.Top);
            Assert.Equal(60, second.Bounds.Width);
        }
    }
}
