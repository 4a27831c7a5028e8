/*
 * Fixes the BMP writer at 24 bits with no palette, so pixel data starts at byte 54 and rows hold
 * three bytes per pixel padded to four.
 */
namespace BitmapFormats{
    class Rgb24Bitmap : BitmapCodec.BmpWriter{
        public static readonly int[] ChannelDepths = new int[]{8, 8, 8};

        public Rgb24Bitmap(int width, int height, int horizontalResolution, int verticalResolution): base(width, height, 24, null, null, horizontalResolution, verticalResolution){
        }

        public Rgb24Bitmap(int width, int height, byte[] buffer, int horizontalResolution, int verticalResolution): base(width, height, 24, null, buffer, horizontalResolution, verticalResolution){
        }
    }
}
