using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;
using ImageGear.Web.Services;

namespace ImageGear.Web.UI
{ 

    /// <summary>
    /// Represents an instance of the ImageGearThumbnailList ASP.NET server control.
    /// The control displays the thumbnails of the pages that are added to it and provides the user with the flexibility to do certain operations on them.
    /// </summary>
    [ToolboxBitmapAttribute(typeof(ImGearThumbnailList), "ImGearThumbnailList.ico")]
    [ToolboxData("<{0}:ImGearThumbnailList runat=server Width=\"149px\" Height=\"600px\" ></{0}:ImGearThumbnailList>")]
    [Designer("ImageGear.Web.UI.ViewerDesigner,ImageGear.Web")]
    public class ImGearThumbnailList : DataBoundControl, IScriptControl, INamingContainer, IPostBackDataHandler
    {
        #region Fields

        /// <summary>
        /// Dictionary on page states.
        /// </summary>
        private Dictionary<string, object> clientListState;

        /// <summary>
        /// Service path property.
        /// </summary>
        private ImGearArtDataServices artDataServicePath;

        /// <summary>
        /// The client debug error level.
        /// </summary>
        private ClientDebugErrorLevel debug;

        /// <summary>
        /// The thumbnail layout in the thumbnail list.
        /// </summary>
        private ImGearThumbnailLayout toolbarLayout;

        /// <summary>
        /// Gets or sets the data binding type.
        /// </summary>
        private ImGearDataBindingType dataBindingType;

        /// <summary>
        /// The value of post back event.
        /// </summary>
        private string fieldsValue = string.Empty;

        /// <summary>
        /// The documents bound to the list.
        /// </summary>
        private List<A.DocumentPageItem> documentList = new List<A.DocumentPageItem>();

        /// <summary>
        /// The document identifier field.
        /// </summary>
        private string docIdField;

        /// <summary>
        /// The document caption field.
        /// </summary>
        private string docCaptionField;

        /// <summary>
        /// The page caption field.
        /// </summary>
        private string pageCaptionField;

        /// <summary>
        /// The page number field.
        /// </summary>
        private string pageNumberField;

        /// <summary>
        /// Boolean value for specifying all pages.
        /// </summary>
        private bool includeAllPages;
        /// <summary>
        /// Collection of ImGearSelectionPage.
        /// </summary>
        private Collection<ImGearSelectionPage> selectedPages = new Collection<ImGearSelectionPage>();

        /// <summary>
        /// Selection behavior for thumbnails in the ThumbnailList control.
        /// </summary>
        private ImGearThumbnailSelectionMode thumbnailSelectionMode = ImGearThumbnailSelectionMode.Single;

        /// <summary>
        /// The image service path.
        /// </summary>
        private string imageServicePath;

        /// <summary>
        /// The ImGearPageView clientId.
        /// </summary>
        private string pageViewClientId;

        /// <summary>
        /// The thumbnail height property.
        /// </summary>
        private int thumbnailHeight;

        /// <summary>
        /// The thumbnail width property.
        /// </summary>
        private int thumbnailWidth;

        /// <summary>
        ///  Selected thunbnail background color.
        /// </summary>
        private string thumbnailSelectedBackgroundColor;

        /// <summary>
        /// Thumbnail background color.
        /// </summary>
        private string thumbnailBackgroundColor;

        /// <summary>
        /// Use default styling option.
        /// </summary>
        private bool useDefaultStyling;

        /// <summary>
        /// The text format of the thumbnail caption.
        /// </summary>
        private string thumbnailCaptionFormat;

        /// <summary>
        /// X spacing property.
        /// </summary>
        private int xSpacing;

        /// <summary>
        /// Y spacing property.
        /// </summary>
        private int ySpacing;

        /// <summary>
        /// The thumbnailborderwidth property.
        /// </summary>
        private int thumbnailBorderWidth;

        /// <summary>
        /// The thumbnail border color
        /// </summary>
        private string thumbnailBorderColor;

        /// <summary>
        /// Cleint function to be called for propertychange event.
        /// </summary>
        private string onPropertyChanged;

        /// <summary>
        /// Gets or sets user defined Javascript event handler to receive a call to the client pageSelectionChanged event.
        /// </summary>
        private string onSelectionChanged;

        /// <summary>
        /// Function to be called on mouseUp event for item in the list.
        /// </summary>
        private string onMouseUp;

        /// <summary>
        /// Function to be called on mouseMove on item in the list.
        /// </summary>
        private string onMouseMove;

        /// <summary>
        /// Function to be called on mouseDown event for item in the list.
        /// </summary>
        private string onMouseDown;

        /// <summary>
        /// Function to be called on addPageFailed event.
        /// </summary>
        private string addPageFailed;

        /// <summary>
        /// The client debug property.
        /// </summary>
        private bool clientDebug;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ThumbnailList class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ImGearThumbnailList()
        {
            ImageServicePath = "ImGearWebService.asmx";                 // Set default image servive path.
            ArtDataServiceOption = ImGearArtDataServices.ArtDataService;
            IncludeAllPages = true;                  // property showing all the pages.
            ThumbnailWidth = 124;                    // width of the thumbnail.
            ThumbnailHeight = 140;                   //  height of the thumbnail.
            ThumbnailBorderWidth = 2;                // thumbnail border width.
            ThumbnailBorderColor = "#000000";        // thumbnail border color.
            XSpacing = 4;                            // x space.
            YSpacing = 4;                            // y space.
            ThumbnailBackgroundColor = "gray";       // thumbnail background color.
            ThumbnailSelectedBackgroundColor = "orange";          // thumbnail background color when selected.
            // The field starts as null, so the caption format begins as "" rather than as the
            // DefaultValue text.
            if (ThumbnailCaptionFormat == null)
                ThumbnailCaptionFormat = "";

                // HttpContext.Current is null in the designer and outside a request. This guard
                // keeps the user-agent logging off in those cases.
                if(System.Web.HttpContext.Current!=null)
                {
                    if (A.TraceLogger.Instance != null)
                    {
                        // Information-level logging of the browser user agent. It is built only
                        // when the logger has that level enabled.
                        if (A.TraceLogger.Instance.IsEnabled(System.Diagnostics.SourceLevels.Information))
                        {
                            string userAgent = String.Format(CultureInfo.InvariantCulture, ImageGear.Web.Services.Strings.ThumbnailListUserAgentIs, this.Context.Request.UserAgent);
                            A.TraceLogger.Instance.Information(userAgent);
                        }
                    }
                }
        }
        #endregion Constructor
        #region Properties

        #region CommonProperties

        /// <summary>
        /// This property refers to the field which holds the document identifier. To use this property set the DataSourceID of the thumbnail list.
        /// </summary>
        [Description("This property refers to the data binding field .")]
        [Browsable(true)]
        [Category("ImGearThumbnailList Properties")]
        public string DocumentIdentifierField
        {
            get
            {
                return this.docIdField;
            }

            set
            {
                this.docIdField = value;
            }
        }

        /// <summary>
        /// Gets or sets document caption field for data binding. To use this property set the DataSourceID property of the thumbnail list control.
        /// </summary>
        [Description("Gets or sets document caption field for data binding.")]
        [Category("ImGearThumbnailList Properties")]
        [Browsable(true)]
        public string DocumentCaptionField
        {
            get
            {
                return this.docCaptionField;
            }

            set
            {
                this.docCaptionField = value;
            }
        }
        /// <summary>
        /// Gets or sets page caption field for data binding. To use this property set the DataSourceID property of the thumbnail list control.
        /// </summary>
        [Description("Gets or sets page caption field for data binding.")]
        [Category("ImGearThumbnailList Properties")]
        [Browsable(true)]
        [DefaultValue("")]
        public string PageCaptionField
        {
            get
            {
                return this.pageCaptionField;
            }

            set
            {
                this.pageCaptionField = value;
            }
        }
        /// <summary>
        /// The page number of a multipage document to be displayed. A single page document has a value zero(0).
        /// </summary>
        [Description("The page number of a multipage document to be displayed. A single page document has a value zero(0).")]
        [DefaultValue("")]
        [Category("ImGearThumbnailList Properties")]
        [Browsable(true)]
        public string PageNumberField
        {
            get
            {
                return this.pageNumberField;
            }

            set
            {
                this.pageNumberField = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether all pages of a document are included.
        /// </summary>
        [Description("Gets a collection of ImGearSelectionPage objects.")]
        [Browsable(true)]
        [Category("ImGearThumbnailList Properties")]
        [DefaultValue(true)]
        public bool IncludeAllPages 
        {
            get
            {
                return this.includeAllPages;
            }

            set
            {
                this.includeAllPages = value;
            }
            
        }
        #endregion CommonProperties

        #region ThumbnailListProperties

        /// <summary>
        /// Gets the collection of pages that are selected.
        /// </summary>
        [Category("ImGearThumbnailList Properties")]
        [Browsable(false)]
        [Description(" Gets or sets comma separated string containing pages required to be selected at startup.")]
        public Collection<ImGearSelectionPage> SelectedPages
        {
            get
            {
                return this.selectedPages;
            }
        }

        /// <summary>
        /// Gets or sets the selection behavior for the thumbnails in the ImGearThumbnailList control.
        /// </summary> 
        [Category("ImGearThumbnailList Properties")]
        [Description(" Gets or sets the selection behavior for the thumbnails in the ImGearThumbnailList control.")]
        [Browsable(true)]
        [DefaultValue(ImGearThumbnailSelectionMode.Single)]
        public ImGearThumbnailSelectionMode ThumbnailSelectionMode
        {
             get
            {
                return this.thumbnailSelectionMode;
            }
            
            set
            {
                // Only the underlying values 1 and 2 are accepted. Anything else throws
                // ArgumentOutOfRangeException.
                if ((int)value < 1 || (int)value > 2)
                    throw new ArgumentOutOfRangeException(Strings.Type, Strings.ThumbnailListThumbnailSelectionMode);

                this.thumbnailSelectionMode = value;
            }
        }

        /// <summary>
        /// Image service path.
        /// </summary>
        [Description("Gets or sets RESTful WCF image service path.")]
        [Category("ImGearThumbnailList Properties")]
        [Browsable(true)]
        [DefaultValue("")]
        public string ImageServicePath
        {
            get
            {
                return this.imageServicePath;
            }
            set
            {
                this.imageServicePath = value;
            }
        }

        /// <summary>
        /// Gets or sets page view client id.
        /// </summary>
        [Browsable(true)]
        [Category("ImGearThumbnailList Properties")]
        [DefaultValue("")]
        [Description("gets or sets PageView control Id where the thumbnail image when selected will be displayed.")]
        public string PageViewClientId
        {
            get
            {
                return this.pageViewClientId;
            }
            set
            {
                this.pageViewClientId = value;
            }
        }

        /// <summary>
        /// Gets or sets layout for thumbnail in the ThumbnailList control.
        /// </summary> 
        [Description("Gets or sets the thumbnail layout required in the ImGearThumbnailList control.")]
        [DefaultValue(ImGearThumbnailLayout.VerticalScrollDirection)]
        [Category("ImGearThumbnailList Properties")]
        [Browsable(true)]
        public ImGearThumbnailLayout Layout
        {
            get 
            {
                return this.toolbarLayout; 
            }
           
            set 
            {
                // Only the underlying values 0 and 1 are accepted.
                if ((int)value < 0 || (int)value > 1)
                    throw new ArgumentOutOfRangeException(Strings.Type, Strings.ThumbnailListToolbarLayout );
                
                this.toolbarLayout = value; 
            }
        }
        /// <summary>
        /// Gets or sets the data binding type.
        /// </summary>
        [DefaultValue(ImGearDataBindingType.Document)]
        [Description("Gets or sets the data binding type.")]
        [Category("ImGearThumbnailList Properties")]
        [Browsable(true)]
        public ImGearDataBindingType DataBindingType
        {
            get { return this.dataBindingType; }
            set
            {
                // Only the underlying values 0 and 1 are accepted.
                if ((int)value < 0 || (int)value > 1)
                    throw new ArgumentOutOfRangeException(Strings.Type, Strings.ThumbnailListDataBindingType);

                this.dataBindingType = value;
            }
        }

        /// <summary>
        /// Gets or sets art data server types, Stamp, Redaction and Annotation.
        /// </summary> 
        [Category("ImGearThumbnailList Properties")]
        [Browsable(true)]
        [Description("An enumeration value representing options for displaying and/or saving annotations.")]
        [DefaultValue(ImGearArtDataServices.ArtDataService)]
        public ImGearArtDataServices ArtDataServiceOption
        {
            get
            {
                return this.artDataServicePath;
            }
            set
            {
                this.artDataServicePath = value;
            }
        }

        /// <summary>
        /// Gets or sets the thumbnail caption format tp be displayed in the ImGearThumbnailList control.
        /// </summary> 
        [Category("ImGearThumbnailList Properties")]
        [DefaultValue("{DC}:{PC} {P#}")]
        [Browsable(true)]
        [Description("Gets or sets the thumbnail caption format.")]
        public string ThumbnailCaptionFormat
        {
            get
            {
                return this.thumbnailCaptionFormat;
            }
            set
            {
                this.thumbnailCaptionFormat = value;
            }
        }

        /// <summary>
        /// Gets or sets the thumbnail height.
        /// </summary>
        [DefaultValue(140)]
        [Description("Gets or sets the thumbnail height.")]
        [Category("ImGearThumbnailList Properties")]
        [Browsable(true)]
        public int ThumbnailHeight
        {
            get { return this.thumbnailHeight; }
            set { this.thumbnailHeight = value; }
        }

        /// <summary>
        /// Gets or sets the thumbnail width.
        /// </summary>
        [DefaultValue(124)]
        [Description("Gets or sets the thumbnail width.")]
        [Category("ImGearThumbnailList Properties")]
        [Browsable(true)]
        public int ThumbnailWidth
        {
            get { return this.thumbnailWidth; }
            set { this.thumbnailWidth = value; }
        }
        /// <summary>
        /// Gets or sets the background color of a selected thumbnail.
        /// </summary>
        [Browsable(true)]
        [Description("Gets or sets the thumbnail width.")]
        [DefaultValue("gray")]
        [Category("ImGearThumbnailList Properties")]
        public string ThumbnailSelectedBackgroundColor
        {
            get { return this.thumbnailSelectedBackgroundColor; }
            set { this.thumbnailSelectedBackgroundColor = value; }
        }

        /// <summary>
        /// Gets or sets the thumbnail background color.
        /// </summary>
        [DefaultValue("gray")]
        [Category("ImGearThumbnailList Properties")]
        [Browsable(true)]
        [Description("Gets or sets the thumbnail width.")]
        public string ThumbnailBackgroundColor
        {
            get { return this.thumbnailBackgroundColor; }
            set { this.thumbnailBackgroundColor = value; }
        }

        /// <summary>
        /// Gets or sets default styling to be applied.
        /// </summary>
        [DefaultValue(true)]
        [Browsable(true)]
        [Category("ImGearThumbnailList Properties")]
        [Description("Gets or sets the default CSS layout for the ImGearThumbnailList control.")]
        public bool UseDefaultStyling
        {
            get { return this.useDefaultStyling; }
            set { this.useDefaultStyling = value; }
        }
        /// <summary>
        /// Gets or sets the X Spacing.
        /// </summary>
        [DefaultValue(4)]
        [Description("Gets or sets a value in pixel units (CSS px) indicating the horizontal space between thumbnail items.")]
        [Category("ImGearThumbnailList Properties")]
        [Browsable(true)]
        public int XSpacing
        {
            get { return this.xSpacing; }
            set { this.xSpacing = value; }
        }

        /// <summary>
        /// Gets or sets the Y Spacing.
        /// </summary>
        [DefaultValue(4)]
        [Description(" Gets or sets a value in pixel units (CSS px) indicating the vertical space between thumbnail items.")]
        [Category("ImGearThumbnailList Properties")]
        [Browsable(true)]
        public int YSpacing
        {
            get { return this.ySpacing; }
            set { this.ySpacing = value; }
        }

        /// <summary>
        /// Gets or sets the thumbnail border width for the default case.
        /// </summary>
        [Category("ImGearThumbnailList Properties")]
        [Browsable(true)]
        [Description(" Gets or sets a value in pixel units (CSS px) indicating the space to the right of a thumbnail cell.")]
        [DefaultValue(2)]
        public int ThumbnailBorderWidth
        {
            get { return this.thumbnailBorderWidth; }
            set { this.thumbnailBorderWidth = value; }
        }

        /// <summary>
        /// Gets or sets thumbnail border color for the default case.
        /// </summary>
        [Browsable(true)]
        [Category("ThumbnailList Properties")]
        [Description(" Gets or sets thumbnail border color for the default case.")]
        [DefaultValue("#000000")]
        public string ThumbnailBorderColor
        {
            get { return this.thumbnailBorderColor; }
            set { this.thumbnailBorderColor = value; }
        }

        #endregion ThumbnailListProperties

        #region ThumbnailListEvents

        /// <summary>
        /// Gets or sets a user defined Javascript event handler to receive a call to the propertyChanged event.
        /// </summary>
        [Category("Client ImGearThumbnailList Control Events")]
        [DefaultValue("")]
        [Description("A user defined Javascript event handler to receive a call to the propertyChanged event.")]
        public string OnPropertyChanged
        {
            get
            {
                return this.onPropertyChanged;
            }
            set
            {
                this.onPropertyChanged = value;
            }
        }
       
        /// <summary>
        /// Gets or sets user defined Javascript event handler to receive a call to the client pageSelectionChanged event.
        /// </summary>
        [DefaultValue("")]
        [Description("Gets or sets user defined Javascript event handler to receive a call to the client pageSelectionChanged event.")]
        [Category("ImGearThumbnailList Client Events")]
        public string OnPageSelectionChanged
        {
            get
            {
                return this.onSelectionChanged;
            }
            set
            {
                this.onSelectionChanged = value;
            }
        }

        /// <summary>
        /// Gets or sets a ser defined Javascript event handler to receive a call to the Client mouseUp Event.
        /// </summary>
        [Category("Client ImGearThumbnailList Control Events")]
        [DefaultValue("")]
        [Description("A ser defined Javascript event handler to receive a call to the Client mouseUp Event.")]
        public string OnMouseUp
        {
            get
            {
                return this.onMouseUp;
            }
            set
            {
                this.onMouseUp = value;
            }
        }

        /// <summary>
        /// Gets or sets a user defined Javascript event handler to receive a call to the Client mouseMove Event.
        /// </summary>
        [Category("Client ImGearThumbnailList Control Events")]
        [DefaultValue("")]
        [Description("A user defined Javascript event handler to receive a call to the Client mouseMove Event.")]
        public string OnMouseMove
        {
            get
            {
                return this.onMouseMove;
            }
            set
            {
                this.onMouseMove = value;
            }
        }

        /// <summary>
        /// Gets or sets a user defined Javascript event handler to receive a call to the Client mouseDown Event.
        /// </summary>
        [DefaultValue("")]
        [Category("Client ImGearThumbnailList Control Events")]
        [Description("A user defined Javascript event handler to receive a call to the Client mouseDown Event.")]
        public string OnMouseDown
        {
            get
            {
                return this.onMouseDown;
            }
            set
            {
                this.onMouseDown = value;
            }
        }
        /// <summary>
        /// Gets or sets a user defined Javascript event handler to receive a call to the Client addPageFailed Event.
        /// </summary>
        [DefaultValue("")]
        [Category("Client ImGearThumbnailList Control Events")]
        [Description("A user defined Javascript event handler to receive a call to the Client addPageFailed Event.")]
        public string OnPageAddFailed
        {
            get
            {
                return this.addPageFailed;
            }
            set
            {
                this.addPageFailed = value;
            }
        }
        #endregion ThumbnailListEvents

        #region Clientside Error Logging Option

        /// <summary>
        /// Gets or sets the client debug.
        /// </summary>
        [DefaultValue(false)]
        [Browsable(true)]
        [Category("Clientside Error logging Properties")]
        [Description("Gets or sets a value indicating whether client side error logging is enabled.")]
        public bool ClientDebug
        {
            get
            {
                return this.clientDebug;
            }

            set
            {
                this.clientDebug = value;
            }
        }

        /// <summary>
        /// Gets or sets the client debug error level.
        /// </summary>
        [DefaultValue(ClientDebugErrorLevel.Production)]
        [Description("An enumeration value representing the amount of information the Client ImGearThumbnailList control will log.")]
        [Browsable(true)]
        [Category("Clientside Error logging Properties")]
        public ClientDebugErrorLevel ClientDebugErrorLevel
        {
            get
            {
                return this.debug;
            }

            set
            {
                // Any value other than the three named levels throws, including numeric casts to
                // other values.
                if (value != ClientDebugErrorLevel.Production && value != ClientDebugErrorLevel.Development && value != ClientDebugErrorLevel.Detailed)
                    throw new ArgumentOutOfRangeException(Strings.Type, Strings.ThumbnailListClientDebugErrorLevel);

                this.debug = value;
            }
        }
        
        #endregion Clientside Error Logging Option

        #endregion Properties

        #region ProtectedProperties

        /// <summary>
        /// Gets the dictionary used to store all the client state between round trips of the thumbnail list.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected Dictionary<string, object> ClientListState
        {
            get
            {
                // Created lazily on first use. LoadClientListState can also replace it with the
                // deserialized state.
                if (this.clientListState == null)
                {
                    this.clientListState = new Dictionary<string, object>();
                }

                return this.clientListState;
            }
        }

        /// <summary>
        /// Gets the thumbnaillist HTML tag, which is a div.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override HtmlTextWriterTag TagKey
        {
            get 
            {
                return HtmlTextWriterTag.Div;
            }
        }

        /// <summary>
        /// Gets the key used by each postback to identify page states associated within each instance 
        /// of the ImGearThumbnailList. The returned value is from the ClientID of the control + "_ClientState".
        /// For example, if the ClientID of the control is "ImGearThumbnailList1" the returned value will be "ImGearThumbnailList1_ClientState".
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        protected string ClientListStateKey
        {
            get
            {
                // For example, ClientID "ImGearThumbnailList1" gives
                // "ImGearThumbnailList1_ClientState".
                return this.ClientID + "_ClientState";
            }
        }

        #endregion ProtectedProperties

        #region ProtectedMethods

        /// <summary>
        /// Represents data-bound list data rendered by an ImGearThumbnailList server control.
        /// </summary>
        /// <param name="dataSource">The data source to bind to the control.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        protected override void PerformDataBinding(IEnumerable dataSource)
        {
            // Base binding runs first. The items are then read into documentList, which rendering
            // uses later.
            base.PerformDataBinding(dataSource);

            string docIdField = this.DocumentIdentifierField;
            string pageNumberField = this.PageNumberField;
            string pageCaptionField = this.PageCaptionField;
            string docCaptionField = this.DocumentCaptionField;

            if (dataSource != null)
            {
                if (string.IsNullOrEmpty(docIdField))
                {
                    if (A.TraceLogger.Instance != null)
                    {
                        if (A.TraceLogger.Instance.IsEnabled(System.Diagnostics.SourceLevels.Information))
                        {
                            string urlFormat = String.Format(CultureInfo.InvariantCulture, ImageGear.Web.Services.Strings.ThumbnailListUrlFormat);
                            A.TraceLogger.Instance.Information(urlFormat);
                        }
                    }
                }
                // Cleared first so that rebinding replaces the list rather than extending it.
                this.documentList.Clear();
                foreach (object item in dataSource)
                {
                    A.DocumentPageItem doc = new A.DocumentPageItem();

                    // In design mode nothing is added, so the designer renders no thumbnails.
                    if (!this.DesignMode)
                    {
                        // DataBinder.GetPropertyValue throws when the named field does not exist.
                        // Unlike the caption and page fields, this lookup is not wrapped in
                        // try/catch.
                        if (!String.IsNullOrEmpty(docIdField) && !String.IsNullOrEmpty(DataBinder.GetPropertyValue(item, docIdField, null)))
                        {
                            doc.DocumentIdentifier = DataBinder.GetPropertyValue(item, docIdField, null);
                        }
                        else
                        {
                            if (A.TraceLogger.Instance != null)
                            {
                                if (A.TraceLogger.Instance.IsEnabled(System.Diagnostics.SourceLevels.Information))
                                {
                                    string docFormat = String.Format(CultureInfo.InvariantCulture, ImageGear.Web.Services.Strings.ThumbnailListDocumentIdentifier);
                                    A.TraceLogger.Instance.Information(docFormat);
                                }
                            }
                        }
                        // Page caption and page number are read only in Page mode. Document mode
                        // keeps just the identifier and document caption.
                        if (this.DataBindingType == ImGearDataBindingType.Document)
                        {
                            if (!string.IsNullOrEmpty(docCaptionField))
                            {
                                // A missing or failing caption field falls back to an empty
                                // caption instead of stopping the binding.
                                try
                                {
                                    if (!String.IsNullOrEmpty(DataBinder.GetPropertyValue(item, docCaptionField, null)))
                                    {
                                        doc.DocumentCaption = DataBinder.GetPropertyValue(item, docCaptionField, null);
                                    }
                                }
                                catch (Exception) { doc.DocumentCaption = ""; }
                            }
                        }
                        else if (this.DataBindingType == ImGearDataBindingType.Page)
                        {
                            if (!string.IsNullOrEmpty(docCaptionField))
                            {
                                try
                                {
                                    if (!String.IsNullOrEmpty(DataBinder.GetPropertyValue(item, docCaptionField, null)))
                                    {
                                        doc.DocumentCaption = DataBinder.GetPropertyValue(item, docCaptionField, null);
                                    }
                                }
                                catch (Exception) { doc.DocumentCaption = ""; }
                            }
                            // In Page mode the page number is always set. It becomes "0" when no
                            // field is configured, the value is empty, or the lookup fails.
                            if (!string.IsNullOrEmpty(pageNumberField))
                            {
                                try
                                {
                                    if (!String.IsNullOrEmpty(DataBinder.GetPropertyValue(item, pageNumberField, null)))
                                    {
                                        doc.PageNumber = DataBinder.GetPropertyValue(item, pageNumberField, null);
                                    }
                                    else
                                        doc.PageNumber = "0";
                                }
                                catch (Exception) { doc.PageNumber = "0"; }
                            }
                            else
                                doc.PageNumber = "0";
                            if (!string.IsNullOrEmpty(pageCaptionField))
                            {
                                try
                                {
                                    if (!String.IsNullOrEmpty(DataBinder.GetPropertyValue(item, pageCaptionField, null)))
                                    {
                                        doc.PageCaption = DataBinder.GetPropertyValue(item, pageCaptionField, null);
                                    }
                                }
                                catch (Exception) { doc.PageCaption = ""; }
                            }
                            else
                                doc.PageCaption = "";
                        }
                        this.documentList.Add(doc);
                    }
                }
            }
        }

        /// <summary>
        /// An implementation of the IPostBackDataHandler interface. 
        /// Signals a change of the postback data; no action is taken.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void RaisePostDataChangedEvent()
        {
        }
        
        /// <summary>
        /// An implementation of the IPostBackDataHandler interface. 
        /// The LoadPostData method handles server side processing in response to postback data from the Client ImGearThumbnailList control.
        /// </summary>
        /// <param name="postDataKey">The key identifier for the control.</param>
        /// <param name="postCollection">The collection of all posted data.</param>
        /// <returns>Returns a Boolean value that indicates whether the postback data has changed the server control state. </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
                string clientListStateKey = this.ClientID.ToString() + "_ClientState";

                string clientListStateKeySubmitted = this.Context.Request.Form[this.ClientID.ToString() + "_ClientState"];
                
                // Reads the field named ClientID + "_ClientState". A missing or empty value, or
                // the literal text "null" in any casing, leaves the selection unchanged.
                string ClientListStateValue = postCollection[ClientListStateKey];
                if (!string.IsNullOrEmpty(ClientListStateValue))
                {
                    if (!ClientListStateValue.ToLower().Equals("null"))
                    {
                        this.LoadClientListState(postCollection[ClientListStateKey]);
                    }
                }
                string oldFieldsValue = fieldsValue;

                // Reads the field named postDataKey + "_ClientState". ASP.NET passes the UniqueID
                // as postDataKey, so this name can differ from the ClientID-based key above when
                // the naming separators differ.
                string newValue = postCollection[postDataKey + "_ClientState"];

                // Check for change in comma separated values if so set the fieldsvalue to new comma separated values.
                if (oldFieldsValue == null || !oldFieldsValue.Equals(newValue))
                {
                    this.fieldsValue = newValue;
                    return true;
                }

            return false;
        }

        #endregion ProtectedMethods

        #region InternalMethods

        /// <summary>
        /// Builds the markup of the thumbnail list.
        /// </summary>
        /// <returns>Returns the markup as a string.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string MarkAsDirty()
        {
            StringBuilder xmlDocument = new StringBuilder();
            int docsCount = documentList.Count;
            StringBuilder returnvalues = xmlDocument.Append(string.Empty);
            return xmlDocument.ToString();
        }

        #endregion InternalMethods

        #region ProtectedMethods

        /// <summary>
        /// Allows a control to provide implementers with a definition of the script it needs to emit on the client. 
        /// The returned collection of ScriptDescriptors represent the behaviors and client objects that will be declared on client.
        /// </summary>
        /// <returns>A collection of ScriptDescriptor objects.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual IEnumerable<ScriptDescriptor> GetScriptDescriptors()
        {
            ScriptControlDescriptor descriptor = new ScriptControlDescriptor("ImGear.Web.UI.ThumbnailList", this.ClientID);

            IEnumerable<ScriptDescriptor> scriptDescriptors = new ScriptDescriptor[] { descriptor };

            Uri baseUri = new Uri(HttpContext.Current.Request.Url, "ImGearWebService.asmx");
            string strBaseUri = baseUri.AbsoluteUri;
          
            // image service path
            if (!ImageServicePath.StartsWith("http://", StringComparison.Ordinal) && ImageServicePath.EndsWith("ImGearWebService.asmx", StringComparison.OrdinalIgnoreCase))
            {
                if (ImageServicePath.StartsWith("/", StringComparison.OrdinalIgnoreCase) || ImageServicePath.StartsWith("~", StringComparison.OrdinalIgnoreCase))
                {
                    strBaseUri = this.ResolveUrl(ImageServicePath);
                }
                else
                    strBaseUri = PageView.BuildAbsoluteUrl(ImageServicePath);
            }
            else
            {
                // Absolute URLs, and paths naming some other endpoint, also go through
                // RetrieveServiceUrl. An empty path keeps the request-relative default.
                if (!String.IsNullOrEmpty(ImageServicePath))
                {
                    strBaseUri = PageView.BuildAbsoluteUrl(ImageServicePath);
                }
            }
            // Overwrites ImageServicePath with the resolved absolute or rooted URL. RenderContents
            // registers the descriptors (and so calls this method) before AddThumbnailListContent
            // runs. The startup script therefore embeds the resolved URL, and that order must be
            // kept.
            ImageServicePath = strBaseUri;
            descriptor.AddProperty("pageViewClientId", this.PageViewClientId);
            descriptor.AddProperty("clientDebug", this.ClientDebug);
            descriptor.AddProperty("clientDebugErrorLevel", this.ClientDebugErrorLevel);

            descriptor.AddProperty("useDefaultStyling", this.UseDefaultStyling);
            descriptor.AddProperty("layout", this.Layout);
            descriptor.AddProperty("thumbnailSelectionMode", this.ThumbnailSelectionMode);
            // The caption format is forced to "" here so the descriptor always carries a string.
            if (this.ThumbnailCaptionFormat == null)
                this.ThumbnailCaptionFormat = "";
            descriptor.AddProperty("thumbnailCaptionFormat", this.ThumbnailCaptionFormat);
            descriptor.AddProperty("thumbnailBorderColor", this.ThumbnailBorderColor);
            descriptor.AddProperty("thumbnailBorderWidth", this.ThumbnailBorderWidth);
            descriptor.AddProperty("thumbnailWidth", this.ThumbnailWidth);
            descriptor.AddProperty("thumbnailHeight", this.ThumbnailHeight);
            descriptor.AddProperty("xSpacing", this.XSpacing);
            descriptor.AddProperty("ySpacing", this.YSpacing);
            descriptor.AddProperty("thumbnailBackgroundColor", this.ThumbnailBackgroundColor);
            descriptor.AddProperty("thumbnailSelectedBackgroundColor", this.ThumbnailSelectedBackgroundColor);
            descriptor.AddProperty("artDataServicePath", this.ArtDataServiceOption);
            // Only null skips an event. An empty string is still registered as a handler.
            if (this.OnMouseDown != null)
                descriptor.AddEvent("mouseDown", this.OnMouseDown);
            if (this.OnMouseUp != null)
                descriptor.AddEvent("mouseUp", this.OnMouseUp);
            if (this.OnPropertyChanged != null)
                descriptor.AddEvent("propertyChanged", this.OnPropertyChanged);
            if (this.OnPageAddFailed != null)
                descriptor.AddEvent("addPageFailed", this.OnPageAddFailed);
            if (this.OnPageSelectionChanged != null)
                descriptor.AddEvent("pageSelectionChanged", this.OnPageSelectionChanged);
            // Passes the name of the hidden field, not its contents, so the client knows which
            // field to fill with its state before a postback.
            descriptor.AddProperty("clientListState", ClientListStateKey);

            return scriptDescriptors;
        }

        /// <summary>
        /// Allows a control to provide implementers with information about client-side script libraries that 
        /// its client-side script relies on. The returned collection of ScriptReference describe the URLs and versions of those libraries.
        /// </summary>
        /// <returns>A collection of ScriptReference objects.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual IEnumerable<ScriptReference> GetScriptReferences()
        {
            // json2 and CommonNamespace are listed before ThumbnailList.js, which needs JSON
            // support and the ImGear namespace. All four come from this assembly's embedded
            // resources.
            yield return new ScriptReference("AddOn/JSON/json2.js", this.GetType().Assembly.FullName);
            yield return new ScriptReference("CommonNamespace.js", this.GetType().Assembly.FullName);
            yield return new ScriptReference("ThumbnailList.js", this.GetType().Assembly.FullName);
            yield return new ScriptReference("Scripts/xoLib/Base64.js", this.GetType().Assembly.FullName);
        }

        #endregion ProtectedMethods

        #region IScriptControlImplementations

        /// <summary>
        /// Returns a collection of JavaScript definitions for JavaScript libraries.
        /// </summary>
        /// <returns>A collection of ScriptReference objects.</returns>
        IEnumerable<ScriptReference> IScriptControl.GetScriptReferences()
        {
            return this.GetScriptReferences();
        }

        /// <summary>
        /// Returns a collection of ScriptDescriptor objects that represent ECMAScript (JavaScript) client components. 
        /// </summary>
        /// <returns>A collection of ScriptDescriptor objects.</returns>
        IEnumerable<ScriptDescriptor> IScriptControl.GetScriptDescriptors()
        {
            return this.GetScriptDescriptors();
        }

        #endregion IScriptControlImplementations

        #region ClientState

        /// <summary>
        /// Restores the client state posted back by the Client ImGearThumbnailList control and adds the selected pages it holds.
        /// </summary>
        /// <param name="fieldsValue">The serialized client state.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected void LoadClientListState(string fieldsValue)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // JavaScriptSerializer returns JSON objects as Dictionary<string, object> and arrays
            // as object[]. The casts below rely on that shape.
            this.clientListState = serializer.DeserializeObject(fieldsValue) as Dictionary<string, object>;
            foreach (KeyValuePair<string, object> entry in this.clientListState)
            {
                if (entry.Key.Equals("selectedPages"))
                {
                    // Each array element must be a JSON object. Any other element type makes this
                    // cast throw InvalidCastException.
                    foreach (Dictionary<string, object> pageState in (object[])entry.Value)
                    {
                        ImGearSelectionPage page = new ImGearSelectionPage();
                        foreach (string key in pageState.Keys)
                        {
                            if (key.Equals("documentIdentifier"))
                            {
                                // The identifier comes back from the client encoded and is decoded
                                // before it is compared with the bound identifiers.
                                page.DocumentIdentifier = A.EncodingHelper.DecodeUrlToken((string)pageState["documentIdentifier"]);
                            }
                            else if (key.Equals("pageNumber"))
                            {
                                // Convert.ToInt32 accepts a JSON number or a numeric string. Text
                                // that is not numeric throws FormatException.
                                page.PageNumber = Convert.ToInt32(pageState["pageNumber"]);
                            }
                        }
                        // Pages are appended, not replaced, and duplicates are not removed.
                        this.SelectedPages.Add(page);
                    }
                }
            }
        }

        #endregion ClientState

        #region EventHandlers

        /// <summary>
        ///C#
        /// "protected override void OnInit(EventArgs e)" will call this method of the base class
        /// Initializes the control when it is loaded.
        /// </summary>
        /// <param name="e">The EventArgs object containing the event data.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The control has no form field named after its UniqueID. Registering it ensures that
            // LoadPostData is still called on every postback.
            Page.RegisterRequiresPostBack(this);

        }

        /// <summary>
        /// Load ThumbnailList script.
        /// </summary>
        /// <param name="e">The EventArgs object containing the event data.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void OnPreRender(EventArgs e)
        {
            if (!this.DesignMode)
            {
                ScriptManager sm = ScriptManager.GetCurrent(Page);
                // Both the script control and its hidden field need a ScriptManager on the page.
                // Without one, rendering stops with an HttpException.
                if (sm == null)
                    throw new HttpException(Strings.MissingScriptManager);
                sm.RegisterScriptControl(this);
                // Registers an empty hidden field named by ClientListStateKey. The client writes
                // its state into it, and LoadPostData reads it back on the next postback.
                ScriptManager.RegisterHiddenField(this, this.ClientListStateKey, string.Empty);
            }

            base.OnPreRender(e);
        }

        /// <summary>
        /// Renders the contents of control to the provided HtmlTextWriter object. 
        /// This method is used primarily by control developers.
        /// </summary>
        /// <param name="writer">A System.Web.UI.HtmlTextWriter that contains the output stream to render on the client.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void RenderContents(HtmlTextWriter writer)
        {
             if (!this.DesignMode)
            {
                ScriptManager sm = ScriptManager.GetCurrent(Page);
                if (sm != null)
                {
                    // Registers the descriptors only when a ScriptManager exists. Outside design
                    // mode OnPreRender has already thrown if it was missing.
                    sm.RegisterScriptDescriptors(this);
                }
            }
            // Nothing is rendered when there is no current HTTP context.
            if(System.Web.HttpContext.Current!=null)
            {
               
                // Width and Height are written as attributes of the inner div that holds the
                // thumbnails.
                writer.AddAttribute(HtmlTextWriterAttribute.Width, this.Width.ToString());
                writer.AddAttribute(HtmlTextWriterAttribute.Height, this.Height.ToString());
                
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                int docCount = documentList.Count;
                
                if (!string.IsNullOrEmpty(this.DocumentIdentifierField))
                {
                    // When a document identifier field is set, a noscript block with an empty img
                    // is written for browsers without script.
                    writer.RenderBeginTag(HtmlTextWriterTag.Noscript);
                    if (HttpContext.Current != null)
                    {
                        Uri baseUri = new Uri(HttpContext.Current.Request.Url, "ImGearWebService.asmx");
                        string strBaseUri = baseUri.AbsoluteUri;
                    }
                    else
                    {
                        string strBaseUri = this.ResolveUrl("ImGearWebService.asmx");
                    }
                    // image service path
                    if (!ImageServicePath.StartsWith("http://", StringComparison.Ordinal) && ImageServicePath.EndsWith("ImGearWebService.asmx", StringComparison.OrdinalIgnoreCase))
                    {
                        if (ImageServicePath.StartsWith("/", StringComparison.OrdinalIgnoreCase) || ImageServicePath.StartsWith("~", StringComparison.OrdinalIgnoreCase))
                        {
                            this.ResolveUrl(ImageServicePath);
                        }
                        else
                            PageView.BuildAbsoluteUrl(ImageServicePath);
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(ImageServicePath))
                        {
                            PageView.BuildAbsoluteUrl(ImageServicePath);
                        }
                    }
                    writer.RenderBeginTag(HtmlTextWriterTag.Img);
                    writer.RenderEndTag();
                    writer.RenderEndTag();
                }
                // The startup script is registered only when at least one document was bound.
                if (documentList.Count > 0)
                {
                    if (HttpContext.Current != null)
                    {
                        this.AddThumbnailListContent();
                    }
                }
                writer.RenderEndTag();
                // The base content is rendered after the inner div has been closed.
                base.RenderContents(writer);
            }
        }

        /// <summary>
        /// Registers the startup script that adds the pages to the client thumbnail list.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void AddThumbnailListContent()
        {
            string documentData = "";
            if (documentList.Count > 0)
            {
                // Both modes start the entries with the "setDocuments([" prefix.
                if (this.DataBindingType == ImGearDataBindingType.Document)
                {
                    documentData += "setDocuments([";
                    for (int i = 0; i < documentList.Count; i++)
                    {
                        A.DocumentPageItem doc = this.documentList[i];
                        if (this.IncludeAllPages)
                        {
                            // Document mode sends one entry per bound document. includeAllPages
                            // tells the client whether to expand it into all of its pages.
                            documentData = documentData + "{documentIdentifier: '" + HttpUtility.JavaScriptStringEncode(doc.DocumentIdentifier) + "', includeAllPages: true, imageServicePath: '" + HttpUtility.JavaScriptStringEncode(ImageServicePath) + "'";
                        }
                        else
                        {
                            documentData = documentData + "{documentIdentifier: '" + HttpUtility.JavaScriptStringEncode(doc.DocumentIdentifier) + "',includeAllPages: false, imageServicePath: '" + HttpUtility.JavaScriptStringEncode(ImageServicePath) + "'";
                        }
                        if (!String.IsNullOrEmpty(this.OnPageAddFailed))
                        {
                            // The handler name is added without quotes or encoding, so the client
                            // receives it as a JavaScript expression such as a function name, not
                            // as a string.
                            documentData = documentData + ", addPageFailed: " + this.OnPageAddFailed + " ";
                        }
                        if (!string.IsNullOrEmpty(doc.DocumentCaption))
                        {
                            documentData = documentData + ", documentCaption: '" + HttpUtility.JavaScriptStringEncode(doc.DocumentCaption) + "'";
                        }
                        documentData = documentData + ", thumbnailListId: '" + this.ClientID + "'},";
                    }
                }
                else if (this.DataBindingType == ImGearDataBindingType.Page)
                {
                    documentData += "setDocuments([";

                    string pageNumberstring = "";
                    int pageNumber = 0;
                    bool isPageAvailable = false;
                    for (int i = 0; i < documentList.Count; i++)
                    {
                        pageNumberstring = "";
                        A.DocumentPageItem doc = this.documentList[i];
                        // Items without a document identifier are only logged and get no
                        // identifier, service path or page fields.
                        if (!string.IsNullOrEmpty(doc.DocumentIdentifier))
                        {
                            if (!string.IsNullOrEmpty(doc.PageNumber))
                            {
                                pageNumberstring = doc.PageNumber;
                                try
                                {
                                    // Normalizes the page number text. For example " 07 " becomes
                                    // "7", which is emitted as a bare JavaScript number.
                                    pageNumber = Convert.ToInt32(pageNumberstring.Trim());
                                    pageNumberstring = pageNumber.ToString(CultureInfo.InvariantCulture);
                                }
                                catch (Exception ex)
                                {
                                    if (A.TraceLogger.Instance != null)
                                    {
                                        if (A.TraceLogger.Instance.IsEnabled(System.Diagnostics.SourceLevels.Information))
                                        {
                                            string pageNumberCompatible = String.Format(CultureInfo.InvariantCulture, ImageGear.Web.Services.Strings.ThumbnailListPageNumberIsNot + ex.Message);
                                            A.TraceLogger.Instance.Information(pageNumberCompatible);
                                        }
                                    }
                                    // Text that cannot be parsed is emitted as a quoted JavaScript
                                    // string instead of a number.
                                    pageNumberstring = HttpUtility.JavaScriptStringEncode(pageNumberstring, true);
                                }
                            }
                            else
                            {
                                if (A.TraceLogger.Instance != null)
                                {
                                    if (A.TraceLogger.Instance.IsEnabled(System.Diagnostics.SourceLevels.Information))
                                    {
                                        string pageNumberNull = String.Format(CultureInfo.InvariantCulture, ImageGear.Web.Services.Strings.ThumbnailListPageNumberNull);
                                        A.TraceLogger.Instance.Information(pageNumberNull);
                                    }
                                }
                            }
                            if (this.SelectedPages.Count > 0)
                            {
                                foreach (ImGearSelectionPage selectedpage in this.selectedPages)
                                {
                                    ImGearSelectionPage page = selectedpage;
                                    // A page counts as selected only when both the identifier
                                    // (ordinal, case-sensitive) and the parsed page number match
                                    // an entry that LoadClientListState restored.
                                    if (page.DocumentIdentifier.Equals(doc.DocumentIdentifier) && page.PageNumber == pageNumber)
                                    {
                                        isPageAvailable = true;
                                        break;
                                    }
                                }
                            }
                            if (isPageAvailable)
                            {
                                documentData = documentData + "{documentIdentifier: '" + HttpUtility.JavaScriptStringEncode(doc.DocumentIdentifier) + "', imageServicePath: '" + HttpUtility.JavaScriptStringEncode(ImageServicePath) + "'";
                                documentData = documentData + ", pageNumber: " + pageNumberstring + " ";
                                if (!string.IsNullOrEmpty(doc.PageCaption))
                                {
                                    documentData = documentData + ", pageCaption: '" + HttpUtility.JavaScriptStringEncode(doc.PageCaption) + "'";
                                }
                                documentData = documentData + ", selected: true";
                                documentData = documentData + " ";
                                // Reset so that the match for this item does not mark the next one
                                // as selected.
                                isPageAvailable = false;
                            }
                            else
                            {
                                documentData = documentData + "{documentIdentifier: '" + HttpUtility.JavaScriptStringEncode(doc.DocumentIdentifier) + "', imageServicePath: '" + HttpUtility.JavaScriptStringEncode(ImageServicePath) + "'";
                                documentData = documentData + ", pageNumber: " + pageNumberstring + " ";
                                if (!string.IsNullOrEmpty(doc.PageCaption))
                                {
                                    documentData = documentData + ", pageCaption: '" + HttpUtility.JavaScriptStringEncode(doc.PageCaption) + "'";
                                }
                                documentData = documentData + " ";
                            }
                            if (!string.IsNullOrEmpty(doc.DocumentCaption))
                            {
                                documentData = documentData + ", documentCaption: '" + HttpUtility.JavaScriptStringEncode(doc.DocumentCaption) + "'";
                            }
                            documentData = documentData + ", thumbnailListId: '" + this.ClientID + "'},";
                        }
                        else
                        {
                            if (A.TraceLogger.Instance != null)
                            {
                                if (A.TraceLogger.Instance.IsEnabled(System.Diagnostics.SourceLevels.Information))
                                {
                                    string pageDetails = String.Format(CultureInfo.InvariantCulture, ImageGear.Web.Services.Strings.ThumbnailListDocIdentifier);
                                    A.TraceLogger.Instance.Information(pageDetails);
                                }
                            }

                        }
                    }
                }
            }

            Guid guid = Guid.NewGuid();
            // Format "N" gives 32 hex digits with no hyphens. The same value is used as the
            // component id, as the $get target and in the startup script key, so each call
            // registers a separate script.
            string guidBase64String = guid.ToString("N");

            // Startup script that creates the client ThumbnailPage component. In Document mode
            // documentData starts with "setDocuments([" and every item ends with "},", so the "])"
            // here closes the call. For example, one document "a" gives "documents :
            // setDocuments([{documentIdentifier: 'a', includeAllPages: true, imageServicePath:
            // '…', thumbnailListId: 'X'},])}".
            string scriptToAdd = "$create(ImGear.Web.UI.ThumbnailPage, {id: '" + guidBase64String + "', documents : " + documentData + "])}, null, null, $get('" + guidBase64String + "'));";
            string attachScoutID = "//" + guidBase64String + " ";
            string scriptDocument = scriptToAdd + " " + attachScoutID;
            // The key ends in a fresh Guid, so ScriptManager never treats two calls as a duplicate
            // and drops one. The final true makes ScriptManager wrap the text in script tags.
            ScriptManager.RegisterStartupScript(this, typeof(string), "reserveButtonScript" + guidBase64String, scriptDocument, true);
        }


        #endregion EventHandlers
  }  

}
