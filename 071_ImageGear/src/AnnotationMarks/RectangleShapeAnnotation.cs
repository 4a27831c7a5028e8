/*
 * Wraps a BoundedRectangleData kept in the bounded field. It exposes position and size,
 * visibility, a colour and an integer held by the object e() returns, and a fill flag. Setters
 * validate, compare with the current value, write, and then call OnAttributeChanged with a
 * resource key, the previous value and the new one. The fill flag is an alpha value compared
 * against 255 when IsLicensed is false and a separate boolean otherwise. Scale writes the scaled
 * bounds and the e() integer back through the public setters, between the base TryUndo and TryRedo
 * calls.
 */
namespace AnnotationMarks;

using ImageGear.Core;
using AnnotationCollections;
using AnnotationModels;
using Annotations.Attributes;
using HistoryActions;
using Palettes;
using Resources;
using AccessFlags = Annotations.Attributes.AccessFlags;

internal class RectangleShapeAnnotation : Mark
{
  /// <summary>
  /// Every member reads or writes through this object, and each constructor assigns it.
  /// </summary>
  internal BoundedRectangleData bounded;

  [System.Runtime.CompilerServices.SpecialName]
  public override DataFormat State()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.bounded.State();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public int GetZOrder()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.bounded.GetZOrder();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetZOrder(int value)
  {
    // Needs StyleAccess and reports under the Re key, which MoveTo also raises for a nonzero x.
    this.Validate(AccessFlags.StyleAccess());
    if (this.bounded.GetZOrder() != value)
    {
      int previous = this.bounded.GetZOrder();
      this.bounded.SetZOrder(value);
      this.OnAttributeChanged(ResourceStrings.Re(), (object) previous, (object) value);
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  public int GetUserData()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.bounded.GetUserData();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetTop(int value)
  {
    this.Validate(AccessFlags.StyleAccess());
    // The current value is read through GetUserData and the new one written with aF, under the DV
    // key.
    if (this.bounded.GetUserData() != value)
    {
      int previous = this.bounded.GetUserData();
      this.bounded.aF(value);
      this.OnAttributeChanged(ResourceStrings.DV(), (object) previous, (object) value);
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  public int GetValueText()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.bounded.GetValueText();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetWidth(int value)
  {
    this.Validate(AccessFlags.LayoutAccess());
    // Width and height need LayoutAccess; width is read through GetValueText and written with af.
    if (this.bounded.GetValueText() != value)
    {
      int previous = this.bounded.GetValueText();
      this.bounded.af(value);
      this.OnAttributeChanged(ResourceStrings.Ep(), (object) previous, (object) value);
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  public int HasHistory()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.bounded.HasHistory();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetHeight(int value)
  {
    this.Validate(AccessFlags.LayoutAccess());
    // Height is read through HasHistory and written with aG.
    if (this.bounded.HasHistory() != value)
    {
      int previous = this.bounded.HasHistory();
      this.bounded.aG(value);
      this.OnAttributeChanged(ResourceStrings.EQ(), (object) previous, (object) value);
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override bool IsVisible()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.bounded.IsVisible();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override void SetVisible(bool value)
  {
    this.Validate(AccessFlags.EditAccess());
    if (this.bounded.IsVisible() != value)
    {
      bool previous = this.bounded.IsVisible();
      this.bounded.SetVisible(value);
      this.OnAttributeChanged(ResourceStrings.EI(), (object) previous, (object) value);
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override ConversionCode GetKind()
  {
    this.Validate(AccessFlags.ReadAccess());
    return ConversionCode.I;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override ImGearRectangle GetBounds()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.bounded.GetBounds();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public IImGearRGBQuad HasFuture()
  {
    this.Validate(AccessFlags.ReadAccess());
    // e() is called on every access rather than cached, so each read reflects whatever object
    // bounded currently returns.
    return this.bounded.e().B();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetPalette(IImGearRGBQuad color)
  {
    this.Validate(AccessFlags.EditAccess());
    if (this.bounded.e().B() != color)
    {
      IImGearRGBQuad previous = this.bounded.e().B();
      this.bounded.e().A(color);
      this.OnAttributeChanged(ResourceStrings.VS(), (object) previous, (object) color);
    }
  }

  /// <summary>
  /// This declaration hides Mark's TryUndo, so Scale must call base.TryUndo to reach the undo
  /// logic.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public int TryUndo()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.bounded.e().A();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetOpacity(int value)
  {
    this.Validate(AccessFlags.EditAccess());
    // Reads and writes the integer on the e() object, reporting under the Vs key.
    if (this.bounded.e().A() != value)
    {
      int previous = this.bounded.e().A();
      this.bounded.e().A(value);
      this.OnAttributeChanged(ResourceStrings.Vs(), (object) previous, (object) value);
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override object GetValue()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.bounded.GetValue();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override void SetValue(object value)
  {
    this.Validate(AccessFlags.EditAccess());
    if (this.bounded.GetValue() != value)
    {
      object previous = this.GetValue();
      this.bounded.SetValue(value);
      this.OnAttributeChanged(ResourceStrings.rv(), previous, value);
    }
  }

  /// <summary>
  /// This hides Mark's TryRedo. The result is true when unlicensed and F() is below 255, or when
  /// licensed and f() is true.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public bool TryRedo()
  {
    this.Validate(AccessFlags.ReadAccess());
    return !this.IsLicensed() ? this.bounded.F() < 255 : this.bounded.f();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetFilled(bool value)
  {
    this.Validate(AccessFlags.EditAccess());
    if (!this.IsLicensed())
    {
      // True maps to FileHeader.MaxEntries and false to 255. The previous value is rebuilt as F()
      // < 255, so the event carries booleans in both modes.
      var alpha = value ? FileHeader.MaxEntries : 255;
      if (this.bounded.F() != alpha)
      {
        var previous = this.bounded.F() < 255;
        this.bounded.b(alpha);
        this.OnAttributeChanged(ResourceStrings.Vf(), (object) previous, (object) value);
      }
    }
    else if (this.bounded.f() != value)
    {
      var previous = this.bounded.f();
      this.bounded.A(value);
      this.OnAttributeChanged(ResourceStrings.Vf(), (object) previous, (object) value);
    }
  }

  internal RectangleShapeAnnotation(FileHeader header) => this.bounded = new BoundedRectangleData(header);

  internal override void FillData(FileHeader header) => this.bounded.FillData(header);

  /// <summary>
  /// This constructor passes a width of 1 and leaves the alpha and fill flag to
  /// BoundedRectangleData.
  /// </summary>
  public RectangleShapeAnnotation(IImGearRectangle bounds, IImGearRGBQuad color) => this.bounded = new BoundedRectangleData(bounds, color, PaperSize.A, 1);

  public RectangleShapeAnnotation(IImGearRectangle bounds, IImGearRGBQuad color, int width, bool filled)
  {
    this.bounded = new BoundedRectangleData(bounds, color, PaperSize.A, width);
    // Alpha is FileHeader.MaxEntries only when filled is true and IsLicensed is false, otherwise
    // 255. Licensed instances store filled through A instead.
    this.bounded.b(filled && !this.IsLicensed() ? FileHeader.MaxEntries : 255);
    if (this.IsLicensed())
    {
      this.bounded.A(filled);
    }
  }

  internal override object GetValueObject() => this.bounded.GetValueObject();

  internal override void SetKind(ConversionCode kind)
  {
  }

  public override void MoveTo(int x, int y)
  {
    this.Validate(AccessFlags.StyleAccess());
    this.bounded.MoveTo(x, y);
    // A call of (0, 5) raises only DV and (3, 0) only Re. OnPositionChanged runs in every case.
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
    this.bounded.Rotate(center, rotation);
    this.OnRotated(center, rotation);
  }

  public override void Flip(ImGearPoint center, ImGearFlipModes flip)
  {
    this.bounded.Flip(center, flip);
    this.OnFlipped(center, flip);
  }

  public override void Scale(double scaleX, double scaleY)
  {
    bool undone = base.TryUndo();
    var bounds = this.bounded.GetBounds();
    bounds = Mark.ScaleRectangle(bounds, scaleX, scaleY);
    // The scaled Left goes through SetZOrder, so each coordinate is validated and reported only if
    // it changes.
    this.SetZOrder(bounds.Left);
    this.SetTop(bounds.Top);
    this.SetWidth(bounds.Width);
    this.SetHeight(bounds.Height);
    // The e() integer is scaled with ScaleLength and written through SetOpacity only when e()
    // returns a non-null object.
    if (this.bounded.e() != null)
    {
      this.SetOpacity(Mark.ScaleLength((float) this.bounded.e().A(), scaleX, scaleY));
    }
    if (undone)
    {
      // The base call is required because this class's TryRedo is a read-only flag getter; it runs
      // only when base.TryUndo returned true.
      base.TryRedo();
    }
    this.OnScaled(scaleX, scaleY);
  }

  internal override void Reset() => this.bounded.Reset();

  internal override void ApplyState(ViewerEventHolder state) => this.bounded.ApplyState(state);
}
