/*
 * Callback interface whose Handle receives two ColorVector arguments.
 */
#nullable disable
namespace BitmapCodec;

internal interface IPairHandler
{
    void Handle(ColorVector first, ColorVector second);
}
