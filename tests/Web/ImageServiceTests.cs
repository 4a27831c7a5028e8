using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests.Web;

// The web service (034, ImGearService with 011's renderer) run as its README says: its site folder (034_ImageGear/site,
// whose bin the build fills) served by stubs/WebHost (xsp4's stand-in) on 127.0.0.1, on a port the test picks, from a
// copy of the site in a temporary folder with a small BMP in its image store.
public class ImageServiceHost : IDisposable
{
    public readonly string Site;
    public readonly string BaseUrl;
    public readonly string SiteUrl;
    private readonly Process process;

    public ImageServiceHost()
        : this("034_ImageGear")
    {
    }

    /// <summary>Serves the site folder of another part that hosts the service (PART/site).</summary>
    protected ImageServiceHost(string part)
    {
        string root = RepoRoot();
        Site = Path.Combine(Path.GetTempPath(), "imageservice-" + Guid.NewGuid());
        Copy(Path.Combine(root, part, "site"), Site);
        File.WriteAllBytes(Path.Combine(Site, "App_Data", "Images", "blue.bmp"), Bmp(40, 30));
        // junk.bmp is no image: the service answers its page image empty
        File.WriteAllText(Path.Combine(Site, "App_Data", "Images", "junk.bmp"), "no image\n");
        Prepare(Site);

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        SiteUrl = "http://127.0.0.1:" + port + "/";
        BaseUrl = SiteUrl + "ImageGearService.svc";

        string webHost = Path.Combine(root, "stubs", "WebHost", "bin", "Debug", "net48", "WebHost.exe");
        var start = new ProcessStartInfo("mono", "\"" + webHost + "\" . " + port)
        {
            WorkingDirectory = Site,
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        process = Process.Start(start);
        process.OutputDataReceived += (s, e) => { };
        process.ErrorDataReceived += (s, e) => { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();

        for (int i = 0; i < 120; i++)
        {
            try
            {
                if (Get("/Service", out _) == HttpStatusCode.OK)
                    return;
            }
            catch (WebException) { }
            Thread.Sleep(500);
        }
        throw new InvalidOperationException("the service did not answer on " + BaseUrl);
    }

    /// <summary>Adds to the site copy before it is served.</summary>
    protected virtual void Prepare(string site)
    {
    }

    public HttpStatusCode Get(string path, out byte[] body)
    {
        return Send("GET", path, null, null, out body);
    }

    public HttpStatusCode Send(string method, string path, string contentType, byte[] content, out byte[] body)
    {
        return SendTo(BaseUrl + path, method, contentType, content, out body);
    }

    public HttpStatusCode SendTo(string url, string method, string contentType, byte[] content, out byte[] body)
    {
        var request = (HttpWebRequest)WebRequest.Create(url);
        request.Method = method;
        request.Timeout = 120000;
        if (content != null)
        {
            request.ContentType = contentType;
            using (Stream s = request.GetRequestStream())
                s.Write(content, 0, content.Length);
        }
        HttpWebResponse response;
        try
        {
            response = (HttpWebResponse)request.GetResponse();
        }
        catch (WebException e) when (e.Response != null)
        {
            response = (HttpWebResponse)e.Response;
        }
        using (response)
        using (var buffer = new MemoryStream())
        {
            response.GetResponseStream().CopyTo(buffer);
            body = buffer.ToArray();
            return response.StatusCode;
        }
    }

    public static byte[] Bmp(int width, int height)
    {
        using (var bitmap = new Bitmap(width, height))
        using (var stream = new MemoryStream())
        {
            using (Graphics g = Graphics.FromImage(bitmap))
                g.Clear(Color.SteelBlue);
            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
            return stream.ToArray();
        }
    }

    private static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from))
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (string dir in Directory.GetDirectories(from))
            Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
    }

    private static string RepoRoot()
    {
        string dir = Path.GetDirectoryName(new Uri(typeof(ImageServiceHost).Assembly.CodeBase).LocalPath);
        while (!File.Exists(Path.Combine(dir, "GraphicsMedia.sln")))
            dir = Path.GetDirectoryName(dir);
        return dir;
    }

    public void Dispose()
    {
        try { process.Kill(); } catch (InvalidOperationException) { }
        process.WaitForExit(10000);
        process.Dispose();
        try { Directory.Delete(Site, true); } catch (IOException) { }
    }
}

public class ImageServiceTests : IClassFixture<ImageServiceHost>
{
    private readonly ImageServiceHost host;

    public ImageServiceTests(ImageServiceHost host)
    {
        this.host = host;
    }

    private static void Ok(HttpStatusCode status, byte[] body)
    {
        Assert.True(status == HttpStatusCode.OK, status + ": " + Text(body));
    }

    private static string Text(byte[] body)
    {
        return Encoding.UTF8.GetString(body);
    }

    [Fact]
    public void DocumentAttributesGiveThePageCount()
    {
        Ok(host.Get("/Document/blue.bmp/Attributes", out byte[] body), body);
        Assert.Contains("\"pageCount\":1", Text(body));
        Assert.Contains("\"formatId\":1,", Text(body));
    }

    [Fact]
    public void PageImageIsTheRenderedPage()
    {
        Ok(host.Get("/Document/blue.bmp/Page/0/Full/80", out byte[] body), body);
        using (var image = Image.FromStream(new MemoryStream(body)))
        {
            Assert.Equal(40, image.Width);
            Assert.Equal(30, image.Height);
        }
    }

    [Fact]
    public void ADocumentAnswersEveryRequestAtOnce()
    {
        string[] paths = { "/Page/0/Image/Full", "/Attributes", "/Page/0/Image/Thumbnail/20/15" };
        for (int i = 0; i < 21; i++)
        {
            var watch = Stopwatch.StartNew();
            Ok(host.Get("/Document/blue.bmp" + paths[i % 3], out byte[] body), body);
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(5), paths[i % 3] + ": " + watch.Elapsed);
        }
    }

    [Fact]
    public void HostGoesOnServingAfterAnEmptyPageImage()
    {
        Ok(host.Get("/Document/junk.bmp/Page/0/Full/80", out byte[] empty), empty);
        Assert.Empty(empty);

        Ok(host.Get("/Document/blue.bmp/Page/0/Full/80", out byte[] body), body);
        using (var image = Image.FromStream(new MemoryStream(body)))
            Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg.Guid, image.RawFormat.Guid);
    }

    [Fact]
    public void PageAttributesGiveThePageSize()
    {
        Ok(host.Get("/Document/blue.bmp/Page/0/Attributes", out byte[] body), body);
        Assert.Contains("<imageWidth>40</imageWidth>", Text(body));
        Assert.Contains("<imageHeight>30</imageHeight>", Text(body));
        Assert.Contains("<imageBitDepth>24</imageBitDepth>", Text(body));
        Assert.Contains("<pageCount>1</pageCount>", Text(body));
        Assert.Contains("<isRaster>true</isRaster>", Text(body));
    }

    [Fact]
    public void UploadStoresThePostedBytesAsADocument()
    {
        byte[] bmp = ImageServiceHost.Bmp(52, 36);
        Ok(host.Send("POST", "/Upload", "text/plain", Encoding.ASCII.GetBytes(Convert.ToBase64String(bmp)), out byte[] name), name);
        Assert.Equal(bmp, File.ReadAllBytes(Path.Combine(host.Site, "App_Data", "Images", Text(name))));

        Ok(host.Get("/Document/" + Text(name) + "/Attributes", out byte[] body), body);
        Assert.Contains("\"pageCount\":1", Text(body));
    }

    [Fact]
    public void ANewMarkupLayerIsListed()
    {
        string path = "/Document/not_set/MarkupLayers?docid=" + Uri.EscapeDataString("/MarkupFileProvider!blue.bmp");
        byte[] layer = Encoding.UTF8.GetBytes("{\"name\":\"layer1\",\"marks\":[]}");
        Ok(host.Send("POST", path, "application/json", layer, out byte[] created), created);
        string id = Text(created).Split(':')[1].TrimEnd('}').Trim('"');
        Assert.True(File.Exists(Path.Combine(host.Site, "App_Data", "Art", "blue.bmp!" + id + ".xml")), Text(created));

        Ok(host.Get(path, out byte[] list), list);
        Assert.Contains(id, Text(list));
    }

    // the document in the route, with no leading slash: its first character is kept
    [Fact]
    public void MarkupLayersOfADocumentInTheRouteAreListed()
    {
        Ok(host.Get("/Document/MarkupFileProvider!blue.bmp/MarkupLayers", out byte[] list), list);
        Assert.StartsWith("[", Text(list));
    }
}

// The service's annotation and SQL text helpers, called as its providers call them.
public class ImageServiceHelperTests
{
    // IDs unique but not rising through the list, as after a z-order change: the largest is 5.
    [Fact]
    public void LargestMarkIdIsFoundInAnyOrder()
    {
        var marks = new System.Collections.Generic.List<ImageGear.ART.XML.ImGearARTMarkObjectXML>
        {
            new ImageGear.ART.XML.ImGearARTMarkObjectXML { ID = 5 },
            new ImageGear.ART.XML.ImGearARTMarkObjectXML { ID = 2 },
        };
        Assert.Equal(5, A.EFE.M(marks));
    }

    // A new document grown to page 2 keeps pages 0 and 1, so the page saved stays the third.
    [Fact]
    public void ANewDocumentGrownToAPageHasEveryPageBeforeIt()
    {
        ImageGear.ART.XML.ImGearARTDocumentXML document = null;
        A.EFE.I(ref document, 2);
        Assert.Equal(3, document.ARTPage.Length);
        Assert.NotNull(document.ARTPage[0]);
        Assert.NotNull(document.ARTPage[1]);
    }

    // A polyline written to the XML model reads back as a polyline, with its points.
    [Fact]
    public void APolylineWrittenToXmlReadsBackAsAPolyline()
    {
        var mark = new ImageGear.Web.PolyLineMark { Points = new[] { new PointF(1, 2), new PointF(30, 40) }, Lc = "#FF0000" };
        var read = Assert.IsType<ImageGear.Web.PolyLineMark>(ImageGear.Web.AnnotationMark.SB(mark.MB()));
        Assert.Equal(mark.Points, read.Points);
    }

    // A SQL text rule whose replacement holds its term is applied once and ends.
    [Fact]
    public void ALiteralRuleWhoseReplacementHoldsItsTermEnds()
    {
        var rule = new ImageGear.Web.Services.Helpers.SearchReplace().Add("Images", "dbo.Images");
        var apply = System.Threading.Tasks.Task.Run(() => rule.Apply("SELECT Data FROM Images WHERE Id = @id"));
        Assert.True(apply.Wait(TimeSpan.FromSeconds(10)), "Apply did not end");
        Assert.Equal("SELECT Data FROM dbo.Images WHERE Id = @id", apply.Result);
    }
}
