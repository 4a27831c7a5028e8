/*
 * Groups a fill color, a border line, an opacity and a border-shading switch as read-write
 * properties.
 */
using ImageGear.Core;

#nullable disable
namespace Annotations.Attributes;

internal interface IColorProperties
{
    IImGearRGBQuad FillColor { get; set; }

    LineAnnotation Border { get; set; }

    int Opacity { get; set; }

    bool BorderShading { get; set; }
}
