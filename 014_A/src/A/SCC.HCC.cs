/*
 * Prepares the per-page state and the TIFF tag set for one image in a TIFF file. KP derives the
 * width, height, samples, photometric interpretation, compression, predictor or fax coding, fill
 * order, extra samples and strip or tile layout from a raster page and the write options, and
 * checks fax pages through OP. GP instead fills the size, samples and photometric data from the
 * JPEG header found in an existing page's data. PP must create the metadata tree AL before QP, RP,
 * SP, TP or UP touch it. SP then turns the fields KP set into tags, while TP adds the color map
 * and ICC profile and UP adds the page, software, date and artist tags. LP, MP and NP build the
 * channel-name lists and the per-channel byte records for extra channels.
 */
using System;
using System.Reflection;
using System.Globalization;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.TIF;

// ReSharper disable once CheckNamespace
namespace A {
   internal partial class SCC : LY {
      public partial class HCC : IY {

         // ReSharper disable once InconsistentNaming
         internal void GP(VDB A, int B) {
            // GP fills E (width), F (height), CJ, BJ, AJ and JE from the JPEG header in the page
            // data, with B shifting the offset EJ. When EJ is zero nothing is read, so E and F
            // must already be set or the check at the end throws E418.
            if (EJ!=0) {
               MBC metaReader = new MBC();
               MBC.EBC readResult = null;
               // The stream is positioned at EJ + B from the origin RDB.A names before the
               // two-byte check.
               A.OB(EJ + B, RDB.A);
               MBC.YZB readParams = new MBC.YZB();
               A.BC = ABB.B;
               // 0xFFD8 is the JPEG start-of-image marker; when it is found, the stream is rewound
               // two bytes with RDB.B so the header reader sees the marker itself.
               if ((ushort)A.DC()==0xFFD8) {
                  long cur = A.OB(-2L, RDB.B);
                  readResult = metaReader.V(A, readParams);
               } else {
                  // Without the marker, the reader is pointed at the first strip instead: the
                  // StripOffsets value, taking its first element when it is an array and the
                  // scalar otherwise; with no StripOffsets tag the method throws E68.
                  int offset = 0;
                  ImGearMetadataLeaf stripOffsets = SO(ImGearTIFTagIDs.StripOffsets);
                  if (stripOffsets!=null) {
                     if ( stripOffsets.Data is Array ) {
                        offset = SCC.FMB( stripOffsets.Data, null )[ 0 ];
                     } else {
                        offset = SCC.WEB(stripOffsets.Data);
                     }
                     A.OB( offset, RDB.A );
                     readResult = metaReader.V( A, readParams );
                  } else {
                     ImGearException.ThrowError( ImGearErrorCodes.E68, GFC.B( 34313 ) );
                  }
               }

               // Fields change only when a header was read; header.F becomes the width E and
               // header.E the height F, matching how KP uses E and F.
               if (readResult != null && readResult.A!=null) {
                  MBC.EAC jpegHeader = readResult.A;
                  E = jpegHeader.F;
                  F = jpegHeader.E;
                  // A zero CJ (rows per strip) defaults to the full height, giving one strip.
                  if (CJ==0) {
                     CJ = F;
                  }
                  jpegHeader.XC(readResult);

                  // Header color models with no case here leave BJ as it was.
                  switch (jpegHeader.I) {
                     case MBC.AAC.H:
                        BJ = ImGearPhotoInterpretations.BlackIsZero;
                        break;
                     case MBC.AAC.D:
                     case MBC.AAC.E:
                        BJ = ImGearPhotoInterpretations.RGB;
                        break;
                     case MBC.AAC.F:
                        BJ = ImGearPhotoInterpretations.Separated;
                        break;
                     case MBC.AAC.C:
                        BJ = ImGearPhotoInterpretations.YCbCr;
                        break;
                  }

                  // Every sample gets the same bit depth, header.D, so JE ends up with AJ equal
                  // entries.
                  AJ = jpegHeader.G;
                  JE = new int[AJ];
                  for (int i=0; i<jpegHeader.G; i++) {
                     JE[i] = jpegHeader.D;
                  }
               }
            }
            if (E == 0 || F == 0) {
               ImGearException.ThrowError( ImGearErrorCodes.E418, "", E, F );
            }
         }

         /// <summary>
         /// Maps the generic compression to a TIFF Compression code. JPEG becomes JPEG_2 when B.GC
         /// is set or either JPEG_2 strip mode is chosen, and plain JPEG otherwise; compressions
         /// with no case here throw E43.
         /// </summary>
         public ImageGear.Formats.TIF.ImGearTIFFCompression HP(ImageGear.Formats.ImGearCompressions A, SCC.KCC B) {
            ImageGear.Formats.TIF.ImGearTIFFCompression r = ImageGear.Formats.TIF.ImGearTIFFCompression.Uncompressed;
            switch (A) {
               case ImageGear.Formats.ImGearCompressions.None:
               case ImageGear.Formats.ImGearCompressions.Uncompressed:
                  r = ImageGear.Formats.TIF.ImGearTIFFCompression.Uncompressed;
                  break;
               case ImageGear.Formats.ImGearCompressions.G3_1D:
                  r = ImageGear.Formats.TIF.ImGearTIFFCompression.CCITT_1D;
                  break;
               case ImageGear.Formats.ImGearCompressions.G3:
               case ImageGear.Formats.ImGearCompressions.G3_2D:
                  r = ImageGear.Formats.TIF.ImGearTIFFCompression.GROUP_3;
                  break;
               case ImageGear.Formats.ImGearCompressions.G4:
                  r = ImageGear.Formats.TIF.ImGearTIFFCompression.GROUP_4;
                  break;
               case ImageGear.Formats.ImGearCompressions.LZW:
                  r = ImageGear.Formats.TIF.ImGearTIFFCompression.LZW;
                  break;
               case ImageGear.Formats.ImGearCompressions.JPEG:
                  if (B.GC || B.YB == ImageGear.Formats.TIF.ImGearStripModes.JPEG_2_LITTLE_ENDIAN || B.YB == ImageGear.Formats.TIF.ImGearStripModes.JPEG_2_BIG_ENDIAN) {
                     r = ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG_2;
                  } else {
                     r = ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG;
                  }
                  break;
               case ImageGear.Formats.ImGearCompressions.PackBits:
                  r = ImageGear.Formats.TIF.ImGearTIFFCompression.Packbits;
                  break;
               case ImageGear.Formats.ImGearCompressions.AdobeDeflate:
                  r = ImageGear.Formats.TIF.ImGearTIFFCompression.Deflate;
                  break;
               default:
                  ImGearException.ThrowError( ImGearErrorCodes.E43 );
                  break;
            }
            return r;
         }

         /// <summary>
         /// Chooses PhotometricInterpretation from the color space of A, treating the Alpha and
         /// Extra flags alike; color spaces with no case keep the WhiteIsZero default. D is only
         /// ever set to true here, never cleared, so the caller's starting value survives the other
         /// paths.
         /// </summary>
         public static ImageGear.Formats.TIF.ImGearPhotoInterpretations IP(XY A, SCC.KCC B, ImageGear.Formats.ImGearCompressions C, ref bool D) {
            ImageGear.Formats.TIF.ImGearPhotoInterpretations r = ImageGear.Formats.TIF.ImGearPhotoInterpretations.WhiteIsZero;
            ImageGear.Core.ImGearRGBQuad[] palette = A.B.B;

            switch (A.A.Value) {
               case ImageGear.Core.ImGearColorSpaceIDs.RGB:
               case ImageGear.Core.ImGearColorSpaceIDs.RGB | ImageGear.Core.ImGearColorSpaceIDs.Alpha:
               case ImageGear.Core.ImGearColorSpaceIDs.RGB | ImageGear.Core.ImGearColorSpaceIDs.Extra:
               case ImageGear.Core.ImGearColorSpaceIDs.RGB | ImageGear.Core.ImGearColorSpaceIDs.Alpha | ImageGear.Core.ImGearColorSpaceIDs.Extra:
                  // RGB written as JPEG becomes YCbCr unless the shared ImGearCommonFormats.C()
                  // setting OB is 1.
                  if (C==ImageGear.Formats.ImGearCompressions.JPEG && ImageGear.Formats.ImGearCommonFormats.C().OB!=1) {
                     r = ImageGear.Formats.TIF.ImGearPhotoInterpretations.YCbCr;
                  } else {
                     r = ImageGear.Formats.TIF.ImGearPhotoInterpretations.RGB;
                  }
                  break;
               case ImageGear.Core.ImGearColorSpaceIDs.Gray:
               case ImageGear.Core.ImGearColorSpaceIDs.Gray | ImageGear.Core.ImGearColorSpaceIDs.Alpha:
               case ImageGear.Core.ImGearColorSpaceIDs.Gray | ImageGear.Core.ImGearColorSpaceIDs.Extra:
               case ImageGear.Core.ImGearColorSpaceIDs.Gray | ImageGear.Core.ImGearColorSpaceIDs.Alpha | ImageGear.Core.ImGearColorSpaceIDs.Extra:
                  r = ImageGear.Formats.TIF.ImGearPhotoInterpretations.BlackIsZero;
                  break;
               case ImageGear.Core.ImGearColorSpaceIDs.Palette:
                  // A palette that PaletteTools.G or PaletteTools.H recognises is written as grayscale instead of as
                  // a ColorMap.
                  if (PaletteTools.G(palette) || PaletteTools.H(palette)) {
                     // A one-bit first channel becomes WhiteIsZero unless the options' WB asks for
                     // BlackIsZero; deeper gray palettes are always BlackIsZero.
                     if (A.C[0]==1 && B.WB!=ImageGear.Formats.TIF.ImGearPhotoInterpretations.BlackIsZero) {
                        r = ImageGear.Formats.TIF.ImGearPhotoInterpretations.WhiteIsZero;
                     } else {
                        r = ImageGear.Formats.TIF.ImGearPhotoInterpretations.BlackIsZero;
                     }

                     // KP passes VJ as D, so these two palette and interpretation pairs are what
                     // later code finds in VJ; any other pair leaves it unchanged.
                     if ((PaletteTools.G(palette) && r==ImageGear.Formats.TIF.ImGearPhotoInterpretations.WhiteIsZero) ||
                        (PaletteTools.H(palette) && r==ImageGear.Formats.TIF.ImGearPhotoInterpretations.BlackIsZero)) {
                        D = true;
                     }
                  } else {
                     r = ImageGear.Formats.TIF.ImGearPhotoInterpretations.Palette;
                  }
                  break;
               case ImageGear.Core.ImGearColorSpaceIDs.Lab:
               case ImageGear.Core.ImGearColorSpaceIDs.Lab | ImageGear.Core.ImGearColorSpaceIDs.Extra:
                  r = ImageGear.Formats.TIF.ImGearPhotoInterpretations.CIELab;
                  break;
               case ImageGear.Core.ImGearColorSpaceIDs.CMYK:
               case ImageGear.Core.ImGearColorSpaceIDs.CMYK | ImageGear.Core.ImGearColorSpaceIDs.Extra:
                  r = ImageGear.Formats.TIF.ImGearPhotoInterpretations.Separated;
                  break;
            }
            return r;
         }

         /// <summary>
         /// Picks the planar configuration: VBC.A, where each sample gets its own strips, only for
         /// more than one sample, a compression other than JPEG, and C.EC set; otherwise VBC.B. KP
         /// multiplies the strip count by AJ for VBC.A, and SP writes the value only when AJ &gt;
         /// 1.
         /// </summary>
         public static SCC.VBC JP(int A, ImageGear.Formats.TIF.ImGearTIFFCompression B, SCC.KCC C) {
            SCC.VBC r = SCC.VBC.B;
            if (A>1 && B!=ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG && C.EC) {
               r = SCC.VBC.A;
            }
            return r;
         }

         /// <summary>
         /// Sets every field that SP and TP read for a page being written, and as a side effect
         /// changes C.VB for LZW and the default-branch compressions. It must run before SP, and it
         /// calls OP last because OP reads the BJ, RG and AJ set here.
         /// </summary>
         public void KP(ImageGear.Core.ImGearRasterPage A, ImageGear.Formats.ImGearCompressions B, SCC.KCC C, XY D) {
            SCC.HCC.GCC depthSum = new SCC.HCC.GCC();
            ImageGear.Core.ImGearDIB image = A.DIB;
            E = image.Width;
            F = image.Height;
            HJ = false;
            RJ = D;
            RG = HP(B, C);
            // JE holds the same array object as D.C, and AJ is its length, so each entry is one
            // sample's bit depth.
            AJ = D.C.Length;
            JE = D.C;

            // depthSum.A starts at zero and depthSum.B is applied to each channel depth; only the
            // LZW branch reads depthSum.A.
            depthSum.A = 0;
            Array.ForEach<int>(D.C, depthSum.B);

            ImageGear.Core.ImGearColorSpace cs = D.A;
            ImageGear.Core.ImGearRGBQuad[] rgba = D.B.B;

            // ReSharper disable once SwitchStatementMissingSomeCases
            switch (RG) {
               case ImageGear.Formats.TIF.ImGearTIFFCompression.LZW:
                  {
                     // The B predictor is used only when the options allow it and the pixel is
                     // either 8 bits in total with a palette PaletteTools.E accepts, or 16 bits or more in
                     // total.
                     if (C.MC && ((depthSum.A==8 && PaletteTools.E(rgba)) || depthSum.A>=16)) {
                        OJ = SCC.BCC.B;
                     } else {
                        OJ = SCC.BCC.A;
                     }

                     // LZW data is always written most-significant-bit first, whatever C.VB held
                     // before.
                     C.VB = ImageGear.Formats.ImGearFillOrder.MostSignificantBitToLeastSignificantBit;
                     break;
                  }
               case ImageGear.Formats.TIF.ImGearTIFFCompression.CCITT_1D:
                  NJ = SCC.CCC.A;
                  break;
               case ImageGear.Formats.TIF.ImGearTIFFCompression.GROUP_3:
                  {
                     // The two CCC codes in each branch differ by whether C.FC is set; G3_2D picks
                     // the 2D pair, which SP later turns into Group3Options bit 0.
                     if (B!=ImageGear.Formats.ImGearCompressions.G3_2D) {
                        // The current page's fax flag is read from C.FC, because MJ is reloaded
                        // from it only at the end of this method.
                        if (!C.FC) {
                           NJ = SCC.CCC.B;
                        } else {
                           NJ = SCC.CCC.C;
                        }
                     } else {
                        if (!C.FC) {
                           NJ = SCC.CCC.D;
                        } else {
                           NJ = SCC.CCC.E;
                        }
                     }
                     break;
                  }
               case ImageGear.Formats.TIF.ImGearTIFFCompression.GROUP_4:
                  NJ = SCC.CCC.F;
                  break;
               // Uncompressed output keeps the fill order from C.VB, as do the CCITT cases above.
               case ImageGear.Formats.TIF.ImGearTIFFCompression.Uncompressed:
                  break;
               // All other compressions, such as PackBits, Deflate, JPEG and JPEG_2, are forced to
               // most-significant-bit-first fill order.
               default:
                  C.VB = ImageGear.Formats.ImGearFillOrder.MostSignificantBitToLeastSignificantBit;
                  break;
            }
            // VI is derived after the switch so that it sees any fill order the switch forced.
            VI = C.VB==ImageGear.Formats.ImGearFillOrder.MostSignificantBitToLeastSignificantBit ? SCC.YBC.A : SCC.YBC.B;
            // BJ must be set before OP runs, because OP rejects non-gray interpretations for fax
            // pages; VJ receives IP's palette flag.
            BJ = IP(D, C, B, ref VJ);

            // Extra samples are the depths beyond the color space's color channels; for example,
            // RGB plus alpha gives 4 - 3 = 1 entry. When the image is not premultiplied, IJ[0]
            // stays 0 from array initialisation.
            int extraChannelCount = D.C.Length - cs.ColorChannelCount;
            if (extraChannelCount>0) {
               IJ = new short[extraChannelCount];
               if (cs.IsPremultiplied) {
                  IJ[0] = 1; //Associated Alpha mode;
               }
               for (int i = 1; i<extraChannelCount; i++) {
                  IJ[i] = 0; //Unspecified data mode;
               }
            }

            // PJ and QJ hold one record or name per extra channel, plus a leading one when the
            // image is premultiplied, in the same order.
            PJ = NP(image.ExtraChannelInfo, cs.IsPremultiplied);
            QJ = LP(image.ExtraChannelInfo, cs.IsPremultiplied);
            FJ = JP(AJ, RG, C);

            // Zero width or height is rejected before the strip math, which divides by a CJ
            // derived from F.
            if (E == 0 || F == 0) {
               ImGearException.ThrowError( ImGearErrorCodes.E418, GFC.B( 34831 ), E, F );
            }

            int stripCount = 1;
            // Old-style JPEG uses one strip covering all F rows.
            if (RG == ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG) {
               CJ = F;
               stripCount = 1;
            } else {
               // Both JPEG_2 strip modes switch to tiles. SCC.ZLB gives the tile width JJ and
               // length KJ, HJ makes SP write tile tags, and the tile count is C.JC * C.IC.
               if (C.YB == ImageGear.Formats.TIF.ImGearStripModes.JPEG_2_LITTLE_ENDIAN) {
                  bool result = SCC.ZLB(C, E, F, out JJ, out KJ);
                  HJ = true;
                  stripCount = C.JC * C.IC;
                  CJ = C.LC;
               } else if (C.YB == ImageGear.Formats.TIF.ImGearStripModes.JPEG_2_BIG_ENDIAN) {
                  bool result = SCC.ZLB(C, E, F, out JJ, out KJ);
                  HJ = true;
                  stripCount = C.JC * C.IC;
                  CJ = C.LC;
               } else if (C.YB == ImageGear.Formats.TIF.ImGearStripModes.WINDOWS_DIB) {
                  // WINDOWS_DIB asks for C.AC strips, at most one per row. For JPEG_2 the count is
                  // then recomputed as the ceiling of F / CJ; for example, F = 100 and CJ = 33
                  // give 3, plus 1 for the remainder, so 4 strips.
                  stripCount = Math.Min(C.AC, F);
                  CJ = HCB.F(F, stripCount);
                  if ( RG == ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG_2 ) {
                     stripCount = F / CJ;
                     if ( F % CJ != 0 ) {
                        stripCount++;
                     }
                  }
               } else {
                  // Other modes size strips from the row size recSize, taken from LBB.X() or
                  // HCB.F(Width, 8). CJ is C.ZB divided by it, at least 1 and at most F; for
                  // example, ZB = 8192 and recSize = 3000 give CJ = 2, and a row larger than ZB
                  // still gives CJ = 1.
                  int recSize;
                  if ((object) image is LBB) {
                     recSize = ( (LBB) (object) image ).X( );
                  } else {
                     recSize = HCB.F( image.Width, 8 );
                  }
                  CJ = Math.Max(C.ZB/recSize, 1);
                  CJ = Math.Min(CJ, F);
                  stripCount = HCB.F(F, CJ);
               }
               // With separate planes each sample has its own strips, so the count grows by AJ;
               // for example, 4 strips with 3 samples become 12.
               if (FJ == SCC.VBC.A) {
                  stripCount *= AJ;
               }
            }

            // XG and DJ get one slot per strip or tile; SP writes them as the strip or tile
            // offsets and byte counts.
            XG = new int[stripCount];
            DJ = new int[stripCount];

            // OD takes the page resolution and is passed by ref to SCC.IOB; SP later writes its
            // units and X/Y ratios.
            OD = image.ImageResolution;
            SCC.IOB( ref OD );

            XE = A.Orientation.Value;

            // A set fax flag runs OP's checks, which throw at the first failure.
            MJ = C.FC;
            if (MJ) {
               OP(image, this);
            }
         }

         /// <summary>
         /// Builds the extra-channel name list. When B is set, index 0 holds the fixed GFC.B(34890)
         /// entry and the channel names follow, shifted by one to match the leading record NP
         /// writes. A null A yields just that optional entry, or an empty array.
         /// </summary>
         public static string[] LP(ImageGear.Core.ImGearExtraChannelInfo[] A, bool B) {
            int ch = A==null ? 0 : A.Length;

            string[] names = new string[ch+(B ? 1 : 0)];
            if (B) {
               names[0] = GFC.B( 34890 );
            }
            for (int i = 0; i<ch; ++i) {
               names[i+(B ? 1 : 0)] = A[i].Name;
            }
            return names;
         }

         /// <summary>
         /// Packs strings as length-prefixed bytes: one length byte, then one byte per char, or a
         /// single 0 byte for a null entry. For example, {"ab", null} gives 2, 'a', 'b', 0. Both
         /// the length and each char keep only their low 8 bits, and a null array returns null.
         /// </summary>
         public static byte[] MP(string[] A) {
            if (A == null) {
               return null;
            }

            // The first pass counts one prefix byte per entry plus each string's length, so the
            // buffer is sized exactly.
            int sumlen = 0;
            int posiner = 0;

            foreach (string iter in A) {
               sumlen++;
               if (iter != null) {
                  sumlen += iter.Length;
               }
            }

            byte[] buf = new byte[sumlen];
            foreach (string iter in A) {
               if (iter != null) {
                  buf[posiner++] = (byte)iter.Length;
                  foreach (char jter in iter) {
                     buf[posiner++] = (byte)jter;
                  }
               } else {
                  buf[posiner++] = 0;
               }
            }
            return buf;
         }

         /// <summary>
         /// Builds 14 bytes per extra channel, plus a leading record when B is set. Bytes 0-1 hold
         /// mi big-endian, 2-9 the color value or a 6-byte spot ID, 10-11 the opacity big-endian,
         /// and 12 the mask byte; byte 13 stays zero. For example, two channels with B set give 42
         /// bytes.
         /// </summary>
         public static byte[] NP(ImageGear.Core.ImGearExtraChannelInfo[] A, bool B) {
            int ch = A==null ? 0 : A.Length;
            byte[] buf = new byte[(ch+(B ? 1 : 0))*14];
            // The premultiplied record is zero except for opacity 100 in byte 11 and mask byte 1.
            if (B) {
               for (int i = 0; i<14; ++i) {
                  buf[i] = 0;
               }
               buf[11] = 100;
               buf[12] = 1;
            }
            for (int i = 0; i<ch; ++i) {
               // oi moves each channel past the leading record when B is set.
               int oi = B ? i+1 : i;
               // 0 - for Default (Alpha color,RGB) format
               // 2 - for CMYK, 
               // 7 - for Lab
               short mi = 0;
               short op = 0;
               byte msk = 0xff; //not set mask

               ImageGear.Core.ImGearExtraChannelInfo ici = A[i];
               if (ici is ImageGear.Core.ImGearColorChannelInfo) {
                  ImageGear.Core.ImGearPixel px;
                  ImageGear.Core.ImGearColorSpace cs = ((ImageGear.Core.ImGearColorChannelInfo)ici).ColorSpace;

                  // Color spaces other than RGB, CMYK and Lab leave mi at 0.
                  switch (cs.Value) {
                     case ImageGear.Core.ImGearColorSpaceIDs.RGB:
                        mi = 0;
                        break;
                     case ImageGear.Core.ImGearColorSpaceIDs.CMYK:
                        mi = 2;
                        break;
                     case ImageGear.Core.ImGearColorSpaceIDs.Lab:
                        mi = 7;
                        break;
                  }

                  // Mask channels store 0 for MaskedColors mode and 1 for any other mode; plain
                  // color or spot channels store 2, and channels of neither kind keep 0xff.
                  if (ici is ImageGear.Core.ImGearMaskColorChannelInfo) {
                     msk = (byte)(((ImageGear.Core.ImGearMaskColorChannelInfo)ici).Mode==ImageGear.Core.ImGearMaskChannelModes.MaskedColors ? 0 : 1);
                  } else {
                     msk = 2;
                  }

                  px = ((ImageGear.Core.ImGearColorChannelInfo)ici).GetColorValueCopy();

                  // Lab values are rescaled. L goes from 0..65535 to 0..10000, so 32768 gives
                  // 5000. a and b are offset by 0x7fff, with results of zero or below clamped to 0
                  // and the rest scaled by 100/255, so 0x80FE gives 255 and then 100.
                  if (mi == 7) { //lab
                     px[0] = (int)(short)((ushort)px[0]*(10000)/65535);
                     for (int j = 1; j<3; ++j) {
                        px[j] = (int)(short)((ushort)px[j]-0x7fff);
                        if (px[j] <= 0) {
                           px[j] = 0;
                        } else {
                           px[j] = (int)(short)((ushort)px[j]*(100)/255);
                        }
                     }
                  }

                  // Each channel takes two big-endian bytes starting at byte 2, so four channels
                  // fill bytes 2-9.
                  for (int j = 0, k = px.ChannelCount; j<k; ++j) {
                     buf[oi*14+j*2+2] = (byte)(px[j]>>8);
                     buf[oi*14+j*2+3] = (byte)(px[j]);
                  }
                  op = (short)((ImageGear.Core.ImGearColorChannelInfo)ici).Opacity;

               } else if (ici is ImageGear.Core.ImGearSpotChannelInfo) {

                  // For spot channels, mi is the vendor ID, reinterpreted through ushort into the
                  // 16-bit field.
                  mi = (short)((ushort)((ImageGear.Core.ImGearSpotChannelInfo)ici).VendorID);
                  if (ici is ImageGear.Core.ImGearMaskSpotChannelInfo) {
                     msk = (byte)(((ImageGear.Core.ImGearMaskSpotChannelInfo)ici).Mode==ImageGear.Core.ImGearMaskChannelModes.MaskedColors ? 0 : 1);
                  } else {
                     msk = 2;
                  }

                  // Only the low 48 bits of ColorID are kept, written most significant byte first
                  // into bytes 2-7.
                  ulong cc = (ulong)((ImageGear.Core.ImGearSpotChannelInfo)ici).ColorID;
                  for (byte j = 0; j<6; ++j) {
                     buf[oi*14+j+2] = (byte)(cc>>(8*(5-j)));
                  }
                  op = (short)((ImageGear.Core.ImGearSpotChannelInfo)ici).Opacity;
               } else {
                  for (int j = 0; j<7; ++j) {
                     buf[oi*14+j+2] = 0;
                  }
               }


               buf[oi*14+0] = (byte)(mi>>8);
               buf[oi*14+1] = (byte)(mi);
               buf[oi*14+10] = (byte)(op>>8);
               buf[oi*14+11] = (byte)(op);
               buf[oi*14+12] = msk; //Mask
            }

            return buf;
         }

         /// <summary>
         /// Checks that a fax page fits the fax profile and throws at the first failure. The width
         /// must be one of three fixed values, the interpretation gray, the compression GROUP_3,
         /// the first channel one bit deep, and there must be only one sample. Each throw passes a
         /// distinct index, 0 to 4, after its message.
         /// </summary>
         private void OP(ImageGear.Core.ImGearDIB A, SCC.HCC B) {
            int bitsPerSample = A.I();
            int depth = A.J();

            if (A.Width!=1728 && A.Width!=2048 && A.Width!=2432) {
               ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.E418,
                  GFC.B(34915), 0, 0);
            } else if (B.BJ!=ImageGear.Formats.TIF.ImGearPhotoInterpretations.WhiteIsZero && B.BJ!=ImageGear.Formats.TIF.ImGearPhotoInterpretations.BlackIsZero) {
               ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.E418,
                  GFC.B(34998), 1, 0);
            } else if (B.RG!=ImageGear.Formats.TIF.ImGearTIFFCompression.GROUP_3) {
               ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.E43,
                  GFC.B(35101), 2, 0);
            } else if (A.ChannelDepths[0]!=1) {
               ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.E418,
                  GFC.B(35176), 3, 0);
            } else if (B.AJ!=1) {
               ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.E68,
                  GFC.B(35255), 4, 0);
            }

            // This check is not part of the else-if chain above. It passes when A.I() is 204 or
            // A.J() is 98 or 196, and otherwise throws E418 with index 5.
            if ((bitsPerSample!=204) && ((depth!=98)&&(depth!=196))) {
               ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.E418, 
                  GFC.B(35354), 5, 0);
            }
         }

         #region Metadata

         /// <summary>
         /// Starts a fresh, empty TIFF metadata tree and drops any tags from an earlier page; QP,
         /// RP, SP, TP and UP all need AL set first.
         /// </summary>
         public void PP() {
            AL = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.Tiff, (int)ImageGear.Formats.ImGearMetadataFormats.Tiff);
         }

         /// <summary>
         /// Removes the leaf SO finds for the tag, if there is one; a missing tag is not an error.
         /// </summary>
         public void QP(ImageGear.Formats.ImGearTIFTagIDs A) {
            ImageGear.Core.ImGearMetadataLeaf addTag = SO(A);
            if (addTag!=null) {
               AL.Children.Remove(addTag);
            }
         }

         /// <summary>
         /// Upserts a tag: any leaf SO finds for it is removed before the new one is added, so
         /// calling RP again replaces the value.
         /// </summary>
         private void RP(ImageGear.Formats.ImGearTIFTagIDs A, object B, ImageGear.Formats.ImGearNativeDataTypes C) {
            ImageGear.Core.ImGearMetadataLeaf addTag = SO(A);
            if (addTag!=null) {
               AL.Children.Remove(addTag);
            }
            AL.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.Tiff, (int)A, B, C, true));
         }

         /// <summary>
         /// Passes a leaf's tag, data and native type to the other RP; a native type that is not an
         /// ImGearNativeDataTypes value throws INVALID_PARAM naming the actual type.
         /// </summary>
         private void RP(ImageGear.Core.ImGearMetadataLeaf A) {
            if (!(A.NativeType is ImageGear.Formats.ImGearNativeDataTypes)) {
               ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAM,
                  GFC.B( 35439 )+A.NativeType.GetType().ToString()+GFC.B( 28666 ));
            }
            RP((ImageGear.Formats.ImGearTIFTagIDs)A.Tag, A.Data, (ImageGear.Formats.ImGearNativeDataTypes)A.NativeType);
         }

         /// <summary>
         /// Writes the tags for the state KP set, so KP must run first. Each RP replaces any
         /// earlier value, so calling SP over a tree that already holds these tags overwrites them.
         /// </summary>
         public void SP(XY A) {
            RP(ImGearTIFTagIDs.ImageWidth, E, ImGearNativeDataTypes.SIGNEDLONG);
            RP(ImGearTIFTagIDs.ImageLength, F, ImGearNativeDataTypes.SIGNEDLONG);
            RP(ImGearTIFTagIDs.SamplesPerPixel, (short)AJ, ImGearNativeDataTypes.SIGNEDSHORT);
            // BitsPerSample is narrowed from JE's ints to shorts, one per sample.
            short[] bitsPerSample = new short[JE.Length];
            for (int i = 0; i<JE.Length; ++i) {
               bitsPerSample[i] = (short)JE[i];
            }
            RP(ImGearTIFTagIDs.BitsPerSample, bitsPerSample, ImGearNativeDataTypes.SIGNEDSHORT);

            if (IJ!=null) {
               RP(ImGearTIFTagIDs.ExtraSamples, IJ, ImGearNativeDataTypes.SIGNEDSHORT);
            }

            RP(ImGearTIFTagIDs.PhotometricInterpretation, (short)BJ, ImGearNativeDataTypes.SIGNEDSHORT);
            RP(ImGearTIFTagIDs.FillOrder, (short)(ushort)VI, ImGearNativeDataTypes.SIGNEDSHORT);
            if (AJ>1) {
               RP(ImGearTIFTagIDs.PlanarConfiguration, (short)(ushort)FJ, ImGearNativeDataTypes.SIGNEDSHORT);
            }
            RP(ImGearTIFTagIDs.Compression, (short)RG, ImGearNativeDataTypes.SIGNEDSHORT);
            // HJ picks strip or tile tags. Sizes up to 0xffff use the SIGNEDSHORT form and larger
            // ones SIGNEDLONG, so CJ = 70000 is written as a long.
            if (!HJ) {
               RP(ImGearTIFTagIDs.StripOffsets, XG, ImGearNativeDataTypes.SIGNEDLONG);
               RP(ImGearTIFTagIDs.StripByteCounts, DJ, ImGearNativeDataTypes.SIGNEDLONG);
               if (CJ<=0xffff) {
                  RP(ImGearTIFTagIDs.RowsPerStrip, (short)CJ, ImGearNativeDataTypes.SIGNEDSHORT);
               } else {
                  RP(ImGearTIFTagIDs.RowsPerStrip, CJ, ImGearNativeDataTypes.SIGNEDLONG);
               }
            } else {
               RP(ImGearTIFTagIDs.TileOffsets, XG, ImGearNativeDataTypes.SIGNEDLONG);
               RP(ImGearTIFTagIDs.TileByteCounts, DJ, ImGearNativeDataTypes.SIGNEDLONG);
               if (JJ<=0xffff) {
                  RP(ImGearTIFTagIDs.TileWidth, (short)JJ, ImGearNativeDataTypes.SIGNEDSHORT);
               } else {
                  RP(ImGearTIFTagIDs.TileWidth, JJ, ImGearNativeDataTypes.SIGNEDLONG);
               }
               if (KJ<=0xffff) {
                  RP(ImGearTIFTagIDs.TileLength, (short)KJ, ImGearNativeDataTypes.SIGNEDSHORT);
               } else {
                  RP(ImGearTIFTagIDs.TileLength, KJ, ImGearNativeDataTypes.SIGNEDLONG);
               }
            }
            RP(ImGearTIFTagIDs.Orientation, (short)XE, ImGearNativeDataTypes.SIGNEDSHORT);

            // The resolution unit goes through SCC.JOB, and X and Y are written as rational
            // numerator/denominator pairs from OD.
            ImageGear.Formats.TIF.ImGearTIFFResolutionUnit resU = SCC.JOB(OD.Units);
            ImageGear.Core.ImGearRationalInt resX = new ImageGear.Core.ImGearRationalInt(OD.XNumerator, OD.XDenominator);
            ImageGear.Core.ImGearRationalInt resY = new ImageGear.Core.ImGearRationalInt(OD.YNumerator, OD.YDenominator);
            RP(ImGearTIFTagIDs.ResolutionUnit, (short)resU, ImGearNativeDataTypes.SIGNEDSHORT);
            RP(ImGearTIFTagIDs.XResolution, resX, ImGearNativeDataTypes.RATIONALINT);
            RP(ImGearTIFTagIDs.YResolution, resY, ImGearNativeDataTypes.RATIONALINT);

            // A Predictor tag is kept only for LZW, so any existing one is removed otherwise; the
            // LZW branch below writes OJ.
            if (RG!=ImageGear.Formats.TIF.ImGearTIFFCompression.LZW) {
               ImageGear.Core.ImGearMetadataLeaf delLZWTag = SO(ImGearTIFTagIDs.Predictor);
               if (delLZWTag!=null) {
                  AL.Children.Remove(delLZWTag);
               }
            }

            // Group3Options is a bit set: 1 for the 2D codes CCC.D and CCC.E, plus 4 for fax
            // pages. For example, a G3_2D fax page gives 5 and a 1D non-fax page gives 0.
            if (RG==ImageGear.Formats.TIF.ImGearTIFFCompression.GROUP_3) {
               int op = 0;

               if (NJ==SCC.CCC.D || NJ==SCC.CCC.E) {
                  op = 1;
               }
               if (MJ) {
                  op+=4;
               }

               RP(ImGearTIFTagIDs.Group3Options, op, ImGearNativeDataTypes.SIGNEDLONG);
            } else if (RG==ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG) {
               int[] dataSample = new int[AJ];
               RAB.O(dataSample, 0);
               short[] subSampling = { 2, 1 };
               RAB.O(subSampling, (short)0);
               RP( ImGearTIFTagIDs.JPEGProc, 1, ImGearNativeDataTypes.SHORT );
               RP( ImGearTIFTagIDs.JPEGQTables, dataSample, ImGearNativeDataTypes.SIGNEDLONG );
               RP( ImGearTIFTagIDs.JPEGDCTables, dataSample, ImGearNativeDataTypes.SIGNEDLONG );
               RP( ImGearTIFTagIDs.JPEGACTables, dataSample, ImGearNativeDataTypes.SIGNEDLONG );
               RP( ImGearTIFTagIDs.YCbCrSubSampling, subSampling, ImGearNativeDataTypes.SHORT );
               RP( ImGearTIFTagIDs.JPEGInterchangeFormat, 0, ImGearNativeDataTypes.SIGNEDLONG );
               RP( ImGearTIFTagIDs.JPEGInterchangeFormatLength, 0, ImGearNativeDataTypes.SIGNEDLONG );
            }
            else if ( RG == ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG_2 ) {
               // JPEG_2 removes every old-style JPEG tag, so none survives from an earlier value.
               QP( ImGearTIFTagIDs.JPEGProc );
               QP( ImGearTIFTagIDs.JPEGQTables );
               QP( ImGearTIFTagIDs.JPEGDCTables );
               QP( ImGearTIFTagIDs.JPEGACTables );
               QP( ImGearTIFTagIDs.YCbCrSubSampling );
               QP( ImGearTIFTagIDs.JPEGInterchangeFormat );
               QP( ImGearTIFTagIDs.JPEGInterchangeFormatLength );
            }
            else if ( RG == ImageGear.Formats.TIF.ImGearTIFFCompression.LZW ) {
               RP( ImGearTIFTagIDs.Predictor, (ushort)OJ, ImGearNativeDataTypes.SIGNEDSHORT );
            }
            // WhitePoint and PrimaryChromaticities are removed for every compression.
            QP(ImGearTIFTagIDs.WhitePoint);
            QP(ImGearTIFTagIDs.PrimaryChromaticities);
         }

         public void TP(ImageGear.Core.ImGearRasterPage A, XY B) {
            // For a Palette interpretation, ColorMap holds all reds, then all greens, then all
            // blues, each 8-bit value moved to the high byte. For example, Red 0xFF becomes
            // 0xFF00, and 256 colors give 768 entries.
            if (BJ==ImageGear.Formats.TIF.ImGearPhotoInterpretations.Palette) {
               ImageGear.Core.ImGearRGBQuad[] palette = B.B.B;
               int cou = palette.Length;
               short[] ColorMapMin = new short[3*cou];

               for (int i = 0; i<cou; i++) {
                  ColorMapMin[i] = (short)((ushort)palette[i].Red<<8);
                  ColorMapMin[i+cou] = (short)((ushort)palette[i].Green<<8);
                  ColorMapMin[i+2*cou] = (short)((ushort)palette[i].Blue<<8);
               }
               RP(ImGearTIFTagIDs.ColorMap, ColorMapMin, ImGearNativeDataTypes.SIGNEDSHORT);
            }
            // The ICC profile tag is always removed first, so a page with no profile in B.B.A
            // carries none.
            QP(ImGearTIFTagIDs.INTERCOLORPROFILE);
            if (B.B.A != null) {
               RP(ImGearTIFTagIDs.INTERCOLORPROFILE, B.B.A.ProfileData, ImGearNativeDataTypes.ASCIIINTERCOLORPROFILE);
            }
         }

         /// <summary>
         /// Adds per-page descriptive tags. When D.XB is set, PageNumber holds B then C, and a C
         /// greater than 1 sets value 2 in NewSubfileType; C = 1 writes 0.
         /// </summary>
         public void UP(ImageGear.Core.ImGearRasterPage A, int B, int C, SCC.KCC D) {
            uint op = 0;

            if (C>1) {
               op |= 2;
            }
            RP(ImGearTIFTagIDs.NewSubfileType, (int)op, ImGearNativeDataTypes.SIGNEDLONG);

            if (D.XB) {
               short[] kl = new short[2];
               kl[0] = (short)B;
               kl[1] = (short)C;
               RP(ImGearTIFTagIDs.PageNumber, kl, ImGearNativeDataTypes.SIGNEDSHORT);
            }

            string software = GFC.B( 35486 );
            RP(ImGearTIFTagIDs.Software, software, ImGearNativeDataTypes.ASCII);

            // DateTime is the current local time, formatted with GFC.B(35505) under the invariant
            // culture so the text does not change with the machine's locale.
            System.DateTime s = DateTime.Now;
            string date = s.ToString(GFC.B(35505), CultureInfo.InvariantCulture);
            RP(ImGearTIFTagIDs.DateTime, date, ImGearNativeDataTypes.ASCII);

            // The Artist tag is skipped for fax pages. Otherwise it holds the
            // AssemblyCopyrightAttribute of the assembly that called UP, or UJ when that assembly
            // has none.
            if (!D.FC) {
               string copyright;
               var aa = Assembly.GetCallingAssembly();
               object[] attrs = aa.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
               if (attrs.Length!=0) {
                  copyright = ((AssemblyCopyrightAttribute)attrs[0]).Copyright;
               } else {
                  copyright = UJ;
               }

               RP(ImGearTIFTagIDs.Artist, copyright, ImGearNativeDataTypes.ASCII);
            }
         }
         #endregion
      }

   }
}
