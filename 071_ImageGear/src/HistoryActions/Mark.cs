/*
 * Holds the state shared by every annotation mark: z-order, a value object, user-data strings, a
 * style record, an owning group and an optional access validator. Guarded reads and edits go
 * through Validate, and changes are reported to subscribed handlers. Static factories build
 * concrete marks from XML records, and ConvertKind and GetUnderlying wrap and unwrap marks for the
 * same eighteen kinds. Static helpers rotate, flip and scale points, rectangles, lengths and
 * orientations in integer coordinates. Clone writes a mark through the XML serializer, reads it
 * back, then re-wraps the copy and copies its value and style.
 */
using AnnotationCollections;
using AnnotationModels;
using Annotations;
using Annotations.Attributes;
using AnnotationMarks;
using ImageGear.ART.XML;
using ImageGear.Core;
using Palettes;
using Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using AccessFlags = Annotations.Attributes.AccessFlags;

namespace HistoryActions
{
  /// <summary>
  /// Derived classes supply kind, bounds, visibility, movement and reset logic. The base keeps the
  /// shared state and the access checks that most public getters run first.
  /// </summary>
  internal abstract class Mark : PointSource, ICloneable, INotifyPropertyChanged
  {
    /// <summary>
    /// When null, Validate allows every access. Otherwise each guarded read or edit asks it and
    /// throws if it refuses.
    /// </summary>
    private GuardedNode validator;
    /// <summary>
    /// Owning group. The history helpers below return false while it is null.
    /// </summary>
    private AnnotationGroup context;
    /// <summary>
    /// Stays -1 until SetZOrder assigns a position.
    /// </summary>
    private int zOrder = -1;
    /// <summary>
    /// Copied once from a static flag when the instance is created, so later changes to that flag
    /// do not reach this mark.
    /// </summary>
    private bool licensed = ImageCodec.ForceOverwrite;
    private PropertyChangedEventHandler propertyChanged;
    private GroupChangedHandler attributeChanged;
    private ItemChangedHandler positionChanged;
    private IndexChangedHandler rotated;
    private KeyChangedHandler flipped;
    private ValueChangedHandler scaled;
    /// <summary>
    /// LoadUserData replaces this dictionary as a whole, so a reference handed out earlier by
    /// GetUserData stops tracking the mark after a load.
    /// </summary>
    internal Dictionary<string, string> userData = new Dictionary<string, string>();
    internal ShapeMeasure measure;
    /// <summary>
    /// Not guarded by Validate. Clone copies it through the record's own Clone.
    /// </summary>
    private CloneableRecord style;
    /// <summary>
    /// Written by SetValue, which raises change events, and by SetValueFromText, which does not.
    /// </summary>
    internal object markValue;
    internal const int ResizeHandleCount = 4;
    internal const int HandleCount = 4;

    internal abstract void Reset();

    public int GetZOrder() => this.zOrder;

    internal void SetZOrder(int zOrder) => this.zOrder = zOrder;

    internal abstract void ApplyState(ViewerEventHolder state);

    public abstract ConversionCode GetKind();

    public abstract void MoveTo(int x, int y);

    public abstract bool IsVisible();

    public abstract void SetVisible(bool visible);

    public abstract ImGearRectangle GetBounds();

    internal abstract object GetValueObject();

    public virtual object GetValue()
    {
      this.Validate(AccessFlags.ReadAccess());
      return this.markValue;
    }

    public virtual void SetValue(object value)
    {
      // This is a reference comparison. Setting the same object again returns before the edit
      // check and raises no event, while an equal but distinct object goes through the full path.
      if (this.markValue == value)
        return;
      // Edit rights are checked before anything changes, so a refused edit throws and leaves the
      // old value in place.
      this.Validate(AccessFlags.EditAccess());
      // The old value is read through GetValue, so the caller also needs read rights, and a
      // derived override decides what counts as the old value.
      object oldValue = this.GetValue();
      this.markValue = value;
      this.OnAttributeChanged(ResourceStrings.rv(), oldValue, value);
    }

    public IDictionary<string, string> GetUserData()
    {
      this.Validate(AccessFlags.ReadAccess());
      // Returns the live dictionary, not a copy, so whatever the caller adds or removes is what
      // SaveUserData later writes.
      return (IDictionary<string, string>) this.userData;
    }

    internal string GetValueText()
    {
      this.Validate(AccessFlags.ReadAccess());
      return Mark.ToValueText(this.markValue);
    }

    internal static string ToValueText(object value) => string.Empty;

    /// <summary>
    /// Unlike SetValue, this assigns directly with no equality shortcut and no change notification.
    /// </summary>
    internal void SetValueFromText(string text)
    {
      this.Validate(AccessFlags.EditAccess());
      this.markValue = Mark.ParseValue(text);
    }

    internal static object ParseValue(string text)
    {
      object objectValue = (object) null;
      // Null or empty text skips the stream setup and yields null.
      if (text != null && text.Length > 0)
      {
        MemoryStream memoryStream = new MemoryStream();
        byte[] bytes = new UTF8Encoding().GetBytes(text);
        memoryStream.Write(bytes, 0, bytes.GetLength(0));
        memoryStream.Seek(0L, SeekOrigin.Begin);
        try
        {
        }
        finally
        {
          memoryStream.Close();
        }
      }
      return objectValue;
    }

    internal void LoadUserData(ImGearARTMarkXML markXml) => this.userData = Mark.ReadUserDataAttributes(markXml);

    private static Dictionary<string, string> ReadUserDataAttributes(ImGearARTMarkXML markXml)
    {
      Dictionary<string, string> dictionary = new Dictionary<string, string>();
      // A record with no user-data attributes yields an empty dictionary, not null.
      if (markXml.UserDataAttributes != null)
      {
        for (int index = 0; index < markXml.UserDataAttributes.Length; ++index)
          dictionary.Add(markXml.UserDataAttributes[index].Key, markXml.UserDataAttributes[index].Value);
      }
      return dictionary;
    }

    internal void SaveUserData(ImGearARTMarkXML markXml)
    {
      // Always allocates a fresh array that replaces whatever the record held. An empty dictionary
      // writes an empty array, not null.
      markXml.UserDataAttributes = new ImGearARTUserDataDictionaryItemXML[this.userData.Count];
      int index = 0;
      // Entries are written in the dictionary's enumeration order. index tracks the array slot
      // because foreach provides none.
      foreach (KeyValuePair<string, string> entry in this.userData)
      {
        markXml.UserDataAttributes[index] = new ImGearARTUserDataDictionaryItemXML();
        markXml.UserDataAttributes[index].Key = entry.Key;
        markXml.UserDataAttributes[index].Value = entry.Value;
        ++index;
      }
    }

    internal bool HasHistory()
    {
      // With no context, or when the context's dkg() is null, there is nothing to consult and the
      // answer is false. HasFuture follows the same pattern.
      if (this.GetContext() == null || this.GetContext().dkg() == null)
        return false;
      return this.GetContext().dkg().l().I();
    }

    internal bool HasFuture()
    {
      if (this.GetContext() == null || this.GetContext().dkg() == null)
        return false;
      return this.GetContext().dkg().l().i();
    }

    internal bool TryUndo()
    {
      // TryUndo acts only when l().b() is false, and TryRedo only when it is true. For a given
      // state at most one of them calls through, and the return value says whether a call was
      // made.
      bool flag = this.GetContext() != null && this.GetContext().dkg() != null && !this.GetContext().dkg().l().b();
      if (flag)
        this.GetContext().dkg().l().F();
      return flag;
    }

    internal bool TryRedo()
    {
      bool flag = this.GetContext() != null && this.GetContext().dkg() != null && this.GetContext().dkg().l().b();
      if (flag)
        this.GetContext().dkg().l().f();
      return flag;
    }

    public AnnotationGroup GetContext() => this.context;

    internal void SetContext(AnnotationGroup group) => this.context = group;

    internal bool IsLicensed() => this.licensed;

    /// <summary>
    /// The parameterless constructor initializes licensing before any derived constructor body
    /// runs.
    /// </summary>
    internal Mark() => ImageCodec.InitializeLicense();

    /// <summary>
    /// SetKind is abstract, so this calls the derived override before the derived constructor body
    /// has run. That override cannot rely on fields the derived constructor sets.
    /// </summary>
    internal Mark(ConversionCode kind) => this.SetKind(kind);

    internal abstract void SetKind(ConversionCode kind);

    /// <summary>
    /// Add and remove are synchronized on the instance. The other handler lists below are combined
    /// without locking.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
      [MethodImpl(MethodImplOptions.Synchronized)] add
      {
        this.propertyChanged += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)] remove
      {
        this.propertyChanged -= value;
      }
    }

    protected void RaisePropertyChanged(string propertyName)
    {
      if (this.propertyChanged == null)
        return;
      this.propertyChanged((object) this, new PropertyChangedEventArgs(propertyName));
    }

    protected internal void AddAttributeChanged(GroupChangedHandler handler) => this.attributeChanged += handler;

    protected internal void RemoveAttributeChanged(GroupChangedHandler handler) => this.attributeChanged -= handler;

    /// <summary>
    /// A name containing a dot, such as "a.b", reaches only attributeChanged listeners, with its
    /// old and new values. A plain name also raises PropertyChanged.
    /// </summary>
    protected void OnAttributeChanged(string name, object oldValue, object newValue)
    {
      if (this.propertyChanged != null && name.IndexOf('.') == -1)
        this.propertyChanged((object) this, new PropertyChangedEventArgs(name));
      if (this.attributeChanged == null)
        return;
      this.attributeChanged(this, new PropertyChangeArgs(name, oldValue, newValue));
    }

    public void AddPositionChanged(ItemChangedHandler handler) => this.positionChanged += handler;

    public void RemovePositionChanged(ItemChangedHandler handler) => this.positionChanged -= handler;

    protected void OnPositionChanged(int x, int y)
    {
      if (this.positionChanged == null)
        return;
      this.positionChanged(this, new GridPositionArgs(x, y));
    }

    public void AddRotated(IndexChangedHandler handler) => this.rotated += handler;

    public void RemoveRotated(IndexChangedHandler handler) => this.rotated -= handler;

    protected void OnRotated(ImGearPoint center, ImGearRotationValues rotation)
    {
      if (this.rotated == null)
        return;
      this.rotated(this, new PointRotationArgs(center, rotation));
    }

    public void AddFlipped(KeyChangedHandler handler) => this.flipped += handler;

    public void RemoveFlipped(KeyChangedHandler handler) => this.flipped -= handler;

    protected void OnFlipped(ImGearPoint center, ImGearFlipModes flipMode)
    {
      if (this.flipped == null)
        return;
      this.flipped(this, new PointFlipArgs(center, flipMode));
    }

    public void AddScaled(ValueChangedHandler handler) => this.scaled += handler;

    public void RemoveScaled(ValueChangedHandler handler) => this.scaled -= handler;

    protected void OnScaled(double scaleX, double scaleY)
    {
      if (this.scaled == null)
        return;
      this.scaled(this, new AngleScaleArgs(scaleX, scaleY));
    }

    /// <summary>
    /// The base leaves the mark unchanged, and so do Flip and Scale below. The matching On...
    /// raisers are not called from these bodies.
    /// </summary>
    public virtual void Rotate(ImGearPoint center, ImGearRotationValues rotation)
    {
    }

    public virtual void Flip(ImGearPoint center, ImGearFlipModes flipMode)
    {
    }

    public virtual void Scale(double scaleX, double scaleY)
    {
    }

    /// <summary>
    /// The base returns null after the read check, so callers must handle a null collection for
    /// marks that do not override this.
    /// </summary>
    public override ReadOnlyCollection<ImGearPoint> Points()
    {
      this.Validate(AccessFlags.ReadAccess());
      return (ReadOnlyCollection<ImGearPoint>) null;
    }

    /// <summary>
    /// Each factory maps one XML record type to one concrete mark class by handing the record to
    /// that class's constructor. None of them checks the record for null.
    /// </summary>
    internal static Mark CreateRectangle(ImGearARTRectangleXML markXml) => (Mark) new RectangleShape(markXml);

    internal static Mark CreateEllipse(ImGearARTEllipseXML markXml) => (Mark) new BoundedRectangleData(markXml);

    internal static Mark CreateLine(ImGearARTLineXML markXml) => (Mark) new LineMark(markXml);

    internal static Mark CreatePolyline(ImGearARTPolylineXML markXml) => (Mark) new PolygonData(markXml);

    internal static Mark CreatePolygon(ImGearARTPolygonXML markXml) => (Mark) new PolygonElement(markXml);

    internal static Mark CreateText(ImGearARTTextXML markXml) => (Mark) new TextShape(markXml);

    internal static Mark CreateImage(ImGearARTImageXML markXml) => (Mark) new ArtImagePage(markXml);

    internal static Mark CreateAudio(ImGearARTAudioXML markXml) => (Mark) new AudioMark(markXml);

    internal static Mark CreateButton(ImGearARTButtonXML markXml) => (Mark) new ButtonMark(markXml);

    internal static Mark CreateEncryption(ImGearARTEncryptionXML markXml) => (Mark) new EncryptedAnnotation(markXml);

    internal static Mark CreateHotSpot(ImGearARTHotSpotXML markXml) => (Mark) new HotSpotMark(markXml);

    internal static Mark CreateRuler(ImGearARTRulerXML markXml) => (Mark) new RulerAnnotation(markXml);

    internal static Mark CreatePolyRuler(ImGearARTPolyRulerXML markXml) => (Mark) new PolyRulerAnnotation(markXml);

    internal static Mark CreateProtractor(ImGearARTProtractorXML markXml) => (Mark) new ProtractorAnnotation(markXml);

    internal static Mark CreatePoint(ImGearARTPointXML markXml) => (Mark) new PointAnnotation(markXml);

    internal static Mark CreateCurve(ImGearARTCurveXML markXml) => (Mark) new CurveMark(markXml);

    internal static Mark CreateCustom(ImGearARTCustomMarkXML markXml)
    {
      // User data is read from the nested Mark record and passed to the constructor, rather than
      // applied later through LoadUserData.
      Dictionary<string, string> dictionary = Mark.ReadUserDataAttributes(markXml.Mark);
      Type type = TypeRegistry.Lookup(markXml.UserType);
      // If the lookup returns null, the result is null. Otherwise the registered type needs a
      // constructor that accepts the dictionary, or Activator.CreateInstance throws
      // MissingMethodException.
      return type != (Type) null ? (Mark) Activator.CreateInstance(type, (object) dictionary) : (Mark) null;
    }

    internal static Mark CreatePopupText(ImGearARTPopupTextXML markXml) => (Mark) new PopupTextMark(markXml);

    /// <summary>
    /// The base sets only Kind. Overrides add their own fields to the header.
    /// </summary>
    internal virtual void FillData(FileHeader data) => data.Kind = (int) this.GetKind();

    internal virtual FileHeader GetData()
    {
      FileHeader data = new FileHeader();
      // Kind is set here as well as in the base FillData, so the header carries it even if an
      // override of FillData never calls the base.
      data.Kind = (int) this.GetKind();
      this.FillData(data);
      return data;
    }

    /// <summary>
    /// Groups mark kinds into action categories. Any kind not listed in the switch keeps
    /// ActionKind.A.
    /// </summary>
    internal ActionKind GetCategory()
    {
      ActionKind category = ActionKind.A;
      switch (this.GetKind())
      {
        case ConversionCode.b:
        case ConversionCode.i:
          category = ActionKind.F;
          break;
        case ConversionCode.C:
        case ConversionCode.g:
          category = ActionKind.E;
          break;
        case ConversionCode.c:
        case ConversionCode.D:
        case ConversionCode.j:
        case ConversionCode.m:
        case ConversionCode.P:
          category = ActionKind.D;
          break;
        case ConversionCode.h:
        case ConversionCode.I:
        case ConversionCode.p:
          category = ActionKind.a;
          break;
        case ConversionCode.f:
        case ConversionCode.G:
        case ConversionCode.Q:
          category = ActionKind.c;
          break;
        case ConversionCode.d:
        case ConversionCode.E:
        case ConversionCode.e:
        case ConversionCode.F:
        case ConversionCode.M:
        case ConversionCode.o:
        case ConversionCode.q:
          category = ActionKind.d;
          break;
        case ConversionCode.N:
          category = ActionKind.G;
          break;
        case ConversionCode.a:
        case ConversionCode.B:
        case ConversionCode.R:
          category = ActionKind.g;
          break;
        case ConversionCode.H:
          category = ActionKind.B;
          break;
        case ConversionCode.l:
          category = ActionKind.b;
          break;
        case ConversionCode.K:
          category = ActionKind.e;
          break;
        case ConversionCode.J:
          category = ActionKind.f;
          break;
        case ConversionCode.L:
          category = ActionKind.C;
          break;
        case ConversionCode.k:
          category = ActionKind.H;
          break;
        case ConversionCode.r:
          category = ActionKind.i;
          break;
        case ConversionCode.n:
          category = ActionKind.h;
          break;
        case ConversionCode.O:
          category = ActionKind.I;
          break;
        case ConversionCode.s:
          category = ActionKind.j;
          break;
        case ConversionCode.S:
          category = ActionKind.J;
          break;
      }
      return category;
    }

    /// <summary>
    /// The host is created on the first call and cached, so every later call returns the same
    /// object. The read check still runs on each call.
    /// </summary>
    public virtual ShapeMeasure GetHost()
    {
      this.Validate(AccessFlags.ReadAccess());
      if (this.measure == null)
        this.measure = new ShapeMeasure(this);
      return this.measure;
    }

    public virtual ImGearRectangle GetDisplayBounds()
    {
      this.Validate(AccessFlags.ReadAccess());
      return this.GetBounds();
    }

    /// <summary>
    /// For each wrapping kind, this takes the mark's header, overwrites its Kind with the target
    /// kind and builds the matching wrapper from it. The kinds handled here are the same eighteen
    /// that GetUnderlying unwraps.
    /// </summary>
    internal static Mark ConvertKind(ConversionCode kind, Mark mark)
    {
      switch (kind)
      {
        // Only this case also calls SetKind on the incoming mark, changing that mark in place
        // before its header is read.
        case ConversionCode.i:
          mark.SetKind(kind);
          FileHeader proxyData = mark.GetData();
          proxyData.Kind = (int) kind;
          return (Mark) new ObjectProxy(proxyData);
        case ConversionCode.F:
          FileHeader elementData = mark.GetData();
          elementData.Kind = (int) kind;
          return (Mark) new UndoableElement(elementData);
        case ConversionCode.h:
          FileHeader delegatingData = mark.GetData();
          delegatingData.Kind = (int) kind;
          return (Mark) new DelegatingAnnotation(delegatingData);
        case ConversionCode.f:
          FileHeader filledPolygonData = mark.GetData();
          filledPolygonData.Kind = (int) kind;
          return (Mark) new FilledPolygonAnnotation(filledPolygonData);
        case ConversionCode.D:
          FileHeader rectangleData = mark.GetData();
          rectangleData.Kind = (int) kind;
          return (Mark) new RectangleAnnotation(rectangleData);
        case ConversionCode.C:
          FileHeader polygonData = mark.GetData();
          polygonData.Kind = (int) kind;
          return (Mark) new PolygonAnnotation(polygonData);
        case ConversionCode.m:
          FileHeader highlighterData = mark.GetData();
          highlighterData.Kind = (int) kind;
          return (Mark) new HighlighterAnnotation(highlighterData);
        case ConversionCode.I:
          FileHeader rectangleShapeData = mark.GetData();
          rectangleShapeData.Kind = (int) kind;
          return (Mark) new RectangleShapeAnnotation(rectangleShapeData);
        case ConversionCode.G:
          FileHeader polylineData = mark.GetData();
          polylineData.Kind = (int) kind;
          return (Mark) new PolylineAnnotation(polylineData);
        case ConversionCode.c:
          FileHeader hollowRectangleData = mark.GetData();
          hollowRectangleData.Kind = (int) kind;
          return (Mark) new HollowRectangleAnnotation(hollowRectangleData);
        case ConversionCode.a:
          FileHeader freehandData = mark.GetData();
          freehandData.Kind = (int) kind;
          return (Mark) new FreehandMark(freehandData);
        case ConversionCode.B:
          FileHeader highlightData = mark.GetData();
          highlightData.Kind = (int) kind;
          return (Mark) new HighlightMark(highlightData);
        case ConversionCode.M:
          FileHeader textData = mark.GetData();
          textData.Kind = (int) kind;
          return (Mark) new TextAnnotation(textData);
        case ConversionCode.j:
          FileHeader shapeProxyData = mark.GetData();
          shapeProxyData.Kind = (int) kind;
          return (Mark) new ShapeProxy(shapeProxyData);
        case ConversionCode.E:
          FileHeader undoableTextData = mark.GetData();
          undoableTextData.Kind = (int) kind;
          return (Mark) new UndoableTextAnnotation(undoableTextData);
        case ConversionCode.e:
          FileHeader freeformData = mark.GetData();
          freeformData.Kind = (int) kind;
          return (Mark) new UndoableFreeformAnnotation(freeformData);
        case ConversionCode.d:
          FileHeader stampData = mark.GetData();
          stampData.Kind = (int) kind;
          return (Mark) new UndoableStampAnnotation(stampData);
        case ConversionCode.o:
          FileHeader styledData = mark.GetData();
          styledData.Kind = (int) kind;
          return (Mark) new StyledShape(styledData);
        // Any other kind returns the same instance unchanged, with no new object built.
        default:
          return mark;
      }
    }

    internal static bool IsSimpleKind(Mark mark)
    {
      Mark underlying = Mark.GetUnderlying(mark);
      // A mark that unwraps to a different object counts as simple whatever its kind. Only marks
      // that unwrap to themselves are checked against the list below.
      if ((object) mark == (object) underlying)
      {
        switch (mark.GetKind())
        {
          case ConversionCode.b:
          case ConversionCode.g:
          case ConversionCode.H:
          case ConversionCode.J:
          case ConversionCode.K:
          case ConversionCode.k:
          case ConversionCode.L:
          case ConversionCode.l:
          case ConversionCode.N:
          case ConversionCode.n:
          case ConversionCode.O:
            return true;
          default:
            return false;
        }
      }
      else
        return true;
    }

    public GuardedNode GetValidator() => this.validator;

    internal void SetValidator(GuardedNode node) => this.validator = node;

    public CloneableRecord GetStyle() => this.style;

    public void SetStyle(CloneableRecord record) => this.style = record;

    internal void Validate(AccessFlags access)
    {
      // A refusal raises AccessDeniedException carrying the requested access and this mark, so
      // every guarded getter and setter can throw it.
      if (this.validator != null && !this.validator.Apply(access, this))
        throw new AccessDeniedException(access, null, this);
    }

    /// <summary>
    /// Turns a point by a quarter, half or three-quarter turn around center. Take center (10,10)
    /// and point (15,10): VALUE_90 gives (10,15), VALUE_180 gives (5,10) and VALUE_270 gives
    /// (10,5). With y growing downward, VALUE_90 is a clockwise turn on screen. Any other rotation
    /// value returns the point as given.
    /// </summary>
    internal static ImGearPoint RotatePoint(
      ImGearPoint center,
      ImGearPoint point,
      ImGearRotationValues rotation)
    {
      switch (rotation)
      {
        case ImGearRotationValues.VALUE_90:
          return new ImGearPoint(center.X + center.Y - point.Y, center.Y + point.X - center.X);
        case ImGearRotationValues.VALUE_180:
          return new ImGearPoint(2 * center.X - point.X, 2 * center.Y - point.Y);
        case ImGearRotationValues.VALUE_270:
          return new ImGearPoint(center.X + point.Y - center.Y, center.Y + center.X - point.X);
        default:
          return point;
      }
    }

    /// <summary>
    /// Builds the rotated rectangle from the edge that lands at the new top-left corner, and swaps
    /// width and height for quarter turns. Take center (0,0), Left 2, Top 1, Width 4, Height 3,
    /// Bottom 4. VALUE_90 gives Left -4, Top 2, Width 3, Height 4, matching RotatePoint applied to
    /// the corners (2,1) and (6,4).
    /// </summary>
    internal static ImGearRectangle RotateRectangle(
      ImGearPoint center,
      ImGearRectangle rectangle,
      ImGearRotationValues rotation)
    {
      switch (rotation)
      {
        case ImGearRotationValues.VALUE_90:
          return new ImGearRectangle(center.X + center.Y - rectangle.Bottom, center.Y - center.X + rectangle.Left, rectangle.Height, rectangle.Width);
        case ImGearRotationValues.VALUE_180:
          return new ImGearRectangle(2 * center.X - rectangle.Right, 2 * center.Y - rectangle.Bottom, rectangle.Width, rectangle.Height);
        case ImGearRotationValues.VALUE_270:
          return new ImGearRectangle(center.X - center.Y + rectangle.Top, center.X + center.Y - rectangle.Right, rectangle.Height, rectangle.Width);
        default:
          return rectangle;
      }
    }

    /// <summary>
    /// Anything other than HORIZONTAL mirrors across the horizontal line through center. Take
    /// center (10,10) and point (15,12): HORIZONTAL gives (5,12), and any other mode gives (15,8).
    /// </summary>
    internal static ImGearPoint FlipPoint(
      ImGearPoint center,
      ImGearPoint point,
      ImGearFlipModes flipMode)
    {
      return flipMode != ImGearFlipModes.HORIZONTAL ? new ImGearPoint(point.X, 2 * center.Y - point.Y) : new ImGearPoint(2 * center.X - point.X, point.Y);
    }

    /// <summary>
    /// The mirrored far edge becomes the new near edge: Right for a horizontal flip, Bottom
    /// otherwise. Size is kept, and non-HORIZONTAL modes are treated as vertical.
    /// </summary>
    internal static ImGearRectangle FlipRectangle(
      ImGearPoint center,
      ImGearRectangle rectangle,
      ImGearFlipModes flipMode)
    {
      return flipMode != ImGearFlipModes.HORIZONTAL ? new ImGearRectangle(rectangle.Left, 2 * center.Y - rectangle.Bottom, rectangle.Width, rectangle.Height) : new ImGearRectangle(2 * center.X - rectangle.Right, rectangle.Top, rectangle.Width, rectangle.Height);
    }

    /// <summary>
    /// Scales about the origin, not about a center. Math.Round rounds halves to even by default, so
    /// 3 × 0.5 gives 2 and 5 × 0.5 also gives 2.
    /// </summary>
    internal static ImGearPoint ScalePoint(ImGearPoint point, double scaleX, double scaleY) => new ImGearPoint((int) Math.Round((double) point.X * scaleX), (int) Math.Round((double) point.Y * scaleY));

    internal static ImGearRectangle ScaleRectangle(
      ImGearRectangle rectangle,
      double scaleX,
      double scaleY)
    {
      // Each field is rounded separately, so the right edge can drift from scaling Right directly.
      // For example, Left 1 and Width 1 at scale 1.5 give Left 2 and Width 2, so Right is 4, while
      // 2 × 1.5 is 3.
      return new ImGearRectangle((int) Math.Round((double) rectangle.Left * scaleX), (int) Math.Round((double) rectangle.Top * scaleY), (int) Math.Round((double) rectangle.Width * scaleX), (int) Math.Round((double) rectangle.Height * scaleY));
    }

    /// <summary>
    /// Uses the larger factor and rounds up. Length 3 with factors 1.2 and 0.5 gives 3.6, which
    /// becomes 4.
    /// </summary>
    internal static int ScaleLength(float length, double scaleX, double scaleY) => (int) Math.Ceiling((double) length * Math.Max(scaleX, scaleY));

    /// <summary>
    /// Same larger-factor rule as ScaleLength, but with no rounding.
    /// </summary>
    internal static float ScaleValue(float length, double scaleX, double scaleY) => (float) ((double) length * Math.Max(scaleX, scaleY));

    internal static ImGearOrientationModes RotateOrientation(
      ImGearOrientationModes orientation,
      ImGearRotationValues rotation)
    {
      // One clockwise quarter turn of an orientation, which forms two four-step cycles: TOP_LEFT,
      // RIGHT_TOP, BOTTOM_RIGHT, LEFT_BOTTOM and back; and TOP_RIGHT, RIGHT_BOTTOM, BOTTOM_LEFT,
      // LEFT_TOP and back.
      Func<ImGearOrientationModes, ImGearOrientationModes> rotate90 = (Func<ImGearOrientationModes, ImGearOrientationModes>) (mode =>
      {
        switch (mode)
        {
          case ImGearOrientationModes.TOP_LEFT:
            return ImGearOrientationModes.RIGHT_TOP;
          case ImGearOrientationModes.TOP_RIGHT:
            return ImGearOrientationModes.RIGHT_BOTTOM;
          case ImGearOrientationModes.BOTTOM_RIGHT:
            return ImGearOrientationModes.LEFT_BOTTOM;
          case ImGearOrientationModes.BOTTOM_LEFT:
            return ImGearOrientationModes.LEFT_TOP;
          case ImGearOrientationModes.LEFT_TOP:
            return ImGearOrientationModes.TOP_RIGHT;
          case ImGearOrientationModes.RIGHT_TOP:
            return ImGearOrientationModes.BOTTOM_RIGHT;
          case ImGearOrientationModes.RIGHT_BOTTOM:
            return ImGearOrientationModes.BOTTOM_LEFT;
          // LEFT_BOTTOM is not listed and lands here, which closes its cycle at TOP_LEFT. Any
          // other unlisted value also maps to TOP_LEFT.
          default:
            return ImGearOrientationModes.TOP_LEFT;
        }
      });
      // Half and three-quarter turns are built by repeating the quarter turn. Rotation values
      // outside these three leave the orientation unchanged.
      switch (rotation)
      {
        case ImGearRotationValues.VALUE_270:
          orientation = rotate90(orientation);
          orientation = rotate90(orientation);
          orientation = rotate90(orientation);
          break;
        case ImGearRotationValues.VALUE_180:
          orientation = rotate90(orientation);
          orientation = rotate90(orientation);
          break;
        case ImGearRotationValues.VALUE_90:
          orientation = rotate90(orientation);
          break;
      }
      return orientation;
    }

    internal static ImGearOrientationModes FlipOrientation(
      ImGearOrientationModes orientation,
      ImGearFlipModes flipMode)
    {
      // Swaps left and right within each orientation pair.
      Func<ImGearOrientationModes, ImGearOrientationModes> mirror = (Func<ImGearOrientationModes, ImGearOrientationModes>) (mode =>
      {
        switch (mode)
        {
          case ImGearOrientationModes.TOP_LEFT:
            return ImGearOrientationModes.TOP_RIGHT;
          case ImGearOrientationModes.TOP_RIGHT:
            return ImGearOrientationModes.TOP_LEFT;
          case ImGearOrientationModes.BOTTOM_RIGHT:
            return ImGearOrientationModes.BOTTOM_LEFT;
          case ImGearOrientationModes.BOTTOM_LEFT:
            return ImGearOrientationModes.BOTTOM_RIGHT;
          case ImGearOrientationModes.LEFT_TOP:
            return ImGearOrientationModes.RIGHT_TOP;
          case ImGearOrientationModes.RIGHT_TOP:
            return ImGearOrientationModes.LEFT_TOP;
          case ImGearOrientationModes.RIGHT_BOTTOM:
            return ImGearOrientationModes.LEFT_BOTTOM;
          // LEFT_BOTTOM and any unlisted value map to RIGHT_BOTTOM.
          default:
            return ImGearOrientationModes.RIGHT_BOTTOM;
        }
      });
      switch (flipMode)
      {
        case ImGearFlipModes.HORIZONTAL:
          orientation = mirror(orientation);
          break;
        // A vertical flip is done as a left-right mirror followed by a half turn. For example,
        // TOP_LEFT mirrors to TOP_RIGHT, and the half turn then takes it to BOTTOM_LEFT. Flip
        // modes other than these two leave the orientation unchanged.
        case ImGearFlipModes.VERTICAL:
          orientation = mirror(orientation);
          orientation = Mark.RotateOrientation(orientation, ImGearRotationValues.VALUE_180);
          break;
      }
      return orientation;
    }

    /// <summary>
    /// Each cast follows the kind, so a mark whose kind names a wrapper but whose runtime type
    /// differs throws InvalidCastException. A null mark throws at GetKind.
    /// </summary>
    public static Mark GetUnderlying(Mark mark)
    {
      switch (mark.GetKind())
      {
        case ConversionCode.i:
          return ((ObjectProxy) mark).inner;
        case ConversionCode.F:
          return ((UndoableElement) mark).Inner;
        case ConversionCode.h:
          return ((DelegatingAnnotation) mark).inner;
        case ConversionCode.f:
          return ((FilledPolygonAnnotation) mark).polygon;
        case ConversionCode.D:
          return ((RectangleAnnotation) mark).rectangle;
        case ConversionCode.C:
          return ((PolygonAnnotation) mark).polygon;
        case ConversionCode.m:
          return ((HighlighterAnnotation) mark).rectangle;
        case ConversionCode.I:
          return ((RectangleShapeAnnotation) mark).bounded;
        case ConversionCode.G:
          return ((PolylineAnnotation) mark).core;
        case ConversionCode.c:
          return ((HollowRectangleAnnotation) mark).core;
        case ConversionCode.a:
          return ((FreehandMark) mark).drf;
        case ConversionCode.B:
          return ((HighlightMark) mark).drg;
        case ConversionCode.M:
          return ((TextAnnotation) mark).model;
        case ConversionCode.j:
          return ((ShapeProxy) mark).innerShape;
        case ConversionCode.E:
          return ((UndoableTextAnnotation) mark).wrapped;
        case ConversionCode.e:
          return ((UndoableFreeformAnnotation) mark).wrapped;
        case ConversionCode.d:
          return ((UndoableStampAnnotation) mark).wrapped;
        case ConversionCode.o:
          return ((StyledShape) mark).innerShape;
        default:
          return mark;
      }
    }

    public virtual object Clone()
    {
      this.Validate(AccessFlags.ReadAccess());
      MemoryStream memoryStream = new MemoryStream();
      // The mark is written to an in-memory stream and read back, which yields an independent
      // copy. The stream must be rewound first, or deserialization would start at its end.
      new ArtXmlSerializer().WriteMarkObject(this, (Stream) memoryStream);
      memoryStream.Seek(0L, SeekOrigin.Begin);
      Mark copy = new ArtXmlSerializer().DeserializeMarkObject((Stream) memoryStream);
      // Re-applies the source's kind so the copy comes back wrapped like the original. Kinds with
      // no wrapper pass through unchanged.
      Mark converted = Mark.ConvertKind(this.GetKind(), copy);
      if (converted != null)
      {
        // Hands over the source's value object through SetValue. This runs the source's read check
        // and the copy's edit check, and raises the copy's change events.
        converted.SetValue(this.GetValue());
        if (this.GetStyle() != null)
          converted.SetStyle(this.GetStyle().Clone() as CloneableRecord);
      }
      return converted;
    }
  }
}
