using System;
using ImageGear.ART.XML;
using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.ART
{
	/// <summary>
	/// Represents a hot spot mark,  which is a solid rectangular area used to cover a sensitive piece of 
	/// information in an image so that it cannot be viewed easily.
	/// </summary>
	/// <remarks>
	/// <para>
	/// ImGearARTHotSpot interacts with the display in edit mode in the following way:
	/// <list type="bullet">
	/// <item><description><para>The hot spot can be moved by clicking and dragging. The drag selection
	/// indicator is the bounding rectangle of the mark.</para></description></item>
	/// </list> 
	/// </para>
	/// <para>
	/// ImGearARTHotSpot is a mark that requires a holder possessing a mark set, such as <see cref="ImGearARTOverlay"/>.
	/// </para>
	/// </remarks>
	public class ImGearARTHotSpot : ImGearARTMark
	{
		/// <summary>
		/// Every property reads and writes this XML object directly; the constructor that takes an
		/// XML object replaces this default instance.
		/// </summary>
		private ImGearARTHotSpotXML m_hotSpotXML = A.F.CreateXMLhotspot();

		internal ImGearARTHotSpot(ImGearARTHotSpotXML xml)
			: base(ImGearARTMarkType.HOTSPOT)
		{
			this.m_hotSpotXML = xml;
		}

		internal ImGearARTHotSpot(ImGearARTMarkInfo objAsImp)
			: base(ImGearARTMarkType.HOTSPOT)
		{

			// Loading from an implementation object converts its bounds and fill color into the
			// XML form; a nonzero highlighter flag maps to the highlighted opacity.
			m_hotSpotXML.Bounds = A.F.CreateXMLRect(objAsImp.Bounds);
			// The fill color goes through the property setter, so it checks Edit rights and raises
			// FillColor during construction.
			this.FillColor = (IImGearRGBQuad)objAsImp.MB;
			if (objAsImp.IsHighlighter != 0)
				Opacity = A.MC.FB;
		}


		/// <summary>
		/// Constructs a hot spot mark.
		/// </summary>
		/// <param name="rect">An ImGearRect structure containing the bounds of the mark.</param>
		/// <param name="fillColor">The fill color of the mark.</param>
		public ImGearARTHotSpot(IImGearRectangle rect, IImGearRGBQuad fillColor)
			: base(ImGearARTMarkType.HOTSPOT)
		{
			m_hotSpotXML.Bounds = A.F.CreateXMLRect(rect);
			m_hotSpotXML.FillColor = A.F.CreateXMLrgb(fillColor);
		}

		/// <summary>
		/// Constructs a hot spot mark.
		/// </summary>
		/// <param name="rect">An ImGearRect structure containing the bounds of the highlight.</param>
		/// <param name="fillColor">The fill color of the highlight.</param>
		/// <param name="opacity">An integer specifying the opacity of the highlight.</param>
		public ImGearARTHotSpot(IImGearRectangle rect, IImGearRGBQuad fillColor, int opacity)
			: base(ImGearARTMarkType.HOTSPOT)
		{
			m_hotSpotXML.Bounds = A.F.CreateXMLRect(rect);
			m_hotSpotXML.FillColor = A.F.CreateXMLrgb(fillColor);
			m_hotSpotXML.Opacity = opacity;
		}



		#region ImGearARTMark overrides
		/// <inheritdoc />
		public override ImGearARTSelectionType SelectionType
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return ImGearARTSelectionType.Rectangle;
			}
		}

		/// <summary>
		/// Gets or sets the horizontal coordinate of the location of the mark.
		/// </summary>
		/// <value>An integer specifying the horizontal coordinate of the location of the mark.</value>
		public int X
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return this.m_hotSpotXML.Bounds.X;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Move);
				if (m_hotSpotXML.Bounds.X != value)
				{
					int oldvalue = this.X;
					m_hotSpotXML.Bounds.X = value;
					OnPropertyChanged("X", oldvalue, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the vertical coordinate of the location of the mark.
		/// </summary>
		/// <value>An integer specifying the vertical coordinate of the location of the mark.</value>
		public int Y
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return this.m_hotSpotXML.Bounds.Y;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Move);
				if (m_hotSpotXML.Bounds.Y != value)
				{
					int oldvalue = this.Y;
					m_hotSpotXML.Bounds.Y = value;
					OnPropertyChanged("Y", oldvalue, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the width of the mark.
		/// </summary>
		/// <value>An integer specifying the width of the mark.</value>
		public int Width
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return this.m_hotSpotXML.Bounds.Width;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Resize);
				if (m_hotSpotXML.Bounds.Width != value)
				{
					int oldvalue = this.Width;
					m_hotSpotXML.Bounds.Width = value;
					OnPropertyChanged("Width", oldvalue, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the height of the mark.
		/// </summary>
		/// <value>An integer specifying the height of the mark.</value>
		public int Height
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return this.m_hotSpotXML.Bounds.Height;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Resize);
				if (m_hotSpotXML.Bounds.Height != value)
				{
					int oldvalue = this.Height;
					m_hotSpotXML.Bounds.Height = value;
					OnPropertyChanged("Height", oldvalue, value);
				}
			}
		}

		/// <inheritdoc />
		public override bool Visible
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return this.m_hotSpotXML.Mark.Visible;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_hotSpotXML.Mark.Visible != value)
				{
					bool oldvalue = this.Visible;
					m_hotSpotXML.Mark.Visible = value;
					OnPropertyChanged("Visible", oldvalue, value);
				}
			}
		}

		/// <inheritdoc />
		public override ImGearARTMarkType Type
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return (ImGearARTMarkType)m_hotSpotXML.Mark.Type;
			}
		}



		/// <inheritdoc />
		public override ImGearRectangle Bounds
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return new ImGearRectangle(X, Y, Width, Height);
			}
		}

		/// <summary>
		/// Gets or sets the color with which the hot spot will be filled.
		/// </summary>
		/// <value>The color with which the hot spot will be filled.</value>
		public IImGearRGBQuad FillColor
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return A.F.CreateColor(this.m_hotSpotXML.FillColor);
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				// The setter converts to a new XML color on each call, so the reference check
				// below nearly always sees a change and raises the event.
				ImGearARTXMLrgb xmlvalue = A.F.CreateXMLrgb(value);
				if (!ReferenceEquals(m_hotSpotXML.FillColor, xmlvalue))
				{
					IImGearRGBQuad oldvalue = FillColor;
					this.m_hotSpotXML.FillColor = xmlvalue;
					OnPropertyChanged("FillColor", oldvalue, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the opacity of the mark.
		/// </summary>
		/// <value>The opacity of this mark, with 255 being completely opaque, and 1 being completely transparent.
		/// It is not valid to set it to 0.  To make a mark transparent just set ImGearARTMark.Visible to &quot;false&quot;.</value>
		public int Opacity
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_hotSpotXML.Opacity;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_hotSpotXML.Opacity != value)
				{
					int oldvalue = Opacity;
					m_hotSpotXML.Opacity = value;
					OnPropertyChanged("Opacity", oldvalue, value);
				}
			}
		}
		#endregion
		#region protected ImGearARTMarkImplementation overrides
		internal override void WriteToXml(ImGearARTMarkInfo marks)
		{
			// This is the reverse of the implementation constructor: any opacity below 255 is
			// stored as the highlighter flag, and the exact opacity value is not carried over.
			marks.Bounds = A.F.CreateRect(m_hotSpotXML.Bounds);
			if (this.FillColor != null)
				marks.MB = new ImGearRGBQuad(this.FillColor); // Make a copy, not a reference, to help prevent against stale info after checkin.
			if (Opacity < 255)
				marks.IsHighlighter = 1;
		}

		internal ImGearARTHotSpotXML _GetMark()
		{
			return m_hotSpotXML;
		}

		internal override object GetState()
		{
			return _GetMark();
		}

		internal override void Draw(A.MB renderingCtx, System.Drawing.Graphics graphics)
		{
			// Bounds are rebuilt from X, Y, Width and Height, each of which checks View rights
			// while drawing.
			ImGearRectangle r = new ImGearRectangle(this.Bounds);

			System.Drawing.Rectangle nativeRect = renderingCtx.Context.R(r);

			// Without a fill color nothing is drawn at all. Otherwise a 20 percent hatch in the
			// fill color at the stored opacity is used over a transparent background, so the image
			// still shows through the gaps.
			if (this.FillColor != null)
			{
				System.Drawing.Color c = renderingCtx.CreateColor(m_hotSpotXML.Opacity, FillColor.Red, FillColor.Green, FillColor.Blue);
				System.Drawing.Drawing2D.HatchBrush brush = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Percent20, c, System.Drawing.Color.Transparent);
				
				graphics.FillRectangle(brush, nativeRect);

			}
		}

		internal override void VersionInitialize(ImGearARTMarkType type)
		{
			m_hotSpotXML.Mark.Type = (int)type;
		}
		#endregion
		#region ImGearARTMark Member Functions

		/// <inheritdoc />
		public override void Move(int offsetX, int offsetY)
		{
			CheckAccessRights(ImGearARTAccessRights.Move);

			// Move adds the offsets through the X and Y setters between begin and end edit, so
			// each nonzero offset raises its own event.
			bool needCheckin = BeginChange();

			this.X += offsetX;
			this.Y += offsetY;

			bool needCheckout = EndChange();

			OnMarkMoved(offsetX, offsetY);
		}
		/// <inheritdoc />
		public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
		{
			// Don't need to check access rights, since Move and Resize each have their own check.
			ImGearRectangle rect = A.F.CreateRect(m_hotSpotXML.Bounds);
			// The bounds are rotated as a rectangle, so a quarter turn swaps width and height; the
			// setters then check Move and Resize rights.
			rect = RotateRectangleCounterClockwise(center, rect, rotationAngle);

			// side effect: we can rotate even if we dont have mark impl, the following properties are dependant on mark impl being around
			bool needCheckin = BeginChange();

			this.X = rect.Left;
			this.Y = rect.Top;
			this.Width = rect.Width;
			this.Height = rect.Height;

			bool needCheckout = EndChange();

			OnMarkRotated(center, rotationAngle);
		}
		/// <inheritdoc />
		public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
		{
			// Don't need to check access rights, since Move and Resize each have their own check.
			ImGearRectangle rect = A.F.CreateRect(m_hotSpotXML.Bounds);
			// Flipping only repositions the rectangle; the fill is a hatch, so no content needs to
			// be mirrored.
			rect = FlipRectangle(center, rect, flipMode);

			bool needCheckin = BeginChange();

			X = rect.Left;
			Y = rect.Top;
			Width = rect.Width;
			Height = rect.Height;

			bool needCheckout = EndChange();

			OnMarkFlipped(center, flipMode);
		}
		/// <inheritdoc />
		public override void Scale(double scaleX, double scaleY)
		{
			// Unlike the outline marks, a hot spot has no border, so only the bounds are scaled
			// here.
			bool needCheckin = this.BeginChange();

			ImGearRectangle rect = A.F.CreateRect(m_hotSpotXML.Bounds);
			rect = ScaleRectangle(rect, scaleX, scaleY);
			this.X = rect.Left;
			this.Y = rect.Top;
			this.Width = rect.Width;
			this.Height = rect.Height;

			if (needCheckin) EndChange();
			OnMarkScaled(scaleX, scaleY);
		}
		/// <inheritdoc />
		public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
		{
			// The area is padded by 4 around the selection points so that handles drawn at the
			// edges are included in the area to redraw.
			const int padding = 4;
			A.N helper = new A.N(pageDisplay);
			helper.I(new ImGearPoint(this.X, this.Y));
			helper.I(new ImGearPoint(this.X + this.Width, this.Y + this.Height));
			helper.H(this.SelectionType, this.SelectionPoints, padding, this.Bounds, padding);
			return helper.C();
		}
    #endregion

		internal override void ResetState()
		{
			// User data is written only when both the XML object and its mark record exist;
			// otherwise the save does nothing.
			if (this.m_hotSpotXML != null &&
				this.m_hotSpotXML.Mark != null)
			{
				this.m_hotSpotXML.Mark.UserData = GetUserData();
				WriteUserDataAttributes(this.m_hotSpotXML.Mark);
			}
		}
		internal override void ApplyState(A.NB marks)
		{
			// Existing user data is cleared first, so a mark loaded with empty or missing data
			// ends up with no user data instead of a stale value.
			m_UserData = null;
			if (this.m_hotSpotXML != null &&
				this.m_hotSpotXML.Mark != null &&
				this.m_hotSpotXML.Mark.UserData != null &&
				this.m_hotSpotXML.Mark.UserData.Length > 0)
			{
				SetUserData(this.m_hotSpotXML.Mark.UserData);
				SetUserDataAttributes(this.m_hotSpotXML.Mark);
			}
		}
	}
}
