/*
 * Declares read-write X, Y, Width and Opacity integers, plus Color, which is an IImGearRGBQuad
 * rather than an int.
 */
using ImageGear.Core;

#nullable disable
namespace Annotations.Attributes;

internal interface IIntProperties
{
    int X { get; set; }

    int Y { get; set; }

    IImGearRGBQuad Color { get; set; }

    int Width { get; set; }

    int Opacity { get; set; }
}
