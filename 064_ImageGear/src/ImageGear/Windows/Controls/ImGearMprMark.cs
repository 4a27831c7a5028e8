/*
 * Keeps a line annotation for an MPR view as two end points, a color, a view type and a resize
 * mode, and round-trips them through string user-data attributes. SavePropertiesToUserData writes
 * the keys that the dictionary constructor parses back, so both must agree on key names and
 * formats. The point setters and Move raise property-change notifications and set CoordChanged,
 * which nothing in this class clears. Z1 and Z2 are plain storage that is not persisted.
 */
using System.Collections.Generic;
using System.Linq;
using ImageGear.ART;
using ImageGear.Core;

namespace ImageGear.Windows.Controls
{
    // Description: Represents mark related to line or intersection points to indicate a corresponding slice location.
    internal class ImGearMprMark : ImGearARTCustomMark
    {
        #region Fields

        // line start point
        private ImGearPoint _startPt;

        // line end point
        private ImGearPoint _endPt;

        /// <summary>
        /// Only the red, green and blue components are saved, and the dictionary constructor
        /// rebuilds the color from those three bytes.
        /// </summary>
        private IImGearRGBQuad _color;
        /// <summary>
        /// Set to true by StartPoint, EndPoint and a nonzero Move; nothing here sets it back to
        /// false.
        /// </summary>
        private bool _coordChanged;
        private IGMprViewType _viewType;

        private IGMprLineResizeMode _resizeMode;

        /// <summary>
        /// Neither value is written by SavePropertiesToUserData, so a mark rebuilt from a stream
        /// starts with Z1 and Z2 at 0.
        /// </summary>
        private int _z1;
        private int _z2;

        #endregion

        #region Initialization

        // this constructor is called by the framework each time the mark is being read from the serialized stream.
        public ImGearMprMark(IDictionary<string, string> dict)
            : base(dict)
        {
            // Enum names are parsed ignoring case and come from ToString in
            // SavePropertiesToUserData. The points and color below are assigned to fields rather
            // than through their setters, so loading raises no notification and CoordChanged stays
            // false.
            ViewType = (IGMprViewType)(System.Enum.Parse(typeof(IGMprViewType), base.UserDataAttributes["ViewType"], true));
            ResizeMode = (IGMprLineResizeMode)(System.Enum.Parse(typeof(IGMprLineResizeMode), base.UserDataAttributes["ResizeMode"], true));

            _startPt = new ImGearPoint(int.Parse(UserDataAttributes["StartPointX"]), int.Parse(UserDataAttributes["StartPointY"]));
            _endPt = new ImGearPoint(int.Parse(UserDataAttributes["EndPointX"]), int.Parse(UserDataAttributes["EndPointY"]));
           
            // Each component must parse as a byte from 0 to 255; a stored "256" makes byte.Parse
            // throw an overflow.
            byte r = byte.Parse(UserDataAttributes["ColorRed"]);
            byte g = byte.Parse(UserDataAttributes["ColorGreen"]);
            byte b = byte.Parse(UserDataAttributes["ColorBlue"]);
            _color = new ImGearRGBQuad((int)r, (int)g, (int)b);
        }

        internal ImGearMprMark(ImGearPoint startPt, ImGearPoint endPt, IImGearRGBQuad color, IGMprLineResizeMode mode)
            : base(null)
        {
            // Going through the setters raises the StartPoint, EndPoint and Color notifications
            // and sets CoordChanged to true on a new mark, unlike the dictionary constructor.
            StartPoint = new ImGearPoint(startPt.X, startPt.Y);
            EndPoint = new ImGearPoint(endPt.X, endPt.Y);
            Color = color;            
            ResizeMode = mode;
            // New marks start as the oblique view type until a caller changes ViewType.
            ViewType = IGMprViewType.Oblique;
        }

        #endregion

        #region Public Properties

        // unique mark type identifier
        //
        public override string UserType
        {
            get
            {
                // Yields the class name, "ImGearMprMark", so the identifier follows the type name.
                return typeof(ImGearMprMark).Name;
            }
        }

        // return the bounding rectangle of this mark
        //
        public override ImGearRectangle Bounds
        {
            get
            {
                // The rectangle is built directly from the two line end points.
                return new ImGearRectangle(_startPt, _endPt);
            }
        }

        public override ImGearARTSelectionType SelectionType
        {
        	get
        	{
        		return ImGearARTSelectionType.Line;
        	}
        }

       /// <summary>
       /// Lists the start point, then the end point, matching the Line selection type; a new list
       /// is built on each read.
       /// </summary>
       public override System.Collections.ObjectModel.ReadOnlyCollection<ImGearPoint> SelectionPoints
        {
            get
            {
                return new System.Collections.ObjectModel.ReadOnlyCollection<ImGearPoint>(
                    new System.Collections.Generic.List<ImGearPoint>() { StartPoint, EndPoint });
            }
        }


        #region IImGearARTLineMark Members

        // start point of the line
        //
        public ImGearPoint StartPoint
        {
            get
            {
                return _startPt;
            }
            set
            {
                _startPt = value;
                OnPropertyChanged("StartPoint");
                // The flag is set on every assignment, even when the new point equals the old one.
                CoordChanged = true;
            }
        }

        // end point of the line
        //
        public ImGearPoint EndPoint
        {
            get
            {
                return _endPt;
            }
            set
            {
                _endPt = value;
                OnPropertyChanged("EndPoint");
                CoordChanged = true;
            }
        }

        // line color
        //
        public IImGearRGBQuad Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
                OnPropertyChanged("Color");
            }
        }

        #endregion

        internal bool CoordChanged
        {
            get
            {
                return _coordChanged;
            }
            set
            {
                _coordChanged = value;
            }
        }
        internal IGMprViewType ViewType
        {
            get
            {
                return _viewType;
            }
            set
            {
                _viewType = value;
            }
        }
        internal IGMprLineResizeMode ResizeMode
        {
            get
            {
                return _resizeMode;
            }
            set
            {
                _resizeMode = value;
            }
        }

        internal int Z1
        {
            get
            {
                return _z1;
            }
            set
            {
                _z1 = value;
            }
        }
        internal int Z2
        {
            get
            {
                return _z2;
            }
            set
            {
                _z2 = value;
            }
        }
        #endregion

        // offset the mark by the specified distance
        //
        public override void Move(int offsetX, int offsetY)
        {
            // Offsets the stored points through the fields rather than the setters, so each
            // notification below is raised once.
            _startPt.Offset(offsetX, offsetY);
            _endPt.Offset(offsetX, offsetY);
            // Notifications and CoordChanged follow only for a nonzero offset, so Move(0, 0)
            // leaves the flag and listeners untouched.
            if ((offsetX != 0) || (offsetY != 0))
            {
                OnPropertyChanged("StartPoint");
                OnPropertyChanged("EndPoint");
                CoordChanged = true;
            }
        }

        #region Data persistency implementation

        protected override void SavePropertiesToUserData()
        {
            // Writes the same keys the dictionary constructor reads, with enums stored by name and
            // numbers as decimal strings. For example, a start point (10, 25) becomes StartPointX
            // "10" and StartPointY "25".
            base.UserDataAttributes["ViewType"] = ViewType.ToString();
            base.UserDataAttributes["ResizeMode"] = ResizeMode.ToString();
            UserDataAttributes["StartPointX"] = _startPt.X.ToString();
            UserDataAttributes["StartPointY"] = _startPt.Y.ToString();
            UserDataAttributes["EndPointX"] = _endPt.X.ToString();
            UserDataAttributes["EndPointY"] = _endPt.Y.ToString();
            UserDataAttributes["ColorRed"] = _color.Red.ToString();
            UserDataAttributes["ColorGreen"] = _color.Green.ToString();
            UserDataAttributes["ColorBlue"] = _color.Blue.ToString();
        }

        #endregion
    }
};
