using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;

namespace ImageGear.Web
{
    /// <summary>
    /// Extends PegasusComponentData. Used on an ImageComponent on requests to the ImageGear Web Services.
    /// </summary>
    public class ImageComponentData : PegasusComponentData
    {
       
        /// <summary> 
        /// Constructor to create and set properties for ImageComponentData instance.
        /// </summary> 
        public ImageComponentData()
        {
            // Defaults are set here so every new instance starts with scale 1, quality 50, both
            // format strings set and an empty option collection, never null.
            Initialize();
        }  
        
        /// <summary>
        /// Gets or sets whether the image output format is vector or not.
        /// </summary>
        public bool IsVectorOutput { get; set; }

        /// <summary>
        /// Represents a thumnail size image.
        /// </summary>
        public Size ImageThumbnail { set; get; }         

        /// <summary> 
        /// Gets or sets the encode quality of the image.
        /// </summary>
        public int ImageQuality { get; set; }

        /// <summary> 
        /// Gets or sets current page index for the image data.
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary> 
        /// Gets or sets the Content type to be constructed in the HttpResponse.
        /// </summary>
        public string IgContentType { get; set; }

        /// <summary> 
        /// Gets or sets the image format e.g., "MS Computer Graphics".
        /// </summary>
        public string ImageFormat { get; set; }

        /// <summary> 
        /// Gets or sets the image resolution. This is an intermediate value.
        /// </summary>
        public SizeF ImageResolution { set; get; }

        /// <summary> 
        /// Gets or sets the image bit depth. This is an intermediate value.
        /// </summary>
        public int ImageBitDepth { set; get; }
        
        /// <summary> 
        /// Gets or sets a value describing the action to perform of the image.
        /// </summary>
        public ImageAction Action { get; set; }

        /// <summary> 
        /// Gets or sets the image crop box coordinates.
        /// </summary>
        public RectangleF ImageCropBox { set; get; }

        /// <summary> 
        /// Gets or sets the image dimensions.
        /// </summary>
        public Size ImageDimensions { get; set; }

        /// <summary>
        /// Gets or sets the scale factor affecting the image, if modified.
        /// </summary>
        public double ImageScale { get; set; }

        /// <summary> 
        /// Gets or sets the collection of image query related options.
        /// </summary>
        public NameValueCollection QueryOptions { get; set; }

        /// <summary> 
        /// Converts the provides request string to a list of strings.
        /// </summary>
        internal static List<string> ProcessParamStringToList(string optionsRequest)
        {
            // The request is split on spaces, commas, parentheses, colons and braces, so "{a:1,
            // b:2}" yields "a", "1", "b", "2".
            List<string> list;
            char[] cTrimits = { ' ', ',', '(', ')', ':', '{', '}' };
            string[] strings = optionsRequest.Split(cTrimits);
            // Split always returns at least one element, so this null return is never reached;
            // callers still get an empty list for an empty request.
            if (strings.Length < 1)
                return null;
            list = new List<string>(1);
            foreach (string str in strings)
            {
                // Adjacent separators produce empty entries, which are skipped rather than added.
                if (string.IsNullOrEmpty(str))
                    continue;
                // Braces are also split characters, so after the split no piece can contain one
                // and these brace branches never run.
                if (str.Contains('{'))
                {
                    if (str.Length > 1)
                    {
                        string s = str.Replace("{", string.Empty);
                        list.Add(s);
                    }
                    continue;
                }
                if (str.Contains('}'))
                {
                    if (str.Length > 1)
                    {
                        string s = str.Replace("}", string.Empty);
                        list.Add(s);
                    }
                }
                else
                {
                    // Every non-empty token is kept in order, and duplicates are kept.
                    list.Add(str);
                }
            }

            return list;
        
        }       

        /// <summary>
        /// Gets a temporary image file name with the current directory prefix.
        /// </summary>
        /// <returns>The file name.</returns>
        internal string GetTempFileName()
        {
            string filenameBase;

            // A processed URL puts the file under the current directory plus DirectoryTemp;
            // otherwise it goes in the system temp folder.
            if (ImageProcessedUrl != null && ImageProcessedUrl.AbsolutePath.Length > 0)
                filenameBase = (Directory.GetCurrentDirectory() + DirectoryTemp +
                                Path.GetFileNameWithoutExtension(ImageProcessedUrl.AbsolutePath));
            else
            {
                filenameBase = Path.GetTempPath() + "igweb_data";
                // Without any request URL a new GUID keeps the base name distinct between
                // requests.
                if (ImageRequestUrl != null && ImageRequestUrl.AbsolutePath.Length > 0)
                    filenameBase += Path.GetFileNameWithoutExtension(ImageRequestUrl.AbsolutePath);
                else
                    filenameBase += Guid.NewGuid().ToString();
            }
            
            // The action and its parameters are appended so different requests for the same source
            // get different file names.
            filenameBase += ("_action_" + Action); 
                    
            // Query actions produce no encoded image, so quality is left out of their names.
            if ((Action != ImageAction.QueryDocumentInformation) && (Action != ImageAction.QueryPageInformation))
                filenameBase += ("_quality_" + ImageQuality.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // Invariant culture keeps the decimal point fixed, so a scale of 0.5 always gives
            // "_scale_0.5" whatever the server locale.
            if (Action == ImageAction.ScaleCrop || Action == ImageAction.Scale)
                filenameBase += ("_scale_" + ImageScale.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // Only ScaleCrop adds the crop box, e.g. "_x_10_y_20_w_100_h_50".
            if (Action == ImageAction.ScaleCrop)
            {
                filenameBase += ("_x_" + ImageCropBox.Left.ToString(System.Globalization.CultureInfo.InvariantCulture));
                filenameBase += ("_y_" + ImageCropBox.Top.ToString(System.Globalization.CultureInfo.InvariantCulture));
                filenameBase += ("_w_" + ImageCropBox.Width.ToString(System.Globalization.CultureInfo.InvariantCulture));
                filenameBase += ("_h_" + ImageCropBox.Height.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            // Add the extension
            if (ImageProcessedUrl != null && ImageProcessedUrl.AbsolutePath != null && ImageProcessedUrl.AbsolutePath.Length > 0)
                filenameBase += Path.GetExtension(ImageProcessedUrl.AbsolutePath);

            return filenameBase;
        }

        /// <summary>
        /// Performs the initialize task.
        /// </summary>
        private void Initialize()
        {  
            // A scale of 1 means the image is not resized.
            ImageScale = 1;
         
            ImageQuality = 50;
  
            ImageFormat = global::A.GHE.B(22017);
            IgContentType = global::A.GHE.B(22017);

            IsVectorOutput = false;

            QueryOptions = new NameValueCollection();                                 
        }        
    }
}
