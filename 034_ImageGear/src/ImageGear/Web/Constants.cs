namespace ImageGear.Web
{
    using System.IO;

    /// <summary>
    /// Names and defaults the REST service shares: query parameter names, the values the actions are
    /// passed under, the image defaults and the content types it answers with.
    /// </summary>
    internal static class Constants
    {
        /// <summary>Document identifier that says the real identifier is in the query string
        /// (<see cref="PARAMETER_DOCID"/>), so that '/' and '?' in it are not read as part of the route.</summary>
        internal const string QUERYSET_DOCUMENT_URI_TOKEN = "not_set";

        internal const string PARAMETER_DOCID = "docid";
        internal const string PARAMETER_ACTION_NAME = "action";
        internal const string PARAMETER_SCALE = "scale";
        internal const string PARAMETER_QUALITY = "quality";
        internal const string PARAMETER_COMPRESSION = "compression";
        internal const string PARAMETER_WIDTH = "width";
        internal const string PARAMETER_HEIGHT = "height";
        internal const string PARAMETER_CROP_X = "x";
        internal const string PARAMETER_CROP_Y = "y";
        internal const string PARAMETER_PAGE_START = "pageStart";
        internal const string PARAMETER_PAGE_END = "pageEnd";

        /// <summary>Action values: the names of <see cref="ImageAction"/> the service passes as
        /// <see cref="PARAMETER_ACTION_NAME"/> (ImageAction.X.ToString()).</summary>
        internal const string ACTION_FULL_IMAGE = "Full";
        internal const string ACTION_IMAGE_THUMBNAIL = "Thumbnail";
        internal const string ACTION_IMAGE_SCALECROP = "ScaleCrop";

        internal const string DEFAULTS_SCALE = "1";
        internal const string DEFAULTS_QUALITY = "85";
        internal const string DEFAULTS_COMPRESSION = "lossy";
        /// <summary>A compression value starting with this forbids scaling, thumbnails and crops.</summary>
        internal const string QUALITY_LOSSLESS_TOKEN = "lossless";

        internal const string HEADER_ACCEPT_ENCODING = "Accept-Encoding";

        /// <summary>The content types the image component answers with; the first is the vector page,
        /// the only one the service compresses.</summary>
        internal static readonly string[] RECOGNIZED_CONTENT_TYPES = new string[]
        {
            "image/svgz", "image/png", "image/jpeg", "image/tiff", "application/json;charset=UTF-8"
        };

        /// <summary>Hands back <paramref name="replacement"/> in place of <paramref name="current"/>.</summary>
        internal static T Exchange<T>(T current, T replacement)
        {
            return replacement;
        }

        /// <summary>Wraps the bytes in a stream positioned at the start.</summary>
        internal static MemoryStream _bytesToStream(byte[] bytes)
        {
            return new MemoryStream(bytes);
        }
    }
}
