using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PixTools.PixCore;
using PixTools.PixDoc;
using PixTools.PixScan;
using PixTools.PixSimpleScan;
using Xunit;

namespace Tests.Devices;

/// <summary>066's scan loops, driven against the scanner stand-in.</summary>
public class PixSimpleScanTests : IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "pixscan-" + Guid.NewGuid().ToString("N"));

    public PixSimpleScanTests() => Directory.CreateDirectory(folder);

    public void Dispose() => Directory.Delete(folder, true);

    private static int PageCount(string file)
    {
        using (Image image = Image.FromFile(file))
            return image.GetFrameCount(FrameDimension.Page);
    }

    [Fact]
    public void SimpleDocumentScanner_WritesFeederPagesToOneMultipageTiff()
    {
        var scanner = new ScanDriver(3);
        var docScanner = new SimpleDocumentScanner(scanner);
        docScanner.SavedParameters.FolderName = folder;
        var document = new PixDocument();

        docScanner.Scan(document);

        string file = Path.Combine(folder, "picture.tif");
        Assert.Equal(new[] { file }, Directory.GetFiles(folder));
        Assert.Equal(3, PageCount(file));
        Assert.Equal(3, document.Count);
        // the dial switched to Double after the first feeder page is set back at feeder-empty
        Assert.Equal(PixScanType.SingleSidedSimplex, (PixScanType)scanner.GetTag(TagId.FlipFlop).Value);
    }

    [Fact]
    public void SimpleScanner_RaisesPageEventsUntilFeederEmpty()
    {
        var scanner = new SimpleScanner(new ScanDriver(2));
        var pages = new List<PageSide>();
        var services = new List<ServiceEventType>();
        scanner.OnPage += (s, e) => pages.Add(e.Page);
        scanner.OnService += (s, e) => services.Add(e.Type);

        scanner.Scan();

        Assert.Equal(2, pages.Count);
        Assert.All(pages, p => Assert.Equal(SideSource.ADF, p.SideSource));
        Assert.Equal(ServiceEventType.FeederEmpty, Assert.Single(services));
    }

    [Fact]
    public void SimpleScanner_WithoutPageHandler_RefusesBeforeTakingPages()
    {
        var driver = new ScanDriver(2);
        var scanner = new SimpleScanner(driver);

        Assert.Throws<PixSSNoSubscribersException>(() => scanner.Scan());

        int pages = 0;
        scanner.OnPage += (s, e) => pages++;
        scanner.Scan();
        Assert.Equal(2, pages);
    }

    [Fact]
    public void Separator_GoesToServiceEventNotPageHandler_AndScanningGoesOn()
    {
        var scanner = new SimpleScanner(new ScanDriver(FeederSheet.Page, FeederSheet.Separator, FeederSheet.Page));
        int pages = 0;
        var services = new List<ServiceEventArgs>();
        scanner.OnPage += (s, e) => pages++;
        scanner.OnService += (s, e) => services.Add(e);

        scanner.Scan();

        Assert.Equal(2, pages);
        Assert.Equal(new[] { ServiceEventType.HWJobSeparator, ServiceEventType.FeederEmpty }, services.ConvertAll(e => e.Type).ToArray());
        Assert.Null(services[0].Exception);
    }

    [Fact]
    public void PaperJam_StopsByDefault_OrRetriesWhenServiceHandlerContinues()
    {
        var stopping = new SimpleScanner(new ScanDriver(FeederSheet.Page, FeederSheet.Jam, FeederSheet.Page));
        int pages = 0;
        var services = new List<ServiceEventArgs>();
        stopping.OnPage += (s, e) => pages++;
        stopping.OnService += (s, e) => services.Add(e);
        stopping.Scan();
        Assert.Equal(1, pages);
        Assert.IsType<PixPaperJamException>(Assert.Single(services).Exception);

        var retrying = new SimpleScanner(new ScanDriver(FeederSheet.Page, FeederSheet.Jam, FeederSheet.Page));
        pages = 0;
        retrying.OnPage += (s, e) => pages++;
        retrying.OnService += (s, e) => { if (e.Type == ServiceEventType.PaperJam) e.ScanControl = ScanFlowType.ContinueScan; };
        retrying.Scan();
        Assert.Equal(3, pages);
    }

    [Fact]
    public void PageHandlerStop_EndsLoopWithoutServiceEvent()
    {
        var scanner = new SimpleScanner(new ScanDriver(5));
        int pages = 0;
        var services = new List<ServiceEventType>();
        scanner.OnPage += (s, e) => { pages++; if (pages == 2) e.ScanControl = ScanFlowType.StopScan; };
        scanner.OnService += (s, e) => services.Add(e.Type);

        scanner.Scan();

        Assert.Equal(2, pages);
        Assert.Empty(services);
    }

    [Fact]
    public void Flatbed_StopsAfterEachPageUnlessServiceHandlerContinues()
    {
        var scanner = new SimpleScanner(new ScanDriver());
        int pages = 0;
        int feederEmpty = 0;
        scanner.OnPage += (s, e) => pages++;
        scanner.Scan();
        Assert.Equal(1, pages);

        scanner.OnService += (s, e) =>
        {
            Assert.Equal(ServiceEventType.FeederEmpty, e.Type);
            Assert.Null(e.Exception);
            Assert.Equal(ScanFlowType.StopScan, e.ScanControl);
            if (++feederEmpty < 3) e.ScanControl = ScanFlowType.ContinueScan;
        };
        scanner.Scan();
        Assert.Equal(4, pages);
        Assert.Equal(3, feederEmpty);
    }

    [Fact]
    public void MultipageWithSinglePageFileType_ThrowsBareInvalidParameterAndRestoresDial()
    {
        var scanner = new ScanDriver(2);
        var docScanner = new SimpleDocumentScanner(scanner);
        docScanner.SavedParameters.FolderName = folder;
        docScanner.SavedParameters.FileType = PixFileType.Bmp;
        var document = new PixDocument();

        var e = Assert.Throws<PixInvalidParameterException>(() => docScanner.Scan(document));

        Assert.Null(e.InnerException);
        Assert.Empty(Directory.GetFiles(folder));
        Assert.Equal(0, document.Count);
        Assert.Equal(PixScanType.SingleSidedSimplex, (PixScanType)scanner.GetTag(TagId.FlipFlop).Value);
    }

    [Fact]
    public void Multipage_LaterScansAppendToTheSameFile()
    {
        var docScanner = new SimpleDocumentScanner(new ScanDriver());
        docScanner.SavedParameters.FolderName = folder;

        docScanner.Scan(new PixDocument());
        docScanner.Scan(new PixDocument());

        Assert.Equal(2, PageCount(Assert.Single(Directory.GetFiles(folder))));
    }

    [Fact]
    public void SinglePageFiles_AreNumberedOnAcrossScans()
    {
        var docScanner = new SimpleDocumentScanner(new ScanDriver());
        docScanner.SavedParameters.FolderName = folder;
        docScanner.SavedParameters.Multipage = false;

        docScanner.Scan(new PixDocument());
        docScanner.Scan(new PixDocument());

        string[] files = Array.ConvertAll(Directory.GetFiles(folder), Path.GetFileName);
        Array.Sort(files);
        Assert.Equal(new[] { "picture0.tif", "picture1.tif" }, files);
    }

    [Fact]
    public void FileDriver_ReadsEveryPageThenUnreadableFileIsScanError()
    {
        string source = Path.Combine(folder, "in.tif");
        var writer = new SimpleDocumentScanner(new ScanDriver(2));
        writer.SavedParameters.FolderName = folder;
        writer.SavedParameters.FileNamePrefix = "in";
        writer.Scan(new PixDocument());

        var fromFile = new SimpleScanner(new ReadFileDriver(source));
        int pages = 0;
        var services = new List<ServiceEventArgs>();
        fromFile.OnPage += (s, e) => pages++;
        fromFile.OnService += (s, e) => services.Add(e);
        fromFile.Scan();
        Assert.Equal(2, pages);
        Assert.Equal(ServiceEventType.FeederEmpty, Assert.Single(services).Type);

        string broken = Path.Combine(folder, "broken.tif");
        File.WriteAllText(broken, "not an image");
        var fromBroken = new SimpleScanner(new ReadFileDriver(broken));
        services.Clear();
        fromBroken.OnPage += (s, e) => pages++;
        fromBroken.OnService += (s, e) => services.Add(e);
        fromBroken.Scan();
        ServiceEventArgs error = Assert.Single(services);
        Assert.Equal(ServiceEventType.ScanError, error.Type);
        Assert.IsType<PixException>(error.Exception);
        Assert.Equal(2, pages);
    }
}
