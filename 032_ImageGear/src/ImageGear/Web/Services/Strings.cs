using System.Globalization;
using System.Resources;

namespace ImageGear.Web.Services
{
    /// <summary>
    /// The strings of Strings.resx (embedded as ImageGear.Web.Services.Strings.resources), read through the ResourceManager.
    /// </summary>
    internal static class Strings
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("ImageGear.Web.Services.Strings", typeof(Strings).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string Type => resourceManager.GetString("Type", Culture);
        internal static string MissingScriptManager => resourceManager.GetString("MissingScriptManager", Culture);
        internal static string ThumbnailListClientDebugErrorLevel => resourceManager.GetString("ThumbnailListClientDebugErrorLevel", Culture);
        internal static string ThumbnailListDataBindingType => resourceManager.GetString("ThumbnailListDataBindingType", Culture);
        internal static string ThumbnailListDocIdentifier => resourceManager.GetString("ThumbnailListDocIdentifier", Culture);
        internal static string ThumbnailListDocumentIdentifier => resourceManager.GetString("ThumbnailListDocumentIdentifier", Culture);
        internal static string ThumbnailListPageNumberIsNot => resourceManager.GetString("ThumbnailListPageNumberIsNot", Culture);
        internal static string ThumbnailListPageNumberNull => resourceManager.GetString("ThumbnailListPageNumberNull", Culture);
        internal static string ThumbnailListThumbnailSelectionMode => resourceManager.GetString("ThumbnailListThumbnailSelectionMode", Culture);
        internal static string ThumbnailListToolbarLayout => resourceManager.GetString("ThumbnailListToolbarLayout", Culture);
        internal static string ThumbnailListUrlFormat => resourceManager.GetString("ThumbnailListUrlFormat", Culture);
        internal static string ThumbnailListUserAgentIs => resourceManager.GetString("ThumbnailListUserAgentIs", Culture);
    }
}
