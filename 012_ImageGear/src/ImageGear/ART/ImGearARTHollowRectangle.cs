using System;
using ImageGear.ART.XML;
using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.ART
{
	/// <summary>
	/// Represents a hollow rectangle mark.
	/// </summary>
	/// <remarks>
	/// <para>
	/// ImGearARTHollowRectangle interacts with the display in edit mode in the following way:
	/// <list type="bullet">
	/// <item><description><para>The rectangle can be moved by clicking and dragging. The drag 
	/// selection indicator is the bounding rectangle of the mark.</para></description></item>
	/// </list> 
	/// </para>
	/// <para>
	/// ImGearARTHollowRectangle is a mark that requires a holder possessing a mark set, such as <see cref="ImGearARTOverlay"/>.
	/// </para>
	/// </remarks>
	public class ImGearARTHollowRectangle : ImGearARTMark
	{
		/// <summary>
		/// Wraps an implementation object loaded from a mark set; all state lives in m_rectangle.
		/// </summary>
		internal ImGearARTHollowRectangle(ImGearARTMarkInfo objAsImp)
		{
			this.m_rectangle = new ImGearARTRectangle(objAsImp);
		}

		internal ImGearARTRectangle m_rectangle;
		/// <summary>The mark of the current version this legacy mark stands for (ImGearARTMark.FromLegacyMark).</summary>
		internal ImGearARTRectangle ConvertedMark { get { return m_rectangle; } }

		/// <summary>
		/// Constructs a hollow rectangle mark.
		/// </summary>
		/// <param name="rect">An ImGearRect structure containing the bounds of the mark.</param>
		/// <param name="borderColor">The border color of the mark.</param>
		public ImGearARTHollowRectangle(IImGearRectangle rect, ImGearRGBQuad borderColor)
		{
			this.m_rectangle = new ImGearARTRectangle(rect, borderColor, ImGearARTPenStyle.SOLID, 1);
		}


		/// <summary>
		/// Constructs a hollow rectangle mark.
		/// </summary>
		/// <param name="rect">An ImGearRect structure containing the bounds of the mark.</param>
		/// <param name="borderColor">The border color of the mark.</param>
		/// <param name="borderWidth">The border width of the mark.</param>
		/// <param name="isHighlighted">True causes the mark to be created with its opacity set to 0x60, which
		/// is semi-transparent.</param> 
		public ImGearARTHollowRectangle(IImGearRectangle rect,
										ImGearRGBQuad borderColor,
										int borderWidth,
										bool isHighlighted)
		{
			this.m_rectangle = new ImGearARTRectangle(rect, borderColor, ImGearARTPenStyle.SOLID, borderWidth);
			// As for the polygon, legacy appearance uses the highlighter flag at full opacity, and
			// the current mode uses reduced opacity.
			m_rectangle.Opacity = (isHighlighted) ? (IsLegacyAppearanceModeEnabled ? 255 : A.MC.FB) : 255;
			if (isHighlighted && IsLegacyAppearanceModeEnabled)
				this.m_rectangle.IsHighlighter = true;
		}


		#region ImGearARTMark overrides
		/// <inheritdoc />
		public override object UserData
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_rectangle.UserData;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_rectangle.UserData != value)
				{
					object oldValue = UserData;
					m_rectangle.UserData = value;
					OnPropertyChanged("UserData", oldValue, value);
				}
			}
		}
		/// <inheritdoc />
		public override ImGearARTSelectionType SelectionType
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_rectangle.SelectionType;
			}
		}

		/// <summary>
		/// Gets or sets the horizontal bounds of the mark.
		/// </summary>
		/// <value>An integer containing the horizontal bounds of the mark.</value>
		public int X
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_rectangle.X;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Move);
				if (m_rectangle.X != value)
				{
					int oldValue = m_rectangle.X;
					m_rectangle.X = value;
					OnPropertyChanged("X", oldValue, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the vertical bounds of the mark. 
		/// </summary>
		/// <value>An integer containing the vertical bounds of the mark.</value>
		public int Y
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_rectangle.Y;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Move);
				if (m_rectangle.Y != value)
				{
					int oldValue = m_rectangle.Y;
					m_rectangle.Y = value;
					OnPropertyChanged("Y", oldValue, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the width of the mark. 
		/// </summary>
		/// <value>An integer containing the width of the mark.</value>
		public int Width
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_rectangle.Width;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Resize);
				if (m_rectangle.Width != value)
				{
					int oldValue = m_rectangle.Width;
					m_rectangle.Width = value;
					OnPropertyChanged("Width", oldValue, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the height of the mark. 
		/// </summary>
		/// <value>An integer containing the height of the mark.</value>
		public int Height
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_rectangle.Height;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Resize);
				if (m_rectangle.Height != value)
				{
					int oldValue = m_rectangle.Height;
					m_rectangle.Height = value;
					OnPropertyChanged("Height", oldValue, value);
				}
			}
		}

		/// <inheritdoc />
		public override bool Visible
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_rectangle.Visible;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_rectangle.Visible != value)
				{
					bool oldvalue = m_rectangle.Visible;
					m_rectangle.Visible = value;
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
				return ImGearARTMarkType.HOLLOW_RECTANGLE;
			}
		}



		/// <inheritdoc />
		public override ImGearRectangle Bounds
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_rectangle.Bounds;
			}
		}

		/// <summary>
		/// Gets or sets the border color of the mark.
		/// </summary>
		/// <value>The border color of this mark.</value>
		public IImGearRGBQuad BorderColor
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_rectangle.Border.Color;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				// Colors are compared by reference, so an equal but distinct color object still
				// raises BorderColor.
				if (!ReferenceEquals(m_rectangle.Border.Color, value))
				{
					IImGearRGBQuad oldValue = m_rectangle.Border.Color;
					m_rectangle.Border.Color = value;
					OnPropertyChanged("BorderColor", oldValue, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the border width of the mark.
		/// </summary>
		/// <value>The border width of this mark.</value>
		public int BorderWidth
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_rectangle.Border.Width;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_rectangle.Border.Width != value)
				{
					int oldvalue = m_rectangle.Border.Width;
					m_rectangle.Border.Width = value;
					OnPropertyChanged("BorderWidth", oldvalue, value);
				}
			}
		}


		/// <summary>
		/// Gets or sets the state of the rectangle. 
		/// </summary>
		/// <remarks>When this property is true, the rectangle is considered highlighted 
		/// and is drawn semi-transparent.
		/// </remarks>
		/// <value>A Boolean, with true indicating the rectangle is highlighted.</value>
		public bool Highlight
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				if (IsLegacyAppearanceModeEnabled)
					return m_rectangle.IsHighlighter;
				else
					return m_rectangle.Opacity < 255;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (IsLegacyAppearanceModeEnabled)
				{
					if (this.m_rectangle.IsHighlighter != value)
					{
						bool oldValue = this.m_rectangle.IsHighlighter;
						this.m_rectangle.IsHighlighter = value;
						OnPropertyChanged("Highlight", oldValue, value);
					}
				}
				else
				{
					int newValue = value == true ? A.MC.FB : 255;
					// Only a real change in stored opacity raises Highlight, so setting the same
					// state twice raises it once.
					if (m_rectangle.Opacity != newValue)
					{
						bool oldValue = m_rectangle.Opacity < 255;
						m_rectangle.Opacity = newValue;
						OnPropertyChanged("Highlight", oldValue, value);
					}
				}
			}
		}

		#endregion
		#region protected ImGearARTMarkImplementation overrides
		internal override void WriteToXml(ImGearARTMarkInfo marks)
		{
			m_rectangle.WriteToXml(marks);
		}

		internal override object GetState()
		{
			return m_rectangle.GetState();
		}
		internal override void Draw(A.MB renderingCtx, System.Drawing.Graphics graphics)
		{	
    	m_rectangle.Draw(renderingCtx, graphics);
		}

		internal override void VersionInitialize(ImGearARTMarkType type)
		{
			//just a hollow rectangle...
		}

		#endregion
		#region ImGearARTMark Member Functions

		/// <inheritdoc />
		public override void Move(int offsetX, int offsetY)
		{
			CheckAccessRights(ImGearARTAccessRights.Move);
			m_rectangle.Move(offsetX, offsetY);

			// Only the axes that actually moved are reported, so a zero offset on one axis raises
			// no event for it.
			if (offsetX != 0)
				OnPropertyChanged("X");
			if (offsetY != 0)
				OnPropertyChanged("Y");	

			OnMarkMoved(offsetX, offsetY);
		}

		/// <inheritdoc />
		public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
		{
			m_rectangle.Rotate(center, rotationAngle);
			OnMarkRotated(center, rotationAngle);
		}

		/// <inheritdoc />
		public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
		{
			m_rectangle.Flip(center, flipMode);
			OnMarkFlipped(center, flipMode);
		}

		/// <inheritdoc />
		public override void Scale(double scaleX, double scaleY)
		{
			bool needCheckin = this.BeginChange();

			// The bounds are scaled as a whole, then written through the public setters, which
			// need Move rights for X and Y and Resize rights for Width and Height and raise one
			// event per changed value.
			ImGearRectangle rect = m_rectangle.Bounds;
			rect = ScaleRectangle(rect, scaleX, scaleY);
			// Position is written before size, so listeners may briefly see the new origin with
			// the old size.
			this.X = rect.Left;
			this.Y = rect.Top;
			this.Width = rect.Width;
			this.Height = rect.Height;

			if (this.m_rectangle.Border != null)
			{
				this.BorderWidth = EnlargeLine(this.m_rectangle.Border.Width, scaleX, scaleY);
			}
			// Checkin happens only after position, size and border have all been updated.
			if (needCheckin) EndChange();
			OnMarkScaled(scaleX, scaleY);
		}
		/// <inheritdoc />
		public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
		{
			return this.m_rectangle.GetRenderBounds(pageDisplay);
		}
    #endregion

		internal override void ResetState()
		{
			this.m_rectangle.ResetState();
		}
		internal override void ApplyState(A.NB marks)
		{
			this.m_rectangle.ApplyState(marks);
		}
	}
}
