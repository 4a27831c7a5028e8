/*
 * Wraps a TextShape model as a text annotation mark, forwarding every property read and write to
 * the model. Each forwarded setter checks an access flag, writes only when the value differs, and
 * reports the old and new value through OnAttributeChanged. The geometry methods delegate to the
 * model. Scale instead rebuilds the bounds and font size through the public setters, bracketed by
 * the base TryUndo and TryRedo. Several public methods reuse base-class names with different
 * signatures, so base behaviour must be reached with an explicit base prefix.
 */
using ImageGear.Core;
using Palettes;
using Annotations.Attributes;
using AnnotationCollections;
using HistoryActions;
using Resources;
using AccessFlags = Annotations.Attributes.AccessFlags;

namespace AnnotationMarks
{
	internal class TextAnnotation : Mark
	{
		/// <summary>
		/// Every property and geometry call forwards to this model; all constructors assign it
		/// before any other call.
		/// </summary>
		internal TextShape model;
		public override DataFormat State()
		{
			Validate(AccessFlags.ReadAccess());
			return model.State();
		}
		public override bool IsVisible()
		{
			Validate(AccessFlags.ReadAccess());
			return model.IsVisible();
		}
		public override void SetVisible(bool value)
		{
			Validate(AccessFlags.EditAccess());
			if (model.IsVisible() != value)
			{
				bool wrkOldValue = model.IsVisible();
				model.SetVisible(value);
				OnAttributeChanged(ResourceStrings.EI(), wrkOldValue, value);
			}
		}
		public override ConversionCode GetKind()
		{
			Validate(AccessFlags.ReadAccess());
			// The kind is fixed, and SetKind ignores its argument, so the kind cannot change.
			return ConversionCode.M;
		}
		public string GetZOrder()
		{
			Validate(AccessFlags.ReadAccess());
			return model.Text;
		}
		/// <summary>
		/// This overload replaces the text, so MoveTo calls base.RaisePropertyChanged to reach the
		/// base notification.
		/// </summary>
		public void RaisePropertyChanged(string value)
		{
			Validate(AccessFlags.EditAccess());
			if (model.Text != value)
			{
				string wrkOldValue = model.Text;
				model.Text = value;
				OnAttributeChanged(ResourceStrings.nB(), wrkOldValue, value);
			}
		}
		/// <summary>
		/// Returns the text color, while GetValueText returns the pin color.
		/// </summary>
		public IImGearRGBQuad GetUserData()
		{
			Validate(AccessFlags.ReadAccess());
			return model.TextColor;
		}
		public void SetColor(IImGearRGBQuad value)
		{
			Validate(AccessFlags.EditAccess());
			// Colors are compared by reference, so a different instance with equal channels still
			// counts as a change.
			if (!ReferenceEquals(model.TextColor, value))
			{
				IImGearRGBQuad wrkOldValue = model.TextColor;
				model.TextColor = value;
				OnAttributeChanged(ResourceStrings.VJ(), wrkOldValue, value);
			}
		}
		public IImGearRGBQuad GetValueText()
		{
			Validate(AccessFlags.ReadAccess());
			return model.Pin().Color;
		}
		public void SetBorderColor(IImGearRGBQuad value)
		{
			Validate(AccessFlags.EditAccess());
			if (!ReferenceEquals(model.Pin().Color, value))
			{
				IImGearRGBQuad wrkOldValue = model.Pin().Color;
				model.Pin().Color = value;
				OnAttributeChanged(ResourceStrings.VZ(), wrkOldValue, value);
			}
		}
		/// <summary>
		/// Returns the value that SetZOrder writes, which Scale uses as the left edge and reports
		/// under the same key as PointAnnotation's X.
		/// </summary>
		public int HasHistory()
		{
			Validate(AccessFlags.ReadAccess());
			return model.GetUserData();
		}
		public void SetZOrder(int value)
		{
			Validate(AccessFlags.StyleAccess());
			if (model.GetUserData() != value)
			{
				int wrkOldValue = model.GetUserData();
				model.SetZOrder(value);
				OnAttributeChanged(ResourceStrings.Re(), wrkOldValue, value);
			}
		}
		/// <summary>
		/// Returns the top edge written by SetTop.
		/// </summary>
		public int HasFuture()
		{
			Validate(AccessFlags.ReadAccess());
			return model.GetValueText();
		}
		public void SetTop(int value)
		{
			Validate(AccessFlags.StyleAccess());
			if (model.GetValueText() != value)
			{
				int wrkOldValue = model.GetValueText();
				model.Top(value);
				OnAttributeChanged(ResourceStrings.DV(), wrkOldValue, value);
			}
		}
		/// <summary>
		/// These int readers hide the base TryUndo and TryRedo, so Scale must call base.TryUndo()
		/// and base.TryRedo() explicitly.
		/// </summary>
		public int TryUndo()
		{
			Validate(AccessFlags.ReadAccess());
			return model.HasHistory();
		}
		public void SetWidth(int value)
		{
			// Width and height need LayoutAccess, so Scale also requires StyleAccess for the
			// position and EditAccess for the font size.
			Validate(AccessFlags.LayoutAccess());
			if (model.HasHistory() != value)
			{
				int wrkOldValue = model.HasHistory();
				model.Width(value);
				OnAttributeChanged(ResourceStrings.Ep(), wrkOldValue, value);
			}
		}
		public int TryRedo()
		{
			Validate(AccessFlags.ReadAccess());
			return model.HasFuture();
		}
		public void SetHeight(int value)
		{
			Validate(AccessFlags.LayoutAccess());
			if (model.HasFuture() != value)
			{
				int wrkOldValue = model.HasFuture();
				model.Height(value);
				OnAttributeChanged(ResourceStrings.EQ(), wrkOldValue, value);
			}
		}
		public override ImGearRectangle GetBounds()
		{
			Validate(AccessFlags.ReadAccess());
			return model.GetBounds();
		}
		public string GetContext()
		{
			Validate(AccessFlags.ReadAccess());
			return model.FontName;
		}
		public void SetValueFromText(string value)
		{
			Validate(AccessFlags.EditAccess());
			if (model.FontName != value)
			{
				string wrkOldValue = model.FontName;
				model.FontName = value;
				OnAttributeChanged(ResourceStrings.Vj(), wrkOldValue, value);
			}
		}
		/// <summary>
		/// Returns the font size that SetLineWidth writes and Scale rescales.
		/// </summary>
		public float IsLicensed()
		{
			Validate(AccessFlags.ReadAccess());
			return model.FontSize;
		}
		public void SetLineWidth(float value)
		{
			Validate(AccessFlags.EditAccess());
			// Floats are compared exactly, so any difference in the scaled font size counts as a
			// change.
			if (model.FontSize != value)
			{
				float wrkOldValue = model.FontSize;
				model.FontSize = value;
				OnAttributeChanged(ResourceStrings.VK(), wrkOldValue, value);
			}
		}
		public Capabilities GetData()
		{
			Validate(AccessFlags.ReadAccess());
			return model.FontStyle;
		}
		public void SetPen(Capabilities value)
		{
			Validate(AccessFlags.EditAccess());
			if (model.FontStyle != value)
			{
				Capabilities wrkOldValue = model.FontStyle;
				model.FontStyle = value;
				OnAttributeChanged(ResourceStrings.Vk(), wrkOldValue, value);
			}
		}
		public bool GetCategory()
		{
			Validate(AccessFlags.ReadAccess());
			return model.FontDisablePpm;
		}
		public void SetLocked(bool value)
		{
			Validate(AccessFlags.EditAccess());
			if (model.FontDisablePpm != value)
			{
				bool wrkOldValue = model.FontDisablePpm;
				model.FontDisablePpm = value;
				OnAttributeChanged(ResourceStrings.VL(), wrkOldValue, value);
			}
		}
		internal TextAnnotation(FileHeader header) : base()
		{
			model = new TextShape(header);
			// Each constructor puts the model into the Busy update state after building it.
			model.UpdateState(TextShape.UpdateState2.Busy);
		}
		internal override void FillData(FileHeader header)
		{
			model.FillData(header);
		}
		public TextAnnotation(IImGearRectangle bounds, string text, IImGearRGBQuad textColor)
			: base()
		{
			model = new TextShape(bounds, text, textColor);
			// This shorter constructor supplies a fixed pin color, while the full constructor
			// takes pinColor.
			model.ApplyState(new PinViewModel(new ImGearRGBQuad(255, 255, 0)));
			model.UpdateState(TextShape.UpdateState2.Busy);
		}
		public TextAnnotation(IImGearRectangle bounds, string text, IImGearRGBQuad textColor, string fontName, float fontSize, Capabilities fontStyle, IImGearRGBQuad pinColor)
			: base()
		{
			// The fixed arguments are passed to TextShape as given; this class only supplies the
			// font settings and pin.
			model = new TextShape(bounds, text, textColor, Direction.A, -1, null, null, false, 255, fontName, fontSize, fontStyle, new PinViewModel(pinColor), null);
			model.UpdateState(TextShape.UpdateState2.Busy);
		}
		internal override object GetValueObject()
		{
			return model.GetValueObject();
		}
		internal override void SetKind(ConversionCode kind)
		{
		}
		public override void MoveTo(int dx, int dy)
		{
			Validate(AccessFlags.StyleAccess());
			model.MoveTo(dx, dy);
			// Each axis is reported only when it moved: dx 5 with dy 0 raises only the left-edge
			// key.
			if (dx != 0)
			{
				base.RaisePropertyChanged(ResourceStrings.Re());
			}
			if (dy != 0)
			{
				base.RaisePropertyChanged(ResourceStrings.DV());
			}
			OnPositionChanged(dx, dy);
		}
		public override void Rotate(ImGearPoint center, ImGearRotationValues rotation)
		{
			// Rotate and Flip do no Validate of their own and send no per-property notifications,
			// only OnRotated or OnFlipped.
			model.Rotate(center, rotation);
			OnRotated(center, rotation);
		}
		public override void Flip(ImGearPoint center, ImGearFlipModes flip)
		{
			model.Flip(center, flip);
			OnFlipped(center, flip);
		}
		public override void Scale(double scaleX, double scaleY)
		{
			bool wrkHad;
			wrkHad = base.TryUndo();
			ImGearRectangle wrkRect = model.GetBounds();
			// The scaled rectangle is written back one edge at a time, so each edge raises its own
			// OnAttributeChanged.
			wrkRect = Mark.ScaleRectangle(wrkRect, scaleX, scaleY);
			SetZOrder(wrkRect.Left);
			SetTop(wrkRect.Top);
			SetWidth(wrkRect.Width);
			SetHeight(wrkRect.Height);
			// The font size is scaled through Mark.ScaleValue alongside the bounds.
			SetLineWidth(Mark.ScaleValue(model.FontSize, scaleX, scaleY));
			if (wrkHad)
			{
				base.TryRedo();
			}
			OnScaled(scaleX, scaleY);
		}
		internal override void Reset()
		{
			// Reset and ApplyState hand the user-data round trip entirely to the model.
			model.Reset();
		}
		internal override void ApplyState(ViewerEventHolder holder)
		{
			model.ApplyState(holder);
		}
	}
}
