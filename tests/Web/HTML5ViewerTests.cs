using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.Web;

// The HTML5 viewer site (025: MVC 3 with the image service in the same application) run as its README says: its site
// folder (025_HTML5Viewer/site, whose bin the build fills) served by stubs/WebHost on 127.0.0.1, on a port the test
// picks, from a copy in a temporary folder with a small BMP in its image store.
public sealed class HTML5ViewerSite : ImageServiceHost
{
    public HTML5ViewerSite()
        : base("025_HTML5Viewer")
    {
    }

    /// <summary>Asks ViewingSession/Create for a session of a document and answers the controller's JSON.</summary>
    public HttpStatusCode CreateSession(string documentId, string markupId, out string json)
    {
        byte[] form = Encoding.ASCII.GetBytes("DocumentId=" + Uri.EscapeDataString(documentId) +
                                              "&MarkupId=" + Uri.EscapeDataString(markupId));
        HttpStatusCode status = SendTo(SiteUrl + "ViewingSession/Create", "POST", "application/x-www-form-urlencoded",
                                       form, out byte[] body);
        json = Encoding.UTF8.GetString(body);
        return status;
    }

    public string SessionId(string documentId)
    {
        HttpStatusCode status = CreateSession(documentId, "layer", out string json);
        Assert.True(status == HttpStatusCode.OK, status + ": " + json);
        return Regex.Match(json, "^\\{\"id\":\"([^\"]+)\"\\}$").Groups[1].Value;
    }
}

public class HTML5ViewerTests : IClassFixture<HTML5ViewerSite>
{
    private readonly HTML5ViewerSite site;

    public HTML5ViewerTests(HTML5ViewerSite site)
    {
        this.site = site;
    }

    [Fact]
    public void StartPageIsTheViewer()
    {
        HttpStatusCode status = site.SendTo(site.SiteUrl, "GET", null, null, out byte[] body);
        string page = Encoding.UTF8.GetString(body);
        Assert.True(status == HttpStatusCode.OK, status + ": " + page);

        Assert.Contains("<form id=\"session\" action=\"/ViewingSession/Create\" method=\"post\">", page);
        Assert.Contains("'/ImageGearService.svc/Document/'", page);
    }

    [Fact]
    public void CreateAnswersANewSessionId()
    {
        HttpStatusCode status = site.CreateSession("blue.bmp", "layer", out string json);
        Assert.True(status == HttpStatusCode.OK, status + ": " + json);

        Match id = Regex.Match(json, "^\\{\"id\":\"([^\"]+)\"\\}$");
        Assert.True(id.Success, json);
        Assert.True(Guid.TryParse(id.Groups[1].Value, out _), json);
        Assert.NotEqual(id.Groups[1].Value, site.SessionId("blue.bmp"));
    }

    [Fact]
    public void PageImageOfASessionIsItsDocumentsPage()
    {
        string id = site.SessionId("blue.bmp");

        HttpStatusCode status = site.Get("/Document/" + id + "/Page/0/Image/Full", out byte[] body);
        Assert.True(status == HttpStatusCode.OK, status + ": " + Encoding.UTF8.GetString(body));

        using (var image = new Bitmap(new MemoryStream(body)))
        {
            Assert.Equal(40, image.Width);
            Assert.Equal(30, image.Height);
            Color c = image.GetPixel(20, 15);
            Assert.InRange(c.B, c.R + 40, 255); // steel blue, through JPEG
        }
    }

    // site/PageView.aspx with script on: its state script hands $create an object literal alone, and the address the
    // client builds from that state's id answers the page. The client's steps (ImageGear-ps.js: decodeUrlToken, then
    // pageImageUrl with the descriptor's imageHandlerUrl) are mirrored here step for step.
    [Fact]
    public void PageViewPageWithScriptAsksForTheSessionsPage()
    {
        string session = site.SessionId("blue.bmp");
        HttpStatusCode status = site.SendTo(site.SiteUrl + "PageView.aspx?doc=" + session, "GET", null, null,
                                            out byte[] body);
        string page = Encoding.UTF8.GetString(body);
        Assert.True(status == HttpStatusCode.OK, status + ": " + page);
        string props = Regex.Match(page, "props = (.*?);\\s*\\$create\\(", RegexOptions.Singleline).Groups[1].Value;
        Match id = Regex.Match(props, "^\\{ id: '([\\w-]+)'(,\\w+: [\\w.]+)*\\}$");
        Assert.True(id.Success, props);

        string token = id.Groups[1].Value;
        string document = Encoding.Unicode.GetString(Convert.FromBase64String(token.Substring(0, token.Length - 1)
            .Replace('-', '+').Replace('_', '/') + new string('=', token[token.Length - 1] - '0')));
        string service = Regex.Match(page, "\"imageHandlerUrl\":\"([^\"]+)\"").Groups[1].Value;
        status = site.SendTo(service + "/Document/" + Uri.EscapeDataString(document) + "/Page/0/Image/Full", "GET", null,
                             null, out body);
        Assert.True(status == HttpStatusCode.OK, status + ": " + Encoding.UTF8.GetString(body));
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, body.Take(2));
    }

    [Fact]
    public void PageOfASessionNeverCreatedIsNotFound()
    {
        HttpStatusCode status = site.Get("/Document/" + Guid.NewGuid() + "/Page/0/Image/Full", out byte[] body);

        Assert.Equal(HttpStatusCode.NotFound, status);
    }
}
