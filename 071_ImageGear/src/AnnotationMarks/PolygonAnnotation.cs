/*
 * Wraps a PolygonData kept in the polygon field and exposes point-list editing and style
 * properties behind access checks. Scalar setters read, compare, write and then call
 * OnAttributeChanged. Point edits instead raise one of three private events: changing from
 * SetPoint, changed from AddPoint, and reshaped from OnPositionChanged(start, count). The fill
 * flag has two modes: when IsLicensed is false it is an alpha value compared against 255,
 * otherwise a separate boolean on the polygon. Scale rewrites every point and the T length through
 * the public setters, between the base TryUndo and TryRedo calls.
 */
namespace AnnotationMarks;

using ImageGear.Core;
using AnnotationCollections;
using AnnotationModels;
using Annotations;
using Annotations.Attributes;
using HistoryActions;
using Palettes;
using Resources;
using System.Collections.ObjectModel;
using AccessFlags = Annotations.Attributes.AccessFlags;

internal class PolygonAnnotation : Mark
{
  /// <summary>
  /// These events are private; handlers attach only through the Add and Remove methods below. Each
  /// On method uses this as sender and does nothing when no handler is attached.
  /// </summary>
  private event CallbackHandler changed;

  private event CallbackHandler changing;

  private event ReferenceChangedHandler reshaped;

  internal PolygonData polygon;

  public void AddChanged(CallbackHandler handler) => changed += handler;

  public void RemoveChanged(CallbackHandler handler) => changed -= handler;

  protected void OnChanged(PointEventArgs args) => changed?.Invoke((object) this, args);

  public void AddChanging(CallbackHandler handler) => changing += handler;

  public void RemoveChanging(CallbackHandler handler) => changing -= handler;

  protected void OnChanging(PointEventArgs args) => changing?.Invoke((object) this, args);

  public void AddReshaped(ReferenceChangedHandler handler) => reshaped += handler;

  public void RemoveReshaped(ReferenceChangedHandler handler) => reshaped -= handler;

  protected void OnReshaped(PayloadEventArgs args) => reshaped?.Invoke((object) this, args);

  [System.Runtime.CompilerServices.SpecialName]
  public override DataFormat State()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.polygon.State();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override ReadOnlyCollection<ImGearPoint> Points()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.polygon.Points();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override object GetValue()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.polygon.GetValue();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override void SetValue(object value)
  {
    this.Validate(AccessFlags.EditAccess());
    if (this.polygon.GetValue() != value)
    {
      object previous = this.GetValue();
      this.polygon.SetValue(value);
      this.OnAttributeChanged(ResourceStrings.rv(), previous, value);
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override bool IsVisible()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.polygon.IsVisible();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override void SetVisible(bool value)
  {
    this.Validate(AccessFlags.EditAccess());
    if (this.polygon.IsVisible() != value)
    {
      bool previous = this.polygon.IsVisible();
      this.polygon.SetVisible(value);
      this.OnAttributeChanged(ResourceStrings.EI(), (object) previous, (object) value);
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override ConversionCode GetKind()
  {
    this.Validate(AccessFlags.ReadAccess());
    return ConversionCode.C;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override ImGearRectangle GetBounds()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.polygon.GetBounds();
  }

  /// <summary>
  /// Only reads: under read access it returns the point at index through polygon.I and changes
  /// nothing.
  /// </summary>
  public ImGearPoint SetZOrder(int index)
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.polygon.I(index);
  }

  public void SetPoint(int index, ImGearPoint point)
  {
    this.Validate(AccessFlags.LayoutAccess());
    // The old point is captured before the write so the event can carry both old and new. The
    // event is raised after the write and even when the point is unchanged.
    var previous = this.polygon.I(index);
    this.polygon.B(index, point);
    this.OnChanging((PointEventArgs) new IndexedPointEventArgs(index, previous, point, this));
  }

  [System.Runtime.CompilerServices.SpecialName]
  internal ImGearPoint[] GetZOrder()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.polygon.GetZOrder();
  }

  /// <summary>
  /// Appends through polygon.d and raises changed with the added point.
  /// </summary>
  public void AddPoint(ImGearPoint point)
  {
    this.Validate(AccessFlags.EditAccess());
    this.polygon.d(point);
    this.OnChanged(new PointEventArgs(point, this));
  }

  public void OnPositionChanged(int start, int count)
  {
    this.Validate(AccessFlags.EditAccess());
    // Copies count points from start before calling the polygon's OnPositionChanged, so the event
    // carries the values read before that call. With start 2 and count 3 it reads indexes 2, 3 and
    // 4; with count 0 the array is empty and reshaped is still raised.
    var removed = new ImGearPoint[count];
    for (int i = 0; i < count; ++i)
    {
      removed[i] = this.polygon.I(i + start);
    }
    this.polygon.OnPositionChanged(start, count);
    this.OnReshaped((PayloadEventArgs) new PointArrayEventArgs(start, removed, this));
  }

  [System.Runtime.CompilerServices.SpecialName]
  internal int GetUserData()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.polygon.GetUserData();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public IImGearRGBQuad GetValueText()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.polygon.s();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetPalette(IImGearRGBQuad color)
  {
    this.Validate(AccessFlags.EditAccess());
    // The colour is read through polygon.s and written through polygon.D.
    if (this.polygon.s() != color)
    {
      var previous = this.polygon.s();
      this.polygon.D(color);
      this.OnAttributeChanged(ResourceStrings.IJ(), (object) previous, (object) color);
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  public int HasHistory()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.polygon.T();
  }

  /// <summary>
  /// Scale treats the value from T as a length, scaling it with ScaleLength before passing it back
  /// here under the Ep key.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public void SetAlpha(int value)
  {
    this.Validate(AccessFlags.EditAccess());
    if (this.polygon.T() != value)
    {
      int previous = this.polygon.T();
      this.polygon.i(value);
      this.OnAttributeChanged(ResourceStrings.Ep(), (object) previous, (object) value);
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  public bool HasFuture()
  {
    this.Validate(AccessFlags.ReadAccess());
    // When unlicensed, the flag is derived from alpha: U() of 255 gives false, and anything below
    // gives true. When licensed, z() is returned directly.
    return !this.IsLicensed() ? this.polygon.U() < 255 : this.polygon.z();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetHasAlpha(bool value)
  {
    this.Validate(AccessFlags.EditAccess());
    if (!this.IsLicensed())
    {
      // True maps to FileHeader.MaxEntries and false to 255. The previous value is rebuilt as U()
      // < 255, so the event carries booleans in both modes.
      var alpha = value ? FileHeader.MaxEntries : 255;
      if (this.polygon.U() != alpha)
      {
        var previous = this.polygon.U() < 255;
        this.polygon.J(alpha);
        this.OnAttributeChanged(ResourceStrings.Vf(), (object) previous, (object) value);
      }
    }
    else if (this.polygon.z() != value)
    {
      var previous = this.polygon.z();
      this.polygon.C(value);
      this.OnAttributeChanged(ResourceStrings.Vf(), (object) previous, (object) value);
    }
  }

  /// <summary>
  /// This declaration hides Mark's TryUndo, which is why Scale calls base.TryUndo.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public bool TryUndo()
  {
    this.Validate(AccessFlags.ReadAccess());
    return this.polygon.u();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetClosed(bool value)
  {
    this.Validate(AccessFlags.EditAccess());
    if (this.polygon.u() != value)
    {
      bool previous = this.polygon.u();
      this.polygon.b(value);
      this.OnAttributeChanged(ResourceStrings.Vr(), (object) previous, (object) value);
    }
  }

  internal PolygonAnnotation(FileHeader header) => this.polygon = new PolygonData(header);

  internal override void FillData(FileHeader header) => this.polygon.FillData(header);

  public PolygonAnnotation(ImGearPoint[] points, IImGearRGBQuad color) => this.polygon = new PolygonData(points, color);

  public PolygonAnnotation(ImGearPoint[] points, IImGearRGBQuad color, int width, bool hasAlpha, bool closed)
  {
    // Alpha drops below 255 only when hasAlpha is set and IsLicensed is false. Licensed instances
    // keep 255 and store hasAlpha through C, matching the two branches of HasFuture.
    var alpha = hasAlpha && !this.IsLicensed() ? FileHeader.MaxEntries : 255;
    this.polygon = new PolygonData(points, color, PaperSize.A, width, alpha, closed);
    if (this.IsLicensed())
    {
      this.polygon.C(hasAlpha);
    }
  }

  internal override object GetValueObject() => this.polygon.GetValueObject();

  internal override void SetKind(ConversionCode kind)
  {
  }

  public override void MoveTo(int x, int y)
  {
    this.Validate(AccessFlags.StyleAccess());
    this.polygon.MoveTo(x, y);
    // A single VO key is raised whatever x and y are, unlike the rectangle-based marks.
    this.RaisePropertyChanged(ResourceStrings.VO());
    // The base prefix is needed because this class declares its own OnPositionChanged(int, int),
    // which would otherwise be chosen and treat x and y as start and count.
    base.OnPositionChanged(x, y);
  }

  public override void Rotate(ImGearPoint center, ImGearRotationValues rotation)
  {
    this.polygon.Rotate(center, rotation);
    base.OnRotated(center, rotation);
  }

  public override void Flip(ImGearPoint center, ImGearFlipModes flip)
  {
    this.polygon.Flip(center, flip);
    base.OnFlipped(center, flip);
  }

  public override void Scale(double scaleX, double scaleY)
  {
    bool undone = base.TryUndo();
    // Each point passes through SetPoint, so changing fires once per point. The bound is re-read
    // from Points().Count on every pass.
    for (int i = 0; i < this.polygon.Points().Count; ++i)
    {
      this.SetPoint(i, Mark.ScalePoint(this.polygon.I(i), scaleX, scaleY));
    }
    this.SetAlpha(Mark.ScaleLength((float) this.polygon.T(), scaleX, scaleY));
    if (undone)
    {
      // This class declares no TryRedo, so this call reaches Mark's.
      this.TryRedo();
    }
    base.OnScaled(scaleX, scaleY);
  }

  internal override void Reset() => this.polygon.Reset();

  internal override void ApplyState(ViewerEventHolder state) => this.polygon.ApplyState(state);
}
