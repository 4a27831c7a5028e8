using System;
using ImageGear.Core;
using System.Reflection;
using System.Collections.ObjectModel;
using ImageGear.Display;
using System.Drawing;

namespace ImageGear.ART
{
    /// <summary>
    /// Represents the arrow mark.
    /// </summary>
    /// <remarks>
    /// <para> An arrow is a mark that draws an arrow with a given head type from one, predetermined, point to another
    /// with a given line thickness and line color. An arrow can be of few different types, it may contain a pointer 
    /// pointer, a triangle or another type of arrow head. In addition, the shaders of the arrow can be set to HighLighter
    /// to make an impression that the arrow is highlighting the image.</para>
    /// <para>An arrow is defined by two points. Note, that there is no limitation to the length of an arrow, or on the 
    /// way it is oienteed: the line can be horizontal, vertical, or slanted. It can start somewhere in the left 
    /// top corner and end in the right bottom corner or start in the bottom right corner and draw to the top left 
    /// corner, or any other way, so the starting point and the ending point do not need to be in any particular 
    /// order.</para>
    /// </remarks>

    public class ImGearARTArrow : ImGearARTMark
    {
        #region Constructor

        /// <summary>
        /// Constructor. Constructs the ImGearARTArrow object which is an arrow based on the given A.MC object.
        /// </summary>
        /// <param name="annoObjInfo">Given A.MC object.</param>

        internal ImGearARTArrow(ImGearARTMarkInfo annoObjInfo)
        {

            m_oLine= new ImGearARTLine(annoObjInfo);
			m_oLine.StartHeadType = ImGearARTLineHeadType.POINTER;

            bool bTypeSet = false;
			foreach (A.NamedBlock arr in annoObjInfo.DB)
			{
				A.ArrowBlock obj = arr.B as A.ArrowBlock ;
				if (null != obj )
				{
					if (System.Enum.IsDefined(typeof(ImGearARTLineHeadType), obj.J))
					{
						m_oLine.StartHeadType = (ImGearARTLineHeadType)obj.J;
                        bTypeSet = true;
					}
					// Only the first arrow block is looked at, whether or not its value is valid.
					break;
				}
			}

            if (IsLegacyAppearanceModeEnabled)
            {
                // In legacy mode, data without a valid head type falls back to a solid head
                // instead of a pointer.
                if (false == bTypeSet)
                {
                    m_oLine.StartHeadType = ImGearARTLineHeadType.SOLID;
                }

                m_oLine.CapStyle = ImGearARTCapStyle.Round;
            }
        }

        /// <summary>
        /// Constructs an arrow object containing all the required internal data.
        /// </summary>
        /// <param name="startPoint">The start point of the base line of the arrow.</param>
        /// <param name="endPoint">The end point of the base line of the arrow.</param>
        /// <param name="color">The color of the base line of the arrow.</param>

        public ImGearARTArrow(ImGearPoint startPoint, ImGearPoint endPoint, IImGearRGBQuad color)
        {
            m_oLine = new ImGearARTLine(startPoint, endPoint, color);
            m_oLine.StartHeadType = ImGearARTLineHeadType.POINTER;
			if (IsLegacyAppearanceModeEnabled)
			{
                m_oLine.CapStyle = ImGearARTCapStyle.Round;
			}
        }

        /// <summary>
        /// Constructs an arrow object containing all the required internal data.
        /// </summary>
        /// <param name="startPoint">The start point of the base line of the arrow.</param>
        /// <param name="endPoint">The end point of the base line of the arrow.</param>
        /// <param name="color">The color of the base line.</param>
        /// <param name="width">Width of the base line.</param>
        /// <param name="isHighlighted">Value determining whether to highlights the mark or not.</param>

        public ImGearARTArrow(ImGearPoint startPoint, ImGearPoint endPoint, IImGearRGBQuad color, int width, bool isHighlighted)
        {
			int    iOpacity;
			
			if (isHighlighted)
			{
				if (IsLegacyAppearanceModeEnabled)
				{
					iOpacity = 255;
				}
				else
				{
					iOpacity = A.MC.FB;
				}
			}
            else
            {
                iOpacity = 255;
            }

            m_oLine = new ImGearARTLine(startPoint, endPoint, color, ImGearARTPenStyle.SOLID, width, iOpacity);
			m_oLine.StartHeadType = ImGearARTLineHeadType.POINTER;
			if (IsLegacyAppearanceModeEnabled)
			{
				m_oLine.IsHighlighter = isHighlighted;
                m_oLine.CapStyle = ImGearARTCapStyle.Round;
			}
            
        }

        /// <summary>
        /// Constructs an arrow object containing all the required internal data.
        /// </summary>
        /// <param name="startPoint">The start point of the base line of the arrow.</param>
        /// <param name="endPoint">The end point of the base line of the arrow.</param>
        /// <param name="color">The color of the base line.</param>
        /// <param name="width">Width of the base line.</param>
        /// <param name="isHighlighted">Value determining whether to highlights the mark or not.</param>
        /// <param name="headType">Head type.</param>
        /// <param name="headAngle">Head angle.</param>
        /// <param name="headLength">Head length.</param>

        public ImGearARTArrow(ImGearPoint startPoint, ImGearPoint endPoint, IImGearRGBQuad color, int width, bool isHighlighted, ImGearARTLineHeadType headType, int headAngle, int headLength)
        {
			int    iOpacity;
			
			if (isHighlighted && (!IsLegacyAppearanceModeEnabled))
			{
				iOpacity = A.MC.FB;
			}
            else
            {
                iOpacity = 255;
            }

            m_oLine = new ImGearARTLine(startPoint, endPoint, color, ImGearARTPenStyle.SOLID, width, iOpacity, color, headType, headAngle, headLength, ImGearARTLineHeadType.NONE, 0, 0);
            if (IsLegacyAppearanceModeEnabled)
			{
				m_oLine.IsHighlighter = isHighlighted;
                m_oLine.CapStyle = ImGearARTCapStyle.Round;
			}
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the selection shape of the mark, which is used in selection.
        /// </summary>
        /// <value>An ImGearSelectionType enumerator representing the result of
        /// the call.</value>

        public override ImGearARTSelectionType SelectionType
        {
            get
            {
                HD(ImGearARTAccessRights.View);
                return m_oLine.SelectionType;
            }
        }

        /// <summary>
        /// Gets the read only collection of points that represent the selection path of this mark.
        /// </summary>
        /// <value>The read only collection of points that represent the selection path of this mark.</value>

        public override ReadOnlyCollection<ImGearPoint> SelectionPoints
        {
            get
            {
                HD(ImGearARTAccessRights.View);
                return m_oLine.SelectionPoints;
            }
        }

        /// <summary> This property represents application-specific data.</summary>
        /// <value>The application-specific data of the mark.</value>

        public override object UserData
        {
            get
            {
                HD(ImGearARTAccessRights.View);

                return m_oLine.UserData;
            }
            set
            {
                HD(ImGearARTAccessRights.Edit);

                // The comparison is by reference, so an equal but distinct object still counts as
                // a change.
                if (m_oLine.UserData != value)
                {
                    object old = this.UserData;
                    m_oLine.UserData = value;
                    this.OnPropertyChanged(A.DE.B(2733), old, value);
                }
            }
        }
        /// <summary> This property represents a Boolean value indicating whether the mark 
        /// is to be displayed (by a call to the <b>Display</b> method 
        /// of the ImGearARTManager class). If this property is set to <b>true</b>, the mark is displayed. 
        /// If set to <b>false</b>, the mark is not displayed. This property's value is mostly useful 
        /// for controlling the display characteristics of the mark at run time.
        /// </summary>
        /// <value>Specifies whether the annotation mark is to be displayed or not.</value>

        public override bool Visible
        {
            get
            {
                HD(ImGearARTAccessRights.View);

                return m_oLine.Visible;
            }
            set
            {
                HD(ImGearARTAccessRights.Edit);

                if (m_oLine.Visible != value)
                {
                    bool oldValue = m_oLine.Visible;
                    m_oLine.Visible = value;
                    this.OnPropertyChanged(A.DE.B(800), oldValue, value);
                }
            }
        }

        /// <summary>This method returns the type of the mark.</summary>
        /// <value>
        /// The annotation field value indicating the type of the annotation mark. 
        /// Refer to ImGearARTMarkType enumerator for list of constants.
        /// </value>

        public override ImGearARTMarkType Type
        {
            get 
            { 
                HD(ImGearARTAccessRights.View);
                return ImGearARTMarkType.ARROW;
            }
        }

        /// <summary>Represents the bounding rectangle of the mark.</summary>
        /// <value>An ImGearRectangle object representing the extents of the mark.</value>

        public override ImGearRectangle Bounds
        {
            get
            {
                HD(ImGearARTAccessRights.View);
                return m_oLine.Bounds;
            }
        }

        /// <summary>
        /// Gets or sets the point used as the start of the line that encompasses the arrow.
        /// </summary>
        /// <value>
        /// An ImGearPoint object representing the start point of the line of the
        /// arrow.
        /// </value>

        public ImGearPoint StartPoint
        {
            get
            {
                HD(ImGearARTAccessRights.View);

                return m_oLine.StartPoint;
            }
            set
            {
                HD(ImGearARTAccessRights.Resize);

                if ((m_oLine.StartPoint.X != value.X) || (m_oLine.StartPoint.Y != value.Y))
                {
                    ImGearPoint ptOld = this.m_oLine.StartPoint;

                    this.m_oLine.StartPoint = value;
                    this.OnPropertyChanged(A.DE.B(655), ptOld, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the point used as the end of the line that encompasses the arrow.
        /// </summary>
        /// <value>
        /// An ImGearPoint object representing the end point of the line of the
        /// arrow.
        /// </value>

        public ImGearPoint EndPoint
        {
            get
            {
                HD(ImGearARTAccessRights.View);

                return m_oLine.EndPoint;
            }
            set
            {
                HD(ImGearARTAccessRights.Resize);

                if ((m_oLine.EndPoint.X != value.X)
                    || (m_oLine.EndPoint.Y != value.Y))
                {
                    ImGearPoint ptOld = m_oLine.EndPoint;

                    m_oLine.EndPoint = value;
                    this.OnPropertyChanged(A.DE.B(676), ptOld, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the value defining the color of the line that encompasses the arrow.
        /// </summary>
        /// <value>
        /// An IImGearRGBQuad interface representing the color of the line of
        /// the arrow.
        /// </value>

        public IImGearRGBQuad Color
        {
            get
            {
                HD(ImGearARTAccessRights.View);

                return m_oLine.Color;
            }
            set
            {
                HD(ImGearARTAccessRights.Edit);

                // The head fill is kept equal to the line color, so a filled head always matches
                // the line.
                if (m_oLine.Color != value)
                {
                    IImGearRGBQuad oOldValue = m_oLine.Color;
                    m_oLine.Color = value;
                    m_oLine.HeadFillColor = value;

                    this.OnPropertyChanged(A.DE.B(969), oOldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the value defining the width in pixels of the line that encompasses the arrow.
        /// </summary>
        /// <value>An integer representing the width in pixels of the line of the arrow.</value>

        public int Width
        {
            get
            {
                HD(ImGearARTAccessRights.View);

                return m_oLine.Width;
            }
            set
            {
                HD(ImGearARTAccessRights.Edit);

                if (m_oLine.Width != value)
                {
                    int iOldValue = m_oLine.Width;
                    m_oLine.Width = value;

                    this.OnPropertyChanged(A.DE.B(980), iOldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the value defining whether the mark has highlighted the annotated image.
        /// </summary>
        /// <value>
        /// A Boolean value defining whether the mark has highlighted the annotated image.
        /// </value>

        public bool Highlight
        {
            // The result depends on the appearance mode at the time of reading. An arrow made in
            // one mode may read differently after the mode changes.
            get
            {
                HD(ImGearARTAccessRights.View);
				
				if (!IsLegacyAppearanceModeEnabled)
				{
                    // Any opacity below fully opaque counts as highlighted, not only the opacity
                    // that the setter uses.
                    return m_oLine.Opacity < 255;
				}
				else
				{
                    return m_oLine.IsHighlighter;
				}
            }
            set
            {
                HD(ImGearARTAccessRights.Edit);

                if (!IsLegacyAppearanceModeEnabled)
                {
                    int newValue = (value == true ? A.MC.FB : 255);
				    if (m_oLine.Opacity != newValue)
				    {
					    // The old value is taken from the opacity before the change, so the event
					    // reflects how the arrow looked before.
					    bool oldval = (m_oLine.Opacity < 255);
                        m_oLine.Opacity = newValue;
					    this.OnPropertyChanged(A.DE.B(4080), oldval, value);
				    }
				}
                else
                {
                    if (m_oLine.IsHighlighter != value)
                    {
                        bool oldval = m_oLine.IsHighlighter;
                        m_oLine.IsHighlighter = value;
                        this.OnPropertyChanged(A.DE.B(4080), oldval, value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the value determining the arrows head type.
        /// </summary>
        /// <value>Arrow head type.</value>

        public ImGearARTLineHeadType HeadType
        {
            get
            {
                HD(ImGearARTAccessRights.View);
                return m_oLine.StartHeadType;
            }
            set
            {
                HD(ImGearARTAccessRights.Edit);
                
                if (m_oLine.StartHeadType != value)
                {
                    ImGearARTLineHeadType oldValue = m_oLine.StartHeadType;
                    m_oLine.StartHeadType = value;

                    OnPropertyChanged(A.DE.B(4099), oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the value determining the arrows head angle. 
        /// </summary>
        /// <value>Arrow head angle.</value>
        /// <remarks>The head angle can only have values ranging from 0 to 90 inclusively. 
        /// Setting it to a greater value will result in an exception, wheras
        /// setting a negative value will result in an immediate change in head direction
        /// but the new value will read back as 0.</remarks>

        public int HeadAngle
        {
            get
            {
                HD(ImGearARTAccessRights.View);
                return m_oLine.StartHeadAngle;
            }
            set
            {
                HD(ImGearARTAccessRights.Edit);
                
                if (m_oLine.StartHeadAngle != value)
                {
                    int oldValue = m_oLine.StartHeadAngle;
                    m_oLine.StartHeadAngle = value;
                    OnPropertyChanged(A.DE.B(4116), oldValue, value);
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the value determining the arrows head length. 
        /// </summary>
        /// <value>Arrow head length.</value>
        /// <remarks>The head length must be greater or equal to 0. Setting it to a smaller value will
        /// result in an exception.</remarks>

        public int HeadLength
        {
            get
            {
                HD(ImGearARTAccessRights.View);
                return m_oLine.StartHeadLength;
            }
            set
            {
                HD(ImGearARTAccessRights.Edit);
                
                if (m_oLine.StartHeadLength != value)
                {
                    int oldValue = m_oLine.StartHeadLength;
                    m_oLine.StartHeadLength = value;
                    OnPropertyChanged(A.DE.B(4135), oldValue, value);
                }
            }
        }

        #endregion

        #region Methods

        internal override void WriteToXml(ImGearARTMarkInfo annoObjInfo)
        {
            // The line writes its data as an arrow, so that the record carries the arrow type. Its
            // own type is restored afterwards.
            ImGearARTMarkType oldType = m_oLine.Type;

            m_oLine.VersionInitialize(this.Type);
            m_oLine.WriteToXml(annoObjInfo);
            m_oLine.VersionInitialize(oldType);
        }

        internal override object GetState()
        {
            return (m_oLine.GetState());
        }

        internal override void Draw(A.MB rstream, System.Drawing.Graphics g)
        {
            m_oLine.Draw(rstream, g);
        }

        /// <summary>
        /// The arrow's type is fixed, so this override does nothing.
        /// </summary>
        internal override void VersionInitialize(ImGearARTMarkType markType)
        {
        }

        /// <summary>This method moves the mark by the specified offsets.</summary>
        /// <param name="offsetX">
        /// An integer containing the horizontal distance to move the mark. 
        /// Note that positive values move the mask right and negative values 
        /// move it left.
        /// </param>
        /// <param name="offsetY">
        /// An integer containing the vertical distance to move the mark. 
        /// Note that positive values move the mark down and negative 
        /// values move it up.
        /// </param>
        /// <remarks>
        /// The offsetX and offsetY parameters are relative values. 
        /// They do not provide the new x- and y-coordinates for the mask. 
        /// Instead, they provide the relative amount the mark should be 
        /// moved in the x- and y-directions.
        /// </remarks>
        public override void Move(int offsetX, int offsetY)
        {
            HD(ImGearARTAccessRights.Move);
            
            m_oLine.Move(offsetX , offsetY);

            // No events are raised for a zero move.
            if ((offsetX != 0) || (offsetY != 0))
            {
                this.OnPropertyChanged(A.DE.B(655));
                this.OnPropertyChanged(A.DE.B(676));
                this.OnMarkMoved(offsetX, offsetY);
            }
        }

        /// <summary>
        /// This member rotates the mark by the specified amount corresponding to the specified angle.
        /// </summary>
        /// <param name="center">An ImGearPoint consisting of pixel coordinates of the rotation point.</param>
        /// <param name="rotationAngle">The amount of rotation desired.</param>

        public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
        {
            m_oLine.Rotate(center, rotationAngle);
            this.OnMarkRotated(center, rotationAngle);
        }

        /// <summary>
        /// Flips the mark.
        /// </summary>
        /// <param name="center">The flipping point.</param>
        /// <param name="flipMode">The flipping mode.</param>

        public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
        {
            m_oLine.Flip(center, flipMode);
            this.OnMarkFlipped(center, flipMode);
        }

        /// <summary>Resizes the mark.</summary>
        /// <param name="scaleX">A double specifying the horizontal scaling factor.</param>
        /// <param name="scaleY">A double specifying the vertical scaling factor.</param>

        public override void Scale(double scaleX, double scaleY)
        {
            // The scale goes through the property setters, so each changed value raises its own
            // event. The state taken before the change decides whether it is restored afterwards.
            bool f = this.AD();
            StartPoint = ImGearARTMark.MD(m_oLine.StartPoint, scaleX, scaleY);
            EndPoint = ImGearARTMark.MD(m_oLine.EndPoint, scaleX, scaleY);
            // Only the head length is scaled. The head angle stays the same.
            HeadLength = ImGearARTMark.OD(m_oLine.StartHeadLength, scaleX, scaleY);
            Width = ImGearARTMark.OD(m_oLine.Width, scaleX, scaleY);

            if (f)
            {
                BD();
            }
            this.OnMarkScaled(scaleX, scaleY);
        }

        public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
        {
            return m_oLine.GetRenderBounds(pageDisplay);
        }

        internal override void ResetState()
        {
            m_oLine.ResetState();
        }

        internal override void ApplyState(A.NB oSettings)
        {
            m_oLine.ApplyState(oSettings);
        }

        #endregion

        #region Member Variables

		internal ImGearARTLine m_oLine;

		/// <summary>The current-version mark this legacy arrow stands for (FromLegacyMark): its line.</summary>
		internal ImGearARTLine ConvertedMark { get { return m_oLine; } }

        #endregion
    }
}
