using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Formats.PDF;
using ImageGear.Windows.Forms;
using Tests.WinForms;
using Xunit;

namespace Tests.PDFPrograms;

// The PDF WinForms programs (051, 062, 018, 001) over the stand-in for the native PDF engine (stubs/igpdfnu), which
// holds documents and pages but parses, renders and writes no PDF. Each test makes the program's main form, as its
// Main does, in an application domain of its own (each program registers the PDF filters once), and runs a job
// through the handler or worker method its menu calls. Documents are made with the engine (the programs' own Open
// goes through a file dialog and a PDF the stand-in does not parse). A program's own dialog a handler opens is filled
// in and confirmed by the test; message boxes are closed. (Mono's file dialogs, driven the same way, hang now and then:
// Open and Save As are not tested here.)
public class PdfFormProgramTests
{
    public sealed class FormRunner : MarshalByRefObject
    {
        private Form form;

        public void Create(string assembly, string type, bool show)
        {
            if (assembly == "001_AcroForms")
            {
                // what its Main does before it makes the form
                ImageGear.Evaluation.ImGearEvaluationManager.Initialize();
                ImageGear.Evaluation.ImGearEvaluationManager.Mode = ImageGear.Evaluation.ImGearEvaluationMode.Watermark;
                ImageGear.Formats.ImGearCommonFormats.Initialize();
                ImageGear.Formats.ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePDFFormat());
                ImGearPDF.Initialize();
            }
            form = (Form)Activator.CreateInstance(Assembly.Load(assembly).GetType(type, true), true);
            if (show)
            {
                form.Show();
                Application.DoEvents();
            }
        }

        private static object Field(object owner, string name) =>
            owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);

        private object Field(string name) => Field(form, name);

        private void SetField(string name, object value) => form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, value);

        private static object Invoke(object owner, string method, params object[] args) =>
            owner.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, args);

        private object Call(string method, params object[] args) => Call(null, form, method, args);

        // runs a handler; the first dialog it shows is handed to onDialog (after the timer's tick, so that a message box
        // the dialog's answer leads to is closed in turn), later ones are closed at once
        private object Call(Action<Form> onDialog, object owner, string method, params object[] args)
        {
            Timer closer = new Timer { Interval = 100 };
            bool pending = false;
            closer.Tick += (s, e) =>
            {
                if (pending)
                    return;
                foreach (Form open in Application.OpenForms)
                    if (open != form && open.Modal && open.Visible)
                    {
                        if (onDialog != null)
                        {
                            Action<Form> once = onDialog;
                            onDialog = null;
                            Form dialog = open;
                            pending = true;
                            dialog.BeginInvoke((Action)(() =>
                            {
                                pending = false;
                                once(dialog);
                            }));
                        }
                        else
                            open.Close();
                        break;
                    }
            };
            closer.Start();
            try
            {
                return Invoke(owner, method, args);
            }
            catch (TargetInvocationException e)
            {
                throw new ApplicationException(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
            finally
            {
                closer.Stop();
                closer.Dispose();
            }
        }

        private static ImGearPDFDocument Document(params int[] pageWidths)
        {
            ImGearPDFDocument document = new ImGearPDFDocument();
            foreach (int width in pageWidths)
            {
                ImGearPDFFixedRect rect = new ImGearPDFFixedRect();
                rect.Right = ImGearPDF.IntToFixed(width);
                rect.Top = ImGearPDF.IntToFixed(792);
                document.CreateNewPage(document.Pages.Count - 1, rect);
            }
            return document;
        }

        private static int Width(ImGearPage page) => ((ImGearPDFPage)page).MediaRect.Right;

        // 051: File > Merge PDF To: the first document's pages, then the second's, in a new document
        public string Merge()
        {
            using (ImGearPDFDocument first = Document(100, 200))
            using (ImGearPDFDocument second = Document(300, 400, 500))
            {
                ImGearPDFDocument merged = (ImGearPDFDocument)Call("MergePdfDocuments", first, second);
                string widths = "";
                for (int i = 0; i < merged.Pages.Count; i++)
                    widths += (i > 0 ? "," : "") + Width(merged.Pages[i]);
                merged.Dispose();
                return widths + "|" + first.Pages.Count + "," + second.Pages.Count;
            }
        }

        // 062: File > Settings: the dialog's choices become the settings of the next save
        public string ChooseJpegSettings()
        {
            string inDialog = null;
            Call(dialog =>
            {
                ((TextBox)Field(dialog, "textBoxLuminance")).Text = "40";
                ((TextBox)Field(dialog, "textBoxChrominance")).Text = "50";
                ((ComboBox)Field(dialog, "comboBoxImageSize")).SelectedIndex = 1;
                ((CheckBox)Field(dialog, "checkBoxPreview")).Checked = true;
                ComboBox resolution = (ComboBox)Field(dialog, "comboBoxResolution");
                inDialog = resolution.SelectedIndex + "," + resolution.Enabled;
                ((Button)Field(dialog, "buttonOK")).PerformClick();
            }, form, "menuItemSaveToJpegSettings_Click", null, EventArgs.Empty);
            return inDialog + "|" + Field("luminance") + "," + Field("chrominance") + "," + Field("isThumbnail") + ","
                + Field("isHighResolution") + "," + Field("showPreview");
        }

        // 062: File > Save Current Page: the current page rasterized and saved as a JPEG file
        public string SavePageAsJpeg(string path)
        {
            SetField("igDocument", Document(612, 300));
            SetField("currentPageIndex", 1);
            try
            {
                Call("SavePdfPageAsJpegImage", path);
                return "saved";
            }
            catch (ApplicationException e)
            {
                return e.Message;
            }
        }

        // 018: Watermark > Apply Image to all pages of the open document: an image element on top of each page
        public string ApplyImageWatermark(string image)
        {
            ImGearPDFDocument document = Document(612, 612);
            SetField("igDocument", document);
            SetField("watermarkImagePath", image);
            Call("addImageWatermarkToAllPagesToolStripMenuItem_Click", null, EventArgs.Empty);
            string elements = "";
            foreach (ImGearPDFPage page in document.Pages)
            {
                using (ImGearPDEContent content = page.GetContent())
                    elements += content.ElementCount + (content.ElementCount > 0 ? content.GetElement(content.ElementCount - 1).GetType().Name : "") + ",";
                page.ReleaseContent();
            }
            return ((ToolStripStatusLabel)Field("statusLabel")).Text + "|" + elements;
        }

        // 001: a widget of the open document chosen in the list: the panel shows its rectangle
        private object SelectWidget(out WidgetAnnotation widget, out string shown)
        {
            ImGearPDFDocument document = Document(612);
            document.CreateForm();
            ImGearPDFFixedRect rect = new ImGearPDFFixedRect();
            rect.Left = ImGearPDF.IntToFixed(72);
            rect.Top = ImGearPDF.IntToFixed(700);
            rect.Right = ImGearPDF.IntToFixed(272);
            rect.Bottom = ImGearPDF.IntToFixed(680);
            ImageGear.Formats.PDF.Forms.TextField field = document.Form.CreateTextField("name", (ImGearPDFPage)document.Pages[0], rect);
            SetField("igDocument", document);
            // what OpenDocument puts in the list for each widget of each field
            ListBox list = (ListBox)Field("listBoxWidgets");
            list.Items.Add(Activator.CreateInstance(form.GetType().GetNestedType("WidgetItem", BindingFlags.NonPublic), "name", field.Widgets[0]));
            list.SelectedIndex = 0;
            object panel = Field("widgetProperties");
            widget = (WidgetAnnotation)panel.GetType().GetProperty("Widget").GetValue(panel);
            shown = ((TextBox)Field(panel, "textBoxLeft")).Text + "," + ((TextBox)Field(panel, "textBoxTop")).Text + ","
                + ((TextBox)Field(panel, "textBoxWidth")).Text + "," + ((TextBox)Field(panel, "textBoxHeight")).Text;
            return panel;
        }

        private string Status => ((ToolStripStatusLabel)Field("toolStripStatusLabel")).Text;

        // 001: Location tab: left and height typed, Apply
        public string MoveWidget()
        {
            object panel = SelectWidget(out WidgetAnnotation widget, out string shown);
            ((TextBox)Field(panel, "textBoxLeft")).Text = "100";
            ((TextBox)Field(panel, "textBoxHeight")).Text = "30";
            bool apply = ((Button)Field(panel, "buttonLocation")).Enabled;
            Call(null, panel, "buttonLocation_Click", null, EventArgs.Empty);
            ImGearPDFFixedRect moved = widget.Rect;
            return shown + "|" + apply + "|" + Status + "|" + ImGearPDF.FixedToDouble(moved.Left) + "," + ImGearPDF.FixedToDouble(moved.Top) + ","
                + ImGearPDF.FixedToDouble(moved.Right) + "," + ImGearPDF.FixedToDouble(moved.Bottom) + "|" + ((Button)Field(panel, "buttonLocation")).Enabled;
        }

        // 001: Appearance tab: fill colour (what the colour dialog hands back) and border thickness, Apply
        public string RecolourWidget()
        {
            object panel = SelectWidget(out WidgetAnnotation widget, out string shown);
            ComboBox style = (ComboBox)Field(panel, "comboBoxStyle");
            string before = style.SelectedItem + "," + ((NumericUpDown)Field(panel, "numericUpDownThickness")).Value;
            ((Button)Field(panel, "buttonFill")).BackColor = System.Drawing.Color.FromArgb(255, 0, 128, 255);
            ((NumericUpDown)Field(panel, "numericUpDownThickness")).Value = 3;
            Invoke(panel, "someControl_SomethingChanged", null, EventArgs.Empty);
            bool apply = ((Button)Field(panel, "buttonAppearance")).Enabled;
            Call(null, panel, "buttonAppearance_Click", null, EventArgs.Empty);
            ImGearRGBQuad fill = widget.FillColor;
            return before + "|" + apply + "|" + Status + "|" + fill.Red + "," + fill.Green + "," + fill.Blue + "," + widget.BorderWidth + ","
                + widget.BorderStyle + "|" + ((Button)Field(panel, "buttonAppearance")).Enabled;
        }

        // 001: the appearance tab's inputs that take a change as the program starts, before any widget is chosen
        public string AppearanceBeforeAWidget()
        {
            string open = "";
            foreach (Control control in ((TabPage)Field(Field("widgetProperties"), "tabPageAppearance")).Controls)
                if (control.Enabled && !(control is Label))
                    open += control.Name + ",";
            return open;
        }

        private string Enabled(params string[] items)
        {
            string states = "";
            foreach (string item in items)
                states += ((ToolStripMenuItem)Field(item)).Enabled ? "1" : "0";
            return states;
        }

        // 062: View > Last, Previous, First page of a three-page document, as left after File > Open
        public string PageThrough()
        {
            ImGearPDFDocument document = Document(100, 200, 300);
            SetField("igDocument", document);
            SetField("currentPageIndex", 0);
            ((ImGearPageView)Field("igPageView")).Page = document.Pages[0];
            Invoke(form, "ValidateMenuState");
            string[] items = { "menuItemViewFirstPage", "menuItemViewPreviousPage", "menuItemViewNextPage", "menuItemViewLastPage" };
            string result = Field("currentPageIndex") + ":" + Enabled(items);
            foreach (string handler in new[] { "menuItemViewLastPage_Click", "menuItemViewPreviousPage_Click", "menuItemViewFirstPage_Click" })
            {
                Call(handler, null, EventArgs.Empty);
                result += "," + Field("currentPageIndex") + ":" + Enabled(items) + ":" + Width(((ImGearPageView)Field("igPageView")).Page);
            }
            return result;
        }

        // 018: Page Down three times, then Page Up, through a three-page document opened from path
        public string PageThroughWithKeys(string path)
        {
            SetField("igDocument", Document(100, 200, 300));
            SetField("currentFilePath", path);
            Invoke(form, "RefreshView");
            string result = "";
            foreach (Keys key in new[] { Keys.Next, Keys.Next, Keys.Next, Keys.Prior })
            {
                Call("MainForm_KeyDown", form, new KeyEventArgs(key));
                result += Field("currentPageIndex") + ":" + Enabled("previousPageToolStripMenuItem", "nextPageToolStripMenuItem") + ":"
                    + ((ToolStripStatusLabel)Field("statusLabel")).Text + "|";
            }
            return result;
        }

        public void Close()
        {
            form.Close();
            form.Dispose();
        }
    }

    private static T InProgram<T>(string assembly, string type, bool show, Func<FormRunner, T> job)
    {
        AppDomain domain = AppDomain.CreateDomain(assembly, null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            FormRunner runner = (FormRunner)domain.CreateInstanceAndUnwrap(typeof(FormRunner).Assembly.FullName, typeof(FormRunner).FullName);
            runner.Create(assembly, type, show);
            try
            {
                return job(runner);
            }
            finally
            {
                runner.Close();
            }
        }
        finally
        {
            AppDomain.Unload(domain);
        }
    }

    [DisplayFact]
    public void PDFMerge_puts_the_pages_of_the_first_document_before_those_of_the_second()
    {
        string result = InProgram("051_PDFMerge", "PDFMerge.MainForm", true, runner => runner.Merge());

        Assert.Equal("100,200,300,400,500|2,3", result);
    }

    [DisplayFact]
    public void SavePDFtoImageGUI_settings_chosen_in_the_dialog_become_the_save_settings_and_a_thumbnail_has_no_resolution()
    {
        string result = InProgram("062_SavePDFtoImageGUI", "SavePDFtoImageGUI.MainForm", false, runner => runner.ChooseJpegSettings());

        // in the dialog: the thumbnail size clears and disables the resolution; then luminance, chrominance,
        // thumbnail, high resolution, preview as the form keeps them
        Assert.Equal("-1,False|40,50,True,False,True", result);
    }

    [DisplayFact]
    public void SavePDFtoImageGUI_pages_through_a_document_with_only_the_moves_that_stay_in_it_enabled()
    {
        string result = InProgram("062_SavePDFtoImageGUI", "SavePDFtoImageGUI.MainForm", false, runner => runner.PageThrough());

        // page index: First, Previous, Next, Last enabled: page width shown
        Assert.Equal("0:0011,2:1100:300,1:1111:200,0:0011:100", result);
    }

    [DisplayFact]
    public void SavePDFtoImageGUI_saving_a_page_as_JPEG_stops_at_the_refused_rasterization_and_writes_no_file()
    {
        string jpeg = Path.Combine(Path.GetTempPath(), "SavePDFtoImageGUI." + Guid.NewGuid().ToString("N") + ".jpg");

        string result = InProgram("062_SavePDFtoImageGUI", "SavePDFtoImageGUI.MainForm", false, runner => runner.SavePageAsJpeg(jpeg));

        Assert.Equal("ImGearException: CPDPage_DrawToMem: the igpdfnu stand-in renders, parses and writes no PDF", result);
        Assert.False(File.Exists(jpeg));
    }

    // The program's own watermark, Images/SampleWatermark.png, does not load (the core's PNG reader stops at hidden
    // strings): the test hands the handler a BMP of its own in its place.
    [DisplayFact]
    public void AddWatermarkToPDFPage_applies_the_watermark_image_on_top_of_every_page()
    {
        string bmp = Path.Combine(Path.GetTempPath(), "AddWatermarkToPDFPage." + Guid.NewGuid().ToString("N") + ".bmp");
        using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(16, 8, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            bitmap.Save(bmp, System.Drawing.Imaging.ImageFormat.Bmp);
        try
        {
            string result = InProgram("018_AddWatermarkToPDFPage", "AddWatermarkToPDFPage.MainForm", false, runner => runner.ApplyImageWatermark(bmp));

            Assert.Equal("Applied image watermark to 2 pages.|1ImGearPDEImage,1ImGearPDEImage,", result);
        }
        finally
        {
            File.Delete(bmp);
        }
    }

    [DisplayFact]
    public void AddWatermarkToPDFPage_pages_with_page_down_and_up_and_stops_at_the_last_page()
    {
        string result = InProgram("018_AddWatermarkToPDFPage", "AddWatermarkToPDFPage.MainForm", false,
            runner => runner.PageThroughWithKeys(Path.Combine(Path.GetTempPath(), "three.pdf")));

        // page index: Previous, Next enabled: status; the third Page Down finds Next disabled and does nothing
        Assert.Equal("1:11:Displaying page 2 of 3 from three.pdf.|2:10:Displaying page 3 of 3 from three.pdf.|"
            + "2:10:Displaying page 3 of 3 from three.pdf.|1:11:Displaying page 2 of 3 from three.pdf.|", result);
    }

    [DisplayFact]
    public void AcroForms_moves_and_resizes_the_selected_widget_from_the_location_panel()
    {
        string result = InProgram("001_AcroForms", "AcroForms.MainForm", true, runner => runner.MoveWidget());

        // shown as left, top, width, height; stored with the same top, bottom = top - height; Apply is off again
        Assert.Equal("72,700,200,20|True|Widget location is successfully changed|100,700,300,670|False", result);
    }

    [DisplayFact]
    public void AcroForms_offers_no_appearance_change_before_a_widget_is_chosen()
    {
        // the border thickness too: raising it would check the change against a widget there is not
        Assert.Equal("", InProgram("001_AcroForms", "AcroForms.MainForm", true, runner => runner.AppearanceBeforeAWidget()));
    }

    [DisplayFact]
    public void AcroForms_gives_the_selected_widget_the_fill_colour_and_border_width_chosen_in_the_appearance_panel()
    {
        string result = InProgram("001_AcroForms", "AcroForms.MainForm", true, runner => runner.RecolourWidget());

        // a new widget shows PDF's default border (solid, 1 wide)
        Assert.Equal("SOLID,1|True|Widget appearance is successfully changed|0,128,255,3,SOLID|False", result);
    }
}
