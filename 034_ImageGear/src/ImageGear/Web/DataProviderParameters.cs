namespace ImageGear.Web
{
    using System.Configuration;

    /// <summary>
    /// The service's settings, read from the appSettings of its web.config.
    /// </summary>
    internal static class DataProviderParameters
    {
        /// <summary>Returns the setting named <paramref name="key"/>, or null when it is not set.</summary>
        internal static string ReadConfigValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
