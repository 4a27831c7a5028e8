using System;
using ImageGear.Core;

namespace ImageGear.Core
{
	/// <summary>
	/// Size of a 2D shape. *
	/// </summary>
	public struct ImGearSize : IImGearSize
	{
		/// <summary>
        /// Gets or sets a value indicating the width of this shape.
		/// </summary>
		/// <overloads>
		/// Gets or sets the object's width. *
		/// </overloads>
		/// <value>
		/// <para>A System.Int32 value indicating the object's width.</para>
		/// </value>
		public Int32 Width { get { return m_cX; } set { m_cX = value; } }

        /// <summary>
        /// Gets or sets a value indicating the height of this shape.
        /// </summary>
        /// <overloads>
        /// Gets or sets the object's height. *
        /// </overloads>
        /// <value>
        /// <para>A System.Int32 value indicating the object's height.</para>
        /// </value>
		public Int32 Height { get { return m_cY; } set { m_cY = value; } }

		/// <summary>Width, under the short name many callers use.</summary>
		public Int32 cX { get { return m_cX; } set { m_cX = value; } }

		/// <summary>Height, under the short name many callers use.</summary>
		public Int32 cY { get { return m_cY; } set { m_cY = value; } }


		// Structure indicating the size of the image area in pixels. Structure size of 2 fields.
		private Int32 m_cX;		// Number of pixels horizontally. 
		private Int32 m_cY;		// Number of pixels vertically.
	}

	/// <summary>
	/// A point in 2D space with integer coordinates. *
	/// </summary>
	public struct ImGearPoint : IImGearPoint
	{
        #region Constructors and destructors

        /// <summary>
        /// Constructs a new object of the ImGearPoint type from the point coordinates. *
        /// </summary>
        /// <param name="point">
        /// Point coordinates. *
        /// </param>
        public ImGearPoint(IImGearPoint point) { m_X = point.X; m_Y = point.Y; }

        /// <summary>
        /// Constructs a new object of the ImGearPoint type from the specified integer values. *
        /// </summary>
        /// <param name="pointX">
        /// Horizontal coordinate. *
        /// </param>
        /// <param name="pointY">
        /// Vertical coordinate. *
        /// </param>
        public ImGearPoint(Int32 pointX, Int32 pointY) { m_X = pointX; m_Y = pointY; }

        /// <summary>
        /// Constructs a new object of the ImGearPoint type from two other points, calculating the difference in coordinates between them. *
        /// </summary>
        /// <param name="point1">
        /// First point. *
        /// </param>
        /// <param name="point2">
        /// Second point. *
        /// </param>
        internal ImGearPoint(ImGearPoint point1, ImGearPoint point2)
		{
			// The result is the vector from point1 to point2, not a point inside either one. For
			// example, (2,3) and (5,7) give (3,4).
			m_X = point2.X - point1.X;
			m_Y = point2.Y - point1.Y;
		}

        #endregion // Constructors and destructors

	    #region Public methods

        #region Public methods

	    /// <summary>
		/// Gets or sets the horizontal coordinate of a point. *
		/// </summary>
		/// <overloads>
        /// Gets or sets the horizontal coordinate of a point. *
		/// </overloads>
		/// <value>
        /// A integer value indicating the horizontal coordinate. *
		/// </value>
		public Int32 X	{ get { return m_X; } set { m_X = value; } }

		/// <summary>
        /// Gets or sets the vertical coordinate of a point. *
		/// </summary>
		/// <overloads>
        /// Gets or sets the vertical coordinate of a point. *
		/// </overloads>
		/// <value>
        /// A integer value indicating the vertical coordinate. *
		/// </value>
		public Int32 Y	{ get { return m_Y; } set { m_Y = value; } }

		/// <summary>
        /// Offsets the X and Y coordinate values. *
		/// </summary>
		/// <param name="offsetX">
        /// Horizontal coordinate offset. *
		/// </param>
		/// <param name="offsetY">
        /// Vertical coordinate offset. *
		/// </param>
        public void Offset(Int32 offsetX, Int32 offsetY)
        {
            m_X += offsetX;
            m_Y += offsetY;
        }

	    #endregion // Public methods

        #endregion // Public methods

	    #region Internal methods

        #region Internal methods

	    /// <summary>
		/// Returns the distance between a point and the location of the upper left-hand corner of the coordinate space. *
		/// </summary>
		/// <returns>
        /// Length of the vector, defined by the point location. *
		/// </returns>
        /// <remarks>
        /// <para>Use this property to calculate the distance between two points. Call the Offset method to change the object's location to a new origin, and then read the Magnitude property.</para>
        /// </remarks>
		internal double Magnitude
		{
			// The squares are computed in Int32, so coordinates larger than about 46,340 in
			// magnitude overflow before the square root is taken. For example, (3,4) gives 5.
			get { return System.Math.Sqrt(m_X * m_X + m_Y * m_Y); }
		}

        #endregion // Internal methods

        #endregion // Internal methods
		// Structure that defines an ImGear coordinate. Structure size of 2 fields
		private Int32 m_X;		// Horizontal coordinate of a point. 
		private Int32 m_Y;		// Vertical coordinate of a point. 
	}

	/// <summary>
	/// A point in 2D space with double coordinates. *
	/// </summary>
	public struct ImGearDoublePoint : IImGearDoublePoint
	{
        #region Constructors and destructors

        /// <summary>
        /// Constructs a new object of the ImGearPoint type from the point coordinates. *
        /// </summary>
        /// <param name="point">
        /// Point coordinates. *
        /// </param>
        public ImGearDoublePoint(IImGearDoublePoint point) { m_X = point.X; m_Y = point.Y; }

        /// <summary>
        /// Constructs a new object of the ImGearPoint type from the specified double float values. *
        /// </summary>
        /// <param name="pointX">
        /// Horizontal coordinate. *
        /// </param>
        /// <param name="pointY">
        /// Vertical coordinate. *
        /// </param>
        public ImGearDoublePoint(double pointX, double pointY) { m_X = pointX; m_Y = pointY; }

        /// <summary>
        /// Constructs a new object of the ImGearPoint type from two other points, calculating the difference in coordinates between them. *
        /// </summary>
        /// <param name="point1">
        /// First point. *
        /// </param>
        /// <param name="point2">
        /// Second point. *
        /// </param>
        internal ImGearDoublePoint(ImGearDoublePoint point1, ImGearDoublePoint point2)
		{
			m_X = point2.X - point1.X;
			m_Y = point2.Y - point1.Y;
		}

        #endregion // Constructors and destructors

        #region Public methods

        /// <summary>
		/// Gets or sets the horizontal coordinate of a point. *
		/// </summary>
		/// <overloads>
        /// Gets or sets the horizontal coordinate of a point. *
		/// </overloads>
		/// <value>
        /// A double value indicating the horizontal coordinate of a point. *
		/// </value>
		public double X	{ get { return m_X; } set { m_X = value; } }

		/// <summary>
        /// Gets or sets the vertical coordinate of a point. *
		/// </summary>
		/// <overloads>
        /// Gets or sets the vertical coordinate of a point. *
		/// </overloads>
		/// <value>
        /// A double value indicating the vertical coordinate of a point. *
		/// </value>
		public double Y	{ get { return m_Y; } set { m_Y = value; } }

		/// <summary>
        /// Offsets the X and Y coordinate values. *
		/// </summary>
		/// <param name="offsetX">
        /// Horizontal coordinate offset. *
		/// </param>
		/// <param name="offsetY">
        /// Vertical coordinate offset. *
		/// </param>
        public void Offset(double offsetX, double offsetY)
        {
            m_X += offsetX;
            m_Y += offsetY;
        }

        #endregion // Public methods

        #region Internal methods

	    /// <summary>
		/// Returns the distance between a point and the location of the upper left-hand corner of the coordinate space. *
		/// </summary>
		/// <returns>
        /// Double length of the vector, defined by the point location. *
		/// </returns>
        /// <remarks>
        /// <para>Use this property to calculate the distance between two points. Call the Offset method to change the object's location to a new origin, and then read the Magnitude property.</para>
        /// </remarks>
		internal double Magnitude
        {
            get { return System.Math.Sqrt(m_X * m_X + m_Y * m_Y); }
        }

        #endregion // Internal methods
		// Structure that defines an ImGear coordinate. Structure size of 2 fields
		private double m_X;		// Horizontal coordinate of a point. 
		private double m_Y;		// Vertical coordinate of a point. 
	}

	/// <summary>
	/// Defines a structure that stores information about a rectangle. *
	/// </summary>
	/// <remarks>
    /// This structure identifies a rectangular area of space via the coordinates of the upper left-hand and bottom right-hand corners of the rectangle.
	/// </remarks>
    public struct ImGearRectangle : IImGearRectangle, IImGearShape, System.ComponentModel.INotifyPropertyChanged
	{
        #region Events

        /// <summary>
        /// Event that occurs when a property in an IImGearRectangle structure changes. *
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

	    /// <summary>
	    /// A helper method for a property change notification.
	    /// </summary>
	    /// <param name="propertyName">
	    /// A string containing the name of the property. *
	    /// </param>
	    private void OnPropertyChanged(String propertyName)
	    {
	        // Check there is event to send
	        if (PropertyChanged != null)
	        {
	            // The event is raised with a boxed copy of this struct as the sender, so changes
	            // made through the sender do not reach the original.
	            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
	        }
	    }
	    #endregion  // Events
        #region Constructors

        /// <summary>
        /// Constructs a new object of the ImGearRect type from the specified area. *
        /// </summary>
        /// <param name="width">
        /// Rectangle width. *
        /// </param>
        /// <param name="height">
        /// Rectangle height. *
        /// </param>
        public ImGearRectangle(int width, int height)
        {
            // Initialize all rectangle points to zero
            m_Left = m_Top = 0;

            // Calculate final point coordinates
            m_Right = width - 1;
            // Right and Bottom are inclusive. For example, width 10 gives Left 0 and Right 9. A
            // width of 0 gives Right -1, which is the empty form.
            m_Bottom = height - 1;

            // Null (default) change notification
            PropertyChanged = null;
        }


        /// <summary>
        /// Constructs a new object of the ImGearRect type from the specified area. *
        /// </summary>
        /// <param name="left">
        /// x cordinate of start point. *
        /// </param>
        /// <param name="top">
        /// y cordinate of start point. *
        /// </param>
        /// <param name="width">
        /// Rectangle width. *
        /// </param>
        /// <param name="height">
        /// Rectangle height. *
        /// </param>
        public ImGearRectangle(int left, int top, int width, int height)
        {
            // Copy initial rectangle points
            m_Left = left;
            // Calculate final point coordinates
            m_Right = m_Left + width - 1;

            // Copy initial rectangle points
            m_Top = top;
            // Calculate final point coordinates
            m_Bottom = m_Top + height - 1;

            // Null (default) change notification
            PropertyChanged = null;
        }


        /// <summary>
        /// Constructs a new object of the ImGearRect type from the specified structure. *
        /// </summary>
        /// <param name="rect">
        /// Rectangle structure. *
        /// </param>
        public ImGearRectangle(IImGearRectangle rect)
        {
            // Copy initial rectangle points
            m_Left = rect.Left;
            // Calculate final point coordinates
            m_Right = m_Left + rect.Width - 1;

            // Copy initial rectangle points
            m_Top = rect.Top;
            // Calculate final point coordinates
            m_Bottom = m_Top + rect.Height - 1;

            // Null (default) change notification
            PropertyChanged = null;
        }


        /// <summary>
        /// Constructs a new object of the ImGearRect type from their respective IImGearPoint interfaces. *
        /// </summary>
        /// <param name="leftTop">
        /// a IImGearPoint interface to start point. *
        /// </param>
        /// <param name="rightBottom">
        /// a IImGearPoint interface to end point. *
        /// </param>
        public ImGearRectangle(IImGearPoint leftTop, IImGearPoint rightBottom)
        {
            // Calculate & set final point coordinates
            int left =		System.Math.Min(leftTop.X, rightBottom.X);
            int top	=		System.Math.Min(leftTop.Y, rightBottom.Y);
            // Both corners are included. For example, X values 2 and 5 give a width of 4, covering
            // 2 to 5, whichever corner is given first.
            int width =		System.Math.Abs(leftTop.X - rightBottom.X) + 1;
            int height =	System.Math.Abs(leftTop.Y - rightBottom.Y) + 1;
            m_Right	= (m_Left = left) + width - 1;
            m_Bottom = (m_Top = top) + height - 1;

            // Null (default) change notification
            PropertyChanged = null;
        }


        #endregion  // Constructors

		#region Public methods

        /// <summary>
		/// Moves the coordinates of a rectangle back by the specified number of units. *
		/// </summary>
		/// <param name="offsetX">
        /// Number of units to subtract from the horizontal rectangle coordinates. *
		/// </param>
		/// <param name="offsetY">
        /// Number of units to subtract from the vertical rectangle coordinates. *
		/// </param>
        public void Offset(int offsetX, int offsetY)
        {
            // Subtracting moves the rectangle toward the origin. For example, an offset of (3,0)
            // moves Left from 10 to 7. No change notification is raised.
            m_Left -= offsetX;
            m_Top -= offsetY;
            m_Right -= offsetX;
            m_Bottom -= offsetY;
        }

	    /// <summary>
		/// Converts a array of rectangles into a rectangle combining two rectangles. *
		/// </summary>
		/// <param name="rect">
        /// An objects that implements IImGearRectangle interface. This represents the second rectangle to combine. *
		/// </param>
		/// <returns>
        /// This is a true if the objects intersected; otherwise, false. *
		/// </returns>
		public Boolean Intersect(IImGearRectangle rect)
        {
            // This changes the rectangle in place. If the ranges do not overlap, Right ends up
            // below Left by 2 or more, the rectangle fails IsWellFormed, and it is reset to the
            // empty form.
            m_Left = System.Math.Max(m_Left, rect.Left);
            m_Top = System.Math.Max(m_Top, rect.Top);
            m_Right = System.Math.Min(m_Right, rect.Right);
            m_Bottom = System.Math.Min(m_Bottom, rect.Bottom);

            // Touching rectangles are not emptied. When Right is exactly one less than Left, the
            // width is 0, which is well formed and empty, and the return value is false.
            if (!IsWellFormed()) Empty();

            return !IsEmpty();
        }

	    /// <summary>
		/// Extends this rectangle so that it also covers another rectangle. *
		/// </summary>
		/// <param name="rect">
        /// An object that implements IImGearRectangle interface. This represents the rectangle to add. *
		/// </param>
		/// <returns>
        /// This is a true if the resulting rectangle is not empty; otherwise, false. *
		/// </returns>
		public Boolean Union(IImGearRectangle rect)
        {
            // The result is the bounding box, which can include area covered by neither rectangle.
            // An empty input still adds its coordinates.
            m_Left = System.Math.Min(m_Left, rect.Left);
            m_Top = System.Math.Min(m_Top, rect.Top);
            m_Right = System.Math.Max(m_Right, rect.Right);
            m_Bottom = System.Math.Max(m_Bottom, rect.Bottom);

            if (!IsWellFormed()) Empty();

            return !IsEmpty();
        }

        /// <summary>
		/// Determines if a rectangle contains another rectangle. *
		/// </summary>
		/// <param name="point">
        /// An object that implements IImGearPoint interface. This represents the rectangle to contained. *
		/// </param>
		/// <returns>
        /// This is a true if the rectangle contains the substitute; otherwise, false. *
		/// </returns>
		public Boolean Contains(IImGearPoint point)
		{
			// Now check point
			if (point.X >= Left && point.X <= Right && point.Y >= Top && point.Y <= Bottom)
				return true;

			// Point is not inside this
			return false;
		}

	    /// <summary>
		/// Increases the size of the rectangle within a point. *
		/// </summary>
		/// <param name="point">
        /// An object that implements IImGearPoint interface. This represents the point to join. *
		/// </param>
		public void Join(IImGearPoint point)
		{
			// Adjust rectangle coordinates
			if(point.X < Left)
				Left = point.X;
			else if(point.X > Right)
				Right = point.X;

			// X and Y are handled separately. Within each axis only one side can move, because a
			// point cannot be both left of Left and right of Right in a well-formed rectangle.
			if(point.Y < Top)
				Top = point.Y;
			else if(point.Y > Bottom)
				Bottom = point.Y;
		}

	    /// <summary>
		/// Copies the value of one rectangle to an other. *
		/// </summary>
		/// <param name="rect">
        /// An object that implements IImGearRectangle interface. This represents the source rectangle. *
		/// </param>
		public void CopyFrom(IImGearRectangle rect)
		{
			// Each setter raises PropertyChanged only when its value actually changes, so this can
			// raise up to four notifications.
			Left = rect.Left;
			Top = rect.Top;
			Right = rect.Right;
			Bottom = rect.Bottom;
		}

		#endregion // Public methods

	    /// <summary>
		/// Gets or sets the x Left-coordinate of the rectangle. *
		/// </summary>
		/// <overloads>
        /// Gets or sets the x Left-coordinate of the rectangle. *
		/// </overloads>
		/// <value>
        /// A integer value representing the x Left-coordinate of the rectangle. *
		/// </value>
		public Int32 Left
		{
			get { return m_Left; }
            // Only changed values raise a notification. Setting the same value is silent.
            set { if (m_Left != value) { m_Left = value; OnPropertyChanged(Resources.ResourceStrings.MF()); } }
		}

		/// <summary>
		/// Gets or sets the y Top-coordinate of the rectangle. *
		/// </summary>
		/// <overloads>
        /// Gets or sets the y Top-coordinate of the rectangle. *
		/// </overloads>
		/// <value>
        /// A integer value representing the y Top-coordinate of the rectangle. *
		/// </value>
		public Int32 Top
		{
            get { return m_Top; }
            set { if (m_Top != value) { m_Top = value; OnPropertyChanged(Resources.ResourceStrings.Mf()); } }
		}

		/// <summary>
		/// Gets or sets the x Right-coordinate of the rectangle. *
		/// </summary>
		/// <overloads>
        /// Gets or sets the x Right-coordinate of the rectangle. *
		/// </overloads>
		/// <value>
        /// A integer value representing the x Right-coordinate of the rectangle. *
		/// </value>
		public Int32 Right
		{
            get { return m_Right; }
            set { if (m_Right != value) { m_Right = value; OnPropertyChanged(Resources.ResourceStrings.MG()); } }
		}

		/// <summary>
        /// Gets or sets the y Bottom-coordinate of the rectangle. *
		/// </summary>
		/// <overloads>
        /// Gets or sets the y Bottom-coordinate of the rectangle. *
		/// </overloads>
		/// <value>
        /// A integer value representing the y Bottom-coordinate of the rectangle. *
		/// </value>
		public Int32 Bottom
		{
            get { return m_Bottom; }
            set { if (m_Bottom != value) { m_Bottom = value; OnPropertyChanged(Resources.ResourceStrings.Mg()); } }
		}

        /// <summary>
        /// Gets the width, in pixels, of this rectangle.
        /// </summary>
        /// <overloads>
        /// Gets the width, in pixels, of this rectangle. *
        /// </overloads>
        /// <value>
        /// The width, in pixels, of this rectangle.
        /// </value>
        /// <remarks>The width of a rectangle is calculated by subtracting the Right coordinate from the Left coordinate and adding 1.</remarks>
        public int Width { get { return m_Right - m_Left + 1; } }

	    /// <summary>
        /// Gets the height, in pixels, of this rectangle.
		/// </summary>
		/// <overloads>
        /// Gets the height, in pixels, of this rectangle. *
		/// </overloads>
		/// <value>
        /// The height, in pixels, of this rectangle. *
		/// </value>
        /// <remarks>
        /// <para>The height of a rectangle is calculated by subtracting the Bottom coordinate from the Top coordinate and adding 1.</para>
        /// </remarks>
		public int Height { get { return m_Bottom - m_Top + 1; } }

		/// <summary>
		/// The corner the rectangle starts at (Left, Top); the MPR visualizer (038) reads its areas by their two corners.
		/// </summary>
		public ImGearPoint StartPoint { get { return new ImGearPoint(m_Left, m_Top); } }

		/// <summary>
		/// The corner the rectangle ends at (Right, Bottom).
		/// </summary>
		public ImGearPoint EndPoint { get { return new ImGearPoint(m_Right, m_Bottom); } }

		/// <summary>
        /// Determines if this rectangle is well formed. *
		/// </summary>
		/// <returns>
        /// This is a true if the rectangle is well formed; otherwise, false. *
		/// </returns>
		public bool IsWellFormed() { return Width >= 0 && Height >= 0 ; }

		/// <summary>
        /// Determines if this rectangle is empty. *
		/// </summary>
		/// <returns>
        /// This is a true if the rectangle is empty; otherwise, false. *
		/// </returns>
		public bool IsEmpty() { return IsWellFormed() && (Width == 0 || Height == 0); }

		/// <summary>
        /// Initialises all four coordinates to zero. *
		/// </summary>
		public void Empty()	{ m_Left = m_Top = 0; m_Right = m_Bottom = -1; }

	    /// <summary>
		/// Extends the rectangle by incrementing its size, changes its value from the previous value. *
		/// </summary>
		/// <param name="dx">
        /// dx represents the horizontal increment. This value can be either positive or negative. *
		/// </param>
		/// <param name="dy">
        /// dy represents the vertical increment. This value can be either positive or negative. *
		/// </param>
		/// <returns>
        /// This is a true if the rectangle is not empty; otherwise, false. *
		/// </returns>
		public bool Inflate(int dx, int dy)
		{
			// A negative delta shrinks the rectangle. For example, Inflate(-5,0) on Left 0 and
			// Right 9 gives 5 and 4, a width of 0, so it returns false.
			m_Left -= dx;
			m_Top -= dy;
			m_Right += dx;
			m_Bottom += dy;

			if (!IsWellFormed()) Empty();

			return !IsEmpty();
		}

		/// <summary>
        /// Represents a rectangle object with zero size. *
		/// </summary>
        internal static readonly ImGearRectangle	OriginRectangle		= new ImGearRectangle(0, 0);

		private Int32 m_Left;
		private Int32 m_Top;
		private Int32 m_Right;
		private Int32 m_Bottom;
	}

	/// <summary>
	/// Defines a structure that stores information about a rectangle. *
	/// </summary>
    public struct ImGearRect
	{
        /// <summary>
        /// x left-coordinate of the rectangle. *
        /// </summary>
        /// <value>
        /// A nint value indicating the x coordinate of the left edge of the rectangular area. *
        /// </value>
        public nint Left
        {
            get { return m_Left; }
            set { m_Left = value; }
        }

        /// <summary>
        /// y top-coordinate of the rectangle. *
        /// </summary>
        /// <value>
        /// A nint value indicating the y coordinate of the top edge of the rectangular area. *
        /// </value>
        public nint Top
        {
            get { return m_Top; }
            set { m_Top = value; }
        }

        /// <summary>
        /// x right-coordinate of the rectangle. *
        /// </summary>
        /// <value>
        /// A nint value indicating the x coordinate of the right edge of the rectangular area. *
        /// </value>
        public nint Right
        {
            get { return m_Right; }
            set { m_Right = value; }
        }

        /// <summary>
        /// y bottom-coordinate of the rectangle. *
        /// </summary>
        /// <value>
        /// A nint value indicating the y coordinate of the bottom edge of the rectangular area. *
        /// </value>
        public nint Bottom
        {
            get { return m_Bottom; }
            set { m_Bottom = value; }
        }

        private nint m_Left;
        private nint m_Top;
        private nint m_Right;
        private nint m_Bottom;
	}

	/// <summary>
	/// Defines a structure that stores information about a rectangle. *
	/// </summary>
	/// <remarks>
    /// This structure identifies a double rectangular area of space via the coordinates of the upper left-hand and bottom right-hand corners of the rectangle.
	/// </remarks>
    public struct ImGearDoubleRectangle : IImGearDoubleRectangle, IImGearShape
	{
        #region Constructors

        /// <summary>
        /// Constructs a new object of the ImGearDoubleRect type from the specified area. *
        /// </summary>
        /// <param name="width">
        /// Rectangle width. *
        /// </param>
        /// <param name="height">
        /// Rectangle height. *
        /// </param>
        public ImGearDoubleRectangle(double width, double height)
        {
            // Initialize all rectangle points to zero
            m_Left = m_Top = 0;

            // Calculate final point coordinates
            m_Right = width - 1;
            // The edges use the same inclusive formula as the integer rectangle, where a width of
            // w gives Right = Left + w - 1, even though the values are doubles.
            m_Bottom = height - 1;
        }


        /// <summary>
        /// Constructs a new object of the ImGearDoubleRect type from the specified area. *
        /// </summary>
        /// <param name="left">
        /// x cordinate of start point. *
        /// </param>
        /// <param name="top">
        /// y cordinate of start point. *
        /// </param>
        /// <param name="width">
        /// Rectangle width. *
        /// </param>
        /// <param name="height">
        /// Rectangle height. *
        /// </param>
        public ImGearDoubleRectangle(double left, double top, double width, double height)
        {

            // Copy initial rectangle points
            m_Left = left;
            // Calculate final point coordinates
            m_Right = m_Left + width - 1;

            // Copy initial rectangle points
            m_Top = top;
            // Calculate final point coordinates
            m_Bottom = m_Top + height - 1;
        }


        /// <summary>
        /// Constructs a new object of the ImGearDoubleRect type from the specified structure. *
        /// </summary>
        /// <param name="rect">
        /// Rectangle structure. *
        /// </param>
        public ImGearDoubleRectangle(IImGearDoubleRectangle rect)
        {
            // Copy initial rectangle points
            m_Left = rect.Left;
            // Calculate final point coordinates
            m_Right = m_Left + rect.Width - 1;

            // Copy initial rectangle points
            m_Top = rect.Top;
            // Calculate final point coordinates
            m_Bottom = m_Top + rect.Height - 1;
        }

        #endregion  // Constructors

		#region Public methods

	    /// <summary>
	    /// Gets or sets the x Left-coordinate of the rectangle in inches. *
	    /// </summary>
	    /// <overloads>
        /// Gets or sets the x Left-coordinate of the rectangle in inches. *
	    /// </overloads>
	    /// <value>
	    /// A double float value representing the x Left-coordinate of the rectangle in inches. *
	    /// </value>
	    public double Left
	    {
	        get { return m_Left; }
            set { m_Left = value; }
	    }

	    /// <summary>
	    /// Gets or sets the y Top-coordinate of the rectangle in inches. *
	    /// </summary>
	    /// <overloads>
        /// Gets or sets the y Top-coordinate of the rectangle in inches. *
	    /// </overloads>
	    /// <value>
	    /// A double value representing the y Top-coordinate of the rectangle in inches. *
	    /// </value>
	    public double Top
	    {
            get { return m_Top; }
            set { m_Top = value; }
	    }

	    /// <summary>
	    /// Gets or sets the x Right-coordinate of the rectangle in inches. *
	    /// </summary>
	    /// <overloads>
        /// Gets or sets the x Right-coordinate of the rectangle in inches. *
	    /// </overloads>
	    /// <value>
	    /// A double value representing the x Right-coordinate of the rectangle in inches. *
	    /// </value>
	    public double Right
	    {
            get { return m_Right; }
            set { m_Right = value; }
	    }

	    /// <summary>
        /// Gets or sets the y Bottom-coordinate of the rectangle in inches. *
	    /// </summary>
	    /// <overloads>
        /// Gets or sets the y Bottom-coordinate of the rectangle in inches. *
	    /// </overloads>
	    /// <value>
	    /// A double value representing the y Bottom-coordinate of the rectangle in inches. *
	    /// </value>
	    public double Bottom
	    {
            get { return m_Bottom; }
            set { m_Bottom = value; }
	    }

	    /// <summary>
	    /// Gets the width, in inches, of this rectangle. *
	    /// </summary>
	    /// <overloads>
	    /// Gets the width, in inchess, of this rectangle. *
	    /// </overloads>
	    /// <value>
	    /// The width, in inches, of this rectangle. *
	    /// </value>
	    /// <remarks>
        /// <para>The width of a rectangle is calculated by subtracting the Right coordinate from the Left coordinate and adding 1.</para>
	    /// </remarks>
        public double Width { get { return m_Right - m_Left + 1; } }

	    /// <summary>
        /// Gets the height, in inches, of this rectangle. *
	    /// </summary>
	    /// <overloads>
        /// Gets the height, in inches, of this rectangle. *
	    /// </overloads>
	    /// <value>
        /// The height, in inches, of this rectangle. *
	    /// </value>
        /// <remarks>
        /// <para>The height of a rectangle is calculated by subtracting the Bottom coordinate from the Top coordinate and adding 1.</para>
        /// </remarks>
	    public double Height { get { return m_Bottom - m_Top + 1; } }

	    /// <summary>
	    /// Determines if this rectangle is well formed. *
	    /// </summary>
	    /// <returns>
	    /// This is a true if the rectangle is well formed; otherwise, false. *
	    /// </returns>
	    public bool IsWellFormed() { return Width >= 0 && Height >= 0 ; }

	    /// <summary>
	    /// Determines if this rectangle is empty. *
	    /// </summary>
	    /// <returns>
	    /// This is a true if the rectangle is empty; otherwise, false. *
	    /// </returns>
	    public bool IsEmpty() { return IsWellFormed() && (Width == 0 || Height == 0); }

	    /// <summary>
        /// Initialises all four coordinates to zero. *
	    /// </summary>
	    public void Empty()	{ m_Left = m_Top = 0; m_Right = m_Bottom = -1; }

	    /// <summary>
		/// Moves the coordinates of a rectangle back by the specified number of units. *
		/// </summary>
		/// <param name="offsetX">
        /// Number of units to subtract from the horizontal rectangle coordinates. *
		/// </param>
        /// <param name="offsetY">
        /// Number of units to subtract from the vertical rectangle coordinates. *
        /// </param>
        public void Offset(double offsetX, double offsetY)
        {
            m_Left -= offsetX;
            m_Top -= offsetY;
            m_Right -= offsetX;
            m_Bottom -= offsetY;
        }

        /// <summary>
		/// Converts a array of rectangles into a rectangle combining two rectangles. *
		/// </summary>
		/// <param name="rect">
        /// An objects that implements IImGearDoubleRectangle interface. This represents the second rectangle to combine. *
		/// </param>
		/// <returns>
        /// This is a true if the objects intersected; otherwise, false. *
		/// </returns>
		public Boolean Intersect(IImGearDoubleRectangle rect)
        {
            m_Left = System.Math.Max(m_Left, rect.Left);
            m_Top = System.Math.Max(m_Top, rect.Top);
            m_Right = System.Math.Min(m_Right, rect.Right);
            m_Bottom = System.Math.Min(m_Bottom, rect.Bottom);

            if (!IsWellFormed()) Empty();

            return !IsEmpty();
        }

	    /// <summary>
		/// Copies the value of one rectangle to an other. *
		/// </summary>
		/// <param name="rect">
        /// An object that implements IImGearDoubleRectangle interface. This represents the source rectangle. *
		/// </param>
		public void CopyFrom(IImGearDoubleRectangle rect)
		{
			Left = rect.Left;
			Top = rect.Top;
			Right = rect.Right;
			Bottom = rect.Bottom;
		}

		#endregion // Public methods

		private double m_Left;
		private double m_Top;
		private double m_Right;
		private double m_Bottom;
	}

	/// <summary>
	/// Defines an ellipse shape
	/// </summary>
    public struct ImGearEllipse : IImGearEllipse, IImGearShape
	{
        /// <summary>An ellipse inscribed in the box of the two corners.</summary>
        public ImGearEllipse(ImGearPoint leftTop, ImGearPoint rightBottom)
        {
            m_LeftTop = leftTop;
            m_RightBottom = rightBottom;
        }

        public ImGearPoint LeftTop { get { return m_LeftTop; } set { m_LeftTop = value; } }
        public ImGearPoint RightBottom { get { return m_RightBottom; } set { m_RightBottom = value; } }

        private ImGearPoint m_LeftTop;
        private ImGearPoint m_RightBottom;
	}

	/// <summary>
	/// Defines a rounded rectangle shape
	/// </summary>
    public struct ImGearRoundedRectangle : IImGearRoundedRectangle, IImGearShape
	{
        public ImGearPoint LeftTop { get { return m_LeftTop; } set { m_LeftTop = value; } }
        public ImGearPoint RightBottom { get { return m_RightBottom; } set { m_RightBottom = value; } }
        public Int32 Radius
        {
            get
            {
                // The corners may be stored in either order, so the width and height are taken as
                // absolute differences. The stored value stays the same, and only the value
                // returned is clamped.
                int width = m_LeftTop.X - m_RightBottom.X;
                int height = m_LeftTop.Y - m_RightBottom.Y;
                int rad = m_Radius;
                // explicitly check that width and height are positive
                // rectangles may be specified as (right, bottom), (left, top) etc.
                if (width < 0) width = -width;
                if (height < 0) height = -height;
                // The radius is clamped to half the smaller side. For example, with a stored
                // radius of 20 on a 30 by 10 box, the result is 5.
                if (rad > width / 2) rad = width / 2;
                if (rad > height / 2) rad = height / 2;
                return rad;
            }
            set { m_Radius = value; }
        }

        private ImGearPoint m_LeftTop;
        private ImGearPoint m_RightBottom;
        private Int32 m_Radius;
	}

	/// <summary>
	/// Two overlapping ellipses of the same size
	/// </summary>
	/// <remarks>
	/// <para>This shape is used in OCR zoning</para>
	/// </remarks>
    public struct ImGearBinocular : IImGearBinocular, IImGearShape
	{
        public ImGearPoint LeftTop { get { return m_LeftTop; } set { m_LeftTop = value; } }
        public ImGearPoint RightBottom { get { return m_RightBottom; } set { m_RightBottom = value; } }
        public Int32 Distance { get { return m_Distance; } set { m_Distance = value; } }

        private ImGearPoint m_LeftTop;
        private ImGearPoint m_RightBottom;
        private Int32 m_Distance;
	}

	/// <summary>
	/// Polygon
	/// </summary>
    public class ImGearPolygon : IImGearShape
	{
        /// <summary>Points of polygon</summary>
        public ImGearPoint[] Points;
	}
}
