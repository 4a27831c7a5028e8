using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Xml.Serialization;

using ImageGear.ART.XML;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats;

namespace ImageGear.ART
{
	/// <span class="code-SummaryComment"><summary></span>
	/// The ImGearARTPoint object is derived from ImGearARTMark 
	/// and represents a single point.
	/// The main ImGearARTPoint properties are the ImGearRGBQuad structure 
	/// that is a color of the segment, and 8-bit value of the line 
	/// segment thickness.
	/// <span class="code-SummaryComment"></summary></span>

	public class ImGearARTPoint: ImGearARTMark, IImGearARTPoint
	{
		/// <summary>
		/// This default runs before every constructor body. The XML-data constructor then replaces
		/// it with the caller's object, and the others fill it in place.
		/// </summary>
		private ImGearARTPointXML pointXml = A.F.CreateXMLpointMark();

		#region Constructors

		/// <span class="code-SummaryComment"><summary></span>
		/// Internal constructor
		/// <span class="code-SummaryComment"></summary></span>
		internal ImGearARTPoint(ImGearARTPointXML pointData)
			: base(ImGearARTMarkType.POINT)
		{
			// The passed object is kept rather than copied, so later changes to the point show in
			// it.
			pointXml = pointData;
		} // ImGearARTPoint / ctor




		/// <span class="code-SummaryComment"><summary></span>
		/// Internal constructor
		/// <span class="code-SummaryComment"></summary></span>
		internal ImGearARTPoint(ImGearARTMarkInfo markData)
			: base(ImGearARTMarkType.POINT)
		{
			// Only the top-left corner of the stored rectangle is used as the point.
			pointXml.Point = A.F.CreateXMLpoint(new ImGearPoint((markData.OB.Left), (markData.OB.Top)));
			// This goes through the Color property, so it checks the Edit right and may raise a
			// change event during construction.
			Color = markData.MB;
			pointXml.Width = markData.Q;
			// Stored data only records whether opacity was present. Any non-zero value maps to one
			// fixed opacity, so the exact level is not restored from this record.
			if (markData.O != 0)
				pointXml.Opacity = A.MC.FB;
		} // ImGearARTPoint / ctor




		/// <span class="code-SummaryComment"><summary></span>
		/// Constructs a new ImGearARTPoint object.
		/// <para></para><span class="code-SummaryComment"></summary></span>
		/// <param name="point"> An ImGearPoint representing point coordinates.
		/// <para></para><span class="code-SummaryComment"></param></span>
		/// <param name="color"> An IImGearRGBQuad representing point color.
		/// <para></para><span class="code-SummaryComment"></param></span>
		/// <span class="code-HTMLCallout"><pre lang="cs"></param></span>
		/// // Example is placed in the ImGearARTPage.Add method help.
		/// <span class="code-HTMLCallout"></pre></span>
		public ImGearARTPoint(IImGearPoint point, IImGearRGBQuad color)
			: base(ImGearARTMarkType.POINT)
		{

			pointXml.Point = A.F.CreateXMLpoint(point);
			pointXml.Color = A.F.CreateXMLrgb(color);
			// Without a given width the point is 1 unit wide, so it is drawn by default.
			pointXml.Width = 1;
		} // ImGearARTPoint / ctor




		/// <span class="code-SummaryComment"><summary></span>
		/// Constructs a new ImGearARTPoint object.
		/// <para></para><span class="code-SummaryComment"></summary></span>
		/// <param name="point"> An ImGearPoint representing point coordinates.
		/// <para></para><span class="code-SummaryComment"></param></span>
		/// <param name="color"> An IImGearRGBQuad representing point color.
		/// <para></para><span class="code-SummaryComment"></param></span>
		/// <param name="width"> An integer value containing width of the point.
		/// <para></para><span class="code-SummaryComment"></param></span>
		/// <param name="opacity"> An integer value containing opacity
		/// of the point.
		/// <para></para><span class="code-SummaryComment"></param></span>
		/// <span class="code-HTMLCallout"><pre lang="cs"></span>
		/// // Example is placed in the ImGearARTPage.Add method help.
		/// <span class="code-HTMLCallout"></pre></span>
		public ImGearARTPoint(IImGearPoint point, IImGearRGBQuad color,
								int width, int opacity)
			: base(ImGearARTMarkType.POINT)
		{

			pointXml.Point = A.F.CreateXMLpoint(point);
			pointXml.Color = A.F.CreateXMLrgb(color);
			pointXml.Width = width;
			// Width and opacity are stored as given. A width of 0 makes the point not draw.
			pointXml.Opacity = opacity;
		} // ImGearARTPoint / ctor

		#endregion Constructors

		#region Properties

		/// <span class="code-SummaryComment"><summary></span>
		/// <p>Gets type of selection algorithm which this point allows.</p>
		/// <para></para><span class="code-SummaryComment"></summary></span>
		/// <returns>ImGearARTSelectionType.PointList</returns>
		public override ImGearARTSelectionType SelectionType
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				// A point is selected by its single coordinate, not by a rectangle.
				return ImGearARTSelectionType.PointList;
			}
		} // ImGearARTPoint / SelectionType



		/// <span class="code-SummaryComment"><summary></span>
		/// <p>Gets points that are selectable for this point.</p>
		/// <para></para><span class="code-SummaryComment"></summary></span>
		/// <returns>An IImGearPoint object representing point.
		/// </returns>
		public override ReadOnlyCollection<ImGearPoint> SelectionPoints
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				// A new list is built on each read, so callers cannot change the point through it.
				return new ReadOnlyCollection<ImGearPoint>(new List<ImGearPoint>() {
															new ImGearPoint(X, Y) });
			}
		} // ImGearARTPoint / SelectionPoints




		/// <span class="code-SummaryComment"><summary></span>
		/// Gets or sets the x-coordinate of the point.
		/// <span class="code-SummaryComment"></summary></span>
		public int X
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return pointXml.Point.X;
			}
			set
			{
				BarcodeMeta(ImGearARTAccessRights.Move);
				if (pointXml.Point.X != value)
				{
					// This reads through the getter, which adds a View check to the Move check
					// above.
					int oldValue = X;
					pointXml.Point.X = value;
					OnPropertyChanged(A.DE.B(2058), oldValue, value);
				}
			}
		} // ImGearARTPoint / X




		/// <span class="code-SummaryComment"><summary></span>
		/// Gets or sets the y-coordinate of the point.
		/// <span class="code-SummaryComment"></summary></span>
		public int Y
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return pointXml.Point.Y;
			}
			set
			{
				BarcodeMeta(ImGearARTAccessRights.Move);
				if (pointXml.Point.Y != value)
				{
					int oldValue = Y;
					pointXml.Point.Y = value;
					OnPropertyChanged(A.DE.B(2061), oldValue, value);
				}
			}
		} // ImGearARTPoint / Y




		/// <span class="code-SummaryComment"><summary></span>
		/// <p>
		/// Gets or sets a value indicating whether the point is visible.</p>
		/// <para></para><span class="code-SummaryComment"></summary></span>
		/// <returns> true - the point is visible.
		/// <para></para></returns>
		/// <returns> false - not visible.</returns>
		public override bool Visible
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return pointXml.Mark.Visible;
			}
			set
			{
				BarcodeMeta(ImGearARTAccessRights.Edit);
				if (pointXml.Mark.Visible != value)
				{
					bool oldValue = Visible;
					pointXml.Mark.Visible = value;
					OnPropertyChanged(A.DE.B(800), oldValue, value);
				}
			}
		} // ImGearARTPoint / Visible




		/// <span class="code-SummaryComment"><summary></span>
		/// Gets the type of the point.
		/// <para></para><span class="code-SummaryComment"></summary></span>
		/// <returns> ImGearARTMarkType.POINT.</returns>
		public override ImGearARTMarkType Type
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				// The type comes from the stored data, not a constant. It reads back whatever VersionInitialize
				// last wrote.
				return (ImGearARTMarkType)pointXml.Mark.Type;
			}
		} // ImGearARTPoint / Type



		/// <span class="code-SummaryComment"><summary></span>
		/// Returns the rectangle containing the point.
		/// <para></para><span class="code-SummaryComment"></summary></span>
		/// <returns>An ImGearRectangle object representing the point bounds.
		/// </returns>
		public override ImGearRectangle Bounds
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				// Bounds are always 1 by 1 at the point, whatever the drawn width. The drawn
				// extent is reported by GetRenderBounds.
				return new ImGearRectangle(X, Y, 1, 1);
			}
		} // ImGearARTPoint / Bounds



		/// <span class="code-SummaryComment"><summary></span>
		/// <p>Gets or sets color of the segment.</p>
		/// <para></para><span class="code-SummaryComment"></summary></span>
		/// <returns>An ImGearRGBQuad object representing point color.
		/// </returns>
		public IImGearRGBQuad Color
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return A.F.CreateColor(pointXml.Color);
			}
			set
			{
				BarcodeMeta(ImGearARTAccessRights.Edit);
				// The new value is converted first, so the comparison is made in the stored form.
				ImGearARTXMLrgb oldRGB = A.F.CreateXMLrgb(value);
				if (pointXml.Color != oldRGB)
				{
					IImGearRGBQuad oldValue = Color;
					pointXml.Color = oldRGB;
					OnPropertyChanged(A.DE.B(969), oldValue, value);
				}
			}
		} // ImGearARTPonint / Color



		/// <span class="code-SummaryComment"><summary></span>
		/// Gets or sets width of the point.
		/// <para></para><span class="code-SummaryComment"></summary></span>
		/// <returns> Integer value representing width of the point.
		/// <para></para></returns>
		public int Width
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return pointXml.Width;
			}
			set
			{
				BarcodeMeta(ImGearARTAccessRights.Edit);
				if (pointXml.Width != value)
				{
					int oldValue = Width;
					pointXml.Width = value;
					OnPropertyChanged(A.DE.B(980), oldValue, value);
				}
			}
		} // ImGearARTPoint / Width



		/// <span class="code-SummaryComment"><summary></span>
		/// Gets or sets opacity of the point.
		/// <para></para><span class="code-SummaryComment"></summary></span>
		/// <returns> Integer value representing opacity of the point.
		/// <para></para></returns>
		/// <seealso cref="ImGearARTMark.Opacity">ImGearARTMark.Opacity Property</seealso>
		public int Opacity
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return pointXml.Opacity;
			}
			set
			{
				BarcodeMeta(ImGearARTAccessRights.Edit);
				if (pointXml.Opacity != value)
				{
					int oldValue = Opacity;
					pointXml.Opacity = value;
					OnPropertyChanged(A.DE.B(1002), oldValue, value);
				}
			}
		} // ImGearARTPoint / Opacity





		#endregion Properties
		#region Methods

		internal override void WriteToXml(ImGearARTMarkInfo markData)
		{
			// Only the top-left of the bounds is read back by the data constructor.
			markData.OB = Bounds;
			if (Color != null) markData.MB = new ImGearRGBQuad(Color);
			markData.Q = Width;
			// Any opacity below 255 is recorded only as a flag, so the level itself is not kept in
			// this record.
			if (Opacity < 255) markData.O = 1;
		} // ImGearARTPoint / WriteToXml




		internal ImGearARTPointXML GetPointXml()
		{
			return pointXml;
		} // ImGearARTPoint / GetPointXml



		internal override object GetState()
		{
			return GetPointXml();
		} // ImGearARTPoint / GetState





		internal override void Draw(A.MB context, Graphics graphics)
		{
			ImGearPoint r = new ImGearPoint(X, Y);
			Point p = context.Context.T(r);
			// The width is converted with the same context as the position, so the dot scales with
			// zoom.
			float width = context.Context.V(Width);
			if (Color != null)
			{
				// A zero width draws nothing, and so does a null colour.
				if (Width != 0)
				{
					// Opacity is combined with the colour channels when the pen is made. The pen
					// is disposed after a single ellipse.
					using (Pen t = new Pen(context.CreateColor(pointXml.Opacity, Color.Red, Color.Green,  Color.Blue),width))
					{
						graphics.DrawEllipse(t, p.X, p.Y, width, width);
					}
				}
			}
		} // ImGearARTPoint / Draw




		internal override void Draw(A.IMarkRenderer renderer, A.K view, A.G options)
		{
			// With no renderer nothing is drawn and no error is raised.
			if (renderer != null)
				renderer.Draw(this, view, options);
		} // ImGearARTPoint / Draw




		internal override ImGearARTMarkHitTest HitTest(ImGearDoublePoint point, A.K view, A.G options, bool flag)
		{
			// With no page-wide hit tester the point always reports OUTSIDE, so it cannot be hit.
			if (ImGearARTPage.MarkRenderer != null)
				return ImGearARTPage.MarkRenderer.HitTest(this, point, view, options, flag);
			else return ImGearARTMarkHitTest.OUTSIDE;
		} // ImGearARTPoint / HitTest




		internal override void VersionInitialize(ImGearARTMarkType markType)
		{
			// The new type is written into the stored data, which is where the Type property reads
			// from.
			pointXml.Mark.Type = (int)markType;
		} // ImGearARTPoint / VersionInitialize




		/// <span class="code-SummaryComment"><summary></span>
		/// <p>
		/// Moves marker point by offsets.</p>
		/// <span class="code-SummaryComment"></summary></span>
		/// <span class="code-SummaryComment"><param name="offsetX"></span>
		/// The distance to move along the X axis relative to the current
		/// position. The value can be negative.
		/// <para></para><span class="code-SummaryComment"></param></span>
		/// <span class="code-SummaryComment"><param name="offsetY"></span>
		/// The distance to move along the Y axis relative to the current
		/// position. The value can be negative.
		/// <span class="code-SummaryComment"></param></span>
		/// <span class="code-HTMLCallout"><pre lang="cs"></span>
		/// - Example is placed in the ImGearARTPage.Add method help.
		/// <span class="code-HTMLCallout"></pre></span>
		public override void Move(int offsetX, int offsetY)
		{
			BarcodeMeta(ImGearARTAccessRights.Move);
			YC();
			// Coordinates change through the setters, each checking Move and raising its own
			// event. Both are set between YC and ZC.
			X += offsetX;
			Y += offsetY;
			ZC();
			OnMarkMoved(offsetX, offsetY);
		} // ImGearARTPoint / Move




		/// <span class="code-SummaryComment"><summary></span>
		/// <p>
		/// Rotates marker point on a result of the
		/// Rotate image function.</p>
		/// <span class="code-SummaryComment"></summary></span>
		/// <span class="code-SummaryComment"><param name="center"></span>
		/// An ImGearPoint, representing the point rotation center.
		/// <para></para><span class="code-SummaryComment"></param></span>
		/// <span class="code-SummaryComment"><param name="rotationAngle"></span>
		/// An ImGearRotationValues enumerated value, representing
		/// the point rotation angle.
		/// <para></para><span class="code-SummaryComment"></param></span>
		/// <span class="code-HTMLCallout"><pre lang="cs"></span>
		/// - Example is placed in the ImGearARTPage.Add method help.
		/// <span class="code-HTMLCallout"></pre></span>
		public override void Rotate(ImGearPoint center,
									 ImGearRotationValues rotationAngle)
		{
			// The new position is fully computed before either coordinate changes, so Y is not
			// derived from an already updated X.
			ImGearPoint nowPlace = new ImGearPoint(X, Y);
			nowPlace = ImGearARTMark.ID(center, nowPlace, rotationAngle);
			YC();
			X = nowPlace.X;
			Y = nowPlace.Y;
			ZC();
			OnMarkRotated(center, rotationAngle);
		} // ImGearARTPoint / Rotate




		/// <span class="code-SummaryComment"><summary></span>
		/// <p>
		/// Flips marker point on a result of the
		/// Flip image function.</p>
		/// <span class="code-SummaryComment"></summary></span>
		/// <span class="code-SummaryComment"><param name="center"></span>
		/// An ImGearPoint, representing the point flipping center.
		/// <para></para><span class="code-SummaryComment"></param></span>
		/// <span class="code-SummaryComment"><param name="flipMode"></span>
		/// An ImGearFlipModes enumerated value, representing
		/// the point flip mode.
		/// <para></para><span class="code-SummaryComment"></param></span>
		/// <span class="code-HTMLCallout"><pre lang="cs"></span>
		/// - Example is placed in the ImGearARTPage.Add method help.
		/// <span class="code-HTMLCallout"></pre></span>
		public override void Flip(ImGearPoint center,
								   ImGearFlipModes flipMode)
		{
			ImGearPoint nowPlace = new ImGearPoint(X, Y);
			// The same approach as Rotate: compute first, then assign both coordinates between YC
			// and ZC.
			nowPlace = ImGearARTMark.KD(center, nowPlace, flipMode);
			YC();
			X = nowPlace.X;
			Y = nowPlace.Y;
			ZC();
			OnMarkFlipped(center, flipMode);
		} // ImGearARTPoint / Flip




		/// <span class="code-SummaryComment"><summary></span>
		/// <p>
		/// Scales marker point on a result of the
		/// ResizeImageFast() function.</p>
		/// <span class="code-SummaryComment"></summary></span>
		/// <span class="code-SummaryComment"><param name="scaleX"></span>
		/// A floating point value representing the resizing
		/// factor along the X axis. A value less than 1 is for
		/// compression, and greater than 1 for stretching.
		/// <para></para><span class="code-SummaryComment"></param></span>
		/// <span class="code-SummaryComment"><param name="scaleY"></span>
		/// A floating point value representing the resizing
		/// factor along the Y axis. A value less than 1 is for
		/// compression, and greater than 1 for stretching.
		/// <para></para><span class="code-SummaryComment"></param></span>
		/// <span class="code-HTMLCallout"><pre lang="cs"></span>
		/// - Example is placed in the ImGearARTPage.Add method help.
		/// <span class="code-HTMLCallout"></pre></span>
		public override void Scale(double scaleX, double scaleY)
		{
			bool selBoundsExists = BeginChange();
			ImGearPoint nowPlace = new ImGearPoint(X, Y);
			nowPlace = ImGearARTMark.MD(nowPlace, scaleX, scaleY);
			X = nowPlace.X;
			Y = nowPlace.Y;
			// The width scales along with the position, so the dot keeps its relative size. The
			// Width setter checks Edit.
			Width = ImGearARTMark.OD(pointXml.Width, scaleX, scaleY);
			if (selBoundsExists) EndChange();
			OnMarkScaled(scaleX, scaleY);
		} // ImGearARTPoint / Scale




		/// <span class="code-SummaryComment"><summary></span>
		/// <p>
		/// Computes bounds of the point in pixels,
		/// including additional pixels required
		/// to draw the point if zoom factor is low.
		/// </p>
		/// <span class="code-SummaryComment"></summary></span>
		/// <span class="code-SummaryComment"><param name="pageDisplay"></span>
		/// A IImGearPageDisplay interface object.
		/// <para></para><span class="code-SummaryComment"></param></span>
		/// <returns>An ImGearRectangle object containing
		/// the mark bounds.</returns>
		public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
		{
			A.N bounds = new A.N(pageDisplay);
			if (Color != null)
			{
				// Example: a scaled width of 3 gives sub = 3 / 2 + 1 = 2. The box then runs from X
				// - 2 to X + 3 + 1 + 2 = X + 6, with the same span on Y, which covers the pen
				// stroke around the ellipse.
				int width = bounds.J(Width);
				int sub = width / 2 + 1;
				bounds.I(new ImGearPoint(X - sub, Y - sub));
				bounds.I(new ImGearPoint(X + width + 1 + sub, Y + width + 1 + sub));
			}
			// Room for the selection handles is added too, so handles drawn at size 4 are not
			// clipped on repaint.
			bounds.H(SelectionType /* type */,
					  SelectionPoints /* points */,
					  4 /* selection objSize */,
					  Bounds /* bounds */,
					  4 /* segSize */);
			return bounds.C();
		} // ImGearARTPoint / GetRenderBounds




		internal override void ResetState()
		{
			if (pointXml != null)
			{
				if (pointXml.Mark != null)
				{
					// Extra data is written into the stored mark only when that mark exists.
					// Otherwise nothing is saved.
					pointXml.Mark.UserData = RC();
					XC(pointXml.Mark);
				}
			} // if
		} // ImGearARTPoint / ResetState




		internal override void ApplyState(A.NB data)
		{
			// The base value is cleared first, so an absent or empty stored value leaves it null
			// instead of stale.
			m_UserData = null;
			if (pointXml != null)
			{
				if (pointXml.Mark != null)
				{
					if (pointXml.Mark.UserData != null)
					{
						// An empty stored value is treated the same as a missing one and restores
						// nothing.
						if (pointXml.Mark.UserData.Length > 0)
						{
							TC(pointXml.Mark.UserData);
							VC(pointXml.Mark);
						}
					}
				}
			} // if
		} // ImGearARTPoint / ApplyState



		#endregion Methods
	} // ImGearARTPoint

} // ImageGear.ART
