/*
 * Extends ClipBounds with the channel range and per-channel value limits an operation needs. The
 * constructor clamps the first channel into the DIB, derives the last from channelCount, marks
 * gray images above 16 bits as UsesWideRange, and fills the limit arrays in int and long form from
 * each channel's depth and sign.
 */
namespace BitmapFormats {
  using ImageGear.Core;
  using BitmapCodec;
  using Annotations.Model;

  internal class ChannelScale : ClipBounds {
    public int ImageWidth;
    public int ImageHeight;
    public int ChannelTotal;
    public int FirstChannel;
    public int LastChannel;
    public int[] PositiveMax;
    public int[] NegativeMin;
    public long[] PositiveMaxLong;
    public long[] NegativeMinLong;
    public bool IsSigned;
    protected bool UsesWideRange;

    public ChannelScale(ImGearDIB dib, int firstChannel, int channelCount, IImGearRectangle rect) : base(dib, rect) {
      if ( dib is AlignedDib ) {
        IsSigned = dib.Signed;
      }
      else{
        IsSigned = false;
      }

      ImageWidth  = dib.Width;
      ImageHeight = dib.Height;

      if ( firstChannel < 0 ) {
        FirstChannel = 0;
      }
      else if ( firstChannel >= dib.ChannelCount ) {
        FirstChannel = dib.ChannelCount - 1;
      }
      else{
        FirstChannel = firstChannel;
      }

      // A negative channelCount means through the last channel; otherwise the range is capped
      // there. Example: 4 channels, first 1, count 5 give LastChannel 3.
      LastChannel = channelCount < 0 ? dib.ChannelCount - 1 : FirstChannel + channelCount - 1;

      if ( LastChannel >= dib.ChannelCount ) {
        LastChannel = dib.ChannelCount - 1;
      }

      ChannelTotal = dib.ChannelCount;

      if ( ( dib.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask ) == ImGearColorSpaceIDs.Gy && dib.BitDepth > 16 ) {
        UsesWideRange = true;
      }
      else{
        UsesWideRange = false;
      }

      PositiveMax     = new int[dib.ChannelCount];
      NegativeMin     = new int[dib.ChannelCount];
      PositiveMaxLong = new long[dib.ChannelCount];
      NegativeMinLong = new long[dib.ChannelCount];

      // Signed: (2^d − 1) / 2 and one below its negation, so d = 8 gives 127 and −128; unsigned:
      // 2^d − 1 and 0. These use dib.Signed directly, while IsSigned is set only for an
      // AlignedDib.
      for( int channel = 0; channel < dib.ChannelCount; channel++ ) {
        if ( dib.Signed ) {
          PositiveMax[ channel ]     = ( ( 1 << dib.ChannelDepths[ channel ] ) - 1 ) / 2;
          NegativeMin[ channel ]     = -PositiveMax[ channel ] - 1;
          PositiveMaxLong[ channel ] = ( ( 1L << dib.ChannelDepths[ channel ] ) - 1L ) / 2L;
          NegativeMinLong[ channel ] = -PositiveMaxLong[ channel ] - 1L;
        }
        else{
          PositiveMax[ channel ]     = ( 1 << dib.ChannelDepths[ channel ] ) - 1;
          NegativeMin[ channel ]     = 0;
          PositiveMaxLong[ channel ] = ( 1L << dib.ChannelDepths[ channel ] ) - 1L;
          NegativeMinLong[ channel ] = 0L;
        }
      }
    }
  }
}
