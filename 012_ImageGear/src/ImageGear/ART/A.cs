using System;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.ART.XML;
using System.Security.Permissions;

namespace ImageGear.ART
{
	/// <summary>
	/// Summary description for ImGearARTBorder.
	/// </summary>
	public class ImGearARTBorder : INotifyPropertyChanged
	{
		internal ImGearARTXMLline Line;

		/// <summary>
		/// Wraps an existing line record without copying, so edits through this border change that
		/// record.
		/// </summary>
		internal ImGearARTBorder(ImGearARTXMLline line)
		{
			Line=line;
		}

		public ImGearARTBorder(IImGearRGBQuad color, int width)
		{
			// The solid style is stored as 0.
			Line=A.F.CreateXMLline(width, 0, color);
		}

		public ImGearARTBorder(IImGearRGBQuad color, int width, ImGearARTPenStyle style)
		{
			Line=A.F.CreateXMLline(width, (int)style, color);
		}

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event ARTPropertyChangedEventHandler ARTPropertyChanged;

		/// <summary>
		/// Plain notification by name only. The overload below also carries the old and new values,
		/// and setters raise both.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			if( PropertyChanged != null )
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		protected void OnPropertyChanged(string name, object oldValue, object newValue)
		{
			if( ARTPropertyChanged != null )
			{
				ARTPropertyChanged(this, new ImGearARTPropertyChangedEventArgs(name, oldValue, newValue));
			}
		}

		/// <summary>
		/// Width of the line in pixels.
		/// </summary>
		public int Width
		{
			get
			{
				return Line.Width;
			}
			set
			{
				if (Line.Width != value)
				{
					int oldValue = Width;
					Line.Width = value;
					OnPropertyChanged("Width");
					OnPropertyChanged("Width", oldValue, value);
				}
			}
		}

		/// <summary>
		/// Border style.
		/// </summary>
		public ImGearARTPenStyle Style
		{
			get
			{
				return (ImGearARTPenStyle)Line.Style;
			}
			set
			{
				if ((int)Line.Style != (int)value)
				{
					ImGearARTPenStyle oldValue = Style;
					Line.Style = (int)value;
					OnPropertyChanged("Style");
					OnPropertyChanged("Style", oldValue, value);
				}
			}
		}

		/// <summary>
		/// Line color.
		/// </summary>
		public IImGearRGBQuad Color
		{
			get
			{
				return A.F.CreateColor(Line.Color);
			}
			set
			{
				ImGearARTXMLrgb newColor = A.F.CreateXMLrgb(value);
				// Colors are compared as converted XML records, so assigning an equal color may
				// still count as a change unless the record type defines value equality.
				if( Line.Color != newColor )
				{
					IImGearRGBQuad oldValue = Color;
					Line.Color = newColor;
					OnPropertyChanged("Color");
					OnPropertyChanged("Color", oldValue, value);
				}
			}
		}

		/// <summary>
		/// Sets the pen dashstyle.
		/// </summary>
		/// <param name="pen"></param>
		/// <param name="type"></param>
		internal static void DASHSTYLE(System.Drawing.Pen pen, ImGearARTPenStyle type)
		{
			switch (type)
			{
				case ImGearARTPenStyle.DASH:
					pen.DashStyle = DashStyle.Dash;
					break;
				case ImGearARTPenStyle.DASHDOT:
					pen.DashStyle = DashStyle.DashDot;
					break;
				case ImGearARTPenStyle.DASHDOTDOT:
					pen.DashStyle = DashStyle.DashDotDot;
					break;
				case ImGearARTPenStyle.DOT:
					pen.DashStyle = DashStyle.Dot;
					break;
				case ImGearARTPenStyle.PDFDASH1:
					pen.DashStyle = DashStyle.Custom;
					pen.DashPattern = new float[2] {2, 2};
					break;
				case ImGearARTPenStyle.PDFDASH2:
					pen.DashStyle = DashStyle.Custom;
					pen.DashPattern = new float[2] {3, 3};
					break;
				case ImGearARTPenStyle.PDFDASH3:
					pen.DashStyle = DashStyle.Custom;
					pen.DashPattern = new float[2] {4, 4};
					break;
				case ImGearARTPenStyle.PDFDASH4:
					pen.DashStyle = DashStyle.Custom;
					pen.DashPattern = new float[4] {4, 3, 2, 3};
					break;
				case ImGearARTPenStyle.PDFDASH5:
					pen.DashStyle = DashStyle.Custom;
					pen.DashPattern = new float[4] {4, 3, 16, 3};
					break;
				case ImGearARTPenStyle.PDFDASH6:
					pen.DashStyle = DashStyle.Custom;
					pen.DashPattern = new float[4] {8, 4, 4, 4};
					break;
				default:
					pen.DashStyle = DashStyle.Solid;
					break;
			}
		}
	}

	/// <summary>
	/// Summary description for ImGearARTRectangle.
	/// </summary>
	public class ImGearARTRectangle : ImGearARTMark, IImGearARTRectangle
	{
		ImGearARTRectangleXML xmlRectangle=A.F.CreateXMLrectangle();

		internal ImGearARTRectangle(ImGearARTRectangleXML xmlRect)
			:base(ImGearARTMarkType.RECTANGLE)
		{
			xmlRectangle=xmlRect;
		}

		internal ImGearARTRectangle(ImGearARTMarkInfo markData)
			:base(ImGearARTMarkType.RECTANGLE)
		{
			xmlRectangle.Bounds=A.F.CreateXMLRect(markData.Bounds);

			// Only the hollow legacy type carries a border; the filled, redaction and highlighter
			// types keep just a fill color. Any other type gets bounds and no color at all.
			switch( (ImGearARTMarkType)markData.Type )
			{
				case ImGearARTMarkType.HOLLOW_RECTANGLE:
					xmlRectangle.Border=A.F.CreateXMLline(markData.LineWidth, markData.R, markData.Color);
					break;
				case ImGearARTMarkType.FILLED_RECTANGLE:
					FillColor=markData.Color;
					break;
				case ImGearARTMarkType.REDACTION:
					FillColor=markData.Color;
					break;
				case ImGearARTMarkType.HIGHLIGHTER:
					FillColor=markData.Color;
					break;
			}

			if( IsLegacyAppearanceModeEnabled )
			{
				IsHighlighter=(markData.Transparent != 0);
			}
			else
			{
				if( markData.Transparent != 0)
				{
					Opacity=A.MC.FB;
				}
			}
		}
		/// <summary>
		/// Create an art mark object.
		/// </summary>
		/// <param name="rect">rectangle bounds</param>
		/// <param name="fillColor">fill color</param>
		public ImGearARTRectangle(IImGearRectangle rect, IImGearRGBQuad fillColor)
			: base(ImGearARTMarkType.RECTANGLE)
		{
			xmlRectangle.Bounds = A.F.CreateXMLRect(rect);
			xmlRectangle.FillColor = A.F.CreateXMLrgb(fillColor);
		}

		/// <summary>
		/// Create an art mark object.
		/// </summary>
		/// <param name="rect">rectangle bounds</param>
		/// <param name="borderColor">border color</param>
		/// <param name="borderStyle">border style</param>
		/// <param name="borderWidth">border width</param>
		public ImGearARTRectangle(IImGearRectangle rect, IImGearRGBQuad borderColor, ImGearARTPenStyle borderStyle, int borderWidth)
			: base(ImGearARTMarkType.RECTANGLE)
		{
			xmlRectangle.Bounds = A.F.CreateXMLRect(rect);
			xmlRectangle.Border = A.F.CreateXMLline(borderWidth, (int)borderStyle, borderColor);
		}

		/// <summary>
		/// Create an art mark object.
		/// </summary>
		/// <param name="rect">rectangle bounds</param>
		/// <param name="fillColor">fill color</param>
		/// <param name="borderColor">border color</param>
		/// <param name="borderStyle">border style</param>
		/// <param name="borderWidth">border width</param>
		/// <param name="opacity">Opacity</param>
		public ImGearARTRectangle(IImGearRectangle rect, IImGearRGBQuad fillColor, IImGearRGBQuad borderColor, ImGearARTPenStyle borderStyle, int borderWidth, int opacity)
			: base(ImGearARTMarkType.RECTANGLE)
		{
			xmlRectangle.Bounds = A.F.CreateXMLRect(rect);
			xmlRectangle.FillColor = A.F.CreateXMLrgb(fillColor);
			xmlRectangle.Border = A.F.CreateXMLline(borderWidth, (int)borderStyle, borderColor);
			xmlRectangle.Opacity=opacity;
		}

		/// <summary>
		/// X coordinate in pixels.
		/// </summary>
		public int X
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return xmlRectangle.Bounds.X;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Move);
				if(xmlRectangle.Bounds.X != value)
				{
					int oldValue = X;
					xmlRectangle.Bounds.X = value;
					// Position, size, visibility, fill, border and opacity edits set flags on the
					// mark's internal data when it is a A.IRectangleMarkChangeTracker. If it is anything else,
					// no flag is set.
					A.IRectangleMarkChangeTracker internalData = xmlRectangle.Mark.InternalData as A.IRectangleMarkChangeTracker;
					if (internalData != null)
					{
						internalData.IsPositionChanged = true;
					}
					OnPropertyChanged("X", oldValue, value);
				}
			}
		}
		
		/// <summary>
		/// Y coordinate in pixels.
		/// </summary>
		public int Y
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return xmlRectangle.Bounds.Y;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Move);
				if(xmlRectangle.Bounds.Y != value)
				{
					int oldValue = Y;
					xmlRectangle.Bounds.Y = value;
					A.IRectangleMarkChangeTracker internalData = xmlRectangle.Mark.InternalData as A.IRectangleMarkChangeTracker;
					if (internalData != null)
					{
						internalData.IsPositionChanged = true;
					}
					OnPropertyChanged("Y", oldValue, value);
				}
			}
		}

		/// <summary>
		/// Width of the rectangle in pixels.
		/// </summary>
		public int Width
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return xmlRectangle.Bounds.Width;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Resize);
				if(xmlRectangle.Bounds.Width != value)
				{
					int oldValue = Width;
					xmlRectangle.Bounds.Width = value;
					A.IRectangleMarkChangeTracker internalData = xmlRectangle.Mark.InternalData as A.IRectangleMarkChangeTracker;
					if (internalData != null)
					{
						internalData.IsSizeChanged = true;
					}
					OnPropertyChanged("Width", oldValue, value);
				}
			}
		}

		/// <summary>
		/// Height of the rectangle in pixels.
		/// </summary>
		public int Height
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return xmlRectangle.Bounds.Height;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Resize);
				if(xmlRectangle.Bounds.Height != value)
				{
					int oldValue = Height;
					xmlRectangle.Bounds.Height = value;
					A.IRectangleMarkChangeTracker internalData = xmlRectangle.Mark.InternalData as A.IRectangleMarkChangeTracker;
					if (internalData != null)
					{
						internalData.IsSizeChanged = true;
					}
					OnPropertyChanged("Height", oldValue, value);
				}
			}
		}

		/// <summary>
		/// Gets/sets the mark visibility. When set to false, mark will not be drawn.
		/// </summary>
		public override bool Visible
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return xmlRectangle.Mark.Visible;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if(xmlRectangle.Mark.Visible != value)
				{
					bool oldValue = Visible;
					xmlRectangle.Mark.Visible = value;
					A.IRectangleMarkChangeTracker internalData = xmlRectangle.Mark.InternalData as A.IRectangleMarkChangeTracker;
					if (internalData != null)
					{
						internalData.IsVisibilityChanged = true;
					}
					OnPropertyChanged("Visible", oldValue, value);
				}
			}
		}

		/// <summary>
		/// Get mark type in the form of an enumeration.
		/// </summary>
		public override ImGearARTMarkType Type
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return (ImGearARTMarkType)xmlRectangle.Mark.Type;
			}
		}

		/// <summary>
		/// Gets get mark bounds.
		/// </summary>
		public override ImGearRectangle Bounds
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return new ImGearRectangle(X, Y, Width, Height);
			}
		}

		/// <summary>
		/// Gets mark selection type. This determines how selection point for the mark are calculated.
		/// If HOT_RECT then the control points that the user can manipulate are determined by
		/// MIN_X+LEFT, MIN_Y+TOP, MAX_X+RIGHT, and MAX_Y+BOTTOM. If HOT_QUAD then the control 
		/// points that the user can manipulate are determined by the quadralateral described
		/// by the coordinate array POINTS along with LEFT, TOP, RIGHT, and BOTTOM margins.
		/// In this case LEFT and RIGHT are in the coordinate space of the vector defined
		/// by P1 and P2.  Currently HOT_ELLIPSE is not supported and defaults to HOT_RECT.
		/// </summary>
		public override ImGearARTSelectionType SelectionType
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				// HOT_QUAD is not supported.
				return ImGearARTSelectionType.Rectangle;
			}
		}

		/// <summary>
		/// Gets/sets the mark fill color. If set to null then no fill is applied.
		/// If not set then default transparent light blue color is used.
		/// </summary>
		public IImGearRGBQuad FillColor
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return A.F.CreateColor(xmlRectangle.FillColor);
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				ImGearARTXMLrgb newFillColor=A.F.CreateXMLrgb(value);
				if (xmlRectangle.FillColor != newFillColor)
				{
					IImGearRGBQuad oldValue = FillColor;
					xmlRectangle.FillColor = newFillColor;
					A.IRectangleMarkChangeTracker internalData = xmlRectangle.Mark.InternalData as A.IRectangleMarkChangeTracker;
					if (internalData != null)
					{
						internalData.IsFillColorChanged = true;
					}
					OnPropertyChanged("FillColor", oldValue, value);
				}
			}
		}

		/// <summary>
		/// Gets/sets border color and style. If set to null or border width is 0
		/// then no border is displayed.
		/// </summary>
		public ImGearARTBorder Border
		{
			// The getter returns a new wrapper around the stored line on every call and hooks its
			// change events. An edit made through the returned object therefore changes the shared
			// line and raises "Border" events on this mark.
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				ImGearARTBorder border = A.F.CreateBorder(xmlRectangle.Border);
				if (border != null)
				{
					border.PropertyChanged += new PropertyChangedEventHandler(OnBorderPropertyChanged);
					border.ARTPropertyChanged += new ARTPropertyChangedEventHandler(OnBorderPropertyChanged);
				}
				return border;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (value != null)
				{
					// Comparison is by line reference, so assigning a border that wraps the
					// current line does nothing.
					if (xmlRectangle.Border != value.Line)
					{
						ImGearARTBorder oldValue = Border;
						xmlRectangle.Border = value.Line;
						A.IRectangleMarkChangeTracker internalData = xmlRectangle.Mark.InternalData as A.IRectangleMarkChangeTracker;
						if (internalData != null)
						{
							internalData.IsBorderChanged = true;
						}
						OnPropertyChanged("Border", oldValue, value);
					}
				}
				else 
				{
					if( xmlRectangle.Border != null )
					{
						ImGearARTBorder oldValue = Border;
						xmlRectangle.Border = null;
						A.IRectangleMarkChangeTracker internalData = xmlRectangle.Mark.InternalData as A.IRectangleMarkChangeTracker;
						if (internalData != null)
						{
							internalData.IsBorderChanged = true;
						}
						OnPropertyChanged("Border", oldValue, value);
					}
				}
			}
		}

		private void OnBorderPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
		{
            // Events from a wrapper whose line is no longer this mark's border are ignored, for
            // example after Border was replaced.
            if (((ImGearARTBorder)sender).Line == xmlRectangle.Border)
			{
				A.IRectangleMarkChangeTracker internalData = xmlRectangle.Mark.InternalData as A.IRectangleMarkChangeTracker;
				if (internalData != null)
				{
					internalData.IsBorderChanged = true;
				}
				OnPropertyChanged("Border");
			}
		}

		private void OnBorderPropertyChanged(object sender, ImGearARTPropertyChangedEventArgs eventArgs)
		{
			if (((ImGearARTBorder)sender).Line == xmlRectangle.Border)
			{
				A.IRectangleMarkChangeTracker internalData = xmlRectangle.Mark.InternalData as A.IRectangleMarkChangeTracker;
				if (internalData != null)
				{
					internalData.IsBorderChanged = true;
				}
				// Nested changes are reported as "Border.<name>", for example "Border.Width", with
				// the border's own old and new values.
				OnPropertyChanged("Border" + "." + eventArgs.PropertyName, eventArgs.OldPropertyValue, eventArgs.NewPropertyValue);
			}
		}

		/// <summary>
		/// Gets/sets whether mark is a highlighter.
		/// </summary>
		public bool IsHighlighter
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return xmlRectangle.IsHighlighter;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if(xmlRectangle.IsHighlighter != value)
				{
					bool oldValue = IsHighlighter;
					xmlRectangle.IsHighlighter = value;
					OnPropertyChanged("IsHighlighter", oldValue, value);
				}
			}
		}

		/// <summary>
		/// Gets/sets the mark opacity.
		/// </summary>
		public int Opacity
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return xmlRectangle.Opacity;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if(xmlRectangle.Opacity != value)
				{
					int oldValue = Opacity;
					xmlRectangle.Opacity = value;
					A.IRectangleMarkChangeTracker internalData = xmlRectangle.Mark.InternalData as A.IRectangleMarkChangeTracker;
					if (internalData != null)
					{
						internalData.IsOpacityChanged = true;
					}
					OnPropertyChanged("Opacity", oldValue, value);
				}
			}
		}

		internal override void WriteToXml(ImGearARTMarkInfo markData)
		{
			markData.Bounds = A.F.CreateRect(xmlRectangle.Bounds);
			// Border is read several times here, and each read builds a new ImGearARTBorder and
			// subscribes this mark to it. A border line without a colour (the XML record's default
			// line) is no border.
			if (Border != null && Border.Color != null)
			{
				markData.Color = new ImGearRGBQuad(Border.Color);
				markData.LineWidth = Border.Width;
				markData.R = (int)Border.Style;
			}
			// Fill color is written after the border color, so a mark with both saves the fill
			// color in the single Color field and loses the border color.
			if (FillColor != null)
			{
				markData.Color = new ImGearRGBQuad(FillColor);
			}

			// Outside legacy mode any opacity below 255 is written as Transparent = 1, so a
			// partial opacity such as 128 reads back as TRANSPARENCY_LEVEL, not 128. Above 255
			// nothing is written, and Transparent keeps whatever value the record already had.
			if (!IsLegacyAppearanceModeEnabled)
			{
				if (Opacity < 255)
				{
					markData.Transparent = 1;
				}
			}
			else
			{
				markData.Transparent = IsHighlighter ? 1 : 0;
			}
		}
		
		internal ImGearARTRectangleXML InternalRectangle
		{
			get
			{
				return xmlRectangle;
			}
		}

		internal override object GetState()
		{
			return InternalRectangle;
		}

		internal override void Draw(A.MB context, Graphics graphics)
		{
			Point origin = new Point();
			ImGearRectangle markBounds = new ImGearRectangle(Bounds);
			Rectangle markRect = MapMarkToScreenDC(context.Context, origin, markBounds);
			int borderWidth = 1;
			if(Border!=null)
			{
				if(Border.Color!=null)
					borderWidth = context.Context.V(Border.Width);
			}

			// With an active clip region the mark is skipped when its margin-padded screen bounds
			// miss the clip rectangle.
			if(context.Position!=-1 && context.DestinationRectangle!=null)
			{
				Rectangle screenBounds=GetScreenBounds(context);
				if(!screenBounds.IntersectsWith(new Rectangle(context.DestinationRectangle.Left,context.DestinationRectangle.Top,context.DestinationRectangle.Width,context.DestinationRectangle.Height)))
					return;
			}
			// Highlighter marks are drawn to an offscreen bitmap and blended with the page
			// underneath. In Burn mode this step is skipped and the mark is drawn straight onto
			// the target.
			if(IsHighlighter && context.Target!=A.MB.DrawMode.Burn)
			{
				Rectangle area = GetScreenBounds(context);
				// When clipped, the bitmap covers only the part of the padded bounds inside the
				// clip, and the mark rectangle is shifted to that bitmap's origin.
				if(context.Position!=-1 && context.DestinationRectangle!=null)
				{
					Rectangle clip = new Rectangle(context.DestinationRectangle.Left,context.DestinationRectangle.Top,context.DestinationRectangle.Width,context.DestinationRectangle.Height);
					area.Intersect(clip);
					markRect.Offset(-area.Left, -area.Top);
				}
				else
				{
					area.X = markRect.Left-borderWidth;
					area.Y = markRect.Top-borderWidth;
					markRect.X = borderWidth;
					markRect.Y = borderWidth;
				}
				// An empty intersection gives a zero width or height here, and the Bitmap
				// constructor throws on that.
				using (Bitmap bitmap = new Bitmap(area.Width, area.Height))
				{
					using(Graphics bitmapGraphics = Graphics.FromImage(bitmap))
					{
						DrawMark(markRect,context,bitmapGraphics);
						Bitmap blended = null;
						using(HighlighterBlender blender = new HighlighterBlender(context.Host,area,context.DisplayBackground))
							blended = blender.Blend(bitmap);
						using(blended)
							graphics.DrawImage(blended,area,0,0,blended.Width,blended.Height,GraphicsUnit.Pixel);
					}
				}
			}
			else
				DrawMark(markRect,context,graphics);
		}

		internal void DrawMark(Rectangle rect, A.MB context, Graphics graphics)
		{
			Rectangle drawRect=rect;
			// Highlighters always draw fully opaque, because transparency comes from the blend
			// step. Other marks use the stored Opacity as alpha.
			int alpha = IsHighlighter ? 255 : xmlRectangle.Opacity;
			if(FillColor!=null)
			{
				SolidBrush brush=new SolidBrush(context.CreateColor(alpha,FillColor.Red,FillColor.Green,FillColor.Blue));
				graphics.FillRectangle(brush,drawRect);
			}
			if(Border!=null)
			{
				if(Border.Color!=null)
				{
					// A zero-width border is skipped, because GDI+ would still draw a zero-width
					// pen as a one-pixel line.
					if(Border.Width!=0)
					{
						float penWidth=context.Context.V(Border.Width);
						Pen pen=new Pen(context.CreateColor(alpha,Border.Color.Red,Border.Color.Green,Border.Color.Blue),penWidth);
						ImGearARTBorder.DASHSTYLE(pen, Border.Style);
						graphics.DrawRectangle(pen,drawRect);
					}
				}
			}
		}

		private Rectangle GetScreenBounds(A.MB context)
		{
			Rectangle screenRect = context.Context.R((IImGearRectangle)Bounds);
			// The margin pads the bounds by the border width on every side, or by 1 when there is
			// no border. For example, a 10x10 mark with a 3-pixel border at scale 1 gives 16x16
			// bounds starting at (-3, -3) relative to the mark.
			int margin = Border == null ? 1 : Border.Width;
			// Keep 1 pixel for non-selected rectangles, it seems required for non-selected mark
			margin = context.Context.V(margin);
			return new Rectangle(screenRect.Left - margin, screenRect.Top - margin, screenRect.Width + 2 * margin, screenRect.Height + 2 * margin);
		}

		private static Rectangle MapMarkToScreenDC(A.Q transform, Point origin, ImGearRectangle rect)
		{
			Rectangle screenRect = transform.R(rect);
			screenRect.X = screenRect.X - origin.X;
			screenRect.Y = screenRect.Y - origin.Y;
			return screenRect;
		}

		internal override void Draw(A.IMarkRenderer renderer, A.K state, A.G target)
		{
			if(renderer!=null)
				renderer.Draw(this,state,target);
		}

		internal override void VersionInitialize(ImGearARTMarkType type)
		{
			xmlRectangle.Mark.Type=(int)type;
		}

		/// <summary>
		/// Moves a mark by the specific offsets.
		/// </summary>
		/// <param name="offsetX">x offset in pixels.</param>
		/// <param name="offsetY">y offset in pixels.</param>
		public override void Move(int offsetX, int offsetY)
		{
			CheckAccessRights(ImGearARTAccessRights.Move);
			// X and Y are set between BeginChange and EndChange so the two edits are handled as
			// one change. Each setter still checks Move rights and raises its own event.
			bool bounds=BeginChange();
			X += offsetX;
			Y += offsetY;
			EndChange();
			OnMarkMoved(offsetX, offsetY);
		}
		/// <summary>
		/// Rotates a mark around of a point by a specific angle.
		/// </summary>
		/// <param name="center">Center of rotation.</param>
		/// <param name="rotationAngle">Angle of rotation.</param>
		public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
		{
			ImGearRectangle rect=A.F.CreateRect(xmlRectangle.Bounds);
			rect=RotateRectangleCounterClockwise(center, rect, rotationAngle);

			// The rotated bounds are computed from a snapshot of the current bounds, then applied
			// field by field inside one change.
			BeginChange();
			X=rect.Left;
			Y=rect.Top;
			Width=rect.Width;
			Height=rect.Height;

			bool ok=EndChange();
			OnMarkRotated(center, rotationAngle);
		}
		/// <summary>
		/// Flips a mark against a vertical or horizontal line on the center of a mark.
		/// </summary>
		/// <param name="center">Center of scaling.</param>
		/// <param name="flipMode">The type of flipping.</param>
		public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
		{
			ImGearRectangle rect=A.F.CreateRect(xmlRectangle.Bounds);
			rect=FlipRectangle(center, rect, flipMode);

			bool bounds=BeginChange();

			X=rect.Left;
			Y=rect.Top;
			Width=rect.Width;
			Height=rect.Height;

			bool ok=EndChange();
			OnMarkFlipped(center, flipMode);
		}

		public override void Scale(double scaleX, double scaleY)
		{
			// If the mark is selected, its bounds are taken from the selection first and the
			// selection is reapplied after scaling.
			bool wasSelected = BeginChange();
			ImGearRectangle rect=A.F.CreateRect(xmlRectangle.Bounds);
			rect = ScaleRectangle(rect, scaleX, scaleY);
			X = rect.Left;
			Y = rect.Top;
			Width = rect.Width;
			Height = rect.Height;
			// The border width scales with the mark. Border wraps the stored line, so setting its
			// Width updates the line and raises "Border.Width".
			if (xmlRectangle.Border != null) 
				Border.Width = EnlargeLine(xmlRectangle.Border.Width, scaleX, scaleY);
			if (wasSelected)
				EndChange();
			OnMarkScaled(scaleX, scaleY);
		}

		public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
		{
			A.N builder = new A.N(pageDisplay);
			if(FillColor!=null||Border!=null)
			{
				// The stroke is centered on the edge, so half the device width plus 1 pixel is
				// added for rounding. For example, a 5-pixel border adds 5/2+1 = 3 on each side.
				// No border, or a border with no color, adds nothing.
				int bc = Border==null ? 0 : Border.Color==null ? 0 : (builder.J(Border.Width)/2+1);
				builder.I(new ImGearPoint(X - bc, Y - bc));
				builder.I(new ImGearPoint(X + Width + bc, Y + Height + bc));
			}
			// The bounds are extended so that selection handles also fall inside the area to
			// repaint.
			builder.H(SelectionType, SelectionPoints, 4, Bounds, 4);
			return builder.C();
		}

		internal override void ResetState()
		{
			if (xmlRectangle != null && xmlRectangle.Mark != null)
			{
				xmlRectangle.Mark.UserData = RC();
				XC(xmlRectangle.Mark);
            }
		}

		/// <summary>
		/// Any previous user string is cleared first. User data is restored only when the stored
		/// array is non-empty.
		/// </summary>
		internal override void ApplyState(A.NB context)
		{
			this.m_UserData = null;
			if (xmlRectangle != null && xmlRectangle.Mark != null && xmlRectangle.Mark.UserData != null)
			{
				if (xmlRectangle.Mark.UserData.Length > 0)
				{
					TC(xmlRectangle.Mark.UserData);
					VC(xmlRectangle.Mark);
				}
			}
		}
	}


    /// <summary>
    /// Redaction is a black rectangle meant to permanently obscure a rectangular portion of a document (a section
    /// which contains private or confidential information). Normally when redaction is applied, the contents of
    /// the rectangle (typically an image or text pixels) are permanently erased, and the resulting empty rectangle
    /// is filled with a flat color (black by default).
    /// 
    /// in this particular class ART is meant to show redaction that is applied on a file. In this case, it is just
    /// drawn similarly to the black rectangles.
    /// </summary>
    public class ImGearARTRedaction : ImGearARTMark
    {
        internal ImGearARTRectangle rectangle;

        /// <summary>The current-version mark this legacy redaction stands for (FromLegacyMark): its rectangle.</summary>
        internal ImGearARTRectangle ConvertedMark { get { return rectangle; } }

        internal ImGearARTRedaction(ImGearARTMarkInfo markData)
        {
            rectangle = new ImGearARTRectangle(markData);
        }

        /// <summary>
        /// Create an art mark object.
        /// </summary>
        /// <param name="rect">rectangle bounds</param>
        /// <param name="fillColor">fill color</param>
        public ImGearARTRedaction(IImGearRectangle rect, IImGearRGBQuad fillColor)
        {
            rectangle = new ImGearARTRectangle(rect, fillColor);
        }

        /// <summary>
        /// Gets mark selection type. This determines how selection point for the mark are calculated.
        /// If HOT_RECT then the control points that the user can manipulate are determined by
        /// MIN_X+LEFT, MIN_Y+TOP, MAX_X+RIGHT, and MAX_Y+BOTTOM. If HOT_QUAD then the control 
        /// points that the user can manipulate are determined by the quadralateral described
        /// by the coordinate array POINTS along with LEFT, TOP, RIGHT, and BOTTOM margins.
        /// In this case LEFT and RIGHT are in the coordinate space of the vector defined
        /// by P1 and P2.  Currently HOT_ELLIPSE is not supported and defaults to HOT_RECT.
        /// </summary>
        public override ImGearARTSelectionType SelectionType
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return rectangle.SelectionType;
            }
        }

        /// <summary>
        /// Any developer wanted user data. The user data should NOT be blocked XML type string.
        /// </summary>
        public override object UserData
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return rectangle.UserData;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                if (rectangle.UserData != value)
                {
                    object oldValue = UserData;
                    rectangle.UserData = value;
                    OnPropertyChanged("UserData", oldValue, value);
                }
            }
        }

        /// <summary>
        /// X coordinate in pixels.
        /// </summary>
        public int X
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return rectangle.X;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Move);
                if (rectangle.X != value)
                {
                    int oldValue = rectangle.X;
                    rectangle.X = value;
                    OnPropertyChanged("X", oldValue, value);
                }
            }
        }

        /// <summary>
        /// Y coordinate in pixels.
        /// </summary>
        public int Y
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return rectangle.Y;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Move);
                if (rectangle.Y != value)
                {
                    int oldValue = rectangle.Y;
                    rectangle.Y = value;
                    OnPropertyChanged("Y", oldValue, value);
                }
            }
        }

        /// <summary>
        /// Width of the rectangle in pixels.
        /// </summary>
        public int Width
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return rectangle.Width;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Resize);
                if (rectangle.Width != value)
                {
                    int oldValue = rectangle.Width;
                    rectangle.Width = value;
                    OnPropertyChanged("Width", oldValue, value);
                }
            }
        }

        /// <summary>
        /// Height of the rectangle in pixels.
        /// </summary>
        public int Height
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return rectangle.Height;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Resize);
                if (rectangle.Height != value)
                {
                    int oldValue = rectangle.Height;
                    rectangle.Height = value;
                    OnPropertyChanged("Height", oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets/sets the mark visibility. When set to false, mark will not be drawn.
        /// </summary>
        public override bool Visible
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return rectangle.Visible;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                if (rectangle.Visible != value)
                {
                    bool oldValue = rectangle.Visible;
                    rectangle.Visible = value;
                    OnPropertyChanged("Visible", oldValue, value);
                }
            }
        }

        /// <summary>
        /// Get mark type in the form of an enumeration.
        /// </summary>
        public override ImGearARTMarkType Type
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return ImGearARTMarkType.REDACTION;
            }
        }

        /// <summary>
        /// Gets get mark bounds.
        /// </summary>
        public override ImGearRectangle Bounds
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return rectangle.Bounds;
            }
        }

        /// <summary>
        /// Gets/sets the mark fill color. If set to null then no fill is applied.
        /// If not set then default transparent light blue color is used.
        /// </summary>
        public IImGearRGBQuad FillColor
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return rectangle.FillColor;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                // Colors are compared by reference here, so an equal color in a new object still
                // counts as a change. The inner setter then compares the converted values.
                if (rectangle.FillColor != value)
                {
                    IImGearRGBQuad oldValue = rectangle.FillColor;
                    rectangle.FillColor = value;
                    OnPropertyChanged("FillColor", oldValue, value);
                }
            }
        }

        internal override void WriteToXml(ImGearARTMarkInfo markData)
        {
            rectangle.WriteToXml(markData);
        }

        internal override object GetState()
        {
            return rectangle.GetState();
        }

        internal override void Draw(A.MB context, Graphics graphics)
        {
            rectangle.Draw(context, graphics);
        }

        /// <summary>
        /// This is a no-op, so the reported type stays REDACTION.
        /// </summary>
        internal override void VersionInitialize(ImGearARTMarkType type)
        {
        }
        internal override void ResetState()
        {
            rectangle.ResetState();
        }

        internal override void ApplyState(A.NB context)
        {
            rectangle.ApplyState(context);
        }

        /// <summary>
        /// Moves a mark by the specific offsets.
        /// </summary>
        /// <param name="offsetX">x offset in pixels.</param>
        /// <param name="offsetY">y offset in pixels.</param>
        public override void Move(int offsetX, int offsetY)
        {
            CheckAccessRights(ImGearARTAccessRights.Move);
            rectangle.Move(offsetX, offsetY);
            if (offsetX != 0)
                OnPropertyChanged("X");
            if (offsetY != 0)
                OnPropertyChanged("Y");
            OnMarkMoved(offsetX, offsetY);
        }
        /// <summary>
        /// Rotates a mark around of a point by a specific angle.
        /// </summary>
        /// <param name="center">Center of rotation.</param>
        /// <param name="rotationAngle">Angle of rotation.</param>
        public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
        {
            rectangle.Rotate(center, rotationAngle);
            OnMarkRotated(center, rotationAngle);
        }
        /// <summary>
        /// Flips a mark against a vertical or horizontal line on the center of a mark.
        /// </summary>
        /// <param name="center">Center of scaling.</param>
        /// <param name="flipMode">The type of flipping.</param>
        public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
        {
            rectangle.Flip(center, flipMode);
            OnMarkFlipped(center, flipMode);
        }

        public override void Scale(double scaleX, double scaleY)
        {
            bool wasSelected = BeginChange();
            // Scaling goes through the wrapper's setters, so each change is reported on the
            // wrapper as well as on the inner rectangle. Border width is not scaled here.
            ImGearRectangle rect = rectangle.Bounds;
            rect = ScaleRectangle(rect, scaleX, scaleY);
            X = rect.Left;
            Y = rect.Top;
            Width = rect.Width;
            Height = rect.Height;
            if (wasSelected)
                EndChange();
            OnMarkScaled(scaleX, scaleY);
        }

        public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
        {
            return rectangle.GetRenderBounds(pageDisplay);
        }
    }
}
