/*
 * Wraps a TextShape held in innerShape and presents it as a mark of the fixed kind
 * ConversionCode.o. Each getter validates read access and forwards to the inner shape. Each setter
 * validates, compares with the inner value, writes it through, and then raises its own attribute
 * change on this wrapper under the same keys the other marks use. Handlers attached to the callout
 * view model relay its changes as events of this wrapper, but only while that callout matches the
 * inner shape's current one. Serialization, rotation, flipping, reset and state restore are
 * delegated to the inner shape, while MoveTo and Scale add their own notifications.
 */
using System.ComponentModel;
using System.Text;
using AnnotationCollections;
using Annotations.Attributes;
using AnnotationMarks;
using HistoryActions;
using ImageGear.Core;
using Palettes;
using Resources;
using AccessFlags = Annotations.Attributes.AccessFlags;

namespace AnnotationModels
{
	internal class StyledShape : Mark
	{
		/// <summary>
		/// All of this mark's state lives in this object; the wrapper keeps no separate copy of
		/// bounds, text or font.
		/// </summary>
		internal TextShape innerShape;

		[System.Runtime.CompilerServices.SpecialName]
		public override DataFormat State()
		{
			this.Validate(AccessFlags.ReadAccess());
			// The format is taken from the inner shape, not fixed as it is in AudioMark and
			// ButtonMark.
			return innerShape.State();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override object GetValue()
		{
			this.Validate(AccessFlags.ReadAccess());
			return innerShape.GetValue();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override void SetValue(object value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (innerShape.GetValue() != value)
			{
				// The old value is read before the write so that the event carries both. The write
				// goes through the inner shape's Mark base type.
				object oldValue = GetValue();
				((Mark)innerShape).SetValue(value);
				this.OnAttributeChanged(ResourceStrings.rv(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override bool IsVisible()
		{
			this.Validate(AccessFlags.ReadAccess());
			return innerShape.IsVisible();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override void SetVisible(bool value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (innerShape.IsVisible() != value)
			{
				bool oldValue = innerShape.IsVisible();
				innerShape.SetVisible(value);
				this.OnAttributeChanged(ResourceStrings.EI(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override ConversionCode GetKind()
		{
			this.Validate(AccessFlags.ReadAccess());
			// Returns a fixed kind whatever the inner shape holds, and SetKind below leaves it
			// unchanged.
			return ConversionCode.o;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetZOrder()
		{
			this.Validate(AccessFlags.ReadAccess());
			return innerShape.Text;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void RaisePropertyChanged(string value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (innerShape.Text != value)
			{
				string oldValue = innerShape.Text;
				innerShape.Text = value;
				this.OnAttributeChanged(ResourceStrings.nB(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public IImGearRGBQuad GetUserData()
		{
			this.Validate(AccessFlags.ReadAccess());
			return innerShape.TextColor;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetFillColor(IImGearRGBQuad value)
		{
			this.Validate(AccessFlags.EditAccess());

			if (innerShape.TextColor != value)
			{
				IImGearRGBQuad oldValue = innerShape.TextColor;
				// Writes the inner shape's TextColor and reports under the VJ key, the same key
				// ButtonMark uses for its text color.
				innerShape.TextColor = value;
				this.OnAttributeChanged(ResourceStrings.VJ(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetValueText()
		{
			this.Validate(AccessFlags.ReadAccess());
			// Forwards to the inner shape's GetUserData. The coordinate and size accessors below
			// each pair a TextShape getter with a TextShape setter and report under the Re, DV, Ep
			// and EQ keys.
			return innerShape.GetUserData();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetZOrder(int value)
		{
			this.Validate(AccessFlags.StyleAccess());
			if (innerShape.GetUserData() != value)
			{
				int oldValue = innerShape.GetUserData();
				innerShape.SetZOrder(value);
				this.OnAttributeChanged(ResourceStrings.Re(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int HasHistory()
		{
			this.Validate(AccessFlags.ReadAccess());
			return innerShape.GetValueText();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetTop(int value)
		{
			this.Validate(AccessFlags.StyleAccess());
			if (innerShape.GetValueText() != value)
			{
				int oldValue = innerShape.GetValueText();
				innerShape.Top(value);
				this.OnAttributeChanged(ResourceStrings.DV(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int HasFuture()
		{
			this.Validate(AccessFlags.ReadAccess());
			return innerShape.HasHistory();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetWidth(int value)
		{
			this.Validate(AccessFlags.LayoutAccess());
			if (innerShape.HasHistory() != value)
			{
				int oldValue = innerShape.HasHistory();
				innerShape.Width(value);
				this.OnAttributeChanged(ResourceStrings.Ep(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int TryUndo()
		{
			this.Validate(AccessFlags.ReadAccess());
			return innerShape.HasFuture();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetHeight(int value)
		{
			this.Validate(AccessFlags.LayoutAccess());
			if (innerShape.HasFuture() != value)
			{
				int oldValue = innerShape.HasFuture();
				innerShape.Height(value);
				this.OnAttributeChanged(ResourceStrings.EQ(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override ImGearRectangle GetBounds()
		{
			this.Validate(AccessFlags.ReadAccess());
			return innerShape.GetBounds();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override ImGearRectangle GetDisplayBounds()
		{
			this.Validate(AccessFlags.ReadAccess());
			return innerShape.GetDisplayBounds();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string TryRedo()
		{
			this.Validate(AccessFlags.ReadAccess());
			return innerShape.FontName;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetValueFromText(string value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (innerShape.FontName != value)
			{
				string oldValue = innerShape.FontName;
				innerShape.FontName = value;
				this.OnAttributeChanged(ResourceStrings.Vj(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public float GetContext()
		{
			this.Validate(AccessFlags.ReadAccess());
			return innerShape.FontSize;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetFontSize(float value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (innerShape.FontSize != value)
			{
				float oldValue = innerShape.FontSize;
				innerShape.FontSize = value;
				this.OnAttributeChanged(ResourceStrings.VK(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Capabilities IsLicensed()
		{
			this.Validate(AccessFlags.ReadAccess());
			return innerShape.FontStyle;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetFontStyle(Capabilities value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (innerShape.FontStyle != value)
			{
				Capabilities oldValue = innerShape.FontStyle;
				innerShape.FontStyle = value;
				this.OnAttributeChanged(ResourceStrings.Vk(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool GetData()
		{
			this.Validate(AccessFlags.ReadAccess());
			return innerShape.FontDisablePpm;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetFontDisablePPM(bool value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (innerShape.FontDisablePpm != value)
			{
				bool oldValue = innerShape.FontDisablePpm;
				innerShape.FontDisablePpm = value;
				this.OnAttributeChanged(ResourceStrings.VL(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public CalloutViewModel GetCategory()
		{
			this.Validate(AccessFlags.ReadAccess());
			// Before returning, attaches OnCalloutPropertyChanged to PropertyChanged and
			// OnCalloutChanged through AddChanged. This happens on every call with a non-null
			// callout, including the calls Scale makes.
			CalloutViewModel callout = innerShape.Callout;

			if (callout != null)
			{
				callout.PropertyChanged += OnCalloutPropertyChanged;
				callout.AddChanged(OnCalloutChanged);
			}

			return callout;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetShapeReference(CalloutViewModel value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (innerShape.Callout != value)
			{
				CalloutViewModel oldValue = innerShape.Callout;
				innerShape.Callout = value;
				this.OnAttributeChanged(ResourceStrings.Vl(), oldValue, value);
			}
		}

		private void OnCalloutPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Compares references of the inner Callout objects, so a view model that
			// SetShapeReference has replaced no longer triggers anything. A match raises a
			// property change under the Vl key.
			if ((object)((CalloutViewModel)sender).Callout == (object)innerShape.Callout.Callout)
			{
				base.RaisePropertyChanged(ResourceStrings.Vl());
			}
		}

		private void OnCalloutChanged(object sender, PropertyChangeArgs e)
		{
			if ((object)((CalloutViewModel)sender).Callout == (object)innerShape.Callout.Callout)
			{
				// The attribute name is ResourceStrings.VM() with e.PropertyName appended, and
				// e.Key and e.Value are passed in the old-value and new-value slots.
				this.OnAttributeChanged(new StringBuilder().Append(ResourceStrings.VM()).Append(e.PropertyName).ToString(), e.Key, e.Value);
			}
		}

		internal StyledShape(FileHeader header)
		{
			// Reading from a header is delegated entirely. FillData below writes back through the
			// same inner shape.
			innerShape = new TextShape(header);
		}

		internal override void FillData(FileHeader header)
		{
			innerShape.FillData(header);
		}

		public StyledShape(IImGearRectangle bounds, string text, IImGearRGBQuad color, CalloutViewModel callout)
		{
			innerShape = new TextShape(bounds, text, color);
			// The callout is set directly, so no attribute change is raised and no handlers are
			// attached until GetCategory is called.
			innerShape.Callout = callout;
		}

		public StyledShape(IImGearRectangle bounds, string text, IImGearRGBQuad color, string fontName, float fontSize, Capabilities fontStyle, CalloutViewModel callout)
		{
			// The remaining TextShape options are passed as literal values, with a null fill
			// color, a null line annotation and a null pin.
			innerShape = new TextShape(bounds, text, color, Direction.A, -1, (IImGearRGBQuad)null, (LineAnnotation)null, false, 255, fontName, fontSize, fontStyle, (PinViewModel)null, callout);
		}

		internal override object GetValueObject()
		{
			return innerShape.GetValueObject();
		}

		/// <summary>
		/// GetKind returns a fixed value, so a requested kind has no effect on this wrapper.
		/// </summary>
		internal override void SetKind(ConversionCode kind)
		{
		}

		public override void MoveTo(int dx, int dy)
		{
			this.Validate(AccessFlags.StyleAccess());
			// The inner shape moves itself. The wrapper then raises a property change only for an
			// axis that moved, so MoveTo(4, 0) raises Re but not DV, followed by
			// OnPositionChanged.
			innerShape.MoveTo(dx, dy);
			if (dx != 0)
			{
				base.RaisePropertyChanged(ResourceStrings.Re());
			}

			if (dy != 0)
			{
				base.RaisePropertyChanged(ResourceStrings.DV());
			}

			this.OnPositionChanged(dx, dy);
		}

		public override void Rotate(ImGearPoint center, ImGearRotationValues rotation)
		{
			// Rotate and Flip do no access check here. They only add the OnRotated or OnFlipped
			// notification after the inner shape has changed.
			innerShape.Rotate(center, rotation);
			this.OnRotated(center, rotation);
		}

		public override void Flip(ImGearPoint center, ImGearFlipModes flip)
		{
			innerShape.Flip(center, flip);
			this.OnFlipped(center, flip);
		}

		public override void Scale(double scaleX, double scaleY)
		{
			// isSelected holds the result of base.TryUndo from before the change, and base.TryRedo
			// runs afterwards only when it was true.
			bool isSelected = base.TryUndo();
			ImGearRectangle rect = innerShape.GetBounds();
			rect = Mark.ScaleRectangle(rect, scaleX, scaleY);
			// The scaled rectangle and font size go through the wrapper's setters, so each changed
			// value is validated and reported on this wrapper.
			SetZOrder(rect.Left);
			SetTop(rect.Top);
			SetWidth(rect.Width);
			SetHeight(rect.Height);
			SetFontSize(Mark.ScaleValue(innerShape.FontSize, scaleX, scaleY));

			// The callout anchor is scaled as a point and its line width as a length, both from
			// the current inner values. Each GetCategory call here also attaches the callout
			// handlers.
			if (GetCategory() != null && innerShape.Callout != null)
			{
				ImGearPoint point = new ImGearPoint(innerShape.Callout.X, innerShape.Callout.Y);
				point = Mark.ScalePoint(point, scaleX, scaleY);
				GetCategory().X = point.X;
				GetCategory().Y = point.Y;

				if (GetCategory().Line != null && innerShape.Callout.Line != null)
				{
					GetCategory().Line.Width = Mark.ScaleLength((float)innerShape.Callout.Line.Width, scaleX, scaleY);
				}
			}

			if (isSelected)
			{
				base.TryRedo();
			}

			this.OnScaled(scaleX, scaleY);
		}

		internal override void Reset()
		{
			// Reset and ApplyState are passed straight to the inner shape, which keeps the user
			// data for this mark.
			innerShape.Reset();
		}

		internal override void ApplyState(ViewerEventHolder holder)
		{
			innerShape.ApplyState(holder);
		}
	}
}
