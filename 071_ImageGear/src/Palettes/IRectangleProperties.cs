/*
 * Carries the options IVectorRenderer.Render receives. The clip, source and destination rectangles
 * are read-only. Orientation, device context, an RGB background with its use switch, and a byte
 * buffer with width and height are settable.
 */
using ImageGear.Core;

#nullable disable
namespace Palettes;

internal interface IRectangleProperties
{
    IImGearRectangle ClipRectangle { get; }

    IImGearRectangle SourceRectangle { get; }

    IImGearRectangle DestinationRectangle { get; }

    ImGearOrientationModes OrientationMode { get; set; }

    nint DeviceContext { get; set; }

    byte Red { get; set; }

    byte Green { get; set; }

    byte Blue { get; set; }

    bool UseBackground { get; set; }

    byte[] Data { get; set; }

    int Width { get; set; }

    int Height { get; set; }
}
