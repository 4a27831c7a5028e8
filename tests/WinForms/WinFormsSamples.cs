using System;
using System.Collections.Generic;
using System.IO;
using ImageGear.Core;
using Xunit;

namespace Tests.WinForms;

/// <summary>
/// A test that needs an X display: WinForms controls under Mono open one when they are created. Run these under
/// Xvfb (`xvfb-run -a dotnet test ...`); without a display they are skipped.
/// </summary>
public sealed class DisplayFactAttribute : FactAttribute
{
    public DisplayFactAttribute()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            Skip = "needs an X display (run under xvfb-run)";
    }
}

/// <summary>Small images the tests make.</summary>
internal static class WinFormsSamples
{
    public static ImGearRasterPage RgbPage(int width, int height, byte red, byte green, byte blue)
    {
        ImGearRasterPage page = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new[] { 8, 8, 8 }, true);
        ImGearPixel pixel = new ImGearPixel(3, 8);
        pixel[0] = red;
        pixel[1] = green;
        pixel[2] = blue;
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                page.DIB.UpdatePixelFrom(x, y, pixel);
        return page;
    }

    /// <summary>
    /// A GIF of one frame per colour index (4 x 2 pixels each) over a red, blue, green, white table. The LZW data
    /// sends a clear code before each pixel, so the codes stay 3 bits wide.
    /// </summary>
    public static byte[] MultiPageGif(params int[] frameColours)
    {
        List<byte> gif = new List<byte>();
        gif.AddRange(System.Text.Encoding.ASCII.GetBytes("GIF89a"));
        gif.AddRange(new byte[] { 4, 0, 2, 0, 0xF1, 0, 0 });
        gif.AddRange(new byte[] { 255, 0, 0, 0, 0, 255, 0, 255, 0, 255, 255, 255 });
        foreach (int colour in frameColours)
        {
            gif.AddRange(new byte[] { 0x2C, 0, 0, 0, 0, 4, 0, 2, 0, 0, 2 });
            List<int> codes = new List<int>();
            for (int i = 0; i < 8; i++)
            {
                codes.Add(4);
                codes.Add(colour);
            }
            codes.Add(5);
            byte[] data = new byte[(codes.Count * 3 + 7) / 8];
            for (int i = 0; i < codes.Count; i++)
                for (int bit = 0; bit < 3; bit++)
                    if ((codes[i] >> bit & 1) != 0)
                        data[(i * 3 + bit) / 8] |= (byte)(1 << ((i * 3 + bit) % 8));
            gif.Add((byte)data.Length);
            gif.AddRange(data);
            gif.Add(0);
        }
        gif.Add(0x3B);
        return gif.ToArray();
    }

    public static string TempFile(string extension, byte[] content)
    {
        string path = Path.Combine(Path.GetTempPath(), "winforms-" + Guid.NewGuid().ToString("N") + extension);
        File.WriteAllBytes(path, content);
        return path;
    }
}
