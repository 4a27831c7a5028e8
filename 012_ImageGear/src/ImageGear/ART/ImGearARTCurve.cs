using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.ART.XML;
using System.Diagnostics.CodeAnalysis;

namespace ImageGear.ART
{
	/// <include file='class_summary.xml' path='Class[@name="ImGearARTCurve"]/ClassSummary/para[@id="main"]'/>
	/// <example>
	/// <para>Example: create a new curve</para>
	/// <code lang="cs">
	///	ImGearARTPage artp;
	///	ImGearPageDisplay imGearPageDisplay = new ImGearPageDisplay();
	///	ImGearARTCurve theCurve;
	///	ImGearART artObj;
	///
	///	artObj = new ImGearART();
	///	artp = artObj.CurrentPage;
	///	imGearPageDisplay.ImageGearPage = artp;
	///
	///	ImGearPoint[] points = new ImGearPoint[4];
	///	points[0] = new ImGearPoint(0, 0);
	///	points[1] = new ImGearPoint(10, 10);
	///	points[2] = new ImGearPoint(20, 20);
	///	points[3] = new ImGearPoint(30, 30);
	///	theCurve = new ImGearARTCurve(points, imGearPageDisplay.GDIDisplay.BackColor);
	///
	///	artp.AddMark(theCurve);
	///
	///	imGearPageDisplay.RedrawPage();
	/// </code>
	/// </example>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public class ImGearARTCurve : ImGearARTMark, IImGearARTCurve
	{
		/// <summary>
		/// The field initialiser runs before any constructor body. The internal XML constructor
		/// then replaces this default object with the given one.
		/// </summary>
		private ImGearARTCurveXML _artCurveXML = A.F.CreateXMLcurve();

		/// <include file='event_summary.xml' path='Events/Event[@name="PointAdded"]/EventSummary/para[@id="main"]'/>
		public event ImGearARTMarkPointEventHandler PointAdded;

		/// <include file='event_summary.xml' path='Events/Event[@name="OnPointAdded"]/EventSummary/para[@id="main"]'/>
		protected void OnPointAdded(ImGearARTMarkPointEventArgs e)
		{
			//It's possible that anywhere between 0 and all subscribing methods will be called, depending on if they subscribed
			if (PointAdded != null) 
			{
				PointAdded(this, e);
			}
		}

		/// <include file='event_summary.xml' path='Events/Event[@name="PointChanged"]/EventSummary/para[@id="main"]'/>
		public event ImGearARTMarkPointEventHandler PointChanged;

		/// <include file='event_summary.xml' path='Events/Event[@name="OnPointChanged"]/EventSummary/para[@id="main"]'/>
		protected void OnPointChanged(ImGearARTMarkPointEventArgs e) 
		{
			if (PointChanged != null) 
			{
				PointChanged(this, e);
			}
		}

		/// <include file='event_summary.xml' path='Events/Event[@name="PointsRemoved"]/EventSummary/para[@id="main"]'/>
		public event ImGearARTMarkEventHandler PointsRemoved;

		/// <include file='event_summary.xml' path='Events/Event[@name="OnPointsRemoved"]/EventSummary/para[@id="main"]'/>
		protected void OnPointsRemoved(ImGearARTMarkEventArgs e)
		{
			if (PointsRemoved != null) 
			{
				PointsRemoved(this, e);

			}
		}

		#region ImGearARTMark Members

		/// <include file='property_summary.xml' path='Properties/Property[@name="SelectionType"]/PropertySummary/para[@id="main"]'/>
		public override ImGearARTSelectionType SelectionType
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return ImGearARTSelectionType.PointList;
			}
		}

		/// <include file='property_summary.xml' path='Properties/Property[@name="SelectionPoints"]/PropertySummary/para[@id="main"]'/>
		/// <remarks>
		/// <para>Keep in mind that the returned points for a curve object are always in real page coordinates.</para>
		/// </remarks>
		public override ReadOnlyCollection<ImGearPoint> SelectionPoints
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				// Returns a snapshot copy, so changes made to the curve later do not show in an
				// already returned collection.
				return new ReadOnlyCollection<ImGearPoint>(new List<ImGearPoint>(Points));
			}
		}

		/// <include file='property_summary.xml' path='Properties/Property[@name="Visible"]/PropertySummary/para[@id="main"]'/>
		public override bool Visible
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return _artCurveXML.Mark.Visible;
			}

			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);

				if (_artCurveXML.Mark.Visible != value)
				{
					// The old value is captured before the write, so the change event carries both
					// values.
					bool oldValue = Visible;
					_artCurveXML.Mark.Visible = value;

					OnPropertyChanged(PropertyNames.Visible, oldValue, value);
				}
			}
		}

		/// <include file='property_summary.xml' path='Properties/Property[@name="Type"]/PropertySummary/para[@id="main"]'/>
		public override ImGearARTMarkType Type
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return (ImGearARTMarkType)_artCurveXML.Mark.Type;
			}
		}

		/// <include file='property_summary.xml' path='Properties/Property[@name="Bounds"]/PropertySummary/para[@id="main"]'/>
		public override ImGearRectangle Bounds
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);

                // This throws when the curve has no points. The rectangle starts as zero-size at
                // the first point and each later point grows it, so it is the tight box around the
                // points. Stroke width and curve bulge are not included.
                ImGearPoint firstPoint = GetPoint(0);
                ImGearRectangle boundsPage = new ImGearRectangle(firstPoint.X, firstPoint.Y, 0, 0);

                for (int curveIndex = 1; curveIndex < NumberOfPoints; curveIndex++)
                {
                    boundsPage.Join(GetPoint(curveIndex));
                }

                return boundsPage;
			}
		}

		#endregion

		#region IImGearARTCurve Members

		/// <include file='method_summary.xml' path='Methods/Method[@name="GetPoint"]/MethodSummary/para[@id="main"]'/>
		/// <param name="index">An <see cref="int"/> index of the point.</param>
		public ImGearPoint GetPoint(int index)
		{
			CheckAccessRights(ImGearARTAccessRights.View);

			return A.F.CreatePoint(_artCurveXML.Points[index]);
		}

		/// <include file='method_summary.xml' path='Methods/Method[@name="SetPoint"]/MethodSummary/para[@id="main"]'/>
		public void SetPoint(int index, ImGearPoint point)
		{
			CheckAccessRights(ImGearARTAccessRights.Resize);

			ImGearPoint oldValue = GetPoint(index);
			_artCurveXML.Points[index] = A.F.CreateXMLpoint(point);


			OnPointChanged(new ImGearARTPointEventArgs(index, oldValue, point, this));
		}

		/// <include file='property_summary.xml' path='Properties/Property[@name="Points"]/PropertySummary/para[@id="main"]'/>
        [Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTCurve.SelectionPoints property instead.")]
		public ImGearPoint[] Points
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				
				ImGearPoint[] points = new ImGearPoint[NumberOfPoints];

				for (int index = 0 ; index < points.GetLength(0) ; index++)
				{
					points[index] = A.F.CreatePoint(_artCurveXML.Points[index].X, _artCurveXML.Points[index].Y);
				}

				return points;
			}
		}

		/// <include file='method_summary.xml' path='Methods/Method[@name="AddPoint"]/MethodSummary/para[@id="main"]'/>
		/// <param name="point">Am <see cref="ImGearPoint"/> structure containing the x and y coordinates of the point to add.</param>
		/// <remarks>
		/// <para>The point is added and the <see cref="ImGearARTCurve.NumberOfPoints"/> property is incremented. Keep in mind that the new point must be expressed in real page coordinates.</para>
		/// </remarks>
		public void AddPoint(ImGearPoint point)
		{
			CheckAccessRights(ImGearARTAccessRights.Edit);

			// NumberOfPoints reads the array length, so after the resize it already counts the new
			// slot. That is why the new point goes at NumberOfPoints - 1.
			Array.Resize(ref _artCurveXML.Points, NumberOfPoints + 1);

			_artCurveXML.Points[NumberOfPoints - 1] = A.F.CreateXMLpoint(point);

			OnPointAdded(new ImGearARTMarkPointEventArgs(point, this));
		}

		/// <include file='method_summary.xml' path='Methods/Method[@name="RemovePoints"]/MethodSummary/para[@id="main"]'/>
		/// <param name="index">An index of the point to be removed.</param>
		/// <param name="count">The number of points to be removed.</param>
		/// <remarks>
		/// <para>The <see cref="ImGearARTCurve.NumberOfPoints"/> property is decremented once a point is removed.</para>
		/// </remarks>
		/// <exception cref="ImGearException">
		/// Raised when the number of points to remove is greater than the number of curve points.
		/// <para>"Given index position is beyond the number of existing points."</para>
		/// <para><see cref="ImGearErrorCodes.ERROR_INVALID_INDEX"/></para>
		/// </exception>
		public void RemovePoints(int index, int count)
		{
			CheckAccessRights(ImGearARTAccessRights.Edit);

			// Only the upper end is checked. A negative index or count is not rejected here, and
			// it fails later in the array work instead.
			if (index + count > NumberOfPoints)
			{
				ImGearException.ThrowError(ImGearErrorCodes.ERROR_INVALID_INDEX, ResourcesImGearART.ImGearARTCurve_Error_GivenIndexPositionIsBeyondTheNumberOfExistingPoints);
			}

			int newSize = NumberOfPoints - count;
			ImGearARTXMLpoint[] newPoints = new ImGearARTXMLpoint[newSize];

			for (int i = 0; i < index; i++)
				newPoints[i] = _artCurveXML.Points[i];
			for (int i = index + count; i < _artCurveXML.Points.Length; i++)
				newPoints[i - count] = _artCurveXML.Points[i];

			// The removed points are read from the old array before it is replaced, so the event
			// can report them. This must stay ahead of the assignment below.
			ImGearPoint[] removedPoints = new ImGearPoint[count];
			for (int i = 0; i < count; i++)
				removedPoints[i] = A.F.CreatePoint(_artCurveXML.Points[i + index]);

			_artCurveXML.Points = newPoints;

			OnPointsRemoved(new ImGearARTPointsRemovedEventArgs(index, removedPoints, this));
		}

		/// <include file='property_summary.xml' path='Properties/Property[@name="NumberOfPoints"]/PropertySummary/para[@id="main"]'/>
        [Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTCurve.SelectionPoints.Count property instead.")]
		public int NumberOfPoints
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return _artCurveXML.Points.GetLength(0);
			}
		}

		/// <include file='property_summary.xml' path='Properties/Property[@name="Color"]/PropertySummary/para[@id="main"]'/>
		public IImGearRGBQuad Color
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				
				return A.F.CreateColor(_artCurveXML.Line.Color);
			}

			set
			{
                CheckAccessRights(ImGearARTAccessRights.Edit);

                ImGearARTXMLrgb newValue = A.F.CreateXMLrgb(value);

                // The comparison is between XML colour objects, so whether equal colours count as
                // a change depends on that type's equality.
                if (_artCurveXML.Line.Color != newValue)
                {
                    IImGearRGBQuad oldValue = Color;

                    _artCurveXML.Line.Color = newValue;

                    OnPropertyChanged(PropertyNames.Color, oldValue, value);
                }
			}
		}

		/// <include file='property_summary.xml' path='Properties/Property[@name="Width"]/PropertySummary/para[@id="main"]'/>
		public int Width
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return _artCurveXML.Line.Width;
			}

			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);

				if (_artCurveXML.Line.Width != value)
				{
					int oldValue = Width;
					_artCurveXML.Line.Width = value;

					OnPropertyChanged(PropertyNames.Width, oldValue, value);
				}
			}
		}

		/// <include file='property_summary.xml' path='Properties/Property[@name="Style"]/PropertySummary/para[@id="main"]'/>
		/// <remarks>
		///	<para>The <see cref = "ImGearARTPenStyle.Custom"/> pen style is not supported by ImageGear .NET.</para> 
		/// </remarks>
		public ImGearARTPenStyle Style
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return (ImGearARTPenStyle)_artCurveXML.Line.Style;
			}

			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);

				if (_artCurveXML.Line.Style != (int)value)
				{
					ImGearARTPenStyle oldValue = Style;
					_artCurveXML.Line.Style = (int)value;

					OnPropertyChanged(PropertyNames.Style, oldValue, value);
				}
			}
		}

		/// <include file='property_summary.xml' path='Properties/Property[@name="Tension"]/PropertySummary/para[@id="main"]'/>
		public float Tension
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);

				return _artCurveXML.Tension;
			}

			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);

				if (_artCurveXML.Tension != value)
				{
					float oldValue = Tension;
					_artCurveXML.Tension = value;

					OnPropertyChanged(PropertyNames.Tension, oldValue, value);
				}
			}
		}
	       
		/// <include file='property_summary.xml' path='Properties/Property[@name="Opacity"]/PropertySummary/para[@id="main"]'/>
		/// <remarks>
		///	<para> The opacity is the degree of 'transparency'. Opacity ranges from 0 (transparent) to 255 (opaque). If the opacit is set to something other than 255 it should only affect the line color.</para> 
		/// <para>This property controls the transparency of marks. Opacity ranges from 0 (transparent) to 255 (opaque).</para>
		/// <para>This value controls how opaque the mark is. On the AImGearARTImageMark (and AImGearARTTextMark) the actual opacity of the mark will be multiplied by the opacity of the mark to determine the effective opacity of the mark.</para>
		/// </remarks>
		public int Opacity
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);

				return _artCurveXML.Opacity;
			}

			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);

				if (_artCurveXML.Opacity != value)
				{
					int oldValue = Opacity;
					_artCurveXML.Opacity = value;

					OnPropertyChanged(PropertyNames.Opacity, oldValue, value);
				}
			}
		}

        /// <include file='property_summary.xml' path='Properties/Property[@name="CapStyle"]/PropertySummary/para[@id="main"]'/>
        /// <remarks>
        ///	<para>Note that for .ART files created prior to ImageGear .NET version 22.3 the CapStyle property will always be <see cref = "ImGearARTCapStyle.Round"/>.</para> 
        /// </remarks>
        public ImGearARTCapStyle CapStyle
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);

                return (ImGearARTCapStyle)_artCurveXML.CapStyle;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);

                int newVal = (int)value;
                if (_artCurveXML.CapStyle != newVal)
                {
                    ImGearARTCapStyle oldVal = CapStyle;
                    _artCurveXML.CapStyle = newVal;
                    OnPropertyChanged(PropertyNames.CapStyle, oldVal, value);
                }
            }
        }
		#endregion

		#region internal
		internal ImGearARTCurve(ImGearARTCurveXML artCurveXML)
			: base(ImGearARTMarkType.CURVE)
		{
			this._artCurveXML = artCurveXML;
		}

		/// <include file='constructor_summary.xml' path='Constructors/Constructor[@name="ImGearARTCurve(ImGearARTCurveArgs args)"]/ConstructorSummary/para[@id="main"]'/>
		/// <param name="args"> A constructor through which <paramref name="args"/> is transferred.</param>
		/// <remarks>
		/// <para>Note that the attributes of the new curve mark are transferred to the newly created <see cref="ImGearARTCurve" /> object from the <paramref name="args"/> parameter.</para>
		/// <para> This constructor is designed for internal use, when ImageGear .NET reads an ART file. </para> 
		/// </remarks>
		/// <include file='method_summary.xml' path='Methods/Method[@name="IImGearARTMark.Create(Object obj, ImGearARTPage page, ImGearRectangle pageBounds)"]/OverloadSummary/para[@id="main"]'/>
		internal ImGearARTCurve(ImGearARTMarkInfo args) : base(ImGearARTMarkType.CURVE)
		{
			// Mark
			_artCurveXML.Bounds = A.F.CreateXMLRect(args.Bounds);

			// Two default points are placed first, so the mark is drawable and has valid bounds
			// even when args carries no point tag. A points tag replaces this array entirely.
			_artCurveXML.Points = new ImGearARTXMLpoint[2];
			_artCurveXML.Points[0] = A.F.CreateXMLpoint();
			_artCurveXML.Points[1] = A.F.CreateXMLpoint();

			// Curve
			Color = args.Color;
			Width = args.Width;
			Style = (ImGearARTPenStyle)args.Style;
			// Any non-zero opacity flag in args maps to the default opacity instead of a stored
			// value. This matches _ToArgs, which writes only a 0/1 flag.
			if (args.Opacity != 0)
			{
				Opacity = A.MC.FB;
			}

			// Tags
			ImGearRectangle boundsPage = args.Bounds;
			foreach (A.NamedBlock argsC in args.DB)
			{
				if (argsC.B is A.PointsBlock)
				{
					A.PointsBlock argsData = (A.PointsBlock)argsC.B;
					_artCurveXML.Points = new ImGearARTXMLpoint[argsData.E];

					for (int i = 0; i < argsData.E; i++)
					{
						ImGearPoint point = argsData.F[i];
						// Tag points are stored relative to the top-left of the page bounds.
						// Adding the offset turns them back into page coordinates; _ToArgs
						// subtracts the same offset.
						point.Offset(boundsPage.Left, boundsPage.Top);
						// SetPoint raises PointChanged for each point loaded, including during
						// construction.
						SetPoint(i, point);
					}
				}
			}
		}

		/// <include file='constructor_summary.xml' path='Constructors/Constructor[@name="ImGearARTCurve(ImGearPoint[] points, IImGearRGBQuad color)"]/ConstructorSummary/para[@id="main"]'/>
		/// <param name="points">An array of <see cref="ImGearPoint"/> objects containing the points of the ImGearARTCurve object.</param>
		/// <param name="color">An <see cref="IImGearRGBQuad"/> object representing the color of the new curve mark.</param>
		/// <remarks>
		/// <para>Note that all other properties of the <see cref="ImGearARTCurve" /> object are being initialized to default values.</para>
		/// </remarks>
		public ImGearARTCurve(ImGearPoint[] points, IImGearRGBQuad color)
			: base(ImGearARTMarkType.CURVE)
		{
			// The points must be non-empty, because points[0] seeds the bounds. An empty array
			// throws before any point is stored.
			_artCurveXML.Points = new ImGearARTXMLpoint[points.GetLength(0)];

			ImGearRectangle boundsPage = new ImGearRectangle(points[0].X, points[0].Y, 0, 0);

			for (int index = 0; index < points.GetLength(0); index++)
			{
				_artCurveXML.Points[index] = A.F.CreateXMLpoint(points[index]);

				boundsPage.Join(points[index]);
			}


			_artCurveXML.Bounds = A.F.CreateXMLRect(boundsPage);
			
			Color = color;
		}

		/// <include file='constructor_summary.xml' path='Constructors/Constructor[@name="ImGearARTCurve(ImGearPoint[] points, IImGearRGBQuad color, ImGearARTPenStyle style, Int32 width, Single tension, Int32 opacity)"]/ConstructorSummary/para[@id="main"]'/>
		/// <param name="points">An array of <see cref="ImGearPoint"/> objects containing the points of the ImGearARTCurve object.</param>
		/// <param name="color">An <see cref="IImGearRGBQuad"/> object representing the color of the new curve mark.</param>
		/// <param name="style">An <see cref="ImGearARTPenStyle"/> object representing the style of the pen when drawing the new curve mark.</param>
		/// <param name="width">An <see cref="Int32"/> object representing the point width.</param>
		/// <param name="tension">A <see cref="Single"/> parameter representing the tension of the new curve mark.</param>
		/// <param name="opacity">An <see cref="Int32"/> object representing the optical transparency of the new curve.</param>
		/// <remarks>
		/// <para>All the properties of the new curve are being initialized based on the parameters</para>
		/// </remarks>
		public ImGearARTCurve(ImGearPoint[] points, IImGearRGBQuad color, ImGearARTPenStyle style, int width, float tension, int opacity)
			: base(ImGearARTMarkType.CURVE)
		{
			_artCurveXML.Points = new ImGearARTXMLpoint[points.GetLength(0)];

			ImGearRectangle boundsPage = new ImGearRectangle(points[0].X, points[0].Y, 0, 0);

			for (int index = 0; index < points.GetLength(0); index++)
			{
				_artCurveXML.Points[index] = A.F.CreateXMLpoint(points[index]);

				boundsPage.Join(points[index]);
			}

			_artCurveXML.Bounds = A.F.CreateXMLRect(boundsPage);

			Color = color;

			Style = style;

			Width = width;

			Tension = tension;

			Opacity = opacity;
		}

		internal override void WriteToXml(ImGearARTMarkInfo args)
		{
			args.Bounds = A.F.CreateRect(_artCurveXML.Bounds);
			args.Color = new ImGearRGBQuad(Color);
			args.Width = Width;
			args.Style = (int)Style;
			// The args format keeps only whether the mark is translucent. Any opacity below 255
			// becomes 1, and the exact level is lost.
			if (Opacity < 255)
			{
				args.Opacity = 1;
			}

			A.PointsBlock pointsData = new A.PointsBlock(_artCurveXML.Points.Length);
			// Bounds is computed from the points, so the offsets match the origin the args
			// constructor adds back.
			ImGearRectangle boundsPage = Bounds;
			for (int i = 0; i < NumberOfPoints; i++)
			{
				pointsData.F[i] = GetPoint(i);
				pointsData.F[i].Offset(-boundsPage.Left, -boundsPage.Top);
			}

			args.GB(A.DE.B(4031), pointsData);
		}
		
		internal ImGearARTCurveXML _ToXML()
		{
			return _artCurveXML;
		}

		internal override Object GetState()
		{
			return _ToXML();
		}

		internal override void Draw(A.MB args, System.Drawing.Graphics graphicsCtx)
		{
			// A zero width or no colour draws nothing. This also avoids building a pen that GDI+
			// would give a one-pixel width.
			if (Color != null && Width != 0)
			{
				// Width is kept in device units, while the pen is used on a design-space context,
				// so it is converted first.
				float designWidth = args.Context.V(Width);
				// The pen is not disposed here, so each draw leaves its release to the finalizer.
				System.Drawing.Pen pen = new System.Drawing.Pen(args.CreateColor(Opacity, (int)Color.Red, (int)Color.Green, (int)Color.Blue), designWidth);
                ImGearARTBorder.DASHSTYLE(pen, Style);

				System.Drawing.Point[] points = new System.Drawing.Point[_artCurveXML.Points.Length];
				for (int i = 0; i < _artCurveXML.Points.Length; i++)
				{
					ImGearPoint point = A.F.CreatePoint(_artCurveXML.Points[i].X, _artCurveXML.Points[i].Y);
					points[i] = args.Context.T(point);
				}
                // Cap styles other than Flat and Round leave the pen's caps as SetPenStyle left
                // them.
                switch (CapStyle)
                {
                    case ImGearARTCapStyle.Flat:
                        pen.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
                        pen.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
                        pen.DashCap = System.Drawing.Drawing2D.DashCap.Flat;
                        break;
                    case ImGearARTCapStyle.Round:
                        pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                        pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                        pen.DashCap = System.Drawing.Drawing2D.DashCap.Round;
				        break;
                }

                // GDI+ DrawCurve draws a cardinal spline through every point using this tension.
                // GetRenderBounds has to model the same curve.
                graphicsCtx.DrawCurve(pen, points, _artCurveXML.Tension);
			}
		}

		internal override void Draw(A.IMarkRenderer callback, A.K imagePage, A.G window)
		{
			if (callback != null)
			{
				callback.Draw(this, imagePage, window);
			}
		}

		internal override ImGearARTMarkHitTest HitTest(ImGearDoublePoint hitPagePointCtx, A.K imagePage, A.G window, bool fuzzy)
        {
            // With no renderer registered, a curve is never hit.
            if (ImGearARTPage.MarkRenderer != null)
            {
                return ImGearARTPage.MarkRenderer.HitTest(this, hitPagePointCtx, imagePage, window, fuzzy);
            }
            else
            {
                return ImGearARTMarkHitTest.OUTSIDE;
            }
		}


		internal override void VersionInitialize(ImGearARTMarkType type)
		{
			_artCurveXML.Mark.Type = (int)type;
		}
		#endregion

		#region ImGearART Internal Functionality

		/// <include file='method_summary.xml' path='Methods/Method[@name="ImGearARTMark.Move(int offsetX, int offsetY)"]/MethodSummary/para[@id="main"]'/>
		public override void Move(int offsetX, int offsetY)
        {
			CheckAccessRights(ImGearARTAccessRights.Move);

            // Bounds is moved along with the points, so the stored rectangle stays in step without
            // being recomputed.
            _artCurveXML.Bounds.X += offsetX;
            _artCurveXML.Bounds.Y += offsetY;

            // The points are reference objects that are changed in place, so no write-back into
            // the array is needed.
            foreach (ImGearARTXMLpoint point in _artCurveXML.Points)
            {
                point.X += offsetX;
                point.Y += offsetY;
            }

            OnPropertyChanged(PropertyNames.Points);
            OnMarkMoved(offsetX, offsetY);
        }

		/// <include file='method_summary.xml' path='Methods/Method[@name="ImGearARTMark.Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)"]/MethodSummary/para[@id="main"]'/>
		/// <remarks>
		/// <para>Note that the angle of rotation must always be divisible by 90. </para>
		/// </remarks>
		public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
		{
			// Unlike Move, Rotate and Flip do not check access rights and leave the stored Bounds
			// as it was. _OnMarkToXML recomputes the bounds before saving.
			for (int index = 0 ; index < _artCurveXML.Points.Length ; index++)
			{
				ImGearPoint newPoint = ImGearARTMark.RotatePointCounterClockwise(center, A.F.CreatePoint(_artCurveXML.Points[index]), rotationAngle);
				_artCurveXML.Points[index] = A.F.CreateXMLpoint(newPoint);
			}

			OnPropertyChanged(PropertyNames.Points);
			OnMarkRotated(center, rotationAngle);
		}

		/// <include file='method_summary.xml' path='Methods/Method[@name="ImGearARTMark.Flip(ImGearPoint center, ImGearFlipModes flipMode)"]/MethodSummary/para[@id="main"]'/>
		public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
		{
			for (int index = 0 ; index < _artCurveXML.Points.Length ; index++)
			{
				ImGearPoint newPoint = ImGearARTMark.FlipPoint(center, A.F.CreatePoint(_artCurveXML.Points[index]), flipMode);
				_artCurveXML.Points[index] = A.F.CreateXMLpoint(newPoint);
			}

			OnPropertyChanged(PropertyNames.Points);
			OnMarkFlipped(center, flipMode);
		}

		/// <include file='method_summary.xml' path='Methods/Method[@name="ImGearARTMark.Scale(Double scaleX, Double scaleY)"]/MethodSummary/para[@id="main"]'/>                    
		/// <remarks>
		///	<para>Note that both scaling factors must be clearly defined and cannot be 0 or less.  </para>     
		/// </remarks>
		public override void Scale(double scaleX, double scaleY)
		{
			// The per-point SetPoint calls and the width change go into one grouped history entry,
			// closed only if this call was the one that opened it.
			bool isHandlersProceed = BeginChange();
			for (int index = 0; index < _artCurveXML.Points.Length; index++)
			{
				ImGearPoint newPoint = ScalePoint(
					A.F.CreatePoint(_artCurveXML.Points[index]),
					scaleX,
					scaleY);
				SetPoint(index, newPoint);
			}

			//make sure mark width is not less than 1
			if (_artCurveXML.Line != null)
				Width = ImGearARTMark.EnlargeLine(_artCurveXML.Line.Width, scaleX, scaleY);

			if (isHandlersProceed)
				EndChange();

			OnMarkScaled(scaleX, scaleY);
		}

		/// <include file='method_summary.xml' path='Methods/Method[@name="IImGearARTMark.GetRenderBounds(IImGearPageDisplay pageDisplay)"]/MethodSummary/para[@id="main"]'/>
		/// <include file='method_summary.xml' path='Methods/Method[@name="IImGearARTMark.GetRenderBounds(IImGearPage page)"]/OverloadSummary/para[@id="main"]'/>
		[SuppressMessage("Microsoft.Globalization", "CA1303")]
        public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
        {
            A.N coordsDraw = new A.N(pageDisplay);

            // This needs at least two points, because Points[1] and Points[maxIndex - 1] are read
            // below. A single-point curve makes maxIndex 0 and Points[1] throws. Points builds a
            // new array on every access, so each indexing in this method copies all points.
            int maxIndex = Points.Length - 1;
            ImGearPoint firstPoint = Points[0];
            ImGearPoint lastPoint = Points[maxIndex];
            
            int deviceWidth = coordsDraw.J(Width);
            // Widths of 0 or 1 are not padded. Wider pens grow by half again, truncated, so a
            // width of 5 becomes 5 + 2 = 7.
            if (deviceWidth > 1)
            {
                // 50% border to ensure antialiasing is contained
                deviceWidth = deviceWidth + (int)(deviceWidth * 0.5);
            }

            // The end segments are extended using the cap style, because a flat or round cap can
            // reach past the end point along the segment direction. The spline samples below only
            // cover the path's centre line.
            coordsDraw.F(Points[0], Points[1], deviceWidth, CapStyle);
            coordsDraw.F(Points[maxIndex], Points[maxIndex - 1], deviceWidth, CapStyle);

            /*This is a quick and dirty way of determining the actual render bounds of the curve
             * This works by taking the 4 points requried to calculate the next point on the cardinal spline.
             * For each x value between 0.00 and 1.00 (non inclusive), the x and y is calculated on the
             * curve based on those 4 points using the below algorithm. (see resources for more info:
             * http://zing.ncsl.nist.gov/nist-html/hef96/ccs9604/node4.html
             *     
             * To determine the actual maximum bounds, we calcuate the x and y from 0.00 to 1.00 at .01 increments
             * On these points, we hold the maximum x and y, and use those to calculate the final
             * bounds.
             */

            float tension = 1.0f - (2.0f * Tension);
            ImGearPoint[] controlPoints = new ImGearPoint[4];
            // There is one segment per pair of consecutive points, so n points give n - 1
            // segments. Each segment's sampled extremes are added to the bounds separately.
            for (int i = 0; i < maxIndex; i++)
            {
                // The first and last segments have no outer neighbour, so the end point is
                // repeated. This makes the tangent at the curve's ends depend only on the adjacent
                // chord.
                controlPoints[0] = (i == 0) ? Points[0] : Points[i - 1];
                controlPoints[1] = Points[i];
                controlPoints[2] = Points[i + 1];
                // When i is maxIndex - 1, Points[i + 2] would be past the end. The last point is
                // reused instead, which keeps the index inside the array.
                controlPoints[3] = (i == maxIndex - 1) ? Points[maxIndex] : Points[i + 2];

                /* Params 1,2,4,5 from the referenced algorithm
                 * author recommended using 9 but maximum of 1 point was missed even with a tension
                 * of 0.3 current code results in maximum of 1-2 pixels being off with tension of 0.
                 * A greater number of points could be used to come up with a more accurate bound
                 */
                int maxDeviceX = Int32.MinValue;
                int maxDeviceY = Int32.MinValue;
                int minDeviceX = Int32.MaxValue;
                int minDeviceY = Int32.MaxValue;

                // Tangent for a cardinal spline: (1 - tension) times half the chord between the
                // neighbours. With tension computed as 1 - 2 * Tension, the factor 1 - tension
                // equals 2 * Tension, so each tangent is Tension times the chord. For example,
                // with Tension 0.5 and neighbours at X 0 and X 20, aTx is 10.
                float aTx = (1f - tension) * (controlPoints[2].X - controlPoints[0].X) / 2f;
                float bTx = (1f - tension) * (controlPoints[3].X - controlPoints[1].X) / 2f;
                float aTy = (1f - tension) * (controlPoints[2].Y - controlPoints[0].Y) / 2f;
                float bTy = (1f - tension) * (controlPoints[3].Y - controlPoints[1].Y) / 2f;

                int deviceX;
                int deviceY;
                for (float step = 0f; step <= 1f; step += .01f)
                {
                    // Evaluates the cubic Hermite segment from controlPoints[1] to
                    // controlPoints[2], with aT and bT as the start and end tangents. At step 0
                    // the basis weights are 1, 0, 0, 0 and the result is controlPoints[1]; at step
                    // 1 they are 0, 0, 1, 0 and the result is controlPoints[2]. Repeated float
                    // addition of 0.01 can leave step just above 1 after a hundred steps, so the
                    // final sample at exactly 1 may be skipped.
                    deviceX = (int)Math.Round((2f * step * step * step - 3f * step * step + 1f) * controlPoints[1].X + (step * step * step - 2f * step * step + step) * aTx + (-2f * step * step * step + 3f * step * step) * controlPoints[2].X + (step * step * step - step * step) * bTx);
                    deviceY = (int)Math.Round((2f * step * step * step - 3f * step * step + 1f) * controlPoints[1].Y + (step * step * step - 2f * step * step + step) * aTy + (-2f * step * step * step + 3f * step * step) * controlPoints[2].Y + (step * step * step - step * step) * bTy);

                    maxDeviceX = Math.Max(maxDeviceX, deviceX);
                    maxDeviceY = Math.Max(maxDeviceY, deviceY);
                    minDeviceX = Math.Min(minDeviceX, deviceX);
                    minDeviceY = Math.Min(minDeviceY, deviceY);
                }

                // the calculated points are center points of the path of the curve, deviceWidth is subtracted/added to each
                // to account for the actual dimensions of the curve (which is width deviceWidth)
                coordsDraw.I(
                    new ImGearPoint(
                        minDeviceX - (deviceWidth / 2),
                        minDeviceY - (deviceWidth / 2)));

                coordsDraw.I(
                    new ImGearPoint(
                        maxDeviceX + (deviceWidth / 2),
                        maxDeviceY + (deviceWidth / 2)));
            }     
            
            // Selection handles are drawn around the points, so the bounds are widened by 4 to
            // keep the handles inside the redraw area.
            coordsDraw.H(this.SelectionType, this.SelectionPoints,
                4, this.Bounds, 4);

            return coordsDraw.C();
        }		
		#endregion

        ///<summary>Called just before the mark is sent to the server (or to disk) so that it can assign its temporary data to the XML. </summary>
		internal override void ResetState()
		{
			// Stored bounds can go stale after a rotate, flip or scale. They are refreshed from
			// the points just before serialisation.
			if(_artCurveXML != null)
            _artCurveXML.Bounds = A.F.CreateXMLRect((ImGearRectangle)this.Bounds);

			if (_artCurveXML!= null && _artCurveXML.Mark != null)
			{
                _artCurveXML.Mark.UserData = GetUserData();
				WriteUserDataAttributes(_artCurveXML.Mark);
			}
		}

        ///<summary>Called just after the mark is retrieved from the server (or from disk) so that it can assign data from the XML to its temporary.</summary>
        internal override void ApplyState(A.NB infoCtx)
		{
			// The user data is dropped and then read back from the freshly loaded XML.
			m_UserData = null;

			if (_artCurveXML != null)
			{
                // User data and tags are restored only when bytes are present. An empty or missing
                // block leaves both as they are.
                if (_artCurveXML.Mark != null && _artCurveXML.Mark.UserData != null && _artCurveXML.Mark.UserData.Length > 0)
                {
                    SetUserData(_artCurveXML.Mark.UserData);
                    SetUserDataAttributes(_artCurveXML.Mark);
                }
			}
		}
    }
}
