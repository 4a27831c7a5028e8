/*
 * Scales a rectangle of an image into the operation's reusable byte buffer and wraps that buffer
 * in a bitmap writer for display. ExecuteResample first normalizes the rectangles. It then keeps
 * or rebuilds a ResampleBase strategy, chosen from the image kind and the interpolation options,
 * and classifies the scale as same, grow, shrink or mixed. Render reads that strategy together
 * with Mode, Buffer, Stride and BufferOffset, so it must be called after ExecuteResample.
 * Run-length bitmap shrinks go through halftone coverage tables, other filtered shrinks through an
 * area-average and renderer pipeline, and aligned grows through ScaledImageRenderer; everything
 * else uses nearest-neighbour lookups in the strategy's row and column maps. A ResampleState
 * shared by the operation and the strategy carries the band being drawn and caches the renderer
 * and row resampler between calls.
 */
namespace Imaging
{
  using App.ByteConversion;
  using BitmapCodec;
  using BitmapFormats;
  using Conversion;
  using Palettes;
  using Pipelines;
  using ColorTransforms;
  using Annotations.Model;
  using Resources;
  using ImageGear.Core;
  using ImageGear.Processing;
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Base for scaling strategies. It holds the image, the chosen interpolation, the edge mode and
  /// the alignment, plus the three rectangles that the render paths read. ExecuteResample compares
  /// these fields to decide whether a strategy can be reused, and Render compares them to pick a
  /// pixel path.
  /// </summary>
  internal abstract class ResampleBase
  {
    public readonly ImGearDIB Image;
    public readonly ImGearInterpolations Interpolation;
    internal readonly ResizeMode ColorMode;
    /// <summary>
    /// Not readonly because CreateResampler overwrites it with the caller's alignment after
    /// construction.
    /// </summary>
    internal AlignMode Kernel;
    /// <summary>
    /// ClipRect is read as the source extent, with source pixels addressed as ClipRect.Left/Top
    /// plus a map offset. OutputRect is the scaled extent compared against it, and TargetRect is
    /// the region written, which also sizes every output writer.
    /// </summary>
    public ImGearRectangle ClipRect;
    public ImGearRectangle OutputRect;
    public ImGearRectangle TargetRect;
    /// <summary>
    /// Set by ExecuteResample after ApplyResample has run. When it is null, the render paths build
    /// fresh renderers and draw all of TargetRect from row 0 instead of a cached band.
    /// </summary>
    public Resampler.ResampleState State;
    public abstract void ApplyResample(IImGearRectangle sourceRect, IImGearRectangle destRect, IImGearRectangle clipRect, ImGearInterpolationOptions options);
    public ResampleBase(ImGearDIB image, ImGearInterpolations interpolation)
    {
      this.ClipRect = (this.OutputRect = (this.TargetRect = ImGearRectangle.OriginRectangle));
      this.Interpolation = interpolation;
      // FixedSize with DefaultAlign is the combination that, together with NONE interpolation,
      // Render sends straight to plain nearest-neighbour output.
      this.ColorMode = ResizeMode.FixedSize;
      this.Kernel = AlignMode.DefaultAlign;
      this.Image = image;
    }

    internal ResampleBase(ImGearDIB image, ImGearInterpolations interpolation, ResizeMode colorMode, AlignMode kernel)
    {
      this.ClipRect = (this.OutputRect = (this.TargetRect = ImGearRectangle.OriginRectangle));
      this.Interpolation = interpolation;
      this.ColorMode = colorMode;
      this.Kernel = kernel;
      this.Image = image;
    }

    /// <summary>
    /// For run-length DibBitmap images the strategy follows the interpolation type: NONE gives
    /// nearest-neighbour, GRAYSCALE a gray halftone, and PRESERVE_WHITE or PRESERVE_BLACK a
    /// threshold halftone keyed to that colour. Other images follow the edge mode: FixedSize gives
    /// nearest-neighbour and FixedSizeAlt an offset resampler. Any other value goes to
    /// ImGearException.ThrowError, and null is returned if that call comes back.
    /// </summary>
    public static ResampleBase CreateResampler(ImGearDIB image, ImGearInterpolationOptions options, AlignMode alignMode)
    {
      ResampleBase resampler = null;
      if (image is DibBitmap)
      {
        switch (options.interpolationType)
        {
          case ImGearInterpolations.NONE:
            resampler = new IndexedResampler(image);
            break;
          case ImGearInterpolations.GRAYSCALE:
            resampler = new GrayHalftone(image);
            break;
          case ImGearInterpolations.PRESERVE_WHITE:
            resampler = new ThresholdHalftone(image, DibBitmap.White);
            break;
          case ImGearInterpolations.PRESERVE_BLACK:
            resampler = new ThresholdHalftone(image, DibBitmap.Black);
            break;
          default:
            ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.InvalidParameterValue(), (int) options.interpolationType);
            return null;
        }
      }
      else
      {
        switch (options.edgeMode)
        {
          case ResizeMode.FixedSize:
            resampler = new IndexedResampler(image);
            break;
          case ResizeMode.FixedSizeAlt:
          {
            // Colour options carry a Quality that becomes the resampler's Offset, and
            // QualityChanged compares the two when deciding on a rebuild. Plain options fall back
            // to 50.
            if (options is ImGearColorInterpolationOptions)
            {
              ImGearColorInterpolationOptions colorOptions = (options as ImGearColorInterpolationOptions);
              resampler = new OffsetResampler(image, colorOptions.Quality);
            }
            else
              resampler = new OffsetResampler(image, 50U);
            break;
          }
          default:
          {
            ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.InvalidParameterValue(), (int) options.interpolationType);
            return null;
          }
        }
      }

      if (resampler != null)
      {
        // Set after construction so every created strategy carries the requested alignment, which
        // ExecuteResample later compares when deciding whether to reuse it.
        resampler.Kernel = alignMode;
      }
      return resampler;
    }

    /// <summary>
    /// Checks both source corners against the image. It then moves destRect to the origin and
    /// shifts clipRect by the same amount so the two stay aligned, and trims the clip to the
    /// destination.
    /// </summary>
    public static void PrepareRectangles(ImGearDIB image, ref ImGearRectangle sourceRect, ref ImGearRectangle destRect, ref ImGearRectangle clipRect, ref ImGearInterpolationOptions options)
    {
      image.ValidatePoint(sourceRect.Left, sourceRect.Top);
      image.ValidatePoint(sourceRect.Right, sourceRect.Bottom);
      int offsetX = destRect.Left;
      int offsetY = destRect.Top;
      // Example: destRect (10,20)-(109,69) becomes (0,0)-(99,49). A clip of (30,25)-(200,40)
      // becomes (20,5)-(190,20) and is then intersected down to (20,5)-(99,20).
      destRect.Offset(-offsetX, -offsetY);
      clipRect.Offset(-offsetX, -offsetY);
      clipRect.Intersect(destRect);
      // Non-DibBitmap images, and DibBitmap images enlarged on either axis, fall back to default
      // NONE options unless FixedSizeAlt was requested. Because options is passed by ref, the
      // caller's later strategy comparison uses the replaced options.
      if (!(image is DibBitmap) || sourceRect.Width < destRect.Width || sourceRect.Height < destRect.Height)
      {
        if (options.edgeMode != ResizeMode.FixedSizeAlt)
        {
          options = ImGearInterpolationOptions.GetDefault(ImGearInterpolations.NONE);
        }
      }
    }
  }

  /// <summary>
  /// Static entry points, plus the state and operation types that carry a resample from
  /// ExecuteResample to Render. The private constructor keeps the class from being instantiated.
  /// </summary>
  internal class Resampler
  {
    private Resampler()
    {
    }

    /// <summary>
    /// Per-operation cache shared with the strategy. The row resampler and renderer are created on
    /// first use by the scaling paths and reused while the same state object is passed in.
    /// </summary>
    internal class ResampleState
    {
      /// <summary>
      /// ResampleWiden and ResampleBoth both fill and read this one slot, so the object held is
      /// whichever of those paths created it first for this state.
      /// </summary>
      public AreaAverageResampler CachedResampler;
      public ScaledImageRenderer CachedPipeline;
      /// <summary>
      /// Bounds describes the band being produced: Area is its target rectangle, StartRow its first
      /// absolute target row, and RowCount how many rows the paths write.
      /// </summary>
      public Resampler.ResampleState.RegionBounds Bounds = new Resampler.ResampleState.RegionBounds();
      public List<ColorConverter> Tiles = new List<ColorConverter>();
      public class RegionBounds
      {
        public ImGearRectangle Area;
        public int StartRow;
        public int RowCount;
      }
    }

    public interface IResampleOperation
    {
      void ExecuteResample(ImGearDIB image, ImGearRectangle sourceRect, ImGearRectangle destRect, ImGearRectangle clipRect, ImGearInterpolationOptions options, AlignMode alignMode, int stride, int offset);
      void ResampleRectangles(ImGearRectangle sourceRect, ImGearRectangle destRect, ImGearRectangle clipRect);
      Resampler.ResampleState GetState();
      void SetState(Resampler.ResampleState state);
    }

    /// <summary>
    /// Holds the reusable pieces between calls: the current strategy, the output buffer with its
    /// stride and start offset, the scale Mode, and a pixel processor that Render reuses when
    /// UseCache is set.
    /// </summary>
    internal class ResampleOperation : Resampler.IResampleOperation
    {
      public ResampleBase Source;
      public byte[] Buffer;
      public int Stride;
      public int BufferOffset;
      public Resampler.ResampleMode Mode;
      public bool UseCache;
      public PixelProcessor CachedMapper;
      private Resampler.ResampleState state;
      /// <summary>
      /// Re-runs the current strategy's rectangle setup with null options. Source must already
      /// exist from an earlier ExecuteResample.
      /// </summary>
      public void ResampleRectangles(ImGearRectangle sourceRect, ImGearRectangle destRect, ImGearRectangle clipRect)
      {
        this.Source.ApplyResample(sourceRect, destRect, clipRect, null);
      }

      public Resampler.ResampleState GetState()
      {
        return this.state;
      }

      public void SetState(Resampler.ResampleState value)
      {
        this.state = value;
      }

      /// <summary>
      /// Prepares rectangles and options, then reuses or rebuilds the strategy and lets it compute
      /// its rectangles. Afterwards it records the mode and sizes the buffer for the strategy's
      /// TargetRect.
      /// </summary>
      public void ExecuteResample(ImGearDIB image, ImGearRectangle sourceRect, ImGearRectangle destRect, ImGearRectangle clipRect, ImGearInterpolationOptions options, AlignMode alignMode, int stride, int offset)
      {
        ResampleBase.PrepareRectangles(image, ref sourceRect, ref destRect, ref clipRect, ref options);
        // The strategy is rebuilt when there is none, or when the image, interpolation, edge mode,
        // colour quality or alignment differs from the one it was built for. The comparison uses
        // the options as PrepareRectangles may have replaced them.
        if (this.Source == null || image != this.Source.Image || this.Source.Interpolation != options.interpolationType || this.Source.ColorMode != options.edgeMode || this.QualityChanged(image, this.Source, options) || this.Source.Kernel != alignMode)
        {
          this.Source = ResampleBase.CreateResampler(image, options, alignMode);
        }
        this.Source.ApplyResample(sourceRect, destRect, clipRect, options);
        // State is attached only after ApplyResample has run; the render paths read it through
        // Source.
        this.Source.State = this.GetState();
        // Mode compares the prepared source and destination sizes. Example with a 100x100 source:
        // a 200x150 destination is Grow, 50x80 is Shrink, 50x200 is Mixed and 100x100 is Same.
        // Render takes its filtered reduction path only for Shrink and Mixed.
        if (destRect.Width == sourceRect.Width && destRect.Height == sourceRect.Height)
        {
          this.Mode = Resampler.ResampleMode.Same;
        }
        else if (destRect.Width >= sourceRect.Width && destRect.Height >= sourceRect.Height)
        {
          this.Mode = Resampler.ResampleMode.Grow;
        }
        else if (destRect.Width <= sourceRect.Width && destRect.Height <= sourceRect.Height)
        {
          this.Mode = Resampler.ResampleMode.Shrink;
        }
        else
        {
          this.Mode = Resampler.ResampleMode.Mixed;
        }
        // The buffer is sized from the strategy's TargetRect, not destRect, because that is the
        // area the render paths write. Stride and BufferOffset are stored as given for the writers
        // Render creates.
        this.Buffer = BmpWriter.EnsureBufferCapacity(this.Buffer, this.Source.TargetRect.Width, this.Source.TargetRect.Height, image.ColorSpace, image.ChannelDepths, options, alignMode);
        this.Stride = stride;
        this.BufferOffset = offset;
      }

      /// <summary>
      /// Only requests that use colour options, a non-DibBitmap image and FixedSizeAlt can force a
      /// rebuild here. In that case a missing or non-offset strategy counts as changed, and so does
      /// one whose Offset differs from the requested Quality.
      /// </summary>
      private bool QualityChanged(ImGearDIB image, ResampleBase resampler, ImGearInterpolationOptions options)
      {
        if (!(options is ImGearColorInterpolationOptions) || image is DibBitmap || options.edgeMode != ResizeMode.FixedSizeAlt)
        {
          return false;
        }
        if (resampler == null || !(resampler is OffsetResampler))
        {
          return true;
        }
        return !(((resampler as OffsetResampler).Offset) == (options as ImGearColorInterpolationOptions).Quality);
      }
    }

    /// <summary>
    /// Same needs equal sizes. Shrink and Grow need both axes to move the same way or stay equal.
    /// Mixed means one axis is larger and the other smaller.
    /// </summary>
    internal enum ResampleMode
    {
      Same,
      Shrink,
      Grow,
      Mixed
    }
    /// <summary>
    /// The returned operation starts with no strategy and no buffer, so ExecuteResample must run
    /// before either render method.
    /// </summary>
    public static Resampler.IResampleOperation CreateOperation()
    {
      return new Resampler.ResampleOperation();
    }

    /// <summary>
    /// Returns the palette unchanged when either argument is null or the LUT is not a per-channel
    /// RGB LUT. Otherwise it builds the mapped palette in a clone. Each entry's red, green and blue
    /// are looked up in their own tables using the entry's original value.
    /// </summary>
    private static ImGearRGBQuad[] ApplyLutToPalette(ImGearRGBQuad[] palette, ImGearMultichannelLUT channelLut)
    {
      if (palette == null || channelLut == null || !(channelLut is ImGearRGBLUT))
      {
        return palette;
      }
      ImGearRGBQuad[] result = (ImGearRGBQuad[]) palette.Clone();
      ImGearRGBLUT rgbLut = (ImGearRGBLUT) channelLut;
      for (int index = 0; index < result.Length; index++)
      {
        result[index].Red = (byte) rgbLut.RedLUT[(int) palette[index].Red];
        result[index].Green = (byte) rgbLut.GreenLUT[(int) palette[index].Green];
        result[index].Blue = (byte) rgbLut.BlueLUT[(int) palette[index].Blue];
      }
      return result;
    }

    /// <summary>
    /// Picks the output writer and pixel path from the strategy and Mode. Filtered shrinks go to
    /// halftone output or ResampleDispatch, and aligned grows go to ResampleInto. All remaining
    /// cases read source pixels through the nearest-neighbour maps of an IndexedResampler.
    /// </summary>
    public static BmpWriter Render(Resampler.IResampleOperation operation, ImGearLUT lut, ImGearMultichannelLUT channelLut, IImGearRGBQuad background, ImGearDisplayChannels channels, ImGearColorProfile profile)
    {
      Resampler.ResampleOperation resampleOperation = (Resampler.ResampleOperation) operation;
      // Any filtering, non-FixedSize edge mode or non-default alignment may use a filtered path.
      // If none of the inner branches applies, control falls through to the nearest-neighbour
      // code, whose cast requires Source to be an IndexedResampler.
      if (resampleOperation.Source.Interpolation != ImGearInterpolations.NONE || resampleOperation.Source.ColorMode != ResizeMode.FixedSize || resampleOperation.Source.Kernel != AlignMode.DefaultAlign)
      {
        if (resampleOperation.Mode == Resampler.ResampleMode.Shrink || resampleOperation.Mode == Resampler.ResampleMode.Mixed)
        {
          if (resampleOperation.Source.Interpolation != ImGearInterpolations.NONE || resampleOperation.Source.ColorMode != ResizeMode.FixedSize)
          {
            // Run-length sources produce one gray byte per pixel. The halftone palette, mapped
            // through the channel LUT, turns coverage levels into colours.
            if (resampleOperation.Source.Image is DibBitmap)
            {
              HalftoneResampler halftone = (HalftoneResampler) resampleOperation.Source;
              ImGearRGBQuad[] halftonePalette = Resampler.ApplyLutToPalette(halftone.Palette, channelLut);
              Gray8Bitmap grayBitmap = new Gray8Bitmap(halftone.TargetRect.Width, halftone.TargetRect.Height, halftonePalette, resampleOperation.Buffer, resampleOperation.Stride, resampleOperation.BufferOffset);
              Resampler.WriteHalftoneRows(grayBitmap, halftone);
              return grayBitmap;
            }
            OffsetResampler offsetResampler = (OffsetResampler) resampleOperation.Source;
            BmpWriter shrunk = null;
            ImGearColorSpace colorSpace = resampleOperation.Source.Image.ColorSpace;
            // Non-gray sources render as 24-bit RGB, and gray sources as palette bytes. Without a
            // source palette, an ascending ramp is built for the channel depth capped at 8, so a
            // 12-bit gray image gets an 8-bit ramp.
            if (colorSpace.Value != ImGearColorSpaceIDs.Gy)
            {
              shrunk = new Rgb24Bitmap(offsetResampler.TargetRect.Width, offsetResampler.TargetRect.Height, resampleOperation.Buffer, resampleOperation.Stride, resampleOperation.BufferOffset);
            }
            else
            {
              ImGearRGBQuad[] grayPalette = null;
              if (offsetResampler.Image.Palette == null)
              {
                int depth = offsetResampler.Image.ChannelDepths[0];
                if (depth > 8)
                {
                  depth = 8;
                }
                grayPalette = PaletteHelper.CreateAscendingRamp(depth);
              }
              else
              {
                grayPalette = offsetResampler.Image.Palette;
              }
              grayPalette = Resampler.ApplyLutToPalette(grayPalette, channelLut);
              shrunk = new Gray8Bitmap(offsetResampler.TargetRect.Width, offsetResampler.TargetRect.Height, grayPalette, resampleOperation.Buffer, resampleOperation.Stride, resampleOperation.BufferOffset);
            }
            // The writer wraps the operation's buffer, so ResampleDispatch fills it in place
            // before the writer is returned.
            Resampler.ResampleDispatch(shrunk, offsetResampler, lut, channelLut, background, channels, profile);
            return shrunk;
          }
        }
        // Grows use the renderer only when the alignment is non-default. Other grows, and Same
        // mode, continue to the nearest-neighbour code below.
        if (resampleOperation.Mode == Resampler.ResampleMode.Grow && resampleOperation.Source.Kernel != AlignMode.DefaultAlign)
        {
          ResampleBase source = resampleOperation.Source;
          BmpWriter grown = null;
          ImGearColorSpace colorSpace = resampleOperation.Source.Image.ColorSpace;
          // Run-length sources always get a gray writer here. A DibBitmap that has a palette gets
          // a full 8-bit ramp rather than its own palette.
          if (colorSpace.Value != ImGearColorSpaceIDs.Gy && !(resampleOperation.Source.Image is DibBitmap))
          {
            grown = new Rgb24Bitmap(source.TargetRect.Width, source.TargetRect.Height, resampleOperation.Buffer, resampleOperation.Stride, resampleOperation.BufferOffset);
          }
          else
          {
            ImGearRGBQuad[] grayPalette = null;
            if (source.Image.Palette == null)
            {
              int depth = source.Image.ChannelDepths[0];
              if (depth > 8)
              {
                depth = 8;
              }
              grayPalette = PaletteHelper.CreateAscendingRamp(depth);
            }
            else if (resampleOperation.Source.Image is DibBitmap)
            {
              grayPalette = PaletteHelper.CreateAscendingRamp(8);
            }
            else
            {
              grayPalette = source.Image.Palette;
            }
            grayPalette = Resampler.ApplyLutToPalette(grayPalette, channelLut);
            grown = new Gray8Bitmap(source.TargetRect.Width, source.TargetRect.Height, grayPalette, resampleOperation.Buffer, resampleOperation.Stride, resampleOperation.BufferOffset);
          }
          // Passing true makes the renderer apply the colour profile during its single pass.
          Resampler.ResampleInto(grown, source, lut, channelLut, background, channels, profile, true);
          return grown;
        }
      }
      // Nearest-neighbour output: each target pixel copies the source pixel chosen by the
      // strategy's VerticalMap and HorizontalMap.
      IndexedResampler indexed = (IndexedResampler) resampleOperation.Source;
      ImGearColorSpace sourceSpace = indexed.Image.ColorSpace;
      ImGearColorSpaceIDs colorId = sourceSpace.Value & ImGearColorSpaceIDs.ColorMask;
      // Indexed images of any depth are written as palette bytes, and so are gray images of at
      // most 8 bits with no alpha or extra channels. Because && binds tighter than ||, the depth
      // and channel checks apply only to gray.
      if (ImGearColorSpaceIDs.I == colorId || ImGearColorSpaceIDs.Gy == colorId && indexed.Image.ChannelDepths[0] <= BmpWriter.BitsPerByte && !sourceSpace.ContainsAlpha && !sourceSpace.ContainsExtra)
      {
        DibRowAccessor accessor = DibRowAccessor.CreateWithStride(indexed.Image, 0);
        ImGearRGBQuad[] palette = (indexed.Image.Palette == null) ? PaletteHelper.CreateAscendingRamp(indexed.Image.ChannelDepths[0]) : indexed.Image.Palette;
        palette = Resampler.ApplyLutToPalette(palette, channelLut);
        BmpWriter indexedBitmap = new Gray8Bitmap(indexed.TargetRect.Width, indexed.TargetRect.Height, palette, resampleOperation.Buffer, resampleOperation.Stride, resampleOperation.BufferOffset);
        ImGearLUT appliedLut = null;
        if (lut != null)
        {
          // The grayscale LUT is used only when it is a full or linear table whose input depth
          // equals the image's channel depth and whose output is 8 bits. Any other LUT is ignored
          // on this path.
          if (lut is ImGearFullLUT || lut is ImGearLinearLUT)
          {
            if (lut.InputDepth == indexed.Image.ChannelDepths[0] && lut.OutputDepth == 8)
            {
              appliedLut = lut;
            }
          }
        }
        Resampler.MapPixelsWithLut(accessor, indexedBitmap, indexed, appliedLut);
        return indexedBitmap;
      }
      // A colour space with no colour bits yields a writer sized for the target but not built on
      // the operation's buffer.
      if (colorId == 0)
      {
        return new Rgb24Bitmap(indexed.TargetRect.Width, indexed.TargetRect.Height, resampleOperation.Stride, resampleOperation.BufferOffset);
      }
      PixelProcessor processor = null;
      // With UseCache set, the processor built on the first call is stored and reused. Later LUT,
      // background or profile arguments do not rebuild it.
      if (resampleOperation.UseCache)
      {
        processor = resampleOperation.CachedMapper;
      }
      if (processor == null)
      {
        processor = PixelProcessor.CreateProcessor((AlignedDib) indexed.Image, profile, lut, channelLut, background, channels, operation.GetState());
      }
      if (resampleOperation.UseCache)
      {
        resampleOperation.CachedMapper = processor;
      }
      BmpWriter result = new Rgb24Bitmap(indexed.TargetRect.Width, indexed.TargetRect.Height, resampleOperation.Buffer, resampleOperation.Stride, resampleOperation.BufferOffset);
      Resampler.MapPixels(processor, result, indexed);
      return result;
    }

    /// <summary>
    /// Nearest-neighbour path for RGB sources that writes 32-bit pixels. It returns null for any
    /// other colour space, and Source must be an IndexedResampler.
    /// </summary>
    public static BmpWriter RenderDirect(Resampler.IResampleOperation operation, ImGearLUT lut, ImGearMultichannelLUT channelLut, ImGearDisplayChannels channels)
    {
      Resampler.ResampleOperation resampleOperation = (Resampler.ResampleOperation) operation;
      IndexedResampler resampler = (IndexedResampler) resampleOperation.Source;
      if (!PixelRowConverter.IsRgbColorSpace(resampler.Image.ColorSpace))
      {
        return null;
      }
      // Checks for four bytes per target pixel; for example, 100x50 needs 20000 bytes. A buffer
      // that is too small is replaced by a new array, while Stride and BufferOffset pass through
      // unchanged.
      int requiredSize = resampler.TargetRect.Width * resampler.TargetRect.Height * 4;
      if (requiredSize > resampleOperation.Buffer.Length)
      {
        resampleOperation.Buffer = new byte[requiredSize];
      }
      byte[] buffer = resampleOperation.Buffer;
      PixelRowConverter converter = new PixelRowConverter((AlignedDib) resampler.Image, lut, channelLut, channels, operation.GetState());
      BmpWriter bitmap = new Rgb32Bitmap(resampler.TargetRect.Width, resampler.TargetRect.Height, buffer, resampleOperation.Stride, resampleOperation.BufferOffset);
      int position = 0;
      // Target coordinates run inclusive from Left to Right and Top to Bottom. Each one is mapped
      // back to a source pixel through the strategy's maps, offset by ClipRect.
      for (int y = resampler.TargetRect.Top; y <= resampler.TargetRect.Bottom; y++)
      {
        for (int x = resampler.TargetRect.Left; x <= resampler.TargetRect.Right; x++)
        {
          converter.ConvertPixels(buffer, position, resampler.ClipRect.Top + resampler.VerticalMap[y], resampler.ClipRect.Left + resampler.HorizontalMap[x]);
          position += bitmap.WritePosition;
        }
      }
      return bitmap;
    }

    /// <summary>
    /// Single pass: the renderer scales ClipRect to OutputRect and yields TargetRect rows. Each row
    /// is converted through a one-row aligned scratch image into the output writer.
    /// </summary>
    public static void ResampleInto(BmpWriter output, ResampleBase resampler, ImGearLUT lut, ImGearMultichannelLUT channelLut, IImGearRGBQuad background, ImGearDisplayChannels channels, ImGearColorProfile profile, bool applyProfile)
    {
      ScaledImageRenderer renderer = null;
      // With a state, the renderer is created once and cached in it. Without a state, a new
      // renderer is built for every call.
      if (resampler.State != null)
      {
        if (resampler.State.CachedPipeline == null)
        {
          resampler.State.CachedPipeline = new ScaledImageRenderer();
        }
        renderer = resampler.State.CachedPipeline;
      }
      else
      {
        renderer = new ScaledImageRenderer();
      }
      // Render must precede RenderRow. It receives the LUT and profile, so the row processor below
      // is given neither.
      renderer.Render(resampler.Image, background, lut, profile, applyProfile, channels, resampler.ClipRect, resampler.OutputRect, resampler.TargetRect, resampler.State);
      ImGearColorSpace colorSpace = ScaledImageRenderer.GetOutputColorSpace(resampler.Image);
      int[] depths = ScaledImageRenderer.GetChannelDepths(resampler.Image);
      AlignedDib line = (AlignedDib) ImGearDIB.CreateAligned(resampler.OutputRect.Width, 1, colorSpace, depths, true);
      ImGearArrayRef raster = line.GetRaster(0);
      PixelProcessor processor;
      // A gray writer takes bytes through a pass-through processor. Other writers get a processor
      // that applies the channel LUT and background.
      if (output is Gray8Bitmap)
      {
        processor = new PassThroughPixelProcessor(line, null, null, null, channels, resampler.State);
      }
      else
      {
        processor = PixelProcessor.CreateProcessor(line, null, null, channelLut, background, null, resampler.State);
      }
      // Rows are numbered from 0 relative to TargetRect. Each output row is located with SeekToRow
      // before its pixels are appended.
      for (int y = 0; y < resampler.TargetRect.Height; y++)
      {
        output.SeekToRow(y);
        renderer.RenderRow(raster, line.GetStride(), y);
        for (int x = 0; x < resampler.TargetRect.Width; x++)
        {
          processor.Process(output.Buffer, output.WritePosition, 0, x);
          output.WritePosition += output.BytesPerPixel;
        }
      }
    }
    /// <summary>
    /// Two-pass scale used when the width grows and the height does not. The first pass runs
    /// AreaAverageResampler over the source at full source width and produces the band's target rows. The
    /// second pass scales only horizontally with the renderer.
    /// </summary>
    private static void ResampleWiden(BmpWriter output, OffsetResampler resampler, ImGearLUT lut, ImGearMultichannelLUT channelLut, IImGearRGBQuad background, ImGearDisplayChannels channels, ImGearColorProfile profile)
    {
      ImGearRectangle outputRect;
      outputRect = default(ImGearRectangle);
      ImGearRectangle sourceRect = new ImGearRectangle(resampler.ClipRect);
      ImGearRectangle targetRect;
      int startRow;
      int rowCount;
      ImGearRectangle area;
      // With a state, only its band is produced; without one, the whole TargetRect from row 0.
      if (resampler.State != null)
      {
        area = resampler.State.Bounds.Area;
        startRow = resampler.State.Bounds.StartRow;
        rowCount = resampler.State.Bounds.RowCount;
      }
      else
      {
        area = resampler.TargetRect;
        startRow = 0;
        rowCount = resampler.TargetRect.Height;
      }
      // The first pass keeps the source width: outputRect spans 0 to the source width minus 1
      // horizontally and OutputRect's rows vertically, so only the height is scaled. Example: a
      // 100x80 clip scaled to 300x60 gives an intermediate 100 pixels wide holding the band's
      // rows.
      outputRect.Left = 0;
      outputRect.Right = sourceRect.Width - 1;
      outputRect.Top = resampler.OutputRect.Top;
      outputRect.Bottom = resampler.OutputRect.Bottom;
      targetRect = new ImGearRectangle();
      targetRect.Left = 0;
      targetRect.Right = targetRect.Left + outputRect.Width - 1;
      targetRect.Top = area.Top;
      targetRect.Bottom = area.Bottom;
      AreaAverageResampler rowResampler = null;
      // The row resampler is built once per state and receives the grayscale LUT, so the second
      // pass is given no LUT.
      if (resampler.State == null || resampler.State.CachedResampler == null)
      {
        rowResampler = new AreaAverageResampler(resampler.Image, sourceRect, outputRect, targetRect, (int) resampler.Offset, lut, null);
        if (resampler.State != null)
        {
          resampler.State.CachedResampler = rowResampler;
        }
      }
      else
      {
        rowResampler = resampler.State.CachedResampler;
      }
      // The intermediate holds only the band's rowCount rows, in the row resampler's output colour
      // space and depths, and copies the source's extra-channel description.
      AlignedDib intermediate = (AlignedDib) ImGearDIB.CreateAligned(outputRect.Width, rowCount, rowResampler.GetPipeline().GetColorSpace(), rowResampler.GetPipeline().GetChannelDepths(), true);
      intermediate.ExtraChannelInfo = resampler.Image.ExtraChannelInfo;
      for (int row = 0; row < rowCount; row++)
      {
        ImGearArrayRef rowRaster = intermediate.GetRaster(row);
        // Row numbers are absolute target rows, startRow plus the index, because the cached
        // AreaAverageResampler spans the whole area.
        rowResampler.Resample(rowRaster, intermediate.GetStride(), startRow + row);
      }
      // The second pass takes the intermediate's rows as the source height and OutputRect's
      // columns as the target width. Its outputRect rows run from 0 to that height minus 1, so
      // only the width changes.
      sourceRect.Left = resampler.ClipRect.Left;
      sourceRect.Right = resampler.ClipRect.Right;
      sourceRect.Top = resampler.ClipRect.Top;
      sourceRect.Bottom = sourceRect.Top + intermediate.Height - 1;
      outputRect.Left = resampler.OutputRect.Left;
      outputRect.Right = resampler.OutputRect.Right;
      outputRect.Top = 0;
      outputRect.Bottom = sourceRect.Height - 1;
      targetRect.CopyFrom(outputRect);
      ScaledImageRenderer renderer = null;
      if (resampler.State != null)
      {
        // The renderer lives in the same state slot that ResampleInto and ResampleNarrow use.
        if (resampler.State.CachedPipeline == null)
        {
          resampler.State.CachedPipeline = renderer = new ScaledImageRenderer();
        }
        else
        {
          renderer = resampler.State.CachedPipeline;
        }
      }
      else
      {
        renderer = new ScaledImageRenderer();
      }
      // The profile is applied here, after the first pass has already applied the LUT.
      renderer.Render(intermediate, background, null, profile, true, channels, sourceRect, outputRect, targetRect, resampler.State);
      AlignedDib line = (AlignedDib) ImGearDIB.CreateAligned(resampler.OutputRect.Width, 1, ScaledImageRenderer.GetOutputColorSpace(intermediate), ScaledImageRenderer.GetChannelDepths(intermediate), true);
      PixelProcessor processor;
      if (output is Gray8Bitmap)
      {
        processor = new PassThroughPixelProcessor(line, null, null, null, channels, resampler.State);
      }
      else
      {
        processor = PixelProcessor.CreateProcessor(line, null, null, channelLut, background, channels, resampler.State);
      }
      ImGearArrayRef lineRaster = line.GetRaster(0);
      for (int row = 0; row < rowCount; row++)
      {
        output.SeekToRow(row);
        renderer.RenderRow(lineRaster, line.GetStride(), row);
        // Columns are written from area.Left to area.Right and read from the rendered line
        // relative to area.Left.
        for (int x = area.Left; x <= area.Right; x++)
        {
          processor.Process(output.Buffer, output.WritePosition, 0, x - area.Left);
          output.WritePosition += output.BytesPerPixel;
        }
      }
    }
    /// <summary>
    /// Two-pass scale used when the width shrinks and the height does not. The renderer first
    /// reduces the width over the full target height. AreaAverageResampler then scales the narrower
    /// intermediate vertically to the final size.
    /// </summary>
    private static void ResampleNarrow(BmpWriter output, OffsetResampler resampler, ImGearLUT lut, ImGearMultichannelLUT channelLut, IImGearRGBQuad background, ImGearDisplayChannels channels, ImGearColorProfile profile)
    {
      ImGearRectangle outputRect;
      outputRect = default(ImGearRectangle);
      ImGearRectangle sourceRect = new ImGearRectangle(resampler.ClipRect);
      ImGearRectangle targetRect;
      int rowCount;
      ImGearRectangle area;
      // With a state, the band's area and row count are used; without one, the whole TargetRect.
      if (resampler.State != null)
      {
        area = resampler.State.Bounds.Area;
        rowCount = resampler.State.Bounds.RowCount;
      }
      else
      {
        area = resampler.TargetRect;
        rowCount = resampler.TargetRect.Height;
      }
      ScaledImageRenderer renderer = null;
      if (resampler.State != null)
      {
        if (resampler.State.CachedPipeline == null)
        {
          resampler.State.CachedPipeline = renderer = new ScaledImageRenderer();
        }
        else
        {
          renderer = resampler.State.CachedPipeline;
        }
      }
      else
      {
        renderer = new ScaledImageRenderer();
      }
      // The first pass keeps the clip's columns and takes OutputRect's rows, so the renderer
      // scales only vertically and applies the LUT and profile. Example: a 400x100 clip scaled to
      // 100x150 yields a 400x150 intermediate when the target covers the whole output.
      sourceRect.CopyFrom(resampler.ClipRect);
      outputRect.Left = sourceRect.Left;
      outputRect.Right = sourceRect.Right;
      outputRect.Top = resampler.OutputRect.Top;
      outputRect.Bottom = resampler.OutputRect.Bottom;
      targetRect = new ImGearRectangle();
      targetRect.Left = outputRect.Left;
      targetRect.Right = outputRect.Right;
      targetRect.Top = resampler.TargetRect.Top;
      targetRect.Bottom = resampler.TargetRect.Bottom;
      renderer.Render(resampler.Image, background, lut, profile, true, channels, sourceRect, outputRect, targetRect, resampler.State);
      ImGearArrayRef raster;
      // The intermediate covers the full TargetRect height even when a state limits the band. All
      // of its rows are rendered before the second pass starts.
      AlignedDib intermediate = (AlignedDib) ImGearDIB.CreateAligned(targetRect.Width, targetRect.Height, ScaledImageRenderer.GetOutputColorSpace(resampler.Image), ScaledImageRenderer.GetChannelDepths(resampler.Image), true);
      intermediate.ExtraChannelInfo = resampler.Image.ExtraChannelInfo;
      for (int row = 0; row < targetRect.Height; row++)
      {
        raster = intermediate.GetRaster(row);
        renderer.RenderRow(raster, intermediate.GetStride(), row);
      }
      AreaAverageResampler rowResampler = null;
      // The second pass uses the intermediate as the source and OutputRect's columns as the target
      // while keeping the height, so only the width is scaled. The LUT is not passed again.
      sourceRect.Left = 0;
      sourceRect.Top = 0;
      sourceRect.Right = intermediate.Width - 1;
      sourceRect.Bottom = intermediate.Height - 1;
      outputRect.Left = resampler.OutputRect.Left;
      outputRect.Right = resampler.OutputRect.Right;
      outputRect.Top = 0;
      outputRect.Bottom = outputRect.Top + intermediate.Height - 1;
      targetRect.CopyFrom(outputRect);
      rowResampler = new AreaAverageResampler(intermediate, sourceRect, outputRect, targetRect, (int) resampler.Offset, null, null);
      AlignedDib line = (AlignedDib) ImGearDIB.CreateAligned(outputRect.Width, 1, rowResampler.GetPipeline().GetColorSpace(), rowResampler.GetPipeline().GetChannelDepths(), true);
      PixelProcessor processor;
      if (output is Gray8Bitmap)
      {
        processor = new PassThroughPixelProcessor(line, null, null, null, channels, resampler.State);
      }
      else
      {
        processor = PixelProcessor.CreateProcessor(line, null, null, channelLut, background, channels, resampler.State);
      }
      raster = line.GetRaster(0);
      for (int row = 0; row < rowCount; row++)
      {
        output.SeekToRow(row);
        // Row indices are absolute target rows, StartRow plus the index.
        rowResampler.Resample(raster, line.GetStride(), ((resampler.State != null) ? resampler.State.Bounds.StartRow : 0) + row);
        // Columns run across the band's area and are read from the resampled line relative to
        // area.Left. Output rows are relative to the band.
        for (int x = area.Left; x <= area.Right; x++)
        {
          processor.Process(output.Buffer, output.WritePosition, 0, x - area.Left);
          output.WritePosition += output.BytesPerPixel;
        }
      }
    }
    /// <summary>
    /// One pass through AreaAverageResampler when neither Widen nor Narrow applies: both axes shrink, both
    /// grow, or the sizes are equal.
    /// </summary>
    private static void ResampleBoth(BmpWriter output, OffsetResampler resampler, ImGearLUT lut, ImGearMultichannelLUT channelLut, IImGearRGBQuad background, ImGearDisplayChannels channels, ImGearColorProfile profile)
    {
      // One AreaAverageResampler maps the clip directly onto OutputRect and produces only the band
      // area's rows.
      ImGearRectangle sourceRect = new ImGearRectangle(resampler.ClipRect);
      ImGearRectangle outputRect = new ImGearRectangle(resampler.OutputRect);
      int startRow;
      int rowCount;
      ImGearRectangle area;
      if (resampler.State != null)
      {
        area = resampler.State.Bounds.Area;
        startRow = resampler.State.Bounds.StartRow;
        rowCount = resampler.State.Bounds.RowCount;
      }
      else
      {
        area = resampler.TargetRect;
        startRow = 0;
        rowCount = resampler.TargetRect.Height;
      }
      AreaAverageResampler rowResampler = null;
      // Built once per state, in the CachedResampler slot it shares with ResampleWiden.
      if (resampler.State == null || resampler.State.CachedResampler == null)
      {
        rowResampler = new AreaAverageResampler(resampler.Image, sourceRect, outputRect, area, (int) resampler.Offset, lut, null);
        if (resampler.State != null)
        {
          resampler.State.CachedResampler = rowResampler;
        }
      }
      else
      {
        rowResampler = resampler.State.CachedResampler;
      }
      int[] depths = rowResampler.GetPipeline().GetChannelDepths();
      AlignedDib line = (AlignedDib) ImGearDIB.CreateAligned(resampler.OutputRect.Width, 1, rowResampler.GetPipeline().GetColorSpace(), depths, true);
      line.ExtraChannelInfo = resampler.Image.ExtraChannelInfo;
      ImGearArrayRef raster = line.GetRaster(0);
      PixelProcessor processor;
      if (output is Gray8Bitmap)
      {
        // Here the processor, not a renderer, applies the profile. The LUT, already given to the
        // row resampler, is passed to the processor only when the row format is not gray.
        processor = new PassThroughPixelProcessor(line, profile, null, null, channels, resampler.State);
      }
      else
      {
        processor = PixelProcessor.CreateProcessor(line, profile, (AreaAverageResampler.GetTargetColorSpace(line).Value == ImGearColorSpaceIDs.Gy) ? null : lut, channelLut, background, channels, resampler.State);
      }
      for (int row = 0; row < rowCount; row++)
      {
        output.SeekToRow(row);
        rowResampler.Resample(raster, line.GetStride(), startRow + row);
        // BeginRow(-1) is called once per row, after resampling and before that row's pixels are
        // processed. x runs from 0 across the band's width.
        processor.BeginRow(-1);
        for (int x = 0; x < area.Width; x++)
        {
          processor.Process(output.Buffer, output.WritePosition, 0, x);
          output.WritePosition += output.BytesPerPixel;
        }
      }
    }

    /// <summary>
    /// Width shrinking while the height does not shrink goes to ResampleNarrow, and width growing
    /// while the height does not grow goes to ResampleWiden; everything else goes to ResampleBoth.
    /// </summary>
    public static void ResampleDispatch(BmpWriter output, OffsetResampler resampler, ImGearLUT lut, ImGearMultichannelLUT channelLut, IImGearRGBQuad background, ImGearDisplayChannels channels, ImGearColorProfile profile)
    {
      ImGearRectangle sourceRect = new ImGearRectangle(resampler.ClipRect);
      ImGearRectangle outputRect = new ImGearRectangle(resampler.OutputRect);
      // Example with a 100x100 clip: 200x80 is Widen, 50x120 is Narrow, and 50x50 or 200x200 is
      // Both. The two flags can never both be set, since one needs a narrower and the other a
      // wider output.
      bool narrower = (outputRect.Width < sourceRect.Width) && !(outputRect.Height < sourceRect.Height);
      bool wider = (outputRect.Width > sourceRect.Width) && !(outputRect.Height > sourceRect.Height);
      if (wider | narrower)
      {
        if (wider)
        {
          Resampler.ResampleWiden(output, resampler, lut, channelLut, background, channels, profile);
          return;
        }
        Resampler.ResampleNarrow(output, resampler, lut, channelLut, background, channels, profile);
        return;
      }
      Resampler.ResampleBoth(output, resampler, lut, channelLut, background, channels, profile);
    }

    /// <summary>
    /// For each target pixel, the processor reads source row ClipRect.Top plus VerticalMap[y] and
    /// column ClipRect.Left plus HorizontalMap[x], then writes the result at the writer's position.
    /// The maps are indexed by absolute target coordinates, and output rows by their offset from
    /// TargetRect.Top.
    /// </summary>
    public static void MapPixels(PixelProcessor processor, BmpWriter output, IndexedResampler resampler)
    {
      for (int y = resampler.TargetRect.Top; y <= resampler.TargetRect.Bottom; y++)
      {
        output.SeekToRow(y - resampler.TargetRect.Top);
        for (int x = resampler.TargetRect.Left; x <= resampler.TargetRect.Right; x++)
        {
          processor.Process(output.Buffer, output.WritePosition, resampler.ClipRect.Top + resampler.VerticalMap[y], resampler.ClipRect.Left + resampler.HorizontalMap[x]);
          output.WritePosition += output.BytesPerPixel;
        }
      }
    }

    /// <summary>
    /// Writes one byte per pixel, selecting the source row once per target row. Each mapped pixel's
    /// first sample is written raw, through a full LUT's byte table, or through the LUT's indexer.
    /// </summary>
    public static void MapPixelsWithLut(DibRowAccessor accessor, BmpWriter output, IndexedResampler resampler, ImGearLUT lut)
    {
      for (int y = resampler.TargetRect.Top; y <= resampler.TargetRect.Bottom; y++)
      {
        accessor.SelectRow(resampler.ClipRect.Top + resampler.VerticalMap[y]);
        output.SeekToRow(y - resampler.TargetRect.Top);
        for (int x = resampler.TargetRect.Left; x <= resampler.TargetRect.Right; x++)
        {
          if (lut == null)
          {
            output.Buffer[output.WritePosition++] = (byte) accessor.Stream.ReadPixel(resampler.ClipRect.Left + resampler.HorizontalMap[x])[0];
          }
          else if (lut is ImGearFullLUT)
          {
            ImGearFullLUT fullLut = (ImGearFullLUT) lut;
            // The sample is narrowed to a byte before the lookup, so table indices stay within 0
            // to 255.
            output.Buffer[output.WritePosition++] = ((byte[]) fullLut.Table)[(int) ((byte) accessor.Stream.ReadPixel(resampler.ClipRect.Left + resampler.HorizontalMap[x])[0])];
          }
          else
          {
            output.Buffer[output.WritePosition++] = (byte) lut[(int) ((byte) accessor.Stream.ReadPixel(resampler.ClipRect.Left + resampler.HorizontalMap[x])[0])];
          }
        }
      }
    }
    /// <summary>
    /// For each target row, counts black source pixels per target column over the mapped source
    /// rows. Each count is then turned into an output byte through a per-column table.
    /// </summary>
    private static void WriteHalftoneRows(BmpWriter output, HalftoneResampler halftone)
    {
      DibBitmap bitmap = (DibBitmap) halftone.Image;
      for (int y = halftone.TargetRect.Top; y <= halftone.TargetRect.Bottom; y++)
      {
        int firstRow = halftone.ClipRect.Top + halftone.VerticalMap[y];
        // The row span ends at the next row's map entry, so VerticalMap needs one entry past
        // TargetRect.Bottom. Example: map values 6 and 9 with ClipRect.Top 10 give source rows 16,
        // 17 and 18.
        int lastRow = halftone.ClipRect.Top + halftone.VerticalMap[y + 1];
        // Counts accumulate across rows, so the work buffer is cleared for every target row.
        ArrayCodec.FillInts(halftone.WorkBuffer, 0);
        Resampler.AccumulateCoverage(bitmap, halftone.WorkBuffer, halftone.HorizontalMap, firstRow, lastRow, halftone.TargetRect.Left, halftone.TargetRect.Right, halftone.ClipRect.Left);
        output.SeekToRow(y - halftone.TargetRect.Top);
        // Spans of exactly VerticalStep rows use LeftTables and any other span uses RightTables.
        // Example: with VerticalStep 3, a 3-row span uses LeftTables and a 4-row span RightTables.
        int[][] tables = (halftone.VerticalStep == lastRow - firstRow) ? halftone.LeftTables : halftone.RightTables;
        for (int x = 0; x < halftone.TargetRect.Width; x++)
        {
          output.Buffer[output.WritePosition++] = (byte) tables[x][halftone.WorkBuffer[x]];
        }
      }
    }

    /// <summary>
    /// Same coverage counting and table lookup as WriteHalftoneRows, but each value is written as a
    /// sample through the accessor.
    /// </summary>
    public static void WriteIndexedRows(DibRowAccessor accessor, HalftoneResampler halftone)
    {
      DibBitmap bitmap = (DibBitmap) halftone.Image;
      for (int y = halftone.TargetRect.Top; y <= halftone.TargetRect.Bottom; y++)
      {
        int firstRow = halftone.ClipRect.Top + halftone.VerticalMap[y];
        int lastRow = halftone.ClipRect.Top + halftone.VerticalMap[y + 1];
        ArrayCodec.FillInts(halftone.WorkBuffer, 0);
        Resampler.AccumulateCoverage(bitmap, halftone.WorkBuffer, halftone.HorizontalMap, firstRow, lastRow, halftone.TargetRect.Left, halftone.TargetRect.Right, halftone.ClipRect.Left);
        accessor.SelectRow(y - halftone.TargetRect.Top);
        int[][] tables = (halftone.VerticalStep == lastRow - firstRow) ? halftone.LeftTables : halftone.RightTables;
        for (int x = 0; x < halftone.TargetRect.Width; x++)
        {
          accessor.Stream.Samples[0] = (uint) tables[x][halftone.WorkBuffer[x]];
          accessor.Stream.WritePixel();
        }
        // Each target row is committed before the next one is selected.
        accessor.Commit();
      }
    }
    /// <summary>
    /// For each target column from firstColumn to lastColumn, adds the black pixels in rows
    /// firstRow up to but excluding lastRow that fall in the column's source span. That span runs
    /// from left plus columnMap[column] up to left plus columnMap[column + 1]. Rows are stored as
    /// run-end lists, and a row with an empty list adds nothing.
    /// </summary>
    private static void AccumulateCoverage(DibBitmap bitmap, int[] coverage, int[] columnMap, int firstRow, int lastRow, int firstColumn, int lastColumn, int left)
    {
      for (int row = firstRow; row < lastRow; row++)
      {
        int[] runs = bitmap.Runs[row];
        if (!ArrayHelpers.IsEmpty(runs))
        {
          // Scanning starts at run index 1 and only moves forward within a row, which relies on
          // columnMap increasing.
          int run = 1;
          int column = firstColumn;
          int position = left + columnMap[column];
          while (column <= lastColumn)
          {
            // Skips runs that end at or before the span start. runs[run] is the exclusive end of
            // run number run, whose colour comes from RunColor.
            while (position >= runs[run])
            {
              run++;
            }
            int end = left + columnMap[column + 1];
            while (position < end)
            {
              // Each piece ends at the span end or the run end, whichever comes first. Example: a
              // span from 4 to 8 with run ends 5, 7 and 20 gives pieces 4-5, 5-7 and 7-8 from runs
              // 1, 2 and 3, each added only if its run is black.
              int next = Math.Min(end, runs[run]);
              if (DibBitmap.Black == DibBitmap.RunColor(run))
              {
                coverage[column - firstColumn] += next - position;
              }
              position = next;
              // Moves to the next run only when the current one ends inside the span; otherwise
              // the run carries on into the next column.
              if (runs[run] < end)
              {
                run++;
              }
            }
            column++;
          }
        }
      }
    }
  }
}
