using System;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.DICOM;
using Xunit;

namespace Tests.Dicom;

// The DICOM jobs (008): the window/level and rescale model the viewer (013) uses, ImGearDICOMDisplaySettings.
// Loading and saving data sets: DicomFileTests.
public class DicomTests
{
    private static ImGearRasterPage Gray12Page()
    {
        ImGearRasterPage page = new ImGearRasterPage(4, 4, new ImGearColorSpace(ImGearColorSpaceIDs.Gy), new[] { 12 }, true);
        return page;
    }

    private static ImGearDICOMDisplaySettings CtWindow(int center, int width)
    {
        ImGearDICOMDisplaySettings settings = new ImGearDICOMDisplaySettings();
        settings.Modality = new ImGearModalityTransform();
        settings.Modality.Rescale = new ImGearLinearTransform(1, -1024);   // stored 1024 is 0 HU
        settings.VOI = new ImGearVOITransform();
        ImGearVOIWindow window = new ImGearVOIWindow();
        window.Center = center;
        window.Width = width;
        settings.VOI.Window = window;
        return settings;
    }

    // A CT window of 40/400 over a 12-bit page: HU below -160 are black, above 240 white, the center mid-grey.
    [Fact]
    public void WindowAndRescaleMapStoredValuesToTheDisplayRange()
    {
        ImGearRasterPage page = Gray12Page();
        ImGearDICOMDisplaySettings settings = CtWindow(40, 400);

        settings.UpdateDisplaySummaryLUT(page.DIB);
        ImGearLUT lut = settings.DisplaySummaryLUT;

        Assert.Equal(12, lut.InputDepth);
        int max = (1 << lut.OutputDepth) - 1;
        Assert.Equal(0, lut[0]);
        Assert.Equal(0, lut[1024 - 200]);                  // -200 HU, below the window
        Assert.Equal(max, lut[1024 + 300]);                // 300 HU, above the window
        Assert.Equal(max, lut[4095]);
        Assert.InRange(lut[1024 + 40], max / 2 - 2, max / 2 + 2);
        Assert.True(lut[1024 - 100] < lut[1024] && lut[1024] < lut[1024 + 100]);
    }

    // The display settings are written into a page's DICOM data set (as the save path does) and read back
    // from its metadata (as the viewer does on load): window, rescale and the inverted grey scale (MONOCHROME1).
    [Fact]
    public void DisplaySettingsTravelThroughTheDataSetTags()
    {
        ImGearDICOMDisplaySettings settings = CtWindow(-600, 1500);
        settings.Modality.Rescale = new ImGearLinearTransform(2, -1000);
        settings.Inverted = true;
        ImGearMetadataTree dataSet = new ImGearMetadataTree(ImGearMetadataFormats.DICOM, (int)ImGearDICOMTagsIDs.DataSet);

        settings.UpdateObjectsMetadataTreeFromThis(dataSet);

        ImGearMetadataTree root = new ImGearMetadataTree(ImGearMetadataFormats.DICOM, (int)ImGearDICOMTagsIDs.FORMAT);
        root.Children.Add(dataSet);
        ImGearMetadataHead head = new ImGearMetadataHead(ImGearMetadataFormats.DICOM);
        head.Child = root;
        ImGearDICOMDisplaySettings read = new ImGearDICOMDisplaySettings();
        read.UpdateFromMetadata(head);

        Assert.NotNull(read.VOI);
        Assert.Equal(-600, read.VOI.Window.Center);
        Assert.Equal(1500, read.VOI.Window.Width);
        Assert.Equal(2.0, read.Modality.Rescale.Slope);
        Assert.Equal(-1000.0, read.Modality.Rescale.Intercept);
        Assert.True(read.Inverted);
    }

    // Settings read again from a MONOCHROME2 data set (the viewer's Reset) show the image upright, also where they
    // were inverted before.
    [Fact]
    public void MonochromeTwoDataSetClearsAnEarlierInversion()
    {
        ImGearMetadataTree dataSet = new ImGearMetadataTree(ImGearMetadataFormats.DICOM, (int)ImGearDICOMTagsIDs.DataSet);
        CtWindow(40, 400).UpdateObjectsMetadataTreeFromThis(dataSet);
        ImGearMetadataTree root = new ImGearMetadataTree(ImGearMetadataFormats.DICOM, (int)ImGearDICOMTagsIDs.FORMAT);
        root.Children.Add(dataSet);
        ImGearMetadataHead head = new ImGearMetadataHead(ImGearMetadataFormats.DICOM);
        head.Child = root;
        ImGearDICOMDisplaySettings read = new ImGearDICOMDisplaySettings();
        read.Inverted = true;

        read.UpdateFromMetadata(head);

        Assert.False(read.Inverted);
    }
}
