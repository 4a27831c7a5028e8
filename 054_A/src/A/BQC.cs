/*
 * Rewrites the colors in a PDF so they match the output intent profile held in the conversion
 * options, then records that profile as the document's output intent. CQC.C works on one page, or
 * on every page when the index is negative. It converts each image whose color space does not
 * match and replaces the fill and stroke colors of paths. Images are recolored as rasters, packed
 * into bytes, deflated and wrapped as a zlib stream with its Adler-32 trailer. After the pages are
 * done, the catalog's output intent entry is replaced and the report is marked fixed with a child
 * entry.
 */
using System.IO;
using System.IO.Compression;
using ImageGear.Core;
using ImageGear.Formats.PDF;
using ImageGear.Processing;

namespace A
{
    internal abstract class BQC
    {
        /// <summary>
        /// Message text passed to the child report that CQC.C appends once a fix is applied.
        /// </summary>
        public static string A = CVC.B(5324);
        protected BQC()
        {
        }

        /// <summary>
        /// Does nothing in the base class. The CQC override does the conversion and treats a
        /// negative pageIndex as all pages.
        /// </summary>
        public virtual void C(ImageGear.Formats.PDF.ImGearPDFPreflightReport report, ImageGear.Formats.PDF.ImGearPDFDocument document, ImageGear.Formats.PDF.ImGearPDFPreflightConvertOptions options, int pageIndex)
        {
        }
    }
    internal sealed class CQC : BQC
    {
        ImGearPDFFixedMatrix imageMatrix = null;
        /// <summary>
        /// Set only while C recurses over every page, so each per-page call returns before it
        /// touches the catalog or the report. The outer call then writes them once.
        /// </summary>
        private bool processingAllPages = false;
        
        public CQC()
        {
        }
        
        /// <summary>
        /// Maps the output intent color space to a PDF name: CVC.B(29) for CMYK, CVC.B(865) for
        /// ImGearColorSpaceIDs.I, and CVC.B(886) for any other space. Image dictionaries, path
        /// colors and compatibility checks all use it, so they agree.
        /// </summary>
        private string GetColorSpaceName(ImageGear.Formats.PDF.ImGearPDFPreflightConvertOptions options)
        {
            string result = CVC.B(886);
            if (options.OutputIntentColorProfile.ColorSpace == ImageGear.Core.ImGearColorSpaceIDs.CMYK)
            {
                result = CVC.B(29);
            }
            else if (options.OutputIntentColorProfile.ColorSpace == ImageGear.Core.ImGearColorSpaceIDs.I)
            {
                result = CVC.B(865);
            }

            return result;
        }

        /// <summary>
        /// Gives the channel count for the same three cases as GetColorSpaceName: 4 for CMYK, 1 for
        /// I, 3 otherwise. CreateOutputIntents stores it in the ICC profile stream dictionary.
        /// </summary>
        private int GetComponentCount(ImageGear.Formats.PDF.ImGearPDFPreflightConvertOptions options)
        {
            int result = 3;
            if (options.OutputIntentColorProfile.ColorSpace == ImageGear.Core.ImGearColorSpaceIDs.CMYK)
            {
                result = 4;
            }
            else if (options.OutputIntentColorProfile.ColorSpace == ImageGear.Core.ImGearColorSpaceIDs.I)
            {
                result = 1;
            }

            return result;
        }

        /// <summary>
        /// With no output intent profile it returns at once, leaving the document and the report
        /// unchanged. Otherwise the catalog and report are updated even if no element needed
        /// converting, and, for a negative index, even when the document has no pages.
        /// </summary>
        public override void C(ImageGear.Formats.PDF.ImGearPDFPreflightReport report, ImageGear.Formats.PDF.ImGearPDFDocument document, ImageGear.Formats.PDF.ImGearPDFPreflightConvertOptions options, int pageIndex)
        {
            if (options.OutputIntentColorProfile == null) return;
            if (pageIndex < 0)
            {
                processingAllPages = true;
                // The finally resets the flag even if a page throws, so later calls on this
                // instance still write the output intent.
                try
                {
                    // Each recursive call sees processingAllPages set and skips the catalog and
                    // report steps.
                    for (int i = 0; i < document.Pages.Count; i++)
                        this.C(report, document, options, i);
                }
                finally
                {
                    processingAllPages = false;
                }
            }
            else
            {
                ImGearPDFPage page = (ImGearPDFPage)document.Pages[pageIndex];
                // Elements are edited in this content object and committed by SetContent before
                // ReleaseContent.
                ImGearPDEContent content = page.GetContent();

                for (int i = 0; i < content.ElementCount; i++)
                {
                    using (ImGearPDEElement element = content.GetElement(i))
                    {
                        if (element.Type == ImGearPDEType.IMAGE)
                        {
                            ImGearPDEImage image = (ImGearPDEImage)element;

                            using (ImGearPDEColorSpace color_space_enum = image.GetColorSpace())
                            {
                                // Images already in the target space are left untouched;
                                // IsColorSpaceCompatible decides how one-channel and CVC.B(14)
                                // spaces are judged.
                                if (!IsColorSpaceCompatible(color_space_enum, options))
                                {
                                    ImageGear.Core.ImGearPage page_rasterImage = image.ToImGearPage();
                                    imageMatrix = image.GetMatrix();
                                    ImageGear.Core.ImGearColorSpace page_colorSpace = page_rasterImage.DIB.ColorSpace;
                                    if (page_colorSpace.Value == ImageGear.Core.ImGearColorSpaceIDs.I)
                                    {
                                        if (page_rasterImage.DIB.BitDepth < 8)
                                            ImageGear.Processing.ImGearRasterProcessing.ConvertColorSpace((ImageGear.Core.ImGearRasterPage)page_rasterImage, new ImageGear.Core.ImGearColorSpace(ImGearColorSpaceIDs.BGR));
                                    }
                                    // Converts the raster in place to the output intent's space,
                                    // so the DIB read below has the target layout.
                                    ImageGear.Processing.ImGearRasterProcessing.ConvertColorSpace((ImageGear.Core.ImGearRasterPage)page_rasterImage, new ImageGear.Core.ImGearColorSpace(options.OutputIntentColorProfile.ColorSpace));

                                    // Integer division: a 32-bit raster gives 4 and a 24-bit
                                    // raster gives 3.
                                    int bytesPerPixel = page_rasterImage.DIB.BitDepth / 8;
                                    // Packed buffer with no slack between rows; for example, 20
                                    // rows of 10 pixels at 4 bytes each gives 800 bytes.
                                    byte[] image_binary_raster = new byte[page_rasterImage.DIB.Height * page_rasterImage.DIB.Width * bytesPerPixel];
                                    int pixel = 0;
                                    for (int row = 0; row < page_rasterImage.DIB.Height; row++)
                                    {
                                        var raster_row = page_rasterImage.DIB.GetRaster(row);
                                        // Only Width*bytesPerPixel bytes from each row's Offset
                                        // are copied, so the rows land back to back in
                                        // image_binary_raster.
                                        for (int column = 0; column < page_rasterImage.DIB.Width * bytesPerPixel; column++)
                                        {
                                            image_binary_raster[pixel++] = ((byte[])raster_row.Content)[raster_row.Offset + column];
                                        }
                                    }

                                    ImGearPDEFilterArray filter_array = image.GetFilterArray();
                                    // Sets the dictionary entries under CVC.B(1190) and
                                    // CVC.B(1211) to the target space name and to BitsPerChannel,
                                    // so they describe the new raster.
                                    image.GetDictionary().PutName(new ImGearPDFAtom(CVC.B(1190)), false, new ImGearPDFAtom(GetColorSpaceName(options)));

                                    image.GetDictionary().PutInt(new ImGearPDFAtom(CVC.B(1211)), false, page_rasterImage.DIB.BitsPerChannel);
                                    // Compress returns raw deflate data with no zlib wrapper, so a
                                    // buffer 6 bytes longer is built: 2 header bytes, then the
                                    // deflate data, then a 4-byte Adler-32 checksum.
                                    byte[] image_binary_compressed_raster = Compress(image_binary_raster);
                                    byte[] final_deflated_raster = new byte[image_binary_compressed_raster.Length + 6];
                                    // These two bytes are the zlib stream header that goes in
                                    // front of the deflate data.
                                    final_deflated_raster[0] = 0x78;
                                    final_deflated_raster[1] = 0x9C;
                                    image_binary_compressed_raster.CopyTo(final_deflated_raster, 2);
                                    // The checksum covers the uncompressed raster, as the zlib
                                    // format requires, not the compressed bytes.
                                    uint adler = Adler32(image_binary_raster);
                                    int trailer = final_deflated_raster.Length - 4;
                                    // Stored big-endian in the last four bytes; a checksum of
                                    // 0x00060004 is written as 00 06 00 04.
                                    final_deflated_raster[trailer] = (byte)(adler >> 24);
                                    final_deflated_raster[trailer + 1] = (byte)(adler >> 16);
                                    final_deflated_raster[trailer + 2] = (byte)(adler >> 8);
                                    final_deflated_raster[trailer + 3] = (byte)adler;

                                    // setting of image object's binary data
                                    image.SetData(ImGearPDEImageDataFlags.ENCODED, final_deflated_raster);

                                    // setting image filter
                                    image.GetDictionary().PutName(new ImGearPDFAtom(CVC.B(5405)), false, new ImGearPDFAtom(CVC.B(1042)));

                                }
                            }
                        }
                        if (element.Type == ImGearPDEType.PATH)
                        {
                            ImGearPDFAtom color_atom = new ImGearPDFAtom(GetColorSpaceName(options));
                            ImGearPDEPath path = (ImGearPDEPath)element;
                            ImGearPDEGraphicState graphic_state = path.GetGState();

                            // Fill and stroke are handled separately. A spec is replaced only when
                            // its space is neither CVC.B(865) nor already the target name.
                            if (graphic_state.FillColorSpec.Space.Name.String != CVC.B(865))
                            {
                                if (graphic_state.FillColorSpec.Space.Name.String != color_atom.String)
                                {
                                    // The source space name is passed so CreateColorSpec can
                                    // decide whether the component values need converting.
                                    graphic_state.FillColorSpec = CreateColorSpec(color_atom, graphic_state.FillColorSpec.Value.Color, graphic_state.FillColorSpec.Space.Name.String);
                                }
                            }

                            if (graphic_state.StrokeColorSpec.Space.Name.String != CVC.B(865))
                            {
                                if (graphic_state.StrokeColorSpec.Space.Name.String != color_atom.String)
                                {
                                    graphic_state.StrokeColorSpec = CreateColorSpec(color_atom, graphic_state.StrokeColorSpec.Value.Color, graphic_state.StrokeColorSpec.Space.Name.String);
                                }
                            }

                            // setting color specification
                            path.SetGState(graphic_state);
                        }
                    }
                }
                bool set_content_result = page.SetContent();
                page.ReleaseContent();
            }
            // Per-page calls made from the all-pages loop stop here.
            if (processingAllPages) return;
            // Output Intent Setting
            using (ImGearPDFBasDict document_catalog = document.GetRoot())
            {
                ImGearPDFAtom output_intent_atom = new ImGearPDFAtom(CVC.B(5418));
                ImGearPDFBasArray outputIntentBasAr = CreateOutputIntents(document, options);
                // The entry is replaced on every run, so repeated calls leave one output intent
                // array built from the current options.
                if (document_catalog.Known(output_intent_atom))
                {
                    document_catalog.Remove(output_intent_atom);
                }
                document_catalog.Put(output_intent_atom, outputIntentBasAr);
            }
            report.Code = ImGearPDFPreflightReportCodes.SUCCESS;
            report.Status = ImGearPDFPreflightStatusCode.Fixed;
            {
                // The child report copies the code and status just set and carries BQC.A as its
                // text.
                ImGearPDFPreflightReport fixReport = new ImGearPDFPreflightReport(report.Code, report.Status, BQC.A, 0);
                report.E.Add(fixReport);
            }
        }

        /// <summary>
        /// Builds a spec in targetSpace that keeps the original values, except for two pairs that
        /// are converted: source CVC.B(29) to target CVC.B(886) via CMYK to RGB, and the reverse.
        /// Every other pair keeps its values unchanged under the new space.
        /// </summary>
        private ImGearPDEColorSpec CreateColorSpec(ImageGear.Formats.PDF.ImGearPDFAtom targetSpace, int[] color, string sourceSpaceName)
        {
            ImageGear.Formats.PDF.ImGearPDEColorSpec reqObj = new ImGearPDEColorSpec();
            reqObj.Space = new ImGearPDEColorSpace(targetSpace);
            NRC colorValue = new NRC();
            colorValue.A = color;
            if (sourceSpaceName == CVC.B(29))
            {
                if (targetSpace.String == CVC.B(886))
                {
                    colorValue.A = ConvertColor(color, ImageGear.Core.ImGearColorSpaceIDs.CMYK, ImageGear.Core.ImGearColorSpaceIDs.RGB);
                }
            }
            else if (sourceSpaceName == CVC.B(886))
            {
                if (targetSpace.String == CVC.B(29))
                {
                    colorValue.A = ConvertColor(color, ImageGear.Core.ImGearColorSpaceIDs.RGB, ImageGear.Core.ImGearColorSpaceIDs.CMYK);
                }
            }
            reqObj.Value = new ImGearPDEColorValue(colorValue);
            return reqObj;
        }

        /// <summary>
        /// The inner using must end before ToArray so the DeflateStream is flushed and closed. The
        /// result is raw deflate data with no header or checksum.
        /// </summary>
        private static byte[] Compress(byte[] data)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (DeflateStream deflateStream = new DeflateStream(memoryStream, CompressionMode.Compress))
                {
                    deflateStream.Write(data, 0, data.Length);
                }
                return memoryStream.ToArray();
            }
        }
        /// <summary>
        /// Adler-32: a starts at 1 and b at 0, both kept modulo 65521. For bytes {1, 2}, a goes 2
        /// then 4 and b goes 2 then 6, giving (6 &lt;&lt; 16) | 4 = 0x00060004. Empty input gives
        /// 1.
        /// </summary>
        private static uint Adler32(byte[] data)
        {
            uint a = 1, b = 0;
            foreach (byte d in data)
            {
                a = (a + d) % 65521;
                b = (b + a) % 65521;
            }
            return (b << 16) | a;
        }
        /// <summary>
        /// Inflates raw deflate data into a 25,000,000-byte buffer, reading until the stream ends
        /// or the buffer is full, then trims the array to the bytes read. Output beyond that size
        /// is dropped without error, and empty output yields an empty array.
        /// </summary>
        public static byte[] H(byte[] data)
        {
            byte[] result;
            byte[] outputArray = new byte[25000000];
            using (MemoryStream ms = new MemoryStream(data))
            {
                using (DeflateStream ds = new DeflateStream(ms, CompressionMode.Decompress))
                {
                    int total = 0, read;
                    // Read may return fewer bytes than asked, so the loop keeps reading until it
                    // returns 0 or the buffer is full.
                    while (total < 25000000 && (read = ds.Read(outputArray, total, 25000000 - total)) > 0)
                        total += read;
                    System.Array.Resize(ref outputArray, total);
                }
            }
            result = outputArray;
            return result;
        }
        /// <summary>
        /// Builds a one-element array holding a dictionary. The dictionary has fixed name and
        /// string entries, a string taken from the profile's C member, and the ICC profile embedded
        /// as a stream whose dictionary records GetComponentCount under CVC.B(3065).
        /// </summary>
        private ImGearPDFBasArray CreateOutputIntents(ImageGear.Formats.PDF.ImGearPDFDocument document, ImageGear.Formats.PDF.ImGearPDFPreflightConvertOptions options)
        {
            ImGearPDFBasArray z = new ImGearPDFBasArray(document, false, 1);
            ImGearPDFBasDict item = new ImGearPDFBasDict(document, false, 3);
            ImGearPDFStream iCCProfile = new ImGearPDFStream(options.OutputIntentColorProfile.ProfileData);
            ImGearPDFBasStream iCCBasProfile = new ImGearPDFBasStream(document.PDFDoc, iCCProfile);
            ImGearPDFBasDict iCCProfileDict = iCCBasProfile.Dict;
            iCCProfileDict.PutInt(new ImGearPDFAtom(CVC.B(3065)), false, GetComponentCount(options));
            item.Put(new ImGearPDFAtom(CVC.B(3900)), new ImGearPDFBasName(document.PDFDoc, false, new ImGearPDFAtom(CVC.B(5445))));
            item.Put(new ImGearPDFAtom(CVC.B(3015)), new ImGearPDFBasName(document.PDFDoc, false, new ImGearPDFAtom(CVC.B(5464))));
            item.Put(new ImGearPDFAtom(CVC.B(5489)), new ImGearPDFBasString(document.PDFDoc, false, CVC.B(5500)));
            item.Put(new ImGearPDFAtom(CVC.B(5520)), new ImGearPDFBasString(document.PDFDoc, false, CVC.B(5571)));
            item.Put(new ImGearPDFAtom(CVC.B(5584)), new ImGearPDFBasString(document.PDFDoc, false, options.OutputIntentColorProfile.C));
            item.Put(new ImGearPDFAtom(CVC.B(5593)), new ImGearPDFBasString(document.PDFDoc, false, CVC.B(5618)));
            item.Put(new ImGearPDFAtom(CVC.B(5659)), iCCBasProfile);
            z.Put(0, item);
            // The local wrappers are disposed after being put into z. Only z is returned, and C
            // stores it in the catalog.
            item.Dispose();
            iCCProfileDict.Dispose();
            iCCBasProfile.Dispose();
            iCCProfile.Dispose();
            return z;
        }

        /// <summary>
        /// A one-channel space not named CVC.B(14) counts as compatible, so such images are never
        /// converted. A space named CVC.B(14) is judged by its BaseName, and any other space by its
        /// own Name, against GetColorSpaceName. With a CMYK output intent, an image whose space is
        /// named CVC.B(29) is skipped.
        /// </summary>
        private bool IsColorSpaceCompatible(ImGearPDEColorSpace colorSpace, ImGearPDFPreflightConvertOptions options)
        {
            if (colorSpace.ColorComponents == 1)
            {
                if (colorSpace.Name.String != CVC.B(14))
                {
                    return true;
                }
            }
            if (colorSpace.Name.String == CVC.B(14))
            {
                return colorSpace.BaseName.String == GetColorSpaceName(options);
            }
            return colorSpace.Name.String == GetColorSpaceName(options);
        }

        /// <summary>
        /// Each fixed-point value becomes FixedToDouble times 255, truncated to a byte, so fixed
        /// 0.5 gives 127 and 1.0 gives 255. values must hold at least as many entries as the source
        /// space has channels.
        /// </summary>
        private int[] ConvertColor(int[] values, ImageGear.Core.ImGearColorSpaceIDs sourceSpaceId, ImageGear.Core.ImGearColorSpaceIDs targetSpaceId)
        {
            ImageGear.Core.ImGearColorSpace sourceColorSpace = new ImageGear.Core.ImGearColorSpace(sourceSpaceId);
            int[] sourceDepths = new int[sourceColorSpace.ColorChannelCount];
            byte[] sourceBytes = new byte[sourceColorSpace.ColorChannelCount];
            for (int i = 0; i < sourceDepths.Length; i++)
            {
                sourceDepths[i] = 8;
                double num = ImGearPDF.FixedToDouble(values[i]);
                sourceBytes[i] = (byte)(num * 255.0);
            }
            ImageGear.Core.ImGearArrayRef sourceRef = new ImageGear.Core.ImGearArrayRef(sourceBytes, 0);
            ImageGear.Core.ImGearColorSpace targetColorSpace = new ImageGear.Core.ImGearColorSpace(targetSpaceId);
            int[] targetDepths = new int[targetColorSpace.ColorChannelCount];
            byte[] targetBytes = new byte[targetColorSpace.ColorChannelCount];
            for (int j = 0; j < targetDepths.Length; j++)
            {
                targetDepths[j] = 8;
                targetBytes[j] = 0;
            }
            ImageGear.Core.ImGearArrayRef targetRef = new ImageGear.Core.ImGearArrayRef(targetBytes, 0);
            // PQ.D is given both spaces and 8-bit depths; its result is cast to LR and Q is called
            // on it with sourceRef, targetRef and a count of 1.
            PQ.NQ converterOptions = default(PQ.NQ);
            converterOptions.B = false;
            ((LR)PQ.D(sourceColorSpace, null, sourceDepths, targetColorSpace, targetDepths, converterOptions, default(SQ.QQ))).Q(sourceRef, targetRef, 1);
            // Fixed length of 7: only the first target-channel-count entries are filled and the
            // rest stay 0. Each byte b maps back as b / 255, so 255 gives fixed 1.0.
            int[] result = new int[7];
            targetBytes = (byte[])targetRef.Content;
            for (int k = 0; k < targetDepths.Length; k++)
            {
                double num2 = targetBytes[k] / 255.0;
                result[k] = ImGearPDF.DoubleToFixed(num2);
            }
            return result;
        }
    }
}
