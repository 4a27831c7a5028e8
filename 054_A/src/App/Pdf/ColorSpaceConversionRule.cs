/*
 * Rewrites a PDF document's page content so that images failing IsColorSpaceCompatible, and path
 * fill and stroke colors, use the color space of the options' color profile. It then stores an
 * output intent carrying that profile in the document catalog and adds a child record to the
 * report node. Apply handles one page, or for a negative index calls itself once per page while
 * processingAllPages is set, so the output intent and the record are written once at the end.
 * Converted pixels are re-encoded with Compress plus a zlib header and an Adler-32 trailer built
 * by hand. GetColorSpaceName and GetColorComponentCount map the profile's space to the name and
 * the component count used throughout.
 */
using Core;
using hb;
using ImageGear.Core;
using ImageGear.Formats.PDF;
using System;
using System.IO;
using System.IO.Compression;

namespace App.Pdf
{
    internal sealed partial class ColorSpaceConversionRule : ConversionRule
    {
        /// <summary>
        /// Holds the matrix of the most recently converted image and is overwritten for each image
        /// that is converted.
        /// </summary>
        private ImGearPDFFixedMatrix imageMatrix;
        /// <summary>
        /// True only while Apply walks all pages for a negative index; the nested per-page calls
        /// see it set and return before touching the catalog or the report. Each rule instance has
        /// its own flag.
        /// </summary>
        private bool processingAllPages;

        /// <summary>
        /// Maps the profile's color space to the name written into image dictionaries and path
        /// color specs: CMYK gives the BJ string, GRAY gives the Bo string, and any other space,
        /// RGB included, falls back to the BI string.
        /// </summary>
        private string GetColorSpaceName(PdfPreflightConversionOptions opts)
        {
            string result = ResourceStrings.BI();
            if (opts.ColorProfile.ColorSpace == ImGearColorSpaceIDs.CMYK)
                result = ResourceStrings.BJ();
            else if (opts.ColorProfile.ColorSpace == ImGearColorSpaceIDs.GRAY)
                result = ResourceStrings.Bo();
            return result;
        }

        /// <summary>
        /// Gives the component count stored in the output intent's profile stream: 4 for CMYK, 1
        /// for GRAY and 3 for every other space. These cases line up with the name cases of
        /// GetColorSpaceName.
        /// </summary>
        private int GetColorComponentCount(PdfPreflightConversionOptions opts)
        {
            int result = 3;
            if (opts.ColorProfile.ColorSpace == ImGearColorSpaceIDs.CMYK)
                result = 4;
            else if (opts.ColorProfile.ColorSpace == ImGearColorSpaceIDs.GRAY)
                result = 1;
            return result;
        }

        /// <summary>
        /// Converts one page, or every page when pageIndex is negative, then updates the catalog
        /// and the report. The node is left with code Code0 and status Default, which
        /// ApplyConversionRule in the preflight class checks afterwards before it prefixes the
        /// description. With no color profile, nothing changes, not even the report.
        /// </summary>
        public override void Apply(PreflightReport node, ImGearPDFDocument document, PdfPreflightConversionOptions opts, int pageIndex)
        {
            if ( opts.ColorProfile == null )
                return;

            // Do all pages if a specific one wasn't given
            if (pageIndex < 0)
            {
                // The output intent and the child record are then written once, after the last
                // page, not by each page's call.
                processingAllPages = true;
                // The finally resets the flag even when a page throws, so a later call on this
                // instance still writes the output intent.
                try
                {
                    // Each nested call passes a non-negative index, so it takes the single-page
                    // branch and then returns at the processingAllPages check.
                    for (int i = 0; i < document.Pages.Count; i++)
                    {
                        Apply(node, document, opts, i);
                    }
                }
                finally
                {
                    processingAllPages = false;
                }
            }
            else
            {
                // Get content of page
                ImGearPDFPage page =  (ImGearPDFPage)document.Pages[pageIndex];
                // The content fetched here must be written back with SetContent before
                // ReleaseContent at the end of this branch.
                ImGearPDEContent content = page.GetContent();

                if (content == null)
                    ImGearException.ThrowError(ImGearErrorCodes.NoElements, ResourceStrings.j());

                // Cycle through elements
                for (int i = 0; i < content.ElementCount; i++)
                {
                    // Each element is disposed after its iteration, and the image and path casts
                    // below are used only inside this block.
                    using (ImGearPDEElement element = content.GetElement(i))
                    {
                        if (element.Type == ImGearPDEType.IMAGE)
                        {
                            ImGearPDEImage image = (ImGearPDEImage)element;
                            using (ImGearPDEColorSpace csObj = image.GetColorSpace())
                            {
                                // Only change the color space if a color space match wasn't found for the image
                                if (!IsColorSpaceCompatible(csObj, opts))
                                {
                                    // The image becomes a raster page so its pixels can be
                                    // converted, then packed and written back into the PDF image.
                                    ImGearPage pdfaImage = image.ToImGearPage();
                                    // Make sure our tranform is saved
                                    imageMatrix = image.GetMatrix();

                                    // If the image is a monochrome image with fewer bits than 8, convert its color space first
                                    if (pdfaImage.DIB.ColorSpace.Value == ImGearColorSpaceIDs.GRAY && pdfaImage.DIB.BitDepth < 8)
                                    {
                                        // The raster goes to CIEXYZ here, and the next call
                                        // converts it on to the target space.
                                        ImageGear.Processing.ImGearRasterProcessing.ConvertColorSpace((ImGearRasterPage)pdfaImage, new ImGearColorSpace(ImGearColorSpaceIDs.CIEXYZ));
                                    }

                                    ImageGear.Processing.ImGearRasterProcessing.ConvertColorSpace((ImGearRasterPage)pdfaImage, new ImGearColorSpace(opts.ColorProfile.ColorSpace));
                                    // Bytes per pixel come from the converted bit depth. For
                                    // example, a 24-bit result gives 3, so a 10 by 2 image needs
                                    // 10 × 2 × 3 = 60 bytes.
                                    int bytesPerPixel = pdfaImage.DIB.BitDepth / 8;
                                    byte[] imageData = new byte[pdfaImage.DIB.Height * pdfaImage.DIB.Width * bytesPerPixel];
                                    int index = 0;

                                    for (int y = 0; y < pdfaImage.DIB.Height; y++)
                                    {
                                        // Each row is read separately, and only Width ×
                                        // bytesPerPixel bytes are taken from its offset. Any
                                        // padding at the end of a raster row is dropped, so rows
                                        // sit back to back in imageData.
                                        ImGearArrayRef raster = pdfaImage.DIB.GetRaster(y);
                                        for (int x = 0; x < pdfaImage.DIB.Width * bytesPerPixel; x++)
                                        {
                                            imageData[index++] = ((byte[])raster.Content)[raster.Offset + x];
                                        }
                                    }

                                    image.GetFilterArray();
                                    // The entry keyed by the eX string gets the target color space
                                    // name, and the fb entry gets the bits per channel of the
                                    // converted raster, so the dictionary matches the new pixel
                                    // data.
                                    image.GetDictionary().PutName(new ImGearPDFAtom(ResourceStrings.eX()), false, new ImGearPDFAtom(GetColorSpaceName(opts)));
                                    image.GetDictionary().PutInt(new ImGearPDFAtom(ResourceStrings.fb()), false, pdfaImage.DIB.BitsPerChannel);

                                    // Compress gives raw deflate bytes, and finalData reserves 2
                                    // bytes before them and 4 after. For example, 100 compressed
                                    // bytes give a 106-byte array.
                                    byte[] compressedData = Compress(imageData);
                                    byte[] finalData = new byte[compressedData.Length + 6];
                                    // DeflateStream writes raw deflate data; these two bytes add
                                    // the zlib header that a Flate filter expects. The Adler-32
                                    // trailer is appended after the data.
                                    finalData[0] = 0x78;
                                    finalData[1] = 0x9C;
                                    compressedData.CopyTo(finalData, 2);
                                    // Adler-32 starts from 1 and covers the uncompressed
                                    // imageData, not the compressed bytes, as the zlib format
                                    // defines it.
                                    uint adler = global::App.Core.ZlibEngine.UpdateAdler(1, imageData, 0, imageData.Length);
                                    // The checksum is stored most significant byte first in the
                                    // four bytes after the data. With 100 compressed bytes, tail
                                    // is 102 and the checksum fills indexes 102 to 105.
                                    int tail = compressedData.Length + 2;
                                    finalData[tail] = (byte)(adler >> 24);
                                    finalData[tail + 1] = (byte)(adler >> 16);
                                    finalData[tail + 2] = (byte)(adler >> 8);
                                    finalData[tail + 3] = (byte)adler;
                                    // ENCODED hands finalData over as stored stream bytes that are
                                    // already compressed, not as raw pixels.
                                    image.SetData(ImGearPDEImageDataFlags.ENCODED, finalData);
                                    image.GetDictionary().PutName(new ImGearPDFAtom(ResourceStrings.gS()), false,
                                                    new ImGearPDFAtom(ResourceStrings.BN()));
                                }
                            }


                        }
                        
                        // Paths keep their geometry; only their fill and stroke color specs can be
                        // replaced.
                        if (element.Type == ImGearPDEType.PATH )
                        {
                            ImGearPDFAtom destSpaceName = new ImGearPDFAtom(GetColorSpaceName(opts));
                            ImGearPDEPath path = (ImGearPDEPath)element;
                            ImGearPDEGraphicState graphicsState = path.GetGState();

                            // A spec stays as it is when its space is named by the Bo string or
                            // already has the target name. Otherwise CreateColorSpec builds a spec
                            // in the target space, converting the values when the pair is one it
                            // handles.
                            if (graphicsState.FillColorSpec.Space.Name.String != ResourceStrings.Bo() && graphicsState.FillColorSpec.Space.Name.String != destSpaceName.String)
                                graphicsState.FillColorSpec = CreateColorSpec(destSpaceName, graphicsState.FillColorSpec.Value.Color, graphicsState.FillColorSpec.Space.Name.String);
                            if (graphicsState.StrokeColorSpec.Space.Name.String != ResourceStrings.Bo() && graphicsState.StrokeColorSpec.Space.Name.String != destSpaceName.String)
                                graphicsState.StrokeColorSpec = CreateColorSpec(destSpaceName, graphicsState.StrokeColorSpec.Value.Color, graphicsState.StrokeColorSpec.Space.Name.String);
                            
                            path.SetGState(graphicsState);
                        }
                    }
                }

                // In case the matrix for images changed
                page.SetContent();
                // SetContent comes first so element changes are kept once the content is released;
                // the pair runs for every page, even an unchanged one.
                page.ReleaseContent();
            }

            // Nested per-page calls stop here, while the outermost call, or a direct call with a
            // page index, goes on to write the output intent and the record.
            if (processingAllPages)
                return;

            // Add DestOutputProfile to the document
            PreflightReport report;
            // Any existing output intent entry is removed first, so the catalog only ever holds
            // the latest one.
            using (ImGearPDFBasDict catalog = document.GetRoot())
            {
                ImGearPDFAtom destOutputProfile = new ImGearPDFAtom(ResourceStrings.gs());
                // A new output intent array, with a new profile stream, is built on each call that
                // gets this far.
                ImGearPDFBasArray outputIntent = CreateOutputIntents(document, opts);

                // Remove output intents if they already exist
                if (catalog.Known(destOutputProfile))
                {
                    catalog.Remove(destOutputProfile);
                }
                // Set output intent
                catalog.Put(destOutputProfile, outputIntent);
            }
            // Report this operation
            node.Code = CharacterCode.Code0;
            node.Status = Mode.Default;
            {
                // The child record copies the node's new code and status, takes DefaultDescription
                // and starts with no children. Each call reaching here adds one more.
                report = new PreflightReport(node.Code, node.Status, DefaultDescription, 0);
                node.ChildItems.Add(report);
            }
        }

        /// <summary>
        /// Builds a spec in destSpaceName from source, where comparer is the name of the space
        /// source was in.
        /// </summary>
        private ImGearPDEColorSpec CreateColorSpec(ImGearPDFAtom destSpaceName, int[] source, string comparer)
        {
            // Set the destination Device Gray/RGB
            ImGearPDEColorSpec destColorSpec = new ImGearPDEColorSpec()
            {
                Space = new ImGearPDEColorSpace(destSpaceName)
            };
            // Set the value
            ImGearPDEImageCreateInfo colorStrip = new ImGearPDEImageCreateInfo();
            // source stays as the value when none of the conversion branches below match.
            colorStrip.A = source;
            // Colour values are converted between the two names above and from either to gray;
            // for any other pair the values are copied unchanged.
            if (comparer == ResourceStrings.BJ() && destSpaceName.String == ResourceStrings.BI())
                colorStrip.A = this.ConvertColorValues(source, ImGearColorSpaceIDs.CMYK, ImGearColorSpaceIDs.RGB);
            else if (comparer == ResourceStrings.BI() && destSpaceName.String == ResourceStrings.BJ())
                colorStrip.A = this.ConvertColorValues(source, ImGearColorSpaceIDs.RGB, ImGearColorSpaceIDs.CMYK);
            else if (comparer == ResourceStrings.BJ() && destSpaceName.String == ResourceStrings.Bo())
                colorStrip.A = this.ConvertColorValues(source, ImGearColorSpaceIDs.CMYK, ImGearColorSpaceIDs.GRAY);
            else if (comparer == ResourceStrings.BI() && destSpaceName.String == ResourceStrings.Bo())
                colorStrip.A = this.ConvertColorValues(source, ImGearColorSpaceIDs.RGB, ImGearColorSpaceIDs.GRAY);
            destColorSpec.Value = new ImGearPDEColorValue(colorStrip);

            return destColorSpec;
        }

        /// <summary>
        /// Deflates ar into raw deflate data, with no zlib header or checksum. The inner using must
        /// close the DeflateStream before ToArray, because the last compressed block is written
        /// only when the stream is disposed.
        /// </summary>
        private static byte[] Compress(byte[] ar)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (DeflateStream dstream = new DeflateStream(output, CompressionMode.Compress))
                {
                    dstream.Write(ar, 0, ar.Length);
                }
                return output.ToArray();
            }
        }

        public static byte[] Decompress(byte[] ar)
        {
            // The output is read into a 25,000,000-byte buffer until the data ends, and cut to the
            // length read.
            byte[] decompressedData = new byte[25000000];
            using (MemoryStream input = new MemoryStream(ar))
            {
                using (DeflateStream dstream = new DeflateStream(input, CompressionMode.Decompress))
                {
                    int total = 0, read;
                    // Read may return fewer bytes than asked for, so the loop keeps going until
                    // Read returns 0 or the buffer is full.
                    while (total < 25000000 && (read = dstream.Read(decompressedData, total, 25000000 - total)) > 0)
                        total += read;
                    Array.Resize(ref decompressedData, total);
                }
            }
            return decompressedData;
        }

        /// <summary>
        /// Builds the one-element array placed in the catalog: a dictionary of seven entries whose
        /// last value is a stream of the profile's bytes, with the component count in that stream's
        /// own dictionary. The text entries use the profile Description and fixed resource strings.
        /// </summary>
        private ImGearPDFBasArray CreateOutputIntents(ImGearPDFDocument newDocument, PdfPreflightConversionOptions opts)
        {
            // Set up profile data steps
            ImGearPDFStream profile = new ImGearPDFStream(opts.ColorProfile.ProfileData);
            ImGearPDFBasStream profileData = new ImGearPDFBasStream(newDocument.GetNativeDocument(), profile);

            ImGearPDFBasDict intentDict = profileData.Dict;
            // Gets 4, 3 or 1 from GetColorComponentCount, for example 4 with a CMYK profile.
            intentDict.PutInt(new ImGearPDFAtom(ResourceStrings.eK()), false, GetColorComponentCount(opts));

            // Create attributes
            ImGearPDFBasArray result = new ImGearPDFBasArray(newDocument, false, 1);
            // This dictionary becomes element 0 of result, the one slot the array was sized for.
            ImGearPDFBasDict array = new ImGearPDFBasDict(newDocument, false, 3);
            array.Put(new ImGearPDFAtom(ResourceStrings.GQ()), new ImGearPDFBasName(newDocument.GetNativeDocument(), false, new ImGearPDFAtom(ResourceStrings.gT())));
            array.Put(new ImGearPDFAtom(ResourceStrings.aF()), new ImGearPDFBasName(newDocument.GetNativeDocument(), false, new ImGearPDFAtom(ResourceStrings.gt())));
            array.Put(new ImGearPDFAtom(ResourceStrings.gU()), new ImGearPDFBasString(newDocument.GetNativeDocument(), false, ResourceStrings.K()));
            array.Put(new ImGearPDFAtom(ResourceStrings.gu()), new ImGearPDFBasString(newDocument.GetNativeDocument(), false, ResourceStrings.gV()));
            array.Put(new ImGearPDFAtom(ResourceStrings.gv()), new ImGearPDFBasString(newDocument.GetNativeDocument(), false, opts.ColorProfile.Description));
            array.Put(new ImGearPDFAtom(ResourceStrings.gW()), new ImGearPDFBasString(newDocument.GetNativeDocument(), false, ResourceStrings.gw()));
            array.Put(new ImGearPDFAtom(ResourceStrings.gX()), profileData);

            // Store intent dict into array
            result.Put(0, array);

            // Clean up
            array.Dispose();
            // Local wrappers are disposed once stored; the returned array is the only object
            // passed on from here.
            intentDict.Dispose();
            profileData.Dispose();
            profile.Dispose();

            return result;
        }

        /// <summary>
        /// Decides whether an image may keep its color space. Any one-component space passes unless
        /// it is named by the Bi string. A Bi space passes only when its base name equals the
        /// target name, and any other space passes only when its own name does. With a CMYK target,
        /// for example, a space named by BJ passes and one named by BI fails.
        /// </summary>
        private bool IsColorSpaceCompatible(ImGearPDEColorSpace csObj, PdfPreflightConversionOptions opts)
        {
            // Check to see if this color space will work for the output intent
            if (csObj.ColorComponents == 1 && csObj.Name.String != ResourceStrings.Bi())
                return true;

            // Change name of indexed color spaces in which the base is the same as the output intent
            if (csObj.Name.String == ResourceStrings.Bi())
                return csObj.BaseName.String == this.GetColorSpaceName(opts);

            return csObj.Name.String == this.GetColorSpaceName(opts);
        }
    }
}
