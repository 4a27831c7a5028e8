namespace A {
    #region Using Directives

    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using System.Linq;
    using WebConfigEditor.Models;

    #endregion

    /// <summary>
    /// Helper class that is used to speed up end user development
    /// </summary>
    internal class RecentConfigurationManager {
        /// <summary>
        /// Constant string that represents the application configuration file name.
        /// </summary>
        private const string ConfigurationFileName = "WebConfigEditor.config";

        /// <summary>
        /// Configuration root element.
        /// </summary>
        private const string ConfigurationElement = "Configuration";

        /// <summary>
        /// RecentConfigurations configuration element.
        /// </summary>
        private const string RecentConfigurationsElement = "RecentConfigurations";

        /// <summary>
        /// WebConfig configuration element.
        /// </summary>
        private const string WebConfigElement = "WebConfig";

        /// <summary>
        /// Maximum number of recent configurations.
        /// </summary>
        private const int MaxRecentConfigurations = 6;

        /// <summary>
        /// Application folder in the Local Application Data folder.
        /// Always ends with a directory separator.
        /// </summary>
        private static string ApplicationFolder;

        /// <summary>
        /// Prevents instantiation.
        /// </summary>
        private RecentConfigurationManager() {
        }

        /// <summary>
        /// Static constructor.
        /// </summary>
        static RecentConfigurationManager() {
            // The folder path is built once per process and always ends with a separator, so file
            // names can be appended to it by plain concatenation.
            ApplicationFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                + Path.DirectorySeparatorChar
                + MLE.B(10251)
                + Path.DirectorySeparatorChar
                + MLE.B(13661)
                + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Returns a List of RecentConfiguration items from the configuration file.
        /// </summary>
        /// <returns>List of RecentConfiguration items.</returns>
        public static List<RecentConfiguration> GetRecentConfigurations() {
			// Starting with an empty list means a missing or unreadable file yields an empty list,
			// never null.
			List<RecentConfiguration> recentConfigurations = new List<RecentConfiguration>();
            try {
                if (File.Exists(RecentConfigurationManager.ApplicationFolder + MLE.B(13512))) {
                    // Each entry element gives one RecentConfiguration from its child's text, in
                    // file order, so index 0 is the newest. A missing child becomes null through
                    // the string cast instead of throwing.
                    recentConfigurations = (from element in XDocument.Load(RecentConfigurationManager.ApplicationFolder + MLE.B(13512))
                    .Element(MLE.B(13557))
                    .Element(MLE.B(13584))
                    .Elements(MLE.B(13625))
                    select new RecentConfiguration((String)element.Element(MLE.B(13644)))).ToList();
                }
            } catch(System.Xml.XmlException) {
                // If the configuration file is corrupted, we delete it.
                File.Delete(RecentConfigurationManager.ApplicationFolder + MLE.B(13512));
            }
            return recentConfigurations;
        }

        /// <summary>
        /// Returns true if the configuration already exists.
        /// </summary>
        /// <param name="fileName">Full path and name of the configuration to check.</param>
        /// <returns>True if the configuration already exists.</returns>
        public static bool ConfigurationExists(string fileName) {
            if (!File.Exists(RecentConfigurationManager.ApplicationFolder + MLE.B(13512))) {
                return false;
            }
            
            // Check if the configuration already exists in the file.
            foreach (var configuration in RecentConfigurationManager.GetRecentConfigurations()) {
                // String equality is ordinal and case-sensitive, so paths differing only in letter
                // case count as different entries.
                if (configuration.FileName == fileName) {
                    return true; // The configuration has already been found.
                }
            }
            return false;
        }

        /// <summary>
        /// Remove a configuration from the recent configurations list.
        /// </summary>
        /// <param name="fileName">Path and name to the configuration file.</param>
        public static void RemoveConfiguration(string fileName) {
            if (!File.Exists(RecentConfigurationManager.ApplicationFolder + MLE.B(13512))) {
                return;
            }

            // The walk below pairs each returned entry with one child node of the list element, in
            // the same order and number.
            var configurations = RecentConfigurationManager.GetRecentConfigurations();

            // Load the configuration file.
            XDocument document = XDocument.Load(RecentConfigurationManager.ApplicationFolder + MLE.B(13512));

            // Get the first recent configuration element.
            XNode currentNode = document.Element(MLE.B(13557)).Element(MLE.B(13584)).FirstNode;
            // The next sibling must be captured before Remove, because a detached node no longer
            // has siblings and its NextNode is null.
            XNode nextNode = null;

            // Loop over all recent configurations.
            foreach (var configuration in configurations) {
                // Get the next element before removing the current one later on.
                nextNode = currentNode.NextNode;
                // Every match is removed, so duplicate entries for the same path all go.
                if (configuration.FileName == fileName) {
                    currentNode.Remove();
                }
                currentNode = nextNode;
            }
            // The document is written back even when nothing matched.
            document.Save(RecentConfigurationManager.ApplicationFolder + MLE.B(13512));
        }

        /// <summary>
        /// Convenience method that adds a new recent configuration to the configuration file.
        /// </summary>
        /// <param name="fileName">Path and name to the configuration file.</param>
        public static void AddConfiguration(string fileName) {
            XDocument document = null;

            // On the first add, the folder and file are created and the new entry becomes the only
            // one.
            if (!File.Exists(RecentConfigurationManager.ApplicationFolder + MLE.B(13512))) {
                // There's no configuration file, so we create one.

                DirectoryInfo directory = Directory.CreateDirectory(RecentConfigurationManager.ApplicationFolder);
                // The stream from File.Create is disposed at once, so its handle is released
                // before Save writes to the same path.
                using (File.Create(RecentConfigurationManager.ApplicationFolder + MLE.B(13512))) {
                    document = new XDocument();
                    document.Add(new XElement(MLE.B(13557),
                        new XElement(MLE.B(13584),
                            new XElement(MLE.B(13625),
                                new XElement(MLE.B(13644), fileName)))));
                }
            } else {
                // A path already in the list keeps its place and is not moved to the front.
                if (RecentConfigurationManager.ConfigurationExists(fileName)) {
                    // The configuration has already been found in the file.
                    return;
                }

                document = XDocument.Load(RecentConfigurationManager.ApplicationFolder + MLE.B(13512));
                XElement newElement = new XElement(MLE.B(13625), new XElement(MLE.B(13644), fileName));

                // Add the new configuration to the file before the first element.
                if (document.Element(MLE.B(13557)).Element(MLE.B(13584)).Nodes().Count() > 0) {
                    // Inserting before the first node keeps the list newest first.
                    document.Element(MLE.B(13557)).Element(MLE.B(13584)).FirstNode.AddBeforeSelf(newElement);
                    // If we have added one configuration too many, delete the last one.
                    while (document.Element(MLE.B(13557)).Element(MLE.B(13584)).Nodes().Count() > RecentConfigurationManager.MaxRecentConfigurations) {
                        // Dropping from the end removes the oldest entries until at most
                        // MaxRecentConfigurations remain; a seventh distinct add leaves six.
                        document.Element(MLE.B(13557)).Element(MLE.B(13584)).LastNode.Remove();
                    }
                } else {
                    // An empty list element simply receives the entry as its only child.
                    document.Element(MLE.B(13557)).Element(MLE.B(13584)).Add(newElement);
                }
            }

            document.Save(RecentConfigurationManager.ApplicationFolder + MLE.B(13512));
        }
    }
}
