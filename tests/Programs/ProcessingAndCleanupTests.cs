using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ImageGear.Core;
using ProcessingAndCleanup;
using Tests.WinForms;
using Xunit;

namespace Tests.Programs;

// 046_ProcessingAndCleanup: its main form under Xvfb, its menu handlers called as the menu calls them. The program's
// own start stops at its default image: the sample TIFF does not load (the core's TIFF reader takes a default from a
// hidden string), so here the form opens empty (no ..\..\Images beside the tests) and the test opens a bitonal BMP it
// makes through the form's own LoadDocument.
public class ProcessingAndCleanupTests
{
    /// <summary>A BMP file's bytes with its file and info headers written, the pixels (from dataOffset) left zero.</summary>
    private static byte[] BmpHeader(int width, int height, short bitCount, int dataOffset, int stride)
    {
        byte[] bmp = new byte[dataOffset + stride * height];
        bmp[0] = (byte)'B'; bmp[1] = (byte)'M';
        BitConverter.GetBytes(bmp.Length).CopyTo(bmp, 2);
        BitConverter.GetBytes(dataOffset).CopyTo(bmp, 10);
        BitConverter.GetBytes(40).CopyTo(bmp, 14);
        BitConverter.GetBytes(width).CopyTo(bmp, 18);
        BitConverter.GetBytes(height).CopyTo(bmp, 22);
        BitConverter.GetBytes((short)1).CopyTo(bmp, 26);
        BitConverter.GetBytes(bitCount).CopyTo(bmp, 28);
        return bmp;
    }

    private static string Save(byte[] bmp)
    {
        string path = Path.Combine(Path.GetTempPath(), "cleanup-" + Guid.NewGuid().ToString("N") + ".bmp");
        File.WriteAllBytes(path, bmp);
        return path;
    }

    /// <summary>A 1-bit BMP, white with the given black pixels.</summary>
    private static string BitonalBmp(int width, int height, params int[] blackXY)
    {
        int stride = (width + 31) / 32 * 4;
        byte[] bmp = BmpHeader(width, height, 1, 62, stride);
        BitConverter.GetBytes(2).CopyTo(bmp, 46);
        bmp[58] = bmp[59] = bmp[60] = 255; // palette: 0 black, 1 white
        for (int i = 62; i < bmp.Length; i++)
            bmp[i] = 0xFF;
        for (int i = 0; i < blackXY.Length; i += 2)
        {
            int x = blackXY[i], y = blackXY[i + 1];
            bmp[62 + (height - 1 - y) * stride + x / 8] &= (byte)~(0x80 >> (x % 8));
        }
        return Save(bmp);
    }

    /// <summary>A 24-bit BMP whose grey level at (x, y) the function gives.</summary>
    private static string GreyBmp(int width, int height, Func<int, int, int> grey)
    {
        int stride = (width * 3 + 3) / 4 * 4;
        byte[] bmp = BmpHeader(width, height, 24, 54, stride);
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                for (int c = 0; c < 3; c++)
                    bmp[54 + (height - 1 - y) * stride + x * 3 + c] = (byte)grey(x, y);
        return Save(bmp);
    }

    private static object Call(MainForm form, string method, params object[] args)
    {
        return typeof(MainForm).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
    }

    private static void Click(object target, string handler)
    {
        (target is MainForm ? typeof(MainForm) : typeof(ProcessingDialog)).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(target, new object[] { null, EventArgs.Empty });
    }

    private static bool IsBlack(ImGearRasterPage page, int x, int y)
    {
        return page.DIB.GetPixelCopy(x, y)[0] == 0;
    }

    private static MainForm OpenForm(string bmp)
    {
        MainForm form = new MainForm();
        Call(form, "LoadDocument", bmp);
        Assert.NotNull(form.igPageDestination);
        return form;
    }

    [DisplayFact]
    public void Erode_grows_a_black_pixel_to_a_cross_and_Undo_gives_the_loaded_page_back()
    {
        string bmp = BitonalBmp(20, 20, 10, 10);
        try
        {
            using (MainForm form = OpenForm(bmp))
            {
                // the core's morphology works on the white (1) pixels: eroding them grows the black
                Click(form, "erodeToolStripMenuItem_Click");
                ImGearRasterPage page = form.igPageDestination;
                Assert.True(IsBlack(page, 10, 10) && IsBlack(page, 9, 10) && IsBlack(page, 11, 10) && IsBlack(page, 10, 9) && IsBlack(page, 10, 11));
                Assert.False(IsBlack(page, 9, 9) || IsBlack(page, 11, 11));

                Click(form, "undoLastOperationToolStripMenuItem_Click");
                Assert.True(IsBlack(form.igPageDestination, 10, 10));
                Assert.False(IsBlack(form.igPageDestination, 9, 10));
            }
        }
        finally
        {
            File.Delete(bmp);
        }
    }

    [DisplayFact]
    public void Despeckle_dialog_OK_clears_a_lone_speck_from_the_working_copy_only()
    {
        string bmp = BitonalBmp(32, 32, 16, 16);
        try
        {
            using (MainForm form = OpenForm(bmp))
            using (Despeckle dialog = new Despeckle(form))
            {
                Click(dialog, "buttonOK_Click");
                Assert.False(IsBlack(form.igPageDestination, 16, 16));
                ImGearRasterPage source = form.igPage;
                Assert.True(IsBlack(source, 16, 16));
            }
        }
        finally
        {
            File.Delete(bmp);
        }
    }

    [DisplayFact]
    public void AutoCrop_cuts_the_white_margins_and_keeps_every_black_pixel()
    {
        string bmp = BitonalBmp(200, 150, 10, 10, 50, 60, 51, 60, 52, 60);
        try
        {
            using (MainForm form = OpenForm(bmp))
            {
                Click(form, "autoCropToolStripMenuItem_Click");
                ImGearRasterPage page = form.igPageDestination;
                Assert.InRange(page.DIB.Width, 43, 60);
                Assert.InRange(page.DIB.Height, 51, 70);
                int black = 0;
                for (int y = 0; y < page.DIB.Height; y++)
                    for (int x = 0; x < page.DIB.Width; x++)
                        if (IsBlack(page, x, y))
                            black++;
                Assert.Equal(4, black);
            }
        }
        finally
        {
            File.Delete(bmp);
        }
    }

    [DisplayFact]
    public void Grayscale_then_Brightness_dialog_lifts_black_to_the_chosen_level()
    {
        string bmp = BitonalBmp(16, 16, 3, 3);
        try
        {
            using (MainForm form = OpenForm(bmp))
            {
                Click(form, "grayscaleToolStripMenuItem1_Click");
                Assert.Equal(8, form.igPageDestination.DIB.BitDepth);
                using (Brightness dialog = new Brightness(form))
                {
                    ((System.Windows.Forms.NumericUpDown)typeof(Brightness).GetField("brightness", BindingFlags.Instance | BindingFlags.NonPublic)
                        .GetValue(dialog)).Value = 50;
                    Click(dialog, "buttonOK_Click");
                }
                Assert.Equal(50, form.igPageDestination.DIB.GetPixelCopy(3, 3)[0]);
                Assert.Equal(255, form.igPageDestination.DIB.GetPixelCopy(4, 3)[0]);
            }
        }
        finally
        {
            File.Delete(bmp);
        }
    }

    [DisplayFact]
    public void BorderRemoval_dialog_OK_whitens_a_dark_left_edge_and_keeps_the_page_content()
    {
        // a black band 6 pixels wide down the left edge, a 3 x 3 mark in the middle
        System.Collections.Generic.List<int> black = new System.Collections.Generic.List<int>();
        for (int y = 0; y < 240; y++)
            for (int x = 0; x < 6; x++)
                black.AddRange(new[] { x, y });
        for (int y = 119; y < 122; y++)
            for (int x = 149; x < 152; x++)
                black.AddRange(new[] { x, y });
        // the dialog's default reach is 100 pixels from each edge: the mark lies beyond it
        string bmp = BitonalBmp(300, 240, black.ToArray());
        try
        {
            using (MainForm form = OpenForm(bmp))
            using (BorderRemoval dialog = new BorderRemoval(form))
            {
                Click(dialog, "buttonOK_Click");
                ImGearRasterPage page = form.igPageDestination;
                Assert.False(IsBlack(page, 0, 120) || IsBlack(page, 3, 10) || IsBlack(page, 5, 230));
                Assert.True(IsBlack(page, 150, 120));
            }
        }
        finally
        {
            File.Delete(bmp);
        }
    }

    // A region chosen on the source is placed on the turned or flipped working copy through the orientation the
    // rotate and flip handlers record: the mapped point must be where the handler moved the pixel.
    [DisplayTheory]
    [InlineData("horizontalToolStripMenuItem_Click")]
    [InlineData("verticalToolStripMenuItem_Click")]
    [InlineData("leftToolStripMenuItem_Click")]
    [InlineData("rightToolStripMenuItem_Click")]
    public void Source_points_map_onto_the_turned_or_flipped_working_copy(string handler)
    {
        string bmp = BitonalBmp(40, 20, 30, 5);
        try
        {
            using (MainForm form = OpenForm(bmp))
            {
                Click(form, handler);
                ImGearPoint[] mapped = (ImGearPoint[])Call(form, "GetImageCoordinatesOrientedAsDestination",
                    new[] { new ImGearPoint(30, 5) }, 40, 20);
                ImGearRasterPage page = form.igPageDestination;
                int foundX = -1, foundY = -1;
                for (int y = 0; y < page.DIB.Height; y++)
                    for (int x = 0; x < page.DIB.Width; x++)
                        if (IsBlack(page, x, y))
                        {
                            foundX = x;
                            foundY = y;
                        }
                // the mapping counts in pixel edges (width - x), the pixel's index is one less on a mirrored axis
                Assert.InRange(mapped[0].X - foundX, 0, 1);
                Assert.InRange(mapped[0].Y - foundY, 0, 1);
            }
        }
        finally
        {
            File.Delete(bmp);
        }
    }

    [DisplayFact]
    public void BlackAndWhite_and_the_OCR_set_threshold_reduction_give_one_bit_pages()
    {
        // 046 asks for RGB with a zero depth, 050's set threshold for grey 1 bit: both get the reducer's 1-bit page
        string bmp = GreyBmp(16, 8, (x, y) => x * 16);
        try
        {
            using (MainForm form = OpenForm(bmp))
            {
                Click(form, "blackAndWhiteToolStripMenuItem_Click");
                Assert.Equal(1, form.igPageDestination.DIB.BitDepth);
            }
        }
        finally
        {
            File.Delete(bmp);
        }
        string resources = Path.Combine(Path.GetTempPath(), "ocr-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(resources);
        try
        {
            using (ImageGear.OCR.ImGearOCR engine = ImageGear.OCR.ImGearOCR.Create(resources))
            using (ImageGear.OCR.ImGearOCRPage page = engine.ImportPage(new ImGearRasterPage(16, 8, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new[] { 8, 8, 8 }, true)))
            {
                page.Image.ReduceToBitonal(ImageGear.OCR.ImGearOCRReductionMode.SET, 0, 128);
                Assert.Equal(1, page.Image.BitsPerPixel);
            }
        }
        finally
        {
            Directory.Delete(resources, true);
        }
    }

    [DisplayFact]
    public void BlackAndWhite_dithers_a_grey_ramp_into_mixed_black_and_white()
    {
        // grey rises by 4 a column: the mid-grey columns get both black and white, black stays black, white white
        string bmp = GreyBmp(64, 16, (x, y) => x * 4 + 3);
        try
        {
            using (MainForm form = OpenForm(bmp))
            {
                Click(form, "blackAndWhiteToolStripMenuItem_Click");
                ImGearRasterPage page = form.igPageDestination;
                for (int x = 24; x < 40; x++)
                {
                    int black = 0;
                    for (int y = 0; y < 16; y++)
                        if (IsBlack(page, x, y))
                            black++;
                    Assert.InRange(black, 1, 15);
                }
                Assert.True(IsBlack(page, 0, 5) && !IsBlack(page, 63, 5));
            }
        }
        finally
        {
            File.Delete(bmp);
        }
    }

    [DisplayFact]
    public void AutoCrop_leaves_a_page_with_no_ink_whole()
    {
        string bmp = BitonalBmp(240, 160);
        try
        {
            using (MainForm form = OpenForm(bmp))
            {
                Click(form, "autoCropToolStripMenuItem_Click");
                Assert.Equal(240, form.igPageDestination.DIB.Width);
                Assert.Equal(160, form.igPageDestination.DIB.Height);
            }
        }
        finally
        {
            File.Delete(bmp);
        }
    }

    private static void AddControls(Control parent, System.Collections.Generic.List<Control> all)
    {
        foreach (Control child in parent.Controls)
        {
            all.Add(child);
            AddControls(child, all);
        }
    }

    // File > Save As with the save dialog answered: the type chosen in its list (1 is All Files), the name typed, Save;
    // a message box after it is closed; the status line's text is returned
    private static string SaveAs(MainForm form, string path, int filterIndex)
    {
        using (Timer timer = new Timer { Interval = 200 })
        {
            timer.Tick += delegate
            {
                foreach (Form dialog in Application.OpenForms)
                {
                    if (dialog == form || !dialog.Visible || !dialog.Modal)
                        continue;
                    System.Collections.Generic.List<Control> all = new System.Collections.Generic.List<Control>();
                    AddControls(dialog, all);
                    ComboBox name = (ComboBox)all.Find(c => c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown);
                    ComboBox type = (ComboBox)all.Find(c => c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDownList);
                    Button save = (Button)all.Find(c => c is Button && c.Text.Contains("Save"));
                    if (name != null && type != null && save != null)
                    {
                        type.SelectedIndex = filterIndex - 1;
                        name.Text = path;
                        save.PerformClick();
                    }
                    else
                        dialog.Close();
                    return;
                }
            };
            timer.Start();
            Click(form, "saveAsToolStripMenuItem_Click");
        }
        return ((ToolStripStatusLabel)typeof(MainForm).GetField("toolStripStatusLabel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).Text;
    }

    [DisplayFact]
    public void SaveAs_writes_the_file_type_chosen_in_the_dialog()
    {
        string folder = Path.Combine(Path.GetTempPath(), "cleanup-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        string bmp = BitonalBmp(20, 10, 3, 3);
        try
        {
            using (MainForm form = OpenForm(bmp))
            {
                // the form's filter list is made of the core's hidden filter strings, which Mono's dialog refuses: the
                // test gives the dialog six plain entries in their place (All Files, TIFF, JPEG, BMP, PNG, GIF)
                typeof(MainForm).GetField("fileOpenDialogInitialDirectory", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, folder);
                typeof(MainForm).GetField("filters", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form,
                    new System.Text.StringBuilder("1|*|2|*|3|*|4|*|5|*|6|*"));
                Assert.StartsWith("File converted", SaveAs(form, Path.Combine(folder, "saved.one"), 4));
                Assert.StartsWith("File converted", SaveAs(form, Path.Combine(folder, "saved.two"), 3));
                byte[] bmpFile = File.ReadAllBytes(Path.Combine(folder, "saved.one"));
                byte[] jpegFile = File.ReadAllBytes(Path.Combine(folder, "saved.two"));
                Assert.Equal(new byte[] { (byte)'B', (byte)'M' }, new[] { bmpFile[0], bmpFile[1] });
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { jpegFile[0], jpegFile[1] });
            }
        }
        finally
        {
            File.Delete(bmp);
            Directory.Delete(folder, true);
        }
    }
}

/// <summary>A theory that needs an X display, skipped without one (as DisplayFact).</summary>
public sealed class DisplayTheoryAttribute : TheoryAttribute
{
    public DisplayTheoryAttribute()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            Skip = "needs an X display (run under xvfb-run)";
    }
}
