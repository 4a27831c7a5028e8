/*
 * Three values starting at 1, so the default zero is not a named member.
 */
#nullable disable
namespace Palettes;

internal enum BorderStyle
{
    Replace = 1,
    Append = 2,
    Insert2 = 3,
}
