/*
 * Converts a PDF's images and path colors into the color space of the output-intent ICC profile,
 * then records that profile as the document's output intent and marks the preflight report as
 * fixed. C either walks every page, calling itself once per page index, or handles one page. The
 * processingAllPages field is shared between those calls so that the output intent and report
 * entry are written once, after the last page. For each non-target image, the pixels are
 * re-encoded as zlib data using the Compress and Adler32 helpers. Path fill and stroke colors are
 * rebuilt through CreateColorSpec and ConvertColor.
 */
namespace A
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.IO.Compression;
  using ImageGear.Core;
  using ImageGear.Formats.PDF;
  using ImageGear.Processing;
  /// <summary>
  /// Preflight fixer whose public entry point is C; all other instance members serve it.
  /// </summary>
  internal sealed class EQC : DQC
  {
    /// <summary>
    /// Holds the matrix of the image most recently converted; it is overwritten for each image.
    /// </summary>
    private ImGearPDFFixedMatrix imageMatrix;
    /// <summary>
    /// True only while C loops over all pages, so the per-page calls skip the output-intent step;
    /// the finally block resets it even if a page throws.
    /// </summary>
    private bool processingAllPages;

    #region Constructors
    public EQC()
    {
    }
    #endregion

    #region Non-public methods

    /// <summary>
    /// Maps the profile's color space to the PDF space name, using the same three branches as
    /// GetComponentCount: CMYK, gray, or the default name for anything else.
    /// </summary>
    private string GetColorSpaceName(ImGearPDFPreflightConvertOptions options)
    {
      string name = DVC.B(779);
      if (options.OutputIntentColorProfile.ColorSpace == ImGearColorSpaceIDs.SPACE_CMYK)
      {
        name = DVC.B(29);
      }
      else if (options.OutputIntentColorProfile.ColorSpace == ImGearColorSpaceIDs.SPACE_GRAY)
      {
        name = DVC.B(758);
      }

      return name;
    }

    /// <summary>
    /// Gives the channel count written into the ICC stream: 4 for CMYK, 1 for gray, and 3 for any
    /// other space, matching GetColorSpaceName.
    /// </summary>
    private int GetComponentCount(ImGearPDFPreflightConvertOptions options)
    {
      int count = 3;
      if (options.OutputIntentColorProfile.ColorSpace == ImGearColorSpaceIDs.SPACE_CMYK)
      {
        count = 4;
      }
      else if (options.OutputIntentColorProfile.ColorSpace == ImGearColorSpaceIDs.SPACE_GRAY)
      {
        count = 1;
      }

      return count;
    }

    /// <summary>
    /// Does nothing when no output-intent profile is set, so neither the pages, the document root
    /// nor the report change in that case.
    /// </summary>
    public override void C(ImGearPDFPreflightReport report, ImGearPDFDocument document, ImGearPDFPreflightConvertOptions options, int pageIndex)
    {
      ImGearPDFPage page;
      ImGearPDEContent content;
      ImGearPDEImage image;
      ImGearPDEFilterArray filterArray;
      ImGearPDEPath path;
      ImGearPDEGraphicState graphicState;
      ImGearPDFAtom outputIntentsKey;
      ImGearPDFBasArray outputIntents;

      if (options.OutputIntentColorProfile == null)
      {
        return;
      }

      // A negative page index means every page; the output intent and the report entry are
      // then written once, after the last page, not by each page's call.
      if (pageIndex < 0)
      {
        processingAllPages = true;
        try
        {
          for (int index = 0; index < document.Pages.Count; index++)
          {
            this.C(report, document, options, index);
          }
        }
        finally
        {
          processingAllPages = false;
        }
      }
      else
      {
        page = ((ImGearPDFPage)document.Pages[pageIndex]);
        content = page.GetContent();

        // Each element is disposed at the end of its iteration, so the image and path casts must
        // not be kept past it.
        for (int elementIndex = 0; elementIndex < content.ElementCount; elementIndex++)
        {
          using (ImGearPDEElement element = content.GetElement(elementIndex))
          {
            if (element.Type == ImGearPDEType.IMAGE)
            {
              image = ((ImGearPDEImage)element);
              using (ImGearPDEColorSpace colorSpace = image.GetColorSpace())
              {
                // Images already in the target space, and most one-component images (see
                // IsTargetColorSpace), are left untouched.
                if (!IsTargetColorSpace(colorSpace, options))
                {
                  ImGearPage imagePage = image.ToImGearPage();
                  this.imageMatrix = image.GetMatrix();
                  int bytesPerPixel;
                  ImGearColorSpace imageColorSpace = imagePage.DIB.ColorSpace;
                  if (imageColorSpace.Value == ImGearColorSpaceIDs.SPACE_GRAY)
                  {
                    // Gray images below 8 bits go through a mapped palette first, so the second
                    // conversion always starts from an 8-bit-addressable form.
                    if (imagePage.DIB.BitDepth < 8)
                    {
                      ImGearRasterProcessing.ConvertColorSpace((ImGearRasterPage)imagePage, new ImGearColorSpace(ImGearColorSpaceIDs.SPACE_MAPPED));
                    }
                  }

                  ImGearRasterProcessing.ConvertColorSpace((ImGearRasterPage)imagePage, new ImGearColorSpace(options.OutputIntentColorProfile.ColorSpace));

                  // Derived from the converted bitmap. For example, a 32-bit CMYK result gives 4
                  // bytes per pixel, and a 100×50 image then needs a 20,000-byte buffer.
                  bytesPerPixel = imagePage.DIB.BitDepth / 8;
                  byte[] pixels = new byte[imagePage.DIB.Height * imagePage.DIB.Width * bytesPerPixel];
                  int pixelIndex = 0;
                  for (int row = 0; row < imagePage.DIB.Height; row++)
                  {
                    ImGearArrayRef raster = imagePage.DIB.GetRaster(row);
                    // Only Width × bytesPerPixel bytes are copied from each row, starting at
                    // raster.Offset, so the pixel buffer is packed with no per-row padding.
                    for (int column = 0; column < imagePage.DIB.Width * bytesPerPixel; column++)
                    {
                      pixels[pixelIndex++] = ((byte[])raster.Content)[raster.Offset + column];
                    }
                  }

                  filterArray = image.GetFilterArray();

                  // The image dictionary is updated to the target space name and the
                  // post-conversion bits per channel so that it describes the new data.
                  image.GetDictionary().PutName(new ImGearPDFAtom(DVC.B(1083)), false, new ImGearPDFAtom(this.GetColorSpaceName(options)));
                  image.GetDictionary().PutInt(new ImGearPDFAtom(DVC.B(1104)), false, imagePage.DIB.BitsPerChannel);

                  byte[] compressed = Compress(pixels);
                  byte[] encoded = new byte[compressed.Length + 6];
                  // The 0x78 0x9C zlib header is prepended because DeflateStream writes raw
                  // deflate data only; the stream is then marked with the filter name set below.
                  // The Adler-32 trailer of the uncompressed data is appended big-endian.
                  encoded[0] = 0x78;
                  encoded[1] = 0x9c;
                  compressed.CopyTo(encoded, 2);
                  // The checksum covers the uncompressed pixels, not the deflated bytes, as the
                  // zlib trailer requires.
                  uint checksum = Adler32(pixels);
                  encoded[encoded.Length - 4] = (byte)(checksum >> 24);
                  encoded[encoded.Length - 3] = (byte)(checksum >> 16);
                  encoded[encoded.Length - 2] = (byte)(checksum >> 8);
                  encoded[encoded.Length - 1] = (byte)checksum;

                  // ENCODED tells the image that these bytes are already filtered, so they are
                  // stored as given.
                  image.SetData(ImGearPDEImageDataFlags.ENCODED, encoded);

                  image.GetDictionary().PutName(new ImGearPDFAtom(DVC.B(4689)), false, new ImGearPDFAtom(DVC.B(935)));
                }
              }
            }

            // Paths are handled independently of images; an element is never both, so at most one
            // branch runs.
            if (element.Type == ImGearPDEType.PATH)
            {
              ImGearPDFAtom targetName = new ImGearPDFAtom(this.GetColorSpaceName(options));
              path = ((ImGearPDEPath)element);
              graphicState = path.GetGState();

              // Colors in the space named DVC.B(758), which GetColorSpaceName returns for gray
              // targets, are kept as they are even when the target is not gray.
              if (graphicState.FillColorSpec.Space.Name.String != DVC.B(758))
              {
                if (graphicState.FillColorSpec.Space.Name.String != targetName.String)
                {
                  // CMYK and RGB values are converted to the target device space; other source
                  // spaces keep their original component values under the new space name.
                  graphicState.FillColorSpec = this.CreateColorSpec(targetName, graphicState.FillColorSpec.Value.Color, graphicState.FillColorSpec.Space.Name.String);
                }
              }

              if (graphicState.StrokeColorSpec.Space.Name.String != DVC.B(758))
              {
                if (graphicState.StrokeColorSpec.Space.Name.String != targetName.String)
                {
                  graphicState.StrokeColorSpec = this.CreateColorSpec(targetName, graphicState.StrokeColorSpec.Value.Color, graphicState.StrokeColorSpec.Space.Name.String);
                }
              }

              // The edited graphic state is written back explicitly; changing the local copy alone
              // is not relied on.
              path.SetGState(graphicState);
            }
          }
        }

        // The edited content must be written back with SetContent before ReleaseContent, or the
        // changes to this page are dropped.
        page.SetContent();

        page.ReleaseContent();
      }

      // Per-page calls made from the all-pages loop stop here; only the outer call, or a
      // single-page call, reaches the output-intent step.
      if (processingAllPages)
      {
        return;
      }

      // ...finally add the output intent to the pdf
      using (ImGearPDFBasDict root = document.GetRoot())
      {
        outputIntentsKey = new ImGearPDFAtom(DVC.B(4702));
        // Any existing output-intents entry is removed, so the root ends up holding only the newly
        // built array.
        if (root.Known(outputIntentsKey))
        {
          outputIntents = this.CreateOutputIntents(document, options);
          root.Remove(outputIntentsKey);
        }
        else
        {
          outputIntents = this.CreateOutputIntents(document, options);
        }

        root.Put(outputIntentsKey, outputIntents);
      }

      report.Code = ImGearPDFPreflightReportCodes.SUCCESS;
      report.Status = ImGearPDFPreflightStatusCode.Fixed;

      // A child report entry built from the same code and status is added to report.E for this
      // fix.
      ImGearPDFPreflightReport fixedReport = new ImGearPDFPreflightReport(report.Code, report.Status, DQC.A, 0);
      {
        report.E.Add(fixedReport);
      }
    }

    /// <summary>
    /// Starts from the original component values. It converts only CMYK-to-RGB, CMYK-to-gray,
    /// RGB-to-CMYK and RGB-to-gray; every other pair keeps the values unchanged under the new space
    /// name.
    /// </summary>
    private ImGearPDEColorSpec CreateColorSpec(ImGearPDFAtom spaceName, int[] color, string sourceSpaceName)
    {
      ImGearPDEColorSpec colorSpec = new ImGearPDEColorSpec();
      colorSpec.Space = new ImGearPDEColorSpace(spaceName);
      ORC colorValue = new ORC();
      colorValue.A = color;

      if (sourceSpaceName == DVC.B(29))
      {
        if (spaceName.String == DVC.B(779))
        {
          colorValue.A = this.ConvertColor(color, ImGearColorSpaceIDs.SPACE_CMYK, ImGearColorSpaceIDs.SPACE_RGB);
        }
        else if (spaceName.String == DVC.B(758))
        {
          colorValue.A = this.ConvertColor(color, ImGearColorSpaceIDs.SPACE_CMYK, ImGearColorSpaceIDs.SPACE_GRAY);
        }
      }
      else if (sourceSpaceName == DVC.B(779))
      {
        if (spaceName.String == DVC.B(29))
        {
          colorValue.A = this.ConvertColor(color, ImGearColorSpaceIDs.SPACE_RGB, ImGearColorSpaceIDs.SPACE_CMYK);
        }
        else if (spaceName.String == DVC.B(758))
        {
          colorValue.A = this.ConvertColor(color, ImGearColorSpaceIDs.SPACE_RGB, ImGearColorSpaceIDs.SPACE_GRAY);
        }
      }

      colorSpec.Value = new ImGearPDEColorValue(colorValue);

      return colorSpec;
    }

    /// <summary>
    /// Compress the data using the ZLIB deflate method
    /// </summary>
    private static byte[] Compress(byte[] data)
    {
      // The DeflateStream must be disposed before ToArray so that its final block is flushed into
      // the memory stream.
      using (MemoryStream deflateds = new MemoryStream())
      {
        using (DeflateStream dcds = new DeflateStream(deflateds, CompressionMode.Compress))
        {
          dcds.Write(data, 0, data.Length);
        }

        return deflateds.ToArray();
      }
    }

    /// <summary>
    /// Standard Adler-32 with modulus 65521. For input {1, 2}: a goes 1→2→4 and b goes 0→2→6,
    /// giving (6 &lt;&lt; 16) | 4 = 0x00060004.
    /// </summary>
    private static uint Adler32(byte[] data)
    {
      uint a = 1;
      uint b = 0;
      foreach (byte value in data)
      {
        a = (a + value) % 65521;
        b = (b + a) % 65521;
      }

      return (b << 16) | a;
    }

    /// <summary>
    /// Decompress ZLIB data.
    /// </summary>
    public static byte[] H(byte[] data)
    {
      // Arbitrary limit on expansion, to prevent memory errors
      byte[] buffer = new byte[25000000];
      int total = 0;

      using (MemoryStream instrm = new MemoryStream(data))
      using (DeflateStream dstrm = new DeflateStream(instrm, CompressionMode.Decompress))
      {
        int size;

        // Decompress all
        while (total < buffer.Length && (size = dstrm.Read(buffer, total, buffer.Length - total)) > 0)
        {
          total += size;
        }
      }

      Array.Resize(ref buffer, total);

      // Return decompressed data array
      return buffer;
    }

    /// <summary>
    /// Wraps the profile bytes in a PDF stream tagged with the component count, then builds a
    /// single dictionary that refers to that stream and puts it into a one-element array.
    /// </summary>
    private ImGearPDFBasArray CreateOutputIntents(ImGearPDFDocument document, ImGearPDFPreflightConvertOptions options)
    {
      ImGearPDFStream ICCPDFStream = new ImGearPDFStream(options.OutputIntentColorProfile.ProfileData);
      ImGearPDFBasStream ICCPDFBasStream = new ImGearPDFBasStream(document.PDFDoc, ICCPDFStream);
      ImGearPDFBasDict ICCPDFBasDict = ICCPDFBasStream.Dict;
      ICCPDFBasDict.PutInt(new ImGearPDFAtom(DVC.B(2349)), false, this.GetComponentCount(options));
      ImGearPDFBasArray GDictArray = new ImGearPDFBasArray(document, false, 1);

      ImGearPDFBasDict GDict = new ImGearPDFBasDict(document, false, 3);
      GDict.Put(new ImGearPDFAtom(DVC.B(3184)), new ImGearPDFBasName(document.PDFDoc, false, new ImGearPDFAtom(DVC.B(4729))));
      GDict.Put(new ImGearPDFAtom(DVC.B(2299)), new ImGearPDFBasName(document.PDFDoc, false, new ImGearPDFAtom(DVC.B(4748))));

      GDict.Put(new ImGearPDFAtom(DVC.B(4773)), new ImGearPDFBasString(document.PDFDoc, false, ""));
      GDict.Put(new ImGearPDFAtom(DVC.B(4804)), new ImGearPDFBasString(document.PDFDoc, false, DVC.B(4855)));
      GDict.Put(new ImGearPDFAtom(DVC.B(4868)), new ImGearPDFBasString(document.PDFDoc, false, options.OutputIntentColorProfile.C));
      GDict.Put(new ImGearPDFAtom(DVC.B(4877)), new ImGearPDFBasString(document.PDFDoc, false, DVC.B(4902)));

      GDict.Put(new ImGearPDFAtom(DVC.B(4943)), ICCPDFBasStream);

      GDictArray.Put(0, GDict);

      // The local dictionary and stream wrappers are disposed after being placed in the array;
      // only the array is handed back to C.
      GDict.Dispose();
      ICCPDFBasDict.Dispose();
      ICCPDFBasStream.Dispose();
      ICCPDFStream.Dispose();

      return GDictArray;
    }

    /// <summary>
    /// Any one-component space not named DVC.B(14) counts as already matching, whatever the target
    /// is. Spaces named DVC.B(14) are judged by their base name, and all others by their own name.
    /// </summary>
    private bool IsTargetColorSpace(ImGearPDEColorSpace colorSpace, ImGearPDFPreflightConvertOptions options)
    {
      if (colorSpace.ColorComponents == 1)
      {
        if (colorSpace.Name.String != DVC.B(14))
        {
          return true;
        }
      }

      if (colorSpace.Name.String == DVC.B(14))
      {
        return colorSpace.BaseName.String == this.GetColorSpaceName(options);
      }
      else
      {
        return colorSpace.Name.String == this.GetColorSpaceName(options);
      }
    }

    /// <summary>
    /// Converts one color given as PDF fixed-point components by scaling each to a byte. For
    /// example, fixed 0.5 becomes 127, because 127.5 is truncated.
    /// </summary>
    private int[] ConvertColor(int[] color, ImGearColorSpaceIDs sourceSpace, ImGearColorSpaceIDs destSpace)
    {
      ImGearColorSpace sourceColorSpace = new ImGearColorSpace(sourceSpace);
      ImGearColorSpace destColorSpace = new ImGearColorSpace(destSpace);

      int[] sourceDepths = new int[sourceColorSpace.ColorChannelCount];
      byte[] sourceBytes = new byte[sourceColorSpace.ColorChannelCount];
      for (int channel = 0; channel < sourceDepths.Length; channel++)
      {
        sourceDepths[channel] = 8;
        double value = ImGearPDF.FixedToDouble(color[channel]);
        sourceBytes[channel] = (byte)(value * (0xFF));
      }

      System.Array sourceArray = sourceBytes;
      ImGearArrayRef sourceRaster = new ImGearArrayRef(sourceArray, 0);

      int[] destDepths = new int[destColorSpace.ColorChannelCount];
      byte[] destBytes = new byte[destColorSpace.ColorChannelCount];
      for (int channel = 0; channel < destDepths.Length; channel++)
      {
        destDepths[channel] = 8;
        destBytes[channel] = 0x00;
      }
      System.Array destArray = destBytes;
      ImGearArrayRef destRaster = new ImGearArrayRef(destArray, 0);

      // The buffers hold one pixel at 8 bits per channel, and PQ.D builds the transform that
      // converts it from sourceBytes into destBytes.
      PQ.NQ transferOptions = new PQ.NQ();
      transferOptions.B = false;

      LR transform = (LR)PQ.D(sourceColorSpace, null, sourceDepths, destColorSpace, destDepths, transferOptions, default(SQ.QQ));
      transform.Q(sourceRaster, destRaster, 1);

      // ...now read back the output values from the destination array
      int[] result = new int[7];
      destBytes = (byte[])destRaster.Content;
      for (int channel = 0; channel < destDepths.Length; channel++)
      {
        double value = (destBytes[channel]) / (double)(0xFF);
        result[channel] = ImGearPDF.DoubleToFixed(value);
      }

      return result;
    }
    #endregion
  }
}
