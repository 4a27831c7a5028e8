/*
 * ReadLicense takes four strings and returns one string.
 */
#nullable disable
namespace Palettes;

internal interface ITextTransformer
{
    string ReadLicense(string first, string second, string third, string fourth);
}
