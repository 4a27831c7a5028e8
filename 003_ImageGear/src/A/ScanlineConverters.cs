namespace A {
    using System;
    using System.Collections.Generic;
    using ImageGear.Core;
    
    /// <summary>Base class for image converters.</summary>
    internal abstract class ScanlineConverter
    {

        /// <summary>Converts a scanline.</summary>
        public abstract void Convert(ImageGear.Core.ImGearPixelArray source, ImageGear.Core.ImGearPixelArray destination, uint width);

        /// <summary>Empty constructor. </summary>
        protected ScanlineConverter()
        {
        }

        /// <summary>Creates a converter from a media pixel format into image pixels.</summary>
        /// <param name="format">Simple pixel format to be used.</param>
        /// <param name="table">Pixel format table.</param>
        /// <returns>Image converter.</returns>
        public static ScanlineConverter FromMediaFormat(System.Windows.Media.PixelFormat format, PixelFormatTable table)
        {
            // This throws for an unsupported media format, so a converter is created only for
            // formats that have a table entry or a bit-depth fallback.
            ImagePixelFormat f = table.GetImageFormat(format);

            if (ConverterKind.ChannelSwap == GetConverterKind(format))
            {
                // The swap converter handles the media formats that store blue first. It exchanges
                // channels 0 and 2 of each pixel.
                return new RgbSwapConverter((uint)f.B, (uint)f.C);
            }
            else if (ConverterKind.SubByte == GetConverterKind(format))
            {
                // Sub-byte formats are unpacked to one byte per pixel, driven by the media
                // format's bits per pixel.
                return new BitUnpackConverter((uint)format.BitsPerPixel);
            }
            return new CopyConverter((uint)f.B, (uint)f.C);
        }

        /// <summary>Factory method, creates a converter from image pixels into a media pixel format.</summary>
        /// <param name="pixels">Image pixels.</param>
        /// <param name="table">Pixel format table.</param>
        /// <returns>Converter.</returns>
        public static ScanlineConverter FromImageFormat(ImagePixelFormat pixels, PixelFormatTable table)
        {
            // The converter kind is chosen from the unresolved pixels, while the channel counts
            // come from the resolved ones. The two can differ only in channel count.
            ImagePixelFormat a = table.ResolvePixels(pixels);
            ConverterKind af = GetConverterKind(table.GetMediaFormat(pixels));

            if (ConverterKind.ChannelSwap == af)
            {
                return new RgbSwapConverter((uint)a.B, (uint)a.C);
            }
            else if (ConverterKind.SubByte == af)
            {
                // The packer gets the channel bit depth (1, 2 or 4) as its bits per pixel. This
                // assumes a single channel per pixel.
                return new BitPackConverter((uint)pixels.C);
            }
            else if (pixels.B == a.B)
            {
                return new CopyConverter((uint)pixels.B, (uint)pixels.C);
            }
            // The channel counts differ after resolution, so the extra channels are copied across
            // up to the smaller count.
            return new ChannelExpandConverter((uint)pixels.B, (uint)a.B, (uint)pixels.C);
        }

        /// <summary>Returns aligned scanline size.</summary>
        /// <param name="bitsPerPixel">Bits per pixel in a line.</param>
        /// <param name="width">Line width.</param>
        /// <returns>Scanline size.</returns>
        internal static uint GetAlignedScanlineSize(uint bitsPerPixel, uint width)
        {
            // This rounds the bit count up to a multiple of 32, then converts it to bytes. For
            // example, width 10 at 1 bit gives 10 bits, rounded to 32, which is 4 bytes.
            return (uint)(((width * bitsPerPixel) + 31) & 0xffffffffffffffe0) >> 3;
        }

        /// <summary>Returns converter kind by pixel format.</summary>
        /// <param name="format">Target format.</param>
        /// <returns>Converter kind.</returns>
        private static ConverterKind GetConverterKind(System.Windows.Media.PixelFormat format)
        {
            if (System.Windows.Media.PixelFormats.Bgr24 == format ||
                System.Windows.Media.PixelFormats.Bgra32 == format ||
                System.Windows.Media.PixelFormats.Pbgra32 == format)
            {
                return ConverterKind.ChannelSwap;
            }
            else if (System.Windows.Media.PixelFormats.BlackWhite == format ||
                System.Windows.Media.PixelFormats.Indexed1 == format ||
                System.Windows.Media.PixelFormats.Indexed2 == format ||
                System.Windows.Media.PixelFormats.Indexed4 == format ||
                System.Windows.Media.PixelFormats.Gray2 == format ||
                System.Windows.Media.PixelFormats.Gray4 == format)
            {
                return ConverterKind.SubByte;
            }
            return ConverterKind.Plain;
        }

        /// <summary>Converter enumeration.</summary>
        private enum ConverterKind
        {
            Plain,
            ChannelSwap,
            SubByte,
        }
    }
    
    /// <summary>Raw copy converter. </summary>
    internal class CopyConverter : ScanlineConverter
    {
        
        /// <summary>Number of bits in a pixel. </summary>
        private uint bitsPerPixel;

        /// <summary>Constructor. </summary>
        public CopyConverter(uint channels, uint bitDepth)
        {
            this.bitsPerPixel = channels * bitDepth;
        }

        /// <summary>Destructor.</summary>
        ~CopyConverter()
        {
        }

        /// <summary>Performs scanline conversion by copying the source pixels.</summary>
        public override void Convert(
            ImageGear.Core.ImGearPixelArray source,
            ImageGear.Core.ImGearPixelArray destination, uint width)
        {
            // The whole backing buffer is copied as is. The destination buffer must be at least as
            // large as the source.
            source.A.CopyTo(destination.A,0);
        }
    }
    
    /// <summary>Converter for RGB/BGR swap with no width padding. </summary>
    internal class RgbSwapConverter : ScanlineConverter
    {
        
        /// <summary>Channel bit depth. </summary>
        private uint bitDepth;

        /// <summary>Number of channels in a pixel.</summary>
        private uint channelCount;

        /// <summary>Temporal image pixels container.</summary>
        private ImageGear.Core.ImGearPixelArray buffer;

        /// <summary>Converter constructor.</summary>
        /// <param name="channelCount">Number of channels in a pixel.</param>
        /// <param name="bitDepth">Channel bit depth.</param>
        public RgbSwapConverter(uint channelCount, uint bitDepth)
        {
            this.channelCount = channelCount;
            this.bitDepth = bitDepth;
        }

        /// <summary>Converter destructor.</summary>
        ~RgbSwapConverter()
        {
        }

        /// <summary>Performs the image scanline conversion.</summary>
        public override void Convert(
            ImageGear.Core.ImGearPixelArray source,
            ImageGear.Core.ImGearPixelArray destination, uint width)
        {
// A fresh buffer is built for each call, sized to the given width.
PrepareScanline(width);
            source.A.CopyTo(this.buffer.A, 0);
SwapRedAndBlue(width);
            this.buffer.A.CopyTo(destination.A, 0);
        }

        /// <summary>Prepare a scanline.</summary>
        /// <param name="width">Scanline width.</param>
        private void PrepareScanline(uint width)
        {
            this.buffer = new ImGearPixelArray((int)width, (int)this.channelCount, (int)this.bitDepth);
        }

        /// <summary>Swaps RGB data in the temporal image pixel buffer.</summary>
        /// <param name="width">Image width.</param>
		private void SwapRedAndBlue(uint width)
		{
			{
				int iTemp;
			long iWidth = width;
				for (int i = 0; i < iWidth; i++)
				{
					// Only channels 0 and 2 are exchanged. Alpha in channel 3 keeps its place,
					// which is why the same converter serves both Bgr24 and Bgra32.
					iTemp = this.buffer [i, 0];
					this.buffer [i, 0] = this.buffer [i, 2];
					this.buffer [i, 2] = iTemp;
				}
			};
		}
    }
    
    /// <summary>Converter class for expanding pixel channels.</summary>
    internal class ChannelExpandConverter : ScanlineConverter
    {
        
        /// <summary>Source pixel size in bits. </summary>
        private uint sourceBits;

        /// <summary>Destination pixel size in bits. </summary>
        private uint destinationBits;

        /// <summary>Channel bit depth.</summary>
        private uint bitDepth;

        /// <summary>Temporal source pixels container. </summary>
        private ImageGear.Core.ImGearPixelArray source;

        /// <summary>Temporal destination pixels container. </summary>
        private ImageGear.Core.ImGearPixelArray destination;

        /// <summary>Converter constructor.</summary>
        /// <param name="sourceChannels">Number of source channels.</param>
        /// <param name="destinationChannels">Number of destination channels.</param>
        /// <param name="bitDepth">Channel bit depth.</param>
        public ChannelExpandConverter(uint sourceChannels, uint destinationChannels, uint bitDepth)
        {
          this.sourceBits = sourceChannels * bitDepth;

          this.destinationBits = destinationChannels * bitDepth;

          this.bitDepth = bitDepth;
        }

        /// <summary>Converter destructor.</summary>
        ~ChannelExpandConverter()
        {
        }

        /// <summary>Performs scanline conversion. </summary>
        /// <param name="aSource">Source image scanline.</param>
        /// <param name="aDestination">Destination image scanline.</param>
        /// <param name="aWidth">Number of pixels to be converted.</param>
        public override void Convert(
           ImageGear.Core.ImGearPixelArray aSource,
            ImageGear.Core.ImGearPixelArray aDestination, uint aWidth)
        {
PrepareScanline(aWidth);
            aSource.A.CopyTo(source.A, 0);
ExpandScanline(aWidth);
            destination.A.CopyTo(aDestination.A, 0);
        }

        /// <summary>Prepare a scanline. </summary>
        /// <param name="width">Scanline width.</param>
        private void PrepareScanline(uint width)
        {
            this.source = new ImGearPixelArray((int)width, (int)(this.sourceBits / this.bitDepth), (int)bitDepth);
            this.destination = new ImGearPixelArray((int)width, (int)(this.destinationBits / this.bitDepth), (int)(this.bitDepth));
        }

        /// <summary> Expands a scanline. </summary>
        /// <param name="width">Scanline width (number of pixels).</param>
		private void ExpandScanline(uint width)
		{
			// These shifts give bytes per pixel, not channel counts. For example, 3 channels of 8
			// bits gives 3. Indices past the channel count would only be valid at 8 bits per
			// channel.
			uint Dst = this.destinationBits >> 3;
			uint Src = this.sourceBits >> 3;
			uint to = Math.Min (Dst, Src);
			// Destination channels beyond the shared count keep the value given by the new buffer.
			for (int j = 0; j < width; j++)
			{
				for (int i = 0; i < to; i++)
				{
					this.destination [j, i] = this.source [j, i];
				}
			}
		}
    }
    
    /// <summary>Binary/GrayScale/Indexed convertor to byte array format.</summary>
    internal class BitUnpackConverter : ScanlineConverter
    {
        
        /// <summary>Bits per pixel value of the packed pixel format. </summary>
        private uint bitsPerPixel;

        /// <summary>Temporal packed pixels container. </summary>
        ImGearPixelArray packed;

        /// <summary>Temporal image pixels container. </summary>
        ImGearPixelArray unpacked;

        /// <summary>Constructor.</summary>
        public BitUnpackConverter(uint bitsPerPixel)
        {
this.bitsPerPixel = bitsPerPixel;
        }

        /// <summary>Destructor.</summary>
        ~BitUnpackConverter()
        {
        }

        /// <summary> Performs scanline conversion. </summary>
        public override void Convert(
          ImGearPixelArray source,
          ImGearPixelArray destination, uint width)
        {
PrepareScanline(width);
            source.A.CopyTo(packed.A,0);
UnpackScanline(width);
            unpacked.A.CopyTo(destination.A,0);
        }

        /// <summary>Prepare a scanline.</summary>
        /// <param name="width">Scanline width in pixels.</param>
        private void PrepareScanline(uint width)
        {
            // Both buffers hold one byte per pixel, so the packed buffer has room for more bytes
            // than the packed data needs.
            this.packed = new ImGearPixelArray((int)width, 1, 8);
            this.unpacked = new ImGearPixelArray((int)width, 1, 8);
        }

        /// <summary>Expands a scanline.</summary>
        /// <param name="width">Scanline width (number of pixels).</param>
		private void UnpackScanline(uint width)
		{
			if (bitsPerPixel == 1)
			{
				// Each packed byte holds 8 pixels, with the most significant bit first. When the
				// width is not a multiple of 8, the last byte also writes up to 7 padding entries
				// past the width. For example, width 10 writes indices 0 to 15.
				uint iLimit = (uint)Math.Ceiling (width / 8.0F);
				for (int i = 0; i < iLimit; i++)
				{
					byte bSrc = (byte)this.packed [i, 0];
					for (int j = 0; j < 8; j++)
					{
						// The source is taken from the least significant bit upward, so j = 0
						// lands in the last slot of the group of 8.
						this.unpacked [i * 8 + 7 - j, 0] = (bSrc % 2 == 1) ? (1) : (0);
						bSrc >>= 1;
					}
				}
			}
			else if (bitsPerPixel == 2)
			{
				uint iLimit = (uint)Math.Ceiling (width / 4.0F);
				for (int i = 0; i < iLimit; i++)
				{
					byte bSrc = (byte)this.packed [i, 0];
					// Four pixels per byte, with the first pixel in the top two bits.
					this.unpacked [i * 4 + 3, 0] = (byte)(bSrc & 3);
					this.unpacked [i * 4 + 2, 0] = (byte)((bSrc & 12) >> 2);
					this.unpacked [i * 4 + 1, 0] = (byte)((bSrc & 48) >> 4);
					this.unpacked [i * 4, 0]   = (byte)((bSrc & 192) >> 6);
				}
			}
			else if (bitsPerPixel == 4)
			{
				uint iLimit = (uint)Math.Ceiling (width / 2.0F);
				for (int i = 0; i < iLimit; i++)
				{
					byte bSrc = (byte)this.packed [i, 0];
					// Two pixels per byte, with the first pixel in the high nibble.
					this.unpacked [i * 2 + 1, 0] = (byte)(bSrc & 15);
					this.unpacked [i * 2, 0] = (byte)((bSrc & 240) >> 4);
				}
			}
		}
    }
    
    /// <summary>Converter from byte array pixel formats into Binary/GrayScale/Indexed pixel formats.</summary>
    internal class BitPackConverter : ScanlineConverter
    {

        /// <summary>Image bit depth value for the converter.</summary>
        private uint bitsPerPixel;

        /// <summary>Temporal unpacked pixels container. </summary>
        ImGearPixelArray unpacked;

        /// <summary>Temporal image pixels container. </summary>
        ImGearPixelArray packed;

        /// <summary>Converter constructor.</summary>
        /// <param name="bitsPerPixel">Image bit depth value.</param>
        public BitPackConverter(uint bitsPerPixel)
        {
            this.bitsPerPixel = bitsPerPixel;
        }

        /// <summary>Converter destructor.</summary>
        ~BitPackConverter()
        {
        }

        /// <summary>Performs the image scanline conversion.</summary>
        /// <param name="source">Source image scanline.</param>
        /// <param name="destination">Destination image scanline.</param>
        /// <param name="width">Number of pixels to be converted.</param>
        public override void Convert(
            ImageGear.Core.ImGearPixelArray source,
            ImageGear.Core.ImGearPixelArray destination,
            uint width)
        {
this.PrepareScanline(width);
    source.A.CopyTo(unpacked.A,0);
this.PackScanline(width);
    packed.A.CopyTo(destination.A,0);
        }

        /// <summary>Prepare a scanline.</summary>
        /// <param name="width">Scanline width.</param>
        private void PrepareScanline(uint width)
        {
            // The packed buffer has one byte per entry, and its length is the 32-bit-aligned byte
            // count of the packed line.
            uint ImgWidth = ScanlineConverter.GetAlignedScanlineSize (this.bitsPerPixel, width);

            this.unpacked = new ImGearPixelArray((int)width, 1, 8);
            this.packed = new ImGearPixelArray((int)ImgWidth, 1, 8);
        }

        /// <summary>Converts BPP/GRAY/INDEX images from array of bytes format.</summary>
        /// <param name="width">Scanline width.</param>
		private void PackScanline(uint width)
		{
			// bSize is the number of packed bytes needed. For example, width 10 at 2 bits gives
			// ceil(20 / 8) = 3.
			int bSize = (int)Math.Ceiling (width * (float)this.bitsPerPixel / 8.0F);
			if (bitsPerPixel == 1)
			{
				byte bMask = (byte) 0x80;
				byte bAlign = 0x00;
				for (int i = 0; i < width; i++)
				{
					// Any nonzero value becomes a set bit.
					if (this.unpacked [i, 0] > 0)
					{
						bAlign |= bMask;
					}
					// At the last pixel, the index is moved to the end of its byte and the mask is
					// forced to 1, so a partial final byte is still written. The skipped low bits
					// stay 0. This advance also ends the loop.
					if (i == (width - 1))
					{
						i += (7 - (i % 8));
						bMask = (byte) 0x01;
					}

					if (bMask == 0x01)
					{
						// The byte is written when its lowest bit has been filled, at index i / 8,
						// and the mask then starts again at the top bit.
						int iShift = (i / 8);
						this.packed [iShift, 0] = bAlign;
						bMask = (byte) 0x80;
						bAlign = 0x00;
					}
					else
					{
						bMask /= (byte) 0x2;
					}
				}
			}
			else if (bitsPerPixel == 2)
			{
				for (int i = 0; i < bSize; i++)
				{
					// This reads whole groups of 4, so a width that is not a multiple of 4 reads
					// unpacked entries past the width.
					this.packed [i, 0] = (byte) ( 
						this.unpacked [i * 4 + 3, 0] |
						(this.unpacked [i * 4 + 2, 0] << 2) |
						(this.unpacked [i * 4 + 1, 0] << 4) |
						(this.unpacked [i * 4, 0] << 6)
						);
				}
			}
			else if (bitsPerPixel == 4)
			{
				for (int i = 0; i < bSize; i++)
				{
					// The first pixel goes into the high nibble, the reverse of the unpack order.
					this.packed [i, 0] = (byte) ( this.unpacked [i * 2 + 1, 0] | (this.unpacked [i * 2, 0] << 4) );
				}
			}
		}
    }
}
