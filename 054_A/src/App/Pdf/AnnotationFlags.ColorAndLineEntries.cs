/*
 * Converts between PDF dictionary entries and ART XML markup values: colors, opacity, line width
 * and dash style, and rotation. It also builds an embedded RGB image from a page bitmap and a text
 * record of inverted view matrices. Readers fall back to defaults when a key is absent. Writers
 * store 0..255 values as fixed-point fractions of 255 and often omit default values, so that a
 * later read gives back the same result. Dash styles are numbered 0 to 10, and ReadLineStyle and
 * GetDashPattern hold the same table in opposite directions, so the two must be changed together.
 * Several keys are shared: the es key holds fill color, a line's color and a group's color
 * components, and GO carries orientation for ReadIntEntry, WriteIntEntry and WriteEnumEntry.
 */
using System;
using ImageGear.ART.XML;
using ImageGear.Core;
using ImageGear.Formats.PDF;

namespace App.Pdf {
internal partial class AnnotationFlags : ImGearPDFObject { 
  /// <summary>
  /// Wraps value in a new PDF string created on document and stores it under the Gk key; the local
  /// string handle is disposed right after Put.
  /// </summary>
  private void WriteStringEntry(ImGearPDFBasDict dict, string value) { 
    ImGearPDFBasString str = new ImGearPDFBasString(document, false, value); 
    dict.Put(new ImGearPDFAtom(ResourceStrings.Gk()), str); 
    str.Dispose(); 
  } 
  /// <summary>
  /// Returns 255 when the fW entry is absent; otherwise it scales the stored 0..1 number by 255 and
  /// truncates it, e.g. 0.5 gives 127 and 1.2 is capped at 255. Any entry that is not fixed is cast
  /// to an integer object, so the entry must be one of those two types.
  /// </summary>
  private int ReadAlphaValue(ImGearPDFBasDict dict) { 
    int alpha = 255; 
    if (dict.Known(new ImGearPDFAtom(ResourceStrings.fW()))) { 
      ImGearPDFBasObj obj = dict.Get(new ImGearPDFAtom(ResourceStrings.fW())); 
      double value = 0; 
      if (obj is ImGearPDFBasFixed) { 
        value = ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)obj).Value); 
      } else { 
        value = ((ImGearPDFBasInt)obj).Value; 
      } 
      alpha = (int)(255 * value); 
      if (alpha > 255) { 
        alpha = 255; 
      } 
      obj.Dispose(); 
    } 
    return alpha; 
  } 
  /// <summary>
  /// Inverse of ReadAlphaValue: stores alpha / 255 as a fixed-point number, e.g. 255 becomes 1.0
  /// and reads back as 255.
  /// </summary>
  private void WriteAlphaValue(ImGearPDFBasDict dict, int alpha) { 
    dict.PutFixed(new ImGearPDFAtom(ResourceStrings.fW()), false, ImGearPDF.DoubleToFixed(alpha / 255.0)); 
  } 
  private float Square(float value) { 
    return value * value; 
  } 
  /// <summary>
  /// Uses only the 3x3 block held in elements 0-2, 4-6 and 8-10, expanding along elements 0, 4 and
  /// 8; the translation in 12-14 does not affect it. An identity block gives 1 * 1 - 0 + 0 = 1.
  /// </summary>
  private float Determinant4(float[] m) { 
    float minor0 = m[5] * m[10] - m[6] * m[9]; 
    float minor1 = m[1] * m[10] - m[2] * m[9]; 
    float minor2 = m[1] * m[6] - m[2] * m[5]; 
    return m[0] * minor0 - m[4] * minor1 + m[8] * minor2; 
  } 
  /// <summary>
  /// Each entry of the 3x3 part is a signed 2x2 minor of the input divided by the determinant, so the result
  /// changes whenever the determinant does. Input and output are both 16-element arrays in the
  /// layout built by BuildTransformString.
  /// </summary>
  private float[] InvertMatrix4(float[] m) { 
    // A zero determinant makes this float division produce infinity, so the result then holds
    // infinite or NaN entries instead of throwing.
    float det = 1 / Determinant4(m); 
    float[] result = new float[16]; 
    result[0] = det * (m[5] * m[10] - m[6] * m[9]); 
    result[1] = -det * (m[1] * m[10] - m[2] * m[9]); 
    result[2] = det * (m[1] * m[6] - m[2] * m[5]); 
    // Elements 3, 7 and 11 are set to zero and element 15 to one, so the result keeps the affine
    // layout of the input.
    result[3] = 0; 
    result[4] = -det * (m[4] * m[10] - m[6] * m[8]); 
    result[5] = det * (m[0] * m[10] - m[2] * m[8]); 
    result[6] = -det * (m[0] * m[6] - m[2] * m[4]); 
    result[7] = 0; 
    result[8] = det * (m[4] * m[9] - m[5] * m[8]); 
    result[9] = -det * (m[0] * m[9] - m[1] * m[8]); 
    result[10] = det * (m[0] * m[5] - m[1] * m[4]); 
    result[11] = 0; 
    // The inverse translation is the input translation run through the inverted 3x3 block and
    // negated. For example, an identity block with translation (5, 0, 0) gives (-5, 0, 0).
    result[12] = -(m[12] * result[0] + m[13] * result[4] + m[14] * result[8]); 
    result[13] = -(m[12] * result[1] + m[13] * result[5] + m[14] * result[9]); 
    result[14] = -(m[12] * result[2] + m[13] * result[6] + m[14] * result[10]); 
    result[15] = 1; 
    return result; 
  } 
  /// <summary>
  /// Starts from ResourceStrings.K() and appends one record for each entry of the GL array that has
  /// both a Gl string and a 12-number GM matrix. Each record holds the name, the 16 inverted matrix
  /// values, and the red, green, blue and reserved bytes of color, separated by FQ and ended by P.
  /// Entries without both keys, or with a matrix of another length, add nothing. With no dictionary
  /// or no GL entry, the starting string is returned as is.
  /// </summary>
  private string BuildTransformString(ImGearPDFBasStream stream, IImGearRGBQuad color) { 
    string result = ResourceStrings.K(); 
    ImGearPDFBasDict dict = stream.Dict; 
    if ((null != dict) && 
        dict.Known(new ImGearPDFAtom(ResourceStrings.GL()))) { 
      ImGearPDFBasArray views = (ImGearPDFBasArray)dict.Get( 
          new ImGearPDFAtom(ResourceStrings.GL())); 
      for (int i = 0; i < views.Length; i++) { 
        ImGearPDFBasDict view = (ImGearPDFBasDict)views.Get((uint)i); 
        if (view.Known(new ImGearPDFAtom(ResourceStrings.Gl())) && 
            view.Known(new ImGearPDFAtom(ResourceStrings.GM()))) { 
          ImGearPDFBasString name = (ImGearPDFBasString)view.Get( 
              new ImGearPDFAtom(ResourceStrings.Gl())); 
          ImGearPDFBasArray matrix = (ImGearPDFBasArray)view.Get( 
              new ImGearPDFAtom(ResourceStrings.GM())); 
          if (12 == matrix.Length) { 
            result += name.Value + ResourceStrings.FQ(); 
            // Slot 15 is set to one, and slots 3, 7 and 11 are left at zero, so the array forms
            // the affine layout that Determinant4 and InvertMatrix4 expect.
            float[] values = new float[16]; 
            values[15] = 1; 
            // Packs the 12 numbers three at a time into groups of four slots. After every third
            // source the target skips one slot, so sources 0-2 land in 0-2, 3-5 in 4-6, 6-8 in
            // 8-10 and 9-11 in 12-14. Each matrix entry must be a fixed-point number for the cast
            // to succeed.
            for (int target = 0, source = 0; source < 12; source++) { 
              ImGearPDFBasFixed entry = (ImGearPDFBasFixed)matrix.Get((uint)source); 
              values[target] = (float) 
                  ImGearPDF.FixedToDouble(entry.Value); 
              if (0 == ((1 + source) % 3)) { 
                target++; 
              } 
              target++; 
            } 
            // Negates the first and third triples (slots 0-2 and 8-10) before inversion; the
            // second triple and the translation keep their sign.
            for (int k = 0; k < 3; k++) { 
              values[k] = -values[k]; 
              values[k + 8] = -values[k + 8]; 
            } 
            values = InvertMatrix4(values); 
            foreach (float value in values) { 
              // Invariant culture keeps a dot as the decimal separator whatever the thread culture
              // is.
              result += value.ToString( 
                  System.Globalization.CultureInfo.InvariantCulture) + ResourceStrings.FQ(); 
            } 
            result +=  
                color.Red.ToString() + ResourceStrings.FQ() +  
                color.Green.ToString() + ResourceStrings.FQ() +  
                color.Blue.ToString() + ResourceStrings.FQ() +  
                color.Reserved.ToString() + ResourceStrings.P(); 
          } 
        } 
      } 
    } 
    return result; 
  } 
  /// <summary>
  /// Looks only one level down: when dict holds a Gm dictionary, that dictionary's color group is
  /// read into color; otherwise color is left as it was.
  /// </summary>
  private void ReadNestedColor(ImGearPDFBasDict dict, IImGearRGBQuad color) { 
    if (dict.Known(new ImGearPDFAtom( 
            ResourceStrings.Gm()))) { 
      ImGearPDFBasDict nested = (ImGearPDFBasDict)dict.Get( 
          new ImGearPDFAtom(ResourceStrings.Gm())); 
      ReadColorSpace(nested, color); 
    } 
  } 
  /// <summary>
  /// Fills color from the three es components inside the GN group. A group whose Gn string differs
  /// from BI(), the same name CreateImage uses for its color space, is skipped; a group with no Gn
  /// entry is still read. An es array of any length other than 3 changes nothing.
  /// </summary>
  private void ReadColorSpace(ImGearPDFBasDict dict, IImGearRGBQuad color) { 
    if (dict.Known(new ImGearPDFAtom(ResourceStrings.GN()))) { 
      ImGearPDFBasDict group = (ImGearPDFBasDict)dict.Get( 
          new ImGearPDFAtom(ResourceStrings.GN())); 
      if (group.Known(new ImGearPDFAtom(ResourceStrings.Gn())) && 
          (((ImGearPDFBasString)group.Get( 
                 new ImGearPDFAtom(ResourceStrings.Gn()))).Value != 
           ResourceStrings.BI())) { 
        return; 
      } 
      if (group.Known(new ImGearPDFAtom(ResourceStrings.es()))) { 
        ImGearPDFBasArray components = (ImGearPDFBasArray)group.Get( 
            new ImGearPDFAtom(ResourceStrings.es())); 
        if (3 == components.Length) { 
          // Only the type of the first component is checked, so all three components must share
          // that type for the casts to work.
          if (components.Get(0).Type == ImGearPDFBasicType.FIXED) { 
            ImGearPDFBasFixed red = (ImGearPDFBasFixed)components.Get(0); 
            ImGearPDFBasFixed green = (ImGearPDFBasFixed)components.Get(1); 
            ImGearPDFBasFixed blue = (ImGearPDFBasFixed)components.Get(2); 
            // Fixed components are scaled by 255 and truncated, e.g. 0.5 gives 127; Reserved is
            // set to 255 in both branches.
            color.Red = (byte)(255 * ImGearPDF.FixedToDouble(red.Value)); 
            color.Green = (byte)(255 * ImGearPDF.FixedToDouble(green.Value)); 
            color.Blue = (byte)(255 * ImGearPDF.FixedToDouble(blue.Value)); 
            color.Reserved = 255; 
          } else { 
            ImGearPDFBasInt redInt = (ImGearPDFBasInt)components.Get(0); 
            ImGearPDFBasInt greenInt = (ImGearPDFBasInt)components.Get(1); 
            ImGearPDFBasInt blueInt = (ImGearPDFBasInt)components.Get(2); 
            // Integer components are multiplied by 255 directly, so only 0 and 1 map to the ends
            // of the byte range (0 and 255).
            color.Red = (byte)(255 * redInt.Value); 
            color.Green = (byte)(255 * greenInt.Value); 
            color.Blue = (byte)(255 * blueInt.Value); 
            color.Reserved = 255; 
          } 
        } 
      } 
    } 
  } 
  /// <summary>
  /// Copies the page bitmap row by row into one tightly packed buffer of width * 3 bytes per row,
  /// so any bytes a raster row has past that length are left out. This relies on three bytes per
  /// pixel, and CreateImage calls it only for RGB pages.
  /// </summary>
  private byte[] GetPageRgbBytes(ImGearPage page) { 
    ImGearDIB dib = page.DIB; 
    int stride = dib.Width * 3; 
    byte[] bytes = new byte[stride * dib.Height]; 
    for (int row = 0; row < dib.Height; row++) { 
      ImGearArrayRef raster = dib.GetRaster(row); 
      Array.Copy((byte[])raster.Content, raster.Offset, bytes, row * stride, stride); 
    } 
    return bytes; 
  } 
  /// <summary>
  /// Returns null for pages that are not RGB. Otherwise it wraps the page pixels as an external
  /// image with 8 bits per component in the BI() color space, with the eR and BN filters added in
  /// that order, placed by its matrix to fill rect.
  /// </summary>
  private ImGearPDEImage CreateImage( 
      ImGearPage page, 
      ImGearPDFFixedRect rect) { 
    ImGearDIB dib = page.DIB; 
    if (dib.ColorSpace.Value != 
        ImGearColorSpaceIDs.RGB) { 
      return null; 
    } 
    byte[] data = GetPageRgbBytes(page); 
    if (null == data) { 
      return null; 
    } 
    ImGearPDEColorSpace colorSpace = new ImGearPDEColorSpace( 
        new ImGearPDFAtom(ResourceStrings.BI())); 
    ImGearPDEFilterSpec firstFilter = new ImGearPDEFilterSpec(); 
    firstFilter.Name = new ImGearPDFAtom(ResourceStrings.eR()); 
    ImGearPDEFilterArray filters = new ImGearPDEFilterArray(); 
    filters.AddSpec(firstFilter); 
    ImGearPDEFilterSpec secondFilter = new ImGearPDEFilterSpec(); 
    secondFilter.Name = new ImGearPDFAtom(ResourceStrings.BN()); 
    filters.AddSpec(secondFilter); 
    ImGearPDEImageAttrs attrs = new ImGearPDEImageAttrs(); 
    attrs.Flags = ImGearPDEImageAttrFlags.EXTERNAL; 
    attrs.Width = dib.Width; 
    attrs.Height = dib.Height; 
    attrs.BitsPerComponent = 8; 
    // The matrix scales the unit image square to the rectangle's size and moves it to the
    // lower-left corner. For example, left 10, bottom 20, right 110 and top 70 give A 100, D 50, H
    // 10 and V 20.
    ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix(); 
    matrix.A = rect.Right - rect.Left; 
    matrix.D = rect.Top - rect.Bottom; 
    matrix.H = rect.Left; 
    matrix.V = rect.Bottom; 
    // The buffer holds raw pixels straight from the bitmap, which the DECODED flag declares.
    return new ImGearPDEImage( 
            attrs, matrix,  
            ImGearPDEImageDataFlags.DECODED,  
            colorSpace, null,  
            filters, null,  
            data); 
  } 
  /// <summary>
  /// Returns 1 when the GO entry is absent, without passing that default through OrientationHelper.
  /// A present entry must be an integer, and it is converted with ToOrientationMode.
  /// </summary>
  private int ReadIntEntry(ImGearPDFBasDict dict) { 
    int value = 1; 
    if (dict.Known(new ImGearPDFAtom(ResourceStrings.GO()))) { 
      ImGearPDFBasObj obj = dict.Get(new ImGearPDFAtom(ResourceStrings.GO())); 
      value = (int)OrientationHelper.ToOrientationMode(((ImGearPDFBasInt)obj).Value, false); 
      obj.Dispose(); 
    } 
    return value; 
  } 
  /// <summary>
  /// Converts value back with ToPageRotation and writes it only when the result is positive; a zero
  /// result neither writes nor removes an existing GO entry.
  /// </summary>
  private void WriteIntEntry(ImGearPDFBasDict dict, int value) { 
    int rotation = (int)OrientationHelper.ToPageRotation(value, false); 
    if (rotation > 0) { 
      dict.PutInt(new ImGearPDFAtom(ResourceStrings.GO()), false, rotation); 
    } 
  } 
  /// <summary>
  /// Uses the same key as WriteIntEntry but takes the rotation enum directly and stores its integer
  /// value; Deg0 writes nothing.
  /// </summary>
  private void WriteEnumEntry(ImGearPDFBasDict dict, global::Core.Rotation rotation) { 
    if (rotation != global::Core.Rotation.Deg0) { 
      dict.PutInt(new ImGearPDFAtom(ResourceStrings.GO()), false, (int)rotation); 
    } 
  } 
  /// <summary>
  /// Stroke color lives under Go and fill color under es; both are decoded by ReadColorEntry.
  /// </summary>
  private ImGearARTXMLrgb ReadStrokeColor(ImGearPDFBasDict dict) { 
    return ReadColorEntry(dict, ResourceStrings.Go()); 
  } 
  private ImGearARTXMLrgb ReadFillColor(ImGearPDFBasDict dict) { 
    return ReadColorEntry(dict, ResourceStrings.es()); 
  } 
  /// <summary>
  /// Returns null when the key is absent or holds an empty array. A non-array value, or an array of
  /// 2 or of 5 or more entries, yields a new rgb with default fields rather than null. One entry is
  /// read as gray, three as RGB and four as CMYK, each component in 0..1.
  /// </summary>
  private ImGearARTXMLrgb ReadColorEntry( 
      ImGearPDFBasDict dict, string key) { 
    ImGearARTXMLrgb rgb = null; 
    if (dict.Known(new ImGearPDFAtom(key))) { 
      ImGearPDFBasObj obj = dict.Get(new ImGearPDFAtom(key)); 
      rgb = new ImGearARTXMLrgb(); 
      if (obj is ImGearPDFBasArray) { 
        int count = ((ImGearPDFBasArray)obj).Length; 
        switch (count) { 
          case 0: 
            rgb = null; 
            break; 
          case 1: { 
            // Math.Round defaults to rounding half to even, so gray 0.5 gives 127.5, which rounds
            // to 128. The gray case leaves Reserved at its default.
            double gray = 255 * ReadNumber((ImGearPDFBasArray)obj, 0); 
            rgb.Red = rgb.Green = rgb.Blue = (byte)Math.Round(gray); 
            break; 
          } 
          case 3: { 
            rgb.Red = (byte)Math.Round( 
                255 * ReadNumber((ImGearPDFBasArray)obj, 0)); 
            rgb.Green = (byte)Math.Round( 
                255 * ReadNumber((ImGearPDFBasArray)obj, 1)); 
            rgb.Blue = (byte)Math.Round( 
                255 * ReadNumber((ImGearPDFBasArray)obj, 2)); 
            rgb.Reserved = 0; 
            break; 
          } 
          case 4: { 
            double cyan = ReadNumber((ImGearPDFBasArray)obj, 0); 
            double magenta = ReadNumber((ImGearPDFBasArray)obj, 1); 
            double yellow = ReadNumber((ImGearPDFBasArray)obj, 2); 
            double black = ReadNumber((ImGearPDFBasArray)obj, 3); 
            rgb = CreateRgbFromCmyk(cyan, magenta, yellow, black); 
            break; 
          } 
        } 
      } 
    } 
    return rgb; 
  } 
  /// <summary>
  /// Folds black into each channel as c + k(1 - c) and then inverts. For example, cyan 0, magenta
  /// 0.5, yellow 1 and black 0.5 become 0.5, 0.75 and 1, giving RGB 128, 64, 0. Black of 1 or more
  /// gives pure black.
  /// </summary>
  private static ImGearARTXMLrgb CreateRgbFromCmyk( 
      double cyan, double magenta, double yellow, double black) { 
    if (black < 1) { 
      cyan = cyan * (1 - black) + black; 
      magenta = magenta * (1 - black) + black; 
      yellow = yellow * (1 - black) + black; 
    } else { 
      yellow = 1; 
      magenta = 1; 
      cyan = 1; 
    } 
    ImGearARTXMLrgb rgb = new ImGearARTXMLrgb() { 
      Red = (byte)Math.Round((1 - cyan) * 255), 
      Green = (byte)Math.Round((1 - magenta) * 255), 
      Blue = (byte)Math.Round((1 - yellow) * 255), 
      Reserved = 0 
    }; 
    return rgb; 
  } 
  /// <summary>
  /// Returns 0 for entries that are neither fixed nor integer, so a non-numeric component reads as
  /// zero.
  /// </summary>
  private double ReadNumber(ImGearPDFBasArray array, uint index) { 
    double value = 0; 
    ImGearPDFBasObj obj = array.Get(index); 
    if (obj is ImGearPDFBasFixed) { 
      value = ImGearPDF.FixedToDouble(((ImGearPDFBasFixed)obj).Value); 
    } else if (obj is ImGearPDFBasInt) { 
      value = ((ImGearPDFBasInt)obj).Value; 
    } 
    return value; 
  } 
  /// <summary>
  /// Writes red, green and blue as fractions of 255 in a three-element array under Go; Reserved is
  /// not stored. A null color stores an explicit PDF null rather than leaving the entry unchanged.
  /// </summary>
  private void WriteStrokeColor(ImGearPDFBasDict dict, ImGearARTXMLrgb color) { 
    if (color != null) { 
      ImGearPDFBasArray array = new ImGearPDFBasArray(document, false, 3); 
      array.PutFixed(0, false, ImGearPDF.DoubleToFixed(color.Red / 255.0)); 
      array.PutFixed(1, false, ImGearPDF.DoubleToFixed(color.Green / 255.0)); 
      array.PutFixed(2, false, ImGearPDF.DoubleToFixed(color.Blue / 255.0)); 
      dict.Put(new ImGearPDFAtom(ResourceStrings.Go()), array); 
      array.Dispose(); 
    } else { 
      dict.Put(new ImGearPDFAtom(ResourceStrings.Go()), new ImGearPDFBasNull()); 
    } 
  } 
  /// <summary>
  /// Same as WriteStrokeColor, but under es, the key that ReadFillColor reads.
  /// </summary>
  private void WriteFillColor(ImGearPDFBasDict dict, ImGearARTXMLrgb color) { 
    if (color != null) { 
      ImGearPDFBasArray array = new ImGearPDFBasArray(document, false, 3); 
      array.PutFixed(0, false, ImGearPDF.DoubleToFixed(color.Red / 255.0)); 
      array.PutFixed(1, false, ImGearPDF.DoubleToFixed(color.Green / 255.0)); 
      array.PutFixed(2, false, ImGearPDF.DoubleToFixed(color.Blue / 255.0)); 
      dict.Put(new ImGearPDFAtom(ResourceStrings.es()), array); 
      array.Dispose(); 
    } else { 
      dict.Put(new ImGearPDFAtom(ResourceStrings.es()), new ImGearPDFBasNull()); 
    } 
  } 
  /// <summary>
  /// Updates only what the GP dictionary provides: the width from Gp and the style from a dash
  /// array; anything absent leaves line unchanged. A GP value that is not a dictionary is ignored.
  /// </summary>
  private void ReadLineStyle(ImGearPDFBasDict dict, ImGearARTXMLline line) { 
    if (dict.Known(new ImGearPDFAtom(ResourceStrings.GP()))) { 
      ImGearPDFBasObj obj = dict.Get(new ImGearPDFAtom(ResourceStrings.GP())); 
      if (obj is ImGearPDFBasDict) { 
        ImGearPDFBasDict styleDict = (ImGearPDFBasDict)obj; 
        if (styleDict.Known(new ImGearPDFAtom(ResourceStrings.Gp()))) { 
          ImGearPDFBasObj widthObj = styleDict.Get(new ImGearPDFAtom(ResourceStrings.Gp())); 
          int width = 0; 
          // Fixed widths are rounded to the nearest integer; any other type gives width 0.
          if (widthObj is ImGearPDFBasFixed) { 
            width = ImGearPDF.FixedRoundToInt( 
                ((ImGearPDFBasFixed)widthObj).Value); 
          } else if (widthObj is ImGearPDFBasInt) { 
            width = ((ImGearPDFBasInt)widthObj).Value; 
          } 
          // A zero width clears the color, which matches WriteLine writing width 0 for a line with
          // a null color.
          if (0 == width) { 
            line.Color = null; 
          } 
          line.Width = width; 
          widthObj.Dispose(); 
        } 
        if (styleDict.Known(new ImGearPDFAtom(ResourceStrings.GQ()))) { 
          ImGearPDFBasObj styleName = styleDict.Get(new ImGearPDFAtom(ResourceStrings.GQ())); 
          // GQ must be a name. Only the dd() name leads to reading a dash array, and that array is
          // stored under the same dd() key.
          if (((ImGearPDFBasName)styleName).Value.String == ResourceStrings.dd()) { 
            ImGearPDFBasObj dashObj = styleDict.Get(new ImGearPDFAtom(ResourceStrings.dd())); 
            ImGearPDFBasArray dash = dashObj as ImGearPDFBasArray; 
            if (null == dash) { 
              // No dash array: the default dash applies and Style stays as it was. 
            } else if (2 == dash.Length) { 
              // Dash lengths must be fixed numbers and are truncated, so 3.9 counts as 3. The
              // lengths and values here mirror GetDashPattern, and any pattern not in this table
              // leaves Style unchanged.
              int dash0 = (int)ImGearPDF.FixedToDouble( 
                  ((ImGearPDFBasFixed)dash.Get(0)).Value); 
              int dash1 = (int)ImGearPDF.FixedToDouble( 
                  ((ImGearPDFBasFixed)dash.Get(1)).Value); 
              if ((3 == dash0) && (1 == dash1)) { 
                line.Style = 1; 
              } else if ((1 == dash0) && (1 == dash1)) { 
                line.Style = 2; 
              } else if ((2 == dash0) && (2 == dash1)) { 
                line.Style = 5; 
              } else if ((3 == dash0) && (3 == dash1)) { 
                line.Style = 6; 
              } else if ((4 == dash0) && (4 == dash1)) { 
                line.Style = 7; 
              } 
            } else if (4 == dash.Length) { 
              int dash0 = (int)ImGearPDF.FixedToDouble( 
                  ((ImGearPDFBasFixed)dash.Get(0)).Value); 
              int dash1 = (int)ImGearPDF.FixedToDouble( 
                  ((ImGearPDFBasFixed)dash.Get(1)).Value); 
              int dash2 = (int)ImGearPDF.FixedToDouble( 
                  ((ImGearPDFBasFixed)dash.Get(2)).Value); 
              int dash3 = (int)ImGearPDF.FixedToDouble( 
                  ((ImGearPDFBasFixed)dash.Get(3)).Value); 
              if ((3 == dash0) && (1 == dash1) && (1 == dash2) && (1 == dash3)) { 
                line.Style = 3; 
              } else if ((4 == dash0) && (3 == dash1) &&  
                         (2 == dash2) && (3 == dash3)) { 
                line.Style = 8; 
              } else if ((4 == dash0) && (3 == dash1) &&  
                         (16 == dash2) && (3 == dash3)) { 
                line.Style = 9; 
              } else if ((8 == dash0) && (4 == dash1) &&  
                         (4 == dash2) && (4 == dash3)) { 
                line.Style = 10; 
              } 
            } else if (6 == dash.Length) { 
              int dash0 = (int)ImGearPDF.FixedToDouble( 
                  ((ImGearPDFBasFixed)dash.Get(0)).Value); 
              int dash1 = (int)ImGearPDF.FixedToDouble( 
                  ((ImGearPDFBasFixed)dash.Get(1)).Value); 
              int dash2 = (int)ImGearPDF.FixedToDouble( 
                  ((ImGearPDFBasFixed)dash.Get(2)).Value); 
              int dash3 = (int)ImGearPDF.FixedToDouble( 
                  ((ImGearPDFBasFixed)dash.Get(3)).Value); 
              int dash4 = (int)ImGearPDF.FixedToDouble( 
                  ((ImGearPDFBasFixed)dash.Get(4)).Value); 
              int dash5 = (int)ImGearPDF.FixedToDouble( 
                  ((ImGearPDFBasFixed)dash.Get(5)).Value); 
              if ((3 == dash0) && (1 == dash1) && 
                  (1 == dash2) && (1 == dash3) && 
                  (1 == dash4) && (1 == dash5)) { 
                line.Style = 4; 
              } 
            } 
            dashObj.Dispose(); 
          } 
          styleName.Dispose(); 
        } 
      } 
      obj.Dispose(); 
    } 
  } 
  /// <summary>
  /// Takes the line color from the three-component es array and truncates it to bytes, so 0.5 gives
  /// 127, not the 128 that ReadColorEntry rounds to. Style 0 and width 1 are set only when that
  /// color is present; ReadLineStyle then overrides width and style from GP.
  /// </summary>
  private ImGearARTXMLline ReadLine(ImGearPDFBasDict dict) { 
    ImGearARTXMLline line = new ImGearARTXMLline(); 
    if (dict.Known(new ImGearPDFAtom(ResourceStrings.es()))) { 
      ImGearPDFBasObj obj = dict.Get(new ImGearPDFAtom(ResourceStrings.es())); 
      line.Color = new ImGearARTXMLrgb(); 
      // The es value must be an array for this cast to succeed.
      line.Color.Red = (byte)(255 * ReadNumber((ImGearPDFBasArray)obj, 0)); 
      line.Color.Green = (byte)(255 * ReadNumber((ImGearPDFBasArray)obj, 1)); 
      line.Color.Blue = (byte)(255 * ReadNumber((ImGearPDFBasArray)obj, 2)); 
      line.Color.Reserved = 0; 
      line.Style = 0; 
      line.Width = 1; 
      obj.Dispose(); 
    } 
    ReadLineStyle(dict, line); 
    return line; 
  } 
  /// <summary>
  /// Takes the line color from the Gq content string instead. After the GC and GR substrings are
  /// removed, the string is split on single spaces, and each Gr token takes the three tokens before
  /// it as red, green and blue in 0..1. Later matches overwrite earlier ones, and a Gr token needs
  /// three tokens before it. Width and style then come from ReadLineStyle, as in ReadLine.
  /// </summary>
  private ImGearARTXMLline ReadLineFromContent(ImGearPDFBasDict dict) { 
    ImGearARTXMLline line = new ImGearARTXMLline(); 
    if (dict.Known(new ImGearPDFAtom(ResourceStrings.Gq()))) { 
      ImGearPDFBasObj obj = dict.Get(new ImGearPDFAtom(ResourceStrings.Gq())); 
      string[] tokens = ((ImGearPDFBasString)obj).Value. 
          Replace(ResourceStrings.GC(), ResourceStrings.K()). 
          Replace(ResourceStrings.GR(), ResourceStrings.K()). 
          Split(new char[]{ ' ' }); 
      line.Color = new ImGearARTXMLrgb(); 
      line.Style = 0; 
      line.Width = 1; 
      for (int i = 0; i < tokens.Length; i++) { 
        if (tokens[i] == ResourceStrings.Gr()) { 
          // Values are truncated like ReadLine's, e.g. "0.5" gives 127, and invariant culture
          // requires a dot as the decimal separator.
          line.Color.Red = (byte)(255 * double.Parse(tokens[i - 3], System.Globalization.CultureInfo.InvariantCulture)); 
          line.Color.Green = (byte)(255 * double.Parse(tokens[i - 2], System.Globalization.CultureInfo.InvariantCulture)); 
          line.Color.Blue = (byte)(255 * double.Parse(tokens[i - 1], System.Globalization.CultureInfo.InvariantCulture)); 
          line.Color.Reserved = 0; 
        } 
      } 
      obj.Dispose(); 
    } 
    ReadLineStyle(dict, line); 
    return line; 
  } 
  /// <summary>
  /// Maps a style number to its dash lengths. Style 0 and any unknown number return null, which
  /// WriteLine treats as no dash entry. This table must stay the inverse of the one in
  /// ReadLineStyle.
  /// </summary>
  private float[] GetDashPattern(int style) { 
    float[] pattern = null; 
    switch (style) { 
      case 1: 
        pattern = new float[2]; 
        pattern[0] = 3; 
        pattern[1] = 1; 
        break; 
      case 2: 
        pattern = new float[2]; 
        pattern[0] = 1; 
        pattern[1] = 1; 
        break; 
      case 3: 
        pattern = new float[4]; 
        pattern[0] = 3; 
        pattern[1] = 1; 
        pattern[2] = 1; 
        pattern[3] = 1; 
        break; 
      case 4: 
        pattern = new float[6]; 
        pattern[0] = 3; 
        pattern[1] = 1; 
        pattern[2] = 1; 
        pattern[3] = 1; 
        pattern[4] = 1; 
        pattern[5] = 1; 
        break; 
      case 5: 
        pattern = new float[2]; 
        pattern[0] = 2; 
        pattern[1] = 2; 
        break; 
      case 6: 
        pattern = new float[2]; 
        pattern[0] = 3; 
        pattern[1] = 3; 
        break; 
      case 7: 
        pattern = new float[2]; 
        pattern[0] = 4; 
        pattern[1] = 4; 
        break; 
      case 8: 
        pattern = new float[4]; 
        pattern[0] = 4; 
        pattern[1] = 3; 
        pattern[2] = 2; 
        pattern[3] = 3; 
        break; 
      case 9: 
        pattern = new float[4]; 
        pattern[0] = 4; 
        pattern[1] = 3; 
        pattern[2] = 16; 
        pattern[3] = 3; 
        break; 
      case 10: 
        pattern = new float[4]; 
        pattern[0] = 8; 
        pattern[1] = 4; 
        pattern[2] = 4; 
        pattern[3] = 4; 
        break; 
      case 0: 
        break; 
    } 
    return pattern; 
  } 
  /// <summary>
  /// A null line writes a GP dictionary holding only width 0. Otherwise width 0 marks a missing
  /// color, width 1 is left out because ReadLine defaults to it, and a dash style adds the dd()
  /// name under GQ and the pattern under dd(). GP is written only when one of these applies, so a
  /// colored, 1-wide solid line leaves GP untouched.
  /// </summary>
  private void WriteLine(ImGearPDFBasDict dict, ImGearARTXMLline line) { 
    ImGearPDFBasDict styleDict = null; 
    if (line == null) { 
      styleDict = new ImGearPDFBasDict(document, false, 1); 
      styleDict.PutFixed(new ImGearPDFAtom(ResourceStrings.Gp()), false, 
          ImGearPDF.IntToFixed(0)); 
      dict.Put(new ImGearPDFAtom(ResourceStrings.GP()), styleDict); 
      styleDict.Dispose(); 
      return; 
    } 
    if (line.Color == null) { 
      if (styleDict == null) { 
        styleDict = new ImGearPDFBasDict(document, false, 1); 
      } 
      styleDict.PutFixed(new ImGearPDFAtom(ResourceStrings.Gp()), false, 
          ImGearPDF.IntToFixed(0)); 
    } else if (line.Width != 1) { 
      if (styleDict == null) { 
        styleDict = new ImGearPDFBasDict(document, false, 1); 
      } 
      styleDict.PutFixed(new ImGearPDFAtom(ResourceStrings.Gp()), false, 
          ImGearPDF.IntToFixed(line.Width)); 
    } 
    // For example, style 8 writes the four lengths 4, 3, 2 and 3, which ReadLineStyle maps back to
    // 8.
    float[] pattern = GetDashPattern(line.Style); 
    if (null != pattern) { 
      if (styleDict == null) { 
        styleDict = new ImGearPDFBasDict(document, false, 1); 
      } 
      ImGearPDFBasName name = new ImGearPDFBasName(document, false, 
          new ImGearPDFAtom(ResourceStrings.dd())); 
      styleDict.Put(new ImGearPDFAtom(ResourceStrings.GQ()), name); 
      name.Dispose(); 
      ImGearPDFBasArray array = new ImGearPDFBasArray(document, false, 
          (uint)pattern.Length); 
      for (int i = 0; i < pattern.Length; i++) { 
        array.PutFixed(i, false, ImGearPDF.DoubleToFixed(pattern[i])); 
      } 
      styleDict.Put(new ImGearPDFAtom(ResourceStrings.dd()), array); 
      array.Dispose(); 
    } 
    if (styleDict != null) { 
      dict.Put(new ImGearPDFAtom(ResourceStrings.GP()), styleDict); 
      styleDict.Dispose(); 
    } 
  } 
} 
}
