/*
 * Collects text, colors, opacities, border, pin and callout view models and font settings as
 * read-write properties. Beyond the style members IDocumentProperties repeats, it adds
 * BorderShading, Pin and Callout, and it has no geometry.
 */
using ImageGear.Core;
using AnnotationCollections;
using Palettes;

#nullable disable
namespace Annotations.Attributes;

internal interface IStyleProperties
{
    string Text { get; set; }

    string DisplayText { get; set; }

    Direction TextType { get; set; }

    IImGearRGBQuad TextColor { get; set; }

    IImGearRGBQuad FillColor { get; set; }

    LineAnnotation Border { get; set; }

    int Opacity { get; set; }

    int TextOpacity { get; set; }

    bool BorderShading { get; set; }

    PinViewModel Pin { get; set; }

    CalloutViewModel Callout { get; set; }

    string FontName { get; set; }

    float FontSize { get; set; }

    Capabilities FontStyle { get; set; }

    bool FontDisablePpm { get; set; }

    Orientation TextTrimming { get; set; }
}
