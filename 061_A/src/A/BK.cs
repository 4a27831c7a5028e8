using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Processing;

namespace A
{
    /// <summary>
    /// A rendered band or a drawing buffer as the WPF display takes it: M the bytes, V and W the width and height.
    /// A band rendered with its alpha (IS.F) holds blue, green, red and alpha rows; all others hold a whole
    /// bottom-up BMP image, whose pixel rows start at N.
    /// </summary>
    internal class BK
    {
        /// <summary>Bits in a byte.</summary>
        internal const int A = 8;

        private byte[] mData;
        private int mOffset;
        private int mWidth;
        private int mHeight;

        private BK(byte[] data, int width, int height)
        {
            mData = data;
            mWidth = width;
            mHeight = height;
        }

        /// <summary>An empty (black) BMP image of the size and depth; a depth up to 8 bits takes the palette.</summary>
        public BK(int width, int height, int bitDepth, ImGearRGBQuad[] palette, int resolutionX, int resolutionY)
        {
            int paletteSize = bitDepth <= 8 ? (1 << bitDepth) : 0;
            int pitch = (width * bitDepth + 31 & ~31) >> 3;
            mOffset = 54 + paletteSize * 4;
            mData = new byte[mOffset + pitch * height];
            mWidth = width;
            mHeight = height;
            Put(0, 0x4D42, 2);
            Put(2, mData.Length, 4);
            Put(10, mOffset, 4);
            Put(14, 40, 4);
            Put(18, width, 4);
            Put(22, height, 4);
            Put(26, 1, 2);
            Put(28, bitDepth, 2);
            Put(34, pitch * height, 4);
            // resolutions are given in dots per inch; the header keeps pixels per meter
            Put(38, (int)(resolutionX * 39.37 + 0.5), 4);
            Put(42, (int)(resolutionY * 39.37 + 0.5), 4);
            Put(46, paletteSize, 4);
            for (int i = 0; palette != null && i < paletteSize && i < palette.Length; i++)
            {
                mData[54 + i * 4] = (byte)palette[i].Blue;
                mData[54 + i * 4 + 1] = (byte)palette[i].Green;
                mData[54 + i * 4 + 2] = (byte)palette[i].Red;
            }
        }

        /// <summary>The raster page as a BMP image.</summary>
        public BK(ImGearRasterPage page)
        {
            Load(ImageGear.Formats.ImGearFileFormats.ExportPageToBitmap(page));
        }

        private void Load(Bitmap bitmap)
        {
            if (bitmap == null)
                return;
            using (bitmap)
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Bmp);
                mData = stream.ToArray();
                mWidth = bitmap.Width;
                mHeight = bitmap.Height;
                mOffset = mData[10] | mData[11] << 8 | mData[12] << 16 | mData[13] << 24;
            }
        }

        private void Put(int offset, int value, int count)
        {
            for (int i = 0; i < count; i++)
                mData[offset + i] = (byte)(value >> (8 * i));
        }

        public byte[] M
        {
            get { return mData; }
        }

        public int N
        {
            get { return mOffset; }
        }

        public int V
        {
            get { return mWidth; }
        }

        public int W
        {
            get { return mHeight; }
        }

        /// <summary>Whether nothing was rendered.</summary>
        public bool T()
        {
            return mData == null || mData.Length == 0;
        }

        /// <summary>The bits a rendered pixel takes (RasterBuffer.CalculateBitsPerPixel).</summary>
        public static int DB(ImGearColorSpace colorSpace, int[] channelDepths, ImGearInterpolationOptions options, ImageScaleMode scaleMode)
        {
            return RasterBuffer.CalculateBitsPerPixel(colorSpace, channelDepths, options, scaleMode);
        }

        internal static BK FromBitmap(Bitmap bitmap)
        {
            BK result = new BK(null, 0, 0);
            result.Load(bitmap);
            return result;
        }

        internal static BK FromBuffer(RasterBuffer buffer)
        {
            if (buffer == null)
                return null;
            return new BK(buffer.Data, buffer.Width, buffer.Height);
        }
    }

    /// <summary>
    /// The page display's band renderer as the WPF display calls it: E the band as a BMP image, F the band with its
    /// alpha (null for images without one). Both render the band the render state was built for (ImageRenderer).
    /// </summary>
    internal static class IS
    {
        public static BK E(ImageRenderer.RenderState state, ImGearLUT lut, ImGearMultichannelLUT rasterLut, IImGearRGBQuad background,
            ImGearDisplayChannels channels, ImGearColorProfile colorProfile)
        {
            return BK.FromBitmap(ImageRenderer.CreateBitmap(state, lut, rasterLut, background, channels, colorProfile));
        }

        public static BK F(ImageRenderer.RenderState state, ImGearLUT lut, ImGearMultichannelLUT rasterLut, ImGearDisplayChannels channels)
        {
            return BK.FromBuffer(ImageRenderer.CreateArtImage(state, lut, rasterLut, channels));
        }
    }
}
