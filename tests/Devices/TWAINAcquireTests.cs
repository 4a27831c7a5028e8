using System;
using ImageGear.Core;
using ImageGear.TWAIN;
using Xunit;

namespace Tests.Devices;

/// <summary>057's ImGearTWAIN driven as 021's main form and options dialog drive it, against the TWAIN stand-in.</summary>
public class TWAINAcquireTests
{
    [Fact]
    public void AcquireToDoc_TakesTheFeederPagesWithAndWithoutTheScannerUI()
    {
        using (ImGearTWAIN twain = new ImGearTWAIN())
        {
            // MainForm's constructor, openTWAINDataSourceManager and openTWAINDataSource
            twain.WindowHandle = IntPtr.Zero;
            twain.UseUI = true;
            twain.DataSourceManagerVersion = ImGearTWAIN.DSMVersion.DSM_2_0;
            twain.OpenSourceManager();
            Assert.Equal(2, twain.DriverVersionMajor);
            twain.OpenSource(string.Empty);
            Assert.True(twain.DataSourceOpen);

            // GUIOptions.scanButton_Click: the pixel type and resolution taken from the source's lists
            object gray;
            using (ImGearCapEnumeration types = (ImGearCapEnumeration)twain.GetCapability(ImGearCapabilities.ICAP_PIXELTYPE, ImGearMessages.GET))
                gray = types[0];
            foreach (var (id, value) in new[] { (ImGearCapabilities.ICAP_PIXELTYPE, gray), (ImGearCapabilities.ICAP_XRESOLUTION, (object)75.0), (ImGearCapabilities.ICAP_YRESOLUTION, (object)75.0) })
            {
                using (ImGearCapOneValue cap = new ImGearCapOneValue(id))
                {
                    cap.Value = value;
                    twain.SetCapability(cap);
                }
            }

            // ScanWithoutGUI, then withScannerGUIToolStripMenuItem_Click
            foreach (bool useUI in new[] { false, true })
            {
                twain.UseUI = useUI;
                using (ImGearDocument document = twain.AcquireToDoc(-1))
                {
                    Assert.Equal(2, document.Pages.Count);
                    foreach (ImGearPage page in document.Pages)
                    {
                        // 3 x 4 inches at 75 dpi, one 8-bit grey channel
                        Assert.Equal(225, page.DIB.Width);
                        Assert.Equal(300, page.DIB.Height);
                        Assert.Equal(8, page.DIB.BitDepth);
                        Assert.Equal(75, page.DIB.ImageResolution.XNumerator);
                    }
                }
            }
            twain.CloseSource();
        }
    }

    [Fact]
    public void OpenSource_OfAMissingSourceReportsTheTwainFailure()
    {
        using (ImGearTWAIN twain = new ImGearTWAIN())
        {
            twain.DataSourceManagerVersion = ImGearTWAIN.DSMVersion.DSM_2_0;
            twain.OpenSourceManager();
            ImGearException e = Assert.Throws<ImGearException>(() => twain.OpenSource("no such scanner"));
            Assert.Equal("TWAIN_FAILURE", e.ErrorCode.ToString());
        }
    }

    // a source's own (custom) values of a capability start at 0x8000, past Int16
    [Fact]
    public void OneValue_KeepsASourcesCustomPixelType()
    {
        using (ImGearCapOneValue cap = new ImGearCapOneValue(ImGearCapabilities.ICAP_PIXELTYPE))
        {
            cap.Value = 0x8000;
            Assert.Equal((object)0x8000L, cap.Value);
        }
    }
}
