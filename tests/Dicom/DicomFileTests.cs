using System;
using System.IO;
using System.Text;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.DICOM;
using Xunit;

namespace Tests.Dicom;

// Issue 11's file jobs: DICOM data sets made here (no preamble, little endian) loaded through ImGearFileFormats with the
// DICOM filter registered; the codec reads each element by the type the DICOM data dictionary gives its tag.
public class DicomFileTests
{
    static DicomFileTests()
    {
        ImGearFileFormats.Filters.Add(ImGearDICOM.CreateDICOMFormat());
    }

    // A bare data set of an 8-bit MONOCHROME2 image, implicit or explicit VR little endian.
    private static byte[] DataSet(int columns, int rows, byte[] pixels, bool explicitVR)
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
        US(0x0100, 8);
        US(0x0101, 8);
        US(0x0102, 7);
        US(0x0103, 0);
        Element(0x7FE0, 0x0010, "OB", pixels);
        return stream.ToArray();
    }

    private static byte[] Ramp(int columns, int rows)
    {
        byte[] pixels = new byte[columns * rows];
        for (int i = 0; i < pixels.Length; i++)
            pixels[i] = (byte)(i * 7);
        return pixels;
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
}
