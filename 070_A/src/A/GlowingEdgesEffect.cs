/*
 * Replaces each pixel with an edge strength computed from a copy of the page. The page is first
 * brought to 8-bit RGB. For every pixel, absolute channel differences to its 3x3 neighbours are
 * summed with weights scaled by depth, and pixels on the page edge get a fixed boost. Pixels whose
 * average strength is below difference are zeroed per channel. Each channel is then mixed with
 * that average by alpha, clamped to 0..255, and written into the page, which is finally converted
 * back to its original color space and depths.
 */
using System;
using ImageGear.Core;
using ImageGear.Processing;

namespace A
{
    class GlowingEdgesEffect
    {
        public GlowingEdgesEffect(ImGearRasterPage ipg, int depth, int difference, double alpha)
        {
            ImGearColorSpace sourceSpace = ipg.DIB.ColorSpace;
            int[] bitDepths = ipg.DIB.ChannelDepths;
            if (sourceSpace.Value != ImGearColorSpaceIDs.ImGCDSIDRGB)
            {
                ImGearRasterProcessing.ConvertColorSpace(ipg, new ImGearColorSpace(ImGearColorSpaceIDs.ImGCDSIDRGB));
            }
            // Only the first channel's depth is checked. When it is not 8, all three channels are
            // set to 8 bits.
            if (bitDepths[0] != 8)
            {
                ImGearRasterProcessing.ChangeChannelDepths(ipg, new int[3] { 8, 8, 8 });
            }
            double sourceAlpha = alpha;
            // alpha weights the per-channel strength and 1 - alpha weights the average strength.
            double denoisedAlpha = 1 - alpha;
            // Neighbours are read from this clone and results are written to ipg, so the values
            // already written never feed later pixels.
            ImGearRasterPage copyPg = (ImGearRasterPage)ipg.Clone();
            ImGearArrayRef sourcePixels = ipg.DIB.GetRaster(1);
            // The code treats the offset of row 1 as the byte distance between rows in the content
            // of row 0.
            int widthBytes = sourcePixels.Offset;
            int width = ipg.DIB.Width;
            int height = ipg.DIB.Height;
            ImGearArrayRef sourceData = copyPg.DIB.GetRaster(0);
            byte[] sourceBytes = sourceData.Content as byte[];
            ImGearArrayRef denoisedData = ipg.DIB.GetRaster(0);
            byte[] denoisedBytes = denoisedData.Content as byte[];
            // The centre weight is 0, edge neighbours weigh 1 and diagonal neighbours 0.5. With
            // depth 3, the scale factor depth / 3 leaves them unchanged.
            double[,] weights = new double[3, 3]{{0.5, 1, 0.5},
                                                    {1, 0,  1},
                                                    {0.5,1, 0.5}};
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                    weights[i, j] *= depth / 3.0f;
            }

            // A 3x3 kernel gives a reach of 1 pixel on each side.
            int iRange = weights.GetLength(0) / 2;
            byte[] pixel = new byte[3];
            double[] accumulator = new double[3];
            // go from first to last row vertically.
            for (int yn = 0; yn < height; yn++)
            {
                for (int xn = 0; xn < width; xn++)
                {
                    int sourceIndex = yn * widthBytes + xn * 3;
                    for (int k = 0; k < 3; k++)
                    {
                        pixel[k] = sourceBytes[k + sourceIndex];
                    }
                    accumulator[0] = accumulator[1] = accumulator[2] = 0;
                    // Set when any side of the window is clipped at the page edge. Those pixels
                    // have fewer neighbours to sum.
                    bool bRestricted = false;
                    int xMin = xn - iRange;
                    int yMin = yn - iRange;
                    int xMax = xn + iRange;
                    int yMax = yn + iRange;
                    if (xMin < 0)
                    {
                        xMin = 0;
                        bRestricted = true;
                    }
                    if (yMin < 0)
                    {
                        yMin = 0;
                        bRestricted = true;
                    }
                    if (xMax >= width)
                    {
                        xMax = width - 1;
                        bRestricted = true;
                    }
                    if (yMax >= height)
                    {
                        yMax = height - 1;
                        bRestricted = true;
                    }
                    for (int yContextIndex = yMin; yContextIndex <= yMax; yContextIndex++)
                    {
                        for (int xContextIndex = xMin; xContextIndex <= xMax; xContextIndex++)
                        {
                            sourceIndex = yContextIndex * widthBytes + xContextIndex * 3;
                            // and for the red- then the green- and then the blue channel(tricky...)
                            for (int channel = 0; channel < 3; channel++)
                            {
                                accumulator[channel] +=
                                      Math.Abs(sourceBytes[channel + sourceIndex] - pixel[channel])
                                    * weights[xContextIndex - xn + iRange, yContextIndex - yn + iRange];
                            }

                        }
                    }
                    // The same 1.5 factor applies whether one side or two sides were clipped.
                    if (bRestricted)
                    {
                        for (int k = 0; k < 3; k++)
                        {
                            accumulator[k] *= 1.5;
                        }
                    }
                    // temp keeps its value even when the channels are zeroed, so below-threshold
                    // pixels come out as temp * (1 - alpha) in every channel.
                    double temp = (accumulator[0] + accumulator[1] + accumulator[2]) / 3;
                    if (temp < difference)
                    {
                        accumulator[0] = 0;
                        accumulator[1] = 0;
                        accumulator[2] = 0;
                    }
                    sourceIndex = yn * widthBytes + xn * 3;
                    for (int channel = 0; channel < 3; channel++)
                    {
                        // For example, one edge neighbour differing by 100 in all channels gives
                        // 100 per channel and a temp of 100. With alpha 0.5 the result is 100 *
                        // 0.5 + 100 * 0.5 = 100.
                        accumulator[channel] = accumulator[channel] * sourceAlpha + temp * denoisedAlpha;
                        if (accumulator[channel] < 0)
                        {
                            accumulator[channel] = 0;
                        }
                        if (accumulator[channel] > 255)
                        {
                            denoisedBytes[channel + sourceIndex] = 255;
                        }
                        else
                        {
                            denoisedBytes[channel + sourceIndex] = (byte)accumulator[channel];
                        }
                    }
                }
            }
            // The color space is converted back before the channel depths are restored.
            if (sourceSpace.Value != ImGearColorSpaceIDs.ImGCDSIDRGB)
            {
                ImGearRasterProcessing.ConvertColorSpace(ipg, sourceSpace);
            }
            if (bitDepths[0] != 8)
            {
                ImGearRasterProcessing.ChangeChannelDepths(ipg, bitDepths);
            }
        }
    }
}
