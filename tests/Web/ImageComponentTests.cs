using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml.Serialization;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Web;
using Xunit;

namespace Tests.Web;

// 011's renderer (AccImageComponent.PerformTask), run the way the web service's pool runs it: a new component,
// licensed as the core answers, one request (ImageComponentData) at a time. The page text jobs (PageText,
// TextFieldPresentation.GetFileTextFieldPresentation) read PDFs only, which the PDF engine stand-in does not parse:
// no test.
public class ImageComponentTests : IDisposable
{
    // The renderer registers its formats in the process-wide filter list: it is put back after each test.
    private readonly List<IImGearFormat> filters = new List<IImGearFormat>();

    public ImageComponentTests()
    {
        foreach (IImGearFormat format in ImGearFileFormats.Filters)
            filters.Add(format);
    }

    public void Dispose()
    {
        while (ImGearFileFormats.Filters.Count > 0)
            ImGearFileFormats.Filters.RemoveAt(0);
        foreach (IImGearFormat format in filters)
            ImGearFileFormats.Filters.Add(format);
    }

    private static ImageComponentData Run(ImageAction action, Stream source, NameValueCollection options = null)
    {
        var component = new AccImageComponent();
        component.IsControlLicensed = ImGearLicense.IsLicensed();
        var request = new ImageComponentData
        {
            Action = action,
            PageIndex = 0,
            ImageQuality = 80,
            ImageSourceStream = source,
            ImageDestinationStream = new MemoryStream(),
            QueryOptions = options ?? new NameValueCollection(),
        };
        component.ImageDataRequest = request;
        int result = component.PerformTask();
        component.Shutdown(); // hands the PDF engine back for the thread
        Assert.Equal(0, result);
        return request;
    }

    private static MemoryStream Bmp(int width, int height)
    {
        var stream = new MemoryStream();
        using (var bitmap = new Bitmap(width, height))
        {
            using (Graphics g = Graphics.FromImage(bitmap))
                g.Clear(Color.SteelBlue);
            bitmap.Save(stream, ImageFormat.Bmp);
        }
        stream.Position = 0;
        return stream;
    }

    [Fact]
    public void FullRendersThePageImage()
    {
        ImageComponentData request = Run(ImageAction.Full, Bmp(40, 30));

        request.ImageDestinationStream.Position = 0;
        using (var image = Image.FromStream(request.ImageDestinationStream))
        {
            Assert.Equal(40, image.Width);
            Assert.Equal(30, image.Height);
        }
    }

    [Fact]
    public void QueryDocumentInformationAnswersFormatAndPageCount()
    {
        ImageComponentData request = Run(ImageAction.QueryDocumentInformation, Bmp(40, 30));

        request.ImageDestinationStream.Position = 0;
        var info = new IntermediateDocumentInformation(request.ImageDestinationStream);
        Assert.Equal(1, info.pageCount);
        Assert.Equal((int)ImGearFormats.BMP, info.formatId);
        Assert.True(info.isRaster);
    }

    [Fact]
    public void GetArtMarksOfAnImageWithoutMarksIsAnEmptyList()
    {
        ImageComponentData request = Run(ImageAction.GetArtMarks, Bmp(40, 30));

        request.ImageDestinationStream.Position = 0;
        var marks = (List<string>)new XmlSerializer(typeof(List<string>)).Deserialize(request.ImageDestinationStream);
        Assert.Empty(marks);
    }
}
