using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Globalization;
using System.Drawing;
using System.IO;

namespace ImageGear.Web
{
  // Mod Note: we are deriving from the PegasusComponentData base class and adding members to it
  /// <summary>
  /// Stores image-specific transformation
  /// elements in addition to the base class.
  /// </summary>
  public class ImageComponentData : PegasusComponentData
  {
#region Private Member Variables

    private RectangleF _imageCropBox;
    private Size _imageDimensions;
    private double _imageScale;
    private int _imageBitDepth;
    private SizeF _imageResolution;
    private String _imageFormat;
    private String _igContentType;
    private int _pageIndex;
    private int _imageQuality;
    private Size _imageThumbnail;
    private ImageAction _action;
    private NameValueCollection _queryOptions;
    private bool _isVectorOutput;

#endregion

#region Constructor

    /// <summary>
    /// Every instance starts from the defaults in initDefaults, so QueryOptions is never null
    /// unless a caller assigns null.
    /// </summary>
    public ImageComponentData()
    {
      initDefaults();
    }    
    
#endregion

#region Public Properties
    
    public bool IsVectorOutput
    {
      get
      {
        return _isVectorOutput;
      }
      set
      {
        _isVectorOutput = value;
      }
    }

    public Size ImageThumbnail
    {
      get
      {
        return _imageThumbnail;
      }
      set
      {
        _imageThumbnail = value;
      }
    }

    public int ImageQuality
    {
      get
      {
        return _imageQuality;
      }
      set
      {
        _imageQuality = value;
      }
    }

    public int PageIndex
    {
      get
      {
        return _pageIndex;
      }
      set
      {
        _pageIndex = value;
      }
    }

    public String IgContentType
    {
      get
      {
        return _igContentType;
      }
      set
      {
        _igContentType = value;
      }
    }
        
    public String ImageFormat
    {
      get
      {
        return _imageFormat;
      }
      set
      {
        _imageFormat = value;
      }
    }

    public SizeF ImageResolution
    {
      get
      {
        return _imageResolution;
      }
      set
      {
        _imageResolution = value;
      }
    }

    public int ImageBitDepth
    {
      get
      {
        return _imageBitDepth;
      }
      set
      {
        _imageBitDepth = value;
      }
    }
        
    public ImageAction Action
    {
      get
      {
        return _action;
      }
      set
      {
        _action = value;
      }
    }

    public RectangleF ImageCropBox
    {
        get
        {
            return _imageCropBox;
        }
        set
        {
            _imageCropBox = value;
        }
    }

    public Size ImageDimensions
    {
        get
        {
            return _imageDimensions;
        }
        set
        {
            _imageDimensions = value;
        }
    }

    public double ImageScale
    {
      get { return _imageScale; }
      set { _imageScale = value; }
    }

    public NameValueCollection QueryOptions
    {
      get
      {
        return _queryOptions;
      }
      set
      {
        _queryOptions = value;
      }
    }

#endregion

#region Public Methods       

    /// <summary>
    /// Tokenizes the input string into individual strings. Where log messages contain information about resized image this function is used to get the values back from a log string.
    /// </summary>
    /// <param name="logMsg">Log message that is to be tokenized</param>
    /// <returns>A generic list containing tokenized log string</returns>
    internal static List<string> TokenizeInput(string logMsg)
    {
        List<string> sList;
        //split based on whitespace and punctuation
        string[] str = logMsg.Split(' ', ',', '(', ')', ':', '{', '}');
        if (str.Length < 1)
        {
            return null;
        }
        else
        {
            // The capacity of 1 is only an initial size, and the list grows as tokens are added.
            sList = new List<string>(1);
            foreach (string arg in str)
            {
                // Adjacent delimiters yield empty pieces, which are dropped. For example, "width:
                // 100, height: 50" splits into width,"",100,"",height,"",50 and becomes [width,
                // 100, height, 50].
                if (!string.IsNullOrEmpty(arg))
                {
                    if (arg.Contains('{'))
                    {
                        if (arg.Length > 1)
                        {
                            string modified = arg.Replace("{", string.Empty);
                            sList.Add(modified);
                        }
                    }
                    else if (arg.Contains('}'))
                    {
                        if (arg.Length > 1)
                        {
                            string modified = arg.Replace("}", string.Empty);
                            sList.Add(modified);
                        }
                    }
                    else
                    {
                        sList.Add(arg);
                    }
                }
                else
                {
                    continue;
                }                
            }
            return sList;
        }
    }
    /// <summary>
    /// Reads the page information that AccImageComponent.LoadPageInfo writes (&lt;Page&gt;name=value&amp;...&lt;/Page&gt;)
    /// into names and values, alternating, in the order ImageAttributes takes them: width, height, resolutions, bit
    /// depth, paginated page count, content type (the page information gives none), raster (no vector data), page count.
    /// </summary>
    internal static List<string> _attributesParse(string pageInfo)
    {
        var page = new Dictionary<string, string>();
        // Everything before the first '=' is the name and everything after it is the value, so
        // values may themselves contain '='. A pair with no '=' gives IndexOf of -1, so both name
        // and value become the whole pair. When a name repeats, the last occurrence wins.
        foreach (string pair in pageInfo.Replace("<Page>", string.Empty).Replace("</Page>", string.Empty).Split('&'))
            page[pair.Split('=')[0]] = pair.Substring(pair.IndexOf('=') + 1);
        // Names absent from the page information yield an empty string rather than throwing.
        string Value(string name) => page.TryGetValue(name, out string value) ? value : string.Empty;
        // The result always has 18 entries in fixed name/value order. For example,
        // "<Page>width=10&height=20</Page>" starts [width, 10, height, 20, horizontalResolution,
        // "", ...]. isRaster is "False" only when vectorData is exactly "true", matched
        // case-sensitively; anything else, including absence, gives "True".
        return new List<string> { "width", Value("width"), "height", Value("height"),
            "horizontalResolution", Value("horizontalResolution"), "verticalResolution", Value("verticalResolution"),
            "bitDepth", Value("bitDepth"), "paginatedPageCount", Value("paginatedPageCount"), "contentType", string.Empty,
            "isRaster", (Value("vectorData") != "true").ToString(), "pageCount", Value("pageCount") };
    }
    /// <summary>
    /// Returns the Image file path at the destination URL
    /// </summary>
    /// <returns>a filepath</returns>
    internal string GetImageFilePath()
    {
        string filePath;
        //if a processed URL is specified use the current location
        if (this.ImageProcessedUrl != null && this.ImageProcessedUrl.AbsolutePath.Length != 0)
        {
            //Fetch the path to the image on the server
            filePath = Directory.GetCurrentDirectory().ToString(CultureInfo.InvariantCulture) + this.DirectoryTemp + Path.GetFileNameWithoutExtension(this.ImageProcessedUrl.AbsolutePath);
        }
        else
        {
            // Create a file name - it really doesn't matter what it is and we'll never use it here
            filePath = Path.GetTempPath() + "ig_temporary_input_";

            // Without a request path, a fresh GUID makes the name unique, so repeated calls never
            // share a file.
            if (this.ImageRequestUrl == null || string.IsNullOrEmpty(this.ImageRequestUrl.AbsolutePath))
            {
                // If no request URL is given, then get a random GUID value
                filePath += System.Guid.NewGuid().ToString();
            }
            else
            {
                filePath += Path.GetFileNameWithoutExtension(this.ImageRequestUrl.AbsolutePath);
            }
        }

        //append the action to the file name
        filePath = filePath + "_" + this.Action.ToString();

        // These parameters are not needed for DocInfo or PageinfoAction operations, and in fact they do not exist
        // in these protocols which would generate an error if they were attempted to be accessed.
        if (this.Action != ImageAction.QueryDocumentInformation && this.Action != ImageAction.QueryPageInformation)
        {
            // The suffixes encode the request parameters so that different requests map to
            // different files. For example, ScaleCrop with quality 50, scale 0.5 and crop box
            // 10,20,100,80 gives "<base>_ScaleCrop_50_0.5_10_20_100_80". Invariant culture keeps
            // "0.5" from becoming "0,5".
            filePath = filePath + "_" + this.ImageQuality.ToString(CultureInfo.InvariantCulture);
        }

        // These parameters are only needed for scaling ops
        if (this.Action == ImageAction.Scale || this.Action == ImageAction.ScaleCrop)
        {
            filePath = filePath + "_" + this.ImageScale.ToString(CultureInfo.InvariantCulture);
        }

        // These parameters are only needed for the ScaleCrop operation
        if (this.Action == ImageAction.ScaleCrop)
        {
            filePath = filePath + "_" + this.ImageCropBox.Left.ToString(CultureInfo.InvariantCulture) +
                "_" + this.ImageCropBox.Top.ToString(CultureInfo.InvariantCulture) +
                "_" + this.ImageCropBox.Width.ToString(CultureInfo.InvariantCulture) +
                "_" + this.ImageCropBox.Height.ToString(CultureInfo.InvariantCulture);
        }

        if (this.ImageProcessedUrl != null && !string.IsNullOrEmpty(this.ImageProcessedUrl.AbsolutePath))
        {
            // Without a processed URL, the path has no extension at this point.
            filePath = filePath + Path.GetExtension(this.ImageProcessedUrl.AbsolutePath);
        }
        return filePath;
    }

#endregion

#region Private Methods

    /// <summary>
    /// ImageScale 1.0 means unscaled output. Format and content type default to PNG, which matches
    /// what the unlicensed path always produces.
    /// </summary>
    private void initDefaults()
    {
        ImageScale = 1.0;
        ImageQuality = 50;
        ImageFormat = "image/png";
        IgContentType = "image/png";
        IsVectorOutput = false;
        QueryOptions = new NameValueCollection();        
    }       

#endregion
  }
}
