using System.Drawing;
using ImageGear.Core;
using ImageGear.Display;
using Xunit;

namespace Tests.Core;

public class DisplayTests
{
    [Fact]
    public void DrawsAPageFittedOnAGraphicsUnderTheEvaluationCross()
    {
        ImGearRasterPage page = new ImGearRasterPage(20, 10, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new[] { 8, 8, 8 }, true);
        ImGearPixel red = new ImGearPixel(3, 8);
        red[0] = 255;
        for (int y = 0; y < 10; y++)
            for (int x = 0; x < 20; x++)
                page.DIB.UpdatePixelFrom(x, y, red);
        ImGearPageDisplay display = new ImGearPageDisplay(page);
        using (Bitmap target = new Bitmap(40, 40))
        {
            using (Graphics graphics = Graphics.FromImage(target))
            {
                graphics.Clear(Color.Blue);
                display.Draw(null, graphics);
            }
            // fitted to the 40 x 40 device: twice its size, centred, on the grey background
            Assert.Equal(Color.FromArgb(127, 127, 127).ToArgb(), target.GetPixel(5, 5).ToArgb());
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), target.GetPixel(8, 20).ToArgb());
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), target.GetPixel(28, 12).ToArgb());
            // run unlicensed, the page is shown with the evaluation cross
            Assert.Equal(Color.FromArgb(0, 0, 0).ToArgb(), target.GetPixel(20, 20).ToArgb());
        }
    }

    [Fact]
    public void DirectRgbaRowsPassTheColourButNotTheAlphaThroughTheLookupTable()
    {
        ImGearDIB dib = ImGearDIB.Create(1, 1, new ImGearColorSpace(ImGearColorSpaceIDs.RGBA), new[] { 8, 8, 8, 8 }, true);
        ImGearPixel pixel = new ImGearPixel(4, 8);
        pixel[0] = 100;
        pixel[1] = 150;
        pixel[2] = 200;
        pixel[3] = 255;
        dib.UpdatePixelFrom(0, 0, pixel);
        // a contrast table halving each value, over the image's 32 bits a pixel as the converter takes it
        ImGearLinearLUT lut = new ImGearLinearLUT(32, false, 8, false);
        lut.Slope = 0.5;
        System.Type type = typeof(ImGearDIB).Assembly.GetType("Imaging.PixelRowConverter", true);
        object converter = System.Activator.CreateInstance(type, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public, null, new object[] { dib, lut, null, null, null }, null);
        byte[] bgra = new byte[4];
        type.GetMethod("ConvertPixels").Invoke(converter, new object[] { bgra, 0, 0, 0 });
        // blue, green, red halved; the opaque pixel stays opaque
        Assert.Equal(new byte[] { 100, 75, 50, 255 }, bgra);
    }
}
