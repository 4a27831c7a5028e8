/*
 * Wraps a RectangleShape kept in the rectangle field and exposes its properties through
 * access-checked getters and setters. Each getter calls Validate with ReadAccess and forwards to
 * the shape. Each setter calls Validate with an edit, style or layout flag and compares the new
 * value with the current one. Only when they differ does it write the shape and call
 * OnAttributeChanged with a resource key, the previous value and the new one. MoveTo, Rotate, Flip
 * and Scale forward to the shape and then raise the matching Mark notifications, and every
 * construction path sets IsHighlighter when IsLicensed is true.
 */
namespace AnnotationMarks;

using ImageGear.Core;
using AnnotationCollections;
using Annotations.Attributes;
using HistoryActions;
using Palettes;
using Resources;
using AccessFlags = Annotations.Attributes.AccessFlags;

internal class HighlighterAnnotation : Mark
{
  /// <summary>
  /// Every member reads or writes through this shape, so a constructor must assign it before any
  /// other call, including FillData.
  /// </summary>
  internal RectangleShape rectangle;

  [System.Runtime.CompilerServices.SpecialName]
  public override DataFormat State()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.rectangle.State();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override object GetValue()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.rectangle.GetValue();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override void SetValue(object value)
  {
    this.Validate(AccessFlags.EditAccess());
    // For object operands != compares references, so an equal but distinct object still counts as
    // a change and is reported.
    if (this.rectangle.GetValue() != value)
    {
      // The previous value is read through this.GetValue, which validates read access again,
      // before the shape is overwritten.
      object previous = this.GetValue();
      this.rectangle.SetValue(value);
      this.OnAttributeChanged(ResourceStrings.rv(), previous, value);
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  public int GetZOrder()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.rectangle.GetZOrder();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetZOrder(int value)
  {
    // Needs StyleAccess rather than EditAccess, and reports under the same Re key that MoveTo
    // raises for a nonzero x.
    this.Validate(AccessFlags.StyleAccess());
    if (this.rectangle.GetZOrder() != value)
    {
      int previous = this.rectangle.GetZOrder();
      this.rectangle.SetZOrder(value);
      this.OnAttributeChanged(ResourceStrings.Re(), (object) previous, (object) value);
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  public int GetUserData()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.rectangle.GetUserData();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetTop(int value)
  {
    this.Validate(AccessFlags.StyleAccess());
    // The current value comes from the shape's GetUserData while the new one goes to Top; the
    // change uses the DV key that MoveTo raises for a nonzero y.
    if (this.rectangle.GetUserData() != value)
    {
      int previous = this.rectangle.GetUserData();
      this.rectangle.Top = value;
      this.OnAttributeChanged(ResourceStrings.DV(), (object) previous, (object) value);
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  public int GetValueText()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.rectangle.GetValueText();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetWidth(int value)
  {
    // Width changes need LayoutAccess; the current value is read through the shape's GetValueText.
    this.Validate(AccessFlags.LayoutAccess());
    if (this.rectangle.GetValueText() != value)
    {
      int previous = this.rectangle.GetValueText();
      this.rectangle.Width = value;
      this.OnAttributeChanged(ResourceStrings.Ep(), (object) previous, (object) value);
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  public int HasHistory()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.rectangle.HasHistory();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetHeight(int value)
  {
    this.Validate(AccessFlags.LayoutAccess());
    // The current value is read through the shape's HasHistory before Height is written.
    if (this.rectangle.HasHistory() != value)
    {
      int previous = this.rectangle.HasHistory();
      this.rectangle.Height = value;
      this.OnAttributeChanged(ResourceStrings.EQ(), (object) previous, (object) value);
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override bool IsVisible()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.rectangle.IsVisible();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override void SetVisible(bool value)
  {
    this.Validate(AccessFlags.EditAccess());
    if (this.rectangle.IsVisible() != value)
    {
      bool previous = this.rectangle.IsVisible();
      this.rectangle.SetVisible(value);
      this.OnAttributeChanged(ResourceStrings.EI(), (object) previous, (object) value);
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override ConversionCode GetKind()
  {
    this.Validate(AccessFlags.ReadAccess());
    // The kind is fixed, and SetKind below ignores its argument, so this never changes.
    return ConversionCode.m;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override ImGearRectangle GetBounds()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.rectangle.GetBounds();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public IImGearRGBQuad HasFuture()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.rectangle.FillColor;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetPalette(IImGearRGBQuad color)
  {
    this.Validate(AccessFlags.EditAccess());
    // Interface operands compare by reference here, so a new but equal colour object still raises
    // the change.
    if (this.rectangle.FillColor != color)
    {
      IImGearRGBQuad previous = this.rectangle.FillColor;
      this.rectangle.FillColor = color;
      this.OnAttributeChanged(ResourceStrings.Vi(), (object) previous, (object) color);
    }
  }

  /// <summary>
  /// The header constructor and FillData both set IsHighlighter only when IsLicensed is true, so
  /// refilling from a header repeats that step.
  /// </summary>
  internal HighlighterAnnotation(FileHeader header)
  {
    this.rectangle = new RectangleShape(header);
    if (this.IsLicensed())
    {
      this.rectangle.IsHighlighter = true;
    }
  }

  internal override void FillData(FileHeader header)
  {
    this.rectangle.FillData(header);
    if (this.IsLicensed())
    {
      this.rectangle.IsHighlighter = true;
    }
  }

  public HighlighterAnnotation(IImGearRectangle bounds, IImGearRGBQuad color)
  {
    this.rectangle = new RectangleShape(bounds, color);
    // Only this public constructor assigns Opacity, using FileHeader.MaxEntries.
    this.rectangle.Opacity = FileHeader.MaxEntries;
    if (this.IsLicensed())
    {
      this.rectangle.IsHighlighter = true;
    }
  }

  internal override object GetValueObject() => this.rectangle.GetValueObject();

  internal override void SetKind(ConversionCode kind)
  {
  }

  public override void MoveTo(int x, int y)
  {
    this.Validate(AccessFlags.StyleAccess());
    this.rectangle.MoveTo(x, y);
    // A call of (0, 5) raises only DV; (3, 0) raises only Re. OnPositionChanged runs in every
    // case.
    if (x != 0)
    {
      this.RaisePropertyChanged(ResourceStrings.Re());
    }
    if (y != 0)
    {
      this.RaisePropertyChanged(ResourceStrings.DV());
    }
    this.OnPositionChanged(x, y);
  }

  public override void Rotate(ImGearPoint center, ImGearRotationValues rotation)
  {
    this.rectangle.Rotate(center, rotation);
    this.OnRotated(center, rotation);
  }

  public override void Flip(ImGearPoint center, ImGearFlipModes flip)
  {
    this.rectangle.Flip(center, flip);
    this.OnFlipped(center, flip);
  }

  /// <summary>
  /// The scaled Left goes through SetZOrder, then Top, Width and Height through their own setters,
  /// so each validates and raises a change only if its value differs.
  /// </summary>
  public override void Scale(double scaleX, double scaleY)
  {
    // This class declares no TryUndo or TryRedo, so both calls reach Mark; TryRedo runs only if
    // TryUndo returned true.
    bool undone = this.TryUndo();
    var bounds = this.rectangle.GetBounds();
    bounds = Mark.ScaleRectangle(bounds, scaleX, scaleY);
    this.SetZOrder(bounds.Left);
    this.SetTop(bounds.Top);
    this.SetWidth(bounds.Width);
    this.SetHeight(bounds.Height);
    if (undone)
    {
      this.TryRedo();
    }
    this.OnScaled(scaleX, scaleY);
  }

  internal override void Reset() => this.rectangle.Reset();

  internal override void ApplyState(ViewerEventHolder state) => this.rectangle.ApplyState(state);
}
