using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using ImageGear.Web.UI;
using Xunit;

namespace Tests.Web;

// The service's site with a page holding 032's PageView (the WebForms control, assembly ImageGear.Web, in the site's
// bin), served by WebHost like the service.
public sealed class PageViewSite : ImageServiceHost
{
    protected override void Prepare(string site)
    {
        string controls = new Uri(typeof(PageView).Assembly.CodeBase).LocalPath;
        File.Copy(controls, Path.Combine(site, "bin", Path.GetFileName(controls)), true);
        File.WriteAllText(Path.Combine(site, "Default.aspx"),
            "<%@ Page Language=\"C#\" %>\n" +
            "<%@ Register Assembly=\"ImageGear.Web\" Namespace=\"ImageGear.Web.UI\" TagPrefix=\"ig\" %>\n" +
            "<html><head runat=\"server\"><title>PageView</title></head><body>\n" +
            "<form id=\"form1\" runat=\"server\">\n" +
            "<asp:ScriptManager ID=\"scripts\" runat=\"server\" />\n" +
            "<ig:PageView ID=\"view\" runat=\"server\" DocumentIdentifier=\"blue.bmp\" Width=\"400px\" Height=\"300px\" />\n" +
            "</form></body></html>\n");
        // an ImGearThumbnailList bound page by page to one page of blue.bmp
        File.WriteAllText(Path.Combine(site, "Thumbnails.aspx"),
            "<%@ Page Language=\"C#\" %>\n" +
            "<%@ Register Assembly=\"ImageGear.Web\" Namespace=\"ImageGear.Web.UI\" TagPrefix=\"ig\" %>\n" +
            "<script runat=\"server\">\n" +
            "protected void Page_Load(object sender, EventArgs e) {\n" +
            "  list.DataSource = new[] { new { Doc = \"blue.bmp\", Page = \"0\" } };\n" +
            "  list.DataBind();\n" +
            "}\n" +
            "</script>\n" +
            "<html><head runat=\"server\"><title>Thumbnails</title></head><body>\n" +
            "<form id=\"form1\" runat=\"server\">\n" +
            "<asp:ScriptManager ID=\"scripts\" runat=\"server\" />\n" +
            "<ig:ImGearThumbnailList ID=\"list\" runat=\"server\" DataBindingType=\"Page\" DocumentIdentifierField=\"Doc\" PageNumberField=\"Page\" />\n" +
            "</form></body></html>\n");
    }
}

public class PageViewTests : IClassFixture<PageViewSite>
{
    private readonly PageViewSite site;

    public PageViewTests(PageViewSite site)
    {
        this.site = site;
    }

    [Fact]
    public void PageWithAPageViewRendersItsMarkup()
    {
        HttpStatusCode status = site.SendTo(site.SiteUrl + "Default.aspx", "GET", null, null, out byte[] body);
        string page = Encoding.UTF8.GetString(body);
        Assert.True(status == HttpStatusCode.OK, status + ": " + page);

        Assert.Contains("<div id=\"view\" style=\"height:300px;width:400px;\">", page);
        // with script: the client control is created against the service
        Assert.Contains("$create(ImageGear.Web.UI.PageView, {", page);
        Assert.Contains("\"imageHandlerUrl\":\"" + site.BaseUrl + "\"", page);
    }

    // without script: the page image from the service
    [Fact]
    public void PageImageWithoutScriptIsServed()
    {
        HttpStatusCode status = site.SendTo(site.SiteUrl + "Default.aspx", "GET", null, null, out byte[] body);
        string page = Encoding.UTF8.GetString(body);
        Assert.True(status == HttpStatusCode.OK, status + ": " + page);
        Match img = Regex.Match(page, "<noscript>\\s*<img src=\"([^\"]+)\"");
        Assert.True(img.Success, page);

        status = site.SendTo(WebUtility.HtmlDecode(img.Groups[1].Value), "GET", null, null, out body);
        Assert.True(status == HttpStatusCode.OK, status + ": " + Encoding.UTF8.GetString(body));
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, body.Take(2));
        using (var image = Image.FromStream(new MemoryStream(body)))
            Assert.Equal(new Size(40, 30), image.Size);
    }

    // bound page by page: the list's script hands the client the page in one setDocuments([...]) call
    [Fact]
    public void ThumbnailListBoundByPageStartsItsDocuments()
    {
        HttpStatusCode status = site.SendTo(site.SiteUrl + "Thumbnails.aspx", "GET", null, null, out byte[] body);
        string page = Encoding.UTF8.GetString(body);
        Assert.True(status == HttpStatusCode.OK, status + ": " + page);

        Assert.Contains("documents : setDocuments([{documentIdentifier: 'blue.bmp'", page);
        Assert.Contains(", pageNumber: 0 ", page);
    }

    // the client's view rectangle in whole numbers, which the JSON reader gives as ints, and in decimals
    [Fact]
    public void PostedViewRectangleIsTakenInWholeAndDecimalNumbers()
    {
        var view = new PageView();
        typeof(PageView).GetMethod("LoadClientViewerState", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(view, new object[] { "{\"viewRectangle\":{\"x\":0,\"y\":10,\"width\":120.5,\"height\":80}}" });
        Assert.Equal(new RectangleF(0, 10, 120.5f, 80), view.ViewRectangle);
    }

    // the marks cannot be read (no data provider set up here): the state stays one object, the reason one JS string
    [Fact]
    public void ClientStateStaysOneObjectWhenTheMarksCannotBeRead()
    {
        var view = new PageView { DocumentIdentifier = "blue.bmp", ArtEnableMode = ArtEnableOption.ReadOnly };
        string state = (string)typeof(PageView).GetMethod("CreateClientStateMarkup", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(view, null);
        Assert.Matches(@"artContents: \(""([^""\\\r\n]|\\.)*"", ''\)}$", state);
    }
}
