/*
 * Scales a rectangle of an ImGearDIB to a target size one output row at a time, blending
 * neighbouring pixels linearly when enlarging. Render must run first. It works out which source
 * rows the clip rectangle needs and decodes them through ReadRow into rowBuffer. Rows are stored
 * in reverse read order, with one spare neighbour row on each side when the image has one, and the
 * horizontal pass is applied as they are stored. RenderRow then fills one caller-supplied target
 * row from that buffer, blending two buffered rows vertically when scaleY is below one. The static
 * Get helpers classify the output as 8-bit gray or 24-bit RGB with one shared color-space and
 * palette test, which ReadRow also uses to choose between a raw copy, palette expansion, or
 * conversion through a Resampler operation.
 */
using System;
using App.ByteConversion;
using Annotations.Model;
using BitmapCodec;
using Conversion;
using Palettes;

using ImageGear;
using ImageGear.Core;
using ImageGear.Processing;

namespace Imaging {

    /// <summary>
    /// Keeps all scaling state between Render and the RenderRow calls that follow it; each Render
    /// overwrites it, so an instance serves one image at a time.
    /// </summary>
    internal class ScaledImageRenderer {
        private ImGearDIB dib;
        private ImGearRectangle sourceRect;
        private ImGearRectangle targetRect;
        private ImGearRectangle clipRect;
        private IImGearRGBQuad background;
        private ImGearColorProfile colorProfile;
        /// <summary>
        /// Row map from IndexedResampler.BuildIndexMap; Render reads it at the count of target rows
        /// below the clip to get firstSourceRow and lastSourceRow.
        /// </summary>
        private int[] rowMap;
        public Resampler.IResampleOperation resampler;
        private int rowStride;
        private int sourceRowCount;
        private int outputRowCount;
        private int clipRowBytes;
        private int clipWidth;
        /// <summary>
        /// Decoded, horizontally scaled source rows of rowStride bytes each, in reverse read order;
        /// kept across Render calls and reallocated only when too small.
        /// </summary>
        private byte[] rowBuffer;
        /// <summary>
        /// Row views used as working pointers: slot 0 is the current row, and slot 1 is the
        /// neighbour that RenderRow blends with it.
        /// </summary>
        private Object[] rowRefs;
        private ImGearArrayRef rowRefArray;
        private int[] firstPixel;
        /// <summary>
        /// Per-byte values preloaded from one buffered row when scaleY exceeds 1.
        /// </summary>
        private int[] columnSums;
        /// <summary>
        /// Per-output-column tables filled by Render: fraction weight, source column index and,
        /// when shrinking, the source position.
        /// </summary>
        private short[] fractions;
        private ArrayAccessor fractionAccessor;
        private int[] indices;
        private ArrayAccessor indexAccessor;
        private double[] positions;
        private ArrayAccessor positionAccessor;
        private byte[] lineBuffer;
        private double scaleX;
        private double scaleY;
        private double scaleArea;
        private double position;
        private double fraction;
        private short weight;
        /// <summary>
        /// Reciprocal scales in fixed point: stepX and stepY carry 24 fractional bits, areaStep
        /// carries 16.
        /// </summary>
        private int stepX;
        private int stepY;
        private int areaStep;
        private int sourceHeight;
        private int sourceWidth;
        private int targetHeight;
        private int sourceRowBytes;
        private int targetRowBytes;
        private int targetWidth;
        private int firstSourceRow;
        private int lastSourceRow;
        private int sourceStride;
        private uint bitCount;
        private int sourceBytesPerPixel;
        private int bytesPerPixel;
        /// <summary>
        /// Current write or read view; Render points it into rowBuffer, and RenderRow repoints it
        /// at the caller's target row.
        /// </summary>
        private ArrayAccessor output;
        /// <summary>
        /// Set to 1 when the source has a row beyond that end of the needed range, so interpolation
        /// has a neighbour; otherwise 0.
        /// </summary>
        private int rowAbove;
        private int rowBelow;

        public ScaledImageRenderer() {
        }

        /// <summary>
        /// Copies the rectangles and background, derives the scales and the source row range for
        /// the clip, sizes the buffers and builds the per-column tables. It then reads every needed
        /// source row through ReadRow into rowBuffer. Resetting resampler to null makes ReadRow
        /// build a fresh resample operation for this image.
        /// </summary>
        public void Render(ImGearDIB dib, IImGearRGBQuad background, ImGearLUT lut, ImGearColorProfile profile, bool swapRedBlue, ImGearDisplayChannels channels, ImGearRectangle source, ImGearRectangle target, ImGearRectangle clip, Resampler.ResampleState state) {
            this.resampler = null;
            this.dib = dib;
            this.sourceRect = new ImGearRectangle(source);
            this.targetRect = new ImGearRectangle(target);
            this.clipRect = new ImGearRectangle(clip);
            this.background = new ImGearRGBQuad(background);
            this.colorProfile = profile;
            this.lineBuffer = null;
            this.sourceStride = 0;
            this.bitCount = 0;
            this.output = null;
            int counter;
            int slot;
            int column;
            int offset;
            int left = 0;
            int right = 0;
            this.sourceBytesPerPixel = 0;
            this.bytesPerPixel = 0;
            this.rowAbove = 0;
            this.rowBelow = 0;
            int index;
            int nextIndex;
            int skipped;
            int rowOffset = 0;
            // Target rows below the clip bottom; e.g. target height 100, clip top 10 and clip
            // height 50 give 40, the first rowMap entry used.
            skipped = this.targetRect.Height - (this.clipRect.Top + this.clipRect.Height);
            // GetBitCount returns 8 or 24, so bytesPerPixel is 1 or 3.
            this.bitCount = (uint)GetBitCount(this.dib);
            this.bytesPerPixel = (int)(this.bitCount / 8);
            this.sourceBytesPerPixel = GetBitCount(this.dib) / 8;
            this.sourceWidth = this.sourceRect.Width;
            this.sourceHeight = this.sourceRect.Height;
            this.rowMap = IndexedResampler.BuildIndexMap(target.Height, source.Height);
            this.firstSourceRow = this.rowMap[skipped] + rowOffset;
            this.lastSourceRow = this.rowMap[(skipped + this.clipRect.Height) - 1] + rowOffset;
            // Inclusive range, so equal first and last rows still count as one row.
            this.sourceRowCount = (this.lastSourceRow - this.firstSourceRow) + 1;
            this.sourceRowBytes = this.sourceWidth * this.sourceBytesPerPixel;
            this.targetWidth = this.targetRect.Width;
            this.targetHeight = this.targetRect.Height;
            this.targetRowBytes = this.targetWidth * this.bytesPerPixel;
            this.clipWidth = this.clipRect.Width;
            this.clipRowBytes = this.clipWidth * this.bytesPerPixel;
            this.outputRowCount = this.targetRect.Height;
            // Scales are source over target: above 1 shrinks, below 1 enlarges; e.g. 200 source
            // columns to 100 target columns gives scaleX 2.
            this.scaleY = (double) this.sourceHeight / (double) this.targetHeight;
            this.scaleX = (double) this.sourceWidth / (double) this.targetWidth;
            this.scaleArea = this.scaleX * this.scaleY;
            // 1/scale with 24 fractional bits; scaleX 0.5 gives 2 × 16777216 = 33554432.
            this.stepX = (int) (1.0D / this.scaleX * 16777216.0D);
            this.stepY = (int) (1.0D / this.scaleY * 16777216.0D);
            this.areaStep = (int) (1.0D / this.scaleArea * 65536.0D);
            // Row-slot count: 2 when enlarging or keeping height (current row and neighbour),
            // otherwise the integer part of scaleY + 3, e.g. 5 for scaleY 2.5.
            slot = (this.scaleY <= 1.0D) ? 2 : ((int) (this.scaleY + 3.0D));
            // When shrinking both ways, each row gets twice the aligned clip stride, matching the
            // 16-bit reads that seed columnSums at the end.
            if (this.scaleY > 1.0D && this.scaleX > 1.0D) {
                this.rowStride = 2 * AlignedDib.ComputeStride(this.clipRect.Width, GetChannelCount(this.dib), GetSampleDepth(this.dib));
            } else {
                this.rowStride = AlignedDib.ComputeStride(this.clipRect.Width, GetChannelCount(this.dib), GetSampleDepth(this.dib));
            }
            // Aligned size of a full-width source row, also the byte count ReadRow copies and
            // swaps.
            this.sourceStride = AlignedDib.ComputeStride(this.dib.Width, GetChannelCount(this.dib), GetSampleDepth(this.dib));
            // A neighbour row is added on a side only when the source has one there, so reads stay
            // inside the image.
            if (this.firstSourceRow > 0) {
                this.rowAbove = 1;
            }
            if (this.lastSourceRow < (this.sourceRect.Height - 1)) {
                this.rowBelow = 1;
            }
            // column is reused here as the total byte size: rowStride times the needed rows plus
            // neighbours.
            column = this.rowStride * ((this.sourceRowCount + this.rowAbove) + this.rowBelow);
            // The buffer survives earlier calls and is reused when already large enough.
            if (this.rowBuffer == null || this.rowBuffer.Length < column) {
                this.rowBuffer = new byte[column];
            }
            this.rowRefs = new Object[slot];
            this.rowRefArray = new ImGearArrayRef(this.rowRefs);
            this.firstPixel = new int[this.bytesPerPixel];
            this.columnSums = new int[this.clipWidth * this.bytesPerPixel];
            this.fractions = new short[this.clipWidth];
            this.fractionAccessor = ArrayAccessor.Wrap(this.fractions);
            this.indices = new int[this.clipWidth];
            this.indexAccessor = ArrayAccessor.Wrap(this.indices);
            this.positions = new double[this.clipWidth];
            this.positionAccessor = ArrayAccessor.Wrap(this.positions);
            this.lineBuffer = new byte[this.sourceStride + 2];
            // The view starts just past the used part of the buffer; each read row first moves it
            // back one stride, so rows fill the buffer from the end towards the start.
            this.output = ArrayAccessor.CreateView(this.rowBuffer, (this.sourceRowCount + this.rowAbove + this.rowBelow) * this.rowStride);
            // Enlarging uses the centre-aligned mapping (column + clip left + 0.5) × scaleX − 0.5,
            // clamped at 0. E.g. scaleX 0.5, column 1, left 0 give 0.25: index 0 and fraction
            // 0.25, stored as 64 of 256, or as 16384 of 65536 for 9 to 16 bits.
            if (this.scaleX < 1.0D) {
                for (counter = 0; counter < this.clipWidth; counter++) {
                    this.position = (counter + this.clipRect.Left + 0.5D) * this.scaleX - 0.5D;
                    if (this.position < 0) {
                        this.position = 0;
                    }
                    index = (int) this.position;
                    this.fraction = this.position - index;
                    if (this.bitCount <= 16 && this.bitCount >= 9) {
                        this.fractionAccessor.WriteShort(counter, (short)(this.fraction * 65536));
                    } else {
                        this.fractionAccessor.WriteShort(counter, (short)(this.fraction * 256));
                    }
                    this.indexAccessor.WriteInt(counter, index);
                }
            } else if (this.scaleX > 1.0D) {
                // Shrinking takes the right edge of the output column in source units, (column +
                // left + 1) × scaleX; e.g. scaleX 2.5 and column 0 give 2.5, index 2, fraction
                // 128.
                for (counter = 0; counter < this.clipWidth; counter++) {
                    this.position = ((counter + this.clipRect.Left + 1) * this.scaleX);
                    index = (int) this.position;
                    this.positionAccessor.SetDouble(counter, this.position);
                    this.indexAccessor.WriteInt(counter, index);
                    this.fractionAccessor.WriteShort(counter, (short)((byte)((this.position - index) * 256)));
                }
            }

            // Reads the needed rows plus neighbours in increasing row order, starting at Top +
            // Height − (firstSourceRow + sourceRowCount + rowBelow); e.g. top 0, height 100, first
            // 40, count 30 and rowBelow 1 start at row 29. The first row read lands in the last
            // buffer slot.
            for (counter = 0; counter < (this.sourceRowCount + this.rowAbove) + this.rowBelow; counter++) {
                this.ReadRow(this.dib, lut, (counter + this.sourceRect.Top + this.sourceRect.Height) - ((this.firstSourceRow + this.sourceRowCount) + this.rowBelow), this.lineBuffer, this.sourceStride, this.bitCount, this.sourceRect, swapRedBlue, channels, state);
                // Skips to the source rectangle's left edge inside the decoded line.
                this.rowRefs[0] = ArrayAccessor.CreateView(this.lineBuffer, this.sourceRect.Left * this.bytesPerPixel);
                this.output.SetOffset(this.output.GetOffset() - this.rowStride);
                this.position = 0.0D;
                if (this.scaleX > 1.0D) {
                    for (offset = 0; offset < this.bytesPerPixel; offset++) {
                        this.firstPixel[offset] = ((ArrayAccessor) this.rowRefs[0]).PeekByte(offset, (byte)0);
                    }
                }
                // Equal widths copy the row's stride unchanged.
                if (this.scaleX == 1.0D) {
                    for (int byteIndex = 0; byteIndex < this.rowStride; byteIndex++) {
                        this.output.SetByte(byteIndex, ((ArrayAccessor) this.rowRefs[0]).PeekByte(byteIndex, (byte)0));
                    }
                } else {
                    for (column = 0; column < this.clipWidth; column++) {
                        if (this.scaleX < 1.0D) {
                            index = this.indexAccessor.PeekInt(column, 0);
                            // At the last source column the neighbour is the pixel itself, so the
                            // right edge repeats instead of reading past the row.
                            if (index == (this.sourceWidth - 1)) {
                                nextIndex = index;
                            } else {
                                nextIndex = index + 1;
                            }
                            this.weight = this.fractionAccessor.PeekShort(column, (short)0);
                            switch (this.bitCount) {
                            case 9:
                            case 10:
                            case 11:
                            case 12:
                            case 13:
                            case 14:
                            case 15:
                            case 16:
                                left = ((ArrayAccessor) this.rowRefs[0]).PeekShort(index, (short)0);
                                right = ((ArrayAccessor) this.rowRefs[0]).PeekShort(nextIndex, (short)0);
                                // 16-bit weights need a 16-bit shift to bring the blended
                                // difference back to sample scale.
                                this.output.WriteShort(column, (short)(left + ((this.weight * (right - left)) >> 16)));
                                break;
                            case 8:
                            case 24:
                            case 32:
                                // Each channel blends on its own; e.g. left 100, right 200 and
                                // weight 64 give 100 + (64 × 100 >> 8) = 125.
                                for (slot = 0; slot < this.bytesPerPixel; slot++) {
                                    left = ((ArrayAccessor) this.rowRefs[0]).PeekByte((index * this.bytesPerPixel) + slot, (byte)0);
                                    right = ((ArrayAccessor) this.rowRefs[0]).PeekByte((nextIndex * this.bytesPerPixel) + slot, (byte)0);
                                    this.output.SetByte((column * this.bytesPerPixel) + slot, (byte)(left + ((this.weight * (right - left)) >> 8)));
                                }
                                break;
                            }
                        }

                    }
                }
            }
            this.position = 0.0D;
            // Points slot 0 at the last buffer slot, which holds the first row read.
            this.rowRefs[0] = ArrayAccessor.CreateView(this.rowBuffer, ((this.sourceRowCount - 1) + this.rowAbove + this.rowBelow) * this.rowStride);
            // When shrinking vertically, columnSums is seeded from that row, reading 16-bit values
            // when scaleX is above 1 and at most 255, and single bytes otherwise.
            if (this.scaleY > 1.0D) {
                for (offset = 0; offset < this.clipRowBytes; offset++) {
                    if ((this.scaleX > 1.0D) && (this.scaleX <= 255.0D)) {
                        this.columnSums[offset] = ((ArrayAccessor) this.rowRefs[0]).PeekShort(offset, (short)0);
                    } else {
                        this.columnSums[offset] = ((ArrayAccessor) this.rowRefs[0]).PeekByte(offset, (byte)0);
                    }
                }
            }
        }

        /// <summary>
        /// Output bits per pixel: 8 for DibBitmap, for gray without alpha or extra channels, and
        /// for indexed images of at most 8 bits per channel whose palette is null or an ascending
        /// or descending gray ramp. Every other image gets 24, so only 8 or 24 is returned.
        /// </summary>
        public static int GetBitCount(ImGearDIB dib) {
            if (dib is DibBitmap) {
                return 8;
            }
            switch (dib.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask) {
            case ImGearColorSpaceIDs.Gy:
                if (dib.ColorSpace.ContainsAlpha || dib.ColorSpace.ContainsExtra) {
                    return 24;
                } else {
                    return 8;
                }
            case ImGearColorSpaceIDs.I:
                if (dib.BitsPerChannel <= 8 && (dib.Palette == null || PaletteHelper.IsAscendingGray(dib.Palette) || PaletteHelper.IsDescendingGray(dib.Palette))) {
                    return 8;
                } else {
                    return 24;
                }
            default:
                return 24;
            }
        }

        /// <summary>
        /// Applies the same test as GetBitCount, giving Gy where it gives 8 and RGB where it gives
        /// 24.
        /// </summary>
        public static ImGearColorSpace GetOutputColorSpace (ImGearDIB dib) {
			ImGearColorSpaceIDs id = ImGearColorSpaceIDs.NONE;
			if (dib is DibBitmap) {
				id = ImGearColorSpaceIDs.Gy;
			} else {
				switch (dib.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask) {
				case ImGearColorSpaceIDs.Gy:
					if (dib.ColorSpace.ContainsAlpha || dib.ColorSpace.ContainsExtra) {
						id = ImGearColorSpaceIDs.RGB;
					} else {
						id = ImGearColorSpaceIDs.Gy;
					}
					break;
				case ImGearColorSpaceIDs.I:
					if (dib.BitsPerChannel <= 8 && (dib.Palette == null || PaletteHelper.IsAscendingGray(dib.Palette) || PaletteHelper.IsDescendingGray(dib.Palette))) {
						id = ImGearColorSpaceIDs.Gy;
					} else {
						id = ImGearColorSpaceIDs.RGB;
					}
					break;
				default:
					id = ImGearColorSpaceIDs.RGB;
					break;
				}
			}
			return new ImGearColorSpace(id);
		}

		/// <summary>
		/// Returns one entry of 8 per output channel, 1 entry for gray and 3 for RGB, using
		/// GetBitCount's test, except that the indexed case checks ChannelDepths[0].
		/// </summary>
		public static int[] GetChannelDepths (ImGearDIB dib) {
			int depth = 0;
			int count = 0;
			if (dib is DibBitmap) {
				depth = 8;
				count = 1;
			} else {
				switch ((dib.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask)) {
				case ImGearColorSpaceIDs.Gy:
					if (dib.ColorSpace.ContainsAlpha || dib.ColorSpace.ContainsExtra) {
						count = 3;
					} else {
						count = 1;
					}
					depth = 8;
					break;
				case ImGearColorSpaceIDs.I:
					depth = 8;
					if (dib.ChannelDepths[0] <= 8 && (dib.Palette == null || PaletteHelper.IsAscendingGray(dib.Palette) || PaletteHelper.IsDescendingGray(dib.Palette))) {
						count = 1;
					} else {
						count = 3;
					}
					break;
				default:
					depth = 8;
					count = 3;
					break;
				}
			}
			int[] numArray = new int[count];
			for (int i = 0; i < numArray.Length; i++) {
				numArray[i] = depth;
			}
			return numArray;
		}

		/// <summary>
		/// Output channel count: 1 where GetBitCount gives 8, 3 where it gives 24.
		/// </summary>
		public static int GetChannelCount (ImGearDIB dib) {
			int num = 0;
			if (dib is DibBitmap) {
				num = 1;
			} else {
				switch ((dib.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask)) {
				case ImGearColorSpaceIDs.Gy:
					if (dib.ColorSpace.ContainsAlpha || dib.ColorSpace.ContainsExtra) {
						num = 3;
					} else {
						num = 1;
					}
					break;
				case ImGearColorSpaceIDs.I:
					if (dib.BitsPerChannel <= 8 && (dib.Palette == null || PaletteHelper.IsAscendingGray(dib.Palette) || PaletteHelper.IsDescendingGray(dib.Palette))) {
						num = 1;
					} else {
						num = 3;
					}
					break;
				default:
					num = 3;
					break;
				}
			}
			return num;
		}

		/// <summary>
		/// Every branch yields 8, so output samples are 8 bits for any image.
		/// </summary>
		public static int GetSampleDepth (ImGearDIB dib) {
			int num = 0;
			if (dib is DibBitmap) {
				num = 8;
			} else {
				switch ((dib.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask)) {
				case ImGearColorSpaceIDs.Gy:
					num = 8;
					break;
				case ImGearColorSpaceIDs.I:
					num = 8;
					break;
				default:
					num = 8;
					break;
				}
			}
			return num;
		}

		/// <summary>
		/// Returns 8 unless the image is gray with more than 8 bits per channel, in which case that
		/// depth is returned.
		/// </summary>
		public static int GetMaxDepth (ImGearDIB dib) {
			int num = 0;
			if (dib is DibBitmap) {
				num = 8;
			} else {
				switch ((dib.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask)) {
				case ImGearColorSpaceIDs.Gy:
					num = 8;
					if (dib.BitsPerChannel > 8) {
						num = dib.BitsPerChannel;
					}
					break;
				case ImGearColorSpaceIDs.I:
					num = 8;
					break;
				default:
					num = 8;
					break;
				}
			}
			return num;
		}

        /// <summary>
        /// Writes output row `row` into target from the rowBuffer that Render filled, so Render
        /// must run first. Rows outside 0 to outputRowCount − 1 are ignored.
        /// </summary>
        public void RenderRow(ImGearArrayRef target, int column, int row) {
            if ((row < 0) || (row >= this.outputRowCount)) {
                return;
            }
            this.output = ArrayAccessor.FromRef(target);
            int line = row;
            // With no vertical scaling the row is a plain copy from slot outputRowCount − row − 1
            // + rowBelow, because rows were stored in reverse; e.g. 10 rows, rowBelow 1 and row 0
            // copy slot 10.
            if (this.scaleY == 1.0D) {
                this.rowRefs[0] = ArrayAccessor.CreateView(this.rowBuffer, ((this.outputRowCount - line) - 1 + this.rowBelow) * this.rowStride);
                Array.Copy(this.rowBuffer, ((this.outputRowCount - line) - 1 + this.rowBelow) * this.rowStride, this.output.GetBuffer(), this.output.GetOffset(), this.rowStride);
                return;
            }
            // Enlarging uses the centre-aligned mapping, with weight as the fractional part; e.g.
            // scaleY 0.5, clip top 0 and row 3 give 1.25, so source row 1 and weight 64 of 256.
            if (this.scaleY < 1.0D) {
                this.position = ((this.clipRect.Top + line) + 0.5D) * this.scaleY - 0.5D;
                if (this.position < 0) {
                    this.position = 0;
                }
                int x;
                int channel;
                int upper;
                int lower;

                int sourceRow = (int) this.position;
                if (this.bitCount <= 16 && this.bitCount >= 9) {
                    this.weight = (short)(((this.position - sourceRow) * 65536));
                } else {
                    this.weight = (byte)((this.position - sourceRow) * 256);
                }

                // Finds the buffered source row by counting through the reversed layout; slot 1 is
                // the stride before it, which holds the next source row down.
                this.rowRefs[0] = ArrayAccessor.CreateView(this.rowBuffer, (((this.sourceRect.Height - this.firstSourceRow) - sourceRow) - 1 + this.rowAbove) * this.rowStride);
                // With no spare row past the last source row, that row is blended with itself.
                if ((sourceRow == (this.sourceRect.Height - 1)) && (this.rowAbove == 0)) {
                    this.rowRefs[1] = ArrayAccessor.Duplicate((ArrayAccessor)this.rowRefs[0]);
                } else {
                    this.rowRefs[1] = ArrayAccessor.Advance((ArrayAccessor)this.rowRefs[0], -this.rowStride);
                }

                // Blends with 16-bit weights for 9 to 16 bits, and with 8-bit weights otherwise,
                // per channel for 24 and 32 bits.
                switch (this.bitCount) {
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
					for (x = 0; x < this.clipWidth; x++) {
                        upper = ((ArrayAccessor) this.rowRefs[0]).PeekShort(x, (short) 0);
                        lower = ((ArrayAccessor) this.rowRefs[1]).PeekShort(x, (short) 0);
                        this.output.WriteShort(x, (short)(upper + ((this.weight * (lower - upper)) >> 16)));
                    }
                    break;
                case 8:
                    for (x = 0; x < this.clipRowBytes; x += this.bytesPerPixel) {
                        upper = ((ArrayAccessor) this.rowRefs[0]).PeekByte(x, (byte) 0);
                        lower = ((ArrayAccessor) this.rowRefs[1]).PeekByte(x, (byte) 0);
                        this.output.SetByte(x, (byte)(upper + ((this.weight * (lower - upper)) >> 8)));
                    }
                    break;
                case 24:
                case 32:
                    for (channel = 0; channel < this.bytesPerPixel; channel++) {
                        for (x = 0; x < this.clipRowBytes; x += this.bytesPerPixel) {
                            upper = ((ArrayAccessor) this.rowRefs[0]).PeekByte(x + channel, (byte) 0);
                            lower = ((ArrayAccessor) this.rowRefs[1]).PeekByte(x + channel, (byte) 0);
                            this.output.SetByte(x + channel, (byte)(upper + ((this.weight * (lower - upper)) >> 8)));
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Decodes one source row into line, as 8-bit gray or 24-bit RGB according to bits; count
        /// is the byte count for raw copies and for the red-blue swap.
        /// </summary>
        public void ReadRow(ImGearDIB dib, ImGearLUT lut, int row, byte[] line, int count, uint bits, ImGearRectangle rect, bool swapRedBlue, ImGearDisplayChannels channels, Resampler.ResampleState state) {

            int x;
            int channelCount;
            int paletteIndex;
            int i;
            // Row-sized rectangles for the resample path: the source row at rect.Left, and two
            // width × 1 destinations at the origin.
            ImGearRectangle rectangle = new ImGearRectangle(0, 0, rect.Width, 1);
            ImGearRectangle rectangle2 = new ImGearRectangle(0, 0, rect.Width, 1);
            ImGearRectangle rectangle3 = new ImGearRectangle(rect.Left, row, rect.Width, 1);
            bool convert = false;
            bool direct = false;
            // Gray without alpha or extra channels is copied directly unless it is deeper than 8
            // bits or a LUT is given. Gray-ramp indexed images are copied, other indexed images
            // set neither flag and take the palette expansion below, and all other color spaces
            // are converted.
            switch ((dib.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask)) {
            case ImGearColorSpaceIDs.Gy:
                if (!dib.ColorSpace.ContainsAlpha && !dib.ColorSpace.ContainsExtra) {
                    direct = true;
                } else {
                    convert = true;
                }
                if (dib.BitDepth > 8 || lut != null) {
                    convert = true;
                }
                break;
            case ImGearColorSpaceIDs.I:
                if (dib.BitsPerChannel <= 8 && (dib.Palette == null || PaletteHelper.IsAscendingGray(dib.Palette) || PaletteHelper.IsDescendingGray(dib.Palette))) {
                    direct = true;
                }
                break;
            default:
                convert = true;
                break;
            }
            if (!convert) {
                ArrayAccessor raster = ArrayAccessor.FromRef(dib.GetRaster(row));
                if (direct) {
                    // DibBitmap rows come from the bitmap's cuv data through D.a instead of from
                    // the raster.
                    if (dib is DibBitmap) {
                        DibBitmap bitmap = (DibBitmap) dib;
                        int[] runs = bitmap.cuv[row];
                        int[] emptyRuns = Palettes.D.a(bitmap.Width);

                        if (Palettes.D.a(runs)) {
                            runs = emptyRuns;
                        }

                        Palettes.D.a(runs, line, 0, -1);
                        return;

                    }
                    // Copies count bytes of the raw raster row straight into line.
                    Array.Copy(raster.GetBuffer(), raster.GetOffset(), line, 0, count);
                    return;
                    
                }
                // Palette expansion: the first byte of each pixel indexes the palette, written out
                // as red, green, blue in that byte order.
                ImGearRGBQuad[] quadArray = dib.Palette;
                channelCount = dib.ChannelCount;
                for (x = 0; x < dib.Width; x++) {
                    paletteIndex = raster.GetByte(x * channelCount);
                    line[(3 * x) + 2] = quadArray[paletteIndex].Blue;
                    line[(3 * x) + 1] = quadArray[paletteIndex].Green;
                    line[3 * x] = quadArray[paletteIndex].Red;
                }
                return;
            }
            // The resample operation is built once per Render, since Render sets resampler to
            // null, with no interpolation and caching on; later rows only move its rectangles.
            if (this.resampler == null) {
                ImGearInterpolationOptions options = ImGearInterpolationOptions.GetDefault(ImGearInterpolations.NONE);
                this.resampler = Resampler.CreateOperation();
                this.resampler.SetState(state);
                ((Resampler.ResampleOperation) this.resampler).UseCache = true;
                this.resampler.ExecuteResample(dib, rectangle3, rectangle2, rectangle, options, AlignMode.DefaultAlign, 0, 0);
            }
            this.resampler.ResampleRectangles(rectangle3, rectangle2, rectangle);
            // Renders the row with the LUT, background, display channels and color profile
            // applied.
            BmpWriter writer = Resampler.Render(this.resampler, lut, null, this.background, channels, this.colorProfile);
            // When the writer gives several bytes per pixel but an 8-bit row is wanted, only the
            // first byte of every three is kept.
            if ((writer.BytesPerPixel > 1) && (bits <= 8)) {
                byte[] buffer = new byte[line.Length * 3];
                writer.CopyRowTo(buffer, 0);
                for (i = 0; i < line.Length; i++) {
                    line[i] = buffer[i * 3];
                }
            } else {
                writer.CopyRowTo(line, 0);
            }
            // 0x18 is 24 bits: the first and third byte of each triple are swapped when asked.
            if ((bits == 0x18) && swapRedBlue) {
                for (int k = 0; k < count; k += 3) {
                    byte num7 = line[k];
                    line[k] = line[k + 2];
                    line[k + 2] = num7;
                }
            }
        }

    }
}
