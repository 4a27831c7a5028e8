/*
 * Declares the contract layer of an SVG document model: interfaces for SVG elements, animated
 * attribute values, path segments, typed lists, CSS rules and values, DOM events and the hosting
 * window. It also holds the enums those contracts use to tag units, paint kinds, filter modes and
 * segment kinds, plus string constants for element, attribute and value names. No member here has
 * a body; the two structs and SvgNames only carry data, and implementing classes supply all
 * behavior. The element interfaces are built by inheritance: each extends ISvgElement along with
 * OYC, UYC, QYC and VYC, then mixes in capability interfaces such as ISvgStylable,
 * ISvgTransformable, ISvgLocatable and IEventTarget. Every enum member carries an explicit number,
 * so stored or compared integers keep their meaning if members are reordered.
 */
namespace ImageGear.Formats.Vector.Svg
{
    using System.Xml;

    /// <summary>
    /// Pairs a base rectangle with its animated one. Both properties are get-only, so a caller
    /// changes a rectangle through the setters of the ISvgRect it gets back, not by swapping the
    /// object.
    /// </summary>
    internal interface ISvgAnimatedRect
    {
        ISvgRect BaseVal { get; }
        ISvgRect AnimVal { get; }
    }
    /// <summary>
    /// A default-initialized field of this type holds Unknown, because Unknown is 0. Callers can
    /// therefore use Unknown to tell "never set" apart from a real color kind.
    /// </summary>
    internal enum SvgColorType : int
    {
        Unknown = 0,
        RgbColor = 1,
        RgbColorIccColor = 2,
        CurrentColor = 3,
    }
    /// <summary>
    /// Alignment and meet-or-slice are set separately. Both enums start with Unknown = 0, so a
    /// fresh value reads as Unknown on both axes until each is assigned.
    /// </summary>
    internal interface ISvgPreserveAspectRatio
    {
        SvgPreserveAspectRatioType Align { get; set; }
        SvgMeetOrSlice MeetOrSlice { get; set; }
    }
    /// <summary>
    /// Inputs are referenced by name through In1 and In2, and the operator is an animated
    /// enumeration. In SVG, K1 to K4 only matter for the arithmetic operator, which computes
    /// k1·i1·i2 + k2·i1 + k3·i2 + k4 per channel. For example, K2 = K3 = 1 with K1 = K4 = 0 adds
    /// the two inputs.
    /// </summary>
    internal interface ISvgFeCompositeElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgFilterPrimitiveStandardAttributes, ISvgStylable
    {
        ISvgAnimatedString In1 { get; }
        ISvgAnimatedString In2 { get; }
        ISvgAnimatedEnumeration Operator { get; }
        ISvgAnimatedNumber K1 { get; }
        ISvgAnimatedNumber K2 { get; }
        ISvgAnimatedNumber K3 { get; }
        ISvgAnimatedNumber K4 { get; }
    }
    /// <summary>
    /// Carries only Y because a vertical line segment keeps the current X. The relative variant
    /// below has the same shape, and PathSegType is what tells the two apart.
    /// </summary>
    internal interface ISvgPathSegLinetoVerticalAbs : ISvgPathSeg
    {
        double Y { get; set; }
    }
    /// <summary>
    /// NonZero is 0, so it is the value of an unassigned field. The text forms of both members
    /// appear in SvgNames.Values as "nonzero" and "evenodd".
    /// </summary>
    internal enum SvgFillRule : int
    {
        NonZero = 0,
        EvenOdd = 1,
    }
    /// <summary>
    /// Each channel is an ICssPrimitiveValue rather than a raw number. A channel therefore carries
    /// its own unit through PrimitiveType and has to be read with GetFloatValue for a chosen unit.
    /// </summary>
    internal interface IRgbColor
    {
        ICssPrimitiveValue Red { get; }
        ICssPrimitiveValue Green { get; }
        ICssPrimitiveValue Blue { get; }
    }
    /// <summary>
    /// Only BaseVal can be written. AnimVal is read-only and reflects the current animated string.
    /// </summary>
    internal interface ISvgAnimatedString
    {
        string BaseVal { get; set; }
        string AnimVal { get; }
    }
    /// <summary>
    /// Unknown is 0 and is the default of an unassigned field. The real transfer kinds run from 1
    /// to 5.
    /// </summary>
    internal enum SvgComponentTransferType : int
    {
        Unknown = 0,
        Identity = 1,
        Table = 2,
        Discrete = 3,
        Linear = 4,
        Gamma = 5,
    }
    /// <summary>
    /// Type is declared as short while SvgTransformType is backed by int, so comparing them takes
    /// an explicit cast in either direction. Each Set method takes only the parameters of its
    /// transform kind. SetRotate also takes a center point, while Angle is exposed on its own.
    /// </summary>
    internal interface ISvgTransform
    {
        short Type { get; }
        ISvgMatrix Matrix { get; }
        double Angle { get; }
        void SetMatrix(ISvgMatrix matrix);
        void SetTranslate(double tx, double ty);
        void SetScale(double sx, double sy);
        void SetRotate(double angle, double cx, double cy);
        void SetSkewX(double angle);
        void SetSkewY(double angle);
    }
    /// <summary>
    /// In SVG, KernelMatrix is expected to hold OrderX × OrderY numbers; for example, a 3 by 3
    /// kernel takes 9 entries. TargetX and TargetY pick the kernel cell placed over the current
    /// pixel. PreserveAlpha is a plain bool, unlike the animated members around it.
    /// </summary>
    internal interface ISvgFeConvolveMatrixElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgFilterPrimitiveStandardAttributes, ISvgStylable
    {
        ISvgAnimatedInteger OrderX { get; }
        ISvgAnimatedInteger OrderY { get; }
        ISvgAnimatedNumberList KernelMatrix { get; }
        ISvgAnimatedNumber Divisor { get; }
        ISvgAnimatedNumber Bias { get; }
        ISvgAnimatedInteger TargetX { get; }
        ISvgAnimatedInteger TargetY { get; }
        ISvgAnimatedEnumeration EdgeMode { get; }
        ISvgAnimatedNumber KernelUnitLengthX { get; }
        ISvgAnimatedNumber KernelUnitLengthY { get; }
        bool PreserveAlpha { get; }
    }
    /// <summary>
    /// Ties a document to its host surface: size, renderer, style defaults, resources and working
    /// directory. InnerWidth, InnerHeight, Renderer and Source can be set, while Document, Host,
    /// Bounds, Resources and WorkingDirectory are read-only.
    /// </summary>
    internal interface ISvgWindow
    {
        IStyleSheet DefaultStyleSheet { get; }
        ISvgDocument Document { get; }
        double InnerWidth { get; set; }
        double InnerHeight { get; set; }
        ZDD Renderer { get; set; }
        AED Host { get; }
        ISvgRect Bounds { get; }
        string Source { get; set; }
        /// <summary>
        /// Takes the target XmlDocument along with the text. This matters because System.Xml
        /// refuses to insert a node owned by a different document into this one.
        /// </summary>
        System.Xml.XmlDocumentFragment ParseXml(string source, System.Xml.XmlDocument document);
        string PrintNode(System.Xml.XmlNode node);
        void Alert(string message);
        YDD Resources { get; }
        System.IO.DirectoryInfo WorkingDirectory { get; }
    }
    internal interface ISvgPathSegLinetoVerticalRel : ISvgPathSeg
    {
        double Y { get; set; }
    }
    /// <summary>
    /// Listener registration follows the DOM pattern. A listener is identified by its type, its
    /// delegate and its capture flag, so removing it needs the same three values it was added with.
    /// The Ns methods add a namespace URI in front of the type.
    /// </summary>
    internal interface IEventTarget
    {
        void AddEventListener(string type, EventListener listener, bool useCapture);
        void RemoveEventListener(string type, EventListener listener, bool useCapture);
        bool DispatchEvent(IEvent evt);
        void AddEventListenerNs(string namespaceUri, string type, EventListener listener, bool useCapture, object eventGroup);
        void RemoveEventListenerNs(string namespaceUri, string type, EventListener listener, bool useCapture);
        bool WillTriggerNs(string namespaceUri, string type);
        bool HasEventListenerNs(string namespaceUri, string type);
    }
    /// <summary>
    /// Exposes a CSS counter as three strings: its identifier, its list style and the separator
    /// used between nested counter levels.
    /// </summary>
    internal interface ICounter
    {
        string Identifier { get; }
        string ListStyle { get; }
        string Separator { get; }
    }
    /// <summary>
    /// Holds a single decoration, not a combination, because the members are not powers of two. For
    /// example, OR-ing Underline (1) with Overline (2) gives 3, which reads back as LineThrough.
    /// </summary>
    internal enum SvgTextDecoration : int
    {
        None = 0,
        Underline = 1,
        Overline = 2,
        LineThrough = 3,
    }
    /// <summary>
    /// A mutable value type with public fields. Assigning it or passing it by value copies all
    /// three floats, so changing a copy leaves the original unchanged.
    /// </summary>
    internal struct Point3F
    {
        public float X;
        public float Y;
        public float Z;
    }
    /// <summary>
    /// ColorType reports which form the value is in. SetRgbColor and SetRgbColorIccColor cover the
    /// common forms, while SetColor takes the kind explicitly along with both strings.
    /// </summary>
    internal interface ISvgColor : ICssValue
    {
        SvgColorType ColorType { get; }
        IRgbColor RgbColor { get; }
        ISvgIccColor IccColor { get; }
        void SetRgbColor(string rgbColor);
        void SetRgbColorIccColor(string rgbColor, string iccColor);
        void SetColor(SvgColorType colorType, string rgbColor, string iccColor);
    }
    /// <summary>
    /// Unspecified (1) is kept apart from Unknown (0). An angle written without a unit is
    /// Unspecified, while Unknown is the default of an unassigned field.
    /// </summary>
    internal enum SvgAngleUnitType : int
    {
        Unknown = 0,
        Unspecified = 1,
        Deg = 2,
        Rad = 3,
        Grad = 4,
    }
    /// <summary>
    /// Indices and counts are uint, so a negative index cannot be expressed. Initialize,
    /// InsertItemBefore, ReplaceItem, RemoveItem and AppendItem each return an ISvgTransform.
    /// </summary>
    internal interface ISvgTransformList
    {
        uint NumberOfItems { get; }
        void Clear();
        ISvgTransform Initialize(ISvgTransform newItem);
        ISvgTransform GetItem(uint index);
        ISvgTransform InsertItemBefore(ISvgTransform newItem, uint index);
        ISvgTransform ReplaceItem(ISvgTransform newItem, uint index);
        ISvgTransform RemoveItem(uint index);
        ISvgTransform AppendItem(ISvgTransform newItem);
        /// <summary>
        /// Takes an ISvgMatrix matrix and returns an ISvgTransform; whether the result is also added to
        /// the list is not part of this contract.
        /// </summary>
        ISvgTransform CreateSvgTransformFromMatrix(ISvgMatrix matrix);
        /// <summary>
        /// Returns one ISvgTransform standing for the whole list. In SVG this is the product of all
        /// items in order.
        /// </summary>
        ISvgTransform Consolidate();
    }
    /// <summary>
    /// Takes its single input by name through In1. The constant and surface scale are animated
    /// numbers, and the kernel unit length is split into separate X and Y members.
    /// </summary>
    internal interface ISvgFeDiffuseLightingElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgFilterPrimitiveStandardAttributes, ISvgStylable
    {
        ISvgAnimatedString In1 { get; }
        ISvgAnimatedNumber SurfaceScale { get; }
        ISvgAnimatedNumber DiffuseConstant { get; }
        ISvgAnimatedNumber KernelUnitLengthX { get; }
        ISvgAnimatedNumber KernelUnitLengthY { get; }
    }
    /// <summary>
    /// Counts and indices are int here, while the number, length and transform lists in this
    /// namespace use uint. Code moving between them needs casts. ISvgPathElement.GetPathSegAtLength
    /// also returns an int index in this range.
    /// </summary>
    internal interface ISvgPathSegList
    {
        int NumberOfItems { get; }
        void Clear();
        ISvgPathSeg Initialize(ISvgPathSeg newItem);
        ISvgPathSeg GetItem(int index);
        ISvgPathSeg InsertItemBefore(ISvgPathSeg newItem, int index);
        ISvgPathSeg ReplaceItem(ISvgPathSeg newItem, int index);
        ISvgPathSeg RemoveItem(int index);
        ISvgPathSeg AppendItem(ISvgPathSeg newItem);
    }
    /// <summary>
    /// The Init methods set every field in one call, in the order shown. The Ns variant adds the
    /// namespace URI as the first argument.
    /// </summary>
    internal interface IKeyboardEvent : IUiEvent, IEvent
    {
        string KeyIdentifier { get; }
        KeyLocation KeyLocation { get; }
        bool CtrlKey { get; }
        bool ShiftKey { get; }
        bool AltKey { get; }
        bool MetaKey { get; }
        bool AltGraphKey { get; }
        void InitKeyboardEvent(string typeArg, bool canBubbleArg, bool cancelableArg, IAbstractView viewArg, string keyIdentifierArg, KeyLocation keyLocationArg, bool ctrlKeyArg, bool shiftKeyArg, bool altKeyArg, bool metaKeyArg, bool altGraphKeyArg);
        void InitKeyboardEventNs(string namespaceUri, string typeArg, bool canBubbleArg, bool cancelableArg, IAbstractView viewArg, string keyIdentifierArg, KeyLocation keyLocationArg, bool ctrlKeyArg, bool shiftKeyArg, bool altKeyArg, bool metaKeyArg, bool altGraphKeyArg);
    }
    /// <summary>
    /// Holds a font-face rule's descriptors in one style declaration, with no selector.
    /// </summary>
    internal interface ICssFontFaceRule : ICssRule
    {
        ICssStyleDeclaration Style { get; }
    }
    /// <summary>
    /// Places a cursor image through its X and Y lengths. The image itself is referenced through
    /// ISvgUriReference.
    /// </summary>
    internal interface ISvgCursorElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgUriReference, ISvgTests, ISvgExternalResourcesRequired
    {
        ISvgAnimatedLength X { get; }
        ISvgAnimatedLength Y { get; }
    }
    /// <summary>
    /// Names the color channel a displacement map reads. Unknown is 0, and the channels run from
    /// Red (1) to Alpha (4).
    /// </summary>
    internal enum SvgChannelSelectorType : int
    {
        Unknown = 0,
        Red = 1,
        Green = 2,
        Blue = 3,
        Alpha = 4,
    }
    /// <summary>
    /// Names a color profile and points at it through ISvgUriReference.
    /// ISvgImageElement.ColorProfile returns this type.
    /// </summary>
    internal interface ISvgColorProfileElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgUriReference
    {
        string Name { get; }
    }
    /// <summary>
    /// Takes the image to displace through In1 and the map through In2. XChannelSelector and
    /// YChannelSelector hold channel choices whose members are listed in SvgChannelSelectorType,
    /// and Scale sets how far each pixel moves.
    /// </summary>
    internal interface ISvgFeDisplacementMapElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgFilterPrimitiveStandardAttributes, ISvgStylable
    {
        ISvgAnimatedString In1 { get; }
        ISvgAnimatedString In2 { get; }
        ISvgAnimatedNumber Scale { get; }
        ISvgAnimatedEnumeration XChannelSelector { get; }
        ISvgAnimatedEnumeration YChannelSelector { get; }
    }
    /// <summary>
    /// Orientation is split into OrientType and OrientAngle. SetOrientToAuto and SetOrientToAngle
    /// change both in one step, so callers do not have to keep the pair consistent by hand.
    /// </summary>
    internal interface ISvgMarkerElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgLangSpace, ISvgExternalResourcesRequired, ISvgStylable, ISvgFitToViewBox
    {
        ISvgAnimatedLength RefX { get; }
        ISvgAnimatedLength RefY { get; }
        ISvgAnimatedEnumeration MarkerUnits { get; }
        ISvgAnimatedLength MarkerWidth { get; }
        ISvgAnimatedLength MarkerHeight { get; }
        ISvgAnimatedEnumeration OrientType { get; }
        ISvgAnimatedAngle OrientAngle { get; }
        void SetOrientToAuto();
        void SetOrientToAngle(ISvgAngle angle);
    }
    /// <summary>
    /// X and Y here are absolute coordinates of the new current point. The relative variant uses
    /// the same members as offsets from the current point.
    /// </summary>
    internal interface ISvgPathSegMovetoAbs : ISvgPathSeg
    {
        double X { get; set; }
        double Y { get; set; }
    }
    /// <summary>
    /// Unknown is 0. The two real members have text forms in SvgNames.Values, "userSpaceOnUse" and
    /// "objectBoundingBox".
    /// </summary>
    internal enum SvgUnitType : int
    {
        Unknown = 0,
        UserSpaceOnUse = 1,
        ObjectBoundingBox = 2,
    }
    /// <summary>
    /// The argument order of InitMouseEvent is ctrl, alt, shift, meta, which differs from the
    /// property order CtrlKey, ShiftKey, AltKey. Arguments have to be matched by name, not by
    /// position. Only the Ns variant takes altGraphKeyArg, as its last argument.
    /// </summary>
    internal interface IMouseEvent : IUiEvent, IEvent
    {
        long ScreenX { get; }
        long ScreenY { get; }
        long ClientX { get; }
        long ClientY { get; }
        bool CtrlKey { get; }
        bool ShiftKey { get; }
        bool AltKey { get; }
        bool MetaKey { get; }
        ushort Button { get; }
        IEventTarget RelatedTarget { get; }
        bool AltGraphKey { get; }
        void InitMouseEvent(string typeArg, bool canBubbleArg, bool cancelableArg, IAbstractView viewArg, long detailArg, long screenXArg, long screenYArg, long clientXArg, long clientYArg, bool ctrlKeyArg, bool altKeyArg, bool shiftKeyArg, bool metaKeyArg, ushort buttonArg, IEventTarget relatedTargetArg);
        void InitMouseEventNs(string namespaceUri, string typeArg, bool canBubbleArg, bool cancelableArg, IAbstractView viewArg, long detailArg, long screenXArg, long screenYArg, long clientXArg, long clientYArg, bool ctrlKeyArg, bool altKeyArg, bool shiftKeyArg, bool metaKeyArg, ushort buttonArg, IEventTarget relatedTargetArg, bool altGraphKeyArg);
    }
    /// <summary>
    /// Gives the imported style sheet, its media list and its href.
    /// </summary>
    internal interface ICssImportRule : ICssRule
    {
        ICssStyleSheet StyleSheet { get; }
        IMediaList Media { get; }
        string Href { get; }
    }
    /// <summary>
    /// A blittable-style description of a native bitmap. Struct fields keep their declared order by
    /// default, so this order fixes the layout seen by native code.
    /// </summary>
    internal struct NativeBitmapInfo
    {
        public int Width;
        public int Height;
        public int BitsPerPixel;
        public int Stride;
        /// <summary>
        /// When marshaled, Palette is laid out inline as 1024 bytes rather than as a pointer.
        /// Native code therefore sees a fixed-size block at this position.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 1024)]
        public byte[] Palette;
        /// <summary>
        /// Both pointers are nint, so their width and the offsets of fields after Palette follow
        /// the process bitness: 4 bytes in a 32-bit process, 8 in a 64-bit one.
        /// </summary>
        public nint Bits;
        public nint Handle;
    }
    /// <summary>
    /// Stores resources by Uri. GetInfo reads the BYC record for a Uri, and SetResource stores a
    /// record together with a content stream under that Uri.
    /// </summary>
    internal interface IResourceCache
    {
        BYC GetInfo(System.Uri uri);
        void SetResource(System.Uri uri, BYC info, System.IO.Stream stream);
    }
    /// <summary>
    /// The root of every element interface here. RenderingHint tells how the element is drawn,
    /// using SvgRenderingHint, whose None is 0.
    /// </summary>
    internal interface ISvgElement : OYC, UYC, QYC, VYC
    {
        string Id { get; set; }
        ISvgSvgElement OwnerSvgElement { get; }
        ISvgElement ViewportElement { get; }
        bool IsRenderable { get; }
        SvgRenderingHint RenderingHint { get; }
    }
    /// <summary>
    /// Unknown is 0, and the blend modes run from Normal (1) to Lighten (5).
    /// </summary>
    internal enum SvgBlendModeType : int
    {
        Unknown = 0,
        Normal = 1,
        Multiply = 2,
        Screen = 3,
        Darken = 4,
        Lighten = 5,
    }
    /// <summary>
    /// Describes a light at infinite distance by direction only. In SVG, Azimuth and Elevation are
    /// angles in degrees.
    /// </summary>
    internal interface ISvgFeDistantLightElement : ISvgElement, OYC, UYC, QYC, VYC
    {
        ISvgAnimatedNumber Azimuth { get; }
        ISvgAnimatedNumber Elevation { get; }
    }
    /// <summary>
    /// Extends ISvgColor, so a paint keeps ColorType and the color setters and adds PaintType and
    /// Uri. SetPaint sets the kind, the reference and both color strings in one call.
    /// </summary>
    internal interface ISvgPaint : ISvgColor, ICssValue
    {
        SvgPaintType PaintType { get; }
        string Uri { get; }
        void SetUri(string uri);
        void SetPaint(SvgPaintType paintType, string uri, string rgbColor, string iccColor);
    }
    internal interface ISvgPathSegMovetoRel : ISvgPathSeg
    {
        double X { get; set; }
        double Y { get; set; }
    }
    /// <summary>
    /// Unknown is 0. StrokeWidth (2) scales a marker by the stroke width, while UserSpaceOnUse (1)
    /// does not.
    /// </summary>
    internal enum SvgMarkerUnitType : int
    {
        Unknown = 0,
        UserSpaceOnUse = 1,
        StrokeWidth = 2,
    }
    /// <summary>
    /// RelatedNode, PrevValue, NewValue and AttrName describe one change. The Init methods take
    /// them in that order, after the usual type and flags.
    /// </summary>
    internal interface IMutationEvent : IEvent
    {
        QYC RelatedNode { get; }
        string PrevValue { get; }
        string NewValue { get; }
        string AttrName { get; }
        TKD AttrChange { get; }
        void InitMutationEvent(string typeArg, bool canBubbleArg, bool cancelableArg, QYC relatedNodeArg, string prevValueArg, string newValueArg, string attrNameArg, TKD attrChangeArg);
        void InitMutationEventNs(string namespaceUri, string typeArg, bool canBubbleArg, bool cancelableArg, QYC relatedNodeArg, string prevValueArg, string newValueArg, string attrNameArg, TKD attrChangeArg);
    }
    /// <summary>
    /// InsertRule returns the index the new rule ended up at, as a ulong, which matches the ulong
    /// index DeleteRule takes.
    /// </summary>
    internal interface ICssMediaRule : ICssRule
    {
        void DeleteRule(ulong index);
        ulong InsertRule(string rule, ulong index);
        ICssRuleList CssRules { get; }
        IMediaList Media { get; }
    }
    /// <summary>
    /// Unknown is 0. Members 1 to 6 follow the same order as the Set methods of ISvgTransform, from
    /// Matrix to SkewY.
    /// </summary>
    internal enum SvgTransformType : int
    {
        Unknown = 0,
        Matrix = 1,
        Translate = 2,
        Scale = 3,
        Rotate = 4,
        SkewX = 5,
        SkewY = 6,
    }
    /// <summary>
    /// Takes one named input through In1 and exposes nothing else of its own.
    /// </summary>
    internal interface ISvgFeTileElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgFilterPrimitiveStandardAttributes, ISvgStylable
    {
        ISvgAnimatedString In1 { get; }
    }
    /// <summary>
    /// Unknown is 0. Auto and Angle mirror the two set methods on ISvgMarkerElement.
    /// </summary>
    internal enum SvgMarkerOrientType : int
    {
        Unknown = 0,
        Auto = 1,
        Angle = 2,
    }
    /// <summary>
    /// There is no Unknown member, so an unassigned field reads as ClosePath (0). For every other
    /// member, odd values are absolute and even values are relative, and each pair is adjacent:
    /// ArcAbs is 9 and ArcRel is 10, so value &amp; 1 == 0 picks out the relative ones from 2
    /// upward.
    /// </summary>
    internal enum SvgPathSegType : int
    {
        ClosePath = 0,
        MovetoAbs = 1,
        MovetoRel = 2,
        LinetoAbs = 3,
        LinetoRel = 4,
        CurvetoCubicAbs = 5,
        CurvetoCubicRel = 6,
        CurvetoQuadraticAbs = 7,
        CurvetoQuadraticRel = 8,
        ArcAbs = 9,
        ArcRel = 10,
        LinetoHorizontalAbs = 11,
        LinetoHorizontalRel = 12,
        LinetoVerticalAbs = 13,
        LinetoVerticalRel = 14,
        CurvetoCubicSmoothAbs = 15,
        CurvetoCubicSmoothRel = 16,
        CurvetoQuadraticSmoothAbs = 17,
        CurvetoQuadraticSmoothRel = 18,
    }
    /// <summary>
    /// Does not inherit IEvent, unlike IMutationEvent. Code that holds an IEvent has to test for
    /// this interface separately.
    /// </summary>
    internal interface IMutationNameEvent
    {
        string PrevNamespaceUri { get; }
        string PrevNodeName { get; }
        void InitMutationNameEvent(string typeArg, bool canBubbleArg, bool cancelableArg, QYC relatedNodeArg, string prevNamespaceUriArg, string prevNodeNameArg);
        void InitMutationNameEventNs(string namespaceUri, string typeArg, bool canBubbleArg, bool cancelableArg, QYC relatedNodeArg, string prevNamespaceUriArg, string prevNodeNameArg);
    }
    /// <summary>
    /// Pairs a settable selector with its declarations.
    /// </summary>
    internal interface ICssStyleRule : ICssRule
    {
        ICssStyleDeclaration Style { get; }
        string SelectorText { get; set; }
    }
    /// <summary>
    /// OwnerElement is a System.Xml element, not one of the interfaces here. Specified tells
    /// whether the value was written in the source rather than supplied by default.
    /// </summary>
    internal interface IAttribute : QYC, VYC
    {
        System.Xml.XmlElement OwnerElement { get; }
        bool Specified { get; }
    }
    /// <summary>
    /// A single animated flag, mixed into element interfaces that can depend on external resources.
    /// </summary>
    internal interface ISvgExternalResourcesRequired
    {
        ISvgAnimatedBoolean ExternalResourcesRequired { get; }
    }
    /// <summary>
    /// Unknown is 0. Pad, Reflect and Repeat run from 1 to 3.
    /// </summary>
    internal enum SvgSpreadMethodType : int
    {
        Unknown = 0,
        Pad = 1,
        Reflect = 2,
        Repeat = 3,
    }
    /// <summary>
    /// Unknown is 0. Disable is 1 and Magnify is 2.
    /// </summary>
    internal enum SvgZoomAndPanType : int
    {
        Unknown = 0,
        Disable = 1,
        Magnify = 2,
    }
    /// <summary>
    /// Type is a settable string giving the script language, and the script source comes through
    /// ISvgUriReference.
    /// </summary>
    internal interface ISvgScriptElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgUriReference, ISvgExternalResourcesRequired
    {
        string Type { get; set; }
    }
    /// <summary>
    /// Data holds the text entered. The Init methods take it as the last argument.
    /// </summary>
    internal interface ITextEvent : IUiEvent, IEvent
    {
        string Data { get; }
        void InitTextEvent(string typeArg, bool canBubbleArg, bool cancelableArg, IAbstractView viewArg, string dataArg);
        void InitTextEventNs(string namespaceUri, string typeArg, bool canBubbleArg, bool cancelableArg, IAbstractView viewArg, string dataArg);
    }
    /// <summary>
    /// Each getter or setter takes the unit type, in WLD, to read or write in. A value is therefore
    /// read for a chosen unit rather than as a bare number. The typed getters return a counter, a
    /// rectangle or a color.
    /// </summary>
    internal interface ICssPrimitiveValue
    {
        WLD PrimitiveType { get; }
        void SetFloatValue(WLD unitType, double floatValue);
        double GetFloatValue(WLD unitType);
        void SetStringValue(WLD stringType, string stringValue);
        string GetStringValue();
        ICounter GetCounterValue();
        ICssRect GetRectValue();
        IRgbColor GetRgbColorValue();
    }
    /// <summary>
    /// Mixed into elements that map a view box onto their viewport. It exposes both the box and the
    /// aspect-ratio rule as animated values.
    /// </summary>
    internal interface ISvgFitToViewBox
    {
        ISvgAnimatedRect ViewBox { get; }
        ISvgAnimatedPreserveAspectRatio PreserveAspectRatio { get; }
    }
    /// <summary>
    /// Unknown is 0. Spacing adjusts only the gaps between glyphs, while SpacingAndGlyphs also
    /// stretches the glyphs.
    /// </summary>
    internal enum SvgLengthAdjustType : int
    {
        Unknown = 0,
        Spacing = 1,
        SpacingAndGlyphs = 2,
    }
    /// <summary>
    /// Extends IDocument with SVG-level facts: title, referrer, domain, URL, the root svg element
    /// and the owning ISvgWindow.
    /// </summary>
    internal interface ISvgDocument : IDocument, QYC, VYC
    {
        string Title { get; }
        string Referrer { get; }
        string Domain { get; }
        string Url { get; }
        ISvgSvgElement RootElement { get; }
        ISvgWindow Window { get; }
    }
    /// <summary>
    /// Members 5 to 8 combine a URI reference with a fallback, named by the rest of each member:
    /// UriNone (5), UriCurrentColor (6), UriRgbColor (7) and UriRgbColorIccColor (8). Uri (9)
    /// stands alone.
    /// </summary>
    internal enum SvgPaintType : int
    {
        Unknown = 0,
        RgbColor = 1,
        RgbColorIccColor = 2,
        None = 3,
        CurrentColor = 4,
        UriNone = 5,
        UriCurrentColor = 6,
        UriRgbColor = 7,
        UriRgbColorIccColor = 8,
        Uri = 9,
    }
    /// <summary>
    /// Keeps base points and animated points as separate lists.
    /// </summary>
    internal interface ISvgAnimatedPoints
    {
        ISvgPointList Points { get; }
        ISvgPointList AnimatedPoints { get; }
    }
    /// <summary>
    /// View is the abstract view the event came from. Detail is a long whose meaning depends on the
    /// event type.
    /// </summary>
    internal interface IUiEvent : IEvent
    {
        IAbstractView View { get; }
        long Detail { get; }
        void InitUiEvent(string typeArg, bool canBubbleArg, bool cancelableArg, IAbstractView viewArg, long detailArg);
        void InitUiEventNs(string namespaceUri, string typeArg, bool canBubbleArg, bool cancelableArg, IAbstractView viewArg, long detailArg);
    }
    /// <summary>
    /// Each side is a full ICssPrimitiveValue, so the four sides can carry different units.
    /// </summary>
    internal interface ICssRect
    {
        ICssPrimitiveValue Top { get; }
        ICssPrimitiveValue Right { get; }
        ICssPrimitiveValue Bottom { get; }
        ICssPrimitiveValue Left { get; }
    }
    /// <summary>
    /// ColorProfile names the profile, and ColorNumbers holds the component values in order.
    /// </summary>
    internal interface ISvgIccColor
    {
        ISvgNumberList ColorNumbers { get; }
        string ColorProfile { get; set; }
    }
    /// <summary>
    /// Unknown is 0. Align (1) places glyphs along the path, while Stretch (2) bends them to it.
    /// </summary>
    internal enum SvgTextPathMethodType : int
    {
        Unknown = 0,
        Align = 1,
        Stretch = 2,
    }
    /// <summary>
    /// Mirrors the tree of elements cloned by a use element. Each instance links back to its source
    /// element and its use element, and offers parent, child and sibling navigation.
    /// </summary>
    internal interface ISvgElementInstance
    {
        ISvgElement CorrespondingElement { get; }
        ISvgUseElement CorrespondingUseElement { get; }
        ISvgElementInstance ParentNode { get; }
        ISvgElementInstanceList ChildNodes { get; }
        ISvgElementInstance FirstChild { get; }
        ISvgElementInstance LastChild { get; }
        ISvgElementInstance PreviousSibling { get; }
        ISvgElementInstance NextSibling { get; }
    }
    /// <summary>
    /// Holds four views of the same path: base and animated, each in raw and normalized form. In
    /// SVG, the normalized lists use only absolute moveto, lineto, cubic curveto and closepath
    /// segments.
    /// </summary>
    internal interface ISvgAnimatedPathData
    {
        ISvgPathSegList PathSegList { get; }
        ISvgPathSegList NormalizedPathSegList { get; }
        ISvgPathSegList AnimatedPathSegList { get; }
        ISvgPathSegList AnimatedNormalizedPathSegList { get; }
    }
    /// <summary>
    /// Centre and radius are animated lengths.
    /// </summary>
    internal interface ISvgCircleElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgTests, ISvgLangSpace, ISvgExternalResourcesRequired, ISvgStylable, ISvgTransformable, ISvgLocatable, IEventTarget
    {
        ISvgAnimatedLength Cx { get; }
        ISvgAnimatedLength Cy { get; }
        ISvgAnimatedLength R { get; }
    }
    /// <summary>
    /// Unknown is 0. Duplicate, Wrap and None run from 1 to 3.
    /// </summary>
    internal enum SvgEdgeModeType : int
    {
        Unknown = 0,
        Duplicate = 1,
        Wrap = 2,
        None = 3,
    }
    /// <summary>
    /// Backed by ulong, not int. Storing a value in an int needs an explicit cast.
    /// </summary>
    internal enum KeyLocation : ulong
    {
        Standard = 0,
        Left = 1,
        Right = 2,
        NumPad = 3,
        Mobile = 4,
    }
    internal interface ICssRule
    {
        ICssStyleSheet ParentStyleSheet { get; }
        ICssRule ParentRule { get; }
        XLD Type { get; }
        string CssText { get; set; }
    }
    /// <summary>
    /// The states run upward from 0 in load order, so Complete (3) is the highest value.
    /// </summary>
    internal enum DocumentLoadState : int
    {
        Uninitialized = 0,
        Loading = 1,
        Interactive = 2,
        Complete = 3,
    }
    /// <summary>
    /// Both strings are settable. They hold the xml:lang and xml:space values.
    /// </summary>
    internal interface ISvgLangSpace
    {
        string XmlLang { get; set; }
        string XmlSpace { get; set; }
    }
    /// <summary>
    /// Unknown is 0. Number (1) is a unitless length, and Percentage (2) depends on a reference
    /// size.
    /// </summary>
    internal enum SvgLengthType : int
    {
        Unknown = 0,
        Number = 1,
        Percentage = 2,
        Ems = 3,
        Exs = 4,
        Px = 5,
        Cm = 6,
        Mm = 7,
        In = 8,
        Pt = 9,
        Pc = 10,
    }
    /// <summary>
    /// Length and the Item index are ulong.
    /// </summary>
    internal interface ISvgElementInstanceList
    {
        ulong Length { get; }
        ISvgElementInstance Item(ulong index);
    }
    /// <summary>
    /// Combines path data with length queries and one factory method per segment kind.
    /// GetPathSegAtLength returns an int index into the path's ISvgPathSegList.
    /// </summary>
    internal interface ISvgPathElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgTests, ISvgLangSpace, ISvgExternalResourcesRequired, ISvgStylable, ISvgTransformable, ISvgLocatable, ISvgAnimatedPathData, IEventTarget
    {
        ISvgAnimatedNumber PathLength { get; }
        double GetTotalLength();
        ISvgPoint GetPointAtLength(double distance);
        int GetPathSegAtLength(double distance);
        NED CreateSvgPathSegClosePath();
        ISvgPathSegMovetoAbs CreateSvgPathSegMovetoAbs(double x, double y);
        ISvgPathSegMovetoRel CreateSvgPathSegMovetoRel(double x, double y);
        WED CreateSvgPathSegLinetoAbs(double x, double y);
        ZED CreateSvgPathSegLinetoRel(double x, double y);
        ISvgPathSegCurvetoCubicAbs CreateSvgPathSegCurvetoCubicAbs(double x, double y, double x1, double y1, double x2, double y2);
        ISvgPathSegCurvetoCubicRel CreateSvgPathSegCurvetoCubicRel(double x, double y, double x1, double y1, double x2, double y2);
        SED CreateSvgPathSegCurvetoQuadraticAbs(double x, double y, double x1, double y1);
        TED CreateSvgPathSegCurvetoQuadraticRel(double x, double y, double x1, double y1);
        ISvgPathSegArcAbs CreateSvgPathSegArcAbs(double x, double y, double r1, double r2, double angle, bool largeArcFlag, bool sweepFlag);
        ISvgPathSegArcRel CreateSvgPathSegArcRel(double x, double y, double r1, double r2, double angle, bool largeArcFlag, bool sweepFlag);
        XED CreateSvgPathSegLinetoHorizontalAbs(double x);
        YED CreateSvgPathSegLinetoHorizontalRel(double x);
        ISvgPathSegLinetoVerticalAbs CreateSvgPathSegLinetoVerticalAbs(double y);
        ISvgPathSegLinetoVerticalRel CreateSvgPathSegLinetoVerticalRel(double y);
        ISvgPathSegCurvetoCubicSmoothAbs CreateSvgPathSegCurvetoCubicSmoothAbs(double x, double y, double x2, double y2);
        ISvgPathSegCurvetoCubicSmoothRel CreateSvgPathSegCurvetoCubicSmoothRel(double x, double y, double x2, double y2);
        UED CreateSvgPathSegCurvetoQuadraticSmoothAbs(double x, double y);
        VED CreateSvgPathSegCurvetoQuadraticSmoothRel(double x, double y);
    }
    /// <summary>
    /// Centre and both radii are separate animated lengths.
    /// </summary>
    internal interface ISvgEllipseElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgTests, ISvgLangSpace, ISvgExternalResourcesRequired, ISvgStylable, ISvgTransformable, ISvgLocatable, IEventTarget
    {
        ISvgAnimatedLength Cx { get; }
        ISvgAnimatedLength Cy { get; }
        ISvgAnimatedLength Rx { get; }
        ISvgAnimatedLength Ry { get; }
    }
    /// <summary>
    /// Length and the indexer use ulong.
    /// </summary>
    internal interface ICssRuleList
    {
        ulong Length { get; }
        ICssRule this[ulong index] { get; }
    }
    /// <summary>
    /// Unknown is 0, and the intents run from Auto (1) to AbsoluteColorimetric (5).
    /// </summary>
    internal enum SvgRenderingIntentType : int
    {
        Unknown = 0,
        Auto = 1,
        Perceptual = 2,
        RelativeColorimetric = 3,
        Saturation = 4,
        AbsoluteColorimetric = 5,
    }
    /// <summary>
    /// The node factory for a document. Elements and attributes can be created with or without a
    /// namespace, and GetElementById returns an OYC.
    /// </summary>
    internal interface IDocument : QYC, VYC
    {
        LYC DocumentType { get; }
        NYC Implementation { get; }
        OYC DocumentElement { get; }
        OYC CreateElement(string tagName);
        KYC CreateDocumentFragment();
        TYC CreateTextNode(string data);
        IYC CreateComment(string data);
        GYC CreateCDataSection(string data);
        SYC CreateProcessingInstruction(string target, string data);
        IAttribute CreateAttribute(string name);
        PYC CreateEntityReference(string name);
        INodeList GetElementsByTagName(string tagName);
        QYC ImportNode(QYC importedNode, bool deep);
        OYC CreateElementNs(string namespaceUri, string qualifiedName);
        IAttribute CreateAttributeNs(string namespaceUri, string qualifiedName);
        INodeList GetElementsByTagNameNs(string namespaceUri, string localName);
        OYC GetElementById(string elementId);
    }
    /// <summary>
    /// Value is the length in user units, while ValueInSpecifiedUnits is the number in UnitType. In
    /// SVG, NewValueSpecifiedUnits(Cm, 2.54) followed by ConvertToSpecifiedUnits(Mm) leaves 25.4 in
    /// specified units while Value stays the same.
    /// </summary>
    internal interface ISvgLength
    {
        SvgLengthType UnitType { get; }
        double Value { get; set; }
        double ValueInSpecifiedUnits { get; set; }
        string ValueAsString { get; set; }
        void NewValueSpecifiedUnits(SvgLengthType unitType, double valueInSpecifiedUnits);
        void ConvertToSpecifiedUnits(SvgLengthType unitType);
    }
    /// <summary>
    /// Unknown is 0. Meet (1) fits the whole view box inside the viewport, and Slice (2) fills the
    /// viewport and may crop.
    /// </summary>
    internal enum SvgMeetOrSlice : int
    {
        Unknown = 0,
        Meet = 1,
        Slice = 2,
    }
    /// <summary>
    /// SetStdDeviation sets both axes in one call, taking floats.
    /// </summary>
    internal interface ISvgFeGaussianBlurElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgFilterPrimitiveStandardAttributes, ISvgStylable
    {
        ISvgAnimatedString In1 { get; }
        ISvgAnimatedNumber StdDeviationX { get; }
        ISvgAnimatedNumber StdDeviationY { get; }
        void SetStdDeviation(float stdDeviationX, float stdDeviationY);
    }
    /// <summary>
    /// Every segment reports its kind both as a number and as a letter. In SVG the letter is
    /// uppercase for absolute and lowercase for relative, matching the letter constants in
    /// SvgNames.Attributes such as "M" and "m".
    /// </summary>
    internal interface ISvgPathSeg
    {
        SvgPathSegType PathSegType { get; }
        string PathSegTypeAsLetter { get; }
    }
    /// <summary>
    /// Both end points are animated lengths.
    /// </summary>
    internal interface ISvgLineElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgTests, ISvgLangSpace, ISvgExternalResourcesRequired, ISvgStylable, ISvgTransformable, ISvgLocatable, IEventTarget
    {
        ISvgAnimatedLength X1 { get; }
        ISvgAnimatedLength Y1 { get; }
        ISvgAnimatedLength X2 { get; }
        ISvgAnimatedLength Y2 { get; }
    }
    /// <summary>
    /// The ulong indexer returns a property name, not a value. GetPropertyValue turns a name into
    /// its value, and Length bounds the index.
    /// </summary>
    internal interface ICssStyleDeclaration
    {
        void SetProperty(string propertyName, string value, string priority);
        string GetPropertyValue(string propertyName);
        string RemoveProperty(string propertyName);
        ICssValue GetPropertyCssValue(string propertyName);
        string GetPropertyPriority(string propertyName);
        ICssRule ParentRule { get; }
        ulong Length { get; }
        string CssText { get; set; }
        string this[ulong index] { get; }
    }
    /// <summary>
    /// Indices are uint. FromString fills the list from text.
    /// </summary>
    internal interface ISvgLengthList
    {
        uint NumberOfItems { get; }
        void Clear();
        ISvgLength Initialize(ISvgLength newItem);
        ISvgLength GetItem(uint index);
        ISvgLength InsertItemBefore(ISvgLength newItem, uint index);
        ISvgLength ReplaceItem(ISvgLength newItem, uint index);
        ISvgLength RemoveItem(uint index);
        ISvgLength AppendItem(ISvgLength newItem);
        void FromString(string value);
    }
    /// <summary>
    /// Unknown is 0, and Auto and Exact follow.
    /// </summary>
    internal enum SvgTextPathSpacingType : int
    {
        Unknown = 0,
        Auto = 1,
        Exact = 2,
    }
    /// <summary>
    /// Position, size and aspect-ratio handling are animated. ColorProfile returns the profile
    /// element in use.
    /// </summary>
    internal interface ISvgImageElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgTests, ISvgStylable, ISvgTransformable, ISvgLocatable, ISvgLangSpace, ISvgExternalResourcesRequired
    {
        ISvgAnimatedLength X { get; }
        ISvgAnimatedLength Y { get; }
        ISvgAnimatedLength Width { get; }
        ISvgAnimatedLength Height { get; }
        ISvgAnimatedPreserveAspectRatio PreserveAspectRatio { get; }
        ISvgColorProfileElement ColorProfile { get; }
    }
    /// <summary>
    /// Adds aspect-ratio handling to the filter primitive attributes. The image comes through
    /// ISvgUriReference.
    /// </summary>
    internal interface ISvgFeImageElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgUriReference, ISvgLangSpace, ISvgExternalResourcesRequired, ISvgFilterPrimitiveStandardAttributes, ISvgStylable
    {
        ISvgAnimatedPreserveAspectRatio PreserveAspectRatio { get; }
    }
    /// <summary>
    /// X and Y are the absolute end point, R1 and R2 the radii, and Angle the rotation of the x
    /// axis. In SVG, the two flags choose one of the four arcs that fit these values.
    /// </summary>
    internal interface ISvgPathSegArcAbs : ISvgPathSeg
    {
        double X { get; set; }
        double Y { get; set; }
        double R1 { get; set; }
        double R2 { get; set; }
        double Angle { get; set; }
        bool LargeArcFlag { get; set; }
        bool SweepFlag { get; set; }
    }
    /// <summary>
    /// Exposes the document's style sheets as an IStyleSheetList.
    /// </summary>
    internal interface IDocumentStyle
    {
        IStyleSheetList StyleSheets { get; }
    }
    /// <summary>
    /// Pairs a settable page selector with its declarations.
    /// </summary>
    internal interface ICssPageRule : ICssRule
    {
        string SelectorText { get; set; }
        ICssStyleDeclaration Style { get; }
    }
    /// <summary>
    /// The untyped counterpart of the typed lists. Items go in and come out as object, and indices
    /// are ulong.
    /// </summary>
    internal interface ISvgList
    {
        ulong NumberOfItems { get; }
        void Clear();
        object Initialize(object newItem);
        object GetItem(ulong index);
        object InsertItemBefore(object newItem, ulong index);
        object ReplaceItem(object newItem, ulong index);
        object RemoveItem(ulong index);
        object AppendItem(object newItem);
    }
    /// <summary>
    /// The nine alignment members are numbered row by row: the value is 2 + x + 3·y, where x and y
    /// are 0 for Min, 1 for Mid and 2 for Max. For example, XMidYMax has x = 1 and y = 2, which
    /// gives 9.
    /// </summary>
    internal enum SvgPreserveAspectRatioType : int
    {
        Unknown = 0,
        None = 1,
        XMinYMin = 2,
        XMidYMin = 3,
        XMaxYMin = 4,
        XMinYMid = 5,
        XMidYMid = 6,
        XMaxYMid = 7,
        XMinYMax = 8,
        XMidYMax = 9,
        XMaxYMax = 10,
    }
    /// <summary>
    /// The root svg element. It adds viewport size, zoom and pan, redraw control, animation timing,
    /// hit queries and factories for the value types in this namespace.
    /// </summary>
    internal interface ISvgSvgElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgTests, ISvgLangSpace, ISvgExternalResourcesRequired, ISvgStylable, ISvgLocatable, ISvgFitToViewBox, YAD, IEventTarget
    {
        ISvgAnimatedLength X { get; }
        ISvgAnimatedLength Y { get; }
        ISvgAnimatedLength Width { get; }
        ISvgAnimatedLength Height { get; }
        string ContentScriptType { get; set; }
        string ContentStyleType { get; set; }
        ISvgRect Viewport { get; }
        float PixelUnitToMillimeterX { get; }
        float PixelUnitToMillimeterY { get; }
        float ScreenPixelToMillimeterX { get; }
        float ScreenPixelToMillimeterY { get; }
        bool UseCurrentView { get; set; }
        ISvgViewSpec CurrentView { get; }
        float CurrentScale { get; set; }
        ISvgPoint CurrentTranslate { get; }
        /// <summary>
        /// Returns an int handle that UnsuspendRedraw takes back. UnsuspendRedrawAll releases all
        /// handles at once.
        /// </summary>
        int SuspendRedraw(int maxWaitMilliseconds);
        void UnsuspendRedraw(int suspendHandleId);
        void UnsuspendRedrawAll();
        void ForceRedraw();
        void PauseAnimations();
        void UnpauseAnimations();
        bool AnimationsPaused();
        float CurrentTime { get; set; }
        /// <summary>
        /// Returns a System.Xml node list rather than a typed element list.
        /// </summary>
        System.Xml.XmlNodeList GetIntersectionList(ISvgRect rect, ISvgElement referenceElement);
        System.Xml.XmlNodeList GetEnclosureList(ISvgRect rect, ISvgElement referenceElement);
        bool CheckIntersection(ISvgElement element, ISvgRect rect);
        bool CheckEnclosure(ISvgElement element, ISvgRect rect);
        void DeselectAll();
        ISvgNumber CreateSvgNumber();
        ISvgLength CreateSvgLength();
        ISvgAngle CreateSvgAngle();
        ISvgPoint CreateSvgPoint();
        ISvgMatrix CreateSvgMatrix();
        ISvgRect CreateSvgRect();
        ISvgTransform CreateSvgTransform();
        ISvgTransform CreateSvgTransformFromMatrix(ISvgMatrix matrix);
        System.Xml.XmlElement GetElementById(string elementId);
    }
    /// <summary>
    /// The same members as the absolute arc, but X and Y are offsets from the current point.
    /// </summary>
    internal interface ISvgPathSegArcRel : ISvgPathSeg
    {
        double X { get; set; }
        double Y { get; set; }
        double R1 { get; set; }
        double R2 { get; set; }
        double Angle { get; set; }
        bool LargeArcFlag { get; set; }
        bool SweepFlag { get; set; }
    }
    /// <summary>
    /// Links a node to the one style sheet it brings in.
    /// </summary>
    internal interface ILinkStyle
    {
        IStyleSheet Sheet { get; }
    }
    /// <summary>
    /// CssRules can be set here, while ICssMediaRule exposes it get-only. InsertRule returns the
    /// ulong index that DeleteRule takes.
    /// </summary>
    internal interface ICssStyleSheet : IStyleSheet
    {
        void DeleteRule(ulong index);
        ulong InsertRule(string rule, ulong index);
        ICssRuleList CssRules { get; set; }
        ICssRule OwnerRule { get; }
    }
    /// <summary>
    /// GetCtm and GetScreenCtm return an element's transform to its viewport and to the screen.
    /// GetTransformToElement returns the transform into another element's space.
    /// </summary>
    internal interface ISvgLocatable
    {
        ISvgElement NearestViewportElement { get; }
        ISvgElement FarthestViewportElement { get; }
        ISvgRect GetBBox();
        ISvgMatrix GetCtm();
        ISvgMatrix GetScreenCtm();
        ISvgMatrix GetTransformToElement(ISvgElement element);
    }
    /// <summary>
    /// None is 0, so an element without an assigned hint reads as None.
    /// </summary>
    internal enum SvgRenderingHint : int
    {
        None = 0,
        Shape = 1,
        Image = 2,
        Text = 3,
        Clipping = 4,
        Masking = 5,
        Containment = 6,
        Marker = 7,
    }
    /// <summary>
    /// Names one input of a merge by In1.
    /// </summary>
    internal interface ISvgFeMergeNodeElement : ISvgElement, OYC, UYC, QYC, VYC
    {
        ISvgAnimatedString In1 { get; }
    }
    /// <summary>
    /// Position, size and corner radii are animated lengths.
    /// </summary>
    internal interface ISvgRectElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgTests, ISvgLangSpace, ISvgExternalResourcesRequired, ISvgStylable, ISvgTransformable, ISvgLocatable, IEventTarget
    {
        ISvgAnimatedLength X { get; }
        ISvgAnimatedLength Y { get; }
        ISvgAnimatedLength Rx { get; }
        ISvgAnimatedLength Ry { get; }
        ISvgAnimatedLength Width { get; }
        ISvgAnimatedLength Height { get; }
    }
    /// <summary>
    /// Media can be added or removed by name. The ulong indexer and Length list them, and MediaText
    /// is the whole list as text.
    /// </summary>
    internal interface IMediaList
    {
        void DeleteMedium(string oldMedium);
        void AppendMedium(string newMedium);
        ulong Length { get; }
        string MediaText { get; set; }
        string this[ulong index] { get; }
    }
    /// <summary>
    /// Wraps one settable double.
    /// </summary>
    internal interface ISvgNumber
    {
        double Value { get; set; }
    }
    /// <summary>
    /// Ltr is 0 and is the default.
    /// </summary>
    internal enum SvgTextDirection : int
    {
        Ltr = 0,
        Rtl = 1,
    }
    /// <summary>
    /// Operator holds an erode or dilate choice, whose members are listed in
    /// SvgMorphologyOperatorType. RadiusX and RadiusY set the size on each axis.
    /// </summary>
    internal interface ISvgFeMorphologyElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgFilterPrimitiveStandardAttributes, ISvgStylable
    {
        ISvgAnimatedString In1 { get; }
        ISvgAnimatedEnumeration Operator { get; }
        ISvgAnimatedNumber RadiusX { get; }
        ISvgAnimatedNumber RadiusY { get; }
    }
    /// <summary>
    /// X and Y are the end point. In SVG, X1, Y1 and X2, Y2 are the first and second control
    /// points, all absolute.
    /// </summary>
    internal interface ISvgPathSegCurvetoCubicAbs : ISvgPathSeg
    {
        double X { get; set; }
        double Y { get; set; }
        double X1 { get; set; }
        double Y1 { get; set; }
        double X2 { get; set; }
        double Y2 { get; set; }
    }
    /// <summary>
    /// Disabled is the only settable member. OwnerNode is a System.Xml node.
    /// </summary>
    internal interface IStyleSheet
    {
        IMediaList Media { get; }
        string Type { get; }
        string Href { get; }
        IStyleSheet ParentStyleSheet { get; }
        System.Xml.XmlNode OwnerNode { get; }
        bool Disabled { get; set; }
        string Title { get; }
    }
    /// <summary>
    /// Pairs the text of a value with its kind, in YLD.
    /// </summary>
    internal interface ICssValue
    {
        string CssText { get; set; }
        YLD CssValueType { get; }
    }
    /// <summary>
    /// Document returns an IDocumentView, whose DefaultView leads back to an IAbstractView, so the
    /// two interfaces refer to each other.
    /// </summary>
    internal interface IAbstractView
    {
        IDocumentView Document { get; }
    }
    /// <summary>
    /// Indices are uint. FromString fills the list from text.
    /// </summary>
    internal interface ISvgNumberList
    {
        uint NumberOfItems { get; }
        void Clear();
        ISvgNumber Initialize(ISvgNumber newItem);
        ISvgNumber GetItem(uint index);
        ISvgNumber InsertItemBefore(ISvgNumber newItem, uint index);
        ISvgNumber ReplaceItem(ISvgNumber newItem, uint index);
        ISvgNumber RemoveItem(uint index);
        ISvgNumber AppendItem(ISvgNumber newItem);
        void FromString(string value);
    }
    /// <summary>
    /// Visible is 0 and is the default.
    /// </summary>
    internal enum SvgVisibility : int
    {
        Visible = 0,
        Hidden = 1,
    }
    /// <summary>
    /// Shifts the input named by In1 by Dx and Dy.
    /// </summary>
    internal interface ISvgFeOffsetElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgFilterPrimitiveStandardAttributes, ISvgStylable
    {
        ISvgAnimatedString In1 { get; }
        ISvgAnimatedNumber Dx { get; }
        ISvgAnimatedNumber Dy { get; }
    }
    /// <summary>
    /// The same members as the absolute cubic, each taken as an offset from the current point.
    /// </summary>
    internal interface ISvgPathSegCurvetoCubicRel : ISvgPathSeg
    {
        double X { get; set; }
        double Y { get; set; }
        double X1 { get; set; }
        double Y1 { get; set; }
        double X2 { get; set; }
        double Y2 { get; set; }
    }
    /// <summary>
    /// Unknown is 0. Erode (1) shrinks shapes and Dilate (2) grows them.
    /// </summary>
    internal enum SvgMorphologyOperatorType : int
    {
        Unknown = 0,
        Erode = 1,
        Dilate = 2,
    }
    /// <summary>
    /// Length and the indexer use ulong.
    /// </summary>
    internal interface IStyleSheetList
    {
        ulong Length { get; }
        IStyleSheet this[ulong index] { get; }
    }
    /// <summary>
    /// FireEvent is separate from DispatchEvent, which IEventTarget declares with a bool result,
    /// while FireEvent returns nothing.
    /// </summary>
    internal interface IEventTargetSupport : IEventTarget
    {
        void FireEvent(IEvent evt);
    }
    /// <summary>
    /// Length and the indexer use ulong. Each item is itself an ICssValue.
    /// </summary>
    internal interface ICssValueList : ICssValue
    {
        ulong Length { get; }
        ICssValue this[ulong index] { get; }
    }
    /// <summary>
    /// Butt is 0 and is the default. The text forms "butt", "round" and "square" appear in
    /// SvgNames.Values.
    /// </summary>
    internal enum SvgStrokeLineCap : int
    {
        Butt = 0,
        Round = 1,
        Square = 2,
    }
    /// <summary>
    /// DefaultView leads back to the abstract view of this document view.
    /// </summary>
    internal interface IDocumentView
    {
        IAbstractView DefaultView { get; }
    }
    /// <summary>
    /// All four members can be set, so anyone holding the object can change it.
    /// </summary>
    internal interface ISvgRect
    {
        double X { get; set; }
        double Y { get; set; }
        double Width { get; set; }
        double Height { get; set; }
    }
    /// <summary>
    /// Has no member for 0. A default-initialized field holds 0, which matches neither
    /// OptimizeSpeed (1) nor OptimizeQuality (2).
    /// </summary>
    internal enum SvgImageRenderingMode : int
    {
        OptimizeSpeed = 1,
        OptimizeQuality = 2,
    }
    /// <summary>
    /// InstanceRoot and AnimatedInstanceRoot are the roots of the ISvgElementInstance trees for the
    /// referenced content.
    /// </summary>
    internal interface ISvgUseElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgUriReference, ISvgTests, ISvgStylable, ISvgLangSpace, ISvgExternalResourcesRequired, ISvgTransformable, ISvgLocatable, IEventTarget
    {
        ISvgAnimatedLength X { get; }
        ISvgAnimatedLength Y { get; }
        ISvgAnimatedLength Width { get; }
        ISvgAnimatedLength Height { get; }
        ISvgElementInstance InstanceRoot { get; }
        ISvgElementInstance AnimatedInstanceRoot { get; }
    }
    /// <summary>
    /// Places a light at a point given by three animated numbers.
    /// </summary>
    internal interface ISvgFePointLightElement : ISvgElement, OYC, UYC, QYC, VYC
    {
        ISvgAnimatedNumber X { get; }
        ISvgAnimatedNumber Y { get; }
        ISvgAnimatedNumber Z { get; }
    }
    /// <summary>
    /// Has no first control point. In SVG it is the reflection of the previous segment's second
    /// control point.
    /// </summary>
    internal interface ISvgPathSegCurvetoCubicSmoothAbs : ISvgPathSeg
    {
        double X { get; set; }
        double Y { get; set; }
        double X2 { get; set; }
        double Y2 { get; set; }
    }
    /// <summary>
    /// Miter is 0 and is the default. Round is 1 here and also 1 in SvgStrokeLineCap, but the two
    /// enums do not convert to each other implicitly.
    /// </summary>
    internal enum SvgStrokeLineJoin : int
    {
        Miter = 0,
        Round = 1,
        Bevel = 2,
    }
    /// <summary>
    /// Returns the computed style of a System.Xml element, optionally for a pseudo-element.
    /// </summary>
    internal interface IViewCss
    {
        ICssStyleDeclaration GetComputedStyle(System.Xml.XmlElement element, string pseudoElement);
    }
    /// <summary>
    /// Target names where the link opens, and the link address comes through ISvgUriReference.
    /// </summary>
    internal interface ISvgAElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgUriReference, ISvgTests, ISvgLangSpace, ISvgExternalResourcesRequired, ISvgStylable, ISvgTransformable, ISvgLocatable, IEventTarget
    {
        ISvgAnimatedString Target { get; }
    }
    /// <summary>
    /// The only typed list here that is also enumerable, so it can be used in foreach. Indices are
    /// uint.
    /// </summary>
    internal interface ISvgStringList : System.Collections.Generic.IEnumerable<string>, System.Collections.IEnumerable
    {
        uint NumberOfItems { get; }
        void Clear();
        string Initialize(string newItem);
        string GetItem(uint index);
        string InsertItemBefore(string newItem, uint index);
        string ReplaceItem(string newItem, uint index);
        string RemoveItem(uint index);
        string AppendItem(string newItem);
        void FromString(string value);
    }
    /// <summary>
    /// Start is 0 and is the default. The text forms "start", "middle" and "end" appear in
    /// SvgNames.Values.
    /// </summary>
    internal enum SvgTextAnchor : int
    {
        Start = 0,
        Middle = 1,
        End = 2,
    }
    /// <summary>
    /// GradientUnits and SpreadMethod hold choices whose members are listed in SvgUnitType and
    /// SvgSpreadMethodType. GradientTransform is an animated transform list.
    /// </summary>
    internal interface ISvgGradientElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgUriReference, ISvgExternalResourcesRequired, ISvgStylable
    {
        ISvgAnimatedEnumeration GradientUnits { get; }
        ISvgAnimatedTransformList GradientTransform { get; }
        ISvgAnimatedEnumeration SpreadMethod { get; }
    }
    /// <summary>
    /// The lighting constants are animated numbers, and the input is named by In1.
    /// </summary>
    internal interface ISvgFeSpecularLightingElement : ISvgElement, OYC, UYC, QYC, VYC, ISvgFilterPrimitiveStandardAttributes, ISvgStylable
    {
        ISvgAnimatedString In1 { get; }
        ISvgAnimatedNumber SurfaceScale { get; }
        ISvgAnimatedNumber SpecularConstant { get; }
        ISvgAnimatedNumber SpecularExponent { get; }
    }
    /// <summary>
    /// Like the absolute smooth cubic, but X, Y, X2 and Y2 are offsets from the current point.
    /// </summary>
    internal interface ISvgPathSegCurvetoCubicSmoothRel : ISvgPathSeg
    {
        double X { get; set; }
        double Y { get; set; }
        double X2 { get; set; }
        double Y2 { get; set; }
    }
    /// <summary>
    /// Groups name strings into Elements, Attributes and Values. Because they are const, their
    /// values are written into each use at compile time, and comparisons with XML names are
    /// case-sensitive.
    /// </summary>
    internal static class SvgNames
    {
        internal static class Elements
        {
            /// <summary>
            /// "a" also appears as Attributes.ArcRelative, so a bare string match cannot tell an
            /// anchor element from a relative arc command without knowing the context.
            /// </summary>
            public const string Anchor = "a";
            public const string Circle = "circle";
            /// <summary>
            /// Differs from Attributes.ClipPath: the element is "clipPath" and the property is
            /// "clip-path".
            /// </summary>
            public const string ClipPath = "clipPath";
            public const string Defs = "defs";
            public const string Desc = "desc";
            public const string Ellipse = "ellipse";
            public const string Group = "g";
            public const string Image = "image";
            public const string Line = "line";
            public const string LinearGradient = "linearGradient";
            public const string Marker = "marker";
            public const string Mask = "mask";
            public const string Metadata = "metadata";
            public const string Rect = "rect";
            public const string Path = "path";
            public const string Pattern = "pattern";
            public const string Polyline = "polyline";
            public const string Polygon = "polygon";
            public const string RadialGradient = "radialGradient";
            public const string Script = "script";
            public const string Stop = "stop";
            public const string Svg = "svg";
            public const string Switch = "switch";
            public const string Symbol = "symbol";
            public const string Text = "text";
            public const string TextPath = "textPath";
            public const string Title = "title";
            public const string TRef = "tref";
            public const string TSpan = "tspan";
            public const string Use = "use";
            /// <summary>
            /// The only element name here that contains a hyphen.
            /// </summary>
            public const string ColorProfile = "color-profile";
        }
        internal static class Attributes
        {
            public const string Id = "id";
            public const string X = "x";
            public const string Cx = "cx";
            public const string Rx = "rx";
            public const string R = "r";
            public const string X1 = "x1";
            public const string X2 = "x2";
            public const string Fx = "fx";
            public const string Y = "y";
            public const string Cy = "cy";
            public const string Ry = "ry";
            public const string Y1 = "y1";
            public const string Y2 = "y2";
            public const string Fy = "fy";
            public const string Width = "width";
            public const string Height = "height";
            public const string ViewBox = "viewBox";
            public const string Fill = "fill";
            public const string FillOpacity = "fill-opacity";
            public const string FillRule = "fill-rule";
            public const string Offset = "offset";
            public const string Opacity = "opacity";
            public const string StopColor = "stop-color";
            public const string StopOpacity = "stop-opacity";
            public const string Style = "style";
            public const string Stroke = "stroke";
            public const string StrokeOpacity = "stroke-opacity";
            public const string StrokeDashArray = "stroke-dasharray";
            public const string StrokeDashOffset = "stroke-dashoffset";
            public const string StrokeWidth = "stroke-width";
            public const string StrokeLineCap = "stroke-linecap";
            public const string StrokeLineJoin = "stroke-linejoin";
            public const string FontFamily = "font-family";
            public const string FontSize = "font-size";
            public const string FontStretch = "font-stretch";
            public const string FontStyle = "font-style";
            public const string FontWeight = "font-weight";
            public const string FontVariant = "font-variant";
            public const string Direction = "direction";
            public const string TextAnchor = "text-anchor";
            public const string TextDecoration = "text-decoration";
            /// <summary>
            /// The path-data attribute is the single letter "d".
            /// </summary>
            public const string PathData = "d";
            /// <summary>
            /// Path command letters follow: uppercase for absolute, lowercase for relative,
            /// matching the Abs and Rel pairs of SvgPathSegType.
            /// </summary>
            public const string MoveToAbsolute = "M";
            public const string MoveToRelative = "m";
            public const string LineToAbsolute = "L";
            public const string LineToRelative = "l";
            public const string QuadraticToAbsolute = "Q";
            public const string QuadraticToRelative = "q";
            public const string CubicToAbsolute = "C";
            public const string CubicToRelative = "c";
            public const string ArcAbsolute = "A";
            public const string ArcRelative = "a";
            /// <summary>
            /// Only the lowercase form is defined, so an uppercase "Z" does not equal this
            /// constant.
            /// </summary>
            public const string ClosePath = "z";
            public const string PreserveAspectRatio = "preserveAspectRatio";
            public const string BaselineShift = "baseline-shift";
            /// <summary>
            /// A prefixed qualified name. A lookup with this string only matches when the document
            /// uses the xlink prefix.
            /// </summary>
            public const string XlinkHref = "xlink:href";
            public const string XmlnsXlink = "xmlns:xlink";
            public const string GradientTransform = "gradientTransform";
            public const string GradientUnits = "gradientUnits";
            public const string PatternTransform = "patternTransform";
            public const string PatternUnits = "patternUnits";
            public const string Transform = "transform";
            public const string Matrix = "matrix";
            public const string Translate = "translate";
            public const string Scale = "scale";
            public const string Rotate = "rotate";
            public const string SkewX = "skewX";
            public const string SkewY = "skewY";
            public const string ClipPath = "clip-path";
            public const string ClipRule = "clip-rule";
        }
        /// <summary>
        /// Text forms of property values. Several of them line up by name with members of
        /// SvgStrokeLineCap, SvgTextAnchor, SvgTextDecoration, SvgUnitType and SvgFillRule.
        /// </summary>
        internal static class Values
        {
            public const string None = "none";
            public const string Butt = "butt";
            public const string Round = "round";
            public const string Square = "square";
            public const string Start = "start";
            public const string Middle = "middle";
            public const string End = "end";
            public const string Sub = "sub";
            public const string Super = "super";
            public const string Underline = "underline";
            public const string Overline = "overline";
            public const string LineThrough = "line-through";
            public const string UserSpaceOnUse = "userSpaceOnUse";
            public const string ObjectBoundingBox = "objectBoundingBox";
            public const string EvenOdd = "evenodd";
            public const string NonZero = "nonzero";
        }
    }
    /// <summary>
    /// Adds GetOverrideStyle on top of the style-sheet list. It takes a System.Xml element and an
    /// optional pseudo-element.
    /// </summary>
    internal interface IDocumentCss : IDocumentStyle
    {
        ICssStyleDeclaration GetOverrideStyle(System.Xml.XmlElement element, string pseudoElement);
    }
    /// <summary>
    /// The indexer and Length use ulong, and each item is a QYC.
    /// </summary>
    internal interface INodeList
    {
        QYC this[ulong index] { get; }
        ulong Length { get; }
    }
}
