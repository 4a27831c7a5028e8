/*
 * Keeps a most-recent list of configuration file names in an XML file under the user's local
 * application data folder, shaped as Configuration, then RecentConfigurations, then one WebConfig
 * element holding a FileName per entry. No state is cached beyond the folder path: each public
 * method reloads the file from disk. PutRecentConfiguration creates the folder and file on first
 * use and later prepends new names, so GetRecentConfigurations returns them newest first.
 * RemoveRecentItem walks the stored nodes in step with that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using System.Xml;

using WebConfigEditor.Models;

namespace WebConfigEditor
{
    internal class LocalConfigService
    {
        #region Constructors
        private LocalConfigService() { }
        #endregion //Constructors

        #region Constants
        private const string FILENAME = "WebConfigEditor.config";
        private const string ROOT_ELEMENT = "Configuration";
        private const string RECENT_ELEMENT = "RecentConfigurations";
        private const string RECENT_ITEMS = "WebConfig";
        /// <summary>
        /// Cap on stored entries; adding a seventh drops the last, oldest one.
        /// </summary>
        private const int MAX_RECENT_COUNT = 6;
        #endregion //Constants

        #region Fields
        private static string _filePath;
        #endregion //Fields

        #region Constructors
        static LocalConfigService()
        {
            // Ends with a separator so FILENAME can be appended directly.
            _filePath =
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                + Path.DirectorySeparatorChar
                + "Lorvefen"
                + Path.DirectorySeparatorChar
                + "Web Config Editor"
                + Path.DirectorySeparatorChar;
        }
        #endregion //Constructors

        #region Public Methods

        public static List<RecentConfiguration> GetRecentConfigurations()
        {
            var items = new List<RecentConfiguration>();

            try
            {

                // A missing file yields an empty list.
                if (File.Exists(_filePath + FILENAME))
                {
                    items = XDocument.Load(_filePath + FILENAME)
                                    .Element(ROOT_ELEMENT)
                                    .Element(RECENT_ELEMENT)
                                    .Elements(RECENT_ITEMS)
                                    .Select(e => new RecentConfiguration((string)e.Element("FileName")))
                                    .ToList();
                }
            }
            catch (XmlException)
            {
                // An unreadable file is deleted and an empty list returned, so the next
                // PutRecentConfiguration starts a new document.
                File.Delete(_filePath + FILENAME);
            }
            
            return items;
        }

        public static bool RecentConfigurationExists(string fileName)
        {
            if (!File.Exists(_filePath + FILENAME))
            {
                return false;
            }
            else
            {
                // Matching is exact, case-sensitive string equality.
                foreach (var cf in GetRecentConfigurations())
                {
                    if (cf.FileName == fileName)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public static void RemoveRecentItem(string name)
        {
            if (!File.Exists(_filePath + FILENAME))
                return; //There's nothing to remove...

            List<RecentConfiguration> items = GetRecentConfigurations();
            XDocument document = XDocument.Load(_filePath + FILENAME);
            XNode currNode = document.Element(ROOT_ELEMENT).Element(RECENT_ELEMENT).FirstNode;
            XNode nextNode = null;

            foreach (var item in items)
            {
                // NextNode is read before any Remove, because a removed node has no parent and no
                // longer links to its sibling.
                nextNode = currNode.NextNode;

                if (item.FileName == name)
                {
                    currNode.Remove();
                }

                currNode = nextNode;
            }

            // Saved even when no entry matched.
            document.Save(_filePath + FILENAME);
        }

        public static void PutRecentConfiguration(string fileName)
        {
            XDocument document = null;

            if (!File.Exists(_filePath + FILENAME))
            {
                System.IO.Directory.CreateDirectory(_filePath);

                // File.Create leaves an empty file; the using closes it before the final Save
                // writes the document.
                using (var file = File.Create(_filePath + FILENAME))
                {
                    document = new XDocument();
                    document.Add(
                        new XElement(ROOT_ELEMENT,
                            new XElement(RECENT_ELEMENT,
                                new XElement(RECENT_ITEMS,
                                   new XElement("FileName", fileName)
                                )
                            )
                        )
                    );
                }
            }
            else
            {
                // A name already stored is neither added again nor moved to the front.
                if (RecentConfigurationExists(fileName))
                    return;

                document = XDocument.Load(_filePath + FILENAME);

                XElement newRecent = new XElement(RECENT_ITEMS,
                                        new XElement("FileName", fileName)
                                     );
                if (document.Element(ROOT_ELEMENT).Element(RECENT_ELEMENT).Nodes().Count() > 0)
                {
                    document.Element(ROOT_ELEMENT).Element(RECENT_ELEMENT).FirstNode.AddBeforeSelf(newRecent);

                    // Example: six entries plus the prepended one make seven, so one pass removes
                    // the last node.
                    while (document.Element(ROOT_ELEMENT).Element(RECENT_ELEMENT).Nodes().Count() > MAX_RECENT_COUNT)
                    {
                        document.Element(ROOT_ELEMENT).Element(RECENT_ELEMENT).LastNode.Remove();
                    }
                }
                else
                {
                    // An empty container simply receives the entry.
                    document.Element(ROOT_ELEMENT).Element(RECENT_ELEMENT).Add(newRecent);
                }

            }

            document.Save(_filePath + FILENAME);
        }

        #endregion //Public Methods
    }
}
