using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Drawing;
using System.IO;
using System.Globalization;
using System.Drawing.Imaging;

namespace ImageGear.Web
{
    /// Base class for image-pipeline operations, as dictated by the image server requests. 
    /// The PegasusComponent class serves as a simple template class for all image-pipeline
    /// processing.
    public abstract class PegasusComponent
    {
        /// image data request members
        public abstract PegasusComponentData ImageDataRequest
        {
            get;
            set;
        }

        /// <summary>
        /// Cached after the first call. The assembly version cannot change while the process runs.
        /// </summary>
        private static string sProductVersion;
        private static string sMajorProductVersion;

        private bool _isControlLicensed;

        public bool IsControlLicensed
        {
            get
            {
                return this._isControlLicensed;
            }
            set
            {
                _isControlLicensed = value;
            }
        }

        /// Methods to fetch product version information of this assembly.
        public static string ProductVersion()
        {
            if (string.IsNullOrEmpty(sProductVersion))
            {
                Assembly thisAssembly = Assembly.GetExecutingAssembly();
                AssemblyName assemblyName = thisAssembly.GetName();

                Version productVersion = assemblyName.Version;
                sProductVersion = productVersion.ToString();
            }

            return sProductVersion;
        }

        public static string MajorProductVersion()
        {
            if (string.IsNullOrEmpty(sMajorProductVersion))
            {
                string wholeVersion = ProductVersion();
                if (!string.IsNullOrEmpty(wholeVersion))
                {
                    sMajorProductVersion = wholeVersion.Remove(wholeVersion.IndexOf('.'));
                }
            }
            return sMajorProductVersion;
        }
        
        /// <summary>
        /// Main implementation for the ImageDataProcessor Component. Takes stream
        /// input of an image, transforms it to comply with the imageDataRequest
        /// and writes the transformation results to what is specified in the imageDataRequest. 
        /// </summary>
        /// <returns>0 for success, non-zero for failure</returns>
        public abstract int PerformTask();

        public abstract void Shutdown();
        
        // Produces placeholder output for the requested action
        // when the control is not licensed.
        public int PerformUnlicensedTask(ImageComponentData imageComponentData)
        {
            // Helpers return 0 on success and -1 on failure. DoNothing and unknown actions always
            // return -1 without writing output.
            switch (imageComponentData.Action)
            {
                case ImageAction.QueryDocumentInformation:
                    return PerformQueryDocumentInformation(imageComponentData);
                case ImageAction.QueryPageInformation:
                    return PerformQueryPageInformation(imageComponentData);
                case ImageAction.Full:
                    return PerformFull(imageComponentData);
                case ImageAction.Scale:
                    return PerformScale(imageComponentData);
                case ImageAction.ScaleCrop:
                    return PerformScaleCrop(imageComponentData);
                case ImageAction.Thumbnail:
                    return PerformThumbnail(imageComponentData);
                case ImageAction.DoNothing:
                    break;
                default:
                    break;
            }
            return -1;
        }        


        /// <summary>
        /// Helper method to process the options parameters passed in the query string options that are used in specific cases. The options 
        /// string is a semi-colon or comma delimited string with integer values. Values prefixed with 0x are parsed as hexadecimal.
        /// At most four values are processed.
        /// </summary>
        /// <param name="args">The options to be processed</param>
        /// <returns>The parsed array of integers</returns>        
        internal int[] ProcessOptionsParameter(string args)
        {
            // The result always holds four entries. Missing, unparsable or extra values leave
            // their slot at 0, because TryParse writes 0 on failure.
            int[] Options = new int[4] { 0, 0, 0, 0 };
            char[] optionDelimSymbols = new char[2] { ',', ';' };
            if (args != null)
            {
                if (args.Length > 0)
                {
                    string[] parsedArgs;
                    // Lower-casing lets a "0X" prefix match the "0x" test as well.
                    args = args.ToLower(CultureInfo.InvariantCulture);
                    parsedArgs = args.Split(optionDelimSymbols);
                    int optionsCount = Math.Min(parsedArgs.Length, 4);
                    for (int i = 0; i < optionsCount; i++)
                    {
                        // Example: "0x1F;7,abc" gives [31, 7, 0, 0]. The hex text is parsed with
                        // HexNumber after the prefix is stripped.
                        if (parsedArgs[i].Contains("0x"))
                        {
                            parsedArgs[i] = parsedArgs[i].Replace("0x", string.Empty);
                            Int32.TryParse(parsedArgs[i], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out Options[i]);
                        }
                        else
                        {
                            bool result = Int32.TryParse(parsedArgs[i], out Options[i]);
                        }
                    }
                }
            }

            return Options;
        }        

        /// <summary>
        /// Produces a bitmap with some "identifying" text for scaled fit dummy implementations.
        /// </summary>
        /// <param name="scale">The scale factor to produce the Image at.</param>
        /// <param name="r">An internal rectangle, if empty this is ignored.</param>
        /// <returns>a Bitmap</returns>
        private Bitmap CreateBitmap(double scale, Rectangle r)
        {
            // Create the Image Canvas based on the original image dimensions
            double w = 1024.0 * scale;
            double h = 1280.0 * scale;

            float dpi = 300;
            string text = "PEGASUS UNLICENSED";
            // Adding 0.5 before truncating rounds to the nearest pixel. Scale 0.5 gives 512x640,
            // and scale 0.3 gives 307x384.
            int imageWidth = (int)(w + 0.5);
            int imageHeight = (int)(h + 0.5);

            // Create the image canvas
            Bitmap bitmap = new Bitmap(imageWidth, imageHeight, PixelFormat.Format24bppRgb);
            bitmap.SetResolution(dpi, dpi);
            System.Drawing.Font currentFont = new System.Drawing.Font("Helvetica", 12f, System.Drawing.FontStyle.Bold);
            Brush brush = new SolidBrush(Color.Black);

            // Setup the coordinate system so that its always the same regardless of the bitmap size
            Graphics g = Graphics.FromImage(bitmap);
            g.FillRectangle(Brushes.AntiqueWhite, 0.0f, 0.0f, (float)w, (float)h);

            // Scale 0 is forced to 1 so that the divisions by scale below cannot divide by zero.
            // With a transform applied, text is placed in unscaled coordinates, so h / scale is
            // always 1280 and the middle line sits at y 640.
            if ((scale == 0) || (scale == 1))
            {
                scale = 1;
            }
            else
            {
                g.ScaleTransform((float)scale, (float)scale);
            }

            // Draw the identifying text at the top, middle and bottom of the left edge of the image            
            g.DrawString(text, currentFont, brush, 1.0f, (float)(int)currentFont.GetHeight(dpi));
            g.DrawString(text, currentFont, brush, 1.0f, (float)(int)(h / scale / 2.0));
            g.DrawString(text, currentFont, brush, 1.0f, (float)(int)(h / scale - 2.0 * currentFont.GetHeight(dpi)));

            // If a rectangulare region is specified that is internal to the image, then get that region into its own raster
            // This is used primarily for Scale with Crop 
            if ((r.Width > 0) && (r.Height > 0))
            {
                // The crop rectangle is in pixels of the scaled canvas, and the result is exactly
                // r.Width by r.Height. When cropping, the full canvas is disposed here and only
                // the crop is returned. The caller owns and must dispose whichever bitmap is
                // returned.
                Bitmap cropped = new Bitmap(r.Width, r.Height, PixelFormat.Format24bppRgb);
                cropped.SetResolution(dpi, dpi);
                g.ResetTransform();
                Graphics gCropped = Graphics.FromImage(cropped);
                gCropped.DrawImage(bitmap, new Rectangle(0, 0, r.Width, r.Height), r, GraphicsUnit.Pixel);
                // Clean up graphic resources
                bitmap.Dispose();

                return cropped;
            }
            g.ResetTransform();
            return bitmap;
        }

        /// Methods to process actions when unlicensed
        private int PerformQueryDocumentInformation(ImageComponentData imageData)
        {
            // Describes a fixed single-page raster PNG regardless of the request. Any
            // serialization failure is logged and reported as -1.
            int task_rc = 0;
            try
            {
                IntermediateDocumentInformation document = new IntermediateDocumentInformation();
                document.formatId = 1;
                document.format = "PNG";
                document.formatDescription = "Portable Network Graphics";
                document.contentType = "image/png";
                document.isRaster = true;
                document.isVector = false;
                document.isSvgCompliant = false;
                document.pageCount = 1;

                document.SerializeToStream(imageData.ImageDestinationStream);
            }
            catch (Exception e)
            {
                task_rc = -1;
                string msg = String.Format("Unable to dump memory data to Java Stream: {0}", e.Message);
                DebugTrace.ErrorFormat(-1, msg);
            }
            return task_rc;
        }

        private int PerformQueryPageInformation(ImageComponentData imageData)
        {
            int task_rc = 0;
            // Page information is answered with a text description of a unit-scale canvas rather
            // than image bytes.
            Bitmap bitmap = CreateBitmap(1, new Rectangle());
            DumpImageMemoryToImageResponseStream(imageData, bitmap);

            // Clean up graphic resources
            bitmap.Dispose();

            return task_rc;
        }

        private int PerformFull(ImageComponentData imageData)
        {
            int task_rc = 0;
            Bitmap bitmap = CreateBitmap(1, new Rectangle());
            DumpImageFileToImageResponseStream(imageData, bitmap);

            // Clean up graphic resources
            bitmap.Dispose();

            return task_rc;
        }

        private int PerformScale(ImageComponentData imageData)
        {
            int task_rc = 0;
            Rectangle empty = new Rectangle();
            Bitmap bitmap = CreateBitmap(imageData.ImageScale, empty);
            DumpImageFileToImageResponseStream(imageData, bitmap);

            // Clean up graphic resources
            bitmap.Dispose();

            return task_rc;
        }

        private int PerformScaleCrop(ImageComponentData imageData)
        {
            int task_rc = 0;
            // The float crop box is truncated toward zero. For example, a Left of 10.7 becomes 10.
            Rectangle r = new Rectangle((int)imageData.ImageCropBox.Left, (int)imageData.ImageCropBox.Top, (int)imageData.ImageCropBox.Width, (int)imageData.ImageCropBox.Height);
            Bitmap bitmap = CreateBitmap(imageData.ImageScale, r);
            DumpImageFileToImageResponseStream(imageData, bitmap);

            // Clean up graphic resources
            bitmap.Dispose();

            return task_rc;
        }

        private int PerformThumbnail(ImageComponentData imageData)
        {
            int task_rc = 0;
            Rectangle empty = new Rectangle();

            // First generate the unit scale image to get its un-scaled dimensions
            Bitmap tempraster = CreateBitmap(1, empty);            

            // Calculate the correct scale for the image to fit within the requested dimensions
            double scale = Math.Min((double)imageData.ImageThumbnail.Width / (double)tempraster.Width, (double)imageData.ImageThumbnail.Height / (double)tempraster.Height);
            // Whack the temp raster as we wont need it later.
            tempraster.Dispose();

            // Now do the same thing again, except that we use the real scale factor 
            Bitmap bitmap = CreateBitmap(scale, empty);
            DumpImageFileToImageResponseStream(imageData, bitmap);
            // Clean up graphic resources
            bitmap.Dispose();

            return task_rc;
        }
        /// <summary>
        /// Writes header parameters as text into the response stream. For info queries. Informs the 
        /// caller about image dimensions, resolutions, bit depth and pages.
        /// </summary>
        private void DumpImageMemoryToImageResponseStream(ImageComponentData imageData, Bitmap bitmap)
        {
            // CreateBitmap always produces Format24bppRgb, so this reports 24. Unlisted formats
            // also fall back to 24.
            int bitDepth = 24;
            // Remap the bitmaps native format to its true imaging bit depth size
            switch (bitmap.PixelFormat)
            {
                case PixelFormat.Format1bppIndexed:
                    bitDepth = 1;
                    break;
                case PixelFormat.Format4bppIndexed:
                    bitDepth = 4;
                    break;
                case PixelFormat.Format8bppIndexed:
                    bitDepth = 8;
                    break;
                case PixelFormat.Format16bppRgb555:
                case PixelFormat.Format16bppRgb565:
                    bitDepth = 16;
                    break;
                case PixelFormat.Format24bppRgb:
                    bitDepth = 24;
                    break;
                case PixelFormat.Format32bppArgb:
                case PixelFormat.Format32bppRgb:
                    bitDepth = 32;
                    break;
                default:
                    bitDepth = 24;
                    break;

            }

            // With no destination stream, nothing is written and HttpContentType is left
            // unchanged.
            if (imageData.ImageDestinationStream != null)
            {
                int currentPage = 0;
                int pageCount = 1;
                // The numbers use invariant culture, so resolutions print as "300" regardless of
                // server locale.
                DumpStreamWrite(imageData, "A stub for an ImageDrawable\n");
                DumpStreamWrite(imageData, "width = " + bitmap.Width.ToString(CultureInfo.InvariantCulture) + "\n");
                DumpStreamWrite(imageData, "height = " + bitmap.Height.ToString(CultureInfo.InvariantCulture) + "\n");
                DumpStreamWrite(imageData, "imageResolutionX = " + bitmap.HorizontalResolution.ToString(CultureInfo.InvariantCulture) + "\n");
                DumpStreamWrite(imageData, "imageResolutionY = " + bitmap.VerticalResolution.ToString(CultureInfo.InvariantCulture) + "\n");
                DumpStreamWrite(imageData, "imageBitDepth = " + bitDepth.ToString(CultureInfo.InvariantCulture) + "\n");                                
                DumpStreamWrite(imageData, "End of A Stub Drawable Info\n");
                DumpStreamWrite(imageData, "curPage = " + currentPage.ToString(CultureInfo.InvariantCulture) + "\n");
                DumpStreamWrite(imageData, "A Stub DocInfo Data\n");
                DumpStreamWrite(imageData, "numPages = " + pageCount.ToString(CultureInfo.InvariantCulture) + "\n");
                DumpStreamWrite(imageData, "End of DocInfo Data");
                imageData.HttpContentType = "image/png";
            }
        }
        /// <summary>
        /// Writes data as text into the response stream
        /// </summary>
        private void DumpStreamWrite(ImageComponentData imageData, String text)
        {
            // Write failures are logged and swallowed. Later writes still run, so the stream may
            // receive partial text.
            try
            {
                if (imageData.ImageDestinationStream != null)
                {
                    Byte[] textBytes = System.Text.Encoding.UTF8.GetBytes(text);
                    imageData.ImageDestinationStream.Write(textBytes, 0, textBytes.Length);
                }
            }
            catch (Exception e)
            {
                string msg = String.Format(CultureInfo.InvariantCulture, "exception writing into imageDestinationStream: {0}", e.Message);
                DebugTrace.ErrorFormat(-1, msg);
            }            
        }
        
        /// <summary>
        /// Saves the image as PNG into a temporary file and copies that file into the response stream
        /// </summary>
        private void DumpImageFileToImageResponseStream(ImageComponentData imageData, Bitmap bitmap)
        {
            // The same request parameters yield the same path, and FileMode.Create overwrites
            // whatever file is already there.
            string imageFilePath = imageData.GetImageFilePath();

            if (imageFilePath != null)
            {
                // Now save image to a file.
                imageFilePath = imageFilePath + ".png";
                using (Stream fileStream = new FileStream(imageFilePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    bitmap.Save(fileStream, System.Drawing.Imaging.ImageFormat.Png);

                    // Write the Stream to the imageDestinationStream.
                    fileStream.Flush();
                    // Save leaves the position at the end of the stream. Without rewinding, the
                    // copy loop would read no bytes.
                    long position = fileStream.Seek(0, SeekOrigin.Begin);
                    int bufferSize = 64000;
                    byte[] readBuffer = new byte[bufferSize];

                    long bytesToRead = fileStream.Length;

                    while (bytesToRead > 0)
                    {
                        // Copies in chunks of at most 64000 bytes. For example, 150000 bytes go as
                        // 64000, 64000 and 22000.
                        int bytesFromStream = (bytesToRead > bufferSize ? bufferSize : (int)bytesToRead);
                        bytesToRead -= bytesFromStream;
                        // read the number of bytes equal to Buffer Size each iteration into the Buffer :
                        fileStream.Read(readBuffer, 0, bytesFromStream);
                        imageData.ImageDestinationStream.Write(readBuffer, 0, bytesFromStream);
                    }
                    fileStream.Close();
                }
                // Since this is a simulation of image data, we will remain the HttpContentType
                // as PNG no matter what type the image data was requested as.
                imageData.HttpContentType = "image/png";
                // cleanup I/O resources after using
                File.Delete(imageFilePath);
            }
        }
    }
}
