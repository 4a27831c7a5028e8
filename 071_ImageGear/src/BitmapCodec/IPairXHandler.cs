/*
 * Handle takes a ColorVector, then a PixelVector; IXPairHandler takes the same types in reverse
 * order.
 */
#nullable disable
namespace BitmapCodec;

internal interface IPairXHandler
{
    void Handle(ColorVector color, PixelVector pixel);
}
