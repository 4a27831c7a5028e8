using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Text;

namespace ImageGear.Web
{
    /// <summary>
    /// Represents a pegasus component which performs performs idempotent processing of data to produce an output in the form of something to be added to the request buffer.
    /// </summary>
    /// <remarks>
    /// Some components process audio streams, image streams. Regardless of the definition, each component is a black box which produces cacheable work product of data. Once a component has produced data, it will be knocked from the pipeline, resulting in an attempt to deliver data to the user agent.
    /// </remarks>
    public abstract class PegasusComponent
    {
        /// <summary> 
        /// The cached product version information.
        /// </summary>
        private static string _productVersion = null;

        /// <summary> 
        /// The cached major product version information.
        /// </summary>
        private static string _majorProductVersion = null;
      
        /// <summary>
        /// Defaults to false, so a component is treated as unlicensed until this is set.
        /// </summary>
        private bool _isImGearControlLicensed;

        // Abstract Methods
        /// <summary> 
        /// When overriden ina derived clas, performs the task as layed out by the current ImageComponentData.
        /// </summary>
        public abstract int PerformTask();

        /// <summary> 
        /// When overriden in a derived class, shuts down the asynchronous tasks used to process the current ImageComponentData.
        /// </summary>
        public abstract void Shutdown();

        /// <summary> 
        /// Gets or sets the image component data associated with the current task.
        /// </summary>
        public abstract PegasusComponentData ImageDataRequest { get; set; }

        /// <summary> 
        /// Default constructor.
        /// </summary>
        protected PegasusComponent() { }

        /// <summary> 
        /// Gets or sets whether the PegasusComponent has a valid ImageGear for .NET Control license.
        /// </summary>
        public bool IsControlLicensed
        {
            get { return _isImGearControlLicensed; }
            set { _isImGearControlLicensed = value; }
        }

        /// <summary> 
        /// Returns the current assemblies product version.
        /// </summary>
        public static string ProductVersion()
        {
            // The version is read from the assembly once and then reused; an empty value is read
            // again on the next call.
            if (string.IsNullOrEmpty(_productVersion))
                _productVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                                    
            return _productVersion;
        }

        /// <summary> 
        /// Returns the current assemblies major product version.
        /// </summary>
        public static string MajorProductVersion()
        {
            if (string.IsNullOrEmpty(_majorProductVersion))
            {
                string productVer = ProductVersion();
                if (!string.IsNullOrEmpty(productVer))
                {
                    // Version.ToString always contains a dot, so IndexOf does not return -1 here.
                    _majorProductVersion = productVer.Remove(productVer.IndexOf('.'));
                }
            }
            return _majorProductVersion;
        }

        /// <summary>
        /// Performs a task as requested from the requestManager while unlicensed.
        /// </summary>
        /// <returns> The HResult value from the call.</returns>
        public int PerformUnlicensedTask(ImageComponentData imageComponentData)
        {
            // Each action gets a generated demo image or sample document details instead of real
            // processing.
            switch (imageComponentData.Action)
            {
                case ImageAction.QueryDocumentInformation:
                    {
                        return _QueryImageDocument(imageComponentData);
                    }
                case ImageAction.QueryPageInformation:
                    {
                        return _QueryImagePage(imageComponentData);
                    }
                case ImageAction.Full:
                    {
                        return _Full(imageComponentData);
                    }
                case ImageAction.Scale:
                    {
                        return _Scale(imageComponentData);
                    }
                case ImageAction.ScaleCrop:
                    {
                        return _ScaleCrop(imageComponentData);
                    }
                case ImageAction.Thumbnail:
                    {
                        return _Thumbnail(imageComponentData);
                    }
                // DoNothing and any unknown action return -1 and write nothing to the output.
                case ImageAction.DoNothing:
                default:
                    {
                        return -1;
                    }
            }               
        }

        /// <summary>
        /// Converts the string valua to an array of int.
        /// </summary>
        /// <returns>The array of values.</returns>
        internal int[] ConvertStringToIntArray(string optionValues )
        {
            // At most four values are read, and missing or unparsable entries stay 0, so
            // "255,0x10" gives {255, 16, 0, 0}.
            const int countMax = 4;
            int[] rgb = new int[countMax];      // Initialized to 0
            char[] sep = new Char[] { ',', ';' };
            if (optionValues != null)
            {
                if (optionValues.Length > 0)
                {
                    // Lowercasing first means a "0X" prefix is also found and stripped.
                    optionValues = optionValues.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    string[] split = optionValues.Split(sep);
                    int countStrings = Math.Min(split.Length, countMax);
                    for (int i = 0; i < countStrings; i++)
                    {
                        // The prefix must be removed because HexNumber parsing does not accept
                        // "0x".
                        if (split[i].Contains("0x"))    // hex parsing requires removal of prefix
                        {
                            split[i] = split[i].Replace("0x", string.Empty);
                            bool parsedProperly = Int32.TryParse(split[i], NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo, out rgb[i]);
                        }
                        else
                        {
                            bool parsedProperly = Int32.TryParse(split[i], out rgb[i]);
                        } 
                    }
                }                
            }
            return rgb;
        }      

        /// <summary>
        /// Creates a bitmap with the specified scaling and crop region.
        /// </summary>
        /// <returns>The image.</returns>
        private Bitmap createSampleImage(double scale, Rectangle cropRegion)
        {
            // The demo page is 1024 by 1280 pixels at scale 1, so a scale of 0.5 gives 512 by 640.
            double imageDimX = 1024.0 * scale;
            double imageDimY = 1280.0 * scale;

            float resolution = 300;
            
            string sampleIndicator = "DEMO";
            // Adding 0.5 before the cast rounds to the nearest pixel instead of truncating.
            Bitmap bitmap = new Bitmap((int)(imageDimX + 0.5), (int)(imageDimY + 0.5), PixelFormat.Format24bppRgb);
            bitmap.SetResolution(resolution, resolution);
            Font font = new Font("Courier New", 12, FontStyle.Bold);
            Brush brush = new SolidBrush(Color.Black);
            Graphics graphics = Graphics.FromImage(bitmap);
            graphics.FillRectangle(Brushes.AntiqueWhite, 0, 0, (float)imageDimX, (float)imageDimY);

            // A scale of 0 is treated as 1 so the later divisions by scale stay finite, but the
            // bitmap size above was already computed from the given scale.
            if (scale != 0.0 && scale != 1.0)
            {
                graphics.ScaleTransform((float)scale, (float)scale);
            }
            else
            {
                scale = 1.0;
            }

            graphics.DrawString(sampleIndicator, font, brush, 1, (int)font.GetHeight(resolution));

            // Positions are divided by scale because the transform multiplies them again, placing
            // the text at the scaled page's middle and bottom.
            graphics.DrawString(sampleIndicator, font, brush, 1, (int)(imageDimY / scale / 2.0));

            graphics.DrawString(sampleIndicator, font, brush, 1, (int)((imageDimY / scale) - (2.0 * font.GetHeight(resolution))));

            // A crop with zero width or height means no crop and returns the whole bitmap.
            if (cropRegion.Width > 0 && cropRegion.Height > 0)
            {
                Bitmap resultsBitmap = new Bitmap(cropRegion.Width, cropRegion.Height, PixelFormat.Format24bppRgb);
                resultsBitmap.SetResolution(resolution, resolution);
                graphics.ResetTransform();
                // The crop region is in pixels of the scaled bitmap, and parts outside it are left
                // blank.
                Graphics.FromImage(resultsBitmap).DrawImage(bitmap, new Rectangle(0, 0, cropRegion.Width, cropRegion.Height), cropRegion, GraphicsUnit.Pixel);
                bitmap.Dispose();
                return resultsBitmap;
            }
            graphics.ResetTransform();
            return bitmap;
        }
        
        /// <summary>
        /// Query a document and return the IntermediateDocumentInformation to the output.
        /// </summary>
        /// <returns>The Hresult from the operation.</returns>
        private int _QueryImageDocument(ImageComponentData imageComponentData)
        {
            int result = 0;
            try
            {
                IntermediateDocumentInformation interdocinfo = new IntermediateDocumentInformation();               
                interdocinfo.formatId = 1;
                interdocinfo.format = "Sample";
                interdocinfo.formatDescription = "Sample File Format";
                interdocinfo.contentType = "image/bitmap";
                interdocinfo.isRaster = true;
                interdocinfo.isVector = false;
                interdocinfo.isSvgCompliant = false;
                interdocinfo.pageCount = 1;
                // Serialization rewinds the destination stream and writes from offset 0.
                interdocinfo.SerializeToStream(imageComponentData.ImageDestinationStream);
            }           
            catch (Exception e)
            {
                // Any failure is logged and reported as -1 instead of being thrown.
                result = -1;
                string errString = String.Format("Error _setImageDocumentInformation: {0}", e.Message);
                TraceLogger.Instance.Error(-1, errString);
            }
            return result;
        }
        
        /// <summary>
        /// Query a document page and return the IntermediateImageinformation to the output.
        /// </summary>
        /// <returns>The Hresult from the operation.</returns>
        private int _QueryImagePage(ImageComponentData imageComponentData)
        {
            int result = 0;
            // Page information always describes the unscaled, uncropped demo page.
            Bitmap bitmap = createSampleImage(1.0, new Rectangle(0, 0, 0, 0));
            _setImageBitmapData(imageComponentData, bitmap);
            bitmap.Dispose();
            return result;
        }

        /// <summary>
        /// Full Action Method
        /// </summary>
        /// <returns>The Hresult from the operation.</returns>
        private int _Full(ImageComponentData imageComponentData)
        {
            int result = 0;
            // Ignore scale for full image size
            Bitmap bitmap = createSampleImage(1.0, new Rectangle(0, 0, 0, 0));
            _setTempFileImageResults(imageComponentData, bitmap);
            bitmap.Dispose();
            
            return result;
        }

        /// <summary>
        /// Scale Action Method
        /// </summary>
        /// <returns>The Hresult from the operation.</returns>
        private int _Scale(ImageComponentData imageComponentData)
        {
            int result = 0;
            Bitmap bitmap = createSampleImage(imageComponentData.ImageScale, new Rectangle(0, 0, 0, 0));
            _setTempFileImageResults(imageComponentData, bitmap);
            bitmap.Dispose();
            
            return result;
        }

        /// <summary>
        /// Scale Crop Action Method
        /// </summary>
        /// <returns>The Hresult from the operation.</returns>
        private int _ScaleCrop(ImageComponentData imageComponentData)
        {
            int result = 0;

            // Crop coordinates are truncated toward zero when converted to whole pixels.
            Rectangle cropRegion = new Rectangle((int)imageComponentData.ImageCropBox.Left, (int)imageComponentData.ImageCropBox.Top, (int)imageComponentData.ImageCropBox.Width, (int)imageComponentData.ImageCropBox.Height);
            Bitmap bitmap = createSampleImage(imageComponentData.ImageScale, cropRegion);
            _setTempFileImageResults(imageComponentData, bitmap);
            bitmap.Dispose();
            return result;
        }

        /// <summary>
        /// Thumbnail Action Method
        /// </summary>
        /// <returns>The Hresult from the operation.</returns>
        private int _Thumbnail(ImageComponentData imageComponentData)
        {
            int result = 0;

            // get the full sized image: No scale, no crop
            Rectangle cropRegion;
            cropRegion = new Rectangle(0, 0, 0, 0);
            Bitmap bitmap = createSampleImage(1.0, cropRegion);

            // Calculate scale factor    
            double scaleRatio = Math.Min((double)(imageComponentData.ImageThumbnail.Width) / (double)bitmap.Width, 
                (double)(imageComponentData.ImageThumbnail.Height) / (double)bitmap.Height);
            // The full-size bitmap is only needed for its dimensions and is released before the
            // scaled one is made.
            bitmap.Dispose();

            // get a scaled version of the image
            bitmap = createSampleImage(scaleRatio, cropRegion);
            _setTempFileImageResults(imageComponentData, bitmap);
            bitmap.Dispose();
           
            return result;
        }

        /// <summary>
        /// Sets the the ImageInformation from the bitmap as the results of the request.
        /// </summary>
        private void _setImageBitmapData(ImageComponentData imageComponentData, Bitmap bitmap)
        {
            // Formats not listed in the switch are reported as 24 bits.
            int bitDepth = 24;
            PixelFormat pixFormat = bitmap.PixelFormat;

            switch (pixFormat)
            {
                case System.Drawing.Imaging.PixelFormat.Format1bppIndexed:
                    {
                        bitDepth = 1;
                        break;
                    }
                case System.Drawing.Imaging.PixelFormat.Format4bppIndexed:
                    {
                        bitDepth = 4;
                        break;
                    }
                case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
                    {
                        bitDepth = 8;
                        break;
                    }
                case System.Drawing.Imaging.PixelFormat.Format16bppRgb555:
                case System.Drawing.Imaging.PixelFormat.Format16bppRgb565:
                    {
                        bitDepth = 16;
                        break;
                    }
                case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                    {
                        bitDepth = 24;
                        break;
                    }
                case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
                    {
                        bitDepth = 32;
                        break;
                    }
                default:
                    {
                        bitDepth = 24;
                        break;
                    }
            }
            // Nothing is written and the content type is left unchanged when there is no
            // destination stream.
            if (imageComponentData.ImageDestinationStream != null)
            {
                _appendStream(imageComponentData, "# IgRequestBmpInformation -------- Showing all at once -------- \r\n"); 
                _appendStream(imageComponentData, "w:" + bitmap.Width.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\r\n");
                _appendStream(imageComponentData, "h:" + bitmap.Height.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\r\n");
                _appendStream(imageComponentData, "res_x:" + bitmap.HorizontalResolution.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\r\n");
                _appendStream(imageComponentData, "res_y:" + bitmap.VerticalResolution.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\r\n");
                _appendStream(imageComponentData, "d:" + bitDepth.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\r\n");
                _appendStream(imageComponentData, "# Unique pixels -------- \r\n");
                // The unique colour count is always written as 0.
                _appendStream(imageComponentData, "c:" + (0).ToString(System.Globalization.CultureInfo.InvariantCulture) + "\r\n");
                _appendStream(imageComponentData, "# IgResponseBmpInformation Complete -------- \r\n");
                _appendStream(imageComponentData, global::A.GHE.B(22572) + (1).ToString(System.Globalization.CultureInfo.InvariantCulture) + global::A.GHE.B(22595));
                _appendStream(imageComponentData, "ContentType: image/vnd.just.text\r\n");
                imageComponentData.HttpContentType = "image/vnd.just.text";
            }
        }

        /// <summary>
        /// Appends translation of bitmap to the ImageInformation
        /// </summary>
        private void _appendStream(ImageComponentData imageComponentData, string outString)
        {
            Stream stream = null;
            try
            {
                // Write errors are logged and not thrown, so a failed write leaves a partial text
                // block in the output.
                stream = imageComponentData.ImageDestinationStream;
                if (stream != null)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(outString);
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception e)
            {
                String errString = String.Format(CultureInfo.InvariantCulture,"Error _appendImageInformation: {0}", new object[] { e.Message });
                TraceLogger.Instance.Error(-1, errString);
            }
        }
        
        /// <summary>
        /// Sets the the Temporary File Results of the explicit bitmap
        /// </summary>
        private void _setTempFileImageResults(ImageComponentData imageComponentData, Bitmap bitmap)
        {
            // ".png" is added after the name, so a processed URL extension gives names like
            // "x.jpg.png".
            string filename = imageComponentData.GetTempFileName();

            // Convert the image to png and write to filestream
            filename += ".png";
            using (Stream fileStream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite))
            {
                // Write to filestream and reset the iseek to the beginning of the file using the seek value
                bitmap.Save(fileStream, ImageFormat.Png );
                fileStream.Flush();
                long sok = fileStream.Seek(0, SeekOrigin.Begin);

                // Copy the file to the buffer stream out of the filestream
                byte[] fileBuffer = new byte[64000];
                long readLen = fileStream.Length;
                while (readLen > 0)
                {
                    int blockCopylen;
                    if (readLen > 64000)
                    {
                        blockCopylen = 64000;
                        readLen -= 64000;
                    }
                    else
                    {
                        blockCopylen = (int)readLen;
                        readLen = 0;
                    }
                    // The number of bytes written is the requested length, not sizeRead.
                    int sizeRead = fileStream.Read(fileBuffer, 0, blockCopylen);
                    imageComponentData.ImageDestinationStream.Write(fileBuffer, 0, blockCopylen);
                }
                fileStream.Close();
            }
            // Set the content type
            imageComponentData.HttpContentType = "image/png";
                      
            // The temporary file is removed only after a successful copy; an exception leaves it
            // on disk.
            File.Delete(filename);
        }
    }
}
