using System;
using ImageGear.Core;
using ImageGear.FreqIP;
using Xunit;

namespace Tests.Effects;

public class FrequencyTests
{
    [Fact]
    public void ForwardThenInverseFftGivesThePageBack()
    {
        ImGearRasterPage page = new ImGearRasterPage(16, 8, new ImGearColorSpace(ImGearColorSpaceIDs.Gy), new[] { 8 }, true);
        for (int y = 0; y < 8; y++)
            for (int x = 0; x < 16; x++)
            {
                ImGearPixel p = new ImGearPixel(1, 8);
                p[0] = (x * 13 + y * 29) % 256;
                page.DIB.UpdatePixelFrom(x, y, p);
            }
        Assert.True(ImGearFrequencyProcessing.InitializeFFTW());

        ImGearComplexObject spectrum = ImGearFrequencyProcessing.ForwardFFTFromImage(page, ImGearFFTScalingMethods.UNITY, false);
        ImGearComplexObject back = ImGearFrequencyProcessing.InverseFFT(spectrum, ImGearFFTScalingMethods.N, false);

        for (int y = 0; y < 8; y++)
        {
            ImGearArrayRef row = back.GetRealDataRaster(y);
            double[] data = (double[])row.Content;
            for (int x = 0; x < 16; x++)
                Assert.Equal(page.DIB.GetPixelCopy(x, y)[0], data[row.Offset + x], 6);
        }
    }
}
