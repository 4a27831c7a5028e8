/*
 * Edits a web configuration document through cached node references. Init finds the appSettings
 * entries, the webHttpBinding named "Buffered", its readerQuotas child and the requestLimits
 * element, and the properties read or write attributes on those nodes. InitializeDefault merges
 * embedded defaults into the document and runs Init again, so the cache sees nodes the merge
 * added. The other methods remove handler entries, rename the service to its fully qualified name,
 * mark matching endpoints as buffered and rewrite a component assembly reference. Export builds a
 * configuration tree in another document from the cached nodes, the service element and the
 * default compilation assemblies.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using System.Globalization;

namespace WebConfigEditor.Models
{
    /// <summary>
    /// All lookups and edits run against the document given to the constructor, through the base
    /// class's XPath and attribute helpers.
    /// </summary>
    public class ServiceSettings : XmlWorker
    {
        #region Constants
        /// <summary>
        /// These paths are evaluated from the XmlDocument itself, so each one starts at the root
        /// configuration element.
        /// </summary>
        private const string servicePath = "configuration/system.serviceModel/services/service";
        private const string httpHandlerPath = "configuration/system.web/httpHandlers/add";
        private const string iisHandlerPath = "configuration/system.webServer/handlers/add";
        private const string appSettingsPath = "configuration/appSettings/add";
        private const string webHttpBindingPath = "configuration/system.serviceModel/bindings/webHttpBinding/binding";
        private const string requestFilteringPath = "configuration/system.webServer/security/requestFiltering/requestLimits";
        /// <summary>
        /// The short service name is replaced by the class name in UpdateToFullyQualifiedName.
        /// Later lookups search by the class name, and endpoints are matched by their contract
        /// against the interface or the class name.
        /// </summary>
        private const string WebServiceName = "ImGearService";
        private const string WebServiceClass = "ImageGear.Web.ImGearService";
        private const string WebServiceInterface = "ImageGear.Web.IImGearService";
        #endregion

        #region Members
        /// <summary>
        /// Wraps disabledFormatsNode. Each Init call builds a new instance.
        /// </summary>
        private DisabledFormatCollection disabledFormats;
        /// <summary>
        /// Init fills these cached references into the document. A field is null when no matching
        /// element exists. Its string getter then returns null, its numeric or boolean getter falls
        /// back to 0 or false, and its setter does nothing, except for the SVG flag's setter.
        /// </summary>
        XmlNode binDirectory;
        XmlNode pdfDirectory;
        XmlNode maxThreadsPerControl;
        XmlNode component;
        XmlNode isDocumentVerificationEnabled;
        XmlNode isEqualizeNonSquareResolutionsEnabled;
        XmlNode isSvgCompressionEnabled;
        XmlNode disabledFormatsNode;
        XmlNode httpRuntime;
        XmlNode httpRuntimeHandler;
        XmlNode httpRuntimeRequestLimit;
        #endregion

        #region Constructors
        /// <summary>
        /// Init runs here, so the cache reflects the document as it was passed in. Defaults are
        /// merged only when InitializeDefault is called.
        /// </summary>
        public ServiceSettings(IXPathNavigable document)
            : base(document)
        {
            Init();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns null when the entry or its value attribute is absent. Setting never creates
        /// either one.
        /// </summary>
        public string BinDirectory
        {
            get { return GetAttributeValue(binDirectory, "value"); }
            set { SetAttributeValue(binDirectory, "value", value); }
        }

        public string PdfDirectory
        {
            get { return GetAttributeValue(pdfDirectory, "value"); }
            set { SetAttributeValue(pdfDirectory, "value", value); }
        }

        public int MaxThreadsPerControl
        {
            get
            {
                // A missing or empty value reads as 0. A non-integer value throws FormatException,
                // and one outside the Int32 range throws OverflowException.
                string attributeValue = GetAttributeValue(maxThreadsPerControl, "value");
                if (string.IsNullOrEmpty(attributeValue))
                {
                    attributeValue = "0";
                }
                return int.Parse(attributeValue, CultureInfo.CurrentCulture);
            }
            set
            {
                // Invariant formatting writes plain digits, so a value of 4 is stored as "4". The
                // getter parses that back as 4.
                string attributeValue = value.ToString(CultureInfo.InvariantCulture);
                SetAttributeValue(maxThreadsPerControl, "value", attributeValue);
            }
        }

        public string Component
        {
            get { return GetAttributeValue(component, "value"); }
            set { SetAttributeValue(component, "value", value); }
        }

        public bool IsDocumentVerificationEnabled
        {
            get
            {
                // bool.Parse accepts "true" or "false" in any case and throws FormatException on
                // any other text. An absent value is treated as "false".
                string attributeValue = GetAttributeValue(isDocumentVerificationEnabled, "value");
                if (string.IsNullOrEmpty(attributeValue))
                {
                    attributeValue = "false";
                }
                return bool.Parse(attributeValue);
            }
            set
            {
                // Writes "True" or "False", which the getter reads back because bool.Parse ignores
                // case.
                string attributeValue = value.ToString(CultureInfo.InvariantCulture);
                SetAttributeValue(isDocumentVerificationEnabled, "value", attributeValue);
            }
        }

        public bool IsEqualizeNonSquareResolutionsEnabled
        {
            get
            {
                string attributeValue = GetAttributeValue(isEqualizeNonSquareResolutionsEnabled, "value");
                if (string.IsNullOrEmpty(attributeValue))
                {
                    attributeValue = "false";
                }
                return bool.Parse(attributeValue);
            }
            set
            {
                string attributeValue = value.ToString(CultureInfo.InvariantCulture);
                SetAttributeValue(isEqualizeNonSquareResolutionsEnabled, "value", attributeValue);
            }
        }

        public bool IsSvgCompressionEnabled
        {
            get
            {
                // TryParse means a missing, empty or unrecognized value reads as false instead of
                // throwing.
                bool result = false;
                if (!bool.TryParse(GetAttributeValue(isSvgCompressionEnabled, "value"), out result))
                {
                    result = false;
                }

                return result;
            }
            set
            {
                // This setter creates its appSettings entry when the entry is absent, so the flag
                // can be stored even in a document that lacks it.
                if (isSvgCompressionEnabled == null)
                {
                    isSvgCompressionEnabled = SchemaDoc.CreateElement("add");

                    XmlAttribute svgSectionAttribute = SchemaDoc.CreateAttribute("key");
                    svgSectionAttribute.Value = "imagegear.svg.compressionEnabled";
                    XmlAttribute appendedKeyAttribute = isSvgCompressionEnabled.Attributes.Append(svgSectionAttribute);
                    // An empty value attribute is added so the SetAttributeValue call below has an
                    // attribute to update, because that helper never creates attributes.
                    isSvgCompressionEnabled.Attributes.Append(SchemaDoc.CreateAttribute("value"));

                    XmlElement appSettings;
                    // GetElementsByTagName searches the whole document at any depth. The first
                    // appSettings element in document order receives the new entry.
                    XmlNodeList appSettingsList = SchemaDoc.GetElementsByTagName("appSettings");

                    if (appSettingsList.Count == 0)
                    {
                        // When the document has no appSettings element, a new one is appended as
                        // the last child of the root element.
                        appSettings = SchemaDoc.CreateElement("appSettings");
                        XmlNode appendedAppSettings = SchemaDoc.DocumentElement.AppendChild(appSettings);
                    }
                    else
                    {
                        appSettings = (XmlElement)appSettingsList[0];
                    }

                    // The field now refers to the appended entry, so later reads, writes and
                    // Export use it.
                    appSettings.AppendChild(isSvgCompressionEnabled);
                }

                // bool.ToString writes "True" or "False". The getter's TryParse ignores case, so
                // the value reads back correctly.
                SetAttributeValue(isSvgCompressionEnabled, "value", value.ToString());

            }
        }


        /// <summary>
        /// Reads only maxReceivedMessageSize from the Buffered binding. A missing binding
        /// therefore reads as 0.
        /// </summary>
        public int MaxUploadByteSize
        {
            get
            {
                string attributeValue = GetAttributeValue(httpRuntime, "maxReceivedMessageSize");
                if (string.IsNullOrEmpty(attributeValue))
                {
                    attributeValue = "0";
                }
                // An absent attribute reads as 0. A value outside the Int32 range throws
                // OverflowException.
                return int.Parse(attributeValue, CultureInfo.CurrentCulture);
            }
            // One number is written to five limits across the binding, its readerQuotas and the
            // request filtering limits. A limit whose node or attribute is missing is silently
            // skipped.
            set
            {
                // For example, 1048576 is written as "1048576" to each of the five attributes that
                // exists. SetAttributeValue adds none that are absent.
                string attributeValue = value.ToString(CultureInfo.InvariantCulture);
                SetAttributeValue(httpRuntime, "maxReceivedMessageSize",
                    attributeValue);
                SetAttributeValue(httpRuntime, "maxBufferSize",
                    attributeValue);

                SetAttributeValue(httpRuntimeHandler, "maxArrayLength",
                    attributeValue);
                SetAttributeValue(httpRuntimeHandler, "maxStringContentLength",
                    attributeValue);

                SetAttributeValue(httpRuntimeRequestLimit, "maxAllowedContentLength",
                    attributeValue);
            }
        }


        /// <summary>
        /// Returns the collection built by the most recent Init. After InitializeDefault, a
        /// reference obtained earlier still wraps the previous node lookup.
        /// </summary>
        public DisabledFormatCollection DisabledFormats
        {
            get { return disabledFormats; }
        }
        #endregion

        #region Methods
        public void InitializeDefault()
        {
            // Merges the embedded defaults: elements the document lacks are added, and existing
            // elements and attribute values are kept.
            Initialize(@"WebConfigEditor.Resources.Defaults.Namespaces.ServiceSettings.xml");

            // Init must run again because the merge may have added entries whose cached fields
            // were null.
            Init();
        }

        /// <summary>
        /// Removes every add element under the system.web and system.webServer handler sections.
        /// The section elements themselves remain.
        /// </summary>
        public void RemoveHttpHandlers()
        {
            foreach (XmlNode node in GetElementList(httpHandlerPath))
            {
                node.ParentNode.RemoveChild(node);
            }

            foreach (XmlNode node in GetElementList(iisHandlerPath))
            {
                node.ParentNode.RemoveChild(node);
            }
        }

        public void UpdateToFullyQualifiedName()
        {
            // When no service carries the short name, GetElement returns null and nothing changes.
            // Run this before AddUploadStreamAttributes and Export, which find the service only by
            // its fully qualified name.
            SetAttributeValue(GetElement(servicePath, @"name", WebServiceName) as XmlNode, @"name", WebServiceClass);
        }

        public void AddUploadStreamAttributes()
        {
            // Does nothing when no service has the fully qualified name.
            XmlNode service =
                GetElement(servicePath, "name",
                        WebServiceClass) as XmlNode;
            if (service != null)
            {
                foreach (XmlNode endpoint in service.SelectNodes("endpoint"))
                {
                    // Endpoints with no attributes at all are skipped.
                    if (endpoint.Attributes.Count > 0)
                    {
                        // An endpoint without a contract attribute is skipped.
                        if (GetAttributeValue(endpoint, "contract") ==
                            WebServiceInterface
                                || GetAttributeValue(endpoint, "contract") ==
                            WebServiceClass)
                        {
                            // SmartCreateAttribute adds each attribute only when it is absent. An
                            // endpoint that already has a transferMode or name keeps its own
                            // value.
                            SmartCreateAttribute(SchemaDoc, endpoint, "transferMode", "Buffered");
                            SmartCreateAttribute(SchemaDoc, endpoint, "name", "Buffered");
                        }
                    }
                }
            }
        }

        public void UpdateComponentAssemblyVersion()
        {
            if (Component != null)
                Component = Regex.Replace(Component, @"System.Web.UI.ScriptControl, System.Web.Extensions, Version=[0-9.]+,(.+)", "System.Web.UI.ScriptControl, System.Web.Extensions, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
        }

        public void Export(IXPathNavigable document)
        {
            // Only an XmlDocument can receive the export. Any other navigable returns without
            // writing anything.
            XmlDocument destination = document as XmlDocument;
            if (destination == null)
                return;

            //Create web configuration root
            XmlNode web = SmartCreateNode(document, document, "configuration") as XmlNode;

            //Add the <system.web> section with the default assemblies
            XmlNode web_system = SmartCreateNode(document, web, "system.web") as XmlNode;
            XmlNode web_system_compilation = SmartCreateNode(document, web_system, "compilation") as XmlNode;
            // targetFramework is set only when the compilation element doesn't already have one.
            SmartCreateAttribute(document, web_system_compilation, "targetFramework", "4.0");
            XmlNode web_system_compilation_assemblies = SmartCreateNode(document, web_system_compilation, "assemblies") as XmlNode;
            // The assemblies come from the default document, which only Initialize loads.
            // InitializeDefault must therefore have run on this instance first.
            ExportDefaultNodeList(document, web_system_compilation_assemblies, "configuration/system.web/compilation/assemblies/add");

            //Add the system.serviceModel section
            XmlNode serviceModel = SmartCreateNode(document, web, "system.serviceModel") as XmlNode;
            XmlNode services = SmartCreateNode(document, serviceModel, "services") as XmlNode;
            // Deep-copies the service element found by its fully qualified name into the
            // destination's services section.
            services.AppendChild(destination.ImportNode(GetElement(servicePath, "name", WebServiceClass) as XmlNode, true));

            //Add the bindings via the webHttpBinding element
            XmlNode bindings = SmartCreateNode(document, serviceModel, "bindings") as XmlNode;
            XmlNode webHttpBinding = SmartCreateNode(document, bindings, "webHttpBinding") as XmlNode;
            // The whole Buffered binding is copied, including its readerQuotas child.
            XmlNode webHttpBinding_binding = webHttpBinding.AppendChild(destination.ImportNode(httpRuntime, true));
            XmlNode serviceHostingEnvironment = SmartCreateNode(document, serviceModel, "serviceHostingEnvironment") as XmlNode;
            SmartCreateAttribute(document, serviceHostingEnvironment, "aspNetCompatibilityEnabled", "true");

            //Add the <system.webServer> section
            XmlNode web_systemWebServer = SmartCreateNode(document, web, "system.webServer") as XmlNode;
            XmlNode web_systemWebServer_security = SmartCreateNode(document, web_systemWebServer, "security") as XmlNode;
            XmlNode web_systemWebServer_security_requestFiltering = SmartCreateNode(document, web_systemWebServer_security, "requestFiltering") as XmlNode;
            // The requestLimits element is imported as a whole, with its attributes.
            XmlNode web_systemWebServer_requestLimits = web_systemWebServer_security_requestFiltering.AppendChild(destination.ImportNode(httpRuntimeRequestLimit, true));
            XmlNode web_systemWebServer_staticContent = SmartCreateNode(document, web_systemWebServer, "staticContent") as XmlNode;
            SmartCreateAttribute(document, web_systemWebServer_staticContent, "enableDefaultDocument", "true");


            //Add the <appSettings> section
            XmlNode web_appSettings = SmartCreateNode(document, web, "appSettings") as XmlNode;
            XmlNode web_appSettings_maxThreadsPerControl = web_appSettings.AppendChild(destination.ImportNode(maxThreadsPerControl, true));
            XmlNode web_appSettings_pdfDirectory = web_appSettings.AppendChild(destination.ImportNode(pdfDirectory, true));
            XmlNode web_appSettings_binDirectory = web_appSettings.AppendChild(destination.ImportNode(binDirectory, true));
            XmlNode web_appSettings_component = web_appSettings.AppendChild(destination.ImportNode(component, true));
            XmlNode web_appSettings_isDocumentVerificationEnabled = web_appSettings.AppendChild(destination.ImportNode(isDocumentVerificationEnabled, true));
            XmlNode web_appSettings_isEqualizeNonSquareResolutionsEnabled = web_appSettings.AppendChild(destination.ImportNode(isEqualizeNonSquareResolutionsEnabled, true));
            XmlNode web_appSettings_disabledFormats = web_appSettings.AppendChild(destination.ImportNode(disabledFormatsNode, true));
            XmlNode web_appSettings_isSvgCompressionEnabled = web_appSettings.AppendChild(destination.ImportNode(isSvgCompressionEnabled, true));
        }
        #endregion

        #region Private Methods
        private void Init()
        {
            // GetElement returns the first entry with the given key, so if a key appears twice,
            // the later entries are ignored.
            binDirectory = GetElement(appSettingsPath, "key", "imagegear.web.service.binDirectory") as XmlNode;
            pdfDirectory = GetElement(appSettingsPath, "key", "imagegear.web.service.pdfDirectory") as XmlNode;
            maxThreadsPerControl = GetElement(appSettingsPath, "key", "imagegear.web.service.maxThreadsPerControl") as XmlNode;
            isDocumentVerificationEnabled = GetElement(appSettingsPath, "key", "imagegear.web.service.isDocumentVerificationEnabled") as XmlNode;
            isEqualizeNonSquareResolutionsEnabled = GetElement(appSettingsPath, "key", "imagegear.web.service.imageGear.impact.EqualizeNonSquareResolutions.isEnabled") as XmlNode;
            isSvgCompressionEnabled = GetElement(appSettingsPath, "key", "imagegear.svg.compressionEnabled") as XmlNode;
            component = GetElement(appSettingsPath, "key", "imagegear.web.service.component") as XmlNode;
            disabledFormatsNode = GetElement(appSettingsPath, "key", "imagegear.web.service.disabledFormats") as XmlNode;
            disabledFormats = new DisabledFormatCollection(disabledFormatsNode);

            // Also read by MaxUploadByteSize and copied by Export.
            httpRuntime = GetElement(webHttpBindingPath, "name", "Buffered") as XmlNode;

            // The readerQuotas lookup happens only when the binding exists. Otherwise this field
            // is not reassigned.
            if (httpRuntime != null)
                httpRuntimeHandler = httpRuntime.SelectSingleNode("readerQuotas");

            // Takes the first requestLimits element at that path, whatever its attributes.
            httpRuntimeRequestLimit = SchemaDoc.SelectSingleNode(requestFilteringPath);
        }
        #endregion
    }
}
