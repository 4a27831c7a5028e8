/*
 * Wraps one popup text annotation record (ImGearARTPopupTextXML) and reads and writes its fields
 * through get and set methods. Each public get or set method first calls Validate with an access
 * flag; most setters change a field only when the value differs, then report the key, old value
 * and new value through OnAttributeChanged. When the text type is Direction.a, Text is treated as
 * a file path, and its contents are cached as the display text. Move, rotate, flip and scale
 * recompute the bounds and anchor and write them back through the same setters. FillData, Reset
 * and ApplyState copy the record's contents out to a file header or into and out of the mark's
 * user data.
 */
using AnnotationCollections;
using Annotations;
using Annotations.Attributes;
using App.ByteConversion;
using HistoryActions;
using ImageGear.ART.XML;
using ImageGear.Core;
using Palettes;
using Resources;
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using AccessFlags = Annotations.Attributes.AccessFlags;

namespace AnnotationMarks
{
	/// <summary>
	/// State lives in the data record, except for two fields kept beside it: the locked flag and
	/// the cached display text.
	/// </summary>
	internal class PopupTextMark : Mark, IDocumentProperties
	{
		/// <summary>
		/// The result is fixed at DataFormat.A; the read check is the only work done.
		/// </summary>
		public override DataFormat State()
		{
			Validate(AccessFlags.ReadAccess());
			return DataFormat.A;
		}

		public int GetBoundsX()
		{
			Validate(AccessFlags.ReadAccess());
			return data.Bounds.X;
		}

		/// <summary>
		/// X and Y need style access, width and height need layout access, and the anchor needs
		/// edit access.
		/// </summary>
		public void SetBoundsX(int value)
		{
			Validate(AccessFlags.StyleAccess());
			// Comparing first means writing a value the mark already holds raises nothing; for
			// example, SetBoundsX(10) on a mark at X 10 is a no-op.
			if (data.Bounds.X != value)
			{
				// The old value is read before the write so that the change notice can carry both
				// values.
				int oldValue = GetBoundsX();
				data.Bounds.X = value;
				OnAttributeChanged(ResourceStrings.Re(), (object)oldValue, (object)value);
			}
		}

		public int GetBoundsY()
		{
			Validate(AccessFlags.ReadAccess());
			return data.Bounds.Y;
		}

		public void SetBoundsY(int value)
		{
			Validate(AccessFlags.StyleAccess());
			if (data.Bounds.Y != value)
			{
				int oldValue = GetBoundsY();
				data.Bounds.Y = value;
				OnAttributeChanged(ResourceStrings.DV(), (object)oldValue, (object)value);
			}
		}

		public int GetWidth()
		{
			Validate(AccessFlags.ReadAccess());
			return data.Bounds.Width;
		}

		public void SetWidth(int value)
		{
			Validate(AccessFlags.LayoutAccess());
			if (data.Bounds.Width != value)
			{
				int oldValue = GetWidth();
				data.Bounds.Width = value;
				OnAttributeChanged(ResourceStrings.Ep(), (object)oldValue, (object)value);
			}
		}

		public int GetHeight()
		{
			Validate(AccessFlags.ReadAccess());
			return data.Bounds.Height;
		}

		public void SetHeight(int value)
		{
			Validate(AccessFlags.LayoutAccess());
			if (data.Bounds.Height != value)
			{
				int oldValue = GetHeight();
				data.Bounds.Height = value;
				OnAttributeChanged(ResourceStrings.EQ(), (object)oldValue, (object)value);
			}
		}

		/// <summary>
		/// The anchor is stored as an offset from the bounds origin, not as a page point; Rotate
		/// and Flip add Bounds.X and Bounds.Y before transforming it.
		/// </summary>
		public int GetAnchorX()
		{
			Validate(AccessFlags.ReadAccess());
			return data.AnchorX;
		}

		public void SetAnchorX(int value)
		{
			Validate(AccessFlags.EditAccess());
			if (data.AnchorX != value)
			{
				int oldValue = GetAnchorX();
				data.AnchorX = value;
				OnAttributeChanged(ResourceStrings.vg(), (object)oldValue, (object)value);
			}
		}

		public int GetAnchorY()
		{
			Validate(AccessFlags.ReadAccess());
			return data.AnchorY;
		}

		public void SetAnchorY(int value)
		{
			Validate(AccessFlags.EditAccess());
			if (data.AnchorY != value)
			{
				int oldValue = GetAnchorY();
				data.AnchorY = value;
				OnAttributeChanged(ResourceStrings.vH(), (object)oldValue, (object)value);
			}
		}

		public override bool IsVisible()
		{
			Validate(AccessFlags.ReadAccess());
			return data.Mark.Visible;
		}

		public override void SetVisible(bool value)
		{
			Validate(AccessFlags.EditAccess());
			if (data.Mark.Visible != value)
			{
				bool oldValue = IsVisible();
				data.Mark.Visible = value;
				OnAttributeChanged(ResourceStrings.EI(), (object)oldValue, (object)value);
			}
		}

		/// <summary>
		/// The stored integer type of data.Mark is cast to ConversionCode; SetKind writes it back
		/// without a check or a notice.
		/// </summary>
		public override ConversionCode GetKind()
		{
			Validate(AccessFlags.ReadAccess());
			return (ConversionCode)data.Mark.Type;
		}

		/// <summary>
		/// Orientation is stored as an int and cast on each read.
		/// </summary>
		public ImGearOrientationModes GetOrientation()
		{
			Validate(AccessFlags.ReadAccess());
			return (ImGearOrientationModes)data.Orientation;
		}

		public void SetOrientation(ImGearOrientationModes value)
		{
			Validate(AccessFlags.EditAccess());
			if (data.Orientation != (int)value)
			{
				ImGearOrientationModes oldValue = GetOrientation();
				data.Orientation = (int)value;
				OnAttributeChanged(ResourceStrings.GF(), (object)oldValue, (object)value);
			}
		}

		/// <summary>
		/// Alignment packs two parts: bits 4–7 (mask 0xF0) hold the horizontal part as ToolFlags,
		/// and bits 0–3 (mask 0xF) hold the vertical part as AnchorPoint; for example, 0x21 gives
		/// horizontal 0x20 and vertical 0x1.
		/// </summary>
		public ToolFlags GetHorizontalAlign()
		{
			Validate(AccessFlags.ReadAccess());
			return (ToolFlags)(data.Alignment & 0xF0);
		}

		public void SetHorizontalAlign(ToolFlags value)
		{
			Validate(AccessFlags.EditAccess());
			if (data.Alignment != (int)value)
			{
				ToolFlags oldValue = GetHorizontalAlign();
				// The current vertical nibble is ORed back in so it survives; for example,
				// Alignment 0x21 with value 0x30 becomes 0x31. The value itself is not masked, so
				// any low-nibble bits it carries also enter the vertical part.
				data.Alignment = (int)GetVerticalAlign() | (int)value;
				OnAttributeChanged(ResourceStrings.Vt(), (object)oldValue, (object)value);
			}
		}

		public AnchorPoint GetVerticalAlign()
		{
			Validate(AccessFlags.ReadAccess());
			return (AnchorPoint)(data.Alignment & 0xF);
		}

		public void SetVerticalAlign(AnchorPoint value)
		{
			Validate(AccessFlags.EditAccess());
			if (data.Alignment != (int)value)
			{
				AnchorPoint oldValue = GetVerticalAlign();
				// Mirrors the horizontal setter: the current horizontal nibble is kept and ORed
				// with the new vertical value; for example, 0x21 with value 0x2 becomes 0x22.
				data.Alignment = (int)GetHorizontalAlign() | (int)value;
				OnAttributeChanged(ResourceStrings.VU(), (object)oldValue, (object)value);
			}
		}

		/// <summary>
		/// Returns the AutoSize flag; the AutoSize property of IDocumentProperties reads through
		/// this method.
		/// </summary>
		public bool GetZOrder()
		{
			Validate(AccessFlags.ReadAccess());
			return data.AutoSize;
		}

		/// <summary>
		/// There is no equality check here, so every call raises a notice, even when the value is
		/// unchanged.
		/// </summary>
		public void SetAutoSize(bool value)
		{
			Validate(AccessFlags.EditAccess());
			bool oldValue = GetZOrder();
			data.AutoSize = value;
			OnAttributeChanged(ResourceStrings.vh(), (object)oldValue, (object)value);
		}

		/// <summary>
		/// Returns default(LayoutKey) while no padding record exists; otherwise it builds the key
		/// from Left, Top, Right and Bottom, in that order.
		/// </summary>
		public LayoutKey GetPadding()
		{
			Validate(AccessFlags.ReadAccess());
			if (data.Padding != null)
			{
				return new LayoutKey(data.Padding.Left, data.Padding.Top, data.Padding.Right, data.Padding.Bottom);
			}
			return default(LayoutKey);
		}

		public void SetPadding(LayoutKey value)
		{
			Validate(AccessFlags.EditAccess());
			// The old value is captured before the record may be created, so a first call reports
			// default(LayoutKey) as the old value.
			LayoutKey oldValue = GetPadding();
			if (data.Padding == null)
			{
				// The padding record is created on first use, so later reads no longer take the
				// default branch.
				data.Padding = new ImGearARTXMLthickness();
			}
			data.Padding.Left = value.Second;
			data.Padding.Top = value.Fourth;
			data.Padding.Right = value.Third;
			data.Padding.Bottom = value.First;
			OnAttributeChanged(ResourceStrings.Oh(), (object)oldValue, (object)value);
		}

		public string GetText()
		{
			Validate(AccessFlags.ReadAccess());
			return data.Text;
		}

		/// <summary>
		/// Only a different string is stored; equal text skips both the reload and the notice.
		/// </summary>
		public void SetText(string value)
		{
			Validate(AccessFlags.EditAccess());
			if (data.Text != value)
			{
				string oldValue = GetText();
				data.Text = value;
				// The reload must follow the assignment, because LoadDisplayText reads the path
				// from GetText().
				if (GetTextType() == Direction.a)
				{
					LoadDisplayText();
				}
				OnAttributeChanged(ResourceStrings.nB(), (object)oldValue, (object)value);
			}
		}

		/// <summary>
		/// For Direction.a this returns the cached file contents, or the text itself when loading
		/// fell back; for any other type it returns Text directly.
		/// </summary>
		public string GetDisplayText()
		{
			Validate(AccessFlags.ReadAccess());
			if (GetTextType() == Direction.a)
			{
				return displayText;
			}
			return GetText();
		}

		/// <summary>
		/// For Direction.a only the cache changes and Text, the path, is left as it is; for other
		/// types the value goes through SetText, so two notices are raised under different keys.
		/// </summary>
		public void SetDisplayText(string value)
		{
			Validate(AccessFlags.EditAccess());
			if (GetText() != value)
			{
				string oldValue = GetDisplayText();
				if (GetTextType() == Direction.a)
				{
					displayText = value;
				}
				else
				{
					SetText(value);
				}
				OnAttributeChanged(ResourceStrings.vI(), (object)oldValue, (object)value);
			}
		}

		public Direction GetTextType()
		{
			Validate(AccessFlags.ReadAccess());
			return (Direction)data.TextType;
		}

		/// <summary>
		/// Switching to Direction.a loads the cache from the current Text at once; switching away
		/// leaves the cache in place, but GetDisplayText stops reading it.
		/// </summary>
		public void SetTextType(Direction value)
		{
			Validate(AccessFlags.EditAccess());
			if (data.TextType != (int)value)
			{
				Direction oldValue = GetTextType();
				data.TextType = (int)value;
				if (GetTextType() == Direction.a)
				{
					LoadDisplayText();
				}
				OnAttributeChanged(ResourceStrings.vi(), (object)oldValue, (object)value);
			}
		}

		/// <summary>
		/// The stored XML color is converted to a new quad on each call.
		/// </summary>
		public IImGearRGBQuad GetTextColor()
		{
			Validate(AccessFlags.ReadAccess());
			return ArtPageConverter.ToRgbQuad(data.TextColor);
		}

		public void SetTextColor(IImGearRGBQuad value)
		{
			Validate(AccessFlags.EditAccess());
			// The quad is converted to the XML color record before storing; the notice carries the
			// caller's quad as the new value.
			ImGearARTXMLrgb color = ArtPageConverter.ToRgbXml(value);
			if ((object)data.TextColor != (object)color)
			{
				IImGearRGBQuad oldValue = GetTextColor();
				data.TextColor = color;
				OnAttributeChanged(ResourceStrings.VJ(), (object)oldValue, (object)value);
			}
		}

		public override ImGearRectangle GetBounds()
		{
			Validate(AccessFlags.ReadAccess());
			return ArtPageConverter.ToRectangle(data.Bounds);
		}

		public IImGearRGBQuad GetFillColor()
		{
			Validate(AccessFlags.ReadAccess());
			return ArtPageConverter.ToRgbQuad(data.FillColor);
		}

		public void SetFillColor(IImGearRGBQuad value)
		{
			Validate(AccessFlags.EditAccess());
			ImGearARTXMLrgb color = ArtPageConverter.ToRgbXml(value);
			if ((object)data.FillColor != (object)color)
			{
				IImGearRGBQuad oldValue = GetFillColor();
				data.FillColor = color;
				OnAttributeChanged(ResourceStrings.Vi(), (object)oldValue, (object)value);
			}
		}

		/// <summary>
		/// Each call wraps data.Border in a LineAnnotation and subscribes this mark to two of its
		/// notifications, so edits made through the returned wrapper are forwarded as changes to
		/// this mark. A null border gives null, with no subscription.
		/// </summary>
		public LineAnnotation GetBorder()
		{
			Validate(AccessFlags.ReadAccess());
			LineAnnotation border = ArtPageConverter.WrapLine(data.Border);
			if (border != null)
			{
				border.PropertyChanged += OnBorderPropertyChanged;
				border.AddChangeHandler(new GroupChangedHandler(OnBorderNotified));
			}
			return border;
		}

		public void SetBorder(LineAnnotation value)
		{
			Validate(AccessFlags.EditAccess());
			if (value != null)
			{
				// Identity is judged by the underlying line record, not by the wrapper, so a
				// second wrapper around the current border is a no-op.
				if (data.Border == value.line)
				{
					return;
				}
				// The old border is wrapped before the record is replaced, so the notice's old
				// value refers to the previous line.
				LineAnnotation oldValue = GetBorder();
				data.Border = value.line;
				OnAttributeChanged(ResourceStrings.Vp(), (object)oldValue, (object)value);
			}
			else if (data.Border != null)
			{
				// A null value clears the border only when one exists; clearing an already empty
				// border raises nothing.
				LineAnnotation oldBorder = GetBorder();
				data.Border = null;
				OnAttributeChanged(ResourceStrings.Vp(), (object)oldBorder, (object)value);
			}
		}

		private void OnBorderPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Wrappers around a border that has since been replaced may still fire; matching
			// against the current data.Border ignores them.
			if (((LineAnnotation)sender).line == data.Border)
			{
				RaisePropertyChanged(ResourceStrings.Vp());
			}
		}

		private void OnBorderNotified(object sender, PropertyChangeArgs e)
		{
			if (((LineAnnotation)sender).line == data.Border)
			{
				// Border edits are reported under the VQ() key followed by the inner property
				// name, with e.Key and e.Value passed in the old and new value positions.
				OnAttributeChanged(ResourceStrings.VQ() + e.PropertyName, e.Key, e.Value);
			}
		}

		public int GetOpacity()
		{
			Validate(AccessFlags.ReadAccess());
			return data.Opacity;
		}

		public void SetOpacity(int value)
		{
			Validate(AccessFlags.EditAccess());
			if (data.Opacity != value)
			{
				int oldValue = GetOpacity();
				data.Opacity = value;
				OnAttributeChanged(ResourceStrings.lZ(), (object)oldValue, (object)value);
			}
		}

		public int GetTextOpacity()
		{
			Validate(AccessFlags.ReadAccess());
			// A negative stored value means the overall opacity is used; for example, TextOpacity
			// -1 with Opacity 128 returns 128, while TextOpacity 0 returns 0.
			if (data.TextOpacity >= 0)
			{
				return data.TextOpacity;
			}
			return GetOpacity();
		}

		public void SetTextOpacity(int value)
		{
			Validate(AccessFlags.EditAccess());
			if (data.TextOpacity != value)
			{
				// The old value is the raw field, so it can be negative, unlike what
				// GetTextOpacity would return.
				int oldValue = data.TextOpacity;
				data.TextOpacity = value;
				OnAttributeChanged(ResourceStrings.vJ(), (object)oldValue, (object)value);
			}
		}

		/// <summary>
		/// Every font accessor dereferences data.Font, so the record must already hold a font
		/// object.
		/// </summary>
		public string GetFontName()
		{
			Validate(AccessFlags.ReadAccess());
			return data.Font.Name;
		}

		public void SetFontName(string value)
		{
			Validate(AccessFlags.EditAccess());
			if (data.Font.Name != value)
			{
				string oldValue = GetFontName();
				data.Font.Name = value;
				OnAttributeChanged(ResourceStrings.Vj(), (object)oldValue, (object)value);
			}
		}

		public float GetFontSize()
		{
			Validate(AccessFlags.ReadAccess());
			return data.Font.Size;
		}

		/// <summary>
		/// Sizes are compared exactly as floats, so any tiny difference counts as a change.
		/// </summary>
		public void SetFontSize(float value)
		{
			Validate(AccessFlags.EditAccess());
			if (data.Font.Size != value)
			{
				float oldValue = GetFontSize();
				data.Font.Size = value;
				OnAttributeChanged(ResourceStrings.VK(), (object)oldValue, (object)value);
			}
		}

		public Capabilities GetFontStyle()
		{
			Validate(AccessFlags.ReadAccess());
			return (Capabilities)data.Font.Style;
		}

		public void SetFontStyle(Capabilities value)
		{
			Validate(AccessFlags.EditAccess());
			if (data.Font.Style != (int)value)
			{
				Capabilities oldValue = GetFontStyle();
				data.Font.Style = (int)value;
				OnAttributeChanged(ResourceStrings.Vk(), (object)oldValue, (object)value);
			}
		}

		public bool GetDisablePpm()
		{
			Validate(AccessFlags.ReadAccess());
			return data.Font.DisablePPM;
		}

		public void SetDisablePpm(bool value)
		{
			Validate(AccessFlags.EditAccess());
			if (data.Font.DisablePPM != value)
			{
				bool oldValue = GetDisablePpm();
				data.Font.DisablePPM = value;
				OnAttributeChanged(ResourceStrings.VL(), (object)oldValue, (object)value);
			}
		}

		public Orientation GetTextTrimming()
		{
			Validate(AccessFlags.ReadAccess());
			return (Orientation)data.TextTrimming;
		}

		public void SetTextTrimming(Orientation value)
		{
			Validate(AccessFlags.EditAccess());
			if (data.TextTrimming != (int)value)
			{
				Orientation oldValue = GetTextTrimming();
				data.TextTrimming = (int)value;
				OnAttributeChanged(ResourceStrings.vj(), (object)oldValue, (object)value);
			}
		}

		/// <summary>
		/// Locked lives in a field, not in the data record, so FillData and GetUserData never carry
		/// it.
		/// </summary>
		public bool GetLocked()
		{
			Validate(AccessFlags.ReadAccess());
			return locked;
		}

		/// <summary>
		/// Like SetAutoSize, this raises a notice on every call, without comparing.
		/// </summary>
		public void SetLocked(bool value)
		{
			Validate(AccessFlags.EditAccess());
			bool oldValue = GetLocked();
			locked = value;
			OnAttributeChanged(ResourceStrings.vK(), (object)oldValue, (object)value);
		}

		private bool locked;

		/// <summary>
		/// The cache is meaningful only while the text type is Direction.a; LoadDisplayText is its
		/// only writer apart from SetDisplayText.
		/// </summary>
		private string displayText;

		/// <summary>
		/// Starts as a fresh record for the public constructors; the internal constructor replaces
		/// it with the record passed in.
		/// </summary>
		private ImGearARTPopupTextXML data = ArtPageConverter.CreatePopupTextXml();

		// IDocumentProperties reads and sets the mark through the accessor methods above: the bounds origin is its
		// left and top, the anchor its right and bottom; tools, anchor and layout are the horizontal alignment, the
		// vertical alignment and the padding.
		int IDocumentProperties.Left { get { return GetBoundsX(); } set { SetBoundsX(value); } }
		int IDocumentProperties.Top { get { return GetBoundsY(); } set { SetBoundsY(value); } }
		int IDocumentProperties.Right { get { return GetAnchorX(); } set { SetAnchorX(value); } }
		int IDocumentProperties.Bottom { get { return GetAnchorY(); } set { SetAnchorY(value); } }
		int IDocumentProperties.Width { get { return GetWidth(); } set { SetWidth(value); } }
		int IDocumentProperties.Height { get { return GetHeight(); } set { SetHeight(value); } }
		ImGearOrientationModes IDocumentProperties.OrientationMode { get { return GetOrientation(); } set { SetOrientation(value); } }
		ToolFlags IDocumentProperties.Tools { get { return GetHorizontalAlign(); } set { SetHorizontalAlign(value); } }
		AnchorPoint IDocumentProperties.Anchor { get { return GetVerticalAlign(); } set { SetVerticalAlign(value); } }
		LayoutKey IDocumentProperties.Layout { get { return GetPadding(); } set { SetPadding(value); } }
		string IDocumentProperties.Text { get { return GetText(); } set { SetText(value); } }
		string IDocumentProperties.DisplayText { get { return GetDisplayText(); } set { SetDisplayText(value); } }
		Direction IDocumentProperties.TextType { get { return GetTextType(); } set { SetTextType(value); } }
		IImGearRGBQuad IDocumentProperties.TextColor { get { return GetTextColor(); } set { SetTextColor(value); } }
		IImGearRGBQuad IDocumentProperties.FillColor { get { return GetFillColor(); } set { SetFillColor(value); } }
		LineAnnotation IDocumentProperties.Border { get { return GetBorder(); } set { SetBorder(value); } }
		int IDocumentProperties.Opacity { get { return GetOpacity(); } set { SetOpacity(value); } }
		int IDocumentProperties.TextOpacity { get { return GetTextOpacity(); } set { SetTextOpacity(value); } }
		string IDocumentProperties.FontName { get { return GetFontName(); } set { SetFontName(value); } }
		float IDocumentProperties.FontSize { get { return GetFontSize(); } set { SetFontSize(value); } }
		Capabilities IDocumentProperties.FontStyle { get { return GetFontStyle(); } set { SetFontStyle(value); } }
		bool IDocumentProperties.FontDisablePpm { get { return GetDisablePpm(); } set { SetDisablePpm(value); } }
		Orientation IDocumentProperties.TextTrimming { get { return GetTextTrimming(); } set { SetTextTrimming(value); } }
		bool IDocumentProperties.AutoSize { get { return GetZOrder(); } set { SetAutoSize(value); } }

		/// <summary>
		/// The given record is adopted by reference and its display text is loaded at once when its
		/// type is Direction.a.
		/// </summary>
		internal PopupTextMark(ImGearARTPopupTextXML popupText)
			: base(ConversionCode.S)
		{
			data = popupText;
			if (GetTextType() == Direction.a)
			{
				LoadDisplayText();
			}
		}

		/// <summary>
		/// Copies the bounds, the text color as the palette, the font and the text into the header.
		/// The border's width and style go to ValueC and ValueD only when a border exists.
		/// </summary>
		internal override void FillData(FileHeader header)
		{
			header.Bounds = ArtPageConverter.ToRectangle(data.Bounds);
			header.Palette = new ImGearRGBQuad(GetTextColor());
			if (GetBorder() != null)
			{
				header.ValueC = GetBorder().Width;
				header.ValueD = (int)GetBorder().Style;
			}
			// ValueA is set only for partial opacity; for example, 200 sets it to 1, while 255
			// leaves it as it was.
			if (GetOpacity() < 255)
			{
				header.ValueA = 1;
			}
			ArtPageConverter.ApplyFontXml(data.Font, header);
			// The text is added as a NameRecord entry under the RC() key.
			NameRecord record = new NameRecord();
			record.Text = GetText();
			header.AddEntry(ResourceStrings.RC(), (RecordBase)record);
		}

		/// <summary>
		/// Bounds are written directly, while color and text go through setters, which validate and
		/// raise change notices during construction.
		/// </summary>
		public PopupTextMark(IImGearRectangle rectangle, string text, IImGearRGBQuad textColor)
			: base(ConversionCode.S)
		{
			data.Bounds = ArtPageConverter.ToRectXml(rectangle);
			SetTextColor(textColor);
			SetText(text);
			// SetText skips its reload when the text equals the record's default text, so this
			// call makes sure the cache is filled.
			if (GetTextType() == Direction.a)
			{
				LoadDisplayText();
			}
		}

		/// <summary>
		/// Fields without a parameter here, such as padding, orientation and alignment, keep the
		/// values of the fresh record.
		/// </summary>
		public PopupTextMark(IImGearRectangle rectangle, string text, IImGearRGBQuad textColor, Direction textType, int textOpacity, IImGearRGBQuad fillColor, LineAnnotation border, bool autoSize, int opacity, string fontName, float fontSize, Capabilities fontStyle, PinViewModel pin, CalloutViewModel callout)
			: base(ConversionCode.S)
		{
			data.Bounds = ArtPageConverter.ToRectXml(rectangle);
			SetTextColor(textColor);
			SetText(text);
			// Text is set before the type, so when textType is Direction.a the reload inside
			// SetTextType reads the new path.
			SetTextType(textType);
			SetTextOpacity(textOpacity);
			SetFillColor(fillColor);
			SetBorder(border);
			SetAutoSize(autoSize);
			SetOpacity(opacity);
			SetFontName(fontName);
			SetFontSize(fontSize);
			SetFontStyle(fontStyle);
			if (GetTextType() == Direction.a)
			{
				LoadDisplayText();
			}
		}

		/// <summary>
		/// Returns the live record without a check, so edits made through it bypass validation and
		/// notices.
		/// </summary>
		internal ImGearARTPopupTextXML GetUserData()
		{
			return data;
		}

		internal override object GetValueObject()
		{
			return GetUserData();
		}

		/// <summary>
		/// Reads the whole file named by Text as UTF-8 when it exists; otherwise, or when anything
		/// throws, the cache falls back to the text itself.
		/// </summary>
		private void LoadDisplayText()
		{
			try
			{
				if (File.Exists(GetText()))
				{
					using (FileStream fileStream = File.OpenRead(GetText()))
					{
						// The buffer is sized to the stream length and filled by a single Read
						// call.
						byte[] buffer = new byte[fileStream.Length];
						UTF8Encoding encoding = new UTF8Encoding(true);
						fileStream.Read(buffer, 0, buffer.Length);
						displayText = encoding.GetString(buffer);
					}
					return;
				}
				displayText = GetText();
			}
			catch (Exception)
			{
				displayText = GetText();
			}
		}

		internal override void SetKind(ConversionCode kind)
		{
			data.Mark.Type = (int)kind;
		}

		/// <summary>
		/// Serializes the base value text into Mark.UserData and then saves it; nothing happens
		/// when the record or its Mark is null.
		/// </summary>
		internal override void Reset()
		{
			if (data != null && data.Mark != null)
			{
				data.Mark.UserData = base.GetValueText();
				SaveUserData(data.Mark);
			}
		}

		/// <summary>
		/// The reverse of Reset: it parses the stored text back only when UserData is non-empty,
		/// then loads the user data from the Mark.
		/// </summary>
		internal override void ApplyState(ViewerEventHolder state)
		{
			dit = null;
			if (data != null && data.Mark != null && data.Mark.UserData != null && data.Mark.UserData.Length > 0)
			{
				SetValueFromText(data.Mark.UserData);
				LoadUserData(data.Mark);
			}
		}

		/// <summary>
		/// Only Bounds gets a new record built from the current values; every other member of the
		/// text record is assigned directly from this mark's record.
		/// </summary>
		internal TextShape HasHistory()
		{
			int x = GetBoundsX();
			int y = GetBoundsY();
			ImGearARTXMLrect bounds = new ImGearARTXMLrect
			{
				X = x,
				Y = y,
				Width = GetWidth(),
				Height = GetHeight()
			};
			ImGearARTPopupTextXML popupText = (ImGearARTPopupTextXML)GetValueObject();
			return new TextShape(new ImGearARTTextXML
			{
				Alignment = popupText.Alignment,
				Border = popupText.Border,
				Bounds = bounds,
				FillColor = popupText.FillColor,
				Font = popupText.Font,
				AutoSize = popupText.AutoSize,
				Mark = popupText.Mark,
				Opacity = popupText.Opacity,
				Orientation = popupText.Orientation,
				Padding = popupText.Padding,
				Text = popupText.Text,
				TextColor = popupText.TextColor,
				TextOpacity = popupText.TextOpacity,
				TextTrimming = popupText.TextTrimming,
				TextType = popupText.TextType
			});
		}

		/// <summary>
		/// This writes coordinates directly, without Validate or OnAttributeChanged, and raises
		/// only a property-changed event per coordinate that differs, using the same keys as the
		/// setters.
		/// </summary>
		internal void SetBounds(int x, int y, int width, int height)
		{
			if (data.Bounds.X != x)
			{
				data.Bounds.X = x;
				RaisePropertyChanged(ResourceStrings.Re());
			}
			if (data.Bounds.Y != y)
			{
				data.Bounds.Y = y;
				RaisePropertyChanged(ResourceStrings.DV());
			}
			if (data.Bounds.Width != width)
			{
				data.Bounds.Width = width;
				RaisePropertyChanged(ResourceStrings.Ep());
			}
			if (data.Bounds.Height != height)
			{
				data.Bounds.Height = height;
				RaisePropertyChanged(ResourceStrings.EQ());
			}
		}

		/// <summary>
		/// The arguments are offsets; the anchor moves along untouched, because it is stored
		/// relative to the origin. For example, dx 5 and dy 0 on X 10 gives X 15 and raises only
		/// the X key.
		/// </summary>
		public override void MoveTo(int dx, int dy)
		{
			Validate(AccessFlags.StyleAccess());
			data.Bounds.X += dx;
			data.Bounds.Y += dy;
			if (dx != 0)
			{
				RaisePropertyChanged(ResourceStrings.Re());
			}
			if (dy != 0)
			{
				RaisePropertyChanged(ResourceStrings.DV());
			}
			// Listeners receive the offsets, not the new position.
			OnPositionChanged(dx, dy);
		}

		/// <summary>
		/// The rectangle and the absolute anchor are transformed together; for example, X 100 with
		/// AnchorX 20 rotates the point at 120.
		/// </summary>
		public override void Rotate(ImGearPoint center, ImGearRotationValues rotation)
		{
			ImGearRectangle rect = ArtPageConverter.ToRectangle(data.Bounds);
			ImGearPoint anchor = new ImGearPoint(data.Bounds.X + data.AnchorX, data.Bounds.Y + data.AnchorY);
			rect = Mark.RotateRectangle(center, rect, rotation);
			anchor = Mark.RotatePoint(center, anchor, rotation);
			// The setter calls are placed between base.HasHistory() and HasFuture().
			base.HasHistory();
			SetBoundsX(rect.Left);
			SetBoundsY(rect.Top);
			SetWidth(rect.Width);
			SetHeight(rect.Height);
			// The anchor is stored back relative to the new left and top, so it stays tied to the
			// rotated box.
			SetAnchorX(anchor.X - rect.Left);
			SetAnchorY(anchor.Y - rect.Top);
			SetOrientation(Mark.RotateOrientation((ImGearOrientationModes)data.Orientation, rotation));
			HasFuture();
			OnRotated(center, rotation);
		}

		/// <summary>
		/// Follows the same steps as Rotate, but uses the flip helpers for the rectangle, the
		/// anchor point and the orientation.
		/// </summary>
		public override void Flip(ImGearPoint center, ImGearFlipModes flip)
		{
			ImGearRectangle rect = ArtPageConverter.ToRectangle(data.Bounds);
			ImGearPoint anchor = new ImGearPoint(data.Bounds.X + data.AnchorX, data.Bounds.Y + data.AnchorY);
			rect = Mark.FlipRectangle(center, rect, flip);
			anchor = Mark.FlipPoint(center, anchor, flip);
			base.HasHistory();
			SetBoundsX(rect.Left);
			SetBoundsY(rect.Top);
			SetWidth(rect.Width);
			SetHeight(rect.Height);
			SetAnchorX(anchor.X - rect.Left);
			SetAnchorY(anchor.Y - rect.Top);
			SetOrientation(Mark.FlipOrientation((ImGearOrientationModes)data.Orientation, flip));
			HasFuture();
			OnFlipped(center, flip);
		}

		public override void Scale(double scaleX, double scaleY)
		{
			// The result is remembered so that TryRedo runs only when TryUndo returned true.
			bool undone = TryUndo();
			ImGearRectangle rect = ArtPageConverter.ToRectangle(data.Bounds);
			rect = Mark.ScaleRectangle(rect, scaleX, scaleY);
			SetBoundsX(rect.Left);
			SetBoundsY(rect.Top);
			SetWidth(rect.Width);
			SetHeight(rect.Height);
			// Font size is scaled along with the bounds, so text keeps its size relative to the
			// box.
			SetFontSize(Mark.ScaleValue(data.Font.Size, scaleX, scaleY));
			if (data.Padding != null)
			{
				SetPadding(new LayoutKey(Mark.ScaleLength((float)data.Padding.Left, scaleX, scaleY), Mark.ScaleLength((float)data.Padding.Top, scaleX, scaleY), Mark.ScaleLength((float)data.Padding.Right, scaleX, scaleY), Mark.ScaleLength((float)data.Padding.Bottom, scaleX, scaleY)));
			}
			// The border width is written through a wrapper from GetBorder, so the change reaches
			// this mark through the wrapper's notifications.
			if (data.Border != null)
			{
				GetBorder().Width = Mark.ScaleLength((float)data.Border.Width, scaleX, scaleY);
			}
			// OnScaled is called after the redo step, whatever TryUndo returned.
			if (undone)
			{
				TryRedo();
			}
			OnScaled(scaleX, scaleY);
		}
	}
}
