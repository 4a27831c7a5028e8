/*
 * A popup-note mark: a small icon drawn at an anchor point, which also shows a full text box over
 * its bounds while IsOpen is set. Geometry, text, colors, font and border live in one
 * ImGearARTPopupTextXML object. Public properties read or write that object after a rights check
 * and raise a change event carrying the old and new values. When TextType is FILE_NAME, Text is
 * treated as a file path, and ReadFromFile loads the displayed text into m_actualText. Drawing and
 * editing the open box go through an ImGearARTText built by CreateTextDialog, and its geometry is
 * copied back through SetXYWH.
 */
using System;
using System.IO;

using System.Text;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

using System.Drawing;
using ImageGear.Core;

using ImageGear.Display;
using ImageGear.ART.XML;

namespace ImageGear.ART
{
	public class ImGearARTPopupText : ImGearARTMark, IImGearARTPopupText
	{
		/// <summary>
		/// Wraps an XML object loaded from storage in place of the field initializer's default one;
		/// a file-backed note loads its text immediately.
		/// </summary>
		internal ImGearARTPopupText( ImGearARTPopupTextXML xmlObject ) : base(ImGearARTMarkType.POPUPTEXT)
		{
			this.m_xmlObject = xmlObject;
			if( TextType == ImGearARTTextType.FILE_NAME )
				ReadFromFile();
		}

		#region Public MTAG's

		/// <summary>
		/// Default backing object for the public constructors; it holds every persisted setting of
		/// the mark.
		/// </summary>
		ImGearARTPopupTextXML m_xmlObject = A.F.CreateXMLpopup();

		public ImGearARTPopupText(IImGearRectangle rect, string text, IImGearRGBQuad textColor)
			: base(ImGearARTMarkType.POPUPTEXT)
		{
			// Bounds is written straight into the XML object, since the Bounds property has no
			// setter.
			m_xmlObject.Bounds = A.F.CreateXMLRect(rect);
			TextColor = textColor;
			Text = text;
			if (TextType == ImGearARTTextType.FILE_NAME)
				ReadFromFile();
		}

		public ImGearARTPopupText(IImGearRectangle rect, string text, IImGearRGBQuad textColor, 
								ImGearARTTextType textType, int textOpacity, IImGearRGBQuad fillColor, ImGearARTBorder border, bool isBorderShaded,
								int opacity, string fontName, float fontSize, ImGearARTFontStyles fontStyle, ImGearARTPin pin, ImGearARTCallout callout)
			: base(ImGearARTMarkType.POPUPTEXT)
		{
			m_xmlObject.Bounds = A.F.CreateXMLRect(rect);
			TextColor = textColor;
			// Text has to be assigned before TextType, because switching to FILE_NAME reads the
			// file named by the current Text.
			Text = text;
			TextType = textType;
			TextOpacity = textOpacity;
			FillColor = fillColor;
			Border = border;
			Opacity = opacity;
			FontName = fontName;
			FontSize = fontSize;
			FontStyleART = fontStyle;
			if (TextType == ImGearARTTextType.FILE_NAME)
				ReadFromFile();
		}

		public override ImGearARTSelectionType SelectionType
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return ImGearARTSelectionType.Rectangle;
			}
		}

		public int X
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_xmlObject.Bounds.X;
			}
			set
			{
				// Bounds setters check Move for X and Y and Resize for Width and Height; other
				// settings need Edit. Reading the old value through the getter also needs View.
				CheckAccessRights(ImGearARTAccessRights.Move);
				if (m_xmlObject.Bounds.X != value)
				{
					int oldVal = this.X;
					m_xmlObject.Bounds.X = value;
					OnPropertyChanged("X", oldVal, value);
				}
			}
		}

		public int Y
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_xmlObject.Bounds.Y;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Move);
				if (m_xmlObject.Bounds.Y != value)
				{
					int oldVal = this.Y;
					m_xmlObject.Bounds.Y = value;
					OnPropertyChanged("Y", oldVal, value);
				}
			}
		}

		public int Width
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_xmlObject.Bounds.Width;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Resize);
				if (m_xmlObject.Bounds.Width != value)
				{
					int oldVal = this.Width;
					m_xmlObject.Bounds.Width = value;
					OnPropertyChanged("Width", oldVal, value);
				}
			}
		}

		public int Height
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_xmlObject.Bounds.Height;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Resize);
				if (m_xmlObject.Bounds.Height != value)
				{
					int oldVal = this.Height;
					m_xmlObject.Bounds.Height = value;
					OnPropertyChanged("Height", oldVal, value);
				}
			}
		}

		/// <summary>
		/// AnchorX and AnchorY are offsets from the top-left of Bounds, not page positions; Draw,
		/// HitTest and GetRenderBounds add them to X and Y to place the icon.
		/// </summary>
		public int AnchorX
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_xmlObject.AnchorX;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_xmlObject.AnchorX != value)
				{
					int oldVal = this.AnchorX;
					m_xmlObject.AnchorX = value;
					OnPropertyChanged("AnchorX", oldVal, value);
				}
			}
		}

		public int AnchorY
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_xmlObject.AnchorY;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_xmlObject.AnchorY != value)
				{
					int oldVal = this.AnchorY;
					m_xmlObject.AnchorY = value;
					OnPropertyChanged("AnchorY", oldVal, value);
				}
			}
		}

		public override bool Visible
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_xmlObject.Mark.Visible;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_xmlObject.Mark.Visible != value)
				{
					bool oldVal = this.Visible;
					m_xmlObject.Mark.Visible = value;
					OnPropertyChanged("Visible", oldVal, value);
				}
			}
		}

		public override ImGearARTMarkType Type
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return (ImGearARTMarkType)m_xmlObject.Mark.Type;
			}
		}

		public ImGearOrientationModes Orientation
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return (ImGearOrientationModes)m_xmlObject.Orientation;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_xmlObject.Orientation != (int)value)
				{
					ImGearOrientationModes oldVal = Orientation;
					m_xmlObject.Orientation = (int)value;
					OnPropertyChanged("Orientation", oldVal, value);
				}
			}
		}

		public ImGearAlignmentHModes AlignmentH
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				// Alignment packs the horizontal and vertical modes into one int, and each getter
				// ANDs it with its own MASK value.
				return (ImGearAlignmentHModes)(m_xmlObject.Alignment & (int)ImGearAlignmentHModes.MASK);
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_xmlObject.Alignment != (int)value)
				{
					ImGearAlignmentHModes oldVal = AlignmentH;
					// Rebuilds the packed value from the current vertical part plus the new
					// horizontal value, so setting one half keeps the other.
					m_xmlObject.Alignment = (int)AlignmentV | (int)value;
					OnPropertyChanged("AlignmentH", oldVal, value);
				}
			}
		}

		public ImGearAlignmentVModes AlignmentV
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return (ImGearAlignmentVModes)(m_xmlObject.Alignment & (int)ImGearAlignmentVModes.MASK);
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_xmlObject.Alignment != (int)value)
				{
					ImGearAlignmentVModes oldVal = AlignmentV;
					m_xmlObject.Alignment = (int)AlignmentH | (int)value;
					OnPropertyChanged("AlignmentV", oldVal, value);
				}
			}
		}

		public bool AutoSize
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_xmlObject.AutoSize;
			}
			// Raises its change event on every assignment, without comparing against the current
			// value.
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				bool oldVal = AutoSize;
				m_xmlObject.AutoSize = value;
				OnPropertyChanged("AutoSize", oldVal, value);
			}
		}

		public ImGearARTThickness Padding
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				// With no stored padding this reads as a default thickness. The result is a new
				// object each time, so changing its fields does not alter the mark; assign Padding
				// instead.
				if (m_xmlObject.Padding != null)
					return new ImGearARTThickness(m_xmlObject.Padding.Left, m_xmlObject.Padding.Top, m_xmlObject.Padding.Right, m_xmlObject.Padding.Bottom);
				return new ImGearARTThickness();
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				ImGearARTThickness oldVal = Padding;
				// Padding storage is created on the first assignment.
				if (m_xmlObject.Padding == null)
					m_xmlObject.Padding = new ImGearARTXMLthickness();
				m_xmlObject.Padding.Left = value.Left;
				m_xmlObject.Padding.Top = value.Top;
				m_xmlObject.Padding.Right = value.Right;
				m_xmlObject.Padding.Bottom = value.Bottom;
				OnPropertyChanged("Padding", oldVal, value);
			}
		}

		public string Text
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_xmlObject.Text;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_xmlObject.Text != value)
				{
					string oldVal = this.Text;
					m_xmlObject.Text = value;
					// The file is reloaded before the event fires, so listeners that read
					// ActualText see the new file's contents.
					if (TextType == ImGearARTTextType.FILE_NAME)
						ReadFromFile();
					OnPropertyChanged("Text", oldVal, value);
				}
			}
		}

		/// <summary>
		/// ActualText is the text actually shown: the loaded file contents in FILE_NAME mode,
		/// otherwise Text itself.
		/// </summary>
		public string ActualText
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				if (TextType == ImGearARTTextType.FILE_NAME)
					return m_actualText;
				return this.Text;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (this.Text != value)
				{
					string oldVal = this.ActualText;
					// In file mode the new text only replaces the in-memory copy, leaving the file
					// and Text (the path) unchanged. Otherwise it goes through the Text setter,
					// which raises its own Text event before this ActualText event.
					if (TextType == ImGearARTTextType.FILE_NAME)
						m_actualText = value;
					else
						this.Text = value;
					OnPropertyChanged("ActualText", oldVal, value);
				}
			}
		}

		public ImGearARTTextType TextType
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return (ImGearARTTextType)m_xmlObject.TextType;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_xmlObject.TextType != (int)value)
				{
					ImGearARTTextType oldVal = TextType;
					m_xmlObject.TextType = (int)value;
					// Switching to FILE_NAME reads the file named by Text. Switching away leaves
					// m_actualText as it is, but ActualText then ignores it.
					if (TextType == ImGearARTTextType.FILE_NAME)
						ReadFromFile();
					OnPropertyChanged("TextType", oldVal, value);
				}
			}
		}

		public IImGearRGBQuad TextColor
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return A.F.CreateColor( m_xmlObject.TextColor );
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				ImGearARTXMLrgb tc = A.F.CreateXMLrgb(value);
				if (m_xmlObject.TextColor != tc)
				{
					IImGearRGBQuad oldVal = TextColor;
					m_xmlObject.TextColor = tc;
					OnPropertyChanged("TextColor", oldVal, value);
				}
			}
		}

		public override ImGearRectangle Bounds
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return A.F.CreateRect(m_xmlObject.Bounds);
			}
		}

		public IImGearRGBQuad FillColor
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return A.F.CreateColor(m_xmlObject.FillColor);
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				ImGearARTXMLrgb tc = A.F.CreateXMLrgb(value);
				if (m_xmlObject.FillColor != tc)
				{
					IImGearRGBQuad oldVal = FillColor;
					m_xmlObject.FillColor = tc;
					OnPropertyChanged("FillColor", oldVal, value);
				}
			}
		}

		public ImGearARTBorder Border
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				// Each read fetches the border for the stored line and hooks its change events to
				// this mark, so edits made through the returned object are reported as changes of
				// this mark.
				ImGearARTBorder retVal = A.F.CreateBorder(m_xmlObject.Border);
				if (retVal != null)
				{
					retVal.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Border_PropertyChanged);
					retVal.ARTPropertyChanged += new ARTPropertyChangedEventHandler(Border_ARTPropertyChanged);
				}
				return retVal;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);

				if (value != null)
				{
					// The border's Line object itself is stored. Null removes the border and
					// raises an event only if a border was present.
					if (m_xmlObject.Border != value.Line)
					{
						ImGearARTBorder oldVal = this.Border;
						m_xmlObject.Border = value.Line;
						OnPropertyChanged("Border", oldVal, value);
					}
				}
				else if (m_xmlObject.Border != null)
				{
					ImGearARTBorder oldVal = this.Border;
					m_xmlObject.Border = null;
					OnPropertyChanged("Border", oldVal, value);
				}
			}
		}

		void Border_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A border object handed out earlier may no longer match the mark's current line; only
			// events from one that still matches are forwarded.
			if( ((ImGearARTBorder)sender).Line == m_xmlObject.Border )
				OnPropertyChanged("Border");				
		}

		/// <summary>
		/// Nested property names are prefixed, so a Width change on the border is reported as
		/// "Border.Width" with its old and new values.
		/// </summary>
		void Border_ARTPropertyChanged(object sender, ImGearARTPropertyChangedEventArgs e)
		{
			if( ((ImGearARTBorder)sender).Line == m_xmlObject.Border )
				OnPropertyChanged("Border." + e.PropertyName, e.OldPropertyValue, e.NewPropertyValue);
		}

		public int Opacity
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_xmlObject.Opacity;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_xmlObject.Opacity != value)
				{
					int oldVal = this.Opacity;
					m_xmlObject.Opacity = value;
					OnPropertyChanged("Opacity", oldVal, value);
				}
			}
		}

		public int TextOpacity
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				// A negative stored value means the text has no opacity of its own and uses
				// Opacity. The setter stores the raw value, so assigning a negative number
				// restores that fallback, and the event's old value is the raw stored value.
				if (m_xmlObject.TextOpacity >= 0)
					return m_xmlObject.TextOpacity;
				else
					return Opacity;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (this.m_xmlObject.TextOpacity != value)
				{
					int oldVal = m_xmlObject.TextOpacity;
					m_xmlObject.TextOpacity = value;
					OnPropertyChanged("TextOpacity", oldVal, value);
				}
			}
		}

		public string FontName
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_xmlObject.Font.Name;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_xmlObject.Font.Name != value)
				{
					string oldVal = this.FontName;
					m_xmlObject.Font.Name = value;
					OnPropertyChanged("FontName", oldVal, value);
				}
			}
		}

		public float FontSize
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_xmlObject.Font.Size;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_xmlObject.Font.Size != value)
				{
					float oldVal = this.FontSize;
					m_xmlObject.Font.Size = value;
					OnPropertyChanged("FontSize", oldVal, value);
				}
			}
		}

		public ImGearARTFontStyles FontStyleART
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return (ImGearARTFontStyles)m_xmlObject.Font.Style;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_xmlObject.Font.Style != (int)value)
				{
					ImGearARTFontStyles oldVal = FontStyleART;
					m_xmlObject.Font.Style = (int)value;
					// The change event for this property is named "FontStyle", not "FontStyleART".
					OnPropertyChanged("FontStyle", oldVal, value);
				}
			}
		}

		public bool FontDisablePPM
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_xmlObject.Font.DisablePPM;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_xmlObject.Font.DisablePPM != value)
				{
					bool oldVal = this.FontDisablePPM;
					m_xmlObject.Font.DisablePPM = value;
					OnPropertyChanged("FontDisablePPM", oldVal, value);
				}
			}
		}

		public ImGearARTTextTrimming TextTrimming
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return (ImGearARTTextTrimming)m_xmlObject.TextTrimming;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				if (m_xmlObject.TextTrimming != (int)value)
				{
					ImGearARTTextTrimming oldVal = TextTrimming;
					m_xmlObject.TextTrimming = (int)value;
					OnPropertyChanged("TextTrimming", oldVal, value);
				}
			}
		}

		/// <summary>
		/// IsOpen is kept in a field, not in the XML object returned by GetState, and raises its
		/// event on every assignment.
		/// </summary>
		public bool IsOpen
		{
			get
			{
				CheckAccessRights(ImGearARTAccessRights.View);
				return m_isOpen;
			}
			set
			{
				CheckAccessRights(ImGearARTAccessRights.Edit);
				bool oldVal = IsOpen;
				m_isOpen = value;
				OnPropertyChanged("IsOpen", oldVal, value);
			}
		}
		#endregion

		#region Internal MTAG's
		internal override void WriteToXml(ImGearARTMarkInfo context)
		{
			// Copies Bounds and TextColor into the record, plus border width and style when a
			// border exists, then the font and a text block holding Text (the path in file mode).
			context.Rectangle = A.F.CreateRect(m_xmlObject.Bounds);
			context.NB = new ImGearRGBQuad(TextColor);
			if (Border != null)
			{
				context.BorderWidth = Border.Width;
				context.BorderStyle = (int)Border.Style;
			}
			// 255 is fully opaque; any lower value only sets the flag to 1, so the exact level is
			// not written.
			if (Opacity < 255)
				context.Opacity = 1;
			A.F.ConvertXMLFontToExFontLOGFONT(m_xmlObject.Font, context);

			A.UnicodeTextBlock pageProps = new A.UnicodeTextBlock();
			pageProps.LB = this.Text;
			context.GB(A.DE.B(2378), pageProps);
		}

		/// <summary>
		/// Returns the live backing object, not a copy; changes made through it bypass rights
		/// checks and change events.
		/// </summary>
		internal ImGearARTPopupTextXML GetPopupTextXmlObject()
		{
			return m_xmlObject;
		}

		internal override object GetState()
		{
			return GetPopupTextXmlObject();
		}
		#endregion

		#region Private MTAG's

		/// <summary>
		/// Reads the whole file named by Text as UTF-8 into m_actualText. If the file is missing or
		/// any exception occurs while reading, the displayed text falls back to the path string
		/// itself.
		/// </summary>
		private void ReadFromFile()
		{
			try
			{
				if (System.IO.File.Exists(Text))
				{
					using (FileStream fileStream = File.OpenRead(Text))
					{
						byte[] bytes = new byte[fileStream.Length];

						UTF8Encoding encoding = new UTF8Encoding(true);

						int numBytesToRead = (int)bytes.Length;

						int numBytesRead = fileStream.Read(bytes, 0, numBytesToRead);

						m_actualText = encoding.GetString(bytes);
					}
				}
				else
				{
					m_actualText = this.Text;
				}

			}
			catch (System.Exception)
			{
				m_actualText = this.Text;
			}
		}
		#endregion

		#region Private/Internal Members
		//an ImageGear page display that will be used to draw the image if PopupIcon is defined
		private IImGearPageDisplay m_pageDisplay;

		//lets keep track whether this Popup Text mark is open or closed
		private bool m_isOpen = false;

		/// <summary>
		/// Text mark used while the popup is being edited; BeginEdit sets it and EndEdit clears it.
		/// </summary>
		private ImGearARTText			m_textDialog;
		/// <summary>
		/// Displayed text in file mode, filled by ReadFromFile or by the ActualText setter.
		/// </summary>
		private string					m_actualText;

		internal override void Draw(A.MB context, Graphics graphics)
		{
			//draws the popup icon if it is not null
			ImGearRectangle scRect = new ImGearRectangle( this.Bounds );
			context.Context.R( scRect );

			//first thing to do is to create popup icon that will be displayed on the page
			//we'll use ImGearPageDisplay to do that
			if (context.Page != null)
			{
				// The page display is created once and repointed when the context's page changes.
				// Without a page it is dropped, so the built-in icon is drawn instead.
				if (m_pageDisplay == null)
					m_pageDisplay = new ImGearPageDisplay((ImGearPage)context.Page);
				else if (m_pageDisplay.Page != (ImGearPage)context.Page)
					m_pageDisplay.Page = (ImGearPage)context.Page;
			}
			else
				m_pageDisplay = null;

			// The anchor's page point is the top-left of Bounds plus the anchor offset, passed
			// through the context's T.
			Point deviceAnchor = context.Context.T(new ImGearPoint(Bounds.Left + AnchorX, Bounds.Top + AnchorY));

			if (m_pageDisplay != null)
			{
				int width = m_pageDisplay.Page.DIB.Width;
				int height = m_pageDisplay.Page.DIB.Height;

				// The page's image is centred on the anchor. For example, a 40x30 image with the
				// anchor at (100, 50) gives left 80, top 35, right 120 and bottom 65.
				m_pageDisplay.Layout.DeviceRect.Left	= deviceAnchor.X - width/2;
				m_pageDisplay.Layout.DeviceRect.Top		= deviceAnchor.Y - height/2;
				m_pageDisplay.Layout.DeviceRect.Right	= deviceAnchor.X + width/2;
				m_pageDisplay.Layout.DeviceRect.Bottom	= deviceAnchor.Y + height/2;
															 
				m_pageDisplay.Layout.ClipRect.Left		= deviceAnchor.X - width/2;
				m_pageDisplay.Layout.ClipRect.Top		= deviceAnchor.Y - height/2;
				m_pageDisplay.Layout.ClipRect.Right		= deviceAnchor.X + width/2;
				m_pageDisplay.Layout.ClipRect.Bottom	= deviceAnchor.Y + height/2;

				// With no background and actual-size fit, only the image itself is drawn, at its
				// own pixel size.
				m_pageDisplay.Background.Mode = Display.ImGearBackgroundModes.NONE;
				m_pageDisplay.Layout.FitMode = ImGearFitModes.ACTUAL_SIZE;

				if (m_pageDisplay.InternalUseOnly() is ImGearPageDisplay)
					((ImGearPageDisplay)m_pageDisplay.InternalUseOnly()).Draw(context.View, graphics);
			}
			else
			{
				// The fallback is the embedded bitmap, drawn centred on the anchor at
				// GetPopupIconImageSize, which is 31x26 here because no page display exists. An
				// anchor at (100, 50) gives a destination of (85, 37, 31, 26), since 31/2 is 15
				// and 26/2 is 13.
				using (Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ImageGear.ART.DialogPopupIcon.bmp"))
				using (Image imageSrc = System.Drawing.Image.FromStream(stream))
				{
				IImGearSize sc = GetPopupIconImageSize();

				System.Drawing.Rectangle srcRect = new System.Drawing.Rectangle(0, 0, imageSrc.Width, imageSrc.Height);
				System.Drawing.Rectangle dstRect = new System.Drawing.Rectangle(deviceAnchor.X - sc.cX / 2, deviceAnchor.Y - sc.cY / 2, sc.cX, sc.cY);
				graphics.DrawImage(imageSrc, dstRect, srcRect, GraphicsUnit.Pixel);
				}
			}

			//draw the dialog only when user opens it
			if (this.IsOpen)
			{
				//draw the dialog using ImGearARTText

				ImGearARTText textDialog = CreateTextDialog();

				// The open box is rebuilt from the current XML on each draw. Whatever geometry the
				// text mark has after drawing is copied back by SetXYWH.
				textDialog.Draw(context, graphics);

				//sync back X & Y & W & H:
				this.SetXYWH(textDialog.X, textDialog.Y, textDialog.Width, textDialog.Height);
			}
		}
		
		internal override void DrawSelection(A.MB context, Graphics graphics)
		{
			base.DrawSelection(context, graphics);
		}
			
		internal override void Draw( A.IMarkRenderer context, A.K viewContext, A.G info )
		{
			// m_pageDisplay is passed by ref so the renderer can set or replace it;
			// GetPopupIconImageSize and the other HitTest then use that display.
			if (context != null)
				context.Draw(this, viewContext, info, ref m_pageDisplay);
		}

		internal override ImGearARTMarkHitTest HitTest(ImGearDoublePoint hitPoint, A.K context, A.G info, bool includeInvisible)
		{
			A.IMarkRenderer ctx = ImGearARTPage.MarkRenderer;
			if (ctx != null)
			{
				// Delegates to the shared renderer; with none installed, nothing counts as hit.
				return ctx.HitTest(this, hitPoint, context, info, includeInvisible);
			}

			return ImGearARTMarkHitTest.OUTSIDE;
		}

		internal override ImGearARTMarkHitTest HitTest(ImGearPoint pt, A.MB context, bool includeInvisible)
		{
			// pt is tested first against the icon rectangle centred on the anchor. Only when the
			// popup is open is it also tested against Bounds passed through R, so a closed popup
			// is hit only on its icon.
			Point anchor = context.Context.T(new ImGearPoint(this.X + this.AnchorX, this.Y + this.AnchorY));
			IImGearSize sc = GetPopupIconImageSize();
			ImGearRectangle rect = new ImGearRectangle(anchor.X - sc.cX / 2, anchor.Y - sc.cY / 2, sc.cX, sc.cY);

			Rectangle drawingRect = context.Context.R(Bounds);
			Point drawingPt = new System.Drawing.Point(pt.X, pt.Y);

			if (rect.Contains(pt))
				return ImGearARTMarkHitTest.ONMARK;

			if (this.IsOpen)
			{
				if (drawingRect.Contains(drawingPt))
					return ImGearARTMarkHitTest.ONMARK;
			}
			
			return ImGearARTMarkHitTest.OUTSIDE;
		}

		internal override void VersionInitialize(ImGearARTMarkType type)
		{
			m_xmlObject.Mark.Type = (int)type;
		}

		internal override void ResetState()
		{
			if (m_xmlObject != null)
			{
				if (m_xmlObject.Mark != null)
				{
					// Writes the current user data and its attributes into the XML mark, so state
					// taken afterwards includes them.
					m_xmlObject.Mark.UserData = GetUserData();
					WriteUserDataAttributes(m_xmlObject.Mark);
				}
			}
		}

		internal override void ApplyState(A.NB pages)
		{
			// User data is cleared first and restored only when the XML mark carries non-empty
			// user data, so applying a state without any leaves the mark with none.
			this.m_UserData = null;

			if (m_xmlObject != null)
			{
				if (m_xmlObject.Mark != null && m_xmlObject.Mark.UserData != null && m_xmlObject.Mark.UserData.Length > 0)
				{
					SetUserData(m_xmlObject.Mark.UserData);
					SetUserDataAttributes(m_xmlObject.Mark);
				}
			}
		}

		internal IImGearSize GetPopupIconImageSize()
		{
			// Uses the size of the page display's image when one with a DIB is attached; otherwise
			// the built-in icon size of 31x26.
			if (m_pageDisplay != null)
			{
				if (m_pageDisplay.Page != null)
				{
					if (m_pageDisplay.Page.DIB != null)
						return new ImGearSize(){cX = m_pageDisplay.Page.DIB.Width, cY = m_pageDisplay.Page.DIB.Height};
				}
			}

			return new ImGearSize(){cX = 31, cY = 26};
		}

		internal ImGearARTText CreateTextDialog()
		{
			int x = X;
			int y = Y;

			// The text mark gets a new bounds object holding the popup's X, Y, Width and Height.
			// The other settings, including Text and TextType, come straight from the popup's XML,
			// so in file mode it too receives the path.
			ImGearARTXMLrect artRect = new ImGearARTXMLrect(){X = x, Y = y, Width = Width, Height = Height};

			ImGearARTPopupTextXML popupTextXml = (ImGearARTPopupTextXML)this.GetState();

			ImGearARTTextXML textXml = new ImGearARTTextXML()
										{
											Alignment = popupTextXml.Alignment,
											Border = popupTextXml.Border,
											Bounds = artRect,
											FillColor = popupTextXml.FillColor,
											Font = popupTextXml.Font,
											AutoSize = popupTextXml.AutoSize,
											Mark = popupTextXml.Mark,
											Opacity = popupTextXml.Opacity,
											Orientation = popupTextXml.Orientation,
											Padding = popupTextXml.Padding,
											Text = popupTextXml.Text,
											TextColor = popupTextXml.TextColor,
											TextOpacity = popupTextXml.TextOpacity,
											TextTrimming = popupTextXml.TextTrimming,
											TextType = popupTextXml.TextType
										};

			ImGearARTText result = new ImGearARTText(textXml);
			return result;
		}

		internal void SetXYWH(int x, int y, int width, int height)
		{
			// Writes bounds directly, without rights checks, to copy geometry back from the text
			// mark. Each field raises a name-only event only when it changed.
			if( m_xmlObject.Bounds.X != x )
			{
				m_xmlObject.Bounds.X = x;
				OnPropertyChanged("X");
			}

			if( m_xmlObject.Bounds.Y != y )
			{
				m_xmlObject.Bounds.Y = y;
				OnPropertyChanged("Y");
			}			
			
			if( m_xmlObject.Bounds.Width != width )
			{
				m_xmlObject.Bounds.Width = width;
				OnPropertyChanged("Width");
			}			
			
			if( m_xmlObject.Bounds.Height != height )
			{
				m_xmlObject.Bounds.Height = height;
				OnPropertyChanged("Height");
			}
		}
		#endregion

		#region ImGearARTMark Abstract Members

		public override void Move(int offsetX, int offsetY)
		{
			CheckAccessRights(ImGearARTAccessRights.Move);

			// Both offsets are applied before any event fires. An event fires only for an axis
			// whose offset is nonzero, while OnMarkMoved always runs, even for (0, 0).
			m_xmlObject.Bounds.X += offsetX;
			m_xmlObject.Bounds.Y += offsetY;

			if (offsetX != 0)
				OnPropertyChanged("X");
			if (offsetY != 0)
				OnPropertyChanged("Y");

			OnMarkMoved(offsetX, offsetY);
		}

		public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
		{
			ImGearRectangle bounds = A.F.CreateRect(m_xmlObject.Bounds);
			// The anchor becomes a page point so it rotates with the rectangle, and is stored
			// again relative to the new top-left. For example, bounds at (10, 20) with anchor
			// offset (5, 5) rotate the point (15, 25).
			ImGearPoint anchor = new ImGearPoint(m_xmlObject.Bounds.X + m_xmlObject.AnchorX, m_xmlObject.Bounds.Y + m_xmlObject.AnchorY);

			bounds = ImGearARTMark.RotateRectangleCounterClockwise(center, bounds, rotationAngle);
			anchor = ImGearARTMark.RotatePointCounterClockwise(center, anchor, rotationAngle);

			// There is no separate rights check here: the setters below check Move, Resize and
			// Edit, and the changes are grouped between BeginChange and EndChange.
			BeginChange();

			this.X		= bounds.Left;
			this.Y		= bounds.Top;
			this.Width	= bounds.Width;
			this.Height = bounds.Height;

			this.AnchorX= anchor.X - bounds.Left;
			this.AnchorY= anchor.Y - bounds.Top;

			this.Orientation = ImGearARTMark.NextOrientationClockwise((ImGearOrientationModes)m_xmlObject.Orientation, rotationAngle);

			bool customRepaint = EndChange();

			OnMarkRotated(center, rotationAngle);
		}

		public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
		{
			ImGearRectangle bounds = A.F.CreateRect(m_xmlObject.Bounds);
			ImGearPoint anchor = new ImGearPoint(m_xmlObject.Bounds.X + m_xmlObject.AnchorX, m_xmlObject.Bounds.Y + m_xmlObject.AnchorY);

			bounds = ImGearARTMark.FlipRectangle(center, bounds, flipMode);
			anchor = ImGearARTMark.FlipPoint(center, anchor, flipMode);

			// Flip uses the same sequence as Rotate, with the orientation advanced according to
			// the flip mode.
			bool customRepaint = BeginChange();

			this.X		= bounds.Left;
			this.Y		= bounds.Top;
			this.Width	= bounds.Width;
			this.Height = bounds.Height;

			this.AnchorX= anchor.X - bounds.Left;
			this.AnchorY= anchor.Y - bounds.Top;

			this.Orientation = ImGearARTMark.NextOrientationClockwise((ImGearOrientationModes)m_xmlObject.Orientation, flipMode);

			EndChange();

			OnMarkFlipped(center, flipMode);
		}

		public override void Scale(double scaleX, double scaleY)
		{
			// EndChange is called only when BeginChange returned true.
			bool textDialogVisible = BeginChange();

			ImGearRectangle bounds = A.F.CreateRect(m_xmlObject.Bounds);

			bounds = ImGearARTMark.ScaleRectangle(bounds, scaleX, scaleY);

			this.X = bounds.Left;
			this.Y = bounds.Top;
			this.Width = bounds.Width;
			this.Height = bounds.Height;

			// Font size, padding and border width are scaled along with the bounds; padding and
			// border are scaled only when present.
			FontSize = ImGearARTMark.EnlargeLineExactValue(m_xmlObject.Font.Size, scaleX, scaleY);

			if (m_xmlObject.Padding != null)
				Padding = new ImGearARTThickness(
						ImGearARTMark.EnlargeLine(m_xmlObject.Padding.Left, scaleX, scaleY),
						ImGearARTMark.EnlargeLine(m_xmlObject.Padding.Top, scaleX, scaleY),
						ImGearARTMark.EnlargeLine(m_xmlObject.Padding.Right, scaleX, scaleY),
						ImGearARTMark.EnlargeLine(m_xmlObject.Padding.Bottom, scaleX, scaleY));
			
			// Border returns an object hooked to this mark's change handlers before its Width is
			// set.
			if (m_xmlObject.Border != null)
				Border.Width = ImGearARTMark.EnlargeLine(m_xmlObject.Border.Width, scaleX, scaleY);

			if (textDialogVisible)
				EndChange();

			OnMarkScaled(scaleX, scaleY);
		}

		public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
		{
			A.N trns = new A.N(pageDisplay);
			// 31x26 is the fallback when the icon resource cannot be opened; otherwise the
			// resource image's own size is used.
			int width = 31;
			int height = 26;

			using (Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ImageGear.ART.DialogPopupIcon.bmp"))
			{
				if (stream != null)
				{
					Image imageSrc = System.Drawing.Image.FromStream(stream);
					width = imageSrc.Width;
					height = imageSrc.Height;
				}
			}
			
			// The icon size is scaled by the ratio ScaleU/ScaleD, taken as a float. For example, 1
			// and 2 turn 31x26 into 15x13 after truncation.
			float scPopOffset = (float)trns.ScaleU / trns.ScaleD;

			width = (int)(width * scPopOffset);
			height = (int)(height * scPopOffset);

			int x = this.X + this.AnchorX;
			int y = this.Y + this.AnchorY;

			// The icon's corners are passed with one extra unit on each side around the anchor.
			trns.I(new ImGearPoint(x - width/2 - 1, y - height/2 - 1));
			trns.I(new ImGearPoint(x + width / 2 + 1, y + height / 2 + 1));

            if (this.IsOpen)
            {
                // When the popup is open its box is added too, widened by half the border width
                // plus one if a visible border exists. A width of 5 gives 5/2+1 = 3.
                int bm = (this.Border != null && this.Border.Color != null && this.Border.Width > 0) ? this.Border.Width / 2 + 1 : 0;
                trns.I(new ImGearPoint(this.X - bm, this.Y - bm));
                trns.I(new ImGearPoint(this.X + this.Width + bm, this.Y + this.Height + bm));
                trns.H(this.SelectionType, this.SelectionPoints, 4, this.Bounds, 4);
            }

			return trns.C();
		}

		#endregion

		#region IImGearARTPopupText Members

		public bool BeginEdit( IImGearScrollableView pageView, ImGearPageDisplay pageDisplay )
		{
			CheckAccessRights(ImGearARTAccessRights.Edit);

			// Each edit starts from a fresh text mark built from the current state; the result is
			// whatever that text mark's BeginEdit returns.
			m_textDialog = CreateTextDialog();
			return m_textDialog.BeginEdit( pageView, pageDisplay );
		}

		public void EndEdit( IImGearScrollableView pageView )
		{
			CheckAccessRights(ImGearARTAccessRights.Edit);

			// Without a prior BeginEdit nothing happens after the rights check.
			if( m_textDialog != null )
			{
				m_textDialog.EndEdit(pageView);

				// Only the edited text is copied back, through ActualText: in file mode it stays
				// in memory, otherwise it becomes Text. Geometry is not copied here.
				this.ActualText = m_textDialog.ActualText;

				m_textDialog = null;
			}
		}
		#endregion
	}
}
