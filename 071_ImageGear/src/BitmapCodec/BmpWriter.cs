/*
 * Builds an uncompressed BMP file image in one byte array. The constructor first computes the
 * padded row size. It then writes the 14-byte file header and the 40-byte info header
 * little-endian from offset 0, followed by a palette for depths under 24, and leaves the pixel
 * area at the end of the array untouched. Pixels are then placed either by callers, through
 * SeekToRow and the public Buffer and WritePosition, or by the page constructor, which copies an
 * ImageGear raster page row by row. Rows are stored bottom-up, so row 0 is the last stride of the
 * array. Static helpers decide whether a page can be written and how large a reusable buffer must
 * be.
 */
using System;
using ImageGear.Core;
using ImageGear.Processing;

namespace BitmapCodec{
    class BmpWriter{

        public static readonly int BitsPerByte = 8;

        /// <summary>
        /// All-zero entry used to pad the palette out to the count declared in the header.
        /// </summary>
        static private readonly ImGearRGBQuad EmptyQuad = default(ImGearRGBQuad);

        /// <summary>
        /// Depths below this get a palette of 1 &lt;&lt; bitDepth entries; 24 bits and above get
        /// none.
        /// </summary>
        static private readonly int PaletteBitDepthLimit = 24;

        /// <summary>
        /// Written as the first two bytes of the file, low byte first.
        /// </summary>
        static private readonly System.Int16 FileSignature = 19778;

        static private readonly int FileHeaderSize = 14;

        static private readonly int InfoHeaderSize = 40;

        static private readonly int PaletteEntrySize = 4;

        static private readonly System.Int16 PlaneCount = 1;

        /// <summary>
        /// Kept for the accessors below; the constructors also write the same values into the info
        /// header.
        /// </summary>
        protected int HorizontalPelsPerMeter, VerticalPelsPerMeter, ImageWidth, ImageHeight;
        /// <summary>
        /// Whole file image: headers, palette, then pixel rows. Callers may write pixels into it
        /// directly.
        /// </summary>
        public byte[] Buffer;
        /// <summary>
        /// WritePosition is the index of the next byte the Write helpers store. It starts at 0, so
        /// the headers land at the start of the array.
        /// </summary>
        public int WritePosition, BytesPerPixel;

        /// <summary>
        /// FileSize is header plus palette plus pixel bytes; RowStride is the byte length of one
        /// row, padded to a multiple of four.
        /// </summary>
        protected int FileSize, ImageDataBytes, RowStride;

        /// <summary>
        /// True when the pixel area has no bytes, as with a zero width or height or an instance
        /// made by the parameterless constructor.
        /// </summary>
        public bool IsEmpty(){
            return ImageDataBytes == 0;
        }
		
		public int ImageDataSize(){
			return ImageDataBytes;
		}

        public int Width(){
            return ImageWidth;
        }

        public int Height(){
            return ImageHeight;
        }

        public int HorizontalResolution(){
            return HorizontalPelsPerMeter;
        }

        public int VerticalResolution(){
            return VerticalPelsPerMeter;
        }

        /// <summary>
        /// Rows sit bottom-up at the end of the array. Example: at 8 bits, 3 by 3 gives stride 4
        /// and FileSize 1078 + 12 = 1090; row 0 gives 1086 and row 2 gives 1078, the data offset.
        /// </summary>
        public void SeekToRow(int row){
            WritePosition = FileSize - (row + 1) * RowStride;
        }
		
        /// <summary>
        /// Reads from the same bottom-up offset that SeekToRow uses; row.Length bytes are copied,
        /// which may be fewer than RowStride.
        /// </summary>
        public void CopyRowTo(byte[] row, int index){
            var offset = FileSize - (index + 1) * RowStride;
            Array.Copy(Buffer, offset, row, 0, row.Length);
        }

        /// <summary>
        /// Leaves every field zero and Buffer null, for subclasses that set the fields themselves.
        /// </summary>
        public BmpWriter() {
        }

        public BmpWriter(int width, int height, int bitDepth, ImageGear.Core.ImGearRGBQuad[] palette, int horizontalResolution, int verticalResolution) : this(width, height, bitDepth, palette, null, horizontalResolution, verticalResolution){
        }

        /// <summary>
        /// buffer may be null. A supplied buffer must hold at least FileSize bytes, and its start
        /// is overwritten by the headers and palette.
        /// </summary>
        public BmpWriter(int width, int height, int bitDepth, ImageGear.Core.ImGearRGBQuad[] palette, byte[] buffer, int horizontalResolution, int verticalResolution){
            // Bits per row are rounded up to a multiple of 32 and turned into bytes: width 5 at 24
            // bits gives 120 + 31 = 151, masked to 128, so 16 bytes.
            RowStride = (width * bitDepth + 31 & -32) >> 3;
            // Depths under 8 still count as one byte per pixel.
            BytesPerPixel = Math.Max(bitDepth >> 3, 1);
            ImageDataBytes = RowStride * height;

            // 8 bits gives 256 entries and a data offset of 14 + 40 + 1024 = 1078; 24 or 32 bits
            // gives 0 entries and an offset of 54.
            var paletteSize = bitDepth < PaletteBitDepthLimit ? 1 << bitDepth : 0;
            var dataOffset = FileHeaderSize + InfoHeaderSize + paletteSize * PaletteEntrySize;

            FileSize = dataOffset + ImageDataBytes;
            Buffer = buffer ?? new byte[FileSize];

            // Fields follow the BMP layout: signature, file size, reserved, pixel offset, then
            // info header size, dimensions, one plane, bit depth, compression 0, image size,
            // resolutions, colours used and colours important.
            WriteInt16(FileSignature);
            WriteInt32(FileSize);
            WriteInt32(0);
            WriteInt32(dataOffset);
            WriteInt32(InfoHeaderSize);
            WriteInt32(width);
            // A positive height marks the rows as stored bottom-up, which SeekToRow relies on.
            WriteInt32(height);
            ImageWidth = width;
            ImageHeight = height;
            WriteInt16(PlaneCount);
            WriteInt16((short)bitDepth);
            WriteInt32(0);
            WriteInt32(ImageDataBytes);
            WriteInt32(horizontalResolution);
            WriteInt32(verticalResolution);
            HorizontalPelsPerMeter = horizontalResolution;
            VerticalPelsPerMeter = verticalResolution;
            WriteInt32(paletteSize);
            WriteInt32(0);

            if (PaletteBitDepthLimit > bitDepth){
                int index;
                if (palette == null){
                    // With no palette given, a grey ramp filling the paletteSize slots is used.
                    palette = new ImageGear.Core.ImGearRGBQuad[paletteSize];
                    for (int j = 0; j < palette.Length; j++)
                    {
                        // With 256 slots, entry 128 becomes 128 * 255 / 255 = 128; with 2 slots,
                        // entry 1 becomes 255. Max keeps the divisor at least 1 when there is only
                        // one slot.
                        palette[j].Red = palette[j].Green = palette[j].Blue = (byte)(j * 255 / Math.Max(paletteSize - 1, 1));
                    }
                }
                // A caller's palette is written as given, each entry Blue, Green, Red, Reserved.
                for (index = 0; index < palette.Length; index++)
                {
                    WriteQuad(palette[index]);
                }
                // index already equals palette.Length, so this pads the rest with zero entries; a
                // 16-entry palette at 8 bits gets 240 of them.
                while (index++ < paletteSize)
                {
                    WriteQuad(EmptyQuad);
                }
            }
        }

        /// <summary>
        /// Accepts only grey, RGB or BGR pages whose every channel is 8 bits deep.
        /// </summary>
        public static bool IsSupportedPage(ImageGear.Core.ImGearPage page){
            ImageGear.Core.ImGearColorSpaceIDs value = page.DIB.ColorSpace.Value;
            if (value != ImageGear.Core.ImGearColorSpaceIDs.Gy && value != ImageGear.Core.ImGearColorSpaceIDs.RGB && value != ImageGear.Core.ImGearColorSpaceIDs.BGR){
                return false;
            }
            for (int index = 0; index < page.DIB.ChannelCount; index++){
                if (page.DIB.ChannelDepths[index] != 8){
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The chained constructor writes the header and palette, with both resolutions 0, before
        /// the page is checked. An unsupported page therefore leaves a full header with zeroed
        /// pixel bytes.
        /// </summary>
        public BmpWriter(ImageGear.Core.ImGearRasterPage page) : this(page.DIB.Width, page.DIB.Height, page.DIB.BitDepth, page.DIB.Palette, null, 0, 0){
            if (!IsSupportedPage(page)){
                return;
            }
            if (page.DIB.ChannelCount == 1){
                // The bottom source row maps to the first pixel byte. Rows are copied from the
                // last one upward while WritePosition moves forward one stride at a time.
                SeekToRow(page.DIB.Height - 1);
                for (int index = page.DIB.Height - 1; index >= 0; index--){
                    var arrayRef = page.DIB.GetRaster(index);
                    // RowStride bytes are copied, so each source raster must supply at least that
                    // many bytes from its offset.
                    Array.Copy(arrayRef.Content, arrayRef.Offset, Buffer, WritePosition, RowStride);
                    WritePosition += RowStride;
                }
            }else{
                for (int index = page.DIB.Height - 1; index >= 0; index--){
                    SeekToRow(index);
                    var arrayRef = page.DIB.GetRaster(index);
                    var content = (byte[])arrayRef.Content;
                    // Only Width * 3 bytes are written per row; the padding up to RowStride stays
                    // zero from the fresh allocation.
                    for (int index2 = 0; index2 < page.DIB.Width; index2++){
                        // RGB pixels are reversed and BGR pixels kept so each file pixel is B, G, R.
                        // This assumes 3 bytes per source pixel.
                        var isBgr = page.DIB.ColorSpace.Value == ImageGear.Core.ImGearColorSpaceIDs.BGR;
                        Buffer[WritePosition++] = content[arrayRef.Offset + (isBgr ? 0 : 2)];
                        Buffer[WritePosition++] = content[arrayRef.Offset + 1];
                        Buffer[WritePosition++] = content[arrayRef.Offset + (isBgr ? 2 : 0)];
                        arrayRef.Offset += 3;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses 24 bits for any space with colour, alpha, extra channels or depth over 8. It
        /// also chooses 24 for a non-grey space under FixedSizeAlt, or with a non-default alignment
        /// when deeper than 1 bit; everything else gets 8.
        /// </summary>
        public static int GetRequiredBitDepth(ImageGear.Core.ImGearColorSpace colorSpace, int[] channelDepths, ImGearInterpolationOptions options, Imaging.AlignMode alignMode){
            if (colorSpace.ColorChannelCount > 1 || colorSpace.ContainsAlpha || colorSpace.ContainsExtra || channelDepths[0] > 8 || (options.edgeMode == Imaging.ResizeMode.FixedSizeAlt && colorSpace.Value != ImageGear.Core.ImGearColorSpaceIDs.Gy) || (alignMode != Imaging.AlignMode.DefaultAlign && colorSpace.Value != ImageGear.Core.ImGearColorSpaceIDs.Gy && channelDepths[0] > 1)){
                return 24;
            }
            return 8;
        }

        public static byte[] EnsureBufferCapacity(byte[] buffer, int width, int height, ImageGear.Core.ImGearColorSpace colorSpace, int[] channelDepths, ImGearInterpolationOptions options, Imaging.AlignMode alignMode){
            var originalLength = buffer?.Length ?? 0;
            int bitDepth = GetRequiredBitDepth(colorSpace, channelDepths, options, alignMode);
            // Sized as in the constructor but always with a 256-entry palette, so the result is
            // enough for either 8 or 24 bits.
            var num = ((width * bitDepth + 31 & -32) >> 3) * height;
            var paletteSize = 256;
            var requiredSize = FileHeaderSize + InfoHeaderSize + paletteSize * PaletteEntrySize + num;
            // A large enough buffer, even a longer one, comes back unchanged; a null one counts as
            // length 0.
            if (requiredSize <= originalLength){
                return buffer;
            }
            // A new array gets 10 percent extra and none of the old contents. Width 100 and height
            // 10 at 8 bits need 1078 + 1000 = 2078 bytes and get 2285.
            return new byte[requiredSize + requiredSize / 10];
        }

        protected void WriteByte(byte value){
            Buffer[WritePosition++] = value;
        }

        /// <summary>
        /// Little-endian: the low byte comes first, and WritePosition advances past the bytes
        /// written.
        /// </summary>
        protected void WriteInt16(short value){
            Buffer[WritePosition++] = (byte)value;
            Buffer[WritePosition++] = (byte)(value >> 8);
        }

        protected void WriteInt32(int value){
            Buffer[WritePosition++] = (byte)value;
            Buffer[WritePosition++] = (byte)(value >> 8);
            Buffer[WritePosition++] = (byte)(value >> 16);
            Buffer[WritePosition++] = (byte)(value >> 24);
        }

        /// <summary>
        /// Palette entries are stored in Blue, Green, Red, Reserved order.
        /// </summary>
        protected void WriteQuad(ImageGear.Core.ImGearRGBQuad quad){
            Buffer[WritePosition++] = quad.Blue;
            Buffer[WritePosition++] = quad.Green;
            Buffer[WritePosition++] = quad.Red;
            Buffer[WritePosition++] = quad.Reserved;
        }
    }
}
