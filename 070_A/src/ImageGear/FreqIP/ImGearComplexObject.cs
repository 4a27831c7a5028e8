/*
 * Holds a width-by-height grid of complex samples as two parallel row-major double arrays, one for
 * real parts and one for imaginary parts. The grid starts either as all zeros of a given size or
 * as one or two single-channel gray pages copied in by SetRealData. GetRealDataRaster and
 * GetImaginaryDataRaster expose single rows as ImGearArrayRef values built on the backing arrays.
 * ToImage turns the pair back into a gray page: CreateData derives one real value per sample (real
 * part, magnitude, phase, logs and so on), and ToImage stretches the min-to-max range of those
 * values over the output bit range. Init must run before any other member, because it allocates
 * both arrays and sets the marker that IsValid checks.
 */
namespace ImageGear.FreqIP {
	using System;
	using ImageGear.Core;

  /// <summary>
  /// This class contains complex data in the form of two arrays of real and imaginary data
  /// </summary>
  public sealed class ImGearComplexObject {
    /// <summary>
    /// Row-major: sample (x, y) lives at y * width + x in both arrays, and Init gives both arrays
    /// width * height entries.
    /// </summary>
    private double[] realDataArray;
    private double[] imaginaryDataArray;
    private int width;
    private int height;
    /// <summary>
    /// Set from poolMarker in Init; IsValid treats any other value as marking an invalid object.
    /// </summary>
    private int marker;

    /// <summary>
    /// Create new ImGearComplexObject with specified image size
    /// </summary>
    /// <param name="width">Image width</param>
    /// <param name="height">Image height</param>
    public ImGearComplexObject(int width, int height) {
      // Zero is accepted and gives empty arrays; only negative sizes are rejected with a
      // DataError.
      if (width < 0 || height < 0)
      {
          string sevMsgFormat = AdvAssemblyInfo.GetResourceString("IDS_INVALID_IMAGE_SIZE");
          String sevMsg = String.Format(sevMsgFormat, width, height);
          ImGearException.ThrowError(ImGearErrorCodes.DataError, sevMsg);
      }
      Init(width, height);
    }

    /// <summary>
    /// Create new ImGearComplexObject from two image pages: real data page and imaginary data page
    /// </summary>
    /// <param name="realPage">Image that contains real data</param>
    /// <param name="imaginaryPage">Image that contains imaginary data</param>
    public ImGearComplexObject(ImGearPage realPage, ImGearPage imaginaryPage) {
      // The real page is required, so a null or empty real page is rejected before any size is
      // read from it.
      if (realPage == null || realPage.DIB.IsEmpty()) {
				ImGearException.ThrowError(ImGearErrorCodes.DataError, AdvAssemblyInfo.GetResourceString("IDS_NULL_REAL_PAGE"));
      }
      int realW = realPage.DIB.Width;
      int realH = realPage.DIB.Height;

      // The imaginary page is optional. A null or empty one leaves the imaginary array at the
      // zeros from Init, and only a non-empty one must match the real page's size exactly.
      bool isImaginaryPage = false;

      if (imaginaryPage != null) {
	      if (!imaginaryPage.DIB.IsEmpty()) {
		      int imaginaryW = imaginaryPage.DIB.Width;
		      int imaginaryH = imaginaryPage.DIB.Height;
		      if (realW != imaginaryW || realH != imaginaryH) {
			      ImGearException.ThrowError(ImGearErrorCodes.DataError, AdvAssemblyInfo.GetResourceString("IDS_IMAGE_SIZES_ARE_NOT_EQUAL"));
		      }
		      isImaginaryPage = true;
	      }
      }

      // Init must come before SetRealData, which writes into the arrays that Init allocates at the
      // real page's size.
      Init(realW, realH);

      SetRealData(realPage, true);
      if (isImaginaryPage) {
	      // Passing false routes this page into the imaginary array, despite the method name.
	      SetRealData(imaginaryPage, false);
      }
    }

    /// <summary>
    /// Shared by all instances; Init copies it into marker and IsValid compares marker against it.
    /// </summary>
    private static int poolMarker = 0x48464950;

    /// <summary>
    /// Gets width of complex object
    /// </summary>
    public int Width { get { return width; } }

    /// <summary>
    /// Gets Height of complex object
    /// </summary>
    public int Height { get { return height; } }

    private void Init(int width, int height) {
      marker = poolMarker;
      this.width = width;
      this.height = height;
      // The size is an int product, e.g. 640 x 480 gives 307200 entries per array.
      realDataArray = new double[this.width * this.height];
      imaginaryDataArray = new double[this.width * this.height];
    }

    /// <summary>
    /// Check if the complex object has valid state
    /// </summary>
    /// <returns>true if excplex object is valid, otherwise false</returns>
    public bool IsValid() {
      // Each constructor reaches Init, so an object they have built passes both checks.
      if (marker != poolMarker) {
        return false;
      }

      if (realDataArray == null || imaginaryDataArray == null) {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Gets array of real complex data for the specified line of raster image
    /// </summary>
    /// <param name="rowNumber">Raster line number</param>
    /// <returns>Array of real data</returns>
    public ImGearArrayRef GetRealDataRaster(int rowNumber) {
      if (rowNumber < 0 || rowNumber >= this.height) {
	      ImGearException.ThrowError(ImGearErrorCodes.DataError, AdvAssemblyInfo.GetResourceString("IDS_WRONG_LINE_NUMBER"));
      }
      // The reference pairs the backing array with the row's first index, e.g. row 2 of a 10-wide
      // object starts at 20, and callers index from Offset to Offset + width - 1.
      return new ImGearArrayRef(this.realDataArray, rowNumber * this.width);
    }

    /// <summary>
    /// Gets array of imaginary complex data for the specified line of raster image
    /// </summary>
    /// <param name="rowNumber">Raster line number</param>
    /// <returns>Array of imaginary data</returns>
    public ImGearArrayRef GetImaginaryDataRaster(int rowNumber) {
      // Same bounds rule as the real version: valid rows are 0 to height - 1.
      if (rowNumber < 0 || rowNumber >= height) {
	      ImGearException.ThrowError(ImGearErrorCodes.DataError, AdvAssemblyInfo.GetResourceString("IDS_WRONG_LINE_NUMBER"));
      }
      return new ImGearArrayRef(imaginaryDataArray, rowNumber * width);
    }

    /// <summary>
    /// Convert complex data to ImGearPage that contains specified view of FFT
    /// </summary>
    /// <param name="conversionType">Type of conversion</param>
    /// <returns>Image page</returns>
    public ImGearPage ToImage(ImGearCoObjConvType conversionType) {
      // Delegates to the full overload and discards the range information it reports.
      double minValue;
      double scale;
      return ToImage(conversionType, out minValue, out scale);
    }

    /// <summary>
    /// Convert complex data to ImGearPage that contains specified view of FFT
    /// </summary>
    /// <param name="conversionType">Type of conversion</param>
    /// <param name="minValue">[out] Minimum value in converted data</param>
    /// <param name="scale"> [out] Scale factor to convert data to final image bits</param>
    /// <returns>Image page</returns>
    public ImGearPage ToImage(ImGearCoObjConvType conversionType, out double minValue, out double scale) {
      // Conversion goes into a separate buffer, so the stored complex data is left unchanged.
      int dataLen = width * height;
      double[] convertedData = new double[dataLen];
      CreateData(convertedData, conversionType);

      // Min and max over all derived values set the stretch; e.g. values -2, 0 and 6 give minV -2
      // and maxV 6.
      double minV = convertedData[0];
      double maxV = convertedData[0];
      for (int i = 1; i < dataLen; ++i) {
        if (convertedData[i] < minV) {
          minV = convertedData[i];
        }
        if (convertedData[i] > maxV) {
          maxV = convertedData[i];
        }
      }

      int destBitDepth;
      uint destRangeMax;
      // Bit depth depends on the sample count, not on the values. 256 or fewer samples (say 16 x
      // 16) give an 8-bit page, and anything larger, such as 17 x 16, gives 16 bits.
      if (dataLen <= 256) {
        destBitDepth = 8;
        destRangeMax = 255;
      }
      else {
        destBitDepth = 16;
        destRangeMax = 65535;
      }

      // This maps minV..maxV onto 0..destRangeMax; for example, data from -2 to 6 into 8 bits
      // gives mult = 255 / 8 = 31.875. When every value is equal mult is 1 and every pixel is 0.
      double mult = (maxV > minV) ? destRangeMax / (maxV - minV) : 1.0;

      // A single-channel gray page of the same size receives the scaled values row by row.
      ImGearRasterPage resPage = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.Gy), new int[] { destBitDepth }, true);

      ImGearArrayRef rasterRef;
      int rowOffset;
      switch(destBitDepth) {
        case 8:
          for (int i = 0; i < height; ++i) {
            rasterRef = resPage.DIB.GetRaster(i);
            byte[] data = (byte[])rasterRef.Content;
            rowOffset = i * width;
            for (int j = 0; j < width; ++j) {
              // Each value becomes (v - minV) * mult truncated toward zero, so minV maps to 0 and
              // maxV to 255. With the -2..6 example, 2 becomes (2 + 2) * 31.875 = 127.5 and is
              // stored as 127.
              data[rasterRef.Offset + j] = (byte)((convertedData[rowOffset + j] - minV) * mult);
            }
          }
          break;
        case 16:
          for (int i = 0; i < height; ++i) {
            rasterRef = resPage.DIB.GetRaster(i);
            short[] data = (short[])rasterRef.Content;
            rowOffset = i * width;
            for (int j = 0; j < width; ++j) {
              data[rasterRef.Offset + j] = (short)((convertedData[rowOffset + j] - minV) * mult);
            }
          }
          break;
        case 32:
          for (int i = 0; i < height; ++i) {
            rasterRef = resPage.DIB.GetRaster(i);
            int[] data = (int[])rasterRef.Content;
            rowOffset = i * width;
            for (int j = 0; j < width; ++j) {
              data[rasterRef.Offset + j] = (int)((convertedData[rowOffset + j] - minV) * mult);
            }
          }
          break;
      }

      // Callers can map a pixel p back to roughly p / scale + minValue; in the -2..6 example,
      // pixel 127 gives about 1.98.
      minValue = minV;
      scale = mult;

      return resPage;
    }

    /// <summary>
    /// Fills destData with one real value per sample, indexed exactly like the backing arrays. Any
    /// conversion type not listed here is rejected with a DataError.
    /// </summary>
    private void CreateData(double[] destData, ImGearCoObjConvType conversionType) {
      int i, j, off;
      switch (conversionType) {
        case ImGearCoObjConvType.REAL:
          for (i = 0; i < height; ++i) {
            off = i * width;
            for (j = 0; j < width; ++j) {
              destData[off + j] = realDataArray[off + j];
            }
          }
          break;
        case ImGearCoObjConvType.IMAGINARY:
          for (i = 0; i < height; ++i) {
            off = i * width;
            for (j = 0; j < width; ++j) {
              destData[off + j] = imaginaryDataArray[off + j];
            }
          }
          break;
        case ImGearCoObjConvType.MAGNITUDE:
          for (i = 0; i < height; ++i) {
            off = i * width;
            for (j = 0; j < width; ++j) {
              // Magnitude is sqrt(re^2 + im^2); e.g. 3 + 4i gives 5.
              destData[off + j] = Math.Sqrt(realDataArray[off + j] * realDataArray[off + j] + imaginaryDataArray[off + j] * imaginaryDataArray[off + j]);
            }
          }
          break;
        case ImGearCoObjConvType.PHASE:
          for (i = 0; i < height; ++i) {
            off = i * width;
            for (j = 0; j < width; ++j) {
              // A zero sample maps to 0 explicitly. Otherwise Atan2 gives the angle in radians
              // between -pi and pi, e.g. 0 + 1i gives pi/2.
              if (realDataArray[off + j] == 0.0 && imaginaryDataArray[off + j] == 0.0) {
                destData[off + j] = 0.0;
                continue;
              }
              destData[off + j] = Math.Atan2(imaginaryDataArray[off + j], realDataArray[off + j]);
            }
          }
          break;
        case ImGearCoObjConvType.LOGMAG:
          for (i = 0; i < height; ++i) {
            off = i * width;
            for (j = 0; j < width; ++j) {
              // Zero samples are forced to 0 because Log10(0) is negative infinity, which would
              // become minV in ToImage. The log is taken of re^2 + im^2, so 3 + 4i gives
              // Log10(25), about 1.398.
              if (realDataArray[off + j] == 0.0 && imaginaryDataArray[off + j] == 0.0) {
                destData[off + j] = 0.0;
                continue;
              }
              destData[off + j] = Math.Log10(realDataArray[off + j] * realDataArray[off + j] + imaginaryDataArray[off + j] * imaginaryDataArray[off + j]);
            }
          }
          break;
        case ImGearCoObjConvType.LOGMAGP1:
          for (i = 0; i < height; ++i) {
            off = i * width;
            for (j = 0; j < width; ++j) {
              // Adding 1 before the log keeps every result finite and at least 0, so no zero check
              // is needed; 3 + 4i gives Log10(6), about 0.778.
              destData[off + j] = Math.Log10(Math.Sqrt(realDataArray[off + j] * realDataArray[off + j] + imaginaryDataArray[off + j] * imaginaryDataArray[off + j]) + 1.0);
            }
          }
          break;
        case ImGearCoObjConvType.MAGSQ:
          for (i = 0; i < height; ++i) {
            off = i * width;
            for (j = 0; j < width; ++j) {
              // Squared magnitude without a root; 3 + 4i gives 25.
              destData[off + j] = realDataArray[off + j] * realDataArray[off + j] + imaginaryDataArray[off + j] * imaginaryDataArray[off + j];
            }
          }
          break;
        case ImGearCoObjConvType.LOGMAGSQ:
          for (i = 0; i < height; ++i) {
            off = i * width;
            for (j = 0; j < width; ++j) {
              if (realDataArray[off + j] == 0.0 && imaginaryDataArray[off + j] == 0.0) {
                destData[off + j] = 0.0;
                continue;
              }
              destData[off + j] = Math.Log10(realDataArray[off + j] * realDataArray[off + j] + imaginaryDataArray[off + j] * imaginaryDataArray[off + j]);
            }
          }
          break;
        case ImGearCoObjConvType.LOGMAGSQP1:
          for (i = 0; i < height; ++i) {
            off = i * width;
            for (j = 0; j < width; ++j) {
              if (realDataArray[off + j] == 0.0 && imaginaryDataArray[off + j] == 0.0) {
                destData[off + j] = 0.0;
                continue;
              }
              // Here 1 is added to re^2 + im^2 inside the log; 3 + 4i gives Log10(26), about
              // 1.415.
              destData[off + j] = Math.Log10(realDataArray[off + j] * realDataArray[off + j] + imaginaryDataArray[off + j] * imaginaryDataArray[off + j] + 1.0);
            }
          }
          break;
        default:
          ImGearException.ThrowError(ImGearErrorCodes.DataError, AdvAssemblyInfo.GetResourceString("IDS_UNSUPPORTED_CONVERSION_TYPE"));
          break;
      }
    }

    /// <summary>
    /// Verifies if there is imaginary data is present.
    /// </summary>
    /// <returns>true if there are valid imaginary component, otherwise false</returns>
    public bool WithImaginaryData() {
      // Each imaginary value is truncated to int before the test, so values strictly between -1
      // and 1, such as 0.7, count as zero. The scan stops at the first sample whose truncated
      // value is non-zero.
      for (int i = 0; i < width * height; ++i) {
        if ((int)imaginaryDataArray[i] != 0) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Copies one single-channel gray page of 8, 16 or 32 bits into the real array when isRealData
    /// is true and into the imaginary array otherwise. Other formats are rejected with
    /// UnsupportedColorspace, and raw samples are stored as doubles with no scaling.
    /// </summary>
    private void SetRealData(ImGearPage page, bool isRealData) {
      if(page == null || page.DIB.IsEmpty()) {
        ImGearException.ThrowError(ImGearErrorCodes.DataError, AdvAssemblyInfo.GetResourceString("IDS_INVALID_INPUT_IMAGE"));
      }
      ImGearColorSpace cs = page.DIB.ColorSpace;
      int cn = page.DIB.ChannelCount;
      int bitDepth = page.DIB.BitDepth;
      if(cs.Value != ImGearColorSpaceIDs.Gy ||
        cn != 1 ||
        (bitDepth != 8 && bitDepth != 16 && bitDepth != 32)) {
          ImGearException.ThrowError(ImGearErrorCodes.UnsupportedColorspace);
      }

      int i, j;
      int w = page.DIB.Width;
      int h = page.DIB.Height;
      double[] arr = isRealData ? this.realDataArray : this.imaginaryDataArray;
      ImGearArrayRef rasterRef;
      int offset;
      // The Signed flag decides how the same stored bits are read: a signed 8-bit byte 0xFF
      // becomes -1, while the unsigned path below reads it as 255.
      if(page.DIB.Signed) {
        switch(bitDepth) {
          case 8:
            for (i = 0; i < h; ++i)
            {
              rasterRef = page.DIB.GetRaster(i);
              byte[] data = (byte[])rasterRef.Content;
              // Rows are placed using this object's width; the constructor has already made the
              // page width equal to it.
              offset = i * width;
              for (j = 0; j < w; ++j)
              {
                arr[offset + j] = (sbyte)data[rasterRef.Offset + j];
              }
            }
            break;
          case 16:
            for (i = 0; i < h; ++i)
            {
              rasterRef = page.DIB.GetRaster(i);
              short[] data = (short[])rasterRef.Content;
              offset = i * width;
              for (j = 0; j < w; ++j)
              {
                arr[offset + j] = data[rasterRef.Offset + j];
              }
            }
            break;
          case 32:
            for (i = 0; i < h; ++i)
            {
              rasterRef = page.DIB.GetRaster(i);
              int[] data = (int[])rasterRef.Content;
              offset = i * width;
              for (j = 0; j < w; ++j)
              {
                arr[offset + j] = data[rasterRef.Offset + j];
              }
            }
            break;
        }
        return;
      }
      switch(bitDepth) {
        case 8:
          for (i = 0; i < h; ++i)
          {
            rasterRef = page.DIB.GetRaster(i);
            byte[] data = (byte[])rasterRef.Content;
            offset = i * width;
            for (j = 0; j < w; ++j)
            {
              arr[offset + j] = data[rasterRef.Offset + j];
            }
          }
          break;
        case 16:
          for (i = 0; i < h; ++i)
          {
            rasterRef = page.DIB.GetRaster(i);
            short[] data = (short[])rasterRef.Content;
            offset = i * width;
            for (j = 0; j < w; ++j)
            {
              // 16- and 32-bit rasters are held as short and int arrays, so unsigned pages are
              // reinterpreted through ushort and uint; a short of -1 reads as 65535.
              arr[offset + j] = (ushort)data[rasterRef.Offset + j];
            }
          }
          break;
        case 32:
          for (i = 0; i < h; ++i)
          {
            rasterRef = page.DIB.GetRaster(i);
            int[] data = (int[])rasterRef.Content;
            offset = i * width;
            for (j = 0; j < w; ++j)
            {
              arr[offset + j] = (uint)data[rasterRef.Offset + j];
            }
          }
          break;
      }
    }
  }
}
