using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Globalization;
using ImageGear.ART.XML;
using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.ART
{
	/// <summary>
	/// Holds a polygon ruler.
	/// </summary>
	public class ImGearARTPolyRuler : ImGearARTMark, IImGearARTPolyRuler
	{
		/// <summary>
		/// Raises the <see cref="ImGearARTPolyRuler.PointAdded"/> event.
		/// </summary>
		/// <param name="e">An <see cref="ImGearARTMarkPointEventArgs"/> that contains the event data.</param>
		protected void OnPointAdded(ImGearARTMarkPointEventArgs e)
		{
			// The handler list is read for null before it is invoked, so raising with no
			// subscribers does nothing.
			if (PointAdded != null)
			{
				PointAdded(this, e);
			}
		}

		/// <summary>
		/// Occurs when point has been added to the ruler.
		/// </summary>
		public event ImGearARTMarkPointEventHandler PointAdded;

		/// <summary>
		/// Raises the <see cref="ImGearARTPolyRuler.PointChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="ImGearARTMarkPointEventArgs"/> that contains the event data.</param>
		protected void OnPointChanged(ImGearARTMarkPointEventArgs e)
		{
			if (PointChanged != null)
			{
				PointChanged(this, e);
			}
		}

		/// <summary>
		/// Occurs when point has been changed on the ruler.
		/// </summary>
		public event ImGearARTMarkPointEventHandler PointChanged;

		/// <summary>
		/// Raises the <see cref="ImGearARTPolyRuler.PointsRemoved"/> event.
		/// </summary>
		/// <param name="e">An <see cref="ImGearARTMarkEventArgs"/> that contains the event data.</param>
		protected void OnPointsRemoved(ImGearARTMarkEventArgs e)
		{
			if (PointsRemoved != null)
			{
				PointsRemoved(this, e);
			}
		}

		/// <summary>
		/// Occurs when points has been removed from the ruler.
		/// </summary>
		public event ImGearARTMarkEventHandler PointsRemoved;

		#region Variables

		private ImGearARTPolyRulerXML _polyRuler = A.F.CreateXMLpolyrule();

		/// <summary>
		/// Holds if legacy Ruler rendering is used. 
		/// </summary>
		private bool isLegacyRulerAppearance = ImGearART.IsLegacyRulerAppearanceModeEnabled;

		#endregion Variables

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="ImGearARTPolyRuler"/> class.
		/// </summary>
		/// <param name="points"> Bounding points. </param>
		/// <param name="color"> Ruler color. </param>
		public ImGearARTPolyRuler(ImGearPoint[] points, IImGearRGBQuad color)
			: base(ImGearARTMarkType.POLYRULER)
		{
			_polyRuler.Points = new ImGearARTXMLpoint[points.Length];

			// The bounds grow from a zero-size rectangle at the first point. An empty array fails
			// here before anything is stored.
			ImGearRectangle bounds = new ImGearRectangle(points[0].X, points[0].Y, 0, 0);
			for (int i = 0; i < points.Length; ++i)
			{
				_polyRuler.Points[i] = A.F.CreateXMLpoint(points[i]);
				bounds.Join(points[i]);
			}
			_polyRuler.Bounds = A.F.CreateXMLRect(bounds);

			Color = color;
			// The label defaults to the resource string. The XML-data constructor keeps whatever
			// the XML held instead.
			Label = ImGearRes.GetString(ImGearResID.ARTPOLYRULERLABEL);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ImGearARTPolyRuler"/> class.
		/// </summary>
		/// <param name="points"> Bounding points. </param>
		/// <param name="color"> Ruler color. </param>
		/// <param name="resolution"> Resolution to be used for ruler calculation. </param>
		public ImGearARTPolyRuler(ImGearPoint[] points, IImGearRGBQuad color, IImGearResolution resolution)
			: base(ImGearARTMarkType.POLYRULER)
		{
			_polyRuler.Points = new ImGearARTXMLpoint[points.Length];

			ImGearRectangle bounds = new ImGearRectangle(points[0].X, points[0].Y, 0, 0);
			for (int i = 0; i < points.Length; ++i)
			{
				_polyRuler.Points[i] = A.F.CreateXMLpoint(points[i]);
				bounds.Join(points[i]);
			}
			_polyRuler.Bounds = A.F.CreateXMLRect(bounds);

			Color = color;
			Label = ImGearRes.GetString(ImGearResID.ARTPOLYRULERLABEL);

			// ensure current units are pixels per meter:
			resolution.ConvertUnits(ImGearResolutionUnits.METERS);

			// make all sides of polyruler 1:1000 of distance in meters:
			AspectNumeratorX = AspectNumeratorY = 1000;
			// The value is rounded to an int. A resolution under 0.5 pixels per meter gives a
			// denominator of 0, and every segment length then divides by zero.
			AspectDenominatorX = 1 * (int)Math.Round((double)resolution.XNumerator / resolution.XDenominator);
			AspectDenominatorY = 1 * (int)Math.Round((double)resolution.YNumerator / resolution.YDenominator);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ImGearARTPolyRuler"/> class.
		/// </summary>
		/// <param name="points"> Bounding points. </param>
		/// <param name="color"> Ruler color. </param>
		/// <param name="style"> Ruler pen style. </param>
		/// <param name="width"> Ruler line width. </param>
		/// <param name="opacity"> Ruler opacity. </param>
		/// <param name="aspectNumeratorX"> Ruler aspect ratio equation numerator. </param>
		/// <param name="aspectDenominatorX"> Ruler aspect ratio equation denominator. </param>
		/// <param name="aspectNumeratorY"> Ruler aspect ratio equation numerator. </param>
		/// <param name="aspectDenominatorY"> Ruler aspect ratio equation denominator. </param>
		/// <param name="startLineLength"> Start line length. </param>
		/// <param name="endLineLength"> End line length. </param>
		/// <param name="precision"> Distance precision. </param>
		/// <param name="label"> Ruler label. </param>
		/// <param name="fontName"> Font name. </param>
		/// <param name="fontSize"> Font size. </param>
		/// <param name="fontStyle"> Font style. </param>
		public ImGearARTPolyRuler(ImGearPoint[] points, IImGearRGBQuad color, ImGearARTPenStyle style, int width, int opacity, int aspectNumeratorX,
			int aspectDenominatorX, int aspectNumeratorY, int aspectDenominatorY, int startLineLength, int endLineLength, int precision, string label,
			string fontName, float fontSize, ImGearARTFontStyles fontStyle)
			: base(ImGearARTMarkType.POLYRULER)
		{
			_polyRuler.Points = new ImGearARTXMLpoint[points.Length];

			ImGearRectangle bounds = new ImGearRectangle(points[0].X, points[0].Y, 0, 0);
			for (int i = 0; i < points.Length; ++i)
			{
				_polyRuler.Points[i] = A.F.CreateXMLpoint(points[i]);
				bounds.Join(points[i]);
			}
			_polyRuler.Bounds = A.F.CreateXMLRect(bounds);

			Color = color;
			Width = width;
			Style = style;
			Opacity = opacity;
			AspectNumeratorX = aspectNumeratorX;
			AspectDenominatorX = aspectDenominatorX;
			AspectNumeratorY = aspectNumeratorY;
			AspectDenominatorY = aspectDenominatorY;
			StartLineLength = startLineLength;
			EndLineLength = endLineLength;
			Precision = precision;
			Label = label;
			FontName = fontName;
			FontSize = fontSize;
			FontStyleART = fontStyle;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ImGearARTPolyRuler"/> class from its XML data.
		/// </summary>
		/// <param name="polyRuler"> Ruler XML data. </param>
		internal ImGearARTPolyRuler(ImGearARTPolyRulerXML polyRuler)
			: base(ImGearARTMarkType.POLYRULER)
		{
			// The XML object is taken as given, and later property writes modify it directly.
			_polyRuler = polyRuler;
		}

		#endregion Construction

		#region Properties

		#region Mark
		/// <summary>
		/// Gets or sets a value indicating whether current <see cref="ImGearARTMark"/> is visible.
		/// </summary>
		/// <value>A <b>Boolean</b> value indicating whether mark is visible.</value>
		public override bool Visible
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return _polyRuler.Mark.Visible;
			}
			set
			{
				CheckState(ImGearARTAccessRights.Edit);
				if (_polyRuler.Mark.Visible != value)
				{
					// The old value is captured before the write, so the change event reports both
					// values.
					bool val = Visible;
					_polyRuler.Mark.Visible = value;
					OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKVISIBLE), val, value);
				}
			}
		}

		/// <summary>
		/// Gets the mark type.
		/// </summary>
		/// <value>A <see cref="ImGearARTMarkType"/> enumerator that signifies the mark type.</value>
		public override ImGearARTMarkType Type
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return (ImGearARTMarkType)_polyRuler.Mark.Type;
			}
		}

		/// <summary>
		/// Gets bounding rectangle for current <see cref="ImGearARTMark"/>.
		/// </summary>
		/// <value>A <see cref="ImGearRectangle"/> that defines current <see cref="ImGearARTMark"/> bounding rectangle.</value>
		public override ImGearRectangle Bounds
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				// The bounds are recomputed from the live points on every read.
				ImGearPoint point = GetPoint(0);
				ImGearRectangle bounds = new ImGearRectangle(point.X, point.Y, 0, 0);
				for (int i = 1; i < NumberOfPoints; ++i)
					bounds.Join(GetPoint(i));
				return bounds;
			}
		}
		#endregion Mark

		#region Points

		/// <summary>
		/// Gets the points that rule located on.
		/// </summary>
		/// <value>Array of points.</value>
		/// <remarks>
		/// The <see cref="Points"/> is <b>read-only property</b>.
		/// </remarks>
		[Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTPolyRuler.SelectionPoints property instead.")]
		public ImGearPoint[] Points
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				ImGearPoint[] result = new ImGearPoint[NumberOfPoints];
				for (int i = 0; i < result.GetLength(0); ++i)
				{
					result[i] = A.F.CreatePoint(_polyRuler.Points[i].X, _polyRuler.Points[i].Y);
				}
				return result;
			}
		}

		/// <summary>
		/// Adds a new point.
		/// </summary>
		/// <param name="point">The new point.</param>
		public void AddPoint(ImGearPoint point)
		{
			// Check access rights
			CheckState(ImGearARTAccessRights.Edit);

			// After the resize, NumberOfPoints already reports the new length, so NumberOfPoints -
			// 1 is the freshly added slot.
			Array.Resize(ref _polyRuler.Points, NumberOfPoints + 1);
			_polyRuler.Points[NumberOfPoints - 1] = A.F.CreateXMLpoint(point);

			OnPointAdded(new ImGearARTMarkPointEventArgs(point, this));
		}

		/// <summary>
		/// Removes points from ruler.
		/// </summary>
		/// <param name="index">The beginning index.</param>
		/// <param name="count">The count of points to remove.</param>
		public void RemovePoints(int index, int count)
		{
			// Check access rights
			CheckState(ImGearARTAccessRights.Edit);

			// Only the upper end is checked. The count of kept points is NumberOfPoints - count,
			// and the two loops copy the points before index and after index + count into it.
			if (index + count > NumberOfPoints)
			{
				ImGearException.ThrowError(ImGearErrorCodes.ARGUMENT_OUT_OF_RANGE, ImGearRes.GetString(ImGearResID.ERRARGOUTOFRANGE));
			}

			int tempSize = NumberOfPoints - count;
			ImGearARTXMLpoint[] removedPoints = new ImGearARTXMLpoint[tempSize];
			for (int i = 0; i < index; i++)
			{
				removedPoints[i] = _polyRuler.Points[i];
			}
			for (int i = index + count; i < NumberOfPoints; i++)
			{
				removedPoints[i - count] = _polyRuler.Points[i];
			}

			// The removed points are captured from the old array before it is replaced, so the
			// event reports the actual values that were removed.
			ImGearPoint[] eventPoints = new ImGearPoint[count];
			for (int i = 0; i < count; i++)
			{
				eventPoints[i] = A.F.CreatePoint(_polyRuler.Points[i + index]);
			}
			// Stored bounds are not touched here. The Bounds property recomputes from the points,
			// and UpdateXmlBounds copies the result into the XML later.
			_polyRuler.Points = removedPoints;
			OnPointsRemoved(new ImGearARTPointsRemovedEventArgs(index, eventPoints, this));
		}

		/// <summary>
		/// Gets number of points that ruler is located on.
		/// </summary>
		/// <value>The number of points.</value>
		[Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTPolyRuler.SelectionPoints.Count property instead.")]
		public int NumberOfPoints
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return _polyRuler.Points.GetLength(0);
			}
			set
			{
				// The setter checks edit rights but does not change the point count. Use AddPoint
				// or RemovePoints for that.
				CheckState(ImGearARTAccessRights.Edit);
			}
		}

		#endregion Points

		#region Line

		/// <summary>
		/// Gets or sets the ruler color.
		/// </summary>
		/// <value>A <see cref="IImGearRGBQuad"/> that specifies the ruler color.</value>
		public IImGearRGBQuad Color
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return A.F.CreateColor(_polyRuler.Line.Color);
			}
			set
			{
				CheckState(ImGearARTAccessRights.Edit);

				ImGearARTXMLrgb newColor = A.F.CreateXMLrgb(value);
				// The comparison uses the converted XML color, so setting an equal color raises no
				// event.
				if (_polyRuler.Line.Color != newColor)
				{
					IImGearRGBQuad oldValue = Color;
					_polyRuler.Line.Color = newColor;
					OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKCOLOR), oldValue, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the ruler line width.
		/// </summary>
		/// <value>A value that specifies the ruler line width.</value>
		public int Width
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return _polyRuler.Line.Width;
			}
			set
			{
				CheckState(ImGearARTAccessRights.Edit);

				if (_polyRuler.Line.Width != value)
				{
					int val = Width;
					_polyRuler.Line.Width = value;
					OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKWDTH), val, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the ruler line style.
		/// </summary>
		/// <value>A <see cref="ImGearARTPenStyle"/> enumerator that specifies the ruler line style.</value>
		public ImGearARTPenStyle Style
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return (ImGearARTPenStyle)_polyRuler.Line.Style;
			}
			set
			{
				CheckState(ImGearARTAccessRights.Edit);

				if (_polyRuler.Line.Style != (int)value)
				{
					ImGearARTPenStyle val = Style;
					_polyRuler.Line.Style = (int)value;
					OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKSTYLE), val, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets ruler line opacity.
		/// </summary>
		/// <value>A value.</value>
		public int Opacity
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return _polyRuler.Opacity;
			}
			set
			{
				CheckState(ImGearARTAccessRights.Edit);
				if (_polyRuler.Opacity != value)
				{
					int val = Opacity;
					_polyRuler.Opacity = value;
					OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKOPACITY), val, value);
				}
			}
		}

		#endregion Line

		#region Weight & Measurement

		/// <summary>
		/// Gets or sets ruler aspect ratio equation numerator.
		/// </summary>
		/// <value>A value.</value>
		public int AspectNumeratorX
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return _polyRuler.AspectNumeratorX;
			}
			set
			{
				CheckState(ImGearARTAccessRights.Edit);
				if (_polyRuler.AspectNumeratorX != value)
				{
					int val = AspectNumeratorX;
					_polyRuler.AspectNumeratorX = value;
					OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKASPECTNUMERATORX), val, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets ruler aspect ratio equation denominator.
		/// </summary>
		/// <value>A value.</value>
		public int AspectDenominatorX
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return _polyRuler.AspectDenominatorX;
			}
			set
			{
				CheckState(ImGearARTAccessRights.Edit);
				if (_polyRuler.AspectDenominatorX != value)
				{
					int val = AspectDenominatorX;
					_polyRuler.AspectDenominatorX = value;
					OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKASPECTDENOMINATORX), val, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets ruler aspect ratio equation numerator.
		/// </summary>
		/// <value>A value.</value>
		public int AspectNumeratorY
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return _polyRuler.AspectNumeratorY;
			}
			set
			{
				CheckState(ImGearARTAccessRights.Edit);
				if (_polyRuler.AspectNumeratorY != value)
				{
					int val = AspectNumeratorY;
					_polyRuler.AspectNumeratorY = value;
					OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKASPECTNUMERATORY), val, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets ruler aspect ratio equation denominator.
		/// </summary>
		/// <value>A value.</value>
		public int AspectDenominatorY
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return _polyRuler.AspectDenominatorY;
			}
			set
			{
				CheckState(ImGearARTAccessRights.Edit);
				if (_polyRuler.AspectDenominatorY != value)
				{
					int val = AspectDenominatorY;
					_polyRuler.AspectDenominatorY = value;
					OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKASPECTDENOMINATORY), val, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the start line length.
		/// </summary>
		/// <value>An <see cref="int"/> that specifies the length of the start line, given in pixels.</value>
		public int StartLineLength
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return _polyRuler.StartLineLength;
			}
			set
			{
				CheckState(ImGearARTAccessRights.Edit);
				if (_polyRuler.StartLineLength != value)
				{
					int val = StartLineLength;
					_polyRuler.StartLineLength = value;
					OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKSTARTLINELENGTH), val, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the end line length.
		/// </summary>
		/// <value>An <see cref="int"/> that specifies the length of the end line, given in pixels.</value>
		public int EndLineLength
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return _polyRuler.EndLineLength;
			}
			set
			{
				CheckState(ImGearARTAccessRights.Edit);
				if (_polyRuler.EndLineLength != value)
				{
					int val = EndLineLength;
					_polyRuler.EndLineLength = value;
					OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKENDELINELENGTH), val, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets distance precision.
		/// </summary>
		/// <value>A <b>Int32</b> value.</value>
		public int Precision
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return _polyRuler.Precision;
			}
			set
			{
				CheckState(ImGearARTAccessRights.Edit);
				if (_polyRuler.Precision != value)
				{
					int val = Precision;
					_polyRuler.Precision = value;
					OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKPRECISION), val, value);
				}
			}
		}

		#endregion Weight & Measurement

		#region Text & Label

		/// <summary>
		/// Gets or sets the ruler label.
		/// </summary>
		/// <value>A value that specifies the ruler label.</value>
		public string Label
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return _polyRuler.Label;
			}
			set
			{
				CheckState(ImGearARTAccessRights.Edit);
				if (_polyRuler.Label != value)
				{
					string val = Label;
					_polyRuler.Label = value;
					OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKLABEL), val, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the ruler font name.
		/// </summary>
		/// <value>A value that specifies the ruler font name.</value>
		public string FontName
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return _polyRuler.Font.Name;
			}
			set
			{
				CheckState(ImGearARTAccessRights.Edit);
				if (_polyRuler.Font.Name != value)
				{
					string val = FontName;
					_polyRuler.Font.Name = value;
					OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKFONTNAME), val, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the ruler font size.
		/// </summary>
		/// <value>A value that specifies the ruler font size.</value>
		public float FontSize
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return _polyRuler.Font.Size;
			}
			set
			{
				CheckState(ImGearARTAccessRights.Edit);
				if (_polyRuler.Font.Size != value)
				{
					float val = FontSize;
					_polyRuler.Font.Size = value;
					OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKFONTSIZE), val, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the font style.
		/// </summary>
		/// <value>An <see cref="ImGearARTFontStyles"/> enumerator that specifies the ruler font style.</value>
		public ImGearARTFontStyles FontStyleART
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return (ImGearARTFontStyles)_polyRuler.Font.Style;
			}
			set
			{
				CheckState(ImGearARTAccessRights.Edit);
				if (_polyRuler.Font.Style != (int)value)
				{
					ImGearARTFontStyles val = FontStyleART;
					_polyRuler.Font.Style = (int)value;
					OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKFONTSTYLE), val, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the Per Page Multiplier is disabled for the font.
		/// </summary>
		/// <value>A <b>Boolean</b> value indicating whether the Per Page Multiplier is disabled for the font.</value>
		public bool FontDisablePPM
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return _polyRuler.Font.DisablePPM;
			}
			set
			{
				CheckState(ImGearARTAccessRights.Edit);
				if (_polyRuler.Font.DisablePPM != value)
				{
					bool val = FontDisablePPM;
					_polyRuler.Font.DisablePPM = value;
					OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKFONTDISABLEPPM), val, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the polygon's label is shown or hidden.
		/// </summary>
		/// <value>A <b>Boolean</b> value indicating whether polygon's label is shown or hidden.</value>
		public bool IsLabelVisible
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return _polyRuler.IsLabelVisible;
			}
			set
			{
				CheckState(ImGearARTAccessRights.Edit);
				if (_polyRuler.IsLabelVisible != value)
				{
					bool val = IsLabelVisible;
					_polyRuler.IsLabelVisible = value;
					OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKPOLYGONLABELVISIBLE), val, value);
				}
			}
		}

		#endregion Text & Label

		#region Selection

		/// <summary>
		/// Gets the selection type for the mark.
		/// </summary>
		/// <value>An <see cref="ImGearARTSelectionType"/> that represents selection type for the mark.</value>
		public override ImGearARTSelectionType SelectionType
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return ImGearARTSelectionType.PointList;
			}
		}

		/// <summary>
		/// Gets the collection of points used for mark selection.
		/// </summary>
		/// <value>A <see cref="ReadOnlyCollection{ImGearPoint}"/> that represents collection of points for the mark.</value>
		public override ReadOnlyCollection<ImGearPoint> SelectionPoints
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return new ReadOnlyCollection<ImGearPoint>(new List<ImGearPoint>(Points));
			}
		}

		#endregion Selection

		#region Polygon-specific

		/// <summary>
		/// Gets or sets the polygon's cap style.
		/// </summary>
		/// <value>An <see cref="ImGearARTCapStyle"/> enumerator that specifies the polygon's cap style.</value>
		public ImGearARTCapStyle CapStyle
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return (ImGearARTCapStyle)_polyRuler.CapStyle;
			}
			set
			{
				CheckState(ImGearARTAccessRights.Edit);
				int tempValue = (int)value;
				if (_polyRuler.CapStyle != tempValue)
				{
					ImGearARTCapStyle val = CapStyle;
					_polyRuler.CapStyle = tempValue;
					OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKCAPSTYLE), val, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the polygon's join style.
		/// </summary>
		/// <value>An <see cref="ImGearARTJoinStyle"/> enumerator that specifies the polygon's join style.</value>
		public ImGearARTJoinStyle JoinStyle
		{
			get
			{
				CheckState(ImGearARTAccessRights.View);
				return (ImGearARTJoinStyle)_polyRuler.JoinStyle;
			}
			set
			{
				CheckState(ImGearARTAccessRights.Edit);
				int tempValue = (int)value;
				if (_polyRuler.JoinStyle != tempValue)
				{
					ImGearARTJoinStyle val = JoinStyle;
					_polyRuler.JoinStyle = tempValue;
					OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKJOINSTYLE), val, value);
				}
			}
		}

		#endregion Polygon-specific

		#region Length & Units

		/// <summary>
		/// Gets polyruler length.
		/// </summary>
		/// <value>Polyruler overall length.</value>
		public double Length
		{
			get
			{
				if (ParentGroup == null || ParentGroup.ParentPage == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.ART_MARKNOPARENT, ImGearRes.GetString(ImGearResID.ERRNOPARENTMARK));
				}

				IImGearResolution sourceResolution = null;
				if (ParentGroup.ParentPage.AspectKind == ImGearARTAspectKind.Absolute)
				{
					sourceResolution = ParentGroup.ParentPage.Resolution;
					if (sourceResolution == null)
					{
						ImGearException.ThrowError(ImGearErrorCodes.ART_NORESOLUTION, ImGearRes.GetString(ImGearResID.ERRNORESOLUTION));
					}
				}

				return CalcRulerLength(sourceResolution);
			}
		}

		/// <summary>
		/// Gets or sets the measurement unit that is used for ruler length calculation.
		/// </summary>
		/// <value>An <see cref="ImGearARTMeasurementUnit"/> that specifies the measurement unit that is used for ruler length calculation.</value>
		public ImGearARTMeasurementUnit MeasurementUnit
		{
			get
			{
				if (ParentGroup == null || ParentGroup.ParentPage == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.ART_MARKNOPARENT, ImGearRes.GetString(ImGearResID.ERRNOPARENTMARK));
				}

				// If the X and Y aspects differ, no standard unit fits. A custom unit is returned
				// that carries the larger numerator and the larger denominator.
				if ((AspectNumeratorX != AspectNumeratorY) || (AspectDenominatorX != AspectDenominatorY))
				{
					return new ImGearARTMeasurementUnit(ImGearRes.GetString(ImGearResID.MPMUNITLABEL),
						string.Empty, Math.Max(AspectNumeratorX, AspectNumeratorY), Math.Max(AspectDenominatorX, AspectDenominatorY));
				}

				// On non-Absolute pages the stored denominator still includes the image's
				// pixels-per-unit factor. That factor is divided out so the remaining ratio can be
				// matched against known units.
				int aspectDenominator = AspectDenominatorX;

				if (ParentGroup.ParentPage.AspectKind != ImGearARTAspectKind.Absolute)
				{
					IImGearResolution sourceResolution = ParentGroup.ParentPage.Resolution;
					if (sourceResolution == null)
					{
						ImGearException.ThrowError(ImGearErrorCodes.ART_NORESOLUTION, ImGearRes.GetString(ImGearResID.ERRNORESOLUTION));
					}

					A.O converter = new A.O();
					converter.L = sourceResolution;
					// The factor is rounded to an int. A value that rounds to 0 is skipped so the
					// division below never divides by zero.
					int imageMultiplier = (int)Math.Round((double)converter.L.XNumerator / converter.L.XDenominator);
					if (imageMultiplier != 0)
					{
						aspectDenominator /= imageMultiplier;
					}
				}

				return ImGearARTMeasurementUnit.Find(AspectNumeratorX, aspectDenominator);
			}
			set
			{
				if (ParentGroup == null || ParentGroup.ParentPage == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.ART_MARKNOPARENT, ImGearRes.GetString(ImGearResID.ERRNOPARENTMARK));
				}
				// The property-changed event is raised only after all aspect values and the label
				// have been updated.
				this.SetMeasurementUnit(value, ParentGroup.ParentPage.AspectKind);
				OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKMEASUREMENTUNIT));
			}
		}

		#endregion Length & Units

		#endregion Properties

		#region Methods

		#region ImGearARTPolyRuler methods
		/// <summary>
		/// Gets the point from a point array.
		/// </summary>
		/// <param name="index">The point array index.</param>
		/// <returns>A <see cref="ImGearPoint"/> that represents polyruler point.</returns>
		public ImGearPoint GetPoint(int index)
		{
			CheckState(ImGearARTAccessRights.View);
			return A.F.CreatePoint(_polyRuler.Points[index]);
		}

		/// <summary>
		/// Sets the point in a point array.
		/// </summary>
		/// <param name="index">The point array index.</param>
		/// <param name="point">The point to set.</param>
		public void SetPoint(int index, ImGearPoint point)
		{
			CheckState(ImGearARTAccessRights.Resize);
			ImGearPoint oldPoint = GetPoint(index);

			_polyRuler.Points[index] = A.F.CreateXMLpoint(point);
			OnPointChanged(new ImGearARTPointEventArgs(index, oldPoint, point, this));
		}
		#endregion ImGearARTPolyRuler methods

		#region ImGearARTMark methods

		/// <summary>
		/// Moves current <see cref="ImGearARTMark"/>.
		/// </summary>
		/// <param name="offsetX">Move offset along X axis.</param>
		/// <param name="offsetY">Move offset along Y axis.</param>
		public override void Move(int offsetX, int offsetY)
		{
			CheckState(ImGearARTAccessRights.Move);

			// The stored XML bounds are shifted here together with the points, so they stay in
			// step.
			_polyRuler.Bounds.X += offsetX;
			_polyRuler.Bounds.Y += offsetY;
			foreach (ImGearARTXMLpoint point in _polyRuler.Points)
			{
				point.X += offsetX;
				point.Y += offsetY;
			}

			OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKPOINTS));
			OnMarkMoved(offsetX, offsetY);
		}

		/// <summary>
		/// Rotates the mark according to the specified parameters.
		/// </summary>
		/// <param name="center">A <see cref="ImGearPoint"/> structure that represents the center of rotation.</param>
		/// <param name="rotationAngle">Rotation angle.</param>
		public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
		{
			// rotate each segment point
			for (int i = 0; i < _polyRuler.Points.Length; i++)
			{
				// Each point is rotated about the same center, so the segment lengths are
				// preserved.
				ImGearPoint rotated = RotatePointCounterClockwise(center, A.F.CreatePoint(_polyRuler.Points[i]), rotationAngle);
				_polyRuler.Points[i] = A.F.CreateXMLpoint(rotated);
			}

			OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKPOINTS));
			OnMarkRotated(center, rotationAngle);
		}

		/// <summary>
		/// Flips the mark according to the specified parameters.
		/// </summary>
		/// <param name="center">A <see cref="ImGearPoint"/> structure that represents the center of be flip operation.</param>
		/// <param name="flipMode">The <see cref="ImGearFlipModes"/> enumerator that represents flip operation.</param>
		public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
		{
			// flip each segment point
			for (int i = 0; i < _polyRuler.Points.Length; i++)
			{
				ImGearPoint flipped = FlipPoint(center, A.F.CreatePoint(_polyRuler.Points[i]), flipMode);
				_polyRuler.Points[i] = A.F.CreateXMLpoint(flipped);
			}

			OnPropertyChanged(ImGearRes.GetString(ImGearResID.MARKPOINTS));
			OnMarkFlipped(center, flipMode);
		}

		/// <summary>
		/// Scales mark according to the specified parameters.
		/// </summary>
		/// <param name="scaleX">X axis scale ratio.</param>
		/// <param name="scaleY">Y axis scale ratio.</param>
		public override void Scale(double scaleX, double scaleY)
		{
			// The auto-recalculate flag is read before the SetPoint calls below, which raise
			// events and property changes.
			bool recalc = BeginChange();

			// scale each segment point
			for (int i = 0; i < _polyRuler.Points.Length; i++)
			{
				SetPoint(i, ScalePoint(A.F.CreatePoint(_polyRuler.Points[i]), scaleX, scaleY));
			}

			// Tick lengths, font size and line width scale along with the points, so the mark
			// keeps its proportions.
			StartLineLength = EnlargeLine(_polyRuler.StartLineLength, scaleX, scaleY);
			EndLineLength = EnlargeLine(_polyRuler.EndLineLength, scaleX, scaleY);
			FontSize = EnlargeLineExactValue(_polyRuler.Font.Size, scaleX, scaleY);
			if (_polyRuler.Line != null)
			{
				Width = EnlargeLine(_polyRuler.Line.Width, scaleX, scaleY);
			}

			if (recalc)
			{
				EndChange();
			}

			OnMarkScaled(scaleX, scaleY);
		}

		/// <summary>
		/// Gets the mark render bounds. 
		/// </summary>
		/// <param name="pageDisplay"><see cref="IImGearPageDisplay"/> object used for calculation of rendering bounding rectangle.</param>
		/// <returns><see cref="ImGearRectangle"/> structure that represents element render bounds.</returns>
		/// <remarks>
		/// The returned rectangle must define the boundary of the smallest rectangle that completely encloses the element 
		/// with the displayed lines drawn along the rectangles sides.
		/// </remarks>
		public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
		{
			// Calculate the render rectangle.
			A.N surface = new A.N(pageDisplay);
			// Points[1] and Points[last - 1] are read below, so at least two points are required
			// here.
			int last = Points.Length - 1;
			ImGearPoint pt0 = Points[0];
			ImGearPoint ptn = Points[last];

			// Line polyline (horizontal or vertical).
			for (int i = 0; i <= last; ++i)
			{
				if (i == 0)
				{
					surface.F(Points[i], Points[i + 1], Width, CapStyle);
				}
				else if (i == last)
				{
					surface.F(Points[i], Points[i - 1], Width, CapStyle);
				}
				else
				{
					surface.G(Points[i], Points[i - 1], Points[i + 1], Width, JoinStyle);
				}
			}

			// Start and End lines polyline (horizontal or vertical).
			surface.E(Points[0], Points[1], ImGearARTLineHeadType.SLASH, this.StartLineLength, 90, Width, CapStyle, JoinStyle);
			surface.E(Points[last], Points[last - 1], ImGearARTLineHeadType.SLASH, this.EndLineLength, 90, Width, CapStyle, JoinStyle);

			// Text.
			if (this.IsLabelVisible)
			{
				// The caption is sized from whichever end point is lower, offset by 5.
				ImGearPoint textPoint = new ImGearPoint(5, 5);
				if (pt0.Y > ptn.Y)
				{
					textPoint.X += pt0.X;
					textPoint.Y += pt0.Y;
				}
				else
				{
					textPoint.X += ptn.X;
					textPoint.Y += ptn.Y;
				}

				// A resolution is used only when the page display has an Absolute ART page and an
				// image. In every other case the length falls back to non-physical units.
				IImGearResolution resolution = null;
				if (pageDisplay != null)
				{
					ImGearARTPage artPage = pageDisplay.ARTPage as ImGearARTPage;
					if (artPage != null)
					{
						if (artPage.AspectKind == ImGearARTAspectKind.Absolute)
						{
							if (pageDisplay.Page != null)
							{
								resolution = pageDisplay.Page.DIB.ImageResolution;
							}
						}
					}
				}
				double value = this.CalcRulerLength(resolution);
				surface.D(
					textPoint,
					value,
					_polyRuler.Font,
					this.Precision,
					"µ" + Label.Replace(ImGearRes.GetString(ImGearResID.ART_ARTMARKLENGTHUNITS), "").Replace(ImGearRes.GetString(ImGearResID.ART_ARTMARKMEASUREMENTUNITS), "µ"));
			}

			// Selection
			surface.H(SelectionType, SelectionPoints, 4, Bounds, 4);

			return surface.C();
		}

		/// <summary>
		/// Draws a ruler end line across the given segment.
		/// </summary>
		/// <param name="g">Where to draw the cap.</param>
		/// <param name="pen">Pen used for drawing line.</param>
		/// <param name="lineWidth">Width of line.</param>
		/// <param name="points">Cap points. BUT only first TWO.</param>
		/// <param name="lineHeadLength">Length of the end line.</param>
		internal static void DrawPipes(Graphics g, Pen pen, int lineWidth, ImGearPoint[] points, int lineHeadLength)
		{
			if (pen != null)
			{
				// Two RotateLinePoints calls with angle 0 move each end of the segment by
				// lineWidth. These become the base line that the tick is centered on.
				ImGearPoint[] endPoints = ImGearARTLine.GetHeadPoints(points, 0, 0, lineWidth);
				Point[] localBorder = new Point[2];
				localBorder[0].X = endPoints[0].X;
				localBorder[0].Y = endPoints[0].Y;
				endPoints = ImGearARTLine.GetHeadPoints(points, 0, 1, lineWidth);
				localBorder[1].X = endPoints[1].X;
				localBorder[1].Y = endPoints[1].Y;
				endPoints[0].X = localBorder[0].X;
				endPoints[0].Y = localBorder[0].Y;
				endPoints[1].X = localBorder[1].X;
				endPoints[1].Y = localBorder[1].Y;

				// Get center point for cap for this version, we can treat cap as vertical.
				ImGearPoint[] center = ImGearARTLine.GetHeadPoints(endPoints, Math.PI / 2.0, 0, lineHeadLength / 2);
				localBorder[1].X = center[0].X;
				localBorder[1].Y = center[0].Y;
				center = ImGearARTLine.GetHeadPoints(endPoints, -Math.PI / 2.0, 0, lineHeadLength / 2);
				localBorder[0].X = center[0].X;
				localBorder[0].Y = center[0].Y;
				g.DrawLines(pen, localBorder);
			}
		}

		#endregion ImGearARTMark methods
		#endregion Methods

		// Internal Use Only
		/// <summary>
		/// Gets the <see cref="ImGearARTPolyRulerXML"/> object.
		/// </summary>
		/// <returns><see cref="ImGearARTPolyRulerXML"/></returns>
		internal ImGearARTPolyRulerXML GetPolyRulerXML()
		{
			return _polyRuler;
		}

		internal override object GetState()
		{
			return GetPolyRulerXML();
		}

		internal override void Draw(A.MB renderParams, Graphics graphics)
		{
			// While resizing, the mark is drawn straight onto the target with no offset and no
			// opacity pass.
			if (renderParams.DrawContentsMode == A.DrawContentsMode.DrawBoundToBitmap)
			{
				// draw with offset (0, 0).
				DrawContents(renderParams, graphics, new Point(0, 0), graphics);
			}
			else
			{
				// calculate bounds
				Rectangle localBounds = GetRenderBounds(renderParams, graphics);
				// The temporary bitmap starts at the render bounds' top-left corner. Every point
				// is shifted by this offset so it lands inside the bitmap.
				Point offset = new Point(localBounds.Left, localBounds.Top);

				// When a dirty region is active, the drawing is clipped to it. If the region and
				// the mark do not overlap, nothing is drawn.
				if (renderParams.Position != -1)
				{
					if (renderParams.DestinationRectangle != null)
					{
						// Does the target rectangle intersect with the clipping region?
						// If so, only draw the intersecting portion.
						Rectangle clippingRegion = new Rectangle(renderParams.DestinationRectangle.Left, renderParams.DestinationRectangle.Top,
							renderParams.DestinationRectangle.Width, renderParams.DestinationRectangle.Height);
						if (localBounds.IntersectsWith(clippingRegion))
						{
							localBounds.Intersect(clippingRegion);
							offset.X = localBounds.Left;
							offset.Y = localBounds.Top;
						}
						else
						{
							return;
						}
					}
				}

				// Create temporary bitmap for render output.
				using (Bitmap localBitmap = new Bitmap(localBounds.Width, localBounds.Height))
				{
					using (Graphics localGraphics = Graphics.FromImage(localBitmap))
					{
						// Process mark's opacity.
						ColorMatrix colorMatrix = new ColorMatrix();
						// Opacity is treated as 0..255 and becomes the alpha scale. For example,
						// 128 gives about 0.5, and 255 draws fully opaque.
						colorMatrix.Matrix33 = (float)this.Opacity / 255.0f;
						ImageAttributes imageAttributes = new ImageAttributes();
						imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

						// Render mark.
						DrawContents(renderParams, localGraphics, offset, graphics);
						// The bitmap is composited back at localBounds with the opacity matrix
						// applied.
						graphics.DrawImage(localBitmap, localBounds,
							0, 0, localBounds.Width, localBounds.Height,
							GraphicsUnit.Pixel, imageAttributes);
					}
				}
			}
		}

		/// <summary>
		/// Handle rendering.
		/// </summary>
		/// <param name="renderParams">Parameters passed into the mark render method.</param>
		/// <param name="outputGraphics">Where to draw.</param>
		/// <param name="outputOffset">The amount to adjust the offsets by.</param>
		/// <param name="graphics">Original graphics passed into the mark render method.</param>
		private void DrawContents(A.MB renderParams, Graphics outputGraphics, Point outputOffset, Graphics graphics)
		{
			ImGearPoint startPoint = this.Points[0];
			ImGearPoint endPoint = this.Points[this.Points.Length - 1];

			// find render points and adjust to output offset.
			Point[] drawPoints = new Point[this._polyRuler.Points.Length];
			// Each pass writes points i and i+1, so the whole array is filled from pairs. With a
			// single point the loop does not run.
			for (int i = 0; i < this._polyRuler.Points.Length - 1; i++)
			{
				ImGearPoint point0 = A.F.CreatePoint(this._polyRuler.Points[i].X, this._polyRuler.Points[i].Y);
				ImGearPoint point1 = A.F.CreatePoint(this._polyRuler.Points[i + 1].X, this._polyRuler.Points[i + 1].Y);
				drawPoints[i] = TranslatePoint(renderParams.Context, outputOffset, point0);
				drawPoints[i + 1] = TranslatePoint(renderParams.Context, outputOffset, point1);
			}

			// find render size
			float penWidth = renderParams.Context.V(this.Width);
			// (Width + 1) / 2 is the half-width used to offset the end ticks, with at least 1. For
			// example, a view width of 3 gives 2.
			int fullPenWidth = (int)Math.Max(1, (penWidth + 1) / 2); // arrow bottom lines still need to be computed with original formula to avoid gaps in rendering
			Color color = renderParams.CreateColor(255, this.Color.Red, this.Color.Green, this.Color.Blue);
			Pen pen = new Pen(color, penWidth);

			// set style
			ImGearARTBorder.DASHSTYLE(pen, this.Style);
			switch (CapStyle)
			{
				case ImGearARTCapStyle.Flat:
					pen.StartCap = LineCap.Flat;
					pen.EndCap = LineCap.Flat;
					pen.DashCap = DashCap.Flat;
					break;
				case ImGearARTCapStyle.Round:
					pen.StartCap = LineCap.Round;
					pen.EndCap = LineCap.Round;
					pen.DashCap = DashCap.Round;
					break;
			}
			switch (JoinStyle)
			{
				case ImGearARTJoinStyle.Miter:
					pen.LineJoin = LineJoin.Miter;
					break;
				case ImGearARTJoinStyle.Round:
					pen.LineJoin = LineJoin.Round;
					break;
			}

			// Draw line polyline (horizontal or vertical). This draws polyline with parallel start, and ending lines.
			// this line is the lowest layer, so we draw it first.
			if (this.Width != 0)
			{
				outputGraphics.DrawLines(pen, drawPoints);
			}

			// Start head polyline (the parallel lines)
			ImGearPoint[] curPolyline = new ImGearPoint[2];
			// The start tick is placed at the first point and oriented along the first segment.
			curPolyline[0].X = drawPoints[0].X;
			curPolyline[0].Y = drawPoints[0].Y;
			curPolyline[1].X = drawPoints[1].X;
			curPolyline[1].Y = drawPoints[1].Y;

			// In legacy appearance the tick length is used as given in view pixels. Otherwise it
			// is mapped from image units, so it scales with zoom.
			DrawPipes(outputGraphics, this.Width != 0 ? pen : null, fullPenWidth, curPolyline, this.isLegacyRulerAppearance ? this.StartLineLength : renderParams.Context.V(this.StartLineLength));

			// End Head (the parallel lines)
			curPolyline[0].X = drawPoints[drawPoints.Length - 1].X;
			curPolyline[0].Y = drawPoints[drawPoints.Length - 1].Y;
			curPolyline[1].X = drawPoints[drawPoints.Length - 2].X;
			curPolyline[1].Y = drawPoints[drawPoints.Length - 2].Y;

			DrawPipes(outputGraphics, this.Width != 0 ? pen : null, fullPenWidth, curPolyline, this.isLegacyRulerAppearance ? this.EndLineLength : renderParams.Context.V(this.EndLineLength));

			// render text
			if (this.IsLabelVisible)
			{
				// calculate text point
				ImGearPoint textPoint = new ImGearPoint(0, 0);
				// The caption anchors near the end of the start/end pair, using the larger Y and
				// choosing X by direction. It is then nudged 5 units right and down.
				textPoint.X = Math.Max(startPoint.X, endPoint.X);
				if (startPoint.X > endPoint.X)
				{
					if (startPoint.Y > endPoint.Y)
					{
						textPoint.Y = Math.Max(startPoint.Y, endPoint.Y);
					}
					else
					{
						// just like the first if statement, except this will adjust the X value.
						textPoint.Y = Math.Max(startPoint.Y, endPoint.Y);
						textPoint.X = Math.Min(startPoint.X, endPoint.X);
					}
				}
				else if (startPoint.Y > endPoint.Y)
				{
					textPoint.Y = Math.Max(startPoint.Y, endPoint.Y);
					if (startPoint.X < endPoint.X)
					{
						textPoint.X = Math.Min(startPoint.X, endPoint.X);
					}
				}
				else
				{
					textPoint.Y = Math.Max(startPoint.Y, endPoint.Y);
				}
				textPoint.Y += 5;
				textPoint.X += 5;
				Point surfacePoint = TranslatePoint(renderParams.Context, outputOffset, textPoint);

				// calculate text measurement values
				IImGearResolution resolution = renderParams != null && renderParams.AspectKind == ImGearARTAspectKind.Absolute ? renderParams.ImageResolution : null;
				double currentValue = this.CalcRulerLength(resolution);

				// create string format object used for aligment
				StringFormat format = StringFormat.GenericDefault;
				format.Alignment = StringAlignment.Near;
				format.LineAlignment = StringAlignment.Near;

				// create the font
				Font localFont = renderParams.Context.O(this._polyRuler.Font);

				// create brush used for drawing text
				SolidBrush textBrush = new SolidBrush(color);

				// format the text being drawn depending on settings
				string textFormat = "#";
				// Precision is capped at 10 repetitions of the fractional pattern.
				int max = Math.Min(this.Precision, 10);
				while (max-- > 0)
				{
					textFormat += ".#";
				}

				// generate text with format
				var text = currentValue.ToString(textFormat, CultureInfo.CurrentCulture);

				// Need to remove the old representations
				string localLabel = this.Label;
				// Unit placeholder tokens are stripped from or replaced in the label before
				// formatting, the same way GetRenderBounds does it, so measured and drawn text
				// agree.
				localLabel = localLabel.Replace(ImGearRes.GetString(ImGearResID.ART_ARTMARKLENGTHUNITS), string.Empty);
				localLabel = localLabel.Replace(ImGearRes.GetString(ImGearResID.ART_ARTMARKMEASUREMENTUNITS), "µ");

				text = string.Format(CultureInfo.CurrentCulture, ImGearRes.GetString(ImGearResID.ART_POLYRULERTEXTFORMATCOMPLETE), text, localLabel);

				// measure the text
				SizeF textMeasurement = new SizeF();
				textMeasurement = graphics.MeasureString(text, localFont);

				// adjust surface point if rotated
				SizeF rotationMoveRatio = RotateOffsets(textMeasurement, renderParams.Context.AB);
				surfacePoint.X += (int)Math.Round(rotationMoveRatio.Width);
				surfacePoint.Y += (int)Math.Round(rotationMoveRatio.Height);

				RectangleF textRectF = new RectangleF(0, 0, textMeasurement.Width, textMeasurement.Height);
				textRectF = ConvertCoordinates(textRectF, graphics);

				// measure does not render at angle, so we make a larger bit map then rotate it.
				using (Bitmap drawingSurface = new Bitmap((int)textRectF.Width, (int)textRectF.Height, graphics))
				using (Graphics g2 = Graphics.FromImage(drawingSurface))
				{
					float width;
					float height;
					// For quarter-turn rotations the bitmap's width and height swap after
					// RotateFlip, so the destination size uses them swapped.
					if (ImGearPageDisplay.IsTransposed(renderParams.Context.AB))
					{
						width = textRectF.Height;
						height = textRectF.Width;
					}
					else
					{
						width = textRectF.Width;
						height = textRectF.Height;
					}

					g2.TextRenderingHint = TextRenderingHint.AntiAlias;
					// The text is drawn unrotated at (0, 0), and the whole bitmap is then rotated
					// or flipped to match the view orientation.
					g2.DrawString(text, localFont, textBrush, 0, 0, format);
					RotateFlipType rotationValue = ImGearPageDisplay.mappingRotateFlipType(renderParams.Context.AB);
					drawingSurface.RotateFlip(rotationValue);

					outputGraphics.DrawImage(
						drawingSurface,
						new Rectangle(surfacePoint.X, surfacePoint.Y, (int)width, (int)height),
						0, 0, (int)width, (int)height,
						GraphicsUnit.Pixel);

					g2.Dispose();
					drawingSurface.Dispose();
				}
			}
		}

		/// <summary>
		/// Gets mark rendering bounds according to current screen resolution.
		/// </summary>
		/// <param name="renderParams">Current render parameters.</param>
		/// <param name="graphics">Graphics object to use for rendering bounds calculation.</param>
		/// <returns>Approximate mark rendering bounds.</returns>
		private Rectangle GetRenderBounds(A.MB renderParams, Graphics graphics)
		{
			int minX = int.MaxValue;
			int minY = int.MaxValue;
			int maxX = int.MinValue;
			int maxY = int.MinValue;

			// The bounds start from the extreme image-space coordinates of all points.
			foreach (ImGearPoint point in this.Points)
			{
				if (point.X < minX)
				{
					minX = point.X;
				}
				if (point.X > maxX)
				{
					maxX = point.X;
				}
				if (point.Y < minY)
				{
					minY = point.Y;
				}
				if (point.Y > maxY)
				{
					maxY = point.Y;
				}
			}

			Point pt = renderParams.Context.T(new ImGearPoint(minX, minY));
			minX = pt.X;
			minY = pt.Y;
			pt = renderParams.Context.T(new ImGearPoint(maxX, maxY));
			maxX = pt.X;
			maxY = pt.Y;

			// Mapping to view can invert the axes under rotation or flip, so the corners are
			// swapped back into min/max order.
			if (minX > maxX)
			{
				int tmp = maxX;
				maxX = minX;
				minX = tmp;
			}

			if (minY > maxY)
			{
				int tmp = maxY;
				maxY = minY;
				minY = tmp;
			}

			// The padding is twice the view pen width, so wide strokes and end ticks are not
			// clipped. The minimum is clamped at 0 to keep the rectangle non-negative.
			int scaledWidth = renderParams.Context.V(this.Width) * 2;
			// ensure this is a rectangle where X, Y >= 0
			minX = Math.Max(0, minX - scaledWidth);
			minY = Math.Max(0, minY - scaledWidth);
			maxX += scaledWidth;
			maxY += scaledWidth;

			if (this.IsLabelVisible)
			{
				// Create the font.
				Font localFont = renderParams.Context.O(this._polyRuler.Font);

				// Calculate text value.
				int value = 0x7fffffff;
				string outputString = value.ToString((IFormatProvider)CultureInfo.InvariantCulture) + ".";
				int digits = Math.Max(0, Math.Min(this.Precision, 10));
				while (digits-- > 0)
				{
					outputString += ".#";
				}
				string localLabel = this.Label;
				localLabel = localLabel.Replace(ImGearRes.GetString(ImGearResID.ART_ARTMARKLENGTHUNITS), "");
				localLabel = localLabel.Replace(ImGearRes.GetString(ImGearResID.ART_ARTMARKMEASUREMENTUNITS), "µ");
				outputString = string.Format(ImGearRes.GetString(ImGearResID.ART_POLYRULERTEXTFORMATCOMPLETE), outputString, localLabel);

				SizeF textMeasurement = graphics.MeasureString(outputString, localFont);
				// emulate rotated text rectangle
				RectangleF textRectF = new RectangleF(0, 0, textMeasurement.Width, textMeasurement.Height);
				// rotated rect
				textRectF = ConvertCoordinates(textRectF, graphics);

				float width;
				float height;
				if (ImGearPageDisplay.IsTransposed(renderParams.Context.AB))
				{
					width = textRectF.Height;
					height = textRectF.Width;
				}
				else
				{
					width = textRectF.Width;
					height = textRectF.Height;
				}

				// get rid of flaoting point error
				Rectangle rect = new Rectangle(0, 0, (int)width, (int)height);

				// adjust drawing rectangle for rotation.
				SizeF rotationMoveRatio = RotateOffsets(textMeasurement, renderParams.Context.AB);
				int offSetX = (int)Math.Round(rotationMoveRatio.Width);
				int offSetY = (int)Math.Round(rotationMoveRatio.Height);

				// The text box can fall on either side depending on the rotation offset, so the
				// rectangle is grown by its full size in both directions.
				minX = Math.Max(0, minX - rect.Width + offSetX);
				minY = Math.Max(0, minY - rect.Height + offSetY);
				maxX += rect.Width + offSetX;
				maxY += rect.Height + offSetY;

				// The variable offSetX is reused as a swap temporary for both axes.
				if (minX > maxX)
				{
					offSetX = maxX;
					maxX = minX;
					minX = offSetX;
				}

				if (minY > maxY)
				{
					offSetX = maxY;
					maxY = minY;
					minY = offSetX;
				}
			}
			// +1 makes the rectangle include both edge pixels.
			return new Rectangle(minX, minY, (maxX - minX) + 1, (maxY - minY) + 1);
		}

		/// <summary>
		/// Handle converting point to pixel.
		/// </summary>
		/// <param name="renderParams">Values to divide by pixel.</param>
		/// <param name="offset">Offsets points by this much.</param>
		/// <param name="point">Point to convert.</param>
		/// <returns>Point converted to pixels.</returns>
		private static Point TranslatePoint(A.Q renderParams, Point offset, ImGearPoint point)
		{
			Point pt = renderParams.T(point);
			pt.X -= offset.X;
			pt.Y -= offset.Y;
			return pt;
		}

		/// <summary>
		/// Gets the offset of the text rectangle for the given orientation.
		/// </summary>
		/// <param name="rectangle">Rect to rotate.</param>
		/// <param name="rotation">How to rotate rect.</param>
		/// <returns>Localized rectangle.</returns>
		private static SizeF RotateOffsets(SizeF rectangle, ImGearOrientationModes rotation)
		{
			// The returned shift moves the text origin back by the text size along the axes that
			// the orientation reverses. For example, BOTTOM_RIGHT shifts by (-width, -height).
			switch (rotation)
			{
				case ImGearOrientationModes.BOTTOM_LEFT:
					return new SizeF(0.0F, -rectangle.Height);

				case ImGearOrientationModes.BOTTOM_RIGHT:
					return new SizeF(-rectangle.Width, -rectangle.Height);

				case ImGearOrientationModes.LEFT_BOTTOM:
					return new SizeF(0.0F, -rectangle.Width);

				case ImGearOrientationModes.RIGHT_BOTTOM:
					// For sideways orientations the text's height and width trade places.
					return new SizeF(-rectangle.Height, -rectangle.Width);

				case ImGearOrientationModes.RIGHT_TOP:
					return new SizeF(-rectangle.Height, 0.0F);

				case ImGearOrientationModes.TOP_RIGHT:
					return new SizeF(-rectangle.Width, 0.0F);
			}
			// Any orientation not listed needs no shift.
			return new SizeF(0.0f, 0.0f);
		}

		/// <summary>
		/// Get ration length of mark based off by points.
		/// </summary>
		/// <param name="sourceResolution">Should the source be displayed physical size.</param>
		/// <returns>Displayed ration for ruler.</returns>
		private double CalcRulerLength(IImGearResolution sourceResolution)
		{
			// Total length is the sum of straight-line distances between consecutive points. With
			// one point the loop does not run and the result is 0.
			double totalLength = 0.0;

			// for each verticle pair
			for (int i = 0; i < this.Points.Length - 1; ++i)
			{
				double sideXLength;
				double sideYLength;

				// When all four aspect values are zero, the length stays in raw image pixels and
				// any resolution is ignored.
				if (this.AspectNumeratorX == 0 && this.AspectDenominatorX == 0
					&& this.AspectNumeratorY == 0 && this.AspectDenominatorY == 0)
				{
					// get the non units adjusted value
					sideXLength = Math.Abs(this.Points[i].X - this.Points[i + 1].X);
					sideYLength = Math.Abs(this.Points[i].Y - this.Points[i + 1].Y);
				}
				else
				{
					// set the units we are using
					sideXLength = (double)Math.Abs(this.Points[i].X - this.Points[i + 1].X) * (double)this.AspectNumeratorX / (double)this.AspectDenominatorX;
					sideYLength = (double)Math.Abs(this.Points[i].Y - this.Points[i + 1].Y) * (double)this.AspectNumeratorY / (double)this.AspectDenominatorY;

					// adjust the X and Y components of the mark based upon the current resolution if resolution is available
					if (sourceResolution != null)
					{
						// The resolution is copied through EnsureResolution, so a resolution with
						// zero numerators falls back to 300 per inch instead of dividing by zero.
						ImGearResolution localResolution = EnsureResolution(sourceResolution);

						// scale the numerators
						sideXLength *= ((double)localResolution.XDenominator / (double)localResolution.XNumerator);
						sideYLength *= ((double)localResolution.YDenominator / (double)localResolution.YNumerator);

						// 39.37 is the number of inches in a meter. Example: 300 px horizontal
						// with aspect 1000/1 and a resolution of 300/1 gives 300000, then 1000,
						// then about 25.4.
						sideXLength /= 39.37;
						sideYLength /= 39.37;
					}
				}

				// The hypotenuse is computed after per-axis scaling, so a 3-by-4 unit step adds 5.
				double hypoteneuseLength = Math.Sqrt((sideXLength * sideXLength) + (sideYLength * sideYLength));
				totalLength += hypoteneuseLength;
			}
			return totalLength;
		}

		internal override void Draw(A.IMarkRenderer context, A.K orientationInfo, A.G pageSettings)
		{
			if (context != null)
			{
				context.Draw(this, orientationInfo, pageSettings);
			}
		}

		internal override void VersionInitialize(ImGearARTMarkType group)
		{
			// Only the stored mark type changes. The points and the style are kept.
			_polyRuler.Mark.Type = (int)group;
		}

		internal void SetMeasurementUnit(ImGearARTMeasurementUnit measurementUnit, ImGearARTAspectKind aspectKind)
		{
			// On Absolute pages the unit's own ratio is stored directly. Other aspect kinds first
			// pass the unit through the page resolution converter.
			if (aspectKind == ImGearARTAspectKind.Absolute)
			{
				// get the current state of history, so we can restore this when done
				var history = this.ParentGroup.ParentPage.History;
				// Grouping is started only when history is enabled and not already grouping. This
				// lets the four aspect writes and the label write undo as one step without ending
				// a caller's own group early.
				var oldHistoryEnabled = history.IsEnabled && !history.IsGroupingHistoryOn;
				if (oldHistoryEnabled)
				{
					this.ParentGroup.ParentPage.History.BeginGroupingHistory();
				}

				// we are not going to use the resolution, just the current aspect ratio is correct
				this.AspectNumeratorX = measurementUnit.AspectNumerator;
				this.AspectDenominatorX = measurementUnit.AspectDenominator;
				this.AspectNumeratorY = measurementUnit.AspectNumerator;
				this.AspectDenominatorY = measurementUnit.AspectDenominator;
				this.Label = measurementUnit.Abbreviation;

				// turn on history if it was on before this call
				if (oldHistoryEnabled)
				{
					this.ParentGroup.ParentPage.History.EndGroupingHistory();
				}
			}
			else
			{
				// Non-absolute pages require a resolution. Without one an error is thrown and no
				// aspect value is changed.
				IImGearResolution source = this.ParentGroup.ParentPage.Resolution;
				if (source == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.ART_NORESOLUTION, ImGearRes.GetString(ImGearResID.ERRNORESOLUTION));
				}

				// execute the converter to get the new numerators and denominators
				A.O converter = new A.O();
				converter.L = source;
				converter.K = measurementUnit;
				// Calculate must run after Resolution and StartUnit are set, because the
				// Destination values are read from its result.
				converter.M();

				var history = this.ParentGroup.ParentPage.History;
				var oldHistoryEnabled = history.IsEnabled && !history.IsGroupingHistoryOn;
				if (oldHistoryEnabled)
				{
					this.ParentGroup.ParentPage.History.BeginGroupingHistory();
				}
				this.AspectNumeratorX = converter.G;
				this.AspectDenominatorX = converter.I;
				this.AspectNumeratorY = converter.H;
				this.AspectDenominatorY = converter.J;
				this.Label = measurementUnit.Abbreviation;

				// turn on history if it was on before this call
				if (oldHistoryEnabled)
				{
					this.ParentGroup.ParentPage.History.EndGroupingHistory();
				}
			}
		}

		internal override ImGearARTMarkHitTest HitTest(ImGearDoublePoint point, A.K headOrientationInfo, A.G pageSettings, bool testChildAutomation)
		{
			if (ImGearARTPage.MarkRenderer != null)
			{
				// Hit testing re-renders the mark through the shared graphical display. When there
				// is no display, every point counts as outside.
				return ImGearARTPage.MarkRenderer.HitTest(this, point, headOrientationInfo, pageSettings, testChildAutomation);
			}
			return ImGearARTMarkHitTest.OUTSIDE;
		}

		internal override void ResetState()
		{
			if (_polyRuler != null)
			{
				_polyRuler.Bounds = A.F.CreateXMLRect(Bounds);
			}

			if ((_polyRuler != null) && (_polyRuler.Mark != null))
			{
				// The sub-XML is written into UserData before the group data is updated, so both
				// are saved with the mark.
				_polyRuler.Mark.UserData = RC();
				XC(_polyRuler.Mark);
			}

		}

		internal override void ApplyState(A.NB context)
		{
			// Earlier parsed user data is cleared first, so a mark with empty UserData does not
			// keep stale values.
			m_UserData = null;
			if ((_polyRuler != null) && (_polyRuler.Mark != null))
			{
				if (_polyRuler.Mark.UserData != null)
				{
					if (_polyRuler.Mark.UserData.Length > 0)
					{
						TC(_polyRuler.Mark.UserData);
						VC(_polyRuler.Mark);
					}
				}
			}
		}

		/// <summary>
		/// Ensures Resolution.
		/// </summary>
		/// <param name="source">the resolution to ensure</param>
		/// <returns>adjusted resolution</returns>
		internal static ImGearResolution EnsureResolution(IImGearResolution source)
		{
			ImGearResolution result = new ImGearResolution(source);

			// The default applies only when both numerators are zero. It becomes 300 per inch with
			// denominators of 1.
			if (result.XNumerator == 0 && result.YNumerator == 0)
			{
				result.XNumerator = 300;
				result.YNumerator = 300;
				result.XDenominator = result.YDenominator = 1;
				result.Units = ImGearResolutionUnits.INCHES;
			}

			return result;
		}
	}
}
