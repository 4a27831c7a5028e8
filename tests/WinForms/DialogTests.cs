using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Windows.Forms;
using Xunit;

namespace Tests.WinForms;

/// <summary>
/// The load-page dialog (ImGearWinForms.LoadPage: IGLoadPageBox, then IGPageLoader on the chosen file) and the
/// page-info dialog (ImGearWinForms.ShowPageInfo: IGPageInfoBox), the About box (ImGearWinForms.ShowAboutBox:
/// IGAboutBox). The dialogs are built, not shown.
/// </summary>
public class DialogTests
{
    static DialogTests()
    {
        ImGearCommonFormats.Initialize();
    }

    private static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

    [Fact]
    public void LoaderLoadsTheChosenPageOfALocalFile()
    {
        string path = WinFormsSamples.TempFile(".gif", WinFormsSamples.MultiPageGif(0, 1));
        try
        {
            // what LoadPage does after its dialog: a local file, the page number chosen, no options
            using (Stream stream = new ImGearLocalFile(path).OpenToRead())
            using (IGPageLoader loader = new IGPageLoader(stream, 1, null))
            {
                ImGearPage page = loader.Run(null);
                Assert.Equal(4, page.DIB.Width);
                ImGearPixel pixel = page.DIB.GetPixelCopy(0, 0);
                Assert.Equal(1, pixel[0]);
                Assert.Equal(255, page.DIB.Palette[1].Blue);
            }
        }
        finally
        {
            File.Delete(path);
        }
    }

    [DisplayFact]
    public void LoadPageDialogHandsOnThePageNumberAndNoOptions()
    {
        using (IGLoadPageBox dialog = new IGLoadPageBox())
        {
            Button okay = Find<Button>(dialog, "okay");
            Assert.False(okay.Enabled);
            Find<NumericUpDown>(dialog, "pageNumber").Text = "1";
            typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(okay, new object[] { System.EventArgs.Empty });
            Assert.Equal(1, dialog.PageNumber);
            Assert.Null(dialog.Options);
            Assert.IsType<ImGearLocalFile>(dialog.File);
        }
    }

    [DisplayFact]
    public void ConnectionDialogKeepsADirectDownloadOnOk()
    {
        ImGearRemoteFile file = new ImGearRemoteFile("http://localhost/page.tif") { UseImGearWebStream = false };
        using (IGConnectionBox dialog = new IGConnectionBox(file))
        {
            typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Find<Button>(dialog, "okay"), new object[] { System.EventArgs.Empty });
            Assert.False(file.UseImGearWebStream);
        }
    }

    [DisplayFact]
    public void PageInfoDialogShowsSizeColourResolutionAndAPreview()
    {
        ImGearRasterPage page = WinFormsSamples.RgbPage(400, 200, 255, 0, 0);
        page.DIB.ImageResolution = new ImGearResolution(300, 1, 300, 1, ImGearResolutionUnits.INCHES);
        using (IGPageInfoBox dialog = new IGPageInfoBox(page))
        {
            Assert.Equal("400", Find<Control>(dialog, "imageWidth").Text);
            Assert.Equal("200", Find<Control>(dialog, "imageHeight").Text);
            Assert.Equal("24", Find<Control>(dialog, "imageBitDepth").Text);
            // the name of the colour space (RGB has several spellings in the core, any of them may show)
            Assert.Equal(ImGearColorSpaceIDs.RGB, System.Enum.Parse(typeof(ImGearColorSpaceIDs), Find<Control>(dialog, "imageColorSpace").Text));
            Assert.Equal("Dots Per Inch", Find<Control>(dialog, "resolutionUnits").Text);
            Assert.Equal("300.00", Find<Control>(dialog, "hResolution").Text);
            PictureBox preview = Find<PictureBox>(dialog, "previewBox");
            Assert.InRange(preview.Image.Width - 2 * preview.Image.Height, -2, 2);
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), ((Bitmap)preview.Image).GetPixel(preview.Image.Width / 2, preview.Image.Height / 2).ToArgb());
        }
    }

    [DisplayFact]
    public void AntiAliasingDialogKeepsTheViewsThreshold()
    {
        using (ImGearPageView view = new ImGearPageView())
        {
            view.Page = WinFormsSamples.RgbPage(40, 20, 255, 0, 0);
            view.Display.AntiAliasing.Threshold = 25;
            using (new AntiAliasingOptions(view))
                Assert.Equal(25, view.Display.AntiAliasing.Threshold);
        }
    }

    [DisplayFact]
    public void MetadataBoxUpdatesALeafWhoseTypeIsNotListed()
    {
        // the native type 5 is no list entry, so no type is selected
        ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Image, 1, "old", 5, false, "Note");
        ImGearMetadataHead head = new ImGearMetadataHead();
        head.Child = leaf;
        using (IGMetadataBox dialog = new IGMetadataBox(head))
        {
            Find<TextBox>(dialog, "valueData").Text = "new";
            typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Find<Button>(dialog, "update"), new object[] { System.EventArgs.Empty });
            Assert.Equal("new", leaf.Data);
            Assert.Equal(5, leaf.NativeType);
        }
    }

    // the metadata box's text for an unsigned rational leaf (e.g. a TIFF resolution) reads back as the rational it shows
    [Fact]
    public void MetadataTextOfAnUnsignedRationalBecomesARational()
    {
        object data = IGConverter.TextToData("72/1", ImGearNativeDataTypes.RATIONAL_UINT32);
        Assert.Equal("72/1", Assert.IsType<ImGearRationalInt>(data).ToString());
    }

    /// <summary>
    /// Built in an application domain of its own, as in a program's process: the box reads the Location of every
    /// loaded assembly, which a dynamic one (as other tests in this process make) refuses.
    /// </summary>
    [DisplayFact]
    public void AboutBoxShowsTheCoreAssemblysCopyright()
    {
        AppDomain domain = AppDomain.CreateDomain("AboutBox", null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            domain.DoCallBack(BuildAboutBox);
        }
        finally
        {
            AppDomain.Unload(domain);
        }
    }

    private static void BuildAboutBox()
    {
        using (IGAboutBox dialog = new IGAboutBox("sample"))
            Assert.Equal(typeof(ImGearVersion).Assembly.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright, Find<Control>(dialog, "copyrightInfo").Text);
    }
}
