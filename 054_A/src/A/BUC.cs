/*
 * Converts one PDF page image into a base64 payload plus placement data. After construction, N
 * derives Rectangle and Transform from the image attributes and stores any soft or position mask
 * into Mask. It then either reuses an entry that context.N already holds for the image or produces
 * new data: the raw encoded stream for CCITT fax, a TIFF re-save for JPEG 2000, or a rasterized
 * page saved as PSD or TIFF. HasFilter sets the ASCII-encoding flags that the store methods read,
 * and each store method leaves its result in ImageDataBase64 and ImageType for the end of N.
 */
using System;
using System.IO;
using System.Linq;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Processing;

namespace A
{
    internal class BUC
    {
        private readonly ImGearDoublePoint[] emptyPoints = new ImGearDoublePoint[0];
        private ImGearPDEImage image;
        private XTC transformer;
        private NTC colorConverter;
        private YPC context;
        /// <summary>
        /// Set by HasFilter when the first of two filters is ASCII85Decode; StoreEncodedData and
        /// StoreJpeg2000AsFax then strip that text layer with ZTC.D.
        /// </summary>
        private bool isAscii85Encoded;
        /// <summary>
        /// Set by HasFilter for a leading ASCIIHexDecode filter; the text layer is then removed
        /// with AUC.A.
        /// </summary>
        private bool isAsciiHexEncoded;
        private ImGearDoubleRectangle rectangle;

        private string imageType;
        private string transform;
        private string imageDataId;
        private string imageDataBase64;
        private YTC mask;
        public ImGearDoubleRectangle Rectangle { get { return rectangle; } set { rectangle = value; } }
        public string ImageType { get { return imageType; } internal set { imageType = value; } }
        public string Transform { get { return transform; } internal set { transform = value; } }
        public string ImageDataId { get { return imageDataId; } internal set { imageDataId = value; } }
        private string ImageDataBase64 { get { return imageDataBase64; } set { imageDataBase64 = value; } }
        public YTC Mask { get { return mask; } internal set { mask = value; } }

        public BUC(ImGearPDEImage image, XTC transformer, YPC context) {
            this.transformer = transformer;
            this.colorConverter = context.A.B;

            this.image = image;
            this.context = context;
            Mask = null;
        }

        /// <summary>
        /// Populates the public properties from the wrapped image. Since action stays empty
        /// whenever the image carries the MASK flag, a mask image always ends with an empty
        /// ImageDataId.
        /// </summary>
        public void N() {
            var attributes = image.GetAttributes();

            // Sized from the sample dimensions; SaveRaster and the mask branch below read its
            // width and height.
            Rectangle = new ImGearDoubleRectangle(attributes.Width, attributes.Height);

            double[,] matrix = transformer.S();

            // The matrix from transformer.S passes through four XTC calls in a fixed order: the
            // reciprocal width and height, then +Height/2, then (1, -1), then -Height/2. For a 200
            // x 100 image the arguments are 0.005, 0.01, 50, 1, -1 and -50.
            matrix = XTC.N(matrix, (1.0/attributes.Width), (1.0/attributes.Height), true);
            matrix = XTC.O(matrix, 0, attributes.Height/2, true);
            matrix = XTC.N(matrix, 1, -1, true);
            matrix = XTC.O(matrix, 0, -attributes.Height/2, true);

            Transform = LUC.SB(matrix);

            bool isMask = false, isExternal = false, isIdentical = false;

            if ((attributes.Flags & ImGearPDEImageAttrFlags.MASK) > 0)
                isMask = true;

            // isExternal is true when the EXTERNAL flag is clear, and it sends the image down the
            // ToImGearPage branch below.
            if ((attributes.Flags & ImGearPDEImageAttrFlags.EXTERNAL) == 0)
                isExternal = true;

            // Both calls may set Mask. The position mask runs second, so when both exist its
            // result replaces the soft mask's.
            ProcessSoftMask(attributes);
            ProcessPositionMask(attributes);

            if ((attributes.Flags & ImGearPDEImageAttrFlags.MASKED_BY_COLOR) > 0)
                isIdentical = true;

            bool processImageData = true;

            // Data generation is skipped only for a plain image (no mask flag, no color-key mask,
            // no position mask, no soft mask) that context.N.C already returns an entry for; its
            // id is then taken at the end of N.
            if (!isMask && !isIdentical) {
                if ((attributes.Flags & ImGearPDEImageAttrFlags.MASKED_BY_POSITION) == 0) {
                    if (!image.HasSoftMask) {
                        if(IsAlreadyStored(image))
                            processImageData = false;
                    }
                }
            }

            if (processImageData) {
                // The encoded-data paths apply only to images that are neither masks nor
                // color-keyed. CCITT data is stored still encoded, JPEG 2000 is re-saved as TIFF
                // only when the TIFF format filter is registered, and everything else is
                // rasterized.
                if (IsCcittFax() && !isMask && !isIdentical) {
                    StoreEncodedData("Fax");
                }
                else if (ImGearFileFormats.Filters.Contains(ImGearFormats.TIFF) && IsJpeg2000() && !isMask && !isIdentical) {
                    StoreJpeg2000AsFax();
                }
                else {
                    ImGearPage page = null;

                    // CCITTFaxDecode/DCTDecode can/can't have Indexed Color Space according to PDF spec - error text will be returned in this case
                    // Workaround IdentityDecode
                    if ((!isMask && image.GetColorSpace().Name.String == "Device.Indexed") || isExternal) {
                        // Masks reaching this branch get white as the color argument; other images
                        // get a default ImGearRGBQuad.
                        ImGearRGBQuad color = new ImGearRGBQuad();

                        if (isMask)
                            color = new ImGearRGBQuad(0xff, 0xff, 0xff);

                        page = image.ToImGearPage(color);
                    }
                    else {
                        page = image.ToBitmap();

                        if (isMask) {
                            if (page != null) {
                                var palette = page.DIB.Palette;

                                // Only two-entry palettes without existing transparency are
                                // adjusted. For example, [white, black] gives blackIndex 1 and a
                                // black transparent color. [black, white] gives blackIndex 0, and
                                // that entry is replaced with opaque mid-gray 0x80, which becomes
                                // the transparent color.
                                if (palette.Length == 2 && page.Transparency == null) {
                                    ImGearRGBQuad white = new ImGearRGBQuad(0xff, 0xff, 0xff);

                                    var whiteIsFirst = true;
                                    if (!(palette[0].Red == white.Red && palette[0].Green == white.Green &&
                                          palette[0].Blue == white.Blue)) {
                                        whiteIsFirst = false;
                                    }

                                    // The problem is that not all files have palette info in tif file, and white color can appear first in palette, when in reality it should be last.
                                    int blackIndex = whiteIsFirst ? 1 : 0;

                                    var display = palette[blackIndex];

                                    if (palette[0].Red == 0 && palette[0].Green == 0 && palette[0].Blue == 0 &&
                                        palette[1].Red == 255 && palette[1].Green == 255 && palette[1].Blue == 255) {
                                        display = new ImGearRGBQuad(0x80, 0x80, 0x80, 0xff);
                                        page.DIB.Palette[blackIndex] = display;
                                    }

                                    page.Transparency = new ImGearTransparency(display.Red, display.Green, display.Blue);
                                }
                            }
                        }
                    }

                    if (page != null) {
                        // Color-key masking is applied before the page is encoded below.
                        if (isIdentical)
                            page = ApplyColorMask(page);

                        using (var temp = new MemoryStream()) {
                            // The TIFF path needs a CCITT filter plus HasCompressedFilter's checks
                            // (multi-channel, no palette, at least 8 bits). Masks and color-keyed
                            // images always go to SaveRaster.
                            if (!isMask && !isIdentical && HasCompressedFilter(page) && IsCcittFax()) {
                                // TIFF G4 compression...
                                SaveFax(page, temp);
                            }
                            else {
                                if (isMask) {
                                    // workaround SelectDevice bug
                                    if (page.DIB.BitDepth == 1) {
                                        // For a 1-bit mask, the palette is forced to white then
                                        // black, and the transparency display color to (1, 1, 1),
                                        // before saving.
                                        page.DIB.Palette = new[] {new ImGearRGBQuad(0xff, 0xff, 0xff, 0x00), new ImGearRGBQuad(0x00, 0x00, 0x00, 0x00)};
                                        page.Transparency.DisplayColor = new ImGearRGBQuad(0x01, 0x01, 0x01, 0x00);
                                    }
                                }

                                SaveRaster(page, temp);
                            }

                            // ImageDataBase64 stays unset when neither path produced a page; for
                            // masks the check below then leaves Mask as the mask helpers set it.
                            ImageDataBase64 = Convert.ToBase64String(temp.ToArray());
                        }
                    }
                }
            }

            var action = string.Empty;
            if (processImageData) {
                if (isMask) {
                    if (ImageDataBase64 != null) {
                        // A mask image's own data replaces any Mask built by the soft or position
                        // mask helpers. Width and height are rounded, so 99.6 becomes 100.
                        Mask = new YTC();
                        Mask.ImageBase64 = ImageDataBase64;
                        Mask.Width = (int) Math.Round(Rectangle.Width);
                        Mask.Height = (int) Math.Round(Rectangle.Height);
                    }
                }
                else {
                    // New data is passed to context.N.D along with its type and size, and the C of
                    // the returned entry becomes ImageDataId.
                    action = context.N.D(image, ImageDataBase64, ImageType, Rectangle.Width, Rectangle.Height).C;
                }
            }
            else {
                // For a reused image, the existing entry's C is taken without encoding anything.
                action = context.N.C(image).C;
            }

            ImageDataId = action;
        }

        /// <summary>
        /// A non-null result from context.N.C means an entry for the image already exists; N later
        /// calls the same lookup to read its id.
        /// </summary>
        private bool IsAlreadyStored(ImGearPDEImage pdeImage) {
            return context.N.C(pdeImage) != null;
        }

        private void SaveRaster(ImGearPage page, MemoryStream stream) {
            ImageType = "RASTER";

            var saveOptions = new ImGearSaveOptions();
            // workaround for ConvertCopyDIB bug - when image is smaller than 8x8, its embedded so large that apphotoshop dies. See BT 73076
            var area = Math.Abs(Rectangle.Width * Rectangle.Height);
            // Rectangle holds the sample size, so a 7 x 9 image (area 63) is saved without an
            // embedded color profile, while an 8 x 8 image keeps it.
            if (area < 64)
                saveOptions.EmbedColorProfile = false;
            
            ImGearFileFormats.I(page, stream, 0, ImGearSavingModes.CREATE_OR_OVERWRITE, ImGearSavingFormats.PSD, saveOptions);
        }

        private void SaveFax(ImGearPage page, MemoryStream stream) {
            ImageType = "Fax";
            ImGearFileFormats.I(page, stream, 0, ImGearSavingModes.CREATE_OR_OVERWRITE, ImGearSavingFormats.TIFF);
        }

        private void ProcessPositionMask(ImGearPDEImageAttrs attributes) {
            // The mask stream comes from image.PK and is disposed after CreateStencilMask. The
            // stored mask takes the base image's width and height, not the stream's.
            if ((attributes.Flags & ImGearPDEImageAttrFlags.MASKED_BY_POSITION) > 0) {
                using (var maskStream = image.PK())
                {
                    var page = CreateStencilMask(maskStream);
                    StoreMask(page, attributes.Width, attributes.Height);
                }
            }
        }

        private void ProcessSoftMask(ImGearPDEImageAttrs attributes) {
            // The soft mask is itself a PDF image and is converted to a page by T before being
            // stored.
            if (image.HasSoftMask) {
                using (var softMask = image.GetSoftMask()) {
                    var clip = T(softMask);
                    StoreMask(clip, attributes.Width, attributes.Height);
                }
            }
        }

        /// <summary>
        /// Builds a page from a PDF image's sample data through ImGearPDEImage.UK; ProcessSoftMask
        /// calls it. For stencil masks the color space is dropped, which makes the component count
        /// 1 and leaves the color table null.
        /// </summary>
        internal ImGearPage T(ImGearPDEImage pdeImage) {
            bool isMask = false;

            var colorSpace = pdeImage.GetColorSpace();

            var attributes = pdeImage.GetAttributes();

            // If this is a stencil mask, it paints using the current color.
            if ((attributes.Flags & ImGearPDEImageAttrFlags.MASK) > 0) {
                if (colorSpace != null)
                    colorSpace.Dispose();
                colorSpace = null;
                isMask = true;
            }

            int[] decode = null;
            // Decode values are passed on only when the DECODE flag is set.
            if ((attributes.Flags & ImGearPDEImageAttrFlags.DECODE) > 0) {
                decode = attributes.Decode;
            }

            pdeImage.GetFilterArray();

            byte[] colorTable = null;

            if (colorSpace != null) {
                // A color table is read only for indexed color spaces; other spaces pass null.
                if (colorSpace.Name.String == "Device.Indexed") {
                    colorTable = colorSpace.GetCTable();
                }
            }

            var buffer = pdeImage.GetData();
            var colorComponents = colorSpace != null ? colorSpace.ColorComponents : 1;
            var channels = colorComponents;
            var attributesBitsPerComponent = attributes.BitsPerComponent;
            // 1-bit gray data is expanded to one byte per pixel before building the page.
            if (attributesBitsPerComponent == 1 && colorComponents == 1) {
                buffer = ExpandOneBitData(buffer, attributes, decode);
                attributesBitsPerComponent = 8;
            }

            ImGearPage ret = ImGearPDEImage.UK(attributes.Width, attributes.Height, colorComponents, channels, attributesBitsPerComponent, buffer, colorTable, decode, isMask,default(ImGearRGBQuad));

            if (colorSpace != null) {
                // Free the colorspace handle.
                colorSpace.Dispose();
            }

            return ret;
        }

        /// <summary>
        /// Unpacks 1-bit rows into one byte per pixel; rows are padded to whole bytes, with the
        /// leftmost pixel in the high bit. With no decode array, a set bit becomes 255 and a clear
        /// bit 0. With one, decode[0] and decode[1] are rounded to integers and multiplied by 255,
        /// so a pair meaning 1 and 0 inverts the output.
        /// </summary>
        private byte[] ExpandOneBitData(byte[] data, ImGearPDEImageAttrs attributes, int[] decode) {
            if (attributes.BitsPerComponent == 1) {
                int oneValue = 1;
                int zeroValue = 0;

                if (decode != null) {
                    oneValue = ImGearPDF.FixedRoundToInt(decode[1]);
                    zeroValue = ImGearPDF.FixedRoundToInt(decode[0]);
                }

                zeroValue *= 255;
                oneValue *= 255;

                int w = attributes.Width;
                int h = attributes.Height;

                // Sizes are checked before allocation. Negative sizes, data shorter than the
                // padded rows, or more than int.MaxValue pixels all throw InvalidDataException,
                // and the last check also keeps y * w below from overflowing.
                if (w < 0 || h < 0) {
                    throw new InvalidDataException("Image dimensions are out of range.");
                }

                // For example, w = 10 gives lineBytes = (10 + 7) / 8 = 2, so a 10 x 3 image needs
                // at least 6 bytes.
                long lineBytes = ((long)w + 7) / 8;
                if (data == null || (long)data.Length < lineBytes * h) {
                    throw new InvalidDataException("Image data is shorter than its dimensions require.");
                }

                long pixelCount = (long)w * h;
                if (pixelCount > int.MaxValue) {
                    throw new InvalidDataException("Image dimensions are out of range.");
                }

                byte[] temp = new byte[pixelCount];

                int i = 0; // Pointer into data
                int j = (int)lineBytes; // Number of bytes in a line

                for (int y = 0; y < h; y++) {
                    int xy = (y * w);

                    for (int x = 0; x < w; x++) {
                        // Pixel x = 9 reads byte 1 of the row (9 / 8) and bit 6 (7 - 9 % 8), that
                        // is, mask 0x40.
                        int quot = (x / 8);
                        int rem = (7 - (x % 8));

                        temp[xy + x] = (byte)((data[i + quot] & (1 << rem)) > 0 ? oneValue : zeroValue); 
                    }

                    // The index advances by the padded row length, not by w / 8, so the spare bits
                    // at the end of each row are skipped.
                    i += j;
                }

                return temp;
            }

            return data;
        }

        private ImGearRGBQuad GetFillColor() {
            ImGearRGBQuad color = new ImGearRGBQuad();

            if (image.HasGState) {
                using (var test = image.GetGState()) {
                    if (test.StrokeColorSpec != null) {
                        var fillColorSpace = test.FillColorSpec;
                        var hex = colorConverter.L(fillColorSpace);

                        color.Red = byte.Parse(hex.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
                        color.Green = byte.Parse(hex.Substring(3, 2), System.Globalization.NumberStyles.HexNumber);
                        color.Blue = byte.Parse(hex.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);
                    }
                }
            }

            return color;
        }

        private void StoreEncodedData(string type) {
            // The byte count to read is the dictionary's Length entry for XObjects when it is an
            // integer, else DataLength; for other images it is EncodedLength.
            int length = image.DataLength;

            if (image.IsXObject) {
                // temporary workaround - this returns wrong value within an XObject for existing reference file #9
                var atom = new ImGearPDFAtom("Length");
                using (var dict = image.GetDictionary()) {
                    if (dict.Known(atom)) {
                        using (var number = dict.Get(new ImGearPDFAtom("Length"))) {
                            if (number.Type == ImGearPDFBasicType.INTEGER) {
                                length = ((ImGearPDFBasInt) number).Value;
                            }
                        }
                    }
                }
            }
            else {
                length = image.EncodedLength;
            }
            
            byte[] imageData;
            using (var stream = image.GetDataStream(ImGearPDEImageDataFlags.ENCODED)) {
                imageData = stream.Read(length, 1);
            }

            // The flags come from the HasFilter call in N that chose this path. An ASCII85 or hex
            // text layer ahead of the CCITT filter is therefore removed, and only the binary data
            // is stored.
            if (isAscii85Encoded)
                imageData = ZTC.D(System.Text.Encoding.ASCII.GetString(imageData));
            else if(isAsciiHexEncoded)
                imageData = AUC.A(System.Text.Encoding.ASCII.GetString(imageData));

            ImageType = type;
            ImageDataBase64 = Convert.ToBase64String(imageData);
        }

        /// <summary>
        /// Reads the encoded JPEG 2000 stream the same way as StoreEncodedData, hands the bytes to
        /// ImGearFileFormats.D and passes the resulting page to SaveFax, so ImageType is reported
        /// as Fax.
        /// </summary>
        private void StoreJpeg2000AsFax() {
            int length = image.DataLength;

            if (image.IsXObject) {
                var atom = new ImGearPDFAtom("Length");
                using (var dict = image.GetDictionary()) {
                    if (dict.Known(atom)) {
                        using (var number = dict.Get(new ImGearPDFAtom("Length"))) {
                            if (number.Type == ImGearPDFBasicType.INTEGER) {
                                length = ((ImGearPDFBasInt) number).Value;
                            }
                        }
                    }
                }
            }
            else {
                length = image.EncodedLength;
            }

            byte[] imageData;
            using (var stream = image.GetDataStream(ImGearPDEImageDataFlags.ENCODED)) {
                imageData = stream.Read(length, 1);
            }

            if (isAscii85Encoded)
                imageData = ZTC.D(System.Text.Encoding.ASCII.GetString(imageData));
            else if (isAsciiHexEncoded)
                imageData = AUC.A(System.Text.Encoding.ASCII.GetString(imageData));

            ImageType = "Fax";

            ImGearRasterPage page = null;

            using (MemoryStream stream = new MemoryStream(imageData))
            {
                page = (ImGearRasterPage)ImGearFileFormats.D(stream, 0);
            }

            using (var temp = new MemoryStream()) {
                SaveFax(page, temp);
                ImageDataBase64 = Convert.ToBase64String(temp.ToArray());
            }
        }

        /// <summary>
        /// Applies a color-key mask, where image.GetColorMask holds a min/max pair per channel. The
        /// unconverted clone is tested, while the original page is converted to RGB and receives
        /// the alpha change, so the test sees the source color values.
        /// </summary>
        private ImGearPage ApplyColorMask(ImGearPage page) {
            int[] colorMask = image.GetColorMask();

            var maskedColor = page.Clone();

            var converted = new ImGearColorSpace(ImGearColorSpaceIDs.RGB);

            ImGearRasterProcessing.ConvertColorSpace((ImGearRasterPage) page, converted);

            for (int y = 0; y < maskedColor.DIB.Height; y++) {
                var raster = maskedColor.DIB.GetRaster(y);

                switch (maskedColor.DIB.BitDepth) {
                    // 1-bit and 4-bit pages are left unmasked.
                    case 1:
                        // Do nothing
                        break;
                    case 4:
                        break;
                    default:
                        bool masked;
                        for (int x = 0; x < maskedColor.DIB.Width; x++) {
                            var srcColor = maskedColor.DIB.GetPixelCopy(x, y);
                            masked = true;

                            // A pixel is keyed out only if every compared channel lies inside its
                            // range. With mask [0, 10, 0, 10, 0, 10], (5, 3, 8) is keyed out but
                            // (5, 20, 8) is not. The count is capped by both the channel count and
                            // the number of pairs.
                            for (int k = 0, j = Math.Min(maskedColor.DIB.ChannelCount, colorMask.Length / 2); k < j; k++) {
                                if (srcColor[k] < colorMask[(k * 2)] || srcColor[k] > colorMask[(k * 2) + 1]) {
                                    masked = false;
                                    break;
                                }
                            }

                            if (masked) {
                                var dstColor = page.DIB.GetPixelCopy(x, y);
                                dstColor[3] = 0; // Set transparent alpha.
                                page.DIB.UpdatePixelFrom(x, y, dstColor);
                            }
                        }
                        break;
                }
            }

            return page;
        }

        /// <summary>
        /// Builds a 1-bit, single-channel page from the position-mask stream, using the Width and
        /// Height entries of the stream's dictionary. The dictionary is disposed even when a cast
        /// or lookup throws.
        /// </summary>
        private ImGearPage CreateStencilMask(ImGearPDFBasStream maskStream) {
            ImGearPage clip = null;
            var dictionary = maskStream.Dict;

            try {
                using (var widthObj = (ImGearPDFBasInt) dictionary.Get(new ImGearPDFAtom("Width"))) {
                    using (var heightObj = (ImGearPDFBasInt) dictionary.Get(new ImGearPDFAtom("Height"))) {
                        var data = maskStream.Value;

                        clip = ImGearPDEImage.UK(widthObj.Value, heightObj.Value, 1, 1, 1, data, null, null, true,
                                       new ImGearRGBQuad(255));
                    }
                }
            }
            finally {
                if (dictionary != null)
                    dictionary.Dispose();
            }

            return clip;
        }

        /// <summary>
        /// Combined with IsCcittFax in N, a true result sends the page to SaveFax. Single-channel,
        /// paletted or sub-8-bit pages always give false, and the loop stops at the first Flate,
        /// DCT, JPX or CCITT filter.
        /// </summary>
        private bool HasCompressedFilter(ImGearPage page) {
            // No more than 8bit images can be filtered (resaved) without filter artifacts. Result by manual and comparing DEP images.
            bool result = false;

            var filters = image.GetFilterArray();
            
            if (page.DIB.ChannelCount == 1 || page.DIB.Palette != null || page.DIB.ChannelDepths[0] < 8) {
                result = false;
            }
            else {
                for (int i = 0; i < filters.Count; i++) {
                    var filterSpec = filters.GetSpec(i);

                    switch (filterSpec.Name.String) {
                        case "FlateDecode":
                        case "DCTDecode":
                        case "JPXDecode":
                        case "CCITTFaxDecode":
                            result = true;
                            break;
                    }

                    filterSpec.C();

                    if (result)
                        break;
                }
            }

            return result;
        }

        private bool IsCcittFax() {
            return HasFilter("CCITTFaxDecode");
        }

        private bool IsJpeg2000() {
            return HasFilter("JPXDecode");
        }

        /// <summary>
        /// Accepts exactly one filter equal to filterName, or two where the first is ASCII85Decode
        /// or ASCIIHexDecode and the second is filterName. For example, [ASCIIHexDecode,
        /// CCITTFaxDecode] checked for CCITTFaxDecode returns true and sets isAsciiHexEncoded.
        /// Four-component color spaces always return false.
        /// </summary>
        private bool HasFilter(string filterName) {
            bool result = true;

            // The flags are reset on every call, so an earlier check cannot leave them set.
            isAsciiHexEncoded = false;
            isAscii85Encoded = false;

            var array = image.GetFilterArray();

            using (var colorSpace = image.GetColorSpace()) {
                if (colorSpace != null) {
                    if (colorSpace.ColorComponents == 4) {
                        return false;
                    }
                }
            }

            if (array.Count > 2 || array.Count < 1) {
                result = false;
            }
            else if (array.Count == 1) {
                var filterSpec = array.GetSpec(0);

                var atom = filterSpec.Name;
                filterSpec.C();

                if (atom.String != filterName)
                    result = false;
            }
            else if (array.Count == 2) {
                var filterSpec = array.GetSpec(0);

                var atom = filterSpec.Name;
                filterSpec.C();

                if (atom.String == "ASCII85Decode") {
                    isAscii85Encoded = true;
                }
                else if (atom.String == "ASCIIHexDecode") {
                    isAsciiHexEncoded = true;
                }
                else {
                    result = false;
                }

                filterSpec = array.GetSpec(1);

                atom = filterSpec.Name;
                filterSpec.C();

                if (atom.String != filterName)
                    result = false;
            }

            return result;
        }

        /// <summary>
        /// Saves the page as PSD into a new Mask, replacing any earlier one, with the caller's
        /// width and height.
        /// </summary>
        private void StoreMask(ImGearPage page, int width, int height) {
            using (var temp = new MemoryStream()) {
                ImGearFileFormats.I(page, temp, 0, ImGearSavingModes.CREATE_OR_OVERWRITE, ImGearSavingFormats.PSD);

                var bytes = temp.ToArray();
                Mask = new YTC();
                Mask.ImageBase64 = Convert.ToBase64String(bytes);
                Mask.Width = width;
                Mask.Height = height;
            }
        }
    }
}
