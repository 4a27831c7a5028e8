using System;
using System.IO;
using System.Text;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.DICOM;
using Xunit;

namespace Tests.Dicom;

// The DICOM file jobs: DICOM data sets made here (no preamble, little endian) loaded through ImGearFileFormats with the
// DICOM filter registered; the codec reads each element by the type the DICOM data dictionary gives its tag.
public class DicomFileTests
{
    private static readonly IImGearFormat Dicom = ImGearDICOM.CreateDICOMFormat();

    static DicomFileTests()
    {
        ImGearFileFormats.Filters.Add(Dicom);
    }

    // A bare data set of an 8-bit MONOCHROME2 image, implicit or explicit VR little endian.
    private static byte[] DataSet(int columns, int rows, byte[] pixels, bool explicitVR)
    {
        return DataSet(columns, rows, 8, 8, pixels, explicitVR, null);
    }

    // A bare data set of a MONOCHROME2 image of the given bits allocated and stored, with a CT window and rescale
    // (center\width, intercept) when given.
    private static byte[] DataSet(int columns, int rows, int allocated, int stored, byte[] pixels, bool explicitVR, string[] window)
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter w = new BinaryWriter(stream);
        void Element(ushort group, ushort element, string vr, byte[] value)
        {
            w.Write(group);
            w.Write(element);
            if (explicitVR)
            {
                w.Write(Encoding.ASCII.GetBytes(vr));
                if (vr == "OB" || vr == "OW")
                {
                    w.Write((ushort)0);
                    w.Write(value.Length);
                }
                else
                    w.Write((ushort)value.Length);
            }
            else
                w.Write(value.Length);
            w.Write(value);
        }
        void US(ushort element, int value) => Element(0x0028, element, "US", BitConverter.GetBytes((ushort)value));
        Element(0x0008, 0x0060, "CS", Encoding.ASCII.GetBytes("OT"));
        US(0x0002, 1);
        Element(0x0028, 0x0004, "CS", Encoding.ASCII.GetBytes("MONOCHROME2 "));
        US(0x0010, rows);
        US(0x0011, columns);
        US(0x0100, allocated);
        US(0x0101, stored);
        US(0x0102, stored - 1);
        US(0x0103, 0);
        if (window != null)
        {
            Element(0x0028, 0x1050, "DS", Encoding.ASCII.GetBytes(window[0]));
            Element(0x0028, 0x1051, "DS", Encoding.ASCII.GetBytes(window[1]));
            Element(0x0028, 0x1052, "DS", Encoding.ASCII.GetBytes(window[2]));
            Element(0x0028, 0x1053, "DS", Encoding.ASCII.GetBytes("1 "));
        }
        Element(0x7FE0, 0x0010, allocated > 8 ? "OW" : "OB", pixels);
        return stream.ToArray();
    }

    private static byte[] Ramp(int columns, int rows)
    {
        byte[] pixels = new byte[columns * rows];
        for (int i = 0; i < pixels.Length; i++)
            pixels[i] = (byte)(i * 7);
        return pixels;
    }

    // Saves the page as a bare DICOM data set (the codec's sixth parameter, write the meta information header, off) and
    // loads it back.
    private static ImGearRasterPage SaveAndLoadDataSet(ImGearRasterPage page)
    {
        MemoryStream saved = new MemoryStream();
        Dicom.Parameters[5].Value = false;
        try
        {
            ImGearFileFormats.SavePage(page, saved, 0, ImGearSavingModes.OVERWRITE, (ImGearSavingFormats)ImGearFormats.DICOM);
        }
        finally
        {
            Dicom.Parameters[5].Value = true;
        }

        saved.Position = 0;
        return (ImGearRasterPage)ImGearFileFormats.LoadPage(saved, 0);
    }

    private static void AssertPixels(ImGearRasterPage page, int columns, int rows, byte[] pixels)
    {
        Assert.Equal(columns, page.DIB.Width);
        Assert.Equal(rows, page.DIB.Height);
        for (int y = 0; y < rows; y++)
            for (int x = 0; x < columns; x++)
                Assert.Equal(pixels[y * columns + x], page.DIB.GetPixelCopy(x, y)[0]);
    }

    [Fact]
    public void ImplicitVRDataSetLoadsWithItsPixels()
    {
        byte[] pixels = Ramp(16, 12);
        ImGearRasterPage page = (ImGearRasterPage)ImGearFileFormats.LoadPage(new MemoryStream(DataSet(16, 12, pixels, false)), 0);

        AssertPixels(page, 16, 12, pixels);
    }

    // A 12-bit CT image in 16-bit words loads as a 12-bit grey page, its window and rescale as the page's display
    // settings.
    [Fact]
    public void SixteenBitDataSetLoadsWithItsWindow()
    {
        byte[] pixels = new byte[16 * 12 * 2];
        for (int i = 0; i < 16 * 12; i++)
            BitConverter.GetBytes((ushort)(i * 21)).CopyTo(pixels, 2 * i);
        byte[] data = DataSet(16, 12, 16, 12, pixels, false, new[] { "40", "400 ", "-1024 " });

        ImGearRasterPage page = (ImGearRasterPage)ImGearFileFormats.LoadPage(new MemoryStream(data), 0);

        Assert.Equal(new[] { 12 }, page.DIB.ChannelDepths);
        Assert.Equal(5 * 21, page.DIB.GetPixelCopy(5, 0)[0]);
        Assert.Equal(191 * 21, page.DIB.GetPixelCopy(15, 11)[0]);
        ImGearDICOMDisplaySettings settings = (ImGearDICOMDisplaySettings)page.DICOMDisplaySettings;
        Assert.Equal(40, settings.VOI.Window.Center);
        Assert.Equal(400, settings.VOI.Window.Width);
        Assert.Equal(-1024.0, settings.Modality.Rescale.Intercept);
    }

    // Explicit VR is told from implicit by each element's VR matching the one the dictionary gives its tag.
    [Fact]
    public void ExplicitVRDataSetIsDetectedAndLoads()
    {
        byte[] pixels = Ramp(16, 12);
        ImGearRasterPage page = (ImGearRasterPage)ImGearFileFormats.LoadPage(new MemoryStream(DataSet(16, 12, pixels, true)), 0);

        AssertPixels(page, 16, 12, pixels);
    }

    // A single FD value (Exposure Time in ms) reads as the double it is, not rounded to a float.
    [Fact]
    public void SingleDoubleValueKeepsItsPrecision()
    {
        byte[] image = DataSet(16, 12, Ramp(16, 12), false);
        MemoryStream data = new MemoryStream();
        data.Write(image, 0, 10);                                   // (0008,0060) Modality OT
        BinaryWriter w = new BinaryWriter(data);
        w.Write((ushort)0x0018);
        w.Write((ushort)0x9328);
        w.Write(8);
        w.Write(0.1);
        data.Write(image, 10, image.Length - 10);

        ImGearRasterPage page = (ImGearRasterPage)ImGearFileFormats.LoadPage(new MemoryStream(data.ToArray()), 0);

        ImGearMetadataNodeList tags = ((ImGearMetadataTree)page.Metadata.Child).Children;
        Assert.Equal<object>(0.1, ((ImGearMetadataLeaf)tags.LookUp(new Enum[] { ImGearDICOMTagsIDs.DataSet, ImGearDICOMTagsIDs.ExposureTimeinms })).Data);
    }

    // An OF value (Point Coordinates Data) holds 4-byte floats: two of them read as those two floats, and the page saved
    // writes them as 4-byte floats again (bare data set, as in SavedPageLoadsBackWithItsTags), so they load back.
    [Fact]
    public void OtherFloatValuesReadAndSaveAsFourByteFloats()
    {
        byte[] image = DataSet(16, 12, Ramp(16, 12), false);
        int pixelData = image.Length - 8 - 16 * 12;
        MemoryStream data = new MemoryStream();
        data.Write(image, 0, pixelData);
        BinaryWriter w = new BinaryWriter(data);
        w.Write((ushort)0x0066);
        w.Write((ushort)0x0016);
        w.Write(8);
        w.Write(1.5f);
        w.Write(2.5f);
        data.Write(image, pixelData, image.Length - pixelData);
        Enum[] path = { ImGearDICOMTagsIDs.DataSet, ImGearDICOMTagsIDs.PointCoordinatesData };

        ImGearRasterPage page = (ImGearRasterPage)ImGearFileFormats.LoadPage(new MemoryStream(data.ToArray()), 0);
        Assert.Equal<object>(new[] { 1.5f, 2.5f }, ((ImGearMetadataLeaf)((ImGearMetadataTree)page.Metadata.Child).Children.LookUp(path)).Data);
        ImGearRasterPage back = SaveAndLoadDataSet(page);
        Assert.Equal<object>(new[] { 1.5f, 2.5f }, ((ImGearMetadataLeaf)((ImGearMetadataTree)back.Metadata.Child).Children.LookUp(path)).Data);
    }

    // A page saved as DICOM reads back with the image tags the writer puts in and its pixels, but for the
    // evaluation cross (run unlicensed, a saved page is the evaluation copy: crossed corner to corner in black).
    // Saved as a bare data set: the Part 10 file the default parameters write starts with the signature, a hidden
    // string the reader can't match (so it reads no Part 10 file); the codec's sixth parameter (write the meta
    // information header) is off.
    [Fact]
    public void SavedPageLoadsBackWithItsTags()
    {
        byte[] pixels = Ramp(16, 12);
        ImGearRasterPage page = (ImGearRasterPage)ImGearFileFormats.LoadPage(new MemoryStream(DataSet(16, 12, pixels, false)), 0);
        ImGearRasterPage back = SaveAndLoadDataSet(page);

        Assert.Equal(16, back.DIB.Width);
        Assert.Equal(12, back.DIB.Height);
        Assert.Equal(0, back.DIB.GetPixelCopy(15, 0)[0]);
        Assert.Equal(0, back.DIB.GetPixelCopy(0, 11)[0]);
        int kept = 0;
        for (int y = 0; y < 12; y++)
            for (int x = 0; x < 16; x++)
            {
                int value = back.DIB.GetPixelCopy(x, y)[0];
                if (value != 0)
                {
                    Assert.Equal(pixels[y * 16 + x], value);
                    kept++;
                }
            }
        Assert.True(kept > 150);
        ImGearMetadataNodeList tags = ((ImGearMetadataTree)back.Metadata.Child).Children;
        Assert.Equal((ushort)8, ((ImGearMetadataLeaf)tags.LookUp(new Enum[] { ImGearDICOMTagsIDs.DataSet, ImGearDICOMTagsIDs.BitsAllocated })).Data);
        Assert.Equal("OT", ((ImGearMetadataLeaf)tags.LookUp(new Enum[] { ImGearDICOMTagsIDs.DataSet, ImGearDICOMTagsIDs.Modality })).Data);
    }

    // The DICOM viewer's (013) Save, the way it calls it for a .dcm page: ImGearFormatDICOMUncompressed, page -1,
    // ImGearSaveFirst. Uncompressed is the implicit VR little endian transfer syntax: each element's tag is followed by
    // a 4-byte length, no VR letters, even for a page read in explicit VR; the file loads back. The meta information
    // header is off, as in SavedPageLoadsBackWithItsTags (the viewer's own Part 10 output can't be read back here).
    [Fact]
    public void ViewerSaveWritesImplicitVR()
    {
        byte[] pixels = Ramp(16, 12);
        ImGearRasterPage page = (ImGearRasterPage)ImGearFileFormats.LoadPage(new MemoryStream(DataSet(16, 12, pixels, true)), 0);
        MemoryStream saved = new MemoryStream();
        Dicom.Parameters[5].Value = false;
        try
        {
            ImGearFileFormats.SavePage(page, saved, -1, ImGearSavingModes.ImGearSaveFirst, ImGearSavingFormats.ImGearFormatDICOMUncompressed, new ImGearSaveOptions());
        }
        finally
        {
            Dicom.Parameters[5].Value = true;
        }

        byte[] data = saved.ToArray();
        Assert.Equal((ushort)0x0008, BitConverter.ToUInt16(data, 0));
        Assert.True(BitConverter.ToUInt32(data, 4) < 0x100, "a 4-byte length, not VR letters");
        ImGearRasterPage back = (ImGearRasterPage)ImGearFileFormats.LoadPage(new MemoryStream(data), 0);
        Assert.Equal(16, back.DIB.Width);
        Assert.Equal(12, back.DIB.Height);
    }

    // The DICOM writer puts the grey photometric flag on its grey rules (DicomCodec.GQ). A one-bit grey page has no
    // one-bit rule, so it is converted to 8 bits, and the writer's conversion still carries the flag, which the
    // default window of a converted grey page reads to keep the page's inverted grey scale.
    [Fact]
    public void ConvertedGreyPageKeepsThePhotometricFlag()
    {
        ImGearRasterPage page = new ImGearRasterPage(16, 12, new ImGearColorSpace(ImGearColorSpaceIDs.Gy), new[] { 1 }, true);
        App.Core.ConversionFlag flag = new App.Core.ConversionFlag();
        flag.Enabled = true;
        System.Collections.ArrayList rules = new System.Collections.ArrayList();
        rules.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.Gy, 8, 0, null, flag));

        using (App.Core.ConversionContext writer = App.Core.ConversionMatcher.PrepareSave(page, rules, new ImGearSaveOptions(), true))
        {
            Assert.False(writer.IsDisposed);   // converted, not passed through
            Assert.True(writer.Transparency.Enabled);
        }
    }
}
