/*
 * Serves as the design-time designer for three viewer controls and carries a set of helper
 * routines that edit the web project's Web.config. Initialize records which control type is being
 * designed in ControlType, and GenerateControlDesignTimeHtml later reads that value to choose the
 * caption of the placeholder markup. OnComponentChanged keeps the latest width and height as text
 * and then asks for a redraw. Each helper fetches IWebApplication through GetService on its own
 * and reports results through message boxes. The helpers edit configuration in one of two ways:
 * through the System.Configuration API opened with OpenWebConfiguration, or by loading the project
 * item's physical file into an XmlDocument, changing nodes and saving it back to the same path.
 */
using System;
using System.Xml;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Configuration;
using System.Configuration.Internal;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.ServiceModel.Configuration;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.Hosting;
using System.Web.Management;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using Microsoft.Win32;


namespace ImageGear.Web.UI
{
    /// <summary>
    ///  Provides a design-time user interface for ImageGear.Web.UI controls.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class ViewerDesigner : ControlDesigner
    {
        /// <summary>
        /// Rebuilt by OnComponentChanged from ImageWidth and ImageHeight after every component
        /// change, whichever property changed; it stays null until the first change arrives.
        /// </summary>
        private string ControlLocation;
        /// <summary>
        /// Set by Initialize to "ThumbnailView", "PageView" or "ThumbnailList" only when the
        /// component's type matches exactly. For any other type it stays empty, and
        /// GenerateControlDesignTimeHtml then writes neither the image nor the caption.
        /// </summary>
        private string ControlType = string.Empty;
        /// <summary>
        /// The width and height are kept as the text of the last values seen in OnComponentChanged.
        /// Each one starts empty and keeps its value when only the other dimension changes.
        /// </summary>
        private string ImageWidth = string.Empty;
        private string ImageHeight = string.Empty;

        /// <summary>
        /// Initializes a new instance of the ViewerDesigner class.
        /// </summary>
        public ViewerDesigner()
        {
        }

        ///<summary>
        /// Gets a value indicating whether the control can be resized 
        /// on the designer.
        ///</summary>
        public override bool AllowResize
        {
            // Always returns true, whatever ControlType holds, so the host lets all three control
            // types be resized on the design surface.
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Retrieves the custom control designer list for Visual Studio .NET.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // A new collection is built on every read rather than cached. The base lists are
                // added first, so the standard entries come before this designer's own list, which
                // is given this designer instance.
                DesignerActionListCollection myActionsLists = new DesignerActionListCollection();
                myActionsLists.AddRange(base.ActionLists);
                myActionsLists.Add(new ViewerControlActionList(this));
                return myActionsLists;
            }
        }       

        private static HttpHandlerAction _igwHttpHandlerAction
        {
            get { return new HttpHandlerAction("*://ImageGear.axd/*", "ImageGear.Web", "IISITEM_ONLY"); }
        }

        /// <summary>
        /// This method is called to retrieve the design-time HTML for the control.
        /// </summary>
        /// <returns>
        /// A string containing the HTML markup for the control.
        /// </returns>    
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string GetDesignTimeHtml()
        {
            // All rendering work, and the fallback to error or empty-state markup, happens in
            // GenerateControlDesignTimeHtml.
            return GenerateControlDesignTimeHtml();
        }

        /// <summary>
        /// Updates the design-time HTML for the control.
        /// </summary>
        public override void UpdateDesignTimeHtml()
        {
            // Only forwards to the base refresh. OnComponentChanged calls it at the end of every
            // change so the placeholder markup is drawn again.
            base.UpdateDesignTimeHtml();
        }

        /// <summary>
        /// his method is called to notify the designer 
        /// that a particular component has changed on 
        /// the design surface.
        /// </summary>
        /// <param name="sender">
        /// The component that changed and raised the event.
        /// </param>
        /// <param name="ce">
        /// A ComponentChangedEventArgs event descriptor that includes 
        /// member to bind to and its old and new values.
        /// </param>        
        public override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
        {
            // Store changes if Width or Height change.
            if (ce.Member != null && ce.Member.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture) == "width")
            {
                // The property name is lower-cased with the invariant culture, so "Width" and
                // "WIDTH" both match here. NewValue is kept as text; for example, a Unit of 300
                // pixels is stored as "300px". A change whose Member is null skips both branches
                // but still rebuilds ControlLocation and refreshes.
                ImageWidth = ce.NewValue.ToString();
            }
            else if (ce.Member != null && ce.Member.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture) == "height")
            {
                ImageHeight = ce.NewValue.ToString();
            }
            // For example, after the width changes to 300px while no height change has been seen
            // yet, the value becomes "!~/lib/Icon_ControlLarge.bmp?w=300px&h=" with an empty
            // height. Invariant formatting keeps the text the same under any UI culture.
            ControlLocation = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "!~/lib/Icon_ControlLarge.bmp?w={0}&h={1}",
                ImageWidth,
                ImageHeight);
            // The base handling of the change runs first, and the redraw follows, so the refreshed
            // markup is produced after the designer has processed the change.
            base.OnComponentChanged(sender, ce);
            UpdateDesignTimeHtml();
        }

        /// <summary>
        /// Initializes the ViewerDesigner with the control 
        /// and determines control type for design-time image.
        /// </summary>
        /// <param name="component">
        /// The ImageGear.Web.UI control being designed.
        /// </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Initialize(IComponent component)
        {
            // The base call must come first because it attaches the component to the designer;
            // Component and ViewControl, which the rendering uses later, depend on that.
            base.Initialize(component);

            // GetType() is compared with ==, so only these exact classes match. A subclass of any
            // of them leaves ControlType empty, and no caption is rendered for it.
            if (component.GetType() == typeof(ThumbnailView))
            {
                ControlType = "ThumbnailView";
            }
            else if (component.GetType() == typeof(PageView))
            {
                ControlType = "PageView";
            }
            else if (component.GetType() == typeof(ImGearThumbnailList))
            {
                ControlType = "ThumbnailList";
            }          
        }

        /// <summary>
        /// Adds the Imagegear handler in the web.config 
        /// one step helper following Turnkey Configurator's step 1.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void AddHandlersButton_OnClick()
        {
            // Every step sits inside one try, so a failure at any point, whether opening, casting,
            // adding or saving, ends in the catch below, and nothing further is written.
            try
            {
                // GetService returns null when the host offers no IWebApplication, and the method
                // then does nothing and shows no message.
                IWebApplication webApplication = (IWebApplication)GetService(typeof(IWebApplication));
                if (webApplication != null)
                {
                    // Passing false opens the configuration for writing, which the Save call below
                    // needs. IsHandlerPresent opens the same file read-only with true.
                    Configuration webConfiguration = webApplication.OpenWebConfiguration(false);
                    if (webConfiguration != null)
                    {
                        // The cast yields null when the file has no httpHandlers section. In that
                        // case a new section is created and registered under the system.web group
                        // before the handler is added.
                        HttpHandlersSection httpHandlersSection = (HttpHandlersSection)webConfiguration.GetSection("system.web/httpHandlers");
                        if (httpHandlersSection == null)
                        {
                            httpHandlersSection = new HttpHandlersSection();
                            ConfigurationSectionGroup configurationSectionGroup = webConfiguration.GetSectionGroup("system.web");
                            if (configurationSectionGroup == null)
                            {
                                webConfiguration.SectionGroups.Add("system.web", new ConfigurationSectionGroup());
                            }

                            configurationSectionGroup.Sections.Add("httpHandlers", httpHandlersSection);
                        }

                        // The action is added to the collection, and Save with Minimal mode writes
                        // only values that differ from inherited configuration. The new entry is
                        // persisted without copying inherited settings into the file.
                        httpHandlersSection.Handlers.Add(_igwHttpHandlerAction);
                        webConfiguration.Save(ConfigurationSaveMode.Minimal);
                        // The information box is shown only after Save returns without throwing,
                        // so it confirms that the file was written.
                        DialogResult d = MessageBox.Show("The <i>ImageGear.axd</i> handler registration was successfully saved in the <i>web.config</i> file\n\n                    CAUTION: If the Web page is running under development Web server, stop the server and restart it to ensure the changes are applied to your project."
                         , "Information", MessageBoxButtons.OK, MessageBoxIcon.Information
                         , MessageBoxDefaultButton.Button1, 0);
                    }
                }
            }
            catch (Exception x)
            {
                // HttpContext.Current is null at design time, where no request is running, so the
                // error box appears in the designer. If this ever runs inside a request, the
                // exception is swallowed without any message.
                if (HttpContext.Current == null)
                {
                    DialogResult dr = MessageBox.Show(
                        "This operation was not successful. Make sure your computer is not in "
                        + "a read-only state or there is nothing causing your computer to reject "
                        + "this operation.", "Unable to register the ImageGear.axd handler due to " +
                        "the following error: "+x.Message,
                            MessageBoxButtons.OK, MessageBoxIcon.Error,
                            MessageBoxDefaultButton.Button1, 0);
                }
            }
        }

        /// <summary>
        /// Determines if the Imagegear handler is present in the 
        /// Web.config file.
        /// </summary>
        /// <returns>
        /// A bool value that is true or false depending 
        /// on if it rseports the Imagegear handler is in the 
        /// web.config.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal bool IsHandlerPresent()
        {
            // The lookup follows the same chain as AddHandlersButton_OnClick, but the
            // configuration is opened read-only because nothing is written. Any missing link,
            // whether the service, the configuration or the section, falls through to false.
            IWebApplication webApplication = (IWebApplication)GetService(typeof(IWebApplication));
            if (webApplication != null)
            {
                Configuration webConfiguration = webApplication.OpenWebConfiguration(true);
                if (webConfiguration != null)
                {
                    HttpHandlersSection httpHandlersSection = (HttpHandlersSection)webConfiguration.GetSection("system.web/httpHandlers");
                    if (httpHandlersSection != null)
                    {
                        // The search uses a freshly built action with the same path, type and verb
                        // as the one AddHandlersButton_OnClick adds, and any index of zero or more
                        // counts as present.
                        if (httpHandlersSection.Handlers.IndexOf(_igwHttpHandlerAction) >= 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determines if the ImageGear HttpHandler was added to the 
        /// Web.config using XML. This method checks for the IgWeb 
        /// appsetting and returns true if it exists.
        /// </summary>
        /// <returns>
        /// Return true if the web.config has the imagegear handler 
        /// other wise false.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal bool IsHandlerPresentWithXml()
        {
            // The result depends only on the raw Web.config text, not on the configuration API. It
            // looks for the appSettings key that AddHandlersWithXml, AddSessionTimeout,
            // AddSessionTimeoutV8 and AddIsTempPath write.
            IWebApplication webApplication = (IWebApplication)GetService(typeof(IWebApplication));
            if (webApplication != null)
            {
                XmlDocument doc = new XmlDocument();
                // With a null resolver, Load does not fetch external DTDs or entities that the
                // file may reference, so reading it needs no network or extra files.
                doc.XmlResolver = null;
                try
                {
                    // The project-relative URL "Web.config" maps to the configuration file at the
                    // project root. When no such item exists, the method returns false without a
                    // message.
                    IProjectItem projItem = webApplication.GetProjectItemFromUrl("Web.config");
                    if (projItem != null)
                    {
                        string path = projItem.PhysicalPath;
                        doc.Load(path);
                        // This guard only confirms that an appSettings element exists; a file
                        // without one returns false before any key is read.
                        XmlNodeList nodes = doc.SelectNodes("configuration/appSettings");
                        if (nodes != null)
                        {
                            if (nodes.Count > 0)
                            {
                                // Every add element under appSettings is checked. The first one
                                // whose key attribute equals "AppSetting.IgWeb" exactly, case
                                // included, returns true at once, and add elements without a key
                                // attribute are skipped.
                                XmlNodeList title = doc.SelectNodes("configuration/appSettings/add");
                                for (int i = 0; i < title.Count; i++)
                                {
                                    XmlAttribute p = title[i].Attributes["key"];
                                    if (p != null)
                                    {
                                        switch (p.Value)
                                        {
                                            case "AppSetting.IgWeb":

                                                return true;
                                        }
                                    }
                                }

                            }

                        }
                    }
                }
                catch (Exception x)
                {
                    // A load or XPath failure is reported in a box, and the method then falls
                    // through to return false, so callers cannot tell an error from absence.
                    MessageBox.Show("Unable to determine if the ImageGear.axd handler was added"
                        + ", because of the following error "+x.Message, "Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Error,
                            MessageBoxDefaultButton.Button1, 0);
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the ImageGear HttpHandler with XMl
        /// one step helper following Turnkey Configurator's step 1.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void AddHandlersWithXml()
        {
            // The appSettings key "AppSetting.IgWeb" is written at most once: an existing entry
            // with that key leaves the file untouched and shows no message.
            IWebApplication webApplication = (IWebApplication)GetService(typeof(IWebApplication));
            if (webApplication != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                try
                {
                    IProjectItem projItem = webApplication.GetProjectItemFromUrl("Web.config");
                    if (projItem != null)
                    {
                        string path = projItem.PhysicalPath;
                        doc.Load(path);

                        // When appSettings is missing, it is created in memory only. The new
                        // element has no add children, so the scan below finds nothing, and the
                        // entry added later is saved together with the new element.
                        XmlNode nodeSystemWeb = doc.SelectSingleNode("configuration/appSettings");
                        if (nodeSystemWeb == null)
                        {
                            // The configuration root is assumed. If the file lacks it, this lookup
                            // yields null, the append throws, and the outer catch reports the
                            // error.
                            XmlNode nodeConfiguration = doc.SelectSingleNode("configuration");
                            XmlNode nodeConfigurationChild = doc.CreateNode(XmlNodeType.Element, "appSettings", null);
                            nodeConfiguration.AppendChild(nodeConfigurationChild);
                        }

                        XmlNodeList nodes = doc.SelectNodes("configuration/appSettings/add");
                        if (nodes != null)
                        {
                            // The inner break only leaves the switch, so the flag test after it is
                            // what ends the for loop once the key is found.
                            bool isHandlerFound = false;
                            for (int i = 0; i < nodes.Count; i++)
                            {
                                XmlAttribute p = nodes[i].Attributes["key"];
                                if (p != null)
                                {
                                    switch (p.Value)
                                    {
                                        case "AppSetting.IgWeb":
                                            isHandlerFound = true;

                                            break;
                                    }

                                    if (isHandlerFound)
                                    {
                                        break;
                                    }
                                }
                            }

                            if (!isHandlerFound)
                            {
                                try
                                {
                                    // The add element receives four attributes in the order key,
                                    // path, verb and type. The path, verb and type values match
                                    // those of _igwHttpHandlerAction, but they are stored as an
                                    // appSettings entry rather than a handler registration.
                                    XmlNode nodeAppSettings = doc.SelectSingleNode("configuration/appSettings");
                                    XmlNode nodeAppSettingsChild = doc.CreateNode(XmlNodeType.Element, "add", null);
                                    XmlAttribute key = doc.CreateAttribute("key");
                                    key.Value = "AppSetting.IgWeb";
                                    XmlAttribute path1 = doc.CreateAttribute("path");
                                    path1.Value = "*://ImageGear.axd/*";
                                    XmlAttribute verb = doc.CreateAttribute("verb");
                                    verb.Value = "IISITEM_ONLY";
                                    XmlAttribute type = doc.CreateAttribute("type");
                                    type.Value = "ImageGear.Web";
                                    nodeAppSettingsChild.Attributes.Append(key);
                                    nodeAppSettingsChild.Attributes.Append(path1);
                                    nodeAppSettingsChild.Attributes.Append(verb);
                                    nodeAppSettingsChild.Attributes.Append(type);
                                    nodeAppSettings.AppendChild(nodeAppSettingsChild);
                                    // The whole document is written back to the file it was loaded
                                    // from. This happens only when an entry was added; when the
                                    // key already exists, nothing is saved.
                                    doc.Save(projItem.PhysicalPath);
                                    DialogResult d = MessageBox.Show("The <i>ImageGear.axd</i> handler registration was successfully saved in the <i>web.config</i> file\n\n                    CAUTION: Please ensure your application and IIS permissions are correctly configured to allow a Web service to be created and run. For further assistance please contact sales@imaging-vendor.example", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information,
                                    MessageBoxDefaultButton.Button1, 0);
                                }
                                catch (Exception x)
                                {
                                    // The inner catch covers building and saving the new entry,
                                    // and the outer catch covers loading and querying the file;
                                    // both show the same text.
                                    MessageBox.Show("Unable to add the ImageGear.axd handler, because of the following error "+x.Message, "Error",
                                            MessageBoxButtons.OK, MessageBoxIcon.Error,
                                            MessageBoxDefaultButton.Button1, 0);
                                }
                            }
                        }
                    }
                }
                catch (Exception x)
                {
                    MessageBox.Show("Unable to add the ImageGear.axd handler, because of the following error "+x.Message, "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1, 0);
                }
            }
        }

        /// <summary>
        /// Adds the ImageGear.axd handler and its settings in the web.config.
        /// When the system.web section already exists, the missing parts are added.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void AddWebFormsHandler()
        {
            // Unlike most helpers, this one tells the user when the web application service is
            // unavailable, instead of returning silently.
            IWebApplication webApplication = (IWebApplication)GetService(typeof(IWebApplication));
            if (webApplication == null)
            {
                DialogResult d = MessageBox.Show("The AddWebFormsHandler web.config needed to access operation cannot be accessed at this time.  Please try again.", "Unable to Configure Web Handler", MessageBoxButtons.OK, MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1, 0);
                return;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // A project without a root Web.config item ends the method here with no message.
            IProjectItem projItem = webApplication.GetProjectItemFromUrl("Web.config");
            if (projItem == null){
               return;
            }

            try
            {
                string path = projItem.PhysicalPath;
                doc.Load(path);
                // Two paths follow. With no system.web element, the complete handler tree is built
                // here from scratch. Otherwise GenerateControlDesignTimeHtmlWith reloads the file
                // and adds only the parts that are missing.
                XmlNode handlerNode = doc.SelectSingleNode("configuration/system.web");
                if (handlerNode == null)
                {
                    // Create the system.web section
                    handlerNode = doc.SelectSingleNode("configuration");
                    // The file is saved after each stage of the tree. If a later step throws, the
                    // parts saved so far stay in the file, and the catch reports the error.
                    XmlNode handlerNodeChild = doc.CreateNode(XmlNodeType.Element, "system.web", null);
                    handlerNode.AppendChild(handlerNodeChild);
                    doc.Save(projItem.PhysicalPath);

                    // Create the HTTP Handler Node
                    handlerNode = doc.SelectSingleNode("configuration/system.web");
                    // SelectSingleNode runs against the in-memory document, so it finds the
                    // element appended just before without reloading the file.
                    handlerNode = doc.SelectSingleNode("configuration/system.web");
                    handlerNodeChild = doc.CreateNode(XmlNodeType.Element, "httpHandlers", null);
                    handlerNode.AppendChild(handlerNodeChild);
                    doc.Save(projItem.PhysicalPath);

                    handlerNode = doc.SelectSingleNode("configuration/system.web/httpHandlers");
                    // Four XML comments are appended inside httpHandlers before the add entry, so
                    // in the saved file they sit above the registration in the order they are
                    // created.
                    XmlNode handlerComment = doc.CreateComment(" ImageGear.axd handler ");
                    handlerNode.AppendChild(handlerComment);
                    handlerComment = doc.CreateComment(" The ImageGear.axd handler serves the images shown by the ImageGear.Web.UI controls. ");
                    handlerNode.AppendChild(handlerComment);
                    handlerComment = doc.CreateComment(" Keep this entry while the controls are used by this application. ");
                    handlerNode.AppendChild(handlerComment);
                    handlerComment = doc.CreateComment(" The storage settings of the handler are kept in the ImagXpress element. ");
                    handlerNode.AppendChild(handlerComment);

                    // The add entry gets path "ImageGear.axd" and verb "*".
                    // GenerateControlDesignTimeHtmlWith identifies an existing registration by
                    // this exact path, so a later run on the same file finds it and adds no second
                    // copy.
                    handlerNodeChild = doc.CreateNode(XmlNodeType.Element, "add", null);
                    XmlAttribute handlerPath = doc.CreateAttribute("path");
                    handlerPath.Value = "ImageGear.axd";
                    XmlAttribute handlerVerb = doc.CreateAttribute("verb");
                    handlerVerb.Value = "*";
                    handlerNodeChild.Attributes.Append(handlerPath);
                    handlerNodeChild.Attributes.Append(handlerVerb);
                    handlerNode.AppendChild(handlerNodeChild);
                    doc.Save(projItem.PhysicalPath);

                    // Create the ImagXpress element
                    handlerNode = doc.SelectSingleNode("configuration/system.web");
                    // The ImagXpress element is placed under system.web here.
                    // AddAcceptableFileType looks for an element of the same name directly under
                    // configuration instead.
                    handlerNodeChild = doc.CreateNode(XmlNodeType.Element, "ImagXpress", null);
                    handlerNode.AppendChild(handlerNodeChild);
                    doc.Save(projItem.PhysicalPath);

                    handlerNode = doc.SelectSingleNode("configuration/system.web/ImagXpress");
                    // The Arch element is given path "Default" and handler "ImageGear.axd";
                    // GenerateControlDesignTimeHtmlWith treats an Arch with path "Default" as
                    // already present.
                    handlerNodeChild = doc.CreateNode(XmlNodeType.Element, "Arch", null);
                    handlerPath = doc.CreateAttribute("path");
                    handlerPath.Value = "Default";
                    handlerVerb = doc.CreateAttribute("handler");
                    handlerVerb.Value = "ImageGear.axd";
                    handlerNodeChild.Attributes.Append(handlerPath);
                    handlerNodeChild.Attributes.Append(handlerVerb);
                    handlerNode.AppendChild(handlerNodeChild);
                    doc.Save(projItem.PhysicalPath);

                    handlerNode = doc.SelectSingleNode("configuration/system.web/ImagXpress/Arch");
                    // Storage is created as an empty container; its only child is the add entry
                    // appended below.
                    handlerNodeChild = doc.CreateNode(XmlNodeType.Element, "Storage", null);
                    handlerNode.AppendChild(handlerNodeChild);
                    doc.Save(projItem.PhysicalPath);

                    // Add the storage settings
                    handlerNode = doc.SelectSingleNode("configuration/system.web/ImagXpress/Arch/Storage");
                    // The storage entry receives path "TEMPORARY_", root, type and extension
                    // attributes. Its path value is what GenerateControlDesignTimeHtmlWith checks
                    // to decide whether the storage entry already exists.
                    handlerNodeChild = doc.CreateNode(XmlNodeType.Element, "add", null);
                    handlerPath = doc.CreateAttribute("path");
                    handlerPath.Value = "TEMPORARY_";
                    handlerNodeChild.Attributes.Append(handlerPath);
                    handlerVerb = doc.CreateAttribute("root");
                    handlerVerb.Value = "Logs";
                    handlerNodeChild.Attributes.Append(handlerVerb);
                    handlerVerb = doc.CreateAttribute("type");
                    handlerVerb.Value = "ImageGear.Web.IgWebHandler, ImageGear.Web";
                    handlerNodeChild.Attributes.Append(handlerVerb);
                    XmlAttribute handlerExtension = doc.CreateAttribute("extension");
                    handlerExtension.Value = ".xml";
                    handlerNodeChild.Attributes.Append(handlerExtension);
                    handlerNode.AppendChild(handlerNodeChild);
                    doc.Save(projItem.PhysicalPath);

                    MessageBox.Show("The <i>ImageGear.axd</i> handler registration was successfully saved in the <i>web.config</i> file.", "Turnkey Configurator - ImageGear.axd handler", MessageBoxButtons.OK, MessageBoxIcon.Information,
                        MessageBoxDefaultButton.Button1, 0);
                }
                else
                {
                    // When system.web already exists, GenerateControlDesignTimeHtmlWith fills in
                    // only the missing httpHandlers, ImagXpress, Arch and Storage parts, and it
                    // shows its own messages.
                    GenerateControlDesignTimeHtmlWith();
                }
            }
            catch (Exception x)
            {
                // Any failure, including a Web.config that is not well-formed XML, ends here.
                // Saves that finished before the failure are not undone.
                DialogResult dr = MessageBox.Show("Unable to add WebFormsHttpAsyncHandler handler, because of the following error "+x.Message, "Unable to Configure Web Handler", MessageBoxButtons.OK, MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1, 0);
            }
        }

        /// <summary>
        /// Registers an add-on file type in the 
        /// Web.config file when the Add button is clicked.
        /// </summary>
        /// <param name="fileType">
        /// The file type to register, .xodf or .xodh.
        /// </param>
        /// <param name="type">
        /// The name of the type that reads the ImagXpress configuration section.
        /// </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void AddAcceptableFileType(string fileType, string type)
        {
            // The service is checked before the file type, so an unsupported type is reported only
            // when the web application is reachable.
            IWebApplication webApplication = (IWebApplication)GetService(typeof(IWebApplication));
            if (webApplication == null)
            {
                DialogResult d = MessageBox.Show("The web.config needed to access operation cannot be accessed at this time.  Please try again.", "Server-Side Add-On File-Type Loader", MessageBoxButtons.OK, MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1, 0);
                return;
            }else if(!fileType.Equals(".xodf") && !fileType.Equals(".xodh")){

                DialogResult d = MessageBox.Show("The file type that you are trying to add is not a supported file type. File types that are supported .xodf and .xodh files", "Server-Side Add-On File-Type Loader", MessageBoxButtons.OK, MessageBoxIcon.Error,
                       MessageBoxDefaultButton.Button1, 0);
                return;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                bool isSectionFound = false;
                // A missing Web.config item skips every step below without a message.
                IProjectItem projItem = webApplication.GetProjectItemFromUrl("Web.config");
                if (projItem != null)
                {
                    // Load the XML for the web.config DOM
                    string path = projItem.PhysicalPath;
                    doc.Load(path);

                    // The configSections element has to be the first child of the configuration element
                    if (doc.SelectSingleNode("configuration/configSections") == null)
                    {
                        XmlNode nodeConfiguration = doc.SelectSingleNode("configuration");
                        // configSections is inserted before the configuration element's first
                        // child. If configuration has no children, FirstChild is null and
                        // InsertBefore adds the new element at the end, which makes it the only
                        // child.
                        XmlNode firstConfigurationChild = nodeConfiguration.FirstChild;
                        XmlNode nodeConfigSections = doc.CreateNode(XmlNodeType.Element, "configSections", null);
                        nodeConfiguration.InsertBefore(nodeConfigSections, firstConfigurationChild);
                    }

                    // Make sure the ImagXpress section is declared
                    XmlNodeList sectionNodes = doc.SelectNodes("configuration/configSections/section");
                    // Only section elements named exactly "ImagXpress" count; a declaration with
                    // any other name leaves isSectionFound false, and a new declaration is added.
                    if (sectionNodes != null)
                    {
                        for (int i = 0; i < sectionNodes.Count; i++)
                        {
                            XmlAttribute p = sectionNodes[i].Attributes["name"];
                            if (p != null && p.Value.Equals("ImagXpress"))
                            {
                                isSectionFound = true;
                                break;
                            }
                        }
                    }

                    if (!isSectionFound)
                    {
                        try
                        {
                            // The declared type is the caller's type name prefixed with
                            // "ImageGear.Web.UI."; for example, a type of "Foo" is written as
                            // "ImageGear.Web.UI.Foo".
                            XmlNode nodeConfigSections = doc.SelectSingleNode("configuration/configSections");
                            XmlNode nodeSection = doc.CreateNode(XmlNodeType.Element, "section", null);
                            XmlAttribute sectionName = doc.CreateAttribute("name");
                            sectionName.Value = "ImagXpress";
                            XmlAttribute sectionType = doc.CreateAttribute("type");
                            sectionType.Value = "ImageGear.Web.UI." + type;
                            nodeSection.Attributes.Append(sectionName);
                            nodeSection.Attributes.Append(sectionType);
                            nodeConfigSections.AppendChild(nodeSection);
                            doc.Save(projItem.PhysicalPath);
                        }
                        catch (Exception)
                        {
                            // A failure to declare the section is reported, but the method carries
                            // on with the element and file-type steps below.
                            MessageBox.Show("Unable to register the ImagXpress configuration section in the web.config file.", "Configuration Section Error", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1, 0);
                        }
                    }

                    // Make sure the ImagXpress element exisits and holds the file type
                    XmlNode nodeImagXpressWeb = doc.SelectSingleNode("configuration/ImagXpress");
                    // isFileTypeSet ends up true whenever the element already had a fileType
                    // attribute, whether or not the stored value matched.
                    bool isFileTypeSet = false;
                    if (nodeImagXpressWeb != null)
                    {
                        XmlAttribute currentFileType = nodeImagXpressWeb.Attributes["fileType"];
                        if (currentFileType != null)
                        {
                            if (currentFileType.Value.Equals(fileType))
                            {
                                isFileTypeSet = true;
                            }
                            else
                            {
                                nodeImagXpressWeb.Attributes[0].InnerText = fileType;
                                doc.Save(projItem.PhysicalPath);
                                isFileTypeSet = true;
                            }
                        }

                        // Reached with false only when the element had no fileType attribute at
                        // all; the attribute is then appended with the requested type and saved.
                        if (!isFileTypeSet)
                        {
                            XmlAttribute imagXpressName = doc.CreateAttribute("fileType");
                            imagXpressName.Value = fileType;
                            nodeImagXpressWeb.Attributes.Append(imagXpressName);
                            doc.Save(projItem.PhysicalPath);
                        }
                    }
                    else
                    {
                        // With no ImagXpress element, one is appended at the end of configuration,
                        // already carrying the fileType attribute, and saved at once.
                        XmlNode nodeConfiguration = doc.SelectSingleNode("configuration");
                        XmlNode nodeImagXpressWebChild = doc.CreateNode(XmlNodeType.Element, "ImagXpress", null);
                        XmlAttribute imagXpressFileType = doc.CreateAttribute("fileType");
                        imagXpressFileType.Value = fileType;
                        nodeImagXpressWebChild.Attributes.Append(imagXpressFileType);
                        nodeConfiguration.AppendChild(nodeImagXpressWebChild);
                        doc.Save(projItem.PhysicalPath);
                    }

                    // After creating the ImagXpress element verify if Arch element exisits
                    XmlNode nodeArch = doc.SelectSingleNode("configuration/ImagXpress/Arch");
                    // The Arch container must exist before the scan below and before a new add
                    // entry is appended to it.
                    if (nodeArch == null)
                    {
                        nodeArch = doc.SelectSingleNode("configuration/ImagXpress");
                        XmlNode nodeArchChild = doc.CreateNode(XmlNodeType.Element, "Arch", null);
                        nodeArch.AppendChild(nodeArchChild);
                        doc.Save(projItem.PhysicalPath);
                    }

                    // Check the registered file types and their settings
                    XmlNodeList nodes = doc.SelectNodes("configuration/ImagXpress/Arch/add");
                    // This flag decides between checking an existing registration and writing a
                    // new one in the block after the scan.
                    bool isAcceptableFileTypeFound = false;
                    if (nodes != null)
                    {
                        // The three flags start true so their messages appear only when a matching
                        // entry lacks attributes. With no match, isAcceptableFileTypeFound stays
                        // false and all four messages are suppressed.
                        bool hasRequiredSettings = true;
                        bool hasDisplaySettings = true;
                        bool hasViewerSettings = true;
                        for (int i = 0; i < nodes.Count; i++)
                        {
                            XmlAttribute p = nodes[i].Attributes["name"];
                            // Entries for other file types are skipped. The break at the end of
                            // the loop body means only the first entry whose name matches is
                            // examined.
                            if (p == null || !p.Value.Equals(fileType))
                            {
                                continue;
                            }

                            isAcceptableFileTypeFound = true;
                            XmlAttributeCollection attributes = nodes[i].Attributes;
                            if (fileType.Equals(".xodf"))
                            {
                                // A .xodf entry without a setting attribute is marked incomplete
                                // and the loop ends at once, so the storage-path check and the
                                // other attribute groups are not looked at.
                                if (attributes["setting"] == null)
                                {
                                    hasRequiredSettings = false;
                                    break;
                                }

                                bool isStoragePathSet = false;
                                // The storage path counts as set only when an appSettings add with
                                // key "ImagXpressStoragePath" has a non-empty value. Either
                                // message here is informational and changes none of the flags.
                                if (doc.SelectSingleNode("configuration/appSettings") != null)
                                {
                                    XmlNodeList settingNodes = doc.SelectNodes("configuration/appSettings/add");
                                    if (settingNodes != null)
                                    {
                                        for (int j = 0; j < settingNodes.Count; j++)
                                        {
                                            XmlAttribute settingKey = settingNodes[j].Attributes["key"];
                                            if (settingKey != null && settingKey.Value.Equals("ImagXpressStoragePath"))
                                            {
                                                if (string.IsNullOrEmpty(settingNodes[j].Attributes["value"].Value))
                                                {
                                                    DialogResult de = MessageBox.Show("The ImagXpressStoragePath application setting is empty. Set it to the folder where the converted pages are stored.", "File-Type Storage", MessageBoxButtons.OK, MessageBoxIcon.Information,
                                                        MessageBoxDefaultButton.Button1, 0);
                                                    // The loop ends with isStoragePathSet still false,
                                                    // so the not-found message below follows the
                                                    // empty-value message.
                                                    break;
                                                }

                                                isStoragePathSet = true;
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (!isStoragePathSet)
                                {
                                    MessageBox.Show("The ImagXpressStoragePath application setting was not found in the web.config file. Add it to set the folder where the converted pages are stored.", "File-Type Storage", MessageBoxButtons.OK, MessageBoxIcon.Information,
                                        MessageBoxDefaultButton.Button1, 0);
                                }

                                // The groups are checked as an else-if chain, so only the first
                                // incomplete group is recorded. For example, an entry lacking both
                                // "viewer" and "theme" sets only hasViewerSettings to false and
                                // produces a single message. A missing "theme" on its own is
                                // reported as a display gap.
                                if (attributes["assembly"] == null || attributes["type"] == null || attributes["enabled"] == null
                                    || attributes["compression"] == null || attributes["pageFormat"] == null || attributes["thumbnailFormat"] == null)
                                {
                                    hasRequiredSettings = false;
                                }
                                else if (attributes["annotations"] == null || attributes["searchable"] == null || attributes["textFormat"] == null)
                                {
                                    hasDisplaySettings = false;
                                }
                                else if (attributes["viewer"] == null || attributes["responsive"] == null)
                                {
                                    hasViewerSettings = false;
                                }
                                else if (attributes["theme"] == null)
                                {
                                    hasDisplaySettings = false;
                                }
                            }
                            else if (attributes["folder"] == null || attributes["type"] == null)
                            {
                                hasRequiredSettings = false;
                            }

                            break;
                        }

                        // These are bool operands, so the non-short-circuit & gives the same
                        // result as &&. Several of these messages can appear for one entry.
                        if (!hasRequiredSettings & isAcceptableFileTypeFound)
                        {
                            MessageBox.Show("The registration of " + fileType + " is missing required attributes. Remove the entry and add the file type again.", "Server-Side Add-On " + fileType + " File-Type Loader", MessageBoxButtons.OK, MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1, 0);
                        }

                        if (!hasDisplaySettings & isAcceptableFileTypeFound)
                        {
                            DialogResult dd = MessageBox.Show("The registration of " + fileType + " is missing display attributes. Remove the entry and add the file type again.", "Server-Side Add-On " + fileType + " File-Type Loader", MessageBoxButtons.OK, MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1, 0);
                        }

                        if (!hasViewerSettings & isAcceptableFileTypeFound)
                        {
                            MessageBox.Show("The registration of " + fileType + " is missing viewer attributes. Remove the entry and add the file type again.", "Server-Side Add-On " + fileType + " File-Type Loader", MessageBoxButtons.OK, MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1, 0);
                        }

                        // The entry is reported as registered only when it matched and passed
                        // every group; nothing is written to the file in that case.
                        if (isAcceptableFileTypeFound & hasRequiredSettings & hasDisplaySettings & hasViewerSettings)
                        {
                            MessageBox.Show("The file type " + fileType + " is already registered.", "File-Type Loader", MessageBoxButtons.OK, MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1, 0);
                        }
                    }

                    // if the file type isn't found, append to the list.
                    if (!isAcceptableFileTypeFound)
                    {
                        try
                        {
                            // The new entry is built in memory and appended to Arch only after all
                            // its attributes are set, so a failure during construction leaves the
                            // file unchanged.
                            XmlNode nodeSystemWeb = doc.SelectSingleNode("configuration/ImagXpress/Arch");
                            XmlNode nodeSystemWebChild = doc.CreateNode(XmlNodeType.Element, "add", null);
                            XmlAttribute type_filter = doc.CreateAttribute("name");
                            type_filter.Value = fileType;
                            XmlAttribute loader = doc.CreateAttribute("type");
                            // The file type is inserted into the loader type name; for ".xodf" the
                            // value becomes "ImageGear.Web.UI.Loaders.xodfLoader, ImageGear.Web".
                            loader.Value = "ImageGear.Web.UI.Loaders" + fileType + "Loader, ImageGear.Web";
                            XmlAttribute type_filterAdded = nodeSystemWebChild.Attributes.Append(type_filter);
                            XmlAttribute loaderAdded = nodeSystemWebChild.Attributes.Append(loader);
                            if (fileType.Equals(".xodf"))
                            {
                                // Every attribute that the .xodf validation above requires is
                                // written here, together with quality, size, page and cache
                                // values. A newly registered entry therefore passes all four
                                // checks on a later run.
                                XmlAttribute option = doc.CreateAttribute("setting");
                                option.Value = "ImagXpressStoragePath";
                                nodeSystemWebChild.Attributes.Append(option);
                                option = doc.CreateAttribute("assembly");
                                option.Value = "ImageGear.Web.UI.Arch";
                                nodeSystemWebChild.Attributes.Append(option);
                                option = doc.CreateAttribute("enabled");
                                option.Value = "true";
                                nodeSystemWebChild.Attributes.Append(option);
                                option = doc.CreateAttribute("compression");
                                option.Value = "none";
                                nodeSystemWebChild.Attributes.Append(option);
                                option = doc.CreateAttribute("pageFormat");
                                option.Value = "png";
                                nodeSystemWebChild.Attributes.Append(option);
                                option = doc.CreateAttribute("thumbnailFormat");
                                option.Value = "jpg";
                                nodeSystemWebChild.Attributes.Append(option);
                                option = doc.CreateAttribute("quality");
                                option.Value = "80";
                                nodeSystemWebChild.Attributes.Append(option);
                                option = doc.CreateAttribute("maxWidth");
                                option.Value = "0";
                                nodeSystemWebChild.Attributes.Append(option);
                                option = doc.CreateAttribute("maxHeight");
                                option.Value = "0";
                                nodeSystemWebChild.Attributes.Append(option);
                                option = doc.CreateAttribute("maxPages");
                                option.Value = "0";
                                nodeSystemWebChild.Attributes.Append(option);
                                option = doc.CreateAttribute("cache");
                                option.Value = "memory";
                                nodeSystemWebChild.Attributes.Append(option);
                                option = doc.CreateAttribute("cacheMinutes");
                                option.Value = "20";
                                nodeSystemWebChild.Attributes.Append(option);
                                option = doc.CreateAttribute("annotations");
                                option.Value = "xml";
                                nodeSystemWebChild.Attributes.Append(option);
                                option = doc.CreateAttribute("searchable");
                                option.Value = "true";
                                nodeSystemWebChild.Attributes.Append(option);
                                option = doc.CreateAttribute("textFormat");
                                option.Value = "utf-8";
                                nodeSystemWebChild.Attributes.Append(option);
                                option = doc.CreateAttribute("viewer");
                                option.Value = "html5";
                                nodeSystemWebChild.Attributes.Append(option);
                                option = doc.CreateAttribute("responsive");
                                option.Value = "true";
                                nodeSystemWebChild.Attributes.Append(option);
                                option = doc.CreateAttribute("theme");
                                option.Value = "default";
                                nodeSystemWebChild.Attributes.Append(option);
                                // The reminder appears before the file is saved, because the entry
                                // only points at the ImagXpressStoragePath key and does not create
                                // it.
                                DialogResult ds = MessageBox.Show("Set the ImagXpressStoragePath application setting to the folder where the converted pages are stored.", "File-Type Storage", MessageBoxButtons.OK, MessageBoxIcon.Information,
                                    MessageBoxDefaultButton.Button1, 0);
                            }
                            else
                            {
                                // The folder attribute is the application-relative "~/XOD"; the
                                // directory created below is the same folder on disk, under the
                                // project root.
                                XmlAttribute folder = doc.CreateAttribute("folder");
                                folder.Value = "~/XOD";
                                XmlAttribute folderAdded = nodeSystemWebChild.Attributes.Append(folder);

                                // Grab the root path of the project
                                string root_path = webApplication.RootProjectItem.PhysicalPath;
                                root_path += "XOD";
                                XmlAttribute option;
                                // The directory is created only when it is missing. A creation
                                // failure is reported, but registration continues, and the folder
                                // attribute still refers to it.
                                if (!Directory.Exists(root_path))
                                {
                                    try
                                    {
                                        Directory.CreateDirectory(root_path);
                                        DialogResult df = MessageBox.Show("The XOD folder was created in the project to store the converted pages.", "File-Type Loader", MessageBoxButtons.OK, MessageBoxIcon.Information,
                                            MessageBoxDefaultButton.Button1, 0);
                                    }
                                    catch (Exception z)
                                    {
                                        MessageBox.Show("Unable to create the folder " + root_path + ", because of the following error " + z.Message, "Folder Error", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                            MessageBoxDefaultButton.Button1, 0);
                                    }
                                }

                                option = doc.CreateAttribute("cache");
                                option.Value = "memory";
                                nodeSystemWebChild.Attributes.Append(option);
                                option = doc.CreateAttribute("cacheMinutes");
                                option.Value = "20";
                                nodeSystemWebChild.Attributes.Append(option);
                                option = doc.CreateAttribute("maxWidth");
                                option.Value = "0";
                                nodeSystemWebChild.Attributes.Append(option);
                            }

                            // The finished entry is appended in one step and saved once, so a
                            // failure earlier in construction writes nothing.
                            nodeSystemWeb.AppendChild(nodeSystemWebChild);

                            // Save the configuration web.config document
                            doc.Save(projItem.PhysicalPath);

                            // Inform user of the save success
                            DialogResult dr = MessageBox.Show("The acceptable file-type support <i>" + fileType + "</i> registration was successfully saved in the <i>web.config</i> file.", "Server-Side Add-On " + fileType + " File-Type Registration",
                                                              MessageBoxButtons.OK, MessageBoxIcon.Information,
                                                              MessageBoxDefaultButton.Button1, 0);
                        }
                        catch (Exception y)
                        {
                            // This catch covers building and saving the new entry; the one below
                            // covers loading the file and the earlier section and element steps.
                            DialogResult dr = MessageBox.Show("Unable to register the acceptable file type, because of the following error "+y.Message, "Server-Side Add-On File-Type Loader", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                                              MessageBoxDefaultButton.Button1, 0);
                        }
                    }
                }
            }
            catch (Exception x)
            {
                // Failures before the registration step, such as an unreadable or malformed
                // Web.config, end here with a single message.
                MessageBox.Show("Unable to load the Add-On registration module - "+x.Message, "Server-Side Add-On File-Type Loader", MessageBoxButtons.OK, MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1, 0);
            }
        }

        /// <summary>
        /// Adds the ImageGearSessionTimeoutMinutes setting to the AppSetting section of web.config.
        /// Default will be 60 minutes if not found
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void AddSessionTimeout()
        {
            IWebApplication webApplication = (IWebApplication)GetService(typeof(IWebApplication));
            if (webApplication != null)
            {
                try
                {
                    // The read-only configuration is used only to read the existing appSettings
                    // keys. All changes are made afterwards on the raw XML.
                    Configuration webConfiguration = webApplication.OpenWebConfiguration(true);
                    if (webConfiguration != null)
                    {
                        AppSettingsSection appSettingsSection = (AppSettingsSection)webConfiguration.GetSection("appSettings");
                        if (appSettingsSection != null)
                        {
                            // AllKeys is read once, and the loop indexes it up to Settings.Count,
                            // so the key array and the count describe the same collection.
                            string[] value = appSettingsSection.Settings.AllKeys;
                            bool wasIgWebSaved = false;
                            bool wasSessionMinutesFound = false;

                            for (int i = 0; i < appSettingsSection.Settings.Count; i++)
                            {
                                // Keys are compared with ordinal Equals, so a key that differs
                                // only in case counts as missing and is added again.
                                if (value[i].Equals("AppSetting.IgWeb"))
                                {
                                    wasIgWebSaved = true;
                                }

                                if (value[i].Equals("ImageGearSessionTimeoutMinutes"))
                                {
                                    wasSessionMinutesFound = true;
                                }
                            }

                            // The file is edited when either key is missing. When both exist, only
                            // the confirming message is shown and nothing is written.
                            if (!wasSessionMinutesFound || !wasIgWebSaved)
                            {
                                XmlDocument doc = new XmlDocument();
                                doc.XmlResolver = null;
                                // Reaching this point means the configuration API found the
                                // settings, but the raw file item could not be resolved, so the
                                // method warns and stops.
                                IProjectItem projItem = webApplication.GetProjectItemFromUrl("Web.config");
                                if (projItem == null)
                                {
                                    MessageBox.Show("Unable to write timeout session to AppSetting Settings Section in the web.config  - ", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                    MessageBoxDefaultButton.Button1, 0);
                                    return;
                                }

                                string path = projItem.PhysicalPath;
                                doc.Load(path);
                                // A missing appSettings element is created and then selected
                                // again, so both additions below append to the same element.
                                XmlNode nodeAppSetting = doc.SelectSingleNode("configuration/appSettings");
                                if (nodeAppSetting == null)
                                {
                                    nodeAppSetting = doc.SelectSingleNode("configuration");
                                    XmlNode nodeAppSettingChild = doc.CreateNode(XmlNodeType.Element, "appSettings", null);
                                    nodeAppSetting.AppendChild(nodeAppSettingChild);
                                    nodeAppSetting = doc.SelectSingleNode("configuration/appSettings");
                                }

                                if (!wasSessionMinutesFound)
                                {
                                    // Three XML comments are appended ahead of the new add entry,
                                    // so in the saved file they sit directly above it.
                                    XmlNode nodeAppSettingsChild = doc.CreateComment(" The Minutes setting will adjust the timeout setting for the web session "
                                        + "while, in human readable form in minutes. The default will be 60 minutes.");
                                    nodeAppSetting.AppendChild(nodeAppSettingsChild);
                                    nodeAppSettingsChild = doc.CreateComment(" It can be set for any number of minutes in time, anything over 60 turns the "
                                        + "timeout into an hourly session. For example 600 minutes");
                                    nodeAppSetting.AppendChild(nodeAppSettingsChild);
                                    nodeAppSettingsChild = doc.CreateComment(" for a 10 hour timeout setting.");
                                    nodeAppSetting.AppendChild(nodeAppSettingsChild);

                                    XmlNode nodeAppSettingChild = doc.CreateNode(XmlNodeType.Element, "add", null);
                                    XmlAttribute key = doc.CreateAttribute("key");
                                    key.Value = "ImageGearSessionTimeoutMinutes";
                                    XmlAttribute key1 = nodeAppSettingChild.Attributes.Append(key);
                                    XmlAttribute value1 = doc.CreateAttribute("value");
                                    // The default timeout is written as the text "60", matching
                                    // the default named in the summary above.
                                    value1.Value = "60";
                                    XmlAttribute value2 = nodeAppSettingChild.Attributes.Append(value1);
                                    XmlNode nodeAppSettingChild2 = nodeAppSetting.AppendChild(nodeAppSettingChild);
                                    // The file is saved after each key is added, so if the second
                                    // addition throws, the first key stays in the file.
                                    doc.Save(projItem.PhysicalPath);
                                }

                                if (!wasIgWebSaved)
                                {
                                    // The key "AppSetting.IgWeb" is written with its value in a
                                    // value attribute. IsHandlerPresentWithXml checks only the
                                    // key, so this entry satisfies it as well as the entry
                                    // AddHandlersWithXml writes.
                                    XmlNode nodeAppSettingChild2 = doc.CreateNode(XmlNodeType.Element, "add", null);
                                    XmlAttribute key = doc.CreateAttribute("key");
                                    key.Value = "AppSetting.IgWeb";
                                    XmlAttribute key1 = nodeAppSettingChild2.Attributes.Append(key);
                                    XmlAttribute value1 = doc.CreateAttribute("value");
                                    value1.Value = "*://ImageGear.axd/*";
                                    XmlAttribute value2 = nodeAppSettingChild2.Attributes.Append(value1);
                                    nodeAppSetting.AppendChild(nodeAppSettingChild2);
                                    doc.Save(projItem.PhysicalPath);
                                }

                                DialogResult d = MessageBox.Show("AppSetting settings have been created that reflect that of the same IgXpress version "
                                    + "loaded but with configuration changes that may be manipulated to keep the minutes of time associated to complete "
                                    + "and active image sessions current on the server.", "Turnkey Configurator - Session Timeout", MessageBoxButtons.OK, MessageBoxIcon.Information,
                                    MessageBoxDefaultButton.Button1, 0);
                            }
                            else
                            {
                                DialogResult d = MessageBox.Show("Turnkey has found both handlers setup "
                                    + "correctly in the application you are working on.", "Turnkey Configurator - Session Timeout", MessageBoxButtons.OK, MessageBoxIcon.Information,
                                    MessageBoxDefaultButton.Button1, 0);
                            }
                        }
                    }
                }
                catch (Exception x)
                {
                    MessageBox.Show("Unable to write timeout session to AppSetting Settings Section in the web.config  - " + x.Message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1, 0);
                }
            }
          }

        /// <summary>
        /// Adds the ImageGearImageSessionTimeoutMinutes setting to the AppSetting 
        /// section of web.config, and a new IgWeb appSetting value if the user 
        /// doesn't already have one in his Web.config.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void AddSessionTimeoutV8()
        {
            IWebApplication webApplication = (IWebApplication)GetService(typeof(IWebApplication));
            if (webApplication != null)
            {
                try
                {
                    Configuration webConfiguration = webApplication.OpenWebConfiguration(true);
                    if (webConfiguration != null)
                    {
                        AppSettingsSection appSettingsSection = (AppSettingsSection)webConfiguration.GetSection("appSettings");
                        if (appSettingsSection != null)
                        {
                            // This is the same scan as AddSessionTimeout, with a third key,
                            // "ImageGearImageTempFolder"; each flag is set only by an exact,
                            // case-sensitive key match.
                            string[] value = appSettingsSection.Settings.AllKeys;
                            bool wasIgWebSaved = false;
                            bool wasSessionMinutesFound = false;
                            bool imageGearFolderAdded = false;

                            for (int i = 0; i < appSettingsSection.Settings.Count; i++)
                            {
                                if (value[i].Equals("AppSetting.IgWeb"))
                                {
                                    wasIgWebSaved = true;
                                }

                                if (value[i].Equals("ImageGearImageSessionTimeoutMinutes"))
                                {
                                    wasSessionMinutesFound = true;
                                }

                                if (value[i].Equals("ImageGearImageTempFolder"))
                                {
                                    imageGearFolderAdded = true;
                                }
                            }

                            // The raw file is edited when any one of the three keys is missing,
                            // and only the missing ones are added.
                            if (!wasSessionMinutesFound || !wasIgWebSaved || !imageGearFolderAdded)
                            {
                                XmlDocument doc = new XmlDocument();
                                doc.XmlResolver = null;
                                IProjectItem projItem = webApplication.GetProjectItemFromUrl("Web.config");
                                if (projItem == null)
                                {
                                    MessageBox.Show("Unable to write timeout session to AppSetting Settings Section in the web.config  - ", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                    MessageBoxDefaultButton.Button1, 0);
                                    return;
                                }

                                string path = projItem.PhysicalPath;
                                doc.Load(path);
                                XmlNode nodeAppSetting = doc.SelectSingleNode("configuration/appSettings");
                                if (nodeAppSetting == null)
                                {
                                    nodeAppSetting = doc.SelectSingleNode("configuration");
                                    XmlNode nodeAppSettingChild = doc.CreateNode(XmlNodeType.Element, "appSettings", null);
                                    nodeAppSetting.AppendChild(nodeAppSettingChild);
                                    nodeAppSetting = doc.SelectSingleNode("configuration/appSettings");
                                }

                                if (!wasSessionMinutesFound)
                                {
                                    // A single XML comment is appended before the timeout entry,
                                    // so it ends up directly above that entry.
                                    XmlNode nodeAppSettingsChild = doc.CreateComment(" If this setting is specified, the Image Sessions will be removed when the specified inactive time has elapsed. "
                                        + "Otherwise, the Image Sessions will not be removed.");
                                    nodeAppSetting.AppendChild(nodeAppSettingsChild);

                                    XmlNode nodeAppSettingChild = doc.CreateNode(XmlNodeType.Element, "add", null);
                                    XmlAttribute key = doc.CreateAttribute("key");
                                    key.Value = "ImageGearImageSessionTimeoutMinutes";
                                    XmlAttribute key1 = nodeAppSettingChild.Attributes.Append(key);
                                    XmlAttribute value1 = doc.CreateAttribute("value");
                                    value1.Value = "60";
                                    XmlAttribute value2 = nodeAppSettingChild.Attributes.Append(value1);
                                    XmlNode nodeAppSettingChild2 = nodeAppSetting.AppendChild(nodeAppSettingChild);
                                    // Each addition is saved on its own, so if a later step
                                    // throws, the keys written before it stay in the file.
                                    doc.Save(projItem.PhysicalPath);              
                                    
                                }

                                if (!imageGearFolderAdded)
                                {
                                    XmlNode nodeAppSettingChild = doc.CreateNode(XmlNodeType.Element, "add", null);
                                    XmlAttribute key = doc.CreateAttribute("key");
                                    key.Value = "ImageGearImageTempFolder";
                                    XmlAttribute key1 = nodeAppSettingChild.Attributes.Append(key);
                                    XmlAttribute value1 = doc.CreateAttribute("value");
                                    value1.Value = "*://ImageGear.axd/*";
                                    XmlAttribute value2 = nodeAppSettingChild.Attributes.Append(value1);
                                    XmlNode nodeAppSettingChild2 = nodeAppSetting.AppendChild(nodeAppSettingChild);
                                    doc.Save(projItem.PhysicalPath);
                                }

                                if (!wasIgWebSaved)
                                {
                                    XmlNode nodeAppSettingChild2 = doc.CreateNode(XmlNodeType.Element, "add", null);
                                    XmlAttribute key = doc.CreateAttribute("key");
                                    key.Value = "AppSetting.IgWeb";
                                    nodeAppSettingChild2.Attributes.Append(key);
                                    XmlAttribute value1 = doc.CreateAttribute("value");
                                    value1.Value = "*://ImageGear.axd/*";
                                    nodeAppSettingChild2.Attributes.Append(value1);
                                    nodeAppSetting.AppendChild(nodeAppSettingChild2);
                                    doc.Save(projItem.PhysicalPath);
                                }

                                // The summary message is shown whichever subset of the three keys
                                // was added.
                                MessageBox.Show("AppSetting settings have been created that reflect that of the same IgXpress version "
                                    + "loaded but with configuration changes that may be manipulated to keep the minutes of time associated to complete "
                                    + "and active image sessions current on the server.", "Turnkey Configurator - Session Timeout", MessageBoxButtons.OK, MessageBoxIcon.Information,
                                    MessageBoxDefaultButton.Button1, 0);
                            }
                            else
                            {
                                DialogResult d = MessageBox.Show("Turnkey has found those settings setup "
                                    + "correctly in the application you are working on.", "Turnkey Configurator - Session Timeout", MessageBoxButtons.OK, MessageBoxIcon.Information,
                                    MessageBoxDefaultButton.Button1, 0);
                            }
                        }
                    }
                }
                catch (Exception x)
                {
                    MessageBox.Show("Unable to write timeout session to AppSetting Settings Section in the web.config  - " + x.Message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1, 0);
                }
            }
         }

        /// <summary>
        /// Adds the IsTempPath AppSetting property in the 
        /// Web.Config. If this value is set to false, then
        /// we store items into the directory that the 
        /// external references have set. If this value
        /// is not set, we will store all images using
        /// the Temporary Path of ASP.NET.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void AddIsTempPath()
        {

            IWebApplication webApplication = (IWebApplication)GetService(typeof(IWebApplication));
            if (webApplication != null)
            {
                try
                {
                    Configuration webConfiguration = webApplication.OpenWebConfiguration(true);
                    if (webConfiguration != null)
                    {
                        AppSettingsSection appSettingsSection = (AppSettingsSection)webConfiguration.GetSection("appSettings");
                        if (appSettingsSection != null)
                        {
                            // The scan covers two keys, but only the absence of
                            // "AppSetting.IsHostedImTempPath" leads to any write below.
                            string[] value = appSettingsSection.Settings.AllKeys;
                            bool wasIgWebSaved = false;
                            bool isTempPathExists = false;
                            for (int i = 0; i < appSettingsSection.Settings.Count; i++)
                            {
                                if (value[i].Equals("AppSetting.IgWeb"))
                                {
                                    wasIgWebSaved = true;
                                }

                                if (value[i].Equals("AppSetting.IsHostedImTempPath"))
                                {
                                    isTempPathExists = true;
                                }
                            }

                            // If the IsTempPath AppSetting does not exist, we will create it.
                            if (!isTempPathExists)
                            {
                                XmlDocument doc = new XmlDocument();
                                doc.XmlResolver = null;
                                IProjectItem projItem = webApplication.GetProjectItemFromUrl("Web.config");
                                if (projItem == null)
                                {
                                    MessageBox.Show("Unable to write timeout session to AppSetting Settings Section in the web.config  - ", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                    MessageBoxDefaultButton.Button1, 0);
                                    return;
                                }

                                // Load the Web.Config
                                string path = projItem.PhysicalPath;
                                doc.Load(path);
                                XmlNode nodeAppSetting = doc.SelectSingleNode("configuration/appSettings");

                                // Create the node if it does not exist
                                if (nodeAppSetting == null)
                                {
                                    nodeAppSetting = doc.SelectSingleNode("configuration");
                                    XmlNode nodeAppSettingChild = doc.CreateNode(XmlNodeType.Element, "appSettings", null);
                                    nodeAppSetting.AppendChild(nodeAppSettingChild);
                                    nodeAppSetting = doc.SelectSingleNode("configuration/appSettings");
                                }

                                // The explanatory XML comment is appended first, so it sits
                                // directly above the new temp-path entry in the saved file.
                                XmlNode nodeAppSettingsComment = doc.CreateComment(" If this setting is false, the images are stored in the folder set by the application "
                                    + "instead of the temporary folder of ASP.NET. ");
                                nodeAppSetting.AppendChild(nodeAppSettingsComment);

                                XmlNode nodeTempPathChild = doc.CreateNode(XmlNodeType.Element, "add", null);
                                XmlAttribute tempPathKey = doc.CreateAttribute("key");
                                tempPathKey.Value = "AppSetting.IsHostedImTempPath";
                                nodeTempPathChild.Attributes.Append(tempPathKey);
                                tempPathKey = doc.CreateAttribute("value");
                                // The entry is written with the value "false", the setting the
                                // summary describes as storing images outside the temporary
                                // folder.
                                tempPathKey.Value = "false";
                                nodeTempPathChild.Attributes.Append(tempPathKey);
                                nodeAppSetting.AppendChild(nodeTempPathChild);

                                // If the IgWeb is not found, create that AppSetting in Web.Config.
                                if (!wasIgWebSaved)
                                {
                                    XmlNode nodeAppSettingChild2 = doc.CreateNode(XmlNodeType.Element, "add", null);
                                    XmlAttribute key = doc.CreateAttribute("key");
                                    key.Value = "AppSetting.IgWeb";
                                    nodeAppSettingChild2.Attributes.Append(key);
                                    XmlAttribute value1 = doc.CreateAttribute("value");
                                    value1.Value = "*://ImageGear.axd/*";
                                    nodeAppSettingChild2.Attributes.Append(value1);
                                    nodeAppSetting.AppendChild(nodeAppSettingChild2);
                                }

                                // Unlike the session-timeout helpers, this one saves once after
                                // all additions, so a failure before this line writes nothing.
                                doc.Save(projItem.PhysicalPath);

                                // Let the user know that we have added the AppSettings and where.
                                DialogResult d = MessageBox.Show("AppSetting settings have been created that reflect that of the same IgXpress version "
                                    + "loaded but with configuration changes that may be manipulated to keep the minutes of time associated to complete "
                                    + "and active image sessions current on the server.", "Turnkey Configurator - Storage Path", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                    MessageBoxDefaultButton.Button1, 0);

                            }
                        }
                    }
                }
                catch (Exception x)
                {
                    // Load, lookup and save failures are all reported here under the storage-path
                    // caption.
                    MessageBox.Show("Unable to write session timeout to AppSetting Settings Section in the web.config due to the following error " + x.Message, "Turnkey Configurator - Storage Path", MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1, 0);
                }
            }
        }

        /// <summary>
        /// This method determines if the WCF service is AspNet Compliant
        /// if it isn't the Turnkey can create a dialog detailing it
        /// shouldn't be able to run design time.
        /// </summary>
        /// <returns>
        /// Returns true if WCF service is AspNetCompliant other wise
        /// false.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal bool IsServiceCompliant()
        {
            IWebApplication webApplication = (IWebApplication)GetService(typeof(IWebApplication));
            if (webApplication != null)
            {
                Configuration webConfigurationService = webApplication.OpenWebConfiguration(true);
                if (webConfigurationService != null)
                {
                    // The cast yields null when the file declares no system.serviceModel group,
                    // and the method then returns false.
                    ServiceModelSectionGroup sectionGroup = (ServiceModelSectionGroup)webConfigurationService.GetSectionGroup("system.serviceModel");
                    if (sectionGroup != null)
                    {
                        // The result is the aspNetCompatibilityEnabled setting of
                        // serviceHostingEnvironment, which is false when not set; AddServicePort
                        // writes it as true when it creates that element.
                        return sectionGroup.ServiceHostingEnvironment.AspNetCompatibilityEnabled;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Opens the web.config of the project in the 
        /// .NET Framework configuration editor.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void EditConfigurationWithMicrosoft()
        {
            // The title is reused as the caption of every message box in this method.
            string TITLE = "ImagXpress";
            IWebApplication webApplication = (IWebApplication)GetService(typeof(IWebApplication));
            if (webApplication == null)
            {
                DialogResult dr = MessageBox.Show("Unable to open the IgXpress Configuration Editor due to an error in communications with your editing system. Please ensure that you have a project working correctly within Visual Studio and try again.", TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1, 0);
                return;
            }

            try
            {
                IProjectItem projItem = webApplication.GetProjectItemFromUrl("Web.config");
                if (projItem == null)
                {
                    DialogResult d = MessageBox.Show("The IgXpress Configuration Editor could not locate the web.config\n\nThis editor will not work on the web,\n\n It is specifically for the Microsoft Development Web Server.", TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error,
                   MessageBoxDefaultButton.Button1, 0);
                    return;
                }

                // The path is wrapped in quotes so that a project path with spaces reaches the
                // started program as one argument.
                string strArguments = "\"" + projItem.PhysicalPath + "\"";
                string emptyDirectory = "";
                // This fallback path is used only when the registry key below cannot be opened.
                string defaultPath = @"C:\WINDOWS\Microsoft.NET\Framework\v1.1.4322\mscorcfg.msc";
                string strRegKey = @"Software\Microsoft\Fusion";
                // OpenSubKey returns null when the key does not exist under LocalMachine, and the
                // fallback path is then kept.
                RegistryKey regkeyMSC = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strRegKey);
                if (regkeyMSC != null)
                {
                    // The directory value has the file name appended. For example, "D:\Cfg" gives
                    // "D:\Cfg\mscorcfg.msc". When the value is absent, the empty default gives
                    // "\mscorcfg.msc".
                    defaultPath = (string)regkeyMSC.GetValue("AdminConfigurationDirectory", emptyDirectory) + @"\mscorcfg.msc";
                }

                // With the default start settings of the .NET Framework, the file is opened
                // through the shell, so the program associated with .msc files opens it with the
                // quoted Web.config path.
                Process process = new Process()
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = defaultPath,
                        Arguments = strArguments
                    }
                };

                // Start returns without waiting for the editor to close; a missing file or
                // association throws, and the catch below reports it.
                process.Start();
            }
            catch (Exception x)
            {
                // The exception text is placed into the message with string.Format, followed by
                // the same guidance that is shown when the file item is missing.
                MessageBox.Show(string.Format("Unable to open the IgXpress Configuration Editor due to the following error: {0}.\n\nThis editor will not work on the web,\n\n It is specifically for the Microsoft Development Web Server.", x.Message), TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error,
                   MessageBoxDefaultButton.Button1, 0);
            }
        }

        /// <summary>
        /// AddServicePort in the web.config WCF configuration.
        /// one step helper following Turnkey Configurator's step 1.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void AddServicePort()
        {
            // Each step only creates a missing element. An existing element is left exactly as it
            // is, including its attributes.
            IWebApplication webApplication = (IWebApplication)GetService(typeof(IWebApplication));
            if (webApplication == null)
            {
                DialogResult d = MessageBox.Show("The web.config needed to access operation cannot be accessed at this time.  Please try again.", "Unable to Configure Web Handler", MessageBoxButtons.OK, MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1, 0);
                return;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            IProjectItem projItem = webApplication.GetProjectItemFromUrl("Web.config");
            if (projItem == null)
            {
                MessageBox.Show("The AddWebFormsHandler web.config operation could not find your web.config file. Please make sure you are setting this up to a project and run again.", "Unable to Configure Web Handler", MessageBoxButtons.OK, MessageBoxIcon.Error,
                       MessageBoxDefaultButton.Button1, 0);
                return;
            }

            try
            {
                string path = projItem.PhysicalPath;
                doc.Load(path);

                // Make sure the service model section exists.
                XmlNode nodeSystemService = doc.SelectSingleNode("configuration/system.serviceModel");
                // The four levels, serviceModel, services, service and endpoint, are ensured in
                // order, and each creation is saved at once, so every lookup below finds its
                // parent.
                if (nodeSystemService == null)
                {
                    nodeSystemService = doc.SelectSingleNode("configuration");
                    XmlNode nodeSystemServiceConfigChild = doc.CreateNode(XmlNodeType.Element, "system.serviceModel", null);
                    nodeSystemService.AppendChild(nodeSystemServiceConfigChild);
                    doc.Save(projItem.PhysicalPath);
                }

                // Check the services section
                nodeSystemService = doc.SelectSingleNode("configuration/system.serviceModel/services");
                if (nodeSystemService == null)
                {
                    nodeSystemService = doc.SelectSingleNode("configuration/system.serviceModel");
                    XmlNode nodeSystemServiceConfigChild = doc.CreateNode(XmlNodeType.Element, "services", null);
                    nodeSystemService.AppendChild(nodeSystemServiceConfigChild);
                    doc.Save(projItem.PhysicalPath);
                }

                // SelectSingleNode returns the first service element, so any existing service
                // satisfies this check, and no further service is created.
                nodeSystemService = doc.SelectSingleNode("configuration/system.serviceModel/services/service");
                if (nodeSystemService == null)
                {
                    nodeSystemService = doc.SelectSingleNode("configuration/system.serviceModel/services");
                    XmlNode nodeSystemServiceConfigChild = doc.CreateNode(XmlNodeType.Element, "service", null);
                    nodeSystemService.AppendChild(nodeSystemServiceConfigChild);
                    doc.Save(projItem.PhysicalPath);
                }

                // Check the endpoint of the service
                nodeSystemService = doc.SelectSingleNode("configuration/system.serviceModel/services/service/endpoint");
                if (nodeSystemService == null)
                {
                    nodeSystemService = doc.SelectSingleNode("configuration/system.serviceModel/services/service");
                    // The endpoint is created with no attributes; only its presence is ensured
                    // here.
                    XmlNode nodeSystemServiceConfigChild = doc.CreateNode(XmlNodeType.Element, "endpoint", null);
                    XmlNode nodeSystemService2ConfigChild2 = nodeSystemService.AppendChild(nodeSystemServiceConfigChild);
                    doc.Save(projItem.PhysicalPath);
                }

                // Check the hosting environment of the services
                nodeSystemService = doc.SelectSingleNode("configuration/system.serviceModel/serviceHostingEnvironment");
                // aspNetCompatibilityEnabled="true" is written only when serviceHostingEnvironment
                // is created here. An existing element keeps its own setting, so
                // IsServiceCompliant can still return false after this method runs.
                if (nodeSystemService == null)
                {
                    nodeSystemService = doc.SelectSingleNode("configuration/system.serviceModel");
                    XmlNode nodeSystemServiceConfigChild = doc.CreateNode(XmlNodeType.Element, "serviceHostingEnvironment", null);
                    XmlAttribute compatibility = doc.CreateAttribute("aspNetCompatibilityEnabled");
                    compatibility.Value = "true";
                    XmlAttribute compatibilityAdded = nodeSystemServiceConfigChild.Attributes.Append(compatibility);
                    XmlNode nodeSystemService2ConfigChild2 = nodeSystemService.AppendChild(nodeSystemServiceConfigChild);
                    doc.Save(projItem.PhysicalPath);
                }

                // The success message is shown whether or not any element was created in this run.
                DialogResult ds = MessageBox.Show("The <i>WebFormsService</i> registration was successfully saved in the <i>web.config</i> file\n\n                    CAUTION: Please ensure your application and IIS permissions are correctly configured to allow a Web service to be created and run. For further assistance please contact sales@imaging-vendor.example", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information,
                    MessageBoxDefaultButton.Button1, 0);
            }
            catch (Exception x)
            {
                // Any load, query or save failure ends here; elements saved before the failure
                // stay in the file.
                MessageBox.Show("Unable to add WebFormsHttpAsyncHandler handler, because of the following error "+x.Message, "Unable to Configure Web Handler", MessageBoxButtons.OK, MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1, 0);
            }
        }

        /// <summary>
        /// Verifies if the serverSideFileChecking.aspx page is part of the project.
        /// </summary>
        /// <returns>
        /// Returns a bool value that is true if the page is in the project or false if not.
        /// </returns>
        internal bool IsServerInstalled()
        {
            // The result depends only on whether the host resolves the page as a project item, not
            // on the page's content.
            IWebApplication webApplication = (IWebApplication)GetService(typeof(IWebApplication));
            if (webApplication == null)
            {
                return false;
            }

            XmlDocument doc = new XmlDocument();
            IProjectItem projItem = webApplication.GetProjectItemFromUrl("serverSideFileChecking.aspx");
            if (projItem == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Add the serversidefilechecking.aspx to the project
        /// </summary>
        internal void AddServerSideFileChecking()
        {
            try
            {
                IWebApplication webApplication = (IWebApplication)GetService(typeof(IWebApplication));
                XmlDocument doc = new XmlDocument();
                // An existing project item ends the method silently, so the page file is never
                // overwritten.
                IProjectItem projItem = webApplication.GetProjectItemFromUrl("serverSideFileChecking.aspx");
                if (projItem != null)
                {
                    return;
                }

                // Create the serversidefilechecking.aspx
                string path = webApplication.RootProjectItem.PhysicalPath + "serverSideFileChecking.aspx";
                // The file content is a single page directive line that names a code file and the
                // class it inherits from.
                string content = @"<%@ Page Language=""C#"" AutoEventWireup=""true"" CodeFile=""serverSideFileChecking.aspx.cs"" Inherits=""serverSideFileChecking"" %>";
                // CreateNew throws when a file of that name already exists on disk, even if it is
                // not a project item. The catch below reports this as an error.
                FileStream fStream = new FileStream(path, FileMode.CreateNew);
                // Encoding.GetBytes emits no byte-order mark, so the file holds only the UTF-8
                // bytes of the directive.
                byte[] dataArray = System.Text.Encoding.UTF8.GetBytes(content);
                fStream.Write(dataArray, 0, dataArray.Length);
                fStream.Flush();
                // Close releases the file handle on the success path; the stream is not closed
                // when Write or Flush throws into the catch.
                fStream.Close();

                DialogResult d = MessageBox.Show("The <i>serverSideFileChecking</i> file registration was successfully saved in the project.\n\n", "Add serverSideFileChecking.aspx to Project ", MessageBoxButtons.OK, MessageBoxIcon.Information,
               MessageBoxDefaultButton.Button1, 0);
            }
            catch (Exception x)
            {
                DialogResult dr = MessageBox.Show("Unable to add the serverSideFileChecking.aspx because of the following error: "+x.Message, "Unable to Configure Web Handler", MessageBoxButtons.OK, MessageBoxIcon.Error,
                            MessageBoxDefaultButton.Button1, 0);
            }
        }

        /// <summary>
        /// Filter properties specific to the control being designed.
        /// </summary>
        /// <param name="properties">
        /// The properties to be filtered.
        /// </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void PreFilterProperties(IDictionary properties)
        {
            // The base fills the dictionary first, and the two entries are removed afterwards, so
            // these properties do not appear in the property grid for this control.
            base.PreFilterProperties(properties);

            properties.Remove("AllowCounters");
            properties.Remove("Color");  
        }

        /// <summary>
        /// Adds the ImageGear.axd handler and its storage settings 
        /// to an existing system.web section of the web.config when they are missing.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void GenerateControlDesignTimeHtmlWith()
        {
            // The method fills in missing parts of an existing system.web tree in the same shape
            // that AddWebFormsHandler builds from scratch, and saves after each change.
            IWebApplication webApplication = (IWebApplication)GetService(typeof(IWebApplication));
            if (webApplication == null)
            {
                MessageBox.Show("The web.config needed to access operation cannot be accessed at this time.  Please try again.", "Unable to Configure Web Handler", MessageBoxButtons.OK, MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1, 0);
                return;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            IProjectItem projItem = webApplication.GetProjectItemFromUrl("Web.config");
            if (projItem == null)
            {
                DialogResult dr = MessageBox.Show("Your web.config needed to access operation cannot be accessed at this time. Please try again .", "Unable to Configure Web Handler", MessageBoxButtons.OK, MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1, 0);
                return;
            }

            try
            {
                string path = projItem.PhysicalPath;
                doc.Load(path);
                // Without a system.web element, the method returns silently; AddWebFormsHandler
                // calls it only when that element exists.
                XmlNode nodeSystemWeb = doc.SelectSingleNode("configuration/system.web");
                if (nodeSystemWeb == null)
                {
                    return;
                }

                // A missing httpHandlers container is created and saved first, so the scan and the
                // append below always have a parent.
                nodeSystemWeb = doc.SelectSingleNode("configuration/system.web/httpHandlers");
                if (nodeSystemWeb == null)
                {
                    nodeSystemWeb = doc.SelectSingleNode("configuration/system.web");
                    XmlNode nodeSystemWebChild = doc.CreateNode(XmlNodeType.Element, "httpHandlers", null);
                    nodeSystemWeb.AppendChild(nodeSystemWebChild);
                    doc.Save(projItem.PhysicalPath);
                }

                XmlNodeList nodes = doc.SelectNodes("configuration/system.web/httpHandlers/add");
                bool isHandlerFound = false;
                if (nodes != null)
                {
                    if (nodes.Count > 0)
                    {
                        for (int i = 0; i < nodes.Count; i++)
                        {
                            // A registration counts as present only when its path attribute is
                            // exactly "ImageGear.axd", the value written below and by
                            // AddWebFormsHandler.
                            XmlAttribute p = nodes[i].Attributes["path"];
                            if (p != null)
                            {
                                switch (p.Value)
                                {
                                    case "ImageGear.axd":
                                        isHandlerFound = true;
                                        break;
                                }

                                if (isHandlerFound)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                if (!isHandlerFound)
                {
                    // The new add entry gets the same path and verb as the one AddWebFormsHandler
                    // writes, and it is saved at once.
                    nodeSystemWeb = doc.SelectSingleNode("configuration/system.web/httpHandlers");
                    XmlNode nodeSystemWebChild = doc.CreateNode(XmlNodeType.Element, "add", null);
                    XmlAttribute path1 = doc.CreateAttribute("path");
                    path1.Value = "ImageGear.axd";
                    XmlAttribute key = doc.CreateAttribute("verb");
                    key.Value = "*";
                    XmlAttribute pathAdded = nodeSystemWebChild.Attributes.Append(path1);
                    XmlAttribute keyAdded = nodeSystemWebChild.Attributes.Append(key);
                    nodeSystemWeb.AppendChild(nodeSystemWebChild);
                    doc.Save(projItem.PhysicalPath);
                }

                // Make sure the ImagXpress element holds the Arch element of the handler
                bool isArchFound = false;
                nodeSystemWeb = doc.SelectSingleNode("configuration/system.web/ImagXpress");
                // When ImagXpress is missing, it is created together with a Default Arch. Each
                // element is saved right after it is appended.
                if (nodeSystemWeb == null)
                {
                    nodeSystemWeb = doc.SelectSingleNode("configuration/system.web");
                    XmlNode nodeImagXpress = doc.CreateNode(XmlNodeType.Element, "ImagXpress", null);
                    XmlNode newImagXpressNode = nodeSystemWeb.AppendChild(nodeImagXpress);
                    doc.Save(projItem.PhysicalPath);
                    nodeSystemWeb = doc.SelectSingleNode("configuration/system.web/ImagXpress");
                    nodeImagXpress = doc.CreateNode(XmlNodeType.Element, "Arch", null);
                    XmlAttribute archPath = doc.CreateAttribute("path");
                    archPath.Value = "Default";
                    XmlAttribute archHandler = doc.CreateAttribute("handler");
                    archHandler.Value = "ImageGear.axd";
                    XmlAttribute archPathAdded = nodeImagXpress.Attributes.Append(archPath);
                    nodeImagXpress.Attributes.Append(archHandler);
                    XmlNode newArchNode = nodeSystemWeb.AppendChild(nodeImagXpress);
                    doc.Save(projItem.PhysicalPath);
                    isArchFound = true;
                }

                XmlNodeList archNodes = doc.SelectNodes("configuration/system.web/ImagXpress/Arch");
                // The rest of the method runs only when at least one Arch element exists; the
                // branch above guarantees one when ImagXpress was just created.
                if (archNodes != null && archNodes.Count > 0)
                {
                    for (int i = 0; i < archNodes.Count; i++)
                    {
                        // The XPath already limits the nodes to Arch elements, so the path
                        // attribute equal to "Default" is what decides the match.
                        if (archNodes[i].Name.Equals("Arch"))
                        {
                            XmlAttribute p = archNodes[i].Attributes["path"];
                            if (p != null && p.Value.Equals("Default"))
                            {
                                isArchFound = true;
                                break;
                            }
                        }
                    }

                    bool isStorageFound = false;
                    if (isArchFound)
                    {
                        // A missing Storage container is appended in memory only; it reaches the
                        // file through a later Save in this method.
                        nodeSystemWeb = doc.SelectSingleNode("configuration/system.web/ImagXpress/Arch/Storage");
                        if (nodeSystemWeb == null)
                        {
                            nodeSystemWeb = doc.SelectSingleNode("configuration/system.web/ImagXpress/Arch");
                            XmlNode nodeStorage = doc.CreateNode(XmlNodeType.Element, "Storage", null);
                            XmlNode newStorageNode = nodeSystemWeb.AppendChild(nodeStorage);
                        }

                        // A storage entry counts as present only when an add under Storage has
                        // path exactly "TEMPORARY_".
                        XmlNodeList storageNodes = doc.SelectNodes("configuration/system.web/ImagXpress/Arch/Storage/add");
                        if (storageNodes != null)
                        {
                            if (storageNodes.Count > 0)
                            {
                                for (int i = 0; i < storageNodes.Count; i++)
                                {
                                    if (storageNodes[i].Name.Equals("add"))
                                    {
                                        XmlAttribute p = storageNodes[i].Attributes["path"];
                                        if (p != null && p.Value.Equals("TEMPORARY_"))
                                        {
                                            isStorageFound = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // A Default Arch is appended when the scan found none, and it is saved at
                    // once.
                    if (!isArchFound)
                    {
                        nodeSystemWeb = doc.SelectSingleNode("configuration/system.web/ImagXpress");
                        XmlNode nodeArch = doc.CreateNode(XmlNodeType.Element, "Arch", null);
                        XmlAttribute archPath = doc.CreateAttribute("path");
                        archPath.Value = "Default";
                        XmlAttribute archHandler = doc.CreateAttribute("handler");
                        archHandler.Value = "ImageGear.axd";
                        nodeArch.Attributes.Append(archPath);
                        XmlAttribute archHandlerAdded = nodeArch.Attributes.Append(archHandler);
                        nodeSystemWeb.AppendChild(nodeArch);
                        doc.Save(projItem.PhysicalPath);
                    }

                    if (!isStorageFound)
                    {
                        nodeSystemWeb = doc.SelectSingleNode("configuration/system.web/ImagXpress/Arch");
                        XmlNode nodeStorage = doc.CreateNode(XmlNodeType.Element, "Storage", null);
                        // The existence check keeps a second Storage container from being appended
                        // when one was created in memory above.
                        if (doc.SelectSingleNode("configuration/system.web/ImagXpress/Arch/Storage") == null)
                        {
                            nodeSystemWeb.AppendChild(nodeStorage);
                        }
                        nodeSystemWeb = doc.SelectSingleNode("configuration/system.web/ImagXpress/Arch/Storage");
                        // The storage entry gets the same path, root, type and extension values
                        // that AddWebFormsHandler writes, so a later run finds it by its path.
                        nodeStorage = doc.CreateNode(XmlNodeType.Element, "add", null);
                        XmlAttribute storagePath = doc.CreateAttribute("path");
                        storagePath.Value = "TEMPORARY_";
                        XmlAttribute storagePathAdded = nodeStorage.Attributes.Append(storagePath);
                        XmlAttribute storageSetting = doc.CreateAttribute("root");
                        storageSetting.Value = "Logs";
                        nodeStorage.Attributes.Append(storageSetting);
                        storageSetting = doc.CreateAttribute("type");
                        storageSetting.Value = "ImageGear.Web.IgWebHandler, ImageGear.Web";
                        XmlAttribute storageTypeAdded = nodeStorage.Attributes.Append(storageSetting);
                        XmlAttribute storageExtension = doc.CreateAttribute("extension");
                        storageExtension.Value = ".xml";
                        nodeStorage.Attributes.Append(storageExtension);
                        nodeSystemWeb.AppendChild(nodeStorage);
                        doc.Save(projItem.PhysicalPath);
                        MessageBox.Show("The <i>ImageGear.axd</i> handler registration was successfully saved in the <i>web.config</i> file.", "Turnkey Configurator - ImageGear.axd handler", MessageBoxButtons.OK, MessageBoxIcon.Information,
                            MessageBoxDefaultButton.Button1, 0);
                    }
                    else
                    {
                        // When the storage entry was already there, this message is shown instead,
                        // although handler or Arch entries may still have been added in this run.
                        DialogResult d = MessageBox.Show("ImageGear.axd was successfully saved in the web.config file." + Environment.NewLine + "This makes sure that all of the IgWeb.config that each control samples to has the proper location for updated saved or added to the server."
                         , "Turnkey Configurator - ImageGear.axd handler", MessageBoxButtons.OK, MessageBoxIcon.Information,
                         MessageBoxDefaultButton.Button1, 0);
                    }
                }
            }
            catch (Exception x)
            {
                // Load, query and save failures all end here; any saves completed before the
                // failure stay in the file.
                DialogResult dr = MessageBox.Show("Unable to load the web configuration files." + Environment.NewLine + "Please check this out and try to re-install if the issue continues contact support@imaging-vendor.example - "+x.Message, "Loading HttpHandler Error", MessageBoxButtons.OK, MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1, 0);
            }
        }

        /// <summary>
        /// Generates the ImagXpress control design-time HTML
        /// </summary>
        /// <returns>returns the control designer in the html</returns>
        private string GenerateControlDesignTimeHtml()
        {
            // The writer uses the invariant culture so the markup does not depend on the UI
            // culture. HtmlTextWriter writes into it, and the text is read back from the
            // StringWriter.
            StringWriter sw = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            HtmlTextWriter tw = new HtmlTextWriter(sw);

            // The value stays null when no markup gets assigned, and the check at the end then
            // returns the empty-state markup.
            string designTimeHtml = null;

            bool replacePreviewControl = false;

            // A rendering can yield an error
            System.Web.UI.Control viewControl = null;
            // Both variables are declared outside the try so the finally block can restore
            // visibility after a render failure.
            bool oldViewControlVisFlag = true;
            try
            {
                // If reading ViewControl throws, viewControl stays null and replacePreviewControl
                // stays false, so the finally block does nothing.
                viewControl = ViewControl;
                oldViewControlVisFlag = viewControl.Visible;
                // A hidden control is made visible so the base renders its markup. Visibility is
                // restored afterwards only when the designer is not using a preview copy, because
                // only then was the designed control itself changed.
                if (!oldViewControlVisFlag)
                {
                    viewControl.Visible = true;
                    replacePreviewControl = !UsePreviewControl;
                }

                StringBuilder designDefault = new StringBuilder();
                // The base rendering supplies the start of the markup.
                designDefault.Append(base.GetDesignTimeHtml());
                // The last 12 characters of the base markup are cut off before the placeholder is
                // appended. Base markup shorter than 12 characters makes Remove throw, and the
                // catch substitutes error markup.
                designDefault.Remove(designDefault.Length - 12, 12);
                string currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

                designDefault.Append(@"<div bgcolor=""White"" style=""border-style: None; border-width: 0px; height: 50%;"">");
                // Each of the three ControlType values adds the same image and a caption naming
                // its view. An empty ControlType adds nothing inside the div.
                if (ControlType.Equals("PageView"))
                {
                    designDefault.Append(@"<img id=""ImagXpress1"" src=""http://designer-images.example/Designers/Images/viewer-logo.png"" style=""border-width: 0px;""/><br /><span style=""background-color: white;""> HTML5 ImagXpress version " + currentVersion + @", Page View </span>");
                }
                else if (ControlType.Equals("ThumbnailView"))
                {
                    designDefault.Append(@"<img id=""ImagXpress1"" src=""http://designer-images.example/Designers/Images/viewer-logo.png"" style=""border-width: 0px;""/><br /><span style=""background-color: white;""> HTML5 ImagXpress version " + currentVersion + @", Thumbnail View </span>");
                }
                else if (ControlType.Equals("ThumbnailList"))
                {
                    designDefault.Append(@"<img id=""ImagXpress1"" src=""http://designer-images.example/Designers/Images/viewer-logo.png"" style=""border-width: 0px;""/><br /><span style=""background-color: white;""> HTML5 ImagXpress version " + currentVersion + @", Thumbnail List </span>");
                }

                designDefault.Append(@"</div>");
                // These closing tags are appended after the cut above, so they end the markup
                // whatever was removed from the base output.
                designDefault.Append(@"</span></h3></div>");
                tw.Write(designDefault.ToString());
                designTimeHtml = sw.ToString();
            }
            catch (Exception x)
            {
                // Any exception in rendering, including one from the base or from Remove, is
                // turned into the base designer's error markup.
                designTimeHtml = GetErrorDesignTimeHtml(x);
            }
            finally
            {
                if (replacePreviewControl)
                {
                    viewControl.Visible = oldViewControlVisFlag;
                }
            }

            // Null or empty markup is replaced by the base empty-state markup, so the design
            // surface always receives something to draw.
            if ((designTimeHtml == null) || (designTimeHtml.Length == 0))
            {
                return GetEmptyDesignTimeHtml();
            }

            return designTimeHtml;
        }
    }
}
