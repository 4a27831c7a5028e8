using System;

namespace ImageGear.Web.UI
{
    /// <summary>
    /// Defines how much error detail the client-side components report.
    /// </summary>
    public enum ClientDebugErrorLevel
    {
        /// <summary>
        /// Production is 0, so default(ClientDebugErrorLevel) and any unset field of this type fall
        /// back to it. The numbers rise with the amount of detail: 0, then 1, then 2.
        /// </summary>
        Production = 0,
        /// <summary>
        /// Development sits between the other two levels. Keep its number between Production and
        /// Detailed so the numbers still rise with the amount of detail.
        /// </summary>
        Development = 1,
        /// <summary>
        /// Detailed has the highest number of the three levels. Any new level placed after it
        /// changes which member holds the largest value.
        /// </summary>
        Detailed = 2
    }

    /// <summary>
    /// Different zoom option for the ImageGearWebViewer
    /// </summary>
    public enum FitType
    {
            /// <summary>
            /// Will Fit image to size of Image control such that full image is seen
            /// </summary>
            FullImage = 0,
            /// <summary>
            /// Will zoom image till image width is same as Image Control width
            /// </summary>
            FullWidth = 1,
            /// <summary>
            /// Will zoom image till image height is same as Image Control height
            /// </summary>
            FullHeight = 2,
            /// <summary>
            /// Will show image at 100% zoom
            /// </summary>
            ActualSize = 3,
            /// <summary>
            /// Will show image at 100%
            /// </summary>
            OneToOne = 4,
            /// <summary>
            /// Will zoom image across a selected rectangle
            /// </summary>
            Rectangle = 5
    }

    /// <summary>
    /// This enum is used to specify rotation of the image wanted by user or for the output image that will be generated server.
    /// </summary>
    public enum Rotation
    {
        /// <summary>
        /// When no rotation to be applied to image.
		/// </summary>
        RotateNone = 0,
        /// <summary>
		/// When image has to be rotated by 90 degree Clockwise.
		/// </summary>
        Rotate90 = 90,
        /// <summary>
        /// When image has to be rotated by 180 degree.
		/// </summary>
        Rotate180 = 180,
        /// <summary>
		/// When image has to be rotated by 270 degree clockwise.
		/// </summary>
        Rotate270 = 270
    }


    /// <summary>
    /// This controls what Mouse Tools are available to the user using just the mouse.
    /// </summary>
    public enum MouseTool
    {
        /// <summary>
        /// No tool will be used, dragging of mouse will not affect image in image control
        /// </summary>
        None = 0,
        /// <summary>
        /// Used to zoom into image
        /// </summary>
        Magnifier = 1,
        /// <summary>
        /// Used to zoom across a rectangle whose boundaries will be selected by user on Image
        /// </summary>
        RectangleZoom = 2,
        /// <summary>
        /// To pan image, when image itself is bigger than Image control
        /// </summary>
        HandPan = 3,
        /// <summary>
        /// Used to select marks present in image.
        /// </summary>
        Select = 4,
        /// <summary>
        /// used to create rectangle marks in image by selecting rectangle on image control
        /// </summary>
        CreateRectangleMark = 5,
        /// <summary>
        /// used to create ellipse marks in image by selecting rectangle on image control          
        /// </summary>
        CreateEllipseMark = 6,
        /// <summary>
        /// used to create line marks in image by selecting start and end points on image control         
        /// </summary>
        CreateLineMark = 7,
        /// <summary>
        /// used to create polyline marks in image by selecting and marking points one by one on image control
        /// </summary>
        CreatePolylineMark = 8,
        /// <summary>
        /// used to create freehand marks in image by selecting a start point then satisfying these conditions
        /// top and left must>=0, and bottom & right < image width & height
        /// and deleting that point (right mouse button), and adding another point from the last point, repeat until done,
        /// then double click.
        /// </summary>
        CreateFreehandMark = 9,
        /// <summary>
        /// used to create polygon marks in image by selecting and marking points one by one on image control
        /// </summary>
        CreatePolygonMark = 10,
        /// <summary>
        /// used to create text marks in image
        /// </summary>
        CreateTextMark = 11,
        /// <summary>
        /// used for editing marks through click-drell operations
        /// </summary>
        EditMarks = 12,
        /// <summary>
        /// used for execution of link marks 
        /// </summary>
        RunMarks = 13
    }

    /// <summary>
    /// Specifies the layout orientation of the control. 
    /// </summary>
    public enum ImGearThumbnailLayout
    {
        /// <summary>
        /// VerticalScrollDirection is 0, so a thumbnail layout that is never assigned takes this
        /// orientation, because the default of an enum is 0. Renumbering it would change what unset
        /// fields mean.
        /// </summary>
        VerticalScrollDirection = 0,
        /// <summary>
        /// HorizontalScrollDirection is fixed at 1. An integer of 1 cast to this type gives the
        /// horizontal layout, so the number should stay the same even if the members are reordered.
        /// </summary>
        HorizontalScrollDirection = 1
    }

    /// <summary>
    /// Specifies the selection mode for control items.
    /// </summary>
    public enum ImGearThumbnailSelectionMode
    {
        /// <summary>
        /// This enum has no member with value 0, yet default(ImGearThumbnailSelectionMode) and any
        /// field left unset hold 0, which matches neither Single nor Multiple. Assign a value
        /// explicitly, and do not rely on a zero value meaning one of these modes.
        /// </summary>
        Single = 1,
        /// <summary>
        /// Multiple is fixed at 2, so a cast from an integer of 2 gives this mode. Keep the
        /// explicit numbers stable so that integers which were cast or stored still map to the same
        /// mode.
        /// </summary>
        Multiple = 2
    }
    

    /// <summary>
    /// This type defines whether or not scrollbars are rendered on the client.
    /// </summary>
    public enum ScrollBars
    {
        /// <summary>
        /// Scrollbars will never rendered on the client
        /// and must be handled manually via the API
        /// </summary>
        None = 0,
        /// <summary>
        /// Scrollbars will be automatically rendered
        /// on both horizontal and vertical edges of the Image
        /// even if the scrollbars would not be needed.
        /// </summary>
        Both = 3,
        /// <summary>
        /// The viewer will account for scrollbars so
        /// that they appear only on the edges that
        /// will have content in them.
        /// </summary>
        Auto = 4
    }    
    /// <summary>
    /// ImGearArtDataServices is used to enumerate the servers
    /// that are capable of communicating with ImageGear's art-enabled 
    /// client-side components.
    /// </summary>
    public enum ImGearArtDataServices
    {
        /// <summary>
        /// Server is not art-enabled
        /// </summary>
        None = 0,
        /// <summary>
        /// ASP.NET art-enabling provider 
        /// </summary>
        ArtDataService = 1
    }

    /// <summary>
    /// This enum is used to define what Image should be used for a DataBinding.
    /// </summary>
    public enum ImGearDataBindingType
    {
        /// <summary>
        /// If this type is used the databinding the
        /// client control will enforce that the Image
        /// is bound only at the document level.
        /// </summary>
        Document = 0,
        /// <summary>
        /// If this type is used then the databinding will enforce
        /// that image is bound only at Page Level.
        /// </summary>
        Page = 1
    }
}
