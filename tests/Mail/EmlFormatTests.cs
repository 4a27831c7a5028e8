using System;
using System.IO;
using System.Linq;
using System.Text;
using C;
using ImageGear.Formats.Email;
using Xunit;

namespace Tests.Mail;

// The EML format (072) loads a message made here: its header fields and its attachment, which is then saved.
// The format is called directly: detection by signature compares against hidden strings, which answer tokens.
public class EmlFormatTests
{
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
}
