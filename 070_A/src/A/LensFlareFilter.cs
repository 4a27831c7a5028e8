/*
 * Paints a lens flare into an image in place: a chain of discs or hexagons placed along the line
 * from the light point through the image centre, coloured rings, and a glow with radiating streaks
 * around the light. WI builds a filter whose constructor stores the light and centre positions,
 * the unit axis between them, the typed pixel array and per-channel limits, then Render draws the
 * elements, then the rings, then the glow. Each shape first fills the shared profile or ringColors
 * array with strength by radius, then scans a bounding box clipped to the A..F bounds and hands
 * each covered pixel to BlendPixel, which dispatches on colour space, depth and sign. BI fills the
 * four preset settings once.
 */
using System;

namespace A {
  using ImageGear.Core;

  internal class LensFlareFilter : RectangleFilterBase{
    /// <summary>
    /// Presets filled by BI and null until it runs; SC shares its element and ring arrays with RC,
    /// so changing an entry in one changes the other.
    /// </summary>
    public static LensFlareSettings RC = null;
    public static LensFlareSettings SC = null;
    public static LensFlareSettings TC = null;
    public static LensFlareSettings UC = null;

    private LensFlareSettings flare;
    private int lightX;
    private int lightY;
    private int centerX;
    private int centerY;
    /// <summary>
    /// One hundred times the centre-to-corner distance, the unit for all sizes in the settings: a
    /// 200x100 image has centre (100,50), distance about 111.8, so diagonal is 11180 and an element
    /// size of 0.005 gives a radius of round(55.9) = 56 pixels.
    /// </summary>
    private int diagonal;

    /// <summary>
    /// Blend strength by whole-pixel distance from the current shape's centre, rebuilt by
    /// BuildProfile before each disc or hexagon; its length minus one is that shape's radius.
    /// </summary>
    private double[] profile;
    /// <summary>
    /// Unit vector from the light point towards the image centre; orients hexagons and the
    /// hexagonal glow streaks.
    /// </summary>
    private double axisSin;
    private double axisCos;
    /// <summary>
    /// One four-value entry per pixel of ring width, rebuilt by BuildRingColors for each ring; the
    /// fourth value scales strength.
    /// </summary>
    private double[][] ringColors;

    private Annotations.Model.AlignedDib image;

    /// <summary>
    /// Only the array matching the image's bit depth and sign is assigned and the rest stay null,
    /// so the blend helper must be picked by the same test, as BlendPixel does.
    /// </summary>
    private sbyte[] sbyteData;
    private byte[] byteData;
    private short[] shortData;
    private ushort[] ushortData;
    private int[] intData;
    private uint[] uintData;
    /// <summary>
    /// Limits for depths up to 16 bits; deeper channels use the long arrays because a shift by 32
    /// does not fit an int.
    /// </summary>
    private int[] maxValues;
    private int[] minValues;
    private long[] maxLongValues;
    private long[] minLongValues;

    /// <summary>
    /// The source must be an AlignedDib or the cast throws; region goes to the base class.
    /// </summary>
    private LensFlareFilter(ImGearDIB source, ImGearPoint lightPoint, LensFlareSettings settings, IImGearRectangle region) : base(source, region) {
      flare = settings;
      lightX = lightPoint.X;
      lightY = lightPoint.Y;
      image = (Annotations.Model.AlignedDib)source;
      centerX = image.Width / 2;
      centerY = image.Height / 2;
      // Worked example is on the diagonal field; the centre uses integer halves, so an odd width
      // rounds down.
      diagonal = (int)(100.0 * Math.Sqrt((centerX * centerX) + (centerY * centerY)));
      // dX and dY point from the light to the centre, and dividing by their length gives the unit
      // axis.
      double dX = centerX - lightX;
      double dY = centerY - lightY;
      double dR = Math.Sqrt((dX * dX) + (dY * dY));
      axisSin = dY / dR;
      axisCos = dX / dR;

      // Picks the typed view of ImageData; other depths leave every typed array null.
      switch (image.BitsPerChannel) {
        case 8: {
            if (image.Signed) {
              sbyteData = (sbyte[])image.ImageData;
            } else {
              byteData = (byte[])image.ImageData;
            }
            break;
          }
        case 16: {
            if (image.Signed) {
              shortData = (short[])image.ImageData;
            } else {
              ushortData = (ushort[])image.ImageData;
            }
            break;
          }
        case 32: {
            if (image.Signed) {
              intData = (int[])image.ImageData;
            } else {
              uintData = (uint[])image.ImageData;
            }
            break;
          }
        default: {
            break;
          }
      }

      int Temp1;
      // A channel depth of 8 gives 0..255 unsigned, or max halved to 127 with min -128 when
      // signed.
      if (image.BitsPerChannel <= 16) {
        maxValues = new int[image.ChannelCount];
        minValues = new int[image.ChannelCount];
        for (Temp1 = 0; Temp1 < maxValues.Length; Temp1 ++) {
          maxValues[Temp1] = (1 << image.ChannelDepths[Temp1]) - 1;
          minValues[Temp1] = 0;
          if (image.Signed) {
            maxValues[Temp1] /= 2;
            minValues[Temp1] = -maxValues[Temp1] - 1;
          }
          maxValues[Temp1] = (1 << image.ChannelDepths[Temp1]) - 1;
          minValues[Temp1] = 0;
          if (image.Signed) {
            maxValues[Temp1] /= 2;
            minValues[Temp1] = -maxValues[Temp1] - 1;
          }
        }
      } else {
        // Long arithmetic lets a 32-bit depth give 4294967295, or 2147483647 and -2147483648 when
        // signed.
        maxLongValues = new long[image.ChannelCount];
        minLongValues = new long[image.ChannelCount];
        for (Temp1 = 0; Temp1 < maxLongValues.Length; Temp1 ++) {
          maxLongValues[Temp1] = (1L << image.ChannelDepths[Temp1]) - 1;
          minLongValues[Temp1] = 0;
          if (image.Signed) {
            maxLongValues[Temp1] /= 2;
            minLongValues[Temp1] = -maxLongValues[Temp1] - 1;
          }
          maxLongValues[Temp1] = (1L << image.ChannelDepths[Temp1]) - 1;
          minLongValues[Temp1] = 0;
          if (image.Signed) {
            maxLongValues[Temp1] /= 2;
            minLongValues[Temp1] = -maxLongValues[Temp1] - 1;
          }
        }
      }
    }

    /// <summary>
    /// Six knots of four values each, three colour values then a strength, spread across a ring's
    /// width by InterpolateSpline; the first and last knots carry zero strength, so a ring's outer
    /// and inner edges get none.
    /// </summary>
    private static double[][] ringColorKnots ={
      new double[] {
        1, 0, 0, 0
      },
      new double[] {
        1, 0.2, 0, 1
      },
      new double[] {
        1, 0.8, 0, 1
      },
      new double[] {
        0.2, 0.8, 1, 1
      },
      new double[] {
        0.8, 0, 0.8, 0
      },
      new double[] {
        0.8, 0, 0.8, 0
      }};

    /// <summary>
    /// Fills the presets only while RC is null, so repeat calls change nothing. Entries are
    /// assigned directly into freshly allocated arrays, which relies on LensFlareElement and
    /// LensFlareRing being value types.
    /// </summary>
    public static void BI() {
      if (RC == null) {
        RC = new LensFlareSettings();
        RC.C.A = new double[] {
          1, 1, 1
        };
        RC.C.B = 5.0E-3;
        RC.C.C = 0;
        RC.C.D = 0.2;
        RC.C.E = 0.1;
        RC.C.F = 0.2;
        // Each element's C places it on the light-to-centre line at centre + (light - centre) * (1
        // - C): 0 lands on the light, 1 on the centre, and values above 1 beyond it.
        RC.D = new LensFlareElement[13];
        RC.D[0].A = new double[] {
          1, 1, 0
        };
        RC.D[0].B = 2.0E-4;
        RC.D[0].C = -0.1;
        RC.D[0].D = 5.0E-3;
        RC.D[0].E = 0.05;
        RC.D[0].F = 2;
        RC.D[1].A = new double[] {
          0, 0, 1
        };
        RC.D[1].B = 1.0E-4;
        RC.D[1].C = 0.35;
        RC.D[1].D = 0.08;
        RC.D[1].E = 0.5;
        RC.D[1].F = 2;
        RC.D[2].A = new double[] {
          0, 0, 1
        };
        RC.D[2].B = 5.0E-4;
        RC.D[2].C = 0.5;
        RC.D[2].D = 0.04;
        RC.D[2].E = 3.0E-3;
        RC.D[2].F = 3;
        RC.D[3].A = new double[] {
          0, 0, 1
        };
        RC.D[3].B = 3.0E-4;
        RC.D[3].C = 0.65;
        RC.D[3].D = 0.06;
        RC.D[3].E = 0.05;
        RC.D[3].F = 1;
        RC.D[4].A = new double[] {
          0, 0, 1
        };
        RC.D[4].B = 5.0E-4;
        RC.D[4].C = 0.75;
        RC.D[4].D = 0.4;
        RC.D[4].E = -0.2;
        RC.D[4].F = 2;
        RC.D[5].A = new double[] {
          0, 1, 1
        };
        RC.D[5].B = 8.0E-4;
        RC.D[5].C = 1;
        RC.D[5].D = 0.2;
        RC.D[5].E = -0.2;
        RC.D[5].F = 3;
        RC.D[6].A = new double[] {
          0, 1, 1
        };
        RC.D[6].B = 5.0E-4;
        RC.D[6].C = 1.25;
        RC.D[6].D = 0.3;
        RC.D[6].E = -0.5;
        RC.D[6].F = 4;
        RC.D[7].A = new double[] {
          1, 1, 0
        };
        RC.D[7].B = 7.0E-4;
        RC.D[7].C = 1.42;
        RC.D[7].D = 0.02;
        RC.D[7].E = 2.0E-4;
        RC.D[7].F = 3;
        RC.D[8].A = new double[] {
          1, 1, 0
        };
        RC.D[8].B = 1.0E-3;
        RC.D[8].C = 1.45;
        RC.D[8].D = 0.02;
        RC.D[8].E = 2.0E-4;
        RC.D[8].F = 3;
        RC.D[9].A = new double[] {
          1, 1, 0
        };
        RC.D[9].B = 3.0E-4;
        RC.D[9].C = 1.5;
        RC.D[9].D = 0.02;
        RC.D[9].E = 4.0E-3;
        RC.D[9].F = 3;
        RC.D[10].A = new double[] {
          0, 1, 1
        };
        RC.D[10].B = 4.0E-4;
        RC.D[10].C = 1.62;
        RC.D[10].D = 0.05;
        RC.D[10].E = 1.0E-3;
        RC.D[10].F = 4;
        RC.D[11].A = new double[] {
          0, 0, 1
        };
        RC.D[11].B = 4.0E-4;
        RC.D[11].C = 1.64;
        RC.D[11].D = 0.8;
        RC.D[11].E = -0.5;
        RC.D[11].F = 0.5;
        RC.D[12].A = new double[] {
          1, 1, 0
        };
        RC.D[12].B = 1.2E-3;
        RC.D[12].C = 1.9;
        RC.D[12].D = 2.0E-3;
        RC.D[12].E = 1.0E-5;
        RC.D[12].F = 4;
        // Rings use A for outer radius and C for width, both as fractions of diagonal, B for
        // placement like element C, and D for strength.
        RC.E = new LensFlareRing[3];
        RC.E[0].A = 5.0E-4;
        RC.E[0].B = 0;
        RC.E[0].C = 5.0E-4;
        RC.E[0].D = 0.2;
        RC.E[1].A = 1.2E-3;
        RC.E[1].B = 1.75;
        RC.E[1].C = 3.0E-4;
        RC.E[1].D = 0.03;
        RC.E[2].A = 3.0E-3;
        RC.E[2].B = 2;
        RC.E[2].C = 6.0E-4;
        RC.E[2].D = 0.05;
        RC.F = false;
        // SC keeps RC's elements and rings but sets F, so Render and DrawGlow draw hexagons
        // instead of discs.
        SC = new LensFlareSettings();
        SC.C.A = new double[] {
          0.6, 1, 0.9
        };
        SC.C.B = 5.0E-3;
        SC.C.C = 0;
        SC.C.D = 0.2;
        SC.C.E = 0.1;
        SC.C.F = 3;
        SC.D = RC.D;
        SC.E = RC.E;
        SC.F = true;
        TC = new LensFlareSettings();
        TC.C.A = new double[] {
          1, 1, 1
        };
        TC.C.B = 5.0E-3;
        TC.C.C = 0;
        TC.C.D = 0.2;
        TC.C.E = 0.1;
        TC.C.F = 0.3;
        TC.D = new LensFlareElement[1];
        TC.D[0].A = new double[] {
          1, 1, 1
        };
        TC.D[0].B = 1.0E-5;
        TC.D[0].C = 0;
        TC.D[0].D = 0;
        TC.D[0].E = 4.0E-3;
        TC.D[0].F = 3;
        TC.E = new LensFlareRing[1];
        TC.E[0].A = 0.011;
        TC.E[0].B = 0;
        TC.E[0].C = 3.0E-3;
        TC.E[0].D = 0.2;
        UC = new LensFlareSettings();
        UC.C.A = new double[] {
          1, 0.9, 0.9
        };
        UC.C.B = 0.01;
        UC.C.C = 0;
        UC.C.D = 0.2;
        UC.C.E = 0.1;
        UC.C.F = 3;
        UC.D = new LensFlareElement[5];
        UC.D[0].A = new double[] {
          0, 0, 1
        };
        UC.D[0].B = 1.0E-4;
        UC.D[0].C = 0.4;
        UC.D[0].D = 0.08;
        UC.D[0].E = 0.5;
        UC.D[0].F = 2;
        UC.D[1].A = new double[] {
          0, 0, 1
        };
        UC.D[1].B = 5.0E-4;
        UC.D[1].C = 0.5;
        UC.D[1].D = 0.04;
        UC.D[1].E = 3.0E-3;
        UC.D[1].F = 3;
        UC.D[2].A = new double[] {
          0, 0, 1
        };
        UC.D[2].B = 3.0E-4;
        UC.D[2].C = 0.6;
        UC.D[2].D = 0.06;
        UC.D[2].E = 0.05;
        UC.D[2].F = 1;
        UC.D[3].A = new double[] {
          0, 0, 1
        };
        UC.D[3].B = 4.0E-4;
        UC.D[3].C = 1.64;
        UC.D[3].D = 0.8;
        UC.D[3].E = -0.4;
        UC.D[3].F = 0.5;
        UC.D[4].A = new double[] {
          0.2, 1, 1
        };
        UC.D[4].B = 3.0E-3;
        UC.D[4].C = 1.9;
        UC.D[4].D = 0.2;
        UC.D[4].E = -8.0E-3;
        UC.D[4].F = 1;
        UC.E = new LensFlareRing[1];
        UC.E[0].A = 2.0E-3;
        UC.E[0].B = 1.9;
        UC.E[0].C = 6.0E-4;
        UC.E[0].D = 0.05;
      }
    }

    /// <summary>
    /// Signed 8-bit variant of BlendByte; the colour term is scaled by the full span max - min, and
    /// the old value is shifted down by max times the capped strength.
    /// </summary>
    private void BlendSByte(int offset, double strength, double[] color) {
      double Temp1 = strength > 1 ? 1 : strength;
      for (int Temp2 = 0; Temp2 < 3; Temp2 ++) {
        int Temp3 = (int)(sbyteData[offset] * ( 1 - Temp1) - maxValues[Temp2] * Temp1 + (maxValues[Temp2] - minValues[Temp2]) * color[Temp2] * strength + 0.5);
        if (Temp3 > sbyteData[offset]) {
          if (Temp3 > maxValues[Temp2]) {
            Temp3 = maxValues[Temp2];
          } else if (Temp3 < minValues[Temp2]) {
            Temp3 = minValues[Temp2];
          }
          sbyteData[offset] = (sbyte)Temp3;
        }
        offset ++;
      }
    }

    /// <summary>
    /// Fades each of the three channels toward color: the old value is weighted by 1 - strength
    /// capped at 1, the colour by the uncapped strength. A channel is written only when the result
    /// is brighter, so overlapping shapes never darken each other. Example with max 255, old 100,
    /// colour 1: strength 0.5 gives 50 + 127.5 + 0.5 truncated to 178; strength 2 gives 0 + 510.5,
    /// clamped to 255.
    /// </summary>
    private void BlendByte(int offset, double strength, double[] color) {
      double Temp1 = strength > 1 ? 1 : strength;
      for (int Temp2 = 0; Temp2 < 3; Temp2 ++) {
        int Temp3 = (int)(byteData[offset] * ( 1 - Temp1) + maxValues[Temp2] * color[Temp2] * strength + 0.5);
        if (Temp3 > byteData[offset]) {
          if (Temp3 > maxValues[Temp2]) {
            Temp3 = maxValues[Temp2];
          } else if (Temp3 < 0) {
            Temp3 = 0;
          }
          byteData[offset] = (byte)Temp3;
        }
        offset ++;
      }
    }

    private void BlendInt16(int offset, double strength, double[] color) {
      double Temp1 = strength > 1 ? 1 : strength;
      for (int Temp2 = 0; Temp2 < 3; Temp2 ++) {
        int Temp3 = (int)(shortData[offset] * ( 1 - Temp1) - maxValues[Temp2] * Temp1 + (maxValues[Temp2] - minValues[Temp2]) * color[Temp2] * strength + 0.5);
        if (Temp3 > shortData[offset]) {
          if (Temp3 > maxValues[Temp2]) {
            Temp3 = maxValues[Temp2];
          } else if (Temp3 < minValues[Temp2]) {
            Temp3 = minValues[Temp2];
          }
          shortData[offset] = (short)Temp3;
        }
        offset ++;
      }
    }

    private void BlendUInt16(int offset, double strength, double[] color) {
      double Temp1 = strength > 1 ? 1 : strength;
      for (int Temp2 = 0; Temp2 < 3; Temp2 ++) {
        int Temp3 = (int)(ushortData[offset] * ( 1 - Temp1) + maxValues[Temp2] * color[Temp2] * strength + 0.5);
        if (Temp3 > ushortData[offset]) {
          if (Temp3 > maxValues[Temp2]) {
            Temp3 = maxValues[Temp2];
          } else if (Temp3 < 0) {
            Temp3 = 0;
          }
          ushortData[offset] = (ushort)Temp3;
        }
        offset ++;
      }
    }

    private void BlendInt32(int offset, double strength, double[] color) {
      double Temp1 = strength > 1 ? 1 : strength;
      for (int Temp2 = 0; Temp2 < 3; Temp2 ++) {
        // Computed in long so the unclamped result can pass the int range before clamping to the
        // long limits.
        long Temp3 = (long)(intData[offset] * ( 1 - Temp1) - maxLongValues[Temp2] * Temp1 + (maxLongValues[Temp2] - minLongValues[Temp2]) * color[Temp2] * strength + 0.5);
        if (Temp3 > intData[offset]) {
          if (Temp3 > maxLongValues[Temp2]) {
            Temp3 = maxLongValues[Temp2];
          } else if (Temp3 < minLongValues[Temp2]) {
            Temp3 = minLongValues[Temp2];
          }
          intData[offset] = (int)Temp3;
        }
        offset ++;
      }
    }

    private void BlendUInt32(int offset, double strength, double[] color) {
      double Temp1 = strength > 1 ? 1 : strength;
      for (int Temp2 = 0; Temp2 < 3; Temp2 ++) {
        long Temp3 = (long)(uintData[offset] * ( 1 - Temp1) + maxLongValues[Temp2] * color[Temp2] * strength + 0.5);
        if (Temp3 > uintData[offset]) {
          if (Temp3 > maxLongValues[Temp2]) {
            Temp3 = maxLongValues[Temp2];
          } else if (Temp3 < 0) {
            Temp3 = 0;
          }
          uintData[offset] = (uint)Temp3;
        }
        offset ++;
      }
    }

    /// <summary>
    /// Used for non-RGB colour spaces: BgrRgbSwap8.A fills a three-value buffer from the pixel at
    /// offset, the brighten-only blend runs on it against a fixed maximum of 255 instead of
    /// maxValues, and BgrRgbSwap8.B writes the buffer back at the same offset.
    /// </summary>
    private void BlendConvertedByte(int offset, double strength, double[] color) {
      byte[] Temp1 = new byte[3];
      BgrRgbSwap8.A(byteData, offset, Temp1);
      int Temp2;
      double Temp3 = strength > 1 ? 1 : strength;
      for (Temp2 = 0; Temp2 < 3; Temp2 ++) {
        int Temp4 = (int)(Temp1[Temp2] * ( 1 - Temp3) + 255 * color[Temp2] * strength + 0.5);
        if (Temp4 > Temp1[Temp2]) {
          if (Temp4 > 255) {
            Temp4 = 255;
          } else if (Temp4 < 0) {
            Temp4 = 0;
          }
          Temp1[Temp2] = (byte)Temp4;
        }
      }
      BgrRgbSwap8.B(Temp1, byteData, offset);
    }

    /// <summary>
    /// Same as BlendConvertedByte with BgrRgbSwap16 and a fixed maximum of 65535.
    /// </summary>
    private void BlendConvertedUInt16(int offset, double strength, double[] color) {
      ushort[] Temp1 = new ushort[3];
      BgrRgbSwap16.A(ushortData, offset, Temp1);
      int Temp2;
      double Temp3 = strength > 1 ? 1 : strength;
      for (Temp2 = 0; Temp2 < 3; Temp2 ++) {
        int Temp4 = (int)(Temp1[Temp2] * ( 1 - Temp3) + 65535 * color[Temp2] * strength + 0.5);
        if (Temp4 > Temp1[Temp2]) {
          if (Temp4 > 65535) {
            Temp4 = 65535;
          } else if (Temp4 < 0) {
            Temp4 = 0;
          }
          Temp1[Temp2] = (ushort)Temp4;
        }
      }
      BgrRgbSwap16.B(Temp1, ushortData, offset);
    }

    /// <summary>
    /// RGB images go to the helper for their depth and sign; other colour spaces handle only 8 and
    /// 16 bits through the converted helpers, which read byteData or ushortData. Any other depth
    /// leaves the pixel unchanged.
    /// </summary>
    private void BlendPixel( int offset, double strength, double[] color) {
      if (image.ColorSpace.Value == ImGearColorSpaceIDs.RGB) {
        switch (image.BitsPerChannel) {
          case 8: {
              if (image.Signed) {
                BlendSByte(offset, strength, color);
              } else
                BlendByte(offset, strength, color);
              break;
            }
          case 16: {
              if (image.Signed) {
                BlendInt16(offset, strength, color);
              } else
                BlendUInt16(offset, strength, color);
              break;
            }
          case 32: {
              if (image.Signed) {
                BlendInt32(offset, strength, color);
              } else
                BlendUInt32(offset, strength, color);
              break;
            }
          default: {
              break;
            }
        }
      } else {
        switch (image.BitsPerChannel) {
          case 8: {
              BlendConvertedByte(offset, strength, color);
              break;
            }
          case 16: {
              BlendConvertedUInt16(offset, strength, color);
              break;
            }
        }
      }
    }
    /// <summary>
    /// Scans the clipped box row by row; Temp4 starts at the row offset plus left times
    /// ChannelCount. Pixels within radius of the disc centre get a strength interpolated from
    /// profile at their fractional distance, e.g. distance 2.3 uses 0.7 * profile[2] + 0.3 *
    /// profile[3].
    /// </summary>
    private void FillDisc(int left, int top, int right, int bottom, int discX, int discY, int radius, double[]color) {
      int Temp1, Temp2;

      int Temp3 = image.ChannelCount;
      for (Temp2 = top; Temp2 <= bottom; Temp2 ++) {
        int Temp4 = image.GetRowOffset(Temp2) + left * Temp3;
        for (Temp1 = left; Temp1 <= right; Temp1 ++) {
          int Temp5 = (Temp1 - discX) * (Temp1 - discX) + (Temp2 - discY) * (Temp2 - discY);
          if (Temp5 <= radius * radius) {
            double Temp6 = Math.Sqrt(Temp5);
            int Temp7 = (int)Temp6;
            int Temp8 = Temp7 + 1;
            double Temp9;
            double Temp10 = Temp6 - Temp7;
            // Near the edge only the lower entry is used, faded by the fraction, so the index
            // never passes the end of profile.
            if (Temp8 >= profile.Length - 1) {
              Temp9 = profile[Temp7] * ( 1 - Temp10);
            } else {
              Temp9 = profile[Temp7] * ( 1 - Temp10) + profile[Temp8] * Temp10;
            }
            BlendPixel(Temp4, Temp9, color);
          }
          // Advanced for every pixel in the box, painted or not, to keep the offset in step with
          // the column.
          Temp4 += Temp3;
        }
      }
    }

    /// <summary>
    /// Fills profile for one shape. The glow curve (Temp5 + r) / (Temp6 + r*r) - 0.05 is set up so
    /// it equals 1 + flare.A at r = 0 and exactly 0 at the radius diagonal * B * flare.A; flare.A
    /// thus widens the glow and raises its centre.
    /// </summary>
    private void BuildProfile(ref LensFlareElement element, bool isGlow) {
      int Temp1;
      double Temp2, Temp3;
      int Temp4;
      double Temp5, Temp6;

      if (isGlow) {
        Temp2 = 0.05;
        Temp3 = 1 + flare.A;
        Temp4 = (int)(diagonal * element.B * flare.A);
        Temp5 = Temp3 * (Temp4 - Temp2 * Temp4 * Temp4) / (Temp2 - Temp3);
        Temp6 = Temp5 / Temp3;
        profile = new double[Temp4 + 1];
        profile[0] = Temp3;
        for (Temp1 = 1; Temp1 <= Temp4; Temp1 ++) {
          profile[Temp1] = (Temp5 + Temp1) / (Temp6 + Temp1 * Temp1) - Temp2;
          if (profile[Temp1] < 0) {
            profile[Temp1] = 0;
          }
        }
      } else {
        // Element curve: strength at distance r is (D + E * (10000 * B * r / radius)^F) * flare.B,
        // so a positive E grows outward by power F and a negative one shrinks toward zero, clamped
        // there.
        double Temp7 = element.B * 10000;
        int Temp8 = (int)(diagonal * element.B + 0.5);
        profile = new double[Temp8 + 1];
        double Temp9 = element.E * Math.Pow(Temp7 / Temp8, element.F);
        for (Temp1 = 0; Temp1 <= Temp8; Temp1 ++) {
          // With a positive E the last three entries (past index 1) are each half the previous,
          // softening the rim.
          if (element.E > 0 && Temp1 >= Temp8 - 3 && Temp1 > 1) {
            profile[Temp1] = profile[Temp1 - 1] / 2;
          } else {
            profile[Temp1] = (element.D + Temp9 * Math.Pow(Temp1, element.F)) * flare.B;
          }
          if (profile[Temp1] < 0) {
            profile[Temp1] = 0;
          }
        }
      }
    }

    /// <summary>
    /// Centre is centre + (light - centre) * (1 - C): with centre (100,50) and light (150,30), C =
    /// 0.5 gives (125,40) and C = 1.9 gives (55,68).
    /// </summary>
    private void DrawDisc(ref LensFlareElement element) {
      int Temp1 = lightX - centerX;
      int Temp2 = lightY - centerY;
      int Temp3 = (int)(centerX + Temp1 * ( 1 - element.C));
      int Temp4 = (int)(centerY + Temp2 * ( 1 - element.C));
      // Radius is read from the profile just built, so BuildProfile must run for this element
      // first.
      int Temp5 = profile.Length - 1;
      int Temp6 = Temp3 - Temp5;
      int Temp7 = Temp4 - Temp5;
      int Temp8 = Temp3 + Temp5;
      int Temp9 = Temp4 + Temp5;
      // Clamps the bounding box to A..E horizontally and B..F vertically, so FillDisc only touches
      // pixels within those bounds.
      if (Temp6 < A) {
        Temp6 = A;
      } else if (Temp6 > E) {
        Temp6 = E;
      }
      if (Temp7 < B) {
        Temp7 = B;
      } else if (Temp7 > F) {
        Temp7 = F;
      }
      if (Temp8 < A) {
        Temp8 = A;
      } else if (Temp8 > E) {
        Temp8 = E;
      }
      if (Temp9 < B) {
        Temp9 = B;
      } else if (Temp9 > F) {
        Temp9 = F;
      }
      FillDisc(Temp6, Temp7, Temp8, Temp9, Temp3, Temp4, Temp5, element.A);
    }

    /// <summary>
    /// Tests each pixel against a hexagon turned to the flare axis: Temp9 is the absolute offset
    /// across the axis and Temp10 along it. A pixel is inside when Temp9 is within radius times the
    /// cosine of the fixed angle and Temp10 within radius minus Temp9 times its tangent. Strength
    /// comes from profile by straight-line distance, interpolated as in FillDisc.
    /// </summary>
    private void FillHexagon(int left, int top, int right, int bottom, int hexX, int hexY, int radius, double[]color) {
      int Temp1, Temp2;
      double Temp3 = Math.Tan(0.5235987755982988);
      double Temp4 = radius * Math.Cos(0.5235987755982988);

      int Temp5 = image.ChannelCount;
      for (Temp2 = top; Temp2 <= bottom; Temp2 ++) {
        int Temp6 = image.GetRowOffset(Temp2) + left * Temp5;
        for (Temp1 = left; Temp1 <= right; Temp1 ++) {
          int Temp7 = hexX - Temp1;
          int Temp8 = hexY - Temp2;
          double Temp9 = Temp7 * axisSin - Temp8 * axisCos;
          if (Temp9 < 0) {
            Temp9 = -Temp9;
          }
          if (Temp9 <= Temp4) {
            double Temp10 = Temp7 * axisCos + Temp8 * axisSin;
            if (Temp10 < 0) {
              Temp10 = -Temp10;
            }
            if (Temp10 <= radius - Temp9 * Temp3) {
              double Temp11 = Math.Sqrt(Temp9 * Temp9 + Temp10 * Temp10);
              double Temp12;
              int Temp13 = (int)Temp11;
              double Temp14 = Temp11 - Temp13;
              int Temp15 = Temp13 + 1;
              if (Temp15 >= profile.Length - 1) {
                Temp12 = profile[Temp13] * ( 1 - Temp14);
              } else {
                Temp12 = profile[Temp13] * ( 1 - Temp14) + profile[Temp15] * Temp14;
              }
              BlendPixel(Temp6, Temp12, color);
            }
          }
          Temp6 += Temp5;
        }
      }
    }

    /// <summary>
    /// Same placement and clipping as DrawDisc; only the fill test differs.
    /// </summary>
    private void DrawHexagon(ref LensFlareElement element) {
      int Temp1 = lightX - centerX;
      int Temp2 = lightY - centerY;
      int Temp3 = (int)(centerX + Temp1 * ( 1 - element.C));
      int Temp4 = (int)(centerY + Temp2 * ( 1 - element.C));
      int Temp5 = profile.Length - 1;
      int Temp6 = Temp3 - Temp5;
      int Temp7 = Temp4 - Temp5;
      int Temp8 = Temp3 + Temp5;
      int Temp9 = Temp4 + Temp5;
      if (Temp6 < A) {
        Temp6 = A;
      } else if (Temp6 > E) {
        Temp6 = E;
      }
      if (Temp7 < B) {
        Temp7 = B;
      } else if (Temp7 > F) {
        Temp7 = F;
      }
      if (Temp8 < A) {
        Temp8 = A;
      } else if (Temp8 > E) {
        Temp8 = E;
      }
      if (Temp9 < B) {
        Temp9 = B;
      } else if (Temp9 > F) {
        Temp9 = F;
      }
      FillHexagon(Temp6, Temp7, Temp8, Temp9, Temp3, Temp4, Temp5, element.A);
    }

    /// <summary>
    /// Resamples knots into sampleCount evenly spaced rows for each of four columns, so every knot
    /// needs four values and result at least sampleCount rows. Step Temp5 is in knot intervals per
    /// sample: six knots and 11 samples give 0.5, so t = 0 and 0.5 in each of five intervals plus
    /// the final knot make 11 rows.
    /// </summary>
    private void InterpolateSpline(double[][] knots, double[][] result, int knotCount, int sampleCount) {
      double[] Temp1 = new double[knotCount];
      double[] Temp2 = new double[knotCount];
      double[] Temp3 = new double[knotCount];
      double Temp4;
      double Temp5 = (knotCount - 1.0) / (sampleCount - 1.0);
      for (int Temp6 = 0; Temp6 < 4; Temp6 ++) {
        int Temp8;
        int Temp7 = 0;
        // Solves for the slope at each knot of a natural cubic spline by a tridiagonal sweep from
        // the last knot down to the first; Temp2 holds elimination factors and Temp3 reduced
        // right-hand sides.
        Temp2[knotCount - 1] = 0.5f;
        Temp3[knotCount - 1] = 3 * (knots[knotCount - 1][Temp6] - knots[knotCount - 2][Temp6]) * Temp2[knotCount - 1];
        for (Temp8 = knotCount - 2; Temp8 > 0; Temp8 --) {
          Temp2[Temp8] = 1 / (4 - Temp2[Temp8 + 1]);
          Temp3[Temp8] = (3 * (knots[Temp8 + 1][Temp6] - knots[Temp8 - 1][Temp6]) - Temp3[Temp8 + 1]) * Temp2[Temp8];
        }
        Temp2[0] = 1 / (2 - Temp2[1]);
        Temp3[0] = (3 * (knots[1][Temp6] - knots[0][Temp6]) - Temp3[1]) * Temp2[0];
        Temp1[0] = Temp3[0];
        // Forward substitution turns the sweep into the slopes in Temp1.
        for (Temp8 = 1; Temp8 < knotCount; Temp8 ++) {
          Temp1[Temp8] = Temp3[Temp8] - Temp1[Temp8 - 1] * Temp2[Temp8];
        }
        Temp4 = 0;
        // Each interval's cubic matches the knot values and slopes at t = 0 and t = 1; Temp4
        // carries its leftover fraction into the next interval, keeping samples evenly spaced
        // across knots.
        for (Temp8 = 0; Temp8 < knotCount - 1; Temp8 ++) {
          double Temp9 = knots[Temp8 + 1][Temp6] - knots[Temp8][Temp6];
          double Temp10 = Temp1[Temp8 + 1] + Temp1[Temp8] - 2 * Temp9;
          double Temp11 = 3 * Temp9 - 2 * Temp1[Temp8] - Temp1[Temp8 + 1];
          double Temp12 = Temp1[Temp8];
          double Temp13 = knots[Temp8][Temp6];
          while (Temp4 < 0.999999) {
            double Temp14 = Temp4 * Temp4;
            result[Temp7 ++][Temp6] = Temp10 * Temp14 * Temp4 + Temp11 * Temp14 + Temp12 * Temp4 + Temp13;
            Temp4 += Temp5;
          }
          Temp4 -= 1;
        }
        // The last row is set to the final knot exactly.
        result[Temp7 ++][Temp6] = knots[Temp8][Temp6];
      }
    }

    /// <summary>
    /// Ring width is round(diagonal * C): diagonal 11180 and C 0.0003 give 3 entries. Entry 0 maps
    /// to the outer edge in FillRing, so colours run through the knots from the outside in.
    /// </summary>
    private void BuildRingColors(ref LensFlareRing ring) {
      int Temp1 = (int)(diagonal * ring.C + 0.5);
      ringColors = new double[Temp1][];
      for (int Temp2 = 0; Temp2 < Temp1; Temp2 ++) {
        ringColors[Temp2] = new double[4];
      }
      InterpolateSpline(ringColorKnots, ringColors, ringColorKnots.Length, Temp1);
    }

    /// <summary>
    /// Points outside A..E or B..F are dropped; otherwise the pixel at its row offset plus x times
    /// ChannelCount is blended.
    /// </summary>
    private void BlendPoint(int x, int y, double strength, double[] color) {
      if (x < A || x > E || y < B || y > F) {
        return;
      }
      BlendPixel(image.GetRowOffset(y) + x * image.ChannelCount, strength, color);
    }

    /// <summary>
    /// Steps along the longer span with two error counters: each step adds the x and y spans to
    /// Temp1 and Temp2 and moves one pixel on an axis when its counter passes the longer span. The
    /// start point is always offered to BlendPoint; later points also need x in 0..C-1 and y in
    /// 0..D-1.
    /// </summary>
    private void DrawLine(int x, int y, int endX, int endY, double strength, double[] color) {
      int Temp1 = 0;
      int Temp2 = 0;
      int Temp3 = endX - x;
      int Temp4 = endY - y;

      int Temp5 = Temp3 > 0 ? 1 : Temp3 == 0 ? 0 : -1;
      int Temp6 = Temp4 > 0 ? 1 : Temp4 == 0 ? 0 : -1;

      if (Temp3 < 0) {
        Temp3 = -Temp3;
      }
      if (Temp4 < 0) {
        Temp4 = -Temp4;
      }
      int Temp7 = Temp3 > Temp4 ? Temp3 : Temp4;

      BlendPoint(x, y, strength, color);
      for (int Temp8 = Temp7; Temp8 > 0; Temp8 --) {
        Temp1 += Temp3;
        Temp2 += Temp4;
        if (Temp1 > Temp7) {
          Temp1 -= Temp7;
          x += Temp5;
        }
        if (Temp2 > Temp7) {
          Temp2 -= Temp7;
          y += Temp6;
        }
        if (y >= 0 && y < D && x >= 0 && x < C) {
          BlendPoint(x, y, strength, color);
        }
      }
    }

    private void DrawGlow() {
      // Fixed seed, so the streak pattern repeats exactly for the same light position and
      // settings.
      Random Temp1 = new Random(0);
      double[] Temp2;
      int Temp3, Temp4;
      BuildProfile(ref flare.C, true);
      // The glow profile is built first; half its length sets the streak reach Temp5.
      int Temp5 = profile.Length / 2;

      Temp2 = flare.C.A;
      if (!flare.F) {
        Temp3 = 0;
        while (Temp3 <= 360) {
          // Within 10 of a multiple of 90 the angle advances by 1 or 2, elsewhere by 1 to 90, so
          // streaks crowd around four directions; dividing by 180 and multiplying by about pi
          // treats Temp3 as degrees.
          Temp4 = Temp3 < 10 || (Temp3 > 80 && Temp3 < 100) || (Temp3 > 170 && Temp3 < 190) || (Temp3 > 260 && Temp3 < 280) || Temp3 > 350 ? 2 : 90;
          Temp3 += Temp1.Next(Temp4) + 1;
          double Temp6 = Math.Cos(Temp3 / 1.8E+2 * 3.14159);
          double Temp7 = Math.Sin(Temp3 / 1.8E+2 * 3.14159);
          // Each streak runs through the light, reaching 0.70 to 0.97 of Temp5 on both sides.
          double Temp8 = 0.7 + Temp1.Next(10) * 0.03;
          int Temp9 = (int)(lightX + Temp5 * Temp6 * Temp8);
          int Temp10 = (int)(lightY + Temp5 * Temp7 * Temp8);
          int Temp14 = (int)(lightX - Temp5 * Temp6 * Temp8);
          int Temp15 = (int)(lightY - Temp5 * Temp7 * Temp8);
          DrawLine(Temp9, Temp10, Temp14, Temp15, 0.05, Temp2);
        }
        DrawDisc(ref flare.C);
      } else {
        // Three sets of 20 streaks aimed at the axis angle plus multiples of a fixed angle, each
        // jittered by -0.1 to -0.01 radians and reaching 0.20 to 0.29 of Temp5.
        double Temp16 = Math.Atan2(axisSin, axisCos);
        for (Temp3 = 1; Temp3 <= 3; Temp3 ++) {
          for (Temp4 = -10; Temp4 < 10; Temp4 ++) {
            double Temp17 = Temp16 + 1.0471966666666666 * Temp3 + (Temp1.Next(10) * 0.1 - 1) * 0.1;
            double Temp18 = Math.Cos(Temp17);
            double Temp19 = Math.Sin(Temp17);
            double Temp20 = 0.2 + Temp1.Next(10) * 0.01;
            int Temp21 = (int)(lightX + Temp5 * Temp18 * Temp20);
            int Temp22 = (int)(lightY + Temp5 * Temp19 * Temp20);
            int Temp23 = (int)(lightX - Temp5 * Temp18 * Temp20);
            int Temp24 = (int)(lightY - Temp5 * Temp19 * Temp20);
            DrawLine(Temp21, Temp22, Temp23, Temp24, 0.05, Temp2);
          }
        }
        DrawHexagon(ref flare.C);
      }
    }

    /// <summary>
    /// Paints pixels whose squared distance lies between the inner and outer radius squared. Temp6,
    /// the outer radius minus the rounded distance, indexes ringColors from 0 at the outer edge,
    /// and entry value 3 scales strength.
    /// </summary>
    private void FillRing(int left, int top, int right, int bottom, int ringX, int ringY, int innerRadius, int outerRadius, double strength) {
      int Temp1, Temp2;

      int Temp3 = image.ChannelCount;
      for (Temp2 = top; Temp2 <= bottom; Temp2 ++) {
        int Temp4 = image.GetRowOffset(Temp2) + left * Temp3;
        for (Temp1 = left; Temp1 <= right; Temp1 ++) {
          int Temp5 = (Temp1 - ringX) * (Temp1 - ringX) + (Temp2 - ringY) * (Temp2 - ringY);
          if (Temp5 <= outerRadius * outerRadius && Temp5 >= innerRadius * innerRadius) {
            int Temp6 = outerRadius - (int)(Math.Sqrt(Temp5) + 0.5f);
            BlendPixel(Temp4, strength * ringColors[Temp6][3], ringColors[Temp6]);
          }
          Temp4 += Temp3;
        }
      }
    }

    /// <summary>
    /// Centre is placed like an element using ring B; outer radius is round(diagonal * A), e.g.
    /// 11180 * 0.0012 gives 13, and with three colour entries the inner radius is 11. Tying the
    /// inner radius to the colour count keeps FillRing's index inside ringColors.
    /// </summary>
    private void DrawRing(ref LensFlareRing ring) {
      int Temp1 = lightX - centerX;
      int Temp2 = lightY - centerY;
      int Temp3 = (int)(centerX + Temp1 * ( 1 - ring.B));
      int Temp4 = (int)(centerY + Temp2 * ( 1 - ring.B));
      int Temp5 = (int)(diagonal * ring.A + 0.5);
      int Temp6 = Temp5 - (ringColors.Length - 1);
      if (Temp6 < 0) {
        Temp6 = 0;
      }
      int Temp7 = Temp3 - Temp5;
      int Temp8 = Temp4 - Temp5;
      int Temp9 = Temp3 + Temp5;
      int Temp10 = Temp4 + Temp5;
      if (Temp7 < A) {
        Temp7 = A;
      } else if (Temp7 > E) {
        Temp7 = E;
      }
      if (Temp8 < B) {
        Temp8 = B;
      } else if (Temp8 > F) {
        Temp8 = F;
      }
      if (Temp9 < A) {
        Temp9 = A;
      } else if (Temp9 > E) {
        Temp9 = E;
      }
      if (Temp10 < B) {
        Temp10 = B;
      } else if (Temp10 > F) {
        Temp10 = F;
      }
      FillRing(Temp7, Temp8, Temp9, Temp10, Temp3, Temp4, Temp6, Temp5, ring.D * flare.B);
    }

    /// <summary>
    /// Each element rebuilds profile before drawing and each ring rebuilds ringColors before
    /// DrawRing, so these pairs must stay together. Null element or ring arrays are skipped; the
    /// glow is always drawn last and builds its own profile.
    /// </summary>
    private void Render() {
      int Temp1;
      if (flare.D != null) {
        for (Temp1 = 0; Temp1 < flare.D.Length; Temp1 ++) {
          BuildProfile(ref flare.D[Temp1], false);
          if (!flare.F) {
            DrawDisc(ref flare.D[Temp1]);
          } else {
            DrawHexagon(ref flare.D[Temp1]);
          }
        }
      }
      if (flare.E != null) {
        for (Temp1 = 0; Temp1 < flare.E.Length; Temp1 ++) {
          BuildRingColors(ref flare.E[Temp1]);
          DrawRing(ref flare.E[Temp1]);
        }
      }
      DrawGlow();
    }

    /// <summary>
    /// Draws into the typed arrays taken from source's ImageData and returns source itself, not a
    /// new DIB.
    /// </summary>
    public static ImGearDIB WI(ImGearDIB source, ImGearPoint lightPoint, LensFlareSettings settings, IImGearRectangle region) {
      LensFlareFilter Temp1 = new LensFlareFilter(source, lightPoint, settings, region);
      Temp1.Render();
      return source;
    }
  }
}
