using System;
using System.IO;
using System.Windows.Forms;
using ImageGear.OCR;
using ImageGear.Windows.Forms;
using Tests.WinForms;
using Xunit;

namespace Tests.OCRPrograms;

// The OCR programs 009 (OCR with a choice of languages) and 058 (OCR of a drawn zone), through their own forms
// under Xvfb: each test calls the handlers the menu items call and answers the dialogs they open. The engine is
// the stand-in (stubs/IgOcrIpc): it recognises nothing, so what reaches the form is the programs' own answer to
// an empty result. Both run unlicensed (evaluation mode), as a new user would.
public class OcrProgramTests
{
    // 009 starts in OnLoad: it creates the engine, then loads its demo image, a PNG, which the core's PNG reader
    // does not read here (its chunk names are hidden strings; see the README), so the start ends in that
    // exception; the jobs then go on with an image opened by the user.
    private static OCRLanguageSelection.MainForm Start009(out OcrProgramDriver driver, out string image)
    {
        OCRLanguageSelection.MainForm form = new OCRLanguageSelection.MainForm();
        OcrProgramDriver started = new OcrProgramDriver(form);
        Record.Exception(() => started.Invoke("OnLoad", EventArgs.Empty));
        driver = started;
        image = OcrProgramDriver.TextLikePage();
        driver.Click("OpenImageMenuItemClick", OcrProgramDriver.OpenFile(image));
        return form;
    }

    [DisplayFact]
    public void LanguageSelection_opens_an_image_and_recognises_English_with_no_text_found()
    {
        OcrProgramDriver driver;
        string image;
        OCRLanguageSelection.MainForm form = Start009(out driver, out image);
        try
        {
            Assert.StartsWith("File loaded " + image, driver.Status);
            Assert.True(driver.Field<ToolStripMenuItem>("OCRToolStripMenuItem").Enabled);

            driver.Click("recognizeEnglishToolStripMenuItem_Click");
            Assert.Equal("[No text has been recognized.]", driver.Text);
            Assert.Empty(driver.UnexpectedWindows);
        }
        finally
        {
            Finish(form, image);
        }
    }

    [DisplayFact]
    public void LanguageSelection_applies_the_languages_checked_in_its_dialog_and_recognises_again()
    {
        OcrProgramDriver driver;
        string image;
        OCRLanguageSelection.MainForm form = Start009(out driver, out image);
        try
        {

            driver.Click("disableSpecificLanguageToolStripMenuItem_Click", dialog =>
            {
                CheckedListBox languages = OcrProgramDriver.Find<CheckedListBox>(dialog, c => true);
                Button ok = OcrProgramDriver.Find<Button>(dialog, b => b.Text == "OK");
                if (languages == null || ok == null)
                    return false;
                for (int i = 0; i < languages.Items.Count; i++)
                {
                    ImGearOCRLanguage language = (ImGearOCRLanguage)languages.Items[i];
                    languages.SetItemChecked(i, language == ImGearOCRLanguage.German || language == ImGearOCRLanguage.Swedish);
                }
                OcrProgramDriver.Press(ok);
                return true;
            });

            ImGearOCRLanguageEnabled enabled = driver.Field<ImGearOCR>("recognitionEngine").Settings.LanguageEnabled;
            Assert.True(enabled[ImGearOCRLanguage.German]);
            Assert.True(enabled[ImGearOCRLanguage.Swedish]);
            Assert.False(enabled[ImGearOCRLanguage.English]);
            // recognised again with the new set; an empty result leaves the status line as the dialog set it
            Assert.Equal("Language settings have been applied", driver.Status);
            Assert.Equal("[No text has been recognized.]", driver.Text);
            Assert.Empty(driver.UnexpectedWindows);
        }
        finally
        {
            Finish(form, image);
        }
    }

    [DisplayFact]
    public void LanguageSelection_reports_that_no_language_was_detected_on_the_first_page()
    {
        OcrProgramDriver driver;
        string image;
        OCRLanguageSelection.MainForm form = Start009(out driver, out image);
        try
        {

            driver.Click("displayDetectedLanguageToolStripMenuItem_Click");
            Assert.Equal("Could not detect language." + Environment.NewLine, driver.Text);
            Assert.Empty(driver.UnexpectedWindows);
        }
        finally
        {
            Finish(form, image);
        }
    }

    private static OCRUsingZones.MainForm Start058(out OcrProgramDriver driver, out string image)
    {
        image = OcrProgramDriver.TextLikePage();
        OCRUsingZones.MainForm form = new OCRUsingZones.MainForm();
        form.Show();
        driver = new OcrProgramDriver(form);
        driver.Click("OpenFileMenuItemClick", OcrProgramDriver.OpenFile(image));
        return form;
    }

    private static void DrawZone(OcrProgramDriver driver, int x0, int y0, int x1, int y1)
    {
        driver.Click("drawAZoneToolStripMenuItem_Click");
        Control view = driver.Field<Control>("igPageView1");
        driver.Invoke("igPageView1_MouseDown", view, new MouseEventArgs(MouseButtons.Left, 1, x0, y0, 0));
        driver.Invoke("igPageView1_MouseMove", view, new MouseEventArgs(MouseButtons.Left, 1, x1, y1, 0));
        driver.Invoke("igPageView1_MouseUp", view, new MouseEventArgs(MouseButtons.Left, 1, x1, y1, 0));
    }

    [DisplayFact]
    public void UsingZones_opens_an_image_recognises_a_drawn_zone_and_shows_the_empty_text()
    {
        OcrProgramDriver driver;
        string image;
        OCRUsingZones.MainForm form = Start058(out driver, out image);
        try
        {
            Assert.Equal("File loaded from: " + image, driver.Status);
            Assert.False(driver.Field<ToolStripMenuItem>("OCRToolStripMenuItem").Enabled);

            DrawZone(driver, 20, 20, 300, 150);
            Assert.StartsWith("Zone created. ", driver.Status);
            ImGearOCRZone zone = driver.Field<ImGearOCRZone>("igRecZone");
            Assert.True(zone.Rect.Right - zone.Rect.Left >= 10 && zone.Rect.Bottom - zone.Rect.Top >= 10);
            Assert.True(driver.Field<ToolStripMenuItem>("OCRToolStripMenuItem").Enabled);

            driver.Click("OCRToolStripMenuItem_Click");
            Assert.Equal("Text has been recognized successfully.", driver.Status);
            Assert.Equal(string.Empty, driver.Text);
            Assert.Empty(driver.UnexpectedWindows);
        }
        finally
        {
            Finish(form, image);
        }
    }

    // a drag of a few pixels makes a zone under 10 x 10 image pixels: OCR refuses it without calling the engine
    [DisplayFact]
    public void UsingZones_refuses_a_zone_smaller_than_ten_pixels()
    {
        OcrProgramDriver driver;
        string image;
        OCRUsingZones.MainForm form = Start058(out driver, out image);
        try
        {
            DrawZone(driver, 40, 40, 42, 43);
            driver.Click("OCRToolStripMenuItem_Click");
            Assert.Equal("Invalid zone selection. Zone must be at least 10px wide by 10px high.", driver.Status);
        }
        finally
        {
            Finish(form, image);
        }
    }

    // zooming in multiplies the zoom by 1.25, but never beyond eight times the fit-to-height zoom; reset
    // returns to fit-to-height
    [DisplayFact]
    public void UsingZones_zooms_in_up_to_its_limit_and_resets_to_fit_the_height()
    {
        OcrProgramDriver driver;
        string image;
        OCRUsingZones.MainForm form = Start058(out driver, out image);
        try
        {
            ImGearPageView view = driver.Field<ImGearPageView>("igPageView1");
            double fitHeight = (double)view.Height / view.Page.DIB.Height;
            double before = view.Display.GetZoomInfo(view).Horizontal.Value;

            driver.Click("zoomInToolStripMenuItem_Click");
            // the display keeps the zoom to whole device pixels of the page, so it comes within a few thousandths
            Assert.Equal(Math.Min(before * 1.25, fitHeight * 8), view.Display.GetZoomInfo(view).Horizontal.Value, 2);
            for (int i = 0; i < 30; i++)
                driver.Click("zoomInToolStripMenuItem_Click");
            Assert.Equal(fitHeight * 8, view.Display.GetZoomInfo(view).Horizontal.Value, 2);
            Assert.False(driver.Field<ToolStripMenuItem>("zoomInToolStripMenuItem").Enabled);

            driver.Click("resetZoomToolStripMenuItem_Click");
            Assert.Equal(fitHeight, view.Display.GetZoomInfo(view).Vertical.Value, 2);
        }
        finally
        {
            Finish(form, image);
        }
    }

    private static void Finish(Form form, string image)
    {
        if (form != null)
        {
            form.Close();
            form.Dispose();
        }
        ImGearWinForms.UnRegisterExceptionHandler();
        if (image != null && File.Exists(image))
            File.Delete(image);
    }
}
