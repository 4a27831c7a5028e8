/*
 * Fixes the BMP writer at 8 bits per pixel. The file gets a 256-entry palette, the grey ramp when
 * none is given, and one byte per pixel in rows padded to four bytes.
 */
namespace BitmapFormats{
    class Gray8Bitmap : BitmapCodec.BmpWriter{

        public static readonly int[] ChannelDepths = new int[]{8};

        public Gray8Bitmap(int width, int height, ImageGear.Core.ImGearRGBQuad[] palette, int horizontalResolution, int verticalResolution): base(width, height, 8, palette, null, horizontalResolution, verticalResolution){

        }

        public Gray8Bitmap(int width, int height, ImageGear.Core.ImGearRGBQuad[] palette, byte[] buffer, int horizontalResolution, int verticalResolution): base(width, height, 8, palette, buffer, horizontalResolution, verticalResolution){
        }
    }
}
