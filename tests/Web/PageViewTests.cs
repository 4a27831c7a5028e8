using System;
using System.IO;
using System.Net;
using System.Text;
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
        // without script: the page image from the service, with the encoded document id and page number
        Assert.Contains("<img src=\"" + site.BaseUrl + "?imgid=", page);
        Assert.Contains("/0&amp;fullformrequest=true", page);
        // with script: the client control is created against the service
        Assert.Contains("$create(ImageGear.Web.UI.PageView, {", page);
        Assert.Contains("\"imageHandlerUrl\":\"" + site.BaseUrl + "\"", page);
    }
}
