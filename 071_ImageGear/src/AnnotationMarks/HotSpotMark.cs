/*
 * Keeps a hot-spot mark as an ImGearARTHotSpotXML object and reads and writes its bounds,
 * visibility, type, fill colour and opacity directly on that object. Getters check read access;
 * setters check the needed access flag, skip unchanged values and raise OnAttributeChanged with
 * the old and new values. FillData and the FileHeader constructor convert between the XML object
 * and a FileHeader. Reset and ApplyState move the mark's text through Mark.UserData. Move, rotate
 * and flip compute a new rectangle and apply it through the bound setters, placed between
 * base.HasHistory() and base.HasFuture().
 */
namespace AnnotationMarks;
using ImageGear.ART.XML;
using ImageGear.Core;
using Annotations.Attributes;
using AnnotationCollections;
using HistoryActions;
using Palettes;
using Resources;
using AccessFlags = Annotations.Attributes.AccessFlags;
internal class HotSpotMark : Mark
{
		/// <summary>
		/// Starts as a new XML object from ArtPageConverter. The constructor taking an
		/// ImGearARTHotSpotXML replaces it with the caller's instance, so later edits change that
		/// same object.
		/// </summary>
		private ImGearARTHotSpotXML hotSpot = ArtPageConverter.CreateHotSpotXml();

		#region Mark Members

		public override DataFormat State()
		{
			Validate(AccessFlags.ReadAccess());
			return DataFormat.A;
		}

		public int GetZOrder()
		{
			Validate(AccessFlags.ReadAccess());
			return hotSpot.Bounds.X;
		}

		public void SetZOrder(int value)
		{
			Validate(AccessFlags.StyleAccess());
			if (hotSpot.Bounds.X != value)
			{
				int num = GetZOrder();
				hotSpot.Bounds.X = value;
				this.OnAttributeChanged(ResourceStrings.Re(), num, value);
			}
		}

		public int GetUserData()
		{
			Validate(AccessFlags.ReadAccess());
			return hotSpot.Bounds.Y;
		}

		public void SetY(int value)
		{
			Validate(AccessFlags.StyleAccess());
			if (hotSpot.Bounds.Y != value)
			{
				int num = GetUserData();
				hotSpot.Bounds.Y = value;
				this.OnAttributeChanged(ResourceStrings.DV(), num, value);
			}
		}

		public int GetValueText()
		{
			Validate(AccessFlags.ReadAccess());
			return hotSpot.Bounds.Width;
		}

		public void SetWidth(int value)
		{
			Validate(AccessFlags.LayoutAccess());
			if (hotSpot.Bounds.Width != value)
			{
				int num = GetValueText();
				hotSpot.Bounds.Width = value;
				this.OnAttributeChanged(ResourceStrings.Ep(), num, value);
			}
		}

		public int HasHistory()
		{
			Validate(AccessFlags.ReadAccess());
			return hotSpot.Bounds.Height;
		}

		public void SetHeight(int value)
		{
			Validate(AccessFlags.LayoutAccess());
			if (hotSpot.Bounds.Height != value)
			{
				int num = HasHistory();
				hotSpot.Bounds.Height = value;
				this.OnAttributeChanged(ResourceStrings.EQ(), num, value);
			}
		}

		public override bool IsVisible()
		{
			Validate(AccessFlags.ReadAccess());
			return hotSpot.Mark.Visible;
		}

		public override void SetVisible(bool value)
		{
			Validate(AccessFlags.EditAccess());
			if (hotSpot.Mark.Visible != value)
			{
				bool a = IsVisible();
				hotSpot.Mark.Visible = value;
				this.OnAttributeChanged(ResourceStrings.EI(), a, value);
			}
		}

		public override ConversionCode GetKind()
		{
			Validate(AccessFlags.ReadAccess());
			// The kind is the stored integer Mark.Type cast to ConversionCode, and SetKind writes
			// it back the same way.
			return (ConversionCode)hotSpot.Mark.Type;
		}

		public override ImGearRectangle GetBounds()
		{
			Validate(AccessFlags.ReadAccess());
			return new ImGearRectangle(GetZOrder(), GetUserData(), GetValueText(), HasHistory());
		}

		public IImGearRGBQuad HasFuture()
		{
			Validate(AccessFlags.ReadAccess());
			return ArtPageConverter.ToRgbQuad(hotSpot.FillColor);
		}

		public void SetFillColor(IImGearRGBQuad value)
		{
			Validate(AccessFlags.EditAccess());
			// value is converted to XML first so it can be compared with the stored FillColor. The
			// event reports the old colour as converted back by HasFuture.
			ImGearARTXMLrgb loColorXML = ArtPageConverter.ToRgbXml(value);
			if (hotSpot.FillColor != loColorXML)
			{
				IImGearRGBQuad loRGBQuad = HasFuture();
				hotSpot.FillColor = loColorXML;
				this.OnAttributeChanged(ResourceStrings.Vi(), loRGBQuad, value);
			}
		}

		public int TryUndo()
		{
			Validate(AccessFlags.ReadAccess());
			return hotSpot.Opacity;
		}

		public void SetOpacity(int value)
		{
			Validate(AccessFlags.EditAccess());
			if (hotSpot.Opacity != value)
			{
				int num = TryUndo();
				hotSpot.Opacity = value;
				this.OnAttributeChanged(ResourceStrings.lZ(), num, value);
			}
		}
		#endregion

		#region Constructors

		internal HotSpotMark(ImGearARTHotSpotXML loXHot) : base(ConversionCode.J)
		{
			hotSpot = loXHot;
		}

		internal override void FillData(FileHeader header)
		{
			// Only part of the state is written: the bounds, the palette when a fill colour
			// exists, and ValueA = 1 when opacity is below 255. Otherwise ValueA is left as the
			// header already had it.
			header.Bounds = ArtPageConverter.ToRectangle(hotSpot.Bounds);
			if (this.HasFuture() != null)
			{
				header.Palette = new ImGearRGBQuad(this.HasFuture());
			}
			if (this.TryUndo() < 255)
			{
				header.ValueA = 1;
			}
		}

		internal HotSpotMark(FileHeader header) : base(ConversionCode.J)
		{
			this.hotSpot.Bounds = ArtPageConverter.ToRectXml(header.Bounds);
			// This constructor goes through the setters, so attribute events are raised while it
			// runs. A nonzero ValueA sets opacity to FileHeader.MaxEntries, so any opacity below
			// 255 comes back as that value. For example, opacity 128 is saved as ValueA 1 and
			// reloaded as FileHeader.MaxEntries.
			this.SetFillColor(header.Palette);
			if (header.ValueA != 0)
			{
				SetOpacity(FileHeader.MaxEntries);
			}
		}

		public HotSpotMark(IImGearRectangle sRect1, IImGearRGBQuad loFillColor) : base(ConversionCode.J)
		{
			this.hotSpot.Bounds = ArtPageConverter.ToRectXml(sRect1);
			this.hotSpot.FillColor = ArtPageConverter.ToRgbXml(loFillColor);
		}

		public HotSpotMark(IImGearRectangle sRect1, IImGearRGBQuad loFillColor, int NewOpacity) : base(ConversionCode.J)
		{
			this.hotSpot.Bounds = ArtPageConverter.ToRectXml(sRect1);
			this.hotSpot.FillColor = ArtPageConverter.ToRgbXml(loFillColor);
			this.hotSpot.Opacity = NewOpacity;
		}

		/// <summary>
		/// Returns the stored XML object itself rather than a copy, and GetValueObject hands that
		/// same object on.
		/// </summary>
		internal ImGearARTHotSpotXML TryRedo()
		{
			return hotSpot;
		}
		#endregion

		#region Misc

		internal override object GetValueObject()
		{
			return TryRedo();
		}

		internal override void SetKind(ConversionCode mark)
		{
			hotSpot.Mark.Type = (int)mark;
		}

		public override void MoveTo(int width, int height)
		{
			Validate(AccessFlags.StyleAccess());
			base.HasHistory();
			// The arguments are added to the current position: X 10 with width 5 becomes 15. Each
			// setter raises its own event only when its value actually changes.
			this.SetZOrder(this.GetZOrder() + width);
			this.SetY(this.GetUserData() + height);
			base.HasFuture();
			this.OnPositionChanged(width, height);
		}

		public override void Rotate(ImGearPoint Center, ImGearRotationValues RotationCode)
		{
			ImGearRectangle loRect = ArtPageConverter.ToRectangle(this.hotSpot.Bounds);
			// The rotated rectangle is computed from the XML bounds and then applied edge by edge,
			// so up to four attribute events follow.
			loRect = Mark.RotateRectangle(Center, loRect, RotationCode);
			base.HasHistory();
			this.SetZOrder(loRect.Left);
			this.SetY(loRect.Top);
			this.SetWidth(loRect.Width);
			this.SetHeight(loRect.Height);
			base.HasFuture();
			this.OnRotated(Center, RotationCode);
		}

		public override void Flip(ImGearPoint Center, ImGearFlipModes FlipType)
		{
			ImGearRectangle loRect = ArtPageConverter.ToRectangle(this.hotSpot.Bounds);
			loRect = Mark.FlipRectangle(Center, loRect, FlipType);
			base.HasHistory();
			this.SetZOrder(loRect.Left);
			this.SetY(loRect.Top);
			this.SetWidth(loRect.Width);
			this.SetHeight(loRect.Height);
			base.HasFuture();
			this.OnFlipped(Center, FlipType);
		}

		public override void Scale(double RatioX, double RatioY)
		{
			// Unlike the other transforms, this uses the base.TryUndo() flag to decide whether
			// base.TryRedo() runs after the four setters. Opacity is not rescaled here.
			bool o = base.TryUndo();
			ImGearRectangle loRect = ArtPageConverter.ToRectangle(this.hotSpot.Bounds);
			loRect = Mark.ScaleRectangle(loRect, RatioX, RatioY);
			this.SetZOrder(loRect.Left);
			this.SetY(loRect.Top);
			this.SetWidth(loRect.Width);
			this.SetHeight(loRect.Height);
			if (o)
			{
				base.TryRedo();
			}
			this.OnScaled(RatioX, RatioY);
		}
		#endregion

		#region Misc
		internal override void Reset()
		{
			// Copies base.GetValueText() into Mark.UserData and then calls SaveUserData. Nothing
			// happens when the XML object or its Mark is null.
			if (this.hotSpot != null && this.hotSpot.Mark != null)
			{
				this.hotSpot.Mark.UserData = base.GetValueText();
				this.SaveUserData(this.hotSpot.Mark);
			}
		}

		internal override void ApplyState(ViewerEventHolder err)
		{
			// dit is cleared first, so it stays null when UserData is null or empty. Otherwise the
			// text is applied with SetValueFromText before LoadUserData reads the Mark.
			this.dit = null;
			if (this.hotSpot != null && this.hotSpot.Mark != null && this.hotSpot.Mark.UserData != null && this.hotSpot.Mark.UserData.Length > 0)
			{
				this.SetValueFromText(this.hotSpot.Mark.UserData);
				this.LoadUserData(this.hotSpot.Mark);
			}
		}
		#endregion
}
