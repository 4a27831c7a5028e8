using System;
using ImageGear.ART.XML;
using ImageGear.Core;
using ImageGear.Display;
using System.Collections.ObjectModel;

namespace ImageGear.ART
{
	/// <summary>
	/// Represents a hollow polygon mark.
	/// </summary>
	/// <remarks>
	/// <para>
	/// ImGearARTHollowPolygon interacts with the display in edit mode in the following ways:
	/// <list type="bullet">
	/// <item><description><para>The polygon can be moved by clicking and dragging. The drag selection
	/// indicator is the polygon scaled to its smallest dimension.</para></description></item>
	/// <item><description><para>If the user clicks on the display and does not drag, the point nearest
	/// to the click is moved.</para></description></item>
	/// </list> 
	/// </para>
	/// <para>
	/// ImGearARTHollowPolygon is a mark that requires a holder possessing a mark set, such as <see cref="ImGearARTOverlay"/>.
	/// </para>
	/// </remarks>
	public class ImGearARTHollowPolygon : ImGearARTMark
	{
		/// <summary>
		/// Wraps an implementation object loaded from a mark set; every member of this class
		/// forwards to m_polygon, so the polygon never exists without it.
		/// </summary>
		internal ImGearARTHollowPolygon(ImGearARTMarkInfo objAsImp)
		{
			this.m_polygon = new ImGearARTPolygon(objAsImp);
		}

		internal ImGearARTPolygon m_polygon;
		/// <summary>The mark of the current version this legacy mark stands for (ImGearARTMark.FromLegacyMark).</summary>
		internal ImGearARTPolygon ConvertedMark { get { return m_polygon; } }

		/// <summary>
		/// Constructs a mark hollow polygon mark.
		/// </summary>
		/// <param name="points">The points defining the polygon.</param>
		/// <param name="borderColor">The border color of the mark.</param>
		public ImGearARTHollowPolygon(ImGearPoint[] points, IImGearRGBQuad borderColor)
		{
			this.m_polygon = new ImGearARTPolygon(points, borderColor, ImGearARTPenStyle.SOLID, 1);
		}


		/// <summary>
		/// Constructs a hollow polygon mark.
		/// </summary>
		/// <param name="points">The outline points defining the polygon.</param>
		/// <param name="borderColor">The border color of the mark.</param>
		/// <param name="borderWidth">The border width of the mark.</param>
		/// <param name="isHighlighted">True causes the mark to be created with its opacity set to 0x60, which
		/// is semi-transparent.</param> 
		public ImGearARTHollowPolygon(ImGearPoint[] points,
									  ImGearRGBQuad borderColor,
									  int borderWidth,
									  bool isHighlighted)
		{
			this.m_polygon = new ImGearARTPolygon(points, borderColor, ImGearARTPenStyle.SOLID, borderWidth);
			// Legacy appearance keeps full opacity and marks the polygon as a highlighter instead,
			// so the two modes store the highlight in different fields.
			m_polygon.Opacity = (isHighlighted) ? ( IsLegacyAppearanceModeEnabled ? 255 : A.MC.FB) : 255;
			if (isHighlighted && IsLegacyAppearanceModeEnabled)
				this.m_polygon.IsHighlighter = true;
		}
		
		/// <summary>
		/// Occurs when a point is added to the polygon.
		/// </summary>
		public event ImGearARTMarkPointEventHandler PointAdded;
		/// <summary>
		/// Raises the <see cref="PointAdded"/> event.
		/// </summary>
		/// <param name="e">The point added event arguments.</param>
		protected void OnPointAdded(ImGearARTMarkPointEventArgs e)
		{
			if (this.PointAdded != null)
				this.PointAdded(this, e);
		}

		/// <summary>
		/// Occurs when a polygon point is changed by the user.
		/// </summary>
		public event ImGearARTMarkPointEventHandler PointChanged;
		/// <summary>
		/// Raises the <see cref="PointChanged"/> event.
		/// </summary>
		/// <param name="e">The point changed event arguments.</param>
		protected void OnPointChanged(ImGearARTMarkPointEventArgs e)
		{
			if (this.PointChanged != null)
				this.PointChanged(this, e);
		}

		/// <summary>
		/// Occurs when a polygon point is removed by the user.
		/// </summary>
		public event ImGearARTMarkEventHandler PointsRemoved;
		/// <summary>
		/// Raises the <see cref="PointsRemoved"/> event.
		/// </summary>
		/// <param name="e">The points removed event arguments.</param>
		protected void OnPointsRemoved(ImGearARTMarkEventArgs e)
		{
			if (this.PointsRemoved != null)
				this.PointsRemoved(this, e);
		}
		#region ImGearARTMark overrides
		/// <inheritdoc />
		public override ImGearARTSelectionType SelectionType
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_polygon.SelectionType;
			}
		}

		/// <inheritdoc />
		public override ReadOnlyCollection<ImGearPoint> SelectionPoints
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_polygon.SelectionPoints;
			}
		}

		/// <inheritdoc />
		public override object UserData
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_polygon.UserData;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				// Equality here is reference equality for objects, so assigning an equal but
				// distinct value still raises the change event.
				if (m_polygon.UserData != value)
				{
					// The old value is read through the getter, which repeats the View rights
					// check.
					object oldValue = UserData;
					m_polygon.UserData = value;
					OnPropertyChanged("UserData", oldValue, value);
				}
			}
		}

		/// <inheritdoc />
		public override bool Visible
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_polygon.Visible;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_polygon.Visible != value)
				{
					bool oldvalue = m_polygon.Visible;
					m_polygon.Visible = value;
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
				return ImGearARTMarkType.HOLLOW_POLYGON;
			}
		}



		/// <inheritdoc />
		public override ImGearRectangle Bounds
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return this.m_polygon.Bounds;
			}
		}
		/// <summary>
		/// Retrieves a polygon point.
		/// </summary>
		/// <param name="index">The polygon point index.</param>
		/// <returns>An ImGearPoint containing the point's coordinates.</returns>
		public ImGearPoint GetPoint(int index)
		{
			CheckAccessRights(ImGearARTAccessRights.View);
			return this.m_polygon.GetPoint(index);
		}

		/// <summary>
		/// Sets a polygon point.
		/// </summary>
		/// <param name="index">The polygon point index.</param>
		/// <param name="point">An ImGearPoint containing the new point's coordinates.</param>
		public void SetPoint(int index, ImGearPoint point)
		{
			CheckAccessRights(ImGearARTAccessRights.Resize);
			// The previous point is captured first so PointChanged can report both the old and the
			// new coordinates.
			ImGearPoint oldpoint = m_polygon.GetPoint(index);
			this.m_polygon.SetPoint(index, point);
			OnPointChanged(new ImGearARTPointEventArgs(index, oldpoint, point, this) );
		}

		/// <summary>
		/// Retrieves an array containing the polygon points.
		/// </summary>
		/// <remarks>
		/// This property is deprecated and will be removed from the public API in a future release. 
		/// Please use the ImGearARTHollowPolygon.SelectionPoints property instead.
		/// </remarks>
		[Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTHollowPolygon.SelectionPoints property instead.")]
		public ImGearPoint[] Points
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return this.m_polygon.Points;
			}
		}

		/// <summary>
		/// Appends a point to the polygon.
		/// </summary>
		/// <param name="point">An ImGearPoint containing the point's coordinates.</param>
		public void AddPoint(ImGearPoint point)
		{
			CheckAccessRights(ImGearARTAccessRights.Edit);
			this.m_polygon.AddPoint(point);
			OnPointAdded(new ImGearARTMarkPointEventArgs(point, this));
		}

		/// <summary>
		/// Removes one or more points from the polygon.
		/// </summary>
		/// <param name="index">The first polygon point index to remove.</param>
		/// <param name="count">The number of points to remove.</param>
		public void RemovePoints(int index, int count)
		{
			CheckAccessRights(ImGearARTAccessRights.Edit);
			// The removed points are copied before removal so the event can report them; a count
			// of zero copies nothing and raises the event with an empty array.
			ImGearPoint[] points = new ImGearPoint[count];
			for (int i = 0; i < count; ++i)	// get the points to be removed
				points[i] = this.m_polygon.GetPoint(i + index);
			this.m_polygon.RemovePoints(index, count);
			OnPointsRemoved(new ImGearARTPointsRemovedEventArgs(index, points, this));
		}



		/// <summary>
		/// Gets the number of points in the polygon.
		/// </summary>
		/// <remarks>
		/// This property is deprecated and will be removed from the public API in a future release. 
		/// Please use the ImGearARTHollowPolygon.SelectionPoints.Count property instead.
		/// </remarks>
		[Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTHollowPolygon.SelectionPoints.Count property instead.")]
		public int NumberOfPoints
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return this.m_polygon.NumberOfPoints;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				this.m_polygon.NumberOfPoints = value;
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
				return m_polygon.Border.Color;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				// Colors are compared by reference, so a new color object with the same channels
				// still counts as a change.
				if (!ReferenceEquals(m_polygon.Border.Color, value))
				{
					IImGearRGBQuad oldValue = m_polygon.Border.Color;
					m_polygon.Border.Color = value;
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
				return m_polygon.Border.Width;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_polygon.Border.Width != value)
				{
					int oldvalue = m_polygon.Border.Width;
					m_polygon.Border.Width = value;
					OnPropertyChanged("BorderWidth", oldvalue, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the state of the polygon. 
		/// </summary>
		/// <remarks>When this property is true, the polygon is considered highlighted 
		/// and is drawn semi-transparent.
		/// </remarks>
		/// <value>A Boolean, with true indicating the polygon is highlighted.</value>
		public bool Highlight
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				// The state is read from the same field the current mode writes, so switching
				// appearance mode after creation can change what this reports.
				if (IsLegacyAppearanceModeEnabled)
					return m_polygon.IsHighlighter;
				else
					return m_polygon.Opacity < 255;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (IsLegacyAppearanceModeEnabled)
				{
					if (this.m_polygon.IsHighlighter != value)
					{
						bool oldValue = this.m_polygon.IsHighlighter;
						this.m_polygon.IsHighlighter = value;
						OnPropertyChanged("Highlight", oldValue, value);
					}
				}
				else
				{
					// Outside legacy mode the highlight is stored only as opacity, and any value
					// below 255 reads back as highlighted.
					int newValue = value == true ? A.MC.FB : 255;
					if (m_polygon.Opacity != newValue)
					{
						// The old value is derived from opacity before it is overwritten, so
						// listeners get the previous boolean and not the previous opacity.
						bool oldValue = m_polygon.Opacity < 255;
						m_polygon.Opacity = newValue;
						OnPropertyChanged("Highlight", oldValue, value);
					}
				}
			}
		}
		#endregion

		#region protected ImGearARTMarkImplementation overrides
		internal override void WriteToXml(ImGearARTMarkInfo marks)
		{
			m_polygon.WriteToXml(marks);
		}

		internal override object GetState()
		{
			return m_polygon.GetState();
		}
		internal override void Draw(A.MB renderingCtx, System.Drawing.Graphics graphics)
		{
			// The join style is set on every draw because the appearance mode can change between
			// draws; legacy mode uses round joins and the current mode uses miter joins.
			if (IsLegacyAppearanceModeEnabled)
				m_polygon.JoinStyle = ImGearARTJoinStyle.Round;
			else
				m_polygon.JoinStyle = ImGearARTJoinStyle.Miter;
			m_polygon.Draw(renderingCtx, graphics);
		}

		internal override void VersionInitialize(ImGearARTMarkType type)
		{
			//just a hollow polygon...
		}

		#endregion
		#region ImGearARTMark Member Functions

		/// <inheritdoc />
		public override void Move(int offsetX, int offsetY)
		{
			CheckAccessRights(ImGearARTAccessRights.Move);
			m_polygon.Move(offsetX, offsetY);
			// Move reports Bounds as the changed property because a polygon exposes no X or Y
			// property.
			OnPropertyChanged("Bounds");
			OnMarkMoved(offsetX, offsetY);
		}
		/// <inheritdoc />
		public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
		{
			// Rotate and Flip do no rights check of their own here and raise no PropertyChanged,
			// only the mark-level event.
			m_polygon.Rotate(center, rotationAngle);
			OnMarkRotated(center, rotationAngle);
		}

		/// <inheritdoc />
		public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
		{
			m_polygon.Flip(center, flipMode);
			OnMarkFlipped(center, flipMode);
		}

		/// <inheritdoc />
		public override void Scale(double scaleX, double scaleY)
		{
			// Each SetPoint below checks Resize rights and raises PointChanged once per point, so
			// scaling a polygon with n points raises n events before the final OnMarkScaled.
			bool needCheckin = this.BeginChange();
			int i = 0;
			// The count is read on every pass, so the loop tracks any change to the point count
			// while it runs.
			while (i < m_polygon.SelectionPoints.Count)
			{
				SetPoint(i, ScalePoint(m_polygon.GetPoint(i), scaleX, scaleY));
				++i;
			}

			// Border width is scaled through the property so that a change raises BorderWidth; if
			// the border is null, only the points are scaled.
			if (this.m_polygon.Border != null)
			{
				this.BorderWidth = EnlargeLine(this.m_polygon.Border.Width, scaleX, scaleY);
			}
			// The grouped history entry is closed only after every point and the border have been
			// written, and only if this call opened it.
			if (needCheckin) EndChange();
			OnMarkScaled(scaleX, scaleY);
		}
		/// <inheritdoc />
		public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
		{
			return this.m_polygon.GetRenderBounds(pageDisplay);
		}
    #endregion

		internal override void ResetState()
		{
			this.m_polygon.ResetState();
		}
		internal override void ApplyState(A.NB marks)
		{
			this.m_polygon.ApplyState(marks);
		}
	}
}
