using System.Globalization;
using System.Resources;

namespace ImageGear.Web.UI
{
    /// <summary>
    /// The strings of Resources.resx (embedded as ImageGear.Web.UI.Resources.resources), read through the ResourceManager.
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("ImageGear.Web.UI.Resources", typeof(Resources).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string ValueOutOfRange => resourceManager.GetString("ValueOutOfRange", Culture);
        internal static string LogBrowserType => resourceManager.GetString("LogBrowserType", Culture);
        internal static string LogHttpBrowserCapabilities => resourceManager.GetString("LogHttpBrowserCapabilities", Culture);
        internal static string ExceptionNoSecurity => resourceManager.GetString("ExceptionNoSecurity", Culture);
    }
}
