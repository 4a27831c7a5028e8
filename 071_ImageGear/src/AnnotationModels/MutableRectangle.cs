using System;

using ImageGear.Core;

namespace AnnotationModels
{
    /// <summary>
	/// Defines a class that stores information about a rectangle. This 
	/// class is like <see cref="ImGearRectangle"/>, but it is a reference type.
	/// </summary>
    internal class MutableRectangle : IImGearRectangle, IImGearShape, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String propertyName)
        {
            // Check if there is event to send
            if (PropertyChanged != null) PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #region Public constructors

        /// <summary>
        /// Constructs a new object of the ImGearRect type from the specified area. *
        /// </summary>
        public MutableRectangle()
        {
            // Save the rectangle parameters
            int width = 0;
            // The default constructor produces the empty form: Left and Top are 0, Right and
            // Bottom are -1, and the width is 0.
            int height = 0;

            // Initialize all rectangle points to 0
            m_Left = m_Top = 0;

            // Calculate final point coordinates
            m_Right = width - 1;
            m_Bottom = height - 1;
        }

        /// <summary>
        /// Constructs a new object of the ImGearRect type from the specified area. *
        /// </summary>
        /// <param name="width">
        /// Rectangle width. *
        /// </param>
        /// <param name="height">
        /// Rectangle height. *
        /// </param>
        public MutableRectangle(int width, int height)
        {
            // Initialize all rectangle points to 0
            m_Left = m_Top = 0;

            // Calculate final point coordinates
            m_Right = width - 1;
            m_Bottom = height - 1;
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
        public MutableRectangle(int left, int top, int width, int height)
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
        /// Constructs a new object of the ImGearRect type from the specified structure. *
        /// </summary>
        /// <param name="rect">
        /// Rectangle structure. *
        /// </param>
        public MutableRectangle(IImGearRectangle rect)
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


        /// <summary>
        /// Constructs a new object of the ImGearRect type from their respective IImGearPoint interfaces. *
        /// </summary>
        /// <param name="leftTop">
        /// a IImGearPoint interface to start point. *
        /// </param>
        /// <param name="rightBottom">
        /// a IImGearPoint interface to end point. *
        /// </param>
        public MutableRectangle(IImGearPoint leftTop, IImGearPoint rightBottom)
        {
            // Calculate & set final point coordinates
            int left = System.Math.Min(leftTop.X, rightBottom.X);
            int top = System.Math.Min(leftTop.Y, rightBottom.Y);
            int width = System.Math.Abs(leftTop.X - rightBottom.X) + 1;
            int height = System.Math.Abs(leftTop.Y - rightBottom.Y) + 1;
            // Both corners are included, and the corner order does not matter. For example, (5,7)
            // and (2,3) give Left 2, Top 3, Right 5 and Bottom 7.
            m_Right = (m_Left = left) + width - 1;
            m_Bottom = (m_Top = top) + height - 1;
        }

        #endregion  // Constructors

        #region Public methods

        #region Public Properties

        public Int32 Left
        {
            get { return m_Left; }
            set
            {
                if (m_Left != value)
                {
                    m_Left = value;
                    this.OnPropertyChanged(Resources.ResourceStrings.MF());
                }
            }
        }

        public Int32 Top
        {
            get { return m_Top; }
            set
            {
                if (m_Top != value)
                {
                    m_Top = value;
                    this.OnPropertyChanged(Resources.ResourceStrings.Mf());
                }
            }
        }

        public Int32 Right
        {
            get { return m_Right; }
            set
            {
                if (m_Right != value)
                {
                    m_Right = value;
                    this.OnPropertyChanged(Resources.ResourceStrings.MG());
                }
            }
        }

        public Int32 Bottom
        {
            get { return m_Bottom; }
            set
            {
                if (m_Bottom != value)
                {
                    m_Bottom = value;
                    this.OnPropertyChanged(Resources.ResourceStrings.Mg());
                }
            }
        }

        public int Width { get { return m_Right - m_Left + 1; } }

        public int Height { get { return m_Bottom - m_Top + 1; } }

        #endregion // Public Properties

        #region Public methods

        /// <summary>
        /// Verifies that all components (width, height) are non-negative. *
        /// </summary>
        /// <returns>
        /// true if all components are non-negative *
        /// </returns>
        public Boolean IsWellFormed() { return (Width >= 0) && (Height >= 0); }

        /// <summary>
        /// Determines if this rectangle is empty. *
        /// </summary>
        /// <returns>
        /// This is a true if the rectangle is empty; otherwise, false. *
        /// </returns>
        public Boolean IsEmpty() { return this.IsWellFormed() && ((Width == 0) || (Height == 0)); }

        /// <summary>
        /// Initialises all four coordinates to zero. *
        /// </summary>
        public void Empty() { m_Left = m_Top = 0; m_Right = m_Bottom = -1; }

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
            // Subtracting moves the rectangle toward the origin. These writes go straight to the
            // fields, so no PropertyChanged is raised.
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
            // Writes the fields directly without notification. Rectangles that do not overlap are
            // reset to the empty form, and the method then returns false.
            m_Left = System.Math.Max(m_Left, rect.Left);
            m_Top = System.Math.Max(m_Top, rect.Top);
            m_Right = System.Math.Min(m_Right, rect.Right);
            m_Bottom = System.Math.Min(m_Bottom, rect.Bottom);

            if (this.IsWellFormed() == false) Empty();

            return this.IsEmpty() == false;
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
            // Now check the point
            if (((point.X >= m_Left) && (point.X <= m_Right)) &&
                ((point.Y >= m_Top) && (point.Y <= m_Bottom))) return true;

            // Point is not inside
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

			// Goes through the property setters, so each edge that moves raises its own
			// notification.
			if(point.Y < Top)
				Top = point.Y;
			else if(point.Y > Bottom)
				Bottom = point.Y;
        }

        /// <summary>
        /// Copies the value of one rectangle to another. *
        /// </summary>
        /// <param name="rect">
        /// An object that implements IImGearRectangle interface. This represents the source rectangle. *
        /// </param>
        public void CopyFrom(IImGearRectangle rect)
        {
            Left = rect.Left;
            Top = rect.Top;
            Right = rect.Right;
            Bottom = rect.Bottom;
        }

        #endregion // Public methods

        #endregion // Public methods

        // Zero-size rectangle
        internal static readonly ImGearRectangle	ZeroRectangle	= new ImGearRectangle(0, 0);

        private Int32 m_Left;
        private Int32 m_Top;
        private Int32 m_Right;
        private Int32 m_Bottom;
    }
}
