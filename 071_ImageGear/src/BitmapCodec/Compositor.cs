/*
 * Merges a rectangle of one aligned pixel buffer into another in place, channel by channel, using
 * the arithmetic or bitwise rule of a merge mode. Merge picks a worker from the target's colour
 * space and bits per channel. Each worker holds both pixel arrays typed to match, and its
 * construction clips the source window against the target's edges. Merge then walks the clipped
 * window pixel by pixel and hands element offsets to MergeRow. MergeRow updates the target's
 * channels from FirstChannel to LastChannel, clamping most results to each channel's PositiveMax.
 * The target object is returned whether or not anything changed.
 */
using System;

namespace BitmapCodec{
    class Compositor{
        /// <summary>
        /// x and y place the source's pixel (0, 0) in the target. rect and the channel range go to
        /// the worker's base, which reads them against the source.
        /// </summary>
        public static ImageGear.Core.ImGearDIB Merge(Annotations.Model.AlignedDib target, Annotations.Model.AlignedDib source, int x, int y, ImageGear.Processing.ImGearMergeModes mode, int channelStart, int channelEnd, ImageGear.Core.IImGearRectangle rect){
            MergeRegion region = null;
            // Only 8-bit CMYK has a worker; other CMYK depths fall through with no region.
            if (target.ColorSpace.Value == ImageGear.Core.ImGearColorSpaceIDs.CMYK){
                if (target.BitsPerChannel == 8){
                    region = new CmykByteMerger(target, source, x, y, mode, channelStart, channelEnd, rect);
                }
            }else{
                // Non-CMYK targets are merged at 8, 16 or 32 bits per channel; any other depth
                // leaves region null.
                switch (target.BitsPerChannel){
                    case 8:
                        region = new ByteMerger(target, source, x, y, mode, channelStart, channelEnd, rect);
                        break;
                    case 16:
                        region = new ShortMerger(target, source, x, y, mode, channelStart, channelEnd, rect);
                        break;
                    case 32:
                        region = new IntMerger(target, source, x, y, mode, channelStart, channelEnd, rect);
                        break;
                }
            }

            // The null test covers unsupported depths: nothing is merged and the target is
            // returned as is.
            if (region == null || region.Left > region.Right || region.Top > region.Bottom){
                return target;
            }

            {
                int column, row, sourceOffset, targetOffset;
                // Strides are taken from each buffer separately, since source and target can
                // differ in width.
                int sourceStride = source.GetStride();
                int targetStride = target.GetStride();

                // Rows and columns count from the clipped window, so row 0 is source row Top and
                // target row OriginY.
                for(row = 0; row < region.Height; row++){
                    // Offsets are array indices: row start plus Left pixels of ChannelTotal
                    // elements each. Example: stride 300, ChannelTotal 3, Top 2 and Left 5 give 2
                    // * 300 + 15 = 615 for the first row.
                    sourceOffset = (region.Top + row) * sourceStride + region.Left * region.ChannelTotal;
                    // The target side uses the same ChannelTotal as the source, so both buffers
                    // must store that many elements per pixel.
                    targetOffset = (region.OriginY + row) * targetStride + region.OriginX * region.ChannelTotal;
                    for(column = 0; column < region.Width; column++){
                        // Despite its name, each call merges a single pixel; both offsets then
                        // advance by one pixel.
                        region.MergeRow(targetOffset, sourceOffset);
                        sourceOffset += region.ChannelTotal;
                        targetOffset += region.ChannelTotal;
                    }
                }
            }

            return target;
        }

        /// <summary>
        /// Clips the source window to the target and records where it lands. The window's inclusive
        /// Left, Top, Right and Bottom come from the base.
        /// </summary>
        internal class MergeRegion: BitmapFormats.ChannelScale{
            /// <summary>
            /// Target position of the window's top-left pixel after clipping.
            /// </summary>
            public int OriginX, OriginY;
            public ImageGear.Processing.ImGearMergeModes MergeMode;

            /// <summary>
            /// The base receives only the source; the target is used here just for its width and
            /// height.
            /// </summary>
            public MergeRegion(Annotations.Model.AlignedDib target, Annotations.Model.AlignedDib source, int x, int y, ImageGear.Processing.ImGearMergeModes mode, int channelStart, int channelEnd, ImageGear.Core.IImGearRectangle rect): base(source, channelStart, channelEnd, rect){
                OriginX = x; OriginY = y; MergeMode = mode;
                // Adding the window's own offset means x and y place source pixel (0, 0) rather
                // than the window corner.
                OriginX += Left;
                OriginY += Top;
                // Left clip: x = -3 with Left 0 gives OriginX -3, so Left becomes 3 and OriginX 0,
                // dropping three source columns.
                if(OriginX < 0){
                    Left -= OriginX;
                    OriginX = 0;
                }
                if(OriginY < 0){
                    Top -= OriginY;
                    OriginY = 0;
                }

                // Right clip: target width 100, OriginX 90, Left 0 and Right 19 give 109 >= 100.
                // Right becomes 100 - 90 + 0 - 1 = 9, and ten columns land on 90 to 99.
                if(OriginX + Right - Left >= target.Width){
                    Right = target.Width - OriginX + Left - 1;
                }
                // The bottom edge is clipped the same way against the target height.
                if(OriginY + Bottom - Top >= target.Height){
                    Bottom = target.Height - OriginY + Top - 1;
                }
                // Width and Height are recomputed from the inclusive bounds after clipping. They
                // can be 0 or negative when the window misses the target; Merge tests Left >
                // Right first.
                Width = Right - Left + 1;
                Height = Bottom - Top + 1;
            }

            /// <summary>
            /// Does nothing here; the typed workers override it with the per-mode arithmetic.
            /// </summary>
            public virtual void MergeRow(int targetOffset, int sourceOffset){
            }


        }

        internal class ByteMerger: MergeRegion{

            private byte[] source;        //第二张图
            private byte[] target;        //第一张图

            public ByteMerger(Annotations.Model.AlignedDib targetDib, Annotations.Model.AlignedDib sourceDib, int x, int y, ImageGear.Processing.ImGearMergeModes mode, int channelStart, int channelEnd, ImageGear.Core.IImGearRectangle rect): base(targetDib, sourceDib, x, y, mode, channelStart, channelEnd, rect){
                // The casts throw if either buffer's Pixels is not a byte array.
                source = (byte[])sourceDib.Pixels;
                target = (byte[])targetDib.Pixels;
            }

            /// <summary>
            /// Each mode combines target and source per channel and writes the result back into the
            /// target. A mode not listed leaves the target as it was.
            /// </summary>
            public override void MergeRow(int targetOffset, int sourceOffset){
                // The channel range is inclusive; the index is both the position within the pixel
                // and the index into PositiveMax.
                for(int channel = FirstChannel; channel <= LastChannel; channel++){
                    int value;
                    switch (MergeMode){
                        case ImageGear.Processing.ImGearMergeModes.ADD:
                            // Sums are clamped to the channel maximum: with a maximum of 255, 200
                            // + 100 = 300 stores 255.
                            value = target[targetOffset + channel] + source[sourceOffset + channel];
                            target[targetOffset + channel] = (value > PositiveMax[channel]) ? (byte)PositiveMax[channel] : (byte)value;
                            break;
                        case ImageGear.Processing.ImGearMergeModes.ADD_SIGN_CENTERED:
                            // Half the maximum is taken off, so with a maximum of 255 a source of
                            // 127 leaves the target unchanged, while 100 + 50 - 127 = 23. Results
                            // are clamped to 0 and the maximum.
                            value = target[targetOffset + channel] + source[sourceOffset + channel] - (PositiveMax[channel] >> 1);
                            if (value > PositiveMax[channel]){
                                target[targetOffset + channel] = (byte)PositiveMax[channel];
                            }else if(value < 0){
                                target[targetOffset + channel] = 0;
                            }else{
                                target[targetOffset + channel] = (byte)value;
                            }
                            break;
                        case ImageGear.Processing.ImGearMergeModes.DIVIDE:
                            value = source[sourceOffset + channel];
                            // A zero divisor gives 0 for a zero target and the maximum otherwise,
                            // instead of throwing. Otherwise division truncates, so 200 / 3 stores
                            // 66.
                            if (value == 0){
                                target[targetOffset + channel] = (target[targetOffset + channel] == 0) ? (byte)0 : (byte)PositiveMax[channel];
                            }else{
                                target[targetOffset + channel] = (byte)(target[targetOffset + channel] / value);
                            }
                            break;
                        case ImageGear.Processing.ImGearMergeModes.AND:
                            // AND and OR results are also clamped to the channel maximum.
                            value = target[targetOffset + channel] & source[sourceOffset + channel];
                            if (value > PositiveMax[channel]){
                                target[targetOffset + channel] = (byte)PositiveMax[channel];
                            }else{
                                target[targetOffset + channel] = (byte)value;
                            }
                            break;
                        case ImageGear.Processing.ImGearMergeModes.MULT:
                            // The raw product is clamped, not rescaled: 2 * 3 stores 6, while with
                            // a maximum of 255, 20 * 20 = 400 stores 255.
                            value = target[targetOffset + channel] * source[sourceOffset + channel];
                            if (value > PositiveMax[channel]){
                                target[targetOffset + channel] = (byte)PositiveMax[channel];
                            }else{
                                target[targetOffset + channel] = (byte)value;
                            }
                            break;
                        case ImageGear.Processing.ImGearMergeModes.OR:
                            value = target[targetOffset + channel] | source[sourceOffset + channel];
                            if (value > PositiveMax[channel]){
                                target[targetOffset + channel] = (byte)PositiveMax[channel];
                            }else{
                                target[targetOffset + channel] = (byte)value;
                            }
                            break;
                        case ImageGear.Processing.ImGearMergeModes.OVER:
                            // OVER copies the source channel with no clamping.
                            target[targetOffset + channel] = source[sourceOffset + channel];
                            break;
                        case ImageGear.Processing.ImGearMergeModes.SUB:
                            value = target[targetOffset + channel] - source[sourceOffset + channel];
                            // Differences below zero are stored as 0, so 50 - 80 stores 0.
                            if (value < 0){
                                target[targetOffset + channel] = 0;
                            }else{
                                target[targetOffset + channel] = (byte)value;
                            }
                            break;
                        case ImageGear.Processing.ImGearMergeModes.XOR:
                            // XOR is written back without clamping.
                            target[targetOffset + channel] ^= source[sourceOffset + channel];
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Overrides nothing, so 8-bit CMYK targets merge exactly as ByteMerger does.
        /// </summary>
        internal class CmykByteMerger: ByteMerger{

            public CmykByteMerger(Annotations.Model.AlignedDib targetDib, Annotations.Model.AlignedDib sourceDib, int x, int y, ImageGear.Processing.ImGearMergeModes mode, int channelStart, int channelEnd, ImageGear.Core.IImGearRectangle rect): base(targetDib, sourceDib, x, y, mode, channelStart, channelEnd, rect){
            }
        }

        /// <summary>
        /// Same rules on short arrays. Values are widened to int before the arithmetic, so
        /// intermediate sums do not wrap before the clamp.
        /// </summary>
        internal class ShortMerger: MergeRegion{
            private short[] source, target;

            public ShortMerger(Annotations.Model.AlignedDib targetDib, Annotations.Model.AlignedDib sourceDib, int x, int y, ImageGear.Processing.ImGearMergeModes mode, int channelStart, int channelEnd, ImageGear.Core.IImGearRectangle rect): base(targetDib, sourceDib, x, y, mode, channelStart, channelEnd, rect){
                source = (short[])sourceDib.Pixels;
                target = (short[])targetDib.Pixels;
            }

            public override void MergeRow(int targetOffset, int sourceOffset){
                for(int channel = FirstChannel; channel <= LastChannel; channel++){
                    int value;
                    switch (MergeMode){
                        case ImageGear.Processing.ImGearMergeModes.ADD:
                            // Values above 32767 read back as negative from short, so ADD and SUB
                            // read them through UInt16; the other modes use signed values.
                            value = (UInt16)target[targetOffset + channel] + (UInt16)source[sourceOffset + channel];
                            // Under a maximum of 65535, a sum of 40000 is kept: it is stored as
                            // the short -25536 and reads back as 40000 through UInt16.
                            target[targetOffset + channel] = (value > PositiveMax[channel]) ? (short)PositiveMax[channel] : (short)value;
                            break;
                        case ImageGear.Processing.ImGearMergeModes.ADD_SIGN_CENTERED:
                            value = target[targetOffset + channel] + source[sourceOffset + channel] - (PositiveMax[channel] >> 1);
                            if (value > PositiveMax[channel]){
                                target[targetOffset + channel] = (short)PositiveMax[channel];
                            }else if(value < 0){
                                target[targetOffset + channel] = 0;
                            }else{
                                target[targetOffset + channel] = (short)value;
                            }
                            break;
                        case ImageGear.Processing.ImGearMergeModes.DIVIDE:
                            value = source[sourceOffset + channel];
                            if (value == 0){
                                target[targetOffset + channel] = (target[targetOffset + channel] == 0) ? (short)0 : (short)PositiveMax[channel];
                            }else{
                                target[targetOffset + channel] = (short)(target[targetOffset + channel] / value);
                            }
                            break;
                        case ImageGear.Processing.ImGearMergeModes.AND:
                            value = target[targetOffset + channel] & source[sourceOffset + channel];
                            if (value > PositiveMax[channel]){
                                target[targetOffset + channel] = (short)PositiveMax[channel];
                            }else{
                                target[targetOffset + channel] = (short)value;
                            }
                            break;
                        case ImageGear.Processing.ImGearMergeModes.MULT:
                            value = target[targetOffset + channel] * source[sourceOffset + channel];
                            if (value > PositiveMax[channel]){
                                target[targetOffset + channel] = (short)PositiveMax[channel];
                            }else{
                                target[targetOffset + channel] = (short)value;
                            }
                            break;
                        case ImageGear.Processing.ImGearMergeModes.OR:
                            // OR also reads both operands through UInt16, so its clamp compares
                            // unsigned values.
                            value = (UInt16)target[targetOffset + channel] | (UInt16)source[sourceOffset + channel];
                            if (value > PositiveMax[channel]){
                                target[targetOffset + channel] = (short)PositiveMax[channel];
                            }else{
                                target[targetOffset + channel] = (short)value;
                            }
                            break;
                        case ImageGear.Processing.ImGearMergeModes.OVER:
                            target[targetOffset + channel] = source[sourceOffset + channel];
                            break;
                        case ImageGear.Processing.ImGearMergeModes.SUB:
                            // With unsigned operands, 1000 - 2000 = -1000, which is stored as 0.
                            value = (UInt16)target[targetOffset + channel] - (UInt16)source[sourceOffset + channel];
                            if (value < 0){
                                target[targetOffset + channel] = 0;
                            }else{
                                target[targetOffset + channel] = (short)value;
                            }
                            break;
                        case ImageGear.Processing.ImGearMergeModes.XOR:
                            // XOR works on the raw 16-bit patterns, whatever their sign.
                            target[targetOffset + channel] ^= source[sourceOffset + channel];
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Same rules on int arrays; results are stored without a narrowing cast.
        /// </summary>
        internal class IntMerger: MergeRegion{
            private int[] source, target;

            public IntMerger(Annotations.Model.AlignedDib targetDib, Annotations.Model.AlignedDib sourceDib, int x, int y, ImageGear.Processing.ImGearMergeModes mode, int channelStart, int channelEnd, ImageGear.Core.IImGearRectangle rect): base(targetDib, sourceDib, x, y, mode, channelStart, channelEnd, rect){
                source = (int[])sourceDib.Pixels;
                target = (int[])targetDib.Pixels;
            }

            /// <summary>
            /// Clamping and the zero-divisor rule match the byte version; only the element type
            /// differs.
            /// </summary>
            public override void MergeRow(int targetOffset, int sourceOffset){
                for(int channel = FirstChannel; channel <= LastChannel; channel++){
                    int value;
                    switch (MergeMode){
                        case ImageGear.Processing.ImGearMergeModes.ADD:
                            value = target[targetOffset + channel] + source[sourceOffset + channel];
                            target[targetOffset + channel] = (value > PositiveMax[channel]) ? PositiveMax[channel] : value;
                            break;
                        case ImageGear.Processing.ImGearMergeModes.ADD_SIGN_CENTERED:
                            value = target[targetOffset + channel] + source[sourceOffset + channel] - (PositiveMax[channel] >> 1);
                            if (value > PositiveMax[channel]){
                                target[targetOffset + channel] = PositiveMax[channel];
                            }else if(value < 0){
                                target[targetOffset + channel] = 0;
                            }else{
                                target[targetOffset + channel] = (value);
                            }
                            break;
                        case ImageGear.Processing.ImGearMergeModes.DIVIDE:
                            value = source[sourceOffset + channel];
                            if (value == 0){
                                target[targetOffset + channel] = (target[targetOffset + channel] == 0) ? 0 : PositiveMax[channel];
                            }else{
                                target[targetOffset + channel] = (target[targetOffset + channel] / value);
                            }
                            break;
                        case ImageGear.Processing.ImGearMergeModes.AND:
                            value = target[targetOffset + channel] & source[sourceOffset + channel];
                            if (value > PositiveMax[channel]){
                                target[targetOffset + channel] = PositiveMax[channel];
                            }else{
                                target[targetOffset + channel] = (value);
                            }
                            break;
                        case ImageGear.Processing.ImGearMergeModes.MULT:
                            value = target[targetOffset + channel] * source[sourceOffset + channel];
                            if (value > PositiveMax[channel]){
                                target[targetOffset + channel] = PositiveMax[channel];
                            }else{
                                target[targetOffset + channel] = (value);
                            }
                            break;
                        case ImageGear.Processing.ImGearMergeModes.OR:
                            value = target[targetOffset + channel] | source[sourceOffset + channel];
                            if (value > PositiveMax[channel]){
                                target[targetOffset + channel] = PositiveMax[channel];
                            }else{
                                target[targetOffset + channel] = (value);
                            }
                            break;
                        case ImageGear.Processing.ImGearMergeModes.OVER:
                            target[targetOffset + channel] = source[sourceOffset + channel];
                            break;
                        case ImageGear.Processing.ImGearMergeModes.SUB:
                            value = target[targetOffset + channel] - source[sourceOffset + channel];
                            if (value < 0){
                                target[targetOffset + channel] = 0;
                            }else{
                                target[targetOffset + channel] = (value);
                            }
                            break;
                        case ImageGear.Processing.ImGearMergeModes.XOR:
                            target[targetOffset + channel] ^= source[sourceOffset + channel];
                            break;
                    }
                }
            }
        }
    }
}
