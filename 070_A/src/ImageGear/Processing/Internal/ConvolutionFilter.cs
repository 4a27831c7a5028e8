/*
 * Applies a 2D integer kernel in place to every channel of a raster page by convolving in the
 * frequency domain. Apply copies one channel at a time out of the interleaved rows into a double
 * buffer. Convolve then zero-pads that buffer and the kernel, multiplies their forward FFTs,
 * inverts the product, crops the result back to the image size and scales it by factor. Apply
 * finally adds the source pixel if asked, clamps the value to the channel's range and writes it
 * back to the same position. The single buffer is reused for each channel in turn.
 */
using System;
using ImageGear.Core;
using ImageGear.FreqIP;

namespace ImageGear.Processing.Internal {
	internal class ConvolutionFilter {

    public ConvolutionFilter() {
    }

    /// <summary>
    /// The kernel is in row-major order, kernelWidth * kernelHeight entries. Results are multiplied
    /// by factor, can optionally be added to the source pixels, and are then clamped to the
    /// signed or unsigned range of the channel.
    /// </summary>
    internal static void Apply(ImGearRasterPage page, int[] kernel, int kernelWidth, int kernelHeight, double factor, bool addSource) {
      Annotations.Model.AlignedDib image = page.DIB as Annotations.Model.AlignedDib;
      int width = image.Width;
      int height = image.Height;
      int channelCount = image.ChannelCount;
      int bitsPerChannel = image.BitsPerChannel;
      int bitDepth = image.BitDepth;
      ImGearColorSpace colorSpace = image.ColorSpace;
      // Single-channel gray pages of 8, 16 or 32 bits pass directly. Any other page passes only if
      // the low byte of its color space ID equals 1, and otherwise InvalidParameter is raised.
      bool isGray = colorSpace.Value == ImGearColorSpaceIDs.Gy && channelCount == 1 && (bitDepth == 8 || bitDepth == 16 || bitDepth == 32);
      if (!isGray && ((int)colorSpace.Value & 0xFF) != 1) {
        ImGearException.ThrowError(ImGearErrorCodes.InvalidParameter);
      }
      // channelStart[c] = c because samples are interleaved: with 3 channels and width 4,
      // rowLength is 12 and channel 1 reads positions 1, 4, 7 and 10.
      int[] channelStart = new int[channelCount];
      for (int i = 0; i < channelCount; i++) {
        channelStart[i] = i;
      }
      // Holds one channel as a packed width * height plane. It is filled, convolved in place and
      // read back in the same order, which index tracks.
      double[] channelData = new double[width * height];
      double value;
      // The clamp is 0..2^bits-1 for unsigned images and -2^(bits-1)..2^(bits-1)-1 for signed
      // images.
      double maxValue = image.Signed ? Math.Pow(2, bitsPerChannel - 1) - 1 : Math.Pow(2, bitsPerChannel) - 1;
      // For example, 8 bits give 0..255 unsigned and -128..127 signed.
      double minValue = image.Signed ? -Math.Pow(2, bitsPerChannel - 1) : 0;
      int index = 0;
      int rowLength = width * channelCount;
      ImGearArrayRef raster;
      for (int channel = 0; channel < channelCount; channel++) {
        index = 0;
        // Signed 8-bit samples are read through sbyte and unsigned 16/32-bit samples through
        // ushort/uint, so the same stored byte 0xFF gives -1 or 255.
        if (image.Signed) {
          switch (bitsPerChannel) {
            case 8:
              for (int y = 0; y < height; y++) {
                raster = image.GetRaster(y);
                byte[] row = (byte[])raster.Content;
                for (int x = channelStart[channel]; x < rowLength; x += channelCount) {
                  channelData[index++] = (sbyte)row[raster.Offset + x];
                }
              }
              break;
            case 16:
              for (int y = 0; y < height; y++) {
                raster = image.GetRaster(y);
                short[] row = (short[])raster.Content;
                for (int x = channelStart[channel]; x < rowLength; x += channelCount) {
                  channelData[index++] = row[raster.Offset + x];
                }
              }
              break;
            case 32:
              for (int y = 0; y < height; y++) {
                raster = image.GetRaster(y);
                int[] row = (int[])raster.Content;
                for (int x = channelStart[channel]; x < rowLength; x += channelCount) {
                  channelData[index++] = row[raster.Offset + x];
                }
              }
              break;
          }
        } else {
          switch (bitsPerChannel) {
            case 8:
              for (int y = 0; y < height; y++) {
                raster = image.GetRaster(y);
                byte[] row = (byte[])raster.Content;
                for (int x = channelStart[channel]; x < rowLength; x += channelCount) {
                  channelData[index++] = row[raster.Offset + x];
                }
              }
              break;
            case 16:
              for (int y = 0; y < height; y++) {
                raster = image.GetRaster(y);
                short[] row = (short[])raster.Content;
                for (int x = channelStart[channel]; x < rowLength; x += channelCount) {
                  channelData[index++] = (ushort)row[raster.Offset + x];
                }
              }
              break;
            case 32:
              for (int y = 0; y < height; y++) {
                raster = image.GetRaster(y);
                int[] row = (int[])raster.Content;
                for (int x = channelStart[channel]; x < rowLength; x += channelCount) {
                  channelData[index++] = (uint)row[raster.Offset + x];
                }
              }
              break;
          }
        }

        // channelData is overwritten with the filtered plane, already multiplied by factor.
        Convolve(channelData, width, height, kernel, kernelWidth, kernelHeight, factor);
        index = 0;
        if (image.Signed) {
          switch (bitsPerChannel) {
            case 8:
              for (int y = 0; y < height; y++) {
                raster = image.GetRaster(y);
                for (int x = channelStart[channel]; x < rowLength; x += channelCount) {
                  value = channelData[index++];
                  if (addSource) {
                    value += ((sbyte[])raster.Content)[raster.Offset + x];
                  }
                  // Clamping comes before the narrowing cast, so the cast only sees values the
                  // target type can hold; a signed 8-bit result of -200 is stored as -128.
                  value = value > maxValue ? maxValue : (value < minValue ? minValue : value);
                  ((sbyte[])raster.Content)[raster.Offset + x] = (sbyte)value;
                }
              }
              break;
            case 16:
              for (int y = 0; y < height; y++) {
                raster = image.GetRaster(y);
                for (int x = channelStart[channel]; x < rowLength; x += channelCount) {
                  value = channelData[index++];
                  if (addSource) {
                    value += ((short[])raster.Content)[raster.Offset + x];
                  }
                  value = value > maxValue ? maxValue : (value < minValue ? minValue : value);
                  ((short[])raster.Content)[raster.Offset + x] = (short)value;
                }
              }
              break;
            case 32:
              for (int y = 0; y < height; y++) {
                raster = image.GetRaster(y);
                for (int x = channelStart[channel]; x < rowLength; x += channelCount) {
                  value = channelData[index++];
                  if (addSource) {
                    value += ((int[])raster.Content)[raster.Offset + x];
                  }
                  value = value > maxValue ? maxValue : (value < minValue ? minValue : value);
                  ((int[])raster.Content)[raster.Offset + x] = (int)value;
                }
              }
              break;
          }
        } else {
          switch (bitsPerChannel) {
            case 8:
              for (int y = 0; y < height; y++) {
                raster = image.GetRaster(y);
                for (int x = channelStart[channel]; x < rowLength; x += channelCount) {
                  value = channelData[index++];
                  // With addSource the filtered value is added to the original pixel before
                  // clamping, e.g. a filtered 40 on a source of 230 gives 270, which is clamped to
                  // 255 for unsigned 8 bits.
                  if (addSource) {
                    value += ((byte[])raster.Content)[raster.Offset + x];
                  }
                  value = value > maxValue ? maxValue : (value < minValue ? minValue : value);
                  ((byte[])raster.Content)[raster.Offset + x] = (byte)value;
                }
              }
              break;
            case 16:
              for (int y = 0; y < height; y++) {
                raster = image.GetRaster(y);
                for (int x = channelStart[channel]; x < rowLength; x += channelCount) {
                  value = channelData[index++];
                  if (addSource) {
                    value += ((ushort[])raster.Content)[raster.Offset + x];
                  }
                  value = value > maxValue ? maxValue : (value < minValue ? minValue : value);
                  ((ushort[])raster.Content)[raster.Offset + x] = (ushort)value;
                }
              }
              break;
            case 32:
              for (int y = 0; y < height; y++) {
                raster = image.GetRaster(y);
                for (int x = channelStart[channel]; x < rowLength; x += channelCount) {
                  value = channelData[index++];
                  if (addSource) {
                    value += ((uint[])raster.Content)[raster.Offset + x];
                  }
                  value = value > maxValue ? maxValue : (value < minValue ? minValue : value);
                  ((uint[])raster.Content)[raster.Offset + x] = (uint)value;
                }
              }
              break;
          }
        }
      }
    }

    /// <summary>
    /// Computes a linear 2D convolution of data with kernel through FFTs, then writes the centred,
    /// factor-scaled result back into data.
    /// </summary>
    private static void Convolve(double[] data, int width, int height, int[] kernel, int kernelWidth, int kernelHeight, double factor) {
      // Padding each dimension to image size + kernel size - 1 makes the FFT's circular
      // convolution equal the linear one, so edges do not wrap onto the opposite side. For
      // example, a 100 x 50 image with a 3 x 3 kernel is padded to 102 x 52.
      int paddedWidth = width + kernelWidth - 1;
      int paddedHeight = height + kernelHeight - 1;
      int size = paddedHeight * paddedWidth;
      int index = 0;
      int[] dimensions = new int[]
      {
        paddedWidth,
        paddedHeight
      };
      double[] dataReal = new double[size];
      double[] dataImaginary = new double[size];
      double[] kernelReal = new double[size];
      double[] kernelImaginary = new double[size];
      Array.Clear(dataReal, 0, size);
      Array.Clear(dataImaginary, 0, size);
      Array.Clear(kernelReal, 0, size);
      Array.Clear(kernelImaginary, 0, size);
      for (int y = 0; y < height; y++) {
        for (int x = 0; x < width; x++) {
          // The image and the kernel each sit in the top-left corner of their padded planes, with
          // zeros elsewhere and zero imaginary parts.
          dataReal[paddedWidth * y + x] = data[width * y + x];
        }
      }
      for (int y = 0; y < kernelHeight; y++) {
        for (int x = 0; x < kernelWidth; x++) {
          kernelReal[paddedWidth * y + x] = kernel[kernelWidth * y + x];
        }
      }
      // Both forward transforms run in place on their real/imaginary pairs and use the padded
      // width and height as dimensions.
      A.FourierTransform.Transform(dataReal, dataImaginary, dataReal, dataImaginary, A.TransformDirection.Forward, ImGearFFTScalingMethods.UNITY, false, dimensions[0], dimensions[1]);
      A.FourierTransform.Transform(kernelReal, kernelImaginary, kernelReal, kernelImaginary, A.TransformDirection.Forward, ImGearFFTScalingMethods.UNITY, false, dimensions[0], dimensions[1]);
      for (int y = 0; y < paddedHeight; y++) {
        for (int x = 0; x < paddedWidth; x++) {
          index = paddedWidth * y + x;
          // Each frequency gets the complex product (a + bi)(c + di) = (ac - bd) + (ad + bc)i. The
          // real part goes into a temporary first because the old dataReal is still needed to
          // compute the imaginary part.
          double real = dataReal[index] * kernelReal[index] - dataImaginary[index] * kernelImaginary[index];
          dataImaginary[index] = dataImaginary[index] * kernelReal[index] + kernelImaginary[index] * dataReal[index];
          dataReal[index] = real;
        }
      }
      // The inverse transform turns the product back into the spatial convolution; only its real
      // part is read afterwards.
      A.FourierTransform.Transform(dataReal, dataImaginary, dataReal, dataImaginary, A.TransformDirection.Inverse, ImGearFFTScalingMethods.N, false, dimensions[0], dimensions[1]);
      index = 0;
      // Starting at (kernelSize - 1) / 2 centres the kernel on each output pixel. For a 3 x 3
      // kernel the offset is 1, so output (0, 0) reads padded (1, 1), which covers source pixels
      // -1..1 around it with zeros outside the image. An even size such as 4 also gives an offset
      // of 1.
      for (int y = (kernelHeight - 1) / 2; y < height + (kernelHeight - 1) / 2; y++) {
        for (int x = (kernelWidth - 1) / 2; x < width + (kernelWidth - 1) / 2; x++) {
          data[index++] = dataReal[paddedWidth * y + x] * factor;
        }
      }
    }
  }
}
