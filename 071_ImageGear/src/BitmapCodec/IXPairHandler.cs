/*
 * Mirror of IPairXHandler: Handle takes a PixelVector first, then a ColorVector.
 */
#nullable disable
namespace BitmapCodec;

internal interface IXPairHandler
{
    void Handle(PixelVector pixel, ColorVector color);
}
