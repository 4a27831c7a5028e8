/*
 * Verify takes a name and an object array of arguments and returns a boolean.
 */
#nullable disable
namespace Palettes;

internal interface IMetadataFilter
{
    bool Verify(string name, object[] arguments);
}
