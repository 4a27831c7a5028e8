/*
 * Channel-level operations on raster images: building one page from single channels, splitting a
 * page into one gray page per channel, inserting, removing, copying and swapping channels, mixing
 * two images by percentages, and compositing a source over a target. Every pixel loop follows the
 * same order with DibRowAccessor: select the row on each reader and writer, read and write pixels
 * left to right, then Commit the writer before the next row. Operations that change the channel
 * count pass the new count through AdjustColorSpace so the alpha and extra-channel flags fit it.
 */
namespace BitmapCodec {
  using System;
  using ImageGear.Core;
  using ImageGear.Processing;
  using App.ByteConversion;

  internal sealed class ChannelOps {
    /// <summary>
    /// Blends one source pixel over one destination pixel into result, all three as sample arrays
    /// of the same layout. Channels below alphaIndex are color and alphaIndex is alpha; every
    /// subclass writes the out alpha as a + b − ab in units of alphaMax and leaves entries after
    /// alphaIndex in result untouched.
    /// </summary>
    public abstract class AlphaBlender {
      protected int alphaIndex;
      /// <summary>
      /// Held as a double so sample / alphaMax divides in floating point instead of truncating to 0
      /// or 1.
      /// </summary>
      protected double alphaMax;

      public abstract void Blend(uint[] result, uint[] destination, uint[] source);

      protected AlphaBlender(int alphaIndex, uint alphaMax) {
        this.alphaIndex = alphaIndex;
        this.alphaMax   = alphaMax;
      }

      /// <summary>
      /// The premultiplied flags of both spaces choose the subclass, but the alpha index always
      /// comes from the destination space, so both pixels must keep alpha at that index.
      /// </summary>
      public  static AlphaBlender CreateBlender(ImGearColorSpace destinationSpace, ImGearColorSpace sourceSpace, uint alphaMax) {
        if ( destinationSpace.IsPremultiplied ){
          if ( sourceSpace.IsPremultiplied ){
            return new BothPremultipliedBlender( destinationSpace.AlphaIndex, alphaMax );
          }
          return new DestPremultipliedBlender( destinationSpace.AlphaIndex, alphaMax );
        }
        if ( sourceSpace.IsPremultiplied ){
          return new SourcePremultipliedBlender( destinationSpace.AlphaIndex, alphaMax );
        }
        return new UnpremultipliedBlender( destinationSpace.AlphaIndex, alphaMax );
      }
    }

    public class UnpremultipliedBlender : AlphaBlender {
      public UnpremultipliedBlender(int alphaIndex, uint alphaMax) : base(alphaIndex, alphaMax) {
      }

      public override void Blend(uint[] result, uint[] destination, uint[] source) {
        double destAlpha   = destination[ alphaIndex ] / alphaMax;
        double sourceAlpha = source[ alphaIndex ] / alphaMax;

        int    channel;
        for( channel = 0; channel < alphaIndex; channel++ ) {
          // Straight-alpha over: each color is weighted by its alpha, and the sum is divided by
          // the out alpha to return to straight color. Example with alphaMax 255: destination 100
          // at alpha 255 and source 200 at alpha 51 (0.2) give (40 + 80) / 1.0 = 120.
          result[ channel ] = (uint) ( ( source[ channel ] * sourceAlpha + destination[ channel ] * destAlpha * ( 1 - sourceAlpha ) )/
            ( destAlpha + sourceAlpha - destAlpha * sourceAlpha ) );
        }

        // Example: source 0.2 over destination 0.5 gives 0.5 + 0.2 − 0.1 = 0.6, stored as 153 when
        // alphaMax is 255.
        result[ alphaIndex ] = (uint) ( alphaMax * ( destAlpha + sourceAlpha - destAlpha * sourceAlpha ) );
      }
    }

    public class SourcePremultipliedBlender : AlphaBlender {
      public SourcePremultipliedBlender(int alphaIndex, uint alphaMax) : base(alphaIndex, alphaMax) {
      }

      public override void Blend(uint[] result, uint[] destination, uint[] source) {
        double destAlpha   = destination[ alphaIndex ] / alphaMax;
        double sourceAlpha = source[ alphaIndex ] / alphaMax;

        int    channel;
        for( channel = 0; channel < alphaIndex; channel++ ) {
          // The source color already carries its alpha, so it is added unweighted; only the
          // destination is scaled by its alpha before dividing by the out alpha.
          result[ channel ] = (uint) ( ( source[ channel ] + destination[ channel ] * destAlpha * ( 1 - sourceAlpha ) ) /
            ( destAlpha + sourceAlpha - destAlpha * sourceAlpha ) );
        }

        result[ alphaIndex ] = (uint) ( alphaMax * ( destAlpha + sourceAlpha - destAlpha * sourceAlpha ) );
      }
    }

    public class DestPremultipliedBlender : AlphaBlender {
      public DestPremultipliedBlender(int alphaIndex, uint alphaMax) : base(alphaIndex, alphaMax) {
      }

      public override void Blend(uint[] result, uint[] destination, uint[] source) {
        double destAlpha   = destination[ alphaIndex ] / alphaMax;
        double sourceAlpha = source[ alphaIndex ] / alphaMax;

        int    channel;
        for( channel = 0; channel < alphaIndex; channel++ ) {
          // No division by the out alpha here; destAlpha only enters the alpha result.
          result[ channel ] = (uint) ( source[ channel ] * sourceAlpha + destination[ channel ] * ( 1 - sourceAlpha ) );
        }

        result[ alphaIndex ] = (uint) ( alphaMax * ( destAlpha + sourceAlpha - destAlpha * sourceAlpha ) );
      }
    }

    public class BothPremultipliedBlender : AlphaBlender {
      public BothPremultipliedBlender(int alphaIndex, uint alphaMax) : base(alphaIndex, alphaMax) {
      }

      public override void Blend(uint[] result, uint[] destination, uint[] source) {
        double destAlpha   = destination[ alphaIndex ] / alphaMax;
        double sourceAlpha = source[ alphaIndex ] / alphaMax;

        int    channel;
        for( channel = 0; channel < alphaIndex; channel++ ) {
          // Premultiplied over: source added whole, destination scaled by 1 − source alpha.
          // Example: source 51 at alpha 0.2 over destination 200 gives 51 + 160 = 211.
          result[ channel ] = (uint) ( source[ channel ] + destination[ channel ] * ( 1 - sourceAlpha ) );
        }

        result[ alphaIndex ] = (uint) ( alphaMax * ( destAlpha + sourceAlpha - destAlpha * sourceAlpha ) );
      }
    }

    private ChannelOps() {
    }

    /// <summary>
    /// Builds one page whose channel i comes from channels[i], each keeping its own depth. Width
    /// and height come from channels[0] alone, so every entry should match it (HaveSameDimensions
    /// tests this), and an empty array fails on channels[0].
    /// </summary>
    public  static ImGearRasterPage CombineChannels(ImGearColorSpace colorSpace, ImGearChannelRef[] channels) {
      AdjustColorSpace(ref colorSpace, channels.Length);

      int                width   = channels[ 0 ].Content.DIB.Width;
      int                height  = channels[ 0 ].Content.DIB.Height;
      int[]              depths  = new int[channels.Length];
      DibRowAccessor[ ]  readers = new DibRowAccessor[channels.Length];

      for( int i = 0; i < channels.Length; i++ ) {
        depths[ i ]  = channels[ i ].Content.DIB.ChannelDepths[ channels[ i ].Number ];
        // Each stride reader yields only the chosen channel, so ReadNext()[0] below is that
        // channel's sample; all samples are staged in the writer before one WriteNext stores the
        // pixel.
        readers[ i ] = DibRowAccessor.CreateWithStride(channels[ i ].Content.DIB, channels[ i ].Number);
      }

      ImGearRasterPage page = new ImGearRasterPage( width, height, colorSpace, depths, true );
      DibRowAccessor writer = DibRowAccessor.CreateBuffered(page.DIB);

      for( int row = 0; row < height; row++ ) {
        writer.SelectRow(row);

        for( int i = 0; i < channels.Length; i++ ) {
          readers[ i ].SelectRow(row);
        }

        for( int x = 0; x < width; x++ ) {
          for( int i = 0; i < channels.Length; i++ ) {
            writer.Stream.Samples[ i ] = readers[ i ].Stream.ReadNext()[ 0 ];
          }

          writer.Stream.WriteNext();
        }

        writer.Commit();
      }

      return page;
    }

    /// <summary>
    /// Makes one gray page per channel of page at that channel's depth and fills them in one pass:
    /// each source pixel is read once and its sample i goes to page i.
    /// </summary>
    public  static ImGearChannelRef[] SplitChannels(ImGearRasterPage page) {
      int                 width        = page.DIB.Width;
      int                 height       = page.DIB.Height;
      ImGearColorSpace    graySpace    = new ImGearColorSpace( ImGearColorSpaceIDs.Gy );
      int                 count        = page.DIB.ChannelCount;
      int[ ]              depths       = page.DIB.ChannelDepths;
      int[ ]              channelDepth = new int[ 1 ];
      // Elements start as default structs and only Content is assigned below, so every Number
      // stays 0, the single channel of each gray page.
      ImGearChannelRef[ ] channels     = new ImGearChannelRef[count];
      DibRowAccessor[ ]   writers      = new DibRowAccessor[count];

      for( int i = 0; i < count; i++ ) {
        channelDepth[ 0 ]     = depths[ i ];
        channels[ i ].Content = new ImGearRasterPage( width, height, graySpace, channelDepth, true );
        writers[ i ]          = DibRowAccessor.CreateBufferedWithStride(channels[ i ].Content.DIB, channels[ i ].Number);
      }

      DibRowAccessor reader = DibRowAccessor.Create(page.DIB);

      for( int row = 0; row < height; row++ ) {
        reader.SelectRow(row);

        for( int i = 0; i < count; i++ ) {
          writers[ i ].SelectRow(row);
        }

        for( int x = 0; x < width; x++ ) {
          reader.Stream.ReadNext();

          for( int i = 0; i < count; i++ ) {
            writers[ i ].Stream.Samples[ 0 ] = reader.Stream.Samples[ i ];
            writers[ i ].Stream.WriteNext();
          }
        }

        for( int i = 0; i < count; i++ ) {
          writers[ i ].Commit();
        }
      }

      return channels;
    }

    /// <summary>
    /// Returns a new DIB with channel's data at index and the old channels from index on shifted up
    /// by one. Example: depths [8, 8, 8], index 1 and a 16-bit channel give [8, 16, 8, 8]; each
    /// pixel's samples are split the same way below.
    /// </summary>
    public  static ImGearDIB InsertChannel(ImGearDIB dib, int index, ImGearChannelRef channel) {
      int                   count         = dib.ChannelCount;
      int[]                 depths        = dib.ChannelDepths;
      int[]                 newDepths     = new int[dib.ChannelCount + 1];
      ImGearColorSpace      colorSpace;
      int                   width;
      int                   height;
      ImGearDIB             result;
      DibRowAccessor        reader;
      DibRowAccessor        channelReader;
      DibRowAccessor        writer;

      for( int i = 0; i < index; i++ ) {
        newDepths[ i ] = depths[ i ];
      }

      for( int i = index; i < count; i++ ) {
        newDepths[ i + 1 ] = depths[ i ];
      }

      newDepths[ index ] = channel.Content.DIB.ChannelDepths[ channel.Number ];

      colorSpace = dib.ColorSpace;

      AdjustColorSpace(ref colorSpace, newDepths.Length);

      width  = dib.Width;
      height = dib.Height;

      result = ImGearDIB.A( width, height, colorSpace, newDepths, true );

      ImGearDIB.A( result, dib );

      reader        = DibRowAccessor.Create(dib);
      channelReader = DibRowAccessor.CreateWithStride(channel.Content.DIB, channel.Number);
      writer        = DibRowAccessor.CreateBuffered(result);

      for( int row = 0; row < height; row++ ) {
        writer.SelectRow(row);
        reader.SelectRow(row);
        channelReader.SelectRow(row);

        for( int x = 0; x < width; x++ ) {
          reader.Stream.ReadNext();
          channelReader.Stream.ReadNext();

          for( int i = 0; i < index; i++ ) {
            writer.Stream.Samples[ i ] = reader.Stream.Samples[ i ];
          }

          for( int i = index; i < count; i++ ) {
            writer.Stream.Samples[ i + 1 ] = reader.Stream.Samples[ i ];
          }

          writer.Stream.Samples[ index ] = channelReader.Stream.Samples[ 0 ];

          writer.Stream.WriteNext();
        }

        writer.Commit();
      }

      return result;
    }

    /// <summary>
    /// Returns a new DIB without channel index, later channels shifting down one. Example: depths
    /// [8, 16, 8] with index 1 give [8, 8].
    /// </summary>
    public  static ImGearDIB RemoveChannel(ImGearDIB dib, int index) {
      int              count     = dib.ChannelCount;
      int[ ]           depths    = dib.ChannelDepths;
      int[ ]           newDepths = new int[dib.ChannelCount - 1];
      ImGearColorSpace colorSpace;
      int              width;
      int              height;
      ImGearDIB        result;
      DibRowAccessor   reader;
      DibRowAccessor   writer;

      for( int i = 0; i < index; i++ ) {
        newDepths[ i ] = depths[ i ];
      }

      for( int i = index + 1; i < count; i++ ) {
        newDepths[ i - 1 ] = depths[ i ];
      }

      colorSpace = dib.ColorSpace;

      AdjustColorSpace(ref colorSpace, newDepths.Length);

      width  = dib.Width;
      height = dib.Height;

      result = ImGearDIB.A( width, height, colorSpace, newDepths, true );

      ImGearDIB.A( result, dib );

      reader = DibRowAccessor.Create(dib);
      writer = DibRowAccessor.CreateBuffered(result);

      for( int row = 0; row < height; row++ ) {
        writer.SelectRow(row);
        reader.SelectRow(row);

        for( int x = 0; x < width; x++ ) {
          reader.Stream.ReadNext();

          for( int i = 0; i < index; i++ ) {
            writer.Stream.Samples[ i ] = reader.Stream.Samples[ i ];
          }

          for( int i = index + 1; i < count; i++ ) {
            writer.Stream.Samples[ i - 1 ] = reader.Stream.Samples[ i ];
          }

          writer.Stream.WriteNext();
        }

        writer.Commit();
      }

      return result;
    }

    /// <summary>
    /// The copy is a single-channel gray page of the same size and depth, and its Number is 0
    /// through the one-argument constructor.
    /// </summary>
    public  static ImGearChannelRef CopyChannel(ImGearChannelRef channel) {
      ImGearChannelRef copy = new ImGearChannelRef(
        new ImGearRasterPage(
          channel.Content.DIB.Width,
          channel.Content.DIB.Height,
          new ImGearColorSpace( ImGearColorSpaceIDs.Gy ),
          new int[ ]{ channel.Content.DIB.ChannelDepths[ channel.Number ] },
          true
          )
        );

      DibRowAccessor reader = DibRowAccessor.CreateWithStride(channel.Content.DIB, channel.Number);
      DibRowAccessor writer = DibRowAccessor.CreateBuffered(copy.Content.DIB);

      for( int row = 0; row < channel.Content.DIB.Height; row++ ) {
        reader.SelectRow(row);
        writer.SelectRow(row);

        for( int x = 0; x < channel.Content.DIB.Width; x++ ) {
          writer.Stream.WriteSamples(reader.Stream.ReadNext());
        }

        writer.Commit();
      }

      return copy;
    }

    /// <summary>
    /// The loops run over destination's width and height, so source must be at least that large;
    /// HaveSameSize checks for equal size.
    /// </summary>
    public  static void CopyChannelData(ImGearChannelRef destination, ImGearChannelRef source) {
      DibRowAccessor reader = DibRowAccessor.CreateWithStride(source.Content.DIB, source.Number);
      DibRowAccessor writer = DibRowAccessor.CreateBufferedWithStride(destination.Content.DIB, destination.Number);

      int     width  = destination.Content.DIB.Width;
      int     height = destination.Content.DIB.Height;

      for( int row = 0; row < height; row++ ) {
        reader.SelectRow(row);
        writer.SelectRow(row);

        for( int x = 0; x < width; x++ ) {
          writer.Stream.WriteSamples(reader.Stream.ReadNext());
        }

        writer.Commit();
      }
    }

    /// <summary>
    /// Exchanges two channels in place and does nothing when first equals second. Per pixel, both
    /// channels are read before either writer stores the other's samples.
    /// </summary>
    public  static void SwapChannels(ImGearDIB dib, int first, int second) {
      if ( first != second ){
        int[] depths = dib.ChannelDepths;
        int   depth  = depths[ second ];

        depths[ second ] = depths[ first ];
        depths[ first ]  = depth;

        DibRowAccessor firstReader  = DibRowAccessor.CreateWithStride(dib, first);
        DibRowAccessor firstWriter  = DibRowAccessor.CreateBufferedWithStride(dib, first);
        DibRowAccessor secondReader = DibRowAccessor.CreateWithStride(dib, second);
        DibRowAccessor secondWriter = DibRowAccessor.CreateBufferedWithStride(dib, second);

        for( int row = 0; row < dib.Height; row++ ) {
          firstReader.SelectRow(row);
          firstWriter.SelectRow(row);
          secondReader.SelectRow(row);
          secondWriter.SelectRow(row);

          for( int x = 0; x < dib.Width; x++ ) {
            firstReader.Stream.ReadNext();
            secondReader.Stream.ReadNext();

            firstWriter.Stream.WriteSamples( secondReader.Stream.Samples );
            secondWriter.Stream.WriteSamples( firstReader.Stream.Samples );
          }

          firstWriter.Commit();
          secondWriter.Commit();
        }
      }
    }

    /// <summary>
    /// Mixes source into target in place over rect as (targetPercent × T + sourcePercent × S) / 100
    /// for channels from startChannel up to but not including endChannel; other channels and pixels
    /// outside rect keep target's values. Both percents are clamped to 0–100 and need not sum to
    /// 100. Source pixel (0, 0) lines up with rect's top-left. Example: 70 and 30 with samples 100
    /// and 200 give (7000 + 6000) / 100 = 130.
    /// </summary>
    public  static void BlendChannels(ImGearDIB target, double targetPercent, ImGearDIB source, double sourcePercent, ImGearRectangle rect,
      int startChannel, int endChannel) {
      targetPercent = Math.Max( 0.0, Math.Min( 100.0, targetPercent ) );
      sourcePercent = Math.Max( 0.0, Math.Min( 100.0, sourcePercent ) );

      DibRowAccessor sourceReader = DibRowAccessor.Create(source);
      DibRowAccessor targetReader = DibRowAccessor.Create(target);
      DibRowAccessor targetWriter = DibRowAccessor.CreateBuffered(target);

      global::Imaging.RectangleHelper.IntersectWithImage( target, ref rect );
      // Right and Bottom are inclusive and shrink so rect spans no more than the source. Example:
      // Left 10, Width 50, source width 20 give Right 29.
      rect.Right  = rect.Left - 1 + Math.Min( rect.Width, source.Width );
      rect.Bottom = rect.Top  - 1 + Math.Min( rect.Height, source.Height );

      for( int row = rect.Top; row <= rect.Bottom; row++ ) {
        sourceReader.SelectRow( row - rect.Top );
        targetReader.SelectRow( row );
        targetWriter.SelectRow( row );

        // The writer moves one pixel per write starting at column 0, so the pixels left of rect
        // are copied unchanged to bring both target streams to rect.Left; the loop after the blend
        // copies the right part the same way.
        for( int x = 0; x < rect.Left; x++ ) {
          targetWriter.Stream.WriteSamples( targetReader.Stream.ReadNext() );
        }

        for( int x = rect.Left; x <= rect.Right; x++ ) {
          targetReader.Stream.ReadNext();
          sourceReader.Stream.ReadNext();

          for( int i = 0; i < startChannel; i++ ) {
            targetWriter.Stream.Samples[ i ] = targetReader.Stream.Samples[ i ];
          }

          for( int i = startChannel; i < endChannel; i++ ) {
            targetWriter.Stream.Samples[ i ] = (uint) ( ( targetPercent * targetReader.Stream.Samples[ i ] + sourceReader.Stream.Samples[ i ] * sourcePercent ) / 100 );
          }

          for( int i = endChannel; i < targetWriter.Stream.Samples.Length; i++ ) {
            targetWriter.Stream.Samples[ i ] = targetReader.Stream.Samples[ i ];
          }

          targetWriter.Stream.WriteNext();
        }

        for( int x = rect.Right + 1; x < target.Width; x++ ) {
          targetWriter.Stream.WriteSamples( targetReader.Stream.ReadNext() );
        }

        targetWriter.Commit();
      }
    }

    /// <summary>
    /// Integer compositing for a target without alpha. With a the source alpha and M alphaMax,
    /// color = (w × S + (M − a) × T) / M, where w is M for a premultiplied source and a otherwise.
    /// Example: M 255, a 51, straight source 200 over target 100 give (10200 + 20400) / 255 = 120.
    /// </summary>
    static private void CompositeOpaque(ImGearDIB target, ImGearDIB source, int sourceLeft, int sourceTop,
      ImGearRectangle rect) {
      DibRowAccessor targetReader = DibRowAccessor.Create(target);
      DibRowAccessor targetWriter = DibRowAccessor.CreateBuffered(target);
      DibRowAccessor sourceReader = DibRowAccessor.Create(source);

      int    alphaIndex    = source.ColorSpace.AlphaIndex;
      bool   premultiplied = source.ColorSpace.IsPremultiplied;
      uint   alphaMax      = MathUtil.maxValues[ source.ChannelDepths[ alphaIndex ] ];

      for( int row = rect.Top; row <= rect.Bottom; row++ ) {
        targetReader.SelectRow( row );
        targetWriter.SelectRow( row );
        sourceReader.SelectRow( sourceTop );

        for( int x = 0; x < rect.Left; x++ ) {
          targetWriter.Stream.WriteSamples( targetReader.Stream.ReadNext() );
        }

        for( int x = rect.Left, sourceX = sourceLeft; x <= rect.Right; x++, sourceX++ ) {
          // The source is read at an explicit column because it starts at sourceLeft, while the
          // target is read in sequence from column 0; sourceTop advances with each target row.
          sourceReader.Stream.ReadAt( sourceX );
          targetReader.Stream.ReadNext();

          uint sourceWeight = premultiplied ? alphaMax : sourceReader.Stream.Samples[ alphaIndex ];
          uint targetWeight = alphaMax - sourceReader.Stream.Samples[ alphaIndex ];

          for( int i = 0; i < alphaIndex; i++ ) {
            // Products are taken in ulong so sample × weight cannot overflow 32 bits at high
            // depths.
            targetWriter.Stream.Samples[ i ] = (uint) ( ( (ulong) sourceWeight * (ulong) sourceReader.Stream.Samples[ i ] +
                ( (ulong) targetReader.Stream.Samples[ i ] * (ulong) targetWeight ) ) / alphaMax );
          }

          targetWriter.Stream.WriteNext();
        }

        for( int x = rect.Right + 1; x < target.Width; x++ ) {
          targetWriter.Stream.WriteSamples( targetReader.Stream.ReadNext() );
        }

        targetWriter.Commit();

        sourceTop++;
      }
    }

    /// <summary>
    /// Places source's top-left at (left, top) and composites it into target in place within rect.
    /// rect is intersected with the target and trimmed to the placed source (Right and Bottom
    /// inclusive); sourceLeft and sourceTop are the source pixel that lands on rect's corner. A
    /// target without alpha goes to CompositeOpaque; otherwise each pixel goes through a blender
    /// chosen from both color spaces, scaled by the depth of target channel 0.
    /// </summary>
    public  static void Composite(ImGearDIB target, ImGearDIB source, int left, int top,
      ImGearRectangle rect) {
      global::Imaging.RectangleHelper.IntersectWithImage( target, ref rect );

      int    sourceLeft;

      // Example: left −10 with rect.Left 0 starts reading the source at column 10; left 5 moves
      // rect.Left to 5 and reads from column 0.
      if ( left < rect.Left ) {
        sourceLeft = rect.Left - left;
      }
      else{
        sourceLeft = 0;
        rect.Left  = left;
      }

      int    sourceTop;

      if ( top < rect.Top ) {
        sourceTop = rect.Top - top;
      }
      else{
        sourceTop = 0;
        rect.Top  = top;
      }

      if ( rect.Right >= left + source.Width ) {
        rect.Right = left + source.Width - 1;
      }

      if ( rect.Bottom >= top + source.Height ) {
        rect.Bottom = top + source.Height - 1;
      }

      ImGearColorSpace       colorSpace = target.ColorSpace;

      if ( !colorSpace.ContainsAlpha ) {
        CompositeOpaque(target, source, sourceLeft, sourceTop, rect);
      }
      else{
        DibRowAccessor   targetReader = DibRowAccessor.Create(target);
        DibRowAccessor   targetWriter = DibRowAccessor.CreateBuffered(target);
        DibRowAccessor   sourceReader = DibRowAccessor.Create(source);
        AlphaBlender     blender      = AlphaBlender.CreateBlender( target.ColorSpace,
          source.ColorSpace, MathUtil.maxValues[ target.ChannelDepths[ 0 ] ] );

        for( int row = rect.Top; row <= rect.Bottom; row++ ) {
          targetReader.SelectRow( row );
          targetWriter.SelectRow( row );
          sourceReader.SelectRow( sourceTop );

          int x;

          for( x = 0; x < rect.Left; x++ ) {
            targetWriter.Stream.WriteSamples( targetReader.Stream.ReadNext() );
          }

          for( int targetX = rect.Left, sourceX = sourceLeft; targetX <= rect.Right; targetX++, sourceX++ ){
            // The blended pixel is built directly in the writer's Samples, then stored by
            // WriteNext.
            blender.Blend( targetWriter.Stream.Samples, targetReader.Stream.ReadNext(), sourceReader.Stream.ReadAt( sourceX ) );

            targetWriter.Stream.WriteNext();
          }

          for( int targetX = rect.Right + 1; targetX < target.Width; targetX++ ) {
            targetWriter.Stream.WriteSamples( targetReader.Stream.ReadNext() );
          }

          targetWriter.Commit();

          sourceTop++;
        }
      }
    }

    /// <summary>
    /// Order matters: with alpha but no more channels than color channels, the AlphaFirst and
    /// Premultiplied flags are cleared; with fewer channels than color channels the value becomes
    /// NONE; last, Ex is set exactly when GetExtraChannelCount reports extra channels, judged
    /// against the already changed value.
    /// </summary>
    static private void AdjustColorSpace(ref ImGearColorSpace colorSpace, int channelCount) {
      if ( colorSpace.ContainsAlpha && channelCount <= colorSpace.ColorChannelCount ) {
        colorSpace.Value &= ~(ImGearColorSpaceIDs.AlphaFirst | ImGearColorSpaceIDs.Premultiplied);
      }

      if ( channelCount < colorSpace.ColorChannelCount ) {
        colorSpace.Value = ImGearColorSpaceIDs.NONE;
      }

      if ( 0 < colorSpace.GetExtraChannelCount( channelCount ) ) {
        colorSpace.Value |= ImGearColorSpaceIDs.Ex;
      }
      else{
        colorSpace.Value &= ~ImGearColorSpaceIDs.Ex;
      }
    }

    public  static bool HaveSameDimensions(ImGearChannelRef[] channels) {
      if ( channels == null || channels.Length == 0 ) {
        return false;
      }

      int    width  = channels[ 0 ].Content.DIB.Width;
      int    height = channels[ 0 ].Content.DIB.Height;

      foreach( ImGearChannelRef channel in channels ) {
        if ( channel.Content.DIB.Width  != width ||
             channel.Content.DIB.Height != height ){
          return false;
        }
      }

      return true;
    }

    public  static bool HaveSameSize(ImGearChannelRef first, ImGearChannelRef second) {
      return ( first.Content.DIB.Width  == second.Content.DIB.Width &&
               first.Content.DIB.Height == second.Content.DIB.Height  );
    }
  }
}
