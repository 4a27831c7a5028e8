/*
 * Binary is 1 and Text is 2, so a zeroed field holds neither.
 */
#nullable disable
namespace Palettes;

internal enum DataFormat
{
    Binary = 1,
    Text = 2,
}
