using System.Drawing;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Processing;
using ImageGear.Windows.Forms;
using ImageGear.Windows.Forms.Thumbnails;
using Xunit;

namespace Tests.WinForms;

public class ThumbnailTests
{
    static ThumbnailTests()
    {
        ImGearCommonFormats.Initialize();
    }

    [Fact]
    public void ThumbnailOfTheSecondPageOfAMultiPageFile()
    {
        // what a thumbnail item does for one page of a file: load it, draw it into the item's size
        using (MemoryStream gif = new MemoryStream(WinFormsSamples.MultiPageGif(0, 1)))
        {
            Assert.Equal(2, ImGearFileFormats.GetPageCount(gif, ImGearFormats.UNKNOWN));
            gif.Position = 0;
            ImGearPage page = ImGearFileFormats.LoadPageFromStream(gif, 1);
            using (Bitmap thumbnail = IGThumbnail.Create(page, 40, 20, Color.Gray, 96, 96))
            {
                Assert.Equal(new Size(40, 20), thumbnail.Size);
                Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), thumbnail.GetPixel(20, 10).ToArgb());
                Assert.Equal(96, (int)System.Math.Round(thumbnail.HorizontalResolution));
            }
        }
    }

    [DisplayFact]
    public void ThumbnailControlShowsEveryPageOfAMultiPageFile()
    {
        string path = WinFormsSamples.TempFile(".gif", WinFormsSamples.MultiPageGif(0, 1));
        try
        {
            using (ImGearThumbnailCtl thumbnails = new ImGearThumbnailCtl())
            {
                thumbnails.AllPages = true;
                thumbnails.FileAppend(new ImGearLoadingSelection(new ImGearLocalFile(path), ImGearFormats.UNKNOWN));
                Assert.Equal(2, thumbnails.Count);
                ImGearThumbnailItem second = thumbnails.Item(1);
                Assert.Equal(1, second.PageNumber);
                Assert.EndsWith(", page 1", second.Title);
                Bitmap picture = (Bitmap)second.Thumbnail;
                Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), picture.GetPixel(picture.Width / 2, picture.Height / 2).ToArgb());
            }
        }
        finally
        {
            File.Delete(path);
        }
    }

    [DisplayFact]
    public void ThumbnailControlShowsOnlyTheFirstPageWithoutAllPages()
    {
        string path = WinFormsSamples.TempFile(".gif", WinFormsSamples.MultiPageGif(0, 1));
        try
        {
            using (ImGearThumbnailCtl thumbnails = new ImGearThumbnailCtl())
            {
                thumbnails.AllPages = false;
                thumbnails.FileAppend(new ImGearLoadingSelection(new ImGearLocalFile(path), ImGearFormats.UNKNOWN));
                Assert.Equal(1, thumbnails.Count);
                Assert.Equal(0, thumbnails.Item(0).PageNumber);
            }
        }
        finally
        {
            File.Delete(path);
        }
    }

    [DisplayFact]
    public void ThumbnailItemGivesThePageSizeInBytes()
    {
        string path = WinFormsSamples.TempFile(".gif", WinFormsSamples.MultiPageGif(0));
        try
        {
            using (ImGearThumbnailCtl thumbnails = new ImGearThumbnailCtl())
            {
                thumbnails.FileAppend(new ImGearLoadingSelection(new ImGearLocalFile(path), ImGearFormats.UNKNOWN));
                ImGearThumbnailItem item = thumbnails.Item(0);
                // a 4x2 page: bit depth times its 8 pixels, in bytes, not bits
                Assert.NotEqual(0, item.BitDepth);
                Assert.Equal((item.BitDepth * 8 + 7) / 8, item.ImageSize);
            }
        }
        finally
        {
            File.Delete(path);
        }
    }
}
