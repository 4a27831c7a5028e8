/*
 * Collects the read-write settings of a placed item: its edges and size, orientation, tools,
 * anchor, layout, text, colors, opacities, font and auto-sizing. It repeats FillColor, Border and
 * Opacity from IColorProperties, and every text and font member of IStyleProperties, by name
 * without inheriting either interface.
 */
using ImageGear.Core;
using App.ByteConversion;
using AnnotationCollections;
using Palettes;

#nullable disable
namespace Annotations.Attributes;

internal interface IDocumentProperties
{
    int Left { get; set; }

    int Top { get; set; }

    int Right { get; set; }

    int Bottom { get; set; }

    /// <summary>
    /// Width and Height sit beside Left, Top, Right and Bottom, and nothing here keeps the two
    /// descriptions consistent.
    /// </summary>
    int Width { get; set; }

    int Height { get; set; }

    ImGearOrientationModes OrientationMode { get; set; }

    ToolFlags Tools { get; set; }

    AnchorPoint Anchor { get; set; }

    LayoutKey Layout { get; set; }

    string Text { get; set; }

    string DisplayText { get; set; }

    Direction TextType { get; set; }

    IImGearRGBQuad TextColor { get; set; }

    IImGearRGBQuad FillColor { get; set; }

    LineAnnotation Border { get; set; }

    int Opacity { get; set; }

    int TextOpacity { get; set; }

    string FontName { get; set; }

    float FontSize { get; set; }

    Capabilities FontStyle { get; set; }

    bool FontDisablePpm { get; set; }

    Orientation TextTrimming { get; set; }

    bool AutoSize { get; set; }
}
