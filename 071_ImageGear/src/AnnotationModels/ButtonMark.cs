/*
 * Models a button annotation backed by one ImGearARTButtonXML object that holds bounds,
 * visibility, kind, fill and text colors, caption text, font name, size, style, the DisablePPM
 * flag and opacity. Getters validate read access and read the XML field, converting colors through
 * ArtPageConverter. Setters validate, skip equal values, write, and report old and new values
 * through OnAttributeChanged. MoveTo, Rotate, Flip and Scale compute a new rectangle and feed it
 * back through the bounds setters, and Scale also rescales the font size. FillData and the
 * FileHeader constructor mirror each other, moving bounds, both colors, font, an opacity flag and
 * the caption between the model and a header.
 */
using AnnotationCollections;
using Annotations;
using Annotations.Attributes;
using HistoryActions;
using ImageGear.ART.XML;
using ImageGear.Core;
using Palettes;
using Resources;
using AccessFlags = Annotations.Attributes.AccessFlags;

namespace AnnotationModels
{
	internal class ButtonMark : Mark
	{
		public ColorMode Owner;

		[System.Runtime.CompilerServices.SpecialName]
		public override DataFormat State()
		{
			this.Validate(AccessFlags.ReadAccess());
			return DataFormat.A;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetZOrder()
		{
			this.Validate(AccessFlags.ReadAccess());
			// Returns Bounds.X. GetUserData, GetValueText and HasHistory return Y, Width and
			// Height, and the matching setters report under the same ResourceStrings keys that
			// AudioMark uses.
			return buttonData.Bounds.X;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetZOrder(int value)
		{
			// Moving needs StyleAccess and resizing needs LayoutAccess; every other setter in this
			// class needs EditAccess.
			this.Validate(AccessFlags.StyleAccess());
			if (buttonData.Bounds.X != value)
			{
				int oldValue = GetZOrder();
				buttonData.Bounds.X = value;
				this.OnAttributeChanged(ResourceStrings.Re(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetUserData()
		{
			this.Validate(AccessFlags.ReadAccess());
			return buttonData.Bounds.Y;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetTop(int value)
		{
			this.Validate(AccessFlags.StyleAccess());
			if (buttonData.Bounds.Y != value)
			{
				int oldValue = GetUserData();
				buttonData.Bounds.Y = value;
				this.OnAttributeChanged(ResourceStrings.DV(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetValueText()
		{
			this.Validate(AccessFlags.ReadAccess());
			return buttonData.Bounds.Width;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetWidth(int value)
		{
			this.Validate(AccessFlags.LayoutAccess());
			if (buttonData.Bounds.Width != value)
			{
				int oldValue = GetValueText();
				buttonData.Bounds.Width = value;
				this.OnAttributeChanged(ResourceStrings.Ep(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int HasHistory()
		{
			this.Validate(AccessFlags.ReadAccess());
			return buttonData.Bounds.Height;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetHeight(int value)
		{
			this.Validate(AccessFlags.LayoutAccess());
			if (buttonData.Bounds.Height != value)
			{
				int oldValue = HasHistory();
				buttonData.Bounds.Height = value;
				this.OnAttributeChanged(ResourceStrings.EQ(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override bool IsVisible()
		{
			this.Validate(AccessFlags.ReadAccess());
			return buttonData.Mark.Visible;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override void SetVisible(bool value)
		{
			// Like every setter here, this skips an equal value, so no event fires, and it reads
			// the old value before writing so that the event carries both.
			this.Validate(AccessFlags.EditAccess());
			if (buttonData.Mark.Visible != value)
			{
				bool oldValue = IsVisible();
				buttonData.Mark.Visible = value;
				this.OnAttributeChanged(ResourceStrings.EI(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override ConversionCode GetKind()
		{
			this.Validate(AccessFlags.ReadAccess());
			return (ConversionCode)buttonData.Mark.Type;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override ImGearRectangle GetBounds()
		{
			this.Validate(AccessFlags.ReadAccess());
			return new ImGearRectangle(GetZOrder(), GetUserData(), GetValueText(), HasHistory());
		}

		[System.Runtime.CompilerServices.SpecialName]
		public IImGearRGBQuad HasFuture()
		{
			this.Validate(AccessFlags.ReadAccess());
			// The fill color is stored in XML form and converted to an IImGearRGBQuad on each
			// read. TryUndo does the same for TextColor.
			return ArtPageConverter.ToRgbQuad(buttonData.FillColor);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetFillColor(IImGearRGBQuad value)
		{
			this.Validate(AccessFlags.EditAccess());
			// The incoming color is converted to XML form before the comparison. The event reports
			// the old value as read back through HasFuture and the new value as it was passed in.
			ImGearARTXMLrgb color = ArtPageConverter.ToRgbXml(value);

			if (buttonData.FillColor != color)
			{
				IImGearRGBQuad oldValue = HasFuture();
				buttonData.FillColor = color;
				this.OnAttributeChanged(ResourceStrings.Vi(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public IImGearRGBQuad TryUndo()
		{
			this.Validate(AccessFlags.ReadAccess());
			return ArtPageConverter.ToRgbQuad(buttonData.TextColor);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetTextColor(IImGearRGBQuad value)
		{
			this.Validate(AccessFlags.EditAccess());
			ImGearARTXMLrgb color = ArtPageConverter.ToRgbXml(value);

			if (buttonData.TextColor != color)
			{
				IImGearRGBQuad oldValue = TryUndo();
				buttonData.TextColor = color;
				this.OnAttributeChanged(ResourceStrings.VJ(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string TryRedo()
		{
			this.Validate(AccessFlags.ReadAccess());
			return buttonData.Text;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void RaisePropertyChanged(string value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (buttonData.Text != value)
			{
				string oldValue = TryRedo();
				buttonData.Text = value;
				this.OnAttributeChanged(ResourceStrings.nB(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetContext()
		{
			this.Validate(AccessFlags.ReadAccess());
			return buttonData.Font.Name;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetValueFromText(string value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (buttonData.Font.Name != value)
			{
				string oldValue = GetContext();
				buttonData.Font.Name = value;
				this.OnAttributeChanged(ResourceStrings.Vj(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public float IsLicensed()
		{
			this.Validate(AccessFlags.ReadAccess());
			return buttonData.Font.Size;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetFontSize(float value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (buttonData.Font.Size != value)
			{
				float oldValue = IsLicensed();
				buttonData.Font.Size = value;
				this.OnAttributeChanged(ResourceStrings.VK(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Capabilities GetData()
		{
			this.Validate(AccessFlags.ReadAccess());
			// Font style is stored as an int and cast to and from Capabilities on every read and
			// write.
			return (Capabilities)buttonData.Font.Style;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetFontStyle(Capabilities value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (buttonData.Font.Style != (int)value)
			{
				Capabilities oldValue = GetData();
				buttonData.Font.Style = (int)value;
				this.OnAttributeChanged(ResourceStrings.Vk(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool GetCategory()
		{
			this.Validate(AccessFlags.ReadAccess());
			return buttonData.Font.DisablePPM;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetFontDisablePPM(bool value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (buttonData.Font.DisablePPM != value)
			{
				bool oldValue = GetCategory();
				buttonData.Font.DisablePPM = value;
				this.OnAttributeChanged(ResourceStrings.VL(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetHost()
		{
			this.Validate(AccessFlags.ReadAccess());
			// Returns the stored Opacity value.
			return buttonData.Opacity;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetOpacity(int value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (buttonData.Opacity != value)
			{
				int oldValue = GetHost();
				buttonData.Opacity = value;
				this.OnAttributeChanged(ResourceStrings.lZ(), oldValue, value);
			}
		}

		/// <summary>
		/// Although declared after the accessors, this initializer runs before any constructor
		/// body, so every constructor starts from a CreateButtonXml object. The data constructor
		/// then replaces it.
		/// </summary>
		private ImGearARTButtonXML buttonData = ArtPageConverter.CreateButtonXml();

		internal ButtonMark(ImGearARTButtonXML data)
			: base(ConversionCode.l)
		{
			buttonData = data;
		}

		internal override void FillData(FileHeader header)
		{
			header.Bounds = ArtPageConverter.ToRectangle(buttonData.Bounds);
			// Palette carries the fill color and SecondPalette the text color. The FileHeader
			// constructor reads them back in the same roles.
			header.Palette = new ImGearRGBQuad(HasFuture());
			header.SecondPalette = new ImGearRGBQuad(TryUndo());

			// Only an opacity below 255 sets ValueA to 1. At 255 or above, ValueA keeps whatever
			// the header already had.
			if (GetHost() < 255)
			{
				header.ValueA = 1;
			}

			ArtPageConverter.ApplyFontXml(buttonData.Font, header);
			// The caption is stored as a NameRecord under the ResourceStrings.RC() key.
			NameRecord record = new NameRecord();
			record.Text = TryRedo();
			header.AddEntry(ResourceStrings.RC(), record);
		}

		internal ButtonMark(FileHeader header)
			: base(ConversionCode.l)
		{
			// Bounds and font are assigned straight to the XML and raise no event. The two colors
			// go through their setters, which validate access and report a change.
			buttonData.Bounds = ArtPageConverter.ToRectXml(header.Bounds);
			SetFillColor(header.Palette);
			SetTextColor(header.SecondPalette);
			buttonData.Font = ArtPageConverter.ToFontXml(header);

			// Any non-zero ValueA sets opacity to FileHeader.MaxEntries. With zero, opacity stays
			// at the CreateButtonXml value.
			if (header.ValueA != 0)
			{
				SetOpacity(FileHeader.MaxEntries);
			}

			// Every NameRecord entry is applied, so the last one decides the text. Other record
			// types are ignored.
			foreach (NamedRecord entry in header.dns)
			{
				if (entry.Record is NameRecord)
				{
					NameRecord record = (NameRecord)entry.Record;
					this.RaisePropertyChanged(record.Text);
				}
			}
		}

		public ButtonMark(IImGearRectangle bounds, string text)
			: base(ConversionCode.l)
		{
			buttonData.Bounds = ArtPageConverter.ToRectXml(bounds);
			// The defaults are a mid-gray fill of (127, 127, 127) and black text. Opacity and font
			// keep the CreateButtonXml values.
			buttonData.FillColor = ArtPageConverter.CreateRgbXmlFromBytes(127, 127, 127);
			buttonData.TextColor = ArtPageConverter.CreateRgbXmlFromBytes(0, 0, 0);
			buttonData.Text = text;
		}

		public ButtonMark(IImGearRectangle bounds, string text, IImGearRGBQuad textColor, IImGearRGBQuad fillColor, int opacity, string fontName, float fontSize, Capabilities fontStyle)
			: base(ConversionCode.l)
		{
			buttonData.Bounds = ArtPageConverter.ToRectXml(bounds);
			// Text is written directly, without an event. The remaining arguments pass through the
			// setters, so each one that differs from the CreateButtonXml default is validated and
			// reported.
			buttonData.Text = text;
			SetTextColor(textColor);
			SetFillColor(fillColor);
			SetOpacity(opacity);
			SetValueFromText(fontName);
			SetFontSize(fontSize);
			SetFontStyle(fontStyle);
		}

		internal ImGearARTButtonXML GetValidator()
		{
			return buttonData;
		}

		internal override object GetValueObject()
		{
			return GetValidator();
		}

		internal override void SetKind(ConversionCode kind)
		{
			buttonData.Mark.Type = (int)kind;
		}

		public override void MoveTo(int dx, int dy)
		{
			this.Validate(AccessFlags.StyleAccess());
			// The HasHistory and HasFuture base calls enclose both coordinate setters. Example: at
			// (0, 0), MoveTo(3, 4) leaves Bounds at (3, 4) after two attribute changes, then
			// raises OnPositionChanged.
			base.HasHistory();
			SetZOrder(GetZOrder() + dx);
			SetTop(GetUserData() + dy);
			base.HasFuture();
			this.OnPositionChanged(dx, dy);
		}

		public override void Rotate(ImGearPoint center, ImGearRotationValues rotation)
		{
			// There is no access check here; each setter below validates its own flag.
			ImGearRectangle rect = ArtPageConverter.ToRectangle(buttonData.Bounds);
			rect = Mark.RotateRectangle(center, rect, rotation);
			base.HasHistory();
			SetZOrder(rect.Left);
			SetTop(rect.Top);
			SetWidth(rect.Width);
			SetHeight(rect.Height);
			base.HasFuture();
			this.OnRotated(center, rotation);
		}

		public override void Flip(ImGearPoint center, ImGearFlipModes flip)
		{
			ImGearRectangle rect = ArtPageConverter.ToRectangle(buttonData.Bounds);
			rect = Mark.FlipRectangle(center, rect, flip);
			base.HasHistory();
			SetZOrder(rect.Left);
			SetTop(rect.Top);
			SetWidth(rect.Width);
			SetHeight(rect.Height);
			base.HasFuture();
			this.OnFlipped(center, flip);
		}

		public override void Scale(double scaleX, double scaleY)
		{
			// isSelected holds the result of base.TryUndo from before any change, and base.TryRedo
			// is called only when it was true.
			bool isSelected = base.TryUndo();
			ImGearRectangle rect = ArtPageConverter.ToRectangle(buttonData.Bounds);
			rect = Mark.ScaleRectangle(rect, scaleX, scaleY);
			SetZOrder(rect.Left);
			SetTop(rect.Top);
			SetWidth(rect.Width);
			SetHeight(rect.Height);
			// Font size is scaled with both factors through Mark.ScaleValue. It goes through
			// SetFontSize, so it reports its own change alongside the four bounds setters.
			SetFontSize(Mark.ScaleValue(buttonData.Font.Size, scaleX, scaleY));

			if (isSelected)
			{
				base.TryRedo();
			}

			this.OnScaled(scaleX, scaleY);
		}

		internal override void Reset()
		{
			if (buttonData != null && buttonData.Mark != null)
			{
				// Pairs with ApplyState: the base's text from GetValueText is stored in
				// Mark.UserData and then passed to SaveUserData.
				buttonData.Mark.UserData = base.GetValueText();
				this.SaveUserData(buttonData.Mark);
			}
		}

		internal override void ApplyState(ViewerEventHolder holder)
		{
			// dit is cleared on every call, whether or not any user data is restored.
			this.dit = null;

			// Restores only a non-empty UserData string, first through the base's SetValueFromText
			// and then through LoadUserData.
			if (buttonData != null && buttonData.Mark != null && buttonData.Mark.UserData != null && buttonData.Mark.UserData.Length > 0)
			{
				base.SetValueFromText(buttonData.Mark.UserData);
				this.LoadUserData(buttonData.Mark);
			}
		}
	}
}
