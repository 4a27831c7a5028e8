using System.Globalization;
using System.Resources;

namespace ImageGear.Web.Properties
{
    /// <summary>
    /// The strings of Resources.resx (embedded as ImageGear.Web.Properties.Resources.resources), read through the ResourceManager.
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("ImageGear.Web.Properties.Resources", typeof(Resources).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string AspServiceExistsLabel => resourceManager.GetString("AspServiceExistsLabel", Culture);
        internal static string AspServiceExistsText => resourceManager.GetString("AspServiceExistsText", Culture);
        internal static string BackupConfigFileLabel => resourceManager.GetString("BackupConfigFileLabel", Culture);
        internal static string BackupConfigFileText => resourceManager.GetString("BackupConfigFileText", Culture);
        internal static string BackupConfigFileMissingText => resourceManager.GetString("BackupConfigFileMissingText", Culture);
        internal static string ConfigureII7IntegratedAppPoolLabel => resourceManager.GetString("ConfigureII7IntegratedAppPoolLabel", Culture);
        internal static string ConfigurePreII7Label => resourceManager.GetString("ConfigurePreII7Label", Culture);
    }
}
