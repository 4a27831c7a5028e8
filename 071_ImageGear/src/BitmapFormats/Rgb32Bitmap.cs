/*
 * Describes a caller's buffer as 32-bit pixel rows of four bytes per pixel without writing any
 * header or palette. Only the size, stride and resolution fields are set, and WritePosition starts
 * at 4.
 */
namespace BitmapFormats{
    class Rgb32Bitmap : BitmapCodec.BmpWriter{

        public static readonly int[] ChannelDepths = new int[]{8, 8, 8, 8};

        public Rgb32Bitmap(int width, int height, byte[] buffer, int horizontalResolution, int verticalResolution){

            ImageWidth = width;

            ImageHeight = height;

            int bitDepth = 32;

            RowStride = (width * bitDepth + 31 & -32) >> 3;
            BytesPerPixel = 4;

            ImageDataBytes = RowStride * height;

            Buffer = buffer;

            WritePosition = 4;

            HorizontalPelsPerMeter = horizontalResolution;

            VerticalPelsPerMeter = verticalResolution;
        }
    }
}
