using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.OCR.Forms;
using Tests.WinForms;
using Xunit;

namespace Tests.OCRPrograms;

// 017's documents list: each page added gets a 64 x 64 thumbnail made on a worker thread (the page fitted and
// centred) and handed to the list on the UI thread.
public class DocumentsListTests
{
    [DisplayFact]
    public void A_document_page_gets_a_fitted_and_centred_thumbnail()
    {
        using (Form form = new Form())
        using (ImGearDocumentsListControl list = new ImGearDocumentsListControl())
        {
            form.Controls.Add(list);
            form.Show();
            ImGearDocument document = new ImGearDocument();
            document.Pages.Add(WinFormsSamples.RgbPage(128, 64, 0, 0, 255));
            list.AddDocument("scan", document);

            ListView view = (ListView)typeof(ImGearDocumentsListControl)
                .GetField("listView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
            Stopwatch wait = Stopwatch.StartNew();
            while (view.Items[0].ImageIndex < 0 && wait.ElapsedMilliseconds < 20000)
                Application.DoEvents();

            Assert.Equal("Page #0 of scan", view.Items[0].Text);
            Assert.Equal(0, view.Items[0].ImageIndex);
            using (Bitmap large = (Bitmap)view.LargeImageList.Images[0])
            {
                // 128 x 64 fits as 64 x 32, rows 16 to 47, across the whole width; above and below is padding
                int blue = Color.FromArgb(0, 0, 255).ToArgb();
                Assert.Equal(blue, large.GetPixel(32, 32).ToArgb());
                Assert.Equal(blue, large.GetPixel(1, 20).ToArgb());
                Assert.NotEqual(blue, large.GetPixel(32, 4).ToArgb());
                Assert.NotEqual(blue, large.GetPixel(32, 59).ToArgb());
            }
        }
    }

    [DisplayFact]
    public void A_thumbnail_made_after_the_list_is_closed_is_dropped()
    {
        Form form = new Form();
        ImGearDocumentsListControl list = new ImGearDocumentsListControl();
        form.Controls.Add(list);
        form.Show();
        ListView view = (ListView)typeof(ImGearDocumentsListControl)
            .GetField("listView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
        ListViewItem item = view.Items.Add("Page #0 of scan");
        item.Tag = WinFormsSamples.RgbPage(128, 64, 0, 0, 255);
        form.Close();
        form.Dispose();

        // the worker AddPage starts for the page, finishing once its list is gone: an exception here would end the
        // program, the worker's thread catching nothing
        typeof(ImGearDocumentsListControl).GetMethod("ThreadMethod", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(list, new object[] { item });
    }
}
