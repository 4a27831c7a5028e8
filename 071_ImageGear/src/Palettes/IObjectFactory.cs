/*
 * Declares three lookups, each by native handle, section and key, that return object; only
 * GetValue also takes an integer default.
 */
#nullable disable
namespace Palettes;

internal interface IObjectFactory
{
    object GetValue(nuint handle, string section, string key, int defaultValue);

    object GetValue64(nuint handle, string section, string key);

    object GetValue32(nuint handle, string section, string key);
}
