using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using Xunit;

namespace Tests.Core;

public class FormatTests
{
    static FormatTests()
    {
        ImGearCommonFormats.Initialize();
    }

    private static ImGearRasterPage MakeRgbPage()
    {
        ImGearRasterPage page = new ImGearRasterPage(16, 8, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new[] { 8, 8, 8 }, true);
        for (int y = 0; y < 8; y++)
            for (int x = 0; x < 16; x++)
            {
                ImGearPixel p = new ImGearPixel(3, 8);
                p[0] = x * 15; p[1] = y * 30; p[2] = (x + y) * 10;
                page.DIB.UpdatePixelFrom(x, y, p);
            }
        return page;
    }

    private static byte[] MakeFile(ImageFormat format)
    {
        using (Bitmap bitmap = new Bitmap(16, 8, PixelFormat.Format24bppRgb))
        {
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 16; x++)
                    bitmap.SetPixel(x, y, Color.FromArgb(x * 15, y * 30, (x + y) * 10));
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, format);
                return stream.ToArray();
            }
        }
    }

    // TIFF and PNG files made here are not read: the TIFF reader parses the hidden default of its sub-directory
    // parameter as a number and the PNG reader names its chunks by hidden strings (see the report); BMP, JPEG
    // and GIF are.
    [Theory]
    [InlineData("bmp")]
    [InlineData("jpeg")]
    [InlineData("gif")]
    public void LoadsAPageFromAFileMadeBySystemDrawing(string kind)
    {
        ImageFormat format = kind == "bmp" ? ImageFormat.Bmp : kind == "jpeg" ? ImageFormat.Jpeg : ImageFormat.Gif;
        using (MemoryStream stream = new MemoryStream(MakeFile(format)))
        {
            ImGearRasterPage page = (ImGearRasterPage)ImGearFileFormats.LoadPage(stream, 0);
            Assert.Equal(16, page.DIB.Width);
            Assert.Equal(8, page.DIB.Height);
            if (kind == "bmp")
            {
                ImGearPixel p = page.DIB.GetPixelCopy(5, 3);
                Assert.Equal(new[] { 75, 90, 80 }, new[] { p[0], p[1], p[2] });
            }
        }
    }

    // Run unlicensed, a saved page is the evaluation copy: the page crossed corner to corner in black; the
    // rest of it loads back equal.
    [Fact]
    public void BmpSaveLoadsBackEqualButForTheEvaluationCross()
    {
        ImGearRasterPage page = MakeRgbPage();
        using (MemoryStream stream = new MemoryStream())
        {
            ImGearFileFormats.SavePage(page, stream, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.BMP_UNCOMP);
            stream.Position = 0;
            ImGearRasterPage back = (ImGearRasterPage)ImGearFileFormats.LoadPage(stream, 0);
            Assert.Equal(16, back.DIB.Width);
            Assert.Equal(8, back.DIB.Height);
            foreach (int[] corner in new[] { new[] { 0, 0 }, new[] { 15, 0 }, new[] { 0, 7 }, new[] { 15, 7 } })
            {
                ImGearPixel c = back.DIB.GetPixelCopy(corner[0], corner[1]);
                Assert.Equal(new[] { 0, 0, 0 }, new[] { c[0], c[1], c[2] });
            }
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 16; x++)
                {
                    ImGearPixel a = page.DIB.GetPixelCopy(x, y);
                    ImGearPixel b = back.DIB.GetPixelCopy(x, y);
                    bool cleared = b[0] == 0 && b[1] == 0 && b[2] == 0;
                    if (!cleared)
                        Assert.Equal(new[] { a[0], a[1], a[2] }, new[] { b[0], b[1], b[2] });
                }
            ImGearPixel inside = back.DIB.GetPixelCopy(5, 1);
            Assert.Equal(new[] { 75, 30, 60 }, new[] { inside[0], inside[1], inside[2] });
        }
    }

    // The BMP header version 0 is the 12-byte core header, whose palette entries are 3 bytes: the pixel-data
    // offset must count them so. Run unlicensed, the saved page carries the evaluation cross (index 0).
    [Fact]
    public void BmpWithTheCoreHeaderLoadsBackItsPalettedPixels()
    {
        ImGearRasterPage page = new ImGearRasterPage(16, 8, new ImGearColorSpace(ImGearColorSpaceIDs.I), new[] { 8 }, true);
        for (int y = 0; y < 8; y++)
            for (int x = 0; x < 16; x++)
            {
                ImGearPixel p = new ImGearPixel(1, 8);
                p[0] = 1 + x + 16 * y;
                page.DIB.UpdatePixelFrom(x, y, p);
            }
        ImGearControlParameter headerVersion = ImGearFileFormats.Filters.Get(ImGearFormats.BMP).Parameters[1];
        using (MemoryStream stream = new MemoryStream())
        {
            headerVersion.Value = 0;
            try
            {
                ImGearFileFormats.SavePage(page, stream, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.BMP_UNCOMP);
            }
            finally
            {
                headerVersion.Value = 1;
            }
            stream.Position = 0;
            ImGearRasterPage back = (ImGearRasterPage)ImGearFileFormats.LoadPage(stream, 0);
            Assert.Equal(16, back.DIB.Width);
            Assert.Equal(8, back.DIB.Height);
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 16; x++)
                {
                    int b = back.DIB.GetPixelCopy(x, y)[0];
                    if (b != 0)
                        Assert.Equal(1 + x + 16 * y, b);
                }
            Assert.Equal(1 + 5 + 16 * 1, back.DIB.GetPixelCopy(5, 1)[0]);
        }
    }

    [Fact]
    public void JpegSaveLoadsBackClose()
    {
        ImGearRasterPage page = MakeRgbPage();
        using (MemoryStream stream = new MemoryStream())
        {
            ImGearFileFormats.SavePage(page, stream, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.JPG);
            stream.Position = 0;
            ImGearRasterPage back = (ImGearRasterPage)ImGearFileFormats.LoadPage(stream, 0);
            Assert.Equal(16, back.DIB.Width);
            Assert.Equal(8, back.DIB.Height);
            ImGearPixel p = back.DIB.GetPixelCopy(8, 6);
            Assert.InRange(p[1], 180 - 40, 180 + 40);
        }
    }

    [Fact]
    public void DetectsTheFormatAndCountsPages()
    {
        using (MemoryStream bmp = new MemoryStream(MakeFile(ImageFormat.Bmp)))
            Assert.Equal(ImGearFormats.BMP, ImGearFileFormats.Detect(bmp).FormatId);
        using (MemoryStream jpeg = new MemoryStream(MakeFile(ImageFormat.Jpeg)))
            Assert.Equal(ImGearFormats.JPG, ImGearFileFormats.Detect(jpeg).FormatId);
        using (MemoryStream gif = new MemoryStream(MakeFile(ImageFormat.Gif)))
            Assert.Equal(1, ImGearFileFormats.GetPageCount(gif, ImGearFormats.UNKNOWN));
    }

    // Saving two pages as TIFF, whole or one appended to another, gives a file that counts two pages.
    [Fact]
    public void TiffOfTwoPagesCountsTwo()
    {
        ImGearDocument document = new ImGearDocument();
        document.Pages.Add(MakeRgbPage());
        document.Pages.Add(MakeRgbPage());
        using (MemoryStream whole = new MemoryStream())
        using (MemoryStream appended = new MemoryStream())
        {
            ImGearFileFormats.SaveDocument(document, whole, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.TIF_UNCOMPRESSED, null);
            ImGearFileFormats.SavePage(MakeRgbPage(), appended, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.TIF_UNCOMPRESSED);
            ImGearFileFormats.SavePage(MakeRgbPage(), appended, 1, ImGearSavingModes.APPEND, ImGearSavingFormats.TIF_UNCOMPRESSED);
            whole.Position = 0;
            Assert.Equal(2, ImGearFileFormats.GetPageCount(whole, ImGearFormats.TIF));
            appended.Position = 0;
            Assert.Equal(2, ImGearFileFormats.GetPageCount(appended, ImGearFormats.TIF));
        }
    }

    // The values of one tag of the first directory of a little-endian TIFF (SHORT or LONG).
    // The TIFF reader's one text parameter: the sub-IFD to read.
    private static ImGearControlParameter TiffSubIfdParameter()
    {
        ImGearControlParameter subIfd = null;
        foreach (ImGearControlParameter parameter in ImGearFileFormats.Filters.Get(ImGearFormats.TIF).Parameters)
            if (parameter.Value is string)
                subIfd = parameter;
        return subIfd;
    }

    private static int[] TiffTag(byte[] tiff, int tag)
    {
        int ifd = System.BitConverter.ToInt32(tiff, 4);
        int count = System.BitConverter.ToUInt16(tiff, ifd);
        for (int i = 0; i < count; i++)
        {
            int e = ifd + 2 + i * 12;
            if (System.BitConverter.ToUInt16(tiff, e) != tag)
                continue;
            int type = System.BitConverter.ToUInt16(tiff, e + 2), n = System.BitConverter.ToInt32(tiff, e + 4);
            int size = type == 3 ? 2 : 4;
            int at = n * size <= 4 ? e + 8 : System.BitConverter.ToInt32(tiff, e + 8);
            int[] values = new int[n];
            for (int k = 0; k < n; k++)
                values[k] = size == 2 ? System.BitConverter.ToUInt16(tiff, at + k * 2) : System.BitConverter.ToInt32(tiff, at + k * 4);
            return values;
        }
        return null;
    }

    // A deflate TIFF of several strips (a 32768-byte budget: 512 rows of this width) holds every row once, in
    // order: each strip starts with the row after the previous strip's last one. Rows differ in value (1 to 250)
    // and are never 0, the evaluation cross's value.
    [Fact]
    public void DeflateTiffStripsHoldConsecutiveRows()
    {
        const int width = 64, height = 1200;
        ImGearRasterPage page = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.Gy), new[] { 8 }, true);
        for (int y = 0; y < height; y++)
        {
            ImGearArrayRef raster = page.DIB.GetRaster(y);
            for (int x = 0; x < width; x++)
                ((byte[])raster.Content)[raster.Offset + x] = (byte)(y % 250 + 1);
        }
        byte[] tiff;
        // strips by byte budget (the strip mode a TIFF options dialog offers as FIXED_BUFFER), not one strip
        ImGearControlParameter stripMode = null;
        foreach (ImGearControlParameter parameter in ImGearFileFormats.Filters.Get(ImGearFormats.TIF).Parameters)
            if (parameter.Value is ImageGear.Formats.TIF.ImGearStripModes)
                stripMode = parameter;
        object mode = stripMode.Value;
        stripMode.Value = ImageGear.Formats.TIF.ImGearStripModes.FIXED_BUFFER;
        try
        {
            using (MemoryStream stream = new MemoryStream())
            {
                ImGearFileFormats.SavePage(page, stream, 0, ImGearSavingModes.OVERWRITE, (ImGearSavingFormats)((int)ImGearFormats.TIF | ((int)ImGearCompressions.DEFLATE << 16)));
                tiff = stream.ToArray();
            }
        }
        finally
        {
            stripMode.Value = mode;
        }
        int[] offsets = TiffTag(tiff, 273), counts = TiffTag(tiff, 279);
        Assert.Equal(3, offsets.Length);
        int row = 0;
        for (int strip = 0; strip < offsets.Length; strip++)
            using (MemoryStream deflated = new MemoryStream(tiff, offsets[strip] + 2, counts[strip] - 2))
            using (System.IO.Compression.DeflateStream inflate = new System.IO.Compression.DeflateStream(deflated, System.IO.Compression.CompressionMode.Decompress))
            {
                byte[] line = new byte[width];
                while (row < height && ReadFully(inflate, line))
                {
                    foreach (byte b in line)
                        if (b != 0)
                            Assert.Equal(row % 250 + 1, b);
                    row++;
                }
            }
        Assert.Equal(height, row);
    }

    // A deflate TIFF whose row is twice the inflater's 16384-byte output loads back whole: the row's second
    // half is the row's own. Values are never 0: only the evaluation cross's few pixels are. The
    // reader's one text parameter, the sub-IFD to read, is set empty (none), as its default is a hidden string.
    [Fact]
    public void DeflateTiffRowOfTwoInflaterOutputsLoadsBackWhole()
    {
        const int width = 32768, height = 2;
        ImGearRasterPage page = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.Gy), new[] { 8 }, true);
        for (int y = 0; y < height; y++)
        {
            ImGearArrayRef raster = page.DIB.GetRaster(y);
            for (int x = 0; x < width; x++)
                ((byte[])raster.Content)[raster.Offset + x] = (byte)((x + y * 7) % 250 + 1);
        }
        ImGearControlParameter subIfd = TiffSubIfdParameter();
        object value = subIfd.Value;
        subIfd.Value = string.Empty;
        try
        {
            using (MemoryStream stream = new MemoryStream())
            {
                ImGearFileFormats.SavePage(page, stream, 0, ImGearSavingModes.OVERWRITE, (ImGearSavingFormats)((int)ImGearFormats.TIF | ((int)ImGearCompressions.DEFLATE << 16)));
                stream.Position = 0;
                ImGearRasterPage back = (ImGearRasterPage)ImGearFileFormats.LoadPage(stream, 0);
                ImGearArrayRef raster = back.DIB.GetRaster(1);
                int crossed = 0;
                for (int x = 0; x < width; x++)
                {
                    byte b = ((byte[])raster.Content)[raster.Offset + x];
                    if (b == 0)
                        crossed++;
                    else
                        Assert.Equal((x + 7) % 250 + 1, b);
                }
                Assert.True(crossed < 8);
            }
        }
        finally
        {
            subIfd.Value = value;
        }
    }

    // An uncompressed 2x1 RGB TIFF of 32 bits a sample, stored as separate planes (one strip each), loads each
    // plane's samples into its channel. The sub-IFD parameter is set empty, as above.
    [Fact]
    public void Uncompressed32BitPlanarTiffLoadsEachPlaneIntoItsChannel()
    {
        MemoryStream s = new MemoryStream();
        BinaryWriter w = new BinaryWriter(s);
        w.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 });
        w.Write(8);
        int[][] entries = { new[] { 256, 3, 1, 2 }, new[] { 257, 3, 1, 1 }, new[] { 258, 3, 3, 134 }, new[] { 259, 3, 1, 1 },
            new[] { 262, 3, 1, 2 }, new[] { 273, 4, 3, 140 }, new[] { 277, 3, 1, 3 }, new[] { 278, 3, 1, 1 },
            new[] { 279, 4, 3, 152 }, new[] { 284, 3, 1, 2 } };                   // directory at 8, its values at 134
        w.Write((short)entries.Length);
        foreach (int[] e in entries)
        {
            w.Write((short)e[0]); w.Write((short)e[1]); w.Write(e[2]); w.Write(e[3]);
        }
        w.Write(0);
        w.Write((short)32); w.Write((short)32); w.Write((short)32);
        w.Write(164); w.Write(172); w.Write(180);                                 // the planes' strips
        w.Write(8); w.Write(8); w.Write(8);
        foreach (int sample in new[] { 10, 11, 20, 21, 30, 31 })
            w.Write(sample);
        ImGearControlParameter subIfd = TiffSubIfdParameter();
        object value = subIfd.Value;
        subIfd.Value = string.Empty;
        try
        {
            s.Position = 0;
            ImGearArrayRef raster = ((ImGearRasterPage)ImGearFileFormats.LoadPage(s, 0)).DIB.GetRaster(0);
            int[] pixels = new int[6];
            System.Array.Copy(raster.Content, raster.Offset, pixels, 0, 6);
            Assert.Equal(new[] { 10, 20, 30, 11, 21, 31 }, pixels);
        }
        finally
        {
            subIfd.Value = value;
        }
    }

    // A PNG page's calibration (pCAL) is written as its unit, a zero byte, then the parameter's text with a
    // dot, whatever the culture: a reader parses "m", 0, "1.5", not "m1,5".
    [Fact]
    public void PngCalibrationChunkSeparatesTheUnitAndWritesTheParameterWithADot()
    {
        ImGearRasterPage page = MakeRgbPage();
        ImGearMetadataTree png = new ImGearMetadataTree(ImGearMetadataFormats.PNG, 0);
        ImGearMetadataTree calibration = new ImGearMetadataTree(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.CALIBRATION);
        calibration.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.PCAL_NAME, "depth", ImGearNativeDataTypes.STRING, false));
        calibration.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.PCAL_X0, 0, ImGearNativeDataTypes.INT32, false));
        calibration.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.PCAL_X1, 255, ImGearNativeDataTypes.INT32, false));
        calibration.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.PCAL_EQUATION, (byte)0, ImGearNativeDataTypes.UINT8, false));
        calibration.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.PCAL_PAR_COUNT, (byte)1, ImGearNativeDataTypes.UINT8, false));
        ImGearMetadataTree parameter = new ImGearMetadataTree(ImGearMetadataFormats.PNG, 1883789736);
        parameter.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.PCAL_UNIT_NAME, "m", ImGearNativeDataTypes.STRING, false));
        parameter.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.PCAL_PARAMETER, 1.5, ImGearNativeDataTypes.DOUBLE, false));
        calibration.Children.Add(parameter);
        png.Children.Add(calibration);
        page.Metadata.Child = png;
        System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            using (MemoryStream stream = new MemoryStream())
            {
                ImGearFileFormats.SavePage(page, stream, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.PNG);
                string text = System.Text.Encoding.ASCII.GetString(stream.ToArray());
                Assert.Contains("depth\0", text);
                Assert.Contains("m\01.5", text);
            }
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    private static bool ReadFully(Stream stream, byte[] buffer)
    {
        int done = 0, n;
        while (done < buffer.Length && (n = stream.Read(buffer, done, buffer.Length - done)) > 0)
            done += n;
        return done == buffer.Length;
    }

    // Directory 0 holds an image; its next link goes to two directories without one that link to each other.
    // Counting the pages ends, with one page.
    [Fact]
    public void TiffWithALoopOfDirectoriesWithoutImagesCountsItsPage()
    {
        MemoryStream s = new MemoryStream();
        BinaryWriter w = new BinaryWriter(s);
        w.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 });
        w.Write(8);
        int[] next = { 26, 44, 26 };
        int[] tags = { 273, 256, 256 };
        for (int i = 0; i < 3; i++)                                  // directories at 8, 26 and 44
        {
            w.Write((short)1);
            w.Write((short)tags[i]); w.Write((short)4); w.Write(1); w.Write(i == 0 ? 62 : 1);
            w.Write(next[i]);
        }
        w.Write(new byte[4]);
        int pages = -1;
        System.Threading.Thread counter = new System.Threading.Thread(() =>
        {
            s.Position = 0;
            pages = ImGearFileFormats.GetPageCount(s, ImGearFormats.TIF);
        });
        counter.IsBackground = true;
        counter.Start();
        Assert.True(counter.Join(20000), "counting the pages did not end");
        Assert.Equal(1, pages);
    }

    // The TGA reader's run-length decoder (format 19): a repeat header 0x83 gives 4 pixels, a raw header 1 gives 2.
    [Fact]
    public void TgaRunLengthRepeatHeaderGivesItsLowBitsPlusOnePixels()
    {
        global::Annotations.Model.PackBitsDecoder decoder = new global::Annotations.Model.PackBitsDecoder(ImGearFormats.TGA, 1);
        byte[] output = new byte[6];
        using (Palettes.BinaryStream input = Palettes.BinaryStream.FromBytes(new byte[] { 0x83, 100, 1, 10, 11 }))
            decoder.Decode(input, output, 0, output.Length);
        Assert.Equal(new byte[] { 100, 100, 100, 100, 10, 11 }, output);
    }

    // A TIFF directory of two entries, tags 256 and 257: removing entry 0 leaves the one of tag 257.
    [Fact]
    public void TiffDirectoryRemovesItsFirstEntry()
    {
        MemoryStream s = new MemoryStream();
        BinaryWriter w = new BinaryWriter(s);
        w.Write((short)2);
        w.Write((short)256); w.Write((short)4); w.Write(1); w.Write(16);
        w.Write((short)257); w.Write((short)4); w.Write(1); w.Write(8);
        w.Write(0);
        PngCodec.TiffFormat.Ifd ifd = new PngCodec.TiffFormat.Ifd();
        using (Palettes.BinaryStream input = Palettes.BinaryStream.FromBytes(s.ToArray()))
            ifd.Read(input);
        ifd.RemoveEntry(0);
        Assert.Equal(1, ifd.EntryCount);
        Assert.Equal(257, ifd.Entries[0].Tag2);
    }
}
