/*
 * Decodes one frame of DICOM pixel data from the stream EH into an ImGearRasterPage. Uncompressed
 * layouts (1-bit, 8-bit, 16-bit with optional overlay bit planes, 32-bit, 4:2:2, interleaved and
 * planar 3-channel) are read row by row from the offset CR.J plus the frame index CR.S times one
 * frame's byte size. Run-length rows are unpacked through RunLengthDecoder, and encapsulated data
 * is located by TQ and SQ, then handed to JpegCodec or the JP2 format filter. Truncated input
 * gives a warning instead of an exception, and every parser leaves EH rewound to position 0. YQ
 * can afterwards expand palette indices in place into three-channel colour.
 */
using LBB = A.InterleavedDIB;
using JZ = A.KZ;
using ImageGear.Core;
using ImageGear.Processing;
using ImageGear.Formats.DICOM;
using ImageGear.Formats;
using System;
using System.Collections.Generic;
using System.IO;

namespace A
{
   internal partial class DicomCodec : LY
   {
      #region Inner
      #region ImageDataParser
      public partial class UFC : IY
      {
         ///////////////////////////////////////////////////////////////////////
         // UFC constructors

         public UFC(VDB stream)
         {
            ER();
            // EH is the single stream every parser below seeks in and rewinds, so only one parse
            // should run on an instance at a time.
            this.EH = stream;
            // XJ.I supplies the byte order that JQ and KQ copy into EH.BC and that MQ and NQ test
            // for big-endian.
            this.XJ = new DicomCodec.QFC();
         }

         public UFC(VDB stream, int frameIndex)
         {
            ER();
            this.EH = stream;
            // Clamping keeps the frame index at zero or above, so the seek offsets CR.J plus frame
            // size times CR.S never fall before CR.J.
            if (frameIndex < 0) frameIndex = 0;
            this.CR.S = frameIndex;
         }

         ///////////////////////////////////////////////////////////////////////
         // UFC methods

         /*
          * Parses one bit 1-channel data.
          *
          * @param data Byte array of data.
          * @param bitOffset Offset of the bit.
          * @return One bit value.
          */
         private byte BQ(byte[] data, int bitOffset)
         {
            // Pixels are packed eight to a byte, so bitOffset 13 reads byte 1; the shift below is
            // then 13 - 8 = 5.
            byte value = data[bitOffset / 8];

            // This is bitOffset mod 8. Pixel 0 takes the mask DicomCodec.VN as it stands, and each later
            // pixel in the byte moves it one bit lower.
            int shift = bitOffset - bitOffset / 8 * 8;
            byte mask = DicomCodec.VN;
            // The mask starts at DicomCodec.VN and moves right once per pixel position, so the
            // position given by shift picks a bit further right in the byte.
            for (int i = 0; i < shift; i++)
            {
               mask = (byte)(mask >> 1);
            }

            // The masked bit is moved to bit 0, so the value is either
            // 0 or 1.
            return (byte)((value & mask) != 0 ? 1 : 0);
         }

         /*
          * Parses 1-bit monochrome Pixel Data.
          *
          * @param page Raster containing data.
          * @param syntaxInfo Contains data about encapsulated syntax and transfer syntax.
          */
         private void CQ(ImGearRasterPage page, DicomFormat.DicomParameters syntaxInfo)
         {
            VDB stream = this.EH;
            // Rows are padded to whole bytes: 10 pixels need (10 + 7) / 8 = 2 bytes and 16 pixels
            // need exactly 2.
            int bytesPerRow = (this.CR.D + 7) / 8;
            // Frame S starts after S whole frames of CR.C rows; with J = 100, C = 4, 2 bytes per
            // row and S = 2, the seek goes to 100 + 4 * 2 * 2 = 116.
            stream.OB((long)this.CR.J + (long)this.CR.C * bytesPerRow * this.CR.S, RDB.E_IGSEEK_SET);
            byte[] rowBuffer = new byte[bytesPerRow];
            try
            {
               for (int i = 0; i < this.CR.C; i++)
               {
                  ImGearArrayRef raster = page.DIB.GetRaster(i);
                  byte[] content = (byte[])raster.Content;
                  stream.MB(rowBuffer, 0, bytesPerRow);
                  for (int j = 0; j < this.CR.D; j++)
                  {
                     // Each pixel's 0 or 1 is written to three consecutive bytes, so the raster
                     // row must hold three bytes per pixel, and the stored values stay 0 and 1
                     // instead of being scaled.
                     for (int channel = 0; channel < 3; channel++)
                     {
                        int index = j * 3 + channel;
                        content[raster.Offset + index] = this.BQ(rowBuffer, j);
                     }
                  }
               }
            }
            catch (EndOfStreamException ex)
            {
               // A short stream ends the loop early: rows already filled stay, later rows keep
               // their previous content, and only a warning is raised.
               ImGearWarning.D((ImGearErrorCodes)WJ, QHC.B(245424));
               // The message is passed on to MOB only when the DicomCodec.EO switch is on.
               if (DicomCodec.EO)
               {
                  DicomCodec.MOB(ex.Message, QHC.B(245511));
               }
            }
            finally
            {
               // Rewinding in finally happens on success, truncation and any other exception
               // alike, so callers always get EH back at position 0.
               stream.OB(0L, RDB.E_IGSEEK_SET);
            }
         }

         /*
         * Parses 8, 24 bit channel data and legacy 12 bit data.
         *
         * @param page Raster containing data.
         * @param syntaxInfo Contains data about encapsulated syntax and transfer syntax.
         */
         private void DQ(ImGearRasterPage page, DicomFormat.DicomParameters syntaxInfo)
         {
            VDB stream = this.EH;
            // One byte per sample, so a frame is C * D bytes and frame S starts C * D * S bytes
            // past CR.J.
            stream.OB((long)this.CR.J + (long)this.CR.C * this.CR.D * this.CR.S, RDB.E_IGSEEK_SET);
            try
            {
               for (int i = 0; i < this.CR.C; i++)
               {
                  ImGearArrayRef raster = page.DIB.GetRaster(i);
                  // Each row's CR.D bytes go straight into the raster with no conversion or byte
                  // swapping.
                  this.EH.MB((byte[])raster.Content, raster.Offset, this.CR.D);
               }
            }
            catch (EndOfStreamException ex)
            {
               ImGearWarning.D((ImGearErrorCodes)WJ, QHC.B(245424));
               if (DicomCodec.EO) DicomCodec.MOB(ex.Message, QHC.B(245511));
            }
            finally
            {
               this.EH.OB(0L, RDB.E_IGSEEK_SET);
            }
         }

         /*
          * Builds the identifier of an overlay tag.
          *
          * @param groupOffset Offset of the overlay group.
          * @param element Element number within the group.
          * @return Tag identifier.
          */
         private int EQ(int groupOffset, int element)
         {
            // Addition binds tighter than the shift, so the group is 24576 + groupOffset;
            // groupOffset 2 and element 0x3000 give (0x6002 << 16) + 0x3000 = 0x60023000.
            return (24576 + groupOffset << 16) + element;
         }

         /*
          * Puts desired bit in short[].
          *
          * @param plane Array into which we should put our bit.
          * @param bitOffset Offset of the bit.
          * @param bitValue Bit value.
          */
         private void FQ(ushort[] plane, int bitOffset, int bitValue)
         {
            // Only a bitValue of exactly 1 sets the bit; any other value clears it. Bit offset 35
            // addresses word 35 / 16 = 2, bit 35 % 16 = 3.
            if (bitValue == 1)
            {
               plane[bitOffset / 16] |= (ushort)(1 << bitOffset % 16);
               return;
            }
            plane[bitOffset / 16] &= (ushort)~(1 << bitOffset % 16);
         }

         /*
          * Divide byte into bits and put them into proper array.
          *
          * @param value Byte to parse.
          * @param planes Array of short arrays for bit planes.
          * @param bitIndex Number of current active bit to fill.
          */
         private void GQ(byte value, ushort[][] planes, ref int bitIndex)
         {
            // Planes are freshly zeroed by their caller, so a zero byte has no bits to set and the
            // loop can be skipped.
            if (value != 0)
            {
               for (int i = 0; i < 8; i++)
               {
                  // Bit i of the byte goes to plane i, least significant bit first; planes left
                  // null are skipped, and only planes 0 to 7 can receive bits.
                  if (planes[i] != null)
                  {
                     this.FQ(planes[i], bitIndex, value % 2);
                  }
                  value = (byte)(value >> 1);
               }
            }
            // bitIndex advances once per call, including zero bytes, so it stays equal to the
            // number of pixels processed and every plane shares the same pixel order.
            bitIndex++;
         }

         private bool HQ(ImGearMetadataTree dataSet, int bitPosition)
         {
            for (ushort i = 0; i < 16; i++)
            {
               // 1610612994 is 0x60000102; OR-ing in i << 17 adds 2 * i to the group, so i runs
               // over groups 0x6000, 0x6002, up to 0x601E, each with element 0x0102.
               uint tagId = 1610612994u | (uint)i << 17;
               ImGearMetadataNode node = dataSet.Children.LookUp((int)tagId);
               // A matching node is one whose leaf value, cast to ushort, equals bitPosition.
               if (node != null && (ushort)(node as ImGearMetadataLeaf).Data == bitPosition)
               {
                  // The first match is removed from the data set, so each description is consumed
                  // once and a later call cannot find it again.
                  dataSet.Children.Remove((int)tagId);
                  return true;
               }
            }
            return false;
         }

         /*
          * Special case of Native parser.
          *
          * @param page Raster containing data.
          * @param dataSet Data set holding the overlay descriptions.
          * @param planes 2D Array of bit planes.
          */
         private void IQ(ImGearRasterPage page, ImGearMetadataTree dataSet, ushort[][] planes)
         {
            // bitIndex is declared outside the row loop so plane bits run continuously across
            // rows, at row * CR.D + column.
            int bitIndex = 0;
            try
            {
               ushort? signBit = null;
               ushort? signExtension = null;
               ushort value = 0;
               // Each sample is two bytes, read in the stream's byte order EH.BC by CBB.C.
               byte[] rowBuffer = new byte[this.CR.D * 2];
               for (int i = 0; i < this.CR.C; i++)
               {
                  ImGearArrayRef raster = page.DIB.GetRaster(i);
                  this.EH.MB(rowBuffer, 0, rowBuffer.Length);
                  if (raster.Content is byte[])
                  {
                     byte[] content = (byte[])raster.Content;
                     for (int j = 0; j < this.CR.D; j++)
                     {
                        int index = raster.Offset + j;
                        short sample = CBB.C(rowBuffer, j << 1, this.EH.BC);
                        // Byte rasters keep only the low eight bits of each sample; the high byte
                        // goes to the overlay planes on the next line.
                        content[index] = (byte)sample;
                        this.GQ((byte)(sample >> 8), planes, ref bitIndex);
                        if (this.CR.H == ImGearDICOMPixelRepresenations.COMPLEMENT_2S)
                        {
                           // The sign-extension constants are built once, on the first sample,
                           // from the DIB bit depth.
                           if (!signBit.HasValue)
                           {
                              signBit = 1;
                              signExtension = 0;
                              int bitDepth = page.DIB.BitDepth;
                              if (bitDepth > 8 && bitDepth <= 16)
                              {
                                 // For bit depth 12, signBit is 1 << 11 = 2048, and the loop runs
                                 // for k = 12 to 15, taking signExtension through 32768, 49152,
                                 // 57344 and 61440 (0xF000).
                                 signBit = (ushort)(1 << bitDepth - 1);
                                 for (int k = bitDepth; k < 16; k++)
                                 {
                                    signExtension = (ushort)((signExtension.Value >> 1) + 32768);
                                 }
                              }
                           }
                           value = content[index];
                           // A sample whose sign bit is set gets signExtension added; outside
                           // depths 9 to 16 the defaults are signBit 1 and an extension of 0.
                           if ((value & signBit.Value) > 0)
                           {
                              value += signExtension.Value;
                           }
                           content[index] = (byte)value;
                        }
                     }
                  }
                  else
                  {
                     short[] content = (short[])raster.Content;
                     for (int l = 0; l < this.CR.D; l++)
                     {
                        int index = raster.Offset + l;
                        // Short rasters keep the full 16-bit sample, and its high byte still feeds
                        // the overlay planes.
                        content[index] = CBB.C(rowBuffer, l << 1, this.EH.BC);
                        this.GQ((byte)(content[index] >> 8), planes, ref bitIndex);
                     }
                  }
               }
            }
            catch (EndOfStreamException ex)
            {
               ImGearWarning.D((ImGearErrorCodes)WJ, QHC.B(245424));
               if (DicomCodec.EO)
               {
                  DicomCodec.MOB(ex.Message, QHC.B(245511));
               }
            }
            finally
            {
               this.EH.OB(0L, RDB.E_IGSEEK_SET);
            }
            // The planes are turned into overlays even when reading stopped early, since this runs
            // after the try block.
            int overlayIndex = 0;
            for (int m = 0; m < planes.Length; m++)
            {
               if (planes[m] != null)
               {
                  int sum = 0;
                  // The scan stops at the first non-zero word, because one set bit is enough to
                  // decide the plane holds overlay data.
                  for (int n = 0; n < planes[m].Length; n++)
                  {
                     sum += planes[m][n];
                     if (sum > 0)
                     {
                        break;
                     }
                  }
                  if (sum > 0)
                  {
                     // Empty planes are skipped, so the overlays added to dataSet are numbered 0,
                     // 1, 2 and so on with no gaps, in plane order.
                     ImGearDICOM.Q(ImGearDICOM.S(page.DIB.Width, page.DIB.Height, planes[m]), dataSet, null, overlayIndex++);
                  }
               }
            }
         }

         /*
          * Parses native (Normal/Legacy) 8, 16 bit Pixel Data.
          *
          * @param page Raster containing data.
          * @param syntaxInfo Contains data about encapsulated syntax and transfer syntax.
          */
         private void JQ(ImGearRasterPage page, DicomFormat.DicomParameters syntaxInfo)
         {
            VDB stream = this.EH;
            // Two bytes per sample, so frame S starts 2 * C * D * S bytes after CR.J.
            stream.OB((long)this.CR.J + 2L * this.CR.C * this.CR.D * this.CR.S, RDB.E_IGSEEK_SET);
            // The byte order comes from XJ before any samples are read, and is also what CBB.C and
            // the RAB helpers are given through EH.BC.
            this.EH.BC = this.XJ.I;
            ImGearMetadataHead metadata = page.Metadata;
            ImGearMetadataNode child = metadata.Child;
            ImGearMetadataNodeList children = (child as ImGearMetadataTree).Children;
            bool hasOverlays = false;
            ushort[][] planes = new ushort[16][];
            // The data set is found under the first child of the page metadata, through
            // ImGearDICOMTagsIDs.DataSet.
            ImGearMetadataTree dataSet = children.LookUp(ImGearDICOMTagsIDs.DataSet) as ImGearMetadataTree;
            for (int i = 1; i < planes.Length; i++)
            {
               // Plane i is allocated only when an overlay description names bit position 16 - i;
               // plane 0 is never allocated, and HQ removes each matching description it finds.
               if (this.HQ(dataSet, 16 - i))
               {
                  hasOverlays = true;
                  // One bit per pixel in 16-bit words, plus one spare word: 3 rows of 10 pixels
                  // give 30 / 16 + 1 = 2 words, room for 32 bits.
                  planes[i] = new ushort[this.CR.C * this.CR.D / 16 + 1];
               }
            }
            if (!hasOverlays)
            {
               try
               {
                  ushort? signBit = null;
                  ushort? signExtension = null;
                  byte[] rowBuffer = new byte[this.CR.D * 2];
                  // Without two's complement, signBit and signExtension stay null, and that is
                  // what RAB.L and RAB.M receive.
                  if (this.CR.H == ImGearDICOMPixelRepresenations.COMPLEMENT_2S)
                  {
                     signBit = 1;
                     signExtension = 0;
                     int bitDepth = page.DIB.BitDepth;
                     // This is the same derivation IQ uses; bit depth 12 gives signBit 2048 and
                     // extension 0xF000.
                     if (bitDepth > 8 && bitDepth <= 16)
                     {
                        signBit = (ushort)(1 << bitDepth - 1);
                        for (int j = bitDepth; j < 16; j++)
                        {
                           signExtension = (ushort)((signExtension.Value >> 1) + 32768);
                        }
                     }
                  }
                  for (int k = 0; k < this.CR.C; k++)
                  {
                     ImGearArrayRef raster = page.DIB.GetRaster(k);
                     this.EH.MB(rowBuffer, 0, rowBuffer.Length);
                     // The raster's element type decides the path: byte rasters go through RAB.L
                     // and short rasters through RAB.M, each given the row's raw bytes and the
                     // stream byte order.
                     if (raster.Content is byte[])
                     {
                        RAB.L((byte[])raster.Content, raster.Offset, this.CR.D, rowBuffer, signBit, signExtension, this.EH.BC);
                     }
                     else
                     {
                        RAB.M((short[])raster.Content, raster.Offset, this.CR.D, rowBuffer, signBit, signExtension, this.EH.BC);
                     }
                  }
               }
               catch (EndOfStreamException ex)
               {
                  ImGearWarning.D((ImGearErrorCodes)WJ, QHC.B(245424));
                  if (DicomCodec.EO)
                  {
                     DicomCodec.MOB(ex.Message, QHC.B(245511));
                  }
               }
               finally
               {
                  this.EH.OB(0L, RDB.E_IGSEEK_SET);
               }
            }
            else
            {
               // With overlays present, the stream is already at the frame start from the seek
               // above, and IQ reads samples one by one so that their high bytes can fill the bit
               // planes.
               this.IQ(page, dataSet, planes);
            }
         }

         /*
          * Parses Native (Normal/Legacy) 32 bit data.
          *
          * @param page Raster containing data.
          * @param syntaxInfo Contains data about encapsulated syntax and transfer syntax.
          */
         private void KQ(ImGearRasterPage page, DicomFormat.DicomParameters syntaxInfo)
         {
            VDB stream = this.EH;
            // Four bytes per sample, so frame S starts 4 * C * D * S bytes after CR.J.
            stream.OB((long)this.CR.J + 4L * this.CR.C * this.CR.D * this.CR.S, RDB.E_IGSEEK_SET);
            this.EH.BC = this.XJ.I;
            byte[] rowBuffer = new byte[this.CR.D * 4];
            try
            {
               for (int i = 0; i < this.CR.C; i++)
               {
                  ImGearArrayRef raster = page.DIB.GetRaster(i);
                  // This path expects int rasters; RAB.N converts each row of 4-byte values using
                  // the byte order set just above.
                  int[] content = (int[])raster.Content;
                  this.EH.MB(rowBuffer, 0, rowBuffer.Length);
                  RAB.N(content, raster.Offset, this.CR.D, rowBuffer, this.EH.BC);
               }
            }
            catch (EndOfStreamException ex)
            {
               ImGearWarning.D((ImGearErrorCodes)WJ, QHC.B(245424));
               if (DicomCodec.EO)
               {
                  DicomCodec.MOB(ex.Message, QHC.B(245511));
               }
            }
            finally
            {
               this.EH.OB(0L, RDB.E_IGSEEK_SET);
            }
         }

         /*
          * Checks whether big-endian Pixel Data stored as OW needs its bytes swapped.
          *
          * @param isBigEndian Whether the data is stored in big-endian order.
          * @param tree Metadata tree holding the Pixel Data element.
          */
         private bool LQ(bool isBigEndian, ImGearMetadataTree tree)
         {
            bool result = false;
            // Little-endian data never needs swapping here, whatever its value representation.
            if (isBigEndian)
            {
               // Node 7 must be a tree holding the element with tag 2145386512 as a leaf whose
               // native type is the OtherWordString value representation; if any step is missing,
               // the result stays false.
               ImGearMetadataNode node = tree.Children.LookUp(7);
               if (node != null && node is ImGearMetadataTree)
               {
                  node = ((ImGearMetadataTree)node).Children.LookUp(2145386512);
                  if (node != null && node is ImGearMetadataLeaf)
                  {
                     ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)node;
                     if (leaf.NativeType is ImGearDICOMValueRepresentations && (ImGearDICOMValueRepresentations)leaf.NativeType == ImGearDICOMValueRepresentations.OtherWordString)
                     {
                        result = true;
                     }
                  }
               }
            }
            return result;
         }

         /*
          * Parses 4:2:2 subsampled Pixel Data, expanding each pair of pixels to three channels.
          *
          * @param page Raster containing data.
          * @param syntaxInfo Contains data about encapsulated syntax and transfer syntax.
          */
         private void MQ(ImGearRasterPage page, DicomFormat.DicomParameters syntaxInfo)
         {
            // Each pixel takes two bytes in this layout, so a row of D pixels is D * 2 bytes and a
            // frame is C rows of that.
            int valuesCountPerRaster = this.CR.D * 2;
            long count = (long)this.CR.C * valuesCountPerRaster;
            this.EH.OB((long)this.CR.J + count * this.CR.S, RDB.E_IGSEEK_SET);
            bool swapBytes = this.LQ(this.XJ.I == ABB.BigEndian, (ImGearMetadataTree)page.Metadata.Child);
            int swapLength = 0;
            if (swapBytes)
            {
               // The swap works on byte pairs, so an odd count is rounded down to keep j + 1
               // inside the row; D * 2 is always even, so here the whole row is swapped.
               if (valuesCountPerRaster % 2 == 0)
               {
                  swapLength = valuesCountPerRaster;
               }
               else
               {
                  swapLength = valuesCountPerRaster - 1;
               }
            }
            try
            {
               byte[] rowBuffer = new byte[valuesCountPerRaster];
               LBB dib = (LBB)page.DIB;
               // Rows are counted by the DIB height rather than CR.C, and page.DIB must be the
               // interleaved DIB type this cast needs.
               for (int i = 0; i < dib.Height; i++)
               {
                  ImGearArrayRef raster = dib.GetRaster(i);
                  int offset = raster.Offset;
                  byte[] content = (byte[])raster.Content;
                  this.EH.MB(rowBuffer, 0, valuesCountPerRaster);
                  if (swapBytes)
                  {
                     byte swap = 0;
                     for (int j = 0; j < swapLength; j += 2)
                     {
                        swap = rowBuffer[j];
                        rowBuffer[j] = rowBuffer[j + 1];
                        rowBuffer[j + 1] = swap;
                     }
                  }
                  // Every 4 input bytes b0 b1 b2 b3 become 6 output bytes b0 b2 b3 b1 b2 b3, which
                  // are two 3-byte pixels sharing b2 and b3; offset grows by 2 per group to absorb
                  // the extra output bytes.
                  for (int k = 0; k < valuesCountPerRaster; k++)
                  {
                     int position = k % 4;
                     switch (position)
                     {
                        case 0:
                           content[k + offset] = rowBuffer[k];
                           break;
                        case 1:
                           content[k + offset + 2] = rowBuffer[k];
                           break;
                        case 2:
                           // With k % 4 == 2, k + offset - 1 is the second byte of the first pixel
                           // and k + offset + 2 the second byte of the second pixel.
                           content[k + offset - 1] = (content[k + offset + 2] = rowBuffer[k]);
                           break;
                        case 3:
                           content[k + offset - 1] = (content[k + offset + 2] = rowBuffer[k]);
                           // Case 3 fills both third bytes, then shifts the output base so the
                           // next group starts 6 bytes later.
                           offset += 2;
                           break;
                     }
                  }
               }
            }
            catch (EndOfStreamException ex)
            {
               ImGearWarning.D((ImGearErrorCodes)WJ, QHC.B(245424));
               if (DicomCodec.EO)
               {
                  DicomCodec.MOB(ex.Message, QHC.B(245511));
               }
            }
            finally
            {
               this.EH.OB(0L, RDB.E_IGSEEK_SET);
            }
         }

         /*
          * Parses 3-channel 8-bit Pixel Data.
          *
          * @param page Raster containing data.
          * @param syntaxInfo Contains data about encapsulated syntax and transfer syntax.
          */
         private void NQ(ImGearRasterPage page, DicomFormat.DicomParameters syntaxInfo)
         {
            // Three bytes per pixel, read as one interleaved row of D * 3 bytes.
            int valuesCountPerRaster = this.CR.D * 3;
            long count = (long)this.CR.C * valuesCountPerRaster;
            VDB stream = this.EH;
            stream.OB((long)this.CR.J + count * this.CR.S, RDB.E_IGSEEK_SET);
            bool swapBytes = this.LQ(this.XJ.I == ABB.BigEndian, (ImGearMetadataTree)page.Metadata.Child);
            int swapLength = 0;
            if (swapBytes)
            {
               if (valuesCountPerRaster % 2 == 0)
               {
                  swapLength = valuesCountPerRaster;
               }
               else
               {
                  swapLength = valuesCountPerRaster - 1;
               }
            }
            try
            {
               LBB dib = (LBB)page.DIB;
               for (int i = 0; i < dib.Height; i++)
               {
                  ImGearArrayRef raster = dib.GetRaster(i);
                  // Bytes are read straight into the raster, and any swap then happens in place
                  // there.
                  this.EH.MB((byte[])raster.Content, raster.Offset, valuesCountPerRaster);
                  if (swapBytes)
                  {
                     byte[] content = (byte[])raster.Content;
                     byte swap = 0;
                     for (int j = 0; j < swapLength; j += 2)
                     {
                        swap = content[raster.Offset + j];
                        content[raster.Offset + j] = content[raster.Offset + j + 1];
                        content[raster.Offset + j + 1] = swap;
                     }
                  }
               }
            }
            catch (EndOfStreamException ex)
            {
               ImGearWarning.D((ImGearErrorCodes)WJ, QHC.B(245424));
               if (DicomCodec.EO)
               {
                  DicomCodec.MOB(ex.Message, QHC.B(245511));
               }
            }
            finally
            {
               this.EH.OB(0L, RDB.E_IGSEEK_SET);
            }
         }

         /*
         * Put short array into particular place in another array
         *
         * @param source Source array.
         * @param channel Start offset.
         * @param destination Destination array.
         * @param destinationOffset Start offset in Destination array.
         * @param count How many elements should be moved from Source to Destination.
         * @param step Step of elements in Destination.
         */
         private void OQ(byte[] source, int channel, byte[] destination, int destinationOffset, int count, int step)
         {
            // Writes start at channel past destinationOffset and then step forward: channel 1 with
            // step 3 fills positions 1, 4, 7 and onwards.
            int index = destinationOffset + channel;
            for (int i = 0; i < count; i++)
            {
               destination[index] = source[i];
               index += step;
            }
         }

         /*
          * Parses 24b channel data with Pixel representation = 0.
          *
          * @param page Raster containing data.
          * @param syntaxInfo Contains data about encapsulated syntax and transfer syntax.
          */
         private void PQ(ImGearRasterPage page, DicomFormat.DicomParameters syntaxInfo)
         {
            int rowLength = this.CR.D;
            byte[] rowBuffer = new byte[rowLength];
            VDB stream = this.EH;
            // A frame is three planes of C * D bytes, so frame S starts 3 * C * D * S bytes after
            // CR.J.
            stream.OB((long)this.CR.J + 3L * this.CR.C * this.CR.D * this.CR.S, RDB.E_IGSEEK_SET);
            try
            {
               // The channel loop is outermost because the stream holds all rows of the first
               // channel, then all of the second, then all of the third.
               for (int i = 0; i < 3; i++)
               {
                  for (int j = 0; j < this.CR.C; j++)
                  {
                     ImGearArrayRef raster = page.DIB.GetRaster(j);
                     this.EH.MB(rowBuffer, 0, rowLength);
                     // Each plane row is scattered into its channel slot, with CR.A as the
                     // distance between pixels in the raster.
                     this.OQ(rowBuffer, i, (byte[])raster.Content, raster.Offset, this.CR.D, this.CR.A);
                  }
               }
            }
            catch (EndOfStreamException ex)
            {
               ImGearWarning.D((ImGearErrorCodes)WJ, QHC.B(245424));
               if (DicomCodec.EO)
               {
                  DicomCodec.MOB(ex.Message, QHC.B(245511));
               }
            }
            finally
            {
               this.EH.OB(0L, RDB.E_IGSEEK_SET);
            }
         }

         /*
          * Checks whether the stream starts with a JPEG start-of-image marker.
          *
          * @param stream Stream to check; its position is kept.
          */
         private bool QQ(VDB stream)
         {
            long position = stream.GB;
            byte first = 0;
            byte second = 0;
            // KB checks that two bytes are available; if not, the header is rejected with an
            // exception instead of a false result.
            if (stream.KB(position + 2L))
            {
               first = stream.LB();
               second = stream.LB();
               // The stream returns to where it started, so this check only peeks.
               stream.OB(position, RDB.E_IGSEEK_SET);
            }
            else
            {
               ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, QHC.B(245582));
            }
            // The method is true only when the next two bytes are 0xFF then 0xD8.
            return first == 255 && second == 216;
         }

         /*
          * Parses Pixel Data compressed in JPEG 2000 format.
          *
          * @param page Raster containing data.
          * @param syntaxInfo Contains data about encapsulated syntax and transfer syntax.
          */
         private void RQ(ImGearRasterPage page, DicomFormat.DicomParameters syntaxInfo)
         {
            // Encapsulated data begins at CR.J; TQ then may return a FragmentStream instead of EH.
            this.EH.OB((long)this.CR.J, RDB.E_IGSEEK_SET);
            VDB stream = this.TQ();
            // SQ moves the stream onto the 0xFF 0xD8 marker, so JpegCodec starts at the image
            // itself.
            SQ(stream);
            if (this.CK != null)
            {
               // Decoding needs header data from CK; without it, an error about unreadable pixels
               // is thrown.
               App.Core.JpegCodec.ReadImage((Annotations.Model.AlignedDib)page.DIB, new VDBStream(stream), this.CK.Header);
            }
            else
            {
               ImGearException.ThrowError(ImGearErrorCodes.CANT_READ_PIXELS);
            }
            if (page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.Gy)
            {
               // For grayscale output, a channel deeper than AK.F is reduced to AK.F, so 16-bit
               // decoded data with AK.F = 12 becomes 12-bit.
               if (page.DIB.ChannelDepths[0] > this.AK.F)
               {
                  int[] channelDepths = new int[]
                  {
                     this.AK.F
                  };
                  ImGearRasterProcessing.ChangeChannelDepths(page, channelDepths, true);
               }
            }
         }

         /*
          * Positions the stream at the JPEG start-of-image marker found within the next bytes.
          *
          * @param stream Stream to position.
          */
         public static void SQ(VDB stream)
         {
            byte first = 0;
            bool found = false;
            // Up to 16 two-byte pairs (32 bytes) are read. The pairs are taken at even distances
            // from the start, so a marker is matched only where it begins at an even offset.
            for (int i = 0; i < 16; i++)
            {
               if (found)
               {
                  break;
               }
               first = stream.LB();
               byte second = stream.LB();
               found = (first == 255 && second == 216);
            }
            if (found)
            {
               // After a match the stream sits just past the two marker bytes, so going back 2
               // puts it on the 0xFF. A marker at bytes 4 and 5 is read on the third pass and
               // leaves the stream at 4.
               stream.OB(-2L, RDB.E_IGSEEK_CURRENT);
            }
            else
            {
               // If nothing matched, all 32 bytes were read, so going back 32 returns to the
               // starting position.
               stream.OB(-32L, RDB.E_IGSEEK_CURRENT);
            }
         }

         public VDB TQ()
         {
            // AR runs only when the stream does not already start with the 0xFF 0xD8 marker.
            if (!this.QQ(this.EH))
            {
               this.AR();
            }
            // The next four bytes read through POB must equal -73728, or the header is rejected.
            if (DicomCodec.POB(this.EH) != -73728)
            {
               ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, QHC.B(245582));
            }
            // Fragments are collected only for frame 0; other frames just read past the 4-byte
            // length and return EH at the data.
            if (this.CR.S == 0)
            {
               long startPosition = this.EH.GB;
               List<KeyValuePair<long, int>> fragments = new List<KeyValuePair<long, int>>(2);
               // Going back 4 lets the loop read the first tag again, so the first item becomes
               // the first recorded fragment.
               this.EH.OB(-4L, RDB.E_IGSEEK_CURRENT);
               try
               {
                  bool readNext = true;
                  while (readNext && this.EH.GB < this.EH.JB)
                  {
                     ImGearDICOMTagsIDs tag = (ImGearDICOMTagsIDs)DicomCodec.POB(this.EH);
                     // A sequence delimiter ends the scan and keeps the fragments found; any other
                     // non-item tag clears the list, so a layout that cannot be read gives no
                     // fragments.
                     if (tag != ImGearDICOMTagsIDs.Item)
                     {
                        if (tag == ImGearDICOMTagsIDs.SequenceDelimitationItem)
                        {
                           readNext = false;
                           continue;
                        }
                        fragments.Clear();
                        readNext = false;
                        continue;
                     }
                     else
                     {
                        int length = this.EH.FC();
                        // A length that is negative or runs past the end of the stream is
                        // re-encoded in the stream's byte order and read back through CBB.I or
                        // CBB.H, chosen by that order.
                        if (length < 0 || length > this.EH.JB - this.EH.GB)
                        {
                           byte[] bytes = new byte[4];
                           CBB.O(length, bytes, 0, this.EH.BC);
                           if (this.EH.BC == ABB.LittleEndian)
                           {
                              length = CBB.I(bytes, 0);
                           }
                           else
                           {
                              length = CBB.H(bytes, 0);
                           }
                        }
                        // Each fragment is stored as its data start and its length, and the stream
                        // skips the data to reach the next item tag.
                        fragments.Add(new KeyValuePair<long, int>(this.EH.GB, length));
                        this.EH.OB(length, RDB.E_IGSEEK_CURRENT);
                     }
                  }
               }
               catch (Exception)
               {
                  // Any failure while scanning drops all fragments, so the code falls back to
                  // returning EH itself.
                  fragments.Clear();
               }
               // startPosition was taken just after the first item tag, so adding 4 skips that
               // item's length and lands on the first fragment's data.
               this.EH.OB(startPosition + 4L, RDB.E_IGSEEK_SET);
               if (fragments.Count > 1)
               {
                  // Only two or more fragments are wrapped in a FragmentStream over EH; with one
                  // fragment, EH is already at its data.
                  return new FragmentStream(fragments, this.EH);
               }
            }
            else
            {
               this.EH.FC();
            }
            return this.EH;
         }

         /*
          * Parses Pixel Data compressed in some format described by an external format filter.
          *
          * @param page Raster containing data.
          * @param syntaxInfo Contains data about encapsulated syntax and transfer syntax.
          */
         private void UQ(ImGearRasterPage page, DicomFormat.DicomParameters syntaxInfo)
         {
            this.EH.OB((long)this.CR.J, RDB.E_IGSEEK_SET);
            VDB stream = this.TQ();
            // The JP2 filter comes from the global format registry and must be an LY so it can
            // decode through TP with the header held in BK.
            LY filter = (LY)ImGearFileFormats.Filters.Get(ImGearFormats.JP2);
            if (filter != null)
            {
               // A missing filter and a missing BK both raise the same error with the same
               // message.
               if (this.BK != null)
               {
                  filter.TP(page, stream, this.BK);
               }
               else
               {
                  ImGearException.ThrowError(ImGearErrorCodes.INVALID_IMAGE_DIMENSIONS, QHC.B(245667));
               }
            }
            else
            {
               ImGearException.ThrowError(ImGearErrorCodes.INVALID_IMAGE_DIMENSIONS, QHC.B(245667));
            }
            // The same grayscale depth cap as in RQ: the first channel is reduced to AK.F bits
            // when it is deeper.
            if (page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.Gy)
            {
               if (page.DIB.ChannelDepths[0] > this.AK.F)
               {
                  int[] channelDepths = new int[]
                  {
                     this.AK.F
                  };
                  ImGearRasterProcessing.ChangeChannelDepths(page, channelDepths, true);
               }
            }
         }

         /*
         * Put signed 16bit values into particular place in image raster
         *
         * @param raster Signed 16bit data.
         * @param offset Source position.
         * @param data Data to be saved.
         * @param channel Offset to proper channel.
         */
         private void VQ(short[] raster, int offset, byte[] data, int channel)
         {
            for (int i = 0; i < data.Length; i++)
            {
               // Shifting by 8 * channel adds the byte as the low (channel 0) or high (channel 1)
               // half of each sample. Because it adds, two calls build a full value: 0x12 with
               // channel 1 and then 0x34 with channel 0 give 0x1234 on a zeroed raster.
               raster[offset + i] += (short)((ushort)data[i] << 8 * channel);
            }
         }

         /*
         * Put signed 8bit values into particular place in image raster
         *
         * @param raster Signed 8bit data.
         * @param offset Source position.
         * @param data Data to be saved.
         * @param channel Offset to proper channel.
         */
         private void VQ(byte[] raster, int offset, byte[] data, int channel)
         {
            for (int i = 0; i < data.Length; i++)
            {
               // Byte rasters are interleaved three to a pixel, so sample i of this channel goes
               // to offset + 3 * i + channel.
               raster[offset + i * 3 + channel] = data[i];
            }
         }

         /*
          * Parses 8bit channel data
          *
          * @param page Raster containing data.
          * @param stream VDB stream.
          * @param channel Channel number.
          * @param syntaxInfo Contains data about encapsulated syntax and transfer syntax.
          */
         private void WQ(ImGearRasterPage page, VDB stream, int channel, DicomFormat.DicomParameters syntaxInfo)
         {
            // A new run-length decoder is built for each call from syntaxInfo.FD, the stream, the
            // row count CR.C and CR.Z.
            JZ decoder = new RunLengthDecoder(syntaxInfo.FD, stream, this.CR.C, this.CR.Z);
            try
            {
               // The row buffer is CR.Z / 3 bytes, the number of decoded bytes each row
               // contributes to one channel.
               byte[] rowBuffer = new byte[this.CR.Z / 3];
               for (int i = 0; i < this.CR.C; i++)
               {
                  ImGearArrayRef raster = page.DIB.GetRaster(i);
                  byte[] content = (byte[])raster.Content;
                  // DB decodes exactly one row's worth of bytes before they are spread into the
                  // chosen channel.
                  decoder.DB(stream, rowBuffer, 0, rowBuffer.Length);
                  this.VQ(content, raster.Offset, rowBuffer, channel);
               }
            }
            catch (EndOfStreamException ex)
            {
               ImGearWarning.D((ImGearErrorCodes)WJ, QHC.B(245424));
               if (DicomCodec.EO)
               {
                  DicomCodec.MOB(ex.Message, QHC.B(245511));
               }
            }
            finally
            {
               stream.OB(0L, RDB.E_IGSEEK_SET);
            }
         }

         /*
         * Parses 12 bit channel data
         *
         * @param page Raster containing data.
         * @param stream VDB stream.
         * @param channel Channel number.
         * @param syntaxInfo Contains data about encapsulated syntax and transfer syntax.
         */
         private void XQ(ImGearRasterPage page, VDB stream, int channel, DicomFormat.DicomParameters syntaxInfo)
         {
            JZ decoder = new RunLengthDecoder(syntaxInfo.FD, stream, this.CR.C, this.CR.Z);
            try
            {
               // One decoded byte per pixel; each call supplies one byte of every 16-bit sample in
               // the row.
               byte[] rowBuffer = new byte[this.CR.D];
               for (int i = 0; i < this.CR.C; i++)
               {
                  ImGearArrayRef raster = page.DIB.GetRaster(i);
                  short[] content = (short[])raster.Content;
                  decoder.DB(stream, rowBuffer, 0, rowBuffer.Length);
                  // Passing 1 - channel makes channel 0 the high byte and channel 1 the low byte
                  // of each sample.
                  this.VQ(content, raster.Offset, rowBuffer, 1 - channel);
               }
            }
            catch (EndOfStreamException ex)
            {
               ImGearWarning.D((ImGearErrorCodes)WJ, QHC.B(245424));
               if (DicomCodec.EO)
               {
                  DicomCodec.MOB(ex.Message, QHC.B(245511));
               }
            }
            finally
            {
               stream.OB(0L, RDB.E_IGSEEK_SET);
            }
         }

         /*
          * Apply palette colors to pixels.
          *
          * @param dib Destination for pixel data.
          */
         private void YQ(ImGearDIB dib)
         {
            // Expansion runs only when all three tables are present; otherwise the DIB is left
            // unchanged.
            if (this.CR.T != null)
            {
               if (this.CR.U != null)
               {
                  if (this.CR.V != null)
                  {
                     // The three tables are rebuilt from the Pixel Data tree under node 7 in the
                     // stream's byte order, replacing the ones already held, whenever that node is a
                     // tree.
                     ImGearMetadataNode node = YJ.H.Children.LookUp(7);
                     if (node is ImGearMetadataTree)
                     {
                        this.CR.T = new DicomCodec.PaletteLookupTable((ImGearMetadataTree)node, ImGearDICOMTagsIDs.RedPaletteColorLookupTableDescriptor, ImGearDICOMTagsIDs.RedPaletteColorLookupTableData, this.EH.BC);
                        this.CR.U = new DicomCodec.PaletteLookupTable((ImGearMetadataTree)node, ImGearDICOMTagsIDs.GreenPaletteColorLookupTableDescriptor, ImGearDICOMTagsIDs.GreenPaletteColorLookupTableData, this.EH.BC);
                        this.CR.V = new DicomCodec.PaletteLookupTable((ImGearMetadataTree)node, ImGearDICOMTagsIDs.BluePaletteColorLookupTableDescriptor, ImGearDICOMTagsIDs.BluePaletteColorLookupTableData, this.EH.BC);
                     }
                     // Only the red table's data is checked: when it is null, all three get
                     // identity tables of 65536 entries, so each channel copies the index.
                     if (this.CR.T.D == null)
                     {
                        this.CR.T.D = new ushort[65536];
                        this.CR.U.D = new ushort[65536];
                        this.CR.V.D = new ushort[65536];
                        for (int i = 0; i < 65536; i++)
                        {
                           this.CR.T.D[i] = this.CR.U.D[i] = this.CR.V.D[i] = (ushort)(i & 65535);
                        }
                     }
                     for (int j = 0; j < this.CR.C; j++)
                     {
                        ImGearArrayRef raster = dib.GetRaster(j);
                        short[] content = (short[])raster.Content;
                        // Pixels are expanded from last to first because each index at k is
                        // replaced by three values at 3k to 3k + 2 in the same row; going forward
                        // would overwrite indices not yet read. Rows must hold room for 3 * D
                        // shorts.
                        for (int k = this.CR.D - 1; k >= 0; k--)
                        {
                           // The sample is read as unsigned, so -1 becomes index 65535.
                           ushort index = (ushort)content[raster.Offset + k];
                           short color;
                           // An index past a table's end gives 0 for that channel.
                           if (this.CR.T.D.Length > index)
                           {
                              color = (short)this.CR.T.D[index];
                           }
                           else
                           {
                              color = 0;
                           }
                           content[raster.Offset + 3 * k] = color;
                           if (this.CR.U.D.Length > index)
                           {
                              color = (short)this.CR.U.D[index];
                           }
                           else
                           {
                              color = 0;
                           }
                           content[raster.Offset + 3 * k + 1] = color;
                           if (this.CR.V.D.Length > index)
                           {
                              color = (short)this.CR.V.D[index];
                           }
                           else
                           {
                              color = 0;
                           }
                           content[raster.Offset + 3 * k + 2] = color;
                        }
                     }
                     // Clearing the tables makes any later call return at once, so the in-place
                     // expansion cannot be applied twice.
                     this.CR.T = null;
                     this.CR.U = null;
                     this.CR.V = null;
                  }
               }
            }
         }
      } // class ImageDataParser
      #endregion
      #endregion
   } // class DicomCodec
}
