/*
 * Wraps a RectangleShape held in core and exposes its value, position, size, visibility, border
 * colour, the border's A value and filled state as guarded properties. Each getter calls Validate
 * with read access and then delegates to core. Each setter validates with the edit, style or
 * layout flag it needs and returns early when the value is unchanged. Otherwise it reads the old
 * value, writes core and raises OnAttributeChanged with a resource key, the old value and the new
 * one. Transforms go to core first and then to the matching base notification.
 */
namespace AnnotationMarks;
using ImageGear.Core;
using Annotations.Attributes;
using AnnotationCollections;
using HistoryActions;
using Palettes;
using Resources;
using AccessFlags = Annotations.Attributes.AccessFlags;
internal class HollowRectangleAnnotation : Mark
{
		/// <summary>
		/// Every read and write in this class goes through this shape; the wrapper only adds access
		/// checks and change notifications on top of it.
		/// </summary>
		internal RectangleShape core;
		#region Mark Members

		public override DataFormat State()
		{
			Validate(AccessFlags.ReadAccess());
			return core.State();
		}

		public override object GetValue()
		{
			Validate(AccessFlags.ReadAccess());
			return core.GetValue();
		}

		public override void SetValue(object value)
		{
			Validate(AccessFlags.EditAccess());
			if (core.GetValue() == value)
			{
				return;
			}
			object a = GetValue();
			((Mark)core).SetValue(value);
			this.OnAttributeChanged(ResourceStrings.rv(), a, value);
		}

		public int GetZOrder()
		{
			Validate(AccessFlags.ReadAccess());
			return core.GetZOrder();
		}

		public void SetZOrder(int value)
		{
			Validate(AccessFlags.StyleAccess());
			if (core.GetZOrder() != value)
			{
				int num = core.GetZOrder();
				core.SetZOrder(value);
				this.OnAttributeChanged(ResourceStrings.Re(), num, value);
			}
		}

		public int GetUserData()
		{
			Validate(AccessFlags.ReadAccess());
			return core.GetUserData();
		}

		public void SetY(int value)
		{
			Validate(AccessFlags.StyleAccess());
			// The comparison and the reported old value come from core.GetUserData(), while the
			// write goes to core.Top.
			if (core.GetUserData() != value)
			{
				int num = core.GetUserData();
				core.Top = value;
				this.OnAttributeChanged(ResourceStrings.DV(), num, value);
			}
		}

		public int GetValueText()
		{
			Validate(AccessFlags.ReadAccess());
			return core.GetValueText();
		}

		public void SetWidth(int value)
		{
			Validate(AccessFlags.LayoutAccess());
			// The check and the old value read core.GetValueText(), and the write goes to
			// core.Width.
			if (core.GetValueText() != value)
			{
				int num = core.GetValueText();
				core.Width = value;
				this.OnAttributeChanged(ResourceStrings.Ep(), num, value);
			}
		}

		public int HasHistory()
		{
			Validate(AccessFlags.ReadAccess());
			return core.HasHistory();
		}

		public void SetHeight(int value)
		{
			Validate(AccessFlags.LayoutAccess());
			// The check and the old value read core.HasHistory(), and the write goes to
			// core.Height.
			if (core.HasHistory() != value)
			{
				int num = core.HasHistory();
				core.Height = value;
				this.OnAttributeChanged(ResourceStrings.EQ(), num, value);
			}
		}

		public override bool IsVisible()
		{
			Validate(AccessFlags.ReadAccess());
			return core.IsVisible();
		}

		public override void SetVisible(bool value)
		{
			Validate(AccessFlags.EditAccess());
			if (core.IsVisible() != value)
			{
				bool a = core.IsVisible();
				core.SetVisible(value);
				this.OnAttributeChanged(ResourceStrings.EI(), a, value);
			}
		}

		public override ConversionCode GetKind()
		{
			Validate(AccessFlags.ReadAccess());
			// SetKind has an empty body, so the kind reported here is always ConversionCode.c
			// whatever is passed to it.
			return ConversionCode.c;
		}

		public override ImGearRectangle GetBounds()
		{
			Validate(AccessFlags.ReadAccess());
			return core.GetBounds();
		}

		public IImGearRGBQuad HasFuture()
		{
			Validate(AccessFlags.ReadAccess());
			return core.Border.B();
		}

		public void SetFillColor(IImGearRGBQuad value)
		{
			Validate(AccessFlags.EditAccess());
			if (core.Border.B() != value)
			{
				IImGearRGBQuad loRGBQuad = core.Border.B();
				core.Border.A(value);
				this.OnAttributeChanged(ResourceStrings.VS(), loRGBQuad, value);
			}
		}

		public int TryUndo()
		{
			Validate(AccessFlags.ReadAccess());
			return core.Border.A();
		}

		public void SetOpacity(int value)
		{
			Validate(AccessFlags.EditAccess());
			if (core.Border.A() != value)
			{
				int num = core.Border.A();
				core.Border.A(value);
				this.OnAttributeChanged(ResourceStrings.Vs(), num, value);
			}
		}

		public bool TryRedo()
		{
			Validate(AccessFlags.ReadAccess());
			// Unlicensed marks count as filled when core.Opacity is below 255, while licensed
			// marks use IsHighlighter instead. The two branches of SetFilled write to the same two
			// places.
			if (!this.IsLicensed())
			{
				return core.Opacity < 255;
			}
			return core.IsHighlighter;
		}

		public void SetFilled(bool value)
		{
			Validate(AccessFlags.EditAccess());
			if (!this.IsLicensed())
			{
				// Example: unlicensed with value true targets FileHeader.MaxEntries, and false
				// targets 255. If core.Opacity already equals the target, nothing is raised. The
				// old value reported is the bool Opacity < 255, computed before the write.
				int num = value ? FileHeader.MaxEntries : 255;
				if (core.Opacity != num)
				{
					bool a = core.Opacity < 255;
					core.Opacity = num;
					this.OnAttributeChanged(ResourceStrings.Vf(), a, value);
					return;
				}
			}
			else if (core.IsHighlighter != value)
			{
				bool a = core.IsHighlighter;
				core.IsHighlighter = value;
				this.OnAttributeChanged(ResourceStrings.Vf(), a, value);
			}
		}
		#endregion

		#region Constructors

		internal HollowRectangleAnnotation(FileHeader header)
		{
			core = new RectangleShape(header);
		}

		internal override void FillData(FileHeader header)
		{
			core.FillData(header);
		}

		public HollowRectangleAnnotation(IImGearRectangle sRect1, ImGearRGBQuad LineColor)
		{
			core = new RectangleShape(sRect1, LineColor, PaperSize.A, 1);
		}

		public HollowRectangleAnnotation(IImGearRectangle sRect1, ImGearRGBQuad LineColor, int Opacity, bool Antialiased)
		{
			core = new RectangleShape(sRect1, LineColor, PaperSize.A, Opacity);
			// core.Opacity is assigned here whatever the constructor set it to:
			// FileHeader.MaxEntries only when antialiased and unlicensed, otherwise 255. Licensed
			// marks also get IsHighlighter set to true.
			core.Opacity = Antialiased && !this.IsLicensed() ? FileHeader.MaxEntries : 255;
			if (this.IsLicensed())
			{
				core.IsHighlighter = true;
			}
		}
		#endregion

		#region Misc

		internal override object GetValueObject()
		{
			return core.GetValueObject();
		}

		internal override void SetKind(ConversionCode mark)
		{
		}

		public override void MoveTo(int width, int height)
		{
			Validate(AccessFlags.StyleAccess());
			core.MoveTo(width, height);
			// A property-changed event is raised only for each argument that is nonzero, using the
			// same keys that SetZOrder and SetY raise. OnPositionChanged always runs last, even
			// when both arguments are zero.
			if (width != 0)
			{
				this.RaisePropertyChanged(ResourceStrings.Re());
			}
			if (height != 0)
			{
				this.RaisePropertyChanged(ResourceStrings.DV());
			}
			this.OnPositionChanged(width, height);
		}

		public override void Rotate(ImGearPoint Center, ImGearRotationValues RotationCode)
		{
			core.Rotate(Center, RotationCode);
			this.OnRotated(Center, RotationCode);
		}

		public override void Flip(ImGearPoint Center, ImGearFlipModes FlipType)
		{
			core.Flip(Center, FlipType);
			this.OnFlipped(Center, FlipType);
		}

		public override void Scale(double RatioX, double RatioY)
		{
			// The scaled bounds are written back through the public setters, so each changed edge
			// raises its own attribute event. The flag returned by base.TryUndo() decides whether
			// base.TryRedo() is called once they are done. core.Border.A() is rescaled with
			// Mark.ScaleLength only when a border exists.
			bool o = base.TryUndo();
			ImGearRectangle loRect = core.GetBounds();
			loRect = Mark.ScaleRectangle(loRect, RatioX, RatioY);
			this.SetZOrder(loRect.Left);
			this.SetY(loRect.Top);
			this.SetWidth(loRect.Width);
			this.SetHeight(loRect.Height);
			if (this.core.Border != null)
			{
				this.SetOpacity(Mark.ScaleLength(this.core.Border.A(), RatioX, RatioY));
			}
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
			core.Reset();
		}

		internal override void ApplyState(ViewerEventHolder err)
		{
			core.ApplyState(err);
		}
		#endregion
}
