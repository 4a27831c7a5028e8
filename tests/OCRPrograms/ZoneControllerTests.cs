using System.IO;
using System.Reflection;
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

    private static void Click(ImGearOcrSettingsControl settings, string handler) =>
        typeof(ImGearOcrSettingsControl).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(settings, new object[] { settings, System.EventArgs.Empty });

    // 017's settings control beside it: the page's languages and zones, edited by its buttons and boxes
    [DisplayFact]
    public void The_settings_buttons_and_zone_boxes_do_nothing_without_a_page_language_or_zone_to_act_on()
    {
        string resources = Path.Combine(Path.GetTempPath(), "ocr-settings-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(resources);
        using (ImGearOcrSettingsControl settings = new ImGearOcrSettingsControl())
        using (ImGearOCR engine = ImGearOCR.Create(resources))
        using (ImGearOCRPage ocrPage = engine.ImportPage(WinFormsSamples.RgbPage(120, 80, 255, 255, 255)))
        {
            // Add Zone before a page is set
            Click(settings, "buttonZonesAdd_Click");

            // a page without zones: Add and Remove language with no language chosen, Remove Zone, a left edge typed
            settings.OcrPage = ocrPage;
            ListBox existing = (ListBox)typeof(ImGearOcrSettingsControl).GetField("listBoxExistingLanguages", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(settings);
            int languages = existing.Items.Count;
            Click(settings, "buttonAddUsingLanguage_Click");
            Click(settings, "buttonRemoveUsingLanguage_Click");
            Click(settings, "buttonZonesRemove_Click");
            ((TextBox)typeof(ImGearOcrSettingsControl).GetField("textBoxLeft", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(settings)).Text = "5";

            Assert.Equal(languages, existing.Items.Count);
            Assert.Equal(0, ocrPage.Zones.Count);
        }
    }

    // 017's preprocessing settings control: the user's inversion, despeckle and binarization choices reach the engine
    [DisplayFact]
    public void The_inversion_despeckle_and_binarization_chosen_in_the_preprocessing_control_are_written_to_the_engine()
    {
        string resources = Path.Combine(Path.GetTempPath(), "ocr-preprocessing-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(resources);
        using (ImGearOcrPreprocessingSettingsControl settings = new ImGearOcrPreprocessingSettingsControl())
        using (ImGearOCR engine = ImGearOCR.Create(resources))
        using (ImGearOCRPage ocrPage = engine.ImportPage(WinFormsSamples.RgbPage(120, 80, 255, 255, 255)))
        {
            settings.OcrPage = ocrPage;
            object Field(string name) => typeof(ImGearOcrPreprocessingSettingsControl).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(settings);
            ((RadioButton)Field("radioButtonInversionYes")).Checked = true;
            ((CheckBox)Field("checkBoxDespeckle")).Checked = true;
            ((RadioButton)Field("radioButtonBinarizationGlobal")).Checked = true;

            Assert.Equal(ImGearOCRInvertMode.YES, engine.Preprocessing.InversionMode);
            Assert.True(engine.Preprocessing.DespeckleMode);
            Assert.Equal(ImGearOCRReductionMode.GLOBAL, engine.Preprocessing.ReductionMode);
        }
    }
}
