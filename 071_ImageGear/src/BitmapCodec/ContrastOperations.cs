/*
 * Applies contrast operations to DIB sample arrays at 8, 16 or 32 bits per channel: inversion,
 * linear gain and bias, gamma, min–max stretch, histogram equalization and a per-pixel callback.
 * All Apply methods except ApplyPixelProcessor can redirect an indexed image to its palette. They
 * copy the palette into a temporary one-row RGB DIB, rerun themselves on it in PIXEL mode, and
 * write the result back into the palette. Otherwise each picks a stage class by bit depth and runs
 * it over the rectangle through ContrastStageBase.ProcessRows, which can route each row through an
 * RGB scratch buffer. Min–max stretch and histogram equalization first scan the region for
 * statistics kept in the stage object, then apply them. Every Apply method returns the DIB object
 * it received.
 */
using System;
using Annotations.Model;
using BitmapFormats;
using Conversion;
using ImageGear.Core;
using ImageGear.Processing;
using Imaging;
using Palettes;
using Resources;
using ColorTransform = Conversion.ColorTransform;

namespace BitmapCodec
{
    // DIB contrast enhancements.
    internal class ContrastOperations
    {
        // Copies an RGB palette into a one-row DIB with three 8-bit channels.
        private static AlignedDib MakeSignedOrUnsignedPixels(Array pe)
        {
            // Stays null unless the palette array's runtime type name equals the name returned by
            // ResourceStrings.E(). Every caller tests for null and then leaves the palette
            // untouched.
            AlignedDib _dib = null;

            // Convert the palette to RGB...
            if (pe.GetType().Name == ResourceStrings.E())
            {
                int[] bpp = { 8, 8, 8 };
                ImGearRGBQuad[] q = (ImGearRGBQuad[])pe;
                ImGearColorSpace cs = new ImGearColorSpace(ImGearColorSpaceIDs.RGB);

                // One column per palette entry, a single row and three 8-bit channels, so a
                // palette of N entries becomes an N×1 RGB image that the ordinary pixel stages can
                // walk like any other row.
                _dib = new AlignedDib(q.Length, 1, cs, bpp, true);

                byte[] pBits = (byte[])_dib.Pixels;
                // l advances three bytes per entry, giving a packed R,G,B layout: entry 2 lands in
                // bytes 6, 7 and 8. MakeOriginalPalette reads back in exactly this order, so the
                // two must stay in step.
                int l = 0;
                for (int i = 0; i < q.Length; ++i)
                {
                    pBits[l++] = q[i].Red;
                    pBits[l++] = q[i].Green;
                    pBits[l++] = q[i].Blue;
                }
            }
            return _dib;
        }

        // Writes the processed colors back into the palette.
        private static void MakeOriginalPalette(Array pe, AlignedDib dib)
        {
            // Convert to the initial palette format...
            if (pe.GetType().Name == ResourceStrings.E() && dib.Height == 1 && dib.ChannelCount == 3)
            {
                // The guard above accepts only the one-row, three-channel shape built by
                // MakeSignedOrUnsignedPixels; any other shape leaves the palette as it was. Only
                // Red, Green and Blue of each entry are rewritten, and any other member of an
                // entry keeps its value.
                ImGearRGBQuad[] q = (ImGearRGBQuad[])pe;
                byte[] pBits = (byte[])dib.Pixels;
                int l = 0;
                for (int i = 0; i < q.Length; ++i)
                {
                    q[i].Red = pBits[l++];
                    q[i].Green = pBits[l++];
                    q[i].Blue = pBits[l++];
                }
            }
        }

        /// <summary>
        /// Returns true when the palette passes PaletteHelper.IsAscendingGray, or when there is no
        /// palette and every pixel holds equal values in all its color channels. A palette that
        /// fails the gray test gives false without looking at pixels.
        /// </summary>
        public static bool IsSingleColor(ImGearDIB Dib)
        {
            // The cast requires the concrete AlignedDib; any other ImGearDIB implementation makes
            // it throw InvalidCastException.
            AlignedDib _dib = (AlignedDib)Dib;

            if (PaletteHelper.IsAscendingGray(_dib.Palette))
                return true;

            if (_dib.Palette == null)
            {
                int chIdx, y, i;
                // chCount is the stride in samples between neighbouring pixels, while grmnChCount
                // limits the comparison to color channels. Channels counted in ChannelCount but
                // not in ColorChannelCount therefore advance pos but are never compared.
                int chCount = _dib.ChannelCount;
                int grmnChCount = _dib.ColorSpace.ColorChannelCount;
                int scanLen = _dib.GetStride();
                int width = _dib.Width;
                int height = _dib.Height;
                int bpp = _dib.BitsPerChannel;

                // Example: an 8-bit RGB pixel (10,10,10) passes, while (10,10,11) returns false at
                // once; the first mismatch anywhere ends the scan. chIdx counts pixels along the
                // row, not channels.
                for (y = 0; y < height; ++y)
                {
                    // Each row starts at its stride offset, so any padding at the end of a row is
                    // skipped.
                    int pos = y * scanLen;
                    for (chIdx = 0; chIdx < width; ++chIdx, pos += chCount)
                    {
                        // For a bit depth other than 8, 16 or 32 no case matches, no sample is
                        // compared and the method falls through to true.
                        switch (bpp)
                        {
                            case 8:
                                {
                                    byte[] buf = (byte[])_dib.Pixels;
                                    byte c = buf[pos];
                                    for (i = 1; i < grmnChCount; ++i)
                                        if (c != buf[pos + i])
                                            return false;
                                    break;
                                }

                            case 16:
                                {
                                    Int16[] buf = (Int16[])_dib.Pixels;
                                    Int16 s = buf[pos];
                                    for (i = 1; i < grmnChCount; ++i)
                                        if (s != buf[pos + i])
                                            return false;
                                    break;
                                }

                            case 32:
                                {
                                    int[] buf = (int[])_dib.Pixels;
                                    int li = buf[pos];
                                    for (i = 1; i < grmnChCount; ++i)
                                        if (li != buf[pos + i])
                                            return false;
                                    break;
                                }
                        }
                    }
                }

                return true;
            }
            return false;
        }

        // Inverts the samples of the selected channels.
        public static ImGearDIB ApplyContrast(ImGearDIB Dib, ImGearContrastModes Mode, int StartChannel, int EndChannel, IImGearRectangle rect, bool applyToPalette)
        {
            // Every Apply method casts to AlignedDib the same way, and an ImGearDIB of another
            // concrete type throws here.
            AlignedDib _dib = (AlignedDib)Dib;

            // Mode is Auto and dib is Palette...
            if (Mode == ImGearContrastModes.AUTO && _dib.Palette != null)
            {
                // AUTO switches to palette processing only when the DIB has a palette and its
                // masked color model is indexed. In every other case AUTO continues to the
                // per-sample stages below, just as PIXEL does.
                if ((_dib.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask) == ImGearColorSpaceIDs.I)
                    Mode = ImGearContrastModes.PALETTE;
            }

            if (Mode == ImGearContrastModes.PALETTE)
            {
                Array pe = _dib.Palette;
                // The recursive call runs in PIXEL mode, so it cannot re-enter this branch.
                // MakeOriginalPalette then copies the inverted colors back. The image's index
                // samples are not touched and rect is ignored on this path.
                AlignedDib dib = MakeSignedOrUnsignedPixels(pe);

                if (dib != null)
                {
                    ApplyContrast(dib, ImGearContrastModes.PIXEL, 0, 3, null, false);
                    MakeOriginalPalette(pe, dib);
                }
                return _dib;
            }

            ContrastStageBase Enh = null;
            // The stage is chosen by sample size alone. For any other depth Enh stays null and the
            // DIB comes back unchanged.
            switch (_dib.BitsPerChannel)
            {
                case 8:
                    Enh = new Invert8(_dib, StartChannel, EndChannel, rect, applyToPalette);
                    break;
                case 16:
                    Enh = new Invert16(_dib, StartChannel, EndChannel, rect, applyToPalette);
                    break;
                case 32:
                    Enh = new Invert32(_dib, StartChannel, EndChannel, rect, applyToPalette);
                    break;
            }
            if (Enh != null)
                Enh.ProcessRows();
            return _dib;
        }

        /// <summary>
        /// Inflation becomes the stage's gain and Deflation its bias, so with a non-negative gain
        /// each sample becomes sample*Inflation+Deflation, truncated and clamped to the channel
        /// range. Palette and AUTO handling mirror ApplyContrast.
        /// </summary>
        public static ImGearDIB ApplyLinearContrast(ImGearDIB Dib, ImGearContrastModes Mode, double Inflation, double Deflation, int StartChannel, int EndChannel, IImGearRectangle Rect, bool applyToPalette)
        {
            AlignedDib _dib = (AlignedDib)Dib;

            // Mode is Auto and dib is Palette...
            if (Mode == ImGearContrastModes.AUTO && _dib.Palette != null)
            {
                if ((_dib.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask) == ImGearColorSpaceIDs.I)
                    Mode = ImGearContrastModes.PALETTE;
            }

            if (Mode == ImGearContrastModes.PALETTE)
            {
                Array pe = _dib.Palette;
                AlignedDib dib = MakeSignedOrUnsignedPixels(pe);

                if (dib != null)
                {
                    ApplyLinearContrast(dib, ImGearContrastModes.PIXEL, Inflation, Deflation, 0, 3, null, false);
                    MakeOriginalPalette(pe, dib);
                }
                return _dib;
            }

            ContrastStageBase Enh = null;
            switch (_dib.BitsPerChannel)
            {
                case 8:
                    Enh = new ColorTools(_dib, StartChannel, EndChannel, Rect, Inflation, Deflation, applyToPalette);
                    break;
                case 16:
                    Enh = new LinearContrast16(_dib, StartChannel, EndChannel, Rect, Inflation, Deflation, applyToPalette);
                    break;
                case 32:
                    Enh = new LinearContrast32(_dib, StartChannel, EndChannel, Rect, Inflation, Deflation, applyToPalette);
                    break;
            }

            if (Enh != null)
                Enh.ProcessRows();

            return _dib;
        }

        /// <summary>
        /// 8-bit samples go through the 256-entry table in Colorspace and 16-bit samples through
        /// the 65536-entry table in GammaTable16. 32-bit samples are computed one by one in
        /// GammaCorrect32.
        /// </summary>
        public static ImGearDIB ApplyGamma(ImGearDIB Dib, ImGearContrastModes Mode, double Gamma, int StartChannel, int EndChannel, IImGearRectangle Rect, bool applyToPalette)
        {
            AlignedDib _dib = (AlignedDib)Dib;

            // Mode is Auto and dib is Palette...
            if (Mode == ImGearContrastModes.AUTO && _dib.Palette != null)
            {
                if ((_dib.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask) == ImGearColorSpaceIDs.I)
                    Mode = ImGearContrastModes.PALETTE;
            }

            if (Mode == ImGearContrastModes.PALETTE)
            {
                Array pe = _dib.Palette;
                AlignedDib dib = MakeSignedOrUnsignedPixels(pe);

                if (dib != null)
                {
                    // applyToPalette only matters inside ContrastStageBase, where it enables RGB
                    // routing for color models other than RGB, gray and indexed. The temporary DIB
                    // was created with the RGB color space.
                    ApplyGamma(dib, ImGearContrastModes.PIXEL, Gamma, 0, 3, null, true);
                    MakeOriginalPalette(pe, dib);
                }
                return _dib;
            }

            ContrastStageBase Enh = null;
            switch (_dib.BitsPerChannel)
            {
                case 8:
                    Enh = new Colorspace(_dib, StartChannel, EndChannel, Rect, Gamma, applyToPalette);
                    break;
                case 16:
                    Enh = new GammaTable16(_dib, StartChannel, EndChannel, Rect, Gamma, applyToPalette);
                    break;
                case 32:
                    Enh = new GammaCorrect32(_dib, StartChannel, EndChannel, Rect, Gamma, applyToPalette);
                    break;
            }

            if (Enh != null)
                Enh.ProcessRows();

            return _dib;
        }

        // Stretches each channel from its measured minimum and maximum to the full range.
        public static ImGearDIB ApplyMinMaxStretch(ImGearDIB Dib, ImGearContrastModes Mode, int StartChannel, int EndChannel, IImGearRectangle Rect, bool applyToPalette)
        {
            AlignedDib _dib = (AlignedDib)Dib;

            // Mode is Auto and dib is Palette...
            if (Mode == ImGearContrastModes.AUTO && _dib.Palette != null)
            {
                if ((_dib.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask) == ImGearColorSpaceIDs.I)
                    Mode = ImGearContrastModes.PALETTE;
            }

            if (Mode == ImGearContrastModes.PALETTE)
            {
                Array pe = _dib.Palette;
                AlignedDib dib = MakeSignedOrUnsignedPixels(pe);

                if (dib != null)
                {
                    ApplyMinMaxStretch(dib, ImGearContrastModes.PIXEL, 0, 3, null, true);
                    MakeOriginalPalette(pe, dib);
                }
                return _dib;
            }

            // Enh is declared as MinMaxStretchBase on purpose: the static type decides which of
            // the two ProcessRows methods each call below binds to.
            MinMaxStretchBase Enh = null;
            switch (_dib.BitsPerChannel)
            {
                case 8:
                    Enh = new MinMaxStretch8(_dib, StartChannel, EndChannel, Rect, applyToPalette);
                    break;
                case 16:
                    Enh = new MinMaxStretch16(_dib, StartChannel, EndChannel, Rect, applyToPalette);
                    break;
                case 32:
                    Enh = new MinMaxStretch32(_dib, StartChannel, EndChannel, Rect, applyToPalette);
                    break;
            }

            if (Enh != null)
            {
                // This call binds to MinMaxStretchBase's hiding ProcessRows, which only scans the
                // region and records per-channel minima and maxima. The cast on the next line
                // binds to ContrastStageBase.ProcessRows, which applies the stretch. The apply
                // pass reads ChannelMins and ChannelMaxs, so the scan must run first.
                Enh.ProcessRows();
                ((ContrastStageBase)Enh).ProcessRows();
            }
            return _dib;
        }

        public static ImGearDIB ApplyHistogramEqualize(ImGearDIB Dib, ImGearContrastModes Mode, int StartChannel, int EndChannel, IImGearRectangle Rect)
        {
            AlignedDib _dib = (AlignedDib)Dib;

            if (Mode == ImGearContrastModes.AUTO && _dib.Palette != null)
            {
                if ((_dib.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask) == ImGearColorSpaceIDs.I)
                    Mode = ImGearContrastModes.PALETTE;
            }

            if (Mode == ImGearContrastModes.PALETTE)
            {
                // An explicit PALETTE request on a DIB without a palette raises
                // IP_FUNCTION_NOT_APPLICABLE_TO_DIB before the palette is read.
                if (_dib.Palette == null)
                    ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);

                Array pe = _dib.Palette;
                AlignedDib dib = MakeSignedOrUnsignedPixels(pe);

                if (dib != null)
                {
                    ApplyHistogramEqualize(dib, ImGearContrastModes.PIXEL, 0, 3, null);
                    MakeOriginalPalette(pe, dib);
                }

                return _dib;
            }

            // Every stage here gets applyToPalette set to true, so for color models other than
            // RGB, gray and indexed the histogram is gathered and applied in RGB. A 32-bit DIB
            // raises an error from HistogramEqualize32's constructor, so neither pass runs.
            HistogramEqualizeBase Enh = null;
            switch (_dib.BitsPerChannel)
            {
                case 8:
                    Enh = new HistogramEqualize8(_dib, StartChannel, EndChannel, Rect, true);
                    break;
                case 16:
                    Enh = new HistogramEqualize16(_dib, StartChannel, EndChannel, Rect, true);
                    break;
                case 32:
                    Enh = new HistogramEqualize32(_dib, StartChannel, EndChannel, Rect, true);
                    break;
            }

            if (Enh != null)
            {
                // ProcessHistogramRows counts samples and then turns the counts into a lookup
                // table. ProcessRows maps every sample through the finished table, so this order
                // is required.
                Enh.ProcessHistogramRows();
                Enh.ProcessRows();
            }

            return _dib;
        }

        // Processes the pixels of the dib using a ImGearPixelProcessor object.
        public static ImGearDIB ApplyPixelProcessor(ImGearDIB Dib, IImGearPixelProcessor PixelProcessor, IImGearRectangle Rect)
        {
            AlignedDib _dib = (AlignedDib)Dib;
            PixelProcessorBase Pi = null;

            // For a depth other than 8, 16 or 32 Pi stays null and no pixel is visited.
            switch (_dib.BitsPerChannel)
            {
                case 8:
                    // applyToPalette is false, so no RGB routing is set up and the processor
                    // always sees the DIB's native samples.
                    Pi = new PixelProcessor8(_dib, PixelProcessor, Rect, false);
                    break;
                case 16:
                    Pi = new PixelProcessor16(_dib, PixelProcessor, Rect, false);
                    break;
                case 32:
                    Pi = new PixelProcessor32(_dib, PixelProcessor, Rect, false);
                    break;
            }

            if (Pi != null)
            {
                int y;
                // This walks pixels directly instead of calling ProcessRows, stepping by
                // ChannelTotal. Example: Left 4, ChannelTotal 3, Width 10 puts the first pixel at
                // rowOffset+12 and endPos at rowOffset+39. That gives ten ProcessPixelAt calls per
                // row, with endPos inclusive.
                int xInc = Pi.ChannelTotal;

                for (y = 0; y < Pi.Height; ++y)
                {
                    int pos = _dib.GetRowOffset(y + Pi.Top) + Pi.Left * xInc;
                    int endPos = pos + (Pi.Width - 1) * xInc;

                    while (pos <= endPos)
                    {
                        Pi.ProcessPixelAt(pos);
                        pos += xInc;
                    }
                }
            }
            return _dib;
        }

        // Row-wise contrast stage; works in RGB when the color model is neither RGB, gray nor indexed.
        internal class ContrastStageBase : ChannelScale
        {
            /// <summary>
            /// Non-null only when the constructor set up RGB routing. ProcessRows and both scan
            /// passes test ToRgbConverter to choose between working on the pixel row directly or on
            /// RgbArray.
            /// </summary>
            protected ColorTransform ToRgbConverter;
            protected ColorTransform FromRgbConverter;
            /// <summary>
            /// Scratch space for one converted row: Width*3 elements of the pixel array's own
            /// element type, reused for every row.
            /// </summary>
            protected ImGearArrayRef RgbArray;
            /// <summary>
            /// The DIB whose Pixels are read and written; row offsets and channel counts come from
            /// it.
            /// </summary>
            protected AlignedDib Source;

            public ContrastStageBase(AlignedDib source, int startChannel, int endChannel, IImGearRectangle rect, bool applyToPalette)
                : base(source, startChannel, endChannel, rect)
            {
                Source = source;
                // Masking with ColorMask keeps only the color-model part of the color-space value,
                // so the comparisons below ignore the other bits of Value.
                ImGearColorSpaceIDs colorModel = source.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;
                // RGB routing is set up only when applyToPalette is true and the model is not RGB,
                // gray or indexed; otherwise stages work on native samples.
                if (applyToPalette && colorModel != ImGearColorSpaceIDs.RGB && colorModel != ImGearColorSpaceIDs.Gy && colorModel != ImGearColorSpaceIDs.I)
                {
                    Type elementType = source.Pixels.GetType().GetElementType();
                    RgbArray = new ImGearArrayRef(Array.CreateInstance(elementType, Width * 3));
                    ConversionDispatcher.ConversionOptions options = default(ConversionDispatcher.ConversionOptions);
                    options.DirectOnly = false;
                    int[] rgbDepths = new int[3];
                    // All three RGB depths equal the source's bits per channel, so converted
                    // samples fit the element type chosen for RgbArray.
                    rgbDepths[0] = rgbDepths[1] = rgbDepths[2] = source.BitsPerChannel;
                    ImGearColorSpace rgb = new ImGearColorSpace(ImGearColorSpaceIDs.RGB);
                    ToRgbConverter = ConversionDispatcher.CreateTransform(source.ColorSpace, null, source.ChannelDepths, rgb, rgbDepths, options, default(ColorTransform.TransformContext));
                    FromRgbConverter = ConversionDispatcher.CreateTransform(rgb, null, rgbDepths, source.ColorSpace, source.ChannelDepths, options, default(ColorTransform.TransformContext));
                    // After routing through RGB only channels 0 to 2 exist, so both ends of the
                    // channel range are capped at 2. ChannelTotal becomes 3, which is the stride
                    // between RGB pixels in RgbArray.
                    if (FirstChannel > 2)
                        FirstChannel = 2;
                    if (LastChannel > 2)
                        LastChannel = 2;
                    ChannelTotal = 3;
                }
            }

            /// <summary>
            /// ProcessPixelAt does nothing here and is used only by ApplyPixelProcessor through the
            /// PixelProcessor stages; ProcessRow does nothing here and is overridden by the
            /// row-based stages.
            /// </summary>
            public virtual void ProcessPixelAt(int index)
            {
            }

            public virtual void ProcessRow(ImGearArrayRef row)
            {
            }

            /// <summary>
            /// Visits each row of the rectangle once. Example: Top 2, Left 5, ChannelCount 3 makes
            /// row 0 start at GetRowOffset(2)+15. Derived stages write through row.Content at
            /// row.Offset.
            /// </summary>
            public void ProcessRows()
            {
                for (int y = 0; y < Height; y++)
                {
                    int offset = Source.GetRowOffset(y + Top) + Left * Source.ChannelCount;
                    ImGearArrayRef row = new ImGearArrayRef(Source.Pixels, offset);
                    // With routing, the row is converted into RgbArray, processed there and
                    // converted back into the same row positions. The stages only ever see RGB
                    // samples in this case.
                    if (ToRgbConverter != null)
                    {
                        ToRgbConverter.TransformRow(row, RgbArray, Width);
                        ProcessRow(RgbArray);
                        FromRgbConverter.TransformRow(RgbArray, row, Width);
                    }
                    else
                    {
                        ProcessRow(row);
                    }
                }
            }

            /// <summary>
            /// Returns the value limited to [min, max]: Clamp(300, 0, 255) gives 255, Clamp(-7, 0,
            /// 255) gives 0 and Clamp(40, 0, 255) gives 40.
            /// </summary>
            protected static long Clamp(long value, long min, long max)
            {
                if (value < min)
                    return min;
                if (value > max)
                    return max;
                return value;
            }
        }

        internal class Invert8 : ContrastStageBase
        {
            public Invert8(AlignedDib source, int startChannel, int endChannel, IImGearRectangle rect, bool applyToPalette)
                : base(source, startChannel, endChannel, rect, applyToPalette)
            {
            }

            /// <summary>
            /// For each selected channel, the loop steps through that channel's samples with stride
            /// ChannelTotal. end lies Width strides past the channel's first sample, so exactly
            /// Width samples are visited.
            /// </summary>
            public override void ProcessRow(ImGearArrayRef row)
            {
                byte[] data = (byte[])row.Content;
                int offset = row.Offset;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = offset + ch;
                    int end = pos + Width * ChannelTotal;
                    int max = PositiveMax[ch];
                    // Signed samples are reinterpreted as sbyte before subtracting. Example with
                    // PositiveMax 127: a stored 27 becomes 100. Unsigned example with PositiveMax
                    // 255: 10 becomes 245.
                    if (IsSigned)
                    {
                        for (; pos < end; pos += ChannelTotal)
                            data[pos] = (byte)((sbyte)max - (sbyte)data[pos]);
                    }
                    else
                    {
                        for (; pos < end; pos += ChannelTotal)
                            data[pos] = (byte)(max - data[pos]);
                    }
                }
            }
        }

        internal class Invert16 : ContrastStageBase
        {
            public Invert16(AlignedDib source, int startChannel, int endChannel, IImGearRectangle rect, bool applyToPalette)
                : base(source, startChannel, endChannel, rect, applyToPalette)
            {
            }

            public override void ProcessRow(ImGearArrayRef row)
            {
                short[] data = (short[])row.Content;
                int offset = row.Offset;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = offset + ch;
                    int end = pos + Width * ChannelTotal;
                    int max = PositiveMax[ch];
                    if (IsSigned)
                    {
                        for (; pos < end; pos += ChannelTotal)
                            data[pos] = (short)((short)max - data[pos]);
                    }
                    else
                    {
                        // Unsigned 16-bit samples are read as ushort, so the subtraction happens
                        // in int. 65535−1000 gives 64535, and the short cast stores that same
                        // 16-bit pattern.
                        for (; pos < end; pos += ChannelTotal)
                            data[pos] = (short)((ushort)max - (ushort)data[pos]);
                    }
                }
            }
        }

        internal class Invert32 : ContrastStageBase
        {
            public Invert32(AlignedDib source, int startChannel, int endChannel, IImGearRectangle rect, bool applyToPalette)
                : base(source, startChannel, endChannel, rect, applyToPalette)
            {
            }

            public override void ProcessRow(ImGearArrayRef row)
            {
                int[] data = (int[])row.Content;
                int offset = row.Offset;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = offset + ch;
                    int end = pos + Width * ChannelTotal;
                    // max is held in long so the unsigned subtraction cannot overflow. For
                    // example, 4294967295−5 gives 4294967290, which is then narrowed through uint
                    // to the int bit pattern.
                    long max = PositiveMaxLong[ch];
                    if (IsSigned)
                    {
                        for (; pos < end; pos += ChannelTotal)
                            data[pos] = (int)(max - data[pos]);
                    }
                    else
                    {
                        for (; pos < end; pos += ChannelTotal)
                            data[pos] = (int)(uint)(max - (uint)data[pos]);
                    }
                }
            }
        }

        // Linear gain and bias on 8-bit samples.
        internal class ColorTools : ContrastStageBase
        {
            /// <summary>
            /// gain is taken from the inflation argument and bias from the deflation argument.
            /// </summary>
            private double gain;
            private double bias;

            public ColorTools(AlignedDib source, int startChannel, int endChannel, IImGearRectangle rect, double inflation, double deflation, bool applyToPalette)
                : base(source, startChannel, endChannel, rect, applyToPalette)
            {
                bias = deflation;
                gain = inflation;
            }

            public override void ProcessRow(ImGearArrayRef row)
            {
                byte[] data = (byte[])row.Content;
                // end is computed once per row. Each channel starts at Offset+ch, so its last
                // sample still lies below end and each channel gets exactly Width samples.
                int end = row.Offset + Width * ChannelTotal;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = row.Offset + ch;
                    int max = PositiveMax[ch];
                    int min = NegativeMin[ch];
                    if (Source.Signed)
                    {
                        if (gain >= 0d)
                        {
                            // Non-negative gain scales from zero. Example: v 100, gain 1.5, bias
                            // −20 gives 130. The int cast truncates toward zero, and the result is
                            // clamped to [NegativeMin, PositiveMax].
                            for (; pos < end; pos += ChannelTotal)
                                data[pos] = (byte)(sbyte)Clamp((int)((sbyte)data[pos] * gain + bias), min, max);
                        }
                        else
                        {
                            // Negative gain scales the distance from PositiveMax instead, which
                            // reverses the tone scale. Example, unsigned, max 255, gain −0.5, bias
                            // 0: v 55 gives (255−55)*0.5 = 100, and v 255 gives 0.
                            for (; pos < end; pos += ChannelTotal)
                                data[pos] = (byte)(sbyte)Clamp((int)(-((sbyte)max - (sbyte)data[pos]) * gain + bias), min, max);
                        }
                    }
                    else
                    {
                        if (gain >= 0d)
                        {
                            for (; pos < end; pos += ChannelTotal)
                                data[pos] = (byte)Clamp((int)(data[pos] * gain + bias), min, max);
                        }
                        else
                        {
                            for (; pos < end; pos += ChannelTotal)
                                data[pos] = (byte)Clamp((int)(-((byte)max - data[pos]) * gain + bias), min, max);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same gain and bias formula as ColorTools on 16-bit samples. Unsigned samples are read
        /// through ushort, so a stored pattern meaning 40000 scales as a positive value.
        /// </summary>
        internal class LinearContrast16 : ContrastStageBase
        {
            private double gain;
            private double bias;

            public LinearContrast16(AlignedDib source, int startChannel, int endChannel, IImGearRectangle rect, double inflation, double deflation, bool applyToPalette)
                : base(source, startChannel, endChannel, rect, applyToPalette)
            {
                bias = deflation;
                gain = inflation;
            }

            public override void ProcessRow(ImGearArrayRef row)
            {
                short[] data = (short[])row.Content;
                int end = row.Offset + Width * ChannelTotal;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = row.Offset + ch;
                    int max = PositiveMax[ch];
                    int min = NegativeMin[ch];
                    if (Source.Signed)
                    {
                        if (gain >= 0d)
                        {
                            for (; pos < end; pos += ChannelTotal)
                                data[pos] = (short)Clamp((int)(data[pos] * gain + bias), min, max);
                        }
                        else
                        {
                            for (; pos < end; pos += ChannelTotal)
                                data[pos] = (short)Clamp((int)(-((short)max - data[pos]) * gain + bias), min, max);
                        }
                    }
                    else
                    {
                        if (gain >= 0d)
                        {
                            for (; pos < end; pos += ChannelTotal)
                                data[pos] = (short)(ushort)Clamp((int)((ushort)data[pos] * gain + bias), min, max);
                        }
                        else
                        {
                            for (; pos < end; pos += ChannelTotal)
                                data[pos] = (short)(ushort)Clamp((int)(-((ushort)max - (ushort)data[pos]) * gain + bias), min, max);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same formula on 32-bit samples. The products are truncated to long and clamped against
        /// the long channel bounds before narrowing to int.
        /// </summary>
        internal class LinearContrast32 : ContrastStageBase
        {
            private double gain;
            private double bias;

            public LinearContrast32(AlignedDib source, int startChannel, int endChannel, IImGearRectangle rect, double inflation, double deflation, bool applyToPalette)
                : base(source, startChannel, endChannel, rect, applyToPalette)
            {
                bias = deflation;
                gain = inflation;
            }

            public override void ProcessRow(ImGearArrayRef row)
            {
                int[] data = (int[])row.Content;
                int end = row.Offset + Width * ChannelTotal;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = row.Offset + ch;
                    long max = PositiveMaxLong[ch];
                    long min = NegativeMinLong[ch];
                    if (Source.Signed)
                    {
                        if (gain >= 0d)
                        {
                            for (; pos < end; pos += ChannelTotal)
                                data[pos] = (int)Clamp((long)(data[pos] * gain + bias), min, max);
                        }
                        else
                        {
                            for (; pos < end; pos += ChannelTotal)
                                data[pos] = (int)Clamp((long)(-((int)max - data[pos]) * gain + bias), min, max);
                        }
                    }
                    else
                    {
                        if (gain >= 0d)
                        {
                            for (; pos < end; pos += ChannelTotal)
                                data[pos] = (int)(uint)Clamp((long)((uint)data[pos] * gain + bias), min, max);
                        }
                        else
                        {
                            // For unsigned data the distance from max is taken with 32-bit
                            // wraparound and then reread as unsigned. With max 4294967295,
                            // (int)(uint)max is −1, and a stored 5 gives −1−5 = −6, whose uint
                            // value is 4294967290, or max−5. That distance is then scaled by −gain
                            // and offset by bias.
                            for (; pos < end; pos += ChannelTotal)
                                data[pos] = (int)(uint)Clamp((long)(-(long)(uint)((int)(uint)max - data[pos]) * gain + bias), min, max);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gamma on 8-bit samples with one Math.Pow call per sample, scaled to the channel's own
        /// PositiveMax and NegativeMin.
        /// </summary>
        internal class GammaCorrect8 : ContrastStageBase
        {
            private double gamma;

            public GammaCorrect8(AlignedDib source, int startChannel, int endChannel, IImGearRectangle rect, double gamma, bool applyToPalette)
                : base(source, startChannel, endChannel, rect, applyToPalette)
            {
                this.gamma = gamma;
            }

            public override void ProcessRow(ImGearArrayRef row)
            {
                byte[] data = (byte[])row.Content;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = row.Offset + ch;
                    int end = pos + Width * ChannelTotal;
                    int max = PositiveMax[ch];
                    if (Source.Signed)
                    {
                        int min = NegativeMin[ch];
                        int range = max - min;
                        for (; pos < end; pos += ChannelTotal)
                        {
                            // Signed samples are shifted by min into [0, range], normalized,
                            // raised to gamma and shifted back. Example: min −128, max 127, v 0,
                            // gamma 2 gives (128/255)²*255−128 = −63.75, truncated to −63.
                            int value = (int)(Math.Pow(((double)(sbyte)data[pos] - min) / range, gamma) * range + min);
                            data[pos] = (byte)(sbyte)Clamp(value, min, max);
                        }
                    }
                    else
                    {
                        for (; pos < end; pos += ChannelTotal)
                        {
                            // Example: max 255, v 64, gamma 2 gives (64/255)²*255 ≈ 16.06, stored
                            // as 16. The cap at max catches rounding above the range.
                            int value = (int)(Math.Pow((double)data[pos] / max, gamma) * max);
                            data[pos] = (byte)(value > max ? max : value);
                        }
                    }
                }
            }
        }

        // Gamma correction of 8-bit samples through a lookup table.
        internal class Colorspace : ContrastStageBase
        {
            /// <summary>
            /// Filled once in the constructor from gamma. It spans 0–255 regardless of the
            /// channel's PositiveMax, so each 8-bit sample is then mapped by one lookup.
            /// </summary>
            private byte[] table = new byte[256];

            public Colorspace(AlignedDib source, int startChannel, int endChannel, IImGearRectangle rect, double gamma, bool applyToPalette)
                : base(source, startChannel, endChannel, rect, applyToPalette)
            {
                for (int i = 0; i < 256; i++)
                {
                    // Example: gamma 0.5, i 64 gives √(64/255)*255 ≈ 127.75, stored as 127. Gamma
                    // 1 leaves every entry equal to its index.
                    double value = Math.Pow(i / 255d, gamma) * 255d;
                    table[i] = value > 255d ? (byte)255 : (byte)value;
                }
            }

            public override void ProcessRow(ImGearArrayRef row)
            {
                byte[] data = (byte[])row.Content;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = row.Offset + ch;
                    int end = pos + Width * ChannelTotal;
                    if (Source.Signed)
                    {
                        int min = NegativeMin[ch];
                        for (; pos < end; pos += ChannelTotal)
                            data[pos] = (byte)(sbyte)(table[(sbyte)data[pos] - min] + min);
                    }
                    else
                    {
                        for (; pos < end; pos += ChannelTotal)
                            data[pos] = table[data[pos]];
                    }
                }
            }
        }

        internal class GammaCorrect16 : ContrastStageBase
        {
            private double gamma;

            /// <summary>
            /// 16-bit version of GammaCorrect8, with unsigned samples read through ushort. Only
            /// GammaTable16 is chosen by ApplyGamma for 16-bit DIBs.
            /// </summary>
            public GammaCorrect16(AlignedDib source, int startChannel, int endChannel, IImGearRectangle rect, double gamma, bool applyToPalette)
                : base(source, startChannel, endChannel, rect, applyToPalette)
            {
                this.gamma = gamma;
            }

            public override void ProcessRow(ImGearArrayRef row)
            {
                short[] data = (short[])row.Content;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = row.Offset + ch;
                    int end = pos + Width * ChannelTotal;
                    int max = PositiveMax[ch];
                    if (Source.Signed)
                    {
                        int min = NegativeMin[ch];
                        int range = max - min;
                        for (; pos < end; pos += ChannelTotal)
                        {
                            int value = (int)(Math.Pow(((double)data[pos] - min) / range, gamma) * range + min);
                            data[pos] = (short)Clamp(value, min, max);
                        }
                    }
                    else
                    {
                        for (; pos < end; pos += ChannelTotal)
                        {
                            int value = (int)(Math.Pow((double)(ushort)data[pos] / max, gamma) * max);
                            data[pos] = (short)(ushort)(value > max ? max : value);
                        }
                    }
                }
            }
        }

        internal class GammaTable16 : ContrastStageBase
        {
            /// <summary>
            /// Building the table costs 65536 Math.Pow calls per stage, however small the rectangle
            /// is. Entries are ushort, so values above 32767 survive and the later short cast keeps
            /// their bit pattern.
            /// </summary>
            private ushort[] table = new ushort[65536];

            public GammaTable16(AlignedDib source, int startChannel, int endChannel, IImGearRectangle rect, double gamma, bool applyToPalette)
                : base(source, startChannel, endChannel, rect, applyToPalette)
            {
                for (int i = 0; i < 65536; i++)
                {
                    double value = Math.Pow(i / 65535d, gamma) * 65535d;
                    table[i] = value > 65535d ? (ushort)65535 : (ushort)value;
                }
            }

            public override void ProcessRow(ImGearArrayRef row)
            {
                short[] data = (short[])row.Content;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = row.Offset + ch;
                    int end = pos + Width * ChannelTotal;
                    if (Source.Signed)
                    {
                        int min = NegativeMin[ch];
                        // The signed index is the sample minus min. With min −32768, sample values
                        // from −32768 to 32767 map to entries 0 to 65535.
                        for (; pos < end; pos += ChannelTotal)
                            data[pos] = (short)(table[data[pos] - min] + min);
                    }
                    else
                    {
                        for (; pos < end; pos += ChannelTotal)
                            data[pos] = (short)table[(ushort)data[pos]];
                    }
                }
            }
        }

        internal class GammaCorrect32 : ContrastStageBase
        {
            private double gamma;

            public GammaCorrect32(AlignedDib source, int startChannel, int endChannel, IImGearRectangle rect, double gamma, bool applyToPalette)
                : base(source, startChannel, endChannel, rect, applyToPalette)
            {
                this.gamma = gamma;
            }

            public override void ProcessRow(ImGearArrayRef row)
            {
                // 32-bit samples are computed directly in double. The result is clamped on both
                // sides before the narrowing casts, so out-of-range doubles never reach the int
                // conversion.
                int[] data = (int[])row.Content;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = row.Offset + ch;
                    int end = pos + Width * ChannelTotal;
                    long max = PositiveMaxLong[ch];
                    if (Source.Signed)
                    {
                        long min = NegativeMinLong[ch];
                        long range = max - min;
                        for (; pos < end; pos += ChannelTotal)
                        {
                            double value = Math.Pow(((double)data[pos] - min) / range, gamma) * range + min;
                            if (value > max)
                                data[pos] = (int)max;
                            else if (value < min)
                                data[pos] = (int)min;
                            else
                                data[pos] = (int)value;
                        }
                    }
                    else
                    {
                        for (; pos < end; pos += ChannelTotal)
                        {
                            // Unsigned samples are read through uint, so the normalized value
                            // (v/max) stays in [0, 1] before being raised to gamma.
                            double value = Math.Pow((double)(uint)data[pos] / max, gamma) * max;
                            data[pos] = value > max ? (int)(uint)max : (int)(uint)value;
                        }
                    }
                }
            }
        }

        internal abstract class MinMaxStretchBase : ContrastStageBase
        {
            /// <summary>
            /// The int arrays serve the 8- and 16-bit stages, and the long arrays serve
            /// MinMaxStretch32, whose unsigned samples can exceed int. All four arrays are indexed
            /// by channel and sized ChannelTotal, which is 3 when routing through RGB.
            /// </summary>
            protected int[] ChannelMins;
            protected int[] ChannelMaxs;
            protected long[] ChannelMinsWide;
            protected long[] ChannelMaxsWide;

            public MinMaxStretchBase(AlignedDib source, int startChannel, int endChannel, IImGearRectangle rect, bool applyToPalette)
                : base(source, startChannel, endChannel, rect, applyToPalette)
            {
                ChannelMins = new int[ChannelTotal];
                ChannelMaxs = new int[ChannelTotal];
                ChannelMinsWide = new long[ChannelTotal];
                ChannelMaxsWide = new long[ChannelTotal];
                for (int ch = 0; ch < ChannelTotal; ch++)
                {
                    // Sentinels at the opposite extremes make the first scanned sample replace
                    // both the minimum and the maximum.
                    ChannelMins[ch] = int.MaxValue;
                    ChannelMaxs[ch] = int.MinValue;
                    ChannelMinsWide[ch] = long.MaxValue;
                    ChannelMaxsWide[ch] = long.MinValue;
                }
            }

            // Collects the per-channel minimum and maximum.
            public new void ProcessRows()
            {
                // Scan pass only: converted rows are read but never converted back. Statistics
                // accumulate across all rows of the rectangle, so each channel gets one global
                // minimum and maximum.
                for (int y = 0; y < Height; y++)
                {
                    int offset = Source.GetRowOffset(y + Top) + Left * Source.ChannelCount;
                    ImGearArrayRef row = new ImGearArrayRef(Source.Pixels, offset);
                    if (ToRgbConverter != null)
                    {
                        ToRgbConverter.TransformRow(row, RgbArray, Width);
                        ScanRow(RgbArray);
                    }
                    else
                    {
                        ScanRow(row);
                    }
                }
            }

            /// <summary>
            /// Does nothing here; each bit depth overrides it to update the minimum and maximum of
            /// the selected channels.
            /// </summary>
            public virtual void ScanRow(ImGearArrayRef row)
            {
            }
        }

        internal class MinMaxStretch8 : MinMaxStretchBase
        {
            public MinMaxStretch8(AlignedDib source, int startChannel, int endChannel, IImGearRectangle rect, bool applyToPalette)
                : base(source, startChannel, endChannel, rect, applyToPalette)
            {
            }

            public override void ScanRow(ImGearArrayRef row)
            {
                byte[] data = (byte[])row.Content;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = row.Offset + ch;
                    int end = pos + Width * ChannelTotal;
                    for (; pos < end; pos += ChannelTotal)
                    {
                        // Signed samples are compared as sbyte values, so a stored 0xFF counts as
                        // −1 rather than 255.
                        int value = Source.Signed ? (sbyte)data[pos] : data[pos];
                        if (ChannelMins[ch] > value)
                            ChannelMins[ch] = value;
                        if (ChannelMaxs[ch] < value)
                            ChannelMaxs[ch] = value;
                    }
                }
            }

            public override void ProcessRow(ImGearArrayRef row)
            {
                byte[] data = (byte[])row.Content;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = row.Offset + ch;
                    int end = pos + Width * ChannelTotal;
                    int min = NegativeMin[ch];
                    int low = ChannelMins[ch];
                    // scale maps the measured range onto the channel's full range. Example,
                    // unsigned 0–255 measured 50–150: scale is 2.55, so v 100 gives
                    // (100−50)*2.55+0 = 127.5, stored as 127; v 50 gives 0 and v 150 gives 255.
                    double scale = (double)(PositiveMax[ch] - NegativeMin[ch]) / (double)(ChannelMaxs[ch] - ChannelMins[ch]);
                    if (Source.Signed)
                    {
                        for (; pos < end; pos += ChannelTotal)
                            data[pos] = (byte)(sbyte)(((sbyte)data[pos] - low) * scale + min);
                    }
                    else
                    {
                        for (; pos < end; pos += ChannelTotal)
                            data[pos] = (byte)((data[pos] - low) * scale + min);
                    }
                }
            }
        }

        internal class MinMaxStretch16 : MinMaxStretchBase
        {
            public MinMaxStretch16(AlignedDib source, int startChannel, int endChannel, IImGearRectangle rect, bool applyToPalette)
                : base(source, startChannel, endChannel, rect, applyToPalette)
            {
            }

            public override void ScanRow(ImGearArrayRef row)
            {
                short[] data = (short[])row.Content;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = row.Offset + ch;
                    int end = pos + Width * ChannelTotal;
                    for (; pos < end; pos += ChannelTotal)
                    {
                        // Unsigned 16-bit samples are widened through ushort, so 65535 is recorded
                        // as 65535 and not as −1.
                        int value = Source.Signed ? data[pos] : (ushort)data[pos];
                        if (ChannelMins[ch] > value)
                            ChannelMins[ch] = value;
                        if (ChannelMaxs[ch] < value)
                            ChannelMaxs[ch] = value;
                    }
                }
            }

            public override void ProcessRow(ImGearArrayRef row)
            {
                short[] data = (short[])row.Content;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = row.Offset + ch;
                    int end = pos + Width * ChannelTotal;
                    int min = NegativeMin[ch];
                    int low = ChannelMins[ch];
                    double scale = (double)(PositiveMax[ch] - NegativeMin[ch]) / (double)(ChannelMaxs[ch] - ChannelMins[ch]);
                    if (Source.Signed)
                    {
                        for (; pos < end; pos += ChannelTotal)
                            data[pos] = (short)((data[pos] - low) * scale + min);
                    }
                    else
                    {
                        for (; pos < end; pos += ChannelTotal)
                            data[pos] = (short)(ushort)(((ushort)data[pos] - low) * scale + min);
                    }
                }
            }
        }

        internal class MinMaxStretch32 : MinMaxStretchBase
        {
            public MinMaxStretch32(AlignedDib source, int startChannel, int endChannel, IImGearRectangle rect, bool applyToPalette)
                : base(source, startChannel, endChannel, rect, applyToPalette)
            {
            }

            public override void ScanRow(ImGearArrayRef row)
            {
                int[] data = (int[])row.Content;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = row.Offset + ch;
                    int end = pos + Width * ChannelTotal;
                    for (; pos < end; pos += ChannelTotal)
                    {
                        // Unsigned 32-bit samples are widened through uint into long, so the full
                        // 0–4294967295 range orders correctly.
                        long value = Source.Signed ? data[pos] : (long)(uint)data[pos];
                        if (ChannelMinsWide[ch] > value)
                            ChannelMinsWide[ch] = value;
                        if (ChannelMaxsWide[ch] < value)
                            ChannelMaxsWide[ch] = value;
                    }
                }
            }

            public override void ProcessRow(ImGearArrayRef row)
            {
                int[] data = (int[])row.Content;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = row.Offset + ch;
                    int end = pos + Width * ChannelTotal;
                    long min = NegativeMinLong[ch];
                    long low = ChannelMinsWide[ch];
                    // The ranges are subtracted in long before converting to double, so the full
                    // unsigned 32-bit span does not overflow.
                    double scale = (double)(PositiveMaxLong[ch] - NegativeMinLong[ch]) / (double)(ChannelMaxsWide[ch] - ChannelMinsWide[ch]);
                    if (Source.Signed)
                    {
                        for (; pos < end; pos += ChannelTotal)
                            data[pos] = (int)((data[pos] - low) * scale + min);
                    }
                    else
                    {
                        for (; pos < end; pos += ChannelTotal)
                            data[pos] = (int)(uint)(((long)(uint)data[pos] - low) * scale + min);
                    }
                }
            }
        }

        internal abstract class HistogramEqualizeBase : ContrastStageBase
        {
            /// <summary>
            /// One array is shared by all selected channels, so counts from R, G and B pool into a
            /// single table and every channel maps through the same curve. After
            /// ProcessHistogramRows it holds output values instead of counts.
            /// </summary>
            protected int[] Histogram;

            public HistogramEqualizeBase(AlignedDib source, int startChannel, int endChannel, IImGearRectangle rect, bool applyToPalette)
                : base(source, startChannel, endChannel, rect, applyToPalette)
            {
            }

            // Turns the histogram into a cumulative lookup table scaled to the channel range.
            private void BuildEqualizationTable()
            {
                int i;
                // top is the largest PositiveMax over all ChannelTotal channels, and it becomes
                // the upper end of the output range.
                int last = Histogram.Length - 1;
                int top = 0;
                for (i = 0; i < ChannelTotal; i++)
                {
                    if (top < PositiveMax[i])
                        top = PositiveMax[i];
                }
                // Prefix sum: after this loop each bin holds the number of samples at or below its
                // value.
                for (i = 0; i < last; i++)
                    Histogram[i + 1] += Histogram[i];

                double first = Histogram[0];
                // first is a double, so this division is done in floating point. Example with
                // samples 0, 0, 128, 255 and top 255: the cumulative counts are 2 at 0, 3 at 128
                // and 4 at 255, so the scale is 127.5. The mapping gives 0→0, 128→127 and 255→255.
                double scale = top / (Histogram[last] - first);
                for (i = 0; i <= last; i++)
                    Histogram[i] = (int)((Histogram[i] - first) * scale);
            }

            /// <summary>
            /// Does nothing here; each bit depth overrides it to add the selected channels' samples
            /// to Histogram.
            /// </summary>
            public virtual void AccumulateRow(ImGearArrayRef row)
            {
            }

            public void ProcessHistogramRows()
            {
                for (int y = 0; y < Height; y++)
                {
                    int offset = Source.GetRowOffset(y + Top) + Left * Source.ChannelCount;
                    ImGearArrayRef row = new ImGearArrayRef(Source.Pixels, offset);
                    if (ToRgbConverter != null)
                    {
                        ToRgbConverter.TransformRow(row, RgbArray, Width);
                        AccumulateRow(RgbArray);
                    }
                    else
                    {
                        AccumulateRow(row);
                    }
                }
                // Runs once after every row has been counted. From here on Histogram is the lookup
                // table that ProcessRow reads.
                BuildEqualizationTable();
            }
        }

        internal class HistogramEqualize8 : HistogramEqualizeBase
        {
            public HistogramEqualize8(AlignedDib source, int startChannel, int endChannel, IImGearRectangle rect, bool applyToPalette)
                : base(source, startChannel, endChannel, rect, applyToPalette)
            {
                // 256 bins, one for every possible 8-bit sample value.
                Histogram = new int[256];
            }

            public override void AccumulateRow(ImGearArrayRef row)
            {
                byte[] data = (byte[])row.Content;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = row.Offset + ch;
                    int end = pos + Width * ChannelTotal;
                    if (Source.Signed)
                    {
                        for (; pos < end; pos += ChannelTotal)
                            Histogram[(sbyte)data[pos] + 128]++;
                    }
                    else
                    {
                        for (; pos < end; pos += ChannelTotal)
                            Histogram[data[pos]]++;
                    }
                }
            }

            public override void ProcessRow(ImGearArrayRef row)
            {
                byte[] data = (byte[])row.Content;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = row.Offset + ch;
                    int end = pos + Width * ChannelTotal;
                    if (Source.Signed)
                    {
                        for (; pos < end; pos += ChannelTotal)
                            data[pos] = (byte)Histogram[(sbyte)data[pos] + 128];
                    }
                    else
                    {
                        // Each sample is replaced by its table entry, which lies between 0 and
                        // top; the byte cast stores it as the new sample.
                        for (; pos < end; pos += ChannelTotal)
                            data[pos] = (byte)Histogram[data[pos]];
                    }
                }
            }
        }

        internal class HistogramEqualize16 : HistogramEqualizeBase
        {
            public HistogramEqualize16(AlignedDib source, int startChannel, int endChannel, IImGearRectangle rect, bool applyToPalette)
                : base(source, startChannel, endChannel, rect, applyToPalette)
            {
                // 65536 bins, one for every possible 16-bit sample value.
                Histogram = new int[65536];
            }

            public override void AccumulateRow(ImGearArrayRef row)
            {
                short[] data = (short[])row.Content;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = row.Offset + ch;
                    int end = pos + Width * ChannelTotal;
                    if (Source.Signed)
                    {
                        for (; pos < end; pos += ChannelTotal)
                            Histogram[data[pos] + 32768]++;
                    }
                    else
                    {
                        for (; pos < end; pos += ChannelTotal)
                            Histogram[(ushort)data[pos]]++;
                    }
                }
            }

            public override void ProcessRow(ImGearArrayRef row)
            {
                short[] data = (short[])row.Content;
                for (int ch = FirstChannel; ch <= LastChannel; ch++)
                {
                    int pos = row.Offset + ch;
                    int end = pos + Width * ChannelTotal;
                    if (Source.Signed)
                    {
                        for (; pos < end; pos += ChannelTotal)
                            data[pos] = (short)Histogram[data[pos] + 32768];
                    }
                    else
                    {
                        for (; pos < end; pos += ChannelTotal)
                            data[pos] = (short)Histogram[(ushort)data[pos]];
                    }
                }
            }
        }

        // Histogram equalization is not available for 32-bit samples.
        internal class HistogramEqualize32 : HistogramEqualizeBase
        {
            public HistogramEqualize32(AlignedDib source, int startChannel, int endChannel, IImGearRectangle rect, bool applyToPalette)
                : base(source, startChannel, endChannel, rect, applyToPalette)
            {
                // Throws before any histogram is allocated, so ApplyHistogramEqualize raises
                // IP_FUNCTION_NOT_APPLICABLE_TO_DIB for every 32-bit DIB.
                ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
            }
        }

        internal abstract class PixelProcessorBase : ContrastStageBase
        {
            protected IImGearPixelProcessor Processor;
            protected ImGearPixel Pixel;

            public PixelProcessorBase(AlignedDib source, IImGearPixelProcessor processor, IImGearRectangle rect, bool applyToPalette)
                : base(source, 0, source.ChannelCount, rect, applyToPalette)
            {
                Processor = processor;
                Pixel = new ImGearPixel(source.ChannelCount, source.BitsPerChannel);
            }
        }

        internal class PixelProcessor8 : PixelProcessorBase
        {
            // Constructor.
            public PixelProcessor8(AlignedDib Dib, IImGearPixelProcessor PixelProcessor, IImGearRectangle Rect, bool ApplyToPalette)
                : base(Dib, PixelProcessor, Rect, ApplyToPalette)
            {
                // Both arrays are fetched once: the DIB's pixel array and the sample array of the
                // shared Pixel. ProcessPixelAt copies between them around each callback.
                m_pixelBufferSrc = (byte[])Dib.Pixels;
                m_pixelBufferDst = (byte[])Pixel.Samples;
            }

            // Processing.
            public override void ProcessPixelAt(int index)
            {
                int ch;
                // Copy in, call back, copy out: the processor sees the pixel's samples, and
                // whatever it leaves in the sample array is written back to the DIB at index+ch.
                for (ch = FirstChannel; ch <= LastChannel; ++ch)
                    m_pixelBufferDst[ch] = m_pixelBufferSrc[index + ch];

                Processor.ProcessPixel(Pixel);

                for (ch = FirstChannel; ch <= LastChannel; ++ch)
                    m_pixelBufferSrc[index + ch] = m_pixelBufferDst[ch];
            }

            // Members.
            protected byte[] m_pixelBufferSrc;
            protected byte[] m_pixelBufferDst;
        }

        internal class PixelProcessor16 : PixelProcessorBase
        {
            // Constructor.
            public PixelProcessor16(AlignedDib Dib, IImGearPixelProcessor PixelProcessor, IImGearRectangle Rect, bool ApplyToPalette)
                : base(Dib, PixelProcessor, Rect, ApplyToPalette)
            {
                // Same scheme as PixelProcessor8, with 16-bit sample arrays.
                m_pixelBufferSrc = (Int16[])Dib.Pixels;
                m_pixelBufferDst = (Int16[])Pixel.Samples;
            }

            // Processing.
            public override void ProcessPixelAt(int index)
            {
                int ch;
                for (ch = FirstChannel; ch <= LastChannel; ++ch)
                    m_pixelBufferDst[ch] = m_pixelBufferSrc[index + ch];

                Processor.ProcessPixel(Pixel);

                for (ch = FirstChannel; ch <= LastChannel; ++ch)
                    m_pixelBufferSrc[index + ch] = m_pixelBufferDst[ch];
            }

            // Members.
            protected Int16[] m_pixelBufferSrc;
            protected Int16[] m_pixelBufferDst;
        }

        internal class PixelProcessor32 : PixelProcessorBase
        {
            // Constructor.
            public PixelProcessor32(AlignedDib Dib, IImGearPixelProcessor PixelProcessor, IImGearRectangle Rect, bool ApplyToPalette)
                : base(Dib, PixelProcessor, Rect, ApplyToPalette)
            {
                // Same scheme as PixelProcessor8, with 32-bit sample arrays.
                m_pixelBufferSrc = (int[])Dib.Pixels;
                m_pixelBufferDst = (int[])Pixel.Samples;
            }

            // Processing.
            public override void ProcessPixelAt(int index)
            {
                int ch;
                for (ch = FirstChannel; ch <= LastChannel; ++ch)
                    m_pixelBufferDst[ch] = m_pixelBufferSrc[index + ch];

                Processor.ProcessPixel(Pixel);

                for (ch = FirstChannel; ch <= LastChannel; ++ch)
                    m_pixelBufferSrc[index + ch] = m_pixelBufferDst[ch];
            }

            // Members.
            protected int[] m_pixelBufferSrc;
            protected int[] m_pixelBufferDst;
        }
    }
}
