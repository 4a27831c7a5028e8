using System;
using System.IO;
using System.Web.UI.Design;
using System.Xml;

namespace ImageGear.Web.UI
{
    /// <summary>
    /// The web.config actions ViewerControlActionList offers at design time: backing up the project's Web.config
    /// before the handler registrations of one IIS pipeline are removed (classic: system.web/httpHandlers;
    /// integrated: system.webServer/handlers), merging the default service settings shipped beside the designer
    /// (Tools/DefaultServices.*.config) into Web.config, and the error log's trace listener. Like the other
    /// configuration helpers of the designer, they edit the file the design host names (IWebApplication).
    /// </summary>
    public partial class ViewerDesigner
    {
        private const string PreII7BackupSuffix = ".PreII7.bak";
        private const string II7IntegratedAppPoolBackupSuffix = ".II7IntegratedAppPool.bak";
        private const string ImageGearServiceName = "ImageGear.Web.ImGearService";

        /// <summary>
        /// Copies Web.config to Web.config.PreII7.bak before the classic-pipeline settings are changed. False when
        /// there is no Web.config or the copy fails.
        /// </summary>
        internal bool BackupPreII7Config()
        {
            return BackupWebConfig(PreII7BackupSuffix);
        }

        /// <summary>
        /// Removes the viewer's classic-pipeline handler registrations (system.web/httpHandlers entries of this
        /// assembly) from Web.config.
        /// </summary>
        internal void DeletePreII7Config()
        {
            RemoveHandlerEntries("configuration/system.web/httpHandlers/add");
        }

        /// <summary>
        /// Copies Web.config to Web.config.II7IntegratedAppPool.bak before the integrated-pipeline settings are
        /// changed. False when there is no Web.config or the copy fails.
        /// </summary>
        internal bool BackupII7IntegratedAppPool()
        {
            return BackupWebConfig(II7IntegratedAppPoolBackupSuffix);
        }

        /// <summary>
        /// Removes the viewer's integrated-pipeline handler registrations (system.webServer/handlers entries of
        /// this assembly) from Web.config.
        /// </summary>
        internal void DeleteII7IntegratedAppPool()
        {
            RemoveHandlerEntries("configuration/system.webServer/handlers/add");
        }

        /// <summary>
        /// Merges the settings file defaultsFile (relative to the designer's folder) into Web.config, unless a
        /// provider named providerName is already there.
        /// </summary>
        internal void ConfigureProvider(string defaultsFile, string providerName)
        {
            XmlDocument doc = LoadWebConfig();
            if (doc == null)
                return;
            if (doc.SelectSingleNode("//providers/add[@name='" + providerName + "']") != null)
                return;
            MergeDefaults(doc, defaultsFile);
        }

        /// <summary>
        /// Adds the error log: the viewer's text trace listener (ImageGearWeb.log) and its switch under
        /// system.diagnostics, when they are not there yet.
        /// </summary>
        internal void ConfigureErrorLog()
        {
            XmlDocument doc = LoadWebConfig();
            if (doc == null)
                return;
            XmlNode diagnostics = GetOrAddElement(doc, doc.DocumentElement, "system.diagnostics");
            XmlNode listeners = GetOrAddElement(doc, diagnostics, "sharedListeners");
            if (listeners.SelectSingleNode("add[@name='imageGearListener']") == null)
            {
                XmlElement listener = doc.CreateElement("add");
                listener.SetAttribute("name", "imageGearListener");
                listener.SetAttribute("type", "System.Diagnostics.TextWriterTraceListener");
                listener.SetAttribute("initializeData", "ImageGearWeb.log");
                listeners.AppendChild(listener);
            }
            XmlNode switches = GetOrAddElement(doc, diagnostics, "switches");
            if (switches.SelectSingleNode("add[@name='imageGearSwitch']") == null)
            {
                XmlElement traceSwitch = doc.CreateElement("add");
                traceSwitch.SetAttribute("name", "imageGearSwitch");
                traceSwitch.SetAttribute("value", "Error");
                switches.AppendChild(traceSwitch);
            }
            SaveWebConfig(doc);
        }

        internal void ConfigureImageGearComponent()
        {
            ConfigureDefaults("Tools/DefaultServices.ImageGearComponent.config");
        }

        internal void ConfigureImageGearPdfComponent()
        {
            ConfigureDefaults("Tools/DefaultServices.ImageGearPdfComponent.config");
        }

        internal void ConfigureImagXpress()
        {
            ConfigureDefaults("Tools/DefaultServices.ImagXpress.config");
        }

        /// <summary>
        /// True when Web.config already registers the image service (ImageGear.Web.ImGearService).
        /// </summary>
        internal bool IsViewerConfigured()
        {
            XmlDocument doc = LoadWebConfig();
            return doc != null &&
                doc.SelectSingleNode("configuration/system.serviceModel/services/service[@name='" + ImageGearServiceName + "']") != null;
        }

        /// <summary>
        /// Sets the viewer's service up: the default file provider, then the service registration.
        /// </summary>
        internal void ConfigureProviders()
        {
            ConfigureProvider("Tools/DefaultServices.DefaultFileProvider.config", "fileprovider");
            AddServicePort();
        }

        /// <summary>
        /// Sets the viewer's web application up: the service (ConfigureProviders) and the error log. Failures are
        /// thrown to the caller, which shows them.
        /// </summary>
        internal void ConfigureWeb()
        {
            if (LoadWebConfig() == null)
                throw new InvalidOperationException("The project's web.config could not be found.");
            if (!IsViewerConfigured())
                ConfigureProviders();
            ConfigureErrorLog();
        }

        private string WebConfigPath()
        {
            IWebApplication webApplication = (IWebApplication)GetService(typeof(IWebApplication));
            if (webApplication == null)
                return null;
            IProjectItem projItem = webApplication.GetProjectItemFromUrl("Web.config");
            return projItem == null ? null : projItem.PhysicalPath;
        }

        private XmlDocument LoadWebConfig()
        {
            string path = WebConfigPath();
            if (path == null || !File.Exists(path))
                return null;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path);
            return doc;
        }

        private void SaveWebConfig(XmlDocument doc)
        {
            doc.Save(WebConfigPath());
        }

        private bool BackupWebConfig(string suffix)
        {
            string path = WebConfigPath();
            if (path == null || !File.Exists(path))
                return false;
            try
            {
                File.Copy(path, path + suffix, true);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        private void RemoveHandlerEntries(string xpath)
        {
            XmlDocument doc = LoadWebConfig();
            if (doc == null)
                return;
            foreach (XmlNode entry in doc.SelectNodes(xpath))
            {
                XmlAttribute type = entry.Attributes["type"];
                if (type != null && type.Value.IndexOf("ImageGear.Web", StringComparison.OrdinalIgnoreCase) >= 0)
                    entry.ParentNode.RemoveChild(entry);
            }
            SaveWebConfig(doc);
        }

        private void ConfigureDefaults(string defaultsFile)
        {
            XmlDocument doc = LoadWebConfig();
            if (doc != null)
                MergeDefaults(doc, defaultsFile);
        }

        /// <summary>
        /// Copies each top-level element of the defaults file's configuration into Web.config's, adding the
        /// children of an element Web.config already has (configSections, appSettings, ...) to it.
        /// </summary>
        private void MergeDefaults(XmlDocument doc, string defaultsFile)
        {
            string designerFolder = Path.GetDirectoryName(typeof(ViewerDesigner).Assembly.Location);
            XmlDocument defaults = new XmlDocument();
            defaults.XmlResolver = null;
            defaults.Load(Path.Combine(designerFolder, defaultsFile.Replace('/', Path.DirectorySeparatorChar)));
            foreach (XmlNode section in defaults.DocumentElement.ChildNodes)
            {
                if (section.NodeType != XmlNodeType.Element)
                    continue;
                XmlNode existing = doc.DocumentElement.SelectSingleNode(section.Name);
                if (existing == null)
                {
                    XmlNode imported = doc.ImportNode(section, true);
                    if (section.Name == "configSections")
                        doc.DocumentElement.PrependChild(imported);
                    else
                        doc.DocumentElement.AppendChild(imported);
                }
                else
                {
                    foreach (XmlNode child in section.ChildNodes)
                        existing.AppendChild(doc.ImportNode(child, true));
                }
            }
            SaveWebConfig(doc);
        }

        private static XmlNode GetOrAddElement(XmlDocument doc, XmlNode parent, string name)
        {
            XmlNode node = parent.SelectSingleNode(name);
            if (node == null)
                node = parent.AppendChild(doc.CreateElement(name));
            return node;
        }
    }
}
