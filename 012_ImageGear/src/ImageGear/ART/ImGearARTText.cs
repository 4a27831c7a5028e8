/*
 * Represents a text annotation whose persisted state lives in one ImGearARTTextXML object,
 * markXml, which holds bounds, text, colors, font, border, pin, callout and padding. Each property
 * setter first calls HD with the access right it needs and writes markXml. When the value really
 * changes, it also sets the matching flag on the mark's change tracker, if one exists, and raises
 * a property-changed notification with the old and new values. When TextType is FILE_NAME, Text
 * holds a file path, and the file's contents are cached in fileText, which drawing, measuring and
 * editing use instead. Draw paints the fill, border and shading, then the text through an
 * offscreen bitmap turned to the final orientation, then the pin image and callout.
 * GetAutoFitSize, GetOverflowedTextLength and BeginEdit/EndEdit measure or edit the same text with
 * GDI+ and a WinForms TextBox.
 */
using System;
using System.Windows.Forms;
using System.Windows;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Text;
using System.IO;

using ImageGear.ART.XML;
using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.ART
{
	public class ImGearARTText : ImGearARTMark, IImGearARTText
	{
		/// <summary>
		/// Two-valued kind used only through ActualMarkType; in Draw, B together with legacy
		/// appearance mode places the pin image at the mark's own X/Y instead of at an aligned
		/// corner.
		/// </summary>
		internal enum p
		{
			A,
			B
		}

		/// <summary>
		/// Cached contents of the file named by Text, filled by LoadFileText when TextType is
		/// FILE_NAME. It lives only in memory: WriteToXml saves Text (the path), and EndEdit or
		/// ActualText can overwrite this cache without touching the file.
		/// </summary>
		private string fileText;
		/// <summary>
		/// Non-null only between BeginEdit and EndEdit; EndEdit reads it back and clears it.
		/// </summary>
		private TextBox editTextBox;
		private ImGearARTText.p actualMarkType;
		/// <summary>
		/// Backing store for every persisted property. The field initializer runs before each
		/// constructor body, and the XML constructor replaces it with the caller's object.
		/// </summary>
		private ImGearARTTextXML markXml = A.F.CreateXMLtext();

        /// <summary>
        /// Applies values through the public setters, so HD checks and property-changed
        /// notifications run during construction. TextType keeps the default of the freshly created
        /// markXml. The final FILE_NAME check fills fileText even when the Text setter skipped
        /// because the value matched the stored one.
        /// </summary>
        public ImGearARTText(IImGearRectangle rect, string text, IImGearRGBQuad textColor)
            : base(ImGearARTMarkType.TEXT)
		{
			this.markXml.Bounds = A.F.CreateXMLRect(rect);
			this.TextColor = textColor;
			this.Text = text;
			if (this.TextType == ImGearARTTextType.FILE_NAME)
			{
                this.LoadFileText();
			}
		}

        /// <summary>
        /// Text is assigned before TextType, so when TextType switches to FILE_NAME its setter
        /// loads the file named by the text already stored. The trailing check reloads it so
        /// fileText is set on every path.
        /// </summary>
        public ImGearARTText(IImGearRectangle rect, string text, IImGearRGBQuad textColor, ImGearARTTextType textType, int textOpacity, IImGearRGBQuad fillColor, ImGearARTBorder border, bool isBorderShaded, int opacity, string fontName, float fontSize, ImGearARTFontStyles fontStyle, ImGearARTPin pin, ImGearARTCallout callout)
            : base(ImGearARTMarkType.TEXT)
		{
			this.markXml.Bounds = A.F.CreateXMLRect(rect);
			this.TextColor = textColor;
			this.Text = text;
			this.TextType = textType;
			this.TextOpacity = textOpacity;
			this.FillColor = fillColor;
			this.Border = border;
			this.BorderShading = isBorderShaded;
			this.Opacity = opacity;
			this.FontName = fontName;
			this.FontSize = fontSize;
			this.FontStyleART = fontStyle;
			this.Pin = pin;
			this.Callout = callout;
			if (this.TextType == ImGearARTTextType.FILE_NAME)
			{
                this.LoadFileText();
			}
		}

		/// <summary>
		/// Takes textXML itself as the backing store rather than copying it, so later property
		/// changes on this mark write straight into the caller's object.
		/// </summary>
		internal ImGearARTText(ImGearARTTextXML textXML)
            : base(ImGearARTMarkType.TEXT)
		{
			this.markXml = textXML;
			if (this.TextType == ImGearARTTextType.FILE_NAME)
			{
                this.LoadFileText();
			}
		}

		/// <summary>
		/// Builds the mark from an ImGearARTMarkInfo record. textMark.B is read as an
		/// ImGearARTMarkType and chooses which colors go where. For most kinds, MB becomes
		/// TextColor. For ATTACH_A_NOTE, MB is the fill, NB the text color, and Q/R with black make
		/// the border. For PIN_UP_TEXT, NB becomes the pin color. WriteToXml performs the reverse
		/// mapping.
		/// </summary>
		internal ImGearARTText(ImGearARTMarkInfo textMark)
            : base(ImGearARTMarkType.TEXT)
		{
			this.markXml.Bounds = A.F.CreateXMLRect(textMark.OB);
			switch ((ImGearARTMarkType)textMark.B)
			{
			case ImGearARTMarkType.TYPED_TEXT:
				this.TextColor = textMark.MB;
				break;
			case ImGearARTMarkType.TEXT_FROM_FILE:
				this.TextColor = textMark.MB;
				break;
			case ImGearARTMarkType.TEXT_STAMP:
				this.TextColor = textMark.MB;
				break;
			case ImGearARTMarkType.ATTACH_A_NOTE:
				this.FillColor = textMark.MB;
				this.TextColor = textMark.NB;
				this.markXml.Border = A.F.CreateXMLline(textMark.Q, textMark.R, (IImGearRGBQuad)new ImGearRGBQuad(0, 0, 0));
				this.BorderShading = true;
				// A zero-width note border is raised to one unit, so the bounds shrink below
				// always removes at least that much.
				if (this.markXml.Border.Width == 0)
				{
					this.markXml.Border.Width = 1;
				}
				// The note's bounds are reduced by the border width on both axes; for example, a
				// 100x50 note with border width 3 becomes 97x47.
				this.markXml.Bounds.Width -= this.markXml.Border.Width;
				this.markXml.Bounds.Height -= this.markXml.Border.Width;
				break;
			case ImGearARTMarkType.PIN_UP_TEXT:
				this.TextColor = textMark.MB;
				this.markXml.Pin = A.F.CreateXMLpin(0, textMark.NB);
				break;
			case ImGearARTMarkType.CALLOUT:
				this.TextColor = textMark.MB;
				break;
			}
			this.markXml.Font = A.F.CreateXMLfont(textMark);
			// A nonzero O in the record replaces the default Opacity with A.MC.FB; with O equal to
			// zero the opacity from markXml is kept.
			if (textMark.O != 0)
			{
				this.Opacity = A.MC.FB;
			}
			// Walks the record's named blocks: a Unicode text block sets Text, so the last one
			// seen wins. A points block builds the callout from its first point only, with a line
			// made from MB as color, Q as width and R as pen style.
			foreach (A.NamedBlock item in textMark.DB)
			{
				if (item.B is A.UnicodeTextBlock)
				{
					A.UnicodeTextBlock text = (A.UnicodeTextBlock)item.B;
					this.Text = text.LB;
				}
				if (item.B is A.PointsBlock)
				{
					A.PointsBlock callouts = (A.PointsBlock)item.B;
					if (callouts != null)
					{
						this.markXml.Callout = A.F.CreateXMLcallout(0, callouts.F[0].X, callouts.F[0].Y, new ImGearARTBorder(textMark.MB, textMark.Q, (ImGearARTPenStyle)textMark.R));
					}
				}
			}
			// Runs after Text is known, because the file path comes from the text block read
			// above.
			if (this.TextType == ImGearARTTextType.FILE_NAME)
			{
                this.LoadFileText();
			}
		}

        /// <summary>
        /// Text marks are always selected as a rectangle, regardless of callout or pin.
        /// </summary>
        public override ImGearARTSelectionType SelectionType
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return ImGearARTSelectionType.Rectangle;
			}
		}

		/// <summary>
		/// Plain field access with no HD check or notification; read by Draw to choose the legacy
		/// pin placement.
		/// </summary>
		internal ImGearARTText.p ActualMarkType
		{
			get
			{
				return this.actualMarkType;
			}
			set
			{
				this.actualMarkType = value;
			}
		}
		/// <summary>
		/// Setter pattern shared by most properties: nothing happens when the value is unchanged.
		/// Otherwise the old value is captured before the write, the change tracker's position flag
		/// is set if markXml.Mark.InternalData implements ITextMarkChangeTracker, and a
		/// property-changed notification carries old and new values.
		/// </summary>
		public int X
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return this.markXml.Bounds.X;
			}
			set
			{
				// Moving needs the Move right, while the getter needs only View.
				this.HD(ImGearARTAccessRights.Move);
				if (this.markXml.Bounds.X != value)
				{
					int x = this.X;
					this.markXml.Bounds.X = value;
					A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData != null)
					{
						inernalData.IsPositionChanged = true;
					}
					base.OnPropertyChanged(A.DE.B(2058), x, value);
				}
			}
		}
		public int Y
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return this.markXml.Bounds.Y;
			}
			set
			{
				this.HD(ImGearARTAccessRights.Move);
				if (this.markXml.Bounds.Y != value)
				{
					int y = this.Y;
					this.markXml.Bounds.Y = value;
					A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData != null)
					{
						inernalData.IsPositionChanged = true;
					}
					base.OnPropertyChanged(A.DE.B(2061), y, value);
				}
			}
		}
		/// <summary>
		/// When AutoSize is on, the setter does nothing at all: no write, no flag, no notification.
		/// The drawn size then comes from measuring the text, and Draw stores it through QC.
		/// </summary>
		public int Width
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return this.markXml.Bounds.Width;
			}
			set
			{
				// Rotate, Flip and Scale assign Width and Height through this setter, so under
				// AutoSize their size changes are dropped here.
				this.HD(ImGearARTAccessRights.Resize);
				if (!this.markXml.AutoSize && this.markXml.Bounds.Width != value)
				{
					int width = this.Width;
					this.markXml.Bounds.Width = value;
					A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData != null)
					{
						inernalData.IsSizeChanged = true;
					}
					base.OnPropertyChanged(A.DE.B(980), width, value);
				}
			}
		}
		public int Height
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return this.markXml.Bounds.Height;
			}
			set
			{
				this.HD(ImGearARTAccessRights.Resize);
				// Same AutoSize guard as Width: an auto-sized mark ignores explicit heights.
				if (!this.markXml.AutoSize && this.markXml.Bounds.Height != value)
				{
					int height = this.Height;
					this.markXml.Bounds.Height = value;
					A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData != null)
					{
						inernalData.IsSizeChanged = true;
					}
					base.OnPropertyChanged(A.DE.B(2064), height, value);
				}
			}
		}
		/// <summary>
		/// Stored on the inner Mark object rather than on markXml itself; a change sets the
		/// tracker's visibility flag.
		/// </summary>
		public override bool Visible
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return this.markXml.Mark.Visible;
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				if (this.markXml.Mark.Visible != value)
				{
					bool visible = this.Visible;
					this.markXml.Mark.Visible = value;
					A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData != null)
					{
						inernalData.IsVisibilityChanged = true;
					}
					base.OnPropertyChanged(A.DE.B(800), visible, value);
				}
			}
		}
		/// <summary>
		/// Read-only here; the stored integer is set by VersionInitialize and is cast to the enum
		/// on every read.
		/// </summary>
		public override ImGearARTMarkType Type
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return (ImGearARTMarkType)this.markXml.Mark.Type;
			}
		}
		/// <summary>
		/// Stored as an int; Draw, MeasureAutoSizeBounds and GetAutoFitSize combine it with the
		/// display's orientation to decide whether text runs sideways.
		/// </summary>
		public ImGearOrientationModes Orientation
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return (ImGearOrientationModes)this.markXml.Orientation;
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				if (this.markXml.Orientation != (int)value)
				{
					ImGearOrientationModes orientation = this.Orientation;
					this.markXml.Orientation = (int)value;
					A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData != null)
					{
						inernalData.IsOrientationChanged = true;
					}
					base.OnPropertyChanged(A.DE.B(2107), orientation, value);
				}
			}
		}
		/// <summary>
		/// Alignment packs both axes into one int: the horizontal mode is masked with 240 (0xF0)
		/// and the vertical mode with 15 (0x0F). For example, a stored 0x12 reads back as
		/// horizontal 0x10 and vertical 0x02.
		/// </summary>
		public ImGearAlignmentHModes AlignmentH
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return (ImGearAlignmentHModes)(this.markXml.Alignment & 240);
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				if (this.markXml.Alignment != (int)value)
				{
					ImGearAlignmentHModes alignmentH = this.AlignmentH;
					// Rebuilds the packed value from the current vertical part and the new
					// horizontal value, so setting one axis keeps the other.
					this.markXml.Alignment = (int)this.AlignmentV | (int)value;
					A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData != null)
					{
						inernalData.IsAlignmentChanged = true;
					}
					base.OnPropertyChanged(A.DE.B(2130), alignmentH, value);
				}
			}
		}
		public ImGearAlignmentVModes AlignmentV
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return (ImGearAlignmentVModes)(this.markXml.Alignment & 15);
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				if (this.markXml.Alignment != (int)value)
				{
					ImGearAlignmentVModes alignmentV = this.AlignmentV;
					// Mirror of the horizontal setter: keeps the current horizontal bits and
					// replaces the vertical ones.
					this.markXml.Alignment = (int)this.AlignmentH | (int)value;
					A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData != null)
					{
						inernalData.IsAlignmentChanged = true;
					}
					base.OnPropertyChanged(A.DE.B(2151), alignmentV, value);
				}
			}
		}
		/// <summary>
		/// Unlike the other setters, this one raises its notification on every assignment, even an
		/// unchanged one, and sets no change-tracker flag.
		/// </summary>
		public bool AutoSize
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return this.markXml.AutoSize;
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				bool autoSize = this.AutoSize;
				this.markXml.AutoSize = value;
				base.OnPropertyChanged(A.DE.B(2172), autoSize, value);
			}
		}
		/// <summary>
		/// The getter builds a fresh thickness from the stored sides on each call, so changing the
		/// returned value does not alter the mark; with no stored padding it returns
		/// default(ImGearARTThickness).
		/// </summary>
		public ImGearARTThickness Padding
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				if (this.markXml.Padding != null)
				{
					return new ImGearARTThickness(this.markXml.Padding.Left, this.markXml.Padding.Top, this.markXml.Padding.Right, this.markXml.Padding.Bottom);
				}
				return default(ImGearARTThickness);
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				ImGearARTThickness padding = this.Padding;
				// Padding storage is created on first assignment; all four sides are then copied,
				// and the notification fires whether or not they changed.
				if (this.markXml.Padding == null)
				{
					this.markXml.Padding = new ImGearARTXMLthickness();
				}
				this.markXml.Padding.Left = value.Left;
				this.markXml.Padding.Top = value.Top;
				this.markXml.Padding.Right = value.Right;
				this.markXml.Padding.Bottom = value.Bottom;
				base.OnPropertyChanged(A.DE.B(2189), padding, value);
			}
		}
		/// <summary>
		/// In FILE_NAME mode this is the path, not the displayed text. Changing it reloads
		/// fileText, and under AutoSize also flags a size change, because the measured bounds
		/// depend on the text.
		/// </summary>
		public string Text
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return this.markXml.Text;
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				if (this.markXml.Text != value)
				{
					string text = this.Text;
					this.markXml.Text = value;
					if (this.TextType == ImGearARTTextType.FILE_NAME)
					{
                        this.LoadFileText();
					}
					A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData != null)
					{
						inernalData.IsTextChanged = true;
						if (this.AutoSize)
						{
							inernalData.IsSizeChanged = true;
						}
					}
					base.OnPropertyChanged(A.DE.B(2204), text, value);
				}
			}
		}
		/// <summary>
		/// The text actually shown: the cached file contents in FILE_NAME mode, otherwise Text. In
		/// FILE_NAME mode the setter replaces only the in-memory cache and leaves the path and file
		/// untouched.
		/// </summary>
		public string ActualText
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				if (this.TextType == ImGearARTTextType.FILE_NAME)
				{
					return this.fileText;
				}
				return this.Text;
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				if (this.Text != value)
				{
					string actualText = this.ActualText;
					if (this.TextType == ImGearARTTextType.FILE_NAME)
					{
						this.fileText = value;
					}
					else
					{
						this.Text = value;
					}
					base.OnPropertyChanged(A.DE.B(2213), actualText, value);
				}
			}
		}
		/// <summary>
		/// Switching to FILE_NAME immediately reads the file named by the current Text. Any type
		/// change counts as a text change for the tracker, and as a size change when AutoSize is
		/// on.
		/// </summary>
		public ImGearARTTextType TextType
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return (ImGearARTTextType)this.markXml.TextType;
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				if (this.markXml.TextType != (int)value)
				{
					ImGearARTTextType textType = this.TextType;
					this.markXml.TextType = (int)value;
					if (this.TextType == ImGearARTTextType.FILE_NAME)
					{
                        this.LoadFileText();
					}
					A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData != null)
					{
						inernalData.IsTextChanged = true;
						if (this.AutoSize)
						{
							inernalData.IsSizeChanged = true;
						}
					}
					base.OnPropertyChanged(A.DE.B(2234), textType, value);
				}
			}
		}
		/// <summary>
		/// The color is converted to its XML form before comparing, and the old value is read
		/// through the getter before the stored value is overwritten.
		/// </summary>
		public IImGearRGBQuad TextColor
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return A.F.CreateColor(this.markXml.TextColor);
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				ImGearARTXMLrgb iMGear_ART_XML_rgb = A.F.CreateXMLrgb(value);
				if (this.markXml.TextColor != iMGear_ART_XML_rgb)
				{
					IImGearRGBQuad textColor = this.TextColor;
					this.markXml.TextColor = iMGear_ART_XML_rgb;
					A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData != null)
					{
						inernalData.IsTextColorChanged = true;
					}
					base.OnPropertyChanged(A.DE.B(2251), textColor, value);
				}
			}
		}
        /// <summary>
        /// Built anew from markXml.Bounds on each call.
        /// </summary>
        public override ImGearRectangle Bounds
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return A.F.CreateRect(this.markXml.Bounds);
			}
		}
        /// <summary>
        /// Widens the bounds so the callout tip, stored as an offset from the mark's top-left, also
        /// counts for hit testing. For example, Left 10 with callout X of -20 gives Left -10.
        /// </summary>
        public override ImGearRectangle HitTestBounds
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				ImGearRectangle bounds = this.Bounds;
				if (this.Callout != null)
				{
					bounds.Left = Math.Min(bounds.Left, bounds.Left + this.Callout.X);
					bounds.Top = Math.Min(bounds.Top, bounds.Top + this.Callout.Y);
					bounds.Right = Math.Max(bounds.Right, bounds.Left + this.Callout.X);
					bounds.Bottom = Math.Max(bounds.Bottom, bounds.Top + this.Callout.Y);
				}
				return bounds;
			}
		}
		/// <summary>
		/// A null fill color means no background: Draw skips the fill, WriteToXml keeps MB as the
		/// text color, and BeginEdit shows a white box.
		/// </summary>
		public IImGearRGBQuad FillColor
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return A.F.CreateColor(this.markXml.FillColor);
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				ImGearARTXMLrgb iMGear_ART_XML_rgb = A.F.CreateXMLrgb(value);
				if (this.markXml.FillColor != iMGear_ART_XML_rgb)
				{
					IImGearRGBQuad fillColor = this.FillColor;
					this.markXml.FillColor = iMGear_ART_XML_rgb;
					A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData != null)
					{
						inernalData.IsFillColorChanged = true;
					}
					base.OnPropertyChanged(A.DE.B(2270), fillColor, value);
				}
			}
		}
		/// <summary>
		/// Each get wraps the stored line in a new ImGearARTBorder and subscribes both change
		/// handlers to it. Edits made through the returned object, such as Scale setting
		/// Border.Width, are therefore reported by this mark. The setter stores the wrapper's Line;
		/// passing null clears the border, and notifies only if one existed.
		/// </summary>
		public ImGearARTBorder Border
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				ImGearARTBorder iMGear_ART_Border = A.F.CreateBorder(this.markXml.Border);
				if (iMGear_ART_Border != null)
				{
                    iMGear_ART_Border.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.Border_PropertyChanged);
                    iMGear_ART_Border.ARTPropertyChanged += new ARTPropertyChangedEventHandler(this.Border_ARTPropertyChanged);
				}
				return iMGear_ART_Border;
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				if (value != null)
				{
					if (this.markXml.Border != value.Line)
					{
						ImGearARTBorder border = this.Border;
						this.markXml.Border = value.Line;
						A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
						if (inernalData != null)
						{
							inernalData.IsBorderChanged = true;
						}
						base.OnPropertyChanged(A.DE.B(2289), border, value);
					}
				}
				else if (this.markXml.Border != null)
				{
					ImGearARTBorder border2 = this.Border;
					this.markXml.Border = null;
					A.ITextMarkChangeTracker inernalData2 = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData2 != null)
					{
						inernalData2.IsBorderChanged = true;
					}
					base.OnPropertyChanged(A.DE.B(2289), border2, value);
				}
			}
		}

        /// <summary>
        /// Acts only while the sender's Line is still the mark's current border, so wrappers
        /// fetched before the border was replaced no longer raise notifications. The notification
        /// here carries only the property name.
        /// </summary>
        private void Border_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (((ImGearARTBorder)sender).Line == this.markXml.Border)
			{
				A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
				if (inernalData != null)
				{
					inernalData.IsBorderChanged = true;
				}
				base.OnPropertyChanged(A.DE.B(2289));
			}
		}

        /// <summary>
        /// Forwards the inner property's old and new values under a name made from a fixed prefix
        /// plus the inner property name.
        /// </summary>
        private void Border_ARTPropertyChanged(object sender, ImGearARTPropertyChangedEventArgs e)
		{
			if (((ImGearARTBorder)sender).Line == this.markXml.Border)
			{
				A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
				if (inernalData != null)
				{
					inernalData.IsBorderChanged = true;
				}
				base.OnPropertyChanged(A.DE.B(2302) + e.PropertyName, e.OldPropertyValue, e.NewPropertyValue);
			}
		}
		/// <summary>
		/// Same wrapper pattern as Border: a new ImGearARTPin with subscribed handlers on each get,
		/// and the setter stores value.pin or clears the pin on null.
		/// </summary>
		public ImGearARTPin Pin
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				ImGearARTPin iMGear_ART_Pin = A.F.CreatePin(this.markXml.Pin);
				if (iMGear_ART_Pin != null)
				{
                    iMGear_ART_Pin.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.Pin_PropertyChanged);
                    iMGear_ART_Pin.ARTPropertyChanged += new ARTPropertyChangedEventHandler(this.Pin_ARTPropertyChanged);
				}
				return iMGear_ART_Pin;
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				if (value != null)
				{
					if (this.markXml.Pin != value.pin)
					{
						ImGearARTPin pin = this.Pin;
						this.markXml.Pin = value.pin;
						A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
						if (inernalData != null)
						{
							inernalData.IsPinChanged = true;
						}
						base.OnPropertyChanged(A.DE.B(5196), pin, value);
					}
				}
				else if (this.markXml.Pin != null)
				{
					ImGearARTPin pin2 = this.Pin;
					this.markXml.Pin = null;
					A.ITextMarkChangeTracker inernalData2 = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData2 != null)
					{
						inernalData2.IsPinChanged = true;
					}
					base.OnPropertyChanged(A.DE.B(5196), pin2, value);
				}
			}
		}

        /// <summary>
        /// Ignores pins whose inner object is no longer the stored one.
        /// </summary>
        private void Pin_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (((ImGearARTPin)sender).pin == this.markXml.Pin)
			{
				A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
				if (inernalData != null)
				{
					inernalData.IsPinChanged = true;
				}
				base.OnPropertyChanged(A.DE.B(5196));
			}
		}

        /// <summary>
        /// Forwards the inner change under a prefixed property name with old and new values.
        /// </summary>
        private void Pin_ARTPropertyChanged(object sender, ImGearARTPropertyChangedEventArgs e)
		{
			if (((ImGearARTPin)sender).pin == this.markXml.Pin)
			{
				A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
				if (inernalData != null)
				{
					inernalData.IsPinChanged = true;
				}
				base.OnPropertyChanged(A.DE.B(5203) + e.PropertyName, e.OldPropertyValue, e.NewPropertyValue);
			}
		}
		/// <summary>
		/// Same wrapper pattern as Border. The callout's X and Y are offsets from the mark's X/Y,
		/// as Draw, DrawSelection and HitTestBounds add them to the mark position.
		/// </summary>
		public ImGearARTCallout Callout
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				ImGearARTCallout iMGear_ART_Callout = A.F.CreateCallout(this.markXml.Callout);
				if (iMGear_ART_Callout != null)
				{
                    iMGear_ART_Callout.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.Callout_PropertyChanged);
                    iMGear_ART_Callout.ARTPropertyChanged += new ARTPropertyChangedEventHandler(this.Callout_ARTPropertyChanged);
				}
				return iMGear_ART_Callout;
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				if (value != null)
				{
					if (this.markXml.Callout != value.callout)
					{
						ImGearARTCallout callout = this.Callout;
						this.markXml.Callout = value.callout;
						A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
						if (inernalData != null)
						{
							inernalData.IsCalloutChanged = true;
						}
						base.OnPropertyChanged(A.DE.B(4237), callout, value);
					}
				}
				else if (this.markXml.Callout != null)
				{
					ImGearARTCallout callout2 = this.Callout;
					this.markXml.Callout = null;
					A.ITextMarkChangeTracker inernalData2 = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData2 != null)
					{
						inernalData2.IsCalloutChanged = true;
					}
					base.OnPropertyChanged(A.DE.B(4237), callout2, value);
				}
			}
		}

        /// <summary>
        /// Ignores callout wrappers whose inner object has since been replaced.
        /// </summary>
        private void Callout_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (((ImGearARTCallout)sender).callout == this.markXml.Callout)
			{
				A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
				if (inernalData != null)
				{
					inernalData.IsCalloutChanged = true;
				}
				base.OnPropertyChanged(A.DE.B(4237));
			}
		}

        /// <summary>
        /// Forwards the inner callout change with old and new values under a prefixed name.
        /// </summary>
        private void Callout_ARTPropertyChanged(object sender, ImGearARTPropertyChangedEventArgs e)
		{
			if (((ImGearARTCallout)sender).callout == this.markXml.Callout)
			{
				A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
				if (inernalData != null)
				{
					inernalData.IsCalloutChanged = true;
				}
				base.OnPropertyChanged(A.DE.B(4252) + e.PropertyName, e.OldPropertyValue, e.NewPropertyValue);
			}
		}
		/// <summary>
		/// Used as the alpha for the fill, border and callout line in Draw; WriteToXml marks the
		/// record as translucent when it is below 255.
		/// </summary>
		public int Opacity
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return this.markXml.Opacity;
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				if (this.markXml.Opacity != value)
				{
					int opacity = this.Opacity;
					this.markXml.Opacity = value;
					A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData != null)
					{
						inernalData.IsOpacityChanged = true;
					}
					base.OnPropertyChanged(A.DE.B(1002), opacity, value);
				}
			}
		}
		/// <summary>
		/// A negative stored value means "follow Opacity"; for example, stored -1 with Opacity 128
		/// reads as 128. The setter compares against and reports the raw stored value, not the
		/// resolved one.
		/// </summary>
		public int TextOpacity
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				if (this.markXml.TextOpacity >= 0)
				{
					return this.markXml.TextOpacity;
				}
				return this.Opacity;
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				if (this.markXml.TextOpacity != value)
				{
					int textOpacity = this.markXml.TextOpacity;
					this.markXml.TextOpacity = value;
					A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData != null)
					{
						inernalData.IsTextOpacityChanged = true;
					}
					base.OnPropertyChanged(A.DE.B(2317), textOpacity, value);
				}
			}
		}
		/// <summary>
		/// Stored as a byte, 1 or 0, and tracked as a border change because the shading is drawn
		/// with the border pen.
		/// </summary>
		public bool BorderShading
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return this.markXml.BorderShading != 0;
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				byte b = (byte)(value ? 1 : 0);
				if (this.markXml.BorderShading != b)
				{
					bool borderShading = this.BorderShading;
					this.markXml.BorderShading = b;
					A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData != null)
					{
						inernalData.IsBorderChanged = true;
					}
					base.OnPropertyChanged(A.DE.B(5212), borderShading, value);
				}
			}
		}
		/// <summary>
		/// Requires markXml.Font to exist, as do the other font properties. All four font
		/// properties share the tracker's single font flag.
		/// </summary>
		public string FontName
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return this.markXml.Font.Name;
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				if (this.markXml.Font.Name != value)
				{
					string fontName = this.FontName;
					this.markXml.Font.Name = value;
					A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData != null)
					{
						inernalData.IsFontChanged = true;
					}
					base.OnPropertyChanged(A.DE.B(1245), fontName, value);
				}
			}
		}
		/// <summary>
		/// Scale rescales this value through ImGearARTMark.PD.
		/// </summary>
		public float FontSize
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return this.markXml.Font.Size;
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				if (this.markXml.Font.Size != value)
				{
					float fontSize = this.FontSize;
					this.markXml.Font.Size = value;
					A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData != null)
					{
						inernalData.IsFontChanged = true;
					}
					base.OnPropertyChanged(A.DE.B(1262), fontSize, value);
				}
			}
		}
		public ImGearARTFontStyles FontStyleART
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return (ImGearARTFontStyles)this.markXml.Font.Style;
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				if (this.markXml.Font.Style != (int)value)
				{
					ImGearARTFontStyles fontStyleART = this.FontStyleART;
					this.markXml.Font.Style = (int)value;
					A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData != null)
					{
						inernalData.IsFontChanged = true;
					}
					base.OnPropertyChanged(A.DE.B(1279), fontStyleART, value);
				}
			}
		}
		public bool FontDisablePPM
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return this.markXml.Font.DisablePPM;
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				if (this.markXml.Font.DisablePPM != value)
				{
					bool fontDisablePPM = this.FontDisablePPM;
					this.markXml.Font.DisablePPM = value;
					A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
					if (inernalData != null)
					{
						inernalData.IsFontChanged = true;
					}
					base.OnPropertyChanged(A.DE.B(1304), fontDisablePPM, value);
				}
			}
		}
		/// <summary>
		/// Changes raise a notification but set no change-tracker flag.
		/// </summary>
		public ImGearARTTextTrimming TextTrimming
		{
			get
			{
				this.HD(ImGearARTAccessRights.View);
				return (ImGearARTTextTrimming)this.markXml.TextTrimming;
			}
			set
			{
				this.HD(ImGearARTAccessRights.Edit);
				if (this.markXml.TextTrimming != (int)value)
				{
					ImGearARTTextTrimming textTrimming = this.TextTrimming;
					this.markXml.TextTrimming = (int)value;
					base.OnPropertyChanged(A.DE.B(2340), textTrimming, value);
				}
			}
		}

		/// <summary>
		/// Writes the mark back into an ImGearARTMarkInfo record, mirroring the info constructor:
		/// bounds to OB and text color to MB, then border width and style to Q and R.
		/// </summary>
		internal override void WriteToXml(ImGearARTMarkInfo textMark)
		{
			textMark.OB = A.F.CreateRect(this.markXml.Bounds);
			textMark.MB = new ImGearRGBQuad(this.TextColor);
			if (this.Border != null)
			{
				textMark.Q = this.Border.Width;
				textMark.R = (int)this.Border.Style;
			}
			// Without a pin color, an existing fill moves into MB and the text color into NB, as
			// the ATTACH_A_NOTE read path expects. With a pin color, NB takes the pin color
			// instead.
			if (this.Pin == null || this.Pin.Color == null)
			{
				if (this.FillColor != null)
				{
					textMark.MB = new ImGearRGBQuad(this.FillColor);
					textMark.NB = new ImGearRGBQuad(this.TextColor);
				}
			}
			else
			{
				textMark.NB = new ImGearRGBQuad(this.Pin.Color);
			}
			// Only the flag O is written for opacity, so any value below 255 is reduced to
			// "translucent" in the record.
			if (this.Opacity < 255)
			{
				textMark.O = 1;
			}
			A.F.ConvertXMLFontToExFontLOGFONT(this.markXml.Font, textMark);
			// Writes Text, which is the file path in FILE_NAME mode, not the loaded contents.
			A.UnicodeTextBlock text = new A.UnicodeTextBlock();
			text.LB = this.Text;
			textMark.GB(A.DE.B(2378), text);
			// A callout line width overrides the border width already written to Q, and the tip
			// offset goes out as a one-point block.
			if (this.markXml.Callout != null)
			{
				if (this.Callout.Line != null)
				{
					textMark.Q = this.Callout.Line.Width;
				}
				A.PointsBlock callouts = new A.PointsBlock(1);
				callouts.F[0].X = this.markXml.Callout.X;
				callouts.F[0].Y = this.markXml.Callout.Y;
				textMark.GB(A.DE.B(4031), callouts);
			}
		}

        /// <summary>
        /// Returns the backing object itself, not a copy; GetState hands the same reference to
        /// callers.
        /// </summary>
        internal ImGearARTTextXML DC()
        {
            return this.markXml;
        }

        internal override object GetState()
        {
            return this.DC();
        }
        
        /// <summary>
        /// Treats Text as a file path and reads the whole file, decoding it as UTF-8. If the file
        /// does not exist or any exception occurs, fileText falls back to Text, so the path itself
        /// is displayed.
        /// </summary>
        private void LoadFileText()
		{
			try
			{
				if (File.Exists(this.Text))
				{
					using (FileStream fileStream = File.OpenRead(this.Text))
					{
						byte[] bytes = new byte[fileStream.Length];
						UTF8Encoding uTF8Encoding = new UTF8Encoding(true);
						fileStream.Read(bytes, 0, bytes.Length);
						this.fileText = uTF8Encoding.GetString(bytes);
					}
				}
				else
				{
					this.fileText = this.Text;
				}
			}
			catch (Exception)
			{
				this.fileText = this.Text;
			}
		}

        /// <summary>
        /// Computes the auto-size rectangle at the current X/Y. The text is measured without
        /// wrapping (width 0) using the typographic format. Width and height are swapped when the
        /// combined orientation turns the text sideways, one pixel is added to each, and the result
        /// is converted through Context.Y. For example, a measured size of 120.4 x 18.7 becomes 121
        /// x 19 before conversion.
        /// </summary>
        private ImGearRectangle MeasureAutoSizeBounds(A.MB modifiedStructure, System.Drawing.Graphics graphics)
        {
            string text;
            if (this.TextType == ImGearARTTextType.FILE_NAME)
            {
                text = this.fileText;
            }
            else
            {
                text = this.Text;
            }

            // Text longer than 65535 characters is cut to its first 65535; Draw, GetAutoFitSize
            // and GetOverflowedTextLength use the same limit, so they measure the same string.
            int num = 65535;
            if (text.Length > num)
            {
                text = text.Remove(num, text.Length - num);
            }
            Font font = modifiedStructure.Context.O(this.markXml.Font, ImageGear.ART.Internal.PageCoordinateConverter._DEFAULT_DPI);
            StringFormat stringFormat = StringFormat.GenericTypographic;
            SizeF sizeF = graphics.MeasureString(text, font, 0, stringFormat);
            ImGearOrientation finalOrientation = ImGearOrientation.Combine(new ImGearOrientation(modifiedStructure.Context.AB), new ImGearOrientation(this.Orientation));
            if (!ImGearARTText.KeepsTextAxes(finalOrientation.Value))
            {
                sizeF = new System.Drawing.SizeF(sizeF.Height, sizeF.Width);
            }
            System.Drawing.Size size = modifiedStructure.Context.Y(new ImGearSize
            {
                cX = (int)sizeF.Width + 1,
                cY = (int)sizeF.Height + 1
            });
            sizeF = size;
            return new ImGearRectangle(this.X, this.Y, (int)System.Math.Round((double)sizeF.Width), (int)System.Math.Round((double)sizeF.Height));
        }

		/// <summary>
		/// True only for TOP_LEFT, TOP_RIGHT, BOTTOM_RIGHT and BOTTOM_LEFT; any other mode makes
		/// callers swap the measured width and height.
		/// </summary>
		private static bool KeepsTextAxes(ImGearOrientationModes mode)
		{
            if (mode != ImGearOrientationModes.TOP_LEFT)
            {
                if (mode != ImGearOrientationModes.TOP_RIGHT && mode != ImGearOrientationModes.BOTTOM_RIGHT)
                {
                    return mode == ImGearOrientationModes.BOTTOM_LEFT;
                }
            }
            return true;
        }

		internal override void Draw(A.MB modifiedStructure, System.Drawing.Graphics graphics)
		{
			ImGearRectangle bounds;
			// Under AutoSize, the measured size plus any padding becomes the drawn rectangle. QC
			// then writes it into markXml without notifications or tracker flags, so the stored
			// bounds follow the text on each draw.
			if (this.AutoSize)
			{
				bounds = this.MeasureAutoSizeBounds(modifiedStructure, graphics);
				ImGearARTThickness padding = this.Padding;
				if (padding != new ImGearARTThickness(0))
				{
					bounds = new ImGearRectangle(this.X, this.Y, bounds.Width + padding.Left + padding.Right, bounds.Height + padding.Top + padding.Bottom);
				}
				this.QC(this.X, this.Y, bounds.Width, bounds.Height);
			}
			else
			{
				bounds = new ImGearRectangle(this.Bounds);
			}
			// Device rectangle of the whole mark, shared by the fill, border, shading, pin
			// placement, callout and outline below.
			System.Drawing.Rectangle drawingNegativeRectangle = modifiedStructure.Context.R(bounds);
			System.Drawing.SolidBrush solidBrush = null;
			if (this.FillColor != null)
			{
				solidBrush = new System.Drawing.SolidBrush(modifiedStructure.CreateColor(this.markXml.Opacity, (int)this.FillColor.Red, (int)this.FillColor.Green, (int)this.FillColor.Blue));
				graphics.FillRectangle(solidBrush, drawingNegativeRectangle);
			}
			System.Drawing.Color color = System.Drawing.Color.Transparent;
			System.Drawing.Pen border = null;
			// A border is drawn only when it exists, has a color and has a positive width;
			// otherwise border stays null, which later suppresses the outline and the callout's
			// fallback pen.
			if (this.Border != null && this.Border.Color != null && this.Border.Width > 0)
			{
				color = modifiedStructure.CreateColor(this.markXml.Opacity, (int)this.Border.Color.Red, (int)this.Border.Color.Green, (int)this.Border.Color.Blue);
				float num = modifiedStructure.Context.V(this.Border.Width);
				border = new System.Drawing.Pen(color, num);
				// The shadow is a three-point polyline along the bottom and right edges, offset by
				// the pen width w. For the device rect (10,10,100,50) with w 2, the points are
				// (14,62), (112,62) and (112,14).
				if (this.BorderShading)
				{
					System.Drawing.PointF[] points = new System.Drawing.PointF[3];
					points[0].X = (float)drawingNegativeRectangle.X + num * 2f;
					points[0].Y = (float)(drawingNegativeRectangle.Y + drawingNegativeRectangle.Height) + num;
					points[1].X = (float)(drawingNegativeRectangle.X + drawingNegativeRectangle.Width) + num;
					points[1].Y = (float)(drawingNegativeRectangle.Y + drawingNegativeRectangle.Height) + num;
					points[2].X = (float)(drawingNegativeRectangle.X + drawingNegativeRectangle.Width) + num;
					points[2].Y = (float)drawingNegativeRectangle.Y + num * 2f;
					graphics.DrawLines(border, points);
				}
                ImGearARTBorder.DASHSTYLE(border, this.Border.Style);
			}
			// Padding shrinks the text area. If it collapses the rectangle, Draw returns at once,
			// so the text, pin, callout and outline are all skipped.
			ImGearARTThickness padding2 = this.Padding;
			if (padding2 != new ImGearARTThickness(0))
			{
				bounds.Left += padding2.Left;
				bounds.Top += padding2.Top;
				bounds.Right -= padding2.Right;
				bounds.Bottom -= padding2.Bottom;
				if (!bounds.IsWellFormed())
				{
					bounds.Right = bounds.Left;
					bounds.Bottom = bounds.Top;
					return;
				}
			}
			System.Drawing.Rectangle drawingNegativeRectangle2 = modifiedStructure.Context.R(bounds);
			StringFormat stringFormat = StringFormat.GenericTypographic;
			// Maps the packed alignment to GDI+ alignments: CENTER to Center, RIGHT or BOTTOM to
			// Far, and anything else to Near.
			StringAlignment stringAlignment = StringAlignment.Near;
			if (this.AlignmentH == ImGearAlignmentHModes.CENTER)
			{
				stringAlignment = StringAlignment.Center;
			}
			if (this.AlignmentH == ImGearAlignmentHModes.RIGHT)
			{
				stringAlignment = StringAlignment.Far;
			}
			StringAlignment stringAlignment2 = StringAlignment.Near;
			if (this.AlignmentV == ImGearAlignmentVModes.CENTER)
			{
				stringAlignment2 = StringAlignment.Center;
			}
			if (this.AlignmentV == ImGearAlignmentVModes.BOTTOM)
			{
				stringAlignment2 = StringAlignment.Far;
			}
			stringFormat.Alignment = stringAlignment;
			stringFormat.LineAlignment = stringAlignment2;
			// The display's orientation and the mark's own Orientation are combined, so the text
			// turns with both the page view and the mark.
			ImGearOrientation finalOrientation = ImGearOrientation.Combine(new ImGearOrientation(modifiedStructure.Context.AB), new ImGearOrientation(this.Orientation));
			System.Drawing.RectangleF rect = new System.Drawing.RectangleF((float)drawingNegativeRectangle2.Left, (float)drawingNegativeRectangle2.Top, (float)drawingNegativeRectangle2.Width, (float)drawingNegativeRectangle2.Height);
			if (this.TextColor != null)
			{
				string text;
				if (this.TextType == ImGearARTTextType.FILE_NAME)
				{
					text = this.fileText;
				}
				else
				{
					text = this.Text;
				}
				int num2 = 65535;
				if (text.Length > num2)
				{
					text = text.Remove(num2, text.Length - num2);
				}
				// The text brush carries no opacity; TextOpacity is applied afterwards through the
				// color matrix when the bitmap is composited.
				System.Drawing.SolidBrush solidBrush2 = new System.Drawing.SolidBrush(modifiedStructure.CreateColor((int)this.TextColor.Red, (int)this.TextColor.Green, (int)this.TextColor.Blue));
				Font modifiedFont = modifiedStructure.Context.O(this.markXml.Font, ImageGear.ART.Internal.PageCoordinateConverter._DEFAULT_DPI);
				if (modifiedFont != null)
				{
					float width;
					float height;
					// For transposed orientations the bitmap gets swapped dimensions, so the text
					// is laid out unrotated and RotateFlip then turns it into screen orientation.
					if (ImGearPageDisplay.IsTransposed(finalOrientation.Value))
					{
						width = rect.Height;
						height = rect.Width;
					}
					else
					{
						width = rect.Width;
						height = rect.Height;
					}
					System.Drawing.RectangleF rectangleF = new System.Drawing.RectangleF(0f, 0f, width, height);
					Bitmap bitmap;
					try
					{
						// A zero or negative bitmap size makes the Bitmap constructor throw
						// ArgumentException; that ends Draw entirely, skipping the pin, callout
						// and outline.
						bitmap = new Bitmap((int)rectangleF.Width, (int)rectangleF.Height, graphics);
					}
					catch (System.ArgumentException)
					{
						return;
					}
					Graphics graphics2 = Graphics.FromImage(bitmap);
					graphics2.PageUnit = System.Drawing.GraphicsUnit.Pixel;
					graphics2.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
					SizeF sizeF = graphics2.MeasureString(text, modifiedFont, (int)rectangleF.Width, stringFormat);
					// The layout height is at least the measured wrapped height plus one pixel;
					// anything beyond the bitmap is lost when it is composited.
					graphics2.DrawString(text, modifiedFont, solidBrush2, new RectangleF(rectangleF.Left, rectangleF.Top, rectangleF.Width, System.Math.Max(rectangleF.Height, sizeF.Height + 1f)), stringFormat);
					RotateFlipType rotateFlipType = ImGearPageDisplay.mappingRotateFlipType(finalOrientation.Value);
                    bitmap.RotateFlip(rotateFlipType);
					ImageAttributes imageAttributes = new ImageAttributes();
					ColorMatrix colorMatrix;
					colorMatrix = new ColorMatrix();
					
					float matrix;
					colorMatrix.Matrix22 = (matrix = 1f);
					colorMatrix.Matrix11 = matrix;
					colorMatrix.Matrix00 = matrix;
					// Leaves RGB unchanged and scales alpha by TextOpacity/255; for example,
					// TextOpacity 128 multiplies alpha by about 0.502.
					colorMatrix.Matrix33 = this.TextOpacity / 255f;
					colorMatrix.Matrix44 = 1f;
					imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
					graphics.DrawImage(bitmap, drawingNegativeRectangle2, 0f, 0f, rect.Width, rect.Height, GraphicsUnit.Pixel, imageAttributes);
					graphics2.Dispose();
					bitmap.Dispose();
				}
			}
			if (this.Pin != null)
			{
				switch (this.Pin.Alignment)
				{
				case ImGearARTPinAlignment.LEFT_TOP:
					stringFormat.Alignment = StringAlignment.Near;
					stringFormat.LineAlignment = StringAlignment.Near;
					break;
				case ImGearARTPinAlignment.LEFT_BOTTOM:
					stringFormat.Alignment = StringAlignment.Near;
					stringFormat.LineAlignment = StringAlignment.Far;
					break;
				case ImGearARTPinAlignment.RIGHT_TOP:
					stringFormat.Alignment = StringAlignment.Far;
					stringFormat.LineAlignment = StringAlignment.Near;
					break;
				case ImGearARTPinAlignment.RIGHT_BOTTON:
					stringFormat.Alignment = StringAlignment.Far;
					stringFormat.LineAlignment = StringAlignment.Far;
					break;
				}
				if (this.Pin.Color != null)
				{
					// The pin glyph comes from an embedded resource. The remap table turns its red
					// pixels transparent and its white pixels into the pin color.
					System.Drawing.Image image = System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(A.DE.B(5239)));
					ImageAttributes imageAttributes2 = new ImageAttributes();
					ColorMap[] map = new ColorMap[]
					{
						new ColorMap
						{
							OldColor = System.Drawing.Color.Red,
							NewColor = System.Drawing.Color.Transparent
						},
						new ColorMap
						{
							OldColor = System.Drawing.Color.White,
							NewColor = System.Drawing.Color.FromArgb((int)this.Pin.Color.Red, (int)this.Pin.Color.Green, (int)this.Pin.Color.Blue)
						}
					};
					imageAttributes2.SetRemapTable(map, ColorAdjustType.Bitmap);
					System.Drawing.Rectangle destRect;
					destRect = default(System.Drawing.Rectangle);
					// In legacy mode with kind B, the pin sits at the mark's page X/Y at its
					// natural image size, converted through the display. Otherwise it is placed in
					// the device-rectangle corner chosen by Pin.Alignment.
					if (this.IsLegacyAppearanceModeEnabled && this.ActualMarkType == ImGearARTText.p.B)
					{
						ImGearRectangle bounds2 = new ImGearRectangle(this.X, this.Y, image.Width, image.Height);
						destRect = modifiedStructure.Context.R(bounds2);
					}
					else
					{
						switch (this.Pin.Alignment)
						{
						case ImGearARTPinAlignment.LEFT_TOP:
							destRect = new System.Drawing.Rectangle(drawingNegativeRectangle.X, drawingNegativeRectangle.Y, image.Width, image.Height);
							rect = new System.Drawing.RectangleF((float)(drawingNegativeRectangle.X + image.Width), (float)drawingNegativeRectangle.Y, (float)(drawingNegativeRectangle.Width - image.Width), (float)drawingNegativeRectangle.Height);
							break;
						case ImGearARTPinAlignment.LEFT_BOTTOM:
							destRect = new System.Drawing.Rectangle(drawingNegativeRectangle.X, drawingNegativeRectangle.Y + drawingNegativeRectangle.Height - image.Height, image.Width, image.Height);
							rect = new System.Drawing.RectangleF((float)(drawingNegativeRectangle.X + image.Width), (float)drawingNegativeRectangle.Y, (float)(drawingNegativeRectangle.Width - image.Width), (float)drawingNegativeRectangle.Height);
							break;
						case ImGearARTPinAlignment.RIGHT_TOP:
							destRect = new System.Drawing.Rectangle(drawingNegativeRectangle.X + drawingNegativeRectangle.Width - image.Width, drawingNegativeRectangle.Y, image.Width, image.Height);
							rect = new System.Drawing.RectangleF((float)drawingNegativeRectangle.X, (float)drawingNegativeRectangle.Y, (float)(drawingNegativeRectangle.Width - image.Width), (float)drawingNegativeRectangle.Height);
							break;
						case ImGearARTPinAlignment.RIGHT_BOTTON:
							destRect = new System.Drawing.Rectangle(drawingNegativeRectangle.X + drawingNegativeRectangle.Width - image.Width, drawingNegativeRectangle.Y + drawingNegativeRectangle.Height - image.Height, image.Width, image.Height);
							rect = new System.Drawing.RectangleF((float)drawingNegativeRectangle.X, (float)drawingNegativeRectangle.Y, (float)(drawingNegativeRectangle.Width - image.Width), (float)drawingNegativeRectangle.Height);
							break;
						}
					}
					graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttributes2);
				}
			}
			object obj = null;
			// Choosing the callout pen: a callout line of width 0 sets flag, which blocks any pen.
			// A line with width uses its own color, or the border color when it has none, and gets
			// no pen if that color is transparent. With no callout line, the border pen is used if
			// there is one.
			if (this.Callout != null)
			{
				System.Drawing.Pen pen = null;
				bool flag = false;
				if (this.Callout.Line != null)
				{
					if (this.Callout.Line.Width == 0)
					{
						flag = true;
					}
					else
					{
						float num3 = modifiedStructure.Context.V(this.Callout.Line.Width);
						System.Drawing.Color color3 = System.Drawing.Color.Transparent;
						if (this.Callout.Line.Color != null)
						{
							color3 = modifiedStructure.CreateColor(this.markXml.Opacity, (int)this.Callout.Line.Color.Red, (int)this.Callout.Line.Color.Green, (int)this.Callout.Line.Color.Blue);
						}
						else
						{
							color3 = color;
						}
						if (color3 != System.Drawing.Color.Transparent)
						{
							pen = new System.Drawing.Pen(color3, num3);
							ImGearARTBorder.DASHSTYLE(pen, this.Callout.Line.Style);
						}
					}
				}
				if (pen == null && border != null && !flag)
				{
					pen = border;
				}
				// The tip is the mark position plus the callout offset, converted to device
				// coordinates; drawCallout's return value decides how the outline is drawn below.
				System.Drawing.Point calloutPoint = modifiedStructure.Context.T(A.F.CreatePoint(this.X + this.Callout.X, this.Y + this.Callout.Y));
				obj = this.Callout.drawCallout(graphics, pen, solidBrush, drawingNegativeRectangle, calloutPoint);
			}
			if (border == null)
			{
				return;
			}
			// With a border pen, a null or Rectangle result draws the plain rectangle outline, and
			// a Point[] result draws that polyline instead; any other result draws no outline.
			if (obj == null || obj is System.Drawing.Rectangle)
			{
				graphics.DrawRectangle(border, drawingNegativeRectangle);
				return;
			}
			if (obj is System.Drawing.Point[])
			{
				graphics.DrawLines(border, (System.Drawing.Point[])obj);
			}
		}

		/// <summary>
		/// Adds a 4x4 handle centered on the callout tip, filled with base.AB and edged with
		/// base.BB, on top of the base selection drawing.
		/// </summary>
		internal override void DrawSelection(A.MB modifiedStructure, System.Drawing.Graphics graphics)
		{
			base.DrawSelection(modifiedStructure, graphics);
			if (this.Callout != null)
			{
				System.Drawing.Point point = modifiedStructure.Context.T(A.F.CreatePoint(this.X + this.Callout.X, this.Y + this.Callout.Y));
				System.Drawing.Brush brush = new System.Drawing.SolidBrush(base.AB);
				System.Drawing.Pen pen = new System.Drawing.Pen(base.BB, 1f);
				graphics.FillRectangle(brush, point.X - 2, point.Y - 2, 4, 4);
				graphics.DrawRectangle(pen, point.X - 2, point.Y - 2, 4, 4);
			}
		}

        /// <summary>
        /// Rendering through the renderer interface is delegated entirely to markRenderer, and
        /// nothing is drawn when it is null.
        /// </summary>
        internal override void Draw(A.IMarkRenderer markRenderer, A.K renderContext, A.G renderOptions)
		{
			if (markRenderer != null)
			{
				markRenderer.Draw(this, renderContext, renderOptions);
			}
		}

        /// <summary>
        /// Hit testing uses the page-wide ImGearARTPage.MarkRenderer and reports OUTSIDE when none
        /// is set.
        /// </summary>
        internal override ImGearARTMarkHitTest HitTest(ImGearDoublePoint point, A.K renderContext, A.G renderOptions, bool hitTestFlag)
		{
			A.IMarkRenderer w = ImGearARTPage.MarkRenderer;
			if (w != null)
			{
				return w.HitTest(this, point, renderContext, renderOptions, hitTestFlag);
			}
			return ImGearARTMarkHitTest.OUTSIDE;
		}

        /// <summary>
        /// Writes the stored type code read back by the Type property.
        /// </summary>
        internal override void VersionInitialize(ImGearARTMarkType markType)
		{
			this.markXml.Mark.Type = (int)markType;
		}

        /// <summary>
        /// Runs only when markXml and its Mark exist: stores RC's result in Mark.UserData, then
        /// passes the Mark to XC.
        /// </summary>
        internal override void ResetState()
        {
            if (this.markXml != null && this.markXml.Mark != null)
            {
                this.markXml.Mark.UserData = this.RC();
                this.XC(this.markXml.Mark);
            }
        }

        /// <summary>
        /// Always clears base.m_UserData first; TC and VC run only when Mark.UserData holds at
        /// least one element.
        /// </summary>
        internal override void ApplyState(A.NB context)
        {
            base.m_UserData = null;
            if (this.markXml != null && this.markXml.Mark != null && this.markXml.Mark.UserData != null && this.markXml.Mark.UserData.Length > 0)
            {
                this.TC(this.markXml.Mark.UserData);
                this.VC(this.markXml.Mark);
            }
        }

        /// <summary>
        /// Writes the four bounds fields directly, with no HD check, notification or tracker flag,
        /// and bypasses the AutoSize guard on Width/Height; Draw uses it to store measured
        /// auto-size bounds.
        /// </summary>
        internal void QC(int x, int y, int width, int height)
		{
			if (this.markXml.Bounds.X != x)
			{
				this.markXml.Bounds.X = x;
			}
			if (this.markXml.Bounds.Y != y)
			{
				this.markXml.Bounds.Y = y;
			}
			if (this.markXml.Bounds.Width != width)
			{
				this.markXml.Bounds.Width = width;
			}
			if (this.markXml.Bounds.Height != height)
			{
				this.markXml.Bounds.Height = height;
			}
		}

        /// <summary>
        /// Adds the offsets straight to the stored bounds, so moving works under AutoSize too. X
        /// and Y notifications carry only names, each raised only for a nonzero offset, while
        /// OnMarkMoved is raised even for (0,0).
        /// </summary>
        public override void Move(int offsetX, int offsetY)
		{
			this.HD(ImGearARTAccessRights.Move);
			this.markXml.Bounds.X += offsetX;
			this.markXml.Bounds.Y += offsetY;
			if (offsetX != 0)
			{
				base.OnPropertyChanged(A.DE.B(2058));
			}
			if (offsetY != 0)
			{
				base.OnPropertyChanged(A.DE.B(2061));
			}
			if (offsetX != 0 || offsetY != 0)
			{
				A.ITextMarkChangeTracker inernalData = this.markXml.Mark.InternalData as A.ITextMarkChangeTracker;
				if (inernalData != null)
				{
					inernalData.IsPositionChanged = true;
				}
			}
			base.OnMarkMoved(offsetX, offsetY);
		}

        /// <summary>
        /// The callout tip is turned into an absolute point from the old X/Y, rotated with ID, and
        /// stored relative to the new top-left. This must happen before X and Y are reassigned. The
        /// property writes are bracketed by YC and ZC.
        /// </summary>
        public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
		{
			ImGearRectangle bounds = A.F.CreateRect(this.markXml.Bounds);
			bounds = ImGearARTMark.JD(center, bounds, rotationAngle);
			if (this.markXml.Callout != null)
			{
				ImGearPoint imGearPoint = A.F.CreatePoint(this.X + this.markXml.Callout.X, this.Y + this.markXml.Callout.Y);
				imGearPoint = ImGearARTMark.ID(center, imGearPoint, rotationAngle);
				this.markXml.Callout.X = imGearPoint.X - bounds.Left;
				this.markXml.Callout.Y = imGearPoint.Y - bounds.Top;
			}
			this.YC();
			this.X = bounds.Left;
			this.Y = bounds.Top;
			this.Width = bounds.Width;
			this.Height = bounds.Height;
			this.Orientation = ImGearARTMark.QD((ImGearOrientationModes)this.markXml.Orientation, rotationAngle);
			this.ZC();
			base.OnMarkRotated(center, rotationAngle);
		}

        /// <summary>
        /// Same order as Rotate: the callout tip is mirrored with KD in absolute coordinates, using
        /// the old position, before the new bounds and orientation are written.
        /// </summary>
        public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
		{
			ImGearRectangle bounds = A.F.CreateRect(this.markXml.Bounds);
			bounds = ImGearARTMark.LD(center, bounds, flipMode);
			if (this.markXml.Callout != null)
			{
				ImGearPoint imGearPoint = A.F.CreatePoint(this.X + this.markXml.Callout.X, this.Y + this.markXml.Callout.Y);
				imGearPoint = ImGearARTMark.KD(center, imGearPoint, flipMode);
				this.markXml.Callout.X = imGearPoint.X - bounds.Left;
				this.markXml.Callout.Y = imGearPoint.Y - bounds.Top;
			}
			this.YC();
			this.X = bounds.Left;
			this.Y = bounds.Top;
			this.Width = bounds.Width;
			this.Height = bounds.Height;
			this.Orientation = ImGearARTMark.QD((ImGearOrientationModes)this.markXml.Orientation, flipMode);
			this.ZC();
			base.OnMarkFlipped(center, flipMode);
		}

        /// <summary>
        /// Scales bounds, font size, padding, border width, callout offset and callout line width.
        /// The border and callout wrappers report their own changes through the handlers subscribed
        /// by their getters. BD runs at the end only if AD returned true at the start.
        /// </summary>
        public override void Scale(double scaleX, double scaleY)
		{
			bool flag = this.AD();
			ImGearRectangle bounds = A.F.CreateRect(this.markXml.Bounds);
			bounds = ImGearARTMark.ND(bounds, scaleX, scaleY);
			this.X = bounds.Left;
			this.Y = bounds.Top;
			this.Width = bounds.Width;
			this.Height = bounds.Height;
			this.FontSize = ImGearARTMark.PD(this.markXml.Font.Size, scaleX, scaleY);
			if (this.markXml.Padding != null)
			{
				this.Padding = new ImGearARTThickness(ImGearARTMark.OD(this.markXml.Padding.Left, scaleX, scaleY), ImGearARTMark.OD(this.markXml.Padding.Top, scaleX, scaleY), ImGearARTMark.OD(this.markXml.Padding.Right, scaleX, scaleY), ImGearARTMark.OD(this.markXml.Padding.Bottom, scaleX, scaleY));
			}
			if (this.markXml.Border != null)
			{
				this.Border.Width = ImGearARTMark.OD(this.markXml.Border.Width, scaleX, scaleY);
			}
			if (this.markXml.Callout != null)
			{
				ImGearPoint imGearPoint = new ImGearPoint(this.markXml.Callout.X, this.markXml.Callout.Y);
				imGearPoint = ImGearARTMark.MD(imGearPoint, scaleX, scaleY);
				this.Callout.X = imGearPoint.X;
				this.Callout.Y = imGearPoint.Y;
				if (this.markXml.Callout.Line != null)
				{
					this.Callout.Line.Width = ImGearARTMark.OD(this.markXml.Callout.Line.Width, scaleX, scaleY);
				}
			}
			if (flag)
			{
				this.BD();
			}
			base.OnMarkScaled(scaleX, scaleY);
		}

        /// <summary>
        /// Builds the area touched when drawing. Bounds grow by border width + 2 on every side, and
        /// shading adds 2w + 2 more on the right and bottom. For example, X 10, Y 20, 100x50 with
        /// width 3 and shading gives (5,15) to (123,83).
        /// </summary>
        public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
        {
            A.N n = new A.N(pageDisplay);
            int num;
            if (this.Border != null && this.Border.Color != null && this.Border.Width > 0)
            {
                num = this.Border.Width + 2;
            }
            else
            {
                num = 0;
            }
            int num2 = num;
            int num3;
            if (this.BorderShading && this.Border != null && this.Border.Color != null && this.Border.Width > 0)
            {
                num3 = this.Border.Width * 2 + 2;
            }
            else
            {
                num3 = 0;
            }
            int num4 = num3;
            n.I(new ImGearPoint(this.X - num2, this.Y - num2));
            n.I(new ImGearPoint(this.X + this.Width + num2 + num4, this.Y + this.Height + num2 + num4));
            if (this.Callout != null)
            {
                int num5 = 0;
                int num6 = 0;
                ImGearPoint[] array = new ImGearPoint[0];
                ImGearPoint pointOnBorder;
                // Picks the side of the box the callout leaves from by comparing the tip offset
                // with the two diagonals, scaled by Width/Height with integer division. For
                // example, in a 100x50 box a tip at (150,10) gives 150-20 > 0 and 150+20 > 100,
                // which selects the right edge, at Y + 50/4 = Y + 12.
                if (this.Callout.X - this.Callout.Y * this.Width / this.Height > 0)
                {
                    if (this.Callout.X + this.Callout.Y * this.Width / this.Height > this.Width)
                    {
                        num6 = this.Height / 8;
                        if (this.Callout.Y < this.Height / 2)
                        {
                            pointOnBorder = new ImGearPoint(this.X + this.Width, this.Y + this.Height / 4);
                        }
                        else
                        {
                            pointOnBorder = new ImGearPoint(this.X + this.Width, this.Y + this.Height * 3 / 4);
                        }
                    }
                    else
                    {
                        num5 = this.Width / 8;
                        if (this.Callout.X < this.Width / 2)
                        {
                            pointOnBorder = new ImGearPoint(this.X + this.Width / 4, this.Y);
                        }
                        else
                        {
                            pointOnBorder = new ImGearPoint(this.X + this.Width * 3 / 4, this.Y);
                        }
                    }
                }
                else if (this.Callout.X + this.Callout.Y * this.Width / this.Height > this.Width)
                {
                    num5 = this.Width / 8;
                    if (this.Callout.X < this.Width / 2)
                    {
                        pointOnBorder = new ImGearPoint(this.X + this.Width / 4, this.Y + this.Height);
                    }
                    else
                    {
                        pointOnBorder = new ImGearPoint(this.X + this.Width * 3 / 4, this.Y + this.Height);
                    }
                }
                else
                {
                    num6 = this.Height / 8;
                    if (this.Callout.Y < this.Height / 2)
                    {
                        pointOnBorder = new ImGearPoint(this.X, this.Y + this.Height / 4);
                    }
                    else
                    {
                        pointOnBorder = new ImGearPoint(this.X, this.Y + this.Height * 3 / 4);
                    }
                }

                // LINE uses the tip and the edge point; TRIANGLE spreads the edge point by Width/8
                // or Height/8 along that edge. Any other callout type leaves the array empty, so
                // no segments are added.
                int val;
                ImGearARTCalloutType actualType = this.Callout.Type;
                switch (actualType)
                {
                    case ImGearARTCalloutType.LINE:
                        array = new ImGearPoint[2];
                        array[0] = new ImGearPoint(this.Callout.X + this.X, this.Callout.Y + this.Y);
                        array[1] = pointOnBorder;
                        break;
                    case ImGearARTCalloutType.TRIANGLE:
                        array = new ImGearPoint[3];
                        array[0] = new ImGearPoint(this.Callout.X + this.X, this.Callout.Y + this.Y);
                        array[1] = new ImGearPoint(pointOnBorder.X - num5, pointOnBorder.Y - num6);
                        array[2] = new ImGearPoint(pointOnBorder.X + num5, pointOnBorder.Y + num6);
                        break;
                }
                // Segment width comes from a colored callout line, otherwise from a colored
                // border, otherwise 0.
                if (this.Callout.Line != null && this.Callout.Line.Color != null)
                {
                    val = this.Callout.Line.Width;
                }
                else if (this.Border != null && this.Border.Color != null)
                {
                    val = this.Border.Width;
                }
                else
                {
                    val = 0;
                }
                int num9 = val;
                // Each segment from the tip is added in both directions with flat caps.
                for (int i = 1; i < array.Length; i++)
                {
                    n.F(array[0], array[i], num9, ImGearARTCapStyle.Flat);
                    n.F(array[i], array[0], num9, ImGearARTCapStyle.Flat);
                }
            }
            n.H(this.SelectionType, this.SelectionPoints, 4, this.Bounds, 4);
            return n.C();
        }

        /// <summary>
        /// Overlays a multiline TextBox on the mark's device rectangle, showing fileText in
        /// FILE_NAME mode and Text otherwise. pageView must be a UserControl. Any exception returns
        /// false after EndEdit removes the box.
        /// </summary>
        public bool BeginEdit(IImGearScrollableView pageView, ImGearPageDisplay pageDisplay)
		{
			this.HD(ImGearARTAccessRights.Edit);
			bool result = true;
			try
			{
				Graphics graphics = ((UserControl)pageView).CreateGraphics();
				A.Q iMGear_ART_renderer_row = new ImageGear.ART.Internal.PageCoordinateConverter(pageView, pageDisplay, (ImGearARTPage)pageDisplay.ARTPage, graphics, 0, 0);
				System.Drawing.Rectangle rectangle = iMGear_ART_renderer_row.R(this.Bounds);
				this.editTextBox = new TextBox();
				this.editTextBox.Multiline = true;
				this.editTextBox.BorderStyle = BorderStyle.FixedSingle;
				if (this.TextType == ImGearARTTextType.FILE_NAME)
				{
					this.editTextBox.Text = this.fileText;
				}
				else
				{
					this.editTextBox.Text = this.Text;
				}
				this.editTextBox.ForeColor = System.Drawing.Color.FromArgb((int)this.TextColor.Red, (int)this.TextColor.Green, (int)this.TextColor.Blue);
				if (this.FillColor != null)
				{
					this.editTextBox.BackColor = System.Drawing.Color.FromArgb((int)this.FillColor.Red, (int)this.FillColor.Green, (int)this.FillColor.Blue);
				}
				else
				{
					this.editTextBox.BackColor = System.Drawing.Color.White;
				}
				this.editTextBox.Font = iMGear_ART_renderer_row.O(this.markXml.Font, ImageGear.ART.Internal.PageCoordinateConverter._DEFAULT_DPI);
				// Under AutoSize, the box grows by its margins plus 10 wide and 1 high. That
				// starting size is kept in Tag as the minimum that EditTextBox_TextChanged never
				// shrinks below.
				if (this.AutoSize)
				{
					this.editTextBox.Left = rectangle.Left - this.editTextBox.Margin.Left;
					this.editTextBox.Top = rectangle.Top - this.editTextBox.Margin.Top;
					this.editTextBox.Width = rectangle.Width + this.editTextBox.Margin.Left + this.editTextBox.Margin.Right + 10;
					this.editTextBox.Height = rectangle.Height + this.editTextBox.Margin.Top + this.editTextBox.Margin.Bottom + 1;
					this.editTextBox.Tag = new System.Drawing.SizeF((float)this.editTextBox.Width, (float)this.editTextBox.Height);
                    this.editTextBox.TextChanged += new System.EventHandler(this.EditTextBox_TextChanged);
				}
				else
				{
					this.editTextBox.Bounds = rectangle;
				}
				((UserControl)pageView).Controls.Add(this.editTextBox);
				((UserControl)pageView).Update();
				this.editTextBox.Focus();
			}
			catch (Exception)
			{
				result = false;
				this.EndEdit(pageView);
			}
			return result;
		}

        /// <summary>
        /// Copies the box text back: in FILE_NAME mode only into the fileText cache, so neither the
        /// path nor the file changes; otherwise through Text, with its notifications. Then it
        /// removes and forgets the box.
        /// </summary>
        public void EndEdit(IImGearScrollableView pageView)
		{
			this.HD(ImGearARTAccessRights.Edit);
			if (this.editTextBox != null)
			{
				if (this.TextType == ImGearARTTextType.FILE_NAME)
				{
					this.fileText = this.editTextBox.Text;
				}
				else
				{
					this.Text = this.editTextBox.Text;
				}
			}
			((UserControl)pageView).Controls.Remove(this.editTextBox);
			((UserControl)pageView).Update();
			this.editTextBox = null;
		}

        /// <summary>
        /// Returns the size the mark needs for its text, padding included. Empty text or no display
        /// returns the current size. When pageView is not a UserControl, a bitmap of the bounds
        /// size supplies the Graphics, and a size that bitmap rejects also returns the current
        /// size.
        /// </summary>
        public ImGearSize GetAutoFitSize(IImGearScrollableView pageView, IImGearPageDisplay pageDisplay, ImGearARTTextAutoFitMode autoFitMode)
        {
            ImGearRectangle bounds = this.Bounds;
            string actualText = this.ActualText;
            if (actualText.Length == 0 || pageDisplay == null)
            {
                return new ImGearSize
                {
                    cX = bounds.Width,
                    cY = bounds.Height
                };
            }
            if (actualText.Length > 65535)
            {
                actualText = actualText.Remove(65535, actualText.Length - 65535);
            }
            System.Drawing.Graphics graphics = null;
            Bitmap bitmap = null;
            if (pageView != null && pageView is UserControl)
            {
                graphics = ((UserControl)pageView).CreateGraphics();
            }
            else
            {
                try
                {
                    bitmap = new Bitmap(bounds.Width, bounds.Height);
                }
                catch (System.ArgumentException)
                {
                    return new ImGearSize
                    {
                        cX = bounds.Width,
                        cY = bounds.Height
                    };
                }
                graphics = Graphics.FromImage(bitmap);
            }
            ImGearARTThickness padding = this.Padding;
            if (padding != new ImGearARTThickness(0))
            {
                bounds.Left += padding.Left;
                bounds.Top += padding.Top;
                bounds.Right -= padding.Right;
                bounds.Bottom -= padding.Bottom;
                // Padding that collapses the area returns 0x0; for example, a 20-wide mark with 15
                // padding on each side.
                if (!bounds.IsWellFormed())
                {
                    bounds.Right = bounds.Left;
                    bounds.Bottom = bounds.Top;
                    graphics.Dispose();
                    if (bitmap != null)
                    {
                        bitmap.Dispose();
                    }
                    return new ImGearSize
                    {
                        cX = bounds.Width,
                        cY = bounds.Height
                    };
                }
            }
            A.Q renderer;
            // Coordinates are converted against the mark's parent page when it is attached to one,
            // otherwise against the display's ART page.
            if (this.ParentGroup == null || this.ParentGroup.ParentPage == null)
            {
                renderer = new ImageGear.ART.Internal.PageCoordinateConverter(pageView, (ImGearPageDisplay)pageDisplay, (ImGearARTPage)pageDisplay.ARTPage, graphics, 0, 0);
            }
            else
            {
                renderer = new ImageGear.ART.Internal.PageCoordinateConverter(pageView, (ImGearPageDisplay)pageDisplay, this.ParentGroup.ParentPage, graphics, 0, 0);
            }
            StringFormat stringFormat = StringFormat.GenericTypographic;
            switch (this.AlignmentH)
            {
                case ImGearAlignmentHModes.CENTER:
                    stringFormat.Alignment = StringAlignment.Center;
                    break;
                case ImGearAlignmentHModes.RIGHT:
                    stringFormat.Alignment = StringAlignment.Far;
                    break;
                default:
                    stringFormat.Alignment = StringAlignment.Near;
                    break;
            }
            switch (this.AlignmentV)
            {
                case ImGearAlignmentVModes.CENTER:
                    stringFormat.LineAlignment = StringAlignment.Center;
                    break;
                case ImGearAlignmentVModes.BOTTOM:
                    stringFormat.LineAlignment = StringAlignment.Far;
                    break;
                default:
                    stringFormat.LineAlignment = StringAlignment.Near;
                    break;
            }
            System.Drawing.Rectangle rectangle = renderer.R(bounds);
            SizeF sizeF = new SizeF(rectangle.Width, rectangle.Height);
            SizeF size = sizeF;
            System.Drawing.Font modifiedFont = renderer.O(this.markXml.Font, ImageGear.ART.Internal.PageCoordinateConverter._DEFAULT_DPI);
            graphics.PageUnit = GraphicsUnit.Pixel;
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            // None keeps the padded area's size; AdjustHeight measures with wrapping at the
            // current width; any other mode measures the unwrapped extent through
            // MeasureTextExtent.
            if (autoFitMode != ImGearARTTextAutoFitMode.None)
            {
                if (autoFitMode == ImGearARTTextAutoFitMode.AdjustHeight)
                {
                    size = graphics.MeasureString(actualText, modifiedFont, (int)sizeF.Width, stringFormat);
                }
                else
                {
                    size = ImGearARTText.MeasureTextExtent(actualText, modifiedFont, stringFormat, graphics);
                }
            }
            ImGearOrientation finalOrientation = ImGearOrientation.Combine(new ImGearOrientation(renderer.AB), new ImGearOrientation(this.Orientation));
            if (!ImGearARTText.KeepsTextAxes(finalOrientation.Value))
            {
                size = new SizeF(size.Height, size.Width);
            }
            System.Drawing.Size size2 = renderer.Y(new ImGearSize
            {
                cX = (int)size.Width,
                cY = (int)size.Height
            });
            // Only the adjusted dimensions change, and padding is added back afterwards. For
            // example, AdjustHeight on a 200-wide mark with padding 5 returns width 200 and height
            // = converted text height + 10.
            switch (autoFitMode)
            {
                case ImGearARTTextAutoFitMode.AdjustHeight | ImGearARTTextAutoFitMode.AdjustWidth:
                    bounds.Right = bounds.Left + size2.Width;
                    bounds.Bottom = bounds.Top + size2.Height;
                    break;
                case ImGearARTTextAutoFitMode.AdjustHeight:
                    bounds.Bottom = bounds.Top + size2.Height;
                    break;
                case ImGearARTTextAutoFitMode.AdjustWidth:
                    bounds.Right = bounds.Left + size2.Width;
                    break;
            }
            graphics.Dispose();
            if (bitmap != null)
            {
                bitmap.Dispose();
            }
            if (padding != new ImGearARTThickness(0))
            {
                bounds.Left -= padding.Left;
                bounds.Top -= padding.Top;
                bounds.Right += padding.Right;
                bounds.Bottom += padding.Bottom;
            }
            return new ImGearSize
            {
                cX = bounds.Width,
                cY = bounds.Height
            };
        }

        /// <summary>
        /// Counts the characters that do not fit in the padded area, using MeasureString's
        /// charactersFitted. For example, 500 characters with 420 fitting gives 80. Text beyond
        /// 65535 characters is cut before measuring and is never counted.
        /// </summary>
        public int GetOverflowedTextLength(IImGearScrollableView pageView, IImGearPageDisplay pageDisplay)
        {
            string actualText = this.ActualText;
            if (actualText.Length == 0 || pageDisplay == null)
            {
                return 0;
            }

            ImGearRectangle bounds = this.Bounds;
            
            int MAX_TEXT_LENGTH = 65535;
            if (actualText.Length > MAX_TEXT_LENGTH)
            {
                actualText = actualText.Remove(MAX_TEXT_LENGTH, actualText.Length - MAX_TEXT_LENGTH);
            }

            System.Drawing.Graphics graphics = null;
            Bitmap bitmap = null;
            if (pageView != null && pageView is UserControl)
            {
                graphics = ((UserControl)pageView).CreateGraphics();
            }
            else
            {
                try
                {
                    bitmap = new Bitmap(bounds.Width, bounds.Height);
                }
                catch (System.ArgumentException)
                {
                    return 0;
                }
                graphics = Graphics.FromImage(bitmap);
            }

            ImGearARTThickness padding = this.Padding;
            if (padding != new ImGearARTThickness(0))
            {
                bounds.Left += padding.Left;
                bounds.Top = bounds.Top + padding.Top;
                bounds.Right -= padding.Right;
                bounds.Bottom = bounds.Bottom - padding.Bottom;
                if (!bounds.IsWellFormed())
                {
                    // A collapsed padded area reports 0 overflow rather than the whole text
                    // length.
                    bounds.Right = bounds.Left;
                    bounds.Bottom = bounds.Top;
                    graphics.Dispose();
                    if (bitmap != null)
                    {
                        bitmap.Dispose();
                    }
                    return 0;
                }
            }

            ImGearARTPage page;
            if (this.ParentGroup == null || this.ParentGroup.ParentPage == null)
            {
                page = (ImGearARTPage)pageDisplay.ARTPage;
            }
            else
            {
                page = this.ParentGroup.ParentPage;
            }
            A.Q renderer = new ImageGear.ART.Internal.PageCoordinateConverter(pageView, (ImGearPageDisplay)pageDisplay, page, graphics, 0, 0);
            
            StringFormat stringFormat = StringFormat.GenericTypographic;
            switch (this.AlignmentH)
            {
                case ImGearAlignmentHModes.CENTER:
                    stringFormat.Alignment = StringAlignment.Center;
                    break;
                case ImGearAlignmentHModes.RIGHT:
                    stringFormat.Alignment = StringAlignment.Far;
                    break;
                default:
                    stringFormat.Alignment = StringAlignment.Near;
                    break;
            }

            switch (this.AlignmentV)
            {
                case ImGearAlignmentVModes.CENTER:
                    stringFormat.LineAlignment = StringAlignment.Center;
                    break;
                case ImGearAlignmentVModes.BOTTOM:
                    stringFormat.LineAlignment = StringAlignment.Far;
                    break;
                default:
                    stringFormat.LineAlignment = StringAlignment.Near;
                    break;
            }

            System.Drawing.Rectangle rectangle = renderer.R(bounds);
            SizeF sizeF = new SizeF(rectangle.Width, rectangle.Height);

            System.Drawing.Font modifiedFont = renderer.O(this.markXml.Font, ImageGear.ART.Internal.PageCoordinateConverter._DEFAULT_DPI);

            graphics.PageUnit = GraphicsUnit.Pixel;
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            int charactersFitted, linesFilled;
            SizeF requiredSizeF = graphics.MeasureString(actualText, modifiedFont, sizeF, stringFormat, out charactersFitted, out linesFilled);
            int overflowedTextLength = actualText.Length - charactersFitted;

            graphics.Dispose();
            if (bitmap != null)
            {
                bitmap.Dispose();
            }

            return overflowedTextLength;
        }

        /// <summary>
        /// Height comes from unwrapped MeasureString, and width from the bounds of one character
        /// range covering the whole text. SetMeasurableCharacterRanges changes the format object
        /// passed in.
        /// </summary>
        private static SizeF MeasureTextExtent(string text, Font font, StringFormat format, Graphics graphics)
		{
			SizeF result = graphics.MeasureString(text, font, 0, format);
			System.Drawing.CharacterRange[] ranges = new System.Drawing.CharacterRange[]
			{
				new System.Drawing.CharacterRange(0, text.Length)
			};
			RectangleF rectangleF;
			rectangleF = default(RectangleF);
			format.SetMeasurableCharacterRanges(ranges);
			rectangleF = graphics.MeasureCharacterRanges(text, font, rectangleF, format)[0].GetBounds(graphics);
			result.Width = rectangleF.Width;
			return result;
		}

        /// <summary>
        /// Grows the edit box as the user types, under AutoSize. The text is measured unwrapped,
        /// with A.DE.B(1777) appended when it ends in a newline, and the box's margin, +10 and +1
        /// extras are added. The result never drops below the starting size kept in Tag.
        /// </summary>
        private void EditTextBox_TextChanged(object sender, System.EventArgs e)
		{
			using (Graphics graphics = this.editTextBox.CreateGraphics())
			{
				string text = this.editTextBox.Text;
				StringFormat stringFormat = StringFormat.GenericTypographic;
				if (!string.IsNullOrEmpty(text))
				{
					if (text[text.Length - 1] == '\n')
					{
						text += A.DE.B(1777);
					}
				}
				SizeF sizeF = graphics.MeasureString(text, this.editTextBox.Font, 0, stringFormat);
				SizeF sizeF2 = (SizeF)this.editTextBox.Tag;
				sizeF.Width += (float)(this.editTextBox.Margin.Left + this.editTextBox.Margin.Right + 10);
				sizeF.Height += (float)(this.editTextBox.Margin.Top + this.editTextBox.Margin.Bottom + 1);
				sizeF.Width = Math.Max(sizeF.Width, sizeF2.Width);
				sizeF.Height = Math.Max(sizeF.Height, sizeF2.Height);
				this.editTextBox.Width = (int)sizeF.Width + 1;
				this.editTextBox.Height = (int)sizeF.Height + 1;
			}
		}
	}
}
