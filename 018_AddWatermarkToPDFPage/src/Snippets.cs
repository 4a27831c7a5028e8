/*
 * Watermarks the pages of a PDF document with ImageGear, in one of two ways: a bordered red text
 * mark drawn across a top band of each page through the ART annotation layer, or a raster image
 * placed as a PDF image element on every page. InitializeImageGear sets evaluation mode and
 * registers the format filters, and InitializeImageGearPDF then looks up the PDF filter those
 * calls inserted, so it runs after them; TerminateImageGearPDF is its counterpart. CreatePDEImage
 * chains the helpers (pixel data, color space, attributes, placement matrix, compression filters)
 * into one image element, and AddImageToPdfDocument adds that element to each page, collecting
 * page numbers that fail.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Evaluation;
using ImageGear.Formats;
using ImageGear.Formats.PDF;

namespace AddWatermarkToPDFPage
{
  public static class Snippets
  {
    public static void AddFreeTextAnnotationToPdfDocument(ImGearPDFDocument igPDFDocument, string text)
    {
      //Draw the text along the top of every page
      foreach (ImGearPDFPage pdfPage in igPDFDocument.Pages)
      {
        // Sizes come from the rendered page DIB, so they are in pixels; the band is at most 200
        // pixels tall, e.g. a 612x792 page gives a 612x200 band and a font size of 170, while a
        // 150-pixel-tall page gives 150 and 127.5.
        int width = pdfPage.DIB.Width;
        int height = Math.Min(200, pdfPage.DIB.Height);
        float fontSize = Convert.ToSingle(height) * 0.85f;

        //  Create the actual FreeText Annotation.
        ImGearARTPage igArtPage = ImGearART.LoadPage(pdfPage);
        // The rectangle starts at the top-left corner and spans the full band; text and fill are
        // red and fully opaque, with a 2-pixel blue border drawn.
        ImGearARTText igArtText = new ImGearARTText(
          new ImGearRectangle(0, 0, width, height),
          text, //text
          new ImGearRGBQuad(255, 0, 0), //textEncodingColor
          ImGearARTTextType.DIRECT_TEXT, //textType
          100, //textAlphaAmount
          new ImGearRGBQuad(255, 0, 0), //fillColor
          new ImGearARTBorder(new ImGearRGBQuad(0, 0, 255), 2), //border
          true, //drawBorder
          100, //fillAlphaAmount
          "Arial", //fontName
          fontSize, //fontSize
          ImGearARTFontStyles.Bold, // fontStyles
          null, //pin
          null //callout
          );
        // IMAGE_COORD makes the rectangle be read in the same pixel space as the DIB width and
        // height used above.
        igArtPage.AddMark(igArtText, ImGearARTCoordinatesType.IMAGE_COORD);

        //Commit changes to PDF page.
        ImGearART.SavePage(igArtPage, pdfPage);
        // The page is rasterized through its DIB, so the display cache is reset so the saved mark
        // shows in later renderings.
        pdfPage.ResetDisplayCache();
      }
    }

    public static void InitializeImageGear()
    {
      //Initialize this application like a typical desktop app
      ImGearEvaluationManager.Initialize();
      // Watermark mode leaves the library running under evaluation with its watermark applied to
      // output.
      ImGearEvaluationManager.Mode = ImGearEvaluationMode.Watermark;
      ImGearCommonFormats.Initialize();

      // PNG is registered first; each Insert(0) then goes to the front, so the final order is
      // PostScript, PDF, PNG.
      ImGearFileFormats.Filters.Set(ImGearCommonFormats.CreatePngFormat());

      ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePDFFormat());
      ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePSFormat());
    }

    public static void InitializeImageGearPDF()
    {
      // Must be paired with TerminateImageGearPDF once PDF work is finished.
      ImGearPDF.Initialize();
      //  Allow XFA forms to be read
      ImGearFileFormats.Filters.Get(ImGearFormats.PDF).Parameters.GetByName("XFAAllowed").Value = true;
    }

    public static void TerminateImageGearPDF()
    {
      ImGearPDF.Terminate();
    }

    /// <summary>
    /// Builds rows packed the way a PDF image stream expects, with no row padding beyond whole
    /// bytes. For 32-bit pages with alpha the color bytes go to pixels at 3 bytes per pixel and the
    /// alpha bytes go to softMask at 1 byte per pixel; for other depths softMask is allocated but
    /// left zero.
    /// </summary>
    public static void CreatePDEImagePixelData(ImGearPage igPage, out byte[] pixels, out byte[] softMask)
    {
      bool hasAlpha = igPage.DIB.BitDepth == 32 && igPage.DIB.ColorSpace.ContainsAlpha;
      int bitDepth = hasAlpha ? 24 : igPage.DIB.BitDepth;

      // Rounds each row up to whole bytes: width 10 at 1 bit gives (10+7)/8 = 2 bytes, and width
      // 10 at 24 bits gives 30.
      int rasterLength = (igPage.DIB.Width * bitDepth + 7) / 8;
      pixels = new byte[rasterLength * igPage.DIB.Height];
      softMask = new byte[igPage.DIB.Width * igPage.DIB.Height];

      for (int i = 0; i < igPage.DIB.Height; i++)
      {
        if (igPage.DIB.BitDepth == 1)
        {
          // PDF one-bit images are oriented with most significant bit on left and least significant bit on right
          for (int j = 0; j < rasterLength; j++)
          {
            // Packs eight 1-bit pixels into one byte, leftmost pixel in the high bit; positions
            // past the row width add 0, so with width 10 the second byte holds pixels 8 and 9 in
            // bits 7 and 6 and zeros below.
            pixels[i * rasterLength + j] = (byte)
              ((((j * 8 + 0) < igPage.DIB.Width) ? (igPage.DIB.GetPixelCopy((j * 8 + 0), i)[0] << 7) : 0)
              + (((j * 8 + 1) < igPage.DIB.Width) ? (igPage.DIB.GetPixelCopy((j * 8 + 1), i)[0] << 6) : 0)
              + (((j * 8 + 2) < igPage.DIB.Width) ? (igPage.DIB.GetPixelCopy((j * 8 + 2), i)[0] << 5) : 0)
              + (((j * 8 + 3) < igPage.DIB.Width) ? (igPage.DIB.GetPixelCopy((j * 8 + 3), i)[0] << 4) : 0)
              + (((j * 8 + 4) < igPage.DIB.Width) ? (igPage.DIB.GetPixelCopy((j * 8 + 4), i)[0] << 3) : 0)
              + (((j * 8 + 5) < igPage.DIB.Width) ? (igPage.DIB.GetPixelCopy((j * 8 + 5), i)[0] << 2) : 0)
              + (((j * 8 + 6) < igPage.DIB.Width) ? (igPage.DIB.GetPixelCopy((j * 8 + 6), i)[0] << 1) : 0)
              + (((j * 8 + 7) < igPage.DIB.Width) ? (igPage.DIB.GetPixelCopy((j * 8 + 7), i)[0] << 0) : 0));
          }
        }
        else if (igPage.DIB.BitDepth == 4)
        {
          ImGearArrayRef igSource = igPage.DIB.GetRaster(i);
          for (int j = 0; j < rasterLength; j++)
          {
            // Each 4-bit value is read as its own source byte; two consecutive values are
            // combined, the first shifted into the high nibble.
            pixels[i * rasterLength + j] = (byte)((((byte[])igSource.Content)[igSource.Offset + j * 2] << 4)
              + (((byte[])igSource.Content)[igSource.Offset + j * 2 + 1]));
          }
        }
        else
        {
          ImGearArrayRef igSource = igPage.DIB.GetRaster(i);
          if (hasAlpha)
          {
            // Extract alpha to it's own component
            int srcIndex = 0;
            // For the alpha case the output row is width*3 bytes, which equals rasterLength since
            // bitDepth was reduced to 24.
            int dstPixelsIndex = i * igPage.DIB.Width * 3;
            int dstSoftMaskIndex = i * igPage.DIB.Width;
            for (int j = 0; j < igPage.DIB.Width; j++)
            {
              // Source pixels are 4 bytes each; the first three are copied as color and the fourth
              // goes to the soft mask.
              pixels[dstPixelsIndex++] = ((byte[])igSource.Content)[igSource.Offset + srcIndex++];
              pixels[dstPixelsIndex++] = ((byte[])igSource.Content)[igSource.Offset + srcIndex++];
              pixels[dstPixelsIndex++] = ((byte[])igSource.Content)[igSource.Offset + srcIndex++];
              softMask[dstSoftMaskIndex++] = ((byte[])igSource.Content)[igSource.Offset + srcIndex++];
            }
          }
          else
          {
            // Remaining depths (including 8, 24 and 32 without alpha) copy the first rasterLength
            // bytes of the raster row unchanged.
            Array.Copy((byte[])igSource.Content, igSource.Offset, pixels, i * rasterLength, rasterLength);
          }
        }
      }
    }

    /// <summary>
    /// The color space must match the bytes CreatePDEImagePixelData produces for the same page.
    /// </summary>
    public static ImGearPDEColorSpace CreatePDEColorSpace(ImGearPage igPage)
    {
      ImGearPDEColorSpace crIgColorSpace;
      if ((1 <= igPage.DIB.BitDepth) && (8 >= igPage.DIB.BitDepth))
      {
        // Indexed
        using (ImGearPDEColorSpace iclrsDeviceRgb = new ImGearPDEColorSpace(new ImGearPDFAtom("DeviceRGB")))
        {
          ImGearPDEColorDataIndexed clrdtIndexed = new ImGearPDEColorDataIndexed();
          clrdtIndexed.BaseColorSpace = iclrsDeviceRgb;
          // HiVal is the highest palette index, and LookUp holds 3 RGB bytes per entry; a 2-entry
          // palette gives HiVal 1 and a 6-byte table.
          clrdtIndexed.HiVal = igPage.DIB.Palette.Length - 1;
          clrdtIndexed.LookUp = new byte[igPage.DIB.Palette.Length * 3];
          for (int j = 0; j < igPage.DIB.Palette.Length; j++)
          {
            clrdtIndexed.LookUp[j * 3 + 0] = igPage.DIB.Palette[j].Red;
            clrdtIndexed.LookUp[j * 3 + 1] = igPage.DIB.Palette[j].Green;
            clrdtIndexed.LookUp[j * 3 + 2] = igPage.DIB.Palette[j].Blue;
          }
          crIgColorSpace = new ImGearPDEColorSpace(new ImGearPDFAtom("Indexed"), clrdtIndexed);
        }
      }
      else if ((24 == igPage.DIB.BitDepth) || ((32 == igPage.DIB.BitDepth) && igPage.DIB.ColorSpace.ContainsAlpha))
      {
        // 32-bit pages with alpha are RGB here because their alpha byte is moved into the separate
        // soft mask.
        crIgColorSpace = new ImGearPDEColorSpace(new ImGearPDFAtom("DeviceRGB"));
      }
      else if (32 == igPage.DIB.BitDepth)
      {
        // 32-bit pages without alpha are taken as four-component CMYK.
        crIgColorSpace = new ImGearPDEColorSpace(new ImGearPDFAtom("DeviceCMYK"));
      }
      else
      {
        throw new ArgumentException("Only pages with bits depths 1-8, 24, 32 may be used.", "igPage");
      }
      return crIgColorSpace;
    }

    /// <summary>
    /// Width and height are in pixels; the flags and bit depth describe the stored samples, not the
    /// placement on the page.
    /// </summary>
    public static ImGearPDEImageAttrs CreatePDEImageAttrs(ImGearPage igPage)
    {
      ImGearPDEImageAttrs crIgImageAttr = new ImGearPDEImageAttrs();
      crIgImageAttr.Width = igPage.DIB.Width;
      crIgImageAttr.Height = igPage.DIB.Height;
      crIgImageAttr.Flags = ImGearPDEImageAttrFlags.External;

      // Is there a palette
      if (igPage.DIB.Palette != null)
      {
        crIgImageAttr.Flags |= ImGearPDEImageAttrFlags.IsIndexed;
      }

      // Bits per pixel
      if (8 == igPage.DIB.BitDepth || 24 == igPage.DIB.BitDepth || 32 == igPage.DIB.BitDepth)
      {
        // 8-bit indexed, 24-bit RGB and 32-bit data all use 8 bits per component.
        crIgImageAttr.BitsPerComponent = 8;
      }
      else if ((1 <= igPage.DIB.BitDepth && 7 >= igPage.DIB.BitDepth) ||
          16 == igPage.DIB.BitDepth)
      {
        // 16 passes here, but CreatePDEColorSpace throws for it, so CreatePDEImage still rejects
        // 16-bit pages.
        crIgImageAttr.BitsPerComponent = igPage.DIB.BitDepth;
      }
      else
      {
        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
          "Expected page bit depth to be in set {{1, 2, 3, 4, 5, 6, 7, 8, 16, 24, 32}}, but was {0}", igPage.DIB.BitDepth), "igPage");
      }
      return crIgImageAttr;
    }

    /// <summary>
    /// Maps the unit image square to page pixels: A and D are the drawn width and height, H and V
    /// offset it so it is centered. For a 612x792 page and a 1224x1224 image, the scale is min(0.5,
    /// 0.647) = 0.5, giving A = D = 612, H = 0 and V = 90.
    /// </summary>
    public static ImGearPDFFixedMatrix CreatePDEImageMatrix(ImGearPDFPage igPDFPage, ImGearPage igImage, bool isFitToPage)
    {
      ImGearPDFFixedMatrix matImage = new ImGearPDFFixedMatrix();
      double wScale = 1.0;
      double hScale = 1.0;
      if (isFitToPage)
      {
        // Scale image to fit in page
        wScale = hScale = Math.Min(
          (double)igPDFPage.DIB.Width / (double)igImage.DIB.Width,
          (double)igPDFPage.DIB.Height / (double)igImage.DIB.Height);
      }
      matImage.A = ImGearPDF.DoubleToFixed(igImage.DIB.Width * wScale);
      matImage.B = 0;
      matImage.C = 0;
      matImage.D = ImGearPDF.DoubleToFixed(igImage.DIB.Height * hScale);
      matImage.H = ImGearPDF.DoubleToFixed((igPDFPage.DIB.Width - (igImage.DIB.Width * wScale)) / 2d);
      matImage.V = ImGearPDF.DoubleToFixed((igPDFPage.DIB.Height - (igImage.DIB.Height * hScale)) / 2d);
      return matImage;
    }

    /// <summary>
    /// Chooses a compression filter by depth; depths with no branch (2, 3, 5, 6, 7 and 32 without
    /// alpha) get an empty array.
    /// </summary>
    public static ImGearPDEFilterArray CreatePDEFilterArray(ImGearPDFDocument igPdfDocument, ImGearPage igImage)
    {
      ImGearPDEFilterArray fltrs = new ImGearPDEFilterArray();
      // && binds tighter than ||, so this reads as 32-bit-with-alpha or any 24-bit page; both
      // produce 3-component RGB data for the DCT filter.
      if (32 == igImage.DIB.BitDepth && igImage.DIB.ColorSpace.ContainsAlpha ||
        24 == igImage.DIB.BitDepth)
      {
        ImGearPDFBasDict parms = new ImGearPDFBasDict(igPdfDocument, false, 3);
        parms.PutInt(new ImGearPDFAtom("Columns"), false, igImage.DIB.Width);
        parms.PutInt(new ImGearPDFAtom("Rows"), false, igImage.DIB.Height);
        parms.PutInt(new ImGearPDFAtom("Colors"), false, 3);
        ImGearPDEFilterSpec fltrspec = new ImGearPDEFilterSpec();
        fltrspec.Name = new ImGearPDFAtom("DCTDecode");
        fltrspec.DecodeParams = parms;
        fltrspec.EncodeParams = parms;
        fltrs.AddSpec(fltrspec);
      }
      else if (8 == igImage.DIB.BitDepth)
      {
        ImGearPDEFilterSpec fltrspec = new ImGearPDEFilterSpec();
        fltrspec.Name = new ImGearPDFAtom("LZWDecode");
        fltrs.AddSpec(fltrspec);
      }
      else if (4 == igImage.DIB.BitDepth)
      {
        ImGearPDEFilterSpec fltrspec = new ImGearPDEFilterSpec();
        fltrspec.Name = new ImGearPDFAtom("FlateDecode");
        fltrs.AddSpec(fltrspec);
      }
      else if (1 == igImage.DIB.BitDepth)
      {
        ImGearPDFBasDict parms = new ImGearPDFBasDict(igPdfDocument, false, 2);
        // K of -1 selects CCITT Group 4 encoding, which needs the row width in Columns.
        parms.PutInt(new ImGearPDFAtom("K"), false, -1);
        parms.PutInt(new ImGearPDFAtom("Columns"), false, igImage.DIB.Width);
        ImGearPDEFilterSpec fltrspec = new ImGearPDEFilterSpec();
        fltrspec.Name = new ImGearPDFAtom("CCITTFaxDecode");
        fltrspec.DecodeParams = parms;
        fltrspec.EncodeParams = parms;
        fltrs.AddSpec(fltrspec);
      }
      return fltrs;
    }

    /// <summary>
    /// Returns an image the caller owns and must dispose; if any step throws, the partly built
    /// image is disposed before the exception is rethrown.
    /// </summary>
    public static ImGearPDEImage CreatePDEImage(ImGearPDFPage igPDFPage, ImGearPage igImage)
    {
      ImGearPDEImage crIgImage = null;
      try
      {
        byte[] pixels = null, softMask = null;
        CreatePDEImagePixelData(igImage, out pixels, out softMask);

        using (ImGearPDEColorSpace iclrsp = CreatePDEColorSpace(igImage))
        {
          ImGearPDEImageAttrs attr = CreatePDEImageAttrs(igImage);

          ImGearPDFFixedMatrix mat = CreatePDEImageMatrix(igPDFPage, igImage, true);

          ImGearPDEFilterArray fltrs = CreatePDEFilterArray((ImGearPDFDocument)igPDFPage.Document, igImage);

          crIgImage = new ImGearPDEImage(attr, mat, ImGearPDEImageDataFlags.None, iclrsp, null, fltrs, null, pixels);
          if (32 == igImage.DIB.BitDepth &&
            igImage.DIB.ColorSpace.ContainsAlpha)
          {
            using (ImGearPDEColorSpace iclrsGray = new ImGearPDEColorSpace(new ImGearPDFAtom("DeviceGray")))
            {
              ImGearPDEFilterSpec fltrspec = new ImGearPDEFilterSpec();
              fltrspec.Name = new ImGearPDFAtom("FlateDecode");
              ImGearPDEFilterArray fltrsSoftMask = new ImGearPDEFilterArray();
              fltrsSoftMask.AddSpec(fltrspec);
              // The soft mask reuses the color image's attributes and matrix so it lines up pixel
              // for pixel, with one DeviceGray byte per pixel compressed with Flate.
              using (ImGearPDEImage imgSoftMask = new ImGearPDEImage(attr, mat, ImGearPDEImageDataFlags.None, iclrsGray, null, fltrsSoftMask, null, softMask))
              {
                crIgImage.SetSoftMask(imgSoftMask);
              }
            }
          }
        }
      }
      catch
      {
        if (crIgImage != null)
        {
          crIgImage.Dispose();
        }
        throw;
      }
      return crIgImage;
    }

    public static void AddImageToPdfDocument(ImGearPDFDocument igPDFDocument, string imageFilePath, int imagePageIndex)
    {
      using (Stream imageStream = new FileStream(imageFilePath, FileMode.Open, FileAccess.Read))
      {
        // Only the single page at imagePageIndex is loaded, so it becomes Pages[0] below.
        using (ImGearDocument igImageDocument = ImGearFileFormats.LoadDocument(imageStream, imagePageIndex, 1))
        {
          List<int> pdfPagesWithErrors = new List<int>();
          // One-based counter, used only to name failing pages in the final exception.
          int pdfPageIndex = 1;
          ImGearPage igPage = igImageDocument.Pages[0];
          foreach (ImGearPDFPage igPDFPage in igPDFDocument.Pages)
          {
            try
            {
              using (ImGearPDEContent igContent = igPDFPage.GetContent())
              {
                using (ImGearPDEImage igPDEImage = CreatePDEImage(igPDFPage, igPage))
                {
                  igContent.AddElement(0x7fffffff - 1, igPDEImage);
                  // Writes the edited content back to the page before its cached rendering is
                  // dropped.
                  igPDFPage.SetContent();
                  igPDFPage.ResetDisplayCache();
                }
              }
            }
            catch
            {
              // A failing page is recorded and skipped so the remaining pages are still processed.
              pdfPagesWithErrors.Add(pdfPageIndex);
            }
            finally
            {
              // Runs on success and failure so every GetContent is paired with a release and the
              // page counter always advances.
              igPDFPage.ReleaseContent();
              pdfPageIndex++;
            }
          }

          if (pdfPagesWithErrors.Count > 0)
          {
            // Reports all failed pages at once, e.g. "Errors were encountered processing the
            // following pages: 1, 3".
            throw new ApplicationException("Errors were encountered processing the following pages: " + String.Join(", ", pdfPagesWithErrors));
          }
        }
      }
    }
  }
}
