/*
 * Wraps an ImGearARTEllipseXML, held in the ellipse field, as an editable annotation whose
 * position, size, visibility, fill, border, opacity and highlighter flag are read and written
 * through paired accessor methods. Every accessor first calls Validate with a read, style, layout
 * or edit access flag. Most setters then change the XML only when the new value differs, capture
 * the old value first, flag the mark's IToggleSet when InternalData is one, and report the change
 * through OnAttributeChanged. Move, rotate, flip and scale compute a new rectangle and write it
 * back through those same setters, so each coordinate raises its own change. FillData and the
 * FileHeader constructor convert the shape to and from a FileHeader, and Reset and ApplyState
 * carry history text through the mark's UserData.
 */
using System;
using System.ComponentModel;
using ImageGear.ART.XML;
using ImageGear.Core;
using Resources;

namespace AnnotationModels
{
	/// <summary>
	/// The ellipse field is the only field this class declares, and every accessor reads from or
	/// writes to it directly rather than caching values.
	/// </summary>
	internal class BoundedRectangleData : global::HistoryActions.Mark, global::Annotations.Attributes.IColorProperties
	{
		/// <summary>
		///     Gets or sets the lower-left X coordinate of the ellipse bounding rectangle.
		/// </summary>
		/// <returns>A value that represents the lower-left X coordinate.</returns>
		public int GetZOrder()
		{
			// Getters check read access even when another method of this class calls them, so
			// GetBounds and each setter run Validate more than once per call.
			this.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return this.ellipse.Bounds.X;
		}

		public void SetZOrder(int x)
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.StyleAccess());
			// Example: with X at 10, SetZOrder(25) records 10, writes 25 and reports (10, 25). A
			// second SetZOrder(25) finds no difference and raises nothing.
			if (this.ellipse.Bounds.X != x)
			{
				// The old value is read before the assignment so the change event carries both
				// ends; reading it afterwards would report the new value twice.
				int num = this.GetZOrder();
				this.ellipse.Bounds.X = x;
				// InternalData is optional; when it is not an IToggleSet the flag step is skipped
				// and only the attribute change is reported. X and Y call the same toggle member,
				// while width and height call another.
				global::Annotations.Attributes.IToggleSet c = this.ellipse.Mark.InternalData as global::Annotations.Attributes.IToggleSet;
				if (c != null)
				{
					c.a(true);
				}
				this.OnAttributeChanged(ResourceStrings.Re(), num, x);
			}
		}

		/// <summary>
		///     Gets or sets the lower-left Y coordinate of the ellipse bounding rectangle.
		/// </summary>
		/// <returns>A value that represents the lower-left Y coordinate.</returns>
		public int GetUserData()
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return this.ellipse.Bounds.Y;
		}

		public void SetY(int y)
		{
			// Y is checked against the style flag like X, while width and height are checked
			// against the layout flag, so Validate sees a different flag for moving than for
			// resizing.
			this.Validate(global::Annotations.Attributes.AccessFlags.StyleAccess());
			if (this.ellipse.Bounds.Y != y)
			{
				int num = this.GetUserData();
				this.ellipse.Bounds.Y = y;
				global::Annotations.Attributes.IToggleSet c = this.ellipse.Mark.InternalData as global::Annotations.Attributes.IToggleSet;
				if (c != null)
				{
					c.a(true);
				}
				this.OnAttributeChanged(ResourceStrings.DV(), num, y);
			}
		}

		/// <summary>
		///     Gets or sets the width of the ellipse bounding rectangle.
		/// </summary>
		/// <returns>A value that represents the width.</returns>
		public int GetValueText()
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return this.ellipse.Bounds.Width;
		}

		public void SetWidth(int width)
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.LayoutAccess());
			if (this.ellipse.Bounds.Width != width)
			{
				int num = this.GetValueText();
				this.ellipse.Bounds.Width = width;
				global::Annotations.Attributes.IToggleSet c = this.ellipse.Mark.InternalData as global::Annotations.Attributes.IToggleSet;
				if (c != null)
				{
					c.B(true);
				}
				this.OnAttributeChanged(ResourceStrings.Ep(), num, width);
			}
		}

		/// <summary>
		///     Gets or sets the height of the ellipse bounding rectangle.
		/// </summary>
		/// <returns>A value that represents the height.</returns>
		public int HasHistory()
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return this.ellipse.Bounds.Height;
		}

		public void SetHeight(int height)
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.LayoutAccess());
			if (this.ellipse.Bounds.Height != height)
			{
				int num = this.HasHistory();
				this.ellipse.Bounds.Height = height;
				global::Annotations.Attributes.IToggleSet c = this.ellipse.Mark.InternalData as global::Annotations.Attributes.IToggleSet;
				if (c != null)
				{
					c.B(true);
				}
				this.OnAttributeChanged(ResourceStrings.EQ(), num, height);
			}
		}

		/// <summary>
		///     Gets or sets whether the shape is displayed.
		/// </summary>
		/// <returns>
		///     <see langword="true" /> if the shape is displayed; otherwise, <see langword="false" />. The default is
		///     <see langword="true" />.
		/// </returns>
		public override bool IsVisible()
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return this.ellipse.Mark.Visible;
		}

		public override void SetVisible(bool visible)
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.EditAccess());
			if (this.ellipse.Mark.Visible != visible)
			{
				bool num = this.IsVisible();
				this.ellipse.Mark.Visible = visible;
				global::Annotations.Attributes.IToggleSet c = this.ellipse.Mark.InternalData as global::Annotations.Attributes.IToggleSet;
				if (c != null)
				{
					c.A(true);
				}
				this.OnAttributeChanged(ResourceStrings.EI(), num, visible);
			}
		}

		/// <summary>
		///     Gets the type of this annotation.
		/// </summary>
		/// <returns>A value that represents the type of this annotation.</returns>
		public override global::Palettes.ConversionCode GetKind()
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			// The stored integer type is cast straight to ConversionCode with no range check, so
			// an unlisted number comes back as an unnamed enum value.
			return (global::Palettes.ConversionCode)this.ellipse.Mark.Type;
		}

		/// <summary>
		///     Gets the bounding box of the ellipse, which encloses the entire ellipse.
		/// </summary>
		/// <returns>An <see cref="T:ImageGear.Core.ImGearRectangle" /> object to hold the bounding box.</returns>
		public override ImGearRectangle GetBounds()
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			// Built from the four getters, so the rectangle reflects the XML bounds at call time;
			// each getter validates read access again.
			return new ImGearRectangle(this.GetZOrder(), this.GetUserData(), this.GetValueText(), this.HasHistory());
		}

		public override global::Palettes.DataFormat State()
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return global::Palettes.DataFormat.A;
		}

		/// <summary>
		///     Gets or sets whether the shape is a rectangular marker.
		/// </summary>
		/// <returns>
		///     <see langword="true" /> if the shape is a rectangular marker; otherwise, <see langword="false" />. The
		///     default is <see langword="false" />.
		/// </returns>
		public bool GetIsHighlighter()
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return this.ellipse.IsHighlighter;
		}

		public void SetIsHighlighter(bool isHighlighter)
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.EditAccess());
			// Unlike the other setters, a highlighter change touches no IToggleSet member and only
			// raises the attribute change.
			if (this.ellipse.IsHighlighter != isHighlighter)
			{
				bool flag = this.GetIsHighlighter();
				this.ellipse.IsHighlighter = isHighlighter;
				this.OnAttributeChanged(ResourceStrings.VP(), flag, isHighlighter);
			}
		}

		/// <summary>
		///     Gets or sets the color the shape's interior.
		/// </summary>
		/// <returns>An <see cref="T:ImageGear.Core.IImGearRGBQuad" /> that represents the color of the interior.</returns>
		public IImGearRGBQuad GetFillColor()
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return global::Palettes.ArtPageConverter.ToRgbQuad(this.ellipse.FillColor);
		}

		public void SetFillColor(IImGearRGBQuad color)
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.EditAccess());
			// The caller's color is converted to its XML form before the comparison, so the test
			// runs on the stored representation.
			ImGearARTXMLrgb imGearARTXMLrgb = global::Palettes.ArtPageConverter.ToRgbXml(color);
			if (this.ellipse.FillColor != imGearARTXMLrgb)
			{
				IImGearRGBQuad f = this.GetFillColor();
				this.ellipse.FillColor = imGearARTXMLrgb;
				global::Annotations.Attributes.IToggleSet c = this.ellipse.Mark.InternalData as global::Annotations.Attributes.IToggleSet;
				if (c != null)
				{
					c.C(true);
				}
				// The event carries the old color as read back through GetFillColor and the
				// caller's own color object as the new value.
				this.OnAttributeChanged(ResourceStrings.Vi(), f, color);
			}
		}

		/// <summary>
		///     Gets or sets the ellipse border.
		/// </summary>
		/// <returns>An object that represents the border of the ellipse, or <see langword="null" /> if there is none.</returns>
		public global::Annotations.Attributes.LineAnnotation GetBorder()
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			// Each call wraps the stored border line afresh and subscribes this instance to the
			// new wrapper's PropertyChanged and change-handler events, so edits made through a
			// returned wrapper flow back into this mark's notifications. When WrapLine returns
			// null, nothing is subscribed.
			global::Annotations.Attributes.LineAnnotation j = global::Palettes.ArtPageConverter.WrapLine(this.ellipse.Border);
			if (j != null)
			{
				j.PropertyChanged += this.OnBorderPropertyChanged;
				j.AddChangeHandler(new global::AnnotationCollections.GroupChangedHandler(this.OnBorderValueChanged));
			}
			return j;
		}

		public void AddFlipped(global::Annotations.Attributes.LineAnnotation border)
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.EditAccess());
			// Non-null input replaces the border only when its line object differs from the stored
			// one. Null input clears an existing border and does nothing when there is none. Both
			// paths report the old wrapper and the new value under the same attribute name.
			if (border != null)
			{
				if (this.ellipse.Border != border.line)
				{
					// The old border is fetched through GetBorder before replacement. That wrapper
					// keeps its subscriptions, but the line check in the two handlers below drops
					// its later events because its line is no longer the stored border.
					global::Annotations.Attributes.LineAnnotation h = this.GetBorder();
					this.ellipse.Border = border.line;
					global::Annotations.Attributes.IToggleSet c = this.ellipse.Mark.InternalData as global::Annotations.Attributes.IToggleSet;
					if (c != null)
					{
						c.b(true);
					}
					this.OnAttributeChanged(ResourceStrings.Vp(), h, border);
				}
			}
			else if (this.ellipse.Border != null)
			{
				global::Annotations.Attributes.LineAnnotation h2 = this.GetBorder();
				this.ellipse.Border = null;
				global::Annotations.Attributes.IToggleSet c2 = this.ellipse.Mark.InternalData as global::Annotations.Attributes.IToggleSet;
				if (c2 != null)
				{
					c2.b(true);
				}
				this.OnAttributeChanged(ResourceStrings.Vp(), h2, border);
			}
		}

		private void OnBorderPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The sender's line is compared with the current border so that events from wrappers
			// of a replaced border are ignored.
			if (((global::Annotations.Attributes.LineAnnotation)sender).line == this.ellipse.Border)
			{
				global::Annotations.Attributes.IToggleSet c = this.ellipse.Mark.InternalData as global::Annotations.Attributes.IToggleSet;
				if (c != null)
				{
					c.b(true);
				}
				// Plain property changes are re-raised under the border attribute name, without
				// old and new values.
				this.RaisePropertyChanged(ResourceStrings.Vp());
			}
		}

		private void OnBorderValueChanged(object sender, global::AnnotationCollections.PropertyChangeArgs e)
		{
			if (((global::Annotations.Attributes.LineAnnotation)sender).line == this.ellipse.Border)
			{
				global::Annotations.Attributes.IToggleSet c = this.ellipse.Mark.InternalData as global::Annotations.Attributes.IToggleSet;
				if (c != null)
				{
					c.b(true);
				}
				// Value changes are forwarded under the prefix from ResourceStrings.VQ joined to
				// the border's own property name, with the handler's Key and Value as the old and
				// new values.
				this.OnAttributeChanged(ResourceStrings.VQ() + e.PropertyName, e.Key, e.Value);
			}
		}

		/// <summary>
		///     Gets or sets the number that represents the shape's opacity.
		/// </summary>
		/// <returns>
		///     A <see cref="T:System.Int32" /> value that represents the opacity
		///     level of the highlighter.
		/// </returns>
		public int GetOpacity()
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return this.ellipse.Opacity;
		}

		public void SetOpacity(int opacity)
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.EditAccess());
			// Opacity is stored as given with no range check here; FillData later compares it
			// against 255.
			if (this.ellipse.Opacity != opacity)
			{
				int num = this.GetOpacity();
				this.ellipse.Opacity = opacity;
				global::Annotations.Attributes.IToggleSet c = this.ellipse.Mark.InternalData as global::Annotations.Attributes.IToggleSet;
				if (c != null)
				{
					c.c(true);
				}
				this.OnAttributeChanged(ResourceStrings.lZ(), num, opacity);
			}
		}

		// IColorProperties reads and sets the mark through the accessor methods above; its border shading is the
		// highlighter flag.
		IImGearRGBQuad global::Annotations.Attributes.IColorProperties.FillColor { get { return GetFillColor(); } set { SetFillColor(value); } }
		/// <summary>
		/// Assigning Border goes through AddFlipped, so assigning null removes the border.
		/// </summary>
		global::Annotations.Attributes.LineAnnotation global::Annotations.Attributes.IColorProperties.Border { get { return GetBorder(); } set { AddFlipped(value); } }
		int global::Annotations.Attributes.IColorProperties.Opacity { get { return GetOpacity(); } set { SetOpacity(value); } }
		bool global::Annotations.Attributes.IColorProperties.BorderShading { get { return GetIsHighlighter(); } set { SetIsHighlighter(value); } }

		internal BoundedRectangleData(ImGearARTEllipseXML ellipseXml) : base(global::Palettes.ConversionCode.p)
		{
			// The caller's XML object is kept as is and replaces the one built by the field
			// initializer, so setters here change that object directly.
			this.ellipse = ellipseXml;
		}

		internal override void FillData(global::AnnotationCollections.FileHeader header)
		{
			// The header always receives the bounds; border and fill fields are written only when
			// present.
			header.Bounds = global::Palettes.ArtPageConverter.ToRectangle(this.ellipse.Bounds);
			if (this.GetBorder() != null)
			{
				header.Palette = new ImGearRGBQuad(this.GetBorder().Color);
				header.ValueC = this.GetBorder().Width;
				header.ValueD = (int)this.GetBorder().Style;
			}
			// When both a border and a fill exist, the fill color is written to Palette last and
			// is the one the header keeps, while ValueC and ValueD still describe the border.
			if (this.GetFillColor() != null)
			{
				header.Palette = new ImGearRGBQuad(this.GetFillColor());
			}
			// ValueA depends on IsLicensed. Unlicensed, it becomes 1 when opacity is below 255 and
			// is otherwise left as it was; licensed, it holds the highlighter flag as 1 or 0.
			// Example: unlicensed with opacity 128 gives ValueA 1, while 255 leaves it untouched.
			if (!this.IsLicensed())
			{
				if (this.GetOpacity() < 255)
				{
					header.ValueA = 1;
					return;
				}
			}
			else
			{
				header.ValueA = (this.GetIsHighlighter() ? 1 : 0);
			}
		}

		internal BoundedRectangleData(global::AnnotationCollections.FileHeader header) : base(global::Palettes.ConversionCode.p)
		{
			// The field initializer has already created a fresh ellipse, so this constructor fills
			// it in from the header rather than replacing it.
			this.ellipse.Bounds = global::Palettes.ArtPageConverter.ToRectXml(header.Bounds);
			switch ((global::Palettes.ConversionCode)header.Kind)
			{
			case global::Palettes.ConversionCode.h:
				// SetFillColor runs its access check and raises its attribute change while the
				// object is still being constructed, unlike the direct field writes used for
				// bounds and border.
				this.SetFillColor(header.Palette);
				break;
			case global::Palettes.ConversionCode.I:
				this.ellipse.Border = global::Palettes.ArtPageConverter.CreateLineXmlWithStyle(header.ValueC, header.ValueD, header.Palette);
				break;
			}
			// This mirrors FillData. Licensed, ValueA becomes the highlighter flag; unlicensed, a
			// non-zero ValueA sets opacity to FileHeader.MaxEntries. The original opacity number
			// is therefore not restored, only the fact that FillData found it below 255.
			if (this.IsLicensed())
			{
				this.SetIsHighlighter(header.ValueA != 0);
				return;
			}
			if (header.ValueA != 0)
			{
				this.SetOpacity(global::AnnotationCollections.FileHeader.MaxEntries);
			}
		}

		public BoundedRectangleData(IImGearRectangle bounds, IImGearRGBQuad fillColor) : base(global::Palettes.ConversionCode.p)
		{
			// The public constructors write the XML fields directly and bypass the setters, so
			// they raise no change events and run no access checks. This one sets a fill and
			// leaves the border unset.
			this.ellipse.Bounds = global::Palettes.ArtPageConverter.ToRectXml(bounds);
			this.ellipse.FillColor = global::Palettes.ArtPageConverter.ToRgbXml(fillColor);
		}

		public BoundedRectangleData(IImGearRectangle bounds, IImGearRGBQuad borderColor, global::Palettes.PaperSize lineStyle, int borderWidth) : base(global::Palettes.ConversionCode.p)
		{
			this.ellipse.Bounds = global::Palettes.ArtPageConverter.ToRectXml(bounds);
			// This is the border-only variant: no fill color is set, and the line style enum is
			// passed as its integer.
			this.ellipse.Border = global::Palettes.ArtPageConverter.CreateLineXmlWithStyle(borderWidth, (int)lineStyle, borderColor);
		}

		public BoundedRectangleData(IImGearRectangle bounds, IImGearRGBQuad fillColor, IImGearRGBQuad borderColor, global::Palettes.PaperSize lineStyle, int borderWidth, int opacity) : base(global::Palettes.ConversionCode.p)
		{
			this.ellipse.Bounds = global::Palettes.ArtPageConverter.ToRectXml(bounds);
			this.ellipse.FillColor = global::Palettes.ArtPageConverter.ToRgbXml(fillColor);
			this.ellipse.Border = global::Palettes.ArtPageConverter.CreateLineXmlWithStyle(borderWidth, (int)lineStyle, borderColor);
			// Only this constructor sets opacity; the other two leave whatever value the new XML
			// object carries.
			this.ellipse.Opacity = opacity;
		}

		internal ImGearARTEllipseXML HasFuture()
		{
			// Returns the ellipse field with no conversion; GetValueObject hands out the same
			// object.
			return this.ellipse;
		}

		internal override object GetValueObject()
		{
			return this.HasFuture();
		}

		internal override void SetKind(global::Palettes.ConversionCode kind)
		{
			// Writes the stored type directly, without Validate or a change event, so GetKind
			// returns the new kind at once.
			this.ellipse.Mark.Type = (int)kind;
		}

		public override void MoveTo(int offsetX, int offsetY)
		{
			// The two coordinate setters run between base.HasHistory and base.HasFuture, and
			// OnPositionChanged is raised once after both. Example: with X 10 and Y 20, MoveTo(5,
			// -3) calls SetZOrder(15) and SetY(17), then reports the offset (5, -3).
			this.Validate(global::Annotations.Attributes.AccessFlags.StyleAccess());
			base.HasHistory();
			this.SetZOrder(this.GetZOrder() + offsetX);
			this.SetY(this.GetUserData() + offsetY);
			base.HasFuture();
			this.OnPositionChanged(offsetX, offsetY);
		}

		public override void Rotate(ImGearPoint point, ImGearRotationValues rotation)
		{
			// The current bounds are converted, transformed by Mark.RotateRectangle about the
			// given point, and written back field by field through the setters in X, Y, width,
			// height order. The only access checks are those the setters run.
			ImGearRectangle rect = global::Palettes.ArtPageConverter.ToRectangle(this.ellipse.Bounds);
			rect = global::HistoryActions.Mark.RotateRectangle(point, rect, rotation);
			base.HasHistory();
			this.SetZOrder(rect.Left);
			this.SetY(rect.Top);
			this.SetWidth(rect.Width);
			this.SetHeight(rect.Height);
			base.HasFuture();
			this.OnRotated(point, rotation);
		}

		public override void Flip(ImGearPoint point, ImGearFlipModes flipMode)
		{
			ImGearRectangle rect = global::Palettes.ArtPageConverter.ToRectangle(this.ellipse.Bounds);
			// Same sequence as Rotate but with Mark.FlipRectangle, so each changed field raises
			// its own attribute event inside the HasHistory and HasFuture bracket.
			rect = global::HistoryActions.Mark.FlipRectangle(point, rect, flipMode);
			base.HasHistory();
			this.SetZOrder(rect.Left);
			this.SetY(rect.Top);
			this.SetWidth(rect.Width);
			this.SetHeight(rect.Height);
			base.HasFuture();
			this.OnFlipped(point, flipMode);
		}

		public override void Scale(double dblX, double dblY)
		{
			// Scale brackets its setter calls differently from the other transforms. The flag
			// returned by base.TryUndo decides whether TryRedo runs once the bounds and border are
			// updated, and no HasHistory or HasFuture call is made.
			bool invalid = base.TryUndo();
			ImGearRectangle scaled = global::Palettes.ArtPageConverter.ToRectangle(this.ellipse.Bounds);
			scaled = global::HistoryActions.Mark.ScaleRectangle(scaled, dblX, dblY);
			this.SetZOrder(scaled.Left);
			this.SetY(scaled.Top);
			this.SetWidth(scaled.Width);
			this.SetHeight(scaled.Height);
			if (this.ellipse.Border != null)
			{
				// The border width is rescaled from its stored value with Mark.ScaleLength and
				// written through a new GetBorder wrapper, so any change event that wrapper raises
				// is forwarded by the handlers GetBorder subscribed.
				this.GetBorder().Width = global::HistoryActions.Mark.ScaleLength((float)this.ellipse.Border.Width, dblX, dblY);
			}
			if (invalid)
			{
				this.TryRedo();
			}
			base.OnScaled(dblX, dblY);
		}

		internal override void Reset()
		{
			if (this.ellipse != null && this.ellipse.Mark != null)
			{
				// The base's GetValueText result is stored in the mark's UserData before
				// SaveUserData runs, so the saved mark carries it. A missing ellipse or mark skips
				// both steps.
				this.ellipse.Mark.UserData = base.GetValueText();
				this.SaveUserData(this.ellipse.Mark);
			}
		}

		internal override void ApplyState(global::AnnotationCollections.ViewerEventHolder holder)
		{
			// dit is cleared on every call, even when there is no saved text. When text exists, it
			// is applied with SetValueFromText before LoadUserData reads the mark.
			this.dit = null;
			if (this.ellipse != null && this.ellipse.Mark != null && this.ellipse.Mark.UserData != null && this.ellipse.Mark.UserData.Length > 0)
			{
				this.SetValueFromText(this.ellipse.Mark.UserData);
				this.LoadUserData(this.ellipse.Mark);
			}
		}

		/// <summary>
		/// The initializer runs before any constructor body, so the header and bounds constructors
		/// write into a fresh ellipse, while the XML constructor replaces it.
		/// </summary>
		private ImGearARTEllipseXML ellipse = global::Palettes.ArtPageConverter.CreateEllipseXml();
	}
}
