using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Accessors;
using C;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.Email;
using Xunit;

namespace Tests.Mail;

// The EML format (072) loads a message made here: its header fields and its attachment, which is then saved.
// The format is called directly: detection by signature compares against hidden strings, which answer tokens.
// Registered in the core's format list, it is found there by its format id.
public class EmlFormatTests
{
    static EmlFormatTests()
    {
        ImGearCommonFormats.Initialize();
    }

    private const string Eml =
        "From: Ann Sender <ann@example.com>\r\n" +
        "To: Bob <bob@example.com>, carl@example.com\r\n" +
        "Cc: dora@example.com\r\n" +
        "Subject: Quarterly figures\r\n" +
        "Date: Mon, 07 Dec 2026 10:00:00 +0000\r\n" +
        "MIME-Version: 1.0\r\n" +
        "Content-Type: multipart/mixed; boundary=\"XYZ\"\r\n" +
        "\r\n" +
        "--XYZ\r\n" +
        "Content-Type: text/plain; charset=us-ascii\r\n" +
        "\r\n" +
        "See the attached figures.\r\n" +
        "--XYZ\r\n" +
        "Content-Type: text/plain; name=\"figures.txt\"\r\n" +
        "Content-Disposition: attachment; filename=\"figures.txt\"\r\n" +
        "Content-Transfer-Encoding: base64\r\n" +
        "\r\n" +
        "cTE9MTAKcTI9MjAK\r\n" +
        "--XYZ--\r\n";

    [Fact]
    public void LoadEml_ReadsHeadersAndAttachment_AndSavesIt()
    {
        var format = (ImGearFormatBase)ImGearEmail.CreateEMLFormat();
        using var stream = new MemoryStream(Encoding.ASCII.GetBytes(Eml));

        var document = (ImGearEmailDocument)format.LoadDocument(new ImGearInputSource(stream), 0, -1, null, null);

        Assert.Equal("ann@example.com", document.Sender.Address);
        Assert.Equal("Ann Sender", document.Sender.DisplayName);
        Assert.Equal(new[] { "bob@example.com", "carl@example.com" }, document.RecipientsTo.Select(a => a.Address));
        Assert.Equal("dora@example.com", Assert.Single(document.RecipientsCc).Address);
        Assert.Equal("Quarterly figures", document.Subject);
        Assert.Equal(new DateTime(2026, 12, 7, 10, 0, 0), document.SentOn);
        Assert.IsType<ImageGear.Core.ImGearVectorPage>(Assert.Single(document.Pages), exactMatch: false);
        var attachment = Assert.Single(document.Attachments);
        Assert.Equal("figures.txt", attachment.FileName);
        Assert.Equal("q1=10\nq2=20\n", Encoding.ASCII.GetString(attachment.Data));

        var folder = Path.Combine(Path.GetTempPath(), "eml-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try
        {
            document.SaveAllAttachments(folder);
            Assert.Equal("q1=10\nq2=20\n", File.ReadAllText(Path.Combine(folder, "figures.txt")));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void EmlRegistered_BmpStillLoads_AndTheMessageLoadsThroughTheFormatList()
    {
        ImGearFileFormats.Filters.Insert(0, ImGearEmail.CreateEMLFormat());
        try
        {
            using (var bmp = new MemoryStream())
            {
                using (var bitmap = new Bitmap(16, 8))
                    bitmap.Save(bmp, System.Drawing.Imaging.ImageFormat.Bmp);
                bmp.Position = 0;
                Assert.Equal(ImGearFormats.BMP, ImGearFileFormats.Detect(bmp).FormatId);
                bmp.Position = 0;
                Assert.Equal(16, ((ImGearRasterPage)ImGearFileFormats.LoadPage(bmp, 0)).DIB.Width);
            }
            using (var stream = new MemoryStream(Encoding.ASCII.GetBytes(Eml)))
            {
                // what ImGearFileFormats.LoadDocument hands a detected stream to: the list's handler
                var handler = (IFormatHandler)ImGearFileFormats.Filters.Get(ImGearFormats.EML);
                var document = (ImGearEmailDocument)handler.LoadDocument(Palettes.BinaryStream.OpenStream(stream), 0, -1,
                    App.Core.PageMode.None, new App.Core.MetadataHeadHolder());
                Assert.Equal("ann@example.com", document.Sender.Address);
                Assert.Equal("Quarterly figures", document.Subject);
            }
        }
        finally
        {
            ImGearFileFormats.Filters.Remove(ImGearFormats.EML);
        }
    }
}
