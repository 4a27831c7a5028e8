/*
 * Declares the internal attribute contracts that annotation objects expose, with no behaviour of
 * their own. Four of the interfaces are banks of numbered booleans. In each, an entry is a getter
 * and a setter overload that share one name and differ only by the bool parameter. The style
 * interfaces read and write points by index or as one read-only collection, colours as
 * IImGearRGBQuad, and widths, opacities and lengths as ints. ITextAttributes, IFillAttributes and
 * IAnnotationAttributes cover many of the same attributes as ordinary C# properties instead of
 * method pairs.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using AnnotationCollections;
using ImageGear.Core;
using Palettes;

namespace Annotations.Attributes;

/// <summary>
/// Fourteen numbered boolean slots, Flag1 to Flag14; the interface gives them no meaning, so what
/// each slot controls is up to the implementing class.
/// </summary>
internal interface IFlagSet
{
    /// <summary>
    /// Each slot is two methods with the same name: the parameterless overload reads the value and
    /// the bool overload writes it. SpecialName sets the metadata specialname flag on both, the
    /// flag property accessors also carry.
    /// </summary>
    [SpecialName()]
    bool Flag1();

    [SpecialName()]
    void Flag1(bool value);

    [SpecialName()]
    bool Flag2();

    [SpecialName()]
    void Flag2(bool value);

    [SpecialName()]
    bool Flag3();

    [SpecialName()]
    void Flag3(bool value);

    [SpecialName()]
    bool Flag4();

    [SpecialName()]
    void Flag4(bool value);

    [SpecialName()]
    bool Flag5();

    [SpecialName()]
    void Flag5(bool value);

    [SpecialName()]
    bool Flag6();

    [SpecialName()]
    void Flag6(bool value);

    [SpecialName()]
    bool Flag7();

    [SpecialName()]
    void Flag7(bool value);

    [SpecialName()]
    bool Flag8();

    [SpecialName()]
    void Flag8(bool value);

    [SpecialName()]
    bool Flag9();

    [SpecialName()]
    void Flag9(bool value);

    [SpecialName()]
    bool Flag10();

    [SpecialName()]
    void Flag10(bool value);

    [SpecialName()]
    bool Flag11();

    [SpecialName()]
    void Flag11(bool value);

    [SpecialName()]
    bool Flag12();

    [SpecialName()]
    void Flag12(bool value);

    [SpecialName()]
    bool Flag13();

    [SpecialName()]
    void Flag13(bool value);

    [SpecialName()]
    bool Flag14();

    [SpecialName()]
    void Flag14(bool value);
}

/// <summary>
/// Stroke style for a shape: its points plus line colour, width, style, scale, opacity and cap
/// style, each as a Get/Set pair.
/// </summary>
internal interface IShapeStyle
{
    /// <summary>
    /// Points are reached by integer index; valid indices and the out-of-range behaviour belong to
    /// the implementer, so check Points().Count before indexing.
    /// </summary>
    ImGearPoint GetPoint(int index);

    void SetPoint(int index, ImGearPoint point);

    /// <summary>
    /// Returned as a ReadOnlyCollection, so callers cannot add or remove points through it;
    /// changing a point goes through SetPoint.
    /// </summary>
    [SpecialName()]
    ReadOnlyCollection<ImGearPoint> Points();

    [SpecialName()]
    IImGearRGBQuad GetLineColor();

    [SpecialName()]
    void SetLineColor(IImGearRGBQuad color);

    [SpecialName()]
    int GetLineWidth();

    [SpecialName()]
    void SetLineWidth(int width);

    [SpecialName()]
    PaperSize GetLineStyle();

    [SpecialName()]
    void SetLineStyle(PaperSize style);

    /// <summary>
    /// Scale is the only float attribute here; the others are ints, enums or a colour.
    /// </summary>
    [SpecialName()]
    float GetScale();

    [SpecialName()]
    void SetScale(float scale);

    /// <summary>
    /// Opacity is an int here, whereas IMeasureItem uses a double for its opacity, so values must
    /// be converted when moving between them.
    /// </summary>
    [SpecialName()]
    int GetOpacity();

    [SpecialName()]
    void SetOpacity(int opacity);

    [SpecialName()]
    Role GetCapStyle();

    [SpecialName()]
    void SetCapStyle(Role capStyle);
}

/// <summary>
/// Six numbered boolean slots, read and written through same-name overloads as in IFlagSet.
/// </summary>
internal interface IToggleSet
{
    [SpecialName()]
    bool Toggle1();

    [SpecialName()]
    void Toggle1(bool value);

    [SpecialName()]
    bool Toggle2();

    [SpecialName()]
    void Toggle2(bool value);

    [SpecialName()]
    bool Toggle3();

    [SpecialName()]
    void Toggle3(bool value);

    [SpecialName()]
    bool Toggle4();

    [SpecialName()]
    void Toggle4(bool value);

    [SpecialName()]
    bool Toggle5();

    [SpecialName()]
    void Toggle5(bool value);

    [SpecialName()]
    bool Toggle6();

    [SpecialName()]
    void Toggle6(bool value);
}

/// <summary>
/// Nine numbered boolean slots with the same getter and setter overload pattern.
/// </summary>
internal interface IOptionSet
{
    [SpecialName()]
    bool Option1();

    [SpecialName()]
    void Option1(bool value);

    [SpecialName()]
    bool Option2();

    [SpecialName()]
    void Option2(bool value);

    [SpecialName()]
    bool Option3();

    [SpecialName()]
    void Option3(bool value);

    [SpecialName()]
    bool Option4();

    [SpecialName()]
    void Option4(bool value);

    [SpecialName()]
    bool Option5();

    [SpecialName()]
    void Option5(bool value);

    [SpecialName()]
    bool Option6();

    [SpecialName()]
    void Option6(bool value);

    [SpecialName()]
    bool Option7();

    [SpecialName()]
    void Option7(bool value);

    [SpecialName()]
    bool Option8();

    [SpecialName()]
    void Option8(bool value);

    [SpecialName()]
    bool Option9();

    [SpecialName()]
    void Option9(bool value);
}

/// <summary>
/// Fourteen numbered boolean slots, matching IFlagSet in count and shape but declared separately,
/// so a class can implement one without the other.
/// </summary>
internal interface IVisibilityFlags
{
    [SpecialName()]
    bool Visibility1();

    [SpecialName()]
    void Visibility1(bool value);

    [SpecialName()]
    bool Visibility2();

    [SpecialName()]
    void Visibility2(bool value);

    [SpecialName()]
    bool Visibility3();

    [SpecialName()]
    void Visibility3(bool value);

    [SpecialName()]
    bool Visibility4();

    [SpecialName()]
    void Visibility4(bool value);

    [SpecialName()]
    bool Visibility5();

    [SpecialName()]
    void Visibility5(bool value);

    [SpecialName()]
    bool Visibility6();

    [SpecialName()]
    void Visibility6(bool value);

    [SpecialName()]
    bool Visibility7();

    [SpecialName()]
    void Visibility7(bool value);

    [SpecialName()]
    bool Visibility8();

    [SpecialName()]
    void Visibility8(bool value);

    [SpecialName()]
    bool Visibility9();

    [SpecialName()]
    void Visibility9(bool value);

    [SpecialName()]
    bool Visibility10();

    [SpecialName()]
    void Visibility10(bool value);

    [SpecialName()]
    bool Visibility11();

    [SpecialName()]
    void Visibility11(bool value);

    [SpecialName()]
    bool Visibility12();

    [SpecialName()]
    void Visibility12(bool value);

    [SpecialName()]
    bool Visibility13();

    [SpecialName()]
    void Visibility13(bool value);

    [SpecialName()]
    bool Visibility14();

    [SpecialName()]
    void Visibility14(bool value);
}

/// <summary>
/// Fill style for a region: points, fill colour, a LineAnnotation border, opacity, a Collections2
/// fill rule and a highlighter switch.
/// </summary>
internal interface ILineStyle
{
    ImGearPoint GetPoint(int index);

    void SetPoint(int index, ImGearPoint point);

    [SpecialName()]
    ReadOnlyCollection<ImGearPoint> Points();

    [SpecialName()]
    IImGearRGBQuad GetFillColor();

    [SpecialName()]
    void SetFillColor(IImGearRGBQuad color);

    [SpecialName()]
    LineAnnotation GetBorder();

    /// <summary>
    /// Takes the same LineAnnotation type that GetBorder returns and is the only member in this
    /// interface that writes the border.
    /// </summary>
    [SpecialName()]
    void RemoveFlipped(LineAnnotation border);

    [SpecialName()]
    int GetOpacity();

    [SpecialName()]
    void SetOpacity(int opacity);

    [SpecialName()]
    Collections2 GetFillRule();

    [SpecialName()]
    void SetFillRule(Collections2 fillRule);

    /// <summary>
    /// Highlighter is a plain bool pair here; IFillAttributes exposes the same kind of switch as
    /// its IsHighlighter property.
    /// </summary>
    [SpecialName()]
    bool GetHighlighter();

    [SpecialName()]
    void SetHighlighter(bool highlighter);
}

/// <summary>
/// The widest stroke-and-fill contract: it joins the IShapeStyle line attributes, without scale,
/// with fill settings and separate start and end parameters.
/// </summary>
internal interface IDrawingAttributes
{
    ImGearPoint GetPoint(int index);

    void SetPoint(int index, ImGearPoint point);

    [SpecialName()]
    ReadOnlyCollection<ImGearPoint> Points();

    [SpecialName()]
    IImGearRGBQuad GetLineColor();

    [SpecialName()]
    void SetLineColor(IImGearRGBQuad color);

    [SpecialName()]
    int GetLineWidth();

    [SpecialName()]
    void SetLineWidth(int width);

    [SpecialName()]
    PaperSize GetLineStyle();

    [SpecialName()]
    void SetLineStyle(PaperSize style);

    [SpecialName()]
    int GetOpacity();

    [SpecialName()]
    void SetOpacity(int opacity);

    /// <summary>
    /// Filling is switched by its own bool, separate from FillColor and FillOpacity.
    /// </summary>
    [SpecialName()]
    bool GetIsFilled();

    [SpecialName()]
    void SetIsFilled(bool filled);

    [SpecialName()]
    IImGearRGBQuad GetFillColor();

    [SpecialName()]
    void SetFillColor(IImGearRGBQuad color);

    /// <summary>
    /// Fill opacity is its own int, separate from the line Opacity, so stroke and fill opacity are
    /// set independently.
    /// </summary>
    [SpecialName()]
    int GetFillOpacity();

    [SpecialName()]
    void SetFillOpacity(int opacity);

    /// <summary>
    /// Start and end each have a length and a Threshold, but only the end also has a size, so the
    /// two ends are not symmetric in this contract.
    /// </summary>
    [SpecialName()]
    int GetStartLength();

    [SpecialName()]
    void SetStartLength(int length);

    [SpecialName()]
    Threshold GetStartThreshold();

    [SpecialName()]
    void SetStartThreshold(Threshold threshold);

    [SpecialName()]
    int GetEndLength();

    [SpecialName()]
    void SetEndLength(int length);

    [SpecialName()]
    int GetEndSize();

    [SpecialName()]
    void SetEndSize(int size);

    [SpecialName()]
    Threshold GetEndThreshold();

    [SpecialName()]
    void SetEndThreshold(Threshold threshold);

    [SpecialName()]
    Role GetCapStyle();

    [SpecialName()]
    void SetCapStyle(Role capStyle);

    [SpecialName()]
    SortDirection GetJoinStyle();

    [SpecialName()]
    void SetJoinStyle(SortDirection joinStyle);

    [SpecialName()]
    bool GetHighlighter();

    [SpecialName()]
    void SetHighlighter(bool highlighter);
}

/// <summary>
/// Attributes for a measured line: points, stroke, an aspect split into integer parts, start and
/// end line lengths, precision, a label with font settings, and a read-only length.
/// </summary>
internal interface IObjectAttributes
{
    [SpecialName()]
    ReadOnlyCollection<ImGearPoint> Points();

    [SpecialName()]
    IImGearRGBQuad GetLineColor();

    [SpecialName()]
    void SetLineColor(IImGearRGBQuad color);

    [SpecialName()]
    int GetLineWidth();

    [SpecialName()]
    void SetLineWidth(int width);

    [SpecialName()]
    PaperSize GetLineStyle();

    [SpecialName()]
    void SetLineStyle(PaperSize style);

    [SpecialName()]
    int GetOpacity();

    [SpecialName()]
    void SetOpacity(int opacity);

    /// <summary>
    /// Each axis's aspect is held as an integer numerator and denominator pair rather than one
    /// number; a 3 to 4 ratio on X would be numerator 3 and denominator 4. Handling of a zero
    /// denominator is up to the implementer.
    /// </summary>
    [SpecialName()]
    int GetAspectNumeratorX();

    [SpecialName()]
    void SetAspectNumeratorX(int value);

    [SpecialName()]
    int GetAspectDenominatorX();

    [SpecialName()]
    void SetAspectDenominatorX(int value);

    [SpecialName()]
    int GetAspectNumeratorY();

    [SpecialName()]
    void SetAspectNumeratorY(int value);

    [SpecialName()]
    int GetAspectDenominatorY();

    [SpecialName()]
    void SetAspectDenominatorY(int value);

    [SpecialName()]
    int GetStartLineLength();

    [SpecialName()]
    void SetStartLineLength(int length);

    [SpecialName()]
    int GetEndLineLength();

    [SpecialName()]
    void SetEndLineLength(int length);

    [SpecialName()]
    int GetPrecision();

    [SpecialName()]
    void SetPrecision(int precision);

    /// <summary>
    /// The label text, its font name, size, style and PPM switch, and its visibility are each a
    /// separate pair.
    /// </summary>
    [SpecialName()]
    string GetLabel();

    [SpecialName()]
    void SetLabel(string label);

    [SpecialName()]
    string GetFontName();

    [SpecialName()]
    void SetFontName(string fontName);

    [SpecialName()]
    float GetFontSize();

    [SpecialName()]
    void SetFontSize(float fontSize);

    [SpecialName()]
    Capabilities GetFontStyle();

    [SpecialName()]
    void SetFontStyle(Capabilities fontStyle);

    [SpecialName()]
    bool GetFontDisablePPM();

    [SpecialName()]
    void SetFontDisablePPM(bool disable);

    [SpecialName()]
    bool GetIsLabelVisible();

    [SpecialName()]
    void SetIsLabelVisible(bool visible);

    ImGearPoint GetPoint(int index);

    void SetPoint(int index, ImGearPoint point);

    [SpecialName()]
    Role GetCapStyle();

    [SpecialName()]
    void SetCapStyle(Role capStyle);

    [SpecialName()]
    SortDirection GetJoinStyle();

    [SpecialName()]
    void SetJoinStyle(SortDirection joinStyle);

    /// <summary>
    /// Length has a getter only, so it can be read but never assigned through this interface.
    /// </summary>
    [SpecialName()]
    double GetLength();

    /// <summary>
    /// The aspect as a MeasureUnit is a pair separate from the four integer aspect parts above; the
    /// interface does not tie them together.
    /// </summary>
    [SpecialName()]
    MeasureUnit GetAspect();

    [SpecialName()]
    void SetAspect(MeasureUnit aspect);
}

/// <summary>
/// Property-based counterpart with three fixed points, Start, Middle and End, plus an arc radius,
/// in place of the indexed point list of the method-pair interfaces.
/// </summary>
internal interface ITextAttributes
{
    ImGearPoint StartPoint { get; set; }

    ImGearPoint MiddlePoint { get; set; }

    ImGearPoint EndPoint { get; set; }

    IImGearRGBQuad LineColor { get; set; }

    int LineWidth { get; set; }

    PaperSize LineStyle { get; set; }

    int Opacity { get; set; }

    int AspectNumeratorX { get; set; }

    int AspectDenominatorX { get; set; }

    int AspectNumeratorY { get; set; }

    int AspectDenominatorY { get; set; }

    int ArcRadius { get; set; }

    int Precision { get; set; }

    string FontName { get; set; }

    float FontSize { get; set; }

    Capabilities FontStyle { get; set; }

    bool FontDisablePpm { get; set; }

    bool LabelVisible { get; set; }

    Role CapStyle { get; set; }

    SortDirection JoinStyle { get; set; }
}

/// <summary>
/// Fill settings as properties: colour, a LineAnnotation border, opacity and the highlighter
/// switch.
/// </summary>
internal interface IFillAttributes
{
    IImGearRGBQuad FillColor { get; set; }

    LineAnnotation Border { get; set; }

    int Opacity { get; set; }

    bool IsHighlighter { get; set; }
}

/// <summary>
/// Property form of many IObjectAttributes members, with fixed Start and End points instead of
/// indexed access.
/// </summary>
internal interface IAnnotationAttributes
{
    ImGearPoint StartPoint { get; set; }

    ImGearPoint EndPoint { get; set; }

    IImGearRGBQuad LineColor { get; set; }

    int LineWidth { get; set; }

    PaperSize LineStyle { get; set; }

    int Opacity { get; set; }

    int AspectNumeratorX { get; set; }

    int AspectDenominatorX { get; set; }

    int AspectNumeratorY { get; set; }

    int AspectDenominatorY { get; set; }

    int StartLineLength { get; set; }

    int EndLineLength { get; set; }

    int Precision { get; set; }

    string Label { get; set; }

    string FontName { get; set; }

    float FontSize { get; set; }

    Capabilities FontStyle { get; set; }

    bool FontDisablePpm { get; set; }

    bool IsLabelVisible { get; set; }

    Role CapStyle { get; set; }

    /// <summary>
    /// Get-only, like GetLength in IObjectAttributes.
    /// </summary>
    double Length { get; }

    /// <summary>
    /// Named ScaleValue here but typed MeasureUnit, the same type IObjectAttributes uses for its
    /// aspect.
    /// </summary>
    MeasureUnit ScaleValue { get; set; }
}
