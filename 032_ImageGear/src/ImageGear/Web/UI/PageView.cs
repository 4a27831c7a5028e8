/*
 * Implements a server web control that renders a div for a paged document viewer, hands its
 * settings to a client-side script component, and reads that component's state back on postback.
 * On render, GetScriptDescriptors packs the properties, the service address and the event handler
 * names into a script descriptor. CreateClientStateMarkup writes the same state as JavaScript
 * object text, and RegisterClientScriptBlock passes that text to $create; a noscript image serves
 * as the fallback. On postback, LoadPostData reads the hidden field named by ClientViewerStateKey,
 * and LoadClientViewerState restores the properties from its JSON and, in ReadWrite mode, saves
 * the posted annotations. ClientViewerState is the dictionary that both directions fill.
 */
namespace ImageGear.Web.UI
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Drawing;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Collections.Generic;
    using System.Drawing.Design;
    using System.Globalization;
    using System.Web.Script;
    using System.Drawing.Imaging;
    using System.Web.Script.Serialization;
    using System.Text;

    /// <summary>
    /// PageView Control to view document images.
    /// </summary>
    [
    Designer("ImageGear.Web.UI.ViewerDesigner,ImageGear.Web"),
    ToolboxData("<{0}:PageView runat=server Width=\"300px\" Height=\"300px\"></{0}:PageView>"),
    ToolboxBitmap(typeof(PageView), "PageView.ico")
    ]

    public class PageView : ScriptControl, INamingContainer, IPostBackDataHandler
    {
        #region Private members

        /// <summary>
        /// Key/value state exchanged with the client; created on first use by ClientViewerState,
        /// cleared and refilled by CreateClientStateMarkup, and merged into by
        /// LoadClientViewerState.
        /// </summary>
        Dictionary<string, object> _clientViewerState;
        /// <summary>
        /// Annotation text decoded from the posted artContents key; in ReadWrite mode it is written
        /// to the annotation store for the current page.
        /// </summary>
        string _artBufferStr;
        /// <summary>
        /// These three start at zero because the constructor leaves them unset; the magnifier
        /// getters map zero and other out-of-range values to their defaults.
        /// </summary>
        double _magnification;
        int _magWidth;
        int _magHeight;
        /// <summary>
        /// Backs the MouseTool property.
        /// </summary>
        MouseTool _toolbarToolBar;
        FitType _viewFitType;
        int _presentationQuality;
        ScrollBars _scrollBars;
        /// <summary>
        /// Float copy behind ViewRectangle; the decimal VRect copy is the one written into the
        /// client markup.
        /// </summary>
        RectangleF _viewRectangle;
        Rotation _viewRotation;
        ArtEnableOption _artEnableMode;

        ClientDebugErrorLevel _debugErrorLevel;
        string _imageHandlerUrl;
        string _documentIdentifier;
        /// <summary>
        /// Backs PageNumber.
        /// </summary>
        int _imageNumber;
        /// <summary>
        /// Starts as an empty string, not null, so the first LoadPostData comparison against a
        /// missing field (null) counts as a change.
        /// </summary>
        string _postBackValue = String.Empty;
        bool _viewMirror;
        bool _isContextMenuEnabled;
        VectorFormatsRendering _vectorFormatsRendering;
        #endregion 

        #region Properties

        /// <summary>
        /// Names of client-side JavaScript handlers; GetScriptDescriptors registers an event only
        /// for a non-null name, so an empty string is still registered.
        /// </summary>
        string _events_onPropertyChanged;
        string _events_onPageOpening;
        string _events_onPageOpened;
        string _events_onPageOpenFailed;
        string _events_onArtPageOpenFailed;
        string _events_onPageClosed;
        string _events_onMouseDown;
        string _events_onMouseUp;
        string _events_onMouseMove;
        string _events_onMarkCreating;
        string _events_onMarkAdded;
        string _events_onMarkChanged;
        string _events_onMarkRemoved;
        string _events_onMarkReordered;
        string _events_onMarkSelectionChanged;
        string _events_onContextMenu;
        string _events_onMarksLoaded;
        bool _clientDebug;
        /// <summary>
        /// Decimal copy of ViewRectangle; it stays null until ViewRectangle is assigned, and
        /// CreateClientStateMarkup can only send viewRectangle once it is non-null.
        /// </summary>
        ZDE _viewRect;

        /// <summary>
        /// Refers to the image file path or database field value.
        /// </summary>
        [
        Browsable(true),
        Category("PageView Properties"),
        Description("Refers to the image file path or database field value.")
        ]
        public string DocumentIdentifier
        {
            get
            {
                return _documentIdentifier;
            }
            set
            {
                // Stored without checks; LoadClientViewerState overwrites it from the posted id
                // key, and RenderContents emits the fallback image and startup script only when it
                // is non-empty.
                _documentIdentifier = value;
            }
        }

        /// <summary>
        /// A read only encoded document identifier value.
        /// </summary>
        [
        Browsable(true),
        Category("PageView Properties"),
        Description("A read only encoded DocumentIdentifier value.")
        ]
        public string EncodedDocumentIdentifier
        {
            get
            {
                // A null or empty identifier gives null, which CreateClientStateMarkup turns into
                // id: '' because appending a null object adds nothing; the posted id is later
                // passed through DecodeUrlToken.
                if (!String.IsNullOrEmpty(DocumentIdentifier))
                {
                    return A.EncodingHelper.EncodeUrlToken(DocumentIdentifier); ;
                }

                return null;
            }
        }

        /// <summary>
        /// The image number of a multipage image to be displayed. A single page image has a value zero.
        /// </summary>
        [
        DefaultValue(0),
        Browsable(true),
        Category("PageView Properties"),
        Description("The page number of a multipage document to be displayed. A single page document has a value zero.")
        ]
        public int PageNumber
        {
            get
            {
                return _imageNumber;
            }
            set
            {
                // No range check here; the value goes into the fallback image path and into the
                // client state as pageNumberActual, and it selects which page's annotations are
                // read or written.
                _imageNumber = value;
            }
        }

        /// <summary>
        /// A string containing a fully qualified URL (absolute URL) to the Image Service (ImageGearService.svc). A relative URL is not recommended.
        /// </summary>
        [ 
        DefaultValue("")
        , Browsable(true)
        , Category("PageView Properties")
        , Description("A string containing a fully qualified URL (absolute URL) to the Image Service (ImageGearService.svc). A relative URL is not recommended.")
        ]
        
        public string ImageHandlerUrl
        {
            get
            {
                return this._imageHandlerUrl;
            }
            set 
            {
                // The constructor sets an app-relative default; GetScriptDescriptors and
                // RenderContents turn this value into an absolute service address on each render.
                this._imageHandlerUrl = value;
            }
        }

        /// <summary>
        /// Magnification of the flying magnifier. The value should be in the range 1.5 to 8.0.
        /// </summary>
        [
        DefaultValue(3.0),
        Browsable(true),
        Category("PageView Properties"),
        Description("Magnification of the flying magnifier. The value should be in the range 1.5 to 8.0.")
        ]
        public double MagnifierMagnification
        {
            get
            {
                // The bounds are exclusive. A never-set field is 0.0, so the first read takes the
                // else branch, stores 3.0 and returns it.
                if (this._magnification > 1.5 && this._magnification < 8.0)
                    return this._magnification;
                else
                {
                    this._magnification = 3.0;
                    return this._magnification;
                }

            }

            set
            {
                // Rejects values outside 1.5 to 8.0 inclusive and names the control's ClientID as
                // the parameter; the field keeps its old value on failure.
                if (value < 1.5 || value > 8.0)
                {
                    throw new ArgumentOutOfRangeException(base.ClientID.ToString(), Resources.ValueOutOfRange + " 1.5 to 8.0");
                }
                else
                {
                    this._magnification = value;
                }
            }
        }

        /// <summary>
        /// Flying magnifier width in window pixels in the range between 25 and 500.
        /// </summary>
        [
         DefaultValue(250),
         Browsable(true),
         Category("PageView Properties"),
         Description("Flying magnifier width in window pixels in the range between 25 and 500")
        ]
        public int MagnifierWidth
        {
            get
            {
                // A never-set field is 0, which fails the test and yields 250; unlike the height
                // getter, this default is returned without being stored.
                if (this._magWidth > 25 && this._magWidth <= 500)
                    return this._magWidth;
                else
                    return 250;
            }

            set
            {
                if (value < 25 || value > 500)
                    throw new ArgumentOutOfRangeException(base.ClientID.ToString(), Resources.ValueOutOfRange + " 25 to 500");
                else
                    this._magWidth = value;
            }
        }

        /// <summary>
        /// Flying magnifier height in window pixels in the range between 25 and 500.
        /// </summary>
        [
        DefaultValue(150),
        Browsable(true),
        Category("PageView Properties"),
        Description("Flying magnifier height in window pixels in the range between 25 and 500.")
        ]
        public int MagnifierHeight
        {
            get
            {
                // On a fresh control the field is 0, so 150 is returned and also written back into
                // the field.
                if (this._magHeight > 25 && this._magHeight < 500)
                    return this._magHeight;
                else
                {
                    this._magHeight = 150;
                    return this._magHeight;
                }
            }

            set
            {
                if (value < 25 || value > 500)
                    throw new ArgumentOutOfRangeException(base.ClientID.ToString(), Resources.ValueOutOfRange + " 25 to 500");
                else
                    this._magHeight = value;

            }
        }

        /// <summary>
        /// An enumeration value which represents the behavior of the left mouse button.
        /// </summary>
        [
        Browsable(true),
        Category("PageView Properties"),
        DefaultValue(MouseTool.RectangleZoom),
        Description("An enumeration value which represents the behavior of the left mouse button.")
        ]
        public MouseTool MouseTool
        {
            get
            {
                return this._toolbarToolBar;
            }

            set
            {
                // Checks the integer value of the enum, so any integer from 0 to 13 cast to
                // MouseTool is accepted; for example (MouseTool)14 throws.
                if ((int)value < 0 || (int)value > 13)
                    throw new ArgumentOutOfRangeException(base.ClientID.ToString(), Resources.ValueOutOfRange + " 0 to 13");
                else
                    this._toolbarToolBar = value;
            }
        }

        /// <summary>
        /// An enumeration value which represents the initial Fit Type for the image to be displayed in the Viewer control.
        /// </summary>
        [
        Browsable(true),
        Category("PageView Properties"),
        DefaultValue(FitType.FullWidth),
        Description("An enumeration value which represents the initial Fit Type for the image to be displayed in the Viewer control.")
        ]
        public FitType ImageFitType
        {
            get
            {
                return this._viewFitType;
            }

            set
            {
                // Only these six members pass. Any other FitType value, including one cast from a
                // posted integer in LoadClientViewerState, throws.
                if (value == FitType.FullImage || value == FitType.Rectangle || value == FitType.FullWidth || value == FitType.FullHeight || value == FitType.ActualSize || value == FitType.OneToOne)
                {
                    this._viewFitType = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(base.ClientID.ToString(), Resources.ValueOutOfRange + " FitType.Rectangle|FullWidth|FullHeight|ActualSize|OneToOne");
                }
            }
        }

        /// <summary>
        /// An integer value ranging between 0 and 100 (0=poor quality)
        /// </summary>
        [
        Browsable(true),
        Category("PageView Properties"),
        DefaultValue(50),
        Description("An integer value ranging between 0 and 100 (0=poor quality)")
        ]
        public int PresentationQuality
        {

            get
            {
                // Both 0 and 100 are valid. The fallback to 50 only matters for a field that never
                // held a valid value, since the constructor already sets 50.
                if (this._presentationQuality >= 0 && this._presentationQuality <= 100)
                    return this._presentationQuality;

                this._presentationQuality = 50;
                return this._presentationQuality;
            }

            set
            {
                if (value < 0 || value > 100)
                    throw new ArgumentOutOfRangeException(base.ClientID.ToString(), Resources.ValueOutOfRange + " 0 to 100");
                else
                    this._presentationQuality = value;
            }
        }

        /// <summary>
        /// The type of scroll bars to display in the Viewer control.
        /// </summary>
        [
        Browsable(true),
        Category("PageView Properties"),
        DefaultValue(ScrollBars.Auto),
        Description("The type of scroll bars to display in the Viewer control.")
        ]
        public ScrollBars ScrollBars
        {
            get
            {
                return this._scrollBars;
            }

            set
            {
                // The framework's ScrollBars enum also has Horizontal and Vertical; those are
                // refused here along with any undefined value.
                if (value == ScrollBars.None || value == ScrollBars.Auto || value == ScrollBars.Both)
                    this._scrollBars = value;
                else
                    throw new ArgumentOutOfRangeException(base.ClientID.ToString(), Resources.ValueOutOfRange + " ScrollBars.None|Auto|Both");

            }
        }

        /// <summary>
        /// The PageView Rectangle coordinates for display.
        /// </summary>
        [
        Browsable(true),
        Category("PageView Properties"),
        EditorBrowsable(EditorBrowsableState.Always),
        DefaultValue(typeof(RectangleF), "0, 0, 0, 0"),
        Description("The PageView Rectangle coordinates for display.")
        ]
        public RectangleF ViewRectangle
        {
            get
            {
                return this._viewRectangle;
            }

            set
            {
                // Keeps two copies in step: the float rectangle for the property and a decimal ZDE
                // for the client markup. Casting a NaN or infinite float to decimal throws
                // OverflowException, and by then _viewRectangle has already changed.
                _viewRectangle = value;

                // A ZDE is created on the first assignment and reused on later ones.
                if (VRect == null)
                    VRect = new ZDE();

                VRect.X = (decimal)value.X;
                VRect.Y = (decimal)value.Y;
                VRect.Width = (decimal)value.Width;
                VRect.Height = (decimal)value.Height;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal ZDE VRect
        {
            get
            {
                return _viewRect;
            }
            set
            {
                _viewRect = value;
            }
        }
        /// <summary>
        /// This property enables you to provide rotation angle for viewing image in the PageView Control. 
        /// </summary>
        [
        Browsable(true),
        Category("PageView Properties"),
        DefaultValue(Rotation.RotateNone),
        Description("This property enables you to provide rotation angle for viewing image in the PageView Control.")
        ]
        public Rotation ViewRotationDegreesClockwise
        {
            get
            {
                return this._viewRotation;
            }

            set
            {
                // Only the four right-angle members are accepted. LoadClientViewerState casts the
                // posted rotateAngle integer to this type, so an unknown number throws here.
                if (value == Rotation.RotateNone || value == Rotation.Rotate90 || value == Rotation.Rotate180 || value == Rotation.Rotate270)
                    this._viewRotation = value;
                else
                    throw new ArgumentOutOfRangeException(base.ClientID.ToString(), Resources.ValueOutOfRange + " Rotate0|Rotate90|Rotate180|Rotate270");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Image mirror setting is required.
        /// </summary>
        [
        Browsable(true),
        DefaultValue(false),
        Category("PageView Properties"),
        Description("Gets or sets a value indicating whether Image mirror setting is required.")
        ]
        public bool ViewMirror
        {
            get 
            { 
                return this._viewMirror; 
            }

            set 
            { 
                this._viewMirror = value; 
            }
        }

        /// <summary>
        /// An enumeration value representing options for displaying and/or saving annotations.
        /// </summary>
        [
        Browsable(true),
        Category("PageView Properties"),
        DefaultValue(ArtEnableOption.ReadWrite),
        Description("An enumeration value representing options for displaying and/or saving annotations.")
        ]
        public ArtEnableOption ArtEnableMode
        {
            get
            {
                return this._artEnableMode;
            }

            set 
            { 
                // Drives three behaviours. ReadOnly or ReadWrite loads the annotation script and
                // reads marks into the client state. Only ReadWrite also sends artEnableWrite and
                // saves posted marks.
                this._artEnableMode = value; 
            }
        }


        /// <summary>
        /// Gets or sets a value indicating wheter control context menu is visibile.
        /// </summary>
        [
        Browsable(true),
        Category("PageView Properties"),
        DefaultValue(true),
        Description("Gets or sets a value indicating wheter control context menu is visibile.")
        ]
        public bool IsContextMenuEnabled
        {
            get
            {
                return this._isContextMenuEnabled;
            }

            set
            {
                // LoadClientViewerState sets this from the posted arIsOn key, and
                // CreateClientStateMarkup sends it back under that same key.
                this._isContextMenuEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the way of vector format images rendering.
        /// </summary>
        [
        Browsable(true),
        Category("PageView Properties"),
        DefaultValue(VectorFormatsRendering.SVG),
        Description("Gets or sets a value indicating the way of vector format images rendering.")
        ]
        public VectorFormatsRendering VectorFormatsRendering
        {
            get
            {
                return this._vectorFormatsRendering;
            }
            set
            {
                // Passed as an enum in the descriptor, but CreateClientStateMarkup writes it as
                // the number 1 for Raster and 0 for anything else.
                this._vectorFormatsRendering = value;
            }
        }


        //----- Client Events 

        /// <summary>
        /// A user defined Javascript event handler to receive a call to the Client propertyChanged Event.
        /// </summary>
        [
        Category("Client PageView Control Events"),
        Description("A user defined Javascript event handler to receive a call to the propertyChanged event.")
        ]
        public string OnPropertyChanged
        {
            get
            {
                return this._events_onPropertyChanged;
            }
            set
            {
                this._events_onPropertyChanged = value;
            }
        }

        /// <summary>
        /// A user defined Javascript event handler to receive a call to the Client imageOpening Event.
        /// </summary>
        [
        Category("Client PageView Control Events"),
        Description("A user defined Javascript event handler to receive a call to the Client imageOpening Event.")
        ]
        public string OnPageOpening
        {
            get
            {
                return this._events_onPageOpening;
            }
            set
            {
                this._events_onPageOpening = value;
            }

        }

        /// <summary>
        /// A user defined Javascript event handler to receive a call to the Client pageOpened Event.
        /// </summary>
        [
        Category("Client PageView Control Events"),
        Description("A user defined Javascript event handler to receive a call to the Client pageOpened Event.")
        ]
        public string OnPageOpened
        {
            get
            {
                return this._events_onPageOpened;
            }
            set
            {
                this._events_onPageOpened = value;
            }
        }

        /// <summary>
        /// A user defined Javascript event handler to receive a call to the Client pageOpenFailed Event.
        /// </summary>
        [
        Category("Client PageView Control Events"),
        Description("A user defined Javascript event handler to receive a call to the Client pageOpenFailed Event.")
        ]
        public string OnPageOpenFailed
        {
            get
            {
                return this._events_onPageOpenFailed;
            }
            set
            {
                this._events_onPageOpenFailed = value;
            }
        }

        /// <summary>
        /// A user defined Javascript event handler to receive a call to the Client artPageOpenFailed Event.
        /// </summary>
        [
        Category("Client PageView Control Events"),
        Description("A user defined Javascript event handler to receive a call to the Client artPageOpenFailed Event.")
        ]
        public string OnArtPageOpenFailed
        {
            get
            {
                return this._events_onArtPageOpenFailed;
            }
            set
            {
                this._events_onArtPageOpenFailed = value;
            }
        }

        /// <summary>
        /// A user defined Javascript event handler to receive a call to the Client imageClosed Event.
        /// </summary>
        [
        Category("Client PageView Control Events"),
        Description("A user defined Javascript event handler to receive a call to the Client imageClosed Event.")
        ]
        public string OnPageClosed
        {
            get
            {
                return this._events_onPageClosed;
            }
            set
            {
                this._events_onPageClosed = value;
            }
        }

        /// <summary>
        /// A user defined Javascript event handler to receive a call to the Client mouseDown Event.
        /// </summary>
        [
        Category("Client PageView Control Events"),
        Description("A user defined Javascript event handler to receive a call to the Client mouseDown Event.")
        ]
        public string OnMouseDown
        {
            get
            {
                return this._events_onMouseDown;
            }
            set
            {
                this._events_onMouseDown = value;
            }
        }

        /// <summary>
        /// A ser defined Javascript event handler to receive a call to the Client mouseUp Event.
        /// </summary>
        [
        Category("Client PageView Control Events"),
        Description("A ser defined Javascript event handler to receive a call to the Client mouseUp Event.")
        ]
        public string OnMouseUp
        {
            get
            {
                return this._events_onMouseUp;
            }
            set
            {
                this._events_onMouseUp = value;
            }
        }

        /// <summary>
        /// A user defined Javascript event handler to receive a call to the Client mouseMove Event.
        /// </summary>
        [
        Category("Client PageView Control Events"),
        Description("A user defined Javascript event handler to receive a call to the Client mouseMove Event.")
        ]
        public string OnMouseMove
        {
            get
            {
                return this._events_onMouseMove;
            }
            set
            {
                this._events_onMouseMove = value;
            }
        }
        /// <summary>
        /// A user defined Javascript event handler to receive the Client markCreating Event.
        /// </summary>
        [
        Category("Client PageView Control Events"),
        Description("A user defined Javascript event handler to receive the Client markCreating Event.")
        ]
        public string OnMarkCreating
        {
            get
            {
                return this._events_onMarkCreating;
            }
            set
            {
                this._events_onMarkCreating = value;
            }
        }

        /// <summary>
        /// A user defined Javascript event handler to receive the Client markAdded Event.
        /// </summary>
        [
        Category("Client PageView Control Events"),
        Description("A user defined Javascript event handler to receive the Client markAdded Event.")
        ]
        public string OnMarkAdded
        {
            get
            {
                return this._events_onMarkAdded;
            }
            set
            {
                this._events_onMarkAdded = value;
            }
        }

        /// <summary>
        /// A user defined Javascript event handler to receive the Client markChanged Event.
        /// </summary>
        [
        Category("Client PageView Control Events"),
        Description("A user defined Javascript event handler to receive the Client markChanged Event.")
        ]
        public string OnMarkChanged
        {
            get
            {
                return this._events_onMarkChanged;
            }
            set
            {
                this._events_onMarkChanged = value;
            }
        }

        /// <summary>
        /// A user defined Javascript event handler to receive the Client markRemoved Event.
        /// </summary>
        [
        Category("Client PageView Control Events"),
        Description("A user defined Javascript event handler to receive the Client markRemoved Event.")
        ]
        public string OnMarkRemoved
        {
            get
            {
                return this._events_onMarkRemoved;
            }
            set
            {
                this._events_onMarkRemoved = value;
            }
        }

        /// <summary>
        /// A user defined Javascript event handler to receive the Client markReordered Event.
        /// </summary>
        [
        Category("Client PageView Control Events"),
        Description("A user defined Javascript event handler to receive the Client markReordered Event.")
        ]
        public string OnMarkReordered
        {
            get
            {
                return this._events_onMarkReordered;
            }
            set
            {
                this._events_onMarkReordered = value;
            }
        }

        /// <summary>
        /// A user defined Javascript event handler to receive the Client markSelectionChanged Event.
        /// </summary>
        [
        Category("Client PageView Control Events"),
        Description("A user defined Javascript event handler to receive the Client markSelectionChanged Event.")
        ]
        public string OnMarkSelectionChanged
        {
            get
            {
                return this._events_onMarkSelectionChanged;
            }
            set
            {
                this._events_onMarkSelectionChanged = value;
            }
        }

        /// <summary>
        /// A user defined Javascript event handler to receive the Client contextMenu Event.
        /// </summary>
        [
        Category("Client PageView Control Events"),
        Description("A user defined Javascript event handler to receive the Client contextMenu Event.")
        ]
        public string OnContextMenu
        {
            get
            {
                return this._events_onContextMenu;
            }
            set
            {
                this._events_onContextMenu = value;
            }
        }

        /// <summary>
        /// A user defined Javascript event handler to receive the Client marksLoaded Event.
        /// </summary>
        [
        Category("Client PageView Control Events"),
        Description("A user defined Javascript event handler to receive the Client marksLoaded Event.")
        ]
        public string OnMarksLoaded
        {
            get
            {
                return this._events_onMarksLoaded;
            }
            set
            {
                this._events_onMarksLoaded = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Client side error logging is enabled.
        /// </summary>
        [
        Browsable(true),
        Category("Clientside Error logging Properties"),
        DefaultValue(false),
        Description("Gets or sets a value indicating whether the Client side error logging is enabled.")
        ]
        public bool ClientDebug
        {
            get
            {
                return this._clientDebug;
            }
            set
            {
                // Sent to the client component as the clientDebug descriptor property.
                this._clientDebug = value;
            }
        }

        /// <summary>
        /// An enumeration value representing the amount of information the Client PageView control will log.
        /// </summary>
        [
        Browsable(true),
        Category("Clientside Error logging Properties"),
        DefaultValue(ClientDebugErrorLevel.Production),
        Description("An enumeration value representing the amount of information the Client PageView control will log.")
        ]
        public ClientDebugErrorLevel ClientDebugErrorLevel
        {
            get 
            { 
                return _debugErrorLevel; 
            }
            set
            {
                // Only these three levels are accepted; any other value throws without changing
                // the field.
                if (value == ClientDebugErrorLevel.Production || value == ClientDebugErrorLevel.Development || value == ClientDebugErrorLevel.Detailed)
                {
                    _debugErrorLevel = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(base.ClientID.ToString(), Resources.ValueOutOfRange + " ClientDebugErrorLevel.Production|Development|Detailed");
                }
            }
        }
        #endregion

        #region Control Panel
        /// <summary>
        /// Initializes a new instance of the PageView class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PageView()
        {
            // Defaults are set before the size logic. The handler URL default is app-relative and
            // is turned into an absolute address on each render by BuildAbsoluteUrl.
            _toolbarToolBar = MouseTool.RectangleZoom;
            _scrollBars = ScrollBars.Auto;
            _viewFitType = FitType.FullWidth;
            this._imageHandlerUrl = "~/ImageGearService.svc";
            _presentationQuality = 50;
            DocumentIdentifier = String.Empty;
            ArtEnableMode = ArtEnableOption.ReadWrite;
            this.IsContextMenuEnabled = true;
            this.VectorFormatsRendering = VectorFormatsRendering.SVG;
 
            // Without an HTTP context the size is forced to 254 by 226 pixels; with a context,
            // Width and Height are filled in only where they are still empty.
            if (System.Web.HttpContext.Current == null)
            {
                this.Height = Unit.Pixel(226);
                this.Width = Unit.Pixel(254);
            }
            else 
            {
                if ( this.Height.IsEmpty )
                    this.Height = Unit.Pixel(226);
                if ( this.Width.IsEmpty )
                    this.Width = Unit.Pixel(254);

            // Runs only when a trace logger instance exists and reports Information as enabled. It
            // then passes the request's user agent, and the browser name, ECMAScript version and
            // crawler flag, to that logger.
            if (A.TraceLogger.Instance != null && A.TraceLogger.Instance.IsEnabled(System.Diagnostics.SourceLevels.Information))
            {
                string browserType = String.Format(CultureInfo.InvariantCulture, Resources.LogBrowserType, Context.Request.UserAgent);
                A.TraceLogger.Instance.Information(browserType);
                HttpBrowserCapabilities bc = Context.Request.Browser;
                string httpCapabilities = String.Format(CultureInfo.InvariantCulture, Resources.LogHttpBrowserCapabilities, bc.Browser, bc.EcmaScriptVersion, bc.Crawler);
                A.TraceLogger.Instance.Information(httpCapabilities);
            }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected Dictionary<string, object> ClientViewerState
        {
            get
            {
                // Created on first access, so callers never see null.
                if (_clientViewerState == null)
                {
                    _clientViewerState = new Dictionary<string, object>();
                }
                return _clientViewerState;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected string ClientViewerStateKey
        {
            get
            {
                // For example, ClientID MainContent_Viewer1 gives
                // MainContent_Viewer1_ClientViewerState, the hidden field name that OnPreRender
                // registers and LoadPostData reads.
                return this.ClientID + "_ClientViewerState";
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                // The control's outer element is a div; RenderContents writes a second, sized div
                // inside it.
                return HtmlTextWriterTag.Div;
            }
        }

        /// <summary>
        /// The page calls this after LoadPostData returns true. It does nothing here, so a changed
        /// value raises no server event unless a subclass overrides it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void RaisePostDataChangedEvent() { }

        internal static string BuildAbsoluteUrl(string url)
        {
            string serverRoot = HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Host + ":" + HttpContext.Current.Request.Url.Port;

            string applicationPath = HttpRuntime.AppDomainAppVirtualPath;
            string physicalApplicationPath = HttpContext.Current.Server.MapPath("~");

            string webRootpath = HttpContext.Current.Request.PhysicalApplicationPath;
            // url[0] needs at least one character; both callers pass only a non-empty value.
            if (url[0] != '~')
            {
                // Path.Combine returns url alone when url is rooted. GetFullPath then collapses ..
                // segments, so a path that climbs out of the folder no longer contains the
                // physical root and is refused with HTTP 500.
                url = Path.Combine(webRootpath, url);

                url = Path.GetFullPath(url);
                if (!url.Contains(physicalApplicationPath))
                {
                    throw new HttpException(500, Resources.ExceptionNoSecurity);
                }
            }
            else
            {
                // With the site at the root, applicationPath is "/", which every ~/ path contains,
                // so MapPath is used. Under a virtual folder such as /App, "~/x.svc" lacks that
                // text, so the '~' is replaced by the physical root and the result is checked.
                if (!url.Contains(applicationPath))
                {
                    url = url.Replace("~", physicalApplicationPath);
                    url = Path.GetFullPath(url);
                    if (!url.Contains(physicalApplicationPath))
                    {
                        throw new HttpException(500, Resources.ExceptionNoSecurity);
                    }
                }
                else
                {
                    url = HttpContext.Current.Server.MapPath(url);
                }
            }

            // Swapping the physical root for the virtual one and backslashes for slashes turns the
            // checked physical path into a URL path.
            url = url.Replace(physicalApplicationPath, applicationPath);
            url = url.Replace("\\", "/");
            return serverRoot + url;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override IEnumerable<ScriptDescriptor> GetScriptDescriptors()
        {
            // Describes the client component by its type name and ClientID; the ScriptControl base
            // emits the descriptor through the ScriptManager.
            ScriptControlDescriptor descriptor = new ScriptControlDescriptor("ImageGear.Web.UI.PageView", this.ClientID);
            ScriptDescriptor[] descriptors = new ScriptDescriptor[] { descriptor };

            string uri = new Uri(HttpContext.Current.Request.Url, "ImageGearService.svc").AbsoluteUri;

            // Here:
            // 1) Asolute URL. Just use it.
            // 2) Relative path. Start with '~'. Should calculate, primarly for designer setup, where ImageGearService.svc placed in srcRoot.
            // 3) Relative milk-toast: just path with file name and, probably, with path to file. But not start with '~'
            if (!ImageHandlerUrl.StartsWith("~", StringComparison.Ordinal) && (ImageHandlerUrl.EndsWith("ImageGearService.svc", StringComparison.OrdinalIgnoreCase)))
            {
                // An absolute http or https address goes through ResolveUrl. Any other value that
                // ends in the service file name and has no leading '~' is treated as a path under
                // the web root.
                if (ImageHandlerUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || (ImageHandlerUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
                {
                    uri = this.ResolveUrl(ImageHandlerUrl);
                }
                else
                {
                    uri = BuildAbsoluteUrl(ImageHandlerUrl);
                }
            }
            else
            {
                // Every other non-empty value, including ~ paths and values not ending in the file
                // name, goes to BuildAbsoluteUrl; an empty value keeps the page-relative fallback.
                if (!String.IsNullOrEmpty(ImageHandlerUrl))
                {
                    uri = BuildAbsoluteUrl(ImageHandlerUrl);
                }
            }

            descriptor.AddProperty("imageHandlerUrl", uri);
            descriptor.AddProperty("scrollBars", this.ScrollBars);
            descriptor.AddProperty("presentationQuality", PresentationQuality);
            descriptor.AddProperty("mouseTool", this.MouseTool);
            descriptor.AddProperty("magWindowHeight", MagnifierHeight);
            descriptor.AddProperty("magWindowWidth", this.MagnifierWidth);
            descriptor.AddProperty("magnification", MagnifierMagnification);
            // clientSideState carries the hidden field name that OnPreRender registers and
            // LoadPostData reads on the next postback.
            descriptor.AddProperty("clientSideState", ClientViewerStateKey);
            descriptor.AddProperty("clientDebug", ClientDebug);
            descriptor.AddProperty("debugErrorDetails", this.ClientDebugErrorLevel);
            descriptor.AddProperty("isContextMenuEnabled", IsContextMenuEnabled);
            descriptor.AddProperty("vectorFormatsRendering", this.VectorFormatsRendering);

            // artEnableWrite is added only for ReadWrite; other modes leave the property out
            // rather than sending false.
            if (this.ArtEnableMode == ArtEnableOption.ReadWrite)
            {
                descriptor.AddProperty("artEnableWrite", true);
            }

            //Events
            if (OnPageOpening != null)
                descriptor.AddEvent("pageOpening", OnPageOpening);
            // Each handler name is sent only when it is non-null. Every client event name is the
            // property name without the On prefix and with a lower-case first letter, for example
            // OnMarksLoaded becomes marksLoaded.
            if (OnPageOpened != null)
                descriptor.AddEvent("pageOpened", OnPageOpened);
            if (OnPageClosed != null)
                descriptor.AddEvent("pageClosed", OnPageClosed);
            if (OnPageOpenFailed != null)
                descriptor.AddEvent("pageOpenFailed", OnPageOpenFailed);
            if (OnArtPageOpenFailed != null)
                descriptor.AddEvent("artPageOpenFailed", OnArtPageOpenFailed);
            if (OnMouseDown != null)
                descriptor.AddEvent("mouseDown", OnMouseDown);
            if (OnMouseUp != null)
                descriptor.AddEvent("mouseUp", OnMouseUp);
            if (OnMouseMove != null)
                descriptor.AddEvent("mouseMove", OnMouseMove);
            if (OnPropertyChanged != null)
                descriptor.AddEvent("propertyChanged", OnPropertyChanged);
            if (OnMarkCreating != null)
                descriptor.AddEvent("markCreating", OnMarkCreating);
            if (OnMarkAdded != null)
                descriptor.AddEvent("markAdded", OnMarkAdded);
            if (OnMarkChanged != null)
                descriptor.AddEvent("markChanged", OnMarkChanged);
            if (OnMarkRemoved != null)
                descriptor.AddEvent("markRemoved", OnMarkRemoved);
            if (OnMarkReordered != null)
                descriptor.AddEvent("markReordered", OnMarkReordered);
            if (OnMarksLoaded != null)
                descriptor.AddEvent("marksLoaded", OnMarksLoaded);
            if (OnMarkSelectionChanged != null)
                descriptor.AddEvent("markSelectionChanged", OnMarkSelectionChanged);
            if (OnContextMenu != null)
                descriptor.AddEvent("contextMenu", OnContextMenu);
            // The array holds only the single descriptor built above.
            return descriptors;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override IEnumerable<ScriptReference> GetScriptReferences()
        {
            ScriptReference reference;
            // The method is an iterator, so references are produced lazily. base.GetType() returns
            // the runtime type, so for a subclass the resources are looked up in the subclass's
            // assembly.
            yield return new ScriptReference("ImageGear.Web.Client.ImageGear.ps.js", base.GetType().Assembly.FullName);

            yield return new ScriptReference("ImageGear.Web.Client.ImageGear.pv.js", base.GetType().Assembly.FullName);

            // The annotation script is added for ReadOnly and ReadWrite, the same modes in which
            // CreateClientStateMarkup sends artContents.
            if (this.ArtEnableMode == ArtEnableOption.ReadOnly || this.ArtEnableMode == ArtEnableOption.ReadWrite)
            {
                reference = new ScriptReference("ImageGear.Web.Client.ImageGear.ar.js", base.GetType().Assembly.FullName);
                yield return reference;
            }
        }

        /// <summary>
        /// Parses the posted JSON object, copies every key into ClientViewerState, and applies
        /// known keys to properties in the order they are met. A JSON value that is not an object
        /// makes the as-cast null, and GetEnumerator then throws NullReferenceException.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected void LoadClientViewerState(string fields)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            IDictionaryEnumerator enumerator = (serializer.DeserializeObject(fields) as Dictionary<string, object>).GetEnumerator() as IDictionaryEnumerator;

            while (enumerator.MoveNext())
            {
                // Unknown keys are kept too, and they overwrite any entry of the same name that is
                // already in the dictionary.
                ClientViewerState[enumerator.Key as String] = enumerator.Value;

                if (((string)enumerator.Key).Equals("id"))
                {
                    // The id arrives in the EncodedDocumentIdentifier form that was sent out, so
                    // DecodeUrlToken is applied before it is stored.
                    this.DocumentIdentifier = A.EncodingHelper.DecodeUrlToken((string)ClientViewerState["id"]);
                }
                else if (((string)enumerator.Key).Equals("arIsOn"))
                {
                    // JavaScriptSerializer yields JSON booleans as bool, so the unboxing cast
                    // works; a posted string or number here throws InvalidCastException.
                    this.IsContextMenuEnabled = (bool)enumerator.Value;
                }
                else if (((string)enumerator.Key).Equals("vectorFormatsRendering"))
                {
                    // Whole JSON numbers come back as boxed int, which unboxes directly into an
                    // enum whose underlying type is int.
                    this.VectorFormatsRendering = (VectorFormatsRendering)enumerator.Value;
                }
                else if (((string)enumerator.Key).Equals("pageNumberActual"))
                {
                    // Reads back the entry stored a few lines above, which is the same value as
                    // enumerator.Value.
                    this.PageNumber = (int)ClientViewerState["pageNumberActual"];
                }
                else if (((string)enumerator.Key).Equals("fitType"))
                {
                    // Goes through the ImageFitType setter, so an unsupported number throws
                    // ArgumentOutOfRangeException, and the keys after it are not applied.
                    this.ImageFitType = (FitType)ClientViewerState["fitType"];
                }
                else if (((string)enumerator.Key).Equals("rotateAngle"))
                {
                    this.ViewRotationDegreesClockwise = (Rotation)ClientViewerState["rotateAngle"];
                }
                else if (((string)enumerator.Key).Equals("isMirrorSet"))
                {
                    this.ViewMirror = (bool)ClientViewerState["isMirrorSet"];
                }
                else if (((string)enumerator.Key).Equals("artContents"))
                {
                    // ToString is called on the value before the cast, so a non-string value is
                    // decoded from its text form.
                    this._artBufferStr = A.EncodingHelper.DecodeUrlToken((string)ClientViewerState["artContents"].ToString());
                    // The save uses DocumentIdentifier and PageNumber as they stand at this
                    // moment, so id or pageNumberActual keys enumerated after artContents do not
                    // affect this write.
                    if (this.ArtEnableMode == ArtEnableOption.ReadWrite)
                    {
                        try
                        {
                            // Part 1 of the unencoded identifier opens the annotation connection,
                            // and part 0 names the document whose page receives the marks.
                            string[] identifiers = ImGearService.UnencodeIdentifier(this.DocumentIdentifier, false);
                            ArtConnection art;
                            art = new ArtConnection(identifiers[1]);
                            art.Write(identifiers[0], this.PageNumber, this._artBufferStr);
                            art.Close();
                        }
                        catch (Exception ex)
                        {
                            // Failures go to the trace logger with code -4 and are not rethrown,
                            // so the postback continues and the remaining keys are still applied.
                            A.TraceLogger.Instance.Error(-4, "Cannot save annotations after page loading. The exception: " + ex.Message);
                        }
                    }
                }
            }

            // Handled after the loop because the value is itself an object holding x, y, width and
            // height. Convert.ToSingle accepts the int or decimal the serializer produces, so
            // {x:10, y:20.5, ...} gives 10f and 20.5f; a missing coordinate key throws
            // KeyNotFoundException.
            if (ClientViewerState.ContainsKey("viewRectangle"))
            {
                Dictionary<string, object> viewRect = ClientViewerState["viewRectangle"] as Dictionary<string, object>;

                float x = Convert.ToSingle(viewRect["x"], CultureInfo.InvariantCulture);
                float y = Convert.ToSingle(viewRect["y"], CultureInfo.InvariantCulture);
                float width = Convert.ToSingle(viewRect["width"], CultureInfo.InvariantCulture);
                float height = Convert.ToSingle(viewRect["height"], CultureInfo.InvariantCulture);
                // Assigning through the property also refreshes VRect, so the next render sends
                // the same rectangle back.
                this.ViewRectangle = new RectangleF(x, y, width, height);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Registration makes the page call LoadPostData on every postback, even though no form
            // field is named after this control's UniqueID.
            this.Page.RegisterRequiresPostBack(this);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string controlParameter = this.ClientID.ToString() + "_ClientViewerState";
            string result = this.Context.Request.Form[this.ClientID.ToString() + "_ClientViewerState"];
            // The hidden field is looked up by its ClientID-based name. An empty field, which is
            // the value OnPreRender registers, leaves the properties untouched.
            if (!String.IsNullOrEmpty(postCollection[ClientViewerStateKey]))
            {
                LoadClientViewerState(postCollection[ClientViewerStateKey]);
            }

            string current = this._postBackValue;
            // This lookup is keyed by postDataKey, the UniqueID, so it finds the hidden field only
            // when UniqueID and ClientID are equal; otherwise single is null.
            string single = postCollection[postDataKey + "_ClientViewerState"];
            // Example: _postBackValue starts as "" and single is null when no field matches, so
            // Equals fails, null is stored and true is returned, and the page then calls the empty
            // RaisePostDataChangedEvent.
            if (current == null || !current.Equals(single))
            {
                this._postBackValue = single;
                return true;
            }
            return false;

        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void OnPreRender(EventArgs e)
        {
            // The stylesheet link is added only when there is no HTTP context. The loop looks for
            // an existing header control with the same ID, so the page gets at most one such link.
            if (System.Web.HttpContext.Current == null)
            {
                HtmlLink uxCSS = new HtmlLink();
                uxCSS.ID = "ImageGearClientCSS";
                uxCSS.Href = this.Page.ClientScript.GetWebResourceUrl(base.GetType(), "ImageGear.Web.Client.css.ImageGear.css");
                uxCSS.Attributes.Add("type", "text/css");
                uxCSS.Attributes.Add("rel", "stylesheet");
                bool found = false;

                foreach (Control userC in this.Page.Header.Controls)
                {
                    if (userC.ID == uxCSS.ID)
                    {
                        found = true;
                        break;
                    }
                }

                if (found == false)
                {
                    // Inserted at index 0 so it comes before the other header controls.
                    this.Page.Header.Controls.AddAt(0, uxCSS);
                }
            }

            // Registered on every pre-render with an empty value under ClientViewerStateKey, the
            // name that LoadPostData reads on the next postback.
            ScriptManager.RegisterHiddenField(this, this.ClientViewerStateKey, String.Empty);

            base.OnPreRender(e);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void RenderContents(HtmlTextWriter writer)
        {
            // With no HTTP context nothing is written. Otherwise an inner div sized from Width and
            // Height is written, holding the fallback image and followed by script registration
            // only for a non-empty DocumentIdentifier.
            if (System.Web.HttpContext.Current != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Width, this.Width.ToString());
                writer.AddAttribute(HtmlTextWriterAttribute.Height, this.Height.ToString());
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                if (!String.IsNullOrEmpty(this.DocumentIdentifier))
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Noscript);
                    string uri = "ImageGearService.svc";
                    if (System.Web.HttpContext.Current != null)
                    {
                        // The service address uses the same three-way choice as
                        // GetScriptDescriptors, so both places must change together for the
                        // fallback image and the client viewer to point at the same service.
                        Uri uri2 = new Uri(HttpContext.Current.Request.Url, "ImageGearService.svc");
                        uri = uri2.AbsoluteUri;
                    }
                    else
                    {
                        uri = this.ResolveUrl("ImageGearService.svc");
                    }

                    if (!ImageHandlerUrl.StartsWith("~", StringComparison.Ordinal) && (ImageHandlerUrl.EndsWith("ImageGearService.svc", StringComparison.OrdinalIgnoreCase)))
                    {
                        if (ImageHandlerUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || (ImageHandlerUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
                        {
                            uri = this.ResolveUrl(ImageHandlerUrl);
                        }
                        else
                        {
                            uri = BuildAbsoluteUrl(ImageHandlerUrl);
                        }
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(ImageHandlerUrl))
                        {
                            uri = BuildAbsoluteUrl(ImageHandlerUrl);
                        }
                    }
                    writer.AddAttribute(HtmlTextWriterAttribute.Src, uri + "/Document/" + Uri.EscapeDataString(this.DocumentIdentifier) + "/Page/" + this.PageNumber.ToString(CultureInfo.InvariantCulture) + "/Full/" + this.PresentationQuality.ToString(CultureInfo.InvariantCulture));
                    writer.RenderBeginTag(HtmlTextWriterTag.Img);
                    writer.RenderEndTag();
                    writer.RenderEndTag();
                }


                if (!String.IsNullOrEmpty(this.DocumentIdentifier))
                {
                    if (System.Web.HttpContext.Current != null)
                    {
                        // Registration happens during rendering, so the startup script is
                        // registered again on every render of a control that has a document.
                        RegisterClientScriptBlock();
                    }
                }
                writer.RenderEndTag();
                writer.ToString();

                // The base call renders child controls after the inner div has been closed.
                base.RenderContents(writer);
            }
        }
        #endregion 

        /// <summary>
        /// Registers a startup script that creates the client component during the client
        /// application's init phase, using the object text from CreateClientStateMarkup as its
        /// properties.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void RegisterClientScriptBlock()
        {
            string state = CreateClientStateMarkup();
            Guid newGuid = Guid.NewGuid();
            // Format N gives 32 hex digits without hyphens, so init_ plus the guid is a valid
            // JavaScript function name. The script key is also different on every render, so
            // ScriptManager never treats it as a duplicate.
            string randomUniqueID = newGuid.ToString("N", CultureInfo.InvariantCulture);

            // $get finds the control's outer div by ClientID, and the state text is inserted as a
            // literal object expression rather than parsed JSON.
            string props = "var element = $get('" + this.ClientID + "'), props = " + state + ";";
            string creationScript = "function init_" + randomUniqueID + "() {" +
                                    props +
                                    "    $create(ImageGear.Web.UI.PageView, props, {}, {}, element);} Sys.Application.add_init(init_" + randomUniqueID + ");";

            // Once the application load event fires, this init handler is removed again.
            string postBackScript = "Sys.Application.add_load(function() { Sys.Application.remove_init(init_" + randomUniqueID + "); });";
            string fullScriptBlock = creationScript + Environment.NewLine + postBackScript;

            // The final true tells ScriptManager to wrap the text in script tags.
            ScriptManager.RegisterStartupScript(this,
                                             typeof(string),
                                             "GenerateScript_" + randomUniqueID,
                                             fullScriptBlock,
                                             true);
        }

        /// <summary>
        /// Rebuilds ClientViewerState from the current properties and writes the same values as
        /// JavaScript object text. The order is id, pageNumberActual, arIsOn,
        /// vectorFormatsRendering, fitType, an optional viewRectangle, rotateAngle, isMirrorSet
        /// and, for ReadOnly or ReadWrite, artContents. Keys are unquoted and id is single-quoted,
        /// so the result is a script literal rather than strict JSON.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private string CreateClientStateMarkup()
        {
            // Cleared first because Dictionary.Add throws on an existing key, which entries from
            // an earlier call or from LoadClientViewerState would otherwise cause.
            if (ClientViewerState.Count > 0)
                ClientViewerState.Clear();

            ClientViewerState.Add("arIsOn", this.IsContextMenuEnabled);
            ClientViewerState.Add("vectorFormatsRendering", this.VectorFormatsRendering);
            ClientViewerState.Add("id", this.EncodedDocumentIdentifier);
            ClientViewerState.Add("pageNumberActual", this.PageNumber);
            ClientViewerState.Add("fitType", this.ImageFitType);

            // Assemble client state - kind of like a custom ViewCollection
            StringBuilder state = new StringBuilder();

            // A friggin JS object
            state.Append("{ ");

            state.Append("id: '");
            // A null EncodedDocumentIdentifier appends nothing, which gives id: ''.
            state.Append(ClientViewerState["id"]);
            state.Append("'");

            state.Append(",");

            state.Append("pageNumberActual: ");
            // Written as a plain integer, for example pageNumberActual: 2.
            state.Append(ClientViewerState["pageNumberActual"]);

            state.Append(",");
            state.Append("arIsOn: ");
            // bool.ToString gives True or False, which is lowered to the JavaScript literals true
            // and false.
            state.Append(ClientViewerState["arIsOn"].ToString().ToLower());

            state.Append(",");
            // Only Raster maps to 1; SVG and every other value map to 0.
            if ((VectorFormatsRendering)ClientViewerState["vectorFormatsRendering"] == VectorFormatsRendering.Raster)
                state.Append("vectorFormatsRendering: 1");
            else
                state.Append("vectorFormatsRendering: 0");

            state.Append(",");
            state.Append("fitType: ");
            // The enum is written as its underlying integer, which is the form
            // LoadClientViewerState casts back on the next postback.
            state.Append(((int)ClientViewerState["fitType"]).ToString(CultureInfo.InvariantCulture));

            // viewRectangle can be included only after ViewRectangle has been set at least once
            // and the condition below holds; LoadClientViewerState reads it back after its key
            // loop.
            if (this.VRect != null)
            {
                if (this.VRect.X != 0.0M || this.VRect.Y != 0.0M || this.VRect.Width != 0.0M || this.VRect.Height == 0.0M)
                {
                    state.Append(",");
                    state.Append("viewRectangle:");
                    state.Append("{");

                    // Format 0.###### with the invariant culture keeps a dot separator and at most
                    // six decimals: 12.5 gives 12.5, 3 gives 3 and 0.1234567 gives 0.123457.
                    state.AppendFormat(CultureInfo.InvariantCulture, "x:{0:0.######}", this.VRect.X);
                    state.AppendFormat(CultureInfo.InvariantCulture, ",y:{0:0.######}", this.VRect.Y);
                    state.AppendFormat(CultureInfo.InvariantCulture, ",width:{0:0.######}", this.VRect.Width);
                    state.AppendFormat(CultureInfo.InvariantCulture, ",height:{0:0.######}", this.VRect.Height);

                    state.Append("}");
                }
            }

            // Added here rather than with the earlier entries, but still after the Clear, so this
            // key cannot collide either.
            ClientViewerState.Add("rotateAngle", this.ViewRotationDegreesClockwise);
            state.Append(",");
            state.Append("rotateAngle: ");
            // Written as the enum's underlying integer, not as text.
            state.Append(((int)ClientViewerState["rotateAngle"]).ToString(CultureInfo.InvariantCulture));

            ClientViewerState.Add("isMirrorSet", this.ViewMirror);
            state.Append(",");
            state.Append("isMirrorSet: ");
            // Written explicitly as the JavaScript literals rather than through bool.ToString.
            if (this.ViewMirror == false)
                state.Append("false");
            else
                state.Append("true");

            // Annotations are read for ReadOnly and ReadWrite, the same modes for which
            // GetScriptReferences loads the annotation script.
            if (this.ArtEnableMode == ArtEnableOption.ReadOnly || this.ArtEnableMode == ArtEnableOption.ReadWrite)
            {
                try
                {
                    string[] identifiers = ImGearService.UnencodeIdentifier(this.DocumentIdentifier, false);
                    string artificial;
                    // The using block disposes the connection even when Read throws.
                    using (ArtConnection art = new ArtConnection(identifiers[1]))
                    {
                        artificial = art.Read(identifiers[0], this.PageNumber);
                    }
                    // QuoteJsonString turns the stored annotation text into a quoted string
                    // literal so that it can sit inside the object text.
                    string artificialInReadableForm = A.EncodingHelper.QuoteJsonString(artificial);
                    state.Append(", artContents: ");
                    state.Append(artificialInReadableForm);
                }
                catch (Exception ex)
                {
                    // The marks stay empty; the reason goes along as an encoded JS string that the comma drops.
                    state.Append(", artContents: (");
                    // The true argument wraps the escaped message in double quotes, so it forms a
                    // complete string expression inside the parentheses.
                    state.Append(HttpUtility.JavaScriptStringEncode(ex.Message, true));
                    state.Append(", '')");
                    // Uses the same -4 code as the save failure in LoadClientViewerState.
                    A.TraceLogger.Instance.Error(-4, "Cannot read JSON after saving it on HDD. The exception: " + ex.Message);

                }
            }

            // No trailing comma can occur, because every field after the first is written with its
            // own leading comma.
            state.Append("}");
            return state.ToString();
        }
    }
}
